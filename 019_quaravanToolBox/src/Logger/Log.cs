/*
 * Writes formatted log lines to daily files and, in cloud mode, copies those files into a
 * persistent folder in the background. Log is a lazily created singleton: its constructor works
 * out the log folders and file names from the static flags, writes a start banner, and in cloud
 * mode starts a thread that later runs a timer calling CopyLog. DoLog, which callers use for every
 * message, filters by level, picks the current day's file (moved into a per-tenant folder on a
 * small-business host), formats each line and appends it through WriteToFile. CopyLog tracks how
 * many bytes of each file it has already copied, so each tick appends only the new part. CloudMode
 * and IsPrinterManager must be set before the first Instance access, because the constructor reads
 * them once to choose folders, file names and whether the copy thread runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Logger
{
    /// <summary>
    /// Sealed with a private constructor, so the only instance is the one built by the Instance
    /// getter.
    /// </summary>
    public sealed class Log
    {
        #region SINGLETON INITIALIZE

        /// <summary>
        /// Lock object that only the Instance getter uses, so at most one thread runs the
        /// constructor.
        /// </summary>
        private static readonly object _lock = new object();

        private static Log instance;

        private string appName;

        /// <summary>
        /// Held in a field so the copy timer stays referenced for the life of the logger and keeps
        /// firing.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Get Singleton instance of Logger.
        /// </summary>
        public static Log Instance
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test stops a second thread that waited on the lock from building another
            // instance.
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new Log();

                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs the uid overload for each small-business entry in the cloud startup info, creating
        /// that tenant's folders.
        /// </summary>
        public void InitLogDirsForSmallBusiness()
        {
            foreach (var startupInfoData in CloudManager.StartupInfo.SmallBusinessDatas)
            {
                InitLogDirsForSmallBusiness(startupInfoData.Uid);
            }
        }

        /// <summary>
        /// Creates the tenant's copies of both the log folder and the persistent log folder, using
        /// the path rewrite below; directories that already exist are left as they are.
        /// </summary>
        public void InitLogDirsForSmallBusiness(string uid)
        {
            // zusaetzliches Verzeichnis fuer SmallBusiness erstellen

            var logPath = ConvertPathForSmallBusiness(uid, LogPath);
            var logPathPersistent = ConvertPathForSmallBusiness(uid, LogPathPersistent);

            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            if (!Directory.Exists(logPathPersistent))
            {
                Directory.CreateDirectory(logPathPersistent);
            }
        }

        /// <summary>
        /// Inserts the tenant uid in front of the "log" folder of a path, so each tenant gets its
        /// own log tree while the host keeps the shared one.
        /// </summary>
        public static string ConvertPathForSmallBusiness(string uid, string path)
        {
            // An empty uid, or the fixed uid that marks the host itself, keeps the unchanged
            // shared path.
            if (string.IsNullOrEmpty(uid) || uid == "bririTo.system")
            {
                return path;
            }

            // A path ending in "\log" has no trailing separator, so the folder is matched without
            // one; for example "C:\app\log" with uid "abc" becomes "C:\app\abc\log".
            if (path.EndsWith("\\log"))
            {
                return path.Replace("\\log", "\\" + uid + "\\log");
            }

            // Otherwise "\log\" is matched inside the path, which covers LogPath (it keeps its
            // trailing separator) and full file paths: "C:\app\log\App.log" with uid "abc" becomes
            // "C:\app\abc\log\App.log". Replace rewrites every match, not only the first.
            return path.Replace("\\log\\", "\\" + uid + "\\log\\");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Static minimum level shared by all callers; starting at Verbose passes the lowest level
        /// and everything above it.
        /// </summary>
        private static LogLevelType currentLogLevel = LogLevelType.Verbose;
        private static string currentLogFilter = string.Empty;

        /// <summary>
        /// Read once by the constructor, so it has to be set before Instance is first used; DoLog
        /// also reads it on each call.
        /// </summary>
        public static bool CloudMode { get; set; } = false;

        public static string LogPath { get; private set; }
        public static string CurrentLogFile { get; private set; }

        public static string LogPathPersistent { get; private set; }

        public static bool IsPrinterManager { get; set; } = false;
        public static string PrinterManagerLogFilePersistent { get; private set; }

        public static bool HasIppServer { get; set; } = false;
        public static string IppServerLogFile { get; private set; }
        public static string IppServerLogFilePersistent { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Changes the static threshold right away for every following DoLog call, whichever
        /// instance it is called on.
        /// </summary>
        public void SetLogLevel(LogLevelType logLevel)
        {
            Log.currentLogLevel = logLevel;
        }

        /// <summary>
        /// Space-separated terms; a log message containing any one of them is also written to the
        /// day's ".filter.log" file.
        /// </summary>
        public void SetLogFilter(string logFilter)
        {
            Log.currentLogFilter = logFilter;
        }

        /// <summary>
        /// Builds the fixed product and version line that follows the separator in the start banner
        /// and in each new file's header.
        /// </summary>
        private string GetSysInfoLine()
        {
            return string.Format(" {0} version {1}{2}",
                "bririTo Core",
                "5.7.3",
                "");
        }

        #endregion

        #region Construction // blank constructor is needed for singleton usage

        /// <summary>
        /// Private so that instances come only from Instance; this runs once, on first access.
        /// </summary>
        private Log()
        {
            // The relative folder is resolved against the application base directory, not the
            // working directory, so it always sits beside the program folder whatever the process
            // was started from.
            LogPath = @"..\log\";
            if (CloudMode) LogPathPersistent = @"..\persistent\log\";

            LogPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogPath));
            if (CloudMode) LogPathPersistent = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogPathPersistent));

            if (!Directory.Exists(LogPath)) Directory.CreateDirectory(LogPath);
            
            appName = ApplicationInfo.Product.Name;

            // The file name is the product name, the current date as yyyy-MM-dd, "_PM" when
            // IsPrinterManager is set, and ".log", so each day and each role writes to its own
            // file.
            CurrentLogFile = Path.Combine(LogPath, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + (IsPrinterManager ? "_PM" : "") + ".log");
            if (CloudMode)
            {
                PrinterManagerLogFilePersistent = Path.Combine(LogPathPersistent, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_PM.log");
            }

            IppServerLogFile = Path.Combine(LogPath, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_IPP_SERVER.log");
            if (CloudMode)
            {
                IppServerLogFilePersistent = Path.Combine(LogPathPersistent, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_IPP_SERVER.log");
            }

            string msg = string.Empty;
            // Joining 100 null strings with "-" puts only the 99 separators between them, which
            // gives a line of 99 dashes.
            msg += string.Join("-", new string[100]) + Environment.NewLine;
            msg += " ~~~ START APPLICATION ~~~ " + Environment.NewLine;
            msg += GetSysInfoLine() + Environment.NewLine;
            
            // Every start writes the banner, even when the day's file already exists, so a single
            // file can hold several runs one after another.
            WriteToFile(CurrentLogFile, msg);

            // Only cloud mode creates the persistent folder and starts copying; without it
            // LogPathPersistent and the persistent file names stay unset.
            if ( CloudMode )
            {
                if ( !Directory.Exists( LogPathPersistent ) ) Directory.CreateDirectory( LogPathPersistent );

                new Thread( () =>
                {
                    try
                    {
                        // Waits one minute before the first copy, then hands periodic copying to
                        // the timer; an error here goes to the toolbox system logger rather than
                        // escaping the thread.
                        Thread.Sleep(TimeSpan.FromMinutes(1));
                        StartCopyLogToTimer();
                    }
                    catch (Exception e)
                    {
                        ToolBoxLogger.System().Error(e);
                    }
                } ) { Name = SmallBusiness.GetNameForThread() }.Start();
            }
        }

        #endregion

        #region LogFromOtherServers

        /// <summary>
        /// Per-tenant byte offsets into each tenant's main and IPP server log files, showing how
        /// much CopyLog has already copied; they exist only in memory, so a restart begins again
        /// from zero.
        /// </summary>
        private ConcurrentDictionary<string, long> lastPositionSmallBusiness = new ConcurrentDictionary<string, long>();
        private ConcurrentDictionary<string, long> lastPositionIppServerSmallBusiness = new ConcurrentDictionary<string, long>();
        /// <summary>
        /// Offsets into the host's own main and IPP server log files, set and moved forward only by
        /// CopyLog.
        /// </summary>
        private long lastPosition;
        private long lastPositionIppServer;

        #endregion
        /// <summary>
        /// Synchronized locks on this instance, so concurrent callers write whole messages one
        /// after another and never interleave their lines in a file.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DoLog(LogMessage msg)
        {
            // Skips any message whose level value is below the current threshold; for example,
            // with the threshold at Warning, a Verbose message returns here while an Error message
            // goes on.
            if ((int)currentLogLevel > (int)msg.LogType) return;
            try
            {
                List<string> lines = msg.Lines;
                if (lines == null || lines.Count <= 0) return;

                // The file names are rebuilt on every call, so the first message after midnight
                // goes to a new dated file without restarting.
                CurrentLogFile = Path.Combine(LogPath, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + (IsPrinterManager ? "_PM" : "") + ".log");
                if (CloudMode)
                {
                    PrinterManagerLogFilePersistent = Path.Combine(LogPathPersistent, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_PM.log");
                }

                IppServerLogFile = Path.Combine(LogPath, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_IPP_SERVER.log");
                if (CloudMode)
                {
                    IppServerLogFilePersistent = Path.Combine(LogPathPersistent, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + "_IPP_SERVER.log");
                }

                // Filter matches go to a parallel file with the same name but ending in
                // ".filter.log".
                string filterLogFileName = Path.Combine(LogPath, appName + "_" + DateTime.Now.ToString("yyyy-MM-dd") + (IsPrinterManager ? "_PM" : "") + ".filter.log");
                string logFilePath = CurrentLogFile;

                string smallBusiness = string.Empty;
                // On a small-business host the caller's uid decides both the folder written to and
                // the bracketed tag that starts each line: blank for no uid, HOST for the host's
                // own uid, and the uid otherwise.
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    string uid = SmallBusiness.StaticUid;

                    logFilePath = ConvertPathForSmallBusiness(uid, logFilePath);
                    
                    if (string.IsNullOrEmpty(uid))
                    {
                        smallBusiness = "[    ] ";
                    }
                    else if (uid == "bririTo.system")
                    {
                        smallBusiness = "[HOST] ";
                    }
                    else
                    {
                        smallBusiness = "[" + uid + "] ";
                    }
                }

                string timeZoneOffset = string.Empty;
                if (CloudMode)
                {
                    // Only whole hours of the local UTC offset are shown, since Hours drops the
                    // minutes: an offset of +5:30 is shown as "(+5) ", and zero as "(0) ".
                    int timeZoneOffsetInt = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
                    if (timeZoneOffsetInt > 0)
                    {
                        timeZoneOffset = "(+" + timeZoneOffsetInt.ToString() + ") ";
                    }
                    else if (timeZoneOffsetInt < 0)
                    {
                        timeZoneOffset = "(-" + Math.Abs(timeZoneOffsetInt).ToString() + ") ";
                    }
                    else
                    {
                        timeZoneOffset = "(" + timeZoneOffsetInt.ToString() + ") ";
                    }
                }

                // in CloudMode wurde bereits die aktuelle Datei aus dem TimerThread gesichert
                if (CloudMode == false)
                {
                    // Outside cloud mode, a file that does not exist yet (a new day or a new
                    // tenant) first gets a separator and version header.
                    if (!File.Exists(logFilePath))
                    {
                        string header = string.Empty;
                        header += string.Join("-", new string[100]) + Environment.NewLine;
                        header += GetSysInfoLine() + Environment.NewLine;

                        WriteToFile(logFilePath, header);
                    }
                }

                string caller = msg.Context == null ? string.Empty : msg.Context.ToString();
                // Each line becomes one row: the tag, time and offset right-aligned to 12
                // characters, the short level to 3, the logger name padded to 4, the bracketed ID
                // to 17, then the caller and the text. When there are several lines, each row ends
                // with " -->" to show that the message goes on.
                string message = string.Join("", lines.Select(line =>
                    string.Format("{0,12} {1,3} {2,-4} {3,-17} {4} > {5}{6}" + Environment.NewLine,
                        smallBusiness + DateTime.Now.ToString("HH:mm:ss.fff") + timeZoneOffset,
                        GetLogTypeShortName(msg.LogType), msg.LoggerShortName,
                        string.IsNullOrEmpty(msg.ID) ? string.Empty : "[" + msg.ID + "]",
                        caller, line, lines.Count > 1 ? " -->" : "")
                    )).Replace(CompileInfo.SolutionDir, "");
                WriteToFile(logFilePath, message);

                bool filterActive = false;
                if (!string.IsNullOrEmpty(currentLogFilter))
                {
                    // Stops at the first term found, so a message is written to the filter file
                    // only once even when several terms match.
                    string[] splittedFilter = currentLogFilter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var currentFilter in splittedFilter)
                    {
                        if (message.Contains(currentFilter))
                        {
                            WriteToFile(filterLogFileName, message);
                            filterActive = true;
                            break;
                        }
                    }
                }

                if (msg.WriteToConsole)
                {
                    // Console colour goes by priority: test output cyan, then filter matches
                    // green, then the level's own colour; ResetColor afterwards keeps other
                    // console output uncoloured.
                    if (message.Contains(TestLogWriter.TEST_FLAG))
                        Console.ForegroundColor = ConsoleColor.Cyan;
                    else if (filterActive)
                        Console.ForegroundColor = ConsoleColor.Green;
                    else
                        Console.ForegroundColor = GetConsoleColorFor(msg.LogType);

                    Console.Write(message);
                    Console.ResetColor();
                }
            }
            catch (Exception exc)
            {
                // Errors while logging are printed and swallowed, so a failed write never throws
                // into the caller's code.
                Console.WriteLine("Error im Logger: " + exc.ToString());
            }
        }

        /// <summary>
        /// Only warnings and errors get a tag; every other level gives an empty string, which the
        /// 3-wide column pads with spaces.
        /// </summary>
        private static string GetLogTypeShortName(LogLevelType logType)
        {
            switch (logType)
            {
                case LogLevelType.Warning:
                    return "WRN";
                    
                case LogLevelType.Error:
                    return "ERR";
                
                default:
                    return string.Empty;
            }
        }

        private static ConsoleColor GetConsoleColorFor(LogLevelType logType)
        {
            switch (logType)
            {
                case LogLevelType.Warning:
                    return ConsoleColor.DarkYellow;
                    
                case LogLevelType.Error:
                    return ConsoleColor.Red;
                    
                default:
                    return ConsoleColor.Gray;
            }
        }
        
        /// <summary>
        /// Retries the append because another writer, such as CopyLog reading the file, may briefly
        /// hold it.
        /// </summary>
        private void WriteToFile(string fileName, string message)
        {
            int retryTimes = 500;
            // The counter allows exactly 500 tries with a 3 ms pause after each failure, so a file
            // that stays locked blocks the caller for about 1.5 seconds before the message is
            // given up.
            while (retryTimes-- > 0)
            {
                try
                {
                    File.AppendAllText(fileName, message, Encoding.UTF8);
                    break;
                }
                catch
                {
                    // The counter reaches 0 only after the 500th failed try, so the failure goes
                    // to the console once, together with the message that was lost.
                    if (retryTimes == 0)
                    {
                        Console.WriteLine("Error writing filename='" + fileName + "' message='" + message + "'");
                    }
                    Thread.Sleep(3);
                    continue;
                }
            }
        }

        /// <summary>
        /// Fills the placeholders and wraps the result in a one-line list ready for
        /// LogMessage.Lines; without arguments the text is returned as it is, braces included.
        /// </summary>
        public static List<string> Format(string line, params object[] args)
        {
            if (line != null && args != null && args.Length > 0)
            {
                var argTexts = new string[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments are turned into strings first, so null shows as "<NULL>", and a
                    // format specifier such as {0:N2} is ignored because a string argument takes
                    // no format.
                    argTexts[i] = args[i] == null ? "<NULL>" : args[i].ToString();
                }
                line = string.Format(line, argTexts);
            }
            
            // A null line becomes an empty string, so the list is never empty; DoLog skips only
            // messages whose list is null or empty.
            return new List<string>() { line ?? string.Empty };
        }

        /// <summary>
        /// The first copy runs at once (due time zero); after that a small-business host, which
        /// copies every tenant's files, repeats every 10 minutes and any other host every minute.
        /// </summary>
        private void StartCopyLogToTimer()
        {
            if ( CloudManager.StartupInfo.IsSmallBusinessHost )
            {
                timer = new Timer( ( _ ) =>
                {
                    CopyLog();
                }, null, TimeSpan.Zero, TimeSpan.FromMinutes( 10 ) );
            }
            else
            {
                timer = new Timer( ( _ ) =>
                {
                    CopyLog();
                }, null, TimeSpan.Zero, TimeSpan.FromMinutes( 1 ) );
            }
        }
        
        /// <summary>
        /// Appends to each persistent copy only what its source gained since the last run, first
        /// for the host's main and IPP server logs and then for each tenant.
        /// </summary>
        private void CopyLog()
        {
            try
            {
                // CurrentLogFile follows the date, so after midnight this finds a new file with no
                // persistent copy yet and starts its copy and offset from scratch.
                if ( File.Exists( CurrentLogFile ) )
                {
                    string persistentFile = Path.Combine( LogPathPersistent, Path.GetFileName( CurrentLogFile ) );
                    if ( !File.Exists( persistentFile ) )
                    {
                        // A first copy takes the whole file and sets the offset to its length, so
                        // the next run appends only bytes written after this point.
                        this.lastPosition = new FileInfo( CurrentLogFile ).Length;
                        File.Copy( CurrentLogFile, persistentFile );
                    }
                    else
                    {
                        // FileShare.ReadWrite lets DoLog keep appending to the source while it is
                        // read here.
                        using ( FileStream fs = new FileStream( CurrentLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
                        {
                            // Example: offset 1000 and a source now 1500 bytes long; the loop
                            // appends 500 bytes and leaves the offset at 1500.
                            fs.Seek( this.lastPosition, SeekOrigin.Begin );
                            using ( FileStream fsPersistent = new FileStream( persistentFile, FileMode.Append ) )
                            {
                                byte[] buffer = new byte[ 65536 ]; // 64 KiB buffer
                                int bytesRead = 0;
                                while ( ( bytesRead = fs.Read( buffer, 0, buffer.Length ) ) > 0 )
                                {
                                    fsPersistent.Write( buffer, 0, bytesRead );
                                    this.lastPosition += bytesRead;
                                }
                            }
                        }
                    }
                }

                // IPP server logs are copied only when the host says it runs an IPP server, using
                // the same whole-copy or append steps with their own offset.
                if ( HasIppServer && File.Exists( IppServerLogFile ) )
                {
                    string persistentFile = Path.Combine( LogPathPersistent, Path.GetFileName( IppServerLogFile ) );
                    if ( !File.Exists( persistentFile ) )
                    {
                        this.lastPositionIppServer = new FileInfo( IppServerLogFile ).Length;
                        File.Copy( IppServerLogFile, persistentFile );
                    }
                    else
                    {
                        using ( FileStream fs = new FileStream( IppServerLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
                        {
                            fs.Seek( this.lastPositionIppServer, SeekOrigin.Begin );
                            using ( FileStream fsPersistent = new FileStream( persistentFile, FileMode.Append ) )
                            {
                                byte[] buffer = new byte[ 65536 ]; // 64 KiB buffer
                                int bytesRead = 0;
                                while ( ( bytesRead = fs.Read( buffer, 0, buffer.Length ) ) > 0 )
                                {
                                    fsPersistent.Write( buffer, 0, bytesRead );
                                    this.lastPositionIppServer += bytesRead;
                                }
                            }
                        }
                    }
                }

                // Each tenant's files sit at the host paths rewritten with the tenant uid; their
                // offsets are kept per uid so that tenants never share a position.
                if ( CloudManager.StartupInfo.IsSmallBusinessHost )
                {
                    // besorge Logdateien fuer alle SmallBusiness Datenbanken
                    foreach ( var startupInfoData in CloudManager.StartupInfo.SmallBusinessDatas )
                    {
                        string filenameSmallBusiness = Log.ConvertPathForSmallBusiness( startupInfoData.Uid, CurrentLogFile );
                        string pathPersistentSmallBusiness = Log.ConvertPathForSmallBusiness( startupInfoData.Uid, LogPathPersistent );

                        // A tenant seen for the first time starts at offset 0, so the indexer
                        // reads below never hit a missing key.
                        if (!this.lastPositionSmallBusiness.ContainsKey( startupInfoData.Uid ))
                        {
                            this.lastPositionSmallBusiness[ startupInfoData.Uid ] = 0L;
                        }

                        if ( File.Exists( filenameSmallBusiness ) )
                        {
                            string persistentFilenameSmallBusiness = Path.Combine( pathPersistentSmallBusiness, Path.GetFileName( filenameSmallBusiness ) );

                            if ( !File.Exists( persistentFilenameSmallBusiness ) )
                            {
                                this.lastPositionSmallBusiness[ startupInfoData.Uid ] = new FileInfo( filenameSmallBusiness ).Length;
                                File.Copy( filenameSmallBusiness, persistentFilenameSmallBusiness );
                            }
                            else
                            {
                                using ( FileStream fs = new FileStream( filenameSmallBusiness, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
                                {
                                    fs.Seek( this.lastPositionSmallBusiness[ startupInfoData.Uid ], SeekOrigin.Begin );
                                    using ( FileStream fsPersistent = new FileStream( persistentFilenameSmallBusiness, FileMode.Append ) )
                                    {
                                        byte[] buffer = new byte[ 65536 ]; // 64 KiB buffer
                                        int bytesRead = 0;
                                        while ( ( bytesRead = fs.Read( buffer, 0, buffer.Length ) ) > 0 )
                                        {
                                            fsPersistent.Write( buffer, 0, bytesRead );
                                            this.lastPositionSmallBusiness[ startupInfoData.Uid ] += bytesRead;
                                        }
                                    }
                                }
                            }
                        }

                        // Per-tenant IPP server logs follow the same pattern and have their own
                        // offset dictionary.
                        if ( HasIppServer )
                        {
                            var filenameIppServerSmallBusiness = Log.ConvertPathForSmallBusiness( startupInfoData.Uid, IppServerLogFile );

                            if ( !this.lastPositionIppServerSmallBusiness.ContainsKey( startupInfoData.Uid ) )
                            {
                                this.lastPositionIppServerSmallBusiness[ startupInfoData.Uid ] = 0L;
                            }

                            if ( File.Exists( filenameIppServerSmallBusiness ) )
                            {
                                string persistentFilenameIppServerSmallBusiness = Path.Combine( pathPersistentSmallBusiness, Path.GetFileName( filenameIppServerSmallBusiness ) );

                                if ( !File.Exists( persistentFilenameIppServerSmallBusiness ) )
                                {
                                    this.lastPositionIppServerSmallBusiness[ startupInfoData.Uid ] = new FileInfo( filenameIppServerSmallBusiness ).Length;
                                    File.Copy( filenameIppServerSmallBusiness, persistentFilenameIppServerSmallBusiness );
                                }
                                else
                                {
                                    using ( FileStream fs = new FileStream( filenameIppServerSmallBusiness, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
                                    {
                                        fs.Seek( this.lastPositionIppServerSmallBusiness[ startupInfoData.Uid ], SeekOrigin.Begin );
                                        using ( FileStream fsPersistent = new FileStream( persistentFilenameIppServerSmallBusiness, FileMode.Append ) )
                                        {
                                            byte[] buffer = new byte[ 65536 ]; // 64 KiB buffer
                                            int bytesRead = 0;
                                            while ( ( bytesRead = fs.Read( buffer, 0, buffer.Length ) ) > 0 )
                                            {
                                                fsPersistent.Write( buffer, 0, bytesRead );
                                                this.lastPositionIppServerSmallBusiness[ startupInfoData.Uid ] += bytesRead;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                // Any exception ends this tick, skipping any files not yet handled; the timer
                // keeps its schedule, and the next tick goes on from the offsets already saved.
                Console.WriteLine( "Error at StartCopyLogToTimer " + e );
            }

            
        }
    }

}
