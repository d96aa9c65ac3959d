/*
 * Contract for a template: a file name plus a map of text parameters.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Html.Templates
{
    interface HtmlTemplate
    {
        string Filename { get; }
        Map<string, string> TextParameters { get; }
    }
}
