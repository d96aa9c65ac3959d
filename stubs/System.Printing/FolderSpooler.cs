// Stand-in for the Windows print spooler (System.Printing, a WPF assembly Mono does not have).
// The spooler is a folder: the PrinterManager's spool folder (QUARAVAN_SPOOL_DIR, else "spool"
// beside the program folder, the same rule as quaravan.ToolBox.Misc.SpoolDir).
//   queues/<name>.queue   a queue: "Paused=1", "Port=socket://host:9100" (or file:///dir)
//   NNNNN.SPL             a job's data (what the PrinterManager reads), NNNNN = job id
//   NNNNN.SHD             a job's record: Queue, Name, Submitter, Submitted, Pages, Status flags
// Records are "key=value" lines; a file lock on queues/.lock keeps processes from mixing updates.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace System.Printing
{
    internal static class FolderSpooler
    {
        public static string Root
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("QUARAVAN_SPOOL_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "spool"));
                dir = dir.TrimEnd('\\', '/');
                Directory.CreateDirectory(Path.Combine(dir, "queues"));
                return dir;
            }
        }

        public static string QueueFile(string name) { return Path.Combine(Root, "queues", name + ".queue"); }
        public static string DataFile(int id) { return Path.Combine(Root, string.Format("{0:00000}.SPL", id)); }
        public static string RecordFile(int id) { return Path.Combine(Root, string.Format("{0:00000}.SHD", id)); }

        public static IEnumerable<string> QueueNames()
        {
            return Directory.GetFiles(Path.Combine(Root, "queues"), "*.queue").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n);
        }

        public static IEnumerable<int> JobIds()
        {
            var ids = new List<int>();
            foreach (var f in Directory.GetFiles(Root, "*.SHD"))
            {
                int id;
                if (int.TryParse(Path.GetFileNameWithoutExtension(f), out id))
                    ids.Add(id);
            }
            ids.Sort();
            return ids;
        }

        /// <summary>Runs an update of the spool folder under the folder's lock.</summary>
        public static T Locked<T>(Func<T> action)
        {
            var lockFile = Path.Combine(Root, "queues", ".lock");
            for (int i = 0; ; i++)
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (i < 500)
                {
                    Thread.Sleep(10);
                    continue;
                }
                using (fs)
                    return action();
            }
        }

        public static Dictionary<string, string> Read(string file)
        {
            var d = new Dictionary<string, string>();
            if (!File.Exists(file))
                return null;
            foreach (var line in File.ReadAllLines(file))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    d[line.Substring(0, i)] = line.Substring(i + 1);
            }
            return d;
        }

        public static void Write(string file, Dictionary<string, string> values)
        {
            var tmp = file + ".tmp";
            File.WriteAllLines(tmp, values.Select(kv => kv.Key + "=" + kv.Value));
            // replaced in one step: a reader without the lock never finds a live job's record missing
            if (File.Exists(file))
                File.Replace(tmp, file, null);
            else
                File.Move(tmp, file);
        }

        public static string Get(Dictionary<string, string> d, string key, string def = "")
        {
            string v;
            return d != null && d.TryGetValue(key, out v) ? v : def;
        }

        /// <summary>Creates a queue (what adding a printer does on Windows).</summary>
        public static void AddQueue(string name, string port)
        {
            Locked(() =>
            {
                if (!File.Exists(QueueFile(name)))
                    Write(QueueFile(name), new Dictionary<string, string> { { "Paused", "0" }, { "Port", port ?? "" } });
                return 0;
            });
        }

        /// <summary>Creates a job record in the spooling state and returns its id.</summary>
        public static int NewJob(string queue, string name, string submitter, int pages)
        {
            return Locked(() =>
            {
                var counterFile = Path.Combine(Root, "queues", ".jobid");
                int id;
                int.TryParse(File.Exists(counterFile) ? File.ReadAllText(counterFile).Trim() : "0", out id);
                do { id = id % 99999 + 1; } while (File.Exists(RecordFile(id)));
                File.WriteAllText(counterFile, id.ToString());
                File.WriteAllBytes(DataFile(id), new byte[0]);
                Write(RecordFile(id), new Dictionary<string, string>
                {
                    { "Queue", queue }, { "Name", name ?? "" }, { "Submitter", submitter ?? "" },
                    { "Submitted", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) },
                    { "Pages", pages.ToString() }, { "Status", ((int)PrintJobStatus.Spooling).ToString() }
                });
                return id;
            });
        }

        public static PrintJobStatus Status(Dictionary<string, string> record)
        {
            int s;
            int.TryParse(Get(record, "Status", "0"), out s);
            return (PrintJobStatus)s;
        }

        /// <summary>Changes a job's status flags; false when the job no longer exists.</summary>
        public static bool SetStatus(int id, PrintJobStatus set, PrintJobStatus clear)
        {
            return Locked(() =>
            {
                var rec = Read(RecordFile(id));
                if (rec == null)
                    return false;
                rec["Status"] = ((int)((Status(rec) | set) & ~clear)).ToString();
                Write(RecordFile(id), rec);
                return true;
            });
        }

        public static void DeleteJob(int id)
        {
            Locked(() =>
            {
                File.Delete(RecordFile(id));
                File.Delete(DataFile(id));
                return 0;
            });
        }

        /// <summary>
        /// Prints what a running queue may print: every complete job of the queue that is not
        /// paused is sent to the queue's port and then removed.
        /// </summary>
        public static void PrintReadyJobs(string queue)
        {
            var q = Read(QueueFile(queue));
            if (q == null || Get(q, "Paused") == "1")
                return;
            foreach (var id in JobIds())
            {
                var rec = Read(RecordFile(id));
                if (rec == null || Get(rec, "Queue") != queue)
                    continue;
                var st = Status(rec);
                if ((st & (PrintJobStatus.Paused | PrintJobStatus.Spooling | PrintJobStatus.Printing | PrintJobStatus.Deleting)) != 0)
                    continue;
                if (!SetStatus(id, PrintJobStatus.Printing, PrintJobStatus.None))
                    continue;
                int jobId = id;
                string port = Get(q, "Port");
                new Thread(() => Deliver(jobId, port)) { IsBackground = true, Name = "Spooler print " + jobId }.Start();
            }
        }

        private static void Deliver(int id, string port)
        {
            try
            {
                var uri = new Uri(port);
                if (uri.Scheme == "socket")
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(uri.Host, uri.Port > 0 ? uri.Port : 9100);
                        using (var stream = client.GetStream())
                        using (var data = File.OpenRead(DataFile(id)))
                            data.CopyTo(stream);
                    }
                }
                else if (uri.Scheme == "file")
                {
                    Directory.CreateDirectory(uri.LocalPath);
                    File.Copy(DataFile(id), Path.Combine(uri.LocalPath, Path.GetFileName(DataFile(id))), true);
                }
                else
                {
                    throw new NotSupportedException("port " + port);
                }
                SetStatus(id, PrintJobStatus.Printed | PrintJobStatus.Completed, PrintJobStatus.Printing);
                var rec = Read(RecordFile(id));
                if ((Status(rec) & PrintJobStatus.Retained) == 0)
                    DeleteJob(id);
            }
            catch (Exception)
            {
                SetStatus(id, PrintJobStatus.Error, PrintJobStatus.Printing);
            }
        }
    }
}
