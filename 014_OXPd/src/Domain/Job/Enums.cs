namespace OXPd.Domain.Job {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    public enum JobCategory {
        
        Print,
        
        DigitalSend,
        
        Fax,
        
        Stored,
        
        Service,
        
        ConfigurationDiagnostic,
        
        Mixed,
        
        Notification,
        
        Other,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    public enum JobDataSource {
        
        NetworkIO,
        
        DirectIO,
        
        InternalStorage,
        
        RemovableStorage,
        
        Scanner,
        
        WebService,
        
        Ews,
        
        FaxCard,
        
        Internal,
        
        IPPWalkup,
        
        Other,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    public enum JobDestination {
        
        InternalStorage,
        
        RemovableStorage,
        
        PrintEngine,
        
        Email,
        
        NetworkFolder,
        
        Ftp,
        
        Http,
        
        FaxCard,
        
        Scanner,
        
        WebService,
        
        Other,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/job/2014/06/26")]
    public enum JobDoneStatus {
        
        Succeeded,
        
        PartiallySucceeded,
        
        Failed,
        
        Canceled,
    }
}
