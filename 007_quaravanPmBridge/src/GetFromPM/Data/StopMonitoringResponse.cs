/*
 * Response with no payload of its own. Only the error code and description report the outcome, and
 * the description starts as an empty string rather than null.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class StopMonitoringResponse : IResponse
    {
        private BridgeErrorCode errorCode;
        private string errorDesc = string.Empty;

        #region IResponse Members

        public BridgeErrorCode ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        public string ErrorDescription
        {
            get { return this.errorDesc; }
            set { this.errorDesc = value; }
        }

        #endregion
    }
}
