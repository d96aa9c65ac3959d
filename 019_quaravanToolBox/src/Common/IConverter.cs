/*
 * Each method takes a source stream and its file name and returns a converted stream;
 * ConvertImages also takes a target format string.
 */
using System.IO;

namespace quaravan.ToolBox.Common
{
    public interface IConverter
    {
        Stream ConvertWords(Stream stream, string filename);
        Stream ConvertSlides(Stream stream, string filename);
        Stream ConvertCells(Stream stream, string filename);
        Stream ConvertImages(Stream stream, string filename, string convertFormat);
        Stream ConvertPdf(Stream stream, string filename);
    }
}
