/*
 * Request that sets an integer HpJobID for a job, given with the device IP, a MoneyMode flag and
 * the monitor id and server. HpJobID is 0 and MoneyMode false when unset.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class SetHpJobIdRequest : IMonitorRequest
    {
        #region Properties

        public string MonitorOid { get; set; }

        public string Server { get; set; }

        public string JobId { get; set; }

        public int HpJobID { get; set; }

        public string DeviceIp { get; set; }

        public bool MoneyMode { get; set; }

        #endregion
    }
}
