using System.Drawing;

namespace EF.PrintClient.Properties
{
    /// <summary>
    /// The program's images, embedded beside this file: the tray and window icon and the product logo
    /// of the job dialog (blank placeholders; the icon holds classic BMP entries, which Mono reads).
    /// </summary>
    internal static class Resources
    {
        internal static Icon e_FOLLOW_taskbar
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("EF.PrintClient.Properties.e_FOLLOW_taskbar.ico")); }
        }

        internal static Image bririTo_logo
        {
            get { return Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("EF.PrintClient.Properties.bririTo_logo.png")); }
        }
    }
}
