/*
 * Turns the stored rules into one Python function, checks it, stores it and runs it against print
 * jobs through IronPython. GenerateScript asks the condition and action builders for one if-line
 * and one body line per rule. It compiles the text with CheckSyntax before writing it to the rule
 * store, and returns what the store then reads back. InvokeFor uses the stored script, building it
 * first when the store has none, and hands it to RunScript, which wraps the job and calls the
 * script's runScript function. The rule blocks are separate ifs and not elif, so each rule whose
 * condition holds has its action run, in the order the rule factory lists the rules.
 */
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.Core.DB.Rules;
using quaravan.Core.Log;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace quaravan.Core.Rules
{
    internal sealed class PythonScript
    {
        /// <summary>
        /// A fresh engine and scope are built on each call, so no Python state carries over from
        /// one job to the next. The script must define a top-level runScript that takes one
        /// argument.
        /// </summary>
        public static PyJob RunScript(IJob job, string script)
        {
            ScriptEngine scriptend = Python.CreateEngine();
            ScriptScope scope = scriptend.CreateScope();
            // Executing the text only defines runScript in the scope; the rules themselves run on
            // the Invoke call below.
            scriptend.Execute(script, scope);
            var function = scope.GetVariable("runScript");
            // The generated conditions and actions read and call members on this wrapped object,
            // such as job.FileSize and job.Delete.
            var result = scriptend.Operations.Invoke(function, new PyJob().GeneratePyJob(job));

            // The generated runScript ends with "return job", so the result is the same PyJob that
            // was passed in; a script that returns anything other than a PyJob makes this cast
            // throw.
            return (PyJob)result;
        }

        /// <summary>
        /// The text is a function header, then for each rule a "#Rule n: name" comment, an if-line
        /// and a one-line body, and finally "return job". For rules A and B this gives "def
        /// runScript(job):", "#Rule 1: A", its if-line and body, then "#Rule 2: B" and so on. A
        /// syntax error makes CheckSyntax throw before anything is written.
        /// </summary>
        public static string GenerateScript()
        {
            var n = Environment.NewLine;
            var spc = "    ";

            string data = string.Empty;
            data += "# coding=UTF-8" + n;
            data += "def runScript(job):" + n;
            data += n;
            List<IRule> l = DataBase.RuleFactory.GetAll();
            int count = 0;
            foreach (var r in l)
            {
                count++;
                // Line breaks in the name become spaces, so the whole name stays inside the
                // one-line Python comment; a null name gives an empty label.
                data += spc + "#Rule " + count + ": " + (r.Name ?? string.Empty).Replace("\r", " ").Replace("\n", " ") + n;

                // The header is GenerateCondition's "if ..." text, then any " and ..." clauses,
                // then the colon, e.g. if "invoice" in job.DocumentName.lower() and job.QueueName
                // in ["Q1"]:
                data += spc + GenerateCondition(r) + GenerateConditionUserDepartmentGroupQueue(r) + ":" + n;

                // The body is indented two levels so it sits inside the if. It is always a single
                // line, because GenerateAction returns either one call or "pass".
                data += spc + spc + GenerateAction(r) + n;
                data += n;
            }
            data += n;
            data += spc + "return job";

            // Compiling before writing means a script that fails to parse is never stored.
            CheckSyntax(data);
            DataBase.RuleFactory.WriteScript(data);

            // The stored copy is read back and returned, not the local text.
            return DataBase.RuleFactory.ReadScript();
        }

        #region generate script

        /// <summary>
        /// Text conditions lower-case both the job field and the rule value, so a value of
        /// "Invoice" matches a document named "INVOICE.pdf". Numeric values go through ToNumber,
        /// which throws on a non-number and so aborts the whole GenerateScript. A condition type
        /// not listed here returns an empty string.
        /// </summary>
        private static string GenerateCondition(IRule rule)
        {
            string data = string.Empty;

            switch (rule.Condition.Type)
            {
                case ToolBox.Misc.RuleConditionType.DocumentName:
                    data += "if \"" + ToLowerAndEscape(rule.Condition.Value) + "\" in job.DocumentName.lower()";
                    break;

                case ToolBox.Misc.RuleConditionType.DocumentNameEndsWith:
                    data += "if job.DocumentName.lower().endswith(\"" + ToLowerAndEscape(rule.Condition.Value) + "\")";
                    break;

                case ToolBox.Misc.RuleConditionType.DocumentNameStartsWith:
                    data += "if job.DocumentName.lower().startswith(\"" + ToLowerAndEscape(rule.Condition.Value) + "\")";
                    break;

                case ToolBox.Misc.RuleConditionType.FileSizeLarger:
                    data += "if job.FileSize > " + ToNumber(rule.Condition.Value) + "";
                    break;

                case ToolBox.Misc.RuleConditionType.FileSizeSmaller:
                    data += "if job.FileSize < " + ToNumber(rule.Condition.Value) + "";
                    break;

                case ToolBox.Misc.RuleConditionType.PagesLarger:
                    data += "if job.Pages > " + ToNumber(rule.Condition.Value) + "";
                    break;

                case ToolBox.Misc.RuleConditionType.PagesSmaller:
                    data += "if job.Pages < " + ToNumber(rule.Condition.Value) + "";
                    break;

                // Date conditions are not implemented yet, so such a rule matches no job.
                case ToolBox.Misc.RuleConditionType.DateBefore:
                    data += "if False";
                    break;

                case ToolBox.Misc.RuleConditionType.DateAfter:
                    data += "if False";
                    break;

                case ToolBox.Misc.RuleConditionType.Client:
                    data += "if job.Client.lower() == \"" + ToLowerAndEscape(rule.Condition.Value) + "\"";
                    break;

                case ToolBox.Misc.RuleConditionType.AppName:
                    data += "if job.AppName.lower() == \"" + ToLowerAndEscape(rule.Condition.Value) + "\"";
                    break;

                case ToolBox.Misc.RuleConditionType.Color:
                    bool cm = false;
                    // TryParse accepts "true" in any letter case. Any other value, including null,
                    // leaves the flag false and yields the negated test; the Duplex case below
                    // works the same way.
                    bool.TryParse(rule.Condition.Value, out cm);
                    if (cm)
                        data += "if job.Color";
                    else
                        data += "if not job.Color";

                    break;

                case ToolBox.Misc.RuleConditionType.Duplex:

                    bool du = false;
                    bool.TryParse(rule.Condition.Value, out du);
                    if (du)
                        data += "if job.Duplex";
                    else
                        data += "if not job.Duplex";

                    break;

                case ToolBox.Misc.RuleConditionType.PaperFormat:
                    data += "if job.PaperFormat.lower() == \"" + ToLowerAndEscape(rule.Condition.Value) + "\"";
                    break;

                case ToolBox.Misc.RuleConditionType.PrinterLanguage:
                    data += "if job.PrinterLanguage.lower() == \"" + ToLowerAndEscape(rule.Condition.Value) + "\"";
                    break;
            }
            return data;
        }

        /// <summary>
        /// Every clause starts with " and ", so it has to follow the header made by
        /// GenerateCondition. A null or empty list adds nothing, as does an unresolved group list; a
        /// user, department or queue list none of whose entries is found matches no job.
        /// </summary>
        private static string GenerateConditionUserDepartmentGroupQueue(IRule rule)
        {
            string data = string.Empty;
            if (rule.Users != null && rule.Users.Count > 0)
            {
                string u = string.Empty;
                u += " and job.Username in [";
                bool found = false;
                foreach (var o in rule.Users)
                {
                    // OIDs whose user is no longer in the database are skipped without a log
                    // entry.
                    var user = DataBase.UserFactory.FindByOID(o);
                    if (user != null)
                    {
                        u += "\"" + Escape(user.Name) + "\", ";
                        found = true;
                    }
                }
                if (found)
                {
                    // Drops the trailing ", " left by the loop, e.g. ["a", "b", becomes ["a", "b".
                    u = u.Substring(0, u.Length - 2);
                }
                data += u + "]";
            }

            if (rule.Departments != null && rule.Departments.Count > 0)
            {
                string d = string.Empty;
                d += " and job.Department in [";
                bool found = false;
                foreach (var o in rule.Departments)
                {
                    var dep = DataBase.DepartmentFactory.FindByOID(o);
                    if (dep != null)
                    {
                        d += "\"" + Escape(dep.Name) + "\", ";
                        found = true;
                    }
                }
                if (found)
                {
                    d = d.Substring(0, d.Length - 2);
                }
                data += d + "]";
            }

            if (rule.Queues != null && rule.Queues.Count > 0)
            {
                string q = string.Empty;
                q += " and job.QueueName in [";
                bool found = false;
                foreach (var o in rule.Queues)
                {
                    var que = DataBase.QueueFactory.FindByOID(o);
                    if (que != null)
                    {
                        q += "\"" + Escape(que.Name) + "\", ";
                        found = true;
                    }
                }
                if (found)
                {
                    q = q.Substring(0, q.Length - 2);
                }
                data += q + "]";
            }

            // Group names are resolved through ActiveDirectoryGroups.GetFor. The clause and its
            // closing "])" are appended only inside the found branch, which is why no Count check
            // is needed here.
            if (rule.SecurityGroups != null)
            {
                string sg = string.Empty;
                sg += " and job.CheckSecurityGroups([";
                bool found = false;
                ActiveDirectoryGroups gr = new ActiveDirectoryGroups();
                foreach (var o in rule.SecurityGroups)
                {
                    SecurityGroup group = gr.GetFor(o);
                    if (group != null)
                    {
                        sg += "\"" + Escape(group.Name) + "\", ";
                        found = true;
                    }
                }
                if (found)
                {
                    sg = sg.Substring(0, sg.Length - 2);
                    data += sg + "])";
                }
            }

            if (rule.EntraIdGroups != null)
            {
                string eg = string.Empty;
                eg += " and job.CheckGroupsEntraId([";
                bool found = false;
                ActiveDirectoryGroups gr = new ActiveDirectoryGroups();
                foreach (var o in rule.EntraIdGroups)
                {
                    // Entra groups are not looked up. Each entry's ObjectId is written as
                    // invariant-culture text, so any non-empty list yields a clause.
                    eg += "\"" + Escape(Convert.ToString(o.ObjectId, CultureInfo.InvariantCulture)) + "\", ";
                    found = true;
                }
                if (found)
                {
                    eg = eg.Substring(0, eg.Length - 2);
                    data += eg + "])";
                }
            }

            return data;
        }

        private static string GenerateAction(IRule rule)
        {
            string data = string.Empty;

            // Quotes and backslashes are removed rather than escaped before the name is wrapped in
            // double quotes, so a rule named Big "color" jobs is passed as "Big color jobs".
            string name = rule.Name;
            name = name.Replace("'", "");
            name = name.Replace("\"", "");
            name = name.Replace("\\", "");
            name = name.Replace("\r", " ").Replace("\n", " ");
            name = "\"" + name + "\"";
            string notificationString = rule.Notification.ToString();
            // t is the shared tail of every action call: the quoted rule name, the notification as
            // text, and the closing parenthesis. For a Delete rule named Big jobs the body is
            // job.Delete("Big jobs", N), where N is the notification's text.
            string t = name + ", " + notificationString + ")";

            switch(rule.Action.Type)
            {
                case ToolBox.Misc.RuleActionType.ChangeUser:
                    // Action.Value holds the target user's OID as text. Only a user found in the
                    // database is written, by name; otherwise the error is logged and the rule
                    // body becomes "pass".
                    var user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(rule.Action.Value));
                    if (user != null)
                        data += "job.ChangeUser(\"" + Escape(user.Name) + "\", " + t;
                    else
                        Logger.System().Error("Can't add ChangeUser action because user with oid '" + rule.Action.Value + "' was not found in DB.");
                    break;

                case ToolBox.Misc.RuleActionType.ConvertToDuplex:
                    data += "job.ConvertToDuplex(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.ConvertToBW:
                    data += "job.ConvertToBW(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.ConvertToDuplexBW:
                    data += "job.ConvertToDuplexBW(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.ConvertToEB:
                    data += "job.ConvertToEB(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.ConvertToDuplexEB:
                    data += "job.ConvertToDuplexEB(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.Delete:
                    data += "job.Delete(" + t;
                    break;

                case ToolBox.Misc.RuleActionType.MoveTo:
                    var que = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(rule.Action.Value));
                    if (que != null)
                    {
                        IMonitor monitor = DataBase.MonitorFactory.FindByOID(que.MonitorID);
                        // The target is written as the host, a backslash and the queue name. The
                        // C# "\\\\" puts two backslashes into the Python literal, which Python
                        // reads as one. So host srv and queue Q1 appear as "srv\\Q1" in the script
                        // and as srv\Q1 at run time.
                        if (monitor != null)
                            data += "job.MoveTo(\"" + Escape(monitor.HostName) + "\\\\" + Escape(que.Name) + "\", " + t;
                        else
                            Logger.System().Error("Can't add MoveTo action because monitor with oid '" + que.MonitorID + "' was not found in DB.");
                    }
                    else
                        Logger.System().Error("Can't add MoveTo action because queue with oid '" + rule.Action.Value + "' was not found in DB.");
                    break;

                case ToolBox.Misc.RuleActionType.SetProject:
                    // Project, subproject, teamprint and popup values are passed through as
                    // escaped strings, with no database lookup.
                    data += "job.SetProject(\"" + Escape(rule.Action.Value) + "\", " + t;
                    break;

                case ToolBox.Misc.RuleActionType.SetSubproject:
                    data += "job.SetSubproject(\"" + Escape(rule.Action.Value) + "\", " + t;
                    break;

                case ToolBox.Misc.RuleActionType.SetTeamprintPrivate:
                    data += "job.SetTeamprintPrivate(\"" + Escape(rule.Action.Value) + "\", " + t;
                    break;

                case ToolBox.Misc.RuleActionType.SetPopupType:
                    data += "job.SetPopupType(\"" + Escape(rule.Action.Value) + "\", " + t;
                    break;
            }
            // An action whose target is gone leaves the rule's if-body empty; "pass" keeps the script valid.
            return data == string.Empty ? "pass" : data;
        }

        #endregion generate script

        #region Check Syntax

        /// <summary>
        /// Keeps only the values of the latest reported error, because each report overwrites all
        /// four properties. A Compile that reports nothing leaves ErrorCode at its default of 0.
        /// </summary>
        private sealed class IronPythonErrors : ErrorListener
        {
            public string Message { get; set; }

            public int ErrorCode { get; set; }

            public Severity sev { get; set; }

            public SourceSpan Span { get; set; }

            public override void ErrorReported(ScriptSource source,
                string message, SourceSpan span, int errorCode, Severity severity)
            {
                Message = message;
                ErrorCode = errorCode;
                sev = severity;
                Span = span;
            }
        }

        /// <summary>
        /// Compiles the text without executing it, so runScript is never called here.
        /// </summary>
        public static void CheckSyntax(string newScript)
        {
            ScriptEngine engine = Python.CreateEngine();
            ScriptSource source = engine.CreateScriptSourceFromString(newScript);
            var listener = new IronPythonErrors();

            source.Compile(listener);

            // Only a nonzero error code counts as a failure. The exception carries the message and
            // the line and column where the reported span starts, and it is logged before being
            // thrown to the caller.
            if (listener.ErrorCode != 0)
            {
                var ex = new PythonScriptSyntaxException(
                    listener.Message,
                    listener.Span.Start.Line,
                    listener.Span.Start.Column);
                Logger.Management().Error(ex.Message);
                throw ex;
            }
        }

        #endregion Check Syntax

        #region helpers

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added afterwards for quotes and line
        /// breaks are not doubled again. For example C:\a"b becomes c:\\a\"b, which Python reads
        /// back as c:\a"b. Lower-casing runs last and uses the current culture.
        /// </summary>
        private static string ToLowerAndEscape(string s)
        {
            s = s.Replace("\\", "\\\\");
            s = s.Replace("'", "\'");
            s = s.Replace("\"", "\\\"");
            s = s.Replace("\r", "\\r");
            s = s.Replace("\n", "\\n");
            return s.ToLower();
        }

        /// <summary>
        /// Applies the same escaping as ToLowerAndEscape without lower-casing. A null input gives
        /// an empty string, so a missing name is written as "".
        /// </summary>
        private static string Escape(string s)
        {
            if (s == null)
                return string.Empty;
            s = s.Replace("\\", "\\\\");
            s = s.Replace("\"", "\\\"");
            s = s.Replace("\r", "\\r");
            s = s.Replace("\n", "\\n");
            return s;
        }

        /// <summary>
        /// Parses with the invariant culture and writes the number back in invariant form, so the
        /// literal always uses a dot. For example "12" stays 12 and "2.50" stays 2.50. An input
        /// such as "1,5" fails, because Float allows no group separators, and raises a
        /// FormatException.
        /// </summary>
        private static string ToNumber(string s)
        {
            decimal d;
            if (!decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("Rule condition value '" + s + "' is not a number.");
            return d.ToString(CultureInfo.InvariantCulture);
        }

        #endregion helpers

        /// <summary>
        /// Does nothing unless both the installation flag and the rules setting are on. When the
        /// store holds no script, one is generated and stored here. A generation error is only
        /// logged, and the job then passes through with no rules applied.
        /// </summary>
        public static void InvokeFor(IJob job)
        {
            if (Installation.ProVersion && Config.RulesActivated)
            {
                string script = DataBase.RuleFactory.ReadScript();
                if (string.IsNullOrEmpty(script))
                    try
                    {
                        script = GenerateScript();
                    }
                    catch (Exception ex)
                    {
                        Logger.Management().Error(ex);
                    }
                if (!string.IsNullOrEmpty(script))
                {
                    Logger.General().Info(job.JobId, "Rule --> Running script for Job with ID:" + job.JobId);
                    // Errors raised while the script runs are not caught here, and the PyJob that
                    // RunScript returns is not used.
                    RunScript(job, script);
                    Logger.General().Info(job.JobId, "Rule --> Done");
                }
            }
        }
    }
}
