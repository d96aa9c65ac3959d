/*
 * Ajax handlers for the management settings page, each turning request arguments into a JSON reply
 * through the DataBase factories, with no shared fields between them. Card and PIN sync come in
 * pairs: the Start method only counts affected users and builds an HTML confirmation message, and
 * the matching Now method re-reads the domains and does the work on a new named thread, returning
 * at once. The Azure AD token reset uses the same confirm-then-run pairing, but runs
 * synchronously. The HP service-mode handlers share one selection rule, where an empty device_ids
 * list means every device. The file also allocates local printer ports for client queues, pushes
 * commands to printer manager monitors, and edits instant-print durations.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.UI;
using quaravan.Core.Auth;

namespace quaravan.WebServer.Management.Ajax {
    internal sealed partial class AjaxSettingPage {


        /// <summary>
        /// Makes the client setting's queues match the requested OIDs. Queues that are no longer
        /// requested are deleted, and each newly requested queue is added with a free local print
        /// port. Requested OIDs that match no queue are returned in errorQueueOids, and the
        /// remaining new queues are still added.
        /// </summary>
        private static void UpdateClientQueues (WebRequestArguments args, IClientSetting clientSetting, out List<OID> errorQueueOids) {
            List<OID> requestedQueueOids  = args.GetOidList("queuesOids");
            List<IClientQueue> deleteList = new List<IClientQueue>();
            foreach (IClientQueue clientQueue in clientSetting.Queues) {
                // Removing IDs that already exist leaves only the new ones in requestedQueueOids, so
                // existing queues keep their ports.
                if (requestedQueueOids.Contains(clientQueue.Oid)) {
                    requestedQueueOids.Remove(clientQueue.Oid);
                } else {
                    deleteList.Add(clientQueue);
                }
            }

            // The delete call is skipped when every existing queue is still requested.
            if (deleteList.Any()) {
                DataBase.ClientSettingFactory.DeleteQueueIds(deleteList.Select(q => q.Oid).ToList());
            }

            errorQueueOids = new List<OID>();
            if (requestedQueueOids.Any()) {
                // Ports are collected from every client setting, not only this one, so a new port
                // never clashes with another client's queue.
                var usedPorts = DataBase.ClientSettingFactory.GetAll().SelectMany(c => c.Queues.Select(q => q.LocalPrintPort)).ToList();


                int startPort = Config.ClientLocalPrinterPortStart;
                // Worked example: with startPort 5000 and used ports {5000, 5002}, endPort is
                // 5003, and the range 5000..5002 minus used ports leaves [5001]. If every used
                // port lies below startPort, Math.Max lifts endPort to startPort, so the range is
                // empty and the count passed to Range is never negative.
                int endPort = usedPorts.Any() ? Math.Max(usedPorts.Max() + 1, startPort) : startPort;
                // Gaps below the highest used port are filled first, in ascending order.
                var availablePorts = Enumerable.Range(startPort, endPort - startPort).Except(usedPorts)
                    .ToList();

                foreach (OID queueId in requestedQueueOids) {
                    IQueue queue = DataBase.QueueFactory.FindByOID(queueId);
                    // An unknown OID is reported back to the caller instead of creating a queue
                    // without a name.
                    if (queue == null) {
                        errorQueueOids.Add(queueId);
                        continue;
                    }

                    int availablePort;
                    // Continuing the example, the first new queue takes the gap 5001, and the next
                    // ones take 5003, then 5004.
                    if (availablePorts.Any()) {
                        availablePort = availablePorts.First();
                        availablePorts.Remove(availablePort);
                    } else {
                        // Once the gaps run out, ports past the highest used one are handed out,
                        // and endPort is advanced so that two new queues never share a port.
                        availablePort = endPort;
                        endPort++;
                    }

                    // Each new queue gets the configured default IPP installer driver and copies
                    // the queue's name.
                    clientSetting.AddClientQueue(queue.Oid,
                                                 queue.Name,
                                                 Config.UserportalIppInstallerDefaultPrinterDriver,
                                                 availablePort);
                }
            }
        }

        /// <summary>
        /// Sends a time zone update to every monitor in turn, each through its own connector. There
        /// is no try/catch here, so an exception from one connector ends the loop for the monitors
        /// after it.
        /// </summary>
        public static void UpdatePMTimeZone() {
            foreach (IMonitor monitor in DataBase.MonitorFactory.GetAll()) {
                PrinterManagerConnector connector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                connector.UpdateTimeZone();
            }
        }

        /// <summary>
        /// Sends a restart to every monitor. The log line is written only after the loop has
        /// finished without throwing.
        /// </summary>
        private static void RestartPM() {
            foreach (IMonitor monitor in DataBase.MonitorFactory.GetAll()) {
                PrinterManagerConnector connector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                connector.RestartPM();
            }
            
            Logger.System().Info("PM Servers will be restarted");
        }

        /**
         * <summary>
         * Start to update all cards on the AD
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingDoCardUpdateAdNowStart(WebRequestArguments webArgs) {
            // Confirmation step only: nothing is changed. It returns an error JSON when no domain
            // exists, or when no domain with a card field has any users with cards. Otherwise it
            // returns a bold header followed by one line per domain with its user count.
            JObject returnJson = new JObject();

            List<IDomain> domains = DataBase.DomainFactory.GetAll();

            if (domains.Count == 0) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.card_assign.update_ad.no_directory"));
            }

            string msg = "<b>" + Text.GetText("setting.application.card_assign.update_ad.message_top") + "</b><br>";

            bool hasUsers = false;

            foreach (IDomain domain in domains) {
                // Domains without a card number field mapped are left out, both from the count and
                // from the later update.
                if (string.IsNullOrEmpty(domain.Fields.CardNumber)) {
                    continue;
                }

                int userCount = DataBase.UserFactory.GetAllOidsForDomainWithCards(domain.Oid).Count;

                if (userCount > 0) {
                    // Each domain adds a "<br>" line built from the name, the type and the count;
                    // domains with zero users add no line.
                    msg += "<br>" + string.Format(Text.GetText("setting.application.card_assign.update_ad.message"),
                                                  domain.Name + " (" + domain.Type + ") ",
                                                  userCount);
                    hasUsers = true;
                }
            }

            // hasUsers stays false when every domain was skipped or had zero users, so the client
            // gets an error instead of an empty confirmation.
            if (!hasUsers) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.card_assign.update_ad.no_users"));
            }

            returnJson.Add("msg", msg);
            return returnJson;
        }

        /// <summary>
        /// Run step for the card sync. It checks only that domains exist, not that users exist,
        /// then returns the "started" message while the update runs on a new thread. The domain
        /// list read here is the one the thread uses.
        /// </summary>
        public JObject SettingDoCardUpdateAdNow(WebRequestArguments webArgs) {
            JObject json = new JObject();

            List<IDomain> domains = DataBase.DomainFactory.GetAll();

            if (domains.Count == 0) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.card_assign.update_ad.no_directory"));
            }

            string msg = Text.GetText("setting.application.card_assign.update_ad.started");

            // A single outer catch logs any exception, which ends the whole run, including the
            // domains not yet processed.
            new Thread(() => {
                try {
                    Authentication authentication = new Authentication();

                    foreach (IDomain domain in domains) {
                        if (string.IsNullOrEmpty(domain.Fields.CardNumber)) {
                            continue;
                        }

                        List<OID> userOids = DataBase.UserFactory.GetAllOidsForDomainWithCards(domain.Oid);

                        int totalUsers = 0;
                        int usersUpdated = 0;
                        int usersNotUpdated = 0;
                        // The stopwatch is per domain, so progress events are emitted at most
                        // about every 10 seconds while a large domain is processed.
                        Stopwatch logTimer = new Stopwatch();
                        logTimer.Start();

                        if (userOids.Count > 0) {
                            totalUsers = userOids.Count;
                            IUser user = null;
                            foreach (OID userOid in userOids) {
                                // Users are re-read by OID. A user deleted since the OID query is
                                // skipped and counted neither as updated nor as not updated, so
                                // totalUsers can exceed the sum of the other two counts.
                                user = DataBase.UserFactory.FindByOID(userOid);
                                if (user == null) {
                                    continue;
                                }

                                // Only the user's first card number is sent. The boolean result
                                // decides which counter is raised, so a false result does not stop
                                // the loop.
                                if (authentication.UpdateCardIdThread("[execUser] - Management",
                                                                      user,
                                                                      user.CardNumbers.First().Card,
                                                                      true)) {
                                    usersUpdated++;
                                } else {
                                    usersNotUpdated++;
                                }

                                // After a progress event the timer is restarted. For example, a
                                // 35-second run logs progress near 10, 20 and 30 seconds, plus the
                                // final summary.
                                if (logTimer.ElapsedMilliseconds >= 10000) {
                                    EventLogger.Info("event.card_assign.update_ad.manually", domain.Name + " (" + domain.Type + ")", totalUsers.ToString(), usersUpdated.ToString(), usersNotUpdated.ToString());
                                    logTimer.Restart();
                                }
                            }

                            // The final summary event for this domain is logged only when the
                            // domain had at least one user OID.
                            EventLogger.Info("event.card_assign.update_ad.manually",
                                             domain.Name + " (" + domain.Type + ") ",
                                             totalUsers.ToString(),
                                             usersUpdated.ToString(),
                                             usersNotUpdated.ToString());
                        }
                    }
                } catch (Exception ex) {
                    Logger.Management().Error(ex);
                }
            }) { Name = SmallBusiness.GetNameForThread("SettingDoCardUpdateAdNow") }.Start();

            json.Add("msg", msg);
            return json;
        }

        /// <summary>
        /// Confirmation for the Azure AD token reset. It lists the names of all AzureAd domains,
        /// joined with ", ". When there are none it returns a success JSON carrying the not-found
        /// text, not an error.
        /// </summary>
        public JObject SettingDoAzureAdResetAllTokensStart(WebRequestArguments webArgs) {
            JObject returnJson = new JObject();
            List<IDomain> domains = DataBase.DomainFactory.GetAll();
            string domainNames = string.Empty;

            int count = 0;
            foreach (IDomain d in domains) {
                if (d.Type == DomainType.AzureAd) {
                    count++;
                    domainNames += $"{d.Name}, ";
                }
            }
            if (count == 0) {
                return WebTools.CreateSuccessJson(Text.GetText("setting.application.azure_ad_reset_all_tokens.not_found"));
            }

            // Removes the trailing separator, for example "A, B, " becomes "A, B". This is safe
            // because count > 0 guarantees at least one ", " was appended.
            domainNames = domainNames.Substring(0, domainNames.Length - 2);

            returnJson.Add("msg", string.Format(Text.GetText("setting.application.azure_ad_reset_all_tokens.start"), domainNames));

            return returnJson;
        }

        /// <summary>
        /// Performs the reset synchronously through the domain factory, with no check for Azure AD
        /// domains, and always replies with the done text.
        /// </summary>
        public JObject SettingDoAzureAdResetAllTokensNow(WebRequestArguments webArgs) {
            JObject returnJson = new JObject();

            DataBase.DomainFactory.AzureAdResetAllTokens();
            returnJson.Add("msg", Text.GetText("setting.application.azure_ad_reset_all_tokens.done"));

            return returnJson;
        }

        /**
         * <summary>
         * Start to update the pin of all users on the AD
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingDoPinUpdateAdNowStart(WebRequestArguments webArgs) {
            // PIN counterpart of the card confirmation. It uses the domain's Pin field and
            // GetAllOidsForDomainWithPin, with the same error cases and the same message layout.
            JObject returnJson = new JObject();

            List<IDomain> domains = DataBase.DomainFactory.GetAll();

            if (domains.Count == 0) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.pin.update_ad.no_directory"));
            }

            string msg = "<b>" + Text.GetText("setting.application.pin.update_ad.message_top") + "</b><br>";

            bool hasUsers = false;

            foreach (IDomain domain in domains) {
                if (string.IsNullOrEmpty(domain.Fields.Pin)) {
                    continue;
                }

                int userCount = DataBase.UserFactory.GetAllOidsForDomainWithPin(domain.Oid).Count;

                if (userCount > 0) {
                    msg += "<br>" + string.Format(Text.GetText("setting.application.pin.update_ad.message"),
                                                  domain.Name + " (" + domain.Type + ") ",
                                                  userCount);
                    hasUsers = true;
                }
            }

            if (!hasUsers) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.pin.update_ad.no_users"));
            }

            returnJson.Add("msg", msg);
            return returnJson;
        }

        /// <summary>
        /// Run step for the PIN sync, on a background worker like the card version. Here a failed
        /// update shows up as an exception rather than a false return, so each user's call is
        /// wrapped in a try/catch: the error is logged and counted, and the loop moves on to the
        /// next user.
        /// </summary>
        public JObject SettingDoPinUpdateAdNow(WebRequestArguments webArgs) {
            JObject json = new JObject();

            List<IDomain> domains = DataBase.DomainFactory.GetAll();

            if (domains.Count == 0) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.pin.update_ad.no_directory"));
            }

            string msg = Text.GetText("setting.application.pin.update_ad.started");

            new Thread(() => {
                try {
                    Authentication authentication = new Authentication();

                    foreach (IDomain domain in domains) {
                        if (string.IsNullOrEmpty(domain.Fields.Pin)) {
                            continue;
                        }

                        List<OID> userOids = DataBase.UserFactory.GetAllOidsForDomainWithPin(domain.Oid);

                        int userTotalAmount = 0;
                        int userUpdated = 0;
                        int userNotUpdated = 0;
                        Stopwatch logTimer = new Stopwatch();
                        logTimer.Start();

                        if (userOids.Count > 0) {
                            userTotalAmount = userOids.Count;
                            IUser user = null;
                            foreach (OID userOid in userOids) {
                                user = DataBase.UserFactory.FindByOID(userOid);
                                if (user == null) {
                                    continue;
                                }

                                try {
                                    // The user's stored Pin is passed back in, so the stored value
                                    // is pushed rather than a new one.
                                    authentication.UpdatePin(user, user.Pin, false, true);
                                    userUpdated++;
                                } catch (Exception ex) {
                                    Logger.Management().Error(ex);
                                    userNotUpdated++;
                                }

                                // Same 10-second progress logging as the card sync, using the PIN
                                // event key.
                                if (logTimer.ElapsedMilliseconds >= 10000) {
                                    EventLogger.Info("event.pin.update_ad.manually", domain.Name + " (" + domain.Type + ")", userTotalAmount.ToString(), userUpdated.ToString(), userNotUpdated.ToString());
                                    logTimer.Restart();
                                }
                            }

                            EventLogger.Info("event.pin.update_ad.manually",
                                             domain.Name + " (" + domain.Type + ") ",
                                             userTotalAmount.ToString(),
                                             userUpdated.ToString(),
                                             userNotUpdated.ToString());
                        }
                    }
                } catch (Exception ex) {
                    Logger.Management().Error(ex);
                }
            }) { Name = SmallBusiness.GetNameForThread("SettingDoPinUpdateAdNow") }.Start();

            json.Add("msg", msg);
            return json;
        }

        /**
         * <summary>
         * Start to create record names
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingDoChangeRecords(WebRequestArguments webArgs) {
            // A false return is reported to the client with the thread_is_running text. On success
            // the reply is an empty JSON object. The same config value is passed for both of the
            // last two arguments.
            bool threadStarted = DataBase.RecordFactory.StartCopyNameForReportToDevice(false,
                                                                                       Config.ReportUseNameForReportQueue,
                                                                                       Config.ReportUseNameForReportQueue);
            if (!threadStarted) {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.record.thread_is_running"));
            }

            return new JObject();
        }

        /**
         * <summary>
         * Remove record names
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingUndoChangeRecords(WebRequestArguments webArgs) {
            // Undo variant. Its return value is ignored, so the reply is always an empty object.
            // The last argument depends on whether cloud mode is off.
            DataBase.RecordFactory.StartCopyNameForReportToDevice(true, true, !Config.CloudMode);
            return new JObject();
        }

        /**
         * <summary>
         * Get Devices for service mode
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingsGetHpDevicesForServiceMode(WebRequestArguments webArgs) {
            // Lists devices for the service-mode dialog. Keys are optional per device:
            // service_mode_message appears only when the mode is on, and the session user and
            // processing-job count appear only when an HP OK session with a known user exists.
            JObject returnJson = new JObject();

            List<OID> deviceOids = webArgs.GetOidList("device_ids");

            List<IDevice> deviceList;

            // An empty or absent device_ids selection means all devices.
            if (deviceOids.Count <= 0) {
                deviceList = DataBase.DeviceFactory.GetAll();
            } else {
                deviceList = DataBase.DeviceFactory.GetAllForOIDs(deviceOids);
            }

            JArray devicesJArray = new JArray();
            deviceList.ForEach(device => {
                JObject deviceItem = new JObject();
                deviceItem.Add("oid", device.Oid.ToString());
                deviceItem.Add("ip", device.IpAddress);
                deviceItem.Add("description", device.Description);
                deviceItem.Add("service_mode_enabled", device.ServiceModeEnabled);

                if (device.ServiceModeEnabled) {
                    string serviceModeMessage = device.ServiceModeMessage;
                    deviceItem.Add("service_mode_message", serviceModeMessage);
                }

                // The processing-job count is added only when the session has jobs, and counts
                // only jobs still in Printing status. For example, 3 jobs with 1 printing gives 1.
                IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (session != null) {
                    IUser user = DataBase.UserFactory.FindByOID(session.UserId);
                    if (user != null) {
                        List<IHpJob> jobs = DataBase.HpJobFactory.FindBySession(session);
                        if (jobs.Count > 0) {
                            List<IHpJob> stillProcessing = jobs.Where(hpJob => hpJob.Status == HpJobStatus.Printing).ToList();
                            deviceItem.Add("service_mode_processing_jobs",
                                           stillProcessing.Count);
                        }

                        deviceItem.Add("service_mode_session_user", user.Name);
                    }
                }

                devicesJArray.Add(deviceItem);
            });

            returnJson.Add("devices", devicesJArray);

            return returnJson;
        }

        /**
         * <summary>
         * Enable the service mode on the given devices
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingsHpEnableServiceMode(WebRequestArguments webArgs) {
            // Turns on service mode for the selected devices, or for all devices when device_ids
            // is empty, and returns one entry per device.
            List<OID> deviceOids = webArgs.GetOidList("device_ids");

            string serviceModeMessage = webArgs.GetString("service_mode_message");
            // An empty or missing message falls back to the localized default text.
            if (string.IsNullOrEmpty(serviceModeMessage)) {
                serviceModeMessage = Text.GetText("hp.setting.hpoxpd.box.service_mode.message.default");
            }

            List<IDevice> deviceList;

            if (deviceOids.Count <= 0) {
                deviceList = DataBase.DeviceFactory.GetAll();
            } else {
                deviceList = DataBase.DeviceFactory.GetAllForOIDs(deviceOids);
            }

            JObject returnJson = new JObject();

            JArray devicesWithServiceModeEnabled = new JArray();
            deviceList.ForEach(device => {
                JObject otherDevice = new JObject();

                device.ServiceModeEnabled = true;
                device.ServiceModeMessage = serviceModeMessage;

                if (device.ServiceModeEnabled) {
                    try {
                        // Connector errors are swallowed so that one unreachable device does not
                        // stop the remaining devices. The device is still reported as enabled.
                        HpConnector hpConnector = new HpConnector(device);
                        hpConnector.UiShowServiceMode(string.Empty);
                    } catch {
                        // ignored
                    }
                }

                if (device.ServiceModeEnabled) {
                    otherDevice.Add("oid", device.Oid.ToString());
                    otherDevice.Add("ip", device.IpAddress);
                    otherDevice.Add("description", device.Description);
                    otherDevice.Add("service_mode_enabled", device.ServiceModeEnabled);
                    otherDevice.Add("service_mode_message", device.ServiceModeMessage);
                }

                IEbxSession session;
                // The logged-in user's name is added so the page can show who is still working on
                // a device now in service mode.
                if ((session = DataBase.EbxSessionFactory.FindHpOkSession(device)) != null) {
                    IUser user;
                    if ((user = DataBase.UserFactory.FindByOID(session.UserId)) != null) {
                        otherDevice.Add("service_mode_session_user", user.Name);
                    }
                }

                // Every device from the selection is added to the array, including ones whose UI
                // call failed.
                devicesWithServiceModeEnabled.Add(otherDevice);
            });

            returnJson.Add("devices", devicesWithServiceModeEnabled);

            return returnJson;
        }

        /**
         * <summary>
         * Disable the service mode on the given devices
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingsHpDisableServiceMode(WebRequestArguments webArgs) {
            // Turns off service mode for the selected devices, or all devices when device_ids is
            // empty, and clears the stored message.
            List<OID> deviceOids = webArgs.GetOidList("device_ids");

            List<IDevice> deviceList;

            if (deviceOids.Count <= 0) {
                deviceList = DataBase.DeviceFactory.GetAll();
            } else {
                deviceList = DataBase.DeviceFactory.GetAllForOIDs(deviceOids);
            }

            JObject returnJson = new JObject();

            JArray devicesWithServiceModeDisabled = new JArray();
            deviceList.ForEach(device => {
                JObject otherDevice = new JObject();
                device.ServiceModeEnabled = false;
                device.ServiceModeMessage = string.Empty;

                if (!device.ServiceModeEnabled) {
                    // The device UI session is only ended when no user is logged in, so an active
                    // user's screen is left alone. Connector errors are swallowed so one
                    // unreachable device does not stop the loop for the remaining devices.
                    try {
                        if (DataBase.EbxSessionFactory.FindHpOkSession(device) == null) {
                            HpConnector hpConnector = new HpConnector(device);
                            hpConnector.UiEndSession();
                        }
                    } catch {
                        // ignored
                    }
                }

                // The flag was just set to false, so every selected device is reported with an
                // empty message.
                if (!device.ServiceModeEnabled) {
                    otherDevice.Add("oid", device.Oid.ToString());
                    otherDevice.Add("ip", device.IpAddress);
                    otherDevice.Add("description", device.Description);
                    otherDevice.Add("service_mode_enabled", device.ServiceModeEnabled);
                    otherDevice.Add("service_mode_message", device.ServiceModeMessage);

                    devicesWithServiceModeDisabled.Add(otherDevice);
                }
            });

            returnJson.Add("devices", devicesWithServiceModeDisabled);

            return returnJson;
        }

        /// <summary>
        /// Logs out the user on one device. It needs a device_id, and force_stop_all_jobs defaults
        /// to false and is passed on to the logout. If the device exists but has no HP OK session,
        /// the reply is an empty object with neither success nor error. A missing or unknown device
        /// gives an error.
        /// </summary>
        public JObject SettingsHpRemoteLogoutUser(WebRequestArguments webArgs) {
            OID deviceOid = webArgs.GetOID("device_id");
            bool force = webArgs.GetBool("force_stop_all_jobs", false);

            IDevice device = null;

            JObject returnJson = new JObject();
            // A null OID skips the lookup, so device stays null and the error branch answers.
            if (!DataBase.Oid.IsNull(deviceOid)) {
                device = DataBase.DeviceFactory.FindByOID(deviceOid);
            }

            if (device != null) {
                IEbxSession hpOkSession = DataBase.EbxSessionFactory.FindHpOkSession(device);

                if (hpOkSession != null) {
                    HpLoginLogout.Logout(device,
                                         HpLogoutCaller.Management,
                                         "SettingsHpRemoteLogoutUser",
                                         force);

                    returnJson.Add("success", true);
                }
            } else {
                returnJson = WebTools.CreateErrorJson("Error while trying to logout user.");
            }

            return returnJson;
        }


        /**
         * <summary>
         * Add a duration for the temporary instant print
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingDoAddTemporaryInstantPrintDuration(WebRequestArguments webArgs) {
            // Adds one duration. The value must parse as a whole number, so "15" is accepted while
            // "1.5" or "abc" get the error reply. A value already present is rejected. On success
            // the reply carries the full, updated duration list as strings.
            JObject returnJson = new JObject();

            string durationString = webArgs.GetString("duration");
            long durationNumber;
            if (durationString != null && long.TryParse(durationString, out durationNumber)) {
                // The duplicate check compares the parsed number, so "015" counts as a duplicate
                // of an existing 15.
                if (DataBase.InstantPrintConfigFactory.GetDurations().Contains(durationNumber))
                    return WebTools.CreateErrorJson("Dauer bereits vorhanden.");

                DataBase.InstantPrintConfigFactory.AddDuration(durationNumber);

                JArray durationArray = new JArray();
                DataBase.InstantPrintConfigFactory.GetDurations()
                    .ForEach(d => {
                                 durationArray.Add(d.ToString());
                             });

                returnJson.Add("durations", durationArray);
            } else {
                return WebTools.CreateErrorJson("Ungültige Eingabe. Bitte nur ganze Minuten eingeben.");
            }


            return returnJson;
        }

        /**
         * <summary>
         * Remove durations of the temporary instant print
         * </summary>
         * <param name="webArgs">a <see cref="WebRequestArguments"/></param>
         * <returns></returns>
         */
        public JObject SettingDoRemoveTemporaryInstantPrintDuration(WebRequestArguments webArgs) {
            // Removes the listed durations and always replies with the remaining list, even when
            // no list was sent.
            JObject returnJson = new JObject();

            List<string> durationsToRemove = webArgs.GetStringList("durations");
            if (durationsToRemove != null) {
                durationsToRemove.Select(durationString => {
                                             // A string that fails to parse leaves durationNumber
                                             // at 0, so for example "abc" results in
                                             // RemoveDuration(0) being called.
                                             long.TryParse(durationString, out var durationNumber);
                                             return durationNumber;
                                         })
                    .ToList()
                    .ForEach(durationToRemove => { DataBase.InstantPrintConfigFactory.RemoveDuration(durationToRemove); });
            }

            // The list is re-read after the removals, so the reply shows what the factory now
            // holds rather than what was requested.
            JArray durationArray = new JArray();
            DataBase.InstantPrintConfigFactory.GetDurations()
                .ForEach(d => {
                             durationArray.Add(d.ToString());
                         });

            returnJson.Add("durations", durationArray);

            return returnJson;
        }
    }
}
