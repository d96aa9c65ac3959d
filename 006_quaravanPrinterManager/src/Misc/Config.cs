/*
 * Gives the rest of the program one static point of access to its settings, passing nearly every
 * read and write on to a single replaceable store object held in _config. Each property getter and
 * setter forwards to that object on every call, and nothing is cached here. So a value read or
 * written before TurnIntoDb or TurnIntoRegistry goes to the old store, and everything after goes
 * to the new one. A few members are not forwarded. CloudMode and AzureMode are fixed or derived
 * here, LocalCloudMode lives in a field of this class, and EnvironmentDefaultEncoding is computed
 * from the platform.
 */
using Microsoft.Win32;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Misc
{
    internal sealed class Config
    {
        /// <summary>
        /// Shared by every forwarding member below and replaced as a whole by the two Turn methods.
        /// Every property reads this field afresh on each call, so a switch takes effect for the
        /// next access. Values handed out before the switch are not touched.
        /// </summary>
        private static IConfig _config = new ConfigRegistry();
        /// <summary>
        /// Kept in this class rather than in the store, so it survives TurnIntoDb and
        /// TurnIntoRegistry and starts as false on every process start.
        /// </summary>
        private static bool _localCloudMode = false;

        /// <summary>
        /// Swaps in a new ConfigDb instance. No values are copied across from the previous store,
        /// so from here on every forwarding property reports whatever the new instance returns.
        /// </summary>
        public static void TurnIntoDb()
        {
            _config = new ConfigDb();
        }

        /// <summary>
        /// Builds a fresh ConfigRegistry on every call, even if the current store is already one,
        /// so no state held in the previous instance object is reused.
        /// </summary>
        public static void TurnIntoRegistry()
        {
            _config = new ConfigRegistry();
        }

        /// <summary>
        /// Acts on whichever store is current at the moment of the call, so calling it before or
        /// after TurnIntoDb reaches different objects.
        /// </summary>
        public static void PatchMoveToSmallBusiness()
        {
            _config.PatchMoveToSmallBusiness();
        }

        //ObjectId
        public static string ObjectId
        {
            // Like every forwarding getter in this class, this asks the current store each time,
            // so two reads separated by a store switch can differ.
            get { return _config.ObjectId; }
            // Setters write straight through with no checks in this class, so null or empty
            // strings reach the store as given.
            set { _config.ObjectId = value; }
        }

        //Port
        public static int Port
        {
            get { return _config.Port; }
            // No range check here: 0, negative numbers or values above 65535 are passed to the
            // store unchanged.
            set { _config.Port = value; }
        }

        //DataServerIP
        public static string DataServerIP
        {
            get { return _config.DataServerIP; }
            // Forwarded as plain text. This class does not parse or validate the address.
            set { _config.DataServerIP = value; }
        }

        //DataServerPort
        public static int DataServerPort
        {
            get { return _config.DataServerPort; }
            set { _config.DataServerPort = value; }
        }

        //IpAddress
        public static string IpAddress
        {
            get { return _config.IpAddress; }
            set { _config.IpAddress = value; }
        }

        //CloudMode
        public static bool CloudMode
        {
            // Always false, so AzureMode is always false and EnvironmentDefaultEncoding uses
            // Encoding.Default on Windows.
            get { return false; }
        }

        //LocalCloudMode
        public static bool LocalCloudMode
        {
            // Reads and writes only the local field and never the store, unlike the surrounding
            // properties.
            get { return _localCloudMode; }
            set { _localCloudMode = value; }
        }

        //AzureMode
        public static bool AzureMode
        {
            // Short-circuit evaluation: because CloudMode returns false, the && stops there and
            // LocalCloudMode is never read. For example, with LocalCloudMode set to true this
            // still yields false && … = false.
            get { return CloudMode && !LocalCloudMode; }
        }

        //DevelopmentMode
        public static bool DevelopmentMode
        {
            // The plain flag and the three suffixed flags that follow are separate store values.
            // This class does not combine them or make one imply another.
            get { return _config.DevelopmentMode; }
            set { _config.DevelopmentMode = value; }
        }

        //DevelopmentModeIP
        public static bool DevelopmentModeIP
        {
            get { return _config.DevelopmentModeIP; }
            set { _config.DevelopmentModeIP = value; }
        }

        //DevelopmentModeAC
        public static bool DevelopmentModeAC
        {
            get { return _config.DevelopmentModeAC; }
            set { _config.DevelopmentModeAC = value; }
        }

        //DevelopmentModeDS
        public static bool DevelopmentModeDS
        {
            get { return _config.DevelopmentModeDS; }
            set { _config.DevelopmentModeDS = value; }
        }

        //WriteAllPrintJobsToHDD
        public static bool WriteAllPrintJobsToHDD
        {
            // This bool and the string-typed setting of similar name below are forwarded
            // independently, and this class does not keep them in step.
            get { return _config.WriteAllPrintJobsToHDD; }
            set { _config.WriteAllPrintJobsToHDD = value; }
        }

        //WriteAllPrintJobsToHDD2
        public static string WriteAllPrintJobsToHDD2
        {
            // Typed as string, not bool, so whatever text the store holds is handed back
            // unconverted.
            get { return _config.WriteAllPrintJobsToHDD2; }
            set { _config.WriteAllPrintJobsToHDD2 = value; }
        }

        //WriteAllDirectPrintJobsToHDD
        public static bool WriteAllDirectPrintJobsToHDD
        {
            get { return _config.WriteAllDirectPrintJobsToHDD; }
            set { _config.WriteAllDirectPrintJobsToHDD = value; }
        }

        //WriteAllDirectPrintJobsToHDD2
        public static string WriteAllDirectPrintJobsToHDD2
        {
            get { return _config.WriteAllDirectPrintJobsToHDD2; }
            set { _config.WriteAllDirectPrintJobsToHDD2 = value; }
        }

        //WriteAllPrintJobsToHddDirectory
        public static string WriteAllPrintJobsToHddDirectory
        {
            // The directory text is passed through without any existence or path-format check
            // here.
            get { return _config.WriteAllPrintJobsToHddDirectory; }
            set { _config.WriteAllPrintJobsToHddDirectory = value; }
        }

        //DebugRawPrint
        public static bool DebugRawPrint
        {
            get { return _config.DebugRawPrint; }
            set { _config.DebugRawPrint = value; }
        }

        //DebugIppPrint
        public static bool DebugIppPrint
        {
            get { return _config.DebugIppPrint; }
            set { _config.DebugIppPrint = value; }
        }

        //RawPrintSendBufferSize
        public static int RawPrintSendBufferSize
        {
            // The send-buffer and buffer sizes are separate values with no lower bound or relation
            // enforced here, so 0 or a negative number passes through.
            get { return _config.RawPrintSendBufferSize; }
            set { _config.RawPrintSendBufferSize = value; }
        }

        //RawPrintBufferSize
        public static int RawPrintBufferSize
        {
            get { return _config.RawPrintBufferSize; }
            set { _config.RawPrintBufferSize = value; }
        }

        //RawPrintSocketShutDown
        public static bool RawPrintSocketShutDown
        {
            get { return _config.RawPrintSocketShutDown; }
            set { _config.RawPrintSocketShutDown = value; }
        }

        //RawPrintCloseTimeout
        public static int RawPrintCloseTimeout
        {
            // Forwarded as a raw int. This class applies no unit conversion or default.
            get { return _config.RawPrintCloseTimeout; }
            set { _config.RawPrintCloseTimeout = value; }
        }

        //DirectRawPrintSendBufferSize
        public static int DirectRawPrintSendBufferSize
        {
            get { return _config.DirectRawPrintSendBufferSize; }
            set { _config.DirectRawPrintSendBufferSize = value; }
        }

        //DirectRawPrintBufferSize
        public static int DirectRawPrintBufferSize
        {
            get { return _config.DirectRawPrintBufferSize; }
            set { _config.DirectRawPrintBufferSize = value; }
        }

        //RawPrintFixSend
        public static bool RawPrintFixSend
        {
            // Only forwarded here; what the flag changes in sending is decided by callers.
            get { return _config.RawPrintFixSend; }
            set { _config.RawPrintFixSend = value; }
        }

        //SpoolerTimeout
        public static int SpoolerTimeout
        {
            get { return _config.SpoolerTimeout; }
            set { _config.SpoolerTimeout = value; }
        }

        //IgnoreJobsEndsWith
        public static string IgnoreJobsEndsWith
        {
            // Held as one string. Any splitting into several endings is left to the code that
            // reads it.
            get { return _config.IgnoreJobsEndsWith; }
            set { _config.IgnoreJobsEndsWith = value; }
        }

        //IgnoreJobs
        public static string IgnoreJobs
        {
            // Forwarded as a single unparsed string, so an empty value reaches callers as empty
            // and not as null unless the store returns null.
            get { return _config.IgnoreJobs; }
            set { _config.IgnoreJobs = value; }
        }

        //OnlyUseVirtualQueueCleaner
        public static bool OnlyUseVirtualQueueCleaner
        {
            get { return _config.OnlyUseVirtualQueueCleaner; }
            set { _config.OnlyUseVirtualQueueCleaner = value; }
        }

        //StaticLocalPrintServer
        public static bool StaticLocalPrintServer
        {
            get { return _config.StaticLocalPrintServer; }
            set { _config.StaticLocalPrintServer = value; }
        }

        //LocalPrintServerUseRefresh
        public static bool LocalPrintServerUseRefresh
        {
            get { return _config.LocalPrintServerUseRefresh; }
            set { _config.LocalPrintServerUseRefresh = value; }
        }

        //QueueCleanerUseRefresh
        public static bool QueueCleanerUseRefresh
        {
            get { return _config.QueueCleanerUseRefresh; }
            set { _config.QueueCleanerUseRefresh = value; }
        }

        //QueueCleanerExtraLogging
        public static bool QueueCleanerExtraLogging
        {
            get { return _config.QueueCleanerExtraLogging; }
            set { _config.QueueCleanerExtraLogging = value; }
        }

        //VirtualQueueCleanerWait
        public static int VirtualQueueCleanerWait
        {
            get { return _config.VirtualQueueCleanerWait; }
            set { _config.VirtualQueueCleanerWait = value; }
        }

        //VirtualQueueCleanerTimeout
        public static int VirtualQueueCleanerTimeout
        {
            get { return _config.VirtualQueueCleanerTimeout; }
            set { _config.VirtualQueueCleanerTimeout = value; }
        }

        //DirectQueueCleaner
        public static bool DirectQueueCleaner
        {
            get { return _config.DirectQueueCleaner; }
            set { _config.DirectQueueCleaner = value; }
        }

        //DirectQueueCleanerCounter
        public static int DirectQueueCleanerCounter
        {
            // The counter, wait and timeout values of this group are independent ints. This class
            // applies no ordering, such as timeout being larger than wait.
            get { return _config.DirectQueueCleanerCounter; }
            set { _config.DirectQueueCleanerCounter = value; }
        }

        //DirectQueueCleanerWait
        public static int DirectQueueCleanerWait
        {
            get { return _config.DirectQueueCleanerWait; }
            set { _config.DirectQueueCleanerWait = value; }
        }

        //DirectQueueCleanerTimeout
        public static int DirectQueueCleanerTimeout
        {
            get { return _config.DirectQueueCleanerTimeout; }
            set { _config.DirectQueueCleanerTimeout = value; }
        }

        //GetMonitoringPrinterListWait
        public static int GetMonitoringPrinterListWait
        {
            // Forwarded unchanged, and zero is not replaced by a default here, unlike the
            // spool-dir sleep handled in SpoolDirWatcher.
            get { return _config.GetMonitoringPrinterListWait; }
            set { _config.GetMonitoringPrinterListWait = value; }
        }

        //LogAllPrintJobs
        public static bool LogAllPrintJobs
        {
            get { return _config.LogAllPrintJobs; }
            set { _config.LogAllPrintJobs = value; }
        }

        //LogDirMaxSize
        public static long LogDirMaxSize
        {
            // Typed long, so sizes past the int limit of 2,147,483,647 can be stored.
            get { return _config.LogDirMaxSize; }
            set { _config.LogDirMaxSize = value; }
        }

        //LogDeleteAfterDays
        public static int LogDeleteAfterDays
        {
            get { return _config.LogDeleteAfterDays; }
            set { _config.LogDeleteAfterDays = value; }
        }

        //UseManagementObjectSearcher
        public static bool UseManagementObjectSearcher
        {
            get { return _config.UseManagementObjectSearcher; }
            set { _config.UseManagementObjectSearcher = value; }
        }

        //JobCounter
        public static int JobCounter
        {
            // This property and the suffix-keyed pair below are separate members of the store.
            // This class does not link them; any relation is up to the store.
            get { return _config.JobCounter; }
            set { _config.JobCounter = value; }
        }

        /// <summary>
        /// Writes the counter for one suffix, and the store decides how suffixes are kept apart.
        /// </summary>
        public static void SetJobCounter(int value, string suffix)
        {
            _config.SetJobCounter(value, suffix);
        }

        public static int GetJobCounter(string suffix)
        {
            // Returns the store's value for this suffix. No lock is taken here around a read
            // followed by SetJobCounter.
            return _config.GetJobCounter(suffix);
        }

        //ResolveSendingHost
        public static bool ResolveSendingHost
        {
            get { return _config.ResolveSendingHost; }
            set { _config.ResolveSendingHost = value; }
        }

        //DebugResolveSendingHost
        public static bool DebugResolveSendingHost
        {
            get { return _config.DebugResolveSendingHost; }
            set { _config.DebugResolveSendingHost = value; }
        }

        //DebugResolveSendingHostForIp
        public static string DebugResolveSendingHostForIp
        {
            // Carried as a string. Any matching against a sending address is left to the caller.
            get { return _config.DebugResolveSendingHostForIp; }
            set { _config.DebugResolveSendingHostForIp = value; }
        }

        //SpoolerInterval
        public static int SpoolerInterval
        {
            get { return _config.SpoolerInterval; }
            set { _config.SpoolerInterval = value; }
        }

        //SpoolerWaitError
        public static int SpoolerWaitError
        {
            get { return _config.SpoolerWaitError; }
            set { _config.SpoolerWaitError = value; }
        }

        //WinSpoolTimeout
        public static int WinSpoolTimeout
        {
            get { return _config.WinSpoolTimeout; }
            set { _config.WinSpoolTimeout = value; }
        }

        //PclXlFastAnalysis
        public static bool PclXlFastAnalysis
        {
            get { return _config.PclXlFastAnalysis; }
            set { _config.PclXlFastAnalysis = value; }
        }

        //PclXlDeepAnalysis
        public static bool PclXlDeepAnalysis
        {
            get { return _config.PclXlDeepAnalysis; }
            set { _config.PclXlDeepAnalysis = value; }
        }

        //PclXlDeepAnalysisMaxJobSize
        public static long PclXlDeepAnalysisMaxJobSize
        {
            // Typed long like the log size limit, so job sizes above the int range fit.
            get { return _config.PclXlDeepAnalysisMaxJobSize; }
            set { _config.PclXlDeepAnalysisMaxJobSize = value; }
        }

        //PclXlDeepAnalysisSkipIfJobEndPjl
        public static bool PclXlDeepAnalysisSkipIfJobEndPjl
        {
            get { return _config.PclXlDeepAnalysisSkipIfJobEndPjl; }
            set { _config.PclXlDeepAnalysisSkipIfJobEndPjl = value; }
        }

        //XpsFastAnalysis
        public static bool XpsFastAnalysis
        {
            get { return _config.XpsFastAnalysis; }
            set { _config.XpsFastAnalysis = value; }
        }

        //XpsConvertToPdf
        public static bool XpsConvertToPdf
        {
            get { return _config.XpsConvertToPdf; }
            set { _config.XpsConvertToPdf = value; }
        }

        //AnalyzePdfAfterConvert
        public static bool AnalyzePdfAfterConvert
        {
            get { return _config.AnalyzePdfAfterConvert; }
            set { _config.AnalyzePdfAfterConvert = value; }
        }

        //AnalysePostScript
        public static bool AnalysePostScript
        {
            get { return _config.AnalysePostScript; }
            set { _config.AnalysePostScript = value; }
        }

        //AnalysePostScriptBytesRead
        public static int AnalysePostScriptBytesRead
        {
            get { return _config.AnalysePostScriptBytesRead; }
            // An int byte count forwarded unchanged. Zero or negative values are not corrected
            // here.
            set { _config.AnalysePostScriptBytesRead = value; }
        }

        //PostScriptGetCopies
        public static bool PostScriptGetCopies
        {
            get { return _config.PostScriptGetCopies; }
            set { _config.PostScriptGetCopies = value; }
        }

        //OnlyAllowPclAndPS
        public static bool OnlyAllowPclAndPS
        {
            get { return _config.OnlyAllowPclAndPS; }
            set { _config.OnlyAllowPclAndPS = value; }
        }

        //HeartbeatInterval
        public static int HeartbeatInterval
        {
            get { return _config.HeartbeatInterval; }
            set { _config.HeartbeatInterval = value; }
        }

        //IppServerHandlerSleep
        public static int IppServerHandlerSleep
        {
            get { return _config.IppServerHandlerSleep; }
            set { _config.IppServerHandlerSleep = value; }
        }

        //IppServerHandlerStart
        public static bool IppServerHandlerStart
        {
            get { return _config.IppServerHandlerStart; }
            set { _config.IppServerHandlerStart = value; }
        }

        //IppServerStart
        public static bool IppServerStart
        {
            get { return _config.IppServerStart; }
            set { _config.IppServerStart = value; }
        }

        //IppServerShowLog
        public static bool IppServerShowLog
        {
            get { return _config.IppServerShowLog; }
            set { _config.IppServerShowLog = value; }
        }

        //ippsPrintingTimeout
        public static long IppsPrintingTimeout
        {
            get { return _config.IppsPrintingTimeout; }
            set { _config.IppsPrintingTimeout = value; }
        }

        //IppHttpPort
        public static int IppHttpPort
        {
            get { return _config.IppHttpPort; }
            set { _config.IppHttpPort = value; }
        }

        //IppHttpsPort
        public static int IppHttpsPort
        {
            get { return _config.IppHttpsPort; }
            set { _config.IppHttpsPort = value; }
        }

        //ExternalHostName
        public static string ExternalHostName
        {
            get { return _config.ExternalHostName; }
            set { _config.ExternalHostName = value; }
        }

        //BonjourEnabled
        public static string BonjourEnabled
        {
            // Typed as string, not bool, so callers receive the stored text and must interpret it
            // themselves.
            get { return _config.BonjourEnabled; }
            set { _config.BonjourEnabled = value; }
        }

        //ProVersion
        public static bool ProVersion
        {
            get { return _config.ProVersion; }
            set { _config.ProVersion = value; }
        }

        //ProjectCodeFromPjl
        public static string ProjectCodeFromPjl
        {
            get { return _config.ProjectCodeFromPjl; }
            set { _config.ProjectCodeFromPjl = value; }
        }

        //SnmpTimeout
        public static int SnmpTimeout
        {
            get { return _config.SnmpTimeout; }
            set { _config.SnmpTimeout = value; }
        }

        //DebugPrintJobAnalysis
        public static bool DebugPrintJobAnalysis
        {
            get { return _config.DebugPrintJobAnalysis; }
            set { _config.DebugPrintJobAnalysis = value; }
        }

        //ParseBufferSize
        public static int ParseBufferSize
        {
            get { return _config.ParseBufferSize; }
            set { _config.ParseBufferSize = value; }
        }

        //ParseTimeLimit
        public static int ParseTimeLimit
        {
            get { return _config.ParseTimeLimit; }
            set { _config.ParseTimeLimit = value; }
        }

        //DebugParse
        public static int DebugParse
        {
            // An int rather than a bool, so levels beyond on/off can be stored and returned
            // unchanged.
            get { return _config.DebugParse; }
            set { _config.DebugParse = value; }
        }

        //DebugSpooler
        public static bool DebugSpooler
        {
            get { return _config.DebugSpooler; }
            set { _config.DebugSpooler = value; }
        }

        //DebugSnmpDeviceEmulator
        public static bool DebugSnmpDeviceEmulator
        {
            get { return _config.DebugSnmpDeviceEmulator; }
            set { _config.DebugSnmpDeviceEmulator = value; }
        }

        //StartSnmpDeviceEmulator
        public static bool StartSnmpDeviceEmulator
        {
            get { return _config.StartSnmpDeviceEmulator; }
            // Only forwarded here. Starting anything based on this flag happens in code that reads
            // it.
            set { _config.StartSnmpDeviceEmulator = value; }
        }

        //SpoolDirWatcherSleep
        public static int SpoolDirWatcherSleep
        {
            get { return _config.SpoolDirWatcherSleep; }
            set { _config.SpoolDirWatcherSleep = value; }
        }

        //HpGetGuidTimeout
        public static int HpGetGuidTimeout
        {
            get { return _config.HpGetGuidTimeout; }
            set { _config.HpGetGuidTimeout = value; }
        }

        //HpGetGuidSleep
        public static int HpGetGuidSleep
        {
            get { return _config.HpGetGuidSleep; }
            set { _config.HpGetGuidSleep = value; }
        }

        /// <summary>
        /// Computed at each read and never stored in _config, so switching stores does not affect
        /// it. With CloudMode fixed to false, the result depends only on Platform: Win32NT gives
        /// Encoding.Default, while any other value, for example Unix, gives code page 1252.
        /// </summary>
        public static System.Text.Encoding EnvironmentDefaultEncoding
        {
            // Code page 1252 is requested explicitly in cloud mode and off Windows (Mono's Encoding.Default
            // is UTF-8 or ASCII), so every byte maps to one char and back. On Windows Encoding.Default
            // follows the system locale.
            get { return CloudMode || System.Environment.OSVersion.Platform != System.PlatformID.Win32NT ? System.Text.Encoding.GetEncoding(1252) : System.Text.Encoding.Default; }
        }

        //CloudPJAModuleAddress
        public static string CloudPJAModuleAddress
        {
            // An address string passed through without validation.
            get { return _config.CloudPJAModuleAddress; }
            set { _config.CloudPJAModuleAddress = value; }
        }

        //TcpClientCloseTimeout
        public static int TcpClientCloseTimeout
        {
            get { return _config.TcpClientCloseTimeout; }
            set { _config.TcpClientCloseTimeout = value; }
        }

        //SendErrorMessageInCloudManager
        public static bool SendErrorMessageInCloudManager
        {
            // Forwarded as stored, with no link to CloudMode in this class.
            get { return _config.SendErrorMessageInCloudManager; }
            set { _config.SendErrorMessageInCloudManager = value; }
        }

        //ServerAnalyserIsActive
        public static bool ServerAnalyserIsActive
        {
            // The last forwarding property. Like the others it reads the store current at the
            // moment of access.
            get { return _config.ServerAnalyserIsActive; }
            set { _config.ServerAnalyserIsActive = value; }
        }
    }
}
