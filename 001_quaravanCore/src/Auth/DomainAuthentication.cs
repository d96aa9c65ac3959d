/*
 * Authenticates users against the configured directory domains (Active Directory, LDAP and Azure
 * AD) and mirrors them into the local user store. The entry points either re-check one stored user
 * against its own domain, or walk every domain from DataBase.DomainFactory.GetAll in order and
 * return the first user they accept. That walk can search by name with or without a password, by
 * pin or by card number. On the AD login paths an account is found through DirectorySearcher or
 * PrincipalContext, checked by IsUserEnabled and then passed to SynchronizeUser, which finds,
 * creates or refreshes the IUser through a ref parameter; LDAP and Azure AD records come from
 * LdapAuthentication and AzureAdAuthentication and go to SynchronizeUser directly. UpdateCardId
 * and UpdatePin write a card or pin back into the AD entry, and Config flags steer auto-creation,
 * department sync, overwrite rules, extra logging and debug pauses.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;



namespace quaravan.Core.Auth
{
	/// <summary>
	/// Holds no fields; each method reads its settings from Config and its stored data through
	/// DataBase on every call.
	/// </summary>
	internal sealed class DomainAuthentication
	{
		public DomainAuthentication()
		{
		}

		/// <summary>
		/// Escapes a value for an LDAP search filter by replacing backslash, asterisk, both
		/// parentheses and NUL with a backslash and their two-digit hex code; every other character
		/// is copied unchanged. For example, a*b becomes a\2ab and (x) becomes \28x\29, so the
		/// value matches literally instead of acting as a wildcard or closing the filter. Callers
		/// pass it only values already checked to be non-empty.
		/// </summary>
		private static string EscapeLdapFilterValue(string value)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\':
						stringBuilder.Append("\\5c");
						break;
					case '*':
						stringBuilder.Append("\\2a");
						break;
					case '(':
						stringBuilder.Append("\\28");
						break;
					case ')':
						stringBuilder.Append("\\29");
						break;
					case '\0':
						stringBuilder.Append("\\00");
						break;
					default:
						stringBuilder.Append(c);
						break;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Hides a pin in log and event text. Null and empty come back unchanged, so a log still
		/// shows that no pin was given, and any other value becomes four asterisks whatever its
		/// length, e.g. 987654 gives ****.
		/// </summary>
		private static string MaskPin(string pin)
		{
			return string.IsNullOrEmpty(pin) ? pin : "****";
		}

		/// <summary>
		/// Finds the AD account whose attribute named by domain.Fields.CardNumber equals cardNumber
		/// and resolves it through FindBySamAccountName. It returns null without searching when the
		/// attribute name or the card number is empty, returns null when nothing matches, and also
		/// returns null on any exception, since the empty catch absorbs it and control falls to the
		/// final return.
		/// </summary>
		private UserPrincipal FindByCardNumber(IDomain domain, string cardNumber)
		{
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber) && !string.IsNullOrEmpty(cardNumber))
			{
				DirectorySearcher directorySearcher = new DirectorySearcher();
				try
				{
					string cardNumber2 = domain.Fields.CardNumber;
					// Only the card value is escaped. With attribute employeeNumber and card 12*3
					// the filter is (&(objectClass=User)(employeeNumber=12\2a3)).
					directorySearcher.Filter = string.Format("(&(objectClass=User)({0}={1}))", cardNumber2, EscapeLdapFilterValue(cardNumber));
					// Only the account name is read back from a hit, so just it and the card
					// attribute are requested.
					directorySearcher.PropertiesToLoad.Add("samaccountname");
					directorySearcher.PropertiesToLoad.Add(cardNumber2);
					directorySearcher.SearchScope = SearchScope.Subtree;
					// With configured credentials the search binds to domain.Host as that account;
					// without them no SearchRoot is set and DirectorySearcher uses its default
					// root under the process identity.
					if (!string.IsNullOrEmpty(domain.Credential.Username))
					{
						directorySearcher.SearchRoot = new DirectoryEntry("LDAP://" + domain.Host)
						{
							Username = domain.Credential.Username,
							Password = domain.Credential.Password
						};
					}
					// The return inside the loop makes the first hit decide the result; further
					// matches are ignored. A hit without samaccountname leads to a lookup with an
					// empty name.
					foreach (SearchResult searchResult in directorySearcher.FindAll())
					{
						string samAccountName = (searchResult.Properties.Contains("samaccountname") ? searchResult.Properties["samaccountname"][0].ToString() : "");
						return this.FindBySamAccountName(domain, samAccountName);
					}
				}
				catch
				{
				}
				finally
				{
					// The finally runs on every exit, including the return inside the loop, so
					// disposal, the extra log and the debug pause all happen after
					// FindBySamAccountName has finished.
					directorySearcher.Dispose();
					// Extra logging writes just the method name to the Test log, marking that this
					// directory step ended.
					if (Config.DomainAuthenticationExtraLogging)
					{
						quaravan.Core.Log.Logger.Test("FindByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 42).Info("FindByCardNumber", new object[0]);
					}
					// The pause is in milliseconds, as Thread.Sleep takes it, and zero or less
					// skips it. Most directory steps in this class end with the same pause, so one
					// login can wait several times.
					if (Config.DomainAuthenticationDebugSleep > 0)
					{
						Thread.Sleep(Config.DomainAuthenticationDebugSleep);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Works like FindByCardNumber but matches the attribute named by domain.Fields.Pin. An AD
		/// domain without a configured pin attribute, or an empty pin, gives null at once, which
		/// makes TryValidateByPin pass over that domain.
		/// </summary>
		private UserPrincipal FindByPin(IDomain domain, string pin)
		{
			if (!string.IsNullOrEmpty(domain.Fields.Pin) && !string.IsNullOrEmpty(pin))
			{
				DirectorySearcher directorySearcher = new DirectorySearcher();
				try
				{
					string pin2 = domain.Fields.Pin;
					// For pin 4(2) the filter value becomes 4\282\29, so the parentheses cannot
					// end the filter term early.
					directorySearcher.Filter = string.Format("(&(objectClass=User)({0}={1}))", pin2, EscapeLdapFilterValue(pin));
					directorySearcher.PropertiesToLoad.Add("samaccountname");
					directorySearcher.PropertiesToLoad.Add(pin2);
					directorySearcher.SearchScope = SearchScope.Subtree;
					if (!string.IsNullOrEmpty(domain.Credential.Username))
					{
						directorySearcher.SearchRoot = new DirectoryEntry("LDAP://" + domain.Host)
						{
							Username = domain.Credential.Username,
							Password = domain.Credential.Password
						};
					}
					// First hit wins; an exception here or in FindBySamAccountName lands in the
					// empty catch and ends in the null return.
					foreach (SearchResult searchResult in directorySearcher.FindAll())
					{
						string samAccountName = (searchResult.Properties.Contains("samaccountname") ? searchResult.Properties["samaccountname"][0].ToString() : "");
						return this.FindBySamAccountName(domain, samAccountName);
					}
				}
				catch
				{
				}
				finally
				{
					directorySearcher.Dispose();
					if (Config.DomainAuthenticationExtraLogging)
					{
						quaravan.Core.Log.Logger.Test("FindByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 72).Info("FindByPin", new object[0]);
					}
					if (Config.DomainAuthenticationDebugSleep > 0)
					{
						Thread.Sleep(Config.DomainAuthenticationDebugSleep);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves an account by SamAccountName and returns null when the directory has none. It
		/// has no catch, so a failure to reach or bind to the domain propagates;
		/// ValidateBySamAccountName and the AD branch of TryValidateBySamAccountName do not catch
		/// it either, while the two searches above absorb it.
		/// </summary>
		private UserPrincipal FindBySamAccountName(IDomain domain, string userName)
		{
			PrincipalContext principalContext = null;
			UserPrincipal userPrincipal;
			try
			{
				// Without configured credentials the context targets the domain the machine
				// belongs to under the process identity; with them it binds to domain.Host as the
				// service account.
				if (string.IsNullOrEmpty(domain.Credential.Username))
				{
					principalContext = new PrincipalContext(ContextType.Domain);
				}
				else
				{
					principalContext = new PrincipalContext(ContextType.Domain, domain.Host, domain.Credential.Username, domain.Credential.Password);
				}
				userPrincipal = UserPrincipal.FindByIdentity(principalContext, IdentityType.SamAccountName, userName);
			}
			finally
			{
				// The null check covers a constructor that threw before assignment. The context is
				// released before the principal is handed back.
				if (principalContext != null)
				{
					principalContext.Dispose();
				}
				if (Config.DomainAuthenticationExtraLogging)
				{
					quaravan.Core.Log.Logger.Test("FindBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 90).Info("FindBySamAccountName", new object[0]);
				}
				if (Config.DomainAuthenticationDebugSleep > 0)
				{
					Thread.Sleep(Config.DomainAuthenticationDebugSleep);
				}
			}
			return userPrincipal;
		}

		/// <summary>
		/// Checks a password by binding to domain.Host as the user and looking that user up under
		/// the same bind; a found principal means the credentials were accepted.
		/// byUserPrincipalName decides whether userName is matched as a UPN or as a SamAccountName.
		/// Every failure ends in null, so callers cannot tell a wrong password, an unknown account
		/// and an unreachable server apart by the result.
		/// </summary>
		private UserPrincipal ValidateUserWithPassword(IDomain domain, string userName, string password, bool byUserPrincipalName)
		{
			UserPrincipal userPrincipal;
			try
			{
				using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain, domain.Host, userName, password))
				{
					// The using block disposes the context as soon as the lookup returns; only the
					// principal leaves the method.
					userPrincipal = UserPrincipal.FindByIdentity(principalContext, (byUserPrincipalName ? IdentityType.UserPrincipalName : IdentityType.SamAccountName), userName);
				}
			}
			catch (PrincipalServerDownException principalServerDownException)
			{
				// An unreachable server is reported twice: in the system log with domain name and
				// user, and as an event from the event.domain.server.down key. Any other exception
				// only reaches the system log with its message.
				quaravan.Core.Log.Logger.System("ValidateUserWithPassword", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 101).Error(string.Concat(new string[] { "Server=", domain.Name, " userName=", userName, " Exception:", principalServerDownException.Message }), new object[0]);
				EventLogger.Error("event.domain.server.down", new string[] { userName, domain.Name });
				userPrincipal = null;
				return userPrincipal;
			}
			catch (Exception exception)
			{
				quaravan.Core.Log.Logger.System("ValidateUserWithPassword", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 105).Error(exception.Message, new object[0]);
				userPrincipal = null;
				return userPrincipal;
			}
			finally
			{
				// The finally also runs after the catch blocks return, so the extra log and pause
				// follow successful and failed checks alike.
				if (Config.DomainAuthenticationExtraLogging)
				{
					quaravan.Core.Log.Logger.Test("ValidateUserWithPassword", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 108).Info("ValidateUserWithPassword", new object[0]);
				}
				if (Config.DomainAuthenticationDebugSleep > 0)
				{
					Thread.Sleep(Config.DomainAuthenticationDebugSleep);
				}
			}
			return userPrincipal;
		}

		/// <summary>
		/// Returns null when the account may log in, otherwise the AuthException of the first
		/// failing check, in this order: disabled flag, lockout, expiry. Callers either throw the
		/// result or treat any non-null result as a reason to skip the account.
		/// </summary>
		private AuthException IsUserEnabled(UserPrincipal user)
		{
			bool isEnabled = true;
			try
			{
				// The log below reports an account as disabled when bit value 2 of
				// useraccountcontrol is set. For example, 514 has that bit and counts as disabled,
				// and 512 does not. If the attribute cannot be read, isEnabled stays true and the
				// account counts as enabled; the failure is only logged.
				isEnabled = !Convert.ToBoolean((int)((DirectoryEntry)user.GetUnderlyingObject()).Properties["useraccountcontrol"].Value & 2);
			}
			catch (Exception exception)
			{
				quaravan.Core.Log.Logger.System("IsUserEnabled", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 121).Error(string.Concat(new string[] { "Can't detect enabled for user ", user.UserPrincipalName, " e: ", (exception != null ? exception.ToString() : null) }), new object[0]);
			}
			finally
			{
				if (Config.DomainAuthenticationExtraLogging)
				{
					quaravan.Core.Log.Logger.Test("IsUserEnabled", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 123).Info("IsUserEnabled", new object[0]);
				}
				if (Config.DomainAuthenticationDebugSleep > 0)
				{
					Thread.Sleep(Config.DomainAuthenticationDebugSleep);
				}
			}
			// A disabled account is reported before lockout is queried. When the flag could not be
			// read, the lockout and expiry checks below still apply.
			if (!isEnabled)
			{
				quaravan.Core.Log.Logger.System("IsUserEnabled", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 128).Info("User " + user.UserPrincipalName + " is disabled.", new object[0]);
				return AuthException.DomainUserNotEnabled;
			}
			if (user.IsAccountLockedOut())
			{
				quaravan.Core.Log.Logger.System("IsUserEnabled", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 131).Info("User " + user.UserPrincipalName + " is locked out.", new object[0]);
				return AuthException.DomainUserIsAccountLockedOut;
			}
			// Only an expiry date that is set and already past counts; an account with no date
			// never expires here. A date of yesterday returns DomainUserIsExpired, one of tomorrow
			// passes.
			if (user.AccountExpirationDate.HasValue && user.AccountExpirationDate.Value < DateTime.Now)
			{
				quaravan.Core.Log.Logger.System("IsUserEnabled", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 134).Info("User " + user.UserPrincipalName + " has reached expiration date.", new object[0]);
				return AuthException.DomainUserIsExpired;
			}
			return null;
		}

		/// <summary>
		/// Maps an LDAP record onto the stored user. The other sources go in as null, so only the
		/// LDAP branch of SynchronizeUser can use them, and ldapUser must be non-null for an LDAP
		/// domain.
		/// </summary>
		public void SynchronizeUserLdap(IDomain domain, LdapAuthentication.LdapUser ldapUser, ref IUser user)
		{
			this.SynchronizeUser(domain, null, ldapUser, null, null, null, ref user);
		}

		/// <summary>
		/// Azure AD counterpart; with self-enrollment on for the domain, SynchronizeUser changes
		/// nothing and user keeps the value passed in.
		/// </summary>
		public void SynchronizeUserAzureAd(IDomain domain, AzureAdAuthentication.AzureAdUser azureAdUser, ref IUser user)
		{
			this.SynchronizeUser(domain, null, null, azureAdUser, null, null, ref user);
		}

		/// <summary>
		/// AD form that also carries the card number or pin used to find the account. Both are
		/// applied only when SynchronizeUser creates a new user; an existing user keeps its stored
		/// pin and cards.
		/// </summary>
		public void SynchronizeUserAD(IDomain domain, UserPrincipal userPrincipal, string cardNumber, string pin, ref IUser user)
		{
			this.SynchronizeUser(domain, userPrincipal, null, null, cardNumber, pin, ref user);
		}

		/// <summary>
		/// AD form for name-based logins, where no card or pin is involved.
		/// </summary>
		public void SynchronizeUserAD(IDomain domain, UserPrincipal userPrincipal, ref IUser user)
		{
			this.SynchronizeUser(domain, userPrincipal, null, null, null, null, ref user);
		}

		/// <summary>
		/// Finds, creates or refreshes the stored IUser for one directory account and hands it back
		/// through the ref parameter. domain.Type picks the branch and only the matching source
		/// object is read, so that one must be non-null. When no stored user exists and auto-create
		/// is off, it throws NotAllowedToAddToDB. Other domain types, and Azure AD with
		/// self-enrollment on, match no branch: user is left as passed, possibly null, and nothing
		/// is thrown.
		/// </summary>
		private void SynchronizeUser(IDomain domain, UserPrincipal userPrincipal, LdapAuthentication.LdapUser ldapUser, AzureAdAuthentication.AzureAdUser azureAdUser, string cardNumber, string pin, ref IUser user)
		{
			if (domain.Type == DomainType.ActiveDirectory)
			{
				// Only the AD branch looks up the stored user itself; the LDAP and Azure AD
				// branches rely on the caller for that.
				if (user == null)
				{
					// The match is by SamAccountName first; if that finds nothing and the
					// directory object has a GUID, the stored user is looked up by domain and GUID
					// instead.
					user = DataBase.UserFactory.FindByName(userPrincipal.SamAccountName, true);
					if (user == null && userPrincipal.Guid.HasValue)
					{
						user = DataBase.UserFactory.FindByGuid(domain, userPrincipal.Guid.Value);
						// The stored name is replaced only when it already equals the
						// SamAccountName ignoring case, so only letter case can change: stored
						// UserA with directory usera becomes usera.
						if (user != null && user.Name.ToLower() == userPrincipal.SamAccountName.ToLower())
						{
							quaravan.Core.Log.Logger.General("SynchronizeUser", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 164).Info(null, string.Format("rename stored user '{0}' to '{1}'", user.Name, userPrincipal.SamAccountName), new object[0]);
							user.Name = userPrincipal.SamAccountName;
						}
					}
				}
				// New users are made only with DomainUserAutoCreate on; they get login type
				// Domain, this domain's id and name, the directory GUID and the domain's default
				// settings.
				if (user == null && Config.DomainUserAutoCreate)
				{
					user = DataBase.UserFactory.Create(userPrincipal.SamAccountName, UserCreatorType.IMPORT);
					user.Login.Type = LoginType.Domain;
					user.Login.DomainId = domain.Oid;
					user.Login.DomainName = domain.Name;
					// Guid is nullable, so a principal without a GUID stores an empty string.
					user.Login.Guid = userPrincipal.Guid.ToString();
					// Pin and card are only non-null on the TryValidateByPin and
					// TryValidateByCardNumber paths; other callers pass null and skip both.
					if (!string.IsNullOrEmpty(pin))
					{
						user.Pin = pin;
					}
					if (!string.IsNullOrEmpty(cardNumber))
					{
						user.AddCardNumber(cardNumber);
					}
					// From here to the quota copy the block matches the other two branches: domain
					// defaults for flags, web settings and project settings become the new user's
					// starting values.
					user.IsActivated = domain.DefaultUser.IsActivated;
					user.AccountingType = domain.DefaultUser.AccountingType;
					user.PopupType = domain.DefaultUser.PopupType;
					user.ForceDuplex = domain.DefaultUser.ForceDuplex;
					user.DefaultDuplex = domain.DefaultUser.DefaultDuplex;
					user.DefaultSimplex = domain.DefaultUser.DefaultSimplex;
					user.ForceMono = domain.DefaultUser.ForceMono;
					user.DefaultMono = domain.DefaultUser.DefaultMono;
					user.ForceErasableBlue = domain.DefaultUser.ForceErasableBlue;
					user.DoNotPrintIfLowPaper = domain.DefaultUser.DoNotPrintIfLowPaper;
					user.Ewb.DirectlyToJoblist = domain.Ewb.DirectlyToJoblist;
					user.Ewb.QuickPrint = domain.Ewb.QuickPrint;
					user.Ewb.QuickPrintNotify = domain.Ewb.QuickPrintNotify;
					user.Ewb.KeepJobsAfterPrintingDefault = domain.Ewb.KeepJobsAfterPrintingDefault;
					user.Ewb.KeepJobsAfterPrintingUserEditable = domain.Ewb.KeepJobsAfterPrintingUserEditable;
					user.Ewb.ShowPrintAndKeepButton = domain.Ewb.ShowPrintAndKeepButton;
					user.Ewb.JoblistSort = domain.Ewb.JoblistSort;
					user.Ewb.WorkflowDeleteOnLogout = domain.Ewb.WorkflowDeleteOnLogout;
					user.Ewb.WorkflowCancelRunning = domain.Ewb.WorkflowCancelRunning;
					user.Ewb.WorkflowDeleteOnError = domain.Ewb.WorkflowDeleteOnError;
					user.Ewb.WorkflowErrorTimeout = domain.Ewb.WorkflowErrorTimeout;
					user.ProjectSettings.Use = domain.ProjectSettings.Use;
					user.ProjectSettings.Required = domain.ProjectSettings.Required;
					user.ProjectSettings.SkipIfNone = domain.ProjectSettings.SkipIfNone;
					user.ProjectSettings.Manual = domain.ProjectSettings.Manual;
					user.ProjectSettings.ManualSubproject = domain.ProjectSettings.ManualSubproject;
					user.ProjectSettings.AddManual = domain.ProjectSettings.AddManual;
					// Balance and price defaults are copied only for balance accounting and quota
					// limits only for quota accounting; any other accounting type gets neither.
					if (domain.DefaultUser.AccountingType == UserAccType.Balance)
					{
						user.Balance.Value = domain.Balance.Value;
						user.Balance.Limit = domain.Balance.Limit;
						user.Balance.Warning = domain.Balance.Warning;
						user.Balance.WarnLimit = domain.Balance.WarnLimit;
						user.Balance.UseEbxPrices = domain.Balance.UseEbxPrices;
						user.Balance.Prices.BlackSmall = domain.Balance.Prices.BlackSmall;
						user.Balance.Prices.BlackLarge = domain.Balance.Prices.BlackLarge;
						user.Balance.Prices.FullColorSmall = domain.Balance.Prices.FullColorSmall;
						user.Balance.Prices.FullColorLarge = domain.Balance.Prices.FullColorLarge;
						user.Balance.Prices.TwinColorSmall = domain.Balance.Prices.TwinColorSmall;
						user.Balance.Prices.TwinColorLarge = domain.Balance.Prices.TwinColorLarge;
						user.Balance.Prices.ErasableBlueLarge = domain.Balance.Prices.ErasableBlueLarge;
						user.Balance.Prices.ErasableBlueSmall = domain.Balance.Prices.ErasableBlueSmall;
						user.Balance.Prices.ScanColor = domain.Balance.Prices.ScanColor;
						user.Balance.Prices.ScanBlack = domain.Balance.Prices.ScanBlack;
					}
					else if (domain.DefaultUser.AccountingType == UserAccType.Quota)
					{
						user.Quota.Total = domain.Quota.Total;
						user.Quota.Color = domain.Quota.Color;
						user.Quota.Print = domain.Quota.Print;
						user.Quota.Copy = domain.Quota.Copy;
						user.Quota.Scan = domain.Quota.Scan;
						user.Quota.Fax = domain.Quota.Fax;
					}
					// Records the new login name through Config; every branch does this right
					// after creating a user.
					Config.DomainOfLoginNamesAdd(user.Name);
					quaravan.Core.Log.Logger.General("SynchronizeUser", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 243).Info(domain.Name, "Create new user '" + user.Name + "'", new object[0]);
				}
				if (user != null)
				{
					// Runs for found and newly created users alike. A directory GUID that differs
					// from the stored one replaces it; when the directory has no GUID the stored
					// value is kept.
					if (userPrincipal.Guid.HasValue && !userPrincipal.Guid.Equals(new Guid(user.Login.Guid)))
					{
						user.Login.Guid = userPrincipal.Guid.ToString();
					}
					// Each default from the principal is replaced below when domain.Fields names
					// an attribute present on the underlying entry; an empty field name keeps the
					// default.
					string displayName = userPrincipal.DisplayName;
					string emailAddress = userPrincipal.EmailAddress;
					string homeDirectory = userPrincipal.HomeDirectory;
					string fullname = domain.Fields.Fullname;
					string email = domain.Fields.Email;
					string homeDirectory2 = domain.Fields.HomeDirectory;
					// An empty attribute name switches department sync off, and it is empty
					// whenever DomainUserSyncDept is off, whatever the domain configures.
					string departmentAttribute = (Config.DomainUserSyncDept ? domain.Fields.Department : string.Empty);
					// The raw DirectoryEntry is needed to read attributes whose names come from
					// configuration.
					DirectoryEntry directoryEntry = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
					if (Config.DomainAuthenticationExtraLogging)
					{
						quaravan.Core.Log.Logger.Test("SynchronizeUser", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 260).Info("SyncUser", new object[0]);
					}
					if (Config.DomainAuthenticationDebugSleep > 0)
					{
						Thread.Sleep(Config.DomainAuthenticationDebugSleep);
					}
					if (!string.IsNullOrEmpty(fullname) && directoryEntry.Properties.Contains(fullname))
					{
						displayName = directoryEntry.Properties[fullname].Value.ToString();
					}
					if (!string.IsNullOrEmpty(email) && directoryEntry.Properties.Contains(email))
					{
						emailAddress = directoryEntry.Properties[email].Value.ToString();
					}
					if (!string.IsNullOrEmpty(homeDirectory2) && directoryEntry.Properties.Contains(homeDirectory2))
					{
						homeDirectory = directoryEntry.Properties[homeDirectory2].Value.ToString();
					}
					// With no home directory from the principal or the configured attribute, the
					// domain's CustomHomeDirectory template is used with ::username replaced by
					// the stored name, e.g. home/::username for user1 gives home/user1.
					if (string.IsNullOrEmpty(homeDirectory))
					{
						homeDirectory = domain.Fields.CustomHomeDirectory.Replace("::username", user.Name);
					}
					// These four values are written on every sync, even when the directory gives
					// null or empty, so directory values replace local edits.
					user.UserPrincipalName = userPrincipal.UserPrincipalName;
					user.Fullname = displayName;
					user.PrimaryEmail = emailAddress;
					user.HomeDirectory = homeDirectory;
					// With DomainUseCompany on and a non-empty company attribute, the department
					// name becomes company / department and the plain department becomes its
					// description: North and Sales gives North / Sales described as Sales. Without
					// a company the description is the localized department.desc.created.synch
					// text.
					if (!string.IsNullOrEmpty(departmentAttribute) && directoryEntry.Properties.Contains(departmentAttribute))
					{
						string departmentName = directoryEntry.Properties[departmentAttribute].Value.ToString();
						string departmentDescription = Text.GetText("department.desc.created.synch");
						if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company) && directoryEntry.Properties.Contains(domain.Fields.Company))
						{
							string company = directoryEntry.Properties[domain.Fields.Company].Value.ToString();
							if (!string.IsNullOrEmpty(company))
							{
								departmentDescription = departmentName;
								departmentName = company + " / " + departmentName;
							}
						}
						// Departments are looked up by name and created as OrgUnit when missing,
						// so a later sync with the same combined name reuses the one created here.
						IDepartment department = DataBase.DepartmentFactory.FindByName(departmentName, true);
						if (department == null)
						{
							department = DataBase.DepartmentFactory.Create(departmentName, DepartmentType.OrgUnit, departmentDescription);
						}
						user.SetDepartment(department);
						// The return only ends the branch early; the department step is the last
						// one.
						return;
					}
				}
				else
				{
					// Reached when no stored user was found and auto-create is off.
					throw AuthException.NotAllowedToAddToDB;
				}
			}
			else if (domain.Type == DomainType.Ldap)
			{
				// No stored-user lookup happens in this branch; a null user leads to creation
				// whenever auto-create is on. The pin is copied even when the LDAP record has
				// none.
				if (user == null && Config.DomainUserAutoCreate)
				{
					user = DataBase.UserFactory.Create(ldapUser.Name, UserCreatorType.IMPORT);
					user.Login.Type = LoginType.Ldap;
					user.Login.DomainId = domain.Oid;
					user.Login.DomainName = domain.Name;
					user.Fullname = ldapUser.FullName;
					user.PrimaryEmail = ldapUser.Email;
					user.HomeDirectory = ldapUser.HomeDirectory;
					user.DistinguishedName = ldapUser.DistinguishedName;
					user.Pin = ldapUser.Pin;
					if (!string.IsNullOrEmpty(ldapUser.CardId))
					{
						user.AddCardNumber(ldapUser.CardId);
					}
					user.IsActivated = domain.DefaultUser.IsActivated;
					user.AccountingType = domain.DefaultUser.AccountingType;
					user.PopupType = domain.DefaultUser.PopupType;
					user.ForceDuplex = domain.DefaultUser.ForceDuplex;
					user.DefaultDuplex = domain.DefaultUser.DefaultDuplex;
					user.DefaultSimplex = domain.DefaultUser.DefaultSimplex;
					user.ForceMono = domain.DefaultUser.ForceMono;
					user.DefaultMono = domain.DefaultUser.DefaultMono;
					user.ForceErasableBlue = domain.DefaultUser.ForceErasableBlue;
					user.DoNotPrintIfLowPaper = domain.DefaultUser.DoNotPrintIfLowPaper;
					user.Ewb.DirectlyToJoblist = domain.Ewb.DirectlyToJoblist;
					user.Ewb.QuickPrint = domain.Ewb.QuickPrint;
					user.Ewb.QuickPrintNotify = domain.Ewb.QuickPrintNotify;
					user.Ewb.KeepJobsAfterPrintingDefault = domain.Ewb.KeepJobsAfterPrintingDefault;
					user.Ewb.KeepJobsAfterPrintingUserEditable = domain.Ewb.KeepJobsAfterPrintingUserEditable;
					user.Ewb.ShowPrintAndKeepButton = domain.Ewb.ShowPrintAndKeepButton;
					user.Ewb.JoblistSort = domain.Ewb.JoblistSort;
					user.Ewb.WorkflowDeleteOnLogout = domain.Ewb.WorkflowDeleteOnLogout;
					user.Ewb.WorkflowCancelRunning = domain.Ewb.WorkflowCancelRunning;
					user.Ewb.WorkflowDeleteOnError = domain.Ewb.WorkflowDeleteOnError;
					user.Ewb.WorkflowErrorTimeout = domain.Ewb.WorkflowErrorTimeout;
					user.ProjectSettings.Use = domain.ProjectSettings.Use;
					user.ProjectSettings.Required = domain.ProjectSettings.Required;
					user.ProjectSettings.SkipIfNone = domain.ProjectSettings.SkipIfNone;
					user.ProjectSettings.Manual = domain.ProjectSettings.Manual;
					user.ProjectSettings.ManualSubproject = domain.ProjectSettings.ManualSubproject;
					user.ProjectSettings.AddManual = domain.ProjectSettings.AddManual;
					if (domain.DefaultUser.AccountingType == UserAccType.Balance)
					{
						user.Balance.Value = domain.Balance.Value;
						user.Balance.Limit = domain.Balance.Limit;
						user.Balance.Warning = domain.Balance.Warning;
						user.Balance.WarnLimit = domain.Balance.WarnLimit;
						user.Balance.UseEbxPrices = domain.Balance.UseEbxPrices;
						user.Balance.Prices.BlackSmall = domain.Balance.Prices.BlackSmall;
						user.Balance.Prices.BlackLarge = domain.Balance.Prices.BlackLarge;
						user.Balance.Prices.FullColorSmall = domain.Balance.Prices.FullColorSmall;
						user.Balance.Prices.FullColorLarge = domain.Balance.Prices.FullColorLarge;
						user.Balance.Prices.TwinColorSmall = domain.Balance.Prices.TwinColorSmall;
						user.Balance.Prices.TwinColorLarge = domain.Balance.Prices.TwinColorLarge;
						user.Balance.Prices.ErasableBlueLarge = domain.Balance.Prices.ErasableBlueLarge;
						user.Balance.Prices.ErasableBlueSmall = domain.Balance.Prices.ErasableBlueSmall;
						user.Balance.Prices.ScanColor = domain.Balance.Prices.ScanColor;
						user.Balance.Prices.ScanBlack = domain.Balance.Prices.ScanBlack;
					}
					else if (domain.DefaultUser.AccountingType == UserAccType.Quota)
					{
						user.Quota.Total = domain.Quota.Total;
						user.Quota.Color = domain.Quota.Color;
						user.Quota.Print = domain.Quota.Print;
						user.Quota.Copy = domain.Quota.Copy;
						user.Quota.Scan = domain.Quota.Scan;
						user.Quota.Fax = domain.Quota.Fax;
					}
					Config.DomainOfLoginNamesAdd(user.Name);
					quaravan.Core.Log.Logger.General("SynchronizeUser", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 380).Info(domain.Name, "Create new user '" + user.Name + "'", new object[0]);
				}
				// Full name, e-mail, home directory and distinguished name are refreshed from the
				// LDAP record on every sync, while pin and card are only set at creation.
				if (user != null)
				{
					user.Fullname = ldapUser.FullName;
					user.PrimaryEmail = ldapUser.Email;
					user.HomeDirectory = ldapUser.HomeDirectory;
					user.DistinguishedName = ldapUser.DistinguishedName;
					// Department and company come from the LDAP record itself, not from configured
					// attributes, with the same naming rule as the AD branch.
					if (Config.DomainUserSyncDept && !string.IsNullOrEmpty(ldapUser.Department))
					{
						string departmentName = ldapUser.Department;
						string departmentDescription = Text.GetText("department.desc.created.synch");
						if (Config.DomainUseCompany && !string.IsNullOrEmpty(ldapUser.Company))
						{
							departmentDescription = ldapUser.Department;
							departmentName = ldapUser.Company + " / " + ldapUser.Department;
						}
						IDepartment department = DataBase.DepartmentFactory.FindByName(departmentName, true);
						if (department == null)
						{
							department = DataBase.DepartmentFactory.Create(departmentName, DepartmentType.OrgUnit, departmentDescription);
						}
						user.SetDepartment(department);
						return;
					}
				}
				else
				{
					throw AuthException.NotAllowedToAddToDB;
				}
			}
			else if (domain.Type == DomainType.AzureAd && !domain.AzureAd.SelfEnrollment)
			{
				// Entered only with self-enrollment off for the domain; with it on no branch runs
				// and user comes back unchanged, which is why the Azure AD callers test for null
				// after syncing. New users are named by their UPN.
				if (user == null && Config.DomainUserAutoCreate)
				{
					user = DataBase.UserFactory.Create(azureAdUser.UserPrincipalName, UserCreatorType.IMPORT);
					user.Login.Type = LoginType.AzureAd;
					user.Login.DomainId = domain.Oid;
					user.Login.DomainName = domain.Name;
					user.Fullname = azureAdUser.FullName;
					user.PrimaryEmail = azureAdUser.Email;
					user.HomeDirectory = azureAdUser.HomeDirectory;
					user.AzureAdObjectId = azureAdUser.ObjectId;
					user.Pin = azureAdUser.Pin;
					if (!string.IsNullOrEmpty(azureAdUser.CardNumber))
					{
						user.AddCardNumber(azureAdUser.CardNumber);
					}
					// An alias is added only when no stored user already has it as name, alias or
					// UPN.
					if (!string.IsNullOrEmpty(azureAdUser.Alias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(azureAdUser.Alias, true) == null)
					{
						user.AddAlias(azureAdUser.Alias);
					}
					user.IsActivated = domain.DefaultUser.IsActivated;
					user.AccountingType = domain.DefaultUser.AccountingType;
					user.PopupType = domain.DefaultUser.PopupType;
					user.ForceDuplex = domain.DefaultUser.ForceDuplex;
					user.DefaultDuplex = domain.DefaultUser.DefaultDuplex;
					user.DefaultSimplex = domain.DefaultUser.DefaultSimplex;
					user.ForceMono = domain.DefaultUser.ForceMono;
					user.DefaultMono = domain.DefaultUser.DefaultMono;
					user.ForceErasableBlue = domain.DefaultUser.ForceErasableBlue;
					user.DoNotPrintIfLowPaper = domain.DefaultUser.DoNotPrintIfLowPaper;
					user.Ewb.DirectlyToJoblist = domain.Ewb.DirectlyToJoblist;
					user.Ewb.QuickPrint = domain.Ewb.QuickPrint;
					user.Ewb.QuickPrintNotify = domain.Ewb.QuickPrintNotify;
					user.Ewb.KeepJobsAfterPrintingDefault = domain.Ewb.KeepJobsAfterPrintingDefault;
					user.Ewb.KeepJobsAfterPrintingUserEditable = domain.Ewb.KeepJobsAfterPrintingUserEditable;
					user.Ewb.ShowPrintAndKeepButton = domain.Ewb.ShowPrintAndKeepButton;
					user.Ewb.JoblistSort = domain.Ewb.JoblistSort;
					user.Ewb.WorkflowDeleteOnLogout = domain.Ewb.WorkflowDeleteOnLogout;
					user.Ewb.WorkflowCancelRunning = domain.Ewb.WorkflowCancelRunning;
					user.Ewb.WorkflowDeleteOnError = domain.Ewb.WorkflowDeleteOnError;
					user.Ewb.WorkflowErrorTimeout = domain.Ewb.WorkflowErrorTimeout;
					user.ProjectSettings.Use = domain.ProjectSettings.Use;
					user.ProjectSettings.Required = domain.ProjectSettings.Required;
					user.ProjectSettings.SkipIfNone = domain.ProjectSettings.SkipIfNone;
					user.ProjectSettings.Manual = domain.ProjectSettings.Manual;
					user.ProjectSettings.ManualSubproject = domain.ProjectSettings.ManualSubproject;
					user.ProjectSettings.AddManual = domain.ProjectSettings.AddManual;
					if (domain.DefaultUser.AccountingType == UserAccType.Balance)
					{
						user.Balance.Value = domain.Balance.Value;
						user.Balance.Limit = domain.Balance.Limit;
						user.Balance.Warning = domain.Balance.Warning;
						user.Balance.WarnLimit = domain.Balance.WarnLimit;
						user.Balance.UseEbxPrices = domain.Balance.UseEbxPrices;
						user.Balance.Prices.BlackSmall = domain.Balance.Prices.BlackSmall;
						user.Balance.Prices.BlackLarge = domain.Balance.Prices.BlackLarge;
						user.Balance.Prices.FullColorSmall = domain.Balance.Prices.FullColorSmall;
						user.Balance.Prices.FullColorLarge = domain.Balance.Prices.FullColorLarge;
						user.Balance.Prices.TwinColorSmall = domain.Balance.Prices.TwinColorSmall;
						user.Balance.Prices.TwinColorLarge = domain.Balance.Prices.TwinColorLarge;
						user.Balance.Prices.ErasableBlueLarge = domain.Balance.Prices.ErasableBlueLarge;
						user.Balance.Prices.ErasableBlueSmall = domain.Balance.Prices.ErasableBlueSmall;
						user.Balance.Prices.ScanColor = domain.Balance.Prices.ScanColor;
						user.Balance.Prices.ScanBlack = domain.Balance.Prices.ScanBlack;
					}
					else if (domain.DefaultUser.AccountingType == UserAccType.Quota)
					{
						user.Quota.Total = domain.Quota.Total;
						user.Quota.Color = domain.Quota.Color;
						user.Quota.Print = domain.Quota.Print;
						user.Quota.Copy = domain.Quota.Copy;
						user.Quota.Scan = domain.Quota.Scan;
						user.Quota.Fax = domain.Quota.Fax;
					}
					Config.DomainOfLoginNamesAdd(user.Name);
					quaravan.Core.Log.Logger.General("SynchronizeUser", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 488).Info(domain.Name, "Create new user '" + user.Name + "'", new object[0]);
				}
				// Refreshed on every sync; the alias check repeats, so an alias set in the
				// directory later is added once no stored user holds it.
				if (user != null)
				{
					user.Fullname = azureAdUser.FullName;
					user.PrimaryEmail = azureAdUser.Email;
					user.HomeDirectory = azureAdUser.HomeDirectory;
					user.AzureAdObjectId = azureAdUser.ObjectId;
					if (!string.IsNullOrEmpty(azureAdUser.Alias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(azureAdUser.Alias, true) == null)
					{
						user.AddAlias(azureAdUser.Alias);
					}
					// Same department rule as the other branches, with department and company read
					// from the Azure AD record.
					if (Config.DomainUserSyncDept && !string.IsNullOrEmpty(azureAdUser.Department))
					{
						string departmentName = azureAdUser.Department;
						string departmentDescription = Text.GetText("department.desc.created.synch");
						if (Config.DomainUseCompany && !string.IsNullOrEmpty(azureAdUser.Company))
						{
							departmentDescription = azureAdUser.Department;
							departmentName = azureAdUser.Company + " / " + azureAdUser.Department;
						}
						IDepartment department = DataBase.DepartmentFactory.FindByName(departmentName, true);
						if (department == null)
						{
							department = DataBase.DepartmentFactory.Create(departmentName, DepartmentType.OrgUnit, departmentDescription);
						}
						user.SetDepartment(department);
						return;
					}
				}
				else
				{
					throw AuthException.NotAllowedToAddToDB;
				}
			}
		}

		/// <summary>
		/// Re-checks the password of a known local user against the domain stored on that user.
		/// When the typed name equals the stored UPN ignoring case, the bind uses the UPN.
		/// Otherwise it uses the stored name, so a typed alias still binds as the account's
		/// SamAccountName. isAlias only affects the log text.
		/// </summary>
		internal IUser ValidateInDomain(string userName, string password, IUser user)
		{
			// The stored DomainId selects the domain; a user whose domain cannot be found gets
			// InternalError, not a password error.
			IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
			if (domain != null)
			{
				// Both sides are lowered, so user.UserPrincipalName must be non-null here.
				bool byUserPrincipalName = userName.ToLower() == user.UserPrincipalName.ToLower();
				bool isAlias = user.Aliases.Contains(userName);
				UserPrincipal userPrincipal = this.ValidateUserWithPassword(domain, (byUserPrincipalName ? user.UserPrincipalName : user.Name), password, byUserPrincipalName);
				if (userPrincipal != null)
				{
					if (byUserPrincipalName)
					{
						quaravan.Core.Log.Logger.General("ValidateInDomain", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 533).Info(null, string.Format("User '{0}' authenticated by UserPrincipalName '{1}'", user.Name, user.UserPrincipalName), new object[0]);
					}
					else
					{
						quaravan.Core.Log.Logger.General("ValidateInDomain", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 535).Info(null, string.Format("User '{0}'{1} authenticated by SamAccountName", user.Name, (isAlias ? ("(alias '" + userName + "')") : "")), new object[0]);
					}
					// A valid password is not enough: a disabled, locked or expired account throws
					// its AuthException, and only an allowed account is synchronized and returned.
					// A failed bind from any cause throws DomainUserNotValid.
					AuthException authException = this.IsUserEnabled(userPrincipal);
					if (authException == null)
					{
						this.SynchronizeUserAD(domain, userPrincipal, ref user);
						return user;
					}
					throw authException;
				}
				else
				{
					throw AuthException.DomainUserNotValid;
				}
			}
			else
			{
				throw AuthException.InternalError;
			}
		}

		/// <summary>
		/// Finds a user by name and password when no stored user is known, trying each domain in
		/// GetAll order and returning the first user it accepts, or null when none does. In AD
		/// domains a failed bind, a user stored for another domain or a blocked account moves on to
		/// the next domain, while sync errors and UserNotAllowed for an inactive user leave the
		/// method. In LDAP and Azure AD domains every exception inside the branch, including
		/// UserNotAllowed, is caught and logged, and the loop continues.
		/// </summary>
		internal IUser ValidateTryInAllDomains(string userName, string password)
		{
			quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 555).Info(null, string.Format("Try to find user for name '{0}' in the domains", userName), new object[0]);
			foreach (IDomain domain in DataBase.DomainFactory.GetAll())
			{
				if (domain.Type == DomainType.ActiveDirectory)
				{
					// SamAccountName is tried first and the UPN form only when that fails, so a
					// name valid both ways binds by SamAccountName; each attempt is a separate
					// bind.
					UserPrincipal userPrincipal = this.ValidateUserWithPassword(domain, userName, password, false);
					if (userPrincipal == null)
					{
						userPrincipal = this.ValidateUserWithPassword(domain, userName, password, true);
						if (userPrincipal != null)
						{
							quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 565).Info(domain.Name, string.Format("User '{0}' authenticated by UserPrincipalName '{1}'", userPrincipal.SamAccountName, userPrincipal.UserPrincipalName), new object[0]);
						}
					}
					else
					{
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 567).Info(domain.Name, string.Format("User '{0}' authenticated by SamAccountName", userPrincipal.SamAccountName), new object[0]);
					}
					if (userPrincipal != null)
					{
						// The stored user must be unknown or belong to this domain; a same-named
						// user of another domain is refused and the loop moves on.
						IUser localUser = DataBase.UserFactory.FindByName(userPrincipal.SamAccountName, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							// A disabled, locked or expired account skips this domain without
							// logging why.
							if (this.IsUserEnabled(userPrincipal) != null)
							{
								continue;
							}
							// localUser may be null before the call; the AD sync either fills it
							// by lookup or creation or throws, so it is non-null afterwards.
							this.SynchronizeUserAD(domain, userPrincipal, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 581).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", userPrincipal.SamAccountName), new object[0]);
					}
				}
				else if (domain.Type == DomainType.Ldap)
				{
					try
					{
						// ValidateUnknownUser returns nothing, so a rejected login can only show
						// up as an exception, which the catches below turn into a log entry.
						LdapAuthentication.ValidateUnknownUser(domain, userName, password);
						// Only a name unknown to the store is accepted: a stored user with that
						// name, even one of this same domain, is logged as belonging elsewhere and
						// the loop continues.
						IUser localUser = DataBase.UserFactory.FindByName(userName, true);
						if (localUser == null)
						{
							LdapAuthentication.LdapUser ldapUser = LdapAuthentication.GetUser(domain, userName);
							this.SynchronizeUserLdap(domain, ldapUser, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 598).Error(domain.Name, string.Format("User '{0}' exists in DB but for another ldap-domain > authentication failed", userName), new object[0]);
					}
					catch (AuthException authException)
					{
						// Rejections are logged as info and other exceptions as errors; both let
						// the loop try the next domain.
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 601).Info(domain.Name, userName + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 603).Error(domain.Name, exception);
					}
				}
				else if (domain.Type == DomainType.AzureAd)
				{
					try
					{
						// userName is replaced by the name the Azure AD check returns, and that
						// value stays in effect for the log lines and for every later domain in
						// the loop.
						userName = AzureAdAuthentication.ValidateUnknownUser(domain, userName, password);
						// As in the LDAP branch, any stored user with this name blocks the login
						// here.
						IUser localUser = DataBase.UserFactory.FindByName(userName, true);
						if (localUser == null)
						{
							AzureAdAuthentication.AzureAdUser azureAdUser = AzureAdAuthentication.GetUser(domain, userName);
							this.SynchronizeUserAzureAd(domain, azureAdUser, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 619).Error(domain.Name, string.Format("User '{0}' exists in DB but for another AzureAd > authentication failed", userName), new object[0]);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 622).Info(domain.Name, userName + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("ValidateTryInAllDomains", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 624).Error(domain.Name, exception);
					}
				}
			}
			// Null means no domain accepted the name and password.
			return null;
		}

		/// <summary>
		/// Re-checks a stored domain user by name only, without a password, when
		/// CheckUserInDomainAtEveryLogin is on; with it off the user comes back untouched and no
		/// directory is contacted. It throws InternalError for an unknown domain, UserNotFound when
		/// the account is gone and the account's own AuthException when it is blocked, and
		/// directory errors from FindBySamAccountName propagate.
		/// </summary>
		internal IUser ValidateBySamAccountName(IUser user)
		{
			if (Config.CheckUserInDomainAtEveryLogin)
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				IDomain domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
				if (domain != null)
				{
					UserPrincipal userPrincipal = this.FindBySamAccountName(domain, user.Name);
					if (userPrincipal != null)
					{
						AuthException authException = this.IsUserEnabled(userPrincipal);
						if (authException == null)
						{
							// SynchronizeUser takes the user by ref; passing a copy of the
							// reference leaves the parameter alone. Since the user is non-null,
							// the sync updates that same object, so returning user returns the
							// synchronized data.
							IUser syncedUser = user;
							this.SynchronizeUserAD(domain, userPrincipal, ref syncedUser);
							stopwatch.Stop();
							// The logged time spans domain lookup, account lookup, enabled check
							// and sync.
							quaravan.Core.Log.Logger.System("ValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 653).Info("Checked user '" + user.Name + "' in " + stopwatch.ElapsedMilliseconds + " ms", new object[0]);
							return user;
						}
						else
						{
							throw authException;
						}
					}
					else
					{
						throw AuthException.UserNotFound;
					}
				}
				else
				{
					throw AuthException.InternalError;
				}
			}
			return user;
		}

		/// <summary>
		/// Resolves a name to a stored user without a password, walking the domains in GetAll order
		/// and returning the first accepted user, or null. AD lookup errors and all sync errors
		/// leave the method; LDAP and Azure AD lookup errors are logged and skipped, but the sync
		/// and activation checks after them sit outside the try, so UserNotAllowed from there is
		/// thrown to the caller.
		/// </summary>
		internal IUser TryValidateBySamAccountName(string userName)
		{
			quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 664).Info(null, string.Format("Try to find user for name '{0}' in the domains", userName), new object[0]);
			foreach (IDomain domain in DataBase.DomainFactory.GetAll())
			{
				if (domain.Type == DomainType.ActiveDirectory)
				{
					// FindBySamAccountName has no catch, so an unreachable AD domain ends the
					// whole search with its exception.
					UserPrincipal userPrincipal = this.FindBySamAccountName(domain, userName);
					if (userPrincipal != null)
					{
						IUser user = DataBase.UserFactory.FindByName(userPrincipal.SamAccountName, true);
						// Here every branch accepts a stored user of this same domain, unlike the
						// LDAP and Azure AD branches of ValidateTryInAllDomains.
						if (user == null || user.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 672).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}'", userPrincipal.SamAccountName, domain.Name, domain.Host), new object[0]);
							// A blocked account is skipped without logging its reason, and the
							// next domain is tried.
							if (this.IsUserEnabled(userPrincipal) == null)
							{
								this.SynchronizeUserAD(domain, userPrincipal, ref user);
								// The activation check runs after sync, so a newly created user is
								// judged by the domain's IsActivated default.
								if (!user.IsActivated)
								{
									throw AuthException.UserNotAllowed;
								}
								return user;
							}
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 682).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", userPrincipal.SamAccountName), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.Ldap)
				{
					// ldapUser stays null when GetUser throws, so the block below is skipped and
					// the next domain is tried.
					LdapAuthentication.LdapUser ldapUser = null;
					try
					{
						ldapUser = LdapAuthentication.GetUser(domain, userName);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 690).Info(domain.Name, userName + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 692).Error(domain.Name, exception);
					}
					if (ldapUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(ldapUser.Name, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 697).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}'", ldapUser.Name, domain.Name, domain.Host), new object[0]);
							this.SynchronizeUserLdap(domain, ldapUser, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 705).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", ldapUser.Name), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.AzureAd)
				{
					AzureAdAuthentication.AzureAdUser azureAdUser = null;
					try
					{
						azureAdUser = AzureAdAuthentication.GetUser(domain, userName);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 713).Info(domain.Name, userName + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 715).Error(domain.Name, exception);
					}
					if (azureAdUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(azureAdUser.UserPrincipalName, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 720).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}'", azureAdUser.UserPrincipalName, domain.Name, domain.Host), new object[0]);
							this.SynchronizeUserAzureAd(domain, azureAdUser, ref localUser);
							// Null after sync means this domain has self-enrollment on and no
							// stored user was given; the loop tries the next domain.
							if (localUser == null)
							{
								continue;
							}
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateBySamAccountName", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 728).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", azureAdUser.UserPrincipalName), new object[0]);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same walk as TryValidateBySamAccountName, matching a pin instead of a name, with the pin
		/// masked in every log line. For AD domains the pin goes to the sync so a newly created
		/// user stores it; an existing user keeps its stored pin.
		/// </summary>
		internal IUser TryValidateByPin(string pin)
		{
			quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 737).Info(null, string.Format("Try to find user for pin '{0}' in the domains", MaskPin(pin)), new object[0]);
			foreach (IDomain domain in DataBase.DomainFactory.GetAll())
			{
				if (domain.Type == DomainType.ActiveDirectory)
				{
					// FindByPin absorbs its own errors and returns null, so an AD failure here
					// only moves on to the next domain.
					UserPrincipal userPrincipal = this.FindByPin(domain, pin);
					if (userPrincipal != null)
					{
						IUser user = DataBase.UserFactory.FindByName(userPrincipal.SamAccountName, true);
						if (user == null || user.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 745).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for pin > '{3}'", new object[]
							{
								userPrincipal.SamAccountName,
								domain.Name,
								domain.Host,
								MaskPin(pin)
							}), new object[0]);
							// A blocked account is skipped; a later domain may still match the
							// same pin.
							if (this.IsUserEnabled(userPrincipal) == null)
							{
								// Card slot null, pin slot filled; the order matters because both
								// are strings.
								this.SynchronizeUserAD(domain, userPrincipal, null, pin, ref user);
								if (!user.IsActivated)
								{
									throw AuthException.UserNotAllowed;
								}
								return user;
							}
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 755).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", userPrincipal.SamAccountName), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.Ldap)
				{
					LdapAuthentication.LdapUser ldapUser = null;
					try
					{
						// LDAP and Azure AD run their own pin search; an exception leaves the
						// record null and is logged with the pin masked.
						ldapUser = LdapAuthentication.FindByPin(domain, pin);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 763).Info(domain.Name, MaskPin(pin) + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 765).Error(domain.Name, exception);
					}
					if (ldapUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(ldapUser.Name, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 770).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for pin > '{3}'", new object[]
							{
								ldapUser.Name,
								domain.Name,
								domain.Host,
								MaskPin(pin)
							}), new object[0]);
							this.SynchronizeUserLdap(domain, ldapUser, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 778).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", ldapUser.Name), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.AzureAd)
				{
					AzureAdAuthentication.AzureAdUser azureAdUser = null;
					try
					{
						azureAdUser = AzureAdAuthentication.FindByPin(domain, pin);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 786).Info(domain.Name, MaskPin(pin) + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 788).Error(domain.Name, exception);
					}
					if (azureAdUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(azureAdUser.UserPrincipalName, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 793).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for pin > '{3}'", new object[]
							{
								azureAdUser.UserPrincipalName,
								domain.Name,
								domain.Host,
								MaskPin(pin)
							}), new object[0]);
							this.SynchronizeUserAzureAd(domain, azureAdUser, ref localUser);
							// Null means self-enrollment is on for this domain; the search goes
							// on.
							if (localUser == null)
							{
								continue;
							}
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByPin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 801).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", azureAdUser.UserPrincipalName), new object[0]);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same walk as TryValidateByPin, matching a card number; for AD domains the card is added
		/// to a newly created user. Unlike the pin, the card number appears unmasked in the log
		/// lines.
		/// </summary>
		internal IUser TryValidateByCardNumber(string cardNumber)
		{
			quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 810).Info(null, string.Format("Try to find user for card '{0}' in the domains", cardNumber), new object[0]);
			foreach (IDomain domain in DataBase.DomainFactory.GetAll())
			{
				if (domain.Type == DomainType.ActiveDirectory)
				{
					// FindByCardNumber returns null when the domain has no card attribute
					// configured or on any error, so such AD domains are passed over.
					UserPrincipal userPrincipal = this.FindByCardNumber(domain, cardNumber);
					if (userPrincipal != null)
					{
						IUser user = DataBase.UserFactory.FindByName(userPrincipal.SamAccountName, true);
						if (user == null || user.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 818).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for card > '{3}'", new object[]
							{
								userPrincipal.SamAccountName,
								domain.Name,
								domain.Host,
								cardNumber
							}), new object[0]);
							if (this.IsUserEnabled(userPrincipal) == null)
							{
								// The card goes in the card slot and null in the pin slot;
								// swapping them would store the card as a pin.
								this.SynchronizeUserAD(domain, userPrincipal, cardNumber, null, ref user);
								if (!user.IsActivated)
								{
									throw AuthException.UserNotAllowed;
								}
								return user;
							}
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 828).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", userPrincipal.SamAccountName), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.Ldap)
				{
					LdapAuthentication.LdapUser ldapUser = null;
					try
					{
						ldapUser = LdapAuthentication.FindByCardNumber(domain, cardNumber);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 836).Info(domain.Name, cardNumber + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 838).Error(domain.Name, exception);
					}
					if (ldapUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(ldapUser.Name, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 843).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for card > '{3}'", new object[]
							{
								ldapUser.Name,
								domain.Name,
								domain.Host,
								cardNumber
							}), new object[0]);
							this.SynchronizeUserLdap(domain, ldapUser, ref localUser);
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 851).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", ldapUser.Name), new object[0]);
						}
					}
				}
				else if (domain.Type == DomainType.AzureAd)
				{
					AzureAdAuthentication.AzureAdUser azureAdUser = null;
					try
					{
						azureAdUser = AzureAdAuthentication.FindByCardNumber(domain, cardNumber);
					}
					catch (AuthException authException)
					{
						quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 859).Info(domain.Name, cardNumber + "-->" + authException.Message, new object[0]);
					}
					catch (Exception exception)
					{
						quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 861).Error(domain.Name, exception);
					}
					if (azureAdUser != null)
					{
						IUser localUser = DataBase.UserFactory.FindByName(azureAdUser.UserPrincipalName, true);
						if (localUser == null || localUser.Login.DomainId.Equals(domain.Oid))
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 866).Info(domain.Name, string.Format("User '{0}' found in domain '{1}' on '{2}' for card > '{3}'", new object[]
							{
								azureAdUser.UserPrincipalName,
								domain.Name,
								domain.Host,
								cardNumber
							}), new object[0]);
							this.SynchronizeUserAzureAd(domain, azureAdUser, ref localUser);
							if (localUser == null)
							{
								continue;
							}
							if (!localUser.IsActivated)
							{
								throw AuthException.UserNotAllowed;
							}
							return localUser;
						}
						else
						{
							quaravan.Core.Log.Logger.General("TryValidateByCardNumber", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 874).Error(domain.Name, string.Format("User '{0}' exists in DB but for another domain > authentication failed", azureAdUser.UserPrincipalName), new object[0]);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Writes a card ID to the domain's card attribute for this user. Failures never reach the
		/// caller; they are logged and reported as an error event. userAtDomain is set before the try so
		/// the handler can name the user, and it stays empty if the failure comes earlier.
		/// </summary>
		public void UpdateCardId(string ipOrSerial, IUser user, IDomain domain, string cardId)
		{
			string userAtDomain = string.Empty;
			try
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				userAtDomain = user.Name + "@" + domain.Name;
				quaravan.Core.Log.Logger.General("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 889).Info(ipOrSerial, "UpdateCardId for user " + userAtDomain + " to cardId='" + cardId + "' started.", new object[0]);
				// The account is resolved again by the stored name; its underlying DirectoryEntry
				// is the object that gets written.
				UserPrincipal userPrincipal = this.FindBySamAccountName(domain, user.Name);
				DirectoryEntry directoryEntry = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
				string oldCardId = string.Empty;
				try
				{
					// An absent attribute has a null Value, so ToString throws and the empty catch
					// leaves oldCardId empty, meaning no old card.
					oldCardId = directoryEntry.Properties[domain.Fields.CardNumber].Value.ToString();
				}
				catch (Exception)
				{
				}
				// An existing card is kept unless CardAssignOverwritesOldCardIds is on: old 1111,
				// new 2222 and the flag off leaves 1111 and writes nothing. With no old card, 2222
				// is written either way.
				if (!string.IsNullOrEmpty(oldCardId) && !Config.CardAssignOverwritesOldCardIds)
				{
					quaravan.Core.Log.Logger.General("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 899).Info(ipOrSerial, "OldCardId '" + oldCardId + "' for user " + userAtDomain + " found. Will not be overwritten with " + cardId, new object[0]);
				}
				else
				{
					// An empty cardId clears the attribute instead of writing an empty string.
					if (string.IsNullOrEmpty(cardId))
					{
						directoryEntry.Properties[domain.Fields.CardNumber].Clear();
					}
					else
					{
						directoryEntry.Properties[domain.Fields.CardNumber].Value = cardId;
					}
					// Nothing reaches the directory before CommitChanges, and the success log and
					// event follow only after it returns.
					directoryEntry.CommitChanges();
					if (Config.DomainAuthenticationExtraLogging)
					{
						quaravan.Core.Log.Logger.Test("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 910).Info("UpdateCardId", new object[0]);
					}
					if (Config.DomainAuthenticationDebugSleep > 0)
					{
						Thread.Sleep(Config.DomainAuthenticationDebugSleep);
					}
					if (string.IsNullOrEmpty(oldCardId))
					{
						quaravan.Core.Log.Logger.General("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 914).Info(ipOrSerial, "New CardId for user " + userAtDomain + ": '" + cardId + "' set in " + stopwatch.ElapsedMilliseconds + " ms", new object[0]);
					}
					else
					{
						quaravan.Core.Log.Logger.General("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 916).Info(ipOrSerial, "New CardId for user " + userAtDomain + ": '" + cardId + "' set in " + stopwatch.ElapsedMilliseconds + " ms. Overwritten old CardId: '" + oldCardId + "'", new object[0]);
					}
					EventLogger.Info("event.card_assign.update_ad.success", new string[] { cardId, userAtDomain });
				}
			}
			catch (Exception exception)
			{
				quaravan.Core.Log.Logger.General("UpdateCardId", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 920).Error(ipOrSerial, string.Concat(new string[] { "Error while updateding CardId to '", cardId, "' for user ", userAtDomain, ". Error:", (exception != null ? exception.ToString() : null) }), new object[0]);
				EventLogger.Error("event.card_assign.update_ad.error", new string[] { cardId, userAtDomain, exception.Message });
			}
		}

		/// <summary>
		/// Writes a pin to the domain's pin attribute. It returns the pin now expected to be in
		/// effect: the old one when it is kept, otherwise the requested one. After a caught
		/// failure, the user's current pin is returned.
		/// </summary>
		public string UpdatePin(IUser user, IDomain domain, string pin, bool alwaysOverwrite)
		{
			string userAtDomain = string.Empty;
			try
			{
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				userAtDomain = user.Name + "@" + domain.Name;
				quaravan.Core.Log.Logger.General("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 932).Info(userAtDomain, "UpdatePin to pin='" + MaskPin(pin) + "' started.", new object[0]);
				UserPrincipal userPrincipal = this.FindBySamAccountName(domain, user.Name);
				DirectoryEntry directoryEntry = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
				string oldPin = string.Empty;
				try
				{
					// As in UpdateCardId, a missing attribute leaves oldPin empty and counts as "no
					// old pin".
					oldPin = directoryEntry.Properties[domain.Fields.Pin].Value.ToString();
				}
				catch (Exception)
				{
				}
				// alwaysOverwrite bypasses PinUpdateOverwritesOldPin. With old 1234, new 5678,
				// alwaysOverwrite false and the flag off, nothing is written and 1234 is returned;
				// with either switch on, 5678 is written and returned.
				if (!alwaysOverwrite && !string.IsNullOrEmpty(oldPin) && !Config.PinUpdateOverwritesOldPin)
				{
					quaravan.Core.Log.Logger.General("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 943).Info(userAtDomain, "OldPin '" + MaskPin(oldPin) + "' found. Will not be overwritten with " + MaskPin(pin), new object[0]);
					// Keeping the old pin is reported as an event as well, with both pins masked.
					EventLogger.Info("event.pin.update_ad.overwritten", new string[] { MaskPin(pin), userAtDomain, MaskPin(oldPin) });
					return oldPin;
				}
				// An empty pin clears the attribute, and that empty pin is then returned as the
				// one in effect.
				if (string.IsNullOrEmpty(pin))
				{
					directoryEntry.Properties[domain.Fields.Pin].Clear();
				}
				else
				{
					directoryEntry.Properties[domain.Fields.Pin].Value = pin;
				}
				directoryEntry.CommitChanges();
				if (Config.DomainAuthenticationExtraLogging)
				{
					quaravan.Core.Log.Logger.Test("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 956).Info("UpdatePin", new object[0]);
				}
				if (Config.DomainAuthenticationDebugSleep > 0)
				{
					Thread.Sleep(Config.DomainAuthenticationDebugSleep);
				}
				if (string.IsNullOrEmpty(oldPin))
				{
					quaravan.Core.Log.Logger.General("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 960).Info(userAtDomain, "New Pin '" + MaskPin(pin) + "' set in " + stopwatch.ElapsedMilliseconds + " ms", new object[0]);
				}
				else
				{
					quaravan.Core.Log.Logger.General("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 962).Info(userAtDomain, "New Pin '" + MaskPin(pin) + "' set in " + stopwatch.ElapsedMilliseconds + " ms. Overwritten old Pin: '" + MaskPin(oldPin) + "'", new object[0]);
				}
				EventLogger.Info("event.pin.update_ad.success", new string[] { MaskPin(pin), userAtDomain });
			}
			catch (Exception exception)
			{
				quaravan.Core.Log.Logger.General("UpdatePin", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Auth\\DomainAuthentication.cs", 966).Error(userAtDomain, string.Concat(new string[] { "Error while updateding Pin to '", MaskPin(pin), "' for user ", userAtDomain, ". Error:", (exception != null ? exception.ToString() : null) }), new object[0]);
				EventLogger.Error("event.pin.update_ad.error", new string[] { MaskPin(pin), userAtDomain, exception.Message });
				// The fallback is the locally stored pin, which may differ from the value the
				// directory holds.
				return user.Pin;
			}
			return pin;
		}
	}
}
