// Stand-in for the OXPd SDK's authorization agent types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.AuthorizationAgent
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/authorizationagent/2013/03/01";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class UserAuthorizationData
    {
        public OXPd.Domain.Security.ExtendedUserInfo extendedUserInfo { get; set; }
        public string[] requestedPermissions { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.extendedUserInfo, "extendedUserInfo");
            builder.AddList<string>(this.requestedPermissions, "requestedPermissions");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class UserAuthorizationResult
    {
        public string[] userPermissionSet { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<string>(this.userPermissionSet, "userPermissionSet");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ChangeNotificationEventData
    {
        public ChangeNotificationEventCode eventCode { get; set; }
        public string[] permissionIds { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.eventCode, "eventCode");
            builder.AddList<string>(this.permissionIds, "permissionIds");
            return builder.ToString();
        }
    }
}
