/*
 * Lists and releases a user's held jobs for a network card. GetJobs reads the jobs from the card's
 * virtual queues. ReleaseJobs creates a print object for each job aimed at the card's target queue
 * and groups the jobs by their source monitor's PrinterManager endpoint. Depending on the target
 * queue's type, each group is then sent to that PrinterManager or printed on the target device
 * through Printing.
 */
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.Util
{
    internal sealed class NetcardPrinting
    {
        private INetcard netcard;
        private IUser user;

        public NetcardPrinting(INetcard netcard, IUser user)
        {
            this.netcard = netcard;
            this.user = user;
        }

        /// <summary>
        /// Fetches only this user's jobs on the netcard's virtual queues. The result is filtered by
        /// hideColor and the user's PopupMandatory setting and sorted by the user's Ewb job list
        /// order.
        /// </summary>
        public List<IJob> GetJobs(bool hideColor)
        {
            return DataBase.JobFactory.GetAllForUserAndQueues(user.Oid, netcard.Virtualqueues, 0, 0, hideColor, false, user.PopupMandatory, user.Ewb.JoblistSort);
        }

        public void ReleaseJobs(List<IJob> jobs)
        {
            // One target queue, read from the netcard, is used for every job and every group in
            // this release.
            IQueue targetQueue = DataBase.QueueFactory.FindByOID(netcard.Targetqueue);

            Dictionary<string, List<IJob>> jobMap = new Dictionary<string, List<IJob>>();

            foreach (IJob job in jobs)
            {
                // Jobs without a found queue are skipped silently. Jobs whose monitor is missing
                // are logged and skipped, and neither kind gets a print object.
                IQueue offlineQueue = DataBase.QueueFactory.FindByOID(job.QueueId);
                if (offlineQueue != null)
                {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(offlineQueue.MonitorID);
                    if (monitor != null)
                    {
                        // The print object is created before grouping, for jobs that have both a
                        // queue and a monitor. Its file name is the job id plus .IPP for IPP jobs
                        // or .SPL otherwise, so job 42 becomes 42.SPL.
                        job.CreatePrintObject(targetQueue, user).FileName = (job.IsIpp ? job.JobId + ".IPP" : job.JobId + ".SPL");
                        if (jobMap.ContainsKey(monitor.IpAddress + "\u0004" + monitor.Port))
                        {
                            jobMap[monitor.IpAddress + "\u0004" + monitor.Port].Add(job);
                        }
                        else
                        {
                            List<IJob> jobList = new List<IJob>();
                            jobList.Add(job);
                            jobMap.Add(monitor.IpAddress + "\u0004" + monitor.Port, jobList);
                        }
                    }
                    else
                    {
                        Logger.General().Error(netcard.IpAddress, "Can't find queue for job {0}", new object[] { job.JobId });
                    }
                }
            }

            foreach (KeyValuePair<string, List<IJob>> pair in jobMap)
            {
                string address = pair.Key;
                List<IJob> jobList = pair.Value;
                // Direct and follow targets are handed to the source monitor's PrinterManager.
                // EbxDirect targets with a device are released through Printing. Other types release
                // nothing.
                if (targetQueue.Type == QueueType.Direct || targetQueue.Type == QueueType.IppDirect)
                {
                    string[] array = address.Split('\u0004');
                    string server = array[0];
                    int port = int.Parse(array[1]);
                    PrinterManagerConnector printerManager = new PrinterManagerConnector(server, port);
                    Logger.General().Info(netcard.IpAddress, "Sending CopyJobsToDirectQueue with {0} printJobs to PrinterManager {1}:{2}", new object[]
                    {
                            jobList.Count, server, port
                    });
                    printerManager.PrintAndAccountVirtualJobsToDirectQueue(jobList, targetQueue);
                }
                else if (targetQueue.Type == QueueType.EbxDirect && targetQueue.TargetDeviceID != null)
                {
                    // The device is looked up once per group, and the same device is set on each
                    // job's print object before Printing releases the group.
                    IDevice device = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                    jobList.ForEach(job => job.PrintOrNull.SetDevice(device));
                    Printing printing = new Printing(device, user);
                    printing.ReleaseJobs(jobList);
                }
            }
        }
    }
}
