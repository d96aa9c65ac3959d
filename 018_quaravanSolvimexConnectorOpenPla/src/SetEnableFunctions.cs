using System.Xml.Serialization;

namespace quaravan.Solvimex.Connector.OpenPlatform
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public class enableFunctionsType : object, System.ComponentModel.INotifyPropertyChanged
    {

        private bool saveAsLocalHDDField;

        private bool saveAsLocalHDDFieldSpecified;

        private bool eFilingField;

        private bool eFilingFieldSpecified;

        private bool emailSendField;

        private bool emailSendFieldSpecified;

        private bool saveAsFTPField;

        private bool saveAsFTPFieldSpecified;

        private bool saveAsFTPSField;

        private bool saveAsFTPSFieldSpecified;

        private bool saveToUSBMediaField;

        private bool saveToUSBMediaFieldSpecified;

        private bool saveAsSMBField;

        private bool saveAsSMBFieldSpecified;

        private bool saveAsNetwareField;

        private bool saveAsNetwareFieldSpecified;

        private bool iFaxSendField;

        private bool iFaxSendFieldSpecified;

        private bool faxSendField;

        private bool faxSendFieldSpecified;

        private bool networkIFaxField;

        private bool networkIFaxFieldSpecified;

        private bool networkFaxField;

        private bool networkFaxFieldSpecified;

        private bool webServicesScanField;

        private bool webServicesScanFieldSpecified;

        private bool twainScanningField;

        private bool twainScanningFieldSpecified;

        private bool scanToExternalControllerField;

        private bool scanToExternalControllerFieldSpecified;

        private bool dataCloningFunctionField;

        private bool dataCloningFunctionFieldSpecified;

        private bool uSBDirectPrintField;

        private bool uSBDirectPrintFieldSpecified;

        private bool iPFaxSendField;

        private bool iPFaxSendFieldSpecified;

        private bool iPFaxReceiveField;

        private bool iPFaxReceiveFieldSpecified;

        private bool networkIPFaxField;

        private bool networkIPFaxFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public bool SaveAsLocalHDD
        {
            get
            {
                return this.saveAsLocalHDDField;
            }
            set
            {
                this.saveAsLocalHDDField = value;
                this.RaisePropertyChanged("SaveAsLocalHDD");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveAsLocalHDDSpecified
        {
            get
            {
                return this.saveAsLocalHDDFieldSpecified;
            }
            set
            {
                this.saveAsLocalHDDFieldSpecified = value;
                this.RaisePropertyChanged("SaveAsLocalHDDSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public bool eFiling
        {
            get
            {
                return this.eFilingField;
            }
            set
            {
                this.eFilingField = value;
                this.RaisePropertyChanged("eFiling");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool eFilingSpecified
        {
            get
            {
                return this.eFilingFieldSpecified;
            }
            set
            {
                this.eFilingFieldSpecified = value;
                this.RaisePropertyChanged("eFilingSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public bool EmailSend
        {
            get
            {
                return this.emailSendField;
            }
            set
            {
                this.emailSendField = value;
                this.RaisePropertyChanged("EmailSend");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EmailSendSpecified
        {
            get
            {
                return this.emailSendFieldSpecified;
            }
            set
            {
                this.emailSendFieldSpecified = value;
                this.RaisePropertyChanged("EmailSendSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public bool SaveAsFTP
        {
            get
            {
                return this.saveAsFTPField;
            }
            set
            {
                this.saveAsFTPField = value;
                this.RaisePropertyChanged("SaveAsFTP");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveAsFTPSpecified
        {
            get
            {
                return this.saveAsFTPFieldSpecified;
            }
            set
            {
                this.saveAsFTPFieldSpecified = value;
                this.RaisePropertyChanged("SaveAsFTPSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public bool SaveAsFTPS
        {
            get
            {
                return this.saveAsFTPSField;
            }
            set
            {
                this.saveAsFTPSField = value;
                this.RaisePropertyChanged("SaveAsFTPS");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveAsFTPSSpecified
        {
            get
            {
                return this.saveAsFTPSFieldSpecified;
            }
            set
            {
                this.saveAsFTPSFieldSpecified = value;
                this.RaisePropertyChanged("SaveAsFTPSSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public bool SaveToUSBMedia
        {
            get
            {
                return this.saveToUSBMediaField;
            }
            set
            {
                this.saveToUSBMediaField = value;
                this.RaisePropertyChanged("SaveToUSBMedia");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveToUSBMediaSpecified
        {
            get
            {
                return this.saveToUSBMediaFieldSpecified;
            }
            set
            {
                this.saveToUSBMediaFieldSpecified = value;
                this.RaisePropertyChanged("SaveToUSBMediaSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public bool SaveAsSMB
        {
            get
            {
                return this.saveAsSMBField;
            }
            set
            {
                this.saveAsSMBField = value;
                this.RaisePropertyChanged("SaveAsSMB");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveAsSMBSpecified
        {
            get
            {
                return this.saveAsSMBFieldSpecified;
            }
            set
            {
                this.saveAsSMBFieldSpecified = value;
                this.RaisePropertyChanged("SaveAsSMBSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
        public bool SaveAsNetware
        {
            get
            {
                return this.saveAsNetwareField;
            }
            set
            {
                this.saveAsNetwareField = value;
                this.RaisePropertyChanged("SaveAsNetware");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveAsNetwareSpecified
        {
            get
            {
                return this.saveAsNetwareFieldSpecified;
            }
            set
            {
                this.saveAsNetwareFieldSpecified = value;
                this.RaisePropertyChanged("SaveAsNetwareSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public bool iFaxSend
        {
            get
            {
                return this.iFaxSendField;
            }
            set
            {
                this.iFaxSendField = value;
                this.RaisePropertyChanged("iFaxSend");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool iFaxSendSpecified
        {
            get
            {
                return this.iFaxSendFieldSpecified;
            }
            set
            {
                this.iFaxSendFieldSpecified = value;
                this.RaisePropertyChanged("iFaxSendSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
        public bool FaxSend
        {
            get
            {
                return this.faxSendField;
            }
            set
            {
                this.faxSendField = value;
                this.RaisePropertyChanged("FaxSend");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaxSendSpecified
        {
            get
            {
                return this.faxSendFieldSpecified;
            }
            set
            {
                this.faxSendFieldSpecified = value;
                this.RaisePropertyChanged("FaxSendSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 10)]
        public bool NetworkIFax
        {
            get
            {
                return this.networkIFaxField;
            }
            set
            {
                this.networkIFaxField = value;
                this.RaisePropertyChanged("NetworkIFax");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NetworkIFaxSpecified
        {
            get
            {
                return this.networkIFaxFieldSpecified;
            }
            set
            {
                this.networkIFaxFieldSpecified = value;
                this.RaisePropertyChanged("NetworkIFaxSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 11)]
        public bool NetworkFax
        {
            get
            {
                return this.networkFaxField;
            }
            set
            {
                this.networkFaxField = value;
                this.RaisePropertyChanged("NetworkFax");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NetworkFaxSpecified
        {
            get
            {
                return this.networkFaxFieldSpecified;
            }
            set
            {
                this.networkFaxFieldSpecified = value;
                this.RaisePropertyChanged("NetworkFaxSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 12)]
        public bool WebServicesScan
        {
            get
            {
                return this.webServicesScanField;
            }
            set
            {
                this.webServicesScanField = value;
                this.RaisePropertyChanged("WebServicesScan");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WebServicesScanSpecified
        {
            get
            {
                return this.webServicesScanFieldSpecified;
            }
            set
            {
                this.webServicesScanFieldSpecified = value;
                this.RaisePropertyChanged("WebServicesScanSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 13)]
        public bool TwainScanning
        {
            get
            {
                return this.twainScanningField;
            }
            set
            {
                this.twainScanningField = value;
                this.RaisePropertyChanged("TwainScanning");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TwainScanningSpecified
        {
            get
            {
                return this.twainScanningFieldSpecified;
            }
            set
            {
                this.twainScanningFieldSpecified = value;
                this.RaisePropertyChanged("TwainScanningSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 14)]
        public bool ScanToExternalController
        {
            get
            {
                return this.scanToExternalControllerField;
            }
            set
            {
                this.scanToExternalControllerField = value;
                this.RaisePropertyChanged("ScanToExternalController");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScanToExternalControllerSpecified
        {
            get
            {
                return this.scanToExternalControllerFieldSpecified;
            }
            set
            {
                this.scanToExternalControllerFieldSpecified = value;
                this.RaisePropertyChanged("ScanToExternalControllerSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 15)]
        public bool DataCloningFunction
        {
            get
            {
                return this.dataCloningFunctionField;
            }
            set
            {
                this.dataCloningFunctionField = value;
                this.RaisePropertyChanged("DataCloningFunction");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DataCloningFunctionSpecified
        {
            get
            {
                return this.dataCloningFunctionFieldSpecified;
            }
            set
            {
                this.dataCloningFunctionFieldSpecified = value;
                this.RaisePropertyChanged("DataCloningFunctionSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 16)]
        public bool USBDirectPrint
        {
            get
            {
                return this.uSBDirectPrintField;
            }
            set
            {
                this.uSBDirectPrintField = value;
                this.RaisePropertyChanged("USBDirectPrint");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool USBDirectPrintSpecified
        {
            get
            {
                return this.uSBDirectPrintFieldSpecified;
            }
            set
            {
                this.uSBDirectPrintFieldSpecified = value;
                this.RaisePropertyChanged("USBDirectPrintSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 17)]
        public bool IPFaxSend
        {
            get
            {
                return this.iPFaxSendField;
            }
            set
            {
                this.iPFaxSendField = value;
                this.RaisePropertyChanged("IPFaxSend");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPFaxSendSpecified
        {
            get
            {
                return this.iPFaxSendFieldSpecified;
            }
            set
            {
                this.iPFaxSendFieldSpecified = value;
                this.RaisePropertyChanged("IPFaxSendSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 18)]
        public bool IPFaxReceive
        {
            get
            {
                return this.iPFaxReceiveField;
            }
            set
            {
                this.iPFaxReceiveField = value;
                this.RaisePropertyChanged("IPFaxReceive");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPFaxReceiveSpecified
        {
            get
            {
                return this.iPFaxReceiveFieldSpecified;
            }
            set
            {
                this.iPFaxReceiveFieldSpecified = value;
                this.RaisePropertyChanged("IPFaxReceiveSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 19)]
        public bool NetworkIPFax
        {
            get
            {
                return this.networkIPFaxField;
            }
            set
            {
                this.networkIPFaxField = value;
                this.RaisePropertyChanged("NetworkIPFax");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NetworkIPFaxSpecified
        {
            get
            {
                return this.networkIPFaxFieldSpecified;
            }
            set
            {
                this.networkIPFaxFieldSpecified = value;
                this.RaisePropertyChanged("NetworkIPFaxSpecified");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public class setEnableFunctions : object, System.ComponentModel.INotifyPropertyChanged
    {

        private enableFunctionsType enableFunctionsField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public enableFunctionsType EnableFunctions
        {
            get
            {
                return this.enableFunctionsField;
            }
            set
            {
                this.enableFunctionsField = value;
                this.RaisePropertyChanged("EnableFunctions");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
