/*
 * Four duplex filters, None = 0 through ContainsDuplex = 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportFilterDuplex
    {
        None,
        DuplexOnly,
        SimplexOnly,
        ContainsDuplex
    }
}
