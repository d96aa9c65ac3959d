/*
 * Writes an HTML page that shows a QR code image and an HTML-encoded caption for every mobile
 * release, laid out in a three-column grid. GeneratePage fills a fixed XHTML template with the
 * product name and with the table from GenerateTable. GenerateTable adds one cell per release
 * through GenerateCell and then pads the final row through FillLastRow. Every 24th cell opens a
 * row with the pagebreak class, whose print-only top padding sets the start of each new printed
 * sheet apart. If writing fails, the partial file is deleted and a generic exception is thrown.
 */
using System;
using System.IO;
using System.Text;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Util;

namespace quaravan.Core.QrCode
{
    internal class QrCodesHtmlCreator : QrCodesPrintCreator
    {
        /// <summary>
        /// The grid is 3 columns by 8 rows, so GenerateTable counts 24 cells as one printed page.
        /// </summary>
        private static readonly int columnsPerPage = 3;
        private static readonly int rowsPerPage = 8;

        /// <summary>
        /// The file is returned only after the whole page has been written. GetFileName is
        /// inherited from the base class and supplies the .htm path.
        /// </summary>
        public override FileInfo GeneratePage()
        {
            var file = this.GetFileName("htm");

            try
            {
                var template =
                    "\r\n<?xml version='1.0' encoding='UTF-8'?>\r\n<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>\r\n<html xmlns='http://www.w3.org/1999/xhtml'>\r\n<head>\r\n    <title>{%TITLE%}</title>\r\n    <meta http-equiv='Content-Type' content='text/html; charset=UTF-8' />\r\n    <meta http-equiv='Cache-Control' content='no-cache' />\r\n    <meta http-equiv='pragma' content='no-cache' />\r\n    <style>\r\n        body {\r\n            font-family: verdana, helvetica, arial, sans-serif;\r\n            font-size: 1em;\r\n        }\r\n        table {\r\n            text-align: center;\r\n            border-collapse: collapse;\r\n        }\r\n        td {\r\n            width: 242px;\r\n            padding: 8px 0px;\r\n            border: 0px solid #FFFFFF;\r\n            background-color: #FFFFFF;\r\n            color: #000000;\r\n        }\r\n        td img.qr{\r\n            width:90px;\r\n            height:90px;\r\n            padding-bottom: 4px;\r\n        }\r\n        div.caption{\r\n            background-color: #FFFFFF;\r\n            color: #000000;\r\n            width: 228px;\r\n            margin-left: 7px;\r\n            margin-right: 7px;\r\n            text-align: center;\r\n            overflow: hidden;\r\n            white-space: nowrap;\r\n            text-overflow: clip;\r\n        }\r\n        @media print {\r\n                tr.pagebreak td{\r\n                    padding-top:33px;\r\n                }\r\n        }\r\n    </style>\r\n</head>\r\n<body>\r\n{%CONTENT%}\r\n</body>\r\n</html>";

                template = template.Replace("{%TITLE%}", ApplicationInfo.Product.Name);
                template = template.Replace("{%CONTENT%}", this.GenerateTable());

                File.WriteAllText(file.FullName, template, Encoding.UTF8);
            }
            catch (Exception)
            {
                // Any failure deletes the possibly half-written file. If that delete fails, the
                // error is only logged, so the exception below is still thrown.
                try
                {
                    File.Delete(file.FullName);
                }
                catch (Exception exc)
                {
                    Logger.System().Error(exc);
                }
                throw new Exception("Couldn't create html file");
            }

            return file;
        }

        private string GenerateTable()
        {
            var mobileReleases = DataBase.MobileReleaseFactory.GetAll();

            var content = new StringBuilder();
            content.Append("<table cellpadding='0' cellspacing='0'>");
            content.Append("<tr>");

            var cellsPerPage = columnsPerPage * rowsPerPage;
            var all = mobileReleases.Count;

            // The page-break test comes first because every multiple of 24 is also a multiple of
            // 3. For example, i = 24 opens a pagebreak row, while i = 3 or i = 27 opens a plain
            // row. At i = 0 nothing is opened, because the first <tr> was appended before the
            // loop.
            for (var i = 0; i < all; i++)
            {
                if (i > 0 && i % cellsPerPage == 0)
                {
                    content.Append(@"</tr><tr class='pagebreak'>");
                }
                else if (i > 0 && i % columnsPerPage == 0)
                {
                    content.Append(@"</tr><tr>");
                }

                content.Append(this.GenerateCell(mobileReleases[i]));
            }
            this.FillLastRow(all, ref content);

            content.Append("</tr>");
            content.Append("</table>");

            return content.ToString();
        }

        private string GenerateCell(IMobileRelease mobileRelease)
        {
            var content = new StringBuilder();

            content.Append("<td>");

            // Backslashes in the QR subdirectory become forward slashes so the src uses URL-style
            // separators. The file name part is derived by QrUtility from the release Oid.
            content.Append("<img src='" + Application.QrSubDirectory.Replace("\\", "/") + QrUtility.GetFileName(mobileRelease.Oid) + "' class='qr' /><br />");
            content.Append("<div class='caption'>" + System.Net.WebUtility.HtmlEncode(mobileRelease.Name) + "</div>");

            content.Append("</td>");

            return content.ToString();
        }

        /// <summary>
        /// Adds blank cells so the last row reaches columnsPerPage cells. With 7 releases, 7 % 3 =
        /// 1, so 2 filler cells are added; with 6 releases, none. With no releases, nothing is
        /// added and the table keeps a single empty row.
        /// </summary>
        private void FillLastRow(int filledCells, ref StringBuilder stringBuilder)
        {
            var lastRowModulo = filledCells % columnsPerPage;
            var times = lastRowModulo > 0 ? columnsPerPage - lastRowModulo : 0;
            for (var i = times; i > 0; i--)
            {
                stringBuilder.Append(@"<td>&nbsp;</td>");
            }
        }
    }
}
