/*
 * Configures the user portal web server: its name, port and SSL flag, the AJAX, scan-upload and
 * HTML paths, and the special path /popup. GetInstance creates the single instance on first use
 * and returns it afterwards. CreateHtmlRouter fetches the request's session, settles its language
 * from the lang cookie and passes it to a new UserPortalHtmlRouter. AJAX queries go to a
 * UserPortalAjaxRouter.
 */
using System.Collections.Generic;
using quaravan.WebServer.Html;
using quaravan.WebServer.Web;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Session;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Userportal
{
	internal class UserportalWebServer : WebServerBase
	{
		private bool useSSL = Config.UserportalUseSSL;

		private UserportalWebServer()
		{
		}

		public static UserportalWebServer GetInstance()
		{
			if (server == null)
			{
				server = new UserportalWebServer();
			}

			return server;
		}

		public override string Name => "UserportalServer";

		public override bool UseSSL => Config.UserportalUseSSL;

        public override int Port => Config.HttpPortUserPortal;

		public override string AjaxPath
		{
			get { return "/ajax"; }
		}

		public override string ScanUploadPath
		{
			get { return "/scan_upload"; }
		}

		public override string HtmlPath
		{
			get { return "/"; }
		}

		private static UserportalWebServer server = null;


		public override List<string> SpecialPaths => upSpecialPaths;

		private static readonly List<string> upSpecialPaths = new List<string> { "/popup" };

		public override bool HasStartPermission()
		{
			// Cloud mode may always start. Otherwise the install must be Pro or the named product,
			// and the start switch must be on; && binds tighter than ||.
			return Config.CloudMode || (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") && Config.StartHttpPortUserPortal;
		}

		public override AjaxRouterBase CreateAjaxRouter()
		{
			return new UserPortalAjaxRouter();
		}

        public override HtmlRouterBase CreateHtmlRouter(WebRequest request)
        {
            UserPortalSession userSession = WebSessions.GetSession<UserPortalSession>(request);
            // For a session that is not logged in, the lang cookie sets the language when present;
            // without the cookie the session language stays as it was.
            if (!userSession.Authorized)
            {
                Lang language = Config.Language;
                bool languageSet = request.Headers.Cookie.TryGetValue("lang", out string lang);
                if (languageSet)
                {
                    userSession.Language = lang;
                }
            }
            else if (userSession.UserOid != null && !userSession.UserOid.IsNull)
            {
                IUser user = DataBase.UserFactory.FindByOID(userSession.UserOid);
                if (user != null && user.Language == Languages.Auto)
                {
                    bool languageSet = request.Headers.Cookie.TryGetValue("lang", out string lang);
                    userSession.Language = languageSet ? lang : Config.Language.ToString();
                }
            }
            return new UserPortalHtmlRouter(userSession);
        }

		public void SetUseSSL(bool value)
		{
			// UseSSL reads the config directly, so writing the config changes what UseSSL reports.
			Config.UserportalUseSSL = value;
			useSSL = Config.UserportalUseSSL;
		}

        public override void SpecialPathsResponse(WebRequest request, ref WebResponse response)
        {
            if (request.Url.Equals("/popup"))
            {
                // /popup is rendered by an HTML router for the request's session. It is then sent
                // uncompressed, as HTML, using the request's protocol.
                new UserPortalHtmlRouter(WebSessions.GetSession<UserPortalSession>(request)).GetResponse(request, ref response);
                response.GzipEncoded = false;
                response.Protocol = request.Protocol;
                response.ContentType = ResponseContentType.Html;
            }
	    }
    }
}
