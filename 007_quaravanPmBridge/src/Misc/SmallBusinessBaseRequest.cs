/*
 * Base for requests carrying a small-business uid, which PrinterManagerBridge.Send fills in on
 * small-business hosts.
 */
using quaravan.PmBridge.GetFromPM;

namespace quaravan.PmBridge.Misc
{
    public abstract class SmallBusinessBaseRequest : IRequest
    {
        public string SmallBusinessUid { get; set; }
    }
}
