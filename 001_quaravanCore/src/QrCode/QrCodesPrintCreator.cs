/*
 * Abstract base for QR-code print output: subclasses build the file in GeneratePage, and
 * GetFileName gives them a target path in the web temp directory.
 */
namespace quaravan.Core.QrCode
{
    using System.IO;
    using quaravan.Core.App;
    using quaravan.Core.DB;
    using quaravan.ToolBox.Misc;

    /// <summary>
    /// Base abstract class of the qr codes print generator.
    /// </summary>
    internal abstract class QrCodesPrintCreator
    {
        #region Abstract Methods

        public abstract FileInfo GeneratePage();

        #endregion

        #region Public Methods

        public FileInfo GetFileName(string extension)
        {
            // Next(100, 999) yields 100 to 998, so names look like prefix_457.pdf; pass the
            // extension without its dot.
            var filename = string.Format("{0}_{1}." + extension, Common.QrCodesFilePrefix, RandomProvider.GetThreadRandom().Next(100, 999));
            return new FileInfo(Path.Combine(Application.WebTempDirectory, filename));
        }

        #endregion
    }
}
