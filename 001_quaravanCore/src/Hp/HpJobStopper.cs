/*
 * Stops the HP jobs of the session open on a device. StopHpJobs finds the device's HP session,
 * resets the user's single-print state and logs a summary of the jobs not yet cancelled. It then
 * calls CancelAll and polls once a second until the session or its job records are gone or a
 * configured timeout passes; on timeout it deletes the remaining records. CancelAll reads the
 * session and job list again and sends one cancel request per job through an HpConnector, picking
 * the call by job type. A job's Status of CancelStarted tells a later CancelAll to skip it.
 */
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.HpJob;
using quaravan.ToolBox.Misc;
using OXPd.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using quaravan.Core.Log;

namespace quaravan.Core.Hp
{
    public class HpJobStopper
    {
        /// <summary>
        /// With no session, or no uncancelled jobs, this only logs and returns; otherwise it blocks
        /// the calling thread while it waits for the jobs to go.
        /// </summary>
        public static void StopHpJobs(IDevice device)
        {
            IEbxSession session = EbxSessionFactory.FindHpOkSession(device);

            if (session == null)
            {
                Logger.General().Info(device.IpAddress, String.Format("STOP. No session found."));
                return;
            }

            // The single-print reset runs only when the session's user is found; the stop goes on
            // either way.
            IUser user = UserFactory.FindByOID(session.UserId);
            if (user != null)
                JobFactory.ResetEwbSinglePrint(device, user, "StopHpJobs");

            // Only jobs not yet cancelled count here; if there are none, no cancel request is sent
            // and the wait loop is skipped.
            IList<IHpJob> hpJobs = HpJobFactory.GetNotCancelledJobs(session);

            if (hpJobs.Count == 0)
            {
                Logger.General().Info(device.IpAddress, String.Format("STOP. No hpJobs found."));
                return;
            }

            //Log Debug message
            string logData = string.Empty;
            foreach (IHpJob hpj in hpJobs)
            {
                if (hpj.Type == HpJobType.PRINT)
                {
                    string jobLogData = string.Empty;
                    // A PRINT entry whose job id matches no job record still logs a line, with
                    // only the "STOP PRINT - " prefix.
                    IJob foundJob = JobFactory.FindByJobId(hpj.JobId);
                    if (foundJob != null)
                    {
                        jobLogData = jobLogData + "HpStatus=" + hpj.Status.ToString() + " ";
                        jobLogData = jobLogData + "JobID=" + foundJob.JobId + " ";
                        jobLogData = jobLogData + "Name=" + foundJob.DocumentName + " ";
                        jobLogData = jobLogData + "Page=" + foundJob.Pages.ToString() + " ";
                        if (foundJob.PrintOrNull != null)
                            jobLogData = jobLogData + "Status=" + foundJob.PrintOrNull.Status.ToString();
                    }
                    logData += "STOP PRINT - " + jobLogData + Environment.NewLine;
                }
                else
                {
                    logData += "STOP " + hpj.Type.ToString() + " HpStatus=" + hpj.Status.ToString() + Environment.NewLine;
                }

            }
            Logger.General().Info(device.IpAddress, "STOP started for " + hpJobs.Count.ToString() + " Jobs");
            Logger.General().Info(device.IpAddress, logData);
            //Log Debug message
            CancelAll(device);

            int currentCount = hpJobs.Count;
            DateTime start = DateTime.Now;
            while (true)
            {
                // The session is looked up again on each pass; once it is gone the stop counts as
                // finished, without checking jobs.
                session = EbxSessionFactory.FindHpOkSession(device);
                
                if (session == null){
                    Logger.General().Info(device.IpAddress, String.Format("STOP finished because no session"));
                    return;
                }

                // FindBySession counts every job record of the session, not only uncancelled ones,
                // so the loop waits until the records are gone, not just until they are marked
                // cancelled.
                currentCount = HpJobFactory.FindBySession(session).Count;

                if (currentCount == 0)
                {
                    Logger.General().Info(device.IpAddress, String.Format("STOP finished"));
                    return;
                }

                Logger.General().Info(device.IpAddress, String.Format("STOP waiting for {0} jobs to cancel", currentCount));

                // HpStopJobTimeout is read as milliseconds from when waiting began; with 30000 and
                // the one-second sleep below, the loop polls about 30 times before giving up.
                if (DateTime.Now >= start.AddMilliseconds(Core.App.Config.HpStopJobTimeout))
                {
                    Logger.General().Warning(device.IpAddress, String.Format("STOP timeout ({0}) reached.", Core.App.Config.HpStopJobTimeout));
                    // On timeout the session's remaining job records are deleted and the loop ends
                    // with a warning instead of the finished message.
                    HpJobFactory.RemoveAllHpJobs(session);
                    break;
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Can be called alone: it finds the session and uncancelled jobs itself, and with neither
        /// it only logs.
        /// </summary>
        public static void CancelAll(IDevice device)
        {
            IEbxSession session = EbxSessionFactory.FindHpOkSession(device);

            if (session == null)
            {
                Logger.General().Info(device.IpAddress, String.Format("Nothing to cancel. No session found."));
                return;
            }

            IList<IHpJob> hpJobs = HpJobFactory.GetNotCancelledJobs(session);

            if (hpJobs.Count == 0)
            {
                Logger.General().Info(device.IpAddress, String.Format("Nothing to cancel. No hpJobs found."));
                return;
            }

            IUser user = UserFactory.FindByOID(session.UserId);
            // A missing user does not stop cancelling; the logs then name the user "user->null".
            string username = user == null ? "user->null" : user.Name;

            HpConnector cnn = new HpConnector(device);

            foreach (IHpJob hpJob in hpJobs)
            {
                if (hpJob.Status == HpJobStatus.CancelStarted)
                    continue; // nao cancelar o que ja esta a ser cancelado

                // The status is set before the request is sent, so a job whose request throws is
                // still skipped by a later CancelAll.
                hpJob.Status = HpJobStatus.CancelStarted;
                // PRINT jobs are logged by their numeric HP print job id, all other types by their
                // HP GUID.
                Logger.General().Info(device.IpAddress, "Canceling " + hpJob.Type.ToString() + " id=" + (hpJob.Type == HpJobType.PRINT ? hpJob.HpPrintJobId.ToString() : hpJob.HpGuid));

                if (hpJob.Type == HpJobType.PRINT)
                {
                    IppResponse ippResponse = cnn.PrintCancel(device, hpJob);
                    string httpStatusCode = string.Empty;
                    string hpJobState = string.Empty;
                    // Each response field is read in its own try block, so a response that cannot
                    // be read, a null one for example, leaves that field empty in the log instead
                    // of ending the loop.
                    try {
                        httpStatusCode = ippResponse.StatusCode.ToString(); 
                    }
                    catch (Exception) { }
                    try { 
                        hpJobState = ippResponse.GetJobState().ToString(); 
                    } catch (Exception) { }
                    Logger.General().Info(device.IpAddress, hpJob.Type.ToString() + " job for " + username + " canceled. StatusCode=" + httpStatusCode + " JobState=" + hpJobState);
                }
                else if (hpJob.Type == HpJobType.COPY)
                {
                    if (hpJob.Status != HpJobStatus.Printed)
                    {
                        cnn.CopyCancel(session, hpJob);
                        Logger.General().Info(device.IpAddress, hpJob.Type.ToString() + " job for " + username + " canceled");
                        hpJob.Status = HpJobStatus.Printed;
                    }
                }
                else if (hpJob.Type == HpJobType.SCAN_4_NET || hpJob.Type == HpJobType.SCAN_4_MAIL)
                {
                    if (hpJob.Status != HpJobStatus.Printed)
                    {
                        cnn.ScanCancelJob(session, hpJob);
                        Logger.General().Info(device.IpAddress, hpJob.Type.ToString() + " job for " + username + " canceled");
                        hpJob.Status = HpJobStatus.Printed;
                    }
                }
            }
        }


        /// <summary>
        /// Cancels one copy job. The device and user are found from the session's ids, and unlike
        /// CancelAll it neither checks nor changes the job's Status.
        /// </summary>
        public static void CancelCopyJob(IEbxSession session, IHpJob hpJob) {
            IDevice device = DeviceFactory.FindByOID(session.DeviceId);
            IUser user = UserFactory.FindByOID(session.UserId);
            string username = user == null ? "user->null" : user.Name;
            Logger.General().Info(device.IpAddress, "Canceling " + hpJob.Type.ToString() + " id=" + hpJob.HpGuid);
            
            HpConnector cnn = new HpConnector(device);
            cnn.CopyCancel(session, hpJob);
            Logger.General().Info(device.IpAddress, hpJob.Type.ToString() + " job for " + username + " canceled");
        }


        public static void CancelScanJob(IEbxSession session, IHpJob hpJob)
        {
            IDevice device = DeviceFactory.FindByOID(session.DeviceId);
            IUser user = UserFactory.FindByOID(session.UserId);
            string username = user == null ? "user->null" : user.Name;
            Logger.General().Info(device.IpAddress, "Canceling " + hpJob.Type.ToString() + " id=" + hpJob.HpGuid);

            HpConnector cnn = new HpConnector(device);
            cnn.ScanCancelJob(session, hpJob);
            Logger.General().Info(device.IpAddress, hpJob.Type.ToString() + " job for " + username + " canceled");
        }

    }
}
