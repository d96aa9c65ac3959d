/*
 * Serves the Chrome extension side of the web server. It builds the policy that points the
 * extension at this server, both as compact JSON and as a registry import file, and answers the
 * extension's Ajax calls for configuration, print queues and user info. In cloud mode the server
 * is identified by a uid; otherwise it is identified by host name, TLS flag and HTTP port.
 * CreateUser builds a new user from the internal or the external set of auto-creation settings.
 * For multi-users, ChromeGetUserInfo goes through ValidateMultiUser, which either reuses a copy
 * the client names or creates a linked copy with a unique suffixed name.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Mixes static helpers (policy text and user creation) with instance endpoints. Each endpoint
    /// catches any exception, logs it to the management logger and returns an error JSON instead of
    /// throwing.
    /// </summary>
    internal sealed class AjaxChromePage
    {
        /// <summary>
        /// Compact JSON policy for the extension, in which every setting is wrapped in an object
        /// with a single Value key. Returns an empty string if a small-business uid cannot be
        /// resolved.
        /// </summary>
        public static string PolicyString {
            get {
                JObject policyObject = new JObject {
                            { "token",
                                new JObject {
                                    { "Value", Config.ChromeToken }
                                }
                            }
                        };
                // Cloud mode sends only the token and a uid. Local mode sends the token, hostname,
                // secured and port.
                if (Config.AzureMode) {
                    string uid = CloudManager.StartupInfo.Uid;
                    // Cloudhost overwrites uid, cloudmaster or normal cloud can use their own uid.
                    if (CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system") {
                        // Resolves the uid from the startup info's small-business entries. Only a
                        // matching entry is accepted, so an unknown uid is logged and produces an
                        // empty policy instead of one with the wrong uid.
                        StartupInfoData sbData = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(d => d.Uid == SmallBusiness.StaticUid);
                        if (sbData == null) {
                            Logger.System().Error("Policy for uid that is unknown: " + SmallBusiness.StaticUid);
                            return "";
                        }
                        uid = sbData.Uid;
                    }
                    // If the base URL ends with the cloud domain suffix, the remaining prefix is
                    // appended. For example, uid "abc" with a base URL of "eu" plus the suffix
                    // becomes "abc.eu". The null-conditional with ?? false skips this when BaseUrl
                    // is null.
                    if (CloudManager.StartupInfo.BaseUrl?.EndsWith(".printcloud.example") ?? false) {
                        uid += "." + CloudManager.StartupInfo.BaseUrl.Replace(".printcloud.example", "");
                    }
                    policyObject.Add("uid",
                        new JObject {
                                    { "Value", uid }
                                }
                        );
                } else {
                    // Prefers the external address so clients outside the local network can reach
                    // the server. The internal IpAddress is used only when no external one is
                    // configured.
                    policyObject.Add("hostname",
                            new JObject {
                                    { "Value", string.IsNullOrEmpty(Config.IpAddressExternal) ? Config.IpAddress : Config.IpAddressExternal }
                            }
                        );
                    policyObject.Add("secured",
                            new JObject {
                                    { "Value", Config.UseSSL }
                          }
                        );
                    policyObject.Add("port",
                            new JObject {
                                    { "Value", Config.HttpPort }
                          }
                        );

                }
                // Formatting.None gives single-line JSON with no indentation.
                return policyObject.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        /// <summary>
        /// Repeats the uid logic of PolicyString and returns the plain identifier that the registry
        /// text embeds. In cloud mode it returns the uid, or an empty string for an unknown
        /// small-business uid. Otherwise it returns the external address if set, else the internal
        /// one.
        /// </summary>
        public static string UidOrHostname {
            get {
                if (Config.AzureMode) {
                    string uid = CloudManager.StartupInfo.Uid;
                    // Cloudhost overwrites uid, cloudmaster or normal cloud can use their own uid.
                    if (CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system") {
                        StartupInfoData sbData = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(d => d.Uid == SmallBusiness.StaticUid);
                        if (sbData == null) {
                            Logger.System().Error("Chrome setting for uid that is unknown: " + SmallBusiness.StaticUid);
                            return "";
                        }
                        uid = sbData.Uid;
                    }
                    // Same base-URL suffix handling as in PolicyString, so both policy forms carry
                    // the same uid.
                    if (CloudManager.StartupInfo.BaseUrl?.EndsWith(".printcloud.example") ?? false) {
                        uid += "." + CloudManager.StartupInfo.BaseUrl.Replace(".printcloud.example", "");
                    }
                    return uid;
                } else {
                    if (!string.IsNullOrEmpty(Config.IpAddressExternal)) {
                        return Config.IpAddressExternal;
                    } else {
                        return Config.IpAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a .reg import file that writes the extension's policy values under
        /// HKEY_CURRENT_USER. The trailing Regex.Replace removes the tabs and spaces that follow
        /// each line break, so the source indentation does not end up in the file.
        /// </summary>
        public static string PolicyRegistryString {
            get {
                if (Config.AzureMode) {
                    // In cloud mode an unresolved small-business uid makes UidOrHostname return an
                    // empty string, so the file then carries an empty uid value.
                    return Regex.Replace($@"Windows Registry Editor Version 5.00

                        [HKEY_CURRENT_USER\SOFTWARE\Policies\Google\Chrome\3rdparty\extensions\{Config.ChromeExtensionId}\policy]
                        ""uid""=""{UidOrHostname}""
                        ""token""=""{Config.ChromeToken}""", @"(\r?\n)[\t ]+", "$1");
                } else {
                    // secured is written as the digit 0 or 1 after seven zeros, giving
                    // dword:00000000 or dword:00000001. The port uses {4:X8}, eight hex digits, as
                    // registry dwords require; for example, port 8080 becomes dword:00001F90 and
                    // port 443 becomes dword:000001BB.
                    return Regex.Replace(string.Format(@"Windows Registry Editor Version 5.00

                    [HKEY_CURRENT_USER\SOFTWARE\Policies\Google\Chrome\3rdparty\extensions\{0}\policy]
                    ""hostname""=""{1}""
                    ""token""=""{2}""
                    ""secured""=dword:0000000{3}
                    ""port""=dword:{4:X8}",
                    Config.ChromeExtensionId,
                    UidOrHostname,
                    Config.ChromeToken,
                    Config.UseSSL == true ? 1 : 0,
                    Config.HttpPort),
                    @"(\r?\n)[\t ]+", "$1");
                }
            }
        }

        /// <summary>
        /// Builds a new Chrome user for an email address. Every setting comes from the external or
        /// the internal group of ChromeUserAutoCreation options, chosen by isExternal, and the user
        /// is returned to the caller.
        /// </summary>
        public static IUser CreateUser(string email, bool isExternal) {
            IUser user = DataBase.UserFactory.Create(email, isExternal ? UserCreatorType.CHROME_EXTERNAL : UserCreatorType.CHROME_INTERNAL);

            user.IsActivated = isExternal ? Config.ChromeUserAutoCreationExternActivated : Config.ChromeUserAutoCreationActivated;
            user.AccountingType = isExternal ? Config.ChromeUserAutoCreationExternAccountingType : Config.ChromeUserAutoCreationAccountingType;
            user.PopupType = isExternal ? Config.ChromeUserAutoCreationExternPopupType : Config.ChromeUserAutoCreationPopupType;
            user.Ewb.JoblistSort = isExternal ? Config.ChromeUserAutoCreationExternJoblistSort : Config.ChromeUserAutoCreationJoblistSort;
            user.ForceDuplex = isExternal ? Config.ChromeUserAutoCreationExternForceDuplex : Config.ChromeUserAutoCreationForceDuplex;
            user.ForceMono = isExternal ? Config.ChromeUserAutoCreationExternForceMono : Config.ChromeUserAutoCreationForceMono;
            user.ForceErasableBlue = isExternal ? Config.ChromeUserAutoCreationExternForceErasableBlue : Config.ChromeUserAutoCreationForceErasableBlue;
            user.DoNotPrintIfLowPaper = isExternal ? Config.ChromeUserAutoCreationExternDoNotPrintIfLowPaper : Config.ChromeUserAutoCreationDoNotPrintIfLowPaper;
            user.Ewb.DirectlyToJoblist = isExternal ? Config.ChromeUserAutoCreationExternDirectlyToJoblist : Config.ChromeUserAutoCreationDirectlyToJoblist;
            user.Ewb.QuickPrint = isExternal ? Config.ChromeUserAutoCreationExternQuickPrint : Config.ChromeUserAutoCreationQuickPrint;
            user.Ewb.WorkflowDeleteOnLogout = isExternal ? Config.ChromeUserAutoCreationExternWorkflowDeleteOnLogout : Config.ChromeUserAutoCreationWorkflowDeleteOnLogout;
            user.Ewb.WorkflowCancelRunning = isExternal ? Config.ChromeUserAutoCreationExternWorkflowCancelRunning : Config.ChromeUserAutoCreationWorkflowCancelRunning;
            user.Ewb.WorkflowDeleteOnError = isExternal ? Config.ChromeUserAutoCreationExternWorkflowDeleteOnError : Config.ChromeUserAutoCreationWorkflowDeleteOnError;
            user.Ewb.WorkflowErrorTimeout = isExternal ? Config.ChromeUserAutoCreationExternWorkflowErrorTimeout : Config.ChromeUserAutoCreationWorkflowErrorTimeout;

            user.Fullname = email;
            user.Login.Type = LoginType.Internal;
            // The PIN is generated with the group's configured length. It is assigned before the
            // password below, which reuses it, so the user can log in with either.
            user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, isExternal ? Config.ChromeUserAutoCreationExternPinLength : Config.ChromeUserAutoCreationPinLength);
            user.PrimaryEmail = email;
            user.EmailAddresses.Add(email);

            user.Login.Password = user.Pin;

            string alias = null;
            // The && operators bind tighter than ||, so each group's AddAlias flag applies only to
            // its own kind of user.
            if (!isExternal && Config.ChromeUserAutoCreationAddAlias || isExternal && Config.ChromeUserAutoCreationExternAddAlias) {
                // all special chars are removed (replaced with nothing). 
                alias = DataBase.UserFactory.RemoveSpecialCharsAndShortenTo20(email);
            }
            if (!string.IsNullOrEmpty(alias)) {
                user.AddAlias(alias);
            }
            // The second alias takes the username-before-domain form described above. When its
            // flag is off, the alias variable still holds the value from the first block.
            if (!isExternal && Config.ChromeUserAutoCreationAddAliasGcpw || isExternal && Config.ChromeUserAutoCreationExternAddAliasGcpw) {
                // all special chars are replaced with underscore, and username is moved before the domain, and after username domain is removed.
                alias = DataBase.UserFactory.RemoveSpecialCharsAndShortenTo20AndUsernameDomainFormat(email);
            }
            if (!string.IsNullOrEmpty(alias)) {
                user.AddAlias(alias);
            }

            // A balance account starts at zero. A quota account gets its totals per function from
            // the configuration; other accounting types leave both untouched.
            if (user.AccountingType == UserAccType.Balance) {
                user.Balance.Value = 0;
            }
            if (user.AccountingType == UserAccType.Quota) {
                user.Quota.Total = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaTotal : Config.ChromeUserAutoCreationAccountingTypeQuotaTotal;
                user.Quota.Color = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaColor : Config.ChromeUserAutoCreationAccountingTypeQuotaColor;
                user.Quota.Print = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaPrint : Config.ChromeUserAutoCreationAccountingTypeQuotaPrint;
                user.Quota.Copy = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaCopy : Config.ChromeUserAutoCreationAccountingTypeQuotaCopy;
                user.Quota.Scan = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaScan : Config.ChromeUserAutoCreationAccountingTypeQuotaScan;
                user.Quota.Fax = isExternal ? Config.ChromeUserAutoCreationExternAccountingTypeQuotaFax : Config.ChromeUserAutoCreationAccountingTypeQuotaFax;
            }

            // The mail body is the localized pin text with the PIN filled into its format
            // placeholder, followed by the configured footer after two line breaks.
            if ((isExternal && Config.ChromeUserAutoCreationExternSendPin) || (!isExternal && Config.ChromeUserAutoCreationSendPin)) {
                Notification.SendEmailNotification(email, Config.EmailSubject, string.Format(Text.GetText("notification.email_pin"), user.Pin), "<br/><br/>" + Config.EmailFooter);
            }

            if (isExternal) {
                // An expiry is set only if days or hours is positive, and the two add up. For
                // example, 2 days and 6 hours removes the user 54 hours after creation. With both
                // at zero, RemoveOn is not set.
                if (Config.ChromeUserAutoCreationExternAutoDeleteDays > 0 || Config.ChromeUserAutoCreationExternAutoDeleteHours > 0) {
                    user.RemoveOn = DateTime.Now.AddDays(Config.ChromeUserAutoCreationExternAutoDeleteDays).AddHours(Config.ChromeUserAutoCreationExternAutoDeleteHours);
                }
            } else {
                if (Config.ChromeUserAutoCreationAutoDeleteDays > 0 || Config.ChromeUserAutoCreationAutoDeleteHours > 0) {
                    user.RemoveOn = DateTime.Now.AddDays(Config.ChromeUserAutoCreationAutoDeleteDays).AddHours(Config.ChromeUserAutoCreationAutoDeleteHours);
                }
            }
            return user;
        }

        /// <summary>
        /// Lets the extension check that the server answers. It returns ok together with a fixed
        /// version string.
        /// </summary>
        public JObject ChromeTest() {
            try {
                return new JObject {
                        { "ok", true},
                        { "bririTo version", "5.7.3" }
                    };
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Maps a multi-user template to the concrete copy used for this request. A user that is
        /// not a multi-user is returned unchanged.
        /// </summary>
        IUser ValidateMultiUser(IUser user, string userName) {
            if (!user.IsMultiUser) {
                return user;
            }

            IUser copyMultiUser;
            if (!string.IsNullOrEmpty(userName)) {
                copyMultiUser = DataBase.UserFactory.FindByName(userName, false);
                // Reuses the copy the client sent back as jobUserName. It is accepted only if it
                // is a different user from the template, is a multi-user copy that points back to
                // this template, and its name starts with the template's name.
                if (copyMultiUser != null && copyMultiUser.Oid.ToString() != user.Oid.ToString()
                    && copyMultiUser.IsMultiUserCopy
                    && Convert.ToString(copyMultiUser.MultiUserTemplate) == user.Oid.ToString()
                    && copyMultiUser.Name.StartsWith(user.Name)) {
                    return copyMultiUser;
                }
            }

            // No usable copy was named, so a new copy is created under the template's name plus a
            // suffix that no existing user has. It keeps the template's creator type and gets its
            // own PIN of the multi-user PIN length.
            string randomSuffix = GenerateRandomSuffix(user.Name);
            copyMultiUser = DataBase.UserFactory.Create(user.Name + randomSuffix, user.CreatorType);
            string pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(copyMultiUser, Config.ChromeMultiUsersPinLength);
            copyMultiUser.Pin = pin;
            // CopyMultiUser copies Login.Password from the template. The copy's Pin is its own
            // newly generated one, but its password is the template's.
            CopyMultiUser(user, copyMultiUser);

            // Same expiry rule as in CreateUser, using the multi-user day and hour settings.
            if (Config.ChromeMultiUsersAutoDeleteDays > 0 || Config.ChromeMultiUsersAutoDeleteHours > 0) {
                copyMultiUser.RemoveOn = DateTime.Now.AddDays(Config.ChromeMultiUsersAutoDeleteDays).AddHours(Config.ChromeMultiUsersAutoDeleteHours);
            }
            // Links the two users both ways. The template lists the copy's Oid, and the copy
            // records the template's Oid. The reuse check above depends on this link and on the
            // IsMultiUserCopy flag.
            copyMultiUser.IsMultiUserCopy = true;
            user.AddMultiUserCopy(copyMultiUser.Oid);
            copyMultiUser.MultiUserTemplate = user.Oid;
            return copyMultiUser;
        }

        /// <summary>
        /// Returns the name and PIN of the user that jobs should be submitted as. For a multi-user
        /// this is the copy resolved from the optional jobUserName argument. The client can send
        /// that name back on later calls to keep using the same copy.
        /// </summary>
        public JObject ChromeGetUserInfo(WebRequestArguments args, IUser originalUser) {
            try {
                string userName = args.GetString("jobUserName");
                var user = originalUser;
                if (originalUser.IsMultiUser) {
                    user = ValidateMultiUser(user, userName);
                }

                return new JObject {
                        { "ok", true},
                        { "userInfo", new JObject {
                            { "jobUserName", user.Name },
                            { "isMultiUser", originalUser.IsMultiUserCopy },
                            { "pinCode", user.Pin }
                        } }
                    };
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Default print options for the extension. The enum values are sent as their names via
        /// ToString, and the last two keys control client-side PDF page counting and its maximum
        /// chunk size.
        /// </summary>
        public JObject ChromeGetConfigs() {
            try {
                return new JObject {
                        { "ok", true},
                        { "defaultColorMode", Config.ChromeDefaultColorMode.ToString() },
                        { "defaultDuplexMode", Config.ChromeDefaultDuplexMode.ToString() },
                        { "defaultPaperFormat", Config.ChromeDefaultPaperFormat.ToString() },
                        { "getPdfPagesCount", Config.ChromeGetPagesCountOnClient },
                        { "getPdfPagesCountMaxChunkSize", Config.ChromeGetPagesCountOnClientMaxChunkSize }
                    };
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Copies user setting over to a multiuser copy.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="copyMultiUser"></param>
        private static void CopyMultiUser(IUser user, IUser copyMultiUser) {
            // accounting
            copyMultiUser.AccountingType = user.AccountingType;

            // quota
            copyMultiUser.Quota.Total = user.Quota.Total;
            // Quota limits are copied field by field, so the copy starts with the template's quota
            // totals for each function.
            copyMultiUser.Quota.Color = user.Quota.Color;
            copyMultiUser.Quota.Print = user.Quota.Print;
            copyMultiUser.Quota.Copy = user.Quota.Copy;
            copyMultiUser.Quota.Scan = user.Quota.Scan;
            copyMultiUser.Quota.Fax = user.Quota.Fax;

            // balance
            copyMultiUser.Balance.Value = user.Balance.Value;
            // The whole balance state is copied, including HasAlreadyWarned, so a template that
            // has already been warned yields copies that are also marked as warned.
            copyMultiUser.Balance.Limit = user.Balance.Limit;
            copyMultiUser.Balance.Warning = user.Balance.Warning;
            copyMultiUser.Balance.WarnLimit = user.Balance.WarnLimit;
            copyMultiUser.Balance.HasAlreadyWarned = user.Balance.HasAlreadyWarned;
            copyMultiUser.Balance.UseEbxPrices = user.Balance.UseEbxPrices;

            // project
            copyMultiUser.ProjectSettings.Use = user.ProjectSettings.Use;
            copyMultiUser.ProjectSettings.Required = user.ProjectSettings.Required;
            copyMultiUser.ProjectSettings.SkipIfNone = user.ProjectSettings.SkipIfNone;
            copyMultiUser.ProjectSettings.Manual = user.ProjectSettings.Manual;
            copyMultiUser.ProjectSettings.ManualSubproject = user.ProjectSettings.ManualSubproject;
            copyMultiUser.ProjectSettings.AddManual = user.ProjectSettings.AddManual;
            copyMultiUser.ProjectSettings.LastProject = user.ProjectSettings.LastProject;
            copyMultiUser.ProjectSettings.LastSubproject = user.ProjectSettings.LastSubproject;
            // Project IDs are resolved to project objects through ProjectFactory before they are
            // added. Favourites are passed on as IDs.
            copyMultiUser.ProjectSettings.AddProjects(DataBase.ProjectFactory.GetAllForOIDs(user.ProjectSettings.ProjectIds));
            copyMultiUser.ProjectSettings.AddFavoriteProjects(user.ProjectSettings.FavoriteProjectIds);

            // ewb
            copyMultiUser.PopupType = user.PopupType;
            // Print-behaviour and workflow flags match the template, so jobs from the copy are
            // handled the same way as jobs from the template.
            copyMultiUser.Ewb.JoblistSort = user.Ewb.JoblistSort;
            copyMultiUser.ForceDuplex = user.ForceDuplex;
            copyMultiUser.ForceMono = user.ForceMono;
            copyMultiUser.ForceErasableBlue = user.ForceErasableBlue;
            copyMultiUser.DoNotPrintIfLowPaper = user.DoNotPrintIfLowPaper;
            copyMultiUser.Ewb.DirectlyToJoblist = user.Ewb.DirectlyToJoblist;
            copyMultiUser.Ewb.QuickPrint = user.Ewb.QuickPrint;
            copyMultiUser.Ewb.QuickPrintNotify = user.Ewb.QuickPrintNotify;
            copyMultiUser.Ewb.KeepJobsAfterPrintingDefault = user.Ewb.KeepJobsAfterPrintingDefault;
            copyMultiUser.Ewb.KeepJobsAfterPrintingUserEditable = user.Ewb.KeepJobsAfterPrintingUserEditable;
            copyMultiUser.Ewb.ShowPrintAndKeepButton = user.Ewb.ShowPrintAndKeepButton;
            copyMultiUser.Ewb.WorkflowDeleteOnLogout = user.Ewb.WorkflowDeleteOnLogout;
            copyMultiUser.Ewb.WorkflowCancelRunning = user.Ewb.WorkflowCancelRunning;
            copyMultiUser.Ewb.WorkflowDeleteOnError = user.Ewb.WorkflowDeleteOnError;
            copyMultiUser.Ewb.WorkflowErrorTimeout = user.Ewb.WorkflowErrorTimeout;

            copyMultiUser.Fullname = user.Fullname;
            copyMultiUser.Login.Type = user.Login.Type;
            copyMultiUser.Login.Password = user.Login.Password;
        }

        /// <summary>
        /// Finds a suffix of "_" plus ChromeMultiUsersSuffixLength characters drawn from a-z and
        /// 0-9, for example "_a7q2" for a length of 4. It is accepted only if no user with the
        /// combined name exists.
        /// </summary>
        private static string GenerateRandomSuffix(string userName) {
            string randomSuffix = "";
            IUser existingMultiUser = null;
            // The generator is seeded with the name's hash code, so within one process the same
            // name yields the same sequence of candidate suffixes. The loop advances through that
            // sequence until a free name is found.
            var r = new Random(userName.GetHashCode());
            string symbols = "abcdefghijklmnopqrstuvwxyz0123456789";
            int length = Config.ChromeMultiUsersSuffixLength;
            do {
                // new string[length] only fixes how many characters are drawn. Each element is
                // ignored and replaced by a random symbol.
                randomSuffix = "_" + string.Join("", new string[length].Select(_ => symbols[r.Next(symbols.Length)]));
                existingMultiUser = DataBase.UserFactory.FindByName(userName + randomSuffix, true);
            } while (existingMultiUser != null);
            return randomSuffix;
        }

        public JObject ChromeGetQueues(WebRequestArguments args) {
            try {
                // Looks up the monitor registered for the local host IP and its IPP queues,
                // keeping only those flagged to show in Chrome. A missing monitor raises an
                // exception, which the catch turns into an error JSON.
                IMonitor monitor = DataBase.MonitorFactory.FindByIP(DataBase.MonitorFactory.LocalHostIp);
                List<IQueue> queues = DataBase.QueueFactory.GetAllIppQueuesForMonitor(monitor.Oid).Where(q => q.IsShownInChrome).ToList();
                if (Config.AzureMode) {
                    // Each queue becomes a (name, URL) tuple. Newtonsoft serializes these as
                    // objects with Item1 and Item2 properties. In cloud mode the URL is the Azure
                    // IPP base URL plus "/" and the queue name.
                    List<Tuple<string, string>> queueList = queues.Select(q => new Tuple<string, string>(q.Name, ApplicationInfo.Azure.IppUrl + "/" + q.Name)).ToList();
                    return new JObject {
                        { "ok", true},
                        { "queues", JArray.FromObject(queueList) }
                    };
                } else {
                    List<Tuple<string, string>> queueList = queues.Select(q => new Tuple<string, string>(q.Name, $"http://{(string.IsNullOrEmpty(monitor.ExternalHostName) ? monitor.HostName : monitor.ExternalHostName)}:{monitor.IppPort}/{q.Name}")).ToList();
                    return new JObject {
                        { "ok", true},
                        { "queues", JArray.FromObject(queueList) }
                    };
                }
            } catch (Exception e) {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }
    }
}
