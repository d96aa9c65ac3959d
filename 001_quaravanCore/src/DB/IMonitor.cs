/*
 * Describes a monitor server with host name, IP address, plain, IPP and IPPS ports, an external
 * host name and a settable last heartbeat time.
 */
using System;

namespace quaravan.Core.DB
{
    public interface IMonitor
    {
        // Public
        OID Oid { get; }
        string HostName { get; set; }
        string IpAddress { get; set; }
        int Port { get; set; }
        int IppPort { get; set; }
        int IppsPort { get; set; }
        string ExternalHostName { get; set; }
        DateTime LastHeartBeat { get; set; }
        DateTime Created { get; }
    }
}
