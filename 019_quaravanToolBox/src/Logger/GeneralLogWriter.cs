/*
 * Gives callers Info, Error and Warning overloads. Each one turns a message, a format string with
 * arguments, a list of lines or an exception into a single base-class DoLog call at the matching
 * level. An id travels as the message ID, given either as text or as a number converted with
 * ToString. The single-message overloads pass a null ID. Exceptions always go out at Error level
 * through the exception path, which replaces the writer's caller context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    public class GeneralLogWriter : LogWriterBase
    {
        private CallerContext context;

        private ILogger log;

        public GeneralLogWriter(ILogger log, CallerContext callerContext) : base(log, callerContext)
        {
            this.log = log;
            context = callerContext;
        }

        public void Info(string message)
        {
            DoLog(null, Log.Format(message), LogLevelType.Info);
        }

        /// <summary>
        /// The number becomes the ID text, so 7 gives "7". The formatted lines then go to the list
        /// overload.
        /// </summary>
        public void Info(int i, string line, params object[] args)
        {
            Info(i.ToString(), Log.Format(line, args));
        }

        public void Info(string id, string line, params object[] args)
        {
            DoLog(id, Log.Format(line, args), LogLevelType.Info);
        }

        public void Info(int i, List<string> lines)
        {
            Info(i.ToString(), lines);
        }

        public void Info(string id, List<string> lines)
        {
            DoLog(id, lines, LogLevelType.Info);
        }

        public void Error(string message)
        {
            DoLog(null, Log.Format(message), LogLevelType.Error);
        }

        /// <summary>
        /// Exception overloads log ex.ToString() as the only line. They report the method and type
        /// from the exception's TargetSite instead of the caller position.
        /// </summary>
        public void Error(Exception ex)
        {
            DoLog(null, ex);
        }

        public void Error(int i, string line, params object[] args)
        {
            Error(i.ToString(), line, args);
        }

        public void Error(string id, string line, params object[] args)
        {
            DoLog(id, Log.Format(line, args), LogLevelType.Error);
        }

        public void Error(int i, Exception ex)
        {
            Error(i.ToString(), ex);
        }

        public void Error(string id, Exception ex)
        {
            DoLog(id, ex);
        }

        public void Warning(string message)
        {
            DoLog(null, Log.Format(message), LogLevelType.Warning);
        }

        public void Warning(int i, string line, params object[] args)
        {
            Warning(i.ToString(), Log.Format(line, args));
        }

        public void Warning(string id, string line, params object[] args)
        {
            DoLog(id, Log.Format(line, args), LogLevelType.Warning);
        }

        public void Warning(int i, List<string> lines)
        {
            Warning(i.ToString(), lines);
        }

        public void Warning(string id, List<string> lines)
        {
            DoLog(id, lines, LogLevelType.Warning);
        }
    }
}
