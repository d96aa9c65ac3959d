/*
 * Finds mail print sources by OID or name, lists them, and creates one from a name, protocol and
 * queue. Deletion goes by the sources' own OIDs, by user OIDs or by queue OIDs.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.MailPrint
{
    public interface IMailPrintFactory
    {
        IMailPrint FindByOID(OID oid);
        IMailPrint FindByName(string name);
        List<IMailPrint> GetAll();

        long Delete(List<OID> oids);
        long DeleteUserIds(List<OID> userOids);
        long DeleteQueueIds(List<OID> queueOids);

        IMailPrint Create(string name, MailPrintProtocol protocol, IQueue queue);
    }
}
