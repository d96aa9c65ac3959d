/*
 * Serves the management page's Ajax requests for print rules. It reads and saves the stored Python
 * rule script, switches the rule-activation and wizard flags in Config, and lists, creates,
 * deletes and reorders rules. It also edits single rule fields through the nested RuleChanger,
 * which picks one edit from the request's "type" argument. Each handler turns request arguments
 * into a JObject reply, and many failures come back as error JSON from WebTools.CreateErrorJson
 * instead of exceptions. The Stringify helpers turn conditions and actions into localized
 * sentences. File-size conditions are stored in bytes but sent to and shown in the page in
 * kilobytes.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.Rules;
using quaravan.Core.Misc;
using quaravan.Core.Rules;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax;

/// <summary>
/// One instance handles requests for one management session, and its constructor decides whether
/// rule management is allowed at all.
/// </summary>
internal sealed class AjaxRulesPage
{
    /// <summary>
    /// Holds the session's ExecUser, then " - ", then RemoteAddress. It is placed in square
    /// brackets at the start of each info line this class and RuleChanger write to the management
    /// log.
    /// </summary>
    private string execUser = string.Empty;

    public AjaxRulesPage(ManagementSession session)
    {
        execUser = session.ExecUser + " - " + session.RemoteAddress;
        // Construction fails with ProOnlyException unless the installation is the pro version or
        // the product is Ultimate. Without an instance, no handler in this class can run on other
        // editions.
        if (!Core.App.Installation.ProVersion
            && Application.CSProduct != CSProduct.Ultimate)
        {
            throw new ProOnlyException();
        }
    }

    /// <summary>
    /// Collects the rules page's initial state: the wizard flag, the script as stored in the
    /// database, the activation flag, the selectable paper formats and one localized message for
    /// the browser.
    /// </summary>
    internal JObject RulesGetScript()
    {
        var obj = new JObject { { "useWizard", Config.RulesWizardUsage } };
        string pyScript = DataBase.RuleFactory.ReadScript();
        obj.Add("pyScript", pyScript);
        obj.Add("activated", Config.RulesActivated);
        var paperFormats = new List<PaperFormat>();
        // Takes every PaperFormat enum value, so the list follows the enum. Each entry uses the
        // enum name as its oid. Unknown shows the localized "general.unknown" text as its name,
        // and all other formats show their enum name.
        foreach (PaperFormat format in System.Enum.GetValues(typeof(PaperFormat)))
        {
            paperFormats.Add(format);
        }
        string unknownFormat = Text.GetText("general.unknown", Config.Language);
        var paperFormatsArray = new JArray(paperFormats.ConvertAll(format => new JObject
        {
            { "oid", format.ToString() },
            { "name", format == PaperFormat.Unknown ? unknownFormat : format.ToString() }
        }));
        obj.Add("paperFormats", paperFormatsArray);

        var i18nJson = new JObject();
        // Joins the unload warning with the label of the generate-script menu in brackets, giving
        // "<warning text> [<menu label>]".
        i18nJson.Add("rules.alert.unload.with.warning",
            Text.GetText("rules.alert.unload.with.warning", Config.Language)
            + " [" + Text.GetText("rules.menu.generate.script", Config.Language) + "]"
        );       

        obj.Add("i18n", i18nJson);
        return obj;
    }

    internal JObject RulesActivateScript(WebRequestArguments args)
    {
        // Only the exact, case-sensitive string "true" turns rules on. Any other value, such as
        // "True" or "1", turns them off.
        Config.RulesActivated = args.GetStringValue("value") == "true";
        Logger.Management().Info("[" + execUser + "] Print rules {0}", Config.RulesActivated ? "activated" : "deactivated");
        return new JObject { { "value", Config.RulesActivated } };
    }

    internal JObject RulesToggleWizard(WebRequestArguments args)
    {
        // Uses the same "true" test as activation. The reply includes a freshly generated script
        // so the editor shows the script that matches the current rules right after the switch.
        Config.RulesWizardUsage = args.GetStringValue("value") == "true";
        Logger.Management().Info("[" + execUser + "] Rules wizard {0}", Config.RulesWizardUsage ? "activated" : "deactived");
        return new JObject { { "value", Config.RulesWizardUsage }, { "pyScript", PythonScript.GenerateScript() } };
    }

    internal JObject RulesSaveScript(WebRequestArguments args)
    {
        // The script is checked before it is written, so text that fails PythonScript.CheckSyntax
        // is never stored. The success reply reads the script back from the database instead of
        // echoing the request.
        string pyScript = args.GetStringValue("pyScript");
        var lang = Config.Language;
        try
        {
            // An empty or missing script skips the try body and falls through to the generic "save
            // failed" error below.
            if (!string.IsNullOrEmpty(pyScript))
            {
                PythonScript.CheckSyntax(pyScript);
                DataBase.RuleFactory.WriteScript(pyScript);
                return new JObject
                {
                    { "pyScript", DataBase.RuleFactory.ReadScript() },
                    { "request", new JObject { { "confirm", Text.GetText("rules.event.save.script.confirm", lang) } } }                         
                };
            }
        }
        catch (PythonScriptSyntaxException e)
        {
            // The localized template receives the error position, with {0} as the exception's line
            // number and {1} as its column number.
            return WebTools.CreateErrorJson(
                string.Format(Text.GetText("rules.event.save.script.syntax.error", lang), e.LineNumber, e.ColumnNumber)
           );
        }
        // Reached only when the submitted script is empty. A saved script returns above, and
        // exceptions other than the syntax exception are not caught here.
        return WebTools.CreateErrorJson(Text.GetText("rules.event.save.script.failed", lang));
    }

    internal JObject RulesGetAll(WebRequestArguments args)
    {
        _ = Config.Language;
        try
        {
            // Paging and filtering come from the request through PaginatedListParameters. Any
            // exception is logged and its message returned as error JSON, so the list view gets an
            // error reply instead of a failed request.
            return DataBase.RuleFactory.GetRulesForManagement(new PaginatedListParameters(args));
        }
        catch (System.Exception e)
        {
            Logger.Management().Error(e);
            return WebTools.CreateErrorJson(e.Message);
        }
    }

    /// <summary>
    /// Builds the editor's view of one rule. The condition and action are each sent as type, raw
    /// value and readable sentence. The users, departments, Active Directory groups, Entra ID
    /// groups and queues the rule applies to are each sent as an array of oid/name pairs.
    /// </summary>
    internal JObject RulesGetRule(WebRequestArguments args)
    {
        string oid = args.GetStringValue("oid");
        var foid = DataBase.Oid.Parse(oid);
        IRule? foundRule = DataBase.RuleFactory.FindByOID(foid);
        // If no rule has the given oid, the first rule returned by GetAll is shown instead.
        foundRule ??= DataBase.RuleFactory.GetAll().FirstOrDefault();

        var json = new JObject { { "name", foundRule.Name } };
        json.Add("conditionType", foundRule.Condition.Type.ToString());
        json.Add("conditionValue", foundRule.Condition.Value);
        json.Add("conditionAsString", Stringify(foundRule.Condition));
        json.Add("actionType", foundRule.Action.Type.ToString());
        json.Add("actionValue", GetActionValueToken(foundRule.Action));
        json.Add("actionAsString", Stringify(foundRule.Action));
        json.Add("notification", foundRule.Notification.ToString());

        var userOids = foundRule.Users;
        // Each user is shown by Fullname when it is set, and by Name otherwise.
        Map<string, string> users =  DataBase.UserFactory.GetAllForOIDs(userOids).ToMap(user => user.Oid.ToString(), user => string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname);
        json.Add("users", CreateAppliesToFor(users));

        var deptOids = foundRule.Departments;
        var departments = DataBase.DepartmentFactory.GetAllForOIDs(deptOids).ToMap(dept => dept.Oid.ToString(), dept => dept.Name);
        json.Add("departments", CreateAppliesToFor(departments));

        var domainGuids = foundRule.SecurityGroups;
        // Active Directory groups are looked up by their domain GUIDs and keyed by the GUID
        // string.
        var groups = new ActiveDirectoryGroups().GetFor(domainGuids).ToMap(group => group.DomainGuid.ToString(), group => group.Name);
        json.Add("groups", CreateAppliesToFor(groups));

        // Entra ID groups are read from the rule itself with no lookup, keyed by ToConnectedString
        // and named by DisplayName.
        var entraIdGroups = foundRule.EntraIdGroups.ToMap(g => g.ToConnectedString(), g => g.DisplayName);
        json.Add("groups_entra_id", CreateAppliesToFor(entraIdGroups));

        var queueOids = foundRule.Queues;
        var queues = DataBase.QueueFactory.GetAllForOIDs(queueOids).ToMap(queue => queue.Oid.ToString(), queue => queue.Name);
        json.Add("queues", CreateAppliesToFor(queues));
        return json;
    }

    /// <summary>
    /// For ChangeUser and MoveTo actions, the stored value is parsed as an OID and returned as an
    /// {oid, name} object, so the page can show the chosen user or queue by name. For every other
    /// action type, the raw value string is returned as a JToken.
    /// </summary>
    private static JToken GetActionValueToken(IRuleAction ruleAction)
    {
        var type = ruleAction.Type;
        string val = ruleAction.Value;

        if (type == RuleActionType.ChangeUser)
        {
            OID userOid = DataBase.Oid.Parse(val);
            IUser? user = DataBase.UserFactory.FindByOID(userOid);
            return new JObject { { "oid", userOid.ToString() }, { "name", user.Name } };
        }

        if (type == RuleActionType.MoveTo)
        {
            OID queueOid = DataBase.Oid.Parse(val);
            IQueue queue = DataBase.QueueFactory.FindByOID(queueOid);
            return new JObject { { "oid", queueOid.ToString() }, { "name", queue.Name } };
        }
        return val;
    }

    /// <summary>
    /// Produces the localized sentence for an action. MoveTo and ChangeUser parse the stored value
    /// as an OID and put the target queue or user name into placeholder {0}. The other handled
    /// types use a fixed text.
    /// </summary>
    private static string Stringify(IRuleAction ruleAction)
    {
        var lang = Config.Language;
        var type = ruleAction.Type;
        switch (type)
        {
            case RuleActionType.Delete:
                return Text.GetText("rules.action.type.delete.desc", lang);

            case RuleActionType.MoveTo:
                var queueOid = DataBase.Oid.Parse(ruleAction.Value);
                var queueMove = DataBase.QueueFactory.FindByOID(queueOid);
                return string.Format(Text.GetText("rules.action.type.move.desc", lang), queueMove.Name);


            case RuleActionType.ChangeUser:
                var userOid = DataBase.Oid.Parse(ruleAction.Value);
                var userChange = DataBase.UserFactory.FindByOID(userOid);
                return string.Format(Text.GetText("rules.action.type.changeuser.desc", lang), userChange.Name);

            case RuleActionType.ConvertToDuplex:
                return Text.GetText("rules.action.type.convert_duplex.desc", lang);

            case RuleActionType.ConvertToBW:
                return Text.GetText("rules.action.type.convert_bw.desc", lang);

            case RuleActionType.ConvertToDuplexBW:
                return Text.GetText("rules.action.type.convert_bw_duplex.desc", lang);

            case RuleActionType.ConvertToEB:
                return Text.GetText("rules.action.type.convert_eb.desc", lang);

            case RuleActionType.ConvertToDuplexEB:
                return Text.GetText("rules.action.type.convert_eb_duplex.desc", lang);

            // Action types not handled above get this fixed English sentence instead of localized
            // text.
            default:
                return "Rule-Wizard does not support this action type";
        }
    }

    /// <summary>
    /// Produces the localized sentence for a condition by putting the stored value into each
    /// template's {0}. Color and Duplex instead choose between an on text and an off text.
    /// </summary>
    private static string Stringify(IRuleCondition ruleCondition)
    {
        var lang = Config.Language;
        var val = ruleCondition.Value;

        switch (ruleCondition.Type)
        {
            case RuleConditionType.DocumentName:
                return string.Format(Text.GetText("rules.condition.type.docname.contains.desc", lang), val);

            case RuleConditionType.DocumentNameEndsWith:
                return string.Format(Text.GetText("rules.condition.type.docname.endswith.desc", lang), val);

            case RuleConditionType.DocumentNameStartsWith:
                return string.Format(Text.GetText("rules.condition.type.docname.startswith.desc", lang), val);

            case RuleConditionType.FileSizeSmaller:
                // The stored byte count is shown in kilobytes. For example, "2048" is converted to
                // "2" before formatting.
                val = BytesSizeToKilobytes(val);
                return string.Format(Text.GetText("rules.condition.type.filesize.less.desc", lang), val);

            case RuleConditionType.FileSizeLarger:
                val = BytesSizeToKilobytes(val);
                return string.Format(Text.GetText("rules.condition.type.filesize.greater.desc", lang), val);
            case RuleConditionType.PagesSmaller:
                return string.Format(Text.GetText("rules.condition.type.pages.less.desc", lang), val);

            case RuleConditionType.PagesLarger:
                return string.Format(Text.GetText("rules.condition.type.pages.greater.desc", lang), val);

            case RuleConditionType.Client:
                return string.Format(Text.GetText("rules.condition.type.sendinghost.desc", lang), val);

            case RuleConditionType.AppName:
                return string.Format(Text.GetText("rules.condition.type.appname.desc", lang), val);

            case RuleConditionType.Color:
                // Only the literal value "true" selects the on text. Anything else, including
                // "False" or an empty value, selects the off text. The same test is used for
                // Duplex below.
                return Text.GetText(!string.IsNullOrEmpty(val) && val == "true" ? "rules.condition.type.color.on.desc" : "rules.condition.type.color.off.desc", lang);

            case RuleConditionType.Duplex:
                return Text.GetText(!string.IsNullOrEmpty(val) && val == "true" ? "rules.condition.type.duplex.on.desc" : "rules.condition.type.duplex.off.desc", lang);
            case RuleConditionType.PaperFormat:
                return string.Format(Text.GetText("rules.condition.type.paperformat.desc", lang), val);

            default:
                return "Rule-Wizard does not support this condition type";
        }
    }

    /// <summary>
    /// Turns a key-to-name map into a JSON array of {oid, name} objects, in the map's enumeration
    /// order. RulesGetRule and every RuleChanger list reply use this shape.
    /// </summary>
    private static JArray CreateAppliesToFor(Map<string, string> map)
    {
        var jarray = new JArray();
        foreach (KeyValuePair<string, string> item in map)
        {
            var jobj = new JObject();
            jobj.Add("oid", item.Key);
            jobj.Add("name", item.Value);
            jarray.Add(jobj);
        }
        return jarray;
    }

    /// <summary>
    /// Creates a rule with only a name and returns its oid, so the page can open the new rule for
    /// editing.
    /// </summary>
    internal JObject RulesAddRule(WebRequestArguments args)
    {
        string? name = args.GetStringValue("name");
        // A missing or empty name is rejected with a fixed English error before the database is
        // touched.
        if (string.IsNullOrEmpty(name))
        {
            Logger.Management().Error("New rule had no name");
            return WebTools.CreateErrorJson("Rule must have a name");
        }
        // Names must be unique. An existing rule with the same name gives the localized duplicate
        // error, and nothing is created.
        if (DataBase.RuleFactory.FindByName(name) is not null)
        {
            Logger.Management().Error("A rule with name '" + name + "' already exists.");
            return WebTools.CreateErrorJson(Text.GetText("rules.box.add.rule.error.duplicate", Config.Language));
        }
        // Every new rule starts with a Color condition and a ConvertToBW action with an empty
        // value. false.ToString() gives "False", so Stringify's Color case shows the off text for
        // a new rule.
        IRule newRule = DataBase.RuleFactory.Create(name, RuleConditionType.Color, false.ToString(), RuleActionType.ConvertToBW, string.Empty);
        Logger.Management().Info("[" + execUser + "]  New rule " + name + " created.");
        return new JObject { { "oid", newRule.Oid.ToString() } };
    }

    internal JObject RulesDeleteRules(WebRequestArguments args)
    {
        // Every oid string in the "oids" list is parsed, and the whole parsed list goes to one
        // Delete call. The logged count is the number of parsed ids.
        var oids = args.GetStringList("oids");
        var list = DataBase.Oid.Parse(oids);
        DataBase.RuleFactory.Delete(list);
        Logger.Management().Info("[" + execUser + "] Deleted {0} rules", list.Count);
        return new JObject();
    }

    /// <summary>
    /// Regenerates the script from the current rules and returns it with a confirmation text. A
    /// syntax exception from generation is logged and reported as a generic localized failure.
    /// </summary>
    internal JObject RulesGenerateScript()
    {
        try
        {
            string script = PythonScript.GenerateScript();
            Logger.Management().Info("[" + execUser + "] New rule script generated");
            return new JObject
            {
                { "request", new JObject{ { "confirm", Text.GetText("rules.event.generate.script.confirm") } } },
                { "pyScript", script }
            };
        }
        catch (PythonScriptSyntaxException pex)
        {
            Logger.Management().Error(pex);
            return WebTools.CreateErrorJson(Text.GetText("rules.event.generate.script.failed"));
        }
    }

    /// <summary>
    /// Moves one rule's priority by "step", which defaults to 0. A missing rule is logged with its
    /// oid and reported as an error.
    /// </summary>
    internal JObject RulesChangePriority(WebRequestArguments args)
    {
        OID oid = DataBase.Oid.Parse(args.GetStringValue("oid"));
        int step = args.GetInteger("step", 0);
        IRule? rule = DataBase.RuleFactory.FindByOID(oid);
        if (rule is null)
        {
            string errorMsg = "Could not find rule";
            Logger.Management().Error(string.Format("{0} '{1}'", errorMsg, oid.ToString()));
            return WebTools.CreateErrorJson(errorMsg);
        }
        // A positive step goes to IncreasePriority. Any other step goes to DecreasePriority with
        // the same value, so -1 passes -1 and 0 passes 0.
        if (step > 0) { rule.IncreasePriority(step); }
        else { rule.DecreasePriority(step); }
        return new JObject();
    }

    internal JObject RulesDoChange(WebRequestArguments args)
    {        
        // A new RuleChanger is created for each request. Its constructor throws ArgumentException
        // when the oid matches no rule, and that exception leaves this method unhandled.
        return (new RuleChanger(args, execUser)).DoChange();
    }

    /// <summary>
    /// Binds one rule, loaded by the request's "oid", together with the request arguments. DoChange
    /// then applies exactly one edit to that rule object and replies with the field's new state for
    /// the page to redraw.
    /// </summary>
    private class RuleChanger
    {
        private IRule rule;
        private WebRequestArguments args;
        private string execUser = string.Empty;

        public RuleChanger(WebRequestArguments args, string execUser)
        {           
            string oidHex = args.GetStringValue("oid");
            var oid = DataBase.Oid.Parse(oidHex);
            // The rule is resolved once here, so every edit method can use the field without
            // checking it for null again.
            var foundRule = DataBase.RuleFactory.FindByOID(oid);
            if (foundRule is null)
            {
                throw new System.ArgumentException("Rule not found in database.");
            }
            else
            {
                rule = foundRule;
            }
            this.execUser = execUser;
            this.args = args;
        }

        public JObject DoChange()
        {
            // The "type" value selects the edit. An unknown or missing type changes nothing and
            // returns the error "unknown type".
            string type = args.GetStringValue("type");
            switch (type)
            {
                case "name":
                    return ChangeName();

                case "condition":
                    return ChangeCondition();

                case "action":
                    return ChangeAction();

                case "users_add":
                    return AddUsers();

                case "users_remove":
                    return RemoveUsers();

                case "departments_add":
                    return AddDepartments();

                case "departments_remove":
                    return RemoveDepartments();

                case "groups_add":
                    return AddSecurityGroups();

                case "groups_remove":
                    return RemoveSecurityGroups();

                case "groups_entra_id_add":
                    return AddEntraIdGroups();

                case "groups_entra_id_remove":
                    return RemoveEntraIdGroups();

                case "queues_add":
                    return AddQueues();

                case "queues_remove":
                    return RemoveQueues();

                case "notification":
                    return SetNotification();

                default:
                    return WebTools.CreateErrorJson("unknown type");
            }
        }

        /// <summary>
        /// An empty or missing name leaves the rule unchanged, and the current name is returned
        /// either way.
        /// </summary>
        private JObject ChangeName()
        {
            string name = args.GetStringValue("value");
            if (!string.IsNullOrEmpty(name))
            {
                // Renaming enforces the same unique-name rule as RulesAddRule, using the same
                // localized duplicate message.
                if (DataBase.RuleFactory.FindByName(name) is not null)
                {
                    Logger.Management().Error("A rule with name '" + name + "' already exists.");
                    return WebTools.CreateErrorJson(Text.GetText("rules.box.add.rule.error.duplicate", Config.Language));
                }
                rule.Name = name;
                Logger.Management().Info("[" + execUser + "] changed rule name to '{0}'", rule.Name);
            }
            return new JObject { { "value", rule.Name } };
        }

        /// <summary>
        /// Sets a new condition type and value when a value is given. In every case it returns the
        /// rule's current condition as a sentence, a type and a display value.
        /// </summary>
        private JObject ChangeCondition()
        {
            string value = args.GetStringValue("value");
            if (!string.IsNullOrEmpty(value))
            {
                // The condition type is parsed only when a value is present. An unknown type
                // throws UnsupportedActionWebException before the rule is touched.
                RuleConditionType type = ParseConditionTypeFrom(args.GetStringValue("conditionType"));
                rule.Condition.Type = type;
                if (type == RuleConditionType.FileSizeSmaller || type == RuleConditionType.FileSizeLarger)
                {
                    // The page sends file sizes in kilobytes, and they are stored in bytes. For
                    // example, "5" becomes "5120". A non-numeric value parses as 0 and is stored
                    // as "0".
                    int.TryParse(value, out int valInt);
                    value = (valInt * 1024).ToString();
                }
                rule.Condition.Value = value;
                Logger.Management().Info("[" + execUser + "] changed rule condition to '{0}':'{1}'", rule.Condition.Type.ToString(), rule.Condition.Value);
            }
            // The reply is built from the rule's state, not from the request, so an empty value
            // returns the unchanged condition.
            var result = new JObject { { "value", Stringify(rule.Condition) } };
            result.Add("conditionType", rule.Condition.Type.ToString());
            var condValue = rule.Condition.Value;
            // File sizes are converted back to kilobytes here, so the form shows the unit the user
            // typed. For example, a stored "5120" is returned as "5".
            if (rule.Condition.Type == RuleConditionType.FileSizeSmaller || rule.Condition.Type == RuleConditionType.FileSizeLarger)
            {
                condValue = BytesSizeToKilobytes(rule.Condition.Value);
            }
            result.Add("conditionValue", condValue);
            return result;
        }

        /// <summary>
        /// Maps the page's condition identifiers to RuleConditionType. The identifier "sendinghost"
        /// maps to Client. A missing or unknown identifier throws UnsupportedActionWebException.
        /// </summary>
        private static RuleConditionType ParseConditionTypeFrom(string? str)
        {
            switch (str)
            {
                case "docname_contains":
                    return RuleConditionType.DocumentName;
                case "docname_endsWith":
                    return RuleConditionType.DocumentNameEndsWith;
                case "docname_startsWith":
                    return RuleConditionType.DocumentNameStartsWith;
                case "pages_smaller":
                    return RuleConditionType.PagesSmaller;
                case "pages_larger":
                    return RuleConditionType.PagesLarger;
                case "filesize_smaller":
                    return RuleConditionType.FileSizeSmaller;
                case "filesize_larger":
                    return RuleConditionType.FileSizeLarger;
                case "paperformat":
                    return RuleConditionType.PaperFormat;
                case "color":
                    return RuleConditionType.Color;
                case "duplex":
                    return RuleConditionType.Duplex;
                case "sendinghost":
                    return RuleConditionType.Client;
                case "appname":
                    return RuleConditionType.AppName;                   
                default:
                    throw new UnsupportedActionWebException("Condition type unknown");
            }
        }

        /// <summary>
        /// Stores the action type and value exactly as given. For changeuser and move,
        /// GetActionValueToken and Stringify parse the value as an OID when building this reply and
        /// when the rule is loaded later.
        /// </summary>
        private JObject ChangeAction()
        {
            string value = args.GetStringValue("value");
            if (!string.IsNullOrEmpty(value))
            {
                // As with conditions, the type is parsed only when a value is present, and an
                // unknown type throws before anything is set.
                RuleActionType type = ParseActionTypeFrom(args.GetStringValue("actionType"));
                rule.Action.Type = type;
                rule.Action.Value = value;
                Logger.Management().Info("[" + execUser + "] "
                    + string.Format("changed rule action to '{0}':'{1}'", rule.Action.Type.ToString(), rule.Action.Value));
            }
            return new JObject
            {
                { "value", Stringify(rule.Action) },
                { "actionType", rule.Action.Type.ToString() },
                { "actionValue", GetActionValueToken(rule.Action) },
            };
        }

        /// <summary>
        /// The numbered convert identifiers map to the five conversion actions: 0 is BW, 1 is
        /// Duplex, 2 is Duplex with BW, 3 is EB, and 4 is Duplex with EB.
        /// </summary>
        private static RuleActionType ParseActionTypeFrom(string? str)
        {
            switch (str)
            {
                case "delete":
                    return RuleActionType.Delete;
                case "convert_0":
                    return RuleActionType.ConvertToBW;
                case "convert_1":
                    return RuleActionType.ConvertToDuplex;
                case "convert_2":
                    return RuleActionType.ConvertToDuplexBW;
                case "convert_3":
                    return RuleActionType.ConvertToEB;
                case "convert_4":
                    return RuleActionType.ConvertToDuplexEB;
                case "changeuser":
                    return RuleActionType.ChangeUser;
                case "move":
                    return RuleActionType.MoveTo;
                default:
                    throw new UnsupportedActionWebException("Action type unknown");
            }
        }

        /// <summary>
        /// Each add or remove edit parses the "value" list, changes the rule's membership and logs
        /// the number of parsed ids. It then replies with the rule's full current list, not just
        /// the ids that changed.
        /// </summary>
        private JObject AddUsers()
        {
            var oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.AddUsers(oids);
            Logger.Management().Info("[" + execUser + "] " + "Added " + oids.Count.ToString() + " users to rule");
            return CreateUsersArray();
        }

        private JObject RemoveUsers()
        {
            var oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.RemoveUsers(oids);
            Logger.Management().Info("[" + execUser + "] " + "Removed " + oids.Count.ToString() + " users from rule");
            return CreateUsersArray();
        }
        
        /// <summary>
        /// Lists the rule's current users by Name, keyed by oid string, wrapped under "value".
        /// </summary>
        private JObject CreateUsersArray()
        {
            var map = new Map<string, string>();
            var users = DataBase.UserFactory.GetAllForOIDs(rule.Users);
            users.ForEach(x => map.Add(x.Oid.ToString(), x.Name));
            return CreateSelectJArray(map);
        }

        private JObject AddDepartments()
        {
            var oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.AddDepartments(oids);
            Logger.Management().Info("[" + execUser + "] " + "Added " + oids.Count.ToString() + " departments to rule");
            return CreateDepartmentsArray();
        }
        private JObject RemoveDepartments()
        {
            var oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.RemoveDepartments(oids);
            Logger.Management().Info("[" + execUser + "] " + "Removed " + oids.Count.ToString() + " departments from rule");
            return CreateDepartmentsArray();
        }

        /// <summary>
        /// Lists the rule's current departments by name, keyed by oid string, the same way the
        /// department list is built in RulesGetRule.
        /// </summary>
        private JObject CreateDepartmentsArray()
        {
            var map = new Map<string, string>();
            var depts = DataBase.DepartmentFactory.GetAllForOIDs(rule.Departments);
            depts.ForEach(x => map.Add(x.Oid.ToString(), x.Name));
            return CreateSelectJArray(map);
        }

        private JObject AddSecurityGroups()
        {
            // Group ids arrive as strings and are parsed into DomainGuid values before the rule is
            // changed.
            var domainGuids = DomainGuid.Parse(args.GetStringList("value"));
            rule.AddSecurityGroups(domainGuids);
            Logger.Management().Info("[" + execUser + "] " + "Added " + domainGuids.Count.ToString() + " groups to rule");
            return CreateSecurityGroupsArray();
        }
        
        private JObject RemoveSecurityGroups()
        {
            var domainGuids = DomainGuid.Parse(args.GetStringList("value"));
            rule.RemoveSecurityGroups(domainGuids);
            Logger.Management().Info("[" + execUser + "] " + "Removed " + domainGuids.Count.ToString() + " groups from rule");
            return CreateSecurityGroupsArray();
        }

        /// <summary>
        /// Resolves the rule's stored domain GUIDs through Active Directory, so the reply carries
        /// current group names keyed by GUID string.
        /// </summary>
        private JObject CreateSecurityGroupsArray()
        {
            var map = new Map<string, string>();
            var groups = new ActiveDirectoryGroups().GetFor(rule.SecurityGroups);
            groups.ForEach(x => map.Add(x.DomainGuid.ToString(), x.Name));
            return CreateSelectJArray(map);
        }

        private JObject AddEntraIdGroups()
        {
            // Entra ID groups are built from the request strings by
            // AzureAdAuthentication.ConvertStringToGroups. Removal uses the same conversion.
            var groups = AzureAdAuthentication.ConvertStringToGroups(args.GetStringList("value"));
            rule.AddEntraIdGroups(groups);
            Logger.Management().Info("[" + execUser + "] " + "Added " + groups.Count.ToString() + " Entra ID groups to rule");
            return CreateEntraIdGroupsArray();
        }
        
        private JObject RemoveEntraIdGroups()
        {
            var groups = AzureAdAuthentication.ConvertStringToGroups(args.GetStringList("value"));
            rule.RemoveEntraIdGroups(groups);
            Logger.Management().Info("[" + execUser + "] " + "Removed " + groups.Count.ToString() + " Entra ID groups from rule");
            return CreateEntraIdGroupsArray();
        }

        private JObject CreateEntraIdGroupsArray()
        {
            // Uses the same key and name as RulesGetRule: ToConnectedString for the key and
            // DisplayName for the name.
            var map = rule.EntraIdGroups.ToMap(g => g.ToConnectedString(), g => g.DisplayName);
            return CreateSelectJArray(map);
        }

        private JObject AddQueues()
        {
            List<OID> oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.AddQueues(oids);
            Logger.Management().Info("[" + execUser + "] " + "Added " + oids.Count.ToString() + " queues to rule");
            return CreateQueuesArray();
        }

        private JObject RemoveQueues()
        {
            List<OID> oids = DataBase.Oid.Parse(args.GetStringList("value"));
            rule.RemoveQueues(oids);
            Logger.Management().Info("[" + execUser + "] " + "Removed " + oids.Count.ToString() + " queues from rule");
            return CreateQueuesArray();
        }

        /// <summary>
        /// Lists the rule's current queues by name, keyed by oid string.
        /// </summary>
        private JObject CreateQueuesArray()
        {
            var map = new Map<string, string>();

            var queues = DataBase.QueueFactory.GetAllForOIDs(rule.Queues);
            queues.ForEach(x => map.Add(x.Oid.ToString(), x.Name));
            return CreateSelectJArray(map);

        }

        private JObject SetNotification()
        {
            // A missing or unreadable "value" counts as false, which turns notification off.
            bool value = args.GetBool("value", false);
            rule.Notification = value;
            return new JObject { { "value", rule.Notification } };
        }

        /// <summary>
        /// Wraps the oid/name array under "value", so list edits reply in the same shape as the
        /// name, condition and notification edits.
        /// </summary>
        private static JObject CreateSelectJArray(Map<string, string> map) =>
            new() { { "value", CreateAppliesToFor(map) } };
    }

    /// <summary>
    /// Integer division truncates toward zero, so "1500" gives "1" and "1023" gives "0". A value
    /// that does not parse as an int gives "0".
    /// </summary>
    private static string BytesSizeToKilobytes(string byteSizeValue)
    {
        int.TryParse(byteSizeValue, out int valInt);
        return (valInt / 1024).ToString();
    }
}
