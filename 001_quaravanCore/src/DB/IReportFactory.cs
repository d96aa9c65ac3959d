/*
 * Declares lookup, creation and deletion for reports. DeepCopy builds a new report from an
 * existing one under a new name. Delete takes an OID list and returns a long.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
namespace quaravan.Core.DB
{
    /// <see cref="IReport"/>
    public interface IReportFactory
    {
        IReport FindByOID(OID oid);
        IReport FindOneByName(string name);
        List<IReport> GetAll();
        long Delete(List<OID> oids);
        void CreateDefaults();
        IReport Create(string name, bool isDetailed);
        IReport CreateTransactionReport();
        IReport DeepCopy(IReport originalReport, string newName);
    }
}
