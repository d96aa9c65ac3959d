/*
 * Holds nullable quotas for total, color, print, copy, scan and fax, which GetAllQuotas returns
 * together as a map of nullable ints.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.NestedBson
{
    public interface IQuota
    {
        int? Total { get; set; }
        int? Color { get; set; }
        int? Print { get; set; }
        int? Copy { get; set; }
        int? Scan { get; set; }
        int? Fax { get; set; }

        Map<string, int?> GetAllQuotas();
    }
}
