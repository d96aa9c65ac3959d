/*
 * Request for OnGetParameter naming the single parameter to read.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetParameterRequest : Misc.IRequest
	{
		public string Name { get; set; }
	}
}
