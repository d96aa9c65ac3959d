using System;

using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Utility class to create proxy based on  Discovery tree.
    /// </summary>
    public class DeviceInfoProxyFactory : ProxyFactory<IDeviceInfoProxy>
    {
        /// <summary>
        /// Creates a DeviceInfo proxy based on the discovery tree entries, and proxy hostname, username and password.
        /// </summary>
        /// <param name="discoveryTree"> Discovery tree containing all supported features of the printer.</param>
        /// <param name="hostname"> The hostname(IP address/name+domain name) of the printer.</param>
        /// <param name="username"> Authorized user name to use for proxy authentication.</param>
        /// <param name="adminPassword">Admin Password.</param>
        /// <returns>Returns a DeviceInfo proxy interface. Callers should check the returned object's type to discover transport.</returns>
        public override IDeviceInfoProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username,
            string adminPassword)
        {
            // Only username is checked; hostname, adminPassword and a null discovery tree get no
            // check here, and a null tree ends in ServiceNotFoundInDiscoveryTreeException.
            if (username == null)
                throw new ArgumentNullException("username");

            IDeviceInfoProxy proxy = null;

            // fill in the resourceType
            const string RESOURCE_TYPE = "OXPd:DeviceInfo";
            // The match needs both the resource type and this exact revision, so a device that
            // advertises only another DeviceInfo revision is reported as not found.
            const string REVISION = "http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01";

            // check if the service is present in discovery tree.
            if (discoveryTree != null)
            {
                var supportedService = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(RESOURCE_TYPE,REVISION);
                if (supportedService != null)
                {
                    // A null resourceUri marks a non-SOAP entry, and that transport has no
                    // implementation, so it throws instead of falling through to the not-found
                    // error.
                    if (supportedService.resourceUri != null) // implies a soap proxy
                    {
                        proxy = new DeviceInfoSoapProxy(hostname, username, adminPassword,
                                                        supportedService.resourceUri);
                    }
                    else
                        throw new NotSupportedException("DeviceInfoRestProxy is not supported");
                }
            }
            // This covers both a null tree and a missing entry.
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(RESOURCE_TYPE,REVISION);

            return proxy;
        }
    }
}
