/*
 * Defines the release failures that the mobile handler reports back to the client. Each concrete
 * subclass fixes one MobileReleaseErrorType, which the handler turns into the numeric error code
 * of its response. Message goes only to the log, while Information is an optional extra string
 * returned to the client as ErrorInfo.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Mobile.Service.Release
{
    /// <summary>
    /// Abstract, so every thrown release error carries a specific type. Both fields are set only in
    /// the constructors and only read afterwards.
    /// </summary>
    abstract class MobileReleaseException : System.Exception
    {
        MobileReleaseErrorType type;
        public MobileReleaseErrorType Type => type;

        string information = null;
        public string Information => information;

        public MobileReleaseException(MobileReleaseErrorType type, string message) 
            : base(message)
        {
            this.type = type;
        }

        /// <summary>
        /// Only ReservedBalanceException uses this overload; it passes the list of devices holding
        /// reserved balance.
        /// </summary>
        public MobileReleaseException(MobileReleaseErrorType type, string message, string info) 
            : base(message)
        {
            this.type = type;
            this.information = info;
        }
    }

    class SystemErrorException : MobileReleaseException
    {
        public SystemErrorException(string message)
            : base(MobileReleaseErrorType.System, message)
        {

        }
    }

    class UserNotFoundException : MobileReleaseException
    {
        public UserNotFoundException(string message) 
            : base(MobileReleaseErrorType.UserNotFound, message)
        {

        }
    }

    class ProjectMissingException : MobileReleaseException
    {
        public ProjectMissingException(string message) 
            : base(MobileReleaseErrorType.ProjectMissing, message)
        {

        }
    }

    class NoPermissionException : MobileReleaseException
    {
        public NoPermissionException(string message) 
            : base(MobileReleaseErrorType.NoPermission, message)
        {

        }
    }

    class NotEnoughQuotaException : MobileReleaseException
    {
        public NotEnoughQuotaException(string message) 
            : base(MobileReleaseErrorType.NotEnoughQuota, message)
        {

        }
    }

    class NotEnoughBalanceException : MobileReleaseException
    {
        public NotEnoughBalanceException(string message) 
            : base(MobileReleaseErrorType.NotEnoughBalance, message)
        {

        }
    }

    class NotEnoughQuotaAndBalanceException : MobileReleaseException
    {
        public NotEnoughQuotaAndBalanceException(string message) 
            : base(MobileReleaseErrorType.NotEnoughQuotaAndBalance, message)
        {

        }
    }

    /// <summary>
    /// The only subclass that sets Information. Its message is logged, and the device list reaches
    /// the client.
    /// </summary>
    class ReservedBalanceException : MobileReleaseException
    { 
        public ReservedBalanceException(string message, string info) 
            : base(MobileReleaseErrorType.ReservedBalance, message, info)
        { 

        }
    }
}
