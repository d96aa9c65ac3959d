#pragma warning disable 1591

namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class mailConnectorLogEntryType : connectorLogEntryType {
        
        private string[] destinationEmailAddressListField;
        
        private string fromField;
        
        private string[] carbonCopyEmailAddressListField;
        
        private string[] bCCEmailAddressListField;
        
        private string typeField;
        
        [System.Xml.Serialization.XmlArray(Order=0)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] DestinationEmailAddressList {
            get {
                return this.destinationEmailAddressListField;
            }
            set {
                this.destinationEmailAddressListField = value;
                this.RaisePropertyChanged("DestinationEmailAddressList");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public string From {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
                this.RaisePropertyChanged("From");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=2)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] CarbonCopyEmailAddressList {
            get {
                return this.carbonCopyEmailAddressListField;
            }
            set {
                this.carbonCopyEmailAddressListField = value;
                this.RaisePropertyChanged("CarbonCopyEmailAddressList");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=3)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] BCCEmailAddressList {
            get {
                return this.bCCEmailAddressListField;
            }
            set {
                this.bCCEmailAddressListField = value;
                this.RaisePropertyChanged("BCCEmailAddressList");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=4)]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
    }
}

#pragma warning restore 1591
