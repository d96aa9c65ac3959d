/*
 * Request that reports a new print job for a monitor and server, with the job's details in a
 * PrintJobInfo and the members inherited from SmallBusinessBaseRequest.
 */
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class NewJobEventRequest : SmallBusinessBaseRequest, IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }

        public PrintJobInfo JobInfo { get; set; }

        #endregion
    }
}
