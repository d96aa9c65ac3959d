/*
 * Finds, creates with defaults, lists and batch-deletes client settings. DeleteQueueIds takes
 * queue OIDs, which are separate from the setting OIDs that Delete takes.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.Client
{
    public interface IClientSettingFactory
    {
        IClientSetting FindByOID(OID oid);
        IClientSetting CreateDefault();

        long Delete(List<OID> oids);
        List<IClientSetting> GetAll();

        List<IClientSetting> GetAllForOIDs(IEnumerable<OID> oids);
        long DeleteQueueIds(List<OID> queuesOids);
    }
}
