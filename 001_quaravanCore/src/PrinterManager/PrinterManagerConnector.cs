/*
 * Wraps each printer manager (PM) operation in a request object, sends it through a fresh
 * PrinterManagerBridge aimed at the instance's ip and port, and passes the response through
 * ThrowIfException before handing data back. The only state an instance holds is the target
 * address, so calls are independent and need no set order; InitPrinterManagerConnector only wires
 * a close-timeout getter into the bridge. Job release and copy methods also read and update the
 * database: they build release records from jobs, queues and monitors, group them per monitor,
 * send them to the PM, and then delete each released job or mark it printed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Newtonsoft.Json.Linq;

using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.Core.Util.Snmp;

using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PmBridge.Misc;

using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using Config = quaravan.Core.App.Config;

namespace quaravan.Core.PrinterManager
{
    /// <summary>
    /// Holds no connection: each public call builds its own PrinterManagerBridge from the stored ip
    /// and port, sends one request and drops the bridge.
    /// </summary>
    public class PrinterManagerConnector
    {

        /// <summary>
        /// Hands the bridge a getter rather than a value.
        /// </summary>
        public static void InitPrinterManagerConnector()
        {
            // The lambda reads Config.TcpClientCloseTimeout each time it is invoked, so a later
            // change to that setting applies to bridge calls made after it.
            PrinterManagerBridge.CloseTimeoutGetter = () => Config.TcpClientCloseTimeout;
        }

        /// <summary>
        /// Target address used by every instance method; nothing in this class changes it after
        /// construction.
        /// </summary>
        private string ip = string.Empty;
        private int port = 11031;

        /// <summary>
        /// Stores the address only; no network traffic happens until a method is called.
        /// </summary>
        public PrinterManagerConnector(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        #region private methods

        /// <summary>
        /// Maps a bridge error code to an event key; any code without a case, including None and
        /// SocketException, falls through to the unknown-error key.
        /// </summary>
        private string MatchErrorCode(BridgeErrorCode errorCode)
        {
            switch (errorCode)
            {
                case BridgeErrorCode.Exception: return "event.pm.listener.exception";
                case BridgeErrorCode.UnkonwnRequest: return "event.pm.listener.wrong.query";
                case BridgeErrorCode.UnknownResponse: return "event.pm.listener.parse.error";
                case BridgeErrorCode.NoEventHandler: return "event.pm.listener.no.handler";
                case BridgeErrorCode.WrongPort: return "event.pm.listener.wrong.port";
            }
            return "event.pm.listener.unknown.error";
        }

        /// <summary>
        /// Turns a failed response into an exception, so every caller after this line can trust the
        /// response fields.
        /// </summary>
        private void ThrowIfException(IResponse response)
        {
            // Socket failures are rethrown as SocketException so callers can tell network problems
            // apart from PM-side errors.
            if (response.ErrorCode == BridgeErrorCode.SocketException)
            {
                int w32ETC;
                // The PM puts the numeric socket error in ErrorDescription; for example "10061"
                // becomes SocketException(10061), and a non-numeric text leaves the code at 0.
                int.TryParse(response.ErrorDescription, out w32ETC);
                throw new SocketException(w32ETC);
            }
            else if (response.ErrorCode != BridgeErrorCode.None)
                throw new Exception("Error@PrinterManager > " + response.GetType().Name + " throws '" +
                    response.ErrorCode.ToString() + "' " + response.ErrorDescription);
        }

        #endregion private methods

        #region public methods

        /// <summary>
        /// Get list of all queue names from PM.
        /// If the PM reports an error an exception will be thrown.
        /// </summary>
        /// <returns>List of queue name as string.</returns>
        public List<string> GetQueueList()
        {
            // Asks the PM for its queue names; an error response throws before anything is logged
            // or returned.
            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            GetQueueListResponse response = pmBridge.GetQueueList(new GetQueueListRequest());
            ThrowIfException(response);

            // Names are joined with "', '" so, wrapped in the outer quotes, queues a and b log as
            // 'a', 'b'.
            Logger.System().Info("monitor '{0}' returns queue list: '{1}'",
                                 ip, string.Join("', '", response.QueueList));

            return response.QueueList;
        }

        /// <summary>
        /// Sends the given URL to the PM, which runs the IPP test, and returns the version text the
        /// PM reports.
        /// </summary>
        public string TestIpp(string url)
        {
            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            var request = new TestIppRequest();
            request.Url = url;
            TestIppResponse response = pmBridge.TestIpp(request);
            ThrowIfException(response);

            Core.Log.Logger.System().Info("monitor " + ip + " IPP test version for URL (" + url + ") : " + response.IppVersion);

            return response.IppVersion;
        }

        /// <summary>
        /// Reads the PM's IPP server state and repackages the two flags as a JSON object with
        /// snake_case keys for the caller.
        /// </summary>
        public JObject GetIppHealthStatus()
        {
            var pmBridge = new PrinterManagerBridge(ip, port);
            var response = pmBridge.GetIppServerHealthStatus(new IppServerHealthStatusRequest());
            ThrowIfException(response);

            Core.Log.Logger.System().Info("monitor " + ip + " IPP Server state. Running: " + response.IppServerRunning
                + ". Accessible: " + response.IppServerAccessible);

            return new JObject
            {
                { "ipp_server_is_running", response.IppServerRunning },
                { "ipp_server_is_accessible", response.IppServerAccessible }
            };
        }

        /// <summary>
        /// Change settings for monitor (in PrintManager.exe)
        /// </summary>
        public void ChangeMonitoring(List<IQueue> queues)
        {
            // The first entry heads the log block; one line per queue is appended while the
            // request is built.
            List<string> log = new List<string> { "change monitor '" + ip + "':" };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            ChangeMonitoringRequest request = new ChangeMonitoringRequest();
            // Select is lazy, so the lambda, including its log.Add, runs while AddRange
            // enumerates; the log must be written after this call to contain the queue lines.
            request.Queues.AddRange(queues.Select(queue =>
            {
                log.Add("   queue: '" + queue.Name + "' > '" + queue.Type.ToString() + "'");

                // Queues without direct settings are sent with RawPrint false.
                bool rawPrint = queue.DirectOrNull != null ? queue.DirectOrNull.RawPrint : false;

                return new ChangeMonitoringRequest.Queue
                {
                    Name = queue.Name,
                    Type = queue.Type,
                    RawPrint = rawPrint
                };
            }));
            // Writes the whole collected list as a single log call.
            Core.Log.Logger.System().Info(log);

            // The request goes out only after all queues are mapped; an error response throws and
            // the PM state is whatever the PM applied.
            ChangeMonitoringResponse response = pmBridge.ChangeMonitoring(request);
            ThrowIfException(response);
        }

        public void StopMonitoring(IQueue queue)
        {
            // Wraps one queue in a list so single and batch stops share one request path.
            StopMonitoring(new List<IQueue> { queue });
        }

        public void StopMonitoring(List<IQueue> queues)
        {
            // Same lazy log pattern as ChangeMonitoring: queue lines are added during AddRange
            // below.
            List<string> log = new List<string> { "stop monitor '" + ip + "':" };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            StopMonitoringRequest request = new StopMonitoringRequest();
            request.Queues.AddRange(queues.Select(queue =>
            {
                log.Add("   queue: '" + queue.Name + "' > '" + queue.Type.ToString() + "'");

                // Only the queue name is sent; the type appears in the log line but not in the
                // request.
                return new StopMonitoringRequest.Queue
                {
                    Name = queue.Name,
                };
            }));
            Core.Log.Logger.System().Info(log);

            StopMonitoringResponse response = pmBridge.StopMonitoring(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Change the system Listen Port at PM
        /// The PM will restart with new Port and cause temporary outage of Virtual and Direct Print
        /// </summary>
        /// <param name="newPrinterManagerPort">Integer: new Port to listen on (each monitor can have a different port)</param>
        /// <returns>True on success</returns>
        public bool ChangePort(IMonitor monitor, int newPrinterManagerPort)
        {
            // Asks the PM to switch its listen port; the PM reply decides the return value.
            ChangePortRequest request = new ChangePortRequest
            {
                PrinterManagerPort = newPrinterManagerPort
            };

            // The request goes to the current ip and port; this instance keeps the old port
            // afterwards, so later calls on it still address the old one.
            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            ChangePortResponse response = pmBridge.ChangePort(request);
            ThrowIfException(response);

            // The monitor record is updated only after the PM accepted the change and only for a
            // positive port; 0 or a negative value is still sent to the PM but leaves monitor.Port
            // unchanged.
            if (newPrinterManagerPort > 0)
            {
                monitor.Port = newPrinterManagerPort;
            }

            return response.Result;
        }

        /// <summary>
        /// Change the IPP Listen Port at PM
        /// The PM will restart with new Port and cause temporary outage of Virtual and Direct Print
        /// </summary>
        /// <param name="newIppPort">Integer: new IPP Port to listen on</param>
        /// <returns>True on success</returns>
        public bool ChangeIppSetting(IMonitor monitor, int newIppPort, int newIppsPort, string externalHostName)
        {
            // Sends both IPP ports and the external host name in one request, then mirrors the
            // accepted values into the monitor and rewrites the queues' IPP URLs.
            ChangeIppSettingRequest request = new ChangeIppSettingRequest
            {
                IppPort = newIppPort,
                IppsPort = newIppsPort,
                ExternalHostName = externalHostName
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            ChangeIppSettingResponse response = pmBridge.ChangeIppSetting(request);
            ThrowIfException(response);

            // Each port is copied to the monitor only when positive, so passing 0 keeps the stored
            // port.
            if (newIppPort > 0)
            {
                monitor.IppPort = newIppPort;
            }
            if (newIppsPort > 0)
            {
                monitor.IppsPort = newIppsPort;
            }
            // The host name is assigned only when it differs from the stored one.
            if (!monitor.ExternalHostName.Equals(externalHostName))
            {
                monitor.ExternalHostName = externalHostName;
            }

            // if PM is on same host and the host-name is not resolvable, change IPP-port in IPP-URLs directly and don't wait of next Device Update.
            // Except the hostname can be resolved.
            var queues = Core.DB.DataBase.QueueFactory.GetAllForMonitor(monitor.Oid);
            // Defaults to the monitor's configured address; it is replaced only when the monitor
            // sits on this machine and its host name resolves.
            string hostIp = monitor.IpAddress;
            // A local monitor address would put a local address into the URLs, so the host name is
            // resolved instead.
            if (IsLocalIpAddress(monitor.IpAddress))
            {
                // try set IPP-port via "resolvable address"
                try
                {
                    // Takes the first IPv4 address of the host name; if none exists,
                    // FirstOrDefault yields null, ToString throws, the catch below logs it, and
                    // hostIp stays the monitor's IP.
                    hostIp = Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
                }
                catch (Exception ex)
                {
                    Core.Log.Logger.System().Error("Can not resolve IP-Address from monitor's hostname" + ex);
                }
            }

            // set IPPs port into IPP urls
            foreach (var q in queues)
            {
                // Only queues that already carry an IPP URL are rewritten; queues with an empty
                // value stay without one.
                if (!String.IsNullOrEmpty(q.IppQueue))
                {
                    q.IppQueue = "https://" + hostIp + ":" + monitor.IppsPort + "/" + q.Name;
                }
            }

            // The queue and monitor changes above are made whether the PM result is true or false;
            // only an error response skips them by throwing.
            return response.Result;
        }

        /// <summary>
        /// Tells the PM to take over the current time zone; the request carries no data.
        /// </summary>
        public bool UpdateTimeZone()
        {
            UpdateTimeZoneRequest request = new UpdateTimeZoneRequest();

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            UpdateTimeZoneResponse response = pmBridge.UpdateTimeZone(request);
            ThrowIfException(response);

            return response.Result;
        }

        /// <summary>
        /// Asks the PM to restart itself and returns its result flag.
        /// </summary>
        public bool RestartPM()
        {
            RestartPMRequest request = new RestartPMRequest();

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            RestartPMResponse response = pmBridge.RestartPm(request);
            ThrowIfException(response);

            return response.Result;
        }

        /// <summary>
        /// Set a new address for DataManager into PM
        /// </summary>
        /// <param name="newIp">new ip address or 'localhost'</param>
        /// <param name="newPort">new port</param>
        public void SetDataManagerAddress(string newIp, int newPort)
        {
            // Unlike the other calls this method never throws: PM error codes are logged and
            // raised as events, and exceptions are caught and logged.
            try
            {
                PrinterManagerBridge pmb = new PrinterManagerBridge(ip, port);
                SetDataManagerAddressRequest request = new SetDataManagerAddressRequest
                {
                    Ip = newIp,
                    Port = newPort
                };

                Logger.System().Info("monitor '{0}': new DataManager address '{1}:{2}'", ip, newIp, newPort);

                SetDataManagerAddressResponse response = pmb.SetDataManagerAddress(request);
                // Error responses are checked here by hand instead of through ThrowIfException, so
                // the failure becomes an event log entry rather than an exception.
                if (response.ErrorCode != BridgeErrorCode.None)
                {
                    Logger.System().Error("monitor '{0}': change DataManager address failed: {1} > {2}", ip, response.ErrorCode, response.ErrorDescription);
                    EventLogger.Error("event.pm.change.dm.address", ip, response.ErrorCode.ToString() + " " + response.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Network or bridge exceptions end here too, so callers get no signal beyond the
                // log.
                Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Single-job form of the batch release; same return rules.
        /// </summary>
        public static bool ReleaseJobDirectRawOrIppPrint(IJob job)
        {
            return ReleaseJobsDirectRawOrIppPrint(new List<IJob> { job });
        }

        /// <summary>
        /// Returns false only in demo mode; otherwise true once every monitor group is sent, while
        /// a PM error in any group throws out of the method.
        /// </summary>
        public static bool ReleaseJobsDirectRawOrIppPrint(List<IJob> jobs)
        {
            // raw direct printing is not allowed in demo mode
            if (Installation.LicenseMode == Installation.Mode.Demo)
            {
                EventLogger.Error("event.license.demo_mode.printing");
                Logger.System().Error("Demo Mode. Printing not allowed.");
                return false;
            }

            // Key is monitor IP, delimiter and monitor port, so jobs for the same PM end up in one
            // release request.
            var jobsByMonitor = new Dictionary<string, List<ReleaseJobInfo>>();
            foreach (var job in jobs)
            {
                // A missing queue is logged and the job skipped; a missing monitor skips the job
                // without a log entry.
                var queue = Core.DB.DataBase.QueueFactory.FindByOID(job.QueueId);
                if (queue != null)
                {
                    var monitor = Core.DB.DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                    if (monitor != null)
                    {
                        // Prepare the job for release
                        var info = new ReleaseJobInfo();
                        // The release record is filled from the job, its print object if any, and
                        // the queue's direct settings.
                        info.Size = job.Size;
                        info.DirectRawOrIppPrint = true;

                        if (job.PrintOrNull != null)
                        {
                            info.Keep = job.PrintOrNull.Keep;
                            info.FileName = job.PrintOrNull.FileName;
                        }
                        // Reads the device address and print mode from the queue's direct
                        // settings.
                        info.DeviceIP = queue.DirectOrNull.IpAddress;
                        if (queue.DirectOrNull.IppPrint)
                        {
                            //Ipp
                            info.ConnectionType = DeviceConnectionType.Ipps;
                            info.IppUrl = queue.DirectOrNull.IppPrinterUrl;
                            // If job carries print-user-name credential use this instead of original user
                            if (job.PrintOrNull != null && !String.IsNullOrEmpty(job.PrintOrNull.PrintUserName))
                            {
                                // A print user name on the job takes precedence over the job's
                                // owner login for the IPP release.
                                info.NewUserLogin = job.PrintOrNull.PrintUserName;
                            }
                            else
                            {
                                info.NewUserLogin = job.UserName;
                            }
                        }
                        else
                        {
                            //Raw
                            info.ConnectionType = DeviceConnectionType.Raw;
                            // Raw release always targets the fixed device port 9100.
                            info.RawPort = 9100;
                        }
                        info.JobID = job.JobId;

                        // A release record without a file name gets one from the job id, for
                        // example job A17 becomes A17.IPP for an IPP job or A17.SPL otherwise.
                        if (String.IsNullOrEmpty(info.FileName))
                        {
                            info.FileName = job.IsIpp ? job.JobId + ".IPP" : job.JobId + ".SPL";
                        }

                        // Jobs of a monitor already seen join its list; otherwise a new list
                        // starts for that monitor.
                        if (jobsByMonitor.ContainsKey(monitor.IpAddress + delimiter + monitor.Port))
                        {
                            jobsByMonitor[monitor.IpAddress + delimiter + monitor.Port].Add(info);
                        }
                        else
                        {
                            var monitorJobs = new List<ReleaseJobInfo>();
                            monitorJobs.Add(info);
                            jobsByMonitor.Add(monitor.IpAddress + delimiter + monitor.Port, monitorJobs);
                        }
                    }
                }
                else
                {
                    Logger.General().Error(job.JobId, "Can't find queue for job=" + job.JobId);
                }
            }
            // Each monitor group becomes its own PM request; groups are sent one after another.
            foreach (var item in jobsByMonitor)
            {
                string key = item.Key;
                List<ReleaseJobInfo> jobInfos = item.Value;

                string[] ipAndPort = key.Split(delimiter.ToCharArray());
                string ip = ipAndPort[0];
                int port = int.Parse(ipAndPort[1]);

                // A new connector per group, since this method is static and has no address of its
                // own.
                PrinterManagerConnector pmCon = new PrinterManagerConnector(ip, port);

                // Builds one bracketed entry per job for the log line below.
                string jobsLog = string.Empty;
                foreach (ReleaseJobInfo info in jobInfos)
                {
                    jobsLog += "[ID: " + info.JobID + ", " + info.FileName + ", " + (info.Keep ? "keep" : "no keep") + "] ";
                }

                Logger.General().Info(ip, "Sending releaseJobs with " + jobInfos.Count() + " printJobs to PrinterManager " + ip + ":" + port);
                Logger.General().Info(ip, jobsLog);

                // A PM error throws out of this method. Monitor groups not yet sent are then never
                // released, and their jobs stay in the database with their current print status.
                pmCon.ReleaseJobs(jobInfos);

                // set Direct PrintStatus to print_ok
                foreach (var jobInfo in jobInfos)
                {
                    try
                    {
                        // The job is looked up again by id after the PM accepted the release; a
                        // failure for one job is logged and the loop goes on with the next.
                        var job = Core.DB.DataBase.JobFactory.FindByJobId(jobInfo.JobID);
                        // If this job is SNMP accounted we have to keep it in the database to compare it later
                        if (job != null && job.SnmpAccountingStatus == SnmpAccountingStatus.None)
                        {
                            // Jobs without SNMP accounting are finished once released and are
                            // removed from the database.
                            Core.DB.DataBase.JobFactory.Delete(job);
                        }
                        else if (job != null && job.PrintOrNull != null)
                        {
                            // SNMP-accounted jobs with a print object stay stored as printed with
                            // the current time as LastOk.
                            job.PrintOrNull.Status = PrintJobStatus.Printed;
                            job.PrintOrNull.LastOk = DateTime.Now;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.General().Error(jobInfo.JobID, "Error while setting print status to " + PrintJobStatus.Printed + " Execption: " + ex);
                    }
                }
            }
            // Reached only after every group was sent and the database loop ran.
            return true;
        }

        /// <summary>
        /// A single control character that cannot be part of an IP string, so splitting the
        /// grouping key gives exactly IP and port.
        /// </summary>
        private static String delimiter = (Char)4 + "";

        /// <summary>
        /// Sends a prepared batch of release records to this instance's PM and returns its result
        /// flag; errors throw.
        /// </summary>
        public bool ReleaseJobs(List<ReleaseJobInfo> list)
        {
            ReleaseJobsRequest request = new ReleaseJobsRequest
            {
                Jobs = list
            };

            // Job ids are joined only for the log line; the request carries the records
            // themselves.
            var jobIds = String.Join("', '", list.Select(job => job.JobID));

            Logger.System().Info("monitor '{0}' releases {1} jobs: '{2}'",
                                  ip, list.Count(), jobIds);

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            ReleaseJobsResponse response = pmBridge.ReleaseJobs(request);
            ThrowIfException(response);

            return response.Result;
        }

        /// <summary>
        /// Like ReleaseJobs but returns the full response so the caller can read whatever the PM
        /// prepared for cloud printing.
        /// </summary>
        public PrepareJobsForCloudPrintResponse PrepareJobsForCloudPrint(List<ReleaseJobInfo> list)
        {
            PrepareJobsForCloudPrintRequest request = new PrepareJobsForCloudPrintRequest
            {
                Jobs = list
            };

            var jobIds = String.Join("', '", list.Select(job => job.JobID));

            Logger.System().Info("monitor '{0}' prepare jobs for clould print {1}: '{2}'",
                                  ip, list.Count(), jobIds);

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            var response = pmBridge.PrepareJobsForCloudPrint(request);
            ThrowIfException(response);

            return response;
        }

        /// <summary>
        /// Single-id wrapper around DeleteJobs.
        /// </summary>
        public bool DeleteJob(string jobId)
        {
            List<string> l = new List<string>();
            l.Add(jobId);
            return DeleteJobs(l);
        }

        /// <summary>
        /// Deletes the given job ids at the PM; an empty list is still sent as one request.
        /// </summary>
        public bool DeleteJobs(List<string> jobIDs)
        {
            DeleteJobsRequest request = new DeleteJobsRequest
            {
                IDs = jobIDs
            };

            Logger.System().Info("monitor '{0}' delete {1} jobs: '{2}'",
                                  ip, jobIDs.Count, String.Join("', '", jobIDs));

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            DeleteJobsResponse response = pmBridge.DeleteJobs(request);
            ThrowIfException(response);

            return response.Result;
        }

        /// <summary>
        /// Moves jobs from a virtual queue into a direct target queue: raw or IPP targets are
        /// printed through database records and the release path, other targets are copied inside
        /// the PM.
        /// </summary>
        public bool PrintAndAccountVirtualJobsToDirectQueue(List<IJob> jobs, IQueue targetQueue)
        {
            // raw direct printing is not allowed in demo mode
            if (Installation.LicenseMode == Installation.Mode.Demo)
            {
                EventLogger.Error("event.license.demo_mode.printing");
                Logger.System().Error("Demo Mode. Printing not allowed.");
                return false;
            }

            // if target queue is RAW or IPP, then create for every job a DataBase entry and release the job
            if (targetQueue.DirectOrNull.RawPrint || targetQueue.DirectOrNull.IppPrint)
            {
                // prepare joblist
                List<IJob> jobList = new List<IJob>();

                // Each source job produces one job to print plus SetCopies minus one duplicates.
                foreach (var jobItem in jobs)
                {
                    IJob job;
                    // For a job marked Keep a duplicate is printed instead, so the kept original
                    // stays in its queue.
                    if (jobItem.PrintOrNull != null && jobItem.PrintOrNull.Keep)
                    {
                        job = Core.DB.DataBase.JobFactory.Duplicate(jobItem);
                        // check filename created
                        if (String.IsNullOrEmpty(jobItem.PrintOrNull.FileName))
                        {
                            job.PrintOrNull.FileName = jobItem.IsIpp ? jobItem.JobId + ".IPP" : jobItem.JobId + ".SPL";
                        }
                        else
                        {
                            job.PrintOrNull.FileName = jobItem.PrintOrNull.FileName;
                        }
                        // The original loses its print object so printing the duplicate does not
                        // remove the kept file.
                        jobItem.RemovePrintObject();
                    }
                    else
                    {
                        job = jobItem;
                    }

                    // Jobs without a print object get one for the target queue and owner before
                    // file name and copies are read.
                    if (job.PrintOrNull == null)
                    {
                        job.CreatePrintObject(targetQueue, Core.DB.DataBase.UserFactory.FindByOID(job.UserOid));
                    }

                    // check filename created
                    if (String.IsNullOrEmpty(job.PrintOrNull.FileName))
                    {
                        job.PrintOrNull.FileName = jobItem.IsIpp ? jobItem.JobId + ".IPP" : jobItem.JobId + ".SPL";
                    }
                    // Reassigning the queue and setting DirectRawPrint turns the job into a direct
                    // job, which later release and cancel paths test for.
                    job.QueueId = targetQueue.Oid;
                    job.DirectRawPrint = true;

                    // wenn set copies > 1, create entries for every copy (1 = original) - copy loop start
                    List<IJob> jobListCopies = new List<IJob>();
                    // For example SetCopies 3 makes two duplicates here, and with the original
                    // three jobs are printed.
                    if (job.PrintOrNull != null && job.PrintOrNull.SetCopies > 1)
                    {
                        // Each duplicate gets its own print object but shares the original's file
                        // name.
                        for (int i = 0; i < job.PrintOrNull.SetCopies - 1; i++)
                        {
                            IJob jobCopy = Core.DB.DataBase.JobFactory.Duplicate(job);
                            jobCopy.CreatePrintObject(targetQueue, Core.DB.DataBase.UserFactory.FindByOID(job.UserOid));
                            jobCopy.PrintOrNull.FileName = job.PrintOrNull.FileName;
                            jobCopy.PrintOrNull.Keep = true;      // Prevent deleting the PDF-File while printing

                            jobListCopies.Add(jobCopy);
                        }
                    }
                    // add in any case the original job to the copies job list
                    jobListCopies.Add(job);

                    // if snmp accounted, create job with SnmpAccountingStatus.Received and start SnmpAccounting thread for queue
                    if (targetQueue.DirectOrNull.IsSnmpAccounted)
                    {
                        // SNMP-accounted jobs are only marked Received with a fresh creation time;
                        // they are not added to jobList and so are not released by this method.
                        foreach (var jobItemCopy in jobListCopies)
                        {
                            jobItemCopy.SnmpAccountingStatus = SnmpAccountingStatus.Received;
                            jobItemCopy.Created = DateTime.Now;
                            Logger.General().Info(jobItemCopy.JobId, "New DirectPrint job for SNMP accounting created");
                        }

                        // fire up counter requests for all printers to get the counter BEFORE printing
                        if (ApplicationInfo.Product.Name == "bririTo" && !SnmpAccounting.IsSnmpAccountingRunning(targetQueue.Oid))
                        {
                            // The thread starts only for the product named bririTo and only when
                            // no accounting run is active for this queue; it receives the queue as
                            // its argument.
                            Thread SnmpAccountingThread = new Thread(new ParameterizedThreadStart(StartSnmpAccountingThread));
                            SnmpAccountingThread.Name = SmallBusiness.GetNameForThread("PrintAndAccountVirtualJobsToDirectQueue");
                            SnmpAccountingThread.Start(targetQueue);
                        }

                        // wait a litte bit
                        Thread.Sleep(10);
                    }
                    else
                    {
                        // if not snmp accounted, then start recordPrintDirect
                        foreach (var jobItemCopy in jobListCopies)
                        {
                            // Accounting is recorded per job copy before the release, using the
                            // job owner.
                            Accounting accounting = new Accounting(Core.DB.DataBase.UserFactory.FindByOID(jobItemCopy.UserOid));
                            RecordData recordData = accounting.CreateDirectPrintDataFromDBJob(jobItemCopy, targetQueue);
                            accounting.RecordPrintDirect(recordData, true);
                            // Only non-SNMP jobs are collected for release.
                            jobList.Add(jobItemCopy);
                        }
                    }
                }

                // With nothing collected, for example all jobs SNMP-accounted, the method returns
                // true without a release call.
                return jobList.Count <= 0 || ReleaseJobsDirectRawOrIppPrint(jobList);
            }

            // otherwise (virtual target queue) move oder copy job to target queue
            else
            {
                // Virtual target: the PM copies the spool files into the named queue, so no
                // release records are built here.
                CopyJobsToDirectQueueRequest request = new CopyJobsToDirectQueueRequest();
                request.QueueName = targetQueue.Name;
                request.Jobs = new List<CopyJobsToDirectQueueRequest.Job>();

                foreach (var jobItem in jobs)
                {
                    IJob job;

                    // As in the raw branch, a kept job is duplicated and the duplicate is sent.
                    if (jobItem.PrintOrNull != null && jobItem.PrintOrNull.Keep)
                    {
                        job = Core.DB.DataBase.JobFactory.Duplicate(jobItem);
                        // Remove PrintObject from old job so it will not delete the PDF after printing it
                        jobItem.RemovePrintObject();
                    }
                    else
                    {
                        job = jobItem;
                    }

                    CopyJobsToDirectQueueRequest.Job printerManagerJob = new CopyJobsToDirectQueueRequest.Job();
                    // The PM document name is the document name, or PrintJob if empty, followed by
                    // the splitter and the job id, for example Report plus splitter plus A17.
                    printerManagerJob.NewDocumentName = String.IsNullOrEmpty(job.DocumentName) ? "PrintJob" : job.DocumentName;
                    printerManagerJob.NewDocumentName += Common.SplitterBetweenNameAndJobId + job.JobId;

                    // check filename created
                    if (job.PrintOrNull == null || String.IsNullOrEmpty(job.PrintOrNull.FileName))
                    {
                        // Falls back to the source job's id with .SPL; this branch never uses
                        // .IPP.
                        printerManagerJob.FileName = jobItem.JobId + ".SPL";
                    }
                    else
                    {
                        printerManagerJob.FileName = job.PrintOrNull.FileName;
                    }

                    Logger.General().Info(job.JobId, "NewDocumentName=" + printerManagerJob.NewDocumentName + " FileName=" + printerManagerJob.FileName);

                    // wenn set copies > 1, create entries for every copy (1 = original) - copy loop start
                    if (job.PrintOrNull != null && job.PrintOrNull.SetCopies > 1)
                    {
                        // Each copy is a database duplicate with its own job id in the document
                        // name.
                        for (int i = 0; i < job.PrintOrNull.SetCopies - 1; i++)
                        {
                            // The duplicate's file name comes from the source job when set,
                            // otherwise from the source job id, so every copy points at the same
                            // spool file.
                            IJob jobCopy = Core.DB.DataBase.JobFactory.Duplicate(job);
                            CopyJobsToDirectQueueRequest.Job printerManagerJobCopy = new CopyJobsToDirectQueueRequest.Job();
                            printerManagerJobCopy.NewDocumentName = String.IsNullOrEmpty(jobCopy.DocumentName) ? "PrintJob" : jobCopy.DocumentName;
                            printerManagerJobCopy.NewDocumentName += Common.SplitterBetweenNameAndJobId + jobCopy.JobId;

                            // check filename created
                            if (jobCopy.PrintOrNull == null || String.IsNullOrEmpty(jobCopy.PrintOrNull.FileName))
                            {
                                printerManagerJobCopy.FileName = jobItem.JobId + ".SPL";
                            }
                            else
                            {
                                printerManagerJobCopy.FileName = job.PrintOrNull.FileName;
                            }

                            Logger.General().Info(jobCopy.JobId, "NewDocumentName=" + printerManagerJobCopy.NewDocumentName + " FileName=" + printerManagerJobCopy.FileName);
                            request.Jobs.Add(printerManagerJobCopy);
                        }
                    }
                    // Copies are added before the original, so in the request the original follows
                    // its copies.
                    request.Jobs.Add(printerManagerJob);
                }

                // All jobs go in one request; an error response throws after the database
                // duplicates and print-object removals above were already made.
                PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
                CopyJobsToDirectQueueResponse response = pmBridge.CopyJobsToDirectQueue(request);
                ThrowIfException(response);

                return response.Result;
            }
        }

        /// <summary>
        /// Thread entry point; the argument must be an IQueue, and any exception is logged so it
        /// does not escape the thread.
        /// </summary>
        private void StartSnmpAccountingThread(object o)
        {
            try
            {
                SnmpAccounting snmpAccounting = new SnmpAccounting((IQueue)o);
                snmpAccounting.StartSnmpAccounting();
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
            }
        }

        #region IPP Print

        /// <summary>
        /// Asks the PM for IPs of the given queues; queues without direct settings are sent with
        /// IppPrint false and no URL.
        /// </summary>
        public List<string> GetIpsForQueues(List<IQueue> queues)
        {
            var pmBridge = new PrinterManagerBridge(ip, port);
            var request = new GetIpsForQueuesRequest();
            request.Queues.AddRange(queues.Select(queue =>
            {
                return new GetIpsForQueuesRequest.Queue
                {
                    Name = queue.Name,
                    IppPrint = queue.DirectOrNull != null && queue.DirectOrNull.IppPrint,
                    IppUrl = queue.DirectOrNull == null ? null : queue.DirectOrNull.IppPrinterUrl
                };
            }));

            var response = pmBridge.GetIpsForQueues(request);
            ThrowIfException(response);

            return response.Ips;
        }

        /// <summary>
        /// Resumes a job held in the PM's spooler, found by spooler id and queue name.
        /// </summary>
        public void ResumeDirectJob(int winspoolerID, string queueName)
        {
            ResumeDirectJobRequest request = new ResumeDirectJobRequest
            {
                WinSpoolerID = winspoolerID,
                QueueName = queueName
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            ResumeDirectJobResponse response = pmBridge.ResumeDirectJob(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Jobs released by job id (raw direct or IPP) exist only in the database at this point, so
        /// changing the queue there is enough.
        /// </summary>
        public void MoveDirectJobToVirualQueue(IJob job, IQueue queue)
        {
            // for "newStyle" only move queue in database
            if (job.DirectRawPrint || job.IsIpp)
            {
                // We want to move because owing to the deletion of jobs in PM accounting results in SQL-Errors with open transactions. So we have to move such jobs to a different queue(e.g. to BIN) before deletion
                job.ChangeQueue(queue);
                // When the job becomes a "virtual" job, DirectRawPrint must necessarily be false
                job.DirectRawPrint = false;
                return;
            }

            // Spooler-based jobs change queue in the database before the PM request, so a PM error
            // thrown afterwards leaves the job already in the new queue.
            job.ChangeQueue(queue);

            // The PM finds the spooler job by its spooler id and needs the job id to name it in
            // the virtual queue.
            MoveDirectJobToVirualQueueRequest request = new MoveDirectJobToVirualQueueRequest
            {
                WinSpoolerID = job.WinspoolerId,
                QueueName = queue.Name,
                JobID = job.JobId
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            MoveDirectJobToVirualQueueResponse response = pmBridge.MoveDirectJobToVirualQueue(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Removes a direct job: raw direct and IPP jobs by job id through DeleteJobs, spooler jobs
        /// by spooler id and queue name.
        /// </summary>
        public void CancelDirectJob(IJob job, IQueue queue)
        {
            // for newStyle remove the job by the jobId
            if (job.DirectRawPrint || job.IsIpp)
            {
                // DeleteJob throws on a PM error, so the return below is only reached on success.
                DeleteJob(job.JobId);
                return;
            }

            CancelDirectJobRequest request = new CancelDirectJobRequest
            {
                WinSpoolerID = job.WinspoolerId,
                QueueName = queue.Name
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            CancelDirectJobResponse response = pmBridge.CancelDirectJob(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Sends the PM the name and type of every direct, IPP-direct and IPP-enabled EbxDirect
        /// queue so it can rebuild its IPP queue set.
        /// </summary>
        public void UpdateIppQueues()
        {
            var log = new List<string> { "update IPP queues for monitor '" + ip + "':" };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            UpdateIppQueuesRequest request = new UpdateIppQueuesRequest();

            // Neither lookup takes a monitor argument; the list is not narrowed to this monitor
            // here.
            var queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect);
            var ebxQueues = DataBase.QueueFactory.GetAllForType(QueueType.EbxDirect);
            // EbxDirect queues are included only when they carry an IPP URL.
            var ebxAccountedQueues = ebxQueues.Where(ebxQueue => !String.IsNullOrEmpty(ebxQueue.IppQueue)).ToList();
            queues.AddRange(ebxAccountedQueues);

            // With no qualifying queue the method returns without contacting the PM.
            if (queues == null || queues.Count == 0)
            {
                return;
            }

            // Lazy Select again: queue log lines are added during AddRange, before the log is
            // written.
            request.Queues.AddRange(queues.Select(queue =>
            {
                log.Add("   queue: '" + queue.Name + "' > '" + queue.Type.ToString() + "'");

                return new UpdateIppQueuesRequest.Queue
                {
                    Name = queue.Name,
                    Type = queue.Type
                };
            }));
            Core.Log.Logger.System().Info(log);

            UpdateIppQueuesResponse response = pmBridge.UpdateIppQueues(request);
            ThrowIfException(response);
        }

        #endregion IPP Print

        #region Parameter

        /// <summary>
        /// Load single Parameter from PM
        /// </summary>
        /// <param name="name">name of requested parameter</param>
        /// <returns>value of requested parameter</returns>
        public object GetParameter(string name)
        {
            // Returns the PM's value as an untyped object; callers must cast it themselves.
            GetParameterRequest request = new GetParameterRequest
            {
                Name = name
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            GetParameterResponse response = pmBridge.GetParameter(request);
            ThrowIfException(response);

            return response.Value;
        }

        /// <summary>
        /// Load all Parameter from PM
        /// </summary>
        /// <returns>dictionary with all parameter-names with values</returns>
        public Dictionary<string, object> GetAllParameters()
        {
            // Returns the PM's full parameter map as sent, keyed by name.
            GetAllParametersRequest request = new GetAllParametersRequest();

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            GetAllParametersResponse response = pmBridge.GetAllParameters(request);
            ThrowIfException(response);

            return response.Values;
        }

        /// <summary>
        /// Set single Parameter in PM as string
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value as string</param>
        public void SetParameter(string name, string value)
        {
            // Each SetParameter overload fills only the field matching its value type, which tells
            // the PM how to store it.
            SetParameterRequest request = new SetParameterRequest
            {
                Name = name,
                StringValue = value
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            SetParameterResponse response = pmBridge.SetParameter(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Set single Parameter in PM as integer
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value as integer</param>
        public void SetParameter(string name, int value)
        {
            // Integer variant; sets IntValue only.
            SetParameterRequest request = new SetParameterRequest
            {
                Name = name,
                IntValue = value
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            SetParameterResponse response = pmBridge.SetParameter(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Set single Parameter in PM as long
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value as long</param>
        public void SetParameter(string name, long value)
        {
            // Long variant; sets LongValue only.
            SetParameterRequest request = new SetParameterRequest
            {
                Name = name,
                LongValue = value
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            SetParameterResponse response = pmBridge.SetParameter(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Set single Parameter in PM as bool
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value as bool</param>
        public void SetParameter(string name, bool value)
        {
            // Bool variant; sets BoolValue only.
            SetParameterRequest request = new SetParameterRequest
            {
                Name = name,
                BoolValue = value
            };

            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            SetParameterResponse response = pmBridge.SetParameter(request);
            ThrowIfException(response);
        }

        #endregion Parameter

        /// <summary>
        /// Runs the PM's IPP device search and copies each result into the shared IppDevice type.
        /// </summary>
        public ConcurrentBag<Util.SearchIppDevices.IppDevice> SearchIppDevices()
        {
            var request = new SearchIppDevicesRequest();

            var pmBridge = new PrinterManagerBridge(ip, port);
            var response = pmBridge.SearchIppDevices(request);
            ThrowIfException(response);

            var result = new ConcurrentBag<Util.SearchIppDevices.IppDevice>();
            // A null device list yields an empty bag instead of an exception.
            if (response.Devices != null)
            {
                foreach (var item in response.Devices)
                {
                    var device = new Util.SearchIppDevices.IppDevice();
                    device.Ip = item.Ip;
                    device.IppUrl = item.IppUrl;
                    device.Name = item.Name;
                    device.SnmpDeviceBrand = item.SnmpDeviceBrand;
                    result.Add(device);
                }
            }
            return result;
        }

        /// <summary>
        /// On an error response this throws before any out value is assigned, so callers only read
        /// them on success.
        /// </summary>
        public void GetServerAnalyserStrings(out string pmString, out string ippServerString, out JObject pmStats)
        {
            var request = new GetServerAnalyserStringsRequest();

            var pmBridge = new PrinterManagerBridge(ip, port);
            var response = pmBridge.GetServerAnalyserStrings(request);
            ThrowIfException(response);

            pmString = response.PmString;
            ippServerString = response.IppServerString;
            pmStats = response.PmStatsForCloudManager;
        }

        // check if ip address is a local network address
        private bool IsLocalIpAddress(string ip)
        {
            // Checks whether an address or host name resolves to loopback or to one of this
            // machine's own addresses.
            try
            {
                // Collects every address the local host name resolves to, for comparison below.
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());
                return Dns.GetHostAddresses(ip).Where(
                    hostIP => IPAddress.IsLoopback(hostIP) ||
                              localIPs.Contains(hostIP)
                ).Count() > 0;
            }
            catch
            {
                // Any resolution failure counts as not local, so callers fall back to non-local
                // handling.
                return false;
            }
        }

        /// <summary>
        /// Asks the PM to shut down, passing a reason text and the exit code for it to use.
        /// </summary>
        public void Shutdown(string reason, int exitCode)
        {
            var request = new ShutdownRequest();
            request.Reason = reason;
            request.ExitCode = exitCode;

            var pmBridge = new PrinterManagerBridge(ip, port);
            ShutdownResponse response = pmBridge.Shutdown(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Returns the raw certificate bytes of the internal or external IPP certificate, depending
        /// on isExternal.
        /// </summary>
        public byte[] GetIppCertificate(bool isExternal)
        {
            var pmBridge = new PrinterManagerBridge(ip, port);
            var response = pmBridge.GetIppCertificate(new GetIppCertificateRequest() { IsExternal = isExternal });
            ThrowIfException(response);
            return response.CertificateData;
        }

        /// <summary>
        /// Passes startup data to the PM in one request; an error response throws.
        /// </summary>
        public void SetStartupInfo(StartupInfoData startupInfo)
        {
            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            var request = new SetStartupInfoRequest()
            {
                StartupInfoData = startupInfo
            };
            var response = pmBridge.SetStartupInfo(request);
            ThrowIfException(response);
        }

        /// <summary>
        /// Triggers the PM's move-to-small-business step; the request carries no data and errors
        /// throw.
        /// </summary>
        public void PatchMoveToSmallBusiness()
        {
            PrinterManagerBridge pmBridge = new PrinterManagerBridge(ip, port);
            var request = new PatchMoveToSmallBusinessRequest();
            var response = pmBridge.PatchMoveToSmallBusiness(request);
            ThrowIfException(response);
        }

        #endregion public methods
    }
}
