/*
 * Info-only writer that tags every message with TEST_FLAG as its ID. Format-string calls are
 * formatted into lines first and then sent through the list overload.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    public class TestLogWriter : LogWriterBase
    {
        /// <summary>
        /// Public, unlike the other writers' flags, so code outside the class can read the marker
        /// text.
        /// </summary>
        public static readonly string TEST_FLAG = " TEST++++>>>";

        private CallerContext context;

        private ILogger log;

        public TestLogWriter(ILogger log, CallerContext callerContext) : base(log, callerContext)
        {
            this.log = log;
            context = callerContext;
        }

        public void Info(string line, params object[] args)
        {
            Info(Log.Format(line, args));
        }

        public void Info(List<string> lines)
        {
            DoLog(TEST_FLAG, lines, LogLevelType.Info);
        }
    }
}
