namespace OXPd.Service.Authentication {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01", ConfigurationName="OXPd.Service.Authentication.IAuthenticationService")]
    public interface IAuthenticationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/RegisterAuthenticationAgent", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/RegisterAuthenticationAgent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void RegisterAuthenticationAgent(OXPd.Service.Authentication.AuthenticationAgentRecord authenticationAgentRecord);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/UnregisterAuthenticationAgent", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/UnregisterAuthenticationAgent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void UnregisterAuthenticationAgent(string agentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/GetAuthenticationAgentRecords", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/GetAuthenticationAgentRecords")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.Authentication.GetAuthenticationAgentRecordsResponse GetAuthenticationAgentRecords(OXPd.Service.Authentication.GetAuthenticationAgentRecordsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/GetAuthenticationAgentRecord", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/GetAuthenticationAgentRecord")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.Authentication.AuthenticationAgentRecord GetAuthenticationAgentRecord(string agentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/ReserveAuthenticationContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/ReserveAuthenticationContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string ReserveAuthenticationContext(string agentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/ReleaseAuthenticationContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01/IAuthenti" +
            "cationService/ReleaseAuthenticationContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void ReleaseAuthenticationContext(string authenticationContextId);
    }
}
