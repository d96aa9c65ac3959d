// Stand-in for the Windows print spooler's managed API (System.Printing): the members the
// PrinterManager calls, over the folder spooler (FolderSpooler.cs).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Printing
{
    [Flags]
    public enum PrintJobStatus
    {
        None = 0, Paused = 1, Error = 2, Deleting = 4, Spooling = 8, Printing = 16, Offline = 32,
        PaperOut = 64, Printed = 128, Deleted = 256, Blocked = 512, UserIntervention = 1024,
        Restarted = 2048, Completed = 4096, Retained = 8192
    }

    public enum PrintSystemDesiredAccess
    {
        None = 0, UsePrinter = 8, AdministratePrinter = 983052, AdministrateServer = 983041
    }

    public class PrintSystemException : SystemException
    {
        public PrintSystemException(string message) : base(message) { }
    }

    public class PrintQueueException : PrintSystemException
    {
        public PrintQueueException(string message) : base(message) { }
    }

    public class PrintServer : IDisposable
    {
        public virtual void Refresh() { }

        public void Dispose() { }

        /// <summary>The queues of the spooler.</summary>
        public PrintQueueCollection GetPrintQueues()
        {
            return new PrintQueueCollection(FolderSpooler.QueueNames().Select(n => new PrintQueue(this, n)).ToList());
        }
    }

    public class LocalPrintServer : PrintServer
    {
        public LocalPrintServer()
        {
            WinSpoolNotifier.Start();
        }

        public LocalPrintServer(PrintSystemDesiredAccess desiredAccess) : this() { }
    }

    public class PrintPort
    {
        internal PrintPort(string name) { Name = name; }

        /// <summary>The device URI of the queue (socket://host:9100, file:///dir).</summary>
        public string Name { get; private set; }
    }

    public class PrintQueue : IDisposable
    {
        public PrintQueue(PrintServer printServer, string printQueueName)
        {
            if (!File.Exists(FolderSpooler.QueueFile(printQueueName)))
                throw new PrintQueueException("An exception occurred while creating the PrintQueue object. Printer name: '" + printQueueName + "'");
            HostingPrintServer = printServer;
            Name = printQueueName;
            WinSpoolNotifier.Start();
        }

        public PrintQueue(PrintServer printServer, string printQueueName, PrintSystemDesiredAccess desiredAccess)
            : this(printServer, printQueueName) { }

        public PrintServer HostingPrintServer { get; private set; }

        public string Name { get; private set; }

        public bool IsPaused
        {
            get { return FolderSpooler.Get(FolderSpooler.Read(FolderSpooler.QueueFile(Name)), "Paused") == "1"; }
        }

        public PrintPort QueuePort
        {
            get { return new PrintPort(FolderSpooler.Get(FolderSpooler.Read(FolderSpooler.QueueFile(Name)), "Port")); }
        }

        public void Pause() { SetPaused(true); }

        public void Resume()
        {
            SetPaused(false);
            FolderSpooler.PrintReadyJobs(Name);
        }

        private void SetPaused(bool paused)
        {
            FolderSpooler.Locked(() =>
            {
                var q = FolderSpooler.Read(FolderSpooler.QueueFile(Name));
                if (q == null)
                    throw new PrintQueueException("Printer '" + Name + "' no longer exists.");
                q["Paused"] = paused ? "1" : "0";
                FolderSpooler.Write(FolderSpooler.QueueFile(Name), q);
                return 0;
            });
        }

        public void Refresh() { }

        /// <summary>The job with this id in this queue; null when there is none.</summary>
        public PrintSystemJobInfo GetJob(int jobId)
        {
            var rec = FolderSpooler.Read(FolderSpooler.RecordFile(jobId));
            if (rec == null || FolderSpooler.Get(rec, "Queue") != Name)
                return null;
            return new PrintSystemJobInfo(this, jobId);
        }

        /// <summary>The jobs of this queue, oldest first.</summary>
        public PrintJobInfoCollection GetPrintJobInfoCollection()
        {
            var jobs = FolderSpooler.JobIds().Select(GetJob).Where(j => j != null).ToList();
            return new PrintJobInfoCollection(jobs);
        }

        /// <summary>A new job in the spooling state; writing JobStream and closing it completes it.</summary>
        public PrintSystemJobInfo AddJob(string jobName)
        {
            int id = FolderSpooler.NewJob(Name, jobName, Environment.UserName + " (" + Environment.MachineName + ")", 0);
            var job = new PrintSystemJobInfo(this, id);
            job.OpenJobStream();
            return job;
        }

        public void Dispose() { }
    }

    public class PrintQueueCollection : IEnumerable<PrintQueue>, IDisposable
    {
        private readonly List<PrintQueue> queues;

        internal PrintQueueCollection(List<PrintQueue> queues) { this.queues = queues; }

        public IEnumerator<PrintQueue> GetEnumerator() { return queues.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }

    public class PrintJobInfoCollection : IEnumerable<PrintSystemJobInfo>, IDisposable
    {
        private readonly List<PrintSystemJobInfo> jobs;

        internal PrintJobInfoCollection(List<PrintSystemJobInfo> jobs) { this.jobs = jobs; }

        public IEnumerator<PrintSystemJobInfo> GetEnumerator() { return jobs.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }
}
