// Stand-in for the OXPd SDK's copy service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Copy
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CopyTicket
    {
        public CopyOptions copyOptions { get; set; }
        public OXPd.Common.WebResourceWithTimeout callback { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.copyOptions, "copyOptions");
            builder.Add(this.callback, "callback");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CopyTicketValidation
    {
        public bool isTicketValid { get; set; }
        public string[] invalidOptionNames { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.isTicketValid, "isTicketValid");
            builder.AddList<string>(this.invalidOptionNames, "invalidOptionNames");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CopyJobStatus
    {
        public JobResultCode resultCode { get; set; }
        public string resultReason { get; set; }
        public CopyJobActivityType lastActivity { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.resultCode, "resultCode");
            builder.Add(this.resultReason, "resultReason");
            builder.Add(this.lastActivity, "lastActivity");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CopyJobEventData
    {
        public string jobId { get; set; }
        public string serverContextId { get; set; }
        public CopyJobStatus status { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.jobId, "jobId");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.status, "status");
            return builder.ToString();
        }
    }
}
