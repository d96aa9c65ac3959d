/*
 * Request that carries one new port number for the receiving side.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class ChangePortRequest : IRequest
    {
        public int PrinterManagerPort { get; set; }
    }
}
