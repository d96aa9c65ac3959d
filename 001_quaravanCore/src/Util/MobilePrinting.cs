/*
 * Releases a user's held jobs to the target queue of a mobile release configuration. Jobs are
 * grouped by the PrinterManager endpoint of their source queue's monitor, and each group is then
 * released in one step. The target queue's type decides whether a group goes to that
 * PrinterManager or is printed on the target's device through Printing.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.Util
{
    internal sealed class MobilePrinting
    {
        private IMobileRelease mobileRelease;
        private IUser user;


        public MobilePrinting(IMobileRelease dbMobileRelease, IUser dbUser)
        {
            mobileRelease = dbMobileRelease;
            user = dbUser;
        }

        public void ReleaseJobs(List<IJob> jobs)
        {

            // With no target queue set, the whole release stops: it is logged and raised as an
            // event, and no job is touched.
            if (mobileRelease.Targetqueue == null)
            {
                Logger.System().Error("No targetQueue for mobile release configuration {0} defined", mobileRelease.Oid);
                EventLogger.Error("event.mobile_release.no_target_queue", mobileRelease.Oid.ToString());
                return;
            }

            IQueue targetQueue = DataBase.QueueFactory.FindByOID(mobileRelease.Targetqueue);

            Dictionary<string, List<IJob>> jobMap = new Dictionary<string, List<IJob>>();

            foreach (IJob job in jobs)
            {
                IQueue offlineQueue = DataBase.QueueFactory.FindByOID(job.QueueId);
                // A job whose queue can't be found is skipped without a log entry. A job whose
                // monitor is missing is logged and also skipped.
                if (offlineQueue != null)
                {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(offlineQueue.MonitorID);
                    if (monitor != null)
                    {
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
                        Logger.General().Error(mobileRelease.Name, "Can't find queue for job {0}", new object[] { job.JobId });
                    }
                }
            }

            foreach (KeyValuePair<string, List<IJob>> pair in jobMap)
            {
                string address = pair.Key;
                List<IJob> jobList = pair.Value;
                // Direct and follow targets are handed to the PrinterManager of the jobs' source
                // monitor. EbxDirect targets with a device are released through Printing. Any other
                // target type releases nothing.
                if (targetQueue.Type == QueueType.Direct || targetQueue.Type == QueueType.IppDirect)
                {
                    // Turns the key back into host and port. For example, "hostA", separator,
                    // "9000" becomes server hostA and port 9000.
                    string[] array = address.Split('\u0004');
                    string server = array[0];
                    int port = int.Parse(array[1]);
                    PrinterManagerConnector printerManager = new PrinterManagerConnector(server, port);
                    Logger.General().Info(mobileRelease.Oid.ToString(), "Starting PrintAndAccountVirtualJobsToDirectQueue with {0} printJobs to PrinterManager {1}:{2}", new object[]
                    {
                            jobList.Count, server, port
                    });
                    printerManager.PrintAndAccountVirtualJobsToDirectQueue(jobList, targetQueue);
                }
                else if (targetQueue.Type == QueueType.EbxDirect && targetQueue.TargetDeviceID != null)
                {
                    IDevice dbDevice = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                    // Each job in the group gets the target device on its print object before
                    // Printing releases the group. This assumes every job here already has a print
                    // object.
                    jobList.ForEach(x => x.PrintOrNull.SetDevice(dbDevice));
                    Printing printing = new Printing(dbDevice, user);
                    printing.ReleaseJobs(jobList);
                }
            }
        }
    }
}
