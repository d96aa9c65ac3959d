/*
 * Request for one job, given by monitor id, server and job id, with a PrintEbxDirect flag that is
 * false unless the caller sets it.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class RemoveHiddenAndPrintEbxDirectRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }

        public string JobID { get; set; }
        public bool PrintEbxDirect { get; set; }

        #endregion
    }
}
