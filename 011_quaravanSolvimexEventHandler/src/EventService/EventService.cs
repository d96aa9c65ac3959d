namespace quaravan.Solvimex.EventHandler.EventService {
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.Runtime;
    using System.ServiceModel;
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public enum powerStatusNameType {
        
        /// <remarks/>
        ScanAndPrintWarmingUp,
        
        /// <remarks/>
        PrintWarmingUp,
        
        /// <remarks/>
        ScanWarmingUp,
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        EnergySave,
        
        /// <remarks/>
        Sleep,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public enum accessTypeNameType {
        
        /// <remarks/>
        Panel,
        
        /// <remarks/>
        TopAccess,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SOAP/XML")]
        SOAPXML,
        
        /// <remarks/>
        Application,
        
        /// <remarks/>
        Other,
        
        /// <remarks/>
        Unknown,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public enum serverTypeNameType {
        
        /// <remarks/>
        LOCAL,
        
        /// <remarks/>
        WINDOWS,
        
        /// <remarks/>
        LDAP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", ConfigurationName="EventService.EventServicePortTypeCallback")]
    public interface EventServicePortTypeCallback {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.solvimextec.co.jp/e-STUDIO/EventService/deviceEventNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(basicLogEntryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(abstractLogType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(statusDetailType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(eventType))]
        void deviceEventNotification(deviceEventNotification1 request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.solvimextec.co.jp/e-STUDIO/EventService/userEventNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(basicLogEntryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(abstractLogType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(statusDetailType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(eventType))]
        void userEventNotification(userEventNotification1 request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.solvimextec.co.jp/e-STUDIO/EventService/workflowEventNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(basicLogEntryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(abstractLogType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(statusDetailType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(eventType))]
        void workflowEventNotification(workflowEventNotification1 request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.solvimextec.co.jp/e-STUDIO/EventService/logEventNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(basicLogEntryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(abstractLogType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(statusDetailType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(eventType))]
        void logEventNotification(logEventNotification1 request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.solvimextec.co.jp/e-STUDIO/EventService/credentialEventNotification")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(basicLogEntryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(abstractLogType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(statusDetailType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(eventType))]
        void credentialEventNotification(credentialEventNotification1 request);
    }
}
