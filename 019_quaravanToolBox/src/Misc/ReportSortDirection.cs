/*
 * Off = 0 is the zero default, then Asc = 1 and Desc = 2.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportSortDirection
    {
        Off, Asc, Desc
    }
}
