/*
 * Declares the settings a configuration object must supply, as abstract get/set properties with no
 * stored values or defaults, together with a per-suffix job counter pair and one patch method.
 * Every member is abstract, so a concrete subclass must override each property and all three
 * methods before it can be created.
 */
using quaravan.ToolBox.Logger;

namespace quaravan.PrinterManager.Misc {
	/// <summary>
	/// An abstract class rather than an interface, so a subclass spends its single base class on
	/// it.
	/// </summary>
	public abstract class IConfig {
		public abstract string ObjectId { get; set; }
		public abstract int Port { get; set; }
		public abstract string DataServerIP { get; set; }
		public abstract int DataServerPort { get; set; }
		public abstract string IpAddress { get; set; }

		public abstract bool DevelopmentMode { get; set; }
		public abstract bool DevelopmentModeIP { get; set; }
		public abstract bool DevelopmentModeAC { get; set; }
		public abstract bool DevelopmentModeDS { get; set; }
		public abstract bool WriteAllPrintJobsToHDD { get; set; }
		public abstract string WriteAllPrintJobsToHDD2 { get; set; }
		public abstract bool WriteAllDirectPrintJobsToHDD { get; set; }
		public abstract string WriteAllDirectPrintJobsToHDD2 { get; set; }
		public abstract string WriteAllPrintJobsToHddDirectory { get; set; }
		public abstract bool DebugRawPrint { get; set; }
		public abstract bool DebugIppPrint { get; set; }
		public abstract int RawPrintSendBufferSize { get; set; }
		public abstract int RawPrintBufferSize { get; set; }
		public abstract bool RawPrintSocketShutDown { get; set; }
		public abstract int RawPrintCloseTimeout { get; set; }
		public abstract int DirectRawPrintSendBufferSize { get; set; }
		public abstract int DirectRawPrintBufferSize { get; set; }
		public abstract bool RawPrintFixSend { get; set; }
		public abstract int SpoolerTimeout { get; set; }
		public abstract string IgnoreJobsEndsWith { get; set; }
		public abstract string IgnoreJobs { get; set; }
		public abstract bool OnlyUseVirtualQueueCleaner { get; set; }
		public abstract bool StaticLocalPrintServer { get; set; }
		public abstract bool LocalPrintServerUseRefresh { get; set; }
		public abstract bool QueueCleanerUseRefresh { get; set; }
		public abstract bool QueueCleanerExtraLogging { get; set; }
		public abstract int VirtualQueueCleanerWait { get; set; }
		public abstract int VirtualQueueCleanerTimeout { get; set; }
		public abstract bool DirectQueueCleaner { get; set; }
		public abstract int DirectQueueCleanerCounter { get; set; }
		public abstract int DirectQueueCleanerWait { get; set; }
		public abstract int DirectQueueCleanerTimeout { get; set; }
		public abstract int GetMonitoringPrinterListWait { get; set; }
		public abstract bool LogAllPrintJobs { get; set; }
		/// <summary>
		/// LogDirCleaner treats Config.LogDirMaxSize as a byte limit where 0 turns cleaning off;
		/// the long type lets limits go past the int range of about 2 GB.
		/// </summary>
		public abstract long LogDirMaxSize { get; set; }
		public abstract bool UseManagementObjectSearcher { get; set; }

		/// <summary>
		/// Nothing here links the JobCounter property to the counters read and written per suffix;
		/// whether they share storage is up to the implementation.
		/// </summary>
		public abstract int JobCounter { get; set; }
		public abstract void SetJobCounter(int value, string suffix);
		public abstract int GetJobCounter(string suffix);

		public abstract bool ResolveSendingHost { get; set; }
		public abstract bool DebugResolveSendingHost { get; set; }
		public abstract string DebugResolveSendingHostForIp { get; set; }

		public abstract int SpoolerInterval { get; set; }
		public abstract int SpoolerWaitError { get; set; }
		public abstract int WinSpoolTimeout { get; set; }

		public abstract bool PclXlFastAnalysis { get; set; }
		public abstract bool PclXlDeepAnalysis { get; set; }
		public abstract long PclXlDeepAnalysisMaxJobSize { get; set; }
		public abstract bool PclXlDeepAnalysisSkipIfJobEndPjl { get; set; }
		public abstract bool XpsFastAnalysis { get; set; }
		public abstract bool XpsConvertToPdf { get; set; }
		public abstract bool AnalyzePdfAfterConvert { get; set; }
		public abstract bool AnalysePostScript { get; set; }
		public abstract int AnalysePostScriptBytesRead { get; set; }
		public abstract bool PostScriptGetCopies { get; set; }

		public abstract bool OnlyAllowPclAndPS { get; set; }
		/// <summary>
		/// Heartbeat passes Config.HeartbeatInterval to Thread.Sleep, so a value of that name
		/// counts milliseconds there, and it is also the retry delay after a failed send.
		/// </summary>
		public abstract int HeartbeatInterval { get; set; }
		public abstract int IppServerHandlerSleep { get; set; }
		public abstract bool IppServerHandlerStart { get; set; }
		public abstract bool IppServerStart { get; set; }
		public abstract bool IppServerShowLog { get; set; }
		public abstract long IppsPrintingTimeout { get; set; }
		public abstract int IppHttpPort { get; set; }
		public abstract int IppHttpsPort { get; set; }
		public abstract string ExternalHostName { get; set; }
		public abstract string BonjourEnabled { get; set; }
		public abstract bool ProVersion { get; set; }


		public abstract string ProjectCodeFromPjl { get; set; }

		public abstract int SnmpTimeout { get; set; }
		public abstract bool DebugPrintJobAnalysis { get; set; }
		public abstract int ParseBufferSize { get; set; }
		public abstract int ParseTimeLimit { get; set; }
		public abstract int DebugParse { get; set; }
		public abstract bool DebugSpooler { get; set; }
		public abstract bool DebugSnmpDeviceEmulator { get; set; }
		public abstract bool StartSnmpDeviceEmulator { get; set; }
		public abstract int SpoolDirWatcherSleep { get; set; }

		public abstract int HpGetGuidTimeout { get; set; }
		public abstract int HpGetGuidSleep { get; set; }
		public abstract bool PrintOverHttps { get; set; }

		public abstract string CloudPJAModuleAddress { get; set; }
		/// <summary>
		/// LogDirCleaner deletes log files whose last write time is earlier than now minus
		/// Config.LogDeleteAfterDays days; for example 30 removes files untouched for more than 30
		/// days.
		/// </summary>
		public abstract int LogDeleteAfterDays { get; set; }
		public abstract int TcpClientCloseTimeout { get; set; }

		public abstract bool SendErrorMessageInCloudManager { get; set; }

		public abstract bool ServerAnalyserIsActive { get; set; }

		/// <summary>
		/// The only member that takes and returns nothing; an implementation with no work for it
		/// still has to override it.
		/// </summary>
		public abstract void PatchMoveToSmallBusiness();
	}
}
