/*
 * Static factory methods (Test, General, System) give out log writers that all share one private
 * ILogger instance. The compiler fills in the caller's member name, file path and line at each
 * call site. Each factory wraps those in a CallerContext and pairs it with the shared instance in
 * a new writer. The instance reports a fixed short name and info line, and always reports
 * development mode.
 */
using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.TrapServer    .Log {

    sealed class Logger : ILogger {

        /// <summary>
        /// Private, so the static field below holds the only instance.
        /// </summary>
        Logger() {

        }

        /// <summary>
        /// Every writer built by the static methods gets this instance, so they all see the same
        /// name, mode and info line.
        /// </summary>
        static ILogger log = new Logger();

        public string LoggerShortName { get { return "Trap"; } }

        public bool IsInDevelopmentMode { get { return true; } }

        public string GetLoggerInfoLine() {
            return " bririTo Trap server version 5.7.3";
        }

        /// <summary>
        /// The compiler supplies the caller arguments at each call site, so callers normally pass
        /// none; explicit values would replace them.
        /// </summary>
        public static TestLogWriter Test([CallerMemberName] string functionName = "",[CallerFilePath] string filePath = "",[CallerLineNumber] int lineNumber = 0) {
            return new TestLogWriter(log,new CallerContext(functionName,filePath,lineNumber));

        }

        /// <summary>
        /// Log for general purpose (Information, Warnings, and Error)
        /// CallerMemberName is only in C# 5 / .NET 4.5 or above:
        ///     http://msdn.microsoft.com/en-us/library/hh534540.aspx#callerinformation_topic5
        /// </summary>
        public static GeneralLogWriter General([CallerMemberName] string functionName = "",[CallerFilePath] string filePath = "",[CallerLineNumber] int lineNumber = 0) {
            return new GeneralLogWriter(log,new CallerContext(functionName,filePath,lineNumber));
        }

        public static SystemLogWriter System([CallerMemberName] string functionName = "",[CallerFilePath] string filePath = "",[CallerLineNumber] int lineNumber = 0) {
            return new SystemLogWriter(log,new CallerContext(functionName,filePath,lineNumber));
        }

    }

}
