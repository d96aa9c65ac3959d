/*
 * Explicit values 0 to 5, with UNKNOWN = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpJobType
    {
        UNKNOWN = 0,
        PRINT = 1,
        COPY = 2,
        SCAN_4_MAIL = 3,
        SCAN_4_NET = 4,
        IpFax = 5,
    }
}
