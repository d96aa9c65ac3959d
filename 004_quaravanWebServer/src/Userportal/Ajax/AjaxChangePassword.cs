/*
 * Completes a password reset from the portal. The user is found by the reset token, both Base64
 * encoded entries must be non-empty and equal, and the password is then set on the user's login.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.Userportal.Ajax
{
    class AjaxChangePassword
    {
        public JObject DoChangePassword(WebSessionBase sessionBase, WebRequestArguments args)
        {
            string token = args.GetStringValue("token");
            string newPassword = WebTools.DecodeBase64(args.GetStringValue("new_password"));
            string newPasswordConfirm = WebTools.DecodeBase64(args.GetStringValue("new_password_confirm"));
            // The lookup runs first, but a missing token or user is reported only after the empty
            // and mismatch checks, so those errors take precedence.
            IUser user = UserFactory.GetOneForPasswordResetToken(token);

            if (string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(newPasswordConfirm))
            {
                return WebTools.CreateErrorJson(Text.GetText("userportal.reset.password.error.empty"));
            }

            if (!newPassword.Equals(newPasswordConfirm))
            {
                return WebTools.CreateErrorJson(Text.GetText("userportal.reset.password.error.not.match"));
            }

            if (string.IsNullOrEmpty(token) || user == null)
            {
                return WebTools.CreateErrorJson(Text.GetText("userportal.reset.password.error.invalid.token"));
            }

            // if all check pass, change password
            user.Login.Password = newPassword;

            // The success text is fixed English, unlike the localized error messages.
            return WebTools.CreateSuccessJson("Password successfully changed.");
        }
    }
}
