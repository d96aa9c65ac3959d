/*
 * Declares monitor lookups by OID, IP or host name, creation, deletion, and two patch calls that
 * move to or from small business mode.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IMonitorFactory
    {
        string LocalHostIp { get; }
        IMonitor FindByOID(OID oid);
        IMonitor FindByIP(string ip);
        IMonitor FindByHostName(string hostname);
        List<IMonitor> GetAll();
        List<IMonitor> GetAllByIpAddress(string ipAddress);
        IMonitor PatchMoveToSmallBusiness();
        IMonitor PatchMoveFromSmallBusiness();
        /// <summary>
        /// oid defaults to null, so a call with three arguments gives no OID.
        /// </summary>
        IMonitor Create(string serverName, string ip, int port, string oid = null);
        void Delete(OID oid);
    }
}
