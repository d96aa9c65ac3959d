namespace OXPd.Service.Copy {
    using System;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum ActivityState {
        
        NotStarted = 0,
        
        Started = 1,
        
        Completed = 2,
    }
    
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum CopyJobActivityType {
        
        ScanningStarted = 0,
        
        ScanningCompleted = 1,
        
        ProcessingStarted = 2,
        
        ProcessingCompleted = 3,
        
        PrintingStarted = 4,
        
        PrintingCompleted = 5,
        
        CancelingStarted = 6,
        
        CancelingCompleted = 7,
        
        JobCanceled = 8,
        
        JobFailed = 9,
        
        JobSucceeded = 10,
        
        Other = 11,
    }
}
