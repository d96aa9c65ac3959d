/*
 * Handles a user portal request to reset a password: it looks up the account named in the "user"
 * argument and, for an internal login, creates a random token, assigns it to the login and mails a
 * reset link on a background thread. GetResponse builds the link through BuildPasswordResetUrl and
 * returns the same success JSON whether or not a mail is queued.
 */
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Web.Misc;
using System;
using System.Threading;
using quaravan.Core.App;
using System.Security.Cryptography;

namespace quaravan.WebServer.Userportal
{
    class UserPortalResetPasswordRequest
    {
        /// <summary>
        /// Supplied by the caller; GetResponse reads only the "user" value from args.
        /// </summary>
        WebRequestArguments args;
        WebRequest request;

        public UserPortalResetPasswordRequest(WebRequestArguments args, WebRequest request)
        {
            this.args = args;
            this.request = request;
        }

        public JObject GetResponse()
        {
            string resetUrl;

            string userNameOrEmail = args.GetString("user");

            IUser user = DataBase.UserFactory.FindByNameOrAlias(userNameOrEmail, true);

            string toMail = "";
            string subject = Config.EmailSubject;
            string message = Text.GetText("notification.userportal.reset_passwort");
            // No mail is queued when the name matches no user or the login is not internal; the
            // method still falls through to the same success reply.
            if (!(user is null) && user.Login.Type == ToolBox.Misc.LoginType.Internal)
            {
                /*Process mail-messages in another thread*/
                toMail = user.PrimaryEmail;
                // The token is 32 random bytes from RNGCryptoServiceProvider, Base64-encoded (44
                // characters) with the recipient's email appended, then passed through
                // WebTools.DecodeSha256; the same result is stored on the login and embedded in
                // the reset URL.
                byte[] randomBytes = new byte[32];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    rng.GetBytes(randomBytes);
                }
                string token = WebTools.DecodeSha256(Convert.ToBase64String(randomBytes) + toMail);
                user.Login.CurrentResetPasswordRequestToken = token;

                resetUrl = BuildPasswordResetUrl(token);

                // Template lookup and SMTP run on a new thread so the response returns at once;
                // the lambda overwrites the captured message and subject locals.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_userportal_reset_password);
                        // An enabled template supplies both the subject and the HTML body, with
                        // its placeholders filled. Otherwise the localized text is formatted with
                        // {0} as the full name and {1} as the reset URL, and the configured footer
                        // is appended.
                        if (!(mailTemplate is null) && mailTemplate.IsEnabled)
                        {
                            message = mailTemplate.HtmlData;
                            message = Notification.ReplaceAllPlaceholders(message, user);
                            message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.PasswordResetUrl, resetUrl);
                            subject = mailTemplate.Subject;
                        }
                        else
                        {
                            string footer = "<br/><br/>" + Config.EmailFooter;
                            message = string.Format(message, user.Fullname, resetUrl) + footer;
                        }

                        // Applied after both branches, turning the &apos; and &quot; entities back
                        // into literal quote characters before sending.
                        message = message.Replace("&apos;", "'").Replace("&quot;", "\"");

                        Smtp mail = new Smtp();

                        mail.SendEmail(Config.EmailFrom, subject, message, new string[] { toMail });
                    }
                    catch { }
                });
                t.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread(nameof(GetResponse));
                t.Start();
            }

            return WebTools.CreateSuccessJson(Text.GetText("userportal.login.reset.password.request.mail.sent"));
        }

        private string BuildPasswordResetUrl(string token)
        {
            // check cloud mode azure
            if (Config.AzureMode)
            {
                // Azure mode uses the configured portal URL as is, skipping the scheme, host and
                // port logic below.
                return ApplicationInfo.Azure.UserPortalUrl + "/?page=password_reset&token=" + token;
            }

            // local mode
            string url = Config.UserportalUseSSL ? "https://" : "http://";
            string ip = String.IsNullOrEmpty(Config.IpAddressExternal) ? Config.IpAddress : Config.IpAddressExternal;
            int port = Config.HttpPortUserPortal;

            return string.Format("{0}{1}:{2}/?page=password_reset&token={3}", url, ip, port, token);
        }
    }
}
