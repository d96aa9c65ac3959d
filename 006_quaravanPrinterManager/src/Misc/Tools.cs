using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Misc
{
    /// <summary>
    /// Small helpers the PrinterManager's jobs share: encrypted spool streams, spooler file names,
    /// address lookups, the job counters.
    /// </summary>
    internal static class Tools
    {
        public static CryptoStream GetCsEncrypt(string path, out FileStream fileStream)
        {
            return Crypter.GetCsEncrypt(path, out fileStream);
        }

        public static CryptoStream GetCsDecrypt(string path, out FileStream fileStream)
        {
            return Crypter.GetCsDecrypt(path, out fileStream);
        }

        /// <summary>
        /// Name of a spooler job's data file in the spool folder ("00042.SPL" for job 42).
        /// </summary>
        public static string GetJobFileName(int jobId)
        {
            return string.Format("{0:00000}.SPL", jobId);
        }

        /// <summary>
        /// Host name of an address; the input itself when it does not resolve.
        /// </summary>
        public static string ResolveIpAddress(string ipOrHost)
        {
            try
            {
                string name = Dns.GetHostEntry(ipOrHost).HostName;
                return string.IsNullOrEmpty(name) ? ipOrHost : name;
            }
            catch (Exception)
            {
                return ipOrHost;
            }
        }

        /// <summary>
        /// IPv4 address of the printer port of a spooler queue (port names "IP_1.2.3.4", "1.2.3.4",
        /// or a device URI such as "socket://host:9100"); empty when the queue has none.
        /// </summary>
        public static string GetIpForQueue(string queueName)
        {
            string port;
            using (var server = new LocalPrintServer())
            using (var queue = new PrintQueue(server, queueName))
            {
                port = queue.QueuePort?.Name ?? string.Empty;
            }
            if (port.Contains("://"))
                return GetIpAddressForUrl(port);
            if (port.StartsWith("IP_", StringComparison.OrdinalIgnoreCase))
                port = port.Substring(3);
            return ToIPv4(port);
        }

        /// <summary>
        /// IPv4 address of the host of a URL (ipp://host:631/..., https://host/...).
        /// </summary>
        public static string GetIpAddressForUrl(string url)
        {
            return ToIPv4(new Uri(url).Host);
        }

        private static string ToIPv4(string host)
        {
            if (string.IsNullOrEmpty(host))
                return string.Empty;
            IPAddress ip;
            if (IPAddress.TryParse(host, out ip))
                return ip.ToString();
            var v4 = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return v4 != null ? v4.ToString() : string.Empty;
        }

        public static bool IsPortFree(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// WMI scope prefix of this machine.
        /// </summary>
        public static string ServerNameForScope()
        {
            return @"\\.";
        }

        public static string ObjectToXml(object obj)
        {
            if (obj == null)
                return string.Empty;
            try
            {
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                return obj + " (" + ex.Message + ")";
            }
        }

        private static readonly object counterLock = new object();

        /// <summary>
        /// Counter suffixes of the periods; each is set back to 0 when its period changes.
        /// </summary>
        private static readonly string[] periods = { "Day", "Month", "Year" };

        /// <summary>
        /// Counter that holds the date (yyyyMMdd) the period counters were last checked.
        /// </summary>
        private const string PeriodDate = "Date";

        /// <summary>
        /// Counts one more job: the total and each period counter.
        /// </summary>
        public static void SetJobCounter()
        {
            lock (counterLock)
            {
                ResetJobCounters(DateTime.Now);
                Config.JobCounter = Config.JobCounter + 1;
                foreach (var period in periods)
                    Config.SetJobCounter(Config.GetJobCounter(period) + 1, period);
            }
        }

        /// <summary>
        /// Background thread that sets the period counters back when a day, month or year begins.
        /// </summary>
        public static void StartResetJobCounterThread()
        {
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        lock (counterLock)
                        {
                            ResetJobCounters(DateTime.Now);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.General().Error(ex);
                    }
                    Thread.Sleep(60 * 1000);
                }
            }) { IsBackground = true, Name = "ResetJobCounter" }.Start();
        }

        private static void ResetJobCounters(DateTime now)
        {
            int today = now.Year * 10000 + now.Month * 100 + now.Day;
            int last = Config.GetJobCounter(PeriodDate);
            if (last == today)
                return;
            if (last / 100 != today / 100)
                Config.SetJobCounter(0, "Month");
            if (last / 10000 != today / 10000)
                Config.SetJobCounter(0, "Year");
            Config.SetJobCounter(0, "Day");
            Config.SetJobCounter(today, PeriodDate);
        }
    }
}
