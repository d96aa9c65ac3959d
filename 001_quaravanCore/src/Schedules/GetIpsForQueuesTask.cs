/*
 * Resolves and stores IP addresses for direct print queues in two phases. First, every direct
 * queue that holds an SNMP-supplied address has that address moved into its fixed IP field, the
 * SNMP field cleared and auto-detection switched off. Then, for each monitor, the queues that the
 * database marks as needing an IP are sent to that monitor's printer manager, and the returned
 * addresses are written back by position. Each phase, and each monitor, has its own exception
 * handler, so a failure is logged and the remaining work still runs.
 */
using System;

using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal class GetIpsForQueuesTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                foreach (IQueue queue in DataBase.QueueFactory.GetAllForType(QueueType.Direct))
                {
                    // Queues whose SNMP address is null or empty are left unchanged, and their
                    // auto-detection setting stays as it was.
                    if (!string.IsNullOrEmpty(queue.DirectOrNull.SnmpIpAddress))
                    {
                        queue.DirectOrNull.IpAddress = queue.DirectOrNull.SnmpIpAddress;
                        queue.DirectOrNull.SnmpIpAddress = string.Empty;
                        queue.DirectOrNull.AutoDetectIp = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
            foreach (IMonitor monitor in DataBase.MonitorFactory.GetAll())
            {
                try
                {
                    var allDirectQueuesToGetIps = DataBase.QueueFactory.GetAllDirectQueuesToGetIps(monitor.Oid);
                    if (allDirectQueuesToGetIps.Count > 0)
                    {
                        Logger.System().Info(
                            $"Getting IPs for {allDirectQueuesToGetIps.Count} queues from monitor {monitor.HostName} {monitor.IpAddress}");
                        PrinterManagerConnector manager = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                        // The loop below reads foundIps by the same index, so the result must have
                        // at least as many entries as the queue list passed in, in the same order.
                        var foundIps = manager.GetIpsForQueues(allDirectQueuesToGetIps);
                        for (int queueIndex = 0; queueIndex < allDirectQueuesToGetIps.Count; queueIndex++)
                        {
                            IQueue queue = allDirectQueuesToGetIps[queueIndex];
                            queue.DirectOrNull.IpAddress = foundIps[queueIndex];
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.System().Error($"Error while getting IPs for queues for monitor {monitor.HostName} {monitor.IpAddress} Exception: {e}");
                }
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
