/*
 * Empty request; its type alone routes it to OnGetServerAnalyserStrings.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class GetServerAnalyserStringsRequest : Misc.IRequest
    {
    }
}
