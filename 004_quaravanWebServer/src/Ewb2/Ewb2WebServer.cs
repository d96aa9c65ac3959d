/*
 * Defines the eWB2 web server as one shared instance that serves HTML under /ewb, AJAX under /ajax
 * and scan uploads, taking its port and HTTPS setting from Config.
 */
namespace quaravan.WebServer.Ewb2
{
    internal class Ewb2WebServer : Web.WebServerBase
    {
        private static Ewb2WebServer server = null;

        private Ewb2WebServer()
        {
        }

        /// <summary>
        /// Created on the first call; later calls return the same object.
        /// </summary>
        public static Ewb2WebServer GetInstance()
        {
            if (server == null)
            {
                server = new Ewb2WebServer();
            }
            return server;
        }

        public override string Name { get { return "Ewb2WebServer"; } }
        public override int Port { get { return Core.App.Config.Ewb2Port; } }
        public override bool UseSSL { get { return Core.App.Config.Ewb2Https; } }        

        public override string HtmlPath { get { return "/ewb"; } }
        public override string AjaxPath { get { return "/ajax"; } }

        public override string ScanUploadPath { get { return "/scan_upload"; } }

        public override Html.AjaxRouterBase CreateAjaxRouter()
        {
            return new Ewb2AjaxRouter();
        }

        public override Html.HtmlRouterBase CreateHtmlRouter(Web.Request.WebRequest request)
        {
            return new Ewb2HtmlRouter();
        }

        /// <summary>
        /// Starts only when both cloud mode and the eWB2 start flag are enabled.
        /// </summary>
        public override bool HasStartPermission()
        {
            return Core.App.Config.CloudMode && Core.App.Config.StartEwb2Server;
        }

        /// <summary>
        /// Writes the shared config value, so UseSSL and anything else reading Ewb2Https see the
        /// change.
        /// </summary>
        public void SetUseSSL(bool value)
        {
            Core.App.Config.Ewb2Https = value;
        }
    }
}
