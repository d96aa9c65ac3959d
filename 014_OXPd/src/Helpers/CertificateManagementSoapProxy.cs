/*
 * Sends certificates to the device's certificate management service and reads them back, always as
 * raw byte arrays. There are two parallel families of operations, the plain certificate calls and
 * the RemoteApp variants, each with import, remove and export. Every operation wraps its payload
 * in a request object, passes true to GetProxy, and closes or aborts its own channel. The bytes
 * pass through without any parsing or checking.
 */
using System;
using OXPd.Service.CertificateManagement;

namespace OXPd.Helpers
{
    /// <summary>
    /// Internal type reached through ICertificateManagementProxy; unlike the other SOAP proxies
    /// here it lists no supported bindings.
    /// </summary>
    class CertificateManagementSoapProxy : SoapProxy<ICertificateManagementService>, ICertificateManagementProxy
    {
        public CertificateManagementSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : 
            base(hostname, username, adminPassword, resourceUri)
        {
            // 640 KiB (10 × 65,536 bytes), assigned after the base constructor returns.
            MaxReceivedMessageSize = 655360L;
        }
                 
        protected override string GetServiceName()
        {
            return "CertificateManagementService";
        }

        /// <summary>
        /// The request is filled before GetProxy is called, so a null or empty array is sent
        /// exactly as given, with no local check.
        /// </summary>
        public void ImportCertificate(byte[] certificate)
        {
            var request = new ImportCertificateRequest();
            request.certificate = certificate;
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                proxy.ImportCertificate(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void RemoveCertificate(byte[] certificate)
        {
            var request = new RemoveCertificateRequest();
            request.certificate = certificate;
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                proxy.RemoveCertificate(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Returns the jagged array from the response unchanged; a null response throws after Close
        /// has run, so the catch aborts the closed channel and rethrows.
        /// </summary>
        public byte[][] ExportCertificates()
        {
            var request = new ExportCertificatesRequest();
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                 ExportCertificatesResponse response = proxy.ExportCertificates(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                if (response == null)    throw new System.Exception("response is null");
                return response.ExportCertificatesResult;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Wraps the bytes the same way as ImportCertificate but calls the RemoteApp operation; the
        /// two families are separate service calls, and this class never copies one into the other.
        /// </summary>
        public void ImportRemoteAppCertificate(byte[] certificate)
        {
            var request = new ImportRemoteAppCertificateRequest();
            request.certificate = certificate;
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                proxy.ImportRemoteAppCertificate(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void RemoveRemoteAppCertificate(byte[] certificate)
        {
            var request = new RemoveRemoteAppCertificateRequest();
            request.certificate = certificate;
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                proxy.RemoveRemoteAppCertificate(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Mirrors ExportCertificates for the RemoteApp operation, including the exception on a
        /// null response.
        /// </summary>
        public byte[][] ExportRemoteAppCertificates()
        {
            var request = new ExportRemoteAppCertificatesRequest();
            ICertificateManagementService proxy = GetProxy(true);
            try
            {
                 ExportRemoteAppCertificatesResponse response = proxy.ExportRemoteAppCertificates(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                if (response == null)    throw new System.Exception("response is null");
                return response.ExportRemoteAppCertificatesResult;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }
    }
}
