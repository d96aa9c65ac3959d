/*
 * Periodically removes control-panel sessions that have been idle longer than the configured
 * lifetime. Start creates one static Timer whose Elapsed handler, Clean, loads every HP session
 * and starts a separate thread to judge each one. A session is removed only when the session
 * itself and all of its jobs are older than the lifetime. If its device no longer exists, the jobs
 * and session are deleted directly; otherwise HpLoginLogout.Logout is called for the device. A
 * lifetime of zero skips the pass, and the timer interval is refreshed from Config on each tick
 * that is not skipped.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using System;
using System.Collections.Generic;
using System.Threading;
using quaravan.Core.DB.HpJob;
using System.Timers;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using Timer = System.Timers.Timer;

namespace quaravan.Core.Hp
{
    public class HpSessionCleaner
    {
        private static bool isRunning;
        private static Timer timer;

        /// <summary>
        /// Once started, later calls return immediately. Nothing in this class stops the timer or
        /// clears isRunning.
        /// </summary>
        public static void Start()
        {
            if (isRunning)
                return;

            timer = new Timer();
            timer.Elapsed += Clean;
            timer.Interval = (double)Config.HpSessionLifetimeInterval;
            timer.Enabled = true;
            isRunning = true;
            Logger.System().Info("HpSessionCleaner started. Interval=" + timer.Interval);
        }

        /// <summary>
        /// Runs on a System.Timers thread for each tick. Errors while reading config or listing
        /// sessions are logged here; errors inside a session's thread are logged by that thread.
        /// </summary>
        private static void Clean(object sender, EventArgs e)
        {
            try
            {
                // Returning here also skips the interval refresh below, so a changed interval is
                // only applied once the lifetime is non-zero again.
                if (Config.HpSessionLifetimeSeconds == 0)
                {
                    return;
                }

                // Keeps the timer in step with configuration changes. The new interval applies to
                // the following ticks.
                if (timer.Interval != (double)Config.HpSessionLifetimeInterval)
                {
                    timer.Interval = (double)Config.HpSessionLifetimeInterval;
                    Logger.System().Info("HpSessionCleaner Interval changed to " + timer.Interval);
                }

                List<IEbxSession> allHpSessions = DataBase.EbxSessionFactory.GetAllHpSessions();
                Logger.System().Info("HpSessionCleaner. " + allHpSessions.Count + " sessions found.");

                foreach (IEbxSession activeSession in allHpSessions)
                {
                    // One thread per session, so a slow logout does not hold up the others. The
                    // foreach variable is a fresh variable on each iteration in C# 5 and later, so
                    // each thread sees its own session.
                    new Thread(() =>
                    {
                        string ipAddress = string.Empty;

                        try
                        {
                            // With a lifetime of 600 s and LastActive at 10:00:00, the session
                            // becomes eligible after 10:10:00.
                            if (DateTime.Now > activeSession.HpSession.LastActive.AddSeconds((double)Config.HpSessionLifetimeSeconds))
                            {
                                bool deleteSession = true;

                                List<IHpJob> hpJobs = DataBase.HpJobFactory.FindBySession(activeSession);
                                // A single job that was active within the lifetime keeps the whole
                                // session alive.
                                foreach (var hpJob in hpJobs)
                                {
                                    if (DateTime.Now <= hpJob.LastActive.AddSeconds((double)Config.HpSessionLifetimeSeconds))
                                    {
                                        deleteSession = false;
                                        break;
                                    }
                                }

                                if (deleteSession)
                                {
                                    IDevice device = DataBase.DeviceFactory.FindByOID(activeSession.DeviceId);
                                    IUser user = DataBase.UserFactory.FindByOID(activeSession.UserId);
                                    // Set before any logging so that the catch below can report
                                    // which device the error concerns. Until here it stays empty.
                                    ipAddress = (device != null) ? device.IpAddress : string.Empty;

                                    string username;

                                    if (user != null)
                                    {
                                        username = user.Name;
                                    }
                                    else
                                    {
                                        username = string.Empty;
                                    }

                                    // With no device to log out from, the jobs are removed first
                                    // and then the session record is deleted.
                                    if (device == null)
                                    {
                                        Logger.General().Info(ipAddress, "Deleting session for user '" + username + "' because HpSessionLifetimeSeconds (" + Config.HpSessionLifetimeSeconds + ") was reached and device == null.");
                                        DataBase.HpJobFactory.RemoveAllHpJobs(activeSession);
                                        DataBase.EbxSessionFactory.DeleteHpSession(activeSession);
                                        Logger.General().Info(ipAddress, "Session deleted");
                                    }
                                    else
                                    {
                                        Logger.General().Info(ipAddress, "Session for user '" + username + "' is too old.");
                                        // With a device present, removal goes through the regular
                                        // logout path, tagged with the cleaner as caller.
                                        HpLoginLogout.Logout(device, ToolBox.Misc.HpLogoutCaller.HpSessionCleaner, "HpSessionCleaner", true);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.General().Error(ipAddress, ex);
                        }
                    })
                    {
                        // Each worker thread gets its name from SmallBusiness.GetNameForThread
                        // before it is started.
                        Name = SmallBusiness.GetNameForThread(),
                    }.Start();
                }
            }
            catch (Exception ex2)
            {
                Logger.System().Error(ex2);
            }
        }
    }
}
