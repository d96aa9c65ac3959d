/*
 * Request naming a finished job by server and job id for one monitor, alongside the members it
 * inherits from SmallBusinessBaseRequest.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class NewJobDoneRequest : SmallBusinessBaseRequest, IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }
        public string Server { get; set; }
        public string JobID { get; set; }

        #endregion
    }
}
