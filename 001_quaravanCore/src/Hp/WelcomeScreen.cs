/*
 * Keeps a welcome or login page on an HP panel: a per-device loop keeps reserving the panel UI for
 * this server's page while the device's welcome-screen setting stays on. Instances are shared per
 * device OID through GetInstance. Start first starts the UiInactivityTimer, then launches one loop
 * thread guarded by startLock and isRunning. Stop asks the loop to finish and ends the panel
 * session. Neither Start nor Stop does anything while the device is in service mode.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Util;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading;

namespace quaravan.Core.Hp
{
    public class WelcomeScreen
    {
        private static ConcurrentDictionary<OID, WelcomeScreen> dict = new ConcurrentDictionary<OID, WelcomeScreen>();
        private IDevice device;
        /// <summary>
        /// isRunning is true while a loop thread exists, and stop is the loop's exit request. Start
        /// and the loop's finally change both under startLock.
        /// </summary>
        private bool isRunning;
        private bool stop;
        private readonly object startLock = new object();


        private WelcomeScreen()
        {
        }

        private WelcomeScreen(IDevice device)
        {
            this.device = device;
        }

        public static WelcomeScreen GetInstance(IDevice device)
        {
            if (!dict.ContainsKey(device.Oid))
            {
                WelcomeScreen welcomeScreen = new WelcomeScreen(device);
                dict.TryAdd(device.Oid, welcomeScreen);
            }
            return dict[device.Oid];
        }

        /// <summary>
        /// Sets the exit flag, then ends the panel session and calls
        /// HpTools.CheckHpForSmartOneOrLicense with true.
        /// </summary>
        public void Stop()
        {
            if (HpTools.CheckIfServiceModeEnabled(device))
            {
                return;
            }

            stop = true;
            new HpConnector(device).UiEndSession();

            HpTools.CheckHpForSmartOneOrLicense(device, true);
        }

        public void Start()
        {
            if (HpTools.CheckIfServiceModeEnabled(device))
            {
                return;
            }

            UiInactivityTimer.GetInstance(device).Start();

            lock (startLock)
            {
                // Clearing a pending stop lets a running loop carry on. If that loop has already
                // left its while, its finally sees the cleared flag and starts a new loop.
                if (stop)
                {
                    stop = false;
                }
                if (isRunning)
                {
                    return;
                }
                isRunning = true;
            }

            new Thread(delegate ()
            {
                string deviceIpAddress = string.Empty;
                bool exitedOnStop = false;
                try
                {
                    isRunning = true;

                    // Counts the passes skipped while a message or password-denied page is shown.
                    int maxCounter = 0;
                    while (!stop)
                    {
                        try
                        {

                            if (device == null)
                            {
                                Logger.General().Error(deviceIpAddress, "Device is null");
                                // Returning here still runs the finally, but exitedOnStop stays
                                // false, so no restart happens.
                                return;
                            }

                            //device aktualisieren, falls es neue Daten von der Datenbank gibt.
                            device = DataBase.DeviceFactory.FindByOID(device.Oid);
                            if (device == null)
                            {
                                Logger.General().Error(deviceIpAddress, "Device is null");
                                return;
                            }

                            deviceIpAddress = device.IpAddress;

                            // Stop sets stop and ends the session. The continue still runs the
                            // finally's 500 ms sleep, and then the while condition ends the loop.
                            if (!device.HpOrNull.ShowWelcomeScreen)
                            {
                                Stop();
                                continue;
                            }

                            try
                            {
                                // && binds tighter than ||, so the UI is reserved unless a message
                                // or password-denied page is shown, and even then on the third
                                // pass. Example: on MESSAGE, passes one and two raise maxCounter
                                // to 1 and 2, and the third reserves the UI and resets it to 0, so
                                // the message stays about 21 s.
                                if (device.HpOrNull.LastPage != HpPage.MESSAGE && device.HpOrNull.LastPage != HpPage.PasswordWriteDenied || maxCounter >= 2)
                                {
                                    // Smartone (badge) login shows the welcome page; Embedded and any other type
                                    // go to remote login.
                                    switch (device.HpOrNull.LoginType)
                                    {
                                        case EHpPanelLoginType.Embedded:
                                            new HpConnector(device).UiReserveContextNoException(HpTools.GetWebServerAddress() + "/?page=credentials&mode=remote_login");
                                            break;
                                        case EHpPanelLoginType.Smartone:
                                            new HpConnector(device).UiReserveContextNoException(HpTools.GetWebServerAddress() + "/?page=welcome");
                                            break;
                                        default:
                                            new HpConnector(device).UiReserveContextNoException(HpTools.GetWebServerAddress() + "/?page=credentials&mode=remote_login");
                                            break;
                                    }

                                    maxCounter = 0;
                                }
                                else
                                {
                                    maxCounter++;
                                }
                            }
                            catch (FaultException exc)
                            {
                                // Faults whose message contains either phrase, in any letter case,
                                // are not logged. Other faults and errors are logged, and the loop
                                // continues.
                                if (!exc.Message.ToLower().Contains("failed to reserve ui context") && !exc.Message.ToLower().Contains("ui is not idle"))
                                    Logger.General().Error(device.IpAddress, exc);
                            }
                            catch (Exception exc)
                            {
                                Logger.General().Error(device.IpAddress, exc);
                            }

                            // Together with the finally's 500 ms, a normal pass waits about 10.5
                            // s; after an error the wait is only 500 ms.
                            Thread.Sleep(10000);
                        }
                        catch (Exception exc)
                        {
                            Logger.General().Error(deviceIpAddress, "Error at WelcomeScreen: " + exc?.ToString());
                        }
                        finally
                        {
                            Thread.Sleep(500);
                        }
                    }
                    // Reached only when the while ends through stop, not when a return or an
                    // exception leaves the loop.
                    exitedOnStop = true;
                }
                catch (Exception exc)
                {
                    Logger.General().Error(deviceIpAddress, exc);
                }
                finally
                {
                    bool restart;
                    lock (startLock)
                    {
                        // A Start that cleared the flag after the loop left needs a new loop.
                        restart = exitedOnStop && !stop;
                        // stop is reset so the next Start begins with a clear flag.
                        isRunning = false;
                        stop = false;
                    }
                    Logger.General().Info(deviceIpAddress, "WelcomeScreen stopped");
                    if (restart)
                    {
                        // An exception must not leave this thread's finally.
                        try
                        {
                            Start();
                        }
                        catch (Exception exc)
                        {
                            Logger.General().Error(deviceIpAddress, exc);
                        }
                    }
                }
            })
            {
                Name = SmallBusiness.GetNameForThread()
            }.Start();
        }
    }
}
