/*
 * Collects IPP devices found by a search in a ConcurrentBag, so several threads can add results at
 * once. Each entry holds a name, IP, IPP URL and SNMP brand.
 */
using System.Collections.Concurrent;
using quaravan.ToolBox.Misc;
namespace quaravan.Core.Util
{
    public class SearchIppDevices
    {
        public ConcurrentBag<IppDevice> Devices = new ConcurrentBag<IppDevice>();

        public class IppDevice
        {
            public string Name { get; set; }
            public string Ip { get; set; }
            public string IppUrl { get; set; }
            public SnmpDeviceBrand SnmpDeviceBrand { get; set; }
        }
    }
}
