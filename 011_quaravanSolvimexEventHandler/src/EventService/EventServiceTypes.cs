// Message contracts, bodies and data types of the device EventService that EventService.cs names and
// NotificationService reads, with the members it uses. The bodies are in the EventService namespace, the
// event data types in the Common namespace of the enums beside them.
namespace quaravan.Solvimex.EventHandler.EventService {
    using System.ServiceModel;
    using System.Xml.Serialization;

    #region message contracts of the callback operations

    [MessageContractAttribute(IsWrapped=false)]
    public partial class deviceEventNotification1 {
        [MessageBodyMemberAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", Order=0)]
        [XmlElementAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
        public deviceEventNotification deviceEventNotification;
    }

    [MessageContractAttribute(IsWrapped=false)]
    public partial class userEventNotification1 {
        [MessageBodyMemberAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", Order=0)]
        [XmlElementAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
        public userEventNotification userEventNotification;
    }

    [MessageContractAttribute(IsWrapped=false)]
    public partial class workflowEventNotification1 {
        [MessageBodyMemberAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", Order=0)]
        [XmlElementAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
        public workflowEventNotification workflowEventNotification;
    }

    [MessageContractAttribute(IsWrapped=false)]
    public partial class logEventNotification1 {
        [MessageBodyMemberAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", Order=0)]
        [XmlElementAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
        public logEventNotification logEventNotification;
    }

    [MessageContractAttribute(IsWrapped=false)]
    public partial class credentialEventNotification1 {
        [MessageBodyMemberAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", Order=0)]
        [XmlElementAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
        public credentialEventNotification credentialEventNotification;
    }

    #endregion

    #region bodies

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
    public partial class deviceEventNotification {
        public deviceEventType DeviceEvent { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
    public partial class userEventNotification {
        public userEventType UserEvent { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
    public partial class workflowEventNotification {
        public workflowEventType WorkflowEvent { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
    public partial class logEventNotification {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService")]
    public partial class credentialEventNotification {
    }

    #endregion

    #region data types

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class eventType {
        public string DeviceID { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class deviceEventType : eventType {
        public powerStatusNameType PowerStatus { get; set; }
        [XmlIgnoreAttribute()] public bool PowerStatusSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class userEventType : eventType {
        public string Name { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class workflowEventType : eventType {
        public string Name { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string WorkflowID { get; set; }
        public string WorkflowName { get; set; }
        public string WorkflowStatusReason { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class basicLogEntryType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class abstractLogType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class statusDetailType {
    }

    #endregion

    #region the service's client side, which NotificationService.Start() checks

    [ServiceContractAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/EventService", ConfigurationName="EventService.EventServicePortType")]
    public interface EventServicePortType {
    }

    public partial class EventServicePortTypeClient : ClientBase<EventServicePortType>, EventServicePortType {
    }

    #endregion
}
