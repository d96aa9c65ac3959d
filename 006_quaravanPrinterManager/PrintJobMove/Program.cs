// PrintJobMove.exe "<queue>" "<spool file>" "<document name>": adds the spool file as a new job with the document
// name to the print queue. The PrinterManager (Printing/PrintJobMove.CopyJobToDirectQueue) starts it by name and
// takes any output as failure: nothing is printed on success, the error's text on failure.
using System;
using System.IO;
using System.Printing;

namespace quaravan.PrinterManager.PrintJobMove
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                using (Stream data = File.OpenRead(args[1]))
                using (var server = new LocalPrintServer())
                using (var queue = new PrintQueue(server, args[0]))
                using (PrintSystemJobInfo job = queue.AddJob(args[2]))
                {
                    // The target queue prints (a Direct queue without raw print): the job is held until the
                    // PrinterManager's monitor has taken it, which resumes it once the DataManager accepts it.
                    job.Pause();
                    data.CopyTo(job.JobStream);
                    job.JobStream.Close();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
