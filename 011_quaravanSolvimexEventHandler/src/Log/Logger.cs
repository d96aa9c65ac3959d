using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.Solvimex.EventHandler.Log
{
    /// <summary>
    /// Module logger for the event handler; the static factory methods return writers tied to one
    /// shared instance.
    /// </summary>
    sealed class Logger : ILogger
    {
        /// <summary>
        /// Single shared instance; the constructor is private so all log writers share the same
        /// settings.
        /// </summary>
        private static ILogger log = new Logger();
        /// <inheritdoc/>
        public string LoggerShortName => "ToEH";
        /// <inheritdoc/>
        public bool IsInDevelopmentMode => Config.DevelopmentMode;
        /// <inheritdoc/>
        public string GetLoggerInfoLine()
        {
            // Header line that contains the product name and the full version including its
            // extension.
            return string.Format(" {0} version {1}{2}", "bririTo Solvimex event handler", VersionInfo.Version, VersionInfo.VersionExt);
        }
        private Logger()
        {

        }

        /// <summary>
        /// Use for test code and messages
        /// </summary>
        /// <param name="functionName">missing caller argument</param>
        /// <param name="filePath">missing caller argument</param>
        /// <param name="lineNumber">missing caller argument</param>
        public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The caller attributes fill in the calling member, file and line automatically, so
            // callers should not pass them.
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Used for normal operational messages.
        /// </summary>
        /// <param name="functionName">missing caller argument</param>
        /// <param name="filePath">missing caller argument</param>
        /// <param name="lineNumber">missing caller argument</param>
        public static GeneralLogWriter General([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Each call creates a new writer that carries the caller context for one message.
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Use for system starting and management messages.
        /// </summary>
        /// <param name="functionName">missing caller argument</param>
        /// <param name="filePath">missing caller argument</param>
        /// <param name="lineNumber">missing caller argument</param>
        public static SystemLogWriter System([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Used for management messages.
        /// </summary>
        /// <param name="functionName">missing caller argument</param>
        /// <param name="filePath">missing caller argument</param>
        /// <param name="lineNumber">missing caller argument</param>
        public static ManagementLogWriter Management([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
