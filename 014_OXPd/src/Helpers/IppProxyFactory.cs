/*
 * Creates an IIppProxy by finding the IPP print service in an OXPd discovery tree and pairing its
 * resource URI with the caller's hostname. username must not be null but is otherwise unused, and
 * adminPassword is not passed to the proxy. A null tree, an unmatched feature or a null resource
 * URI throws ServiceNotFoundInDiscoveryTreeException, so null is never returned.
 */
using System;

namespace OXPd.Helpers
{
    /// <summary>
    /// A class to create IPP proxies using the OXPd Service Discovery framework.
    /// </summary>
    public class IppProxyFactory : ProxyFactory<IIppProxy>
    {
        #region IProxyFactory Members

        public override IIppProxy CreateProxy(OXPd.Domain.ServiceDiscovery.OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            if (username == null)
            {
                throw new ArgumentNullException("username");
            }

            // Try to locate an IPP service
            IIppProxy proxy = null;
            string resourceType = "pwg:hpIPPPrint";
            string resourceRev = "http://www.pwg.org/ipp/2.0";
            if (discoveryTree != null)
            {
                OXPd.Domain.ServiceDiscovery.DiscoveredFeature foundFeature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, resourceRev);
                if (foundFeature != null && foundFeature.resourceUri != null)
                {
                    // The feature's resourceUri becomes the proxy's ippPath and is appended to
                    // hostname as it stands.
                    proxy = new IppProxy(hostname, foundFeature.resourceUri);
                }
            }

            if (proxy == null)
            {
                throw new OXPd.Domain.ServiceDiscovery.ServiceNotFoundInDiscoveryTreeException(resourceType, resourceRev);
            }

            return proxy;
        }

        #endregion
    }
}
