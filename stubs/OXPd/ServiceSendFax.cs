// Stand-in for the OXPd SDK's send-fax service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.SendFax
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/sendfax/2018/03/19";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SendFaxOptions
    {
        public string[] recipients { get; set; }
        public OXPd.Domain.Options.PlexMode originalSides { get; set; }
        public OXPd.Domain.Media.MediaSizeId originalMediaSize { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.AddList<string>(this.recipients, "recipients");
            builder.Add(this.originalSides, "originalSides");
            builder.Add(this.originalMediaSize, "originalMediaSize");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SendFaxTicket
    {
        public SendFaxOptions sendFaxOptions { get; set; }
        public OXPd.Common.WebResourceWithTimeout callback { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.sendFaxOptions, "sendFaxOptions");
            builder.Add(this.callback, "callback");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SendFaxTicketValidation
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
    public class SendFaxJobStatus
    {
        public string resultCode { get; set; }
        public string resultReason { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.resultCode, "resultCode");
            builder.Add(this.resultReason, "resultReason");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class DeviceStatus
    {
        public OXPd.Domain.DeviceStatus.ScannerStatus scannerStatus { get; set; }
        public OXPd.Domain.DeviceStatus.DeviceIntervention[] deviceInterventions { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.scannerStatus, "scannerStatus");
            builder.AddList<OXPd.Domain.DeviceStatus.DeviceIntervention>(this.deviceInterventions, "deviceInterventions");
            return builder.ToString();
        }
    }

    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "ISendFaxService")]
    public interface ISendFaxService
    {
        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/CancelSendFaxJob", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/CancelSendFaxJobResponse")]
        [XmlSerializerFormat]
        void CancelSendFaxJob(string uiContextId, string sendFaxJobId);

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/GetDefaultSendFaxOptions", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/GetDefaultSendFaxOptionsResponse")]
        [XmlSerializerFormat]
        SendFaxOptions GetDefaultSendFaxOptions();

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/GetDeviceStatus", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/GetDeviceStatusResponse")]
        [XmlSerializerFormat]
        DeviceStatus GetDeviceStatus();

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/GetSendFaxJobStatus", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/GetSendFaxJobStatusResponse")]
        [XmlSerializerFormat]
        SendFaxJobStatus GetSendFaxJobStatus(string sendFaxJobId);

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/GetSendFaxOptionsProfile", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/GetSendFaxOptionsProfileResponse")]
        [XmlSerializerFormat]
        SendFaxOptionsProfile GetSendFaxOptionsProfile();

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/StartSendFaxJob", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/StartSendFaxJobResponse")]
        [XmlSerializerFormat]
        string StartSendFaxJob(string uiContextId, string serverContextId, SendFaxTicket sendFaxTicket);

        [OperationContract(Action = XmlNamespace.Uri + "/ISendFaxService/ValidateSendFaxTicket", ReplyAction = XmlNamespace.Uri + "/ISendFaxService/ValidateSendFaxTicketResponse")]
        [XmlSerializerFormat]
        SendFaxTicketValidation ValidateSendFaxTicket(SendFaxTicket sendFaxTicket);
    }
}
