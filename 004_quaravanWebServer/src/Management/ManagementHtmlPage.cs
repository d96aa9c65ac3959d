/*
 * Specializes the base HTML page for management pages: its files come from the application's web
 * directory under an "html\\" subfolder, and permission lookups go through one permissions object
 * built from the session given to the constructor.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Management {
    /// <summary>
    /// HtmlPage Class
    /// </summary>
    internal class ManagementHtmlPage : WebServer.Html.HtmlPage {
        private ManagementHtmlPermissions htmlPermissions;


        public ManagementHtmlPage(Lang language, quaravan.WebServer.Web.Session.WebSessionBase session) : base(language) {
            // Created once here; HtmlPermissions returns this same instance on every access.
            this.htmlPermissions = new ManagementHtmlPermissions(session);
        }

        internal override string MainDirectory
        {
            get
            {
                return quaravan.Core.App.Application.WebDirectory;
            }
        }

        internal override string HtmlDirectory
        {
            get
            {
                return "html\\";
            }
        }

        internal override WebServer.Html.Permissions.HtmlPermissionsBase HtmlPermissions
        {
            get { return this.htmlPermissions; }
        }
    }
}
