/*
 * Request naming, by monitor id, server and job id, the job that is ready to print Ebx direct.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class ReadyToPrintEbxDirectRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }
        public string JobID { get; set; }

        #endregion
    }
}
