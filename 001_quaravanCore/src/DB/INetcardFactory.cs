/*
 * Declares netcard lookups, card profile queries and bulk changes, creation from an IP and a
 * description, deletion, and removal of target queues by queue OID.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface INetcardFactory
    {
        INetcard FindByOID(OID oid);
        INetcard FindByIp(string ip);
        INetcard FindOneByTargetqueue(OID targetOid);
        List<INetcard> GetAll();
        List<INetcard> GetAllUsingCardProfile(ICardProfile profile);
        /// <summary>
        /// execUser names who performs the change, and the call returns a long.
        /// </summary>
        long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile);
        INetcard Create(string ip, string description);
        long Delete(List<OID> oids);
        long DeleteQueueIds(List<OID> oids);
        void RemoveTargetQueueFrom(List<OID> queueOids);
    }
}
