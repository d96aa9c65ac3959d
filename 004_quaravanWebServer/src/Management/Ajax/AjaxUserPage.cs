/*
 * Serves the user-management AJAX calls of the management web interface. Each public method reads
 * its request arguments, reads or changes users through the DataBase factories, and returns a
 * JObject for the browser. Failures are logged and turned into WebTools.CreateErrorJson replies.
 * UserChangeSetting is the entry point for a single user: it routes a setting name to one private
 * Do* helper, which changes one field and returns the resulting value so the page can redraw that
 * control. The UserBatch* methods resolve the selected users with GetOidsForBatchOperation and
 * pass the change to a Multiple* factory call. The CSV import methods share CsvImportUser's static
 * state across start, status and cancel requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using App = quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Report;
using quaravan.Core.Util;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// One instance serves one management session. Every log line it writes is prefixed with
    /// execUser, so the user who made a change and where the request came from show up in the
    /// management log.
    /// </summary>
    internal sealed class AjaxUserPage
    {
        /// <summary>
        /// Holds the session's ExecUserOid, copied once in the constructor.
        /// </summary>
        private OID oid = null;
        /// <summary>
        /// Set to the session user and remote address joined by " - ", for example "admin -
        /// &lt;remote address&gt;". It is the bracketed prefix of each log entry and is also passed
        /// as the acting user to the batch factory calls and to ActivityFactory.Create.
        /// </summary>
        private string execUser = string.Empty;

        /// <summary>
        /// The session values are copied into fields here, so a later change to the session does
        /// not change what this instance logs.
        /// </summary>
        public AjaxUserPage(ManagementSession session)
        {
            this.execUser = session.ExecUser + " - " + session.RemoteAddress;
            this.oid = session.ExecUserOid;
        }

        // ajax

        public JObject UserGetAll(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                // PaginatedListParameters is built straight from the request, so the paging,
                // sorting and search values the list page sends decide which users come back. The
                // factory builds the whole JObject.
                return DataBase.UserFactory.GetUsersForManagement(new PaginatedListParameters(args));
            }
            catch (Exception e)
            {
                Logger.Management("UserGetAll").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }


        /// <summary>
        /// Builds the lookup lists the user page needs for its drop-downs and search box. None of
        /// them depend on a selected user, so the page can load them once.
        /// </summary>
        public JObject UserGetUniversalSets()
        {
            try
            {
                JObject universalData = new JObject();

                // Each department becomes an {oid, name} pair, the same shape used for domains, so
                // the client can fill any select box with one routine.
                IEnumerable<JObject> departments = DataBase.DepartmentFactory.GetAll().Select(x => new JObject { { "oid", x.Oid.ToString() }, { "name", x.Name } });
                JArray departmentsJsonArray = new JArray(departments);
                universalData.Add("departments", departmentsJsonArray);


                IEnumerable<JObject> domains = DataBase.DomainFactory.GetAll().Select(x => new JObject { { "oid", x.Oid.ToString() }, { "name", x.Name } });
                JArray domainsJsonArray = new JArray(domains);
                universalData.Add("domains", domainsJsonArray);

                // When the configured login-name domain list is null, an empty array is still
                // added. The client therefore always finds the "domainOfLoginNames" key and can
                // iterate it without a null check.
                if (App.Config.DomainOfLoginNames != null)
                {
                    // Plain strings have no OID, so the same string is used as both oid and name
                    // to keep the {oid, name} shape.
                    IEnumerable<JObject> domainOfLoginNames = App.Config.DomainOfLoginNames.Select(x => new JObject { { "oid", x }, { "name", x } });
                    JArray domainOfLoginNamesJsonArray = new JArray(domainOfLoginNames);
                    universalData.Add("domainOfLoginNames", domainOfLoginNamesJsonArray);
                }
                else
                {
                    universalData.Add("domainOfLoginNames", new JArray());
                }

                // Each tuple holds the search value sent back to the server, a text key for the
                // short label, and a text key for the long label. For example, "cardid" becomes
                // {value:"cardid", name:<short text>, name_long:<long text>}. Text.GetText is
                // called here without a language argument.
                IEnumerable<JObject> searchFields = new List<Tuple<string, string, string>>
                {
                    { Tuple.Create("alias", "user.list.search.field.alias.short", "user.list.search.field.alias.long") },
                    { Tuple.Create("login", "user.list.search.field.login.short", "user.list.search.field.login.long") },
                    { Tuple.Create("fullname", "user.list.search.field.fullname.short", "user.list.search.field.fullname.long") },
                    { Tuple.Create("upn", "user.list.search.field.upn.short", "user.list.search.field.upn.long") },
                    { Tuple.Create("cardid", "user.list.search.field.cardid.short", "user.list.search.field.cardid.long") },
                    { Tuple.Create("pin", "user.list.search.field.pin.short", "user.list.search.field.pin.long") }
                }.Select(x => new JObject { { "value", x.Item1 }, { "name", Text.GetText(x.Item2) }, { "name_long", Text.GetText(x.Item3) } });
                JArray searchFieldsJsonArray = new JArray(searchFields);
                universalData.Add("searchFields", searchFieldsJsonArray);



                return universalData;
            }
            catch (Exception e)
            {
                Logger.Management("UserGetUniversalSets").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Builds the full detail JSON for one user's settings panel. Sections that need ProVersion
        /// or CloudMode still get their keys, but with empty objects or arrays, so the client can
        /// always read them.
        /// </summary>
        public JObject UserGetUser(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;
            bool currencyFormatUsage = App.Config.CurrencyFormatUsage;

            try
            {
                string strUserBsonId = args.GetStringValue("oid");

                // A missing oid returns an empty object rather than an error, which the client
                // receives as a plain empty reply.
                if (string.IsNullOrEmpty(strUserBsonId)) return new JObject();


                IUser user = null;

                // The lookup result is assigned inside the condition. A non-null user takes the
                // long branch; an unknown OID falls through to the log entry and the empty object
                // at the end.
                if (!string.IsNullOrEmpty(strUserBsonId) && (user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(strUserBsonId))) != null)
                {
                    JObject json = new JObject();

                    json.Add("oid", user.Oid.ToString());
                    json.Add("name", user.Name);
                    json.Add("activated", user.IsActivated);
                    json.Add("fullname", user.Fullname);
                    json.Add("upn", user.UserPrincipalName);
                    json.Add("dn", user.DistinguishedName);
                    json.Add("azure_ad_object_id", user.AzureAdObjectId);

                    // Get login type text

                    string strLoginType = Text.GetText("user.panel.login.type." + user.Login.Type, lang);

                    // For domain and LDAP logins, {0} becomes the domain name, or "---" when the
                    // stored DomainId no longer resolves to a domain.
                    if (user.Login.Type == LoginType.Domain)
                    {
                        IDomain domainLogin = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                        strLoginType = string.Format(strLoginType, (domainLogin == null ? "---" : domainLogin.Name));
                    }
                    else if (user.Login.Type == LoginType.Ldap)
                    {
                        IDomain domainLogin = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                        strLoginType = string.Format(strLoginType, (domainLogin == null ? "---" : domainLogin.Name));
                    }
                    else if (user.Login.Type == LoginType.AzureAd)
                    {
                        IDomain domainLogin = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                        // When self-enrollment is on, the self-enrollment text is appended after a
                        // <br> before formatting. The combined string is formatted once, so the
                        // original {0} still receives the domain name.
                        strLoginType = string.Format(
                            domainLogin != null && domainLogin.AzureAd.SelfEnrollment ? strLoginType + "<br>" + Text.GetText("user.panel.login.type.azuread.self_enrollment", lang) : strLoginType
                            , (domainLogin == null ? "---" : domainLogin.Name)
                        );
                    }
                    else if (user.CreatorType == UserCreatorType.CHROME_INTERNAL)
                    {
                        // The creator-type branches are reached only when the login type is none
                        // of the three above. They replace the looked-up text completely with
                        // "application (internal)" or "application (internal multi-user)"; the
                        // external branch below works the same way.
                        strLoginType = string.Format(
                            "{0} ({1}{2})",
                            Text.GetText("setting.application.chrome", lang),
                            Text.GetText("setting.application.chrome.internal", lang),
                            (user.IsMultiUser || user.IsMultiUserCopy ? " " + Text.GetText("setting.application.chrome.multi_user", lang) : "")
                        );
                    }
                    else if (user.CreatorType == UserCreatorType.CHROME_EXTERNAL)
                    {
                        strLoginType = string.Format(
                            "{0} ({1}{2})",
                            Text.GetText("setting.application.chrome", lang),
                            Text.GetText("setting.application.chrome.external", lang),
                            (user.IsMultiUser || user.IsMultiUserCopy ? " " + Text.GetText("setting.application.chrome.multi_user", lang) : ""));
                    }

                    // Internal users get "full_name" in addition to "fullname". The "internal"
                    // flag below lets the client decide whether the password field can be edited.
                    if (user.Login.Type == LoginType.Internal) json.Add("full_name", user.Fullname);
                    json.Add("login_type", strLoginType);
                    json.Add("internal", user.Login.Type == LoginType.Internal);


                    json.Add("pin", user.Pin);


                    json.Add("email", user.PrimaryEmail);

                    json.Add("emails", new JArray(user.EmailAddresses));

                    json.Add("unconfirmed_emails", new JArray(user.UnconfirmedEmails));

                    json.Add("homeDir", user.HomeDirectory);
                    // DateTime.MinValue marks "no automatic deletion". Any later date is sent as
                    // date string, a space, and time string; otherwise an empty string is sent, so
                    // the key is always present.
                    if (user.RemoveOn > DateTime.MinValue)
                    {
                        string date = DateTimeTools.ToDateString(user.RemoveOn);
                        string time = DateTimeTools.ToTimeString(user.RemoveOn);
                        json.Add("auto_delete", date + " " + time);
                    }
                    else
                    {
                        json.Add("auto_delete", string.Empty);
                    }
                    json.Add("department", user.DepartmentId.ToString());
                    json.Add("aliases", new JArray(user.Aliases));

                    // Only the Card string of each stored card number is sent, which is the same
                    // form DoAddCard and DoRemoveCards return.
                    json.Add("cards", new JArray(user.CardNumbers.Select(card => card.Card)));

                    json.Add("popup_type", user.PopupType.ToString());
                    json.Add("popup_mandatory", user.PopupMandatory);

                    json.Add("allow_pin_login", user.AllowMobilePinLogin);

                    // A copy always reports is_multi_user false and an empty copies list. Its
                    // template is added only when the template OID is set and still resolves to a
                    // user; otherwise the "multi_user_template" key is left out.
                    if (user.IsMultiUserCopy)
                    {
                        json.Add("is_multi_user_copy", true);
                        json.Add("is_multi_user", false);
                        json.Add("multi_user_copies", new JArray());

                        if (user.MultiUserTemplate != null)
                        {
                            IUser templateUser = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
                            if (templateUser != null)
                            {
                                json.Add("multi_user_template", new JObject { { "oid", templateUser.Oid.ToString() }, { "name", templateUser.Name }, { "fullname", templateUser.Fullname } });
                            }
                        }
                    }
                    else
                    {
                        json.Add("is_multi_user", user.IsMultiUser);
                        json.Add("is_multi_user_copy", false);

                        // Users that are neither copies nor templates get no "multi_user_copies"
                        // key at all. Templates get an empty array when none of their stored copy
                        // OIDs resolve.
                        if (user.IsMultiUser)
                        {
                            var copies = DataBase.UserFactory.GetAllForOIDs(user.MultiUserCopies);
                            if (copies.Any())
                                json.Add("multi_user_copies", JArray.FromObject(copies.Select(u => new JObject { { "oid", u.Oid.ToString() }, { "name", u.Name }, { "fullname", u.Fullname } })));
                            else
                                json.Add("multi_user_copies", new JArray());
                        }
                    }

                    JObject adminroleJson = new JObject();
                    // Roles are only evaluated for Pro or cloud installations. Elsewhere the
                    // client receives an empty "adminrole" object.
                    if (App.Installation.ProVersion || App.Config.CloudMode)
                    {
                        List<IRole> roles = user.Roles;

                        adminroleJson = CreateRolesJson(user, roles);
                    }
                    json.Add("adminrole", adminroleJson);



                    // The "logging" flag is added only when the product name equals the literal
                    // checked here. It is true exactly when the accounting type is Protocol.
                    if (ApplicationInfo.Product.Name == "MOPS") json.Add("logging", user.AccountingType == UserAccType.Protocol);
                    json.Add("acc_type", user.AccountingType.ToString());
                    json.Add("acc_type_text", Text.GetText("user.panel.accounting.type." + user.AccountingType, lang));
                    // Balance details are sent only for Balance users on Pro or cloud
                    // installations. A Balance user on any other installation matches none of the
                    // branches, so no balance, price or quota data is sent for them.
                    if ((App.Installation.ProVersion && user.AccountingType == UserAccType.Balance) ||
                        (App.Config.CloudMode && user.AccountingType == UserAccType.Balance))
                    {
                        // CurrencyBuilder turns the stored integer amounts into display strings.
                        // The configured CurrencyFormatUsage flag decides the formatting.
                        CurrencyBuilder cb = new CurrencyBuilder();

                        json.Add("balance", cb.Create(user.Balance.Value, currencyFormatUsage));
                        json.Add("limit", cb.Create(user.Balance.Limit, currencyFormatUsage));
                        json.Add("warning", user.Balance.Warning);
                        json.Add("warn_limit", cb.Create(user.Balance.WarnLimit, currencyFormatUsage));
                        json.Add("use_ebx_prices", user.Balance.UseEbxPrices);
                        JArray priceData = new JArray();

                        // Every price entry carries its key, a text looked up under
                        // "user.panel.accounting.prices.<key>", and the formatted amount. These
                        // keys are the same subtypes DoChangeBalanceData accepts.
                        foreach (KeyValuePair<string, int> kvPair in user.Balance.Prices.GetAllPrices())
                        {
                            priceData.Add(new JObject { { "name", kvPair.Key }, { "text", Text.GetText("user.panel.accounting.prices." + kvPair.Key, lang) }, { "value", cb.Create(kvPair.Value, currencyFormatUsage) } });
                        }
                        json.Add("prices", priceData);
                    }
                    else if (user.AccountingType == UserAccType.Quota)
                    {
                        JArray quotaData = new JArray();
                        // A null quota value means that quota is switched off. "enabled" is
                        // derived from HasValue, and "value" may be null in the JSON.
                        foreach (KeyValuePair<string, int?> kvPair in user.Quota.GetAllQuotas())
                        {
                            quotaData.Add(new JObject { { "name", kvPair.Key }, { "enabled", kvPair.Value.HasValue }, { "text", Text.GetText("user.panel.accounting.quota." + kvPair.Key, lang) }, { "value", kvPair.Value } });
                        }
                        json.Add("quotas", quotaData);
                    }
                    else if (user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        // QuotaAndBalance sends the balance and price data without the Pro/cloud
                        // check used for Balance. It sends only the total quota, because
                        // DoChangeQuota only changes Total for this type.
                        CurrencyBuilder cb = new CurrencyBuilder();

                        json.Add("balance", cb.Create(user.Balance.Value, currencyFormatUsage));
                        json.Add("limit", cb.Create(user.Balance.Limit, currencyFormatUsage));
                        json.Add("warning", user.Balance.Warning);
                        json.Add("warn_limit", cb.Create(user.Balance.WarnLimit, currencyFormatUsage));
                        json.Add("use_ebx_prices", user.Balance.UseEbxPrices);
                        JArray priceData = new JArray();

                        foreach (KeyValuePair<string, int> kvPair in user.Balance.Prices.GetAllPrices())
                        {
                            priceData.Add(new JObject { { "name", kvPair.Key }, { "text", Text.GetText("user.panel.accounting.prices." + kvPair.Key, lang) }, { "value", cb.Create(kvPair.Value, currencyFormatUsage) } });
                        }

                        JArray quotaData = new JArray();
                        quotaData.Add(new JObject { { "name", "total" }, { "enabled", user.Quota.Total.HasValue }, { "text", Text.GetText("user.panel.accounting.quota.total", lang) }, { "value", user.Quota.Total } });

                        json.Add("quotas", quotaData);
                        json.Add("prices", priceData);
                    }
                    json.Add("force_duplex", user.ForceDuplex);
                    json.Add("default_duplex", user.DefaultDuplex);
                    json.Add("default_simplex", user.DefaultSimplex);
                    json.Add("force_mono", user.ForceMono);
                    json.Add("default_mono", user.DefaultMono);
                    json.Add("force_erasable_blue", user.ForceErasableBlue);
                    json.Add("do_not_print_if_low_paper", user.DoNotPrintIfLowPaper);

                    // The edit-before-print settings are nested under "ewbsettings". Their keys
                    // match the suffixes of the "ewbsettings.*" setting names handled in
                    // UserChangeSetting.
                    JObject ewbJson = new JObject();
                    ewbJson.Add("ewb_joblist_sort", user.Ewb.JoblistSort.ToString());
                    ewbJson.Add("ewb_directly_to_joblist", user.Ewb.DirectlyToJoblist);
                    ewbJson.Add("ewb_quick_print", user.Ewb.QuickPrint);
                    ewbJson.Add("ewb_quick_print_notify", user.Ewb.QuickPrintNotify);
                    ewbJson.Add("ewb_keep_default", user.Ewb.KeepJobsAfterPrintingDefault);
                    ewbJson.Add("ewb_keep_editable", user.Ewb.KeepJobsAfterPrintingUserEditable);
                    ewbJson.Add("ewb_show_print_and_keep_button", user.Ewb.ShowPrintAndKeepButton);
                    ewbJson.Add("workflow_delete_on_logout", user.Ewb.WorkflowDeleteOnLogout);
                    ewbJson.Add("workflow_cancel_running", user.Ewb.WorkflowCancelRunning);
                    ewbJson.Add("workflow_delete_on_error", user.Ewb.WorkflowDeleteOnError);
                    ewbJson.Add("workflow_error_timeout", user.Ewb.WorkflowErrorTimeout);
                    json.Add("ewbsettings", ewbJson);

                    JObject prjJson = new JObject();
                    // Project membership and flags are filled only for Pro or cloud installations.
                    // Project OIDs are resolved to {oid, name, description} objects.
                    if (App.Installation.ProVersion || App.Config.CloudMode)
                    {
                        JArray prjJsonArray = new JArray(DataBase.ProjectFactory.GetAllForOIDs(user.ProjectSettings.ProjectIds).ConvertAll(p => new JObject { { "oid", p.Oid.ToString() }, { "name", p.Name }, { "description", p.Description } }));
                        prjJson.Add("projects", prjJsonArray);
                        prjJson.Add("use", user.ProjectSettings.Use);
                        prjJson.Add("required", user.ProjectSettings.Required);
                        prjJson.Add("skip_if_none", user.ProjectSettings.SkipIfNone);
                        prjJson.Add("manual", user.ProjectSettings.Manual);
                        prjJson.Add("manual_subproject", user.ProjectSettings.ManualSubproject);
                        prjJson.Add("add_manual", user.ProjectSettings.AddManual);
                    }
                    json.Add("project", prjJson);

                    JObject teamprintJson = new JObject();
                    JArray teamprintUsersJson = new JArray();
                    JArray teamprintDepartmentsJson = new JArray();
                    JArray teamprintGroupsJson = new JArray();
                    JArray teamprintGroupsEntraIdJson = new JArray();
                    // The four team print lists stay empty unless Pro or cloud applies.
                    // "allow_private" is always sent.
                    if (App.Installation.ProVersion || App.Config.CloudMode)
                    {
                        teamprintUsersJson = CreateBsonTeamprintUsers(user);
                        teamprintDepartmentsJson = CreateBsonTeamprintDepartments(user);
                        teamprintGroupsJson = CreateBsonTeamprintGroups(user);
                        teamprintGroupsEntraIdJson = CreateBsonTeamprintGroupsEntraId(user);
                    }
                    teamprintJson.Add("users", teamprintUsersJson);
                    teamprintJson.Add("departments", teamprintDepartmentsJson);
                    teamprintJson.Add("groups", teamprintGroupsJson);
                    teamprintJson.Add("groups_entra_id", teamprintGroupsEntraIdJson);
                    teamprintJson.Add("allow_private", user.TeamprintPrivate);
                    json.Add("teamprint", teamprintJson);

                    return json;
                }

                // An unknown OID is logged but answered with an empty object rather than an error
                // JSON.
                Logger.Management("UserGetUser").Error("[{0}] unknown user BsonId '{1}'", execUser, strUserBsonId);

                return new JObject();
            }
            catch (Exception e)
            {
                Logger.Management("UserGetUser").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Maps the user's roles to the flag object the settings panel shows. "use" comes from
        /// HasAdminRole, and every other key is true when the role list holds the matching
        /// AdminRole. The keys are the suffixes of the "adminrole.*" names UserChangeSetting
        /// dispatches. PRICE_LINES and SNMP_TABLE, which select_all may set, have no flag here.
        /// </summary>
        private JObject CreateRolesJson(IUser user, List<IRole> roles)
        {

            return new JObject
            {
                { "use", user.HasAdminRole },
                { "cashier", ContainsRole(roles, AdminRole.CASHIER) },
                { "user", ContainsRole(roles, AdminRole.USER) },
                { "admin_role_manager", ContainsRole(roles, AdminRole.ADMIN_ROLE_MANAGER) },
                { "departments", ContainsRole(roles, AdminRole.DEPARTMENT) },
                { "permissions", ContainsRole(roles, AdminRole.PERMISSIONS) },
                { "projects", ContainsRole(roles, AdminRole.PROJECT) },
                { "domains", ContainsRole(roles, AdminRole.DOMAIN) },
                { "queues", ContainsRole(roles, AdminRole.QUEUE) },
                { "queues_print", ContainsRole(roles, AdminRole.QUEUE_PRINT) },
                { "queues_change_user", ContainsRole(roles, AdminRole.QUEUE_CHANGE_USER) },
                { "printers", ContainsRole(roles, AdminRole.PRINTERS) },
                { "solvimex", ContainsRole(roles, AdminRole.SOLVIMEX) },
                { "solvimex_esf", ContainsRole(roles, AdminRole.SOLVIMEX_ESF) },
                { "hp", ContainsRole(roles, AdminRole.HP) },
                { "netCardReader", ContainsRole(roles, AdminRole.NETCARD_READER) },
                { "mobilePrint", ContainsRole(roles, AdminRole.MOBILE_PRINT) },
                { "touch_on", ContainsRole(roles, AdminRole.TOUCH_ON) },
                { "smart_one", ContainsRole(roles, AdminRole.SMART_ONE) },
                { "reports", ContainsRole(roles, AdminRole.REPORTS) },
                { "accounting", ContainsRole(roles, AdminRole.ACCOUNTING) },
                { "general", ContainsRole(roles, AdminRole.GENERAL) },
                { "setting_user", ContainsRole(roles, AdminRole.SETTING_USER) },
                { "dashboard", ContainsRole(roles, AdminRole.DASHBOARD) },
                { "schedules", ContainsRole(roles, AdminRole.SCHEDULES) },
                { "rules", ContainsRole(roles, AdminRole.RULES) },
                { "readerProfiles", ContainsRole(roles, AdminRole.READER_PROFILES) },
                { "encrypt_record", ContainsRole(roles, AdminRole.ENCRYPT_RECORD) },
                { "load_up", ContainsRole(roles, AdminRole.LOAD_UP) }
            };
        }


        /// <summary>
        /// Linear scan over the role list that stops at the first matching RoleName. An empty list
        /// gives false.
        /// </summary>
        internal bool ContainsRole(List<IRole> roles, AdminRole adminRole)
        {
            foreach (IRole role in roles)
            {
                if (role.RoleName == adminRole) return true;
            }
            return false;
        }


        /// <summary>
        /// Gathers the internal budget held in reserve by the user's ebx sessions, to show before a
        /// reset. The session OIDs are returned so UserResetReservedBudget can delete exactly these
        /// sessions.
        /// </summary>
        internal JObject UserGetReservedBudgetDevices(WebRequestArguments webArgs)
        {
            JObject json = new JObject();
            try
            {
                string len = webArgs.GetStringValue("oid");
                var user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(len));
                if (user != null)
                {
                    // Only sessions that hold reserved internal budget for this user are examined.
                    List<IEbxSession> userEbxSessions = DataBase.EbxSessionFactory.GetSessionsWithReservedBudgetInternal(user);
                    var oids = new List<string>();
                    var devicesReserved = new Dictionary<string, int>();

                    foreach (var session in userEbxSessions)
                    {
                        IDevice device = DataBase.DeviceFactory.FindByOID(session.DeviceId);
                        if (device != null)
                        {
                            // Amounts are summed per device UniqueIdentifier. Two sessions on the
                            // same device reserving 150 and 50 give one entry of 200.
                            if (devicesReserved.ContainsKey(device.UniqueIdentifier.ToString()))
                            {
                                devicesReserved[device.UniqueIdentifier.ToString()] = devicesReserved[device.UniqueIdentifier.ToString()] + session.BudgetInternal;
                            }
                            else
                            {
                                devicesReserved.Add(device.UniqueIdentifier.ToString(), session.BudgetInternal);
                            }
                            // A session's OID is collected only when its device still exists.
                            // Sessions whose device no longer resolves are neither shown nor
                            // included in the reset list.
                            oids.Add(session.Oid.ToString());
                        }
                    }

                    var oidsStr = string.Empty;
                    if (oids.Count > 0)
                    {
                        oidsStr = string.Join(",", oids.ToArray());
                    }

                    var budgetDevices = string.Empty;
                    // Both keys are added only when at least one device was found. An empty object
                    // tells the client that nothing is reserved.
                    if (devicesReserved.Count > 0)
                    {
                        budgetDevices = budgetDevices + Text.GetText("user.box.reset.budget.message") + "<br><br>";
                        foreach (var key in devicesReserved.Keys)
                        {
                            // Each line reads "<device> = <amount>" followed by <br>. Here the
                            // amount is formatted with format usage forced to true, not taken from
                            // the config.
                            budgetDevices = budgetDevices + key + " = " + new CurrencyBuilder().Create(devicesReserved[key], true) + "<br>";
                        }
                        json.Add("budget_devices", budgetDevices);
                        json.Add("session_oids", oidsStr);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. The caller still gets the JSON built so far, usually
                // empty, and never an error JSON.
                Logger.Management("UserGetReservedBudgetDevices").Error(e);
            }
            return json;
        }

        /// <summary>
        /// Deletes the ebx sessions named in "session_oids", the comma-joined list produced by
        /// UserGetReservedBudgetDevices. The reply is always an empty object.
        /// </summary>
        internal JObject UserResetReservedBudget(WebRequestArguments webArgs)
        {
            JObject json = new JObject();
            try
            {
                string bsonid = webArgs.GetStringValue("oid");

                string oids = webArgs.GetStringValue("session_oids");
                var user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(bsonid));

                // Nothing is deleted unless the oid resolves to a user and the list is non-empty.
                if (user != null && !string.IsNullOrEmpty(oids))
                {
                    foreach (var oid in oids.Split(','))
                    {
                        // The sessions are deleted one after another. If an OID fails to parse,
                        // the exception ends the loop in the catch, and sessions deleted before it
                        // stay deleted.
                        DataBase.EbxSessionFactory.Delete(DataBase.Oid.Parse(oid));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserResetReservedBudget").Error(e);
            }
            return json;
        }

        public JObject UserGetAllUserProjects(WebRequestArguments args)
        {
            try
            {
                // SelectionBoxParameters reads the selection box's filter and paging from the
                // request. The factory builds the reply JSON.
                return DataBase.ProjectFactory.GetUserProjectsForSelectionBox(new SelectionBoxParameters(args));
            }
            catch (Exception e)
            {
                Logger.Management("UserGetAllUserProjects").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Creates an internal user after a fixed order of checks: name given, name free, password
        /// given, password equals confirmation, full name given, and a well-formed email if one is
        /// given. The first failed check returns its localized error and logs it with execUser.
        /// </summary>
        public JObject UserAddUser(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                string name = args.GetStringValue("name");
                string fullname = args.GetStringValue("fullname");
                string pass = args.GetStringValue("pass");
                string confirm = args.GetStringValue("confirm");
                string department = args.GetStringValue("department");
                string email = args.GetStringValue("email");
                string homeDir = args.GetStringValue("home_dir");

                if (!string.IsNullOrEmpty(name))
                {
                    // check that user name does not exist
                    if (DataBase.UserFactory.FindByName(name, true) == null)
                    {
                        // Password and confirmation arrive Base64-encoded. They are compared after
                        // decoding, so the check is on the real characters.
                        if (!string.IsNullOrEmpty(pass))
                        {
                            string password = WebTools.DecodeBase64(pass);
                            string confirmation = WebTools.DecodeBase64(confirm);

                            if (password == confirmation)
                            {
                                if (!string.IsNullOrEmpty(fullname))
                                {
                                    if (!string.IsNullOrEmpty(email))
                                    {
                                        try
                                        {
                                            // The MailAddress constructor is used only as a format
                                            // check. A FormatException rejects the request before
                                            // anything is created.
                                            new MailAddress(email);
                                        }
                                        catch (FormatException)
                                        {
                                            Logger.Management("UserAddUser").Error("[{0}] wrong email format", execUser);
                                            return WebTools.CreateErrorJson(Text.GetText("index.error.email.format", lang));
                                        }
                                    }

                                    IDepartment dep = null;
                                    // The department is optional. An OID that does not resolve
                                    // leaves dep null, and the user is created without a
                                    // department.
                                    if (!string.IsNullOrEmpty(department)) dep = DataBase.DepartmentFactory.FindByOID(DataBase.Oid.Parse(department));

                                    Logger.Management("UserAddUser").Info("[{0}] create new user '{1}'", execUser, name);
                                    // The user record is created first and its fields are filled
                                    // in afterwards. If a later step throws, the created user is
                                    // not removed by this method.
                                    IUser user = DataBase.UserFactory.Create(name, UserCreatorType.INTERNAL);
                                    user.Fullname = fullname;
                                    user.Login.Type = LoginType.Internal;
                                    user.Login.Password = password;
                                    user.PrimaryEmail = email;
                                    user.HomeDirectory = homeDir;
                                    user.SetDepartment(dep);
                                    user.ReadyToRemove = false;

                                    // The new user's name is passed to the config's
                                    // DomainOfLoginNamesAdd, so that list is kept in step with
                                    // user creation.
                                    App.Config.DomainOfLoginNamesAdd(user.Name);

                                    // The new OID is returned so the client can open the created
                                    // user straight away.
                                    return new JObject { { "oid", user.Oid.ToString() } };
                                }
                                else
                                {
                                    Logger.Management("UserAddUser").Error("[{0}] empty fullname given", execUser);
                                    return WebTools.CreateErrorJson(Text.GetText("user.box.add.user.fullname.empty", lang));
                                }
                            }
                            else
                            {
                                Logger.Management("UserAddUser").Error("[{0}] passwords don't match", execUser);
                                return WebTools.CreateErrorJson(Text.GetText("user.box.add.user.pass.match", lang));
                            }
                        }
                        else
                        {
                            Logger.Management("UserAddUser").Error("[{0}] empty password given", execUser);
                            return WebTools.CreateErrorJson(Text.GetText("user.box.add.user.pass.empty", lang));
                        }
                    }
                    else
                    {
                        Logger.Management("UserAddUser").Error("[{0}] user name '{1}' is already in use", execUser, name);
                        return WebTools.CreateErrorJson(Text.GetText("user.box.add.user.exists", lang));
                    }
                }
                else
                {
                    return WebTools.CreateErrorJson("empty name");
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserAddUser").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }


        /// <summary>
        /// Deletes every user the list selection resolves to, passing execUser to the factory. An
        /// empty selection is answered with "nothing selected".
        /// </summary>
        public JObject UserBatchDeleteUsers(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                // GetOidsForBatchOperation turns the list page's selection and filter arguments
                // into concrete user OIDs. All UserBatch* methods share this step.
                List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                if (bsonIds.Count > 0)
                {
                    Logger.Management("UserBatchDeleteUsers").Info("[{0}] delete {1} users", execUser, bsonIds.Count);

                    DataBase.UserFactory.Delete(bsonIds, execUser);

                    return new JObject();
                }
                else
                {
                    return WebTools.CreateErrorJson("nothing selected");
                }

            }
            catch (Exception e)
            {
                Logger.Management("UserBatchDeleteUsers").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Applies one attribute, named by "attr", to every selected user. If "attr" matches no
        /// case, nothing is changed and an empty success object is still returned.
        /// </summary>
        public JObject UserBatchChangeAttribute(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;
            bool currencyFormatUsage = App.Config.CurrencyFormatUsage;

            try
            {
                string type = args.GetStringValue("attr");

                List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                if (bsonIds.Count > 0)
                {
                    // The users are loaded before the switch changes them. The balance cases look
                    // each user up again afterwards, so every activity entry pairs a value read
                    // after the update with one from the objects loaded before it.
                    var usersToChange = DataBase.UserFactory.GetAllForOIDs(bsonIds);

                    switch (type)
                    {
                        case "disable":
                            // Only the exact string "true" counts as true; every other value,
                            // including a missing one, passes false.
                            DataBase.UserFactory.MultipleDisable(execUser, bsonIds, args.GetStringValue("value") == "true");
                            break;

                        case "setDepartment":

                            string strOID = args.GetStringValue("value");
                            // An empty value clears the department for all selected users. An OID
                            // that does not resolve does the same, because department is then
                            // null.
                            IDepartment department = string.IsNullOrEmpty(strOID) ? null : DataBase.DepartmentFactory.FindByOID(DataBase.Oid.Parse(strOID));

                            DataBase.UserFactory.MultipleSetDepartment(execUser, bsonIds, department);
                            break;

                        case "popup_type":
                            PopupType popupType = EnumUtil.Parse<PopupType>(args.GetStringValue("value"));
                            // Popup types are only available on Pro or under the product name
                            // checked here. Otherwise any requested type is replaced by None.
                            if (!App.Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS") popupType = PopupType.None;
                            bool popupMandatory = args.GetStringValue("popup_mandatory") == "true";

                            DataBase.UserFactory.MultipleSetPopupType(execUser, bsonIds, popupType, popupMandatory);
                            break;

                        case "accType":
                            UserAccType accType = EnumUtil.Parse<UserAccType>(args.GetStringValue("value"));
                            // Without Pro, a request for Balance is stored as Protocol. CloudMode
                            // is not considered in this check.
                            if (accType == UserAccType.Balance && !App.Installation.ProVersion) accType = UserAccType.Protocol;

                            DataBase.UserFactory.MultipleSetAccType(execUser, bsonIds, accType);
                            break;
                        case "reduceBalance":
                        case "setBalance":
                        case "addBalance":
                        case "setLimit":
                        case "setWarnLimit":
                            // All five money operations need Pro or cloud and share one parsed
                            // amount. ParseFromRequest turns the request text into the integer
                            // unit the balance fields store.
                            if (!(App.Installation.ProVersion || App.Config.CloudMode))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                            }
                            int intBalance = CurrencyParser.ParseFromRequest(args.GetStringValue("value"), currencyFormatUsage);
                            switch (type)
                            {
                                case "setBalance":
                                    {
                                        DataBase.UserFactory.MultipleSetBalance(execUser, bsonIds, intBalance);
                                        // One activity entry is written per user. The arguments
                                        // are the amount, then the reloaded balance, then the
                                        // balance of the object loaded before the update, the same
                                        // new-then-old order DoChangeBalanceData uses.
                                        foreach (var user in usersToChange)
                                        {
                                            var u = DataBase.UserFactory.FindByOID(user.Oid);
                                            DataBase.ActivityFactory.Create(ActivityType.SetBalance, user, intBalance, u.Balance.Value, user.Balance.Value, execUser);
                                        }
                                    }
                                    break;
                                case "addBalance":
                                    {
                                        DataBase.UserFactory.MultipleAddBalance(execUser, bsonIds, intBalance);
                                        foreach (var user in usersToChange)
                                        {
                                            var u = DataBase.UserFactory.FindByOID(user.Oid);
                                            DataBase.ActivityFactory.Create(ActivityType.AddBalance, user, intBalance, u.Balance.Value, user.Balance.Value, execUser);
                                        }
                                    }
                                    break;
                                case "reduceBalance":
                                    {
                                        DataBase.UserFactory.MultipleReduceBalance(execUser, bsonIds, intBalance);
                                        foreach (var user in usersToChange)
                                        {
                                            var u = DataBase.UserFactory.FindByOID(user.Oid);
                                            DataBase.ActivityFactory.Create(ActivityType.ReduceBalance, user, intBalance, u.Balance.Value, user.Balance.Value, execUser);
                                        }
                                    }
                                    break;
                                case "setLimit":
                                    DataBase.UserFactory.MultipleSetLimit(execUser, bsonIds, intBalance);
                                    break;
                                case "setWarnLimit":
                                    DataBase.UserFactory.MultipleSetWarnLimit(execUser, bsonIds, intBalance);
                                    break;
                            }
                            break;
                        case "disableWarning":
                            if (!(App.Installation.ProVersion || App.Config.CloudMode))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                            }
                            DataBase.UserFactory.MultipleDisableWarning(execUser, bsonIds);
                            break;
                        case "usePrices":
                            if (!(App.Installation.ProVersion || App.Config.CloudMode))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                            }
                            DataBase.UserFactory.MultipleUseSpecificPrices(execUser, bsonIds, args.GetStringValue("value") == "true");
                            break;
                    }

                    // The reply is an empty object for every handled and unhandled attribute
                    // alike; failures only surface through the catch below.
                    return new JObject();
                }
                else
                {
                    return WebTools.CreateErrorJson("nothing selected");
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserBatchChangeAttribute").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Writes the price fields found in the request to all selected users at once. The whole
        /// argument map is passed, and the factory picks the keys it knows.
        /// </summary>
        public JObject UserBatchSetPrices(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                if (!(App.Installation.ProVersion || App.Config.CloudMode))
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
                }
                List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                if (bsonIds.Count > 0)
                {
                    long success = DataBase.UserFactory.MultipleSetSpecificPrices(execUser, bsonIds, args.ToMap());
                    // The factory signals a negative price with -1. That is answered with the
                    // localized negative-price error; any other return value counts as success.
                    if (success == -1)
                    {
                        Logger.Management("UserBatchSetPrices").Error("[{0}] tried to set price to a negative value: '{1}'", execUser, args);
                        return WebTools.CreateErrorJson(Text.GetText("user.panel.accounting.error.negative_price", lang));
                    }
                    return new JObject();
                }
                else
                {
                    return WebTools.CreateErrorJson("nothing selected");
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserBatchSetPrices").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Applies the edit-before-print settings in the request map to every selected user.
        /// </summary>
        public JObject UserBatchChangePrintEwbSettings(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                if (bsonIds.Count > 0)
                {
                    DataBase.UserFactory.MultipleSetPrintEwbSettings(execUser, bsonIds, args.ToMap());

                    return new JObject();
                }
                else
                {
                    return WebTools.CreateErrorJson("nothing selected");
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserBatchChangePrintEwbSettings").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Without Pro or cloud the request is answered with an empty object, exactly like success,
        /// and nothing changes.
        /// </summary>
        public JObject UserBatchChangeProject(WebRequestArguments args)
        {
            try
            {
                if (App.Installation.ProVersion || App.Config.CloudMode)
                {
                    List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                    if (bsonIds.Count > 0)
                    {
                        DataBase.UserFactory.MultipleSetProjectSettings(execUser, bsonIds, args.ToMap());
                    }
                    else
                    {
                        return WebTools.CreateErrorJson("nothing selected");
                    }
                }
                return new JObject();
            }
            catch (Exception e)
            {
                Logger.Management("UserBatchChangeProject").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject UserBatchSetQuotas(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                List<OID> bsonIds = DataBase.UserFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

                if (bsonIds.Count > 0)
                {
                    // The request map goes to MultipleChangeQuota with the final false argument
                    // passed as is.
                    DataBase.UserFactory.MultipleChangeQuota(execUser, bsonIds, args.ToMap(), false);

                    return new JObject();
                }
                else
                {
                    return WebTools.CreateErrorJson("nothing selected");
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserBatchSetQuotas").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Applies role changes to several users. "data" is a JSON object whose "oids" array lists
        /// users. "values" maps role keys to "true", "false" or an empty string. Users that cannot
        /// be found are skipped without a message.
        /// </summary>
        public JObject UserDoBatchChangeRoleSetting(WebRequestArguments args)
        {
            JObject json = new JObject();
            try
            {
                string use = args.GetString("use");
                List<OID> userOids = new List<OID>();
                JObject dataJson = JObject.Parse(args.GetStringValue("data"));
                // Each array element is turned into text and parsed as an OID. One malformed entry
                // throws, and the whole request ends in the catch before any user is changed.
                dataJson["oids"].ToList().ForEach(oid => userOids.Add(DataBase.Oid.Parse(oid.ToString())));

                userOids.ForEach(userOid =>
                {
                    IUser user = DataBase.UserFactory.FindByOID(userOid);
                    if (user != null)
                    {
                        // "values" is parsed again for each user, so its content is identical on
                        // every pass.
                        JObject values = JObject.Parse(args.GetString("values"));
                        values.Properties().Select(p => p.Name).ToList().ForEach(key =>
                        {
                            string value = values[key].ToString();
                            // Empty values are skipped. Keys may use "adminrole_x" or
                            // "adminrole.x", because DoChangeAdminroles turns the first underscore
                            // into a dot. bool.Parse throws on anything other than true or false,
                            // and that ends the request.
                            if (!string.IsNullOrEmpty(value))
                            {
                                DoChangeAdminroles(key, bool.Parse(value), user);
                                Logger.Management("UserDoBatchChangeRoleSetting").Info("[{0}] {1}: {2} => {3}", execUser, user.Name, key, value);
                                // The success message is set only once a change is applied. If
                                // nothing was applied, the reply stays an empty object. Changes
                                // made before a later exception are kept.
                                json = WebTools.CreateSuccessJson(Text.GetText("user.box.change.rolesettings.message.success"));
                            }
                        });
                    }
                });
                return json;
            }
            catch (Exception e)
            {
                // This catch neither logs nor localizes: the full exception text goes back to the
                // client.
                return WebTools.CreateErrorJson(e.ToString());
            }
        }

        /// <summary>
        /// Single-user setting change. The setting name selects a Do* helper, and the helper's
        /// JSON, normally {"value": ...}, is returned as is. The change is logged with the old
        /// name, the setting and the raw value before it is applied.
        /// </summary>
        public JObject UserChangeSetting(WebRequestArguments args)
        {
            Lang lang = App.Config.Language;

            try
            {
                string strUserBsonId = args.GetStringValue("oid");
                string type = args.GetStringValue("name");
                // "name" is read first and "type" is the fallback, so a request may use either
                // argument for the setting name.
                if (string.IsNullOrEmpty(type)) type = args.GetStringValue("type");
                string value = args.GetStringValue("value");

                IUser user = null;

                if (!string.IsNullOrEmpty(strUserBsonId) && (user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(strUserBsonId))) != null)
                {
                    JObject jsonResponse = new JObject();

                    Logger.Management("UserChangeSetting").Info("[{0}] {1}: {2} => {3}", execUser, user.Name, type, value);

                    switch (type)
                    {
                        // General

                        case "activated":
                            jsonResponse = DoDeactivateUser(value, user);
                            break;

                        case "password":
                            jsonResponse = DoChangePassword(value, user);
                            break;

                        case "full_name":
                            jsonResponse = DoChangeFullName(value, user);
                            break;

                        case "pin":
                            jsonResponse = DoChangePin(value, user);
                            break;


                        case "emails_add":
                            // Address lists are parsed with ParseStringList before they reach the
                            // helpers, which work on List<string>.
                            jsonResponse = DoAddEmails(WebRequestArguments.ParseStringList(value), user);
                            break;

                        case "emails_remove":
                            jsonResponse = DoRemoveEmails(WebRequestArguments.ParseStringList(value), user);
                            break;

                        case "homeDir":
                            jsonResponse = DoChangeHomeDir(value, user);
                            break;

                        case "department":
                            jsonResponse = DoChangeDepartment(value, user);
                            break;

                        case "alias_add":
                            jsonResponse = DoAddAlias(value, user);
                            break;

                        case "alias_remove":
                            jsonResponse = DoRemoveAliases(value, user);
                            break;

                        case "card_add":
                            jsonResponse = DoAddCard(value, user);
                            break;

                        case "card_remove":
                            jsonResponse = DoRemoveCards(value, user);
                            break;

                        case "popup_type":
                            jsonResponse = DoChangePopupType(value, user);
                            break;

                        case "popup_mandatory":
                            jsonResponse = DoChangePopupMandatory(value, user);
                            break;

                        case "allow_pin_login":
                            jsonResponse = DoMobileAllowPinLogin(value, user);
                            break;

                        case "is_multi_user":
                            jsonResponse = DoChangeIsMultiUser(value, user);
                            break;

                        // Adminroles

                        case "adminrole.use":
                        case "adminrole.hp":
                        case "adminrole.rules":
                        case "adminrole.select_all":
                        case "adminrole.accounting":
                        case "adminrole.select_none":
                        case "adminrole.departments":
                        case "adminrole.permissions":
                        case "adminrole.solvimex_esf":
                        case "adminrole.mobilePrint":
                        case "adminrole.cashier":
                        case "adminrole.domains":
                        case "adminrole.solvimex":
                        case "adminrole.reports":
                        case "adminrole.general":
                        case "adminrole.load_up":
                        case "adminrole.user":
                        case "adminrole.admin_role_manager":
                        case "adminrole.queues_change_user":
                        case "adminrole.projects":
                        case "adminrole.printers":
                        case "adminrole.touch_on":
                        case "adminrole.queues":
                        case "adminrole.queues_print":
                        case "adminrole.setting_user":
                        case "adminrole.netCardReader":
                        case "adminrole.smart_one":
                        case "adminrole.dashboard":
                        case "adminrole.schedules":
                        case "adminrole.encrypt_record":
                        case "adminrole.readerProfiles":
                            // bool.Parse accepts only true or false strings; anything else throws
                            // and is answered by the catch. After the change the full role object
                            // is added, so the client can redraw toggles that DoChangeAdminroles
                            // switched as dependencies, such as QUEUE when QUEUE_PRINT is granted.
                            jsonResponse = DoChangeAdminroles(type, bool.Parse(value), user);

                            JObject adminroleJson = new JObject();
                            if (App.Installation.ProVersion || App.Config.CloudMode)
                            {
                                List<IRole> roles = user.Roles;
                                adminroleJson = CreateRolesJson(user, roles);

                            }

                            jsonResponse.Add("adminrole", adminroleJson);
                            break;



                        // Accounting

                        case "logging":
                            jsonResponse = DoChangeLogging(value, user);
                            break;

                        case "accounting_type":
                            jsonResponse = DoChangeAccountingType(value, user);
                            break;

                        // Print

                        case "force_mono":
                        case "force_duplex":
                        case "default_mono":
                        case "default_simplex":
                        case "default_duplex":
                        case "force_erasable_blue":
                        case "do_not_print_if_low_paper":
                            // The raw setting name is passed on, because DoChangePrintSettings
                            // uses it to pick the field.
                            jsonResponse = DoChangePrintSettings(type, value, user);
                            break;

                        // Print Edit Before Print

                        case "ewbsettings.ewb_joblist_sort":
                        case "ewbsettings.ewb_keep_default":
                        case "ewbsettings.ewb_directly_to_joblist":
                        case "ewbsettings.workflow_cancel_running":
                        case "ewbsettings.ewb_quick_print":
                        case "ewbsettings.ewb_quick_print_notify":
                        case "ewbsettings.workflow_error_timeout":
                        case "ewbsettings.ewb_keep_editable":
                        case "ewbsettings.ewb_show_print_and_keep_button":
                        case "ewbsettings.workflow_delete_on_logout":
                        case "ewbsettings.workflow_delete_on_error":
                            // The names keep their "ewbsettings." prefix, and DoChangeEwbSettings
                            // matches on the full string.
                            jsonResponse = DoChangeEwbSettings(type, value, user);
                            break;

                        // Projects

                        case "project.use":
                        case "project_skip_if_none":
                        case "project_manual":
                        case "project_add_manual":
                        case "project_required":
                        case "project_manual_subproject":
                            // These names are matched here before the default branch. Otherwise
                            // names like "project_required" would be split at the underscore and
                            // rejected as unknown attributes.
                            jsonResponse = DoChangeProjectSettings(type, value, user);
                            break;

                        // Project membership

                        case "project_add":
                            jsonResponse = DoAddProjects(value, user);
                            break;

                        case "project_remove":
                            jsonResponse = DoRemoveProjects(value, user);
                            break;

                        // Balance editing

                        case "add_balance":
                            jsonResponse = DoAddBalance(value, user);
                            break;

                        case "reduce_balance":
                            jsonResponse = DoReduceBalance(value, user);
                            break;

                        // Names not listed above are checked for the "teamprint." prefix first.
                        // Then the text before the first underscore is used as a group key.
                        default:

                            // Teamprint

                            if (type.StartsWith("teamprint."))
                            {
                                jsonResponse = DoChangeTeamprint(type, value, user);
                            }

                            // Quotas

                            else if (type.IndexOf("_") > 0)
                            {
                                // The name is split at its first underscore: "quota_color" gives
                                // "quota" and "color", and "balance_warn_limit" gives "balance"
                                // and "warn_limit". A name with no underscore, or one starting
                                // with it, matches nothing, and the empty jsonResponse is
                                // returned.
                                int indexOfType = type.IndexOf("_");
                                string typ = type.Substring(0, indexOfType);
                                string sbtype = type.Substring(indexOfType + 1);

                                switch (typ)
                                {
                                    case "quota":
                                        jsonResponse = DoChangeQuota(sbtype, value, user);
                                        break;

                                    case "balance":
                                        jsonResponse = DoChangeBalanceData(sbtype, value, user);
                                        break;

                                    default:
                                        jsonResponse = WebTools.CreateErrorJson("unknown attribute");
                                        break;
                                }
                            }
                            break;
                    }

                    return jsonResponse;
                }

                else
                {
                    Logger.Management("UserChangeSetting").Error("[{0}] unknown user BsonId '{1}'", execUser, strUserBsonId);
                    // Text.GetText is called here without a language argument, unlike most other
                    // messages in this method.
                    return WebTools.CreateErrorJson(Text.GetText("user.panel.user_not_found"));
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserChangeSetting").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }


        // common

        private JObject DoDeactivateUser(string activated, IUser user)
        {
            // Only the exact string "true" activates the user; any other value, including null,
            // deactivates them. The stored value is echoed back.
            user.IsActivated = (activated == "true");
            Logger.Management("DoDeactivateUser").Info("[{0}] user '{1}': {2}", execUser, user.Name, (user.IsActivated) ? "activated" : "deactivated");
            return new JObject { { "value", user.IsActivated } };
        }

        private JObject DoChangeFullName(string fullName, IUser user)
        {
            // Null and empty input are both stored as string.Empty, so the reply never carries
            // null.
            if (string.IsNullOrEmpty(fullName))
            {
                user.Fullname = string.Empty;
                Logger.Management("DoChangeFullName").Info("[{0}] user '{1}': Fullname removed", execUser, user.Name);
            }
            else
            {
                user.Fullname = fullName;
                Logger.Management("DoChangeFullName").Info("[{0}] user '{1}': Fullname > '{2}'", execUser, user.Name, user.Fullname);
            }

            return new JObject { { "value", user.Fullname } };
        }

        /// <summary>
        /// Only internal logins carry a password here. The request value is
        /// "newBase64,confirmBase64", and Base64 text holds no comma, so the split is unambiguous.
        /// </summary>
        private JObject DoChangePassword(string requestValue, IUser user)
        {
            Lang lang = App.Config.Language;

            if (user.Login.Type == LoginType.Internal)
            {
                string newPass = string.Empty;
                string confPass = string.Empty;

                if (!string.IsNullOrEmpty(requestValue))
                {
                    // With RemoveEmptyEntries, an empty confirmation leaves one part only. newPass
                    // then stays empty and the request gets the "empty password" error rather than
                    // "mismatch".
                    string[] values = requestValue.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length == 2)
                    {
                        newPass = values[0];
                        confPass = values[1];
                    }
                }

                if (!string.IsNullOrEmpty(newPass))
                {
                    string password = WebTools.DecodeBase64(newPass);
                    string confirmation = WebTools.DecodeBase64(confPass);

                    if (password == confirmation)
                    {
                        user.Login.Password = password;
                        Logger.Management("DoChangePassword").Info("[{0}] user '{1}': password set/changed", execUser, user.Name);
                        // The stored password is never echoed back; ReplacePassword's masked form
                        // is returned together with the confirmation text.
                        return new JObject { { "value", WebTools.ReplacePassword(user.Login.Password) }, { "message", Text.GetText("user.box.change.pass.message", lang) } };
                    }
                    else
                    {
                        Logger.Management("DoChangePassword").Error("[{0}] passwords don't match", execUser);
                        return WebTools.CreateErrorJson(Text.GetText("user.box.change.pass.match", lang));
                    }
                }
                else
                {
                    Logger.Management("DoChangePassword").Error("[{0}] empty password given", execUser);
                    return WebTools.CreateErrorJson(Text.GetText("user.box.change.pass.empty", lang));
                }
            }
            else
            {
                Logger.Management("DoChangePassword").Error("[{0}] login type of user '{1}({2})' is {3}", execUser, user.Name, user.Oid.ToString(), user.Login.Type.ToString());
                return WebTools.CreateErrorJson("not possible for domain user");
            }
        }

        /// <summary>
        /// Changes the PIN, which must be unique. An empty value deletes it. A non-empty value is
        /// accepted when no user has it or when the user holding it is this user.
        /// </summary>
        private JObject DoChangePin(string newPin, IUser user)
        {
            Lang lang = App.Config.Language;

            JObject res = new JObject();

            string pin = newPin;

            if (string.IsNullOrEmpty(pin))
            {
                // The stored PIN is whatever UpdatePin returns for the requested value; the two
                // flags are passed as is. The reply reports the stored PIN, not the raw request
                // text.
                user.Pin = new Authentication().UpdatePin(user, pin, true, false);
                Logger.Management("DoChangePin").Info("[{0}] user '{1}': pin deleted", execUser, user.Name);
                res.Add("value", user.Pin);
            }
            else
            {
                IUser userWithPin = DataBase.UserFactory.FindByPin(pin);

                if (userWithPin == null || userWithPin.Oid.Equals(user.Oid))
                {
                    user.Pin = new Authentication().UpdatePin(user, pin, true, false);
                    Logger.Management("DoChangePin").Info("[{0}] user '{1}': pin changed", execUser, user.Name);
                    res.Add("value", user.Pin);
                }
                else
                {
                    Logger.Management("DoChangePin").Error("[{0}] pin is already in use", execUser);
                    res = WebTools.CreateErrorJson(string.Format(Text.GetText("user.panel.login.pin.exists", lang), pin));
                    // The error reply also carries the current PIN, so the client can put the
                    // field back to its stored value.
                    res.Add("value", user.Pin);
                    return res;
                }
            }

            return res;
        }

        /// <summary>
        /// Adds email addresses after checking format and uniqueness. An address already used by
        /// any user, including this one, is not added. With several addresses, invalid or taken
        /// ones are silently skipped; with exactly one, the problem is returned as an error.
        /// </summary>
        private JObject DoAddEmails(List<string> uncheckedEmails, IUser user)
        {
            List<string> emailsToAdd = new List<string>();
            foreach (string email in uncheckedEmails)
            {
                if (!string.IsNullOrEmpty(email))
                {
                    try
                    {
                        MailAddress mailAddress = new MailAddress(email);
                        IUser userWithMail = DataBase.UserFactory.FindByMailAddress(mailAddress.Address);

                        if (userWithMail == null)
                        {
                            emailsToAdd.Add(mailAddress.Address);
                        }
                        else if (uncheckedEmails.Count == 1) // Wenn die Funktion von aussen aufgerufen wird kann hier auch JSON-Fehlermeldung kommen
                        {
                            return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.add.email.in.use2"), email, userWithMail.Name));
                        }
                    }
                    catch
                    {
                        // The bare catch covers the lookup as well as parsing. With a single
                        // address any failure becomes the format error; with several, that address
                        // is just left out.
                        if (uncheckedEmails.Count == 1)
                        {
                            return WebTools.CreateErrorJson(Text.GetText("index.error.email.format"));
                        }
                    }
                }
            }

            if (emailsToAdd.Count > 0)
            {
                user.AddEmails(emailsToAdd);
            }

            // Both the address list and the unconfirmed list are returned, because AddEmails may
            // affect either.
            return new JObject { { "value", new JArray(user.EmailAddresses) }, { "unconfirmed_emails", new JArray(user.UnconfirmedEmails) } };
        }

        /// <summary>
        /// Removes the listed addresses and returns both lists. Any removed address is also
        /// filtered out of the unconfirmed list in the reply, so it no longer shows as pending.
        /// </summary>
        private JObject DoRemoveEmails(List<string> emails, IUser user)
        {
            if (emails.Count > 0)
            {
                user.RemoveEmails(emails);
            }

            List<string> unconfirmedEmails = user.UnconfirmedEmails;
            foreach (string email in emails)
            {
                if (user.UnconfirmedEmails.Contains(email))
                {
                    unconfirmedEmails.RemoveAll(item => item == email);
                }
            }

            return new JObject { { "value", new JArray(user.EmailAddresses) }, { "unconfirmed_emails", new JArray(unconfirmedEmails) } };
        }

        private JObject DoChangeHomeDir(string homeDir, IUser user)
        {
            // An empty or null value clears the home directory to string.Empty.
            if (string.IsNullOrEmpty(homeDir))
            {
                user.HomeDirectory = string.Empty;
                Logger.Management("DoChangeHomeDir").Info("[{0}] user '{1}': HomeDirectory removed", execUser, user.Name);
            }
            else
            {
                user.HomeDirectory = homeDir;
                Logger.Management("DoChangeHomeDir").Info("[{0}] user '{1}': HomeDirectory > '{2}'", execUser, user.Name, user.HomeDirectory);
            }

            return new JObject { { "value", user.HomeDirectory } };
        }

        /// <summary>
        /// An empty value and an OID that does not resolve both end up clearing the department. The
        /// reply value is then an empty string.
        /// </summary>
        private JObject DoChangeDepartment(string department, IUser user)
        {
            IDepartment dep = null;
            if (!string.IsNullOrEmpty(department)) dep = DataBase.DepartmentFactory.FindByOID(DataBase.Oid.Parse(department));

            if (dep == null)
            {
                user.SetDepartment(null);
                Logger.Management("DoChangeDepartment").Info("[{0}] user '{1}': Department removed", execUser, user.Name);
                return new JObject { { "value", string.Empty } };
            }
            else
            {
                user.SetDepartment(dep);
                Logger.Management("DoChangeDepartment").Info("[{0}] user '{1}': Department > '{2}'", execUser, user.Name, user.DepartmentName);
                // The reply carries the department OID, not its name, matching the "department"
                // key of UserGetUser.
                return new JObject { { "value", user.DepartmentId.ToString() } };
            }
        }

        private JObject DoMobileAllowPinLogin(string allowed, IUser user)
        {
            // Only "true" allows mobile PIN login.
            user.AllowMobilePinLogin = (allowed == "true");
            Logger.Management("DoMobileAllowPinLogin").Info("[{0}] user '{1}': {2}", execUser, user.Name, (user.AllowMobilePinLogin) ? "allowed" : "not allowed");
            return new JObject { { "value", user.AllowMobilePinLogin } };
        }
        private JObject DoChangeIsMultiUser(string isMultiUserString, IUser user)
        {
            // ParseBool falls back to false on unreadable input, which counts as a request to
            // switch multi-user off.
            bool isMU = WebRequestArguments.ParseBool(isMultiUserString, false);

            // Switching multi-user off is refused while any stored copy OID still resolves to a
            // user. The unchanged value is returned without an error, so the client's checkbox
            // snaps back.
            if (!isMU && DataBase.UserFactory.GetAllForOIDs(user.MultiUserCopies).Any())
            {
                return new JObject { { "value", user.IsMultiUser } };
            }

            user.IsMultiUser = isMU;
            Logger.Management("DoChangeIsMultiUser").Info("[{0}] user '{1}': {2}", execUser, user.Name, user.IsMultiUser ? "is multi user" : "isn't multi user");
            return new JObject { { "value", user.IsMultiUser } };
        }

        /// <summary>
        /// Adds one alias, which must not already be any user's name, alias or UPN. An empty alias,
        /// or one this user already has, returns the current list without a change.
        /// </summary>
        private JObject DoAddAlias(string alias, IUser user)
        {
            Lang lang = App.Config.Language;

            if (!string.IsNullOrEmpty(alias))
            {
                if (!user.Aliases.Contains(alias))
                {
                    // The lookup covers names, aliases and UPNs of all users. A match on another
                    // user's login name blocks the alias too; the second argument is passed as is.
                    IUser userWithNameOrAliasOrUpn = DataBase.UserFactory.FindByNameOrAliasOrUpn(alias, true);

                    if (userWithNameOrAliasOrUpn == null)
                    {
                        Logger.Management("DoAddAlias").Info("[{0}] user '{1}': AddAlias '{2}'", execUser, user.Name, alias);
                        user.AddAlias(alias);
                    }
                    else
                    {
                        Logger.Management("DoAddAlias").Error("[{0}] user '{1}': alias '{2}' is already in use by user '{3}'", execUser, user.Name, alias, userWithNameOrAliasOrUpn.Name);
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.add.alias.in.use", lang), alias));
                    }
                }
            }

            return new JObject { { "value", new JArray(user.Aliases) } };
        }

        private JObject DoRemoveAliases(string strAliases, IUser user)
        {
            // Aliases arrive in bracket form such as "[a][b]". Splitting on both '[' and ']' and
            // dropping empty pieces gives "a" and "b". A null string throws, and that is answered
            // by UserChangeSetting's catch.
            string[] aliases = strAliases.Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            user.RemoveAliases(aliases);
            Logger.Management("DoRemoveAliases").Info("[{0}] user '{1}': remove aliases '{2}'", execUser, user.Name, string.Join("', '", aliases));
            return new JObject { { "value", new JArray(user.Aliases) } };
        }

        /// <summary>
        /// Adds one card number unless another user owns it. Ownership is compared by user name. If
        /// the card already belongs to this user, nothing is added and the current list is
        /// returned.
        /// </summary>
        private JObject DoAddCard(string card, IUser user)
        {
            Lang lang = App.Config.Language;

            if (!string.IsNullOrEmpty(card))
            {
                IUser userWithCard = DataBase.UserFactory.FindByCardNumber(card);

                if (userWithCard != null && user.Name != userWithCard.Name)
                {
                    Logger.Management("DoAddCard").Error("[{0}] user '{1}': card '{2}' is already in use by user '{3}'", execUser, user.Name, card, userWithCard.Name);
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.add.card.in.use", lang), card));
                }
                else if (userWithCard == null)
                {
                    user.AddCardNumber(card);
                    Logger.Management("DoAddCard").Info("[{0}] user '{1}': AddCardNumber '{2}'", execUser, user.Name, card);
                }

                return new JObject { { "value", new JArray(user.CardNumbers.Select(c => c.Card)) } };
            }
            else
            {
                return WebTools.CreateErrorJson("empty card number");
            }
        }

        private JObject DoRemoveCards(string strCards, IUser user)
        {
            // Uses the same bracket format as aliases: "[c1][c2]" becomes two cards, and each is
            // removed on its own.
            string[] cards = strCards.Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string card in cards)
            {
                user.RemoveCardNumber(card);
            }

            Logger.Management("DoRemoveCards").Info("[{0}] user '{1}': remove cards '{2}'", execUser, user.Name, string.Join("', '", cards));
            return new JObject { { "value", new JArray(user.CardNumbers.Select(c => c.Card)) } };
        }

        private JObject DoChangePopupType(string value, IUser user)
        {
            // Popup types need Pro or the product name checked here. Otherwise an error is
            // returned and nothing changes.
            if (!App.Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS")
            {
                Lang lang = App.Config.Language;

                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
            }

            user.PopupType = EnumUtil.Parse<PopupType>(value);

            // Choosing any type other than None also makes the popup mandatory, replacing the
            // previous mandatory setting. DoChangePopupMandatory can clear it afterwards.
            if (user.PopupType == PopupType.None)
            {
                user.PopupMandatory = false;
            }
            else
            {
                user.PopupMandatory = true;
            }

            Logger.Management("DoChangePopupType").Info("[{0}] user '{1}' popup type: {2} popup mandatory: {3}", execUser, user.Name, user.PopupType.ToString(), user.PopupMandatory);
            return new JObject { { "value", user.PopupType.ToString() } };
        }

        private JObject DoChangePopupMandatory(string value, IUser user)
        {
            // Only "true" sets the popup mandatory flag. It does not check the popup type.
            user.PopupMandatory = (value == "true");
            Logger.Management("DoChangePopupMandatory").Info("[{0}] user '{1}' popup mandatory: {2}", execUser, user.Name, user.PopupMandatory);
            return new JObject { { "value", user.PopupMandatory } };
        }

        // adminroles

        private JObject DoChangeAdminroles(string type, bool enabled, IUser user)
        {
            // Batch requests send names like "adminrole_queues_print". The regex replaces only the
            // first underscore, giving "adminrole.queues_print", so the rest of the name keeps its
            // underscores.
            if (type.StartsWith("adminrole_"))
            {
                Regex rgx = new Regex(Regex.Escape("_"));
                type = rgx.Replace(type, ".", 1);
            }
            // The role list is read once here and passed to every ChangeAndGetValue call for this
            // request.
            List<IRole> roleSettings = user.Roles;

            switch (type)
            {
                case "adminrole.use":
                    // "use" only sets the HasAdminRole flag; the individual roles stay as they
                    // are.
                    user.HasAdminRole = enabled;
                    return new JObject { { "value", user.HasAdminRole } };
                // select_all grants or revokes every role that applies to the deployment.
                // CloudMode decides between cloud-only roles (HP, TOUCH_ON, SMART_ONE,
                // PRICE_LINES, SNMP_TABLE) and on-premise roles (QUEUE_PRINT, PRINTERS, LOAD_UP).
                // The product check decides a few more. The reply value is always true, whether
                // roles were granted or revoked.
                case "adminrole.select_all":
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ADMIN_ROLE_MANAGER);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.USER);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DEPARTMENT);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PERMISSIONS);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PROJECT);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DOMAIN);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE);
                    if (App.Config.CloudMode != true) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE_PRINT);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE_CHANGE_USER);
                    if (App.Application.CSProduct == CSProduct.MOPS) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SOLVIMEX);
                    if (App.Application.CSProduct == CSProduct.MOPS) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SOLVIMEX_ESF);
                    if (App.Config.CloudMode) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.HP);
                    if (App.Config.CloudMode != true) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PRINTERS);
                    if (App.Config.CloudMode != true && App.Application.CSProduct == CSProduct.MOPS) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.NETCARD_READER);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.MOBILE_PRINT);
                    if (App.Config.CloudMode) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.TOUCH_ON);
                    if (App.Config.CloudMode) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SMART_ONE);
                    if (App.Config.CloudMode != true) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.LOAD_UP);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.REPORTS);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ACCOUNTING);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.GENERAL);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SETTING_USER);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DASHBOARD);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SCHEDULES);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.RULES);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.READER_PROFILES);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.CASHIER);
                    ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ENCRYPT_RECORD);
                    if (App.Config.CloudMode) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PRICE_LINES);
                    if (App.Config.CloudMode) ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SNMP_TABLE);
                    Logger.Management("DoChangeAdminroles").Info("[{0}] user '{1}': adminrole.select_all > '{2}'", execUser, user.Name, enabled);
                    return new JObject { { "value", true } };
                case "adminrole.user":
                    // ADMIN_ROLE_MANAGER depends on USER. Revoking USER also revokes the manager
                    // role, and granting the manager role below grants USER first.
                    if (!enabled) ChangeAndGetValue(user, roleSettings, false, AdminRole.ADMIN_ROLE_MANAGER);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.USER) } };
                case "adminrole.admin_role_manager":
                    if (enabled) ChangeAndGetValue(user, roleSettings, true, AdminRole.USER);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ADMIN_ROLE_MANAGER) } };
                case "adminrole.cashier":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.CASHIER) } };
                case "adminrole.departments":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DEPARTMENT) } };
                case "adminrole.permissions":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PERMISSIONS) } };
                case "adminrole.projects":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PROJECT) } };
                case "adminrole.domains":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DOMAIN) } };
                case "adminrole.queues":
                    // QUEUE_PRINT and QUEUE_CHANGE_USER depend on QUEUE. Revoking QUEUE revokes
                    // both, and granting either one grants QUEUE.
                    if (!enabled)
                    {
                        ChangeAndGetValue(user, roleSettings, false, AdminRole.QUEUE_PRINT);
                        ChangeAndGetValue(user, roleSettings, false, AdminRole.QUEUE_CHANGE_USER);
                    }
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE) } };
                case "adminrole.queues_print":
                    if (enabled) ChangeAndGetValue(user, roleSettings, true, AdminRole.QUEUE);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE_PRINT) } };
                case "adminrole.queues_change_user":
                    if (enabled) ChangeAndGetValue(user, roleSettings, true, AdminRole.QUEUE);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.QUEUE_CHANGE_USER) } };
                case "adminrole.printers":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.PRINTERS) } };
                case "adminrole.solvimex":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SOLVIMEX) } };
                case "adminrole.solvimex_esf":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SOLVIMEX_ESF) } };
                case "adminrole.hp":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.HP) } };
                case "adminrole.netCardReader":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.NETCARD_READER) } };
                case "adminrole.mobilePrint":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.MOBILE_PRINT) } };
                case "adminrole.touch_on":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.TOUCH_ON) } };
                case "adminrole.smart_one":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SMART_ONE) } };
                case "adminrole.reports":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.REPORTS) } };
                case "adminrole.accounting":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ACCOUNTING) } };
                case "adminrole.general":
                    // ENCRYPT_RECORD depends on GENERAL. Revoking GENERAL revokes it, and granting
                    // ENCRYPT_RECORD grants GENERAL.
                    if (!enabled) ChangeAndGetValue(user, roleSettings, false, AdminRole.ENCRYPT_RECORD);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.GENERAL) } };
                case "adminrole.setting_user":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SETTING_USER) } };
                case "adminrole.encrypt_record":
                    if (enabled) ChangeAndGetValue(user, roleSettings, true, AdminRole.GENERAL);
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.ENCRYPT_RECORD) } };
                case "adminrole.dashboard":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.DASHBOARD) } };
                case "adminrole.schedules":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.SCHEDULES) } };
                case "adminrole.rules":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.RULES) } };
                case "adminrole.readerProfiles":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.READER_PROFILES) } };
                case "adminrole.load_up":
                    return new JObject { { "value", ChangeAndGetValue(user, roleSettings, enabled, AdminRole.LOAD_UP) } };
                default:
                    return WebTools.CreateErrorJson("unknown attribute");
            }
        }

        /// <summary>
        /// Adds the role only when it is missing and enabled is true, and removes it only when it
        /// is present and enabled is false. The reply is the state read from user.Roles afterwards.
        /// The non-short-circuit &amp; gives the same result as &amp;&amp; here, because both
        /// operands are plain bools.
        /// </summary>
        public bool ChangeAndGetValue(IUser user, List<IRole> roleSettings, bool enabled, AdminRole adminRole)
        {
            if (!(TestForExistingRole(roleSettings, adminRole) == true) & enabled == true)
            {
                user.AddAdminRole(adminRole);
            }
            if (TestForExistingRole(roleSettings, adminRole) == true && enabled == false)
            {
                user.RemoveAdminRole(adminRole);
            }

            // Reassigning the parameter does not change the caller's variable. Only the result of
            // this call is based on the refreshed role list.
            roleSettings = user.Roles;
            return TestForExistingRole(roleSettings, adminRole);
        }

        /// <summary>
        /// Same scan as ContainsRole: true at the first RoleName match, false for an empty list.
        /// </summary>
        public bool TestForExistingRole(List<IRole> roleSettings, AdminRole adminRole)
        {
            foreach (IRole role in roleSettings)
            {
                if (role.RoleName == adminRole) return true;
            }
            return false;
        }

        // accounting

        private JObject DoChangeLogging(string value, IUser user)
        {
            // "true" sets Protocol. Any other value sets None, whatever the previous type was, so
            // a Balance or Quota user also becomes None. Only switching on is logged.
            if (value == "true")
            {
                user.AccountingType = UserAccType.Protocol;
                Logger.Management("DoChangeLogging").Info("[{0}] user '{1}': AccountingType > '{2}'", execUser, user.Name, user.AccountingType);
                return new JObject { { "value", true } };
            }
            else
            {
                user.AccountingType = UserAccType.None;
                return new JObject { { "value", false } };
            }
        }

        private JObject DoChangeAccountingType(string value, IUser user)
        {
            Lang lang = App.Config.Language;

            // The requested type is parsed from its enum name.
            UserAccType newAccType = EnumUtil.Parse<UserAccType>(value);

            if (!(newAccType == UserAccType.Balance && !App.Installation.ProVersion))  // hack for AccType version MOPS and Balance is selected
            {
                user.AccountingType = newAccType;
                Logger.Management("DoChangeAccountingType").Info("[{0}] user '{1}': AccountingType > '{2}'", execUser, user.Name, user.AccountingType);
            }

            // The reply reports the type actually stored, so when a Balance request was ignored
            // the client sees the previous type again.
            JObject res = new JObject();
            res.Add("acc_type", user.AccountingType.ToString());
            res.Add("acc_type_text", Text.GetText("user.panel.accounting.type." + user.AccountingType, lang));

            // Full balance data is added only when the stored type is Balance and ProVersion is
            // set; CloudMode alone does not qualify here. Cloud installations also get the list of
            // price tables.
            if (user.AccountingType == UserAccType.Balance && App.Installation.ProVersion)
            {
                bool currencyFormatUsage = App.Config.CurrencyFormatUsage;
                CurrencyBuilder cb = new CurrencyBuilder();
                res.Add("balance", cb.Create(user.Balance.Value, currencyFormatUsage));
                res.Add("limit", cb.Create(user.Balance.Limit, currencyFormatUsage));
                res.Add("warning", user.Balance.Warning);
                res.Add("warn_limit", cb.Create(user.Balance.WarnLimit, currencyFormatUsage));
                res.Add("use_ebx_prices", user.Balance.UseEbxPrices);
                JArray priceData = new JArray();
                foreach (KeyValuePair<string, int> kvPair in user.Balance.Prices.GetAllPrices())
                {
                    priceData.Add(new JObject { { "name", kvPair.Key }, { "text", Text.GetText("user.panel.accounting.prices." + kvPair.Key, lang) }, { "value", cb.Create(kvPair.Value, currencyFormatUsage) } });
                }
                res.Add("prices", priceData);

                if (App.Config.CloudMode)
                {
                    IEnumerable<JObject> pricetables = DataBase.PriceTableFactory.GetAllPriceTables().Select(price_table => new JObject { { "oid", price_table.Oid.ToString() }, { "name", price_table.Name } });

                    res.Add("price_tables", new JArray(pricetables));
                }
            }
            else if (user.AccountingType == UserAccType.Quota)
            {
                JArray quotaData = new JArray();
                foreach (KeyValuePair<string, int?> kvPair in user.Quota.GetAllQuotas())
                {
                    quotaData.Add(new JObject { { "name", kvPair.Key }, { "enabled", kvPair.Value.HasValue }, { "text", Text.GetText("user.panel.accounting.quota." + kvPair.Key, lang) }, { "value", kvPair.Value } });
                }
                res.Add("quotas", quotaData);
            }
            else if (user.AccountingType == UserAccType.QuotaAndBalance)
            {
                JArray quotaData = new JArray();
                quotaData.Add(new JObject { { "name", "total" }, { "enabled", user.Quota.Total.HasValue }, { "text", Text.GetText("user.panel.accounting.quota.total", lang) }, { "value", user.Quota.Total } });

                bool currencyFormatUsage = App.Config.CurrencyFormatUsage;
                CurrencyBuilder cb = new CurrencyBuilder();
                res.Add("balance", cb.Create(user.Balance.Value, currencyFormatUsage));
                res.Add("limit", cb.Create(user.Balance.Limit, currencyFormatUsage));
                res.Add("warning", user.Balance.Warning);
                res.Add("warn_limit", cb.Create(user.Balance.WarnLimit, currencyFormatUsage));
                res.Add("use_ebx_prices", user.Balance.UseEbxPrices);
                JArray priceData = new JArray();
                foreach (KeyValuePair<string, int> kvPair in user.Balance.Prices.GetAllPrices())
                {
                    priceData.Add(new JObject { { "name", kvPair.Key }, { "text", Text.GetText("user.panel.accounting.prices." + kvPair.Key, lang) }, { "value", cb.Create(kvPair.Value, currencyFormatUsage) } });
                }

                res.Add("quotas", quotaData);
                res.Add("prices", priceData);
            }

            // Unlike most helpers, the whole section object is nested under "value", so the client
            // can rebuild the accounting panel from one reply.
            return new JObject { { "value", res } };
        }

        /// <summary>
        /// Sets one quota field from a request value. An integer sets a limit, "true" enables it at
        /// 0, and anything else such as "false" switches it off (null). Examples: "250" gives 250,
        /// "true" gives 0, "false" gives null. Users with other accounting types are not changed
        /// and get 0 back.
        /// </summary>
        private JObject DoChangeQuota(string subtype, string stringValue, IUser user)
        {
            int? result = 0;

            if (user.AccountingType == UserAccType.Quota)
            {
                int intValue = 0;
                bool isInt = int.TryParse(stringValue, out intValue);

                int? bsonValue = !isInt ?
                    stringValue == "true" ? 0 : default(int?) :
                    intValue;

                // An unknown subtype changes nothing: result stays 0, and the log line below is
                // still written.
                switch (subtype)
                {
                    case "total":
                        user.Quota.Total = bsonValue;
                        result = user.Quota.Total;
                        break;
                    case "color":
                        user.Quota.Color = bsonValue;
                        result = user.Quota.Color;
                        break;
                    case "print":
                        user.Quota.Print = bsonValue;
                        result = user.Quota.Print;
                        break;
                    case "copy":
                        user.Quota.Copy = bsonValue;
                        result = user.Quota.Copy;
                        break;
                    case "scan":
                        user.Quota.Scan = bsonValue;
                        result = user.Quota.Scan;
                        break;
                    case "fax":
                        user.Quota.Fax = bsonValue;
                        result = user.Quota.Fax;
                        break;
                }

                // The log shows the number for integer input, "off" when the quota was cleared,
                // and "on" when "true" enabled it at 0.
                string strQuota = isInt ? bsonValue.ToString() : !bsonValue.HasValue ? "off" : "on";
                Logger.Management("DoChangeQuota").Info("[{0}] user '{1}': Quota '{2}' > {3}", execUser, user.Name, subtype, strQuota);
            }
            else if (user.AccountingType == UserAccType.QuotaAndBalance)
            {
                int intValue = 0;
                // For QuotaAndBalance only the total can be set, so the subtype is ignored and
                // every quota name writes Total with the same parsing rules as above.
                int? bsonValue = !int.TryParse(stringValue, out intValue) ?
                    stringValue == "true" ? 0 : default(int?) :
                    intValue;
                user.Quota.Total = bsonValue;
                result = user.Quota.Total;
            }

            return new JObject { { "value", result } };
        }

        /// <summary>
        /// Changes one balance-related field for Balance or QuotaAndBalance users on Pro or cloud
        /// installations. The subtype is first sorted into a toggle (warning or prices), a money
        /// amount (balance, limit, warn_limit) or a per-page price. Anything else is answered with
        /// an invalid-attribute error.
        /// </summary>
        private JObject DoChangeBalanceData(string subtype, string stringValue, IUser user)
        {
            Lang lang = App.Config.Language;
            bool currencyFormatUsage = App.Config.CurrencyFormatUsage;

            if (!(App.Installation.ProVersion || App.Config.CloudMode))
            {
                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
            }

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                JObject res = new JObject();
                bool bWarning = false;
                bool bPrice = false;
                bool number = false;


                switch (subtype)
                {
                    case "balance":
                    case "limit":
                    case "warn_limit":
                        number = true;
                        break;
                    case "warning":
                    case "prices":
                        bWarning = true;
                        break;
                    case "scan_color":
                    case "scan_black":
                    case "full_color_small":
                    case "full_color_large":
                    case "twin_color_small":
                    case "twin_color_large":
                    case "black_small":
                    case "black_large":
                    case "erasable_blue_small":
                    case "erasable_blue_large":
                        bPrice = true;
                        break;
                }


                if (bWarning)
                {
                    switch (subtype)
                    {
                        case "warning":
                            user.Balance.Warning = (stringValue == "true");
                            res.Add("value", user.Balance.Warning);
                            break;
                        case "prices":
                            // The subtype "prices" switches UseEbxPrices; it does not change any
                            // price value.
                            user.Balance.UseEbxPrices = (stringValue == "true");
                            res.Add("value", user.Balance.UseEbxPrices);
                            break;
                    }
                }
                else if (number)
                {
                    // The request text is parsed into the integer currency unit that the balance
                    // fields store.
                    int CurrencyToSet = CurrencyParser.ParseFromRequest(stringValue, currencyFormatUsage);
                    CurrencyBuilder currencyBuilder = new CurrencyBuilder();
                    switch (subtype)
                    {
                        case "balance":
                            // The old balance is captured before SetBalance, so the activity entry
                            // can record the requested amount, the new balance and the old one, in
                            // that order.
                            int oldBalance = user.Balance.Value;
                            user.SetBalance(CurrencyToSet);
                            DataBase.ActivityFactory.Create(ActivityType.SetBalance, user, CurrencyToSet, user.Balance.Value, oldBalance, execUser);
                            res.Add("value", currencyBuilder.Create(user.Balance.Value, currencyFormatUsage));
                            break;
                        case "limit":
                            user.Balance.Limit = CurrencyToSet;
                            res.Add("value", currencyBuilder.Create(user.Balance.Limit, currencyFormatUsage));
                            break;
                        case "warn_limit":
                            user.Balance.WarnLimit = CurrencyToSet;
                            res.Add("value", currencyBuilder.Create(user.Balance.WarnLimit, currencyFormatUsage));
                            break;
                    }
                }
                else if (bPrice)
                {
                    int CurrencyToSet = CurrencyParser.ParseFromRequest(stringValue, currencyFormatUsage);

                    // Per-page prices must not be negative and are rejected before any field is
                    // written. Balance, limit and warn limit go through a different branch without
                    // this check.
                    if (CurrencyToSet < 0)
                    {
                        Logger.Management("DoChangeBalanceData").Error("[{0}] prevented to set price '{1}' to a negative value '{2}'", execUser, subtype, CurrencyToSet);
                        return WebTools.CreateErrorJson(Text.GetText("user.panel.accounting.error.negative_price", lang));
                    }

                    switch (subtype)
                    {
                        case "full_color_small":
                            user.Balance.Prices.FullColorSmall = CurrencyToSet;
                            break;
                        case "full_color_large":
                            user.Balance.Prices.FullColorLarge = CurrencyToSet;
                            break;
                        case "twin_color_small":
                            user.Balance.Prices.TwinColorSmall = CurrencyToSet;
                            break;
                        case "twin_color_large":
                            user.Balance.Prices.TwinColorLarge = CurrencyToSet;
                            break;
                        case "black_small":
                            user.Balance.Prices.BlackSmall = CurrencyToSet;
                            break;
                        case "black_large":
                            user.Balance.Prices.BlackLarge = CurrencyToSet;
                            break;
                        case "erasable_blue_large":
                            user.Balance.Prices.ErasableBlueLarge = CurrencyToSet;
                            break;
                        case "erasable_blue_small":
                            user.Balance.Prices.ErasableBlueSmall = CurrencyToSet;
                            break;
                        case "scan_color":
                            user.Balance.Prices.ScanColor = CurrencyToSet;
                            break;
                        case "scan_black":
                            user.Balance.Prices.ScanBlack = CurrencyToSet;
                            break;
                    }
                    CurrencyBuilder currencyBuilder = new CurrencyBuilder();
                    // The reply echoes the parsed request amount rather than reading the price
                    // field back.
                    res.Add("value", currencyBuilder.Create(CurrencyToSet, currencyFormatUsage));
                }
                else
                {
                    Logger.Management("DoChangeBalanceData").Info("[{0}] user '{1}': could not find balance attribute '{2}'", execUser, user.Name, subtype);
                    return WebTools.CreateErrorJson("Received invalid attribute name");
                }

                // All successful branches end here, so the logged value is the same one sent to
                // the client.
                Logger.Management("DoChangeBalanceData").Info("[{0}] user '{1}': Balance '{2}' > '{3}'", execUser, user.Name, subtype, res["value"]);
                return res;
            }

            Logger.Management("DoChangeBalanceData").Info("[{0}] user '{1}': does not use balance", execUser, user.Name);
            return WebTools.CreateErrorJson("User doesn't use balance as accounting type");
        }

        /// <summary>
        /// Only ProVersion qualifies here; CloudMode is not checked, unlike DoChangeBalanceData.
        /// The activity entry records the amount, the new balance and the old balance.
        /// </summary>
        private JObject DoAddBalance(string value, IUser user)
        {
            bool currencyFormatUsage = App.Config.CurrencyFormatUsage;

            if (!App.Installation.ProVersion)
            {
                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", App.Config.Language));
            }
            int toAdd = CurrencyParser.ParseFromRequest(value, currencyFormatUsage);
            int oldValue = user.Balance.Value;
            user.AddBalance(toAdd);
            DataBase.ActivityFactory.Create(ActivityType.AddBalance, user, toAdd, user.Balance.Value, oldValue, execUser);
            return new JObject { { "value", new CurrencyBuilder().Create(user.Balance.Value, currencyFormatUsage) } };
        }

        /// <summary>
        /// Mirrors DoAddBalance with ReduceBalance, including the same Pro-only check and activity
        /// order.
        /// </summary>
        private JObject DoReduceBalance(string value, IUser user)
        {
            bool currencyFormatUsage = App.Config.CurrencyFormatUsage;

            if (!App.Installation.ProVersion)
            {
                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", App.Config.Language));
            }
            int toReduce = CurrencyParser.ParseFromRequest(value, currencyFormatUsage);
            int oldValue = user.Balance.Value;
            user.ReduceBalance(toReduce);
            DataBase.ActivityFactory.Create(ActivityType.ReduceBalance, user, toReduce, user.Balance.Value, oldValue, execUser);
            return new JObject { { "value", new CurrencyBuilder().Create(user.Balance.Value, currencyFormatUsage) } };
        }

        // print

        private JObject DoChangePrintSettings(string type, string value, IUser user)
        {
            // Each print flag is parsed with ParseBool, which defaults to false, and echoed under
            // "on". Default duplex and default simplex exclude each other: turning one on clears
            // the other, while turning one off leaves the other unchanged.
            switch (type)
            {
                case "force_duplex":
                    user.ForceDuplex = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.ForceDuplex } };
                case "default_duplex":
                    user.DefaultDuplex = WebRequestArguments.ParseBool(value, false);
                    if (user.DefaultDuplex)
                    {
                        user.DefaultSimplex = false;
                    }
                    return new JObject { { "on", user.DefaultDuplex } };
                case "default_simplex":
                    user.DefaultSimplex = WebRequestArguments.ParseBool(value, false);
                    if (user.DefaultSimplex)
                    {
                        user.DefaultDuplex = false;
                    }
                    return new JObject { { "on", user.DefaultSimplex } };
                case "force_mono":
                    user.ForceMono = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.ForceMono } };
                case "default_mono":
                    user.DefaultMono = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.DefaultMono } };
                case "force_erasable_blue":
                    user.ForceErasableBlue = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.ForceErasableBlue } };
                case "do_not_print_if_low_paper":
                    user.DoNotPrintIfLowPaper = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.DoNotPrintIfLowPaper } };
            }

            return WebTools.CreateErrorJson("unknown attribute");
        }

        // edit before print

        private JObject DoChangeEwbSettings(string type, string value, IUser user)
        {
            // Applies one edit-before-print setting. Some settings are coupled: quick print on
            // clears keep-after-printing default; delete-on-logout off clears cancel-running;
            // cancel-running on forces delete-on-logout on. The client has to reread the other
            // toggles after such a change.
            switch (type)
            {
                case "ewbsettings.ewb_directly_to_joblist":
                    user.Ewb.DirectlyToJoblist = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.DirectlyToJoblist } };
                case "ewbsettings.ewb_quick_print":
                    user.Ewb.QuickPrint = WebRequestArguments.ParseBool(value, false);
                    if (user.Ewb.QuickPrint)
                    {
                        user.Ewb.KeepJobsAfterPrintingDefault = false;
                    }
                    return new JObject { { "on", user.Ewb.QuickPrint } };
                case "ewbsettings.ewb_quick_print_notify":
                    user.Ewb.QuickPrintNotify = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.QuickPrintNotify } };
                case "ewbsettings.ewb_keep_default":
                    user.Ewb.KeepJobsAfterPrintingDefault = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.KeepJobsAfterPrintingDefault } };
                case "ewbsettings.ewb_keep_editable":
                    user.Ewb.KeepJobsAfterPrintingUserEditable = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.KeepJobsAfterPrintingUserEditable } };
                case "ewbsettings.ewb_show_print_and_keep_button":
                    user.Ewb.ShowPrintAndKeepButton = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.ShowPrintAndKeepButton } };
                case "ewbsettings.ewb_joblist_sort":
                    // An unrecognised sort name falls back to DateTimeDesc, so a stored sort value
                    // is always set.
                    user.Ewb.JoblistSort = EnumUtil.Parse<EwbJoblistSort>(value, EwbJoblistSort.DateTimeDesc);
                    return new JObject { { "value", user.Ewb.JoblistSort.ToString() } };
                case "ewbsettings.workflow_delete_on_logout":
                    user.Ewb.WorkflowDeleteOnLogout = WebRequestArguments.ParseBool(value, false);
                    if (user.Ewb.WorkflowDeleteOnLogout == false)
                    {
                        user.Ewb.WorkflowCancelRunning = false;
                    }
                    return new JObject { { "on", user.Ewb.WorkflowDeleteOnLogout } };
                case "ewbsettings.workflow_cancel_running":
                    user.Ewb.WorkflowCancelRunning = WebRequestArguments.ParseBool(value, false);
                    if (user.Ewb.WorkflowCancelRunning == true)
                    {
                        user.Ewb.WorkflowDeleteOnLogout = true;
                    }
                    return new JObject { { "on", user.Ewb.WorkflowCancelRunning } };
                case "ewbsettings.workflow_delete_on_error":
                    user.Ewb.WorkflowDeleteOnError = WebRequestArguments.ParseBool(value, false);
                    return new JObject { { "on", user.Ewb.WorkflowDeleteOnError } };
                case "ewbsettings.workflow_error_timeout":
                    // The timeout is parsed as an integer with a default of 0 and, like the flags,
                    // is echoed under "on".
                    user.Ewb.WorkflowErrorTimeout = WebRequestArguments.ParseInt(value, 0);
                    return new JObject { { "on", user.Ewb.WorkflowErrorTimeout } };
            }

            return WebTools.CreateErrorJson("unknown attribute");
        }

        // projects

        private JObject DoChangeProjectSettings(string type, string value, IUser user)
        {
            // The value is parsed to bool once, before the switch, and the changes are made on the
            // user's ProjectSettings object. "project.use" is the one name spelled with a dot,
            // matching the dispatch in UserChangeSetting.
            IProjectSettings settings = user.ProjectSettings;
            bool boolValue = WebRequestArguments.ParseBool(value, false);

            switch (type)
            {
                case "project.use":
                    settings.Use = boolValue;
                    return new JObject { { "value", settings.Use } };
                case "project_required":
                    settings.Required = boolValue;
                    return new JObject { { "value", settings.Required } };
                case "project_skip_if_none":
                    settings.SkipIfNone = boolValue;
                    return new JObject { { "value", settings.SkipIfNone } };
                case "project_manual":
                    settings.Manual = boolValue;
                    return new JObject { { "value", settings.Manual } };
                case "project_manual_subproject":
                    settings.ManualSubproject = boolValue;
                    return new JObject { { "value", settings.ManualSubproject } };
                case "project_add_manual":
                    settings.AddManual = boolValue;
                    return new JObject { { "value", settings.AddManual } };
            }

            return WebTools.CreateErrorJson("unknown attribute");
        }

        private JObject DoAddProjects(string strValues, IUser user)
        {
            // Project membership needs Pro or cloud; otherwise the localized error is returned and
            // nothing changes.
            if (!App.Installation.ProVersion && !App.Config.CloudMode)
            {
                Lang lang = App.Config.Language;

                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
            }

            // Project OIDs are parsed from the request and resolved to projects before being
            // added. The log counts the resolved projects, not the OIDs sent.
            List<IProject> toAdd = DataBase.ProjectFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(strValues));

            user.ProjectSettings.AddProjects(toAdd);
            Logger.Management("DoAddProjects").Info("[{0}] user '{1}': add {2} projects", execUser, user.Name, toAdd.Count);

            // The reply lists all of the user's projects again, in the same {oid, name,
            // description} shape UserGetUser uses.
            IEnumerable<JObject> projects = DataBase.ProjectFactory.GetAllForOIDs(user.ProjectSettings.ProjectIds).Select(project => new JObject { { "oid", project.Oid.ToString() }, { "name", project.Name }, { "description", project.Description } });
            return new JObject { { "value", new JArray(projects) } };
        }

        private JObject DoRemoveProjects(string strValues, IUser user)
        {
            if (!App.Installation.ProVersion && !App.Config.CloudMode)
            {
                Lang lang = App.Config.Language;

                return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", lang));
            }

            // Removal resolves the OIDs the same way, so only projects that resolve are passed to
            // RemoveProject.
            List<IProject> toRemove = DataBase.ProjectFactory.GetAllForOIDs(WebRequestArguments.ParseOidList(strValues));

            user.ProjectSettings.RemoveProject(toRemove);
            Logger.Management("DoRemoveProjects").Info("[{0}] user '{1}': remove {2} projects", execUser, user.Name, toRemove.Count);

            IEnumerable<JObject> projects = DataBase.ProjectFactory.GetAllForOIDs(user.ProjectSettings.ProjectIds).Select(project => new JObject { { "oid", project.Oid.ToString() }, { "name", project.Name }, { "description", project.Description } });
            return new JObject { { "value", new JArray(projects) } };
        }

        // Teamprint

        public JObject DoChangeTeamprint(string type, string value, IUser user)
        {
            // Each add or remove returns the whole refreshed list of that kind, so the client
            // replaces its list instead of patching it. AD groups are parsed into DomainGuid
            // values, and Entra ID groups are converted with ConvertStringToGroups.
            JArray teamprintJson = new JArray();
            switch (type)
            {
                case "teamprint.users_add":
                    user.Teamprint.AddUsers(WebRequestArguments.ParseOidList(value));
                    teamprintJson = CreateBsonTeamprintUsers(user);
                    break;

                case "teamprint.users_remove":
                    user.Teamprint.RemoveUsers(WebRequestArguments.ParseOidList(value));
                    teamprintJson = CreateBsonTeamprintUsers(user);
                    break;

                case "teamprint.departments_add":
                    user.Teamprint.AddDepartments(WebRequestArguments.ParseOidList(value));
                    teamprintJson = CreateBsonTeamprintDepartments(user);
                    break;

                case "teamprint.departments_remove":
                    user.Teamprint.RemoveDepartments(WebRequestArguments.ParseOidList(value));
                    teamprintJson = CreateBsonTeamprintDepartments(user);
                    break;

                case "teamprint.groups_add":
                    user.Teamprint.AddGroups(App.SecurityGroups.DomainGuid.Parse(WebRequestArguments.ParseStringList(value)));
                    teamprintJson = CreateBsonTeamprintGroups(user);
                    break;

                case "teamprint.groups_remove":
                    user.Teamprint.RemoveGroups(App.SecurityGroups.DomainGuid.Parse(WebRequestArguments.ParseStringList(value)));
                    teamprintJson = CreateBsonTeamprintGroups(user);
                    break;

                case "teamprint.groups_entra_id_add":
                    user.Teamprint.AddGroupsEntraId(AzureAdAuthentication.ConvertStringToGroups(WebRequestArguments.ParseStringList(value)));
                    teamprintJson = CreateBsonTeamprintGroupsEntraId(user);
                    break;

                case "teamprint.groups_entra_id_remove":
                    user.Teamprint.RemoveGroupsEntraId(AzureAdAuthentication.ConvertStringToGroups(WebRequestArguments.ParseStringList(value)));
                    teamprintJson = CreateBsonTeamprintGroupsEntraId(user);
                    break;

                case "teamprint.allow_private":
                    // Only "true" allows private team printing; this case returns the flag rather
                    // than a list.
                    user.TeamprintPrivate = (value == "true");
                    return new JObject { { "value", user.TeamprintPrivate } };

                default:
                    return WebTools.CreateErrorJson("unknown attribute");
            }
            return new JObject { { "value", teamprintJson } };
        }

        private JArray CreateBsonTeamprintUsers(IUser user)
        {
            // Stored user OIDs are resolved to {oid, name} pairs.
            return new JArray(DataBase.UserFactory.GetAllForOIDs(user.Teamprint.Users).ConvertAll(u => new JObject { { "oid", u.Oid.ToString() }, { "name", u.Name } }));
        }

        private JArray CreateBsonTeamprintDepartments(IUser user)
        {
            // Stored department OIDs are resolved to {oid, name} pairs.
            return new JArray(DataBase.DepartmentFactory.GetAllForOIDs(user.Teamprint.Departments).ConvertAll(d => new JObject { { "oid", d.Oid.ToString() }, { "name", d.Name } }));
        }

        /// <summary>
        /// Resolves each stored DomainGuid to an Active Directory group and lists them by name.
        /// Groups that no longer resolve are left out. SortedDictionary gives alphabetical order
        /// and keeps only the first group for a duplicate name. Example: stored groups resolving to
        /// "Sales" and "Admins" come back as Admins, then Sales.
        /// </summary>
        private JArray CreateBsonTeamprintGroups(IUser user)
        {
            JArray resultArray = new JArray();
            App.SecurityGroups.ActiveDirectoryGroups adGroups = new App.SecurityGroups.ActiveDirectoryGroups();
            List<App.SecurityGroups.DomainGuid> securityGroups = user.Teamprint.SecurityGroups;

            SortedDictionary<string, App.SecurityGroups.DomainGuid> groupNameDomainGuidDictonary = new SortedDictionary<string, App.SecurityGroups.DomainGuid>();
            foreach (var item in securityGroups)
            {
                var group = adGroups.GetFor(item);
                if (group != null && groupNameDomainGuidDictonary.ContainsKey(group.Name) == false)
                {
                    groupNameDomainGuidDictonary.Add(group.Name, group.DomainGuid);
                }
            }

            foreach (var group in groupNameDomainGuidDictonary)
            {
                // The group's DomainGuid string is used as "oid". It is the same text the
                // groups_add and groups_remove cases parse back.
                resultArray.Add(new JObject { { "oid", group.Value.ToString() }, { "name", group.Key } });
            }

            return resultArray;
        }

        private JArray CreateBsonTeamprintGroupsEntraId(IUser user)
        {
            JArray resultArray = new JArray();

            foreach (var group in user.Teamprint.EntraIdGroups)
            {
                // ToConnectedString is used as the oid so the value can go back through
                // ConvertStringToGroups on removal.
                resultArray.Add(new JObject { { "oid", group.ToConnectedString() }, { "name", group.DisplayName } });
            }
            // After building, the entries are reordered by display name; duplicate names are kept
            // here, unlike the AD group list.
            resultArray = new JArray(resultArray.OrderBy(x => (string)x["name"]));
            return resultArray;
        }

        // Import User Csv

        public JObject UserCsvImport(WebRequestArguments args)
        {
            // Starts a CSV user import from the file path UserCsvImportUpload stored in the
            // config. The separator comes from the request and the check flag is passed as is. If
            // StartImport returns false, the reply is an error showing the current progress.
            Lang lang = App.Config.Language;

            try
            {
                if (File.Exists(App.Config.CsvImportUserFile))
                {
                    CsvImportUser.Separator separator = EnumUtil.Parse<CsvImportUser.Separator>(args.GetStringValue("separator"));
                    bool check = args.GetBool("check", false);

                    var importUser = new CsvImportUser();
                    if (importUser.StartImport(App.Config.CsvImportUserFile, separator, check, execUser))
                    {
                        return new JObject();
                    }
                    else
                    {
                        // The progress text is filled from CsvImportUser's static counters, the
                        // same ones UserCsvImportStatus reads.
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.csv_import.running", lang), CsvImportUser.ProcessedLines, CsvImportUser.TotalLines));
                    }
                }
                else
                {
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.csv_import.file_not_found", lang), App.Config.CsvImportUserFile));
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserCsvImport").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject UserCsvImportStatus()
        {
            Lang lang = App.Config.Language;

            try
            {
                // Each poll waits 100 ms before reading the shared import counters.
                Thread.Sleep(100);
                JObject statusJson = new JObject();
                if (CsvImportUser.IsRunning)
                {
                    statusJson.Add("status", string.Format(Text.GetText("user.box.csv_import.running", lang), CsvImportUser.ProcessedLines, CsvImportUser.TotalLines));
                    statusJson.Add("running", "true");
                }
                else
                {
                    // A finish time other than MinValue means an import completed since the last
                    // poll. The "done" message is sent once, and then Finished is reset, so later
                    // polls show only a blank status.
                    if (CsvImportUser.Finished != DateTime.MinValue)
                    {
                        statusJson.Add("status", string.Format(Text.GetText("user.box.csv_import.done", lang), CsvImportUser.TotalLines, $"{CsvImportUser.Finished:HH:mm:ss}"));
                        CsvImportUser.Finished = DateTime.MinValue;
                    }
                    else
                    {
                        // "&nbsp;" keeps the status element from collapsing when there is nothing
                        // to report.
                        statusJson.Add("status", "&nbsp;");
                    }
                    statusJson.Add("running", "false");
                }
                return statusJson;
            }
            catch (Exception e)
            {
                Logger.Management("UserCsvImportStatus").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Sets the shared Cancel flag only while an import is running; otherwise the reply is an
        /// empty object.
        /// </summary>
        public JObject UserCsvImportCancel()
        {
            try
            {
                JObject cancelJson = new JObject();
                if (CsvImportUser.IsRunning)
                {
                    CsvImportUser.Cancel = true;
                    cancelJson.Add("cancel_message", Text.GetText("user.box.csv_import.canceled"));
                }
                return cancelJson;
            }
            catch (Exception e)
            {
                Logger.Management("UserCsvImportCancel").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Stores the uploaded file's path in the config for a later UserCsvImport call and returns
        /// only the file name. An empty path leaves the stored path unchanged. This method has no
        /// catch of its own.
        /// </summary>
        public JObject UserCsvImportUpload(WebRequestArguments args)
        {
            JObject returnJson = new JObject();
            string tmpUploadFile = args.GetString("unique_file_path");

            if (!string.IsNullOrEmpty(tmpUploadFile))
            {
                App.Config.CsvImportUserFile = tmpUploadFile;
                returnJson.Add("uniqueFilePath", Path.GetFileName(App.Config.CsvImportUserFile));
            }

            return returnJson;
        }

        /// <summary>
        /// Exports data for all users, not just a list selection. The chosen columns come from
        /// "columns_filter". "csv" and "pdf" pick those formats, and any other type gives HTML.
        /// </summary>
        public JObject UserDataExport(WebRequestArguments args)
        {
            try
            {
                Lang lang = App.Config.Language;

                List<string> columnsVisibility = args.GetStringList("columns_filter");

                List<OID> oids = DataBase.UserFactory.GetAllOids();

                UserDataReport userDataReport = new UserDataReport();

                var fileType = args.GetStringValue("type");
                string destFilePath;
                if (fileType == "csv")
                {
                    destFilePath = userDataReport.CreateCsv(oids, columnsVisibility);
                }
                else if (fileType == "pdf")
                {
                    destFilePath = userDataReport.CreatePdf(oids, columnsVisibility);
                }
                else
                {
                    destFilePath = userDataReport.CreateHtml(oids, columnsVisibility);
                }
                Logger.Management("UserDataExport").Info("[{0}] export user data report >> {1}", execUser, destFilePath);

                return new JObject { { "file", destFilePath.Replace(@"\", @"/").Replace(App.Application.WebDirectory.Replace(@"\", @"/"), "") } };
            }
            catch (Exception e)
            {
                Logger.Management("UserDataExport").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }


        /// <summary>
        /// Grants or revokes all roles at once through the select_all case of DoChangeAdminroles. A
        /// missing or false "select_all" flag revokes them.
        /// </summary>
        internal JObject UserAdminRoleSelectAll(WebRequestArguments args)
        {
            try
            {
                bool selected = args.GetBool("select_all", false);
                string strUserBsonId = args.GetStringValue("oid");

                IUser user = null;

                if (!string.IsNullOrEmpty(strUserBsonId) && (user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(strUserBsonId))) != null)
                {
                    return DoChangeAdminroles("adminrole.select_all", selected, user);
                }
                else
                {
                    Logger.Management("UserAdminRoleSelectAll").Error("[{0}] unknown user BsonId '{1}'", execUser, strUserBsonId);
                    return WebTools.CreateErrorJson(Text.GetText("user.panel.user_not_found"));
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserAdminRoleSelectAll").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }
        /// <summary>
        /// Fetches the user's Entra ID groups through AzureAdAuthentication, with the second
        /// argument passed as true. The call is timed with a Stopwatch, and the elapsed
        /// milliseconds are appended to the reply text. The group names are sorted and joined with
        /// &lt;br&gt; into one HTML string.
        /// </summary>
        internal JObject UserGetEntraIdGroups(WebRequestArguments args)
        {
            try
            {
                string strUserBsonId = args.GetStringValue("oid");
                string groupsString = string.Empty;

                IUser user = null;

                if (!string.IsNullOrEmpty(strUserBsonId) && (user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(strUserBsonId))) != null)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    List<AzureAdAuthentication.AzureAdGroup> entraIdGroups = AzureAdAuthentication.GetGroupsForUser(user, true);
                    stopwatch.Stop();

                    // With no groups, the reply carries the not-found text plus the response time
                    // instead of a name list, and the same title key.
                    if (entraIdGroups.Count == 0)
                    {
                        return new JObject
                        {
                            { "groups", Text.GetText("user.panel.entra_id_groups.not_found") + string.Format(Text.GetText("user.panel.entra_id_groups.response_time"), stopwatch.ElapsedMilliseconds.ToString()) },
                            { "groups_title", Text.GetText("user.panel.entra_id_groups.title") }
                        };
                    }

                    entraIdGroups = entraIdGroups.OrderBy(a => a.DisplayName).ToList();
                    foreach (AzureAdAuthentication.AzureAdGroup group in entraIdGroups)
                    {
                        groupsString += group.DisplayName + "<br>";
                    }

                    groupsString = groupsString + string.Format(Text.GetText("user.panel.entra_id_groups.response_time"), stopwatch.ElapsedMilliseconds.ToString());

                    return new JObject { { "groups", groupsString }, { "groups_title", Text.GetText("user.panel.entra_id_groups.title") } };
                }
                else
                {
                    Logger.Management("UserGetEntraIdGroups").Error("[{0}] unknown user BsonId '{1}'", execUser, strUserBsonId);
                    return WebTools.CreateErrorJson(Text.GetText("user.panel.user_not_found"));
                }
            }
            catch (Exception e)
            {
                Logger.Management("UserGetEntraIdGroups").Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }
    }
}
