/*
 * Four error kinds, implicitly 0 to 3, with OtherError last.
 */
namespace quaravan.ToolBox.Misc
{
    public enum GatewayOperationErrorType
    {
        ClientNotAlive,
        MissingFiles,
        DeviceNotReachable,
        OtherError
    }
}
