/*
 * Gives the mobile module one private ILogger instance and static entry points that return writers
 * for different categories (test, general, system, management), all bound to that instance. Each
 * entry point uses caller-info attributes, so the compiler fills in the calling member, source
 * path and line, and these travel with the writer in a CallerContext. The instance itself only
 * supplies identity: a short name, the development-mode flag read from Config on every access, and
 * a header line built from the application name and product version.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System.Runtime.CompilerServices;

namespace quaravan.Mobile.Log
{
    sealed class Logger : ILogger
    {
        /// <summary>
        /// Created once when the type initialises. Every writer returned below shares it, and the
        /// private constructor keeps it the only instance.
        /// </summary>
        static ILogger log = new Logger();

        public string LoggerShortName
        {
            get { return "Mob"; }
        }
        public bool IsInDevelopmentMode
        {
            get { return Core.App.Config.DevelopmentMode; }
        }

        public string GetLoggerInfoLine()
        {
            return string.Format(" {0} version {1}{2}", ApplicationInfo.Mobile.Name,
                                                        ApplicationInfo.Product.Version,
                                                        ApplicationInfo.Product.VersionSuffix);
        }

        private Logger()
        { }

        public static TestLogWriter Test(
            [CallerMemberName] string functionName = "",
            [CallerFilePath]   string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static GeneralLogWriter General(
            [CallerMemberName] string functionName = "",
            [CallerFilePath]   string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static SystemLogWriter System(
            [CallerMemberName] string functionName = "",
            [CallerFilePath]   string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static ManagementLogWriter Management(
            [CallerMemberName] string functionName = "",
            [CallerFilePath]   string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
    }
}
