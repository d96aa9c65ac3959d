using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.PrinterManager;
using quaravan.Core.Solvimex;
using quaravan.Core.Util;
using quaravan.Core.Util.Snmp;
using static quaravan.Core.Util.SearchIppDevices;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Management.Ajax;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Built from a ManagementSession. Apart from the two static search fields, its only state is
    /// the execUser log prefix, so the handlers do not depend on the order in which they are
    /// called.
    /// </summary>
    internal sealed class AjaxEbxPage
    {
        #region Members

        /// <summary>
        /// Captures error messages from threads and aggregates them.
        /// </summary>
        private static string ippSearchErrors;
        /// <summary>
        /// Collects the results from threads.
        /// </summary>
        private static ConcurrentBag<IppDevice> ippDevices = new ConcurrentBag<IppDevice>();
        /// <summary>
        /// Prefix placed in square brackets at the start of most management log lines, so each
        /// logged change can be traced to the session's user and remote address. It stays empty
        /// until the constructor fills it.
        /// </summary>
        private string execUser = string.Empty;

        #endregion

        #region Constructor

        public AjaxEbxPage(ManagementSession session)
        {
            // Combines user and remote address. For example, user "admin" from address "host1"
            // gives "admin - host1", which later log lines show as "[admin - host1] ...".
            execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        #endregion

        #region Ajax

        /// <summary>
        /// Returns a JObject with all Ebx devices for the current page of the table.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxGetAll(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                // PaginatedListParameters reads the paging, sorting and filter values from the raw
                // arguments, and the device factory returns the whole page as a JObject, so this
                // handler only adds error handling.
                return DataBase.DeviceFactory.GetDevicesForManagement(new PaginatedListParameters(args));
            }
            catch (Exception ex)
            {
                // The full exception goes to the management log, while only its message text is
                // sent back to the client; most handlers below follow the same split.
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns a JObject with infos to build some of the elements on the management ebx panel: cards (profiles), universal sets, ippsearchfields list and language dependent texts.
        /// </summary>
        /// <returns></returns>
        public JObject EbxGetUniveralSets()
        {
            try
            {
                // The response object starts with the configured currency format and a flag that
                // is true only in trial license mode; cards and search fields are added to it
                // below.
                var universalSets = new JObject
                {
                    { "currency", App.Config.CurrencyFormatUsage },
                    { "isTrialVersion", App.Installation.LicenseMode == App.Installation.Mode.Trial }
                };
                // Each card profile becomes an object with oid and name, with the Oid turned into
                // its string form, the same form EbxDoChangeCardProfile parses from its "card"
                // argument.
                var cardsjson = DataBase.CardProfileFactory.GetAll().Select(card => new JObject {
                                    { "oid", card.Oid.ToString() },
                                    { "name", card.Name }
                                });
                universalSets.Add("cards", new JArray(cardsjson));

                // Each tuple holds the field value used for searching, then the short and the long
                // text key. In cloud mode the IP-address entry is created as null and removed by
                // the Where filter, so cloud installations offer only the description and
                // serial-number fields; otherwise all three appear in the listed order.
                var searchFields = new List<Tuple<string, string, string>>
                {
                    (Tuple<string, string, string>) (App.Config.CloudMode ? null : Tuple.Create("ipAddress", "ebx.list.search.field.ip_address.short", "ebx.list.search.field.ip_address.long")),
                    Tuple.Create("description", "ebx.list.search.field.description.short", "ebx.list.search.field.description.long"),
                    Tuple.Create("serialnumber", "ebx.list.search.field.serial.short", "ebx.list.search.field.serial.long"),
                }
                .Where(x => x != null);

                // The text keys are resolved with Text.GetText without an explicit language
                // argument, while "value" stays the untranslated field identifier.
                var searchFieldsjson = searchFields.Select(x => new JObject {
                    { "value", x.Item1 },
                    { "name", Text.GetText(x.Item2) },
                    { "name_long", Text.GetText(x.Item3)}
                });
                universalSets.Add("searchFields", new JArray(searchFieldsjson));

                return universalSets;
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns a JObject with virtual queues and their monitors.
        /// </summary>
        /// <returns></returns>
        public JObject EbxGetVirtualQueueList()
        {
            try
            {
                // Both lists are loaded once up front. Each virtual queue is then matched against
                // the in-memory monitor list by a linear scan, which costs queues times monitors
                // comparisons but only two factory calls.
                var monitors = DataBase.MonitorFactory.GetAll();
                var queues = DataBase.QueueFactory.GetAll();

                // monitors that are assigned to a queue
                JArray monitorsjson = new JArray();

                foreach (IQueue q in queues)
                {
                    // Only Virtual and IppVirtual queues qualify; queues of any other type are
                    // skipped entirely.
                    if (q.Type == QueueType.Virtual || q.Type == QueueType.IppVirtual)
                    {
                        var assigned = false;
                        JObject monitorjson = new JObject();

                        monitorjson.Add("oid", q.Oid.ToString());
                        monitorjson.Add("name", q.Name);

                        foreach (IMonitor m in monitors)
                        {
                            if (m.Oid.Equals(q.MonitorID))
                            {
                                monitorjson.Add("monitor", m.HostName);
                                assigned = true;
                                break;
                            }
                        }

                        // A virtual queue whose MonitorID matches none of the loaded monitors is
                        // left out of the answer. For example, three virtual queues of which one
                        // points to a monitor that no longer exists yield two entries, each with
                        // the host name of its monitor.
                        if (assigned)
                        {
                            monitorsjson.Add(monitorjson);
                        }
                    }
                }

                return new JObject
                {
                    { "virtual_queues", monitorsjson }
                };
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns a JObject with all the device's data to build the expanded device row on the management ebx panel.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxGetDevice(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            // The currency format is read once before the try block, so every price in this
            // response is formatted with the same setting.
            var prettyPrice = App.Config.CurrencyFormatUsage;
            try
            {
                // An empty oid skips the lookup and falls through to the final log line, which
                // answers with an empty JObject rather than an error object.
                string bsonId = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(bsonId))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(bsonId))) != null)
                    {
                        // Ebx-only fields are written only when the type is Ebx and the Ebx
                        // sub-record exists. A device typed Ebx but lacking that sub-record is
                        // handled here like any other type.
                        var isEbxDevice = device.Type == DeviceType.Ebx && device.EbxOrNull != null;

                        var devicejson = new JObject();
                        var warningsjson = new JArray();

                        devicejson.Add("oid", device.Oid.ToString());
                        devicejson.Add("ip", device.IpAddress);
                        // When we have any kind of hostname, we don't add it. Otherwise, we add IP address.
                        // The result of this logic is that if we have an IPv6, we transfer the resolved IP, and
                        // if we have an IPv4 the "Resolve" button is just there for the hostname.
                        if (!string.IsNullOrEmpty(device.ResolvedIpAddress) || !IPAddress.TryParse(device.IpAddress, out var _))
                            devicejson.Add("resolvedIp", device.ResolvedIpAddress);

                        devicejson.Add("type", device.Type.ToString());

                        if (isEbxDevice)
                        {
                            // These five values come from the Ebx sub-record and are the ones
                            // changed by EbxDoChangePort, EbxDoChangeSsl, EbxDoChangeSslEwb and
                            // EbxDoChangeSslEwbSpecified.
                            devicejson.Add("port", device.EbxOrNull.Port);
                            devicejson.Add("port_ssl", device.EbxOrNull.PortSsl);
                            devicejson.Add("ssl", device.EbxOrNull.Ssl);
                            devicejson.Add("ssl_ewb_specified", device.EbxOrNull.SslEwbSpecified);
                            devicejson.Add("ssl_ewb", device.EbxOrNull.SslEwb);
                        }

                        devicejson.Add("model", device.Model);
                        devicejson.Add("description", device.Description);
                        devicejson.Add("nameForReport", device.NameForReport);
                        devicejson.Add("reportUseNameForReportDevice", App.Config.ReportUseNameForReportDevice);
                        devicejson.Add("location", device.Location);
                        devicejson.Add("senderEmail", device.SenderEmail);
                        devicejson.Add("serial", device.SerialNumber);
                        devicejson.Add("app_version", device.AppVersion);
                        // A fixed literal is sent as the current app version next to the version
                        // the device reported; it is not read from configuration.
                        devicejson.Add("actual_app_version", "2.5.0");
                        // DateTime.MinValue marks a device that has never logged in or accounted.
                        // In that case the localized "never" text takes the place of a formatted
                        // date, and the same applies to last_accounted.
                        devicejson.Add("last_login", device.LastLogin == DateTime.MinValue ? Text.GetText("ebx.panel.never") : DateTimeTools.ToDateTimeString(device.LastLogin));
                        devicejson.Add("last_accounted", device.LastAccounted == DateTime.MinValue ? Text.GetText("ebx.panel.never") : DateTimeTools.ToDateTimeString(device.LastAccounted));
                        // The null-conditional access yields null for devices without an Ebx
                        // sub-record, so the property is still present but holds null.
                        devicejson.Add("last_accounted_workflow_id", device.EbxOrNull?.LastAccountedWorkflowId);
                        // Appends the resolution in parentheses when there is one. For example,
                        // mode "X" with resolution "Y" gives "X (Y)", and an empty resolution
                        // gives just "X".
                        devicejson.Add("ewb_mode", device.EwbMode + (string.IsNullOrEmpty(device.EwbResolution) ? "" : " (" + device.EwbResolution + ")"));
                        // A device without a serial number gets an error-level warning here. It is
                        // added before the license, client and health checks, so it appears first
                        // in the warnings array.
                        if (string.IsNullOrEmpty(device.SerialNumber))
                            warningsjson.Add(CreateDeviceWarning("ebx.health.uninitialized", isError: true));
                        // The device counts as locked only while two conditions hold: the window
                        // LastLoginAttemptAt plus WrongAuthMaxTime minutes still lies in the
                        // future, and FailedAttemptsCount has reached WrongAuthMaxTries. For
                        // example, with 10 minutes and 3 tries, a third failure 4 minutes ago
                        // means locked for 6 more minutes. With only 2 failures, or after the 10
                        // minutes have passed, the device is not locked.
                        var isLocked = device.LastLoginAttemptAt.AddMinutes(App.Config.WrongAuthMaxTime) - DateTime.Now > TimeSpan.Zero && !(device.FailedAttemptsCount < App.Config.WrongAuthMaxTries);
                        // locked_until is an empty string when the device is not locked; otherwise
                        // it is the end of the lockout window formatted for display.
                        devicejson.Add("locked_until", !isLocked ? string.Empty : DateTimeTools.ToDateTimeString(device.LastLoginAttemptAt.AddMinutes(App.Config.WrongAuthMaxTime)));
                        var licMode = App.Installation.LicenseMode;
                        devicejson.Add("license", device.License);
                        devicejson.Add("lic_mode", licMode.ToString());
                        // An unlicensed device is flagged as an error only outside trial mode, so
                        // trial installations show no license warning.
                        if (!device.License && licMode != App.Installation.Mode.Trial)
                            warningsjson.Add(CreateDeviceWarning("ebx.panel.license.warning", isError: true));

                        // Cloud-only details. An outdated app version adds a non-error warning.
                        // The privacy text uses the "store" wording for every value other than
                        // NotToStore, including a null value from a missing Ebx sub-record.
                        if (App.Config.CloudMode)
                        {
                            if (!DataBase.DeviceFactory.CheckEbCloudAppVersion(device))
                                warningsjson.Add(CreateDeviceWarning("ebx.panel.app_version.outdated", isError: false));
                            devicejson.Add("log_data_privacy_setting", Text.GetText(device.EbxOrNull?.LogDataPrivacySetting != LogDataPrivacy.NotToStore 
                                ? "setting.autoconfiguration.log_data_privacy.store"
                                : "setting.autoconfiguration.log_data_privacy.not_to_store"));

                            // Local client address fields are sent only when the client service is
                            // enabled. A missing hostname or IP is replaced by the localized
                            // could-not-be-obtained text rather than left empty.
                            if (quaravan.Core.Client.ClientTools.IsClientServiceEnabled())
                            {
                                devicejson.Add("client_local_hostname", string.IsNullOrEmpty(device.LocalHostname) ? Text.GetText("ebx.panel.client_local.could_not_be_obtained") : device.LocalHostname);
                                devicejson.Add("client_local_ip_address", string.IsNullOrEmpty(device.LocalIpAddress) ? Text.GetText("ebx.panel.client_local.could_not_be_obtained") : device.LocalIpAddress);

                                // ClientPrintingUseHostname decides which missing value raises a
                                // warning: the hostname when it is true, the local IP when it is
                                // false. At most one of these two warnings is added.
                                if (App.Config.ClientPrintingUseHostname && string.IsNullOrEmpty(device.LocalHostname))
                                    warningsjson.Add(CreateDeviceWarning("ebx.panel.client_local_hostname.warning", isError: false));
                                if (!App.Config.ClientPrintingUseHostname && string.IsNullOrEmpty(device.LocalIpAddress))
                                    warningsjson.Add(CreateDeviceWarning("ebx.panel.client_local_ip_address.warning", isError: false));
                            }
                        }



                        // The device's assigned queue IDs are resolved and filtered to virtual
                        // types in the same way as CreateQueueList. The monitor list loaded here
                        // is reused for the ebx queue hints and for the monitors array further
                        // down.
                        var virtualQueuesjson = new JArray();
                        var monitorsjson = DataBase.MonitorFactory.GetAll();
                        foreach (IQueue q in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds))
                        {
                            if (q.Type == QueueType.Virtual || q.Type == QueueType.IppVirtual)
                            {
                                JObject virtualQueue = new JObject();

                                virtualQueue.Add("oid", q.Oid.ToString());
                                virtualQueue.Add("name", q.Name);

                                foreach (IMonitor m in monitorsjson)
                                {
                                    if (m.Oid.Equals(q.MonitorID))
                                    {
                                        // The hint is a localized format string filled with the
                                        // queue name, monitor host name and monitor IP. A queue
                                        // without a matching monitor is still listed, only without
                                        // a hint, unlike in EbxGetVirtualQueueList.
                                        virtualQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", lang), q.Name, m.HostName, m.IpAddress));
                                        break;
                                    }
                                }

                                virtualQueuesjson.Add(virtualQueue);
                            }
                        }
                        devicejson.Add("virtual_queues", virtualQueuesjson);

                        // ipps is true only for the Ipps connection type; EbxDoChangeIpps switches
                        // between Ipps and Raw.
                        devicejson.Add("ipps", device.ConnectionType == DeviceConnectionType.Ipps);
                        devicejson.Add("ipp_url", device.IppUrl);

                        devicejson.Add("notify", device.NotifyUserAboutFailedJobs);

                        // use the first assigned monitor if multiple ones are assigned
                        if (AreFallbackQueuesFromDifferentMonitors(device.Oid))
                        {
                            // Reading the device has a side effect here. When its ebx queues span
                            // more than one monitor, the fallback is cleared on the device and on
                            // all of those queues before the fallback is written to the response.
                            RemoveFallbackQueue(device);
                        }
                        // The fallback ID is sent only when it is set and still resolves to an
                        // existing queue, so a reference to a deleted queue is left out.
                        if (!device.FallbackQueueID.IsNull && DataBase.QueueFactory.FindByOID(device.FallbackQueueID) != null)
                        {
                            devicejson.Add("fallback", device.FallbackQueueID.ToString());
                        }

                        // The factory result is added to the device object exactly as it is
                        // returned.
                        var fallbackQueuesjson = DataBase.QueueFactory.GetAllFallbackQueuesForDevice(device);
                        devicejson.Add("fallback_queues", fallbackQueuesjson);

                        var ebxQueuesjson = new JArray();
                        // Besides building the list, this loop copies the device's notify flag and
                        // fallback queue onto each of its ebx queues. Opening the panel therefore
                        // brings those queue settings back in line with the device.
                        foreach (IQueue q in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid))
                        {
                            // added hier the connection between the device and the queue
                            q.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
                            q.DirectOrNull.FallbackQueueID = device.FallbackQueueID;

                            // A queue with an IppQueue value is not listed; its IppQueue is sent
                            // as ebx_ipp_queue instead. JObject.Add throws on a duplicate property
                            // name, so a second such queue would end the call in the catch block
                            // with an error response.
                            if (!string.IsNullOrEmpty(q.IppQueue))
                            {
                                devicejson.Add("ebx_ipp_queue", q.IppQueue);
                                continue;
                            }

                            JObject ebxQueue = new JObject();

                            ebxQueue.Add("oid", q.Oid.ToString());
                            ebxQueue.Add("name", q.Name);

                            foreach (IMonitor m in monitorsjson)
                            {
                                if (m.Oid.Equals(q.MonitorID))
                                {
                                    ebxQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", lang), q.Name, m.HostName, m.IpAddress));
                                    break;
                                }
                            }

                            ebxQueuesjson.Add(ebxQueue);
                        }
                        devicejson.Add("ebx_queues", ebxQueuesjson);


                        // With no monitors at all, the device data built so far is discarded and
                        // only the localized no-monitors error is returned. The queue
                        // synchronisation and fallback clearing done above have already been
                        // applied by then.
                        if (monitorsjson.Count > 0)
                        {
                            // Each monitor is reduced to its oid, host name, IP and port.
                            var monitorsMinimalJson = monitorsjson.Select(monitor => new JObject {
                                { "oid", monitor.Oid.ToString()},
                                { "name", monitor.HostName },
                                { "ip", monitor.IpAddress },
                                { "port", monitor.Port}
                            });
                            devicejson.Add("monitors", new JArray(monitorsMinimalJson));
                        }
                        else
                        {
                            return WebTools.CreateErrorJson(Text.GetText("queue.error.no.monitors",lang));
                        }

                        // price settings are only available on the pro version
                        if (App.Installation.ProVersion)
                        {
                            // Each stored price is an integer amount keyed by name.
                            // CurrencyBuilder turns it into display text using the configured
                            // format, and the same key picks the label, so key black_small uses
                            // the text ebx.panel.prices.black_small.
                            var currencyBuilder = new CurrencyBuilder();

                            var pricesjson = new JArray();
                            foreach (KeyValuePair<string, int> price in device.Prices.GetAllPrices())
                            {
                                pricesjson.Add(new JObject
                                {
                                    { "name", price.Key},
                                    { "text", Text.GetText("ebx.panel.prices." + price.Key,lang)},
                                    { "value" , currencyBuilder.Create(price.Value, prettyPrice,false)}
                                });
                            }
                            devicejson.Add("prices", pricesjson);
                        }

                        devicejson.Add("use_quotas", device.UseQuota);
                        var quotasjson = new JArray();
                        // A quota with a null value is reported as disabled with value null; any
                        // number, including 0, counts as enabled. EbxDoSwitchQuota writes exactly
                        // these two states: 0 for on and null for off.
                        foreach (KeyValuePair<string, int?> quota in device.Quota.GetAllQuotas())
                        {
                            quotasjson.Add(new JObject {
                                { "name", quota.Key },
                                { "enabled", quota.Value != null },
                                { "text", Text.GetText("ebx.panel.quotas." + quota.Key, lang)},
                                { "value", quota.Value }
                            });
                        }
                        devicejson.Add("quotas", quotasjson);

                        // An unset card profile is sent as an empty string rather than the text
                        // form of a null Oid.
                        if (device.CardProfileID.IsNull)
                        {
                            devicejson.Add("card", string.Empty);
                        }
                        else
                        {
                            devicejson.Add("card", device.CardProfileID.ToString());
                        }
                        devicejson.Add("card_assign", device.CardAssign);
                        devicejson.Add("card_assign_show", device.CardAssignShowCardId);
                        devicejson.Add("card_assign_after_login", device.CardAssignAfterLogin);
                        devicejson.Add("card_assign_pin_first", device.CardAssignPinFirst);

                        devicejson.Add("display_mode", device.EbnDisplayMode.ToString());
                        devicejson.Add("refresh_interval", device.RefreshInterval);
                        devicejson.Add("snmp_port", device.SnmpPort);
                        devicejson.Add("snmp_timeout", device.SnmpTimeout);
                        devicejson.Add("snmp_community", device.SnmpCommunity);

                        devicejson.Add("show_print_and_keep_button", device.ShowPrintAndKeepButton);
                        devicejson.Add("quick_print", device.QuickPrint);
                        devicejson.Add("quick_print_notify", device.QuickPrintNotify);
                        devicejson.Add("keep_default", device.KeepJobsAfterPrintingDefault);
                        devicejson.Add("keep_editable", device.KeepJobsAfterPrintingUserEditable);
                        devicejson.Add("hide_color", device.HideColorPrintIfNoRights);

                        // print settings
                        devicejson.Add("force_duplex", device.ForceDuplex);
                        devicejson.Add("default_duplex", device.DefaultDuplex);
                        devicejson.Add("default_simplex", device.DefaultSimplex);
                        devicejson.Add("force_mono", device.ForceMono);
                        devicejson.Add("default_mono", device.DefaultMono);
                        devicejson.Add("force_erasable_blue", device.ForceErasableBlue);
                        devicejson.Add("is_eco", device.IsEco);
                        devicejson.Add("support_staple", device.SupportStaple);

                        // device health
                        var healthjson = new JObject();
                        // Health warnings go into the same array that already holds the serial,
                        // license and client warnings. The array is passed by reference, and the
                        // returned array is not used here.
                        CreateWarningsFrom(device, ref warningsjson);
                        // neverOnline and lastTimeOnline both depend on LastOnline being
                        // DateTime.MinValue, the marker for a device that has not reported yet.
                        healthjson.Add("neverOnline", device.LastOnline == DateTime.MinValue);
                        var lastTimeOnline = device.LastOnline == DateTime.MinValue ? Text.GetText("ebx.panel.consumables.lastupdate.never") : DateTimeTools.ToDateTimeString(device.LastOnline);
                        healthjson.Add("lastTimeOnline", lastTimeOnline);
                        // Toner levels are passed through unchanged. Turning them into warnings
                        // happens in CreateWarningsFrom through CheckTonerLevel.
                        var toners = new JObject
                        {
                            { "yellow", device.TonerYellow },
                            { "magenta", device.TonerMagenta },
                            { "cyan", device.TonerCyan },
                            { "erasable_blue", device.TonerErasableBlue},
                            { "black", device.TonerBlack }
                        };
                        healthjson.Add("toner", toners);
                        var drawersjson = new JArray();
                        // GetDrawerName turns drawer numbers into names: 2 gives the translated
                        // text for drawer two, and 12 gives "12".
                        foreach (var d in device.Drawers)
                        {
                            drawersjson.Add(new JObject { { "name", GetDrawerName(d.Number) }, { "level", d.Level } });
                        }
                        healthjson.Add("drawers", drawersjson);
                        devicejson.Add("health", healthjson);
                        // In cloud mode the serial number may be edited only until the device
                        // first comes online; the next check adds a value only when none has been
                        // set yet.
                        if (App.Config.CloudMode)
                            devicejson.Add("canEditSerialNumber", device.LastOnline == DateTime.MinValue);
                        if (App.Config.CloudMode && !devicejson.ContainsKey("canEditSerialNumber"))
                        {
                            if (device.LastAccounted != DateTime.MinValue || device.LastLogin != DateTime.MinValue)
                                devicejson.Add("canEditSerialNumber", false);
                        }
                            


                        // Warnings are added last so that every earlier step, including the health
                        // checks, has already written to the array.
                        devicejson.Add("warnings", warningsjson);

                        return devicejson;
                    }
                }
                // Reached for a blank oid or an oid with no device. Unlike most handlers, this one
                // answers with an empty JObject rather than an error.
                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, args.GetStringValue("oid")));
                return new JObject();
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Puts the MonitorID of every ebx queue of the device into a set; more than one distinct
        /// ID means the queues are on different monitors. For example, queues on monitors A, A and
        /// B give a set of two and true, while a device with no queues gives false.
        /// </summary>
        private bool AreFallbackQueuesFromDifferentMonitors(quaravan.Core.DB.OID deviceOid)
        {
            var monitorIds = new HashSet<quaravan.Core.DB.OID>();
            foreach (var queue in quaravan.Core.DB.DataBase.QueueFactory.GetAllEbxForSolvimexDevice(deviceOid))
            {
                monitorIds.Add(queue.MonitorID);
            }
            return monitorIds.Count > 1;
        }

        /// <summary>
        /// Clears the fallback on the device first, then copies that cleared value onto every ebx
        /// queue of the device, so the device and its queues agree afterwards.
        /// </summary>
        private void RemoveFallbackQueue(quaravan.Core.DB.IDevice device)
        {
            device.FallbackQueueID = null;
            foreach (var queue in quaravan.Core.DB.DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid))
            {
                queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
            }
        }

        /// <summary>
        /// Counterpart of RemoveFallbackQueue. The target queue's Oid goes onto the device, and the
        /// device's value is then copied to each of its ebx queues. EbxChangeVQueue checks the
        /// different-monitors rule before calling this.
        /// </summary>
        private void SetFallbackQueue(quaravan.Core.DB.IDevice device, quaravan.Core.DB.IQueue fallbackQueue)
        {
            device.FallbackQueueID = fallbackQueue.Oid;
            foreach (var queue in quaravan.Core.DB.DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid))
            {
                queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
            }
        }

        /// <summary>
        /// Takes the warnings from the given device object, formats them and adds to the given warnings JArray.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="warningsjson"></param>
        /// <returns></returns>
        private static JArray CreateWarningsFrom(IDevice device, ref JArray warningsjson)
        {
            // Every offline device gets a non-error warning showing its last online time, or "-"
            // if it was never seen. A device that has never been online returns right after that,
            // so the status, toner and drawer checks run only for devices that have reported at
            // least once.
            if (!device.IsOnline)
                warningsjson.Add(CreateDeviceWarning("ebx.health.offline", device.LastOnline == DateTime.MinValue ? "-" : device.LastOnline.ToString(), isError: false));
            if (device.LastOnline == DateTime.MinValue)
                return warningsjson;

            var statusString = string.Empty;
            // Only the four problem states map to a text key; any other status leaves the key
            // empty and adds nothing.
            switch (device.DeviceHealthStatus)
            {
                case DeviceStatus.Warning:
                    statusString = "general.device.ebx.state.warning";
                    break;

                case DeviceStatus.Error:
                    statusString = "general.device.ebx.state.error";
                    break;

                case DeviceStatus.PaperJam:
                    statusString = "general.device.ebx.state.paperjam";
                    break;

                case DeviceStatus.Exception:
                    statusString = "general.device.ebx.state.exception";
                    break;
            }
            if (!string.IsNullOrEmpty(statusString))
                warningsjson.Add(CreateDeviceWarning(statusString, isError: false));

            var isWarning = false;
            var isError = false;
            var isInstalled = false;
            var deviceOnline = false;

            // CheckTonerLevel fills four flags from one raw level. A message is added only when
            // deviceOnline is set, and then at most one per colour, in this order of precedence:
            // isInstalled gives the not-installed error, otherwise isError gives the empty error,
            // otherwise isWarning gives the low warning. The same pattern repeats for magenta,
            // cyan, erasable blue and black, reusing the flag variables each time.
            DataBase.DeviceFactory.CheckTonerLevel(device.TonerYellow, out isWarning, out isError, out isInstalled, out deviceOnline);
            if (deviceOnline)
            {
                if (isInstalled)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.yellow.not.installed", isError: true));
                else if (isError)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.yellow.empty", isError: true));
                else if (isWarning)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.yellow.low", isError: false));
            }

            DataBase.DeviceFactory.CheckTonerLevel(device.TonerMagenta, out isWarning, out isError, out isInstalled, out deviceOnline);
            if (deviceOnline)
            {
                if (isInstalled)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.magenta.not.installed", isError: true));
                else if (isError)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.magenta.empty", isError: true));
                else if (isWarning)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.magenta.low", isError: false));
            }

            DataBase.DeviceFactory.CheckTonerLevel(device.TonerCyan, out isWarning, out isError, out isInstalled, out deviceOnline);
            if (deviceOnline)
            {
                if (isInstalled)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.cyan.not.installed", isError: true));
                else if (isError)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.cyan.empty", isError: true));
                else if (isWarning)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.cyan.low", isError: false));
            }

            DataBase.DeviceFactory.CheckTonerLevel(device.TonerErasableBlue, out isWarning, out isError, out isInstalled, out deviceOnline);
            if (deviceOnline)
            {
                if (isInstalled)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.erasable_blue.not.installed", isError: true));
                else if (isError)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.erasable_blue.empty", isError: true));
                else if (isWarning)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.erasable_blue.low", isError: false));
            }

            // Black is checked last, so its message follows any colour messages in the array.
            DataBase.DeviceFactory.CheckTonerLevel(device.TonerBlack, out isWarning, out isError, out isInstalled, out deviceOnline);
            if (deviceOnline)
            {
                if (isInstalled)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.black.not.installed", isError: true));
                else if (isError)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.black.empty", isError: true));
                else if (isWarning)
                    warningsjson.Add(CreateDeviceWarning("ebx.health.toner.black.low", isError: false));
            }

            // Drawers are reported as a group rather than one by one: each flagged drawer is put
            // in the empty or the low list, and a single combined message names them all.
            var emptyDrawers = new List<string>();
            var lowDrawers = new List<string>();
            foreach (var d in device.Drawers)
            {
                // The two flags are checked independently, so a drawer flagged both as error and
                // as warning ends up in both lists.
                DataBase.DeviceFactory.CheckDrawerLevel(d.Level, out isWarning, out isError);
                if (isError)
                    emptyDrawers.Add(GetDrawerName(d.Number));
                if (isWarning)
                    lowDrawers.Add(GetDrawerName(d.Number));
            }

            // Empty drawers take precedence. If any drawer is empty, only the error message is
            // added, naming the empty drawers joined by a comma and a space, e.g. the names of
            // drawers 1 and 3. The low warning is added only when no drawer is empty.
            if (emptyDrawers.Count > 0)
                warningsjson.Add(CreateDeviceWarning("ebx.health.drawer.empty", string.Join(", ", emptyDrawers), true));
            else if (lowDrawers.Count > 0)
                warningsjson.Add(CreateDeviceWarning("ebx.health.drawer.low", string.Join(", ", lowDrawers), false));

            return warningsjson;
        }

        /// <summary>
        /// Shortcut for messages without a placeholder. Passing null as arg1 skips string.Format,
        /// so any braces in the translated text stay as they are.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, bool isError)
            => CreateDeviceWarning(i18nKey, null, isError);

        /// <summary>
        /// Builds the error/msg pair stored in the warnings array. The key is resolved with
        /// Text.GetText without a language argument, and arg1, when given, fills the {0}
        /// placeholder, for example with the last online time in the offline warning.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, string arg1, bool isError)
        {
            var msg = Text.GetText(i18nKey);
            if (arg1 != null)
                msg = string.Format(msg, arg1);
            return new JObject
            {
                {"error", isError},
                {"msg", msg}
            };
        }

        /// <summary>
        /// Maps drawer numbers 1 to 9 to their text keys and translates them. Any other number,
        /// including 0 or a negative one, falls back to its decimal string, so 10 gives "10".
        /// </summary>
        public static string GetDrawerName(int i)
        {
            string text;
            switch (i)
            {
                case 1:
                    text = "general.device.ebx.drawer.one";
                    break;
                case 2:
                    text = "general.device.ebx.drawer.two";
                    break;
                case 3:
                    text = "general.device.ebx.drawer.three";
                    break;
                case 4:
                    text = "general.device.ebx.drawer.four";
                    break;
                case 5:
                    text = "general.device.ebx.drawer.five";
                    break;
                case 6:
                    text = "general.device.ebx.drawer.six";
                    break;
                case 7:
                    text = "general.device.ebx.drawer.seven";
                    break;
                case 8:
                    text = "general.device.ebx.drawer.eight";
                    break;
                case 9:
                    text = "general.device.ebx.drawer.nine";
                    break;
                default:
                    text = null;
                    break;
            }
            return string.IsNullOrEmpty(text) ? i.ToString() : Text.GetText(text);
        }

        /// <summary>
        /// Tries to create a new device in database and returns an Ajax return object. This results in a success- or error-message for the client (UI)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxAddDevice(WebRequestArguments args)
        {
            try
            {
                // Two input modes share this handler: a single device described by ip, serial and
                // further flat arguments, or a batch of search results sent as searchAddDevices
                // entries. The batch path is taken whenever it has any entries.
                var ip = args.GetStringValue("ip");
                var serialNumber = args.GetStringValue("serial");

                var searchAddDevices = args.GetMapStartsWith("searchAddDevices"); // split parameters array in batches
                var ippDevices = new List<IppDevice>();

                if (searchAddDevices.Count > 0)
                {
                    // arguments may look like: searchAddDevices[0][ip], searchAddDevices[0][name], searchAddDevices[0][ipp_url]
                    for (var i = 0; i < (searchAddDevices.Count / 3); i++)
                    {
                        // Keys come in groups of three per device, so Count / 3 is the number of
                        // devices: six keys give indexes 0 and 1. Each key is read by direct
                        // lookup, so the indexes must run from 0 without gaps.
                        var parameter = "searchAddDevices[" + i.ToString() + "]";
                        var ippDevice = new IppDevice()
                        {
                            Ip = searchAddDevices[parameter + "[ip]"],
                            Name = searchAddDevices[parameter + "[name]"],
                            IppUrl = searchAddDevices[parameter + "[ipp_url]"],
                        };
                        ippDevices.Add(ippDevice);
                    }
                }

                // What is required depends on the mode: cloud installations need a serial number,
                // all others need either batch entries or an IP address.
                if (App.Config.CloudMode)
                {
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.missing.serial"));
                    }
                }
                else
                {
                    if (ippDevices.Count == 0 && string.IsNullOrEmpty(ip))
                    {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.missing.ipaddress"));
                    }
                }

                // Each batch entry is added on its own named thread, and the request does not wait
                // for the results. Outcomes, including duplicates and failures, are reported only
                // through EventLogger entries.
                if (ippDevices.Count > 0)
                {
                    foreach (var ippDevice in ippDevices)
                    {
                        new Thread(delegate ()
                        {
                            try
                            {
                                // The duplicate check by IP or resolved IP runs inside the thread,
                                // so it sees the database as it is at that moment.
                                if (DataBase.DeviceFactory.FindByIpOrResolvedIp(ippDevice.Ip) != null)
                                {
                                    EventLogger.Error("ebx.box.add.batch.error.already.exists", ippDevice.Ip);
                                    return;
                                }

                                EventLogger.Info("ebx.box.add.batch.add", ippDevice.Ip);
                                // The shared request arguments supply ports, SSL flag and
                                // credentials for every entry, while ippDevice supplies the IP
                                // when the ip argument is empty. CreateDeviceEbx returns null when
                                // the port or SSL port is missing, and then nothing more happens
                                // for this entry.
                                var device = CreateDeviceEbx(args, ippDevice);

                                if (device != null)
                                {
                                    var snmpCommunity = args.GetStringValue("snmpCommunity");
                                    var displayMode = args.GetStringValue("displayMode");
                                    var description = args.GetStringValue("desc");
                                    var queues = DataBase.QueueFactory.GetAllForOIDs(args.GetOidList("queues"));

                                    device.SnmpCommunity = snmpCommunity;
                                    device.EbnDisplayMode = EnumUtil.Parse<quaravan.ToolBox.Misc.EbnDisplayMode>(displayMode);
                                    device.AddQueues(queues);

                                    // Search data fills the device: the IPP URL found by the
                                    // search becomes the device's IPP URL, and the reported device
                                    // name becomes its model.
                                    device.IppUrl = ippDevice.IppUrl;
                                    device.Model = ippDevice.Name;
                                    device.Description = description;

                                    // A license is granted only if LicensesAvailable is above zero
                                    // at this moment; otherwise the device is created without one.
                                    if (quaravan.Core.DB.DataBase.DeviceFactory.LicensesAvailable > 0)
                                    {
                                        device.License = true;
                                    }

                                    WriteLogForDeviceCreatedEvent(device, queues);

                                    EventLogger.Info("ebx.box.add.batch.add.success", ippDevice.Ip);
                                }
                            }
                            catch (Exception exception)
                            {
                                // Any exception, including the EndpointNotFoundException raised by
                                // CreateDeviceEbx, is logged as unreachable with its message and
                                // the entry's IP.
                                EventLogger.Error("ebx.box.add.batch.error.unreachable", exception.Message, ippDevice.Ip);
                            }
                        })
                        {
                            Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("EbxAddDevice")
                        }.Start();
                    }

                    // The handler sleeps one second and then answers. The message only states how
                    // many entries were submitted, e.g. 4 for four entries, whatever their later
                    // outcome.
                    Thread.Sleep(1000);

                    return WebTools.CreateSuccessJson(string.Format(Text.GetText("ebx.box.add.batch"), ippDevices.Count));
                }
                else
                {
                    // Single-device path: in cloud mode the duplicate check looks for the serial
                    // number among EbCloud devices, otherwise it uses IP or resolved IP.
                    IDevice existingDevice = null;
                    if (App.Config.CloudMode)
                    {
                        existingDevice = DataBase.DeviceFactory.FindBySerialNumber(serialNumber, DeviceType.EbCloud);
                    }
                    else
                    {
                        existingDevice = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
                    }
                    if (existingDevice != null)
                    {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists"));
                    }

                    var nameForReport = args.GetStringValue("nameForReport");
                    // When report names are enforced, the name must be non-blank and must not be
                    // used by any other device or by any queue. The error names the conflicting
                    // device with its type, or the queue with the direct-printer label.
                    if (App.Config.ReportUseNameForReportDevice)
                    {
                        if (string.IsNullOrWhiteSpace(nameForReport))
                        {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                        }

                        var otherDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                        if (otherDevice != null)
                        {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), otherDevice.UniqueIdentifier + " (" + otherDevice.Type.ToString() + ")"));
                        }

                        var virtualQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);
                        if (virtualQueue != null)
                        {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), virtualQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                        }
                    }

                    // EnumUtil.Parse maps the type argument, and only Ebx, Eb3 and EbCloud have
                    // creators. Any other type, and any creator that returns null for missing data
                    // such as an absent port, ends in the unknown-device-type error.
                    var type = EnumUtil.Parse<DeviceType>(args.GetStringValue("type"));
                    IDevice device = null;
                    if (type == DeviceType.Ebx)
                    device = CreateDeviceEbx(args);
                    else if (type == DeviceType.Eb3)
                    device = CreateDeviceEb3(args);
                    else if (type == DeviceType.EbCloud)
                    device = CreateDeviceEbCloud(args);
                    if (device != null)
                    {
                        var snmpCommunity = args.GetStringValue("snmpCommunity");
                        var displayMode = args.GetStringValue("displayMode");
                        var description = args.GetStringValue("desc");
                        var queues = DataBase.QueueFactory.GetAllForOIDs(args.GetOidList("queues"));

                        // The SNMP community is not stored for EbCloud devices; description,
                        // report name, display mode and queues are applied to every created type.
                        if (type != DeviceType.EbCloud)
                        device.SnmpCommunity = snmpCommunity;
                        device.Description = description;
                        device.NameForReport = nameForReport;
                        device.EbnDisplayMode = EnumUtil.Parse<quaravan.ToolBox.Misc.EbnDisplayMode>(displayMode);
                        device.AddQueues(queues);

                        if (quaravan.Core.DB.DataBase.DeviceFactory.LicensesAvailable > 0)
                        {
                            device.License = true;
                        }

                        WriteLogForDeviceCreatedEvent(device, queues);

                        // On success only the new Oid is returned; EbxGetDevice takes this form as
                        // its oid argument.
                        return new JObject { { "oid", device.Oid.ToString() } };
                    }

                    return WebTools.CreateErrorJson("unknown device type");
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged with the execUser prefix and wrapped in the localized
                // add-device error, so for example the endpoint-not-found text from
                // CreateDeviceEbx becomes its argument.
                Logger.Management().Error(execUser + " " + ex);
                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.box.add.device.error"), ex.Message));
            }
        }

        /// <summary>
        /// Tries to copy the given device with a new ip address in database and returns an Ajax return object. This results in a success- or error-message for the client (UI)
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxCopyDevice(WebRequestArguments args)
        {
            try
            {
                // Copy requests use the argument names serialNumber and description, not the
                // serial and desc used by EbxAddDevice.
                var ip = args.GetStringValue("ip");
                var serialNumber = args.GetStringValue("serialNumber");
                var description = args.GetStringValue("description");
                var nameForReport = args.GetStringValue("nameForReport");
                // Validation depends on the mode, as in EbxAddDevice, but these two errors are
                // plain English texts, not translated keys.
                if (App.Config.CloudMode)
                {
                    if (string.IsNullOrEmpty(serialNumber))
                        return WebTools.CreateErrorJson("Empty serial number");
                }
                else
                {
                    if (string.IsNullOrEmpty(ip))
                        return WebTools.CreateErrorJson("Empty ip address");
                }

                if (App.Config.ReportUseNameForReportDevice)
                {
                    if (string.IsNullOrWhiteSpace(nameForReport))
                    {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                    }
                }

                // An Oid that parses as null skips the lookup, so a missing argument and an
                // unknown device both give the same not-found error.
                var sourceOid = quaravan.Core.DB.DataBase.Oid.Parse(args.GetStringValue("originalDeviceOid"));
                var originalDevice = sourceOid.IsNull ? null : quaravan.Core.DB.DataBase.DeviceFactory.FindByOID(sourceOid);
                if (originalDevice == null)
                {
                    return WebTools.CreateErrorJson("Could not find device in database");
                }

                IDevice existingDevice = null;
                if (App.Config.CloudMode)
                {
                    existingDevice = DataBase.DeviceFactory.FindBySerialNumber(serialNumber, DeviceType.EbCloud);
                }
                else
                {
                    existingDevice = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
                }
                // In cloud mode the duplicate error mentions the serial number; otherwise the
                // general already-exists text is used.
                if (existingDevice != null)
                {
                    if (App.Config.CloudMode)
                    {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists_serial"));
                    }
                    return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists"));
                }

                // Only the uniqueness checks run here; the non-blank check for the report name
                // happened earlier, before the source device was loaded.
                if (App.Config.ReportUseNameForReportDevice)
                {
                    var otherDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                    if (otherDevice != null)
                    {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), otherDevice.UniqueIdentifier + " (" + otherDevice.Type.ToString() + ")"));
                    }

                    var virtualQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);
                    if (virtualQueue != null)
                    {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), virtualQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                    }
                }

                // Copy builds the new device from the source with the given IP and serial.
                // Description and report name from the request then replace what the copy holds.
                var newDevice = DataBase.DeviceFactory.Copy(originalDevice, newIpAddress: ip, newSerialNumber: serialNumber);
                newDevice.Description = description;
                newDevice.NameForReport = nameForReport;

                // We can force copied device as online or offline
                if (args.GetStringValue("isOffline") != "true")
                    InitializeSingleDevice(newDevice);

                if (quaravan.Core.DB.DataBase.DeviceFactory.LicensesAvailable > 0)
                {
                    newDevice.License = true;
                }

                // The logged queues are looked up from the copy's QueueIds, since this request
                // carries no queue list.
                WriteLogForDeviceCreatedEvent(newDevice, DataBase.QueueFactory.GetAllForOIDs(newDevice.QueueIds));

                return new JObject { { "oid", newDevice.Oid.ToString() } };
            }
            catch (Exception ex)
            {
                Logger.Management().Error(execUser + " " + ex);
                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.box.add.device.error"), ex.Message));
            }
        }

        /// <summary>
        /// Executes a batch change on all selected devices based on network.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxBatchChange(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                var changeType = args.GetStringValue("type");
                var changeValue = args.GetStringValue("value");

                // The selection is rebuilt on the server from the same paging and filter arguments
                // as the table, so the action applies to whatever devices that query returns now.
                var deviceOids = DataBase.DeviceFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

                if (deviceOids.Count > 0)
                {
                    // Log text for the selection size: with allSelected the count gets an "all-"
                    // prefix, so 25 devices give "all-25", otherwise just "25".
                    var selectionInfo = args.GetStringValue("allSelected") == "true" ? (deviceOids.Count <= 0 ? "all" : "all-" + deviceOids.Count.ToString()) : deviceOids.Count.ToString();

                    Logger.Management().Info(string.Format("[{0}] Batch change '{1}' for {2} selected devices", execUser, changeType, selectionInfo));

                    // Most branches break and end with an empty JObject meaning success.
                    // Subscribe, import-roles and initialize return their own messages with
                    // counts, and error cases return immediately.
                    switch (changeType)
                    {
                        case "doSelectedSubscribe":
                            // A partial result gives a warning rather than an error; for example,
                            // 8 renewed out of 10 gives a warning showing both numbers.
                            var renewed = RenewSubscriptions(deviceOids);
                            var msg = string.Format(Text.GetText("ebx.box.batch.subscribe.result"), renewed, deviceOids.Count);
                            return renewed < deviceOids.Count ? WebTools.CreateWarningJson(msg) : WebTools.CreateSuccessJson(msg);

                        case "doSelectedSetPrices":
                            if (!App.Installation.ProVersion)
                                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version",lang));
                            var devicesConfigured = DataBase.DeviceFactory.MultipleSetPrices(execUser, deviceOids, args.ToMap());
                            // A result of -1 means a negative price was requested. The arguments
                            // are logged and a translated error is returned.
                            if (devicesConfigured == -1)
                            {
                                Logger.Management().Error(string.Format("[{0}] tried to set price to a negative value: '{1}'", execUser, args));
                                return WebTools.CreateErrorJson(Text.GetText("ebx.panel.prices.error.negative_price",lang));
                            }
                            break;

                        case "doSelectedSetQuotas":
                            // useQuotas "false" only switches quotas off and leaves the stored
                            // values as they are; any other value writes the values first and then
                            // switches quotas on.
                            if (args.GetStringValue("useQuotas") == "false")
                            {
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, deviceOids, false);
                            }
                            else
                            {
                                DataBase.DeviceFactory.MultipleChangeQuota(execUser, deviceOids, args.ToMap(), false); // sets the quotas first, so that when they are switched on, they already have values.
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, deviceOids, true);
                            }
                            break;

                        case "doSelectedChangeEwb":
                            DataBase.DeviceFactory.MultipleChangeEwbSettings(execUser, deviceOids, args.ToMap());
                            break;

                        case "doSelectedSetQueues":
                        case "doSelectedClearQueues":
                        // Setting and clearing share one call: both pass the OID list parsed from
                        // value to MultipleSetQueues, so clearing depends on that list being
                        // empty.
                        DataBase.DeviceFactory.MultipleSetQueues(execUser, deviceOids, WebRequestArguments.ParseOidList(changeValue));
                            break;

                        case "doSelectedImportRoles":
                            var successCount = ImportRolesIn(deviceOids);
                            // Here a partial result counts as an error, whereas subscribe and
                            // initialize report a partial result as a warning.
                            return successCount < deviceOids.Count
                                ? WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.box.batch.import_roles.result_nok"), successCount, deviceOids.Count))
                                : WebTools.CreateSuccessJson(string.Format(Text.GetText("ebx.box.batch.import_roles.result_ok"), successCount, deviceOids.Count));

                        case "doSelectedChangePrint":
                            DataBase.DeviceFactory.MultipleChangePrintSettings(execUser, deviceOids, args.ToMap());
                            break;

                        case "doSelectedLicense":
                            // Every selected device gets License set to true.
                            DataBase.DeviceFactory.GetAllForOIDs(deviceOids).ForEach(device => device.License = true);
                            break;

                        // Deletion runs in a fixed order. First the permissions of all devices are
                        // removed. Then, for each ebx queue, its jobs are deleted, its monitor
                        // stops monitoring it, and the queue record is deleted. After that the
                        // OutputManager instances are removed, and last the device records. If a
                        // queue's monitor cannot be found, the method returns at once: the devices
                        // stay in place while the steps already done remain done.
                        case "doSelectedDelete":
                            var devices = DataBase.DeviceFactory.GetAllForOIDs(deviceOids);
                            devices.ForEach(device => DataBase.PermissionFactory.DeleteAllForEbx(execUser, device));
                            foreach (IDevice d in devices)
                            {
                                foreach (IQueue q in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(d.Oid))
                                {
                                    // Each ebx queue's monitor is looked up so that the
                                    // PrinterManager on it can be told to stop monitoring that
                                    // queue.
                                    var m = DataBase.MonitorFactory.FindByOID(q.MonitorID);
                                    if (m != null)
                                    {
                                        Logger.Management().Info(string.Format("[{0}] remove queue '{1}'", execUser, q.Name));
                                        var jobsForQueue = DataBase.JobFactory.GetAllForQueue(q);
                                        if (jobsForQueue.Count > 0)
                                        {
                                            Logger.Management().Info(string.Format("[{0}] delete {1} jobs", execUser, jobsForQueue.Count));
                                            // The queue's jobs are deleted with the
                                            // DeletedByPolicy reason and without a source log
                                            // entry, before the queue itself is removed.
                                            new JobRemover().DeleteJobsNoSourceLog(jobsForQueue, EcoReason.DeletedByPolicy);
                                        }

                                        // Monitoring is stopped on the queue's monitor while the
                                        // queue record still exists; the record is deleted right
                                        // after.
                                        new PrinterManagerConnector(m.IpAddress, m.Port).StopMonitoring(q);
                                        DataBase.QueueFactory.Delete(new List<quaravan.Core.DB.OID> { q.Oid });
                                    }
                                    else
                                    {
                                        Logger.Management().Error(string.Format("[{0}] unknown monitor BsonId '{1}'", execUser, q.MonitorID));
                                        return WebTools.CreateErrorJson("unknown monitor");
                                    }
                                }
                            }
                            // Remove device from OutputManager registry first, so it can't be called from the event service anymore.
                            foreach (IDevice d in devices)
                            {
                                OutputManager.RemoveInstance(d);
                            }
                            DataBase.DeviceFactory.Delete(devices.Select(device => device.Oid));
                            break;

                        case "doInitialize":
                            // Reuses the same per-device initialization as a device copy, spread
                            // over the selection by InitializeDevices.
                            var initializedCount = InitializeDevices(deviceOids);
                            var initializeMessage = string.Format(Text.GetText("ebx.menu.do.initialize.result"), initializedCount, deviceOids.Count);
                            return initializedCount < deviceOids.Count ? WebTools.CreateWarningJson(initializeMessage) : WebTools.CreateSuccessJson(initializeMessage);

                        case "doSelectedChangeCard":
                            DataBase.DeviceFactory.MultipleChangeCardSettings(execUser, deviceOids, args.ToMap());
                            break;

                        default:
                            return WebTools.CreateErrorJson("unknown change type");
                    }

                    // An empty object means success for the branches that do not build their own
                    // message.
                    return new JObject();
                }
                else
                {
                    // Reached when the query returns no device OIDs.
                    return WebTools.CreateErrorJson("nothing selected");
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Runs an ebx check and sets all required information like model name and serial number.
        /// </summary>
        /// <param name="oids"></param>
        /// <returns></returns>
        private int InitializeDevices(List<OID> oids)
        {
            // Only OIDs that still resolve to devices are initialized. The log shows that count,
            // which can be lower than the OID count the caller compares the result against.
            List<IDevice> devices = DataBase.DeviceFactory.GetAllForOIDs(oids);
            Logger.Management().Info(string.Format("[{0}] initialize {1} devices", execUser, devices.Count));

            // MultiThreadedPredicate runs InitializeSingleDevice over the devices, and its result
            // is used as the number handled successfully. Types other than Ebx and Eb3 return
            // false and are not counted.
            int counter = new MultiThreadedPredicate<IDevice>(devices).Start(device => InitializeSingleDevice(device));

            Logger.Management().Info(string.Format("[{0}] initialized {1} devices", execUser, counter));

            return counter;
        }

        /// <summary>
        /// Refreshes model and serial from the live device. For Ebx the steps are: check the device
        /// and read model and serial, auto-configure, store the values, update staple support, then
        /// renew the own event subscription and, unless KeepOtherSubscribes is set, remove foreign
        /// subscriptions. Eb3 uses SNMP and keeps the old values unless both model and serial come
        /// back non-empty. Other types return false without contacting anything.
        /// </summary>
        private static bool InitializeSingleDevice(IDevice device)
        {
            if (device.Type == DeviceType.Ebx)
            {
                // The second argument is true here, the same flag CreateDeviceEbx takes from its
                // roles argument; EbxDoGetSerial passes false.
                Tuple<string, string> info = new EbxChecker(device).CheckDeviceAndGetModelAndSerialNumber(device, true);

                OutputManager om = OutputManager.GetInstance(device, "InitializeSingleDevice1");
                om.AutoConfigure();

                device.Model = info.Item1;
                device.SerialNumber = info.Item2;

                EbxChecker.UpdateStaple(device);

                om = OutputManager.GetInstance(device, "InitializeSingleDevice2");
                om.RenewOrCreateSubscription();
                if (!App.Config.KeepOtherSubscribes)
                {
                    om.UnsubscribeAllForeignEvents();
                }
                return true;
            }
            else if (device.Type == DeviceType.Eb3)
            {
                // The SNMP client is built from the device object, whereas CreateDeviceEb3 passes
                // the configured SNMP port and timeout and the request's community explicitly.
                var snmp = new Snmp(device);
                string modelName = snmp.GetModelName();
                string serialNumber = snmp.GetSerialNumber();

                if (!string.IsNullOrEmpty(modelName) && !string.IsNullOrEmpty(serialNumber))
                {
                    device.Model = modelName;
                    device.SerialNumber = serialNumber;
                }
                // Eb3 reports success even when SNMP returned nothing usable, so such a device
                // still counts as initialized.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renews the UWI Event Subscriptions on given devices.
        /// </summary>
        /// <param name="oids"></param>
        /// <returns></returns>
        private int RenewSubscriptions(List<OID> oids)
        {
            // Works like InitializeDevices but only for Ebx devices: each has its own subscription
            // renewed and, unless KeepOtherSubscribes is set, foreign subscriptions removed. Other
            // types return false and lower the reported count.
            List<IDevice> devices = DataBase.DeviceFactory.GetAllForOIDs(oids);
            Logger.Management().Info(string.Format("[{0}] subscribe {1} devices", execUser, devices.Count));

            int counter = new MultiThreadedPredicate<IDevice>(devices).Start(device => {
                if (device.Type == DeviceType.Ebx)
                {
                    OutputManager om = OutputManager.GetInstance(device, "RenewSubscriptions");
                    om.RenewOrCreateSubscription();
                    if (!App.Config.KeepOtherSubscribes)
                    {
                        om.UnsubscribeAllForeignEvents();
                    }
                    return true;
                }
                return false;
            });

            Logger.Management().Info(string.Format("[{0}] subscribed {1} devices", execUser, counter));

            return counter;
        }

        /// <summary>
        /// Imports the roles of every available device.
        /// </summary>
        /// <param name="oids"></param>
        /// <returns></returns>
        private int ImportRolesIn(List<OID> oids)
        {
            // The devices list also serves as the failure list. Each Ebx device that gets through
            // auto-configuration and role update removes itself, so what remains afterwards are
            // non-Ebx devices and those whose update did not finish.
            var devices = DataBase.DeviceFactory.GetAllForOIDs(oids);
            Logger.Management().Info(string.Format("[{0}] update roles for {1} devices", execUser, devices.Count));

            int counter = new MultiThreadedPredicate<IDevice>(devices).Start(device => {
                if (device.Type == DeviceType.Ebx)
                {
                    OutputManager.GetInstance(device, "ImportRolesIn1").AutoConfigure();
                    OutputManager.GetInstance(device, "ImportRolesIn2").UpdateRoles();
                    // List<T> does not support concurrent changes, so removals made from the
                    // predicate's threads are serialised with this lock.
                    lock (devices)
                    {
                        devices.Remove(device);
                    }
                    return true;
                }
                return false;
            });

            if (devices.Count > 0)
            {
                // The remaining devices are reported in one EventLogger error entry, with one IP
                // address per line.
                EventLogger.Error("ebx.box.batch.import_roles.logger.result", String.Join(Environment.NewLine, devices.Select(device => string.Join(" ,", new string[] { device.IpAddress }))));
            }

            Logger.Management().Info(string.Format("[{0}] updated roles for {1} devices", execUser, counter));

            return counter;
        }

        /// <summary>
        /// Switches the license on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoSwitchLicense(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                // Any value other than the exact string "true" means off.
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (!on || DataBase.DeviceFactory.LicensesAvailable > 0) //do not allow to turn on the license if no licenses available
                        {
                            device.License = on; //change the license

                            Logger.Management().Info(string.Format("[{0}] device {1}: License > switched {2}", execUser, device.UniqueIdentifier, on ? "on" : "off"));

                            return new JObject
                            {
                                {"on", device.License}
                            };
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} > not enough licenses", execUser, device.UniqueIdentifier));
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.no.more.license", lang));
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the local client IP address of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeClientLocalIpAddress(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newValue = args.GetStringValue("client_local_ip_address");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // The value is stored as sent, including an empty string, with no format
                        // check. The response echoes what was saved.
                        device.LocalIpAddress = newValue;

                        Logger.Management().Info(string.Format("[{0}] device {1}: LocalIpAddress > '{2}'", execUser, device.UniqueIdentifier, newValue));

                        return new JObject
                        {
                            {"client_local_ip_address", device.LocalIpAddress}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        public JObject EbxDoChangeClientLocalHostname(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newValue = args.GetStringValue("client_local_hostname");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Stored without validation. An empty hostname makes EbxGetDevice show the
                        // could-not-be-obtained text and, when client printing uses hostnames, add
                        // a warning.
                        device.LocalHostname = newValue;

                        Logger.Management().Info(string.Format("[{0}] device {1}: LocalHostname > '{2}'", execUser, device.UniqueIdentifier, newValue));

                        return new JObject
                        {
                            {"client_local_hostname", device.LocalHostname}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the description of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeDescription(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newDescription = args.GetStringValue("description");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // The description is free text; it is stored as sent and echoed back.
                        device.Description = newDescription;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Description > '{2}'", execUser, device.UniqueIdentifier, newDescription));

                        return new JObject
                        {
                            {"description", device.Description}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the nameForReport of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeNameForReport(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newNameForReport = args.GetStringValue("nameForReport");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // When report names are enforced, the new name is checked as in
                        // EbxAddDevice, using the ".change" variant of the in-use message. Without
                        // enforcement it is stored as sent, even when empty.
                        if (App.Config.ReportUseNameForReportDevice)
                        {
                            if (string.IsNullOrWhiteSpace(newNameForReport))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                            }

                            var otherDevice = DataBase.DeviceFactory.FindByNameForReport(newNameForReport,true);
                            if (otherDevice != null)
                            {
                                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), otherDevice.UniqueIdentifier + " (" + otherDevice.Type.ToString() + ")"));
                            }

                            var virtualQueue = DataBase.QueueFactory.FindByNameForReport(newNameForReport);
                            if (virtualQueue != null)
                            {
                                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), virtualQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                            }

                            // The old name is kept so existing records can be renamed from the old
                            // name to the new one. The device already carries the new name when
                            // the record update fails and the already-running error is returned.
                            var oldNameForReport = device.NameForReport;
                            device.NameForReport = newNameForReport;

                            if(!DataBase.RecordFactory.UpdateNameForReport(oldNameForReport, device.NameForReport))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_already_running"));
                            }
                        }
                        else
                        {
                            device.NameForReport = newNameForReport;
                        }

                        Logger.Management().Info(string.Format("[{0}] device {1}: nameForReport > '{2}'", execUser, device.UniqueIdentifier, newNameForReport));

                        return new JObject
                        {
                            {"nameForReport", device.NameForReport}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the serial number of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeSerial(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newSerial = args.GetStringValue("serial");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Stores whatever serial the request carries and logs it under the
                        // device's IP address.
                        device.SerialNumber = newSerial;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Serial > '{2}'", execUser, device.IpAddress, newSerial));

                        return new JObject
                        {
                            {"serial", device.SerialNumber}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoGetSerial(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string serial = args.GetStringValue("serial");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // The serial is read from the device itself, not taken from the request.
                        // Ebx devices go through EbxChecker and also get their model refreshed;
                        // Eb3 devices are queried over SNMP and keep the old serial if the answer
                        // is empty; other types just return the stored value.
                        if (device.Type == DeviceType.Ebx)
                        {
                            var info = new EbxChecker(device).CheckDeviceAndGetModelAndSerialNumber(device, false);
                            device.Model = info.Item1;
                            device.SerialNumber = info.Item2;
                            Logger.Management().Info(string.Format("[{0}] device {1}: Model > '{2}'", execUser, device.IpAddress, device.Model));
                        }
                        else if (device.Type == DeviceType.Eb3)
                        {
                            string serialNumber = new Snmp(device).GetSerialNumber();
                            if (!string.IsNullOrEmpty(serialNumber))
                            {
                                device.SerialNumber = serialNumber;
                            }
                        }

                        Logger.Management().Info(string.Format("[{0}] device {1}: Serial > '{2}'", execUser, device.IpAddress, device.SerialNumber));

                        return new JObject
                        {
                            {"serial", device.SerialNumber}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Resolves the hostname of the device to its IP address.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoGetResolvedIp(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Resolution starts from the stored IpAddress, which may hold a host name.
                        // An empty result keeps the previous resolved IP, so the response can
                        // still show an older value.
                        var resolvedIpAddress = DataBase.DeviceFactory.ResolveHostnameToIpAddress(device.IpAddress, true);
                        if (!string.IsNullOrEmpty(resolvedIpAddress))
                            device.ResolvedIpAddress = resolvedIpAddress;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Resolved IP > '{2}'", execUser, device.IpAddress, device.ResolvedIpAddress));

                        return new JObject
                        {
                            {"resolvedIp", device.ResolvedIpAddress}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Change sender email address of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeSenderEmail(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                // The sender address comes from the "sender" argument and is stored without any
                // format check.
                string newSender = args.GetStringValue("sender");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        device.SenderEmail = newSender;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Sender Email > '{2}'", execUser, device.UniqueIdentifier, newSender));

                        return new JObject
                        {
                            {"senderEmail", device.SenderEmail}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the location of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeLocation(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                // The location text is stored as sent and echoed back as "location".
                string newLocation = args.GetStringValue("location");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        device.Location = newLocation;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Location > '{2}'", execUser, device.UniqueIdentifier, newLocation));

                        return new JObject
                        {
                            {"location", device.Location}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the port of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangePort(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                // A missing or non-numeric port parses to 0 and is stored as 0; the value is not
                // range-checked.
                int port = 0; int.TryParse(args.GetStringValue("port"), out port);
                var ssl = args.GetStringValue("ssl") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // The ssl argument decides which port is changed: PortSsl when true,
                            // Port otherwise. The SSL switch itself is changed by EbxDoChangeSsl.
                            if (ssl)
                            {
                                device.EbxOrNull.PortSsl = port;
                                Logger.Management().Info(string.Format("[{0}] device {1}: Ebx.PortSsl > '{2}'", execUser, device.IpAddress, port));
                                // After the change, the device's OutputManager is removed from the
                                // registry, so a later GetInstance does not reuse one created with
                                // the old port.
                                OutputManager.RemoveInstance(device);
                                return new JObject
                                {
                                    {"port", device.EbxOrNull.PortSsl}
                                };
                            }
                            else
                            {
                                device.EbxOrNull.Port = port;
                                Logger.Management().Info(string.Format("[{0}] device {1}: Ebx.Port > '{2}'", execUser, device.IpAddress, port));
                                OutputManager.RemoveInstance(device);
                                return new JObject
                                {
                                    {"port", device.EbxOrNull.Port}
                                };
                            }
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("not Ebx device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches SSL on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeSsl(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            device.EbxOrNull.Ssl = on;
                            Logger.Management().Info(string.Format("[{0}] device {1}: Ebx.Ssl > switched {2}", execUser, device.IpAddress, on ? "on" : "off"));
                            // As after a port change, the device's OutputManager is removed so a
                            // later GetInstance does not reuse one created under the old SSL
                            // setting.
                            OutputManager.RemoveInstance(device);
                            return new JObject
                            {
                                {"on", device.EbxOrNull.Ssl}
                            };
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("not Ebx device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Sets the e-Bridge Next SSLEWB value (true or false).
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeSslEwb(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Unlike the SSL switch and the ports, a SslEwb change leaves the
                            // OutputManager instance in place.
                            device.EbxOrNull.SslEwb = on;
                            Logger.Management().Info(string.Format("[{0}] device {1}: Ebx.SslEwb > switched {2}", execUser, device.IpAddress, on ? "on" : "off"));
                            return new JObject
                            {
                                {"on", device.EbxOrNull.SslEwb}
                            };
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("not Ebx device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        public JObject EbxDoChangeSslEwbSpecified(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Stores whether an SslEwb value has been specified; EbxGetDevice
                            // sends it as ssl_ewb_specified next to ssl_ewb.
                            device.EbxOrNull.SslEwbSpecified = on;
                            Logger.Management().Info(string.Format("[{0}] device {1}: Ebx.SslEwbSpecified > switched {2}", execUser, device.IpAddress, on ? "on" : "off"));
                            return new JObject
                            {
                                {"on", device.EbxOrNull.SslEwbSpecified}
                            };
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("not Ebx device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches ippUrl on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeIpps(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // On switches the connection type to Ipps and off switches it back to Raw;
                        // a stored IPP URL is kept in both cases.
                        device.ConnectionType = on ? DeviceConnectionType.Ipps : DeviceConnectionType.Raw;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Connection Type > switched {2}", execUser, device.UniqueIdentifier, device.ConnectionType.ToString()));

                        if (string.IsNullOrEmpty(device.IppUrl))
                        {
                            device.IppUrl = "https://" + device.IpAddress + ":443/Print";
                            Logger.Management().Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.UniqueIdentifier, device.IppUrl));
                        }

                        return new JObject
                        {
                            {"on", device.ConnectionType == DeviceConnectionType.Ipps},
                            {"value",device.IppUrl}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the ipp url of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeIppUrl(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newIppUrl = args.GetStringValue("ipp_url");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Stores the URL as sent, without a format check, and echoes it back as
                        // ipp_url.
                        device.IppUrl = newIppUrl;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, newIppUrl));

                        return new JObject
                        {
                            {"ipp_url", device.IppUrl}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the ipp url of the corresponding ebx device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeEbxIppUrl(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newIppUrl = args.GetStringValue("ipp_url");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Same steps as EbxDoChangeIppUrl: the URL is written to the device found
                        // by oid and logged with its IP address.
                        device.IppUrl = newIppUrl;

                        Logger.Management().Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, newIppUrl));

                        return new JObject
                        {
                            {"ipp_url", device.IppUrl}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the virtual queue to retry failed jobs of an ebx device on another virtual queue.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxChangeVQueue(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                var id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        var targetOid = args.GetStringValue("target");

                        IQueue target = null;
                        // An empty target clears the fallback on the device and all its ebx
                        // queues, then answers with an empty object. A target OID that resolves to
                        // no queue also gets an empty object but changes nothing.
                        if (string.IsNullOrEmpty(targetOid))
                        {
                            device.FallbackQueueID = null;
                            foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid))
                            {
                                queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
                            }
                            Logger.Management().Info(string.Format("[{0}] queue '{1}': HandleFailedJobs > delete", execUser, device.UniqueIdentifier));
                        }
                        else if ((target = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(targetOid))) != null)
                        {
                            // A fallback is refused when the device's ebx queues are spread over
                            // several monitors; in that case any existing fallback is cleared as
                            // well before the error is returned.
                            if (AreFallbackQueuesFromDifferentMonitors(device.Oid))
                            {
                                RemoveFallbackQueue(device);
                                return WebTools.CreateErrorJson(Text.GetText("ebx.box.fallback.queue.different.monitors", lang));
                            }
                            SetFallbackQueue(device, target);
                            Logger.Management().Info(string.Format("[{0}] queue '{1}': HandleFailedJobs > move to '{2}'", execUser, device.UniqueIdentifier, target.Name));

                            return new JObject
                            {
                                {"queue", device.FallbackQueueID.ToString()}
                            };
                        }

                        return new JObject();
                    }
                }

                // In this handler, a blank or unknown device oid is logged and reported as an
                // unknown queue.
                Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown queue");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches notification on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoNotifyFailedJobs(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string on = args.GetStringValue("on");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // The flag is set on the device and copied to each of its ebx queues, the
                        // same synchronisation EbxGetDevice performs when the panel is opened.
                        device.NotifyUserAboutFailedJobs = on == "true";
                        foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid))
                        {
                            queue.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
                        }
                        return new JObject
                        {
                            {"on", device.NotifyUserAboutFailedJobs}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown queue BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown queue");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the update user and update password of the device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeCredentials(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Name and password arrive Base64-encoded and are decoded first. Both
                            // must be non-empty after decoding, and the name is checked first, so
                            // a request missing both reports the empty admin name.
                            string newName = WebTools.DecodeBase64(args.GetStringValue("name"));
                            string newPass = WebTools.DecodeBase64(args.GetStringValue("pass"));

                            if (!string.IsNullOrEmpty(newName))
                            {
                                if (!string.IsNullOrEmpty(newPass))
                                {
                                    device.EbxOrNull.AdminName = newName;
                                    device.EbxOrNull.AdminPass = newPass;
                                    return new JObject
                                {
                                    {"message", Text.GetText("ebx.box.change.creds.message",lang)}
                                };
                                }
                                else
                                {
                                    Logger.Management().Error(string.Format("[{0}] empty admin password)", execUser));
                                    return WebTools.CreateErrorJson(Text.GetText("ebx.box.change.creds.empty.pass",lang));
                                }
                            }
                            else
                            {
                                Logger.Management().Error(string.Format("[{0}] empty admin name)", execUser));
                                return WebTools.CreateErrorJson(Text.GetText("ebx.box.change.creds.empty.admin",lang));
                            }
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.UniqueIdentifier, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("not Ebx device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Adds another virtual queues to the list of virtual queues.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoAddVirtualQueues(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string queues = args.GetStringValue("queues");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // The queues argument is parsed into an OID list and resolved to queue
                        // objects. The response is rebuilt by CreateQueueList from the device's
                        // queue IDs after the change, so the client receives the full current
                        // assignment, not only the added queues.
                        var qs = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                        device.AddQueues(qs);
                        var queuenames = qs.Select(queue => queue.Name).ToList();

                        Logger.Management().Info(string.Format("[{0}] device {1}: {2} queue(s) assign: '{3}'", execUser, device.UniqueIdentifier, qs.Count, string.Join("', '", queuenames.ToArray())));

                        return new JObject {
                            { "virtual_queues", CreateQueueList(device) }
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Removes queues from the list of virtual queues.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoRemoveQueues(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string queues = args.GetStringValue("queues");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        var qs = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                        device.RemoveQueues(qs);
                        var queuenames = qs.Select(queue => queue.Name).ToList();

                        // The format string uses {4} for the new count before {3} for the names;
                        // the placeholders follow argument positions, not reading order.
                        Logger.Management().Info(string.Format("[{0}] device {1}: {2} queue(s) removed (new count: {4}): '{3}'", execUser, device.UniqueIdentifier, qs.Count, string.Join("', '", queuenames.ToArray()), device.QueueIds.Count));

                        return new JObject {
                            { "virtual_queues", CreateQueueList(device) }
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Resolves the device's assigned queue IDs, keeps Virtual and IppVirtual queues, and adds
        /// a translated hint to those whose monitor is found; the result has the same shape as
        /// virtual_queues in EbxGetDevice. Monitors are loaded once per call.
        /// </summary>
        private JArray CreateQueueList(IDevice device)
        {
            var virtualQueuesjson = new JArray();

            var monitorsjson = DataBase.MonitorFactory.GetAll();
            foreach (IQueue q in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds))
            {
                if (q.Type == QueueType.Virtual || q.Type == QueueType.IppVirtual)
                {
                    JObject virtualQueue = new JObject();

                    virtualQueue.Add("oid", q.Oid.ToString());
                    virtualQueue.Add("name", q.Name);

                    foreach (IMonitor m in monitorsjson)
                    {
                        if (m.Oid.Equals(q.MonitorID))
                        {
                            virtualQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", App.Config.Language), q.Name, m.HostName, m.IpAddress));
                            break;
                        }
                    }

                    virtualQueuesjson.Add(virtualQueue);
                }
            }

            return virtualQueuesjson;
        }

        /// <summary>
        /// Imports roles of an Ebx device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoImportRoles(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            Logger.Management().Info(string.Format("[{0}] device {1} UpdateRoles", execUser, device.IpAddress));
                            // Roles are imported in two steps on separately fetched OutputManager
                            // instances: auto-configuration first, then the role update, the same
                            // order ImportRolesIn uses for batches.
                            OutputManager.GetInstance(device, "EbxDoImportRoles1").AutoConfigure();
                            OutputManager.GetInstance(device, "EbxDoImportRoles2").UpdateRoles();
                            return new JObject();
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is no e-BridgeX device ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("no e-BridgeX device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                // Two messages that mean the device is busy are detected by substring and replaced
                // with a translated explanation; any other exception message is passed through
                // unchanged.
                string message = ex.Message;
                Logger.Management().Error(ex);
                if (message.Contains("User is operating another service") || message.Contains("User is operating the panel"))
                {
                    message = Text.GetText("ebx.error.user_is_operating_another_service");
                }
                return WebTools.CreateErrorJson(message);
            }
        }

        /// <summary>
        /// Gets the subscriptions of an Ebx device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxGetSubscriptionList(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Each of the three subscription lists becomes its own JArray: device,
                            // user and workflow events.
                            OutputManager om = OutputManager.GetInstance(device, "EbxGetSubscriptionList");
                            return new JObject
                            {
                                {"deviceSubs", new JArray(om.GetDeviceEventsSubscription())},
                                {"userSubs", new JArray(om.GetUserEventsSubscription())},
                                {"workflowSubs", new JArray(om.GetWorkflowEventsSubscription())}
                            };
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is no e-BridgeX device ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("no e-BridgeX device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Unsubscribes the given event from the given Ebx device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxUnsubscribe(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                string type = args.GetStringValue("type");
                string addr = args.GetStringValue("addr");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Nothing is unsubscribed when addr is empty or the type is not
                            // device, user or workflow, yet the handler still answers with an
                            // empty JObject meaning success.
                            if (!string.IsNullOrEmpty(addr))
                            {
                                OutputManager om = OutputManager.GetInstance(device, "EbxUnsubscribe");
                                switch (type)
                                {
                                    case "device":
                                        Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe device events for '{2}'", execUser, device.IpAddress, addr));
                                        om.UnsubscribeDeviceEvents(new string[] { addr });
                                        break;

                                    case "user":
                                        Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe user events for '{2}'", execUser, device.IpAddress, addr));
                                        om.UnsubscribeUserEvents(new string[] { addr });
                                        break;

                                    case "workflow":
                                        Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe workflow events for '{2}'", execUser, device.IpAddress, addr));
                                        om.UnsubscribeWorkflowEvents(new string[] { addr });
                                        break;
                                }
                            }
                            return new JObject();
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is no e-BridgeX device ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("no e-BridgeX device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Unsubcribes all other subscriptions from the given Ebx device except our own one.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxUnsubscribeAll(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            OutputManager om = OutputManager.GetInstance(device, "EbxUnsubscribeAll");
                            // Each of the three subscription kinds is listed, and every address in
                            // that list is unsubscribed in one call. An empty list skips both the
                            // call and its log line.
                            var devices = om.GetDeviceEventsSubscription();
                            if (devices.Count > 0)
                            {
                                Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe device events for all addresses", execUser, device.IpAddress));
                                om.UnsubscribeDeviceEvents(devices.ToArray());
                            }

                            var users = om.GetUserEventsSubscription();
                            if (users.Count > 0)
                            {
                                Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe user events for all addresses", execUser, device.IpAddress));
                                om.UnsubscribeUserEvents(users.ToArray());
                            }

                            var workflows = om.GetWorkflowEventsSubscription();
                            if (workflows.Count > 0)
                            {
                                Logger.Management().Info(string.Format("[{0}] device {1}: unsubscribe workflow events for all addresses", execUser, device.IpAddress));
                                om.UnsubscribeWorkflowEvents(workflows.ToArray());
                            }

                            return new JObject();
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is no e-BridgeX device ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("no e-BridgeX device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Subscribes our own subscription to the eventservice of the given Ebx device.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxSubscribeOwn(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                        {
                            // Creates the own subscription or renews the existing one; foreign
                            // subscriptions are not touched here.
                            OutputManager.GetInstance(device, "EbxSubscribeOwn").RenewOrCreateSubscription();
                            return new JObject();
                        }
                        else
                        {
                            Logger.Management().Error(string.Format("[{0}] device {1} is no e-BridgeX device ({2})", execUser, device.IpAddress, device.Oid.ToString()));
                            return WebTools.CreateErrorJson("no e-BridgeX device");
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Unlocks the given Ebx device and resets the failed attempts count.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxUnlockDevice(WebRequestArguments args)
        {
            try
            {
                var oid = args.GetStringValue("oid");
                IDevice device = null;

                // Unlocking resets the failed-attempt counter and removes the device's locked
                // sessions. After that, the lock condition used in EbxGetDevice no longer holds
                // whenever WrongAuthMaxTries is above zero.
                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.FailedAttemptsCount = 0;
                    DataBase.EbxSessionFactory.RemoveDeviceLockedSessions(device);
                }
                else
                {
                    Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));
                    return WebTools.CreateErrorJson("unknown device");
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
            // The success message is returned after the try block, so it is reached only when the
            // device was found and no exception was thrown.
            return WebTools.CreateSuccessJson(Text.GetText("esf.box.unlock.success"));
        }

        /// <summary>
        /// Switches InstantPrint on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoSwitchInstantPrintAllow(WebRequestArguments args)
        {
            try
            {
                string id = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        device.IsInstantPrintAllowed = on;
                        Logger.Management().Info(string.Format("[{0}] device {1}: InstantPrintAllow switched {2}", execUser, device.UniqueIdentifier, (on ? "on" : "off")));

                        // Switching off also removes the device from every InstantPrint
                        // queue-device relation. The log adds "s" for any count other than 1, so 0
                        // gives Items, 1 gives Item, and 3 gives Items.
                        if (!on)
                        {
                            int count = DataBase.InstantPrintFactory.RemoveDeviceFromAllQueueDeviceRelations(device);
                            Logger.Management().Info(string.Format("[{0}] device {1} has been removed from {2} active InstantPrint Item{3}", execUser, device.UniqueIdentifier, count, (count != 1 ? "s" : "")));
                        }

                        return new JObject
                        {
                            {"on", device.IsInstantPrintAllowed}
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the amount of a price.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoEditPrices(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            var prettyPrice = App.Config.CurrencyFormatUsage;
            try
            {
                // Prices can only be edited on pro installations, just as EbxGetDevice only sends
                // prices there.
                if (!App.Installation.ProVersion)
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version",lang));
                }

                string id = args.GetStringValue("oid");
                string key = args.GetStringValue("name");
                string value = args.GetStringValue("value");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        var json = new JObject();
                        // The value is parsed with the configured currency format into the stored
                        // integer amount; a negative result is rejected before any price is
                        // changed.
                        var newPrice = CurrencyParser.ParseFromRequest(value,prettyPrice);

                        if (newPrice < 0)
                        {
                            Logger.Management().Error(string.Format("[{0}] prevented to set price '{1}' to a negative value '{2}'", execUser, key, newPrice));
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.prices.error.negative_price",lang));
                        }

                        // An unknown price name matches no case, so nothing is stored, yet the
                        // change is still logged and the parsed value is returned formatted.
                        switch (key)
                        {
                            case "full_color_small":
                                device.Prices.FullColorSmall = newPrice;
                                break;
                            case "full_color_large":
                                device.Prices.FullColorLarge = newPrice;
                                break;
                            case "twin_color_small":
                                device.Prices.TwinColorSmall = newPrice;
                                break;
                            case "twin_color_large":
                                device.Prices.TwinColorLarge = newPrice;
                                break;
                            case "black_small":
                                device.Prices.BlackSmall = newPrice;
                                break;
                            case "black_large":
                                device.Prices.BlackLarge = newPrice;
                                break;
                            case "erasable_blue_large":
                                device.Prices.ErasableBlueLarge = newPrice;
                                break;
                            case "erasable_blue_small":
                                device.Prices.ErasableBlueSmall = newPrice;
                                break;
                            case "scan_color":
                                device.Prices.ScanColor = newPrice;
                                break;
                            case "scan_black":
                                device.Prices.ScanBlack = newPrice;
                                break;
                        }

                        Logger.Management().Info(string.Format("[{0}] device {1}: Prices '{2}' > '{3}'", execUser, device.UniqueIdentifier, key, newPrice));
                        // The response carries the value formatted again by CurrencyBuilder, so
                        // the client shows the normalised text rather than what was typed.
                        json.Add("value", new CurrencyBuilder().Create(newPrice, prettyPrice,false));

                        return json;
                    }
                }
                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches quotas on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoEnableQuotas(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string on = args.GetStringValue("on");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        device.UseQuota = on == "true";

                        Logger.Management().Info(string.Format("[{0}] device {1}: UseQuota switched {2}", execUser, device.UniqueIdentifier, (on == "true" ? "on" : "off")));

                        return new JObject {
                            { "on", device.UseQuota }
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches a quota on or off. If off, sets value to null in database. Return value null is NOT an error.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoSwitchQuota(WebRequestArguments args)
        {
            var oid = args.GetStringValue("oid");
            var name = args.GetStringValue("name");
            // On maps to 0 and off to null. Switching the color quota on therefore stores 0, which
            // EbxGetDevice reports as enabled with value 0.
            int? on = args.GetStringValue("on") == "true" ? 0 : (int?)null;
            var value = on;

            return ChangeQuota(oid, name, value);
        }

        /// <summary>
        /// Changes the value of a quota.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoEditQuotaData(WebRequestArguments args)
        {
            var oid = args.GetStringValue("oid");
            var name = args.GetStringValue("name");
            int value = 0;
            // An empty or non-numeric value parses to 0, which leaves the quota enabled with value
            // 0 rather than switching it off.
            int.TryParse(args.GetStringValue("value"), out value);

            return ChangeQuota(oid, name, value);
        }

        /// <summary>
        /// Changes a quota's value. Value null is a valid amount for database and resets the quota. Please do NOT mistake it for a failed request.
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private JObject ChangeQuota(string oid, string name, int? value)
        {
            var lang = App.Config.Language;
            try
            {
                IDevice device = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // newInt stays 0 for an unknown quota name, so such a request changes
                        // nothing but still answers with value 0 and is logged.
                        int? newInt = 0;
                        switch (name)
                        {
                            case "total":
                                device.Quota.Total = value;
                                newInt = device.Quota.Total;
                                break;

                            case "color":
                                device.Quota.Color = value;
                                newInt = device.Quota.Color;
                                break;

                            case "print":
                                device.Quota.Print = value;
                                newInt = device.Quota.Print;
                                break;

                            case "copy":
                                device.Quota.Copy = value;
                                newInt = device.Quota.Copy;
                                break;

                            case "scan":
                                device.Quota.Scan = value;
                                newInt = device.Quota.Scan;
                                break;

                            case "fax":
                                device.Quota.Fax = value;
                                newInt = device.Quota.Fax;
                                break;
                        }

                        // A null value means the quota was switched off, so it gets its own log
                        // wording rather than the value-change line.
                        if (!value.HasValue)
                        {
                            Logger.Management().Info(string.Format("[{0}] device {1}: Quota '{2}' switched off", execUser, device.UniqueIdentifier, name));
                        }
                        else
                        {
                            Logger.Management().Info(string.Format("[{0}] device {1}: Quota '{2}' > '{3}'", execUser, device.UniqueIdentifier, name, value));
                        }

                        return new JObject{
                        { "value", newInt }
                    };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the card profile.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeCardProfile(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                var oid = args.GetStringValue("oid");
                var cardProfileOid = args.GetStringValue("card");
                IDevice device = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        ICardProfile cardProfile = null;
                        // An empty card argument, or one that resolves to no profile, removes the
                        // assignment and answers with empty oid and name.
                        if (!string.IsNullOrEmpty(cardProfileOid))
                        {
                            cardProfile = DataBase.CardProfileFactory.FindByOID(DataBase.Oid.Parse(cardProfileOid));
                        }

                        if (cardProfile == null)
                        {
                            device.CardProfileID = null;
                            Logger.Management().Info(string.Format("[{0}] device {1}: CardProfile removed", execUser, device.UniqueIdentifier));
                            return new JObject {
                            { "oid", string.Empty },
                            { "name", string.Empty }
                        };
                        }
                        else
                        {
                            device.CardProfileID = cardProfile.Oid;
                            Logger.Management().Info(string.Format("[{0}] device {1}: CardProfile > '{2}'({3})", execUser, device.UniqueIdentifier, cardProfile.Name, device.CardProfileID.ToString()));
                            return new JObject {
                            { "oid", device.CardProfileID.ToString()},
                            { "name", cardProfile.Name }
                        };
                        }
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes the display mode.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeDisplayMode(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string newMode = args.GetStringValue("display_mode");
                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Only the exact BRIGHT name selects bright mode; every other value,
                        // including an empty one, selects DARK.
                        if (newMode == EbnDisplayMode.BRIGHT.ToString())
                            device.EbnDisplayMode = EbnDisplayMode.BRIGHT;
                        else
                            device.EbnDisplayMode = EbnDisplayMode.DARK;

                        Logger.Management().Info(string.Format("[{0}] device {1}: DisplayMode > '{2}'", execUser, device.UniqueIdentifier, device.EbnDisplayMode.ToString()));

                        return new JObject {
                            { "display_mode", device.EbnDisplayMode.ToString()},
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches the device setting on or off.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoSwitchSetting(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string id = args.GetStringValue("oid");
                string on = args.GetStringValue("on");
                string target = args.GetStringValue("name");
                // Setting names starting with "Project" are refused on non-pro installations
                // before the device is even looked up.
                if (target.StartsWith("Project") && !App.Installation.ProVersion)
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version",lang));
                }

                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        // Each known setting name maps to one boolean device property. An unknown
                        // name is logged and rejected without changing anything.
                        switch (target)
                        {
                            case "CardAssign":
                                device.CardAssign = on == "true";
                                break;

                            case "CardAssignShowCardId":
                                device.CardAssignShowCardId = on == "true";
                                break;

                            case "CardAssignAfterLogin":
                                device.CardAssignAfterLogin = on == "true";
                                break;

                            case "CardAssignPinFirst":
                                device.CardAssignPinFirst = on == "true";
                                break;

                            case "QuickPrint":
                                device.QuickPrint = on == "true";
                                break;

                            case "QuickPrintNotify":
                                device.QuickPrintNotify = on == "true";
                                break;

                            case "KeepJobsAfterPrintingDefault":
                                device.KeepJobsAfterPrintingDefault = on == "true";
                                break;

                            case "KeepJobsAfterPrintingUserEditable":
                                device.KeepJobsAfterPrintingUserEditable = on == "true";
                                break;

                            case "HideColorPrintIfNoRights":
                                device.HideColorPrintIfNoRights = on == "true";
                                break;

                            case "ForceDuplex":
                                device.ForceDuplex = on == "true";
                                break;

                            case "DefaultDuplex":
                                device.DefaultDuplex = on == "true";
                                break;

                            case "DefaultSimplex":
                                device.DefaultSimplex = on == "true";
                                break;

                            case "ForceMono":
                                device.ForceMono = on == "true";
                                break;

                            case "DefaultMono":
                                device.DefaultMono = on == "true";
                                break;

                            case "ForceErasableBlue":
                                device.ForceErasableBlue = on == "true";
                                break;

                            case "ShowPrintAndKeepButton":
                                device.ShowPrintAndKeepButton = on == "true";
                                break;

                            default:
                                Logger.Management().Error(string.Format("[{0}] device {1}: unknown setting '{2}'", execUser, device.UniqueIdentifier, target));
                                return WebTools.CreateErrorJson("unknown setting");
                        }

                        Logger.Management().Info(string.Format("[{0}] device {1}: {2} switched {3}", execUser, device.UniqueIdentifier, target, (on == "true" ? "on" : "off")));

                        // The echoed value is computed from the request string, not read back from
                        // the device.
                        return new JObject {
                            { "on", on == "true" },
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes a device setting.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoChangeSetting(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                var id = args.GetStringValue("oid");
                var value = args.GetStringValue("value");
                var type = args.GetStringValue("type");

                IDevice device = null;
                if (!string.IsNullOrEmpty(id))
                {
                    if ((device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(id))) != null)
                    {
                        switch (type)
                        {
                            case "RefreshInterval":
                                // int.Parse throws on empty or non-numeric input. The catch block
                                // below returns the exception message as an error, and the setting
                                // stays unchanged.
                                device.RefreshInterval = int.Parse(value);
                                break;

                            case "SnmpPort":
                                device.SnmpPort = int.Parse(value);
                                break;

                            case "SnmpTimeout":
                                device.SnmpTimeout = int.Parse(value);
                                break;

                            case "SnmpCommunity":
                                device.SnmpCommunity = value;
                                break;

                            default:
                                Logger.Management().Error(string.Format("[{0}] device {1}: unknown setting '{2}'", execUser, device.UniqueIdentifier, type));
                                return WebTools.CreateErrorJson("unknown setting");
                        }

                        Logger.Management().Info(string.Format("[{0}] device {1}: {2} set to {3}", execUser, device.UniqueIdentifier, type, value));

                        // The raw request value is echoed back, not the stored property.
                        return new JObject {
                            { "value", value }
                        };
                    }
                }

                Logger.Management().Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, id));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Searches for e-Bridge 3 devices on every monitor.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public JObject EbxDoSearch(WebRequestArguments args)
        {
            try
            {
                // The static result bag and error text are replaced at the start of each search.
                // They are shared by all instances, so a search started by another session in the
                // meantime resets them too.
                ippDevices = new ConcurrentBag<IppDevice>();
                ippSearchErrors = string.Empty;

                var json = new JObject();
                var runningThreads = 0;
                var t0 = DateTime.Now;
                // One named thread per monitor asks that monitor's PrinterManager for IPP devices,
                // and runningThreads counts the threads still working.
                foreach (var monitor in DataBase.MonitorFactory.GetAll())
                {
                    // The counter is increased before the thread starts, so the wait loop below
                    // cannot see zero while a thread is still pending.
                    runningThreads++;
                    new Thread(delegate ()
                    {
                        try
                        {
                            var connector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                            foreach (var foundDevice in connector.SearchIppDevices())
                            {
                                // Only devices not yet known by IP or resolved IP and reported as
                                // Solvimex devices are kept.
                                if (DataBase.DeviceFactory.FindByIpOrResolvedIp(foundDevice.Ip) == null)
                                {
                                    if (foundDevice.SnmpDeviceBrand == SnmpDeviceBrand.SOLVIMEX)
                                    {
                                        // The blacklist is a comma-separated list of device names,
                                        // trimmed and compared without regard to letter case: a
                                        // list "A, b" drops devices named "a" or "B". An empty
                                        // blacklist keeps every Solvimex device found.
                                        if(!string.IsNullOrEmpty(App.Config.SearchEbBlacklist))
                                        {
                                            if(!(App.Config.SearchEbBlacklist.Split(',').Select(x => x.Trim()).ToArray()).Contains(foundDevice.Name, StringComparer.OrdinalIgnoreCase))
                                            {
                                                ippDevices.Add(foundDevice);
                                            }
                                        }
                                        else
                                        {
                                            ippDevices.Add(foundDevice);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Management().Error("Error at search at PrinterManager (" + monitor.IpAddress + ":" + monitor.Port + ") " + e.ToString());
                            // Each failing monitor adds one translated error naming host:port and
                            // the exception message; the combined text is returned as
                            // ippSearchErrors.
                            ippSearchErrors += string.Format(Text.GetText("ebx.box.search.error"), monitor.IpAddress + ":" + monitor.Port, e.Message);
                        }
                        // The decrement comes after the try/catch, so both successful and failed
                        // searches count as finished.
                        runningThreads--;
                    })
                    {
                        Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("EbxDoSearch")
                    }.Start();
                }

                // Polls every 100 ms until all threads have finished or 30 seconds have passed.
                // After a timeout, the answer is built from whatever results have arrived so far.
                while (runningThreads > 0)
                {
                    Thread.Sleep(100);
                    if (DateTime.Now > t0.AddSeconds(30))
                    {
                        Logger.Management().Error("Timeout for EbxDoSearch reached.");
                        break;
                    }
                }

                // Merges results from several monitors: for each IP only the first device found is
                // kept, and the list is then sorted by name. Because OrderBy is stable, devices
                // with the same name stay in IP order.
                var devices = ippDevices.Distinct().ToList().GroupBy(x => x.Ip).Select(x => x.First())
                    .ToList()
                    .OrderBy(o => o.Ip)
                    .ToList()
                    .OrderBy(o => o.Name)
                    .ToList();

                var jArray = new JArray();
                foreach (var device in devices)
                {
                    // Each entry carries ip, ippUrl and name, the data EbxAddDevice reads back
                    // from its searchAddDevices batch as ip, ipp_url and name.
                    jArray.Add(new JObject { { "ip", device.Ip }, { "ippUrl", device.IppUrl }, { "name", device.Name }});
                }

                json.Add("searchIppDevices", jArray);

                // The error text is included only when at least one monitor failed, so partial
                // results can be returned together with the errors.
                if (!string.IsNullOrEmpty(ippSearchErrors)) json.Add("ippSearchErrors", ippSearchErrors);

                return json;
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Cloud devices are identified by serial number alone. Without a serial no device is
        /// created and null is returned, which EbxAddDevice reports as an unknown device type.
        /// </summary>
        private IDevice CreateDeviceEbCloud(WebRequestArguments args) {
            var serialNumber = args.GetStringValue("serial");
            
            if (!string.IsNullOrEmpty(serialNumber))
            {
                var device = DataBase.DeviceFactory.Create(serialNumber, DeviceType.EbCloud);
                // CreateEbx also adds the Ebx sub-record for cloud devices; its return value is
                // not used here.
                device.CreateEbx();
                return device;
            }

            return null;
        }

        /// <summary>
        /// Creates and fills a new device and puts it into the database. returns null if arguments are null.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private IDevice CreateDeviceEbx(WebRequestArguments args, IppDevice ippDevice = null)
        {
            var lang = App.Config.Language;
            // The ip argument takes priority over the search result; ippDevice is only used when
            // ip is empty.
            var ip = args.GetStringValue("ip");
            if (string.IsNullOrEmpty(ip))
            {
                ip = ippDevice.Ip;
            }
            var isOffline = args.GetStringValue("isOffline") == "true";

            // Port and SSL port must both parse to positive numbers. Otherwise null is returned
            // and no device is created, so port 80 with an empty portSsl gives null.
            var port = 0; int.TryParse(args.GetStringValue("port"), out port);
            var portSsl = 0; int.TryParse(args.GetStringValue("portSsl"), out portSsl);
            if (!string.IsNullOrEmpty(ip) && port > 0 && portSsl > 0)
            {
                // set credentials
                string admin = WebTools.DecodeBase64(args.GetStringValue("admin"));
                // Credentials that are blank after Base64 decoding fall back to the default Ebx
                // admin name and password from Common.
                admin = string.IsNullOrEmpty(admin) ? Common.EbxDeviceAdminName : admin;
                string pass = WebTools.DecodeBase64(args.GetStringValue("pass"));
                pass = string.IsNullOrEmpty(pass) ? Common.EbxDeviceAdminPass : pass;

                var ssl = args.GetStringValue("ssl") == "true";
                var roles = args.GetStringValue("roles") == "true";

                try
                {
                    IDevice device = null;
                    device = DataBase.DeviceFactory.Create(ip, DeviceType.Ebx);

                    var ebx = device.CreateEbx();
                    ebx.Port = port;
                    ebx.PortSsl = portSsl;
                    ebx.Ssl = ssl;
                    ebx.AdminName = admin;
                    ebx.AdminPass = pass;

                    // Offline creation only stores the connection data. Online creation contacts
                    // the device, stores model and serial, sets the Eco flag from the model name,
                    // renews subscriptions, auto-configures if requested, and updates staple
                    // support.
                    if (!isOffline)
                    {
                        var snmpCommunity = args.GetStringValue("snmpCommunity");
                        var info = new EbxChecker(device).CheckDeviceAndGetModelAndSerialNumber(device,roles);
                        device.Model = info.Item1;
                        device.SerialNumber = info.Item2;
                        // ToLower makes the check ignore letter case, so a model name containing
                        // "LOOPS" also sets IsEco.
                        device.IsEco = info.Item1.ToLower().Contains("loops");

                        var om = OutputManager.GetInstance(device, "CreateDeviceEbx");
                        om.RenewOrCreateSubscription();
                        if (!App.Config.KeepOtherSubscribes)
                        {
                            om.UnsubscribeAllForeignEvents();
                        }

                        // Auto-configuration runs only when roles was requested; the same flag is
                        // passed to the checker above.
                        if (roles)
                        {
                            OutputManager.GetInstance(device, "CreateDeviceEbx").AutoConfigure();
                        }

                        EbxChecker.UpdateStaple(device);
                    }

                    return device;
                }
                catch (EndpointNotFoundException)
                {
                    // Only EndpointNotFoundException is rethrown with a translated message naming
                    // the IP; other exceptions pass unchanged to the caller's catch block.
                    throw new EndpointNotFoundException(string.Format(Text.GetText("ebx.box.add.device.endpoint.not.found", lang), ip));
                }
            }
            return null;
        }

        /// <summary>
        /// Creates and fills a new device and puts it into the database. returns null if arguments are null.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private IDevice CreateDeviceEb3(WebRequestArguments args)
        {
            var ip = args.GetStringValue("ip");
            var isOffline = args.GetStringValue("isOffline") == "true";

            if (!string.IsNullOrEmpty(ip))
            { 
                IDevice device = null;

                try
                {
                    // Offline Eb3 devices are created from the IP alone, without model or serial.
                    if (isOffline)
                    {
                        return DataBase.DeviceFactory.Create(ip, DeviceType.Eb3);
                    }

                    var snmpCommunity = args.GetStringValue("snmpCommunity");

                    // SNMP uses the port and timeout from the global configuration and the
                    // community sent with the request.
                    var snmp = new Snmp(ip, App.Config.SnmpPort, App.Config.SnmpTimeout, snmpCommunity, false);
                    string modelName = snmp.GetModelName();
                    string serialNumber = snmp.GetSerialNumber();

                    // Both model and serial must be read. Otherwise the failure is logged and an
                    // exception is thrown, which the catch below turns into the endpoint-not-found
                    // error.
                    if (!string.IsNullOrEmpty(modelName) && !string.IsNullOrEmpty(serialNumber))
                    {
                        // fill new device
                        device = DataBase.DeviceFactory.Create(ip, DeviceType.Eb3);
                        device.Model = modelName;
                        device.SerialNumber = serialNumber;



                    }
                    else
                    {
                        Logger.Management().Error(string.Format("Couldn't find modelname and/or serialnumber for new e-Bridge 3 device: '{0}', creation of device aborted", ip));
                        throw new Exception();
                    }
                }
                catch
                {
                    // This catch turns every failure in the try block, including errors from
                    // DeviceFactory.Create, into an EndpointNotFoundException with the translated
                    // message and the IP.
                    var lang = App.Config.Language;
                    throw new EndpointNotFoundException(string.Format(Text.GetText("ebx.box.add.device.endpoint.not.found", lang), ip));
                }

                return device;
            }
            return null;
        }

        /// <summary>
        /// Writes information about created devices to the HistoryLogger.
        /// </summary>
        /// <param name="newDevice"></param>
        /// <param name="queues"></param>
        private void WriteLogForDeviceCreatedEvent(IDevice newDevice, List<IQueue> queues)
        {
            // Queue names are collected for the log line in list order.
            var logQueues = new List<string>();
            queues.ForEach(queue => logQueues.Add(queue.Name));

            // Only Ebx devices with an Ebx sub-record and Eb3 devices are logged; other types,
            // such as EbCloud, produce no entry.
            if (newDevice.Type == DeviceType.Ebx && newDevice.EbxOrNull != null)
            {
                var ebx = newDevice.EbxOrNull;

                Logger.Management().Info(string.Format("[{0}] create new Ebx device: '{1}', port: {2}, port SSL: {3}, use SSL: {4}, queues: '{5}'", execUser, newDevice.UniqueIdentifier, ebx.Port, ebx.PortSsl, ebx.Ssl ? "on" : "off", string.Join("', '", logQueues.ToArray())));
                return;
            }

            if (newDevice.Type == DeviceType.Eb3)
            {
                Logger.Management().Info(string.Format("[{0}] create new Eb3 device: '{1}', queues: '{2}'", execUser, newDevice.UniqueIdentifier, string.Join("', '", logQueues.ToArray())));
            }
        }

        #endregion
    }
}
