/*
 * Quota = 0, Balance = 1, None = 2, so the zero default is Quota, not None.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReduceBalanceType
    {
        Quota, Balance, None
    }
}
