/*
 * Response to the remove-hidden request, holding an Ok flag and the IResponse error state. An
 * unset instance has Ok false, ErrorCode BridgeErrorCode.None and an empty ErrorDescription.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class RemoveHiddenAndPrintEbxDirectResponse : IResponse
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
