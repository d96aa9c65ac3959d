/*
 * Authentication failures are modelled as a fixed set of shared exception instances, each holding
 * a short key string as its message. Because the constructor is private, callers can only throw or
 * compare these instances, and `GetTranslatedMessage` relies on that to tell them apart by
 * reference. It turns each known instance into localized text through `Misc.Text.GetText` for the
 * requested language. Instances that have no text key fall back to their raw message.
 */
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.Auth
{
    /// <summary>
    /// Sealed, with no public constructor, so every `AuthException` in the program is one of the
    /// static instances below, and a reference comparison is enough to identify one.
    /// </summary>
    public sealed class AuthException: Exception
    {
        /// <summary>
        /// Each instance's message is the plain key passed here, and that message is what
        /// `GetTranslatedMessage` returns when no translation branch matches.
        /// </summary>
        public static AuthException UserNotFound = new AuthException("UserNotFound");
        public static AuthException WrongPassword = new AuthException("WrongPassword");
        public static AuthException PasswordExpired = new AuthException("PasswordExpired");
        public static AuthException CredentialsWrong = new AuthException("CredentialsWrong");
        public static AuthException UserNotAllowed = new AuthException("UserNotAllowed");
        public static AuthException NotAllowedToAddToDB = new AuthException("NotAllowedToAddToDB");
        public static AuthException CardNotFound = new AuthException("CardNotFound");
        public static AuthException PinNotFound = new AuthException("PinNotFound");
        public static AuthException DomainUserNotValid = new AuthException("DomainUserNotValid");
        public static AuthException DomainUserNotEnabled = new AuthException("DomainUserNotEnabled");
        public static AuthException DomainUserIsAccountLockedOut = new AuthException("DomainUserIsAccountLockedOut");
        public static AuthException DomainUserIsExpired = new AuthException("DomainUserIsExpired");
        public static AuthException UsernameEmpty = new AuthException("UsernameEmpty");
        public static AuthException PinEmpty = new AuthException("PinEmpty");
        /// <summary>
        /// The message text differs from the field name. An untranslated fallback would show
        /// "SingletonSessionAlreadyExists", but this instance has its own translation branch.
        /// </summary>
        public static AuthException SingletonSession = new AuthException("SingletonSessionAlreadyExists");
        public static readonly AuthException AuthServerUnreachable = new AuthException("AuthServerUnreachable");
        public static AuthException MfaError = new AuthException("MFA_Error");
        public static AuthException InternalError = new AuthException("InternalError");

        /// <summary>
        /// Private, so no new instances can appear that the reference checks in
        /// `GetTranslatedMessage` would fail to recognize.
        /// </summary>
        private AuthException(string message) : base(message) { }

        /// <summary>
        /// Walks the if/else chain and compares this instance by reference against each known
        /// field, returning the text for the matching key in `lang`. For example, throwing
        /// `WrongPassword` yields the text for "ewb.auth.wrong_password". `NotAllowedToAddToDB`,
        /// `MfaError` and `InternalError` have no branch, so they reach the else and return their
        /// raw message, such as "MFA_Error".
        /// </summary>
        public string GetTranslatedMessage(Lang lang)
        {
            if (this == UserNotFound)
            {
                return Misc.Text.GetText("ewb.auth.user_not_found", lang);
            }
            else if (this == WrongPassword)
            {
                return Misc.Text.GetText("ewb.auth.wrong_password", lang);
            }
            else if (this == CredentialsWrong)
            {
                return Misc.Text.GetText("ewb.auth.credentials_wrong", lang);
            }
            else if (this == UserNotAllowed)
            {
                return Misc.Text.GetText("ewb.auth.user_not_allowed", lang);
            }
            else if (this == CardNotFound)
            {
                return Misc.Text.GetText("ewb.auth.card_not_found", lang);
            }
            else if (this == PinNotFound)
            {
                return Misc.Text.GetText("ewb.auth.pin_not_found", lang);
            }
            else if (this == DomainUserNotValid)
            {
                return Misc.Text.GetText("ewb.auth.domain_user_not_valid", lang);
            }
            else if (this == DomainUserNotEnabled)
            {
                return Misc.Text.GetText("ewb.auth.domain_user_not_enabled", lang);
            }
            else if (this == DomainUserIsAccountLockedOut)
            {
                return Misc.Text.GetText("ewb.auth.domain_user_account_locked", lang);
            }
            else if (this == DomainUserIsExpired)
            {
                return Misc.Text.GetText("ewb.auth.domain_user_expired", lang);
            }
            else if (this == UsernameEmpty)
            {
                return Misc.Text.GetText("ewb.auth.input.empty.username", lang);
            }
            else if (this == PinEmpty)
            {
                return Misc.Text.GetText("ewb.auth.input.empty.pin", lang);
            }
            else if (this == SingletonSession)
            {
                return Misc.Text.GetText("ewb.auth.session_already_exists", lang);
            }
            else if(this == AuthServerUnreachable)
            {
                return Misc.Text.GetText("ewb.auth.auth_server_unreachable", lang);
            }
            else if (this == PasswordExpired)
            {
                return Misc.Text.GetText("ewb.auth.password_expired", lang);
            }
            else
            {
                // Lets embed the original message for unknown error
                return Message;
            }
        }
    }
}
