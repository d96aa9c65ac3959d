/*
 * Scans all terminal sessions and handles those silent for longer than the keep-alive timeout,
 * which is read once per run from Config. A matching DalvoVia terminal is deactivated, a matching
 * SmartOne terminal is left alone, and a session matching neither is deleted.
 */
using System;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.App;
using quaravan.Core.DB.TerminalSession;

namespace quaravan.Core.Schedules
{
    /// <summary>
    /// Acts on terminal sessions whose last keep-alive is older than DalvoViaKeepAliveTimeout
    /// milliseconds. A timeout of 0 or less turns the check off.
    /// </summary>
    class TerminalSessionCheckerTask : IScheduleTask
    {
        public string TaskName
        {
            get;
            set;
        }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                long timeout = Config.DalvoViaKeepAliveTimeout;
                if (timeout > 0)
                {

                    Log.Logger.System().Info("Checking all keep alive terminals");

                    foreach(ITerminalSession session in TerminalSessionFactory.GetAll())
                    {
                        // Elapsed time since LastAlive is compared in milliseconds and must be
                        // strictly greater. With a 30000 ms timeout, a session last seen 31 s ago
                        // is handled, but one seen exactly 30 s ago is not.
                        if ((DateTime.Now - session.LastAlive).TotalMilliseconds > timeout)
                        {

                            // A DalvoVia terminal at this IP is deactivated. Its session is not
                            // deleted in this branch.
                            quaravan.Core.DB.Terminal.IDalvoVia dalvovia = DalvoViaFactory.FindByIp(session.TerminalIp);
                            if (dalvovia != null)
                            {
                                Logger.General().Error(dalvovia.TerminalIp, "Didn't received Keep Alive from terminal more than {0} ms, will disable terminal now, Session will be deleted", timeout);
                                dalvovia.IsActivated = false;
                            }
                            else
                            {

                                // A stale session whose IP belongs to a SmartOne terminal is kept
                                // unchanged; only an IP matching neither terminal type leads to
                                // deletion.
                                quaravan.Core.DB.Terminal.ISmartOne smartOne = SmartOneFactory.FindByIp(session.TerminalIp);
                                if (smartOne == null)
                                {
                                    Logger.General().Error(session.TerminalIp, "Didn't find terminal for Session, Session will be deleted");
                                    TerminalSessionFactory.Delete(session.Oid);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops the scan for the remaining sessions and is only logged.
                Logger.System().Error(ex);
            }
        }
        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
