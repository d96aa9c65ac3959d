/*
 * Finds, lists, adds and batch-deletes SNMP tables. Import creates a table from the same name and
 * description as Add. The whole collection is imported and exported by calls that take no
 * parameters.
 */
using quaravan.Core.DB;
using quaravan.ToolBox;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core;
namespace quaravan.Core.DB.SnmpTable {
    public interface ISnmpTableFactory {
        ISnmpTable FindByOID(OID oid);
        ISnmpTable FindByName(string name);
        List<ISnmpTable> GetAllSnmpTables();
        ISnmpTable Add(string name, string description);
        ISnmpTable Import(string name, string description);
        void ImportSnmpCollection();
        void ExportSnmpCollection();
        long Delete(List<OID> oids);

    }
}
