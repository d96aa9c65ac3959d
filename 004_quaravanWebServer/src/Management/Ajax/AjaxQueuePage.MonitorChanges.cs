/*
 * Handles management Ajax requests for print queues and their monitors. Each method reads
 * WebRequestArguments and returns a JObject, which is either a result object or, on most failures,
 * an error, warning or success message built by WebTools. Records are looked up through the
 * DataBase factories by OIDs parsed from request strings. Removals delete jobs first and then
 * queue records, and the Ebx variant also tells the monitor's PrinterManagerConnector to stop
 * monitoring or refresh its IPP queues. Port and IPP changes run on a background thread that talks
 * to the monitor, so the response returns before that work finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Terminal;
using quaravan.Core.App;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Cloud;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.Core.Util;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;

namespace quaravan.WebServer.Management.Ajax
{
    internal sealed partial class AjaxQueuePage
    {
        /// <summary>
        /// Removes Ebx queues in one of two modes, chosen by the "queues" argument. With a list of
        /// queue OIDs it removes exactly those and returns the device's remaining non-IPP Ebx
        /// queues. Without the list it removes every IPP-bound Ebx queue of the device given by
        /// "oid". Both modes need a known device, otherwise the answer is "unknown device".
        /// </summary>
        public JObject QueueDoRemoveEbxQueue(WebRequestArguments args)
        {
            var language = Config.Language;
            try
            {
                var deviceOidValue = args.GetStringValue("oid");
                var queueOidsValue = args.GetStringValue("queues");
                var oidList = new List<OID>();
                var returnList = new Newtonsoft.Json.Linq.JArray();

                if (!string.IsNullOrEmpty(queueOidsValue))
                {
                    var queues = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queueOidsValue));
                    IDevice device = null;

                    // The queue list is only acted on when the device resolves. An empty or
                    // unknown device OID skips all removal and falls through to the "unknown
                    // device" error below.
                    if (!string.IsNullOrEmpty(deviceOidValue))
                    {
                        if ((device = DataBase.DeviceFactory.FindByOID(Oid.Parse(deviceOidValue))) != null)
                        {
                            IMonitor monitor = null;
                            // Per queue, jobs are deleted and monitoring is stopped at once, but
                            // the queue records are only deleted after the loop, through oidList.
                            // A missing monitor returns from inside the loop, so queues handled
                            // before it keep their records although their jobs are gone and their
                            // monitoring is stopped.
                            foreach (IQueue queue in queues)
                            {
                                if ((monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID)) != null)
                                {
                                    Logger.Management().Info(string.Format("[{0}] remove queue '{1}'", execUser, queue.Name));

                                    var jobs = DataBase.JobFactory.GetAllForQueue(queue);
                                    if (jobs.Count > 0)
                                    {
                                        Logger.Management().Info(string.Format("[{0}] delete {1} jobs", execUser, jobs.Count));
                                        // Jobs go through JobRemover with DeletedByPolicy and
                                        // without a source log, before monitoring stops.
                                        new JobRemover().DeleteJobsNoSourceLog(jobs, EcoReason.DeletedByPolicy);
                                    }

                                    // The connector is addressed by the monitor's IP and port, so
                                    // each queue is stopped on the monitor named by its own
                                    // MonitorID.
                                    var pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                                    pmc.StopMonitoring(queue);
                                    oidList.Add(queue.Oid);
                                }
                                else
                                {
                                    Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, queue.MonitorID));
                                    return WebTools.CreateErrorJson("unknown monitor");
                                }
                            }

                            // One batched delete covers all queues that passed the loop.
                            DataBase.QueueFactory.Delete(oidList);

                            // Monitors are loaded once and matched in memory below, instead of one
                            // lookup per reported queue.
                            var monitors = DataBase.MonitorFactory.GetAll();
                            // The device's queues are read after the delete, so removed queues no
                            // longer appear in the response.
                            var deviceQueues = DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid);

                            foreach (var queue in deviceQueues)
                            {
                                // Only queues with an empty IppQueue are reported back.
                                if (string.IsNullOrEmpty(queue.IppQueue))
                                {
                                    JObject objToAdd = new Newtonsoft.Json.Linq.JObject();
                                    objToAdd.Add("oid", queue.Oid.ToString());
                                    objToAdd.Add("name", queue.Name);

                                    // The hint gets the queue name, monitor host name and monitor
                                    // IP as format arguments 0, 1 and 2. If no monitor matches
                                    // MonitorID, the entry is still returned, just without a
                                    // "hint" key.
                                    foreach (var monitorOfList in monitors)
                                    {
                                        if (monitorOfList.Oid.Equals(queue.MonitorID))
                                        {
                                            objToAdd.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", Config.Language), queue.Name, monitorOfList.HostName, monitorOfList.IpAddress));
                                            break;
                                        }
                                    }

                                    returnList.Add(objToAdd);
                                }
                            }

                            // The response holds an array of objects with oid, name and, where
                            // found, hint. The array is empty when the device has no non-IPP Ebx
                            // queue left.
                            return new JObject { { "queues", returnList } };
                        }
                    }

                    Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, deviceOidValue));
                    return WebTools.CreateErrorJson("unknown device");
                }
                else
                {
                    // Without a queue list, the device OID alone selects the work: every Ebx queue
                    // of that device with a non-empty IppQueue is removed.
                    IDevice device = null;

                    if (!string.IsNullOrEmpty(deviceOidValue))
                    {
                        if ((device = DataBase.DeviceFactory.FindByOID(Oid.Parse(deviceOidValue))) != null)
                        {
                            var deviceQueues = DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid);
                            IMonitor monitor = null;
                            foreach (var queue in deviceQueues)
                            {
                                // Queues without an IppQueue value are left untouched in this
                                // mode.
                                if (!string.IsNullOrEmpty(queue.IppQueue))
                                {
                                    if ((monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID)) != null)
                                    {
                                        Logger.Management().Info(string.Format("[{0}] remove queue '{1}'", execUser, queue.Name));

                                        var jobs = DataBase.JobFactory.GetAllForQueue(queue);
                                        if (jobs.Count > 0)
                                        {
                                            Logger.Management().Info(string.Format("[{0}] delete {1} jobs", execUser, jobs.Count));
                                            new JobRemover().DeleteJobsNoSourceLog(jobs, EcoReason.DeletedByPolicy);
                                        }

                                        // oidList keeps entries from earlier iterations, so each
                                        // Delete call here receives all IPP queues removed so far
                                        // in this request, not just the current one.
                                        oidList.Add(queue.Oid);
                                        DataBase.QueueFactory.Delete(oidList);

                                        // UpdateIppQueues runs once per removed queue, after that
                                        // queue's record has been deleted.
                                        var pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                                        pmc.UpdateIppQueues();
                                    }
                                    else
                                    {
                                        Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, queue.MonitorID));
                                        // Returning here stops the loop, and queues removed
                                        // earlier in it stay removed.
                                        return WebTools.CreateErrorJson("unknown monitor");
                                    }
                                }
                            }

                            // The caller gets an empty ebx_ipp_queue value, also when the device
                            // had no IPP queue to remove.
                            return new JObject { { "ebx_ipp_queue", "" } };
                        }
                        Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, deviceOidValue));
                        return WebTools.CreateErrorJson("unknown device");
                    }
                    // Reached when no device OID was passed.
                    Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, deviceOidValue));
                    return WebTools.CreateErrorJson("unknown device");
                }

            }
            catch (Exception e)
            {
                // Any exception thrown above ends as an error JSON that carries the exception
                // message.
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Clones the direct prices of the queue given by "oid" and reports how many were cloned.
        /// For a queue whose DirectOrNull is null nothing is cloned, and the success message still
        /// shows 0.
        /// </summary>
        public JObject QueueDoClonePrices(WebRequestArguments args)
        {
            var language = Config.Language;
            try
            {
                string oidValue = args.GetStringValue("oid");
                IQueue sourceQueue = DataBase.QueueFactory.FindByOID(Oid.Parse(oidValue));

                int clonedPricesCount = 0;
                if (sourceQueue.DirectOrNull != null)
                {
                    clonedPricesCount = DataBase.QueueFactory.CloneDirectPrices(sourceQueue);
                }

                // The count from CloneDirectPrices fills placeholder 0, so 12 cloned prices yield
                // the message with 12. This text lookup passes no language argument.
                return WebTools.CreateSuccessJson(string.Format(Text.GetText("queue.prices.table.clone.success"), clonedPricesCount));
            }
            catch (Exception e)
            {
                // An unknown OID leaves sourceQueue null, and reading DirectOrNull on it throws;
                // that exception ends up here as an error JSON.
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Removes a monitor together with all of its queues and their jobs, then the monitor
        /// record itself. It stops at the first queue that a mobile release, netcard or DalvoVia
        /// terminal still targets. Queues are deleted as the loop reaches them, so a refusal on a
        /// later queue leaves the earlier queues deleted and the monitor in place.
        /// </summary>
        public JObject QueueDoRemoveMonitor(WebRequestArguments args)
        {
            Lang language = Config.Language;
            try
            {
                string oidValue = args.GetStringValue("oid");
                IMonitor monitor = DataBase.MonitorFactory.FindByOID(Oid.Parse(oidValue));

                // An empty OID or an unknown monitor returns an empty JObject rather than an
                // error.
                if (!string.IsNullOrEmpty(oidValue) && monitor != null)
                {
                    // Queues are handled one at a time, and each accepted queue is deleted with
                    // its jobs before the next one is checked.
                    foreach (var queue in DataBase.QueueFactory.GetAllForMonitor(monitor.Oid))
                    {
                        if (queue != null)
                        {
                            var isNetCard = false;
                            var isMobileRelease = false;
                            var isDalvovia = false;
                            INetcard netCard = null;
                            IMobileRelease mobileRelease = null;
                            IDalvoVia dalvoVia = null;

                            // Only these three queue types are checked for mobile release, netcard
                            // and DalvoVia references. Queues of any other type are removed without
                            // the check.
                            if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect || queue.Type == QueueType.EbxDirect)
                            {
                                // All three lookups run for a checked queue, even when an earlier
                                // one has already matched.
                                mobileRelease = DataBase.MobileReleaseFactory.FindOneByTargetqueue(queue.Oid);
                                isMobileRelease = mobileRelease != null;

                                netCard = DataBase.NetcardFactory.FindOneByTargetqueue(queue.Oid);
                                isNetCard = netCard != null;

                                dalvoVia = DataBase.DalvoViaFactory.FindOneByTargetqueue(queue.Oid);
                                isDalvovia = dalvoVia != null;
                            }

                            if (!isNetCard && !isMobileRelease && !isDalvovia)
                            {
                                if (monitor != null)
                                {
                                    Logger.Management().Info(string.Format("[{0}] remove queue '{1}'", execUser, queue.Name));

                                    // Jobs here are deleted straight through JobFactory.Delete,
                                    // without JobRemover or a reason. The monitor's
                                    // PrinterManagerConnector is not contacted in this method.
                                    List<IJob> jobsFromQueue = DataBase.JobFactory.GetAllForQueue(queue);
                                    List<IJob> jobsToDelete = new List<IJob>();

                                    if (jobsFromQueue.Count > 0)
                                    {
                                        foreach (var job in jobsFromQueue)
                                        {
                                            Logger.Management().Info(string.Format("[{0}] delete {1} jobs", execUser, jobsFromQueue.Count));
                                            jobsToDelete.Add(job);
                                        }

                                        DataBase.JobFactory.Delete(jobsToDelete);
                                    }

                                    // Each queue is deleted on its own as soon as its jobs are
                                    // gone, which is why a later refusal does not undo it.
                                    DataBase.QueueFactory.Delete(new List<OID> { queue.Oid });

                                    continue;
                                }
                                Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, queue.MonitorID));
                                return WebTools.CreateErrorJson("unknown monitor");
                            }
                            else
                            {
                                // When several references exist, the message names only one,
                                // checked in the order mobile release, netcard, DalvoVia terminal.
                                // Its format arguments are the queue name and then the mobile
                                // release name, netcard IP or terminal IP.
                                Logger.Management().Error(string.Format("[{0}] queue '{1}' is in use", execUser, queue.Name));
                                if (isMobileRelease)
                                    return WebTools.CreateErrorJson(String.Format(Text.GetText("queue.box.queue.remove.in.use.mobile", language), queue.Name, mobileRelease.Name));
                                else if (isNetCard)
                                    return WebTools.CreateErrorJson(String.Format(Text.GetText("queue.box.queue.remove.in.use.netcard", language), queue.Name, netCard.IpAddress));
                                else
                                    return WebTools.CreateErrorJson(String.Format(Text.GetText("queue.box.queue.remove.in.use.terminal", language), queue.Name, dalvoVia.TerminalIp));
                            }
                        }
                        else
                        {
                            // The logged id is the monitor OID from the request, since there is no
                            // queue to take one from.
                            Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, oidValue));
                            return WebTools.CreateErrorJson("unknown queue");
                        }
                    }

                    // Reached only when every queue passed the check. The response echoes the
                    // removed monitor's OID.
                    DataBase.MonitorFactory.Delete(monitor.Oid);
                    return new JObject { { "monitor", monitor.Oid.ToString() } };
                }
                return new JObject();
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }


        /// <summary>
        /// Only Direct and IppDirect queues are switched. EbxDirect queues
        /// keep their setting.
        /// </summary>
        public JObject QueueEnableSnmpForAll(WebRequestArguments webargs)
        {
            // There is no try/catch here, so an exception from the factory or from the property
            // setter reaches the caller instead of becoming error JSON.
            foreach (var queue in DataBase.QueueFactory.GetAll().FindAll(q => (q.Type == QueueType.Direct || q.Type == QueueType.IppDirect)))
            {
                queue.DirectOrNull.IsSnmpAccounted = true;
            }
            // The response is a fixed acknowledgement and does not say how many queues were
            // changed.
            return new JObject {
                {"snmp_enabled_for_all", "ok"}
            };
        }

        /// <summary>
        /// Mirrors QueueEnableSnmpForAll with the same type filter, setting IsSnmpAccounted to
        /// false.
        /// </summary>
        public JObject QueueDisableSnmpForAll(WebRequestArguments webargs)
        {
            foreach (var queue in DataBase.QueueFactory.GetAll().FindAll(q => (q.Type == QueueType.Direct || q.Type == QueueType.IppDirect)))
            {
                queue.DirectOrNull.IsSnmpAccounted = false;
            }
            return new JObject {
                {"snmp_disabled_for_all", "ok"}
            };
        }

        /// <summary>
        /// Only resolves the queue. The field changes and the response come from
        /// QueueChanger.DoChange, which gets the same arguments.
        /// </summary>
        public JObject QueueDoChangeQueue(WebRequestArguments webArgs)
        {
            // GetOID reads the OID directly, unlike the string-then-Oid.Parse pattern in the other
            // handlers.
            var oid = webArgs.GetOID("oid");
            var queue = DataBase.QueueFactory.FindByOID(oid);
            if (queue == null)
            {
                Logger.Management().Error(string.Format("[{0}] unknown queue id '{1}'", execUser, oid));
                return WebTools.CreateErrorJson("unknown queue");
            }

            var qc = new QueueChanger(queue, execUser);

            return qc.DoChange(webArgs);
        }

        /// <summary>
        /// Requests a new port for a monitor. The monitor carries out the change through
        /// PrinterManagerConnector on a background thread.
        /// </summary>
        public JObject QueueDoChangeMonitorPort(WebRequestArguments args)
        {
            Lang language = Config.Language;
            try
            {
                string monitorOid = args.GetStringValue("monitor");
                if (!string.IsNullOrEmpty(monitorOid))
                {
                    IMonitor monitor;
                    if ((monitor = DataBase.MonitorFactory.FindByOID(Oid.Parse(monitorOid))) != null)
                    {
                        string s_port = args.GetStringValue("port");
                        int port = 0;
                        // A missing or non-numeric port leaves 0. Any value of 0 or below skips
                        // the change but still returns the current port, and no upper bound is
                        // checked here.
                        int.TryParse(s_port, out port);

                        if (port > 0)
                        {
                            // The thread captures monitor and port. It is started and not joined,
                            // so the response below does not wait for ChangePort.
                            var t = new System.Threading.Thread(() =>
                            {
                                try
                                {
                                    Logger.Management().Info(string.Format("[{0}] monitor '{1}': Port > " + port, execUser, monitor.HostName));
                                    // The connector is opened with the monitor's current port and
                                    // is told the new one through ChangePort.
                                    var pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                                    pmc.ChangePort(monitor, port);
                                }
                                catch (Exception ex)
                                {
                                    // Failures inside the thread only reach the general log, keyed
                                    // by the monitor IP, and never reach the HTTP caller.
                                    Logger.General().Error(monitor.IpAddress, ex.Message);
                                }
                            })
                            { Name = SmallBusiness.GetNameForThread() };
                            t.Start();
                        }
                        // monitor.Port is read when this line runs, so it is the value this object
                        // holds at that moment and need not show the new port yet.
                        return new JObject { { "port", monitor.Port } };
                    }
                    Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, monitorOid));
                    return WebTools.CreateErrorJson("unknown monitor");
                }
                // Reached when the monitor argument is empty; the message is the same as for an
                // unknown monitor.
                Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, monitorOid));
                return WebTools.CreateErrorJson("unknown monitor");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Changes a monitor's IPP port, IPPS port and external host name through
        /// PrinterManagerConnector.ChangeIppSetting, on a background thread.
        /// </summary>
        public JObject QueueDoChangeIppSettings(WebRequestArguments args)
        {
            Lang language = Config.Language;
            try
            {
                string monitorOid = args.GetStringValue("monitor");
                if (!string.IsNullOrEmpty(monitorOid))
                {
                    IMonitor monitor;
                    if ((monitor = DataBase.MonitorFactory.FindByOID(Oid.Parse(monitorOid))) != null)
                    {
                        string s_ippPort = args.GetStringValue("ippPort");
                        string s_ippsPort = args.GetStringValue("ippsPort");
                        string externalHostName = args.GetStringValue("externalHostName");

                        int ippPort = 0;
                        // Each port falls back to 0 when missing or invalid, and 0 is passed on as
                        // is to ChangeIppSetting together with the other values.
                        int.TryParse(s_ippPort, out ippPort);

                        int ippsPort = 0;
                        int.TryParse(s_ippsPort, out ippsPort);

                        // Work starts if either port is positive or the host name differs from the
                        // stored one. For example, ippPort "631" with an empty ippsPort gives 631
                        // and 0 and still starts the change.
                        if (ippPort > 0 || ippsPort > 0 || monitor.ExternalHostName != externalHostName)
                        {
                            var t = new System.Threading.Thread(() =>
                            {
                                try
                                {
                                    // The log line carries all three requested values.
                                    Logger.Management().Info(string.Format("[{0}] monitor '{1}': IppPort > " + ippPort + " IppsPort > " + ippsPort + " externalHostname > " + externalHostName, execUser, monitor.HostName));
                                    var pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                                    pmc.ChangeIppSetting(monitor, ippPort, ippsPort, externalHostName);
                                }
                                catch (Exception ex)
                                {
                                    // Errors in the thread go to the system log, not to the
                                    // response.
                                    Logger.System().Error(ex);
                                }
                            })
                            { Name = SmallBusiness.GetNameForThread() };
                            t.Start();

                            // The success answer is a wait message, since the change is still
                            // running.
                            return WebTools.CreateSuccessJson(Text.GetText("queue.box.change.wait_message"));
                        }
                        // With nothing to change, the stored IppPort is returned, and the IPPS
                        // port and host name are not echoed.
                        return new JObject { { "ipp_port", monitor.IppPort} };
                    }
                    Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, monitorOid));
                    return WebTools.CreateErrorJson("unknown monitor");
                }
                Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, monitorOid));
                return WebTools.CreateErrorJson("unknown monitor");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Reads the printer model by SNMP and stores it on the queue's direct settings.
        /// </summary>
        public JObject QueueDoGetModel(WebRequestArguments args)
        {
            try
            {
                var oidValue = args.GetStringValue("oid");

                IQueue queue = null;
                if (!String.IsNullOrEmpty(oidValue))
                {
                    if ((queue = DataBase.QueueFactory.FindByOID(Oid.Parse(oidValue))) != null)
                    {
                        // For a queue without direct settings, DirectOrNull is null and the next
                        // line throws; the catch turns that into the "no data" answer.
                        var direct = queue.DirectOrNull;
                        string ipAddress = null;
                        // The address is chosen in this order: the configured IpAddress; if that
                        // is empty and AutoDetectIp is set, GetIpFor(queue, true). Otherwise, or
                        // when detection yields nothing, a warning asks for manual entry and no
                        // SNMP call is made.
                        if (String.IsNullOrEmpty(direct.IpAddress))
                        {
                            if (direct.AutoDetectIp)
                            {
                                ipAddress = GetIpFor(queue, true);
                            }
                            if (String.IsNullOrEmpty(ipAddress))
                            {
                                return WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                            }
                        }
                        else
                        {
                            ipAddress = direct.IpAddress;
                        }
                        var snmp = new Snmp(ipAddress);
                        var model = snmp.GetModel();
                        // The model is stored as returned by SNMP, and both the log line and the
                        // response use that same value.
                        queue.DirectOrNull.Model = model;

                        Logger.Management().Info(string.Format("[{0}] queue {1}: Model > '{2}'", execUser, ipAddress, model));
                        return new JObject { { "direct_model", model } };
                    }
                }
                // Reached for an empty OID or an unknown queue.
                Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, oidValue));
                return WebTools.CreateErrorJson("unknown queue");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                // This error answer keeps the direct_model key, set to "no data", and adds
                // msg_state and msg_text fields instead of using WebTools.
                return new JObject { { "direct_model", "no data" }, { "msg_state", "error" }, { "msg_text", e.Message } };
            }
        }

        /// <summary>
        /// Uses the same address resolution as QueueDoGetModel, but reads the serial number and
        /// writes it to Serial on the direct settings.
        /// </summary>
        public JObject QueueDoGetSerial(WebRequestArguments args)
        {
            try
            {
                var oidValue = args.GetStringValue("oid");

                IQueue queue = null;
                if (!String.IsNullOrEmpty(oidValue))
                {
                    if ((queue = DataBase.QueueFactory.FindByOID(Oid.Parse(oidValue))) != null)
                    {
                        var direct = queue.DirectOrNull;
                        string ipAddress = null;
                        if (String.IsNullOrEmpty(direct.IpAddress))
                        {
                            if (direct.AutoDetectIp)
                            {
                                ipAddress = GetIpFor(queue, true);
                            }
                            if (String.IsNullOrEmpty(ipAddress))
                            {
                                return WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                            }
                        }
                        else
                        {
                            ipAddress = direct.IpAddress;
                        }
                        var snmp = new Snmp(ipAddress);
                        var serial = snmp.GetSerialNumber();
                        queue.DirectOrNull.Serial = serial;

                        Logger.Management().Info(string.Format("[{0}] queue {1}: Serial > '{2}'", execUser, ipAddress, serial));
                        return new JObject { { "direct_serial", serial } };
                    }
                }
                Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, oidValue));
                return WebTools.CreateErrorJson("unknown queue");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                // Errors here use the standard error JSON, without a direct_serial key.
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the SNMP write community on a queue's direct settings to the supplied value.
        /// </summary>
        public JObject QueueDoChangeCommunity(WebRequestArguments args)
        {
            try
            {
                var oidValue = args.GetStringValue("oid");
                var write_community = args.GetStringValue("write_community");

                IQueue queue = null;
                if (!String.IsNullOrEmpty(oidValue))
                {
                    if ((queue = DataBase.QueueFactory.FindByOID(Oid.Parse(oidValue))) != null)
                    {
                        var direct = queue.DirectOrNull;

                        // The value is stored as sent, including an empty string, and no SNMP call
                        // checks it.
                        direct.WriteCommunity = write_community;
                        // The log names only the device IP, not the community value.
                        Logger.Management().Info(string.Format("[{0}] device {1}: Write Community changed", execUser, direct.IpAddress));
                        // The response echoes the value read back from the direct settings.
                        return new JObject {
                            { "write_community", direct.WriteCommunity }
                        };
                    }
                }
                // Reached for an empty or unknown queue OID; the reply text is "unknown device".
                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oidValue));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }
    }
}
