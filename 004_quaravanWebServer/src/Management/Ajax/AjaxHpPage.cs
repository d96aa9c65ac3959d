/*
 * Handles the management interface's AJAX requests for HP-type devices. Each public method reads
 * named values from a WebRequestArguments, looks up a device by its OID string through
 * DataBase.DeviceFactory, then either reads or changes that device's stored settings or calls an
 * HpConnector against it, and answers with a Newtonsoft JObject. Nearly every method wraps its
 * work in try/catch, logs failures under its own name through Logger.Management, and returns
 * WebTools.CreateErrorJson with the exception message rather than throwing. The only instance
 * state is the execUser string built in the constructor, which the change log lines carry.
 * HpGetDevice builds the full detail view with the help of CreateWarningsFrom, CreateDeviceWarning
 * and GetDrawerName. The add, copy and batch methods share CreateDevice,
 * WriteLogForDeviceCreatedEvent and the multithreaded helpers RenewSubscriptions and
 * ConfigureAutomatically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Threading;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Solvimex;
using static quaravan.Core.Util.SearchIppDevices;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.Terminal.Communication;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// One instance is built per ManagementSession, and its methods are called per request. Most
    /// public methods follow the same pattern: parse the "oid" argument, resolve the device with
    /// FindByOID, act, log with execUser, and return either a small JObject that echoes the value
    /// now stored or an error JObject. The class holds no device state of its own. Every read goes
    /// back to DataBase factories or device properties, so two calls see each other's changes only
    /// through those stores.
    /// </summary>
    internal sealed class AjaxHpPage
    {
        private string execUser = string.Empty;

        /// <summary>
        /// The constructor copies the two session values into execUser at once. Later changes to
        /// the session object therefore do not show up in this handler's log lines.
        /// </summary>
        public AjaxHpPage(ManagementSession session)
        {
            this.execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        /// <summary>
        /// This dispatcher runs diagnostic and test actions for one device, chosen by the query
        /// string. The device must resolve from the "oid" argument first; otherwise the reply is
        /// just {"error":"unknown device"} and no case runs. Each case adds one property to the
        /// reply that describes what was done or what the connector returned. An unknown query
        /// comes back as {query: "Not implemented"} instead of an error object. Unlike the other
        /// public methods, exceptions from the non-automation cases are not caught here and reach
        /// the caller.
        /// </summary>
        public JObject HpTest(string query, WebRequestArguments args)
        {
            JObject json = new JObject();

            string oid = args.GetStringValue("oid");

            IDevice device = null;

            // The || short-circuits, so FindByOID runs only when oid is non-empty, and the
            // assignment inside the condition leaves device set for the else branch. An oid string
            // that parses but matches no stored device also lands in the error branch.
            if (string.IsNullOrEmpty(oid)
                || (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) == null)
            {
                json.Add("error", "unknown device");
            }
            else
            {
                // This connector serves most cases below. A few cases (HpTest4, 5 and 6) build
                // their own HpConnector from the same device instead, which acts on the same
                // device.
                HpConnector hp = new HpConnector(device);

                switch (query)
                {
                    case "HpTest1":
                        IUser user;

                        // The login user for HpTest1 is picked by the first development-mode flag
                        // that is set, checked in the order IP, AC, DH, with a fixed account name
                        // as the fallback. FindByName is called with true in every branch, and the
                        // result is used as it is; the code below reads user.Name.
                        if (Config.DevelopmentModeIP)
                        {
                            user = DataBase.UserFactory.FindByName("dev.one", true);
                        }
                        else if (Config.DevelopmentModeAC)
                        {
                            user = DataBase.UserFactory.FindByName("dev.two", true);
                        }
                        else if (Config.DevelopmentModeDH)
                        {
                            user = DataBase.UserFactory.FindByName("dev.three", true);
                        }
                        else
                        {
                            user = DataBase.UserFactory.FindByName("h.test", true);
                        }

                        // Any existing OK session for this device is deleted before a new one is
                        // created. This way CreateHpSingletonSession starts from a state with at
                        // most the one session it makes.
                        IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);

                        if (session != null)
                        {
                            DataBase.EbxSessionFactory.Delete(session.Oid);
                        }

                        // A fresh session is created for the chosen user, and its internal budget
                        // is fixed at 1000 so the test login has funds. The reply then reports
                        // session.BudgetTotal. That value may differ from BudgetInternal, since it
                        // is a separate property.
                        session = DataBase.EbxSessionFactory.CreateHpSingletonSession(device, user);

                        session.BudgetInternal = 1000;

                        // RemoteLogin is called only after the session exists. The reply text is
                        // built from the user's name and the session's total budget, for example
                        // "RemoteLogin <name> Budget: 1000" when the total equals the internal
                        // budget.
                        hp.RemoteLogin();

                        json.Add("hpConnector", "RemoteLogin " + user.Name + " Budget: " + session.BudgetTotal);
                        break;
                    case "HpTest2":
                        hp.RemoteLogout();
                        json.Add("hpConnector", "RemoteLogout");
                        break;
                    case "HpTest3":
                        // CancelAll goes through the static HpJobStopper with the device, not
                        // through the connector instance, and the reply just names the call.
                        HpJobStopper.CancelAll(device);
                        json.Add("HpJobStopper", "CancelAll");
                        break;
                    case "HpTest4":
                        // HpTest4 and HpTest5 add nothing to the reply, so a successful call
                        // returns an empty JObject.
                        new HpConnector(device).QuotaRegisterAgent();
                        break;
                    case "HpTest5":
                        new HpConnector(device).QuotaUnregisterAgent();
                        break;
                    case "HpTest6":
                        new HpConnector(device).UiEndSession();
                        json.Add("HpTest6", "Ok");
                        break;
                    case "HpTest7":
                        // The enumerated accessories are placed in the reply as returned, so the
                        // shape of "hpConnector" depends on what AccessoriesEnumerate yields.
                        json.Add("hpConnector", hp.AccessoriesEnumerate());
                        break;
                    case "HpTest8":
                        hp.AccessoryRegisterOwn();
                        json.Add("hpConnector", "RegisterOwn done");
                        break;
                    case "HpTest9":
                        hp.AccessoriesUnregisterAll();
                        json.Add("hpConnector", "UnregisterAll done");
                        break;
                    case "HpTest10":
                        json.Add("DeviceHealthCollector", "UpdateDeviceHealths");
                        break;
                    case "HpTest20":
                        json.Add("hpConnector", hp.AccessoryGetOwn());
                        break;
                    case "HpTest21":
                        // HpTest21 puts the same session text in the reply that HpDoShowSession
                        // returns, both taken from HpTools.GetSessionAsString.
                        json.Add("hpConnector", HpTools.GetSessionAsString(device));
                        break;
                    case "HpTest11":
                        // The panel-automation cases HpTest11 to 15 each catch their own
                        // exceptions. A failing run still returns a normal reply whose
                        // "test_automation" value is the exception message, so the caller must
                        // tell success from failure by the content.
                        try
                        {
                            // A missing "repeat" or "pin" reads as 0 through GetInteger's default.
                            // What a repeat count of 0 means is left to HpPanelTest.
                            int repeat = args.GetInteger("repeat", 0);
                            int pin = args.GetInteger("pin", 0);
                            // checkStartStop is passed as true for every automation case here.
                            json.Add("test_automation", new HpPanelTest(device).TestLoginPin(repeat, pin, checkStartStop: true));
                        }
                        catch (Exception ex)
                        {
                            json.Add("test_automation", ex.Message);
                        }
                        break;
                    case "HpTest12":
                        try
                        {
                            int repeat = args.GetInteger("repeat", 0);
                            json.Add("test_automation", new HpPanelTest(device).TestLoginUsernamePassword(repeat, checkStartStop: true));
                        }
                        catch (Exception ex)
                        {
                            json.Add("test_automation", ex.Message);
                        }
                        break;
                    case "HpTest13":
                        try
                        {
                            int repeat = args.GetInteger("repeat", 0);
                            json.Add("test_automation", new HpPanelTest(device).TestCopy(repeat, checkStartStop: true));
                        }
                        catch (Exception ex)
                        {
                            json.Add("test_automation", ex.Message);
                        }
                        break;
                    case "HpTest14":
                        try
                        {
                            int repeat = args.GetInteger("repeat", 0);
                            json.Add("test_automation", new HpPanelTest(device).TestScanToMail(repeat, checkStartStop: true));
                        }
                        catch (Exception ex)
                        {
                            json.Add("test_automation", ex.Message);
                        }
                        break;
                    case "HpTest15":
                        try
                        {
                            int repeat = args.GetInteger("repeat", 0);
                            json.Add("test_automation", new HpPanelTest(device).TestScanToSmb(repeat, checkStartStop: true));
                        }
                        catch (Exception ex)
                        {
                            json.Add("test_automation", ex.Message);
                        }
                        break;
                    case "HpRemotePanelClick":
                        {
                            // The coordinates arrive as strings that may carry a fractional part,
                            // such as "123.7", from the browser's click position.
                            string x = args.GetStringValue("x");
                            string y = args.GetStringValue("y");

                            ushort nX = (ushort)Convert.ToDouble(x.Substring(0, x.Contains('.') ? x.IndexOf(".", StringComparison.Ordinal) : x.Length));
                            ushort nY = (ushort)Convert.ToDouble(y.Substring(0, y.Contains('.') ? y.IndexOf(".", StringComparison.Ordinal) : y.Length));

                            // The panel is pressed at the parsed point, and the same integers are
                            // echoed back under "click" so the caller can see what was sent.
                            hp._testPressScreen(nX, nY);
                            json.Add("click", new JObject { { "x", nX }, { "y", nY } });
                            break;
                        }
                    case "HpRemotePanelScrollY":
                        {
                            EHpPanelTestScrollDirection direction;

                            // The TryParse result is ignored. An unknown or missing direction
                            // leaves direction at the enum's default value, which is then used for
                            // the scroll and reported back.
                            Enum.TryParse(args.GetStringValue("scroll_y_direction"), out direction);
                            // The scroll targets the element named "remote-scroll-container" with
                            // 50 as the step argument. The returned offset is passed to the caller
                            // as "current_offset".
                            int offsetY = hp._testScroll(direction, "remote-scroll-container", 50);

                            json.Add("scroll_y", new JObject { { "direction", direction.ToString() }, { "current_offset", offsetY } });
                            break;
                        }
                    default:
                        json.Add(query, "Not implemented");
                        break;
                }
            }

            return json;
        }

        /// <summary>
        /// The device list for the management grid is delegated to
        /// DeviceFactory.GetDevicesForManagement. Paging, sorting and filtering come from the
        /// request through PaginatedListParameters. Any exception is logged and turned into an
        /// error object.
        /// </summary>
        public JObject HpGetAll(WebRequestArguments args)
        {
            Lang lang = Config.Language;

            try
            {
                return DataBase.DeviceFactory.GetDevicesForManagement(new PaginatedListParameters(args));
            }
            catch (Exception ex)
            {
                Logger.Management("HpGetAll").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This builds the lookup data the device pages need once, not per device: the currency
        /// format, whether the installation runs a trial license, every card profile as {oid,
        /// name}, and the search field options.
        /// </summary>
        public JObject HpGetUniversalSets()
        {
            try
            {
                JObject json = new JObject{{ "currency", Config.CurrencyFormatUsage },
                                           { "isTrialVersion", Installation.LicenseMode == Installation.Mode.Trial }};

                json.Add("card_profiles",
                         new JArray(from card in DataBase.CardProfileFactory.GetAll()
                                    select new JObject {{ "oid", card.Oid.ToString() },
                                                        { "name", card.Name }}));

                // Each tuple is (field value sent back by the client, text key for the short
                // label, text key for the long label). Both labels are resolved through
                // Text.GetText, so they arrive already translated.
                json.Add("searchFields",
                         new JArray(from x in new List<Tuple<string, string, string>>
                                              {
                                                  new Tuple<string, string, string>("ipAddress", "hp.list.search.field.ip_address.short",
                                                      "hp.list.search.field.ip_address.long"),
                                                  new Tuple<string, string, string>("description", "hp.list.search.field.description.short",
                                                      "hp.list.search.field.description.long"),
                                                  new Tuple<string, string, string>("serialnumber", "hp.list.search.field.serial.short",
                                                      "hp.list.search.field.serial.long")
                                              } 
                                    select new JObject { { "value", x.Item1 }, 
                                                         { "name", Text.GetText(x.Item2)},  
                                                         { "name_long", Text.GetText(x.Item3)} }));

                return json;
            }
            catch (Exception ex)
            {
                Logger.Management("HpGetUniversalSets").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This lists the queues that can be assigned to devices, as {oid, name, monitor}.
        /// </summary>
        public JObject HpGetQueueList()
        {
            try
            {
                List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
                List<IQueue> allQueues = DataBase.QueueFactory.GetAll();
                JArray queuesJson = new JArray();

                foreach (IQueue queue in allQueues)
                {
                    // Only Virtual and IppVirtual queues are considered. Every other queue type is
                    // skipped before any JSON is built.
                    if (queue.Type != QueueType.IppVirtual &&
                        queue.Type != QueueType.Virtual)
                    {
                        continue;
                    }

                    bool printerFound = false;

                    JObject item = new JObject();

                    item.Add("oid", queue.Oid.ToString());
                    item.Add("name", queue.Name);

                    // The monitor is found by linear search over the list loaded once above,
                    // matching monitor.Oid to queue.MonitorID. The first match supplies the host
                    // name.
                    foreach (IMonitor monitor in monitors)
                    {
                        if (monitor.Oid.Equals(queue.MonitorID))
                        {
                            item.Add("monitor", monitor.HostName);
                            printerFound = true;
                            break;
                        }
                    }

                    // A queue is listed only when its monitor was found. A virtual queue whose
                    // MonitorID matches no monitor is left out entirely, rather than sent without
                    // a monitor.
                    if (printerFound)
                    {
                        queuesJson.Add(item);
                    }
                }

                return new JObject { { "queues", queuesJson } };
            }
            catch (Exception ex)
            {
                Logger.Management("HpGetQueueList").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This builds the complete detail object for one device: identity, timestamps, current
        /// user, lock state, license, print and queue settings, price tables, overrun and quota
        /// values, login and card settings, service mode, health data, and a combined warnings
        /// array. If the oid is missing or unknown, it logs and returns an empty JObject rather
        /// than an error object. Many values are read through device.HpOrNull, so the device is
        /// expected to carry HP data.
        /// </summary>
        public JObject HpGetDevice(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            var currency = Config.CurrencyFormatUsage;

            try
            {
                string bsonId = args.GetStringValue("oid");

                IDevice device = null;

                // The same oid guard as elsewhere: parse and look up only when the argument is
                // non-empty, and keep the found device in the variable.
                if (!string.IsNullOrEmpty(bsonId)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(bsonId))) != null)
                {
                    JObject json = new JObject();
                    JArray warnings = new JArray();


                    json.Add("oid", device.Oid.ToString());
                    json.Add("ip", device.IpAddress);
                    json.Add("type", device.Type.ToString());

                    // The model is requested from the device on a separate thread that nobody
                    // waits for, so a slow or unreachable device does not hold up the reply.
                    // Failures are swallowed inside the thread.
                    new Thread(() =>
                    {
                        // Load device model, but do not take too long
                        try
                        {
                            device.Model = new HpConnector(device).DeviceInfoGetModel();
                        }
                        catch (Exception)
                        {
                            // ignored, just return an empty model
                        }
                    })
                    {
                        Name = SmallBusiness.GetNameForThread("HpGetDevice")
                    }.Start();

                    // This reads whatever model is stored on the device at this moment. A value
                    // fetched by the thread above appears here only if it was already assigned,
                    // and otherwise shows up on a later request.
                    json.Add("model", device.Model);
                    json.Add("description", device.Description);
                    json.Add("nameForReport", device.NameForReport);
                    json.Add("reportUseNameForReportDevice", Config.ReportUseNameForReportDevice);
                    json.Add("location", device.Location);
                    json.Add("serial", device.SerialNumber);
                    // DateTime.MinValue marks "never". In that case the localized never-text is
                    // sent instead of a formatted date; the same rule applies to last_accounted.
                    json.Add("last_login", device.LastLogin == DateTime.MinValue ? Text.GetText("hp.panel.never") : device.LastLogin.ToDateTimeString());
                    json.Add("last_accounted", device.LastAccounted == DateTime.MinValue ? Text.GetText("hp.panel.never") : device.LastAccounted.ToDateTimeString());
                    json.Add("last_page", device.HpOrNull.LastPage.ToString());
                    {
                        // The current user name starts empty and stays empty when there is no OK
                        // session. "NULL" is sent when a session exists but its user id no longer
                        // resolves to a user.
                        string current_user = string.Empty;

                        // current session
                        try
                        {
                            IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);

                            if (session != null)
                            {
                                IUser user = DataBase.UserFactory.FindByOID(session.UserId);

                                if (user != null)
                                {
                                    current_user = user.Name;
                                }
                                else
                                {
                                    current_user = "NULL";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while looking up the session or user is logged with the
                            // device address and does not abort the reply. current_user is still
                            // added with whatever value it had reached.
                            Logger.General("HpGetDevice").Error(device.IpAddress, ex);
                        }

                        json.Add("current_user", current_user);
                    }

                    // Initialize
                    {
                        // Device uninitialized (from device)
                        if (device.HpOrNull.IsConfigured == false)
                        {
                            // These two warnings are flagged as errors (second argument true).
                            // They are added before any health warnings, so they lead the warnings
                            // array.
                            warnings.Add(CreateDeviceWarning("hp.health.uninitialized", true));
                        }

                        // Service mode ON (from device)
                        if (device.ServiceModeEnabled == true)
                        {
                            warnings.Add(CreateDeviceWarning("hp.health.service_mode_enabled", true));
                        }
                    }

                    // Locked (from device)
                    {
                        // A device counts as locked while both conditions hold: the lock window
                        // has not yet run out, and the failed-attempt count has reached the
                        // configured maximum. For example, with a last attempt at 10:00 and
                        // WrongAuthMaxTime 15, the window ends at 10:15. At 10:05 with
                        // FailedAttemptsCount 3 and WrongAuthMaxTries 3 it is locked; at 10:20 it
                        // is not, whatever the count.
                        bool lockedUntil = device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime) - DateTime.Now > TimeSpan.Zero
                                           && device.FailedAttemptsCount >= Config.WrongAuthMaxTries;

                        // When locked, "locked_until" carries the end of the lock window as text.
                        // Otherwise it is an empty string, not null.
                        json.Add("locked_until", lockedUntil ? device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime).ToDateTimeString() : string.Empty);
                    }

                    // License  (from device)
                    Installation.Mode licMode = Installation.LicenseMode;
                    {
                        json.Add("license", device.License);
                        json.Add("lic_mode", licMode.ToString());

                        // The license warning depends on HpTools.IsLicensedOrTrial, not only on
                        // device.License, and is marked as an error.
                        if (!HpTools.IsLicensedOrTrial(device))
                        {
                            warnings.Add(CreateDeviceWarning("hp.panel.license.warning", true));
                        }
                    }



                    // general settings
                    {
                        json.Add("print_over_https", device.HpOrNull.PrintOverHttps);

                        // queues
                        {
                            // This repeats the rule of CreateQueueList: only virtual queues
                            // assigned to the device are listed. A hint is added only when the
                            // queue's monitor is found, so a queue with no matching monitor is
                            // sent without "hint".
                            JArray queues = new JArray();
                            List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();

                            foreach (IQueue queue in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds))
                            {
                                if (queue.Type == QueueType.IppVirtual ||
                                    queue.Type == QueueType.Virtual)
                                {
                                    JObject item = new JObject();
                                    item.Add("oid", queue.Oid.ToString());
                                    item.Add("name", queue.Name);

                                    foreach (IMonitor monitor in monitors)
                                    {
                                        if (monitor.Oid.Equals(queue.MonitorID))
                                        {
                                            // The localized hint template is filled with the queue
                                            // name, monitor host name and monitor IP address, as
                                            // arguments 0, 1 and 2.
                                            item.Add("hint", string.Format(Text.GetText("hp.panel.queues.hint", lang), queue.Name, monitor.HostName, monitor.IpAddress));
                                            break;
                                        }
                                    }

                                    queues.Add(item);
                                }
                            }

                            json.Add("queues", queues);

                            // The "monitors" property is left out entirely when no monitor exists,
                            // so the client has to handle its absence as well as an empty array.
                            if (monitors.Count > 0)
                            {
                                json.Add("monitors", new JArray(from monitor in monitors
                                                                select new JObject {{ "oid", monitor.Oid.ToString() },
                                                                                    { "name", monitor.HostName },
                                                                                    { "ip", monitor.IpAddress },
                                                                                    { "ipp_port", monitor.IppPort },
                                                                                    { "external_hostname", monitor.ExternalHostName } }));
                            }
                        }

                        json.Add("scan_default_basic_options", device.HpOrNull.ScanDefaultBasicOptions);
                        json.Add("copy_default_options", device.HpOrNull.CopyDefaultBasicOptions);

                        // price tables
                        {
                            json.Add("price_tables",
                                     new JArray(from price_table in DataBase.PriceTableFactory.GetAllPriceTables()
                                                select new JObject {{ "oid", price_table.Oid.ToString() },
                                                                    { "name", price_table.Name }}));
                            // A device with no price table of its own reports the default price
                            // table's OID. The client therefore always receives a concrete
                            // selection.
                            json.Add("price_table_id", device.HpOrNull.PriceTableID.IsNull
                                                    ? DataBase.PriceTableFactory.GetDefault().Oid.ToString()
                                                    : device.HpOrNull.PriceTableID.ToString());
                        }

                        // overrun
                        {
                            json.Add("overrun_pages", device.HpOrNull.OverrunPages);
                            // The stored overrun balance is cast to long and formatted with the
                            // configured currency format for display. HpDoChangeSetting returns
                            // the same formatting after saving.
                            json.Add("overrun_balance", new CurrencyBuilder().Create((long)device.HpOrNull.OverrunBalance, currency, false));
                        }

                        // quotas
                        {
                            json.Add("use_quotas", device.UseQuota);

                            JArray quotas = new JArray();

                            // Each quota entry is sent with its key as the name, a localized label
                            // built from the prefix "hp.panel.quotas." plus the key, and its
                            // value. "enabled" is true exactly when the value is not null.
                            foreach (var quota in device.Quota.GetAllQuotas())
                            {
                                JObject item = new JObject();

                                item.Add("name", quota.Key);
                                item.Add("enabled", quota.Value != null);
                                item.Add("text", Text.GetText("hp.panel.quotas." + quota.Key, lang));
                                item.Add("value", quota.Value);

                                quotas.Add(item);
                            }

                            json.Add("quotas", quotas);
                        }

                        // settings
                        {
                            json.Add("refresh_interval", device.RefreshInterval);
                            json.Add("snmp_port", device.SnmpPort);
                            json.Add("snmp_timeout", device.SnmpTimeout);
                            json.Add("snmp_community", device.SnmpCommunity);

                            json.Add("show_print_and_keep_button", device.ShowPrintAndKeepButton);
                            json.Add("quick_print", device.QuickPrint);
                            json.Add("quick_print_notify", device.QuickPrintNotify);
                            json.Add("keep_default", device.KeepJobsAfterPrintingDefault);
                            json.Add("keep_editable", device.KeepJobsAfterPrintingUserEditable);
                            json.Add("force_duplex", device.ForceDuplex);
                            json.Add("force_mono", device.ForceMono);
                            json.Add("force_erasable_blue", device.ForceErasableBlue);
                            json.Add("is_eco", device.IsEco);
                            json.Add("default_mono", device.DefaultMono);

                            // Login types
                            {
                                // Login types and login methods come from their helper classes,
                                // both as the full list and as the default one. The per-method
                                // booleans above are sent alongside them.
                                json.Add("login_types", LoginTypeHelper.GetLoginTypesAsJArray(device));
                                json.Add("login_type", LoginTypeHelper.GetDefaultLoginType(device).ToString());
                            }

                            json.Add("show_welcome_screen", device.HpOrNull.ShowWelcomeScreen);

                            json.Add("login_name_prediction_enabled", device.HpOrNull.LoginNamePredictionEnabled);
                            json.Add("login_method_username_password", device.HpOrNull.LoginMethodUsernamePassword);
                            json.Add("login_method_pin", device.HpOrNull.LoginMethodPin);
                            json.Add("login_method_card", device.HpOrNull.LoginMethodCard);
                            json.Add("login_card_pin_confirmation", device.HpOrNull.LoginCardPinConfirmation);

                            // Login methods
                            {
                                json.Add("login_methods", LoginMethodHelper.GetLoginMethodsAsJArray(device));
                                json.Add("login_method_prio", LoginMethodHelper.GetDefaultLoginMethod(device).ToString());
                            }

                            // SmartOnes
                            {
                                // "smart_one" is added only when the device has a SmartOne bound,
                                // so the client must treat a missing property as "none".
                                if (device.HpOrNull.SmartOneOID.IsNull == false)
                                {
                                    json.Add("smart_one", device.HpOrNull.SmartOneOID.ToString());
                                }

                                // The offered SmartOnes are those bound to no device plus the one
                                // bound to this device. SmartOnes already bound to other devices
                                // are not listed.
                                json.Add("smartones", new JArray(from smartOne in DataBase.SmartOneFactory.GetAllSmartOnes()
                                        .Where(smartOne => DataBase.Oid.IsNull(smartOne.TargetDevice) || smartOne.TargetDevice.Equals(device.Oid))
                                     select new JObject { { "oid", smartOne.Oid.ToString() }, { "ip", smartOne.IpAddress } }));
                            }
                        }

                        // Card profile
                        {
                            // A null card profile is sent as an empty string rather than a JSON
                            // null, matching what HpDoChangeCardProfile returns when it clears the
                            // profile.
                            if (device.CardProfileID.IsNull)
                            {
                                json.Add("card_profile", string.Empty);
                            }
                            else
                            {
                                json.Add("card_profile", device.CardProfileID.ToString());
                            }
                        }

                        // Card assign
                        {
                            json.Add("card_assign", device.CardAssign);
                            json.Add("card_assign_show_card_id", device.CardAssignShowCardId);
                            json.Add("card_assign_after_login", device.CardAssignAfterLogin);
                        }

                        // Card self assignment confirm
                        {
                            json.Add("card_self_assignment_confirm_methods", CardAssignmentConfirmMethodHelper.GetCardAssignmentConfirmMethodsAsJArray(device));
                            json.Add("card_self_assignment_confirm_method_prio", device.HpOrNull.CardSelfAssignmentConfirmMethodPrio.ToString());
                        }

                        // Service mode
                        {
                            json.Add("service_mode_enabled", device.ServiceModeEnabled);
                            json.Add("service_mode_message", device.ServiceModeMessage);
                        }
                    }

                    // health
                    JObject health = new JObject();
                    {
                        // Health warnings are appended after the configuration warnings already in
                        // the array, so the array order is: uninitialized, service mode, license,
                        // then offline and the state, toner and drawer warnings.
                        CreateWarningsFrom(device, ref warnings);

                        // LastOnline at MinValue means the device has never been seen online. The
                        // health block then carries a never-text instead of a date, and
                        // CreateWarningsFrom stops after the offline check.
                        bool neverOnline = device.LastOnline == DateTime.MinValue;
                        string lastTimeOnline;

                        if (neverOnline)
                        {
                            lastTimeOnline = Text.GetText("hp.panel.consumables.lastupdate.never");
                        }
                        else
                        {
                            lastTimeOnline = device.LastOnline.ToDateTimeString();
                        }

                        health.Add("neverOnline", neverOnline);
                        health.Add("lastTimeOnline", lastTimeOnline);

                        // toner
                        {
                            // The raw toner values are passed through unchanged; judging them as
                            // low, empty or missing happens only in CreateWarningsFrom.
                            JObject jtoners = new JObject {{ "yellow", device.TonerYellow },
                                                           { "magenta", device.TonerMagenta },
                                                           { "cyan", device.TonerCyan },
                                                           { "black", device.TonerBlack }};

                            health.Add("toner", jtoners);
                        }

                        // drawers
                        {
                            JArray jdrawers = new JArray();

                            foreach (IDrawer drawer in device.Drawers)
                            {
                                // Each drawer is reported by its display name from GetDrawerName
                                // and its raw level.
                                jdrawers.Add(new JObject { { "name", GetDrawerName(drawer.Number) }, { "level", drawer.Level } });
                            }

                            health.Add("drawers", jdrawers);
                        }
                    }

                    json.Add("health", health);
                    json.Add("warnings", warnings);

                    return json;
                }

                // An unknown device leads to an empty JObject rather than an error object, unlike
                // the other lookups in this class.
                Logger.Management("HpGetDevice").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, bsonId));

                return new JObject();
            }
            catch (Exception ex)
            {
                Logger.Management("HpGetDevice").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This appends health warnings to the given array and returns the same array. Every
        /// CreateDeviceWarning call adds an object of the form {error, msg}. A device that has
        /// never been online only gets the offline check, because its stored state, toner and
        /// drawer values have never been filled from the device.
        /// </summary>
        private static JArray CreateWarningsFrom(IDevice device, ref JArray warningsJson)
        {
            // The offline warning is a plain warning (error false) and is added before the
            // never-online early return, so it appears for never-seen devices as well.
            if (device.IsOnline == false)
            {
                warningsJson.Add(CreateDeviceWarning("hp.health.offline"));
            }

            if (device.LastOnline == DateTime.MinValue)
            {
                return warningsJson;
            }

            // device informal state
            {
                string i18nKeyForWarningsJson = string.Empty;
                // Only the four listed health states produce a message. Any other
                // DeviceHealthStatus leaves the key empty, and no state warning is added.
                switch (device.DeviceHealthStatus)
                {
                    case DeviceStatus.Warning:
                        i18nKeyForWarningsJson = "general.device.hp.state.warning";
                        break;
                    case DeviceStatus.Error:
                        i18nKeyForWarningsJson = "general.device.hp.state.error";
                        break;
                    case DeviceStatus.PaperJam:
                        i18nKeyForWarningsJson = "general.device.hp.state.paperjam";
                        break;
                    case DeviceStatus.Exception:
                        i18nKeyForWarningsJson = "general.device.hp.state.exception";
                        break;
                }

                if (!string.IsNullOrEmpty(i18nKeyForWarningsJson))
                {
                    warningsJson.Add(CreateDeviceWarning(i18nKeyForWarningsJson));
                }
            }

            // These two flags are reused by every CheckTonerLevel and CheckDrawerLevel call below.
            // Each call writes them through out parameters, so no value carries over from one
            // check to the next.
            bool isWarning = false;
            bool isError = false;

            // toner
            {
                bool isNotInstalled = false;
                bool isConsumableSuppliesOutOfHardware = false;

                // For each colour, a message is produced only when CheckTonerLevel reports
                // isConsumableSuppliesOutOfHardware. Inside that, "not installed" wins over
                // "empty", which wins over "low", so at most one warning per colour is added. Not
                // installed and empty are marked as errors; low is a plain warning.
                DataBase.DeviceFactory.CheckTonerLevel(device.TonerYellow, out isWarning, out isError, out isNotInstalled, out isConsumableSuppliesOutOfHardware);
                if (isConsumableSuppliesOutOfHardware)
                {
                    if (isNotInstalled)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.yellow.not.installed", true));
                    }
                    else if (isError)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.yellow.empty", true));
                    }
                    else if (isWarning)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.yellow.low"));
                    }
                }

                // Magenta, cyan and black follow exactly the same three-step precedence as yellow,
                // each with its own text keys.
                DataBase.DeviceFactory.CheckTonerLevel(device.TonerMagenta, out isWarning, out isError, out isNotInstalled, out isConsumableSuppliesOutOfHardware);
                if (isConsumableSuppliesOutOfHardware)
                {
                    if (isNotInstalled)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.magenta.not.installed", true));
                    }
                    else if (isError)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.magenta.empty", true));
                    }
                    else if (isWarning)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.magenta.low"));
                    }
                }

                DataBase.DeviceFactory.CheckTonerLevel(device.TonerCyan, out isWarning, out isError, out isNotInstalled, out isConsumableSuppliesOutOfHardware);
                if (isConsumableSuppliesOutOfHardware)
                {
                    if (isNotInstalled)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.cyan.not.installed", true));
                    }
                    else if (isError)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.cyan.empty", true));
                    }
                    else if (isWarning)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.cyan.low"));
                    }
                }

                DataBase.DeviceFactory.CheckTonerLevel(device.TonerBlack, out isWarning, out isError, out isNotInstalled, out isConsumableSuppliesOutOfHardware);
                if (isConsumableSuppliesOutOfHardware)
                {
                    if (isNotInstalled)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.black.not.installed", true));
                    }
                    else if (isError)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.black.empty", true));
                    }
                    else if (isWarning)
                    {
                        warningsJson.Add(CreateDeviceWarning("hp.health.toner.black.low"));
                    }
                }
            }

            // drawer
            {
                // The drawer names are collected into two lists so that one combined warning can
                // name several drawers, rather than one warning per drawer.
                List<string> lowLevel = new List<string>();
                List<string> emptyLevel = new List<string>();

                foreach (IDrawer drawer in device.Drawers)
                {
                    // A drawer is added to either list according to its flag. If CheckDrawerLevel
                    // reported both flags, the drawer would appear in both lists.
                    DataBase.DeviceFactory.CheckDrawerLevel(drawer.Level, out isWarning, out isError);

                    if (isError)
                    {
                        emptyLevel.Add(GetDrawerName(drawer.Number));
                    }

                    if (isWarning)
                    {
                        lowLevel.Add(GetDrawerName(drawer.Number));
                    }
                }

                // Empty drawers take precedence: when any drawer is empty, only the error warning
                // is added, and low drawers are not reported. For example, with drawer 1 empty and
                // drawer 3 empty, the message is formatted with "<name of 1>, <name of 3>".
                if (emptyLevel.Count > 0)
                {
                    warningsJson.Add(CreateDeviceWarning("hp.health.drawer.empty", string.Join(", ", emptyLevel), true));
                }
                else if (lowLevel.Count > 0)
                {
                    warningsJson.Add(CreateDeviceWarning("hp.health.drawer.low", string.Join(", ", lowLevel)));
                }
            }

            return warningsJson;
        }

        /// <summary>
        /// This overload adds a warning without a format argument, so the localized text is used as
        /// it is.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, bool isError = false)
        {
            return CreateDeviceWarning(i18nKey, null, isError);
        }

        /// <summary>
        /// This builds one warning object {error, msg}. The text is looked up by key and, when arg1
        /// is given, filled into the text's placeholder with string.Format. A null arg1 skips
        /// formatting, so a text containing braces is not passed through string.Format in that
        /// case.
        /// </summary>
        private static JObject CreateDeviceWarning(string i18nKey, string arg1, bool isError = false)
        {
            string text = Text.GetText(i18nKey);

            if (arg1 != null)
            {
                text = string.Format(text, arg1);
            }

            return new JObject { { "error", isError }, { "msg", text } };
        }

        /// <summary>
        /// This maps drawer numbers 1 to 9 to localized names through fixed text keys. Any other
        /// number, including 0, negative numbers or 10 and above, falls back to its plain digits;
        /// for example 12 gives "12".
        /// </summary>
        public static string GetDrawerName(int i)
        {
            string key;

            switch (i)
            {
                case 1:
                    key = "general.device.hp.drawer.one";
                    break;
                case 2:
                    key = "general.device.hp.drawer.two";
                    break;
                case 3:
                    key = "general.device.hp.drawer.three";
                    break;
                case 4:
                    key = "general.device.hp.drawer.four";
                    break;
                case 5:
                    key = "general.device.hp.drawer.five";
                    break;
                case 6:
                    key = "general.device.hp.drawer.six";
                    break;
                case 7:
                    key = "general.device.hp.drawer.seven";
                    break;
                case 8:
                    key = "general.device.hp.drawer.eight";
                    break;
                case 9:
                    key = "general.device.hp.drawer.nine";
                    break;
                default:
                    key = null;
                    break;
            }

            if (!String.IsNullOrEmpty(key))
            {
                return Text.GetText(key);
            }

            return i.ToString();
        }

        /// <summary>
        /// queues[]: BsonIds<br>
        /// </summary>
        public JObject HpAddDevice(WebRequestArguments args)
        {
            // This adds either one device from the "ip" argument or a batch of discovered devices
            // from "searchAddDevices". When both are present, the batch wins. The single path
            // validates the IP and the report name and answers with the new device's oid. The
            // batch path works on background threads and answers with a success message straight
            // away; per-device results go only to EventLogger.
            JObject json;

            try
            {
                string devIP = args.GetStringValue("ip");
                // The batch entries arrive as flattened form keys such as
                // "searchAddDevices[0][ip]", "searchAddDevices[0][name]" and
                // "searchAddDevices[0][ipp_url]", collected into one map by prefix.
                Map<string, string> searchAddDevices = args.GetMapStartsWith("searchAddDevices");
                List<IppDevice> ippDevices = new List<IppDevice>();

                if (searchAddDevices.Count > 0)
                {
                    // Each device contributes exactly three keys, so the entry count divided by 3
                    // gives the number of devices. For example, 6 keys give indices 0 and 1. The
                    // index lookup expects every device to carry all three keys.
                    for (int i = 0; i < searchAddDevices.Count / 3; i++)
                    {
                        string prefix = "searchAddDevices[" + i + "]";
                        IppDevice ippDevice = new IppDevice();
                        ippDevice.Ip = searchAddDevices[prefix + "[ip]"];
                        ippDevice.Name = searchAddDevices[prefix + "[name]"];
                        ippDevice.IppUrl = searchAddDevices[prefix + "[ipp_url]"];

                        ippDevices.Add(ippDevice);
                    }
                }

                // Only when neither a batch nor an IP is given does the request fail with a
                // missing-address error.
                if ((ippDevices.Count == 0) && string.IsNullOrEmpty(devIP))
                {
                    json = WebTools.CreateErrorJson("IP address missing.");
                }
                else if (ippDevices.Count > 0)
                {
                    // One thread is started per discovered device. Since C# 5, a foreach variable
                    // is a fresh variable in each pass, so each closure keeps its own ippDevice.
                    // Every failure inside a thread is reported through EventLogger and never
                    // reaches the HTTP reply.
                    foreach (IppDevice ippDevice in ippDevices)
                    {
                        new Thread(() =>
                        {
                            try
                            {
                                try
                                {
                                    // IPAddress.Parse is used only as a validity test, and its
                                    // result is discarded. A bad address ends this device's thread
                                    // after an event-log error.
                                    IPAddress.Parse(ippDevice.Ip);
                                }
                                catch
                                {
                                    EventLogger.Error("hp.box.add.batch.error.invalid.ipaddress", ippDevice.Ip);
                                    return;
                                }

                                // Matching by IP or resolved IP prevents a second record for a
                                // device that is already known. The thread ends with an event-log
                                // error instead.
                                if (DataBase.DeviceFactory.FindByIpOrResolvedIp(ippDevice.Ip) != null)
                                {
                                    EventLogger.Error("hp.box.add.batch.error.already.exists", ippDevice.Ip);
                                    return;
                                }

                                EventLogger.Info("hp.box.add.batch.add", ippDevice.Ip);

                                // CreateDevice uses the discovered ippDevice.Ip whenever an
                                // ippDevice is passed, whatever the request's 'ip' argument holds.
                                IDevice newDevice = CreateDevice(args, ippDevice);

                                if (newDevice != null)
                                {
                                    // Community, description and queues are taken from the shared
                                    // request arguments, so every device in the batch receives the
                                    // same values. The IPP URL and the model come from that
                                    // device's own discovery entry.
                                    string devCommunity = args.GetStringValue("snmpCommunity");
                                    string devDescr = args.GetStringValue("desc");
                                    List<IQueue> queues = DataBase.QueueFactory.GetAllForOIDs(args.GetOidList("queues"));

                                    newDevice.SnmpCommunity = devCommunity;
                                    newDevice.Description = devDescr;
                                    newDevice.AddQueues(queues);
                                    
                                    newDevice.IppUrl = ippDevice.IppUrl;
                                    newDevice.Model = ippDevice.Name;

                                    // License if possible
                                    if (DataBase.DeviceFactory.LicensesAvailable > 0)
                                    {
                                        newDevice.License = true;
                                    }

                                    WriteLogForDeviceCreatedEvent(newDevice, queues);

                                    EventLogger.Info("hp.box.add.batch.add.success", ippDevice.Ip);
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogger.Error("hp.box.add.batch.error.unreachable", ex.Message, ippDevice.Ip);
                            }
                        })
                        {
                            Name = SmallBusiness.GetNameForThread("HpAddDevice")
                        }.Start();
                    }

                    // The request thread pauses for one second after starting the workers, then
                    // reports. The success message counts the devices that were submitted, not
                    // those that were created.
                    Thread.Sleep(1000);
                    json = WebTools.CreateSuccessJson(string.Format(Text.GetText("hp.box.add.batch"), ippDevices.Count));
                }
                else
                {
                    try
                    {
                        // The single-device path validates the address before any lookup or
                        // creation, and answers with a localized invalid-address error.
                        IPAddress.Parse(devIP);
                    }
                    catch
                    {
                        json = WebTools.CreateErrorJson(Text.GetText("hp.box.add.device.error.invalid.ipaddress"));
                        return json;
                    }

                    IDevice dev = DataBase.DeviceFactory.FindByIpOrResolvedIp(devIP);
                    if (dev != null)
                    {
                        json = WebTools.CreateErrorJson(Text.GetText("hp.box.add.device.error.already.exists"));
                        return json;
                    }

                    string devNameForReport = args.GetStringValue("nameForReport");

                    // When report names are in use, a non-blank report name is required and must
                    // not already belong to another device or to a queue. The conflict message
                    // names the existing owner: a device by its identifier and type, a queue by
                    // its name and a direct-printer label.
                    if (Config.ReportUseNameForReportDevice)
                    {
                        if (string.IsNullOrWhiteSpace(devNameForReport))
                        {
                            json = WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                            return json;
                        }

                        // The report-name checks run before CreateDevice, so a name conflict never
                        // leaves a new device record behind.
                        IDevice existingDevice = DataBase.DeviceFactory.FindByNameForReport(devNameForReport, true);
                        if (existingDevice != null)
                        {
                            json = WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), existingDevice.UniqueIdentifier + " (" + existingDevice.Type + ")"));
                            return json;
                        }

                        IQueue existingQueue = DataBase.QueueFactory.FindByNameForReport(devNameForReport);
                        if (existingQueue != null)
                        {
                            json = WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                            return json;
                        }
                    }

                    DeviceType newType = EnumUtil.Parse<DeviceType>(args.GetStringValue("type"));
                    // Without an ippDevice, CreateDevice reads the address from the "ip" argument.
                    // Its null result happens only for an empty address.
                    IDevice newDev = CreateDevice(args);

                    if (newDev != null)
                    {
                        string devCommunity = args.GetStringValue("snmpCommunity");
                        string devDescr = args.GetStringValue("desc");
                        List<IQueue> queues = DataBase.QueueFactory.GetAllForOIDs(args.GetOidList("queues"));

                        newDev.SnmpCommunity = devCommunity;
                        newDev.Description = devDescr;
                        newDev.NameForReport = devNameForReport;
                        // The report name is set here only on the single-device path.
                        // Batch-created devices get no report name from this method.
                        newDev.AddQueues(queues);

                        // License if possible
                        if (DataBase.DeviceFactory.LicensesAvailable > 0)
                        {
                            newDev.License = true;
                        }

                        WriteLogForDeviceCreatedEvent(newDev, queues);

                        // A successful single add answers with just the new OID, which the client
                        // can use for a follow-up HpGetDevice.
                        json = new JObject { { "oid", newDev.Oid.ToString() } };
                    }
                    else
                    {
                        json = WebTools.CreateErrorJson("unknown device type");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from CreateDevice (endpoint not found, wrong password) arrive here with
                // their localized text already built in, and are wrapped once more in the generic
                // add-device error text.
                Logger.Management("HpAddDevice").Error(string.Format("{0} {1}", execUser, ex));
                json = WebTools.CreateErrorJson(string.Format(Text.GetText("hp.box.add.device.error"), ex.Message));
            }

            return json;
        }

        /// <summary>
        /// originalDeviceOid: BsonId<br>
        /// </summary>
        public JObject HpCopyDevice(WebRequestArguments args)
        {
            // This creates a new device at a new IP by copying an existing device's record. The
            // checks run in a fixed order before anything is written: non-empty IP, parsable IP,
            // non-blank report name when report names are in use, the original exists, the IP is
            // unused, the report name is unused. The copy then receives its own description and
            // report name, and a license when one is available.
            try
            {
                string devIP = args.GetStringValue("ip");
                string devDesc = args.GetStringValue("description");
                string devNameForReport = args.GetStringValue("nameForReport");

                if (string.IsNullOrEmpty(devIP))
                {
                    return WebTools.CreateErrorJson("Empty ip address");
                }

                try
                {
                    IPAddress.Parse(devIP);
                }
                catch
                {
                    return WebTools.CreateErrorJson(Text.GetText("hp.box.add.device.error.invalid.ipaddress"));
                }

                if (Config.ReportUseNameForReportDevice && string.IsNullOrWhiteSpace(devNameForReport))
                {
                    return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                }

                // A null OID after parsing skips the lookup, so a malformed or missing
                // "originalDeviceOid" ends up in the same "Could not find device" error as an
                // unknown one.
                OID oid = DataBase.Oid.Parse(args.GetStringValue("originalDeviceOid"));
                IDevice originalDevice = oid.IsNull ? null : DataBase.DeviceFactory.FindByOID(oid);

                if (originalDevice == null)
                {
                    return WebTools.CreateErrorJson("Could not find device in database");
                }

                IDevice dev = DataBase.DeviceFactory.FindByIpOrResolvedIp(devIP);
                if (dev != null)
                {
                    return WebTools.CreateErrorJson(Text.GetText("hp.box.add.device.error.already.exists"));
                }

                if (Config.ReportUseNameForReportDevice)
                {
                    IDevice existingDevice = DataBase.DeviceFactory.FindByNameForReport(devNameForReport, true);
                    if (existingDevice != null)
                    {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), existingDevice.UniqueIdentifier + " (" + existingDevice.Type + ")"));
                    }

                    IQueue existingQueue = DataBase.QueueFactory.FindByNameForReport(devNameForReport);
                    if (existingQueue != null)
                    {
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use"), existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                    }
                }

                // The copy is made with the new IP and null as the third argument. The queue
                // assignments used in the log line are read back from the copy's QueueIds, so the
                // log shows what the copy ended up with.
                IDevice newDevice = DataBase.DeviceFactory.Copy(originalDevice, devIP, null);

                newDevice.Description = devDesc;
                newDevice.NameForReport = devNameForReport;

                bool isOffline = args.GetStringValue("isOffline") == "true";

                // License if possible
                if (DataBase.DeviceFactory.LicensesAvailable > 0)
                {
                    newDevice.License = true;
                }

                WriteLogForDeviceCreatedEvent(newDevice, DataBase.QueueFactory.GetAllForOIDs(newDevice.QueueIds));

                return new JObject { { "oid", newDevice.Oid.ToString() } };
            }
            catch (Exception ex)
            {
                Logger.Management("HpCopyDevice").Error(string.Format("{0} {1}", execUser, ex));
                return WebTools.CreateErrorJson(string.Format(Text.GetText("hp.box.add.device.error"), ex.Message));
            }
        }

        /// <summary>
        /// This applies one change type to many devices at once. The device set comes from the same
        /// paginated filter the grid uses, through GetOidsForBatchQuery, so "all selected" covers
        /// every device matching the current filter. An empty set returns "nothing selected". Most
        /// change types return an empty JObject on success. The subscribe and configure types
        /// return a success, warning or error message built from how many devices succeeded.
        /// </summary>
        public JObject HpBatchChange(WebRequestArguments args)
        {
            Lang lang = Config.Language;

            try
            {
                string type = args.GetStringValue("type");
                string value = args.GetStringValue("value");

                List<OID> oids = DataBase.DeviceFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

                if (oids.Count > 0)
                {
                    // The log text shows the count for a normal selection and "all-<count>" when
                    // the client sent allSelected=true. For example, 12 devices with allSelected
                    // give "all-12".
                    string logMessageOids = args.GetStringValue("allSelected") != "true" ? oids.Count.ToString() : oids.Count > 0 ? "all-" + oids.Count : "all";

                    Logger.Management("HpBatchChange").Info(string.Format("[{0}] Batch change '{1}' for {2} selected devices", execUser, type, logMessageOids));

                    switch (type)
                    {
                        case "doSelectedSubscribe":
                            // The subscribe result is a warning, not an error, when fewer devices
                            // were renewed than were selected. The message shows renewed and
                            // selected counts, for example 8 of 10.
                            int renewed = RenewSubscriptions(oids);
                            string message = string.Format(Text.GetText("hp.box.batch.subscribe.result"), renewed, oids.Count);
                            if (renewed < oids.Count)
                            {
                                return WebTools.CreateWarningJson(message);
                            }

                            return WebTools.CreateSuccessJson(message);
                        case "doSelectedConfigureAutomatically":
                            // In contrast to subscribing, automatic configuration that falls short
                            // of the selected count returns an error object, still showing both
                            // numbers.
                            int configured = ConfigureAutomatically(oids);

                            if (configured < oids.Count)
                            {
                                return WebTools.CreateErrorJson(string.Format(Text.GetText("hp.box.batch.configure_automatically.result_nok"), configured, oids.Count));
                            }

                            return WebTools.CreateSuccessJson(string.Format(Text.GetText("hp.box.batch.configure_automatically.result_ok"), configured, oids.Count));
                        case "doSelectedSetPrices":
                            {
                                if (Installation.ProVersion)
                                {
                                    // Setting prices is limited to the Pro version. A return value
                                    // of -1 from MultipleSetPrices is treated as a rejected
                                    // negative price, logged together with the raw arguments and
                                    // reported as a localized error.
                                    if(DataBase.DeviceFactory.MultipleSetPrices(execUser, oids, args.ToMap()) == -1)
                                    {
                                        Logger.Management("HpBatchChange").Error(string.Format("[{0}] tried to set price to a negative value: '{1}'", execUser, args));

                                        return WebTools.CreateErrorJson(Text.GetText("hp.panel.prices.error.negative_price", lang));
                                    }
                                }
                                else
                                {
                                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                                }

                                break;
                            }
                        case "doSelectedSetQuotas":
                            // "false" only switches quota use off and leaves the stored quota
                            // values untouched. Any other value first writes the quota values from
                            // the request, then switches quota use on.
                            if (args.GetStringValue("useQuotas") == "false")
                            {
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, oids, false);
                            }
                            else
                            {
                                DataBase.DeviceFactory.MultipleChangeQuota(execUser, oids, args.ToMap(), false);
                                DataBase.DeviceFactory.MultipleUseQuota(execUser, oids, true);
                            }

                            break;
                        case "doSelectedChangePrint":
                            DataBase.DeviceFactory.MultipleChangePrintSettings(execUser, oids, args.ToMap());
                            break;
                        case "doSelectedChangeCard":
                            DataBase.DeviceFactory.MultipleChangeCardSettings(execUser, oids, args.ToMap());
                            break;
                        case "doSelectedChangeEwb":
                            DataBase.DeviceFactory.MultipleChangeEwbSettings(execUser, oids, args.ToMap());
                            break;
                        case "doSelectedClearQueues":
                        case "doSelectedSetQueues":
                            // Clearing and setting queues share one call. Both hand
                            // MultipleSetQueues the OID list parsed from the "value" argument.
                            DataBase.DeviceFactory.MultipleSetQueues(execUser, oids, WebRequestArguments.ParseOidList(value));
                            break;
                        case "doSelectedLicense":
                            // This sets License to true on each device found for the selected
                            // OIDs.
                            DataBase.DeviceFactory.GetAllForOIDs(oids).ForEach(device => device.License = true);
                            break;
                        case "doSelectedDelete":
                            // Devices are deleted one by one through Remover.DeleteHpDevice, which
                            // receives execUser.
                            foreach (IDevice device in DataBase.DeviceFactory.GetAllForOIDs(oids))
                            {
                                Remover.DeleteHpDevice(execUser, device);
                            }

                            break;
                        default:
                            return WebTools.CreateErrorJson("unknown change type");
                    }

                    return new JObject();
                }

                return WebTools.CreateErrorJson("nothing selected");
            }
            catch (Exception ex)
            {
                Logger.Management("HpBatchChange").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This renews event subscriptions for the given devices in parallel through
        /// MultiThreadedPredicate and returns what its Start call reports. The caller compares that
        /// number with the selection size. Only devices of type Ebx are handled; the predicate
        /// returns false for every other type.
        /// </summary>
        private int RenewSubscriptions(List<OID> oids)
        {
            List<IDevice> devices = DataBase.DeviceFactory.GetAllForOIDs(oids);

            Logger.Management("RenewSubscriptions").Info(string.Format("[{0}] subscribe {1} devices", execUser, devices.Count));

            int count = new MultiThreadedPredicate<IDevice>(devices).Start(
                device =>
                {
                    if (device.Type == DeviceType.Ebx)
                    {
                        // OutputManager.GetInstance is given the device and the caller name
                        // "RenewSubscriptions". RenewOrCreateSubscription is then called on that
                        // instance.
                        OutputManager outMgr = OutputManager.GetInstance(device, "RenewSubscriptions");

                        outMgr.RenewOrCreateSubscription();

                        // Foreign event subscriptions are removed after renewing unless
                        // KeepOtherSubscribes is set, so by default this device is left with only
                        // its own subscription.
                        if (!Config.KeepOtherSubscribes)
                        {
                            outMgr.UnsubscribeAllForeignEvents();
                        }

                        return true;
                    }

                    return false;
                });

            Logger.Management("RenewSubscriptions").Info(string.Format("[{0}] subscribed {1} devices", execUser, count));

            return count;
        }

        /// <summary>
        /// This runs HpConnector.Install on each device in parallel and returns the number that
        /// Start reports. The devices list doubles as a record of failures: each success removes
        /// its device, so the devices left afterwards are exactly those whose Install threw. They
        /// are listed in one event-log error.
        /// </summary>
        private int ConfigureAutomatically(List<OID> oids)
        {
            List<IDevice> devices = DataBase.DeviceFactory.GetAllForOIDs(oids);

            Logger.Management("ConfigureAutomatically").Info(string.Format("[{0}] configure automatically {1} devices", execUser, devices.Count));

            int count = new MultiThreadedPredicate<IDevice>(devices).Start(
                (device) =>
                {
                    try
                    {
                        new HpConnector(device).Install();

                        // The lock is needed because several worker threads remove from the same
                        // List<T>, and List<T> is not safe for concurrent modification.
                        lock (devices)
                        {
                            devices.Remove(device);
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.General("ConfigureAutomatically").Error(device.IpAddress, ex);
                        EventLogger.Error("hp.box.batch.configure_automatically.error", device.IpAddress, ex.Message);
                    }

                    // A failed device is logged twice, in the general log with the exception and
                    // in the event log with the message, and then counts as not configured.
                    return false;
                });

            if (devices.Count > 0)
            {
                EventLogger.Error("hp.box.batch.configure_automatically.result", string.Join(Environment.NewLine, devices.Select(device => string.Join(" ,", device.IpAddress))));
            }

            Logger.Management("ConfigureAutomatically").Info(string.Format("[{0}] configured automatically {1} devices", execUser, count));

            return count;
        }

        /// <summary>
        /// oid: BsonId<br>
        /// license: string {true|false}<br>
        /// </summary>
        public JObject HpDoSwitchLicense(WebRequestArguments args)
        {
            // This switches the license on or off for one device. Which license pool is checked
            // depends on the login type: devices with Embedded login use the device license pool,
            // all others use IcLicenseHelper and also require a bound SmartOne. Switching off is
            // always allowed. HpTools.CheckHpForSmartOneOrLicense runs after every decision,
            // including the refusals.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                // Only the exact string "true" means on; any other value, including a missing one,
                // means off.
                bool on = args.GetStringValue("license") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.HpOrNull.LoginType == EHpPanelLoginType.Embedded)
                    {
                        // !on short-circuits, so switching off never consults LicensesAvailable.
                        // Switching on needs at least one free license in that pool.
                        if (!on || DataBase.DeviceFactory.LicensesAvailable > 0)
                        {
                            device.License = on;
                            Logger.Management("HpDoSwitchLicense").Info(string.Format("[{0}] device {1}: License > switched (device) {2}", execUser, device.IpAddress, (on ? "on" : "off")));

                            HpTools.CheckHpForSmartOneOrLicense(device, true);

                            return new JObject { { "license", device.License } };
                        }
                        else
                        {
                            Logger.Management("HpDoSwitchLicense").Error(string.Format("[{0}] device {1} > not enough licenses", execUser, device.IpAddress));

                            HpTools.CheckHpForSmartOneOrLicense(device, true);
                            return WebTools.CreateErrorJson(Text.GetText("hp.panel.no.more.license", lang));
                        }
                    }
                    else
                    {
                        // Without a bound SmartOne, a non-embedded device is refused before any
                        // license check, regardless of whether the request switches on or off.
                        if (device.HpOrNull.SmartOneOID.IsNull == true)
                        {
                            return WebTools.CreateErrorJson(Text.GetText("hp.panel.no.smart.one.selected", lang));
                        }

                        if (!on || DataBase.IcLicenseHelper.LicensesAvailable > 0)
                        {
                            device.License = on;
                            Logger.Management("HpDoSwitchLicense").Info(string.Format("[{0}] device {1}: License > switched (smart.One) {2}", execUser, device.IpAddress, (on ? "on" : "off")));

                            HpTools.CheckHpForSmartOneOrLicense(device, true);

                            return new JObject { { "license", device.License } };
                        }
                        else
                        {
                            Logger.Management("HpDoSwitchLicense").Error(string.Format("[{0}] device {1} > not enough licenses", execUser, device.IpAddress));

                            HpTools.CheckHpForSmartOneOrLicense(device, true);
                            return WebTools.CreateErrorJson(Text.GetText("hp.panel.no.more.license", lang));
                        }
                    }
                }
                else
                {
                    Logger.Management("HpDoSwitchLicense").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                    return WebTools.CreateErrorJson("unknown device");
                }
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoSwitchLicense").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// description: new device description<br>
        /// </summary>
        public JObject HpDoChangeDescription(WebRequestArguments args)
        {
            // This stores the given description as it is; an empty value is accepted. The reply
            // echoes the stored value.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string description = args.GetStringValue("description");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.Description = description;
                    Logger.Management("HpDoChangeDescription").Info(string.Format("[{0}] device {1}: Description > '{2}'", execUser, device.IpAddress, description));

                    return new JObject { { "description", device.Description } };
                }

                Logger.Management("HpDoChangeDescription").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeDescription").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// nameForReport: new device nameForReport<br>
        /// </summary>
        public JObject HpDoChangeNameForReport(WebRequestArguments args)
        {
            // This changes the device's report name. When report names are in use, the new name
            // must be non-blank and not used by another device or a queue. The records that carry
            // the old name are then renamed through RecordFactory.UpdateNameForReport, and a false
            // result is reported as an error. When report names are not in use, the name is stored
            // without any checks.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string nameForReport = args.GetStringValue("nameForReport");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (Config.ReportUseNameForReportDevice)
                    {
                        if (string.IsNullOrWhiteSpace(nameForReport))
                        {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                        }

                        // FindByNameForReport is called with true, as in the add and copy paths.
                        // If the device's current name is sent again unchanged, this check may
                        // find the device itself.
                        IDevice existingDevice = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
                        if (existingDevice != null)
                        {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), existingDevice.UniqueIdentifier + " (" + existingDevice.Type + ")"));
                        }

                        IQueue existingQueue = DataBase.QueueFactory.FindByNameForReport(nameForReport);

                        if (existingQueue != null)
                        {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), existingQueue.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                        }

                        // The old name is captured before the assignment so that the stored
                        // records can be moved from the old name to the new one.
                        string oldNameForReport = device.NameForReport;
                        device.NameForReport = nameForReport;

                        if (!DataBase.RecordFactory.UpdateNameForReport(oldNameForReport, device.NameForReport))
                        {
                            return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_already_running"));
                        }
                    }
                    else
                    {
                        device.NameForReport = nameForReport;
                    }

                    Logger.Management("HpDoChangeNameForReport").Info(string.Format("[{0}] device {1}: nameForReport > '{2}'", execUser, device.UniqueIdentifier, nameForReport));

                    return new JObject { { "nameForReport", device.NameForReport } };
                }

                Logger.Management("HpDoChangeNameForReport").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeNameForReport").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// serial: new device serial<br>
        /// </summary>
        public JObject HpDoChangeSerial(WebRequestArguments args)
        {
            // This stores the serial number given by the client. HpDoGetSerial, by contrast, reads
            // it from the device.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string serial = args.GetStringValue("serial");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.SerialNumber = serial;
                    Logger.Management("HpDoChangeSerial").Info(string.Format("[{0}] device {1}: Serial > '{2}'", execUser, device.IpAddress, serial));

                    return new JObject { { "serial", device.SerialNumber } };
                }

                Logger.Management("HpDoChangeSerial").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeSerial").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpDoGetSerial(WebRequestArguments args)
        {
            // This fetches the serial number from the device through HpConnector, stores it, and
            // returns it. The "serial" argument is read but not used.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string serial = args.GetStringValue("serial");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    // A connector failure throws into the catch below, and the stored serial stays
                    // as it was.
                    device.SerialNumber = new HpConnector(device).DeviceInfoGetSerialNumber();
                    Logger.Management("HpDoGetSerial").Info(string.Format("[{0}] device {1}: Serial > '{2}'", execUser, device.IpAddress, device.SerialNumber));

                    return new JObject { { "serial", device.SerialNumber } };
                }

                Logger.Management("HpDoGetSerial").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoGetSerial").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// location: new device location<br>
        /// </summary>
        public JObject HpDoChangeLocation(WebRequestArguments args)
        {
            // This stores the location given by the client as it is. HpDoGetLocation reads it from
            // the device instead.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string location = args.GetStringValue("location");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.Location = location;
                    Logger.Management("HpDoChangeLocation").Info(string.Format("[{0}] device {1}: Location > '{2}'", execUser, device.IpAddress, location));

                    return new JObject { { "location", device.Location } };
                }

                Logger.Management("HpDoChangeLocation").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeLocation").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpDoGetLocation(WebRequestArguments args)
        {
            // This fetches the location from the device, stores it, and returns it. The "location"
            // argument is read but not used.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string location = args.GetStringValue("location");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.Location = new HpConnector(device).DeviceInfoGetLocation();
                    Logger.Management("HpDoGetLocation").Info(string.Format("[{0}] device {1}: Location > '{2}'", execUser, device.IpAddress, device.Location));

                    return new JObject { { "location", device.Location } };
                }

                Logger.Management("HpDoGetLocation").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoGetLocation").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// ssl: string {true|false}<br>
        /// port: new device port<br>
        /// </summary>
        public JObject HpDoChangePort(WebRequestArguments args)
        {
            // This changes the plain or SSL port of an Ebx device and drops its cached
            // OutputManager instance, so later output uses the new value. Devices of other types
            // are refused.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                int port = 0;
                // A missing or non-numeric port leaves port at 0 because TryParse fails, and 0 is
                // then stored.
                Int32.TryParse(args.GetStringValue("port"), out port);
                bool ssl = args.GetStringValue("ssl") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                    {
                        // "ssl"=true writes PortSsl and returns. Otherwise the plain Port is
                        // written, so exactly one of the two ports changes per call.
                        if (ssl)
                        {
                            device.EbxOrNull.PortSsl = port;
                            Logger.Management("HpDoChangePort").Info(string.Format("[{0}] device {1}: Ebx.PortSsl > '{2}'", execUser, device.IpAddress, port));

                            // close open stream
                            OutputManager.RemoveInstance(device);

                            return new JObject { { "port", device.EbxOrNull.PortSsl } };
                        }

                        device.EbxOrNull.Port = port;
                        Logger.Management("HpDoChangePort").Info(string.Format("[{0}] device {1}: Ebx.Port > '{2}'", execUser, device.IpAddress, port));

                        // close open stream
                        OutputManager.RemoveInstance(device);

                        return new JObject { { "port", device.EbxOrNull.Port } };
                    }
                    else
                    {
                        Logger.Management("HpDoChangePort").Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not Ebx device");
                    }
                }

                Logger.Management("HpDoChangePort").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangePort").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoChangePrintOverHttps(WebRequestArguments args)
        {
            // This switches PrintOverHttps for an HP device. Only devices of type Hp with HP data
            // are accepted.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        device.HpOrNull.PrintOverHttps = on;
                        Logger.Management("HpDoChangePrintOverHttps").Info(string.Format("[{0}] device {1}: HpOrNull.PrintOverHttps > switched {2}", execUser, device.IpAddress, (on ? "on" : "off")));

                        return new JObject { { "on", device.HpOrNull.PrintOverHttps } };
                    }
                    else
                    {
                        Logger.Management("HpDoChangePrintOverHttps").Error(string.Format("[{0}] device {1} is not Hp ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not Ebx device");
                    }
                }

                Logger.Management("HpDoChangePrintOverHttps").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangePrintOverHttps").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoChangeSslEwb(WebRequestArguments args)
        {
            // This switches SslEwb on an Ebx device. Any value other than "true" stores false.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                    {
                        device.EbxOrNull.SslEwb = on;
                        Logger.Management("HpDoChangeSslEwb").Info(string.Format("[{0}] device {1}: Ebx.SslEwb > switched {2}", execUser, device.IpAddress, (on ? "on" : "off")));

                        return new JObject { { "on", device.EbxOrNull.SslEwb } };
                    }
                    else
                    {
                        Logger.Management("HpDoChangeSslEwb").Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not Ebx device");
                    }
                }

                Logger.Management("HpDoChangeSslEwb").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeSslEwb").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoChangeSslEwbSpecified(WebRequestArguments args)
        {
            // This switches SslEwbSpecified on an Ebx device, with the same type guard and the
            // same on/off parsing as HpDoChangeSslEwb.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Ebx && device.EbxOrNull != null)
                    {
                        device.EbxOrNull.SslEwbSpecified = on;
                        Logger.Management("HpDoChangeSslEwbSpecified").Info(string.Format("[{0}] device {1}: Ebx.SslEwbSpecified > switched {2}", execUser, device.IpAddress, (on ? "on" : "off")));

                        return new JObject { { "on", device.EbxOrNull.SslEwbSpecified } };
                    }
                    else
                    {
                        Logger.Management("HpDoChangeSslEwbSpecified").Error(string.Format("[{0}] device {1} is not Ebx ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not Ebx device");
                    }
                }

                Logger.Management("HpDoChangeSslEwbSpecified").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeSslEwbSpecified").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoChangeIpps(WebRequestArguments args)
        {
            // This sets the device's connection type and, if no IPP URL is stored yet, fills in a
            // default one. The reply reports whether the connection type is now Ipps, together
            // with the URL in effect.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                bool on = args.GetStringValue("on") == "true";

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.ConnectionType = on ? DeviceConnectionType.Ipps : DeviceConnectionType.Ipps;
                    Logger.Management("HpDoChangeIpps").Info(string.Format("[{0}] device {1}: Connection Type > switched {2}", execUser, device.IpAddress, device.ConnectionType.ToString()));

                    if (string.IsNullOrEmpty(device.IppUrl))
                    {
                        device.IppUrl = "https://" + device.IpAddress + ":443/Print";
                        Logger.Management("HpDoChangeIpps").Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, device.IppUrl));
                    }

                    return new JObject { { "on", device.ConnectionType == DeviceConnectionType.Ipps }, { "value", device.IppUrl } };
                }

                Logger.Management("HpDoChangeIpps").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeIpps").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// ipp_url<br>
        /// </summary>
        public JObject HpDoChangeIppUrl(WebRequestArguments args)
        {
            // This stores the IPP URL as given, without validating it, and returns it. No
            // device-type check is made.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string ippUrl = args.GetStringValue("ipp_url");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.IppUrl = ippUrl;
                    Logger.Management("HpDoChangeIppUrl").Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, ippUrl));

                    return new JObject { { "ipp_url", device.IppUrl } };
                }

                Logger.Management("HpDoChangeIppUrl").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeIppUrl").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// ipp_url<br>
        /// </summary>
        public JObject HpDoChangeEbxIppUrl(WebRequestArguments args)
        {
            // This applies the same change as HpDoChangeIppUrl, logged under its own name.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string ippUrl = args.GetStringValue("ipp_url");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.IppUrl = ippUrl;
                    Logger.Management("HpDoChangeEbxIppUrl").Info(string.Format("[{0}] device {1}: Ipp Url > '{2}'", execUser, device.IpAddress, ippUrl));

                    return new JObject { { "ipp_url", device.IppUrl } };
                }

                Logger.Management("HpDoChangeEbxIppUrl").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeEbxIppUrl").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// pass: base64 encoded password string<br>
        /// </summary>
        public JObject HpDoChangeCredentials(WebRequestArguments args)
        {
            // This replaces the admin password stored for an HP device. The request carries it
            // base64 encoded, and it is decoded before use. An empty result, from an empty or
            // empty-decoding argument, is refused. The password is not written to the log, and the
            // reply carries only a localized confirmation text.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        string newAdminPass = WebTools.DecodeBase64(args.GetStringValue("pass"));

                        if (string.IsNullOrEmpty(newAdminPass))
                        {
                            Logger.Management("HpDoChangeCredentials").Error(string.Format("[{0}] empty admin password)", execUser));
                            return WebTools.CreateErrorJson(Text.GetText("hp.box.change.creds.empty.pass", lang));
                        }

                        device.HpOrNull.AdminPass = newAdminPass;

                        return new JObject { { "message", Text.GetText("hp.box.change.creds.message", lang) } };
                    }
                    else
                    {
                        Logger.Management("HpDoChangeCredentials").Error(string.Format("[{0}] device {1} is not Hp ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not Ebx device");
                    }
                }
                else
                {
                    Logger.Management("HpDoChangeCredentials").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                    return WebTools.CreateErrorJson("unknown device");
                }
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeCredentials").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// queues: list of queue oids<br>
        /// </summary>
        public JObject HpDoAddQueues(WebRequestArguments args)
        {
            // This assigns the queues listed in "queues" to the device and returns the device's
            // full virtual queue list as rebuilt by CreateQueueList. OIDs that match no queue are
            // dropped by GetAllForOIDs, and the log reports the count of queues actually found.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string queues = args.GetStringValue("queues");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    List<IQueue> addedQueues = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                    device.AddQueues(addedQueues);

                    List<string> queueNames = addedQueues.Select(queue => queue.Name).ToList();
                    Logger.Management("HpDoAddQueues").Info(string.Format("[{0}] device {1}: {2} queue(s) assign: '{3}'",
                        execUser, device.IpAddress, addedQueues.Count, string.Join("', '", queueNames.ToArray())));

                    return new JObject { { "queues", CreateQueueList(device) } };
                }

                Logger.Management("HpDoAddQueues").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoAddQueues").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// queues: list of queue oids<br>
        /// </summary>
        public JObject HpDoRemoveQueues(WebRequestArguments args)
        {
            // This removes the listed queues from the device and returns the rebuilt list. The log
            // line includes the device's remaining queue count after removal.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string queues = args.GetStringValue("queues");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    List<IQueue> removedQueues = DataBase.QueueFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(queues));
                    device.RemoveQueues(removedQueues);

                    List<string> queueNames = removedQueues.Select(queue => queue.Name).ToList();
                    Logger.Management("HpDoRemoveQueues").Info(string.Format("[{0}] device {1}: {2} queue(s) removed (new count: {3}): '{4}'",
                        execUser, device.IpAddress, removedQueues.Count, device.QueueIds.Count, string.Join("', '", queueNames.ToArray())));

                    return new JObject { { "queues", CreateQueueList(device) } };
                }

                Logger.Management("HpDoRemoveQueues").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoRemoveQueues").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// This builds the queue list used in the add and remove replies with the same rules as the
        /// queues block of HpGetDevice. Only Virtual and IppVirtual queues assigned to the device
        /// are included, and a "hint" is added only when the queue's monitor exists.
        /// </summary>
        private JArray CreateQueueList(IDevice device)
        {
            JArray queuesJson = new JArray();
            List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();

            foreach (IQueue queue in DataBase.QueueFactory.GetAllForOIDs(device.QueueIds))
            {
                if (queue.Type == QueueType.IppVirtual ||
                    queue.Type == QueueType.Virtual)
                {
                    JObject item = new JObject();

                    item.Add("oid", queue.Oid.ToString());
                    item.Add("name", queue.Name);

                    foreach (IMonitor monitor in monitors)
                    {
                        if (monitor.Oid.Equals(queue.MonitorID))
                        {
                            // The hint template receives the queue name, monitor host name and
                            // monitor IP as arguments 0, 1 and 2, in the configured language.
                            item.Add("hint", string.Format(Text.GetText("hp.panel.queues.hint", Config.Language), queue.Name, monitor.HostName, monitor.IpAddress));
                            break;
                        }
                    }

                    queuesJson.Add(item);
                }
            }

            return queuesJson;
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpConfigureAutomatically(WebRequestArguments args)
        {
            // This runs HpConnector.Install for one HP device and returns an empty object on
            // success. A MessageSecurityException, which WCF uses for security failures on a call,
            // gets a localized password hint appended in red HTML. All other exceptions return
            // their plain message.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        Logger.Management("HpConfigureAutomatically").Info(string.Format("[{0}] device {1} HpConfigureAutomatically", execUser, device.IpAddress));
                        new HpConnector(device).Install();

                        return new JObject();
                    }
                    else
                    {
                        Logger.Management("HpConfigureAutomatically").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));

                        return WebTools.CreateErrorJson("not a Hp device");
                    }
                }

                Logger.Management("HpConfigureAutomatically").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (MessageSecurityException ex)
            {
                // The hint is HTML, so the client is expected to render the error message as
                // markup.
                string message = String.Concat(ex.Message, "<p style='color:red'>", Text.GetText("hp.panel.get_configuration.error_pass"), "</p>");

                Logger.Management("HpConfigureAutomatically").Error(ex);

                return WebTools.CreateErrorJson(message);
            }
            catch (Exception ex)
            {
                string message = ex.Message;

                Logger.Management("HpConfigureAutomatically").Error(ex);

                return WebTools.CreateErrorJson(message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpGetConfiguration(WebRequestArguments args)
        {
            // This reads the device's configuration lines through the connector and returns them
            // as one string, joined with no separator. Only the exception message is logged on
            // failure, not the stack.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;
                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        List<string> printconfig = new HpConnector(device).GetConfigurationForManagement();
                        return new JObject { { "configuration", string.Join("", printconfig.ToArray()) } };
                    }
                    
                    Logger.Management("HpGetConfiguration").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));
                    
                    return WebTools.CreateErrorJson("not a Hp device");
                }

                Logger.Management("HpGetConfiguration").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpGetConfiguration").Error(ex.Message);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// name<br>
        /// </summary>
        public JObject HpRemoveConfiguration(WebRequestArguments args)
        {
            // This removes the configuration entry named by "name" from the device through the
            // connector. The success text includes that name.
            try
            {
                string oid = args.GetStringValue("oid");
                string name = args.GetStringValue("name");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        new HpConnector(device).RemoveConfiguration(name);

                        return WebTools.CreateSuccessJson(string.Format(Text.GetText("hp.panel.get_configuration.remove"), name));
                    }

                    Logger.Management("HpRemoveConfiguration").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));

                    return WebTools.CreateErrorJson("not a Hp device");
                }

                Logger.Management("HpRemoveConfiguration").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpRemoveConfiguration").Error(ex.Message);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpDoRenewCardReaderRegistration(WebRequestArguments args)
        {
            // This re-runs AccessoryRegisterOwn on an HP device, the same call as test case
            // HpTest8, and returns a localized confirmation.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        new HpConnector(device).AccessoryRegisterOwn();

                        return WebTools.CreateSuccessJson(Text.GetText("hp.panel.renew.card_reader_registration.ok"));
                    }

                    Logger.Management("HpDoRenewCardReaderRegistration").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));

                    return WebTools.CreateErrorJson("not a Hp device");
                }

                Logger.Management("HpDoRenewCardReaderRegistration").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoRenewCardReaderRegistration").Error(ex.Message);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpDoShowSession(WebRequestArguments args)
        {
            // This returns the device's session description from HpTools.GetSessionAsString inside
            // a success object, so the text arrives as the success message.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        return WebTools.CreateSuccessJson(HpTools.GetSessionAsString(device));
                    }

                    Logger.Management("HpDoShowSession").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));

                    return WebTools.CreateErrorJson("not a Hp device");
                }

                Logger.Management("HpDoShowSession").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoShowSession").Error(ex.Message);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpDoLogoutUser(WebRequestArguments args)
        {
            // This logs the current user out of an HP device through HpLoginLogout with caller
            // Management. The call logs out on every path; the three caller tags
            // ("HpDoLogoutUser", "…1", "…2") only record which path was taken.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    if (device.Type == DeviceType.Hp && device.HpOrNull != null)
                    {
                        // For SmartOne login, the SmartOne and its terminal session are looked up
                        // before logout. If that lookup throws, the exception is logged and the
                        // logout still runs, under the second tag.
                        if (device.HpOrNull.LoginType == EHpPanelLoginType.Smartone)
                        {
                            try
                            {
                                ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(device.HpOrNull.SmartOneOID);
                                DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartOne);

                                HpLoginLogout.Logout(device, HpLogoutCaller.Management, "HpDoLogoutUser");
                            }
                            catch (Exception ex)
                            {
                                Logger.Management("HpDoLogoutUser").Error(ex);

                                HpLoginLogout.Logout(device, HpLogoutCaller.Management, "HpDoLogoutUser1");
                            }
                        }
                        else
                        {
                            HpLoginLogout.Logout(device, HpLogoutCaller.Management, "HpDoLogoutUser2");
                        }

                        return WebTools.CreateSuccessJson(Text.GetText("hp.panel.logout.user.ok"));
                    }

                    Logger.Management("HpDoLogoutUser").Error(string.Format("[{0}] device {1} is not a Hp device ({2})", execUser, device.IpAddress, device.Oid));

                    return WebTools.CreateErrorJson("not a Hp device");
                }

                Logger.Management("HpDoLogoutUser").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoLogoutUser").Error(ex.Message);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// </summary>
        public JObject HpUnlockDevice(WebRequestArguments args)
        {
            // This clears a login lock: the failed-attempt counter is reset, the device's locked
            // sessions are removed, and the panel's UI session is ended. Once the counter is 0,
            // the lock check in HpGetDevice no longer holds, even within the time window. The
            // success object is built after the try block, so it is reached only when no exception
            // occurred and the device was found.
            try
            {
                string oid = args.GetStringValue("oid");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.FailedAttemptsCount = 0;

                    DataBase.EbxSessionFactory.RemoveDeviceLockedSessions(device);
                    new HpConnector(device).UiEndSession();
                }
                else
                {
                    Logger.Management("HpUnlockDevice").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                    return WebTools.CreateErrorJson("unknown device");
                }
            }
            catch (Exception ex)
            {
                Logger.Management("HpUnlockDevice").Error(ex.Message);

                return WebTools.CreateErrorJson(ex.Message);
            }

            return WebTools.CreateSuccessJson(Text.GetText("esf.box.unlock.success"));
        }

        /// <summary>
        /// This restores the device's scan default options through HpTools and returns the restored
        /// value under "scan_default_basic_options_original". If editing defaults is disabled in
        /// Config, or the oid is empty or unknown, it returns an empty JObject, not an error. Any
        /// exception inside is reported as "unknown device".
        /// </summary>
        public JObject HpResetDeviceScanDefaultBasicOptions(WebRequestArguments args)
        {
            JObject json = new JObject();
            string oid = args.GetStringValue("oid");
            IDevice device = null;

            try
            {
                // The Config flag is tested first, so with editing disabled no lookup takes place
                // at all.
                if (Config.HpDeviceDefaultOptionsEditable
                    && !string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    HpTools.SetDeviceScanDefaultBasicOptions(device, true);

                    json = WebTools.CreateSuccessJson(Text.GetText("hp.panel.default_options.change.reset"));
                    json.Add("scan_default_basic_options_original", device.HpOrNull.ScanDefaultBasicOptions);
                }
            }
            catch (Exception)
            {
                Logger.Management("HpResetDeviceScanDefaultBasicOptions").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }

            return json;
        }

        /// <summary>
        /// This stores the scan default options string from the client as it is and returns it. It
        /// has the same guards and the same empty-object result as the reset method.
        /// </summary>
        public JObject HpSaveDeviceScanDefaultBasicOptions(WebRequestArguments args)
        {
            JObject json = new JObject();
            string oid = args.GetStringValue("oid");
            string scanDefaultOptions = args.GetStringValue("scan_default_basic_options");
            IDevice device = null;

            try
            {
                if (Config.HpDeviceDefaultOptionsEditable
                    && !string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.HpOrNull.ScanDefaultBasicOptions = scanDefaultOptions;

                    json = WebTools.CreateSuccessJson(Text.GetText("hp.panel.default_options.change.saved"));
                    json.Add("scan_default_basic_options", device.HpOrNull.ScanDefaultBasicOptions);
                }
            }
            catch (Exception)
            {
                Logger.Management("HpSaveDeviceScanDefaultBasicOptions").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }

            return json;
        }

        /// <summary>
        /// This restores the copy default options through HpTools and returns them under
        /// "copy_default_options_original". Its guards and results match those of the scan reset.
        /// </summary>
        public JObject HpResetDeviceCopyDefaultOptions(WebRequestArguments args)
        {
            JObject json = new JObject();
            string oid = args.GetStringValue("oid");
            IDevice device = null;

            try
            {
                if (Config.HpDeviceDefaultOptionsEditable
                    && !string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    HpTools.SetDeviceCopyDefaultBasicOptions(device, true);
                    json = WebTools.CreateSuccessJson(Text.GetText("hp.panel.default_options.change.reset"));
                    json.Add("copy_default_options_original", device.HpOrNull.CopyDefaultBasicOptions);
                }
            }
            catch (Exception)
            {
                Logger.Management("HpResetDeviceCopyDefaultOptions").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }

            return json;
        }

        /// <summary>
        /// This stores the copy default options string as it is and echoes it back, with the same
        /// guards as the other default-option methods.
        /// </summary>
        public JObject HpSaveDeviceCopyDefaultOptions(WebRequestArguments args)
        {
            JObject json = new JObject();
            string oid = args.GetStringValue("oid");
            string copyDefaultOptions = args.GetStringValue("copy_default_options");
            IDevice device = null;

            try
            {
                if (Config.HpDeviceDefaultOptionsEditable
                    && !string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.HpOrNull.CopyDefaultBasicOptions = copyDefaultOptions;

                    json = WebTools.CreateSuccessJson(Text.GetText("hp.panel.default_options.change.saved"));
                    json.Add("copy_default_options", device.HpOrNull.CopyDefaultBasicOptions);
                }
            }
            catch (Exception)
            {
                Logger.Management("HpSaveDeviceCopyDefaultOptions").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }

            return json;
        }

        /// <summary>
        /// oid: BsonId<br>
        /// value: BsonId<br>
        /// </summary>
        public JObject HpDoChangePriceTable(WebRequestArguments args)
        {
            // This binds the device to the price table named by "value". An empty value or an
            // unknown table OID is refused with an error, and the current binding is left in
            // place; this method never clears the binding. The reply returns the table's oid and
            // name.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string value = args.GetStringValue("value");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    IPriceTable priceTable = null;

                    if (!string.IsNullOrEmpty(value))
                    {
                        priceTable = DataBase.PriceTableFactory.FindByOID(DataBase.Oid.Parse(value));
                    }

                    if (priceTable == null)
                    {
                        // The log line records the table the device is still bound to, since
                        // nothing was changed.
                        Logger.Management("HpDoChangePriceTable").Info(string.Format("[{0}] device {1}: IPriceTable==null for PriceTableID '{2}'", execUser, device.IpAddress, device.HpOrNull.PriceTableID));

                        return WebTools.CreateErrorJson("Pricetable not found.");
                    }

                    device.HpOrNull.PriceTableID = priceTable.Oid;
                    Logger.Management("HpDoChangePriceTable").Info(string.Format("[{0}] device {1}: IPriceTable > '{2}'({3})", execUser, device.IpAddress, priceTable.Name, device.HpOrNull.PriceTableID));

                    return new JObject { { "oid", priceTable.Oid.ToString() }, { "name", priceTable.Name } };
                }

                Logger.Management("HpDoChangePriceTable").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangePriceTable").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// name: setting name<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoSwitchSetting(WebRequestArguments args)
        {
            // This sets one named boolean device setting from "on". Only "true" means on. Names
            // starting with "Project" are refused outright when the installation is not the Pro
            // version, before the device is even looked up. An unknown name is logged and refused.
            // The reply reports the new state as {on: bool}.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string on = args.GetStringValue("on");
                string name = args.GetStringValue("name");

                if (name.StartsWith("Project") && !Installation.ProVersion)
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                }

                IDevice device = null;
                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    switch (name)
                    {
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
                        case "ForceDuplex":
                            device.ForceDuplex = on == "true";
                            break;
                        case "ForceMono":
                            device.ForceMono = on == "true";
                            break;
                        case "ShowWelcomeScreen":
                            // Changing the welcome-screen flag also starts or stops the device's
                            // WelcomeScreen instance at once, following the value just stored.
                            device.HpOrNull.ShowWelcomeScreen = on == "true";

                            WelcomeScreen welcomeScreen = WelcomeScreen.GetInstance(device);

                            if (device.HpOrNull.ShowWelcomeScreen)
                            {
                                welcomeScreen.Start();
                            }
                            else
                            {
                                welcomeScreen.Stop();
                            }

                            break;
                        case "LoginNamePredictionEnabled":
                            device.HpOrNull.LoginNamePredictionEnabled = on == "true";
                            break;
                        case "LoginMethodUsernamePassword":
                            device.HpOrNull.LoginMethodUsernamePassword = on == "true";
                            break;
                        case "LoginMethodPin":
                            device.HpOrNull.LoginMethodPin = on == "true";
                            break;
                        case "LoginMethodCard":
                            device.HpOrNull.LoginMethodCard = on == "true";
                            break;
                        case "LoginCardPinConfirmation":
                            device.HpOrNull.LoginCardPinConfirmation = on == "true";
                            break;
                        case "ShowPrintAndKeepButton":
                            device.ShowPrintAndKeepButton = on == "true";
                            break;
                        case "DefaultMono":
                            device.DefaultMono = on == "true";
                            break;
                        case "CardAssign":
                            device.CardAssign = on == "true";
                            break;
                        case "CardAssignShowCardId":
                            device.CardAssignShowCardId = on == "true";
                            break;
                        case "CardAssignAfterLogin":
                            device.CardAssignAfterLogin = on == "true";
                            break;
                        default:
                            Logger.Management("HpDoSwitchSetting").Error(string.Format("[{0}] device {1}: unknown setting '{2}'", execUser, device.IpAddress, name));

                            return WebTools.CreateErrorJson("unknown setting");
                    }

                    // Reaching this line means one of the known cases was applied. The log shows
                    // the name and "on" or "off".
                    Logger.Management("HpDoSwitchSetting").Info(string.Format("[{0}] device {1}: {2} switched {3}", execUser, device.IpAddress, name, (on == "true" ? "on" : "off")));

                    return new JObject { { "on", on == "true" } };

                }

                Logger.Management("HpDoSwitchSetting").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoSwitchSetting").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// name: setting name<br>
        /// on: string {true|false}<br>
        /// </summary>
        public JObject HpDoSwitchLoginSetting(WebRequestArguments args)
        {
            // This applies the setting through HpDoSwitchSetting first, then adds the refreshed
            // login method list and the setting name to that reply. The three login-method
            // switches also end the panel's UI session. Because the earlier result is reused, an
            // error object from HpDoSwitchSetting still receives these extra properties when the
            // device exists.
            JObject json = HpDoSwitchSetting(args);

            try
            {
                string oid = args.GetStringValue("oid");
                IDevice device = null;
                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    string name = args.GetStringValue("name");
                    JArray loginMethods = LoginMethodHelper.GetLoginMethodsAsJArray(device);

                    json.Add("login_methods", loginMethods);
                    json.Add("name", name);

                    // Only the three login-method settings end the UI session. Other settings
                    // routed here change the stored value without touching the panel.
                    if (name == "LoginMethodUsernamePassword" || name == "LoginMethodPin" || name == "LoginMethodCard")
                    {
                        new HpConnector(device).UiEndSession();
                    }

                    return json;
                }

                Logger.Management("HpDoSwitchLoginSetting").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoSwitchLoginSetting").Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// smartOne: BsonId<br>
        /// </summary>
        public JObject HpDoChangeSmartOne(WebRequestArguments args)
        {
            // This binds the device to a SmartOne or removes the binding. An empty or unknown
            // SmartOne OID removes it, and the reply then shows null oid and ip with license
            // false. A new binding first releases any old SmartOne, then links both sides,
            // switches SmartOne activation, and licenses the device when a SmartOne license is
            // free.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string smartOneString = args.GetStringValue("smartOne");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    ISmartOne smartOne = null;

                    if (!string.IsNullOrEmpty(smartOneString))
                    {
                        smartOne = DataBase.SmartOneFactory.FindByOID(DataBase.Oid.Parse(smartOneString));
                    }

                    if (smartOne == null)
                    {
                        // Removal runs in this order: unbind, update activation, re-check the
                        // license state for the changed binding.
                        HpTools.RemoveSmartOneFromDevice(device);
                        HpTools.ActiveDeactiveSmartone(device);
                        HpTools.CheckHpForSmartOneOrLicense(device, true);

                        Logger.Management("HpDoChangeSmartOne").Info(string.Format("[{0}] device {1}: SmartOne removed", execUser, device.IpAddress));
                        return new JObject { { "oid", null }, { "ip", null }, { "license", false } };
                    }

                    // remove smarOne binding if any
                    ISmartOne oldSmartOne = null;
                    // The old SmartOne is released only if the device has one bound and it still
                    // exists. It loses its target device, is deactivated, and its terminal is
                    // logged out; the logout result is written to the system log.
                    if (device.HpOrNull.SmartOneOID.IsNull == false && (oldSmartOne = DataBase.SmartOneFactory.FindByOID(device.HpOrNull.SmartOneOID)) != null)
                    {
                        oldSmartOne.SetTargetDevice((IDevice)null);

                        oldSmartOne.IsActivated = false;
                        string s = SmartOneService.GetInstance().LogoutTerminal(oldSmartOne);
                        Logger.System("HpDoChangeSmartOne").Info("smartOne changed - {0} - {1} ", oldSmartOne.IpAddress, s);
                    }

                    // The binding is stored on both sides: the device records the SmartOne OID,
                    // and the SmartOne records the device as its target.
                    device.HpOrNull.SmartOneOID = smartOne.Oid;
                    smartOne.SetTargetDevice(device);

                    HpTools.ActiveDeactiveSmartone(device);

                    // A license is only ever switched on here, when a SmartOne license is free. An
                    // existing license is kept when none is free.
                    if (DataBase.IcLicenseHelper.LicensesAvailable > 0)
                    {
                        device.License = true;
                    }

                    HpTools.CheckHpForSmartOneOrLicense(device, true);

                    Logger.Management("HpDoChangeSmartOne").Info(string.Format("[{0}] device {1}: SmartOne > '{2}'", execUser, device.IpAddress, smartOne.IpAddress));
                    // The reply's license value is read from the SmartOne, not from the device.
                    return new JObject { { "oid", device.HpOrNull.SmartOneOID.ToString() }, { "ip", smartOne.IpAddress }, { "license", smartOne.License } };
                }

                Logger.Management("HpDoChangeSmartOne").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeSmartOne").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// loginType: 0: LoginType->Code, 1: LoginType->SmartOne<br>
        /// </summary>
        public JObject HpDoChangeLoginType(WebRequestArguments args)
        {
            // This changes the device's login type, ends the panel's UI session, and shows the
            // service mode screen again if service mode is on. When the device is unlicensed, it
            // then tries to license it from the pool that fits the new type. The catch returns the
            // message without logging.
            try
            {
                EHpPanelLoginType loginType;
                // The TryParse result is ignored, so an unparsable value stores the enum's default
                // login type.
                Enum.TryParse(args.GetStringValue("loginType"), out loginType);

                string oid = args.GetStringValue("oid");
                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.HpOrNull.LoginType = loginType;
                    new HpConnector(device).UiEndSession();

                    if (device.ServiceModeEnabled)
                    {
                        new HpConnector(device).UiShowServiceMode("");
                    }

                    Logger.Management("HpDoChangeLoginType").Info(string.Format("[{0}] device {1}: Changed LoginType > '{2}'", execUser, device.IpAddress, device.HpOrNull.LoginType));

                    // switch license from device/smartOne to smartOne/device, if has enough licenses...
                    if (!device.License)
                    {
                        // Moving to Embedded login takes a device license, when one is free, and
                        // removes the SmartOne binding. Any other login type takes a SmartOne
                        // license and re-applies SmartOne activation and the license check.
                        // Without a free license, either path only logs.
                        if (device.HpOrNull.LoginType == EHpPanelLoginType.Embedded)
                        {
                            if (DataBase.DeviceFactory.LicensesAvailable > 0)
                            {
                                device.License = true;
                                HpTools.RemoveSmartOneFromDevice(device);
                                Logger.Management("HpDoChangeLoginType").Info(string.Format("[{0}] device {1}: License > switched (device) {2}", execUser, device.IpAddress, ("on")));
                            }
                            else
                            {
                                Logger.Management("HpDoChangeLoginType").Info(string.Format("[{0}] device {1} > not enough licenses", execUser, device.IpAddress));
                            }
                        }
                        else
                        {
                            if (DataBase.IcLicenseHelper.LicensesAvailable > 0)
                            {
                                device.License = true;
                                HpTools.ActiveDeactiveSmartone(device);
                                HpTools.CheckHpForSmartOneOrLicense(device, true);

                                Logger.Management("HpDoChangeLoginType").Info(string.Format("[{0}] device {1}: License > switched (smart.One) {2}", execUser, device.IpAddress, ("on")));
                            }
                            else
                            {
                                Logger.Management("HpDoChangeLoginType").Info(string.Format("[{0}] device {1} > not enough licenses", execUser, device.IpAddress));
                            }
                        }
                    }

                    return new JObject { { "login_type", loginType.ToString() }, { "license", device.License } };
                }

                Logger.Management("HpDoChangeLoginType").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// loginMethod: login method name<br>
        /// </summary>
        public JObject HpDoChangeLoginMethodPriority(WebRequestArguments args)
        {
            // This stores the preferred login method and ends the UI session. An unparsable method
            // name stores the enum's default, because the TryParse result is ignored. Errors are
            // returned without logging.
            try
            {
                EHpPanelLoginMethod loginMethod;
                Enum.TryParse(args.GetStringValue("loginMethod"), out loginMethod);

                string oid = args.GetStringValue("oid");
                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.HpOrNull.LoginMethodPrio = loginMethod;
                    new HpConnector(device).UiEndSession();

                    return new JObject { { "method", loginMethod.ToString() } };
                }

                Logger.Management("HpDoChangeLoginMethodPriority").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// card_profile: BsonId<br>
        /// </summary>
		public JObject HpDoChangeCardProfile(WebRequestArguments args)
		{
			// This binds a card profile to the device, or clears it. An empty or unknown profile
			// OID sets CardProfileID to null and returns an empty oid and name, which matches the
			// empty string HpGetDevice sends for no profile.
			Lang lang = Config.Language;

			try
			{
				string oid = args.GetStringValue("oid");
                string cardProfileString = args.GetStringValue("card_profile");

                IDevice device = null;

				if (!string.IsNullOrEmpty(oid)
					&& (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
				{
                    ICardProfile cardProfile = null;
                    
                    if (!string.IsNullOrEmpty(cardProfileString))
                    {
                        cardProfile = DataBase.CardProfileFactory.FindByOID(DataBase.Oid.Parse(cardProfileString));
                    }

                    if (cardProfile == null)
                    {
                        device.CardProfileID = null;

                        Logger.Management("HpDoChangeCardProfile").Info(string.Format("[{0}] device {1}: CardProfile removed", execUser, device.IpAddress));
                        return new JObject { { "oid", string.Empty }, { "name", string.Empty } };
                    }

					device.CardProfileID = cardProfile.Oid;
					Logger.Management("HpDoChangeCardProfile").Info(string.Format("[{0}] device {1}: CardProfile > '{2}'({3})", execUser, device.IpAddress, cardProfile.Name, device.CardProfileID));

                    return new JObject { { "oid", device.CardProfileID.ToString() }, { "name", cardProfile.Name } };
				}

				Logger.Management("HpDoChangeCardProfile").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

				return WebTools.CreateErrorJson("unknown device");
			}
			catch (Exception ex)
			{
				Logger.Management("HpDoChangeCardProfile").Error(ex);

				return WebTools.CreateErrorJson(ex.Message);
			}
		}

        /// <summary>
        /// oid: BsonId<br>
        /// cardAssignmentConfirmMethod: confirm method name<br>
        /// </summary>
        public JObject HpDoChangeCardAssignmentMethodPriority(WebRequestArguments args)
        {
            // This stores the preferred confirmation method for card self-assignment and ends the
            // panel's UI session. An unparsable name falls back to the enum's default, because the
            // TryParse result is ignored.
            try
            {
                EHpPanelCardAssignmentConfirmMethod cardAssignmentConfirmMethod;
                Enum.TryParse(args.GetStringValue("cardAssignmentConfirmMethod"), out cardAssignmentConfirmMethod);

                string oid = args.GetStringValue("oid");
                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    device.HpOrNull.CardSelfAssignmentConfirmMethodPrio = cardAssignmentConfirmMethod;
                    new HpConnector(device).UiEndSession();

                    return new JObject { { "method", cardAssignmentConfirmMethod.ToString() } };
                }

                Logger.Management("HpDoChangeCardAssignmentMethodPriority").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// oid: BsonId<br>
        /// value: any<br>
        /// type: string<br>
        /// </summary>
        public JObject HpDoChangeSetting(WebRequestArguments args)
        {
            // This sets one typed device value chosen by "type" and echoes the value in its
            // display form. OverrunPages must be an integer string: int.Parse throws on anything
            // else, and the catch turns that into an error object. OverrunBalance is parsed with
            // the configured currency format, and the reply carries the stored amount formatted
            // back with the same format.
            Lang lang = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                string value = args.GetStringValue("value");
                string type = args.GetStringValue("type");

                IDevice device = null;

                if (!string.IsNullOrEmpty(oid)
                    && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    switch (type)
                    {
                        case "OverrunPages":
                            device.HpOrNull.OverrunPages = int.Parse(value);
                            break;
                        case "OverrunBalance":
                            device.HpOrNull.OverrunBalance = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                            // The reply value is rebuilt from the stored amount so that the client
                            // sees the normalized currency text rather than what was typed.
                            value = new CurrencyBuilder().Create((long)device.HpOrNull.OverrunBalance, Config.CurrencyFormatUsage, false);
                            break;
                        default:
                            Logger.Management("HpDoChangeSetting").Error(string.Format("[{0}] device {1}: unknown setting '{2}'", execUser, device.IpAddress, type));

                            return WebTools.CreateErrorJson("unknown setting");
                    }

                    Logger.Management("HpDoChangeSetting").Info(string.Format("[{0}] device {1}: {2} set to {3}", execUser, device.IpAddress, type, value));

                    return new JObject { { "value", value } };
                }

                Logger.Management("HpDoChangeSetting").Error(string.Format("[{0}] unknown device BsonId '{1}'", execUser, oid));

                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management("HpDoChangeSetting").Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Creates an HP device record for ippDevice.Ip when ippDevice is given, otherwise for the
        /// address in 'ip'. Returns null when that gives no address.
        /// </summary>
        private IDevice CreateDevice(WebRequestArguments args, IppDevice ippDevice = null)
        {
            // The batch path passes the discovered entry, whose IP replaces the "ip" argument. An
            // empty address yields null without touching the database. Otherwise a device of type
            // Hp is created with HP connection type and an admin password. Unless "isOffline" is
            // "true", Install runs immediately when "configureAutomatically" is "true".
            Lang lang = Config.Language;
            string devIP = args.GetStringValue("ip");

            if (ippDevice != null)
            {
                devIP = ippDevice.Ip;
            }

            bool isOffline = args.GetStringValue("isOffline") == "true";

            if (!string.IsNullOrEmpty(devIP))
            {
                // The password arrives base64 encoded. An empty decoded value falls back to the
                // built-in default HP admin password from Common.
                string devAdminPass = WebTools.DecodeBase64(args.GetStringValue("pass"));
                devAdminPass = string.IsNullOrEmpty(devAdminPass) ? Common.HpDeviceAdminPass : devAdminPass;
                bool configureAutomatically = args.GetStringValue("configureAutomatically") == "true";

                try
                {
                    IDevice newDevice = null;
                    // The device record is created before the optional Install call, so an
                    // exception from Install is raised after Create has already run.
                    newDevice = DataBase.DeviceFactory.Create(devIP, DeviceType.Hp);
                    newDevice.ConnectionType = DeviceConnectionType.Hp;
                    newDevice.CreateHp().AdminPass = devAdminPass;

                    // Offline adds skip every connector call, so a device that cannot be reached
                    // yet can still be registered.
                    if (!isOffline)
                    {
                        string devCommunity = args.GetStringValue("snmpCommunity");

                        if (configureAutomatically)
                        {
                            new HpConnector(newDevice).Install();
                        }
                    }

                    return newDevice;
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.General("CreateDevice").Error(devIP, ex);

                    // The exception is rethrown as the same type, with a localized message
                    // containing the address, an HTML line break pair, and the original message.
                    // The callers' catch blocks pass this text on to the client.
                    throw new EndpointNotFoundException(string.Format(Text.GetText("hp.box.add.device.endpoint.not.found", lang), devIP) + "<br><br>" + ex.Message);
                }
                catch (MessageSecurityException ex)
                {
                    Logger.General("CreateDevice").Error(devIP, ex);

                    // A wrong password becomes a localized wrong-password message followed by the
                    // original text, again separated by HTML line breaks.
                    throw new MessageSecurityException(Text.GetText("hp.box.add.device.error.wrong_password", lang) + "<br><br>" + ex.Message);
                }
            }

            return null;
        }

        /// <summary>
        /// This writes the single management log line for a newly created device, listing its queue
        /// names. Only devices of type Hp with HP data are logged. For any other type the queue
        /// names are collected and nothing is written.
        /// </summary>
        private void WriteLogForDeviceCreatedEvent(IDevice newDevice, List<IQueue> queues)
        {
            List<string> logQueues = new List<string>();
            // The names are joined with "', '" inside the surrounding quotes, so queues "A" and
            // "B" appear as 'A', 'B'. An empty list gives ''.
            queues.ForEach(queue => logQueues.Add(queue.Name));

            if (newDevice.Type == DeviceType.Hp && newDevice.HpOrNull != null)
            {
                Logger.Management("WriteLogForDeviceCreatedEvent").Info(string.Format("[{0}] create new HP device: '{1}', queues: '{2}'",
                    execUser, newDevice.IpAddress, string.Join("', '", logQueues.ToArray())));

            }
        }
    }
}
