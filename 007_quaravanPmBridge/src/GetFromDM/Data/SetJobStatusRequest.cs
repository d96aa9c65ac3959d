/*
 * Request that sets a job's status. It carries the job id, a PrintJobStatus value and a last-error
 * text along with the monitor id and server, and it also inherits SmallBusinessBaseRequest's
 * members.
 */
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class SetJobStatusRequest : SmallBusinessBaseRequest, IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }
        public string JobId { get; set; }
        public string LastError { get; set; }
        public PrintJobStatus Status { get; set; }

        #endregion
    }
}
