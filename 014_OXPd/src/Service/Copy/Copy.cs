namespace OXPd.Service.Copy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class CopyOptions {
        
        private uint copiesField;
        
        private OXPd.Domain.Options.PlexMode originalSidesField;
        
        private OXPd.Domain.Options.DuplexFormat originalDuplexFormatField;
        
        private OXPd.Domain.Options.PlexMode outputSidesField;
        
        private OXPd.Domain.Options.DuplexFormat outputDuplexFormatField;
        
        private OXPd.Domain.Options.ColorMode colorModeField;
        
        private OXPd.Domain.Media.MediaSizeId originalMediaSizeField;
        
        private float originalCustomSizeXField;
        
        private float originalCustomSizeYField;
        
        private OXPd.Domain.Media.MediaSizeId outputMediaSizeField;
        
        private float outputCustomSizeXField;
        
        private float outputCustomSizeYField;
        
        private OXPd.Domain.Media.MediaTypeId outputMediaTypeField;
        
        private OXPd.Domain.Media.MediaInputId outputMediaTrayField;
        
        private OXPd.Domain.Options.ContentOrientation contentOrientationField;
        
        private OXPd.Domain.Options.SharpnessAdjustment sharpnessAdjustmentField;
        
        private OXPd.Domain.Options.DarknessAdjustment darknessAdjustmentField;
        
        private OXPd.Domain.Options.ContrastAdjustment contrastAdjustmentField;
        
        private OXPd.Domain.Options.BackgroundCleanup backgroundCleanupField;
        
        private OXPd.Domain.Options.TextGraphicsOptimization textGraphicsOptimizationField;
        
        private OXPd.Domain.Options.SheetCollationMode outputCollationField;
        
        private OXPd.Domain.Media.MediaOutputId outputBinField;
        
        private OXPd.Domain.Options.JobAssemblyMode jobAssemblyField;
        
        private OXPd.Domain.Options.PreviewMode jobPreviewField;
        
        private OXPd.Domain.Options.ReduceEnlargeMode reduceEnlargeField;
        
        private bool reduceEnlargeMarginsIncludedField;
        
        private uint reduceEnlargePercentField;
        
        private OXPd.Domain.Options.ScanSourceId scanSourceField;
        
        private OXPd.Domain.Options.JobExecutionMode jobExecutionModeField;
        
        private string storeJobFolderNameField;
        
        private string storeJobNameField;
        
        private OXPd.Domain.Options.PasswordType storeJobPasswordTypeField;
        
        private string storeJobPasswordField;
        
        private bool storeJobDeleteOnPowerCycleField;
        
        private bool storeJobDeleteOnReleaseField;
        
        private OXPd.Domain.Options.NumberUpCount numberUpCountField;
        
        private OXPd.Domain.Options.NumberUpDirection numberUpDirectionField;
        
        private System.Xml.XmlElement[] anyField;

        public override string ToString() {
            var builder = new OXPd.Common.OXPdStringBuilder (this.backgroundCleanup, "backgroundCleanup");
            builder.Add (this.colorMode, "colorMode");
            builder.Add (this.contentOrientation, "contentOrientation");
            builder.Add (this.contrastAdjustment, "contrastAdjustment");
            builder.Add (this.copies, "copies");
            builder.Add (this.darknessAdjustment, "darknessAdjustment");
            builder.Add (this.jobAssembly, "jobAssembly");
            builder.Add (this.jobExecutionMode, "jobExecutionMode");
            builder.Add (this.jobPreview, "jobPreview");
            builder.Add (this.numberUpCount, "numberUpCount");
            builder.Add (this.numberUpDirection, "numberUpDirection");
            builder.Add (this.originalCustomSizeX, "originalCustomSizeX");
            builder.Add (this.originalCustomSizeY, "originalCustomSizeY");
            builder.Add (this.originalDuplexFormat, "originalDuplexFormat");
            builder.Add (this.originalMediaSize, "originalMediaSize");
            builder.Add (this.originalSides, "originalSides");
            builder.Add (this.outputBin, "outputBin");
            builder.Add (this.outputCollation, "outputCollation");
            builder.Add (this.outputCustomSizeX, "outputCustomSizeX");
            builder.Add (this.outputCustomSizeY, "outputCustomSizeY");
            builder.Add (this.outputDuplexFormat, "outputDuplexFormat");
            builder.Add (this.outputMediaSize, "outputMediaSize");
            builder.Add (this.outputMediaTray, "outputMediaTray");
            builder.Add (this.outputMediaType, "outputMediaType");
            builder.Add (this.outputSides, "outputSides");
            builder.Add (this.reduceEnlarge, "reduceEnlarge");
            builder.Add (this.reduceEnlargeMarginsIncluded, "reduceEnlargeMarginsIncluded");
            builder.Add (this.reduceEnlargePercent, "reduceEnlargePercent");
            builder.Add (this.scanSource, "scanSource");
            builder.Add (this.sharpnessAdjustment, "sharpnessAdjustment");
            builder.Add (this.storeJobDeleteOnPowerCycle, "storeJobDeleteOnPowerCycle");
            builder.Add (this.storeJobDeleteOnRelease, "storeJobDeleteOnRelease");
            builder.Add (this.storeJobFolderName, "storeJobFolderName");
            builder.Add (this.storeJobName, "storeJobName");
            builder.Add (this.storeJobPassword != null ? "********" : null, "storeJobPassword");
            builder.Add (this.storeJobPasswordType, "storeJobPasswordType");
            builder.Add (this.textGraphicsOptimization, "textGraphicsOptimization");

            return builder.ToString ();
        }
        
        internal void CopyHelper (CopyOptions from, CopyOptions to) {
            if (from != null && to != null) {
                to.Any = from.Any != null ? new System.Collections.Generic.List<System.Xml.XmlElement>(from.Any).ToArray() : null;
                to.backgroundCleanup = from.backgroundCleanup;
                to.colorMode = from.colorMode;
                to.contentOrientation = from.contentOrientation;
                to.contrastAdjustment = from.contrastAdjustment;
                to.copies = from.copies;
                to.darknessAdjustment = from.darknessAdjustment;
                to.jobAssembly = from.jobAssembly;
                to.jobExecutionMode = from.jobExecutionMode;
                to.jobPreview = from.jobPreview;
                to.numberUpCount = from.numberUpCount;
                to.numberUpDirection = from.numberUpDirection;
                to.originalCustomSizeX = from.originalCustomSizeX;
                to.originalCustomSizeY = from.originalCustomSizeY;
                to.originalDuplexFormat = from.originalDuplexFormat;
                to.originalMediaSize = from.originalMediaSize;
                to.originalSides = from.originalSides;
                to.outputBin = from.outputBin;
                to.outputCollation = from.outputCollation;
                to.outputCustomSizeX = from.outputCustomSizeX;
                to.outputCustomSizeY = from.outputCustomSizeY;
                to.outputDuplexFormat = from.outputDuplexFormat;
                to.outputMediaSize = from.outputMediaSize;
                to.outputMediaTray = from.outputMediaTray;
                to.outputMediaType = from.outputMediaType;
                to.outputSides = from.outputSides;
                to.reduceEnlarge = from.reduceEnlarge;
                to.reduceEnlargeMarginsIncluded = from.reduceEnlargeMarginsIncluded;
                to.reduceEnlargePercent = from.reduceEnlargePercent;
                to.scanSource = from.scanSource;
                to.sharpnessAdjustment = from.sharpnessAdjustment;
                to.storeJobDeleteOnPowerCycle = from.storeJobDeleteOnPowerCycle;
                to.storeJobDeleteOnRelease = from.storeJobDeleteOnRelease;
                to.storeJobFolderName = from.storeJobFolderName;
                to.storeJobName = from.storeJobName;
                to.storeJobPassword = from.storeJobPassword;
                to.storeJobPasswordType = from.storeJobPasswordType;
                to.textGraphicsOptimization = from.textGraphicsOptimization;
            }
        }
        
        public CopyOptions() {
        }
        
        public CopyOptions (CopyOptions instance) {
            if ((instance != null)) {
                this.CopyHelper (instance, this);
            }
        }
        
        public void CopyTo (CopyOptions instance) {
            if ((instance != null)) {
                this.CopyHelper (this, instance);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public uint copies {
            get {
                return this.copiesField;
            }
            set {
                this.copiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public OXPd.Domain.Options.PlexMode originalSides {
            get {
                return this.originalSidesField;
            }
            set {
                this.originalSidesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public OXPd.Domain.Options.DuplexFormat originalDuplexFormat {
            get {
                return this.originalDuplexFormatField;
            }
            set {
                this.originalDuplexFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public OXPd.Domain.Options.PlexMode outputSides {
            get {
                return this.outputSidesField;
            }
            set {
                this.outputSidesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public OXPd.Domain.Options.DuplexFormat outputDuplexFormat {
            get {
                return this.outputDuplexFormatField;
            }
            set {
                this.outputDuplexFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public OXPd.Domain.Options.ColorMode colorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public OXPd.Domain.Media.MediaSizeId originalMediaSize {
            get {
                return this.originalMediaSizeField;
            }
            set {
                this.originalMediaSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public float originalCustomSizeX {
            get {
                return this.originalCustomSizeXField;
            }
            set {
                this.originalCustomSizeXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public float originalCustomSizeY {
            get {
                return this.originalCustomSizeYField;
            }
            set {
                this.originalCustomSizeYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public OXPd.Domain.Media.MediaSizeId outputMediaSize {
            get {
                return this.outputMediaSizeField;
            }
            set {
                this.outputMediaSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public float outputCustomSizeX {
            get {
                return this.outputCustomSizeXField;
            }
            set {
                this.outputCustomSizeXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public float outputCustomSizeY {
            get {
                return this.outputCustomSizeYField;
            }
            set {
                this.outputCustomSizeYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public OXPd.Domain.Media.MediaTypeId outputMediaType {
            get {
                return this.outputMediaTypeField;
            }
            set {
                this.outputMediaTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public OXPd.Domain.Media.MediaInputId outputMediaTray {
            get {
                return this.outputMediaTrayField;
            }
            set {
                this.outputMediaTrayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public OXPd.Domain.Options.ContentOrientation contentOrientation {
            get {
                return this.contentOrientationField;
            }
            set {
                this.contentOrientationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public OXPd.Domain.Options.SharpnessAdjustment sharpnessAdjustment {
            get {
                return this.sharpnessAdjustmentField;
            }
            set {
                this.sharpnessAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public OXPd.Domain.Options.DarknessAdjustment darknessAdjustment {
            get {
                return this.darknessAdjustmentField;
            }
            set {
                this.darknessAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public OXPd.Domain.Options.ContrastAdjustment contrastAdjustment {
            get {
                return this.contrastAdjustmentField;
            }
            set {
                this.contrastAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public OXPd.Domain.Options.BackgroundCleanup backgroundCleanup {
            get {
                return this.backgroundCleanupField;
            }
            set {
                this.backgroundCleanupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public OXPd.Domain.Options.TextGraphicsOptimization textGraphicsOptimization {
            get {
                return this.textGraphicsOptimizationField;
            }
            set {
                this.textGraphicsOptimizationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public OXPd.Domain.Options.SheetCollationMode outputCollation {
            get {
                return this.outputCollationField;
            }
            set {
                this.outputCollationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public OXPd.Domain.Media.MediaOutputId outputBin {
            get {
                return this.outputBinField;
            }
            set {
                this.outputBinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public OXPd.Domain.Options.JobAssemblyMode jobAssembly {
            get {
                return this.jobAssemblyField;
            }
            set {
                this.jobAssemblyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public OXPd.Domain.Options.PreviewMode jobPreview {
            get {
                return this.jobPreviewField;
            }
            set {
                this.jobPreviewField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public OXPd.Domain.Options.ReduceEnlargeMode reduceEnlarge {
            get {
                return this.reduceEnlargeField;
            }
            set {
                this.reduceEnlargeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public bool reduceEnlargeMarginsIncluded {
            get {
                return this.reduceEnlargeMarginsIncludedField;
            }
            set {
                this.reduceEnlargeMarginsIncludedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public uint reduceEnlargePercent {
            get {
                return this.reduceEnlargePercentField;
            }
            set {
                this.reduceEnlargePercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public OXPd.Domain.Options.ScanSourceId scanSource {
            get {
                return this.scanSourceField;
            }
            set {
                this.scanSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public OXPd.Domain.Options.JobExecutionMode jobExecutionMode {
            get {
                return this.jobExecutionModeField;
            }
            set {
                this.jobExecutionModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string storeJobFolderName {
            get {
                return this.storeJobFolderNameField;
            }
            set {
                this.storeJobFolderNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string storeJobName {
            get {
                return this.storeJobNameField;
            }
            set {
                this.storeJobNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public OXPd.Domain.Options.PasswordType storeJobPasswordType {
            get {
                return this.storeJobPasswordTypeField;
            }
            set {
                this.storeJobPasswordTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string storeJobPassword {
            get {
                return this.storeJobPasswordField;
            }
            set {
                this.storeJobPasswordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public bool storeJobDeleteOnPowerCycle {
            get {
                return this.storeJobDeleteOnPowerCycleField;
            }
            set {
                this.storeJobDeleteOnPowerCycleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public bool storeJobDeleteOnRelease {
            get {
                return this.storeJobDeleteOnReleaseField;
            }
            set {
                this.storeJobDeleteOnReleaseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public OXPd.Domain.Options.NumberUpCount numberUpCount {
            get {
                return this.numberUpCountField;
            }
            set {
                this.numberUpCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public OXPd.Domain.Options.NumberUpDirection numberUpDirection {
            get {
                return this.numberUpDirectionField;
            }
            set {
                this.numberUpDirectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=37)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class DeviceStatus {
        
        private OXPd.Domain.DeviceStatus.ScannerStatus scannerStatusField;
        
        private OXPd.Domain.DeviceStatus.PrinterStatus printerStatusField;
        
        private OXPd.Domain.DeviceStatus.DeviceIntervention[] deviceInterventionsField;

        public override string ToString() {
            var builder = new OXPd.Common.OXPdStringBuilder (this.printerStatus, "printerStatus");
            builder.Add (this.scannerStatus, "scannerStatus");
            builder.AddList<OXPd.Domain.DeviceStatus.DeviceIntervention> (this.deviceInterventions, "deviceInterventions");
            return builder.ToString ();
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public OXPd.Domain.DeviceStatus.ScannerStatus scannerStatus {
            get {
                return this.scannerStatusField;
            }
            set {
                this.scannerStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public OXPd.Domain.DeviceStatus.PrinterStatus printerStatus {
            get {
                return this.printerStatusField;
            }
            set {
                this.printerStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("deviceInterventions", Order=2)]
        public OXPd.Domain.DeviceStatus.DeviceIntervention[] deviceInterventions {
            get {
                return this.deviceInterventionsField;
            }
            set {
                this.deviceInterventionsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class CopyOptionsProfile {
        
        private OXPd.Domain.Options.OptionDefinition[] optionDefinitionsField;
        
        private System.Xml.XmlElement[] anyField;

        public override string ToString() {
            var builder = new OXPd.Common.OXPdStringBuilder ();
            builder.AddList<OXPd.Domain.Options.OptionDefinition> (this.optionDefinitions, "optionDefinitions", false);
            return builder.ToString ();
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04", IsNullable=false)]
        public OXPd.Domain.Options.OptionDefinition[] optionDefinitions {
            get {
                return this.optionDefinitionsField;
            }
            set {
                this.optionDefinitionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=1)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class StoredCopyJob {
        
        private string jobIdField;
        
        private string storeJobFolderNameField;
        
        private string storeJobNameField;
        
        private string storeJobUserNameField;
        
        private OXPd.Domain.Options.PasswordType storeJobPasswordTypeField;
        
        private System.DateTime storeJobTimestampField;
        
        private uint copiesField;
        
        private OXPd.Domain.Options.ColorMode colorModeField;
        
        private OXPd.Domain.Media.MediaSizeId originalMediaSizeField;
        
        private OXPd.Domain.Options.PlexMode outputSidesField;
        
        private uint totalPagesField;
        
        private System.Xml.XmlElement[] anyField;

        public override string ToString() {
            var builder = new OXPd.Common.OXPdStringBuilder (this.jobId, "jobId");
            builder.Add (this.storeJobFolderName, "storeJobFolderName");
            builder.Add (this.storeJobName, "storeJobName");
            builder.Add (this.storeJobUserName, "storeJobUserName");
            builder.Add (this.storeJobPasswordType, "storeJobPasswordType");
            builder.Add (this.storeJobTimestamp, "storeJobTimestamp");
            builder.Add (this.copies, "copies");
            builder.Add (this.colorMode, "colorMode");
            builder.Add (this.originalMediaSize, "originalMediaSize");
            builder.Add (this.outputSides, "outputSides");
            builder.Add (this.totalPages, "totalPages");

            return builder.ToString ();
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string jobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string storeJobFolderName {
            get {
                return this.storeJobFolderNameField;
            }
            set {
                this.storeJobFolderNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string storeJobName {
            get {
                return this.storeJobNameField;
            }
            set {
                this.storeJobNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string storeJobUserName {
            get {
                return this.storeJobUserNameField;
            }
            set {
                this.storeJobUserNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public OXPd.Domain.Options.PasswordType storeJobPasswordType {
            get {
                return this.storeJobPasswordTypeField;
            }
            set {
                this.storeJobPasswordTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime storeJobTimestamp {
            get {
                return this.storeJobTimestampField;
            }
            set {
                this.storeJobTimestampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public uint copies {
            get {
                return this.copiesField;
            }
            set {
                this.copiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public OXPd.Domain.Options.ColorMode colorMode {
            get {
                return this.colorModeField;
            }
            set {
                this.colorModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public OXPd.Domain.Media.MediaSizeId originalMediaSize {
            get {
                return this.originalMediaSizeField;
            }
            set {
                this.originalMediaSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public OXPd.Domain.Options.PlexMode outputSides {
            get {
                return this.outputSidesField;
            }
            set {
                this.outputSidesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public uint totalPages {
            get {
                return this.totalPagesField;
            }
            set {
                this.totalPagesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=11)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    internal class NamespaceDoc {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class ReleaseCopyOptions {
        
        private uint copiesField;
        
        private string storeJobPasswordField;
        
        private System.Xml.XmlElement[] anyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public uint copies {
            get {
                return this.copiesField;
            }
            set {
                this.copiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string storeJobPassword {
            get {
                return this.storeJobPasswordField;
            }
            set {
                this.storeJobPasswordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=2)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04")]
    public class ReleaseCopyTicket {
        
        private string jobIdField;
        
        private ReleaseCopyOptions releaseOptionsField;
        
        private OXPd.Common.WebResourceWithTimeout callbackField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string jobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public ReleaseCopyOptions releaseOptions {
            get {
                return this.releaseOptionsField;
            }
            set {
                this.releaseOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public OXPd.Common.WebResourceWithTimeout callback {
            get {
                return this.callbackField;
            }
            set {
                this.callbackField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "EnumerateStoredCopyJobs", WrapperNamespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", IsWrapped=true)]
    public class EnumerateStoredCopyJobsRequest {
        
        [System.ServiceModel.MessageBodyMember(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", Order=0)]
        public string uiContextId;
        
        public EnumerateStoredCopyJobsRequest() {
        }
        
        public EnumerateStoredCopyJobsRequest(string uiContextId) {
            this.uiContextId = uiContextId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "EnumerateStoredCopyJobsResponse", WrapperNamespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", IsWrapped=true)]
    public class EnumerateStoredCopyJobsResponse {
        
        [System.ServiceModel.MessageBodyMember(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public StoredCopyJob[] EnumerateStoredCopyJobsResult;
        
        public EnumerateStoredCopyJobsResponse() {
        }
        
        public EnumerateStoredCopyJobsResponse(StoredCopyJob[] EnumerateStoredCopyJobsResult) {
            this.EnumerateStoredCopyJobsResult = EnumerateStoredCopyJobsResult;
        }
    }
}
