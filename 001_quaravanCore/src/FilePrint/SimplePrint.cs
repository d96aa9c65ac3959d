/*
 * Turns an uploaded PDF into a stored print job. GetDocumentMetaData reads the document with
 * Aspose.Pdf to get the page count, one page size for the whole document, a paper format and
 * counts of black-and-white and color pages. CreatePrintJob copies those values into the job info,
 * creates the database job, may run rules for virtual queues and writes the document encrypted to
 * the spool directory. GetDocumentMetaData rewinds the stream to position 0, so the same stream
 * can then go to CreatePrintJob, which copies from the current position.
 * CreatePreviewEncryptedStream separately renders one page as an AES-encrypted JPEG.
 */
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Facades;
using quaravan.Core.Log;
using static quaravan.ToolBox.Cloud.AsposeCloudProtocol;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace quaravan.Core.FilePrint
{
    class SimplePrint
    {
        /// <summary>
        /// Fills jobInfo from the analysis, creates the job and writes the stream encrypted to the
        /// spool directory. The stream is copied from its current position. If writing fails, the
        /// job is deleted again and the exception is thrown on.
        /// </summary>
        public static Core.DB.IJob CreatePrintJob(
            Core.DB.IUser user,
            Core.DB.IQueue queue,
            PrintJobInfo jobInfo,
            Stream stream,
            CreatorType creatorType,
            long convertionTime,
            long pdfConvertionTimeServer,
            string identifier,
            DocumentAnalyzeData analyzeData)
        {
            jobInfo.PdfConvertionTime = convertionTime;
            jobInfo.PdfConvertionTimeServer = pdfConvertionTimeServer;
            jobInfo.IsIpp = true;
            // Size is the whole stream length, even when the copy below starts from a later
            // position.
            jobInfo.Size = stream.Length;
            jobInfo.Pages = analyzeData.PagesCount;

            // Any document with two or more pages is marked duplex and gets the matching PJL
            // values; single-page jobs keep whatever jobInfo already held for these fields.
            if (jobInfo.Pages > 1)
            {
                jobInfo.IsDuplex = true;
                jobInfo.Pjl.Orientation = "0";
                jobInfo.Pjl.Duplex = "1";
                jobInfo.Pjl.SheetOrientation = "0";
            }

            jobInfo.QueueName = queue.Name;
            jobInfo.JobOwner = user.Name;
            // A fresh GUID in "N" format, 32 hex digits with no hyphens, identifies the job on the
            // IPP side.
            jobInfo.IppJobID = System.Guid.NewGuid().ToString("N");
            jobInfo.Pjl.Language = PrintJobLanguage.PDF;
            // User and document names are replaced by asterisks in this log line when the matching
            // config switches are set.
            Core.Log.Logger.General().Info(identifier, "SimplePrint Test : Queue {0}, User {1}, Job {2}", queue.Name, Core.App.Config.DontRecordUserNames ? "*" : user.Name, Core.App.Config.DontRecordDocumentNames ? "***" : jobInfo.DocumentName);
            jobInfo.PaperWidth = analyzeData.PagesPaperWidth;
            jobInfo.PaperLength = analyzeData.PagesPaperLength;
            jobInfo.Format = analyzeData.PaperFormat;
            jobInfo.PagesBw = analyzeData.BwPageCount;
            jobInfo.PagesColor = analyzeData.ColorPageCount;
            // A single color page is enough to mark the whole job as color and to set RenderMode
            // to AUTO.
            jobInfo.IsColor = analyzeData.ColorPageCount > 0;
            if (analyzeData.ColorPageCount > 0)
            {
                jobInfo.Pjl.RenderMode = "AUTO";
            }
            Core.DB.IJob job;
            // The creator is always stored as MailServer. Only the web-upload flag tells MOBILE_UPLOAD
            // and WEB_UPLOAD from mail jobs.
            if (creatorType == CreatorType.MOBILE_UPLOAD || creatorType == CreatorType.WEB_UPLOAD)
            {
                bool isWebUpload = true;
                job = Core.DB.DataBase.JobFactory.Create(user, queue, jobInfo, CreatorType.EMAIL, isWebUpload);
            }
            else
                job = Core.DB.DataBase.JobFactory.Create(user, queue, jobInfo, CreatorType.EMAIL, false);

            // Rules run only on a pro installation with rules enabled, only for Virtual or
            // IppVirtual queues and only while RuleCounter is 0. The job is looked up again by its
            // OID before the script is invoked.
            if (Core.App.Installation.ProVersion && Core.App.Config.RulesActivated && job != null && queue != null)
            {
                if (queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual)
                {
                    if (job.RuleCounter == 0) // Job has not been parsed yet
                    {
                        Core.Rules.PythonScript.InvokeFor(Core.DB.DataBase.JobFactory.FindByOID(job.Oid));
                    }
                }
            }

            System.Security.Cryptography.CryptoStream encryptedStream = null;
            FileStream fileStream = null;
            try
            {
                // The spool file is named after the job's JobId with an .IPP extension in the
                // virtual spool directory. GetCsEncrypt also hands back the underlying file stream
                // through fileStream, which is closed separately below.
                encryptedStream = Crypter.GetCsEncrypt($"{SpoolDir.GetVirtualSpoolDirectory()}" + $"\\{job.JobId}.IPP", out fileStream);

                stream.CopyTo(encryptedStream);
            }
            catch (Exception e)
            {
                quaravan.Core.Log.Logger.General().Error(identifier, "Exception during encryption: ", e);
                // Deleting the job keeps a database entry from pointing at a spool file that was
                // not fully written; the original exception is rethrown after that.
                Core.DB.DataBase.JobFactory.Delete(job);
                throw;
            }
            finally
            {
                // The crypto stream is closed first so its final block reaches the file stream
                // before the file is closed. Each close has its own try, so a failure on the first
                // still lets the second run, and close errors are only logged.
                try
                {
                    encryptedStream.Close();
                }
                catch (Exception e)
                {
                    quaravan.Core.Log.Logger.General().Error(identifier, "Exception while closing crypto stream: ", e);
                }
                try
                {
                    fileStream.Close();
                }
                catch (Exception e)
                {
                    quaravan.Core.Log.Logger.General().Error(identifier, "Exception while closing file stream: ", e);
                }
            }
            return job;
        }

        /// <summary>
        /// The stream must be seekable, because its Position is set back to 0 at the end. For a
        /// document with no pages only PagesCount is set and an error is logged.
        /// </summary>
        public static DocumentAnalyzeData GetDocumentMetaData(Stream documentStream)
        {

            double width = 0;
            double height = 0;
            using (Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(documentStream))
            {
                var analyzeData = new DocumentAnalyzeData();

                analyzeData.PagesCount = pdfDocument.Pages.Count;

                if (pdfDocument.Pages.Count > 0)
                {

                    Dictionary<int, SizeValuesPair<double, double>> sizesPerPageList = new Dictionary<int, SizeValuesPair<double, double>>();
                    // Aspose page indexes start at 1, so the loop runs from 1 to Count inclusive
                    // and the dictionary keys are page numbers.
                    for (int i = 1; i <= pdfDocument.Pages.Count; i++)
                    {
                        var pageWidth = pdfDocument.Pages[i].GetPageRect(true).Width;
                        var pageHeight = pdfDocument.Pages[i].GetPageRect(true).Height;
                        sizesPerPageList.Add(i, new SizeValuesPair<double, double>(pageWidth, pageHeight));
                    }

                    // Counts the pages, starting with page 1, that match the first entry's size,
                    // and stops at the first mismatch; the count equals the page count only when
                    // every page has the same size.
                    var allPreviousSizesEquals = 0;
                    for (int i = 1; i <= sizesPerPageList.Count; i++)
                    {
                        if (sizesPerPageList.First().Value.Equals(sizesPerPageList[i]) == false)
                        {
                            break;
                        }
                        else
                        {
                            allPreviousSizesEquals++;
                        }
                    }
                    if (allPreviousSizesEquals == pdfDocument.Pages.Count)
                    {
                        // With uniform sizes the first page's size stands for the whole document.
                        sizesPerPageList.TryGetValue(sizesPerPageList.Keys.First(), out SizeValuesPair<double, double> biggestSizes);
                        width = biggestSizes.Width;
                        height = biggestSizes.Height;
                    }
                    else
                    {
                        // With mixed sizes the page with the greatest width is chosen and keeps
                        // its own height; on equal widths the earlier page wins because
                        // OrderByDescending is stable. Example: pages 595×842 and 842×595 give
                        // width 842 and height 595.
                        var array = sizesPerPageList.OrderByDescending(sizes => sizes.Value.Width);
                        var biggestSizes = array.First();
                        width = biggestSizes.Value.Width;
                        height = biggestSizes.Value.Height;
                    }
                    // The stored width and length are truncated to int and taken before the swap
                    // below, so a landscape page keeps its landscape values here.
                    analyzeData.PagesPaperWidth = (int)width;
                    analyzeData.PagesPaperLength = (int)height;

                    if (width > height) // assert page has portrait format
                    {
                        var buff = width;
                        width = height;
                        height = buff;
                    }

                    // Format detection gets the values in portrait order, so in the example above
                    // it is called with 595 and 842.
                    DetectPaperFormat(analyzeData, (int)width, (int)height);
                    GetBwAndColorPagesCount(pdfDocument, out int bwPageCount, out int colorPageCount);
                    analyzeData.BwPageCount = bwPageCount;
                    analyzeData.ColorPageCount = colorPageCount;
                }
                else
                {
                    // Sizes, format and the color page counts stay at their defaults in this case.
                    Core.Log.Logger.System().Error("Count of pages in Pdf Document is invalid:" + pdfDocument.Pages.Count);
                }
                // Rewinds for the next reader, such as CreatePrintJob, which copies from the
                // current position.
                documentStream.Position = 0;
                return analyzeData;
            }
        }

        /// <summary>
        /// Immutable width and height pair compared by value, so pages with identical dimensions
        /// count as equal in the uniform-size check; a null other is never equal.
        /// </summary>
        public sealed class SizeValuesPair<TWidth, THeight> : IEquatable<SizeValuesPair<TWidth, THeight>>
        {
            private readonly TWidth width;
            private readonly THeight height;

            public SizeValuesPair(TWidth width, THeight height)
            {
                this.width = width;
                this.height = height;
            }

            public TWidth Width { get { return width; } }
            public THeight Height { get { return height; } }

            public bool Equals(SizeValuesPair<TWidth, THeight> other)
            {
                if (other == null)
                {
                    return false;
                }
                return EqualityComparer<TWidth>.Default.Equals(Width, other.Width)
                    && EqualityComparer<THeight>.Default.Equals(Height, other.Height);
            }
        }

        /// <summary>
        /// BlackAndWhite and Grayscale pages count as black-and-white and Rgb pages count as color.
        /// Undefined pages are only reported on the console and counted in neither total, so the
        /// two totals can add up to less than the page count.
        /// </summary>
        private static void GetBwAndColorPagesCount(Aspose.Pdf.Document pdfDocument, out int bwPageCount, out int colorPageCount)
        {
            bwPageCount = 0;
            colorPageCount = 0;
            for (int i = 1; i <= pdfDocument.Pages.Count; i++)
            {
                switch (pdfDocument.Pages[i].ColorType)
                {
                    case Aspose.Pdf.ColorType.BlackAndWhite:
                        bwPageCount++;
                        break;
                    case Aspose.Pdf.ColorType.Grayscale:
                        bwPageCount++;
                        break;
                    case Aspose.Pdf.ColorType.Rgb:
                        colorPageCount++;
                        break;
                    case Aspose.Pdf.ColorType.Undefined:
                        System.Console.WriteLine("Page # -" + i + " Color is undefined..");
                        break;
                }
            }
        }

        /// <summary>
        /// Tries the table entries in order and assigns the first format whose width and height
        /// both fall in range; some formats list two candidate sizes. Width and height are expected
        /// in portrait order, and with no match the format is Unknown.
        /// </summary>
        private static void DetectPaperFormat(DocumentAnalyzeData data, int documentWidth, int documentHeight)
        {
            // With tolerance 4, InRange accepts a value from the target up to target + 3, never
            // below it.
            int tolerance = 4;
            var paperRealSizes = new Dictionary<PaperFormat, (int Width, int Height)[]>()
            {
                { PaperFormat.Letter,    new[] {(611, 791) } }, //letter     612  792
                { PaperFormat.Tabloid,   new[] {(791, 1223) } },//ledger     792  1224
                { PaperFormat.A0,        new[] { (841, 1189) } }, // A0       841   1189
                { PaperFormat.A1,        new[] { (594, 840) } },  // A1       594   841
                { PaperFormat.A2,        new[] { (419, 594) } },  // A2       420   594
                { PaperFormat.A3,        new[] { (297, 418) } },  // A3       297   420
                { PaperFormat.A4,        new[] { (707, 999), (727, 1030) } },
                { PaperFormat.A5,        new[] { (497, 707), (514, 727) } },
                { PaperFormat.A6,        new[] { (539, 718), (521, 755) } },
                { PaperFormat.Legal,     new[] { (610, 1006) } },            //ANSI Exec A 610  1006
                { PaperFormat.A7,        new[] { (282, 418) } },
                { PaperFormat.AnsiC,     new[] { (1223,1583) } },             //ANSI Exec B  1224  1584  
                { PaperFormat.AnsiD,     new[] { (1583,2448) } },             //ANSI Exec C  1584  2449
                { PaperFormat.AnsiE,     new[] { (2448,3169) } },             //ANSI Exec D  2448  3168
                { PaperFormat.A8,        new[] { (395,611) } }
            };
            foreach (var keyValuePair in paperRealSizes)
            {
                var sizes = keyValuePair.Value;
                foreach ((int Width, int Height) size in sizes)
                {
                    // Example: a 612×792 page matches Letter, because 612 lies in 611..614 and 792
                    // lies in 791..794.
                    if (InRange(documentWidth, size.Width, tolerance) && InRange(documentHeight, size.Height, tolerance))
                    {
                        data.PaperFormat = keyValuePair.Key;
                        return;
                    }
                }
            }
            data.PaperFormat = PaperFormat.Unknown;
        }

        /// <summary>
        /// True when value lies between target and target + rangeCount - 1 inclusive; for example,
        /// target 297 with rangeCount 4 accepts 297 to 300 and rejects 296 and 301.
        /// </summary>
        private static bool InRange(int value, int target, int rangeCount)
        {
            return value >= target && !(value > target + rangeCount - 1);
        }

        /// <summary>
        /// Renders the 1-based page pageNumber at 300 dpi within its crop box as a JPEG at quality
        /// 100 and returns it AES-encrypted, positioned at 0. A null or empty input gives an empty,
        /// unencrypted MemoryStream instead.
        /// </summary>
        public static Stream CreatePreviewEncryptedStream(Stream documentStream, int pageNumber)
        {
            if (documentStream == null || documentStream.Length == 0)
            {
                Logger.General().Info("Preview creation", $"Preview was not created, because input stream is null or empty.");
                return new MemoryStream();
            }

            using (Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(documentStream))
            using (PdfConverter pdfConverter = new PdfConverter())
            {
                pdfConverter.BindPdf(pdfDocument);
                pdfConverter.StartPage = pageNumber;
                pdfConverter.EndPage = pageNumber;
                pdfConverter.Resolution = new Resolution(300);
                pdfConverter.CoordinateType = PageCoordinateType.CropBox;
                pdfConverter.DoConvert();

                using (MemoryStream imageMemoryStream = new MemoryStream())
                {
                    while (pdfConverter.HasNextImage())
                    {
                        var width = pdfDocument.Pages[pageNumber].GetPageRect(true).Width;
                        var height = pdfDocument.Pages[pageNumber].GetPageRect(true).Height;

                        // A page wider than it is high is rotated before its image is taken, and
                        // the size passed to GetNextImage is read afterwards with rotation taken
                        // into account.
                        if (width > height)
                        {
                            pdfDocument.PageInfo.IsLandscape = true;
                            pdfDocument.Pages[pageNumber].Rotate = Rotation.on270; // Rotate page by 270 degrees
                        }

                        pdfConverter.GetNextImage(imageMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg, pdfDocument.Pages[pageNumber].GetPageRect(true).Width, pdfDocument.Pages[pageNumber].GetPageRect(true).Height, 100);
                        // StartPage equals EndPage, so only this one page is converted; the buffer
                        // is rewound so the encryption reads it from the start.
                        imageMemoryStream.Position = 0;
                    }

                    // Encryption yields a separate stream, which is rewound so the caller reads it
                    // from the start.
                    var input = Crypter.EncryptFileAES(imageMemoryStream);
                    imageMemoryStream.Dispose();
                    input.Position = 0;
                    return input;
                }
            }
        }
    }
}
