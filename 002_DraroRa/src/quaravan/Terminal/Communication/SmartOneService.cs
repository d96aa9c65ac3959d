/*
 * Runs one background polling worker per configured SmartOne card terminal and talks to each
 * terminal's JSON REST API: loginTerminal, checkCard, keepAlive, endSession and logoutTerminal.
 * Each worker logs the terminal in and polls for a card. It then authenticates the card's user and
 * logs them into the linked device. Keep-alives carrying the current balance follow until the
 * terminal reports the session's end, after which the worker ends the session and logs the user
 * out of the device. Per-IP status (connected, running, ending, recent actions) lives in a shared
 * static dictionary. Most failures mark the terminal disconnected, which makes the worker's next
 * pass log in again.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.Hp;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Text = quaravan.Core.Misc.Text;

#endregion

namespace quaravan.Terminal.Communication
{
    /// <summary>
    /// Holds no per-instance state: every status is kept in static members keyed by terminal IP,
    /// and each worker thread reloads its terminal configuration through SmartOneFactory on every
    /// pass.
    /// </summary>
    public sealed class SmartOneService
    {
        /// <summary>
        /// Holds the instance handed out by GetInstance; it stays null until the first call to
        /// GetInstance.
        /// </summary>
        public static SmartOneService smartOneService = null;
        /// <summary>
        /// Status per terminal, keyed by the IP address string; entries are created on demand by
        /// GetSmartOneStatus and are never removed here, so a terminal keeps one status object for
        /// the process lifetime.
        /// </summary>
        private static ConcurrentDictionary<string, SmartOneStatus> SmartOneStati = new ConcurrentDictionary<string, SmartOneStatus>();

        /// <summary>
        /// Mutable flags and a short action log for one terminal, read and written by its worker
        /// thread and by the request methods below.
        /// </summary>
        public class SmartOneStatus
        {
            /// <summary>
            /// Ring-like log of recent actions, each stored with a time prefix; the CurrentAction
            /// setter appends and trims it.
            /// </summary>
            private Queue<string> currentAction = new Queue<string>();

            /// <summary>
            /// Setting appends a timestamped entry rather than replacing the value; getting returns
            /// all kept entries, newest first, one per line.
            /// </summary>
            public string CurrentAction
            {
                get
                {
                    try
                    {
                        // ToArray gives oldest-first order (queue order), so the array is reversed
                        // to put the latest action at the top of the returned text.
                        var actions = currentAction.ToArray();
                        Array.Reverse(actions);
                        return string.Join(Environment.NewLine, actions);
                    }
                    catch (Exception e)
                    {
                        Logger.System().Error(e);
                        return string.Empty;
                    }
                }
                // A failure while logging an action is only written to the system log, so status
                // bookkeeping never interrupts a terminal request.
                set
                {
                    try
                    {
                        currentAction.Enqueue(DateTimeTools.ToTimeString(DateTime.Now) + " " + value);
                        // Trimming happens after the add: with SmartOneLogCount 3, the third entry
                        // raises the count to 3 and the oldest is dropped, so at most two entries
                        // remain between calls.
                        if (currentAction.Count >= Config.SmartOneLogCount)
                            currentAction.Dequeue();
                    }
                    catch (Exception e)
                    {
                        Logger.System().Error(e);
                    }
                }
            }

            /// <summary>
            /// Cleared on every request failure and set by successful checkCard or keepAlive calls;
            /// the worker logs in again whenever this is false.
            /// </summary>
            public bool IsConnected { get; set; }

            /// <summary>
            /// Set inside the worker loop and cleared when the worker exits; StartSmartOneThread
            /// skips starting a second worker while it is true.
            /// </summary>
            public bool IsRunning { get; set; }

            /// <summary>
            /// True only while EndSession runs; KeepAliveAndCheckEndButtonPressed then returns
            /// false without any request.
            /// </summary>
            public bool EndSessionStarted { get; set; }
        }

        /// <summary>
        /// Returns the status for the IP, creating a disconnected, not-running entry on first use.
        /// If two threads race, TryAdd keeps the first entry and the indexer returns that shared
        /// object to both.
        /// </summary>
        public static SmartOneStatus GetSmartOneStatus(string ip)
        {
            try
            {
                if (!SmartOneStati.ContainsKey(ip))
                {
                    var status = new SmartOneStatus();
                    status.IsConnected = false;
                    status.IsRunning = false;

                    SmartOneStati.TryAdd(ip, status);
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, e);
            }
            // The lookup sits outside the try, so it still runs after a logged error in the add
            // path.
            return SmartOneStati[ip];
        }

        public SmartOneService()
        {
        }

        /// <summary>
        /// Lazily creates the single instance on the first call and returns that same object
        /// afterwards.
        /// </summary>
        public static SmartOneService GetInstance()
        {
            if (smartOneService == null)
                smartOneService = new SmartOneService();

            return smartOneService;
        }

        /// <summary>
        /// Starting launches one worker thread per terminal known to SmartOneFactory.
        /// </summary>
        public void Start()
        {
            StartAllSmartOneThreads();
        }

        public void Stop()
        {
        }

        /// <summary>
        /// An exception from the factory enumeration stops starting the remaining terminals and is
        /// only logged.
        /// </summary>
        public void StartAllSmartOneThreads()
        {
            try
            {
                foreach (var smartOne in SmartOneFactory.GetAllSmartOnes())
                {
                    StartSmartOneThread(smartOne);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error("StartAllSmartOneThreads-> " + e);
            }
        }

        /// <summary>
        /// Starts a background worker for this terminal unless its status already reports a running
        /// worker. Because IsRunning is set by the worker itself, the flag becomes true only after
        /// the new thread enters its loop.
        /// </summary>
        public void StartSmartOneThread(ISmartOne smartOne)
        {
            var ip = string.Empty;
            try
            {
                ip = smartOne.IpAddress;
                if (!GetSmartOneStatus(smartOne.IpAddress).IsRunning)
                {
                    // Background threads do not keep the process alive, so workers end with the
                    // application.
                    var thread = new Thread(CheckCardAndloginUserTask)
                    {
                        IsBackground = true, Name = SmallBusiness.GetNameForThread(nameof(StartSmartOneThread))
                    };
                    // The ISmartOne is passed as the thread's object parameter and cast back
                    // inside CheckCardAndloginUserTask.
                    thread.Start(smartOne); //with Params
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, e);

                if (!string.IsNullOrEmpty(ip))
                {
                    GetSmartOneStatus(ip).CurrentAction = "StartSmartOneThread->Exception: " + e.Message;
                }
                // Marking the terminal disconnected here means a later worker for it begins with a
                // fresh login.
                if (smartOne != null)
                {
                    smartOne.SetError(e.Message);
                    GetSmartOneStatus(ip).IsConnected = false;
                }
            }
        }

        /// <summary>
        /// Logs the terminal in with its stored REST credentials and stores the returned access
        /// token, lifetime and digit count on the terminal's session, creating a session record if
        /// none exists. Returns null and sets error on failure; callers treat null as "not
        /// connected" and retry later.
        /// </summary>
        public ITerminalSession LoginTerminal(ISmartOne smartOne, out string error)
        {
            error = string.Empty;
            var ip = smartOne.IpAddress;

            // The base URL comes from the stored configuration for this IP, not from the passed
            // object's SSL settings.
            var method = GetServiceAddress(smartOne.IpAddress) + "/IC/v1/loginTerminal";

            var webclient = new WebClient();
            webclient.Headers[HttpRequestHeader.ContentType] = "application/json";

            // The credentials and description come from the terminal configuration; the version is
            // sent as a fixed string.
            var json = new JObject
            {
                {"scanner_id", smartOne.RestApiUser},
                {"password", smartOne.RestApiPassword},
                {"scanner_version", "1.0.0"},
                {"scanner_descr", smartOne.Description}
            };

            try
            {
                GetSmartOneStatus(ip).CurrentAction = "LoginTerminalRequest";
                var body = webclient.UploadString(method, json.ToString());
                GetSmartOneStatus(ip).CurrentAction = "LoginTerminalResponse=" + body;

                // JObject.Parse throws on a non-JSON body, which ends in the general catch below
                // with the parser message as error.
                var jsonBody = JObject.Parse(body);

                // An existing session for this terminal is reused so that its card and balance
                // fields survive a re-login.
                var terminalSession = TerminalSessionFactory.FindSessionBySmartOne(smartOne);
                if (terminalSession == null)
                {
                    GetSmartOneStatus(ip).CurrentAction = "LoginTerminal->No Session found";

                    terminalSession = TerminalSessionFactory.Create(smartOne);
                    GetSmartOneStatus(ip).CurrentAction = "LoginTerminal->New Session created";
                }
                else
                {
                    GetSmartOneStatus(ip).CurrentAction = "LoginTerminal->Session found";
                }

                // The explicit casts throw if a field is missing or has the wrong type; that also
                // lands in the general catch and returns null.
                terminalSession.AccessTokenNoRefresh = (string)jsonBody["access_token"];
                terminalSession.ExpiresIn = (int)jsonBody["expires_in"];
                terminalSession.NumDigits = (int)jsonBody["num_digits"];
                terminalSession.TerminalIp = smartOne.IpAddress;

                Logger.General().Info(ip, "LoginTerminal done. New AccessToken received.");

                return terminalSession;
            }
            catch (WebException e)
            {
                // Web failures get a user-facing message from ParseWebException; other failures
                // fall through to the next handler and return the raw exception message.
                Logger.General().Error(ip, e);
                GetSmartOneStatus(ip).CurrentAction = "LoginTerminal->WebException: " + e.Message;
                smartOne.SetError(e.Message);
                error = ParseWebException(e);
                GetSmartOneStatus(ip).IsConnected = false;
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, e);
                GetSmartOneStatus(ip).CurrentAction = "LoginTerminal->Exception2: " + e.Message;
                smartOne.SetError(e.Message);
                GetSmartOneStatus(ip).IsConnected = false;
                error = e.Message;
            }

            // Reached only after one of the catch blocks has recorded the error and marked the
            // terminal disconnected.
            return null;
        }

        /// <summary>
        /// Maps a WebException to a message: an HTTP error status yields the localized credential
        /// text filled with the status code and description; a failed connection yields the
        /// localized connection text with the exception message; anything else yields the raw
        /// message.
        /// </summary>
        private string ParseWebException(WebException webException)
        {
            var result = string.Empty;
            // ProtocolError means the server answered with an error status, so the response
            // carries the code to report.
            if (webException.Status == WebExceptionStatus.ProtocolError)
            {
                var response = webException.Response as HttpWebResponse;
                if (response != null)
                {
                    result = string.Format(Text.GetText("smart_one.error.api.password"), (int)response.StatusCode,
                                           response.StatusDescription);
                }
                else
                    result = webException.Message;
            }
            else if (webException.Status == WebExceptionStatus.ConnectFailure)
            {
                result = string.Format(Text.GetText("smart_one.error.connection.tls"), webException.Message);
            }
            else
                result = webException.Message;

            return result;
        }

        /// <summary>
        /// Asks the terminal whether a card is present. On success it marks the terminal connected
        /// and, when a card is present, copies its session token, card id and balance into the
        /// session. Any failure returns false and marks the terminal disconnected so the worker
        /// logs in again.
        /// </summary>
        public bool CheckCard(ITerminalSession terminalSession, ISmartOne smartOne)
        {
            // Status is tracked under the session's IP while the URL is built from the terminal's
            // IP.
            var ip = terminalSession.TerminalIp;

            var method = GetServiceAddress(smartOne.IpAddress) + "/IC/v1/checkCard";

            var webclient = new WebClient();
            webclient.Headers[HttpRequestHeader.ContentType] = "application/json";

            var json = new JObject {
                {"access_token", terminalSession.AccessTokenRefreshed}
            };

            try
            {
                GetSmartOneStatus(ip).CurrentAction = "CheckCardRequest=" + json.ToString(Formatting.None);
                var body = webclient.UploadString(method, json.ToString());
                GetSmartOneStatus(ip).CurrentAction = "CheckCardResponse=" + body;

                var jsonBody = JObject.Parse(body);
                // A successful call clears the terminal's stored error message, undoing an earlier
                // SetError.
                smartOne.Error = string.Empty;
                GetSmartOneStatus(ip).IsConnected = true;

                var cardAvailable = (bool)jsonBody["card_available"];
                if (cardAvailable)
                {
                    // A returned session token equal to the previous one lets the worker recognise
                    // an already running card session.
                    terminalSession.SessionTokenRefreshed = (string)jsonBody["session_token"];
                    terminalSession.Card = ((string)jsonBody["card_id"]);
                    // Both balances start at the card balance; EndSession later books StartBalance
                    // minus EndBalance, so with no change the amount is 0.
                    terminalSession.StartBalance = ((int)jsonBody["balance"]);
                    terminalSession.EndBalance = ((int)jsonBody["balance"]);
                    GetSmartOneStatus(ip).CurrentAction = "CheckCard->Card: " + terminalSession.Card;
                }
                return cardAvailable;
            }
            catch (Exception e)
            {
                // All failures, including a token the terminal rejects, are handled alike: logged,
                // marked disconnected and reported as "no card".
                Logger.General().Error(ip, "SmartOne. AccessToken expired or wrong credentials. " + e);
                GetSmartOneStatus(ip).CurrentAction = "CheckCard->Exception: " + e.Message;
                smartOne.SetError(e.Message);
                GetSmartOneStatus(ip).IsConnected = false;
                return false;
            }
        }

        /// <summary>
        /// Sends a keep-alive with the balance to display and returns true when the caller should
        /// stop keeping the session alive, meaning the terminal reports its end-session flag,
        /// tokens are missing, or the connection is lost and re-login fails.
        /// </summary>
        public bool KeepAliveAndCheckEndButtonPressed(ITerminalSession terminalSession, ISmartOne smartOne, int balanceToShow)
        {
            // While EndSession runs for this terminal no request is sent and false is returned, so
            // a caller loop keeps waiting.
            if (GetSmartOneStatus(terminalSession.TerminalIp).EndSessionStarted)
            {
                return false;
            }
            // Both tokens are needed by the terminal; without them (for example after EndSession
            // cleared the session token) the method reports the end of the session.
            if (!string.IsNullOrEmpty(terminalSession.AccessTokenRefreshed) && !string.IsNullOrEmpty(terminalSession.SessionTokenRefreshed))
            {
                var ip = terminalSession.TerminalIp;

                var method = GetServiceAddress(terminalSession.TerminalIp) + "/IC/v1/keepAlive";

                var webclient = new WebClient();
                webclient.Headers[HttpRequestHeader.ContentType] = "application/json";

                var json = new JObject {
                    {"access_token", terminalSession.AccessTokenRefreshed},
                    {"session_token", terminalSession.SessionTokenRefreshed},
                    {"balance", balanceToShow}
                };

                try
                {
                    GetSmartOneStatus(ip).CurrentAction = "KeepAliveAndCheckEndButtonPressedRequest";
                    var body = webclient.UploadString(method, json.ToString());
                    GetSmartOneStatus(ip).CurrentAction = "KeepAliveAndCheckEndButtonPressedResponse=" + body;

                    var jsonBody = JObject.Parse(body);
                    GetSmartOneStatus(ip).IsConnected = true;
                    smartOne.Error = string.Empty;
                    // terminal_end_session is the terminal's signal to finish; the cast throws if
                    // the field is absent, which takes the catch path.
                    return (bool)jsonBody["terminal_end_session"];
                }
                catch (Exception e)
                {
                    string error;
                    // A failed keep-alive triggers an immediate re-login; only if that also fails
                    // is the session reported as ended.
                    terminalSession = LoginTerminal(smartOne, out error);
                    if (terminalSession == null)
                    {
                        Logger.General().Error(ip, "SmartOne keepAlive error " + e.Message);
                        GetSmartOneStatus(ip).CurrentAction = "KeepAliveAndCheckEndButtonPressed->Exception: " + e.Message;
                        smartOne.SetError(e.Message);
                        GetSmartOneStatus(ip).IsConnected = false;
                        // The error branch returns true so the caller's loop ends instead of
                        // polling a terminal that cannot be reached.
                        return true;
                    }
                    // After a successful re-login the caller keeps looping and tries the
                    // keep-alive again on its next pass.
                    return false;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Sends one keep-alive carrying the session's EndBalance so the terminal shows the final
        /// balance before the session is ended. Failures are ignored because the end-session call
        /// that follows reports its own errors.
        /// </summary>
        private void UpdateBalanceToShow(ITerminalSession terminalSession)
        {
            var method = GetServiceAddress(terminalSession.TerminalIp) + "/IC/v1/keepAlive";

            var webclient = new WebClient();
            webclient.Headers[HttpRequestHeader.ContentType] = "application/json";

            var json = new JObject {
                {"access_token", terminalSession.AccessTokenRefreshed},
                {"session_token", terminalSession.SessionTokenRefreshed},
                {"balance", terminalSession.EndBalance}
            };

            try
            {
                webclient.UploadString(method, json.ToString());
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Ends the card session on the terminal: pushes the final balance, then posts endSession
        /// with the booked amount and clears the session token. Returns the response body, or an
        /// empty string when the call fails or a token is missing. isError only chooses the log
        /// level.
        /// </summary>
        public string EndSession(ITerminalSession terminalSession, string reason, bool isError)
        {
            var ip = terminalSession.TerminalIp;
            // Set before any request so that keep-alive calls from elsewhere stay idle; the
            // finally block resets it on every exit path.
            GetSmartOneStatus(ip).EndSessionStarted = true;
            GetSmartOneStatus(terminalSession.TerminalIp).CurrentAction = "EndSessionStarted";

            try
            {
                if (isError)
                {
                    Logger.General().Error(ip, "SmartOne END SESSION. Reason: " + reason);
                }
                else
                {
                    Logger.General().Info(ip, "SmartOne END SESSION. Reason: " + reason);
                }

                // Runs before the token check, so a balance update is attempted even when the end
                // call below is skipped.
                UpdateBalanceToShow(terminalSession);

                if (!string.IsNullOrEmpty(terminalSession.AccessTokenRefreshed) && !string.IsNullOrEmpty(terminalSession.SessionTokenRefreshed))
                {
                    var method = GetServiceAddress(terminalSession.TerminalIp) + "/IC/v1/endSession";

                    var webclient = new WebClient();
                    webclient.Headers[HttpRequestHeader.ContentType] = "application/json";

                    // ts_end uses local time in yyyyMMddHHmmss form; canceled_session is always
                    // sent as false.
                    var json = new JObject {
                        {"access_token", terminalSession.AccessTokenRefreshed},
                        {"session_token", terminalSession.SessionTokenRefreshed},
                        {"canceled_session", false},
                        {"ts_end", DateTime.Now.ToString("yyyyMMddHHmmss")},
                        {"card_id", terminalSession.Card}
                    };
                    // The booked amount is what was spent since the card was read: StartBalance
                    // 1000 and EndBalance 750 give amount_booked 250 and balance 750.
                    var end = terminalSession.EndBalance;
                    var delta = terminalSession.StartBalance - terminalSession.EndBalance;
                    json["amount_booked"] = delta;
                    json.Add("balance", end);
                    try
                    {
                        Logger.General().Info(ip, "end = " + end + " delta = " + delta);
                        GetSmartOneStatus(ip).CurrentAction = "EndSessionRequest (Reason=" + reason + ") end = " + end + " delta = " + delta;
                        var body = webclient.UploadString(method, json.ToString());
                        GetSmartOneStatus(ip).CurrentAction = "EndSessionResponse=" + body;
                        if (isError)
                        {
                            Logger.General().Error(ip, "SmartOne END SESSION. Response: " + body);
                        }
                        else
                        {
                            Logger.General().Info(ip, "SmartOne END SESSION. Response: " + body);
                        }
                        // Clearing the token marks the session as closed;
                        // KeepAliveAndCheckEndButtonPressed then returns true and the worker skips
                        // the device logout.
                        terminalSession.SessionTokenRefreshed = string.Empty;
                        return body;
                    }
                    catch (Exception e)
                    {
                        Logger.General().Error(ip, "SmartOne END SESSION. Error: " + e);
                        GetSmartOneStatus(ip).CurrentAction = "EndSession->Exception: " + e.Message;
                        GetSmartOneStatus(ip).IsConnected = false;
                        // A failed end call leaves the session token set and marks the terminal
                        // disconnected, so the next pass logs in again.
                        return string.Empty;
                    }
                }
                else
                {
                    GetSmartOneStatus(ip).CurrentAction = "EndSession->No AccessToken or SessionToken";
                }

            }
            finally
            {
                // Runs after every return path above, including returns inside the inner try and
                // catch.
                GetSmartOneStatus(ip).EndSessionStarted = false;
            }
            // Reached only when the tokens were missing.
            return string.Empty;
        }

        /// <summary>
        /// Logs the terminal out with its session's access token and deletes the stored session
        /// record on success. Returns the response body, the exception message on failure, or an
        /// empty string when no session exists.
        /// </summary>
        public string LogoutTerminal(ISmartOne smartOne)
        {
            var ip = smartOne.IpAddress;
            var method = GetServiceAddress(smartOne.IpAddress) + "/IC/v1/logoutTerminal";

            var webclient = new WebClient();
            webclient.Headers[HttpRequestHeader.ContentType] = "application/json";
            // Without a stored session there is no token to send, so no request is made.
            var terminalSession = TerminalSessionFactory.FindSessionBySmartOne(smartOne);

            if (terminalSession != null)
            {
                var body = string.Empty;
                try
                {
                    var json = new JObject {
                        {"access_token", terminalSession.AccessTokenRefreshed}
                    };

                    GetSmartOneStatus(ip).CurrentAction = "LogoutTerminalRequest";
                    body = webclient.UploadString(method, json.ToString());
                    GetSmartOneStatus(ip).CurrentAction = "LogoutTerminalResponse=" + body;
                    // The session record is removed only after the terminal accepted the logout,
                    // so a failed logout keeps the record for a later attempt.
                    TerminalSessionFactory.Delete(terminalSession.Oid);
                    Logger.General().Info(ip, "SmartOne logout send - " + body);

                    // Returns the response body unchanged.
                    return body.ToString();
                }
                catch (Exception e)
                {
                    Logger.General().Error(ip, "SmartOne error " + body + " Exception: " + e);
                    GetSmartOneStatus(ip).CurrentAction = "LogoutTerminal->Exception: " + e.Message;
                    if (smartOne != null)
                    {
                        smartOne.SetError(e.Message);
                        GetSmartOneStatus(ip).IsConnected = false;
                    }
                    // Failures return the exception message rather than throwing, so callers
                    // receive a text either way.
                    return e.Message;
                }
            }
            else
            {
                // With no session found, the method only records the action and returns an empty
                // string.
                GetSmartOneStatus(ip).CurrentAction = "LogoutTerminal->TerminalSession not found.";
                return string.Empty;
            }
        }

        /// <summary>
        /// Worker loop for one terminal. While the terminal is activated, each pass reloads its
        /// configuration and logs in if it is disconnected. It then waits for a card, authenticates
        /// the card's user and logs them into the target device. Keep-alives with the current
        /// budget follow until the session ends, and then the worker logs out of the device.
        /// Missing target devices or deactivation end the thread; other failures sleep and retry.
        /// </summary>
        public void CheckCardAndloginUserTask(object so)
        {
            try
            {
                // The thread parameter is the ISmartOne passed by StartSmartOneThread; a null
                // parameter ends the worker before any status is touched.
                var si = (ISmartOne)so;
                if (si == null)
                {
                    Logger.System().Error("SmartOne was null. Can't start CheckCardAndloginUserTask");
                    return;
                }

                // The IP is read in its own try so that a failing property still leaves an (empty)
                // key for logging and status.
                var inputIp = string.Empty;
                try
                {
                    inputIp = si.IpAddress;
                }
                catch
                {
                    // ignored
                }

                Logger.General().Info(inputIp, "CheckCardAndloginUserTask started");

                GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted";

                // Each pass re-checks activation on the freshly loaded configuration, so
                // deactivating a terminal stops the worker after its current pass.
                while (si != null && si.IsActivated)
                {
                    try
                    {
                        inputIp = si.IpAddress;
                        GetSmartOneStatus(inputIp).IsRunning = true;
                        // Reloading by IP picks up configuration changes made while the worker
                        // runs, such as a new target device, licence or card profile.
                        si = SmartOneFactory.FindByIp(si.IpAddress);
                        var terminalSession = TerminalSessionFactory.FindSessionBySmartOne(si);
                        // Any earlier failure cleared IsConnected, so this is the single place
                        // where the worker recovers by logging in again.
                        if (!GetSmartOneStatus(inputIp).IsConnected)
                        {
                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->No TerminalSession";
                            string error;
                            // The session returned by the login replaces the one found above for
                            // the rest of this pass.
                            terminalSession = LoginTerminal(si, out error);

                            if (terminalSession == null)
                            {
                                // A failed login waits one check interval before the next attempt
                                // instead of retrying in a tight loop.
                                Thread.Sleep(Config.SmartOneCheckInterval);
                                continue;
                            }
                            GetSmartOneStatus(inputIp).IsConnected = true;
                        }

                        // Without a target device there is nowhere to log the user in, so the
                        // session is ended and the thread exits for good.
                        if (si.TargetDevice.IsNull)
                        {
                            Logger.General().Error(inputIp, "TargetDevice is null. Endsession.");
                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->No TargetDevice";
                            EndSession(terminalSession, "TargetDevice is null", true);
                            GetSmartOneStatus(inputIp).IsRunning = false;
                            GetSmartOneStatus(inputIp).IsConnected = false;
                            return;
                        }

                        // Kept to compare with the token CheckCard returns: an unchanged token
                        // means the card session already existed, for example after a worker
                        // restart.
                        var oldToken = terminalSession.SessionTokenRefreshed;
                        var oldSessionFound = false;

                        // No card (or a failed check) means waiting one check interval and polling
                        // again.
                        if (!CheckCard(terminalSession, si))
                        {
                            Thread.Sleep(Config.SmartOneCheckInterval);
                            continue;
                        }

                        if (terminalSession.SessionTokenRefreshed == oldToken)
                        {
                            oldSessionFound = true;
                        }
                        // The device is looked up by the stored target id; a missing device record
                        // also ends the session and stops the worker.
                        var device = DeviceFactory.FindByOID(si.TargetDevice);
                        if (device == null)
                        {
                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->Device is null";
                            EndSession(terminalSession, "Device is null", true);
                            GetSmartOneStatus(inputIp).IsRunning = false;
                            GetSmartOneStatus(inputIp).IsConnected = false;
                            return;
                        }
                        // A device in service mode gets no login; the card session is ended
                        // without an error-level log.
                        if (!device.ServiceModeEnabled)
                        {
                            var cardNumber = terminalSession.Card;
                            try
                            {
                                if (si.IsActivated)
                                {
                                    // Login requires a licensed terminal unless the installation
                                    // runs in demo mode.
                                    if (si.License || Installation.LicenseMode == Installation.Mode.Demo)
                                    {
                                        // For a continuing session the user is already logged in,
                                        // so authentication and device login are skipped and only
                                        // the keep-alive loop runs.
                                        if (!oldSessionFound)
                                        {
                                            IUser user = null;
                                            var cardProfile = CardProfileFactory.FindByOID(si.CardProfileID);
                                            // The raw card id is normalised by the terminal's card
                                            // profile when one is set and exists, otherwise by the
                                            // default preparation; the prepared id is what
                                            // authentication looks up.
                                            if (si.CardProfileID != null && cardProfile != null)
                                            {
                                                cardNumber = cardProfile.PrepareCardID(si.IpAddress, cardNumber);
                                                Logger.General().Info(inputIp, "Changed CardNumber to '{0}' with cardProfile '{1}'", cardNumber, cardProfile.Name);
                                            }
                                            else
                                            {
                                                cardNumber = CardProfileFactory.PrepareDefaultCardID(si.IpAddress, cardNumber);
                                            }
                                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->cardId=" + cardNumber;
                                            // A card that matches no user makes this throw
                                            // AuthException, handled below; cardNumber then holds
                                            // the prepared id used for self-assignment.
                                            user = new Core.Auth.Authentication().AuthenticateByCard(cardNumber);
                                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->user=" + user.Name;

                                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->HP-Login";
                                            // Logs the user in on the device and links it to this
                                            // terminal session.
                                            HpLoginLogout.Login(device, user, terminalSession, HpLoginCaller.SmartOne);
                                        }
                                        else
                                        {
                                            GetSmartOneStatus(inputIp).CurrentAction =
                                                "CheckCardStarted->oldSessionFound. No HP-Login";
                                        }
                                    }
                                }

                                // The balance shown on the terminal starts from the card balance
                                // and switches to the external budget of the device's active
                                // session when one is found.
                                var balance = terminalSession.EndBalance;
                                IEbxSession session = null;
                                if (device != null)
                                {
                                    // Keeping the session object lets the loop below re-read its
                                    // budget by id on every pass, so spending on the device shows
                                    // on the terminal.
                                    session = EbxSessionFactory.FindHpOkSession(device);
                                    if (session != null)
                                    {
                                        balance = session.BudgetExternal;
                                    }
                                }

                                // Runs until the keep-alive asks to stop; each pass checks
                                // activation and licence, sleeps one keep-alive interval and
                                // refreshes the balance.
                                while (!KeepAliveAndCheckEndButtonPressed(terminalSession, si, balance))
                                {
                                    // Reloaded on every pass so deactivation or a licence change
                                    // ends an active card session without waiting for the
                                    // terminal.
                                    si = SmartOneFactory.FindByIp(si.IpAddress);
                                    // Deactivation ends the session and the whole worker, skipping
                                    // the device logout that follows the loop.
                                    if (!si.IsActivated)
                                    {
                                        System.String final_reason_string = "CheckCard->Stopped" + (!si.IsActivated ? " (Not activated)" : "");

                                        GetSmartOneStatus(inputIp).CurrentAction = final_reason_string;
                                        GetSmartOneStatus(inputIp).IsRunning = false;
                                        GetSmartOneStatus(inputIp).IsConnected = false;
                                        EndSession(terminalSession, final_reason_string, true);
                                        return;
                                    }
                                        
                                    // Losing the licence outside demo mode ends the card session
                                    // but only leaves the keep-alive loop, so the worker keeps
                                    // running and the logout check below still executes.
                                    if (!si.License && Installation.LicenseMode != Installation.Mode.Demo)
                                    {
                                        System.String final_reason_string = "CheckCard->Card ejected" + (!si.License ? " (No license)" : "");

                                        GetSmartOneStatus(inputIp).CurrentAction = final_reason_string;
                                        
                                        EndSession(terminalSession, final_reason_string, true);

                                        break;
                                    }

                                    // The sleep comes after the checks, so the first keep-alive of
                                    // a session is sent without delay.
                                    Thread.Sleep(Config.SmartOneKeepAliveInterval);

                                    if (session != null)
                                    {
                                        // Re-reading by id picks up budget changes; if the session
                                        // is gone the last known balance is kept.
                                        session = EbxSessionFactory.FindSessionById(session.Oid);
                                        if (session != null)
                                            balance = session.BudgetExternal;
                                        else
                                            Logger.General().Error(inputIp, "Can't find session by id.");
                                    }
                                }

                                // The device logout runs only while both tokens are still set; a
                                // successful EndSession clears the session token, so after it this
                                // step is skipped.
                                if (!string.IsNullOrEmpty(terminalSession.AccessTokenRefreshed) && !string.IsNullOrEmpty(terminalSession.SessionTokenRefreshed) && device != null)
                                {
                                    GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->HP-Logout";
                                    // The logout reason names the terminal's IP when the
                                    // configuration is still loaded.
                                    HpLoginLogout.Logout(device, HpLogoutCaller.SmartOne, "SmartOne " + (si == null ? "" : si.IpAddress));
                                }
                            }
                            catch (AuthException e)
                            {
                                Logger.General().Info(inputIp, "Can't log in user. End Session. (" + e.Message + ")");
                                GetSmartOneStatus(inputIp).CurrentAction = "CheckCardStarted->AuthException: " + e.Message;

                                var msg = Text.GetText("hp.login.unknown_card");
                                var showMsg = false;
                                try
                                {
                                    // An unknown card on a device that allows self-assignment
                                    // shows the assignment screen and keeps the card session open;
                                    // every other authentication failure shows the unknown-card
                                    // message.
                                    if (e == AuthException.CardNotFound && device.CardAssign)
                                    {
                                        // The prepared card number is passed so that the
                                        // assignment registers the same id that authentication
                                        // will look up next time.
                                        HpTools.ShowCardSelfAssignmentScreen(device, cardNumber);
                                    }
                                    else
                                    {
                                        // Set before the device call so the session is still ended
                                        // even if showing the message fails with an
                                        // HpConnectionException.
                                        showMsg = true;
                                        var hp = new HpConnector(device);
                                        hp.UiShowMessage(HpMessageType.INFO, "smartone_unknown_card", msg, null);
                                    }
                                }
                                catch (HpConnectionException connectionException)
                                {
                                    Logger.General().Error(device.IpAddress, connectionException);
                                }
                                // The session is ended only on the message path; during
                                // self-assignment it stays open for the next pass.
                                if (showMsg)
                                {
                                    EndSession(terminalSession, "AuthenticationException:" + e.Message, true);
                                }
                            }
                        }
                        else
                        {
                            // The device is in service mode, so the card is turned away and the
                            // card session is ended.
                            GetSmartOneStatus(inputIp).CurrentAction = "CheckCard->Card ejected (Device is in service mode)";
                            EndSession(terminalSession, "Device is in service mode. (" + device.IpAddress + ")", false);
                        }

                    }
                    catch (Exception e)
                    {
                        // Any other failure in a pass is logged, the terminal is marked
                        // disconnected and has its error set, and after one check interval the
                        // next pass logs in again.
                        Logger.General().Error(inputIp, "Exception: " + e);
                        var status = GetSmartOneStatus(inputIp);
                        if (status != null)
                        {
                            status.CurrentAction = "CheckCard->Exception: " + e.Message;
                            status.IsConnected = false;
                        }
                        if (si != null)
                        {
                            si.SetError(e.Message);
                        }

                        // The pause keeps a repeating failure from spinning the loop.
                        Thread.Sleep(Config.SmartOneCheckInterval);
                    }
                }

                // Reached when the terminal is deactivated or its configuration is gone; clearing
                // both flags allows StartSmartOneThread to start a new worker later.
                GetSmartOneStatus(inputIp).IsRunning = false;
                GetSmartOneStatus(inputIp).IsConnected = false;
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }


        /// <summary>
        /// Builds the REST base URL from the stored configuration for the given IP: protocol, IP
        /// and port, without a trailing slash; callers append the endpoint path.
        /// </summary>
        private string GetServiceAddress(string ip)
        {
            var smartOne = SmartOneFactory.FindByIp(ip);
            var proto = smartOne.EnableSsl ? "https" : "http";
            var port = smartOne.EnableSsl ? smartOne.PortSsl : smartOne.Port;
            return proto + "://" + smartOne.IpAddress + ":" + port;
        }
    }
}
