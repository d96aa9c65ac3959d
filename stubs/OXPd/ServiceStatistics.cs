// Stand-in for the OXPd SDK's statistics service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Statistics
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/statistics/2014/06/26";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum PersistenceFrequency
    {
        JobCompleted,
        Never,
        Other,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class StatisticsAgentRecord
    {
        public string id { get; set; }
        public string name { get; set; }
        public OXPd.Common.LocalizedString[] localizedName { get; set; }
        public OXPd.Common.LocalizedString[] localizedDescription { get; set; }
        public string serverContextId { get; set; }
        public OXPd.Common.WebResourceWithTimeoutAndRetry statisticsAgent { get; set; }
        public PersistenceFrequency dataPersistenceFrequency { get; set; }
        public bool ackRequiredForDelete { get; set; }
        public bool enablePrintedSheetDeliveredNotification { get; set; }
        public bool enableScannedSheetDeliveredNotification { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.id, "id");
            builder.Add(this.name, "name");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedName, "localizedName");
            builder.AddList<OXPd.Common.LocalizedString>(this.localizedDescription, "localizedDescription");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.statisticsAgent, "statisticsAgent");
            builder.Add(this.dataPersistenceFrequency, "dataPersistenceFrequency");
            builder.Add(this.ackRequiredForDelete, "ackRequiredForDelete");
            builder.Add(this.enablePrintedSheetDeliveredNotification, "enablePrintedSheetDeliveredNotification");
            builder.Add(this.enableScannedSheetDeliveredNotification, "enableScannedSheetDeliveredNotification");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class JobIdByOrdinal
    {
        public string jobId { get; set; }
        public uint ordinal { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.jobId, "jobId");
            builder.Add(this.ordinal, "ordinal");
            return builder.ToString();
        }
    }

    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "IStatisticsService")]
    public interface IStatisticsService
    {
        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/GetJobData", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/GetJobDataResponse")]
        [XmlSerializerFormat]
        OXPd.Domain.Statistics.JobStatisticsData GetJobData(uint ordinal);

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/GetJobList", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/GetJobListResponse")]
        [XmlSerializerFormat]
        JobIdByOrdinal[] GetJobList();

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/GetStatisticsAgentRecord", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/GetStatisticsAgentRecordResponse")]
        [XmlSerializerFormat]
        StatisticsAgentRecord GetStatisticsAgentRecord(string agentId);

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/GetStatisticsAgentRecords", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/GetStatisticsAgentRecordsResponse")]
        [XmlSerializerFormat]
        StatisticsAgentRecord[] GetStatisticsAgentRecords();

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/RegisterStatisticsAgent", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/RegisterStatisticsAgentResponse")]
        [XmlSerializerFormat]
        void RegisterStatisticsAgent(StatisticsAgentRecord statisticsAgentRecord);

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/UnregisterStatisticsAgent", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/UnregisterStatisticsAgentResponse")]
        [XmlSerializerFormat]
        void UnregisterStatisticsAgent(string agentId);

        [OperationContract(Action = XmlNamespace.Uri + "/IStatisticsService/UnregisterAllCriticalStatisticsAgents", ReplyAction = XmlNamespace.Uri + "/IStatisticsService/UnregisterAllCriticalStatisticsAgentsResponse")]
        [XmlSerializerFormat]
        void UnregisterAllCriticalStatisticsAgents();
    }
}
