/*
 * Error codes a response reports through IResponse.ErrorCode. Because None is 0, it is also the
 * enum's default value, and the explicit numbers keep each code's value fixed.
 */
namespace quaravan.PmBridge.Misc
{
    public enum BridgeErrorCode
    {
        None = 0,
        Exception = 1,
        SocketException = 2,
        UnkonwnRequest = 3,
        UnknownResponse = 4,
        NoEventHandler = 5,
        NoLicense = 6,
        NoBalance = 7,
        NoQuota = 8,
        NoPermissions = 9,
        WrongPort = 10,
        QueueNotFound = 11,
        MissingParameter = 12
    }
}
