/*
 * Lists a user's jobs on the virtual queues of an IDalvoVia and releases chosen jobs to its target
 * queue. ReleaseJobs first groups the jobs by the address and port of the monitor that owns each
 * job's queue. It then hands each group either to a PrinterManagerConnector or, for an EbxDirect
 * target with a device, to a local Printing release. Both methods use the IDalvoVia and IUser
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Client;

namespace quaravan.Core.Util
{
    sealed class DalvoViaPrinting
    {
        /// <summary>
        /// Set once by the constructor. The release path reads its target queue and terminal IP,
        /// which is used as the log id.
        /// </summary>
        IDalvoVia dalvoVia;
        IUser user;

        public DalvoViaPrinting(IDalvoVia dalvoViarelease, IUser dbUser)
        {
            dalvoVia = dalvoViarelease;
            user = dbUser;
        }

        public List<IJob> GetJobs(bool hideColor)
        {
            // Fetches the user's jobs across all virtual queues of the configuration, passing the
            // user's PopupMandatory flag and JoblistSort setting through to the factory.
            return DataBase.JobFactory.GetAllForUserAndQueues(user.Oid, dalvoVia.Virtualqueues, 0, 0, hideColor, false, user.PopupMandatory, user.Ewb.JoblistSort);
        }

        public void ReleaseJobs(List<IJob> jobs)
        {
            // Ausgabe aus Virtueller JOB Queue
            // Auswahl aus bestimmter Direct Queue
            var issuedQueue = DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);

            // iterate over monitors and directqueues        
            Dictionary<string, List<IJob>> printManagerAddressToPrintJobs = new Dictionary<string, List<IJob>>();


            // The dictionary key is the monitor IP and port joined by U+0004, so it can be split
            // back into host and port in the second loop. Jobs that share a monitor end up in one
            // list, in input order.
            foreach (var job in jobs)
            {
                var virtualQueue = DataBase.QueueFactory.FindByOID(job.QueueId);
                // A job whose queue is not found is skipped without logging. A job whose monitor
                // is not found is logged below and skipped.
                if (virtualQueue != null)
                {
                    var monitor = DataBase.MonitorFactory.FindByOID(virtualQueue.MonitorID);
                    if (monitor != null)
                    {

                        var printObject = job.CreatePrintObject(issuedQueue, user);

                        printObject.FileName = job.IsIpp ? job.JobId + ".IPP" : job.JobId + ".SPL";




                        if (printManagerAddressToPrintJobs.ContainsKey(monitor.IpAddress + "\u0004" + monitor.Port))
                        {
                            printManagerAddressToPrintJobs[monitor.IpAddress + "\u0004" + monitor.Port].Add(job);
                        }
                        else
                        {
                            var list = new List<IJob>();
                            list.Add(job);
                            printManagerAddressToPrintJobs.Add(monitor.IpAddress + "\u0004" + monitor.Port, list);
                        }
                    }
                    else
                    {
                        Logger.General().Error(dalvoVia.TerminalIp, "Can't find queue for job {0}", job.JobId);
                    }
                }
            }

            foreach (var entry in printManagerAddressToPrintJobs)
            {
                string connectionAddress = entry.Key;
                List<IJob> printJobs = entry.Value;

                // For Direct and IppDirect targets, each batch goes to the owning print manager. An
                // EbxDirect target with a device releases locally on that device. Any other case
                // releases nothing.
                if (issuedQueue.Type == QueueType.Direct || issuedQueue.Type == QueueType.IppDirect)
                {



                    string[] parts = connectionAddress.Split('\u0004');
                    string host = parts[0];
                    int port = int.Parse(parts[1]);

                    var printManagerConnector = new PrinterManagerConnector(host, port);

                    Logger.General().Info(dalvoVia.TerminalIp, "Sending CopyJobsToDirectQueue with {0} printJobs to PrinterManager {1}:{2}", printJobs.Count, host, port);
                    printManagerConnector.PrintAndAccountVirtualJobsToDirectQueue(printJobs, issuedQueue);
                }

                else if (issuedQueue.Type == QueueType.EbxDirect && issuedQueue.TargetDeviceID != null)
                {
                    IDevice device = DataBase.DeviceFactory.FindByOID(issuedQueue.TargetDeviceID);

                    // Points each job's print record at the target device before the local
                    // release. Every batch in this branch uses the same device.
                    printJobs.ForEach(job => job.PrintOrNull.SetDevice(device));

                    Printing printing = new Printing(device, user);
                    printing.ReleaseJobs(printJobs);
                }

            }

        }
    }
}
