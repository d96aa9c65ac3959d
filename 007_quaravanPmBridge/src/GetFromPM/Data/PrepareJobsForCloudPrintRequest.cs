/*
 * Request for OnPrepareJobsForCloudPrint carrying ReleaseJobInfo entries, starting empty, plus the
 * SmallBusinessBaseRequest fields that GetResponse reads.
 */
using System.Collections.Generic;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class PrepareJobsForCloudPrintRequest : SmallBusinessBaseRequest, IRequest
	{
		public List<ReleaseJobInfo> Jobs = new List<ReleaseJobInfo>();
	}
}
