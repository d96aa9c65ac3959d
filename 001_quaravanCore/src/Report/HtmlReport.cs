using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace quaravan.Core.Report
{
    /// <summary>
    /// Writes the report as one UTF-8 HTML page (also the "Excel" download): caption, info line
    /// and one table with the rows the delimited layout gives for the report's category
    /// (summarized, detailed, eco, balance or activity).
    /// </summary>
    internal sealed class HtmlReport : ReportBase
    {
        private readonly CsvReport csv;

        public HtmlReport(IReport report, List<IRecord> records, ReportField sortBy, bool desc)
            : base(report, records, sortBy, desc)
        {
            csv = new CsvReport(report, records, sortBy, desc);
        }

        public HtmlReport(IReport report, List<IUser> users, ReportField sortBy, bool desc)
            : base(report, users, sortBy, desc)
        {
            csv = new CsvReport(report, users, sortBy, desc);
        }

        public override FileInfo CreateFile(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            List<string[]> rows = CreateRows(caption, infoLine, reportFields, proVersion);

            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(caption)).Append("</title></head>\n<body>\n");
            html.Append("<h1>").Append(WebUtility.HtmlEncode(caption)).Append("</h1>\n");
            html.Append("<p>").Append(WebUtility.HtmlEncode(infoLine)).Append("</p>\n");
            html.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">\n");
            for (int i = 0; i < rows.Count; i++)
            {
                // The first row holds the column titles.
                string tag = i == 0 ? "th" : "td";
                html.Append("<tr>");
                foreach (string cell in rows[i])
                {
                    html.Append('<').Append(tag).Append('>').Append(WebUtility.HtmlEncode(cell)).Append("</").Append(tag).Append('>');
                }
                html.Append("</tr>\n");
            }
            html.Append("</table>\n</body></html>\n");

            FileInfo file = GetFileName("html");
            File.WriteAllText(file.FullName, html.ToString(), Encoding.UTF8);
            file.Refresh();
            return file;
        }

        /// <summary>
        /// The report's rows as cell texts, first row the titles. The delimited layout is written
        /// to a scratch file, read back and deleted.
        /// </summary>
        internal List<string[]> CreateRows(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            FileInfo file = csv.CreateFile(caption, infoLine, reportFields, proVersion);
            try
            {
                var rows = new List<string[]>();
                foreach (string line in File.ReadAllLines(file.FullName, Encoding.UTF8))
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    rows.Add(SplitLine(line));
                }
                return rows;
            }
            finally
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Quoted cells ("a""b" is a"b, a leading apostrophe that guards a formula sign is
        /// dropped); a line without quotes is split at the configured delimiter.
        /// </summary>
        private static string[] SplitLine(string line)
        {
            MatchCollection quoted = Regex.Matches(line, "\"((?:[^\"]|\"\")*)\"");
            if (quoted.Count == 0)
            {
                string delimiter = Config.CsvReportDelimiterSymbol == "Tab" ? "\t" : Config.CsvReportDelimiterSymbol;
                return line.TrimEnd(delimiter.ToCharArray()).Split(new[] { delimiter }, System.StringSplitOptions.None);
            }
            var cells = new string[quoted.Count];
            for (int i = 0; i < quoted.Count; i++)
            {
                string cell = quoted[i].Groups[1].Value.Replace("\"\"", "\"");
                if (cell.Length > 1 && cell[0] == '\'' && "=+-@\t\r".IndexOf(cell[1]) >= 0)
                {
                    cell = cell.Substring(1);
                }
                cells[i] = cell;
            }
            return cells;
        }
    }
}
