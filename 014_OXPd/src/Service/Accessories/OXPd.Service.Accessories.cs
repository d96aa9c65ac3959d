namespace OXPd.Service.Accessories {
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", ConfigurationName="OXPd.Service.Accessories.IAccessoriesService")]
    public interface IAccessoriesService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetSupportedAccessoryClasses", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetSupportedAccessoryClasses")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.Accessories.AccessoryClass[] GetSupportedAccessoryClasses();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetSharedAccessoryRecords", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetSharedAccessoryRecords")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Accessories.GetSharedAccessoryRecordsResponse GetSharedAccessoryRecords(OXPd.Service.Accessories.GetSharedAccessoryRecordsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetOwnedAccessoryRecords", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/GetOwnedAccessoryRecords")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Accessories.GetOwnedAccessoryRecordsResponse GetOwnedAccessoryRecords(OXPd.Service.Accessories.GetOwnedAccessoryRecordsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/RegisterSharedAccessory", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/RegisterSharedAccessory")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void RegisterSharedAccessory(OXPd.Service.Accessories.SharedAccessoryRecord sharedAccessoryRecord);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/RegisterOwnedAccessory", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/RegisterOwnedAccessory")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void RegisterOwnedAccessory(OXPd.Service.Accessories.OwnedAccessoryRecord ownedAccessoryRecord);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/UnregisterAccessory", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/UnregisterAccessory")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void UnregisterAccessory(ushort vendorId, ushort productId, string serialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ReserveSharedAccessoryContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ReserveSharedAccessoryContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        string ReserveSharedAccessoryContext(string uiContextId, ushort vendorId, ushort productId, string serialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ReleaseSharedAccessoryContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ReleaseSharedAccessoryContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void ReleaseSharedAccessoryContext(string accessoryContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidOpen", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidOpen")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidOpen(string accessoryContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidReadReport", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidReadReport")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Accessories.HidReport HidReadReport(string accessoryContextId, OXPd.Service.Accessories.HidReportType reportType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidGetInfo", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidGetInfo")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Accessories.HidInfo HidGetInfo(string accessoryContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStartReading", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStartReading")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidStartReading(string accessoryContextId, string serverContextId, OXPd.Common.WebResourceWithTimeout callback);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStopReading", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStopReading")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidStopReading(string accessoryContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidWriteReport", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidWriteReport")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidWriteReport(string accessoryContextId, OXPd.Service.Accessories.HidReport hidReport);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidClose", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidClose")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidClose(string accessoryContextId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ResendOwnedAccessoryEvent", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/ResendOwnedAccessoryEvent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void ResendOwnedAccessoryEvent(ushort vendorId, ushort productId, string serialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/EnumerateAccessories", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/EnumerateAccessories")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        OXPd.Service.Accessories.EnumerateAccessoriesResponse EnumerateAccessories(OXPd.Service.Accessories.EnumerateAccessoriesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStartRemoteReading", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidStartRemoteReading")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidStartRemoteReading(string accessoryContextId, string serverContextId, OXPd.Common.WebResourceWithTimeout callback);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", ConfigurationName="OXPd.Service.Accessories.IAccessoriesServiceCallback")]
    public interface IAccessoriesServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/HidReportEvent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void HidReportEvent(OXPd.Service.Accessories.HidReportEventData hidReportEventData);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/OwnedAccessoryEvent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void OwnedAccessoryEvent(OXPd.Service.Accessories.OwnedAccessoryEventData ownedAccessoryEventData);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14/IAccessories" +
            "Service/RemoteHidReportEvent")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OXPd.Common.WebResource))]
        void RemoteHidReportEvent(string encryptedDataContainer);
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum OwnedAccessoryEventCode {
        
        ContextCreated = 0,
        
        ContextResent = 1,
        
        ContextRevoked = 2,
    }
}
