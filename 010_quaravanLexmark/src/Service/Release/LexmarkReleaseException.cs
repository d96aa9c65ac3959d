/*
 * Defines the exceptions that abort a job release. Each subclass fixes one
 * LexmarkReleaseErrorType, so a single catch on the abstract base handles them all and can still
 * read the category. Only ReservedBalanceException also carries extra information text.
 */
using System;

namespace quaravan.Lexmark.Service.Release
{
    /// <summary>
    /// Abstract, so every thrown release error has a concrete category chosen by its subclass.
    /// </summary>
    abstract internal class LexmarkReleaseException : Exception
    {
        /// <summary>
        /// Assigned only by the constructors and exposed read-only, so the category cannot change
        /// after the exception is thrown.
        /// </summary>
        private LexmarkReleaseErrorType type;

        public LexmarkReleaseErrorType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Extra detail beyond Message. Only the three-argument constructor fills it, so it stays
        /// null for every subclass except ReservedBalanceException.
        /// </summary>
        private string information;

        public string Information
        {
            get { return information; }
        }

        /// <summary>
        /// Leaves Information null. The message is passed on to Exception and becomes Message.
        /// </summary>
        public LexmarkReleaseException(LexmarkReleaseErrorType type, string message) : base(message)
        {
            this.type = type;
        }

        public LexmarkReleaseException(LexmarkReleaseErrorType type, string message, string info) : base(message)
        {
            this.type = type;
            information = info;
        }
    }

    /// <summary>
    /// Each subclass below passes its own fixed category and forwards only the message.
    /// </summary>
    internal class SystemErrorException : LexmarkReleaseException
    {
        public SystemErrorException(string message) : base(LexmarkReleaseErrorType.System, message) { }
    }

    internal class UserNotFoundException : LexmarkReleaseException
    {
        public UserNotFoundException(string message) : base(LexmarkReleaseErrorType.UserNotFound, message) { }
    }

    internal class ProjectMissingException : LexmarkReleaseException
    {
        public ProjectMissingException(string message) : base(LexmarkReleaseErrorType.ProjectMissing, message) { }
    }

    internal class NoPermissionException : LexmarkReleaseException
    {
        public NoPermissionException(string message) : base(LexmarkReleaseErrorType.NoPermission, message) { }
    }

    internal class NotEnoughQuotaException : LexmarkReleaseException
    {
        public NotEnoughQuotaException(string message) : base(LexmarkReleaseErrorType.NotEnoughQuota, message) { }
    }

    internal class NotEnoughBalanceException : LexmarkReleaseException
    {
        public NotEnoughBalanceException(string message) : base(LexmarkReleaseErrorType.NotEnoughBalance, message) { }
    }

    internal class NotEnoughQuotaAndBalanceException : LexmarkReleaseException
    {
        public NotEnoughQuotaAndBalanceException(string message) : base(LexmarkReleaseErrorType.NotEnoughQuotaAndBalance, message) { }
    }

    /// <summary>
    /// The only subclass that forwards an information string, which is exposed through Information.
    /// </summary>
    internal class ReservedBalanceException : LexmarkReleaseException
    {
        public ReservedBalanceException(string message, string info) : base(LexmarkReleaseErrorType.ReservedBalance, message, info) { }
    }
}
