/*
 * Imports user accounts from a directory into the application's user database, for Active
 * Directory (through System.DirectoryServices.AccountManagement), LDAP or Azure AD. Callers get a
 * named instance from Create and queue it with Synchronize or SynchronizeTask. One background
 * thread started by InitSyncProcess takes the first Queued instance from a static list, or from a
 * per-tenant list on a small-business host, and calls Run, which picks the method for the domain
 * type. Each of these methods matches directory users to DB users, updates the matches through
 * UpdateWhileImport and gathers unknown users for one bulk create. It then sets aliases, PINs and
 * PIN e-mails for the new users and deletes or deactivates DB users of the domain that were not
 * matched. State, Imported, CountAll and LastError are set on the worker thread and read by
 * callers that poll progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Diagnostics;
using System.Linq;
using quaravan.Core.Auth;
using static quaravan.Core.Auth.AzureAdAuthentication;
using static quaravan.Core.Auth.LdapAuthentication;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Sync
{
	/// <summary>
	/// Instances are keyed by Name inside their queue. Create returns an existing instance with
	/// that name instead of adding a second one, so settings stored in the fields below carry over
	/// from one run to the next under the same name.
	/// </summary>
	internal sealed class SyncProcess
	{
		/// <summary>
		/// Lifecycle: the constructor and Create set Created, Synchronize sets Queued, and a Run
		/// method sets Running after its checks pass. Finished is set in the finally block of
		/// RunActiveDirectory, RunLdap and RunAzureAd, so a run that returns early because of the
		/// state or licence check also ends as Finished.
		/// </summary>
		internal enum SyncState
		{
			Created,
			Queued,
			Running,
			Finished
		}

		/// <summary>
		/// Assigned only by Synchronize and null before it, which is why DomainName checks for null
		/// and Run must not be reached without a prior Synchronize.
		/// </summary>
		private IDomain domain;

		/// <summary>
		/// The sync flags below start as true and are changed only by SynchronizeTask. A later
		/// plain Synchronize on the same reused instance keeps whatever values an earlier
		/// SynchronizeTask stored.
		/// </summary>
		private bool addNewUser = true;

		private bool syncDisplayName = true;

		private bool syncEmail = true;

		private bool syncHomeDir = true;

		private bool syncDepartment = true;

		private bool syncCard = true;

		private bool syncPin = true;

		/// <summary>
		/// randomPin, randomPinLength and emailPin are first copied from domain.Import in
		/// Synchronize and then overwritten by SynchronizeTask when that is the entry point.
		/// </summary>
		private bool randomPin;

		private int randomPinLength;

		private bool emailPin;

		/// <summary>
		/// Set to true by SynchronizeTask and never reset in this class. While true,
		/// UpdateWhileImport skips PIN generation and PIN e-mails for existing users, and only
		/// newly created users get them.
		/// </summary>
		private bool task;

		/// <summary>
		/// Compared by value with Name in every UpdateWhileImport overload and in the worker loop
		/// to pick manual-import behaviour, where the sync attributes come from the domain's
		/// configured field mappings.
		/// </summary>
		internal static readonly string ManuallyStartedUserImport = $"{(char)2} manually started user import{(char)2}";

		/// <summary>
		/// When true, progress is also written to the event log: start, total count, every 100th
		/// import, and success or failure.
		/// </summary>
		private bool taskManuallyExecuted;

		/// <summary>
		/// syncAliasRemoveOld applies only to newly created users. For existing users
		/// UpdateWhileImport uses domain.Fields.AliasRemoveOld instead.
		/// </summary>
		private bool syncAlias = true;

		private bool syncAliasRemoveOld = true;

		private bool syncAliasRemoveSpaces = true;

		public string Name { get; private set; }

		public SyncState State { get; private set; }

		public string DomainName => (domain == null) ? string.Empty : domain.Name;

		/// <summary>
		/// Counts new users queued for creation plus existing users whose UpdateWhileImport
		/// finished without an exception. The self-enrollment path counts every DB user it finds.
		/// </summary>
		public long Imported { get; private set; }

		/// <summary>
		/// Total from the directory query. The Azure AD path lowers it for each disabled, guest or
		/// filtered-out user, while the Active Directory and LDAP paths keep the raw total.
		/// </summary>
		public long CountAll { get; private set; }

		/// <summary>
		/// Empty after Synchronize. It is set to a localized message only when a whole run fails in
		/// its outer catch; errors for single users do not touch it.
		/// </summary>
		public string LastError { get; private set; }

		/// <summary>
		/// Queue for a normal host, used by Create, FindInstance and the worker thread.
		/// </summary>
		private static List<SyncProcess> queue = new List<SyncProcess>();

		/// <summary>
		/// Per-tenant queues keyed by uid and filled by InitSmallBusiness. The ConcurrentDictionary
		/// indexer throws KeyNotFoundException if SmallBusiness.StaticUid was never added, so
		/// InitSmallBusiness must run before Create, FindInstance or the worker touch it on a
		/// small-business host.
		/// </summary>
		private static ConcurrentDictionary<string, List<SyncProcess>> queueSmallBusiness = new ConcurrentDictionary<string, List<SyncProcess>>();

		/// <summary>
		/// Private so that instances are only made through Create, which also registers them in the
		/// matching queue.
		/// </summary>
		private SyncProcess(string name)
		{
			Name = name;
			State = SyncState.Created;
		}

		/// <summary>
		/// Setting Queued is what lets the worker thread pick this instance up. Counters and
		/// LastError are reset here, so progress read from a reused instance starts again from
		/// zero.
		/// </summary>
		public void Synchronize(IDomain domain)
		{
			this.domain = domain;
			State = SyncState.Queued;
			Imported = 0L;
			CountAll = 0L;
			LastError = string.Empty;
			randomPin = domain.Import.GenerateRandomPin;
			randomPinLength = domain.Import.RandomPinLength;
			emailPin = domain.Import.EmailPin;
		}

		/// <summary>
		/// Synchronize must run first: it copies the PIN settings from domain.Import, and the
		/// assignments below then replace them with the task's own values.
		/// </summary>
		public void SynchronizeTask(IDomain domain, bool addNewUser, bool syncDisplayName, bool syncEmail, bool syncHomeDir, bool syncDepartment, bool syncCard, bool syncPin, bool randomPin, int randomPinLength, bool emailPin, bool taskManuallyExecuted, bool syncAlias, bool syncAliasRemoveOld, bool syncAliasRemoveSpaces)
		{
			Synchronize(domain);
			this.addNewUser = addNewUser;
			this.syncDisplayName = syncDisplayName;
			this.syncEmail = syncEmail;
			this.syncHomeDir = syncHomeDir;
			this.syncDepartment = syncDepartment;
			this.syncCard = syncCard;
			this.syncPin = syncPin;
			this.randomPin = randomPin;
			this.randomPinLength = randomPinLength;
			this.emailPin = emailPin;
			task = true;
			this.taskManuallyExecuted = taskManuallyExecuted;
			this.syncAlias = syncAlias;
			this.syncAliasRemoveOld = syncAliasRemoveOld;
			this.syncAliasRemoveSpaces = syncAliasRemoveSpaces;
		}

		/// <summary>
		/// For an unknown type only an error is logged and State stays Queued. The worker loop
		/// still removes the instance from its queue after Run returns.
		/// </summary>
		private void Run()
		{
			if (domain.Type == DomainType.ActiveDirectory)
			{
				RunActiveDirectory();
			}
			else if (domain.Type == DomainType.Ldap)
			{
				RunLdap();
			}
			else if (domain.Type == DomainType.AzureAd)
			{
				RunAzureAd();
			}
			else
			{
				Logger.System(nameof(Run)).Error("Unknown DomainType " + domain.Type);
			}
		}

		/// <summary>
		/// Enumerates all user principals under the domain host or container, filters them by OU
		/// and group, and matches each one to the DB by Guid. Per-user errors are caught inside the
		/// loop, so one bad account does not stop the run.
		/// </summary>
		private void RunActiveDirectory()
		{
			PrincipalContext principalContext = null;
			PrincipalSearcher principalSearcher = null;
			try
			{
				// Because this return is inside the try, the finally block still disposes the
				// (still null) objects and sets State to Finished.
				if (State != SyncState.Queued)
				{
					return;
				}
				// Unless the installation is a pro version or the product name equals the given
				// string, only the domain reported by Helper.GetLocalDomainName may be synced.
				// Refused runs end as Finished with LastError left empty.
				if (!Core.App.Installation.ProVersion && !(ApplicationInfo.Product.Name == "MOPS") && domain.Name != Helper.GetLocalDomainName())
				{
					Logger.System(nameof(RunActiveDirectory)).Error("User synchronization only available for local domain '{0}', but domain '{1}' given", Helper.GetLocalDomainName(), domain.Name);
					return;
				}
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				State = SyncState.Running;
				Logger.System(nameof(RunActiveDirectory)).Info("Start synchronization for domain '{0}'", domain.Name);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.started", Name, domain.Name);
				}
				// Starts as every user of this domain in the DB. Each directory user matched by
				// Guid is removed from the list below, and whatever is left at the end is deleted
				// or deactivated. Users excluded by the OU or group filter and users without a
				// Guid stay in the list, so they are treated like users missing from the
				// directory. A user whose processing threw is kept if its DB row can be found.
				List<OID> remainingOids = DataBase.UserFactory.GetAllOidsForDomain(domain.Oid);
				// Without a configured user name, PrincipalContext binds with the credentials of
				// the running process. A non-empty Container limits the search root to that
				// container.
				if (string.IsNullOrEmpty(domain.Credential.Username))
				{
					principalContext = ((!string.IsNullOrEmpty(domain.Container)) ? new PrincipalContext(ContextType.Domain, domain.Host, domain.Container) : new PrincipalContext(ContextType.Domain, domain.Host));
				}
				else
				{
					principalContext = ((!string.IsNullOrEmpty(domain.Container)) ? new PrincipalContext(ContextType.Domain, domain.Host, domain.Container, domain.Credential.Username, domain.Credential.Password) : new PrincipalContext(ContextType.Domain, domain.Host, domain.Credential.Username, domain.Credential.Password));
				}
				if (Core.App.Config.DomainAuthenticationExtraLogging)
				{
					Logger.Test(nameof(RunActiveDirectory)).Info("SyncProcess Init");
				}
				// A configurable pause used at several points of the AD path. Values of zero or
				// less skip it.
				if (Core.App.Config.DomainAuthenticationDebugSleep > 0)
				{
					System.Threading.Thread.Sleep(Core.App.Config.DomainAuthenticationDebugSleep);
				}
				List<string> ouFilter = domain.OuFilter;
				List<string> groupFilter = domain.GroupFilter;
				if (ouFilter.Count > 0)
				{
					Logger.System(nameof(RunActiveDirectory)).Info("OuFilter active: " + string.Join(" ", ouFilter.ToArray()));
				}
				if (groupFilter.Count > 0)
				{
					Logger.System(nameof(RunActiveDirectory)).Info("GroupFilter active: " + string.Join(" ", groupFilter.ToArray()));
				}
				// The UserPrincipal serves as a query-by-example filter. Setting Enabled to true
				// makes FindAll return only enabled accounts, so disabled ones are neither
				// imported nor removed from remainingOids.
				UserPrincipal userPrincipal = new UserPrincipal(principalContext);
				if (domain.Import.IgnoreDisabledUserAccounts)
				{
					userPrincipal.Enabled = true;
				}
				principalSearcher = new PrincipalSearcher(userPrincipal);
				using PrincipalSearchResult<Principal> principalSearchResult = principalSearcher.FindAll();
				if (Core.App.Config.DomainAuthenticationExtraLogging)
				{
					Logger.Test(nameof(RunActiveDirectory)).Info("SyncProcess FindAll");
				}
				if (Core.App.Config.DomainAuthenticationDebugSleep > 0)
				{
					System.Threading.Thread.Sleep(Core.App.Config.DomainAuthenticationDebugSleep);
				}
				bool doSyncLog = true;
				// CountAll is the count of every principal returned, including those later skipped
				// by the filters, so Imported can stay well below it.
				CountAll = principalSearchResult.Count();
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.countall", Name, CountAll.ToString() ?? "");
				}
				List<SyncUser> newUsers = new List<SyncUser>();
				HashSet<string> hashSetGroups = new HashSet<string>();
				// When enabled, each filter group is expanded once, recursively, into a set of
				// sAMAccountNames compared case-insensitively. Each user is then checked against
				// that set instead of calling GetAuthorizationGroups per user. A group that cannot
				// be found or read is logged and contributes no members.
				if (Core.App.Config.DomainAuthenticationPrecomputeGroups)
				{
					hashSetGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					if (groupFilter.Count > 0)
					{
						Stopwatch groupStopwatch = Stopwatch.StartNew();
						Logger.System(nameof(RunActiveDirectory)).Info("DomainAuthenticationPrecomputeGroups start for " + groupFilter.Count + " groups");
						foreach (string groupName in groupFilter)
						{
							try
							{
								GroupPrincipal groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, groupName);
								if (groupPrincipal != null)
								{
									foreach (Principal member in groupPrincipal.GetMembers(recursive: true))
									{
										if (member is UserPrincipal memberUser)
										{
											hashSetGroups.Add(memberUser.SamAccountName);
										}
									}
								}
							}
							catch (Exception ex)
							{
								Logger.System(nameof(RunActiveDirectory)).Error("Error processing group " + groupName + ": " + ex.Message);
							}
						}
						Logger.System(nameof(RunActiveDirectory)).Info("DomainAuthenticationPrecomputeGroups done in " + groupStopwatch.ElapsedMilliseconds + " ms");
					}
				}
				// Each result is cast to UserPrincipal by the foreach. Every branch that keeps a
				// user disposes it explicitly after processing.
				foreach (UserPrincipal adUser in principalSearchResult)
				{
					IUser existingUser = null;
					try
					{
						if (adUser == null)
						{
							continue;
						}
						if (!adUser.Guid.HasValue)
						{
							adUser.Dispose();
							continue;
						}
						// OU matching is a case-insensitive substring test on the distinguished
						// name, e.g. filter "OU=Sales" matches "CN=Ann,OU=Sales,DC=corp,DC=local".
						// By default a user passes if either filter matches. With
						// DomainImportFiltersUseAnd and both filters set, both must match.
						if (ouFilter.Count > 0 || groupFilter.Count > 0)
						{
							bool inOu = false;
							bool inGroup = false;
							if (ouFilter.Count > 0)
							{
								foreach (string ou in ouFilter)
								{
									if (adUser.DistinguishedName.ToLower().Contains(ou.ToLower()))
									{
										inOu = true;
										break;
									}
								}
								if (!inOu)
								{
									Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + " not found in ouFilter.");
								}
							}
							if (groupFilter.Count > 0)
							{
								if (Core.App.Config.DomainAuthenticationPrecomputeGroups)
								{
									if (hashSetGroups.Contains(adUser.SamAccountName))
									{
										inGroup = true;
									}
									else
									{
										Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + " not found in groupFilter.");
									}
								}
								else
								{
									// Without precomputation the user's authorization groups are
									// read and each group Name is compared case-insensitively with
									// every filter entry. The outer loop stops at the first match.
									try
									{
										foreach (Principal group in adUser.GetAuthorizationGroups())
										{
											if (inGroup)
											{
												break;
											}
											foreach (string filterName in groupFilter)
											{
												if (filterName.ToLower() == group.Name.ToLower())
												{
													inGroup = true;
													break;
												}
											}
										}
									}
									catch (NoMatchingPrincipalException ex)
									{
										Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + ": " + ex.Message);
									}
									catch (Exception ex)
									{
										Logger.System(nameof(RunActiveDirectory)).Error(ex);
									}
									finally
									{
										if (Core.App.Config.DomainAuthenticationExtraLogging)
										{
											Logger.Test(nameof(RunActiveDirectory)).Info("GetAuthorizationGroups");
										}
										if (Core.App.Config.DomainAuthenticationDebugSleep > 0)
										{
											System.Threading.Thread.Sleep(Core.App.Config.DomainAuthenticationDebugSleep);
										}
									}
									if (!inGroup)
									{
										Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + " not found in groupFilter.");
									}
								}
							}
							// Example: with both filters set, AND mode and a user found only in
							// the OU, inOu is true and inGroup is false, so the user is skipped
							// here.
							if (Core.App.Config.DomainImportFiltersUseAnd && ouFilter.Count > 0 && groupFilter.Count > 0 && (!inOu || !inGroup))
							{
								Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + " will not be imported.");
								continue;
							}
							// In OR mode a user matching neither filter is skipped. When only one
							// filter list is set, the other flag stays false, so the set filter
							// alone decides.
							if (!inOu && !inGroup)
							{
								Logger.System(nameof(RunActiveDirectory)).Info(adUser.SamAccountName + " will not be imported.");
								continue;
							}
						}
						Logger.System(nameof(RunActiveDirectory)).Info("Import user " + adUser.SamAccountName);
						// Guid is the primary key into the DB. The case-insensitive name/alias
						// lookup across all users detects collisions with other accounts.
						existingUser = DataBase.UserFactory.FindByGuid(domain, adUser.Guid.Value);
						IUser sameNameUser = DataBase.UserFactory.FindByNameOrAlias(adUser.SamAccountName, ignoreCase: true);
						if (existingUser != null)
						{
							// The name already belongs to a different DB user, so this user is not
							// updated. It is still removed from remainingOids below, so it is
							// neither deleted nor deactivated.
							if (sameNameUser != null && !existingUser.Oid.Equals(sameNameUser.Oid))
							{
								Logger.System(nameof(RunActiveDirectory)).Warning("synchronization failed: user with name or alias '{0}' already exists in DB", adUser.SamAccountName);
							}
							else
							{
								// The same guard for the user principal name, which is looked up
								// only when the directory supplies one.
								IUser sameUpnUser = null;
								if (!string.IsNullOrEmpty(adUser.UserPrincipalName))
								{
									sameUpnUser = DataBase.UserFactory.FindByUserPrincipalName(adUser.UserPrincipalName, true);
								}
								if (sameUpnUser != null && !existingUser.Oid.Equals(sameUpnUser.Oid))
								{
									Logger.System(nameof(RunActiveDirectory)).Warning("synchronization failed: user with upn '{0}' already exists in DB", adUser.UserPrincipalName);
								}
								else
								{
									UpdateWhileImport(existingUser, adUser, doSyncLog);
									// Clearing the flag after the first update makes the
									// manual-import attribute list appear in the log once per run.
									doSyncLog = false;
								}
							}
							// The user is removed whether or not the update ran, because it still
							// exists in the directory.
							remainingOids.Remove(existingUser.Oid);
						}
						else if (sameNameUser != null)
						{
							// A user found by name but not by Guid is taken over only if it is an
							// internal-login account and the domain allows overwriting internal
							// users. Otherwise the import of this account is refused with a
							// warning.
							if (sameNameUser.Login.Type == LoginType.Internal && domain.Import.OverwriteInternalUser)
							{
								UpdateWhileImport(sameNameUser, adUser, doSyncLog);
								doSyncLog = false;
							}
							else
							{
								Logger.System(nameof(RunActiveDirectory)).Warning("synchronization failed: user with name '{0}' already exists in DB", adUser.SamAccountName);
							}
						}
						else if (addNewUser)
						{
							newUsers.Add(SyncUser.Create(domain, adUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias, syncAliasRemoveSpaces));
							Imported++;
							if (taskManuallyExecuted && Imported % 100 == 0L)
							{
								EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
							}
						}
						adUser.Dispose();
					}
					catch (Exception ex)
					{
						string name = string.Empty;
						// Reading SamAccountName can itself throw, for example on a disposed
						// principal, so it is read separately and an empty name is used if that
						// fails.
						try
						{
							name = adUser.SamAccountName;
						}
						catch (Exception)
						{
						}
						try
						{
							if (existingUser == null && adUser != null && adUser.Guid.HasValue)
							{
								existingUser = DataBase.UserFactory.FindByGuid(domain, adUser.Guid.Value);
							}
							if (existingUser != null)
							{
								remainingOids.Remove(existingUser.Oid);
							}
						}
						catch (Exception lookupEx)
						{
							Logger.Management(nameof(RunActiveDirectory)).Error("Error while looking up user " + name + ": " + lookupEx);
						}
						Logger.Management(nameof(RunActiveDirectory)).Error("Error while synchronization of user " + name + ": " + ex);
						EventLogger.Error("schedules.task.sync.fail", Name, "User: " + name + " " + ex.Message);
					}
				}
				// All collected users are created in one call. The alias and PIN steps below look
				// them up again by name, so they depend on this call having stored them.
				DataBase.UserFactory.CreateWhileImport(newUsers);
				stopwatch.Stop();
				Logger.Management(nameof(RunActiveDirectory)).Info("Import done in " + stopwatch.ElapsedMilliseconds + "ms");
				stopwatch.Restart();
				// Aliases for new users are set only after they exist in the DB. The TempAlias
				// built by SyncUser.Create is added only when no user has it as name, alias or
				// UPN, so two new users with the same alias never both get it.
				if (syncAlias)
				{
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(domain, syncUser.Name);
						if (syncAliasRemoveOld)
						{
							importedUser.RemoveAllAliases();
						}
						if (!string.IsNullOrEmpty(syncUser.TempAlias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(syncUser.TempAlias, ignoreCase: true) == null)
						{
							importedUser.AddAlias(syncUser.TempAlias);
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunActiveDirectory)).Info("SyncAlias done in " + stopwatch.ElapsedMilliseconds + "ms");
					stopwatch.Restart();
				}
				// New users get PINs and e-mails here regardless of task. The lookup is by name
				// only and case-sensitive. A failed PIN generation is logged and the e-mail is
				// still sent with whatever Pin the user already has.
				if (randomPin || emailPin)
				{
					int processed = 0;
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(syncUser.Name, ignoreCase: false);
						if (importedUser != null)
						{
							if (randomPin)
							{
								try
								{
									importedUser.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(importedUser, randomPinLength);
								}
								catch (Exception ex)
								{
									Logger.Management(nameof(RunActiveDirectory)).Error(ex);
								}
							}
							string to = string.Empty;
							// Only the first stored e-mail address is used. Users without one get
							// no PIN mail.
							if (importedUser.EmailAddresses != null && importedUser.EmailAddresses.Count > 0)
							{
								to = importedUser.EmailAddresses[0];
							}
							if (emailPin && !string.IsNullOrEmpty(to))
							{
								// An enabled template for this context is filled with pin, user
								// name, aliases, full name and recipient. Otherwise the localized
								// text notification.email_pin is formatted with the pin as {0} and
								// sent with the configured subject and footer.
								IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
								if (mailTemplate != null && mailTemplate.IsEnabled)
								{
									string htmlData = mailTemplate.HtmlData;
									htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, importedUser.Pin);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, importedUser.Name);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", importedUser.Aliases));
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, importedUser.Fullname);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, to);
									Notification.SendEmailNotification(to, mailTemplate.Subject, htmlData, "");
								}
								else
								{
									string emailContent = string.Format(Text.GetText("notification.email_pin"), importedUser.Pin);
									Notification.SendEmailNotification(to, Core.App.Config.EmailSubject, emailContent, Core.App.Config.EmailFooter);
								}
							}
						}
						processed++;
						// Progress is logged every 100 users, e.g. "done for 200 of 350 users".
						if (processed % 100 == 0)
						{
							Logger.Management(nameof(RunActiveDirectory)).Info("Random Pin/Email Pin done for " + processed + " of " + newUsers.Count + " users");
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunActiveDirectory)).Info("randomPin emailPin done " + stopwatch.ElapsedMilliseconds + "ms");
				}
				// What is left are DB users of this domain that no directory user claimed.
				// DeleteUnknownUser chooses between deleting them and clearing IsActivated. An
				// exception earlier in the run skips this step entirely, so a failed query never
				// removes users.
				if (remainingOids.Count > 0)
				{
					if (domain.Import.DeleteUnknownUser)
					{
						DataBase.UserFactory.Delete(remainingOids, "SyncProcess");
						Logger.Management(nameof(RunActiveDirectory)).Info($"[{"SyncProcess"}] deleted {remainingOids.Count} users");
					}
					else
					{
						DataBase.UserFactory.GetAllForOIDs(remainingOids).ForEach(delegate(IUser user)
						{
							user.IsActivated = false;
						});
						Logger.Management(nameof(RunActiveDirectory)).Info($"[{"SyncProcess"}] deactived {remainingOids.Count} users");
					}
				}
				Logger.Management(nameof(RunActiveDirectory)).Info("Domain synchronization has ended regularly: {0} of {1} users synchronized", Imported, CountAll);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.success", Name, Imported.ToString(), CountAll.ToString());
				}
				EventLogger.Info("domain.eventlog.sync.success", new string[1] { Imported.ToString() });
			}
			catch (Exception ex)
			{
				Logger.Management(nameof(RunActiveDirectory)).Error("Error while synchronization: " + ex);
				LastError = string.Format(Text.GetText("domain.progress.import.error", Core.App.Config.Language), ex.Message);
				EventLogger.Error("schedules.task.sync.fail", Name, ex.Message);
			}
			finally
			{
				// The searcher and context were created outside the using scope, so they are
				// disposed here on every exit path before the state becomes Finished.
				principalSearcher?.Dispose();
				principalContext?.Dispose();
				State = SyncState.Finished;
			}
		}

		/// <summary>
		/// Same flow as RunActiveDirectory for an LDAP source, with three differences: users are
		/// matched by name within the domain instead of by Guid, only the OU filter applies, and
		/// there is no per-user try. An exception for one user therefore ends the whole run,
		/// skipping the batch create and the removal step.
		/// </summary>
		private void RunLdap()
		{
			try
			{
				if (State != SyncState.Queued)
				{
					return;
				}
				if (!Core.App.Installation.ProVersion && !(ApplicationInfo.Product.Name == "MOPS") && domain.Name != Helper.GetLocalDomainName())
				{
					Logger.System(nameof(RunLdap)).Error("User synchronization only available for local domain '{0}', but domain '{1}' given", Helper.GetLocalDomainName(), domain.Name);
					return;
				}
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				State = SyncState.Running;
				Logger.System(nameof(RunLdap)).Info("Start synchronization for domain '{0}'", domain.Name);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.started", Name, domain.Name);
				}
				// Every DB user of the domain starts here. Each LDAP user that matches one by name
				// removes it, and the rest are deleted or deactivated at the end.
				List<OID> remainingOids = DataBase.UserFactory.GetAllOidsForDomain(domain.Oid);
				List<string> ouFilter = domain.OuFilter;
				if (ouFilter.Count > 0)
				{
					Logger.System(nameof(RunLdap)).Info("OuFilter active: " + string.Join(" ", ouFilter.ToArray()));
				}
				// The full user list is loaded at once, and CountAll is its size before filtering.
				List<LdapUser> allUsers = LdapAuthentication.GetAllUsers(domain);
				bool doSyncLog = true;
				CountAll = allUsers.Count();
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.countall", Name, CountAll.ToString() ?? "");
				}
				List<SyncUser> newUsers = new List<SyncUser>();
				foreach (LdapUser ldapUser in allUsers)
				{
					// The inner repeat of the count check is always true at this point. The OU
					// test is a case-insensitive substring match on the distinguished name, as in
					// the AD path.
					if (ouFilter.Count > 0)
					{
						bool inOu = false;
						if (ouFilter.Count > 0)
						{
							foreach (string ou in ouFilter)
							{
								if (ldapUser.DistinguishedName.ToLower().Contains(ou.ToLower()))
								{
									inOu = true;
									break;
								}
							}
							if (!inOu)
							{
								Logger.System(nameof(RunLdap)).Info(ldapUser.Name + " not found in ouFilter.");
							}
						}
						if (!inOu)
						{
							Logger.System(nameof(RunLdap)).Info(ldapUser.Name + " will not be imported.");
							continue;
						}
					}
					Logger.System(nameof(RunLdap)).Info("Import user " + ldapUser.Name);
					// existingUser is limited to this domain, while sameNameUser searches names
					// and aliases of all users case-insensitively. The branches below use them as
					// in the AD path.
					IUser existingUser = DataBase.UserFactory.FindByName(domain, ldapUser.Name);
					IUser sameNameUser = DataBase.UserFactory.FindByNameOrAlias(ldapUser.Name, ignoreCase: true);
					if (existingUser != null)
					{
						if (sameNameUser != null && !existingUser.Oid.Equals(sameNameUser.Oid))
						{
							Logger.System(nameof(RunLdap)).Warning("synchronization failed: user with name or alias '{0}' already exists in DB", ldapUser.Name);
						}
						else
						{
							UpdateWhileImport(existingUser, ldapUser, doSyncLog);
							doSyncLog = false;
						}
						remainingOids.Remove(existingUser.Oid);
					}
					else if (sameNameUser != null)
					{
						if (sameNameUser.Login.Type == LoginType.Internal && domain.Import.OverwriteInternalUser)
						{
							UpdateWhileImport(sameNameUser, ldapUser, doSyncLog);
							doSyncLog = false;
						}
						else
						{
							Logger.System(nameof(RunLdap)).Warning("synchronization failed: user with name '{0}' already exists in DB", ldapUser.Name);
						}
					}
					else if (addNewUser)
					{
						// This overload of SyncUser.Create takes no flag for removing spaces from
						// the alias, unlike the AD one.
						newUsers.Add(SyncUser.Create(domain, ldapUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias));
						Imported++;
						if (taskManuallyExecuted && Imported % 100 == 0L)
						{
							EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
						}
					}
				}
				DataBase.UserFactory.CreateWhileImport(newUsers);
				stopwatch.Stop();
				Logger.Management(nameof(RunLdap)).Info("Import done in " + stopwatch.ElapsedMilliseconds + "ms");
				stopwatch.Restart();
				// Aliases for new users are set the same way as in the AD path, after the batch
				// create.
				if (syncAlias)
				{
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(domain, syncUser.Name);
						if (syncAliasRemoveOld)
						{
							importedUser.RemoveAllAliases();
						}
						if (!string.IsNullOrEmpty(syncUser.TempAlias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(syncUser.TempAlias, ignoreCase: true) == null)
						{
							importedUser.AddAlias(syncUser.TempAlias);
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunLdap)).Info("SyncAlias done in " + stopwatch.ElapsedMilliseconds + "ms");
					stopwatch.Restart();
				}
				// PINs and PIN e-mails for new users. Unlike the AD path, the fallback mail puts
				// two HTML line breaks before the configured footer.
				if (randomPin || emailPin)
				{
					int processed = 0;
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(syncUser.Name, ignoreCase: false);
						if (importedUser != null)
						{
							if (randomPin)
							{
								try
								{
									importedUser.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(importedUser, randomPinLength);
								}
								catch (Exception ex)
								{
									Logger.Management(nameof(RunLdap)).Error(ex);
								}
							}
							string to = string.Empty;
							if (importedUser.EmailAddresses != null && importedUser.EmailAddresses.Count > 0)
							{
								to = importedUser.EmailAddresses[0];
							}
							if (emailPin && !string.IsNullOrEmpty(to))
							{
								IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
								if (mailTemplate != null && mailTemplate.IsEnabled)
								{
									string htmlData = mailTemplate.HtmlData;
									htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, importedUser.Pin);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, importedUser.Name);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", importedUser.Aliases));
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, importedUser.Fullname);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, to);
									Notification.SendEmailNotification(to, mailTemplate.Subject, htmlData, "");
								}
								else
								{
									string emailContent = string.Format(Text.GetText("notification.email_pin"), importedUser.Pin);
									Notification.SendEmailNotification(to, Core.App.Config.EmailSubject, emailContent, "<br/><br/>" + Core.App.Config.EmailFooter);
								}
							}
						}
						processed++;
						if (processed % 100 == 0)
						{
							Logger.Management(nameof(RunLdap)).Info("Random Pin/Email Pin done for " + processed + " of " + newUsers.Count + " users");
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunLdap)).Info("randomPin emailPin done " + stopwatch.ElapsedMilliseconds + "ms");
				}
				// Unmatched DB users are deleted or deactivated according to DeleteUnknownUser.
				if (remainingOids.Count > 0)
				{
					if (domain.Import.DeleteUnknownUser)
					{
						DataBase.UserFactory.Delete(remainingOids, "SyncProcess");
						Logger.Management(nameof(RunLdap)).Info($"[{"SyncProcess"}] deleted {remainingOids.Count} users");
					}
					else
					{
						DataBase.UserFactory.GetAllForOIDs(remainingOids).ForEach(delegate(IUser user)
						{
							user.IsActivated = false;
						});
						Logger.Management(nameof(RunLdap)).Info($"[{"SyncProcess"}] deactived {remainingOids.Count} users");
					}
				}
				Logger.Management(nameof(RunLdap)).Info("Domain synchronization has ended regularly: {0} of {1} users synchronized", Imported, CountAll);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.success", Name, Imported.ToString(), CountAll.ToString());
				}
				EventLogger.Info("domain.eventlog.sync.success", new string[1] { Imported.ToString() });
			}
			catch (Exception ex)
			{
				Logger.Management(nameof(RunLdap)).Error("Error while synchronization: " + ex);
				LastError = string.Format(Text.GetText("domain.progress.import.error", Core.App.Config.Language), ex.Message);
				EventLogger.Error("schedules.task.sync.fail", Name, ex.Message);
			}
			finally
			{
				State = SyncState.Finished;
			}
		}

		/// <summary>
		/// Azure AD users are keyed by their user principal name. If the domain uses
		/// self-enrollment, the directory is not enumerated at all and existing DB users are
		/// refreshed instead.
		/// </summary>
		private void RunAzureAd()
		{
			try
			{
				if (State != SyncState.Queued)
				{
					return;
				}
				if (!Core.App.Installation.ProVersion && !(ApplicationInfo.Product.Name == "MOPS") && domain.Name != Helper.GetLocalDomainName())
				{
					Logger.System(nameof(RunAzureAd)).Error("User synchronization only available for local domain '{0}', but domain '{1}' given", Helper.GetLocalDomainName(), domain.Name);
					return;
				}
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				State = SyncState.Running;
				Logger.System(nameof(RunAzureAd)).Info("Start synchronization for domain '{0}'", domain.Name);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.started", Name, domain.Name);
				}
				// The return happens inside the try, so the finally block below still sets
				// Finished after self-enrollment.
				if (domain.AzureAd.SelfEnrollment)
				{
					RunAzureAdSelfEnrollment(stopwatch);
					return;
				}
				List<OID> remainingOids = DataBase.UserFactory.GetAllOidsForDomain(domain.Oid);
				List<string> groupFilter = domain.GroupFilter;
				HashSet<string> groupMemberIds = new HashSet<string>();
				// Each filter is matched to the first group whose display name equals it
				// case-insensitively, and the member ids of all matched groups are merged. If no
				// filter matches any group, the set stays empty and every user is skipped below.
				if (groupFilter.Count > 0)
				{
					Logger.System(nameof(RunAzureAd)).Info("GroupFilters set in management: " + string.Join(" ", groupFilter.ToArray()));
					List<AzureAdGroup> allGroups = AzureAdAuthentication.GetAllGroups(domain);
					List<AzureAdGroup> usedGroups = new List<AzureAdGroup>();
					string usedGroupNames = string.Empty;
					foreach (string filter in groupFilter)
					{
						bool found = false;
						foreach (AzureAdGroup group in allGroups)
						{
							if (filter.Equals(group.DisplayName, StringComparison.InvariantCultureIgnoreCase))
							{
								usedGroups.Add(group);
								usedGroupNames = usedGroupNames + group.DisplayName + ", ";
								found = true;
								break;
							}
						}
						if (!found)
						{
							Logger.System(nameof(RunAzureAd)).Warning("GroupFilter " + filter + " will not be used because if was not found in domain " + domain.Name);
						}
					}
					// Removes the trailing separator for the log, e.g. "Sales, IT, " becomes
					// "Sales, IT".
					if (usedGroupNames.EndsWith(", "))
					{
						usedGroupNames = usedGroupNames.Substring(0, usedGroupNames.Length - ", ".Length);
					}
					Logger.System(nameof(RunAzureAd)).Info("GroupFilters found and will be used: " + usedGroupNames);
					foreach (AzureAdGroup group in usedGroups)
					{
						groupMemberIds.UnionWith(AzureAdAuthentication.GetGroupMemberIds(domain, group));
					}
				}
				List<AzureAdUser> allUsers = AzureAdAuthentication.GetAllUsers(domain);
				bool doSyncLog = true;
				CountAll = allUsers.Count();
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.countall", Name, CountAll.ToString() ?? "");
				}
				List<SyncUser> newUsers = new List<SyncUser>();
				foreach (AzureAdUser azureAdUser in allUsers)
				{
					// Skipped users are taken out of CountAll, e.g. 50 users with 5 disabled and 3
					// guests give 42 before the group filter. Skipped users are not removed from
					// remainingOids, so their DB accounts are deleted or deactivated like absent
					// ones.
					if (domain.Import.IgnoreDisabledUserAccounts && !azureAdUser.AccountEnabled)
					{
						if (Core.App.Config.AzureAdExtraLogging)
						{
							Logger.System(nameof(RunAzureAd)).Info(azureAdUser.UserPrincipalName + " is not enabled and will be skipped at import.");
						}
						CountAll--;
						continue;
					}
					if (domain.Import.AzureAdIgnoreGuests && azureAdUser.isGuest)
					{
						if (Core.App.Config.AzureAdExtraLogging)
						{
							Logger.System(nameof(RunAzureAd)).Info(azureAdUser.UserPrincipalName + " is guest and will be skipped at import.");
						}
						CountAll--;
						continue;
					}
					if (groupFilter.Count > 0)
					{
						// If the membership test throws, the error is logged and the user is not
						// skipped: processing continues and the user is imported.
						try
						{
							if (!groupMemberIds.Contains(azureAdUser.ObjectId.ToString()))
							{
								if (Core.App.Config.AzureAdExtraLogging)
								{
									Logger.System(nameof(RunAzureAd)).Info(azureAdUser.UserPrincipalName + " not found in groupFilter and will not be imported.");
								}
								CountAll--;
								continue;
							}
						}
						catch (Exception ex)
						{
							Logger.System(nameof(RunAzureAd)).Error("Error while comparing groups for user " + azureAdUser.UserPrincipalName + " -> " + ex);
						}
					}
					if (Core.App.Config.AzureAdExtraLogging)
					{
						Logger.System(nameof(RunAzureAd)).Info("Import user " + azureAdUser.UserPrincipalName);
					}
					// The user principal name serves as the DB user name, both within the domain
					// and in the name/alias lookup across all users.
					IUser existingUser = DataBase.UserFactory.FindByName(domain, azureAdUser.UserPrincipalName);
					IUser sameNameUser = DataBase.UserFactory.FindByNameOrAlias(azureAdUser.UserPrincipalName, ignoreCase: true);
					if (existingUser != null)
					{
						if (sameNameUser != null && !existingUser.Oid.Equals(sameNameUser.Oid))
						{
							Logger.System(nameof(RunAzureAd)).Warning("synchronization failed: user with name or alias '{0}' already exists in DB", azureAdUser.UserPrincipalName);
						}
						else
						{
							UpdateWhileImport(existingUser, azureAdUser, doSyncLog);
							doSyncLog = false;
						}
						remainingOids.Remove(existingUser.Oid);
					}
					else if (sameNameUser != null)
					{
						if (sameNameUser.Login.Type == LoginType.Internal && domain.Import.OverwriteInternalUser)
						{
							UpdateWhileImport(sameNameUser, azureAdUser, doSyncLog);
							doSyncLog = false;
						}
						else
						{
							Logger.System(nameof(RunAzureAd)).Warning("synchronization failed: user with name '{0}' already exists in DB", azureAdUser.UserPrincipalName);
						}
					}
					else if (addNewUser)
					{
						newUsers.Add(SyncUser.Create(domain, azureAdUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias));
						Imported++;
						if (taskManuallyExecuted && Imported % 100 == 0L)
						{
							EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
						}
					}
					// Adds a fixed 10 ms pause per user, so 1,000 users add about ten seconds to
					// the run.
					System.Threading.Thread.Sleep(10);
				}
				// From here on the steps follow the same order as the LDAP path: batch create,
				// aliases, PINs and mails, then removal of unmatched users.
				DataBase.UserFactory.CreateWhileImport(newUsers);
				stopwatch.Stop();
				Logger.Management(nameof(RunAzureAd)).Info("Import done in " + stopwatch.ElapsedMilliseconds + "ms");
				stopwatch.Restart();
				if (syncAlias)
				{
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(domain, syncUser.Name);
						if (syncAliasRemoveOld)
						{
							importedUser.RemoveAllAliases();
						}
						if (!string.IsNullOrEmpty(syncUser.TempAlias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(syncUser.TempAlias, ignoreCase: true) == null)
						{
							importedUser.AddAlias(syncUser.TempAlias);
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunAzureAd)).Info("SyncAlias done in " + stopwatch.ElapsedMilliseconds + "ms");
					stopwatch.Restart();
				}
				if (randomPin || emailPin)
				{
					int processed = 0;
					foreach (SyncUser syncUser in newUsers)
					{
						IUser importedUser = DataBase.UserFactory.FindByName(syncUser.Name, ignoreCase: false);
						if (importedUser != null)
						{
							if (randomPin)
							{
								try
								{
									importedUser.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(importedUser, randomPinLength);
								}
								catch (Exception ex)
								{
									Logger.Management(nameof(RunAzureAd)).Error(ex);
								}
							}
							string to = string.Empty;
							if (importedUser.EmailAddresses != null && importedUser.EmailAddresses.Count > 0)
							{
								to = importedUser.EmailAddresses[0];
							}
							if (emailPin && !string.IsNullOrEmpty(to))
							{
								IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
								if (mailTemplate != null && mailTemplate.IsEnabled)
								{
									string htmlData = mailTemplate.HtmlData;
									htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, importedUser.Pin);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, importedUser.Name);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", importedUser.Aliases));
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, importedUser.Fullname);
									htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, to);
									Notification.SendEmailNotification(to, mailTemplate.Subject, htmlData, "");
								}
								else
								{
									string emailContent = string.Format(Text.GetText("notification.email_pin"), importedUser.Pin);
									Notification.SendEmailNotification(to, Core.App.Config.EmailSubject, emailContent, "<br/><br/>" + Core.App.Config.EmailFooter);
								}
							}
						}
						processed++;
						if (processed % 100 == 0)
						{
							Logger.Management(nameof(RunAzureAd)).Info("Random Pin/Email Pin done for " + processed + " of " + newUsers.Count + " users");
						}
					}
					stopwatch.Stop();
					Logger.Management(nameof(RunAzureAd)).Info("randomPin emailPin done " + stopwatch.ElapsedMilliseconds + "ms");
				}
				if (remainingOids.Count > 0)
				{
					if (domain.Import.DeleteUnknownUser)
					{
						DataBase.UserFactory.Delete(remainingOids, "SyncProcess");
						Logger.Management(nameof(RunAzureAd)).Info($"[{"SyncProcess"}] deleted {remainingOids.Count} users");
					}
					else
					{
						DataBase.UserFactory.GetAllForOIDs(remainingOids).ForEach(delegate(IUser user)
						{
							user.IsActivated = false;
						});
						Logger.Management(nameof(RunAzureAd)).Info($"[{"SyncProcess"}] deactived {remainingOids.Count} users");
					}
				}
				Logger.Management(nameof(RunAzureAd)).Info("Domain synchronization has ended regularly: {0} of {1} users synchronized", Imported, CountAll);
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.success", Name, Imported.ToString(), CountAll.ToString());
				}
				EventLogger.Info("domain.eventlog.sync.success", new string[1] { Imported.ToString() });
			}
			catch (Exception ex)
			{
				Logger.Management(nameof(RunAzureAd)).Error("Error while synchronization: " + ex);
				LastError = string.Format(Text.GetText("domain.progress.import.error", Core.App.Config.Language), ex.Message);
				EventLogger.Error("schedules.task.sync.fail", Name, ex.Message);
			}
			finally
			{
				State = SyncState.Finished;
			}
		}

		/// <summary>
		/// Runs inside RunAzureAd's try, so State becomes Finished through that method's finally.
		/// Each DB user of the domain is passed to AzureAdSelfEnrollment.SyncUser. A true result
		/// marks the user for deletion or deactivation. Imported counts every user found, whatever
		/// the result.
		/// </summary>
		private void RunAzureAdSelfEnrollment(Stopwatch sw)
		{
			try
			{
				Logger.Management(nameof(RunAzureAdSelfEnrollment)).Info("Refresh user data for domain '{0}' started", domain.Name);
				// DB users are the source here, so CountAll is the number of domain users stored
				// in the DB, not in the directory.
				List<OID> oids = DataBase.UserFactory.GetAllOidsForDomain(domain.Oid);
				CountAll = oids.Count();
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.countall", Name, CountAll.ToString() ?? "");
				}
				List<OID> removedOids = new List<OID>();
				IUser user = null;
				foreach (OID oid in oids)
				{
					// OIDs without a matching user are skipped silently and are not counted.
					user = DataBase.UserFactory.FindByOID(oid);
					if (user != null)
					{
						if (AzureAdSelfEnrollment.SyncUser(domain, user))
						{
							removedOids.Add(user.Oid);
						}
						Imported++;
					}
				}
				// This runs even when removedOids is empty, in which case only a count of 0 is
				// logged.
				if (domain.Import.DeleteUnknownUser)
				{
					DataBase.UserFactory.Delete(removedOids, "SyncProcess");
					Logger.Management(nameof(RunAzureAdSelfEnrollment)).Info($"[{"SyncProcess"}] deleted {removedOids.Count} users");
				}
				else
				{
					DataBase.UserFactory.GetAllForOIDs(removedOids).ForEach(delegate(IUser u)
					{
						u.IsActivated = false;
					});
					Logger.Management(nameof(RunAzureAdSelfEnrollment)).Info($"[{"SyncProcess"}] deactivated {removedOids.Count} users");
				}
				sw.Stop();
				Logger.Management(nameof(RunAzureAdSelfEnrollment)).Info("Refresh user data done in " + sw.ElapsedMilliseconds + "ms");
				// A manual task logs success without counts. Other runs log a refresh event with
				// CountAll instead of the sync success event.
				if (taskManuallyExecuted)
				{
					EventLogger.Info("schedules.task.sync.success", Name);
				}
				else
				{
					EventLogger.Info("domain.eventlog.refresh_user_data.success", new string[1] { CountAll.ToString() });
				}
			}
			catch (Exception ex)
			{
				Logger.Management(nameof(RunAzureAdSelfEnrollment)).Error("Error while refreshing user data: " + ex);
				LastError = string.Format(Text.GetText("domain.progress.refresh_user_data.error", Core.App.Config.Language), ex.Message);
				EventLogger.Error("schedules.task.sync.fail", Name, ex.Message);
			}
		}

		/// <summary>
		/// Builds a SyncUser from the principal, applies it to the DB user, refreshes the alias
		/// and, outside tasks, the PIN and its e-mail. It can also rename the user's records.
		/// Exceptions are logged and swallowed, so the caller's loop continues and the user still
		/// counts as seen.
		/// </summary>
		private void UpdateWhileImport(IUser user, UserPrincipal userPrincipal, bool doSyncLog)
		{
			try
			{
				string oldName = string.Empty;
				string oldFullname = string.Empty;
				// Old name and full name are captured before the update, because UpdateWhileImport
				// below may change them and the record rename at the end needs the previous
				// values.
				if (user != null)
				{
					oldName = user.Name;
					oldFullname = user.Fullname;
				}
				bool aliasFieldSet = false;
				SyncUser syncUser;
				// For a manual import, local flags that shadow the fields are derived from the
				// domain mappings: an attribute is synced exactly when a field name is configured
				// for it.
				if (Name == ManuallyStartedUserImport)
				{
					bool syncDisplayName = !string.IsNullOrEmpty(domain.Fields.Fullname);
					bool emailFieldSet = !string.IsNullOrEmpty(domain.Fields.Email);
					bool syncHomeDir = !string.IsNullOrEmpty(domain.Fields.HomeDirectory);
					bool syncDepartment = !string.IsNullOrEmpty(domain.Fields.Department);
					bool syncCard = !string.IsNullOrEmpty(domain.Fields.CardNumber);
					bool pinFieldSet = !string.IsNullOrEmpty(domain.Fields.Pin);
					aliasFieldSet = !string.IsNullOrEmpty(domain.Fields.Alias);
					if (doSyncLog)
					{
						string attributes = string.Empty;
						attributes += (syncDisplayName ? "DisplayName, " : string.Empty);
						attributes += (emailFieldSet ? "Email, " : string.Empty);
						attributes += (syncHomeDir ? "Homedir, " : string.Empty);
						attributes += (syncDepartment ? "Department, " : string.Empty);
						attributes += (syncCard ? "Card, " : string.Empty);
						attributes += (pinFieldSet ? "Pin, " : string.Empty);
						attributes += (aliasFieldSet ? "Alias, " : string.Empty);
						// Drops the trailing ", ", e.g. "DisplayName, Email, " becomes
						// "DisplayName, Email". With nothing selected the string stays empty.
						if (attributes.Length > 2)
						{
							attributes = attributes.Remove(attributes.Length - 2);
						}
						Logger.System(nameof(UpdateWhileImport)).Info("User import manually started. Sync attributes: " + attributes);
					}
					syncUser = SyncUser.Create(domain, userPrincipal, syncDisplayName, emailFieldSet, syncHomeDir, syncDepartment, syncCard, pinFieldSet, syncAlias, syncAliasRemoveSpaces);
				}
				else
				{
					// This writes the instance field, so once card syncing is turned off for lack
					// of a mapping it stays off for later users and later runs of this reused
					// instance.
					if (string.IsNullOrEmpty(domain.Fields.CardNumber))
					{
						syncCard = false;
					}
					syncUser = SyncUser.Create(domain, userPrincipal, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias, syncAliasRemoveSpaces);
				}
				user.UpdateWhileImport(syncUser);
				// aliasFieldSet can only be true in a manual import. Otherwise the instance's
				// syncAlias decides. Old aliases are removed according to the domain setting, not
				// syncAliasRemoveOld.
				if (aliasFieldSet || syncAlias)
				{
					if (domain.Fields.AliasRemoveOld)
					{
						user.RemoveAllAliases();
					}
					string alias = string.Empty;
					try
					{
						// The alias is read from the raw directory attribute named by the mapping,
						// using its first value. An empty mapping or a missing attribute leaves it
						// empty, and then nothing is added.
						DirectoryEntry directoryEntry = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
						if (directoryEntry != null && !string.IsNullOrEmpty(domain.Fields.Alias) && directoryEntry.Properties.Contains(domain.Fields.Alias))
						{
							alias = directoryEntry.Properties[domain.Fields.Alias].Value.ToString();
						}
						if (domain.Fields.AliasRemoveSpaces)
						{
							alias = DataBase.UserFactory.RemoveSpecialCharsAndShortenTo20(alias);
						}
					}
					catch (Exception ex)
					{
						Logger.System(nameof(UpdateWhileImport)).Error("Error while reading alias for user " + user.Name + " Exception: " + ex);
					}
					// If old aliases were not removed and the user already has this alias, the
					// lookup finds the user itself and nothing is added. The same happens when any
					// other user holds it.
					if (!string.IsNullOrEmpty(alias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(alias, ignoreCase: true) == null)
					{
						user.AddAlias(alias);
						Logger.System(nameof(UpdateWhileImport)).Info("Added alias " + alias + " for user " + user.Name);
					}
				}
				// Existing users get a new PIN and a PIN mail only in non-task runs, driven by the
				// domain's import settings copied in Synchronize.
				if (!task)
				{
					if (randomPin)
					{
						try
						{
							user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, randomPinLength);
						}
						catch (Exception ex)
						{
							Logger.Management(nameof(UpdateWhileImport)).Error(ex);
						}
					}
					string mailTo = string.Empty;
					if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
					{
						mailTo = user.EmailAddresses[0];
					}
					if (emailPin && !string.IsNullOrEmpty(mailTo))
					{
						IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
						if (mailTemplate != null && mailTemplate.IsEnabled)
						{
							string htmlData = mailTemplate.HtmlData;
							htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, user.Pin);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, user.Name);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", user.Aliases));
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, user.Fullname);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, mailTo);
							Notification.SendEmailNotification(mailTo, mailTemplate.Subject, htmlData, "");
						}
						else
						{
							string emailContent = string.Format(Text.GetText("notification.email_pin"), user.Pin);
							Notification.SendEmailNotification(mailTo, Core.App.Config.EmailSubject, emailContent, "<br/><br/>" + Core.App.Config.EmailFooter);
						}
					}
				}
				// Example with IgnoreCaseAtUserSyncForNameAndUpn: old "jdoe" and new "JDoe" keep
				// "jdoe", so RenameUser is called only if the full name changed as well. Without
				// that setting the case change alone triggers a rename.
				if (!string.IsNullOrEmpty(oldName) && Core.App.Config.RenameRecordsAtUserSync)
				{
					string newName = syncUser.Name;
					if (Core.App.Config.IgnoreCaseAtUserSyncForNameAndUpn && oldName.ToLower() == syncUser.Name.ToLower())
					{
						newName = oldName;
					}
					if (oldName != newName || oldFullname != syncUser.Fullname)
					{
						DataBase.RecordFactory.RenameUser(oldName, newName, oldFullname, syncUser.Fullname);
					}
				}
				// Reached only if nothing above threw, so failed updates are not counted.
				Imported++;
				if (taskManuallyExecuted && Imported % 100 == 0L)
				{
					EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
				}
			}
			catch (Exception ex)
			{
				Logger.System(nameof(UpdateWhileImport)).Error("synchronization of user '{0}' failed: {1}", user.Name, ex);
			}
		}

		/// <summary>
		/// LDAP counterpart of the AD overload. The alias comes from ldapUser.Alias without space
		/// removal, and no record rename is done.
		/// </summary>
		private void UpdateWhileImport(IUser user, LdapUser ldapUser, bool doSyncLog)
		{
			try
			{
				bool aliasFieldSet = false;
				SyncUser syncUser;
				if (Name == ManuallyStartedUserImport)
				{
					bool syncDisplayName = !string.IsNullOrEmpty(domain.Fields.Fullname);
					bool emailFieldSet = !string.IsNullOrEmpty(domain.Fields.Email);
					bool syncHomeDir = !string.IsNullOrEmpty(domain.Fields.HomeDirectory);
					bool syncDepartment = !string.IsNullOrEmpty(domain.Fields.Department);
					bool syncCard = !string.IsNullOrEmpty(domain.Fields.CardNumber);
					bool pinFieldSet = !string.IsNullOrEmpty(domain.Fields.Pin);
					aliasFieldSet = !string.IsNullOrEmpty(domain.Fields.Alias);
					if (doSyncLog)
					{
						string attributes = string.Empty;
						attributes += (syncDisplayName ? "DisplayName, " : string.Empty);
						attributes += (emailFieldSet ? "Email, " : string.Empty);
						attributes += (syncHomeDir ? "Homedir, " : string.Empty);
						attributes += (syncDepartment ? "Department, " : string.Empty);
						attributes += (syncCard ? "Card, " : string.Empty);
						attributes += (pinFieldSet ? "Pin, " : string.Empty);
						attributes += (aliasFieldSet ? "Alias, " : string.Empty);
						if (attributes.Length > 2)
						{
							attributes = attributes.Remove(attributes.Length - 2);
						}
						Logger.System(nameof(UpdateWhileImport)).Info("User import manually started. Sync attributes: " + attributes);
					}
					syncUser = SyncUser.Create(domain, ldapUser, syncDisplayName, emailFieldSet, syncHomeDir, syncDepartment, syncCard, pinFieldSet, syncAlias);
				}
				else
				{
					syncUser = SyncUser.Create(domain, ldapUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias);
				}
				user.UpdateWhileImport(syncUser);
				if (aliasFieldSet || syncAlias)
				{
					if (domain.Fields.AliasRemoveOld)
					{
						user.RemoveAllAliases();
					}
					// Added only if no user, this one included, has the alias as name, alias or
					// UPN.
					if (!string.IsNullOrEmpty(ldapUser.Alias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(ldapUser.Alias, ignoreCase: true) == null)
					{
						user.AddAlias(ldapUser.Alias);
						Logger.System(nameof(UpdateWhileImport)).Info("Added alias " + ldapUser.Alias + " for user " + user.Name);
					}
				}
				// As in the AD overload, PIN generation and mail for existing users happen only
				// outside tasks.
				if (!task)
				{
					if (randomPin)
					{
						try
						{
							user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, randomPinLength);
						}
						catch (Exception ex)
						{
							Logger.Management(nameof(UpdateWhileImport)).Error(ex);
						}
					}
					string mailTo = string.Empty;
					if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
					{
						mailTo = user.EmailAddresses[0];
					}
					if (emailPin && !string.IsNullOrEmpty(mailTo))
					{
						IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
						if (mailTemplate != null && mailTemplate.IsEnabled)
						{
							string htmlData = mailTemplate.HtmlData;
							htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, user.Pin);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, user.Name);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", user.Aliases));
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, user.Fullname);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, mailTo);
							Notification.SendEmailNotification(mailTo, mailTemplate.Subject, htmlData, "");
						}
						else
						{
							string emailContent = string.Format(Text.GetText("notification.email_pin"), user.Pin);
							Notification.SendEmailNotification(mailTo, Core.App.Config.EmailSubject, emailContent, "<br/><br/>" + Core.App.Config.EmailFooter);
						}
					}
				}
				Imported++;
				if (taskManuallyExecuted && Imported % 100 == 0L)
				{
					EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
				}
			}
			catch (Exception ex)
			{
				Logger.System(nameof(UpdateWhileImport)).Error("synchronization of user '{0}' failed: {1}", user.Name, ex);
			}
		}

		/// <summary>
		/// Azure AD counterpart. The alias comes from azureAdUser.Alias, and the attribute list
		/// logged for manual imports leaves out Alias even though aliasFieldSet is computed.
		/// </summary>
		private void UpdateWhileImport(IUser user, AzureAdUser azureAdUser, bool doSyncLog)
		{
			try
			{
				bool aliasFieldSet = false;
				SyncUser syncUser;
				if (Name == ManuallyStartedUserImport)
				{
					bool syncDisplayName = !string.IsNullOrEmpty(domain.Fields.Fullname);
					bool emailFieldSet = !string.IsNullOrEmpty(domain.Fields.Email);
					bool syncHomeDir = !string.IsNullOrEmpty(domain.Fields.HomeDirectory);
					bool syncDepartment = !string.IsNullOrEmpty(domain.Fields.Department);
					bool syncCard = !string.IsNullOrEmpty(domain.Fields.CardNumber);
					bool pinFieldSet = !string.IsNullOrEmpty(domain.Fields.Pin);
					aliasFieldSet = !string.IsNullOrEmpty(domain.Fields.Alias);
					if (doSyncLog)
					{
						string attributes = string.Empty;
						attributes += (syncDisplayName ? "DisplayName, " : string.Empty);
						attributes += (emailFieldSet ? "Email, " : string.Empty);
						attributes += (syncHomeDir ? "Homedir, " : string.Empty);
						attributes += (syncDepartment ? "Department, " : string.Empty);
						attributes += (syncCard ? "Card, " : string.Empty);
						attributes += (pinFieldSet ? "Pin, " : string.Empty);
						if (attributes.Length > 2)
						{
							attributes = attributes.Remove(attributes.Length - 2);
						}
						Logger.System(nameof(UpdateWhileImport)).Info("User import manually started. Sync attributes: " + attributes);
					}
					syncUser = SyncUser.Create(domain, azureAdUser, syncDisplayName, emailFieldSet, syncHomeDir, syncDepartment, syncCard, pinFieldSet, syncAlias);
				}
				else
				{
					syncUser = SyncUser.Create(domain, azureAdUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, syncAlias);
				}
				user.UpdateWhileImport(syncUser);
				if (aliasFieldSet || syncAlias)
				{
					if (domain.Fields.AliasRemoveOld)
					{
						user.RemoveAllAliases();
					}
					// The alias is added only when no user has it as name, alias or UPN.
					if (!string.IsNullOrEmpty(azureAdUser.Alias) && DataBase.UserFactory.FindByNameOrAliasOrUpn(azureAdUser.Alias, ignoreCase: true) == null)
					{
						user.AddAlias(azureAdUser.Alias);
						Logger.System(nameof(UpdateWhileImport)).Info("Added alias " + azureAdUser.Alias + " for user " + user.Name);
					}
				}
				if (!task)
				{
					if (randomPin)
					{
						try
						{
							user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, randomPinLength);
						}
						catch (Exception ex)
						{
							Logger.Management(nameof(UpdateWhileImport)).Error(ex);
						}
					}
					string mailTo = string.Empty;
					if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
					{
						mailTo = user.EmailAddresses[0];
					}
					if (emailPin && !string.IsNullOrEmpty(mailTo))
					{
						IMailTemplate mailTemplate = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_sync_process_notification_pin);
						if (mailTemplate != null && mailTemplate.IsEnabled)
						{
							string htmlData = mailTemplate.HtmlData;
							htmlData = PlaceholderReplacer.ReplaceDefaultPlaceholder(htmlData);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Pin, user.Pin);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.UsernameDefault, user.Name);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", user.Aliases));
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.FullnameDefault, user.Fullname);
							htmlData = PlaceholderReplacer.Replace(htmlData, PlaceholderReplacer.EPlaceholder.MailTo, mailTo);
							Notification.SendEmailNotification(mailTo, mailTemplate.Subject, htmlData, "");
						}
						else
						{
							string emailContent = string.Format(Text.GetText("notification.email_pin"), user.Pin);
							Notification.SendEmailNotification(mailTo, Core.App.Config.EmailSubject, emailContent, "<br/><br/>" + Core.App.Config.EmailFooter);
						}
					}
				}
				// Counted only when the update and the optional PIN and mail steps finished
				// without an exception.
				Imported++;
				if (taskManuallyExecuted && Imported % 100 == 0L)
				{
					EventLogger.Info("schedules.task.sync.count", Name, Imported.ToString() ?? "", CountAll.ToString() ?? "");
				}
			}
			catch (Exception ex)
			{
				Logger.System(nameof(UpdateWhileImport)).Error("synchronization of user '{0}' failed: {1}", user.Name, ex);
			}
		}

		/// <summary>
		/// With a uid only that tenant's queue is added, otherwise one for each tenant in the
		/// startup info. TryAdd leaves an existing queue untouched, so repeated calls do not drop
		/// queued processes.
		/// </summary>
		public static void InitSmallBusiness(string uid = null)
		{
			if (uid != null)
			{
				queueSmallBusiness.TryAdd(uid, new List<SyncProcess>());
				return;
			}
			foreach (StartupInfoData smallBusinessData in CloudManager.StartupInfo.SmallBusinessDatas)
			{
				queueSmallBusiness.TryAdd(smallBusinessData.Uid, new List<SyncProcess>());
			}
		}

		/// <summary>
		/// Starts the single worker that runs queued processes one after another. The loop never
		/// ends and handles at most one process per pass.
		/// </summary>
		public static void InitSyncProcess()
		{
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				while (true)
				{
					try
					{
						SyncProcess syncProcess = null;
						// On a small-business host only the current tenant's queue is scanned.
						// List.Find returns the first Queued instance in insertion order.
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							syncProcess = queueSmallBusiness[SmallBusiness.StaticUid].Find((SyncProcess p) => p.State == SyncState.Queued);
						}
						else
						{
							syncProcess = queue.Find((SyncProcess p) => p.State == SyncState.Queued);
						}
						if (syncProcess != null)
						{
							// Run is synchronous, so while it runs the instance stays in the queue
							// and Create or FindInstance with its name return it.
							syncProcess.Run();
							// A finished manual import stays findable for five more seconds before
							// removal, so pollers can still read its final State, counts and
							// LastError.
							if (syncProcess.Name == ManuallyStartedUserImport)
							{
								System.Threading.Thread.Sleep(5000);
							}
							if (CloudManager.StartupInfo.IsSmallBusinessHost)
							{
								queueSmallBusiness[SmallBusiness.StaticUid].Remove(syncProcess);
							}
							else
							{
								queue.Remove(syncProcess);
							}
						}
					}
					catch (Exception ex)
					{
						Logger.System("InitSyncProcess").Error(ex);
					}
					finally
					{
						// Runs after every pass, including empty passes and exceptions, so a
						// small-business host checks its queue every five seconds and other hosts
						// every second.
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							System.Threading.Thread.Sleep(5000);
						}
						else
						{
							System.Threading.Thread.Sleep(1000);
						}
					}
				}
			});
			thread.Name = SmallBusiness.GetNameForThread("InitSyncProcess");
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				// Only the small-business host lowers the worker's priority.
				thread.Priority = System.Threading.ThreadPriority.BelowNormal;
			}
			thread.Start();
		}

		/// <summary>
		/// Returns the instance registered under name, or creates and enqueues a new one in the
		/// Created state. The caller must still call Synchronize or SynchronizeTask to have it run.
		/// </summary>
		public static SyncProcess Create(string name)
		{
			SyncProcess syncProcess;
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				syncProcess = queueSmallBusiness[SmallBusiness.StaticUid].Find((SyncProcess p) => p.Name == name);
			}
			else
			{
				syncProcess = queue.Find((SyncProcess p) => p.Name == name);
			}
			if (syncProcess == null)
			{
				syncProcess = new SyncProcess(name);
				Logger.System(nameof(Create)).Info("Adding new Syncprocess " + name + ".");
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					queueSmallBusiness[SmallBusiness.StaticUid].Add(syncProcess);
				}
				else
				{
					queue.Add(syncProcess);
				}
			}
			else if (syncProcess.State == SyncState.Finished)
			{
				Logger.System(nameof(Create)).Info("Syncprocess " + name + " state=" + syncProcess.State);
				syncProcess.State = SyncState.Created;
			}
			else
			{
				Logger.System(nameof(Create)).Info("Syncprocess " + name + " state=" + syncProcess.State);
			}
			return syncProcess;
		}

		/// <summary>
		/// Returns null when no instance with that name is in the current queue, for example after
		/// the worker has removed a finished one.
		/// </summary>
		public static SyncProcess FindInstance(string name)
		{
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				return queueSmallBusiness[SmallBusiness.StaticUid].Find((SyncProcess p) => p.Name == name);
			}
			return queue.Find((SyncProcess p) => p.Name == name);
		}
	}
}
