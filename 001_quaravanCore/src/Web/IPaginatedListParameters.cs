/*
 * Read-only paging and search input for list queries: skip and limit counts, blocked OIDs, search
 * fields and pattern, a string filter map, a sort string, and checked OIDs with an all-checked
 * flag.
 */
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Auth;
using quaravan.ToolBox.Misc;
namespace quaravan.Core.Web{

	public interface IPaginatedListParameters {
		
		int Skip { get; }
		int Limit { get; }
        List<OID> BlockedOids { get; }
        List<string> SearchFields { get; }
		string SearchPattern { get; }
		Map<string,string>	Filters {get; }
        string Sort { get; }
        List<OID> CheckedOids { get; }
        bool AreAllChecked { get; }
    }
}
