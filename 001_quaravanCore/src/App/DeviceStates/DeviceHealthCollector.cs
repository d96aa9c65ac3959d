/*
 * Polls every stored device on a background loop and writes its health into the device record:
 * SNMP status, location, drawer and toner levels, last-online time and uptime. GetInstance creates
 * the one instance on its first call and starts the loop. Each cycle calls UpdateDeviceHealths and
 * then sleeps for the configured interval. UpdateDeviceHealths starts one thread per device, and
 * each thread waits a random delay before SetDevicesHealth queries its device. Errors are caught
 * and logged at each level, so one failing device or cycle does not end the loop.
 */
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using quaravan.Core.Util.Snmp;
using System;
using System.Threading;
using quaravan.Core.Hp;
using quaravan.Core.DB.Device;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.App.DeviceStates
{
    public class DeviceHealthCollector
    {
        private static DeviceHealthCollector singleton;

        /// <summary>
        /// Shared by all per-device threads. System.Random is not thread-safe, so every Next call
        /// is made under a lock on this object.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Null until Start runs; the null check in Start keeps repeated calls from starting a
        /// second polling loop.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Passed to the Snmp instance created for each device in SetDevicesHealth.
        /// </summary>
        private static readonly int HEALTH_SNMP_TIMEOUT_MS = 200; // calc with it that snmp can try two times to grep health data

        private DeviceHealthCollector()
        {

        }

        public static DeviceHealthCollector GetInstance()
        {
            if (singleton == null)
            {
                singleton = new DeviceHealthCollector();
                singleton.Start();
            }
            return singleton;
        }

        public void Start()
        {
            if (thread == null)
            {
                // IsBackground is set on this thread, so the polling loop does not keep the
                // process alive on shutdown.
                thread = new Thread(new ThreadStart(() =>
                {
                    while (true)
                    {
                        try
                        {
                            UpdateDeviceHealths();
                        }
                        catch (Exception ex)
                        {
                            Logger.System().Error(ex);
                        }
                        finally
                        {
                            // Stays 0 when reading the interval throws, and the check below then
                            // turns it into the 5 minute default.
                            int sleepMs = 0;
                            try
                            {
                                sleepMs = Config.DeviceHealthInterval;
                            }
                            catch { }
                            // Intervals under 10 seconds fall back to 5 minutes: a configured 5000
                            // ms becomes 300000 ms, while 60000 ms is used as is.
                            if (sleepMs < 10_000) { sleepMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds; }
                            Thread.Sleep(sleepMs);
                        }
                    }
                }))
                { Name = SmallBusiness.GetNameForThread(), IsBackground = true };
                thread.Start();
            }
        }

        public void UpdateDeviceHealths()
        {
            try
            {
                foreach (var device in DataBase.DeviceFactory.GetAll())
                {
                    // Each device gets its own thread, so one slow device does not hold up the
                    // others; this method returns without waiting for them.
                    new Thread(new ThreadStart(() =>
                    {
                        var ip = string.Empty;
                        try
                        {
                            int delayMs;
                            // The delay for each device is 0 to 9999 ms.
                            lock (random) { delayMs = random.Next(10000); }
                            Thread.Sleep(delayMs); // do not query all devices at once, because it can cause snmp error -> do it in a different time range
                            // Set only after the delay, so an exception raised before this point
                            // is logged with an empty identifier.
                            ip = device.UniqueIdentifier;

                            SetDevicesHealth(device);
                        }
                        catch (Exception e)
                        {
                            Logger.General().Error(ip, "Error at SetDevicesHealth: " + e);
                        }
                    }))
                    { Name = SmallBusiness.GetNameForThread() }.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }

        private static void SetDevicesHealth(IDevice device)
        {
            if (device.Type == DeviceType.EbCloud)
            {
                return;
            }

            // A device is only queried when at least one of its configured or resolved addresses
            // is present.
            if (string.IsNullOrEmpty(device.IpAddress) && string.IsNullOrEmpty(device.ResolvedIpAddress)) { return; }
            Snmp snmp = new Snmp(device, HEALTH_SNMP_TIMEOUT_MS, false);
            device.DeviceHealthStatus = snmp.GetDeviceStatus();

            // An offline device gets uptime 0 and keeps its previous location, drawer and toner
            // values, and its LastOnline is not updated.
            if (device.DeviceHealthStatus == DeviceStatus.Offline)
            {
                device.Uptime = 0;
                return;
            }

            try
            {
                string location = string.Empty;

                if (device.Type == DeviceType.Ebx || device.Type == DeviceType.SOLVIMEXGENERIC)
                {
                    location = snmp.GetDeviceLocation();
                }
                else if (device.Type == DeviceType.Hp)
                {
                    location = new HpConnector(device).DeviceInfoGetLocation();
                }
                else if (device.Type == DeviceType.Esf)
                {
                    location = snmp.GetEsfDeviceLocation();
                }
                // An empty result never clears a location that is already stored.
                if (!string.IsNullOrEmpty(location))
                {
                    device.Location = location;
                }

            }
            catch (Exception e)
            {
                // The type is matched by its full name string, so only that exact type gets the
                // short warning; every other exception is logged in full.
                if (e.GetType().ToString() == "SnmpSharpNet.SnmpNetworkException")
                {
                    Logger.General().Warning(device.IpAddress, e.Message); // only log error messages without stack trace (does not say anything useful)
                }
                else
                {
                    Logger.General().Error(device.IpAddress, e);
                }
            }

            // drawer
            switch (device.Type)
            {
                // Exceptions from these calls are not caught here. They skip the uptime step and
                // are logged by the device's thread in UpdateDeviceHealths.
                case DeviceType.Ebx:
                case DeviceType.SOLVIMEXGENERIC:
                    snmp.GetAndSetDrawerStatus();
                    snmp.SetTonerLevels();
                    device.LastOnline = DateTime.Now;
                    break;
                case DeviceType.Hp:
                    snmp.SetHpDrawerLevels();
                    snmp.SetHpTonerLevels();
                    device.LastOnline = DateTime.Now;
                    break;
                // ESF levels come from the device factory rather than from SNMP, and LastOnline is
                // not set for this type.
                case DeviceType.Esf:
                    DataBase.DeviceFactory.SetEsfTonerLevels(device);
                    break;
                default:
                    break;
            }

            try
            {
                device.Uptime = snmp.GetUptime();
            }
            catch (Exception e)
            {
                // A failed uptime read is logged and leaves the previous Uptime value in place.
                Logger.General().Error(device.UniqueIdentifier, "Error at snmp.GetUptime= " + e);
            }
        }
    }
}
