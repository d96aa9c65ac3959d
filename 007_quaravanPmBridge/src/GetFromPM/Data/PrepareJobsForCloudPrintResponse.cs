/*
 * Reply from OnPrepareJobsForCloudPrint made of seven separate lists, all initially empty, for
 * URLs, copy counts, drawers, paper sizes, paper types, scaling types and document names with job
 * IDs; the type itself keeps no link between their lengths, and the error description starts as an
 * empty string.
 */
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class PrepareJobsForCloudPrintResponse : IResponse
	{
		BridgeErrorCode errorCode;
		public BridgeErrorCode ErrorCode
		{
			get { return errorCode; }
			set { errorCode = value; }
		}

		string errorDesc = string.Empty;
		public string ErrorDescription
		{
			get { return errorDesc; }
			set { errorDesc = value; }
		}

		public List<string> Urls = new List<string>();
		public List<int> Copies = new List<int>();
		public List<string> SetDrawers = new List<string>();
		public List<string> SetPaperSizes = new List<string>();
		public List<string> SetPaperTypes = new List<string>();
		public List<string> SetScalingTypes = new List<string>();
		public List<string> DocumentNamesWithJobId = new List<string>();
	}
}
