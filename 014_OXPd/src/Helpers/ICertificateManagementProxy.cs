/*
 * Certificate calls that work on raw byte arrays, in two parallel sets of import, remove and
 * export. Each export returns an array of byte arrays.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface ICertificateManagementProxy : IProxy
	{
		void ImportCertificate(byte[] certificate);
		void RemoveCertificate(byte[] certificate);
		byte[][] ExportCertificates();
		void ImportRemoteAppCertificate(byte[] certificate);
		void RemoveRemoteAppCertificate(byte[] certificate);
		byte[][] ExportRemoteAppCertificates();
	}
}
