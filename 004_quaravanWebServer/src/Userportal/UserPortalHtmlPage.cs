/*
 * Builds the user portal page for one session. It looks up the session's user once and derives the
 * menu permissions from that user's accounting type, login type and popup setting. It fills the
 * USER.NAME template parameter with the full name, falling back to the login name and then to an
 * empty string.
 */
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Permissions;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;

namespace quaravan.WebServer.Userportal
{
	internal class UserPortalHtmlPage : HtmlPage
	{
		private Core.DB.IUser user;
		private UserportalHtmlPermissions htmlPermissions;

		internal UserPortalHtmlPage(Lang language, UserPortalSession session)
			: base(language)
		{
			user = Core.DB.DataBase.UserFactory.FindByOID(session.UserOid);
			// A missing user gets accounting type None, no internal login, and the popup flag set,
			// because a null user counts as having a popup.
			htmlPermissions = new UserportalHtmlPermissions(user?.AccountingType ?? UserAccType.None, user != null && user.Login.Type == LoginType.Internal, user == null || user.PopupType != PopupType.None);

			if (user == null)
			{
				AddIndexParam("USER.NAME", string.Empty);
				return;
			}
			string userDisplayName = !string.IsNullOrEmpty(user.Fullname) ? user.Fullname : (!string.IsNullOrEmpty(user.Name) ? user.Name : string.Empty);
			AddIndexParam("USER.NAME", userDisplayName);
		}

		internal override string MainDirectory
		{
			get { return Core.App.Application.UserPortalDirectory; }
		}

		internal override string HtmlDirectory
		{
			get { return @"html\"; }
		}

		internal override string LoginPageTitle
		{
			get { return "userportal.login.page.title"; }
		}

		internal override HtmlPermissionsBase HtmlPermissions
		{
			get
			{
				return htmlPermissions;
			}
		}
	}
}
