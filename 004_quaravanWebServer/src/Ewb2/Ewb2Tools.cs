/*
 * Serves the second-generation device endpoints. It identifies the calling device either by a
 * serial number parameter or by the caller's IP address, which demo and development settings can
 * rewrite, and it resolves the matching user and session records. Handlers first resolve an
 * IDevice through GetDevice, CheckForEwb2 or ParseRequest, then pass it to the JSON helpers, which
 * read or update device, job and session records through the DataBase factories. Most helpers
 * catch exceptions, log them against the device identifier and return a JObject with an "ok" flag
 * or a default value. ParseRequest and GetUser throw when a lookup fails instead. Prices are
 * integers in minor currency units, turned into decimal strings by FormatCurrency.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static quaravan.Core.Util.PriceCalculator;

namespace quaravan.WebServer.Ewb2
{
    /// <summary>
    /// Holds no state of its own; every member is static and works only from global Config, the
    /// DataBase factories and its arguments.
    /// </summary>
    internal class Ewb2Tools
    {
        /// <summary>
        /// Request parameter whose non-empty presence switches device identification from the
        /// caller's IP address to a serial number lookup.
        /// </summary>
        public const string Ewb2Serial = "ewb2_serial";
        /// <summary>
        /// Request parameter compared with Config.LdapAdminPass in GetDevice to decide whether an
        /// unknown serial number may create a new device.
        /// </summary>
        public const string LdapPass = "ldap_pass";
        /// <summary>
        /// Lowercase status word sent by the device; ChangeJobStatus maps it to Transfer even when
        /// the job is currently in Error.
        /// </summary>
        private const string FIXED = "fixed";

        /// <summary>
        /// Sets all three outputs on both paths, so identifier can always be used for logging even
        /// when device is null. A non-empty ewb2_serial selects the cloud device type by serial
        /// number; otherwise the address from EwbTools.GetIp is used with an IP or resolved-IP
        /// lookup. Callers must check device for null.
        /// </summary>
        internal static void CheckForEwb2(WebRequest request, out bool isEbCloud, out string identifier, out IDevice device)
        {
            string serialNumber = request.GetParam(Ewb2Serial);
            if (!string.IsNullOrEmpty(serialNumber))
            {
                isEbCloud = true;
                identifier = serialNumber;
                device = DataBase.DeviceFactory.FindBySerialNumber(identifier, DeviceType.EbCloud);
                return;
            }
            else
            {
                isEbCloud = false;
                identifier = EwbTools.GetIp(request);
                device = DataBase.DeviceFactory.FindByIpOrResolvedIp(identifier);
                return;
            }
        }

        internal static string GetCloudAddress()
        {
            if (Config.AzureMode)
                return ApplicationInfo.Azure.ManagementUrl;

            string ip = Config.IpAddressExternal;
            if (string.IsNullOrEmpty(ip))
                ip = Config.IpAddress;
            return (Config.Ewb2Https ? "https://" : "http://") + ip + ":" + Config.Ewb2Port;
        }


        /// <summary>
        /// All three overloads pass through SetIpFromDevelopmentMode, so every source of a caller
        /// address gets the same substitutions before any device lookup.
        /// </summary>
        internal static string GetIp(WebRequest request)
        {
            return SetIpFromDevelopmentMode(request.RemoteAddress);
        }

        internal static string GetIp(string ip)
        {
            return SetIpFromDevelopmentMode(ip);
        }

        internal static string GetIp(WebSessionBase session)
        {
            return SetIpFromDevelopmentMode(session.RemoteAddress);
        }

        /// <summary>
        /// Rewrites a caller address for demo and test setups, and device lookups by IP then use
        /// the result. The demo substitution runs first, so a demo address that is also listed in
        /// DevelopmentModeSpecial is rewritten a second time. Each development flag maps only one
        /// specific source address; every other address passes through unchanged.
        /// </summary>
        private static string SetIpFromDevelopmentMode(string ip)
        {
            if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp))
                ip = Config.DemoDeviceIp;

            // List of devices in test environment
            if (Config.DevelopmentModeSpecial.Length > 0 && Config.DevelopmentModeSpecial.Contains(ip))
                ip = "192.168.1.103";

            // The three flags are independent and all map onto the same target address.
            if (Config.DevelopmentModeAC && ip == "192.168.1.41")
                ip = "192.168.1.103";
            if (Config.DevelopmentModeIP && ip == "192.168.1.35")
                ip = "192.168.1.103";
            if (Config.DevelopmentModeDH && ip == "192.168.1.40")
                ip = "192.168.1.103";

            return ip;
        }

        /// <summary>
        /// Get the ebcloud device based on the serial number. ewb2_serial must be provided in request dictionary
        /// 
        /// Also could automatically create the device on ldap_pass
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal static IDevice GetDevice(WebRequest request)
        {
            try
            {
                var serialNumber = request.GetParam(Ewb2Serial);
                if (string.IsNullOrEmpty(serialNumber))
                {
                    return null;
                }

                var device = DataBase.DeviceFactory.FindBySerialNumber(serialNumber, DeviceType.EbCloud);
                // A missing record only leads to creation when the posted ldap_pass is non-empty
                // and equals the configured admin password; otherwise null is returned.
                if (device == null)
                {
                    // Automatically create the device when the ldap password matches
                    var ldapPass = request.GetParam(LdapPass);
                    if (!string.IsNullOrEmpty(ldapPass) && Config.LdapAdminPass.Equals(ldapPass))
                    {
                        // License is set before CreateEbx, and the License check after it decides
                        // whether all virtual queues are attached to the new device.
                        device = DataBase.DeviceFactory.Create(serialNumber, DeviceType.EbCloud);
                        device.License = true;
                        device.CreateEbx();
                        if (device.License)
                            device.AddQueues(DataBase.QueueFactory.GetAllVirtualQueues());
                    }
                }

                return device;
            }
            catch (Exception ex)
            {
                // Any exception, including one during creation, is logged and becomes null, so
                // callers see the same result as for an unknown serial.
                Logger.System().Error("Get device for ewb2 error - {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Resolves, in this order, the remapped caller IP, the user from userOid, the device by
        /// IP, the HP check and the session for that device and user. Each failure logs against the
        /// IP and throws an Exception whose message is localized text with the IP or user filled
        /// in. GetSession only looks up an existing session and never creates one, unlike
        /// GetProjectCodes.
        /// </summary>
        internal static void ParseRequest(WebRequest request, out string ip, out IEbxSession session, out IDevice device, out IUser user)
        {
            ip = GetIp(request);

            string oid = request.GetParam("userOid");
            // An oid that matches no user yields null and leads to the unknown-user error below.
            user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(oid));
            if (user == null)
            {
                Logger.General().Error(ip, "Can't find user for oid=" + oid);
                throw new Exception(Text.GetTextEwb("hp.general.error.unknown_user"));
            }

            device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
            if (device == null)
            {
                Logger.General().Error(ip, "Unknown device.");
                throw new Exception(string.Format(Text.GetTextEwb("hp.general.error.device"), ip));
            }
            if (device.HpOrNull == null)
            {
                Logger.General().Error(ip, "Device is not HP device.");
                throw new Exception(string.Format(Text.GetTextEwb("hp.general.error.hp_device"), ip));
            }

            session = DataBase.EbxSessionFactory.GetSession(device, user);
            if (session == null)
            {
                Logger.General().Error(ip, "Can't find session for user " + user.Name); // This can occur after restarting server or can occur when user cancel his confirmation while session is made
                throw new Exception(string.Format(Text.GetTextEwb("hp.general.error.unknown_session"), user.Name, ip));
            }
        }

        /// <summary>
        /// Resolves a login name to a user. With AccountPrintOpe enabled, the Printope name matches
        /// case-insensitively and that account is used; username must then be non-null because it
        /// is lowered first. Otherwise it looks up the name, alias or UPN, and if nothing matches
        /// it falls back to the Config.AccountingUserSystem account. When nothing is found at all,
        /// it throws ArgumentNullException.
        /// </summary>
        internal static IUser GetUser(string idForLog, string username)
        {
            IUser user = null;
            if (Config.AccountPrintOpe && username.ToLower() == Common.Printope.ToLower())
            {
                user = DataBase.UserFactory.FindByNameOrAlias(Common.Printope, true);
                Logger.General().Info(idForLog, "AccountPrintOpe is active.");
            }
            else
            {
                user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);

                if (user == null)
                {
                    // If the fallback oid matches no user, user.Name throws, the empty catch
                    // swallows it, user stays null and the ArgumentNullException below follows.
                    try
                    {
                        user = DataBase.UserFactory.FindByOID(Config.AccountingUserSystem);
                        Logger.General().Error(idForLog, " unknown user >>> using AccountingUserSystem " + user.Name);
                    }
                    catch (Exception) { }
                }
            }

            if (user == null)
                throw new ArgumentNullException(string.Format("Unknown User '{0}'", username));

            return user;
        }

        /// <summary>
        /// Reads "username" from the posted JSON, resolves it with GetUser and returns the project
        /// and subproject of the session for that device and user. GetOrCreateSession means a
        /// session may be created here. Any failure, such as an unknown user, becomes {"ok": false,
        /// "error": message}.
        /// </summary>
        internal static JObject GetProjectCodes(string jsonString, IDevice device)
        {
            try
            {
                JObject json = JObject.Parse(jsonString);
                string username = (string)json["username"];

                IUser user = GetUser(device.UniqueIdentifier, username);

                IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
                
                return new JObject { { "ok", true }, { "project", session.Project }, { "subproject", session.Subproject } };
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex + "\n" + jsonString);
                return new JObject { { "ok", false }, { "error", ex.Message } };
            }
        }

        /// <summary>
        /// Applies a status report from the device to a print job found through the job id cut from
        /// jobName. The response carries jobFound, which is true for any job found even if it is
        /// not a print job, and statusChanged. For an "error" report it also carries
        /// endWorkflowOnErrorTimeout when the job owner's setting asks for it. Parsing and the
        /// status comparisons sit outside any try block, so malformed JSON or a missing jobStatus
        /// propagates to the caller.
        /// </summary>
        internal static JObject ChangeJobStatus(string jsonString, IDevice device)
        {
            // Both sides of each comparison are lowercased, so the incoming jobStatus matches the
            // enum names case-insensitively.
            string statusPrinting = PrintJobStatus.Transfer.ToString().ToLower();
            string statusError = PrintJobStatus.Error.ToString().ToLower();
            JObject json = JObject.Parse(jsonString);

            string jobName = (string)json["jobName"];
            string username = (string)json["username"];
            string jobStatus = (string)json["jobStatus"];

            string error = string.Empty;
            if (json.ContainsKey("error"))
                error = (string)json["error"];

            string jobId = ParseJobIdFromJobName(jobName);
            IJob job = DataBase.JobFactory.FindByJobId(jobId);
            bool jobFound = job != null;
            bool statusChanged = false;
            
            if (job != null && job.PrintOrNull != null)
            {
                // The job's owner replaces the posted username, so the error-timeout lookup below
                // uses the person who submitted the job.
                username = job.UserName;

                PrintJobStatus oldStatus = job.PrintOrNull.Status;
                if (jobStatus.ToLower() == statusPrinting)
                {
                    // AppVersion is parsed only when the job is already in Error. Example: a job
                    // in Error on a device reporting "2.3.8" stays in Error, while "2.3.7" moves
                    // it to Transfer.
                    if (job.PrintOrNull.Status != PrintJobStatus.Error || new Version(device.AppVersion) < new Version(2, 3, 8)) // old clients does not support error as starting point for jobs
                        job.PrintOrNull.Status = PrintJobStatus.Transfer;
                }
                else if (jobStatus.ToLower() == statusError)
                {
                    job.PrintOrNull.Status = PrintJobStatus.Error;
                    if (!string.IsNullOrEmpty(error))
                        job.PrintOrNull.LastError = error;
                }
                else if (jobStatus.ToLower() == FIXED)
                {
                    job.PrintOrNull.Status = PrintJobStatus.Transfer;
                }
                else
                    Logger.General().Error(jobId, "Could not set unknown status for job: {0}", jobStatus);

                // Update status and show logs
                if (oldStatus != job.PrintOrNull.Status)
                {
                    // Set only when the assignment really changed the value, so a repeated report
                    // of the same status returns false.
                    statusChanged = true;
                    Logger.General().Info(jobId, "Changing job status from '{0}' to '{1}'", oldStatus, job.PrintOrNull.Status);
                    if (job.PrintOrNull.Status == PrintJobStatus.Error)
                        Logger.General().Error(jobId, "Job has an error: " + error);
                }
            }

            JObject result = new JObject { { "jobFound", jobFound }, { "statusChanged", statusChanged } };
            try
            {
                // A failure in GetUser is only logged, and the result still goes back with
                // jobFound and statusChanged alone.
                if (jobStatus.ToLower() == statusError)
                {
                    IUser user = GetUser(device.UniqueIdentifier, username);
                    if (user.Ewb.WorkflowDeleteOnError)
                        result.Add("endWorkflowOnErrorTimeout", user.Ewb.WorkflowErrorTimeout);
                }

            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex + "\n" + jsonString);
            }
            return result;
        }

        /// <summary>
        /// Example: "Print_ABCD12345678" has more than 9 characters, so "12345678" is returned.
        /// Names of 9 characters or fewer are returned unchanged, and null returns null.
        /// </summary>
        internal static string ParseJobIdFromJobName(string jobName)
        {
            if (jobName != null && jobName.Length > 9)
            {
                // The job id is made of the last 8 characters of the job name
                return jobName.Substring(jobName.Length - 8);
            }
            return jobName;
        }

        /// <summary>
        /// A null device yields {"ok": false}. Otherwise LDAP connection details, card, PIN and
        /// auto-configuration values, role names and flags are nested under "settings" next to
        /// "ok": true. ldapHostname uses the same external-before-internal IP precedence as
        /// GetCloudAddress, or the Azure TCP URL.
        /// </summary>
        internal static JObject GetSettings(IDevice device)
        {
            if (device == null)
                return new JObject { { "ok", false } };

            JObject result = new JObject();
            result.Add("ldapName", Config.LdapName);
            result.Add("ldapBaseDn", Config.LdapBaseDN);
            result.Add("ldapAdminName", Config.LdapAdminName);
            result.Add("ldapHostname", Config.AzureMode ? ApplicationInfo.Azure.TcpUrl(false) : (string.IsNullOrEmpty(Config.IpAddressExternal) ? Config.IpAddress : Config.IpAddressExternal));
            result.Add("ldapSslPort", Config.AzureMode ? CloudManager.StartupInfo.PortLdapSsl : Config.LdapPortSsl);
            result.Add("rbacSsl", Config.RbacSsl);
            result.Add("rbacLdapName", Config.LdapName + "_RBAC");
            result.Add("debug", Config.DebugAutoConfig1);
            result.Add("debug2", Config.DebugAutoConfig2);
            result.Add("cardAutoChangeLoginUser", Config.CardAutoChangeLoginUser);
            result.Add("cardEnableGuidanceScreen", Config.CardEnebleGuidanceScreen);
            result.Add("enablePinAuth", Config.EnablePinAuth);
            result.Add("pinMinimumLength", Config.PinMinimumLength);

            // Maps the flag onto the literal strings "Delete" or "Print" rather than a boolean.
            result.Add("authDeletePrintJob", Config.AutoConfigAuthDeletePrintjob ? "Delete" : "Print");
            result.Add("defaultScreen", Config.AutoConfigDefaultScreen);
            result.Add("functionKey1", Config.AutoConfigFunctionKey1);
            result.Add("functionKey2", Config.AutoConfigFunctionKey2);
            result.Add("autoClear", Config.AutoConfigAutoClearTime);
            // Configuration of the Role names in use for the MFP authentication plugins
            result.Add("roleNamesList", new JArray(Enum.GetNames(typeof(EbxPermission))));

            // Add noColorRole, Option you can set for individual devices use to hide color options without defining a color role
            result.Add("noColorRole", (Config.ForceDeviceNoColorRole.Contains(device.UniqueIdentifier)));

            // Add option to unsubscribe other installations from Cost Center Notifications
            result.Add("unsubOtherNotifications", !Config.KeepOtherSubscribes);

            JObject prices = new JObject();
            prices.Add("ok", true);
            prices.Add("settings", result);

            // GetPrices writes the price fields of this newly built Prices into result, so they
            // appear inside "settings"; its return value is not used.
            Prices ps = new Prices();
            GetPrices(device, ps, result);

            return prices;
        }

        /// <summary>
        /// Adds every price as a formatted string to the given object, or to a new one when none is
        /// passed. JObject.Add throws on a duplicate key, so it must not run twice on the same
        /// object or on one that already holds these names.
        /// </summary>
        private static JObject GetPrices(IDevice device, Prices prices, JObject jObject = null)
        {
            if (jObject == null)
                jObject = new JObject();

            jObject.Add("blackSmall", FormatCurrency(prices.BlackSmall));
            jObject.Add("blackLarge", FormatCurrency(prices.BlackLarge));
            jObject.Add("fullColorSmall", FormatCurrency(prices.FullColorSmall));
            jObject.Add("fullColorLarge", FormatCurrency(prices.FullColorLarge));
            jObject.Add("twinColorSmall", FormatCurrency(prices.TwinColorSmall));
            jObject.Add("twinColorLarge", FormatCurrency(prices.TwinColorLarge));
            jObject.Add("monoColorSmall", FormatCurrency(prices.TwinColorSmall));
            jObject.Add("monoColorLarge", FormatCurrency(prices.TwinColorLarge));
            jObject.Add("blackScan", FormatCurrency(prices.ScanBlack));
            jObject.Add("colorScan", FormatCurrency(prices.ScanColor));
            jObject.Add("erasableBlueSmall", FormatCurrency(prices.ErasableBlueSmall));
            jObject.Add("erasableBlueLarge", FormatCurrency(prices.ErasableBlueLarge));
            return jObject;
        }

        /// <summary>
        /// Treats value as minor units: it divides by 10^digits and prints exactly that many
        /// decimals in invariant culture. Example: digits 2 and value 1250 give the format
        /// "{0:0.00}", 12.5 and then "12.50". A negative digit setting is clamped to 0.
        /// </summary>
        internal static string FormatCurrency(int value)
        {
            int digits = Config.CurrencyDigitsAfterDecimal;
            digits = digits < 0 ? 0 : digits;
            double prefix = Math.Pow(10, digits); // eg 10 pow 2 = 100
            string format = "{0:0." + new StringBuilder().Append('0', digits) + "}";

            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, value / prefix);
        }

        /// <summary>
        /// True only when the JSON field ldapPass is non-empty and equals Config.LdapAdminPass;
        /// unparsable JSON returns false.
        /// </summary>
        internal static bool VerifyLdapPass(string jsonString)
        {
            try
            {
                JObject json = JObject.Parse(jsonString);
                string ldapPass = (string)json["ldapPass"];
                return !string.IsNullOrEmpty(ldapPass) && ldapPass == Config.LdapAdminPass;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Stores the app version reported by the device, then returns the result of
        /// DeviceFactory.CheckEbCloudAppVersion. A change is always logged, but the update event
        /// fires only for a higher version, and the first report on an empty stored version is
        /// stored without logging. A version string that Version cannot parse throws before the
        /// store, and the method returns false.
        /// </summary>
        internal static bool VerifyAppVersion(string jsonString, IDevice device)
        {
            try
            {
                JObject json = JObject.Parse(jsonString);
                string appVersion = (string)json["appVersion"];

                // Set the version
                if (!string.IsNullOrEmpty(appVersion) && device.AppVersion != appVersion)
                {
                    if (!string.IsNullOrEmpty(device.AppVersion))
                    {
                        if (new Version(appVersion) > new Version(device.AppVersion))
                        {
                            quaravan.Core.Misc.EventLogger.Info("event.ebcloud.app_update", device.UniqueIdentifier, device.AppVersion, appVersion);
                        }

                        Logger.General().Info(device.UniqueIdentifier, string.Format("Ebx version has changed: {0} -> {1}", device.AppVersion, appVersion));
                    }

                    device.AppVersion = appVersion;
                }


                return DataBase.DeviceFactory.CheckEbCloudAppVersion(device);
            }
            catch (Exception) { }
            return false;
        }

        //[{"apm":"TEST","msg":"[2018-08-25 20:58:36][NET0-TO][][00:03:51] 2 devices are still connected to the service."}
        //[{"apm":"TEST","msg":"[2018-08-23 21:57:24][DM-MGR][ERROR][00:00:06] userLogin: can't get authentication, just set to authentication status activated"},
        //[{"apm":"TEST","msg":"[2018-08-23 22:00:56][NET0-TO][WARNI][00:00:02] 0 device is still connected to the service."},
        //[{"apm":"TEST","msg":"[2018-08-23 22:13:10][APM][IMPOR][00:00:01] Print finished (JobID =0,UserName=Guest,DocumentName=FileFromMultifunctionPrinter)"},
        //[{"apm":"TEST","msg":"[2018-08-23 22:13:43][APP-DEBUG][TEST][00:19:03] GL% getCompletionsValues: returning: clearColor (false): clearBW (false): startPage (1): copies (1)"}
        internal static JObject DebugLog(WebRequest request, IDevice device)
        {
            // Local helpers used only to clean the text of a critical message before it is sent to
            // the cloud.
            string RemoveAmpersand(string str)
            {
                return str.Replace("&", string.Empty);
            }

            string ReturnQuotes(string str)
            {
                return str.Replace("&apos;", "'").Replace("&quot;", "\"");
            }

            try
            {
                JObject json = JObject.Parse(request.GetParam("json"));
                string jsonMsg = (string)json["msg"];
                // Drops the brackets so that a message "[D T][TAG][LEVEL][E] text" becomes "D T
                // TAG LEVEL E text". The split limit of 6 keeps the free text whole in the last
                // element, and index 3 holds the level. An empty "[]" level leaves an empty string
                // at index 3, which falls to the default case.
                string[] msgParts = jsonMsg.Replace("][", " ").Replace("[", "").Replace("]", "").Split(new string[] { " " }, 6, StringSplitOptions.None);
                if (msgParts.Length > 3) // [2018-08-25 20:58:36][NET0-TO][][00:03:51] 2 devices are still connected to the service.
                {
                    string state = msgParts[3];
                    switch (state)
                    {
                        // Critical messages are logged, recorded as an event and also sent through
                        // CloudManager, with the cloud uid falling back to Config.IpAddress.
                        case "CRITI":
                            Logger.General().Error(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
                            EventLogger.Error("event.ebcloud.error", device.UniqueIdentifier, msgParts.Last());
                            var uid = CloudManager.StartupInfo.Uid ?? Config.IpAddress;
                            // Entities are decoded before every '&' is removed; the reverse order
                            // would destroy "&apos;" and "&quot;" before they could be turned back
                            // into quotes.
                            var message = RemoveAmpersand(ReturnQuotes(string.Format(Text.GetText("event.ebcloud.error"), device.UniqueIdentifier, jsonMsg)));
                            CloudManager.SendErrorMessage(uid, message, "DataManager");
                            break;
                        case "ERROR":
                            Logger.General().Error(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
                            break;
                        case "WARNI":
                            Logger.General().Warning(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
                            break;
                        case "IMPOR":
                            EventLogger.Info("event.ebcloud.info", device.UniqueIdentifier, msgParts.Last());
                            Logger.General().Info(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
                            break;
                        // Test-level messages go to the test logger without the device identifier.
                        case "TEST":
                            Logger.Test().Info("eBXAPP: " + jsonMsg);
                            break;
                        default:
                            Logger.General().Info(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
                            break;
                    }
                }
                else
                    Logger.General().Info(device.UniqueIdentifier, "eBXAPP: " + jsonMsg);
            }
            catch (Exception ex)
            {
                // The response is {"ok": true} in every case, including after a failure here.
                Logger.System().Error(ex);
            }

            return new JObject { { "ok", true } };
        }


        /// <summary>
        /// Parses "logDataPrivacySetting" into the enum and stores it on the device's Ebx part; a
        /// bad value or a missing Ebx part is only logged.
        /// </summary>
        internal static void UpdateLogDataPrivacySetting(string jsonString, IDevice device)
        {
            try
            {
                JObject json = JObject.Parse(jsonString);
                LogDataPrivacy value = EnumUtil.Parse<LogDataPrivacy>((string)json["logDataPrivacySetting"]);
                device.EbxOrNull.LogDataPrivacySetting = value;
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex);
            }
        }

        /// <summary>
        /// Save info about the ebcloud device that should be static
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="device"></param>
        internal static void SaveStaticInfo(string jsonString, IDevice device)
        {
            try
            {
                if (Config.Ewb2StaticInfoExtraLogging)
                    Logger.Test().Info(device.UniqueIdentifier + " - " + jsonString);

                JObject json = JObject.Parse(jsonString);
                // Each field is applied only when present with the expected JSON type, so partial
                // or wrongly typed payloads leave the other device fields untouched.
                if (json.ContainsKey("supported_colors") && json["supported_colors"].Type == JTokenType.Boolean)
                    device.IsColor = (bool)json["supported_colors"];
                if (json.ContainsKey("is_erasableblue") && json["is_erasableblue"].Type == JTokenType.Boolean)
                    device.IsEco = (bool)json["is_erasableblue"];
                if (json.ContainsKey("has_stapler") && json["has_stapler"].Type == JTokenType.Boolean)
                    device.SupportStaple = (bool)json["has_stapler"];
                if (json.ContainsKey("model_name") && json["model_name"].Type == JTokenType.String)
                    device.Model = (string)json["model_name"];

                // Hostname and local IP are overwritten only when still empty, or when the
                // matching Config flag allows automatic updates; otherwise values set by hand are
                // kept.
                if (string.IsNullOrEmpty(device.LocalHostname) || Config.ClientLocalHostnameSetAutomatically)
                    if (json.ContainsKey("host_name") && json["host_name"].Type == JTokenType.String)
                        device.LocalHostname = (string)json["host_name"];
                if (string.IsNullOrEmpty(device.LocalIpAddress) || Config.ClientLocalIpAddressSetAutomatically)
                    if (json.ContainsKey("ip_address") && json["ip_address"].Type == JTokenType.String)
                        device.LocalIpAddress = (string)json["ip_address"];
                // Needs both dimensions as integers; width 800 and height 480 give "800x480".
                if (json.ContainsKey("screen_width") && json["screen_width"].Type == JTokenType.Integer && json.ContainsKey("screen_height") && json["screen_height"].Type == JTokenType.Integer)
                    device.EwbResolution = string.Format("{0}x{1}", (int)json["screen_width"], (int)json["screen_height"]);
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex);
            }
        }

        /// <summary>
        /// Moves the uploaded file named by unique_file_path into the log directory as
        /// "Ewb2_&lt;yyyy-MM-dd&gt;_&lt;device&gt;[_&lt;filename&gt;].log". Any existing file with
        /// that name is deleted first, so a later upload on the same day replaces the earlier one.
        /// Nothing here catches exceptions, so file system or JSON errors reach the caller.
        /// </summary>
        internal static void SaveDebugLogFile(WebRequest request, IDevice device)
        {
            System.IO.FileInfo theFileInfo = new System.IO.FileInfo(request.GetParam("unique_file_path"));
            
            // Check Existing File
            if (theFileInfo.Exists == false)
                Logger.General().Error(device.UniqueIdentifier, "No log file was saved with path '{0}'", theFileInfo.FullName);

            // Get filename and add device identifier to make this unique
            string fileSuffix = string.Empty;
            string jsonString = request.GetParam("json");
            if (!string.IsNullOrEmpty(jsonString))
            {
                JObject json = JObject.Parse(jsonString);
                if (json.ContainsKey("filename"))
                    fileSuffix = "_" + System.IO.Path.GetFileNameWithoutExtension((string)json["filename"]);
            }
            
            // Persistent log path in cloud mode, and a per-business path on a small business host.
            string logPath = quaravan.ToolBox.Logger.Log.CloudMode ? quaravan.ToolBox.Logger.Log.LogPathPersistent : quaravan.ToolBox.Logger.Log.LogPath;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                logPath = quaravan.ToolBox.Logger.Log.ConvertPathForSmallBusiness(quaravan.ToolBox.Cloud.SmallBusiness.StaticUid, logPath);
            // Example: device "ABC" and posted filename "trace.txt" give
            // "Ewb2_<today>_ABC_trace.log".
            string fileName = "Ewb2_" + DateTime.Now.ToString("yyyy-MM-dd") + "_" + device.UniqueIdentifier + fileSuffix + ".log";
            string uploadedFilePath = System.IO.Path.Combine(logPath, fileName);
            if (System.IO.File.Exists(uploadedFilePath))
                System.IO.File.Delete(uploadedFilePath);
            theFileInfo.MoveTo(uploadedFilePath);
            Logger.General().Info(device.UniqueIdentifier, "Ewb2 log file was uploaded: '{0}'", fileName);
        }
    }
}
