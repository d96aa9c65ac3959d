// Stand-in for the OXPd SDK's quota service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Quota
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ProxyConfiguration
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString[] localizedName { get; set; }
        public OXPd.Common.LocalizedString[] localizedDescription { get; set; }
        public string serverContextId { get; set; }
        public OXPd.Common.WebResourceWithTimeout quotaAgent { get; set; }
        public bool enablePostAuthCreditsStringCheck { get; set; }
        public bool enableStartJobPrePromptCheck { get; set; }
        public ushort reconcileMaxRetries { get; set; }
        public ushort reconcileRetryInterval { get; set; }
        public OXPd.Common.BrowserTargetCommon limitReachedUserPromptTarget { get; set; }
        public OXPd.Common.BrowserTargetCommon startJobUserPromptTarget { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedName, "localizedName");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedDescription, "localizedDescription");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.quotaAgent, "quotaAgent");
            builder.Add(this.enablePostAuthCreditsStringCheck, "enablePostAuthCreditsStringCheck");
            builder.Add(this.enableStartJobPrePromptCheck, "enableStartJobPrePromptCheck");
            builder.Add(this.reconcileMaxRetries, "reconcileMaxRetries");
            builder.Add(this.reconcileRetryInterval, "reconcileRetryInterval");
            builder.Add(this.limitReachedUserPromptTarget, "limitReachedUserPromptTarget");
            builder.Add(this.startJobUserPromptTarget, "startJobUserPromptTarget");
            return builder.ToString();
        }
    }
}
