namespace OXPd.Service.Authorization {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01", ConfigurationName="OXPd.Service.Authorization.IAuthorizationService")]
    public interface IAuthorizationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetPermissions", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetPermissions")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Authorization.GetPermissionsResponse GetPermissions(OXPd.Service.Authorization.GetPermissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetSignInMethods", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetSignInMethods")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Authorization.GetSignInMethodsResponse GetSignInMethods(OXPd.Service.Authorization.GetSignInMethodsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetConfiguration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/GetConfiguration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Authorization.ProxyConfiguration GetConfiguration();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/SetConfiguration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01/IAuthoriza" +
            "tionService/SetConfiguration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void SetConfiguration(OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration);
    }
}
