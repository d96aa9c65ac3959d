/*
 * Response that carries a list of queue names, plus the usual error code and description. The list
 * starts empty and the description starts as an empty string.
 */
using quaravan.PmBridge.Misc;
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class GetQueueListResponse : IResponse
    {
        private List<string> queueList = new List<string>();
        private BridgeErrorCode errorCode;
        private string errorDesc = string.Empty;

        /// <summary>
        /// The setter replaces the list and also accepts null. Readers should not assume the
        /// initial empty list is still there.
        /// </summary>
        public List<string> QueueList
        {
            get { return this.queueList; }
            set { this.queueList = value; }
        }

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
