/*
 * Describes a client setting record that owns a list of client queues. AddClientQueue builds an
 * entry from a queue OID, name, driver and port, and removal goes by queue OID or clears all.
 */
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB.Client
{
    public interface IClientSetting
    {
        // Core Values
        OID Oid { get; }
        List<IClientQueue> Queues { get; }
        DateTime Created { get; set; }

        string Identifier { get; set; }
        Guid UpgradeCode { get; set; }
        string Version { get; set; }

        // Operations
        bool AddClientQueue(OID queueOid, string queueName, string printerDriver, int port);
        bool RemoveClientQueue(OID queueOid);
        void RemoveAllClientQueues();
    }
}
