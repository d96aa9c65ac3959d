/*
 * Builds a proxy of type T from a discovery tree and a hostname. The overloads drop username, then
 * adminPassword. T is unconstrained, so it need not implement IProxy.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	using System.Xml.Schema;
	using OXPd.Domain.ServiceDiscovery;
	
	
	public interface IProxyFactory<T>
	{
		T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword);		
		T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string adminPassword);		
		T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname);
	}
}
