/*
 * Finds, lists, adds and deletes price tables, with deletion taking a batch of OIDs and returning
 * a long. CreateDefault and GetDefault handle a default table, which the queue and device lookups
 * name as their fallback.
 */
using quaravan.Core.DB;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
namespace quaravan.Core.DB.PriceTable {
    public interface IPriceTableFactory {
        IPriceTable FindByOID(OID oid);
        IPriceTable FindByName(string name);
        List<IPriceTable> GetAllPriceTables();
        IPriceTable Add(string name, string description);
        long Delete(List<OID> oids);
        void CreateDefault();
        IPriceTable GetDefault();
        IPriceTable GetForQueueOrDefault(IQueue queue);
        IPriceTable GetForDeviceOrDefault(IDevice device);
    }
}
