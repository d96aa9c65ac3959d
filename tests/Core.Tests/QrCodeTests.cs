using System.Collections.Generic;
using System.Drawing;
using System.IO;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.QrCode;
using quaravan.Core.Util;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class QrCodeTests
    {
        [Fact]
        public void AReleasePointGetsAQrImageAndASheetListsEveryReleaseWithItsImage()
        {
            TestConfigFactory.Register();
            OID oid = new Fake<OID>().On("ToString", a => "5f00000000000000000000aa").Object;
            var release = new Fake<IMobileRelease>().Set("Oid", oid).Set("Name", "Floor 2 <east>").Object;
            SchedulerTests.Register(("mobileReleaseFactory", new Fake<IMobileReleaseFactory>().On("GetAll", a => new List<IMobileRelease> { release }).Object));

            QrUtility.RenderImage(oid, 120);
            string image = QrUtility.GetAbsoluteFilePath(oid);

            // The web server's folder of passing files, part of the installed web tree.
            Directory.CreateDirectory(Application.WebTempDirectory);
            FileInfo sheet = new QrCodesHtmlCreator().GeneratePage();
            string html = File.ReadAllText(sheet.FullName);
            Assert.Contains("5f00000000000000000000aa.png' class='qr'", html);
            Assert.Contains("Floor 2 &lt;east&gt;", html);
            // One release fills the row with two empty cells.
            Assert.Equal(2, html.Split(new[] { "<td>&nbsp;</td>" }, System.StringSplitOptions.None).Length - 1);

            // The image is where the sheet's link asks for it under the web folder (read as the web server reads it).
            string src = System.Text.RegularExpressions.Regex.Match(html, "<img src='([^']+)'").Groups[1].Value;
            using (var bitmap = new Bitmap(File.OpenRead(Application.WebDirectory.Replace('\\', '/') + src)))
            {
                Assert.Equal(120, bitmap.Width);
                Assert.Equal(120, bitmap.Height);
                // The code is drawn: the middle row holds both dark and light modules.
                var shades = new HashSet<int>();
                for (int x = 0; x < bitmap.Width; x++)
                    shades.Add(bitmap.GetPixel(x, bitmap.Height / 2).ToArgb());
                Assert.Contains(Color.Black.ToArgb(), shades);
                Assert.Contains(Color.White.ToArgb(), shades);
            }
            sheet.Delete();

            QrUtility.DeleteImage(oid);
            Assert.False(File.Exists(image));
        }
    }
}
