/*
 * Fieldless request; its type alone routes it to OnRestartPM.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class RestartPMRequest : Misc.IRequest
	{
		public RestartPMRequest()
		{
		}
	}
}
