using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;

using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax;

/// <summary>
///   Manager for all department related AJAX requests.
/// </summary>
internal sealed class AjaxDepartmentPage
{
    /// <summary>
    /// Prefix that identifies the session in every log line and in the batch factory calls. It has
    /// the form "&lt;ExecUser&gt; - &lt;RemoteAddress&gt;".
    /// </summary>
    private string execUser = string.Empty;

    /// <summary>
    ///   Constructor
    /// </summary>
    /// <param name="session">Management session which is executed the request</param>
    public AjaxDepartmentPage(ManagementSession session)
    {
        execUser = session.ExecUser + " - " + session.RemoteAddress;
    }

    #region public methods

    /// <summary>
    ///   [AJAX] handles request for the fields to search in
    /// </summary>
    /// <returns></returns>
    public JObject DepartmentGetSearchFields()
    {
        // Any exception is logged and its message returned as error JSON, so the AJAX caller
        // always gets a JSON object back.
        try
        {
            JObject result = new JObject();
            JArray fields = new JArray();

            // Each entry is (filter value sent back by the grid, text key for the short label,
            // text key for the long label). The value "quota_not_used" uses "no_quota" text keys,
            // and the value is what the filter matches on.
            List<Tuple<string, string, string>> fieldNames = new()
            {
                Tuple.Create("name", "department.list.search.field.name.short", "department.list.search.field.name.long"),
                Tuple.Create("description", "department.list.search.field.description.short", "department.list.search.field.description.long"),
                Tuple.Create("use_quota", "department.list.search.field.use_quota.short", "department.list.search.field.use_quota.long"),
                Tuple.Create("quota_not_used", "department.list.search.field.no_quota.short", "department.list.search.field.no_quota.long")
            };

            IEnumerable<JObject> fieldsEnumerable = fieldNames.Select(x => new JObject
            {
                { "value", x.Item1 },
                { "name", Text.GetText(x.Item2) },
                { "name_long", Text.GetText(x.Item3) }
            });

            result.Add("searchFields", new JArray(fieldsEnumerable));

            return result;
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentGetSearchFields)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] returns a map of all existing departments
    /// </summary>
    /// <returns>All existing departments</returns>
    public JObject DepartmentGetAll()
    {
        try
        {
            // Unfiltered list of every department with only oid and name. The overload that takes
            // arguments applies filter, sorting and paging.
            IEnumerable<JObject> departments = DataBase.DepartmentFactory.GetAll().Select(d =>
                new JObject
                {
                    { "oid", d.Oid.ToString() },
                    { "name", d.Name }
                });

            return new JObject
            {
                { "departments", new JArray(departments) }
            };
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentGetAll)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] return info of all existing departments according to the current filter and sorting
    /// </summary>
    /// <param name="args">Table parameters (filter, sorting, pagination)</param>
    /// <returns>All existing departments</returns>
    public JObject DepartmentGetAll(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            // Filtering, sorting and paging are all done by the factory, and its JSON is returned
            // unchanged.
            return DataBase.DepartmentFactory.GetAll(new PaginatedListParameters(args));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentGetAll)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] gets the department with the specified id
    /// </summary>
    /// <param name="args">key: "oid": department to find</param>
    /// <returns>The department with the specified id, if found</returns>
    public JObject DepartmentGetDepartment(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string domainOid = args.GetStringValue("oid");

            IDepartment? department = null;
            if (!string.IsNullOrEmpty(domainOid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(domainOid));
                if (department != null)
                {
                    JObject departmentAsJSON = new JObject();

                    departmentAsJSON.Add("oid", department.Oid.ToString());
                    departmentAsJSON.Add("name", department.Name);
                    departmentAsJSON.Add("description", department.Description);
                    departmentAsJSON.Add("force_duplex", department.ForceDuplex);
                    departmentAsJSON.Add("default_duplex", department.DefaultDuplex);
                    departmentAsJSON.Add("default_simplex", department.DefaultSimplex);
                    departmentAsJSON.Add("force_mono", department.ForceMono);
                    departmentAsJSON.Add("default_mono", department.DefaultMono);
                    departmentAsJSON.Add("force_erasable_blue", department.ForceErasableBlue);
                    departmentAsJSON.Add("do_not_print_if_low_paper", department.DoNotPrintIfLowPaper);

                    departmentAsJSON.Add("ewb_quick_print", department.Ewb.QuickPrint);
                    departmentAsJSON.Add("ewb_quick_print_notify", department.Ewb.QuickPrintNotify);
                    departmentAsJSON.Add("ewb_keep_default", department.Ewb.KeepJobsAfterPrintingDefault);
                    departmentAsJSON.Add("ewb_keep_editable", department.Ewb.KeepJobsAfterPrintingUserEditable);
                    departmentAsJSON.Add("ewb_show_print_and_keep_button", department.Ewb.ShowPrintAndKeepButton);

                    JObject adminRole = new JObject();
                    // Admin roles are only filled in for the Pro version or the LoadUp product.
                    // Otherwise "adminrole" is sent as an empty object. These read keys have no
                    // "adminrole_" prefix, whereas the write keys do: "cashier" here matches
                    // "adminrole_cashier" in DoChangeAdminroles, and "load_up" matches
                    // "adminrole_load_up".
                    if (quaravan.Core.App.Installation.ProVersion || Application.CSProduct == CSProduct.TALLEZO)
                    {
                        List<IRole> roles = department.Roles;

                        adminRole.Add("use", department.HasAdminRole);
                        adminRole.Add("cashier", ContainsRole(roles, AdminRole.CASHIER));
                        adminRole.Add("user",ContainsRole(roles, AdminRole.USER));
                        adminRole.Add("admin_role_manager",ContainsRole(roles, AdminRole.ADMIN_ROLE_MANAGER));
                        adminRole.Add("departments", ContainsRole(roles, AdminRole.DEPARTMENT));
                        adminRole.Add("permissions", ContainsRole(roles, AdminRole.PERMISSIONS));
                        adminRole.Add("projects", ContainsRole(roles, AdminRole.PROJECT));
                        adminRole.Add("domains", ContainsRole(roles, AdminRole.DOMAIN));
                        adminRole.Add("queues", ContainsRole(roles, AdminRole.QUEUE));
                        adminRole.Add("queues_print", ContainsRole(roles, AdminRole.QUEUE_PRINT));
                        adminRole.Add("queues_change_user", ContainsRole(roles, AdminRole.QUEUE_CHANGE_USER));
                        adminRole.Add("printers", ContainsRole(roles, AdminRole.PRINTERS));
                        adminRole.Add("solvimex", ContainsRole(roles, AdminRole.SOLVIMEX));
                        adminRole.Add("solvimex_esf", ContainsRole(roles, AdminRole.SOLVIMEX_ESF));
                        adminRole.Add("netCardReader", ContainsRole(roles, AdminRole.NETCARD_READER));
                        adminRole.Add("hp", ContainsRole(roles, AdminRole.HP));
                        adminRole.Add("mobilePrint", ContainsRole(roles, AdminRole.MOBILE_PRINT));
                        adminRole.Add("touch_on", ContainsRole(roles, AdminRole.TOUCH_ON));
                        adminRole.Add("smart_one", ContainsRole(roles, AdminRole.SMART_ONE));
                        adminRole.Add("reports", ContainsRole(roles, AdminRole.REPORTS));
                        adminRole.Add("accounting", ContainsRole(roles, AdminRole.ACCOUNTING));
                        adminRole.Add("general", ContainsRole(roles, AdminRole.GENERAL));
                        adminRole.Add("setting_user", ContainsRole(roles, AdminRole.SETTING_USER));
                        adminRole.Add("dashboard", ContainsRole(roles, AdminRole.DASHBOARD));
                        adminRole.Add("schedules", ContainsRole(roles, AdminRole.SCHEDULES));
                        adminRole.Add("rules", ContainsRole(roles, AdminRole.RULES));
                        adminRole.Add("readerProfiles", ContainsRole(roles, AdminRole.READER_PROFILES));
                        adminRole.Add("encrypt_record", ContainsRole(roles, AdminRole.ENCRYPT_RECORD));
                        adminRole.Add("load_up", ContainsRole(roles, AdminRole.LOAD_UP));
                    }
                    departmentAsJSON.Add("adminrole", adminRole);

                    departmentAsJSON.Add("use_quotas", department.UseQuota);
                    JArray quotaSettings = new JArray();
                    // A quota counts as enabled exactly when its value is non-null. Its label key
                    // is built from the quota name, so a quota named "color" reads
                    // "department.panel.quotas.color".
                    foreach (KeyValuePair<string, int?> entry in department.Quota.GetAllQuotas())
                    {
                        quotaSettings.Add(new JObject
                        {
                            { "name", entry.Key },
                            { "enabled", entry.Value != null },
                            { "text", Text.GetText("department.panel.quotas." + entry.Key, lang) },
                            { "value", entry.Value }
                        });
                    }
                    departmentAsJSON.Add("quotas", quotaSettings);

                    IEnumerable<JObject> users = DataBase.UserFactory.GetAllForDepartment(department.Oid).Select(user =>
                        new JObject
                        {
                            { "oid", user.Oid.ToString() },
                            { "name", string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname }
                        });
                    departmentAsJSON.Add("users", new JArray(users));

                    IEnumerable<JObject> priceTables = DataBase.PriceTableFactory.GetAllPriceTables().Select(price_table =>
                        new JObject
                        {
                            { "oid", price_table.Oid.ToString() },
                            { "name", price_table.Name }
                        });
                    departmentAsJSON.Add("price_tables", new JArray(priceTables));

                    // This is sent as a string, together with the full list of price tables, so
                    // the client can preselect the current one.
                    departmentAsJSON.Add("price_table_id", department.PriceTableID.ToString());

                    return new JObject
                    {
                        { "department", departmentAsJSON }
                    };                    
                }
            }
            // An empty or unknown oid returns an empty object instead of error JSON, so the client
            // has to check for a missing "department" key.
            Logger.Management(nameof(DepartmentGetDepartment)).Error("[{0}] unknown department BsonId '{1}'", execUser, domainOid);
            return new JObject();
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentGetDepartment)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    /// Returns true when any role in the list has this AdminRole as its name. An empty list gives
    /// false.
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
    ///   [AJAX] gets all existing users with department attribute or not
    /// </summary>
    /// <returns>All existing users</returns>
    public JObject DepartmentGetAllUsers()
    {
        Lang lang = Config.Language;

        try
        {
            string usersWithDepartmentText = Text.GetText("department.box.add.users.department", lang);
            string usersWithoutDepartmentText = Text.GetText("department.box.add.users.no.department", lang);

            IUser? user = null;
            List<JObject> resultUsers = new();
            // Each oid is looked up on its own. A user that cannot be found at that point is
            // skipped instead of failing the request.
            foreach (var oid in DataBase.UserFactory.GetAllOids())
            {
                user = DataBase.UserFactory.FindByOID(oid);
                if (user != null)
                {
                    resultUsers.Add(new JObject
                    {
                        { "oid", user.Oid.ToString() },
                        { "name", string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname },
                        { "department", string.IsNullOrEmpty(user.DepartmentName) ? usersWithoutDepartmentText : string.Format(usersWithDepartmentText, user.DepartmentName) }
                    });
                }
            }
            // With no users the reply has a "message" key and no "users" key, so the client has to
            // handle both shapes.
            if (resultUsers.Count() > 0)
            {
                return new JObject
                {
                    { "users", new JArray(resultUsers) }
                };
            }
            else
            {
                return new JObject
                {
                    { "message", Text.GetText("department.box.add.users.no.user", lang) }
                };
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentGetAllUsers)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] creates a new department with the specified name and description
    /// </summary>
    /// <param name="args">key: "name": new name, key: "desc": description</param>
    /// <returns>message {'oid'='': oid of created department}, Error when name is null or empty, will return oid of existing department when name already exists</returns>
    public JObject DepartmentAddDepartment(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string name = args.GetStringValue("name");
            string desc = args.GetStringValue("desc");

            if (!string.IsNullOrEmpty(name))
            {
                JObject ret = new JObject();

                // When the name is already in use, nothing is created. The reply then carries a
                // "message" together with the existing department's oid, and has no error flag.
                IDepartment? department = DataBase.DepartmentFactory.FindByName(name, true);
                if (department == null)
                {
                    Logger.Management(nameof(DepartmentAddDepartment)).Info("[{0}] create new department '{1}'", execUser, name);
                    department = DataBase.DepartmentFactory.Create(name, ToolBox.Misc.DepartmentType.Internal, desc);
                }
                else
                {
                    Logger.Management(nameof(DepartmentAddDepartment)).Error("[" + execUser + "] department name '" + name + "' is already in use");
                    ret.Add("message", string.Format(Text.GetText("department.box.add.department.exists", lang), department.Name));
                }
                ret.Add("oid", department.Oid.ToString());

                return ret;
            }

            // Reached only when the name is null or empty.
            return WebTools.CreateErrorJson(Text.GetText("department.error.empty.name", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentAddDepartment)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the print settings of the speicified departments
    /// </summary>
    /// <param name="args">key: "data": see comments</param>
    /// <returns>info if success of an error occurred</returns>
    /// <remarks>
    /// data = { // holds all department Bson Ids which should be changed and the new values for them
    ///   "all":[bool], // specifies if all departments are positively filtered or all except of the oids in the oids array
    ///   "search":[string], // only used if all is true: holds the search value for the filter
    ///   "fields":[
    ///     {key:"name", "property":[string], "value":[string]}, // all names should be equel
    ///     {key:"description", "property":[string], "value":[string]}, // all descriptions should be equel
    ///   ] //holds all current existing filter fields for the blue grid and the search values. If all==false this and the search parameter can be ignored
    ///   "values" = { // holds all information which should be changed for all departments
    ///     "name":[string],
    ///     "description":[string],
    ///     "change_description":[bool],
    ///     "force_duplex":[bool], // if true: duplex is forced for printing, default_* not used
    ///     "default_duplex":[bool], // if force_duplex is false this key specifies the default print duplex
    ///     "default_simplex":[bool]
    ///     "change_print_settings": [int], // 0: no changing, 1: change force_duplex, 2: change default_duplex, 3: change default_simplex
    ///   }
    /// }
    /// </remarks>
    public JObject DepartmentBatchChangePrintSettings(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            // The selection is built from the filter arguments ("all", "oids", "search",
            // "fields"). An empty selection returns "nothing selected" and changes nothing.
            List<OID> oids = DataBase.DepartmentFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

            if (oids.Count > 0)
            {
                // The whole argument map is passed on, and the factory picks the "values" it needs
                // from it.
                DataBase.DepartmentFactory.MultipleSetPrintSettings(execUser, oids, args.ToMap());
                return new JObject();
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentBatchChangePrintSettings)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] disables the use of quotas for the speicified departments
    /// </summary>
    /// <param name="args">key: "data": see comments</param>
    /// <returns>info if success of an error occurred</returns>
    /// <remarks>
    /// data = { // holds all department Bson Ids which should be changed
    ///   "all":[bool], // specifies if all departments are positively filtered or all except of the oids in the oids array
    ///   "oids":[string], // all department bson ids which should be changed
    ///   "search":[string], // only used if all is true: holds the search value for the filter
    ///   "fields":[
    ///     {key:"name", "property":[string], "value":[string]}, // all names should be equel
    ///     {key:"description", "property":[string], "value":[string]}, // all descriptions should be equel
    ///   ] //holds all current existing filter fields for the blue grid and the search values. If all==false this and the search parameter can be ignored
    /// }
    /// </remarks>
    public JObject DepartmentDoBatchDontUseQuotas(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            List<OID> oids = DataBase.DepartmentFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

            if (oids.Count > 0)
            {
                // Only the UseQuota flag is cleared. The individual quota values of each
                // department are not touched here.
                DataBase.DepartmentFactory.GetAllForOIDs(oids).ForEach(department => { department.UseQuota = false; });
                return new JObject();
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoBatchDontUseQuotas)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the use of quotas and quota information of the speicified departments
    /// </summary>
    /// <param name="args">key: "data": see comments</param>
    /// <returns>info if success of an error occurred</returns>
    /// <remarks>
    /// data = { // holds all department Bson Ids which should be changed and the new values for them
    ///   "all":[bool], // specifies if all departments are positively filtered or all except of the oids in the oids array
    ///   "oids":[string], // all department bson ids which should be changed
    ///   "search":[string], // only used if all is true: holds the search value for the filter
    ///   "fields":[
    ///     {key:"name", "property":[string], "value":[string]}, // all names should be equel
    ///     {key:"description", "property":[string], "value":[string]}, // all descriptions should be equel
    ///   ] //holds all current existing filter fields for the blue grid and the search values. If all==false this and the search parameter can be ignored
    ///   "values" = { // holds all information which should be changed for all departments
    ///     "name":[string],
    ///     "change_quotas":[int]   // 0: no changing, 1: change quotas which are not null, 2: change ALL quotas and set to null if empty
    ///     "change_name":[int]     // 0: no changing, 1: change name which is not null or empty, 2: change name and set to null if empty
    ///     "change_index":[int]    // 0: no changing, 1: change index which is not null, 2: change index and set to null if empty
    ///     "quotas":[              // this information is not used within department table, but in a combined table including names and values
    ///       {"name":[string], "value":[int]}
    ///     ]
    ///   }
    /// }
    /// </remarks>
    public JObject DepartmentDoBatchChangeQuotas(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            List<OID> oids = DataBase.DepartmentFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));

            if (oids.Count > 0)
            {
                DataBase.DepartmentFactory.MultipleChangeQuota(execUser, oids, args.ToMap(), false);
                return new JObject();
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoBatchChangeQuotas)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] deletes all users of the specified departments
    /// </summary>
    /// <param name="args">key: "data": see comments</param>
    /// <returns>info if success of an error occurred</returns>
    /// <remarks>
    /// data = { // holds all department Bson Ids which should be changed and the new values for them
    ///   "all":[bool], // specifies if all departments are positively filtered or all except of the oids in the oids array
    ///   "oids":[string], // all department bson ids which should be changed
    ///   "search":[string], // only used if all is true: holds the search value for the filter
    ///   "fields":[
    ///     {key:"name", "property":[string], "value":[string]}, // all names should be equel
    ///     {key:"description", "property":[string], "value":[string]}, // all descriptions should be equel
    ///   ] //holds all current existing filter fields for the blue grid and the search values. If all==false this and the search parameter can be ignored
    /// }
    /// </remarks>
    public JObject DepartmentDoBatchClearUsers(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            List<OID> oids = DataBase.DepartmentFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));
            if (oids.Count > 0)
            {
                // Only the users' department assignment is cleared. The departments themselves
                // remain.
                DataBase.UserFactory.ClearDepartments(execUser, oids);
                return new JObject();
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoBatchClearUsers)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] deletes all specified departments and all users which has attribue set to that department bson id
    /// </summary>
    /// <param name="args">key: "data": see comments</param>
    /// <returns>info if success of an error occurred</returns>
    /// <remarks>
    /// data = { // holds all department Bson Ids which should be changed and the new values for them
    ///   "all":[bool], // specifies if all departments are positively filtered or all except of the oids in the oids array
    ///   "oids":[string], // all department bson ids which should be changed
    ///   "search":[string], // only used if all is true: holds the search value for the filter
    ///   "fields":[
    ///     {key:"name", "property":[string], "value":[string]}, // all names should be equel
    ///     {key:"description", "property":[string], "value":[string]}, // all descriptions should be equel
    ///   ] //holds all current existing filter fields for the blue grid and the search values. If all==false this and the search parameter can be ignored
    /// }
    /// </remarks>
    public JObject DepartmentDoBatchDelete(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            List<OID> oids = DataBase.DepartmentFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));
            if (oids.Count > 0)
            {
                // Users are detached before the departments are deleted, so once both calls
                // succeed no user record still refers to a removed department.
                DataBase.UserFactory.ClearDepartments(execUser, oids);

                Logger.Management(nameof(DepartmentDoBatchDelete)).Info("[{0}] delete {1} departments", execUser, oids.Count);
                DataBase.DepartmentFactory.Delete(execUser, oids);

                string oid = string.Empty;
                // The reply carries the oid of the first remaining department so the client has
                // one to show next. When none remain it is an empty string.
                if (DataBase.DepartmentFactory.GetAll().Count > 0)
                {
                    oid = DataBase.DepartmentFactory.GetAll()[0].Oid.ToString();
                }
                return new JObject
                {
                    { "oid", oid }
                };
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoBatchDelete)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the description of the specified department
    /// </summary>
    /// <param name="args">key: BsonId (department to change), key: description (new description)</param>
    /// <returns>msg -- ERROR --, oid</returns>
    public JObject DepartmentDoChangeDescription(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            string descr = args.GetStringValue("description");
            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    // The description is stored as given, with no check for emptiness or length
                    // here.
                    department.Description = descr;
                    Logger.Management(nameof(DepartmentDoChangeDescription)).Info("[{0}] department '{1}': Description > '{2}'", execUser, department.Name, descr);
                    return new JObject
                    {
                        { "description", department.Description }
                    };
                }
            }
            Logger.Management(nameof(DepartmentDoChangeDescription)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoChangeDescription)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the specified setting of the specified department
    /// </summary>
    /// <param name="args">key: BsonId (department to change), key: type (print setting name to change), key: value (new value 'true', 'false', number: <3,5,6>))</param>
    /// <returns>'on':&lt;bool state&gt; OR msg</returns>
    public JObject DepartmentChangePrintSetting(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            string type = args.GetStringValue("type");
            string value = args.GetStringValue("value");
            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    // The change is logged before the type is checked, so an unknown type is also
                    // logged even though it returns an error.
                    Logger.Management(nameof(DepartmentChangePrintSetting)).Info("[{0}] department '{1}': {2} > '{3}'", execUser, department.Name, type, value);
                    switch (type)
                    {
                        case "force_duplex":
                            {
                                // Only the exact, case-sensitive string "true" turns the setting
                                // on. "True", "1" or an empty value turn it off. The
                                // do_not_print_if_low_paper and ewb_* cases use
                                // WebRequestArguments.ParseBool with default false instead.
                                department.ForceDuplex = value == "true";
                                return new JObject
                                {
                                    { "on", department.ForceDuplex }
                                };
                            }
                        case "default_duplex":
                            {
                                department.DefaultDuplex = value == "true";
                                // Default duplex and default simplex exclude each other. Turning
                                // one on clears the other, while turning one off leaves the other
                                // as it is, so both can end up false.
                                if (department.DefaultDuplex) department.DefaultSimplex = false;
                                return new JObject
                                {
                                    { "on", department.DefaultDuplex }
                                };
                            }
                        case "default_simplex":
                            {
                                department.DefaultSimplex = value == "true";
                                // This mirrors the default_duplex case. Turning simplex on clears
                                // duplex.
                                if (department.DefaultSimplex) department.DefaultDuplex = false;
                                return new JObject
                                {
                                    { "on", department.DefaultSimplex }
                                };
                            }
                        case "force_mono":
                            {
                                department.ForceMono = value == "true";
                                return new JObject
                                {
                                    { "on", department.ForceMono }
                                };
                            }
                        case "default_mono":
                            {
                                department.DefaultMono = value == "true";
                                return new JObject
                                {
                                    { "on", department.DefaultMono }
                                };
                            }
                        case "force_erasable_blue":
                            {
                                department.ForceErasableBlue = value == "true";
                                return new JObject
                                {
                                    { "on", department.ForceErasableBlue }
                                };
                            }
                        case "do_not_print_if_low_paper":
                            {
                                department.DoNotPrintIfLowPaper = WebRequestArguments.ParseBool(value, false);
                                return new JObject
                                {
                                    { "on", department.DoNotPrintIfLowPaper }
                                };
                            }
                        case "ewb_quick_print":
                            {
                                department.Ewb.QuickPrint = WebRequestArguments.ParseBool(value, false);
                                // Quick print and "keep jobs after printing" by default exclude
                                // each other. Turning quick print on clears the keep default,
                                // while turning it off does not restore it.
                                if (department.Ewb.QuickPrint) department.Ewb.KeepJobsAfterPrintingDefault = false;
                                return new JObject
                                {
                                    { "on", department.Ewb.QuickPrint }
                                };
                            }
                        case "ewb_quick_print_notify":
                            {
                                department.Ewb.QuickPrintNotify = WebRequestArguments.ParseBool(value, false);
                                return new JObject
                                {
                                    { "on", department.Ewb.QuickPrintNotify }
                                };
                            }
                        case "ewb_keep_default":
                            {
                                department.Ewb.KeepJobsAfterPrintingDefault = WebRequestArguments.ParseBool(value, false);
                                return new JObject
                                {
                                    { "on", department.Ewb.KeepJobsAfterPrintingDefault }
                                };
                            }
                        case "ewb_keep_editable":
                            {
                                department.Ewb.KeepJobsAfterPrintingUserEditable = WebRequestArguments.ParseBool(value, false);
                                return new JObject
                                {
                                    { "on", department.Ewb.KeepJobsAfterPrintingUserEditable }
                                };
                            }
                        case "ewb_show_print_and_keep_button":
                            {
                                department.Ewb.ShowPrintAndKeepButton = WebRequestArguments.ParseBool(value, false);
                                return new JObject
                                {
                                    { "on", department.Ewb.ShowPrintAndKeepButton }
                                };
                            }
                        default:
                            {
                                return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.type", lang));
                            }
                    }
                }
            }
            Logger.Management(nameof(DepartmentChangePrintSetting)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentChangePrintSetting)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the use quotas status of the specified department
    /// </summary>
    /// <param name="args">key: BsonId (department to change), key: on ("0": off; "true": on)</param>
    /// <returns>key: BsonId OR msg</returns>
    public JObject DepartmentDoEnableQuotas(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            string value = args.GetStringValue("on");

            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    // Only the exact string "true" enables quotas. Any other value, including "0",
                    // disables them, and the reply reports the resulting state.
                    department.UseQuota = value == "true";
                    Logger.Management(nameof(DepartmentDoEnableQuotas)).Info("[{0}] department '{1}': UseQuota switched {2}", execUser, department.Name, value == "true" ? "on" : "off");
                    return new JObject
                    {
                        { "on", department.UseQuota }
                    };
                }
            }
            Logger.Management(nameof(DepartmentDoEnableQuotas)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoEnableQuotas)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the specified quota setting of the specified department
    /// </summary>
    /// <param name="args">key: oid (department to change), key: name (quota name to change), key: on (new state 'true', 'false')</param>
    /// <returns>'value':&lt;quota value&gt; OR msg</returns>
    public JObject DepartmentDoSwitchQuota(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            string type = args.GetStringValue("name");
            string value = args.GetStringValue("on");

            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    JObject returnObject = new JObject();

                    // Switching a quota on stores 0 and switching it off stores null. Null is what
                    // DepartmentGetDepartment reports as "enabled" = false. So "true" gives 0
                    // (enabled, limit 0), and any other value, including "True" or "1", gives
                    // null.
                    int? tmp = (value == "true" ? 0 : null);
                    int? stateOnValue = tmp;
                    int? showValue = 0;

                    // An unknown quota name changes nothing, still writes the Info log, and
                    // returns "value" = 0.
                    switch (type)
                    {
                        case "total":
                            {
                                department.Quota.Total = stateOnValue;
                                // The value is read back from the property after the assignment,
                                // so the client shows what the department now holds rather than
                                // what was sent.
                                showValue = department.Quota.Total;
                                break;
                            }
                        case "color":
                            {
                                department.Quota.Color = stateOnValue;
                                showValue = department.Quota.Color;
                                break;
                            }
                        case "print":
                            {
                                department.Quota.Print = stateOnValue;
                                showValue = department.Quota.Print;
                                break;
                            }
                        case "copy":
                            {
                                department.Quota.Copy = stateOnValue;
                                showValue = department.Quota.Copy;
                                break;
                            }
                        case "scan":
                            {
                                department.Quota.Scan = stateOnValue;
                                showValue = department.Quota.Scan;
                                break;
                            }
                        case "fax":
                            {
                                department.Quota.Fax = stateOnValue;
                                showValue = department.Quota.Fax;
                                break;
                            }
                    }
                    Logger.Management(nameof(DepartmentDoSwitchQuota)).Info("[{0}] department '{1}': Quota '{2}' switched {3}", execUser, department.Name, type, value == "true" ? "on" : "off");
                    returnObject.Add("value", showValue);
                    return returnObject;
                }
            }
            Logger.Management(nameof(DepartmentDoSwitchQuota)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoSwitchQuota)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes the specified quota value of the specified department
    /// </summary>
    /// <param name="args">key: oid (department to change), key: name (quota name to change), key: value (new quota value)</param>
    /// <returns>'value':&lt;quota value&gt; OR msg</returns>
    public JObject DepartmentDoEditQuotaData(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            string type = args.GetStringValue("name");
            string value = args.GetStringValue("value");

            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    JObject returnObject = new JObject();

                    int newValue = 0;
                    // When parsing fails, int.TryParse leaves newValue at 0. A non-numeric or
                    // empty value therefore sets the quota to 0. Because 0 is not null, this also
                    // leaves the quota enabled.
                    int.TryParse(value, out newValue);

                    int? showValue = 0;
                    // Like DepartmentDoSwitchQuota, an unknown name changes nothing and returns 0,
                    // but it is still logged as if it had been changed.
                    switch (type)
                    {
                        case "total":
                            {
                                department.Quota.Total = newValue;
                                showValue = department.Quota.Total;
                                break;
                            }
                        case "color":
                            {
                                department.Quota.Color = newValue;
                                showValue = department.Quota.Color;
                                break;
                            }
                        case "print":
                            {
                                department.Quota.Print = newValue;
                                showValue = department.Quota.Print;
                                break;
                            }
                        case "copy":
                            {
                                department.Quota.Copy = newValue;
                                showValue = department.Quota.Copy;
                                break;
                            }
                        case "scan":
                            {
                                department.Quota.Scan = newValue;
                                showValue = department.Quota.Scan;
                                break;
                            }
                        case "fax":
                            {
                                department.Quota.Fax = newValue;
                                showValue = department.Quota.Fax;
                                break;
                            }
                    }
                    Logger.Management(nameof(DepartmentDoEditQuotaData)).Info("[{0}] department '{1}': Quota '{2}' > '{3}'", execUser, department.Name, type, newValue);
                    returnObject.Add("value", showValue);
                    return returnObject;
                }
            }
            Logger.Management(nameof(DepartmentDoEditQuotaData)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoEditQuotaData)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes a specefic role setting for a specific department and optionally also for its users
    /// </summary>
    /// <param name="args">key: department_oid == department to change, 
    /// 
    ///  the following values are either: "name" and "value" or "type" and "value" as key-value-pairs
    /// 
    /// key: name == the name of the role which should be changed, key: value == the new value (true or false), 
    /// key: type == the same as keys: name+value (the opportunity to set multiple role-values at once for one department is still keept)
    /// </param>
    /// <returns>message}</returns>
    public JObject DepartmentDoChangeRoleSetting(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            // This handler reads the department from "department_oid", unlike the other
            // single-department handlers, which use "oid".
            string department_oid = args.GetStringValue("department_oid");          
            string type = args.GetStringValue("name");
            // "name" takes precedence, and "type" is only read when "name" is missing or empty.
            if (string.IsNullOrEmpty(type))
                type = args.GetStringValue("type");

            string value = args.GetStringValue("value");

            IDepartment? department = null;

            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    JObject returnObject = new JObject();

                    // The log is written before Boolean.Parse runs, so a value that fails to parse
                    // is still logged.
                    Logger.Management(nameof(DepartmentDoChangeRoleSetting)).Info(string.Format("[{0}] {1}: {2} => {3}", execUser, department.Name, type, value));
                    
                    // Boolean.Parse only accepts "true" or "false" (case-insensitive, surrounding
                    // whitespace ignored). Any other value throws, and the catch returns the
                    // exception message. The department's users are always updated here.
                    return DoChangeAdminroles(type, Boolean.Parse(value), department, true);
                    
                }
            }
            Logger.Management(nameof(DepartmentDoChangeRoleSetting)).Error(string.Format("[{0}] unknown user BsonId '{1}'", execUser, department_oid));
            return WebTools.CreateErrorJson(Text.GetText("user.panel.user_not_found"));
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoChangeRoleSetting)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] changes a specefic role setting for multiple departments and optionally also for their users
    /// </summary>
    /// <param name="args">key: "data": contains an array of department OIDs which should be changed, key: "values": see comments</param>
    /// <returns>message</returns>
    /// <remarks>
    /// values = { // holds the oid array of departments and all informations of which role setting should be changed
    ///   "adminrole_use": [bool],
    ///   "adminrole_user":[bool],
    ///   "adminrole_admin_role_manager":[bool],
    ///   "adminrole_cashier":[bool],
    ///   "adminrole_departments":[bool],
    ///   "adminrole_permissions":[bool],
    ///   "adminrole_projects":[bool],
    ///   "adminrole_domains":[bool],
    ///   "adminrole_queues":[bool],
    ///   "adminrole_queues_print":[bool],
    ///   "adminrole_queues_change_user":[bool],
    ///   "adminrole_printers":[bool],
    ///   "adminrole_hp":[bool],
    ///   "adminrole_solvimex":[bool],
    ///   "adminrole_solvimex_esf":[bool],
    ///   "adminrole_netCardReader":[bool],
    ///   "adminrole_mobilePrint":[bool],
    ///   "adminrole_smart_one":[bool],
    ///   "adminrole_reports":[bool],
    ///   "adminrole_accounting":[bool],
    ///   "adminrole_general":[bool],
    ///   "adminrole_setting_user":[bool],
    ///   "adminrole_dashboard":[bool],
    ///   "adminrole_schedules":[bool],
    ///   "adminrole_rules":[bool],
    ///   "adminrole_readerProfiles":[bool],
    ///   "adminrole_encrypt_record": [bool]
    /// }
    /// </remarks>
    public JObject DepartmentDoBatchChangeRoleSetting(WebRequestArguments args)
    {
        List<OID> departmentOids;
        bool updateRoles;



        JObject json = new JObject();

        try
        {
            string use = args.GetString("use");
            // updateRoles depends only on whether a "use" argument is present and non-empty, not
            // on its value, so "false" also turns it on. It only affects the "adminrole_use" key,
            // because every other role branch always updates users.
            updateRoles = use != null && use != string.Empty;

            departmentOids = new List<OID>();
            // "data" must be a JSON object with an "oids" array. If "oids" is missing, the
            // dereference throws and the request ends in the catch below.
            JObject.Parse(args.GetStringValue("data"))["oids"]!.ToList().ForEach(oid =>
            {
                departmentOids.Add(quaravan.Core.DB.DataBase.Oid.Parse(oid.ToString()));
            });

            departmentOids.ForEach(departmentOid =>
            {
                IDepartment? department = DataBase.DepartmentFactory.FindByOID(departmentOid);
                if (department != null)
                {
                    // The keys are applied in their JSON order, and the order matters because
                    // "adminrole_user" = false also removes AdminRoleManager, while
                    // "adminrole_admin_role_manager" = true also adds User. With neither role set,
                    // {"adminrole_admin_role_manager": true, "adminrole_user": false} first adds
                    // both roles and then removes both, so the department ends with neither. In
                    // the reverse order the removal runs first and the addition last, so it ends
                    // with both. The values object is parsed again for every department, so every
                    // department sees the same key order.
                    JObject values = JObject.Parse(args.GetString("values"));
                    values.Properties().Select(p => p.Name).ToList().ForEach(key =>
                    {
                        // A JSON boolean turns into "True" or "False" here. Boolean.Parse accepts
                        // these without regard to case, while empty values are skipped.
                        string value = values[key].ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The returned per-role value is not used. The batch reply carries
                            // only the success message.
                            DoChangeAdminroles(key, Boolean.Parse(value), department, updateRoles);

                            Logger.Management(nameof(DepartmentDoBatchChangeRoleSetting)).Info(string.Format("[{0}] {1}: {2} => {3}", execUser, department.Name, key, value));

                            // json becomes the success message only once at least one value has
                            // been applied. If no department is found or every value is empty, an
                            // empty object is returned.
                            json = WebTools.CreateSuccessJson(Text.GetText("user.box.change.rolesettings.message.success"));
                        }
                    });


                }
            });
            // A single result covers all departments. There is no reply per department or per key.
            return json;

        }
        catch (Exception e)
        {
            return WebTools.CreateErrorJson(e.ToString());
        }

    }

    /// <summary>
    /// Applies one admin-role change to a department and returns {"value": &lt;state after the
    /// change&gt;}, or error JSON when the type is unknown. Only the "adminrole_use" branch reads
    /// updateUserRoles. Every role branch passes true to ChangeAndGetValue, so those branches
    /// always copy the change to the department's users.
    /// </summary>
    private JObject DoChangeAdminroles(string type, bool enabled, IDepartment department, bool updateUserRoles)
    {
        List<IRole> department_roles = department.Roles;
        switch (type)
        {
            case "adminrole_use":
                {
                    // Sets the department's own admin flag. When updateUserRoles is set, every
                    // user currently in the department gets the same flag.
                    department.HasAdminRole = enabled;

                    if (updateUserRoles)
                        DataBase.UserFactory.GetAllForDepartment(department.Oid).ForEach(user =>
                        {
                            user.HasAdminRole = enabled;
                        });

                    return new JObject
                    {
                        { "value", department.HasAdminRole }
                    };
                }
            case "adminrole_user":
                {
                    // Keeps the rule that AdminRoleManager is only held together with User. Taking
                    // User away removes AdminRoleManager first, and this happens even when the
                    // request only named "adminrole_user".
                    if (!enabled)
                        ChangeAndGetValue(department, department_roles, false, AdminRole.ADMIN_ROLE_MANAGER, true);

                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.USER, true) }
                    };
                }
            case "adminrole_admin_role_manager":
                {
                    // The other half of the same rule: granting AdminRoleManager also grants User,
                    // so a manager is never left without the User role.
                    if (enabled)
                        ChangeAndGetValue(department, department_roles, true, AdminRole.USER, true);

                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.ADMIN_ROLE_MANAGER, true) }
                    };
                }
            case "adminrole_cashier":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.CASHIER, true) }
                    };
                }
            case "adminrole_departments":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.DEPARTMENT, true) }
                    };
                }
            case "adminrole_permissions":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.PERMISSIONS, true) }
                    };
                }
            case "adminrole_projects":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.PROJECT, true) }
                    };
                }
            case "adminrole_domains":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.DOMAIN, true) }
                    };
                }
            case "adminrole_queues":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.QUEUE, true) }
                    };
                }
            case "adminrole_queues_print":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.QUEUE_PRINT, true) }
                    };
                }
            case "adminrole_queues_change_user":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.QUEUE_CHANGE_USER, true) }
                    };
                }
            case "adminrole_printers":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.PRINTERS, true) }
                    };
                }
            case "adminrole_hp":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.HP, true) }
                    };
                }
            case "adminrole_solvimex":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.SOLVIMEX, true) }
                    };
                }
            case "adminrole_solvimex_esf":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.SOLVIMEX_ESF, true) }
                    };
                }
            case "adminrole_netCardReader":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.NETCARD_READER, true) }
                    };
                }
            case "adminrole_mobilePrint":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.MOBILE_PRINT, true) }
                    };
                }
            case "adminrole_smart_one":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.SMART_ONE, true) }
                    };
                }
            case "adminrole_reports":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.REPORTS, true) }
                    };
                }
            case "adminrole_accounting":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.ACCOUNTING, true) }
                    };
                }
            case "adminrole_general":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.GENERAL, true) }
                    };
                }
            case "adminrole_setting_user":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.SETTING_USER, true) }
                    };
                }
            case "adminrole_dashboard":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.DASHBOARD, true) }
                    };
                }
            case "adminrole_schedules":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.SCHEDULES, true) }
                    };
                }
            case "adminrole_rules":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.RULES, true) }
                    };
                }
            case "adminrole_readerProfiles":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.READER_PROFILES, true) }
                    };
                }
            case "adminrole_encrypt_record":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.ENCRYPT_RECORD, true) }
                    };
                }
            case "adminrole_load_up":
                {
                    return new JObject
                    {
                        { "value", ChangeAndGetValue(department, department_roles, enabled, AdminRole.LOAD_UP, true) }
                    };
                }
            default:
                {
                    return WebTools.CreateErrorJson("unknown attribute");
                }
        }
    }

    /// <summary>
    /// Adds or removes one admin role on the department and, when updateUserRoles is set, on every
    /// user currently in it. Returns whether the department holds the role afterwards. Calling it
    /// with the state the role already has changes nothing, so repeated calls are harmless.
    /// </summary>
    public bool ChangeAndGetValue(IDepartment department, List<IRole> roleSettings, bool enabled, AdminRole adminRole, bool updateUserRoles)
    {
        // The user list is read once, before either branch. Users added to the department during
        // the call are not updated.
        List<IUser> users = DataBase.UserFactory.GetAllForDepartment(department.Oid);
        // The role is added only when it is absent and requested. This prevents a duplicate entry
        // when the same value is sent twice.
        if (!TestForExistingRole(roleSettings, adminRole) && enabled)
        {
            department.AddAdminRole(adminRole);
            if (updateUserRoles)
                users.ForEach(user =>
                {
                    user.AddAdminRole(adminRole);
                });
            
        }
        // The role is removed only when it is present and not requested. Both tests use the
        // roleSettings passed in by the caller, not a fresh read of the department.
        if (TestForExistingRole(roleSettings, adminRole) && !enabled)
        {
            department.RemoveAdminRole(adminRole);
            if (updateUserRoles)
                users.ForEach(user =>
                {
                    user.RemoveAdminRole(adminRole);
                });
        }

        // department.Roles is read again so that the returned value reflects the department after
        // the add or remove, not the list the caller passed in.
        roleSettings = department.Roles;
        return TestForExistingRole(roleSettings, adminRole);
    }

    /// <summary>
    /// Linear scan returning true when any entry has this AdminRole as its name. An empty list
    /// gives false.
    /// </summary>
    public bool TestForExistingRole(List<IRole> roleSettings, AdminRole adminRole)
    {
        foreach (IRole roleSetting in roleSettings)
        {
            if (roleSetting.RoleName == adminRole) return true;
        }
        return false;
    }

    /// <summary>
    ///   [AJAX] changes the price table id of the specified department
    /// </summary>
    /// <param name="args">key: oid (department to change), key: price_table_id (new value)</param>
    /// <returns>price_table_id OR msg</returns>
    public JObject DepartmentDoChangePriceTableID(WebRequestArguments args)
    {
        JObject returnObject = new JObject();

        try
        {
            string department_oid = args.GetStringValue("oid");
            string price_table_id = args.GetStringValue("price_table_id");

            IDepartment? department = null;
            if (!string.IsNullOrEmpty(department_oid))
            {
                department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                if (department != null)
                {
                    // price_table_id is parsed and stored without checking that such a price table
                    // exists. If parsing throws, the catch returns the exception message.
                    department.PriceTableID = quaravan.Core.DB.DataBase.Oid.Parse(price_table_id);
                    returnObject.Add("price_table_id", department.PriceTableID.ToString());
                    return returnObject;
                }
            }
            Logger.Management(nameof(DepartmentDoChangePriceTableID)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
            return WebTools.CreateErrorJson("unknown department");
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentDoChangePriceTableID)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }


    #region department detail page

    /// <summary>
    ///   [AJAX] executes the 'add user to department' command
    /// </summary>
    /// <param name="args">key: BsonId (department to change), key: users (users, which should be added to the department)</param>
    /// <returns>empty msg OR error</returns>
    public JObject DepartmentAddUsers(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            string department_oid = args.GetStringValue("oid");
            // The user list is checked before the department. An empty list therefore gives
            // "nothing selected" even when the department oid is unknown.
            List<OID> users = args.GetOidList("users");

            if (users.Count > 0)
            {
                IDepartment? department = null;
                if (!string.IsNullOrEmpty(department_oid))
                {
                    department = DataBase.DepartmentFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(department_oid));
                    if (department != null)
                    {
                        DataBase.UserFactory.MultipleSetDepartment(execUser, users, department);
                        return new JObject();
                    }
                }
                Logger.Management(nameof(DepartmentAddUsers)).Error("[{0}] unknown department BsonId '{1}'", execUser, department_oid);
                return WebTools.CreateErrorJson(Text.GetText("department.error.unknown.department", lang));
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentAddUsers)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    ///   [AJAX] executes the 'remove user from department' command
    /// </summary>
    /// <param name="args">key: users (users, which should be removed from the department)</param>
    /// <returns>empty msg OR error</returns>
    public JObject DepartmentRemoveUsers(WebRequestArguments args)
    {
        Lang lang = Config.Language;

        try
        {
            List<OID> users = args.GetOidList("users");

            if (users.Count > 0)
            {
                // Passing null as the department detaches the users from whatever department they
                // are in. No department oid is needed.
                DataBase.UserFactory.MultipleSetDepartment(execUser, users, null);
                return new JObject();
            }
            else
            {
                return WebTools.CreateErrorJson(Text.GetText("department.error.nothing.selected", lang));
            }
        }
        catch (Exception e)
        {
            Logger.Management(nameof(DepartmentRemoveUsers)).Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    #endregion

    #endregion
}
