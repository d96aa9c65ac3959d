/*
 * Serves the user portal's HTML pages and handles the Azure AD self-enrollment callback. The
 * constructor builds the page object and caches the session's user. GetHtmlForPage checks the
 * licence and the dark-mode cookie. For each page name it then checks the matching config switch,
 * and for some pages the user, before setting title, stylesheet and script parameters and
 * rendering the template into response.Message. The callback validates the state cookie, redeems
 * the code for tokens, finds or creates the user from the Graph profile, logs the session in and
 * replaces the cached user.
 */
using quaravan.WebServer.Html;
using quaravan.WebServer.Web;
using quaravan.Core.App;
using quaravan.WebServer.Web.Session;
using quaravan.WebServer.Web.Request;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;

namespace quaravan.WebServer.Userportal
{
	internal class UserPortalHtmlRouter : HtmlRouterBase
	{
		private UserPortalHtmlPage html;
		private IUser user;

		#region public
		public UserPortalHtmlRouter(UserPortalSession session)
		{
			// The session language is used when set; otherwise the configured default applies.
			html = new UserPortalHtmlPage(session.Language ?? Config.Language, session);
			// The cached user is used for the balance and popup checks and for the last-user
			// cookie. PerformSelfEnrollment replaces it after a new sign-in.
			user = DataBase.UserFactory.FindByOID(session.UserOid);
		}
		#endregion

		#region internal

		public override HtmlPage HtmlPage => html;

		public override void GetHtmlForPage(string pageName, WebSessionBase session, WebRequest request, ref WebResponse response)
		{
			// Without Pro, pages are served only for the two listed product editions. Every other
			// install gets the same BadRequest as an unknown page.
			if (!Installation.ProVersion && Application.CSProduct != CSProduct.First && Application.CSProduct != CSProduct.QueuePrinting)
			{
				response.Status = ResponseStatus.BadRequest;
				response.Message = "Unknown request";
				return;
			}

			html.AddIndexParam("DARK_MODE", HtmlPage.GetDarkModeFromCookie(request) ? "dark-mode" : "");

			#region private
			string lookAndFeelDirectory = LookAndFeelDirectory;
      switch (pageName)
			{
					case "print_history":
					html.AddIndexParam("PAGE.TITLE", "History");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/print_history.css");
					html.AddIndexParam("PAGE.JS", "js/print_history.min.js");
					response.Message = html.GetHtml(pageName, "print_history.html");
						return;
					case "print_jobs":
						// A page that is switched off answers exactly like an unknown page, so a
						// client cannot tell the two apart.
						if (!Config.UserportalEnablePrintJobList)
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Printjobs");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/print_jobs.css");
					html.AddIndexParam("PAGE.JS", "js/print_jobs.min.js");
					response.Message = html.GetHtml(pageName, "print_jobs.html");
						return;
					case "permissions":
						if (!Config.UserportalShowPermissionMenu)
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Permissions");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/permissions.css");
					html.AddIndexParam("PAGE.JS", "js/permissions.min.js");
					response.Message = html.GetHtml(pageName, "permissions.html");
						return;
					case "account":
					html.AddIndexParam("PAGE.TITLE", "Account");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/account.css");
					html.AddIndexParam("PAGE.JS", "js/account.min.js");
					response.Message = html.GetHtml(pageName, "account.html");
						return;
					case "balance":
						// Balance needs at least one payment provider enabled and a user whose
						// accounting type is Protocol or Balance. For example, a missing user, or
						// a Balance user with both providers off, gets BadRequest.
						if ((!Config.BraintreeEnabled && !Config.PayPalEnabled) ||
							user == null || (user.AccountingType != UserAccType.Protocol && user.AccountingType != UserAccType.Balance))
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Balance");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/balance.css");
					html.AddIndexParam("PAGE.JS", "js/balance.min.js");
					response.Message = html.GetHtml(pageName, "balance.html");
						return;
					case "upload":
						if (!Config.UserportalAllowUpload)
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Upload");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/upload.css");
					html.AddIndexParam("PAGE.JS", "js/upload.min.js");
					response.Message = html.GetHtml(pageName, "upload.html");
						return;
					case "instant_print":
						if (!Config.UserportalAllowInstantPrint)
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Instant Print");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/instant_print.css");
					html.AddIndexParam("PAGE.JS", "js/instant_print.min.js");
					response.Message = html.GetHtml(pageName, "instant_print.html");
						return;
					case "ipp_printers":
						// Both the config switch and at least one personalizable IPP queue are
						// required.
						if (!Config.UserportalShowPersonalizedIppUrls || !DataBase.QueueFactory.HasPersonalizableIppQueues)
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Printers");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/ipp_printers.css");
					html.AddIndexParam("PAGE.JS", "js/ipp_printers.min.js");
					response.Message = html.GetHtml(pageName, "ipp_printers.html");
						return;
					case "web_popup_client_with_login":
						// A missing user passes the user part of this test, so for such sessions
						// only the config switch decides. A known user must have a popup type
						// other than None.
						if (!Config.PopupActivatedUserPortal || (user != null && user.PopupType == PopupType.None))
						{
							response.Status = ResponseStatus.BadRequest;
							response.Message = "Unknown request";
							return;
						}
					html.AddIndexParam("PAGE.TITLE", "Web Popup Client");
					html.AddIndexParam("PAGE.CSS", lookAndFeelDirectory + "/web_popup_client_with_login.css");
					html.AddIndexParam("PAGE.JS", "");
					// The bool's ToString form is passed; the check above means it is always
					// "True" here.
					html.AddIndexParam("POPUP.ENABLED", Config.PopupActivatedUserPortal.ToString());
					response.Message = html.GetHtml(pageName, "web_popup_client_with_login.html");
						return;
					case "authentication":
					{
						// Email confirmation link: the email and code from the query string go to
						// EmailAuthnnticateRequest, which writes the message to show into
						// retMessage. That message is rendered as a notification page.
						string email = request.Parameters.GetStringValue("email");
						string receivedMailCode = request.Parameters.GetStringValue("code");
						string retMessage = null;
						string title = Text.GetText("userportal.authentication.page.title");
						EmailUserAuthentication.EmailAuthnnticateRequest(email, receivedMailCode, request.Headers.Host, ref retMessage);
						response.Message = HtmlPage.GetNotificationHtml(lookAndFeelDirectory, pro, title, retMessage);
						break;
					}
				case UserPortalHtmlRouter.SelfEnrollmentCallbackPage:
				{
					string title = "bririTo - Microsoft login";
					// A failed enrollment is still answered with a notification page carrying the
					// localized failure text; the status is not set to BadRequest.
					if (!PerformSelfEnrollment(request, session))
					{
						response.Message = HtmlPage.GetNotificationHtml(lookAndFeelDirectory, pro, title, Text.GetText("userportal.login.account.self_enrollment.failed", session.Language ?? Config.Language));
						return;
					}
					// The user here is whatever the field holds. That is the newly enrolled user
					// after a fresh sign-in, or the constructor's lookup when the session was
					// already authorized.
					response.SetCookie("ulmbvl2czV2c", session.ID, true);
					response.SetCookie("authorized", "true", false);
					response.SetCookie("login.last.user", user.Name, false);
					// The success text links to the account page, and an inline script redirects
					// there after 3000 ms.
					response.Message = HtmlPage.GetNotificationHtml(lookAndFeelDirectory, pro, title, Text.GetText("userportal.login.account.self_enrollment.succeeded", session.Language ?? Config.Language) + " <a href=\"/?page=account\">here</a>.<script>setTimeout(function () { window.location = '/?page=account' }, 3000)</script>");
					break;
				}
				// Nothing is written for the login page here; the response is left as it came in.
				case "login":
					break;
					default:
					response.Status = ResponseStatus.BadRequest;
					response.Message = "Unknown request";
						break;
			}
			#endregion
		}

		#endregion


		public const string SelfEnrollmentCallbackPage = "self_enrollment_callback";
		public static string SelfEnrollmentRedirectUri
		{
			get
			{
				string baseUrl;
				if (Config.AzureMode)
				{
					baseUrl = ApplicationInfo.Azure.UserPortalUrl;
				}
				else
				{
					baseUrl = UserportalWebServer.GetInstance().UseSSL ? "https://" : "http://";
					baseUrl += "localhost";
					baseUrl += ":" + Config.HttpPortUserPortal;
				}
				return baseUrl + "/?page=" + SelfEnrollmentCallbackPage;
			}
		}

		/// <summary>
		/// An already authorized session returns true at once, so repeated callbacks do not sign in
		/// again. Every failure below is logged and returns false, leaving the session
		/// unauthenticated.
		/// </summary>
		protected bool PerformSelfEnrollment(WebRequest request, WebSessionBase session)
		{
			if (session.Authorized)
			{
				return true;
			}

			WebRequestArguments args = request.Parameters;

			// A denied or failed sign-in arrives as error and error_description instead of a code.
			string error = args.GetString("error");
			if (!string.IsNullOrEmpty(error))
			{
				Logger.System().Error("Error while performing self enrollment: " + error + ". Error description: " + args.GetString("error_description"));
				return false;
			}

			// state carries the OID of the domain the sign-in was started for and a random part; it
			// must equal the cookie set for the browser that started the sign-in.
			string state = args.GetString("state");
			IDomain domain = null;
			// Only the text before the first dot is parsed as an OID. A missing cookie, a
			// differing value or an unknown OID all leave domain null.
			if (request.Headers.Cookie.ContainsKey("selfEnrollmentState") && request.Headers.Cookie["selfEnrollmentState"] == state)
			{
				domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(state.Split('.')[0]));
			}
			if (domain == null)
			{
				// Cross-site request forgery, ignore
				Logger.System().Error("Error while performing self enrollment. State doesn't match domain. Possible cross-site request forgery attack.");
				return false;
			}

			string code = args.GetString("code");
			// The code is exchanged using the same redirect URI. Both tokens are required, and the
			// refresh token is stored on the user below.
			AzureAdSelfEnrollment.TokenData tokens = AzureAdSelfEnrollment.RedeemCodeForToken(domain, code, SelfEnrollmentRedirectUri);
			if (tokens == null)
			{
				Logger.System().Error("Token is empty");
				return false;
			}
			if (string.IsNullOrEmpty(tokens.AccessToken) || string.IsNullOrEmpty(tokens.RefreshToken))
			{
				Logger.System().Error("One or both tokens are empty");
				return false;
			}

			// The access token is used to fetch the profile. Display name and UPN are mandatory,
			// while email may be empty.
			AzureAdSelfEnrollment.GraphUser graphUser = AzureAdSelfEnrollment.GetGraphUser(tokens.AccessToken);
			if (graphUser == null)
			{
				Logger.System().Error("graphUser is null");
				return false;
			}
			if (string.IsNullOrEmpty(graphUser.DisplayName) || string.IsNullOrEmpty(graphUser.Upn))
			{
				Logger.System().Error("Incomplete {0} - Display name: {1}; UPN: {2}; Email: {3}", nameof(graphUser), graphUser.DisplayName, graphUser.Upn, graphUser.Email);
				return false;
			}

			// Lookup order is the UPN as name, alias or UPN; then the email the same way; then the
			// email as a mail address. The first hit is reused, so an existing account is not
			// duplicated.
			IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(graphUser.Upn) ?? DataBase.UserFactory.FindByNameOrAliasOrUpn(graphUser.Email) ?? DataBase.UserFactory.FindByMailAddress(graphUser.Email);
			if (user == null)
			{
				string name;
				// A new user is named by email only when an email exists and the config prefers
				// it; otherwise by UPN.
				if (!string.IsNullOrEmpty(graphUser.Email) && Config.SelfEnrollmentPreferEmailThanUpnForName)
				{
					name = graphUser.Email;
				}
				else
				{
					name = graphUser.Upn;
				}
				user = AzureAdSelfEnrollment.CreateUser(domain, name, graphUser.Upn, graphUser.DisplayName, graphUser.Email);
				user.RefreshToken = tokens.RefreshToken;
			}
			else
			{
				// An existing user's data is refreshed from the Graph profile. In both branches
				// the new refresh token replaces the stored one.
				AzureAdSelfEnrollment.UpdateUserInfo(user, graphUser, domain);
				user.RefreshToken = tokens.RefreshToken;
			}

			// Builds the login string that DoLogin takes. The name length is padded to at least
			// two digits, followed by the name and PIN; this is Base64-encoded, wrapped in dashes
			// and encoded again. For example, name "anna" starts as "04anna", and a 123-character
			// name keeps "123".
			string userNameLengthEncoded = user.Name.Length.ToString();
			if (userNameLengthEncoded.Length == 1)
				userNameLengthEncoded = "0" + userNameLengthEncoded;

			string username = quaravan.WebServer.Web.Misc.WebTools.EncodeBase64("-" + quaravan.WebServer.Web.Misc.WebTools.EncodeBase64(userNameLengthEncoded + user.Name + user.Pin) + "-");
			// "true" is passed as the second argument. Success is read back from
			// session.Authorized, since DoLogin returns nothing.
			session.DoLogin(username, bool.TrueString.ToLower());
			if (!session.Authorized)
			{
				Logger.General().Error(user.Name, "Internal auth problem (should be fixed)");
				return false;
			}

			// Replacing the cached user lets the callback page set the last-user cookie from the
			// enrolled account.
			this.user = user;
			return true;
		}
	}
}
