using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.ToolBox.Log
{
    /// <summary>
    /// The ToolBox's own logger: hands out the log writers of this library with the caller's context.
    /// </summary>
    internal sealed class ToolBoxLogger : ILogger
    {
        private static ILogger log = new ToolBoxLogger();

        public string LoggerShortName => "TlBx";

        public bool IsInDevelopmentMode => true;

        public string GetLoggerInfoLine()
        {
            return string.Format(" {0} version {1}{2}", "bririTo ToolBox library", "5.7.3", "");
        }

        private ToolBoxLogger()
        {

        }

        /// <summary>
        /// Gets a LogWriter for Test Log messages
        /// </summary>
        public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Gets a LogWriter for System Log messages
        /// </summary>
        public static SystemLogWriter System([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Gets a LogWriter for General Log messages
        /// </summary>
        public static GeneralLogWriter General([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
