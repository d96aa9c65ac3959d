using quaravan.ToolBox.Common;
using static quaravan.ToolBox.Common.DeepPclXlParser;

namespace quaravan.ToolBox.Cloud
{
    /// <summary>
    /// Definition of a cloud protocol for our cloud components. Used for:<Br />
    ///    - PrintJobAnalyzerService in all our instances<br />
    /// </summary>
    public class PJACloudProtocol
    {
        /// <summary>
        /// Create a CloudRequest that can be used in PJA requests (ctor only for JSON serialization).
        /// </summary>
        public PJACloudProtocol()
        {
            // Nothing.
        }

        /// <summary>
        /// Request for Deep Job Analysis. Sent by a Desktop requesting the Cloud to perform the analysis and return a PJAnalysis object.
        /// Streams the PJA except for the file. The file must be streamed separately.
        /// </summary>
        public class DeepJobAnalyzeRequest : CloudHeader
        {
            /// <summary>
            /// Left null when the request carries no end customer.
            /// </summary>
            public string EndCustomerId = null;

            /// <summary>
            /// Options handed to the deep PCL XL parser for this analysis.
            /// </summary>
            public ParsingParameters ParsingParameters;
        }

        /// <summary>
        /// Response from Deep Job Analysis. Sent by the Cloud to the Desktop that requested the analysis.
        /// </summary>
        public class DeepJobAnalyzeResponse : CloudHeader
        {
            /// <summary>
            /// The analysis result.
            /// </summary>
            public PJAnalysis PJAnalysis;

            /// <summary>
            /// Time spent on the analysis; the unit is set by the sender.
            /// </summary>
            public long AnalyzeTime;

            /// <summary>
            /// Identifies the instance that ran the analysis, so a response can be traced to its
            /// pod.
            /// </summary>
            public string PodIdentifier;
        }
    }
}
