using System.Drawing;

namespace Service.Properties
{
  /// <summary>
  /// The header pictures and window icons of the products that have their own (blank placeholders,
  /// embedded beside this file; the icons hold classic BMP entries, which Mono reads).
  /// </summary>
  internal static class Resources
  {
    internal static Image head_mops { get { return Image.FromStream(Stream("head_mops.png")); } }
    internal static Image head_tallezo { get { return Image.FromStream(Stream("head_tallezo.png")); } }
    internal static Icon mops { get { return new Icon(Stream("mops.ico")); } }
    internal static Icon tallezo { get { return new Icon(Stream("tallezo.ico")); } }

    private static System.IO.Stream Stream(string name)
    {
      return typeof(Resources).Assembly.GetManifestResourceStream("Service.Properties." + name);
    }
  }
}
