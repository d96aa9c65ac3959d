/*
 * Turns report data into CSV text and writes it to a UTF-8 file. CreateFile picks a layout from
 * the report category: eco totals, a transaction export, user balances, or either one line per
 * record (detailed) or one aggregated line per group (summarized). It then saves the string that
 * layout returns. The record layouts pass per-group builder lambdas to the inherited
 * GroupAndAppend and append each string it hands back, while the balance layout walks the user
 * list kept by the second constructor. Every cell is a double-quoted value followed by the
 * configured delimiter, so each line also ends with a delimiter. The summary and balance row
 * builders share two counters for optional timing logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using quaravan.Core.Misc.Currency;
using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB;
using quaravan.ToolBox;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Log;

namespace quaravan.Core.Report
{
    /// <summary>
    /// Each builder returns the complete CSV text as a string; only CreateFile touches the file
    /// system.
    /// </summary>
    internal sealed class CsvReport : ReportBase
    {
        /// <summary>
        /// Count of rows timed while Config.ReportExtraLogging is on; CreateSummaryRow and
        /// CreateBalanceReportRow both add to it, so the logged count covers both kinds of row.
        /// </summary>
        private long extraLoggingCount;
        /// <summary>
        /// Total milliseconds over those timed rows, the numerator of the logged average.
        /// </summary>
        private long extraLoggingMs;
        /// <summary>
        /// Users for the balance layout; it stays null when the record constructor is used, so
        /// CreateBalanceReport relies on the user constructor.
        /// </summary>
        private List<IUser> users = null;
        
        /// <summary>
        /// Record-based constructor used by the summary, detailed and eco layouts; it leaves users
        /// null.
        /// </summary>
        public CsvReport(IReport report, List<IRecord> records, ReportField sortBy, bool desc)
            : base(report, records, sortBy, desc) { }

        /// <summary>
        /// User-based constructor; the same list goes to the base and is also kept here for
        /// CreateBalanceReport to iterate.
        /// </summary>
        public CsvReport(IReport report, List<IUser> users, ReportField sortBy, bool desc)
            : base(report, users, sortBy, desc)
        {
            this.users = users;
        }

        public override FileInfo CreateFile(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            string content = String.Empty;

            // The category chooses the layout; none of the builders below writes caption or
            // infoLine into the CSV text.
            switch (report.Category)
            {
                case ReportCategory.Eco:
                    {
                        content = CreateEcoSummarized(caption, infoLine);
                        break;
                    }
                case ReportCategory.Transaction:
                    {
                        // The transaction export ignores the record list, the field list and the
                        // sort settings; it fetches activities through the report filter and lets
                        // ActivityReport format the whole CSV.
                        ActivityReport activityReport = new ActivityReport();
                        var activities = ActivityFactory.GetActivitiesForExport("off", "created", report.Filter);
                        // Maps each user's login name to full name for the activity CSV; oids
                        // whose lookup returns null are skipped.
                        Map<string, string> names = new Map<string, string>();
                        IUser user = null;
                        foreach (var oid in UserFactory.GetAllOids())
                        {
                            user = UserFactory.FindByOID(oid);
                            if (user != null)
                            {
                                names.Add(user.Name, user.Fullname);
                            }

                        }
                        content = activityReport.CreateCsv(activities, names, true);
                        break;
                    }
                case ReportCategory.Balance:
                    {
                        content = CreateBalanceReport(caption, infoLine);
                        break;
                    }
                default:
                    {
                        // Custom reports land here; their isEco and isBalance flags select the eco
                        // or balance layout before the Detailed flag is read, while every other
                        // category goes straight to detailed or summarized.
                        if (report.Category == ReportCategory.Custom)
                        {
                            if (report.isEco)
                            {
                                content = CreateEcoSummarized(caption, infoLine);
                            }
                            else if (report.isBalance)
                            {
                                content = CreateBalanceReport(caption, infoLine);
                            }
                            else
                            {
                                content = report.Detailed ? CreateDetailed(caption, infoLine, reportFields, proVersion) : CreateSummarized(caption, infoLine, reportFields, proVersion);
                            }
                        }
                        else
                        {
                            content = report.Detailed ? CreateDetailed(caption, infoLine, reportFields, proVersion) : CreateSummarized(caption, infoLine, reportFields, proVersion);
                        }
                        break;
                    }
            }

            FileInfo file = GetFileName("csv");
            // With Encoding.UTF8, WriteAllText writes a byte order mark before the text, and it
            // replaces any file already at that path.
            File.WriteAllText(file.FullName, content, System.Text.Encoding.UTF8);
            // FileInfo caches file attributes, so Refresh makes Length and the other properties
            // describe the file just written, not the state read before writing.
            file.Refresh();

            return file;
        }

        /// <summary>
        /// Writes a header line of localized labels in reportFields order, then one aggregated line
        /// per group from CreateSummaryRow; the second lambda argument is not used.
        /// </summary>
        private string CreateSummarized(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            StringBuilder data = new StringBuilder();
            // With ";" as delimiter, the value abc becomes the cell "abc"; including the trailing
            // delimiter.
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            reportFields.ForEach(field =>
            {
                data.AppendFormat(FORMAT, Text.GetText("report.table.header." + field.ToString().ToLower(), language));
            });
            data.AppendLine();

            // Each group yields exactly one line, appended in the order GroupAndAppend delivers
            // the groups.
            GroupAndAppend((recs, _) => CreateSummaryRow(recs, reportFields, proVersion), (row) => data.Append(row));

            return data.ToString();
        }

        /// <summary>
        /// Folds one group into a single line. Text values keep the value every record shares or
        /// become the localized "different" text, counts and sizes are summed, and cells follow the
        /// order of fields.
        /// </summary>
        private string CreateSummaryRow(IGrouping<string, IRecord> records, List<ReportField> fields, bool proVersion)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            // The setting is read once per row; the stopwatch only runs when it is on.
            bool extraLogging = Config.ReportExtraLogging;
            Stopwatch stopWatch = new Stopwatch();
            if (extraLogging)
            {
                stopWatch.Start();
            }

            string noDepartment = Text.GetText("report.group.department.without", language);
            string noProject = Text.GetText("report.group.project.without", language);
            string diffVariuousInfo = Text.GetText("report.group.different", language);

            string userName = string.Empty;
            string userPrincipalName = string.Empty;
            string userMail = string.Empty;
            string userPin = string.Empty;
            string userDepartment = string.Empty;
            string userDevice = string.Empty;
            string userProject = string.Empty;

            RecordType type = RecordType.Unknown;
            bool? hasColorPages = null;
            bool firstRecord = true;

            int cost = 0;
            int pagesTotal = 0;
            int pagesColor = 0;
            int pagesBW = 0;
            int pagesGray = 0;
            long downloadJobSize = 0;
            long uploadJobSize = 0;

            foreach (var record in records)
            {
                // A value stays while records agree and turns into the "different" text at the
                // first mismatch, but an empty value is overwritten by the next record. Example:
                // names "", "bob", "bob" give "bob", while "bob", "" gives the "different" text.
                userName = (String.IsNullOrEmpty(userName) || userName == record.UserName) ? record.UserName : diffVariuousInfo;
                userPrincipalName = (String.IsNullOrEmpty(userPrincipalName) || userPrincipalName == record.UserPrincipalName) ? record.UserPrincipalName : diffVariuousInfo;
                userMail = (String.IsNullOrEmpty(userMail) || userMail == record.UserEmail) ? record.UserEmail : diffVariuousInfo;
                userPin = (String.IsNullOrEmpty(userPin) || userPin == record.UserPin) ? record.UserPin : diffVariuousInfo;
                userDevice = (String.IsNullOrEmpty(userDevice) || userDevice == record.Device) ? record.Device : diffVariuousInfo;

                // Empty departments are replaced by the "without department" text before
                // comparing, so a group that mixes set and empty departments shows the "different"
                // text rather than absorbing the empty ones.
                var dept = String.IsNullOrEmpty(record.Department) ? noDepartment : record.Department;
                userDepartment = (String.IsNullOrEmpty(userDepartment) || userDepartment == dept) ? dept : diffVariuousInfo;

                // Project is tracked only in the pro version or the MOPS product; otherwise the
                // Project cell stays empty.
                if (proVersion || ApplicationInfo.Product.Name == "MOPS")
                {
                    var proj = String.IsNullOrEmpty(record.Project) ? noProject : record.Project;
                    userProject = (String.IsNullOrEmpty(userProject) || userProject == proj) ? proj : diffVariuousInfo;
                }

                // The first record sets type and colour; after that RecordType.Unknown and a null
                // hasColorPages stand for "mixed", which the Type and Color columns print as the
                // "different" text.
                type = (firstRecord || type == record.Type) ? record.Type : RecordType.Unknown;
                hasColorPages = (firstRecord || hasColorPages == record.HasColorPages) ? (bool?)record.HasColorPages : null;
                firstRecord = false;

                // Cost and page counts are summed as int and the job sizes as long.
                cost += record.Cost;
                // Every record adds its GetPageCount figure for each colour type; the ErasableBlue
                // type feeds the ErasableBlue column.
                pagesTotal += GetPageCount(record, ColorType.All);
                pagesColor += GetPageCount(record, ColorType.Color);
                pagesBW += GetPageCount(record, ColorType.Mono);
                pagesGray += GetPageCount(record, ColorType.ErasableBlue);
                downloadJobSize += record.DownloadJobSize;
                uploadJobSize += record.UploadJobSize;
            }

            StringBuilder result = new StringBuilder();

            // Each field yields exactly one cell, and an unhandled field yields an empty cell, so
            // the line stays aligned with the header.
            foreach (var field in fields)
            {
                switch (field)
                {
                    case ReportField.Username:
                        // userFullnames maps a login name to a full name; a name missing from it,
                        // including the "different" text, is printed unchanged.
                        result.AppendFormat(FORMAT, EscapeCsvValue(userFullnames.ContainsKey(userName) ? userFullnames[userName] : userName));
                        break;
                    case ReportField.LoginName:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userName));
                        break;
                    case ReportField.UserLoginName:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userPrincipalName));
                        break;
                    case ReportField.UserEmail:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userMail));
                        break;
                    case ReportField.UserPin:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userPin));
                        break;
                    case ReportField.Department:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userDepartment));
                        break;
                    case ReportField.Device:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userDevice));
                        break;
                    case ReportField.Project:
                        result.AppendFormat(FORMAT, EscapeCsvValue(userProject));
                        break;
                    case ReportField.RecordType:
                        // The label key is built from the type name, e.g. RecordType.Eco looks up
                        // report.group.type.eco; a mixed group prints the "different" text.
                        result.AppendFormat(FORMAT, type == RecordType.Unknown ? diffVariuousInfo : Text.GetText("report.group.type." + type.ToString().ToLower(), language));
                        break;
                    case ReportField.JobColorType:
                        // A bool? with a value prints as "True" or "False", so the keys looked up
                        // are report.group.color.true and report.group.color.false.
                        result.AppendFormat(FORMAT, !hasColorPages.HasValue ? diffVariuousInfo : Text.GetText("report.group.color." + hasColorPages.ToString().ToLower(), language));
                        break;
                    case ReportField.Cost:
                        // The summed cost is formatted once per group with the report's currency
                        // setting.
                        result.AppendFormat(FORMAT, new CurrencyBuilder().Create(cost, currencyFormatUsage, false));
                        break;
                    case ReportField.JobsCount:
                        // Count() enumerates the group again to count its records.
                        result.AppendFormat(FORMAT, records.Count());
                        break;
                    case ReportField.PagesTotal:
                        result.AppendFormat(FORMAT, pagesTotal);
                        break;
                    case ReportField.PagesColor:
                        result.AppendFormat(FORMAT, pagesColor);
                        break;
                    case ReportField.PagesMono:
                        result.AppendFormat(FORMAT, pagesBW);
                        break;
                    case ReportField.ErasableBlue:
                        result.AppendFormat(FORMAT, pagesGray);
                        break;
                    case ReportField.DownloadJobSize:
                        result.AppendFormat(FORMAT, downloadJobSize);
                        break;
                    case ReportField.UploadJobSize:
                        result.AppendFormat(FORMAT, uploadJobSize);
                        break;
                    default:
                        result.AppendFormat(FORMAT, "");
                        break;
                }
            }

            result.AppendLine();

            // Logs on every 100th timed row across both row builders. Example: if the 100th row
            // brings the total to 250 ms, the log shows count=100 TotalTime=250 ms Average=2.5 ms;
            // the decimal cast keeps the fraction.
            if (extraLogging)
            {
                var elapsed = stopWatch.ElapsedMilliseconds;
                stopWatch.Reset();
                extraLoggingCount++;
                extraLoggingMs += elapsed;
                if (extraLoggingCount % 100 == 0)
                {
                    Logger.System("CreateSummaryRow").Info("ReportExtraLogging. CreateSummaryRow count=" + extraLoggingCount + " TotalTime=" + extraLoggingMs + " ms Average=" + (decimal)extraLoggingMs / extraLoggingCount + " ms");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Transposed layout with one line per metric. Each line starts with the metric's label
        /// cell and is followed by two cells per group, a count and a percentage, so the groups run
        /// across the columns.
        /// </summary>
        private string CreateEcoSummarized(string caption, string infoLine)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            var reportFields = new List<EcoReportField>();

            reportFields.Add(EcoReportField.JobsCount);
            reportFields.Add(EcoReportField.PagesTotal);
            reportFields.Add(EcoReportField.PagesMono);
            reportFields.Add(EcoReportField.PagesColor);
            // The ErasableBlue and SimplexEB lines appear only for the bririTo product.
            if (ApplicationInfo.Product.Name == "bririTo")
            {
                reportFields.Add(EcoReportField.ErasableBlue);
            }
            reportFields.Add(EcoReportField.SimplexBW);
            reportFields.Add(EcoReportField.SimplexColor);
            if (ApplicationInfo.Product.Name == "bririTo")
            {
                reportFields.Add(EcoReportField.SimplexEB);
            }
            reportFields.Add(EcoReportField.DuplexMono);
            reportFields.Add(EcoReportField.DuplexColor);
            reportFields.Add(EcoReportField.Recycled);
            reportFields.Add(EcoReportField.TotalSaved);

            var result = new StringBuilder();

            // Each field writes one line: its localized label cell, each group's cells, then the line break.
            foreach (var field in reportFields)
            {
                result.AppendFormat(FORMAT, Text.GetText("report.table.header." + field.ToString().ToLower(), language));
                // GroupAndAppend runs again for every metric line, so each group's totals are
                // recomputed once per line.
                GroupAndAppend((recs, _) => CreateEcoSummaryRow(recs, field), (row) => result.Append(row));
                result.AppendLine();
            }

            return result.ToString();
        }

        /// <summary>
        /// Computes every eco total for one group and then returns only the two cells for the
        /// requested field.
        /// </summary>
        private string CreateEcoSummaryRow(IGrouping<string, IRecord> records, EcoReportField field)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            // These three modes count as colour pages; every other mode except ErasableBlue counts
            // as black and white.
            var colorModes = new List<RecordColorMode>() { RecordColorMode.FullColor, RecordColorMode.TwinColor, RecordColorMode.MonoColor};

            int pagesColor = 0;
            int pagesBlackWhite = 0;
            int pagesTotal = 0;
            int ecoPagesBlackWhite = 0;
            int ecoPagesColor = 0;
            int ecoPagesGreyScale = 0;
            int ecoDuplexPagesBlackWhite = 0;
            int ecoDuplexPagesColor = 0;
            int invalidTotal = 0;
            int pagesMissing = 0;
            int missingInvalidNoreason = 0;

            int percentMissing = 0;
            int percentBlackWhite = 0;
            int percentColor = 0;
            int ecoPercentBlackWhite = 0;
            int ecoPercentColor = 0;
            int ecoPercentGreyScale = 0;
            int ecoDuplexPercentBlackWhite = 0;
            int ecoDuplexPercentColor = 0;
            int percentInvalid = 0;
            int percentNoreason = 0;

            foreach (var record in records)
            {
                // Eco records add only to the eco counters; records of every other type add their
                // print pages to the ordinary totals.
                if (record.Type == RecordType.Eco)
                {
                    // EcoReason is compared as text against the name of EcoReason.Empty, so any
                    // other stored text counts as a page with a reason.
                    if (record.EcoReason != EcoReason.Empty.ToString())
                    {
                        // Pages with a reason go into invalidTotal, printed on the TotalSaved
                        // line; pages without one go into missingInvalidNoreason, printed on the
                        // Recycled line.
                        invalidTotal += record.EcoPages;
                    }
                    else
                    {
                        missingInvalidNoreason += record.EcoPages;
                    }

                    // The flag separates the figures printed on the Simplex lines (false) from
                    // those on the Duplex lines (true).
                    ecoPagesBlackWhite += GetEcoPageCount(record, ColorType.Mono, false);
                    ecoPagesColor += GetEcoPageCount(record, ColorType.Color, false);
                    ecoPagesGreyScale += GetEcoPageCount(record, ColorType.ErasableBlue, false);

                    ecoDuplexPagesBlackWhite += GetEcoPageCount(record, ColorType.Mono, true);
                    ecoDuplexPagesColor += GetEcoPageCount(record, ColorType.Color, true);
                }
                else
                {
                    pagesTotal += record.Prints.Sum(print => print.Pages);

                    pagesColor += record.Prints.Sum(print => (colorModes.Contains(print.ColorMode)) ? print.Pages : 0);
                    pagesBlackWhite += record.Prints.Sum(print => (!colorModes.Contains(print.ColorMode) && print.ColorMode != RecordColorMode.ErasableBlue ) ? print.Pages : 0);
                    // ErasableBlue pages count toward pagesTotal but are kept apart from colour
                    // and black and white, in pagesMissing.
                    pagesMissing += record.Prints.Sum(print => (print.ColorMode == RecordColorMode.ErasableBlue) ? print.Pages : 0);
                }
            }

            // Integer division truncates, so percentMissing takes the remainder to make the three
            // shares add up to 100. Example: one mono, one colour and one ErasableBlue page give
            // 33, 33 and 34.
            if (pagesTotal > 0)
            {
                percentBlackWhite = 100 * pagesBlackWhite / pagesTotal;
                percentColor = 100 * pagesColor / pagesTotal;
                percentMissing = (pagesMissing != 0) ? 100 - percentBlackWhite - percentColor : 0;
            }

            // Eco shares divide by pagesTotal + invalidTotal, which is positive whenever this
            // guard passes; pages without a reason are not in the divisor. Example: pagesTotal 80,
            // invalidTotal 20 and missingInvalidNoreason 10 give percentInvalid 20 and
            // percentNoreason 10.
            if (invalidTotal > 0 || pagesTotal > 0)
            {
                ecoPercentBlackWhite = 100 * ecoPagesBlackWhite / (pagesTotal + invalidTotal);
                ecoPercentColor = 100 * ecoPagesColor / (pagesTotal + invalidTotal);
                ecoPercentGreyScale = 100 * ecoPagesGreyScale / (pagesTotal + invalidTotal);
                ecoDuplexPercentBlackWhite = 100 * ecoDuplexPagesBlackWhite / (pagesTotal + invalidTotal);
                ecoDuplexPercentColor = 100 * ecoDuplexPagesColor / (pagesTotal + invalidTotal);
                percentNoreason = 100 * missingInvalidNoreason / (pagesTotal + invalidTotal);
                percentInvalid = 100 * invalidTotal / (pagesTotal + invalidTotal);
            }

            StringBuilder result = new StringBuilder();

            // Each handled field writes a count cell and a percentage cell; JobsCount and
            // PagesTotal put a blank cell in the second place so every group still takes two
            // cells.
            switch (field)
            {
                case EcoReportField.ErasableBlue:
                    result.AppendFormat(FORMAT, pagesMissing);
                    result.AppendFormat(FORMAT, percentMissing.ToString() + "%");
                    break;
                case EcoReportField.PagesTotal:
                    result.AppendFormat(FORMAT, pagesTotal);
                    result.AppendFormat(FORMAT, " ");
                    break;
                case EcoReportField.SimplexColor:
                    result.AppendFormat(FORMAT, ecoPagesColor);
                    result.AppendFormat(FORMAT, ecoPercentColor.ToString() + "%");
                    break;
                case EcoReportField.SimplexEB:
                    result.AppendFormat(FORMAT, ecoPagesGreyScale);
                    result.AppendFormat(FORMAT, ecoPercentGreyScale.ToString() + "%");
                    break;
                case EcoReportField.JobsCount:
                    result.AppendFormat(FORMAT, records.Count());
                    result.AppendFormat(FORMAT, " ");
                    break;
                case EcoReportField.PagesColor:
                    result.AppendFormat(FORMAT, pagesColor);
                    result.AppendFormat(FORMAT, percentColor.ToString() + "%");
                    break;
                case EcoReportField.SimplexBW:
                    result.AppendFormat(FORMAT, ecoPagesBlackWhite);
                    result.AppendFormat(FORMAT, ecoPercentBlackWhite.ToString() + "%");
                    break;
                case EcoReportField.PagesMono:
                    result.AppendFormat(FORMAT, pagesBlackWhite);
                    result.AppendFormat(FORMAT, percentBlackWhite.ToString() + "%");
                    break;
                case EcoReportField.DuplexMono:
                    result.AppendFormat(FORMAT, ecoDuplexPagesBlackWhite);
                    result.AppendFormat(FORMAT, ecoDuplexPercentBlackWhite.ToString() + "%");
                    break;
                case EcoReportField.DuplexColor:
                    result.AppendFormat(FORMAT, ecoDuplexPagesColor);
                    result.AppendFormat(FORMAT, ecoDuplexPercentColor.ToString() + "%");
                    break;
                case EcoReportField.Recycled:
                    result.AppendFormat(FORMAT, missingInvalidNoreason);
                    result.AppendFormat(FORMAT, percentNoreason.ToString() + "%");
                    break;
                case EcoReportField.TotalSaved:
                    result.AppendFormat(FORMAT, invalidTotal);
                    result.AppendFormat(FORMAT, percentInvalid.ToString() + "%");
                    break;
                default:
                    result.Append(FORMAT);
                    break;
            }

            return result.ToString();
        }

        /// <summary>
        /// Writes a header of localized labels, one line per user, and a closing empty line.
        /// </summary>
        private string CreateBalanceReport(string caption, string infoLine)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            List<BalanceReportField> reportFields = new List<BalanceReportField>();

            reportFields.Add(BalanceReportField.Username);
            reportFields.Add(BalanceReportField.Department);
            reportFields.Add(BalanceReportField.Balance);
            // The LowBalance column is left out in cloud mode; the row builder walks the same
            // list, so its cells stay aligned with the header.
            if (!Config.CloudMode)
            {
                reportFields.Add(BalanceReportField.LowBalance);
            }
            reportFields.Add(BalanceReportField.TotalQuota);
            reportFields.Add(BalanceReportField.ColorQuota);
            reportFields.Add(BalanceReportField.PrintQuota);
            reportFields.Add(BalanceReportField.CopyQuota);
            reportFields.Add(BalanceReportField.ScanQuota);
            reportFields.Add(BalanceReportField.FaxQuota);

            var result = new StringBuilder();

            foreach (var field in reportFields)
            {
                result.AppendFormat(FORMAT, Text.GetText("report.table.header." + field.ToString().ToLower(), language));
            }
            result.AppendLine();

            // Walks the list stored by the user constructor, in its existing order.
            foreach (var user in users)
            {
                result.Append(CreateBalanceReportRow(user, reportFields));
            }

            result.AppendLine();

            return result.ToString();
        }

        /// <summary>
        /// Builds one user's line. Every value starts as the "not available" text, and only the
        /// values that the user's accounting type provides are replaced.
        /// </summary>
        private string CreateBalanceReportRow(IUser user, List<BalanceReportField> fields)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            bool extraLogging = Config.ReportExtraLogging;
            Stopwatch stopWatch = new Stopwatch();
            if (extraLogging)
            {
                stopWatch.Start();
            }

            string noDepartment = Text.GetText("report.group.department.without", language);
            string notAvailable = Text.GetText("report.balance.not.available", language);
            string unlimited = Text.GetText("report.balance.quota.unlimited", language);
            string accountingNone = Text.GetText("report.balance.accounting.none", language);
            string accountingDefaultProtocol = Text.GetText("report.balance.accounting.protocol", language);

            // An empty full name falls back to the login name, and an empty department is shown as
            // the "without department" text.
            string fullname = String.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname;
            string department = String.IsNullOrEmpty(user.DepartmentName) ? noDepartment : user.DepartmentName;

            string accountingValue = notAvailable;
            string accountingLimit = notAvailable;
            string quotaTotal = notAvailable;
            string quotaColor = notAvailable;
            string quotaPrint = notAvailable;
            string quotaCopy = notAvailable;
            string quotaScan = notAvailable;
            string quotaFax = notAvailable;

            //Balance and Quota
            switch (user.AccountingType)
            {
                // None and Protocol put a text in the Balance column and leave the limit and the
                // quotas "not available"; an accounting type not listed here leaves every value
                // "not available".
                case UserAccType.None:
                    {
                        accountingValue = accountingNone;
                        break;
                    }
                case UserAccType.Protocol:
                    {
                        accountingValue = accountingDefaultProtocol;
                        break;
                    }
                case UserAccType.Balance:
                    {
                        // The balance and its limit are formatted with the report's currency
                        // setting.
                        accountingValue = new CurrencyBuilder().Create(user.Balance.Value, currencyFormatUsage, false);
                        accountingLimit = new CurrencyBuilder().Create(user.Balance.Limit, currencyFormatUsage, false);
                        break;
                    }
                case UserAccType.Quota:
                    {
                        // ConvertToString prints a null quota as the "unlimited" text.
                        quotaTotal = ConvertToString(user.Quota.Total);
                        quotaColor = ConvertToString(user.Quota.Color);
                        quotaPrint = ConvertToString(user.Quota.Print);
                        quotaCopy = ConvertToString(user.Quota.Copy);
                        quotaScan = ConvertToString(user.Quota.Scan);
                        quotaFax = ConvertToString(user.Quota.Fax);
                        break;
                    }
                case UserAccType.QuotaAndBalance:
                    {
                        // QuotaAndBalance fills the balance, the limit and only the total quota;
                        // the colour, print, copy, scan and fax quotas stay "not available".
                        accountingValue = new CurrencyBuilder().Create(user.Balance.Value, currencyFormatUsage, false);
                        accountingLimit = new CurrencyBuilder().Create(user.Balance.Limit, currencyFormatUsage, false);
                        quotaTotal = ConvertToString(user.Quota.Total);
                        break;
                    }
            }

            StringBuilder result = new StringBuilder();

            // One cell per field in list order, matching the header written by
            // CreateBalanceReport.
            foreach (var field in fields)
            {
                switch (field)
                {
                    case BalanceReportField.Username:
                        result.AppendFormat(FORMAT, EscapeCsvValue(fullname));
                        break;
                    case BalanceReportField.Department:
                        result.AppendFormat(FORMAT, EscapeCsvValue(department));
                        break;
                    case BalanceReportField.Balance:
                        result.AppendFormat(FORMAT, accountingValue);
                        break;
                    case BalanceReportField.LowBalance:
                        result.AppendFormat(FORMAT, accountingLimit);
                        break;
                    case BalanceReportField.TotalQuota:
                        result.AppendFormat(FORMAT, quotaTotal);
                        break;
                    case BalanceReportField.ColorQuota:
                        result.AppendFormat(FORMAT, quotaColor);
                        break;
                    case BalanceReportField.PrintQuota:
                        result.AppendFormat(FORMAT, quotaPrint);
                        break;
                    case BalanceReportField.CopyQuota:
                        result.AppendFormat(FORMAT, quotaCopy);
                        break;
                    case BalanceReportField.ScanQuota:
                        result.AppendFormat(FORMAT, quotaScan);
                        break;
                    case BalanceReportField.FaxQuota:
                        result.AppendFormat(FORMAT, quotaFax);
                        break;
                    default:
                        result.AppendFormat(FORMAT, "");
                        break;
                }
            }

            result.AppendLine();

            // Uses the same counters as CreateSummaryRow, so the logged count and average mix both
            // kinds of row.
            if (extraLogging)
            {
                var elapsed = stopWatch.ElapsedMilliseconds;
                stopWatch.Reset();
                extraLoggingCount++;
                extraLoggingMs += elapsed;
                if (extraLoggingCount % 100 == 0)
                {
                    Logger.System("CreateBalanceReportRow").Info("ReportExtraLogging. CreateBalanceReportRow count=" + extraLoggingCount + " TotalTime=" + extraLoggingMs + " ms Average=" + (decimal)extraLoggingMs / extraLoggingCount + " ms");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// A null quota means no limit and prints the localized "unlimited" text; 500 prints as
        /// "500".
        /// </summary>
        private string ConvertToString(int? quota)
        {
            if (quota == null)
            {
                return Text.GetText("report.balance.quota.unlimited", language);
            }
            else
            {
                return quota.ToString();
            }
        }

        /// <summary>
        /// Moves the grouping fields to the front of reportFields, then writes the header and one
        /// line per record.
        /// </summary>
        private string CreateDetailed(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            // The fields are taken third, second, then first, and each is inserted at position 0,
            // so the finished list begins first, second, third. Example: [Cost, Department] with
            // first=Department, second=Unused and third=Device becomes [Department, Device, Cost].
            List<ReportField> gr = new List<ReportField>() { report.GroupByThird, report.GroupBySecond, report.GroupByFirst };
            gr.ForEach(field =>
            {
                // Unused slots are skipped, and a Project grouping is moved only in the pro
                // version or the MOPS product.
                if (field != ReportField.Unused)
                    if (proVersion || field != ReportField.Project || ApplicationInfo.Product.Name == "MOPS")
                    {
                        // Removing the field first keeps it in the list once; these edits change
                        // the caller's list in place.
                        if (reportFields.Contains(field))
                        {
                            reportFields.Remove(field);
                        }
                        reportFields.Insert(0, field);
                    }
            });

            StringBuilder data = new StringBuilder();

            reportFields.ForEach(field =>
            {
                data.AppendFormat(FORMAT, Text.GetText("report.table.header." + field.ToString().ToLower(), language));
            });
            data.AppendLine();

            // The rows of each group are appended in the order GroupAndAppend delivers the groups.
            GroupAndAppend((recs, _) => CreateDetailedRows(recs, reportFields), (rows) => data.Append(rows));

            return data.ToString();
        }

        /// <summary>
        /// Writes one line per record of the group with cells in the order of fields; unlike the
        /// summary, nothing is aggregated.
        /// </summary>
        private string CreateDetailedRows(IGrouping<string, IRecord> groupedRecords, List<ReportField> fields)
        {
            string FORMAT = "\"{0}\"" + GetCsvReportDelimiter();

            StringBuilder lines = new StringBuilder();

            foreach (var record in groupedRecords)
            {
                StringBuilder row = new StringBuilder();

                foreach (var field in fields)
                {
                    switch (field)
                    {
                        case ReportField.Username:
                            // Falls back to the login name when the record has no full name.
                            row.AppendFormat(FORMAT, EscapeCsvValue(String.IsNullOrEmpty(record.UserFullname) ? record.UserName : record.UserFullname));
                            break;
                        case ReportField.LoginName:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.UserName));
                            break;
                        case ReportField.UserLoginName:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.UserPrincipalName));
                            break;
                        case ReportField.UserEmail:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.UserEmail));
                            break;
                        case ReportField.UserPin:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.UserPin));
                            break;
                        case ReportField.Department:
                            // An empty department stays an empty cell here, unlike in the summary
                            // line.
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.Department));
                            break;
                        case ReportField.Domain:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.DomainName));
                            break;
                        case ReportField.RecordType:
                            // Uses keys under report.record.type., a different prefix from the
                            // summary's report.group.type.
                            row.AppendFormat(FORMAT, Text.GetText("report.record.type." + record.Type.ToString().ToLower(), language));
                            break;
                        case ReportField.Device:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.Device));
                            break;
                        case ReportField.SendingHost:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.SendingHost));
                            break;
                        case ReportField.DocName:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.DocumentName));
                            break;
                        case ReportField.Project:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.Project));
                            break;
                        case ReportField.Subproject:
                            row.AppendFormat(FORMAT, EscapeCsvValue(record.Subproject));
                            break;
                        case ReportField.Cost:
                            row.AppendFormat(FORMAT, new CurrencyBuilder().Create(record.Cost, currencyFormatUsage, false));
                            break;
                        case ReportField.Accounted:
                            row.AppendFormat(FORMAT, new CurrencyBuilder().Create(record.Accounted, currencyFormatUsage, false));
                            break;
                        case ReportField.PagesTotal:
                            row.AppendFormat(FORMAT, GetPageCount(record, ColorType.All));
                            break;
                        case ReportField.PagesColor:
                            row.AppendFormat(FORMAT, GetPageCount(record, ColorType.Color));
                            break;
                        case ReportField.PagesMono:
                            row.AppendFormat(FORMAT, GetPageCount(record, ColorType.Mono));
                            break;
                        case ReportField.JobDetails:
                            string details = "";
                            // Each print adds its page count, an "x", its Format, " (duplex)" when
                            // duplex, and "; ", so a record with two prints shows two such entries
                            // in one cell.
                            record.Prints.ForEach(print =>
                            {
                                details += String.Format("{0}x{1}{2}; ", print.Pages, print.Format, print.Duplex ? " (duplex)" : "");
                            });
                            row.AppendFormat(FORMAT, details);
                            break;
                        case ReportField.RecordTime:
                            row.AppendFormat(FORMAT, record.Created.ToString());
                            break;
                        case ReportField.ErasableBlue:
                            row.AppendFormat(FORMAT, GetPageCount(record, ColorType.ErasableBlue));
                            break;
                        case ReportField.DownloadJobSize:
                            row.AppendFormat(FORMAT, record.DownloadJobSize);
                            break;
                        case ReportField.UploadJobSize:
                            row.AppendFormat(FORMAT, record.UploadJobSize);
                            break;

                        // Fields without a case get an empty cell, so the line stays aligned with
                        // the header.
                        default:
                            row.AppendFormat(FORMAT, "");
                            break;
                    }
                }
                row.AppendLine();

                lines.Append(row);
            }

            return lines.ToString();
        }

        /// <summary>
        /// The config value "Tab" becomes a tab character, and any other value is used as is; with
        /// ";" two cells read "a";"b";.
        /// </summary>
        private static string GetCsvReportDelimiter()
        {
            var delimiter = Config.CsvReportDelimiterSymbol;
            if (delimiter == "Tab")
            {
                delimiter = "\t";
            }

            return delimiter;
        }

        /// <summary>
        /// A null value becomes empty. A leading =, +, -, @, tab or carriage return gets an
        /// apostrophe so spreadsheet programs read the cell as text, and inner quotes are doubled
        /// for the quoted cell. Example: =SUM(A1) becomes '=SUM(A1), and say "hi" becomes say
        /// ""hi"".
        /// </summary>
        private static string EscapeCsvValue(string value)
        {
            string text = value ?? string.Empty;
            if (text.Length > 0 && "=+-@\t\r".IndexOf(text[0]) >= 0)
            {
                text = "'" + text;
            }

            return text.Replace("\"", "\"\"");
        }
    }
}
