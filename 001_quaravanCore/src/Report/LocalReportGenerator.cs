/*
 * Builds a report file on the local machine from a stored report definition. Generate turns the
 * filter's period template into concrete dates and logs the settings. Balance reports are then
 * built from users; all others are built from records, which pass through HandleEncrypting when a
 * password is given. The file type picks an HTML, PDF or CSV renderer. CreateFile receives the
 * title from CreateCaption, a summary caption chosen from the period, and the visible columns.
 * LoggingFilter only produces log text and does not affect the output.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace quaravan.Core.Report
{
    internal sealed class LocalReportGenerator : ReportGeneration
    {
        public LocalReportGenerator(IReport report, ReportFileType type)
            : base(report, type)
        {
        }

        #region interface
        /// <summary>
        /// Handles record fields whose stored text starts with Common.CryptMarker and returns the
        /// same list instance, with affected records swapped for edited copies. When the password
        /// equals the configured value, each marked field is decrypted after the marker is
        /// stripped. With any other non-empty password, each marked field shows the localized
        /// 'report.encrypted' text instead. Records with no marked field stay as they were.
        /// </summary>
        private List<IRecord> HandleEncrypting(List<IRecord> records, string encryptPassword)
        {
            // When true, the marked fields below are decrypted; when false, they are masked.
            var stayEncrypted = false;

            if (!string.IsNullOrEmpty(encryptPassword)
                && quaravan.Core.App.Config.EncrpytRecordPassword1 + quaravan.Core.App.Config.EncrpytRecordPassword2 == encryptPassword)
            {
                stayEncrypted = true;
            }

            // Looked up once, so every masked field in every record shows the same localized text.
            var textEncrypted = quaravan.Core.Misc.Text.GetText("report.encrypted");
            var recordsDecrypted = new Dictionary<int, IRecord>();
            foreach (var record in records)
            {
                // Every record is copied, but the copy is kept only if at least one of the six
                // fields carried the marker.
                var newRecord = (IRecord)record.Copy();
                var needsRecord = false;
                // The same pattern repeats for six fields: check the marker, then either decrypt
                // the text after it with a new Crypter or substitute the masking text.
                if (record.UserName.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbUserName(new ToolBox.Misc.Crypter().Decrypt(record.UserName.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbUserName(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                if (record.UserFullname.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbUserFullName(new ToolBox.Misc.Crypter().Decrypt(record.UserFullname.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbUserFullName(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                if (record.UserPrincipalName.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbUserPrincipalName(new ToolBox.Misc.Crypter().Decrypt(record.UserPrincipalName.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbUserPrincipalName(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                if (record.UserEmail.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbUserEmail(new ToolBox.Misc.Crypter().Decrypt(record.UserEmail.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbUserEmail(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                if (record.UserPin.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbUserPin(new ToolBox.Misc.Crypter().Decrypt(record.UserPin.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbUserPin(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                if (record.DocumentName.StartsWith(Common.CryptMarker))
                {
                    if (stayEncrypted)
                    {
                        newRecord.SetWithoutWriteToDbDocumentName(new ToolBox.Misc.Crypter().Decrypt(record.DocumentName.Substring(Common.CryptMarker.Length)), true);
                    }
                    else
                    {
                        newRecord.SetWithoutWriteToDbDocumentName(textEncrypted, true);
                    }
                    needsRecord = true;
                }
                // Replacements are collected by position and written after the loop, because
                // assigning into records while the foreach enumerates it would make the enumerator
                // throw.
                if (needsRecord)
                {
                    var recordIndex = records.IndexOf(record);
                    recordsDecrypted.Add(recordIndex, newRecord);
                }
            }
            foreach (var record in new List<int>(recordsDecrypted.Keys))
            {
                records[record] = recordsDecrypted[record];
            }
            // The caller's list has been modified in place; the return value is that same list.
            return records;
        }

        /// <summary>
        /// Produces the report and returns the FileInfo from CreateFile. objFilter must be an
        /// IReportFilter or the cast throws. encryptPassword matters only for non-balance reports,
        /// and proVersion is only forwarded to CreateFile.
        /// </summary>
        public override FileInfo Generate(string sortBy, ReportSortDirection sort, object objFilter, string encryptPassword, bool proVersion)
        {
            IReportFilter reportFilter = (IReportFilter)objFilter;
            IReport pReport = Report as IReport;
            bool extraLogging = Config.ReportExtraLogging;

            List<string> messageLoggingSummary = new List<string>();
            messageLoggingSummary.Add(string.Format("generate {0} report as {1}", pReport.Detailed ? "detailed" : "summarized", Type));
            messageLoggingSummary.Add(string.Format(" grouped by: '{0}', '{1}', '{2}'", pReport.GroupByFirst, pReport.GroupBySecond, pReport.GroupByThird));

            // An unknown sort name maps to ReportField.Unused and falls back to record time. The
            // raw sortBy string is still what GetRecordsForReport receives below.
            ReportField sortedField = DataBase.RecordFactory.MatchRecordFieldToReportField(sortBy);
            if (sortedField == ReportField.Unused)
            {
                sortedField = ReportField.RecordTime;
            }
            messageLoggingSummary.Add(string.Format(" sorted by '{0}' > '{1}'", sortedField.ToString(), sort.ToString().ToLower()));

            // get the captions for the report and report summary
            string title = CreateCaption();
            // Resolves the template into bounds. For example, ThisMonth runs from day 1 of this
            // month to the last millisecond of its last day. These bounds feed the log line, the
            // record query and the summary caption.
            ReportFilterTimespan timespan = ReportFilterTimespan.RecalculateTimespanFrom(reportFilter);
            System.DateTime startDate = timespan.From;
            System.DateTime endDate = timespan.To;

            // log the filter settings
            messageLoggingSummary.AddRange(LoggingFilter(reportFilter, startDate, endDate));
            Logger.System("Generate").Info(messageLoggingSummary);

            ReportBase report;
            string captionSummary;
            List<ReportField> adminFields;

            // Balance reports are recognised by category or by isBalance; the same double test
            // recurs below and in CreateCaption. Users are sorted by the report's own SortBy and
            // SortType. No timespan is passed and no decryption step runs.
            if (pReport.Category == ReportCategory.Balance || pReport.isBalance)
            {
                List<IUser> users = DataBase.UserFactory.GetUsersForBalanceReport(reportFilter, pReport.SortBy, pReport.SortType);
                switch (Type)
                {
                    // Any file type other than Pdf or Csv falls through to HTML. PdfReport gets
                    // null as its last argument in both branches.
                    default:
                        report = new HtmlReport(pReport, users, sortedField, sort == ReportSortDirection.Desc);
                        break;
                    case ReportFileType.Pdf:
                        report = new PdfReport(pReport, users, sortedField, sort == ReportSortDirection.Desc, null);
                        break;
                    case ReportFileType.Csv:
                        report = new CsvReport(pReport, users, sortedField, sort == ReportSortDirection.Desc);
                        break;
                }
            }
            else
            {
                // The stopwatch is restarted before decryption, so each extra log line reports
                // only its own step's duration.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                
                if (extraLogging)
                {
                    Logger.System("Generate").Info("ReportExtraLogging. GetRecordsForReport start");
                }
                List<IRecord> records = DataBase.RecordFactory.GetRecordsForReport(reportFilter, timespan, sortBy, sort, 0);
                if (extraLogging)
                {
                    Logger.System("Generate").Info("ReportExtraLogging. " + records.Count + " records found. GetRecordsForReport finished in " + stopwatch.ElapsedMilliseconds + " ms");
                }
                else
                {
                    Logger.System("Generate").Info(records.Count + " records found");
                }

                // Decryption or masking runs only for a non-empty password; otherwise the records
                // are rendered as GetRecordsForReport returned them.
                if (!string.IsNullOrEmpty(encryptPassword))
                {
                    stopwatch.Restart();
                    if (extraLogging)
                    {
                        Logger.System("Generate").Info("ReportExtraLogging. HandleEncrypting start");
                    }
                    records = HandleEncrypting(records, encryptPassword);
                    if (extraLogging)
                    {
                        Logger.System("Generate").Info("ReportExtraLogging. HandleEncrypting finished in " + stopwatch.ElapsedMilliseconds + " ms");
                    }
                }

                switch (Type)
                {
                    default:
                        report = new HtmlReport(pReport, records, sortedField, sort == ReportSortDirection.Desc);
                        break;
                    case ReportFileType.Pdf:
                        report = new PdfReport(pReport, records, sortedField, sort == ReportSortDirection.Desc, null);
                        break;
                    case ReportFileType.Csv:
                        report = new CsvReport(pReport, records, sortedField, sort == ReportSortDirection.Desc);
                        break;
                }
            }

            // Balance reports show only the generation date. The 'all' text is used when either
            // bound is unbounded; for the All template, From is DateTime.MinValue, which selects
            // it. Otherwise the caption shows the first and last day of the period, then the
            // generation date.
            if (pReport.Category == ReportCategory.Balance || pReport.isBalance)
            {
                captionSummary = string.Format(Text.GetText("report.caption.info.balance", Config.Language), DateTimeTools.ToDateString(DateTime.Now));
            }
            else if (startDate == DateTime.MinValue || endDate == DateTime.MaxValue)
            {
                captionSummary = string.Format(Text.GetText("report.caption.info.timespan.all", Config.Language), DateTimeTools.ToDateString(DateTime.Now));
            }
            else
            {
                captionSummary = string.Format(Text.GetText("report.caption.info", Config.Language), DateTimeTools.ToDateString(startDate), DateTimeTools.ToDateString(endDate), DateTimeTools.ToDateString(DateTime.Now));
            }

            // In cloud mode, Subproject is removed and a missing field list becomes an empty one.
            // Outside cloud mode, the filter's list is passed through unchanged, null included.
            adminFields = new List<ReportField>();
            if (reportFilter.ReportFields != null)
            {
                adminFields = reportFilter.ReportFields.Where(x => !x.Equals(ReportField.Subproject)).ToList();
            }
            return report.CreateFile(title, captionSummary, App.Config.CloudMode ? adminFields : reportFilter.ReportFields, proVersion);
        }

        /// <summary>
        /// Builds the title. Eco is checked before balance, so a report flagged as both gets the
        /// eco title. Otherwise Unused grouping fields are dropped, and so is Project unless the
        /// install is pro or the product is named 'MOPS'. For example, Device, Project, Unused on a
        /// non-pro install leaves only Device, giving the one-field caption with the text under
        /// 'report.section.groupby.field.device'. With no fields left, the protocol title is used.
        /// </summary>
        private string CreateCaption()
        {
            IReport pReport = Report as IReport;
            List<ReportField> groupedFields = new List<ReportField>();
            List<ReportField> noFields = new List<ReportField> { pReport.GroupByFirst, pReport.GroupBySecond, pReport.GroupByThird };
            if (pReport.Category == ReportCategory.Eco || pReport.isEco)
            {
                return Text.GetText("report.reports.category.eco", Config.Language);
            }
            if (pReport.Category == ReportCategory.Balance || pReport.isBalance)
            {
                return Text.GetText("report.reports.category.balance", Config.Language);
            }
            foreach(var noField in noFields)
            {
                if (noField == ReportField.Unused)
                {
                    continue;
                }
                if (quaravan.Core.App.Installation.ProVersion || noField != ReportField.Project || ApplicationInfo.Product.Name == "MOPS")
                {
                    // Duplicates are skipped, so the same field twice plus one other gives the
                    // two-field caption.
                    if (!groupedFields.Contains(noField))
                    {
                        groupedFields.Add(noField);
                    }
                }
            }
            switch (groupedFields.Count)
            {
                case 3:
                    return String.Format(Text.GetText("report.caption.groupby.3", Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[0].ToString().ToLowerInvariant(), Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[1].ToString().ToLowerInvariant(), Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[2].ToString().ToLowerInvariant(), Config.Language));
                case 2:
                    return String.Format(Text.GetText("report.caption.groupby.2", Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[0].ToString().ToLowerInvariant(), Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[1].ToString().ToLowerInvariant(), Config.Language));
                case 1:
                    return String.Format(Text.GetText("report.caption.groupby.1", Config.Language), Text.GetText("report.section.groupby.field." + groupedFields[0].ToString().ToLowerInvariant(), Config.Language));
                default:
                    return Text.GetText("report.section.groupby.protocol", Config.Language);
            }
        }

        /// <summary>
        /// Turns the filter into indented log lines. The first line always shows the period as
        /// yyyy-MM-dd and the job types. Further lines appear only for non-empty lists, and for
        /// colour or duplex settings other than None.
        /// </summary>
        private static List<string> LoggingFilter(IReportFilter filter, DateTime startDate, DateTime endDate)
        {
            List<string> loggingDetails = new List<string>();
            loggingDetails.Add(String.Format(" filter: from {0} to {1}; types: '{2}';", startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"), String.Join("', '", filter.JobTypes)));
            if (filter.Users.Count > 0)
            {
                loggingDetails.Add(String.Format("         users: '{0}';", String.Join("', '", filter.Users)));
            }
            if (filter.UserNames.Count > 0)
            {
                loggingDetails.Add(String.Format("         usernames: '{0}';", String.Join("', '", filter.UserNames)));
            }
            if (filter.Departments.Count > 0)
            {
                loggingDetails.Add(String.Format("         departments: '{0}';", String.Join("', '", filter.Departments)));
            }
            if (filter.DepartmentNames.Count > 0)
            {
                loggingDetails.Add(String.Format("         department names: '{0}';", String.Join("', '", filter.DepartmentNames)));
            }
            if (filter.Devices.Count > 0)
            {
                loggingDetails.Add(String.Format("         devices: '{0}';", String.Join("', '", filter.Devices)));
            }
            if (filter.DeviceNames.Count > 0)
            {
                loggingDetails.Add(String.Format("         device names: '{0}';", String.Join("', '", filter.DeviceNames)));
            }
            if (filter.Projects.Count > 0)
            {
                loggingDetails.Add(String.Format("         projects: '{0}';", String.Join("', '", filter.Projects)));
            }
            if (filter.ProjectNames.Count > 0)
            {
                loggingDetails.Add(String.Format("         project names: '{0}';", String.Join("', '", filter.ProjectNames)));
            }
            if (filter.Formats.Count > 0)
            {
                loggingDetails.Add(String.Format("         formats: '{0}';", String.Join("', '", filter.Formats)));
            }
            if (filter.ColorUsage != ReportFilterColor.None)
            {
                loggingDetails.Add(String.Format("         color: '{0}';", filter.ColorUsage));
            }
            if (filter.Duplex != ReportFilterDuplex.None)
            {
                loggingDetails.Add(String.Format("         duplex: '{0}';", filter.Duplex));
            }
            return loggingDetails;
        }

        #endregion
    }
}
