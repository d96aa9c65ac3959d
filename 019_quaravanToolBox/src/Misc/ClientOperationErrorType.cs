/*
 * Client operation error categories, with OtherError (3) as the catch-all.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ClientOperationErrorType
    {
        ClientNotAlive = 0,
        MissingFiles = 1,
        DeviceNotReachable = 2,
        OtherError = 3
    }
}
