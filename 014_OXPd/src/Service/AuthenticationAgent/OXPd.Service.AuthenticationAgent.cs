namespace OXPd.Service.AuthenticationAgent {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01", ConfigurationName="OXPd.Service.AuthenticationAgent.IAuthenticationAgentService")]
    public interface IAuthenticationAgentService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/GetPrePromptResult", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/GetPrePromptResult")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.AuthenticationAgent.PrePromptResult GetPrePromptResult(string authenticationContextId, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/GetPostPromptResult", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/GetPostPromptResult")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.AuthenticationAgent.PostPromptResult GetPostPromptResult(string authenticationContextId, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/SignOutNotification", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01/IAuth" +
            "enticationAgentService/SignOutNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SignOutNotification(string authenticationContextId, string serverContextId);
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum PostPromptResultCode {
        
        Canceled = 0,
        
        Failed = 1,
        
        Succeeded = 2,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum PrePromptResultCode {
        
        Canceled = 0,
        
        Continued = 1,
        
        Failed = 2,
        
        Succeeded = 3,
    }
}
