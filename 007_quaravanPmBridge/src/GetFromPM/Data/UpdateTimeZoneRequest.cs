/*
 * Fieldless request; its type alone routes it to OnUpdateTimeZone.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class UpdateTimeZoneRequest : Misc.IRequest
    {
		public UpdateTimeZoneRequest ()
		{
		}
	}
}
