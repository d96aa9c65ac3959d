/*
 * Unknown = 0 and Ok = 1, then NotZip = 2 and HasNoInfFile = 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PrinterDriverArchiveStatus
    {
        Unknown = 0,
        Ok = 1,
        NotZip = 2,
        HasNoInfFile = 3,
    }
}
