/*
 * Starts and ends user sessions on HP devices. Login and LoginEmbedded refuse to start when
 * service mode is on or the user already has a session. Otherwise they create a singleton HP
 * session, compute the internal budget in money mode, and trigger a remote login unless the
 * balance check fails. Logout uses the device's LogoutStarted flag to block overlapping logouts
 * and may wait for running jobs. It then does the remote logout and stops jobs, repeats the logout
 * after a scan job, and frees the terminal with the remaining external budget. Its finally block
 * deletes the session and its jobs. The private helpers decide whether waiting goes on and show
 * panel messages when they block a login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Hp
{
    public class HpLoginLogout
    {
        /// <summary>
        /// Login on device caller from UI "Session Start"-Trigger
        /// </summary>
        public static IEbxSession Login(IDevice device, IUser user, ITerminalSession terminalSession, HpLoginCaller caller)
        {
            // A null return means no session was created; callers must handle it.
            if (device.ServiceModeEnabled)
            {
                return null;
            }

            // CheckForExistingSession has already shown "already_logged_in" on the panel, so this
            // return only signals the refusal.
            if (CheckForExistingSession(device, user))
            {
                return null;
            }

            if (caller == HpLoginCaller.AjaxLogin)
            {
                try
                {                    
                    // Constructing the connector serves as a reachability probe; the instance is
                    // not used further.
                    HpConnector hpConnector = new HpConnector(device);
                }
                catch (HpConnectionException ex)
                {
                    // Only the "is not pingable" failure is acted on; other connection errors are
                    // swallowed and login continues.
                    if (ex.Message.Contains("is not pingable"))
                    {
                        Logger.General().Error(device.IpAddress, "Login aborted. Error=" + ex.Message);
                        EventLogger.Error("hp.event.login_error", user == null ? "user not found" : user.Name, device.IpAddress, ex.Message);
                        ISmartOne smartone = DataBase.SmartOneFactory.FindOneByTargetDevice(device.Oid);
                        if (smartone != null)
                        {
                            ITerminalSession terminalSessionForSmartOne = DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartone);
                            if (terminalSessionForSmartOne != null)
                            {
                                // The terminal is released with its own start balance, so nothing
                                // is charged, and the login is abandoned; without a smartone or
                                // terminal session the code falls through and logs in anyway.
                                DataBase.SmartOneFactory.SmartoneLogout(device, terminalSessionForSmartOne, terminalSessionForSmartOne.StartBalance);
                                return null;
                            }
                        }                        
                    }
                }                
            }
            if (terminalSession == null)
            {
                // When no terminal session is passed in, it is resolved through the smartone
                // configured on the device's HP data.
                ISmartOne smartone = DataBase.SmartOneFactory.FindByOID(device.HpOrNull.SmartOneOID);
                if (smartone != null)
                {
                    terminalSession = DataBase.TerminalSessionFactory.FindSession(smartone);
                }
            }

            // Stopping here happens before any session is created, so no cleanup is needed.
            if (terminalSession == null) throw new Exception("TerminalSession == null");

            var session = DataBase.EbxSessionFactory.CreateHpSingletonSession(device, user);

            session.HpSession.TerminalSessionOid = terminalSession.Oid;
            // The external budget starts as the terminal session's start balance.
            session.BudgetExternal = terminalSession.StartBalance;

            if (HpTools.IsMoneyModeEnabled(device, user))
            {
                // Example: Value 1000, Limit -500 gives internal 1500; with 200 reserved by other
                // sessions, BudgetInternal is 1300. For non-Balance accounting, internal stays 0
                // and the result is minus the reserved amount.
                int reservedBudget = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
                int internalBudget = 0;
                if (user.AccountingType == UserAccType.Balance)
                    internalBudget = user.Balance.Value - user.Balance.Limit;
                session.BudgetInternal = internalBudget - reservedBudget;
            }

            bool noRemoteLogin = false;
            if (HpTools.IsMoneyModeEnabled(device, user))
            {
                // A BudgetTotal of zero or less shows the no-balance message and suppresses the
                // remote login, but the session is still created and returned.
                noRemoteLogin = !CheckUserHasBalance(device, user, session);
            }
            Logger.General().Info(device.IpAddress, "Login for user " + user.Name + " Caller=" + caller + " BudgetExternal=" + session.BudgetExternal + " BudgetInternal=" + session.BudgetInternal);
            
            if (!noRemoteLogin)
            {
                var hpConnector = new HpConnector(device);
                hpConnector.RemoteLogin();
            }
            
            if (App.Config.ServerAnalyserIsActive)
            {
                ServerAnalyser.GetInstance().HpLogins += 1;
            }
            return session;
        }

        /// <summary>
        /// Variant without a terminal session: no external budget is set, and the device is
        /// remote-logged-in only when remoteLogin is true and the balance check passes.
        /// </summary>
        public static IEbxSession LoginEmbedded(IDevice device, IUser user, bool remoteLogin, HpLoginCaller caller)
        {
            if (device.ServiceModeEnabled)
            {
                return null;
            }

            if (CheckForExistingSession(device, user))
            {
                return null;
            }

            var session = DataBase.EbxSessionFactory.CreateHpSingletonSession(device, user);

            if (HpTools.IsMoneyModeEnabled(device, user))
            {
                int reservedBudget = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
                int internalBudget = 0;
                if (user.AccountingType == UserAccType.Balance)
                    internalBudget = user.Balance.Value - user.Balance.Limit;
                session.BudgetInternal = internalBudget - reservedBudget;
                Logger.General().Info(device.IpAddress, "LoginEmbedded for user " + user.Name + " RemoteLogin=" + remoteLogin + " Caller=" + caller + " BudgetInternal=" + session.BudgetInternal);
            }
            else
            {
                Logger.General().Info(device.IpAddress, "LoginEmbedded for user " + user.Name + " RemoteLogin=" + remoteLogin + " Caller=" + caller);
            }

            bool noRemoteLogin = false;
            if (HpTools.IsMoneyModeEnabled(device, user))
            {
                noRemoteLogin = !CheckUserHasBalance(device, user, session);
            }
            if (remoteLogin && !noRemoteLogin)
            {
                var hpConnector = new HpConnector(device);
                hpConnector.RemoteLogin();
            }

            if (App.Config.ServerAnalyserIsActive)
            {
                ServerAnalyser.GetInstance().HpLogins += 1;
            }
            return session;
        }

        public static void Logout(IDevice device, HpLogoutCaller caller, string callerInfo)
        {
            // Defaults forceStopAllJobs to false, so jobs are then stopped only in money mode.
            Logout(device, caller, callerInfo, false);
        }
        public static void Logout(IDevice device, HpLogoutCaller caller, string callerInfo, bool forceStopAllJobs)
        {            
            // LogoutStarted on the device's HP data stops re-entrant logouts; a server-restart
            // caller ignores it. The finally block clears it again.
            if (device.HpOrNull.LogoutStarted)
            {
                if (caller != HpLogoutCaller.QuaravanServerRestart)
                {
                    Logger.General().Info(device.IpAddress, "Logout already started. Caller=" + caller + " callerInfo=" + callerInfo);
                    return;
                }
            }
            Logger.General().Info(device.IpAddress, "LoginLogout Caller=" + caller + " callerInfo=" + callerInfo);
            device.HpOrNull.LogoutStarted = true;



            // Declared outside the try so the finally block can delete whatever session is left in
            // it.
            IEbxSession hpOkSession = null;
            try
            {
                //Search for existing HpOkSession
                hpOkSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (hpOkSession == null)
                {
                    Logger.General().Info(device.IpAddress, "Can't find session for device");
                }


                //Do actions what we want in case of Logout and not in case of ServerRestart - Logout gets called indirectly at the beginning of each workflow step
                if (caller != HpLogoutCaller.QuaravanServerRestart && App.Config.HpWaitForJobsToFinish && hpOkSession != null &&
                    caller == HpLogoutCaller.SignoutNotification && CheckAndWaitWhileHpJobsAvailable(hpOkSession))
                {                    
                    // The loop polls every second and has no limit of its own; it ends only when
                    // the helper returns false. The device is reloaded each pass so LastPage is
                    // current; outside the scan and copy pages the "finishing jobs" message is
                    // shown and the inactivity timer restarted.
                    while (CheckAndWaitWhileHpJobsAvailable(hpOkSession))
                    {                        
                        var freshDevice = DataBase.DeviceFactory.FindByOID(device.Oid);
                        if (freshDevice.HpOrNull.LastPage != HpPage.SCAN && freshDevice.HpOrNull.LastPage != HpPage.COPY)
                        {
                            var endSessionHpConnector = new HpConnector(freshDevice);
                            endSessionHpConnector.UiShowMessage(HpMessageType.INFO, "hp_running_jobs", Text.GetText("hp.panel.message.finishing_running_jobs.title"), null);
                            UiInactivityTimer.GetInstance(freshDevice).Start();
                        }                        
                        System.Threading.Thread.Sleep(1000);
                    }

                    //We are in end session, so let the user go back to homescreen now afterwards
                    var hpConnector = new HpConnector(device);
                    // Once waiting ends, the panel's session is ended so the user returns to the
                    // home screen.
                    hpConnector.UiEndSession();
                }

                if (hpOkSession != null)
                {
                    // Reloads the session so that changes made during the wait, such as budget or
                    // error fields, are seen below.
                    hpOkSession = DataBase.EbxSessionFactory.Refresh(hpOkSession);
                }
                
                IUser user = null;
                bool isMoneyModeEnabled = false;
                if (hpOkSession == null)
                {
                    Logger.General().Info(device.IpAddress, "Can't find session for device");
                }
                else
                {
                    user = DataBase.UserFactory.FindByOID(hpOkSession.UserId);
                    isMoneyModeEnabled = HpTools.IsMoneyModeEnabled(device, user);
                }

                //Check for errors that we have jobs running, where the user wil never say "Done" because there are errors, which we do not catch
                //Because first of all we need to know, are there only finished/entered jobs - then let him log out
                //If there are still running jobs and we have errors - prevent logout
                if (App.Config.HpSessionErrorTimeout > 0 && caller != HpLogoutCaller.QuaravanServerRestart)
                {
                    // Probes the device again; in money mode an unreachable device with jobs still
                    // present can hold back the logout.
                    try
                    {
                        HpConnector hpConnector = new HpConnector(device);                        
                    }
                    catch (HpConnectionException ex)
                    {
                        //not pingable can occur because of a credit check, but we catch it
                        if (isMoneyModeEnabled && ex.Message.Contains("is not pingable"))
                        {
                            int jobs = DataBase.HpJobFactory.FindBySession(hpOkSession).Count;
                            if (jobs > 0)
                            {
                                // DateTime.MinValue means no error was recorded yet, so only the
                                // first failure sets the start time, reason and event.
                                if (hpOkSession.HpSession.ErrorStarted == DateTime.MinValue)
                                {
                                    hpOkSession.HpSession.ErrorStarted = DateTime.Now;
                                    hpOkSession.HpSession.ErrorReason = ex.Message;
                                    EventLogger.Error("hp.event.logout_error", user == null ? "user not found" : user.Name, device.IpAddress, ex.Message);
                                }

                                // Example: with a timeout of 60000 ms, attempts within 60 s of the
                                // first failure abort; later attempts go on with the logout.
                                if (DateTime.Now >= hpOkSession.HpSession.ErrorStarted.AddMilliseconds(App.Config.HpSessionErrorTimeout))
                                {
                                    Logger.General().Error(device.IpAddress, "Don't continue to abort Logout because HpSessionErrorTimeout (" + App.Config.HpSessionErrorTimeout + " ms). " + jobs + " jobs found for " + (user == null ? "null" : user.Name) + ". Error=" + ex.Message);
                                }
                                else
                                {
                                    Logger.General().Error(device.IpAddress, "Logout aborted. " + jobs + " jobs found for " + (user == null ? "null" : user.Name) + ". Error=" + ex.Message);
                                    // Clearing the reference keeps the finally block from deleting
                                    // the session and jobs, so a later logout can still find them;
                                    // LogoutStarted is still reset.
                                    hpOkSession = null;
                                    return;
                                }
                            }
                        }
                    }
                }


                //check if the last started job was a scan-job
                bool scanJobActive = false;
                if (hpOkSession != null)
                {
                    var hpJobs = DataBase.HpJobFactory.FindBySession(hpOkSession);
                    if (hpJobs.Count > 0)
                    {
                        // The last entry that FindBySession returns is taken as the most recent
                        // job; a scan type there triggers the repeated logout below.
                        if (hpJobs[hpJobs.Count - 1].Type == HpJobType.SCAN_4_MAIL || hpJobs[hpJobs.Count - 1].Type == HpJobType.SCAN_4_NET)
                        {
                            scanJobActive = true;
                        }
                    }
                }

                //Prepare for stopping all jobs
                try
                {
                    // Failures of the UI end or remote logout are only logged, so job stopping and
                    // terminal release still run.
                    Logger.General().Info(device.IpAddress, "RemoteLogout started.");
                    HpConnector endSessionHpConnector = new HpConnector(device);
                    endSessionHpConnector.UiEndSession();
                    HpConnector hpConnector = new HpConnector(device);
                    hpConnector.RemoteLogout();
                }
                catch (Exception ex)
                {
                    Logger.General().Info(device.IpAddress, "Can't do RemoteLogout. " + ex.Message);
                }
                // Jobs are stopped only in money mode or when forced, and only when a session
                // exists.
                if (hpOkSession != null && (isMoneyModeEnabled | forceStopAllJobs))
                {
                    HpJobStopper.StopHpJobs(device);
                }

                //Do Scan Rollout
                if (scanJobActive)
                {
                    try
                    {
                        //Wait a bit so the scan job can be finished/canceled etc. so a logout is possible afterwards
                        System.Threading.Thread.Sleep(App.Config.HpScanLogoutAgainWait);

                        Logger.General().Info(device.IpAddress, "RemoteLogout started again after " + App.Config.HpScanLogoutAgainWait + " ms because scan job.");
                        HpConnector endSessionHpConnector = new HpConnector(device);
                        endSessionHpConnector.UiEndSession();
                        HpConnector hpConnector = new HpConnector(device);
                        hpConnector.RemoteLogout();
                    }
                    catch (Exception) { }
                }




                //Free smartone
                ISmartOne smartone = DataBase.SmartOneFactory.FindOneByTargetDevice(device.Oid);
                // The terminal is freed with the refreshed session's external budget, or with the
                // terminal's start balance when the session is gone; the "welcome" caller skips
                // the error log.
                if (smartone != null)
                {
                    ITerminalSession terminalSession = DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartone);
                    if (terminalSession != null)
                    {
                        hpOkSession = DataBase.EbxSessionFactory.Refresh(hpOkSession);
                        if (hpOkSession != null)
                        {
                            DataBase.SmartOneFactory.SmartoneLogout(device, terminalSession, hpOkSession.BudgetExternal);
                        }
                        else
                        {
                            if (callerInfo != "welcome") Logger.General().Error(device.IpAddress, "Can't find session for device. Will do SmartoneLogout with StartBalance");
                            DataBase.SmartOneFactory.SmartoneLogout(device, terminalSession, terminalSession.StartBalance);
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the aborted-logout return, so the device never
                // stays locked against logout.
                device.HpOrNull.LogoutStarted = false;
                if (hpOkSession != null)
                {
                    // Jobs are removed before the session they belong to is deleted.
                    DataBase.HpJobFactory.RemoveAllHpJobs(hpOkSession);
                    DataBase.EbxSessionFactory.DeleteHpSession(hpOkSession);
                    Logger.General().Info(device.IpAddress, "Session deleted");
                }
            }
        }
        
        /// <summary>
        /// Returns true while Logout should keep waiting. A missing user or session gives false, as
        /// does any job whose LastActive plus WorkflowErrorTimeout seconds has passed. With
        /// delete-on-logout, cancel-running gives false; otherwise the result is true only while a
        /// Printed job exists. In every other case it is true while any job exists.
        /// </summary>
        static bool CheckAndWaitWhileHpJobsAvailable(IEbxSession session)
        {
            var user = DataBase.UserFactory.FindByOID(session.UserId);
            if (user == null)
            {
                Logger.General().Error("", "User for session not found. SessionId=" + session.Oid + " Session.UserId=" + session.UserId);
                return false;
            }
            // Reloads the session by id on each poll so the job list reflects the stored state.
            var session_f = DataBase.EbxSessionFactory.FindSessionById(session.Oid);

            if (session_f != null)
            {
                var hpJobs = DataBase.HpJobFactory.FindBySession(session_f);
                if (hpJobs == null)
                {
                    hpJobs = new List<IHpJob>();
                }

                // Example: with a timeout of 300 s, a job last active 300 s or more ago counts as
                // errored and ends the wait.
                var hpJobsWithError = hpJobs.FindAll(jobs => ((jobs.LastActive.AddSeconds(user.Ewb.WorkflowErrorTimeout) - DateTime.Now).TotalSeconds <= 0)).ToList();
                var hpJobsFinished = hpJobs.FindAll(jobs => ((jobs.Status == HpJobStatus.Printed))).ToList();
                
                //there are running jobs which have died because of errors
                if (hpJobsWithError.Count > 0)
                {
                    Logger.General().Info(user.Name, "Job/s cancelled. Reason=Error");
                    return false;
                }

                //there are finished jobs, which can be deleted on logout
                if (user.Ewb.WorkflowDeleteOnLogout)
                {
                    //delete running jobs, too
                    if (user.Ewb.WorkflowCancelRunning)
                    {
                        Logger.General().Info(user.Name, "Job/s cancelled. Reason=Automatic deletion of jobs at logout including running jobs");
                        return false;
                    }
                    //delete only finished jobs
                    if (hpJobsFinished.Count <= 0)
                    {
                        Logger.General().Info(user.Name, "Job/s cancelled. Reason=Automatic deletion of jobs at logout excluding running jobs");
                    }
                    return hpJobsFinished.Count > 0;
                }

                //there are still jobs to whatever you tell us, so let us work with them!
                if (hpJobs.Count <= 0)
                {
                    Logger.General().Info(user.Name, "Job/s cancelled. Reason=Other");
                }
                return hpJobs.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Counts every session returned for the user, on whatever device, and reports any of them
        /// on this device's panel with user and device ids.
        /// </summary>
        public static bool CheckForExistingSession(IDevice device, IUser user)
        {
            //we already have sessions for that user on that device, there is no reason for a second session
            if (DataBase.EbxSessionFactory.GetSessionsForUser(user).Count > 0)
            {
                var parameter = new Dictionary<string, string>();
                parameter.Add("user_id", user.Oid.ToString());
                parameter.Add("device_id", device.Oid.ToString());

                var hpConnector = new HpConnector(device);
                hpConnector.UiShowMessage(HpMessageType.INFO, "already_logged_in", "", parameter);                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows "user_has_no_balance" and returns false when BudgetTotal is zero or less; the
        /// session itself is left in place.
        /// </summary>
        static bool CheckUserHasBalance(IDevice device, IUser user, IEbxSession session)
        {
            //if the user has a balance of 0, then just tell him that and don't even log him in or start anything for the device
            if (session.BudgetTotal <= 0)
            {
                var parameter = new Dictionary<string, string>();
                parameter.Add("user_id", user.Oid.ToString());
                parameter.Add("device_id", device.Oid.ToString());
                var hpConnector = new HpConnector(device);
                hpConnector.UiShowMessage(HpMessageType.INFO, "user_has_no_balance", "", parameter);
                return false;
            }
            return true;
        }
    }
}
