/*
 * Reads and writes the printer manager's settings as values in two HKLM registry keys: a Config
 * key and an IPPServer key under the product name, with Wow6432Node added in 64-bit processes. The
 * static constructor creates both keys before any property is used, so the static
 * Registry.GetValue calls find the key and return their supplied default for a missing value. Most
 * properties hit the registry on every get and set. A few (ObjectId, Port, DataServerIP,
 * DataServerPort, SpoolerTimeout, IgnoreJobsEndsWith, IgnoreJobs, ProjectCodeFromPjl) keep the
 * first loaded value in a process-wide static field, so later outside edits to those registry
 * values are not seen. IpAddress falls back to DNS when the registry value is empty.
 */
using System;
using System.Net;
using Microsoft.Win32;

namespace quaravan.PrinterManager.Misc
{
    /// <summary>
    /// Einstellung des Printermonitors. Die Werte werden in der
    /// Registry unter HKEY_LOCAL_MACHINE\SOFTWARE\[PRODUCT]\PrinterManager\Config gespeichert (mit [PRODUCT] wird der Registrywert aus ApplicationInfo.cs eingesetzt).
    /// </summary>
    internal sealed class ConfigRegistry : IConfig
    {
        /// <summary>
        /// IntPtr.Size is 8 only in a 64-bit process. Such a process then names the Wow6432Node
        /// branch explicitly. A 32-bit process on 64-bit Windows is redirected to that same branch,
        /// so both bitnesses read and write the same values.
        /// </summary>
        private static readonly string Wow6432Node = IntPtr.Size == 8 ? @"\Wow6432Node" : "";

        /// <summary>
        /// Registry.LocalMachine converts to the text "HKEY_LOCAL_MACHINE", giving the full key
        /// path that the static Registry.GetValue and Registry.SetValue methods need. The path is
        /// built once, when the type is initialised, from ApplicationInfo.Product.Name.
        /// </summary>
        private static string key = Registry.LocalMachine + @"\SOFTWARE" + Wow6432Node+ @"\" + 
            ApplicationInfo.Product.Name + @"\PrinterManager\Config";

        /// <summary>
        /// A second key, used only by IppHttpPort, IppHttpsPort, ExternalHostName and
        /// BonjourEnabled; their value names start in lower case.
        /// </summary>
        private static string keyIpp = Registry.LocalMachine + @"\SOFTWARE" + Wow6432Node + @"\" + 
            ApplicationInfo.Product.Name + @"\PrinterManager\IPPServer";

        /// <summary>
        /// Cache for ObjectId. An empty or null value here means the value has not been loaded yet.
        /// </summary>
        private static string oid = null;

        /// <summary>
        /// SNMP-Port, auf dem PrinterMonitor auf SNMP-Requests lauscht.
        /// </summary>
        private static int port = 0;
        /// <summary>
        /// The caches below mark "not loaded" with null for strings and with zero or below for
        /// ints; the getters re-read the registry until a value outside that marker is found.
        /// </summary>
        private static string dataServerIP = null;
        private static int dataServerPort = 0;
        private static int spoolerTimeout = 0;
        private static string ignoreJobsEndsWith = null;
        private static string ignoreJobs = null;
        private static string projectCodeFromPjl = null;

        /// <summary>
        /// Static field initialisers run first, so Wow6432Node is set before these paths are built.
        /// CreateSubKey opens a key that already exists and creates a missing one; it needs write
        /// access to HKLM, and if it throws, the type initialiser fails and every later use of the
        /// class throws too. Without the keys, GetValue would return null, and the (int) casts in
        /// the getters would throw.
        /// </summary>
        static ConfigRegistry()
        {
            // Create Registry entry if it doesn't exits
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE" + Wow6432Node + @"\" + 
                ApplicationInfo.Product.Name + @"\PrinterManager\Config");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE" + Wow6432Node + @"\" +
                ApplicationInfo.Product.Name + @"\PrinterManager\IPPServer");
        }

        public override void PatchMoveToSmallBusiness()
        {
        }

        public override string ObjectId
        {
            get
            {
                // The cache is bypassed while it is empty, so an empty registry value is read
                // again on every get, and only a non-empty value stays cached.
                string val = (String.IsNullOrEmpty(oid)) ?
                    (string)Registry.GetValue(key, "ObjectId", string.Empty) : oid;
                oid = val;
                return val;                
            }
            set
            {
                // The assignment expression stores the null-coerced value in the cache and also
                // passes it to SetValue, so cache and registry hold the same string.
                Registry.SetValue(key, "ObjectId", oid = value??string.Empty,
                    RegistryValueKind.String);
            }
        }

        public override int Port
        {
            get
            {
                // Only a positive value stays cached. A stored 0 or a negative number is re-read
                // on each get; with no value stored the default 11031 is returned and cached. The
                // cast needs a DWord; a value stored as a string throws InvalidCastException.
                int val = (port <= 0) ? (int)Registry.GetValue(key, "Port", 11031) : port;
                port = val;
                return val;                
            }
            set
            {
                Registry.SetValue(key, "Port", port = value, RegistryValueKind.DWord);
            }
        }

        public override string DataServerIP
        {
            get
            {
                string val = (dataServerIP == null) ?
                    (string)Registry.GetValue(key, "DataServerIP", "127.0.0.1") : dataServerIP;
                dataServerIP = val;
                return val;                
            }
            set
            {
                // A null value is stored as an empty string. Because that is not null, the cache
                // then keeps returning the empty string instead of the default.
                Registry.SetValue(key, "DataServerIP", dataServerIP = value ?? string.Empty,
                    RegistryValueKind.String);
            }
        }

        public override int DataServerPort
        {
            get
            {
                // Same positive-only caching as Port, with 11030 as the default when the value is
                // missing.
                int val = (dataServerPort <= 0) ? (int)Registry.GetValue(key, "DataServerPort", 11030) : dataServerPort;
                dataServerPort = val;
                return val;   
            }
            set
            {
                Registry.SetValue(key, "DataServerPort", dataServerPort = value, RegistryValueKind.DWord);
            }
        }

        public override string IpAddress
        {
            get
            {
                // Not cached: every get reads the registry, and the DNS lookup below runs only
                // while the stored value is empty.
                string val = (string)Registry.GetValue(key, "IpAddress", string.Empty);
                if (string.IsNullOrEmpty(val))
                {
                    // Resolves this machine's own host name and walks its addresses in the order
                    // DNS returns them.
                    foreach (IPAddress ipAdr in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                    {
                        // A dot in the text form selects the first address written in dotted IPv4
                        // notation. IPv6 addresses in colon notation are skipped.
                        if (ipAdr.ToString().Contains("."))
                        {
                            val = ipAdr.ToString();
                            // Writing the found address back makes later gets return it straight
                            // from the registry without another DNS lookup. If no address matches,
                            // nothing is written and the empty value is returned.
                            Registry.SetValue(key, "IpAddress", val, RegistryValueKind.String);
                            break;
                        }
                    }
                }
                return val;
            }
            set
            {
                Registry.SetValue(key, "IpAddress", value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public override bool DevelopmentMode
        {
            // Only a stored DWord of exactly 1 counts as true; 2 or any other number reads as
            // false. The setter writes only 0 or 1. Most flag properties below follow this same
            // rule, with their own default when the value is absent.
            get { return (int)Registry.GetValue(key, "DevelopmentMode", 0) == 1; }
            set { Registry.SetValue(key, "DevelopmentMode", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DevelopmentModeIP
        {
            get { return (int)Registry.GetValue(key, "DevelopmentModeIP", 0) == 1; }
            set { Registry.SetValue(key, "DevelopmentModeIP", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DevelopmentModeAC
        {
            get { return (int)Registry.GetValue(key, "DevelopmentModeAC", 0) == 1; }
            set { Registry.SetValue(key, "DevelopmentModeAC", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DevelopmentModeDS
        {
            get { return (int)Registry.GetValue(key, "DevelopmentModeDS", 0) == 1; }
            set { Registry.SetValue(key, "DevelopmentModeDS", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }


        public override bool WriteAllPrintJobsToHDD
        {
            get { return ((int)Registry.GetValue(key, "WriteAllPrintJobsToHDD", 0) == 1); }
            set { Registry.SetValue(key, "WriteAllPrintJobsToHDD", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override string WriteAllPrintJobsToHDD2
        {
            // The string getters cast the raw value, so a value of another registry type here
            // throws InvalidCastException instead of falling back to the default "".
            get { return (string)Registry.GetValue(key, "WriteAllPrintJobsToHDD2", ""); }
            set { Registry.SetValue(key, "WriteAllPrintJobsToHDD2", value ?? string.Empty, RegistryValueKind.String); }
        }


        public override bool WriteAllDirectPrintJobsToHDD
        {
            get { return ((int)Registry.GetValue(key, "WriteAllDirectPrintJobsToHDD", 0) == 1); }
            set { Registry.SetValue(key, "WriteAllDirectPrintJobsToHDD", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override string WriteAllDirectPrintJobsToHDD2
        {
            get { return (string)Registry.GetValue(key, "WriteAllDirectPrintJobsToHDD2", ""); }
            set { Registry.SetValue(key, "WriteAllDirectPrintJobsToHDD2", value ?? string.Empty, RegistryValueKind.String); }
        }



        public override string WriteAllPrintJobsToHddDirectory
        {
            get { return (string)Registry.GetValue(key, "WriteAllPrintJobsToHddDirectory", ""); }
            set { Registry.SetValue(key, "WriteAllPrintJobsToHddDirectory", value ?? string.Empty, RegistryValueKind.String); }
        }

        public override bool DebugRawPrint
        {
            get { return (int)Registry.GetValue(key, "DebugRawPrint", 0) == 1; }
            set { Registry.SetValue(key, "DebugRawPrint", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DebugIppPrint
        {
            get { return (int)Registry.GetValue(key, "DebugIppPrint", 0) == 1; }
            set { Registry.SetValue(key, "DebugIppPrint", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int RawPrintSendBufferSize
        {
            // Defaults: 65536 bytes (64 KiB) for the send buffer and 524288 bytes (512 KiB) for
            // the buffer below, returned when the value is absent.
            get { return (int)Registry.GetValue(key, "RawPrintSendBufferSize", 65536); }
            set { Registry.SetValue(key, "RawPrintSendBufferSize", value, RegistryValueKind.DWord); }
        }

        public override int RawPrintBufferSize
        {
            get { return (int)Registry.GetValue(key, "RawPrintBufferSize", 524288); }
            set { Registry.SetValue(key, "RawPrintBufferSize", value, RegistryValueKind.DWord); }
        }

        public override bool RawPrintSocketShutDown
        {
            get { return (int)Registry.GetValue(key, "RawPrintSocketShutDown", 0) == 1; }
            set { Registry.SetValue(key, "RawPrintSocketShutDown", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int RawPrintCloseTimeout
        {
            // The default -1 is returned when no value is stored.
            get { return (int)Registry.GetValue(key, "RawPrintCloseTimeout", -1); }
            set { Registry.SetValue(key, "RawPrintCloseTimeout", value, RegistryValueKind.DWord); }
        }

        public override int DirectRawPrintSendBufferSize
        {
            get { return (int)Registry.GetValue(key, "DirectRawPrintSendBufferSize", 8192); }
            set { Registry.SetValue(key, "DirectRawPrintSendBufferSize", value, RegistryValueKind.DWord); }
        }

        public override int DirectRawPrintBufferSize
        {
            get { return (int)Registry.GetValue(key, "DirectRawPrintBufferSize", 8192); }
            set { Registry.SetValue(key, "DirectRawPrintBufferSize", value, RegistryValueKind.DWord); }
        }

        public override bool RawPrintFixSend
        {
            // Default 1, so a missing value reads as true; only an explicit 1 keeps it true once
            // the value exists.
            get { return (int)Registry.GetValue(key, "RawPrintFixSend", 1) == 1; }
            set { Registry.SetValue(key, "RawPrintFixSend", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int SpoolerTimeout
        {
            get
            {
                // Positive-only cache as in Port, defaulting to 300000 when the value is absent.
                // Setting 0 stores 0 and leaves the cache unloaded, so the next get reads the
                // registry again.
                int val = (spoolerTimeout <= 0) ? (int)Registry.GetValue(key, "SpoolerTimeout", 300000) : spoolerTimeout;
                spoolerTimeout = val;
                return val;
            }
            set
            {
                Registry.SetValue(key, "SpoolerTimeout", spoolerTimeout = value, RegistryValueKind.DWord);
            }
        }

        public override string IgnoreJobsEndsWith
        {
            get
            {
                // Null-marker cache as in DataServerIP. The default applies only while the value
                // is absent; setting an empty string stores and caches "" instead of the default.
                string val = (ignoreJobsEndsWith == null) 
                    ? (string)Registry.GetValue(key, "IgnoreJobsEndsWith", "ES4EX6WM.EXE") : ignoreJobsEndsWith;
                ignoreJobsEndsWith = val;
                return val;                
            }
            set
            {
                Registry.SetValue(key, "IgnoreJobsEndsWith", 
                    ignoreJobsEndsWith = value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public override string IgnoreJobs
        {
            get
            {
                // Same null-marker caching, with "" as the default.
                string val = (ignoreJobs == null) 
                    ? (string)Registry.GetValue(key, "IgnoreJobs", "") : ignoreJobs;
                ignoreJobs = val;
                return val;
            }
            set
            {
                Registry.SetValue(key, "IgnoreJobs", 
                    ignoreJobs = value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public override bool OnlyUseVirtualQueueCleaner
        {
            get { return (int)Registry.GetValue(key, "OnlyUseVirtualQueueCleaner", 1) == 1; }
            set { Registry.SetValue(key, "OnlyUseVirtualQueueCleaner", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool StaticLocalPrintServer
        {
            get { return (int)Registry.GetValue(key, "StaticLocalPrintServer", 1) == 1; }
            set { Registry.SetValue(key, "StaticLocalPrintServer", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool LocalPrintServerUseRefresh
        {
            get { return (int)Registry.GetValue(key, "LocalPrintServerUseRefresh", 0) == 1; }
            set { Registry.SetValue(key, "LocalPrintServerUseRefresh", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool QueueCleanerUseRefresh
        {
            get { return (int)Registry.GetValue(key, "QueueCleanerUseRefresh", 1) == 1; }
            set { Registry.SetValue(key, "QueueCleanerUseRefresh", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool QueueCleanerExtraLogging
        {
            get { return (int)Registry.GetValue(key, "QueueCleanerExtraLogging", 0) == 1; }
            set { Registry.SetValue(key, "QueueCleanerExtraLogging", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int VirtualQueueCleanerWait
        {
            get { return (int)Registry.GetValue(key, "VirtualQueueCleanerWait", 500); }
            set { Registry.SetValue(key, "VirtualQueueCleanerWait", value, RegistryValueKind.DWord); }
        }

        /// <summary>
        /// Iterations x VirutalQueCleanerWait ensure that the maximum waits for the virtual job is not longer than the
        /// timeout. = a timout of 10sec and a quecleanerwat of 500 ms, by 2 x job match sequence its 40x5ms = max 20sec
        /// for a virtual job to appear
        /// =else after that we take the first which is ther
        /// -1 means wait as long as the job appears
        /// 
        /// </summary>
        public override int VirtualQueueCleanerTimeout
        {
            // Defaults to 0 when absent. The setter stores any int, including -1, as a DWord.
            get { return (int)Registry.GetValue(key, "VirtualQueueCleanerTimeout", 0); }
            set { Registry.SetValue(key, "VirtualQueueCleanerTimeout", value, RegistryValueKind.DWord); }
        }

        public override bool DirectQueueCleaner
        {
            get { return (int)Registry.GetValue(key, "DirectQueueCleaner", 1) == 1; }
            set { Registry.SetValue(key, "DirectQueueCleaner", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int DirectQueueCleanerCounter
        {
            get { return (int)Registry.GetValue(key, "DirectQueueCleanerCounter", 60); }
            set { Registry.SetValue(key, "DirectQueueCleanerCounter", value, RegistryValueKind.DWord); }
        }

        public override int DirectQueueCleanerWait
        {
            get { return (int)Registry.GetValue(key, "DirectQueueCleanerWait", 1000); }
            set { Registry.SetValue(key, "DirectQueueCleanerWait", value, RegistryValueKind.DWord); }
        }

        public override int DirectQueueCleanerTimeout
        {
            get { return (int)Registry.GetValue(key, "DirectQueueCleanerTimeout", 0); }
            set { Registry.SetValue(key, "DirectQueueCleanerTimeout", value, RegistryValueKind.DWord); }
        }

        public override int GetMonitoringPrinterListWait
        {
            // 1 * 1000 * 60 * 30 gives 1,800,000 as the default.
            get { return (int)Registry.GetValue(key, "GetMonitoringPrinterListWait", 1 * 1000 * 60 * 30); }
            set { Registry.SetValue(key, "GetMonitoringPrinterListWait", value, RegistryValueKind.DWord); }
        }

        public override bool LogAllPrintJobs
        {
            get { return (int)Registry.GetValue(key, "LogAllPrintJobs", 0) == 1; }
            set { Registry.SetValue(key, "LogAllPrintJobs", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override long LogDirMaxSize
        {
            get
            {
                // Read through ToString and long.TryParse instead of a cast, because the setter
                // writes a QWord (a boxed long), while the default 209715200 (200 * 1024 * 1024)
                // is a boxed int. Both parse; a value that does not parse gives 0.
                long val = 0;
                long.TryParse(
                    Registry.GetValue(key, "LogDirMaxSize", 209715200).ToString(),
                    out val);
                return val;
            }
            set { Registry.SetValue(key, "LogDirMaxSize", value, RegistryValueKind.QWord); }
        }

        public override int LogDeleteAfterDays
        {
            get { return (int)Registry.GetValue(key, "LogDeleteAfterDays", 30); }
            set { Registry.SetValue(key, "LogDeleteAfterDays", value, RegistryValueKind.DWord); }
        }

        public override bool UseManagementObjectSearcher
        {
            get { return (int)Registry.GetValue(key, "UseManagementObjectSearcher", 1) == 1; }
            set { Registry.SetValue(key, "UseManagementObjectSearcher", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int JobCounter
        {
            // A single counter value. The suffixed counters below are separate registry values and
            // never change this one.
            get { return (int)Registry.GetValue(key, "JobCounter", 0); }
            set { Registry.SetValue(key, "JobCounter", value, RegistryValueKind.DWord); }
        }

        public override void SetJobCounter(int value, string suffix)
        {
            // Each suffix gets its own DWord named "JobCounter_" plus the suffix. A null suffix
            // concatenates as empty, giving the value name "JobCounter_".
            Registry.SetValue(key, "JobCounter_" + suffix, value, RegistryValueKind.DWord);
        }

        public override int GetJobCounter(string suffix)
        {
            // A suffix that has never been set reads as 0.
            return (int)Registry.GetValue(key, "JobCounter_" + suffix, 0);
        }

        public override bool ResolveSendingHost
        {
            get { return (int)Registry.GetValue(key, "ResolveSendingHost", 1) == 1; }
            set { Registry.SetValue(key, "ResolveSendingHost", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DebugResolveSendingHost
        {
            get { return (int)Registry.GetValue(key, "DebugResolveSendingHost", 0) == 1; }
            set { Registry.SetValue(key, "DebugResolveSendingHost", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override string DebugResolveSendingHostForIp
        {
            get { return (string)Registry.GetValue(key, "DebugResolveSendingHostForIp", ""); }
            set { Registry.SetValue(key, "DebugResolveSendingHostForIp", value, RegistryValueKind.String); }
        }

        public override int SpoolerInterval
        {
            get { return (int)Registry.GetValue(key, "SpoolerInterval", 1000); }
            set { Registry.SetValue(key, "SpoolerInterval", value, RegistryValueKind.DWord); }
        }

        public override int SpoolerWaitError
        {
            get { return (int)Registry.GetValue(key, "SpoolerWaitError", 5000); }
            set { Registry.SetValue(key, "SpoolerWaitError", value, RegistryValueKind.DWord); }
        }

        public override int WinSpoolTimeout
        {
            get { return (int)Registry.GetValue(key, "WinSpoolTimeout", 30000); }
            set { Registry.SetValue(key, "WinSpoolTimeout", value, RegistryValueKind.DWord); }
        }

        public override bool PclXlFastAnalysis
        {
            get { return (int)Registry.GetValue(key, "PclXlFastAnalysis", 1) == 1; }
            set { Registry.SetValue(key, "PclXlFastAnalysis", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        /// <summary>
        /// After updating the job infos from PCL-XL, deeper analysis is done to read informations such 
        /// as billing codes
        /// </summary>
        public override bool PclXlDeepAnalysis
        {
            get { return (int)Registry.GetValue(key, "PclXlDeepAnalysis", 1) == 1; }
            set { Registry.SetValue(key, "PclXlDeepAnalysis", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override long PclXlDeepAnalysisMaxJobSize
        {
            get
            {
                long val = 0;
                long.TryParse(
                    Registry.GetValue(key, "PclXlDeepAnalysisMaxJobSize", 1024L * 1024 * 500).ToString(),
                    out val);
                return val;
            }
            set { Registry.SetValue(key, "PclXlDeepAnalysisMaxJobSize", value, RegistryValueKind.QWord); }
        }

        public override bool PclXlDeepAnalysisSkipIfJobEndPjl
        {
            get { return (int)Registry.GetValue(key, "PclXlDeepAnalysisSkipIfJobEndPjl", 1) == 1; }
            set { Registry.SetValue(key, "PclXlDeepAnalysisSkipIfJobEndPjl", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool XpsFastAnalysis
        {
            get { return (int)Registry.GetValue(key, "XpsFastAnalysis", 1) == 1; }
            set { Registry.SetValue(key, "XpsFastAnalysis", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool XpsConvertToPdf
        {
            get { return (int)Registry.GetValue(key, "XpsConvertToPdf", 1) == 1; }
            set { Registry.SetValue(key, "XpsConvertToPdf", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool AnalyzePdfAfterConvert
        {
            get { return (int)Registry.GetValue(key, "AnalyzePdfAfterConvert", 1) == 1; }
            set { Registry.SetValue(key, "AnalyzePdfAfterConvert", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool AnalysePostScript
        {
            get { return (int)Registry.GetValue(key, "AnalysePostScript", 1) == 1; }
            set { Registry.SetValue(key, "AnalysePostScript", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int AnalysePostScriptBytesRead
        {
            // Default 1 * 1024 * 1024 = 1,048,576.
            get { return (int)Registry.GetValue(key, "AnalysePostScriptBytesRead", 1 * 1024 * 1024); }
            set { Registry.SetValue(key, "AnalysePostScriptBytesRead", value, RegistryValueKind.DWord); }
        }

        public override bool PostScriptGetCopies
        {
            get { return (int)Registry.GetValue(key, "PostScriptGetCopies", 1) == 1; }
            set { Registry.SetValue(key, "PostScriptGetCopies", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool OnlyAllowPclAndPS
        {
            get { return (int)Registry.GetValue(key, "OnlyAllowPclAndPS", 0) == 1; }
            set { Registry.SetValue(key, "OnlyAllowPclAndPS", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }
        
        public override int HeartbeatInterval
        {
            get { return (int)Registry.GetValue(key, "HeartbeatInterval", 10000); }
            set { Registry.SetValue(key, "HeartbeatInterval", value, RegistryValueKind.DWord); }
        }

        public override int IppServerHandlerSleep
        {
            get { return (int)Registry.GetValue(key, "IppServerHandlerSleep", 100); }
            set { Registry.SetValue(key, "IppServerHandlerSleep", value, RegistryValueKind.DWord); }
        }

        public override bool IppServerHandlerStart
        {
            get { return (int)Registry.GetValue(key, "IppServerHandlerStart", 1) == 1; }
            set { Registry.SetValue(key, "IppServerHandlerStart", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool IppServerStart
        {
            get { return (int)Registry.GetValue(key, "IppServerStart", 1) == 1; }
            set { Registry.SetValue(key, "IppServerStart", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool IppServerShowLog
        {
            get { return (int)Registry.GetValue(key, "IppServerShowLog", 0) == 1; }
            set { Registry.SetValue(key, "IppServerShowLog", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override long IppsPrintingTimeout
        {
            get
            {
                long val = 0;
                // Parsed as in LogDirMaxSize; the default is 30 * 60 * 1000 = 1,800,000, a boxed
                // int, while the setter writes a QWord.
                long.TryParse(
                    Registry.GetValue(key, "IppsPrintingTimeout", 30 * 60 * 1000).ToString(),
                    out val);
                return val;
            }
            set { Registry.SetValue(key, "IppsPrintingTimeout", value, RegistryValueKind.QWord); }
        }

        public override int IppHttpPort
        {
            // Read from the IPPServer key. int.Parse on the text form accepts a DWord or a numeric
            // string, but throws FormatException for any other text; the default is 631 here and
            // 443 for the HTTPS port.
            get { return int.Parse(Registry.GetValue(keyIpp, "httpPort", 631).ToString()); }
            set { Registry.SetValue(keyIpp, "httpPort", value, RegistryValueKind.DWord); }
        }

        public override int IppHttpsPort
        {
            get { return int.Parse(Registry.GetValue(keyIpp, "httpsPort", 443).ToString()); }
            set { Registry.SetValue(keyIpp, "httpsPort", value, RegistryValueKind.DWord); }
        }

        public override string ExternalHostName
        {
            get { return (string)Registry.GetValue(keyIpp, "externalHostName", ""); }
            set { Registry.SetValue(keyIpp, "externalHostName", value, RegistryValueKind.String); }
        }

        public override string BonjourEnabled
        {
            get { return (string)Registry.GetValue(keyIpp, "bonjourEnabled", ""); }
            set { Registry.SetValue(keyIpp, "bonjourEnabled", value, RegistryValueKind.String); }
        }

        public override bool ProVersion
        {
            // Default 1, so an absent value reads as true.
            get { return (int)Registry.GetValue(key, "ProVersion", 1) == 1; }
            set { Registry.SetValue(key, "ProVersion", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override string ProjectCodeFromPjl
        {
            get
            {
                // Null-marker cache with "" as the default, as in IgnoreJobs.
                string val = (projectCodeFromPjl == null) 
                    ? (string)Registry.GetValue(key, "ProjectCodeFromPjl", "") : projectCodeFromPjl;
                projectCodeFromPjl = val;
                return val;                
            }
            set
            {
                Registry.SetValue(key, "ProjectCodeFromPjl", 
                    projectCodeFromPjl = value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public override int SnmpTimeout
        {
            get { return (int)Registry.GetValue(key, "SnmpTimeout", 1000); }
            set { Registry.SetValue(key, "SnmpTimeout", value, RegistryValueKind.DWord); }
        }

        public override bool DebugPrintJobAnalysis
        {
            get { return (int)Registry.GetValue(key, "DebugPrintJobAnalysis", 0) == 1; }
            set { Registry.SetValue(key, "DebugPrintJobAnalysis", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int ParseBufferSize
        {
            // Default 256 * 1024 = 262,144.
            get { return (int)Registry.GetValue(key, "ParseBufferSize", 256*1024); }
            set { Registry.SetValue(key, "ParseBufferSize", value, RegistryValueKind.DWord); }
        }

        public override int ParseTimeLimit
        {
            // Default 300 * 1000 = 300,000.
            get { return (int)Registry.GetValue(key, "ParseTimeLimit", 300 * 1000); }
            set { Registry.SetValue(key, "ParseTimeLimit", value, RegistryValueKind.DWord); }
        }

        public override int DebugParse
        {
            // Returned as the raw int rather than compared to 1, so values other than 0 and 1 pass
            // through to the caller.
            get { return (int)Registry.GetValue(key, "DebugParse", 0); }
            set { Registry.SetValue(key, "DebugParse", value, RegistryValueKind.DWord); }
        }

        public override bool DebugSpooler
        {
            get { return (int)Registry.GetValue(key, "DebugSpooler", 0) == 1; }
            set { Registry.SetValue(key, "DebugSpooler", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool DebugSnmpDeviceEmulator
        {
            // Unlike the == 1 flags, any nonzero DWord reads as true here and in the properties
            // below that compare with != 0.
            get { return (int)Registry.GetValue(key, "DebugSnmpDeviceEmulator", 0) != 0; }
            set { Registry.SetValue(key, "DebugSnmpDeviceEmulator", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool StartSnmpDeviceEmulator
        {
            get { return (int)Registry.GetValue(key, "StartSnmpDeviceEmulator", 1) != 0; }
            set { Registry.SetValue(key, "StartSnmpDeviceEmulator", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int SpoolDirWatcherSleep
        {
            get { return (int)Registry.GetValue(key, "SpoolDirWatcherSleep", 0); }
            set { Registry.SetValue(key, "SpoolDirWatcherSleep", value, RegistryValueKind.DWord); }
        }

        public override int HpGetGuidTimeout
        {
            // Default 2 * 60 * 1000 = 120,000.
            get { return (int)Registry.GetValue(key, "HpGetGuidTimeout", 2 * 60 * 1000); }
            set { Registry.SetValue(key, "HpGetGuidTimeout", value, RegistryValueKind.DWord); }
        }

        public override int HpGetGuidSleep
        {
            get { return (int)Registry.GetValue(key, "HpGetGuidSleep", 500); }
            set { Registry.SetValue(key, "HpGetGuidSleep", value, RegistryValueKind.DWord); }
        }

        public override bool PrintOverHttps
        {
            get { return (int)Registry.GetValue(key, "PrintOverHttps", 0) == 1; }
            set { Registry.SetValue(key, "PrintOverHttps", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override int TcpClientCloseTimeout
        {
            get { return (int)Registry.GetValue(key, "TcpClientCloseTimeout", -1); }
            set { Registry.SetValue(key, "TcpClientCloseTimeout", value, RegistryValueKind.DWord); }
        }

        public override string CloudPJAModuleAddress
        {
            // Default used only when the value is absent; a null set is stored as an empty string.
            get { return (string)Registry.GetValue(key, "CloudPJAModuleAddress", @"http://localhost:11101"); }
            set { Registry.SetValue(key, "CloudPJAModuleAddress", value ?? string.Empty, RegistryValueKind.String); }
        }

        public override bool SendErrorMessageInCloudManager
        {
            get { return (int)Registry.GetValue(key, "SendErrorMessageInCloudManager", 1) != 0; }
            set { Registry.SetValue(key, "SendErrorMessageInCloudManager", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }

        public override bool ServerAnalyserIsActive
        {
            // Nonzero counts as true. Config.CloudMode is read only to choose the default, 0 when
            // it is true and 1 otherwise, and that default matters only while no value is stored.
            get { return (int)Registry.GetValue(key, "ServerAnalyserIsActive", Config.CloudMode ? 0 : 1) != 0; }
            set { Registry.SetValue(key, "ServerAnalyserIsActive", (value == true) ? 1 : 0, RegistryValueKind.DWord); }
        }
    }
}
