/*
 * Finds gateways by OID, gateway id or IP address, creates one from an id and host name, lists
 * all, and deletes them by OID list.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.Gateway
{
    public interface IGatewayFactory
    {
        IGateway FindByOID(OID oid);
        IGateway FindByGatewayId(string gatewayId);
        IGateway FindByIpAddress(string ipAddress);

        IGateway Create(string gatewayId, string hostName);

        long Delete(List<OID> oids);
        List<IGateway> GetAll();
    }
}
