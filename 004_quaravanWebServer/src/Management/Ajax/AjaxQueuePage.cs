/*
 * Answers the management UI's AJAX requests about print monitors and their queues, building each
 * reply as a JSON object from database lookups through the factories on DataBase. Each public
 * method wraps its work in a try block, logs any exception and returns WebTools' error JSON with
 * the exception message instead of throwing. Monitor lookups take the monitor OID from the
 * "monitor" request argument and return an empty object when it is blank or unknown.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using quaravan.WebServer.Html.Templates;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.Core;
using quaravan.Core.Misc;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax;

internal sealed partial class AjaxQueuePage {

    Lang lang = App.Config.Language;
    private string execUser = string.Empty;

    public AjaxQueuePage(ManagementSession session) {
        this.execUser = session.ExecUser + " - " + session.RemoteAddress;
    }

    public JObject QueueGetMonitors() {

        Lang lang = App.Config.Language;

        try {

            List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();

            // With no monitors registered, a localized error is returned instead of an empty
            // array.
            if(monitors.Count > 0) {

                var jmonitors = monitors.Select(monitor => new JObject {
                    { "oid", monitor.Oid.ToString() },
                    { "name", monitor.HostName },
                    { "ip", monitor.IpAddress },
                    { "port", monitor.Port }
                });

                return new JObject {
                    { "monitors", new JArray(jmonitors) }
                };

            } else {
                return WebTools.CreateErrorJson(Text.GetText("queue.error.no.monitors", lang));
            }

        } catch(Exception e) {
            Logger.Management(nameof(QueueGetMonitors)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    public JObject QueueGetQueuesForMonitor(WebRequestArguments args) {

        Lang lang = App.Config.Language;

        try {
            // Builds the paging parameters from the request arguments and returns the factory's
            // JSON unchanged.
            return DataBase.QueueFactory.GetAllQueuesForMonitor(new PaginatedListParameters(args));
        } catch(Exception e) {
            Logger.Management(nameof(QueueGetQueuesForMonitor)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    public JObject QueueGetMonitor(WebRequestArguments args) {

        try {

            string moid = args.GetStringValue("monitor");
            IMonitor? monitor;
            JObject json = new JObject();

            if(!string.IsNullOrEmpty(moid)) {
                // An OID string that Oid.Parse cannot read throws here and ends in the outer catch
                // as error JSON.
                if((monitor = DataBase.MonitorFactory.FindByOID(Oid.Parse(moid))) is not null) {

                    string ipAddress = monitor.IpAddress;

                    // For a local address, the monitor's host name is resolved and its first IPv4
                    // address is used instead. If the lookup fails or finds no IPv4 address, the
                    // exception is logged and the stored address is kept.
                    if(IsLocalIpAddress(ipAddress)) {
                        try {
                            ipAddress = Dns.GetHostEntry(monitor.HostName).AddressList
                                .FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
                        } catch(Exception e) {
                            Logger.General(nameof(QueueGetMonitor)).Error(ipAddress, "Can not resolve IP-Address from monitor's hostname" + e);
                        }
                    }

                    json.Add("monitor", new JObject {
                        { "oid", monitor.Oid.ToString() },
                        { "name", monitor.HostName },
                        { "ip", ipAddress },
                        { "port", monitor.Port },
                        { "ipp_port", monitor.IppPort },
                        { "ipps_port", monitor.IppsPort },
                        { "external_hostname", monitor.ExternalHostName },
                        { "isAlive", monitor.LastHeartBeat.AddMinutes(1) > DateTime.Now }
                    });
                }
            }

            return json;

        } catch(Exception e) {
            Logger.Management(nameof(QueueGetMonitor)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    public JObject QueueGetPorts(WebRequestArguments args) {

        try {

            string moid = args.GetStringValue("monitor");
            IMonitor? monitor;
            JObject json = new JObject();

            if(!string.IsNullOrEmpty(moid)) {
                if((monitor = DataBase.MonitorFactory.FindByOID(Oid.Parse(moid))) is not null) {

                    json.Add("port", monitor.Port);
                    // This call runs before IppPort and IppsPort are read, so the reply carries
                    // whatever values it leaves on the monitor.
                    UpdateMonitorIppAndIppsPort(monitor);
                    json.Add("ippPort", monitor.IppPort);
                    json.Add("ippsPort", monitor.IppsPort);
                    json.Add("externalHostName", monitor.ExternalHostName);
                }
            }

            return json;

        } catch(Exception e) {
            Logger.Management(nameof(QueueGetPorts)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    public JObject QueueGetJobsCountsForQueues(WebRequestArguments args) {

        Lang lang = App.Config.Language;

        try {

            string jobsText = Text.GetText("queue.text.jobs", lang);
            // Each OID gets its job count, with the config flag deciding whether printed jobs are
            // counted. It also gets a display string such as "3 jobs" built from the localized
            // word.
            IEnumerable<JObject> jobs = args.GetOidList("oids").Select(oid => {
                long count = DataBase.JobFactory.GetCountForQueue(oid, App.Config.ShowPrintedJobsInVQueue);
                return new JObject {
                    { "id", oid.ToString() },
                    { "value", count.ToString() + " " + jobsText },
                    { "count", count }
                };
            });

            // The Select is lazy and only runs when the JArray is built here, inside the try, so a
            // failing count query is still caught.
            return new JObject {
                { "jobs_counts", new JArray(jobs) }
            };

        } catch(Exception e) {
            Logger.Management(nameof(QueueGetJobsCountsForQueues)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }
}
