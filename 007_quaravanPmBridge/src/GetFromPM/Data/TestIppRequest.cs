/*
 * Request that carries only the URL to be tested.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class TestIppRequest : IRequest
    {
        public string Url { get; set; }
    }
}
