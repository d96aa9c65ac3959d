namespace quaravan.Core.QrCode
{
    using System;
    using System.IO;
    using quaravan.Core.DB;
    using quaravan.Core.Log;
    using quaravan.Core.Util;
    using iTextSharp.text;
    using iTextSharp.text.pdf;

    /// <summary>
    /// Class for generating pdf file with all the qr codes on it.
    /// Each qr code will have it's caption near it's image.
    /// </summary>
    internal class QrCodesPdfCreator : QrCodesPrintCreator
    {
        private readonly Font cellFont = new Font(Font.HELVETICA, 13, Font.NORMAL);

        private static readonly float imageWidth = 70;
        private static readonly float imageHeight = 70;
        private static readonly float cellPaddingBottom = 7;
        private static readonly float cellPaddingTop = 7;
        private static readonly float cellPaddingLeft = 10;
        private static readonly float cellPaddingRight = 10;

        private static readonly int columnsPerPage = 3;

        #region QrCodesPrintCreator Overridden Methods

        /// <summary>
        /// Creates pdf file with all qr codes, if there are any
        /// </summary>
        /// <returns>Pdf file</returns>
        public override FileInfo GeneratePage()
        {
            var file = GetFileName("pdf");

            FileStream fs = null;
            try
            {
                // set pdf margins (1mm left, right, bottom margins, 3mm of top margin)
                var marginLeftAndRight = Utilities.MillimetersToPoints(Convert.ToSingle(1));
                var marginTop = Utilities.MillimetersToPoints(Convert.ToSingle(3));
                // Left and right get 1mm, while top and bottom both use the 3mm value.
                var pdf = new Document(PageSize.A4, marginLeftAndRight, marginLeftAndRight, marginTop, marginTop);
                fs = new FileStream(file.FullName, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(pdf, fs);
                writer.SetFullCompression();
                // Lets pdf.Close() also close the file stream, so the success path needs no
                // separate fs.Close().
                writer.CloseStream = true;

                pdf.Open();
                GenerateMainTable(pdf);
                if (pdf != null)
                {
                    pdf.Close();
                }

                return file;
            }
            catch (Exception)
            {
                try
                {
                    if (fs != null)
                    {
                        fs.Close();
                        // The stream is closed first because an open handle would keep the file
                        // from being deleted; if creation failed before the stream existed, there
                        // is nothing to delete.
                        File.Delete(file.FullName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
                finally
                {
                    // Thrown from finally, so every failure reaches the caller as this one generic
                    // exception, whether or not the partial file was removed; only cleanup errors
                    // are logged.
                    throw new Exception("Couldn't create pdf file");
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Generate main pdf table with all qrcodes.
        /// </summary>
        /// <param name="pdf"> Pdf document </param>
        private void GenerateMainTable(Document pdf)
        {
            var qrcodes = DataBase.MobileReleaseFactory.GetAll();

            pdf.NewPage();

            var ratios = new float[columnsPerPage];
            for (var i = 0; i < columnsPerPage; i++)
            {
                // Equal relative widths, about 33.3 each, so the three columns share the full
                // table width.
                ratios[i] = 100f / columnsPerPage;
            }

            var pdfTable = new PdfPTable(ratios);
            pdfTable.WidthPercentage = 100;

            int count = qrcodes.Count;
            for (var i = 0; i < count; i++)
            {
                var qrcode = qrcodes[i];
                var cell = GenerateCell(ref qrcode);
                pdfTable.AddCell(cell);
            }

            // PdfPTable writes only complete rows, so without this padding a partial last row
            // would be dropped.
            FillLastRow(count, ref pdfTable);
            pdf.Add(pdfTable);
        }

        /// <summary>
        /// Generate pdf cell with image and caption subtable inside.
        /// </summary>
        /// <param name="qrcode">Qrcode info</param>
        /// <returns>Pdf cell filled with image and caption</returns>
        private PdfPCell GenerateCell(ref IMobileRelease qrcode)
        {
            var cell = new PdfPCell(GenerateImageAndCaptionSubTable(ref qrcode));
            cell.Border = 0;

            cell.PaddingBottom = cellPaddingBottom;
            cell.PaddingTop = cellPaddingTop;
            cell.PaddingLeft = cellPaddingLeft;
            cell.PaddingRight = cellPaddingRight;

            return cell;
        }

        /// <summary>
        /// Generates subtable with qrcode image and caption.
        /// </summary>
        /// <param name="qrcode">Qrcode info</param>
        /// <returns>Pdf table with image and caption.</returns>
        private PdfPTable GenerateImageAndCaptionSubTable(ref IMobileRelease qrcode)
        {
            var subtable = new PdfPTable(1);
            subtable.WidthPercentage = 100;

            var imageCell = GenerateImageCell(qrcode.Oid);
            var captionCell = GenerateCaptionCell(qrcode.Name);

            subtable.AddCell(imageCell);
            subtable.AddCell(captionCell);
            return subtable;
        }

        /// <summary>
        /// Generates pdf cell with the qrcode image.
        /// If qrcode image larget than maximum allowed size, it is scaled to fit.
        /// </summary>
        /// <param name="qrcodeId">Id of the qrcode image</param>
        /// <returns>Pdf cell with image</returns>
        private PdfPCell GenerateImageCell(OID qrcodeId)
        {
            var image = Image.GetInstance(QrUtility.GetAbsoluteFilePath(qrcodeId));
            // ScaleToFit keeps the aspect ratio within a 70 x 70 point box (about 24.7 mm);
            // smaller images keep their own size and are never enlarged.
            if (image.ScaledWidth > imageWidth || image.ScaledHeight > imageHeight)
            {
                // scale the image only if it's greater than maximum allowed size.
                image.ScaleToFit(imageWidth, imageHeight);
            }

            var cell = new PdfPCell(image);
            cell.HorizontalAlignment = 1; //0=Left, 1=Centr, 2=Right
            cell.Border = 0;

            return cell;
        }

        /// <summary>
        /// Generate pdf cell with qrcode caption.
        /// </summary>
        /// <param name="caption">Qrcode caption</param>
        /// <returns>Pdf cell with caption text</returns>
        private PdfPCell GenerateCaptionCell(string caption)
        {
            var cell = new PdfPCell(new Phrase(caption, cellFont));
            cell.HorizontalAlignment = 1; //0=Left, 1=Centr, 2=Right
            cell.Border = 0;

            cell.PaddingTop = 3;
            // A fixed height keeps every caption row the same; a name longer than one 13pt line
            // does not grow the cell.
            cell.FixedHeight = 18;
            return cell;
        }

        /// <summary>
        /// Fill the last table row with empty cells, if needed.
        /// </summary>
        /// <param name="filledCells">Current number of filled cells</param>
        /// <param name="table">Pdf table to fill</param>
        private void FillLastRow(int filledCells, ref PdfPTable table)
        {
            var emptyCellsCount = filledCells % columnsPerPage;
            // Example: 7 releases leave 7 % 3 = 1 cell in the last row, so 2 empty cells are
            // added; 6 or 0 releases need none.
            emptyCellsCount = emptyCellsCount > 0 ? columnsPerPage - emptyCellsCount : 0;
            for (; emptyCellsCount > 0; emptyCellsCount--)
            {
                table.AddCell(GenerateEmptyCell());
            }
        }

        /// <summary>
        /// Create empty pdf cell.
        /// </summary>
        /// <returns>Empty pdf cell</returns>
        private PdfPCell GenerateEmptyCell()
        {
            var cell = new PdfPCell();
            cell.Border = 0;

            // The padding matches GenerateCell.
            cell.PaddingBottom = cellPaddingBottom;
            cell.PaddingTop = cellPaddingTop;
            cell.PaddingLeft = cellPaddingLeft;
            cell.PaddingRight = cellPaddingRight;

            return cell;
        }

        #endregion
    }
}
