/*
 * Request that carries the list of job descriptors to be released.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    /// <summary>
    /// this instructs pm-bridge to release the print jobs which are identified
    /// by the transmitted parameters.
    /// </summary>
    public sealed class ReleaseJobsRequest : IRequest
    {
        /// <summary>
        /// Starts as an empty list, so callers can add jobs without creating the list.
        /// </summary>
        public List<ReleaseJobInfo> Jobs = new List<ReleaseJobInfo>();
    }
}
