using System;
using System.Text;
using System.Net;
using System.Web;
using System.IO;

namespace quaravan.Core.App
{
    internal sealed class Licensing
    {
        internal class LicException : Exception
        {
            public LicException(string message) : base(message)
            { }
        }

        private static string getAddress()
        {
            if (Config.LocalLicenseServer)
            {
                if (ApplicationInfo.Product.Name == "MOPS")
                {
                    return "https://192.168.3.10:8443/license/mops";
                }
                else if (ApplicationInfo.Product.Name == "talleZo")
                {
                    return "https://192.168.3.10:8443/license/tallezo";
                }
                else
                {
                    return "https://192.168.3.10:8443/license/ef";
                }
            }
            else
            {
                if (ApplicationInfo.Product.Name == "MOPS")
                {
                    return "https://license.vendor.example/license/mops";
                }
                else if (ApplicationInfo.Product.Name == "talleZo")
                {
                    return "https://license.vendor.example/license/tallezo";
                }
                else
                {
                    return "https://license.vendor.example/license/ef";
                }
            }
    }

        private readonly ToolBox.Misc.TripleDESCrypter crypter = (ApplicationInfo.Product.Name == "MOPS")
                ? new ToolBox.Misc.TripleDESCrypter("MOPS_LICENSE_KEY_PLACEHOLDER", "MOPS_LICENSE_SALT_PLACEHOLDER", true)
                : (ApplicationInfo.Product.Name == "talleZo")
                    ? new ToolBox.Misc.TripleDESCrypter("TALLEZO_LICENSE_KEY_PLACEHOLDER", "TALLEZO_LICENSE_SALT_PLACEHOLDER", true)
                    : new ToolBox.Misc.TripleDESCrypter("EF_LICENSE_KEY_PLACEHOLDER", "EF_LICENSE_SALT_PLACEHOLDER", true);

        internal string GetLicense(string regKey)
        {
            string token = InstallToken.GetCurrentToken().ToString();
            string version = Installation.ProVersion.ToString().ToLower();
            string data = String.Format("q=1&r={0}&t={1}&p={2}", HttpUtility.UrlEncode(crypter.Encrypt(regKey)), HttpUtility.UrlEncode(crypter.Encrypt(token)), HttpUtility.UrlEncode(crypter.Encrypt(version)));

            string response = this.Send(data);
            if (response.StartsWith("@"))
            {
                throw new LicException(response.Substring(1));
            }
            else
            {
                return response;
            }
        }

        private string Send(string data)
        {
            string response = String.Empty;

            byte[] buffer = Encoding.UTF8.GetBytes(data);

            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(getAddress());
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            httpRequest.ContentLength = buffer.Length;
            using (Stream httpDataStream = httpRequest.GetRequestStream())
            {
                httpDataStream.Write(buffer, 0, buffer.Length);
            }

            using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
            {
                using (Stream dataStream = httpResponse.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        char[] res = new char[256];

                        int count = reader.Read(res, 0, res.Length);
                        while (count > 0)
                        {
                            response += new string(res, 0, count);
                            count = reader.Read(res, 0, res.Length);
                        }

                        return response;
                    }
                }
            }
        }
    }
}
