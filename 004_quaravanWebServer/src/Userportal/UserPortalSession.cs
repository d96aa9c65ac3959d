/*
 * Holds the login state of one user portal session: the authenticated user's OID and the session
 * timeout. AuthenticateUser checks the name and password. On success it records the user's OID and
 * language, picks the timeout and registers the executing user. An AuthException becomes a false
 * result with its message in failReason; failCount is left at 0.
 */
using System;
using quaravan.Core.DB;
using quaravan.WebServer.Web.Session;
using quaravan.Core.Auth;
using quaravan.Core.App;
using quaravan.WebServer.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Userportal
{
	internal class UserPortalSession : WebSessionBase
	{
		#region private
		private OID userOid;
		private TimeSpan timeout;
		#endregion

		#region public
		public OID UserOid => userOid;

		public UserPortalSession(string id, string address) : base(id, address)
		{
		}

		#region abstract implementation

		public override bool AuthenticateUser(string name, string pass, bool remember, out int failCount, out string failReason)
		{
			failCount = 0;
			failReason = null;

			try {
				IUser user = new Authentication().AuthenticateByNameAndPass(name, pass);

				bool result = user != null;
				if (user != null)
				{
					userOid = user.Oid;
					Language = user.Language;
					if (remember)
					{
						// "Remember me" sessions last 14 days. Otherwise the configured value is
						// read as minutes, so 30 gives a 30-minute timeout.
						Timeout = new TimeSpan(14, 0, 0, 0);
					}
					else
					{
						Timeout = new TimeSpan(0, Config.UserportalSessionTimeout, 0);
					}
					SetExecUser(user.Name, user.Fullname, user.Oid);
					if (Config.ServerAnalyserIsActive)
					{
						// The login counter is bumped only while the server analyser is active.
						ToolBox.Misc.ServerAnalyser.GetInstance().UserPortalLogins++;
					}
				}

				return result;
			}
			catch (AuthException e)
			{
				failReason = e.Message;
				return false;
			}
		}

		public override TimeSpan Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		#endregion

		#endregion
	}
}
