// Stand-in for Aspose.Words, Aspose.Cells and Aspose.Slides (paid, not served): the members
// quaravan.Core's FilePrint calls to turn uploads and mails into PDF. Images are laid out on PDF
// pages with the served PdfPig builder; Word, MHTML, spreadsheet and presentation files are
// converted by LibreOffice (soffice --headless) when it is installed, else the conversion throws,
// as the callers expect of a file they cannot convert.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace Aspose.Words
{
    public class License
    {
        /// <summary>The licence is read but not checked: the stand-in has no licensed features.</summary>
        public void SetLicense(Stream licenseStream)
        {
            new StreamReader(licenseStream).ReadToEnd();
        }
    }

    public enum SaveFormat { Pdf, Docx, Html }

    public enum LoadFormat { Auto, Doc, Docx, Rtf, Html, Mhtml, Text }

    public class LoadOptions
    {
        public LoadFormat LoadFormat { get; set; }
    }

    public enum PaperSize { A3, A4, A5, B4, B5, Letter, Legal, Tabloid, Executive }

    public static class ConvertUtil
    {
        public static double PixelToPoint(double pixels)
        {
            return pixels * 72.0 / 96.0;
        }
    }

    public class PageSetup
    {
        private PaperSize paperSize = PaperSize.A4;

        public PaperSize PaperSize
        {
            get { return paperSize; }
            set
            {
                paperSize = value;
                double[] size = Size(value);
                PageWidth = size[0];
                PageHeight = size[1];
            }
        }

        public double PageWidth { get; set; } = 595.3;
        public double PageHeight { get; set; } = 841.9;
        public double TopMargin { get; set; } = 72;
        public double BottomMargin { get; set; } = 72;
        public double LeftMargin { get; set; } = 72;
        public double RightMargin { get; set; } = 72;

        private static double[] Size(PaperSize size)
        {
            switch (size)
            {
                case PaperSize.A3: return new[] { 841.9, 1190.6 };
                case PaperSize.A5: return new[] { 419.5, 595.3 };
                case PaperSize.B4: return new[] { 708.7, 1000.6 };
                case PaperSize.B5: return new[] { 498.9, 708.7 };
                case PaperSize.Letter: return new[] { 612.0, 792.0 };
                case PaperSize.Legal: return new[] { 612.0, 1008.0 };
                case PaperSize.Tabloid: return new[] { 792.0, 1224.0 };
                case PaperSize.Executive: return new[] { 522.0, 756.0 };
                default: return new[] { 595.3, 841.9 };
            }
        }
    }

    public class Section
    {
        public PageSetup PageSetup { get; } = new PageSetup();
    }

    public class Document
    {
        private readonly byte[] source;
        private readonly string sourceExtension;
        internal readonly List<KeyValuePair<Drawing.Shape, byte[]>> Images = new List<KeyValuePair<Drawing.Shape, byte[]>>();

        public Document()
        {
            FirstSection = new Section();
        }

        public Document(Stream stream) : this(stream, new LoadOptions()) { }

        public Document(Stream stream, LoadOptions loadOptions) : this()
        {
            var ms = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(ms);
            source = ms.ToArray();
            sourceExtension = loadOptions.LoadFormat == LoadFormat.Mhtml ? ".mht"
                : loadOptions.LoadFormat == LoadFormat.Html ? ".html"
                : loadOptions.LoadFormat == LoadFormat.Rtf ? ".rtf"
                : loadOptions.LoadFormat == LoadFormat.Text ? ".txt"
                : loadOptions.LoadFormat == LoadFormat.Doc ? ".doc" : ".docx";
        }

        internal Section FirstSection { get; private set; }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            if (saveFormat != SaveFormat.Pdf)
                throw new NotSupportedException("The document stand-in writes PDF only.");
            byte[] pdf = source != null ? Office.ConvertToPdf(source, sourceExtension) : BuildImagePdf();
            stream.Write(pdf, 0, pdf.Length);
        }

        public void Save(Stream stream, Saving.PdfSaveOptions options)
        {
            Save(stream, SaveFormat.Pdf);
        }

        public void Save(string fileName)
        {
            using (var file = File.Create(fileName))
                Save(file, SaveFormat.Pdf);
        }

        /// <summary>One page of the section's size per inserted image, placed at the margins.</summary>
        private byte[] BuildImagePdf()
        {
            PageSetup setup = FirstSection.PageSetup;
            var builder = new PdfDocumentBuilder();
            foreach (var image in Images)
            {
                PdfPageBuilder page = builder.AddPage(setup.PageWidth, setup.PageHeight);
                double top = setup.PageHeight - setup.TopMargin;
                var place = new PdfRectangle(setup.LeftMargin, top - image.Key.Height, setup.LeftMargin + image.Key.Width, top);
                page.AddPng(image.Value, place);
            }
            if (Images.Count == 0)
                builder.AddPage(setup.PageWidth, setup.PageHeight);
            return builder.Build();
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public Section CurrentSection { get { return document.FirstSection; } }

        public PageSetup PageSetup { get { return document.FirstSection.PageSetup; } }

        public Drawing.Shape InsertImage(Stream stream, double width, double height)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            using (var image = System.Drawing.Image.FromStream(stream))
                return Insert(image, width, height);
        }

        public Drawing.Shape InsertImage(System.Drawing.Image image)
        {
            return Insert(image, ConvertUtil.PixelToPoint(image.Width), ConvertUtil.PixelToPoint(image.Height));
        }

        private Drawing.Shape Insert(System.Drawing.Image image, double width, double height)
        {
            var png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            var shape = new Drawing.Shape { Width = width, Height = height };
            document.Images.Add(new KeyValuePair<Drawing.Shape, byte[]>(shape, png.ToArray()));
            return shape;
        }
    }

    /// <summary>LibreOffice's headless converter.</summary>
    internal static class Office
    {
        internal static byte[] ConvertToPdf(byte[] data, string extension)
        {
            string folder = Path.Combine(Path.GetTempPath(), "office_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string input = Path.Combine(folder, "document" + extension);
                File.WriteAllBytes(input, data);
                var psi = new ProcessStartInfo("soffice", "--headless --convert-to pdf --outdir \"" + folder + "\" \"" + input + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                Process process;
                try
                {
                    process = Process.Start(psi);
                }
                catch (Exception ex)
                {
                    throw new NotSupportedException("No converter for " + extension + " files (LibreOffice is not installed).", ex);
                }
                using (process)
                {
                    process.StandardOutput.ReadToEndAsync();
                    process.StandardError.ReadToEnd();
                    if (!process.WaitForExit(120000))
                    {
                        process.Kill();
                        throw new TimeoutException("The conversion of a " + extension + " file did not finish.");
                    }
                }
                string output = Path.Combine(folder, "document.pdf");
                if (!File.Exists(output))
                    throw new InvalidOperationException("The " + extension + " file could not be converted to PDF.");
                return File.ReadAllBytes(output);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}

namespace Aspose.Words.Drawing
{
    public enum WrapType { None, Inline, TopBottom, Square, Tight, Through }

    public class Shape
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public WrapType WrapType { get; set; }
        public bool BehindText { get; set; }
    }
}

namespace Aspose.Words.Saving
{
    public class PdfSaveOptions
    {
    }
}

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream licenseStream)
        {
            new StreamReader(licenseStream).ReadToEnd();
        }
    }

    public enum SaveFormat { Pdf, Xlsx }

    public class Workbook
    {
        private readonly byte[] data;

        public Workbook(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            data = ms.ToArray();
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            if (saveFormat != SaveFormat.Pdf)
                throw new NotSupportedException("The workbook stand-in writes PDF only.");
            byte[] pdf = Aspose.Words.Office.ConvertToPdf(data, ".xlsx");
            stream.Write(pdf, 0, pdf.Length);
        }
    }
}

namespace Aspose.Slides
{
    public class License
    {
        public void SetLicense(Stream licenseStream)
        {
            new StreamReader(licenseStream).ReadToEnd();
        }
    }

    public sealed class Presentation : IDisposable
    {
        private readonly byte[] data;

        public Presentation(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            data = ms.ToArray();
        }

        public void Save(Stream stream, Export.SaveFormat saveFormat)
        {
            if (saveFormat != Export.SaveFormat.Pdf)
                throw new NotSupportedException("The presentation stand-in writes PDF only.");
            byte[] pdf = Aspose.Words.Office.ConvertToPdf(data, ".pptx");
            stream.Write(pdf, 0, pdf.Length);
        }

        public void Dispose() { }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Pdf, Pptx }
}
