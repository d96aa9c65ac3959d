/*
 * Answers the user portal's AJAX queries with JSON objects. The request-only overload turns the
 * caller's address into a host name. The session overload first checks the licence. It then
 * handles registration, self-enrollment and password change before any user lookup, so those work
 * without a known user. Every other query needs the session's user to exist; that user's language
 * is copied into the session. The query's prefix picks a page handler, built with the user and
 * language, and the full query name picks the method on it.
 */
using quaravan.WebServer.Html;
using quaravan.WebServer.Log;
using quaravan.WebServer.Userportal.Ajax;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Session;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using System.Net;
using System.Net.Sockets;
using quaravan.WebServer.Web.Misc;
using quaravan.Core.Misc;
using CSProduct = quaravan.ToolBox.Misc.CSProduct;
using WebRequest = quaravan.WebServer.Web.Request.WebRequest;

namespace quaravan.WebServer.Userportal
{
	internal sealed class UserPortalAjaxRouter : AjaxRouterBase
	{
		/// <summary>
		/// Does a reverse DNS lookup of the caller's address. A SocketException is swallowed, so a
		/// failed lookup returns an empty object rather than an error. On success the host gets two
		/// leading backslashes: host "pc42" is sent as the value \\pc42.
		/// </summary>
		internal override JObject GetResponseForQuery(string query, WebRequest request)
		{
			JObject retval = new JObject();
			string host = null;
			try
			{
				host = Dns.GetHostEntry(request.RemoteAddress)?.HostName;
			}
			catch (SocketException)
			{
			}
			if (host != null)
				retval.Add("hostname", "\\\\" + host);
			return retval;
		}

		internal override JObject GetResponseForQuery(string query, WebSessionBase sessionBase, WebRequestArguments args, WebRequest request)
		{
			#region private
			JObject result = null;
			UserPortalSession session = sessionBase.CastTo<UserPortalSession>();

			// This licence gate runs before the DoUserportal cases, so even self-registration gets
			// the pro-only error on a non-Pro install of any other product.
			if (!Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS")
			{
				return WebTools.CreateProOnlyError();
			}

			// These three queries run before the user lookup, because the caller may not be logged
			// in yet. Any other DoUserportal name falls through to the lookup and ends with a null
			// result, since no prefix below matches it.
			if (query.StartsWith("DoUserportal"))
			{
				switch (query)
				{
					case "DoUserportalCreateUser":

						// When the config switch is off, the attempt is logged and the client gets
						// a localized error.
						if (Config.UserportalSelfRegistration)
						{
							AjaxLoginPage loginPage = new AjaxLoginPage();
							return loginPage.DoUserportalCreateUser(sessionBase, args);
						}
						Log.Logger.Management().Error("[Userportal] Self registration not active");
						return WebTools.CreateErrorJson(Core.Misc.Text.GetText("userportal.login.self.registration.inactive"));
					case "DoUserportalSelfEnrollment":
						AjaxLoginPage loginPageSelfEnrollment = new AjaxLoginPage();
						return loginPageSelfEnrollment.DoUserportalSelfEnrollment(sessionBase, args);
					case "DoUserportalChangePassword":
						AjaxChangePassword ajaxChangePassword = new AjaxChangePassword();
						return ajaxChangePassword.DoChangePassword(sessionBase, args);
				}
			}

			// The session's user OID must resolve to a user. Otherwise the error text uses the
			// configured language, because no user language is known.
			IUser user = DataBase.UserFactory.FindByOID(session.UserOid);
			if (user == null)
			{
				return WebTools.CreateErrorJson(Core.Misc.Text.GetText("userportal.general.error.user_unknown", Config.Language));
			}

			// The user's stored language overwrites the session's, so the handlers below and later
			// pages of this session use it.
			session.Language = user.Language;

			// Exactly one handler is constructed, per request, for the matching prefix. An unknown
			// name inside a known prefix, or an unknown prefix, leaves result null.
			if (query.StartsWith("Account"))
			{
				AjaxAccountPage accountPage = new AjaxAccountPage(user, session.Language);
				switch (query)
				{
					case "AccountGetSettings":
						result = accountPage.AccountGetSettings(args);
						break;
					case "AccountChangeSetting":
						result = accountPage.AccountChangeSetting(args, session);
						break;
				}
			}
			else if (query.StartsWith("Balance"))
			{
				AjaxBalancePage balancePage = new AjaxBalancePage(user, session.Language);
				switch (query)
				{
					case "BalanceGetValues":
						result = balancePage.BalanceGetValues(user);
						break;
					case "BalanceGetPayPalValues":
						result = balancePage.BalanceGetPayPalValues(user);
						break;
					case "BalanceGetToken":
						result = balancePage.BalanceGetToken();
						break;
					case "BalanceCharge":
						result = balancePage.BalanceCharge(user, args);
						break;
					case "BalanceCapturePayPalOrder":
						result = balancePage.BalanceCapturePayPalOrder(user, args);
						break;
				}
			}
			else if (query.StartsWith("PrintHistory"))
			{
				AjaxPrintHistoryPage historyPage = new AjaxPrintHistoryPage(user, session.Language);
				switch (query)
				{
					case "PrintHistoryGetHistory":
						result = historyPage.PrintHistoryGetHistory(args);
						break;
				}
			}
			else if (query.StartsWith("PrintJobs"))
			{
				AjaxPrintJobsPage jobsPage = new AjaxPrintJobsPage(user, session.Language);
				switch (query)
				{
					case "PrintJobsGetJobs":
						result = jobsPage.PrintJobsGetJobs(args);
						break;
					case "PrintJobsDoesHiddenJobExist":
						result = jobsPage.PrintJobsDoesHiddenJobExist(args);
						break;
					case "PrintJobsPrintJobs":
						result = jobsPage.PrintJobsPrintJobs(args);
						break;
					case "PrintJobsDeleteJobs":
						result = jobsPage.PrintJobsDeleteJobs(args);
						break;
					case "PrintJobsChangeUser":
						result = jobsPage.PrintJobsChangeUser(args);
						break;
					case "PrintJobsDeleteSelectedJobs":
						result = jobsPage.PrintJobsDeleteSelectedJobs(args);
						break;
					case "PrintJobsGetPrintJobPreview":
						result = jobsPage.PrintJobsGetPrintJobPreview(args);
						break;
					case "PrintJobsProjectSelectionDoSearch":
						result = jobsPage.DoSearchProject(args);
						break;
					case "PrintJobsProjectSelectionDoSelect":
						result = jobsPage.DoSelectProject(args);
						break;
					case "PrintJobsProjectSelectionAddProjectToFavorites":
						result = jobsPage.AddProjectToFavorites(args);
						break;
					case "PrintJobsProjectSelectionRemoveProjectFromFavorites":
						result = jobsPage.RemoveProjectFromFavorites(args);
						break;
				}
			}
			else if (query.StartsWith("Permissions"))
			{
				AjaxPermissionsPage permissionsPage = new AjaxPermissionsPage(user, session.Language);
				switch (query)
				{
					case "PermissionsGetAll":
						result = permissionsPage.PermissionsGetAll();
						break;
				}
			}
			else if (query.StartsWith("Upload"))
			{
				AjaxUploadPage uploadPage = new AjaxUploadPage(user, session.Language);
				switch (query)
				{
					case "UploadGetData":
						result = uploadPage.UploadGetData(args);
						break;
					case "UploadDoUpload":
						result = uploadPage.UploadDoUpload(args);
						break;
				}
			}
			else if (query.StartsWith("IppPrinters"))
			{
				AjaxIppPrintersPage ippPrintersPage = new AjaxIppPrintersPage(user, session.Language);
				switch (query)
				{
					case "IppPrintersGetPrinters":
						result = ippPrintersPage.GetIppPrinters(args);
						break;
					case "IppPrintersDownloadIppInstaller":
						result = ippPrintersPage.IppPrintersDownloadIppInstaller(args, session);
						break;
				}
			}
			else if (query.StartsWith("InstantPrint"))
			{
				AjaxInstantPrintPage instantPrintPage = new AjaxInstantPrintPage(user, session.Language);
				switch (query)
				{
					case "InstantPrintGetInstantPrintQueuesAndPrinters":
						result = instantPrintPage.GetInstantPrintQueuesAndPrinters(args);
						break;
					case "InstantPrintSetDevicesQueuesForUser":
						result = instantPrintPage.SetDevicesQueuesForUser(args);
						break;
				}
			}

			#endregion
			// This is null when no case matched.
			return result;
		}
	}
}
