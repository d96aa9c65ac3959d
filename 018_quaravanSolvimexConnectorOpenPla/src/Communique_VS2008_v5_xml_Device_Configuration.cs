namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;
    using System;
    using System.Xml.Schema;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(syslogProtocolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dPWSProtocolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(sMBProtocolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(tCPIPProtocolType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(sMTPClientType))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public abstract partial class abstractNetworkProtocolType : abstractNetworkSettingType {
        
        private bool enableField;
        
        private bool enableFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
                this.RaisePropertyChanged("Enable");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSpecified {
            get {
                return this.enableFieldSpecified;
            }
            set {
                this.enableFieldSpecified = value;
                this.RaisePropertyChanged("EnableSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class syslogProtocolType : abstractNetworkProtocolType {
        
        private string iPAddressField;
        
        private int portNumberField;
        
        private bool portNumberFieldSpecified;
        
        private SeverityType severityField;
        
        private FacilityType facilityField;
        
        private string protocolTypeField;
        
        private string enableSSLField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IPAddress {
            get {
                return this.iPAddressField;
            }
            set {
                this.iPAddressField = value;
                this.RaisePropertyChanged("IPAddress");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int PortNumber {
            get {
                return this.portNumberField;
            }
            set {
                this.portNumberField = value;
                this.RaisePropertyChanged("PortNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PortNumberSpecified {
            get {
                return this.portNumberFieldSpecified;
            }
            set {
                this.portNumberFieldSpecified = value;
                this.RaisePropertyChanged("PortNumberSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public SeverityType Severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
                this.RaisePropertyChanged("Severity");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public FacilityType Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
                this.RaisePropertyChanged("Facility");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ProtocolType {
            get {
                return this.protocolTypeField;
            }
            set {
                this.protocolTypeField = value;
                this.RaisePropertyChanged("ProtocolType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string EnableSSL {
            get {
                return this.enableSSLField;
            }
            set {
                this.enableSSLField = value;
                this.RaisePropertyChanged("EnableSSL");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class SeverityType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool errorField;
        
        private bool warningField;
        
        private bool informationalField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
                this.RaisePropertyChanged("Error");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Warning {
            get {
                return this.warningField;
            }
            set {
                this.warningField = value;
                this.RaisePropertyChanged("Warning");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Informational {
            get {
                return this.informationalField;
            }
            set {
                this.informationalField = value;
                this.RaisePropertyChanged("Informational");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class FacilityType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool authorizationField;
        
        private bool localUseField;
        
        private bool localUse1Field;
        
        private bool localUse1FieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Authorization {
            get {
                return this.authorizationField;
            }
            set {
                this.authorizationField = value;
                this.RaisePropertyChanged("Authorization");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool LocalUse {
            get {
                return this.localUseField;
            }
            set {
                this.localUseField = value;
                this.RaisePropertyChanged("LocalUse");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool LocalUse1 {
            get {
                return this.localUse1Field;
            }
            set {
                this.localUse1Field = value;
                this.RaisePropertyChanged("LocalUse1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LocalUse1Specified {
            get {
                return this.localUse1FieldSpecified;
            }
            set {
                this.localUse1FieldSpecified = value;
                this.RaisePropertyChanged("LocalUse1Specified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class dPWSProtocolType : abstractNetworkProtocolType {
        
        private bool enableSSLField;
        
        private bool enableSSLFieldSpecified;
        
        private string friendlyNameField;
        
        private bool printServiceStatusField;
        
        private bool printServiceStatusFieldSpecified;
        
        private string printerNameField;
        
        private string printerInformationField;
        
        private bool scanServiceStatusField;
        
        private bool scanServiceStatusFieldSpecified;
        
        private string scannerNameField;
        
        private string scannerInformationField;
        
        private string jobExecutionModeField;
        
        private int scannerPortNumberField;
        
        private bool scannerPortNumberFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool EnableSSL {
            get {
                return this.enableSSLField;
            }
            set {
                this.enableSSLField = value;
                this.RaisePropertyChanged("EnableSSL");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSSLSpecified {
            get {
                return this.enableSSLFieldSpecified;
            }
            set {
                this.enableSSLFieldSpecified = value;
                this.RaisePropertyChanged("EnableSSLSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FriendlyName {
            get {
                return this.friendlyNameField;
            }
            set {
                this.friendlyNameField = value;
                this.RaisePropertyChanged("FriendlyName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool PrintServiceStatus {
            get {
                return this.printServiceStatusField;
            }
            set {
                this.printServiceStatusField = value;
                this.RaisePropertyChanged("PrintServiceStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrintServiceStatusSpecified {
            get {
                return this.printServiceStatusFieldSpecified;
            }
            set {
                this.printServiceStatusFieldSpecified = value;
                this.RaisePropertyChanged("PrintServiceStatusSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string PrinterName {
            get {
                return this.printerNameField;
            }
            set {
                this.printerNameField = value;
                this.RaisePropertyChanged("PrinterName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string PrinterInformation {
            get {
                return this.printerInformationField;
            }
            set {
                this.printerInformationField = value;
                this.RaisePropertyChanged("PrinterInformation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool ScanServiceStatus {
            get {
                return this.scanServiceStatusField;
            }
            set {
                this.scanServiceStatusField = value;
                this.RaisePropertyChanged("ScanServiceStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScanServiceStatusSpecified {
            get {
                return this.scanServiceStatusFieldSpecified;
            }
            set {
                this.scanServiceStatusFieldSpecified = value;
                this.RaisePropertyChanged("ScanServiceStatusSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ScannerName {
            get {
                return this.scannerNameField;
            }
            set {
                this.scannerNameField = value;
                this.RaisePropertyChanged("ScannerName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string ScannerInformation {
            get {
                return this.scannerInformationField;
            }
            set {
                this.scannerInformationField = value;
                this.RaisePropertyChanged("ScannerInformation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string JobExecutionMode {
            get {
                return this.jobExecutionModeField;
            }
            set {
                this.jobExecutionModeField = value;
                this.RaisePropertyChanged("JobExecutionMode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int ScannerPortNumber {
            get {
                return this.scannerPortNumberField;
            }
            set {
                this.scannerPortNumberField = value;
                this.RaisePropertyChanged("ScannerPortNumber");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScannerPortNumberSpecified {
            get {
                return this.scannerPortNumberFieldSpecified;
            }
            set {
                this.scannerPortNumberFieldSpecified = value;
                this.RaisePropertyChanged("ScannerPortNumberSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class sMBProtocolType : abstractNetworkProtocolType {
        
        private sMBServerEnableType smbServerEnableField;
        
        private string deviceNameField;
        
        private bool enableDomainLoginField;
        
        private bool enableDomainLoginFieldSpecified;
        
        private string domainNameField;
        
        private string workGroupNameField;
        
        private string winsField;
        
        private string wins2Field;
        
        private string primaryDomainControllerField;
        
        private string backupDomainControllerField;
        
        private string logonUserField;
        
        private string passwordField;
        
        private string digitalSigningSMBServerField;
        
        private string digitalSigningSMBClientField;
        
        private string clientAuthMethodField;
        
        private bool enableHostAnnouncementSuperSleepField;
        
        private bool enableHostAnnouncementSuperSleepFieldSpecified;
        
        private bool guestLogonField;
        
        private bool guestLogonFieldSpecified;
        
        private sMBServerAuthenticationType sMBServerAuthenticationField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sMBServerEnableType SmbServerEnable {
            get {
                return this.smbServerEnableField;
            }
            set {
                this.smbServerEnableField = value;
                this.RaisePropertyChanged("SmbServerEnable");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DeviceName {
            get {
                return this.deviceNameField;
            }
            set {
                this.deviceNameField = value;
                this.RaisePropertyChanged("DeviceName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool EnableDomainLogin {
            get {
                return this.enableDomainLoginField;
            }
            set {
                this.enableDomainLoginField = value;
                this.RaisePropertyChanged("EnableDomainLogin");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableDomainLoginSpecified {
            get {
                return this.enableDomainLoginFieldSpecified;
            }
            set {
                this.enableDomainLoginFieldSpecified = value;
                this.RaisePropertyChanged("EnableDomainLoginSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string DomainName {
            get {
                return this.domainNameField;
            }
            set {
                this.domainNameField = value;
                this.RaisePropertyChanged("DomainName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string WorkGroupName {
            get {
                return this.workGroupNameField;
            }
            set {
                this.workGroupNameField = value;
                this.RaisePropertyChanged("WorkGroupName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Wins {
            get {
                return this.winsField;
            }
            set {
                this.winsField = value;
                this.RaisePropertyChanged("Wins");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Wins2 {
            get {
                return this.wins2Field;
            }
            set {
                this.wins2Field = value;
                this.RaisePropertyChanged("Wins2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string PrimaryDomainController {
            get {
                return this.primaryDomainControllerField;
            }
            set {
                this.primaryDomainControllerField = value;
                this.RaisePropertyChanged("PrimaryDomainController");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string BackupDomainController {
            get {
                return this.backupDomainControllerField;
            }
            set {
                this.backupDomainControllerField = value;
                this.RaisePropertyChanged("BackupDomainController");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string LogonUser {
            get {
                return this.logonUserField;
            }
            set {
                this.logonUserField = value;
                this.RaisePropertyChanged("LogonUser");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
                this.RaisePropertyChanged("Password");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string DigitalSigningSMBServer {
            get {
                return this.digitalSigningSMBServerField;
            }
            set {
                this.digitalSigningSMBServerField = value;
                this.RaisePropertyChanged("DigitalSigningSMBServer");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string DigitalSigningSMBClient {
            get {
                return this.digitalSigningSMBClientField;
            }
            set {
                this.digitalSigningSMBClientField = value;
                this.RaisePropertyChanged("DigitalSigningSMBClient");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string ClientAuthMethod {
            get {
                return this.clientAuthMethodField;
            }
            set {
                this.clientAuthMethodField = value;
                this.RaisePropertyChanged("ClientAuthMethod");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool EnableHostAnnouncementSuperSleep {
            get {
                return this.enableHostAnnouncementSuperSleepField;
            }
            set {
                this.enableHostAnnouncementSuperSleepField = value;
                this.RaisePropertyChanged("EnableHostAnnouncementSuperSleep");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableHostAnnouncementSuperSleepSpecified {
            get {
                return this.enableHostAnnouncementSuperSleepFieldSpecified;
            }
            set {
                this.enableHostAnnouncementSuperSleepFieldSpecified = value;
                this.RaisePropertyChanged("EnableHostAnnouncementSuperSleepSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public bool GuestLogon {
            get {
                return this.guestLogonField;
            }
            set {
                this.guestLogonField = value;
                this.RaisePropertyChanged("GuestLogon");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GuestLogonSpecified {
            get {
                return this.guestLogonFieldSpecified;
            }
            set {
                this.guestLogonFieldSpecified = value;
                this.RaisePropertyChanged("GuestLogonSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public sMBServerAuthenticationType SMBServerAuthentication {
            get {
                return this.sMBServerAuthenticationField;
            }
            set {
                this.sMBServerAuthenticationField = value;
                this.RaisePropertyChanged("SMBServerAuthentication");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class sMBServerEnableType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool enableSMBField;
        
        private bool enablePrintingField;
        
        private bool enableFileshareField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool EnableSMB {
            get {
                return this.enableSMBField;
            }
            set {
                this.enableSMBField = value;
                this.RaisePropertyChanged("EnableSMB");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool EnablePrinting {
            get {
                return this.enablePrintingField;
            }
            set {
                this.enablePrintingField = value;
                this.RaisePropertyChanged("EnablePrinting");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool EnableFileshare {
            get {
                return this.enableFileshareField;
            }
            set {
                this.enableFileshareField = value;
                this.RaisePropertyChanged("EnableFileshare");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class sMBServerAuthenticationType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string userNameField;
        
        private string passwordField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
                this.RaisePropertyChanged("UserName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
                this.RaisePropertyChanged("Password");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class tCPIPProtocolType : abstractNetworkProtocolType {
        
        private string hostNameField;
        
        private string iPAddressField;
        
        private string subnetMaskField;
        
        private string gatewayField;
        
        private string addressModeField;
        
        private dHCPType dHCPField;
        
        private bool enableIPConflictDetectField;
        
        private bool enableIPConflictDetectFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
                this.RaisePropertyChanged("HostName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string IPAddress {
            get {
                return this.iPAddressField;
            }
            set {
                this.iPAddressField = value;
                this.RaisePropertyChanged("IPAddress");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string SubnetMask {
            get {
                return this.subnetMaskField;
            }
            set {
                this.subnetMaskField = value;
                this.RaisePropertyChanged("SubnetMask");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Gateway {
            get {
                return this.gatewayField;
            }
            set {
                this.gatewayField = value;
                this.RaisePropertyChanged("Gateway");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AddressMode {
            get {
                return this.addressModeField;
            }
            set {
                this.addressModeField = value;
                this.RaisePropertyChanged("AddressMode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public dHCPType DHCP {
            get {
                return this.dHCPField;
            }
            set {
                this.dHCPField = value;
                this.RaisePropertyChanged("DHCP");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool EnableIPConflictDetect {
            get {
                return this.enableIPConflictDetectField;
            }
            set {
                this.enableIPConflictDetectField = value;
                this.RaisePropertyChanged("EnableIPConflictDetect");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableIPConflictDetectSpecified {
            get {
                return this.enableIPConflictDetectFieldSpecified;
            }
            set {
                this.enableIPConflictDetectFieldSpecified = value;
                this.RaisePropertyChanged("EnableIPConflictDetectSpecified");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class dHCPType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool obtainDomainServerAddressAutomaticallyField;
        
        private bool obtainDomainServerAddressAutomaticallyFieldSpecified;
        
        private bool obtainDomainNameAutomaticallyField;
        
        private bool obtainDomainNameAutomaticallyFieldSpecified;
        
        private bool obtainWINSServerAddressAutomaticallyField;
        
        private bool obtainWINSServerAddressAutomaticallyFieldSpecified;
        
        private bool obtainSMTPServerAddressAutomaticallyField;
        
        private bool obtainSMTPServerAddressAutomaticallyFieldSpecified;
        
        private bool obtainPOP3ServerAddressAutomaticallyField;
        
        private bool obtainPOP3ServerAddressAutomaticallyFieldSpecified;
        
        private bool obtainSNTPServerAddressAutomaticallyField;
        
        private bool obtainSNTPServerAddressAutomaticallyFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool ObtainDomainServerAddressAutomatically {
            get {
                return this.obtainDomainServerAddressAutomaticallyField;
            }
            set {
                this.obtainDomainServerAddressAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainDomainServerAddressAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainDomainServerAddressAutomaticallySpecified {
            get {
                return this.obtainDomainServerAddressAutomaticallyFieldSpecified;
            }
            set {
                this.obtainDomainServerAddressAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainDomainServerAddressAutomaticallySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool ObtainDomainNameAutomatically {
            get {
                return this.obtainDomainNameAutomaticallyField;
            }
            set {
                this.obtainDomainNameAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainDomainNameAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainDomainNameAutomaticallySpecified {
            get {
                return this.obtainDomainNameAutomaticallyFieldSpecified;
            }
            set {
                this.obtainDomainNameAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainDomainNameAutomaticallySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool ObtainWINSServerAddressAutomatically {
            get {
                return this.obtainWINSServerAddressAutomaticallyField;
            }
            set {
                this.obtainWINSServerAddressAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainWINSServerAddressAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainWINSServerAddressAutomaticallySpecified {
            get {
                return this.obtainWINSServerAddressAutomaticallyFieldSpecified;
            }
            set {
                this.obtainWINSServerAddressAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainWINSServerAddressAutomaticallySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool ObtainSMTPServerAddressAutomatically {
            get {
                return this.obtainSMTPServerAddressAutomaticallyField;
            }
            set {
                this.obtainSMTPServerAddressAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainSMTPServerAddressAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainSMTPServerAddressAutomaticallySpecified {
            get {
                return this.obtainSMTPServerAddressAutomaticallyFieldSpecified;
            }
            set {
                this.obtainSMTPServerAddressAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainSMTPServerAddressAutomaticallySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool ObtainPOP3ServerAddressAutomatically {
            get {
                return this.obtainPOP3ServerAddressAutomaticallyField;
            }
            set {
                this.obtainPOP3ServerAddressAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainPOP3ServerAddressAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainPOP3ServerAddressAutomaticallySpecified {
            get {
                return this.obtainPOP3ServerAddressAutomaticallyFieldSpecified;
            }
            set {
                this.obtainPOP3ServerAddressAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainPOP3ServerAddressAutomaticallySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool ObtainSNTPServerAddressAutomatically {
            get {
                return this.obtainSNTPServerAddressAutomaticallyField;
            }
            set {
                this.obtainSNTPServerAddressAutomaticallyField = value;
                this.RaisePropertyChanged("ObtainSNTPServerAddressAutomatically");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ObtainSNTPServerAddressAutomaticallySpecified {
            get {
                return this.obtainSNTPServerAddressAutomaticallyFieldSpecified;
            }
            set {
                this.obtainSNTPServerAddressAutomaticallyFieldSpecified = value;
                this.RaisePropertyChanged("ObtainSNTPServerAddressAutomaticallySpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
