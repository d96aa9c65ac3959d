/*
 * Turns a set of copy option definitions into a JSON-like text that maps each option name to its
 * possible values, and fills a copy-options object with fixed defaults. The nested request and
 * response classes are plain containers. ConvertOptionDefinitionsToString fills a
 * PossibleValuesResponse internally and then serializes it by hand.
 */
using quaravan.Core.Log;
using quaravan.Core.Util;
using OXPd.Domain.Options;
using OXPd.Service.Copy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;

namespace quaravan.Core.Hp.Copy
{
    internal abstract class CopyOptionsHelper
    {
        /// <summary>
        /// Holds, for each option name, the values that GetAllPossibleValues reports. The
        /// constructor starts both collections empty, so callers can add to them at once.
        /// </summary>
        public class PossibleValuesResponse : OptionRuleResponse
        {
            public Dictionary<string, List<string>> PossibleValues { get; set; }

            public PossibleValuesResponse()
            {
                OptionNames = new List<string>();
                PossibleValues = new Dictionary<string, List<string>>();
            }
        }

        public class OptionRuleResponse
        {
            public List<string> OptionNames { get; set; }


        }

        public class PossibleValuesRequest : OptionRuleRequest
        {
            /// <summary>
            /// Gives a fresh CopyOptions and an empty name list, so neither starts out null.
            /// </summary>
            public PossibleValuesRequest()
            {
                CopyOptions = new CopyOptions();
                OptionNames = new List<string>();
            }
        }

        public class OptionRuleRequest
        {
            public CopyOptions CopyOptions { get; set; }

            public List<string> OptionNames { get; set; }


        }

        /// <summary>
        /// Collects the names in definition order, asks OptionProfileHelper for each name's values,
        /// and writes them as {"name" : ["v1", "v2"], ...}. Example: option A with values x and y,
        /// and option B with none, give {"A" : ["x", "y"], "B" : [] }. Empty input gives {}.
        /// </summary>
        public static string ConvertOptionDefinitionsToString(OptionDefinition[] optionDefinitions, OXPd.Service.Copy.CopyOptions defaultOptions)
        {
            var helper = new OptionProfileHelper<OXPd.Service.Copy.CopyOptions>(defaultOptions, optionDefinitions);
            List<string> optionNames = new List<string>();


            foreach (OptionDefinition definition in optionDefinitions)
            {
                optionNames.Add(definition.optionName);
            }

            PossibleValuesResponse response = new PossibleValuesResponse()
            {
                OptionNames = optionNames
            };

            foreach (string optionName in optionNames)
            {
                List<string> temp = helper.GetAllPossibleValues(optionName);
                // If the definitions repeat an option name, Dictionary.Add throws here and the
                // exception leaves this method.
                response.PossibleValues.Add(optionName, temp);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (string optionName in response.PossibleValues.Keys)
            {
                sb.Append("\"" + optionName + "\" : [");
                try
                {
                    List<string> optionNameValuesList = response.PossibleValues[optionName];
                    foreach (string value in optionNameValuesList)
                    {
                        sb.Append("\"" + value + "\"");
                        // A comma follows a value unless it is the last one; the position is found
                        // with IndexOf.
                        if (optionNameValuesList.Count() > 1 && optionNameValuesList.IndexOf(value) < optionNameValuesList.Count() - 1)
                        {
                            sb.Append(", ");
                        }
                    }
                }
                catch { }
                // A failure while writing one option's values is swallowed by the empty catch
                // above, so that option keeps the values already written and still gets its
                // closing bracket.
                sb.Append("]");
                sb.Append(", ");
            }
            if (response.PossibleValues.Count() > 0)
            {
                // Removes only the comma of the final ", " left by the loop; the space stays, so
                // the text ends in "] }".
                sb.Remove(sb.Length - 2, 1);
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Overwrites each listed field of the passed object in place: one uncollated simplex copy
        /// at 100 percent, automatic color and media, scanned from the flatbed and sent to the
        /// stacker. Fields that are not listed keep their values. A null argument throws at the
        /// first assignment.
        /// </summary>
        public static void SetDefaultCopyOptions(CopyOptions copyOptions)
        {
            copyOptions.colorMode = ColorMode.Auto;
            copyOptions.copies = 1;
            copyOptions.contentOrientation = ContentOrientation.Portrait;
            copyOptions.jobAssembly = JobAssemblyMode.Off;
            copyOptions.jobExecutionMode = JobExecutionMode.Normal;
            copyOptions.jobPreview = PreviewMode.Off;
            copyOptions.numberUpCount = NumberUpCount.OneUp;
            copyOptions.numberUpDirection = NumberUpDirection.ToRightToBottom;
            copyOptions.originalDuplexFormat = DuplexFormat.Book;
            copyOptions.originalMediaSize = OXPd.Domain.Media.MediaSizeId.Any;
            copyOptions.originalSides = PlexMode.Simplex;
            copyOptions.outputBin = OXPd.Domain.Media.MediaOutputId.Stacker;
            copyOptions.outputCollation = SheetCollationMode.Uncollated;
            copyOptions.outputDuplexFormat = DuplexFormat.Book;
            copyOptions.outputMediaSize = OXPd.Domain.Media.MediaSizeId.Any;
            copyOptions.outputMediaTray = OXPd.Domain.Media.MediaInputId.Auto;
            copyOptions.outputMediaType = OXPd.Domain.Media.MediaTypeId.Auto;
            copyOptions.outputSides = PlexMode.Simplex;
            copyOptions.reduceEnlarge = ReduceEnlargeMode.Manual;
            copyOptions.reduceEnlargeMarginsIncluded = false;
            copyOptions.reduceEnlargePercent = 100;
            copyOptions.scanSource = OXPd.Domain.Options.ScanSourceId.Flatbed;
        }
    }
}
