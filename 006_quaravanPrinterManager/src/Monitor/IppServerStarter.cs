/*
 * Starts, watches and stops the external ippserver.exe process, and talks to it over its local
 * HTTP port. Init creates the single IppServerStarter under a lock, warns about busy ports and
 * launches the executable with arguments for local or cloud mode. It then schedules Check, which
 * probes /isalive every 15 s and restarts the server through Init after enough failures. Stop
 * kills every process whose name contains "ippserver" and clears the shared instance, which also
 * ends the Check loop. The static field instance is the shared state: Init acts only while it is
 * null, and Check runs only while it still points at its own object.
 */
using Newtonsoft.Json;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.PrinterManager.Net;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace quaravan.PrinterManager.Monitor
{
    public class IppServerStarter
    {
        /// <summary>
        /// Paths are resolved against the parent of the application's base directory, so the
        /// executable and its working directory are expected in a sibling bin folder.
        /// </summary>
        internal static readonly string BaseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\..\\");
        internal static readonly string Workingirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\..\\bin\\");
        internal static readonly string IppsExe = BaseDirectory + "bin\\ippserver.exe";

        /// <summary>
        /// Only Init takes _lock. Stop and Check read and clear instance without it.
        /// </summary>
        static IppServerStarter instance = null;
        static readonly object _lock = new object();

        bool isRunning = false;
        /// <summary>
        /// True while Init is launching the process. Stop polls it so that it does not kill a
        /// server halfway through startup.
        /// </summary>
        bool isStarting = false;

        /// <summary>
        /// Used by ReportRestart, so the error message goes out 30 s after the restart began.
        /// </summary>
        static int ReportRestartDelay // in ms
        {
            get
            {
                return 30000;
            }
        }

        /// <summary>
        /// Singleton constructor is private
        /// </summary>
        IppServerStarter()
        {
        }

        /// <summary>
        /// Starts the IPP server instance
        /// </summary>
        public static void Init()
        {
            lock (_lock)
            {
                if (instance == null)
                {
                    instance = new IppServerStarter();
                    instance.isStarting = true;
                    // Busy ports are only reported, and the server is started anyway.
                    IppServerStarter.CheckPorts();
                    // The finally resets isStarting even when StartExe throws, so a waiting Stop
                    // is released. The exception then leaves Init before the health check is
                    // scheduled, and instance stays set, so later Init calls do nothing until Stop
                    // clears it.
                    try
                    {
                        instance.StartExe();
                    }
                    finally
                    {
                        instance.isStarting = false;
                    }
                    // The first health check starts only after 60 s, which gives the server time
                    // to come up. Check then loops on a pool thread until it restarts the server or Stop
                    // clears the instance.
                    Task.Delay(60000).ContinueWith(t =>
                    {
                        try
                        {
                            // Reads the static instance when the delay ends, so a Stop within the
                            // first 60 s means no check runs. Exceptions from Check are dropped.
                            instance?.Check();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            }
        }

        public static void Stop()
        {
            // Waits in 10 ms steps while Init is starting the process.
            while (instance != null && instance.isStarting)
            {
                Thread.Sleep(10);
            }

            // Matches by name, case-insensitively, so any ippserver process is killed, not only
            // the one this class started. The first Kill that throws ends the loop, and its error
            // is dropped.
            var processes = Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("ippserver")).ToList();
            try
            {
                processes.ForEach(p => p.Kill());
            } catch { }

            // Clearing instance makes a running Check loop exit at its next pass, and lets the
            // next Init start fresh.
            if (instance != null)
            {
                instance.isRunning = false;
                instance = null;
            }
        }

        static void CheckPorts()
        {
            // Both messages go into one text, such as "IPP HTTP Port (631) is not free. IPP HTTPS
            // Port (443) is not free.", which is sent as a single error event.
            var alert = string.Empty;
            if (!Tools.IsPortFree(Config.IppHttpPort))
            {
                alert += $"IPP HTTP Port ({Config.IppHttpPort}) is not free. ";
            }
            if (!Tools.IsPortFree(Config.IppHttpsPort))
            {
                alert += $"IPP HTTPS Port ({Config.IppHttpsPort}) is not free. ";
            }
            if (!String.IsNullOrEmpty(alert))
            {
                new DataManagerConnector().MonitorEventLogThread(EventType.Error, alert.TrimEnd());
            }
        }

        /// <summary>
        /// Returns true if the Intance is started
        /// </summary>
        /// <returns></returns>
        public static bool IsRunning()
        {
            // True from the moment the process is launched, not from the first successful isalive
            // answer.
            return instance != null && instance.isRunning;
        }

        void StartExe()
        {
            try
            {
                // Leftover servers are killed first so the new one can bind the ports. A failure
                // here is logged, and startup goes on.
                var runningIppServers = Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("ippserver")).ToList();
                if (runningIppServers != null && runningIppServers.Count > 0)
                {
                    foreach (var p in runningIppServers)
                    {
                        Logger.General().Error(null, $"Found running ippserver.exe with ID={p.Id}. Killing process now");
                        p.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(null, ex);
            }

            Logger.General().Info(null, "Starting " + IppsExe + " for " + ApplicationInfo.Product.Name);
            var startInfo = new ProcessStartInfo();
            // Redirecting the output streams requires UseShellExecute to be false.
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            startInfo.FileName = IppsExe;
            startInfo.WorkingDirectory = Workingirectory;
            if (!Config.CloudMode)
            {
                SetEnvVarsForNodeJs(startInfo);
            }
            startInfo.Arguments = ApplicationInfo.Product.Name;
            startInfo.Arguments += Config.CloudMode ? " cloud" : " local";
            if (Config.CloudMode)
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    startInfo.Arguments += " " + "smallBusiness";
                }
                // Only the first credential is used. User name and password are URL-escaped so
                // that characters like '@' or ':' do not break the address; for example, "p@1"
                // becomes "p%401". Null credentials leave the user part out.
                var credentials = DB.MongoDbClient.Credentials == null
                    ? string.Empty
                    : $"{Uri.EscapeDataString(DB.MongoDbClient.Credentials.First().Username ?? string.Empty)}:{Uri.EscapeDataString(DB.MongoDbClient.Credentials.First().Password ?? string.Empty)}@";
                startInfo.Arguments += $" db=mongodb://{credentials}{DB.MongoDbClient.ServerAddress.Host}:{DB.MongoDbClient.ServerAddress.Port}";
            }

            var ippserver = new Process();
            // Only standard output lines are forwarded to the log. Standard error is read without
            // a handler, which keeps its pipe drained.
            ippserver.OutputDataReceived += log;
            ippserver.StartInfo = startInfo;
            ippserver.Start();
            ippserver.BeginOutputReadLine();
            ippserver.BeginErrorReadLine();

            // Set as soon as the process starts. Check is what later detects a dead server.
            isRunning = true;

            // After 120 s the output forwarding is detached unless IppServerShowLog is set, so by
            // default only startup messages are logged. Errors in this thread are ignored.
            new Thread(() =>
            {
                try
                {
                    Thread.Sleep(120000);
                    if (!Config.IppServerShowLog)
                    {
                        ippserver.OutputDataReceived -= log;
                        ippserver.CancelOutputRead();
                        Logger.General().Info(null, "Don't show ippserver.exe log messages any more.");
                    }
                }
                catch (Exception) { }
            })
            { Name = SmallBusiness.GetNameForThread("StartExe") }.Start();
        }
        /// <summary>
        /// Reports the restart 30 s later on its own thread, so Check can go on to Init at once.
        /// The server is identified by the cloud Uid, or by the configured IP address when there is
        /// no Uid.
        /// </summary>
        void ReportRestart()
        {
            new Thread(() =>
            {
                try
                {
                    Thread.Sleep(ReportRestartDelay);
                    CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid ?? Config.IpAddress, "IppServer executable was stopped", "DataManager");
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
            })
            { Name = SmallBusiness.GetNameForThread("ReportRestart") }.Start();
        }
        /// <summary>
        /// Used only outside cloud mode. It writes the variable machine-wide, a call that needs
        /// administrative rights, and also into the child's own environment block.
        /// </summary>
        void SetEnvVarsForNodeJs(ProcessStartInfo startInfo)
        {
            Environment.SetEnvironmentVariable("NODE_SKIP_PLATFORM_CHECK", "1", EnvironmentVariableTarget.Machine);
            //somehow this works only in the parent process for the ippserver...
            startInfo.EnvironmentVariables["NODE_SKIP_PLATFORM_CHECK"] = "1";
        }
        /// <summary>
        /// Handles the server's output lines on threads of the Process class. An event with null
        /// Data marks the end of the stream and is skipped.
        /// </summary>
        void log(object sender, DataReceivedEventArgs e)
        {
            if (e == null || e.Data == null)
            {
                return;
            }

            // The handler thread is named once, the first time it logs, so later lines keep the
            // same name.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    SmallBusiness.StaticUid = "bririTo.system";
                }
                Thread.CurrentThread.Name = SmallBusiness.GetNameForThread("log");
            }

            string logLine = e.Data;
            // Only lines that begin with today's date are cut: the first 20 characters and any
            // following blanks are removed. A line stamped with another date, for example one
            // written just before midnight and read after it, is logged whole.
            if (logLine.StartsWith(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                //remove time, it works with lambda 64bit but not with smaller 32bit
                logLine = logLine.Substring(20).TrimStart();
            }

            Logger.General().Info(null, logLine);
        }

        void Check()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.StaticUid = "bririTo.system";
            }
            // Check runs on a pool thread, which may already carry a name from earlier work.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                Thread.CurrentThread.Name = SmallBusiness.GetNameForThread("Check");
            }

            // Failed probes add up over the whole loop and are never reset by a successful one, so
            // six failures in total trigger a restart. The first check runs at 60 s with a 15 s
            // pause between probes, so six straight failures restart the server about 60 + 5 × 15
            // = 135 s after start, plus the time the requests take.
            int counter = 0;
            // Stop clears instance, which ends this loop; the next Init starts a new one.
            while (instance == this)
            {
                try
                {
                    // Probing happens only in the Pro version or for the product "MOPS". Otherwise
                    // the loop just sleeps until Stop.
                    if (Config.ProVersion || ApplicationInfo.Product.Name == "MOPS")
                    {
                        if (!IsAlive())
                        {
                            counter++;
                        }
                        if (counter >= 6) // ippserver is down.....
                        {
                            isRunning = false;
                            // instance is cleared before Init, because Init starts a server only
                            // when instance is null. Init then kills the old process, starts a new
                            // one and schedules a new Check, and this loop ends.
                            instance = null;
                            Logger.General().Error(null, "ippserver isn't running. Try to start it again.");
                            if (Config.CloudMode)
                            {
                                ReportRestart();
                            }
                            IppServerStarter.Init();
                            break;
                        }
                    }
                }
                catch (Exception) { }

                Thread.Sleep(15 * 1000);
            }
        }

        /// <summary>
        /// Checks whether the ippserver answers "ok" at its isalive address
        /// </summary>
        /// <returns></returns>
        public static bool IsAlive()
        {
            string msg = string.Empty;
            // The body must be exactly "ok". Any other body, an error status (which makes
            // GetResponse throw) or a network failure is logged and gives false.
            string URI = "http://127.0.0.1:" + Config.IppHttpPort + "/isalive";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(URI);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            msg = reader.ReadToEnd();
                        }
                    }
                }
                if (msg == "ok")
                {
                    return true;
                }
                else
                {
                    Logger.General().Error(null, "Error at isalive for IppsServer. Answers: " + msg);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(null, "Error at isalive for IppsServer. Exception: " + ex);
            }
            return false;
        }


        /// <summary>
        /// Performs garbage collection
        /// </summary>
        /// <returns></returns>
        public static bool GarbageCollect()
        {
            string msg = string.Empty;
            // Uses the same request pattern as IsAlive against /gc_collect, and returns true only
            // for the body "ok".
            string URI = "http://127.0.0.1:" + Config.IppHttpPort + "/gc_collect";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(URI);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            msg = reader.ReadToEnd();
                        }
                    }
                }
                if (msg == "ok")
                {
                    return true;
                }
                else
                {
                    Logger.General().Error(null, "Error at garbage collect for IppsServer. Answers: " + msg);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(null, "Error at garbage collect for IppsServer. Exception: " + ex);
            }
            return false;
        }

        /// <summary>
        /// Updates Ipps timezone
        /// </summary>
        /// <returns></returns>
        public static void UpdateIppTimeZone()
        {
            string msg = string.Empty;
            // The response body is logged as the server's current time. Failures are only logged,
            // never thrown.
            string URI = "http://127.0.0.1:" + Config.IppHttpPort + "/timezone";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(URI);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream))
                        {
                            msg = reader.ReadToEnd();
                        }
                    }
                }
                Logger.General().Error(null, "Time Zone for IPP server is changed. Current DateTime: " + msg);

            }
            catch (Exception ex)
            {
                Logger.General().Error(null, "Error at change timezone in IppServer. Exception: " + ex);
            }
        }

        /// <summary>
        /// Removes externaly install IPPS cert and key.
        /// </summary>
        public static void RemoveExternalIppsCerts()
        {
            // Deletes the externally installed certificate and key under bin\ipps_certs if they
            // are present. An IOException, such as a file in use, is ignored, while other errors
            // propagate.
            string certPath = BaseDirectory + "bin\\ipps_certs\\";
            string certName = "certExternal.cer";
            string keyName = "keyExternal.pem";
            try
            {
                if (File.Exists(Path.Combine(certPath, certName)))
                {
                    File.Delete(Path.Combine(certPath, certName));
                }
                if (File.Exists(Path.Combine(certPath, keyName)))
                {
                    File.Delete(Path.Combine(certPath, keyName));
                }
            }
            catch (System.IO.IOException)
            {
            }
        }
    }
}
