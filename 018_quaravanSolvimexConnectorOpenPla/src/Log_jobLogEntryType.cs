#pragma warning disable 1591

namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(eraseLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(faxLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(faxSentLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(faxReceptionLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(copyLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(printLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(scanLogEntryType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class jobLogEntryType : workflowInfoLogEntryType {
        
        private string[] originalSizeField;
        
        private int originalPagesField;
        
        private bool originalPagesFieldSpecified;
        
        private string[] colorModeField;
        
        private string originalModeField;
        
        [System.Xml.Serialization.XmlArray(Order=0)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] OriginalSize {
            get {
                return this.originalSizeField;
            }
            set {
                this.originalSizeField = value;
                this.RaisePropertyChanged("OriginalSize");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public int OriginalPages {
            get {
                return this.originalPagesField;
            }
            set {
                this.originalPagesField = value;
                this.RaisePropertyChanged("OriginalPages");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginalPagesSpecified {
            get {
                return this.originalPagesFieldSpecified;
            }
            set {
                this.originalPagesFieldSpecified = value;
                this.RaisePropertyChanged("OriginalPagesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=2)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] ColorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
                this.RaisePropertyChanged("ColorMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=3)]
        public string OriginalMode {
            get {
                return this.originalModeField;
            }
            set {
                this.originalModeField = value;
                this.RaisePropertyChanged("OriginalMode");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class eraseLogEntryType : jobLogEntryType {
        
        private string[] paperTypeField;
        
        private string[] paperSizeField;
        
        private int setsField;
        
        private string[] duplexModeField;
        
        private string catchTrayField;
        
        private int erasedPagesField;
        
        private int totalPapersField;
        
        private eraseCountType[] eraseCountListField;
        
        private string jobTypeField;
        
        private string reuseCountField;
        
        private string rejectCountField;
        
        private string paperSizeCountField;
        
        private string tooMuchTonerCountField;
        
        private string tooMuchReuseCountField;
        
        private string damagedPaperCountField;
        
        private string notEcoPrintCountField;
        
        private string forceRejectCountField;
        
        [System.Xml.Serialization.XmlArray(Order=0)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] PaperType {
            get {
                return this.paperTypeField;
            }
            set {
                this.paperTypeField = value;
                this.RaisePropertyChanged("PaperType");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=1)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] PaperSize {
            get {
                return this.paperSizeField;
            }
            set {
                this.paperSizeField = value;
                this.RaisePropertyChanged("PaperSize");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=2)]
        public int Sets {
            get {
                return this.setsField;
            }
            set {
                this.setsField = value;
                this.RaisePropertyChanged("Sets");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=3)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] DuplexMode {
            get {
                return this.duplexModeField;
            }
            set {
                this.duplexModeField = value;
                this.RaisePropertyChanged("DuplexMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=4)]
        public string CatchTray {
            get {
                return this.catchTrayField;
            }
            set {
                this.catchTrayField = value;
                this.RaisePropertyChanged("CatchTray");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=5)]
        public int ErasedPages {
            get {
                return this.erasedPagesField;
            }
            set {
                this.erasedPagesField = value;
                this.RaisePropertyChanged("ErasedPages");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=6)]
        public int TotalPapers {
            get {
                return this.totalPapersField;
            }
            set {
                this.totalPapersField = value;
                this.RaisePropertyChanged("TotalPapers");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=7)]
        [System.Xml.Serialization.XmlArrayItem("EraseCount", IsNullable=false)]
        public eraseCountType[] EraseCountList {
            get {
                return this.eraseCountListField;
            }
            set {
                this.eraseCountListField = value;
                this.RaisePropertyChanged("EraseCountList");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=8)]
        public string JobType {
            get {
                return this.jobTypeField;
            }
            set {
                this.jobTypeField = value;
                this.RaisePropertyChanged("JobType");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=9)]
        public string ReuseCount {
            get {
                return this.reuseCountField;
            }
            set {
                this.reuseCountField = value;
                this.RaisePropertyChanged("ReuseCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=10)]
        public string RejectCount {
            get {
                return this.rejectCountField;
            }
            set {
                this.rejectCountField = value;
                this.RaisePropertyChanged("RejectCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=11)]
        public string PaperSizeCount {
            get {
                return this.paperSizeCountField;
            }
            set {
                this.paperSizeCountField = value;
                this.RaisePropertyChanged("PaperSizeCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=12)]
        public string TooMuchTonerCount {
            get {
                return this.tooMuchTonerCountField;
            }
            set {
                this.tooMuchTonerCountField = value;
                this.RaisePropertyChanged("TooMuchTonerCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=13)]
        public string TooMuchReuseCount {
            get {
                return this.tooMuchReuseCountField;
            }
            set {
                this.tooMuchReuseCountField = value;
                this.RaisePropertyChanged("TooMuchReuseCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=14)]
        public string DamagedPaperCount {
            get {
                return this.damagedPaperCountField;
            }
            set {
                this.damagedPaperCountField = value;
                this.RaisePropertyChanged("DamagedPaperCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=15)]
        public string NotEcoPrintCount {
            get {
                return this.notEcoPrintCountField;
            }
            set {
                this.notEcoPrintCountField = value;
                this.RaisePropertyChanged("NotEcoPrintCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement(DataType="integer", Order=16)]
        public string ForceRejectCount {
            get {
                return this.forceRejectCountField;
            }
            set {
                this.forceRejectCountField = value;
                this.RaisePropertyChanged("ForceRejectCount");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class eraseCountType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int pagesField;
        
        private eraseInfoType eraseInfoField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public int Pages {
            get {
                return this.pagesField;
            }
            set {
                this.pagesField = value;
                this.RaisePropertyChanged("Pages");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public eraseInfoType EraseInfo {
            get {
                return this.eraseInfoField;
            }
            set {
                this.eraseInfoField = value;
                this.RaisePropertyChanged("EraseInfo");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class eraseInfoType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string paperSizeField;
        
        private string paperTypeField;
        
        private string paperSourceField;
        
        private string colorModeField;
        
        private string duplexField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public string PaperSize {
            get {
                return this.paperSizeField;
            }
            set {
                this.paperSizeField = value;
                this.RaisePropertyChanged("PaperSize");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public string PaperType {
            get {
                return this.paperTypeField;
            }
            set {
                this.paperTypeField = value;
                this.RaisePropertyChanged("PaperType");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=2)]
        public string PaperSource {
            get {
                return this.paperSourceField;
            }
            set {
                this.paperSourceField = value;
                this.RaisePropertyChanged("PaperSource");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=3)]
        public string ColorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
                this.RaisePropertyChanged("ColorMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=4)]
        public string Duplex {
            get {
                return this.duplexField;
            }
            set {
                this.duplexField = value;
                this.RaisePropertyChanged("Duplex");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(faxSentLogEntryType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(faxReceptionLogEntryType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class faxLogEntryType : jobLogEntryType {
        
        private int numberField;
        
        private int receptionNumberField;
        
        private string durationField;
        
        private int outputPagesField;
        
        private bool outputPagesFieldSpecified;
        
        private string communicationModeField;
        
        private int speedField;
        
        private string resolutionField;
        
        private string compressionModeField;
        
        private string faxTypeField;
        
        private string lineField;
        
        private string fCodeField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public int Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
                this.RaisePropertyChanged("Number");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public int ReceptionNumber {
            get {
                return this.receptionNumberField;
            }
            set {
                this.receptionNumberField = value;
                this.RaisePropertyChanged("ReceptionNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=2)]
        public string Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
                this.RaisePropertyChanged("Duration");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=3)]
        public int OutputPages {
            get {
                return this.outputPagesField;
            }
            set {
                this.outputPagesField = value;
                this.RaisePropertyChanged("OutputPages");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutputPagesSpecified {
            get {
                return this.outputPagesFieldSpecified;
            }
            set {
                this.outputPagesFieldSpecified = value;
                this.RaisePropertyChanged("OutputPagesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=4)]
        public string CommunicationMode {
            get {
                return this.communicationModeField;
            }
            set {
                this.communicationModeField = value;
                this.RaisePropertyChanged("CommunicationMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=5)]
        public int Speed {
            get {
                return this.speedField;
            }
            set {
                this.speedField = value;
                this.RaisePropertyChanged("Speed");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=6)]
        public string Resolution {
            get {
                return this.resolutionField;
            }
            set {
                this.resolutionField = value;
                this.RaisePropertyChanged("Resolution");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=7)]
        public string CompressionMode {
            get {
                return this.compressionModeField;
            }
            set {
                this.compressionModeField = value;
                this.RaisePropertyChanged("CompressionMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=8)]
        public string FaxType {
            get {
                return this.faxTypeField;
            }
            set {
                this.faxTypeField = value;
                this.RaisePropertyChanged("FaxType");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=9)]
        public string Line {
            get {
                return this.lineField;
            }
            set {
                this.lineField = value;
                this.RaisePropertyChanged("Line");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=10)]
        public string FCode {
            get {
                return this.fCodeField;
            }
            set {
                this.fCodeField = value;
                this.RaisePropertyChanged("FCode");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class faxSentLogEntryType : faxLogEntryType {
        
        private string toField;
        
        private string ccField;
        
        private string bCCField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public string To {
            get {
                return this.toField;
            }
            set {
                this.toField = value;
                this.RaisePropertyChanged("To");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public string CC {
            get {
                return this.ccField;
            }
            set {
                this.ccField = value;
                this.RaisePropertyChanged("CC");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=2)]
        public string BCC {
            get {
                return this.bCCField;
            }
            set {
                this.bCCField = value;
                this.RaisePropertyChanged("BCC");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class faxReceptionLogEntryType : faxLogEntryType {
        
        private string fromField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public string From {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
                this.RaisePropertyChanged("From");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(printLogEntryType))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class copyLogEntryType : jobLogEntryType {
        
        private string[] paperTypeField;
        
        private string[] paperSizeField;
        
        private int setsField;
        
        private string[] outputLayoutField;
        
        private string[] duplexModeField;
        
        private annotationType annotatonField;
        
        private string catchTrayField;
        
        private finishingOptionType finishingOptionField;
        
        private int printedPagesField;
        
        private int totalPapersField;
        
        private printCountListType printCountListField;
        
        [System.Xml.Serialization.XmlArray(Order=0)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] PaperType {
            get {
                return this.paperTypeField;
            }
            set {
                this.paperTypeField = value;
                this.RaisePropertyChanged("PaperType");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=1)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] PaperSize {
            get {
                return this.paperSizeField;
            }
            set {
                this.paperSizeField = value;
                this.RaisePropertyChanged("PaperSize");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=2)]
        public int Sets {
            get {
                return this.setsField;
            }
            set {
                this.setsField = value;
                this.RaisePropertyChanged("Sets");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=3)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] OutputLayout {
            get {
                return this.outputLayoutField;
            }
            set {
                this.outputLayoutField = value;
                this.RaisePropertyChanged("OutputLayout");
            }
        }
        
        [System.Xml.Serialization.XmlArray(Order=4)]
        [System.Xml.Serialization.XmlArrayItem("Item", Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IsNullable=false)]
        public string[] DuplexMode {
            get {
                return this.duplexModeField;
            }
            set {
                this.duplexModeField = value;
                this.RaisePropertyChanged("DuplexMode");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=5)]
        public annotationType Annotaton {
            get {
                return this.annotatonField;
            }
            set {
                this.annotatonField = value;
                this.RaisePropertyChanged("Annotaton");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=6)]
        public string CatchTray {
            get {
                return this.catchTrayField;
            }
            set {
                this.catchTrayField = value;
                this.RaisePropertyChanged("CatchTray");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=7)]
        public finishingOptionType FinishingOption {
            get {
                return this.finishingOptionField;
            }
            set {
                this.finishingOptionField = value;
                this.RaisePropertyChanged("FinishingOption");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=8)]
        public int PrintedPages {
            get {
                return this.printedPagesField;
            }
            set {
                this.printedPagesField = value;
                this.RaisePropertyChanged("PrintedPages");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=9)]
        public int TotalPapers {
            get {
                return this.totalPapersField;
            }
            set {
                this.totalPapersField = value;
                this.RaisePropertyChanged("TotalPapers");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=10)]
        public printCountListType PrintCountList {
            get {
                return this.printCountListField;
            }
            set {
                this.printCountListField = value;
                this.RaisePropertyChanged("PrintCountList");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class annotationType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool pageNumberField;
        
        private bool timeStampField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public bool PageNumber {
            get {
                return this.pageNumberField;
            }
            set {
                this.pageNumberField = value;
                this.RaisePropertyChanged("PageNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public bool TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
                this.RaisePropertyChanged("TimeStamp");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class printCountListType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private printCountType[] printCountField;
        
        private sheetCountType[] sheetCountField;
        
        [System.Xml.Serialization.XmlElement("PrintCount", Order=0)]
        public printCountType[] PrintCount {
            get {
                return this.printCountField;
            }
            set {
                this.printCountField = value;
                this.RaisePropertyChanged("PrintCount");
            }
        }
        
        [System.Xml.Serialization.XmlElement("SheetCount", Order=1)]
        public sheetCountType[] SheetCount {
            get {
                return this.sheetCountField;
            }
            set {
                this.sheetCountField = value;
                this.RaisePropertyChanged("SheetCount");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class printCountType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int pagesField;
        
        private printInfoType printInfoField;
        
        [System.Xml.Serialization.XmlElement(Order=0)]
        public int Pages {
            get {
                return this.pagesField;
            }
            set {
                this.pagesField = value;
                this.RaisePropertyChanged("Pages");
            }
        }
        
        [System.Xml.Serialization.XmlElement(Order=1)]
        public printInfoType PrintInfo {
            get {
                return this.printInfoField;
            }
            set {
                this.printInfoField = value;
                this.RaisePropertyChanged("PrintInfo");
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

#pragma warning restore 1591
