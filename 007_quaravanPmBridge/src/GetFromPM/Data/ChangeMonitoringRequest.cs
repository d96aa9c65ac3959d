/*
 * Request that carries a list of queues to monitor, each with a name, a queue type and a raw-print
 * flag.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    /// <summary>
    /// PM is going to change monitor settings
    /// </summary>
    public sealed class ChangeMonitoringRequest : IRequest
    {
        public class Queue
        {
            public string Name { get; set; }
            public QueueType Type { get; set; }
            public bool RawPrint { get; set; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add queues directly.
        /// </summary>
        public List<Queue> Queues = new List<Queue>();
    }
}
