/*
 * Explicit values 0 to 6, with Other = 0 declared before Unknown = 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PrinterStatus
    {
        Other = 0,
        Unknown = 1,
        Idle = 2,
        Printing = 3,
        Warmup = 4,
        Offline = 5,
        Exception = 6
    }
}
