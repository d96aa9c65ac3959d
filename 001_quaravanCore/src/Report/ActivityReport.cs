/*
 * Builds reports of balance-change activity as PDF tables or as semicolon-separated CSV text from
 * a list of IActivity entries. GetColWidthsAndTitles fixes the column set, order and widths for a
 * column filter. Each exporter then emits cells or values under the same filter tests, so headers
 * and row data stay aligned. Rows show the requesting user's full name from the supplied map when
 * one is there, a localized type label and balances formatted with the configured currency format,
 * with the prior balance taken or rebuilt by getOldBalance. Files go to the application's report
 * directory under names from GetFileName.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace quaravan.Core.Report
{
    /// <summary>
    /// Holds no state besides the language captured at construction. Each export call builds its
    /// own fonts, tables and buffers.
    /// </summary>
    sealed class ActivityReport
    {

        /// <summary>
        /// Writes the activity pages into a Document supplied by the caller and returns that same
        /// object. It never calls Open or Close, so the caller must open the document with a writer
        /// attached beforehand and close it afterwards. It always renders every column, because it
        /// asks GetColWidthsAndTitles with an empty filter. Exceptions are logged and swallowed, so
        /// the returned document may hold only the pages written before the failure.
        /// </summary>
        public Document CreatePdfDocument(List<IActivity> entries, Map<string, string> fullnames, Document pdf,  String infoLine)
        {
            try
            {
                // Read once per call so every amount in the report uses the same currency format.
                var CurrencyFormatUsage = App.Config.CurrencyFormatUsage;
                // Fonts are 14 pt bold italic for the page title, 10 pt italic for the page
                // number, 12 pt white for the header cells on dark gray, and 10 pt plain for body
                // cells.
                var starFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 14
                    , iTextSharp.text.Font.BOLDITALIC
                );

                var pageFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.ITALIC
                );

                var hFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 12
                    , iTextSharp.text.Font.NORMAL
                    , BaseColor.White
                 );

                var cFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.NORMAL
                );

                // Red variant, used only for the amount cell of ReduceBalance entries.
                var rFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.NORMAL
                    , BaseColor.Red
                );

                List<float> w;
                List<string> columns;
                // An empty filter selects all ten columns, the index included. Their relative
                // widths sum to 186, so the index column takes 6/186 of the table width.
                this.GetColWidthsAndTitles(new List<string>(), out w, out columns);

                /* Create the content for the individual page. */
                int page = 1;
                // i indexes entries across pages and is never reset per page, so row numbers keep
                // counting. With 65 entries, page 1 shows 1–30, page 2 shows 31–60 and page 3
                // shows 61–65.
                int i = 0;
                // The do-while runs its body at least once. An empty entry list still yields one
                // page with the title, the info line, a header-only table and page number 1.
                do
                {
                    // Every page repeats the title, the info line and the header row of its own
                    // table.
                    pdf.NewPage();

                    var header = new PdfDiv
                    {
                        PaddingBottom = 7,
                    };
                    header.AddElement(new Chunk(Text.GetText("activity.export.caption", this.language), starFont));
                    pdf.Add(header);

                    // Passed by ref, so the call can change infoLine before it is printed. It runs
                    // again on every page with whatever value the previous page left.
                    String encoding = Tools.GetEncodingType(ref infoLine);
                    // Font for the info line under the title, built with the returned encoding and
                    // embedded in the document.
                    var pdfFooterInfoFont = iTextSharp.text.FontFactory.GetFont(iTextSharp.text.FontFactory.HELVETICA, encoding, true, 10f, iTextSharp.text.Font.ITALIC);
                    var caption = new PdfDiv
                    {
                        PaddingBottom = 7,
                    };
                    caption.AddElement(new Chunk(infoLine, pdfFooterInfoFont));
                    pdf.Add(caption);

                    var table = new PdfPTable(columns.Count);
                    table.WidthPercentage = 100;
                    // Widths are relative weights, and their count must equal columns.Count for
                    // SetWidths to accept them.
                    table.SetWidths((float[])w.ToArray());

                    // The header row is added as ordinary cells, one per column title, before any
                    // data cell.
                    foreach (var column in columns)
                    {
                        table.AddCell(
                            new PdfPCell
                            {
                                BackgroundColor = BaseColor.DarkGray,
                                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                                Padding = 5f,
                                Phrase = new Phrase(
                                    column,
                                    hFont
                                )
                            }
                        );
                    }

                    // At most 30 entries go on one page, and the loop stops early once entries run
                    // out. i advances together with j, so the next page resumes at the first
                    // unprinted entry.
                    for (int j = 0; j < 30 && i < entries.Count; j++, i++)
                    {
                        var entry = entries[i];
                        
                        // One-based row number across the whole report, not per page.
                        table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase((i+1).ToString(), cFont) });

                        table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(entry.Created.ToString(), cFont) });
                        
                        // Falls back to the raw user name when the map has no key for it or maps
                        // it to null or an empty string. A user with no mapping is printed under
                        // the login name itself.
                        var request_fullname = fullnames.ContainsKey(entry.UserName) && !string.IsNullOrEmpty(fullnames[entry.UserName]) ? fullnames[entry.UserName] : entry.UserName;
                        table.AddCell(
                            new PdfPCell
                            {
                                Phrase = new Phrase(
                                    request_fullname,
                                    cFont
                                )
                            }
                        );
                        
                        table.AddCell(
                             new PdfPCell
                             {
                                 Phrase = new Phrase(
                                    entry.DepartmentName,
                                    cFont
                                )
                             }
                         );
                        table.AddCell(
                            new PdfPCell
                            {
                                Phrase = new Phrase(
                                   entry.Domain,
                                   cFont
                                )
                            }
                        );
                        table.AddCell(
                           new PdfPCell
                           {
                               NoWrap = true,
                               Phrase = new Phrase(
                                  this.GetTextForType(entry.Type),
                                  cFont
                               )
                           }
                        );
                        // A builder is created per row, and the three balance cells below all
                        // format through it with the configured currency format.
                        var CurrencyBuilder = new Misc.Currency.CurrencyBuilder();
                        // The prior balance comes from getOldBalance, which rebuilds it when the
                        // entry stores none.
                        table.AddCell(
                            new PdfPCell
                            {
                                Phrase = new Phrase(
                                    CurrencyBuilder.Create((long)this.getOldBalance(entry), CurrencyFormatUsage, false),
                                    cFont
                                )
                            }
                        );
                        table.AddCell(
                            new PdfPCell
                            {
                                Phrase = new Phrase(
                                   CurrencyBuilder.Create((long)entry.NewBalance, CurrencyFormatUsage, false),
                                   cFont
                                )
                            }
                        );
                        // Only this cell is colored: ReduceBalance amounts print in red and all
                        // other types use the normal body font.
                        table.AddCell(
                            new PdfPCell {
                                NoWrap = true,
                                Phrase = new Phrase(
                                    CurrencyBuilder.Create((long)entry.Delta, CurrencyFormatUsage, false),
                                                                             
                                    entry.Type == ActivityType.ReduceBalance
                                        ? rFont
                                        : cFont
                                )
                            }
                        );
                        table.AddCell(
                            new PdfPCell {
                                NoWrap = true,
                                Phrase = new Phrase(
                                    entry.ExecUser,
                                    cFont
                                )
                            }
                        );

                    }

                    // The table is added only after all of this page's rows are in it.
                    pdf.Add(table);
                    // Right-floated footer holding the page number, which String.Format inserts
                    // into the localized template as argument {0}.
                    var footer = new PdfDiv
                    {
                        PaddingTop = 10,
                        Float = PdfDiv.FloatType.RIGHT
                    };

                    footer.AddElement(new Chunk(String.Format(Text.GetText("activity.export.page.number", this.language), page), pageFont));
                    pdf.Add(footer);
                    // Advanced after each page; the loop ends as soon as every entry has been
                    // printed.
                    page++;
                } while (i < entries.Count);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the document is returned either way.
                Logger.Management().Error(ex);
            }
            return pdf;
        }

        /// <summary>
        /// Overload whose empty filter exports every column.
        /// </summary>
        public String CreatePdf(List<IActivity> entries, Map<string, string> fullnames, String infoLine)
        {
            return CreatePdf(entries, new List<string>(), fullnames, infoLine);
        }

        /// <summary>
        /// Writes the report to a new file in the report directory and returns its path. The filter
        /// holds the column keys created, username, department, domain, type, old_balance, value,
        /// amount and exec_user, and an empty list selects them all. The index column is always
        /// present, and the column order is fixed by the code, not by the order of keys in the
        /// filter.
        /// </summary>
        public String CreatePdf(List<IActivity> entries, List<string> columnsFilter, Map<string, string> fullnames, String infoLine)
        {
            // The name is chosen before anything is written, so the path is returned even if
            // writing fails later.
            var path = this.GetFileName("pdf");
            // Margins of 10 mm on every side, converted to points (about 28.35 each).
            float margin = Utilities.MillimetersToPoints(Convert.ToSingle(10));
            // Rotated A4 gives a landscape page wide enough for up to ten columns.
            var pdf = new Document(PageSize.A4.Rotate(), margin, margin, margin, margin);
            try
            {
                var CurrencyFormatUsage = App.Config.CurrencyFormatUsage;
                var starFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 14
                    , iTextSharp.text.Font.BOLDITALIC
                );

                var pageFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.ITALIC
                );

                var hFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 12
                    , iTextSharp.text.Font.NORMAL
                    , BaseColor.White
                 );

                var cFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.NORMAL
                );

                var rFont = new iTextSharp.text.Font(
                    iTextSharp.text.Font.HELVETICA
                    , 10
                    , iTextSharp.text.Font.NORMAL
                    , BaseColor.Red
                );

                List<float> w;
                List<string> columns;
                // Uses the same filter as the row loop below. The two must stay in step so every
                // row has exactly columns.Count cells. A filter holding only unknown keys leaves
                // just the index column.
                this.GetColWidthsAndTitles(columnsFilter, out w, out columns);

                PdfWriter writer = null;
                // The writer must be attached before Open. FileMode.Create overwrites any existing
                // file with the same name.
                writer = PdfWriter.GetInstance(pdf, new FileStream(path, FileMode.Create));
                writer.SetFullCompression();
                // With CloseStream set, closing the document also closes the FileStream.
                writer.CloseStream = true;

                // Opening the document here is what lets the NewPage and Add calls below write
                // into the file.
                pdf.Open();
                /* Create the content for the individual page. */
                int page = 1;
                int i = 0;
                do
                {
                    pdf.NewPage();
                    
                    var header = new PdfDiv
                    {
                        PaddingBottom = 7,
                    };
                    header.AddElement(new Chunk(Text.GetText("activity.export.caption", this.language), starFont));
                    pdf.Add(header);

                    // As in CreatePdfDocument, this call can change infoLine through ref on every
                    // page.
                    String encoding = Tools.GetEncodingType(ref infoLine);
                    var pdfFooterInfoFont = iTextSharp.text.FontFactory.GetFont(iTextSharp.text.FontFactory.HELVETICA, encoding, true, 10f, iTextSharp.text.Font.ITALIC);
                    var caption = new PdfDiv
                    {
                        PaddingBottom = 7,
                    };
                    caption.AddElement(new Chunk(infoLine, pdfFooterInfoFont));
                    pdf.Add(caption);

                    var table = new PdfPTable(columns.Count);
                    table.WidthPercentage = 100;
                    table.SetWidths((float[])w.ToArray());

                    foreach (var column in columns)
                    {
                        table.AddCell(
                            new PdfPCell
                            {
                                BackgroundColor = BaseColor.DarkGray,
                                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                                Padding = 5f,
                                Phrase = new Phrase(
                                    column,
                                    hFont
                                )
                            }
                        );
                    }

                    // Same 30-row paging and continuous row numbering as in CreatePdfDocument.
                    for (int j = 0; j < 30 && i < entries.Count; j++, i++)
                    {
                        var entry = entries[i];

                        // The row number is printed for every row, matching the index column that
                        // GetColWidthsAndTitles adds for PDF by default.
                        table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase((i + 1).ToString(), cFont) });

                        // Each test below repeats the one in GetColWidthsAndTitles for the same
                        // key. If a cell were added or skipped here without the matching header
                        // change, later cells would shift into the wrong columns and spill across
                        // rows.
                        if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(new PdfPCell { NoWrap = true, Phrase = new Phrase(entry.Created.ToString(), cFont) });
                        }

                        string request_fullname = string.Empty;
                        if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
                        {
                            request_fullname = fullnames.ContainsKey(entry.UserName) && !string.IsNullOrEmpty(fullnames[entry.UserName]) ? fullnames[entry.UserName] : entry.UserName;
                            table.AddCell(
                                new PdfPCell
                                {
                                    Phrase = new Phrase(
                                        request_fullname,
                                        cFont
                                    )
                                }
                            );
                        }
                        if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
                        {
                           table.AddCell(
                                new PdfPCell
                                {
                                    Phrase = new Phrase(
                                       entry.DepartmentName,
                                       cFont
                                   )
                                }
                            );
                        }
                        if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    Phrase = new Phrase(
                                       entry.Domain,
                                       cFont
                                    )
                                }
                            );
                        }
                        if (columnsFilter.Contains("type") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    NoWrap = true,
                                    Phrase = new Phrase(
                                      this.GetTextForType(entry.Type),
                                      cFont
                                   )
                                }
                            );
                        }
                        // One builder serves the three balance columns of this row.
                        var CurrencyBuilder = new Misc.Currency.CurrencyBuilder();
                        if (columnsFilter.Contains("old_balance") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    Phrase = new Phrase(
                                        CurrencyBuilder.Create((long)this.getOldBalance(entry), CurrencyFormatUsage, false),
                                        cFont
                                    )
                                }
                            );
                        }
                        // The key value selects the NewBalance cell, while the key amount selects
                        // Delta.
                        if (columnsFilter.Contains("value") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    Phrase = new Phrase(
                                       CurrencyBuilder.Create((long)entry.NewBalance, CurrencyFormatUsage, false),
                                       cFont
                                    )
                                }
                            );
                        }
                        // The amount is printed in red for ReduceBalance entries, as in
                        // CreatePdfDocument.
                        if (columnsFilter.Contains("amount") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    NoWrap = true,
                                    Phrase = new Phrase(
                                        CurrencyBuilder.Create((long)entry.Delta, CurrencyFormatUsage, false),

                                        entry.Type == ActivityType.ReduceBalance
                                            ? rFont
                                            : cFont
                                    )
                                }
                            );
                        }
                        if (columnsFilter.Contains("exec_user") || columnsFilter.Count <= 0)
                        {
                            table.AddCell(
                                new PdfPCell
                                {
                                    NoWrap = true,
                                    Phrase = new Phrase(
                                        entry.ExecUser,
                                        cFont
                                    )
                                }
                            );
                        }
                    }

                    pdf.Add(table);
                    var footer = new PdfDiv
                    {
                        PaddingTop = 10,
                        Float = PdfDiv.FloatType.RIGHT
                    };

                    footer.AddElement(new Chunk(String.Format(Text.GetText("activity.export.page.number", this.language), page), pageFont));
                    pdf.Add(footer);
                    page++;
                } while (i < entries.Count);

                // Close flushes the pages and, through CloseStream, the file on disk.
                pdf.Close();
            }
            catch (Exception ex)
            {
                // The error is only logged; the path chosen earlier is still returned.
                Logger.Management().Error(ex);
            }
            return path;
        }

        /// <summary>
        /// Overload that exports all columns.
        /// </summary>
        public String CreateCsv(List<IActivity> entries, Map<string, string> fullnames, bool isTask)
        {
            return CreateCsv(entries, new List<string>(), fullnames, isTask);
        }

        /// <summary>
        /// Builds semicolon-separated text with a header row of localized titles and one line per
        /// entry, without the row-number column. When isTask is true the text is returned and
        /// nothing is written to disk. Otherwise the text is saved as UTF-8 at a generated path and
        /// that path is returned.
        /// </summary>
        public String CreateCsv(List<IActivity> entries, List<string> columnsFilter, Map<string, string> fullnames, bool isTask)
        {
            // The path is computed even when isTask is true, so the report directory may be
            // created in that case too.
            var path = this.GetFileName("csv");

            var csv = new StringBuilder();
            try
            {
                var CurrencyFormatUsage = App.Config.CurrencyFormatUsage;

                List<string> columns;
                string line;

                List<float> w;
                // Passing false for includeIndex drops the № column, so the CSV columns are
                // exactly the filtered data columns; the widths are not used here.
                this.GetColWidthsAndTitles(columnsFilter, out w, out columns, false);
                // The same placeholder line formats the header and every row, so each row must
                // supply exactly one value per column.
                line = CreatePlaceholderLine(columns);
                // The string array is passed as the params object array, so its elements fill {0},
                // {1} and so on in order.
                csv.AppendFormat(line, (string[])columns.ToArray());
                csv.AppendLine();

                foreach (var entry in entries)
                {
                    UserFactory.FindByName(entry.UserName, true);
                    // Same full-name fallback as in the PDF rows.
                    var request_fullname = fullnames.ContainsKey(entry.UserName) && !string.IsNullOrEmpty(fullnames[entry.UserName]) ? fullnames[entry.UserName] : entry.UserName;
                    List<String> values = new List<String>();
                    // Values are added in the same order and under the same tests as the titles in
                    // GetColWidthsAndTitles, which keeps them under the right headers.
                    if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
                    {
                        values.Add(entry.Created.ToString());
                    }
                    if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
                    {
                        values.Add(request_fullname);
                    }
                    if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
                    {
                        values.Add(entry.DepartmentName);
                    }
                    if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
                    {
                        values.Add(entry.Domain);
                    }
                    if (columnsFilter.Contains("type") || columnsFilter.Count <= 0)
                    {
                        values.Add(this.GetTextForType(entry.Type));
                    }
                    // Unlike the PDF, the CSV gives reductions no special marking; all three
                    // amounts are plain formatted text.
                    var CurrencyBuilder = new Misc.Currency.CurrencyBuilder();
                    if (columnsFilter.Contains("old_balance") || columnsFilter.Count <= 0)
                    {
                        values.Add(CurrencyBuilder.Create((long)this.getOldBalance(entry), CurrencyFormatUsage, false));
                    }
                    if (columnsFilter.Contains("value") || columnsFilter.Count <= 0)
                    {
                        values.Add(CurrencyBuilder.Create((long)entry.NewBalance, CurrencyFormatUsage, false));
                    }
                    if (columnsFilter.Contains("amount") || columnsFilter.Count <= 0)
                    {
                        values.Add(CurrencyBuilder.Create((long)entry.Delta, CurrencyFormatUsage, false));
                    }
                    if (columnsFilter.Contains("exec_user") || columnsFilter.Count <= 0)
                    {
                        values.Add(entry.ExecUser);
                    }

                    // Each value lands in its own quoted field. Two values A and B give "A";"B".
                    csv.AppendFormat(line, (string[])values.ToArray());
                    csv.AppendLine();
                }

                // In task mode the built text is only returned, never saved.
                if (!isTask)
                {
                    File.WriteAllText(
                        path,
                        csv.ToString(),
                        Encoding.UTF8
                    );
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
            }
            // After an exception this returns the text built so far, or a path whose file may not
            // have been written.
            return isTask ? csv.ToString() : path;
        }
        /// <summary>
        /// Builds a composite format string with each index wrapped in double quotes and separated
        /// by semicolons. Three columns give "{0}";"{1}";"{2}", and zero columns give an empty
        /// string, so every formatted line is then empty.
        /// </summary>
        private string CreatePlaceholderLine(List<string> columns)
        {
            var line = new StringBuilder();
            for (int i = 0; i < columns.Count; i++)
            {
                line.Append("\"{" + i + "}\"");

                // No separator follows the last field.
                if (i < columns.Count - 1)
                {
                    line.Append(";");
                }
            }

            return line.ToString();
        }

        /// <summary>
        /// Produces the column layout for all exporters: for each key present in the filter, or for
        /// every key when the filter is empty, it appends a relative width and a localized title in
        /// a fixed order. includeIndex adds the leading № column of width 6, which PDF uses and CSV
        /// drops.
        /// </summary>
        private void GetColWidthsAndTitles(List<string> columnsFilter, out List<float> colWidths, out List<string> columns, bool includeIndex = true)
        {
            colWidths = new List<float>();
            columns = new List<string>();

            if (includeIndex)
            {
                colWidths.Add(6f);
                columns.Add("№");
            }
            // With the index included and no filter, the widths in order are 6, 26, 30, 27, 15,
            // 20, 13, 13, 13 and 23, for a sum of 186.
            if (columnsFilter.Contains("created") || columnsFilter.Count <= 0)
            {
                colWidths.Add(26f);
                columns.Add(Text.GetText("activity.export.table.title.created", this.language));
            }
            if (columnsFilter.Contains("username") || columnsFilter.Count <= 0)
            {
                colWidths.Add(30f);
                columns.Add(Text.GetText("activity.export.table.title.username", this.language));
            }
            if (columnsFilter.Contains("department") || columnsFilter.Count <= 0)
            {
                colWidths.Add(27f);
                columns.Add(Text.GetText("activity.export.table.title.department", this.language));
            }
            if (columnsFilter.Contains("domain") || columnsFilter.Count <= 0)
            {
                colWidths.Add(15f);
                columns.Add(Text.GetText("activity.export.table.title.domain", this.language));
            }
            if (columnsFilter.Contains("type") || columnsFilter.Count <= 0)
            {
                colWidths.Add(20f);
                columns.Add(Text.GetText("activity.export.table.title.type", this.language));
            }
            if (columnsFilter.Contains("old_balance") || columnsFilter.Count <= 0)
            {
                colWidths.Add(13f);
                columns.Add(Text.GetText("activity.export.table.title.old_balance", this.language));
            }
            // The key value gets the new-balance title, matching the NewBalance data the exporters
            // put under it.
            if (columnsFilter.Contains("value") || columnsFilter.Count <= 0)
            {
                colWidths.Add(13f);
                columns.Add(Text.GetText("activity.export.table.title.new_balance", this.language));
            }
            // The key amount gets the value title, matching the Delta data the exporters put under
            // it.
            if (columnsFilter.Contains("amount") || columnsFilter.Count <= 0)
            {
                colWidths.Add(13f);
                columns.Add(Text.GetText("activity.export.table.title.value", this.language));
            }
            if (columnsFilter.Contains("exec_user") || columnsFilter.Count <= 0)
            {
                colWidths.Add(23f);
                columns.Add(Text.GetText("activity.export.table.title.exec_user", this.language));
            }
        }
        
        /// <summary>
        /// Maps an activity type to its localized label. A type without a case here gets an empty
        /// string, which leaves its cell blank.
        /// </summary>
        private string GetTextForType(ActivityType type)
        {
            switch (type)
            {
                case ActivityType.SetBalance: return Text.GetText("activity.export.table.type.set", this.language);
                case ActivityType.AddBalance: return Text.GetText("activity.export.table.type.add", this.language);
                case ActivityType.ReduceBalance: return Text.GetText("activity.export.table.type.reduce", this.language);
                /**
                 * new payment methods
                 */
                case ActivityType.BuyCard: return Text.GetText("activity.export.table.type.card", this.language);
                case ActivityType.BraintreeCreditCard: return Text.GetText("activity.export.table.type.braintree.creditcard", this.language);
                case ActivityType.BraintreePayPal: return Text.GetText("activity.export.table.type.braintree.paypal", this.language);
                case ActivityType.PayPalCreditCard: return Text.GetText("activity.export.table.type.paypal.creditcard", this.language);
                case ActivityType.PayPal: return Text.GetText("activity.export.table.type.paypal", this.language);
                case ActivityType.PayPalOtherPayment: return Text.GetText("activity.export.table.type.paypal.other_payment", this.language);
                default: return String.Empty;
            }
        }

        /// <summary>
        /// Returns the stored prior balance when there is one, otherwise derives it from NewBalance
        /// and Delta by type. For the additive types, NewBalance 150 and Delta 50 give 100. For
        /// ReduceBalance, NewBalance 70 and Delta 30 give 100. SetBalance and every other type,
        /// BuyCard included, give 0.
        /// </summary>
        private int getOldBalance(IActivity entry)
        {
            if (entry.OldBalance != null)
            {
                // A stored value wins even when NewBalance and Delta would yield a different
                // figure.
                return (int)entry.OldBalance;
            }

            switch (entry.Type)
            {
                case ActivityType.AddBalance:
                case ActivityType.PayPalCreditCard:
                case ActivityType.PayPal:
                case ActivityType.PayPalOtherPayment:
                case ActivityType.BraintreePayPal:
                case ActivityType.BraintreeCreditCard:
                    return entry.NewBalance - entry.Delta;
                case ActivityType.ReduceBalance:
                    return entry.NewBalance + entry.Delta;
                case ActivityType.SetBalance:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds a name of the form prefix_activity_date_suffix.extension inside the report
        /// directory, creating the directory first if it is missing. The date is today's local date
        /// as yyyy.MM.dd. The suffix comes from Random.Next(1000, 9999), whose exclusive upper
        /// bound limits it to 1000 through 9998.
        /// </summary>
        private string GetFileName(string extension)
        {
            String filename = $"{ToolBox.Misc.Common.ReportFilePrefix}_activity_{DateTime.Now.ToString("yyyy.MM.dd")}_{new Random().Next(1000, 9999)}.{extension}";
            String path = Application.ReportDirectory;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, filename);
        }

        /// <summary>
        /// Read from configuration once, when the instance is created, and used for every text
        /// lookup of the report.
        /// </summary>
        private readonly Lang language = App.Config.Language;
    }
}
