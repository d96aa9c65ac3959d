/*
 * Resolves a login attempt to an IUser and can update a user's card ID or PIN in the directory the
 * user comes from; a login attempt is a name with a password, a name alone, a PIN or a card
 * number. Each AuthenticateBy method first looks the credential up in the local user database and
 * rejects deactivated users. It then hands off to the RADIUS, domain, LDAP or Azure AD validator
 * chosen by the user's login type. With no database match it searches the domains and, depending
 * on configuration, creates a new internal user. Failures are thrown as AuthException values
 * rather than returned as null.
 */
using System;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Auth
{
    public sealed class Authentication
    {
        #region Private Fields

        /// <summary>
        /// Read from Config.RadiusUsage once in the constructor, so a configuration change only
        /// affects instances created afterwards. When true, RADIUS replaces the directory checks
        /// for known users and the domain search for unknown ones.
        /// </summary>
        private readonly bool isRadiusAuth;

        #endregion

        public Authentication()
        {
            isRadiusAuth = Config.RadiusUsage;
        }

        #region AuthenticateBy[...]

        /// <summary>
        /// Returns a user only when the route chosen by the user's login type accepts the password,
        /// and throws otherwise. The domain check handles every login type other than Internal,
        /// Ldap and AzureAd. When popup is true and unknown-user creation is enabled, a name found
        /// nowhere becomes a new internal user holding the given password.
        /// </summary>
        public IUser AuthenticateByNameAndPass(string userName, string password, bool popup = false)
        {
            IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(userName, true);

            if (user != null)
            {
                Logger
                    .General()
                    .Info(null, $"User '{user.Name}' found in DB > Login type '{user.Login.Type}'");

                // Checked before any password comparison, so a deactivated account yields
                // UserNotAllowed even with a correct password.
                if (!user.IsActivated)
                {
                    throw AuthException.UserNotAllowed;
                }

                if (user.Login.Type == LoginType.Internal)
                {
                    // With RADIUS enabled the stored password is not consulted. The RADIUS
                    // server's answer decides, and the returned user comes from the RADIUS path's
                    // own lookup by name.
                    if (isRadiusAuth)
                    {
                        RadiusAuthentication radius = new RadiusAuthentication();
                        return radius.Authenticate(user.Name, password);
                    }

                    if (user.Login.Password != password)
                    {
                        throw AuthException.WrongPassword;
                    }

                    Logger
                        .General()
                        .Info(null, $"Authentication for internal user '{user.Name}' succeed");

                    return user;
                }

                if (user.Login.Type == LoginType.Ldap)
                {
                    return LdapAuthentication.Validate(user.Name, password);
                }

                if (user.Login.Type == LoginType.AzureAd)
                {
                    return AzureAdAuthentication.Validate(user.Name, password);
                }

                // Passes the name as typed, not user.Name, together with the stored record.
                DomainAuthentication domainAuth = new DomainAuthentication();
                return domainAuth.ValidateInDomain(userName, password, user);
            }

            // For unknown names, RADIUS mode never searches the domains or creates popup users
            // here. The RADIUS path itself creates an internal user when the server accepts.
            if (isRadiusAuth)
            {
                RadiusAuthentication radius = new RadiusAuthentication();
                return radius.Authenticate(userName, password);
            }

            DomainAuthentication domainInAll = new DomainAuthentication();

            // A null result means no domain accepted the credentials, and the code moves on to
            // popup creation instead of throwing.
            IUser domainUser = domainInAll.ValidateTryInAllDomains(userName, password);

            if (domainUser != null)
            {
                return domainUser;
            }

            // Needs both the caller's popup flag and the configuration switch. The new user keeps
            // the password used for this login, so later logins take the Internal branch above.
            if (popup && Config.PopupCreateUnknownUsers)
            {
                IUser newUser = DataBase.UserFactory.Create(userName, UserCreatorType.INTERNAL);
                newUser.Login.Type = LoginType.Internal;
                newUser.Login.Password = password;
                newUser.PopupType = Config.UnknownUserPopupType;
                Logger
                    .General()
                    .Info(null, "PopupCreateUnknownUsers = true. Added User " + userName + " to DataBase.");

                return newUser;
            }

            throw AuthException.UserNotFound;
        }

        /// <summary>
        /// Resolves a user from a name without any password check. In RADIUS mode known users are
        /// returned directly. Otherwise they are revalidated by SAM account name, LDAP or Azure AD
        /// according to login type, and Internal users are returned as stored. Unknown names are
        /// searched across the domains, except in RADIUS mode. A user may then be created if either
        /// AllowUnkownUserPrints or popup creation is enabled.
        /// </summary>
        public IUser AuthenticateByName(string userName, bool popup = false)
        {
            IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(userName, true);

            if (user != null)
            {
                Logger
                    .General()
                    .Info(null, $"User '{user.Name}' found in DB > Login type '{user.Login.Type}'");

                if (!user.IsActivated)
                {
                    throw AuthException.UserNotAllowed;
                }

                // In RADIUS mode known users are accepted without contacting the RADIUS server,
                // whatever their login type.
                if (isRadiusAuth)
                {
                    Logger
                        .General()
                        .Info(null, $"Authentication for internal user '{user.Name}' succeed");

                    return user;
                }

                if (user.Login.Type == LoginType.Domain)
                {
                    DomainAuthentication domainAuth = new DomainAuthentication();
                    return domainAuth.ValidateBySamAccountName(user);
                }

                if (user.Login.Type == LoginType.Ldap)
                {
                    return LdapAuthentication.ValidateByName(user);
                }

                if (user.Login.Type == LoginType.AzureAd)
                {
                    return AzureAdAuthentication.ValidateByName(user);
                }

                Logger
                    .General()
                    .Info(null, $"Authentication for internal user '{user.Name}' succeed");

                return user;
            }

            if (!isRadiusAuth)
            {
                Logger
                    .General()
                    .Info(null, $"Try to find user for name '{userName}' in the domains");

                DomainAuthentication domainInAll = new DomainAuthentication();

                IUser domainUser = domainInAll.TryValidateBySamAccountName(userName);

                if (domainUser != null)
                {
                    return domainUser;
                }
            }

            // Example: with popup false and AllowUnkownUserPrints true, the user is still created
            // and logged as an unknown-user add. With popup true and only AllowUnkownUserPrints
            // set, the condition holds through AllowUnkownUserPrints and the add is logged as a
            // popup add.
            if (Config.AllowUnkownUserPrints || (popup && Config.PopupCreateUnknownUsers))
            {
                IUser newUser;

                if (popup && Config.PopupCreateUnknownUsers)
                {
                    newUser = DataBase.UserFactory.Create(userName, UserCreatorType.INTERNAL);
                }
                else
                {
                    newUser = DataBase.UserFactory.Create(userName, UserCreatorType.INTERNAL);
                }

                newUser.Login.Type = LoginType.Internal;

                // Branches on the popup flag alone, not on the configuration switch. So the
                // PopupType assignment and the event key follow the caller's flag.
                if (popup)
                {
                    newUser.PopupType = Config.UnknownUserPopupType;
                    Logger
                        .General()
                        .Info(null, "Added User " + userName + " to DataBase. (PopupCreateUnknownUsers = true)");

                    EventLogger.Info("event.user.add.popup", userName);
                }
                else
                {
                    Logger
                        .General()
                        .Info(null, "Added User " + userName + " to DataBase. (AllowUnkownUserPrints = true)");

                    EventLogger.Info("event.user.add.unknown", userName);
                }

                return newUser;
            }

            throw AuthException.UserNotFound;
        }

        /// <summary>
        /// Uses the same routing as AuthenticateByName, keyed by PIN. An unknown PIN is searched in
        /// the domains unless RADIUS is on, and then PinNotFound is thrown. Unlike the name path,
        /// no user is ever created here.
        /// </summary>
        public IUser AuthenticateByPin(string pin)
        {
            IUser user = DataBase.UserFactory.FindByPin(pin);

            if (user != null)
            {
                Logger
                    .General()
                    .Info(null, $"User '{user.Name}' found in DB for pin");

                if (!user.IsActivated)
                {
                    throw AuthException.UserNotAllowed;
                }

                if (isRadiusAuth)
                {
                    return user;
                }

                if (user.Login.Type == LoginType.Domain)
                {
                    DomainAuthentication domainAuth = new DomainAuthentication();
                    return domainAuth.ValidateBySamAccountName(user);
                }

                if (user.Login.Type == LoginType.Ldap)
                {
                    return LdapAuthentication.ValidateByName(user);
                }

                if (user.Login.Type == LoginType.AzureAd)
                {
                    return AzureAdAuthentication.ValidateByName(user);
                }

                // Internal users and any login type not listed above are accepted on the PIN match
                // alone.
                return user;
            }

            if (!isRadiusAuth)
            {
                DomainAuthentication domainInAll = new DomainAuthentication();

                IUser domainUser = domainInAll.TryValidateByPin(pin);

                if (domainUser != null)
                {
                    return domainUser;
                }
            }

            throw AuthException.PinNotFound;
        }

        /// <summary>
        /// Mirrors AuthenticateByPin with the card number as the key. Unknown cards end in
        /// CardNotFound and never create a user.
        /// </summary>
        public IUser AuthenticateByCard(string cardNumber)
        {
            IUser user = DataBase.UserFactory.FindByCardNumber(cardNumber);

            if (user != null)
            {
                Logger
                    .General()
                    .Info(null, $"User '{user.Name}' found in DB for card > '{cardNumber}'");

                if (!user.IsActivated)
                {
                    throw AuthException.UserNotAllowed;
                }

                if (isRadiusAuth)
                {
                    return user;
                }

                if (user.Login.Type == LoginType.Domain)
                {
                    DomainAuthentication domainAuth = new DomainAuthentication();
                    return domainAuth.ValidateBySamAccountName(user);
                }

                if (user.Login.Type == LoginType.Ldap)
                {
                    return LdapAuthentication.ValidateByName(user);
                }

                if (user.Login.Type == LoginType.AzureAd)
                {
                    return AzureAdAuthentication.ValidateByName(user);
                }

                return user;
            }

            if (!isRadiusAuth)
            {
                DomainAuthentication domainInAll = new DomainAuthentication();
                IUser domainUser = domainInAll.TryValidateByCardNumber(cardNumber);

                if (domainUser != null)
                {
                    return domainUser;
                }
            }

            throw AuthException.CardNotFound;
        }

        #endregion

        #region UpdateCardId

        /// <summary>
        /// Writes cardId to the card-number attribute of the user's directory entry. Returns true
        /// only for a manual call whose update completed. Automatic calls start the update on a new
        /// named thread and return false at once, so the result cannot tell whether an automatic
        /// update worked.
        /// </summary>
        public bool UpdateCardIdThread(string ipOrSerial, IUser user, string cardId, bool manuallyStarted = false)
        {
            // Automatic updates require Config.CardAssignUpdateAd. A manual call skips that switch
            // but still needs a directory-backed login type and a configured attribute.
            if (!manuallyStarted && !Config.CardAssignUpdateAd)
            {
                return false;
            }

            // Internal users have no directory entry to update.
            if (user.Login.Type != LoginType.Domain && user.Login.Type != LoginType.Ldap && user.Login.Type != LoginType.AzureAd)
            {
                return false;
            }

            // The login's DomainId selects the directory configuration. A missing record is logged
            // with ipOrSerial as the source.
            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);

            if (domain == null)
            {
                Logger
                    .General()
                    .Error(ipOrSerial, "Can't update cardId because can't find domain in DB for user " + user.Name);

                return false;
            }

            // The domain record must name the attribute that holds the card number.
            if (string.IsNullOrEmpty(domain.Fields.CardNumber))
            {
                Logger
                    .General()
                    .Warning(ipOrSerial, "Can't update card number for user " + user.Name + " to " + cardId + " because attribute for card number is not set.");

                return false;
            }

            if (user.Login.Type == LoginType.Domain)
            {
                if (manuallyStarted)
                {
                    // A failure in a manual update is logged and falls through to the final return
                    // false.
                    try
                    {
                        DomainAuthentication domainAuth = new DomainAuthentication();
                        domainAuth.UpdateCardId(ipOrSerial, user, domain, cardId);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger
                            .General()
                            .Info(ipOrSerial, ex.ToString());
                    }
                }
                else
                {
                    // The caller does not wait for this thread. Exceptions inside it are caught
                    // and logged, so they cannot escape the thread.
                    new Thread(() =>
                    {
                        try
                        {
                            DomainAuthentication domainAuth = new DomainAuthentication();
                            domainAuth.UpdateCardId(ipOrSerial, user, domain, cardId);
                        }
                        catch (Exception ex)
                        {
                            Logger
                                .General()
                                .Info(ipOrSerial, ex.ToString());
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread() }.Start();
                }
            }

            if (user.Login.Type == LoginType.Ldap)
            {
                if (manuallyStarted)
                {
                    try
                    {
                        LdapAuthentication ldapAuth = new LdapAuthentication();
                        ldapAuth.UpdateCardId(ipOrSerial, user, domain, cardId);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger
                            .General()
                            .Info(ipOrSerial, ex.ToString());
                    }
                }
                else
                {
                    new Thread(() =>
                    {
                        try
                        {
                            LdapAuthentication ldapAuth = new LdapAuthentication();
                            ldapAuth.UpdateCardId(ipOrSerial, user, domain, cardId);
                        }
                        catch (Exception ex)
                        {
                            Logger
                                .General()
                                .Info(ipOrSerial, ex.ToString());
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread() }.Start();
                }
            }

            if (user.Login.Type == LoginType.AzureAd)
            {
                if (manuallyStarted)
                {
                    try
                    {
                        AzureAdAuthentication.UpdateCardId(ipOrSerial, user, domain, cardId);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger
                            .General()
                            .Info(ipOrSerial, ex.ToString());
                    }
                }
                else
                {
                    new Thread(() =>
                    {
                        try
                        {
                            AzureAdAuthentication.UpdateCardId(ipOrSerial, user, domain, cardId);
                        }
                        catch (Exception ex)
                        {
                            Logger
                                .General()
                                .Info(ipOrSerial, ex.ToString());
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread() }.Start();
                }
            }

            // Reached by every automatic call and every failed manual one.
            return false;
        }

        #endregion

        #region UpdatePin

        /// <summary>
        /// Pushes pin to the user's directory entry and returns the PIN the caller should use.
        /// Normally that is the value returned by the domain, LDAP or Azure AD updater, and
        /// alwaysOverwrite is passed through to it. The given pin comes back unchanged when
        /// updating is switched off, the user is internal, the domain is missing or no PIN
        /// attribute is configured. Unlike the card update, this runs synchronously and does not
        /// catch exceptions.
        /// </summary>
        public string UpdatePin(IUser user, string pin, bool alwaysOverwrite, bool manuallyStarted = false)
        {
            if (!manuallyStarted && !Config.PinUpdateAd)
            {
                return pin;
            }

            if (user.Login.Type != LoginType.Domain && user.Login.Type != LoginType.Ldap && user.Login.Type != LoginType.AzureAd)
            {
                return pin;
            }

            IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);

            if (domain == null)
            {
                Logger
                    .General()
                    .Error(user.Name, "Can't update cardId because can't find domain in DB");

                return pin;
            }

            if (string.IsNullOrEmpty(domain.Fields.Pin))
            {
                Logger
                    .General()
                    .Warning(user.Name, "Can't update pin because attribute for pin is not set.");

                return pin;
            }

            if (user.Login.Type == LoginType.Domain)
            {
                DomainAuthentication domainAuth = new DomainAuthentication();
                return domainAuth.UpdatePin(user, domain, pin, alwaysOverwrite);
            }

            if (user.Login.Type == LoginType.Ldap)
            {
                LdapAuthentication ldapAuth = new LdapAuthentication();
                return ldapAuth.UpdatePin(user, domain, pin, alwaysOverwrite);
            }

            if (user.Login.Type == LoginType.AzureAd)
            {
                return AzureAdAuthentication.UpdatePin(user, domain, pin, alwaysOverwrite);
            }

            return pin;
        }

        #endregion
    }
}
