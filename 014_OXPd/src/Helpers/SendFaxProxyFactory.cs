using System;

using OXPd.Domain.ServiceDiscovery;

namespace OXPd.Helpers
{
    /// <summary>
    /// Utility class to create proxy based on  Discovery tree.
    /// </summary>
    public class SendFaxProxyFactory : ProxyFactory<ISendFaxProxy>
    {
        /// <summary>
        /// Creates a SendFax proxy based on the discovery tree entries, and proxy hostname, username and password.
        /// </summary>
        /// <param name="discoveryTree"> Discovery tree containing all supported features of the printer.</param>
        /// <param name="hostname"> The hostname(IP address/name+domain name) of the printer.</param>
        /// <param name="username"> Authorized user name to use for proxy authentication.</param>
        /// <param name="adminPassword">Admin Password.</param>
        /// <returns>Returns a SendFax proxy interface. Callers should check the returned object's type to discover transport.</returns>
        public override ISendFaxProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username,
            string adminPassword)
        {
            // Only username is validated; a null discovery tree is reported as
            // ServiceNotFoundInDiscoveryTreeException rather than ArgumentNullException.
            if (username == null)
                throw new ArgumentNullException("username");

            ISendFaxProxy proxy = null;

            // fill in the resourceType
            const string RESOURCE_TYPE = "OXPd:SendFax";
            // Only this exact SendFax revision counts as a match; an entry with the same type and
            // another revision is treated as absent.
            const string REVISION = "http://www.hp.com/schemas/imaging/OXPd/service/sendfax/2018/03/19";

            // check if the service is present in discovery tree.
            if (discoveryTree != null)
            {
                var supportedService = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(RESOURCE_TYPE,REVISION);
                if (supportedService != null)
                {
                    // An entry that has no resourceUri is not SOAP and has no proxy here, so it
                    // fails with NotSupportedException.
                    if (supportedService.resourceUri != null) // implies a soap proxy
                    {
                        proxy = new SendFaxSoapProxy(hostname, username, adminPassword, supportedService.resourceUri);
                    }
                    else
                        throw new NotSupportedException("SendFaxRestProxy is not supported");
                }
            }
            // This is reached when the tree is null or has no matching entry.
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(RESOURCE_TYPE,REVISION);

            return proxy;
        }
    }
}
