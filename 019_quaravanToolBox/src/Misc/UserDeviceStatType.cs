/*
 * Unknown = 0, User = 1, Device = 2, all explicit.
 */
namespace quaravan.ToolBox.Misc
{
    public enum UserDeviceStatType
    {
        Unknown = 0,
        User = 1,
        Device = 2
    }
}
