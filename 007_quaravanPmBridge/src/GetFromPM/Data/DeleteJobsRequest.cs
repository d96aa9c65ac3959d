/*
 * Request for OnDeleteJobs whose base type lets GetResponse set SmallBusiness.StaticUid; IDs
 * starts as an empty list.
 */
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class DeleteJobsRequest : SmallBusinessBaseRequest, IRequest
	{
		public List<string> IDs = new List<string>();
	}
}
