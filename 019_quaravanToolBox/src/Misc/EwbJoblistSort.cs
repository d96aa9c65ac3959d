/*
 * Four orders, 0 to 3: document name, then date/time, each ascending before descending.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EwbJoblistSort
    {
        DocumentNameAsc,
        DocumentNameDesc,
        DateTimeAsc,
        DateTimeDesc
    }
}
