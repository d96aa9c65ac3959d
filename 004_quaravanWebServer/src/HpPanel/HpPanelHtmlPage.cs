/*
 * Page definition for the HP panel, supplying its permission set, base directory and the relative
 * folder that holds its HTML files.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Permissions;

namespace quaravan.WebServer.HpPanel
{
    internal class HpPanelHtmlPage : HtmlPage
    {
        public HpPanelHtmlPage(Lang language)
            : base(language)
        {
        }

        /// <summary>
        /// A new permissions object is built on every access of this property.
        /// </summary>
        internal override HtmlPermissionsBase HtmlPermissions => new HpPanelHtmlPermissions();

        internal override string MainDirectory => Application.HpPanelDirectory;

        /// <summary>
        /// Relative subfolder under MainDirectory, written with a backslash separator.
        /// </summary>
        internal override string HtmlDirectory => "html\\";
    }
}
