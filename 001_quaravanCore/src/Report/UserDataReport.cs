/*
 * Exports data for a given list of users to an HTML, PDF or CSV file in the report directory, and
 * each export returns the path of the file. Callers pass user OIDs and a list of field keys. The
 * PDF and CSV exports treat an empty key list as every field, and GetColWidthsAndTitles builds the
 * matching localized headers in a fixed field order that their row code repeats. Users whose OID
 * does not resolve are skipped in all three formats. PDF and CSV log exceptions and still return
 * the path, whereas HTML lets exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using iTextSharp.text;
using iTextSharp.text.pdf;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Report
{
    internal sealed class UserDataReport
    {
        /// <summary>
        /// The language is read from Config once, when the report object is created, and is used
        /// for most localized texts. A few lines read Config.Language directly instead.
        /// </summary>
        private Lang language = Config.Language;

        #region Common

        /// <summary>
        /// Columns and their order follow columnsFilter exactly as given, unlike the PDF and CSV
        /// exports, which use a fixed order. An empty filter gives no header cells and empty rows.
        /// </summary>
        public string CreateHtml(List<OID> userOids, List<string> columnsFilter)
        {
            var template =
                "\r\n<?xml version='1.0' encoding='UTF-8'?>\r\n<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>\r\n<html xmlns='http://www.w3.org/1999/xhtml'>\r\n    <head>\r\n        <title>{%TITLE%}</title>\r\n        <meta http-equiv='Content-Type' content='text/html; charset=UTF-8' />\r\n        <meta http-equiv='Cache-Control' content='no-cache' />\r\n        <meta http-equiv='pragma' content='no-cache' />\r\n        <style>\r\n            body {\r\n                font-family: verdana, helvetica, arial, sans-serif;\r\n                font-size: 0.8em;\r\n            }\r\n            table {\r\n                text-align: center;\r\n            }\r\n            th {\r\n                padding: 2px 25px;\r\n                border: 1px solid white;\r\n            }\r\n            td {\r\n                padding: 7px 25px;\r\n                border-bottom: 1px solid grey;\r\n            }\r\n            tr.group, tr.summary {\r\n                font-size: 1.0em;\r\n                font-weight: bold;\r\n            }\r\n            tr.group td {\r\n                padding-top: 12px;\r\n            }\r\n            tr.summary td {\r\n                border-bottom: 2px double black;\r\n            }\r\n            tr.global_summary td {\r\n                font-size: 1.2em;\r\n                font-weight: bold;\r\n                padding-top: 20px;\r\n                border: none;\r\n            }\r\n        </style>\r\n    </head>\r\n    <link rel='icon' type = 'image/png' href = {%ICON%} >\r\n    <body>\r\n        <h3>{%CAPTION%}</h3>\r\n        <div>{%INFO%}</div>\r\n        <p>{%CONTENT%}</p>\r\n    </body>\r\n</html>";

            template = template.Replace("{%TITLE%}", ApplicationInfo.Product.DisplayName);
            template = template.Replace("{%CAPTION%}", Text.GetText("userdata.export.caption", language));

            // For a product name that matches no case, the {%ICON%} placeholder is left as literal
            // text in the page.
            switch (ApplicationInfo.Product.Name)
            {
                case "MOPS":
                    template = template.Replace("{%ICON%}", "../../favicon_mops.ico");
                    break;
                case "talleZo":
                    template = template.Replace("{%ICON%}", "../../favicon_tallezo.ico");
                    break;
                case "bririTo":
                    template = template.Replace("{%ICON%}", "../../favicon.ico");
                    break;
            }

            // The info text is a localized format string; today's date fills its first argument.
            template = template.Replace("{%INFO%}", string.Format(Text.GetText("report.caption.info.timespan.all", Config.Language), DateTimeTools.ToDateString(DateTime.Now)));
            template = template.Replace("{%CONTENT%}", CreateHtmlDocument(userOids, columnsFilter));

            var fileName = GetFileName("htm");
            File.WriteAllText(fileName, template, Encoding.UTF8);

            return fileName;
        }

        #endregion

        #region Html

        /// <summary>
        /// Builds the grey header row from the field keys, then appends one row per user that
        /// FindByOID resolves. Unresolved OIDs add nothing.
        /// </summary>
        private string CreateHtmlDocument(List<OID> userOids, List<string> fields)
        {
            var table = new StringBuilder();
            table.Append(@"<table cellspacing='0' cellpadding='1'>");
            table.Append(@"<tr style='color: white; background-color: grey;'>");

            // The title key is lower-cased, but the row switch matches field names
            // case-sensitively. A mixed-case name therefore gets a title but only &nbsp; cells.
            fields.ForEach(field => table.AppendFormat("<th>{0}</th>",
                Text.GetText("userdata.table.title." + field.ToString().ToLower(), language)));

            table.Append(@"</tr>");
            IUser user = null;
            foreach (var userOid in userOids)
            {
                user = DataBase.UserFactory.FindByOID(userOid);
                if (user != null)
                    table.Append(CreateUserDataReportRow(user, fields));
            }
            table.Append(@"</table>");

            return table.ToString();
        }

        /// <summary>
        /// Emits one cell per field in the same order as the header, so every row has as many cells
        /// as there are titles. String values pass through HtmlText; the localized yes/no texts are
        /// inserted as they are.
        /// </summary>
        private string CreateUserDataReportRow(IUser user, List<string> fields)
        {
            var userContent = new StringBuilder();

            userContent.Append(@"<tr>");
            foreach (var field in fields)
            {
                switch (field)
                {
                    case "created":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.Created.ToString()));
                        break;
                    case "username":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.Name));
                        break;
                    case "fullname":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.Fullname));
                        break;
                    case "upn":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.UserPrincipalName));
                        break;
                    case "domain":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.Login.DomainName));
                        break;
                    case "is_activated":
                        userContent.AppendFormat("<td>{0}</td>",
                            user.IsActivated
                                ? Text.GetText("userdata.export.yes", language)
                                : Text.GetText("userdata.export.no", language));
                        break;
                    case "pin":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.Pin));
                        break;
                    case "alias":
                        userContent.AppendFormat("<td>{0}</td>",
                            HtmlText(user.Aliases.Any() ? user.Aliases.FirstOrDefault() : ""));
                        break;
                    case "card_id":
                        userContent.AppendFormat("<td>{0}</td>",
                            HtmlText(user.CardNumbers.Any()
                                ? user.CardNumbers.Select(cardNumber => cardNumber.Card).FirstOrDefault().ToString()
                                : ""));
                        break;
                    case "email":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.PrimaryEmail));
                        break;
                    case "department":
                        userContent.AppendFormat("<td>{0}</td>", HtmlText(user.DepartmentName));
                        break;
                    default:
                        userContent.Append(@"<td>&nbsp;</td>");
                        break;
                }
            }
            userContent.Append(@"</tr>");

            return userContent.ToString();
        }

        private static string HtmlText(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value);
        }

        #endregion

        #region PDF

        /// <summary>
        /// Builds a landscape A4 document with 10 mm margins. Every page repeats the caption, the
        /// date line, the table header row and a page-number footer, and holds up to 30 user slots.
        /// </summary>
        public string CreatePdf(List<OID> userOids, List<string> columnsFilter)
        {
            var pdfFile = this.GetFileName("pdf");

            var margin = iTextSharp.text.Utilities.MillimetersToPoints(Convert.ToSingle(10));
            var doc = new Document(PageSize.A4.Rotate(), margin, margin, margin, margin);
            try
            {
                Font fHeader = new Font(Font.HELVETICA, 14, Font.BOLDITALIC);
                Font fFooter = new Font(Font.HELVETICA, 10, Font.ITALIC);
                Font fHeaderTable = new Font(Font.HELVETICA, 12, Font.NORMAL, BaseColor.White);
                Font fTable = new Font(Font.HELVETICA, 10, Font.NORMAL);

                List<float> colWidths;
                List<string> columns;
                // With includeIndex set to true, the "№" column (weight 6) comes first. The widths
                // and titles then line up with the cells added per row: the index cell first, then
                // the selected fields in the same fixed order.
                this.GetColWidthsAndTitles(columnsFilter, out colWidths, out columns, true);

                PdfWriter w = PdfWriter.GetInstance(doc, new FileStream(pdfFile, FileMode.Create));
                w.SetFullCompression();
                // CloseStream makes the writer close the FileStream when the document is closed.
                w.CloseStream = true;

                doc.Open();

                int pageIndex = 1;
                int i = 0;
                // The do-while always emits at least one page, so an empty user list still gives a
                // page with the caption and header row only.
                do
                {
                    doc.NewPage();

                    #region Caption

                    var header = new PdfDiv
                    {
                        PaddingBottom = 7.0f
                    };
                    header.AddElement(new Chunk(Text.GetText("userdata.export.caption", this.language), fHeader));
                    doc.Add(header);

                    var info = new PdfDiv
                    {
                        PaddingBottom = 7.0f
                    };

                    info.AddElement(new Chunk(string.Format(Text.GetText("report.caption.info.timespan.all", Config.Language), DateTimeTools.ToDateString(DateTime.Now))));
                    doc.Add(info);
                    #endregion

                    #region Content

                    var table = new PdfPTable(columns.Count)
                    {
                        WidthPercentage = 100
                    };
                    table.SetWidths(colWidths.ToArray());

                    foreach (var column in columns)
                    {
                        PdfPCell cell = new PdfPCell
                        {
                            BackgroundColor = BaseColor.DarkGray,
                            VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                            Padding = 5.0f,
                            Phrase = new Phrase(column, fHeaderTable)
                        };

                        table.AddCell(cell);
                    }

                    // j counts slots on the current page, and i indexes userOids across all pages.
                    // Both advance even when a user is not found, so a page can show fewer than 30
                    // rows. With 65 OIDs, page 1 covers i 0–29, page 2 covers 30–59 and page 3
                    // covers 60–64.
                    for (int j = 0; j < 30 && i < userOids.Count; j++, i++)
                    {
                        var user = DataBase.UserFactory.FindByOID(userOids[i]);
                        if (user == null) continue;

                        // The index cell shows the position in userOids plus one, so the numbering
                        // skips wherever a user was not found.
                        table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase((i + 1).ToString(), fTable) });

                        // Each condition here mirrors the one in GetColWidthsAndTitles. The
                        // table's column count comes from that list, so the two must stay in step,
                        // or cells shift into the wrong columns and onto wrong rows.
                        if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(user.Created.ToString(), fTable) });

                        if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.Name, fTable) });

                        if (columnsFilter.Contains("fullname") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.Fullname, fTable) });

                        if (columnsFilter.Contains("upn") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.UserPrincipalName, fTable) });

                        if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(user.Login.DomainName, fTable) });

                        if (columnsFilter.Contains("is_activated") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.IsActivated ? Text.GetText("userdata.export.yes", language) : Text.GetText("userdata.export.no", language), fTable) });

                        if (columnsFilter.Contains("pin") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.Pin, fTable) });

                        if (columnsFilter.Contains("alias") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(user.Aliases.Any() ? user.Aliases.FirstOrDefault() : "", fTable) });

                        if (columnsFilter.Contains("card_id") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(user.CardNumbers.Any() ? user.CardNumbers.Select(cardNumber => cardNumber.Card).FirstOrDefault().ToString() : "", fTable) });

                        if (columnsFilter.Contains("email") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.PrimaryEmail, fTable) });

                        if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
                            table.AddCell(new PdfPCell { Phrase = new Phrase(user.DepartmentName, fTable) });
                    }

                    doc.Add(table);
                    #endregion

                    #region Footer

                    var footer = new PdfDiv
                    {
                        PaddingTop = 10.0f,
                        Float = PdfDiv.FloatType.RIGHT
                    };
                    // The localized footer format receives the 1-based page counter as its first
                    // argument.
                    footer.AddElement(new Chunk(string.Format(Text.GetText("userdata.export.page.number", this.language), pageIndex), fFooter));
                    doc.Add(footer);
                    #endregion

                    pageIndex++;
                } while (i < userOids.Count);

                doc?.Close();
            }
            catch (Exception exception)
            {
                Logger.Management().Error(exception);
            }
            return pdfFile;
        }


        #endregion

        #region CSV

        /// <summary>
        /// Writes a semicolon-separated file with every value in double quotes. The header line
        /// holds the localized titles without the index column, followed by one line per resolved
        /// user.
        /// </summary>
        public string CreateCsv(List<OID> userOids, List<string> columnsFilter)
        {
            var fileName = GetFileName("csv");
            var stringBuilder = new StringBuilder();
            try
            {
                List<string> columns;
                List<float> colWidths;

                this.GetColWidthsAndTitles(columnsFilter, out colWidths, out columns, false);

                // One placeholder line serves the header and every row. It expects exactly
                // columns.Count values, which the per-field conditions below supply by mirroring
                // GetColWidthsAndTitles.
                var placeHolderLine = CreatePlaceholderLine(columns);

                stringBuilder.AppendFormat(placeHolderLine, columns.ToArray());
                stringBuilder.AppendLine();

                IUser user = null;

                foreach (var userOid in userOids)
                {
                    user = DataBase.UserFactory.FindByOID(userOid);
                    if (user != null)
                    {
                        var userCsv = new List<string>();

                        if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Created.ToString());

                        if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Name);

                        if (columnsFilter.Contains("fullname") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Fullname);

                        if (columnsFilter.Contains("upn") || columnsFilter.Count <= 0)
                            userCsv.Add(user.UserPrincipalName);

                        if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Login.DomainName);

                        if (columnsFilter.Contains("is_activated") || columnsFilter.Count <= 0)
                            userCsv.Add(user.IsActivated ? Text.GetText("userdata.export.yes", language) : Text.GetText("userdata.export.no", language));

                        if (columnsFilter.Contains("pin") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Pin);

                        if (columnsFilter.Contains("alias") || columnsFilter.Count <= 0)
                            userCsv.Add(user.Aliases.Any() ? user.Aliases.FirstOrDefault() : "");

                        if (columnsFilter.Contains("card_id") || columnsFilter.Count <= 0)
                            userCsv.Add(user.CardNumbers.Any() ? user.CardNumbers.Select(cardNumber => cardNumber.Card).FirstOrDefault().ToString() : "");

                        if (columnsFilter.Contains("email") || columnsFilter.Count <= 0)
                            userCsv.Add(user.PrimaryEmail);

                        if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
                            userCsv.Add(user.DepartmentName);

                        // Values are passed as format arguments, so braces inside them are written
                        // literally and are not parsed as format items.
                        stringBuilder.AppendFormat(placeHolderLine, userCsv.ToArray());
                        stringBuilder.AppendLine();
                    }
                }

                // The file is written only once all rows are built, so if an exception occurs
                // earlier, no file is written but the path is still returned.
                File.WriteAllText(fileName, stringBuilder.ToString(), Encoding.UTF8);
            }
            catch (Exception exception)
            {
                Logger.Management().Error(exception);
            }
            return fileName;
        }
        #endregion

        /// <summary>
        /// Builds a composite format string with one quoted placeholder per column. For three
        /// columns the result is "{0}";"{1}";"{2}", with no trailing separator.
        /// </summary>
        private string CreatePlaceholderLine(List<string> columns)
        {
            var stringBuilder = new StringBuilder();
            for (int i = 0; i < columns.Count; i++)
            {
                stringBuilder.Append("\"{" + i + "}\"");
                if (i < columns.Count - 1)
                    stringBuilder.Append(";");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Fills two parallel lists, relative widths and localized titles, in a fixed field order;
        /// an empty filter selects every field. PdfPTable.SetWidths uses the widths as weights
        /// across the full page width. For example, the index column plus username and email gives
        /// weights 6, 30 and 23, which is about 10%, 51% and 39% of the width.
        /// </summary>
        private void GetColWidthsAndTitles(List<string> columnsFilter, out List<float> colWidths, out List<string> columns, bool includeIndex)
        {
            colWidths = new List<float>();
            columns = new List<string>();

            if (includeIndex)
            {
                colWidths.Add(6.0f);
                columns.Add("№");
            }

            if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
            {
                colWidths.Add(30.0f);
                columns.Add(Text.GetText("userdata.table.title.created", language));
            }

            if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
            {
                colWidths.Add(30.0f);
                columns.Add(Text.GetText("userdata.table.title.username", language));
            }

            if (columnsFilter.Contains("fullname") || columnsFilter.Count <= 0)
            {
                colWidths.Add(30.0f);
                columns.Add(Text.GetText("userdata.table.title.fullname", language));
            }

            if (columnsFilter.Contains("upn") || columnsFilter.Count <= 0)
            {
                colWidths.Add(15.0f);
                columns.Add(Text.GetText("userdata.table.title.upn", language));
            }

            if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
            {
                colWidths.Add(20.0f);
                columns.Add(Text.GetText("userdata.table.title.domain", language));
            }

            if (columnsFilter.Contains("is_activated") || columnsFilter.Count <= 0)
            {
                colWidths.Add(19.0f);
                columns.Add(Text.GetText("userdata.table.title.is_activated", language));
            }

            if (columnsFilter.Contains("pin") || columnsFilter.Count <= 0)
            {
                colWidths.Add(13.0f);
                columns.Add(Text.GetText("userdata.table.title.pin", language));
            }

            if (columnsFilter.Contains("alias") || columnsFilter.Count <= 0)
            {
                colWidths.Add(13.0f);
                columns.Add(Text.GetText("userdata.table.title.alias", language));
            }

            if (columnsFilter.Contains("card_id") || columnsFilter.Count <= 0)
            {
                colWidths.Add(23.0f);
                columns.Add(Text.GetText("userdata.table.title.card_id", language));
            }

            if (columnsFilter.Contains("email") || columnsFilter.Count <= 0)
            {
                colWidths.Add(23.0f);
                columns.Add(Text.GetText("userdata.table.title.email", language));
            }

            if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
            {
                colWidths.Add(23.0f);
                columns.Add(Text.GetText("userdata.table.title.department", language));
            }
        }


        /// <summary>
        /// The name joins the report prefix, today's date as yyyy.MM.dd and a random number from
        /// 1000 to 9998, since the upper bound of Next is exclusive. The report directory is
        /// created on first use.
        /// </summary>
        private string GetFileName(string extension)
        {
            string fileName = string.Format("{0}_user_data_{1}_{2}.{3}", Common.ReportFilePrefix, DateTime.Now.ToString("yyyy.MM.dd"), new Random().Next(1000, 9999), extension);

            string directoryName = Application.ReportDirectory;
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            return Path.Combine(directoryName, fileName);
        }
    }
}
