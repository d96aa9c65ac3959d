/*
 * Describes a stored gateway record: OID, string Id, host name, IP address, and last-active and
 * creation times.
 */
using System;

namespace quaravan.Core.DB.Gateway
{
    public interface IGateway
    {
        // Core Values
        OID Oid { get; }
        string Id { get; set; }
        string HostName { get; set; }

        string IpAddress { get; set; }

        DateTime LastActive { get; set; }

        DateTime Created { get; set; }
    }
}
