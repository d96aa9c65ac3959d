/*
 * Keeps one background watcher per device that reloads the device once a minute (once a second in
 * development mode). Each pass resets the panel's UI inactivity timer and ends the panel session
 * when no user session holds it. Instances live in a static dictionary keyed by device OID:
 * GetInstance creates or returns one, Start launches the loop once per instance, and Stop ends the
 * loop and drops the instance so the next GetInstance builds a fresh one. In development mode a
 * pass can also start a separate check that turns the welcome screen off when the device's
 * authorization address points at another server.
 */
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB;
using System;
using System.Collections.Concurrent;
using System.Threading;
using quaravan.ToolBox.Cloud;
using quaravan.Core.App;

namespace quaravan.Core.Hp
{
    public partial class UiInactivityTimer
    {
        /// <summary>
        /// Loop flag read by the worker thread. Stop clears it, and the loop notices once its
        /// current sleep ends.
        /// </summary>
        private bool resetUiInactivityTimerThreadRunning;
        private Thread resetUiInactivityTimerThread;
        private IDevice device;
        /// <summary>
        /// Shared by all devices. Entries are added by GetInstance and removed by Stop, never
        /// replaced in place.
        /// </summary>
        private static ConcurrentDictionary<OID, UiInactivityTimer> dict = new ConcurrentDictionary<OID, UiInactivityTimer>();

        private UiInactivityTimer(IDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns at once if this instance already has a thread. After Stop has nulled the thread,
        /// a new one can be started.
        /// </summary>
        public void Start()
        {
            if (resetUiInactivityTimerThread != null)
            {
                return;
            }

            resetUiInactivityTimerThread = new Thread(delegate ()
            {
                try
                {
                    resetUiInactivityTimerThreadRunning = true;

                    while (resetUiInactivityTimerThreadRunning)
                    {
                        IDevice currentDeviceFromDatabase = null;
                        try
                        {
                            currentDeviceFromDatabase = DataBase.DeviceFactory.FindByOID(device.Oid);
                        }
                        catch (Exception exc)
                        {
                            Logger.General().Error(device.IpAddress, exc.Message);
                        }

                        // A failed lookup also leaves the device null, so a database error stops
                        // the timer the same way a deleted device does.
                        if (currentDeviceFromDatabase == null)
                        {
                            Stop();
                            Logger.General().Info(device.IpAddress, "UiInactivityTimer stopped. Device is null.");
                            break;
                        }

                        try
                        {
                            // Failures to reach the panel are ignored so the loop keeps running.
                            new HpConnector(currentDeviceFromDatabase).UiResetInactivityTimer();
                        }
                        catch { } //Do Nothing. This exception is just annoying...

                        try
                        {
                            // A device without HP data throws here, and the catch below skips the
                            // rest of this pass.
                            bool showWelcomeScreen = currentDeviceFromDatabase.HpOrNull.ShowWelcomeScreen;
                            bool isSessionActive = DataBase.EbxSessionFactory.FindHpOkSession(currentDeviceFromDatabase) != null;
                            bool protectedPage = IsPageWhichShouldRemainOnScreenUntilTimeout(currentDeviceFromDatabase.HpOrNull.LastPage);
                            bool forceProtectedPage = IsPageWhichShouldForceRemainOnScreen(currentDeviceFromDatabase.HpOrNull.LastPage);
                            // Example: with a 120 s timeout and the last page change 130 s ago,
                            // isTimeOut is true.
                            bool isTimeOut = currentDeviceFromDatabase.HpOrNull.LastPageUpdate.AddSeconds(Config.HpWelcomeScreenTimeout) < DateTime.Now ? true : false;

                            // A session is ended only when the page is not forced to stay, the
                            // welcome screen is off and no user session is active. Ordinary pages
                            // end at once; pages from IsPageWhichShouldRemainOnScreenUntilTimeout
                            // end only after the timeout. Example: with a 120 s timeout and no
                            // session, a PRINT page shown for 100 s is kept, and a pass after 120
                            // s ends it. Passes run every 60 s, so the end can come up to a minute
                            // late.
                            if (!forceProtectedPage)
                            {
                                if (!showWelcomeScreen)
                                {
                                    if ((!isSessionActive && !protectedPage) || (isSessionActive == false && isTimeOut == true))
                                    {
                                        new HpConnector(currentDeviceFromDatabase).UiEndSession();
                                    }
                                }
                            }

                            // Runs only in development mode, and only when the welcome screen is
                            // on or a configured device sits on the welcome or login-started page.
                            if (Config.DevelopmentMode && currentDeviceFromDatabase.HpOrNull != null)
                            {
                                if (currentDeviceFromDatabase.HpOrNull.ShowWelcomeScreen ||
                                    (currentDeviceFromDatabase.HpOrNull.IsConfigured && (currentDeviceFromDatabase.HpOrNull.LastPage == HpPage.WELCOME || currentDeviceFromDatabase.HpOrNull.LastPage == HpPage.LOGIN_STARTED)))
                                {
                                    CheckDeviceConfigurationForWelcomeScreenOrMessageScreen(currentDeviceFromDatabase);
                                }
                            }
                        }
                        catch { } //Do Nothing. This exception is just annoying...

                        // A Stop during this sleep takes effect when the sleep ends.
                        Thread.Sleep((Config.DevelopmentMode) ? 1000 : 60000);
                    }
                }
                catch (Exception exc)
                {
                    Logger.System().Error(exc);
                }
            });

            resetUiInactivityTimerThread.Name = SmallBusiness.GetNameForThread();
            resetUiInactivityTimerThread.Start();
            Logger.General().Info(device.IpAddress, "UiInactivityTimer started for device.");
        }

        /// <summary>
        /// Does not wait for the thread; the thread finishes its current pass. Removing the
        /// dictionary entry makes GetInstance return a new instance while the old thread winds
        /// down. The loop also calls this itself when the device is gone.
        /// </summary>
        public void Stop()
        {
            resetUiInactivityTimerThreadRunning = false;
            resetUiInactivityTimerThread = null;

            if (device != null && dict.TryRemove(device.Oid, out _))
            {
                Logger.General().Info(device.IpAddress, "UiInactivityTimer stopped.");
            }
        }

        /// <summary>
        /// Limits this instance to one check thread at a time; the flag is reset in the check's
        /// finally.
        /// </summary>
        private bool checkDeviceThreadRunning = false;
        private void CheckDeviceConfigurationForWelcomeScreenOrMessageScreen(IDevice device)
        {
            if (!checkDeviceThreadRunning)
            {
                new Thread(delegate ()
                {
                    try
                    {
                        checkDeviceThreadRunning = true;
                        // Any exception in the check is swallowed and only the flag is reset.
                        System.Uri uri = new HpConnector(device).GetAuthorizationUri();
                        if (uri != null)
                        {
                            string host = uri.Host;

                            // A host that matches neither Config.IpAddress nor a non-empty
                            // Config.IpAddressExternal is taken to mean another server configured
                            // the device, so the welcome screen is turned off.
                            if (Config.IpAddress != host && (string.IsNullOrEmpty(Config.IpAddressExternal) || Config.IpAddressExternal != host))
                            {
                                if (device != null && device.HpOrNull != null)
                                {
                                    // The flags are set on the device object passed in. The panel
                                    // session is then ended and the change is logged with this
                                    // server's addresses.
                                    device.HpOrNull.ShowWelcomeScreen = false;
                                    device.HpOrNull.IsConfigured = false;
                                    new HpConnector(device).UiEndSession();

                                    string serverInfo = "";
                                    // Only non-empty addresses appear, each with its label and a
                                    // trailing space, followed by the host that was found.
                                    serverInfo += !string.IsNullOrEmpty(Config.IpAddress) ? "IP=" + Config.IpAddress + " " : "";
                                    serverInfo += !string.IsNullOrEmpty(Config.IpAddressExternal) ? "extIP=" + Config.IpAddressExternal + " " : "";

                                    serverInfo += "Current Authorization Address=" + host;
                                    Logger.General().Info(device.IpAddress, "Welcomes Screen deactivated because of Auto-Configuration from another Server. Server " + serverInfo);
                                }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        checkDeviceThreadRunning = false;
                    }
                })
                {
                    Name = SmallBusiness.GetNameForThread()
                }.Start();
            }
        }

        /// <summary>
        /// Check-then-add: if two callers race, the second TryAdd fails and both callers return the
        /// instance stored in the dictionary.
        /// </summary>
        public static UiInactivityTimer GetInstance(IDevice device)
        {
            if (!dict.ContainsKey(device.Oid))
            {
                UiInactivityTimer uiInactivityTimer = new UiInactivityTimer(device);
                dict.TryAdd(device.Oid, uiInactivityTimer);
            }
            return dict[device.Oid];
        }

        /// <summary>
        /// Pages that show the user a result, a message or a choice: without a session they stay
        /// until the welcome-screen timeout instead of being ended at once.
        /// </summary>
        private static bool IsPageWhichShouldRemainOnScreenUntilTimeout(HpPage page)
        {
            return page == HpPage.MESSAGE || page == HpPage.MESSAGE_STARTED || page == HpPage.PRINT || page == HpPage.COPY
                || page == HpPage.SCAN || page == HpPage.PROJECT_SELECTION || page == HpPage.CARD_SELF_ASSIGNMENT || page == HpPage.CREDENTIALS;
        }

        /// <summary>
        /// Pages the timer never ends: service mode and a login in progress.
        /// </summary>
        private static bool IsPageWhichShouldForceRemainOnScreen(HpPage page)
        {
            return page == HpPage.SERVICE_MODE || page == HpPage.SERVICE_MODE_STARTED || page == HpPage.LOGIN_STARTED;
        }
    }
}
