/*
 * Reads HP option values out of a Newtonsoft JObject. Enum options are found by the JSON key tied
 * to their .NET type, and the scan-service and domain versions of an option share one key. The
 * other parsers take the key from the caller and convert it to uint, float, bool or an enum. Enum
 * names are matched without regard to case.
 */
using quaravan.ToolBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OXPd.Service.Copy;
using OXPd.Service.Scan;
using System;
using static quaravan.ToolBox.Misc.Extensions;

namespace quaravan.Core.Hp
{
  class UserOptionsParserBase
  {
    /// <summary>
    /// The key comes from GetKeyFromType, and Enum.Parse with ignoreCase set accepts "color" for
    /// Color. Enum.Parse throws ArgumentException when the text matches no member.
    /// </summary>
    public static T EnumOptionsTypeParser<T>(JObject json)
    {
      Type type = typeof(T);
      return (T)Enum.Parse(type, json.GetStringValue(GetKeyFromType(type)), true);
    }

    /// <summary>
    /// Uses the explicit JToken conversion, so a token that can't convert to uint throws instead of
    /// returning a default.
    /// </summary>
    public static uint UIntParser(string key, JObject json)
    {
      return (uint) json.GetValue(key);
    }

    public static float FloatParser(string key, JObject json)
    {
      return (float) json.GetValue(key);
    }

    /// <summary>
    /// The token's text goes through Boolean.Parse. A JSON true prints as "True" and parses, while
    /// text such as "1" or "yes" throws FormatException.
    /// </summary>
    public static bool BoolParser(string key, JObject json)
    {
      return Boolean.Parse(json.GetValue(key).ToString());
    }

    /// <summary>
    /// Same as EnumOptionsTypeParser, but for keys that GetKeyFromType doesn't cover or where the
    /// caller picks the key.
    /// </summary>
    public static T EnumOptionsTypeByKeyParser<T>(string key, JObject json)
    {
      return (T)Enum.Parse(typeof(T), json.GetStringValue(key), true);
    }

    /// <summary>
    /// Checked in order, and the first match wins. Several keys differ from the type name: domain
    /// JobAssemblyMode maps to jobAssembly, while the scan one maps to jobAssemblyMode. MediaTypeId
    /// maps to outputMediaType, SheetCollationMode to outputCollation and ReduceEnlargeMode to
    /// reduceEnlarge. CropMode and CropMode2 share cropMode, and all three media size types share
    /// mediaSize.
    /// </summary>
    private static string GetKeyFromType(Type type)
    {
      if (type == typeof(OXPd.Service.Scan.BackgroundCleanup) || type == typeof(OXPd.Domain.Options.BackgroundCleanup))
      {
        return "backgroundCleanup";
      }
      if (type == typeof(OXPd.Service.Scan.BlankImageRemovalMode) || type == typeof(OXPd.Domain.Options.BlankImageRemovalMode))
      {
        return "blankImageRemovalMode";
      }
      if (type == typeof(OXPd.Service.Scan.ColorDropoutMode))
      {
        return "colorDropoutMode";
      }
      if (type == typeof(OXPd.Service.Scan.ColorMode) || type == typeof(OXPd.Domain.Options.ColorMode))
      {
        return "colorMode";
      }
      if (type == typeof(OXPd.Domain.Options.ContentOrientation))
      {
        return "contentOrientation";
      }
      if (type == typeof(OXPd.Service.Scan.ContrastAdjustment) || type == typeof(OXPd.Domain.Options.ContrastAdjustment))
      {
        return "contrastAdjustment";
      }
      if (type == typeof(OXPd.Service.Scan.CropMode))
      {
        return "cropMode";
      }
      if (type == typeof(OXPd.Service.Scan.CropMode2))
      {
        return "cropMode";
      }
      if (type == typeof(OXPd.Service.Scan.DarknessAdjustment) || type == typeof(OXPd.Domain.Options.DarknessAdjustment))
      {
        return "darknessAdjustment";
      }
      if (type == typeof(OXPd.Service.Scan.DuplexFormat) || type == typeof(OXPd.Domain.Options.DuplexFormat))
      {
        return "duplexFormat";
      }
      if (type == typeof(OXPd.Service.Scan.FileType))
      {
        return "fileType";
      }
      if (type == typeof(OXPd.Service.Scan.JobAssemblyMode))
      {
        return "jobAssemblyMode";
      }
      if (type == typeof(OXPd.Domain.Options.JobAssemblyMode))
      {
        return "jobAssembly";
      }
      if (type == typeof(OXPd.Domain.Options.JobExecutionMode))
      {
        return "jobExecutionMode";
      }
      if (type == typeof(OXPd.Domain.Media.MediaInputId))
      {
        return "mediaInput";
      }
      if (type == typeof(OXPd.Service.Scan.MediaOrientation))
      {
        return "mediaOrientation";
      }
      if (type == typeof(OXPd.Domain.Media.MediaOutputId))
      {
        return "mediaOutput";
      }
      if (type == typeof(OXPd.Service.Scan.MediaSize) || type == typeof(OXPd.Service.Scan.MediaSize2) || type == typeof(OXPd.Domain.Media.MediaSizeId))
      {
        return "mediaSize";
      }
      if (type == typeof(OXPd.Service.Scan.MediaSource))
      {
        return "mediaSource";
      }
      if (type == typeof(OXPd.Domain.Media.MediaTypeId))
      {
        return "outputMediaType";
      }
      if (type == typeof(OXPd.Service.Scan.MediaWeightAdjustment))
      {
        return "mediaWeightAdjustment";
      }
      if (type == typeof(OXPd.Service.Scan.MisfeedDetectionMode))
      {
        return "misfeedDetectionMode";
      }
      if (type == typeof(OXPd.Domain.Options.NumberUpCount))
      {
        return "numberUpCount";
      }
      if (type == typeof(OXPd.Domain.Options.NumberUpDirection))
      {
        return "numberUpDirection";
      }
      if (type == typeof(OXPd.Service.Scan.OutputQuality))
      {
        return "outputQuality";
      }
      if (type == typeof(OXPd.Service.Scan.PlexMode) || type == typeof(OXPd.Domain.Options.PlexMode))
      {
        return "plexMode";
      }
      if (type == typeof(OXPd.Service.Scan.PreviewMode) || type == typeof(OXPd.Domain.Options.PreviewMode))
      {
        return "previewMode";
      }
      if (type == typeof(OXPd.Service.Scan.ProgressDialogMode) || type == typeof(OXPd.Domain.Options.ProgressDialogMode))
      {
        return "progressDialogMode";
      }
      if (type == typeof(OXPd.Domain.Options.ReduceEnlargeMode))
      {
        return "reduceEnlarge";
      }
      if (type == typeof(OXPd.Service.Scan.Resolution))
      {
        return "resolution";
      }
      if (type == typeof(OXPd.Domain.Options.ScanSourceId))
      {
        return "scanSource";
      }
      if (type == typeof(OXPd.Service.Scan.SharpnessAdjustment) || type == typeof(OXPd.Domain.Options.SharpnessAdjustment))
      {
        return "sharpnessAdjustment";
      }
      if (type == typeof(OXPd.Domain.Options.SheetCollationMode))
      {
        return "outputCollation";
      }
      if (type == typeof(OXPd.Service.Scan.TextPhotoOptimization))
      {
        return "textPhotoOptimization";
      }

      // Types with no entry give a null key.
      return null;
    }
  }
}
