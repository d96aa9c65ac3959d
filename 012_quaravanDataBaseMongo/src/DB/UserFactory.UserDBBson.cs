/*
 * Applies an imported directory user to that user's MongoDB document and maps parts of the user
 * document to typed properties. UpdateWhileImport compares the incoming SyncUser with the current
 * values and collects field assignments. It checks card ids and PINs against those held by all
 * users, then sends a single acknowledged update filtered by the user's id. The nested classes
 * read and write through the parent user's BSON using the DBNestedBson and DBNestedInArrayBson
 * helpers. Passwords and web popup credentials are passed through Crypter when written and read.
 * TeamprintBson parses its arrays lazily into cached lists and clears a cache after its add or
 * remove methods run.
 */
namespace quaravan.DataBase.Mongo.DB
{
    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using quaravan.Core;
    using quaravan.Core.App;
    using quaravan.Core.App.SecurityGroups;
    using quaravan.Core.Auth;
    using static quaravan.Core.Auth.AzureAdAuthentication;
    using quaravan.Core.DB;
    using quaravan.Core.Misc;
    using quaravan.Core.Sync;
    using quaravan.DataBase.Mongo;
    using quaravan.DataBase.Mongo.DB.NestedBson;
    using quaravan.DataBase.Mongo.Misc.PaginatedList;
    using quaravan.ToolBox.Misc;

    public sealed partial class UserFactory : IUserFactory
    {
        private sealed partial class User : DBBson, IUser, IPrintSettings
        {
            /// <summary>
            /// Builds one UpdateBuilder and sends it, so only the fields set here change in the
            /// stored document; this User instance's own properties are not assigned. The five
            /// login fields are set on every call whether or not they differ, while name, UPN,
            /// activation, display name, email, home directory, department, cards and PIN are only
            /// set when their own condition holds.
            /// </summary>
            public void UpdateWhileImport(SyncUser syncUser)
            {
                // A new client and collection handle are created on each call; the collection is
                // looked up by UserFactory.CollectionName.
                MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(UserFactory.CollectionName);
                UpdateBuilder update = new UpdateBuilder();
                update.Set("login.type", syncUser.Login.Type.ToString());
                update.Set("login.domain_id", (BOID)syncUser.Login.DomainId);
                update.Set("login.domain_name", syncUser.Login.DomainName);
                update.Set("login.password", syncUser.Login.Password);
                update.Set("login.guid", syncUser.Login.Guid);

                // With the setting on, a change only in letter case, such as "JSmith" becoming
                // "jsmith", writes nothing. With it off, the exact comparison in the else branch
                // treats that same case change as a rename. Either way the _sort copies are stored
                // in lower case.
                if (Config.IgnoreCaseAtUserSyncForNameAndUpn)
                {
                    if (syncUser.Name.ToLower() != Name.ToLower())
                    {
                        update.Set("name", syncUser.Name);
                        update.Set("name_sort", syncUser.Name.ToLower());
                        Log.Logger.System().Info("Update name from " + Name + " to " + syncUser.Name + " (IgnoreCaseAtUserSyncForNameAndUpn = " + Config.IgnoreCaseAtUserSyncForNameAndUpn + ")");
                    }
                    // A null or empty UPN from the import never overwrites or clears the stored
                    // UPN; only a non-empty, different value is written.
                    if (!string.IsNullOrEmpty(syncUser.UserPrincipalName) && syncUser.UserPrincipalName.ToLower() != UserPrincipalName.ToLower())
                    {
                        update.Set("upn", syncUser.UserPrincipalName);
                        update.Set("upn_sort", syncUser.UserPrincipalName.ToLower());
                        Log.Logger.System().Info("Update UPN from " + UserPrincipalName + " to " + syncUser.UserPrincipalName + " (IgnoreCaseAtUserSyncForNameAndUpn = " + Config.IgnoreCaseAtUserSyncForNameAndUpn + ")");
                    }
                }
                else
                {
                    if (syncUser.Name != Name)
                    {
                        update.Set("name", syncUser.Name);
                        update.Set("name_sort", syncUser.Name.ToLower());
                        Log.Logger.System().Info("Update name from " + Name + " to " + syncUser.Name + " (IgnoreCaseAtUserSyncForNameAndUpn = " + Config.IgnoreCaseAtUserSyncForNameAndUpn + ")");
                    }
                    if (!string.IsNullOrEmpty(syncUser.UserPrincipalName) && syncUser.UserPrincipalName != UserPrincipalName)
                    {
                        update.Set("upn", syncUser.UserPrincipalName);
                        update.Set("upn_sort", syncUser.UserPrincipalName.ToLower());
                        Log.Logger.System().Info("Update UPN from " + UserPrincipalName + " to " + syncUser.UserPrincipalName + " (IgnoreCaseAtUserSyncForNameAndUpn = " + Config.IgnoreCaseAtUserSyncForNameAndUpn + ")");
                    }
                }

                // Activation is stored inverted as not_allowed, so an activated import user writes
                // false. It is only written when it differs from the current value.
                if (syncUser.IsActivated != IsActivated)
                {
                    update.Set("not_allowed", !syncUser.IsActivated);
                }

                // Display name, email and home directory are only written when their sync flag is
                // set and the value is non-null, so a null from the import leaves the stored value
                // as it is.
                if (syncUser.SyncDisplayName && syncUser.Fullname != null)
                {
                    update.Set("fullname", syncUser.Fullname);
                    update.Set("fullname_sort", syncUser.Fullname.ToLower());
                }

                if (syncUser.SyncEmail && syncUser.PrimaryEmail != null)
                {
                    update.Set("email", syncUser.PrimaryEmail);
                    update.Set("email_sort", syncUser.PrimaryEmail.ToLower());
                }

                if (syncUser.SyncHomeDir && syncUser.HomeDir != null)
                {
                    update.Set("home_directory", syncUser.HomeDir);
                }

                // Unlike the blocks above, the department id, name and lower-cased sort name are
                // written whenever the flag is set, with no null check on the incoming values.
                if (syncUser.SyncDepartment)
                {
                    update.Set("department_id", (BOID)syncUser.DepartmentOid);
                    update.Set("department_name", syncUser.DepartmentName);
                    update.Set("department_name_sort", syncUser.DepartmentName.ToLower());
                }

                // Card ids must be unique across users. The set starts with every card id in use,
                // minus this user's current cards, so re-importing a card the user already holds
                // is not a conflict. Each accepted card is added to the set, which also rejects a
                // repeat within the same import. Example: own cards ["A"], another user holds "B",
                // import ["A","B","A",""]: the result is ["A"]; "B" and the second "A" are logged
                // as in use, and "" is skipped.
                if (syncUser.SyncCard)
                {
                    HashSet<string> allCardIds = new UserFactory().GetAllCardIds();
                    // own cards are not in use by another user
                    CardNumbers.ForEach(card => allCardIds.Remove(card.Card));

                    List<BsonDocument> cards = new List<BsonDocument>();
                    foreach (string card in syncUser.Cards)
                    {
                        if (string.IsNullOrEmpty(card))
                            continue;

                        if (!allCardIds.Contains(card))
                        {
                            cards.Add(new BsonDocument { { "card", card } });
                            allCardIds.Add(card);
                        }
                        else
                        {
                            EventLogger.Warning("event.domain.import.cardid.exists", new string[] { card, syncUser.Name });
                            Log.Logger.System().Info("new card id '{0}' for user '{1}' is already in use", card, syncUser.Name);
                        }
                    }
                    // The whole cards array is replaced, so cards missing from the import are
                    // dropped, and an empty import list with SyncCard set clears all cards.
                    update.Set("cards", new BsonArray(cards));
                }

                // Follows the same uniqueness rule as the cards for a single PIN: the user's own
                // current PIN is removed from the set so re-importing it succeeds. A conflicting
                // PIN leaves the stored PIN unchanged, and the warning shows "****" instead of the
                // value. A null or empty import PIN never clears the stored one.
                if (syncUser.SyncPin && !string.IsNullOrEmpty(syncUser.Pin))
                {
                    HashSet<string> allPins = new UserFactory().GetAllPins();
                    allPins.Remove(Pin);
                    if (!allPins.Contains(syncUser.Pin))
                    {
                        update.Set("pin", syncUser.Pin);
                        allPins.Add(syncUser.Pin);
                    }
                    else
                    {
                        EventLogger.Warning("event.domain.import.pin.exists", new string[] { "****", syncUser.Name });
                        Log.Logger.System().Info("new pin for user {0} is already in use", syncUser.Name);
                    }
                }

                // The acknowledged write concern makes the server report the result, so Ok and
                // ErrorMessage can be checked; a failed update is only logged and nothing is
                // thrown to the caller.
                WriteConcernResult result = collection.Update(Query.EQ(_ID, Oid.ToBoid()), update, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Log.Logger.System().Error("Error while update. User:" + syncUser.Name + " Oid:" + Oid.ToBoid() + " Error: " + result.ErrorMessage);
                }
            }

            /// <summary>
            /// Binds the "balance" sub-document of the user to the Balance base class; all
            /// behaviour comes from that base.
            /// </summary>
            public sealed class BalanceBson : Balance
            {
                public BalanceBson(User parent) : base(parent, "balance") { }
            }

            /// <summary>
            /// Binds the "quota" sub-document of the user to the Quota base class.
            /// </summary>
            public sealed class QuotaBson : Quota
            {
                public QuotaBson(User parent) : base(parent, "quota") { }
            }
            
            /// <summary>
            /// Wraps the "login" sub-document; its keys are the same ones UpdateWhileImport writes
            /// through the dotted "login.*" paths.
            /// </summary>
            public sealed class LoginBson : DBBson.DBNestedBson, ILogin
            {
                public LoginBson(User parent) : base(parent, "login") { }

                public LoginType Type
                {
                    // An unknown or missing type falls back to Internal, which also brings in
                    // the reset-token clearing rule in the Password setter.
                    get { return EnumUtil.Parse(GetAsString("type"), LoginType.Internal); }
                    // Stored as the enum member's name string, which is what the getter parses
                    // back.
                    set { SetString("type", "" + value); }
                }

                /// <summary>
                /// The stored value is always the Crypter-encrypted form; reads decrypt it, so
                /// callers only see plain text.
                /// </summary>
                public string Password
                {
                    get { return new ToolBox.Misc.Crypter().Decrypt(GetAsString("password")); }
                    set
                    {
                        // For internal logins, setting any password drops a pending reset token
                        // first, so a token issued before the change cannot be used afterwards.
                        if (Type == LoginType.Internal)
                        {
                            CurrentResetPasswordRequestToken = null; //=> invalidate reset password request token
                        }
                        SetString("password", new ToolBox.Misc.Crypter().Encrypt(value));
                    }
                }

                /// <summary>
                /// Encrypted and decrypted with Crypter the same way as Password, but setting it
                /// does not touch the reset token.
                /// </summary>
                public string SmbScanPassword
                {
                    get { return new ToolBox.Misc.Crypter().Decrypt(GetAsString("smb_scan_password")); }
                    set { SetString("smb_scan_password", new ToolBox.Misc.Crypter().Encrypt(value)); }
                }

                public bool SmbScanPasswordRemember
                {
                    get { return GetAsBool("smb_scan_password_remember", false); }
                    set { SetBool("smb_scan_password_remember", value); }
                }

                /// <summary>
                /// Writes null directly and skips Crypter, so the field holds no encrypted value
                /// after clearing.
                /// </summary>
                public void ClearSmbScanPassword()
                {
                    SetString("smb_scan_password", null);
                }

                public OID DomainId
                {
                    get { return GetAsOID("domain_id"); }
                    set { SetOID("domain_id", value); }
                }

                public string DomainName
                {
                    get { return GetAsString("domain_name"); }
                    set { SetString("domain_name", value); }
                }

                public string Guid
                {
                    get { return GetAsString("guid"); }
                    set { SetString("guid", value); }
                }

                /// <summary>
                /// Time of the last token issue; IsValidResetPasswordRequestToken measures the
                /// token's age from it.
                /// </summary>
                public DateTime LastTimeResetPasswordRequest
                {
                    get { return GetAsDateTime("last_time_reset_password_request"); }
                    set { SetDateTime("last_time_reset_password_request", value); }
                }

                /// <summary>
                /// The getter returns null once the token has expired, and reading an expired token
                /// also clears it through IsValidResetPasswordRequestToken. The setter stamps the
                /// current time only for a non-null token; setting null leaves the timestamp
                /// unchanged.
                /// </summary>
                public string CurrentResetPasswordRequestToken
                {
                    get
                    {
                        return IsValidResetPasswordRequestToken ? GetAsString("current_reset_password_request_token") : null;
                    }
                    set
                    {
                        if (value != null)
                            LastTimeResetPasswordRequest = DateTime.Now;
                        SetString("current_reset_password_request_token", value);
                    }
                }

                /// <summary>
                /// Valid while LastTimeResetPasswordRequest plus the configured minutes is at or
                /// after now. Example: with 30 minutes and a request at 10:00, it is true up to
                /// 10:30 and false at 10:31. The false branch writes null to the token, so reading
                /// this property can change the document. Setting null does not update the
                /// timestamp, so no recursion follows. A true result does not mean a token is
                /// stored.
                /// </summary>
                public bool IsValidResetPasswordRequestToken
                {
                    get
                    {
                        if (LastTimeResetPasswordRequest.AddMinutes(Config.UserportalPasswordResetTokenValidityTime) >= DateTime.Now)
                            return true;

                        this.CurrentResetPasswordRequestToken = null;
                        return false;
                    }
                }
            }

            /// <summary>
            /// Wraps the "ewb" sub-document, but DirectlyToJoblist is kept in the top-level user
            /// field "ewb_no_select" rather than inside that sub-document.
            /// </summary>
            internal sealed class EwbBson : UserEwbSettings
            {
                /// <summary>
                /// Held so the override can read and write fields on the user document itself
                /// instead of the nested one.
                /// </summary>
                private User user;
                internal EwbBson(User user) : base(user, "ewb") { this.user = user; }

                public override bool DirectlyToJoblist
                {
                    get { return user.GetAsBool("ewb_no_select", false); }
                    set { user.SetBool("ewb_no_select", value); }
                }
            }

            /// <summary>
            /// Binds the "project" sub-document to the ProjectSettings base class.
            /// </summary>
            public sealed class ProjectBson : ProjectSettings
            {
                public ProjectBson(User parent) : base(parent, "project") { }
            }

            /// <summary>
            /// Wraps the "teamprint" sub-document, which holds four arrays: user ids, department
            /// ids, security group strings and Entra ID group strings.
            /// </summary>
            public sealed class TeamprintBson : DBNestedBson, ITeamprint
            {
                /// <summary>
                /// Array key names inside the teamprint sub-document.
                /// </summary>
                public struct BaseKeys
                {
                    public const string USERS = "users";
                    public const string DEPARTMENTS = "departments";
                    public const string GROUPS = "groups";
                    public const string GROUPS_ENTRA_ID = "groups_entra_id";
                }

                /// <summary>
                /// Lazily filled parse caches; null means the list has not been read yet, and each
                /// add or remove method sets its cache back to null. isTeamPrintActive is computed
                /// once and is not reset by those methods.
                /// </summary>
                List<OID> users;
                List<OID> departments;
                List<DomainGuid> groups;
                List<string> groupsEntraId;
                bool? isTeamPrintActive;

                /// <summary>
                /// Ensures all four arrays exist in the in-memory BSON, so the add and remove
                /// methods can index bson[key].AsBsonArray without a missing-key check. This only
                /// changes the in-memory document; nothing is sent to the database here.
                /// </summary>
                public TeamprintBson(User parent) : base(parent, "teamprint")
                {
                    if (!bson.Contains(BaseKeys.USERS)) bson.Add(BaseKeys.USERS, new BsonArray());
                    if (!bson.Contains(BaseKeys.DEPARTMENTS)) bson.Add(BaseKeys.DEPARTMENTS, new BsonArray());
                    if (!bson.Contains(BaseKeys.GROUPS)) bson.Add(BaseKeys.GROUPS, new BsonArray());
                    if (!bson.Contains(BaseKeys.GROUPS_ENTRA_ID)) bson.Add(BaseKeys.GROUPS_ENTRA_ID, new BsonArray());
                }

                public List<OID> Users
                {
                    get
                    {
                        // Entries that are not ObjectIds map to BOID.Null and are then filtered
                        // out. Example: [id1, "x", id2] gives [id1, id2].
                        if (users == null) users = GetList(BaseKeys.USERS, x => x.IsObjectId ? (OID)new BOID(x.AsObjectId) : (OID)BOID.Null).FindAll(y => !y.Equals(BOID.Null));
                        return users;
                    }
                }

                public List<OID> Departments
                {
                    get
                    {
                        if (departments == null) departments = GetList(BaseKeys.DEPARTMENTS, x => x.IsObjectId ? (OID)new BOID(x.AsObjectId) : (OID)BOID.Null).FindAll(y => !y.Equals(BOID.Null));
                        return departments;
                    }
                }

                public List<DomainGuid> SecurityGroups
                {
                    get
                    {
                        // Non-string and empty entries are dropped before DomainGuid.Parse sees
                        // the list.
                        if (groups == null) groups = DomainGuid.Parse(GetList(BaseKeys.GROUPS, x => x.IsString ? x.AsString : null).FindAll(y => !string.IsNullOrEmpty(y)));
                        return groups;
                    }
                }

                public List<AzureAdGroup> EntraIdGroups
                {
                    get
                    {
                        // Only the filtered strings are cached; the conversion to AzureAdGroup
                        // runs again on every read.
                        if (groupsEntraId == null) groupsEntraId = GetList(BaseKeys.GROUPS_ENTRA_ID, x => x.IsString ? x.AsString : null).FindAll(y => !string.IsNullOrEmpty(y));
                        return AzureAdAuthentication.ConvertStringToGroups(groupsEntraId);
                    }
                }

                public bool IsTeamPrintActive
                {
                    get
                    {
                        // Computed on first read from the four lists and kept for the life of this
                        // instance, so later add or remove calls do not change the value it
                        // returns.
                        if (isTeamPrintActive.HasValue == false)
                        {
                            isTeamPrintActive = Users.Count > 0 || Departments.Count > 0 || SecurityGroups.Count > 0 || EntraIdGroups.Count > 0;
                        }
                        return isTeamPrintActive.Value;
                    }
                }

                /// <summary>
                /// Appends the string form of each group not already in SecurityGroups. The array
                /// is written back with UpdateElement once, and only if something was added. The
                /// cache is not refreshed inside the loop, so the check compares against the groups
                /// stored before this call.
                /// </summary>
                public void AddGroups(List<DomainGuid> newGroups)
                {
                    bool changed = false;
                    string key = BaseKeys.GROUPS;
                    foreach (DomainGuid group in newGroups)
                    {
                        if (!SecurityGroups.Contains(group))
                        {
                            changed = true;
                            bson[key].AsBsonArray.Add(group.ToString());
                        }
                    }

                    if(changed)
                    {
                        UpdateElement(key, bson[key]);
                        groups = null; // reset cache
                    }
                }

                /// <summary>
                /// Loops over the parsed cache rather than the BSON array, so removing array
                /// entries inside the loop is allowed. BsonArray.Remove drops one match per call
                /// and returns whether it found one, so the while loop removes every copy.
                /// </summary>
                public void RemoveGroups(List<DomainGuid> removalGroups)
                {
                    bool changed = false;
                    string key = BaseKeys.GROUPS;
                    foreach (DomainGuid group in SecurityGroups)
                    {
                        if (removalGroups.Contains(group))
                        {
                            changed = true;
                            // remove duplicated entries
                            while (bson[key].AsBsonArray.Remove(group.ToString()));
                        }
                    }

                    if (changed)
                    {
                        UpdateElement(key, bson[key]);
                        groups = null; // reset cache
                    }
                }

                /// <summary>
                /// New Entra ID groups are compared with stored ones by ObjectId only and stored in
                /// their ToConnectedString form. The array is written back only if at least one
                /// group was added.
                /// </summary>
                public void AddGroupsEntraId(List<AzureAdGroup> newGroupsEntraId)
                {
                    bool changed = false;
                    string key = BaseKeys.GROUPS_ENTRA_ID;

                    foreach (AzureAdGroup group in newGroupsEntraId)
                    {
                        if (!EntraIdGroups.Any(x => x.ObjectId == group.ObjectId))
                        {
                            changed = true;
                            bson[key].AsBsonArray.Add(group.ToConnectedString());
                        }
                    }

                    if (changed)
                    {
                        UpdateElement(key, bson[key]);
                        groupsEntraId = null; // reset cache
                    }
                }

                /// <summary>
                /// A stored group is removed when any group in the removal list has the same
                /// ObjectId. All array entries equal to the stored group's connected string are
                /// deleted, and the array is written back only if something matched.
                /// </summary>
                public void RemoveGroupsEntraId(List<AzureAdGroup> removalGroupsEntraId)
                {
                    bool changed = false;
                    string key = BaseKeys.GROUPS_ENTRA_ID;
                    foreach (AzureAdGroup group in EntraIdGroups)
                    {
                        if (removalGroupsEntraId.Any(x => x.ObjectId == group.ObjectId))
                        {
                            changed = true;
                            // remove duplicated entries
                            while (bson[key].AsBsonArray.Remove(group.ToConnectedString()));
                        }
                    }

                    if (changed)
                    {
                        UpdateElement(key, bson[key]);
                        groupsEntraId = null; // reset cache
                    }
                }

                /// <summary>
                /// Removes the parent user's own Oid from the list passed in, which changes the
                /// caller's list, so a user cannot add themself. The cache is reset whether or not
                /// anything was added.
                /// </summary>
                public void AddUsers(List<OID> newValues)
                {
                    // remove self
                    newValues.RemoveAll(x => x == parent.Oid);

                    AddOids(newValues, Users, BaseKeys.USERS);
                    users = null; // reset cache
                }

                public void AddDepartments(List<OID> newValues)
                {
                    AddOids(newValues, Departments, BaseKeys.DEPARTMENTS);
                    departments = null; // reset cache
                }

                /// <summary>
                /// oldValues is the parsed cache and is not updated in the loop. New ids are stored
                /// as BOID, and the whole array is sent once through UpdateElement when at least
                /// one was added.
                /// </summary>
                private void AddOids(List<OID> newValues, List<OID> oldValues, string listName)
                {
                    bool changed = false;
                    foreach (OID value in newValues)
                    {
                        if (!oldValues.Contains(value))
                        {
                            changed = true;
                            bson[listName].AsBsonArray.Add(value.ToBoid());
                        }
                    }

                    if (changed)
                    {
                        UpdateElement(listName, bson[listName]);
                    }

                }

                /// <summary>
                /// Clears the users cache after every call, even when nothing was removed.
                /// </summary>
                public void RemoveUsers(List<OID> removalValues)
                {
                    RemoveOids(removalValues, Users, BaseKeys.USERS);
                    users = null;
                }

                public void RemoveDepartments(List<OID> removalValues)
                {
                    RemoveOids(removalValues, Departments, BaseKeys.DEPARTMENTS);
                    departments = null;
                }

                /// <summary>
                /// Only ids present in the parsed list are looked at, so array entries that are not
                /// ObjectIds are left untouched. Each matching id is removed from the array in all
                /// its copies, compared by its ToObjectId form, and the array is written back once
                /// if any match was found.
                /// </summary>
                private void RemoveOids(List<OID> removalValues, List<OID> oldValues, string listName)
                {
                    bool changed = false;
                    foreach (OID removalValue in oldValues)
                    {
                        if (removalValues.Contains(removalValue))
                        {
                            changed = true;
                            // remove duplicated entries
                            while (bson[listName].AsBsonArray.Remove(removalValue.ToObjectId()));
                        }
                    }

                    if (changed)
                    {
                        UpdateElement(listName, bson[listName]);
                    }

                }
            }

            /// <summary>
            /// One element of the user's "cards" array, addressed by its index. The "card" key
            /// matches the documents UpdateWhileImport builds.
            /// </summary>
            public sealed class CardNumberBson : DBBson.DBNestedInArrayBson, ICardNumber
            {
                public CardNumberBson(User parent, int position) : base(parent, "cards", position) { }

                public string Card
                {
                    get { return GetAsString("card"); }
                    set { SetString("card", value); }
                }
            }

            /// <summary>
            /// Web popup credentials are kept only while the remember flag is true; reading or
            /// setting the flag to false deletes the stored username and password.
            /// </summary>
            public sealed class WebPopupSettingsBson : DBBson.DBNestedBson, IWebPopupSettings
            {
                public struct BaseKeys
                {
                    public const string WEB_POPUP_REMEMBER_CREDENTIALS = "web_popup_remember_credentials";
                    public const string WEB_POPUP_USERNAME = "web_popup_username";
                    public const string WEB_POPUP_PASSWORD = "web_popup_password";
                    public const string WEB_POPUP_SKIP_JOBS_FOR_MINUTES = "web_popup_skip_jobs_for_minutes";
                    public const string WEB_POPUP_SKIP_JOBS_FOR_COUNT = "web_popup_skip_jobs_for_count";
                }
                public WebPopupSettingsBson(User parent) : base(parent, "web_popup_settings") { }

                /// <summary>
                /// The getter also deletes the stored username and password when the flag is false,
                /// so reading this property can change the document.
                /// </summary>
                public bool WebPopupRememberCredentials
                {
                    get
                    {
                        bool remember = GetAsBool(BaseKeys.WEB_POPUP_REMEMBER_CREDENTIALS, false);
                        if(!remember) 
                        {
                            RemoveValue(BaseKeys.WEB_POPUP_USERNAME);
                            RemoveValue(BaseKeys.WEB_POPUP_PASSWORD);
                        }
                        return remember;

                    }
                    set
                    {
                        SetBool(BaseKeys.WEB_POPUP_REMEMBER_CREDENTIALS, value);
                        if (!value)
                        {
                            RemoveValue(BaseKeys.WEB_POPUP_USERNAME);
                            RemoveValue(BaseKeys.WEB_POPUP_PASSWORD);
                        }
                    }
                }

                public string WebPopupUsername
                {
                    get
                    {
                        // Returns the decrypted username only while remember is on; otherwise it
                        // returns null and removes the field.
                        if (WebPopupRememberCredentials)
                            return new ToolBox.Misc.Crypter().Decrypt(GetAsString(BaseKeys.WEB_POPUP_USERNAME));
                        RemoveValue(BaseKeys.WEB_POPUP_USERNAME); //just to be sure temporary data gets cleared
                        return null;
                    }
                    set
                    {
                        // Null or empty removes the field rather than storing an encrypted empty
                        // string. Storing does not check the remember flag.
                        if (!string.IsNullOrEmpty(value))
                        {
                            SetString(BaseKeys.WEB_POPUP_USERNAME, new ToolBox.Misc.Crypter().Encrypt(value));                            
                            return;
                        }
                        else
                        {
                            RemoveValue(BaseKeys.WEB_POPUP_USERNAME);
                        }
                    }
                }

                public string WebPopupPassword
                {
                    get
                    {
                        // Returns the decrypted password only while remember is on; otherwise it
                        // returns null and removes the field.
                        if (WebPopupRememberCredentials)
                            return new ToolBox.Misc.Crypter().Decrypt(GetAsString(BaseKeys.WEB_POPUP_PASSWORD));
                        RemoveValue(BaseKeys.WEB_POPUP_PASSWORD); //just to be sure temporary data gets cleared
                        return null;
                    }
                    set
                    {
                        // Null or empty removes the field; any other value is stored encrypted
                        // with Crypter, whatever the remember flag is.
                        if (!string.IsNullOrEmpty(value))
                        {
                            SetString(BaseKeys.WEB_POPUP_PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value));
                            return;
                        }
                        else
                        {
                            RemoveValue(BaseKeys.WEB_POPUP_PASSWORD);
                        }
                    }
                }

                /// <summary>
                /// Stored as an absolute expiry time, not as a count; the getter returns the
                /// minutes left, rounded up. Example: set 5 at 10:00, which stores 10:05; a read at
                /// 10:02:30 gives 2.5, returned as 3. At 10:05 or later the span is zero or less,
                /// the field is removed and null is returned.
                /// </summary>
                public int? WebPopupSkipJobsForMinutes
                {
                    get 
                    {
                        var time = GetAsNullableDateTime(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_MINUTES);
                        if (time.HasValue)
                        {
                            //caluclation
                            var span = time.Value.Subtract(DateTime.Now);
                            if(span.TotalMinutes <= 0)
                            {
                                //value expired set it to null
                                WebPopupSkipJobsForMinutes = null;
                                return null;
                            }
                            return (int)Math.Ceiling(span.TotalMinutes);
                        }
                        return null;
                    }
                    set
                    {
                        if (value.HasValue) SetDateTime(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_MINUTES, DateTime.Now.AddMinutes(value.Value));
                        else RemoveValue(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_MINUTES);
                    }
                }

                /// <summary>
                /// A null assignment does nothing, so it keeps the current count; only a value of 0
                /// or less removes it.
                /// </summary>
                public int? WebPopupSkipJobsForCount
                {
                    get { return GetAsNullableInt(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_COUNT); }
                    set 
                    { 
                        if(value.HasValue)
                        {
                            //1. CASE value is pos. int -> set
                            if (value.Value > 0) SetInt(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_COUNT, value.Value);
                            //2. CASE 0 or negative int -> remove 
                            else RemoveValue(BaseKeys.WEB_POPUP_SKIP_JOBS_FOR_COUNT);
                        }
                    }
                }
            }

            /// <summary>
            /// One element of the "authentification" array, addressed by its index; Expire is kept
            /// under the key "code_expire".
            /// </summary>
            public sealed class AuthentificationDataBson : DBBson.DBNestedInArrayBson, IAuthentificationData
            {
                public AuthentificationDataBson(User parent, int position) : base(parent, "authentification", position) { }

                public string Email
                {
                    get { return GetAsString("email"); }
                    set { SetString("email", value); }
                }

                public string Guid
                {
                    get { return GetAsString("guid"); }
                    set { SetString("guid", value); }
                }

                public DateTime Expire
                {
                    get { return GetAsDateTime("code_expire"); }
                    set { SetDateTime("code_expire", value); }
                }
            }

            /// <summary>
            /// One element of the "roles" array, addressed by its index.
            /// </summary>
            public sealed class RoleBson : DBBson.DBNestedInArrayBson, IRole
            {
                public RoleBson(User parent, int position) : base(parent, "roles", position) { }

                public AdminRole RoleName
                {
                    // An unparseable or missing role name reads as AdminRole.INVALID.
                    get { return EnumUtil.Parse(GetAsString("role_name"), AdminRole.INVALID); }
                    // Writes the enum member's name, the form the getter parses back.
                    set { SetString("role_name", "" + value); }
                }
            }
        }
    }
}
