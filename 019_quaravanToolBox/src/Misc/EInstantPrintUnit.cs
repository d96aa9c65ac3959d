/*
 * Time unit for an instant-print value: minutes (0) or hours (1).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EInstantPrintUnit
    {
        Minutes = 0,
        Hours = 1
    }
}
