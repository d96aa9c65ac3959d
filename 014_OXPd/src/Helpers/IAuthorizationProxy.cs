/*
 * Authorization calls for a proxy. A ProxyConfiguration is written with SetConfiguration and read
 * with GetConfiguration, and permissions and sign-in methods are fetched per languageCode string.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IAuthorizationProxy : IProxy
	{
		void SetConfiguration(OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration);		
		OXPd.Service.Authorization.ProxyConfiguration GetConfiguration();		
		OXPd.Service.Authorization.Permission[] GetPermissions(string languageCode);		
		OXPd.Service.Authorization.SignInMethod[] GetSignInMethods(string languageCode);		
		OXPd.Common.Binding[] GetSupportedAgentBindings();
	}
}
