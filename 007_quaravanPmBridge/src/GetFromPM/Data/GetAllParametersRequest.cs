/*
 * Request with no fields; its type alone routes it to OnGetAllParameters.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetAllParametersRequest : Misc.IRequest
	{
		public GetAllParametersRequest()
		{
		}
	}
}
