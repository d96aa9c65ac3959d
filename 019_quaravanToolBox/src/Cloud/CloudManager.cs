/*
 * Keeps one process-wide StartupInfoData in step with a remote management service.
 * UpdateStartupInfo sends the host's credentials, language, version and usage as query parameters,
 * and on a small-business host those of each client as well. It then copies the JSON reply into
 * that shared object and its client list. The first call also starts a background thread that
 * repeats the fetch about hourly, driven by a shared next-update deadline. Hosting code plugs in
 * through three callbacks: one fills a new client's otp, one initialises a new client, and one is
 * told after each applied update; a shutdown request or a long loss of connection ends the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Cloud
{
    /// <summary>
    /// All state is static, so the class acts as one shared service for the whole process and its
    /// members are reached without an instance.
    /// </summary>
    public class CloudManager
    {
        /// <summary>
        /// Gap between successful fetches; each successful reply sets the next deadline to now plus
        /// this value.
        /// </summary>
        private static readonly TimeSpan TokenWait = TimeSpan.FromHours(1);
        /// <summary>
        /// How often the update thread wakes to compare the clock with the deadline, so an hourly
        /// update can start up to 20 seconds late.
        /// </summary>
        private static readonly TimeSpan TokenSleepInterval = TimeSpan.FromSeconds(20);
        /// <summary>
        /// MaxValue keeps the update thread idle until the first fetch sets the next
        /// hourly deadline.
        /// </summary>
        private static DateTime TokenNextUpdateUtcDateTime = DateTime.MaxValue;

        /// <summary>
        /// After the first start, each failed attempt waits about this long before the next one.
        /// </summary>
        private static readonly TimeSpan ConnectionWait = TimeSpan.FromHours(1);
        /// <summary>
        /// Failed hourly attempts allowed before shutdown: 7 × 24 × 4 = 672, about 28 days at one
        /// attempt per hour.
        /// </summary>
        private static readonly int ConnectionWaitCount = 7 * 24 * 4;

        /// <summary>
        /// At first start, failed attempts are retried every 10 seconds instead of hourly.
        /// </summary>
        private static readonly TimeSpan ConnectionWaitAtStart = TimeSpan.FromSeconds(10);
        /// <summary>
        /// 180 retries of 10 seconds give up after 1800 seconds, the 30 minutes in the note.
        /// </summary>
        private static readonly int ConnectionWaitAtStartCount = 30 * 6; // 30 Minutes

        /// <summary>
        /// The shared state read by the rest of the program; only the static constructor assigns
        /// it, and UpdateStartupInfo changes its properties in place.
        /// </summary>
        public static StartupInfoData StartupInfo { get; private set; }
        /// <summary>
        /// Base address for all endpoints below; as a public field it can be pointed elsewhere
        /// before the first request is built.
        /// </summary>
        public static string CloudManagerUrl = "https://cloudmanager.example:11180";
        public static string CloudManagerStartupInfoUrl { get { return CloudManagerUrl + "/startup_info"; } }
        public static string CloudManagerErrorMessageUrl { get { return CloudManagerUrl + "/error_message"; } }
        public static string CloudManagerHealthStatusUrl { get { return CloudManagerUrl + "/health_status"; } }

        /// <summary>
        /// Set by the update thread itself once it runs; nothing sets it back to false.
        /// </summary>
        private static bool threadIsRunning;

        /// <summary>
        /// No-op defaults, so UpdateStartupInfo can call these before anything is registered; the
        /// Register and Subscribe methods replace them, keeping one handler each.
        /// </summary>
        private static Action<StartupInfoData> SetOtpFromConfig = _ =>  { };
        private static Action<StartupInfoData> InitSmallBusiness = _ =>  { };
        private static Action OnUpdateStartupInfo = () =>  { };

        /// <summary>
        /// Starts with an empty client list, so code reading SmallBusinessDatas before the first
        /// reply sees no clients instead of null.
        /// </summary>
        static CloudManager()
        {
            CloudManager.StartupInfo = new StartupInfoData
            {
                SmallBusinessDatas = new List<StartupInfoData>(),
            };

        }

        /// <summary>
        /// Sends one startup_info request and applies the reply to StartupInfo, blocking the
        /// calling thread for the whole retry period. A null or empty uid or otp leaves the stored
        /// value unchanged but is still sent as given in the query.
        /// </summary>
        public static void UpdateStartupInfo(bool firstStart, string uid, string otp, string token = null)
        {
            string currentUid = string.Empty;
            // While the request runs, the shared uid is switched to the system identity. A uid
            // switched here is restored at the end, after an error too.
            bool uidSwitched = StartupInfo.IsSmallBusinessHost;
            if (uidSwitched)
            {
                currentUid = SmallBusiness.StaticUid;
                SmallBusiness.StaticUid = "bririTo.system";
            }

            // On a host, a call naming a client uid other than the host's only stores that
            // client's otp, and the request is then sent with the host's uid, otp and token.
            // Example: host uid H, call with uid C and otp X: C's entry gets X, then the query
            // carries uid=H.
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(StartupInfo.Uid) && StartupInfo.IsSmallBusinessHost && uid != StartupInfo.Uid)
            {
                StartupInfoData smallBusiness = StartupInfo.SmallBusinessDatas.FirstOrDefault(sb => sb.Uid == uid);
                if (smallBusiness != null)
                {
                    smallBusiness.Otp = otp;
                }
                uid = StartupInfo.Uid;
                otp = StartupInfo.Otp;
                token = StartupInfo.Token;
            }

            if (!string.IsNullOrEmpty(uid))
            {
                StartupInfo.Uid = uid;
            }
            if (!string.IsNullOrEmpty(otp))
            {
                StartupInfo.Otp = otp;
            }
            // Auto is not sent; it becomes English here and that value is kept in StartupInfo.
            if (StartupInfo.Lang == Languages.Auto)
            {
                StartupInfo.Lang = Languages.English;
            }

            // The first call starts the hourly update thread, whether or not this request then
            // succeeds.
            if (!threadIsRunning)
            {
                StartUpdateThread();
            }

            string url = CloudManagerStartupInfoUrl;
            url = $"{url}?uid={uid}";
            url = $"{url}&otp={otp}";
            url = $"{url}&token={token}";
            url = $"{url}&lang={StartupInfo.Lang}";
            url = $"{url}&version={ApplicationInfo.Product.DisplayName} {ApplicationInfo.Product.Version}";
            url = $"{url}&persistentSize={StartupInfo.CurrentUsage.PersistentFilesSize}";

            // The upload estimate goes only with later requests of a machine that is not a host;
            // per-client estimates follow the same first-start rule below.
            if (!StartupInfo.IsSmallBusinessHost && !firstStart)
            {
                url = $"{url}&uploadJobSizeEstimated={StartupInfo.CurrentUsage.UploadJobSizeEstimated}";
            }
            if (firstStart)
            {
                url = $"{url}&firstStart=true";
            }

            // Each client adds its own set of keys suffixed with its uid, for example otp-C=X for
            // client C, so one request reports every client.
            if (StartupInfo.IsSmallBusinessHost)
            {
                foreach (StartupInfoData smallBusiness in StartupInfo.SmallBusinessDatas)
                {
                    if (smallBusiness.Lang == Languages.Auto)
                    {
                        smallBusiness.Lang = Languages.English;
                    }
                    url = $"{url}&uid-{smallBusiness.Uid}={smallBusiness.Uid}";
                    url = $"{url}&otp-{smallBusiness.Uid}={smallBusiness.Otp}";
                    url = $"{url}&lang-{smallBusiness.Uid}={smallBusiness.Lang}";
                    url = $"{url}&persistentSize-{smallBusiness.Uid}={smallBusiness.CurrentUsage.PersistentFilesSize}";

                    if (!firstStart)
                    {
                        url = $"{url}&uploadJobSizeEstimated-{smallBusiness.Uid}={smallBusiness.CurrentUsage.UploadJobSizeEstimated}";
                    }
                }
            }

            try
            {
                string httpResponse = string.Empty;
                bool success = false;
                int count = 0;
                bool stop = false;
                JObject obj = new JObject();

                Stopwatch sw = new Stopwatch();
                // Only WebException is retried. A JSON parse error or any other failure leaves
                // this loop and goes to the outer catch, which records the message; a first fetch
                // leaves the next try to the hourly update.
                while (!success)
                {
                    try
                    {
                        // The stopwatch times this attempt so an hourly retry can subtract its
                        // duration and keep to about one attempt per hour.
                        sw.Restart();
                        var wc = new WebClient();
                        byte[] response = wc.DownloadData(url);
                        httpResponse = Encoding.UTF8.GetString(response);
                        obj = JObject.Parse(httpResponse);
                        success = true;
                    }
                    catch (WebException exception)
                    {
                        ToolBoxLogger.System().Error(exception);
                    }
                    finally
                    {
                        if (!success)
                        {
                            // A first start counts its own attempts; after the 180th failure the
                            // error, the shutdown flag and exit code 502 are set and the loop is
                            // stopped.
                            if (firstStart)
                            {
                                Thread.Sleep(ConnectionWaitAtStart);
                                count++;
                                if (count >= ConnectionWaitAtStartCount)
                                {
                                    StartupInfo.Error = $"No connection to {CloudManagerUrl}. ShutDown.";
                                    StartupInfo.ShutDown = true;
                                    StartupInfo.ExitCode = 502;
                                    ToolBoxLogger.System().Error(StartupInfo.Error);
                                    stop = true;
                                }
                            }
                            else
                            {
                                // Example: an attempt that took 30 seconds sleeps one hour minus
                                // 30.01 seconds, then counts one more lost hour.
                                Thread.Sleep(ConnectionWait - TimeSpan.FromMilliseconds((double)sw.ElapsedMilliseconds + 10));
                                StartupInfo.NoConnectionCount++;
                            }
                        }
                        else
                        {
                            // Any success clears the lost-connection count, so only consecutive
                            // failures lead to shutdown.
                            StartupInfo.NoConnectionCount = 0;
                        }
                    }
                    // stop is only set together with the ShutDown flag, so this path ends the
                    // process through ShutDown.
                    if (stop)
                    {
                        if (StartupInfo.ShutDown)
                        {
                            ShutDown();
                        }
                        return;
                    }
                    // The count lives in StartupInfo and carries over between calls, so 672
                    // consecutive failed hourly attempts end the process.
                    if (StartupInfo.NoConnectionCount >= ConnectionWaitCount)
                    {
                        StartupInfo.Error += $" ConnectionWaitCount ({ConnectionWaitCount})";
                        ShutDown();
                    }
                }

                // The next hourly update is scheduled here after a successful response.
                TokenNextUpdateUtcDateTime = DateTime.UtcNow + TokenWait;
                // Absent keys leave the previous values in place, except error, which is cleared
                // when the reply has none. A value of the wrong JSON type makes its cast throw,
                // and the outer catch then keeps whatever was applied so far.
                if (obj.ContainsKey("error"))
                {
                    StartupInfo.Error = (string)obj["error"];
                }
                else
                {
                    StartupInfo.Error = null;
                }
                if (obj.ContainsKey("shutDown"))
                {
                    StartupInfo.ShutDown = (bool)obj["shutDown"];
                }
                if (obj.ContainsKey("exitCode"))
                {
                    StartupInfo.ExitCode = (int)obj["exitCode"];
                }
                if (obj.ContainsKey("token"))
                {
                    StartupInfo.Token = (string)obj["token"];
                }
                if (obj.ContainsKey("licenseType"))
                {
                    StartupInfo.LicenseType = EnumUtil.Parse<LicenseType>(obj["licenseType"].ToString(), LicenseType.None);
                }
                if (obj.ContainsKey("licenseText"))
                {
                    StartupInfo.LicenseText = (string)obj["licenseText"];
                }
                if (obj.ContainsKey("totalFairUsageLimit"))
                {
                    StartupInfo.TotalFairUsageLimitMb = (long)obj["totalFairUsageLimit"];
                }
                if (obj.ContainsKey("currentUsagePeriodStart"))
                {
                    StartupInfo.CurrentUsagePeriodStart = (DateTime)obj["currentUsagePeriodStart"];
                }
                if (obj.ContainsKey("currentUsagePeriodEnd"))
                {
                    StartupInfo.CurrentUsagePeriodEnd = (DateTime)obj["currentUsagePeriodEnd"];
                }
                if (obj.ContainsKey("licenseStartDate"))
                {
                    StartupInfo.LicenseStartDate = (DateTime)obj["licenseStartDate"];
                }
                if (obj.ContainsKey("maxNumberOfAvailableDevices"))
                {
                    StartupInfo.MaxNumberOfAvailableDevices = (int)obj["maxNumberOfAvailableDevices"];
                }
                if (obj.ContainsKey("portLdapSsl"))
                {
                    StartupInfo.PortLdapSsl = (int)obj["portLdapSsl"];
                }
                if (obj.ContainsKey("useSsl"))
                {
                    StartupInfo.UseSsl = (bool)obj["useSsl"];
                }
                if (obj.ContainsKey("baseUrl"))
                {
                    StartupInfo.BaseUrl = (string)obj["baseUrl"];
                }
                if (obj.ContainsKey("mongoDbCacheMegaBytes"))
                {
                    StartupInfo.MongoDbCacheMegaBytes = (int)obj["mongoDbCacheMegaBytes"];
                }
                if (obj.ContainsKey("smallBusinessHostTimeZone"))
                {
                    StartupInfo.SmallBusinessHostTimeZone = (string)obj["smallBusinessHostTimeZone"];
                }
                if (obj.ContainsKey("clientServiceEnabled"))
                {
                    StartupInfo.ClientServiceEnabled = (bool)obj["clientServiceEnabled"];
                }
                if (obj.ContainsKey("gatewayEnabled"))
                {
                    StartupInfo.GatewayEnabled = (bool)obj["gatewayEnabled"];
                }

                bool startAgain = false;
                // The host flag from this reply decides the branch below, so a machine is treated
                // as a host in the same call that first reports it.
                if (obj.ContainsKey("isSmallBusinessHost"))
                {
                    StartupInfo.IsSmallBusinessHost = (bool)obj["isSmallBusinessHost"];
                }
                if (StartupInfo.IsSmallBusinessHost)
                {
                    var currentTimeZoneId = TimeZoneInfo.Local.Id;
                    // The local zone changes only when it is UTC and the reply names a different
                    // zone; a non-UTC machine with a different zone is left as it is and nothing
                    // is logged.
                    if (!string.IsNullOrEmpty(StartupInfo.SmallBusinessHostTimeZone) && currentTimeZoneId != StartupInfo.SmallBusinessHostTimeZone)
                    {
                        if (currentTimeZoneId == "UTC")
                        {
                            CloudTimeZones.SetCloudTimeZone(StartupInfo.SmallBusinessHostTimeZone);
                            ToolBoxLogger.System().Info($"SmallBusinessHostTimeZone set to: {StartupInfo.SmallBusinessHostTimeZone}. Display name: {CloudTimeZones.GetTimeZoneName(StartupInfo.SmallBusinessHostTimeZone)}");
                        }
                    }
                    else
                    {
                        ToolBoxLogger.System().Info($"currentTimeZoneId={currentTimeZoneId} StartupInfo.SmallBusinessHostTimeZone={StartupInfo.SmallBusinessHostTimeZone}. Timezone will not be changed.");
                    }

                    // A missing client list is treated as empty, so every known client is then
                    // reported as removed.
                    JArray jarr = (JArray)obj["smallBusinessDatas"];
                    if (jarr == null)
                    {
                        jarr = new JArray();
                    }

                    // Working copy of the current clients; matched entries are taken out, so what
                    // remains at the end are clients the reply no longer lists.
                    List<StartupInfoData> oldDatas = StartupInfo.SmallBusinessDatas.ToList();
                    List<StartupInfoData> newDatas = new List<StartupInfoData>();
                    List<StartupInfoData> insertedDatas = new List<StartupInfoData>();

                    foreach (JObject data in jarr.Select(data => (JObject)data))
                    {
                        string smallBusinessUid = (string)data["uid"];
                        if (string.IsNullOrEmpty(smallBusinessUid))
                        {
                            ToolBoxLogger.System().Error($"No uid in one of smallBusinessDatas: {data.ToString(Formatting.None)}");
                            continue;
                        }
                        // A known client keeps its existing object with its otp, language and
                        // usage; a new uid gets a fresh entry. A uid listed twice gets a second
                        // fresh entry, since the first match was already removed from oldDatas.
                        StartupInfoData smallBusinessData = oldDatas.Where(sb => sb.Uid == smallBusinessUid).FirstOrDefault();
                        if (smallBusinessData == null)
                        {
                            smallBusinessData = new StartupInfoData() { Uid = smallBusinessUid };
                            insertedDatas.Add(smallBusinessData);
                        }
                        else
                        {
                            oldDatas.Remove(smallBusinessData);
                        }
                        newDatas.Add(smallBusinessData);
                        // A client's error is reset on every reply, as the host's is; its other
                        // fields change only when present.
                        smallBusinessData.Error = data.ContainsKey("error") ? (string)data["error"] : null;
                        if (data.ContainsKey("licenseType"))
                        {
                            smallBusinessData.LicenseType = EnumUtil.Parse<LicenseType>(data["licenseType"].ToString(), LicenseType.None);
                        }
                        if (data.ContainsKey("licenseText"))
                        {
                            smallBusinessData.LicenseText = (string)data["licenseText"];
                        }
                        if (data.ContainsKey("totalFairUsageLimit"))
                        {
                            smallBusinessData.TotalFairUsageLimitMb = (long)data["totalFairUsageLimit"];
                        }
                        if (data.ContainsKey("currentUsagePeriodStart"))
                        {
                            smallBusinessData.CurrentUsagePeriodStart = (DateTime)data["currentUsagePeriodStart"];
                        }
                        if (data.ContainsKey("currentUsagePeriodEnd"))
                        {
                            smallBusinessData.CurrentUsagePeriodEnd = (DateTime)data["currentUsagePeriodEnd"];
                        }
                        if (data.ContainsKey("licenseStartDate"))
                        {
                            smallBusinessData.LicenseStartDate = (DateTime)data["licenseStartDate"];
                        }
                        if (data.ContainsKey("maxNumberOfAvailableDevices"))
                        {
                            smallBusinessData.MaxNumberOfAvailableDevices = (int)data["maxNumberOfAvailableDevices"];
                        }
                        if (data.ContainsKey("clientServiceEnabled"))
                        {
                            smallBusinessData.ClientServiceEnabled = (bool)data["clientServiceEnabled"];
                        }
                        if (data.ContainsKey("gatewayEnabled"))
                        {
                            smallBusinessData.GatewayEnabled = (bool)data["gatewayEnabled"];
                        }
                    }
                    // The new list follows the order of the reply; clients missing from it drop
                    // out here.
                    StartupInfo.SmallBusinessDatas = newDatas;

                    if (oldDatas.Count > 0)
                    {
                        ToolBoxLogger.System().Warning($"Next SmallBusiness clients were removed: '{string.Join("', '", oldDatas.Select(sb => sb.Uid))}'");
                    }

                    if (insertedDatas.Count > 0)
                    {
                        ToolBoxLogger.System().Warning($"Next SmallBusiness clients were added: '{string.Join("', '", insertedDatas.Select(sb => sb.Uid))}'");
                        foreach (StartupInfoData insertedData in insertedDatas)
                        {
                            // The registered callback may fill each new client's otp; only clients
                            // that end up with an otp trigger a repeat request.
                            SetOtpFromConfig(insertedData);
                        }
                        // If the host flag was false on entry, the finally block restores nothing,
                        // so this value stays after the call.
                        SmallBusiness.StaticUid = "bririTo.system";

                        if (insertedDatas.Any(d => !string.IsNullOrEmpty(d.Otp)))
                        {
                            startAgain = true;
                        }

                        if (startAgain)
                        {
                            string stackTrace = new StackTrace().ToString();
                            // Each active call of this method adds one match to the stack trace,
                            // so counts 1 and 2 allow another request and count 3 stops, limiting
                            // calls to three deep.
                            if (Regex.Matches(stackTrace, nameof(CloudManager.UpdateStartupInfo)).Count < 3)
                            {
                                // The repeat carries the new clients' otps and the token just
                                // received, with the uid and otp this request used, which on a
                                // host are the host's own.
                                UpdateStartupInfo(firstStart, uid, otp, StartupInfo.Token);
                            }
                            else
                            {
                                ToolBoxLogger.System().Error($"Too many recursive calls: {stackTrace}");
                                startAgain = false;
                            }
                        }

                        // New clients are initialised after any repeat request, so the callback
                        // sees their data from the latest reply.
                        foreach (StartupInfoData insertedData in insertedDatas)
                        {
                            InitSmallBusiness(insertedData);
                        }
                    }
                }

                // When a repeat ran, it has already notified and checked shutdown, so this call
                // skips both.
                if (!startAgain)
                {
                    OnUpdateStartupInfo();

                    if (StartupInfo.ShutDown)
                    {
                        ShutDown();
                    }
                }
            }
            catch (Exception exception)
            {
                ToolBoxLogger.System().Error(exception);
                StartupInfo.Error = exception.Message;
                // If no reply has ever succeeded, the deadline is still MaxValue; setting it here
                // makes the update thread try again in an hour instead of idling.
                if (TokenNextUpdateUtcDateTime == DateTime.MaxValue)
                {
                    TokenNextUpdateUtcDateTime = DateTime.UtcNow + TokenWait;
                }
            }
            finally
            {
                // Restores the caller's uid whether the request succeeded, failed or ran a repeat.
                if (uidSwitched)
                {
                    SmallBusiness.StaticUid = currentUid;
                }
            }
        }

        /// <summary>
        /// Replaces any earlier method; it is called once for each client first seen in a reply.
        /// </summary>
        public static void RegisterMethodForSettingOtpFromConfig(Action<StartupInfoData> setOtpFromConfigMethod)
        {
            SetOtpFromConfig = setOtpFromConfigMethod;
        }

        public static void RegisterMethodForInittingSmallBusiness(Action<StartupInfoData> initSmallBusinessMethod)
        {
            InitSmallBusiness = initSmallBusinessMethod;
        }

        /// <summary>
        /// Only the latest subscriber is kept, and it runs on whichever thread made the update.
        /// </summary>
        public static void SubscribeToUpdateStartupInfo(Action onUpdateStartupInfo)
        {
            OnUpdateStartupInfo = onUpdateStartupInfo;
        }

        /// <summary>
        /// The loop polls the shared deadline every 20 seconds; a successful reply inside
        /// UpdateStartupInfo moves the deadline an hour on, so the thread waits between runs.
        /// </summary>
        private static void StartUpdateThread()
        {
            new Thread(() =>
            {
                try
                {
                    threadIsRunning = true;
                    while (true)
                    {
                        while (DateTime.UtcNow < TokenNextUpdateUtcDateTime)
                        {
                            Thread.Sleep(TokenSleepInterval);
                        }
                        try
                        {
                            // Runs as a later request with the stored credentials, so its
                            // connection retries use the hourly waits.
                            UpdateStartupInfo(false, StartupInfo.Uid, StartupInfo.Otp, StartupInfo.Token);
                        }
                        catch (Exception exception)
                        {
                            ToolBoxLogger.System().Error(exception);
                            if (DateTime.UtcNow < TokenNextUpdateUtcDateTime)
                            {
                                TokenNextUpdateUtcDateTime = DateTime.UtcNow + TokenWait;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    ToolBoxLogger.System().Error(exception);
                }
            }) { Name = SmallBusiness.GetNameForThread() }.Start();
        }


        /// <summary>
        /// Announces the exit on the log, standard output and standard error, waits one minute,
        /// then exits with the stored code if it is positive and with 0 otherwise; for example 502
        /// after a failed first start.
        /// </summary>
        private static void ShutDown()
        {
            string output = $"ShutDown in 1 minute";
            if (!string.IsNullOrEmpty(StartupInfo.Error))
            {
                output = output + " " + StartupInfo.Error;
            }
            ToolBoxLogger.System().Error(output);
            Console.WriteLine(output);
            Console.Error.WriteLine(output);
            Thread.Sleep(TimeSpan.FromMinutes(1));
            if (StartupInfo.ExitCode > 0)
            {
                Environment.Exit(StartupInfo.ExitCode);
            }
            else
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// State of the optional check thread: the started flag blocks a second start, the stop
        /// flag asks the loop to end, and the list gathers timestamped failures.
        /// </summary>
        private static bool checkThreadStarted = false;
        private static bool checkThreadStop = false;
        private static List<string> checkThreadErrors = new List<string>();

        public static void CheckThreadStart()
        {
            if (checkThreadStarted)
            {
                return;
            }
            checkThreadStarted = true;

            // The uid is read once here, so a later change to StartupInfo.Uid does not reach a
            // running check.
            string url = CloudManagerUrl + "?check=true" +
                         "&uid=" + StartupInfo.Uid;

            string dataString = String.Empty;
            new Thread(() =>
            {
                try
                {
                    while (!checkThreadStop)
                    {
                        try
                        {
                            var wc = new WebClient();
                            byte[] response = wc.DownloadData(url);
                            dataString = Encoding.UTF8.GetString(response);
                            // Any body other than exactly ok counts as a failure.
                            if (dataString != "ok")
                            {
                                checkThreadErrors.Add(DateTime.Now + " not ok");
                            }
                        }
                        catch (Exception exception)
                        {
                            checkThreadErrors.Add(DateTime.Now + " Execption=" + exception.Message);
                            ToolBoxLogger.System().Error(exception);
                        }
                        finally
                        {
                            // Waits 60 seconds in one-second steps, so a stop request is noticed
                            // within about a second.
                            for (int i = 0; i < 60; i++)
                            {
                                Thread.Sleep(TimeSpan.FromSeconds(1));
                                if (checkThreadStop)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    ToolBoxLogger.System().Error(exception);
                }
                finally
                {
                    // Clearing both flags on exit lets CheckThreadStart be called again; recorded
                    // errors are kept across restarts.
                    checkThreadStarted = false;
                    checkThreadStop = false;
                }
            })
            { Name = SmallBusiness.GetNameForThread() }.Start();
        }

        public static void CheckThreadStop()
        {
            checkThreadStop = true;
        }

        /// <summary>
        /// Returns a one-entry placeholder when nothing failed; otherwise it returns the list the
        /// thread adds to, not a copy.
        /// </summary>
        public static List<string> CheckThreadErrors()
        {
            if (checkThreadErrors.Count == 0)
            {
                return new List<string>() { "No errors" };
            }
            else
            {
                return checkThreadErrors;
            }
        }

        /// <summary>
        /// True from the start request until the thread has left its loop.
        /// </summary>
        public static bool CheckThreadIsRunning()
        {
            return checkThreadStarted;
        }

        /// <summary>
        /// Makes one attempt with no retry, using the caller's uid and the otp stored in
        /// StartupInfo; the message is URL-escaped so it may hold spaces or ampersands. Any failure
        /// is logged and not passed on.
        /// </summary>
        public static void SendErrorMessage(string uid, string errorMessage, string containerName)
        {
            var url = CloudManagerErrorMessageUrl;
            url += $"?uid={uid}";
            url += $"&otp={StartupInfo.Otp}";
            url += $"&containerName={containerName}";
            url += $"&errorMessage={Uri.EscapeDataString(errorMessage)}";

            try
            {
                var httpResponse = string.Empty;
                var obj = new JObject();

                try
                {
                    var wc = new WebClient();
                    byte[] response = wc.DownloadData(url);
                    httpResponse = Encoding.UTF8.GetString(response);
                    obj = JObject.Parse(httpResponse);
                }
                catch (WebException e)
                {
                    ToolBoxLogger.System().Error(e);
                }
            }
            catch (Exception exception)
            {
                ToolBoxLogger.System().Error(exception);
            }
        }

    }

    /// <summary>
    /// One account's settings: StartupInfo holds the host, and each entry of SmallBusinessDatas
    /// holds one client of the same shape. Fields the client loop never sets, such as BaseUrl, keep
    /// their defaults on client entries.
    /// </summary>
    public class StartupInfoData
    {
        public string Uid { get; set; }
        public string Otp { get; set; }
        public string Token { get; set; }
        public string Error { get; set; }
        public bool ShutDown { get; set; }
        public int ExitCode { get; set; }
        public LicenseType LicenseType { get; set; }
        public string LicenseText { get; set; }
        public DateTime LicenseStartDate { get; set; }
        public int MaxNumberOfAvailableDevices { get; set; }
        public long TotalFairUsageLimitMb { get; set; }
        public DateTime CurrentUsagePeriodStart { get; set; }
        public DateTime CurrentUsagePeriodEnd { get; set; }
        public CurrentUsage CurrentUsage { get; set; } = new CurrentUsage();
        public int PortLdapSsl { get; set; }
        public string BaseUrl { get; set; }
        public bool UseSsl { get; set; }
        public int MongoDbCacheMegaBytes { get; set; }
        public bool ClientServiceEnabled { get; set; }
        public bool GatewayEnabled { get; set; }
        public bool IsSmallBusinessHost { get; set; }
        public string SmallBusinessHostTimeZone { get; set; }
        public List<StartupInfoData> SmallBusinessDatas { get; set; }
        public Lang Lang { get; set; } = Languages.English;
        /// <summary>
        /// Consecutive hourly attempts without a reply; internal so only this assembly changes it.
        /// </summary>
        internal int NoConnectionCount { get; set; }
    }

    /// <summary>
    /// Sizes reported to the service; both start at -1 and are sent as -1 until set.
    /// </summary>
    public class CurrentUsage
    {
        public long PersistentFilesSize { get; set; } = -1;
        public long UploadJobSizeEstimated { get; set; } = -1;
    }

}
