/*
 * Supplies this assembly's logging entry points. One private static Logger instance identifies the
 * module, and each static factory method wraps it, together with the caller's member name, file
 * path and line number, in a writer for one log category.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using System;
using System.Runtime.CompilerServices;

namespace quaravan.DataBase.Mongo.Log
{
    internal sealed class Logger : ILogger
    {
        /// <summary>
        /// i.e.: BSAA for admin module
        /// </summary>
        public String LoggerShortName
        {
            get { return "MoDB"; }
        }

        public Boolean IsInDevelopmentMode { get { return Config.DevelopmentMode; } }

        /// <summary>
        /// Single shared instance handed to every writer; the private constructor keeps other code
        /// from creating more.
        /// </summary>
        private static ILogger log = new Logger();

        private Logger()
        {
        }

        /// <summary>
        /// Contains the product description and version
        /// </summary>
        /// <returns>Details regarding current version installation</returns>
        public String GetLoggerInfoLine()
        {
            // The third placeholder gets an empty string, so the line ends right after the
            // version.
            return String.Format(" {0} version {1}{2}", "bririTo MongoDB connector", "5.7.3", String.Empty);
        }

        /// <summary>
        /// The compiler fills the three Caller attributes at each call site, so callers write
        /// Logger.Test() with no arguments and the writer still records where it was called.
        /// </summary>
        public static TestLogWriter Test([CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] Int32 lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static GeneralLogWriter General([CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] Int32 lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static SystemLogWriter System([CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] Int32 lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static ManagementLogWriter Management([CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] Int32 lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
