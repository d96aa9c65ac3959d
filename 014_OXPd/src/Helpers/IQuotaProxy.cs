/*
 * Quota calls for a proxy: a ProxyConfiguration is set and read back, and the supported agent
 * bindings can be fetched.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IQuotaProxy : IProxy
	{
		void SetConfiguration(OXPd.Service.Quota.ProxyConfiguration proxyConfiguration);		
		OXPd.Service.Quota.ProxyConfiguration GetConfiguration();		
		OXPd.Common.Binding[] GetSupportedAgentBindings();
	}
}
