/*
 * Gives the web server one shared ILogger instance and four static factories that wrap it in log
 * writers for the test, general, system and management categories. Each factory records its call
 * site. Callers write, for example, Logger.General().Info(...), and the compiler fills in the
 * member name, file path and line number through the caller-info attributes. Those three
 * parameters are meant to be left out at the call site.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using System;
using System.Runtime.CompilerServices;

namespace quaravan.WebServer.Log
{
    sealed class Logger : ILogger
    {
        #region Logger interface
        public string LoggerShortName { get { return "WebS"; } } 
        /// <summary>
        /// Reads Config on every access, so a change to the development-mode setting shows up in
        /// later log lines without recreating the logger.
        /// </summary>
        public bool IsInDevelopmentMode { get { return Config.DevelopmentMode; } }
        
        public string GetLoggerInfoLine()
        {
            return String.Format(" {0} version {1}{2}", "bririTo Web server", "5.7.3", "");
        }
        #endregion

        /// <summary>
        /// The private constructor makes the static field below the only instance, and every writer
        /// returned by the factories wraps that same object.
        /// </summary>
        private Logger() { }

        private static ILogger log = new Logger();

        public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        public static GeneralLogWriter General([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        public static SystemLogWriter System([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        public static ManagementLogWriter Management([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
