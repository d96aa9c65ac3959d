/*
 * Provides one ILogger instance for this module and hands out writers bound to it. Each static
 * factory wraps that instance with a CallerContext. Most factories fill the context from
 * compiler-supplied caller member, file and line. The Lex variants take these values explicitly.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.Lexmark.Misc
{
	internal sealed class Logger : ILogger
    {
        /// <summary>
        /// Created once when the class is first used; every writer shares it.
        /// </summary>
        private static ILogger log = new Logger();
        private Logger() { }

        public string LoggerShortName => "Lex";

        /// <summary>
        /// Follows Config.DevelopmentMode each time it is read.
        /// </summary>
        public bool IsInDevelopmentMode => Config.DevelopmentMode;

        public string GetLoggerInfoLine()
        {
            return string.Format(" {0} version {1}{2}", "bririTo eSF", "5.7.3", "");
        }

        public static TestLogWriter Test([CallerMemberName]string functionName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        /// <summary>
        /// Same writer as Test, but the caller passes its own location instead of having the
        /// compiler fill it in.
        /// </summary>
        public static TestLogWriter LexTest(string functionName, string filePath, int lineNumber)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static GeneralLogWriter General([CallerMemberName]string functionName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        public static GeneralLogWriter LexGeneral(string functionName, string filePath, int lineNumber)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        public static SystemLogWriter System([CallerMemberName]string functionName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static ManagementLogWriter Management([CallerMemberName]string functionName = "", [CallerFilePath]string filePath = "", [CallerLineNumber]int lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
