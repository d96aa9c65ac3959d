/*
 * Applies one embedded license text to the Cells, Slides, Words, Pdf and Email libraries of
 * Aspose. Init assembles the license XML as a single string and then hands each library its own
 * in-memory UTF-8 copy of it.
 */
using System.IO;
using Aspose.Cells;
using Aspose.Slides;
using Aspose.Words;
using Aspose.Pdf;
using Aspose.Email;
using Aspose.Pdf.Facades;
using System.Text;

namespace quaravan.Core.FilePrint
{
    public static class AsposeLicense
    {
        /// <summary>
        /// Has no guard against repeat calls and catches nothing, so an exception from one
        /// SetLicense call skips every library listed after it.
        /// </summary>
        public static void Init()
        {
            // Elements are joined with no line breaks; only the leading spaces written into each
            // piece separate them in the text.
            string license = string.Empty;
            license += "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            license += "<License>";
            license += "  <Data>";
            license += "    <LicensedTo>Example Company</LicensedTo>";
            license += "    <EmailTo>licensing@company.example</EmailTo>";
            license += "    <LicenseType>Developer OEM</LicenseType>";
            license += "    <LicenseNote>Limited to 1 developer, unlimited physical locations</LicenseNote>";
            license += "    <OrderID>YOUR_ORDER_ID</OrderID>";
            license += "    <UserID>YOUR_USER_ID</UserID>";
            license += "    <OEM>This is a redistributable license</OEM>";
            license += "    <Products>";
            license += "      <Product>Aspose.Total for .NET</Product>";
            license += "    </Products>";
            license += "    <EditionType>Enterprise</EditionType>";
            license += "    <SerialNumber>YOUR_SERIAL_NUMBER</SerialNumber>";
            license += "    <SubscriptionExpiry>20200114</SubscriptionExpiry>";
            license += "    <LicenseVersion>3.0</LicenseVersion>";
            license += "    <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions>";
            license += "  </Data>";
            license += "  <Signature>YOUR_LICENSE_SIGNATURE</Signature>";
            license += "</License>";

            // Each call gets a new stream positioned at zero, because reading a stream moves its
            // position and a shared stream would start later readers past the data.
            new Aspose.Cells.License().SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(license)));
            new Aspose.Slides.License().SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(license)));
            new Aspose.Words.License().SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(license)));
            new Aspose.Pdf.License().SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(license)));
            new Aspose.Email.License().SetLicense(new MemoryStream(Encoding.UTF8.GetBytes(license)));
        }
    }
}
