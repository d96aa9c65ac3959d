namespace OXPd.Service.Quota
{
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22", ConfigurationName="OXPd.Service.Quota.IQuotaService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IQuotaService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22/IQuotaService/Get" +
            "Configuration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22/IQuotaService/Get" +
            "Configuration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.Quota.ProxyConfiguration GetConfiguration();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22/IQuotaService/Set" +
            "Configuration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22/IQuotaService/Set" +
            "Configuration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetConfiguration(OXPd.Service.Quota.ProxyConfiguration proxyConfiguration);
    }
}
