using System;
using quaravan.ToolBox.Cloud;

namespace ApplicationInfo
{
    public class Product
    {
        #region ***************************** these are the only variables allowed to change ***************************** 

        /// <summary>
        /// CompileName is const, so constants such as DataManager.ServiceName take its value when
        /// they are compiled. Name is a mutable static that is read at runtime, for example
        /// lowercased by SmallBusiness.GetDatabase to build database names.
        /// </summary>
        public const string CompileName = "bririTo";
        public static string Name = "bririTo";
        /// <summary>
        /// Static initializers run in textual order, so DisplayName is computed once from Name's
        /// initial value and does not follow later assignments to Name; with "bririTo" it stays
        /// "bririTo".
        /// </summary>
        public static string DisplayName = (Name == "talleZo") ? "doc.Q" : Name;
        public const string Version = "5.7.3";
        public const string VersionSuffix = "";

        public const string Copyright = "Copyright ©2011 - 2024";
        public const string Company = "Example Software GmbH & Co. KG";

        // (optional) release blog date to display as build day in the version info screen
        // optional - static join date
        public static readonly DateTime Released = new DateTime(2024, 10, 1);

        // Global Actual Versions
        public const string ActualEsfVersion = "2.4.15";
        public const string ActualEbCloudVersion = "2.5.0";
        public const string ActualPopUpVersion = "2.6.1";
        public const string ActualIppInstallerVersion = "2.0.2";
        public const string ActualClientServiceVersion = "1.3.0";

        #endregion ***************************** these are the only variables allowed to change ***************************** 
    }

    public class Azure
    {
        // service urls to be used in the frontends
        public static string UserPortalUrl => GetFullUrl("userportal");
        public static string ManagementUrl => GetFullUrl("management");
        /// <summary>
        /// IppUrl is the only frontend URL built with withPort true, so it ends in ":443" or ":80"
        /// depending on UseSsl.
        /// </summary>
        public static string IppUrl => GetFullUrl("ipp", true);
        public static string Ewb2Url => GetFullUrl("ewb2");
        public static string EsfUrl => GetFullUrl("esf");
        public static string MobileUrl => GetFullUrl("mobile");
        /// <summary>
        /// PopupUrl omits the scheme, giving for example "popup-abc-99." followed by BaseUrl.
        /// </summary>
        public static string PopupUrl => GetFullUrl("popup", false, false);
        public static string ClientUrl => GetFullUrl("client");
        
        /// <param name="serverName"></param>
        /// <param name="withPort">include port suffix true/false</param>
        /// <param name="withHttp">include http(s) prefix</param>
        private static string GetFullUrl(string serverName, bool withPort = false, bool withHttp = true)
        {
            var url = string.Empty;
            if (withHttp)
            {
                if (CloudManager.StartupInfo.UseSsl)
                    url += "https://";
                else
                    url += "http://";
            }

            url += $"{serverName}-";
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // An empty StaticUid or the system uid falls back to the host's own Uid, so the
                // system tenant uses the main hostname.
                if (string.IsNullOrEmpty(SmallBusiness.StaticUid) || SmallBusiness.StaticUid == SmallBusiness.ConstSystemUid)
                    url += CloudManager.StartupInfo.Uid;
                else
                    url += SmallBusiness.StaticUid;
            }
            else
                url += CloudManager.StartupInfo.Uid;
            url += $".{CloudManager.StartupInfo.BaseUrl}";

            if (withPort)
                url += $":{(CloudManager.StartupInfo.UseSsl ? 443 : 80)}";

            return url;
        }

        // msvc urls to be used between services in the backends
        public static string AsposeModuleUrl => GetMsvcUrl("asposemodule", 11100);
        public static string PrintJobAnalyzerUrl => GetMsvcUrl("printjobanalyzer", 11101);
        public static string IppPrintPreviewUrl => GetMsvcUrl("ippprintpreview", 11102);
        public static string ReportGeneratorUrl => GetMsvcUrl("reportgenerator", 11103);

        private static string GetMsvcUrl(string serviceName, int port = 80)
            => $"http://svc-{serviceName}:{port}";

        /// <summary>
        ///  Used only for backward compatibility in PrintJobAnalyzerStandalone ...
        /// </summary>
        /// <param name="withHttp"></param>
        public static string TcpUrl(bool withHttp = false)
        {
            // Uses the same tenant-uid choice as GetFullUrl, but with no "server-" prefix and
            // never a port; by default it also has no scheme, giving for example "abc-99."
            // followed by BaseUrl.
            var url = string.Empty;
            if (withHttp)
            {
                if (CloudManager.StartupInfo.UseSsl) url += "https://";
                else url += "http://";
            }
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (string.IsNullOrEmpty(SmallBusiness.StaticUid) || SmallBusiness.StaticUid == SmallBusiness.ConstSystemUid)
                    url += CloudManager.StartupInfo.Uid;
                else
                    url += SmallBusiness.StaticUid;
            }
            else
                url += CloudManager.StartupInfo.Uid;
            url += $".{CloudManager.StartupInfo.BaseUrl}";

            return url;
        }
    }
}
