// Stand-in for the OXPd SDK's authentication service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Authentication
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class AuthenticationAgentRecord
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString[] localizedName { get; set; }
        public OXPd.Common.LocalizedString[] localizedDescription { get; set; }
        public string serverContextId { get; set; }
        public OXPd.Common.WebResourceWithTimeout authenticationAgent { get; set; }
        public bool enablePrePromptCheck { get; set; }
        public bool enableSignoutNotification { get; set; }
        public OXPd.Common.BrowserTargetCommon userPromptTarget { get; set; }
        public ushort signoutNotificationMaxRetries { get; set; }
        public ushort signoutNotificationRetryInterval { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedName, "localizedName");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedDescription, "localizedDescription");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.authenticationAgent, "authenticationAgent");
            builder.Add(this.enablePrePromptCheck, "enablePrePromptCheck");
            builder.Add(this.enableSignoutNotification, "enableSignoutNotification");
            builder.Add(this.userPromptTarget, "userPromptTarget");
            builder.Add(this.signoutNotificationMaxRetries, "signoutNotificationMaxRetries");
            builder.Add(this.signoutNotificationRetryInterval, "signoutNotificationRetryInterval");
            return builder.ToString();
        }
    }

    [MessageContract(WrapperName = "GetAuthenticationAgentRecords", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetAuthenticationAgentRecordsRequest
    {
        public GetAuthenticationAgentRecordsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetAuthenticationAgentRecordsResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetAuthenticationAgentRecordsResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public AuthenticationAgentRecord[] GetAuthenticationAgentRecordsResult;

        public GetAuthenticationAgentRecordsResponse()
        {
        }

        public GetAuthenticationAgentRecordsResponse(AuthenticationAgentRecord[] GetAuthenticationAgentRecordsResult)
        {
            this.GetAuthenticationAgentRecordsResult = GetAuthenticationAgentRecordsResult;
        }
    }
}
