/*
 * Logging facade for the LDAP proxy, built around one private ILogger instance. The static Test,
 * General and System methods each return a new writer bound to that instance and to the calling
 * member, file and line, which the caller-info attributes fill in automatically.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.LdapProxy.Log
{
    internal sealed class Logger : ILogger
	{
		private Logger()
        { }

        private static ILogger log = new Logger();

		public string LoggerShortName { get { return "Ldap"; } }
		/// <summary>
		/// Read from Config on every access, so a change there takes effect without a new instance.
		/// </summary>
		public bool IsInDevelopmentMode { get { return Config.DevelopmentMode; } }


		public string GetLoggerInfoLine()
		{
			return string.Format(" {0} version {1}{2}", "bririTo LDAP proxy", "5.7.3", "");
		}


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
	}
}
