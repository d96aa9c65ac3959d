/*
 * Keeps live web sessions in static concurrent dictionaries keyed by session id: one dictionary
 * normally, or one per small-business uid on a small-business host, chosen through
 * SmallBusiness.StaticUid. GetSession finds an existing session by id parameter or cookie, drops
 * it if the client address changed, and otherwise creates and registers a new session with a
 * random id. A thread started by InitWebSessions removes sessions idle past their timeout every
 * minute, and logout calls remove them directly. On a small-business host, InitSmallBusiness must
 * create a uid's dictionary before any lookup, because the indexer throws KeyNotFoundException for
 * a missing key.
 */
using quaravan.Core.App;
using quaravan.ToolBox.Cloud;
using quaravan.WebServer.Log;
using quaravan.WebServer.Management;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace quaravan.WebServer.Web.Session
{
    internal class WebSessions
    {
        /// <summary>
        /// Pause between cleanup passes, so a session can outlive its timeout by up to about one
        /// minute.
        /// </summary>
        private static readonly TimeSpan Interval = new TimeSpan(0, 1, 0);
        private static ConcurrentDictionary<string, WebSessionBase> sessions = new ConcurrentDictionary<string, WebSessionBase>();
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, WebSessionBase>> sessionsSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, WebSessionBase>>();


        public static void InitSmallBusiness(string uid = null)
        {
            if (uid != null)
            {
                // TryAdd leaves an existing dictionary and its sessions untouched if the uid is
                // already present.
                sessionsSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, WebSessionBase>());
            }
            else
            {
                foreach (StartupInfoData smallBusiness in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    sessionsSmallBusiness.TryAdd(smallBusiness.Uid, new ConcurrentDictionary<string, WebSessionBase>());
                }
            }
        }


        public static void InitWebSessions()
        {
            // Starts the endless cleanup loop of Clear on its own thread, named through
            // SmallBusiness.GetNameForThread.
            new Thread(Clear) { Name = SmallBusiness.GetNameForThread() }.Start();
        }


        public static T GetSession<T>(WebRequest request) where T : WebSessionBase
        {
            WebSessionBase session = GetSession(request);
            // Throws a 401 WebRequestException when the resolved session is not of type T, before
            // the cast below runs.
            WebSessionBase.CheckType<T>(session);
            return session.CastTo<T>();
        }


        private static WebSessionBase GetSession(WebRequest request)
        {
            string sessionID = request.Parameters.GetStringValue("sid");
            WebRequestSource requestSource = request.SourceType;
            WebSessionBase session = null;
            string clientAddress = request.RemoteAddress;

            // HpPanel and Ewb2 requests get a fresh session with a null id on every call; it is
            // never stored, so no session state carries over between their requests.
            if (requestSource == WebRequestSource.HpPanel)
            {
                session = new WebServer.HpPanel.HpPanelSession(null, clientAddress, request);
                return session;
            }

            if (requestSource == WebRequestSource.Ewb2)
            {
                session = new Ewb2.Ewb2Session(null, clientAddress, request);
                return session;
            }

            if (requestSource == WebRequestSource.Userportal)
            {
                // The sid parameter wins, and the cookie is read only when it is missing.
                // Userportal and other sources use different cookie names, so the two kinds of
                // session do not share a cookie. Surrounding double quotes are stripped from the
                // cookie value.
                if (string.IsNullOrEmpty(sessionID) && request.Headers.Cookie.ContainsKey("ulmbvl2czV2c"))
                {
                    sessionID = request.Headers.Cookie["ulmbvl2czV2c"].TrimStart('\"').TrimEnd('\"');
                }
            }
            else
            {
                if (string.IsNullOrEmpty(sessionID) && request.Headers.Cookie.ContainsKey("klmbvl2czV2c"))
                {
                    sessionID = request.Headers.Cookie["klmbvl2czV2c"].TrimStart('\"').TrimEnd('\"');
                }
            }

            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (!string.IsNullOrEmpty(sessionID) && sessionsSmallBusiness[SmallBusiness.StaticUid].ContainsKey(sessionID))
                {
                    session = sessionsSmallBusiness[SmallBusiness.StaticUid][sessionID];
                    // Outside Azure mode a session is bound to the address that created it; a
                    // request from another address deletes the session and gets a new one.
                    if (!Config.AzureMode && session.RemoteAddress != clientAddress)
                    {
                        sessionsSmallBusiness[SmallBusiness.StaticUid].TryRemove(sessionID, out _);
                        session = null;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(sessionID) && sessions.ContainsKey(sessionID))
            {
                session = sessions[sessionID];
                if (!Config.AzureMode && session.RemoteAddress != clientAddress)
                {
                    sessions.TryRemove(sessionID, out _);
                    session = null;
                }
            }

            if (session == null)
            {
                // A new id is built when no id was sent, the id is unknown or already expired, or
                // the session was just dropped for an address change.
                RandomNumberGenerator RandomGenerator = RandomNumberGenerator.Create();
                const string ValidIDChars = "abcdefghijklmnopqrstuvwxyz";
                string newID = string.Empty;

                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    // The id is 32 lowercase letters, regenerated until no session in this
                    // dictionary already uses it.
                    do
                    {
                        newID = string.Empty;
                        while (newID.Length < 32)
                        {
                            newID += NextIdChar(RandomGenerator, ValidIDChars);
                        }
                    }
                    while (sessionsSmallBusiness[SmallBusiness.StaticUid].ContainsKey(newID));
                    if (requestSource == WebRequestSource.Userportal)
                    {
                        session = new Userportal.UserPortalSession(newID, clientAddress);
                    }
                    else
                    {
                        session = new ManagementSession(newID, clientAddress);
                    }
                    // The new session is registered in the dictionary of the current StaticUid,
                    // the same one the lookup above used.
                    sessionsSmallBusiness[SmallBusiness.StaticUid].TryAdd(newID, session);
                }
                else
                {
                    do
                    {
                        newID = string.Empty;
                        while (newID.Length < 32)
                        {
                            newID += NextIdChar(RandomGenerator, ValidIDChars);
                        }
                    }
                    while (sessions.ContainsKey(newID));
                    if (requestSource == WebRequestSource.Userportal)
                    {
                        session = new Userportal.UserPortalSession(newID, clientAddress);
                    }
                    else
                    {
                        session = new ManagementSession(newID, clientAddress);
                    }
                    sessions.TryAdd(newID, session);
                }
            }

            // Zeitstempel noch nicht abgelaufener polling Aufrufe werden ignoriert, damit die Session terminiert werden kann.
            //
            string webPopupClient = request.Parameters.GetStringValue("query");
            if (!webPopupClient.StartsWith("WebPopupClient"))
            {
                session.LastAction = DateTime.Now;
            }

            return session;
        }

        private static char NextIdChar(RandomNumberGenerator generator, string validChars)
        {
            byte[] buffer = new byte[1];
            // Rejection sampling keeps the letters equally likely. With 26 characters, 256 % 26 =
            // 22, so limit is 234 and bytes 234 to 255 are drawn again; the 234 accepted values
            // map exactly 9 times onto each letter.
            int limit = 256 - (256 % validChars.Length);
            do
            {
                generator.GetBytes(buffer);
            }
            while (buffer[0] >= limit);
            return validChars[buffer[0] % validChars.Length];
        }

        private static void Clear()
        {
            while (true)
            {
                try
                {
                    List<string> removeSessions = new List<string>();
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // The literal uid is added to the uids from SmallBusinessDatas, and Union
                        // drops it if it is already there. StaticUid is set to each uid in turn
                        // before that uid's sessions are scanned.
                        foreach (string uid in CloudManager.StartupInfo.SmallBusinessDatas.Select(d => d.Uid).Union(new string[] { "bririTo.system" }))
                        {
                            removeSessions = new List<string>();
                            SmallBusiness.StaticUid = uid;

                            foreach (KeyValuePair<string, WebSessionBase> kv in sessionsSmallBusiness[uid])
                            {
                                // Example: a session with a last action at 10:00 and a 30-minute
                                // timeout is removed on the first pass after 10:30.
                                if (DateTime.Now - kv.Value.LastAction > kv.Value.Timeout)
                                {
                                    removeSessions.Add(kv.Key);
                                }
                            }
                            // Keys are collected first and removed only after the scan has
                            // finished.
                            foreach (string key in removeSessions)
                            {
                                sessionsSmallBusiness[uid].TryRemove(key, out _);
                            }
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<string, WebSessionBase> kv in sessions)
                        {
                            if (DateTime.Now - kv.Value.LastAction > kv.Value.Timeout)
                            {
                                removeSessions.Add(kv.Key);
                            }
                        }
                        foreach (string key in removeSessions)
                        {
                            sessions.TryRemove(key, out _);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any error in a pass is logged and the loop goes on, so one failure does not
                    // stop later cleanups.
                    Logger.System().Error(e);
                }
                try
                {
                    System.Threading.Thread.Sleep(Interval);
                }
                catch
                {
                }
            }
        }


        internal static void DoLogout(WebSessionBase session)
        {
            // Sessions with a null id, such as the per-request HpPanel and Ewb2 ones, were never
            // stored and are skipped.
            if (session != null && session.ID != null)
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    sessionsSmallBusiness[SmallBusiness.StaticUid].TryRemove(session.ID, out _);
                }
                else
                {
                    sessions.TryRemove(session.ID, out _);
                }
            }
        }


        internal static void EndSessionsByExecName(string name)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // Removes every session in the current dictionary whose exec user equals name,
                // compared with ordinal, case-sensitive string equality.
                List<string> sessionIds = sessionsSmallBusiness[SmallBusiness.StaticUid].Where((KeyValuePair<string, WebSessionBase> kv) => name.Equals(kv.Value.ExecUser)).Select(kv => kv.Key).ToList();
                foreach (string sessionId in sessionIds)
                {
                    sessionsSmallBusiness[SmallBusiness.StaticUid].TryRemove(sessionId, out _);
                }
            }
            else
            {               
                List<string> sessionIds = sessions.Where((KeyValuePair<string, WebSessionBase> kv) => name.Equals(kv.Value.ExecUser)).Select(kv => kv.Key).ToList();
                foreach (string sessionId in sessionIds)
                {
                    sessions.TryRemove(sessionId, out _);
                }                
            }
        }

    } // WebSessions
}
