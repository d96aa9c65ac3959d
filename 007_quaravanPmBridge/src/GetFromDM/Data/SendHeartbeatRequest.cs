/*
 * Heartbeat request carrying only the two IMonitorRequest members, the monitor id and the server.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class SendHeartbeatRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }

        #endregion
    }
}
