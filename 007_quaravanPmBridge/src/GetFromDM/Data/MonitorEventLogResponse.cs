/*
 * Response to a monitor event log request that carries only the error state IResponse requires.
 * The code starts as BridgeErrorCode.None and the description as an empty string, so an unset
 * response reads as no error.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class MonitorEventLogResponse : IResponse
    {
        #region Members

        private BridgeErrorCode errorCode = BridgeErrorCode.None;
        private string errorDesc = string.Empty;

        #endregion

        #region Properties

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
