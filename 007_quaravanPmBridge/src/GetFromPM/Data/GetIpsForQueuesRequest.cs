/*
 * Request for OnGetIpsForQueues listing queues by name, IPP flag and IPP URL; Queues starts empty.
 */
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetIpsForQueuesRequest : Misc.IRequest
	{
		public List<Queue> Queues = new List<Queue>();

		public class Queue
		{
			public string Name { get; set; }
			public bool IppPrint { get; set; }
			public string IppUrl { get; set; }
		}
	}
}
