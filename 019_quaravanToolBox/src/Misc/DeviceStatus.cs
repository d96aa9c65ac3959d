/*
 * Device states from Ok (0) through warnings and paper faults up to Offline and ServiceMode (8).
 */
namespace quaravan.ToolBox.Misc
{
    public enum DeviceStatus
    {
        Ok = 0,
        Warning = 1,
        Error = 2,
        LowPaper = 3,
        NoPaper = 4,
        PaperJam = 5,
        Exception = 6,
        Offline = 7,
        ServiceMode = 8,
    }
}
