/*
 * Runs a background loop that checks every ten seconds whether the database answers, by counting
 * task records, and writes the result to the system log. StartWatchdogThread starts the loop
 * thread and sets a static flag, and it skips the start while that flag is set. The loop has no
 * exit condition and rereads the DbWatchdog setting on every pass, so the check can be switched on
 * or off while it runs.
 */
using System;
using System.Threading;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.DB
{
    public class Watchdog
    {
        private static bool isRunning = false;

        public static void StartWatchdogThread()
        {
            if (!isRunning)
            {
                new Thread(new ThreadStart(Run)) { Name = SmallBusiness.GetNameForThread() }.Start();
                isRunning = true;
            }
        }

        private static void Run()
        {
            while (true)
            {
                // The sleep comes before the check, so the first log entry appears about ten
                // seconds after start.
                Thread.Sleep(10000);
                try
                {
                    if (Core.App.Config.DbWatchdog)
                    {
                        try
                        {
                            // A count of zero is reported at Info level. A failing query is logged
                            // at Error level with its message and the full exception, and the loop
                            // goes on.
                            if (DataBase.TaskFactory.CountAll() > 0)
                            {
                                Core.Log.Logger.System().Info("Database --> ok");
                            }
                            else
                            {
                                Core.Log.Logger.System().Info("Database --> ERROR 0"); // Fehler in der Datenbank..
                            }
                        }
                        catch (Exception e)
                        {
                            Core.Log.Logger.System().Error("Database ERROR --> " + e.Message);
                            Core.Log.Logger.System().Error(e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Core.Log.Logger.System().Error(e);
                }
            }
        }
    }
}
