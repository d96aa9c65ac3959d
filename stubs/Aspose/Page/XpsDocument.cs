// Stand-in for Aspose.Page (paid, not served): the XPS to PDF conversion the PrinterManager calls.
// The conversion is handed to xpstopdf (Debian libgxps-utils) when it is installed; without it
// Save throws NotSupportedException and the caller keeps the job as XPS.
using System;
using System.Diagnostics;
using System.IO;
using Aspose.Page.Xps.Presentation.Pdf;

namespace Aspose.Page
{
    /// <summary>
    /// The licence is read but not checked: the stand-in has no licensed features.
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
}

namespace Aspose.Page.Xps
{
    public class XpsLoadOptions
    {
    }

    public class XpsDocument
    {
        private readonly byte[] data;

        public XpsDocument(Stream stream, XpsLoadOptions options)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            data = ms.ToArray();
        }

        public void Save(PdfDevice device, PdfSaveOptions options)
        {
            string tmp = Path.GetTempFileName();
            string xps = tmp + ".xps";
            string pdf = Path.ChangeExtension(xps, ".pdf");
            try
            {
                File.WriteAllBytes(xps, data);
                Process p;
                try
                {
                    p = Process.Start(new ProcessStartInfo("xpstopdf", "\"" + xps + "\" \"" + pdf + "\"")
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });
                }
                catch (Exception ex)
                {
                    throw new NotSupportedException("XPS to PDF needs xpstopdf (libgxps-utils)", ex);
                }
                using (p)
                {
                    string err = p.StandardError.ReadToEnd();
                    p.WaitForExit(120000);
                    if (p.ExitCode != 0 || !File.Exists(pdf))
                        throw new InvalidDataException("xpstopdf: " + err);
                }
                using (var result = File.OpenRead(pdf))
                    result.CopyTo(device.Stream);
            }
            finally
            {
                File.Delete(tmp);
                File.Delete(xps);
                File.Delete(pdf);
            }
        }
    }
}

namespace Aspose.Page.Xps.Presentation.Pdf
{
    public enum PdfImageCompression { Auto, None, Rle, Flate, Lzw, Jpeg, Jpeg2000 }

    public enum PdfTextCompression { None, Rle, Lzw, Flate }

    public class PdfSaveOptions
    {
        public int JpegQualityLevel { get; set; }
        public PdfImageCompression ImageCompression { get; set; }
        public PdfTextCompression TextCompression { get; set; }
    }

    public class PdfDevice
    {
        public PdfDevice(Stream stream) { Stream = stream; }

        internal Stream Stream { get; private set; }
    }
}
