namespace OXPd.Service.CertificateManagement {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14", ConfigurationName="OXPd.Service.CertificateManagement.ICertificateManagementService")]
    public interface ICertificateManagementService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ExportCertificates", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ExportCertificates")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.ExportCertificatesResponse ExportCertificates(OXPd.Service.CertificateManagement.ExportCertificatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ImportCertificate", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ImportCertificate")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.ImportCertificateResponse ImportCertificate(OXPd.Service.CertificateManagement.ImportCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/RemoveCertificate", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/RemoveCertificate")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.RemoveCertificateResponse RemoveCertificate(OXPd.Service.CertificateManagement.RemoveCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ImportRemoteAppCertificate", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ImportRemoteAppCertificate")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.ImportRemoteAppCertificateResponse ImportRemoteAppCertificate(OXPd.Service.CertificateManagement.ImportRemoteAppCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/RemoveRemoteAppCertificate", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/RemoveRemoteAppCertificate")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.RemoveRemoteAppCertificateResponse RemoveRemoteAppCertificate(OXPd.Service.CertificateManagement.RemoveRemoteAppCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ExportRemoteAppCertificates", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14/I" +
            "CertificateManagementService/ExportRemoteAppCertificates")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.CertificateManagement.ExportRemoteAppCertificatesResponse ExportRemoteAppCertificates(OXPd.Service.CertificateManagement.ExportRemoteAppCertificatesRequest request);
    }
}
