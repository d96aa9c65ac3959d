// Stand-in for the OXPd SDK's scan service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Scan
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/scan/2010/04/14";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum JobAssemblyMode
    {
        Off,
        On,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MediaOrientation
    {
        Portrait,
        Landscape,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MediaSize
    {
        Any,
        Letter,
        Legal,
        Executive,
        A3,
        A4,
        A5,
        B4,
        B5,
        Ledger,
        Custom,
        Mixed,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MediaSize2
    {
        Any,
        Letter,
        Legal,
        Executive,
        A3,
        A4,
        A5,
        B4,
        B5,
        Ledger,
        Custom,
        MixedLetterLegal,
        MixedLetterLedger,
        MixedA4A3,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MediaSource
    {
        Auto,
        Adf,
        Flatbed,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MediaWeightAdjustment
    {
        Normal,
        Heavy,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum MisfeedDetectionMode
    {
        Off,
        On,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum OutputQuality
    {
        Low,
        Medium,
        High,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum PlexMode
    {
        Simplex,
        Duplex,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum PreviewMode
    {
        Off,
        On,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum ProgressDialogMode
    {
        Hide,
        Show,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum Resolution
    {
        DPI_75,
        DPI_150,
        DPI_200,
        DPI_300,
        DPI_400,
        DPI_600,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum SharpnessAdjustment
    {
        NotApplicable,
        Value0,
        Value1,
        Value2,
        Value3,
        Value4,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum TextPhotoOptimization
    {
        Text,
        Mixed,
        Photo,
        PrintedPicture,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum TransmissionMode
    {
        StoreInNetworkFolder,
        Email,
        Ftp,
        Http,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum ResultCode
    {
        SUCCESS,
        CANCEL,
        ERROR,
        JOB_ERROR,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class BasicOptions
    {
        public CropMode cropMode { get; set; }
        public MediaSize mediaSize { get; set; }
        public BackgroundCleanup backgroundCleanup { get; set; }
        public BlankImageRemovalMode blankImageRemovalMode { get; set; }
        public ColorDropoutMode colorDropoutMode { get; set; }
        public ColorMode colorMode { get; set; }
        public ContrastAdjustment contrastAdjustment { get; set; }
        public float customLength { get; set; }
        public float customWidth { get; set; }
        public DarknessAdjustment darknessAdjustment { get; set; }
        public DuplexFormat duplexFormat { get; set; }
        public FileType fileType { get; set; }
        public JobAssemblyMode jobAssemblyMode { get; set; }
        public MediaOrientation mediaOrientation { get; set; }
        public MediaSource mediaSource { get; set; }
        public MediaWeightAdjustment mediaWeightAdjustment { get; set; }
        public MisfeedDetectionMode misfeedDetectionMode { get; set; }
        public OutputQuality outputQuality { get; set; }
        public PlexMode plexMode { get; set; }
        public PreviewMode previewMode { get; set; }
        public ProgressDialogMode progressDialogMode { get; set; }
        public Resolution resolution { get; set; }
        public SharpnessAdjustment sharpnessAdjustment { get; set; }
        public TextPhotoOptimization textPhotoOptimization { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.cropMode, "cropMode");
            builder.Add(this.mediaSize, "mediaSize");
            builder.Add(this.backgroundCleanup, "backgroundCleanup");
            builder.Add(this.blankImageRemovalMode, "blankImageRemovalMode");
            builder.Add(this.colorDropoutMode, "colorDropoutMode");
            builder.Add(this.colorMode, "colorMode");
            builder.Add(this.contrastAdjustment, "contrastAdjustment");
            builder.Add(this.customLength, "customLength");
            builder.Add(this.customWidth, "customWidth");
            builder.Add(this.darknessAdjustment, "darknessAdjustment");
            builder.Add(this.duplexFormat, "duplexFormat");
            builder.Add(this.fileType, "fileType");
            builder.Add(this.jobAssemblyMode, "jobAssemblyMode");
            builder.Add(this.mediaOrientation, "mediaOrientation");
            builder.Add(this.mediaSource, "mediaSource");
            builder.Add(this.mediaWeightAdjustment, "mediaWeightAdjustment");
            builder.Add(this.misfeedDetectionMode, "misfeedDetectionMode");
            builder.Add(this.outputQuality, "outputQuality");
            builder.Add(this.plexMode, "plexMode");
            builder.Add(this.previewMode, "previewMode");
            builder.Add(this.progressDialogMode, "progressDialogMode");
            builder.Add(this.resolution, "resolution");
            builder.Add(this.sharpnessAdjustment, "sharpnessAdjustment");
            builder.Add(this.textPhotoOptimization, "textPhotoOptimization");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class BasicOptions2
    {
        public CropMode2 cropMode { get; set; }
        public MediaSize2 mediaSize { get; set; }
        public BackgroundCleanup backgroundCleanup { get; set; }
        public BlankImageRemovalMode blankImageRemovalMode { get; set; }
        public ColorDropoutMode colorDropoutMode { get; set; }
        public ColorMode colorMode { get; set; }
        public ContrastAdjustment contrastAdjustment { get; set; }
        public float customLength { get; set; }
        public float customWidth { get; set; }
        public DarknessAdjustment darknessAdjustment { get; set; }
        public DuplexFormat duplexFormat { get; set; }
        public FileType fileType { get; set; }
        public JobAssemblyMode jobAssemblyMode { get; set; }
        public MediaOrientation mediaOrientation { get; set; }
        public MediaSource mediaSource { get; set; }
        public MediaWeightAdjustment mediaWeightAdjustment { get; set; }
        public MisfeedDetectionMode misfeedDetectionMode { get; set; }
        public OutputQuality outputQuality { get; set; }
        public PlexMode plexMode { get; set; }
        public PreviewMode previewMode { get; set; }
        public ProgressDialogMode progressDialogMode { get; set; }
        public Resolution resolution { get; set; }
        public SharpnessAdjustment sharpnessAdjustment { get; set; }
        public TextPhotoOptimization textPhotoOptimization { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.cropMode, "cropMode");
            builder.Add(this.mediaSize, "mediaSize");
            builder.Add(this.backgroundCleanup, "backgroundCleanup");
            builder.Add(this.blankImageRemovalMode, "blankImageRemovalMode");
            builder.Add(this.colorDropoutMode, "colorDropoutMode");
            builder.Add(this.colorMode, "colorMode");
            builder.Add(this.contrastAdjustment, "contrastAdjustment");
            builder.Add(this.customLength, "customLength");
            builder.Add(this.customWidth, "customWidth");
            builder.Add(this.darknessAdjustment, "darknessAdjustment");
            builder.Add(this.duplexFormat, "duplexFormat");
            builder.Add(this.fileType, "fileType");
            builder.Add(this.jobAssemblyMode, "jobAssemblyMode");
            builder.Add(this.mediaOrientation, "mediaOrientation");
            builder.Add(this.mediaSource, "mediaSource");
            builder.Add(this.mediaWeightAdjustment, "mediaWeightAdjustment");
            builder.Add(this.misfeedDetectionMode, "misfeedDetectionMode");
            builder.Add(this.outputQuality, "outputQuality");
            builder.Add(this.plexMode, "plexMode");
            builder.Add(this.previewMode, "previewMode");
            builder.Add(this.progressDialogMode, "progressDialogMode");
            builder.Add(this.resolution, "resolution");
            builder.Add(this.sharpnessAdjustment, "sharpnessAdjustment");
            builder.Add(this.textPhotoOptimization, "textPhotoOptimization");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class BasicOptionsProfile
    {
        public CropMode[] cropModes { get; set; }
        public MediaSize[] mediaSizes { get; set; }
        public BackgroundCleanup[] backgroundCleanups { get; set; }
        public BlankImageRemovalMode[] blankImageRemovalModes { get; set; }
        public ColorDropoutMode[] colorDropoutModes { get; set; }
        public ColorMode[] colorModes { get; set; }
        public ContrastAdjustment[] contrastAdjustments { get; set; }
        public DarknessAdjustment[] darknessAdjustments { get; set; }
        public DuplexFormat[] duplexFormats { get; set; }
        public FileType[] fileTypes { get; set; }
        public JobAssemblyMode[] jobAssemblyModes { get; set; }
        public MediaOrientation[] mediaOrientations { get; set; }
        public MediaSource[] mediaSources { get; set; }
        public MediaWeightAdjustment[] mediaWeightAdjustments { get; set; }
        public MisfeedDetectionMode[] misfeedDetectionModes { get; set; }
        public OutputQuality[] outputQualitys { get; set; }
        public PlexMode[] plexModes { get; set; }
        public PreviewMode[] previewModes { get; set; }
        public ProgressDialogMode[] progressDialogModes { get; set; }
        public Resolution[] resolutions { get; set; }
        public SharpnessAdjustment[] sharpnessAdjustments { get; set; }
        public TextPhotoOptimization[] textPhotoOptimizations { get; set; }
        public float customMaxLength { get; set; }
        public float customMaxWidth { get; set; }
        public float customMinLength { get; set; }
        public float customMinWidth { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<CropMode>(this.cropModes, "cropModes");
            builder.AddList<MediaSize>(this.mediaSizes, "mediaSizes");
            builder.AddList<BackgroundCleanup>(this.backgroundCleanups, "backgroundCleanups");
            builder.AddList<BlankImageRemovalMode>(this.blankImageRemovalModes, "blankImageRemovalModes");
            builder.AddList<ColorDropoutMode>(this.colorDropoutModes, "colorDropoutModes");
            builder.AddList<ColorMode>(this.colorModes, "colorModes");
            builder.AddList<ContrastAdjustment>(this.contrastAdjustments, "contrastAdjustments");
            builder.AddList<DarknessAdjustment>(this.darknessAdjustments, "darknessAdjustments");
            builder.AddList<DuplexFormat>(this.duplexFormats, "duplexFormats");
            builder.AddList<FileType>(this.fileTypes, "fileTypes");
            builder.AddList<JobAssemblyMode>(this.jobAssemblyModes, "jobAssemblyModes");
            builder.AddList<MediaOrientation>(this.mediaOrientations, "mediaOrientations");
            builder.AddList<MediaSource>(this.mediaSources, "mediaSources");
            builder.AddList<MediaWeightAdjustment>(this.mediaWeightAdjustments, "mediaWeightAdjustments");
            builder.AddList<MisfeedDetectionMode>(this.misfeedDetectionModes, "misfeedDetectionModes");
            builder.AddList<OutputQuality>(this.outputQualitys, "outputQualitys");
            builder.AddList<PlexMode>(this.plexModes, "plexModes");
            builder.AddList<PreviewMode>(this.previewModes, "previewModes");
            builder.AddList<ProgressDialogMode>(this.progressDialogModes, "progressDialogModes");
            builder.AddList<Resolution>(this.resolutions, "resolutions");
            builder.AddList<SharpnessAdjustment>(this.sharpnessAdjustments, "sharpnessAdjustments");
            builder.AddList<TextPhotoOptimization>(this.textPhotoOptimizations, "textPhotoOptimizations");
            builder.Add(this.customMaxLength, "customMaxLength");
            builder.Add(this.customMaxWidth, "customMaxWidth");
            builder.Add(this.customMinLength, "customMinLength");
            builder.Add(this.customMinWidth, "customMinWidth");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class BasicOptionsProfile2
    {
        public CropMode2[] cropModes { get; set; }
        public MediaSize2[] mediaSizes { get; set; }
        public BackgroundCleanup[] backgroundCleanups { get; set; }
        public BlankImageRemovalMode[] blankImageRemovalModes { get; set; }
        public ColorDropoutMode[] colorDropoutModes { get; set; }
        public ColorMode[] colorModes { get; set; }
        public ContrastAdjustment[] contrastAdjustments { get; set; }
        public DarknessAdjustment[] darknessAdjustments { get; set; }
        public DuplexFormat[] duplexFormats { get; set; }
        public FileType[] fileTypes { get; set; }
        public JobAssemblyMode[] jobAssemblyModes { get; set; }
        public MediaOrientation[] mediaOrientations { get; set; }
        public MediaSource[] mediaSources { get; set; }
        public MediaWeightAdjustment[] mediaWeightAdjustments { get; set; }
        public MisfeedDetectionMode[] misfeedDetectionModes { get; set; }
        public OutputQuality[] outputQualitys { get; set; }
        public PlexMode[] plexModes { get; set; }
        public PreviewMode[] previewModes { get; set; }
        public ProgressDialogMode[] progressDialogModes { get; set; }
        public Resolution[] resolutions { get; set; }
        public SharpnessAdjustment[] sharpnessAdjustments { get; set; }
        public TextPhotoOptimization[] textPhotoOptimizations { get; set; }
        public float customMaxLength { get; set; }
        public float customMaxWidth { get; set; }
        public float customMinLength { get; set; }
        public float customMinWidth { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<CropMode2>(this.cropModes, "cropModes", false);
            builder.AddList<MediaSize2>(this.mediaSizes, "mediaSizes", false);
            builder.AddList<BackgroundCleanup>(this.backgroundCleanups, "backgroundCleanups", false);
            builder.AddList<BlankImageRemovalMode>(this.blankImageRemovalModes, "blankImageRemovalModes", false);
            builder.AddList<ColorDropoutMode>(this.colorDropoutModes, "colorDropoutModes", false);
            builder.AddList<ColorMode>(this.colorModes, "colorModes", false);
            builder.AddList<ContrastAdjustment>(this.contrastAdjustments, "contrastAdjustments", false);
            builder.AddList<DarknessAdjustment>(this.darknessAdjustments, "darknessAdjustments", false);
            builder.AddList<DuplexFormat>(this.duplexFormats, "duplexFormats", false);
            builder.AddList<FileType>(this.fileTypes, "fileTypes", false);
            builder.AddList<JobAssemblyMode>(this.jobAssemblyModes, "jobAssemblyModes", false);
            builder.AddList<MediaOrientation>(this.mediaOrientations, "mediaOrientations", false);
            builder.AddList<MediaSource>(this.mediaSources, "mediaSources", false);
            builder.AddList<MediaWeightAdjustment>(this.mediaWeightAdjustments, "mediaWeightAdjustments", false);
            builder.AddList<MisfeedDetectionMode>(this.misfeedDetectionModes, "misfeedDetectionModes", false);
            builder.AddList<OutputQuality>(this.outputQualitys, "outputQualitys", false);
            builder.AddList<PlexMode>(this.plexModes, "plexModes", false);
            builder.AddList<PreviewMode>(this.previewModes, "previewModes", false);
            builder.AddList<ProgressDialogMode>(this.progressDialogModes, "progressDialogModes", false);
            builder.AddList<Resolution>(this.resolutions, "resolutions", false);
            builder.AddList<SharpnessAdjustment>(this.sharpnessAdjustments, "sharpnessAdjustments", false);
            builder.AddList<TextPhotoOptimization>(this.textPhotoOptimizations, "textPhotoOptimizations", false);
            builder.Add(this.customMaxLength, "customMaxLength");
            builder.Add(this.customMaxWidth, "customMaxWidth");
            builder.Add(this.customMinLength, "customMinLength");
            builder.Add(this.customMinWidth, "customMinWidth");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class FileOptions
    {
        public bool pdfEncryption { get; set; }
        public string pdfPassword { get; set; }
        public uint maxFileSize { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.pdfEncryption, "pdfEncryption");
            builder.Add(this.pdfPassword, "pdfPassword");
            builder.Add(this.maxFileSize, "maxFileSize");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class FileOptionsProfile
    {
        public bool pdfEncryptionSupported { get; set; }
        public uint maxFileSizeLimit { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.pdfEncryptionSupported, "pdfEncryptionSupported");
            builder.Add(this.maxFileSizeLimit, "maxFileSizeLimit");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScanTicket
    {
        public BasicOptions basicOptions { get; set; }
        public FileOptions fileOptions { get; set; }
        public TransmissionMode transmissionMode { get; set; }
        public OXPd.Common.WebResourceWithTimeout callback { get; set; }
        public OXPd.Common.WebResourceWithTimeoutAndRetry destination { get; set; }
        public string scanFileNameBase { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.basicOptions, "basicOptions");
            builder.Add(this.fileOptions, "fileOptions");
            builder.Add(this.transmissionMode, "transmissionMode");
            builder.Add(this.callback, "callback");
            builder.Add(this.destination, "destination");
            builder.Add(this.scanFileNameBase, "scanFileNameBase");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScanTicket2
    {
        public BasicOptions2 basicOptions { get; set; }
        public FileOptions fileOptions { get; set; }
        public TransmissionMode transmissionMode { get; set; }
        public OXPd.Common.WebResourceWithTimeout callback { get; set; }
        public OXPd.Common.WebResourceWithTimeoutAndRetry destination { get; set; }
        public string scanFileNameBase { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.basicOptions, "basicOptions");
            builder.Add(this.fileOptions, "fileOptions");
            builder.Add(this.transmissionMode, "transmissionMode");
            builder.Add(this.callback, "callback");
            builder.Add(this.destination, "destination");
            builder.Add(this.scanFileNameBase, "scanFileNameBase");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScanTicketValidation
    {
        public bool isScanTicketValid { get; set; }
        public string[] invalidOptionNames { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.isScanTicketValid, "isScanTicketValid");
            builder.AddList<string>(this.invalidOptionNames, "invalidOptionNames");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScanJobStatus
    {
        public ResultCode resultCode { get; set; }
        public string resultReason { get; set; }
        public ActivityState scanActivity { get; set; }
        public ActivityState transmissionActivity { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.resultCode, "resultCode");
            builder.Add(this.resultReason, "resultReason");
            builder.Add(this.scanActivity, "scanActivity");
            builder.Add(this.transmissionActivity, "transmissionActivity");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScanJobEventData
    {
        public string jobId { get; set; }
        public string serverContextId { get; set; }
        public ScanJobStatus status { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.jobId, "jobId");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.status, "status");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ScannerStatus
    {
        public OXPd.Domain.DeviceStatus.ScannerStatus scannerStatus { get; set; }
        public OXPd.Domain.DeviceStatus.DeviceIntervention[] deviceInterventions { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.scannerStatus, "scannerStatus");
            builder.AddList<OXPd.Domain.DeviceStatus.DeviceIntervention>(this.deviceInterventions, "deviceInterventions");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class DestinationTypesByTransmissionMode
    {
        public TransmissionMode transmissionMode { get; set; }
        public DestinationType[] destinationTypes { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.transmissionMode, "transmissionMode");
            builder.AddList<DestinationType>(this.destinationTypes, "destinationTypes");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class TransmissionModeProfile
    {
        public DestinationTypesByTransmissionMode[] destinationTypesByTransmissionModes { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<DestinationTypesByTransmissionMode>(this.destinationTypesByTransmissionModes, "destinationTypesByTransmissionModes");
            return builder.ToString();
        }
    }

    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "IScanService")]
    public interface IScanService
    {
        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/CancelScanJob", ReplyAction = XmlNamespace.Uri + "/IScanService/CancelScanJobResponse")]
        [XmlSerializerFormat]
        void CancelScanJob(string uiContextId, string scanJobId);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetBasicOptionsProfile", ReplyAction = XmlNamespace.Uri + "/IScanService/GetBasicOptionsProfileResponse")]
        [XmlSerializerFormat]
        BasicOptionsProfile GetBasicOptionsProfile(TransmissionMode transmissionMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetDefaultBasicOptions", ReplyAction = XmlNamespace.Uri + "/IScanService/GetDefaultBasicOptionsResponse")]
        [XmlSerializerFormat]
        BasicOptions GetDefaultBasicOptions(TransmissionMode transmissionMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetDefaultFileOptions", ReplyAction = XmlNamespace.Uri + "/IScanService/GetDefaultFileOptionsResponse")]
        [XmlSerializerFormat]
        FileOptions GetDefaultFileOptions(FileType fileType, ColorMode colorMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetFileOptionsProfile", ReplyAction = XmlNamespace.Uri + "/IScanService/GetFileOptionsProfileResponse")]
        [XmlSerializerFormat]
        FileOptionsProfile GetFileOptionsProfile(FileType fileType, ColorMode colorMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetScanJobStatus", ReplyAction = XmlNamespace.Uri + "/IScanService/GetScanJobStatusResponse")]
        [XmlSerializerFormat]
        ScanJobStatus GetScanJobStatus(string scanJobId);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetScannerStatus", ReplyAction = XmlNamespace.Uri + "/IScanService/GetScannerStatusResponse")]
        [XmlSerializerFormat]
        ScannerStatus GetScannerStatus();

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetTransmissionModeProfile", ReplyAction = XmlNamespace.Uri + "/IScanService/GetTransmissionModeProfileResponse")]
        [XmlSerializerFormat]
        TransmissionModeProfile GetTransmissionModeProfile();

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/StartScanJob", ReplyAction = XmlNamespace.Uri + "/IScanService/StartScanJobResponse")]
        [XmlSerializerFormat]
        string StartScanJob(string uiContextId, string serverContextId, ScanTicket scanTicket);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/ValidateScanTicket", ReplyAction = XmlNamespace.Uri + "/IScanService/ValidateScanTicketResponse")]
        [XmlSerializerFormat]
        ScanTicketValidation ValidateScanTicket(ScanTicket scanTicket);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetBasicOptionsProfile2", ReplyAction = XmlNamespace.Uri + "/IScanService/GetBasicOptionsProfile2Response")]
        [XmlSerializerFormat]
        BasicOptionsProfile2 GetBasicOptionsProfile2(TransmissionMode transmissionMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/GetDefaultBasicOptions2", ReplyAction = XmlNamespace.Uri + "/IScanService/GetDefaultBasicOptions2Response")]
        [XmlSerializerFormat]
        BasicOptions2 GetDefaultBasicOptions2(TransmissionMode transmissionMode);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/StartScanJob2", ReplyAction = XmlNamespace.Uri + "/IScanService/StartScanJob2Response")]
        [XmlSerializerFormat]
        string StartScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/ValidateScanTicket2", ReplyAction = XmlNamespace.Uri + "/IScanService/ValidateScanTicket2Response")]
        [XmlSerializerFormat]
        ScanTicketValidation ValidateScanTicket2(ScanTicket2 scanTicket);

        [OperationContract(Action = XmlNamespace.Uri + "/IScanService/StartRemoteScanJob2", ReplyAction = XmlNamespace.Uri + "/IScanService/StartRemoteScanJob2Response")]
        [XmlSerializerFormat]
        string StartRemoteScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket);
    }

    /// <summary>Called by the device on the server with the scan job's events.</summary>
    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "IScanServiceCallback")]
    public interface IScanServiceCallback
    {
        [OperationContract(IsOneWay = true, Action = XmlNamespace.Uri + "/IScanServiceCallback/ScanJobEvent")]
        [XmlSerializerFormat]
        void ScanJobEvent(ScanJobEventData scanJobEventData);

        [OperationContract(IsOneWay = true, Action = XmlNamespace.Uri + "/IScanServiceCallback/RemoteScanJobEvent")]
        [XmlSerializerFormat]
        void RemoteScanJobEvent(string encryptedDataContainer);
    }
}
