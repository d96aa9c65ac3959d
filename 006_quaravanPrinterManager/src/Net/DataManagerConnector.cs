/*
 * Connects the local print monitor to a remote data manager service, sending every request through
 * a fresh DataManagerBridge built from the address, port and object id this instance captured from
 * Config. GetMonitoringPrinterList pulls the queue list and, in cloud mode, the startup settings,
 * and it sets up a printer monitor per queue. NewJobEvent builds one PrintJobInfo from the spooler
 * or IPP job, optional WMI data, the parsed PJL header and several optional content analyses, then
 * reports it. The remaining methods report job progress and events, and most of them retry until
 * the service is reachable. State is shared through static Config, CloudManager and
 * PrinterMonitor2 values, so an ObjectId returned by one call only reaches connectors created
 * after it.
 */
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Misc;
using Config = quaravan.PrinterManager.Misc.Config;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.Management;

namespace quaravan.PrinterManager.Net
{
    /// <summary>
    /// Every public call opens its own DataManagerBridge from the three instance fields, so
    /// instances hold no connection and are cheap to create. To pick up changed Config values,
    /// create a new instance; an existing one keeps whatever it copied when it was built.
    /// </summary>
    public class DataManagerConnector
    {
        /// <summary>
        /// The initializer reads Config once per instance. If GetMonitoringPrinterList later writes
        /// a new Config.ObjectId, this instance still sends the old oid; only connectors
        /// constructed afterwards use the new value.
        /// </summary>
        private string ip = quaravan.PrinterManager.Misc.Config.DataServerIP;
        private int port = quaravan.PrinterManager.Misc.Config.DataServerPort;
        private string oid = quaravan.PrinterManager.Misc.Config.ObjectId;
        /// <summary>
        /// Static, so one flag is shared by every connector instance. It keeps NewJobEvent from
        /// starting more than one debug resolve thread, and the thread clears it when it stops so
        /// that a later job can start a new one.
        /// </summary>
        private static bool DebugResolveIpAddressThreadRunning = false;

        /// <summary>
        /// Installs a delegate on the static DataManagerBridge, so a single call affects every
        /// bridge any connector creates. Because a getter is stored rather than a number, later
        /// changes to Config.TcpClientCloseTimeout take effect without calling this again.
        /// </summary>
        public static void InitDataManagerConnector()
        {
            /*
             * CloseTimeoutGetter liefert den aktuellen Wert für TcpClientCloseTimeout
             * Dadurch kann dieser Wert von der PM ggf. live angepasst werden.
             */
            quaravan.PmBridge.GetFromDM.DataManagerBridge.CloseTimeoutGetter = () =>
            {
                return quaravan.PrinterManager.Misc.Config.TcpClientCloseTimeout;
            };
        }

        /// <summary>
        /// Turns an error code in a bridge response into an exception so that callers cannot go on
        /// with a failed response. A response whose code is None passes through unchanged.
        /// NewJobEvent and GetMonitoringPrinterList rely on this to abort. The retrying methods
        /// further down do their own checks instead.
        /// </summary>
        private void ThrowIfException(IResponse response)
        {
            // Rebuilds a real SocketException from the error description, which is parsed as an
            // integer. For example, a description of "10060" gives a SocketException with code
            // 10060, while a non-numeric description leaves code at 0, because TryParse writes 0
            // on failure.
            if (response.ErrorCode == BridgeErrorCode.SocketException) {
                int code = 0;
                int.TryParse(response.ErrorDescription, out code);
                throw new System.Net.Sockets.SocketException(code);
            }

            // Every other non-None code becomes a plain Exception whose text names the response
            // type, the code and the description, for example "Error@DataManager >
            // GetMonitoringPrinterListResponse throws '<code>' <description>".
            if (response.ErrorCode != BridgeErrorCode.None) {
                throw new Exception("Error@DataManager > " + response.GetType().Name + " throws '" + response.ErrorCode +"' " + response.ErrorDescription);
            }
        }

        /// <summary>
        /// Registers the local ports and printer names with the service and applies what comes
        /// back: a possibly new ObjectId, a printer monitor per returned queue and, in cloud mode,
        /// the CloudManager startup settings. firstRun only changes how a failing queue is handled.
        /// A bridge error is thrown before anything is applied.
        /// </summary>
        public void GetMonitoringPrinterList(Boolean firstRun)
        {
            Logger.General().Info(null, "GetMonitoringPrinterList start (DataManager ip=" + ip +" port=" + port +") " + (firstRun ? "firstRun" : ""));
            GetMonitoringPrinterListRequest req = new GetMonitoringPrinterListRequest();
            req.Port = Config.Port;
            req.IppPort = Config.IppHttpPort;
            req.IppsPort = Config.IppHttpsPort;
            // The request carries this machine's listening port, the IPP HTTP and HTTPS ports and
            // every printer name that PmUtils.GetAllPrinterNames returns.
            req.Names = new quaravan.PrinterManager.Monitor.PmUtils().GetAllPrinterNames();

            // The response is checked by ThrowIfException before any of its fields are read, so a
            // failed call leaves ObjectId, the monitors and the cloud settings untouched.
            GetMonitoringPrinterListResponse res = (new DataManagerBridge(ip, port, oid)).GetMonitoringPrinterList(req);
            ThrowIfException(res);

            // An empty or null MonitorOid keeps the current ObjectId. Only the static Config
            // changes here; this instance's oid field keeps its old value.
            if (!String.IsNullOrEmpty(res.MonitorOid))
            {
                quaravan.PrinterManager.Misc.Config.ObjectId = res.MonitorOid;
            }

            System.Collections.Generic.List<string> erors = new System.Collections.Generic.List<string>();

            // Queues with an empty or null name are skipped silently. Each of the others is passed
            // to AddOrChangePrinterMonitor, which both creates new monitors and updates existing
            // ones.
            foreach (GetMonitoringPrinterListResponse.Queue q in res.Queues)
            {
                if (String.IsNullOrEmpty(q.Name))
                {
                    continue;
                }

                // On later runs one bad queue must not stop the rest: each failure is logged,
                // collected, and the loop goes on. On firstRun there is no catch, so the first
                // exception leaves the method at once and later queues are not processed.
                if (!firstRun)
                {
                    try {
                        quaravan.PrinterManager.Monitor.PrinterMonitor2.AddOrChangePrinterMonitor(q.Name, q.Type, q.RawPrint);
                    }
                    catch (Exception ex) {
                        Logger.General().Error(q.Name, ex);
                        erors.Add("Can't add or change printer monitor for queue " + q.Name +". Error: " + ex.Message);
                    }
                }
                else {
                    quaravan.PrinterManager.Monitor.PrinterMonitor2.AddOrChangePrinterMonitor(q.Name, q.Type, q.RawPrint);
                }
            }

            // All collected failures are thrown as one exception, with the messages joined by ",
            // ". With two failing queues the message holds two "Can't add or change printer
            // monitor..." parts. This exits before QueueSettingsInitalized is set and before any
            // cloud settings are applied.
            if (erors.Count > 0)
            {
                throw new Exception(String.Join(", ", erors.ToArray()));
            }

            // Reached only when every named queue was added or changed without error, so this flag
            // marks a complete pass. A run that threw leaves it as it was.
            quaravan.PrinterManager.Monitor.PrinterMonitor2.QueueSettingsInitalized = true;

            // Cloud Settings from MOPS 
            if (Config.CloudMode)
            {
                Config.LocalCloudMode = res.LocalCloudMode;
                CloudManager.CloudManagerUrl = res.CloudManagerUrl;
                CloudManager.StartupInfo.Uid = res.Uid;
                CloudManager.StartupInfo.UseSsl = res.UseSsl;
                CloudManager.StartupInfo.BaseUrl = res.BaseUrl;
                CloudManager.StartupInfo.IsSmallBusinessHost = res.IsSmallBusinessHost;

                Logger.System().Info("Cloud Uid=" + CloudManager.StartupInfo.Uid);
                Logger.System().Info("Cloud UseSsl=" + CloudManager.StartupInfo.UseSsl);
                Logger.System().Info("Cloud BaseUrl=" + CloudManager.StartupInfo.BaseUrl);
                Logger.System().Info("Cloud IsSmallBusinessHost=" + CloudManager.StartupInfo.IsSmallBusinessHost);
                Logger.System().Info("LocalCloudMode=" + Config.LocalCloudMode);

                // The time zone and the small business list are read only when the response marks
                // this host as a small business host; otherwise the earlier SmallBusinessDatas
                // stay as they were.
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    CloudManager.StartupInfo.SmallBusinessHostTimeZone = res.SmallBusinessHostTimeZone;
                    Logger.System().Info("Cloud SmallBusinessHostTimeZone=" + CloudManager.StartupInfo.SmallBusinessHostTimeZone);

                    /*
                     * WICHTIG FÜR SMALLBUSINESS IN LOKALENEN BETRIEB:
                     * Hier wird für jeden SB der der StartupInfo zurück kommt (res.SmallBusinessDatas) ein Small Business Objekt in PM gestartet.
                     * Dies geschied z.B. beim Start von PM, oder bei jedem heartbeat, falls ein neuer SB im MOPS frei geschaltet wird etc.
                     * NUR IN DIESEN FÄLLEN darf das von den Infos aus res.SmallBusinessDatas starten START geschehen! Das Gegenteil ist im Cloud Betrieb.
                     */
                    CloudManager.StartupInfo.SmallBusinessDatas = res.SmallBusinessDatas;

                    // StartSmallBusiness is called for every entry of the list each time this code
                    // runs, using a new PrinterManagerApplication object per entry. Any exception
                    // it throws leaves this method.
                    foreach (StartupInfoData infoEntry in CloudManager.StartupInfo.SmallBusinessDatas)
                    {
                        /* 
                         * WICHTIG: Obwohl hier .StartSmallBusiness zum richtigen Zeitpunkt aufgestartet wird, weil, hier die aktuelle SmallBusinessDataRow Info vorliegt,
                         * braucht diese Funktion nur z.B. beim ersten Aufstarten von PM angesprungen werden, weil es bei einem "normalen" aufsteren innerhalb der PM schon diverse
                         * Workarounds gibt, verwendet diese Variante jedenfalls nur im "local" -SMallBusiness Betrieb.
                         */
                        new quaravan.PrinterManager.Service.PrinterManagerApplication().StartSmallBusiness(infoEntry.Uid);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the job record in a fixed order: base fields from the IPP job when ippJob is
        /// non-null, otherwise from the spooler job; then optional WMI details; then PJL header
        /// values; then the PostScript, PCL XL, PDF and XPS analyses; then a page-count fallback.
        /// Later steps may overwrite earlier ones. Both iPjlHeader and, when ippJob is null,
        /// spoolerJob are dereferenced without a null check. The record is sent to the service, and
        /// a bridge error is thrown to the caller without retry.
        /// </summary>
        public NewJobEventResponse NewJobEvent(System.Printing.PrintSystemJobInfo spoolerJob, quaravan.PrinterManager.Monitor.IppJob ippJob, IPjlHeader iPjlHeader, string spoolFile)
        {
            // A debug helper: while Config.DebugResolveSendingHostForIp holds an address, one
            // background thread resolves it and logs the result. The first job that finds the
            // setting present and the flag clear starts the thread.
            if(!String.IsNullOrEmpty(Config.DebugResolveSendingHostForIp) && !DebugResolveIpAddressThreadRunning)
            {
                DebugResolveIpAddressThreadRunning = true;
                new System.Threading.Thread(delegate () {
                    try {
                        // Ends only when the setting becomes empty. Each round resolves the
                        // address and logs either the host name or the exception, then waits 20
                        // seconds, so a failed lookup does not stop the loop.
                        while (true) {
                            if (String.IsNullOrEmpty(Config.DebugResolveSendingHostForIp))
                            {
                                // Clearing the static flag before returning lets a later
                                // NewJobEvent start a fresh thread if the setting is filled in
                                // again.
                                DebugResolveIpAddressThreadRunning = false;
                                Logger.General().Info(null, "DebugResolveIpAddressThreadRunning-> stopped.");
                                return;
                            }
                            try {
                                string hostName = quaravan.PrinterManager.Misc.Tools.ResolveIpAddress(quaravan.PrinterManager.Misc.Config.DebugResolveSendingHostForIp);
                                Logger.General().Info(null, "DebugResolveIpAddressThreadRunning-> hostname=" + hostName);
                            }
                            catch (Exception exRes) {
                                Logger.General().Error(null, "DebugResolveIpAddressThreadRunning-> " + exRes.ToString());
                            }
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(20));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.General().Error(null, ex);
                    }
                })
                {
                    Name = SmallBusiness.GetNameForThread()
                }.Start();
            }

            // The log key is the IPP job id for IPP jobs and the numeric spooler JobIdentifier
            // turned into a string otherwise. It tags every log line of this method.
            string jobId = (ippJob != null) ? ippJob.IppJobId : spoolerJob.JobIdentifier + "";

            // A null or empty job name becomes "Print job". The Ebx header block further down may
            // still replace it with the PJL job name.
            string name = (ippJob != null) ? ippJob.JobName : spoolerJob.Name;
            if (String.IsNullOrEmpty(name))
            {
                name = "Print job";
            }

            PrintJobInfo newJob = new PrintJobInfo();
            // The IPP job supplies the queue name directly; for a spooler job it comes from the
            // queue that hosts the job.
            newJob.QueueName = (ippJob != null) ? ippJob.QueueName : spoolerJob.HostingPrintQueue.Name;
            newJob.DocumentName = name;

            // IPP jobs take their metadata from the IPP attributes. The string attributes for
            // colour, sides and media are compared in lower case, so "Color" and "color" map the
            // same way.
            if (ippJob != null)
            {
                newJob.IppJobID = ippJob.IppJobId;
                newJob.JobOwner = ippJob.UserName;
                newJob.Size = ippJob.Size;
                newJob.SendingHost = ippJob.SenderIpAddress;
                string oldSendingHost = newJob.SendingHost;
                // The sender address is resolved to a host name only when ResolveSendingHost is on
                // and CloudMode is off. oldSendingHost keeps the raw value, and a line is logged
                // only when resolution changed it.
                if (Config.ResolveSendingHost && !Config.CloudMode)
                {
                    newJob.SendingHost = Tools.ResolveIpAddress(newJob.SendingHost);
                }

                if (oldSendingHost != newJob.SendingHost) {
                    Logger.General().Info(jobId, "Changed sendingHost from " + oldSendingHost + " to " + newJob.SendingHost);
                }

                // The IPP submission time is converted to local time, as the spooler branch does,
                // so both kinds of job report times on the same clock.
                newJob.SubmissionTime = ippJob.SubmissionTime.ToLocalTime();
                newJob.IsIpp = true;
                newJob.UserToken = ippJob.UserToken;
                
                // Only "color" and "monochrome" are recognised. Any other value, such as "auto",
                // leaves IsColor and Pjl.RenderMode at the values PrintJobInfo starts with, and
                // later header or analysis steps may still set them.
                if (!String.IsNullOrEmpty(ippJob.ColorMode))
                {
                    if (ippJob.ColorMode.ToLower() == "color")
                    {
                        newJob.IsColor = true;
                        newJob.Pjl.RenderMode = EbxRenderModes.COLOR;
                    }
                    if (ippJob.ColorMode.ToLower() == "monochrome")
                    {
                        newJob.IsColor = false;
                        newJob.Pjl.RenderMode = EbxRenderModes.GRAYSCALE;
                    }
                }

                // Each IPP sides value maps to a flag and a Pjl.Duplex text: "one-sided" gives
                // Simplex, "two-sided-short-edge" gives DuplexCalendar and "two-sided-long-edge"
                // gives DuplexBook. For headers whose type is not PDF, Pjl.Duplex is overwritten
                // later from the header.
                if (!String.IsNullOrEmpty(ippJob.Duplex))
                {
                    if (ippJob.Duplex.ToLower() == "one-sided")
                    {
                        newJob.IsDuplex = false;
                        newJob.Pjl.Duplex = EbxDuplexMode.Simplex + "";
                    }
                    if (ippJob.Duplex.ToLower() == "two-sided-short-edge")
                    {
                        newJob.IsDuplex = true;
                        newJob.Pjl.Duplex = EbxDuplexMode.DuplexCalendar + "";
                    }
                    if (ippJob.Duplex.ToLower() == "two-sided-long-edge")
                    {
                        newJob.IsDuplex = true;
                        newJob.Pjl.Duplex = EbxDuplexMode.DuplexBook + "";
                    }
                }

                // Common media names are matched case-insensitively, so "A4" becomes
                // PaperFormat.A4. Any other text goes to EnumUtil.Parse with Unknown passed as the
                // default. An empty PageSize leaves Format unchanged.
                if (!String.IsNullOrEmpty(ippJob.PageSize))
                {
                    if (ippJob.PageSize.ToLower() == "letter")
                    {
                        newJob.Format = PaperFormat.Letter;
                    }
                    else if (ippJob.PageSize.ToLower() == "legal")
                    {
                        newJob.Format = PaperFormat.Legal;
                    }
                    else if (ippJob.PageSize.ToLower() == "a3")
                    {
                        newJob.Format = PaperFormat.A3;
                    }
                    else if (ippJob.PageSize.ToLower() == "a4")
                    {
                        newJob.Format = PaperFormat.A4;
                    }
                    else if (ippJob.PageSize.ToLower() == "a5")
                    {
                        newJob.Format = PaperFormat.A5;
                    }
                    else if (ippJob.PageSize.ToLower() == "b5")
                    {
                        newJob.Format = PaperFormat.B5;
                    }
                    else if (ippJob.PageSize.ToLower() == "executive")
                    {
                        newJob.Format = PaperFormat.Executive;
                    }
                    else
                    {
                        newJob.Format = EnumUtil.Parse<PaperFormat>(ippJob.PageSize, PaperFormat.Unknown);
                    }
                }

                // Copies stays a string and is copied only when non-empty; the header branches and
                // analyses below may replace it.
                if (!String.IsNullOrEmpty(ippJob.Copies))
                {
                    newJob.Pjl.Copies = ippJob.Copies;
                }

                int tmpPages;
                // Pages is set only from a positive integer, so "0", "-1" or "abc" leave it at its
                // default. The WMI and PostscriptPages fallbacks later fill it only while it is
                // still 0.
                if (!String.IsNullOrEmpty(ippJob.PagesCount) && int.TryParse(ippJob.PagesCount, out tmpPages) && tmpPages > 0)
                {
                    newJob.Pages = tmpPages;
                }
            }
            else
            {
                // The spooler reports a submitter that may carry a parenthesised suffix, which is
                // cut off. Contains looks for "(" alone, but the cut uses " (" with a leading
                // space, so "a(b)" gives a brStart of -1 and stays unchanged.
                string submitter = spoolerJob.Submitter;
                if (spoolerJob.Submitter.Contains("(") && spoolerJob.Submitter.Contains(")"))
                {
                    // Worked example: for "user1 (ws01)", LastIndexOf(" (") is 5 and
                    // LastIndexOf(")") is 11. Since 5 < 11, Substring(0, 5) gives "user1". The
                    // brStart < brEnd check keeps text like "x) (y" intact, because there the last
                    // ")" comes before " (".
                    int brStart = spoolerJob.Submitter.LastIndexOf(" (");
                    int brEnd = spoolerJob.Submitter.LastIndexOf(")");
                    if (brStart >= 0 && brStart < brEnd)
                    {
                        submitter = spoolerJob.Submitter.Substring(0, brStart);
                    }
                }

                newJob.WinSpoolerID = spoolerJob.JobIdentifier;
                newJob.JobOwner = submitter;
                newJob.Size = spoolerJob.JobSize;
                // The spooler page count can be 0 while the job is still spooling; the later
                // fallbacks fill Pages only while it is still 0.
                newJob.Pages = spoolerJob.NumberOfPages;
                newJob.SubmissionTime = spoolerJob.TimeJobSubmitted.ToLocalTime();
                newJob.IsIpp = false;
            }
            
            Log.Logger.General().Info(jobId, "queue '" + newJob.QueueName + "', jobId " + newJob.JobIdForLog + ", owner '" + newJob.JobOwner + "', pages " + newJob.Pages);

            // A WMI lookup runs only for spooler jobs, and only when UseManagementObjectSearcher
            // is set. It is timed so that slow queries get logged.
            if (!(ippJob != null) && Config.UseManagementObjectSearcher)
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                //Do detailed search
                try
                {
                    string scope = Tools.ServerNameForScope() + @"\root\CIMV2";
                    // JobIdentifier is an integer, so the query compares against a number. The
                    // scope is the WMI CIMV2 namespace on the server that Tools.ServerNameForScope
                    // names.
                    string query = "SELECT * FROM Win32_PrintJob WHERE JobId=" + spoolerJob.JobIdentifier;
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                    // When WMI returns more than one row, each row overwrites the fields it sets.
                    // The last row then wins for colour, sending host, format and paper size, and
                    // the first row with a nonzero page count supplies Pages.
                    foreach (ManagementObject wmiJob in searcher.Get())
                    {
                        if (wmiJob["TotalPages"] != null)
                        {
                            try {
                                // WMI pages are used only when Pages is still 0 and TotalPages
                                // parses to a nonzero number. A parse failure is swallowed by the
                                // empty catch, so Pages stays 0.
                                if (newJob.Pages == 0 && int.Parse(wmiJob["TotalPages"].ToString()) != 0)
                                {
                                    Log.Logger.General().Info(jobId, "Using WMI Pages=" + wmiJob["TotalPages"]);
                                    newJob.Pages = int.Parse(wmiJob["TotalPages"].ToString());
                                }
                            }
                            catch (Exception) {};
                        }

                        // A missing Color property is treated as colour. Otherwise only the text
                        // "color", in any case, counts, so a value like "Monochrome" gives false.
                        Boolean isClr = true;
                        if (wmiJob["Color"] == null)
                        {
                            Log.Logger.General().Info(jobId, "Can't detect color from WMI informatons. Using True for color.");
                        }
                        else
                        {
                            isClr = wmiJob["Color"].ToString().ToLower() == "color";
                        }
                        newJob.IsColor = isClr;

                        // The sending host is overwritten from HostPrintQueue even when that
                        // property is null, which sets it to "". The Parameters prefix below can
                        // then replace it.
                        newJob.SendingHost = wmiJob["HostPrintQueue"] == null ? "" : wmiJob["HostPrintQueue"].ToString();
                        if (!String.IsNullOrEmpty(newJob.SendingHost))
                        {
                            Log.Logger.General().Info(jobId, "SendingHost[HostPrintQueue]=" + newJob.SendingHost);
                        }

                        String parameters = wmiJob["Parameters"] == null ? "" : wmiJob["Parameters"].ToString();
                        // When Parameters starts with the literal prefix, the text after it up to
                        // the first space becomes the sending host. For example, "PpPp Mach=ws01
                        // x=1" gives "ws01". An empty remainder keeps the HostPrintQueue value.
                        if (!String.IsNullOrEmpty(parameters) && parameters.StartsWith("PpPp Mach="))
                        {
                            parameters = parameters.Substring("PpPp Mach=".Length);
                            parameters = parameters.Split(new char[] { ' ' })[0];
                            if (!String.IsNullOrEmpty(parameters))
                            {
                                newJob.SendingHost = parameters;
                                Log.Logger.General().Info(jobId, "SendingHost[Parameters ... PpPp Mach=]=" + newJob.SendingHost);
                            }
                        }

                        // The same optional resolution as in the IPP branch, applied after the WMI
                        // source has been picked.
                        string oldSendingHost = newJob.SendingHost;
                        if (Config.ResolveSendingHost && !Config.CloudMode)
                        {
                            newJob.SendingHost = Tools.ResolveIpAddress(newJob.SendingHost);
                        }

                        if (oldSendingHost != newJob.SendingHost)
                        {
                            Log.Logger.General().Info(jobId, "Changed sendingHost from " + oldSendingHost + " to " + newJob.SendingHost);
                        }

                        // The WMI PaperSize text goes to EnumUtil.Parse with Unknown as the
                        // default. It replaces the Format unconditionally, so a missing value also
                        // sets the default.
                        String paperSize = wmiJob["PaperSize"] == null ? "" : wmiJob["PaperSize"].ToString();
                        newJob.Format = EnumUtil.Parse<PaperFormat>(paperSize, PaperFormat.Unknown);

                        int pMM = 0;
                        // TryParse writes 0 on failure, so a missing or non-numeric PaperLength or
                        // PaperWidth is stored as 0. Reusing pMM is harmless because each value is
                        // reset and written before it is read.
                        int.TryParse((wmiJob["PaperLength"] == null ? "" : wmiJob["PaperLength"].ToString()), out pMM);
                        newJob.PaperLength = pMM;

                        pMM = 0;
                        int.TryParse((wmiJob["PaperWidth"] == null ? "" : wmiJob["PaperWidth"].ToString()), out pMM);
                        newJob.PaperWidth = pMM;
                    }
                }
                catch (Exception ex)
                {
                    // WMI failures are logged and swallowed, and the job is still reported. Fields
                    // set from rows read before the failure keep their values.
                    Log.Logger.General().Error(jobId, "Error with getting Job Details with ManagementObjectSearcher.");
                    Log.Logger.General().Error(jobId, ex);
                }
                sw.Stop();

                // The elapsed time is always measured, but a warning is logged only above 1000 ms.
                if(sw.ElapsedMilliseconds > 1000)
                {
                    Log.Logger.General().Warning(jobId, "Getting Job Details with ManagementObjectSearcher took " + sw.ElapsedMilliseconds + " ms");
                }
            }
            else {
                // This else also runs for every IPP job, whatever the setting, because the
                // condition above is false whenever ippJob is non-null.
                Log.Logger.General().Info(jobId, "UseManagementObjectSearcher=" + Config.UseManagementObjectSearcher);
            }

            // For headers whose type is not PDF, the header's UserName, Duplex and Project replace
            // the current values, even when the header value is empty. For IPP jobs this replaces
            // the duplex text chosen from the IPP sides attribute.
            if(iPjlHeader.Type != PjlHeaderType.PDF) {
                newJob.Pjl.UserName = iPjlHeader.UserName;
                newJob.Pjl.Duplex = iPjlHeader.Duplex;
                newJob.Pjl.Project = iPjlHeader.Project;
            }

            // The language text is upper-cased and checked in order, and the first match wins. The
            // PDF and XPS cases also set PjlHeaderType, which decides whether the PDF and XPS
            // blocks near the end run.
            if (!String.IsNullOrEmpty(iPjlHeader.Language))
            {
                string lang = iPjlHeader.Language.ToUpper();
                // PCLXL has to be tested before PCL, because "PCLXL" contains "PCL". With the
                // order swapped, every PCL XL job would be classed as PCL and would skip the PCL
                // XL analyses.
                if (lang.Contains(PrintJobLanguage.PCLXL.ToString().ToUpper()))
                {
                    newJob.Pjl.Language = PrintJobLanguage.PCLXL;
                }
                else if (lang.Contains(PrintJobLanguage.PCL.ToString().ToUpper()))
                {
                    newJob.Pjl.Language = PrintJobLanguage.PCL;
                }
                else if (lang.Contains(PrintJobLanguage.POSTSCRIPT.ToString().ToUpper()))
                {
                    newJob.Pjl.Language = PrintJobLanguage.POSTSCRIPT;
                }
                else if (lang == PrintJobLanguage.PDF.ToString())
                {
                    // PDF and XPS need an exact match rather than Contains. Setting PjlHeaderType
                    // here overrides the type the header object reports.
                    newJob.Pjl.Language = PrintJobLanguage.PDF;
                    newJob.Pjl.PjlHeaderType = PjlHeaderType.PDF;
                }
                else if (lang == PrintJobLanguage.XPS.ToString())
                {
                    newJob.Pjl.Language = PrintJobLanguage.XPS;
                    newJob.Pjl.PjlHeaderType = PjlHeaderType.XPS;
                }
                else
                {
                    newJob.Pjl.Language = PrintJobLanguage.UNKNOWN;
                }
            }
            else
            {
                // A header without a language yields UNKNOWN, so none of the language-based
                // analyses below apply.
                newJob.Pjl.Language = PrintJobLanguage.UNKNOWN;
            }

            // Only one header subtype branch runs. The Ebx branch is the richest: it also sets
            // orientation, app and domain, header type, job name, a sending host fallback, pages
            // and format.
            if (iPjlHeader is EbxPjlHeader)
            {
                EbxPjlHeader ebxPjlHeader = (EbxPjlHeader)iPjlHeader;
                // Any Duplex value other than "0", null included, marks the job as duplex.
                newJob.IsDuplex = ebxPjlHeader.Duplex != "0";

                // AUTO and COLOR count as colour. GRAYSCALE sets IsHeaderForcedBw, which the PCL
                // XL deep analysis later uses to force every page to black and white.
                if (!String.IsNullOrEmpty(ebxPjlHeader.RenderMode))
                {
                    string rMode = (ebxPjlHeader.RenderMode).ToUpper();
                    newJob.IsColor = (rMode == "AUTO" || rMode == "COLOR");
                    newJob.IsHeaderForcedBw = rMode == "GRAYSCALE";
                }

                // Null header values are stored as "", so later string checks on Pjl values do not
                // meet null from this branch.
                newJob.Pjl.Orientation = ebxPjlHeader.Orientation == null ? "" : ebxPjlHeader.Orientation ;
                newJob.Pjl.SheetOrientation = ebxPjlHeader.SheetOrientation == null ? "" : ebxPjlHeader.SheetOrientation;
                newJob.Pjl.RenderMode = ebxPjlHeader.RenderMode == null ? "" : ebxPjlHeader.RenderMode;
                newJob.Pjl.DomainName = ebxPjlHeader.DomainName == null ? "" : ebxPjlHeader.DomainName;
                newJob.Pjl.AppName = ebxPjlHeader.AppName == null ? "" : ebxPjlHeader.AppName;
                newJob.Pjl.PjlHeaderType = ebxPjlHeader.Type;

                // A non-null header copy count replaces one taken from IPP. An empty string is
                // non-null, so it still replaces.
                if(ebxPjlHeader.Copies != null)  {
                    newJob.Pjl.Copies = ebxPjlHeader.Copies;
                }

                // One leading and one trailing double quote are stripped, and the stripped value
                // is written back to the header object itself. For example, "\"Report\"" becomes
                // "Report", and a name that is only "\"" becomes empty and is then skipped.
                if (!String.IsNullOrEmpty(ebxPjlHeader.JobName))
                {
                    if (ebxPjlHeader.JobName.StartsWith("\""))
                    {
                        ebxPjlHeader.JobName = ebxPjlHeader.JobName.Substring(1);
                    }

                    if (ebxPjlHeader.JobName.EndsWith("\""))
                    {
                        ebxPjlHeader.JobName = ebxPjlHeader.JobName.Substring(0, ebxPjlHeader.JobName.Length - 1);
                    }

                    // The PJL name replaces the document name only when it is still non-empty
                    // after stripping, is not the literal "OSX Document", and the current name
                    // does not contain Common.SplitterBetweenNameAndJobId.
                    if (!String.IsNullOrEmpty(ebxPjlHeader.JobName) && !newJob.DocumentName.Contains(Common.SplitterBetweenNameAndJobId) && ebxPjlHeader.JobName != "OSX Document")
                    {
                        newJob.DocumentName = ebxPjlHeader.JobName;
                    }
                }

                // SubmissionLoc is used only when no earlier source gave a sending host, and it
                // goes through the same optional resolution.
                if (String.IsNullOrEmpty(newJob.SendingHost) && !String.IsNullOrEmpty(ebxPjlHeader.SubmissionLoc))
                {
                    //Using SubmissionLoc from PJL as fallback if SattusMonitor was no-success
                    newJob.SendingHost = ebxPjlHeader.SubmissionLoc;
                    // Saved after the assignment, so the log line below compares the raw
                    // SubmissionLoc with its resolved form.
                    string oldSendingHost = newJob.SendingHost;
                    if (Config.ResolveSendingHost && !Config.CloudMode)
                    {
                        newJob.SendingHost = Tools.ResolveIpAddress(newJob.SendingHost);
                    }

                    if (oldSendingHost != newJob.SendingHost)
                    {
                        Log.Logger.General().Info(jobId, "Changed sendingHost (PJL SubmissionLoc)  from " + oldSendingHost + " to " + newJob.SendingHost);
                    }
                }

                string infomsg = String.Empty;

                // A header page count replaces every earlier value. int.Parse throws on
                // non-numeric text, and nothing in this method catches that, so the exception
                // leaves NewJobEvent before anything is sent.
                if (!String.IsNullOrEmpty(ebxPjlHeader.Pages))
                {
                    newJob.Pages = int.Parse(ebxPjlHeader.Pages);
                    infomsg += "Using PjlPages=" + newJob.Pages + ". ";
                }

                // A non-empty PJL PageSize replaces the format. Unparseable text becomes Unknown,
                // even if IPP or WMI had given a real format.
                if (!String.IsNullOrEmpty(ebxPjlHeader.PageSize))
                {
                    newJob.Format = EnumUtil.Parse<PaperFormat>(ebxPjlHeader.PageSize, PaperFormat.Unknown);
                    infomsg += "Using PjlPageSize=" + newJob.Format + ". ";
                }

                // The pages and page size taken from the header are logged together in one line,
                // and only when at least one of them was set.
                if (!String.IsNullOrEmpty(infomsg))
                {
                    Log.Logger.General().Info(jobId, "JOBENDINFO - " + infomsg);
                }
            }
            else if (iPjlHeader is SharpPjlHeader)
            {
                // For this header type, any Duplex value other than "OFF", null included, counts
                // as duplex. A non-null Copies is copied. Colour and the other fields are left to
                // earlier sources.
                SharpPjlHeader sharpPjlHeader = (SharpPjlHeader)iPjlHeader;
                newJob.IsDuplex = sharpPjlHeader.Duplex != "OFF";

                if(sharpPjlHeader.Copies != null)  {
                    newJob.Pjl.Copies = sharpPjlHeader.Copies;
                }
            }
            else if (iPjlHeader is KonicaMinoltaPjlHeader)
            {
                // Same rules as the branch above: duplex unless the value is "OFF", and a non-null
                // Copies replaces the current value.
                KonicaMinoltaPjlHeader kmPjlHeader = (KonicaMinoltaPjlHeader)iPjlHeader;
                newJob.IsDuplex = kmPjlHeader.Duplex != "OFF";

                if(kmPjlHeader.Copies != null)  {
                    newJob.Pjl.Copies = kmPjlHeader.Copies;
                }
            }
            else if (iPjlHeader is SolvimexGenericPjlHeader)
            {
                // Copies the render mode, with null stored as "", and the header type. Colour uses
                // the same AUTO/COLOR versus GRAYSCALE rule as the Ebx branch, applied only when a
                // render mode is present.
                SolvimexGenericPjlHeader solvimexPjlHeader = (SolvimexGenericPjlHeader)iPjlHeader;
                newJob.Pjl.RenderMode = solvimexPjlHeader.RenderMode == null ? "" : solvimexPjlHeader.RenderMode;
                newJob.Pjl.PjlHeaderType = solvimexPjlHeader.Type;

                if (!String.IsNullOrEmpty(solvimexPjlHeader.RenderMode))
                {
                    string rMode = (solvimexPjlHeader.RenderMode).ToUpper();
                    newJob.IsColor = (rMode == "AUTO" || rMode == "COLOR");
                    newJob.IsHeaderForcedBw = rMode == "GRAYSCALE";
                }

                if (solvimexPjlHeader.Copies != null)
                {
                    newJob.Pjl.Copies = solvimexPjlHeader.Copies;
                }
            }
            else if (iPjlHeader is LexmarkUniversalPjlHeader)
            {
                // Handled the same way as the branch above: render mode, header type, the colour
                // rule and copies.
                LexmarkUniversalPjlHeader lexmarkPjlHeader = (LexmarkUniversalPjlHeader)iPjlHeader;
                newJob.Pjl.RenderMode = lexmarkPjlHeader.RenderMode == null ? "" : lexmarkPjlHeader.RenderMode;
                newJob.Pjl.PjlHeaderType = lexmarkPjlHeader.Type;

                if (!String.IsNullOrEmpty(lexmarkPjlHeader.RenderMode))
                {
                    string rMode = (lexmarkPjlHeader.RenderMode).ToUpper();
                    newJob.IsColor = (rMode == "AUTO" || rMode == "COLOR");
                    newJob.IsHeaderForcedBw = rMode == "GRAYSCALE";
                }

                if (lexmarkPjlHeader.Copies != null)
                {
                    newJob.Pjl.Copies = lexmarkPjlHeader.Copies;
                }
            }
            else if (iPjlHeader is HpPjlHeader)
            {
                // Job attributes are taken by number: JobAttr7 gives the app name, JobAttr1 the
                // user, JobAttr3 the domain, and JobAttr2 the sending host. The host is written
                // unconditionally and without resolution, replacing any earlier value even when
                // JobAttr2 is null.
                HpPjlHeader hpPjlHeader = (HpPjlHeader)iPjlHeader;
                newJob.Pjl.PjlHeaderType = hpPjlHeader.Type;

                newJob.Pjl.AppName = hpPjlHeader.JobAttr7;
                newJob.Pjl.UserName = hpPjlHeader.JobAttr1;
                newJob.Pjl.DomainName = hpPjlHeader.JobAttr3;

                //The sending host is taken from JobAttr2
                newJob.SendingHost = hpPjlHeader.JobAttr2;

                //Color detection for HP: GrayScale OFF/COMPOSITE or PlanesInUse=3 is color, GrayScale BLACKONLY with PlanesInUse=1 is black and white
		        newJob.IsColor = (hpPjlHeader.GrayScale == "OFF" || hpPjlHeader.GrayScale == "COMPOSITE" || hpPjlHeader.PlanesInUse == "3");
		        // Example: GrayScale "BLACKONLY" with PlanesInUse "3" gives IsColor true and
		        // IsHeaderForcedBw false. Both flags cannot be true together, since BLACKONLY
		        // excludes OFF and COMPOSITE, and PlanesInUse cannot be both "1" and "3".
		        newJob.IsHeaderForcedBw = (hpPjlHeader.GrayScale == "BLACKONLY" && hpPjlHeader.PlanesInUse == "1");
            }

            // In debug mode the whole record is logged as XML at this point, before any content
            // analysis changes it.
            if (Config.DebugPrintJobAnalysis) {
                Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.NewJobEvent " + Tools.ObjectToXml(newJob));
            }

            // && binds tighter than ||, so this reads (PostScript and AnalysePostScript) or
            // DebugPrintJobAnalysis. In debug mode the PostScript analysis therefore runs on every
            // job, whatever its language.
            if (newJob.Pjl.Language == PrintJobLanguage.POSTSCRIPT && Config.AnalysePostScript || Config.DebugPrintJobAnalysis)
            {
                if (String.IsNullOrEmpty(newJob.Pjl.Copies) || String.IsNullOrEmpty(newJob.Pjl.Duplex) || Config.DebugPrintJobAnalysis)
                {
                    // Outside debug mode the spool file is parsed only when copies or duplex is
                    // still unknown. Unlike the PCL XL fast path below, a DuplexMode result other
                    // than None replaces a Pjl.Duplex that is already set.
                    PJAnalysis analysisPs= quaravan.PrinterManager.Monitor.PmUtils.AnalyzePostscript(spoolFile, newJob, false);
                    if(analysisPs.Copies != null) {
                        newJob.Pjl.Copies = analysisPs.Copies + "";
                        if (Config.DebugPrintJobAnalysis)
                        {
                            Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePostscript Copies=" + newJob.Pjl.Copies);
                        }
                    }

                    // IsDuplex is set only to true, for any mode other than Simplex or None. A
                    // Simplex result updates the text but never clears an earlier IsDuplex of
                    // true.
                    if (analysisPs.DuplexMode != EbxDuplexMode.None)
                    {
                        newJob.Pjl.Duplex = analysisPs.DuplexMode +"";
                        if (analysisPs.DuplexMode != EbxDuplexMode.Simplex && analysisPs.DuplexMode != EbxDuplexMode.None)
                        {
                            newJob.IsDuplex = true;
                        }
                        if (Config.DebugPrintJobAnalysis)
                        {
                            Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePostscript DuplexMode=" + newJob.Pjl.Duplex);
                        }
                    }
                }
            }

            // Same precedence as the PostScript check: debug mode runs the fast PCL XL scan on
            // every job. It reads the end of the spool file via AnalyzeLastBytesPclXl.
            if (newJob.Pjl.Language == PrintJobLanguage.PCLXL && Config.PclXlFastAnalysis || Config.DebugPrintJobAnalysis) {
                if (String.IsNullOrEmpty(newJob.Pjl.Copies) || String.IsNullOrEmpty(newJob.Pjl.Duplex) || Config.DebugPrintJobAnalysis)
                {
                    PJAnalysis analysisFpp = Monitor.FastPclXlParser.AnalyzeLastBytesPclXl(spoolFile, newJob);
                    if(analysisFpp.Copies != null) {
                        newJob.Pjl.Copies = analysisFpp.Copies + "";
                        if (Config.DebugPrintJobAnalysis)
                        {
                            Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePclXl Copies=" + newJob.Pjl.Copies);
                        }
                    }

                    // Unlike the PostScript path, duplex is filled only when it is still empty, so
                    // a header value wins over the fast scan.
                    if (String.IsNullOrEmpty(newJob.Pjl.Duplex) && analysisFpp.DuplexMode != EbxDuplexMode.None)
                    {
                        newJob.Pjl.Duplex = analysisFpp.DuplexMode + "";
                        if (analysisFpp.DuplexMode != EbxDuplexMode.Simplex && analysisFpp.DuplexMode != EbxDuplexMode.None)
                        {
                            newJob.IsDuplex = true;
                        }
                        if (Config.DebugPrintJobAnalysis)
                        {
                            Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePclXl DuplexMode=" + newJob.Pjl.Duplex);
                        }
                    }
                }
            }

            // The deep PCL XL analysis gives per-page colour counts. It runs only when
            // PclXlDeepAnalysis is on, and in cloud mode two further checks may turn it off.
            if (newJob.Pjl.Language == PrintJobLanguage.PCLXL) {
                bool useDeepAnalysis = Config.PclXlDeepAnalysis;

                // In cloud mode, an Ebx header that already carried a page count makes the deep
                // pass unnecessary when PclXlDeepAnalysisSkipIfJobEndPjl is set. The skip is
                // logged only when the analysis would otherwise have run and debug is on.
                if (Config.CloudMode) {
                    EbxPjlHeader ebxPjlHeader = iPjlHeader as EbxPjlHeader;
                    if (ebxPjlHeader != null && !String.IsNullOrEmpty(ebxPjlHeader.Pages) && Config.PclXlDeepAnalysisSkipIfJobEndPjl) {
                        if (useDeepAnalysis && Config.DebugPrintJobAnalysis)
                        {
                            Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePclXl was skipped because of EndPjl");
                        }
                        useDeepAnalysis = false;
                    }
                }

                // In cloud mode, jobs larger than PclXlDeepAnalysisMaxJobSize are not
                // deep-analysed. Outside cloud mode there is no size limit here.
                if (Config.CloudMode && newJob.Size > Config.PclXlDeepAnalysisMaxJobSize) {
                    if (useDeepAnalysis && Config.DebugPrintJobAnalysis)
                    {
                        Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis.AnalyzePclXl was skipped because of MaxJobSize");
                    }
                    useDeepAnalysis = false;
                }

                if (useDeepAnalysis)
                {
                    try
                    {
                        DeepPclXlParser pclXlParser;
                        // The parser works locally unless in cloud mode, where a proxy type is
                        // used instead. Both are used only through GetDeepAnalysisResult.
                        if (!Config.CloudMode)
                        {
                            pclXlParser = new Monitor.LocalDeepPclXlParser(spoolFile, newJob);
                        }
                        else
                        {
                            pclXlParser = new Monitor.DeepPclXlParserProxy(spoolFile, newJob);
                        }
                        
                        string logMsg = "PclXlDeepAnalysis result:";
                        // Each result field overwrites the job only when it is non-null. Any
                        // colour page forces IsColor to true, while zero colour pages leave
                        // IsColor as the header set it.
                        PJAnalysis analysis = pclXlParser.GetDeepAnalysisResult();
                        if (analysis.TotalPages != null) {
                            newJob.Pages = analysis.TotalPages.Value;
                            logMsg += " TotalPages=" + newJob.Pages;
                        }

                        if (analysis.BwPages != null) {
                            newJob.PagesBw = analysis.BwPages.Value;
                            logMsg += " BwPages=" + newJob.PagesBw;
                        }

                        if (analysis.ColorPages != null) {
                            newJob.PagesColor = analysis.ColorPages.Value;
                            logMsg += " ColorPages=" + newJob.PagesColor;

                            if (newJob.PagesColor > 0)
                            {
                                newJob.IsColor = true;
                            }
                        }

                        // A forced black-and-white header overrides the analysis. For example,
                        // Pages 10 with ColorPages 3 first sets IsColor true, then ends with
                        // IsColor false, PagesBw 10 and PagesColor 0.
                        if (newJob.IsHeaderForcedBw)
                        {
                            newJob.IsColor = false;
                            newJob.PagesBw = newJob.Pages;
                            newJob.PagesColor = 0;
                            logMsg += " -> HeaderForcedBw (all pages will be bw)";
                        }


                        // As in the fast path, duplex from the deep analysis is taken only when no
                        // earlier source set it.
                        if (String.IsNullOrEmpty(newJob.Pjl.Duplex) && analysis.DuplexMode != EbxDuplexMode.None)
                        {
                            newJob.Pjl.Duplex = analysis.DuplexMode + "";
                            logMsg += " Plex=" + newJob.Pjl.Duplex;

                            if (analysis.DuplexMode != EbxDuplexMode.Simplex && analysis.DuplexMode != EbxDuplexMode.None)
                            {
                                newJob.IsDuplex = true;
                            }
                        }

                        // The current Format is passed as the default, so an unparseable result
                        // keeps the existing format instead of setting Unknown.
                        if (analysis.Format != null) {
                            newJob.Format = EnumUtil.Parse<PaperFormat>(analysis.Format, newJob.Format);
                            logMsg += " Format=" + analysis.Format + "(" + newJob.Format + ")";
                        }

                        if (analysis.Copies != null) {
                            newJob.Pjl.Copies = analysis.Copies + "";
                            logMsg += " Copies=" + newJob.Pjl.Copies;
                        }

                        Log.Logger.General().Info(jobId, logMsg);
                    }
                    catch (Exception ex)
                    {
                        // Deep analysis errors are logged at Info level and swallowed, so the job
                        // is still reported with the values gathered before the failure.
                        Log.Logger.General().Info(jobId, "Error at PclXlDeepAnalysis " + ex);
                    }
                }
            }

            // A PDF job with no duplex text and IsDuplex false is reported as Simplex rather than
            // as an empty value.
            if (newJob.Pjl.PjlHeaderType == PjlHeaderType.PDF)
            {
                if (String.IsNullOrEmpty(newJob.Pjl.Duplex) && !newJob.IsDuplex)
                {
                    newJob.Pjl.Duplex = EbxDuplexMode.Simplex + "";
                }
            }

            // XPS jobs can go through a fast analysis, a conversion to PDF, or both. Each is
            // wrapped in its own catch, so a failure in one does not stop the other.
            if (newJob.Pjl.PjlHeaderType == PjlHeaderType.XPS)
            {
                if (Config.XpsFastAnalysis)
                {
                    try
                    {
                        PJAnalysis analysisXps = (new quaravan.PrinterManager.Monitor.AnalyseXps(spoolFile, newJob)).Analyse();

                        string logMsg = "PageLevelDetectionPclXl result:";

                        if (analysisXps.TotalPages != null) {
                            newJob.Pages = analysisXps.TotalPages.Value;
                            logMsg += " TotalPages=" + newJob.Pages;
                        }

                        if (analysisXps.BwPages != null) {
                            newJob.PagesBw = analysisXps.BwPages.Value;
                            logMsg += " BwPages=" + newJob.PagesBw;
                        }

                        if (analysisXps.ColorPages != null) {
                            newJob.PagesColor = analysisXps.ColorPages.Value;
                            logMsg += " ColorPages=" + newJob.PagesColor;

                            if (newJob.PagesColor > 0)
                            {
                                newJob.IsColor = true;
                            }
                        }

                        // Here duplex text from the XPS analysis replaces any earlier value
                        // whenever it is not None. The IsHeaderForcedBw override of the PCL XL
                        // path does not apply here.
                        if (analysisXps.DuplexMode != EbxDuplexMode.None) {
                            newJob.Pjl.Duplex = analysisXps.DuplexMode + "";
                            logMsg += " Plex=" + newJob.Pjl.Duplex;

                            if (analysisXps.DuplexMode != EbxDuplexMode.Simplex && analysisXps.DuplexMode != EbxDuplexMode.None)
                            {
                                newJob.IsDuplex = true;
                            }
                        }

                        if (analysisXps.Format != null) {
                            newJob.Format = EnumUtil.Parse<PaperFormat>(analysisXps.Format, newJob.Format);
                            logMsg += " Format=" + analysisXps.Format + "(" + newJob.Format + ")";
                        }

                        if (analysisXps.Copies != null) {
                            newJob.Pjl.Copies = analysisXps.Copies + "";
                            logMsg += " Copies=" + newJob.Pjl.Copies;
                        }

                        // A user name found inside the XPS content replaces the PJL user name.
                        if (analysisXps.XpsUsername != null) {
                            newJob.Pjl.UserName = analysisXps.XpsUsername;
                            logMsg += " XpsUsername=" + newJob.Pjl.UserName;
                        }

                        Log.Logger.General().Info(jobId, logMsg);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.General().Info(jobId, "Error at XpsFastAnalysis " + ex);
                    }
                }

                // After conversion the job is reported as PDF, so later handling treats it as PDF,
                // not XPS. The page, colour and format counts come from the converted file.
                if (Config.XpsConvertToPdf)
                {
                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();
                    try
                    {
                        long pdfSize;
                        PJAnalysis analysis = Monitor.AnalyseXps.ConvertAndAnalyzeXps(spoolFile, newJob.IsIpp, jobId, out pdfSize);
                        // The language and header type are switched before the result fields are
                        // read, so the switch stands even when reading them fails partway.
                        newJob.Pjl.Language = PrintJobLanguage.PDF;
                        newJob.Pjl.PjlHeaderType = PjlHeaderType.PDF;
                        if (newJob.IsIpp)
                        {
                            newJob.Size = pdfSize; //IPP doesn't provide value, so set to now converted size
                        }
                        // A converted job with no copy count is reported as "1" copy.
                        if (String.IsNullOrEmpty(newJob.Pjl.Copies))
                        {
                            newJob.Pjl.Copies = "1";
                        }

                        string logMsg = "AnalyzePdfAfterXpsConvert result:";

                        if (analysis.TotalPages != null) {
                            newJob.Pages = analysis.TotalPages.Value;
                            logMsg += " TotalPages=" + newJob.Pages;
                        }

                        if (analysis.BwPages != null) {
                            newJob.PagesBw = analysis.BwPages.Value;
                            logMsg += " BwPages=" + newJob.PagesBw;
                        }

                        if (analysis.ColorPages != null) {
                            newJob.PagesColor = analysis.ColorPages.Value;
                            logMsg += " ColorPages=" + newJob.PagesColor;

                            if (newJob.PagesColor > 0)
                            {
                                newJob.IsColor = true;
                            }
                        }

                        //Detect duplex is not supported within this analysis route, because the pdf generation
                        //is required at first for this information. Handler is using an other route.

                        if (analysis.Format != null) {
                            newJob.Format = EnumUtil.Parse<PaperFormat>(analysis.Format, newJob.Format);
                            logMsg += " Format=" + analysis.Format + "(" + newJob.Format + ")";
                        }

                        Log.Logger.General().Info(jobId, logMsg);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.General().Info(jobId, "Error at ConvertAndAnalyzeXps " + ex);
                    }
                    sw.Stop();
                    // Unlike the WMI timing, which warns only above 1000 ms, this warning is
                    // written on every conversion attempt, successful or not.
                    Log.Logger.General().Warning(jobId, "Convertion and analysis of XPS took " + sw.ElapsedMilliseconds + " ms");
                }
            }

            // This is the last chance to fill a zero page count: the header's PostscriptPages is
            // used only when it is positive and no earlier source gave a page count.
            if (newJob.Pages == 0 && iPjlHeader.PostscriptPages > 0)
            {
                Log.Logger.General().Info(jobId, "Using PostscriptPages (" + iPjlHeader.PostscriptPages + ").");
                newJob.Pages = iPjlHeader.PostscriptPages;
                if (Config.DebugPrintJobAnalysis)
                {
                    Log.Logger.General().Info(jobId, "DebugPrintJobAnalysis Using PostscriptPages(" + iPjlHeader.PostscriptPages + ").");
                }
            }

            Log.Logger.General().Info(newJob.JobIdForLog, newJob.ToLogString());

            NewJobEventRequest req = new NewJobEventRequest();
            req.JobInfo = newJob;
            // Unlike the status methods below, the job event is sent once with no retry. A bridge
            // error becomes an exception from ThrowIfException for the caller to handle, and the
            // response is returned only on success.
            NewJobEventResponse res = (new DataManagerBridge(ip, port, oid)).NewJobEvent(req);
            ThrowIfException(res);
            return res;
        }

        /// <summary>
        /// Reports the end of a job and blocks until the service is reached. A SocketException code
        /// is thrown on purpose so that the catch retries. Other error codes are only logged, and
        /// the loop exits. There is no retry limit, so the caller's thread waits for as long as the
        /// service stays unreachable.
        /// </summary>
        public void NewJobDone(string jobId, string jobIdentifier)
        {
            int errorCount = 0;
            // The start time in ticks is written into every log line of this call, so all retry
            // attempts of one request can be matched in the log.
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "NewJobDone (jobIdentifier=" + jobIdentifier + ") @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send NewJobDone again (jobIdentifier=" + jobIdentifier + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    NewJobDoneRequest req = new NewJobDoneRequest();
                    req.JobID = jobId;
                    NewJobDoneResponse res = (new DataManagerBridge(ip, port, oid)).NewJobDone(req);

                    // Only a transport failure leads to a retry. A service-side error would likely
                    // repeat, so it is logged once and the loop breaks.
                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "NewJobDone (jobIdentifier=" + jobIdentifier + ") Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while NewJobDone (jobIdentifier=" + jobIdentifier + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    // Random.Next(2500) returns 0 to 2499, so the wait is 2500 to 4999 ms. The
                    // jitter keeps callers that failed at the same time from retrying at the same
                    // moment.
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Sends the device address, job id, numeric device job id and money mode flag. It uses the
        /// same retry scheme as NewJobDone: it loops without limit on socket errors, logs other
        /// error codes once, and blocks the caller until the service is reached.
        /// </summary>
        public void SetHpJobId(string deviceIp, string jobId, int hpJobId, bool moneyMode)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "SetHpJobId (hpJobId=" + hpJobId + ") deviceIp=" + deviceIp + " @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send SetHpJobId again (hpJobId=" + hpJobId + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    SetHpJobIdRequest req = new SetHpJobIdRequest();
                    req.DeviceIp = deviceIp;
                    req.JobId = jobId;
                    req.HpJobID = hpJobId;
                    req.MoneyMode = moneyMode;
                    SetHpJobIdResponse res = (new DataManagerBridge(ip, port, oid)).SetHpJobId(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "SetHpJobId (hpJobId=" + hpJobId + ") Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while SetHpJobId (hpJobId=" + hpJobId + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Same as SetHpJobId except that the request carries a GUID string instead of a numeric
        /// id. Retry, logging and exit rules are identical.
        /// </summary>
        public void SetHpGuid(string deviceIp, string jobId, string hpGuid, bool moneyMode)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "SetHpGuid (hpGuid=" + hpGuid + ") deviceIp =" + deviceIp + " @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send SetHpGuid again (hpGuid=" + hpGuid + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    SetHpGuidRequest req = new SetHpGuidRequest();
                    req.DeviceIp = deviceIp;
                    req.JobId = jobId;
                    req.HpGuid = hpGuid;
                    req.MoneyMode = moneyMode;
                    SetHpGuidResponse res = (new DataManagerBridge(ip, port, oid)).SetHpGuid(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "SetHpGuid (hpGuid=" + hpGuid + ") Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while SetHpGuid (hpGuid=" + hpGuid + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Sends the job id and the printEbxDirect flag. It blocks on the same unlimited retry
        /// loop, and a service error code ends it after one log line.
        /// </summary>
        public void RemoveHiddenAndPrintEbxDirect(string jobId, bool printEbxDirect)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "RemoveHiddenAndPrintEbxDirect (printEbxDirect=" + printEbxDirect + ") @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send RemoveHiddenAndPrintEbxDirect again (printEbxDirect=" + printEbxDirect + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    RemoveHiddenAndPrintEbxDirectRequest req = new RemoveHiddenAndPrintEbxDirectRequest();
                    req.JobID = jobId;
                    req.PrintEbxDirect = printEbxDirect;
                    RemoveHiddenAndPrintEbxDirectResponse res = (new DataManagerBridge(ip, port, oid)).RemoveHiddenAndPrintEbxDirect(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "RemoveHiddenAndPrintEbxDirect (printEbxDirect=" + printEbxDirect + ") Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while RemoveHiddenAndPrintEbxDirect (printEbxDirect=" + printEbxDirect + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Besides reporting readiness, this may remove the local spool copy when the response asks
        /// for it. The request carries only the job id; virtualFile is used only for the delete.
        /// </summary>
        public void ReadyToPrintEbxDirect(string jobId, string virtualFile)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "ReadyToPrintEbxDirect @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send ReadyToPrintEbxDirect again. ErrorCount=" + errorCount + " @" + startTime);
                    }

                    ReadyToPrintEbxDirectRequest req = new ReadyToPrintEbxDirectRequest();
                    req.JobID = jobId;

                    ReadyToPrintEbxDirectResponse res = (new DataManagerBridge(ip, port, oid)).ReadyToPrintEbxDirect(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "ReadyToPrintEbxDirect Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }

                    // The delete runs inside the try, so an exception from File.Delete is caught
                    // like a socket error and the whole request is sent again after the wait. The
                    // Delete flag is read even when a non-socket error code was logged just above.
                    if (res.Delete)
                    {
                        System.IO.File.Delete(virtualFile);
                        Log.Logger.General().Info(null, "File.Deleted->" + virtualFile);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while ReadyToPrintEbxDirect Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Same flow as ReadyToPrintEbxDirect, with an instant-print request: unlimited retry on
        /// socket errors, a single log line for other codes, and a file delete when the response
        /// asks for it.
        /// </summary>
        public void ReadyToPrintInstant(string jobId, string virtualFile)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "ReadyToPrintInstant @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send ReadyToPrintInstant again. ErrorCount=" + errorCount + " @" + startTime);
                    }

                    ReadyToPrintInstantRequest req = new ReadyToPrintInstantRequest();
                    req.JobID = jobId;

                    ReadyToPrintInstantResponse res = (new DataManagerBridge(ip, port, oid)).ReadyToPrintInstant(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "ReadyToPrintInstant Error@DataManager--> " + res.ErrorCode + "(" + res.ErrorDescription + ") @" + startTime);
                    }

                    if (res.Delete)
                    {
                        System.IO.File.Delete(virtualFile);
                        Log.Logger.General().Info(null, "File.Deleted->" + virtualFile);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while ReadyToPrintInstant Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Sends an empty heartbeat once, with no retry. Any non-None error code becomes an
        /// exception. On success the ProVersion from the response is stored, and the IPP server is
        /// restarted when that value changed.
        /// </summary>
        public void SendHeartbeat()
        {
            SendHeartbeatRequest req = new SendHeartbeatRequest();
            SendHeartbeatResponse res = (new DataManagerBridge(ip, port, oid)).SendHeartbeat(req);
            if (res.ErrorCode != BridgeErrorCode.None)
            {
                throw new Exception("Error@DataManager--> " + res.ErrorDescription);
            }

            bool proVersionChanged = false;
            // The old value is compared before it is overwritten, so a restart happens only on a
            // real change, not on every heartbeat.
            if(quaravan.PrinterManager.Misc.Config.ProVersion != res.ProVersion)
            {
                proVersionChanged = true;
            }
            quaravan.PrinterManager.Misc.Config.ProVersion = res.ProVersion;

            // On a change the IPP server is always stopped. It is started again only when
            // IppServerStart is set and the job is pro or the application's product name equals
            // the literal in the code; otherwise it stays stopped.
            if (proVersionChanged)
            {
                quaravan.PrinterManager.Monitor.IppServerStarter.Stop();
                if (quaravan.PrinterManager.Misc.Config.IppServerStart)
                {
                    if (quaravan.PrinterManager.Misc.Config.ProVersion || ApplicationInfo.Product.Name == "MOPS")
                    {
                        quaravan.PrinterManager.Monitor.IppServerStarter.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Reports a job status and the last error text. It uses the same unlimited retry on socket
        /// errors; other error codes are logged with the code only, without the description, and
        /// end the call.
        /// </summary>
        public void SetJobStatus(string jobId, PrintJobStatus status, string lastError)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobId, "SetJobStatus (status=" + status + " lastError=" + lastError + ") @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobId, "Trying to send SetJobStatus again (status=" + status + " lastError=" + lastError + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    SetJobStatusRequest req = new SetJobStatusRequest();
                    req.JobId = jobId;
                    req.Status = status;
                    req.LastError = lastError;
                    SetJobStatusResponse res = (new DataManagerBridge(ip, port, oid)).SetJobStatus(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    if (res.ErrorCode != BridgeErrorCode.None)
                    {
                        Log.Logger.General().Error(jobId, "SetJobStatus (status=" + status + " lastError=" + lastError + ") Error@DataManager-->" + res.ErrorCode + " @" + startTime);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobId, "Error while SetJobStatus (status=" + status + " lastError=" + lastError + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Runs the event report on a new thread so that the caller never waits for the retry loop.
        /// Exceptions that escape MonitorEventLog are logged with no job id. The thread takes its
        /// name from SmallBusiness.GetNameForThread.
        /// </summary>
        public void MonitorEventLogThread(EventType eventType, string jobID, string description)
        {
            new System.Threading.Thread(delegate()
            {
                try
                {
                    MonitorEventLog(eventType, jobID, description);
                }
                catch(Exception ex)
                {
                    Logger.General().Error(null, ex);
                }
            })
            {
                Name = SmallBusiness.GetNameForThread()
            }.Start();
        }

        /// <summary>
        /// Sent a event without jobID. (using empty string as jobID);
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="description"></param>
        public void MonitorEventLogThread(EventType eventType, string description)
        {
            new System.Threading.Thread(delegate () {
                try
                {
                    MonitorEventLog(eventType, "", description);
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                }
            })
            {
                Name = SmallBusiness.GetNameForThread()
            }.Start();
        }

        /// <summary>
        /// Retries only on a SocketException code. Any other error code from the service is neither
        /// logged nor retried, and the loop simply exits. Callers reach it through the two thread
        /// wrappers above.
        /// </summary>
        private void MonitorEventLog(EventType eventType, string jobID, string description)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(jobID, "MonitorEventLog (eventType=" + eventType + ", description=" + description + ") @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(jobID, "Trying to send MonitorEventLog again (eventType=" + eventType + ", description=" + description + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    MonitorEventLogRequest req = new MonitorEventLogRequest();
                    req.Type = eventType;
                    req.JobID = jobID;
                    req.Description = description;
                    MonitorEventLogResponse res = (new DataManagerBridge(ip, port, oid)).MonitorEventLog(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(jobID,"Error while MonitorEventLog (eventType=" + eventType + ", description=" + description + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Starts PrintError on its own named thread so that the caller does not block on retries.
        /// Anything that escapes is logged without a job id.
        /// </summary>
        public void PrintErrorThread(quaravan.ToolBox.Misc.ReleaseJobInfo releaseJob, string reason)
        {
            new System.Threading.Thread(delegate()
            {
                try
                {
                    PrintError(releaseJob, reason);
                }
                catch(Exception ex)
                {
                    Logger.General().Error(null, ex);
                }
            })
            {
                Name = SmallBusiness.GetNameForThread()
            }.Start();
        }

        /// <summary>
        /// Reports a failed release of a job with a reason text. The retry rules are those of
        /// MonitorEventLog: only a SocketException code retries, and other error codes are ignored.
        /// </summary>
        private void PrintError(quaravan.ToolBox.Misc.ReleaseJobInfo releaseJob, string reason)
        {
            int errorCount = 0;
            long startTime = DateTime.Now.Ticks;

            while (true)
            {
                try
                {
                    Log.Logger.General().Info(releaseJob.JobID, "PrintError (reason=" + reason + ") @" + startTime);

                    if (errorCount > 0)
                    {
                        Log.Logger.General().Info(releaseJob.JobID, "Trying to send PrintError again (reason=" + reason + "). ErrorCount=" + errorCount + " @" + startTime);
                    }

                    PrintErrorRequest req = new PrintErrorRequest();
                    req.JobID = releaseJob.JobID;
                    req.Reason = reason;
                    PrintErrorResponse res = (new DataManagerBridge(ip, port, oid)).PrintError(req);

                    if (res.ErrorCode == BridgeErrorCode.SocketException)
                    {
                        throw new Exception(res.ErrorCode + "(" + res.ErrorDescription + ")");
                    }

                    // The spool file is removed only when the service asks for it and the release
                    // job is not marked Keep. Its path is the virtual spool directory joined with
                    // the job's file name by a backslash. A failing delete lands in the catch, and
                    // the request is sent again.
                    if (res.Delete && !releaseJob.Keep)
                    {
                        System.IO.File.Delete(quaravan.ToolBox.Misc.SpoolDir.GetVirtualSpoolDirectory() + @"\" + releaseJob.FileName);
                        Log.Logger.General().Info(null, "File.Deleted->" + quaravan.ToolBox.Misc.SpoolDir.GetVirtualSpoolDirectory() + @"\" + releaseJob.FileName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(releaseJob.JobID,"Error while PrintError (reason=" + reason + ") Exception=" + ex + " Will try again. @" + startTime);
                    errorCount++;
                    System.Threading.Thread.Sleep(2500 + new Random().Next(2500)); //Retry after 2.5 to 5 seconds
                    continue;
                }
                break;
            }
        }
    }
}
