/*
 * Request for OnChangeIppSetting with two port numbers and an external host name.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class ChangeIppSettingRequest : Misc.IRequest
	{
		public int IppPort { get; set; }
		public int IppsPort { get; set; }
		public string ExternalHostName { get; set; }
	}
}
