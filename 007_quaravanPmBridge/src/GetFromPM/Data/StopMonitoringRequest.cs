/*
 * Request that names the queues to stop monitoring. Unlike the change request, each queue entry
 * carries only its name.
 */
using quaravan.PmBridge.Misc;
using System.Collections.Generic;

namespace quaravan.PmBridge.GetFromPM.Data
{
    /// <summary>
    /// PM is going to change monitor settings
    /// </summary>
    public sealed class StopMonitoringRequest : IRequest
    {
        public class Queue
        {
            public string Name { get; set; }
        }

        public List<Queue> Queues = new List<Queue>();
    }
}
