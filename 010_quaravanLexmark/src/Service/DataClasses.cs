using quaravan.Core.DB.NestedBson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using quaravan.ToolBox.Misc;

namespace quaravan.Lexmark.Service
{
    /// <summary>
    /// Return object to the Lexmark Device which will be convertet to JSON
    /// </summary>
    public class LexmarkUserInfo
    {
        /// <summary>
        /// Username for User in Lexmark User EMail Password Format
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// EmailAddress of User
        /// </summary>
        public string EmailAddress { get; set; }

		/// <summary>
		/// Sender address, kept separate from EmailAddress.
		/// </summary>
		public string SenderEmail { get; set; }

		/// <summary>
		/// True if User was checked against activeDirectory
		/// </summary>
		public bool Authenticated { get; set; }

        /// <summary>
        /// Reason of failed authentication
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Parendargs
        /// </summary>
        public string Args { get; set; }

        /// <summary>
        /// The type of License, either Free or LICENSE
        /// </summary>
        public string LicenseType { get; set; }

        /// <summary>
        /// If License is a License-Subscription and therefor a Pro User
        /// </summary>
        public bool ProVersion { get; set; }

        /// <summary>
        /// True if balance from apCountingConstraint is used instead of quota
        /// </summary>
        public bool UseBalance { get; set; }

        /// <summary>
        /// True if quota from apCountingProjectedJobConstraint is used
        /// </summary>
        public bool UseQuota { get; set; }

        /// <summary>
        /// The User's project
        /// </summary>
        public string LastProject { get; set; }

        /// <summary>
        /// The User's subproject
        /// </summary>
        public string LastSubproject { get; set; }

        /// <summary>
        /// the User's home directory
        /// </summary>
        public string HomeDirectory { get; set; }

		/// <summary>
		/// indicates if projects should be used
		/// </summary>
		public bool ProjectsEnabled { get; set; }

		/// <summary>
		/// indicates if projects are mandatory
		/// </summary>
		public bool ProjectsMandatory { get; set; }

		/// <summary>
		/// Do not show projects of the user if the user has no jobs for these projects
		/// </summary>
		public bool SkipEmptyProjectList { get; set; }

		/// <summary>
		/// Do not show projects on value of Job List Format
		/// </summary>
		public bool SkipEmptyJobList { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether manual entry project is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if [manual entry project enabled]; otherwise, <c>false</c>.
		/// </value>
		public bool ManualEntryProjectEnabled { get; set; }


		/// <summary>
		/// Gets or sets a value indicating whether [show project list].
		/// </summary>
		/// <value>
		/// <c>true</c> if [show project list]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowProjectList { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether uploading is enabled for this device
		/// </summary>
		public bool UploadingEnabled { get; set; }

        /// <summary>
        /// The Currency-Format from Setting-Collection
        /// </summary>
        public CurrencyFormatJson Currency { get; set; }

		/// <summary>
		/// Should the Job be deleted after logout
		/// </summary>
		public bool WorkflowDeleteOnLogout { get; set; }

		/// <summary>
		/// Should running jobs be canceled if the USer logs out during a running print job
		/// </summary>
		public bool WorkflowCancelRunning { get; set; }

		/// <summary>
		/// Should the Job be deleted after an error during the printing process
		/// </summary>
		public bool WorkflowDeleteOnError { get; set; }

		/// <summary>
		/// After how many seconds here after the selected action should be performed
		/// </summary>
		public int WorkflowErrorTimeout { get; set; }

		/// <summary>
		/// Quick Print URLs for the user
		/// </summary>
		public List<string> QuickPrintUrls { get; set; }

		/// <summary>
		/// Gets or sets the release device.
		/// </summary>
		/// <value>
		/// The release device.
		/// </value>
		public LexmarkReleaseDevice ReleaseDevice { get; set; }

        #region Nested Types
        /// <summary>
        /// Object-Type for returning Currency-Format
        /// </summary>
        public class CurrencyFormatJson
        {
            /// <summary>
            /// Pattern for positive Amounts
            /// </summary>
            public string PositivePattern { get; set; }

            /// <summary>
            /// Pattern for negative Amounts
            /// </summary>
            public string NegativePattern { get; set; }

            /// <summary>
            /// Decimal separator symbol
            /// </summary>
            public string DecimalSeperator { get; set; }

            /// <summary>
            /// How many digits after decimal separator
            /// </summary>
            public int DigitsAfterDecimal { get; set; }

            /// <summary>
            /// Currency Symbol
            /// </summary>
            public string Symbol { get; set; }
        }
        #endregion
    }

    /// <summary>
    /// Return object to the Lexmark Device which will be convertet to JSON
    /// the values are case sensitive!!!
    /// </summary>
    public class ProjectsLexmarkJson
    {
        /// <summary>
        /// The user's project-search id, e.g. for initials
        /// </summary>
        public int SearchId { get; set; }

        /// <summary>
        /// Index for filtered and paged entries
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// if the result is filtered : 
        /// This object contains the total RESULTS of the search, while LexmarkUser.Projects.Count will only contain Lexmark.MaxElements elements
        /// if the result is not filtered: 
        /// this object contains the total available Projects (not for the user but according to the Project-Table)
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// The projects
        /// </summary>
        public List<LexmarkProject> Projects { get; set; }
    }

    /// <summary>
    /// Return object to the Lexmark Device which will be convertet to JSON
    /// the values are case sensitive!!!
    /// </summary>
    public class LexmarkProject
    {
        /// <summary>
        /// The project Oid
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// The Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// True if the Project is a GlobalProject 
        /// Global Projects are NOT connected to the User and can be selected from "All Projects"-List
        /// In order to use Global Projects the getProjects? - Method has to have the following parameters:
        /// includeglobal=1 & isglobal=1
        /// </summary>
        public bool IsGlobal { get; set; }

        /// <summary>
        /// If the Project has Subprojects => ShowProjects will do a new search in order to find subprojects
        /// </summary>
        public bool HasSubprojects { get; set; }
    }

    /// <summary>
    /// Sub Projects Container 
    /// </summary>
    public class SubProjectsLexmarkJson
    {
        /// <summary>
        /// The Subprojecs
        /// </summary>
        public List<LexmarkSubproject> SubProjects { get; set; }
    }

    /// <summary>
    /// Return object to the Lexmark Device which will be convertet to JSON
    /// the values are case sensitive!!!
    /// </summary>
    public class LexmarkSubproject
    {
        /// <summary>
        /// After a ShowProjects, only Name and Description are evaluated
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The Subproject-Description
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Queues Container
    /// </summary>
    public class QueuesLexmarkJson
    {
		/// <summary>
		/// The queues
		/// </summary>
		public List<LexmarkQueue> Queues { get; set; }
    }

    /// <summary>
    /// Queue as stated in the docu
    /// </summary>
    public class LexmarkQueue
    {
        /// <summary>
        /// Queue identifier.
        /// </summary>
        public string Oid { get; set; }

        /// <summary>
        /// Display name of the queue.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Queue type as a plain integer code.
        /// </summary>
        public int Type { get; set; }
    }

	/// <summary>
	/// Devices Container
	/// </summary>
	public class DevicesLexmarkJson
	{
		/// <summary>
		/// The user's project-search id, e.g. for initials
		/// </summary>
		public int SearchId { get; set; }

		/// <summary>
		/// Index for filtered and paged entries
		/// </summary>
		public int Skip { get; set; }

		/// <summary>
		/// if the result is filtered : 
		/// This object contains the total RESULTS of the search, while LexmarkUser.Projects.Count will only contain Lexmark.MaxElements elements
		/// if the result is not filtered: 
		/// this object contains the total available Projects (not for the user but according to the Project-Table)
		/// </summary>
		public long Total { get; set; }
		/// <summary>
		/// At most one page of devices, starting at Skip. Total counts the whole result, so Total
		/// may be larger than Devices.Count.
		/// </summary>
		public List<LexmarkReleaseDevice> Devices { get; set; }
	}

	/// <summary>
	/// A release device together with the rights the signed-in user has on it. Each permission flag
	/// is false unless set, so a device without explicit rights grants nothing.
	/// </summary>
	public class LexmarkReleaseDevice
	{
		/// <summary>
		/// The device OID
		/// </summary>
		public string DeviceId { get; set; }

		/// <summary>
		/// The device Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Does the device support print functionality for this user
		/// </summary>
		public bool PrintPermission { get; set; }

		/// <summary>
		/// Does the device support color print functionality for this user
		/// </summary>
		public bool PrintColorPermission { get; set; }

		/// <summary>
		/// Does the device support copy functionality for this user
		/// </summary>
		public bool CopyPermission { get; set; }

		/// <summary>
		/// Does the device support color copy functionality for this user
		/// </summary>
		public bool CopyColorPermission { get; set; }

		/// <summary>
		/// Does the device support fax functionality for this user
		/// </summary>
		public bool FaxPermission { get; set; }

		/// <summary>
		/// Does the device support fax output functionality for this user
		/// </summary>
		public bool FaxPrintPermission { get; set; }

		/// <summary>
		/// Does the device support USB print functionality for this user
		/// </summary>
		public bool UsbPrintPermission { get; set; }

		/// <summary>
		/// Does the device support USB color print functionality for this user
		/// </summary>
		public bool UsbColorPrintPermission { get; set; }

		/// <summary>
		/// Does the device support USB scan functionality for this user
		/// </summary>
		public bool UsbScanPermission { get; set; }

		/// <summary>
		/// Does the device support ftp functionality for this user
		/// </summary>
		public bool FtpPermission { get; set; }

		/// <summary>
		/// Does the device support email functionality for this user
		/// </summary>
		public bool EmailPermission { get; set; }

		/// <summary>
		/// Does the device support held jobs functionality for this user
		/// </summary>
		public bool HeldJobsPermission { get; set; }

		/// <summary>
		/// Should force duplex
		/// </summary>
		public bool ForceDuplex { get; set; }

		/// <summary>
		/// Should Force mono
		/// </summary>
		public bool ForceMono { get; set; }

		/// <summary>
		/// Default the job to mono
		/// </summary>
		public bool DefaultMono { get; set; }

		/// <summary>
		/// Default the job to duplex
		/// </summary>
		public bool DefaultDuplex { get; set; }

		/// <summary>
		/// Default the job to simplex
		/// </summary>
		public bool DefaultSimplex { get; set; }

		/// <summary>
		/// Tells the device to show the keep jobs after printing capability
		/// </summary>
		public bool KeepJobsAfterPrintingUserEditable { get; set; }

		/// <summary>
		/// Default the print jobs to be kept after printing
		/// </summary>
		public bool KeepJobsAfterPrintingDefault { get; set; }

		/// <summary>
		/// Shows the print and keep button
		/// </summary>
		public bool ShowPrintAndKeepButton { get; set; }
	}

	/// <summary>
	/// QR-Code verification result
	/// </summary>
	public struct QrCodeVerification
	{
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="QrCodeVerification"/> is verified.
		/// </summary>
		/// <value>
		///   <c>true</c> if verified; otherwise, <c>false</c>.
		/// </value>
		public bool Verified { get; set; }

		/// <summary>
		/// Null unless a device is attached. The struct default leaves Verified false, so read
		/// Device only after checking Verified.
		/// </summary>
		public LexmarkReleaseDevice Device { get; set; }
	}

	/// <summary>
	/// Return object to the Lexmark Device which will be convertet to JSON
	/// the values are case sensitive!!!
	/// </summary>
	public class LexmarkJobsJson
    {
        /// <summary>
        /// The balance if useBalance is true
        /// </summary>
        public long? Balance { get; set; }

        /// <summary>
        /// The limit for the mobile printing project if useProject is true
        /// </summary>
        public long? Limit { get; set; }

        /// <summary>
        /// The quota if useBalance is false
        /// </summary>
        public LexmarkQuota Quota { get; set; }

        /// <summary>
        /// The list of prices
        /// </summary>
        public LexmarkPrices Prices { get; set; }

        /// <summary>
        /// The jobs listed for the user. Their ColorPrice and MonoPrice are long, while the
        /// per-page rates in Prices are int, so totals computed from rates must be widened before
        /// they are compared or stored.
        /// </summary>
        public List<LexmarkJob> Jobs { get; set; }

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>
		/// The name of the user.
		/// </value>
		public string UserName { get; set; }

		/// <summary>
		/// A message to show on the device if a new job is submitted
		/// </summary>
		public string SinglePrintMessage { get; set; }

		/// <summary>
		/// If there are more than just 1 Jobs available - the device should call userapp/currentUserInfo to fetch all quick prints available.
		/// </summary>
		public bool QuickPrint { get; set; }

		/// <summary>
		/// A list of URLs for QuickPrint Mode - optimal screen size: 250 x 200
		/// </summary>
		public List<string> PrintUrls { get; set; }
	}

    /// <summary>
    /// Quota thing
    /// </summary>
    public class LexmarkQuota : IQuota
    {
        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Total { get; set; }

        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Color { get; set; }

        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Print { get; set; }

        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Scan { get; set; }

        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Copy { get; set; }

        /// <summary>
        /// if null there is no limit
        /// </summary>
        public int? Fax { get; set; }


        public Map<string, int?> GetAllQuotas()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Prices thing
    /// </summary>
    public class LexmarkPrices
    {
        /// <summary>
        /// Per-page rate for black printing on large paper. The rates are int while job prices are
        /// long, so keep the same units when combining them.
        /// </summary>
        public int BlackLarge { get; set; }

        /// <summary>
        /// Per-page rate for black printing on small paper.
        /// </summary>
        public int BlackSmall { get; set; }

        /// <summary>
        /// Per-page rate for two-color printing on large paper.
        /// </summary>
        public int TwinColorLarge { get; set; }

        /// <summary>
        /// Per-page rate for two-color printing on small paper.
        /// </summary>
        public int TwinColorSmall { get; set; }

        /// <summary>
        /// Per-page rate for full-color printing on large paper.
        /// </summary>
        public int FullColorLarge { get; set; }

        /// <summary>
        /// Per-page rate for full-color printing on small paper.
        /// </summary>
        public int FullColorSmall { get; set; }

        /// <summary>
        /// Per-page rate for color scans.
        /// </summary>
        public int ScanColor { get; set; }

        /// <summary>
        /// Per-page rate for black scans.
        /// </summary>
        public int ScanBlack { get; set; }
    }

    /// <summary>
    /// Job thing
    /// </summary>
    public class LexmarkJob
    {
        /// <summary>
        /// Identifier the device sends back in LexmarkReleaseJob or LexmarkDeleteJob to address
        /// this job.
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// Document name shown on the device.
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// Page count of the job.
        /// </summary>
        public int Pages { get; set; }

        /// <summary>
        /// When false, ColorPrice and MonoPrice are not set from a price and stay zero.
        /// </summary>
        public bool HasPrice { get; set; }

        /// <summary>
        /// Price of the job when printed in color. It only means something when HasPrice is true.
        /// </summary>
        public long ColorPrice { get; set; }

        /// <summary>
        /// Price of the job when printed in mono. It only means something when HasPrice is true.
        /// </summary>
        public long MonoPrice { get; set; }

        /// <summary>
        /// Submission time, passed to the device as text rather than as a date value.
        /// </summary>
        public string Submitted { get; set; }

        /// <summary>
        /// Job list format as text, passed through to the device.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Owner of the job.
        /// </summary>
        public string User { get; set; }

		/// <summary>
		/// Number of copies on Job
		/// </summary>
		public int Copies { get; set; }

		/// <summary>
		/// The duplex mode from Lexmark.DuplexMode
		/// </summary>
		public string DuplexMode { get; set; }

		/// <summary>
		/// Flag for whether the job should be printed in Monochrome or not.
		/// </summary>
		public bool Mono { get; set; }
	}

    /// <summary>
    /// Object which is returned to the Lexmark-Device
    /// </summary>
    public class LexmarkString
    {
        /// <summary>
        /// Errorstring as in api apMethodResult: userapp_messagerr
        /// You have to LexmarkserviceRoundup the item into a new object of the Method Return Type
        /// </summary>
        public string ResponseString { get; set; }

        /// <summary>
        /// Errorcode as in api apMethodResult: errorcode
        /// You have to LexmarkserviceRoundup the item into a new object of the Method Return Type
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Errorinfo as in api apMethodResult:10/11/12 etc
        /// You have to LexmarkserviceRoundup the item into a new object of the Method Return Type
        /// </summary>
        public string ErrorInfo { get; set; }

		/// <summary>
		/// A list of URLs for QuickPrint Mode - optimal screen size: 250 x 200
		/// </summary>
		public List<string> PrintUrls { get; set; }
	}

	/// <summary>
	/// Device settings returned to the device. ResponseString carries the message text in the same
	/// way as in LexmarkString.
	/// </summary>
	public class LexmarkDeviceSetting
	{
		/// <summary>
		/// Errorstring as in api apMethodResult: userapp_messagerr
		/// You have to LexmarkserviceRoundup the item into a new object of the Method Return Type
		/// </summary>
		public string ResponseString { get; set; }

		/// <summary>
		///  True if Pincode Dialog is shown before username Dialog
		/// </summary>
		public bool UsePinFirst { get; set; }

		/// <summary>
		/// False of the Device is in login Mode
		/// </summary>
		public bool AllowDirectPrint { get; set; }

		/// <summary>
		/// Whether cloud mode is enabled for the device.
		/// </summary>
		public bool CloudModeEnabled { get; set; }

		/// <summary>
		/// Whether the device offers a guest login.
		/// </summary>
		public bool GuestLoginEnabled { get; set; }

		/// <summary>
		/// When true, the guest screen is shown before the normal login.
		/// </summary>
		public bool ShowGuestScreenFirst { get; set; }

		/// <summary>
		/// Label for the guest button.
		/// </summary>
		public string GuestButtonText { get; set; }
	
		/// <summary>
		/// Interval in minutes between device supplies updates. At the default of zero no interval
		/// is given.
		/// </summary>
		public int UpdateDeviceSuppliesIntervalMinutes { get; set; }

	}

	/// <summary>
	/// Links one page number to its preview image URL.
	/// </summary>
	public class PageUrl
	{
		/// <summary>
		/// Gets or sets the page.
		/// </summary>
		/// <value>
		/// The page.
		/// </value>
		public int Page { get; set; }

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>
		/// The URL.
		/// </value>
		public string Url { get; set; }
	}


    /// <summary>
    /// Return object to the Lexmark Device which will be convertet to JSON
    /// the values are case sensitive!!!
    /// </summary>
    public class LexmarkJobStats
    {
        /// <summary>
        /// Property names in this class are lower camel case to match the JSON the device sends.
        /// Renaming them breaks binding, because the values are case sensitive.
        /// </summary>
        public string jobID { get; set; }
        /// <summary>
        /// Amount of Color Pages
        /// </summary>
        public int numColorPages { get; set; }

        /// <summary>
        /// Amount of Mono Pages
        /// </summary>
        public int numMonoPages { get; set; }

        /// <summary>
        /// Amount of Pages Scanned
        /// </summary>
        public int numPagesScanned { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// JobName
        /// </summary>
        public string jobName { get; set; }

        /// <summary>
        /// starttime in seconds since EPOCH
        /// </summary>
        public long startTime { get; set; }

        /// <summary>
        /// endtime in seconds since EPOCH
        /// </summary>
        public long finishTime { get; set; }

        /// <summary>
        /// Usually PrintStats
        /// </summary>
        public string esfJobType { get; set; }

        /// <summary>
        /// The Status: Cancelled, Complete, Held, Purged
        /// </summary>
        public string status { get; set; }

		/// <summary>
		/// A list of the Page-Side-Objects
		/// </summary>
		public List<LexmarkPrintSide> prints { get; set; }

		/// <summary>
		/// A list of the scan-page-Objects
		/// </summary>
		public List<LexmarkScanSide> scans { get; set; }

		/// <summary>
		/// The project buchen wird gesendet
		/// </summary>
		public string project { get; set; }

		/// <summary>
		/// The subproject buchen wird gesendet
		/// </summary>
		public string subProject { get; set; }

	}

	/// <summary>
	/// Object to receive buchen-verification events from normal devices
	/// </summary>
	public class LexmarkUserEvent
    {
        /// <summary>
        /// The type of the event - "com.lexmark.UserEvent"
        /// </summary>
        public string type { get; set; }
    }

    /// <summary>
    /// One printed page side from the job statistics. Property names stay lower camel case to match
    /// the incoming JSON.
    /// </summary>
    public class LexmarkPrintSide
    {
        /// <summary>
        /// The page Index / Number
        /// </summary>
        public int pageNumber { get; set; }

        /// <summary>
        /// Print Darkness of the page
        /// </summary>
        public int printDarkness { get; set; }

        /// <summary>
        /// Copy-paper media size
        /// </summary>
        public string mediaSize { get; set; }

        /// <summary>
        /// Copy-paper media type
        /// </summary>
        public string mediaType { get; set; }

        /// <summary>
        /// True when it's a back page
        /// </summary>
        public bool isBack { get; set; }

        /// <summary>
        /// True when it's a back and blank page
        /// </summary>
        public bool isBackBlank { get; set; }

        /// <summary>
        /// True when it's a back and colored page
        /// </summary>
        public bool isBackColor { get; set; }

        /// <summary>
        /// True when it's a blank page
        /// </summary>
        public bool isBlank { get; set; }

        /// <summary>
        /// True when it's a colored page
        /// </summary>
        public bool isColor { get; set; }

        /// <summary>
        /// True when it's a duplex page
        /// </summary>
        public bool isDuplex { get; set; }

        /// <summary>
        /// True when it's a jog page
        /// </summary>
        public bool isJog { get; set; }

        /// <summary>
        /// Some stats with area of ciomp in percent
        /// </summary>
        public LexmarkPrintSideCoverageInfo coverageInfo { get; set; }
    }

    /// <summary>
    /// Scan-Side-Object for buchen Json
    /// </summary>
    public class LexmarkScanSide
    {
        /// <summary>
        /// Index/Number of the page
        /// </summary>
        public int pageNumber { get; set; }

        /// <summary>
        /// Color configuration of the page
        /// "esfJobType": "ScanStats",
        /// </summary>
        public string colorType { get; set; }

        /// <summary>
        /// source of scan
        /// "esfJobType": "ScanStats"
        /// </summary>
        public string scanSource { get; set; }

        /// <summary>
        /// paper-size of the page
        /// "esfJobType": "ScanStats"
        /// </summary>
        public string mediaSize { get; set; }

        /// <summary>
        /// True when it's a duplex page
        /// "esfJobType": "ScanStats",
        /// </summary>
        public bool isDuplex { get; set; }
    }

    /// <summary>
    /// Some stats about area covered with ciomp
    /// </summary>
    public class LexmarkPrintSideCoverageInfo
    {
        /// <summary>
        /// Percentage of covered area in black in percent
        /// </summary>
        public double black { get; set; }

        /// <summary>
        /// Percentage of covered area in cyan in percent
        /// </summary>
        public double cyan { get; set; }

        /// <summary>
        /// Percentage of covered area in magentain percent
        /// </summary>
        public double magenta { get; set; }

        /// <summary>
        /// Percentage of covered area in yellow in percent
        /// </summary>
        public double yellow { get; set; }
    }

    /// <summary>
    /// The preview URLs object
    /// </summary>
    public class PreviewURLs
    {
        /// <summary>
        /// the url pathfragment
        /// </summary>
        public string UrlHeader { get; set; }

        /// <summary>
        /// The first image to show name
        /// </summary>
        public string FirstImageName { get; set; }

        /// <summary>
        /// The first image to show index
        /// </summary>
        public int FirstImageIndex { get; set; }

        /// <summary>
        /// The previous image to show name
        /// </summary>
        public string PreviousImageName { get; set; }

        /// <summary>
        /// The previous image to show index
        /// </summary>
        public int PreviousImageIndex { get; set; }

        /// <summary>
        /// The next image to show name
        /// </summary>
        public string NextImageName { get; set; }

        /// <summary>
        /// The next image to show index
        /// </summary>
        public int NextImageIndex { get; set; }

        /// <summary>
        /// The last image to show name
        /// </summary>
        public string LastImageName { get; set; }

        /// <summary>
        /// The last image to show index
        /// </summary>
        public int LastImageIndex { get; set; }
    }

    /// <summary>
    /// The delete job data object
    /// </summary>
    [DataContract]
    public struct LexmarkDeleteJob
    {
        /// <summary>
        /// Gets or sets the job identifier.
        /// </summary>
        /// <value>
        /// The job identifier.
        /// </value>
        [DataMember]
        public string JobId { get; set; }
    }

    /// <summary>
    /// The release job data object
    /// </summary>
	[DataContract]
	public class LexmarkReleaseJob
    {
		/// <summary>
		/// Gets or sets the job identifier.
		/// </summary>
		/// <value>
		/// The job identifier.
		/// </value>
		[DataMember]
		public string JobId { get; set; }

		/// <summary>
		/// Gets or sets the copies.
		/// </summary>
		/// <value>
		/// The copies.
		/// </value>
		[DataMember]
		public int Copies { get; set; }

		/// <summary>
		/// Gets or sets the duplex mode.
		/// </summary>
		/// <value>
		/// The duplex mode.
		/// </value>
		[DataMember]
		public string DuplexMode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is mono.
		/// </summary>
		/// <value>
		///   <c>true</c> if mono; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool Mono { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [keep job].
		/// </summary>
		/// <value>
		///   <c>true</c> if [keep job]; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool KeepJob { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [changed status copies].
		/// </summary>
		/// <value>
		///   <c>true</c> if [changed status copies]; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool ChangedStatusCopies { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [changed status duplex mode].
		/// </summary>
		/// <value>
		///   <c>true</c> if [changed status duplex mode]; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool ChangedStatusDuplexMode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [changed status mono].
		/// </summary>
		/// <value>
		///   <c>true</c> if [changed status mono]; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool ChangedStatusMono { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [changed status keep job].
		/// </summary>
		/// <value>
		///   <c>true</c> if [changed status keep job]; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool ChangedStatusKeepJob { get; set; }
	}
}
