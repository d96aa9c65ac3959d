/*
 * Statistics calls for a proxy. GetJobList returns JobIdByOrdinal entries, and GetJobData fetches
 * one job's data by a uint ordinal. Statistics agents are registered and removed by agentId, with
 * a separate call that removes all critical agents.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IStatisticsProxy : IProxy
	{
		OXPd.Domain.Statistics.JobStatisticsData GetJobData(uint ordinal);		
		OXPd.Service.Statistics.JobIdByOrdinal[] GetJobList();		
		OXPd.Service.Statistics.StatisticsAgentRecord GetStatisticsAgentRecord(string agentId);		
		OXPd.Service.Statistics.StatisticsAgentRecord[] GetStatisticsAgentRecords();		
		void RegisterStatisticsAgent(OXPd.Service.Statistics.StatisticsAgentRecord statisticsAgentRecord);		
		void UnregisterStatisticsAgent(string agentId);		
		void UnregisterAllCriticalStatisticsAgents();		
		OXPd.Common.Binding[] GetSupportedAgentBindings();
	}
}
