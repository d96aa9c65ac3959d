namespace quaravan.Solvimex.Connector.OpenPlatform
{
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public class uFCopyOriginalType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool colorOriginalModeTextField;
        
        private bool colorOriginalModeTextFieldSpecified;
        
        private originalModeColorType colorOriginalModeField;
        
        private bool blackOriginalModeTextField;
        
        private bool blackOriginalModeTextFieldSpecified;
        
        private originalModeBlackType blackOriginalModeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool ColorOriginalModeText {
            get {
                return this.colorOriginalModeTextField;
            }
            set {
                this.colorOriginalModeTextField = value;
                RaisePropertyChanged("ColorOriginalModeText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorOriginalModeTextSpecified {
            get {
                return this.colorOriginalModeTextFieldSpecified;
            }
            set {
                this.colorOriginalModeTextFieldSpecified = value;
                RaisePropertyChanged("ColorOriginalModeTextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public originalModeColorType ColorOriginalMode {
            get {
                return this.colorOriginalModeField;
            }
            set {
                this.colorOriginalModeField = value;
                RaisePropertyChanged("ColorOriginalMode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool BlackOriginalModeText {
            get {
                return this.blackOriginalModeTextField;
            }
            set {
                this.blackOriginalModeTextField = value;
                RaisePropertyChanged("BlackOriginalModeText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlackOriginalModeTextSpecified {
            get {
                return this.blackOriginalModeTextFieldSpecified;
            }
            set {
                this.blackOriginalModeTextFieldSpecified = value;
                RaisePropertyChanged("BlackOriginalModeTextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public originalModeBlackType BlackOriginalMode {
            get {
                return this.blackOriginalModeField;
            }
            set {
                this.blackOriginalModeField = value;
                RaisePropertyChanged("BlackOriginalMode");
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
    public class originalModeColorType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool textPhotoField;
        
        private bool textPhotoFieldSpecified;
        
        private bool textField;
        
        private bool textFieldSpecified;
        
        private bool photoField;
        
        private bool photoFieldSpecified;
        
        private bool printedImageField;
        
        private bool printedImageFieldSpecified;
        
        private bool mapField;
        
        private bool mapFieldSpecified;
        
        private bool blueOriginalField;
        
        private bool blueOriginalFieldSpecified;
        
        private bool customField;
        
        private bool customFieldSpecified;
        
        private bool redSealField;
        
        private bool redSealFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool TextPhoto {
            get {
                return this.textPhotoField;
            }
            set {
                this.textPhotoField = value;
                RaisePropertyChanged("TextPhoto");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextPhotoSpecified {
            get {
                return this.textPhotoFieldSpecified;
            }
            set {
                this.textPhotoFieldSpecified = value;
                RaisePropertyChanged("TextPhotoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                RaisePropertyChanged("Text");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextSpecified {
            get {
                return this.textFieldSpecified;
            }
            set {
                this.textFieldSpecified = value;
                RaisePropertyChanged("TextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Photo {
            get {
                return this.photoField;
            }
            set {
                this.photoField = value;
                RaisePropertyChanged("Photo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhotoSpecified {
            get {
                return this.photoFieldSpecified;
            }
            set {
                this.photoFieldSpecified = value;
                RaisePropertyChanged("PhotoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool PrintedImage {
            get {
                return this.printedImageField;
            }
            set {
                this.printedImageField = value;
                RaisePropertyChanged("PrintedImage");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrintedImageSpecified {
            get {
                return this.printedImageFieldSpecified;
            }
            set {
                this.printedImageFieldSpecified = value;
                RaisePropertyChanged("PrintedImageSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool Map {
            get {
                return this.mapField;
            }
            set {
                this.mapField = value;
                RaisePropertyChanged("Map");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MapSpecified {
            get {
                return this.mapFieldSpecified;
            }
            set {
                this.mapFieldSpecified = value;
                RaisePropertyChanged("MapSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool BlueOriginal {
            get {
                return this.blueOriginalField;
            }
            set {
                this.blueOriginalField = value;
                RaisePropertyChanged("BlueOriginal");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlueOriginalSpecified {
            get {
                return this.blueOriginalFieldSpecified;
            }
            set {
                this.blueOriginalFieldSpecified = value;
                RaisePropertyChanged("BlueOriginalSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool Custom {
            get {
                return this.customField;
            }
            set {
                this.customField = value;
                RaisePropertyChanged("Custom");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomSpecified {
            get {
                return this.customFieldSpecified;
            }
            set {
                this.customFieldSpecified = value;
                RaisePropertyChanged("CustomSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool RedSeal {
            get {
                return this.redSealField;
            }
            set {
                this.redSealField = value;
                RaisePropertyChanged("RedSeal");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RedSealSpecified {
            get {
                return this.redSealFieldSpecified;
            }
            set {
                this.redSealFieldSpecified = value;
                RaisePropertyChanged("RedSealSpecified");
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
    public class originalModeBlackType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool textPhotoField;
        
        private bool textPhotoFieldSpecified;
        
        private bool textField;
        
        private bool textFieldSpecified;
        
        private bool photoField;
        
        private bool photoFieldSpecified;
        
        private bool imageSmoothingField;
        
        private bool imageSmoothingFieldSpecified;
        
        private bool blueOriginalField;
        
        private bool blueOriginalFieldSpecified;
        
        private bool customField;
        
        private bool customFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool TextPhoto {
            get {
                return this.textPhotoField;
            }
            set {
                this.textPhotoField = value;
                RaisePropertyChanged("TextPhoto");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextPhotoSpecified {
            get {
                return this.textPhotoFieldSpecified;
            }
            set {
                this.textPhotoFieldSpecified = value;
                RaisePropertyChanged("TextPhotoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
                RaisePropertyChanged("Text");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextSpecified {
            get {
                return this.textFieldSpecified;
            }
            set {
                this.textFieldSpecified = value;
                RaisePropertyChanged("TextSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Photo {
            get {
                return this.photoField;
            }
            set {
                this.photoField = value;
                RaisePropertyChanged("Photo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhotoSpecified {
            get {
                return this.photoFieldSpecified;
            }
            set {
                this.photoFieldSpecified = value;
                RaisePropertyChanged("PhotoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool ImageSmoothing {
            get {
                return this.imageSmoothingField;
            }
            set {
                this.imageSmoothingField = value;
                RaisePropertyChanged("ImageSmoothing");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImageSmoothingSpecified {
            get {
                return this.imageSmoothingFieldSpecified;
            }
            set {
                this.imageSmoothingFieldSpecified = value;
                RaisePropertyChanged("ImageSmoothingSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool BlueOriginal {
            get {
                return this.blueOriginalField;
            }
            set {
                this.blueOriginalField = value;
                RaisePropertyChanged("BlueOriginal");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlueOriginalSpecified {
            get {
                return this.blueOriginalFieldSpecified;
            }
            set {
                this.blueOriginalFieldSpecified = value;
                RaisePropertyChanged("BlueOriginalSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool Custom {
            get {
                return this.customField;
            }
            set {
                this.customField = value;
                RaisePropertyChanged("Custom");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomSpecified {
            get {
                return this.customFieldSpecified;
            }
            set {
                this.customFieldSpecified = value;
                RaisePropertyChanged("CustomSpecified");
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
    public class simpleCopyCustomSettingType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private mainAreaSimpleCopyType mainAreaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public mainAreaSimpleCopyType MainArea {
            get {
                return this.mainAreaField;
            }
            set {
                this.mainAreaField = value;
                RaisePropertyChanged("MainArea");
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
    public class mainAreaSimpleCopyType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private colorModeSimpleCopyType colorModeField;
        
        private copy2SideSelectType twoSidedField;
        
        private paperTypeSelectType paperTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public colorModeSimpleCopyType ColorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
                RaisePropertyChanged("ColorMode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public copy2SideSelectType TwoSided {
            get {
                return this.twoSidedField;
            }
            set {
                this.twoSidedField = value;
                RaisePropertyChanged("TwoSided");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public paperTypeSelectType PaperType {
            get {
                return this.paperTypeField;
            }
            set {
                this.paperTypeField = value;
                RaisePropertyChanged("PaperType");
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
    public class colorModeSimpleCopyType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private colorSelectSettingType colorField;
        
        private tonerSelectSettingType tonerField;
        
        private bool exposureField;
        
        private bool exposureFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public colorSelectSettingType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
                RaisePropertyChanged("Color");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public tonerSelectSettingType Toner {
            get {
                return this.tonerField;
            }
            set {
                this.tonerField = value;
                RaisePropertyChanged("Toner");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool Exposure {
            get {
                return this.exposureField;
            }
            set {
                this.exposureField = value;
                RaisePropertyChanged("Exposure");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExposureSpecified {
            get {
                return this.exposureFieldSpecified;
            }
            set {
                this.exposureFieldSpecified = value;
                RaisePropertyChanged("ExposureSpecified");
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
    public class tonerSelectSettingType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool erasableBlueField;
        
        private bool erasableBlueFieldSpecified;
        
        private bool blackField;
        
        private bool blackFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool ErasableBlue {
            get {
                return this.erasableBlueField;
            }
            set {
                this.erasableBlueField = value;
                RaisePropertyChanged("ErasableBlue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErasableBlueSpecified {
            get {
                return this.erasableBlueFieldSpecified;
            }
            set {
                this.erasableBlueFieldSpecified = value;
                RaisePropertyChanged("ErasableBlueSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Black {
            get {
                return this.blackField;
            }
            set {
                this.blackField = value;
                RaisePropertyChanged("Black");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlackSpecified {
            get {
                return this.blackFieldSpecified;
            }
            set {
                this.blackFieldSpecified = value;
                RaisePropertyChanged("BlackSpecified");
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
    public class copy2SideSelectType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool oneTo1Field;
        
        private bool oneTo1FieldSpecified;
        
        private bool oneTo2Field;
        
        private bool oneTo2FieldSpecified;
        
        private bool twoTo2Field;
        
        private bool twoTo2FieldSpecified;
        
        private bool twoTo1Field;
        
        private bool twoTo1FieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool OneTo1 {
            get {
                return this.oneTo1Field;
            }
            set {
                this.oneTo1Field = value;
                RaisePropertyChanged("OneTo1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OneTo1Specified {
            get {
                return this.oneTo1FieldSpecified;
            }
            set {
                this.oneTo1FieldSpecified = value;
                RaisePropertyChanged("OneTo1Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool OneTo2 {
            get {
                return this.oneTo2Field;
            }
            set {
                this.oneTo2Field = value;
                RaisePropertyChanged("OneTo2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OneTo2Specified {
            get {
                return this.oneTo2FieldSpecified;
            }
            set {
                this.oneTo2FieldSpecified = value;
                RaisePropertyChanged("OneTo2Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool TwoTo2 {
            get {
                return this.twoTo2Field;
            }
            set {
                this.twoTo2Field = value;
                RaisePropertyChanged("TwoTo2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TwoTo2Specified {
            get {
                return this.twoTo2FieldSpecified;
            }
            set {
                this.twoTo2FieldSpecified = value;
                RaisePropertyChanged("TwoTo2Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool TwoTo1 {
            get {
                return this.twoTo1Field;
            }
            set {
                this.twoTo1Field = value;
                RaisePropertyChanged("TwoTo1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TwoTo1Specified {
            get {
                return this.twoTo1FieldSpecified;
            }
            set {
                this.twoTo1FieldSpecified = value;
                RaisePropertyChanged("TwoTo1Specified");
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
    public class simpleScanCustomSettingType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private mainAreaSimpleScanType mainAreaField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public mainAreaSimpleScanType MainArea {
            get {
                return this.mainAreaField;
            }
            set {
                this.mainAreaField = value;
                RaisePropertyChanged("MainArea");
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
    public class mainAreaSimpleScanType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private colorModeSimpleScanType colorModeField;
        
        private fileFormatSelectType fileFormatField;
        
        private resolutionSelectType resolutionField;
        
        private scan2SideSelectType twoSidedField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public colorModeSimpleScanType ColorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
                RaisePropertyChanged("ColorMode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public fileFormatSelectType FileFormat {
            get {
                return this.fileFormatField;
            }
            set {
                this.fileFormatField = value;
                RaisePropertyChanged("FileFormat");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public resolutionSelectType Resolution {
            get {
                return this.resolutionField;
            }
            set {
                this.resolutionField = value;
                RaisePropertyChanged("Resolution");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public scan2SideSelectType TwoSided {
            get {
                return this.twoSidedField;
            }
            set {
                this.twoSidedField = value;
                RaisePropertyChanged("TwoSided");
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
    public class colorModeSimpleScanType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private colorSelectSettingType colorField;
        
        private bool grayScaleField;
        
        private bool grayScaleFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public colorSelectSettingType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
                RaisePropertyChanged("Color");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool GrayScale {
            get {
                return this.grayScaleField;
            }
            set {
                this.grayScaleField = value;
                RaisePropertyChanged("GrayScale");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GrayScaleSpecified {
            get {
                return this.grayScaleFieldSpecified;
            }
            set {
                this.grayScaleFieldSpecified = value;
                RaisePropertyChanged("GrayScaleSpecified");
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
    public class fileFormatSelectType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool pdfField;
        
        private bool pdfFieldSpecified;
        
        private bool jpegField;
        
        private bool jpegFieldSpecified;
        
        private bool securePdfField;
        
        private bool securePdfFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Pdf {
            get {
                return this.pdfField;
            }
            set {
                this.pdfField = value;
                RaisePropertyChanged("Pdf");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdfSpecified {
            get {
                return this.pdfFieldSpecified;
            }
            set {
                this.pdfFieldSpecified = value;
                RaisePropertyChanged("PdfSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Jpeg {
            get {
                return this.jpegField;
            }
            set {
                this.jpegField = value;
                RaisePropertyChanged("Jpeg");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JpegSpecified {
            get {
                return this.jpegFieldSpecified;
            }
            set {
                this.jpegFieldSpecified = value;
                RaisePropertyChanged("JpegSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool SecurePdf {
            get {
                return this.securePdfField;
            }
            set {
                this.securePdfField = value;
                RaisePropertyChanged("SecurePdf");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SecurePdfSpecified {
            get {
                return this.securePdfFieldSpecified;
            }
            set {
                this.securePdfFieldSpecified = value;
                RaisePropertyChanged("SecurePdfSpecified");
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
