/*
 * Explicit values None = 0 through Started = 3, with Started numbered after Received.
 */
namespace quaravan.ToolBox.Misc
{
    public enum SnmpAccountingStatus
    {
        None = 0,
        Receiving = 1,
        Received = 2,
        Started = 3,
    }
}
