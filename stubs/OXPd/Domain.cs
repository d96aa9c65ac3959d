// Stand-in for the OXPd SDK's domain data types (OXPd.Domain.*) that the tree lacks. Written from
// the callers in 014, 001 and 003: only the members they use.
namespace OXPd.Domain.DeviceStatus
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/devicestatus/2017/04/04")]
    public class DeviceIntervention
    {
        public InterventionType interventionType { get; set; }
        public string description { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder(this.interventionType, "interventionType");
            builder.Add(this.description, "description");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/devicestatus/2017/04/04")]
    public enum PrinterStatus
    {
        Idle,
        Processing,
        Stopped,
        Other,
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/devicestatus/2017/04/04")]
    public enum ScannerStatus
    {
        Idle,
        Processing,
        Stopped,
        Other,
    }
}

namespace OXPd.Domain.Options
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
    public enum ConditionOperator
    {
        Equal,
        NotEqual,
        Other,
    }

    /// <summary>When condition option has the condition value, target option is limited to its allowed values.</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
    public class OptionRule
    {
        public string conditionOptionName { get; set; }
        public ConditionOperator conditionOperator { get; set; }
        public string conditionValue { get; set; }
        public string targetOptionName { get; set; }
        public string[] allowedValues { get; set; }
    }

    /// <summary>One option a device offers, with the values it allows (none listed: any value of its type).</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
    public class OptionDefinition
    {
        public string optionName { get; set; }
        public string[] allowedValues { get; set; }
        public OptionRule[] rules { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder(this.optionName, "optionName");
            builder.AddList<string>(this.allowedValues, "allowedValues", false);
            return builder.ToString();
        }
    }

    /// <summary>Reads an option profile against the options type T it describes.</summary>
    public class OptionProfileHelper<T>
    {
        private readonly T defaultOptions;
        private readonly OptionDefinition[] optionDefinitions;

        public OptionProfileHelper(T defaultOptions, OptionDefinition[] optionDefinitions)
        {
            this.defaultOptions = defaultOptions;
            this.optionDefinitions = optionDefinitions ?? new OptionDefinition[0];
        }

        /// <summary>
        /// The values the device allows for the option; where it lists none, every value of the
        /// option's type on T (enum names, true/false), else the default value.
        /// </summary>
        public List<string> GetAllPossibleValues(string optionName)
        {
            foreach (OptionDefinition definition in optionDefinitions)
            {
                if (definition != null && definition.optionName == optionName && definition.allowedValues != null && definition.allowedValues.Length > 0)
                    return new List<string>(definition.allowedValues);
            }
            PropertyInfo property = typeof(T).GetProperty(optionName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                throw new ArgumentException("No option " + optionName + " in " + typeof(T).Name, "optionName");
            if (property.PropertyType.IsEnum)
                return new List<string>(Enum.GetNames(property.PropertyType));
            if (property.PropertyType == typeof(bool))
                return new List<string> { bool.TrueString, bool.FalseString };
            List<string> values = new List<string>();
            object value = defaultOptions == null ? null : property.GetValue(defaultOptions, null);
            if (value != null)
                values.Add(value.ToString());
            return values;
        }
    }
}

namespace OXPd.Domain.Security
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/security/2013/03/01")]
    public class AuthenticatedUserInfo
    {
        public AuthenticationType authenticationType { get; set; }
        public string userName { get; set; }
        public string sAMAccountName { get; set; }
        public string displayName { get; set; }
        public string fullyQualifiedUserName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/security/2013/03/01")]
    public class UserPreferences
    {
        public string languageCode { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/security/2013/03/01")]
    public class ExtendedUserInfo
    {
        public AuthenticatedUserInfo authenticatedUserInfo { get; set; }
        public string authenticationAgentId { get; set; }
    }
}

namespace OXPd.Domain.Statistics
{
    using System;
    using System.Xml.Serialization;
    using OXPd.Domain.Job;
    using OXPd.Domain.Media;
    using OXPd.Domain.Security;

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class Timestamp
    {
        public DateTime time { get; set; }

        public override string ToString()
        {
            return time.ToString("o");
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class JobInfo
    {
        public string applicationName { get; set; }
        public string deviceJobName { get; set; }
        public JobCategory jobCategory { get; set; }
        public JobDataSource jobDataSource { get; set; }
        public JobDestination[] jobDestinations { get; set; }
        public JobDoneStatus jobDoneStatus { get; set; }
        public bool jobPaused { get; set; }
        public Timestamp jobStartedTimestamp { get; set; }
        public Timestamp jobDoneTimestamp { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class PrintedSheetSet
    {
        public uint count { get; set; }
        public ImpressionClassification frontImpressionClassification { get; set; }
        public ImpressionClassification backImpressionClassification { get; set; }
        public MediaSizeId mediaSizeId { get; set; }
        public Plex plex { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class PrintedSheetInfo
    {
        public PrintedSheetSet[] printedSheetSets { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class PrintInfo
    {
        public PrintedSheetInfo printedSheetInfo { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class ScanInfo
    {
        public uint totalSheets { get; set; }
    }

    /// <summary>The statistics of one finished job.</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class JobStatisticsData
    {
        public ExtendedUserInfo extendedUserInfo { get; set; }
        public JobInfo jobInfo { get; set; }
        public PrintInfo printInfo { get; set; }
        public ScanInfo scanInfo { get; set; }
    }

    /// <summary>
    /// One delivered sheet. Sent as a "jasi:PrintedSheet" element (prefix jasi for this namespace)
    /// with children jasi:ImpressionClassification, jasi:MediaSizeId, jasi:Plex.
    /// </summary>
    [Serializable]
    [XmlType("PrintedSheet", Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    [XmlRoot("PrintedSheet", Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class PrintedSheet
    {
        [XmlElement("ImpressionClassification")]
        public ImpressionClassification frontImpressionClassification { get; set; }
        [XmlElement("MediaSizeId")]
        public MediaSizeId mediaSizeId { get; set; }
        [XmlElement("Plex")]
        public Plex plex { get; set; }
    }

    /// <summary>One scanned sheet, sent as a "jasi:ScannedSheet" element like PrintedSheet.</summary>
    [Serializable]
    [XmlType("ScannedSheet", Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    [XmlRoot("ScannedSheet", Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class ScannedSheet
    {
        [XmlElement("MediaSizeId")]
        public MediaSizeId mediaSizeId { get; set; }
        [XmlElement("Plex")]
        public Plex plex { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class PrintedSheetDeliveredData
    {
        public PrintedSheet[] printedSheets { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
    public class ScannedSheetDeliveredData
    {
        public ScannedSheet[] scannedSheets { get; set; }
    }
}
