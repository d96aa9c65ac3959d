namespace OXPd.Service.AuthorizationAgent {
    using System;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum ChangeNotificationEventCode {
        
        ProxyConfigurationChanged = 0,
        
        PermissionAdded = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01", ConfigurationName="OXPd.Service.AuthorizationAgent.IAuthorizationAgentService")]
    public interface IAuthorizationAgentService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01/IAuth" +
            "orizationAgentService/AuthorizeUser", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01/IAuth" +
            "orizationAgentService/AuthorizeUser")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.AuthorizationAgent.UserAuthorizationResult AuthorizeUser(OXPd.Service.AuthorizationAgent.UserAuthorizationData userAuthorizationData, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01/IAuth" +
            "orizationAgentService/ChangeNotification", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01/IAuth" +
            "orizationAgentService/ChangeNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void ChangeNotification(OXPd.Service.AuthorizationAgent.ChangeNotificationEventData changeNotificationEventData, string serverContextId);
    }
}
