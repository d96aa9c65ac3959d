/*
 * Fills one HTML template file by scanning it character by character and replacing brace tokens:
 * {#key#} with localized text, {%key%} with a registered parameter, and {§name§} with a permission
 * switch. The constructor pre-registers display and mode parameters from configuration and
 * installation data, callers add more through AddParam, and BuildHtmlString reads the file and
 * produces the result. Every character passes through HtmlStringBuilder, which asks the page's
 * HtmlPermissions whether output is currently permitted, so permission tokens can show or hide
 * whole regions of the file.
 */
using System;
using System.IO;
using System.Text;
using quaravan.Core.App;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Permissions;

namespace quaravan.WebServer.Html
{
    /// <summary>
    /// One parser renders one file. Parameters are kept in parserArgs, and BuildHtmlString rereads
    /// the file on each call.
    /// </summary>
    internal sealed class HtmlParser
    {
        string htmlFile;
        HtmlPermissionsBase htmlPermissions;

        /// <summary>
        /// The constructor always replaces this default with the page's Language.
        /// </summary>
        Lang language = Languages.English;
        Map<string, string> parserArgs = new();

        /// <summary>
        /// Null values are stored as empty strings, so a token whose parameter is null renders as
        /// nothing instead of the '&lt;h1&gt;key&lt;/h1&gt;' fallback.
        /// </summary>
        public void AddParam(string key, string value) => parserArgs.Put(key, value ?? string.Empty);

        public HtmlParser(HtmlPage htmlPage, string htmlFile)
        {
            language = htmlPage.Language;
            htmlPermissions = htmlPage.HtmlPermissions;
            // Throwing here, before any parameter is added, means a page without permissions fails
            // as soon as a parser is created for it.
            if (htmlPermissions == null) throw new ArgumentNullException("htmlPermissions");

            this.htmlFile = htmlFile;

            bool pro;
            // pro is true for a pro installation or for one specific product name. It reaches
            // templates as lower-case 'true' or 'false' through APPLICATION.PRO.
            if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
                pro = true;
            }
            else
            {
                pro = false;
            }

            AddParam("APPLICATION.CURRENCY", Config.CurrencyFormatUsage ? Config.CurrencySymbol : string.Empty);
            AddParam("APPLICATION.PRO", pro.ToString().ToLower());

            // Each STYLE.DISPLAY value is either empty, which leaves the element visible, or
            // 'display: none;'.
            AddParam("STYLE.DISPLAY.EF", (ApplicationInfo.Product.Name.Equals("bririTo") || ApplicationInfo.Product.Name.Equals("talleZo")) ? "" : "display: none;");
            AddParam("STYLE.DISPLAY.MOPS", ApplicationInfo.Product.Name.Equals("MOPS") ? "" : "display: none;");
            AddParam("STYLE.DISPLAY.PRO", pro ? "" : "display: none;");

            // Only permissions tagged ONLY_OPERATOR are handled. If none exists,
            // STYLE.DISPLAY.OPERATORPRO is never registered and renders as the '<h1>' fallback
            // wherever it is used. If several exist, each one registers the key again in list
            // order.
            foreach (HtmlPermission permission in htmlPermissions.GetAll())
            {

                switch (permission.Tag)
                {
                    case "ONLY_OPERATOR":
                        if (permission.IsPermitted && pro)
                        {
                            AddParam("STYLE.DISPLAY.OPERATORPRO", string.Empty);
                        }
                        else
                        {
                            AddParam("STYLE.DISPLAY.OPERATORPRO", "display: none;");
                        }
                        break;
                }                
            }

            // pro already includes the named product, so AREA is shown exactly when pro is true.
            if (pro || ApplicationInfo.Product.Name == "MOPS")
            {
                AddParam("STYLE.DISPLAY.AREA", "");
            }
            else
            {
                AddParam("STYLE.DISPLAY.AREA", "display:none;");
            }

            AddParam("PRODUCT", ApplicationInfo.Product.Name.ToLower());

            if (Config.DevelopmentMode)
            {
                AddParam("DEVELOPMENT_MODE", "data-development-mode");
            }
            else
            {
                AddParam("DEVELOPMENT_MODE", string.Empty);
            }

            if (Config.FullscreenMode)
            {
                AddParam("FULLSCREEN_MODE", "fullscreen-mode");
                AddParam("FULLSCREEN_MODE_ENABLED", "ENABLED");
            }
            else
            {
                AddParam("FULLSCREEN_MODE", string.Empty);
                AddParam("FULLSCREEN_MODE_ENABLED", "DISABLED");
            }

            if (Config.FullscreenModeUserportal)
            {
                AddParam("FULLSCREEN_MODE_USERPORTAL", "fullscreen-mode");
                AddParam("FULLSCREEN_MODE_USERPORTAL_ENABLED", "ENABLED");
            }
            else
            {
                AddParam("FULLSCREEN_MODE_USERPORTAL", string.Empty);
                AddParam("FULLSCREEN_MODE_USERPORTAL_ENABLED", "DISABLED");
            }

            if (Config.UseDarkMode)
            {
                AddParam("DARK_MODE", "dark-mode");
                AddParam("DARK_MODE_ENABLED", "on");
            }
            else
            {
                AddParam("DARK_MODE", string.Empty);
                AddParam("DARK_MODE_ENABLED", "off");
            }

            if (Config.CloudMode)
            {
                AddParam("CLOUD_MODE", "cloud-mode");
            }
            else
            {
                AddParam("CLOUD_MODE", string.Empty);
            }

            // Turns &lt; and &gt; in the configured extra header back into < and >, so the value
            // is inserted as markup rather than as escaped text.
            AddParam("PAGE.ADDITIONAL_HEADER", Config.WebpageAdditionHeader.Replace("&lt;", "<").Replace("&gt;", ">"));
        }

        /// <summary>
        /// Reads the whole file as UTF-8 and runs a state machine over it. A token still open when
        /// the file ends is not written. Keys are trimmed, so '{% PAGE.NAME %}' looks up PAGE.NAME.
        /// </summary>
        public string BuildHtmlString()
        {
            string htmlDoc = File.ReadAllText(htmlFile, Encoding.UTF8);

            HtmlStringBuilder output = new(this);

            ParserState state = ParserState.None;
            StringBuilder textStorage = new();
            StringBuilder objectStorage = new();

            foreach (char c in htmlDoc)
            {
                switch (state)
                {
                    case ParserState.None:
                        switch (c)
                        {
                            default:
                                output.AppendIfPermitted(c);
                                break;

                            case '{':
                                state = ParserState.Start;
                                break;
                        }
                        break;

                    case ParserState.Start:
                        switch (c)
                        {
                            default:
                                // A '{' held back in Start is written now together with the
                                // current character, so 'a{b' stays 'a{b'. '{{' writes both braces
                                // and returns to None, so '{{%x%}' stays literal text.
                                output.AppendIfPermitted('{');
                                output.AppendIfPermitted(c);
                                state = ParserState.None;
                                break;

                            case '#':
                                state = ParserState.Text;
                                break;

                            case '%':
                                state = ParserState.Object;
                                break;

                            // A section sign opens a permission token, and its name is collected
                            // in objectStorage like an object key.
                            case '§':
                                state = ParserState.Permission;
                                break;
                        }
                        break;

                    // Inside a text token, '#' ends it only when the next character is '}';
                    // otherwise EndText puts the '#' back, so keys may contain '#'.
                    case ParserState.Text:
                        switch (c)
                        {
                            case '#':
                                state = ParserState.EndText;
                                break;

                            default:
                                textStorage.Append(c);
                                break;
                        }
                        break;

                    case ParserState.Object:
                        switch (c)
                        {
                            case '%':
                                state = ParserState.EndObject;
                                break;

                            default:
                                objectStorage.Append(c);
                                break;
                        }
                        break;

                    case ParserState.Permission:
                        switch (c)
                        {
                            case '§':
                                state = ParserState.EndPermission;
                                break;

                            default:
                                objectStorage.Append(c);
                                break;
                        }
                        break;

                    case ParserState.EndText:
                        switch (c)
                        {
                            default:
                                textStorage.Append('#');
                                textStorage.Append(c);
                                state = ParserState.Text;
                                break;

                            case '}':
                                state = ParserState.None;
                                // The text is written through the permission check like any other
                                // output and may come out empty when output is switched off.
                                output.AppendIfPermitted(Core.Misc.Text.GetText(textStorage.ToString().Trim(), language));
                                textStorage = new StringBuilder();
                                break;
                        }
                        break;

                    case ParserState.EndObject:
                        switch (c)
                        {
                            default:
                                objectStorage.Append('%');
                                objectStorage.Append(c);
                                state = ParserState.Object;
                                break;

                            case '}':
                                state = ParserState.None;
                                string obj = objectStorage.ToString().Trim();
                                // An unknown key renders as '<h1>key</h1>', which makes a missing
                                // parameter visible on the page.
                                output.AppendIfPermitted(parserArgs.Get(obj, "<h1>" + obj + "</h1>"));
                                objectStorage = new StringBuilder();
                                break;
                        }
                        break;

                    case ParserState.EndPermission:
                        switch (c)
                        {
                            default:
                                objectStorage.Append('§');
                                objectStorage.Append(c);
                                state = ParserState.Permission;
                                break;

                            case '}':
                                // Names are lower-cased. A leading '/' calls Deactivate with the
                                // rest of the name; otherwise Activate is called. If the call
                                // returns false, '<h1>§name§</h1>' is written after the switch,
                                // subject to the permission check. Example: '{§/Admin§}' calls
                                // Deactivate("admin").
                                string p = objectStorage.ToString().Trim().ToLowerInvariant();
                                if ((p.StartsWith("/"))
                                    ? !htmlPermissions.Deactivate(p.Substring(1))
                                    : !htmlPermissions.Activate(p))
                                {
                                    output.AppendIfPermitted("<h1>§" + p + "§</h1>");
                                }
                                state = ParserState.None;
                                objectStorage = new StringBuilder();
                                break;

                        }
                        break;

                    default:
                        break;
                }
            }

            // Leading and trailing whitespace of the whole result is removed.
            return output.ToString().Trim();
        }

        enum ParserState
        {
            None,
            Start,
            Text,
            Object,
            Permission,
            EndText,
            EndObject,
            EndPermission
        }

        /// <summary>
        /// Asks htmlPermissions.IsPermitted() for every character and string. Output therefore
        /// follows the state that Activate and Deactivate calls have left in the permissions
        /// object, which lives outside the parser.
        /// </summary>
        class HtmlStringBuilder
        {
            HtmlParser parser;
            StringBuilder builder = new();

            public HtmlStringBuilder(HtmlParser parent)
            {
                parser = parent;
            }

            public HtmlStringBuilder AppendIfPermitted(char c)
            {
                if (CheckHtmlPermissions())
                {
                    builder.Append(c);
                }
                return this;
            }

            public HtmlStringBuilder AppendIfPermitted(string s)
            {
                if (CheckHtmlPermissions())
                {
                    builder.Append(s);
                }
                return this;
            }

            bool CheckHtmlPermissions()
            {
                return parser.htmlPermissions.IsPermitted();
            }

            public override string ToString()
            {
                return builder.ToString();
            }
        }
    }
}
