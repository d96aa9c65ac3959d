/*
 * Declares lookups by OID, name or target queue, a mobile service listing with a pattern and
 * paging, creation by name, and bulk deletions that return long values.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IMobileReleaseFactory
    {
        IMobileRelease FindByOID(OID oid);
        IMobileRelease FindByName(string name);
        IMobileRelease FindOneByTargetqueue(OID targetOid);
        List<IMobileRelease> GetAll();
        List<IMobileRelease> GetAllForMobileService(string pattern, int skip, int limit, bool userUsesBalance);
        IMobileRelease Create(string name);
        long Delete(List<OID> oids);
        long DeleteQueueIds(List<OID> oids);
    }
}
