namespace OXPd.Service.QuotaAgent
{
    using System;
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    public enum QuotaResult : int
    {
        
        Stopped = 0,
        
        Completed = 1,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    public enum PrePromptAction : int
    {
        
        Stop = 0,
        
        Continue = 1,
        
        Prompt = 2,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    public enum PostPromptAction : int
    {
        
        Stop = 0,
        
        Continue = 1,
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22")]
    public enum LimitReachedAction : int
    {
        
        Stop = 0,
        
        Continue = 1,
        
        Prompt = 2,
    }
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22", ConfigurationName="OXPd.Service.QuotaAgent.IQuotaAgentService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IQuotaAgentService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetPostAuthCreditsString", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetPostAuthCreditsString")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OXPd.Service.QuotaAgent.GetPostAuthCreditsStringResult GetPostAuthCreditsString(OXPd.Domain.Security.AuthenticatedUserInfo authenticatedUserInfo, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetStartJobPrePromptResult", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetStartJobPrePromptResult")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OXPd.Service.QuotaAgent.StartJobPrePromptResult GetStartJobPrePromptResult(string quotaContextId, OXPd.Service.QuotaAgent.JobData jobData, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetStartJobPostPromptResult", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetStartJobPostPromptResult")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OXPd.Service.QuotaAgent.StartJobPostPromptResult GetStartJobPostPromptResult(string quotaContextId, OXPd.Service.QuotaAgent.JobData jobData, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetLimitReachedPostPromptResult", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/GetLimitReachedPostPromptResult")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OXPd.Service.QuotaAgent.LimitReachedPostPromptResult GetLimitReachedPostPromptResult(string quotaContextId, string languageCode, string serverContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/Reconcile", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22/IQuotaAgentSe" +
            "rvice/Reconcile")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OXPd.Service.QuotaAgent.ReconcileResult Reconcile(string quotaContextId, long totalJobCost, long totalMonoImpressionCost, long totalColorImpressionCost, OXPd.Service.QuotaAgent.QuotaResult quotaResult, OXPd.Domain.Job.JobDoneStatus jobDoneStatus, string jobDoneStatusReason, string languageCode, string serverContextId);
    }
}
