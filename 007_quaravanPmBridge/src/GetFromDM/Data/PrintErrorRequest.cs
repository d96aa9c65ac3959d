/*
 * Request reporting a print error for one job, with the monitor id, server, job id and a reason
 * text, plus the members inherited from SmallBusinessBaseRequest.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class PrintErrorRequest : SmallBusinessBaseRequest, IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }
        public string JobID { get; set; }
        public string Reason { get; set; }

        #endregion
    }
}
