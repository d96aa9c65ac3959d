/*
 * Common core of the log writers. Each DoLog wraps the writer's logger, level, ID and lines,
 * together with the stored caller context, in a LogMessage and passes it to Log.Instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    public abstract class LogWriterBase
    {
        private CallerContext context;

        private ILogger logger;

        public LogWriterBase(ILogger logger, CallerContext callerContext)
        {
            this.logger = logger;
            context = callerContext;
        }

        protected void DoLog(string id, List<string> lines, LogLevelType logType)
        {
            var logMessage = new LogMessage(logger, logType);
            logMessage.Context = context;
            logMessage.ID = id;
            logMessage.Lines = lines;
            Log.Instance.DoLog(logMessage);
        }

        protected void DoLog(string id, Exception ex)
        {
            // This runs first so that the message gets the exception's context. The field keeps
            // that context, so later messages from this writer report it too.
            this.RewriteCallerContext(ex);
            var logMessage = new LogMessage(logger, LogLevelType.Error);
            logMessage.Context = context;
            logMessage.ID = id;
            logMessage.Lines = new List<string>  { ex.ToString() };
            Log.Instance.DoLog(logMessage);
        }

        private void RewriteCallerContext(Exception ex)
        {
            context = new CallerContext(ex.TargetSite?.Name ?? "", ex.TargetSite?.DeclaringType?.Name ?? "", 0);
        }
    }
}
