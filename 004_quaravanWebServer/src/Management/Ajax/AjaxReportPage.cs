/*
 * Serves the management web UI's report pages and returns JSON objects for each Ajax call. It
 * lists report templates and the options for the editor, and reads, edits, creates, copies and
 * removes report templates. It also saves a chart image sent from the browser and generates report
 * files. Most public calls that take an oid load the report through GetReportFromDatabase, change
 * it through its properties or Filter.Set, and answer through CreateReportJson or
 * CreateFilterJson. Filters sent by the client are turned into a ReportFilter by ParseFilter. Eco
 * reports always have their job types widened to include Eco before use.
 */
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Report;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Management;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Built once per management session. Its public methods are stateless apart from the
    /// requesting user and address and the configured language, which are captured at construction
    /// and reused for every localized text and log line.
    /// </summary>
    internal sealed class AjaxReportPage
    {
        /// <summary>
        /// UI language read from the application config when this instance is created; every
        /// Text.GetText lookup in this class uses it, so a config language change is not seen by an
        /// instance already built.
        /// </summary>
        private readonly ToolBox.Misc.Lang language;
        /// <summary>
        /// Prefix of the form "user - address" used in log lines and in UnknownOidException, so
        /// each message can be traced to the session that caused it.
        /// </summary>
        private string execUser = string.Empty;

        /// <summary>
        /// Copies the session's user and remote address into execUser.
        /// </summary>
        public AjaxReportPage(ManagementSession session)
        {
            this.execUser = $"{session.ExecUser} - {session.RemoteAddress}";
            this.language = Core.App.Config.Language;
        }

        /// <summary>
        /// Resolves an oid string to a report. A null or empty oid skips the lookup and is treated
        /// like an unknown oid, so callers receive either a report or an UnknownOidException and
        /// never null.
        /// </summary>
        private IReport GetReportFromDatabase(string oid)
        {
            var report = string.IsNullOrEmpty(oid) ? null : DataBase.ReportFactory.FindByOID(DataBase.Oid.Parse(oid));
            if (report == null) {
                throw new WebServer.Web.UnknownOidException(this.execUser, oid, "report");
            }
            return report;
        }

        /// <summary>
        /// Builds the template list grouped by category. Each key is the lowercased category name,
        /// holding a localized "name" and a "reports" array of {oid, name, hint}. Categories appear
        /// only when at least one report falls into them.
        /// </summary>
        public JObject ReportGetAll()
        {
            var json = new JObject();
            foreach (var report in DataBase.ReportFactory.GetAll()) {
                // For this product name, reports in the FAIR category are left out of the list
                // entirely.
                if (ApplicationInfo.Product.Name == "MOPS") {
                    if (report.Category.Equals(ReportCategory.FAIR)) {
                        continue;
                    }
                }
                var jreport = new JObject();
                jreport.Add("oid", report.Oid.ToString());
                // Custom reports carry user-typed names, so the name is shown as is; built-in
                // reports store a text key suffix that is localized under "report.reports.".
                if (report.Category == ReportCategory.Custom) {
                    jreport.Add("name", report.Name);
                    jreport.Add("hint", report.Name);
                }
                else {
                    jreport.Add("name", Text.GetText("report.reports." + report.Name, this.language));
                    // In cloud mode the balance summary report gets a cloud-specific hint text;
                    // every other built-in report uses its name text as the hint too.
                    if (Core.App.Config.CloudMode && report.Name.Equals("balance.summary")) {
                        jreport.Add("hint", Text.GetText("report.reports." + report.Name + ".cloud.hint", this.language));
                    }
                    else {
                        jreport.Add("hint", Text.GetText("report.reports." + report.Name, this.language));
                    }
                }
                ReportCategory category = report.Category;
                // Example: a report with Category Custom lands under key "custom", whose title
                // comes from "report.reports.category.custom". The first report of a category
                // creates the group and later ones are appended to its array.
                string jcategory = category.ToString().ToLower();
                if (json[jcategory] == null) {
                    json.Add(jcategory, new JObject()
                    {
                        { "name", Text.GetText("report.reports.category." + jcategory, this.language) },
                        { "reports", new JArray() }
                    });
                }
                ((JArray) json[jcategory]["reports"]).Add(jreport);
            }
            return json;
        }

        /// <summary>
        /// Supplies the static choices for the report editor: the calendar setup, the group-by
        /// fields, and the color, duplex and job-type filter values. Each choice pairs an enum
        /// name, which the client sends back, with localized text.
        /// </summary>
        public JObject ReportGetOptions()
        {
            var json = new JObject();

            json.Add("calendarConfig", DateTimeTools.GetCalendarConfig());
            JArray aGroupByFields = new JArray();
            foreach (ReportField f in new List<ReportField>() { ReportField.Unused,
                                                                ReportField.Device,
                                                                ReportField.JobDetails,
                                                                ReportField.SendingHost,
                                                                ReportField.Accounted,
                                                                ReportField.DocName,
                                                                ReportField.Department,
                                                                ReportField.RecordType,
                                                                ReportField.Project,
                                                                ReportField.Subproject,
                                                                ReportField.JobColorType,
                                                                ReportField.RecordTime
                                                            }) {
                // For this CSProduct value the project, subproject, accounted and job color type
                // groupings are not offered, so the client cannot select them.
                if (Core.App.Application.CSProduct == CSProduct.MOPS) {
                    if (f == ReportField.Project || f == ReportField.Accounted || f == ReportField.Subproject || f == ReportField.JobColorType) {
                        continue;
                    }
                }
                JObject o = new JObject();
                o.Add("value", f.ToString());
                o.Add("text", Text.GetText("report.section.groupby.field." + f.ToString().ToLowerInvariant(), this.language));
                aGroupByFields.Add(o);
            }
            json.Add("groupByFields", aGroupByFields);
            // Keys are enum names such as "Color" and "Mono", which ParseFilter later parses back
            // from filter_color_usage.
            JObject oColorUsages = new JObject();
            oColorUsages.Add(ReportFilterColor.Color.ToString(), Text.GetText("report.filter.job.color.yes", this.language));
            oColorUsages.Add(ReportFilterColor.Mono.ToString(), Text.GetText("report.filter.job.color.no", this.language));
            json.Add("colorUsageFields", oColorUsages);
            JObject oDuplexes = new JObject();
            oDuplexes.Add(ReportFilterDuplex.DuplexOnly.ToString(), Text.GetText("report.filter.job.duplex.only", this.language));
            oDuplexes.Add(ReportFilterDuplex.SimplexOnly.ToString(), Text.GetText("report.filter.job.simplex", this.language));
            oDuplexes.Add(ReportFilterDuplex.ContainsDuplex.ToString(), Text.GetText("report.filter.job.duplex.mixed", this.language));
            json.Add("duplexFields", oDuplexes);
            JObject oJobTypes = new JObject();
            oJobTypes.Add(ReportFilterRecordTypes.Print.ToString(), Text.GetText("report.filter.job.type.print", this.language));
            oJobTypes.Add(ReportFilterRecordTypes.Copy.ToString(), Text.GetText("report.filter.job.type.copy", this.language));
            oJobTypes.Add(ReportFilterRecordTypes.Scan.ToString(), Text.GetText("report.filter.job.type.scan", this.language));
            oJobTypes.Add(ReportFilterRecordTypes.Fax.ToString(), Text.GetText("report.filter.job.type.fax", this.language));
            json.Add("jobTypeFields", oJobTypes);

            return json;
        }

        /// <summary>
        /// Returns the full editor JSON for one template. Eco-category reports are first marked
        /// isEco, and an Eco report's filter is forced to cover all job types plus Eco before the
        /// JSON is built.
        /// </summary>
        public JObject ReportGetReport(WebRequestArguments args)
        {
            var report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            if (report.Category == ReportCategory.Eco && !report.isEco) {
                report.isEco = true;
            }
            if (report.isEco) {
                IReportFilter filter = report.Filter;
                // Eco totals need print, copy, scan, fax and Eco records together, so the stored
                // job-type choice is overwritten regardless of what was saved.
                filter.JobTypes = ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy | ReportFilterRecordTypes.Scan | ReportFilterRecordTypes.Fax | ReportFilterRecordTypes.Eco;
                report.Filter.Set(filter);
            }
            return this.CreateReportJson(report);
        }

        /// <summary>
        /// The ReportFilterUseOld config flag decides which record query backs the user selection
        /// box; both take the raw request arguments as a map.
        /// </summary>
        public JObject ReportGetUsersForSelection(WebRequestArguments webArgs)
        {
            if (Core.App.Config.ReportFilterUseOld) {
                return DataBase.RecordFactory.GetUsersFromRecordsForSelectionBoxOld(webArgs.ToMap());
            }
            return DataBase.RecordFactory.GetUsersFromRecordsForSelectionBox(webArgs.ToMap());
        }

        public JObject ReportGetDepartmentsForSelection(WebRequestArguments webArgs)
        {
            if (Core.App.Config.ReportFilterUseOld) {
                return DataBase.RecordFactory.GetDepartmentsFromRecordsForSelectionBoxOld(webArgs.ToMap());
            }
            return DataBase.RecordFactory.GetDepartmentsFromRecordsForSelectionBox(webArgs.ToMap());
        }

        /// <summary>
        /// Unlike users and departments, projects and devices pass SelectionBoxParameters built
        /// from the request instead of a map.
        /// </summary>
        public JObject ReportGetProjectsForSelection(WebRequestArguments webArgs)
        {
            if (Core.App.Config.ReportFilterUseOld) {
                return DataBase.RecordFactory.GetProjectsFromRecordsForSelectionBoxOld(new SelectionBoxParameters(webArgs));
            }
            else {
                return DataBase.RecordFactory.GetProjectsFromRecordsForSelectionBox(new SelectionBoxParameters(webArgs));
            }
        }

        public JObject ReportGetDevicesForSelection(WebRequestArguments webArgs)
        {
            // The extra "filter" argument is passed along as a text filter for the device list.
            return DataBase.RecordFactory.GetDevicesFromRecordsForSelectionBox(new SelectionBoxParameters(webArgs), webArgs.GetStringValue("filter"));
        }

        /// <summary>
        /// Exposes two config flags to the client; the key spelling matches the config property
        /// name and must stay as is for the client code that reads it.
        /// </summary>
        public JObject ReportGetAdditionalConfig(WebRequestArguments webArgs)
        {
            return new JObject()
            {
                { "encrpytRecordUserNames", Core.App.Config.EncrpytRecordUserNames },
                { "reportFilterUseOld", Core.App.Config.ReportFilterUseOld }
            };
        }

        /// <summary>
        /// Applies one edit, named by "type", to a stored template and answers with the resulting
        /// value. Unknown types are logged and answered with an error JSON without changing the
        /// report.
        /// </summary>
        public JObject ReportChangeReport(WebRequestArguments args)
        {
            IReport report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            var value = args.GetStringValue("value");
            string type = args.GetStringValue("type");
            // Starts as an empty string so that a branch that does not set it still returns a
            // valid JToken.
            JToken jresponse = string.Empty;
            // Because && binds tighter than ||, this branch runs for non-Pro installs of the first
            // product name and for every install of the second one. It allows only sortBy and
            // sortType edits.
            if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                switch (type) {
                    case "sortBy":
                        if (!string.IsNullOrEmpty(value)) {
                            report.SortBy = value;
                        }
                        jresponse = report.SortBy;
                        break;
                    case "sortType":
                        // "true" maps to Asc, "false" to Desc, and any other text, including
                        // empty, to Off. For example value "false" stores Desc and reports "Desc".
                        report.SortType = value == "true" ? ReportSortDirection.Asc : value == "false" ? ReportSortDirection.Desc : ReportSortDirection.Off;
                        jresponse = report.SortType.ToString();
                        break;
                    default:
                        Logger.Management().Warning($"[{this.execUser}] template field '{type}' not found");
                        return WebTools.CreateErrorJson("Unknown type");
                }
                // In this limited branch the reply echoes the raw request value, not the
                // normalized jresponse, so a sortType of "true" is returned as "true" rather than
                // "Asc".
                return new JObject()
                {
                    { "value", value }
                };
            }
            // Every edit in the full branch is logged with the old report name, the field and the
            // new value before it is applied.
            Logger.Management().Info("[{0}] Report '{1}': '{2}' ==> '{3}'", this.execUser, report.Name, type, value);
            switch (type) {
                // An empty name is ignored, and the current name is returned so the client can
                // restore its field.
                case "name":
                    if (!string.IsNullOrEmpty(value)) {
                        report.Name = value;
                    }
                    jresponse = report.Name;
                    break;
                // Group-by changes return both the new group-by triple and the recomputed sort
                // options, because for non-detailed reports the possible sorts derive from the
                // group-by fields.
                case "groupBy1":
                    this.SetGroupBy((ReportField x) => { report.GroupByFirst = x; }, value);
                    jresponse = this.CreateGroupByChangeResponse(report);
                    break;
                case "groupBy2":
                    this.SetGroupBy((ReportField x) => { report.GroupBySecond = x; }, value);
                    jresponse = this.CreateGroupByChangeResponse(report);
                    break;
                case "groupBy3":
                    this.SetGroupBy((ReportField x) => { report.GroupByThird = x; }, value);
                    jresponse = this.CreateGroupByChangeResponse(report);
                    break;
                case "sortBy":
                    if (!string.IsNullOrEmpty(value)) {
                        report.SortBy = value;
                    }
                    jresponse = report.SortBy;
                    break;
                case "sortType":
                    report.SortType = value == "true" ? ReportSortDirection.Asc : value == "false" ? ReportSortDirection.Desc : ReportSortDirection.Off;
                    jresponse = report.SortType.ToString();
                    break;
                default:
                    Logger.Management().Warning($"[{this.execUser}] template field '{type}' not found");
                    return WebTools.CreateErrorJson("Unknown type");
            }
            return new JObject()
            {
                { "value", jresponse }
            };
        }

        /// <summary>
        /// Builds the reply for a group-by edit, pairing the three current group-by values with the
        /// sort fields they now allow.
        /// </summary>
        private JToken CreateGroupByChangeResponse(IReport report)
        {
            return new JObject()
            {
                { "groupBy", this.CreateArrayForGroupByFields(report) },
                { "possible_sorts", this.GetPossibleSortBys(report) }
            };
        }

        /// <summary>
        /// Replaces the stored filter of a template with one parsed from the request arguments and
        /// returns the filter JSON re-read from the report.
        /// </summary>
        public JObject ReportChangeReportFilter(WebRequestArguments args)
        {
            IReport report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            var filter = ParseFilter(args);
            // Eco templates keep their fixed job-type set no matter what the client submitted.
            if (report.isEco) {
                filter.JobTypes = ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy | ReportFilterRecordTypes.Scan | ReportFilterRecordTypes.Fax | ReportFilterRecordTypes.Eco;
            }
            report.Filter.Set(filter);
            return this.CreateFilterJson(report);
        }

        /// <summary>
        /// Creates a new custom template. It refuses with a Pro-only error under the same product
        /// and edition check as ReportChangeReport, rejects an empty name with an error JSON, and
        /// rejects a duplicate name.
        /// </summary>
        public JObject ReportAddReport(WebRequestArguments args)
        {
            if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                return WebTools.CreateProOnlyError();
            }
            var name = args.GetStringValue("name");
            // Only the exact string "true" makes the template detailed; a missing or any other
            // value gives a grouped template.
            bool detailed =  args.GetStringValue("detailed") == "true";

            if (string.IsNullOrEmpty(name)) {
                Logger.Management().Warning($"[{this.execUser}] tried to create report template with empty name");
                return WebTools.CreateErrorJson(Text.GetText("report.box.add.template.empty", this.language));
            }
            // Names must be unique across all templates. A duplicate is answered with a plain
            // "message" object rather than CreateErrorJson, so the client handles it as a notice.
            if (DataBase.ReportFactory.FindOneByName(name) != null) {
                Logger.Management().Warning($"[{this.execUser}] template name '{name}' is already in use");
                return new JObject() { { "message", string.Format(Text.GetText("report.box.add.template.exists", this.language), name) } };
            }
            var report = DataBase.ReportFactory.Create(name, detailed);
            Logger.Management().Info($"[{this.execUser}] new report template '{report.Name}' created");
            return this.CreateReportJson(report);
        }

        /// <summary>
        /// Deletes a custom template unless a scheduled report task still points at it. Built-in
        /// templates and templates in use are refused with localized errors.
        /// </summary>
        public JObject ReportRemoveReport(WebRequestArguments args)
        {
            if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                return WebTools.CreateProOnlyError();
            }
            var report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            // Only Custom templates may be deleted; built-in ones always stay.
            if (report.Category != ReportCategory.Custom) {
                Logger.Management().Warning($"[{this.execUser}] tried to remove non-custom report template");
                return WebTools.CreateErrorJson(Text.GetText("report.box.remove.template.non_custom", this.language));
            }
            var reportOid = report.Oid.ToString();
            var used = false;
            // Scans every ReportTask and compares the string form of its "oid" argument with this
            // report's oid. The first match stops the scan and blocks deletion.
            foreach (var t in DataBase.TaskFactory.GetAllForTypes(new List<TaskType>() { TaskType.ReportTask })) {
                if (t.Args.ContainsKey("oid")) {
                    var oid = t.Args.Get("oid", string.Empty).ToString();
                    if (reportOid == oid) {
                        used = true;
                        break;
                    }
                }
            }
            if (used) {
                Logger.Management().Warning($"[{this.execUser}] tried to remove report template '{report.Name}'/{reportOid}, but it is still used by schedules");
                return WebTools.CreateErrorJson(Text.GetText("report.box.remove.template.in_use", this.language));
            }
            // Reached only when no task references the template.
            DataBase.ReportFactory.Delete(new List<OID>() { report.Oid });
            return new JObject() { { "ok", true } };
        }

        /// <summary>
        /// Copies a template under a new unique name and applies the filter sent with the request
        /// to the copy. The original is not changed, and only the new oid is returned.
        /// </summary>
        public JObject ReportCopyReport(WebRequestArguments args)
        {
            if (!Core.App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                return WebTools.CreateProOnlyError();
            }
            var report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            var name = args.GetStringValue("name");
            if (string.IsNullOrEmpty(name)) {
                Logger.Management().Warning($"[{this.execUser}] tried to copy report template with empty name");
                return new JObject() { { "message", Text.GetText("report.box.copy.template.empty.name", this.language) } };
            }
            if (DataBase.ReportFactory.FindOneByName(name) != null) {
                Logger.Management().Warning($"[{this.execUser}] template name '{name}' is already in use");
                return new JObject() { { "message", string.Format(Text.GetText("report.box.copy.template.exists", this.language), name) } };
            }
            // The deep copy is made first, then its filter is replaced by the one parsed from the
            // request, so the copy keeps the source's grouping and sorting but takes the client's
            // current filter.
            var newReport = DataBase.ReportFactory.DeepCopy(report, name);
            var filter = ParseFilter(args);
            newReport.Filter.Set(filter);
            return new JObject() { { "oid", newReport.Oid.ToString() } };
        }

        /// <summary>
        /// Stores a chart image posted by the browser as a data URL into the web temp directory,
        /// always as PNG under the PDF report's default charts file name.
        /// </summary>
        public JObject ReportSaveChart(WebRequestArguments args)
        {
            ImageFormat format = ImageFormat.Png;
            var filename = Core.Report.PdfReport.DEFAULT_CHARTS_FILE_NAME;
            var fullname = Path.Combine(Core.App.Application.WebTempDirectory, filename);
            var url = args.GetStringValue("img");

            if (string.IsNullOrEmpty(url)) {
                Logger.Management().Warning($"[{this.execUser}] no data in url");
                return new JObject() { { "message", "nothing to save" } };
            }

            // The regex takes everything after the first comma of a "data:image/...,payload" URL
            // as the Base64 payload, which is decoded and loaded as a bitmap.
            using (var stream = new MemoryStream(Convert.FromBase64String(Regex.Match(url, @"data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value))) {
                var bitmap = new Bitmap(stream);
                // File.Create overwrites an existing file, so each call replaces the previously
                // saved chart.
                using (var file = File.Create(fullname)) bitmap.Save(file, format);
            }
            // The reply uses the file name as its key and "saved" as its value.
            return new JObject() { { filename, "saved" } };
        }

        /// <summary>
        /// Generates a report file and returns its path relative to the web directory, or a
        /// localized error when no file was produced.
        /// </summary>
        public JObject ReportGenerate(WebRequestArguments args)
        {
            var report = this.GetReportFromDatabase(args.GetStringValue("oid"));
            // Sorting always comes from the stored template, never from the request.
            var sortBy = report.SortBy.ToString();
            var sortType = report.SortType.ToString().Parse(ReportSortDirection.Off);
            // An unparsable or missing "type" falls back to PDF output.
            var type = args.GetStringValue("type").Parse(ReportFileType.Pdf);

            IReportFilter filter = report.Filter;
            // Built-in templates are run with the filter sent by the client, while custom
            // templates use their own stored filter.
            if (report.Category != ReportCategory.Custom) {
                filter = ParseFilter(args);
            }
            else {
                filter = report.Filter;
            }
            // Eco reports get the widened job-type set here as well, so generation matches what
            // ReportGetReport shows.
            if (report.isEco) {
                filter.JobTypes = ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy | ReportFilterRecordTypes.Scan | ReportFilterRecordTypes.Fax | ReportFilterRecordTypes.Eco;
            }
            var encryptPassword = args.GetStringValue("encryptPassword");
            // In cloud mode with the UseReportGeneratorMsvc flag set, generation goes through
            // ProxyReportGenerator; otherwise the local generator builds the file in this process.
            var generator = Core.App.Config.CloudMode && Core.App.Config.UseReportGeneratorMsvc ? (ReportGeneration)new ProxyReportGenerator(report, type) : new Core.Report.LocalReportGenerator(report, type);
            FileInfo file = generator.Generate(sortBy, sortType, filter, encryptPassword, Core.App.Installation.ProVersion);
            // A null result or a file that does not exist on disk both count as failure.
            if (file != null && file.Exists) {
                Logger.Management().Info($"[{this.execUser}] report file >> {file.Name}");
                // The result is a web path: backslashes become slashes (in the web directory too,
                // so it matches on Linux) and the web directory prefix is removed. Example: web directory "C:\web" and file "C:\web\temp\r.pdf"
                // give "/temp/r.pdf".
                return new JObject() { { "file", file.FullName.Replace(@"\", "/").Replace(Core.App.Application.WebDirectory.Replace(@"\", "/"), "") } };
            }
            return WebTools.CreateErrorJson(Text.GetText("report.create.error", this.language));
        }

        /// <summary>
        /// Builds the editor JSON for one template: flags, sorting and grouping for normal reports,
        /// or page totals and texts for Eco reports, followed by the display name and the filter
        /// JSON.
        /// </summary>
        private JObject CreateReportJson(IReport report)
        {
            JObject json = new JObject();
            json.Add("oid", report.Oid.ToString());
            var isCustomzied = report.Category == ReportCategory.Custom;
            var isEco = report.isEco;
            json.Add("customized", isCustomzied);
            json.Add("eco", isEco);
            json.Add("balance", report.isBalance);
            // Group-by and sort data are sent only for non-Eco reports; Eco reports get computed
            // totals instead.
            if (!isEco) {
                json.Add("groupBy", this.CreateArrayForGroupByFields(report));
                json.Add("possible_sorts", this.GetPossibleSortBys(report));
                // With no stored sortBy, the first possible sort is suggested. Example: group-by
                // Device first with no sortBy gives that device's record field as sortBy. With no
                // options at all, the empty SortBy is sent.
                if (string.IsNullOrEmpty(report.SortBy) && this.GetPossibleSortBys(report).Count > 0) {
                    JObject o = this.GetPossibleSortBys(report).Children<JObject>().First();
                    json.Add("sortBy", o.GetStringValue("value"));
                }
                else {
                    json.Add("sortBy", report.SortBy);
                }
                json.Add("sortType", report.SortType.ToString());
            }
            else {
                // Eco totals split pages three ways. Color modes in this list count as "_color",
                // RecordColorMode.FullColor counts as "_eb", and every other mode counts as
                // "_bw"/"_mono". Example: a print record with a duplex print of 10 pages in an
                // unlisted, non-Color mode, a simplex Color print of 4 and a simplex Highlight
                // print of 2 gives printed 16, duplex_bw 10, simplex_eb 4 and simplex_color 2.
                List<RecordColorMode> ecoColorModes = new List<RecordColorMode>() { RecordColorMode.TwinColor, RecordColorMode.TwinColor, RecordColorMode.MonoColor };
                // Page counters, all starting at zero, that fill the JSON keys below.
                int aAll = 0, aMissing = 0, aRecycled = 0, aDuplex_bw = 0, aDuplex_color = 0, aDuplex_eb = 0, aSimplex_bw = 0, aSimplex_color = 0, aSimplex_eb = 0, aMissing_mono = 0, aMissing_color = 0, aMissing_eb = 0;
                // The stored period template is turned into concrete from and to dates before
                // querying records.
                var filter = ReportFilterTimespan.RecalculateTimespanFrom(report.Filter);

                // Records are fetched with sorting off, since only the sums matter here.
                foreach (IRecord record in DataBase.RecordFactory.GetRecordsForReport(report.Filter, filter, report.SortBy, ReportSortDirection.Off, 0))
                {
                    if (record.Type == RecordType.Eco)
                    {
                        // Recycled Eco records add their EcoPages to the recycled total and are
                        // not split by color.
                        if (record.EcoReason == EcoReason.Recycled.ToString())
                        {
                            aRecycled += record.EcoPages;
                        }
                        else if (!(record.EcoReason != EcoReason.DeletedByUser.ToString()) || !(record.EcoReason != EcoReason.DeletedByPolicy.ToString()) || !(record.EcoReason != EcoReason.DeletedByRule.ToString()))
                        {
                            // Reached when EcoReason equals any of the three deleted reasons,
                            // since each double negation reduces to an equality test. Pages of
                            // every print go to not_printed and to exactly one of the mono, color
                            // or eb buckets.
                            foreach (IRecordPrint eprint in record.Prints)
                            {
                                aMissing_color += ecoColorModes.Contains(eprint.ColorMode) ? eprint.Pages : 0;
                                aMissing_mono += !ecoColorModes.Contains(eprint.ColorMode) && eprint.ColorMode != RecordColorMode.FullColor ? eprint.Pages : 0;
                                aMissing_eb += eprint.ColorMode == RecordColorMode.FullColor ? eprint.Pages : 0;
                                aMissing += eprint.Pages;
                            }
                        }
                    }
                    else if (record.Type == RecordType.Print || record.Type == RecordType.Copy)
                    {
                        // Only print and copy records count as printed; scan, fax and other types
                        // add nothing to the printed totals.
                        aAll += record.Prints.Sum(print => print.Pages);
                        foreach (IRecordPrint rp in record.Prints)
                        {
                            // Each print is placed in the duplex or the simplex group and then in
                            // one of the three color buckets, so within a group the three buckets
                            // sum to that group's pages.
                            if (rp.Duplex)
                            {
                                aDuplex_bw += !ecoColorModes.Contains(rp.ColorMode) && rp.ColorMode != RecordColorMode.FullColor ? rp.Pages : 0;
                                aDuplex_color += ecoColorModes.Contains(rp.ColorMode) ? rp.Pages : 0;
                                aDuplex_eb += rp.ColorMode == RecordColorMode.FullColor ? rp.Pages : 0;
                            }
                            else
                            {
                                aSimplex_bw += !ecoColorModes.Contains(rp.ColorMode) && rp.ColorMode != RecordColorMode.FullColor ? rp.Pages : 0;
                                aSimplex_color += ecoColorModes.Contains(rp.ColorMode) ? rp.Pages : 0;
                                aSimplex_eb += rp.ColorMode == RecordColorMode.FullColor ? rp.Pages : 0;
                            }
                        }
                    }
                }
                // Totals are sent raw; the client combines them with the localized labels that
                // follow.
                json.Add("printed", aAll);
                json.Add("not_printed", aMissing);
                json.Add("recycled", aRecycled);
                json.Add("duplex_bw", aDuplex_bw);
                json.Add("duplex_color", aDuplex_color);
                json.Add("duplex_eb", aDuplex_eb);
                json.Add("simplex_bw", aSimplex_bw);
                json.Add("simplex_color", aSimplex_color);
                json.Add("simplex_eb", aSimplex_eb);
                json.Add("not_printed_mono", aMissing_mono);
                json.Add("not_printed_color", aMissing_color);
                json.Add("not_printed_eb", aMissing_eb);

                json.Add("printed_text", Text.GetText("report.eco.printed", this.language));
                json.Add("saved_text", Text.GetText("report.eco.saved", this.language));
                json.Add("recycled_text", Text.GetText("report.eco.recycled", this.language));
                json.Add("simplexbw_text", Text.GetText("report.eco.simplexbw", this.language));
                json.Add("duplexbw_text", Text.GetText("report.eco.duplexbw", this.language));
                json.Add("simplexcolor_text", Text.GetText("report.eco.simplexcolor", this.language));
                json.Add("duplexcolor_text", Text.GetText("report.eco.duplexcolor", this.language));
                json.Add("simplexeb_text", Text.GetText("report.eco.simplexeb", this.language));
                json.Add("duplexeb_text", Text.GetText("report.eco.duplexeb", this.language));
                json.Add("eb_text", Text.GetText("report.eco.eb", this.language));
                json.Add("bw_text", Text.GetText("report.eco.bw", this.language));
                json.Add("color_text", Text.GetText("report.eco.color", this.language));
                // Flag set only for one CSProduct value, which lets the client adjust its Eco
                // view.
                json.Add("is_ef", Core.App.Application.CSProduct == CSProduct.BRIRITO);
            }
            // Custom templates show their own name, while built-in ones show their localized hint
            // text, with the cloud variant for the balance summary.
            if (isCustomzied) {
                json.Add("name", report.Name);
            }
            else {
                if(Core.App.Config.CloudMode && report.Name.Equals("balance.summary")){
                    json.Add("name", Text.GetText("report.reports." + report.Name + ".cloud.hint", this.language));
                } else {
                    json.Add("name", Text.GetText("report.reports." + report.Name + ".hint", this.language));
                }
            }
            json.Add("filter", this.CreateFilterJson(report));
            return json;
        }

        /// <summary>
        /// Always three entries in first, second, third order, including Unused values, so the
        /// client can index them by position.
        /// </summary>
        private JArray CreateArrayForGroupByFields(IReport report)
        {
            return new JArray()
            {
                report.GroupByFirst.ToString(),
                report.GroupBySecond.ToString(),
                report.GroupByThird.ToString(),
            };
        }

        /// <summary>
        /// Lists every column the client may choose for the template, as {value, text} pairs.
        /// Detailed templates get a fixed record-level set, and grouped templates get their
        /// group-by fields plus summary columns. Pro or this product name adds the host, project
        /// and email columns.
        /// </summary>
        private JArray GetAllReportColumns(IReport report)
        {
            bool isProOrMops;

            // True for Pro installs or for the checked product name; project columns and groupings
            // depend on it.
            if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
                isProOrMops = true;
            }
            else {
                isProOrMops = false;
            }
            var fields = new List<ReportField>();
            // Detailed templates show one row per record, so the record-level columns are offered
            // regardless of grouping.
            if (report.Detailed) {
                fields.Add(ReportField.Device);
                if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
                    fields.Add(ReportField.SendingHost);
                }
                fields.Add(ReportField.Username);
                fields.Add(ReportField.JobDetails);
                fields.Add(ReportField.JobDetails);
                fields.Add(ReportField.Department);
                fields.Add(ReportField.RecordTime);
                fields.Add(ReportField.RecordTime);
                fields.Add(ReportField.DocName);
                fields.Add(ReportField.Accounted);
                fields.Add(ReportField.RecordType);
                if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
                    fields.Add(ReportField.Project);
                    fields.Add(ReportField.Subproject);
                    if (!Core.App.Config.CloudMode) {
                        if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                            fields.Add(ReportField.UserEmail);
                        }
                    }
                }
                fields.Add(ReportField.UserPin);
                fields.Add(ReportField.UserLoginName);
                fields.Add(ReportField.LoginName);
                if (Core.App.Application.CSProduct == CSProduct.BRIRITO) {
                    fields.Add(ReportField.Domain);
                }
                // Cloud mode adds job size columns for download and upload.
                if (Core.App.Config.CloudMode) {
                    fields.Add(ReportField.DownloadJobSize);
                    fields.Add(ReportField.UploadJobSize);
                }
                fields.Add(ReportField.PagesMono);
                fields.Add(ReportField.PagesColor);
            }
            else {
                // Grouped templates offer their group-by fields as columns, in order, but without
                // Pro or that product a Project grouping is not shown as a column.
                if (isProOrMops || report.GroupByFirst != ReportField.Project) {
                    fields.Add(report.GroupByFirst);
                }
                if (report.GroupBySecond != ReportField.Unused) {
                    if (isProOrMops || report.GroupBySecond != ReportField.Project) {
                        fields.Add(report.GroupBySecond);
                    }
                }
                if (report.GroupByThird != ReportField.Unused) {
                    if (isProOrMops || report.GroupByThird != ReportField.Project) {
                        fields.Add(report.GroupByThird);
                    }
                }
                // Grouping by device also exposes job details and record time columns.
                if (fields.Contains(ReportField.Device)) {
                    fields.Add(ReportField.JobDetails);
                    fields.Add(ReportField.RecordTime);
                    fields.Add(ReportField.RecordTime);
                }
                if (isProOrMops && !Core.App.Config.CloudMode) {
                    if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo") {
                        fields.Add(ReportField.UserEmail);
                    }
                }
                fields.Add(ReportField.PagesTotal);
                fields.Add(ReportField.UserPin);
                fields.Add(ReportField.UserLoginName);
                fields.Add(ReportField.LoginName);
                if(Core.App.Application.CSProduct == CSProduct.BRIRITO) {
                    fields.Add(ReportField.Domain);
                }
                if (Core.App.Config.CloudMode) {
                    fields.Add(ReportField.DownloadJobSize);
                    fields.Add(ReportField.UploadJobSize);
                }
            }

            // Values are lowercased enum names, and text comes from "report.table.header." plus
            // that value. For example ReportField.PagesTotal becomes value "pagestotal".
            JArray output = new JArray();
            foreach (var f in fields) {
                var o = new JObject()
                {
                    { "value", f.ToString().ToLower() },
                    { "text", Text.GetText("report.table.header." + f.ToString().ToLower(), this.language) }
                };
                output.Add(o);
            }
            return output;
        }

        /// <summary>
        /// Same shape as GetAllReportColumns, but limited to the default column set that
        /// ReportUtils picks for this report. It is used when the filter has no chosen columns.
        /// </summary>
        private JArray GetDefaultReportColumns(IReport report)
        {
            List<ReportField> f = Core.Report.ReportUtils.GetDefaultReportFields(report);
            JArray output = new JArray();
            foreach (var field in f) {
                var o = new JObject()
                {
                    { "value", field.ToString().ToLower() },
                    { "text", Text.GetText("report.table.header." + field.ToString().ToLower(), this.language) }
                };
                output.Add(o);
            }
            return output;
        }

        /// <summary>
        /// Returns the sort fields the client may offer, as {value, text} pairs of record field
        /// names.
        /// </summary>
        private JArray GetPossibleSortBys(IReport report)
        {
            if (report.Detailed) {
                // Detailed reports may sort by any field the record factory exposes for
                // management.
                return new JArray(DataBase.RecordFactory.GetAvailableSortingFieldsForManagement().Select(field =>
                    new JObject
                    {
                        { "value", field },
                        { "text", Text.GetText("report.section.sort.field." + field .ToLower(), this.language) }
                    }));
            }
            // Grouped reports may only sort by their used group-by fields, each mapped to its
            // record field name.
            var fields = new List<string>();
            if (report.GroupByFirst != ReportField.Unused) {
                fields.Add(DataBase.RecordFactory.MatchReportFieldToRecordField(report.GroupByFirst));
            }
            if (report.GroupBySecond != ReportField.Unused) {
                fields.Add(DataBase.RecordFactory.MatchReportFieldToRecordField(report.GroupBySecond));
            }
            if (report.GroupByThird != ReportField.Unused) {
                fields.Add(DataBase.RecordFactory.MatchReportFieldToRecordField(report.GroupByThird));
            }
            // Group-by fields with no matching record field map to an empty name and are dropped,
            // so the result can hold fewer entries than there are used group-bys.
            return new JArray(fields.Where(x => !string.IsNullOrEmpty(x)).Select(field =>
                    new JObject
                    {
                        { "value", field },
                        { "text", Text.GetText("report.section.sort.field." + field .ToLower(), this.language) }
                    }));
        }

        /// <summary>
        /// Serializes a report's filter for the client: the period, the chosen users, departments,
        /// devices and projects, the columns, formats, job types, color usage and duplex.
        /// </summary>
        private JObject CreateFilterJson(IReport report)
        {
            var json = new JObject();

            var filter = report.Filter;
            var period = new JObject();

            period.Add("template", filter.PeriodTemplate.ToString());
            period.Add("template_name", Text.GetText("report.filter.timespan." + filter.PeriodTemplate.ToString().ToLowerInvariant(), this.language));

            // Dates are recomputed from the period template, so a relative template yields dates
            // based on the current day rather than the stored ones.
            var timespan = ReportFilterTimespan.RecalculateTimespanFrom(filter);
            period.Add("from", timespan.From.ToDateString());
            period.Add("to", timespan.To.ToDateString());

            json.Add("period", period);

            var users = new JArray();
            // Names of users selected by OID come first, then free-text user names not already
            // present, so each name is listed once.
            var usernames = DataBase.UserFactory.GetAllForOIDs(filter.Users).Select(user => user.Name).ToList();
            foreach (string username in filter.UserNames) {
                if (!usernames.Contains(username)) {
                    usernames.Add(username);
                }
            }
            // Names serve as both oid and name, so the client round-trips names and never raw
            // OIDs; ParseFilter reads them back as filter_usernames.
            foreach (string s in usernames) {
                var juser = new JObject()
                {
                    { "oid", s },
                    { "name", s }
                };
                users.Add(juser);
            }
            json.Add("users", users);

            var departments = new JArray();
            var departmentNames = DataBase.DepartmentFactory.GetAllForOIDs(filter.Departments).Select(department => department.Name).ToList();
            foreach (string departmentName in filter.DepartmentNames) {
                if (!departmentNames.Contains(departmentName)) {
                    departmentNames.Add(departmentName);
                }
            }
            foreach (string departmentName in departmentNames) {
                departments.Add(new JObject()
                {
                    { "oid", departmentName },
                    { "name", departmentName }
                });
            }
            json.Add("departments", departments);

            var devices = new JArray();
            List<string> deviceNames, queueNames;
            // Devices are listed by UniqueIdentifier, and stored device names are merged in
            // without duplicates.
            deviceNames = DataBase.DeviceFactory.GetAllForOIDs(filter.Devices).Select(device => device.UniqueIdentifier).ToList();
            foreach (string s in filter.DeviceNames) {
                if (!deviceNames.Contains(s)) {
                    deviceNames.Add(s);
                }
            }
            // The same OID list is also looked up as queues, so queue names appear in the device
            // selection as well.
            queueNames = DataBase.QueueFactory.GetAllForOIDs(filter.Devices).Select(queue => queue.Name).ToList();
            foreach (string sQ in filter.DeviceNames) {
                if (!queueNames.Contains(sQ)) {
                    queueNames.Add(sQ);
                }
            }
            // Distinct removes names present in both lists, for example the stored names merged
            // into each of them.
            foreach (string deviceName in deviceNames.Concat(queueNames).Distinct().ToList()) {
                devices.Add(new JObject()
                {
                    { "oid", deviceName},
                    { "name", deviceName }
                });
            }
            json.Add("devices", devices);

            // all columns
            json.Add("columns", this.GetAllReportColumns(report));
            // selected columns
            JArray selectedcolumns = new JArray();
            // When the filter holds no chosen columns, the report's default columns are shown as
            // selected instead of an empty list.
            if (filter.ReportFields.Count > 0) {
                foreach (var f in filter.ReportFields) {
                    var o = new JObject()
                    {
                        { "value", f.ToString().ToLower() },
                        { "text", Text.GetText("report.table.header." + f.ToString().ToLower(), this.language) }
                    };
                    selectedcolumns.Add(o);
                }
                json.Add("selected_columns", selectedcolumns);
            }
            else {
                json.Add("selected_columns", this.GetDefaultReportColumns(report));
            }

            // Project selection is included only for Pro or the checked product name; otherwise
            // the "projects" key is absent.
            if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
                var projects = new JArray();
                var projectsNames = DataBase.ProjectFactory.GetAllForOIDs(filter.Projects).Select(project => project.Name).ToList();
                foreach (string s in filter.ProjectNames) {
                    if (!projectsNames.Contains(s)) {
                        projectsNames.Add(s);
                    }
                }
                foreach (string s in projectsNames) {
                    projects.Add(new JObject()
                    {
                        { "oid", s },
                        { "name", s }
                    });
                }
                json.Add("projects", projects);
            }

            var formats = new JArray();
            var unknownname = Text.GetText("general.unknown", this.language);
            foreach (PaperFormat pf in filter.Formats) {
                // PaperFormat.Unknown is shown with the localized "unknown" text but keeps its enum
                // name as the oid.
                string name = (pf == PaperFormat.Unknown) ? unknownname : pf.ToString();
                formats.Add(new JObject()
                {
                    { "oid", pf.ToString() },
                    { "name", name }
                });
            }
            json.Add("formats", formats);
            // Flag enums print as "Print, Copy"; removing spaces gives "Print,Copy" for the
            // client.
            json.Add("jobtypes", filter.JobTypes.ToString().Replace(" ", string.Empty));

            json.Add("color_usage", filter.ColorUsage.ToString());
            json.Add("duplex", filter.Duplex.ToString());
            return json;
        }

        /// <summary>
        /// Builds a new ReportFilter from the "filter_*" request arguments. Missing or unparsable
        /// values fall back to defaults: period All, dates today, the four basic job types, and no
        /// color or duplex restriction.
        /// </summary>
        private static IReportFilter ParseFilter(WebRequestArguments args)
        {
            // An unknown or missing period template falls back to All.
            ReportFilterTimespanTemplate period = args.GetStringValue("filter_period_template").Parse(ReportFilterTimespanTemplate.All);
            DateTime dateFrom = DateTime.MinValue, dateTo = DateTime.MaxValue;
#pragma warning disable IDE0059 // Unnecessary assignment of a value
            var couldParseFromDate = DateTimeTools.TryParseTransferDate(args.GetStringValue("filter_period_from"), out dateFrom);
            var couldParseToDate = DateTimeTools.TryParseTransferDate(args.GetStringValue("filter_period_to"), out dateTo);
#pragma warning restore IDE0059 // Unnecessary assignment of a value
            // Dates that cannot be parsed become today, so a request with no dates covers today
            // only, unless the period template sets its own range.
            if (!couldParseFromDate) {
                dateFrom = DateTime.Today;
            }
            if (!couldParseToDate) {
                dateTo = DateTime.Today;
            }
            // A from date later than the to date is swapped, so a range sent as the tenth to the
            // first becomes the first to the tenth.
            if (dateFrom > dateTo) {
                var temp = dateFrom;
                dateFrom = dateTo;
                dateTo = temp;
            }
            // The template and the raw dates are reduced to the concrete from and to dates stored
            // in the filter.
            ReportFilterTimespan timespan = ReportFilterTimespan.RecalculateTimespanFrom(period, dateFrom, dateTo);

            var usernames = args.GetStringList("filter_usernames");
            var departmentNames = args.GetStringList("filter_department_names");
            var deviceNames = args.GetStringList("filter_device_names");
            var projectNames = args.GetStringList("filter_project_names");
            // Each string is parsed into its enum; an empty argument list gives empty format and
            // column lists.
            var formats = args.GetStringList("filter_formats").Select((str) => str.Parse<PaperFormat>()).ToList();
            var columns = args.GetStringList("filter_columns").Select((str) => str.Parse<ReportField>()).ToList();
            ReportFilterRecordTypes defaultJobTypes = ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy | ReportFilterRecordTypes.Scan | ReportFilterRecordTypes.Fax;
            // Eco is left out of the default job types; callers add it for Eco reports.
            var jobtypes = args.GetStringValue("filter_jobtypes").Parse(defaultJobTypes);
            var color = args.GetStringValue("filter_color_usage").Parse(ReportFilterColor.None);
            var duplex = args.GetStringValue("filter_duplex").Parse(ReportFilterDuplex.None);

            var filter = new Core.Report.ReportFilter();
            filter.PeriodTemplate = period;
            filter.PeriodDateFrom = timespan.From;
            filter.PeriodDateTo = timespan.To;
            filter.UserNames = usernames;
            filter.DepartmentNames = departmentNames;
            filter.DeviceNames = deviceNames;
            // Project filtering applies only on Pro installs; otherwise any sent project names are
            // discarded.
            filter.ProjectNames = Core.App.Installation.ProVersion ? projectNames : (new List<string>());
            filter.Formats = formats;
            filter.ReportFields = columns;
            filter.JobTypes = jobtypes;
            filter.ColorUsage = color;
            filter.Duplex = duplex;
            return filter;
        }

        private static List<OID> GetOidListFrom(WebRequestArguments args, string field)
        {
            return args.GetStringList(field).Select(str => DataBase.Oid.Parse(str)).ToList();
        }

        /// <summary>
        /// Parses value as a ReportField and hands it to the setter. If parsing or the setter
        /// throws, the exception is dropped and the group-by keeps its previous value, which the
        /// caller then returns.
        /// </summary>
        private void SetGroupBy(Action<ReportField> action, string value)
        {
            try {
                action.Invoke(value.Parse<ReportField>());
            }
            catch { }
        }
    }
}
