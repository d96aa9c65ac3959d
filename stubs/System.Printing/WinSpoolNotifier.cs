// Stand-in for the spooler notifications that the helper program e-WinSpool.exe relays to the
// PrinterManager through the registry (...\<Product>\PrinterManager\WinSpool "lastActive",
// ...\Monitor = the queues to watch, ...\Jobs = one value "<queue>\x02<jobId>" per new job).
// Mono's registry is kept per process (a key's values are read once and cached), so a separate
// helper process could never reach the PrinterManager: this part of the spooler stand-in runs
// inside the process that uses the spooler and writes the same values there.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace System.Printing
{
    internal static class WinSpoolNotifier
    {
        private static readonly string Software = @"SOFTWARE" + (IntPtr.Size == 8 ? @"\Wow6432Node" : "");
        private static readonly HashSet<int> signalled = new HashSet<int>();
        private static Thread thread;

        public static void Start()
        {
            lock (signalled)
            {
                if (thread != null)
                    return;
                thread = new Thread(Run) { IsBackground = true, Name = "e-WinSpool stand-in" };
                thread.Start();
            }
        }

        private static void Run()
        {
            while (true)
            {
                try
                {
                    Notify();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("e-WinSpool stand-in: " + ex.Message);
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>One pass: mark the helper alive and signal the new complete jobs of watched queues.</summary>
        internal static void Notify()
        {
            using (var software = Registry.LocalMachine.OpenSubKey(Software))
            {
                if (software == null)
                    return;
                foreach (var product in software.GetSubKeyNames())
                {
                    string pm = Software + @"\" + product + @"\PrinterManager";
                    string[] watched;
                    using (var monitor = Registry.LocalMachine.OpenSubKey(pm + @"\Monitor"))
                    {
                        if (monitor == null)
                            continue;
                        watched = monitor.GetValueNames();
                    }
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + pm + @"\WinSpool", "lastActive", DateTime.Now.ToString());
                    foreach (var id in FolderSpooler.JobIds())
                    {
                        var rec = FolderSpooler.Read(FolderSpooler.RecordFile(id));
                        string queue = FolderSpooler.Get(rec, "Queue");
                        if (rec == null || !watched.Contains(queue) || (FolderSpooler.Status(rec) & PrintJobStatus.Spooling) != 0)
                            continue;
                        lock (signalled)
                        {
                            if (!signalled.Add(id))
                                continue;
                        }
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + pm + @"\Jobs", queue + "\x02" + id, "", RegistryValueKind.String);
                    }
                    lock (signalled)
                    {
                        // A job id is used again once its job is gone.
                        signalled.RemoveWhere(i => !System.IO.File.Exists(FolderSpooler.RecordFile(i)));
                    }
                }
            }
        }
    }
}
