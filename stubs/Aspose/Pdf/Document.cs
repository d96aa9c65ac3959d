// Stand-in for Aspose.Pdf (paid, not served): the members the PrinterManager's PDF analysis calls.
// Pages and page sizes are read with PdfPig; the colour of each page is measured with
// Ghostscript's "inkcov" device when gs is installed, else it is Undefined.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;

namespace Aspose.Pdf
{
    public enum ColorType { Rgb, Grayscale, BlackAndWhite, Undefined }

    /// <summary>
    /// The licence is read but not checked: the stand-in has no licensed features, it always runs
    /// as the unlicensed library does.
    /// </summary>
    public class License
    {
        public void SetLicense(Stream licenseStream)
        {
            if (licenseStream == null)
                throw new ArgumentNullException(nameof(licenseStream));
            new StreamReader(licenseStream).ReadToEnd();
        }
    }

    public class Rectangle
    {
        public Rectangle(double llx, double lly, double urx, double ury)
        {
            LLX = llx; LLY = lly; URX = urx; URY = ury;
        }

        public double LLX { get; private set; }
        public double LLY { get; private set; }
        public double URX { get; private set; }
        public double URY { get; private set; }
        public double Width { get { return URX - LLX; } }
        public double Height { get { return URY - LLY; } }
    }

    public class Page
    {
        private readonly Document document;
        private readonly int number;
        private readonly double width, height;

        internal Page(Document document, int number, double width, double height)
        {
            this.document = document;
            this.number = number;
            this.width = width;
            this.height = height;
        }

        /// <summary>The page box in points; considerRotation swaps the sides of a turned page.</summary>
        public Rectangle GetPageRect(bool considerRotation)
        {
            return new Rectangle(0, 0, width, height);
        }

        public ColorType ColorType { get { return document.PageColor(number); } }

        /// <summary>The turn the page is shown and printed with.</summary>
        public Rotation Rotate { get; set; }
    }

    public class PageCollection
    {
        private readonly List<Page> pages;

        internal PageCollection(List<Page> pages) { this.pages = pages; }

        public int Count { get { return pages.Count; } }

        /// <summary>1-based, as in Aspose.</summary>
        public Page this[int index] { get { return pages[index - 1]; } }
    }

    public class Document : IDisposable
    {
        private readonly byte[] data;
        private ColorType[] colors;

        public Document(Stream input)
        {
            var ms = new MemoryStream();
            input.CopyTo(ms);
            data = ms.ToArray();
            var pages = new List<Page>();
            using (var pdf = PdfDocument.Open(data))
            {
                for (int i = 1; i <= pdf.NumberOfPages; i++)
                {
                    var p = pdf.GetPage(i);
                    bool turned = p.Rotation.Value % 180 != 0;
                    pages.Add(new Page(this, i, turned ? p.Height : p.Width, turned ? p.Width : p.Height));
                }
            }
            Pages = new PageCollection(pages);
        }

        public PageCollection Pages { get; private set; }

        public PageInfo PageInfo { get; } = new PageInfo();

        internal byte[] Data { get { return data; } }

        internal ColorType PageColor(int number)
        {
            if (colors == null)
                colors = MeasureColors();
            return number - 1 < colors.Length ? colors[number - 1] : ColorType.Undefined;
        }

        /// <summary>
        /// gs -sDEVICE=inkcov prints "C M Y K CMYK OK" per page: any cyan, magenta or yellow makes a
        /// colour page, black only a grayscale one, no ink a blank (black and white) one.
        /// </summary>
        private ColorType[] MeasureColors()
        {
            var result = Enumerable.Repeat(ColorType.Undefined, Pages.Count).ToArray();
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, data);
                var psi = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=inkcov -o - \"" + file + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var gs = Process.Start(psi))
                {
                    string output = gs.StandardOutput.ReadToEnd();
                    gs.WaitForExit(60000);
                    int page = 0;
                    foreach (var line in output.Split('\n'))
                    {
                        var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length < 4 || page >= result.Length)
                            continue;
                        var ink = parts.Take(4).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        result[page++] = ink[0] + ink[1] + ink[2] > 0.0001 ? ColorType.Rgb
                            : ink[3] > 0.0001 ? ColorType.Grayscale : ColorType.BlackAndWhite;
                    }
                }
            }
            catch (Exception)
            {
                // No Ghostscript: the colour stays undefined.
            }
            finally
            {
                File.Delete(file);
            }
            return result;
        }

        public void Dispose() { }
    }
}
