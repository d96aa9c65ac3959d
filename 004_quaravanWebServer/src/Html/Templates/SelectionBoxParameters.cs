/*
 * Reads skip, limit, search pattern, blocked OIDs and search fields for a selection box from the
 * request arguments, and clamps skip and limit like PaginatedListParameters.
 */
#nullable disable
using quaravan.Core.DB;
using quaravan.WebServer.Web.Request;
using quaravan.Core.Web;
using System.Collections.Generic;

namespace quaravan.WebServer.Html.Templates
{
    internal class SelectionBoxParameters : ISelectionBoxParameters
    {
        public SelectionBoxParameters(WebRequestArguments args)
        {
            // A negative skip is clamped to 0.
            Skip = args.GetInteger("skip", 0);
            if (Skip < 0)
            {
                Skip = 0;
            }

            Limit = args.GetInteger("limit", 0);
            // A limit of 0 or less, including a missing one, becomes 10.
            if (Limit <= 0)
            {
                Limit = 10;
            }

            SearchPattern = args.GetStringValue("pattern");
            BlockedOids = args.GetOidList("blockedOids");
            // Search fields are read only when a pattern is present; otherwise the list is empty.
            SearchFields = !string.IsNullOrEmpty(SearchPattern) ?
                        args.GetStringList("searchFields") : new();
        }

        public List<OID> BlockedOids { get; private set; }
        public int Limit { get; private set; }
        public List<string> SearchFields { get; private set; }
        public string SearchPattern { get; private set; }
        public int Skip { get; private set; }
    }
}
