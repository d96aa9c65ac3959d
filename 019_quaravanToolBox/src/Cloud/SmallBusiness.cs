using MongoDB.Driver;
using quaravan.ToolBox.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace quaravan.ToolBox.Cloud
{
    /// <summary>
    /// Tenant multi-link methods.
    /// 
    /// Expects a Uid for each call (the thread is used like auto scope and no global config is available).
    /// Needs the Uid (suffix of hostname, e.g. "abc-99" in "userportal-abc-99.test.tenant-cloud.example") for each call.
    /// Needs to call GetDatabase() with the Uid so that the correct mongo db is used.
    /// 
    /// </summary>
    public class SmallBusiness
    {
        // ConcurrentDictionary of MongoDB per Uid
        private static ConcurrentDictionary<string, MongoDatabase> mongoDbDict = new ConcurrentDictionary<string, MongoDatabase>();

        /// <summary>
        /// Uid of the main system database; it is always allowed and maps to the database named
        /// after the product alone.
        /// </summary>
        public const string ConstSystemUid = "bririTo.system";

        // Use default port from CloudManager to override for a SmallBusiness-Host.
        static int configMongoDbPort = 11088;
        // extra debug logging for set tenant.uid and/or get database.
        static bool configExtraLoggingGetter = false;
        static bool configExtraLoggingSetter = false;
        /// <summary>
        /// Call once at startup, before the first GetDatabase, because a database is built with the
        /// port at hand and then cached per Uid.
        /// </summary>
        public static void InitConfig(int mongoDbPort, bool extraLoggingGetter, bool extraLoggingSetter)
        {
            SmallBusiness.configMongoDbPort = mongoDbPort;
            SmallBusiness.configExtraLoggingGetter = extraLoggingGetter;
            SmallBusiness.configExtraLoggingSetter = extraLoggingSetter;
        }

        /// <summary>
        /// Get a wrapped mongo database. Name is formed by the Uid.
        /// Don't pass Uid to run most of the code as is.
        /// </summary>
        /// <param name="uid"></param>
        public static MongoDatabase GetDatabase(string uid = null)
        {
            // The lookup order is the thread-static Uid, then the part after the first '~' in the
            // thread name, for example "Report.Get [12]~abc-99" gives "abc-99".
            if (uid == null)
            {
                uid = SmallBusiness.StaticUid;
                if (!string.IsNullOrEmpty(uid) && SmallBusiness.configExtraLoggingGetter)
                    ToolBoxLogger.Test().Info("====> Using StaticUid ===> " + uid);
                if (string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(System.Threading.Thread.CurrentThread.Name) && System.Threading.Thread.CurrentThread.Name.Contains("~"))
                {
                    string[] strsplit = System.Threading.Thread.CurrentThread.Name.Split(new char[] { '~' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (strsplit.Length > 1)
                    {
                        uid = strsplit[1];
                        if (SmallBusiness.configExtraLoggingGetter)
                            ToolBoxLogger.Test().Info($"====> Using Thread.Name ====> {uid} ({System.Threading.Thread.CurrentThread.Name})");
                    }
                }
                // This only logs; an empty Uid still goes on to IsAllowed, which rejects it and
                // throws.
                if(string.IsNullOrEmpty(uid))
                {
                    DoLog($"§01 uid={uid}", new StackTrace(), ConsoleColor.Red);
                }
            }
            // The check comes before the cache lookup, so a Uid withdrawn from StartupInfo is
            // refused even if its database is cached.
            if (!IsAllowed(uid))
            {
                throw new Exception("Database is not allowed for UID '" + uid + "'");
            }
            // The cache is keyed by Uid, so each tenant keeps one MongoDatabase for the life of
            // the process.
            if (mongoDbDict.ContainsKey(uid))
            {
                return mongoDbDict[uid];
            }
            // create a MongoDb
            string dbName;
            // Tenant databases take the form "<product lowercased>_<uid>", for example
            // "bririto_abc-99"; the system Uid gets the bare product name.
            if (uid == ConstSystemUid)
            {
                // uid == "bririTo.system"
                dbName = ApplicationInfo.Product.Name.ToLower();
            }
            else
            {
                // uid != ConstSystemUid
                dbName = ApplicationInfo.Product.Name.ToLower() + "_" + uid;
            }
            // The server is always on localhost; only the port can be set, through InitConfig.
            MongoClientSettings mongoClientSettings = new MongoClientSettings { Server = new MongoServerAddress("127.0.0.1", SmallBusiness.configMongoDbPort) };
            MongoServer mongoServer = new MongoClient(mongoClientSettings).GetServer();
            MongoDatabase database = mongoServer.GetDatabase(dbName);
            // TryAdd fails when another thread added the Uid first; the read below then returns
            // that thread's instance, so all callers share one database.
            if (!mongoDbDict.TryAdd(uid, database))
            {
                ToolBoxLogger.System().Error("Can't add " + dbName + " MongoDb to mongoDbDict");
            }
            return mongoDbDict[uid];
        }

        /// <summary>
        /// A Uid is allowed only if it is the system Uid or is listed in
        /// StartupInfo.SmallBusinessDatas; null, empty and unknown Uids return false.
        /// </summary>
        private static bool IsAllowed(string uid)
        {
            if (uid == ConstSystemUid)
                return true; // main system database is always allowed
            if (CloudManager.StartupInfo == null || CloudManager.StartupInfo.SmallBusinessDatas == null)
            {
                DoLog($"§02a uid={uid} CloudManager.StartupInfo.SmallBusinessDatas == null", new StackTrace(), ConsoleColor.Red);
                return false;
            }
                
            if (CloudManager.StartupInfo.SmallBusinessDatas.Any(x => x.Uid == uid))
                return true;
            // The host's own Uid must be reached as ConstSystemUid, never under its raw value.
            if (uid == CloudManager.StartupInfo.Uid)
            {
                DoLog($"§02c uid={uid} not allowed because it's main uid, should be ConstSystemUid='bririTo.system'", new StackTrace(), ConsoleColor.Red);
                return false;
            }
            DoLog($"§02b uid={uid} not allowed", new StackTrace(), ConsoleColor.Red);
            return false;
        }

        /// <summary>
        /// ThreadStatic, so a value set on one thread is not seen by another thread or by an async
        /// continuation running elsewhere; those fall back to the thread name.
        /// </summary>
        [ThreadStatic]
        static string _staticUid = null;

        /// <summary>
        /// Get the actual Uid.
        /// </summary>
        public static string StaticUid
        {
            // Returns null when neither the thread-static value nor a "~uid" suffix in the thread
            // name is there.
            get
            {
                if (!string.IsNullOrEmpty(_staticUid))
                    return _staticUid;
                if (String.IsNullOrEmpty(System.Threading.Thread.CurrentThread.Name))
                {
                    DoLog("§03b Thread.CurrentThread.Name is null!", new StackTrace(), ConsoleColor.Red);
                    return null;
                }
                if (System.Threading.Thread.CurrentThread.Name.Contains("~"))
                {
                    string[] strsplit = System.Threading.Thread.CurrentThread.Name.Split(new char[] { '~' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (strsplit.Length > 1)
                        return strsplit[1];
                }
                DoLog("§03d StaticUid could not be obtained", new StackTrace(), ConsoleColor.Red);
                return null;
            }
            // Only the current thread is affected; the yellow log line is dropped by DoLog, which
            // prints red only.
            set
            {
                _staticUid = value;
                DoLog($"§03d StaticUid.Set --> {_staticUid}", new StackTrace(), ConsoleColor.Yellow);
            }
        }

        /// <summary>
        /// Get a unique name for the current thread. Thread will be auto scoped, because only <= than this thread knows this name.
        /// (could be called once on entry into an async method, like ReportGenerator.GetReport())
        /// </summary>
        /// <param name="functionName"></param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        public static string GetNameForThread([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The name ends in "~<uid>" on a SmallBusiness host so that StaticUid and GetDatabase
            // can get the Uid back from the thread name.
            try
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    if (StaticUid == null)
                    {
                        DoLog("§04a GetNameForThread->StaticUid == null", new StackTrace(), ConsoleColor.Red);
                        // The suffix "~null" makes later lookups read the literal Uid "null",
                        // which IsAllowed rejects.
                        return Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber.ToString() + "]~null";
                    }
                    return Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber.ToString() + "]~" + StaticUid;
                }
                return Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber.ToString() + "]";
            }
            catch (Exception ex)
            {
                // Thrown when StartupInfo is null, for example; a thread name is still returned so
                // that the caller goes on.
                return $"Can't get MethodName {ex}";
            }
        }

        /// <summary>
        /// Find the Uid in hostname or fall back to system database to keep backward compatibility.
        /// Expected hostname format: &lt;***server***-&lt;Uid&gt;.&lt;baseUrl&gt; or &lt;Uid&gt;.lan.example (not used anymore to decide about SmallBusiness Hosting)
        /// Uid: XXX-nn (2 or 3 chars, -, 2 numbers) , systemdatabase.system
        /// </summary>
        public static void SetUidFromHost(string host)
        {
            string smallBusinessUid = null;
            string originalHost = host;
            // The scheme, port and path are stripped first so that only the bare lowercase host is
            // matched.
            if (host.StartsWith("http://"))
            {
                host = host.Substring("http://".Length);
            }
            if (host.StartsWith("https://"))
            {
                host = host.Substring("https://".Length);
            }
            if (host.Contains(":"))
            {
                host = host.Split(new string[] { ":" }, System.StringSplitOptions.None)[0];
            }
            if (host.Contains("/"))
            {
                host = host.Split(new string[] { "/" }, System.StringSplitOptions.None)[0];
            }
            host = host.ToLowerInvariant();
            string actUrlLowerCase = null;
            // The longer test suffix is checked first; otherwise ".tenant-cloud.example" would
            // match and leave ".test" in the name.
            if (host.Contains(".test.tenant-cloud.example"))
                actUrlLowerCase = host.Replace(".test.tenant-cloud.example", "");
            else if (host.Contains(".tenant-cloud.example"))
                actUrlLowerCase = host.Replace(".tenant-cloud.example", "");
            if (!string.IsNullOrEmpty(actUrlLowerCase))
            {
                // The last two dash parts form the Uid, for example "userportal-abc-99" gives
                // "abc-99"; a name with no dash yields nothing and falls through to the plain
                // host.
                string[] parts = actUrlLowerCase.Split(new string[] { "-" }, System.StringSplitOptions.None);
                if (parts.Length >= 2)
                    smallBusinessUid = parts[parts.Length - 2] + "-" + parts[parts.Length - 1]; // last two, e.g. xxxx-9
            }

            // set to system database
            if (!string.IsNullOrEmpty(smallBusinessUid))
            {
                // The host's own Uid is mapped to the system database.
                if (smallBusinessUid == CloudManager.StartupInfo.Uid) // has to be right configured
                    smallBusinessUid = ConstSystemUid;
                if (IsAllowed(smallBusinessUid))
                {
                    _staticUid = smallBusinessUid;
                    if (SmallBusiness.configExtraLoggingSetter)
                        ToolBoxLogger.Test().Info("§05a Set StaticUid ===> " + smallBusinessUid + " (host=" + originalHost + ")");
                    return;
                }
                // A Uid found but not allowed throws; there is no fall back to the plain host.
                throw new Exception("Uid '" + smallBusinessUid + "' read from host '" + originalHost + "' is not allowed");
            }

            // fall back to the plain host name
            smallBusinessUid = host;
            if (smallBusinessUid.Contains(".lan.example"))
            {
                smallBusinessUid = smallBusinessUid.Replace(".lan.example", "");
            }
            if (!string.IsNullOrEmpty(smallBusinessUid))
            {
                if (IsAllowed(smallBusinessUid))
                {
                    _staticUid = smallBusinessUid;
                    if (SmallBusiness.configExtraLoggingSetter)
                        ToolBoxLogger.Test().Info("§05b Set StaticUid ===> " + smallBusinessUid + " (host=" + originalHost + ")");
                    return;
                }
                throw new Exception("Uid '" + smallBusinessUid + "' read from host '" + originalHost + "' is not allowed.");
            }
            throw new Exception("Can't find uid from host '" + originalHost + "'");
        }

        /// <summary>
        /// Determine Uid from BaseDn like "cloud_uid=abc-99,ou=services,ou=cloud,dc=example,dc=org"
        /// Expected format in baseDn: cloud_uid=xxxx-nn (2 or 3 chars, -, 2 numbers)
        /// </summary>
        public static void SetUidFromLdapDn(string dn)
        {
            // The DN must contain "cloud_uid"; otherwise this throws and StaticUid stays
            // unchanged.
            if (string.IsNullOrEmpty(dn) || !dn.Contains("cloud_uid"))
            {
                // this is not a baseDn from LdapDavUserService.GetCloudUsers
                throw new Exception("Can't find cloud_uid in baseDn '" + (dn == null ? "null" : dn) + "'");
            }
            Dictionary<string, string> keyValuePairs;
            try
            {
                // Spaces are removed and empty parts collapsed before the DN is split into
                // key=value pairs; for a repeated key the first value wins.
                dn = dn.Replace(" ", string.Empty);
                dn = dn.Replace(",,", ",");
                keyValuePairs = dn.Trim().Split(',').Select(x => x.Trim().Split('=')).Where(a => a.Length > 1).GroupBy(a => a[0]).ToDictionary(g => g.Key, g => g.First()[1]);
            }
            catch (Exception ex)
            {
                ToolBoxLogger.System().Error("Error while getting cloud_uid from '" + dn + "': " + ex);
                throw ex;
            }
            if (keyValuePairs.ContainsKey("cloud_uid"))
            {
                var cloudUid = keyValuePairs["cloud_uid"];
                // An empty cloud_uid returns silently without setting StaticUid.
                if (!string.IsNullOrEmpty(cloudUid))
                {
                    if (IsAllowed(cloudUid))
                    {
                        _staticUid = cloudUid;
                        if (SmallBusiness.configExtraLoggingSetter)
                            ToolBoxLogger.Test().Info("§06a Set StaticUid ===> " + cloudUid + " (dn=" + dn + ")");
                    }
                    else
                        throw new Exception("cloud_uid '" + cloudUid + "' read from baseDn '" + dn + "' is not allowed.");
                }
            }
            else
            {
                throw new Exception("Can't find uid in baseDn '" + dn + "'");
            }
        }

        /// <summary>
        /// Print to console.
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="color"></param>
        private static void DoLog(string txt, StackTrace st, ConsoleColor color = ConsoleColor.Gray)
        {
            // Only red, meaning error, messages are printed; all other colours are dropped.
            if (color != ConsoleColor.Red)
                return;
            txt += " StackTrace: " + Environment.NewLine + st.ToString();
            Console.ForegroundColor = color;
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "     " + $"Tool [ SYSTEM  >>>]    " + txt);
            Console.ForegroundColor = ConsoleColor.Gray;
        }
    }
}
