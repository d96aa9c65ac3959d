/*
 * Response to a job-done request, holding a single Ok flag plus IResponse's error state. Ok
 * defaults to false, while the error code starts as BridgeErrorCode.None and the description as an
 * empty string.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class NewJobDoneResponse : IResponse
    {
        #region Members

        private BridgeErrorCode errorCode = BridgeErrorCode.None;
        private string errorDesc = string.Empty;

        #endregion

        #region Properties

        public bool Ok { get; set; }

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
