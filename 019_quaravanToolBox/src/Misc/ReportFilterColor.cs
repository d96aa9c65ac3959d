/*
 * None = 0 is the zero default, then Color = 1 and Mono = 2.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportFilterColor
    {
        None,
        Color,
        Mono
    }
}
