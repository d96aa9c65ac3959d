/*
 * Turns an incoming web request into a rendered page response. Requests from the panel and Ewb2
 * sources get a fresh session of their own type and go straight to the subclass's GetHtmlForPage.
 * All other requests need a look-and-feel directory. They look up their web session and register
 * index parameters on HtmlPage, then either route an authorized session to a page or choose one of
 * the pages reachable without login, falling back to the login page. The pro flag and the theme
 * directory are computed once in the constructor.
 */
using System.IO;
using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.HpPanel;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.Html
{
    abstract class HtmlRouterBase
    {
        /// <summary>
        /// True for a pro installation or one specific product name. It selects the 'pro' icon and
        /// is passed into HtmlPage's page builders.
        /// </summary>
        protected bool pro = false;
        /// <summary>
        /// A relative theme path such as 'css/style', or null when no theme folder exists. It is
        /// fixed for the lifetime of the instance.
        /// </summary>
        string laf;

        public abstract HtmlPage HtmlPage { get; }

        public string LookAndFeelDirectory => laf;

        /// <summary>
        /// pageName arrives lower-cased; for Ewb2 requests it may have been taken from the 'op'
        /// parameter.
        /// </summary>
        public abstract void GetHtmlForPage(string pageName, WebSessionBase session, WebRequest request, ref WebResponse response);

        public HtmlRouterBase()
        {
            if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
                pro = true;
            }
            laf = GetLookAndFeelDirectory();
        }

        internal WebResponse GetResponse(WebRequest request, ref WebResponse response)
        {
            // Differentiation of incoming website call, those with active session (like management console, user portal) 
            // and those in which no server request is performed
            WebRequestSource webRequestSource = request.SourceType;
            // Lower-cased before all comparisons, so 'Login' and 'login' route the same way.
            string pageName = request.Parameters.GetStringValue("page").ToLower();

            if (webRequestSource == WebRequestSource.HpPanel)
            {
                // This session is created here, not looked up in WebSessions. Its authentication
                // and UI context ids are copied from the request headers.
                HpPanelSession hpsession = new HpPanelSession(null, request.RemoteAddress);
                hpsession.OXPdAuthenticationContextId = request.Headers.OXPdAuthenticationContextId;
                hpsession.OXPdUIContextId = request.Headers.OXPdUIContextId;
                GetHtmlForPage(pageName, hpsession, request, ref response);
                return response;
            }
            if (webRequestSource == WebRequestSource.Ewb2)
            {
                // OPTIONS requests return the response unchanged, without rendering.
                if (request.HttpMethod == RestfulHttpMethod.Options)
                    return response;
                string op = request.Parameters.GetStringValue("op");
                // A non-empty 'op' parameter replaces 'page' as the page name for this source.
                if (!string.IsNullOrEmpty(op))
                {
                    pageName = op;
                }
                Ewb2Session ewb2session = new Ewb2Session(null, request.RemoteAddress);
                GetHtmlForPage(pageName, ewb2session, request, ref response);
                return response;
            }

            // Only sources other than the two above reach this check. Without a theme directory no
            // page can be styled, so the request gets NotFound.
            if (string.IsNullOrEmpty(laf))
            {
                response.Status = ResponseStatus.NotFound;
                response.Message = "Look-and-feel theme not found";
                return response;
            }

            WebSessionBase session = WebSessions.GetSession<WebSessionBase>(request);
            // Index params are registered on HtmlPage on every request, before GetHtml reads them
            // later in the subclass.
            HtmlPage.AddIndexParam("PAGE.SESSION", session.ID);

            switch (Application.CSProduct)
            {
                case CSProduct.MOPS:
                    HtmlPage.AddIndexParam("PAGE.APP.ICON", "mops");
                    HtmlPage.AddIndexParam("PAGE.ICON", "favicon_mops.ico");
                    HtmlPage.AddIndexParam("PAGE.HELP.BOX", "false");
                    break;

                case CSProduct.BRIRITO:
                    HtmlPage.AddIndexParam("PAGE.APP.ICON", Config.CloudMode ? "cloud" : pro ? "pro" : "");
                    HtmlPage.AddIndexParam("PAGE.ICON", "favicon.ico");
                    if (Config.CloudMode)
                    {
                        HtmlPage.AddIndexParam("PAGE.HELP.BOX", "false");
                    }
                    else
                    {
                        HtmlPage.AddIndexParam("PAGE.HELP.BOX", Config.ShowHelpBox || Config.ShowHelpBox40 ? "true" : "false");
                    }
                    break;

                case CSProduct.TALLEZO:
                    HtmlPage.AddIndexParam("PAGE.APP.ICON", "tallezo");
                    HtmlPage.AddIndexParam("PAGE.ICON", "favicon_tallezo.ico");
                    HtmlPage.AddIndexParam("PAGE.HELP.BOX", Config.ShowHelpBox ? "true" : "false");
                    break;
            }

            HtmlPage.AddIndexParam("PAGE.CORE.CSS", laf + "/core.css");

            // The cookie is removed first and set again only for an authorized session, so a
            // browser whose session is no longer authorized does not keep the value.
            response.RemoveCookie("authorized");
            if (session.Authorized)
            {
                response.SetCookie("authorized", "true", false); // Not http cookie, reading with javascript
                // An empty page name picks a default per source. The user portal gets
                // print_history, or the popup client with login at '/popup' when popups are
                // enabled; Ewb2 gets 'test', the panel gets 'login', and any other source gets
                // setting_server.
                if (string.IsNullOrEmpty(pageName))
                {
                    switch (webRequestSource)
                    {
                        case WebRequestSource.Userportal:
                            pageName = "print_history";

                            if (request.Url == "/popup" && Config.PopupActivatedUserPortal)
                            {
                                // Zugriff direkt ueber Dienste Eintrag
                                pageName = "web_popup_client_with_login";
                            }
                            break;

                        case WebRequestSource.Ewb2:
                            pageName = "test";
                            break;

                        case WebRequestSource.HpPanel:
                            pageName = "login";
                            break;

                        default:
                            pageName = "setting_server";
                            break;
                    }
                }

                // A user who is already logged in and asks for password reset is sent to
                // print_history instead.
                if (pageName == "password_reset")
                {
                    pageName = "print_history";
                }

                GetHtmlForPage(pageName, session, request, ref response);
            }
            else if (pageName == "authentication")
            {
                // Without login, the email and code from the query are checked by
                // EmailAuthnnticateRequest. It fills anotificationText through ref, and that text
                // becomes the notification page's result.
                string email = request.Parameters.GetStringValue("email");
                string code = request.Parameters.GetStringValue("code");
                string anotificationText = null;
                string title = Core.Misc.Text.GetText("userportal.authentication.page.title");

                Core.Auth.EmailUserAuthentication.EmailAuthnnticateRequest(email, code, request.Headers.Host, ref anotificationText);

                response.Message = HtmlPage.GetNotificationHtml(laf, pro, title, anotificationText);
            }
            else if (pageName == "password_reset" && Config.UserportalAllowPasswordResetByUser)
            {
                // Reset needs the config switch and a user-portal source. Requests from other
                // sources fall through with the response unchanged.
                if (webRequestSource == WebRequestSource.Userportal)
                    response.Message = HtmlPage.GetResetPasswordHtml(HtmlPage, laf, session, request, pro);
            }
            else if ((pageName == "web_popup_client" || request.Url == "/popup") && Config.PopupActivatedUserPortal)
            {
                // Zugriff ueber Dienste Eintrag
                response.Message = HtmlPage.GetWebPopupHtml(laf, session, pro);
            }
            else if (webRequestSource == WebRequestSource.Userportal && pageName == "self_enrollment_callback")
            {
                // This callback is the only subclass page reachable without login, and only from
                // the user portal.
                GetHtmlForPage(pageName, session, request, ref response);
            }
            else
            {
                // Every other unauthenticated request gets the login page.
                response.Message = HtmlPage.GetLoginHtml(laf, session, request, pro);
            }

            return response;
        }
        /// <summary>
        /// Tries 'css/' plus the configured look-and-feel name, then 'css/style', checking each
        /// under the user portal directory. Example: LookAndFeel 'blue' gives 'css/blue' if that
        /// folder exists, otherwise 'css/style' if it exists, otherwise null.
        /// </summary>
        string GetLookAndFeelDirectory()
        {
            string cssDirectory = "css/";

            string laf = cssDirectory + Config.LookAndFeel;
            if (!WebDirectoryExists(laf))
            {
                string defualtDict = cssDirectory + ApplicationInfo.Product.Name.ToLower();
                defualtDict = cssDirectory + "style";
                if (!WebDirectoryExists(defualtDict))
                {
                    return null;
                }
                return defualtDict;
            }
            return laf;
        }
        /// <summary>
        /// A null or empty name counts as missing. Any other name is checked relative to
        /// Application.UserPortalDirectory.
        /// </summary>
        static bool WebDirectoryExists(string laf)
        {
            if (string.IsNullOrEmpty(laf))
            {
                return false;
            }

            return Directory.Exists(Path.Combine(Application.UserPortalDirectory, laf));
        }
    }
}
