using System;
using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Create an authorization proxy
    /// </summary>
    public class AuthorizationProxyFactory : ProxyFactory<IAuthorizationProxy>, IProxyFactory<IAuthorizationProxy>
    {
        /// <summary>
        /// Create an authorization proxy
        /// </summary>
        /// <param name="discoveryTree">The device discovery tree</param>
        /// <param name="hostname">The device's hostname or IP adress</param>
        /// <param name="username">The user name to authenticate as</param>
        /// <param name="adminPassword">The admin password or null</param>
        /// <returns>A proxy ready for use.</returns>
        public override IAuthorizationProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // The username is checked before discovery, so a null username fails even when the
            // service exists.
            if (username == null)
                throw new ArgumentNullException("username");

            IAuthorizationProxy proxy = null;

            string resourceType = "OXPd:Authorization";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01";

            // A null tree or an unmatched type and revision leaves proxy null and ends in the
            // service-not-found exception.
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    // A discovered feature without a resource URI means no SOAP endpoint and is
                    // refused.
                    if (feature.resourceUri != null)
                        proxy = new AuthorizationSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new System.NotSupportedException("AuthorizationRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);

            return proxy;
        }
    }
}
