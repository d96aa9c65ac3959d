/*
 * Serves the management page's AJAX calls for devices of type Esf: listing, reading one device,
 * changing single settings, batch edits and deletes, network search, and adding or copying
 * devices. Most public methods read an "oid" argument, load the device through
 * DataBase.DeviceFactory, change one property or a group of them, log the change prefixed with
 * execUser, and return a JObject holding the stored value, or error JSON built by WebTools. The
 * fallback queue and the failed-job notification flag are copied from the device onto each of its
 * linked queues by several methods, so the device and its queues hold the same values. Network
 * search results and search errors live in static fields that all instances share, and each
 * EsfDoSearch resets them. Most handlers catch every exception, log it and return error JSON, so a
 * failing lookup still gives the browser a JSON reply.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Web;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using IppDevice = quaravan.Core.Util.SearchIppDevices.IppDevice;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// One instance is tied to a management session; it keeps no per-device state between calls, so
    /// any public method can be called on its own and in any order.
    /// </summary>
    sealed class AjaxEsfPage {

        /// <summary>
        /// Collects devices found by EsfDoSearch's worker threads; ConcurrentBag lets several
        /// threads add at once. Being static, it is shared by all instances and replaced at the
        /// start of each search.
        /// </summary>
        static ConcurrentBag<IppDevice> ippDevices = new ConcurrentBag<IppDevice>();
        /// <summary>
        /// Text of per-monitor search failures, appended by the worker threads and added to the
        /// search reply only when non-empty.
        /// </summary>
        static string ippSearchErrors;

        /// <summary>
        /// Log prefix of the form "user - remote address", put into the "[{0}]" slot of each
        /// management log line written by this class.
        /// </summary>
        string execUser = string.Empty;

        /// <summary>
        /// Builds the log prefix once from the session, so every later log line names who made the
        /// change and from where.
        /// </summary>
        public AjaxEsfPage(ManagementSession session) {
            execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        /// <summary>
        /// Hands paging, sorting and filter arguments to the device factory through
        /// PaginatedListParameters and returns its JSON page unchanged; exceptions become error
        /// JSON.
        /// </summary>
        public JObject EsfGetAll(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                // All list shaping happens inside GetDevicesForManagement; this handler only wraps
                // the arguments.
                return DataBase.DeviceFactory.GetDevicesForManagement(new PaginatedListParameters(args));
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Returns data the device pages need no matter which device is shown: currency format,
        /// trial-licence flag, all card profiles as oid/name pairs, and the search fields offered
        /// in the list.
        /// </summary>
        public JObject EsfGetUniveralSets() {
            try {
                // isTrialVersion is true only when the licence mode is exactly Trial; every other
                // mode gives false.
                JObject universalData = new JObject {
                    { "currency", App.Config.CurrencyFormatUsage },
                    { "isTrialVersion", App.Installation.LicenseMode == Installation.Mode.Trial }
                };

                // add cards
                var cardProfiles = DataBase.CardProfileFactory.GetAll().Select(card => {
                    return new JObject {
                        { "oid", card.Oid.ToString() },
                        { "name", card.Name }
                    };
                });
                // Card profiles go out as a plain array of {oid, name}; the device panel's card
                // selector uses these oids for EsfDoChangeCardProfile.
                universalData.Add("cards", new JArray(cardProfiles));

                // In cloud mode the first entry is null and the Where below drops it, so cloud
                // installs get two search fields (description, serialnumber) and others get three,
                // with ipAddress first.
                var searchFields = new List<Tuple<string, string, string>>() {
                    App.Config.CloudMode ? null : Tuple.Create("ipAddress", "ebx.list.search.field.ip_address.short", "ebx.list.search.field.ip_address.long"),
                    Tuple.Create("description", "ebx.list.search.field.description.short", "ebx.list.search.field.description.long"),
                    Tuple.Create("serialnumber", "ebx.list.search.field.serial.short", "ebx.list.search.field.serial.long")
                }.Where(x => x != null);

                // Each search field becomes {value, name, name_long}, where value is the field key
                // sent back by the client and both names are looked up as localized texts.
                var searchFieldsJson = searchFields.Select(x => {
                    return new JObject {
                        { "value", x.Item1 },
                        { "name", Text.GetText(x.Item2) },
                        { "name_long", Text.GetText(x.Item3) }
                    };
                });

                universalData.Add("searchFields", new JArray(searchFieldsJson));

                return universalData;
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Lists queues a device can be linked to: only Direct and EbxDirect queues whose monitor
        /// exists, each with the monitor's host name.
        /// </summary>
        public JObject EsfGetQueueList() {
            try {
                var monitors = DataBase.MonitorFactory.GetAll();
                var queues = new List<IQueue>(DataBase.QueueFactory.GetAll());

                JArray jsonArray = new JArray();
                foreach (var queue in queues) {

                    // Queues of any other type are skipped before any JSON is built.
                    if (queue.Type != QueueType.Direct && queue.Type != QueueType.EbxDirect) { continue; }

                    bool monitorFound = false;
                    var jsonQueue = new JObject();
                    jsonQueue.Add("oid", queue.Oid.ToString());
                    jsonQueue.Add("name", queue.Name);
                    // Linear search over all monitors; the first one with a matching oid gives the
                    // host name and ends the search.
                    foreach (var monitor in monitors) {
                        if (monitor.Oid.Equals(queue.MonitorID)) {
                            jsonQueue.Add("monitor", monitor.HostName);
                            monitorFound = true;
                            break;
                        }
                    }
                    // A queue whose MonitorID matches no known monitor is left out of the reply
                    // entirely, unlike CreateQueueList, which keeps such queues without a hint.
                    if (monitorFound) { jsonArray.Add(jsonQueue); }
                }

                return new JObject {
                    { "queues", jsonArray }
                };
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Turns a device's licence flag on or off. Turning off always succeeds; turning on needs
        /// at least one free licence.
        /// </summary>
        public JObject EsfDoSwitchLicense(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                // Only the exact string "true" switches on; any other value, including "True" or a
                // missing argument, means off.
                var switchOn = args.GetStringValue("on") == "true";

                IDevice device;

                // Shared guard used by most handlers: the oid must be non-empty and resolve to a
                // stored device, otherwise the "unknown device" branch answers.
                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // Example: with LicensesAvailable at 0, on=true falls through to the error
                    // below, while on=false still clears the licence.
                    if (!switchOn || DataBase.DeviceFactory.LicensesAvailable > 0) {
                        device.License = switchOn;
                        Logger.Management().Info("[{0}] device {1}: License > switched {2}", execUser, device.UniqueIdentifier, (switchOn ? "on" : "off"));
                        return new JObject { { "on", device.License } };
                    }
                    // Reached only when switching on with no licence left; the device keeps its
                    // current licence state.
                    Logger.Management().Error("[{0}] device {1} > not enough licenses", execUser, device.UniqueIdentifier);
                    return WebTools.CreateErrorJson(Text.GetText("ebx.panel.no.more.license", lang));
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Stores the client-side local IP address for the device as given, with no format check,
        /// and echoes the stored value.
        /// </summary>
        public JObject EsfDoChangeClientLocalIpAddress(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var clientLocalIpAddress = args.GetStringValue("client_local_ip_address");

                IDevice device;

                // The value is assigned even when empty or missing; EsfGetDevice later shows a
                // localized "could not be obtained" text for an empty value.
                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.LocalIpAddress = clientLocalIpAddress;
                    Logger.Management().Info("[{0}] device {1}: LocalIpAddress > '{2}'", execUser, device.UniqueIdentifier, clientLocalIpAddress);
                    return new JObject { { "client_local_ip_address", device.LocalIpAddress } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Stores the client-side local host name as given and echoes the stored value; an empty
        /// name later triggers a warning in EsfGetDevice when host names are used for client
        /// printing.
        /// </summary>
        public JObject EsfDoChangeClientLocalHostname(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var clientLocalHostname = args.GetStringValue("client_local_hostname");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.LocalHostname = clientLocalHostname;
                    Logger.Management().Info("[{0}] device {1}: LocalHostname > '{2}'", execUser, device.UniqueIdentifier, clientLocalHostname);
                    return new JObject { { "client_local_hostname", device.LocalHostname } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the free-text description of the device and returns the stored text.
        /// </summary>
        public JObject EsfDoChangeDescription(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var description = args.GetStringValue("description");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.Description = description;
                    Logger.Management().Info("[{0}] device {1}: Description > '{2}'", execUser, device.UniqueIdentifier, description);
                    return new JObject { { "description", device.Description } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Changes the name used in reports. When ReportUseNameForReportDevice is on, the name must
        /// be non-blank and unused by any device or queue, and existing report records are renamed
        /// too.
        /// </summary>
        public JObject EsfDoChangeNameForReport(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var nameForReport = args.GetStringValue("nameForReport");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // With the config flag off none of the checks below run and any text,
                    // including an empty one, is stored directly.
                    if (App.Config.ReportUseNameForReportDevice) {
                        // Whitespace-only names count as empty, so "   " is rejected like "".
                        if (string.IsNullOrWhiteSpace(nameForReport)) {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                        }
                        // Looks for another device already using this report name; the reply names
                        // the conflicting device and its type.
                        var existingDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                        if (existingDevice != null) {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"),
                                existingDevice.UniqueIdentifier + " (" + existingDevice.Type.ToString() + ")"));
                        }
                        // Report names are unique across queues as well, so a queue holding the
                        // name also blocks the change.
                        var existingQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);
                        if (existingQueue != null) {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"),
                                existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                        }

                        // The old name is kept because UpdateNameForReport needs both the old and
                        // new names to rename existing records.
                        var oldNameForReport = device.NameForReport;
                        device.NameForReport = nameForReport;
                        // A false return from the record update produces the "already running"
                        // error instead of the success reply.
                        if (!DataBase.RecordFactory.UpdateNameForReport(oldNameForReport, device.NameForReport)) {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_already_running"));
                        }
                    } else {
                        // Without the uniqueness rule only the device's own field changes; stored
                        // records keep their old name.
                        device.NameForReport = nameForReport;
                    }

                    Logger.Management().Info("[{0}] device {1}: nameForReport > '{2}'", execUser, device.UniqueIdentifier, nameForReport);
                    return new JObject { { "nameForReport", device.NameForReport } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the device's serial number from the "serial" argument and returns the stored value.
        /// </summary>
        public JObject EsfDoChangeSerial(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var serial = args.GetStringValue("serial");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.SerialNumber = serial;
                    Logger.Management().Info("[{0}] device {1}: Serial > '{2}'", execUser, device.UniqueIdentifier, serial);
                    return new JObject { { "serial", device.SerialNumber } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the free-text location of the device and returns the stored value.
        /// </summary>
        public JObject EsfDoChangeLocation(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var location = args.GetStringValue("location");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.Location = location;
                    Logger.Management().Info("[{0}] device {1}: Location > '{2}'", execUser, device.UniqueIdentifier, location);
                    return new JObject { { "location", device.Location } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Resolves the device's configured address, which may be a host name, and stores the
        /// result as ResolvedIpAddress.
        /// </summary>
        public JObject EsfDoGetResolvedIp(WebRequestArguments args) {
            try {
                var oid = args.GetStringValue("oid");
                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // The second argument is passed as true to the factory's resolver; the
                    // returned string is empty when nothing could be resolved.
                    var resolvedIp = DataBase.DeviceFactory.ResolveHostnameToIpAddress(device.IpAddress, true);
                    // A failed resolution keeps the previously stored resolved address, so the
                    // reply then shows the old value rather than an empty one.
                    if (!string.IsNullOrEmpty(resolvedIp)) {
                        device.ResolvedIpAddress = resolvedIp;
                    }

                    // This log line names the device by its configured address, not by
                    // UniqueIdentifier as the other setters do.
                    Logger.Management().Info("[{0}] device {1}: Resolved IP > '{2}'", execUser, device.IpAddress, device.ResolvedIpAddress);
                    return new JObject { { "resolvedIp", device.ResolvedIpAddress } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Stores the sender e-mail address for the device as given, with no format check, and
        /// returns it under "senderEmail".
        /// </summary>
        public JObject EsfDoChangeSenderEmail(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var senderEmail = args.GetStringValue("sender");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.SenderEmail = senderEmail;
                    Logger.Management().Info("[{0}] device {1}: Sender Email > '{2}'", execUser, device.UniqueIdentifier, senderEmail);
                    return new JObject { { "senderEmail", device.SenderEmail } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the label of the guest button and saves it with the device's Esf settings.
        /// </summary>
        public JObject EsfDoChangeGuestButtonText(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var text = args.GetStringValue("text");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // The text lives on the EsfOrNull part of the device, so SetEsfDeviceSettings
                    // below is needed to store it; plain device properties in this class are set
                    // without that call.
                    device.EsfOrNull.GuestButtonText = text;
                    Logger.Management().Info("[{0}] device {1}: Guest Button Text > '{2}'", execUser, device.UniqueIdentifier, text);
                    // Called after the assignment so the new text is part of what gets saved.
                    DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                    return new JObject { { "guest_button_text", device.EsfOrNull.GuestButtonText } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Picks the guest user by oid. A known user is stored as guest user and their full name is
        /// returned; an empty or unknown user oid changes nothing and returns an empty name.
        /// </summary>
        public JObject EsfDoChangeGuestUser(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var deviceOid = args.GetStringValue("device");
                var userOid = args.GetStringValue("userOid");

                IDevice device;
                IUser user;

                if (!string.IsNullOrEmpty(deviceOid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid))) != null) {
                    // Both conditions must hold: a non-empty user oid and a user found for it.
                    if (!string.IsNullOrEmpty(userOid) && (user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userOid))) != null) {
                        device.EsfOrNull.GuestUser = user.Oid;
                        DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                        Logger.Management().Info("[{0}] device {1}: Guest User > '{2}'", execUser, device.UniqueIdentifier, user.Fullname);
                        return new JObject { { "value", user.Fullname } };
                    } else {
                        // This branch logs an empty guest user but leaves the stored GuestUser
                        // unchanged.
                        Logger.Management().Info("[{0}] device {1}: Guest User > '{2}'", execUser, device.UniqueIdentifier, "");
                        return new JObject { { "value", "" } };
                    }
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, deviceOid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Copies the four guest settings (login enabled, guest user, guest screen first, button
        /// text) from one device to every other device of type Esf, and reports how many were
        /// changed.
        /// </summary>
        public JObject EsfDoCloneGuestSettings(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                // Unlike the other handlers there is no oid guard here; a lookup failure ends in
                // the catch block as error JSON.
                var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));

                var clonedDevices = 0;
                // A source device without an Esf part gives a success reply with a count of 0.
                if (device.EsfOrNull != null) {
                    // Only devices of type Esf are targets; the source itself is skipped by the
                    // oid check below.
                    var devices = DataBase.DeviceFactory.GetAllForType(DeviceType.Esf);
                    foreach (var otherDevice in devices) {
                        if (!otherDevice.Oid.Equals(device.Oid)) {
                            // CreateEsf runs before the EsfOrNull part is written, the same order
                            // EsfAddDevice and EsfGetDevice use before touching EsfOrNull.
                            otherDevice.CreateEsf();
                            otherDevice.EsfOrNull.GuestLoginEnabled = device.EsfOrNull.GuestLoginEnabled;
                            otherDevice.EsfOrNull.GuestUser = device.EsfOrNull.GuestUser;
                            otherDevice.EsfOrNull.ShowGuestScreenFirst = device.EsfOrNull.ShowGuestScreenFirst;
                            otherDevice.EsfOrNull.GuestButtonText = device.EsfOrNull.GuestButtonText;
                            DataBase.DeviceFactory.SetEsfDeviceSettings(otherDevice);
                            clonedDevices++;
                        }
                    }
                }

                // The success text is formatted with the number of devices changed, e.g. 4 other
                // Esf devices give a count of 4.
                return WebTools.CreateSuccessJson(string.Format(Text.GetText("esf.box.guest.clone.success"), clonedDevices));
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the connection type and makes sure an IPP URL exists, filling in a default when
        /// none is stored.
        /// </summary>
        public JObject EsfDoChangeIpps(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var switchOn = args.GetStringValue("on") == "true";

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.ConnectionType = switchOn ? DeviceConnectionType.Ipps : DeviceConnectionType.Ipps;
                    Logger.Management().Info("[{0}] device {1}: Connection Type > switched {2}", execUser, device.IpAddress, device.ConnectionType.ToString());

                    if (string.IsNullOrEmpty(device.IppUrl)) {
                        device.IppUrl = "https://" + device.IpAddress + ":443/ipp/print";
                        Logger.Management().Info("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, device.IppUrl);
                    }

                    return new JObject {
                        { "on", device.ConnectionType == DeviceConnectionType.Ipps },
                        { "value", device.IppUrl },
                    };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Stores the IPP URL exactly as sent, with no format check, and returns the stored value.
        /// </summary>
        public JObject EsfDoChangeIppUrl(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var ippUrl = args.GetStringValue("ipp_url");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.IppUrl = ippUrl;
                    Logger.Management().Info("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, ippUrl);
                    return new JObject { { "ipp_url", device.IppUrl } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Turns anonymous printing on or off for the device and saves the Esf settings afterwards.
        /// </summary>
        public JObject EsfDoSwitchAnonym(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var switchOn = args.GetStringValue("on") == "true";

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.AnonymPrintEnabled = switchOn;
                    Logger.Management().Info("[{0}] device {1}: Anonymous Printing > switched {2}",
                        execUser, device.UniqueIdentifier, device.AnonymPrintEnabled.ToString());
                    // The flag is set first and then saved through SetEsfDeviceSettings, so the
                    // stored Esf settings hold the new value.
                    DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                    return new JObject { { "value", device.AnonymPrintEnabled } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets or clears the queue that takes over failed jobs. An empty target clears it on the
        /// device and all linked queues; a known target queue is set unless the linked queues sit
        /// on more than one monitor.
        /// </summary>
        public JObject EsfChangeVQueue(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var target = args.GetStringValue("target");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    IQueue fallbackQueue = null;

                    // Clearing takes this branch and ends with the empty JObject below.
                    if (string.IsNullOrEmpty(target)) {
                        device.FallbackQueueID = null;
                        // Each linked queue's DirectOrNull.FallbackQueueID is set to the device's
                        // now-empty value, so device and queues agree.
                        foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                            queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
                        }
                        Logger.Management().Info("[{0}] queue '{1}': HandleFailedJobs > delete", execUser, device.UniqueIdentifier);
                    } else if ((fallbackQueue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(target))) != null) {
                        // Queues on different monitors cannot share one fallback: the fallback is
                        // cleared everywhere and an error is returned instead of setting the new
                        // one.
                        if (AreFallbackQueuesFromDifferentMonitors(device.Oid)) {
                            RemoveFallbackQueue(device);
                            return WebTools.CreateErrorJson(Text.GetText("ebx.box.fallback.queue.different.monitors", lang));
                        }
                        // SetFallbackQueue writes the oid to the device and to each linked queue.
                        SetFallbackQueue(device, fallbackQueue);
                        Logger.Management().Info("[{0}] queue '{1}': HandleFailedJobs > move to '{2}'", execUser, device.UniqueIdentifier, fallbackQueue.Name);
                        return new JObject {
                            { "queue", device.FallbackQueueID.ToString() },
                        };
                    }

                    // Reached after clearing, or when the target oid names no queue; in the second
                    // case nothing changed.
                    return new JObject();
                } else {
                    Logger.Management().Error("[{0}] unknown queue BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown queue");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Turns failed-job notification on or off for the device and copies the flag to every
        /// linked queue.
        /// </summary>
        public JObject EsfDoNotifyFailedJobs(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var on = args.GetStringValue("on");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.NotifyUserAboutFailedJobs = on == "true";
                    // The queues get the device's stored value, so device and queues agree after
                    // the call.
                    foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                        queue.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
                    }

                    return new JObject {
                        { "on", device.NotifyUserAboutFailedJobs },
                    };
                } else {
                    Logger.Management().Error("[{0}] unknown queue BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown queue");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Links the queues listed in "queues" to the device and returns the device's full queue
        /// list afterwards.
        /// </summary>
        public JObject EsfDoAddQueues(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var queues = args.GetStringValue("queues");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // ParseOidList turns the argument into oids and GetAllForOIDs loads the
                    // matching queues; the log count below counts the loaded queues, not the oids
                    // sent.
                    var parseQueues = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                    device.AddQueues(parseQueues);

                    var queueNames = parseQueues.Select(queue => queue.Name).ToList();
                    Logger.Management().Info("[{0}] device {1}: {2} queue(s) assign: '{3}'", execUser, device.UniqueIdentifier,
                        parseQueues.Count, string.Join("', '", queueNames.ToArray()));

                    // CreateQueueList rebuilds the list from device.QueueIds, so the reply holds
                    // every linked queue, not only the ones just added.
                    return new JObject {
                        { "queues", CreateQueueList(device)}
                    };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Unlinks the listed queues from the device and returns the remaining queue list.
        /// </summary>
        public JObject EsfDoRemoveQueues(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var queues = args.GetStringValue("queues");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    var parseQueues = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                    device.RemoveQueues(parseQueues);

                    var queueNames = parseQueues.Select(queue => queue.Name).ToList();
                    // The log records both how many queues were loaded for removal and how many
                    // oids the device still holds.
                    Logger.Management().Info("[{0}] device {1}: {2} queue(s) removed (new count: {3}): '{4}'", execUser, device.UniqueIdentifier,
                        parseQueues.Count, device.QueueIds.Count, string.Join("', '", queueNames.ToArray()));
                    return new JObject {
                        { "queues", CreateQueueList(device)}
                    };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets one print or scan price of the device, only in the pro version. Negative amounts
        /// are refused; the reply holds the stored amount formatted in the configured currency.
        /// </summary>
        public JObject EsfDoEditPrices(WebRequestArguments args) {
            var lang = App.Config.Language;
            var currency = App.Config.CurrencyFormatUsage;
            try {
                // The version check comes before any argument is read, so non-pro installs always
                // get this error.
                if (!App.Installation.ProVersion) {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                }

                var oid = args.GetStringValue("oid");
                var name = args.GetStringValue("name");
                var value = args.GetStringValue("value");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    var retData = new JObject();
                    // The amount is parsed with the configured currency format, so separators and
                    // symbols follow the same setting used for display.
                    var amount = CurrencyParser.ParseFromRequest(value, currency);
                    // Zero is accepted as a price; only values below zero are rejected, before any
                    // field is touched.
                    if (amount < 0) {
                        Logger.Management().Error("[{0}] prevented to set price '{1}' to a negative value '{2}'", execUser, name, amount);
                        return WebTools.CreateErrorJson(Text.GetText("ebx.panel.prices.error.negative_price", lang));
                    }

                    // A name outside these eight keys changes no price, but the handler still logs
                    // and returns the formatted amount.
                    switch (name) {
                        case "full_color_small":
                            device.Prices.FullColorSmall = amount;
                            break;
                        case "full_color_large":
                            device.Prices.FullColorLarge = amount;
                            break;
                        case "twin_color_small":
                            device.Prices.TwinColorSmall = amount;
                            break;
                        case "twin_color_large":
                            device.Prices.TwinColorLarge = amount;
                            break;
                        case "black_small":
                            device.Prices.BlackSmall = amount;
                            break;
                        case "black_large":
                            device.Prices.BlackLarge = amount;
                            break;
                        case "scan_color":
                            device.Prices.ScanColor = amount;
                            break;
                        case "scan_black":
                            device.Prices.ScanBlack = amount;
                            break;
                    }
                    Logger.Management().Info("[{0}] device {1}: Prices '{2}' > '{3}'", execUser, device.UniqueIdentifier, name, amount);

                    // The reply is formatted from the parsed amount, so the client shows the
                    // normalized value rather than the raw input.
                    var cb = new CurrencyBuilder();
                    retData.Add("value", cb.Create(amount, currency, false));
                    return retData;
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Turns quota checking on or off for the device; the quota values themselves are set
        /// through ChangeQuota.
        /// </summary>
        public JObject EsfDoEnableQuotas(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var on = args.GetStringValue("on");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    device.UseQuota = on == "true";
                    Logger.Management().Info("[{0}] device {1}: UseQuota switched {2}", execUser, device.UniqueIdentifier, (on == "true" ? "on" : "off"));
                    return new JObject { { "on", device.UseQuota} };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Switching a quota on sets it to 0 and switching it off sets null; ChangeQuota treats
        /// null as "quota off".
        /// </summary>
        public JObject EsfDoSwitchQuota(WebRequestArguments args) {
            var oid = args.GetStringValue("oid");
            var name = args.GetStringValue("name");
            // Example: on="true" gives 0, on="false" or a missing value gives null.
            int? value = args.GetStringValue("on") == "true" ? 0 : (int?)null;

            return ChangeQuota(oid, name, value);
        }

        /// <summary>
        /// Sets a quota to a number taken from "value" through ChangeQuota.
        /// </summary>
        public JObject EsfDoEditQuotaData(WebRequestArguments args) {
            var oid = args.GetStringValue("oid");
            var name = args.GetStringValue("name");
            int value = 0;
            // int.TryParse sets the out value to 0 when parsing fails, so "abc" or an empty value
            // stores a quota of 0 rather than turning the quota off.
            int.TryParse(args.GetStringValue("value"), out value);

            return ChangeQuota(oid, name, value);
        }

        /// <summary>
        /// Shared by the quota switch and the quota edit: writes value to the quota field named by
        /// name and returns what the device now holds for it.
        /// </summary>
        private JObject ChangeQuota(string oid, string name, int? value) {
            var lang = App.Config.Language;
            try {
                IDevice device;
                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // Stays 0 for a name outside the six keys below, so an unknown quota name
                    // answers with 0 and changes nothing.
                    int? jsValue = 0;

                    // Each case reads the field back after writing it, so the reply holds the
                    // device's stored value rather than the input.
                    switch (name) {
                        case "total":
                            device.Quota.Total = value;
                            jsValue = device.Quota.Total;
                            break;
                        case "color":
                            device.Quota.Color = value;
                            jsValue = device.Quota.Color;
                            break;
                        case "print":
                            device.Quota.Print = value;
                            jsValue = device.Quota.Print;
                            break;
                        case "copy":
                            device.Quota.Copy = value;
                            jsValue = device.Quota.Copy;
                            break;
                        case "scan":
                            device.Quota.Scan = value;
                            jsValue = device.Quota.Scan;
                            break;
                        case "fax":
                            device.Quota.Fax = value;
                            jsValue = device.Quota.Fax;
                            break;
                    }
                    // null means the quota was switched off; any number, including 0, is logged as
                    // a value.
                    if (!value.HasValue) {
                        Logger.Management().Info("[{0}] device {1}: Quota '{2}' switched off", execUser, device.UniqueIdentifier, name);
                    } else {
                        Logger.Management().Info("[{0}] device {1}: Quota '{2}' > '{3}'", execUser, device.UniqueIdentifier, name, value);
                    }
                    return new JObject { { "value", jsValue } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets or removes the card profile of the device. An empty or unknown card oid removes the
        /// profile instead of returning an error.
        /// </summary>
        public JObject EsfDoChangeCardProfile(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var deviceOid = args.GetStringValue("oid");
                var cardOid = args.GetStringValue("card");

                IDevice device;

                if (!string.IsNullOrEmpty(deviceOid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid))) != null) {
                    ICardProfile cardProfile = null;
                    // The profile is looked up only for a non-empty oid; otherwise cardProfile
                    // stays null.
                    if (!string.IsNullOrEmpty(cardOid)) {
                        cardProfile = DataBase.CardProfileFactory.FindByOID(DataBase.Oid.Parse(cardOid));
                    }

                    // Removal answers with empty oid and name, which the client can use to clear
                    // its selection.
                    if (cardProfile == null) {
                        device.CardProfileID = null;
                        Logger.Management().Info("[{0}] device {1}: CardProfile removed",
                            execUser, device.UniqueIdentifier);
                        return new JObject { { "oid", string.Empty }, { "name", string.Empty } };
                    }

                    device.CardProfileID = cardProfile.Oid;
                    Logger.Management().Info("[{0}] device {1}: CardProfile > '{2}'({3})",
                        execUser, device.UniqueIdentifier, cardProfile.Name, device.CardProfileID.ToString());
                    return new JObject { { "oid", device.CardProfileID.ToString() }, { "name", cardProfile.Name } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, deviceOid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Switches one boolean device setting chosen by name. Names starting with "Project" need
        /// the pro version; an unknown name returns an error and changes nothing.
        /// </summary>
        public JObject EsfDoSwitchSetting(WebRequestArguments args) {
            Lang lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var on = args.GetStringValue("on");
                var name = args.GetStringValue("name");

                // The pro check runs before the device lookup, so non-pro installs get this error
                // for such names even with an unknown oid.
                if (name.StartsWith("Project") && !App.Installation.ProVersion) {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                }

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // Only cases that write to the Esf part, plus CardAssignPinFirst, call
                    // SetEsfDeviceSettings; the others set device properties directly.
                    switch (name) {
                        case "CardAssign":
                            device.CardAssign = on == "true";
                            break;
                        case "CardAssignShowCardId":
                            device.CardAssignShowCardId = on == "true";
                            break;
                        case "CardAssignPinFirst":
                            device.CardAssignPinFirst = on == "true";
                            DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                            break;
                        case "KeepJobsAfterPrintingDefault":
                            device.KeepJobsAfterPrintingDefault = on == "true";
                            break;
                        case "KeepJobsAfterPrintingUserEditable":
                            device.KeepJobsAfterPrintingUserEditable = on == "true";
                            break;
                        case "ShowPrintAndKeepButton":
                            device.ShowPrintAndKeepButton = on == "true";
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
                        case "GuestEnabled":
                            device.EsfOrNull.GuestLoginEnabled = on == "true";
                            DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                            break;
                        case "GuestScreenFirst":
                            device.EsfOrNull.ShowGuestScreenFirst = on == "true";
                            DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                            break;
                        case "QuickPrint":
                            device.QuickPrint = on == "true";
                            break;
                        case "QuickPrintNotify":
                            device.QuickPrintNotify = on == "true";
                            break;
                        case "SkipEmptyJoblist":
                            device.EsfOrNull.SkipEmptyJoblist = on == "true";
                            DataBase.DeviceFactory.SetEsfDeviceSettings(device);
                            break;
                        // The default case returns early, so the "switched" log line and the
                        // success reply below are written only for known names.
                        default:
                            Logger.Management().Error("[{0}] device {1}: unknown setting '{2}'", execUser, device.UniqueIdentifier, name);
                            return WebTools.CreateErrorJson("unknown setting");
                    }
                    Logger.Management().Info("[{0}] device {1}: {2} switched {3}", execUser, device.UniqueIdentifier, name, (on == "true" ? "on" : "off"));

                    // The reply echoes the requested state, not a value read back from the device.
                    return new JObject { { "on", (on == "true") } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets one SNMP setting chosen by type. Port and timeout must be whole numbers; the
        /// community string is stored as text.
        /// </summary>
        public JObject EsfDoChangeSetting(WebRequestArguments args) {
            var lang = App.Config.Language;
            try {
                var oid = args.GetStringValue("oid");
                var value = args.GetStringValue("value");
                var type = args.GetStringValue("type");

                IDevice device;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    // An unknown type logs and returns an error before anything is changed.
                    switch (type) {
                        case "SnmpPort":
                            // int.Parse throws on text such as "abc" or an empty value; the
                            // exception reaches the catch block and its message is returned as
                            // error JSON.
                            device.SnmpPort = int.Parse(value);
                            break;
                        case "SnmpTimeout":
                            device.SnmpTimeout = int.Parse(value);
                            break;
                        case "SnmpCommunity":
                            device.SnmpCommunity = value;
                            break;
                        default:
                            Logger.Management().Error("[{0}] device {1}: unknown setting '{2}'", execUser, device.UniqueIdentifier, type);
                            return WebTools.CreateErrorJson("unknown setting");
                    }
                    // The community string is written to the log as "***" so its value does not
                    // appear there; other types log the new value.
                    Logger.Management().Info("[{0}] device {1}: {2} set to {3}", execUser, device.UniqueIdentifier, type, type == "SnmpCommunity" ? "***" : value);

                    // Returns the raw input string, e.g. "161" for SnmpPort.
                    return new JObject { { "value", value } };
                } else {
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown device");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Builds the full JSON view of one device for its panel, and also collects warnings about
        /// licence, client-local fields, app version and health. Some reads also change stored
        /// state: a fallback on mixed monitors is removed, linked queues get the device's fallback
        /// and notify values, and a guest login without a valid guest user is turned off.
        /// </summary>
        public JObject EsfGetDevice(WebRequestArguments args) {
            var lang = App.Config.Language;
            var currency = App.Config.CurrencyFormatUsage;
            try {
                var oid = args.GetStringValue("oid");
                IDevice device = null;

                if (!string.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null) {
                    var ret = new JObject();
                    var warnings = new JArray();

                    ret.Add("oid", device.Oid.ToString());
                    ret.Add("ip", device.IpAddress);

                    #region resolve IP address
                    // resolvedIp is sent when a resolved address is stored, or when the configured
                    // address is not a literal IP (i.e. a host name); a literal IP with nothing
                    // resolved gets no resolvedIp key.
                    if (!string.IsNullOrEmpty(device.ResolvedIpAddress) || !IPAddress.TryParse(device.IpAddress, out var _)) {
                        ret.Add("resolvedIp", device.ResolvedIpAddress);
                    }
                    #endregion

                    ret.Add("anonym", device.AnonymPrintEnabled);
                    ret.Add("model", device.Model);
                    ret.Add("description", device.Description);
                    ret.Add("nameForReport", device.NameForReport);
                    ret.Add("reportUseNameForReportDevice", App.Config.ReportUseNameForReportDevice);
                    ret.Add("location", device.Location);
                    ret.Add("senderEmail", device.SenderEmail);
                    ret.Add("serial", device.SerialNumber);
                    ret.Add("app_version", device.AppVersion);
                    ret.Add("last_login", device.LastLogin == DateTime.MinValue ? Text.GetText("ebx.panel.never") : device.LastLogin.ToDateTimeString());
                    ret.Add("last_accounted", device.LastAccounted == DateTime.MinValue ? Text.GetText("ebx.panel.never") : device.LastAccounted.ToDateTimeString());
                    // True while the last login attempt plus WrongAuthMaxTime minutes is still in
                    // the future.
                    var lockTimeout = device.LastLoginAttemptAt.AddMinutes(App.Config.WrongAuthMaxTime) - DateTime.Now > TimeSpan.Zero;
                    // True while the failed attempts are still below WrongAuthMaxTries, i.e. the
                    // device is not locked by count.
                    var lockedCount = device.FailedAttemptsCount < App.Config.WrongAuthMaxTries;
                    // Example: max time 15, max tries 5, last attempt at 10:00, now 10:05, 5
                    // failures: lockTimeout is true and lockedCount false, so locked_until is
                    // 10:15; with 4 failures or after 10:15 it is empty.
                    ret.Add("locked_until", lockTimeout && !lockedCount ? device.LastLoginAttemptAt.AddMinutes(App.Config.WrongAuthMaxTime).ToDateTimeString() : string.Empty);

                    #region license
                    Installation.Mode licenseMode = App.Installation.LicenseMode;
                    ret.Add("license", device.License);
                    ret.Add("lic_mode", licenseMode.ToString());
                    // A device without a licence gets an error-level warning, except in trial mode
                    // where the flag is not required.
                    if (!device.License && licenseMode != Installation.Mode.Trial) {
                        warnings.Add(CreateDeviceWarning("esf.panel.license.warning", true));
                    }
                    #endregion

                    #region queues
                    var queues = new JArray();
                    var monitors = DataBase.MonitorFactory.GetAll();

                    // Only Direct and EbxDirect queues among the device's linked oids are listed;
                    // unlike EsfGetQueueList, a queue with no matching monitor is still listed,
                    // just without a hint.
                    foreach (var queue in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds)) {
                        if (queue.Type != QueueType.Direct && queue.Type != QueueType.EbxDirect) { continue; }

                        var jsonQueue = new JObject();
                        jsonQueue.Add("oid", queue.Oid.ToString());
                        jsonQueue.Add("name", queue.Name);
                        // The hint is a localized text filled with queue name, monitor host name
                        // and monitor IP.
                        foreach (var monitor in monitors) {
                            if (monitor.Oid.Equals(queue.MonitorID)) {
                                jsonQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", lang), queue.Name, monitor.HostName, monitor.IpAddress));
                                break;
                            }
                        }
                        queues.Add(jsonQueue);
                    }
                    ret.Add("queues", queues);
                    #endregion

                    #region ipp
                    ret.Add("ipps", device.ConnectionType == DeviceConnectionType.Ipps);
                    ret.Add("ipp_url", device.IppUrl);
                    #endregion

                    #region fail action
                    ret.Add("notify", device.NotifyUserAboutFailedJobs);
                    // Reading the device clears a fallback queue when its linked queues span
                    // several monitors, the same rule EsfChangeVQueue applies when setting one.
                    if (AreFallbackQueuesFromDifferentMonitors(device.Oid)) {
                        RemoveFallbackQueue(device);
                    }
                    // The fallback key is sent only if the stored oid still names an existing
                    // queue; a deleted fallback queue is simply not shown.
                    if (!device.FallbackQueueID.IsNull) {
                        // check for nonexisting queue for fallback failed jobs
                        var queue = DataBase.QueueFactory.FindByOID(device.FallbackQueueID);
                        if (queue != null) {
                            ret.Add("fallback", device.FallbackQueueID.ToString());
                        }
                    }

                    // The list of candidate fallback queues comes straight from the queue factory
                    // and is added as returned.
                    var fallbackQueues = DataBase.QueueFactory.GetAllFallbackQueuesForDevice(device);
                    ret.Add("fallback_queues", fallbackQueues);
                    #endregion

                    #region client local fields
                    // Client-local host name and IP are shown only while the client service is
                    // enabled; empty values are replaced by a localized placeholder text.
                    if (ClientTools.IsClientServiceEnabled()) {
                        ret.Add("client_local_hostname", string.IsNullOrEmpty(device.LocalHostname) ? Text.GetText("ebx.panel.client_local.could_not_be_obtained") : device.LocalHostname);
                        ret.Add("client_local_ip_address", string.IsNullOrEmpty(device.LocalIpAddress) ? Text.GetText("ebx.panel.client_local.could_not_be_obtained") : device.LocalIpAddress);
                        // Only the field the configuration actually uses for client printing (host
                        // name or IP) raises a warning when empty.
                        if (App.Config.ClientPrintingUseHostname && string.IsNullOrEmpty(device.LocalHostname)) {
                            warnings.Add(CreateDeviceWarning("ebx.panel.client_local_hostname.warning", false));
                        }
                        if (!App.Config.ClientPrintingUseHostname && string.IsNullOrEmpty(device.LocalIpAddress)) {
                            warnings.Add(CreateDeviceWarning("ebx.panel.client_local_ip_address.warning", false));
                        }
                    }
                    #endregion

                    #region ebx queues
                    var ebxQueues = new JArray();
                    // Each linked queue is updated with the device's notify flag and fallback so
                    // their stored values match the device.
                    foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                        // Wichtig: das ist eine Zuweisung aufgrund von "Refrenz many zu one" diese Update ist aber noetig um DBErrors zu vermeiden
                        queue.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
                        queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;

                        // A queue with an IPP queue name is reported as the single "ebx_ipp_queue"
                        // value instead of being added to the ebx_queues list.
                        if (!string.IsNullOrEmpty(queue.IppQueue)) {
                            ret.Add("ebx_ipp_queue", queue.IppQueue);
                        } else {
                            var jsonQueue = new JObject();
                            jsonQueue.Add("oid", queue.Oid.ToString());
                            jsonQueue.Add("name", queue.Name);
                            foreach (var monitor in monitors) {
                                if (monitor.Oid.Equals(queue.MonitorID)) {
                                    jsonQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", lang), queue.Name, monitor.HostName, monitor.IpAddress));
                                    break;
                                }
                            }
                            ebxQueues.Add(jsonQueue);
                        }
                    }
                    ret.Add("ebx_queues", ebxQueues);
                    #endregion

                    #region monitors
                    // With no monitors at all the method answers with an error, discarding
                    // everything built so far.
                    if (monitors.Count > 0) {
                        var jsonMonitors = monitors.Select(monitor => {
                            return new JObject {
                                { "oid", monitor.Oid.ToString() },
                                { "name", monitor.HostName },
                                { "ip", monitor.IpAddress },
                                { "port", monitor.Port }
                            };
                        });

                        ret.Add("monitors", new JArray(jsonMonitors));
                    } else {
                        // This error return replaces the whole device view, not only the monitors
                        // part.
                        return WebTools.CreateErrorJson(Text.GetText("queue.error.no.monitors", lang));
                    }
                    #endregion

                    #region prices
                    // Prices are sent only in the pro version; each entry has its key, a localized
                    // label and the amount formatted in the configured currency.
                    if (App.Installation.ProVersion) {
                        CurrencyBuilder cb = new CurrencyBuilder();
                        var jsonPrices = new JArray();
                        foreach (var price in device.Prices.GetEsfPrices()) {
                            jsonPrices.Add(new JObject {
                                { "name", price.Key },
                                { "text", Text.GetText("esf.panel.prices." + price.Key, lang) },
                                { "value", cb.Create(price.Value, currency, false) },
                            });
                        }
                        ret.Add("prices", jsonPrices);
                    }
                    #endregion

                    #region quotas
                    ret.Add("use_quotas", device.UseQuota);
                    var jsonQuotas = new JArray();
                    // A quota with a null value is reported as disabled; a value of 0 is still
                    // enabled.
                    foreach (var quota in device.Quota.GetAllQuotas()) {
                        jsonQuotas.Add(new JObject {
                            { "name", quota.Key },
                            { "enabled", quota.Value != null },
                            { "text", Text.GetText("esf.panel.quotas." + quota.Key, lang) },
                            { "value", quota.Value },
                        });
                    }
                    ret.Add("quotas", jsonQuotas);
                    #endregion

                    #region cards
                    // An unset card profile is sent as an empty string, matching the empty oid
                    // EsfDoChangeCardProfile returns on removal.
                    if (device.CardProfileID.IsNull) {
                        ret.Add("card", string.Empty);
                    } else {
                        ret.Add("card", device.CardProfileID.ToString());
                    }
                    #endregion

                    #region settings
                    ret.Add("card_assign", device.CardAssign);
                    ret.Add("card_assign_show", device.CardAssignShowCardId);
                    ret.Add("card_assign_pin_first", device.CardAssignPinFirst);
                    ret.Add("quick_print", device.QuickPrint);
                    ret.Add("quick_print_notify", device.QuickPrintNotify);
                    // CreateEsf runs before the first EsfOrNull read in this method, as in the
                    // other handlers that touch EsfOrNull.
                    device.CreateEsf();
                    ret.Add("skip_empty_joblist", device.EsfOrNull.SkipEmptyJoblist);
                    ret.Add("keep_default", device.KeepJobsAfterPrintingDefault);
                    ret.Add("keep_editable", device.KeepJobsAfterPrintingUserEditable);
                    ret.Add("show_print_and_keep_button", device.ShowPrintAndKeepButton);
                    ret.Add("hide_color", device.HideColorPrintIfNoRights);
                    ret.Add("force_duplex", device.ForceDuplex);
                    ret.Add("default_duplex", device.DefaultDuplex);
                    ret.Add("default_simplex", device.DefaultSimplex);
                    ret.Add("force_mono", device.ForceMono);
                    ret.Add("default_mono", device.DefaultMono);
                    #endregion

                    #region guest user
                    // guestUserName stays "" unless guest login is enabled and the stored guest
                    // user still exists.
                    IUser guestUser = null;
                    var guestUserName = "";
                    device.CreateEsf();
                    // A guest login that is enabled without a stored or existing guest user is
                    // switched off here, so the panel shows it off.
                    if (device.EsfOrNull.GuestLoginEnabled) {
                        if (!device.EsfOrNull.GuestUser.IsNull && (guestUser = DataBase.UserFactory.FindByOID(device.EsfOrNull.GuestUser)) != null) {
                            guestUserName = guestUser.Fullname;
                        } else {
                            // The device field is changed, not only the reply; the setting is not
                            // saved here through SetEsfDeviceSettings.
                            device.EsfOrNull.GuestLoginEnabled = false;
                        }
                    }
                    ret.Add("guest_enabled", device.EsfOrNull.GuestLoginEnabled);
                    ret.Add("guest_screen_first", device.EsfOrNull.ShowGuestScreenFirst);
                    ret.Add("guest_user_name", guestUserName);
                    ret.Add("guest_user_oid", device.EsfOrNull.GuestUser.ToString());
                    ret.Add("guest_button_text", device.EsfOrNull.GuestButtonText);
                    #endregion

                    #region snmp
                    ret.Add("snmp_port", device.SnmpPort);
                    ret.Add("snmp_timeout", device.SnmpTimeout);
                    ret.Add("snmp_community", device.SnmpCommunity);
                    #endregion

                    #region health
                    var healthJson = new JObject();

                    // Some warnings are defined by the device.DeviceHealthStatus and some by the device.EsfDeviceStatusMessage
                    CreateWarningsFrom(device, ref warnings, out bool appUpdatedWarningCreated);

                    // The outdated-app warning is added only when the version check returns a
                    // negative result and CreateWarningsFrom did not already report the same
                    // state, so the message does not appear twice.
                    if (DataBase.DeviceFactory.CheckEsfAppVersion(device, false) < 0 && !appUpdatedWarningCreated) {
                        warnings.Add(CreateDeviceWarning("esf.panel.app_version.outdated", false));
                    }

                    // converting time stats
                    var neverOnline = device.LastOnline == DateTime.MinValue;
                    // Shows a localized "never" text for a device with no recorded online time,
                    // otherwise the formatted time.
                    var lastTimeOnlineText = "";
                    if (neverOnline) {
                        lastTimeOnlineText = Text.GetText("ebx.panel.consumables.lastupdate.never");
                    } else {
                        lastTimeOnlineText = device.LastOnline.ToDateTimeString();
                    }

                    healthJson.Add("neverOnline", neverOnline);
                    healthJson.Add("lastTimeOnline", lastTimeOnlineText);

                    var tonersJson = new JObject {
                        { "yellow", device.TonerYellow },
                        { "magenta", device.TonerMagenta },
                        { "cyan", device.TonerCyan },
                        { "black", device.TonerBlack },
                        { "imaging_unit", device.TonerEsfImagingUnit },
                        { "maintenance_kit", device.TonerEsfMaintenanceKit },
                    };
                    healthJson.Add("toner", tonersJson);

                    ret.Add("health", healthJson);
                    ret.Add("isColor", device.IsColor);

                    // In cloud mode the serial number may be edited only while the device has
                    // never been online.
                    if (App.Config.CloudMode) {
                        ret.Add("canEditSerialNumber", neverOnline);
                    }
                    #endregion

                    if (App.Config.CloudMode && !ret.ContainsKey("canEditSerialNumber")) {
                        if (device.LastAccounted != DateTime.MinValue || device.LastLogin != DateTime.MinValue) {
                            ret.Add("canEditSerialNumber", false);
                        }
                    }

                    // Warnings are added last so all sections above can contribute to them.
                    ret.Add("warnings", warnings);

                    return ret;
                } else {
                    // An unknown device gives an empty JObject here rather than error JSON as in
                    // the other handlers.
                    Logger.Management().Error("[{0}] unknown device BsonId '{1}'", execUser, oid);
                    return new JObject();
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// True when the queues linked to the device belong to two or more different monitors.
        /// </summary>
        private bool AreFallbackQueuesFromDifferentMonitors(OID deviceOid) {
            HashSet<OID> monitorIDs = new HashSet<OID>();
            foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(deviceOid)) {
                monitorIDs.Add(queue.MonitorID);
            }

            // Example: queues on monitors A, A and B give the set {A, B}, count 2, true; no queues
            // or all on one monitor give false.
            return monitorIDs.Count > 1;
        }

        /// <summary>
        /// Clears the fallback queue on the device and copies the empty value to each linked queue
        /// so they stay the same.
        /// </summary>
        private void RemoveFallbackQueue(IDevice device) {
            device.FallbackQueueID = null;

            foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
            }
        }

        /// <summary>
        /// Stores the fallback queue's oid on the device, then copies the device's value to each
        /// linked queue.
        /// </summary>
        private void SetFallbackQueue(IDevice device, IQueue fallbackQueue) {
            device.FallbackQueueID = fallbackQueue.Oid;

            foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                queue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
            }
        }

        /// <summary>
        /// Searches for IPP devices through every known monitor in parallel and returns the ones
        /// not yet stored, filtered by brand, name prefix and the configured blacklist. Threads
        /// that have not finished after 30 seconds are no longer waited for; their later results
        /// are not part of this reply.
        /// </summary>
        public JObject EsfDoSearch(WebRequestArguments args) {
            try {
                // The static bag and error text are replaced first, so results from an earlier
                // search are not mixed in.
                ippDevices = new ConcurrentBag<IppDevice>();
                ippSearchErrors = string.Empty;

                var retObj = new JObject();

                int runningThreads = 0;
                var startTime = DateTime.Now; // Timeout for EsfDoSearch: 30 seconds
                foreach (var monitor in DataBase.MonitorFactory.GetAll()) {
                    // The counter goes up before the thread starts, so the wait loop cannot see
                    // zero before every thread has been started.
                    Interlocked.Increment(ref runningThreads);
                    // One thread per monitor; each works on its own monitor's search and adds
                    // matches to the shared bag.
                    new Thread(() => {
                        try {
                            // PrinterManagerConnector asks the monitor at its address and port for
                            // the IPP devices it can see.
                            foreach (var device in new PrinterManagerConnector(monitor.IpAddress, monitor.Port).SearchIppDevices()) {
                                // A device already stored, found by its IP or a resolved IP, is
                                // never offered again.
                                if (DataBase.DeviceFactory.FindByIpOrResolvedIp(device.Ip) == null) {
                                    // Only devices whose SNMP brand is one of these two values,
                                    // and whose name starts with "SOLVIMEX" in any letter case,
                                    // become search results.
                                    if (device.SnmpDeviceBrand == SnmpDeviceBrand.SOLVIMEX ||
                                        device.SnmpDeviceBrand == SnmpDeviceBrand.SOLVIMEX_ESF) {
                                        if (device.Name.StartsWith("SOLVIMEX", StringComparison.OrdinalIgnoreCase)) {
                                            // The blacklist is a comma-separated list of device
                                            // names; an empty setting lets all matching devices
                                            // through.
                                            if (!string.IsNullOrEmpty(App.Config.SearchEsfBlacklist)) {
                                                // Example: " Lobby , Floor2" becomes ["Lobby",
                                                // "Floor2"] after trimming, so a device named
                                                // "floor2" is left out.
                                                var deviceNames = App.Config.SearchEsfBlacklist.Split(',').Select(x => x.Trim()).ToArray();
                                                // The name must equal a list entry, ignoring case; a
                                                // partial match does not block the device.
                                                if (!deviceNames.Contains(device.Name, StringComparer.OrdinalIgnoreCase)) {
                                                    ippDevices.Add(device);
                                                }
                                            } else {
                                                ippDevices.Add(device);
                                            }
                                        }
                                    }
                                }
                            }
                        } catch (Exception e) {
                            // A failing monitor is logged and its error appended to the shared
                            // text; other monitors' threads keep running.
                            Logger.Management().Error("Error at search at PrinterManager (" + monitor.IpAddress + ":" + monitor.Port + ") " + e.ToString());
                            ippSearchErrors += string.Format(Text.GetText("ebx.box.search.error"),
                                monitor.IpAddress + ":" + monitor.Port, e.Message);
                        }
                        // Decremented after the try/catch, so the counter also drops when the
                        // monitor search failed.
                        Interlocked.Decrement(ref runningThreads);
                    }) { Name = SmallBusiness.GetNameForThread() }.Start();
                }

                // Polls every 100 ms until all threads are done or 30 seconds have passed since
                // the start.
                while (runningThreads > 0) {
                    Thread.Sleep(100);
                    // After the timeout the method goes on with what has been found so far.
                    if (DateTime.Now > startTime.AddSeconds(30)) {
                        Logger.Management().Error("Timeout for EsfDoSearch reached.");
                        break;
                    }
                }

                // Duplicates are removed, only the first device per IP is kept, and the list is
                // sorted by IP and then by name; LINQ's OrderBy is stable, so the result is in
                // name order with IP breaking ties. Example: (X, .2), (X, .1), (A, .3) becomes A
                // .3, X .1, X .2.
                var ippDevicesResult = ippDevices.Distinct().ToList().GroupBy(x => x.Ip).Select(x => x.First()).ToList().OrderBy(o => o.Ip).ToList().OrderBy(o => o.Name).ToList();

                var searchIppDevicesJson = new JArray();
                foreach (var device in ippDevicesResult) {
                    searchIppDevicesJson.Add(new JObject {
                        { "ip", device.Ip },
                        { "ippUrl", device.IppUrl },
                        { "name", device.Name },
                    });
                }
                retObj.Add("searchIppDevices", searchIppDevicesJson);

                // The error text is added only when at least one monitor failed, so the client can
                // tell a clean search from a partial one.
                if (!string.IsNullOrEmpty(ippSearchErrors))
                    retObj.Add("ippSearchErrors", ippSearchErrors);

                return retObj;
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Adds devices of type Esf either as a batch from search results, each handled on its own
        /// thread, or as one device given by IP, or by serial number in cloud mode. Batch replies
        /// come back right away, while single adds answer with the new oid and, if the app was
        /// installed, its result.
        /// </summary>
        public JObject EsfAddDevice(WebRequestArguments args) {
            try {
                var ip = args.GetStringValue("ip");
                var serial = args.GetStringValue("serial");

                // Batch entries come as keys like "searchAddDevices[0][ip]", "[name]" and
                // "[ipp_url]".
                var multipleDevices = args.GetMapStartsWith("searchAddDevices");
                var addDevices = new List<IppDevice>();
                if (multipleDevices.Count > 0) {
                    // Three keys per device are expected: 6 entries give a count of 2 and read
                    // indices 0 and 1; with 7 entries integer division still gives 2.
                    var count = multipleDevices.Count / 3;
                    for (int i = 0; i < count; i++) {
                        var prefix = "searchAddDevices[" + i + "]";
                        var d = new IppDevice();
                        d.Ip = multipleDevices[prefix + "[ip]"];
                        d.Name = multipleDevices[prefix + "[name]"];
                        d.IppUrl = multipleDevices[prefix + "[ipp_url]"];
                        addDevices.Add(d);
                    }
                }

                // Cloud mode always needs a serial number, even for a batch; otherwise either a
                // batch or an IP is required.
                if (App.Config.CloudMode) {
                    if (string.IsNullOrEmpty(serial)) {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.missing.serial"));
                    }
                } else {
                    // A batch with at least one entry is enough without an "ip" argument.
                    if (addDevices.Count == 0 && string.IsNullOrEmpty(ip)) {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.missing.ipaddress"));
                    }
                }

                // Each batch device is created on its own thread; the closure gets its own d per
                // iteration because C# gives each foreach pass a fresh loop variable.
                if (addDevices.Count > 0) {
                    foreach (var d in addDevices) {
                        // Results of these threads are reported only through EventLogger, not in
                        // the HTTP reply.
                        new Thread(() => {
                            try {
                                // A device already stored by IP or resolved IP is logged as an
                                // error event and skipped; other batch entries carry on.
                                if (DataBase.DeviceFactory.FindByIpOrResolvedIp(d.Ip) != null) {
                                    EventLogger.Error("esf.box.add.batch.error.already.exists", new string[] { d.Ip });
                                    return;
                                }

                                EventLogger.Info("esf.box.add.batch.add", new string[] { d.Ip });

                                // Batch devices are created by IP in every mode and take model and
                                // IPP URL from the search result.
                                var device = DataBase.DeviceFactory.Create(d.Ip, DeviceType.Esf);
                                if (device != null) {
                                    device.CreateEsf();
                                    var snmpCommunity = args.GetStringValue("snmpCommunity");
                                    var desc = args.GetStringValue("desc");
                                    var showPinFirst = args.GetBool("showPinFirst", false);
                                    var anonymPrint = args.GetBool("anonymPrint", false);
                                    var queueOids = args.GetOidList("queues");
                                    var qqueues = DataBase.QueueFactory.GetAllForOIDs(queueOids);

                                    device.SnmpCommunity = snmpCommunity;
                                    device.Description = desc;
                                    device.AddQueues(qqueues);
                                    device.CardAssignPinFirst = showPinFirst;
                                    device.IppUrl = d.IppUrl;
                                    device.Model = d.Name;
                                    device.AnonymPrintEnabled = anonymPrint;

                                    // Each device takes a licence only if one is free at that
                                    // moment, so later devices in a batch may stay without a
                                    // licence.
                                    if (DataBase.DeviceFactory.LicensesAvailable > 0) {
                                        device.License = true; // device activate by default if there is an available free license.
                                    }

                                    // Unless "isOffline" is "true" the app is installed or updated
                                    // on the device; in this path any error text it returns is not
                                    // checked.
                                    if (args.GetStringValue("isOffline") != "true") {
                                        DataBase.DeviceFactory.EsfUpdateOrInstallApp(device.Oid);
                                    }

                                    EventLogger.Info("esf.box.add.batch.add.success", new string[] { d.Ip });
                                }
                            } catch (Exception e) {
                                EventLogger.Error("esf.box.add.batch.error.unreachable", new string[] { d.Ip, e.Message });
                                Logger.General().Error(d.Ip, e);
                            }
                        }) { Name = SmallBusiness.GetNameForThread() }.Start();
                    }

                    // Waits one second, then answers with a success text counting the entries
                    // sent, whatever the threads' outcome.
                    Thread.Sleep(1000);

                    return WebTools.CreateSuccessJson(string.Format(Text.GetText("esf.box.add.batch"), addDevices.Count));
                } else {
                    // A single device is matched by serial number in cloud mode, otherwise by IP
                    // or resolved IP.
                    if (App.Config.CloudMode) {
                        if (DataBase.DeviceFactory.FindBySerialNumber(serial, DeviceType.Esf) != null) {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists_serial"));
                        }
                    } else {
                        if (DataBase.DeviceFactory.FindByIpOrResolvedIp(ip) != null) {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists"));
                        }
                    }

                    // The same report-name rules as in EsfDoChangeNameForReport apply, using the
                    // "already in use" text instead of its ".change" variant.
                    var nameForReport = args.GetStringValue("nameForReport");
                    if (App.Config.ReportUseNameForReportDevice) {
                        if (string.IsNullOrWhiteSpace(nameForReport)) {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                        }
                        var existingDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                        if (existingDevice != null) {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"),
                                existingDevice.UniqueIdentifier + " (" + existingDevice.Type.ToString() + ")"));
                        }
                        var existingQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);
                        if (existingQueue != null) {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"),
                                existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                        }
                    }

                    // The device is created from the serial number in cloud mode and from the IP
                    // otherwise.
                    IDevice device = null;
                    if (App.Config.CloudMode) {
                        device = DataBase.DeviceFactory.Create(serial, DeviceType.Esf);
                    } else {
                        device = DataBase.DeviceFactory.Create(ip, DeviceType.Esf);
                    }

                    if (device != null) {
                        device.CreateEsf();
                        var snmpCommunity = args.GetStringValue("snmpCommunity");
                        var desc = args.GetStringValue("desc");
                        var showPinFirst = args.GetBool("showPinFirst", false);
                        var anonymPrint = args.GetBool("anonymPrint", false);
                        var queueOids = args.GetOidList("queues");
                        var qqueues = DataBase.QueueFactory.GetAllForOIDs(queueOids);

                        device.SnmpCommunity = snmpCommunity;
                        device.Description = desc;
                        device.NameForReport = nameForReport;
                        device.AddQueues(qqueues);
                        device.CardAssignPinFirst = showPinFirst;
                        device.AnonymPrintEnabled = anonymPrint;

                        if (DataBase.DeviceFactory.LicensesAvailable > 0) {
                            device.License = true; // device activate by default if there is an available free license.
                        }

                        // Outside cloud mode and when not offline, the app install runs before
                        // replying; an empty error text counts as success, and both replies carry
                        // the new oid.
                        if (!App.Config.CloudMode && args.GetStringValue("isOffline") != "true") {
                            var errorMsg = DataBase.DeviceFactory.EsfUpdateOrInstallApp(device.Oid);
                            JObject response = new JObject();
                            if (!string.IsNullOrEmpty(errorMsg)) {
                                response = WebTools.CreateErrorJson(errorMsg);
                            } else {
                                response = WebTools.CreateSuccessJson(Text.GetText("esf.box.initialize.device.success"));
                            }
                            response.Add("oid", device.Oid.ToString());
                            return response;
                        }

                        // Cloud-mode and offline adds answer with the new oid only.
                        return new JObject() { { "oid", device.Oid.ToString() } };
                    }

                    // Reached when the factory returns no device.
                    return WebTools.CreateErrorJson($"Can not create device");
                }

            } catch (Exception ex) {
                // Exceptions from the add are logged with the session prefix and returned as the
                // localized add-device error with the exception message.
                Logger.Management().Error($"{execUser} {ex}");
                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.box.add.device.error"), ex.Message));
            }
        }

        /// <summary>
        /// Creates a new device from an existing one using DeviceFactory.Copy, with new IP or
        /// serial number, description and report name. Input checks run first; nothing is created
        /// unless all of them pass.
        /// </summary>
        public JObject EsfCopyDevice(WebRequestArguments args) {
            try {
                string ip = args.GetStringValue("ip");
                string serialNumber = args.GetStringValue("serialNumber");
                string description = args.GetStringValue("description");
                string nameForReport = args.GetStringValue("nameForReport");

                // Cloud mode requires a serial number, other modes an IP address, before anything
                // is looked up.
                if (App.Config.CloudMode) {
                    if (string.IsNullOrEmpty(serialNumber)) {
                        return WebTools.CreateErrorJson("Empty serial number");
                    }
                } else {
                    if (string.IsNullOrEmpty(ip)) {
                        return WebTools.CreateErrorJson("Empty ip address");
                    }
                }

                // The blank check for the report name comes before the database lookups; the
                // uniqueness checks come further down.
                if (App.Config.ReportUseNameForReportDevice && string.IsNullOrWhiteSpace(nameForReport)) {
                    return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                }

                // A null parsed oid skips the lookup, so a missing "originalDeviceOid" leads to
                // the "could not find device" error.
                var originalDeviceOid = DataBase.Oid.Parse(args.GetStringValue("originalDeviceOid"));
                var originalDevice = originalDeviceOid.IsNull ? null : DataBase.DeviceFactory.FindByOID(originalDeviceOid);
                if (originalDevice == null) {
                    return WebTools.CreateErrorJson("Could not find device in database");
                }

                // The new device must not clash with a stored one by serial number in cloud mode,
                // or by IP or resolved IP otherwise.
                if (App.Config.CloudMode) {
                    if (DataBase.DeviceFactory.FindBySerialNumber(serialNumber, DeviceType.Esf) != null) {
                        return WebTools.CreateErrorJson(Text.GetText("ebx.box.add.device.error.already.exists_serial"));
                    }
                } else {
                    if (DataBase.DeviceFactory.FindByIpOrResolvedIp(ip) != null) {
                        return WebTools.CreateErrorJson(Text.GetText("esf.box.add.device.error.already.exists"));
                    }
                }

                // The report name must not be used by any device or queue, as in EsfAddDevice.
                if (App.Config.ReportUseNameForReportDevice) {
                    var existingDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                    if (existingDevice != null) {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"),
                            existingDevice.UniqueIdentifier + " (" + existingDevice.Type.ToString() + ")"));
                    }
                    var existingQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);
                    if (existingQueue != null) {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"),
                            existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                    }
                }

                // Description and report name are set after copying, so they replace whatever Copy
                // took from the original.
                var createdDevice = DataBase.DeviceFactory.Copy(originalDevice, ip, serialNumber);
                createdDevice.Description = description;
                createdDevice.NameForReport = nameForReport;

                // The copy takes a licence only if one is free.
                if (DataBase.DeviceFactory.LicensesAvailable > 0) {
                    createdDevice.License = true; // device activate by default if there is an available free license.
                }

                return new JObject() { { "oid", createdDevice.Oid.ToString() } };
            } catch (Exception ex) {
                Logger.Management().Error($"{execUser} {ex}");
                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.box.add.device.error"), ex.Message));
            }
        }

        /// <summary>
        /// Installs or updates the app on one device and turns the factory's error text into error
        /// JSON; an empty text means success. This method has no try/catch, so exceptions reach its
        /// caller.
        /// </summary>
        public JObject EsfInstallApp(WebRequestArguments args) {
            OID deviceOID = DataBase.Oid.Parse(args.GetStringValue("oid"));
            string errorMsg = DataBase.DeviceFactory.EsfUpdateOrInstallApp(deviceOID);
            // null and empty both count as success.
            if (!string.IsNullOrEmpty(errorMsg)) {
                return WebTools.CreateErrorJson(errorMsg);
            }
            return WebTools.CreateSuccessJson(Text.GetText("esf.box.initialize.device.success"));
        }

        /// <summary>
        /// Asks the factory to unlock the device and always answers with the success text; no
        /// outcome is checked and there is no try/catch.
        /// </summary>
        public JObject EsfUnlockDevice(WebRequestArguments args) {
            OID deviceOID = DataBase.Oid.Parse(args.GetStringValue("oid"));
            // No device lookup is done here; the parsed oid goes straight to the factory.
            DataBase.DeviceFactory.UnlockEsfDevice(deviceOID);
            return WebTools.CreateSuccessJson(Text.GetText("esf.box.unlock.success"));
        }

        // List of string with supported print media sizes of device defined with "oid"
        public JObject EsfGetPrintMediaSizes(WebRequestArguments args) {
            // An unknown device gives a "device not found" error.
            IDevice device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(args.GetStringValue("oid")));
            if (device != null) {
                // Spaces are removed, then the text is split on commas and empty parts are
                // dropped: "A4, Letter,,A3" gives ["A4", "Letter", "A3"].
                string[] mediaSizes = device.EsfOrNull.SupportedPrintMediaSizes.Replace(" ", "").Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                var json = new JArray();
                foreach (var mediaSize in mediaSizes) {
                    json.Add(mediaSize);
                }
                return new JObject() { { "supported_print_mediasizes", json } };
            }
            return WebTools.CreateErrorJson("device not found");
        }

        /// <summary>
        /// Applies one change type to all devices picked by the list's paging and filter arguments.
        /// Nothing runs when the selection is empty, and an unknown type gives an error.
        /// </summary>
        public JObject EsfBatchChange(WebRequestArguments args) {
            Lang lang = App.Config.Language;
            try {
                var type = args.GetStringValue("type");
                var value = args.GetStringValue("value");
                // The same PaginatedListParameters as the device list are used, so the batch hits
                // exactly the devices the current filter selects.
                var source = DataBase.DeviceFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

                // An empty selection returns "nothing selected" before any change type is looked
                // at.
                if (source.Count > 0) {
                    // Used only in the log: with allSelected "true" and 12 devices it reads
                    // "all-12", otherwise just "12".
                    var sourceCount = args.GetStringValue("allSelected") == "true" ?
                        (source.Count <= 0 ? "all" : "all-" + source.Count) : source.Count.ToString();
                    Logger.Management().Info("[{0}] Batch change '{1}' for {2} selected devices", execUser, type, sourceCount);
                    // Most cases hand the oid list and the raw arguments to a DeviceFactory method
                    // that applies the change.
                    switch (type) {
                        case "doSelectedSetQueues":
                            DataBase.DeviceFactory.MultipleSetQueues(execUser, source, WebRequestArguments.ParseOidList(value));
                            break;
                        case "doSelectedClearQueues":
                            DataBase.DeviceFactory.MultipleSetQueues(execUser, source, WebRequestArguments.ParseOidList(value));
                            break;
                        case "doSelectedSetPrices":
                            // Batch prices need the pro version, as single prices do.
                            if (App.Installation.ProVersion) {
                                var ret = DataBase.DeviceFactory.MultipleSetPrices(execUser, source, args.ToMap());
                                // -1 means fails due negative values
                                if (ret == -1) {
                                    Logger.Management().Error("[{0}] tried to set price to a negative value: '{1}'", execUser, args.ToString());
                                    return WebTools.CreateErrorJson(Text.GetText("ebx.panel.prices.error.negative_price", lang));
                                }
                            } else {
                                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                            }
                            break;
                        case "doSelectedSetQuotas":
                            // "false" only turns quota checking off and keeps the quota values;
                            // any other value first writes the values and then turns checking on.
                            if (args.GetStringValue("useQuotas") == "false") {
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, source, false);
                            } else {
                                DataBase.DeviceFactory.MultipleChangeQuota(execUser, source, args.ToMap(), false);
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, source, true);
                            }
                            break;
                        case "doSelectedChangePrint":
                            DataBase.DeviceFactory.MultipleChangePrintSettings(execUser, source, args.ToMap());
                            break;
                        case "doSelectedChangeCard":
                            DataBase.DeviceFactory.MultipleChangeCardSettings(execUser, source, args.ToMap());
                            break;
                        case "doSelectedChangeSnmp":
                            DataBase.DeviceFactory.MultipleChangeEwbSettings(execUser, source, args.ToMap());
                            break;
                        // Deletion order: device permissions first, then each linked queue's jobs,
                        // monitoring and queue record, and last the devices themselves.
                        case "doSelectedDelete":
                            var devices = DataBase.DeviceFactory.GetAllForOIDs(source);
                            // All permissions of all selected devices are removed before any queue
                            // is touched.
                            devices.ForEach(device => {
                                DataBase.PermissionFactory.DeleteAllForEsf(execUser, device);
                            });

                            // Queues are handled device by device; each queue needs its monitor to
                            // stop monitoring it.
                            foreach (var device in devices) {
                                foreach (var queue in DataBase.QueueFactory.GetAllEbxForSolvimexDevice(device.Oid)) {
                                    // A queue whose monitor is unknown cannot have monitoring
                                    // stopped, which ends the batch in the else branch below.
                                    var monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);

                                    if (monitor != null) {
                                        Logger.Management().Info("[{0}] remove queue '{1}'", execUser, queue.Name);

                                        var jobs = DataBase.JobFactory.GetAllForQueue(queue);
                                        // Jobs still in the queue are deleted before the queue is
                                        // removed.
                                        if (jobs.Count > 0) {
                                            Logger.Management().Info("[{0}] delete {1} jobs", execUser, jobs.Count);
                                            new JobRemover().DeleteJobsNoSourceLog(jobs, EcoReason.DeletedByPolicy);
                                        }

                                        // Monitoring is stopped before the queue record is
                                        // deleted.
                                        new PrinterManagerConnector(monitor.IpAddress, monitor.Port).StopMonitoring(queue);
                                        DataBase.QueueFactory.Delete(new List<OID>() { queue.Oid });
                                    } else {
                                        Logger.Management().Error("[{0}] unknown monitor BsonId '{1}'", execUser, queue.MonitorID);
                                        // Returning here ends the batch: queues handled before
                                        // stay removed and DeviceFactory.Delete below is not
                                        // reached.
                                        return WebTools.CreateErrorJson("unknown monitor");
                                    }
                                }
                            }
                            // The devices are deleted in one call once all their queues are gone.
                            DataBase.DeviceFactory.Delete(devices.Select(device => device.Oid).ToList());
                            break;
                        // Gives every selected device a licence without checking how many are
                        // free, unlike the single switch.
                        case "doSelectedLicense":
                            DataBase.DeviceFactory.GetAllForOIDs(source).ForEach(device => {
                                device.License = true;
                            });
                            break;
                        default:
                            return WebTools.CreateErrorJson("unknown change type");
                    }
                    return new JObject();
                } else {
                    return WebTools.CreateErrorJson("nothing selected");
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Adds health warnings for the device to the array passed in and reports whether the
        /// device's own status already says the app is outdated, so EsfGetDevice can skip its own
        /// outdated warning.
        /// </summary>
        private static JArray CreateWarningsFrom(IDevice device, ref JArray warningsJson, out bool appUpdatedWarningCreated) {
            appUpdatedWarningCreated = false;

            // Offline devices get a warning filled with the last online time, or "-" if the device
            // was never online.
            if (!device.IsOnline) {
                warningsJson.Add(CreateDeviceWarning("ebx.health.offline", device.LastOnline == DateTime.MinValue ? "-" : device.LastOnline.ToString(), false));
            }

            // A device never seen online gets no status-based warnings, and the out flag stays
            // false.
            if (device.LastOnline == DateTime.MinValue) {
                return warningsJson;
            }

            // device contans more specific informations about the warnings
            if (device.EsfDeviceStatusMessage == Text.GetText("esf.panel.warning.outdated")) {
                // Compared with the localized text, so it matches only when the device's status
                // message is exactly that text in the current language.
                appUpdatedWarningCreated = true;
            }

            // Warning adds a non-error entry and Error adds an error entry, both with the device's
            // own status message; any other status adds nothing.
            switch (device.DeviceHealthStatus) {
                case DeviceStatus.Warning:
                    warningsJson.Add(CreateEsfDeviceWarning(device.EsfDeviceStatusMessage, false));
                    break;
                case DeviceStatus.Error:
                    warningsJson.Add(CreateEsfDeviceWarning(device.EsfDeviceStatusMessage, true));
                    break;
            }

            // Returns the same array it got; EsfGetDevice uses the ref argument and ignores this
            // return value.
            return warningsJson;
        }

        /// <summary>
        /// Shorthand for a warning whose localized text needs no placeholder value.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, bool isError) {
            return CreateDeviceWarning(i18nKey, null, isError);
        }

        /// <summary>
        /// Builds a {error, msg} entry from a localized text; with arg1 set, the text is formatted
        /// with it, otherwise it is used as is.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, string arg1, bool isError) {
            string warningText = Text.GetText(i18nKey);
            // A null arg1 skips string.Format, so a text that contains braces is passed through
            // untouched.
            if (arg1 != null) {
                warningText = string.Format(warningText, arg1);
            }
            return new JObject {
                { "error", isError },
                { "msg", warningText },
            };
        }

        /// <summary>
        /// Same {error, msg} shape, but the message is the device's status text used verbatim, with
        /// no localization lookup.
        /// </summary>
        private static JObject CreateEsfDeviceWarning(string esfStateMessage, bool isError) {
            return new JObject {
                { "error", isError },
                { "msg", esfStateMessage },
            };
        }

        /// <summary>
        /// Builds the queue list that the add and remove queue handlers return, in the same shape
        /// as the queues part of EsfGetDevice.
        /// </summary>
        private JArray CreateQueueList(IDevice device) {
            var queueJson = new JArray();
            var monitors = DataBase.MonitorFactory.GetAll();

            foreach (var queue in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds)) {
                // Queue types other than Direct and EbxDirect are left out even when linked to the
                // device.
                if (queue.Type != QueueType.Direct && queue.Type != QueueType.EbxDirect) { continue; }

                var jsonQueue = new JObject();
                jsonQueue.Add("oid", queue.Oid.ToString());
                jsonQueue.Add("name", queue.Name);
                // The first monitor with a matching oid supplies the hint; without one the queue
                // has no "hint" key.
                foreach (var monitor in monitors) {
                    if (monitor.Oid.Equals(queue.MonitorID)) {
                        jsonQueue.Add("hint", string.Format(Text.GetText("ebx.panel.queues.hint", App.Config.Language), queue.Name, monitor.HostName, monitor.IpAddress));
                        break;
                    }
                }
                // Every listed queue is added, whether or not a monitor was found for it.
                queueJson.Add(jsonQueue);
            }

            return queueJson;
        }
    }
}
