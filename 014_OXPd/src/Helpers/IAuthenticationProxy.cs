/*
 * Authentication agent calls for a proxy. Agents are registered, fetched and unregistered by a
 * string agentId. ReserveAuthenticationContext takes an agentId and returns a string, which is the
 * type ReleaseAuthenticationContext accepts.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IAuthenticationProxy : IProxy
	{
		OXPd.Service.Authentication.AuthenticationAgentRecord GetAuthenticationAgentRecord(string agentId);		
		OXPd.Service.Authentication.AuthenticationAgentRecord[] GetAuthenticationAgentRecords();		
		void RegisterAuthenticationAgent(OXPd.Service.Authentication.AuthenticationAgentRecord authenticationAgentRecord);		
		void ReleaseAuthenticationContext(string authenticationContextId);		
		string ReserveAuthenticationContext(string agentId);		
		void UnregisterAuthenticationAgent(string agentId);		
		OXPd.Common.Binding[] GetSupportedAgentBindings();
	}
}
