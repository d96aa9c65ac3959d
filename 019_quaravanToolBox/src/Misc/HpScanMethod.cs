/*
 * Explicit values Mail = 0 and Smb = 1; the zero default is Mail.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpScanMethod
    {
        Mail = 0,
        Smb = 1
    }
}
