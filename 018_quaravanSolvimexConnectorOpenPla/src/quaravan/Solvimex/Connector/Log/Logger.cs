using quaravan.ToolBox.Logger;
using System.Runtime.CompilerServices;

namespace quaravan.Solvimex.Connector.Log
{
    /// <summary>
    /// The <c>Logger</c> object can create two <c>LogWriter</c> objects, <c>GeneralLogWriter</c> and <c>TestLogWriter</c>.
    /// </summary>
    internal sealed class Logger : ILogger
    {
        #region Properties.
        // See ILogger for documentation.

        public string LoggerShortName
        {
            // Short tag the logging toolbox uses to mark lines from this connector; changing it
            // changes how existing log lines are matched.
            get { return "ToCn"; }
        }

        /// <summary>
        /// Fixed to true, so every consumer of ILogger treats this connector as being in
        /// development mode no matter how it is deployed.
        /// </summary>
        public bool IsInDevelopmentMode
        {
            get { return true; }
        }
        #endregion

        #region Functions.
        /// <summary>
        // Documentation: see ILogger interface.
        /// </summary>
        public string GetLoggerInfoLine()
        {
            // The empty third argument leaves the version suffix blank; with the values shown, the
            // line reads " bririTo Solvimex connector version 5.7.3".
            return string.Format(" {0} version {1}{2}", "bririTo Solvimex connector", "5.7.3", "");
        }
        #endregion

        #region Fields.
        /// <summary>
        /// globally available instance
        /// </summary>
        private static ILogger log = new Logger();
        #endregion

        #region Singleton pattern.
        /// <summary>
        /// Private constructor of the singleton pattern.
        /// </summary>
        private Logger() { }
        #endregion

        #region Functions to create a <c>LogWriter</c>.
        /// <summary>
        /// Return a 'TestLogWriter' instance.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        /// <param name="filePath">Full path to the source code containing the function from which this function is called.</param>
        /// <param name="lineNumber">Location (line) in the source code from where this function is called.</param>
        public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A new writer is made per call, holding the caller's member name, file and line,
            // which the compiler fills in. Callers must not pass these arguments, or the log would
            // name the wrong location.
            return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }

        /// <summary>
        /// Return a 'GeneralLogWriter' instance.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        /// <param name="filePath">Full path to the source code containing the function from which this function is called.</param>
        /// <param name="lineNumber">Location (line) in the source code from where this function is called.</param>
        public static GeneralLogWriter General([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // All writers share the one static Logger instance, created on first use of this
            // class; the private constructor keeps it the only one.
            return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
        }
        #endregion
    }
}
