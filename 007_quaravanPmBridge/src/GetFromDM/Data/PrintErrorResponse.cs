/*
 * Response to a print-error request with a single Delete flag and IResponse's error state. Delete
 * defaults to false, the error code to BridgeErrorCode.None and the description to an empty
 * string.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class PrintErrorResponse : IResponse
    {
        #region Members

        private BridgeErrorCode errorCode = BridgeErrorCode.None;
        private string errorDesc = string.Empty;

        #endregion

        #region Properties

        public bool Delete { get; set; }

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
