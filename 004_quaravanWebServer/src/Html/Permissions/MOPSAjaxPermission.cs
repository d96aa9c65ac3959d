/*
 * Decides whether an administrator of this role may run an AJAX query by checking the query
 * against a table of locked queries that the private constructor builds once. GetInstance creates
 * that single instance on first use and keeps it in a static field. An entry with a null list
 * blocks its query and every query whose name starts with the key. An entry with a field list
 * blocks its exact query only when the request's name, type or attr argument equals a listed
 * field. IsQueryPermitted returns true when no entry blocks.
 */
using System.Collections.Generic;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Html.Permissions
{
    /// <summary>
    /// Class with the logic of the permissions needed to access web server tasks in accordance with the user's admin rol
    /// </summary>
    public abstract class AjaxPermissionBase
    {
        /// <summary>
        /// Validates whether the <see cref="IAjaxRequest"/> query is permited by the administrator's permissions
        /// </summary>
        /// <param name="query"><see cref="IAjaxRequest"/> request query</param>
        /// <param name="webArgs"><see cref="WebRequestArguments"/> list of parameters sended in the request</param>
        /// <returns>True to allowed, false otherwise</returns>
        abstract internal bool IsQueryPermitted(string query, ref WebRequestArguments webArgs);

        /// <summary>
        /// Dictionary of the denied queries to the administrator.
        /// Key: query name.
        /// Value/not null: List of the denied fields associated for the query
        /// Value/null: This query should not be manipulated by this administrator
        /// </summary>
        protected Dictionary<string, List<string>> lockedQuerys = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// Class with the logic of the permissions needed to access web server tasks in accordance with the user's admin rol
    /// Engineer rol tasks only
    /// </summary>
    internal class MOPSAjaxPermission : AjaxPermissionBase
    {
        /// <summary>
        /// Shared instance; it stays null until the first GetInstance call.
        /// </summary>
        static MOPSAjaxPermission ajaxPermission;

        /// <summary>
        /// Private, so GetInstance is the only way to get an instance. Dictionary.Add throws on a
        /// duplicate key, so each query name may be added only once here.
        /// </summary>
        private MOPSAjaxPermission()
        {
            // An entry with a list leaves the query open and denies only these field names.
            lockedQuerys.Add("UserBatchChangeAttribute", new List<string>()
                    {
                        "setBalance",
                        "addBalance",
                        "reduceBalance",
                        "setLimit",
                        "usePrices"
                    });
            // Null entries lock the whole query, and by prefix matching also any longer query name
            // that begins with the key.
            lockedQuerys.Add("UserBatchSetPrices", null);
            lockedQuerys.Add("UserBatchChangePrintSettings", null);
            lockedQuerys.Add("UserBatchChangeEwbSettings", null);
            lockedQuerys.Add("UserBatchChangeProject", null);
            lockedQuerys.Add("UserBatchSetQuotas", null);
            // Setting names denied for UserChangeSetting, matched against the request's name, type
            // or attr value.
            lockedQuerys.Add("UserChangeSetting", new List<string>() {
                    "force_duplex", "force_mono", 
                    "ewbsettings.ewb_joblist_sort", "ewbsettings.ewb_directly_to_joblist",
                    "adminrole_use","adminrole_user","adminrole_departments","adminrole_permissions",
                    "adminrole_projects","adminrole_domains","adminrole_queues","adminrole_solvimex","adminrole_netCardReader",
                    "adminrole_mobilePrint","adminrole_reports","adminrole_accounting","adminrole_general","adminrole_setting_user",
                    "adminrole_dashboard","adminrole_schedules","adminrole_rules","adminrole_readerProfiles",
                    "adminrole_encrypt_record","adminrole_load_up",
                    "project_use",
                    "project_required","project_skip_if_none","project_manual", "project_manual_subproject", 
                    "project_add_manual", "project_add","project_remove",
                    "pin","alias_add", "homeDir","accounting_type", "teamprint_allow_private"
            }); // special attributes blocked
            lockedQuerys.Add("UserGetReservedBudgetDevices", null);
            lockedQuerys.Add("UserResetReservedBudget", null);
            lockedQuerys.Add("DepartmentChangePrintSetting", null);
            lockedQuerys.Add("DepartmentDoEnableQuotas", null);
            lockedQuerys.Add("DepartmentDoSwitchQuota", null);
            lockedQuerys.Add("DepartmentDoEditQuotaData", null);
            // These short keys act as prefixes, so for example a query named "ProjectDoAdd" is
            // denied by the "Project" entry.
            lockedQuerys.Add("Permission", null);
            lockedQuerys.Add("Project", null);
            lockedQuerys.Add("Ebx", null);
            lockedQuerys.Add("Activity", null);
            lockedQuerys.Add("Rules", null);
            lockedQuerys.Add("SettingDoSwitchLicenseEbx", null);
            // Setting names denied for SettingDoChange.
            lockedQuerys.Add("SettingDoChange", new List<string>() {
                "snmptrap.port", "snmptrap.on",
                "domain_user_sync_department",
                "radius.usage","radius.server_ip_1","radius.server_ip_2","radius.auth_port","radius.shared_secret","radius.nas_identifier",
                "radius.domain_aliases_usage","radius.domain_aliases",
                "userportal.pin_selfassignment",
                "userportal.pin_length","userportal.braintree_enabled","userportal.braintree_sandbox","userportal.braintree_merchant_id",
                "userportal.braintree_public_key","userportal.braintree_private_key","userportal.braintree_deposit_values",
                "ldap.name","ldap.base","ldap.admin","ldap.port_no_ssl_on","ldap.port_on","ldap.port_no_ssl","ldap.port",
                "add_monitor","dontcreate_previews","accounting_user_system","accounting_user_fax_received","custom_home_dir","radius_usage",
                "currency.format_use", "enable_pin_auth", 
                "auto_config_bririto_icon_home_screen", "auto_config_function_key_1", "auto_config_function_key_2", 
                "auto_config_default_screen", "auto_config_auto_clear_time", "auto_change_login_user", "enable_guidance_screen"
            });
            // Domain setting names denied for DomainDoChangeSetting.
            lockedQuerys.Add("DomainDoChangeSetting", new List<string>() {
                        "import.generate_random_pin", "import.random_pin_length", "import.email_pin",
                        "fields.home_directory","fields.pin",
                        "default_user.force_duplex","default_user.force_mono","default_user.ewb_directly_to_joblist","default_user.ewb_joblist_sort",
                        "projects.add_manual","projects.manual_subproject","projects.manual","projects.skip_if_none","projects.required","projects.use"
            });

        }

        public static MOPSAjaxPermission GetInstance()
        {
            // The instance is built lazily on the first call, and later calls return the same
            // object with its table already filled.
            if (ajaxPermission == null)
            {
                ajaxPermission = new MOPSAjaxPermission();
            }
            return ajaxPermission;
        }

        internal override bool IsQueryPermitted(string query, ref WebRequestArguments webArgs)
        {
            // Every entry is checked in turn, and the first entry that blocks the query ends the
            // search with false.
            foreach (KeyValuePair<string, List<string>> k in lockedQuerys)
            {
                if (k.Value == null)
                {
                    if (k.Key == query)
                        return false;
                    // StartsWith also covers an exact match, so this denies any query that has the
                    // key as its prefix.
                    if (!query.StartsWith(k.Key))
                        continue;
                    return false;
                }
                // Field-list entries apply only to an exact name match; a longer query name with
                // this key as prefix passes this entry.
                if (k.Key == query)
                {
                    // The arguments go through ToMap before the three values are read. This
                    // happens only for a field-list entry whose key equals the query.
                    webArgs.ToMap();
                    // The name, type and attr values are gathered, and a match of any one of them
                    // is enough to deny.
                    List<string> temp = new List<string>();
                    temp.Add(webArgs.GetStringValue("name"));
                    temp.Add(webArgs.GetStringValue("type"));
                    temp.Add(webArgs.GetStringValue("attr"));
                    foreach (string fieldName in temp)
                    {
                        // Example: UserBatchChangeAttribute with attr "setBalance" matches a
                        // listed field and returns false.
                        if (k.Value.Contains(fieldName))
                        {
                            return false;
                        }
                    }

                }

            }
            // Reached when no entry blocked the query, which includes a query that is not in the
            // table at all.
            return true;
        }

    }
}
