/*
 * Serves the management UI's activity table over Ajax: each public method reads request arguments,
 * loads the stored report named "transaction.summary" (creating a transaction report when none
 * exists) and turns query results into a JObject reply. ActivityGetAll reuses the stored report's
 * filter, ActivitySetFilter builds a new filter from the request through ParseFilter and copies it
 * into the report, and ActivityExport writes a CSV or PDF file using the report's filter.
 * ActivityGetAll and ActivitySetFilter both set the process-wide Config.ActivityFilterOn flag,
 * while ActivityGetFilterOptions supplies calendar settings plus the user and department names for
 * the filter form. Every public method catches any exception, logs it and returns error JSON
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Report;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Management.Ajax {
    /// <summary>
    /// Holds only the caller text used in log lines; the database, report store and configuration
    /// are all reached through static members, so an instance carries no other state.
    /// </summary>
    internal sealed class AjaxActivityPage {
        private string execUser = string.Empty;

        public AjaxActivityPage(ManagementSession session) {
            // Built once per instance as "user - address" and written only into the export log
            // line of ActivityExport.
            execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        /// <summary>
        /// Gets activity data for management.
        /// </summary>
        /// <param name="args">Request arguments.</param>
        /// <returns>Status information as <see cref="JObject"/>.</returns>
        public JObject ActivityGetAll(WebRequestArguments args) {
            try {
                Lang lang = Config.Language;
                int start = 0;
                // Int32.TryParse leaves start at 0 when the argument is missing or not a number,
                // so a bad value pages from the beginning instead of failing; amount below behaves
                // the same way, and neither return value is checked.
                Int32.TryParse(args.GetStringValue("start"), out start);

                int amount = 0;
                Int32.TryParse(args.GetStringValue("amount"), out amount);

                // sort and sortBy go to the activity query unchecked; what they accept is decided
                // there.
                string sort = args.GetStringValue("sort");

                string sortBy = args.GetStringValue("sortBy");

                // load report from database
                IReport observation = DataBase.ReportFactory.FindOneByName("transaction.summary");
                // When no report with that name is stored, a new transaction report is created and
                // its filter is used, so the page still gets data.
                if (observation == null) {
                    observation = DataBase.ReportFactory.CreateTransactionReport();
                }

                IReportFilter filter = observation.Filter;
                // The filter counts as inactive only when every list is empty and the period
                // template is All; any single criterion switches the flag on. The flag lives in
                // Config, so it reflects whichever filter was last read or set by any caller.
                if (filter.UserNames.Count == 0 && filter.DepartmentNames.Count == 0
                    && filter.PeriodTemplate == ReportFilterTimespanTemplate.All
                    && filter.Roles.Count == 0
                    && filter.ExecUsers.Count == 0
                    && filter.ActivityTypes.Count == 0) {
                    // no filter activated
                    Config.ActivityFilterOn = false;
                } else {
                    Config.ActivityFilterOn = true;
                }

                // The stored filter goes straight to the query together with paging and sorting;
                // the returned object is then extended rather than rebuilt.
                JObject jsonData = DataBase.ActivityFactory.GetActivitiesForManagement(start, amount, sort, sortBy, filter);
                // Adds a "typehints" object mapping each listed activity type's enum name to its
                // hint text in the configured language, so the client can label rows by type.
                jsonData.Add("typehints", new JObject {
                    { ActivityType.SetBalance.ToString(), Text.GetText("activity.table.row.hint.type.set", lang) },
                    { ActivityType.AddBalance.ToString(), Text.GetText("activity.table.row.hint.type.add", lang) },
                    { ActivityType.ReduceBalance.ToString(), Text.GetText("activity.table.row.hint.type.reduce", lang) },
                    { ActivityType.UserDeleted.ToString(), Text.GetText("activity.table.row.hint.type.user_deleted", lang) },
                    { ActivityType.BraintreeCreditCard.ToString(), Text.GetText("activity.table.row.hint.type.braintree.credit_card", lang) },
                    { ActivityType.BraintreePayPal.ToString(), Text.GetText("activity.table.row.hint.type.braintree.paypal", lang) },
                    { ActivityType.PayPalCreditCard.ToString(), Text.GetText("activity.table.row.hint.type.paypal.credit_card", lang) },
                    { ActivityType.PayPal.ToString(), Text.GetText("activity.table.row.hint.type.paypal", lang) },
                    { ActivityType.PayPalOtherPayment.ToString(), Text.GetText("activity.table.row.hint.type.paypal.other_payment", lang) },
                    { ActivityType.BuyCard.ToString(), Text.GetText("activity.table.row.hint.type.buy.card", lang) }
                });
                return jsonData;
            } catch (Exception e) {
                // The error is logged under the method name and only its message reaches the
                // client, wrapped as error JSON.
                Logger.Management("ActivityGetAll").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }



        /// <summary>
        /// Sets the activity filter and gets activity data for management.
        /// </summary>
        /// <param name="args">Request arguments.</param>
        /// <returns>Status information as <see cref="JObject"/>.</returns>
        public JObject ActivitySetFilter(WebRequestArguments args) {
            try {
                Lang lang = Config.Language;
                int start = 0;
                Int32.TryParse(args.GetStringValue("start"), out start);

                int amount = 0;
                Int32.TryParse(args.GetStringValue("amount"), out amount);

                string sort = args.GetStringValue("sort");

                string sortBy = args.GetStringValue("sortBy");

                // load report from database
                IReport observation = DataBase.ReportFactory.FindOneByName("transaction.summary");
                if (observation == null) {
                    observation = DataBase.ReportFactory.CreateTransactionReport();
                }

                // parse report filter
                IReportFilter filter = ParseFilter(args);

                // overwrite filter
                observation.Filter.Set(filter);
                // Same inactivity test as in ActivityGetAll, run on the newly parsed filter after
                // its values were copied into the report's filter.
                if (filter.UserNames.Count == 0 && filter.DepartmentNames.Count == 0
                    && filter.PeriodTemplate == ReportFilterTimespanTemplate.All
                    && filter.Roles.Count == 0
                    && filter.ExecUsers.Count == 0
                    && filter.ActivityTypes.Count == 0) {
                    // no filter activated
                    Config.ActivityFilterOn = false;
                } else {
                    Config.ActivityFilterOn = true;
                }

                // The parsed filter, not the report's own filter object, is passed to the query,
                // so this response already reflects the new criteria.
                JObject jsonData = DataBase.ActivityFactory.GetActivitiesForManagement(start, amount, sort, sortBy, filter);
                // Built separately from the list in ActivityGetAll and holds nine types; a change
                // to one list does not reach the other.
                jsonData.Add("typehints", new JObject {
                    { ActivityType.SetBalance.ToString(), Text.GetText("activity.table.row.hint.type.set", lang) },
                    { ActivityType.AddBalance.ToString(), Text.GetText("activity.table.row.hint.type.add", lang) },
                    { ActivityType.ReduceBalance.ToString(), Text.GetText("activity.table.row.hint.type.reduce", lang) },
                    { ActivityType.UserDeleted.ToString(), Text.GetText("activity.table.row.hint.type.user_deleted", lang) },
                    { ActivityType.BraintreeCreditCard.ToString(), Text.GetText("activity.table.row.hint.type.braintree.credit_card", lang) },
                    { ActivityType.BraintreePayPal.ToString(), Text.GetText("activity.table.row.hint.type.braintree.paypal", lang) },
                    { ActivityType.PayPalCreditCard.ToString(), Text.GetText("activity.table.row.hint.type.paypal.credit_card", lang) },
                    { ActivityType.PayPalOtherPayment.ToString(), Text.GetText("activity.table.row.hint.type.paypal.other_payment", lang) },
                    { ActivityType.PayPal.ToString(), Text.GetText("activity.table.row.hint.type.paypal", lang) }
                });
                return jsonData;
            } catch (Exception e) {
                Logger.Management("ActivitySetFilter").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Gets additional data which may be used for filtering.
        /// </summary>
        /// <returns>JSON data.</returns>
        public JObject ActivityGetFilterOptions() {
            try {
                JObject jsonData = new JObject();
                jsonData.Add("calendarConfig", DateTimeTools.GetCalendarConfig());

                // Each user name found in activity records becomes an entry whose oid and name are
                // both that name, so a selection sent back in filterUsers is a name, which
                // ParseFilter keeps as plain text.
                IEnumerable<JObject> jsonUserList = DataBase.ActivityFactory.GetUsersFromAllActivityRecords().Select(delegate (string user) {
                    return new JObject { { "oid", user }, { "name", user } };
                });
                jsonData.Add("users", new JArray(jsonUserList));

                // Null or empty department names are dropped so no blank choice appears; user
                // names get no such check. The lazy Where/Select chain runs when the JArray is
                // built from it.
                IEnumerable<JObject> jsonDepartmentList = DataBase.ActivityFactory.GetDepartmentsFromAllActivityRecords().Where(delegate (string department) {
                    return !string.IsNullOrEmpty(department);
                }).Select(delegate (string department) {
                    return new JObject { { "oid", department }, { "name", department } };
                });
                jsonData.Add("departments", new JArray(jsonDepartmentList));
                return jsonData;
            } catch (Exception e) {
                Logger.Management("ActivityGetFilterOptions").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Exports activity report (either into pdf or csv format).
        /// </summary>
        /// <param name="args">Request arguments.</param>
        /// <returns>Status information as <see cref="JObject"/>.</returns>
        public JObject ActivityExport(WebRequestArguments args) {
            try {
                Lang lang = Config.Language;
                // The columns_filter list is handed unchanged to whichever writer runs, CSV or
                // PDF.
                List<string> columns = args.GetStringList("columns_filter");
                string sort = args.GetStringValue("sort");
                string sortBy = args.GetStringValue("sortBy");

                IReport observation = DataBase.ReportFactory.FindOneByName("transaction.summary");
                if (observation == null) {
                    observation = DataBase.ReportFactory.CreateTransactionReport();
                }
                // The export uses the stored report's filter, not filter arguments from this
                // request; only sorting, columns and format come from the request.
                List<IActivity> activities = DataBase.ActivityFactory.GetActivitiesForExport(sort, sortBy, observation.Filter);

                // Maps login name to full name for the report writers by loading every user by
                // OID; null results are skipped, and when two users share a name the first one
                // found keeps its entry so Add never meets a duplicate key.
                Map<string, string> users = new Map<string, string>();
                IUser u = null;
                foreach (OID oid in DataBase.UserFactory.GetAllOids()) {
                    u = DataBase.UserFactory.FindByOID(oid);
                    if (u != null && !users.ContainsKey(u.Name)) {
                        users.Add(u.Name, u.Fullname);
                    }
                }

                ActivityReport report = new ActivityReport();

                // The reported period comes from recalculating the timespan from the stored
                // filter, not from fields read directly here.
                ReportFilterTimespan timespan = ReportFilterTimespan.RecalculateTimespanFrom(observation.Filter);
                DateTime from = timespan.From;
                DateTime to = timespan.To;

                string caption;
                // An open start (MinValue) or open end (MaxValue) is treated as the whole
                // timespan, so the caption shows only the creation date; otherwise it shows from,
                // to and the creation date.
                if (from == DateTime.MinValue || to == DateTime.MaxValue) {
                    caption = String.Format(Text.GetText("report.caption.info.timespan.all", lang), DateTimeTools.ToDateString(DateTime.Now));
                } else {
                    caption = String.Format(Text.GetText("report.caption.info", lang),
                        DateTimeTools.ToDateString(from), DateTimeTools.ToDateString(to), DateTimeTools.ToDateString(DateTime.Now));
                }

                // Only the exact type value "csv" gives a CSV file, which gets no caption; any
                // other or missing value produces a PDF carrying the caption.
                string reportPath = args.GetStringValue("type") == "csv" ? report.CreateCsv(activities, columns, users, false) : report.CreatePdf(activities, columns, users, caption);

                Logger.Management("ActivityExport").Info("[{0}] export activity report >> {1}", execUser, reportPath);
                // Turns backslashes into slashes (in the web directory too, so it matches on Linux)
                // and strips every occurrence of the web directory: the client gets a web-relative path.
                return new JObject { { "file", reportPath.Replace("\\", "/").Replace(Application.WebDirectory.Replace("\\", "/"), "") } };
            } catch (Exception e) {
                Logger.Management("ActivityExport").Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        private static IReportFilter ParseFilter(WebRequestArguments args) {
            // The timespan template is read from filterTimespan, with All passed as the fallback
            // value.
            ReportFilterTimespanTemplate timespanTemplate = EnumUtil.Parse(args.GetStringValue("filterTimespan"), ReportFilterTimespanTemplate.All);

            DateTime from = DateTime.MinValue;
            DateTime to = DateTime.MaxValue;

            bool fromParsed = DateTimeTools.TryParseTransferDate(args.GetStringValue("filterTimespanFrom"), out from);
            bool toParsed = DateTimeTools.TryParseTransferDate(args.GetStringValue("filterTimespanTo"), out to);
            // A date that fails to parse becomes today, whatever the parser left in its out value;
            // with neither date sent, from and to both start as today.
            if (!fromParsed) {
                from = DateTime.Today;
            }
            if (!toParsed) {
                to = DateTime.Today;
            }
            // Swaps a reversed range so from never lies after to: from day 10 and to day 3 become
            // from day 3 to day 10.
            if (from > to) {
                DateTime tmp = from;
                from = to;
                to = tmp;
            }
            // Moves the end one day later so the chosen last day lies inside the range: with both
            // dates missing the range runs from today to tomorrow. The template and these dates
            // then go to RecalculateTimespanFrom, whose result supplies the filter's dates.
            to = to.AddDays(1);

            ReportFilterTimespan timespan = ReportFilterTimespan.RecalculateTimespanFrom(timespanTemplate, from, to);

            // Users and departments are kept as plain names, and execUsers are taken as the
            // request sends them.
            List<string> users = GetNamesListFrom(args, "filterUsers");
            List<string> execUsers = args.GetStringList("filterExecUsers");

            List<string> departments = GetNamesListFrom(args, "filterDepartments");
            List<AdminRole> roles = new List<AdminRole>();
            // Each role string, and below each type string, is parsed to its enum; the lists keep
            // request order and any duplicates.
            foreach (string roleStr in args.GetStringList("filterRoles")) {
                roles.Add(EnumUtil.Parse<AdminRole>(roleStr));
            }
            List<ActivityType> types = new List<ActivityType>();
            foreach (string typeStr in args.GetStringList("filterTypes")) {
                types.Add(EnumUtil.Parse<ActivityType>(typeStr));
            }
            return new ReportFilter {
                PeriodTemplate = timespanTemplate,
                PeriodDateFrom = timespan.From,
                PeriodDateTo = timespan.To,
                UserNames = users,
                DepartmentNames = departments,
                Roles = roles,
                ExecUsers = execUsers,
                ActivityTypes = types
            };
        }

        /// <summary>
        /// Turns each string of the field into an OID through DataBase.Oid.Parse, keeping the
        /// request order.
        /// </summary>
        private static List<OID> GetOidListFrom(WebRequestArguments args, string field) {
            return args.GetStringList(field).Select(delegate (string str) {
                return DataBase.Oid.Parse(str);
            }).ToList();
        }

        /// <summary>
        /// Projects each string onto itself, so the result is a new list holding the same strings
        /// in the same order.
        /// </summary>
        private static List<string> GetNamesListFrom(WebRequestArguments args, string field) {
            return args.GetStringList(field).Select(delegate (string str) {
                return str;
            }).ToList();
        }
    }
}
