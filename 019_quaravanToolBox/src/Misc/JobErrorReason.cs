/*
 * Nine reasons, implicitly numbered 0 to 8; Ok = 0 is the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum JobErrorReason
    {
        Ok,
        SpoolerTimeout,
        NoPermissions,
        NoQuota,
        NoBalance,
        OtherError,
        SnmpError,
        NoQuotaAndBalance,
        DeviceError,
    }
}
