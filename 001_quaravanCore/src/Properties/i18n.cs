using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

namespace quaravan.Core.Properties
{
    /// <summary>
    /// The built-in language tables. Each resource is one whole "key=value" text table, shipped as
    /// the embedded text file Properties/lang_xx.txt; a language without a file has no table.
    /// </summary>
    internal class i18n
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new TextTableResourceManager();
                }
                return resourceMan;
            }
        }

        internal static string lang_en
        {
            get { return ResourceManager.GetString("lang_en"); }
        }
    }

    /// <summary>
    /// Other texts of the core: textignore is the list of keys and values each product leaves out of
    /// the language files it writes.
    /// </summary>
    internal class Resources
    {
        internal static string textignore
        {
            get { return i18n.ResourceManager.GetString("textignore") ?? string.Empty; }
        }
    }

    /// <summary>
    /// Reads a resource name as the embedded text file quaravan.Core.Properties.NAME.txt.
    /// </summary>
    internal sealed class TextTableResourceManager : ResourceManager
    {
        public override string GetString(string name)
        {
            return GetString(name, null);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            Assembly assembly = typeof(TextTableResourceManager).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream("quaravan.Core.Properties." + name + ".txt"))
            {
                if (stream == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
