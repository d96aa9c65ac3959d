/*
 * Only two states, None = 0 and OK = 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LicenseDataStatus
    {
        None = 0,
        OK = 1
    }
}
