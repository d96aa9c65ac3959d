/*
 * Scheduled task that generates a stored report and e-mails it, either as one file to a list of
 * addresses or as a per-user report to every activated user. Execute checks the edition first. It
 * then either hands off to SendToAllUsers, which starts a MassReportSender, or calls
 * GenerateReport and mails the single file before a background thread deletes it. MassReportSender
 * spreads the users over up to one thread per processor. Each thread generates and mails reports
 * and queues the files in a shared list, which a separate removal thread drains and deletes until
 * the senders have finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Report;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class ReportTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                // Runs only when Installation.ProVersion is set or the product name is "MOPS";
                // otherwise only an error is logged.
                if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
                {
                    // The cast requires a stored toAllUsers value to be a bool, and a missing key
                    // falls back to false. When it is true, the "to" list is ignored.
                    bool toAllUsers = (bool)args.Get("toAllUsers", false);
                    string to = args.GetStringValue("to");
                    string subject = args.GetStringValue("subject");
                    string text = args.GetStringValue("text");

                    if (toAllUsers)
                        SendToAllUsers(args);
                    else if (!string.IsNullOrEmpty(to))
                    {
                        FileInfo file = GenerateReport(args);

                        if (file != null && file.Exists)
                        {
                            // One Smtp instance carries the attachment and sends a separate mail
                            // to each recipient, so every address appears alone as the recipient.
                            Smtp smtp = new Smtp();
                            smtp.AddAttachement(file.FullName);

                            char[] splitChars = new char[] { ';', ' ' };
                            // Recipients may be separated by semicolons, spaces or both, and empty
                            // pieces are dropped, so "x;  y" yields two sends.
                            foreach (string toRecipient in to.Split(splitChars, StringSplitOptions.RemoveEmptyEntries))
                            {
                                smtp.SendEmail(App.Config.EmailFrom, subject, text + "<br/><br/>" + App.Config.EmailFooter, new string[] { toRecipient });
                            }
                            Core.Log.Logger.System().Info("'{0}': report sent via e-mail to '{1}'", TaskName, to);
                            // The report file is deleted on a background thread after a one-second
                            // delay. While the file still exists it retries every five seconds, up
                            // to 1000 attempts (about 83 minutes). Exceptions from Delete are
                            // swallowed, so a file still in use is simply retried.
                            new Thread(() =>
                            {
                                try
                                {
                                    int removalTries = 1000;
                                    Thread.Sleep(1000);
                                    while (file.Exists && (removalTries-- > 0))
                                    {
                                        try { file.Delete(); }
                                        catch { }
                                        Thread.Sleep(5000);
                                    }
                                }
                                catch (Exception exSinglr)
                                {
                                    Core.Log.Logger.System().Error(exSinglr);
                                }
                            })
                            { Name = SmallBusiness.GetNameForThread() }.Start();
                        }
                        else
                            Core.Log.Logger.System().Error("'{0}': '{1}' doesn't exist", TaskName, file?.FullName);
                    }
                    else
                        Core.Log.Logger.System().Error("'{0}': no recipient e-mail address given", TaskName);
                }
                else
                    Core.Log.Logger.System().Error("'{0}': Report scheduler is a PRO feature", TaskName);
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
            }
        }



        /// <summary>
        /// Loads the report named by the "oid" arg and starts the mass sender, then returns at once
        /// because sending runs on its own threads. A missing or unknown oid only logs an error.
        /// The file type defaults to Html when "type" is missing or does not parse.
        /// </summary>
        private void SendToAllUsers(Map<string, object> args)
        {
            string subject = args.GetStringValue("subject");
            string text = args.GetStringValue("text");
            string oidStr = args.GetStringValue("oid");
            ReportFileType fileType = EnumUtil.Parse<ReportFileType>(args.GetStringValue("type"), ReportFileType.Html);

            IReport report = null;

            if (!string.IsNullOrEmpty(oidStr))
            {
                report = ReportFactory.FindByOID(Oid.Parse(oidStr));
                if (report != null)
                {
                    // A report without selected fields gets the default field set, written back
                    // into the report's own filter so the generators see it.
                    if (report.Filter.ReportFields.Count == 0)
                    {
                        IReportFilter filter = new Report.ReportFilter(report.Filter);
                        filter.ReportFields = ReportUtils.GetDefaultReportFields(report);
                        report.Filter.Set(filter);
                    }

                    new MassReportSender(report, fileType, subject, text).Start();
                    return;
                }
            }

            Log.Logger.System().Error("'{0}': unknown report BsonId '{1}'", TaskName, oidStr);
        }

        /// <summary>
        /// Builds one report file for the "oid" arg and returns it only if it exists on disk. An
        /// unknown oid, a missing file or any exception yields null, which Execute logs as a file
        /// that doesn't exist.
        /// </summary>
        private FileInfo GenerateReport(Map<string, object> args)
        {
            try
            {
                string oidStr = args.GetStringValue("oid");
                ReportFileType fileType = EnumUtil.Parse(args.GetStringValue("type"), ReportFileType.Html);

                IReport report = null;

                if (!string.IsNullOrEmpty(oidStr))
                {
                    report = ReportFactory.FindByOID(Oid.Parse(oidStr));
                    if (report != null)
                    {
                        if (report.Filter.ReportFields.Count == 0)
                        {
                            IReportFilter filter = new Report.ReportFilter(report.Filter);
                            filter.ReportFields = ReportUtils.GetDefaultReportFields(report);
                            report.Filter.Set(filter);
                        }
                        // In cloud mode with the report generator service enabled, the file comes
                        // from the proxy generator, otherwise from the local one. Both get the
                        // report's sort settings and filter, and no encryption password.
                        FileInfo fi = (App.Config.CloudMode && App.Config.UseReportGeneratorMsvc) ? new ProxyReportGenerator(report, fileType).Generate(report.SortBy, report.SortType, (object)report.Filter, encryptPassword: null, proVersion: Installation.ProVersion)
                                                                                                  : new LocalReportGenerator(report, fileType).Generate(report.SortBy, report.SortType, (object)report.Filter, encryptPassword: null, proVersion: Installation.ProVersion);

                        if (fi != null && fi.Exists)
                        {
                            Core.Log.Logger.System().Info("'{0}': generated report file >> {1}", TaskName, fi.Name);
                            return fi;
                        }
                        return null;
                    }
                }
                Core.Log.Logger.System().Error("'{0}': unknown report BsonId '{1}'", TaskName, oidStr);
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
            }
            return null;
        }

        public void UpdateAfterExecute(ITask task)
        {
        }

        /// <summary>
        /// Sends each activated user a report filtered to that user. Start launches a coordinator
        /// thread and returns, so the caller does not wait for the mails.
        /// </summary>
        private class MassReportSender
        {
            /// <summary>
            /// Caps the number of sending threads; with fewer users than processors, one thread per
            /// user is used.
            /// </summary>
            private static readonly int THREADS_COUNT = Environment.ProcessorCount;

            private readonly IReport report;
            private readonly ReportFileType fileType;
            /// <summary>
            /// Generated files waiting for deletion. Sending threads add to this list under a lock
            /// on it, and RemoveFiles takes them out under the same lock.
            /// </summary>
            private List<FileInfo> fileBin;
            private readonly string emailText;
            private readonly string emailSubject;
            private readonly MailAddress emailFrom;
            private readonly string emailFooter;
            /// <summary>
            /// Set by the coordinator once every sending thread has joined; it is volatile so the
            /// removal thread sees the change without taking a lock.
            /// </summary>
            private volatile bool finishRemoval;

            public MassReportSender(IReport report, ReportFileType fileType, string emailSubject, string emailText)
            {
                this.report = report;
                this.fileType = fileType;
                emailFrom = App.Config.EmailFrom;
                this.emailSubject = emailSubject;
                this.emailText = emailText;
                emailFooter = App.Config.EmailFooter;
                fileBin = new List<FileInfo>();
            }

            public void Start()
            {
                new Thread(ThreadsStart) { Name = SmallBusiness.GetNameForThread() }.Start();
            }

            /// <summary>
            /// Coordinates one run: it splits the users into contiguous ranges and starts one
            /// sending thread per range plus the removal thread. It then waits for all senders,
            /// signals the removal thread to stop once its list is empty, and waits for that thread
            /// too.
            /// </summary>
            private void ThreadsStart()
            {
                try
                {
                    Core.Log.Logger.System().Info("Start sending reports to all users");
                    List<OID> userOids = UserFactory.GetAllActivatedOids();
                    int userCount = userOids.Count;
                    // With no activated users nothing is started, which also keeps the division
                    // below from using a thread count of zero.
                    if (userCount == 0)
                        return;

                    // Range sizes differ by at most one. With 10 users and 4 threads, each thread
                    // gets 2 and the remainder of 2 goes to the first two threads, so the ranges
                    // hold 3, 3, 2 and 2 users and start at offsets 0, 3, 6 and 8.
                    int threadCount = Math.Min(userCount, THREADS_COUNT);
                    int usersPerThread = userCount / threadCount;
                    int remainder = userCount % threadCount;
                    int offset = 0;

                    List<Thread> sendingThreads = new List<Thread>();
                    for (int i = 0; i < threadCount; i++)
                    {
                        int count = usersPerThread;
                        if (remainder > i)
                            count++;
                        sendingThreads.Add(CreateSendingThread(userOids.GetRange(offset, count)));
                        offset += count;
                    }

                    foreach (Thread thread in sendingThreads)
                        thread.Start();

                    Thread removalThread = new Thread(RemoveFiles) { Name = SmallBusiness.GetNameForThread() };
                    removalThread.Start();

                    foreach (Thread thread in sendingThreads)
                        thread.Join();

                    finishRemoval = true;
                    removalThread.Join();
                    Core.Log.Logger.System().Info("Finished sending reports to all users");
                }
                catch (Exception ex)
                {
                    Core.Log.Logger.System().Error(ex);
                }
            }

            private Thread CreateSendingThread(List<OID> userOids)
            {
                List<OID> threadSafeUsers = userOids;
                return new Thread(() => SendReportToUser(threadSafeUsers)) { Name = SmallBusiness.GetNameForThread() };
            }

            /// <summary>
            /// Generates and mails one report per user in the range. A single filter copy is
            /// reused, with its user OID and name replaced for each user, so no filter is shared
            /// between threads. Users that are missing or have no e-mail address are skipped, as
            /// are users whose report generation throws an IOException; any other exception ends
            /// this thread's whole range.
            /// </summary>
            private void SendReportToUser(List<OID> userOids)
            {
                try
                {
                    ReportFilter filter = new ReportFilter(report.Filter);
                    IUser user = null;
                    foreach (OID oid in userOids)
                    {
                        user = UserFactory.FindByOID(oid);
                        if (user == null || user.EmailAddresses == null || user.EmailAddresses.Count == 0)
                            continue;

                        filter.Users = new List<OID> { user.Oid };
                        filter.UserNames = new List<string> { user.Name };

                        FileInfo file = null;
                        try
                        {
                            file = (App.Config.CloudMode && App.Config.UseReportGeneratorMsvc) ? new ProxyReportGenerator(report, fileType).Generate(report.SortBy, report.SortType, filter, encryptPassword: null, proVersion: Installation.ProVersion)
                                                                                               : new LocalReportGenerator(report, fileType).Generate(report.SortBy, report.SortType, filter, encryptPassword: null, proVersion: Installation.ProVersion);
                        }
                        catch (IOException ex)
                        {
                            Core.Log.Logger.System().Error(ex);
                            continue;
                        }

                        if (file == null)
                            Core.Log.Logger.System().Error("Could not create report file");
                        else if (!file.Exists)
                            Core.Log.Logger.System().Error("'{0}' doesn't exist", file.FullName);
                        else
                        {
                            string recipient = string.Empty;
                            try
                            {
                                Smtp smtp = new Smtp();
                                smtp.AddAttachement(file.FullName);
                                if (user.EmailAddresses == null || user.EmailAddresses.Count == 0)
                                    Core.Log.Logger.General().Error(null, "No E-Mail Address found for user " + user.Name);
                                else
                                {
                                    // Only the user's first e-mail address receives the report.
                                    recipient = user.EmailAddresses[0];
                                    smtp.SendEmail(emailFrom, emailSubject, emailText + "<br/><br/>" + emailFooter, new string[] { recipient });
                                }
                            }
                            catch (Exception ex)
                            {
                                Core.Log.Logger.System().Error(string.Format("no report sent to '{0}'", recipient) + ex.Message);
                            }

                            // Every generated file that exists is queued for deletion after a
                            // short pause, whether or not the mail went out.
                            Thread.Sleep(250);
                            lock (fileBin)
                            {
                                fileBin.Add(file);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Log.Logger.System().Error(ex);
                }
            }

            /// <summary>
            /// Runs until the senders are done and the list is empty. It takes each batch out under
            /// the lock and makes up to 10 passes, 500 ms apart, at deleting its files; files that
            /// still exist after the tenth pass are no longer retried.
            /// </summary>
            private void RemoveFiles()
            {
                try
                {
                    while (!finishRemoval || fileBin.Count > 0)
                    {
                        List<FileInfo> handledFiles = new List<FileInfo>();
                        lock (fileBin)
                        {
                            if (fileBin.Count > 0)
                            {
                                handledFiles.AddRange(fileBin);
                                fileBin.Clear();
                            }
                        }

                        int tries = 10;
                        while (handledFiles.Count > 0 && tries-- > 0)
                        {
                            try
                            {
                                // A file counts as done only after Refresh confirms it is gone,
                                // and removing it steps i back so the next file is not skipped. An
                                // exception from one Delete ends the pass, and the remaining files
                                // are retried in the next pass.
                                for (int i = 0; i < handledFiles.Count; i++)
                                {
                                    FileInfo file = handledFiles[i];
                                    file.Delete();
                                    file.Refresh();
                                    if (!file.Exists)
                                    {
                                        handledFiles.RemoveAt(i);
                                        i--;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Core.Log.Logger.Management().Error(ex);
                            }
                            Thread.Sleep(500);
                        }
                        // A short pause between batches keeps the loop from spinning while the
                        // senders are still producing files.
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Core.Log.Logger.System().Error(ex);
                }
            }
        }
    }
}
