/*
 * Request that carries one event log entry for a monitor: the monitor id and server required by
 * IMonitorRequest, plus an event type, a job id and a description.
 */
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class MonitorEventLogRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }
        public EventType Type { get; set; }
        public string JobID { get; set; }
        public string Description { get; set; }

        #endregion
    }
}
