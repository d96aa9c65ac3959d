using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Create an authentication proxy
    /// </summary>
    public class AuthenticationProxyFactory : ProxyFactory<IAuthenticationProxy>, IProxyFactory<IAuthenticationProxy>
    {
        /// <summary>
        /// Create an authentication proxy
        /// </summary>
        /// <param name="discoveryTree">The device discovery tree</param>
        /// <param name="hostname">The device's hostname or IP adress</param>
        /// <param name="username">The user name to authenticate as</param>
        /// <param name="adminPassword">The admin password or null</param>
        /// <returns>A proxy ready for use.</returns>
        public override IAuthenticationProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // A null username is rejected before discovery is consulted, so it fails even when the
            // service is present.
            if (username == null)
                throw new System.ArgumentNullException("username");
            
            IAuthenticationProxy proxy = null;

            string resourceType = "OXPd:Authentication";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01";

            // With a null tree, or no feature matching both resource type and revision, proxy
            // stays null and the service-not-found exception follows.
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    // A feature with no SOAP resource URI is refused outright rather than treated
                    // as absent.
                    if (feature.resourceUri != null)
                        proxy = new AuthenticationSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new System.NotSupportedException("AuthenticationRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);

            return proxy;
        }
    }
}
