namespace OXPd.Domain.DeviceStatus {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/devicestatus/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/devicestatus/2017/04/04")]
    public enum InterventionType {
        
        DoorOpen,
        
        TrayOpen,
        
        PaperJam,
        
        PaperMount,
        
        BinFull,
        
        Consumable,
        
        EngineError,
        
        Unspecified,
        
        Other,
    }
}
