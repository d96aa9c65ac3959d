/*
 * Names the paginated list HTML file and holds a map from its placeholders to text keys. The
 * constructor fills each placeholder with a general default, which callers can replace per
 * placeholder through the setters.
 */
#nullable disable
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.Core.Web;

namespace quaravan.WebServer.Html.Templates
{
    /// <summary>
    /// A reusable HTML template for a searchable paginated list whose elements can be checked.
    /// </summary>
    internal class PaginatedListTemplate : HtmlTemplate
    {
        /// <summary>
        /// Template file that this class describes.
        /// </summary>
        static readonly string filename = "paginatedList.html";
        /// <summary>
        /// Placeholder names that serve as keys in textParameters.
        /// </summary>
        static readonly string PlaceholderKey = "PAGINATED_LIST.PLACEHOLDER";
        static readonly string EmptyListKey = "PAGINATED_LIST.EMPTY_LIST";
        static readonly string CheckedListKey = "PAGINATED_LIST.CHECKLIST";
        static readonly string CheckedAllKey = "PAGINATED_LIST.CHECKLIST.ALL";
        static readonly string CheckedNoneKey = "PAGINATED_LIST.EMPTY_CHECKLIST";

        public string Filename { get { return filename; } }
        /// <summary>
        /// Placeholder-to-text-key map exposed through TextParameters; it holds five entries after
        /// construction.
        /// </summary>
        private Map<string, string> textParameters = new();
        public Map<string, string> TextParameters { get { return textParameters; } }

        /// <summary>
        /// All five placeholders get a default text key here, so a setter always replaces an
        /// existing entry.
        /// </summary>
        public PaginatedListTemplate()
        {
            textParameters.Add(PlaceholderKey, "general.paginated_list.search.placeholder");
            textParameters.Add(EmptyListKey, "general.paginated_list.empty");
            textParameters.Add(CheckedListKey, "general.paginated_list.checked_list.title");
            textParameters.Add(CheckedAllKey, "general.paginated_list.checked_list.title.all");
            textParameters.Add(CheckedNoneKey, "general.paginated_list.checked_list.empty");
        }

        /// <summary>
        /// Each setter assigns a new text key to one placeholder and overrides the constructor's
        /// default.
        /// </summary>
        public void SetPlaceholderText(string key) { textParameters[PlaceholderKey] = key; }
        public void SetEmptyListText(string key) { textParameters[EmptyListKey] = key; }
        public void SetCheckedListText(string key) { textParameters[CheckedListKey] = key; }
        public void SetCheckedAllKeyText(string key) { textParameters[CheckedAllKey] = key; }
        public void SetCheckedNoneText(string key) { textParameters[CheckedNoneKey] = key; }
    }
}
