using System.Drawing;
using System.IO;
using System.Reflection;

namespace quaravan.Solvimex.Connector.Properties
{
    /// <summary>
    /// The files the connector uploads to a device: the LDAP role mapping imported with the roles, and the
    /// icon of the home-screen button. Both are embedded in the assembly.
    /// </summary>
    internal static class Storage
    {
        internal static string LDAP_Role_Mapping
        {
            get
            {
                using (StreamReader reader = new StreamReader(Open("LDAP_Role.xml")))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        internal static Bitmap e_FOLLOW_512x512
        {
            get
            {
                using (Stream stream = Open("e_FOLLOW_512x512.png"))
                {
                    return new Bitmap(stream);
                }
            }
        }

        private static Stream Open(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("quaravan.Solvimex.Connector.Properties." + name);
        }
    }
}
