/*
 * Handles management AJAX requests about printer queues, and each returns a JObject holding either
 * the result or an error or warning built by WebTools. The SNMP handlers share one path: they turn
 * the "oid" argument into a queue, require a direct queue, and then take the printer address from
 * the stored IpAddress or, when that is empty and auto-detection is on, from GetIpFor. Only then
 * do they query the device through Snmp. The list handlers ask a monitor's PrinterManagerConnector
 * for its queue names and drop those already stored for that monitor. The last handler creates
 * EbxDirect queues for a device and then pushes them to their monitors, one call per monitor.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    internal sealed partial class AjaxQueuePage
    {
        /// <summary>
        /// Builds a JSON summary of what the printer reports over plain SNMP. Unknown queue,
        /// non-direct queue and disabled SNMP are logged and returned as errors. A missing address
        /// or a silent device gives a warning and is not logged.
        /// </summary>
        public JObject QueueShowSnmpValues(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            IQueue q;
            if ((q = DataBase.QueueFactory.FindByOID(oid)) == null) {
                Logger.Management().Error("Queue not found");
                return WebTools.CreateErrorJson("Queue not found");
            }
            if (q.DirectOrNull == null) {
                Logger.Management().Error("Queue is not a direct queue");
                return WebTools.CreateErrorJson("Queue is not a direct queue");
            }
            IDirectQueue queue = q.DirectOrNull;
            if (!queue.IsSnmpEnabled) {
                Logger.Management().Error(q.Name, new object[] { "SNMP disabled for printer" });
                return WebTools.CreateErrorJson(Text.GetText("queue.snmp.show.values.error.not_enabled"));
            }
            // ipAddress starts as null so that, when auto-detection is off or GetIpFor yields an
            // empty value, the check below returns the "enter address manually" warning before any
            // SNMP traffic.
            string ipAddress = null;
            if (string.IsNullOrEmpty(queue.IpAddress)) {
                if (queue.AutoDetectIp) {
                    ipAddress = GetIpFor(q, true);
                }
                if (string.IsNullOrEmpty(ipAddress)) {
                    return WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                }
            } else {
                ipAddress = queue.IpAddress;
            }
            Snmp snmp = new Snmp(ipAddress);
            // TestSnmp is called without a table ID here, so it reads the generic counters shown
            // below and not a vendor table.
            TestSnmpData testData = snmp.TestSnmp();
            // The device counts as reachable if it reported a description or a model; only when
            // both are empty is the reply treated as no connection.
            if (string.IsNullOrEmpty(testData.DeviceDesc) && string.IsNullOrEmpty(testData.Model)) {
                return WebTools.CreateWarningJson(Text.GetText("queue.snmp.test.no_connection"));
            }
            JObject json = new JObject();
            json.Add("description", testData.DeviceDesc);
            json.Add("model", testData.Model);
            json.Add("brand", testData.Brand.ToString());
            // The "counters" key is added only when counters were found, so the client must handle
            // its absence; status fields are returned in either case.
            if (testData.FoundCounters) {
                JObject counters = new JObject();
                JObject countersSnmp = new JObject();
                countersSnmp.Add("bw", testData.SnmpCounter.BW);
                // For a queue flagged as a BwPrinter, every colour value is forced to 0 whatever
                // the device reports: a raw COLOR of 120 is sent as 0, while BW and TOTAL pass
                // through unchanged.
                countersSnmp.Add("color", queue.BwPrinter ? 0 : testData.SnmpCounter.COLOR);
                counters.Add("snmp", countersSnmp);
                JObject countersRaw = new JObject();
                countersRaw.Add("total", testData.RawSnmpCounter.TOTAL);
                countersRaw.Add("bw", testData.RawSnmpCounter.BW);
                countersRaw.Add("color", queue.BwPrinter ? 0 : testData.RawSnmpCounter.COLOR);
                countersRaw.Add("two_color", queue.BwPrinter ? 0 : testData.RawSnmpCounter.TWO_COLOR);
                countersRaw.Add("low_color", queue.BwPrinter ? 0 : testData.RawSnmpCounter.LOW_COLOR);
                counters.Add("raw", countersRaw);
                json.Add("counters", counters);
            }
            json.Add("isReady", testData.IsReady);
            json.Add("status", testData.Status);
            // "statusErrors" is added only when there is at least one error, so an empty list
            // never appears in the JSON.
            if (testData.StatusErrors.Count > 0) {
                json.Add("statusErrors", new JArray(testData.StatusErrors));
            }
            return json;
        }

        /// <summary>
        /// Reads the counters of the SNMP table configured on the queue and returns them for a test
        /// display. The queue checks match QueueShowSnmpValues, but with auto-detection on, the
        /// address from GetIpFor is used as returned.
        /// </summary>
        public JObject QueueTestSnmpTable(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            IQueue q;
            if ((q = DataBase.QueueFactory.FindByOID(oid)) == null) {
                Logger.Management().Error("Queue not found");
                return WebTools.CreateErrorJson("Queue not found");
            }
            if (q.DirectOrNull == null) {
                Logger.Management().Error("Queue is not a direct queue");
                return WebTools.CreateErrorJson("Queue is not a direct queue");
            }
            IDirectQueue queue = q.DirectOrNull;
            if (!queue.IsSnmpEnabled) {
                Logger.Management().Error("Queue is not accounted via snmp");
                return WebTools.CreateErrorJson(Text.GetText("queue.snmp.show.values.error.not_enabled"));
            }
            string ipAddress;
            if (string.IsNullOrEmpty(queue.IpAddress)) {
                if (queue.AutoDetectIp) {
                    ipAddress = GetIpFor(q, true);
                } else {
                    return WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                }
            } else {
                ipAddress = queue.IpAddress;
            }
            // The queue must have an SNMP table assigned; a null table ID gives a warning before
            // the device is contacted.
            if (DataBase.Oid.IsNull(queue.SnmpTableID)) {
                return WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.snmp_table"));
            }
            Snmp snmp = new Snmp(ipAddress);
            // Passing SnmpTableID makes TestSnmp fill the table-specific counters (print, copy,
            // fax, scan) read below; brand is not part of this response.
            TestSnmpData testData = snmp.TestSnmp(queue.SnmpTableID);
            if (string.IsNullOrEmpty(testData.DeviceDesc) && string.IsNullOrEmpty(testData.Model)) {
                return WebTools.CreateWarningJson(Text.GetText("queue.snmp.test.no_connection"));
            }
            JObject json = new JObject();
            json.Add("description", testData.DeviceDesc);
            json.Add("model", testData.Model);
            // Unlike QueueShowSnmpValues, missing counters turn the whole answer into a warning,
            // so no status is returned when the table does not match the device.
            if (testData.FoundCounters) {
                JObject counters = new JObject();
                JObject countersRaw = new JObject();
                countersRaw.Add("print_a4", testData.RawSnmpCounter.PRINT_A4);
                countersRaw.Add("print_a4_color", testData.RawSnmpCounter.PRINT_A4_COLOR);
                countersRaw.Add("print_a3", testData.RawSnmpCounter.PRINT_A3);
                countersRaw.Add("print_a3_color", testData.RawSnmpCounter.PRINT_A3_COLOR);
                countersRaw.Add("copy_a4", testData.RawSnmpCounter.COPY_A4);
                countersRaw.Add("copy_a4_color", testData.RawSnmpCounter.COPY_A4_COLOR);
                countersRaw.Add("copy_a3", testData.RawSnmpCounter.COPY_A3);
                countersRaw.Add("copy_a3_color", testData.RawSnmpCounter.COPY_A3_COLOR);
                countersRaw.Add("receive_fax", testData.RawSnmpCounter.RECEIVEFAX);
                countersRaw.Add("send_fax", testData.RawSnmpCounter.SENDFAX);
                countersRaw.Add("scan4net", testData.RawSnmpCounter.SCAN4NET);
                countersRaw.Add("scan4mail", testData.RawSnmpCounter.SCAN4MAIL);
                // The table counters are sent under the "snmp" key even though they come from
                // RawSnmpCounter.
                counters.Add("snmp", countersRaw);
                json.Add("counters", counters);
            } else {
                return WebTools.CreateWarningJson("Selected SNMP table is not supported on this queue");
            }
            json.Add("isReady", testData.IsReady);
            json.Add("status", testData.Status);
            if (testData.StatusErrors.Count > 0) {
                json.Add("statusErrors", new JArray(testData.StatusErrors));
            }
            return json;
        }

        public JObject QueueTestIppUrl(WebRequestArguments args)
        {
            Lang lang = Core.App.Config.Language;
            JObject json = new JObject();
            string ippURL = args.GetString("url");
            try {
                IMonitor monitor = DataBase.MonitorFactory.FindByIP("127.0.0.1");
                string realURL = new PrinterManagerConnector(monitor.IpAddress, monitor.Port).TestIpp(ippURL);
                if (realURL.Equals("NO IPP")) {
                    return WebTools.CreateErrorJson(Text.GetText("queue.error.no.ipp.connection", lang));
                }
                json.Add("value", realURL);
            } catch (Exception e) {
                return WebTools.CreateErrorJson(e.Message);
            }
            return json;
        }

        /// <summary>
        /// Sends the queue's delete command to the printer over SNMP with the write community to
        /// remove suspended jobs, and echoes the device's answer as "response". SNMP being enabled
        /// is not checked here, only that an address and a command exist.
        /// </summary>
        public JObject QueueDeleteSuspendedJobs(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            IQueue q;
            if ((q = DataBase.QueueFactory.FindByOID(oid)) == null) {
                Logger.Management().Error("Queue not found");
                return WebTools.CreateErrorJson("Queue not found");
            }
            if (q.DirectOrNull == null) {
                Logger.Management().Error("Queue is not a direct queue");
                return WebTools.CreateErrorJson("Queue is not a direct queue");
            }
            IDirectQueue queue = q.DirectOrNull;
            string ipAddress;
            if (string.IsNullOrEmpty(queue.IpAddress)) {
                if (queue.AutoDetectIp) {
                    ipAddress = GetIpFor(q, true);
                } else {
                    return WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                }
            } else {
                ipAddress = queue.IpAddress;
            }
            // The address is resolved before this check, so a queue with neither an address nor
            // auto-detection gets the address warning first.
            if (string.IsNullOrEmpty(queue.DeleteCommand)) {
                return WebTools.CreateWarningJson("No delete command found");
            }
            string command = queue.DeleteCommand;
            Snmp snmp = new Snmp(ipAddress);
            string response = snmp.DeleteSuspendedJobs(command, queue.WriteCommunity);
            // A null or empty answer from DeleteSuspendedJobs is the only failure signal; any text
            // counts as success.
            if (string.IsNullOrEmpty(response)) {
                return WebTools.CreateErrorJson("Cant delete suspended jobs");
            }
            return new JObject {{ "response", response }};
        }

        /// <summary>
        /// Lists the paper formats that have no price on a direct queue yet, for the "add price"
        /// dialog. It returns "formats" when at least one is free, or a localized "message" when
        /// every format is priced. A parse or lookup exception is logged and returned as an error.
        /// </summary>
        public JObject QueueGetAvailableFormats(WebRequestArguments args)
        {
            Lang lang = Core.App.Config.Language;
            try {
                string oidStr = args.GetStringValue("oid");
                IQueue q = null;
                if (!string.IsNullOrEmpty(oidStr)) {
            	    q = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(oidStr));
                    if (q != null) {
                        // Only the two direct types (Direct, IppDirect) qualify. Any other type gets the "not
                        // direct" error even when DirectOrNull is set.
                        if (q.Type == QueueType.Direct || q.Type == QueueType.IppDirect) {
                            if (q.DirectOrNull != null) {
                                JArray lstFormats = new JArray();
                                SortedList<PaperFormat, IDirectQueuePrice> lstPrices = q.DirectOrNull.Prices;
                                // Walks every PaperFormat value in enum order, skips Unknown, and
                                // adds by enum name each format that is not already a key in
                                // Prices.
                                foreach(PaperFormat it in Enum.GetValues(typeof(PaperFormat))) {
                                    if (it != PaperFormat.Unknown) {
                                        if (!lstPrices.ContainsKey(it)) {
                                            lstFormats.Add(it.ToString());
                                        }
                                    }
                                }
                                if (lstFormats.Count > 0) {
                                    return new JObject {{ "formats", lstFormats }};
                                }
						        return new JObject {{ "message", Text.GetText("queue.box.prices.add.no.formats", lang) }};
                            }
                        }
                        // Reached for any non-direct type, and also for a direct type whose
                        // DirectOrNull is null.
                        Logger.Management().Error(string.Format("[{0}] queue '{1}' is not Direct ({2})", execUser, q.Name, q.Oid.ToString()));
                        return WebTools.CreateErrorJson(Text.GetText("queue.error.not.direct", lang));
                    }
                }
                // Reached both when the "oid" argument is empty and when no queue has that OID.
                Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, oidStr));
                return WebTools.CreateErrorJson("unknown queue");
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }
        
        /// <summary>
        /// Returns the queue names a monitor's PrinterManager reports that are not yet stored in
        /// the database for that monitor, i.e. the queues that can still be added. An empty or
        /// unknown monitor OID gives an "unknown monitor" error.
        /// </summary>
        public JObject QueueGetAvailableQueuesForMonitor(WebRequestArguments args)
        {
            Lang l = Core.App.Config.Language;
            try {
                string monitorOid = args.GetStringValue("oid");
                if (!string.IsNullOrEmpty(monitorOid)) {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(monitorOid));
                    if (monitor != null) {
                        List<IQueue> dbQueues = DataBase.QueueFactory.GetAllForMonitor(monitor.Oid);
                        PrinterManagerConnector pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                        List<string> lstQueues = pmc.GetQueueList();
                        // Names are matched by exact, case-sensitive string equality. Remove drops
                        // only the first match, so a name reported twice by the monitor still
                        // appears once in the result.
                        foreach(var it in dbQueues) {
                            if (lstQueues.Contains(it.Name)) {
                                lstQueues.Remove(it.Name);
                            }
                        }
                        return new JObject {{ "queues", new JArray(lstQueues) }};
                    }
                }
                Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, monitorOid));
                return WebTools.CreateErrorJson("unknown monitor");
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Does the same filtering as QueueGetAvailableQueuesForMonitor for every monitor in the
        /// database and tags each free queue with its monitor's host name, OID and IP. One
        /// exception, such as an unreachable monitor, aborts the whole call with an error, so no
        /// partial list is returned.
        /// </summary>
        public JObject QueueGetAllAvailableQueues()
        {
            Lang l = Core.App.Config.Language;
            List<string> queues = new List<string>();
            JArray jsonQueues = new JArray();
            try {
                List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
                foreach(var m in monitors) {
                    List<IQueue> dbQueues = DataBase.QueueFactory.GetAllForMonitor(m.Oid);
                    PrinterManagerConnector pmc = new PrinterManagerConnector(m.IpAddress, m.Port);
                    // The list is replaced for each monitor, so names from one monitor never
                    // filter another's.
                    queues = pmc.GetQueueList();
                    foreach(var q in dbQueues) {
                        if (queues.Contains(q.Name)) {
                            queues.Remove(q.Name);
                        }
                    }
                    foreach(var q in queues) {
                        JObject jq = new JObject();
                        jq.Add("queueName", q);
                        jq.Add("monitorName", m.HostName);
                        jq.Add("monitorOid", m.Oid.ToString());
                        jq.Add("monitorIp", m.IpAddress);
                        jsonQueues.Add(jq);
                    }
                }
                return new JObject {{ "queues", jsonQueues }};
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Creates EbxDirect queues for the device named by "oid" from "names", a pipe-separated
        /// list of "host\queue" entries. For example, "h1\q1|h2\q2" yields two queues, on the
        /// monitors with host names h1 and h2. It returns every EBX queue of the device that has no
        /// IPP queue, each with a hint naming its monitor.
        /// </summary>
        public JObject QueueDoAddEbxQueue(WebRequestArguments args)
        {
            Lang lang = Core.App.Config.Language;
            try {
                JArray jsonResult = new JArray();
                List<IMonitor> lstMonitors = DataBase.MonitorFactory.GetAll();
                string oid = args.GetStringValue("oid");
                string device = args.GetStringValue("device");
                if (!string.IsNullOrEmpty(oid)) {
                    IDevice ebxDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));
                    if (ebxDevice != null) {
                        string[] arrQueueHost = args.GetStringValue("names").Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (arrQueueHost.Length < 1) {
                            Logger.Management().Error(string.Format("[{0}] queue array was empty: {1}", execUser, arrQueueHost));
                            return WebTools.CreateErrorJson("No valid queue names found");
                        }
                        int entryCount = arrQueueHost.Length;
                        List<IQueue> newQueues = new List<IQueue>();
                        IMonitor monitor = null;
                        foreach (var item in arrQueueHost) {
                            // The entry is split twice on backslashes. An entry without a second
                            // part makes index [1] throw, and the outer catch turns that into an
                            // error response.
                            string hostName = item.Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
                            string queueName = item.Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
                            monitor = DataBase.MonitorFactory.FindByHostName(hostName);
                            // Demo mode returns on the first entry, before any queue is created.
                            if (Installation.LicenseMode == Installation.Mode.Demo) {
                                Logger.Management().Error(string.Format("[{0}] tried to add queues in DEMO mode", execUser));
						        return WebTools.CreateErrorJson(Text.GetText("queue.box.add.type.no.more.license", lang) + " (DEMO)");
                            }
                            // Licenses are refreshed and queues recounted for every entry, so the
                            // limit is checked again before each creation. Only Direct and
                            // IppDirect queues count toward it.
                            DataBase.QueueFactory.UpdateLicenses();
                            int queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect).Count();
                            int licQueues = Installation.LicenseMode == Installation.Mode.Licensed ? Installation.Queues : Installation.MaxQueuesInTrial;
            				// The free slot count is the licensed queue count, or the trial
            				// maximum when not licensed, minus the existing counted queues; with
            				// 10 allowed and 10 present, slotCalc is 0 and the call stops with a
            				// license error.
            				int slotCalc = licQueues - queues;
                            if (slotCalc <= 0) {
                                return WebTools.CreateErrorJson(Text.GetText("queue.box.add.type.no.more.license"));
                            }
                            // Each new queue copies the device's OID as its target, plus the
                            // device's fallback queue and failed-job notification setting.
                            IQueue newQ = DataBase.QueueFactory.Create(monitor, queueName, QueueType.EbxDirect);
                            newQueues.Add(newQ);
                            newQ.TargetDeviceID = ebxDevice.Oid;
                            newQ.DirectOrNull.FallbackQueueID = ebxDevice.FallbackQueueID;
                            newQ.DirectOrNull.NotifyUserAboutFailedJobs = ebxDevice.NotifyUserAboutFailedJobs;
                        }
                        if (entryCount > 0 && newQueues.Count > 0) {
                            try {
                                // New queues are grouped by MonitorID so that each monitor gets
                                // one ChangeMonitoring call with all of its new queues. The
                                // monitor's address comes from the list read at the start. A
                                // failure for one monitor is logged and the remaining groups are
                                // still sent.
                                foreach (var group in newQueues.GroupBy(nq => nq.MonitorID)) {
                                    try {
                                        IMonitor target = lstMonitors.FirstOrDefault(mon => mon.Oid.Equals(group.Key));
                                        new PrinterManagerConnector(target.IpAddress, target.Port).ChangeMonitoring(group.ToList());
                                    } catch(Exception ge) {
                                        Logger.General().Error((string)null, ge);
                                    }
                                }
                            } catch(Exception e) {
                                Logger.General().Error((string)null, e);
                            }
							// monitor holds the monitor of the last entry, so only that host name
							// appears in this log line even when entries span several monitors.
							Logger.Management().Info(string.Format("[{0}] monitor '{1}': add ebx queues > '{2}'", execUser, monitor.HostName, string.Join(", ", arrQueueHost)));
                            // The result covers all EBX queues of the device, not just the ones
                            // created now, as long as IppQueue is empty; the hint is added only
                            // when the queue's monitor is in the list.
                            List<IQueue> deviceQueues = DataBase.QueueFactory.GetAllEbxForSolvimexDevice(ebxDevice.Oid);
                            foreach (var item in deviceQueues) {
                                if (string.IsNullOrEmpty(item.IppQueue)) {
                                    JObject queueJson = new JObject();
                                    queueJson.Add("oid", item.Oid.ToString());
                                    queueJson.Add("name", item.Name);
                                    foreach (IMonitor m in lstMonitors) {
                                        if (m.Oid.Equals(item.MonitorID)) {
                                            queueJson.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", Core.App.Config.Language), item.Name, m.HostName, m.IpAddress));
                                            break;
                                        }
                                    }
                                    jsonResult.Add(queueJson);
                                }
                            }
                            return new JObject {{ "queues", jsonResult }};
                        }
                        Logger.Management().Error(string.Format("[{0}] queue array was empty: {1}", execUser, arrQueueHost));
                        return WebTools.CreateErrorJson("No valid queue names found");
                    }
                }
                // Reached when the "oid" argument is empty or no device has that OID.
                Logger.Management().Error(string.Format("[{0}] unknown Device BsonId '{1}'", execUser, oid));
                return WebTools.CreateErrorJson("unknown device");
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }
    }
}
