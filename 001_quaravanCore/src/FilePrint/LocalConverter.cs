/*
 * Converts spreadsheets, presentations, word-processing documents and images to PDF in-process
 * with the Aspose libraries. Each converter writes the PDF into a new MemoryStream and returns it,
 * while ConvertPdf hands back the input stream unchanged.
 */
using quaravan.ToolBox.Common;
using System;
using System.IO;
using quaravan.ToolBox.Cloud;
using System.Linq;
using quaravan.ToolBox.Misc;
using quaravan.Core.Log;
using quaravan.Core.App;

using Aspose.Cells;
using Aspose.Slides;
using Aspose.Words;
using System.Drawing;

namespace quaravan.Core.FilePrint {
  internal class LocalConverter : IConverter {
    public Stream ConvertCells(Stream stream, string filename) {
      MemoryStream result = new MemoryStream();
      Workbook workbook = new Workbook(stream);
      workbook.Save(result, Aspose.Cells.SaveFormat.Pdf);
      return result;
    }



    /// <summary>
    /// Places the image on a single page of a blank document. convertFormat is applied only when it
    /// parses as a PaperSize name such as "A4"; otherwise the default paper size stays.
    /// </summary>
    public Stream ConvertImages(Stream stream, string filename, string convertFormat) {
      MemoryStream result = new MemoryStream();
      Aspose.Words.Document doc = new Aspose.Words.Document();
      Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);
      if(Enum.TryParse(convertFormat, out PaperSize size)) {

        builder.PageSetup.PaperSize = size;
      }
      double imageHeight, imageWidth;
      long startPosition = stream.Position;
      // Reading the image for its pixel size advances the stream, so the position is restored
      // before InsertImage reads the same bytes.
      Image img = Image.FromStream(stream);
      stream.Position = startPosition;
      CalculateImageSize(builder, img, out imageHeight, out imageWidth); 
      Aspose.Words.Drawing.Shape imgPic = builder.InsertImage(stream, imageWidth, imageHeight);
      imgPic.WrapType = Aspose.Words.Drawing.WrapType.Inline;
      imgPic.BehindText = true;
      doc.Save(result, Aspose.Words.SaveFormat.Pdf);
      
      return result;
    }

    /// <summary>
    /// Sets 40-point margins and fits the image into the remaining area while keeping its aspect
    /// ratio. An image smaller than that area in both dimensions keeps its own size. Example: with
    /// a 500x700 point area, a 1000x500 point image has ratios 2 and about 0.71, so both sides are
    /// divided by 2, giving 500x250.
    /// </summary>
    private static void CalculateImageSize(DocumentBuilder builder, Image img, out double targetHeight, out double targetWidth) {
      Aspose.Words.PageSetup pageSetup = builder.CurrentSection.PageSetup;
      pageSetup.BottomMargin = 40;
      pageSetup.TopMargin = 40;
      pageSetup.RightMargin = 40;
      pageSetup.LeftMargin = 40;

      targetHeight = pageSetup.PageHeight - pageSetup.TopMargin - pageSetup.BottomMargin;
      targetWidth = pageSetup.PageWidth - pageSetup.LeftMargin - pageSetup.RightMargin;
      double imageHeight = Aspose.Words.ConvertUtil.PixelToPoint(img.Height);
      double imageWidth = Aspose.Words.ConvertUtil.PixelToPoint(img.Width);

      if(imageHeight < targetHeight && imageWidth < targetWidth) {
        targetHeight = imageHeight;
        targetWidth = imageWidth;
        return;
      }

      double widthScaleRatio = imageWidth / targetWidth;
      double scaleRatio = Math.Max(imageHeight / targetHeight, widthScaleRatio);

      targetHeight = imageHeight / scaleRatio;
      targetWidth = imageWidth / scaleRatio;
    }



    public Stream ConvertSlides(Stream stream, string filename) {
      MemoryStream result = new MemoryStream();
      // Rewinds to the start, so the whole stream is converted regardless of where the caller left
      // its position.
      stream.Position = 0;
      using(Presentation presentation = new Presentation(stream)) {
        presentation.Save(result, Aspose.Slides.Export.SaveFormat.Pdf);
      }
      return result;
    }



    public Stream ConvertWords(Stream stream, string filename) {
      MemoryStream result = new MemoryStream();
      Aspose.Words.Document document = new Aspose.Words.Document(stream);
      document.Save(result, Aspose.Words.SaveFormat.Pdf);
      return result;
    }

    public Stream ConvertPdf(Stream stream, string filename) => stream;
  }
}
