/*
 * Read-only paging and search input whose five members match the first five of
 * IPaginatedListParameters, with no filters, sort or checked items.
 */
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Auth;
using quaravan.ToolBox.Misc;
namespace quaravan.Core.Web{

	public interface ISelectionBoxParameters {
		
		int Skip { get; }
		int Limit { get; }
        List<OID> BlockedOids { get; }
        List<string> SearchFields { get; }
		string SearchPattern { get; }
	}
}
