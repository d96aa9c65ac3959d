using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Pdf;
using ColorType = Aspose.Pdf.ColorType;
using quaravan.ToolBox.Common;
using System.IO;
using quaravan.ToolBox.Misc;
using quaravan.PrinterManager.Log;

namespace quaravan.PrinterManager.Monitor
{
    internal class PdfAnalyzer
    {
        /// <summary>
        /// The caller keeps ownership of the stream; only the Aspose document built on it is
        /// disposed here.
        /// </summary>
        public static PJAnalysis GetPdfAnalysisData(Stream document)
        {
            PJAnalysis pjAnalysis = new PJAnalysis();

            XpsToPdfConverter.Init();

            // Initialize the object
            double widthOfTotalDocument;
            double heightOfTotalDocument;
            Document pdfDocument = new Document(document);

            try
            {
                // Access the PDF properties to find total number of pages
                pjAnalysis.TotalPages = pdfDocument.Pages.Count;

                // An empty document leaves Format, BwPages and ColorPages at their defaults and
                // only logs.
                if (pdfDocument.Pages.Count > 0)
                {
                    // Create dictionary to store all pages' size of total ('source') document
                    Dictionary<int, SizeValuesPair<double, double>> sizesOfPages = new Dictionary<int, SizeValuesPair<double, double>>();

                    // Fill up the list with pages' size
                    for (int i = 1; i <= pdfDocument.Pages.Count; i++)
                    {
                        var pageWidth = pdfDocument.Pages[i].GetPageRect(true).Width;
                        var pageHeight = pdfDocument.Pages[i].GetPageRect(true).Height;

                        // Add them to the dictionary
                        sizesOfPages.Add(i, new SizeValuesPair<double, double>(pageWidth, pageHeight));
                    }

                    // Find if all pages after each other have equal sizes
                    // Sometimes one document with multiple pages can contain different sizes of page (i.e. one page 1024x1024 and the others are 1024x960)

                    // Count of pages which have the same size
                    int counterOfEqualAfterPageSizes = 0;
                    // Counts the leading run of pages that match page 1; a single differing page
                    // stops the count, so the total only equals the page count when all pages
                    // match.
                    for (int i = 1; i <= sizesOfPages.Count; i++)
                    {
                        // If current value not equal to the first, so compare the next page and so on
                        if (!sizesOfPages.First().Value.Equals(sizesOfPages[i]))
                            break;
                        else
                            counterOfEqualAfterPageSizes++;
                    }

                    // If all pages after each other are the same so take size any of them (first one)
                    // Otherwise take the size of the widest page
                    if (counterOfEqualAfterPageSizes == pdfDocument.Pages.Count)
                    {
                        // Get the list key list to get the size of the first page
                        sizesOfPages.TryGetValue(sizesOfPages.Keys.First(), out var pageValue);

                        widthOfTotalDocument = pageValue.Width;
                        heightOfTotalDocument = pageValue.Height;
                    }
                    else
                    {
                        // On a tie in width, the first page in dictionary order wins.
                        var pageSize = sizesOfPages.OrderByDescending(size => { return size.Value.Width; }).First();
                        widthOfTotalDocument = pageSize.Value.Width;
                        heightOfTotalDocument = pageSize.Value.Height;
                    }

                    // Puts the short side first so portrait and landscape pages map to the same
                    // table entry.
                    if (widthOfTotalDocument > heightOfTotalDocument)
                    {
                        // Swap values
                        double tempWidth = widthOfTotalDocument;
                        widthOfTotalDocument = heightOfTotalDocument;
                        heightOfTotalDocument = tempWidth;
                    }

                    // Casting truncates, so 595.28 x 841.89 points become 595 x 841, which falls
                    // in the A4 ranges.
                    DetectPaperFormat(pjAnalysis, (int)widthOfTotalDocument, (int)heightOfTotalDocument);
                    GetBwAndColorPagesCount(pdfDocument, out var bwPages, out var colorPages);
                    pjAnalysis.BwPages = bwPages;
                    pjAnalysis.ColorPages = colorPages;
                }
                else
                    Logger.System(nameof(GetPdfAnalysisData)).Error("Count of pages in Pdf Document is invalid:" + pdfDocument.Pages.Count);

                return pjAnalysis;
            }
            finally
            {
                pdfDocument?.Dispose();
            }
        }

        /// <summary>
        /// Pages with another or undefined colour type count toward neither total, so the two
        /// counts may add up to less than TotalPages.
        /// </summary>
        private static void GetBwAndColorPagesCount(Document pdfDocument, out int bwPageCount, out int colorPageCount)
        {
            bwPageCount = 0;
            colorPageCount = 0;
            for (int pageIndex = 1; pageIndex <= pdfDocument.Pages.Count; pageIndex++)
            {
                switch (pdfDocument.Pages[pageIndex].ColorType)
                {
                    case ColorType.Grayscale:
                        bwPageCount++;
                        break;
                    case ColorType.BlackAndWhite:
                        bwPageCount++;
                        break;
                    case ColorType.Rgb:
                        colorPageCount++;
                        break;
                    case ColorType.Undefined:
                        Console.WriteLine("Page # -" + pageIndex + " Color is undefined..");
                        break;
                }
            }
        }

        private static void DetectPaperFormat(PJAnalysis pJAnalysis, int documentWidth, int documentHeight)
        {
            // Each dimension matches its table value plus up to rangeCount - 1 points.
            int rangeCount = 4;
            var paperFormats = new Dictionary<PaperFormat, ValueTuple<int, int>[]>()
                {
                    { PaperFormat.Letter, new [] { (611, 791) } },
                    { PaperFormat.Tabloid, new [] { (791, 1223) } },

                    { PaperFormat.A3, new [] { (841, 1189) } },
                    { PaperFormat.A4, new [] { (594, 840) } },
                    { PaperFormat.A5, new [] { (419, 594) } },
                    { PaperFormat.A6, new [] { (297, 418) } },

                    { PaperFormat.SRA3, new [] { (707, 999), (727, 1030) } },
                    { PaperFormat.SRA4, new [] { (497, 707), (514, 727) } },

                    { PaperFormat.DL_Envelope, new [] { (539, 718), (521, 755) } },

                    { PaperFormat.Legal, new [] { (610, 1006) } },
                    { PaperFormat.Postcard, new [] { (282, 418) } },

                    { PaperFormat.AnsiC, new [] { (1223, 1583) } },
                    { PaperFormat.AnsiD, new [] { (1583, 2448) } },
                    { PaperFormat.AnsiE, new [] { (2448, 3169) } },
                    { PaperFormat.Invoice, new [] { (395, 611) } }
                };

            // Loop through to get the exact given paper format
            foreach (var pair in paperFormats)
            {
                // Some paper format has two equal sizes, so loop through both
                foreach (var sizePair in pair.Value)
                {
                    if (InRange(documentWidth, sizePair.Item1, rangeCount)
                        && InRange(documentHeight, sizePair.Item2, rangeCount))
                    {
                        pJAnalysis.Format = pair.Key.ToString();
                        return;
                    }
                }
            }

            // Or default size of paper format is unknown
            pJAnalysis.Format = PaperFormat.Unknown.ToString();
        }

        /// <summary>
        /// One-sided window: with target 594 and rangeCount 4, the values 594 to 597 match.
        /// </summary>
        private static bool InRange(int value, int target, int rangeCount)
        {
            return value >= target && value <= (target + (rangeCount - 1));
        }

        /// <summary>
        /// Class presents a pair of width and height size which belong to a page.
        /// </summary>
        /// <typeparam name="TWidth">The type of the width storing value.</typeparam>
        /// <typeparam name="THeight">>The type of the height storing value.</typeparam>
        public sealed class SizeValuesPair<TWidth, THeight> : IEquatable<SizeValuesPair<TWidth, THeight>>
        {
            private readonly TWidth width;
            private readonly THeight height;

            /// <summary>
            /// Initializes an instance of <see cref="SizeValuesPair{TWidth,THeight}"/> class.
            /// </summary>
            /// <param name="width">The width component of the pair.</param>
            /// <param name="height">The height component of the pair.</param>
            public SizeValuesPair(TWidth width, THeight height)
            {
                this.width = width;
                this.height = height;
            }

            /// <summary>
            /// Gets the width component of the pair.
            /// </summary>
            public TWidth Width => width;

            /// <summary>
            /// Gets the height component of the pair.
            /// </summary>
            public THeight Height => height;

            /// <summary>
            /// Only IEquatable is implemented, so GetHashCode is not overridden; instances should
            /// not be used as dictionary keys.
            /// </summary>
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
    }
}
