/*
 * Fills a ScanTicket2 from a JSON string of user scan options the same way
 * UserOptionsParser.ApplyScanOptions fills a ScanTicket: the JSON is parsed once, each field of
 * basicOptions is set through the UserOptionsParserBase helpers, and that same BasicOptions2
 * object is returned.
 */
using Newtonsoft.Json.Linq;
using OXPd.Service.Scan;

namespace quaravan.Core.Hp
{
    class UserOptionsParser2
    {
        /// <summary>
        /// Malformed JSON throws during parsing, before any field is set.
        /// </summary>
        public static BasicOptions2 ApplyScanOptions(ref ScanTicket2 scanTicket2, string scanOptionsJsonString)
        {
            JObject json = JObject.Parse(scanOptionsJsonString);

            // Only crop mode and media size use the 2-suffixed enum types. Every other field uses
            // the same enum types as the first scan parser, so the same JSON gives the same values
            // for those fields on both tickets.
            scanTicket2.basicOptions.cropMode = UserOptionsParserBase.EnumOptionsTypeParser<CropMode2>(json);
            scanTicket2.basicOptions.mediaSize = UserOptionsParserBase.EnumOptionsTypeParser<MediaSize2>(json);
            scanTicket2.basicOptions.backgroundCleanup = UserOptionsParserBase.EnumOptionsTypeParser<BackgroundCleanup>(json);
            scanTicket2.basicOptions.blankImageRemovalMode = UserOptionsParserBase.EnumOptionsTypeParser<BlankImageRemovalMode>(json);
            scanTicket2.basicOptions.colorDropoutMode = UserOptionsParserBase.EnumOptionsTypeParser<ColorDropoutMode>(json);
            scanTicket2.basicOptions.colorMode = UserOptionsParserBase.EnumOptionsTypeParser<ColorMode>(json);
            scanTicket2.basicOptions.contrastAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<ContrastAdjustment>(json);
            // As in the first parser, the custom size comes from the keys customLength and
            // customWidth, read as floats.
            scanTicket2.basicOptions.customLength = UserOptionsParserBase.FloatParser("customLength", json);
            scanTicket2.basicOptions.customWidth = UserOptionsParserBase.FloatParser("customWidth", json);
            scanTicket2.basicOptions.darknessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<DarknessAdjustment>(json);
            scanTicket2.basicOptions.duplexFormat = UserOptionsParserBase.EnumOptionsTypeParser<DuplexFormat>(json);
            scanTicket2.basicOptions.fileType = UserOptionsParserBase.EnumOptionsTypeParser<FileType>(json);
            scanTicket2.basicOptions.jobAssemblyMode = UserOptionsParserBase.EnumOptionsTypeParser<JobAssemblyMode>(json);
            scanTicket2.basicOptions.mediaOrientation = UserOptionsParserBase.EnumOptionsTypeParser<MediaOrientation>(json);
            scanTicket2.basicOptions.mediaSource = UserOptionsParserBase.EnumOptionsTypeParser<MediaSource>(json);
            scanTicket2.basicOptions.mediaWeightAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<MediaWeightAdjustment>(json);
            scanTicket2.basicOptions.misfeedDetectionMode = UserOptionsParserBase.EnumOptionsTypeParser<MisfeedDetectionMode>(json);
            scanTicket2.basicOptions.outputQuality = UserOptionsParserBase.EnumOptionsTypeParser<OutputQuality>(json);
            scanTicket2.basicOptions.plexMode = UserOptionsParserBase.EnumOptionsTypeParser<PlexMode>(json);
            scanTicket2.basicOptions.previewMode = UserOptionsParserBase.EnumOptionsTypeParser<PreviewMode>(json);
            scanTicket2.basicOptions.progressDialogMode = UserOptionsParserBase.EnumOptionsTypeParser<ProgressDialogMode>(json);
            scanTicket2.basicOptions.resolution = UserOptionsParserBase.EnumOptionsTypeParser<Resolution>(json);
            scanTicket2.basicOptions.sharpnessAdjustment = UserOptionsParserBase.EnumOptionsTypeParser<SharpnessAdjustment>(json);
            scanTicket2.basicOptions.textPhotoOptimization = UserOptionsParserBase.EnumOptionsTypeParser<TextPhotoOptimization>(json);

            return scanTicket2.basicOptions;
        }

    }
}
