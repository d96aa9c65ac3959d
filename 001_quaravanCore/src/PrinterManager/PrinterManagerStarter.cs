/*
 * Keeps an external PrinterManager.exe child process running by launching it, echoing its standard
 * output to the console, and relaunching it each time it exits. Start blocks its caller in a loop.
 * Stop only clears a flag, so the running process is not touched and the loop ends after that
 * process next exits. Each exit while still meant to run schedules a delayed cloud error report on
 * a separate thread, and the loop restarts the process at once.
 */
namespace quaravan.Core.PrinterManager
{
    #region Using Directives
    using quaravan.Core.Log;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using quaravan.ToolBox;
    using quaravan.ToolBox.Cloud;
    #endregion

    internal class PrinterManagerStarter
    {
        #region Public Static Properties

        /// <summary>
        /// Returns the one instance built by the static field initializer; the private constructor
        /// prevents any other.
        /// </summary>
        public static PrinterManagerStarter Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Private Constructors

        private PrinterManagerStarter()
        {
        }

        #endregion

        #region Private Static Properties

        private static string ExeName => "PrinterManager.exe";

        /// <summary>
        /// Milliseconds: 120000 ms is two minutes.
        /// </summary>
        private static int ReportRestartDelay => 120000; // 2 minutes

        #endregion

        #region Public Properties

        public bool IsRunning { get; private set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Because Start blocks, Stop must be called from another thread to clear this flag.
        /// </summary>
        private bool ShouldRun;

        #endregion

        #region Public Methods

        public void Start()
        {
            ShouldRun = true;
            while (ShouldRun)
            {
                Logger.General().Info($"Starting {ExeName} for {ApplicationInfo.Product.Name}");

                var processInfo = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = false,
                    WorkingDirectory = ".",
                    FileName = ExeName
                };
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processInfo.Arguments = "-isSmallBusinessHost";
                }

                Process process = new Process { StartInfo = processInfo };
                // The handler is attached before BeginOutputReadLine so no output line arrives
                // before it is in place.
                process.OutputDataReceived += Log;
                process.Start();
                process.BeginOutputReadLine();

                IsRunning = true;

                // IsRunning is true only while this wait lasts.
                process.WaitForExit();

                IsRunning = false;

                // If Stop was called during the wait, no report is sent and the loop ends.
                if (ShouldRun)
                {
                    ReportRestart();
                }
            }
        }

        public void Stop()
        {
            ShouldRun = false;
        }

        #endregion

        #region Private Methods

        private void ReportRestart()
        {
            // The report sleeps on its own thread so the restart is not delayed; any exception is
            // logged, not rethrown.
            new Thread(() =>
            {
                try
                {
                    Thread.Sleep(ReportRestartDelay);

                    // Falls back to the configured IP address when Uid is null.
                    CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid ?? App.Config.IpAddress, "PrinterManager executable was stopped", "DataManager");
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
            })
            { Name = SmallBusiness.GetNameForThread() }
            .Start();
        }

        private void Log(object sender, DataReceivedEventArgs e)
        {
            // Null data marks the end of the stream, and empty lines are skipped too.
            if (string.IsNullOrEmpty(e?.Data))
            {
                return;
            }

            string message = e.Data;

            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(message);
            Console.ResetColor();
        }

        #endregion

        #region Private Static Fields

        private static readonly PrinterManagerStarter instance = new PrinterManagerStarter();

        #endregion
    }
}
