/*
 * Explicit device kinds 0 to 6, with Unknown = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum RecordDeviceType
    {
        Unknown = 0,
        Ebx = 1,
        Esf = 2,
        DirectPrint = 3,
        NetworkCard = 4,
        Trap = 5,
        HP = 6
    }
}
