// Stand-in for the Zeroconf library (multicast DNS service discovery, not served here): the
// members the PrinterManager's IPP printer search calls. The workplace allows no traffic to
// multicast groups, so the browse finds no host: it waits the scan time and answers an empty list.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zeroconf
{
    public interface IService
    {
        int Port { get; }
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
    }

    public interface IZeroconfHost
    {
        string IPAddress { get; }
        string DisplayName { get; }
        IReadOnlyDictionary<string, IService> Services { get; }
    }

    public static class ZeroconfResolver
    {
        /// <summary>Hosts announcing the service type (e.g. "_ipp._tcp.local.") within scanTime.</summary>
        public static async Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime)
        {
            if (string.IsNullOrEmpty(protocol))
                throw new ArgumentNullException(nameof(protocol));
            await Task.Delay(scanTime);
            return new List<IZeroconfHost>();
        }
    }
}
