/*
 * Response to a new-job event: the job id, a set of boolean flags, three string targets and
 * IResponse's error state. A response built without setting them has every flag false, every
 * target null and no error.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class NewJobEventResponse : IResponse
    {
        #region Members

        public string JobID { get; set; }
        public bool Delete { get; set; }
        public bool DirectPrintOk { get; set; }
        public bool DirectPrintPopup { get; set; }
        public string MoveToVirtualJobId { get; set; }
        public string MoveToDirectQueue { get; set; }
        public string EbxDirectPopupJobID { get; set; }
        public bool SnmpAccounting { get; set; }
        public bool RemoveHidden { get; set; }
        public bool PrintEbxDirect { get; set; }
        public bool DirectRawOrIppPrint { get; set; }
        public bool InstantPrint { get; set; }

        /// <summary>
        /// These backing fields start with no-error values, BridgeErrorCode.None and an empty
        /// string, unlike the auto-properties above, which default to false or null.
        /// </summary>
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
