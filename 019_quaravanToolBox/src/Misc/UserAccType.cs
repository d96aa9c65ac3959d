/*
 * Explicit modes, None = 0 through QuotaAndBalance = 4.
 */
namespace quaravan.ToolBox.Misc
{
    public enum UserAccType
    {
        None = 0,
        Protocol = 1,
        Balance = 2,        
        Quota = 3,
        QuotaAndBalance = 4,
    }
}
