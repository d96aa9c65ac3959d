/*
 * Handles the code a user follows from an email: it finds the user by the email and code pair and
 * reports the outcome as HTML notification text through a `ref` parameter. An inactive user
 * flagged `ReadyToRemove` is completing a new registration and gets activated. An already active
 * user is confirming an extra address, which is added to their emails. In both cases the code is
 * checked against the user's stored authentication entries, and the pending entry is removed after
 * success.
 */
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.App;
using System.Collections.Generic;

namespace quaravan.Core.Auth
{
    class EmailUserAuthentication
    {
        /// <summary>
        /// `htmlNotification` is set on every path that returns early. An inactive user whose
        /// `ReadyToRemove` flag is false matches neither branch, so the text passed in is left
        /// unchanged.
        /// </summary>
        public static void EmailAuthnnticateRequest(string email, string code, string host, ref string htmlNotification)
        {
            IUser user = UserFactory.FindByAuthenticationData(email, code);

            if(user == null)
            {
                htmlNotification = Text.GetText("userportal.notification.user.not.found", Config.Language);
                return;
            }

            // new user register
            if(!user.IsActivated && user.ReadyToRemove )
            {
                if (ValidateEmailCode(email, code, ref user))
                {
                    RegistarteUser(email, ref user);

                    // The scheme follows `Config.UserportalUseSSL`. The quoted address fills the
                    // {0} placeholder of the localized success text.
                    string adress = (Config.UserportalUseSSL ? @"https://" : @"http://") + host;
                    user.ReadyToRemove = false;


                    htmlNotification = string.Format(quaravan.Core.Misc.Text.GetText("userportal.notification.registration.succeeded", Config.Language), ("\"" + adress + "\""));
                    return;
                }
                else
                {
                    htmlNotification = Text.GetText("userportal.notification.registration.failed", Config.Language);
                    return;
                }
            }
            // new email registration
            else if(user.IsActivated)
            {
                if(ValidateEmailCode(email, code, ref user ))
                {
                    AssignEmailToUser(email, ref user);
                    htmlNotification = Text.GetText("userportal.notification.email.add.succeded", Config.Language);
                    return;
                }
                else
                {
                    htmlNotification = Text.GetText("userportal.notification.email.add.failed", Config.Language);
                    return;
                }
            }

            if(user.ReadyToRemove)
            {
                user.ReadyToRemove = false;
                Logger.System().Warning("User is activated bur ready to delete was true.");
            }
        }

        private static void RegistarteUser(string email, ref IUser user)
        {
            user.IsActivated = true;
            user.ReadyToRemove = false;

            try
            {
                // If removing the pending entry fails, only a log line is written; the
                // registration still counts as successful.
                user.RemoveEmailForAuthentification(email);
            }
            catch (System.Exception e)
            {
                Logger.System().Error("E-Mail for registration colud not be removed. Message: " + e);
            }
        }

        private static void AssignEmailToUser(string email, ref IUser user)
        {
            List<string> lEmail = new List<string>();
            lEmail.Add(email);
            user.AddEmails(lEmail);
            try
            {
                // As with registration, a failed removal is only logged, and the email has already
                // been added to the user.
                user.RemoveEmailForAuthentification(email);
            }
            catch(System.Exception e)
            {
                Logger.System().Error("E-Mail for authentification colud not be removed. Message: " + e);
            }
        }

        /// <summary>
        /// Scans the user's authentication entries for one whose `Email` and `Guid` both equal the
        /// given values exactly, using ordinal string equality. An empty list or no match returns
        /// false.
        /// </summary>
        private static bool ValidateEmailCode(string email, string code, ref IUser user)
        {
            IList<IAuthentificationData> lAuthentificationData = user.AuthenticationData;
            foreach (IAuthentificationData sAuthentificationData in lAuthentificationData)
            {
                if (sAuthentificationData.Email == email && sAuthentificationData.Guid == code)
                {
                    return true;
                }
            }
            Logger.System().Error("User not found for registartion.");
            return false;
        }
    }
}
