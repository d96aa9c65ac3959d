/*
 * Values are distinct powers of two, 1 through 32; no member is zero.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LicenseType
    {
        None = 1,
        NFR = 2,
        Demo = 4,
        YearlySubscription = 8,
        MonthlySubscription = 16,
        SmallBusinessHost = 32
    }
}
