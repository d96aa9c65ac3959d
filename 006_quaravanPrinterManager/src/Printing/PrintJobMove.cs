/*
 * Copies a spool file into a print queue by running an external PrintJobMove.exe with the queue
 * name, the file's path in the virtual spool directory and a new document name. Calls are
 * serialized by a shared lock and each is followed by a one-second pause while the lock is still
 * held. Any text on the tool's standard output counts as failure; failures and exceptions are only
 * logged, never rethrown. CreateTestJob separately writes a fixed 2048-byte payload as a new job
 * on a queue obtained from PrinterMonitor2.GetPrintQueue.
 */
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.Printing;
using System.Threading;

namespace quaravan.PrinterManager.Printing
{
    internal sealed class PrintJobMove
    {
        /// <summary>
        /// Held for the whole copy including the one-second sleep, so copies run one at a time and
        /// start at least a second apart.
        /// </summary>
        public static readonly object ProcessingCopyLock = new object();

        public static void CopyJobToDirectQueue(string fileName, string queueName, string newDocName)
        {
            lock (ProcessingCopyLock)
            {
                // Path.Combine returns fileName unchanged if it is already an absolute path.
                string shortFileName = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), fileName);
                Logger.General("CopyJobToDirectQueue").Info(fileName, "Moving '" + shortFileName + "' to queue '" + queueName + @"'. DocumentName '" + newDocName + "'");

                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardOutput = true;
                processInfo.RedirectStandardError = true;
                // No directory is given, so the executable is found through the normal process
                // lookup of working directory and search path.
                processInfo.FileName = "PrintJobMove.exe";
                processInfo.Arguments = @"""" + EscapeQuotes(queueName) + @""" """ + EscapeQuotes(shortFileName) + @""" """ + EscapeQuotes(newDocName) + @"""";
                Logger.General("CopyJobToDirectQueue").Info(fileName, processInfo.Arguments);
                Process process = new Process();
                process.StartInfo = processInfo;
                try
                {
                    Logger.General("CopyJobToDirectQueue").Info(fileName, "Process start: Copy spool file to queue");
                    process.Start();
                    // Stderr is drained asynchronously and stdout is read to the end before
                    // WaitForExit, so a full pipe buffer cannot block the child while this thread waits.
                    process.BeginErrorReadLine();
                    string result = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // The exit code is not checked: empty standard output means success, any
                    // output is logged as the failure reason.
                    if (!String.IsNullOrEmpty(result))
                    {
                        Logger.General("CopyJobToDirectQueue").Error(fileName, "Spool file copy process failed. - " + result);
                    }
                    else
                    {
                        Logger.General("CopyJobToDirectQueue").Info(fileName, "Spool file copy process finished.");
                        Logger.General("CopyJobToDirectQueue").Info(fileName, "Moving of '" + shortFileName + "' done.");
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed, so the caller cannot tell a failed copy from a
                    // successful one.
                    Logger.General("CopyJobToDirectQueue").Error("Spool file copy process error: ", ex);
                }
                finally
                {
                    process.Close();
                    Thread.Sleep(1000);
                }
            }
        }

        //used zo load a file to the printer
        public static void CreateTestJob(string documentName, string name)
        {
            // 1024 repetitions of the two-character "eF" give a 2048-character payload.
            string ebFilePayload = "";
            for (int i = 0; i < 1024; i++)
            {
                ebFilePayload += "eF";
            }

            using (PrintQueue queue = PrinterMonitor2.GetPrintQueue(name, false))
            {
                using (PrintSystemJobInfo job = queue.AddJob(documentName))
                {
                    Stream jb = job.JobStream;
                    // These ASCII characters encode to one byte each in the usual default
                    // encodings, so the character count equals the 2048 bytes written.
                    jb.Write(System.Text.Encoding.Default.GetBytes(ebFilePayload), 0, ebFilePayload.Length);
                    Thread.Sleep(100);
                    jb.Flush();
                    jb.Close();
                    job.JobStream.Close();
                }
            }
        }

        /// <summary>
        /// Adds a backslash before each double quote so values stay within their quoted arguments;
        /// null passes through and concatenates as empty text.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\"", "\\\"");
        }
    }
}
