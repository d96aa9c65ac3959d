/*
 * Renders the text of an OID as a PNG QR code in the web directory's QR subdirectory and can
 * delete that image again, naming the file after the OID. Both operations log failures to the
 * system log instead of throwing.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.Core.DB;
namespace quaravan.Core.Util
{
    using QrCode = Gma.QrCodeNet.Encoding.QrCode;

    internal static class QrUtility
    {
        private readonly static ImageFormat IMAGEFORMAT = ImageFormat.Png;
        /// <summary>
        /// Static readonly, so the directory is fixed when the class is first used.
        /// </summary>
        private readonly static string ABSOLUTEDIRPATH = Application.WebDirectory + Application.QrSubDirectory;
        public static string GetAbsoluteFilePath(OID oid)
        {
            var relativePath = GetFileName(oid);
            return Path.Combine(ABSOLUTEDIRPATH, relativePath);
        }
        public static string GetFileName(OID oid)
        {
            // Example: an OID whose text is X gives "X.png", since ImageFormat.Png prints as
            // "Png".
            return oid.ToString() + "." + IMAGEFORMAT.ToString().ToLower();
        }
        public static void RenderImage(OID oid, int edgeLength)
        {
            try
            {
                var text = oid.ToString();
                QrEncoder e = new QrEncoder(ErrorCorrectionLevel.M);
                QrCode qr = new QrCode();
                e.TryEncode(text, out qr);

                MemoryStream memoryStream = new MemoryStream();
                // Draws the matrix at a fixed size of edgeLength pixels with no quiet-zone margin,
                // black on white, into memory. The bitmap is then loaded from that stream and
                // saved to disk.
                new GraphicsRenderer(new FixedCodeSize(edgeLength, QuietZoneModules.Zero), Brushes.Black, Brushes.White).WriteToStream(qr.Matrix, IMAGEFORMAT, memoryStream);

                var image = new Bitmap(memoryStream);
                Directory.CreateDirectory(ABSOLUTEDIRPATH);
                var absolutePath = GetAbsoluteFilePath(oid);
                // File.Create overwrites an existing image for the same OID.
                using (var file = File.Create(absolutePath)) image.Save(file, IMAGEFORMAT);
            }
            catch (Exception e)
            {
                Logger.System().Error("Couldn't create QR code image: " + e);
            }
        }
        public static void DeleteImage(OID oid)
        {
            try
            {
                File.Delete(GetAbsoluteFilePath(oid));
            }
            catch (Exception e)
            {
                Logger.System().Error("Couldn't delete QR code image: " + e);
            }
        }
    }
}
