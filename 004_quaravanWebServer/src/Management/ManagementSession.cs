/*
 * Checks management logins and slows down repeated failures. A name and password pair is first
 * compared with the configured admin pair, and with the support pair when that is enabled. If
 * neither matches, the pair goes to Authentication, and the user found there must have the admin
 * role. The failure count and the time of the last failure are static, so every ManagementSession
 * in the process shares them. Any success resets both.
 */
using System;
using System.Threading;

using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Session;
using WebSessions = quaravan.WebServer.Web.Session.WebSessions;

namespace quaravan.WebServer.Management {
    sealed class ManagementSession : WebSessionBase {

        /// <summary>
        /// Counts failures since the last successful login by anyone. A growing count lengthens the
        /// wait on the next failure.
        /// </summary>
        static int authFailCount = 0;
        static DateTime? lastAuthFail = null;

        public ManagementSession(string id, string address) : base(id, address) {
        }

        public static int AuthFailCount { get => authFailCount; }

        public override bool AuthenticateUser(string name, string pass, bool dummy, out int failCount, out string failReason) {
            bool hasAuthenticated = false;
            failReason = null;
            // Once more than 10 failures have piled up, every attempt waits 15 seconds before its
            // credentials are checked, including a correct one.
            if (authFailCount > 10)
                Thread.Sleep(15000);

            // && binds tighter than ||, so the support pair is only accepted when
            // SupportAllowCreateAccount is set.
            if (name == Core.App.Config.AdminName && pass == Core.App.Config.AdminPassword || 
                (Core.App.Config.SupportAllowCreateAccount && name == Core.App.Config.SupportAdminName && pass == Core.App.Config.SupportAdminPassword)) {
                hasAuthenticated = true;
                SetExecUser(name, name, null);
            }

            if (!hasAuthenticated) {
                try {
                    // Only reached when the configured pairs did not match. An exception's message
                    // is returned as failReason.
                    IUser user = new Authentication().AuthenticateByNameAndPass(name, pass, false);
                    if (user != null) {
                        if (user.HasAdminRole) {
                            hasAuthenticated = true;
                            SetExecUser(user.Name, user.Fullname, user.Oid);
                        }
                        else
                            Logger.Management().Error("User " + user.Name + " tries to log in at management but has no admin role.");
                    }
                    else
                        Logger.Management().Error("User " + name + " tries to log in at management but was not found.");
                }
                catch (Exception ex) {
                    Logger.Management().Error("User " + name + " tries to log in at management. Error=" + ex);
                    failReason = ex.Message;
                }
            }

            if (hasAuthenticated) {
                lastAuthFail = null;
                authFailCount = 0;
                Logger.Management().Info("[" + name + " - " + RemoteAddress + "] successfully logged in at management.");
            }
            else {
                // The first failure, with a count of 0, does not sleep.
                if (lastAuthFail != null && authFailCount > 0) {
                    // The delay doubles with each failure. With a count of 3, it is (6 + 8) * 1000
                    // = 14000 ms. If 5 seconds have passed since the last failure, the wait is
                    // 9000 ms.
                    int failedSleepTime = (6 + (int)Math.Pow(2, authFailCount)) * 1000;
                    TimeSpan timePassed = DateTime.Now - lastAuthFail.Value;
                    int timeToSleep = failedSleepTime - (int)timePassed.TotalMilliseconds;
                    // The configured cap is never below 10 seconds. A setting of 5000 becomes
                    // 10000.
                    int maxSleepTime = Core.App.Config.MaxLoginFailedSleepTime;
                    if (maxSleepTime < 10000)
                        maxSleepTime = 10000;
                    if (timeToSleep > maxSleepTime)
                        timeToSleep = maxSleepTime;
                    if (timeToSleep > 0) {
                        Logger.Management().Error("Sleeping " + timeToSleep + " ms. (" + (timeToSleep / 1000.0 / 60.0) + " minutes)");
                        Thread.Sleep(timeToSleep);
                    }
                }
                // These are set after the sleep, so the next delay is measured from the end of
                // this wait.
                lastAuthFail = DateTime.Now;
                authFailCount++;

                Logger.Management().Error("[" + name + " - " + RemoteAddress + "] failed to log in at management. AuthFailCount=" + authFailCount);
            }

            // Returns the shared count, which is 0 after a success.
            failCount = authFailCount;
            return hasAuthenticated;
        }

        TimeSpan timeout;
        public override TimeSpan Timeout {
            // The value is rebuilt on every read from WebsessionTimeout, taken as minutes.
            get { return new TimeSpan(0, Core.App.Config.WebsessionTimeout, 0); }
            set {
                timeout = value;
            }
        }
    }
}
