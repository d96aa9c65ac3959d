// Stand-in for the OXPd SDK's UI configuration service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.UIConfiguration
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum HomescreenMessageVisibility
    {
        Hidden,
        Message,
        Other,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class BrowserTarget
    {
        public OXPd.Common.WebResource webApplication { get; set; }
        public string initialPostQueryFormatString { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.webApplication, "webApplication");
            builder.Add(this.initialPostQueryFormatString, "initialPostQueryFormatString");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class TopLevelButtonRecord
    {
        public string id { get; set; }
        public OXPd.Common.LocalizedString[] title { get; set; }
        public OXPd.Common.LocalizedString[] description { get; set; }
        public byte[] icon { get; set; }
        public uint requestedPosition { get; set; }
        public BrowserTarget browserTarget { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.AddList<OXPd.Common.LocalizedString>(this.title, "title");
            builder.AddList<OXPd.Common.LocalizedString>(this.description, "description");
            builder.Add(this.icon, "icon");
            builder.Add(this.requestedPosition, "requestedPosition");
            builder.Add(this.browserTarget, "browserTarget");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class HomescreenMessage
    {
        public OXPd.Common.LocalizedString[] message { get; set; }
        public HomescreenMessageVisibility visibility { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<OXPd.Common.LocalizedString>(this.message, "message");
            builder.Add(this.visibility, "visibility");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ApplicationAccessPoint
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString[] localizedName { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedName, "localizedName");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class UIProfile
    {
        public ushort screenWidth { get; set; }
        public ushort screenHeight { get; set; }
        public bool isColor { get; set; }
        public string[] supportedLanguages { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.screenWidth, "screenWidth");
            builder.Add(this.screenHeight, "screenHeight");
            builder.Add(this.isColor, "isColor");
            builder.AddList<string>(this.supportedLanguages, "supportedLanguages");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SignedMessage
    {
        public byte[] message { get; set; }
        public byte[] signature { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.message, "message");
            builder.Add(this.signature, "signature");
            return builder.ToString();
        }
    }

    [MessageContract(WrapperName = "GetApplicationAccessPoints", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetApplicationAccessPointsRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public string languageCode;

        public GetApplicationAccessPointsRequest()
        {
        }

        public GetApplicationAccessPointsRequest(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    [MessageContract(WrapperName = "GetApplicationAccessPointsResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetApplicationAccessPointsResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public ApplicationAccessPoint[] GetApplicationAccessPointsResult;

        public GetApplicationAccessPointsResponse()
        {
        }

        public GetApplicationAccessPointsResponse(ApplicationAccessPoint[] GetApplicationAccessPointsResult)
        {
            this.GetApplicationAccessPointsResult = GetApplicationAccessPointsResult;
        }
    }

    [MessageContract(WrapperName = "GetConfigurableUIAttributes", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetConfigurableUIAttributesRequest
    {
        public GetConfigurableUIAttributesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetConfigurableUIAttributesResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetConfigurableUIAttributesResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public OXPd.Common.KeyValuePair[] GetConfigurableUIAttributesResult;

        public GetConfigurableUIAttributesResponse()
        {
        }

        public GetConfigurableUIAttributesResponse(OXPd.Common.KeyValuePair[] GetConfigurableUIAttributesResult)
        {
            this.GetConfigurableUIAttributesResult = GetConfigurableUIAttributesResult;
        }
    }

    [MessageContract(WrapperName = "GetCustomMessage", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetCustomMessageRequest
    {
        public GetCustomMessageRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetCustomMessageResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetCustomMessageResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public OXPd.Common.LocalizedString[] GetCustomMessageResult;

        public GetCustomMessageResponse()
        {
        }

        public GetCustomMessageResponse(OXPd.Common.LocalizedString[] GetCustomMessageResult)
        {
            this.GetCustomMessageResult = GetCustomMessageResult;
        }
    }

    [MessageContract(WrapperName = "GetTopLevelButtonRecords", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetTopLevelButtonRecordsRequest
    {
        public GetTopLevelButtonRecordsRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetTopLevelButtonRecordsResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetTopLevelButtonRecordsResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public TopLevelButtonRecord[] GetTopLevelButtonRecordsResult;

        public GetTopLevelButtonRecordsResponse()
        {
        }

        public GetTopLevelButtonRecordsResponse(TopLevelButtonRecord[] GetTopLevelButtonRecordsResult)
        {
            this.GetTopLevelButtonRecordsResult = GetTopLevelButtonRecordsResult;
        }
    }

    [MessageContract(WrapperName = "GetUIAttributes", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetUIAttributesRequest
    {
        public GetUIAttributesRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetUIAttributesResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetUIAttributesResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public OXPd.Common.KeyValuePair[] GetUIAttributesResult;

        public GetUIAttributesResponse()
        {
        }

        public GetUIAttributesResponse(OXPd.Common.KeyValuePair[] GetUIAttributesResult)
        {
            this.GetUIAttributesResult = GetUIAttributesResult;
        }
    }

    [MessageContract(WrapperName = "SetCustomMessage", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class SetCustomMessageRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public OXPd.Common.LocalizedString[] message;

        public SetCustomMessageRequest()
        {
        }

        public SetCustomMessageRequest(OXPd.Common.LocalizedString[] message)
        {
            this.message = message;
        }
    }

    [MessageContract(WrapperName = "SetCustomMessageResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class SetCustomMessageResponse
    {
        public SetCustomMessageResponse()
        {
        }
    }
}
