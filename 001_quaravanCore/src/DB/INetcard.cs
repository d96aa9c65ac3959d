/*
 * Describes a netcard known by its IP address and linked to a card profile. It maps virtual queue
 * OIDs to a target queue, and both are changed through its two methods.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface INetcard
    {
        // Public
        OID Oid { get; }
        string IpAddress { get; }
        string Description { get; set; }
        OID CardProfileID { get; set; }
        List<OID> Virtualqueues { get; }
        OID Targetqueue { get; }
        DateTime Created { get; }

        // Methods
        void SetTargetQueue(IQueue queue);
        void UpdateVirtualQueues(List<OID> virtualqueuesOids);
    }
}
