/*
 * Abstract base for a web session that holds the id, client address, language, last activity time
 * and the identity of the logged-in user. It runs the login flows, which subclasses complete
 * through AuthenticateUser. DoLogin and DoFirstLogin set Authorized from that call and return
 * {"sid": ID} on success, otherwise an error object from WebTools. Every failing path leaves the
 * session unauthorized with an empty exec user. The static casts turn a session of the wrong
 * subclass into a 401 WebRequestException.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace quaravan.WebServer.Web.Session
{
    public abstract class WebSessionBase
    {
        private DateTime lastAction = DateTime.Now;
        private string remoteAddress = string.Empty;


        public WebSessionBase(string id, string address)
        {
            ID = id;
            RemoteAddress = address;
        }


        /// <summary>
        /// Used for sessions built per request that keep that request; the public constructor
        /// leaves Request null.
        /// </summary>
        internal WebSessionBase(string id, string address, WebRequest request)
        {
            ID = id;
            RemoteAddress = address;
            Request = request;
        }


        public abstract TimeSpan Timeout { get; set; }


        /// <summary>
        /// Implemented per session type; it reports the failure count and reason through the out
        /// parameters, which DoLogin uses to build its error text.
        /// </summary>
        public abstract bool AuthenticateUser(string name, string pass, bool remember, out int failCount, out string failReason);


        /// <summary>
        /// A wrong subclass raises InvalidCastException, which is rethrown as 401 "No valid
        /// session"; a null session casts to null without throwing.
        /// </summary>
        public static T CastTo<T>(WebSessionBase session) where T : WebSessionBase
        {
            try
            {
                return (T)session;
            }
            catch (InvalidCastException)
            {
                throw new WebRequestException(ResponseStatus.Unauthorized, "No valid session");
            }
        }

        public static T1 CheckType<T1>(WebSessionBase session) where T1 : WebSessionBase
        {
            return CastTo<T1>(session);
        }

        public U CastTo<U>() where U : WebSessionBase
        {
            return CastTo<U>(this);
        }

        public string ID { get; private set; }

        public Lang Language { get; set; }

        internal WebRequest Request { get; private set; }

        public bool Authorized { get; private set; }


        public DateTime LastAction
        {
            get { return lastAction; }
            set
            {
                // The stamp only moves forward, so an older time assigned later is ignored and
                // cannot make the session expire sooner.
                if (value > lastAction)
                {
                    lastAction = value;
                }
            }
        }

        public string ExecUser { get; private set; }

        public string ExecUserFullname { get; private set; }

        public OID ExecUserOid { get; private set; }

        public string RemoteAddress
        {
            get { return remoteAddress; }
            private set { remoteAddress = value; }
        }


        public JObject DoLogin(string auth, string remember)
        {
            bool showResetLink = false;
            int failCount = 0;
            string failReason = null;
            if (!string.IsNullOrEmpty(auth))
            {
                // auth is Base64. Its decoded text loses its first and last character, and the
                // rest is Base64-decoded again. The result starts with a two-digit user name
                // length, then the name, then the password: "05alicepw" gives length 5, user
                // "alice" and pass "pw".
                string hash = WebTools.DecodeBase64(auth);
                string encodedParts = WebTools.DecodeBase64(hash.Substring(1, hash.Length - 2));
                int userNameLength = 0;
                // If the first two characters are not a number, the length stays 0 and the login
                // falls through to the error response.
                int.TryParse(encodedParts.Substring(0, 2), out userNameLength);
                bool rememberUser = false;
                if (userNameLength > 0 && encodedParts.Length > userNameLength)
                {
                    string user = encodedParts.Substring(2, userNameLength);
                    string pass = encodedParts.Substring(userNameLength + 2);
                    if (!string.IsNullOrEmpty(remember))
                    {
                        // Only the exact lowercase string "true" turns remember on.
                        rememberUser = remember.Equals("true");
                    }
                    Authorized = AuthenticateUser(user, pass, rememberUser, out failCount, out failReason);
                    if (Authorized)
                    {
                        if (DataBase.EventLogFactory.HasErrorEventLog())
                        {
                            Config.ShowDashboardError = true;  // ShowDashboardError muss erst nach der Authentifizierung in die Session gesetzt werden
                        }
                        JObject responseLoginOk = new JObject
                        {
                            { "sid", ID }
                        };
                        return responseLoginOk;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(user))  // Vergleich *nach* AuthenticateUser() und negativem Ergebnis
                        {
                            // The name is tried as a name or alias first, and as a mail address
                            // only if that finds nothing; the reset button is offered only for an
                            // existing user with an internal login.
                            IUser presumedUser = DataBase.UserFactory.FindByNameOrAlias(user, true) ?? DataBase.UserFactory.FindByMailAddress(user);
                            if (presumedUser != null)
                            {
                                if (presumedUser.Login.Type == LoginType.Internal)
                                {
                                    showResetLink = true;
                                }
                            }
                        }
                    }

                }
            }

            // Reached on every failed path, including an empty auth string or a bad length prefix,
            // so the session is left logged out.
            Authorized = false;
            SetExecUser(string.Empty);

            JObject responseLoginError;
            // From the second recorded failure on, the count is added to the message and also sent
            // on its own in login_error_message; below that, the fail reason, if any, is appended
            // in brackets.
            if (failCount >= 2)
            {
                responseLoginError = WebTools.CreateErrorJson(Text.GetText("login.error.wrong.pass") + "<br>" + string.Format(Text.GetText("login.error.wrong.pass_failcount"), failCount));
                responseLoginError.Add("login_error_message", string.Format(Text.GetText("login.error.wrong.pass_failcount"), failCount));
            }
            else
            {
                responseLoginError = WebTools.CreateErrorJson(Text.GetText("login.error.wrong.pass") + (failReason == null ? "" : " (" + failReason + ")"));
            }

            if (showResetLink)
            {
                responseLoginError.Add("show_reset_password_request_button", true);
            }
            return responseLoginError;
        }

        public JObject DoFirstLogin(string oneTimePassword, string password1, string password2)
        {
            // The session is logged out before any check, so every early error return leaves it
            // unauthorized.
            Authorized = false;
            SetExecUser(string.Empty);

            if (string.IsNullOrEmpty(CloudManager.StartupInfo.Uid))
            {
                return WebTools.CreateErrorJson(Text.GetText("login.first.uid.error"));
            }
            if (password1 != password2 || password1.Length < 8)
            {
                return WebTools.CreateErrorJson(Text.GetText("login.first.password_1_2.error"));
            }

            int failCount;
            string failReason;

            // The one-time password is checked only when one is configured. On this and the later
            // error returns, AuthenticateUser is called with empty credentials and its result is
            // discarded.
            if (!string.IsNullOrEmpty(Config.OneTimePassword) && oneTimePassword != Config.OneTimePassword)
            {
                AuthenticateUser(string.Empty, string.Empty, false, out failCount, out failReason);
                return WebTools.CreateErrorJson(Text.GetText("login.error.wrong.pass"));
            }
            string uid = CloudManager.StartupInfo.Uid;
            // On a small-business host, a non-empty static uid other than "bririTo.system"
            // replaces the startup uid before the cloud update.
            if (CloudManager.StartupInfo.IsSmallBusinessHost && !string.IsNullOrEmpty(SmallBusiness.StaticUid) && SmallBusiness.StaticUid != "bririTo.system")
            {
                uid = SmallBusiness.StaticUid;
            }
            CloudManager.UpdateStartupInfo(true, uid, oneTimePassword);
            // When the uid in use differs from the startup uid, the error is read from that uid's
            // entry in SmallBusinessDatas, and a missing entry counts as an error with empty text;
            // otherwise the general startup error is checked.
            if (CloudManager.StartupInfo.IsSmallBusinessHost && uid != CloudManager.StartupInfo.Uid)
            {
                StartupInfoData smallBusiness = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(sb => uid == sb.Uid);
                if (smallBusiness == null || !string.IsNullOrEmpty(smallBusiness.Error))
                {
                    AuthenticateUser(string.Empty, string.Empty, false, out failCount, out failReason);
                    return WebTools.CreateErrorJson("CloudManager: " + (smallBusiness == null ? string.Empty : smallBusiness.Error));
                }
            }
            else if (!string.IsNullOrEmpty(CloudManager.StartupInfo.Error))
            {
                AuthenticateUser(string.Empty, string.Empty, false, out failCount, out failReason);
                return WebTools.CreateErrorJson("CloudManager: " + CloudManager.StartupInfo.Error);
            }
            // The new admin password and the one-time password are stored in Config only after the
            // cloud checks pass, and the admin is then authenticated with them.
            Config.AdminPassword = password1;
            Config.OneTimePassword = oneTimePassword;
            Authorized = AuthenticateUser(Config.AdminName, Config.AdminPassword, false, out failCount, out failReason);
            if (Authorized)
            {
                if (DataBase.EventLogFactory.HasErrorEventLog())
                {
                    Config.ShowDashboardError = true;  // ShowDashboardError muss erst nach der Authentifizierung in die Session gesetzt werden
                }
                JObject responseLoginOk = new JObject
                {
                    { "sid", ID }
                };
                return responseLoginOk;
            }
            return WebTools.CreateErrorJson(Text.GetText("login.error.wrong.pass"));
        }


        /// <summary>
        /// A null or empty name becomes an empty string and a missing full name falls back to that
        /// name, so neither property is ever null; the oid is stored as given.
        /// </summary>
        public void SetExecUser(string name, string fullname = null, OID userOid = null)
        {
            ExecUser = string.IsNullOrEmpty(name) ? string.Empty : name;
            ExecUserFullname = string.IsNullOrEmpty(fullname) ? ExecUser : fullname;
            ExecUserOid = userOid;
        }

    } // WebSession
}
