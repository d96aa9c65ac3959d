/*
 * Carries the answer to a request for the printers a monitor should watch. It holds connection
 * settings, optional small-business host data and a list of queues, each with a name, a queue type
 * and a raw-print flag. The error fields start as BridgeErrorCode.None and an empty string, so a
 * response built without setting them reads as no error.
 */
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromDM.Data
{
    public sealed class GetMonitoringPrinterListResponse : IResponse
    {
        public class Queue
        {
            public string Name { get; set; }
            public QueueType Type { get; set; }
            public bool RawPrint { get; set; }
        }

        #region Members

        public string MonitorOid { get; set; }
        public bool LocalCloudMode { get; set; }
        public string CloudManagerUrl { get; set; }
        public string Uid { get; set; }
        public bool UseSsl { get; set; }
        public string BaseUrl { get; set; }
        public bool IsSmallBusinessHost { get; set; }
        public string SmallBusinessHostTimeZone { get; set; }
        public List<StartupInfoData> SmallBusinessDatas { get; set; }

        /// <summary>
        /// Queues is a public field rather than a property, and it is initialised to an empty list
        /// so callers can add to it or enumerate it without a null check. The auto-properties above
        /// stay null or false until they are set.
        /// </summary>
        public List<Queue> Queues = new List<Queue>();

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
