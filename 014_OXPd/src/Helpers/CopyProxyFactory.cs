using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Create a copy proxy.
    /// </summary>
    public class CopyProxyFactory : ProxyFactory<ICopyProxy>, IProxyFactory<ICopyProxy>
    {
        /// <summary>
        /// Create a copy proxy
        /// </summary>
        /// <param name="discoveryTree">The device discovery tree</param>
        /// <param name="hostname">The device's hostname or IP adress</param>
        /// <param name="username">The user name to authenticate as</param>
        /// <param name="adminPassword">The admin password or null</param>
        /// <returns>A proxy ready for use.</returns>
        public override ICopyProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // A null username throws before the discovery tree is consulted.
            if (username == null)
                throw new System.ArgumentNullException("username");
            
            ICopyProxy proxy = null;

            string resourceType = "OXPd:Copy";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04";

            // A null tree, or no feature for this exact type and revision, leaves proxy null and
            // throws service-not-found.
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    // A matched feature with a null resource URI throws NotSupportedException
                    // instead.
                    if (feature.resourceUri != null)
                        proxy = new CopySoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new System.NotSupportedException("CopyRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);

            return proxy;
        }
    }
}
