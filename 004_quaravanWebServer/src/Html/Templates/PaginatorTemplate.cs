/*
 * Names the paginator HTML file and exposes a text-parameter map that starts empty, because no
 * defaults are ever added.
 */
#nullable disable
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Html.Templates
{
    internal class PaginatorTemplate : HtmlTemplate
    {
        static readonly string filename = "paginator.html";

        public string Filename { get { return filename; } }
        private Map<string, string> textParameters = new();
        public Map<string, string> TextParameters { get { return textParameters; } }
    }
}
