/*
 * Request for OnSetDataManagerAddress with an IP string and a port.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class SetDataManagerAddressRequest : Misc.IRequest
	{
		public string Ip { get; set; }
		public int Port { get; set; }
	}
}
