/*
 * Handles the management UI's Ajax calls for user domains, which are Active Directory, LDAP or
 * Azure AD sources for user import and login. Each public method reads its arguments, finds an
 * IDomain through DataBase.DomainFactory by its "oid", reads or changes that domain, and returns a
 * JObject holding either data or an error object built by WebTools.CreateErrorJson. The add
 * methods check the product edition, test the connection and then append the new domain after the
 * highest existing Order. The edit methods keep a stored secret when the client sends back the
 * placeholder that DomainGetHostnameAndUsername put in its place. DomainDoChangeSetting sends
 * dotted "group.attribute" keys to the private Change* helpers. The import methods share the one
 * SyncProcess instance found under ManuallyStartedUserImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Sync;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Built from a ManagementSession. It keeps a caller label, which is put into every log line,
    /// and a language for translated texts. Most public methods catch every exception, log it and
    /// return the exception message as an error object, so the UI gets JSON instead of a failed
    /// request. The two Azure AD token methods at the end have no such catch.
    /// </summary>
    sealed class AjaxDomainPage
    {
        /// <summary>
        /// Taken from Config.Language once, in the constructor. Methods that use this field do not
        /// see later changes to the configured language. The methods that change a password or
        /// client secret, and the AuthException handlers, read Config.Language again instead.
        /// </summary>
        private Lang language;
        /// <summary>
        /// Written in brackets at the start of management log lines so that each change can be
        /// traced to a session. It is filled once by the constructor.
        /// </summary>
        string execUser = string.Empty;
        /// <summary>
        /// Sent to the client in place of a stored password or client secret, and only when one is
        /// stored. The edit methods compare the decoded value they receive with this string. On a
        /// match they keep the stored secret, so a password the admin left unchanged passes through
        /// without the real value ever being sent. As a result, a new secret equal to this exact
        /// string is treated as unchanged.
        /// </summary>
        readonly string passReplacement = "w![3Hgj*";

        public AjaxDomainPage(ManagementSession session)
        {
            execUser = session.ExecUser + " - " + session.RemoteAddress;
            language = Config.Language;
        }

        /// <summary>
        /// Builds the domain list for the management page as {"domains":[{"oid","name"}...]}. It
        /// adds "sync":true and the domain name while a manual import instance exists. With no
        /// domains, cloud mode returns an empty object and local mode returns a translated "no
        /// domains" error.
        /// </summary>
        public JObject DomainGetAllDomains()
        {
            try
            {

                // This local list is changed just below when a local domain is created. The result
                // decides which of the two response shapes is returned.
                List<IDomain> domains = DataBase.DomainFactory.GetAll();

                // automatic local domain create on first management page load
                if (Config.CloudMode == false && domains.Count == 0)
                {
                    // Outside cloud mode, the first call that finds no domains tries to create the
                    // local machine's domain. Later calls then find that domain in the database.
                    try
                    {
                        domains.Add(Tools.CreateLocalDomain());
                    }
                    catch
                    {
                        // A failed detection is logged only. The list stays empty, so the call
                        // ends in the "no domains" error branch.
                        Logger.Management().Error("[{0}] cannot detect local domain", this.execUser);
                    }
                }

                if (domains.Count > 0)
                {
                    // A deferred LINQ projection to one {oid, name} object per domain. It runs
                    // when the JArray is built below.
                    var domainList = from domain in domains
                                     select new JObject
                                     {
                                         { "oid", domain.Oid.ToString() },
                                         { "name", domain.Name },
                                     };

                    JObject obj = new()
                        {
                            { "domains", new JArray(domainList) }
                        };

                    // add sync data is needed
                    var proc = quaravan.Core.Sync.SyncProcess.FindInstance(quaravan.Core.Sync.SyncProcess.ManuallyStartedUserImport);
                    // FindInstance gives null when no manually started import exists. Any
                    // instance, in any state, sets "sync", so the UI can show the import and keep
                    // polling DomainGetImportStatus.
                    if (proc != null)
                    {
                        obj.Add("sync", true);
                        obj.Add("domain", proc.DomainName);
                    }
                    return obj;
                }
                else
                {
                    // Cloud mode never creates a local domain above, so an empty list there is a
                    // normal state. It returns an empty object, not an error.
                    if (Config.CloudMode)
                    {
                        return new JObject();
                    }
                    else
                    {
                        return WebTools.CreateErrorJson(Text.GetText("domain.error.no.domains", this.language));
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns one domain's full settings for the detail panel. These include display name,
        /// connection data, field mappings, import options, default-user and job-list options,
        /// project settings, balance with prices, and quotas. An empty or unknown oid logs the oid
        /// and returns "unknown domain". An oid that cannot be parsed fails inside Oid.Parse and
        /// goes to the general catch.
        /// </summary>
        public JObject DomainGetDomainData(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {

                        JObject json = new()
                            {
                                { "oid", domain.Oid.ToString() },
                            };

                        // show domain type here
                        string domainName = domain.Name;
                        // The type label is added to the name for display only. For example, an
                        // Azure AD domain "corp" with self-enrollment becomes "corp (Microsoft
                        // Entra ID <translated self-enrollment text>)". Every type other than Ldap
                        // and AzureAd is labelled as Active Directory.
                        if (domain.Type == DomainType.Ldap)
                            domainName += " (LDAP)";
                        else if (domain.Type == DomainType.AzureAd)
                        {
                            domainName += " (Microsoft Entra ID";
                            if (domain.AzureAd.SelfEnrollment)
                            {
                                domainName = domainName + " " + Text.GetText("domain.panel.azure_ad.self_enrollment", this.language);
                            }
                            domainName += ")";
                        }                            
                        else
                            domainName += " (Active Directory)";

                        json.Add("name", domainName);
                        json.Add("hostname", domain.Host);
                        // The admin user name is returned here as plain text. The password is not
                        // part of this response in any form.
                        json.Add("adminname", domain.Credential.Username);
                        json.Add("type", domain.Type.ToString());
                        json.Add("order", domain.Order);
                        json.Add("created", domain.Created.ToDateTimeString());

                        // The "fields" keys partly differ from the attribute names that
                        // ChangeField accepts. "homedir" and "custom_homedir" are read here, but
                        // they are written as "home_directory" and "custom_home_directory".
                        JObject fields = new JObject();
                        fields.Add("fullname", domain.Fields.Fullname);
                        fields.Add("alias", domain.Fields.Alias);
                        fields.Add("alias_remove_spaces", domain.Fields.AliasRemoveSpaces);
                        fields.Add("alias_remove_old", domain.Fields.AliasRemoveOld);
                        fields.Add("email", domain.Fields.Email);
                        fields.Add("homedir", domain.Fields.HomeDirectory);
                        fields.Add("custom_homedir", domain.Fields.CustomHomeDirectory);
                        fields.Add("department", domain.Fields.Department);
                        fields.Add("card", domain.Fields.CardNumber);
                        fields.Add("pin", domain.Fields.Pin);
                        fields.Add("company", domain.Fields.Company);
                        // User filter and uid are sent only for LDAP domains, matching the
                        // LDAP-only "user_filter" and "uid" cases in ChangeField.
                        if (domain.Type == DomainType.Ldap)
                        {
                            fields.Add("user_filter", domain.Ldap.UserFilter);
                            fields.Add("uid", domain.Ldap.Uid);
                        }
                        json.Add("fields", fields);

                        // The OU and group filters are sent as arrays. Container is sent as
                        // "filter", the same key that ChangeImport uses to write it.
                        json.Add("oufilter", new JArray(domain.OuFilter));
                        json.Add("groupfilter", new JArray(domain.GroupFilter));
                        json.Add("filter", domain.Container);
                        json.Add("ignore_disabled", domain.Import.IgnoreDisabledUserAccounts);
                        json.Add("ignore_guests", domain.Import.AzureAdIgnoreGuests);
                        json.Add("overwrite", domain.Import.OverwriteInternalUser);
                        json.Add("delete_unknown", domain.Import.DeleteUnknownUser);
                        json.Add("generate_random_pin", domain.Import.GenerateRandomPin);
                        json.Add("random_pin_length", domain.Import.RandomPinLength);
                        json.Add("email_pin", domain.Import.EmailPin);

                        // Mixes DefaultUser and Ewb settings under one key. Their writer is
                        // ChangeDefaultUser, which expects "acc_type" where this object says
                        // "account_type". The "workflow_error_timeout" value is written through
                        // ChangeField, not ChangeDefaultUser.
                        JObject defUser = new JObject();
                        defUser.Add("account_type", domain.DefaultUser.AccountingType.ToString());
                        defUser.Add("popup_type", domain.DefaultUser.PopupType.ToString());
                        defUser.Add("force_duplex", domain.DefaultUser.ForceDuplex);
                        defUser.Add("default_duplex", domain.DefaultUser.DefaultDuplex);
                        defUser.Add("default_simplex", domain.DefaultUser.DefaultSimplex);
                        defUser.Add("force_mono", domain.DefaultUser.ForceMono);
                        defUser.Add("default_mono", domain.DefaultUser.DefaultMono);
                        defUser.Add("force_erasable_blue", domain.DefaultUser.ForceErasableBlue);
                        defUser.Add("do_not_print_if_low_paper", domain.DefaultUser.DoNotPrintIfLowPaper);
                        defUser.Add("ewb_directly_to_joblist", domain.Ewb.DirectlyToJoblist);
                        defUser.Add("ewb_quick_print", domain.Ewb.QuickPrint);
                        defUser.Add("ewb_quick_print_notify", domain.Ewb.QuickPrintNotify);
                        defUser.Add("ewb_keep_default", domain.Ewb.KeepJobsAfterPrintingDefault);
                        defUser.Add("ewb_keep_editable", domain.Ewb.KeepJobsAfterPrintingUserEditable);
                        defUser.Add("ewb_show_print_and_keep_button", domain.Ewb.ShowPrintAndKeepButton);
                        defUser.Add("ewb_joblist_sort", domain.Ewb.JoblistSort.ToString());
                        defUser.Add("workflow_delete_on_logout", domain.Ewb.WorkflowDeleteOnLogout);
                        defUser.Add("workflow_cancel_running", domain.Ewb.WorkflowCancelRunning);
                        defUser.Add("workflow_delete_on_error", domain.Ewb.WorkflowDeleteOnError);
                        defUser.Add("workflow_error_timeout", domain.Ewb.WorkflowErrorTimeout);
                        defUser.Add("activated", domain.DefaultUser.IsActivated);
                        json.Add("default_user", defUser);

                        JObject projects = new JObject();
                        projects.Add("use", domain.ProjectSettings.Use);
                        projects.Add("required", domain.ProjectSettings.Required);
                        projects.Add("skip_if_none", domain.ProjectSettings.SkipIfNone);
                        projects.Add("manual", domain.ProjectSettings.Manual);
                        projects.Add("manual_subproject", domain.ProjectSettings.ManualSubproject);
                        projects.Add("add_manual", domain.ProjectSettings.AddManual);
                        json.Add("projects", projects);

                        // Money amounts are stored as ints. CurrencyBuilder.Create formats them
                        // for display, in decimal form or not depending on
                        // Config.CurrencyFormatUsage. ChangeBalance uses the same flag when it
                        // parses input, so values read and written here stay in the same format.
                        JObject balance = new JObject();
                        bool currencyAsDecimal = Config.CurrencyFormatUsage;
                        CurrencyBuilder currencyBuilder = new CurrencyBuilder();
                        balance.Add("value", currencyBuilder.Create(domain.Balance.Value, currencyAsDecimal, false));
                        balance.Add("limit", currencyBuilder.Create(domain.Balance.Limit, currencyAsDecimal, false));
                        balance.Add("warning", domain.Balance.Warning);
                        balance.Add("warn_limit", currencyBuilder.Create(domain.Balance.WarnLimit, currencyAsDecimal, false));
                        balance.Add("use_ebx_prices", domain.Balance.UseEbxPrices);

                        JArray prices = new JArray();
                        // One entry per price from GetAllPrices. The text is looked up under
                        // "domain.panel.balance.prices.<key>", so every price key needs a matching
                        // translation entry.
                        foreach (var dp in domain.Balance.Prices.GetAllPrices())
                        {
                            prices.Add(new JObject() {
                                { "name", dp.Key },
                                { "text", Text.GetText("domain.panel.balance.prices."+dp.Key, this.language) },
                                { "value", currencyBuilder.Create(dp.Value, currencyAsDecimal, false) },
                            });
                        }

                        balance.Add("ebx_limit_prices", prices);
                        json.Add("balance", balance);

                        // add domain quotas
                        var quotas = new JArray();
                        // A quota whose value is null counts as disabled, and any value, even 0,
                        // counts as enabled. ChangeQuota keeps this rule: switching on stores 0
                        // and switching off stores null.
                        foreach (var obj in domain.Quota.GetAllQuotas())
                        {
                            quotas.Add(new JObject(){
                                        { "name", obj.Key},
                                        { "enabled", (obj.Value != null) },
                                        { "text", Text.GetText("domain.panel.quotas."+obj.Key, this.language)},
                                        { "value", obj.Value},
                                    });
                        }
                        json.Add("quotas", quotas);
                        json.Add("useCompany", Config.DomainUseCompany);
                        // The null-conditional makes this false when AzureAd is null, so the flag
                        // is sent for every domain type.
                        json.Add("selfEnrollment", (domain.AzureAd?.SelfEnrollment ?? false));

                        return json;
                    }
                }

                // Reached when the oid is empty or no domain has it.
                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns connection data for the edit dialogs. The user name is sent as Base64 of its
        /// UTF-8 bytes, so "admin" becomes "YWRtaW4=". The password and Azure client secret are
        /// sent as passReplacement when one is stored and as "" when not, so the real secrets are
        /// never returned.
        /// </summary>
        public JObject DomainGetHostnameAndUsername(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                string username = string.Empty;
                string hostname = string.Empty;
                // Short-circuit evaluation means FindByOID runs only for a non-empty oid. Every
                // path that gets past this check has a non-null domain, which the JSON below
                // relies on.
                if (!string.IsNullOrEmpty(oid) && (domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                {
                    hostname = domain.Host;
                    username = Convert.ToBase64String(Encoding.UTF8.GetBytes(domain.Credential.Username));
                }
                else
                {
                    Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                    return WebTools.CreateErrorJson("unknown domain");
                }

                JObject json = new()
                    {
                        { "hostname", hostname },
                        { "username", username },
                        { "password", string.IsNullOrEmpty(domain.Credential.Password) ? "" : this.passReplacement },
                        { "type", domain.Type.ToString() },
                    };
                // An LDAP domain adds name, port, ssl and its base DN under "basisDn". An Azure AD
                // domain adds the tenant and client ids, the masked secret, the address addition
                // and the self-enrollment flag. Active Directory domains get only the four common
                // keys.
                if (domain.Type == DomainType.Ldap)
                {
                    json.Add("name", domain.Name);
                    json.Add("port", domain.Ldap.Port);
                    json.Add("ssl", domain.Ldap.Ssl);
                    json.Add("basisDn", domain.Ldap.BaseDn);
                }
                else if (domain.Type == DomainType.AzureAd)
                {
                    json.Add("name", domain.Name);
                    json.Add("tenantId", domain.AzureAd.TenantId);
                    json.Add("clientId", domain.AzureAd.ClientId);
                    json.Add("clientSecret", string.IsNullOrEmpty(domain.AzureAd.ClientSecret) ? "" : this.passReplacement);
                    json.Add("addition", domain.AzureAd.Addition);
                    json.Add("selfEnrollment", domain.AzureAd.SelfEnrollment);
                }

                return json;
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Adds an Active Directory domain, either the local machine's domain or one reached with
        /// host and Base64 credentials. An existing domain with the same resolved name and LDAP
        /// domain is reused: it gets the new credentials and keeps its place in the order. The
        /// response holds the domain's oid.
        /// </summary>
        public JObject DomainDoAddAdDomain(WebRequestArguments args)
        {
            try
            {
                List<IDomain> domains = DataBase.DomainFactory.GetAll();

                // The edition gate allows a first domain on every edition. For example, a non-pro
                // install with 0 domains may add one, but with 1 domain it gets the pro-version
                // error, unless the product name is the fixed name excluded here.
                if ((!Installation.ProVersion) && (ApplicationInfo.Product.Name != "MOPS") && (domains.Count > 0))
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", this.language));
                }

                // For the product with that fixed name, the limit is a single domain whatever the
                // edition, and it has its own translated limit error.
                if (ApplicationInfo.Product.Name == "MOPS" && domains.Count > 0)
                {
                    return WebTools.CreateErrorJson(Text.GetText("domain.box.add.domain.error.limit", this.language));
                }

                string hostname = args.GetStringValue("host");
                bool isLocal = args.GetStringValue("isLocal") == "true";
                string username = args.GetStringValue("name");
                string password = args.GetStringValue("pass");
                // Host, name and password must all be non-empty. If any one of them is missing and
                // "isLocal" is not "true", the call ends in "empty data given".
                bool hasCredentials = !string.IsNullOrEmpty(hostname) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);

                if (isLocal || hasCredentials)
                { 
                    IDomain domain = null;

                    // The local domain is created only when no full credentials came. If "isLocal"
                    // is true and credentials are given too, the credential branch runs.
                    if (isLocal && !hasCredentials)
                    {
                        domain = Core.Misc.Tools.CreateLocalDomain();
                    }
                    else
                    {
                        // Dns.GetHostEntry replaces the typed host with the name DNS reports for
                        // it. A host that cannot be resolved throws, and the general catch returns
                        // that exception's message.
                        hostname = Dns.GetHostEntry(hostname).HostName;
                        // The name and password come Base64 encoded, while the hostname comes as
                        // plain text.
                        username = WebTools.DecodeBase64(username);
                        password = WebTools.DecodeBase64(password);

                        // resolve the name and the ldapDomain
                        String name = string.Empty;
                        String ldapDomain = string.Empty;
                        // TryGetDomainInfo fills name and ldapDomain through ref. Both start
                        // empty, so if either is still empty afterwards the lookup failed and the
                        // translated name error is returned.
                        Tools.TryGetDomainInfo(hostname, username, password, ref name, ref ldapDomain);

                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(ldapDomain))
                        {
                            // test if domain already exists
                            domain = DataBase.DomainFactory.FindByNameAndHostName(name, ldapDomain);
                            // A domain matching both name and LDAP domain is reused, so repeating
                            // the same add call gives the same oid. Its Order stays as it is, and
                            // only the credentials below are overwritten.
                            if (domain == null)
                            {
                                // create the domain in database
                                domain = DataBase.DomainFactory.Create(DomainType.ActiveDirectory, name, ldapDomain);

                                // find highest order and append
                                int order = 0;
                                // Puts the new domain last. The loop skips the new domain itself,
                                // takes the highest Order among the others and adds 1. For
                                // example, orders 1, 2 and 5 give 6, and no other domains gives 1.
                                foreach (IDomain dom in DataBase.DomainFactory.GetAll())
                                {
                                    if (!dom.Oid.Equals(domain.Oid) && dom.Order > order) order = dom.Order;
                                }
                                domain.Order = order + 1;
                            }
                            domain.Credential.Username = username;
                            domain.Credential.Password = password;
                        }
                        else
                        {
                            return WebTools.CreateErrorJson(Text.GetText("domain.box.add.domain.error.name", this.language));
                        }
                    }

                    // The domain is non-null here in both branches: it came from
                    // CreateLocalDomain, or it was found or created above.
                    return new JObject()
                        {
                            { "domain", domain.Oid.ToString() },
                        };
                }
                return WebTools.CreateErrorJson("empty data given");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Adds an LDAP domain from name, host, port, SSL flag, Base64 admin credentials and an
        /// optional base DN. The credentials are tested first, and the domain is created only after
        /// the test passes. It gets the same edition gate and end-of-list order as the Active
        /// Directory add.
        /// </summary>
        public JObject DomainDoAddLdapDomain(WebRequestArguments args)
        {
            try
            {
                List<IDomain> domains = DataBase.DomainFactory.GetAll();

                if ((!Installation.ProVersion) && (ApplicationInfo.Product.Name != "MOPS") && (domains.Count > 0))
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", this.language));
                }

                if(ApplicationInfo.Product.Name == "MOPS" && domains.Count > 0)
                {
                    return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.add.domain.error.limit", this.language));
                }

                string name = args.GetStringValue("name");
                var findDomain = DataBase.DomainFactory.FindByName(name);
                // Only another LDAP domain with the same name counts as a duplicate. An Active
                // Directory or Azure AD domain with that name does not block the add.
                if (findDomain != null && findDomain.Type == DomainType.Ldap)
                {
                    return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.add.domain.error.dublicated", this.language));
                }

                string hostname = args.GetStringValue("host");
                string port = args.GetStringValue("port");
                // Only the exact string "true" turns SSL on. Any other value, or no value, means
                // no SSL.
                bool ssl = args.GetStringValue("ssl") == "true";
                string username = args.GetStringValue("admin");
                string password = args.GetStringValue("pass");
                string basisDn = args.GetStringValue("basisdn");

                // Name, host, admin name, password and port are required, while basisdn may be
                // empty. The check runs on the still-encoded strings.
                if (((!string.IsNullOrEmpty(hostname)) && (!string.IsNullOrEmpty(username)) && (!string.IsNullOrEmpty(password)) && (!string.IsNullOrEmpty(port))) && (!string.IsNullOrEmpty(name)))
                { 
                    IDomain domain = null;

                    // The credentials are decoded before the connection test. The test's return
                    // value is ignored, so only an exception stops the creation. A non-numeric
                    // port makes int.Parse throw at that point, before any connection is tried.
                    username = WebTools.DecodeBase64(username);
                    password = WebTools.DecodeBase64(password);

                    // test credentials and connection
                    LdapAuthentication.TryServerIsValid(hostname, int.Parse(port), ssl, username, password);

                    domain = DataBase.DomainFactory.Create(DomainType.Ldap, name, hostname);
                    domain.Credential.Username = username;
                    domain.Credential.Password = password;
                    domain.Ldap.Ssl = ssl;
                    domain.Ldap.Port = int.Parse(port);
                    domain.Ldap.BaseDn = basisDn;
                    // A new LDAP domain maps both the full name and the alias to the "cn"
                    // attribute until the admin changes them through ChangeField.
                    domain.Fields.Fullname = "cn";
                    domain.Fields.Alias = "cn";

                    // find highest order and append
                    int order = 0;
                    // Same append rule as for Active Directory: the highest Order among the other
                    // domains plus 1.
                    foreach (IDomain dom in DataBase.DomainFactory.GetAll())
                    {
                        if (!dom.Oid.Equals(domain.Oid) && dom.Order > order) order = dom.Order;
                    }
                    domain.Order = order + 1;

                    return new JObject()
                        {
                            { "domain", domain.Oid.ToString() },
                        };
                }

                return WebTools.CreateErrorJson("empty data given");
            }
            catch (AuthException ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.GetTranslatedMessage(Config.Language));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Adds an Azure AD domain from name, tenant id, client id, client secret, an address
        /// addition and a self-enrollment flag. Without self-enrollment, the credentials are tested
        /// and the test's result becomes the host. With self-enrollment there is no test, and the
        /// name is used as the host.
        /// </summary>
        public JObject DomainDoAddAzureAdDomain(WebRequestArguments args)
        {
            try
            {
                List<IDomain> domains = DataBase.DomainFactory.GetAll();

                if ((!Installation.ProVersion) && (ApplicationInfo.Product.Name != "MOPS") && (domains.Count > 0))
                {
                    return WebTools.CreateErrorJson(Text.GetText("index.error.only.pro.version", this.language));
                }

                if (ApplicationInfo.Product.Name == "MOPS" && domains.Count > 0)
                {
                    return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.add.domain.error.limit", this.language));
                }

                string name = args.GetStringValue("name");
                var findDomain = DataBase.DomainFactory.FindByName(name);
                // As with LDAP, only an existing Azure AD domain with the same name is treated as
                // a duplicate.
                if (findDomain != null && findDomain.Type == DomainType.AzureAd)
                {
                    return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.add.domain.azure_ad.error.dublicated", this.language));
                }

                string tenantId = args.GetStringValue("tenantId");
                string clientId = args.GetStringValue("clientId");
                string clientSecret = args.GetStringValue("clientSecret");
                string addition = args.GetStringValue("addition");
                bool selfEnrollment = args.GetBool("selfEnrollment", false);
                // The form's example addition is cleared here. Because the addition is required
                // below, leaving the example text in place counts as a missing value.
                if (addition == "@your-azure-ad-domain-name.com")
                {
                    addition = string.Empty;
                }
                // All five values must be present, or the translated "incomplete" error is
                // returned. That error is looked up without this.language, unlike the other
                // messages here.
                if (((!string.IsNullOrEmpty(tenantId)) && (!string.IsNullOrEmpty(clientId)) && (!string.IsNullOrEmpty(clientSecret)) && (!string.IsNullOrEmpty(name)) && (!string.IsNullOrEmpty(addition))))
                {
                    IDomain domain = null;

                    // The three credentials arrive Base64 encoded and are decoded only after the
                    // completeness check.
                    tenantId = WebTools.DecodeBase64(tenantId);
                    clientId = WebTools.DecodeBase64(clientId);
                    clientSecret = WebTools.DecodeBase64(clientSecret);

                    // test credentials and connection
                    string hostname = name;
                    // With self-enrollment off, TryServerIsValid checks the credentials and
                    // returns the value stored as the domain's Host. A failure throws, before
                    // Create runs, so no domain is created.
                    if (!selfEnrollment)
                    {
                        hostname = AzureAdAuthentication.TryServerIsValid(tenantId, clientId, clientSecret);
                    }

                    domain = DataBase.DomainFactory.Create(DomainType.AzureAd, name, hostname);
                    domain.AzureAd.TenantId = tenantId;
                    domain.AzureAd.ClientId = clientId;
                    domain.AzureAd.ClientSecret = clientSecret;
                    domain.AzureAd.Addition = addition;
                    domain.AzureAd.SelfEnrollment = selfEnrollment;

                    // find highest order and append
                    int order = 0;
                    // Same end-of-list order as the other add methods.
                    foreach (IDomain dom in DataBase.DomainFactory.GetAll())
                    {
                        if (!dom.Oid.Equals(domain.Oid) && dom.Order > order) order = dom.Order;
                    }
                    domain.Order = order + 1;

                    return new JObject()
                    {
                        { "domain", domain.Oid.ToString() },
                    };
                }

                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.add.domain.azure_ad.incomplete"));
            }
            catch (AuthException ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.GetTranslatedMessage(Config.Language));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Deletes a domain through Remover.DeleteDomain, which gets the caller label. An empty or
        /// unknown oid gives the same empty object as a successful delete, so the client cannot
        /// tell the two apart.
        /// </summary>
        public JObject DomainDoDeleteDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        Remover.DeleteDomain(this.execUser, domain);
                    }
                }

                return new JObject();
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Edits an Active Directory domain's host and credentials. The credentials come Base64
        /// encoded, and both empty means the credentials are removed. The hostname must be
        /// non-empty. The domain name resolved through the new host must match the stored name, so
        /// a host cannot move the domain to another directory.
        /// </summary>
        public JObject DomainDoEditAdDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        string hostname = args.GetStringValue("hostname");
                        string name = WebTools.DecodeBase64(args.GetStringValue("username"));
                        string pass = WebTools.DecodeBase64(args.GetStringValue("password"));
                        // The dialog got the placeholder from DomainGetHostnameAndUsername. If it
                        // comes back unchanged, the stored password is used instead.
                        if (pass == this.passReplacement)
                        {
                            pass = domain.Credential.Password;
                        }

                        // Only when both name and password are empty are the credentials removed.
                        // If just one is empty, TryEditDomainWithCredentials is used and returns
                        // the matching "empty" error.
                        bool removeCredentials = (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(pass));

                        if (!string.IsNullOrEmpty(hostname))
                        {
                            if (removeCredentials)
                            {
                                return this.TryEditDomainWithoutCrendentials(domain, hostname);
                            }
                            else
                            {
                                return this.TryEditDomainWithCredentials(domain, hostname, name, pass);
                            }
                        }
                        else
                        {
                            Logger.Management().Error("[{0}] empty hostname given", this.execUser);
                            return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.hostname.empty", this.language));
                        }
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Edits an LDAP domain's name, host, port, SSL flag, credentials and base DN. The
        /// connection is tested with the new values before anything is assigned, so a failed test
        /// leaves the domain unchanged. A missing port defaults to 389 and a missing SSL flag to
        /// false.
        /// </summary>
        public JObject DomainDoEditLdapDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // read data
                        string name = args.GetString("domainName");
                        string hostname = args.GetStringValue("hostname");
                        int port = args.GetInteger("port", 389);
                        bool ssl = args.GetBool("ssl", false);
                        string username = WebTools.DecodeBase64(args.GetStringValue("username"));
                        string password = WebTools.DecodeBase64(args.GetStringValue("password"));
                        string baseDn = args.GetStringValue("baseDn");

                        if (!string.IsNullOrEmpty(hostname))
                        {
                            // The placeholder is replaced by the stored password before the test,
                            // so the test runs with the real secret.
                            if (password == this.passReplacement)
                            {
                                password = domain.Credential.Password;
                            }

                            // Test Connection and Credentials
                            LdapAuthentication.TryServerIsValid(hostname, port, ssl, username, password);

                            // ldap changed but name not so update ldap name
                            if (domain.Name != name)
                            {
                                // Runs while domain.Name still holds the old name, with the new
                                // name as the argument. Name is assigned only afterwards.
                                LdapAuthentication.ChangeLdapName(domain, name);
                            }

                            domain.Host = hostname;
                            domain.Ldap.BaseDn = baseDn;
                            domain.Ldap.Port = port;
                            domain.Ldap.Ssl = ssl;
                            domain.Name = name;

                            // Both values empty removes the stored credential. Otherwise both are
                            // stored, and the log line gives the user name but never the password.
                            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                            {
                                domain.RemoveCredential();
                                Logger.Management().Info("[{0}] domain '{1}': hostname: '{2}', no credentials", this.execUser, domain.Name, domain.Host);
                            }
                            else
                            {
                                domain.Credential.Username = username;
                                domain.Credential.Password = password;
                                Logger.Management().Info("[{0}] domain '{1}': hostname: '{2}', username: '{3}' ", this.execUser, domain.Name, domain.Host, domain.Credential.Username);
                            }
                            
                            return new JObject()
                            {
                                { "hostname", domain.Host }
                            };
                        }
                        else
                        {
                            Logger.Management().Error("[{0}] empty hostname given", this.execUser);
                            return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.hostname.empty", this.language));
                        }
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Edits an Azure AD domain's name, tenant id, client id, client secret, addition and
        /// self-enrollment flag. The ids and the secret arrive Base64 encoded. An empty name is
        /// refused, with the same translated text used for an empty hostname. Without
        /// self-enrollment, the credentials are tested, and the host the test returns is stored.
        /// With it, the name becomes the host.
        /// </summary>
        public JObject DomainDoEditAzureAdDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // read data
                        string name = args.GetString("name");
                        string tenantId = WebTools.DecodeBase64(args.GetStringValue("tenantId"));
                        string clientId = WebTools.DecodeBase64(args.GetStringValue("clientId"));
                        string clientSecret = WebTools.DecodeBase64(args.GetStringValue("clientSecret"));
                        string addition = args.GetString("addition");
                        bool selfEnrollment = args.GetBool("selfEnrollment", false);

                        if (!string.IsNullOrEmpty(name))
                        {
                            // A secret sent back as the placeholder is replaced by the stored
                            // secret before the test.
                            if (clientSecret == this.passReplacement)
                            {
                                clientSecret = domain.AzureAd.ClientSecret;
                            }

                            // Test Credentials
                            string hostname = name;
                            // If the test throws, the general catch runs before any field below is
                            // assigned, and the domain stays unchanged.
                            if (!selfEnrollment)
                            {
                                hostname = AzureAdAuthentication.TryServerIsValid(tenantId, clientId, clientSecret);
                            }

                            domain.Host = hostname;

                            // name changed so update ldap name
                            if (domain.Name != name)
                            {
                                // ChangeLdapName runs while domain.Name still holds the old name,
                                // the same order as in the LDAP edit.
                                LdapAuthentication.ChangeLdapName(domain, name);
                            }

                            domain.Name = name;
                            domain.AzureAd.TenantId = tenantId;
                            domain.AzureAd.ClientId = clientId;
                            domain.AzureAd.ClientSecret = clientSecret;
                            domain.AzureAd.Addition = addition;
                            domain.AzureAd.SelfEnrollment = selfEnrollment;

                            return new JObject();
                        }
                        else
                        {
                            Logger.Management().Error("[{0}] empty name given", this.execUser);
                            return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.hostname.empty", this.language));
                        }
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Edits an Active Directory domain with no credentials. TryGetDomainInfo is called with
        /// empty user and password. Its resolved name must equal the stored name: if the domain is
        /// "CORP" and the new host answers as another domain, or not at all, a translated "domain
        /// name changed" error is returned. On a match, EditDomain stores the host and removes the
        /// credentials.
        /// </summary>
        private JObject TryEditDomainWithoutCrendentials(IDomain domain, string hostname)
        {
            // test if domain name could be resolved and set ldap domain
            string newName = string.Empty;
            string newLdapDomain = string.Empty;
            Tools.TryGetDomainInfo(hostname, "", "", ref newName, ref newLdapDomain);

            if (newName != domain.Name)
            {
                Logger.Management().Error("[{0}] hostname is not valid, domain name changed", this.execUser);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.hostname.domain_name_changed", this.language));
            }

            return this.EditDomain(domain, hostname, string.Empty, string.Empty);
        }

        /// <summary>
        /// Name and password must both be non-empty. The host must then resolve to a name, that
        /// name must equal the stored domain name, and the user and password must pass
        /// IsDomainUsersPasswordValid. Only after all of these checks does EditDomain store the
        /// changes.
        /// </summary>
        private JObject TryEditDomainWithCredentials(IDomain domain, string hostname, string name, string pass)
        {
            // test credentials
            if (string.IsNullOrEmpty(name))
            {
                Logger.Management().Error("[{0}] empty name given", this.execUser);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.credentials.name.empty", this.language));
            }
            if (string.IsNullOrEmpty(pass))
            {
                Logger.Management().Error("[{0}] empty password given", this.execUser);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.credentials.pass.empty", this.language));
            }

            // resolve the name and the ldapDomain
            String newName = string.Empty;
            String newLdapDomain = string.Empty;
            Tools.TryGetDomainInfo(hostname, name, pass, ref newName, ref newLdapDomain);

            // newName starts empty, so an unchanged value means the domain info lookup failed.
            // That failure goes to the System log, not the Management log.
            if (newName == string.Empty)
            {
                Logger.System().Error("Domain informations not received");
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.domain.info.failed", this.language));
            }

            if (newName != domain.Name)
            {
                Logger.Management().Error("[{0}] hostname is not valid, domain name changed", this.execUser);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.hostname.domain_name_changed", this.language));
            }

            // test if username and pass is correct
            if (Tools.IsDomainUsersPasswordValid(hostname, name, pass))
            {
                return this.EditDomain(domain, hostname, name, pass);
            }
            else
            {
                Logger.Management().Error("[{0}] username and pass are not valid", this.execUser);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.box.edit.credentials.wrong", this.language));
            }
        }

        /// <summary>
        /// The shared final step for Active Directory edits, called only after the checks above. It
        /// sets the host, then either removes the credentials (both empty) or stores them, and
        /// returns the new hostname.
        /// </summary>
        private JObject EditDomain(IDomain domain, string hostname, string name, string pass)
        {
            // change domain data
            domain.Host = hostname;

            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(pass))
            {
                domain.RemoveCredential();
                Logger.Management().Info("[{0}] domain '{1}': hostname: '{2}', no credentials", this.execUser, domain.Name, domain.Host);
            }
            else
            {
                domain.Credential.Username = name;
                domain.Credential.Password = pass;
                Logger.Management().Info("[{0}] domain '{1}': hostname: '{2}', username: '{3}' ", this.execUser, domain.Name, domain.Host, domain.Credential.Username);
            }

            return new JObject()
            {
                { "hostname", domain.Host }
            };
        }

        /// <summary>
        /// Sets a domain's stored password from a Base64 value without testing it against the
        /// server. The type of domain is not checked. The log names the setting "AdminPassword",
        /// and the reply uses the translated message key shared with the exec-user password
        /// setting.
        /// </summary>
        public JObject DomainDoChangeLdapPassword(WebRequestArguments args)
        {
            // A local language read fresh from Config, hiding the field captured in the
            // constructor.
            Lang language = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // read data
                        string newpass = WebTools.DecodeBase64(args.GetStringValue("newpass"));
                        domain.Credential.Password = newpass;

                        Logger.Management().Info(string.Format("[{0}] change config setting '{1}'", this.execUser, "AdminPassword"));
                        return new JObject()
                        {
                            { "message", Text.GetText("setting.box.change.exec.user.pass.message", language) }
                        };
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Sets the stored Azure AD client secret from a Base64 value without testing it. Unlike
        /// the edit path, it does not check for the placeholder. The reply uses the same translated
        /// message as the password change.
        /// </summary>
        public JObject DomainDoChangeAzureAdClientSecret(WebRequestArguments args)
        {
            Lang language = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");

                if (!string.IsNullOrEmpty(oid))
                {
                    var domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid));
                    if (domain != null)
                    {
                        string newClientSecret = WebTools.DecodeBase64(args.GetStringValue("newClientSecret"));
                        domain.AzureAd.ClientSecret = newClientSecret;

                        Logger.Management().Info(string.Format("[{0}] change config setting '{1}'", this.execUser, "ClientSecret"));

                        return new JObject()
                        {
                            { "message", Text.GetText("setting.box.change.exec.user.pass.message", language) }
                        };
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns the display names of the Azure AD groups that are not yet in the domain's group
        /// filter, ready to be offered for adding. Except also removes duplicates: groups A, B, B,
        /// C with filter B give A and C. Other domain types, and self-enrollment domains, get an
        /// empty object.
        /// </summary>
        public JObject DomainGetAzureAdGroups(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        if (domain.Type == DomainType.AzureAd && !domain.AzureAd.SelfEnrollment)
                        {
                            var groups = new List<string>();

                            foreach (AzureAdAuthentication.AzureAdGroup group in AzureAdAuthentication.GetAllGroups(domain))
                            {
                                groups.Add(group.DisplayName);
                            }

                            return new JObject
                        {
                            { "groups", new JArray(groups.Except(domain.GroupFilter).ToList()) }
                        };
                        }
                        else
                        {
                            return new JObject();
                        }
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Removes the domain's stored credentials and returns a translated success text under
        /// "value". This method takes a plain string map, not WebRequestArguments.
        /// </summary>
        public JObject DomainDoRemoveCredentials(ToolBox.Misc.Map<string, string> args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        domain.RemoveCredential();
                        Logger.Management().Info("[{0}] domain '{1}': remove credentials", this.execUser, domain.Name);

                        return new JObject()
                        {
                            { "value", Text.GetText("domain.box.credentials.clear.succeeded", this.language) },
                        };
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes one domain setting. "type" holds a dotted key and "value" holds the new value.
        /// "domain.order" is handled here, and every other key is split at its first dot into a
        /// group and an attribute, then handed to that group's helper. An unknown group, or a key
        /// with no dot, throws and is returned as an error.
        /// </summary>
        public JObject DomainDoChangeSetting(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");
                string attName = args.GetStringValue("type");
                string attValue = args.GetStringValue("value");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // Inserts the domain at the requested position. The value is clamped to at
                        // least 1, and a non-numeric value makes int.Parse throw. The reply echoes
                        // the raw input, so "0" is stored as 1 but returned as "0".
                        if (attName == "domain.order")
                        {
                            // set new order
                            int order = int.Parse(attValue);
                            if (order < 1)
                                order = 1;

                            int prevOrderVal = -1;
                            int add = 0;
                            // Moves the other domains up to make room. A domain at the target
                            // Order starts a +1 shift, and the shift carries on while each next
                            // Order is not above the last shifted one. For example, others at 1,
                            // 2, 3 with target 2 become 1, 3, 4, and others at 1, 2, 5 become 1,
                            // 3, 5. This walk works only if GetAll gives the domains in ascending
                            // Order.
                            foreach (IDomain d in DataBase.DomainFactory.GetAll())
                            {
                                if (!d.Oid.Equals(domain.Oid))
                                {
                                    if (d.Order > prevOrderVal) add = 0;
                                    if (d.Order == order) add = 1;
                                    d.Order = d.Order + add;
                                    prevOrderVal = d.Order;
                                }
                            }
                            domain.Order = order;

                            return new JObject()
                            {
                                { "value", attValue }
                            };
                        }

                        // The split is limited to two parts, so "quota.total.switch" gives the
                        // group "quota" and the attribute "total.switch", which ChangeQuota splits
                        // again.
                        string[] split = attName.Split(".".ToCharArray(), 2);
                        string type = split[0];
                        string attribute = split[1];

                        switch (type)
                        {
                            case "import": return this.ChangeImport(attribute, attValue, domain);
                            case "fields": return this.ChangeField(attribute, attValue, domain);
                            case "default_user": return this.ChangeDefaultUser(attribute, attValue, domain);
                            case "projects": return this.ChangeProjectSettings(attribute, attValue, domain);
                            case "balance": return this.ChangeBalance(attribute, attValue, domain);
                            case "quota": return this.ChangeQuota(attribute, attValue, domain);
                            default: throw new ArgumentException("could not change unknown domain setting: " + attName);
                        }
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Handles the "import" group. The PIN length is stored as an int. Container is set through
        /// "filter". The OU and group filters are added or removed, and the reply is the resulting
        /// list. The remaining attributes are on/off flags, which answer {"on":bool}.
        /// </summary>
        private JObject ChangeImport(string attribute, string value, IDomain domain)
        {
            if (attribute == "random_pin_length")
            {
                int pinLength = 5;
                // TryParse writes 0 to its out argument when it fails, so a non-numeric length
                // stores 0. The initial 5 is never kept.
                int.TryParse(value, out pinLength);
                domain.Import.RandomPinLength = pinLength;
                Logger.Management().Info("[{0}] domain '{1}': '{2}' set to {3}", this.execUser, domain.Name, attribute, domain.Import.RandomPinLength);
                return new JObject() { { attribute, domain.Import.RandomPinLength } };
            }
            if (attribute == "filter")
            {
                domain.Container = value;
                return new JObject() { { attribute, domain.Container } };
            }

            // Only the exact string "true" means on. Every other value, including "True" or "1",
            // means off.
            bool on = value == "true";
            switch (attribute)
            {
                case "oufilter_add":
                    domain.AddOuFilter(value);
                    Logger.Management().Info("Added new ou filter: " + value);
                    return new JObject() { { "value", new JArray(domain.OuFilter) } };
                case "oufilter_remove":
                    // Splitting on the characters '[' and ']' and dropping empty parts turns
                    // "[OU=a][OU=b]" into "OU=a" and "OU=b". Every matching pattern is removed in
                    // one call.
                    string[] patternsOu = value.Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    domain.RemoveOuFilters(patternsOu);
                    return new JObject() { { "value", new JArray(domain.OuFilter) } };
                case "groupfilter_add":
                    domain.AddGroupFilter(value);
                    return new JObject() { { "value", new JArray(domain.GroupFilter) } };
                case "groupfilter_remove":
                    string[] patternsGroup = value.Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    domain.RemoveGroupFilters(patternsGroup);
                    return new JObject() { { "value", new JArray(domain.GroupFilter) } };
                case "ignore_disabled": domain.Import.IgnoreDisabledUserAccounts = on; break;
                case "ignore_guests": domain.Import.AzureAdIgnoreGuests = on; break;
                case "overwrite_internal": domain.Import.OverwriteInternalUser = on; break;
                case "delete_unknown": domain.Import.DeleteUnknownUser = on; break;
                case "generate_random_pin":
                    // A self-enrollment domain always keeps random PIN generation on. The flag is
                    // set to true and an exception is thrown, so the caller gets an error even
                    // though the value was written.
                    if (domain.AzureAd.SelfEnrollment)
                    {
                        domain.Import.GenerateRandomPin = true;
                        throw new ArgumentException("could not change domain setting: " + attribute);
                    }
                    domain.Import.GenerateRandomPin = on;
                    break;
                case "email_pin": domain.Import.EmailPin = on; break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }
            Logger.Management().Info("[{0}] domain '{1}': '{2}' switched {3}", this.execUser, domain.Name, attribute, on ? "on" : "off");
            return new JObject() { { "on", on } };
        }

        /// <summary>
        /// Handles the "fields" group: which user attribute feeds each user property. Text values
        /// are stored as given. The two alias flags go through ParseBool with false as the default.
        /// The workflow error timeout is parsed with int.Parse, which throws on non-numeric input.
        /// "testuser" is accepted and changes nothing. The raw value is echoed back.
        /// </summary>
        private JObject ChangeField(string attribute, string value, IDomain domain)
        {
            switch (attribute)
            {
                case "fullname": domain.Fields.Fullname = value; break;
                case "alias": domain.Fields.Alias = value; break;
                case "alias_remove_spaces": domain.Fields.AliasRemoveSpaces = WebRequestArguments.ParseBool(value, false); break;
                case "alias_remove_old": domain.Fields.AliasRemoveOld = WebRequestArguments.ParseBool(value, false); break;
                case "email": domain.Fields.Email = value; break;
                case "home_directory": domain.Fields.HomeDirectory = value; break;
                case "custom_home_directory": domain.Fields.CustomHomeDirectory = value; break;
                case "department": domain.Fields.Department = value; break;
                case "card": domain.Fields.CardNumber = value; break;
                case "pin": domain.Fields.Pin = value; break;
                case "company": domain.Fields.Company = value; break;
                case "user_filter": domain.Ldap.UserFilter = value; break;
                case "uid": domain.Ldap.Uid = value; break;
                case "workflow_error_timeout": domain.Ewb.WorkflowErrorTimeout = int.Parse(value); break;
                case "testuser": break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }
            Logger.Management().Info("[{0}] domain '{1}': '{2}' set to '{3}'", this.execUser, domain.Name, attribute, value);
            return new JObject() { { "value", value } };
        }

        /// <summary>
        /// Handles the "default_user" group: settings copied to newly imported users and job-list
        /// behaviour. The two enums are parsed from text, and the job-list sort falls back to
        /// DateTimeDesc. The reply is always {"on":bool}, which is false for enum values because
        /// they never equal "true".
        /// </summary>
        private JObject ChangeDefaultUser(string attribute, string value, IDomain domain)
        {
            bool on = value == "true";
            switch (attribute)
            {
                case "acc_type": domain.DefaultUser.AccountingType = value.Parse<UserAccType>(); break;
                case "popup_type": domain.DefaultUser.PopupType = value.Parse<PopupType>(); break;
                case "force_duplex": domain.DefaultUser.ForceDuplex = on; break;
                // Default duplex and default simplex exclude each other. Turning one on turns the
                // other off, and turning one off leaves the other as it was.
                case "default_duplex": domain.DefaultUser.DefaultDuplex = on; if (domain.DefaultUser.DefaultDuplex) domain.DefaultUser.DefaultSimplex = false; break;
                case "default_simplex": domain.DefaultUser.DefaultSimplex = on; if (domain.DefaultUser.DefaultSimplex) domain.DefaultUser.DefaultDuplex = false; break;
                case "force_mono": domain.DefaultUser.ForceMono = on; break;
                case "default_mono": domain.DefaultUser.DefaultMono = on; break;
                case "force_erasable_blue": domain.DefaultUser.ForceErasableBlue = on; break;
                case "do_not_print_if_low_paper": domain.DefaultUser.DoNotPrintIfLowPaper = on; break;
                case "ewb_directly_to_joblist": domain.Ewb.DirectlyToJoblist = on; break;
                // Turning quick print on also turns off the default for keeping jobs after
                // printing. Turning it off restores nothing.
                case "ewb_quick_print": domain.Ewb.QuickPrint = on; if (domain.Ewb.QuickPrint) domain.Ewb.KeepJobsAfterPrintingDefault = false; break;
                case "ewb_quick_print_notify": domain.Ewb.QuickPrintNotify = on; break;
                case "ewb_keep_default": domain.Ewb.KeepJobsAfterPrintingDefault = on; break;
                case "ewb_keep_editable": domain.Ewb.KeepJobsAfterPrintingUserEditable = on; break;
                case "ewb_show_print_and_keep_button": domain.Ewb.ShowPrintAndKeepButton = on; break;
                case "ewb_joblist_sort": domain.Ewb.JoblistSort = value.Parse<EwbJoblistSort>(EwbJoblistSort.DateTimeDesc); break;
                case "workflow_delete_on_logout": domain.Ewb.WorkflowDeleteOnLogout = on; break;
                case "workflow_cancel_running": domain.Ewb.WorkflowCancelRunning = on; break;
                case "workflow_delete_on_error": domain.Ewb.WorkflowDeleteOnError = on; break;
                case "activated": domain.DefaultUser.IsActivated = on; break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }
            Logger.Management().Info("[{0}] domain '{1}': '{2}' set to {3}", this.execUser, domain.Name, attribute, value);
            return new JObject() { { "on", on } };
        }

        /// <summary>
        /// Handles the "projects" group, where each attribute is a plain on/off flag and the reply
        /// is {"on":bool}.
        /// </summary>
        private JObject ChangeProjectSettings(string attribute, string value, IDomain domain)
        {
            bool on = value == "true";
            switch (attribute)
            {
                case "use": domain.ProjectSettings.Use = on; break;
                case "required": domain.ProjectSettings.Required = on; break;
                case "skip_if_none": domain.ProjectSettings.SkipIfNone = on; break;
                case "manual": domain.ProjectSettings.Manual = on; break;
                case "manual_subproject": domain.ProjectSettings.ManualSubproject = on; break;
                case "add_manual": domain.ProjectSettings.AddManual = on; break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }
            Logger.Management().Info("[{0}] domain '{1}': '{2}' set to {3}", this.execUser, domain.Name, attribute, value);
            return new JObject() { { "on", on } };
        }

        /// <summary>
        /// Handles the "balance" group. "warning" and "use_ebx_prices" are flags. Every other
        /// attribute is an amount, parsed by CurrencyParser in the configured decimal format and
        /// echoed back in the same format.
        /// </summary>
        private JObject ChangeBalance(string attribute, string value, IDomain domain)
        {
            bool currencyAsDecimal = Config.CurrencyFormatUsage;
            if (attribute == "warning" || attribute == "use_ebx_prices")
            {
                bool on = value == "true";
                switch (attribute)
                {
                    case "warning": domain.Balance.Warning = on; break;
                    case "use_ebx_prices": domain.Balance.UseEbxPrices = on; break;
                }
                Logger.Management().Info("[{0}] domain '{1}': '{2}' switched {3}", this.execUser, domain.Name, attribute, on ? "on" : "off");
                return new JObject() { { "on", on } };
            }

            int intVal = CurrencyParser.ParseFromRequest(value, currencyAsDecimal);
            // Value, limit and warning limit may be negative. The per-page and per-scan prices
            // must be 0 or more.
            bool isValidPrice = intVal >= 0;
            bool priceFailure = false;
            switch (attribute)
            {
                case "value": domain.Balance.Value = intVal; break;
                case "limit": domain.Balance.Limit = intVal; break;
                case "warn_limit": domain.Balance.WarnLimit = intVal; break;
                case "black_small": if (isValidPrice) { domain.Balance.Prices.BlackSmall = intVal; } else { priceFailure = true; } break;
                case "black_large": if (isValidPrice) { domain.Balance.Prices.BlackLarge = intVal; } else { priceFailure = true; } break;
                case "full_color_small": if (isValidPrice) { domain.Balance.Prices.FullColorSmall = intVal; } else { priceFailure = true; } break;
                case "full_color_large": if (isValidPrice) { domain.Balance.Prices.FullColorLarge = intVal; } else { priceFailure = true; } break;
                case "twin_color_small": if (isValidPrice) { domain.Balance.Prices.TwinColorSmall = intVal; } else { priceFailure = true; } break;
                case "twin_color_large": if (isValidPrice) { domain.Balance.Prices.TwinColorLarge = intVal; } else { priceFailure = true; } break;
                case "erasable_blue_large": if (isValidPrice) { domain.Balance.Prices.ErasableBlueLarge = intVal; } else { priceFailure = true; } break;
                case "erasable_blue_small": if (isValidPrice) { domain.Balance.Prices.ErasableBlueSmall = intVal; } else { priceFailure = true; } break;
                case "scan_color": if (isValidPrice) { domain.Balance.Prices.ScanColor = intVal; } else { priceFailure = true; } break;
                case "scan_black": if (isValidPrice) { domain.Balance.Prices.ScanBlack = intVal; } else { priceFailure = true; } break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }

            // react to failure
            if (priceFailure)
            {
                Logger.Management().Info("[{0}] domain '{1}': '{2}' prevented to set price to {3}", this.execUser, domain.Name, attribute, intVal);
                return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("domain.panel.balance.prices.error.negative_price", this.language));
            }

            Logger.Management().Info("[{0}] domain '{1}': '{2}' set to {3}", this.execUser, domain.Name, attribute, intVal);
            return new JObject() { { "value", new CurrencyBuilder().Create(intVal, currencyAsDecimal, false) } };
        }

        /// <summary>
        /// Handles the "quota" group, where the attribute is "&lt;quota type&gt;.switch" or
        /// "&lt;quota type&gt;.input", such as "total.switch" or "color.input". An attribute
        /// without a dot fails on split[1], and the general catch returns the error.
        /// </summary>
        private JObject ChangeQuota(string attribute, string value, IDomain domain)
        {
            string[] split = attribute.Split(".".ToCharArray(), 2);
            string quotaType = split[0];
            string valueType = split[1];

            // parse data
            var type = quotaType.Parse<QuotaTypes>();
            bool enabled = value == "true";
            bool intOk = int.TryParse(value, out int intVal);
            int? newVal = null;
            // "switch" with "true" stores 0, which enables the quota. Any other value stores null,
            // which disables it.
            if (valueType == "switch")
            {
                // activate/ deactivate
                newVal = enabled ? 0 : (int?)null;
            }
            else if (valueType == "input")
            {
                // changeable int value
                if (!intOk)
                {
                    // Non-numeric input changes nothing and returns the current value instead.
                    // GetAllQuotas is indexed with the quota type string exactly as it was sent.
                    return new JObject() { { "value", domain.Quota.GetAllQuotas()[quotaType] } };
                }
                // Any integer is accepted, including negative numbers. For example, "color.input"
                // with "150" stores 150.
                newVal = intVal;
            }
            else
            {
                throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }

            // set new value
            switch (type)
            {
                case QuotaTypes.Total: domain.Quota.Total = newVal; break;
                case QuotaTypes.Color: domain.Quota.Color = newVal; break;
                case QuotaTypes.Print: domain.Quota.Print = newVal; break;
                case QuotaTypes.Copy: domain.Quota.Copy = newVal; break;
                case QuotaTypes.Scan: domain.Quota.Scan = newVal; break;
                case QuotaTypes.Fax: domain.Quota.Fax = newVal; break;
                default: throw new ArgumentException("could not change unknown domain setting: " + attribute);
            }
            Logger.Management().Info("[{0}] domain '{1}': '{2}' set to {3}", this.execUser, domain.Name, attribute, value);
            return new JObject() { { "value", newVal } };
        }

        /// <summary>
        /// Starts a user import for one domain under the shared ManuallyStartedUserImport process.
        /// A running import gives a translated error. A freshly created process starts Synchronize.
        /// Any other state returns the domain name without starting anything.
        /// </summary>
        public JObject DomainDoStartImport(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");

                IDomain domain = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    if ((domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid))) != null)
                    {
                        // Create is called each time; its State decides whether an import may
                        // start. The same key is used by DomainGetAllDomains and
                        // DomainGetImportStatus when they look the process up.
                        SyncProcess getStatus = SyncProcess.Create(SyncProcess.ManuallyStartedUserImport);
                        if (getStatus.State == SyncProcess.SyncState.Running)
                        {
                            return WebTools.CreateErrorJson(Text.GetText("domain.box.import.is.running", this.language));
                        }

                        if (getStatus.State == SyncProcess.SyncState.Created)
                        {
                            Logger.Management().Info("[{0}] user import for domain '{1}' started", this.execUser, domain.Name);
                            getStatus.Synchronize(domain);
                        }

                        return new JObject() {
                                { "domain", domain.Name },
                            };
                    }
                }

                Logger.Management().Error("[{0}] unknown domain BsonId '{1}'", this.execUser, oid);
                return WebTools.CreateErrorJson("unknown domain");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Polled by the UI while an import runs. It returns "None" when no instance exists.
        /// Otherwise it returns the state name, the total and imported user counts, and
        /// "last_error" when that is not empty.
        /// </summary>
        public JObject DomainGetImportStatus()
        {
            try
            {
                JObject obj = new JObject();
                var proc = SyncProcess.FindInstance(SyncProcess.ManuallyStartedUserImport);
                if (proc != null)
                {
                    obj.Add("state", proc.State.ToString());
                    obj.Add("absolute", proc.CountAll);
                    obj.Add("imported", proc.Imported);
                    if (!string.IsNullOrEmpty(proc.LastError))
                        obj.Add("last_error", proc.LastError);
                }
                else
                {
                    obj.Add("state", "None");
                }
                return obj;

            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Looks up one user in an LDAP domain and returns the mapped user attributes, so the admin
        /// can check the field settings. An unknown domain gives an empty object, not an error.
        /// </summary>
        public JObject DomainTestLdapDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");
                string username = args.GetStringValue("username");

                IDomain domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid));

                JObject json = new JObject();
                if (domain != null)
                {
                    LdapAuthentication.LdapUser user = null;
                    try
                    {
                        // If the lookup by user name throws, the same input is searched as a value
                        // of the configured card number attribute. If that also finds nothing, the
                        // first exception is thrown again.
                        user = LdapAuthentication.GetUser(domain, username);
                    }
                    catch (Exception e)
                    {
                        user = LdapAuthentication.GetUser(domain, domain.Fields.CardNumber, username);
                        if (user == null) throw e;
                    }


                    JObject jsonFields = new JObject();
                    jsonFields.Add("userDn", user.DistinguishedName);
                    jsonFields.Add("name", user.Name);
                    jsonFields.Add("username", user.FullName);
                    jsonFields.Add("email", user.Email);
                    jsonFields.Add("homedirectory", user.HomeDirectory);
                    jsonFields.Add("department", user.Department);
                    jsonFields.Add("cardId", user.CardId);
                    jsonFields.Add("pin", user.Pin);

                    json.Add("fields", jsonFields);
                }

                return json;
            }
            catch (AuthException ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.GetTranslatedMessage(Config.Language));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Looks up one Azure AD user and returns the mapped attributes, the user's groups and a
        /// dump of all user attributes. With a password, the typed name is first resolved to a full
        /// user principal name. An unknown domain gives an empty object.
        /// </summary>
        public JObject DomainTestAzureAdDomain(WebRequestArguments args)
        {
            try
            {
                string oid = args.GetStringValue("oid");
                string username = args.GetStringValue("username");
                string password = args.GetStringValue("password");

                IDomain domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid));

                JObject json = new JObject();
                if (domain != null)
                {
                    // resolve whole upn if only name part was typed
                    if (!string.IsNullOrEmpty(password))
                    {
                        username = AzureAdAuthentication.ValidateUnknownUser(domain, username, password);
                    }

                    // get user record
                    AzureAdAuthentication.AzureAdUser user = null;
                    try
                    {
                        // Lookup order: first by user name. If that throws, the input is searched
                        // as a card number, then as a PIN. A user found by any step is used, and
                        // the error rethrown depends on which step failed.
                        user = AzureAdAuthentication.GetUser(domain, username);
                    }
                    catch (Exception getUserError)
                    {
                        // try card number
                        try
                        {
                            user = AzureAdAuthentication.SearchUser(domain, domain.Fields.CardNumber, username);
                        }
                        catch (Exception e)
                        {
                            // try pin
                            if (user == null)
                            {
                                // Reached only when the card search threw. If the PIN search also
                                // finds no one, the card search's exception is rethrown.
                                user = AzureAdAuthentication.SearchUser(domain, domain.Fields.Pin, username);

                                if (user == null) throw e;
                            }
                        }

                        // card search found nothing without an error, so try pin
                        if (user == null)
                        {
                            // Reached when the card search returned null without throwing. If the
                            // PIN search also returns null, the original exception from the
                            // user-name lookup is rethrown.
                            user = AzureAdAuthentication.SearchUser(domain, domain.Fields.Pin, username);

                            if (user == null) throw getUserError;
                        }
                    }

                    string groupList = string.Empty;
                    List<string> azureUserGroups = AzureAdAuthentication.GetGroupsForUserForTest(domain, user);
                    // The user's groups are joined as "A, B, C". No groups gives an empty string.
                    if (azureUserGroups.Count > 0)
                    {
                        groupList = string.Join(", ", azureUserGroups);
                    }

                    JObject jsonFields = new JObject();
                    jsonFields.Add("upn", user.UserPrincipalName);
                    jsonFields.Add("id", user.ObjectId);
                    jsonFields.Add("fullname", user.FullName);
                    jsonFields.Add("alias", user.Alias);
                    // Enabled and guest status are sent as translated words, not booleans. The
                    // lookup uses GetText without a language.
                    jsonFields.Add("enabled", (user.AccountEnabled ? Text.GetText("domain.box.test.enabled_yes") : Text.GetText("domain.box.test.enabled_no")));
                    jsonFields.Add("guest", (user.isGuest ? Text.GetText("domain.box.test.guest_guest") : Text.GetText("domain.box.test.guest_member")));
                    jsonFields.Add("email", user.Email);
                    jsonFields.Add("homedirectory", user.HomeDirectory);
                    jsonFields.Add("department", user.Department);
                    jsonFields.Add("cardId", user.CardNumber);
                    jsonFields.Add("pin", user.Pin);
                    jsonFields.Add("groups", groupList);

                    string allAttributes = string.Empty;
                    try
                    {
                        // A failure here does not fail the test. It is logged, and its message is
                        // shown in place of the attribute dump.
                        allAttributes = AzureAdAuthentication.GetAllUserAttributes(domain, user.ObjectId);
                    }
                    catch (Exception e)
                    {
                        Logger.Management().Error(e);
                        allAttributes = e.Message;
                    }
                    jsonFields.Add("allAttributes", allAttributes);

                    json.Add("fields", jsonFields);
                }

                return json;
            }
            catch (AuthException ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.GetTranslatedMessage(Config.Language));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        // Azure test buttons
        public JObject DomainAzureAdResetToken(WebRequestArguments args)
        {
            // Neither token method has a try/catch, so exceptions from parsing the oid, looking up
            // the domain or calling AzureAdAuthentication reach the caller. ResetToken returns its
            // result text through the out parameter.
            string oid = args.GetStringValue("oid");
            var domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid));

            AzureAdAuthentication.ResetToken(domain, out string message);
            return new JObject() {
                { "message", message }
            };
        }

        // Azure test buttons
        public JObject DomainAzureAdCheckToken(WebRequestArguments args)
        {
            // Returns the text from CheckToken under "message" without changing the domain.
            string oid = args.GetStringValue("oid");
            var domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(oid));

            return new JObject() {
                { "message", AzureAdAuthentication.CheckToken(domain) }
            };
        }
    }
}
