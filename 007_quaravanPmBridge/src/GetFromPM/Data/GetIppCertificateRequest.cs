/*
 * Request for OnGetIppCertificate whose only field is the IsExternal flag.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetIppCertificateRequest : IRequest
	{
		public bool IsExternal { get; set; }
	}
}
