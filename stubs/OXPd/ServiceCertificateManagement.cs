// Stand-in for the OXPd SDK's certificate management service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.CertificateManagement
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14";
    }

    [MessageContract(WrapperName = "ExportCertificates", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ExportCertificatesRequest
    {
        public ExportCertificatesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "ExportCertificatesResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ExportCertificatesResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[][] ExportCertificatesResult;

        public ExportCertificatesResponse()
        {
        }

        public ExportCertificatesResponse(byte[][] ExportCertificatesResult)
        {
            this.ExportCertificatesResult = ExportCertificatesResult;
        }
    }

    [MessageContract(WrapperName = "ImportCertificate", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ImportCertificateRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] certificate;

        public ImportCertificateRequest()
        {
        }

        public ImportCertificateRequest(byte[] certificate)
        {
            this.certificate = certificate;
        }
    }

    [MessageContract(WrapperName = "ImportCertificateResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ImportCertificateResponse
    {
        public ImportCertificateResponse()
        {
        }
    }

    [MessageContract(WrapperName = "RemoveCertificate", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class RemoveCertificateRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] certificate;

        public RemoveCertificateRequest()
        {
        }

        public RemoveCertificateRequest(byte[] certificate)
        {
            this.certificate = certificate;
        }
    }

    [MessageContract(WrapperName = "RemoveCertificateResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class RemoveCertificateResponse
    {
        public RemoveCertificateResponse()
        {
        }
    }

    [MessageContract(WrapperName = "ExportRemoteAppCertificates", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ExportRemoteAppCertificatesRequest
    {
        public ExportRemoteAppCertificatesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "ExportRemoteAppCertificatesResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ExportRemoteAppCertificatesResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[][] ExportRemoteAppCertificatesResult;

        public ExportRemoteAppCertificatesResponse()
        {
        }

        public ExportRemoteAppCertificatesResponse(byte[][] ExportRemoteAppCertificatesResult)
        {
            this.ExportRemoteAppCertificatesResult = ExportRemoteAppCertificatesResult;
        }
    }

    [MessageContract(WrapperName = "ImportRemoteAppCertificate", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ImportRemoteAppCertificateRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] certificate;

        public ImportRemoteAppCertificateRequest()
        {
        }

        public ImportRemoteAppCertificateRequest(byte[] certificate)
        {
            this.certificate = certificate;
        }
    }

    [MessageContract(WrapperName = "ImportRemoteAppCertificateResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class ImportRemoteAppCertificateResponse
    {
        public ImportRemoteAppCertificateResponse()
        {
        }
    }

    [MessageContract(WrapperName = "RemoveRemoteAppCertificate", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class RemoveRemoteAppCertificateRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] certificate;

        public RemoveRemoteAppCertificateRequest()
        {
        }

        public RemoveRemoteAppCertificateRequest(byte[] certificate)
        {
            this.certificate = certificate;
        }
    }

    [MessageContract(WrapperName = "RemoveRemoteAppCertificateResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class RemoveRemoteAppCertificateResponse
    {
        public RemoveRemoteAppCertificateResponse()
        {
        }
    }
}
