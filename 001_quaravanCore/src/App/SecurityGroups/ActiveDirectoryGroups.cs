/*
 * Keeps an in-memory cache of the security groups of each Active Directory domain, keyed by host
 * and domain name, and answers group and per-user group lookups from it. On a small business host,
 * the cache and its lock are picked by customer uid from dictionaries that InitSmallBusiness
 * fills. Other hosts use one shared map and lock. RefreshCache reads the groups of every Active
 * Directory domain and replaces each domain's sorted list, and the group readers call it when a
 * domain or group is missing. Member lookups query the directory directly, and a background thread
 * rewrites name-based group permissions to domain-and-Guid form.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using quaravan.ToolBox.Cloud;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

using IUser = quaravan.Core.DB.IUser;

#region TalleZo Documentation
/** class ActiveDirectoryGroups
 * - only for Active Directory
 *     
 * - fields:
 *     - groupCache + cacheLock: maintain the local cached list of SecurityGroups from ActiveDirectory
 *                               for performance and load reasons - cacheLock for thread safeness
 *     
 * - methods:
 *   - public:
 *     - GetAllGroupsFromAllDomains: get all security groups
 *     - GetAllGroups(domain): get all security groups of a specific domain
 *     - RefreshCache: build fresh cache manually
 *     - GetGroupMembersFromAllDomains(groupName): get all users of a specific security group
 *     - GetGroupMembers(domain, groupName): get all users of a specific security group in spec. domain
 *     - GetFor(domainGuid): get security group by domainGuid from cache
 *     - GetSecurityGroupsForUser(): get security groups of a specific domain user
 *     - ConvertPermissionGroups: permission groups containing group names must be updated with Guids
 *     
 *   - private:
 *     - GetAllGroups(domains): get all security groups for a list of domains
 *     - DoConvertPermissionGroups
 *     
 */
#endregion //TalleZo Documentation

namespace quaravan.Core.App.SecurityGroups
{
    /// <summary>
    /// Instances hold no state of their own, because all cache data lives in static fields, so
    /// every instance in the process shares the same cache.
    /// </summary>
    public sealed class ActiveDirectoryGroups
    {
        #region Variables
        /// <summary>
        /// Maps a domain identifier to that domain's groups sorted by name, for hosts that are not
        /// small business hosts; RefreshCache and GetAllGroups touch it under cacheLock.
        /// </summary>
        private static Map<string, List<SecurityGroup>> groupCache = new Map<string, List<SecurityGroup>>();
        /// <summary>
        /// The outer key is a small business customer uid and the inner map is shaped like
        /// groupCache. Indexing with a uid that InitSmallBusiness has not added throws
        /// KeyNotFoundException, so it must run before any group lookup on such a host.
        /// </summary>
        private static ConcurrentDictionary<string, Map<string, List<SecurityGroup>>> groupCacheSmallBusiness =
                                    new ConcurrentDictionary<string, Map<string, List<SecurityGroup>>>();
        private static readonly Object cacheLock = new Object();
        /// <summary>
        /// Holds one lock object per customer uid, added together with that customer's cache map.
        /// </summary>
        private static ConcurrentDictionary<string, Object> cacheLockSmallBusiness = new ConcurrentDictionary<string, Object>();

        /// <summary>
        /// TryAdd leaves existing entries untouched, so calling this again for a known uid keeps
        /// its cached groups. A given uid registers only that customer; null registers every
        /// customer listed in the startup info.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            /* Wird zum Starten eines SmallBusiness-Hosts und beim Anlegen eines neuen SB-Kunden benötigt */
            if (uid != null)
            {
                groupCacheSmallBusiness.TryAdd(uid, new Map<string, List<SecurityGroup>>());
                cacheLockSmallBusiness.TryAdd(uid, new Object());
            }
            else
            {
                foreach (StartupInfoData info in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    groupCacheSmallBusiness.TryAdd(info.Uid, new Map<string, List<SecurityGroup>>());
                    cacheLockSmallBusiness.TryAdd(info.Uid, new Object());
                }
            }
        }
        #endregion //Variables

        #region Functions
        /// <summary>
        /// Reads through the cache, and domains that are not of Active Directory type add nothing.
        /// </summary>
        public List<SecurityGroup> GetAllGroupsFromAllDomains()
        {
            return this.GetAllGroups(quaravan.Core.DB.DataBase.DomainFactory.GetAll());
        }

        public List<SecurityGroup> GetAllGroups(IDomain domain)
        {
            return this.GetAllGroups(new List<IDomain>() { domain });
        }

        #region Management UI functions
        /*
         * For Management UI access. The Management UI does have no D.O.: 
         * hence the GetAllGroups() function can not be used. 
         */
        public IEnumerable<SecurityGroup> GetAllGroupsForManagement(List<DomainGuid> blockedDomainGuids, string searchPattern, int skip, int limit)
        {
            // Filtering happens before paging, so skip and limit count matching groups only: with
            // skip 20 and limit 10, the 21st to 30th matches come back. The query is lazy, so the
            // filter runs when the caller enumerates it.
            return GetAllGroupsFromAllDomains()
                .Where(x => GroupContains(x, searchPattern, blockedDomainGuids)).Skip(skip).Take(limit);
        }

        /// <summary>
        /// Uses the same filter as GetAllGroupsForManagement, so for the same arguments the count
        /// agrees with the pages.
        /// </summary>
        public long GetCountForManagement(List<DomainGuid> blockedDomainGuids, string searchPattern)
        {
            return GetAllGroupsFromAllDomains()
                .Where(x => GroupContains(x, searchPattern, blockedDomainGuids)).Count();
        }

        private bool GroupContains(SecurityGroup group, string searchPattern, List<DomainGuid> blockedDomainGuids)
        {
            // Does a case-insensitive substring match on LongName, and an empty pattern matches
            // every group outside the blocked domains.
            return !blockedDomainGuids.Contains(group.DomainGuid) && group.LongName.Contains(searchPattern, StringComparison.OrdinalIgnoreCase);
        }
        #endregion //Management UI functions

        /// <summary>
        /// Rebuilds the entries of all Active Directory domains in one pass, even when a caller
        /// missed only one domain, and each domain costs a full directory search.
        /// </summary>
        public void RefreshCache()
        {
            // for all ActiveDirectory domains do
            foreach (IDomain domain in quaravan.Core.DB.DataBase.DomainFactory.GetAll())
            {
                if (domain.Type == DomainType.ActiveDirectory)
                {
                    // For host "dc1" and name "corp", this gives "dc1/\corp". GetAllGroups and
                    // both GetFor methods build the key with the same formula, so all of them must
                    // stay identical or lookups miss.
                    string domainIdentifier = domain.Host + "/\\" + domain.Name;

                    // get all groups of domain
                    List<SecurityGroup> groups = new List<SecurityGroup>();
                    try
                    {
                        // Without a stored username, the context binds to the machine's own domain
                        // with the process credentials and ignores domain.Host. Otherwise it
                        // connects to domain.Host with the stored credentials.
                        using (PrincipalContext ctx = string.IsNullOrEmpty(domain.Credential.Username) ? new PrincipalContext(ContextType.Domain) : new PrincipalContext(ContextType.Domain, domain.Host, domain.Credential.Username, domain.Credential.Password))
                        {
                            // An empty GroupPrincipal used as the query filter makes the search
                            // return group objects only.
                            using (var searcher = new PrincipalSearcher(new GroupPrincipal(ctx)))
                            {
                                using (var searchResults = searcher.FindAll())
                                {
                                    foreach (var groupPrincipal in searchResults)
                                    {
                                        // When one group fails, the error is logged and the search
                                        // moves on to the next group, and the finally block
                                        // disposes every result.
                                        try
                                        {
                                            // Groups without a Guid are skipped because all cache
                                            // lookups match on Guid.
                                            if (groupPrincipal.Guid != null)
                                            {
                                                groups.Add(new SecurityGroup(domain, groupPrincipal.Name, groupPrincipal.Guid.Value));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.System().Error(e.Message);
                                        }
                                        finally
                                        {
                                            if (groupPrincipal != null)
                                            {
                                                groupPrincipal.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.System().Error(e.Message);
                        // When a domain's search fails, that domain keeps whatever list it had
                        // cached before, and the finally block below still runs before the
                        // continue.
                        continue;
                    }
                    finally
                    {
                        /* Config value for debugging communication with domain controller. */
                        if (Config.DomainAuthenticationExtraLogging)
                        {
                            Logger.Test().Info("RefreshCache");
                        }
                        if (Config.DomainAuthenticationDebugSleep > 0)
                        {
                            Thread.Sleep(Config.DomainAuthenticationDebugSleep);
                        }
                    }

                    // (alphabetically) sort groups by group names
                    List<SecurityGroup> sortedGroups = groups.OrderBy(x => x.Name).ToList();

                    // The whole list is built before the lock is taken, so the lock is held only
                    // for the swap, and readers see either the old list or the new one.
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        lock (cacheLockSmallBusiness[SmallBusiness.StaticUid])
                        {
                            groupCacheSmallBusiness[SmallBusiness.StaticUid][domainIdentifier] = sortedGroups;
                        }
                    }
                    else
                    {
                        lock (cacheLock)
                        {
                            groupCache[domainIdentifier] = sortedGroups;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The result joins the per-domain lists in the order the domains are given, and each list
        /// is sorted by name, but the combined list is not sorted again.
        /// </summary>
        private List<SecurityGroup> GetAllGroups(List<IDomain> domains)
        {
            List<SecurityGroup> result = new List<SecurityGroup>();

            // for all desired domains, check cache status
            foreach (IDomain domain in domains)
            {
                if (domain.Type == DomainType.ActiveDirectory)
                {
                    string domainIdentifier = domain.Host + "/\\" + domain.Name;

                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // The lock stays held while RefreshCache runs. Monitor locks are
                        // reentrant, so RefreshCache's own lock on the same object in the same
                        // thread does not block, but other readers wait until the full refresh is
                        // done.
                        lock (cacheLockSmallBusiness[SmallBusiness.StaticUid])
                        {
                            if (groupCacheSmallBusiness[SmallBusiness.StaticUid].ContainsKey(domainIdentifier))
                            {
                                result.AddRange(groupCacheSmallBusiness[SmallBusiness.StaticUid][domainIdentifier]);
                            }
                            else
                            {
                                // no groups recorded for domain - open new context and search the groups
                                this.RefreshCache();
                                // A miss refreshes every Active Directory domain, not only this
                                // one, so later domains in the loop usually find their entry
                                // already cached.
                                result.AddRange(groupCacheSmallBusiness[SmallBusiness.StaticUid][domainIdentifier] ?? new List<SecurityGroup>());
                            }
                        }
                    }
                    else
                    {
                        // Works the same way as the small business branch, with the shared map and
                        // lock instead.
                        lock (cacheLock)
                        {
                            if (groupCache.ContainsKey(domainIdentifier))
                            {
                                result.AddRange(groupCache[domainIdentifier]);
                            }
                            else
                            {
                                // no groups recorded for domain - open new context and search the groups
                                this.RefreshCache();
                                // a domain that could not be read is not cached: it is left out now and read again next time
                                result.AddRange(groupCache[domainIdentifier] ?? new List<SecurityGroup>());
                            }
                        }
                    }
                }
            }
            return result;
        }

        public List<IUser> GetGroupMembersFromAllDomains(string groupName)
        {
            return this.GetGroupMembers(quaravan.Core.DB.DataBase.DomainFactory.GetAll(), groupName);
        }

        public List<IUser> GetGroupMembers(IDomain domain, string groupName)
        {
            return this.GetGroupMembers(new List<IDomain>() { domain }, groupName);
        }

        /// <summary>
        /// This queries the directory on every call and neither reads nor fills the cache, and
        /// directory exceptions reach the caller.
        /// </summary>
        private List<IUser> GetGroupMembers(List<IDomain> domains, string groupName)
        {
            /* Get all users of Security group from all active directory domains which are registered in TalleZo. */
            List<IUser> result = new List<IUser>();

            foreach (var domain in domains)
            {
                if (domain.Type == DomainType.ActiveDirectory)
                {
                    using (PrincipalContext principalContext = string.IsNullOrEmpty(domain.Credential.Username) ? new PrincipalContext(ContextType.Domain) : new PrincipalContext(ContextType.Domain, domain.Host, domain.Credential.Username, domain.Credential.Password))
                    {
                        // Returns null when no group matches groupName in this domain, and then
                        // this domain adds no users.
                        using (GroupPrincipal gPrinc = GroupPrincipal.FindByIdentity(principalContext, groupName))
                        {
                            if (gPrinc != null)
                            {
                                // Passing true makes the search recursive, so members of nested
                                // groups are included.
                                foreach (Principal p in gPrinc.GetMembers(true))
                                {
                                    var u = quaravan.Core.DB.DataBase.UserFactory.FindByGuid(domain, p.Guid.Value);
                                    // Only members that exist as users in the database are
                                    // returned, and other directory members are dropped.
                                    if (u != null)
                                    {
                                        result.Add(u);
                                    }
                                }
                            }
                        }
                    }

                    /* Config value for debugging communication with domain controller. */
                    if (Config.DomainAuthenticationExtraLogging)
                    {
                        Logger.Test().Info("GetGroupMembers");
                    }
                    if (Config.DomainAuthenticationDebugSleep > 0)
                    {
                        Thread.Sleep(Config.DomainAuthenticationDebugSleep);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the cache only and never refreshes it, so a group added since the last refresh
        /// yields null; GetSecurityGroupsForUser refreshes and retries on that. It also returns
        /// null for non-Active Directory domains and uncached domains, and it logs any exception
        /// and returns null.
        /// </summary>
        public SecurityGroup GetFor(DomainGuid domainGuid)
        {
            try
            {
                IDomain domain = quaravan.Core.DB.DataBase.DomainFactory.FindByOID(domainGuid.DomainOID);

                if (domain.Type != DomainType.ActiveDirectory)
                {
                    return null;
                }

                Guid guid = domainGuid.Guid;

                string domainIdentifier = domain.Host + "/\\" + domain.Name;

                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    if (groupCacheSmallBusiness[SmallBusiness.StaticUid].ContainsKey(domainIdentifier))
                    {
                        return groupCacheSmallBusiness[SmallBusiness.StaticUid][domainIdentifier].Find(x => x.Guid == guid);
                    }
                }
                else
                {
                    if (groupCache.ContainsKey(domainIdentifier))
                    {
                        return groupCache[domainIdentifier].Find(x => x.Guid == guid);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
            return null;
        }

        /// <summary>
        /// The result may hold null entries where a Guid is not in its domain's list, and it skips
        /// entries whose domain is not cached, so positions need not match the input. Any exception
        /// discards the partial list and returns null.
        /// </summary>
        public List<SecurityGroup> GetFor(List<DomainGuid> domainGuids)
        {
            /* Returns SecurityGroups from cache for DomainGuids. */
            try
            {
                List<SecurityGroup> result = new List<SecurityGroup>();
                IDomain lastDomain = null;

                foreach (DomainGuid domainGuid in domainGuids)
                {
                    // to avoid repeated domain lookups on same group domains
                    if (lastDomain == null || !domainGuid.DomainOID.Equals(lastDomain.Oid))
                    {
                        // Only consecutive equal DomainOIDs reuse the lookup: for domains in the
                        // order A, A, B, A, three lookups are made.
                        lastDomain = quaravan.Core.DB.DataBase.DomainFactory.FindByOID(domainGuid.DomainOID);
                    }

                    Guid guid = domainGuid.Guid;
                    string domainIdentifier = lastDomain.Host + "/\\" + lastDomain.Name;

                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        if (groupCacheSmallBusiness[SmallBusiness.StaticUid].ContainsKey(domainIdentifier))
                        {
                            List<SecurityGroup> domainGroup = groupCacheSmallBusiness[SmallBusiness.StaticUid][domainIdentifier];
                            result.Add(domainGroup.Find(x => x.Guid == guid));
                        }
                    }
                    else
                    {
                        if (groupCache.ContainsKey(domainIdentifier))
                        {
                            List<SecurityGroup> domainGroup = groupCache[domainIdentifier];
                            result.Add(domainGroup.Find(x => x.Guid == guid));
                        }
                    }
                }

                return result;
            }

            catch (Exception e)
            {
                Logger.System().Error(e);
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list early when group permissions are requested but no permission uses
        /// a group, or when security groups are switched off in the config.
        /// </summary>
        public List<SecurityGroup> GetSecurityGroupsForUser(IUser user, bool onlyForPermissions)
        {
            List<SecurityGroup> result = new List<SecurityGroup>();

            if (onlyForPermissions && !quaravan.Core.DB.DataBase.PermissionFactory.HasGroup())
            {
                return result; //Do not load groups if not needed.
            }

            if (!Config.UseSecurityGroups)
            {
                return result;// Do not load groups if not needed or configured.
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            try
            {
                IDomain domain = null;

                // only check user's group memberships if is domain user
                if (user.Login.Type == LoginType.Domain)
                {
                    domain = quaravan.Core.DB.DataBase.DomainFactory.FindByOID(user.Login.DomainId);
                    if (domain != null)
                    {
                        using (PrincipalContext principalContext = string.IsNullOrEmpty(domain.Credential.Username) ? new PrincipalContext(ContextType.Domain) : new PrincipalContext(ContextType.Domain, domain.Host, domain.Credential.Username, domain.Credential.Password))
                        {
                            // Finds the directory user by SAM account name, using the stored user
                            // name.
                            using (UserPrincipal userPrincipal = UserPrincipal.FindByIdentity(principalContext, IdentityType.SamAccountName, user.Name))
                            {
                                // Allows at most one RefreshCache per call, however many groups
                                // are missing, since each refresh reloads every domain.
                                bool checkDomainRefresh = true;
                                Logger.System().Info("Getting groups for user '" + user.Name + "' from domain '" + domain.Name);
                                using (var principalGroups = userPrincipal.GetGroups())
                                {
                                    foreach (var group in principalGroups)
                                    {
                                        if (group.Guid == null)
                                        {
                                            Logger.System().Warning(string.Format("Guid of security group '{0}' is null, ignoring group", group.DistinguishedName));
                                            continue;
                                        }

                                        // The domain and the directory Guid together form the key
                                        // that GetFor matches against the cache.
                                        DomainGuid domainGuid = new DomainGuid(domain, group.Guid.Value);
                                        SecurityGroup sgroup = this.GetFor(domainGuid);

                                        /* Cache refreshment addition 2016-09-01, for new security groups. */
                                        if (sgroup == null && checkDomainRefresh)
                                        {
                                            this.RefreshCache();
                                            checkDomainRefresh = false;
                                            sgroup = this.GetFor(domainGuid);
                                        }

                                        if (sgroup != null)
                                        {
                                            result.Add(sgroup);
                                        }
                                        else
                                        {
                                            // The group is still missing after the one allowed
                                            // refresh, so it is left out of the result.
                                            Logger.System().Error("Security group '{0}' for user '{1}' can not be found in cache", group.Name, user.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Groups added before the exception stay in the returned list, so the caller may
                // receive a partial result.
                Logger.System().Info("Exception: " + e.Message + " Returning empty security groups list");
            }

            finally
            {
                /* Config value for debugging communication with domain controller. */
                if (Config.DomainAuthenticationExtraLogging)
                {
                    Logger.Test().Info("GetSecurityGroupsForUser");
                }
                if (Config.DomainAuthenticationDebugSleep > 0)
                {
                    Thread.Sleep(Config.DomainAuthenticationDebugSleep);
                }
            }

            sw.Stop();
            // The measured time includes any debug sleep from the finally block.
            Logger.System().Info("Time to get groups for user '" + user.Name + "' " + sw.ElapsedMilliseconds.ToString() + "ms");

            return result;
        }

        public void ConvertPermissionGroups()
        {
            // Returns at once, because the conversion runs on a new named thread and its errors
            // are logged there rather than thrown to the caller.
            new Thread(new ThreadStart(this.DoConvertPermissionGroups)){ Name = SmallBusiness.GetNameForThread("ConvertPermissionGroups") }.Start();
        }

        private void DoConvertPermissionGroups()
        {
            try
            {
                Thread.Sleep(1000 * 10); //Wait ten seconds, before TalleZo-Client is running and SearchUser is started.

                // Fills the cache so that the per-domain GetAllGroups calls below hit it, and the
                // returned list is discarded.
                this.GetAllGroupsFromAllDomains(); //Load Cache.

                List<IPermission> permissions = quaravan.Core.DB.DataBase.PermissionFactory.GetAll();

                List<IDomain> domains = quaravan.Core.DB.DataBase.DomainFactory.GetAll();

                foreach (IPermission permission in permissions)
                {
                    if (permission.ContentType == PermContentType.Group)
                    {
                        DomainGuid dg = null;

                        try
                        {
                            // Reading this property can throw for a malformed permission, and that
                            // case is handled the same as a null value.
                            dg = permission.GroupDomainGuid;
                        }

                        catch (Exception) { } //Do nothing, exception will happen when permission have wrong format

                        // Only permissions without a readable domain Guid are converted, so
                        // permissions already in the new format are skipped.
                        if (dg == null)
                        {
                            bool foundSecurityGroup = false;

                            foreach (IDomain domain in domains)
                            {
                                List<SecurityGroup> groups = this.GetAllGroups(domain);

                                foreach (SecurityGroup group in groups)
                                {
                                    // Compares the short Name case-sensitively, and the first
                                    // match in DomainFactory order wins: a name found in two
                                    // domains binds to the first domain's group. Non-Active
                                    // Directory domains return no groups here.
                                    if (group.Name == permission.Group)
                                    {
                                        quaravan.Core.DB.DataBase.PermissionFactory.UpdateToNewGroupFormat(permission.Oid, group);
                                        foundSecurityGroup = true;
                                        Logger.System().Info("Successfully converted SecurityGroup '" + domain.Name + ":" + permission.Group + "' in permissions to new format.");
                                        break;
                                    }
                                }

                                if (foundSecurityGroup) break;
                            }

                            if (!foundSecurityGroup)
                            {
                                Logger.System().Error("Can't find SecurityGroup '" + permission.Group + "' in cache. Permission will be deleted.");
                                // A name that matches no group in any domain deletes the
                                // permission itself, not only its group reference.
                                quaravan.Core.DB.DataBase.PermissionFactory.Delete("DoConvertPermissionGroups", new List<OID>() { permission.Oid });
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // An exception here stops the remaining permissions, while permissions already
                // converted or deleted keep those changes.
                Logger.System().Error(e);
            }
        }
        #endregion //Functions
    }
}
