namespace quaravan.ToolBox.Logger
{
    public interface ILogger
    {
        /// <summary>
        /// The name of this logger. E.g. SES should return "SES",
        /// event log should return "EventLog",
        /// debug should return "Debug"
        /// </summary>
        string LoggerShortName
        { get; }

        /// <summary>
        /// is the current debug-session running in development mode
        /// </summary>
        bool IsInDevelopmentMode
        {
            get;
        }

        /// <summary>
        /// One line describing this logger.
        /// </summary>
        string GetLoggerInfoLine();
    }
}
