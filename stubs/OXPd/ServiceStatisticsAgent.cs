// Stand-in for the OXPd SDK's statistics agent types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.StatisticsAgent
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/statisticsagent/2014/06/26";
    }

    /// <summary>Called by the device on the server's statistics agent.</summary>
    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "IStatisticsAgentService")]
    public interface IStatisticsAgentService
    {
        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsAgentService/EndJobNotification", ReplyAction = XmlNamespace.Uri + "/IStatisticsAgentService/EndJobNotificationResponse")]
        [XmlSerializerFormat]
        OXPd.Common.Ack EndJobNotification(string deviceId, string jobId, uint ordinal, OXPd.Common.XMLElementContainer payload, string serverContextId);

        [OperationContract(IsOneWay = true, Action = XmlNamespace.Uri + "/IStatisticsAgentService/PrintedSheetDeliveredNotification")]
        [XmlSerializerFormat]
        void PrintedSheetDeliveredNotification(string deviceId, string jobId, OXPd.Common.XMLElementContainer payload, string serverContextId);

        [OperationContract(IsOneWay = true, Action = XmlNamespace.Uri + "/IStatisticsAgentService/ScannedSheetDeliveredNotification")]
        [XmlSerializerFormat]
        void ScannedSheetDeliveredNotification(string deviceId, string jobId, OXPd.Common.XMLElementContainer payload, string serverContextId);
    }
}
