using System;
using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Create a certificate management proxy
    /// </summary>
    public class CertificateManagementProxyFactory : ProxyFactory<ICertificateManagementProxy>, IProxyFactory<ICertificateManagementProxy>
    {
        /// <summary>
        /// Create a certificate management proxy
        /// </summary>
        /// <param name="discoveryTree">The device discovery tree</param>
        /// <param name="hostname">The device's hostname or IP adress</param>
        /// <param name="username">The user name to authenticate as</param>
        /// <param name="adminPassword">The admin password or null</param>
        /// <returns>A proxy ready for use.</returns>
        public override ICertificateManagementProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // A null username is rejected first, before any discovery lookup.
            if (username == null)
                throw new ArgumentNullException("username");
            
            ICertificateManagementProxy proxy = null;

            string resourceType = "OXPd:CertificateManagement";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14";

            // No tree, or no feature matching this exact type and revision, gives the
            // service-not-found exception.
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    // A feature with no resource URI has no SOAP endpoint, so it raises
                    // NotSupportedException rather than service-not-found.
                    if (feature.resourceUri != null)
                        proxy = new CertificateManagementSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new System.NotSupportedException("CertificateManagementRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);

            return proxy;
        }
    }
}
