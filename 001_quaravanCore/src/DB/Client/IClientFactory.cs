/*
 * Looks up client records by OID, client id or IP address, creates one from an id and host name,
 * lists all, and deletes them by OID list.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.Client
{
    public interface IClientFactory
    {
        IClient FindByOID(OID oid);
        IClient FindByClientId(string clientId);
        IClient FindByIpAddress(string ipAddress);

        IClient Create(string clientId, string hostName);

        long Delete(List<OID> oids);
        List<IClient> GetAll();
    }
}
