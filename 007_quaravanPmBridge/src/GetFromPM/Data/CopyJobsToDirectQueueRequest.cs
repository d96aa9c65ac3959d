/*
 * Request for OnCopyJobsToDirectQueue: a queue name plus jobs, each pairing a file name with a new
 * document name.
 */
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class CopyJobsToDirectQueueRequest : Misc.IRequest
	{
		public string QueueName { get; set; }
		public List<Job> Jobs { get; set; }

		public sealed class Job
		{
			public string FileName { get; set; }
			public string NewDocumentName { get; set; }
		}
	}
}
