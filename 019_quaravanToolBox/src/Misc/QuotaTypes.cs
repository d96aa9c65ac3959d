/*
 * Nine quota kinds, implicitly numbered 0 to 8; None is 6, not 0, so the zero default is Total.
 */
namespace quaravan.ToolBox.Misc
{
    public enum QuotaTypes
    {
        Total, Color, Print, Copy, Scan, Fax, None, External, Jobs,
    }
}
