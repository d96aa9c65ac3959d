/*
 * Describes a stored client record keyed by an OID and a string Id, with host name, IP address,
 * activity and creation times, and a list of available devices that the operations add, remove or
 * clear by serial number.
 */
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB.Client
{
    public interface IClient
    {
        // Core Values
        OID Oid { get; }
        string Id { get; set; }
        string HostName { get; set; }

        string IpAddress { get; set; }

        List<IAvailableDevice> AvailableDevices { get; }

        DateTime LastActive { get; set; }

        DateTime Created { get; set; }

        // Operations
        bool AddAvailableDevice(string serialNumber);
        bool RemoveAvailableDevice(string serialNumber);
        void RemoveAllAvailableDevices();
    }
}
