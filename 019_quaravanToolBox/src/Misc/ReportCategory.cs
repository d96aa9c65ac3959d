/*
 * Explicit categories 0 to 9, with Custom = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportCategory
    {
        Custom = 0,
        User = 1,
        Department = 2,
        Device = 3,
        Project = 4,
        Protocol = 5,
        Eco = 6,
        Transaction = 7,
        Balance = 8,
        FAIR = 9
    }
}
