/*
 * Renders the server's HTML pages by filling template files on disk through HtmlParser. A subclass
 * supplies the directories and the permission set. Callers register index, page, image and
 * template values on the instance, and GetHtml then renders the body file, the templates it embeds
 * and finally the index.html shell that wraps the body. Separate entry points build the login,
 * password reset, popup client and notification pages straight from their own files, adding
 * product icons, version text and development-mode markers. Every parser created here takes the
 * page's Language and HtmlPermissions, so both must be set before any render call.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Permissions;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Management;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.IO;
using static quaravan.Core.Misc.Text;

namespace quaravan.WebServer.Html
{
    /// <summary>
    /// The three maps are never cleared here, so an instance rendered twice renders again with the
    /// same values plus any added in between.
    /// </summary>
    abstract class HtmlPage
    {
        /// <summary>
        /// Used by the parsers for {#...#} text lookups and by CreateTemplateHtml for template text
        /// parameters.
        /// </summary>
        internal Lang Language { get; set; }
        internal HtmlPage(Lang language) => Language = language;

        /// <summary>
        /// pageParams fill the body file and indexParams fill index.html. Each template is rendered
        /// to HTML and substituted into the body under its key.
        /// </summary>
        Map<string, string> pageParams = new();
        Map<string, string> indexParams = new();
        Map<string, HtmlTemplate> templates = new();

        internal void AddIndexParam(string key, string value) => indexParams.Add(key, value);
        internal void AddPageParam(string key, string value) => pageParams.Put(key, value);
        /// <summary>
        /// The stored value is the file's content as returned by ImageFileToBase64, not the path,
        /// so the path must point to a readable image file when this is called.
        /// </summary>
        internal void AddImageParam(string key, string path) => pageParams.Put(key, quaravan.Core.Hp.HpTools.Base64Image.ImageFileToBase64(path));
        internal void AddIndexImageParam(string key, string path) => indexParams.Put(key, quaravan.Core.Hp.HpTools.Base64Image.ImageFileToBase64(path));
        internal void AddTemplate(string key, HtmlTemplate template) => templates.Put(key, template);

        /// <summary>
        /// The caller's index params are registered first, then the fixed application keys.
        /// PAGE.BODY is computed by CreatePageBody, so the body file is read and fully rendered
        /// before index.html itself is read in BuildHtmlString.
        /// </summary>
        internal string GetHtml(string pageName, string htmlFile)
        {
            // index.html is taken from MainDirectory itself, not from HtmlDirectory as for the
            // other pages.
            HtmlParser parser = new(this, Path.Combine(MainDirectory, "index.html"));
            foreach (var item in indexParams) parser.AddParam(item.Key, item.Value);

            parser.AddParam("APPLICATION.NAME", ApplicationInfo.Product.DisplayName);
            // The localized 'index.version' text is used as a format string with the package
            // version as its only argument.
            parser.AddParam("APPLICATION.VERSION", string.Format(GetText("index.version"), Application.PackageVersion));
            parser.AddParam("APPLICATION.VERSION.SUFFIX", Application.PackageVersionSuffix);
            // Empty unless this host is a small-business cloud host; in that case the static UID
            // is shown in parentheses after a space.
            parser.AddParam("CLOUD.SMALL_BUSINESS.UID", CloudManager.StartupInfo.IsSmallBusinessHost ? " (" + ToolBox.Cloud.SmallBusiness.StaticUid + ")" : "");

            // Builds the development badge text. It starts as DEVELOPMENT_MODE only in development
            // mode, gains the product name on two specific user domains, and then gains ' IP' and
            // ' AC' independently. Example: development mode off and the IP flag on gives ' IP'.
            var devMode = Config.DevelopmentMode ? "DEVELOPMENT_MODE" : "";
            if (Config.DevelopmentMode)
            {
                // The product name is appended only when development mode is on and the machine's
                // user domain equals one of these two values.
                if (Environment.UserDomainName == "DEVDOMAIN"
                    || Environment.UserDomainName == "FIRMA")
                {
                    devMode += " " + ApplicationInfo.Product.Name;
                }
            }
            if (Config.DevelopmentModeIP)
            {
                devMode += " IP";
            }
            if (Config.DevelopmentModeAC)
            {
                devMode += " AC";
            }
            // The cloud prefix is applied last, so in cloud mode it is present even when every
            // other flag is off, leaving only the marker and spaces.
            if (Config.CloudMode)
            {
                devMode = "&#9729; CLOUD &#9729; &nbsp; &nbsp; " + devMode;
            }

            parser.AddParam("DEVELOPMENT.MODE", devMode);

            // Passed through bool.ToString(), so the template receives 'True' or 'False' with a
            // capital letter, unlike the lower-case 'true'/'false' strings used for other flags.
            parser.AddParam("POPUP.ENABLED", Config.PopupActivatedUserPortal.ToString());

            parser.AddParam("PAGE.NAME", pageName);
            // The rendered body is inserted as a parameter value, and parameter values are written
            // as they are, so tokens inside the body are not scanned a second time.
            parser.AddParam("PAGE.BODY", CreatePageBody(htmlFile));
            return parser.BuildHtmlString();
        }
        /// <summary>
        /// Templates are registered before pageParams, so a page param with the same key as a
        /// template is added after it.
        /// </summary>
        string CreatePageBody(string htmlFile)
        {
            // HtmlDirectory is joined to the file name by plain concatenation, so it must end in a
            // path separator.
            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + htmlFile));

            foreach (var item in templates)
            {
                parser.AddParam(item.Key, CreateTemplateHtml(item.Value));
            }

            foreach (var item in pageParams)
            {
                parser.AddParam(item.Key, item.Value);
            }

            return parser.BuildHtmlString();
        }
        /// <summary>
        /// A template sees only its own text parameters plus the parser's built-in defaults; page
        /// and index params are not passed in. Each parameter value is a text key looked up in the
        /// page's Language.
        /// </summary>
        string CreateTemplateHtml(HtmlTemplate template)
        {
            // The templates subfolder is joined with a backslash literal rather than through
            // Path.Combine.
            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + @"templates\" + template.Filename));

            foreach (var item in template.TextParameters)
            {
                parser.AddParam(item.Key, GetText(item.Value, Language));
            }

            return parser.BuildHtmlString();
        }

        /// <summary>
        /// HtmlParser's constructor throws ArgumentNullException when HtmlPermissions is null, so
        /// every render method here needs a non-null value.
        /// </summary>
        internal abstract HtmlPermissionsBase HtmlPermissions { get; }
        internal abstract string MainDirectory { get; }
        internal abstract string HtmlDirectory { get; }

        /// <summary>
        /// This is a text key, not a title. GetLoginHtml resolves it in Language, so an override
        /// must return another key.
        /// </summary>
        internal virtual string LoginPageTitle => "login.page.title";

        /// <summary>
        /// Builds the login page independently of GetHtml and the registered maps. Every value
        /// comes from config, the request cookie, the installation data and the management session.
        /// laf is the theme directory prefixed to the CSS paths.
        /// </summary>
        internal string GetLoginHtml(string laf, WebSessionBase session, WebRequest request, bool pro)
        {
            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + "login.html"));
            // Registers DARK_MODE again, this time from the request's dark_mode cookie; the parser
            // constructor had already set it from Config.UseDarkMode.
            parser.AddParam("DARK_MODE", GetDarkModeFromCookie(request) ? "dark-mode" : "");

            var devMode = Config.DevelopmentMode ? "DEVELOPMENT_MODE" : "";
            if (Config.DevelopmentMode)
            {
                if (Environment.UserDomainName == "DEVDOMAIN"
                    || Environment.UserDomainName == "FIRMA")
                {
                    devMode += " " + ApplicationInfo.Product.Name;
                }
            }
            if (Config.DevelopmentModeIP)
            {
                devMode += " IP";
            }
            if (Config.DevelopmentModeAC)
            {
                devMode += " AC";
            }
            if (Config.CloudMode)
            {
                devMode = "&#9729; CLOUD &#9729; &nbsp; &nbsp; " + devMode;
            }

            // Development mode also adds an inline background style whose image name is the
            // lower-cased product name followed by '50.png'.
            if (Config.DevelopmentMode)
            {
                parser.AddParam("DEVELOPMENT_MODE.BG", "style=\"background:url(https://www.devsite.example/downloads/tmp/" + ApplicationInfo.Product.Name.ToLower() + "50.png); background-color: darkgrey;\"");
            }
            else
            {
                parser.AddParam("DEVELOPMENT_MODE.BG", string.Empty);
            }

            // Icon keys are set per product case. For any other product value neither key is
            // registered, so a template that uses them gets the parser's '<h1>key</h1>' fallback.
            switch (Application.CSProduct)
            {
                case CSProduct.MOPS:
                    parser.AddParam("PAGE.APP.ICON", "mops");
                    parser.AddParam("PAGE.ICON", "favicon_mops.ico");
                    break;

                case CSProduct.BRIRITO:
                    // In this case cloud mode takes precedence over pro: cloud gives 'cloud',
                    // otherwise pro gives 'pro', otherwise the value is empty.
                    parser.AddParam("PAGE.APP.ICON", Config.CloudMode ? "cloud" : pro ? "pro" : "");
                    parser.AddParam("PAGE.ICON", "favicon.ico");
                    break;

                case CSProduct.TALLEZO:
                    parser.AddParam("PAGE.APP.ICON", "tallezo");
                    parser.AddParam("PAGE.ICON", "favicon_tallezo.ico");
                    break;
            }

            // int.MaxValue means no name-change deadline applies, and the warning shows only for a
            // positive remainder. Example: 3 days left shows the text and flag 'true'; 0 or
            // int.MaxValue gives a non-breaking space and flag 'false'.
            int daysLeft = Installation.DaysLeftForChange;

            if (daysLeft != int.MaxValue && daysLeft > 0)
            {
                parser.AddParam("NAME.CHANGED", GetText("login.warning.name.changed", Language));
                parser.AddParam("NAME.CHANGED.FLAG", "true");
            }
            else
            {
                parser.AddParam("NAME.CHANGED", "&nbsp;");
                parser.AddParam("NAME.CHANGED.FLAG", "false");
            }

            // The warning appears from the second failed attempt onward; with a count of 2, the
            // localized format string receives 2. The count is read from ManagementSession, not
            // from this request's session.
            if (ManagementSession.AuthFailCount >= 2)
            {
                parser.AddParam("LOGIN.WARNING", string.Format(GetText("login.error.wrong.pass_failcount"), ManagementSession.AuthFailCount));
            }
            else
            {
                parser.AddParam("LOGIN.WARNING", string.Empty);
            }

            parser.AddParam("APPLICATION.NAME", ApplicationInfo.Product.DisplayName);
            parser.AddParam("APPLICATION.VERSION", string.Format(GetText("index.version"), Application.PackageVersion));
            parser.AddParam("APPLICATION.VERSION.SUFFIX", Application.PackageVersionSuffix);
            parser.AddParam("CLOUD.SMALL_BUSINESS.UID", CloudManager.StartupInfo.IsSmallBusinessHost ? " (" + ToolBox.Cloud.SmallBusiness.StaticUid + ")" : "");
            parser.AddParam("DEVELOPMENT.MODE", devMode);
            // LoginPageTitle is resolved in the page language, while the version text above calls
            // GetText without a language argument.
            parser.AddParam("PAGE.TITLE", GetText(LoginPageTitle, Language));
            parser.AddParam("PAGE.CORE.CSS", laf + "/core.css");
            parser.AddParam("PAGE.CSS", laf + "/login.css");
            parser.AddParam("PAGE.NAME", "login");
            parser.AddParam("PAGE.SESSION", session.ID);
            parser.AddParam("POPUP.ENABLED", Config.PopupActivatedUserPortal.ToString());

            // The help box choice compares the product name string rather than
            // Application.CSProduct, and any other name gets 'false'.
            if (ApplicationInfo.Product.Name == "bririTo")
            {
                if (Config.CloudMode)
                {
                    parser.AddParam("PAGE.HELP.BOX", "false");
                }
                else
                {
                    parser.AddParam("PAGE.HELP.BOX", Config.ShowHelpBox || Config.ShowHelpBox40 ? "true" : "false");
                }                
            }
            else if (ApplicationInfo.Product.Name == "talleZo")
            {
                parser.AddParam("PAGE.HELP.BOX", Config.ShowHelpBox ? "true" : "false");
            }
            else
                parser.AddParam("PAGE.HELP.BOX", "false");

            // The result is written back to Config.ShowDashboardError, so rendering the login page
            // also refreshes that shared setting.
            Config.ShowDashboardError = EventLogFactory.HasErrorEventLog();
            parser.AddParam("PAGE.DASHBOARD.ERROR", Config.ShowDashboardError ? "true" : "false");

            // The configured admin name is inserted as it is.
            parser.AddParam("EXEC.USER", Config.AdminName);

            return parser.BuildHtmlString();
        }

        /// <summary>
        /// Renders the reset form only for a token that resolves to a user. A missing, empty or
        /// unmatched token falls back to htmlPage's login page, so the caller always gets HTML.
        /// </summary>
        internal string GetResetPasswordHtml(HtmlPage htmlPage, string laf, WebSessionBase session, WebRequest request, bool pro)
        {
            string token = request.Parameters.GetStringValue("token");

            IUser userWithToken = null;
            if (!string.IsNullOrEmpty(token))
            {
                // read user data from db by token
                userWithToken = DataBase.UserFactory.GetOneForPasswordResetToken(token);
            }

            if (userWithToken == null)
            {
                // token is wrong or expired, return login page
                return htmlPage.GetLoginHtml(laf, session, request, pro);
            }

            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + "password_reset.html"));

            switch (Application.CSProduct)
            {
                case CSProduct.MOPS:
                    parser.AddParam("PAGE.APP.ICON", "mops");
                    parser.AddParam("PAGE.ICON", "favicon_mops.ico");
                    break;

                case CSProduct.BRIRITO:
                    parser.AddParam("PAGE.APP.ICON", Config.CloudMode ? "cloud" : pro ? "pro" : "");
                    parser.AddParam("PAGE.ICON", "favicon.ico");
                    break;

                case CSProduct.TALLEZO:
                    parser.AddParam("PAGE.APP.ICON", "tallezo");
                    parser.AddParam("PAGE.ICON", "favicon_tallezo.ico");
                    break;
            }

            // The title and page name here are fixed English strings, not text keys.
            parser.AddParam("PAGE.TITLE", "Reset password");
            parser.AddParam("PAGE.CORE.CSS", laf + "/core.css");
            parser.AddParam("PAGE.CSS", laf + "/password_reset.css");
            parser.AddParam("PAGE.NAME", "password_reset");
            parser.AddParam("PAGE.SESSION", session.ID);

            // The token from the request, already matched to a user above, is placed into the page
            // under TOKEN.
            parser.AddParam("TOKEN", token);

            return parser.BuildHtmlString();
        }

        /// <summary>
        /// Builds the popup client page for use without login. It needs no request and, unlike the
        /// login page, sets no development-mode or version values.
        /// </summary>
        internal string GetWebPopupHtml(string laf, WebSessionBase session, bool pro)
        {
            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + "web_popup_client_without_login.html"));

            switch (Application.CSProduct)
            {
                case CSProduct.MOPS:
                    parser.AddParam("PAGE.APP.ICON", "mops");
                    parser.AddParam("PAGE.ICON", "favicon_mops.ico");
                    break;

                case CSProduct.BRIRITO:
                    parser.AddParam("PAGE.APP.ICON", Config.CloudMode ? "cloud" : pro ? "pro" : "");
                    parser.AddParam("PAGE.ICON", "favicon.ico");
                    break;

                case CSProduct.TALLEZO:
                    parser.AddParam("PAGE.APP.ICON", "tallezo");
                    parser.AddParam("PAGE.ICON", "favicon_tallezo.ico");
                    break;
            }

            parser.AddParam("PAGE.TITLE", "Web Popup Client");
            parser.AddParam("PAGE.CORE.CSS", laf + "/core.css");
            parser.AddParam("PAGE.CSS", laf + "/web_popup_client_without_login.css");
            parser.AddParam("PAGE.NAME", "web_popup_client");
            parser.AddParam("PAGE.SESSION", session.ID);
            parser.AddParam("POPUP.ENABLED", Config.PopupActivatedUserPortal.ToString());

            return parser.BuildHtmlString();
        }

        /// <summary>
        /// Renders a result message page. title is used verbatim rather than as a text key, and
        /// anotificationText fills NOTIFICATION.RESULT; a null value becomes empty through
        /// AddParam.
        /// </summary>
        internal string GetNotificationHtml(string laf, bool pro, string title, string anotificationText)
        {
            HtmlParser parser = new(this, Path.Combine(MainDirectory, HtmlDirectory + "notification.html"));

            var devMode = Config.DevelopmentMode ? "DEVELOPMENT_MODE" : "";
            if (Config.DevelopmentMode)
            {
                if (Environment.UserDomainName == "DEVDOMAIN"
                    || Environment.UserDomainName == "FIRMA")
                {
                    devMode += " " + ApplicationInfo.Product.Name;
                }
            }
            if (Config.DevelopmentModeIP)
            {
                devMode += " IP";
            }
            if (Config.DevelopmentModeAC)
            {
                devMode += " AC";
            }
            if (Config.CloudMode)
            {
                devMode = "&#9729; CLOUD &#9729; &nbsp; &nbsp; " + devMode;
            }

            if (Config.DevelopmentMode)
            {
                parser.AddParam("DEVELOPMENT_MODE.BG", "style=\"background:url(https://www.devsite.example/downloads/tmp/" + ApplicationInfo.Product.Name.ToLower() + "50.png); background-color: darkgrey;\"");
            }
            else
            {
                parser.AddParam("DEVELOPMENT_MODE.BG", string.Empty);
            }

            switch (Application.CSProduct)
            {
                case CSProduct.MOPS:
                    parser.AddParam("PAGE.APP.ICON", "mops");
                    parser.AddParam("PAGE.ICON", "favicon_mops.ico");
                    break;

                case CSProduct.BRIRITO:
                    parser.AddParam("PAGE.APP.ICON", Config.CloudMode ? "cloud" : pro ? "pro" : "");
                    parser.AddParam("PAGE.ICON", "favicon.ico");
                    break;

                case CSProduct.TALLEZO:
                    parser.AddParam("PAGE.APP.ICON", "tallezo");
                    parser.AddParam("PAGE.ICON", "favicon_tallezo.ico");
                    break;
            }

            parser.AddParam("NOTIFICATION.RESULT", anotificationText);

            parser.AddParam("APPLICATION.NAME", ApplicationInfo.Product.DisplayName);
            parser.AddParam("APPLICATION.VERSION", string.Format(GetText("index.version"), Application.PackageVersion));
            parser.AddParam("APPLICATION.VERSION.SUFFIX", Application.PackageVersionSuffix);
            parser.AddParam("CLOUD.SMALL_BUSINESS.UID", CloudManager.StartupInfo.IsSmallBusinessHost ? " (" + ToolBox.Cloud.SmallBusiness.StaticUid + ")" : "");
            parser.AddParam("DEVELOPMENT.MODE", devMode);
            parser.AddParam("PAGE.TITLE", title);
            parser.AddParam("PAGE.CORE.CSS", laf + "/core.css");
            parser.AddParam("PAGE.CSS", laf + "/notification.css");
            parser.AddParam("PAGE.NAME", "notification");

            return parser.BuildHtmlString();
        }

        /// <summary>
        /// Returns true only for a dark_mode cookie that bool.TryParse accepts as true, such as
        /// 'true' or 'True'. A missing cookie, '1' or any other text gives false.
        /// </summary>
        public static bool GetDarkModeFromCookie(WebRequest request)
        {
            bool result = false;

            if (request.Headers.Cookie.TryGetValue("dark_mode", out var cookieValue))
            {
                if (!bool.TryParse(cookieValue, out result))
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
