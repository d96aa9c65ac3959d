/*
 * Html = 0, Pdf = 1, Csv = 2; the zero default is Html.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportFileType
    {
        Html, Pdf, Csv
    }
}
