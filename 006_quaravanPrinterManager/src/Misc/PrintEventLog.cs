/*
 * Static helpers that attach a severity to a job ID and a message and hand them to a new
 * DataManagerConnector through MonitorEventLogThread. Each call builds its own connector and keeps
 * no state between calls.
 */
using System;
using quaravan.PrinterManager.Net;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Misc
{
    internal sealed class PrintEventLog
    {
        public static void Info(string jobID, string description)
        {
            new DataManagerConnector().MonitorEventLogThread(EventType.Info, jobID, description);
        }

        public static void Warn(string jobID, string description)
        {
            new DataManagerConnector().MonitorEventLogThread(EventType.Warning, jobID, description);
        }

        public static void Error(string jobID, string description)
        {
            new DataManagerConnector().MonitorEventLogThread(EventType.Error, jobID, description);
        }

        public static void Error(string jobID, Exception ex)
        {
            // ex is dereferenced for its Message, so a null exception throws here before anything
            // is sent.
            new DataManagerConnector().MonitorEventLogThread(EventType.Error, jobID, ex.Message);
        }

        public static void Error(string jobID, string description, Exception ex)
        {
            // A null description becomes empty, so the text then starts with ": "; for example,
            // null and "Timeout" give ": Timeout".
            new DataManagerConnector().MonitorEventLogThread(EventType.Error, jobID, (description ?? string.Empty) + ": " + ex.Message);
        }
    }
}
