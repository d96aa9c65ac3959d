namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;

    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class functionalDepartmentAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private functionalDepartmentAuthenticationFunctionsSettingType functionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public functionalDepartmentAuthenticationFunctionsSettingType Function {
            get {
                return this.functionField;
            }
            set {
                this.functionField = value;
                this.RaisePropertyChanged("Function");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class functionalDepartmentAuthenticationFunctionsSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private bool copyField;
        
        private bool faxField;
        
        private bool printField;
        
        private bool scanField;
        
        private bool listField;
        
        private bool userFuncField;
        
        private bool ewbField;
        
        private bool ewbFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Copy {
            get {
                return this.copyField;
            }
            set {
                this.copyField = value;
                this.RaisePropertyChanged("Copy");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
                this.RaisePropertyChanged("Fax");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Print {
            get {
                return this.printField;
            }
            set {
                this.printField = value;
                this.RaisePropertyChanged("Print");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool Scan {
            get {
                return this.scanField;
            }
            set {
                this.scanField = value;
                this.RaisePropertyChanged("Scan");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool List {
            get {
                return this.listField;
            }
            set {
                this.listField = value;
                this.RaisePropertyChanged("List");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool UserFunc {
            get {
                return this.userFuncField;
            }
            set {
                this.userFuncField = value;
                this.RaisePropertyChanged("UserFunc");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool Ewb {
            get {
                return this.ewbField;
            }
            set {
                this.ewbField = value;
                this.RaisePropertyChanged("Ewb");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EwbSpecified {
            get {
                return this.ewbFieldSpecified;
            }
            set {
                this.ewbFieldSpecified = value;
                this.RaisePropertyChanged("EwbSpecified");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class eMailAuthenticationSettingType : abstractSecuritySettingType {
        
        private bool denyIFaxField;
        
        private lDAPSettingType lDAPField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool DenyIFax {
            get {
                return this.denyIFaxField;
            }
            set {
                this.denyIFaxField = value;
                this.RaisePropertyChanged("DenyIFax");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public lDAPSettingType LDAP {
            get {
                return this.lDAPField;
            }
            set {
                this.lDAPField = value;
                this.RaisePropertyChanged("LDAP");
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class cardAuthenticationSettingType : abstractSecuritySettingType {
        
        private bool enableCardIDField;
        
        private bool enableCardIDFieldSpecified;
        
        private lDAPServerType[] lDAPField;
        
        private bool enableUserInfoCreationField;
        
        private bool enableUserInfoCreationFieldSpecified;
        
        private int primaryCardServerIDField;
        
        private bool primaryCardServerIDFieldSpecified;
        
        private bool autoChangeLoginUserField;
        
        private bool autoChangeLoginUserFieldSpecified;
        
        private bool enableGuidanceScreenField;
        
        private bool enableGuidanceScreenFieldSpecified;
        
        private bool enableAuthenticationField;
        
        private bool enableAuthenticationFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool EnableCardID {
            get {
                return this.enableCardIDField;
            }
            set {
                this.enableCardIDField = value;
                this.RaisePropertyChanged("EnableCardID");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableCardIDSpecified {
            get {
                return this.enableCardIDFieldSpecified;
            }
            set {
                this.enableCardIDFieldSpecified = value;
                this.RaisePropertyChanged("EnableCardIDSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LDAP", Order=1)]
        public lDAPServerType[] LDAP {
            get {
                return this.lDAPField;
            }
            set {
                this.lDAPField = value;
                this.RaisePropertyChanged("LDAP");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool EnableUserInfoCreation {
            get {
                return this.enableUserInfoCreationField;
            }
            set {
                this.enableUserInfoCreationField = value;
                this.RaisePropertyChanged("EnableUserInfoCreation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableUserInfoCreationSpecified {
            get {
                return this.enableUserInfoCreationFieldSpecified;
            }
            set {
                this.enableUserInfoCreationFieldSpecified = value;
                this.RaisePropertyChanged("EnableUserInfoCreationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int PrimaryCardServerID {
            get {
                return this.primaryCardServerIDField;
            }
            set {
                this.primaryCardServerIDField = value;
                this.RaisePropertyChanged("PrimaryCardServerID");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrimaryCardServerIDSpecified {
            get {
                return this.primaryCardServerIDFieldSpecified;
            }
            set {
                this.primaryCardServerIDFieldSpecified = value;
                this.RaisePropertyChanged("PrimaryCardServerIDSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool AutoChangeLoginUser {
            get {
                return this.autoChangeLoginUserField;
            }
            set {
                this.autoChangeLoginUserField = value;
                this.RaisePropertyChanged("AutoChangeLoginUser");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoChangeLoginUserSpecified {
            get {
                return this.autoChangeLoginUserFieldSpecified;
            }
            set {
                this.autoChangeLoginUserFieldSpecified = value;
                this.RaisePropertyChanged("AutoChangeLoginUserSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool EnableGuidanceScreen {
            get {
                return this.enableGuidanceScreenField;
            }
            set {
                this.enableGuidanceScreenField = value;
                this.RaisePropertyChanged("EnableGuidanceScreen");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableGuidanceScreenSpecified {
            get {
                return this.enableGuidanceScreenFieldSpecified;
            }
            set {
                this.enableGuidanceScreenFieldSpecified = value;
                this.RaisePropertyChanged("EnableGuidanceScreenSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool EnableAuthentication {
            get {
                return this.enableAuthenticationField;
            }
            set {
                this.enableAuthenticationField = value;
                this.RaisePropertyChanged("EnableAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableAuthenticationSpecified {
            get {
                return this.enableAuthenticationFieldSpecified;
            }
            set {
                this.enableAuthenticationFieldSpecified = value;
                this.RaisePropertyChanged("EnableAuthenticationSpecified");
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class lDAPServerType : System.ComponentModel.INotifyPropertyChanged {
        
        private int lDAPServerIDField;
        
        private lDAPServerTypeNameType serverTypeField;
        
        private bool serverTypeFieldSpecified;
        
        private string attributeTypeField;
        
        private string cardIDAttributeTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int LDAPServerID {
            get {
                return this.lDAPServerIDField;
            }
            set {
                this.lDAPServerIDField = value;
                this.RaisePropertyChanged("LDAPServerID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public lDAPServerTypeNameType ServerType {
            get {
                return this.serverTypeField;
            }
            set {
                this.serverTypeField = value;
                this.RaisePropertyChanged("ServerType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServerTypeSpecified {
            get {
                return this.serverTypeFieldSpecified;
            }
            set {
                this.serverTypeFieldSpecified = value;
                this.RaisePropertyChanged("ServerTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string AttributeType {
            get {
                return this.attributeTypeField;
            }
            set {
                this.attributeTypeField = value;
                this.RaisePropertyChanged("AttributeType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CardIDAttributeType {
            get {
                return this.cardIDAttributeTypeField;
            }
            set {
                this.cardIDAttributeTypeField = value;
                this.RaisePropertyChanged("CardIDAttributeType");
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class pINAuthenticationSettingType : abstractSecuritySettingType {
        
        private pINSettingType[] lDAPField;
        
        private int primaryPINServerIDField;
        
        private bool primaryPINServerIDFieldSpecified;
        
        private int minimumPINLengthField;
        
        private bool minimumPINLengthFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("LDAP", Order=0)]
        public pINSettingType[] LDAP {
            get {
                return this.lDAPField;
            }
            set {
                this.lDAPField = value;
                this.RaisePropertyChanged("LDAP");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int PrimaryPINServerID {
            get {
                return this.primaryPINServerIDField;
            }
            set {
                this.primaryPINServerIDField = value;
                this.RaisePropertyChanged("PrimaryPINServerID");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrimaryPINServerIDSpecified {
            get {
                return this.primaryPINServerIDFieldSpecified;
            }
            set {
                this.primaryPINServerIDFieldSpecified = value;
                this.RaisePropertyChanged("PrimaryPINServerIDSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int MinimumPINLength {
            get {
                return this.minimumPINLengthField;
            }
            set {
                this.minimumPINLengthField = value;
                this.RaisePropertyChanged("MinimumPINLength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumPINLengthSpecified {
            get {
                return this.minimumPINLengthFieldSpecified;
            }
            set {
                this.minimumPINLengthFieldSpecified = value;
                this.RaisePropertyChanged("MinimumPINLengthSpecified");
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class homeDirectorySettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private homeDirectoryServerSettingType[] homeDirectoryServerField;
        
        private homeDirectoryServerTypeNameType serverTypeForUserAuthField;
        
        private homeDirectoryServerTypeNameType serverTypeForCardAuthField;
        
        private int primaryHomeDirectoryServerIDField;
        
        private bool primaryHomeDirectoryServerIDFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("HomeDirectoryServer", Order=0)]
        public homeDirectoryServerSettingType[] HomeDirectoryServer {
            get {
                return this.homeDirectoryServerField;
            }
            set {
                this.homeDirectoryServerField = value;
                this.RaisePropertyChanged("HomeDirectoryServer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public homeDirectoryServerTypeNameType ServerTypeForUserAuth {
            get {
                return this.serverTypeForUserAuthField;
            }
            set {
                this.serverTypeForUserAuthField = value;
                this.RaisePropertyChanged("ServerTypeForUserAuth");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public homeDirectoryServerTypeNameType ServerTypeForCardAuth {
            get {
                return this.serverTypeForCardAuthField;
            }
            set {
                this.serverTypeForCardAuthField = value;
                this.RaisePropertyChanged("ServerTypeForCardAuth");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int PrimaryHomeDirectoryServerID {
            get {
                return this.primaryHomeDirectoryServerIDField;
            }
            set {
                this.primaryHomeDirectoryServerIDField = value;
                this.RaisePropertyChanged("PrimaryHomeDirectoryServerID");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrimaryHomeDirectoryServerIDSpecified {
            get {
                return this.primaryHomeDirectoryServerIDFieldSpecified;
            }
            set {
                this.primaryHomeDirectoryServerIDFieldSpecified = value;
                this.RaisePropertyChanged("PrimaryHomeDirectoryServerIDSpecified");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class homeDirectoryServerSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private int directoryServerIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int DirectoryServerID {
            get {
                return this.directoryServerIDField;
            }
            set {
                this.directoryServerIDField = value;
                this.RaisePropertyChanged("DirectoryServerID");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class extendedPermissionSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private bool ewbAccessField;
        
        private bool ewbAccessFieldSpecified;
        
        private bool usbDirectPrintField;
        
        private bool usbDirectPrintFieldSpecified;
        
        private bool iPFaxTransmissionField;
        
        private bool iPFaxTransmissionFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool EwbAccess {
            get {
                return this.ewbAccessField;
            }
            set {
                this.ewbAccessField = value;
                this.RaisePropertyChanged("EwbAccess");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EwbAccessSpecified {
            get {
                return this.ewbAccessFieldSpecified;
            }
            set {
                this.ewbAccessFieldSpecified = value;
                this.RaisePropertyChanged("EwbAccessSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool UsbDirectPrint {
            get {
                return this.usbDirectPrintField;
            }
            set {
                this.usbDirectPrintField = value;
                this.RaisePropertyChanged("UsbDirectPrint");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UsbDirectPrintSpecified {
            get {
                return this.usbDirectPrintFieldSpecified;
            }
            set {
                this.usbDirectPrintFieldSpecified = value;
                this.RaisePropertyChanged("UsbDirectPrintSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool IPFaxTransmission {
            get {
                return this.iPFaxTransmissionField;
            }
            set {
                this.iPFaxTransmissionField = value;
                this.RaisePropertyChanged("IPFaxTransmission");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPFaxTransmissionSpecified {
            get {
                return this.iPFaxTransmissionFieldSpecified;
            }
            set {
                this.iPFaxTransmissionFieldSpecified = value;
                this.RaisePropertyChanged("IPFaxTransmissionSpecified");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class emailAddressAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private string fromAddressGetMethodField;
        
        private bool fromAddressEditableField;
        
        private bool fromAddressEditableFieldSpecified;
        
        private string domainNameField;
        
        private string fromNameGetMethodField;
        
        private string emailDestinationRestrictionField;
        
        private lDAPSettingType[] lDAPServerField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FromAddressGetMethod {
            get {
                return this.fromAddressGetMethodField;
            }
            set {
                this.fromAddressGetMethodField = value;
                this.RaisePropertyChanged("FromAddressGetMethod");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool FromAddressEditable {
            get {
                return this.fromAddressEditableField;
            }
            set {
                this.fromAddressEditableField = value;
                this.RaisePropertyChanged("FromAddressEditable");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FromAddressEditableSpecified {
            get {
                return this.fromAddressEditableFieldSpecified;
            }
            set {
                this.fromAddressEditableFieldSpecified = value;
                this.RaisePropertyChanged("FromAddressEditableSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DomainName {
            get {
                return this.domainNameField;
            }
            set {
                this.domainNameField = value;
                this.RaisePropertyChanged("DomainName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string FromNameGetMethod {
            get {
                return this.fromNameGetMethodField;
            }
            set {
                this.fromNameGetMethodField = value;
                this.RaisePropertyChanged("FromNameGetMethod");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string EmailDestinationRestriction {
            get {
                return this.emailDestinationRestrictionField;
            }
            set {
                this.emailDestinationRestrictionField = value;
                this.RaisePropertyChanged("EmailDestinationRestriction");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LDAPServer", Order=5)]
        public lDAPSettingType[] LDAPServer {
            get {
                return this.lDAPServerField;
            }
            set {
                this.lDAPServerField = value;
                this.RaisePropertyChanged("LDAPServer");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class NetworkUserAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private NetworkPrintAuthenticationSettingType networkPrintAuthenticationField;
        
        private DPWSScanAuthenticationSettingType dPWSScanAuthenticationField;
        
        private RemoteScanAuthenticationSettingType remoteScanAuthenticationField;
        
        private ClientAppAuthenticationSettingType clientAppAuthenticationField;
        
        private TopAccessAuthenticationSettingType topAccessAuthenticationField;
        
        private int externalAppTimeoutField;
        
        private bool externalAppTimeoutFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public NetworkPrintAuthenticationSettingType NetworkPrintAuthentication {
            get {
                return this.networkPrintAuthenticationField;
            }
            set {
                this.networkPrintAuthenticationField = value;
                this.RaisePropertyChanged("NetworkPrintAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DPWSScanAuthenticationSettingType DPWSScanAuthentication {
            get {
                return this.dPWSScanAuthenticationField;
            }
            set {
                this.dPWSScanAuthenticationField = value;
                this.RaisePropertyChanged("DPWSScanAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public RemoteScanAuthenticationSettingType RemoteScanAuthentication {
            get {
                return this.remoteScanAuthenticationField;
            }
            set {
                this.remoteScanAuthenticationField = value;
                this.RaisePropertyChanged("RemoteScanAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public ClientAppAuthenticationSettingType ClientAppAuthentication {
            get {
                return this.clientAppAuthenticationField;
            }
            set {
                this.clientAppAuthenticationField = value;
                this.RaisePropertyChanged("ClientAppAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public TopAccessAuthenticationSettingType TopAccessAuthentication {
            get {
                return this.topAccessAuthenticationField;
            }
            set {
                this.topAccessAuthenticationField = value;
                this.RaisePropertyChanged("TopAccessAuthentication");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int ExternalAppTimeout {
            get {
                return this.externalAppTimeoutField;
            }
            set {
                this.externalAppTimeoutField = value;
                this.RaisePropertyChanged("ExternalAppTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExternalAppTimeoutSpecified {
            get {
                return this.externalAppTimeoutFieldSpecified;
            }
            set {
                this.externalAppTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("ExternalAppTimeoutSpecified");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class NetworkPrintAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private string authenticationModeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AuthenticationMode {
            get {
                return this.authenticationModeField;
            }
            set {
                this.authenticationModeField = value;
                this.RaisePropertyChanged("AuthenticationMode");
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
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class DPWSScanAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private string authenticationModeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AuthenticationMode {
            get {
                return this.authenticationModeField;
            }
            set {
                this.authenticationModeField = value;
                this.RaisePropertyChanged("AuthenticationMode");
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

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public class RemoteScanAuthenticationSettingType : System.ComponentModel.INotifyPropertyChanged {
        
        private string authenticationModeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AuthenticationMode {
            get {
                return this.authenticationModeField;
            }
            set {
                this.authenticationModeField = value;
                this.RaisePropertyChanged("AuthenticationMode");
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
