namespace OXPd.Service.Copy
{
    using System;
    
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public enum JobResultCode : int
    {
        
        Active = 0,
        
        Succeeded = 1,
        
        Canceled = 2,
        
        Failed = 3,
        
        Other = 4,
    }
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", ConfigurationName="OXPd.Service.Copy.ICopyService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICopyService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/CancelCopyJ" +
            "ob", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/CancelCopyJ" +
            "ob")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void CancelCopyJob(string uiContextId, string copyJobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetCopyOpt" +
            "ionsProfile", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetCopyOpt" +
            "ionsProfile")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.CopyOptionsProfile GetCopyOptionsProfile();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetDefaultCop" +
            "yOptions", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetDefaultCop" +
            "yOptions")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.CopyOptions GetDefaultCopyOptions();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetCopyJobS" +
            "tatus", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetCopyJobS" +
            "tatus")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.CopyJobStatus GetCopyJobStatus(string copyJobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetDeviceSta" +
            "tus", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/GetDeviceSta" +
            "tus")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.DeviceStatus GetDeviceStatus();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/StartCopyJo" +
            "b", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/StartCopyJo" +
            "b")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        string StartCopyJob(string uiContextId, string serverContextId, OXPd.Service.Copy.CopyTicket copyTicket, bool validate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/ValidateCo" +
            "pyTicket", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/ValidateCo" +
            "pyTicket")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.CopyTicketValidation ValidateCopyTicket(OXPd.Service.Copy.CopyTicket copyTicket);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/ReleaseCo" +
            "pyJob", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/ReleaseCo" +
            "pyJob")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        string ReleaseCopyJob(string uiContextId, string serverContextId, OXPd.Service.Copy.ReleaseCopyTicket releaseCopyTicket);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/DeleteStor" +
            "edCopyJob", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/DeleteStor" +
            "edCopyJob")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        void DeleteStoredCopyJob(string uiContextId, string copyJobId, string storeJobPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/Enumerat" +
            "eStoredCopyJobs", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/Enumerat" +
            "eStoredCopyJobs")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        OXPd.Service.Copy.EnumerateStoredCopyJobsResponse EnumerateStoredCopyJobs(OXPd.Service.Copy.EnumerateStoredCopyJobsRequest request);
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", ConfigurationName="OXPd.Service.Copy.ICopyServiceCallback")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICopyServiceCallback
    {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04/ICopyService/CopyJobE" +
            "vent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.ConditionOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Domain.Options.OptionRule))]
        void CopyJobEvent(OXPd.Service.Copy.CopyJobEventData copyJobEventData);
    }
}
