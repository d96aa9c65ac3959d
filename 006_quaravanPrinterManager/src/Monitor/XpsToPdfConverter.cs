/*
 * Converts XPS documents to PDF with the Aspose libraries. Init loads a license from an XML text
 * built in memory and applies it to both Aspose.Page and Aspose.Pdf. ConvertXpsToPdf calls Init on
 * every conversion, then reads the XPS input and writes the PDF into the caller's stream.
 */
using Aspose.Page;
using Aspose.Page.Xps;
using Aspose.Page.Xps.Presentation.Pdf;
using quaravan.PrinterManager.Log;
using System.IO;
using System.Text;

namespace quaravan.PrinterManager.Monitor
{
    class XpsToPdfConverter
    {
        public static void Init()
        {
             
            // Each SetLicense call gets its own MemoryStream over the same bytes. This way,
            // neither call depends on where the other left a shared stream's position.
            UTF8Encoding decoder = new UTF8Encoding();
            string value = string.Empty;

            value += "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            value += "<License>";
            value += "  <Data>";
            value += "    <LicensedTo>LICENSEE_PLACEHOLDER</LicensedTo>";
            value += "    <EmailTo>licensing@company.example</EmailTo>";
            value += "    <LicenseType>Developer OEM</LicenseType>";
            value += "    <LicenseNote>Limited to 1 developer, unlimited physical locations</LicenseNote>";
            value += "    <OrderID>ORDER_ID_PLACEHOLDER</OrderID>";
            value += "    <UserID>USER_ID_PLACEHOLDER</UserID>";
            value += "    <OEM>This is a redistributable license</OEM>";
            value += "    <Products>";
            value += "      <Product>Aspose.Total for .NET</Product>";
            value += "    </Products>";
            value += "    <EditionType>Enterprise</EditionType>";
            value += "    <SerialNumber>SERIAL_NUMBER_PLACEHOLDER</SerialNumber>";
            value += "    <SubscriptionExpiry>20200114</SubscriptionExpiry>";
            value += "    <LicenseVersion>3.0</LicenseVersion>";
            value += "    <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions>";
            value += "  </Data>";
            value += "  <Signature>LICENSE_SIGNATURE_PLACEHOLDER</Signature>";
            value += "</License>";

            //  Load license from string
            var pageLicense = new Aspose.Page.License();
            pageLicense.SetLicense(new MemoryStream(decoder.GetBytes(value)));

            var pdfLicense = new Aspose.Pdf.License();
            pdfLicense.SetLicense(new MemoryStream(decoder.GetBytes(value)));
        }

        public static void ConvertXpsToPdf(Stream xpsStream, Stream outputStream)
        {
            try
            {
                // The license is set again before each conversion, so no separate start-up call is
                // needed.
                XpsToPdfConverter.Init();

                var inputDoc = new XpsDocument(xpsStream, new XpsLoadOptions());
                // Images are stored as JPEG at quality level 100, and text is Flate-compressed.
                PdfSaveOptions opts = new PdfSaveOptions
                {
                    JpegQualityLevel = 100,
                    ImageCompression = PdfImageCompression.Jpeg,
                    TextCompression = PdfTextCompression.Flate
                };

                var pdfDevice = new PdfDevice(outputStream);
                inputDoc.Save(pdfDevice, opts);

                // Rewinds the output so the caller can read the PDF from its start. A non-seekable
                // stream is left at its end. Neither stream is closed here, so the caller keeps
                // ownership of both.
                if (outputStream.CanSeek)
                {
                    outputStream.Position = 0;
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and rethrown, so the caller does not take an empty or partly
                // written output as a finished PDF.
                Logger.System().Error("Exception: " + ex);
                throw;
            }
        }        
    }
}
