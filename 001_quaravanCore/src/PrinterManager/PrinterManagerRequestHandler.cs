/*
 * Answers the requests that remote print monitors send over TCP. These cover registering and
 * refreshing a monitor, announcing a newly spooled job, and reporting completion, status, errors
 * and HP identifiers. A singleton outer class only starts and stops an inner handler, which
 * overrides one callback of PrinterManagerRequestHandlerBase per request type. Each callback looks
 * up monitor, queue, job, user and device records through the DataBase factories, changes them,
 * and returns a response whose flags (Delete, JobID, MoveTo…, DirectPrintOk, RemoveHidden) tell
 * the monitor what to do with the spooled job. OnNewJobEvent is the central path, and the later
 * callbacks act on the job ids it hands out. On small-business hosts several callbacks switch the
 * shared static SmallBusiness.StaticUid before touching the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.InstanPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Rules;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Core.Util.Snmp;

using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Config = quaravan.Core.App.Config;
using Crypter = quaravan.ToolBox.Misc.Crypter;

namespace quaravan.Core.PrinterManager
{
    /// <summary>
    /// Singleton facade that owns exactly one inner handler. Start has to run before any request
    /// can arrive, and Stop shuts the same connector down again.
    /// </summary>
    internal sealed class PrinterManagerRequestHandler
    {
        /// <summary>
        /// The constructor is private, so the only way to obtain the handler is GetInstance, and
        /// every caller shares the inner handler created together with that instance.
        /// </summary>
        private PrinterManagerRequestHandler()
        { }

        /// <summary>
        /// Stays null until the first GetInstance call creates the handler; every later call
        /// returns that same object.
        /// </summary>
        private static PrinterManagerRequestHandler instance = null;
        /// <summary>
        /// returns the only instance of the PrinterManagerRequestHandler
        /// </summary>
        public static PrinterManagerRequestHandler GetInstance()
        {
            if (instance == null)
            {
                instance = new PrinterManagerRequestHandler();
            }

            return instance;
        }

        /// <summary>
        /// Created together with the outer instance. Start and Stop therefore always act on the
        /// same connector object, and its listening state lives here for as long as the singleton
        /// does.
        /// </summary>
        private InnerPrinterManagerRequestHandler handler = new InnerPrinterManagerRequestHandler();

        /// <summary>
        /// starts the physically TCP-connector, which listens to upcoming connections
        /// </summary>
        public void Start()
        {
            // The port is read from configuration only at this moment, so a later change to
            // DataManagerPort takes effect only on the next call to Start.
            handler.Start(App.Config.DataManagerPort);
        }

        /// <summary>
        /// stops the physically TCP-connector
        /// </summary>
        public void Stop()
        {
            // Delegates to the same inner handler that Start opened; a Start after Stop reuses
            // that object and reads the configured port again.
            handler.Stop();
        }

    #region inner handler

        /// <summary>
        /// Implements every request callback. Almost all of them catch their own exceptions and
        /// turn them into a response with BridgeErrorCode.Exception and the exception message, so
        /// the monitor always gets an answer. OnMonitorEventLog and OnPrintError have no catch of
        /// their own.
        /// </summary>
        private sealed class InnerPrinterManagerRequestHandler : PrinterManagerRequestHandlerBase
        {
            #region consts

            /// <summary>
            /// Has two roles. A monitor stored with this loopback address is never readdressed by
            /// TryUpdateMonitorIpAddress. In the essential version, monitors created for local
            /// senders also get this address instead of the sender's real one.
            /// </summary>
            private static readonly string LocalhostIpAddress = "127.0.0.1";

            #endregion // consts //

            #region private methods

            private void TryUpdateMonitorIpAddress(IMonitor monitor, string ipAddress)
            {
                if (Installation.ProVersion &&
                        string.IsNullOrEmpty(ipAddress) == false &&
                        monitor.IpAddress != LocalhostIpAddress &&
                        monitor.IpAddress != ipAddress)
                {
                    // The lookup runs with the new address before this monitor is changed. It
                    // therefore finds only the other monitors currently registered under that
                    // address, not the one being updated.
                    foreach (IMonitor matchingMonitor in DataBase.MonitorFactory.GetAllByIpAddress(ipAddress))
                    {
                        matchingMonitor.IpAddress = "0.0.0.0";
                        EventLogger.Warning("event.net.datamanager.invalidate_monitor_ip",
                            new List<string>() { monitor.HostName, ipAddress, matchingMonitor.HostName });
                    }

                    // Assigned only after the other monitors have been cleared, so two monitors
                    // never hold the same address at the end of this method.
                    monitor.IpAddress = ipAddress;
                }
            }

            /// <summary>
            /// Resolves ip, which may be a literal address or a host name, and reports whether any
            /// resulting address is loopback or belongs to this machine. Any DNS or parsing
            /// exception makes it return false, so a sender that cannot be resolved is treated as
            /// remote.
            /// </summary>
            private bool IsLocalIpAddress(string ip)
            {
                try
                {
                    // This machine's own addresses come from resolving its host name; the sender's
                    // resolved addresses are compared against this array.
                    IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                    int c =
                    (
                        from hostIP in Dns.GetHostAddresses(ip)
                        where IPAddress.IsLoopback(hostIP) || localIPs.Contains(hostIP)
                        select hostIP
                    ).Count<IPAddress>();

                    return c > 0;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// checks monitor and than queue
            /// </summary>
            /// <param name="monitorOid"></param>
            /// <param name="queueName">queue name which is possibly part of monitor</param>
            /// <returns>null if no matching queue found or complete queue object with sub-classes</returns>
            private IQueue GetQueueByMonitorOidAndQueueName(OID monitorOid, string queueName)
            {
                // The monitor is resolved first because queues are looked up under the monitor's
                // oid. An unknown monitor oid is logged here and yields null without any queue
                // query.
                IMonitor monitor = DataBase.MonitorFactory.FindByOID(monitorOid);
                if (monitor == null)
                {
                    Logger.General().Error(null, "Can't find monitor for oid '{0}'", monitorOid);
                    return null;
                }

                return DataBase.QueueFactory.FindByName(monitor.Oid, queueName, false);
            }

            #endregion // private methods //

            #region overrides


            /// <summary>
            /// Called with a monitor oid as a string. Updates the stored address through
            /// TryUpdateMonitorIpAddress and, when a non-empty host name differs from the stored
            /// one, renames the monitor and updates the Hrn field of its queues. An unknown oid is
            /// only logged. On small-business hosts the whole update runs under a fixed system uid
            /// and the previous uid is restored afterwards.
            /// </summary>
            public override void TryUpdateMonitorIpAddressAndHostname(string monitorOid, string ipAddress, string hostName)
            {
                string oldUid = null;
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    // The previous value of the shared static uid is saved before it is
                    // overwritten, so the caller's small-business context can be put back at the
                    // end.
                    oldUid = SmallBusiness.StaticUid;
                    SmallBusiness.StaticUid = "bririTo.system";
                }

                IMonitor monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(monitorOid));

                if (monitor != null)
                {
                    TryUpdateMonitorIpAddress(monitor, ipAddress);

                    // An empty or null host name is ignored, so a monitor never loses its stored
                    // name because of a request that omits it.
                    if (!string.IsNullOrEmpty(hostName))
                    {
                        if (monitor.HostName != hostName)
                        {
                            monitor.HostName = hostName;
                            // The queue records are updated with the monitor's new host name right
                            // after the monitor itself. Both therefore carry the same name once
                            // this method returns.
                            DataBase.QueueFactory.UpdateHrnFieldForMonitor(monitor, hostName);
                        }
                    }
                }
                else
                {
                    Logger.General().Error(ipAddress, "Could not find monitor for oid: {0}", monitorOid.ToString());
                }

                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    // Restores the uid saved at the start. On hosts that are not small-business
                    // hosts the uid was never touched and is left as it is.
                    SmallBusiness.StaticUid = oldUid;
                }
            }

            /// <summary>
            /// it is possible that the monitor was already configured by the user.
            /// In this case this configuration is the same as the base configuration to connect to the server which runs the PrinterManager
            /// </summary>
            public override GetMonitoringPrinterListResponse OnGetMonitoringPrinterList(GetMonitoringPrinterListRequest request, string ipAddress)
            {
                // Finds the calling monitor or, when it is unknown and AddMonitorOnRequest is on,
                // creates it. The response carries the monitor oid, plus either the requested
                // queues (outside cloud mode) or the cloud settings (in cloud mode). Every
                // failure, including an unexpected exception, becomes a response with
                // BridgeErrorCode.Exception and a description.
                try
                {
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // On small-business hosts the lookup and a possible creation run under the
                        // fixed system uid.
                        SmallBusiness.StaticUid = "bririTo.system";
                    }

                    IMonitor monitor = null;
                    // An empty MonitorOid leaves monitor null, so such a request is handled
                    // exactly like one carrying an unknown oid and may lead to creating a new
                    // monitor.
                    if (string.IsNullOrEmpty(request.MonitorOid) == false)
                    {
                        monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(request.MonitorOid));
                    }

                    if (monitor == null && App.Config.AddMonitorOnRequest)
                    {
                        // Creating a monitor needs all three of: the server name from the request,
                        // the sender's address, and a port above zero. If any one is missing, an
                        // error naming all three values is returned instead.
                        if (string.IsNullOrEmpty(request.Server) == false &&
                            string.IsNullOrEmpty(ipAddress) == false &&
                            request.Port > 0)
                        {
                            // In the pro version, or for one particular CSProduct, the monitor is
                            // stored with the sender's real address. TryUpdateMonitorIpAddress is
                            // then applied just as it is for an existing monitor.
                            if (Installation.ProVersion ||
                                App.Application.CSProduct == CSProduct.MOPS)
                            {
                                monitor = DataBase.MonitorFactory.Create(request.Server, ipAddress, request.Port, null);
                                TryUpdateMonitorIpAddress(monitor, ipAddress);

                                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                                {
                                    // On small-business hosts, each configured small-business uid
                                    // becomes the current uid in turn. The monitor and queue
                                    // PatchMoveToSmallBusiness operations run under it, and the
                                    // queue patch receives the monitor returned for that uid.
                                    foreach (string uid in CloudManager.StartupInfo.SmallBusinessDatas.Select(d => d.Uid))
                                    {
                                        SmallBusiness.StaticUid = uid;

                                        IMonitor newMonitor = DataBase.MonitorFactory.PatchMoveToSmallBusiness();
                                        DataBase.QueueFactory.PatchMoveToSmallBusiness(newMonitor.Oid);
                                    }

                                    // After the loop the shared uid is set back to the fixed
                                    // system uid, so the code below does not run under the last
                                    // tenant's uid.
                                    SmallBusiness.StaticUid = "bririTo.system";
                                }
                            }
                            else if (IsLocalIpAddress(ipAddress))
                            {
                                monitor = DataBase.MonitorFactory.Create(request.Server, LocalhostIpAddress, request.Port, null);
                            }
                            else
                            {
                                // An essential-version request from a remote address is refused;
                                // no monitor is created and the error is logged and returned.
                                string bridgeErrorDescription = string.Format(
                                    "Cannot create new monitor for essential version: Ip ('{0}') is not localhost", ipAddress);
                                Logger.System().Error(bridgeErrorDescription);
                                return new GetMonitoringPrinterListResponse()
                                {
                                    ErrorCode = BridgeErrorCode.Exception,
                                    ErrorDescription = bridgeErrorDescription
                                };
                            }
                        }
                        else
                        {
                            string bridgeErrorDescription = string.Format(
                                "Cannot create new monitor: Wrong parameters: ip: '{0}' / port: '{1}' / hostname: '{2}'",
                                    ipAddress, request.Port, request.Server);
                            Logger.System().Error(bridgeErrorDescription);
                            return new GetMonitoringPrinterListResponse()
                            {
                                ErrorCode = BridgeErrorCode.Exception,
                                ErrorDescription = bridgeErrorDescription
                            };
                        }
                    }

                    // At this point monitor is null only when the oid matched nothing and
                    // automatic creation is switched off, because every creation branch either
                    // sets monitor or returns.
                    if (monitor != null)
                    {
                        GetMonitoringPrinterListResponse response = new GetMonitoringPrinterListResponse();
                        response.MonitorOid = monitor.Oid.ToString();

                        // The IPP and IPPS ports from the request overwrite the stored ones on
                        // every call, so the monitor always keeps the ports from its latest
                        // request.
                        monitor.IppPort = request.IppPort;
                        monitor.IppsPort = request.IppsPort;
                        // for debuging:
                        List<string> log = new List<string>() { "monitor '" + monitor.IpAddress + "':" };
                        log.Add("   request for queue names: '" + string.Join("', '", request.Names) + "'");
                        if (App.Config.CloudMode == false)
                        {
                            // Only queues that both belong to this monitor (after the license
                            // check) and appear in request.Names are returned. Example: the
                            // request names A and B, the monitor has A and C, and only A is sent
                            // back. Requested names with no match are simply absent.
                            List<IQueue> queues = DataBase.QueueFactory.GetAllForMonitorAndCheckLicense(monitor.Oid);
                            response.Queues = queues.FindAll(queue => request.Names.Contains(queue.Name))
                                .Select(queue =>
                                {

                                    log.Add("   queue: '" + queue.Name + "' > '" + queue.Type + "'");
                                    // A queue without a direct part reports RawPrint as false.
                                    bool rawPrint = (queue.DirectOrNull != null) ? queue.DirectOrNull.RawPrint : false;
                                    return new GetMonitoringPrinterListResponse.Queue() { Name = queue.Name, Type = queue.Type, RawPrint = rawPrint };
                                })
                                .ToList();
                        }

                        Logger.System().Info(log);

                        // cloud
                        if (App.Config.CloudMode)
                        {
                            response.LocalCloudMode = App.Config.LocalCloudMode;
                            response.CloudManagerUrl = CloudManager.CloudManagerUrl;
                            response.Uid = CloudManager.StartupInfo.Uid;
                            response.UseSsl = CloudManager.StartupInfo.UseSsl;
                            response.BaseUrl = CloudManager.StartupInfo.BaseUrl;
                            response.IsSmallBusinessHost = CloudManager.StartupInfo.IsSmallBusinessHost;
                            // The small-business data and the host time zone are added only for
                            // small-business hosts; otherwise those response fields keep their
                            // defaults.
                            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                response.SmallBusinessDatas = CloudManager.StartupInfo.SmallBusinessDatas;
                                response.SmallBusinessHostTimeZone = CloudManager.StartupInfo.SmallBusinessHostTimeZone;
                            }
                        }

                        return response;
                    }
                    else
                    {
                        Logger.System().Error("Unknown monitor");
                        return new GetMonitoringPrinterListResponse()
                        {
                            ErrorCode = BridgeErrorCode.Exception,
                            ErrorDescription = "Unknown monitor"
                        };
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed oid parse, is logged and returned as
                    // BridgeErrorCode.Exception with the exception message as description.
                    Logger.General().Error(null, ex);
                    return new GetMonitoringPrinterListResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Decides what happens to a job the monitor has just spooled. The method first finds
            /// the queue and any database job named in the document-name suffix. It then settles on
            /// a user name, authenticates it (or sets up an unknown-user popup job), and branches
            /// by queue type. The response flags tell the monitor whether to delete, print raw,
            /// move, or wait. Any unexpected exception becomes a BridgeErrorCode.Exception
            /// response.
            /// </summary>
            public override NewJobEventResponse OnNewJobEvent(NewJobEventRequest request)
            {
                try
                {
                    PrintJobInfo pi = request.JobInfo;

                    // The queue is found by monitor oid and queue name. An unknown queue returns
                    // QueueNotFound without setting Delete, so the job is reported as an error
                    // rather than deleted.
                    IQueue queue = GetQueueByMonitorOidAndQueueName(DataBase.Oid.Parse(request.MonitorOid), pi.QueueName);
                    if (queue == null)
                    {
                        Logger.System().Error("Can't find Queue for Monitor: monitorOid {0} and queue name '{1}' for DocumentName: '{2}' SubmissionTime '{3}' SendingHost '{4}'", request.MonitorOid, pi.QueueName, pi.DocumentName, pi.SubmissionTime, pi.SendingHost);
                        return new NewJobEventResponse()
                        {
                            ErrorCode = BridgeErrorCode.QueueNotFound,
                            ErrorDescription = String.Format("Can't find Queue for oid {0} and queue name '{1}'", request.MonitorOid, pi.QueueName)
                        };
                    }

                    Logger.General().Info(pi.JobIdForLog, "New Job with ID=" + pi.JobIdForLog + " from queue=" + queue.Name + " (" + queue.Type.ToString() + ") Name=" + pi.DocumentName + " IPPS=" + pi.IsIpp);

                    // Four values gathered along the way: decryptedUsername is the user name
                    // eventually authenticated. ebxJob is an existing, non-hidden database job
                    // that the document name points to. hiddenJobFound and hiddenJobCreator record
                    // a hidden job taken over from the database.
                    string decryptedUsername = null;
                    IJob ebxJob = null;
                    bool hiddenJobFound = false;
                    CreatorType hiddenJobCreator = CreatorType.UNKNOWN;

                    // Document names of the form name + splitter + job id refer to an existing
                    // database job, and element [1] is the part after the first splitter. Example:
                    // "Report" + splitter + "J42" gives "J42". If the splitter appears twice, only
                    // the text between the first two occurrences is used.
                    if (pi.DocumentName.Contains(Common.SplitterBetweenNameAndJobId))
                    {
                        string splittedJobId = pi.DocumentName.Split(new string[] { Common.SplitterBetweenNameAndJobId }, StringSplitOptions.None)[1];

                        IJob job = DataBase.JobFactory.FindByJobId(splittedJobId);
                        // When the event carries no page count and the job exists, all print
                        // attributes of the event are replaced by those stored with the database
                        // job, so the record built later matches that job.
                        if (((pi.Pages == null) || (pi.Pages == 0)) && (job != null))
                        {
                            //	Pages are 0, therefore this method was called by macro job recombine
                            // Thus, submit attributes of job object.
                            pi.Pages = job.Pages;
                            pi.Format = job.Format;
                            pi.IsColor = job.Color;
                            pi.IsDuplex = job.Duplex;
                            pi.JobOwner = job.Owner;
                            pi.Size = job.Size;
                            pi.PaperLength = job.PaperLength;
                            pi.PaperWidth = job.PaperWidth;
                            pi.IsIpp = job.IsIpp;

                            // Copies equal job.Copies when that is at least 1, otherwise 1,
                            // multiplied by SetCopies when it is positive. Example: Copies 2 and
                            // SetCopies 3 give "6"; Copies 0 and SetCopies 0 give "1".
                            int copies = 1;
                            if (job.Copies >= 1)
                            {
                                copies = job.Copies;
                            }

                            if (job.PrintOrNull != null && job.PrintOrNull.SetCopies > 0)
                            {
                                copies *= job.PrintOrNull.SetCopies;
                            }

                            pi.Pjl.Copies = copies.ToString();
                            pi.Pjl.Language = job.PJL;
                            pi.Pjl.RenderMode = job.RenderMode;
                            // The event's own submission time is kept when the stored job has
                            // none.
                            pi.SubmissionTime = job.Submitted.HasValue ? job.Submitted.Value : pi.SubmissionTime;
                        }

                        // is it a direct job from the printer driver?
                        if (job != null && job.Hidden == true)
                        {
                            // A hidden database job supplies the user name, client host, owner,
                            // submission time and creator, and the suffix is stripped from the
                            // document name. The hidden record is then deleted, because a fresh
                            // job is created for this event further down.
                            hiddenJobFound = true;
                            hiddenJobCreator = job.Creator;
                            decryptedUsername = job.UserName;
                            pi.DocumentName = pi.DocumentName.Split(new string[] { Common.SplitterBetweenNameAndJobId }, StringSplitOptions.None)[0];
                            pi.SendingHost = job.Client;
                            pi.JobOwner = job.Owner;
                            pi.SubmissionTime = job.Submitted.Value;
                            pi.Creator = job.Creator;

                            Logger.General().Info(pi.JobIdForLog, "Hidden job for userName '" + decryptedUsername + "' found. Delete hidden job now from Database and create a new job.");
                            DataBase.JobFactory.Delete(job);
                        }
                    }

                    // Only when no hidden job was taken over, and only for the direct-type queues,
                    // the suffix is looked up again to link the event to an existing visible
                    // database job.
                    if (hiddenJobFound == false)
                    {
                        if ((queue.Type == QueueType.IppDirect) ||
                            (queue.Type == QueueType.EbxDirect) ||
                            (queue.Type == QueueType.Direct))
                        {// WIN-Queue
                            if (pi.DocumentName.Contains(Common.SplitterBetweenNameAndJobId))
                            {
                                string jobId = pi.DocumentName.Split(new string[] { Common.SplitterBetweenNameAndJobId }, StringSplitOptions.None)[1];
                                IJob job = DataBase.JobFactory.FindByJobId(jobId);
                                if (job != null)
                                {
                                    // A job flagged PopupDirect ends processing here. Its database
                                    // record is deleted and the monitor gets DirectPrintOk without
                                    // any authentication, accounting or job creation.
                                    if (job.PopupDirect == true)
                                    {
                                        Logger.General().Info(pi.JobIdForLog, "PopupDirect job printed. Delete job now from Database.");
                                        DataBase.JobFactory.Delete(job);
                                        return new NewJobEventResponse()
                                        {
                                            DirectPrintOk = true,
                                        };
                                    }

                                    // Any other matching job is kept as ebxJob. Its user name is
                                    // reused, and later it supplies the creator type, the
                                    // accounting data of direct queues and the rule counter of new
                                    // jobs.
                                    decryptedUsername = job.UserName;
                                    Logger.General().Info(pi.JobIdForLog, "NetCard/Mobile/Rule->Move printing. Found jobId '{0}' for user {1}", job.JobId, decryptedUsername);
                                    ebxJob = job;
                                }
                                else
                                {
                                    Logger.General().Info(pi.JobIdForLog, "No job in DB found for jobID=" + jobId);
                                }
                            }
                        }
                    }

                    // Runs only when no user name came from a database job, and works in this
                    // order. An IPP user token is decrypted first. If there is still no name, no
                    // owner and no PJL user, the job is deleted. With Radius, "@" plus the
                    // converted domain is appended. For some queue types a configuration flag
                    // prefers the PJL user. Finally the owner is used, then the PJL user.
                    if (decryptedUsername == null)
                    {
                        // first check for ipp (print units)
                        if (pi.IsIpp && !string.IsNullOrEmpty(pi.UserToken))
                        {
                            try
                            {
                                // A token that cannot be decrypted is not retried or replaced by
                                // another name. The event is logged and the monitor is told to
                                // delete the job.
                                decryptedUsername = new Crypter().DecryptUserNameForIppQueue(pi.UserToken);
                            }
                            catch (Exception ex3)
                            {
                                Logger.General().Error(pi.JobIdForLog, "Error while decrypting " + pi.UserToken + ". Job will be deleted. DocumentName='" + pi.DocumentName + "' SendingHost='" + pi.SendingHost + "' Error: " + ex3);
                                EventLogger.Error("event.new_print_job", "Error while decrypting " + pi.UserToken + ".Job will be deleted.DocumentName = '" + pi.DocumentName + "' SendingHost = '" + pi.SendingHost + "' Error: " + ex3.Message);
                                return new NewJobEventResponse() { Delete = true };
                            }

                            Logger.General().Info(pi.JobIdForLog, "Using userToken as username");

                            // Workaround to handle umlauts
                            IUser userByShortname = DataBase.UserFactory.FindByNameShort(decryptedUsername);
                            // If a user matches the decrypted value as a short name, that user's
                            // full stored name replaces it, so authentication below uses the
                            // stored form.
                            if (userByShortname != null)
                            {
                                decryptedUsername = userByShortname.Name;
                            }
                        }
                        // This tests for null only. Empty owner or PJL strings pass here and are
                        // dealt with by the fallback at the end of this block.
                        if ((decryptedUsername == null) && (pi.JobOwner == null) && (pi.Pjl.UserName == null))
                        {
                            Logger.General().Error(pi.JobIdForLog, "Owner and pjlUserName == null. Job will be deleted. DocumentName='" + pi.DocumentName + "' SendingHost='" + pi.SendingHost + "'");
                            EventLogger.Error("event.new_print_job", "Owner and pjlUserName == null. Job will be deleted. DocumentName='" + pi.DocumentName + "' SendingHost='" + pi.SendingHost + "'");
                            return new NewJobEventResponse() { Delete = true };
                        }
                        else if (App.Config.RadiusUsage)
                        {
                            try
                            {
                                // The PJL domain is converted once and appended to the decrypted
                                // name, or to the PJL user name when nothing was decrypted.
                                // Example: PJL user "jdoe" with a domain converted to "corp"
                                // becomes "jdoe@corp". A domain that cannot be converted deletes
                                // the job.
                                string radiusDomainName = Util.Radius.ConvertDomainNameToRadiusName(pi.Pjl.DomainName);
                                if (decryptedUsername != null)
                                {
                                    decryptedUsername = decryptedUsername + "@" + radiusDomainName;
                                }
                                else
                                {
                                    decryptedUsername = pi.Pjl.UserName + "@" + radiusDomainName;
                                }

                                Logger.General().Info(pi.JobIdForLog, "Radius. Using pjlUserName@domainName as username (" + decryptedUsername + ")");
                            }
                            catch (Util.Radius.RadiusDomainConvertException ex2)
                            {
                                string bridgeErrorDescription2 = string.Format("Radius. DomainName == '{0}'. Job will be deleted. Owner='{1}' PjlUsername='{2}' DocumentName='{3}'", ex2.WrongDomainName, pi.Pjl.UserName, pi.JobOwner, pi.DocumentName);
                                Logger.General().Error(pi.JobIdForLog, bridgeErrorDescription2);
                                EventLogger.Error("event.new_print_job", bridgeErrorDescription2);
                                return new NewJobEventResponse() { Delete = true };
                            }
                        }
                        else if (decryptedUsername == null)
                        {
                            // Applies only to EbxDirect, Virtual and IppVirtual queues when
                            // EbxUseUserNameFromPjlHeaderFirst is set. Here a non-empty PJL user
                            // wins over the owner; otherwise the owner is taken even if it is
                            // empty.
                            if (((queue.Type == QueueType.EbxDirect) ||
                                 (queue.Type == QueueType.Virtual) ||
                                 (queue.Type == QueueType.IppVirtual)) &&
                                 App.Config.EbxUseUserNameFromPjlHeaderFirst)
                            {
                                if (!string.IsNullOrEmpty(pi.Pjl.UserName))
                                {
                                    decryptedUsername = pi.Pjl.UserName;
                                    Logger.General().Info(pi.JobIdForLog, "Using pjlUserName as username (EbxUserUserNameFromPjlHeaderFirst)");
                                }
                                else
                                {
                                    decryptedUsername = pi.JobOwner;
                                    Logger.General().Info(pi.JobIdForLog, "Using owner as username");
                                }
                            }
                        }
                        // The general fallback prefers a non-empty owner and only then the PJL
                        // user, which is the reverse of the flag-controlled order above.
                        if (string.IsNullOrEmpty(decryptedUsername))
                        {
                            if (!string.IsNullOrEmpty(pi.JobOwner))
                            {
                                decryptedUsername = pi.JobOwner;
                                Logger.General().Info(pi.JobIdForLog, "Using owner as username");
                            }
                            else
                            {
                                decryptedUsername = pi.Pjl.UserName;
                                Logger.General().Info(pi.JobIdForLog, "Using pjlUserName as username");
                            }
                        }
                    }

                    IUser user = null;
                    IJob unknownUserJob = null;
                    try
                    {
                        // Authentication failures are split by type. An AuthException may lead to
                        // an unknown-user popup job; any other exception is only logged. In both
                        // cases a user that is still null makes the monitor delete the job.
                        user = new Authentication().AuthenticateByName(decryptedUsername, false);
                    }
                    catch (AuthException ex)
                    {
                        // Without the popup server, without PopupAssignUnknownJobs, or with an
                        // unknown-user popup type other than the three user-name variants, a
                        // failed authentication is only logged and the job is then deleted.
                        if (App.Config.StartPopupServer == false || App.Config.PopupAssignUnknownJobs == false ||
                            (App.Config.UnknownUserPopupType != PopupType.Username &&
                             App.Config.UnknownUserPopupType != PopupType.UsernamePassword &&
                             App.Config.UnknownUserPopupType != PopupType.UsernamePasswordProject))
                        {
                            Logger.General().Info(pi.JobIdForLog, "Can't authenticate username '{0}'. ex: {1}", decryptedUsername, ex);
                            EventLogger.Error("event.new_print_job", string.Format("Username '{0}'. Exception {1}", decryptedUsername, ex.Message));
                        }
                        else
                        {
                            // Unknown-user jobs are created only for new jobs, never for a hidden
                            // or existing database job. A temporary user owns the job first,
                            // because the placeholder user's name includes the job id, and that id
                            // exists only once the job has been created.
                            if (hiddenJobFound == false && ebxJob == null)
                            {
                                IUser tmpUnknownUser = DataBase.UserFactory.Create(CreatorType.POPUP_UNKNOWN_USER + "_" + Guid.NewGuid().ToString(), UserCreatorType.INTERNAL);
                                unknownUserJob = DataBase.JobFactory.Create(tmpUnknownUser, queue, pi, CreatorType.POPUP_UNKNOWN_USER, false);

                                // The placeholder user is named from the creator type, the sending
                                // host and the new job id. It is internal and inactive, has a
                                // random 16-character password and no accounting, and remembers
                                // the job id and popup type for the popup flow.
                                user = DataBase.UserFactory.Create(CreatorType.POPUP_UNKNOWN_USER + "_" + pi.SendingHost + "_" + unknownUserJob.JobId, UserCreatorType.INTERNAL);
                                user.PopupUnknownUserJobId = unknownUserJob.JobId;
                                user.PopupType = App.Config.UnknownUserPopupType;
                                user.Login.Type = LoginType.Internal;
                                user.Login.Password = Tools.GetUniqueKey(16);
                                user.AccountingType = UserAccType.None;
                                user.IsActivated = false;

                                unknownUserJob.ChangeUser(user);

                                unknownUserJob.PopupType = App.Config.UnknownUserPopupType;
                                Logger.General().Info(pi.JobIdForLog, CreatorType.POPUP_UNKNOWN_USER + " Created job for " + unknownUserJob.UserName);
                                // The temporary user is deleted only after the job has been moved
                                // to the placeholder, so the job is never left owned by a removed
                                // user.
                                DataBase.UserFactory.Delete(new List<OID> { tmpUnknownUser.Oid });
                            }
                            else
                            {
                                Logger.General().Info(pi.JobIdForLog, "Can't authenticate username '{0}'. ex: {1}", decryptedUsername, ex);
                                EventLogger.Error("event.new_print_job", string.Format("Username '{0}'. Exception {1}", decryptedUsername, ex.Message));
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        Logger.General().Info(pi.JobIdForLog, "Can't authenticate username '{0}'. ex: {1}", decryptedUsername, ex2);
                        EventLogger.Error("event.new_print_job", string.Format("Username '{0}'. Exception {1}", decryptedUsername, ex2.Message));
                    }

                    // Every path that fails to produce a user ends here and tells the monitor to
                    // delete the spooled job.
                    if (user == null)
                    {
                        return new NewJobEventResponse() { Delete = true };
                    }
                    Logger.General().Info(pi.JobIdForLog, "Username=" + user.Name);


                    NewJobEventResponse result = new NewJobEventResponse();
                    // The creator type comes from the hidden job, else from ebxJob, else UNKNOWN.
                    // Only UNKNOWN and WIN_SPOOLER jobs can get the mandatory popup in the
                    // branches below.
                    CreatorType creatorType;
                    if (hiddenJobFound)
                    {
                        creatorType = hiddenJobCreator;
                    }
                    else
                    {
                        if (ebxJob != null)
                        {
                            creatorType = ebxJob.Creator;
                        }
                        else
                        {
                            creatorType = CreatorType.UNKNOWN;
                        }
                    }


                    // Queue types not listed here leave the result as created, with no flag or job
                    // id set.
                    switch (queue.Type)
                    {
                        case QueueType.IppDirect:
                        case QueueType.Direct:

                            // In demo license mode direct printing is refused, except for one
                            // particular CSProduct. The response carries only the error code and
                            // no description.
                            if (Installation.LicenseMode == Installation.Mode.Demo &&
                                (App.Application.CSProduct != CSProduct.MOPS))
                            {
                                EventLogger.Error("event.license.demo_mode.printing");
                                Logger.General().Error(pi.JobIdForLog, "Demo Mode. Direct printing not allowed.");
                                return new NewJobEventResponse()
                                {
                                    ErrorCode = BridgeErrorCode.Exception,
                                };
                            }


                            //***********
                            // direct print
                            //***********
                            // check if job should be recorded by snmp accounting
                            bool snmpAccounting = false;
                            // A queue without a direct part counts as neither SNMP-accounted nor
                            // raw/IPP, so both flags stay false.
                            if (queue.DirectOrNull != null && queue.DirectOrNull.IsSnmpAccounted)
                            {
                                snmpAccounting = true;
                            }

                            //check if the job should be send by raw-print or if the job is direct-ipp
                            bool directRawPrintOrIppPrint = false;
                            if (queue.DirectOrNull != null)
                                if (queue.DirectOrNull.RawPrint || queue.DirectOrNull.IppPrint)
                                    directRawPrintOrIppPrint = true;

                            // bei Hidden job erstelle leeres exisitierendes PrintData object mit allen attributen
                            RecordData rt;
                            // The accounting record is built from the existing database job when
                            // there is one, and that job is then deleted. Otherwise the record is
                            // built from the event's own attributes.
                            if (ebxJob != null)
                            {
                                rt = new Accounting(user).CreateDirectPrintDataFromDBJob(ebxJob, queue);
                                // delete hidden job
                                new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { ebxJob }, EcoReason.Empty);
                            }
                            else
                            {
                                rt = new Accounting(user).CreateDirectPrintDataFromNewJobEvent(pi, queue);
                            }

                            // rules may move the job to another queue or assign it to another user
                            if (Installation.ProVersion && App.Config.RulesActivated && ebxJob == null && hiddenJobFound == false)
                            {
                                IJob ruleHiddenJob = DataBase.JobFactory.CreateHidden(user, queue, pi, creatorType);
                                PythonScript.InvokeFor(ruleHiddenJob);
                                IJob ruleJob = DataBase.JobFactory.FindByJobId(ruleHiddenJob.JobId);
                                if (ruleJob == null)
                                {
                                    result.Delete = true;
                                    return result;
                                }

                                IQueue ruleQueue = DataBase.QueueFactory.FindByOID(ruleJob.QueueId);
                                // The flags depend on the queue type of the rule's target. A
                                // direct target gets the queue name and the job id. A virtual
                                // target gets MoveToVirtualJobId and RemoveHidden. An EbxDirect
                                // target additionally gets PrintEbxDirect, which
                                // OnRemoveHiddenAndPrintEbxDirect acts on later.
                                if (ruleQueue != null && (ruleQueue.Oid.Equals(queue.Oid) == false))
                                {
                                    if ((ruleQueue.Type == QueueType.IppDirect) ||
                                        (ruleQueue.Type == QueueType.Direct))
                                    {
                                        result.MoveToDirectQueue = ruleQueue.Name;
                                        result.JobID = ruleJob.JobId;
                                    }
                                    else if ((ruleQueue.Type == QueueType.Virtual) ||
                                             (ruleQueue.Type == QueueType.IppVirtual))
                                    {
                                        result.MoveToVirtualJobId = ruleJob.JobId;
                                        result.RemoveHidden = true;
                                    }
                                    else if (ruleQueue.Type == QueueType.EbxDirect)
                                    {
                                        result.RemoveHidden = true;
                                        result.MoveToVirtualJobId = ruleJob.JobId;
                                        result.PrintEbxDirect = true;
                                    }
                                    return result;
                                }

                                user = DataBase.UserFactory.FindByOID(ruleJob.UserOid);
                                DataBase.JobFactory.Delete(ruleHiddenJob);
                            }

                            // These figures are read from the first print record and serve only
                            // the two log lines below. Copies below 1 are logged as 1, and color
                            // is read after the black-and-white override.
                            int pages_cost = rt.Prints[0].Pages;
                            int pagesBw_cost = rt.Prints[0].PagesBw;
                            int pagesColor_cost = rt.Prints[0].PagesColor;
                            int num_copies_cost = rt.Copies < 1 ? 1 : rt.Copies;
                            // A black-and-white printer forces the record's color flag off before
                            // accounting, whatever the job reported.
                            if (queue.DirectOrNull.BwPrinter)
                            {
                                rt.Prints[0].Color = false;
                            }
                            bool col_cost = rt.Prints[0].Color;
                            bool dup_cost = rt.Prints[0].Duplex;
                            PaperFormat format_cost = rt.Prints[0].Format;
                            Logger.General().Info(pi.JobIdForLog, "user " + user.Name + ", pages " + pages_cost + ", pagesBw " + pagesBw_cost + ", pagesColor " + pagesColor_cost + ", copies " + num_copies_cost + ", color " + col_cost + ", duplex " + dup_cost + ", format " + format_cost);
                            Logger.General().Info(pi.JobIdForLog, "user.AccountingType " + user.AccountingType);

                            // A user with a mandatory popup and a job created as UNKNOWN or
                            // WIN_SPOOLER gets a stored job flagged PopupDirect, with
                            // DirectPrintPopup and the job id in the response. A later event
                            // naming this job id is answered by the PopupDirect check near the
                            // start of this method.
                            if (user.PopupMandatory && ((creatorType == CreatorType.UNKNOWN) || (creatorType == CreatorType.WIN_SPOOLER)))
                            {
                                IJob job;
                                if (unknownUserJob != null)
                                {
                                    job = unknownUserJob;
                                }
                                else
                                {
                                    job = DataBase.JobFactory.Create(user, queue, pi, creatorType, false);
                                }
                                job.PopupDirect = true;
                                Logger.General().Info(pi.JobIdForLog, "New DirectPrintPopup Job (" + job.JobId + ") created");
                                result.JobID = job.JobId;
                                result.DirectPrintPopup = true;
                            }
                            else
                            {
                                IJob directJob;
                                if (unknownUserJob != null)
                                {
                                    directJob = unknownUserJob;
                                }
                                else
                                {
                                    directJob = DataBase.JobFactory.Create(user, queue, pi, creatorType, false);
                                }

                                string sendingHostForSnmp = (pi.SendingHost != null) ? pi.SendingHost.ToUpper() : string.Empty;
                                sendingHostForSnmp = sendingHostForSnmp.StartsWith(@"\\") ? sendingHostForSnmp : @"\\" + sendingHostForSnmp;

                                // The job checker decides the outcome: Ok prints here, Delete
                                // removes the job, and anything else redirects the job to the
                                // queue given in MoveToQueue.
                                JobCheckerResult jobCheckerResult = new JobChecker().CheckDirektJobAndHandleError(user, queue, directJob);
                                if (jobCheckerResult.Reason == JobErrorReason.Ok)
                                {
                                    // For raw or IPP queues the monitor prints the job itself.
                                    // With SNMP accounting the job waits in Receiving, and
                                    // OnNewJobDone later switches it to Received and starts
                                    // accounting. Without SNMP accounting the checker's price is
                                    // recorded at once.
                                    if (directRawPrintOrIppPrint)
                                    {
                                        directJob.DirectRawPrint = true;
                                        result.JobID = directJob.JobId;
                                        result.DirectRawOrIppPrint = true;
                                        rt.JobId = directJob.JobId;
                                        if (snmpAccounting)
                                        {
                                            directJob.SnmpAccountingStatus = SnmpAccountingStatus.Receiving;
                                        }
                                        else
                                        {
                                            rt.Cost = (jobCheckerResult.Price);
                                            new Accounting(user).RecordPrintDirect(rt, true);
                                        }
                                    }
                                    else if (snmpAccounting)
                                    {
                                        // SNMP
                                        directJob.SnmpAccountingStatus = SnmpAccountingStatus.Received;
                                        Logger.General().Info(pi.JobIdForLog, "New DirectPrint job for SNMP accounting created");
                                        result.JobID = directJob.JobId;
                                        result.SnmpAccounting = true;
                                        if (SnmpAccounting.IsSnmpAccountingRunning(queue.Oid) == false)
                                        {
                                            Thread startSnmpAccounting = new Thread(StartSnmpAccountingThread)
                                            {
                                                Name = SmallBusiness.GetNameForThread()
                                            };
                                            startSnmpAccounting.Start(queue);
                                        }
                                    }
                                    else
                                    {
                                        // Accounting
                                        rt.Cost = (jobCheckerResult.Price);
                                        new Accounting(user).RecordPrintDirect(rt, true);
                                        result.DirectPrintOk = true;
                                        DataBase.JobFactory.Delete(directJob);
                                    }
                                }
                                else if (jobCheckerResult.Delete)
                                {
                                    result.Delete = true;
                                }
                                else if ((jobCheckerResult.MoveToQueue.Type == QueueType.Virtual) ||
                                         (jobCheckerResult.MoveToQueue.Type == QueueType.IppVirtual))
                                {
                                    if (directRawPrintOrIppPrint)
                                    {
                                        result.JobID = directJob.JobId;
                                        result.DirectRawOrIppPrint = true;
                                        rt.JobId = directJob.JobId;
                                    }
                                    else
                                    {
                                        result.MoveToVirtualJobId = directJob.JobId;
                                    }
                                }
                                else if ((jobCheckerResult.MoveToQueue.Type == QueueType.IppDirect) ||
                                         (jobCheckerResult.MoveToQueue.Type == QueueType.Direct))
                                {
                                    if (directRawPrintOrIppPrint)
                                    {
                                        directJob.DirectRawPrint = true;
                                        result.DirectRawOrIppPrint = true;
                                    }
                                    result.JobID = directJob.JobId;
                                }
                                else
                                {
                                    result.JobID = directJob.JobId;
                                    result.RemoveHidden = true;
                                    result.MoveToVirtualJobId = directJob.JobId;
                                    result.PrintEbxDirect = true;
                                }
                            }
                            break;

                        case QueueType.EbxDirect:
                            //*************
                            // Hidden Jobs
                            //*************
                            if (ebxJob != null)
                            {
                                JobRemover jr = new JobRemover();
                                jr.DeleteJobsNoSourceLog(new List<IJob>() { ebxJob }, EcoReason.Empty); // hidden job alten löschen. Neuer wird erzeugt im folgenden Code-Abschnitt
                            }
                            IJob ebxDirectJob;
                            if (unknownUserJob != null)
                            {
                                ebxDirectJob = unknownUserJob;
                            }
                            else
                            {
                                ebxDirectJob = DataBase.JobFactory.Create(user, queue, pi, creatorType, false);
                            }
                            // The rule counter is carried over from the old job.
                            // OnReadyToPrintEbxDirect runs rules only while the counter is 0, so
                            // rules are not applied to the same job again.
                            if (ebxJob != null)
                            {
                                ebxDirectJob.RuleCounter = ebxJob.RuleCounter;
                            }
                            // popup
                            if (user.PopupMandatory && ((creatorType == CreatorType.UNKNOWN) || (creatorType == CreatorType.WIN_SPOOLER)))
                            {
                                ebxDirectJob.PopupDirect = true;
                                Logger.General().Info(pi.JobIdForLog, "New EbxDirect Job (" + ebxDirectJob.JobId + ") created (Popup)");
                                result.EbxDirectPopupJobID = ebxDirectJob.JobId;
                            }
                            else
                            {
                                Logger.General().Info(pi.JobIdForLog, "New EbxDirect Job (" + ebxDirectJob.JobId + ") created");
                                result.JobID = ebxDirectJob.JobId;
                            }
                            break;
                        case QueueType.Virtual:
                        case QueueType.IppVirtual:
                            IJob virtualJob;
                            if (unknownUserJob != null)
                            {
                                virtualJob = unknownUserJob;
                            }
                            else
                            {
                                virtualJob = DataBase.JobFactory.Create(user, queue, pi, creatorType, false);
                            }
                            // The counter is copied for the same reason as for EbxDirect:
                            // OnNewJobDone runs rules for virtual queues only when it is 0.
                            if (ebxJob != null)
                            {
                                virtualJob.RuleCounter = ebxJob.RuleCounter;
                            }
                            Logger.General().Info(pi.JobIdForLog, "New Virtual Job (" + virtualJob.JobId + ") created");
                            result.JobID = virtualJob.JobId;
                            // JobID is set first because CheckForInstantPrint returns false while
                            // the response has no job id.
                            result.InstantPrint = CheckForInstantPrint(virtualJob, user, queue, result);
                            break;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                    return new NewJobEventResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Returns true only if the response has a job id, the queue is among the instant-print
            /// queues, a relation exists for this user and queue, and the related queue exists. It
            /// then points that queue at the related device, moves the job to it, and creates a
            /// LogoutEvent workflow for the device and user. OnReadyToPrintInstant later reads that
            /// TargetDeviceID.
            /// </summary>
            private bool CheckForInstantPrint(IJob job, IUser user, IQueue queue, NewJobEventResponse response)
            {
                if (string.IsNullOrEmpty(response.JobID) == false)
                {
                    //check if queue is instant print
                    if (DataBase.QueueFactory.GetAllInstantPrintAllowed().Exists(instantPrintQueue => instantPrintQueue.Oid.Equals(queue.Oid)))
                    {
                        IQueueDeviceRelation instantPrintRelation = DataBase.InstantPrintFactory.GetQueueDeviceRelationsForUserAndQueue(user.Oid, queue.Oid, false);
                        if (instantPrintRelation != null)
                        {
                            string ipaddress = DataBase.DeviceFactory.FindByOID(instantPrintRelation.DeviceId).IpAddress;
                            IDevice device = DataBase.DeviceFactory.FindByOID(instantPrintRelation.DeviceId);
                            IQueue instantPrintQueue = DataBase.QueueFactory.FindByOID(instantPrintRelation.QueueId);
                            if (instantPrintQueue != null)
                            {
                                instantPrintQueue.TargetDeviceID = device.Oid;
                                job.ChangeQueue(instantPrintQueue);
                                DataBase.EbxWorkflowFactory.CreateWorkflow(device, user, 0, WorkflowType.LogoutEvent);
                                return true;
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Entry point of the SNMP accounting thread. The argument must be an IQueue.
            /// Exceptions are logged here because an unhandled exception on a background thread
            /// would end the process.
            /// </summary>
            private void StartSnmpAccountingThread(object o)
            {
                try
                {
                    new SnmpAccounting((IQueue)o).StartSnmpAccounting();
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
            }

            /// <summary>
            /// Called once the monitor has finished spooling. An unknown job id is still answered
            /// with Ok. A known job whose queue is missing causes an error response. Virtual jobs
            /// may get their rules run. Raw-printed jobs either start SNMP accounting or are
            /// released through PrinterManagerConnector.
            /// </summary>
            public override NewJobDoneResponse OnNewJobDone(NewJobDoneRequest request)
            {
                try
                {
                    string jobId = request.JobID;
                    IJob job = DataBase.JobFactory.FindByJobId(jobId);
                    IQueue queue = null;
                    if (job != null)
                    {
                        queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                        if (queue == null)
                        {
                            throw new Exception("queue not found");
                        }
                        Logger.General().Info(job.JobId, "NewJobDone");

                        if ((Installation.ProVersion) && (App.Config.RulesActivated))
                        {
                            if (job != null && queue != null)
                            {
                                if ((queue.Type == QueueType.Virtual) ||
                                    (queue.Type == QueueType.IppVirtual))
                                {
                                    // Rules run only while the job's rule counter is 0. The script
                                    // receives a newly loaded instance found by oid, not the
                                    // object held in this method.
                                    if (job.RuleCounter == 0)
                                    {
                                        PythonScript.InvokeFor(DataBase.JobFactory.FindByOID(job.Oid));
                                    }
                                }
                            }
                        }
                        if (job.DirectRawPrint)
                        {
                            // This completes the Receiving state set in OnNewJobEvent. The
                            // accounting thread starts only when the application's product name
                            // equals a fixed value and no accounting is running for the queue yet.
                            if (job.SnmpAccountingStatus == SnmpAccountingStatus.Receiving)
                            {
                                job.SnmpAccountingStatus = SnmpAccountingStatus.Received;
                                Logger.General().Info(job.JobId, "New DirectRawPrint job for SNMP accounting created");
                                if ((ApplicationInfo.Product.Name == "bririTo") && (SnmpAccounting.IsSnmpAccountingRunning(queue.Oid) == false))
                                {
                                    Thread startSnmpAccounting = new Thread(StartSnmpAccountingThread)
                                    {
                                        Name = SmallBusiness.GetNameForThread()
                                    };
                                    startSnmpAccounting.Start(queue);
                                }
                            }
                            else
                            {
                                // Raw or IPP jobs without SNMP accounting are released as soon as
                                // spooling is done.
                                PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(job);
                            }
                        }
                    }
                    return new NewJobDoneResponse()
                    {
                        Ok = true
                    };
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new NewJobDoneResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Stores the HP job id on both the job's print object and the matching HP job. The
            /// response says Ok even when the device, job, session or HP job is missing; those
            /// cases are only logged. Exceptions become an error response.
            /// </summary>
            public override SetHpJobIdResponse OnSetHpJobId(SetHpJobIdRequest request)
            {
                try
                {
                    SetHpJobIdResponse response = new SetHpJobIdResponse();
                    response.Ok = true;

                    IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(request.DeviceIp);
                    if (device == null)
                    {
                        Logger.General().Error(request.JobId, "Device == null");
                        return response;
                    }

                    IJob job = DataBase.JobFactory.FindByJobId(request.JobId);
                    if (job == null)
                    {
                        Logger.General().Error(device.UniqueIdentifier, "Job for " + request.JobId + " == null");
                        return response;
                    }

                    IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                    // Outside money mode a missing HP session is normal and returns quietly. In
                    // money mode the same absence is logged as an error before returning.
                    if (!request.MoneyMode && session == null)
                    {
                        return response;
                    }

                    if (session == null)
                    {
                        Logger.General().Error(device.UniqueIdentifier, "Session for " + request.JobId + " == null");
                        return response;
                    }

                    IHpJob hpJob = DataBase.HpJobFactory.GetHpJobByJob(session, job);
                    if (hpJob != null)
                    {
                        job.PrintOrNull.HpJobId = request.HpJobID;
                        hpJob.HpPrintJobId = request.HpJobID;
                        Logger.General().Info(device.UniqueIdentifier, "Set HpJobId " + hpJob.HpPrintJobId + " for " + job.JobId + " done.");
                    }
                    else
                    {
                        Logger.General().Error(device.UniqueIdentifier, "HpJob for " + request.JobId + " == null");
                    }

                    return response;
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new SetHpJobIdResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Works like OnSetHpJobId, but stores the HP GUID and moves the HP job to Transfer.
            /// The response says Ok even when any lookup fails.
            /// </summary>
            public override SetHpGuidResponse OnSetHpGuid(SetHpGuidRequest request)
            {
                try
                {
                    SetHpGuidResponse response = new SetHpGuidResponse();
                    response.Ok = true;

                    IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(request.DeviceIp);
                    if (device == null)
                    {
                        Logger.General().Error(request.JobId, "Device == null");
                        return response;
                    }

                    IJob job = DataBase.JobFactory.FindByJobId(request.JobId);
                    if (job == null)
                    {
                        Logger.General().Error(device.UniqueIdentifier, "Job for " + request.JobId + " == null");
                        return response;
                    }

                    IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                    if (!request.MoneyMode && session == null)
                    {
                        return response;
                    }

                    if (session == null)
                    {
                        Logger.General().Error(device.UniqueIdentifier, "Session for " + request.JobId + " == null");
                        return response;
                    }

                    IHpJob hpJob = DataBase.HpJobFactory.GetHpJobByJob(session, job);
                    if (hpJob != null)
                    {
                        hpJob.HpGuid = request.HpGuid;
                        hpJob.Status = HpJobStatus.Transfer; // wichtig für hold&print automatische freigabe
                        Logger.General().Info(device.UniqueIdentifier, "Set HpGuid " + hpJob.HpGuid + " for " + job.JobId + " done.");
                    }
                    else
                    {
                        Logger.General().Error(device.UniqueIdentifier, "HpJob for " + request.JobId + " == null");
                    }

                    return response;
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new SetHpGuidResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Follows up the RemoveHidden and PrintEbxDirect flags from OnNewJobEvent. The job is
            /// made visible. If printing is requested, the method checks the user, the queue type
            /// (EbxDirect) and the target device, then creates a print object and releases the job.
            /// An unknown job gives an empty success response; every check failure is thrown and
            /// returned as an error.
            /// </summary>
            public override RemoveHiddenAndPrintEbxDirectResponse OnRemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request)
            {
                try
                {
                    string jobId = request.JobID;
                    IJob job = DataBase.JobFactory.FindByJobId(jobId);
                    if (job != null)
                    {
                        job.Hidden = false;
                        Logger.General().Info(job.JobId, "RemoveHidden");

                        if (request.PrintEbxDirect)
                        {
                            IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                            if (user == null)
                            {
                                throw new Exception("user not found");
                            }

                            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                            if (queue == null)
                            {
                                throw new Exception("queue not found");
                            }

                            if (queue.Type != QueueType.EbxDirect)
                            {
                                throw new Exception("queue " + queue.Name + " has wrong type (" + queue.Type + ")");
                            }

                            IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                            if (device == null)
                            {
                                throw new Exception("queue " + queue.Name + " has no EBX device");
                            }

                            Logger.General().Info(job.JobId, "AndPrintEbxDirect");

                            // The login initialisation step is skipped for EbCloud devices and
                            // runs for every other device type before the job is released.
                            if (device.Type != DeviceType.EbCloud)
                            {
                                new LoginInitProcess().ProcessAtNewJob(device, user, user.Name);
                            }

                            // The print object must exist before Keep can be set on it, and both
                            // must be in place before ReleaseJobs receives the job.
                            job.CreatePrintObject(device, user);
                            job.PrintOrNull.Keep = false;
                            Printing printing = new Printing(device, user);
                            printing.ReleaseJobs(new List<IJob>() { job });
                        }
                    }

                    return new RemoveHiddenAndPrintEbxDirectResponse();
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new RemoveHiddenAndPrintEbxDirectResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Releases a stored EbxDirect job once the device is ready. Missing job, user, queue
            /// or device, or a queue that is not EbxDirect, is thrown and answered with
            /// BridgeErrorCode.Exception. Response.Delete reports the job checker's decision.
            /// </summary>
            public override ReadyToPrintEbxDirectResponse OnReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request)
            {
                try
                {
                    string jobId = request.JobID;
                    IJob job = DataBase.JobFactory.FindByJobId(jobId);
                    if (job == null) { throw new Exception("job not found"); }

                    IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                    if (user == null) { throw new Exception("user not found"); }

                    IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                    if (queue == null) { throw new Exception("queue not found"); }

                    if (queue.Type != QueueType.EbxDirect)
                    {
                        throw new Exception("queue " + queue.Name + " has wrong type (" + queue.Type + ")");
                    }

                    IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                    if (device == null)
                    {
                        throw new Exception("queue " + queue.Name + " has no EBX device");
                    }

                    ReadyToPrintEbxDirectResponse response = new ReadyToPrintEbxDirectResponse();
                    JobCheckerResult jobCheckerResult;

                    // Was passiert?
                    // 1) User sendet an Druckqueue (Hidden Job wird in DB angelegt)
                    // 2) Regeln werden angewendet und Job wird einem anderen User zugewiesen
                    // 3) Der Hiddenjob ist noch vorhanden (kommt von 1) und wird von diesem Job released.
                    //    Username und SubmitTime sind jedoch vom Hidden Job.
                    if ((Installation.ProVersion) && (App.Config.RulesActivated) && (job.RuleCounter == 0) && (queue.Type == QueueType.EbxDirect))
                    {
                        PythonScript.InvokeFor(job);
                        IJob job2 = DataBase.JobFactory.FindByJobId(jobId);
                        if (job2 == null)
                        {
                            response.Delete = false;
                            return response;
                        }
                        IQueue queue2 = DataBase.QueueFactory.FindByOID(job2.QueueId);
                        if (queue2 != null && (queue2.Oid.Equals(queue.Oid) == false))
                        {
                            response.Delete = false;
                            return response;
                        }
                        if (job2.PrintOrNull != null)
                        {
                            response.Delete = false;
                            return response;
                        }

                        IUser user2 = DataBase.UserFactory.FindByOID(job2.UserOid);
                        jobCheckerResult = new JobChecker().CheckEbxDirektJobAndHandleError(user2, device, job2, queue);
                        if (jobCheckerResult.Reason == JobErrorReason.Ok)
                        {
                            if (device.Type != DeviceType.EbCloud)
                            {
                                new LoginInitProcess().ProcessAtNewJob(device, user2, user2.Name);
                            }
                            job2.CreatePrintObject(device, user2);
                            job2.PrintOrNull.Keep = false;
                            Printing printing2 = new Printing(device, user2);
                            printing2.ReleaseJobs(new List<IJob>() { job2 });
                        }
                        response.Delete = jobCheckerResult.Delete;
                        return response;
                    }

                    // Without rules, or once they have run, the job's original owner is checked
                    // and, if allowed, the job is printed directly.
                    jobCheckerResult = new JobChecker().CheckEbxDirektJobAndHandleError(user, device, job, queue);
                    if (jobCheckerResult.Reason == JobErrorReason.Ok)
                    {
                        if (device.Type != DeviceType.EbCloud)
                        {
                            new LoginInitProcess().ProcessAtNewJob(device, user, user.Name);
                        }
                        job.CreatePrintObject(device, user);
                        job.PrintOrNull.Keep = false;
                        Printing printing = new Printing(device, user);
                        printing.ReleaseJobs(new List<IJob>() { job });
                    }
                    response.Delete = jobCheckerResult.Delete;
                    return response;
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new ReadyToPrintEbxDirectResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Prints a job that CheckForInstantPrint moved to an instant-print queue, on the
            /// queue's target device. If the lookups fail, an exception is thrown and returned as
            /// an error.
            /// </summary>
            public override ReadyToPrintInstantResponse OnReadyToPrintInstant(ReadyToPrintInstantRequest request)
            {
                try
                {
                    string jobId = request.JobID;
                    IJob job = DataBase.JobFactory.FindByJobId(jobId);
                    if (job == null) { throw new Exception("job not found"); }

                    IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                    if (user == null) { throw new Exception("user not found"); }

                    IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                    if (queue == null) { throw new Exception("queue not found"); }

                    IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                    if (device == null)
                    {
                        throw new Exception("queue " + queue.Name + " has no intant print device");
                    }

                    ReadyToPrintInstantResponse response = new ReadyToPrintInstantResponse();

                    // The job is read again. If it is gone or already has a print object, the
                    // answer is Delete=false and nothing is released, so a repeated ready event
                    // does not print the job twice.
                    IJob reloadedJob = DataBase.JobFactory.FindByJobId(jobId);
                    if (reloadedJob == null)
                    {
                        response.Delete = false;
                        return response;
                    }
                    if (reloadedJob.PrintOrNull != null)
                    {
                        response.Delete = false;
                        return response;
                    }

                    IUser jobUser = DataBase.UserFactory.FindByOID(reloadedJob.UserOid);
                    JobCheckerResult jobCheckerResult = new JobChecker().CheckInstantPrintJobAndHandleError(jobUser, device, reloadedJob, queue);
                    if (jobCheckerResult.Reason == JobErrorReason.Ok)
                    {
                        if (device.Type != DeviceType.EbCloud)
                        {
                            new LoginInitProcess().ProcessAtNewJob(device, jobUser, jobUser.Name);
                        }
                        reloadedJob.CreatePrintObject(device, jobUser);
                        reloadedJob.PrintOrNull.Keep = false;
                        // No popup
                        if (user.PopupType == PopupType.None ||
                            user.PopupType == PopupType.Done)
                        {
                            Printing printing = new Printing(device, jobUser);
                            printing.ReleaseJobs(new List<IJob>() { reloadedJob });
                        }
                        else
                        {
                            reloadedJob.PopupDirect = true;
                        }
                    }
                    response.Delete = jobCheckerResult.Delete;
                    return response;
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new ReadyToPrintInstantResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            /// <summary>
            /// Records the local time of the monitor's latest heartbeat. Any failure during lookup
            /// or update is logged together with request.Server, which is read in its own guarded
            /// block. The response always reports whether this is the pro version.
            /// </summary>
            public override SendHeartbeatResponse OnHeartbeat(SendHeartbeatRequest request)
            {
                try
                {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(request.MonitorOid));
                    monitor.LastHeartBeat = DateTime.Now;
                }
                catch (Exception ex)
                {
                    string server = string.Empty;
                    try
                    { server = request.Server; }
                    catch (Exception) { /* ignore */ }
                    Logger.System().Error("Heartbeat from server=" + server + ". Exception= " + ex);
                }
                return new SendHeartbeatResponse()
                {
                    ProVersion = Installation.ProVersion
                };
            }

            /// <summary>
            /// Copies the reported status and last error to the job's print object and stamps
            /// LastOk with the current time, whatever the status. A missing job or print object is
            /// only logged. The response says Ok unless an exception occurs.
            /// </summary>
            public override SetJobStatusResponse OnSetJobStatus(SetJobStatusRequest request)
            {
                try
                {
                    IJob job = DataBase.JobFactory.FindByJobId(request.JobId);
                    if (job != null)
                    {
                        if (job.PrintOrNull != null)
                        {
                            job.PrintOrNull.LastError = request.LastError;
                            job.PrintOrNull.Status = request.Status;
                            job.PrintOrNull.LastOk = DateTime.Now;
                            Logger.General().Info(request.JobId, "Changed job status to " + request.Status + ". LastError=" + job.PrintOrNull.LastError);

                            IDevice device = DataBase.DeviceFactory.FindByOID(job.PrintOrNull.DeviceID);
                            if (device != null)
                            {
                                // Only HP devices with an OK session mirror the status onto the HP
                                // job: Warning becomes Transfer, Error becomes Error, and other
                                // statuses leave it unchanged.
                                if (device.Type == DeviceType.Hp)
                                {
                                    IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                                    if (session != null)
                                    {
                                        IHpJob hpJob = DataBase.HpJobFactory.GetHpJobByJob(session, job);
                                        if (hpJob != null)
                                        {
                                            switch (request.Status)
                                            {
                                                case PrintJobStatus.Warning:
                                                    hpJob.Status = HpJobStatus.Transfer;
                                                    break;
                                                case PrintJobStatus.Error:
                                                    hpJob.Status = HpJobStatus.Error;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Logger.General().Error(request.JobId, "Found but print is null. Can't set status to " + request.Status + ". LastError=" + request.LastError);
                        }
                    }
                    else
                    {
                        Logger.General().Error(request.JobId, "Not found. Can't set status to " + request.Status + ". LastError=" + request.LastError);
                    }

                    return new SetJobStatusResponse()
                    {
                        Ok = true
                    };
                }
                catch (Exception ex)
                {
                    Logger.General().Error(null, ex);
                    return new SetJobStatusResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = ex.Message
                    };
                }
            }

            public override MonitorEventLogResponse OnMonitorEventLog(MonitorEventLogRequest request, string senderIpAddress)
            {
                switch (request.Type)
                {
                    case EventType.Info:
                        if (string.IsNullOrEmpty(request.JobID))
                        {
                            EventLogger.Info("event.pm.error", "(" + senderIpAddress + ") " + request.Description);
                        }
                        else
                        {
                            EventLogger.Info("event.pm.error", "(" + senderIpAddress + ") " + string.Format("JobId '{0}': {1}", request.JobID, request.Description));
                        }
                        break;
                    case EventType.Warning:
                        if (string.IsNullOrEmpty(request.JobID))
                        {
                            EventLogger.Warning("event.pm.error", "(" + senderIpAddress + ") " + request.Description);
                        }
                        else
                        {
                            EventLogger.Warning("event.pm.error", "(" + senderIpAddress + ") " + string.Format("JobId '{0}': {1}", request.JobID, request.Description));
                        }
                        break;
                    case EventType.Error:
                        if (string.IsNullOrEmpty(request.JobID))
                        {
                            EventLogger.Error("event.pm.error", "(" + senderIpAddress + ") " + request.Description);
                        }
                        else
                        {
                            EventLogger.Error("event.pm.error", "(" + senderIpAddress + ") " + string.Format("JobId '{0}': {1}", request.JobID, request.Description));
                        }
                        break;
                    default:
                        break;
                }

                return new MonitorEventLogResponse()
                {
                };
            }

            /// <summary>
            /// Has no catch of its own, so exceptions reach the caller. The reason string
            /// "spooler_timeout" maps to SpoolerTimeout and anything else to DeviceError. An
            /// unknown job gives an error response. Otherwise the print is marked Error and
            /// JobErrorHandler decides whether the monitor deletes the job.
            /// </summary>
            public override PrintErrorResponse OnPrintError(PrintErrorRequest request)
            {
                JobErrorReason jobErrorReason = JobErrorReason.DeviceError;
                if (request.Reason == "spooler_timeout")
                {
                    jobErrorReason = JobErrorReason.SpoolerTimeout;
                }
                else
                {
                    jobErrorReason = JobErrorReason.DeviceError;
                }

                IJob job = DataBase.JobFactory.FindByJobId(request.JobID);
                if (job == null)
                {
                    Logger.System().Error("Couldn't find jobID {0} in DB.", request.JobID);
                    return new PrintErrorResponse()
                    {
                        ErrorCode = BridgeErrorCode.Exception,
                        ErrorDescription = string.Format("Couldn't find jobID {0} in DB.", request.JobID)
                    };
                }

                // The device and printing user come from the print object. Without one, both stay
                // null and are passed to JobErrorHandler as null.
                IDevice entryDevice = (job.PrintOrNull != null) ? DataBase.DeviceFactory.FindByOID(job.PrintOrNull.DeviceID) : null;
                IUser entryUser = (job.PrintOrNull != null) ? DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid) : null;
                IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);

                if (job.PrintOrNull != null)
                {
                    job.PrintOrNull.Status = PrintJobStatus.Error;
                    // For a single EWB print, the device and user state is reset, with
                    // "OnPrintError" as the caller label, before the error is handled.
                    if (job.PrintOrNull.EwbSinglePrint)
                    {
                        DataBase.JobFactory.ResetEwbSinglePrint(entryDevice, entryUser, "OnPrintError");
                    }
                }

                // The handler's return value becomes the response's Delete flag unchanged.
                bool delete = new JobErrorHandler().HandleError(queue, entryUser, job, entryDevice, "", jobErrorReason); ;

                return new PrintErrorResponse()
                {
                    Delete = delete,
                };
            }

            #endregion // otherOverrides //
        }

    #endregion // inner handler //
    }
}
