using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using quaravan.ToolBox.Misc;

namespace quaravan.Mobile.Service
{
    /// <summary>
    /// Class that represents a users login info.
    /// </summary>
    public class MobileUserInfo
    {
        public string Username { get; set; }

        public bool Authenticated { get; set; }

        public bool AllowPinLogin { get; set; }

        public string LicenseType { get; set; }

        public bool ProVersion { get; set; }

        public bool UseBalance { get; set; }

        public bool UseQuota { get; set; }

        public string LastProject { get; set; }

        public string LastSubproject { get; set; }

        public bool ProjectsEnabled { get; set; }

        public bool ProjectsMandatory { get; set; }

        public bool UploadingEnabled { get; set; }

        public CurrencyFormatJson Currency { get; set; }

        /// <summary>
        /// Formatting rules the app applies to money values sent in this response, so that amounts
        /// display the same way as on the server.
        /// </summary>
        public class CurrencyFormatJson
        {
            public string PositivePattern { get; set; }
            public string NegativePattern { get; set; }
            public string DecimalSeperator { get; set; }
            public int DigitsAfterDecimal { get; set; }
            public string Symbol { get; set; }
        }
    }

    /// <summary>
    /// Class that holds all Projects for Mobile.
    /// </summary>
    public class ProjectsMobileJson
    {
        /// <summary>
        /// Id of the search. Used for consecutive results.
        /// </summary>
        public int SearchId { get; set; }

        /// <summary>
        /// Number of Projects skipped because of consecutive results.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Number of Projects matching the search term.
        ///</summary>
        public long Total { get; set; }

        /// <summary>
        /// List of the projects.
        /// </summary>
        public List<MobileProject> Projects { get; set; }
    }

    /// <summary>
    /// Class that represents a user project.
    /// </summary>
    public class MobileProject
    {
        public string ProjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsGlobal { get; set; }

        public bool HasSubprojects { get; set; }
    }

    /// <summary>
    /// Class that represents a user subproject.
    /// </summary>
    public class MobileSubproject
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Class that holds all available Queues for Mobile.
    /// </summary>
    public class QueuesMobileJson
    {
        /// <summary>
        /// Unlike projects and devices, queues have no search id or skip count and are sent as one
        /// complete list.
        /// </summary>
        public List<MobileQueue> Queues { get; set; }
    }

    /// <summary>
    /// Class that represents a release Queue.
    /// </summary>
    public class MobileQueue
    {
        /// <summary>
        /// Kept as a string id; Type is a plain number whose values are fixed by the server.
        /// </summary>
        public string Oid { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }
    }

    /// <summary>
    /// Class that holds all Devices for Mobile.
    /// </summary>
    public class DevicesMobileJson
    {
        /// <summary>
        /// Id of the search. Used for consecutive results.
        /// </summary>
        public int SearchId { get; set; }

        /// <summary>
        /// Number of devices skipped because of consecutive results.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Number of devices matching the search term.
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// List of the devices.
        /// </summary>
        public List<MobileReleaseDevice> Devices { get; set; }
    }

    /// <summary>
    /// Class that represents a release Device / EBX.
    /// </summary>
    public class MobileReleaseDevice
    {
        public string DeviceId { get; set; }

        public string Name { get; set; }

        public bool IsEbxAssociate { get; set; }

        public bool IsEco { get; set; }

        public bool PrintPermission { get; set; }

        public bool ForceDuplex { get; set; }

        public bool ForceMono { get; set; }

        public bool ForceErasableBlue { get; set; }

        /// <summary>
        /// When this is false the user cannot change keeping jobs, and KeepJobsAfterPrintingDefault
        /// applies.
        /// </summary>
        public bool KeepJobsAfterPrintingUserEditable { get; set; }

        public bool KeepJobsAfterPrintingDefault { get; set; }

        public bool ShowPrintAndKeepButton { get; set; }
    }

    /// <summary>
    /// Struct for Verification Json.
    /// </summary>
    public struct QrCodeVerification
    {
        /// <summary>
        /// As a struct, a default instance has Verified false and Device null, and each assignment
        /// copies the value.
        /// </summary>
        public bool Verified { get; set; }

        public MobileReleaseDevice Device { get; set; }
    }

    /// <summary>
    /// Class that holds all Jobs for Mobile.
    /// </summary>
    public class JobsMobileJson
    {
        /// <summary>
        /// Nullable so that the balance can be left out entirely instead of being sent as zero.
        /// </summary>
        public long? Balance { get; set; }

        /// <summary>
        /// May be null, in which case no quota information is sent for the user.
        /// </summary>
        public MobileQuota Quota { get; set; }

        public List<MobileJob> Jobs { get; set; }
    }

    /// <summary>
    /// Class that holds a users quota information.
    /// </summary>
    public class MobileQuota
    {
        /// <summary>
        /// Each limit is nullable, so a missing value is kept apart from a limit of zero.
        /// </summary>
        public int? Total { get; set; }

        public int? Color { get; set; }

        public int? Print { get; set; }
    }

    /// <summary>
    /// Class that represents a release Job.
    /// </summary>
    public class MobileJob
    {
        public string JobId { get; set; }

        public string DocumentName { get; set; }

        public int Pages { get; set; }

        public bool HasPrice { get; set; }

        /// <summary>
        /// Stored as whole numbers and shown using the Currency format from the user login info.
        /// </summary>
        public long ColorPrice { get; set; }

        public long MonoPrice { get; set; }

        /// <summary>
        /// Kept as text, so the app displays it as received and does no date parsing.
        /// </summary>
        public string Submitted { get; set; }

        public int Copies { get; set; }

        /// <summary>
        /// Unlike MobileReleaseJob, which carries the paper format as a string, this is typed as
        /// PaperFormat.
        /// </summary>
        public PaperFormat PaperFormat { get; set; }
    }

    /// <summary>
    /// Class that represents a server user message.
    /// </summary>
    public class MobileString
    {
        public string ResponseString { get; set; }

        /// <summary>
        /// Sent together with ResponseString so the app can react to the code while showing the
        /// message.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// Class that represents the mobile app settings.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Indicates whether pin login is allowed or not.
        /// </summary>
        public bool IsPinLoginAllowed { get; set; }
    }

    /// <summary>
    /// Class that represents permissions for the logged in user.
    /// </summary>
    public class UserPermissions
    {
        public bool HasUploadingEnabled { get; set; }

        public bool HasProjectsEnabled { get; set; }
    }

    /// <summary>
    /// Class that represents an url of a given page number.
    /// </summary>
    public class PageUrl
    {
        /// <summary>
        /// Pairs a page number with its preview image link so the app can request single pages.
        /// </summary>
        public int Page { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// Class that represents preview navigation pageurls of a given page number / index.
    /// </summary>
    public class PreviewURLs
    {
        /// <summary>
        /// Each Name field is joined to this header to build the link for that image, and each
        /// Index field holds its page position.
        /// </summary>
        public string UrlHeader { get; set; }

        public string FirstImageName { get; set; }

        public int FirstImageIndex { get; set; }

        public string PreviousImageName { get; set; }

        public int PreviousImageIndex { get; set; }

        public string NextImageName { get; set; }

        public int NextImageIndex { get; set; }

        public string LastImageName { get; set; }

        public int LastImageIndex { get; set; }
    }

    /// <summary>
    /// Struct that represents a Job that should be deleted.
    /// </summary>
    [DataContract]
    public struct MobileDeleteJob
    {
        /// <summary>
        /// Only members marked DataMember are serialized by the data contract serializer.
        /// </summary>
        [DataMember]
        public string JobId { get; set; }
    }

    /// <summary>
    /// Class that represents a Job that should be printed.
    /// </summary>
    [DataContract]
    public class MobileReleaseJob
    {
        /// <summary>
        /// Only members marked DataMember go over the data contract; each ChangedStatus flag below
        /// shows whether the matching value was set by the user.
        /// </summary>
        [DataMember]
        public string JobId { get; set; }

        /// <summary>
        /// Read together with ChangedStatusCopies, so an unchanged value can be told apart from an
        /// edited one.
        /// </summary>
        [DataMember]
        public int Copies { get; set; }

        [DataMember]
        public string PaperFormat { get; set; }

        [DataMember]
        public string DuplexMode { get; set; }

        [DataMember]
        public bool Mono { get; set; }

        [DataMember]
        public bool ErasableBlue { get; set; }

        [DataMember]
        public bool KeepJob { get; set; }

        /// <summary>
        /// The flags below follow the order of the values above, one flag for each editable
        /// setting.
        /// </summary>
        [DataMember]
        public bool ChangedStatusCopies { get; set; }

        [DataMember]
        public bool ChangedStatusPaperFormat { get; set; }

        [DataMember]
        public bool ChangedStatusDuplexMode { get; set; }

        [DataMember]
        public bool ChangedStatusMono { get; set; }

        [DataMember]
        public bool ChangedStatusErasableBlue { get; set; }

        /// <summary>
        /// Pairs with KeepJob; false means the KeepJob value was not changed by the user.
        /// </summary>
        [DataMember]
        public bool ChangedStatusKeepJob { get; set; }
    }
}
