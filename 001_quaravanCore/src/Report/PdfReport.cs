using iTextSharp.text;
using iTextSharp.text.pdf;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace quaravan.Core.Report
{
    /// <summary>
    /// Writes the report as a landscape A4 PDF: the chart image the report page saved (when
    /// present), caption, info line and the report's table with a dark grey title row, and page
    /// numbers at the foot of each page.
    /// </summary>
    internal sealed class PdfReport : ReportBase
    {
        /// <summary>
        /// Name under which the report page stores the browser's chart picture in the web temp
        /// directory.
        /// </summary>
        public const string DEFAULT_CHARTS_FILE_NAME = "report_charts.png";

        private readonly HtmlReport table;
        private readonly string chartsFile;

        public PdfReport(IReport report, List<IRecord> records, ReportField sortBy, bool desc, string chartsFileOrNull)
            : base(report, records, sortBy, desc)
        {
            table = new HtmlReport(report, records, sortBy, desc);
            chartsFile = chartsFileOrNull ?? Path.Combine(App.Application.WebTempDirectory, DEFAULT_CHARTS_FILE_NAME);
        }

        public PdfReport(IReport report, List<IUser> users, ReportField sortBy, bool desc, string chartsFileOrNull)
            : base(report, users, sortBy, desc)
        {
            table = new HtmlReport(report, users, sortBy, desc);
            chartsFile = chartsFileOrNull ?? Path.Combine(App.Application.WebTempDirectory, DEFAULT_CHARTS_FILE_NAME);
        }

        public override FileInfo CreateFile(string caption, string infoLine, List<ReportField> reportFields, bool proVersion)
        {
            List<string[]> rows = table.CreateRows(caption, infoLine, reportFields, proVersion);
            int columns = rows.Count == 0 ? 1 : rows.Max(row => row.Length);

            string encoding = (language == Languages.Auto ? (Lang)CultureInfo.CurrentCulture.Name.Substring(0, 2) : language) == Languages.Hungarian ? BaseFont.CP1250 : BaseFont.CP1252;
            var captionFont = FontFactory.GetFont(FontFactory.HELVETICA, encoding, true, 14f, Font.BOLDITALIC);
            var infoFont = FontFactory.GetFont(FontFactory.HELVETICA, encoding, true, 10f, Font.ITALIC);
            var headFont = FontFactory.GetFont(FontFactory.HELVETICA, encoding, true, 9f, Font.NORMAL, BaseColor.White);
            var cellFont = FontFactory.GetFont(FontFactory.HELVETICA, encoding, true, 8f, Font.NORMAL);

            FileInfo file = GetFileName("pdf");
            using (var stream = new FileStream(file.FullName, FileMode.Create))
            {
                var pdf = new Document(PageSize.A4.Rotate(), 20, 20, 20, 30);
                PdfWriter.GetInstance(pdf, stream);
                pdf.Footer = new HeaderFooter(new Phrase("", infoFont), true) { Border = Rectangle.NO_BORDER, Alignment = Element.ALIGN_RIGHT };
                pdf.Open();

                if (File.Exists(chartsFile))
                {
                    Image chart = Image.GetInstance(Path.GetFullPath(chartsFile));
                    chart.ScaleToFit(pdf.PageSize.Width - 40, (pdf.PageSize.Height - 50) / 2);
                    pdf.Add(chart);
                }

                var head = new PdfDiv { PaddingBottom = 7 };
                head.AddElement(new Chunk(caption ?? string.Empty, captionFont));
                pdf.Add(head);
                var info = new PdfDiv { PaddingBottom = 7 };
                info.AddElement(new Chunk(infoLine ?? string.Empty, infoFont));
                pdf.Add(info);

                var pdfTable = new PdfPTable(columns) { WidthPercentage = 100, HeaderRows = rows.Count > 0 ? 1 : 0 };
                for (int i = 0; i < rows.Count; i++)
                {
                    for (int c = 0; c < columns; c++)
                    {
                        string text = c < rows[i].Length ? rows[i][c] : string.Empty;
                        var cell = new PdfPCell(new Phrase(text, i == 0 ? headFont : cellFont)) { Padding = 3f };
                        if (i == 0)
                        {
                            cell.BackgroundColor = BaseColor.DarkGray;
                        }
                        pdfTable.AddCell(cell);
                    }
                }
                if (rows.Count > 0)
                {
                    pdf.Add(pdfTable);
                }
                pdf.Close();
            }
            file.Refresh();
            return file;
        }
    }
}
