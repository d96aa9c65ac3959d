/*
 * Shared base for report writers: it holds the report definition, its records or users, the sort
 * settings and the language and currency settings. Both constructors build a map from user name to
 * full name out of every user in the database, which group titles use for display. GroupAndAppend
 * splits the records into up to three nested levels by the report's GroupByFirst, GroupBySecond
 * and GroupByThird fields, orders each level by key, and hands every innermost group with its
 * joined title to the caller's row builder and appender. GetFileName picks an unused report path,
 * and GetPageCount and GetEcoPageCount count pages of a record by colour type.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace quaravan.Core.Report
{
    abstract class ReportBase
    {
        /// <summary>
        /// Defaults to the application report directory; GetFileName reads it on each call and
        /// creates the folder if it is missing.
        /// </summary>
        public static string ReportSubDirectory { get; set; } = Application.ReportDirectory;

        /// <summary>
        /// Set only by the records constructor; GroupAndAppend groups this list.
        /// </summary>
        private List<IRecord> records;
        private List<IUser> users;
        protected IReport report;
        /// <summary>
        /// Compared with each grouping field in GroupAndOrderBy; only a level whose field equals
        /// sortBy can be ordered descending.
        /// </summary>
        private ReportField sortBy = ReportField.RecordTime;
        private bool desc;
        protected Lang language = Config.Language;
        protected bool currencyFormatUsage = Config.CurrencyFormatUsage;
        protected string currencySymbol = Config.CurrencySymbol;
        /// <summary>
        /// Filled by the constructors with user name to full name, and used for Username group
        /// titles.
        /// </summary>
        protected Dictionary<string, string> userFullnames = new Dictionary<string, string>();

        /// <summary>
        /// Loads every user from the database to fill userFullnames. Users with an empty full name
        /// are skipped, so their titles show the plain user name. If two users share a name, the
        /// first is kept and a warning is logged.
        /// </summary>
        public ReportBase(IReport report, List<IRecord> records, ReportField sortBy, bool desc)
        {
            this.report = report;
            this.records = records;
            this.sortBy = sortBy;
            this.desc = desc;

            IUser user = null;

            foreach (OID item in Core.DB.DataBase.UserFactory.GetAllOids())
            {
                user = Core.DB.DataBase.UserFactory.FindByOID(item);

                if (user != null && !string.IsNullOrEmpty(user.Fullname))
                {
                    if (!userFullnames.ContainsKey(user.Name))
                    {
                        userFullnames.Add(user.Name, user.Fullname);
                    }
                    else
                    {
                        Logger.General().Warning(user.Name, "A user with the same name has already been added. There are 2 users in the database with the same name");
                    }
                }
            }
        }

        /// <summary>
        /// Same user-name lookup as the records constructor, but it stores a user list and leaves
        /// records unset.
        /// </summary>
        public ReportBase(IReport report, List<IUser> users, ReportField sortBy, bool desc)
        {
            this.report = report;
            this.users = users;
            this.sortBy = sortBy;
            this.desc = desc;

            IUser user = null;

            foreach (OID item in Core.DB.DataBase.UserFactory.GetAllOids())
            {
                user = Core.DB.DataBase.UserFactory.FindByOID(item);

                if (user != null && !string.IsNullOrEmpty(user.Fullname))
                {
                    if (!userFullnames.ContainsKey(user.Name))
                    {
                        userFullnames.Add(user.Name, user.Fullname);
                    }
                    else
                    {
                        Logger.General().Warning(user.Name, "A user with the same name has already been added. There are 2 users in the database with the same name");
                    }
                }
            }
        }

        public abstract FileInfo CreateFile(string caption, string infoLine, List<ReportField> reportFields, bool proVersion);

        /// <summary>
        /// Builds names of the form prefix_yyyy.MM.dd_hash.extension, where the hash is an MD5 of
        /// the current time, a counter and a random number, with the dashes removed. It returns the
        /// first path that does not exist yet. It only chooses the name and does not create the
        /// file.
        /// </summary>
        public static FileInfo GetFileName(string extension)
        {
            long id = 0;

            // max attempts: long.MaxValue
            while (true)
            {
                Random r = RandomProvider.GetThreadRandom();
                String raw = Tools.ConvertToMD5(DateTime.Now.ToString() + id.ToString() + r.Next(100, 99999).ToString()).Replace("-", "");
                string fileName = String.Format("{0}_{1}_{2}.{3}", ToolBox.Misc.Common.ReportFilePrefix, DateTime.Now.ToString("yyyy.MM.dd"), raw, extension);
                string reportDirectory = ReportSubDirectory;

                if (!Directory.Exists(reportDirectory))
                {
                    Directory.CreateDirectory(reportDirectory);
                }

                FileInfo fileInfo = new FileInfo(Path.Combine(reportDirectory, fileName));

                // The file doesn't exists yet and can be used.
                if (!fileInfo.Exists)
                {
                    return fileInfo;
                }

                // Be paranoic and avoid endless loop...
                if (id == long.MaxValue)
                {
                    throw new Exception("Cannot generate new file name");
                }

                // Bumping the counter changes the hashed input, so the next attempt gets a
                // different name even within the same clock tick.
                ++id;
            }
        }

        /// <summary>
        /// Scan and fax records report their page totals for every colour type except Color and
        /// ErasableBlue, and copy records always count 0. For other records the print pages are
        /// summed. FullColor, TwinColor and MonoColor modes count as Color, and ErasableBlue is
        /// counted only on its own. For example, prints of 3 FullColor pages and 2 ErasableBlue
        /// pages give All 5, Color 3, Mono 0 and ErasableBlue 2.
        /// </summary>
        protected int GetPageCount(IRecord record, ColorType color)
        {
            var colorModes = new List<RecordColorMode> { RecordColorMode.FullColor, RecordColorMode.TwinColor, RecordColorMode.MonoColor };

            if (record.Type == RecordType.Scan)
            {
                return (color == ColorType.ErasableBlue || color == ColorType.Color) ? 0 : record.ScanPages;
            }
            else if (record.Type == RecordType.Fax)
            {
                return (color == ColorType.ErasableBlue || color == ColorType.Color) ? 0 : record.FaxPages;
            }
            else if (record.Type == RecordType.Copy)
            {
                return 0;
            }

            else if (color == ColorType.All)
            {
                return record.Prints.Sum(print => print.Pages);
            }
            else if (color == ColorType.Color)
            {
                return record.Prints.Sum(print => colorModes.Contains(print.ColorMode) ? print.Pages : 0);
            }
            else if (color == ColorType.Mono)
            {
                return record.Prints.Sum(print => colorModes.Contains(print.ColorMode) || print.ColorMode == RecordColorMode.ErasableBlue ? 0 : print.Pages);
            }
            else if (color == ColorType.ErasableBlue)
            {
                return record.Prints.Sum(print => print.ColorMode == RecordColorMode.ErasableBlue ? print.Pages : 0);
            }
            return 0;
        }

        /// <summary>
        /// Counts only copy records; every other record type gives 0. For each colour type handled,
        /// the first print in Prints decides the result, because every branch returns. The colour
        /// matching follows GetPageCount.
        /// </summary>
        protected int GetEcoPageCount(IRecord record, ColorType color, bool duplex)
        {
            var colorModes = new List<RecordColorMode> { RecordColorMode.FullColor, RecordColorMode.TwinColor, RecordColorMode.MonoColor };
            if (record.Type == RecordType.Copy)
            {
                foreach (var print in record.Prints)
                {
                    if (color == ColorType.All)
                    {
                        // For All, the record's EcoPages is returned as is, whatever the duplex
                        // flag.
                        return record.EcoPages;
                    }
                    else if (color == ColorType.Color && !duplex)
                    {
                        return colorModes.Contains(print.ColorMode) && !print.Duplex ? print.Pages : 0;
                    }
                    else if (color == ColorType.Mono && !duplex)
                    {

                        return !colorModes.Contains(print.ColorMode) && print.ColorMode != RecordColorMode.ErasableBlue && !print.Duplex ? print.Pages : 0;
                    }
                    else if (color == ColorType.Color)
                    {
                        // A duplex print of a single page counts as 1; longer duplex prints use
                        // the record's EcoPages. For example, a 1-page duplex colour print gives
                        // 1, and a 4-page one gives EcoPages.
                        if (duplex) { return colorModes.Contains(print.ColorMode) && print.Duplex ? print.Pages == 1 ? 1 : record.EcoPages : 0; }
                    }
                    else if (color == ColorType.Mono)
                    {
                        if (duplex) { return !colorModes.Contains(print.ColorMode) && print.ColorMode != RecordColorMode.ErasableBlue && print.Duplex ? print.Pages == 1 ? 1 : record.EcoPages : 0; }
                    }
                    else if (color == ColorType.ErasableBlue)
                    {
                        if (duplex) { return print.ColorMode == RecordColorMode.ErasableBlue && print.Duplex ? print.Pages == 1 ? 1 : record.EcoPages : 0; }
                    }
                    if (color == ColorType.ErasableBlue && !duplex)
                    {
                        return print.ColorMode == RecordColorMode.ErasableBlue && !print.Duplex ? print.Pages : 0;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// createRowFunc receives the innermost group and its title, and appendAction receives the
        /// row it built. Second and third levels are used only when those grouping fields are not
        /// Unused. Titles of the levels are joined with " - ".
        /// </summary>
        protected void GroupAndAppend<T>(Func<IGrouping<string, IRecord>, string, T> createRowFunc, Action<T> appendAction)
        {
            //Flag variable, which enables some more extra logging
            bool extraLoggingFlag = Config.ReportExtraLogging;

            var sw = new Stopwatch();

            // The stopwatch is started only when extra logging is enabled in config.
            if (extraLoggingFlag)
            {
                sw.Start();
                Logger.System().Info($"ReportExtraLogging. GroupAndAppend started");
            }


            foreach (var sortResult in GroupAndOrderBy(records, report.GroupByFirst))
            {
                if (report.GroupBySecond != ReportField.Unused)
                {
                    foreach (var firstGroup in GroupAndOrderBy(sortResult.ToList(), report.GroupBySecond))
                    {
                        if (report.GroupByThird != ReportField.Unused)
                        {
                            foreach (var secondGroup in GroupAndOrderBy(firstGroup.ToList(), report.GroupByThird))
                            {
                                string groupTitle = $"{FormatGroupingTitleValue(report.GroupByFirst, sortResult.Key)} - {FormatGroupingTitleValue(report.GroupBySecond, firstGroup.Key)} - {FormatGroupingTitleValue(report.GroupByThird, secondGroup.Key)}";
                                appendAction(createRowFunc(secondGroup, groupTitle));
                            }
                        }
                        else
                        {
                            string groupTitle = $"{FormatGroupingTitleValue(report.GroupByFirst, sortResult.Key)} - {FormatGroupingTitleValue(report.GroupBySecond, firstGroup.Key)}";
                            appendAction(createRowFunc(firstGroup, groupTitle));
                        }
                    }
                }
                else
                {
                    string groupTitle = FormatGroupingTitleValue(report.GroupByFirst, sortResult.Key);
                    appendAction(createRowFunc(sortResult, groupTitle));
                }
            }

            if (extraLoggingFlag)
            {
                sw.Start();
                Logger.System().Info($"ReportExtraLogging. GroupAndAppend finished in " + sw.ElapsedMilliseconds.ToString() + " ms");
            }
        }

        /// <summary>
        /// Groups by the key of the chosen field and orders the groups by that string key. It
        /// orders descending only when this field is also the sort field and desc is set; all other
        /// levels go ascending.
        /// </summary>
        private IEnumerable<IGrouping<string, IRecord>> GroupAndOrderBy(List<IRecord> recs, ReportField groupBy)
        {
            var groupings = recs.GroupBy(GetGroupingFunc(groupBy));

            return sortBy == groupBy && desc == true ? groupings.OrderByDescending(group => group.Key) : groupings.OrderBy(group => group.Key);
        }

        /// <summary>
        /// Fields not listed here map every record to an empty key, so they form one single group.
        /// </summary>
        private Func<IRecord, string> GetGroupingFunc(ReportField field)
        {
            switch (field)
            {
                case ReportField.Username: return rec => rec.UserName;
                case ReportField.Department: return rec => rec.Department;
                case ReportField.Device: return rec => rec.Device;
                case ReportField.Project: return rec => rec.Project;
                case ReportField.RecordType: return rec => rec.Type.ToString();
                // The key is the bool's ToString, "True" or "False"; FormatGroupingTitleValue
                // lowercases it into a text key such as report.group.color.true.
                case ReportField.JobColorType: return rec => rec.HasColorPages.ToString();
                default: return _ => string.Empty;
            }
        }

        private string FormatGroupingTitleValue(ReportField field, string value)
        {
            switch (field)
            {
                // Falls back to the raw user name when no full name was loaded for it.
                case ReportField.Username: return !userFullnames.ContainsKey(value) ? value : userFullnames[value];
                // An empty department or project uses the "without" text instead of filling the
                // value into a format string.
                case ReportField.Department: return !string.IsNullOrEmpty(value) ? string.Format(Core.Misc.Text.GetTextReport("report.group.department", language), value) : Core.Misc.Text.GetTextReport("report.group.department.without", language);
                case ReportField.Device: return string.Format(Core.Misc.Text.GetTextReport("report.group.device", language), value);
                case ReportField.Project: return !string.IsNullOrEmpty(value) ? string.Format(Core.Misc.Text.GetTextReport("report.group.project", language), value) : Core.Misc.Text.GetTextReport("report.group.project.without", language);
                // The lowercased record type name selects the localized text, so for example Scan
                // looks up report.group.type.scan.
                case ReportField.RecordType: return Core.Misc.Text.GetTextReport("report.group.type." + value.ToLower(), language);
                case ReportField.JobColorType: return Core.Misc.Text.GetTextReport("report.group.color." + value.ToLower(), language);
                default: return string.Empty;
            }
        }
    }
}
