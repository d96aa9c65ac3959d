/*
 * Describes a gateway setting record: its OID, creation time, identifier, upgrade code Guid and
 * version string.
 */
using System;

namespace quaravan.Core.DB.Gateway
{
    public interface IGatewaySetting
    {
        // Core Values
        OID Oid { get; }
        DateTime Created { get; set; }

        string Identifier { get; set; }
        Guid UpgradeCode { get; set; }
        string Version { get; set; }
    }
}
