/*
 * Queue list request that derives from SmallBusinessBaseRequest. The bridge's send path therefore
 * stamps the small-business uid onto it when sending from a host flagged that way.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class UpdateIppQueuesRequest : SmallBusinessBaseRequest
    {
        public class Queue
        {
            public string Name { get; set; }
            public QueueType Type { get; set; }
        }

        public List<Queue> Queues = new List<Queue>();
    }
}
