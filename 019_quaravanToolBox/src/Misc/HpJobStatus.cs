/*
 * Eight explicitly numbered job states, Ready = 0 through Cancelled = 7.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpJobStatus
    {
        Ready = 0,
        Transfer = 1,
        Printing = 2,
        Printed = 3,
        Error = 4,
        Accounted = 5,
        CancelStarted = 6,
        Cancelled = 7
    }
}
