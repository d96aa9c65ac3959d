// Stand-in for the Windows print spooler's managed API (System.Printing): a job of the folder
// spooler (FolderSpooler.cs). Properties are read from the job record when the object is made
// and on Refresh, as the spooler's snapshot is.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Printing
{
    public class PrintSystemJobInfo : IDisposable
    {
        private Dictionary<string, string> record;
        private Stream jobStream;

        internal PrintSystemJobInfo(PrintQueue queue, int id)
        {
            HostingPrintQueue = queue;
            JobIdentifier = id;
            Refresh();
        }

        public PrintQueue HostingPrintQueue { get; private set; }
        public int JobIdentifier { get; private set; }
        public string Name { get { return FolderSpooler.Get(record, "Name"); } }
        public string Submitter { get { return FolderSpooler.Get(record, "Submitter"); } }
        public int NumberOfPages { get { return int.Parse(FolderSpooler.Get(record, "Pages", "0")); } }
        public PrintJobStatus JobStatus { get { return FolderSpooler.Status(record); } }

        public DateTime TimeJobSubmitted
        {
            get { return DateTime.Parse(FolderSpooler.Get(record, "Submitted"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        }

        public long JobSize
        {
            get
            {
                var f = new FileInfo(FolderSpooler.DataFile(JobIdentifier));
                return f.Exists ? f.Length : 0;
            }
        }

        public bool IsSpooling { get { return (JobStatus & PrintJobStatus.Spooling) != 0; } }
        public bool IsPaused { get { return (JobStatus & PrintJobStatus.Paused) != 0; } }
        public bool IsCompleted { get { return (JobStatus & PrintJobStatus.Completed) != 0; } }
        public bool IsRetained { get { return (JobStatus & PrintJobStatus.Retained) != 0; } }
        public bool IsPrinted { get { return (JobStatus & PrintJobStatus.Printed) != 0; } }
        public bool IsDeleted { get { return record == null; } }

        /// <summary>The job's data while it is spooling; closing it completes the job.</summary>
        public Stream JobStream { get { return jobStream; } }

        internal void OpenJobStream()
        {
            jobStream = new SpoolStream(this, FolderSpooler.DataFile(JobIdentifier));
        }

        public void Refresh()
        {
            record = FolderSpooler.Read(FolderSpooler.RecordFile(JobIdentifier));
        }

        public void Pause()
        {
            Change(PrintJobStatus.Paused, PrintJobStatus.None);
        }

        /// <summary>Lets the job print: it goes to the queue's port once the queue runs.</summary>
        public void Resume()
        {
            Change(PrintJobStatus.None, PrintJobStatus.Paused);
            FolderSpooler.PrintReadyJobs(HostingPrintQueue.Name);
        }

        public void Cancel()
        {
            FolderSpooler.DeleteJob(JobIdentifier);
            Refresh();
        }

        private void Change(PrintJobStatus set, PrintJobStatus clear)
        {
            if (!FolderSpooler.SetStatus(JobIdentifier, set, clear))
                throw new PrintSystemException("Job " + JobIdentifier + " no longer exists.");
            Refresh();
        }

        public void Dispose()
        {
            if (jobStream != null)
                jobStream.Dispose();
        }

        private sealed class SpoolStream : FileStream
        {
            private readonly PrintSystemJobInfo job;
            private bool completed;

            public SpoolStream(PrintSystemJobInfo job, string path) : base(path, FileMode.Create, FileAccess.Write, FileShare.Read)
            {
                this.job = job;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (!completed)
                {
                    completed = true;
                    FolderSpooler.SetStatus(job.JobIdentifier, PrintJobStatus.None, PrintJobStatus.Spooling);
                    job.Refresh();
                    FolderSpooler.PrintReadyJobs(job.HostingPrintQueue.Name);
                }
            }
        }
    }
}
