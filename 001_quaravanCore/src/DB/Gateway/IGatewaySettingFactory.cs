/*
 * Finds, default-creates, lists and batch-deletes gateway settings, and fetches the settings for a
 * given set of OIDs.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.Gateway
{
    public interface IGatewaySettingFactory
    {
        IGatewaySetting FindByOID(OID oid);
        IGatewaySetting CreateDefault();

        long Delete(List<OID> oids);
        List<IGatewaySetting> GetAll();

        List<IGatewaySetting> GetAllForOIDs(IEnumerable<OID> oids);
    }
}
