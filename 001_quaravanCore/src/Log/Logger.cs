using System;
using System.Runtime.CompilerServices;
using quaravan.Core.App;
using quaravan.ToolBox.Logger;

namespace quaravan.Core.Log
{
    public sealed class Logger : ILogger
    {
        #region private fields

        private static ILogger log = new Logger();

        #endregion private fields

        #region properties

        public string LoggerShortName
        {
            get { return "Core"; }
        }

        #endregion properties

        #region constructors and destructors

        private Logger()
        {
        }

        #endregion constructors and destructors

        #region public methods

        public bool IsInDevelopmentMode
        {
            get { return Config.DevelopmentMode; }
        }

        public string GetLoggerInfoLine()
        {
            return string.Format(" {0} version {1}{2}", "bririTo core", "5.7.3", "");
        }

        public static TestLogWriter Test(
            [CallerMemberName] string functionName = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static GeneralLogWriter General(
            [CallerMemberName] string functionName = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static SystemLogWriter System(
            [CallerMemberName] string functionName = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        public static ManagementLogWriter Management(
            [CallerMemberName] string functionName = "",
            [CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            return new ManagementLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        #endregion public methods
    }
}
