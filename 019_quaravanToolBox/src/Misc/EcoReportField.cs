/*
 * Eco report fields 0 to 12: page and job totals, simplex and duplex counts per color kind,
 * recycled pages and total saved.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EcoReportField
    {
        PagesTotal = 0,
        PagesMono = 1,
        PagesColor = 2,
        JobsCount = 3,
        ErasableBlue = 4,
        SimplexBW = 5,
        SimplexColor = 6,
        SimplexEB = 7,
        DuplexMono = 8,
        DuplexColor = 9,
        DuplexEb = 10,
        Recycled = 11,
        TotalSaved = 12,
    }
}
