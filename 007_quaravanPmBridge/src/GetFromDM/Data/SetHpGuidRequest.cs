/*
 * Request that sets an HpGuid string for a job, given with the device IP, a MoneyMode flag and the
 * monitor id and server. MoneyMode is false unless set.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class SetHpGuidRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }

        public string JobId { get; set; }

        public string HpGuid { get; set; }

        public string DeviceIp { get; set; }

        public bool MoneyMode { get; set; }

        #endregion
    }
}
