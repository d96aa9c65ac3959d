/*
 * Backs the program's settings with a persistent key-value store. Each property maps to a fixed
 * key in DB.DataBase.ConfigPMFactory, or in DB.DataBase.ConfigIppFactory for the IPP listener
 * settings, and passes a hard-coded fallback to GetValue. Most getters go to the store on every
 * call and most setters write straight through, so a change shows up on the next read. Flags are
 * stored as the integers 1 and 0. ObjectId, Port, DataServerIP and DataServerPort also keep a copy
 * in static fields, and IpAddress looks up the host's address once and stores it.
 */
using System;
using System.Management;
using System.Net;
namespace quaravan.PrinterManager.Misc {
    /// <summary>
    /// Implements the overridden members of IConfig. The four cached values are static, so every
    /// ConfigDb instance in the process shares them.
    /// </summary>
    internal sealed class ConfigDb : IConfig {
        /// <summary>
        /// Cache for ObjectId. An empty or null value means the store has not been read yet, so the
        /// next get reads it again.
        /// </summary>
        private static string oid;
        /// <summary>
        /// Cache for Port. Zero or a negative value means the store has not been read yet.
        /// </summary>
        private static int port;
        /// <summary>
        /// Cache for DataServerIP. Only null means the store has not been read yet, so an empty
        /// string stays cached.
        /// </summary>
        private static string dataServerIP;
        /// <summary>
        /// Cache for DataServerPort. Zero or a negative value means the store has not been read
        /// yet, as with port.
        /// </summary>
        private static int dataServerPort;

        /// <summary>
        /// Clears a stored ObjectId so the next read finds an empty value. It logs the old value
        /// next to SmallBusiness.StaticUid. Nothing is logged or written when the stored value is
        /// already empty.
        /// </summary>
        public override void PatchMoveToSmallBusiness() {
            // Reads the store directly instead of going through the ObjectId getter, so the static
            // oid cache plays no part in deciding whether to patch.
            var oldUid = DB.DataBase.ConfigPMFactory.GetValue("ObjectId", string.Empty);
            if( !string.IsNullOrEmpty( oldUid ) ) {
                Log.Logger.System().Info("[{0}] Patch config ObjectId from '{1}' to string.Empty", quaravan.ToolBox.Cloud.SmallBusiness.StaticUid, oldUid);
                // Writes only the stored value. The static oid field is left as it is, because the
                // ObjectId setter is not used here.
                DB.DataBase.ConfigPMFactory.SetValue("ObjectId", string.Empty);
            }
        }
        /// <summary>
        /// Identifier kept in both the store and the static oid field. The setter turns null into
        /// an empty string, so the stored value is never null.
        /// </summary>
        public override string ObjectId {
            get {
                // Reads the store while the cache is null or empty. If the store also holds an
                // empty value, every get reads the store again.
                var result = string.IsNullOrEmpty(oid) ? DB.DataBase.ConfigPMFactory.GetValue("ObjectId", string.Empty) : oid;
                oid = result;
                return result;
            }
            set {
                // The assignment inside the call updates the cache and the store with the same
                // null-coalesced value.
                DB.DataBase.ConfigPMFactory.SetValue("ObjectId", oid = value ?? string.Empty);
            }
        }

        /// <summary>
        /// Port setting with a fallback of 11031. The value is read from the store once and then
        /// served from the static port field.
        /// </summary>
        public override int Port {
            get {
                // The cache counts as empty while it is zero or negative. After a set to 0, each
                // get reads the store again and returns the stored 0.
                var result = port <= 0 ? DB.DataBase.ConfigPMFactory.GetValue("Port", 11031) : port;
                port = result;
                return result;
            }
            set {
                // The cache is updated before the store is written, so later gets in this process
                // return the new value without a read.
                DB.DataBase.ConfigPMFactory.SetValue("Port", port = value);
            }
        }

        public override string DataServerIP {
            get {
                // Only null sends the getter to the store. After a set to null, the cached empty
                // string is returned and the store is not read again.
                var result = dataServerIP == null ? DB.DataBase.ConfigPMFactory.GetValue("DataServerIP", "127.0.0.1") : dataServerIP;
                dataServerIP = result;
                return result;
            }
            set {
                // Null becomes an empty string before it reaches both the cache and the store.
                DB.DataBase.ConfigPMFactory.SetValue("DataServerIP", dataServerIP = value ?? string.Empty);
            }
        }

        /// <summary>
        /// Data server port with a fallback of 11030. It is cached like Port: zero or a negative
        /// value in dataServerPort makes the getter read the store again.
        /// </summary>
        public override int DataServerPort {
            get {
                var result = dataServerPort <= 0 ? DB.DataBase.ConfigPMFactory.GetValue("DataServerPort", 11030) : dataServerPort;
                dataServerPort = result;
                return result;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DataServerPort", dataServerPort = value);
            }
        }

        /// <summary>
        /// Not cached in a field. Each get reads the store and resolves DNS only while the stored
        /// value is empty.
        /// </summary>
        public override string IpAddress {
            get {
                var result = DB.DataBase.ConfigPMFactory.GetValue("IpAddress", string.Empty);
                if( string.IsNullOrEmpty( result ) ) {
                    // Takes the addresses that the local host name resolves to and walks them in
                    // the order the resolver returns.
                    foreach( var ip in Dns.GetHostEntry( Dns.GetHostName() ).AddressList ) {
                        if( ip.ToString().Contains( "." ) ) {
                            result = ip.ToString();
                            // Saves the chosen address so later gets return it from the store
                            // without resolving again.
                            DB.DataBase.ConfigPMFactory.SetValue("IpAddress", result);
                            break;
                        }
                    }
                }
                // If no address matched, this returns the empty string, nothing is saved, and the
                // next get resolves again.
                return result;
            }
            set {
                // A null value is stored as an empty string, which makes the next get resolve the
                // host address again.
                DB.DataBase.ConfigPMFactory.SetValue("IpAddress", value ?? string.Empty);
            }
        }

        /// <summary>
        /// Flags from here on follow one pattern. The setter stores 1 for true and 0 for false.
        /// This getter treats only a stored 1 as true, so a stored 2 reads as false.
        /// </summary>
        public override bool DevelopmentMode {
            get {
                // The (int) cast selects the integer overload of GetValue, so the flag is stored
                // and compared as a number rather than text.
                return DB.DataBase.ConfigPMFactory.GetValue("DevelopmentMode", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DevelopmentMode", value ? 1 : 0);
            }
        }

        public override bool DevelopmentModeIP {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DevelopmentModeIP", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DevelopmentModeIP", value ? 1 : 0);
            }
        }

        public override bool DevelopmentModeAC {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DevelopmentModeAC", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DevelopmentModeAC", value ? 1 : 0);
            }
        }

        public override bool DevelopmentModeDS {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DevelopmentModeDS", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DevelopmentModeDS", value ? 1 : 0);
            }
        }

        /// <summary>
        /// The boolean WriteAllPrintJobsToHDD and the string WriteAllPrintJobsToHDD2 use separate
        /// keys, so setting one does not change the other.
        /// </summary>
        public override bool WriteAllPrintJobsToHDD {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WriteAllPrintJobsToHDD", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WriteAllPrintJobsToHDD", value ? 1 : 0);
            }
        }

        /// <summary>
        /// String settings that coalesce null store an empty string, which also matches this
        /// getter's fallback of "".
        /// </summary>
        public override string WriteAllPrintJobsToHDD2 {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WriteAllPrintJobsToHDD2", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WriteAllPrintJobsToHDD2", value ?? string.Empty);
            }
        }

        public override bool WriteAllDirectPrintJobsToHDD {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WriteAllDirectPrintJobsToHDD", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WriteAllDirectPrintJobsToHDD", value ? 1 : 0);
            }
        }

        public override string WriteAllDirectPrintJobsToHDD2 {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WriteAllDirectPrintJobsToHDD2", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WriteAllDirectPrintJobsToHDD2", value ?? string.Empty);
            }
        }

        /// <summary>
        /// Text setting with an empty fallback. The setter stores an empty string in place of null.
        /// </summary>
        public override string WriteAllPrintJobsToHddDirectory {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WriteAllPrintJobsToHddDirectory", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WriteAllPrintJobsToHddDirectory", value ?? string.Empty);
            }
        }

        public override bool DebugRawPrint {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugRawPrint", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugRawPrint", value ? 1 : 0);
            }
        }

        public override bool DebugIppPrint {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugIppPrint", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugIppPrint", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback 0x00010000, which is 65,536.
        /// </summary>
        public override int RawPrintSendBufferSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("RawPrintSendBufferSize", (int)0x00010000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("RawPrintSendBufferSize", value);
            }
        }

        /// <summary>
        /// Integer fallback 0x00080000, which is 524,288, eight times the send buffer fallback
        /// above.
        /// </summary>
        public override int RawPrintBufferSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("RawPrintBufferSize", (int)0x00080000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("RawPrintBufferSize", value);
            }
        }

        public override bool RawPrintSocketShutDown {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("RawPrintSocketShutDown", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("RawPrintSocketShutDown", value ? 1 : 0);
            }
        }

        /// <summary>
        /// The fallback is -1. The setter stores any integer as given, negative values included.
        /// </summary>
        public override int RawPrintCloseTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("RawPrintCloseTimeout", (int)-1);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("RawPrintCloseTimeout", value);
            }
        }

        /// <summary>
        /// DirectRawPrintSendBufferSize and DirectRawPrintBufferSize both fall back to 0x00002000,
        /// which is 8,192.
        /// </summary>
        public override int DirectRawPrintSendBufferSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectRawPrintSendBufferSize", (int)0x00002000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectRawPrintSendBufferSize", value);
            }
        }

        public override int DirectRawPrintBufferSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectRawPrintBufferSize", (int)0x00002000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectRawPrintBufferSize", value);
            }
        }

        /// <summary>
        /// Unlike most flags, this one defaults to true, because its fallback is 1 and the getter
        /// compares with 1.
        /// </summary>
        public override bool RawPrintFixSend {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("RawPrintFixSend", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("RawPrintFixSend", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of 300,000.
        /// </summary>
        public override int SpoolerTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("SpoolerTimeout", (int)300000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SpoolerTimeout", value);
            }
        }

        /// <summary>
        /// The fallback string is returned only when the store has no value for the key. The setter
        /// stores an empty string in place of null.
        /// </summary>
        public override string IgnoreJobsEndsWith {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IgnoreJobsEndsWith", "ES4EX6WM.EXE");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IgnoreJobsEndsWith", value ?? string.Empty);
            }
        }

        /// <summary>
        /// Empty fallback. The setter stores an empty string in place of null.
        /// </summary>
        public override string IgnoreJobs {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IgnoreJobs", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IgnoreJobs", value ?? string.Empty);
            }
        }

        /// <summary>
        /// Defaults to true (fallback 1).
        /// </summary>
        public override bool OnlyUseVirtualQueueCleaner {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("OnlyUseVirtualQueueCleaner", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("OnlyUseVirtualQueueCleaner", value ? 1 : 0);
            }
        }

        public override bool StaticLocalPrintServer {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("StaticLocalPrintServer", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("StaticLocalPrintServer", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Defaults to false (fallback 0), while QueueCleanerUseRefresh below defaults to true.
        /// </summary>
        public override bool LocalPrintServerUseRefresh {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("LocalPrintServerUseRefresh", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("LocalPrintServerUseRefresh", value ? 1 : 0);
            }
        }

        public override bool QueueCleanerUseRefresh {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("QueueCleanerUseRefresh", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("QueueCleanerUseRefresh", value ? 1 : 0);
            }
        }

        public override bool QueueCleanerExtraLogging {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("QueueCleanerExtraLogging", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("QueueCleanerExtraLogging", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of 500. VirtualQueueCleanerTimeout below falls back to 0, and both
        /// setters store values as given.
        /// </summary>
        public override int VirtualQueueCleanerWait {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("VirtualQueueCleanerWait", (int)500);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("VirtualQueueCleanerWait", value);
            }
        }

        public override int VirtualQueueCleanerTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("VirtualQueueCleanerTimeout", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("VirtualQueueCleanerTimeout", value);
            }
        }

        /// <summary>
        /// Defaults to true. DirectQueueCleanerCounter, Wait and Timeout below fall back to 60,
        /// 1000 and 0.
        /// </summary>
        public override bool DirectQueueCleaner {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectQueueCleaner", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectQueueCleaner", value ? 1 : 0);
            }
        }

        public override int DirectQueueCleanerCounter {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectQueueCleanerCounter", (int)60);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectQueueCleanerCounter", value);
            }
        }

        public override int DirectQueueCleanerWait {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectQueueCleanerWait", (int)1000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectQueueCleanerWait", value);
            }
        }

        public override int DirectQueueCleanerTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DirectQueueCleanerTimeout", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DirectQueueCleanerTimeout", value);
            }
        }

        /// <summary>
        /// The fallback 1000 * 60 * 30 is worked out in int arithmetic and comes to 1,800,000.
        /// </summary>
        public override int GetMonitoringPrinterListWait {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("GetMonitoringPrinterListWait", (int)(1000 * 60 * 30));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("GetMonitoringPrinterListWait", value);
            }
        }

        public override bool LogAllPrintJobs {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("LogAllPrintJobs", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("LogAllPrintJobs", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Stored as a long. The cast binds to 200, so 200 * 1024 * 1024 is computed in long and
        /// gives 209,715,200.
        /// </summary>
        public override long LogDirMaxSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("LogDirMaxSize", (long)200 * 1024 * 1024);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("LogDirMaxSize", value);
            }
        }

        /// <summary>
        /// Integer fallback of 30, stored as given by the setter.
        /// </summary>
        public override int LogDeleteAfterDays {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("LogDeleteAfterDays", (int)30);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("LogDeleteAfterDays", value);
            }
        }

        /// <summary>
        /// Defaults to true (fallback 1).
        /// </summary>
        public override bool UseManagementObjectSearcher {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("UseManagementObjectSearcher", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("UseManagementObjectSearcher", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Single shared counter under the key "JobCounter". The suffixed counters below use their
        /// own keys and do not touch it.
        /// </summary>
        public override int JobCounter {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("JobCounter", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("JobCounter", value);
            }
        }

        /// <summary>
        /// Writes a counter under "JobCounter_" followed by the suffix. For example, the suffix "A"
        /// gives the key "JobCounter_A". A null suffix formats as empty and gives "JobCounter_".
        /// </summary>
        public override void SetJobCounter(int value, string suffix) {
            DB.DataBase.ConfigPMFactory.SetValue(string.Format("JobCounter_{0}", suffix), value);
        }

        /// <summary>
        /// Reads the key that SetJobCounter builds for the same suffix. It returns 0 when that key
        /// has never been written.
        /// </summary>
        public override int GetJobCounter(string suffix) {
            return DB.DataBase.ConfigPMFactory.GetValue(string.Format("JobCounter_{0}", suffix), (int)0);
        }

        /// <summary>
        /// Defaults to true. DebugResolveSendingHost below defaults to false.
        /// </summary>
        public override bool ResolveSendingHost {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("ResolveSendingHost", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ResolveSendingHost", value ? 1 : 0);
            }
        }

        public override bool DebugResolveSendingHost {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugResolveSendingHost", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugResolveSendingHost", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Empty fallback. Its setter passes value as given and does not coalesce null like most
        /// string setters here.
        /// </summary>
        public override string DebugResolveSendingHostForIp {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugResolveSendingHostForIp", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugResolveSendingHostForIp", value);
            }
        }

        /// <summary>
        /// Integer fallback of 1000.
        /// </summary>
        public override int SpoolerInterval {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("SpoolerInterval", (int)1000);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SpoolerInterval", value);
            }
        }

        public override int SpoolerWaitError {
            get {
                // The cast binds to 1000 only, so the int product is 5,000. WinSpoolTimeout below
                // uses the same form to give 30,000.
                return DB.DataBase.ConfigPMFactory.GetValue("SpoolerWaitError", (int)1000 * 5);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SpoolerWaitError", value);
            }
        }

        public override int WinSpoolTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("WinSpoolTimeout", (int)1000 * 30);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("WinSpoolTimeout", value);
            }
        }

        /// <summary>
        /// Both PCL XL analysis flags default to true (fallback 1).
        /// </summary>
        public override bool PclXlFastAnalysis {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("PclXlFastAnalysis", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PclXlFastAnalysis", value ? 1 : 0);
            }
        }

        public override bool PclXlDeepAnalysis {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("PclXlDeepAnalysis", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PclXlDeepAnalysis", value ? 1 : 0);
            }
        }

        public override long PclXlDeepAnalysisMaxJobSize {
            get {
                // 1024 * 1024 * 500 is computed in int as 524,288,000, which fits in an int, and
                // is then widened to long.
                return DB.DataBase.ConfigPMFactory.GetValue("PclXlDeepAnalysisMaxJobSize", (long)(1024 * 1024 * 500));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PclXlDeepAnalysisMaxJobSize", value);
            }
        }

        /// <summary>
        /// Defaults to true (fallback 1).
        /// </summary>
        public override bool PclXlDeepAnalysisSkipIfJobEndPjl {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("PclXlDeepAnalysisSkipIfJobEndPjl", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PclXlDeepAnalysisSkipIfJobEndPjl", value ? 1 : 0);
            }
        }

        /// <summary>
        /// XpsFastAnalysis, XpsConvertToPdf, AnalyzePdfAfterConvert and AnalysePostScript all
        /// default to true.
        /// </summary>
        public override bool XpsFastAnalysis {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("XpsFastAnalysis", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("XpsFastAnalysis", value ? 1 : 0);
            }
        }

        public override bool XpsConvertToPdf {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("XpsConvertToPdf", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("XpsConvertToPdf", value ? 1 : 0);
            }
        }

        public override bool AnalyzePdfAfterConvert {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("AnalyzePdfAfterConvert", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("AnalyzePdfAfterConvert", value ? 1 : 0);
            }
        }

        public override bool AnalysePostScript {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("AnalysePostScript", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("AnalysePostScript", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of 1024 * 1024, which is 1,048,576.
        /// </summary>
        public override int AnalysePostScriptBytesRead {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("AnalysePostScriptBytesRead", (int)(1024 * 1024));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("AnalysePostScriptBytesRead", value);
            }
        }

        public override bool PostScriptGetCopies {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("PostScriptGetCopies", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PostScriptGetCopies", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Defaults to false (fallback 0).
        /// </summary>
        public override bool OnlyAllowPclAndPS {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("OnlyAllowPclAndPS", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("OnlyAllowPclAndPS", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of 1000. IppServerHandlerSleep below falls back to 100.
        /// </summary>
        public override int HeartbeatInterval {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("HeartbeatInterval", (int)(1000));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("HeartbeatInterval", value);
            }
        }

        public override int IppServerHandlerSleep {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IppServerHandlerSleep", (int)(100));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IppServerHandlerSleep", value);
            }
        }

        /// <summary>
        /// IppServerHandlerStart and IppServerStart default to true. IppServerShowLog defaults to
        /// false.
        /// </summary>
        public override bool IppServerHandlerStart {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IppServerHandlerStart", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IppServerHandlerStart", value ? 1 : 0);
            }
        }

        public override bool IppServerStart {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IppServerStart", (int)1) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IppServerStart", value ? 1 : 0);
            }
        }

        public override bool IppServerShowLog {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IppServerShowLog", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IppServerShowLog", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Stored as a long. The cast applies after the int product, so 1000 * 60 * 30 gives
        /// 1,800,000 before widening.
        /// </summary>
        public override long IppsPrintingTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("IppsPrintingTimeout", (long)(1000 * 60 * 30));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("IppsPrintingTimeout", value);
            }
        }

        /// <summary>
        /// Kept in ConfigIppFactory under the key "httpPort", a different store and key style from
        /// the ConfigPMFactory settings, with a fallback of 631.
        /// </summary>
        public override int IppHttpPort {
            get {
                return DB.DataBase.ConfigIppFactory.GetValue("httpPort", (int)631);
            }
            set {
                DB.DataBase.ConfigIppFactory.SetValue("httpPort", value);
            }
        }

        /// <summary>
        /// Also in ConfigIppFactory, under "httpsPort", with a fallback of 443.
        /// </summary>
        public override int IppHttpsPort {
            get {
                return DB.DataBase.ConfigIppFactory.GetValue("httpsPort", (int)443);
            }
            set {
                DB.DataBase.ConfigIppFactory.SetValue("httpsPort", value);
            }
        }

        /// <summary>
        /// Kept in ConfigIppFactory with an empty fallback. The setter passes value as given, so
        /// null is not coalesced here.
        /// </summary>
        public override string ExternalHostName {
            get {
                return DB.DataBase.ConfigIppFactory.GetValue("externalHostName", string.Empty);
            }
            set {
                DB.DataBase.ConfigIppFactory.SetValue("externalHostName", value);
            }
        }

        /// <summary>
        /// Stored as a string rather than a 0/1 flag, with an empty fallback in ConfigIppFactory.
        /// The setter passes value as given.
        /// </summary>
        public override string BonjourEnabled {
            get {
                return DB.DataBase.ConfigIppFactory.GetValue("bonjourEnabled", string.Empty);
            }
            set {
                DB.DataBase.ConfigIppFactory.SetValue("bonjourEnabled", value);
            }
        }

        /// <summary>
        /// Defaults to true (fallback 1). The comparison is written 1 == value but means the same
        /// as value == 1.
        /// </summary>
        public override bool ProVersion {
            get {
                return 1 == DB.DataBase.ConfigPMFactory.GetValue("ProVersion", (int)1);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ProVersion", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Empty fallback. The setter stores an empty string in place of null.
        /// </summary>
        public override string ProjectCodeFromPjl {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("ProjectCodeFromPjl", "");
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ProjectCodeFromPjl", value ?? string.Empty);
            }
        }

        /// <summary>
        /// (int)1000 * 1 gives 1,000.
        /// </summary>
        public override int SnmpTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("SnmpTimeout", (int)1000 * 1);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SnmpTimeout", value);
            }
        }

        public override bool DebugPrintJobAnalysis {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugPrintJobAnalysis", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugPrintJobAnalysis", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of (1024 * 1024) / 4, which is 262,144.
        /// </summary>
        public override int ParseBufferSize {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("ParseBufferSize", (int)((1024 * 1024) / 4));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ParseBufferSize", value);
            }
        }

        /// <summary>
        /// Integer fallback of 1000 * 60 * 5, which is 300,000.
        /// </summary>
        public override int ParseTimeLimit {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("ParseTimeLimit", (int)(1000 * 60 * 5));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ParseTimeLimit", value);
            }
        }

        /// <summary>
        /// Stored and returned as a plain integer rather than a flag, with a fallback of 0.
        /// </summary>
        public override int DebugParse {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugParse", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugParse", value);
            }
        }

        public override bool DebugSpooler {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugSpooler", (int)0) == 1;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugSpooler", value ? 1 : 0);
            }
        }

        /// <summary>
        /// This getter tests != 0 rather than == 1, so any non-zero stored number, such as 2, reads
        /// as true.
        /// </summary>
        public override bool DebugSnmpDeviceEmulator {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("DebugSnmpDeviceEmulator", (int)0) != 0;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("DebugSnmpDeviceEmulator", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Defaults to true (fallback 1). It also tests != 0, so any non-zero stored value counts
        /// as on.
        /// </summary>
        public override bool StartSnmpDeviceEmulator {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("StartSnmpDeviceEmulator", (int)1) != 0;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("StartSnmpDeviceEmulator", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Integer fallback of 0, stored as given.
        /// </summary>
        public override int SpoolDirWatcherSleep {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("SpoolDirWatcherSleep", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SpoolDirWatcherSleep", value);
            }
        }

        /// <summary>
        /// Integer fallback of 120,000. HpGetGuidSleep below falls back to 500.
        /// </summary>
        public override int HpGetGuidTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("HpGetGuidTimeout", (int)(120000));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("HpGetGuidTimeout", value);
            }
        }

        public override int HpGetGuidSleep {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("HpGetGuidSleep", (int)(500));
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("HpGetGuidSleep", value);
            }
        }

        /// <summary>
        /// Defaults to true. It uses != 0, so any non-zero stored value counts as on.
        /// </summary>
        public override bool PrintOverHttps {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("PrintOverHttps", (int)1) != 0;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("PrintOverHttps", value ? 1 : 0);
            }
        }

        /// <summary>
        /// The fallback is chosen on every get from Config.AzureMode: in that mode the Azure
        /// analyzer URL, otherwise the local address on port 11101. A stored value takes precedence
        /// in both modes.
        /// </summary>
        public override string CloudPJAModuleAddress {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("CloudPJAModuleAddress", Config.AzureMode ? ApplicationInfo.Azure.PrintJobAnalyzerUrl : @"http://localhost:11101");
            }
            set {
                // The value is passed as given, without turning null into an empty string.
                DB.DataBase.ConfigPMFactory.SetValue("CloudPJAModuleAddress", value);
            }
        }

        /// <summary>
        /// Integer fallback of 0, stored as given.
        /// </summary>
        public override int TcpClientCloseTimeout {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("TcpClientCloseTimeout", (int)0);
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("TcpClientCloseTimeout", value);
            }
        }

        /// <summary>
        /// Defaults to true. It uses != 0 like the other flags near the end of the class.
        /// </summary>
        public override bool SendErrorMessageInCloudManager {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("SendErrorMessageInCloudManager", (int)1) != 0;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("SendErrorMessageInCloudManager", value ? 1 : 0);
            }
        }

        /// <summary>
        /// The fallback depends on Config.CloudMode when the getter runs: false in cloud mode, true
        /// otherwise. It uses != 0, so any non-zero stored value reads as true.
        /// </summary>
        public override bool ServerAnalyserIsActive {
            get {
                return DB.DataBase.ConfigPMFactory.GetValue("ServerAnalyserIsActive", Config.CloudMode ? 0 : 1) != 0;
            }
            set {
                DB.DataBase.ConfigPMFactory.SetValue("ServerAnalyserIsActive", value ? 1 : 0);
            }
        }
    }
}
