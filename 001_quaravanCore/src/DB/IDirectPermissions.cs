/*
 * Nullable print and color flags for one queue, so each flag can be true, false or unset.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IDirectPermissions
    {
        OID QueueID { get; }

        bool? Print { get; set; }

        bool? Color { get; set; }
    }
}
