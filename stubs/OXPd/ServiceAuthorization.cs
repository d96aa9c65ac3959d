// Stand-in for the OXPd SDK's authorization service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Authorization
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01";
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
        public OXPd.Common.WebResourceWithTimeout authorizationAgent { get; set; }
        public string defaultSignInMethod { get; set; }
        public bool enableSignInChoice { get; set; }
        public string[] guestPermissionSet { get; set; }
        public OXPd.Common.KeyValuePair[] guestUserOverrides { get; set; }
        public OXPd.Common.KeyValuePair[] permissionToSignInMethodMap { get; set; }
        public bool addNewPermissionToGuestPermissionSet { get; set; }
        public bool enableChangeNotification { get; set; }
        public ushort changeNotificationMaxRetries { get; set; }
        public ushort changeNotificationRetryInterval { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedName, "localizedName");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedDescription, "localizedDescription");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.authorizationAgent, "authorizationAgent");
            builder.Add(this.defaultSignInMethod, "defaultSignInMethod");
            builder.Add(this.enableSignInChoice, "enableSignInChoice");
            builder.AddList<string>(this.guestPermissionSet, "guestPermissionSet");
            builder.AddList<OXPd.Common.KeyValuePair>(this.guestUserOverrides, "guestUserOverrides");
            builder.AddList<OXPd.Common.KeyValuePair>(this.permissionToSignInMethodMap, "permissionToSignInMethodMap");
            builder.Add(this.addNewPermissionToGuestPermissionSet, "addNewPermissionToGuestPermissionSet");
            builder.Add(this.enableChangeNotification, "enableChangeNotification");
            builder.Add(this.changeNotificationMaxRetries, "changeNotificationMaxRetries");
            builder.Add(this.changeNotificationRetryInterval, "changeNotificationRetryInterval");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class Permission
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString localizedName { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.Add(this.localizedName, "localizedName");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SignInMethod
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString localizedName { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.Add(this.localizedName, "localizedName");
            return builder.ToString();
        }
    }

    [MessageContract(WrapperName = "GetPermissions", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetPermissionsRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public string languageCode;

        public GetPermissionsRequest()
        {
        }

        public GetPermissionsRequest(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    [MessageContract(WrapperName = "GetPermissionsResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetPermissionsResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public Permission[] GetPermissionsResult;

        public GetPermissionsResponse()
        {
        }

        public GetPermissionsResponse(Permission[] GetPermissionsResult)
        {
            this.GetPermissionsResult = GetPermissionsResult;
        }
    }

    [MessageContract(WrapperName = "GetSignInMethods", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetSignInMethodsRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public string languageCode;

        public GetSignInMethodsRequest()
        {
        }

        public GetSignInMethodsRequest(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    [MessageContract(WrapperName = "GetSignInMethodsResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetSignInMethodsResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public SignInMethod[] GetSignInMethodsResult;

        public GetSignInMethodsResponse()
        {
        }

        public GetSignInMethodsResponse(SignInMethod[] GetSignInMethodsResult)
        {
            this.GetSignInMethodsResult = GetSignInMethodsResult;
        }
    }
}
