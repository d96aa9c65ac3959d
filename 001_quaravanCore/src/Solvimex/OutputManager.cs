/*
 * Wraps an Open Platform management client for each e-Bridge X device and caches the wrapper by IP
 * address, so the program can configure the device and manage its event subscriptions, users,
 * balances, prices, roles, workflows, logs and status. GetInstance is the entry point: it checks
 * the device, optionally pings it, and then returns the cached wrapper or builds a new one whose
 * constructor logs in and starts a keep-alive timer. Every instance method hands the shared
 * session token to the client. Most of them also start a debug watchdog thread that logs when the
 * call runs longer than Config.DebugOutputManagementTimeout. A failed keep-alive, or a device
 * missing from the database, evicts the cache entry so the next GetInstance logs in again; logout
 * happens only in the finalizer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using static quaravan.Core.Util.PriceCalculator;
using quaravan.Core.Util.Snmp;
using quaravan.Solvimex.Connector.Misc;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;

using Timer = System.Timers.Timer;

namespace quaravan.Core.Solvimex
{
    /// <summary>
    /// The constructor is private, so instances come only from GetInstance. Each IP has at most one
    /// cached instance, and every caller asking for that IP gets the same object, token and client.
    /// </summary>
    sealed internal class OutputManager
    {
        /// <summary>
        /// Client subclass whose single override reports Config.CurrencyDigitsAfterDecimal to the
        /// base client as its currency decimal digits.
        /// </summary>
        class InnerOutputManagementClient : OutputManagementClient
        {
            /// <summary>
            /// Passes the IP, port and SSL flag straight to the base client. The OutputManager
            /// constructor picks the port from the device's Ssl setting.
            /// </summary>
            public InnerOutputManagementClient(string ip, int port, bool ssl)
                : base(ip, port, ssl)
            {
            }

            /// <summary>
            /// Read from Config on every call, so a changed setting is seen without rebuilding the
            /// client.
            /// </summary>
            public override int CurrencyDigitsAfterDecimal()
            {
                return Config.CurrencyDigitsAfterDecimal;
            }
        }

        /// <summary>
        /// Keyed by IP address, not by Oid. Two device records that report the same IP share one
        /// instance, and RefreshDevice swaps in whichever record the latest caller named.
        /// </summary>
        private static ConcurrentDictionary<string, OutputManager> cache = new ConcurrentDictionary<string, OutputManager>();
        /// <summary>
        /// IPs whose instance is being built right now. GetInstance adds the IP before the login
        /// and removes it in a finally. Other callers for that IP poll this list before trying
        /// their own build.
        /// </summary>
        private static List<string> inProcess = new List<string>();
        /// <summary>
        /// Session token from the constructor's login. Every client call takes it, KeepAlive keeps
        /// it active every 45 s, and the finalizer logs it out.
        /// </summary>
        private sessionTokenType token;
        /// <summary>
        /// Device record, replaced on each RefreshDevice by a fresh database copy. Methods read its
        /// IP for logging and its Ebx settings for SSL choices.
        /// </summary>
        private IDevice device;
        /// <summary>
        /// Created once in the constructor with the IP and port known at that time. RefreshDevice
        /// does not rebuild it, so the connection target stays fixed for the life of the instance.
        /// </summary>
        private InnerOutputManagementClient client;
        private Timer keepAliveTimer;

        /// <summary>
        /// Synchronized on a static method locks on the OutputManager type. Only one GetInstance
        /// runs at a time across all devices, and that lock is held through the login and the
        /// waiting loop inside.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static OutputManager GetInstance(IDevice device, string caller)
        {
            // Accepts only an e-Bridge X record with its Ebx data loaded, because the constructor
            // reads the port, SSL flag and admin credentials from EbxOrNull.
            if (device.Type != DeviceType.Ebx || device.EbxOrNull == null)
            {
                throw new Exception("device is not e-Bridge X");
            }

            // Cloud mode only logs the caller name as an error. The method still goes on to return
            // or build an instance.
            if (Config.CloudMode)
            {
                Logger.General(nameof(GetInstance)).Error(device.IpAddress, "DevelopmentModeCloud is active - OutputManager should not be used! Caller=" + caller);
            }

            string ip = device.IpAddress;

            // With pinging enabled, a host that does not answer within OutputManagerPingTimeout
            // fails before the cache lookup. Even an already cached instance is then not returned.
            if (Config.OutputManagerUsePing && !PingHost.Ping(ip, Config.OutputManagerPingTimeout))
            {
                throw new Exception($"{ip} is not pingable (Timeout={Config.OutputManagerPingTimeout} ms)");
            }

            // Read once, so the debug logs for this call stay consistent even if the setting
            // changes while it runs.
            bool debugLogging = Config.DebugOutputManagement;
            // The watchdog lambda below captures this local. Setting it to false tells the
            // watchdog, when it wakes, that the call has already finished.
            bool timerThreadRun = true;

            if (debugLogging)
            {
                // Debug watchdog: it sleeps for DebugOutputManagementTimeout milliseconds and then
                // logs an error if timerThreadRun is still true. It never interrupts the watched
                // call. Example: with a timeout of 30000, a call that finishes after 12 s produces
                // no log, and one still running after 30 s logs "still running after 30 s".
                // Exceptions inside the thread are caught so they do not escape it. Most methods
                // below open with this same pattern.
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        // The division turns milliseconds into whole seconds for the message, so
                        // 45500 is shown as 45 s.
                        if (timerThreadRun)
                        { Logger.General(nameof(GetInstance)).Error(ip, $"GetInstance is still running after {Config.DebugOutputManagementTimeout / 1000} s. Caller: {caller}"); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetInstance)) };
                timerThread.Start();
            }

            // Only a cache miss builds an instance. A hit skips to RefreshDevice at the end.
            if (!cache.ContainsKey(ip))
            {
                bool wasInProcess = false;

                // 6000 polls of 10 ms each give the 60-second limit that the messages below state.
                int cnt = 6000;
                for (; inProcess.Contains(ip) && cnt > 0; --cnt)
                {
                    // Each poll sleeps 10 ms. wasInProcess records that at least one wait
                    // happened, which allows reuse of a build that another caller finished.
                    Thread.Sleep(10);
                    wasInProcess = true;
                }
                // cnt reaches 0 only when the IP stayed in inProcess for all 6000 polls. Otherwise
                // the loop ended because the IP left the list.
                if (cnt <= 0)
                {
                    Logger.General(nameof(GetInstance)).Error(ip, "Couldn't GetInstance of OutputManager in 60 seconds.");
                    throw new Exception("Couldn't GetInstance of OutputManager in 60 seconds.");
                }

                // After waiting, another caller may have finished building the instance, and it is
                // reused. If that build failed, the cache is still empty and this call goes on to
                // its own login.
                if (wasInProcess && cache.ContainsKey(ip))
                {
                    timerThreadRun = false;

                    if (debugLogging)
                    {
                        Logger.General(nameof(GetInstance)).Info(ip, $"Caller: {caller} Using cache (inProcess).");
                    }
                    // Clears the watchdog flag first, so a slow reuse path is not reported after
                    // it returned.
                    return cache[ip].RefreshDevice(device);
                }

                try
                {
                    // Marked before the constructor runs, so other callers for this IP wait
                    // instead of starting a second login.
                    inProcess.Add(ip);

                    if (debugLogging)
                    {
                        Logger.General(nameof(GetInstance)).Info(ip, $"Caller: {caller} Getting new OutputManager.");
                    }
                    // The constructor logs in. If it throws, nothing is cached, the finally below
                    // clears inProcess, and the exception reaches the caller with timerThreadRun
                    // still true, so the watchdog (when enabled) logs it as still running.
                    var outputManager = new OutputManager(device);
                    // TryAdd leaves an existing entry in place. The value returned below is always
                    // read back from the cache rather than taken from this local.
                    cache.TryAdd(device.IpAddress, outputManager);
                    if (debugLogging)
                    {
                        Logger.General(nameof(GetInstance)).Info(ip, $"Caller: {caller} Getting new OutputManager done.");
                    }
                }
                finally
                {
                    // Runs on success and failure alike, so a failed login does not leave the IP
                    // blocked for the next caller.
                    inProcess.Remove(ip);
                }
            }
            else
            {
                if (debugLogging)
                {
                    Logger.General(nameof(GetInstance)).Info(ip, $"Caller: {caller} Using cache.");
                }
            }

            // Cleared before RefreshDevice, so a database miss thrown from there is not also
            // reported by the watchdog.
            timerThreadRun = false;

            // Both paths end here or at the reuse return. RefreshDevice can throw and evict the
            // entry when the device's Oid is no longer in the database.
            return cache[ip].RefreshDevice(device);
        }

        public static void RemoveInstance(IDevice device)
        {
            // Drops the cache entry and stops its keep-alive timer; no logout happens here. Callers
            // already holding the instance can keep using it, and the logout runs only in the finalizer.
            if (cache.ContainsKey(device.IpAddress))
            {
                OutputManager outputManager;
                // The timer is stopped only when this call actually removed the entry and the
                // instance has a timer.
                if (cache.TryRemove(device.IpAddress, out outputManager) && outputManager.keepAliveTimer != null)
                { outputManager.keepAliveTimer.Stop(); }
                Logger.General(nameof(RemoveInstance)).Info(device.IpAddress, "Was removed from cache");
            }
        }
        /// <summary>
        /// Runs only from GetInstance. The client must exist before GetToken, and the timer is
        /// created only after a token was obtained, so a failed login leaves no timer behind.
        /// </summary>
        private OutputManager(IDevice device)
        {
            this.device = device;
            // The port is PortSsl when the device uses SSL and Port otherwise. The same Ssl flag
            // goes to the client.
            client = new InnerOutputManagementClient(device.IpAddress, device.EbxOrNull.Ssl ? device.EbxOrNull.PortSsl : device.EbxOrNull.Port, device.EbxOrNull.Ssl);
            // DateTime.Now before and after the login gives the elapsed TimeSpan written to the
            // log.
            DateTime time = DateTime.Now;
            Logger.General(".ctor").Info(device.IpAddress, "Getting token");
            // Logs in with the device's admin account. The returned token is the session that
            // every later call on this instance uses.
            token = client.GetToken(device.EbxOrNull.AdminName, device.EbxOrNull.AdminPass);
            Logger.General(".ctor").Info(device.IpAddress, $"Login. Time to get Token {(DateTime.Now - time)}");

            // Keep-alive every 45000 ms (45 s). The timer is kept in keepAliveTimer so RemoveInstance
            // can stop it; KeepAlive stops it through its source argument.
            Timer timer = new Timer();
            keepAliveTimer = timer;
            // With no SynchronizingObject, Elapsed runs on a thread-pool thread, so KeepAlive can
            // overlap with calls that other threads make on this instance.
            timer.Elapsed += KeepAlive;
            timer.Interval = 45000;
            // Setting Enabled starts the timer. AutoReset is left at its default of true, so it
            // keeps firing until something stops it.
            timer.Enabled = true;
        }

        /// <summary>
        /// Reloads the device from the database by Oid and returns this, so GetInstance can return
        /// the result directly. Client and token stay as they are; only the device record changes.
        /// </summary>
        public OutputManager RefreshDevice(IDevice newDevice)
        {
            // A different Oid for a cached IP means another device record now reports that IP.
            // This is only logged; the instance is kept.
            if (device != null && device.Oid != newDevice.Oid)
            {
                Logger.General(nameof(RefreshDevice)).Info(newDevice.IpAddress, "Refreshing device");
            }
            // The stored device becomes the database copy, not the object passed in. Changes the
            // caller made in memory but did not save are not seen here.
            device = DataBase.DeviceFactory.FindByOID(newDevice.Oid);
            if (device == null)
            {
                Logger.General(nameof(RefreshDevice)).Error(newDevice.IpAddress, "Device with Oid: " + newDevice.Oid + " was not found in DB. Please try again.");
                // On a miss, the cache entry for the IP is dropped and its timer stopped before
                // the throw, so the next GetInstance logs in again.
                RemoveInstance(newDevice);
                throw new Exception("Device with Oid: " + newDevice.Oid + " was not found in DB. Please try again.");
            }
            return this;
        }

        /// <summary>
        /// Timer callback, every 45 s. Any exception from KeepSessionAlive ends this instance's
        /// keep-alive: the timer is stopped and the IP leaves the cache, so the next GetInstance
        /// builds a new instance with a new login. Code already holding this instance keeps using
        /// it and its token.
        /// </summary>
        private void KeepAlive(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Local to each tick, so every timer firing has its own watchdog flag.
                bool timerThreadRun = true;
                if (Config.DebugOutputManagement)
                {
                    Thread timerThread = new Thread(() =>
                    {
                        try
                        {
                            Thread.Sleep(Config.DebugOutputManagementTimeout);
                            if (timerThreadRun)
                            { Logger.General(nameof(KeepAlive)).Error(device.IpAddress, $"KeepAlive is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                        }
                        catch (Exception)
                        { }
                    })
                    { Name = SmallBusiness.GetNameForThread(nameof(KeepAlive)) };
                    timerThread.Start();
                }
                try
                {
                    // The catch below stops the timer through the source argument, which is the
                    // same Timer object stored in keepAliveTimer.
                    client.KeepSessionAlive(token);
                }
                catch
                {
                    ((Timer)source).Stop();
                    // Removes whatever is cached for this IP. That is this instance unless the
                    // entry was already replaced.
                    if (cache.ContainsKey(device.IpAddress))
                    {
                        OutputManager outputManager;
                        cache.TryRemove(device.IpAddress, out outputManager);
                    }
                }
                finally
                {
                    // Cleared whether the keep-alive succeeded or failed, so the watchdog reports
                    // only a tick that is actually still running.
                    timerThreadRun = false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner client call, such as during watchdog setup or
                // cache removal, and logs them as system errors so they do not escape the timer
                // callback.
                Logger.System(nameof(KeepAlive)).Error(ex);
            }
        }

        /// <summary>
        /// Finalizer: runs when the garbage collector reclaims an instance. In this code it is the
        /// only place the session is logged out.
        /// </summary>
        ~OutputManager()
        {
            try
            {
                if (token != null)
                {
                    // Logout errors are ignored, so a session the device already dropped does not
                    // stop the client from being closed.
                    client.Logout(token);
                }
            }
            catch
            { }
            finally
            {
                // Closed in the finally, so the client is released whether or not logout worked.
                if (client != null)
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Pushes the program's configuration to the device in a fixed order: MDS, directory
        /// service, security, EWB, panel, home screen, energy saving, then prices. SetSecurity
        /// receives the same LdapName and LdapName_RBAC names that SetDirectoryService registers
        /// one step earlier. Each failure writes an autoconfig event and a log entry; most steps
        /// then rethrow and the later steps are skipped.
        /// </summary>
        public void AutoConfigure()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, $"AutoConfigure is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(AutoConfigure)) };
                timerThread.Start();
            }
            try
            {
                try
                {
                    // First step. A failure here stops the whole sequence before any directory or
                    // security setting is touched.
                    DisabledMDS();
                }
                catch (Exception e)
                {
                    EventLogger.Error("event.autoconfig.error", device.IpAddress, "Disable MDS --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    // A bare throw keeps the original exception and stack trace for the caller.
                    throw;
                }

                try
                {
                    // Must succeed before SetSecurity, which refers to the directory names created
                    // here.
                    SetDirectoryService();
                }
                catch (Exception e)
                {
                    EventLogger.Error("event.autoconfig.error", device.IpAddress, "Set directory service --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    throw;
                }

                try
                {
                    // SetSecurity is the only step with a failure message it tolerates.
                    SetSecurity();
                }
                catch (Exception e)
                {
                    // This exact message text counts as a partial result: it is logged as info and
                    // the sequence continues. Any other security failure stops the sequence.
                    if (e.Message.Contains("One or more of the security settings are not set"))
                    {
                        Logger.General(nameof(AutoConfigure)).Info(device.IpAddress, e.Message);
                    }
                    else
                    {
                        EventLogger.Error("event.autoconfig.error", device.IpAddress, "Set security --> " + e.Message);
                        Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                        throw;
                    }
                }

                try
                {
                    // Like the steps before it, a failure here is rethrown and the panel, home
                    // screen, energy and price steps are skipped.
                    SetEwb();
                }
                catch (Exception e)
                {
                    EventLogger.Error("event.autoconfig.error", device.IpAddress, "Set EWB -->" + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    throw;
                }

                try
                {
                    // The panel step reuses the IP, port and SSL choice that the EWB step just
                    // sent.
                    SetPanel();
                }
                catch (Exception e)
                {
                    EventLogger.Error("event.autoconfig.error", device.IpAddress, "Set panel --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    // Unlike the other steps, a panel failure is rethrown as a new Exception
                    // carrying the localized event text with the IP and message. The original
                    // exception type and stack trace are not passed on.
                    throw new Exception(string.Format(Text.GetText("event.autoconfig.error"), device.IpAddress, "Set panel --> " + e.Message));
                }

                try
                {
                    // The only step whose failure is swallowed. A home screen error is logged as a
                    // warning and the sequence goes on.
                    SetHomeScreen();
                }
                catch (Exception e)
                {
                    EventLogger.Warning("event.autoconfig.error", device.IpAddress, "Set home screen --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                }

                try
                {
                    // Only the auto-clear time is set in this step.
                    SetEnergySaveSetting();
                }
                catch (Exception e)
                {
                    // Logged as a warning event, yet still rethrown, so prices are not set when
                    // this step fails.
                    EventLogger.Warning("event.autoconfig.error", device.IpAddress, "Set energy settings --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    throw;
                }

                try
                {
                    // Sends a freshly constructed Prices, so the device receives whatever values
                    // that type holds by default. isAutoConfig is true on this path and is passed
                    // through to the client.
                    SetPrices(new Prices(), device.IsEco, true);
                }
                catch (Exception e)
                {
                    EventLogger.Warning("event.autoconfig.error", device.IpAddress, "Set prices --> " + e.Message);
                    Logger.General(nameof(AutoConfigure)).Error(device.IpAddress, e);
                    throw;
                }
            }
            finally
            {
                // Cleared on every exit, including the rethrows above. Each step also runs its own
                // watchdog, so a slow step can be reported twice.
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Public, so it can also run outside AutoConfigure. The LdapName_RBAC name it passes is
        /// registered by SetDirectoryService only when RbacSsl is false.
        /// </summary>
        public void SetSecurity()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetSecurity)).Error(device.IpAddress, $"SetSecurity is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetSecurity)) };
                timerThread.Start();
            }
            try
            {
                // Every option is read from Config at call time, so a changed flag takes effect on
                // the next call without rebuilding the instance.
                client.SetSecurity(token, Config.AutoConfigExtraLogging, Config.DebugAutoConfig1, Config.DebugAutoConfig2, Config.CardAutoChangeLoginUser, Config.CardEnebleGuidanceScreen, Config.EnablePinAuth, Config.RbacSsl, Config.AutoConfigAuthDeletePrintjob, Config.LdapName, Config.LdapName + "_RBAC");
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Registers the program's directory server on the device under Config.LdapName. The entry
        /// points at Config.IpAddress with both the plain and the SSL LDAP ports and the configured
        /// base DN and admin account.
        /// </summary>
        private void SetDirectoryService()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetDirectoryService)).Error(device.IpAddress, $"SetDirectoryService is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetDirectoryService)) };
                timerThread.Start();
            }
            try
            {
                client.SetDirectoryService(token, Config.LdapName, 1, Config.IpAddress,
                    Config.LdapPortNoSsl, Config.LdapPortSsl, true, Config.LdapBaseDN,
                    Config.LdapAdminName, Config.LdapAdminPass, Config.AutoConfigExtraLogging);
                // With RbacSsl off, a second entry named LdapName_RBAC is added. It differs from
                // the first only in the name suffix, the argument changed from 1 to 2, and the
                // boolean flipped from true to false.
                if (!Config.RbacSsl)
                {
                    client.SetDirectoryService(token, Config.LdapName + "_RBAC", 2, Config.IpAddress,
                        Config.LdapPortNoSsl, Config.LdapPortSsl, false, Config.LdapBaseDN,
                        Config.LdapAdminName, Config.LdapAdminPass, Config.AutoConfigExtraLogging);
                }
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Single client call with the token, used as the first AutoConfigure step. Errors
        /// propagate to AutoConfigure.
        /// </summary>
        private void DisabledMDS()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(DisabledMDS)).Error(device.IpAddress, $"DisabledMDS is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(DisabledMDS)) };
                timerThread.Start();
            }
            try
            {
                // No retry here; AutoConfigure decides what a failure means.
                client.DisabledMDS(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Sends the EWB settings: this program's IP and HTTP port, the extra-logging flag, and the
        /// SSL choice from GetEwbSsl.
        /// </summary>
        private void SetEwb()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetEwb)).Error(device.IpAddress, $"SetEwb is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetEwb)) };
                timerThread.Start();
            }
            try
            {
                // GetEwbSsl is evaluated per call, so a device-level override saved in the
                // database is picked up after the next RefreshDevice.
                client.SetEwb(token, Config.IpAddress, Config.HttpPort, Config.AutoConfigExtraLogging, GetEwbSsl());
            }
            finally
            {
                timerThreadRun = false;
            }
        }
        /// <summary>
        /// Public, so it can also be called outside AutoConfigure. It sends the default screen,
        /// both function key settings, and the same IP, port and SSL choice as SetEwb.
        /// </summary>
        public void SetPanel()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetPanel)).Error(device.IpAddress, $"SetPanel is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetPanel)) };
                timerThread.Start();
            }
            try
            {
                // Errors propagate. Inside AutoConfigure they are wrapped into a new exception.
                client.SetPanel(token, Config.AutoConfigDefaultScreen, Config.IpAddress, Config.HttpPort, GetEwbSsl(), Config.AutoConfigFunctionKey1, Config.AutoConfigFunctionKey2, Config.AutoConfigExtraLogging);
            }
            finally
            {
                timerThreadRun = false;
            }
        }
        /// <summary>
        /// Does nothing unless AutoConfigBririToIconOnHomeScreen is set. When it is set, it sends
        /// two label texts, the program's address and Application.BaseDirectory to the client.
        /// </summary>
        private void SetHomeScreen()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetHomeScreen)).Error(device.IpAddress, $"SetHomeScreen is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetHomeScreen)) };
                timerThread.Start();
            }
            try
            {
                if (Config.AutoConfigBririToIconOnHomeScreen)
                {
                    string text1 = Text.GetText("home_screen.text1");
                    // GetText is treated as returning the key itself when no translation exists.
                    // In that case the label is sent empty rather than showing the key.
                    if (text1 == "home_screen.text1")
                    {
                        text1 = string.Empty;
                    }

                    // Labels are cut to 16 characters. A 20-character text keeps only its first
                    // 16; a 10-character one is unchanged.
                    if (text1.Length > 16)
                    {
                        text1 = text1.Substring(0, 16);
                    }


                    // Same lookup, fallback and 16-character cut as the first label.
                    string text2 = Text.GetText("home_screen.text2");
                    if (text2 == "home_screen.text2")
                    {
                        text2 = string.Empty;
                    }
                    if (text2.Length > 16)
                    {
                        text2 = text2.Substring(0, 16);
                    }

                    // DebugAutoConfig3 is passed only on this call; the other steps use
                    // DebugAutoConfig1 and 2 through SetSecurity.
                    client.SetHomeScreen(token, Config.IpAddress, Config.HttpPort, Application.BaseDirectory, text1, text2, Config.AutoConfigExtraLogging, Config.DebugAutoConfig3, GetEwbSsl());
                }
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Public wrapper that sends only Config.AutoConfigAutoClearTime. No other energy value is
        /// set here.
        /// </summary>
        public void SetEnergySaveSetting()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetEnergySaveSetting)).Error(device.IpAddress, $"SetEnergySaveSetting is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetEnergySaveSetting)) };
                timerThread.Start();
            }
            try
            {
                // Errors propagate. AutoConfigure logs them as a warning and rethrows.
                client.SetEnergySaveSetting(token, Config.AutoConfigAutoClearTime);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// For each of device, user and workflow events, first tries to renew the subscription for
        /// this program's address, and when renewal throws, tries a new subscription. Every failure
        /// is only logged, so the method returns normally even if all six calls fail, and a failure
        /// for one kind does not skip the others.
        /// </summary>
        public void RenewOrCreateSubscription()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, $"RenewOrCreateSubscription is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(RenewOrCreateSubscription)) };
                timerThread.Start();
            }
            try
            {
                // Single-entry list holding this program's event endpoint, built from Config by
                // GetAddressList.
                var addressList = GetAddressList();
                // Times the three renew-or-subscribe pairs for the closing log line.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                try
                {
                    // Renewal is tried first, so an existing subscription is kept rather than
                    // duplicated.
                    client.RenewDeviceEventsSubscription(token, addressList);
                    Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "renewed subscription of device events");
                }
                catch (Exception e)
                {
                    Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, e.Message);
                    try
                    {
                        // Reached only when renewal threw, for example when no subscription exists
                        // yet.
                        client.SubscribeDeviceEvents(token, addressList);
                        Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "subscribed device events");
                    }
                    catch (Exception ex)
                    {
                        Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, ex.Message);
                    }
                }

                try
                {
                    // Same renew-then-subscribe fallback for user events, independent of the
                    // device-events result.
                    client.RenewUserEventsSubscription(token, addressList);
                    Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "renewed subscription of user events");
                }
                catch (Exception e)
                {
                    Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, e.Message);
                    try
                    {
                        client.SubscribeUserEvents(token, addressList);
                        Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "subscribed user events");
                    }
                    catch (Exception ex)
                    {
                        Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, ex.Message);
                    }
                }

                try
                {
                    // Same fallback again for workflow events.
                    client.RenewWorkflowEventsSubscription(token, addressList);
                    Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "renewed subscription of workflow events");
                }
                catch (Exception e)
                {
                    Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, e.Message);
                    try
                    {
                        client.SubscribeWorkflowEvents(token, addressList);
                        Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "subscribed workflow events");
                    }
                    catch (Exception ex)
                    {
                        Logger.General(nameof(RenewOrCreateSubscription)).Error(device.IpAddress, ex.Message);
                    }
                }

                // The elapsed time covers all six possible calls, including the failed ones.
                Logger.General(nameof(RenewOrCreateSubscription)).Info(device.IpAddress, "Done in " + stopwatch.ElapsedMilliseconds + "ms");
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        private static string[] GetAddressList()
        {
            string addr = (Config.UseHttpsForSubscribes ? "https://" : "http://");
            addr += Config.IpAddress + ":" + Config.OpenPlatformPort + "/" + Config.OpenPlatformEntryPoint;
            // Always exactly one entry, which is why UnsubscribeAllForeignEvents reads only index
            // 0.
            return new[] { addr };
        }

        /// <summary>
        /// Returns the subscriber addresses the device reports for device events.
        /// UnsubscribeAllForeignEvents modifies this list in place before using it.
        /// </summary>
        public List<string> GetDeviceEventsSubscription()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetDeviceEventsSubscription)).Error(device.IpAddress, $"GetDeviceEventsSubscription is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetDeviceEventsSubscription)) };
                timerThread.Start();
            }
            try
            {
                // Errors propagate. UnsubscribeAllForeignEvents catches them and skips every
                // unsubscribe.
                return client.GetDeviceEventsSubscription(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Same as the device-events query, for user events.
        /// </summary>
        public List<string> GetUserEventsSubscription()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetUserEventsSubscription)).Error(device.IpAddress, $"GetUserEventsSubscription is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetUserEventsSubscription)) };
                timerThread.Start();
            }
            try
            {
                return client.GetUserEventsSubscription(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Same as the device-events query, for workflow events.
        /// </summary>
        public List<string> GetWorkflowEventsSubscription()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetWorkflowEventsSubscription)).Error(device.IpAddress, $"GetWorkflowEventsSubscription is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetWorkflowEventsSubscription)) };
                timerThread.Start();
            }
            try
            {
                return client.GetWorkflowEventsSubscription(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Unlike most wrappers here, it catches and logs client errors instead of throwing, so
        /// callers cannot tell from the return whether the unsubscribe worked.
        /// </summary>
        public void UnsubscribeDeviceEvents(string[] addressList)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UnsubscribeDeviceEvents)).Error(device.IpAddress, $"UnsubscribeDeviceEvents is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UnsubscribeDeviceEvents)) };
                timerThread.Start();
            }
            try
            {
                // addressList is passed unchanged. The caller chooses which subscribers to remove.
                client.UnsubscribeDeviceEvents(token, addressList);
            }
            catch (Exception ex)
            {
                Logger.General(nameof(UnsubscribeDeviceEvents)).Error(device.IpAddress, ex.Message);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Same catch-and-log behaviour as UnsubscribeDeviceEvents, for user events.
        /// </summary>
        public void UnsubscribeUserEvents(string[] addressList)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UnsubscribeUserEvents)).Error(device.IpAddress, $"UnsubscribeUserEvents is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UnsubscribeUserEvents)) };
                timerThread.Start();
            }
            try
            {
                client.UnsubscribeUserEvents(token, addressList);
            }
            catch (Exception ex)
            {
                Logger.General(nameof(UnsubscribeUserEvents)).Error(device.IpAddress, ex.Message);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Same catch-and-log behaviour as UnsubscribeDeviceEvents, for workflow events.
        /// </summary>
        public void UnsubscribeWorkflowEvents(string[] addressList)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UnsubscribeWorkflowEvents)).Error(device.IpAddress, $"UnsubscribeWorkflowEvents is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UnsubscribeWorkflowEvents)) };
                timerThread.Start();
            }
            try
            {
                client.UnsubscribeWorkflowEvents(token, addressList);
            }
            catch (Exception ex)
            {
                Logger.General(nameof(UnsubscribeWorkflowEvents)).Error(device.IpAddress, ex.Message);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Removes this program's own address from all three subscription kinds by calling the
        /// client directly, not the wrappers above.
        /// </summary>
        public void UnsubscribeAllOwnEvents()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UnsubscribeAllOwnEvents)).Error(device.IpAddress, $"UnsubscribeAllOwnEvents is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UnsubscribeAllOwnEvents)) };
                timerThread.Start();
            }
            try
            {
                // The same endpoint that RenewOrCreateSubscription registers, so this undoes
                // exactly that subscription.
                var addressList = GetAddressList();

                // The three calls share one try. If the device-events unsubscribe throws, the user
                // and workflow ones are not attempted, and the error is only logged.
                try
                {
                    client.UnsubscribeDeviceEvents(token, addressList);
                    client.UnsubscribeUserEvents(token, addressList);
                    client.UnsubscribeWorkflowEvents(token, addressList);
                }
                catch (Exception e)
                {
                    Logger.General(nameof(UnsubscribeAllOwnEvents)).Error(device.IpAddress, e.Message);
                }
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Reads all three subscriber lists, drops this program's own address, and unsubscribes
        /// every other address, so only the own subscription remains.
        /// </summary>
        public void UnsubscribeAllForeignEvents()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UnsubscribeAllForeignEvents)).Error(device.IpAddress, $"UnsubscribeAllForeignEvents is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UnsubscribeAllForeignEvents)) };
                timerThread.Start();
            }
            try
            {
                var addressList = GetAddressList();

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                try
                {
                    // These go through the public wrappers, so each starts its own watchdog. An
                    // exception from any of them skips every unsubscribe below and lands in the
                    // catch.
                    List<string> deviceEvents = GetDeviceEventsSubscription();
                    List<string> userEvents = GetUserEventsSubscription();
                    List<string> workflowEvents = GetWorkflowEventsSubscription();

                    // List.Remove deletes only the first exact, case-sensitive match. Example:
                    // [own, A, B] becomes [A, B] and both A and B are unsubscribed, while [A]
                    // stays [A].
                    deviceEvents.Remove(addressList[0]);
                    userEvents.Remove(addressList[0]);
                    workflowEvents.Remove(addressList[0]);

                    // Empty lists are skipped, so no call is made with an empty array.
                    if (deviceEvents.Count > 0)
                    {
                        // The Unsubscribe wrappers catch their own errors, so a failure for one
                        // kind does not stop the next kinds.
                        UnsubscribeDeviceEvents(deviceEvents.ToArray());
                    }
                    if (userEvents.Count > 0)
                    {
                        UnsubscribeUserEvents(userEvents.ToArray());
                    }
                    if (workflowEvents.Count > 0)
                    {
                        UnsubscribeWorkflowEvents(workflowEvents.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    Logger.General(nameof(UnsubscribeAllForeignEvents)).Error(device.IpAddress, ex.Message);
                }

                // Logged even after a failure, with the time spent up to that point.
                Logger.General(nameof(UnsubscribeAllForeignEvents)).Info(device.IpAddress, "Done in " + stopwatch.ElapsedMilliseconds + "ms");
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Creates a user with the given name and domain on the device. Errors propagate to the
        /// caller.
        /// </summary>
        public void CreateUser(string name, string domain)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(CreateUser)).Error(device.IpAddress, $"CreateUser is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(CreateUser)) };
                timerThread.Start();
            }
            try
            {
                client.CreateUser(token, name, domain);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Looks up the user's id with Config.LdapName passed as the third argument. Errors
        /// propagate.
        /// </summary>
        public int GetUserIdOnDevice(string userName)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetUserIdOnDevice)).Error(device.IpAddress, $"GetUserIdOnDevice is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetUserIdOnDevice)) };
                timerThread.Start();
            }
            try
            {
                return client.GetUserIdOnDevice(token, userName, Config.LdapName);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Returns the client's list of users unchanged.
        /// </summary>
        public List<basicUserInfoType> GetUsersOnDevice()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetUsersOnDevice)).Error(device.IpAddress, $"GetUsersOnDevice is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetUsersOnDevice)) };
                timerThread.Start();
            }
            try
            {
                return client.GetUsersOnDevice(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Reads the balance of the user with the given device id. The int is passed through
        /// unchanged.
        /// </summary>
        public int GetUserBalance(int id)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetUserBalance)).Error(device.IpAddress, $"GetUserBalance is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetUserBalance)) };
                timerThread.Start();
            }
            try
            {
                return client.GetUserBalance(token, id);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Writes the balance value as given. No conversion or range check happens here.
        /// </summary>
        public void SetUserBalance(int id, int balance)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetUserBalance)).Error(device.IpAddress, $"SetUserBalance is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetUserBalance)) };
                timerThread.Start();
            }
            try
            {
                client.SetUserBalance(token, id, balance);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Disables the balance for the given user id. Errors propagate to the caller.
        /// </summary>
        public void DisableUserBalance(int id)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(DisableUserBalance)).Error(device.IpAddress, $"DisableUserBalance is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(DisableUserBalance)) };
                timerThread.Start();
            }
            try
            {
                client.DisableUserBalance(token, id);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Copies the program's Prices into the device price structure and sends it with either the
        /// eco or the normal client call.
        /// </summary>
        public void SetPrices(Prices prices, bool isEco, bool isAutoConfig)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SetPrices)).Error(device.IpAddress, $"SetPrices is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SetPrices)) };
                timerThread.Start();
            }
            try
            {
                // A new EbxPrices is filled field by field on each call, so nothing carries over
                // between calls.
                EbxPrices manPrices = new EbxPrices();
                manPrices.FullColorSmall = prices.FullColorSmall;
                manPrices.FullColorLarge = prices.FullColorLarge;
                manPrices.TwinColorSmall = prices.TwinColorSmall;
                manPrices.TwinColorLarge = prices.TwinColorLarge;
                manPrices.BlackSmall = prices.BlackSmall;
                manPrices.BlackLarge = prices.BlackLarge;
                // Prices has no separate mono color values, so the mono color fields reuse the
                // twin color small and large values.
                manPrices.MonoColorSmall = prices.TwinColorSmall;
                manPrices.MonoColorLarge = prices.TwinColorLarge;
                // ScanBlack and ScanColor map to BlackScan and ColorScan; only the names differ.
                manPrices.BlackScan = prices.ScanBlack;
                manPrices.ColorScan = prices.ScanColor;
                manPrices.ErasableBlueLarge = prices.ErasableBlueLarge;
                manPrices.ErasableBlueSmall = prices.ErasableBlueSmall;
                // Logs the whole price set before sending, so the values appear in the log even
                // when the call fails.
                Logger.General(nameof(SetPrices)).Info(device.IpAddress, manPrices.ToString());
                // isEco selects SetPricesForEco. AutoConfigure passes device.IsEco here.
                if (!isEco)
                {
                    client.SetPrices(token, manPrices, isAutoConfig);
                }
                else
                {
                    client.SetPricesForEco(token, manPrices, isAutoConfig);
                }
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Sends the names of every EbxPermission value to the device together with a no-color
        /// flag, and returns the client's result.
        /// </summary>
        public bool UpdateRoles()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(UpdateRoles)).Error(device.IpAddress, $"UpdateRoles is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(UpdateRoles)) };
                timerThread.Start();
            }
            try
            {
                bool noColor = false;

                // A device listed in ForceDeviceNoColorRole by UniqueIdentifier is treated as
                // no-color without asking the device.
                if (Config.ForceDeviceNoColorRole.Contains(device.UniqueIdentifier))
                {
                    noColor = true;
                }
                else
                {
                    try
                    {
                        // Otherwise the device is asked over SNMP. If that throws, noColor stays
                        // false, the error is logged and an event is raised, and the roles are
                        // still updated.
                        noColor = new Snmp(device, 0, true).HasNoColorToner();
                    }
                    catch (Exception e)
                    {
                        Logger.General(nameof(UpdateRoles)).Error(device.IpAddress, e);
                        EventLogger.Error("event.cant.detect.color_role", device.IpAddress, e.Message);
                    }
                }

                // Names are read from the enum at call time, so a value added to EbxPermission is
                // sent without other changes here.
                return client.UpdateRoles(token, Enum.GetNames(typeof(EbxPermission)), noColor);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Unlike the other wrappers, it has no debug watchdog and returns the client's int result
        /// directly.
        /// </summary>
        public int RemoveAllRoles()
        {
            return client.RemoveAllRoles(token);
        }

        public operationLogType GetLogForWorkflowId(string workflowID)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetLogForWorkflowId)).Error(device.IpAddress, $"GetLogForWorkflowId is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetLogForWorkflowId)) };
                timerThread.Start();
            }
            try
            {
                // The workflow ID is logged before the call, so a hanging or failing call still
                // shows which workflow was requested.
                Logger.General(nameof(GetLogForWorkflowId)).Info(device.IpAddress, "getting log for workflow '" + workflowID + "'");
                return client.GetLogForWorkflowId(token, workflowID);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// The IDs are joined into one quoted, comma-separated log line; for example [a, b] logs
        /// 'a', 'b'. A null list throws on ToArray before the client is called.
        /// </summary>
        public operationLogType GetLogsForWorkflows(List<string> workflowIDs)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetLogsForWorkflows)).Error(device.IpAddress, $"GetLogsForWorkflows is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetLogsForWorkflows)) };
                timerThread.Start();
            }
            try
            {
                Logger.General(nameof(GetLogsForWorkflows)).Info(device.IpAddress, "getting logs for workflows '" + string.Join("', '", workflowIDs.ToArray()) + "'");
                return client.GetLogsForWorkflows(token, workflowIDs);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Logs the request and returns the client's array of all workflows unchanged.
        /// </summary>
        public workflowType[] GetAllWorkFlows()
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetAllWorkFlows)).Error(device.IpAddress, $"GetAllWorkFlows is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetAllWorkFlows)) };
                timerThread.Start();
            }
            try
            {
                Logger.General(nameof(GetAllWorkFlows)).Info(device.IpAddress, "get all workflows");
                return client.GetAllWorkflows(token);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Returns an array even though a single ID is requested; the array comes straight from the
        /// client.
        /// </summary>
        public workflowType[] GetWorkFlow(string workflowID)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetWorkFlow)).Error(device.IpAddress, $"GetWorkFlow is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetWorkFlow)) };
                timerThread.Start();
            }
            try
            {
                Logger.General(nameof(GetWorkFlow)).Info(device.IpAddress, "get workflow with ID " + workflowID);
                return client.GetWorkflow(token, workflowID);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Never throws from the client call. The result starts as unexpectedError and stays that
        /// way when the call throws, after the error is written to the system log.
        /// </summary>
        public operationResultType SuspendWorkflow(string workflowID)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(SuspendWorkflow)).Error(device.IpAddress, $"SuspendWorkflow is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(SuspendWorkflow)) };
                timerThread.Start();
            }
            try
            {
                operationResultType operationResult = operationResultType.unexpectedError;
                try
                {
                    // On success the device's own result replaces the default, including
                    // non-success values that the device returns without throwing.
                    operationResult = client.suspendWorkflow(token, workflowID);
                    Logger.General(nameof(SuspendWorkflow)).Info(device.IpAddress, "suspend workflow on device {0} with ID: {1} and Result: {2}", device.IpAddress, workflowID, operationResult.ToString());
                }
                catch (Exception e)
                {
                    Logger.System(nameof(SuspendWorkflow)).Info("suspend workflow with id {0} failed, result {1} , exeption {2}", workflowID, operationResult.ToString(), e);
                }
                return operationResult;
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Ends a workflow with one retry. If the first attempt throws, it waits 30 s and tries
        /// again; if the retry also throws, it either marks the workflow as deleted or logs the
        /// error. The reason text is used only in the log lines.
        /// </summary>
        public operationResultType EndWorkflow(IEbxWorkflow workflow, string reason)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(EndWorkflow)).Error(device.IpAddress, $"EndWorkflow is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(EndWorkflow)) };
                timerThread.Start();
            }
            try
            {
                operationResultType operationResult = operationResultType.unexpectedError;
                try
                {
                    Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "Start end workflow with ID " + workflow.WorkflowId + ". DeleteReason=" + reason);
                    // The workflow ID is sent to the client as a string.
                    operationResult = client.endWorkflow(token, workflow.WorkflowId.ToString());
                    Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "End workflow with ID " + workflow.WorkflowId + ". DeleteReason=" + reason + " Result=" + operationResult.ToString());
                }
                catch (Exception e)
                {
                    Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "End workflow with ID " + workflow.WorkflowId + " failed. DeleteReason=" + reason + " Will try again in 30 seconds. Exception: " + e.Message);
                    // Blocks the calling thread for 30 seconds before the only retry. With a
                    // watchdog timeout below 30000 ms, the watchdog reports this call as still
                    // running.
                    Thread.Sleep(30000);
                    try
                    {
                        operationResult = client.endWorkflow(token, workflow.WorkflowId.ToString());
                        Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "Second try. End workflow with ID " + workflow.WorkflowId + ". DeleteReason=" + reason + " Result=" + operationResult.ToString());
                    }
                    catch (Exception e2)
                    {
                        // Only the retry's failure is checked for this exact message. The first
                        // attempt's message is only logged.
                        if (e2.Message == "Workflow does not exist")
                        {
                            Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "Workflow " + workflow.WorkflowId + " does not exist on device. Workflow will be marked as deleted. DeleteReason=" + reason);
                            // Sets the mark once and keeps an earlier MarkedAsDeleted time. The
                            // returned result is still unexpectedError on this path.
                            if (workflow.MarkedAsDeleted == null)
                            { workflow.MarkedAsDeleted = DateTime.Now; }
                        }
                        else
                        {
                            Logger.General(nameof(EndWorkflow)).Info(device.IpAddress, "End workflow with ID " + workflow.WorkflowId + " failed. DeleteReason=" + reason + " Result=" + operationResult.ToString() + " Exception=" + e);
                        }
                    }
                }
                // unexpectedError here means both attempts threw; otherwise it is the device's
                // result from whichever attempt succeeded.
                return operationResult;
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// idEnd may be null. It is passed on unchanged, and the client decides what an open end
        /// means.
        /// </summary>
        public operationLogType GetLogsForId(int idStart, int? idEnd)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetLogsForId)).Error(device.IpAddress, $"GetLogsForId is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetLogsForId)) };
                timerThread.Start();
            }
            try
            {
                return client.GetLogsForId(token, idStart, idEnd);
            }
            finally
            {
                timerThreadRun = false;
            }
        }
        /// <summary>
        /// Passes the date unchanged and returns the client's log result. Errors propagate.
        /// </summary>
        public operationLogType GetLogsAfterDate(DateTime date)
        {
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetLogsAfterDate)).Error(device.IpAddress, $"GetLogsAfterDate is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetLogsAfterDate)) };
                timerThread.Start();
            }
            try
            {
                return client.GetLogsAfterDate(token, date);
            }
            finally
            {
                timerThreadRun = false;
            }
        }

        /// <summary>
        /// Returns one readable line per status detail whose code matches one of the
        /// comma-separated wildcard patterns in DirectPrintingCheckDeviceErrorCodes. An empty
        /// setting gives an empty list.
        /// </summary>
        public List<string> GetDeviceStatus()
        {
            // Filled inside the try and returned after the finally. A client failure propagates
            // instead of returning a partial list.
            var retval = new List<string>();
            bool timerThreadRun = true;
            if (Config.DebugOutputManagement)
            {
                Thread timerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(Config.DebugOutputManagementTimeout);
                        if (timerThreadRun)
                        { Logger.General(nameof(GetDeviceStatus)).Error(device.IpAddress, $"GetDeviceStatus is still running after {Config.DebugOutputManagementTimeout / 1000} s."); }
                    }
                    catch (Exception)
                    { }
                })
                { Name = SmallBusiness.GetNameForThread(nameof(GetDeviceStatus)) };
                timerThread.Start();
            }
            try
            {
                var status = client.GetDeviceStatus(token);
                string[] codesToCheck = null;
                // RemoveEmptyEntries drops blanks, so "E1,,E2" gives two patterns. Spaces are
                // kept, so " E2" does not match the code E2.
                codesToCheck = Config.DirectPrintingCheckDeviceErrorCodes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (statusDetailType detail in status.Status.Detail)
                {
                    // Details without a status code are skipped, and so is every detail when no
                    // pattern is configured.
                    if (codesToCheck.Length > 0 && !string.IsNullOrEmpty(detail.StatusCode))
                    {
                        foreach (string codeToCheck in codesToCheck)
                        {
                            // Stops at the first matching pattern, so a detail is listed once even
                            // if several patterns match it. Example: pattern 40* and code 4012
                            // give "CodeName (4012)", followed by the status message when there is
                            // one.
                            if (Regex.IsMatch(detail.StatusCode, WildCardToRegular(codeToCheck)))
                            {
                                string kind = detail.CodeName + " (" + detail.StatusCode + ")";
                                if (!string.IsNullOrEmpty(detail.StatusMessage)) { kind += " " + detail.StatusMessage; }
                                retval.Add(kind);
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                timerThreadRun = false;
            }
            return retval;
        }

        /// <summary>
        /// Turns a wildcard into an anchored regex where ? matches one character and * matches any
        /// run. Regex.Escape first escapes every metacharacter, including ? and *, which is why the
        /// replacements search for the escaped forms. Example: E?0* becomes ^E.0.*$, which matches
        /// E102 but not XE102.
        /// </summary>
        private static string WildCardToRegular(string value)
        {
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        /// <summary>
        /// The device's own SslEwb wins when SslEwbSpecified is set; otherwise the global UseSSL
        /// applies. SetEwb, SetPanel and SetHomeScreen all take their SSL choice from here.
        /// </summary>
        private bool GetEwbSsl()
        {
            bool retval = Config.UseSSL;
            if (device.EbxOrNull != null && device.EbxOrNull.SslEwbSpecified)
            {
                retval = device.EbxOrNull.SslEwb;
            }
            return retval;
        }
    }
}
