/*
 * Looks up, lists and authenticates users against an LDAP directory described by an IDomain, and
 * writes card and PIN attributes back to their entries. Every operation opens a new connection
 * through GetConnection and binds before anything else. The bind uses the domain's service
 * credential, or the user's DN and password when a login is checked, and the connection is
 * disposed when its using block ends. Searches go through PagedSearch, which yields pages lazily,
 * so the connection must stay open while callers iterate. Directory errors are routed into
 * ParseException, which logs them, maps two known messages to AuthException values and rethrows
 * everything else.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Text;

namespace quaravan.Core.Auth
{
    /// <summary>
    /// Holds no state between calls; almost every member is static, and the two instance methods,
    /// UpdateCardId and UpdatePin, use no instance fields either.
    /// </summary>
    public class LdapAuthentication
    {
        /// <summary>
        /// Data holder filled by GetAllUsers and GetUser. Name is never empty on users those
        /// methods return. Other fields stay null when the entry lacks the attribute, except
        /// HomeDirectory, which falls back to the domain's CustomHomeDirectory template.
        /// </summary>
        public class LdapUser
        {
            public IDomain Domain { get; set; }

            public string DistinguishedName { get; set; }

            public string Name { get; set; }

            public string FullName { get; set; }

            public string Email { get; set; }

            public string HomeDirectory { get; set; }

            public string Department { get; set; }

            public string CardId { get; set; }

            /// <summary>
            /// Kept in clear text on the object; LogLdapUser prints it only as asterisks.
            /// </summary>
            public string Pin { get; set; }

            public string Company { get; set; }

            public string Alias { get; set;  }
        }

        /// <summary>
        /// Binds with the service account stored in domain.Credential; used for every search and
        /// write.
        /// </summary>
        private static LdapConnection GetConnection(IDomain domain)
        {
            return GetConnection(domain, null, null);
        }

        private static LdapConnection GetConnection(IDomain domain, string username, string password)
        {

            // The identifier is "host:port"; for example, Host "dc1" and Port 636 give "dc1:636".
            LdapConnection ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(domain.Host + ":" + domain.Ldap.Port));

            if (domain.Ldap.Ssl)
            {
                ldapConnection.SessionOptions.SecureSocketLayer = true;
            }

            // A null username selects the domain's service account and ignores password.
            // Validation callers pass the user's DN here, so the bind checks that user's password.
            if (username == null)
                ldapConnection.Credential = new NetworkCredential(domain.Credential.Username, domain.Credential.Password);
            else
                ldapConnection.Credential = new NetworkCredential(username, password);

            // Basic means an LDAP simple bind with the given name and password; when Ssl is set,
            // the session runs over an SSL/TLS connection.
            ldapConnection.AuthType = AuthType.Basic;
            // Controls such as paged results are an LDAPv3 feature, and PagedSearch depends on
            // them.
            ldapConnection.SessionOptions.ProtocolVersion = 3;

            return ldapConnection;
        }

        /// <summary>
        /// Returns the DN of the first entry matching UserFilter and the Uid attribute, or an empty
        /// string when nothing matches. A null or empty username throws UserNotFound before the
        /// server is contacted. Directory errors go through ParseException, which always throws.
        /// </summary>
        public static string GetDnForUser(IDomain domain, string username)
        {
            if (string.IsNullOrEmpty(username))
                throw AuthException.UserNotFound;

            try
            {
                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();

                    string filter = string.Empty;

                    // Example: UserFilter "(objectClass=user)", Uid "uid" and username "a*" give
                    // "(&(objectClass=user)(uid=a\2a))". UserFilter must therefore be a
                    // parenthesized filter, or a list of them, so the AND stays well formed.
                    filter = "(&" + domain.Ldap.UserFilter + "(" + domain.Ldap.Uid + "=" + EscapeFilterValue(username) + "))";

                    Logger.General().Info(domain.Name, "Searching DN for " + username + ". Filter=" + filter);

                    // A null attribute list requests all attributes, but only the DN is read.
                    // Returning from inside the loop stops the iterator, so no further pages are
                    // requested.
                    foreach (SearchResultEntryCollection resultCollection in PagedSearch(ldapConnection, domain.Ldap.BaseDn, filter, null))
                    {
                        foreach (SearchResultEntry result in resultCollection)
                        {
                            Logger.General().Info(domain.Name, "DN=" + result.DistinguishedName);
                            return result.DistinguishedName; // should be just one
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ParseException(domain.Name, e);
            }

            // Reached only when the search produced no entries.
            return string.Empty;
        }

        /// <summary>
        /// Collects every entry under BaseDn that matches UserFilter, across all pages.
        /// ParseException always throws, so a failure mid-search yields an exception, never a
        /// partial list.
        /// </summary>
        public static List<LdapUser> GetAllUsers(IDomain domain)
        {
            List<LdapUser> users = new List<LdapUser>();

            try
            {
                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();

                    string filter = string.Empty;

                    // An AND with a single operand; for example, "(objectClass=user)" becomes
                    // "(&(objectClass=user))".
                    filter = "(&" + domain.Ldap.UserFilter + ")";

                    Logger.General().Info(domain.Name, "Searching all users. Filter=" + filter);

                    // Entries come back carrying only these attributes plus their DN, so a field
                    // missing from this list is always absent on the results.
                    string[] attributesToLoad = new string[] {
                        domain.Ldap.Uid,
                        domain.Fields.Fullname,
                        domain.Fields.Email,
                        domain.Fields.HomeDirectory,
                        domain.Fields.Department,
                        domain.Fields.CardNumber,
                        domain.Fields.Pin,
                    };

                    // Each optional field grows the array by one slot, filled at the end. For
                    // example, 7 names become 8 with Company and 9 with Company and Alias.
                    if (App.Config.DomainUseCompany)
                    {
                        Array.Resize(ref attributesToLoad, attributesToLoad.Length + 1);
                        attributesToLoad[attributesToLoad.Length - 1] = domain.Fields.Company;
                    }

                    if (!string.IsNullOrEmpty(domain.Fields.Alias))
                    {
                        Array.Resize(ref attributesToLoad, attributesToLoad.Length + 1);
                        attributesToLoad[attributesToLoad.Length - 1] = domain.Fields.Alias;
                    }

                    foreach (SearchResultEntryCollection resultCollection in PagedSearch(ldapConnection, domain.Ldap.BaseDn, filter, attributesToLoad))
                    {
                        foreach (SearchResultEntry result in resultCollection)
                        {
                            // Entries that have none of the requested attributes are skipped.
                            if (result.Attributes.Count > 0)
                            {
                                LdapUser ldapUser = new LdapUser();

                                // Multi-valued attributes contribute only their first value, here
                                // and in every read below.
                                if (result.Attributes.Contains(domain.Ldap.Uid))
                                    ldapUser.Name = result.Attributes[domain.Ldap.Uid][0].ToString();

                                // Entries without a login name are dropped silently, because Name
                                // is what the rest of the code keys users by.
                                if (!string.IsNullOrEmpty(ldapUser.Name))
                                {

                                    ldapUser.Domain = domain;

                                    ldapUser.DistinguishedName = result.DistinguishedName;

                                    if (result.Attributes.Contains(domain.Fields.Fullname))
                                        ldapUser.FullName = result.Attributes[domain.Fields.Fullname][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Email))
                                        ldapUser.Email = result.Attributes[domain.Fields.Email][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.HomeDirectory))
                                        ldapUser.HomeDirectory = result.Attributes[domain.Fields.HomeDirectory][0].ToString();

                                    if (string.IsNullOrEmpty(ldapUser.HomeDirectory))
                                        ldapUser.HomeDirectory = domain.Fields.CustomHomeDirectory.Replace("::username", ldapUser.Name);

                                    if (result.Attributes.Contains(domain.Fields.Department))
                                        ldapUser.Department = result.Attributes[domain.Fields.Department][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.CardNumber))
                                        ldapUser.CardId = result.Attributes[domain.Fields.CardNumber][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Pin))
                                        ldapUser.Pin = result.Attributes[domain.Fields.Pin][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Company))
                                        ldapUser.Company = result.Attributes[domain.Fields.Company][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Alias))
                                    {
                                        ldapUser.Alias = result.Attributes[domain.Fields.Alias][0].ToString();

                                        // When cleanup is enabled but produces an empty string,
                                        // the raw directory alias is kept instead.
                                        if (domain.Fields.AliasRemoveSpaces)
                                        {
                                            string cleaned = UserFactory.RemoveSpecialCharsAndShortenTo20(ldapUser.Alias);
                                            if (!string.IsNullOrEmpty(cleaned))
                                                ldapUser.Alias = cleaned;
                                        }
                                    }

                                    users.Add(ldapUser);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ParseException(domain.Name, e);
            }

            return users;
        }

        /// <summary>
        /// Looks up by login name, matching against the domain's Uid attribute.
        /// </summary>
        public static LdapUser GetUser(IDomain domain, string username)
        {
            return GetUser(domain, domain.Ldap.Uid, username);
        }

        /// <summary>
        /// Returns the first entry matching UserFilter and attributeName=attributeValue that has a
        /// non-empty Uid value. If no entry qualifies, the method throws instead of returning null.
        /// The card-number and PIN lookups below also go through here.
        /// </summary>
        public static LdapUser GetUser(IDomain domain, string attributeName, string attributeValue)
        {
            try
            {
                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();

                    string filter = string.Empty;

                    // Only attributeValue is escaped; attributeName is inserted as given, and the
                    // callers in this class pass configured field names.
                    filter = "(&" + domain.Ldap.UserFilter + "(" + attributeName + "=" + EscapeFilterValue(attributeValue) + "))";

                    string[] attributesToLoad = new string[] {
                        domain.Ldap.Uid, // login name mapping
                        domain.Fields.Fullname,
                        domain.Fields.Email,
                        domain.Fields.HomeDirectory,
                        domain.Fields.Department,
                        domain.Fields.CardNumber,
                        domain.Fields.Pin,
                    };

                    if (!string.IsNullOrEmpty(domain.Fields.Alias))
                    {
                        Array.Resize(ref attributesToLoad, attributesToLoad.Length + 1);
                        attributesToLoad[attributesToLoad.Length - 1] = domain.Fields.Alias;
                    }

                    Logger.General().Info(domain.Name, "Searching Attributes. Filter=" + filter);

                    foreach (SearchResultEntryCollection resultCollection in PagedSearch(ldapConnection, domain.Ldap.BaseDn, filter, attributesToLoad))
                    {
                        foreach (SearchResultEntry result in resultCollection)
                        {
                            if (result.Attributes.Count > 0)
                            {
                                LdapUser ldapUser = new LdapUser();

                                if (result.Attributes.Contains(domain.Ldap.Uid))
                                    ldapUser.Name = result.Attributes[domain.Ldap.Uid][0].ToString();

                                if (!string.IsNullOrEmpty(ldapUser.Name))
                                {
                                    ldapUser.Domain = domain;

                                    ldapUser.DistinguishedName = result.DistinguishedName;

                                    if (result.Attributes.Contains(domain.Fields.Fullname))
                                        ldapUser.FullName = result.Attributes[domain.Fields.Fullname][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Email))
                                        ldapUser.Email = result.Attributes[domain.Fields.Email][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.HomeDirectory))
                                        ldapUser.HomeDirectory = result.Attributes[domain.Fields.HomeDirectory][0].ToString();

                                    if (string.IsNullOrEmpty(ldapUser.HomeDirectory))
                                        ldapUser.HomeDirectory = domain.Fields.CustomHomeDirectory.Replace("::username", ldapUser.Name);

                                    if (result.Attributes.Contains(domain.Fields.Department))
                                        ldapUser.Department = result.Attributes[domain.Fields.Department][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.CardNumber))
                                        ldapUser.CardId = result.Attributes[domain.Fields.CardNumber][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Pin))
                                        ldapUser.Pin = result.Attributes[domain.Fields.Pin][0].ToString();

                                    if (result.Attributes.Contains(domain.Fields.Alias))
                                    {
                                        ldapUser.Alias = result.Attributes[domain.Fields.Alias][0].ToString();

                                        if (domain.Fields.AliasRemoveSpaces)
                                        {
                                            string cleaned = UserFactory.RemoveSpecialCharsAndShortenTo20(ldapUser.Alias);
                                            if (!string.IsNullOrEmpty(cleaned))
                                                ldapUser.Alias = cleaned;
                                        }
                                    }


                                    // Logs the fields that were found, with the PIN masked, before
                                    // the match is returned.
                                    LogLdapUser(domain.Name, ldapUser);
                                    return ldapUser;
                                }
                            }
                        }
                    }
                }

                // Thrown inside the try, so it passes through the catch into ParseException. That
                // method logs it and rethrows it, unless its translated message equals one of the
                // two mapped texts.
                throw AuthException.UserNotFound;
            }
            catch (Exception e)
            {
                ParseException(domain.Name, e);
            }

            return null;
        }

        /// <summary>
        /// Authenticates a known local user in four steps: resolve the local user, resolve its
        /// domain, find its DN with the service account, then bind as that DN with the password.
        /// Success returns the local IUser; every failure ends in an exception.
        /// </summary>
        public static IUser Validate(string username, string password)
        {
            string domainName = string.Empty;

            try
            {
                // The local user store is checked first; users whose login type is not Ldap are
                // rejected as not found.
                IUser user = UserFactory.FindByNameOrAliasOrUpn(username, true);

                if ((user == null) || (user.Login.Type != LoginType.Ldap))
                    throw AuthException.UserNotFound;

                // The domain is resolved by the name stored on the user's login. A missing domain
                // is a configuration problem, so it is logged to the system log and reported as
                // InternalError.
                IDomain domain = DomainFactory.FindByName(user.Login.DomainName);

                if (domain == null)
                {
                    Logger.System().Error("Can't find domain '" + user.Login.DomainName + "'");
                    throw AuthException.InternalError;
                }

                // Set here so the generic catch can log under the domain; errors thrown before
                // this point are logged with an empty domain name.
                domainName = domain.Name;

                // An empty password is rejected before any bind. An LDAP simple bind with a name
                // and an empty password is an unauthenticated bind, which a server may accept
                // without checking anything.
                if (string.IsNullOrEmpty(password))
                    throw AuthException.WrongPassword;

                // Uses the stored user.Name rather than the typed username, which may have been an
                // alias or UPN.
                string dn = GetDnForUser(domain, user.Name);

                if (string.IsNullOrEmpty(dn))
                    throw AuthException.UserNotFound;

                // Bind throws when the server rejects the credentials, so reaching the return
                // means the password was accepted.
                using (LdapConnection ldapConnection = GetConnection(domain, dn, password))
                {
                    ldapConnection.Bind();

                    return user;
                }
            }
            catch (AuthException e)
            {
                // AuthExceptions are rethrown as they are, so ParseException does not translate
                // them again.
                throw e;
            }
            catch (Exception e)
            {
                // Every other error is logged and mapped by ParseException, which always throws.
                ParseException(domainName, e);
            }

            throw AuthException.UserNotFound;
        }

        /// <summary>
        /// Checks a password for a username that has no local user record and returns the username
        /// on success. Empty input is rejected before any directory access, for the same reasons as
        /// in Validate.
        /// </summary>
        public static string ValidateUnknownUser(IDomain domain, string username, string password)
        {
            if (string.IsNullOrEmpty(username))
                throw AuthException.UserNotFound;

            if (string.IsNullOrEmpty(password))
                throw AuthException.WrongPassword;

            try
            {
                // GetDnForUser routes its own errors through ParseException, so they arrive here
                // either as an AuthException or as the original exception.
                string dn = GetDnForUser(domain, username);

                if (string.IsNullOrEmpty(dn))
                    throw AuthException.UserNotFound;

                using (LdapConnection ldapConnection = GetConnection(domain, dn, password))
                {
                    ldapConnection.Bind();

                    return username;
                }
            }
            catch (AuthException e)
            {
                // Rethrown unchanged so the broader handlers below do not relabel them.
                throw e;
            }
            catch (LdapException e)
            {
                // LDAP failures such as rejected credentials or an unreachable server are mapped
                // by ParseException.
                ParseException(domain.Name, e);
            }
            catch (Exception e)
            {
                // Any other failure is logged, under the domain when its name is known, and
                // reported to the caller as an unreachable authentication server.
                if ((domain != null) && (domain.Name != null))
                    Logger.General().Error(domain.Name, e);
                else
                    Logger.System().Error(e);

                throw AuthException.AuthServerUnreachable;
            }

            throw AuthException.UserNotFound;
        }

        /// <summary>
        /// Binds with the domain's service credential and disposes the connection. It returns
        /// normally on success and throws, through ParseException, on failure.
        /// </summary>
        public static void TryServerIsValid(IDomain domain)
        {
            try
            {
                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();
                }
            }
            catch(Exception e)
            {
                ParseException(domain.Name, e);
            }
        }

        /// <summary>
        /// Performs the same bind test from separate parameters instead of an IDomain, building the
        /// connection with the same settings GetConnection uses.
        /// </summary>
        public static void TryServerIsValid(string host, int port, bool ssl, string username, string password)
        {
            try
            {
                LdapConnection ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(host + ":" + port));

                if (ssl)
                {
                    ldapConnection.SessionOptions.SecureSocketLayer = true;
                }

                ldapConnection.Credential = new NetworkCredential(username, password);
                ldapConnection.AuthType = AuthType.Basic;
                ldapConnection.SessionOptions.ProtocolVersion = 3;

                // The using block disposes the connection once the bind has run, whether or not it
                // succeeded.
                using (ldapConnection)
                {
                    ldapConnection.Bind();
                }
            }
            catch (Exception e)
            {
                // The host stands in for the domain name as the log source.
                ParseException(host, e);
            }
        }

        /// <summary>
        /// Rewrites the stored domain name on every local user whose OID belongs to this domain;
        /// the directory is not contacted. OIDs that FindByOID cannot resolve are skipped.
        /// </summary>
        public static void ChangeLdapName(IDomain domain, string newName)
        {
            IUser user = null;

            foreach (OID userId in UserFactory.GetAllOidsForDomain(domain.Oid))
            {
                user = UserFactory.FindByOID(userId);

                if (user != null)
                    user.Login.DomainName = newName;
            }
        }

        /// <summary>
        /// Returns null when the domain has no card-number attribute configured or when cardNumber
        /// is empty. Otherwise GetUser runs, and it reports a miss by throwing, not by returning
        /// null.
        /// </summary>
        public static LdapUser FindByCardNumber(IDomain domain, string cardNumber)
        {
            return (!string.IsNullOrEmpty(domain.Fields.CardNumber) && !string.IsNullOrEmpty(cardNumber))
                ? GetUser(domain, domain.Fields.CardNumber, cardNumber)
                : null;
        }

        /// <summary>
        /// Same rule as FindByCardNumber, matched against the configured PIN attribute.
        /// </summary>
        public static LdapUser FindByPin(IDomain domain, string pin)
        {
            return (!string.IsNullOrEmpty(domain.Fields.Pin) && !string.IsNullOrEmpty(pin))
                ? GetUser(domain, domain.Fields.Pin, pin)
                : null;
        }

        /// <summary>
        /// When CheckUserInDomainAtEveryLogin is off, the user is returned untouched. When it is
        /// on, the user is re-read from the directory and synchronized, and the elapsed time is
        /// logged.
        /// </summary>
        public static IUser ValidateByName(IUser user)
        {
            if (App.Config.CheckUserInDomainAtEveryLogin)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                IDomain domain = DomainFactory.FindByOID(user.Login.DomainId);

                if (domain == null)
                    throw AuthException.InternalError;

                // GetUser throws when the user no longer matches the directory filter, so the null
                // check below is a second guard.
                LdapUser ldapUser = GetUser(domain, user.Name);

                if (ldapUser == null)
                    throw AuthException.UserNotFound;

                // The user is passed by ref, and the synchronization may replace the reference;
                // the caller gets back whatever this variable holds afterwards.
                new DomainAuthentication().SynchronizeUserLdap(domain, ldapUser, ref user);

                sw.Stop();
                Logger.General().Info(domain.Name, "Checked user '" + user.Name + "' in " + sw.ElapsedMilliseconds + " ms");

                return user;
            }
            else
            {
                return user;
            }
        }

        /// <summary>
        /// Builds one log line; for example, Name "u1", FullName "U One" and Department "D" give
        /// "u1 (U One) -&gt; Department:D, ". Absent fields are left out, and the trailing
        /// separator is kept.
        /// </summary>
        private static void LogLdapUser(string domainName, LdapUser ldapUser)
        {
            string message = ldapUser.Name;

            if (!string.IsNullOrEmpty(ldapUser.FullName))
                message += " (" + ldapUser.FullName + ")";

            message += " -> ";

            if (!string.IsNullOrEmpty(ldapUser.Department))
                message += "Department:" + ldapUser.Department + ", ";

            if (!string.IsNullOrEmpty(ldapUser.Email))
                message += "Email:" + ldapUser.Email + ", ";

            if (!string.IsNullOrEmpty(ldapUser.HomeDirectory))
                message += "HomeDirectory:" + ldapUser.HomeDirectory + ", ";

            if (!string.IsNullOrEmpty(ldapUser.CardId))
                message += "CardId:" + ldapUser.CardId + ", ";

            // Only the presence of a PIN is logged, never its value.
            if (!string.IsNullOrEmpty(ldapUser.Pin))
                message += "Pin:****, ";

            if (!string.IsNullOrEmpty(ldapUser.Alias))
                message += "Alias:" + ldapUser.Alias + ", ";

            Logger.General().Info(domainName, message);
        }

        /// <summary>
        /// Never returns normally. The message is translated with the invariant culture, so the two
        /// comparisons below work the same on localized systems. For example, a rejected bind whose
        /// message is "The supplied credential is invalid." becomes WrongPassword.
        /// </summary>
        private static void ParseException(string domainName, Exception e)
        {
            string message = Tools.TranslateExceptionMessage(e, CultureInfo.InvariantCulture);

            Logger.General().Info(domainName, message);

            if (message == "The LDAP server is unavailable.")
                throw AuthException.AuthServerUnreachable;

            if (message == "The supplied credential is invalid.")
                throw AuthException.WrongPassword;

#pragma warning disable CA1508 // Avoid dead conditional code
            // Unmapped errors, including AuthExceptions thrown inside a try, leave as the original
            // exception object.
            throw e;
#pragma warning restore CA1508 // Avoid dead conditional code
        }

        /// <summary>
        /// Escapes the characters that have meaning in an LDAP search filter so user input cannot
        /// change the filter's structure. For example, "a(b)*" becomes "a\28b\29\2a". Null or empty
        /// input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder(value.Length);

            foreach (char c in value)
            {
                // Each special character becomes a backslash followed by its two-digit hexadecimal
                // code, as the LDAP filter syntax requires; all other characters are copied
                // unchanged.
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }

            return escaped.ToString();
        }

        /// <summary>
        /// Runs the search page by page and yields each page's entries. The same request object is
        /// resent for every page, with only the cookie changed. Because this is an iterator,
        /// nothing is sent until the caller starts enumerating, and the connection must remain open
        /// until enumeration ends.
        /// </summary>
        private static IEnumerable<SearchResultEntryCollection> PagedSearch(LdapConnection ldapConnection, string searchBaseDN, string searchFilter, string[] attributesToLoad)
        {
            // Create the page results control to get 1000 results per page
            PageResultRequestControl pageRequestControl = new PageResultRequestControl(1000);

            // Create the search request
            SearchRequest searchRequest = new SearchRequest(searchBaseDN, searchFilter, SearchScope.Subtree, attributesToLoad);

            // DomainScope asks the server not to return referrals, so results come only from the
            // bound server.
            searchRequest.Controls.Add(new SearchOptionsControl(SearchOption.DomainScope));
            searchRequest.Controls.Add(pageRequestControl);
            while (true)
            {
                // Send the page search request
                SearchResponse searchResponse = (SearchResponse)ldapConnection.SendRequest(searchRequest);

                // The first response control is read as the paging response.
                PageResultResponseControl pageResponse = (PageResultResponseControl)searchResponse.Controls[0];

                // The page is yielded before the cookie check, so the final page is still
                // delivered.
                yield return searchResponse.Entries;

                // An empty cookie means the server has no more pages.
                if (pageResponse.Cookie.Length == 0)
                    break;

                // Cookie needs to be changed, meaning that this is a subsequent search on the same result set
                pageRequestControl.Cookie = pageResponse.Cookie;
            }
        }

        /// <summary>
        /// Writes cardId into the user's card-number attribute unless an existing value must be
        /// kept. It never throws to the caller: every failure is logged and reported through
        /// EventLogger. ipOrSerial is used only as the log source.
        /// </summary>
        public void UpdateCardId(string ipOrSerial, IUser user, IDomain domain, string cardId)
        {
            string domainUser = string.Empty;

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // The "name@domain" form labels every log line and event below.
                domainUser = user.Name + "@" + domain.Name;
                Logger.General().Info(ipOrSerial, "UpdateCardId for user " + domainUser + " to cardId='" + cardId + "' started.");

                string oldCardId = string.Empty;

                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();

                    string filter = string.Empty;

                    filter = "(&" + domain.Ldap.UserFilter + "(" + domain.Ldap.Uid + "=" + EscapeFilterValue(user.Name) + "))";

                    // 1. Get old CardID
                    try
                    {
                        // A base-scope search reads only the user's own stored DN, and the uid
                        // filter must also match that entry; only the card attribute is requested.
                        SearchRequest searchRequest = new SearchRequest(user.DistinguishedName, filter, SearchScope.Base, domain.Fields.CardNumber);
                        SearchResponse searchResponse = (SearchResponse)ldapConnection.SendRequest(searchRequest);

                        // A missing entry or attribute throws here, is logged in the catch, and
                        // leaves oldCardId empty, which counts as having no card.
                        oldCardId = searchResponse.Entries[0].Attributes[domain.Fields.CardNumber][0].ToString();
                    }
                    catch(Exception e)
                    {
                        Logger.General().Info(ipOrSerial, "Can't find oldCardId for user " + domainUser + ". " + e.Message);
                    }
                    
                    // 2. Not overwrite
                    if (!string.IsNullOrEmpty(oldCardId) && !App.Config.CardAssignOverwritesOldCardIds)
                    {
                        // An existing card survives unless CardAssignOverwritesOldCardIds is set;
                        // the method returns before any write or success event.
                        Logger.General().Info(ipOrSerial, "OldCardId '" + oldCardId + "' for user " + domainUser + " found. Will not be overwritten with " + cardId);
                        return;
                    }

                    // 3. Update
                    ModifyRequest modifyRequest = new ModifyRequest(user.DistinguishedName, DirectoryAttributeOperation.Replace, domain.Fields.CardNumber, cardId);
                    // Replace leaves the attribute holding exactly cardId and removes any earlier
                    // values.
                    ModifyResponse modifyResponse = (ModifyResponse)ldapConnection.SendRequest(modifyRequest);

                    if (modifyResponse.ResultCode != 0)
                    {
                        Logger.General().Error(ipOrSerial, "ResultCode=" + modifyResponse.ResultCode + " ErrorMessage=" + modifyResponse.ErrorMessage);
                        EventLogger.Error("event.card_assign.update_ad.error", cardId, domainUser, "ResultCode=" + modifyResponse.ResultCode + " ErrorMessage=" + modifyResponse.ErrorMessage);
                    }   
                }

                // The log line names the old card only when one was found.
                if (string.IsNullOrEmpty(oldCardId))
                    Logger.General().Info(ipOrSerial, "New CardId for user " + domainUser + ": '" + cardId + "' set in " + sw.ElapsedMilliseconds + " ms");
                else
                    Logger.General().Info(ipOrSerial, "New CardId for user " + domainUser + ": '" + cardId + "' set in " + sw.ElapsedMilliseconds + " ms. Old CardId: '" + oldCardId + "'");

                EventLogger.Info("event.card_assign.update_ad.success", cardId, domainUser);
            }
            catch (Exception e)
            {
                Logger.General().Error(ipOrSerial, "Error while updateding CardId to '" + cardId + "' for user " + domainUser + ". Error:" + e.ToString());
                EventLogger.Error("event.card_assign.update_ad.error", cardId, domainUser, e.Message);
            }
        }

        /// <summary>
        /// Returns the PIN in effect afterwards: the new pin after a write, the old PIN when it is
        /// kept, and user.Pin when an error occurs. alwayOverwrite bypasses both the existing-PIN
        /// check and the PinUpdateOverwritesOldPin setting.
        /// </summary>
        public string UpdatePin(IUser user, IDomain domain, string pin, bool alwayOverwrite)
        {
            string domainUser = string.Empty;

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                domainUser = user.Name + "@" + domain.Name;
                Logger.General().Info(domainUser, "UpdatePin started.");

                string oldPIN = string.Empty;

                using (LdapConnection ldapConnection = GetConnection(domain))
                {
                    ldapConnection.Bind();

                    string filter = string.Empty;

                    filter = "(&" + domain.Ldap.UserFilter + "(" + domain.Ldap.Uid + "=" + EscapeFilterValue(user.Name) + "))";

                    // 1. Get old PIN
                    try
                    {
                        SearchRequest searchRequest = new SearchRequest(user.DistinguishedName, filter, SearchScope.Base, domain.Fields.Pin);
                        SearchResponse searchResponse = (SearchResponse)ldapConnection.SendRequest(searchRequest);

                        // As with the card id, any read failure leaves oldPIN empty, and the
                        // method proceeds to write.
                        oldPIN = searchResponse.Entries[0].Attributes[domain.Fields.Pin][0].ToString();
                    }
                    catch (Exception e)
                    {
                        Logger.General().Info(domainUser, "Can't find oldPin. " + e.Message);
                    }

                    // 2. Not overwrite
                    if (!alwayOverwrite && !string.IsNullOrEmpty(oldPIN) && !App.Config.PinUpdateOverwritesOldPin)
                    {
                        Logger.General().Info(domainUser, "OldPin found. Will not be overwritten.");
                        // The PIN is masked in events as well as in logs.
                        EventLogger.Info("event.pin.update_ad.overwritten", "****", domainUser, "****");
                        // The caller receives the directory's existing PIN, not the one it passed
                        // in.
                        return oldPIN;
                    }

                    // 3. Update
                    ModifyRequest modifyRequest = new ModifyRequest(user.DistinguishedName, DirectoryAttributeOperation.Replace, domain.Fields.Pin, pin);
                    ModifyResponse modifyResponse = (ModifyResponse)ldapConnection.SendRequest(modifyRequest);

                    if (modifyResponse.ResultCode != 0)
                    {
                        Logger.General().Error(domainUser, "ResultCode=" + modifyResponse.ResultCode + " ErrorMessage=" + modifyResponse.ErrorMessage);
                        EventLogger.Error("event.pin.update_ad.error", "****", domainUser, "ResultCode=" + modifyResponse.ResultCode + " ErrorMessage=" + modifyResponse.ErrorMessage);
                    }
                }

                if (string.IsNullOrEmpty(oldPIN))
                    Logger.General().Info(domainUser, "New Pin set in " + sw.ElapsedMilliseconds + " ms");
                else
                    Logger.General().Info(domainUser, "New Pin set in " + sw.ElapsedMilliseconds + " ms. Old Pin replaced.");

                EventLogger.Info("event.pin.update_ad.success", "****", domainUser);
            }
            catch (Exception e)
            {
                Logger.General().Error(domainUser, "Error while updateding Pin. Error:" + e.ToString());
                EventLogger.Error("event.pin.update_ad.error", "****", domainUser, e.Message);
                // the directory was not changed: the pin in effect stays the user's current one
                return user.Pin;
            }

            // Reached after the write path, so the requested pin is reported as current.
            return pin;
        }
    }
}
