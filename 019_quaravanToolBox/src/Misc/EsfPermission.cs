/*
 * Lists twelve permission kinds, implicitly numbered 0 to 11 in declaration order, so inserting
 * one shifts every later value.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EsfPermission
    {
        CopyJob,
        PrintJob,
        ColorPrint,
        ColorCopy,
        FaxTransmission,
        FaxReceivedPrint,
        UsbPrint,
        UsbColorPrint,
        UsbScan,
        Ftp,
        Email,
        HeldJobs
    }
}
