/*
 * Describes a named mobile release entry that maps a list of virtual queue OIDs to one target
 * queue. Both lists are changed through its two methods, since their properties have no setters.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IMobileRelease
    {
        // Public
        OID Oid { get; }
        string Name { get; set; }
        List<OID> Virtualqueues { get; }
        OID Targetqueue { get; }
        DateTime Created { get; }

        // Methods
        void SetTargetQueue(IQueue queue);
        void UpdateVirtualQueues(List<OID> virtualqueuesOids);
    }
}
