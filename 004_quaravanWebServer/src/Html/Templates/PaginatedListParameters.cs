/*
 * Reads paging, search, filter, sort and check-state options for a paginated list from the request
 * arguments, and corrects paging values that are out of range.
 */
#nullable disable
using quaravan.Core.DB;
using quaravan.WebServer.Web.Request;
using quaravan.Core.Web;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Html.Templates
{
    internal class PaginatedListParameters : IPaginatedListParameters
    {
        public PaginatedListParameters(WebRequestArguments args)
        {
            Skip = args.GetInteger("skip", 0);
            // A negative skip is clamped to 0.
            if (Skip < 0)
            {
                Skip = 0;
            }

            Limit = args.GetInteger("limit", 0);
            // A missing, zero or negative limit becomes 10, so a limit of -5 gives a page size of
            // 10.
            if (Limit <= 0)
            {
                Limit = 10;
            }

            SearchPattern = args.GetStringValue("pattern");

            BlockedOids = args.GetOidList("blockedOids");
            // Search fields are read only when a pattern is given; otherwise the list is empty.
            SearchFields = !string.IsNullOrEmpty(SearchPattern) ?
                        args.GetStringList("searchFields") : new();

            // For DepartmentGetAll the search fields are read even when there is no pattern.
            if (args.GetStringValue("query").Equals("DepartmentGetAll"))
            {
                SearchFields = args.GetStringList("searchFields");
            }
            AreAllChecked = args.GetBool("allChecked", false);
            CheckedOids = args.GetOidList("oids");
            // Filters are gathered with GetMapStartsWith using the "filter" prefix.
            Filters = args.GetMapStartsWith("filter");
            Sort = args.GetStringValue("sort");
        }

        public int Skip { get; private set; }
        public int Limit { get; private set; }
        public string SearchPattern { get; private set; }
        public List<OID> BlockedOids { get; private set; }
        public List<string> SearchFields { get; private set; }
        public Map<string, string> Filters { get; private set; }
        public string Sort { get; private set; }
        public bool AreAllChecked { get; private set; }
        public List<OID> CheckedOids { get; private set; }
    }
}
