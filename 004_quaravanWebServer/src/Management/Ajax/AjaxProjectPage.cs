/*
 * Answers the management UI's Ajax calls for projects. Each public method reads request arguments,
 * reads or changes projects, subprojects and user assignments through DataBase.ProjectFactory and
 * DataBase.UserFactory, and returns a JObject. Every method except ProjectImportUpload catches all
 * exceptions, logs them to the management log and returns WebTools.CreateErrorJson with the
 * exception message, so those callers always get JSON back. CSV import runs across several calls
 * in order. ProjectImportUpload stores the uploaded path in App.Config.ProjectImportFile,
 * ProjectImport starts reading that file, and ProjectImportStatus and ProjectImportCancel poll or
 * stop it through static state on CsvImportProject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// One instance serves one management session; its only state is the caller label built in the
    /// constructor.
    /// </summary>
    internal sealed class AjaxProjectPage
    {
        #region Private Fields

        /// <summary>
        /// Caller label of the form "&lt;ExecUser&gt; - &lt;RemoteAddress&gt;". It is written in
        /// brackets at the start of every log message and is passed as the acting user to the
        /// UserFactory calls that change project assignments.
        /// </summary>
        private string execUser = string.Empty;

        #endregion

        #region Public Constructors

        public AjaxProjectPage(ManagementSession session)
        {
            execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds paging and filter parameters from the request arguments and returns the factory's
        /// JObject unchanged.
        /// </summary>
        public JObject ProjectGetProjectList(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                return DataBase.ProjectFactory.GetProjectsForManagement(new PaginatedListParameters(args));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Returns oid, name, description, subprojects, users and the global flag for the project
        /// named by "oid". An empty or unknown oid is logged and answered with an empty JObject,
        /// not with error JSON as the editing methods do.
        /// </summary>
        public JObject ProjectGetProject(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                IProject doc = null;

                // The lookup is assigned inside the condition. Because of short-circuiting, Parse
                // only runs when the oid string is non-empty, and doc stays null if it is empty.
                if (!string.IsNullOrEmpty(projectOid) &&
                    (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                {
                    var subjsons = from subproject in doc.Subprojects
                                   select new JObject
                                   {
                                       {"name", subproject.Name},
                                       {"description", subproject.Description}
                                   };

                    // Starts as an empty list, so a global project always reports an empty "users"
                    // array.
                    IEnumerable<JObject> userjsons = new List<JObject>();

                    // Members are listed only for non-global projects.
                    if (!doc.Global)
                    {
                        userjsons = from user in DataBase.UserFactory.GetAllForProject(doc.Oid)
                                    select new JObject
                                    {
                                        {"oid", user.Oid.ToString()},
                                        {"name", string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname}
                                    };
                    }

                    return new JObject
                    {
                        {"oid", doc.Oid.ToString()},
                        {"name", doc.Name},
                        {"description", doc.Description},
                        {"subprojects", new JArray(subjsons)},
                        {"users", new JArray(userjsons)},
                        {"global", doc.Global}
                    };
                }

                Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                return new JObject();
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Changes one property of a project; the "type" argument picks which one. An unrecognised
        /// type changes nothing but still returns the project oid, just as a successful edit does.
        /// An empty or unknown oid returns "unknown project".
        /// </summary>
        public JObject ProjectDoEdit(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                var type = args.GetStringValue("type");
                args.GetStringValue("subproject");
                var value = args.GetStringValue("value");
                IProject doc = null;

                if (!string.IsNullOrEmpty(projectOid) &&
                    (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                {
                    switch (type)
                    {
                        case "projectdescription":
                            Logger.Management().Info($"[{execUser}] project '{doc.Name}': change description '{value}'");
                            doc.Description = value;
                            break;
                        case "setglobal":
                            Logger.Management().Info($"[{execUser}] project '{doc.Name}': set global to '{value}'");

                            // Only the exact lowercase string "true" makes the project global.
                            // Before the flag is set, all user assignments to the project are
                            // cleared through UserFactory.
                            if (value == "true")
                            {
                                DataBase.UserFactory.ClearProjectId(execUser, doc);
                            }

                            // Any other value, for example "True" or "1", sets Global to false.
                            doc.Global = value == "true";
                            break;
                    }

                    return new JObject
                    {
                        {"oid", doc.Oid.ToString()}
                    };
                }

                Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                return WebTools.CreateErrorJson("unknown project");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Creates a project unless the name is taken. In both cases the reply carries "oid". When
        /// the name already exists, that oid belongs to the existing project and a localized "msg"
        /// is added, so the caller tells the two cases apart by whether "msg" is present.
        /// </summary>
        public JObject ProjectAddProject(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var name = args.GetStringValue("name");
                var desc = args.GetStringValue("desc");
                // The project is global only when the argument is exactly "true"; a missing or
                // different value means not global.
                var global = args.GetStringValue("global") == "true";

                if (!string.IsNullOrEmpty(name))
                {
                    var json = new JObject();
                    var doc = DataBase.ProjectFactory.FindByName(name, true);

                    if (doc == null)
                    {
                        Logger.Management().Info($"[{execUser}] create new {(global ? "global" : "not global")} project '{name}'");

                        doc = DataBase.ProjectFactory.Create(name, desc, global);
                    }
                    else
                    {
                        Logger.Management().Error($"[{execUser}] project name '{name}' is already in use");

                        // The localized format gets the existing project's name as its first
                        // placeholder.
                        json.Add("msg",
                            string.Format(Text.GetText("project.box.add.project.exists", lang), doc.Name));
                    }

                    json.Add("oid", doc.Oid.ToString());

                    return json;
                }

                // A null or empty name is rejected before any database lookup.
                return WebTools.CreateErrorJson("empty name");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Deletes every project chosen by the batch query built from the request's list
        /// parameters. The projects are loaded first so their names can be logged and their user
        /// assignments cleared. Only after that are the ids deleted in one call.
        /// </summary>
        public JObject ProjectRemoveProjects(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                // The same ids are used both to load the projects and for the final Delete, so the
                // clearing and the deletion cover the same set.
                var ids = DataBase.ProjectFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
                var documents = DataBase.ProjectFactory.GetAllForOIDs(ids);

                documents.ForEach(project =>
                {
                    Logger.Management().Info($"[{execUser}] remove project: '{project.Name}'");

                    DataBase.UserFactory.ClearProjectId(execUser, project);
                });

                DataBase.ProjectFactory.Delete(ids);

                return new JObject();
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Adds a subproject to the project named by "oid". The name is checked first, so an empty
        /// name returns "empty name" even when the oid is unknown. The reply always echoes "name"
        /// and holds "msg" only when the name is a duplicate.
        /// </summary>
        public JObject ProjectAddSubproject(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                var name = args.GetStringValue("name");
                var desc = args.GetStringValue("desc");

                if (!string.IsNullOrEmpty(name))
                {
                    IProject doc = null;

                    if (!string.IsNullOrEmpty(projectOid) &&
                        (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                    {
                        var json = new JObject
                        {
                            {"name", name}
                        };

                        // The duplicate check ignores case by lowercasing both sides. For example,
                        // "Alpha" is rejected when "alpha" already exists.
                        if (doc.Subprojects.Exists((subpr) => subpr.Name.ToLower() == name.ToLower()))
                        {
                            Logger.Management()
                                .Error($"[{execUser}] subproject '{name}' for project '{doc.Name}' is already in use");

                            // The localized format gets the subproject name first and the project
                            // name second.
                            json.Add("msg",
                                string.Format(Text.GetText("project.box.add.subproject.exists", lang), name, doc.Name));
                        }
                        else
                        {
                            Logger.Management().Info($"[{execUser}] add subproject '{name}' for project '{doc.Name}'");

                            doc.AddSubproject(name, desc);
                        }

                        return json;
                    }

                    Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                    return WebTools.CreateErrorJson("unknown project");
                }

                return WebTools.CreateErrorJson("empty name");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Removes the named subprojects from one project. The names arrive as one bracketed string
        /// and are split before the project is looked up.
        /// </summary>
        public JObject ProjectRemoveSubprojects(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                // Splits on "][", "[" and "]" and drops empty entries. For example, "[a][b]" gives
                // {"a","b"}, while an empty string or "[]" gives no names and leads to "nothing
                // selected".
                var names = args.GetStringValue("names")
                            .Split(new[] {"][", "[", "]"}, StringSplitOptions.RemoveEmptyEntries);
                IProject doc = null;

                if (names.Length != 0)
                {
                    if (!string.IsNullOrEmpty(projectOid) &&
                        (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                    {
                        Logger.Management()
                            .Info($"[{execUser}] remove subprojects for project '{doc.Name}': '{string.Join("', '", names)}'");

                        // Each name is passed to RemoveSubproject one at a time, in the order
                        // received.
                        foreach (var name in names)
                        {
                            doc.RemoveSubproject(name);
                        }

                        return new JObject();
                    }

                    Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                    return WebTools.CreateErrorJson("unknown project");
                }

                return WebTools.CreateErrorJson("nothing selected");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Assigns the listed users to the project in one UserFactory call, with execUser as the
        /// acting user. An empty user list is rejected before the project is looked up.
        /// </summary>
        public JObject ProjectAddUsers(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                var userOids = args.GetOidList("users");
                IProject doc = null;

                if (userOids.Count > 0)
                {
                    if (!string.IsNullOrEmpty(projectOid) &&
                        (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                    {
                        DataBase.UserFactory.MultipleAddProjectId(execUser, userOids, doc);
                        return new JObject();
                    }

                    Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                    return WebTools.CreateErrorJson("unknown project");
                }

                return WebTools.CreateErrorJson("nothing selected");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors ProjectAddUsers: it removes the listed users from the project in one UserFactory
        /// call. An empty list returns "nothing selected", and an unknown project returns "unknown
        /// project".
        /// </summary>
        public JObject ProjectRemoveUsers(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                var projectOid = args.GetStringValue("oid");
                var userOids = args.GetOidList("users");
                IProject doc = null;

                if (userOids.Count > 0)
                {
                    if (!string.IsNullOrEmpty(projectOid) &&
                        (doc = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectOid))) != null)
                    {
                        DataBase.UserFactory.MultipleRemoveProjectId(execUser, userOids, doc);
                        return new JObject();
                    }

                    Logger.Management().Error($"[{execUser}] unknown project BsonId '{projectOid}'");
                    return WebTools.CreateErrorJson("unknown project");
                }

                return WebTools.CreateErrorJson("nothing selected");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Starts a CSV import from the file that ProjectImportUpload last stored in
        /// App.Config.ProjectImportFile. If that file does not exist, the reply is a localized
        /// error naming the path.
        /// </summary>
        public JObject ProjectImport(WebRequestArguments args)
        {
            var lang = App.Config.Language;

            try
            {
                if (File.Exists(App.Config.ProjectImportFile))
                {
                    // The field separator and the description separator are parsed from request
                    // arguments into CsvImportProject's enum types.
                    var separator =
                        EnumUtil.Parse<CsvImportProject.Separator>(args.GetStringValue("separator"));
                    var descSeparator =
                        EnumUtil.Parse<CsvImportProject.DescriptionSeparator>(args.GetStringValue("desc_separator"));
                    var csvProjectImport = new CsvImportProject();

                    // An empty JObject means StartImport returned true. Otherwise the reply is the
                    // localized running-import text, filled with CsvImportProject's processed and
                    // total line counts.
                    if (csvProjectImport.StartImport(App.Config.ProjectImportFile, separator, descSeparator, execUser, false))
                    {
                        return new JObject();
                    }

                    return WebTools.CreateErrorJson(string.Format(Text.GetText("project.box.import.running", lang),
                        CsvImportProject.ProcessedLines, CsvImportProject.TotalLines));
                }

                return WebTools.CreateErrorJson(string.Format(Text.GetText("project.box.import.file_not_found", lang),
                    App.Config.ProjectImportFile));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Polled by the UI for import progress. "running" is sent as the string "true" or "false",
        /// not as a JSON boolean.
        /// </summary>
        public JObject ProjectImportStatus()
        {
            var lang = App.Config.Language;

            try
            {
                // Pauses 100 ms on the request thread before it reads the static import state.
                Thread.Sleep(100);

                var json = new JObject();

                // While running, the status shows processed and total line counts, for example
                // "120" of "500".
                if (CsvImportProject.IsRunning)
                {
                    json.Add("status", string.Format(Text.GetText("project.box.import.running", lang),
                                           CsvImportProject.ProcessedLines, CsvImportProject.TotalLines));
                    json.Add("running", "true");
                }
                else
                {
                    // DateTime.MinValue means no finished import waiting to be reported.
                    if (CsvImportProject.Finished != DateTime.MinValue)
                    {
                        // The done message shows the total line count and the finish time as
                        // HH:mm:ss.
                        json.Add("status", string.Format(Text.GetText("project.box.import.done", lang),
                            CsvImportProject.TotalLines, $"{CsvImportProject.Finished:HH:mm:ss}"));

                        // Finished is reset after it is reported once, so the next poll returns
                        // "&nbsp;" instead of repeating the done message.
                        CsvImportProject.Finished = DateTime.MinValue;
                    }
                    else
                    {
                        json.Add("status", "&nbsp;");
                    }

                    json.Add("running", "false");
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
        /// Asks a running import to stop by setting the static Cancel flag. The localized notice is
        /// returned only when an import was running; otherwise the reply is an empty object.
        /// </summary>
        public JObject ProjectImportCancel()
        {
            try
            {
                var json = new JObject();

                if (CsvImportProject.IsRunning)
                {
                    CsvImportProject.Cancel = true;
                    json.Add("cancel_message", Text.GetText("project.box.import.canceled"));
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
        /// Records where the uploaded import file was saved, for the next ProjectImport call. The
        /// path is stored in the shared App.Config, not in this session, and only the file name is
        /// sent back. This method has no try/catch.
        /// </summary>
        public JObject ProjectImportUpload(WebRequestArguments args)
        {
            var json = new JObject();
            var filePath = args.GetString("unique_file_path");

            // A missing or empty path leaves the configured import file unchanged and returns an
            // empty object.
            if (!string.IsNullOrEmpty(filePath))
            {
                App.Config.ProjectImportFile = filePath;
                json.Add("uniqueFilePath", Path.GetFileName(App.Config.ProjectImportFile));
            }

            return json;
        }

        #endregion
    }
}
