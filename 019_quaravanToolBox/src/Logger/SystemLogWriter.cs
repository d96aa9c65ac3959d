/*
 * Logger front end that stamps every message with the fixed SYSTEM_FLAG text as its ID.
 * Format-string overloads become line lists and go to the list overloads. Exceptions use the base
 * exception path at Error level, which swaps in the exception's own context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    public class SystemLogWriter : LogWriterBase
    {
        /// <summary>
        /// Used as LogMessage.ID; the leading space and the arrow are part of the text.
        /// </summary>
        private static readonly string SYSTEM_FLAG = " SYSTEM  >>>";

        private CallerContext context;

        private ILogger log;

        public SystemLogWriter(ILogger log, CallerContext callerContext) : base(log, callerContext)
        {
            this.log = log;
            context = callerContext;
        }

        public void Info(string line, params object[] args)
        {
            Info(Log.Format(line, args));
        }

        public void Info(List<string> lines)
        {
            DoLog(SYSTEM_FLAG, lines, LogLevelType.Info);
        }

        public void Error(string line, params object[] args)
        {
            DoLog(SYSTEM_FLAG, Log.Format(line, args), LogLevelType.Error);
        }

        public void Error(Exception ex)
        {
            DoLog(SYSTEM_FLAG, ex);
        }

        public void Warning(string line, params object[] args)
        {
            Warning(Log.Format(line, args));
        }

        public void Warning(List<string> lines)
        {
            DoLog(SYSTEM_FLAG, lines, LogLevelType.Warning);
        }
    }
}
