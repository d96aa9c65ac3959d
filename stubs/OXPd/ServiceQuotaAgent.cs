// Stand-in for the OXPd SDK's quota agent types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.QuotaAgent
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/quotaagent/2015/07/22";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class JobData
    {
        public string applicationName { get; set; }
        public OXPd.Domain.Job.JobCategory jobCategory { get; set; }
        public OXPd.Domain.Job.JobDataSource dataSource { get; set; }
        public OXPd.Domain.Job.JobDestination[] destinations { get; set; }
        public DateTime timestamp { get; set; }
        public OXPd.Domain.Security.ExtendedUserInfo extendedUserInfo { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.applicationName, "applicationName");
            builder.Add(this.jobCategory, "jobCategory");
            builder.Add(this.dataSource, "dataSource");
            builder.AddList<OXPd.Domain.Job.JobDestination>(this.destinations, "destinations");
            builder.Add(this.timestamp, "timestamp");
            builder.Add(this.extendedUserInfo, "extendedUserInfo");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class DialogMessage
    {
        public string header { get; set; }
        public string body { get; set; }

        public DialogMessage()
        {
        }

        public DialogMessage(string header, string body)
        {
            this.header = header;
            this.body = body;
        }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.header, "header");
            builder.Add(this.body, "body");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class GetPostAuthCreditsStringResult
    {
        public string creditsString { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.creditsString, "creditsString");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ReconcileResult
    {
        public string creditsString { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.creditsString, "creditsString");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ImpressionCostsByMediaSize
    {
        public OXPd.Domain.Media.MediaSizeId mediaSize { get; set; }
        public long blankDuplexSideCost { get; set; }
        public long blankSimplexSideCost { get; set; }
        public long colorDuplexImpressionCost { get; set; }
        public long colorSimplexImpressionCost { get; set; }
        public long monoDuplexImpressionCost { get; set; }
        public long monoSimplexImpressionCost { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.mediaSize, "mediaSize");
            builder.Add(this.blankDuplexSideCost, "blankDuplexSideCost");
            builder.Add(this.blankSimplexSideCost, "blankSimplexSideCost");
            builder.Add(this.colorDuplexImpressionCost, "colorDuplexImpressionCost");
            builder.Add(this.colorSimplexImpressionCost, "colorSimplexImpressionCost");
            builder.Add(this.monoDuplexImpressionCost, "monoDuplexImpressionCost");
            builder.Add(this.monoSimplexImpressionCost, "monoSimplexImpressionCost");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ImpressionCosts
    {
        public long defaultBlankDuplexSideCost { get; set; }
        public long defaultBlankSimplexSideCost { get; set; }
        public long defaultColorDuplexImpressionCost { get; set; }
        public long defaultColorSimplexImpressionCost { get; set; }
        public long defaultMonoDuplexImpressionCost { get; set; }
        public long defaultMonoSimplexImpressionCost { get; set; }
        public bool multiplyDefaultsByA4EquivalentFactor { get; set; }
        public ImpressionCostsByMediaSize[] impressionCostsByMediaSizes { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.defaultBlankDuplexSideCost, "defaultBlankDuplexSideCost");
            builder.Add(this.defaultBlankSimplexSideCost, "defaultBlankSimplexSideCost");
            builder.Add(this.defaultColorDuplexImpressionCost, "defaultColorDuplexImpressionCost");
            builder.Add(this.defaultColorSimplexImpressionCost, "defaultColorSimplexImpressionCost");
            builder.Add(this.defaultMonoDuplexImpressionCost, "defaultMonoDuplexImpressionCost");
            builder.Add(this.defaultMonoSimplexImpressionCost, "defaultMonoSimplexImpressionCost");
            builder.Add(this.multiplyDefaultsByA4EquivalentFactor, "multiplyDefaultsByA4EquivalentFactor");
            builder.AddList<ImpressionCostsByMediaSize>(this.impressionCostsByMediaSizes, "impressionCostsByMediaSizes");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class JobProcessingLimits
    {
        public ImpressionCosts impressionCosts { get; set; }
        public long totalCredits { get; set; }
        public long colorImpressionCredits { get; set; }
        public long monoImpressionCredits { get; set; }
        public LimitReachedAction limitReachedAction { get; set; }
        public DialogMessage limitReachedMessage { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.impressionCosts, "impressionCosts");
            builder.Add(this.totalCredits, "totalCredits");
            builder.Add(this.colorImpressionCredits, "colorImpressionCredits");
            builder.Add(this.monoImpressionCredits, "monoImpressionCredits");
            builder.Add(this.limitReachedAction, "limitReachedAction");
            builder.Add(this.limitReachedMessage, "limitReachedMessage");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CreditsDisplayCriteria
    {
        public string formatString { get; set; }
        public ushort precision { get; set; }
        public float scalingFactor { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.formatString, "formatString");
            builder.Add(this.precision, "precision");
            builder.Add(this.scalingFactor, "scalingFactor");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class StartJobPrePromptResult
    {
        public PrePromptAction prePromptAction { get; set; }
        public DialogMessage message { get; set; }
        public JobProcessingLimits jobProcessingLimits { get; set; }
        public CreditsDisplayCriteria creditsDisplayCriteria { get; set; }

        /// <summary>Starts with empty limits, which the agent fills in.</summary>
        public StartJobPrePromptResult()
        {
            this.jobProcessingLimits = new JobProcessingLimits();
        }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.prePromptAction, "prePromptAction");
            builder.Add(this.message, "message");
            builder.Add(this.jobProcessingLimits, "jobProcessingLimits");
            builder.Add(this.creditsDisplayCriteria, "creditsDisplayCriteria");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class StartJobPostPromptResult
    {
        public PostPromptAction postPromptAction { get; set; }
        public JobProcessingLimits jobProcessingLimits { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.postPromptAction, "postPromptAction");
            builder.Add(this.jobProcessingLimits, "jobProcessingLimits");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class LimitReachedPostPromptResult
    {
        public PostPromptAction postPromptAction { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.postPromptAction, "postPromptAction");
            return builder.ToString();
        }
    }
}
