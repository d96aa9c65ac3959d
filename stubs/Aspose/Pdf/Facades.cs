// Stand-in for Aspose.Pdf (paid, not served): the page-to-image conversion and printing members
// quaravan.Core's FilePrint calls. Pages are rendered with Ghostscript (gs) and printed through
// CUPS (lp); without these programs the calls throw, as the callers expect of a failed conversion
// or print.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace Aspose.Pdf
{
    public enum Rotation { None, on90, on180, on270 }

    public class PageInfo
    {
        public bool IsLandscape { get; set; }
    }

    /// <summary>A paper size in points.</summary>
    public class PageSize
    {
        public static readonly PageSize A4 = new PageSize(595, 842, "A4");
        public static readonly PageSize A3 = new PageSize(842, 1190, "A3");
        public static readonly PageSize PageLetter = new PageSize(612, 792, "Letter");

        private readonly string name;

        public PageSize(float width, float height) : this(width, height, null) { }

        private PageSize(float width, float height, string name)
        {
            Width = width;
            Height = height;
            this.name = name;
        }

        public float Width { get; private set; }
        public float Height { get; private set; }

        public override string ToString()
        {
            return name ?? (Width + "x" + Height);
        }
    }

    internal static class Tools
    {
        /// <summary>Runs a program, waits at most two minutes; throws on failure or absence.</summary>
        internal static void Run(string program, string arguments)
        {
            var psi = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(psi))
            {
                process.StandardOutput.ReadToEndAsync();
                string error = process.StandardError.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException(program + " did not finish.");
                }
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed (" + process.ExitCode + "): " + error);
            }
        }
    }
}

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value) { X = value; Y = value; }
        public int X { get; private set; }
        public int Y { get; private set; }
    }
}

namespace Aspose.Pdf.Facades
{
    public enum PageCoordinateType { MediaBox, CropBox }

    /// <summary>Renders the pages StartPage..EndPage as images, one after the other.</summary>
    public sealed class PdfConverter : IDisposable
    {
        private Document document;
        private readonly Queue<string> images = new Queue<string>();
        private string folder;

        public int StartPage { get; set; } = 1;
        public int EndPage { get; set; }
        public Devices.Resolution Resolution { get; set; } = new Devices.Resolution(150);
        public PageCoordinateType CoordinateType { get; set; }

        public void BindPdf(Document document)
        {
            this.document = document;
        }

        public void DoConvert()
        {
            folder = Path.Combine(Path.GetTempPath(), "pdfconv_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string pdf = Path.Combine(folder, "in.pdf");
            File.WriteAllBytes(pdf, document.Data);
            int last = EndPage > 0 ? EndPage : document.Pages.Count;
            string box = CoordinateType == PageCoordinateType.CropBox ? " -dUseCropBox" : "";
            Tools.Run("gs", "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=png16m" + box + " -r" + Resolution.X + " -dFirstPage=" + StartPage + " -dLastPage=" + last
                + " -o \"" + Path.Combine(folder, "page%04d.png") + "\" \"" + pdf + "\"");
            for (int i = 1; i <= last - StartPage + 1; i++)
            {
                string file = Path.Combine(folder, string.Format("page{0:0000}.png", i));
                if (File.Exists(file))
                    images.Enqueue(file);
            }
        }

        public bool HasNextImage()
        {
            return images.Count > 0;
        }

        /// <summary>Writes the next page image in the format, scaled to width x height (points at 72 dpi give pixels).</summary>
        public void GetNextImage(Stream output, ImageFormat format, double width, double height, int quality)
        {
            using (var image = System.Drawing.Image.FromFile(images.Dequeue()))
            using (var scaled = new System.Drawing.Bitmap(image, Math.Max(1, (int)width), Math.Max(1, (int)height)))
            {
                scaled.Save(output, format);
            }
        }

        public void Dispose()
        {
            if (folder != null && Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    /// <summary>Prints a PDF to a named printer through CUPS (lp).</summary>
    public sealed class PdfViewer : IDisposable
    {
        private string file;
        private bool temporary;

        public PdfViewer() { }

        public PdfViewer(Document document)
        {
            file = Path.GetTempFileName();
            temporary = true;
            File.WriteAllBytes(file, document.Data);
        }

        public bool AutoResize { get; set; }
        public bool AutoRotate { get; set; }
        public bool PrintPageDialog { get; set; }
        public string PrinterJobName { get; set; }

        public void BindPdf(string fileName)
        {
            file = fileName;
        }

        public void PrintDocumentWithSettings(PageSettings pageSettings, PrinterSettings printerSettings)
        {
            string options = AutoResize ? " -o fit-to-page" : "";
            if (pageSettings != null && pageSettings.PaperSize != null && !string.IsNullOrEmpty(pageSettings.PaperSize.PaperName))
                options += " -o media=" + pageSettings.PaperSize.PaperName;
            string title = string.IsNullOrEmpty(PrinterJobName) ? "" : " -t \"" + PrinterJobName.Replace("\"", "'") + "\"";
            Tools.Run("lp", "-d \"" + printerSettings.PrinterName + "\"" + title + options + " \"" + file + "\"");
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (temporary && file != null && File.Exists(file))
                File.Delete(file);
            temporary = false;
        }
    }
}
