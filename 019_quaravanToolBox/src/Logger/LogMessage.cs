/*
 * Carries one log entry from a writer to Log.Instance: its level, optional ID, text lines and
 * caller context. It also holds settings copied from the logger when it is built.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    /// <summary>
    ///     A single log item
    /// </summary>
    public sealed class LogMessage
    {
        public LogMessage(ILogger logger, LogLevelType logType)
        {
            // The short name is passed through Leading(4). WriteToConsole captures the logger's
            // development-mode flag at construction and does not follow later changes.
            this.LoggerShortName = logger.LoggerShortName.Leading(4);
            this.WriteToConsole = logger.IsInDevelopmentMode;
            this.LogType = logType;
        }

        public string LoggerShortName { get; private set; }

        public string ID { get; set; }

        public List<string> Lines { get; set; }

        public CallerContext Context { get; set; }

        public LogLevelType LogType { get; private set; }

        public bool WriteToConsole { get; private set; }
    }
}
