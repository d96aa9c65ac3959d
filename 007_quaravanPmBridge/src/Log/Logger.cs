/*
 * Gives this library its logging identity and hands out writers that record the calling member,
 * file and line. Test and System both wrap the one private instance, so all log lines share the
 * same short name and info line.
 */
using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.PmBridge.Log
{
    internal sealed class Logger : ILogger
    {
        /// <summary>
        /// The only instance; the private constructor keeps other code from creating more.
        /// </summary>
        private static ILogger log = new Logger();

        public string LoggerShortName => "PmBr";

        public bool IsInDevelopmentMode => true;

        public string GetLoggerInfoLine()
        {
            // Yields a line starting with a space, followed by the library name and a fixed
            // version.
            return string.Format(" {0} version {1}{2}", "bririTo PrinterManager library", "5.7.3", "");
        }

        private Logger()
        {

        }

        /// <summary>
        /// Gets a LogWriter for Test Log messages
        /// </summary>
        public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The caller attributes are filled in at the call site, so callers should pass no
            // arguments or the recorded location will be wrong.
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Gets a LogWriter for System Log messages
        /// </summary>
        public static SystemLogWriter System([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
