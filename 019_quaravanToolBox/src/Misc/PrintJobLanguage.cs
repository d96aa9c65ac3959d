/*
 * Explicit language values 0 to 5, with UNKNOWN = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PrintJobLanguage
    {
        UNKNOWN = 0,
        PCL = 1,
        POSTSCRIPT = 2,
        PCLXL = 3,
        PDF = 4,
        XPS = 5,
    }
}
