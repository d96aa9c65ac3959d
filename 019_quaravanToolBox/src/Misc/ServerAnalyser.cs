/*
 * Samples CPU load and private memory about once a minute for the current process and, when
 * enabled, for an IPP server process and a MongoDB process found by executable name, and turns the
 * samples into running averages and peak windows. A background thread started by StartWriteToLog
 * fills the statistics, logs them and may send high-CPU messages to the cloud; Reset clears them.
 * The feedback and cloud-stats methods read them through private helpers that pick the
 * current-process, IPP or Mongo set from two flags. Each metric keeps a sum and count for its
 * average, a window of the ten latest samples, and a snapshot of the ten-sample window with the
 * highest total since the last Reset.
 */
using System;
using System.Linq;
using System.Management;
using System.IO;
using System.Reflection;
using quaravan.ToolBox.Log;
using quaravan.ToolBox.Cloud;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace quaravan.ToolBox.Misc
{
    public class ServerAnalyser
    {
        /// <summary>
        /// Running total and sample count of this process's CPU load; GetAverageCpuLoad divides one
        /// by the other. The same sum, count, last-ten, top-ten and top-ten-time pattern repeats
        /// below for memory and for the IPP and Mongo processes.
        /// </summary>
        decimal cpuLoadSum;
        long cpuPassedCount;
        /// <summary>
        /// Snapshot of the ten consecutive samples with the highest total so far, captured at
        /// cpuTopTenTime; zero entries mean slots not yet filled.
        /// </summary>
        decimal[] cpuTopTen = new decimal[10];
        DateTime cpuTopTenTime = DateTime.MinValue;
        /// <summary>
        /// Sliding window of the ten latest samples, newest at index 0.
        /// </summary>
        decimal[] cpuLastTen = new decimal[10];
        /// <summary>
        /// Memory figures are whole megabytes of private memory.
        /// </summary>
        long memorySum;
        long memoryPassesCount;
        long[] memoryTopTen = new long[10];
        DateTime memoryTopTenTime = DateTime.MinValue;
        long[] memoryLastTen = new long[10];

        /// <summary>
        /// IPP statistics, updated only on passes where WithIppServer is set and the process is
        /// found.
        /// </summary>
        decimal ippCpuLoadSum;
        long ippCpuPassedCount;
        decimal[] ippCpuTopTen = new decimal[10];
        DateTime ippCpuTopTenTime = DateTime.MinValue;
        decimal[] ippCpuLastTen = new decimal[10];
        long ippMemorySum;
        long ippMemoryPassesCount;
        long[] ippMemoryTopTen = new long[10];
        DateTime ippMemoryTopTenTime = DateTime.MinValue;
        long[] ippMemoryLastTen = new long[10];

        /// <summary>
        /// Mongo statistics, updated only on passes where WithMongoDb is set and the process is
        /// found.
        /// </summary>
        decimal mongoCpuLoadSum;
        long mongoCpuPassedCount;
        decimal[] mongoCpuTopTen = new decimal[10];
        DateTime mongoCpuTopTenTime = DateTime.MinValue;
        decimal[] mongoCpuLastTen = new decimal[10];
        long mongoMemorySum;
        long mongoMemoryPassesCount;
        long[] mongoMemoryTopTen = new long[10];
        DateTime mongoMemoryTopTenTime = DateTime.MinValue;
        long[] mongoMemoryLastTen = new long[10];

        /// <summary>
        /// Processor description built once by SetCpuString, or the exception message if the WMI
        /// query failed.
        /// </summary>
        string cpuString = string.Empty;
        /// <summary>
        /// Logical processor count from WMI, used to scale per-process CPU percentages to the whole
        /// machine; stays 0 if the query failed.
        /// </summary>
        uint logicalCores;

        public long EbxLogins { get; set; }
        public long EsfLogins { get; set; }
        public long HpLogins { get; set; }
        public long UserPortalLogins { get; set; }
        public long MobileLogins { get; set; }
        public long NetCardLogins { get; set; }

        /// <summary>
        /// Percent of whole-machine CPU above which the sampling loop sends a cloud error message.
        /// </summary>
        private const int HIGH_CPU_LEVEL = 25;

        private static ServerAnalyser instance;

        private ServerAnalyser()
        {
            SetCpuString();
        }

        /// <summary>
        /// Creates the instance on the first call, which runs the WMI query in SetCpuString once;
        /// later calls return that same object.
        /// </summary>
        public static ServerAnalyser GetInstance()
        {
            if (instance == null)
            {
                instance = new ServerAnalyser();
            }

            return instance;
        }


        /// <summary>
        /// Read anew on every pass of the sampling loop, so changes take effect at the next sample;
        /// the process is looked up by IppServerExe without directory or extension.
        /// </summary>
        public bool WithIppServer { get; set; }
        public string IppServerExe { get; set; }

        /// <summary>
        /// Same per-pass lookup as the IPP flag, using MongoDbExe.
        /// </summary>
        public bool WithMongoDb { get; set; }
        public string MongoDbExe { get; set; }

        /// <summary>
        /// Prefix for the current-process line in the per-minute log.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Builds one status line of the form CPU:average (peak@time) RAM:average (peak@time).
        /// ippServer wins when both flags are true, and only the current-process variant is
        /// prefixed with the processor description.
        /// </summary>
        public string GetFeedbackString(bool ippServer, bool mongo)
        {
            if (ippServer)
            {
                return "CPU:" + GetAverageCpuLoad(true, false) + " (" + GetMaxCpuLoad(true, false) + ") RAM:" + GetAverageMemory(true, false) + " (" + GetMaxMemory(true, false) + ")";
            }
            else if (mongo)
            {
                return "CPU:" + GetAverageCpuLoad(false, true) + " (" + GetMaxCpuLoad(false, true) + ") RAM:" + GetAverageMemory(false, true) + " (" + GetMaxMemory(false, true) + ")";
            }
            else
            {
                return cpuString + " CPU:" + GetAverageCpuLoad(false, false) + " (" + GetMaxCpuLoad(false, false) + ") RAM:" + GetAverageMemory(false, false) + " (" + GetMaxMemory(false, false) + ")";
            }
        }

        /// <summary>
        /// Current-process and Mongo averages and peaks under dm_ and mongo_ keys; every value goes
        /// in as a JSON string because the helpers return formatted text.
        /// </summary>
        public JObject GetDmStatsForCloudManager()
        {
            JObject stats = new JObject();
            stats.Add("dm_cpu_average", GetAverageCpuLoad(false, false));
            stats.Add("dm_cpu_max", GetMaxCpuLoad(false, false));
            stats.Add("dm_mem_average", GetAverageMemory(false, false));
            stats.Add("dm_mem_max", GetMaxMemory(false, false));

            stats.Add("mongo_cpu_average", GetAverageCpuLoad(false, true));
            stats.Add("mongo_cpu_max", GetMaxCpuLoad(false, true));
            stats.Add("mongo_mem_average", GetAverageMemory(false, true));
            stats.Add("mongo_mem_max", GetMaxMemory(false, true));

            return stats;
        }

        /// <summary>
        /// Current-process and IPP averages and peaks under pm_ and ipp_ keys, again as strings.
        /// </summary>
        public JObject GetPmStatsForCloudManager()
        {
            JObject stats = new JObject();
            stats.Add("pm_cpu_average", GetAverageCpuLoad(false, false));
            stats.Add("pm_cpu_max", GetMaxCpuLoad(false, false));
            stats.Add("pm_mem_average", GetAverageMemory(false, false));
            stats.Add("pm_mem_max", GetMaxMemory(false, false));

            stats.Add("ipp_cpu_average", GetAverageCpuLoad(true, false));
            stats.Add("ipp_cpu_max", GetMaxCpuLoad(true, false));
            stats.Add("ipp_mem_average", GetAverageMemory(true, false));
            stats.Add("ipp_mem_max", GetMaxMemory(true, false));

            return stats;
        }

        /// <summary>
        /// Restarts all statistics: sums and counts to zero, fresh zeroed windows, peak times back
        /// to DateTime.MinValue and login counters to zero. With an all-zero peak, the first
        /// non-zero sample afterwards becomes the new peak.
        /// </summary>
        public void Reset()
        {
            cpuLoadSum = 0;
            cpuPassedCount = 0;

            memorySum = 0;
            memoryPassesCount = 0;

            ippCpuLoadSum = 0;
            ippCpuPassedCount = 0;

            ippMemorySum = 0;
            ippMemoryPassesCount = 0;

            mongoCpuLoadSum = 0;
            mongoCpuPassedCount = 0;

            mongoMemorySum = 0;
            mongoMemoryPassesCount = 0;

            cpuTopTen = new decimal[10];
            cpuTopTenTime = DateTime.MinValue;
            cpuLastTen = new decimal[10];

            memoryTopTen = new long[10];
            memoryTopTenTime = DateTime.MinValue;
            memoryLastTen = new long[10];

            ippCpuTopTen = new decimal[10];
            ippCpuTopTenTime = DateTime.MinValue;
            ippCpuLastTen = new decimal[10];

            ippMemoryTopTen = new long[10];
            ippMemoryTopTenTime = DateTime.MinValue;
            ippMemoryLastTen = new long[10];

            mongoCpuTopTen = new decimal[10];
            mongoCpuTopTenTime = DateTime.MinValue;
            mongoCpuLastTen = new decimal[10];

            mongoMemoryTopTen = new long[10];
            mongoMemoryTopTenTime = DateTime.MinValue;
            mongoMemoryLastTen = new long[10];

            EbxLogins = 0;
            EsfLogins = 0;
            HpLogins = 0;
            UserPortalLogins = 0;
            MobileLogins = 0;
            NetCardLogins = 0;
        }

        /// <summary>
        /// Reports the peak window as the mean of its non-zero entries, rounded to one decimal,
        /// then "@" and the time the window was captured.
        /// </summary>
        private string GetMaxCpuLoad(bool ippServer, bool mongo)
        {
            if (ippServer)
            {
                decimal sum = 0;
                int count = 0;
                foreach (decimal cpuLoad in ippCpuTopTen)
                {
                    // Zero entries are skipped so a window captured before ten samples existed is
                    // not diluted: a peak of {30, 20, 0, ...} gives 50 / 2 = 25.0. With no entries
                    // at all the result is 0 followed by the DateTime.MinValue time.
                    if (cpuLoad > 0)
                    {
                        sum = sum + cpuLoad;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 1);

                return avg + "@" + ippCpuTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else if (mongo)
            {
                decimal sum = 0;
                int count = 0;
                foreach (decimal cpuLoad in mongoCpuTopTen)
                {
                    if (cpuLoad > 0)
                    {
                        sum = sum + cpuLoad;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 1);

                return avg + "@" + mongoCpuTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else
            {
                decimal sum = 0;
                int count = 0;
                foreach (decimal cpuLoad in cpuTopTen)
                {
                    if (cpuLoad > 0)
                    {
                        sum = sum + cpuLoad;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 1);

                return avg + "@" + cpuTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        /// <summary>
        /// Same peak calculation as GetMaxCpuLoad, for megabytes, rounded to whole numbers.
        /// </summary>
        private string GetMaxMemory(bool ippServer, bool mongo)
        {
            if (ippServer)
            {
                long sum = 0;
                int count = 0;
                foreach (long memory in ippMemoryTopTen)
                {
                    if (memory > 0)
                    {
                        sum = sum + memory;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    // sum / count is division of two integers, so the fraction is dropped before
                    // the value becomes decimal: 1001 MB over 2 entries gives 500.
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 0);

                return avg + "@" + ippMemoryTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else if (mongo)
            {
                long sum = 0;
                int count = 0;
                foreach (long memory in mongoMemoryTopTen)
                {
                    if (memory > 0)
                    {
                        sum = sum + memory;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 0);

                return avg + "@" + mongoMemoryTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else
            {
                long sum = 0;
                int count = 0;
                foreach (long memory in memoryTopTen)
                {
                    if (memory > 0)
                    {
                        sum = sum + memory;
                        count = count + 1;
                    }
                }
                decimal avg = 0;
                if (count > 0)
                {
                    avg = sum / count;
                }
                avg = Decimal.Round(avg, 0);

                return avg + "@" + memoryTopTenTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
        }

        /// <summary>
        /// Mean of all samples since Reset, rounded to one decimal with decimal's default
        /// round-half-to-even; returns "0" when nothing has been sampled, which also keeps the
        /// division from dividing by zero. Example: a sum of 45.5 over 3 samples is 15.166...,
        /// returned as "15.2".
        /// </summary>
        private string GetAverageCpuLoad(bool ippServer, bool mongo)
        {
            if (ippServer)
            {
                if (ippCpuPassedCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)ippCpuLoadSum / ippCpuPassedCount, 1).ToString();
            }
            else if (mongo)
            {
                if (mongoCpuPassedCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)mongoCpuLoadSum / mongoCpuPassedCount, 1).ToString();
            }
            else
            {
                if (cpuPassedCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)cpuLoadSum / cpuPassedCount, 1).ToString();
            }
        }

        /// <summary>
        /// Mean megabytes since Reset; the two longs divide as integers first, so 1535 over 2
        /// samples becomes 767 and the rounding leaves it whole. Returns "0" with no samples.
        /// </summary>
        private string GetAverageMemory(bool ippServer, bool mongo)
        {
            if (ippServer)
            {
                if (ippMemoryPassesCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)(ippMemorySum / ippMemoryPassesCount), 0).ToString();
            }
            else if (mongo)
            {
                if (mongoMemoryPassesCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)(mongoMemorySum / mongoMemoryPassesCount), 0).ToString();
            }
            else
            {
                if (memoryPassesCount == 0)
                {
                    return "0";
                }
                return Decimal.Round((decimal)(memorySum / memoryPassesCount), 0).ToString();
            }
        }

        /// <summary>
        /// Runs once from the constructor to fill cpuString and logicalCores from WMI.
        /// </summary>
        private void SetCpuString()
        {
            try
            {
                ManagementObjectSearcher processorSearcher = new ManagementObjectSearcher("select * from Win32_Processor");
                // Takes only the first Win32_Processor instance, so on machines with several
                // sockets the counts are those of that one entry.
                ManagementObject processor = processorSearcher.Get().Cast<ManagementObject>().First();

                string name = (string)processor["Name"];
                //remove duplicate space to show CPU name
                name = Regex.Replace(name, @"\s+", " ");
                // Names that already contain a GHz rating are kept as they are; otherwise the
                // maximum clock from WMI is appended in MHz.
                if (!name.ToLower().Contains("ghz"))
                {
                    name += " " + processor["MaxClockSpeed"] + "MHz";
                }

                // The result reads "<name> 4(8) Cores" for 4 physical cores and 8 logical
                // processors.
                cpuString = name + " " + processor["NumberOfCores"] + "(" + processor["NumberOfLogicalProcessors"] + ") Cores";

                // WMI reports this property as uint32, which matches the unboxing cast. Any
                // failure up to here replaces cpuString with the exception message and leaves
                // logicalCores at 0.
                logicalCores = (uint)processor["NumberOfLogicalProcessors"];
            }
            catch (Exception ex)
            {
                cpuString = ex.Message;
            }
        }

        /// <summary>
        /// Looks the process up by the executable's file name without path or extension and takes
        /// the first match; any exception, including the one from indexing an empty result, yields
        /// null.
        /// </summary>
        private System.Diagnostics.Process GetIppServerProcess()
        {
            try
            {
                return System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(IppServerExe))[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as GetIppServerProcess, using MongoDbExe.
        /// </summary>
        private System.Diagnostics.Process GetMongoDbProcess()
        {
            try
            {
                return System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(MongoDbExe))[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps a second sampling thread from starting; set before the thread is created and
        /// cleared only when its loop is left.
        /// </summary>
        bool writeToLogRunning = false;
        /// <summary>
        /// Starts the background thread that, about once a minute, samples memory, available RAM,
        /// free disk space and CPU, updates the statistics, writes log lines and may send high-CPU
        /// messages. Returns at once if a thread is already running.
        /// </summary>
        public void StartWriteToLog()
        {
            if (writeToLogRunning)
            {
                return;
            }

            writeToLogRunning = true;
            new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
            try
            {
                // Times each pass so the final sleep fills only the rest of the minute.
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                while (true)
                {
                    try
                    {
                        sw.Restart();
                        // Private memory of this process in whole megabytes.
                        long privateMemoryDm = System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 / 1024 / 1024;
                        memorySum = memorySum + privateMemoryDm;
                        memoryPassesCount = memoryPassesCount + 1;
                        // Shifts the window one place toward the end, dropping the oldest sample.
                        // Array.Copy treats overlapping source and destination as if copied
                        // through a temporary buffer, so no value is repeated.
                        Array.Copy(memoryLastTen, 0, memoryLastTen, 1, 9);
                        memoryLastTen[0] = privateMemoryDm;
                        // Compares totals rather than single values, so the peak is the busiest
                        // ten-sample stretch; copying the values keeps later shifts from changing
                        // the snapshot. Example: a window totalling 5200 against a stored 5000
                        // replaces the peak and stamps the time.
                        if (memoryLastTen.Sum() > memoryTopTen.Sum())
                        {
                            memoryTopTenTime = DateTime.Now;
                            Array.Copy(memoryLastTen, memoryTopTen, 10);
                        }

                        // Stays 0 in the log when IPP monitoring is off or the process is not
                        // found, and that pass adds nothing to the IPP sums.
                        long privateMemoryIpp = 0;
                        if (WithIppServer)
                        {
                            System.Diagnostics.Process ippProc = GetIppServerProcess();
                            if (ippProc != null)
                            {
                                privateMemoryIpp = ippProc.PrivateMemorySize64 / 1024 / 1024;
                                ippMemorySum = ippMemorySum + privateMemoryIpp;
                                ippMemoryPassesCount = ippMemoryPassesCount + 1;
                                Array.Copy(ippMemoryLastTen, 0, ippMemoryLastTen, 1, 9);
                                ippMemoryLastTen[0] = privateMemoryIpp;
                                if (ippMemoryLastTen.Sum() > ippMemoryTopTen.Sum())
                                {
                                    ippMemoryTopTenTime = DateTime.Now;
                                    Array.Copy(ippMemoryLastTen, ippMemoryTopTen, 10);
                                }
                            }
                        }

                        long privateMemoryDb = 0;
                        if (WithMongoDb)
                        {
                            System.Diagnostics.Process mongoProc = GetMongoDbProcess();
                            if (mongoProc != null)
                            {
                                privateMemoryDb = mongoProc.PrivateMemorySize64 / 1024 / 1024;
                                mongoMemorySum = mongoMemorySum + privateMemoryDb;
                                mongoMemoryPassesCount = mongoMemoryPassesCount + 1;
                                Array.Copy(mongoMemoryLastTen, 0, mongoMemoryLastTen, 1, 9);
                                mongoMemoryLastTen[0] = privateMemoryDb;
                                if (mongoMemoryLastTen.Sum() > mongoMemoryTopTen.Sum())
                                {
                                    mongoMemoryTopTenTime = DateTime.Now;
                                    Array.Copy(mongoMemoryLastTen, mongoMemoryTopTen, 10);
                                }
                            }
                        }

                        // Holds available physical memory (Memory\Available Bytes) in megabytes,
                        // logged as Free.
                        Int64 totalMemory;
                        using (var ramCounter = new System.Diagnostics.PerformanceCounter("Memory", "Available Bytes"))
                        {
                            totalMemory = Convert.ToInt64(ramCounter.NextValue()) / 1024 / 1024;
                        }

                        // -1 marks a drive not found; in the log it shows as 0 MB because -1 /
                        // 1024 truncates to 0.
                        long bytesFreeDisk = -1;
                        string freediskdrive = string.Empty;
                        try
                        {
                            // Root of the drive holding this assembly, such as C:\, in the same
                            // form as DriveInfo.Name; on error the exception message takes the
                            // drive's place in the log.
                            freediskdrive = Path.GetPathRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                            foreach (DriveInfo diskdrive in DriveInfo.GetDrives())
                            {
                                if (diskdrive.IsReady && diskdrive.Name == freediskdrive)
                                {
                                    bytesFreeDisk = diskdrive.TotalFreeSpace;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            freediskdrive = exc.Message;
                        }

                        // Reset on every pass so a failed or skipped CPU sample logs as 0.
                        decimal cpuLoadDm = 0;
                        decimal cpuLoadIpp = 0;
                        decimal cpuLoadDb = 0;

                        try
                        {
                            // Read-only counter for this process, selected by its process name.
                            System.Diagnostics.PerformanceCounter cpu = new System.Diagnostics.PerformanceCounter(
                            "Process",
                            "% Processor Time",
                            System.Diagnostics.Process.GetCurrentProcess().ProcessName,
                            true);

                            // The first read of this rate counter only sets a baseline and returns
                            // 0, so the second read after one second gives the load over that
                            // second.
                            cpu.NextValue();
                            System.Threading.Thread.Sleep(1000);
                            // The counter is in percent of one processor and can reach 100 times
                            // the core count; dividing by logicalCores gives percent of the whole
                            // machine, e.g. 200 on 8 logical processors gives 25. With
                            // logicalCores at 0 the division throws and the empty catch below
                            // leaves the remaining loads at 0.
                            cpuLoadDm = (decimal)cpu.NextValue() / logicalCores;
                            cpuLoadSum = cpuLoadSum + cpuLoadDm;
                            cpuPassedCount = cpuPassedCount + 1;
                            Array.Copy(cpuLastTen, 0, cpuLastTen, 1, 9);
                            cpuLastTen[0] = cpuLoadDm;
                            if (cpuLastTen.Sum() > cpuTopTen.Sum())
                            {
                                cpuTopTenTime = DateTime.Now;
                                Array.Copy(cpuLastTen, cpuTopTen, 10);
                            }

                            // Each helper-process sample adds another one-second wait, so a pass
                            // spends up to about three seconds measuring CPU.
                            if (WithIppServer)
                            {
                                System.Diagnostics.Process ippProc = GetIppServerProcess();
                                if (ippProc != null)
                                {
                                    System.Diagnostics.PerformanceCounter ippCounter = new System.Diagnostics.PerformanceCounter(
                                    "Process",
                                    "% Processor Time",
                                    ippProc.ProcessName,
                                    true);

                                    ippCounter.NextValue();
                                    System.Threading.Thread.Sleep(1000);
                                    // The reading is cast to int before dividing by the uint core
                                    // count, so the result is a whole number: 99.7 on 4 cores
                                    // gives 99 / 4 = 24.
                                    cpuLoadIpp = (int)ippCounter.NextValue() / logicalCores;
                                    ippCpuLoadSum = ippCpuLoadSum + cpuLoadIpp;
                                    ippCpuPassedCount = ippCpuPassedCount + 1;
                                    Array.Copy(ippCpuLastTen, 0, ippCpuLastTen, 1, 9);
                                    ippCpuLastTen[0] = cpuLoadIpp;
                                    if (ippCpuLastTen.Sum() > ippCpuTopTen.Sum())
                                    {
                                        ippCpuTopTenTime = DateTime.Now;
                                        Array.Copy(ippCpuLastTen, ippCpuTopTen, 10);
                                    }
                                }
                            }

                            if (WithMongoDb)
                            {
                                System.Diagnostics.Process mongoProc = GetMongoDbProcess();
                                if (mongoProc != null)
                                {
                                    System.Diagnostics.PerformanceCounter mongoCounter = new System.Diagnostics.PerformanceCounter(
                                    "Process",
                                    "% Processor Time",
                                    mongoProc.ProcessName,
                                    true);

                                    mongoCounter.NextValue();
                                    System.Threading.Thread.Sleep(1000);
                                    // Same whole-number scaling as the IPP sample.
                                    cpuLoadDb = (int)mongoCounter.NextValue() / logicalCores;
                                    mongoCpuLoadSum = mongoCpuLoadSum + cpuLoadDb;
                                    mongoCpuPassedCount = mongoCpuPassedCount + 1;
                                    Array.Copy(mongoCpuLastTen, 0, mongoCpuLastTen, 1, 9);
                                    mongoCpuLastTen[0] = cpuLoadDb;
                                    if (mongoCpuLastTen.Sum() > mongoCpuTopTen.Sum())
                                    {
                                        mongoCpuTopTenTime = DateTime.Now;
                                        Array.Copy(mongoCpuLastTen, mongoCpuTopTen, 10);
                                    }
                                }
                            }
                        }
                        catch (Exception )
                        {
                        }

                        // One line for this process: available, private and average memory, then
                        // current and average CPU and free space on the assembly's drive.
                        ToolBoxLogger.System("StartWriteToLog").Info(Name + " Memory: Free/Private/Average->"
                            + totalMemory + "/" + privateMemoryDm + "/" + GetAverageMemory(false, false) + "MB. CPU: Load/Average-> "
                            + Decimal.Round(cpuLoadDm, 1) + "/" + GetAverageCpuLoad(false, false) + "%  HDD: Free on " + freediskdrive + " " + Decimal.Round(bytesFreeDisk / 1024 / 1024, 1).ToString("N0") + " MB.");
                        
                        if (WithIppServer)
                        {
                            ToolBoxLogger.System("StartWriteToLog").Info("IppServer Memory: Free/Private/Average->" + totalMemory + "/" + privateMemoryIpp + "/" + GetAverageMemory(true, false) + "MB. CPU: Load/Average-> "
                            + Decimal.Round(cpuLoadIpp, 1) + "/" + GetAverageCpuLoad(true, false) + "% ");
                        }
                        if (WithMongoDb)
                        {
                            ToolBoxLogger.System("StartWriteToLog").Info("MongoDB Memory: Free/Private/Average->" + totalMemory + "/" + privateMemoryDb + "/" + GetAverageMemory(false, true) + "MB. CPU: Load/Average-> "
                            + Decimal.Round(cpuLoadDb, 1) + "/" + GetAverageCpuLoad(false, true) + "% ");
                        }

                        // Messages go out only once a cloud Uid is known.
                        if (!String.IsNullOrEmpty(CloudManager.StartupInfo.Uid))
                        {
                            // This process's load, rounded to one decimal, triggers both messages
                            // below, one per enabled helper process with its own tag; with neither
                            // enabled nothing is sent for it. 25.04 rounds to 25.0 and does not
                            // trigger, 25.1 does.
                            if (Decimal.Round(cpuLoadDm, 1) > HIGH_CPU_LEVEL)
                            {
                                if (WithIppServer)
                                {
                                    CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid, "Cpu level for EndCustomer '" + CloudManager.StartupInfo.Uid + "' is high. CPU PM: " + Decimal.Round(cpuLoadDm, 1) + "%", "PrinterManager");
                                }
                                if (WithMongoDb)
                                {
                                    CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid, "Cpu level for EndCustomer '" + CloudManager.StartupInfo.Uid + "' is high. CPU DM: " + Decimal.Round(cpuLoadDm, 1) + "%", "DataManager");
                                }
                            }
                            if (WithMongoDb)
                            {
                                // The Mongo load is checked on its own, and a message goes out on
                                // every pass it stays above the threshold.
                                if (Decimal.Round(cpuLoadDb, 1) > HIGH_CPU_LEVEL)
                                {
                                    CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid, "Cpu level for EndCustomer '" + CloudManager.StartupInfo.Uid + "' is high. CPU DB: " + Decimal.Round(cpuLoadDb, 1) + "%", "DataManager");
                                }
                            }
                        }

                        // Sleeps the rest of the minute counted from sw.Restart, so passes start
                        // about 60 seconds apart despite the one-second CPU waits.
                        System.Threading.Thread.Sleep(60000 - (int)sw.ElapsedMilliseconds);
                    }
                    catch (Exception exc)
                    {
                        // After a failed pass the loop logs the exception, waits a full minute and
                        // tries again; the thread keeps running.
                        ToolBoxLogger.System("StartWriteToLog").Error((string)null, "Error while showing free and private memory " + exc);
                        System.Threading.Thread.Sleep(60000);
                    }
                }
            }
            finally
            {
                // Lets StartWriteToLog start a new thread if this loop is ever left.
                writeToLogRunning = false;
            }
            })) { Name = SmallBusiness.GetNameForThread("StartWriteToLog") }.Start();
        }

        /// <summary>
        /// Keeps the calling thread busy for about percentage milliseconds of each 100 ms cycle and
        /// sleeps the rest, holding one core near that load; the loop has no exit, so the call
        /// never returns. Values outside 0 to 100 throw ArgumentException.
        /// </summary>
        private void ConsumeCPU(int percentage)
        {
            if (percentage < 0 || percentage > 100)
            {
                throw new ArgumentException("percentage");
            }
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            while (true)
            {
                // Spins until the busy slice is used up; 30 means about 30 ms spinning then 70 ms
                // sleeping, and 100 sleeps 0 ms.
                if (watch.ElapsedMilliseconds > percentage)
                {
                    System.Threading.Thread.Sleep(100 - percentage);
                    watch.Reset();
                    watch.Start();
                }
            }
        }
    }
}
