/*
 * Copies user-chosen scan and copy settings from a JSON string onto OXPd tickets. Each method
 * parses the string once, fills the ticket's options object field by field through the
 * UserOptionsParserBase helpers, and returns that same object. Enum fields are read either by type
 * alone or, through the ByKey helpers, by a named JSON key. Number and boolean fields always name
 * their key. No assignment depends on another, so their order does not matter.
 */
using Newtonsoft.Json.Linq;
using OXPd.Service.Scan;

namespace quaravan.Core.Hp
{
    class UserOptionsParser
    {
        /// <summary>
        /// Malformed JSON makes JObject.Parse throw before any ticket field is assigned. The return
        /// value is scanTicket.basicOptions itself, after it has been updated.
        /// </summary>
        public static BasicOptions ApplyScanOptions(ref ScanTicket scanTicket, string scanOptionsJsonString)
        {
            JObject json = JObject.Parse(scanOptionsJsonString);

            // EnumOptionsTypeParser is given only the JSON and the enum type, so a type-only read
            // can fill one field per enum type; each enum type below appears once.
            scanTicket.basicOptions.cropMode = UserOptionsParserBase.EnumOptionsTypeParser<CropMode>(json);
            scanTicket.basicOptions.mediaSize = UserOptionsParserBase.EnumOptionsTypeParser<MediaSize>(json);
            scanTicket.basicOptions.backgroundCleanup = UserOptionsParserBase.EnumOptionsTypeParser<BackgroundCleanup>(json);
            scanTicket.basicOptions.blankImageRemovalMode = UserOptionsParserBase.EnumOptionsTypeParser<BlankImageRemovalMode>(json);
            scanTicket.basicOptions.colorDropoutMode = UserOptionsParserBase.EnumOptionsTypeParser<ColorDropoutMode>(json);
            scanTicket.basicOptions.colorMode = UserOptionsParserBase.EnumOptionsTypeParser<ColorMode>(json);
            scanTicket.basicOptions.contrastAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<ContrastAdjustment>(json);
            // The custom page size comes from the keys customLength and customWidth, read as
            // floats.
            scanTicket.basicOptions.customLength = UserOptionsParserBase.FloatParser("customLength", json);
            scanTicket.basicOptions.customWidth = UserOptionsParserBase.FloatParser("customWidth", json);
            scanTicket.basicOptions.darknessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<DarknessAdjustment>(json);
            scanTicket.basicOptions.duplexFormat = UserOptionsParserBase.EnumOptionsTypeParser<DuplexFormat>(json);
            scanTicket.basicOptions.fileType = UserOptionsParserBase.EnumOptionsTypeParser<FileType>(json);
            scanTicket.basicOptions.jobAssemblyMode = UserOptionsParserBase.EnumOptionsTypeParser<JobAssemblyMode>(json);
            scanTicket.basicOptions.mediaOrientation = UserOptionsParserBase.EnumOptionsTypeParser<MediaOrientation>(json);
            scanTicket.basicOptions.mediaSource = UserOptionsParserBase.EnumOptionsTypeParser<MediaSource>(json);
            scanTicket.basicOptions.mediaWeightAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<MediaWeightAdjustment>(json);
            scanTicket.basicOptions.misfeedDetectionMode = UserOptionsParserBase.EnumOptionsTypeParser<MisfeedDetectionMode>(json);
            scanTicket.basicOptions.outputQuality = UserOptionsParserBase.EnumOptionsTypeParser<OutputQuality>(json);
            scanTicket.basicOptions.plexMode = UserOptionsParserBase.EnumOptionsTypeParser<PlexMode>(json);
            scanTicket.basicOptions.previewMode = UserOptionsParserBase.EnumOptionsTypeParser<PreviewMode>(json);
            scanTicket.basicOptions.progressDialogMode = UserOptionsParserBase.EnumOptionsTypeParser<ProgressDialogMode>(json);
            scanTicket.basicOptions.resolution = UserOptionsParserBase.EnumOptionsTypeParser<Resolution>(json);
            scanTicket.basicOptions.sharpnessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<SharpnessAdjustment>(json);
            scanTicket.basicOptions.textPhotoOptimization = UserOptionsParserBase.EnumOptionsTypeParser<TextPhotoOptimization>(json);

            return scanTicket.basicOptions;
        }

        /// <summary>
        /// Works like ApplyScanOptions for a copy ticket: it writes into copyTicket.copyOptions and
        /// returns it.
        /// </summary>
        public static OXPd.Service.Copy.CopyOptions ApplyCopyOptions(ref OXPd.Service.Copy.CopyTicket copyTicket, string copyOptionsJsonString)
        {
            JObject json = JObject.Parse(copyOptionsJsonString);

            // copies and reduceEnlargePercent are unsigned and read from keys of the same name.
            copyTicket.copyOptions.copies = UserOptionsParserBase.UIntParser("copies", json);
            // The types are written out with their OXPd.Domain namespaces because the imported
            // scan namespace has types with the same names, such as BackgroundCleanup and
            // ColorMode, so the short names would mean the scan types.
            copyTicket.copyOptions.backgroundCleanup = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.BackgroundCleanup>(json);
            copyTicket.copyOptions.colorMode = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.ColorMode>(json);
            copyTicket.copyOptions.contentOrientation = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.ContentOrientation>(json);
            copyTicket.copyOptions.contrastAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.ContrastAdjustment>(json);
            copyTicket.copyOptions.darknessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.DarknessAdjustment>(json);
            copyTicket.copyOptions.jobAssembly = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.JobAssemblyMode>(json);
            copyTicket.copyOptions.jobExecutionMode = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.JobExecutionMode>(json);
            // jobPreview is also read by a named key instead of by type.
            copyTicket.copyOptions.jobPreview = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Options.PreviewMode>("jobPreview", json);
            copyTicket.copyOptions.numberUpCount = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.NumberUpCount>(json);
            copyTicket.copyOptions.numberUpDirection = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.NumberUpDirection>(json);
            // Options that share an enum type, such as originalDuplexFormat and
            // outputDuplexFormat, or originalSides and outputSides, must use ByKey with distinct
            // keys. A type-only read could not tell them apart and would give both the same value.
            copyTicket.copyOptions.originalDuplexFormat = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Options.DuplexFormat>("originalDuplexFormat", json);
            copyTicket.copyOptions.originalMediaSize = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Media.MediaSizeId>("originalMediaSize", json);
            copyTicket.copyOptions.originalSides = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Options.PlexMode>("originalSides", json);
            copyTicket.copyOptions.outputBin = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Media.MediaOutputId>("outputBin", json);
            copyTicket.copyOptions.outputCollation = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.SheetCollationMode>(json);
            copyTicket.copyOptions.outputDuplexFormat = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Options.DuplexFormat>("outputDuplexFormat", json);
            copyTicket.copyOptions.outputMediaSize = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Media.MediaSizeId>("outputMediaSize", json);
            copyTicket.copyOptions.outputMediaTray = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Media.MediaInputId>("outputMediaTray", json);
            copyTicket.copyOptions.outputMediaType = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Media.MediaTypeId>(json);
            copyTicket.copyOptions.outputSides = UserOptionsParserBase.EnumOptionsTypeByKeyParser<OXPd.Domain.Options.PlexMode>("outputSides", json);
            copyTicket.copyOptions.reduceEnlarge = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.ReduceEnlargeMode>(json);
            // reduceEnlargeMarginsIncluded is the only boolean option and is read by its own key.
            copyTicket.copyOptions.reduceEnlargeMarginsIncluded = UserOptionsParserBase.BoolParser("reduceEnlargeMarginsIncluded", json);
            copyTicket.copyOptions.reduceEnlargePercent = UserOptionsParserBase.UIntParser("reduceEnlargePercent", json);
            copyTicket.copyOptions.scanSource = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.ScanSourceId>(json);
            copyTicket.copyOptions.sharpnessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<OXPd.Domain.Options.SharpnessAdjustment>(json);

            return copyTicket.copyOptions;
        }
    }
}
