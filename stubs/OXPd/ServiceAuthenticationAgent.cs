// Stand-in for the OXPd SDK's authentication agent types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.AuthenticationAgent
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/authenticationagent/2013/03/01";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class PrePromptResult
    {
        public PrePromptResultCode resultCode { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.resultCode, "resultCode");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class AuthenticationInfo
    {
        public OXPd.Domain.Security.AuthenticatedUserInfo authenticatedUserInfo { get; set; }
        public OXPd.Domain.Security.UserPreferences userPreferences { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.authenticatedUserInfo, "authenticatedUserInfo");
            builder.Add(this.userPreferences, "userPreferences");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class PostPromptResult
    {
        public PostPromptResultCode resultCode { get; set; }
        public string failureMessage { get; set; }
        public AuthenticationInfo authenticationInfo { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.resultCode, "resultCode");
            builder.Add(this.failureMessage, "failureMessage");
            builder.Add(this.authenticationInfo, "authenticationInfo");
            return builder.ToString();
        }
    }
}
