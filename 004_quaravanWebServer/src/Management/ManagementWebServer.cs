/*
 * Runs the management HTTP server as a single shared instance, with port and SSL taken from
 * configuration. Ajax requests go to a ManagementAjaxRouter. HTML requests go to a
 * ManagementHtmlRouter built around the caller's session. The three special paths are answered by
 * SpecialPathsResponse with fixed content types.
 */
using System.Collections.Generic;

using quaravan.ToolBox.Logger;
using quaravan.WebServer.Ewb;
using quaravan.WebServer.Html;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.Management {
    class ManagementWebServer : WebServerBase {
        
        ManagementWebServer() {
        }

        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static ManagementWebServer GetInstance() {
            if (server == null)
                server = new ManagementWebServer();

            return server;
        }

        public override string Name => "ManagementServer";

        public override bool UseSSL { get => Core.App.Config.UseSSL; }
        public override int Port { get => Core.App.Config.HttpPort; }
        
        public override string AjaxPath { get => "/ajax"; }
        public override string ScanUploadPath { get => "/scan_upload"; }
        public override string HtmlPath { get => "/"; }
        /// <summary>
        /// Lists the URLs that SpecialPathsResponse answers.
        /// </summary>
        public override List<string> SpecialPaths { get => ewbPaths; }

        static readonly List<string> ewbPaths = new List<string> { "/ewb", "/ewb/ajax", "/chrome" };

        public override bool HasStartPermission() {
            return true;
        }

        public override AjaxRouterBase CreateAjaxRouter() {
            return new ManagementAjaxRouter();
        }

        public override HtmlRouterBase CreateHtmlRouter(WebRequest request) {
            // The router receives the session that WebSessions finds for this request.
            return new ManagementHtmlRouter(WebSessions.GetSession<WebSessionBase>(request));
        }

        /// <summary>
        /// URLs are matched by exact string equality, so any other URL leaves the response
        /// untouched. The /ewb paths force gzip off. The /chrome path reuses a fresh management
        /// ajax router and keeps whatever gzip setting that router chose.
        /// </summary>
        public override void SpecialPathsResponse(WebRequest request, ref WebResponse response) {
            if (request.Url == "/ewb") {
                new EwbHtmlRouter().GetResponse(request, ref response);
                response.GzipEncoded = false;
                response.Protocol = request.Protocol;
                response.ContentType = ResponseContentType.Html;
            }
            else if (request.Url == "/ewb/ajax") {
                new EwbAjaxRouter().GetResponse(request, ref response);
                response.GzipEncoded = false;
                response.Protocol = request.Protocol;
                response.ContentType = ResponseContentType.Json;
            }
            else if (request.Url == "/chrome") {
                CreateAjaxRouter().GetResponse(request, ref response);
                response.Protocol = request.Protocol;
                response.ContentType = ResponseContentType.Json;
            }
        }
        
        static ManagementWebServer server = null;
    }
}
