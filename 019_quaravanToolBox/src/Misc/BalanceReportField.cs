/*
 * Balance report fields 0 to 9: username, department, balance values and quotas per function.
 */
namespace quaravan.ToolBox.Misc
{
    public enum BalanceReportField
    {
        Username = 0,
        Department = 1,
        Balance = 2,
        LowBalance = 3,
        TotalQuota = 4,
        ColorQuota = 5,
        PrintQuota = 6,
        CopyQuota = 7,
        ScanQuota = 8,
        FaxQuota = 9
    }
}
