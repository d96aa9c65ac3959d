/*
 * Prepares a multifunction device when a user logs in or a new job arrives. Through an
 * OutputManager it finds or creates the user on the device and then sets the user's prices and
 * budget or turns the balance off. It also renews the device event subscription and can start a
 * quick print. ProcessAtLogin and ProcessAtNewJob fill the instance fields that Process, Run and
 * QuickPrint read afterwards, so each entry point has to set them before Process is called. Run
 * runs either on the calling thread or on a new thread. A static list of serial numbers stops two
 * runs from working on the same Ebx at the same time.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Solvimex;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace quaravan.Core.Util
{
    internal sealed class LoginInitProcess
    {
        /// <summary>
        /// Holds the serial numbers of Ebx devices that a Run is currently working on. It is
        /// static, so every instance shares it.
        /// </summary>
        private static List<string> processes = new List<string>();
        private IDevice device;
        private IUser user;
        private string userLoginName = string.Empty;
        private bool createUser;
        /// <summary>
        /// Set only by ProcessAtLogin. Run reads these two flags to decide whether to start a quick
        /// print and whether to run on its own thread.
        /// </summary>
        private bool quickPrint;
        private bool runAsThread;

        /// <summary>
        /// Allows a missing user to be created on the device. It leaves quickPrint and runAsThread
        /// alone, so on a new instance Run executes synchronously and no quick print starts.
        /// </summary>
        public void ProcessAtNewJob(IDevice device, IUser user, string userLoginName)
        {
            this.device = device;
            this.user = user;
            this.userLoginName = userLoginName;
            this.createUser = true;

            Process();
        }

        public void ProcessAtLogin(IDevice device, IUser user, string userLoginName)
        {
            if (Config.ServerAnalyserIsActive)
            {
                ServerAnalyser.GetInstance().EbxLogins++;
            }
            // In cloud mode the login is still counted by the server analyser, but nothing else
            // happens, not even the LastLogin update.
            if (Config.CloudMode)
                return;

            this.device = device;
            this.user = user;
            this.userLoginName = userLoginName;
            this.createUser = false;

            device.LastLogin = System.DateTime.Now;

            quickPrint = PrintSettingsChecker.CheckQuickPrint(user, device);
            // The thread setting depends on the account type. Pro installations with Balance or
            // Quota accounting use the with-balance config flag, and all other cases use the
            // without-balance flag.
            if (Installation.ProVersion && (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.Quota))
            {
                if (Config.LoginInitProcessWithBalanceAsThread)
                    runAsThread = true;
            }
            else
            {
                if (Config.LoginInitProcessWithoutBalanceAsThread)
                    runAsThread = true;
            }

            // Process may finish synchronously before the Ebx serial and model refresh below
            // starts on its own thread. That refresh runs for Ebx devices only, and its errors are
            // logged against the device.
            Process();

            (new Thread((ThreadStart)(() =>
            {
                try
                {
                    if (device.Type == DeviceType.Ebx)
                    {
                        (new EbxChecker(device)).RefreshSerialNumberAndModel();
                        EbxChecker.UpdateStaple(device);
                    }
                }
                catch (Exception ex)
                {
                    Logger.General().Error(device.UniqueIdentifier, ex);
                }
            })){ Name = SmallBusiness.GetNameForThread("ProcessAtLogin") }).Start();
        }

        /// <summary>
        /// Requires an Ebx device with an Ebx object or an Eb3 device. Any other device gets an
        /// error log and no run.
        /// </summary>
        private void Process()
        {
            if ((device.Type == DeviceType.Ebx && device.EbxOrNull != null) || device.Type == DeviceType.Eb3)
            {
                if (runAsThread)
                {
                    (new Thread(Run) { Name = SmallBusiness.GetNameForThread(nameof(Process)) }).Start();
                }
                else
                {
                    Run();
                }
            }
            else
            {
                Logger.General().Error(device.UniqueIdentifier, "No EbxDevice/Eb3Device.");
            }
        }

        /// <summary>
        /// Only an Ebx with a serial number goes through the user, budget and subscription steps.
        /// Any other device, including Eb3, can at most start a quick print.
        /// </summary>
        private void Run()
        {
            Stopwatch sw = null;

            try
            {
                // The Stopwatch creation is guarded separately. If it fails, sw stays null and the
                // timing log in the finally block throws, which is then swallowed there.
                sw = Stopwatch.StartNew();
            }
            catch { }

            try
            {
                if (device.Type == DeviceType.Ebx && !string.IsNullOrEmpty(device.SerialNumber))
                {
                    // If another run already holds this serial number, this call does nothing for
                    // the device, and no quick print is started either.
                    if (!processes.Contains(device.SerialNumber))
                    {
                        processes.Add(device.SerialNumber);
                        OutputManager outputManager;
                        try
                        {
                            // A failure to get the OutputManager is saved on the device as
                            // OdcaError and rethrown. A success clears OdcaError.
                            outputManager = OutputManager.GetInstance(device, "LoginInitProcess");
                            device.OdcaError = string.Empty;
                        }
                        catch (Exception ex)
                        {
                            EventLogger.Error("event.odca.error", device.UniqueIdentifier, ex.Message);
                            device.OdcaError = ex.Message;
                            throw ex;
                        }

                        string ldap = Config.LdapName;

                        // Sets a 25 second time limit for the user to appear on the device.
                        DateTime timeout = System.DateTime.Now.AddSeconds(25);
                        int userId = outputManager.GetUserIdOnDevice(userLoginName);
                        // A user id of 0 means the user is not on the device. The user is created
                        // only when processing was started by a new job.
                        if (userId == 0 && createUser)
                        {
                            Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "Creating new User '" + user.Name + "' on MFP.");
                            outputManager.CreateUser(user.Name, Config.LdapName);
                        }

                        // Polls every 100 ms until the user id is non-zero or the time limit
                        // passes, which is at most about 250 lookups.
                        while (userId == 0 && System.DateTime.Now < timeout)
                        {
                            Thread.Sleep(100);
                            userId = outputManager.GetUserIdOnDevice(userLoginName);
                        }

                        if (userId > 0)
                        {
                            // The Balance branch always sets prices and the budget. Values come
                            // from the user's balance, limit, reservations in other sessions and
                            // this session's internal budget.
                            if (Installation.ProVersion && user.AccountingType == UserAccType.Balance)
                            {
                                int reservedBudgetInternal = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
                                IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
                                int overhead = Config.BalanceOverhead;
                                // For example, balance 500, limit 0, reserved 120, session
                                // internal 20 and overhead 50 give 500 - 0 - 120 + 20 - 50 = 350.
                                // A balance of 100 gives -50, which is clamped to 0.
                                int budgetInternal = user.Balance.Value - user.Balance.Limit - reservedBudgetInternal + session.BudgetInternal - overhead;
                                if (budgetInternal < 0)
                                    budgetInternal = 0;
                                session.BudgetInternal = budgetInternal;
                                outputManager.SetPrices(new PriceCalculator().GetPrices(user, device), device.IsEco, false);
                                Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "set prices for user '{0}@{1}'", new object[] { user.Name, ldap });
                                outputManager.SetUserBalance(userId, session.BudgetTotal);
                                Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "set budget for user '" + user.Name + "' balance(" + user.Balance.Value + ") - limit(" + user.Balance.Limit + ") - reserved(" + reservedBudgetInternal + ") + session.BudgetInternal(" + session.BudgetInternal + ") - balanceOverhead(" + overhead + ") + session.BudgetExternal(" + session.BudgetExternal + ") = " + session.BudgetTotal);
                            }
                            else if (Installation.ProVersion && user.AccountingType == UserAccType.Quota)
                            {
                                var quotaChecker = new QuotaChecker();
                                // Quota users get the same budget calculation, but only when the
                                // total quota check returns OK. Otherwise neither prices nor
                                // budget are sent and the balance is not disabled.
                                if (quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Total) == QuotaChecker.QuotaCheckerResult.OK)
                                {
                                    int reservedBudgetInternal = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
                                    IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
                                    int overhead = Config.BalanceOverhead;
                                    int budgetInternal = user.Balance.Value - user.Balance.Limit - reservedBudgetInternal + session.BudgetInternal - overhead;
                                    if (budgetInternal < 0)
                                        budgetInternal = 0;
                                    session.BudgetInternal = budgetInternal;
                                    outputManager.SetPrices(new PriceCalculator().GetPrices(user, device), device.IsEco, false);
                                    Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "set prices for user '{0}@{1}'", new object[] { user.Name, ldap });
                                    outputManager.SetUserBalance(userId, session.BudgetTotal);
                                    Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "set budget for user '" + user.Name + "' balance(" + user.Balance.Value + ") - limit(" + user.Balance.Limit + ") - reserved(" + reservedBudgetInternal + ") + session.BudgetInternal(" + session.BudgetInternal + ") - balanceOverhead(" + overhead + ") + session.BudgetExternal(" + session.BudgetExternal + ") = " + session.BudgetTotal);
                                }
                            }
                            else
                            {
                                // For all other accounting types, or outside the Pro version, the
                                // device balance is switched off for this user.
                                outputManager.DisableUserBalance(userId);
                                Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "disable balance for user '{0}@{1}'", new object[] { user.Name, ldap });
                            }
                        }
                        else
                        {
                            Logger.General().Error(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "User '{0}@{1}' not found on MFP", new object[] { userLoginName, ldap });
                        }

                        // The quick print runs on its own thread, so Run does not wait for it.
                        if (quickPrint)
                            (new Thread(QuickPrint) { Name = SmallBusiness.GetNameForThread(nameof(Run)) }).Start();

                        // The event subscription is renewed on every run. Subscriptions from other
                        // listeners are removed unless KeepOtherSubscribes is set.
                        outputManager.RenewOrCreateSubscription();
                        if (!Config.KeepOtherSubscribes)
                            outputManager.UnsubscribeAllForeignEvents();
                    }
                }
                else if (quickPrint)
                {
                    (new Thread(QuickPrint) { Name = SmallBusiness.GetNameForThread(nameof(Run)) }).Start();
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex);
            }
            finally
            {
                try
                {
                    // Removes the serial number on every exit path, so a failed run does not block
                    // later runs on this device.
                    if (device != null)
                        processes.Remove(device.SerialNumber);
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }

                try
                {
                    Logger.General().Info(device.UniqueIdentifier, (runAsThread ? "(Thread) " : "") + "LoginInitProcess done in " + sw.ElapsedMilliseconds + " ms");
                }
                catch { }
            }
        }

        /// <summary>
        /// Has the ParameterizedThreadStart signature. The threads are started without an argument,
        /// so o is not used. Errors are logged and never reach the thread.
        /// </summary>
        private void QuickPrint(object o)
        {
            try
            {
                Logger.General().Info(device.UniqueIdentifier, "Starting Quickprint for User " + user.Name);

                Printing printer = new Printing(device, user);
                printer.QuickPrint();
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }
    }
}
