/*
 * Empty request. Its type alone selects the operation on the receiving side.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class GetQueueListRequest : IRequest
    {
    }
}
