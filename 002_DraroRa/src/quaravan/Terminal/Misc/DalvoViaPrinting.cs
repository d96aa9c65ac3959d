/*
 * Lists a user's jobs from the virtual queues set on a DalvoVia record and releases chosen jobs to
 * that record's target queue. ReleaseJobs works in two passes. First it groups the jobs by the
 * address and port of the monitor behind each job's source queue. Then it sends each group either
 * to a PrinterManager at that address or, for an EbxDirect queue, straight to the queue's device.
 * The user passed to the constructor is used both for listing and for printing.
 */
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;

namespace quaravan.Terminal.Misc
{
    internal sealed class DalvoViaPrinting
    {
        private quaravan.Core.DB.Terminal.IDalvoVia dalvoVia;
        private quaravan.Core.DB.IUser user;


        public DalvoViaPrinting(quaravan.Core.DB.Terminal.IDalvoVia dalvoVia, quaravan.Core.DB.IUser dbUser)
        {
            this.dalvoVia = dalvoVia;
            user = dbUser;
        }

        public List<IJob> GetJobs(bool hideColor)
        {
            // All filter and sort choices come from the user record; hideColor is passed through
            // unchanged.
            return DataBase.JobFactory.GetAllForUserAndQueues(user.Oid, dalvoVia.Virtualqueues, 0, 0, hideColor, false, user.PopupMandatory, user.Ewb.JoblistSort);
        }

        public void ReleaseJobs(List<IJob> jobs)
        {
            IQueue targetQueue = DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
            var jobDict = new Dictionary<string, List<IJob>>();

            foreach (IJob job in jobs)
            {
                IQueue sourceQueue = DataBase.QueueFactory.FindByOID(job.QueueId);

                // Jobs whose source queue cannot be found are skipped without a log entry.
                if (sourceQueue != null)
                {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(sourceQueue.MonitorID);

                    if (monitor != null)
                    {
                        var splJob = job.CreatePrintObject(targetQueue, user);

                        splJob.FileName = job.JobId + ".SPL";

                        if (jobDict.ContainsKey(monitor.IpAddress + "\u0004" + monitor.Port.ToString()))
                        {
                            jobDict[monitor.IpAddress + "\u0004" + monitor.Port.ToString()].Add(job);
                        }
                        else
                        {
                            var jobList = new List<IJob>();
                            jobList.Add(job);
                            jobDict.Add(monitor.IpAddress + "\u0004" + monitor.Port.ToString(), jobList);
                        }
                    }
                    else
                    {
                        Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\TerminalPrinting.cs", 58).Error(dalvoVia.TerminalIp, "Can't find queue for job {0}", new object[] { job.JobId });
                    }
                }
            }

            foreach (var kv in jobDict)
            {
                var serverPort = kv.Key;
                var printJobs = kv.Value;

                // Each group goes to one destination; a target queue of any other type, or an
                // EbxDirect queue with no device ID, leaves the group unsent.
                if (targetQueue.Type == quaravan.ToolBox.Misc.QueueType.Direct)
                {
                    string[] split = serverPort.Split('\u0004');
                    string server = split[0];
                    // short.Parse throws on a port above 32767.
                    int port = short.Parse(split[1]);

                    var pm = new quaravan.Core.PrinterManager.PrinterManagerConnector(server, port);
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\TerminalPrinting.cs", 74).Info(dalvoVia.TerminalIp, "Sending CopyJobsToDirectQueue with {0} printJobs to PrinterManager {1}:{2}", new object[] { printJobs.Count, server, port });
                    pm.PrintAndAccountVirtualJobsToDirectQueue(printJobs, targetQueue);
                }
                else if (targetQueue.Type == quaravan.ToolBox.Misc.QueueType.EbxDirect && targetQueue.TargetDeviceID != null)
                {
                    IDevice device = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);

                    // Every job in the group is bound to the queue's device before Printing
                    // releases the group.
                    printJobs.ForEach(j => j.PrintOrNull.SetDevice(device));

                    var printing = new quaravan.Core.Util.Printing(device, user);
                    printing.ReleaseJobs(printJobs);
                }
            }
        }
    }
}
