/*
 * Reads and writes domain records in the MongoDB collection "domain", each holding a user source
 * such as an LDAP or Azure AD connection together with its credentials, attribute mappings, import
 * rules, OU and group filters and default user settings. DomainFactory runs the queries, opening a
 * new MongoDbClient on each call, and wraps every returned BsonDocument in the private Domain
 * class. Domain exposes typed properties over fixed key names. It hands each nested section to a
 * wrapper class that addresses one subdocument of the same record, built on first use and cached
 * per Domain instance. Secret values pass through Crypter on every read and write, and GetAll plus
 * two default user settings change their result with Installation.ProVersion.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.DataBase.Mongo.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using quaravan.Core.App;
using System.Security.Policy;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Lookups return null rather than throwing when nothing matches, while Create and Delete throw
    /// MongoException when the write result is not Ok.
    /// </summary>
    public sealed class DomainFactory : IDomainFactory
    {
        /// <summary>
        /// Shared by the factory queries and by Domain's base constructor, so the wrappers and the
        /// queries address the same collection.
        /// </summary>
        private static readonly string CollectionName = "domain";

        /// <summary>
        /// Wraps one stored domain document; the nested settings wrappers all write into this one
        /// record through their parent.
        /// </summary>
        private sealed class Domain : DBBson, IDomain
        {
            internal Domain(BsonDocument domainBson) : base(domainBson, CollectionName)
            {
                // Guarantees every nested section exists in the in-memory document before any
                // accessor runs, because the filter methods call AsBsonArray and DirectlyToJoblist
                // calls AsBsonDocument on these keys, and indexing a missing BsonDocument key
                // throws. Missing sections are added empty and existing values are left untouched.
                if (!this.bson.Contains(Keys.CREDENTIAL))
                {
                    this.bson.Add(Keys.CREDENTIAL, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.FIELDS))
                {
                    this.bson.Add(Keys.FIELDS, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.IMPORT))
                {
                    this.bson.Add(Keys.IMPORT, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.DEFAULT_USER))
                {
                    this.bson.Add(Keys.DEFAULT_USER, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.EWB))
                {
                    this.bson.Add(Keys.EWB, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.PROJECT))
                {
                    this.bson.Add(Keys.PROJECT, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.BALANCE))
                {
                    this.bson.Add(Keys.BALANCE, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.QUOTA))
                {
                    this.bson.Add(Keys.QUOTA, new BsonDocument());
                }

                // The two filter keys hold arrays rather than subdocuments because AddOuFilter and
                // AddGroupFilter append plain strings to them.
                if (!this.bson.Contains(Keys.OU_FILTER))
                {
                    this.bson.Add(Keys.OU_FILTER, new BsonArray());
                }

                if (!this.bson.Contains(Keys.GROUP_FILTER))
                {
                    this.bson.Add(Keys.GROUP_FILTER, new BsonArray());
                }

                if (!this.bson.Contains(Keys.LDAP))
                {
                    this.bson.Add(Keys.LDAP, new BsonDocument());
                }

                if (!this.bson.Contains(Keys.AZURE_AD))
                {
                    this.bson.Add(Keys.AZURE_AD, new BsonDocument());
                }
            }

            /// <summary>
            /// Field names of the stored document, so changing a value here stops existing records
            /// from being read under that name. NAME also has a companion NAME + "_sort" field that
            /// Create writes and GetAll sorts on.
            /// </summary>
            public struct Keys
            {
                internal const string NAME = "name";
                internal const string HOST = "host";
                internal const string TYPE = "type";
                internal const string CONTAINER = "container";
                internal const string OU_FILTER = "ou_filter";
                internal const string GROUP_FILTER = "group_filter";

                internal const string CREDENTIAL = "credential";

                internal const string FIELDS = "fields";
                internal const string IMPORT = "import";
                internal const string DEFAULT_USER = "default_user";
                internal const string EWB = "ewb";
                internal const string PROJECT = "project";
                internal const string BALANCE = "balance";
                internal const string QUOTA = "quota";

                internal const string CREATED = "created";

                /// <summary>
                /// Read inside the credential subdocument, not at the top level of the record.
                /// </summary>
                internal const string USERNAME = "username";
                internal const string PASSWORD = "password";

                #region FIELDS

                /// <summary>
                /// These and the IMPORT keys below are looked up relative to their own
                /// subdocuments, so the same string at the top level would be a different field.
                /// </summary>
                internal const string FULLNAME = "fullname";
                internal const string EMAIL = "email";
                internal const string HOME_DIRECTORY = "home_directory";
                internal const string CUSTOM_HOME_DIRECTORY = "custom_home_directory";
                internal const string DEPARTMENT = "department";
                internal const string CARD = "card";
                internal const string PIN = "pin";
                internal const string COMPANY = "company";
                internal const string ALIAS = "alias";
                internal const string ALIAS_REMOVE_SPACES = "alias_remove_spaces";
                internal const string ALIAS_REMOVE_OLD = "alias_remove_old";

                #endregion

                #region IMPORT

                internal const string IGNORE_DISABLED = "ignore_disabled";
                internal const string AZURE_AD_IGNORE_GUESTS = "azure_ad_ignore_guests";
                internal const string DELETE_UNKNOWN = "delete_unknown";
                internal const string OVERWRITE_INTERNAL = "overwrite_internal";
                internal const string GENERATE_RANDOM_PIN = "generate_random_pin";
                internal const string RANDOM_PIN_LENGTH = "random_pin_length";
                internal const string EMAIL_PIN = "email_pin";

                #endregion

                #region LDAP

                /// <summary>
                /// LDAP and AZURE_AD name the subdocuments themselves; the keys after each name
                /// fields inside them.
                /// </summary>
                internal const string LDAP = "ldap";
                internal const string BASE_DN = "base_dn";
                internal const string SSL = "ssl";
                internal const string USER_FILTER = "user_filter";
                internal const string UID = "uid";
                internal const string PORT = "port";

                #endregion

                #region AZURE AD

                internal const string AZURE_AD = "azure_ad";
                internal const string TENANT_ID = "tenant_id";
                internal const string CLIENT_ID = "client_id";
                internal const string CLIENT_SECRET = "client_secret";
                internal const string ADDITION = "addition";
                internal const string SELF_ENROLLMENT = "self_enrollment";
                internal const string TOKEN = "token";
                internal const string TOKEN_EXPIRES_ON = "token_expires_on";
                internal const string TOKEN_EXPIRES_ON_OFFSET = "token_expires_on_offset";

                #endregion

                internal const string ORDER = "order";
            }

            /// <summary>
            /// Written through SetSortableString while Host and Container use SetString; Create
            /// stores a lower-cased copy of the name under name_sort.
            /// </summary>
            public string Name
            {
                get { return GetAsString(Keys.NAME); }
                set
                {
                    SetSortableString(Keys.NAME, value);
                }
            }

            public string Host
            {
                get { return GetAsString(Keys.HOST); }
                set
                {
                    SetString(Keys.HOST, value);
                }
            }

            /// <summary>
            /// Read-only here: Create writes the enum name once, and UNKNOWN is passed to
            /// EnumUtil.Parse as the fallback value.
            /// </summary>
            public DomainType Type
            {
                get { return EnumUtil.Parse<DomainType>(GetAsString(Keys.TYPE), DomainType.UNKNOWN); }
            }

            public string Container
            {
                get { return GetAsString(Keys.CONTAINER); }
                set
                {
                    SetString(Keys.CONTAINER, value);
                }
            }

            /// <summary>
            /// Change the filters through the Add and Remove methods below so the in-memory array
            /// and the stored record change together.
            /// </summary>
            public List<string> OuFilter
            {
                get { return GetListOfStrings(Keys.OU_FILTER); }
            }

            public List<string> GroupFilter
            {
                get { return GetListOfStrings(Keys.GROUP_FILTER); }
            }

            /// <summary>
            /// Cached on first access, so repeated DefaultUser reads on one Domain instance share a
            /// single wrapper.
            /// </summary>
            private DefaultUserBson defaultUser = null;
            public IDefaultUser DefaultUser
            {
                get { return defaultUser ?? (defaultUser = new DefaultUserBson(this)); }                
            }
            /// <summary>
            /// Every getter passes a default, so the empty default_user subdocument the Domain
            /// constructor creates yields Balance accounting, no popup, an activated account, every
            /// flag false and an error timeout of 120.
            /// </summary>
            public sealed class DefaultUserBson : DBBson.DBNestedBson, IDefaultUser
            {
                public DefaultUserBson(Domain parent)
                    : base(parent, Keys.DEFAULT_USER)
                {
                }

                public struct BaseKeys 
                {
                    internal const string ACC_TYPE = "acc_type";
                    internal const string POPUP_TYPE = "popup_type";
                    internal const string NOT_ALLOWED = "not_allowed";
                    internal const string FORCEDUPLEX = "force_duplex";
                    internal const string DEFAULT_DUPLEX = "default_duplex";
                    internal const string DEFAULT_SIMPLEX = "default_simplex";
                    internal const string FORCEMONO = "force_mono";
                    internal const string DEFAULT_MONO = "default_mono";
                    internal const string FORCE_ERASABLE_BLUE = "force_erasable_blue";
                    internal const string DO_NOT_PRINT_IF_LOW_PAPER = "do_not_print_if_low_paper";

                    internal const string WORKFLOW_DELETE_ON_LOGOUT = "workflow_delete_on_logout";
                    internal const string WORKFLOW_CANCEL_RUNNING = "workflow_cancel_running";
                    internal const string WORKFLOW_DELETE_ON_ERROR = "workflow_delete_on_error";
                    internal const string WORKFLOW_ERROR_TIMEOUT = "workflow_error_timeout";
                }
                public UserAccType AccountingType
                {
                    get
                    {
                        // An absent acc_type is read with Balance passed as the fallback.
                        UserAccType type = EnumUtil.Parse<UserAccType>(GetAsString(BaseKeys.ACC_TYPE), UserAccType.Balance);
                        // A stored QuotaAndBalance value is reported as Balance when ProVersion is
                        // false, but the stored value stays unchanged.
                        if (type == UserAccType.QuotaAndBalance && !Core.App.Installation.ProVersion)
                        {
                            return UserAccType.Balance;
                        }
                        return type;
                    }
                    set
                    {
                        // Without ProVersion, QuotaAndBalance is stored as Balance, so it stays Balance
                        // even after a later upgrade.
                        var type = value == UserAccType.QuotaAndBalance && !Core.App.Installation.ProVersion ? UserAccType.Balance : value;
                        SetString(BaseKeys.ACC_TYPE, type.ToString());
                    }
                }

                public PopupType PopupType
                {
                    get
                    {
                        PopupType popupType = EnumUtil.Parse<PopupType>(GetAsString(BaseKeys.POPUP_TYPE), PopupType.None);
                        // Any stored popup other than None reads as None without ProVersion; the
                        // stored value itself is kept.
                        if (popupType != PopupType.None && !Core.App.Installation.ProVersion)
                        {
                            return PopupType.None;
                        }
                        return popupType;
                    }
                    set
                    {
                        var popupType = value == PopupType.None && !Core.App.Installation.ProVersion ? PopupType.None : value;
                        SetString(BaseKeys.POPUP_TYPE, popupType.ToString());
                    }
                }

                /// <summary>
                /// Stored inverted under not_allowed so that a missing key means activated: absent
                /// reads false and !false gives true. Setting IsActivated to false writes
                /// not_allowed = true.
                /// </summary>
                public bool IsActivated
                {
                    get { return !GetAsBool(BaseKeys.NOT_ALLOWED, false); }
                    set { SetBool(BaseKeys.NOT_ALLOWED, !value); }
                }

                public bool ForceDuplex
                {
                    get { return GetAsBool(BaseKeys.FORCEDUPLEX, false); }
                    set { SetBool(BaseKeys.FORCEDUPLEX, value); }
                }

                public bool DefaultDuplex
                {
                    get { return GetAsBool(BaseKeys.DEFAULT_DUPLEX, false); }
                    set { SetBool(BaseKeys.DEFAULT_DUPLEX, value); }
                }

                public bool DefaultSimplex
                {
                    get { return GetAsBool(BaseKeys.DEFAULT_SIMPLEX, false); }
                    set { SetBool(BaseKeys.DEFAULT_SIMPLEX, value); }
                }

                public bool ForceMono
                {
                    get { return GetAsBool(BaseKeys.FORCEMONO, false); }
                    set { SetBool(BaseKeys.FORCEMONO, value); }
                }

                public bool DefaultMono
                {
                    get { return GetAsBool(BaseKeys.DEFAULT_MONO, false); }
                    set { SetBool(BaseKeys.DEFAULT_MONO, value); }
                }

                public bool ForceErasableBlue
                {
                    get { return GetAsBool(BaseKeys.FORCE_ERASABLE_BLUE, false); }
                    set { SetBool(BaseKeys.FORCE_ERASABLE_BLUE, value); }
                }

                public bool DoNotPrintIfLowPaper
                {
                    get { return GetAsBool(BaseKeys.DO_NOT_PRINT_IF_LOW_PAPER, false); }
                    set { SetBool(BaseKeys.DO_NOT_PRINT_IF_LOW_PAPER, value); }
                }

                public bool WorkflowDeleteOnLogout
                {
                    get { return GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, false); }
                    set { SetBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, value); }
                }

                public bool WorkflowFinishRunning
                {
                    get { return GetAsBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, false); }
                    set { SetBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, value); }
                }

                public bool WorkflowDeleteOnError
                {
                    get { return GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, false); }
                    set { SetBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, value); }
                }

                /// <summary>
                /// Reads 120 when unset; the setter stores any int as given, including zero or
                /// negative values.
                /// </summary>
                public int WorkflowErrorTimeout
                {
                    get { return GetAsInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, 120); }
                    set { SetInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, value); }
                }
            }

            /// <summary>
            /// Built on first access and reused for later Ewb reads on this Domain instance.
            /// </summary>
            private EwbBson ewbSettings = null;
            public IUserEwbSettings Ewb
            {
                get { return ewbSettings ?? (ewbSettings = new EwbBson(this)); }
            }
            /// <summary>
            /// Inherits the shared UserEwbSettings bound to the ewb subdocument, but
            /// DirectlyToJoblist reads and writes a flag kept inside default_user instead.
            /// </summary>
            public sealed class EwbBson : NestedBson.UserEwbSettings
            {
                private static readonly string EWB_NO_SELECT_PARENT_KEY = Keys.DEFAULT_USER;
                private static readonly string EWB_NO_SELECT_KEY = "ewb_no_select";

                internal const string JOBLIST_SORT = "joblist_sort";

                internal const string QUICK_PRINT = "quick_print";
                internal const string QUICK_PRINT_NOTIFY = "quick_print_notify";

                internal const string KEEP_JOB_AFTER_PRINTING_DEFAULT = "keep_job_after_printing_default";
                internal const string KEEP_JOB_AFTER_PRINTING_USER_EDITABLE = "keep_job_after_printing_user_editable";
                internal const string SHOW_PRINT_AND_KEEP_BUTTON = "show_print_and_keep_button";

                /// <summary>
                /// Kept so DirectlyToJoblist can reach the parent's top-level document and its
                /// SetBool, since the flag lives outside the ewb subdocument.
                /// </summary>
                private Domain domain;

                public EwbBson(Domain parent)
                    : base(parent, Keys.EWB)
                {
                    this.domain = parent;
                }

                public override bool DirectlyToJoblist
                {
                    get
                    {
                        // Returns true only when default_user.ewb_no_select exists and is the BSON
                        // boolean true. A missing key or a value of another BSON type, such as the
                        // string "true", reads as false.
                        var bson = this.domain.bson;
                        if (bson.Contains(EWB_NO_SELECT_PARENT_KEY))
                        {
                            var defaultUser = bson[EWB_NO_SELECT_PARENT_KEY].AsBsonDocument;
                            if (defaultUser.Contains(EWB_NO_SELECT_KEY))
                            {
                                if (defaultUser[EWB_NO_SELECT_KEY].IsBoolean)
                                {
                                    return defaultUser[EWB_NO_SELECT_KEY].AsBoolean;
                                }
                            }
                        }
                        return false;
                    }
                    set
                    {
                        // Writes through the parent with a dotted path, so the value lands at
                        // default_user.ewb_no_select, the place the getter reads.
                        this.domain.SetBool(EWB_NO_SELECT_PARENT_KEY + "." + EWB_NO_SELECT_KEY, value);
                    }
                }
            }

            /// <summary>
            /// Cached like the other section wrappers so every ProjectSettings read on one Domain
            /// uses the same object.
            /// </summary>
            private ProjectsBson projectSettings = null;
            public IProjectSettings ProjectSettings
            {
                get { return projectSettings ?? (projectSettings = new ProjectsBson(this)); }
            }
            /// <summary>
            /// Binds the shared ProjectSettings logic to the project subdocument; the base class
            /// supplies all behaviour.
            /// </summary>
            public sealed class ProjectsBson : NestedBson.ProjectSettings
            {
                public ProjectsBson(Domain parent)
                    : base(parent, Keys.PROJECT)
                {
                }
            }

            /// <summary>
            /// Built on first access and reused for later Quota reads.
            /// </summary>
            private QuotaBson quota = null;
            public IQuota Quota
            {
                get { return quota ?? (quota = new QuotaBson(this)); }
            }
            /// <summary>
            /// Binds the shared Quota logic to the quota subdocument.
            /// </summary>
            public sealed class QuotaBson : NestedBson.Quota
            {
                public QuotaBson(Domain parent)
                    : base(parent, Keys.QUOTA)
                {

                }
            }

            /// <summary>
            /// Built on first access and reused for later Balance reads.
            /// </summary>
            private BalanceBson balance = null;
            public IBalance Balance
            {
                get { return balance ?? (balance = new BalanceBson(this)); }
            }
            /// <summary>
            /// Binds the shared Balance logic to the balance subdocument.
            /// </summary>
            public sealed class BalanceBson : NestedBson.Balance
            {
                public BalanceBson(Domain parent)
                    : base(parent, Keys.BALANCE)
                {
                }
            }

            /// <summary>
            /// Built on first access; RemoveCredential below replaces the underlying subdocument
            /// rather than this wrapper.
            /// </summary>
            private CredentialsBson credential = null;
            public ICredentials Credential
            {
                get { return credential ?? (credential = new CredentialsBson(this)); }
            }
            /// <summary>
            /// Replaces the whole credential subdocument with an empty one and writes that element,
            /// clearing username and password together. The key stays present, as the constructor
            /// requires.
            /// </summary>
            public void RemoveCredential()
            {
                bson[Keys.CREDENTIAL] = new BsonDocument();
                UpdateElement(Keys.CREDENTIAL, bson[Keys.CREDENTIAL]);
            }
            public sealed class CredentialsBson : DBBson.DBNestedBson, ICredentials
            {
                public CredentialsBson(Domain parent)
                    : base(parent, Keys.CREDENTIAL)
                {
                }

                public string Username
                {
                    get { return GetAsString(Keys.USERNAME); }
                    set { SetString(Keys.USERNAME, value); }
                }

                /// <summary>
                /// The value is kept only in the form Crypter.Encrypt returns, and every read runs
                /// Crypter.Decrypt; a fresh Crypter is created on each access.
                /// </summary>
                public string Password
                {
                    get { return (new ToolBox.Misc.Crypter().Decrypt(GetAsString(Keys.PASSWORD))); }
                    set { SetString(Keys.PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value)); }
                }
            }

            /// <summary>
            /// Built on first access and reused for later Ldap reads.
            /// </summary>
            private LdapBson ldap = null;
            public ILdap Ldap
            {
                get { return ldap ?? (ldap = new LdapBson(this)); }
            }
            /// <summary>
            /// Clears all LDAP connection settings at once by writing an empty subdocument under
            /// the same key.
            /// </summary>
            public void RemoveLdap()
            {
                bson[Keys.LDAP] = new BsonDocument();
                UpdateElement(Keys.LDAP, bson[Keys.LDAP]);
            }
            public sealed class LdapBson : DBNestedBson, ILdap
            {
                public LdapBson(Domain parent)
                    : base(parent, Keys.LDAP) 
                { 
                }

                public bool Ssl
                {
                    get { return GetAsBool(Keys.SSL, false); }
                    set { SetBool(Keys.SSL, value); }
                }

                /// <summary>
                /// Defaults to 389, the standard LDAP port, when unset; the Ssl setting does not
                /// affect this default.
                /// </summary>
                public int Port
                {
                    get { return GetAsInt(Keys.PORT, 389); }
                    set { SetInt(Keys.PORT, value); }
                }

                public string BaseDn
                {
                    get { return GetAsString(Keys.BASE_DN); }
                    set { SetString(Keys.BASE_DN, value); }
                }

                public string UserFilter
                {
                    // An LDAP filter string returned when none is stored.
                    get { return GetAsString(Keys.USER_FILTER, "(objectClass=person)"); }
                    set { SetString(Keys.USER_FILTER, value); }
                }

                public string Uid
                {
                    get { return GetAsString(Keys.UID, "uid"); }
                    set { SetString(Keys.UID, value); }
                }
            }

            /// <summary>
            /// Built on first access and reused; AzureAdResetAllTokens writes through this wrapper.
            /// </summary>
            private AzureAdBson azureAd = null;
            public IAzureAd AzureAd
            {
                get { return azureAd ?? (azureAd = new AzureAdBson(this)); }
            }
            /// <summary>
            /// Clears every Azure AD setting, token included, by writing an empty subdocument under
            /// the same key.
            /// </summary>
            public void RemoveAzureAd()
            {
                bson[Keys.AZURE_AD] = new BsonDocument();
                UpdateElement(Keys.AZURE_AD, bson[Keys.AZURE_AD]);
            }
            public sealed class AzureAdBson : DBNestedBson, IAzureAd
            {
                public AzureAdBson(Domain parent)
                    : base(parent, Keys.AZURE_AD)
                {
                }

                /// <summary>
                /// Tenant, client, secret and token values all pass through Crypter like the domain
                /// password, while Addition and SelfEnrollment are kept as plain values.
                /// </summary>
                public string TenantId
                {
                    get { return (new ToolBox.Misc.Crypter().Decrypt(GetAsString(Keys.TENANT_ID))); }
                    set { SetString(Keys.TENANT_ID, new ToolBox.Misc.Crypter().Encrypt(value)); }
                }

                public string ClientId
                {
                    get { return (new ToolBox.Misc.Crypter().Decrypt(GetAsString(Keys.CLIENT_ID))); }
                    set { SetString(Keys.CLIENT_ID, new ToolBox.Misc.Crypter().Encrypt(value)); }
                }

                public string ClientSecret
                {
                    get { return (new ToolBox.Misc.Crypter().Decrypt(GetAsString(Keys.CLIENT_SECRET))); }
                    set { SetString(Keys.CLIENT_SECRET, new ToolBox.Misc.Crypter().Encrypt(value)); }
                }

                /// <summary>
                /// GetAzureAdWithAddition selects AzureAd domains whose stored value here is
                /// present, not null and not an empty string.
                /// </summary>
                public string Addition
                {
                    get { return GetAsString(Keys.ADDITION); }
                    set { SetString(Keys.ADDITION, value); }
                }

                /// <summary>
                /// Also the default for Import.GenerateRandomPin while that key is unset.
                /// </summary>
                public bool SelfEnrollment
                {
                    get { return GetAsBool(Keys.SELF_ENROLLMENT, false); }
                    set { SetBool(Keys.SELF_ENROLLMENT, value); }
                }

                public string Token
                {
                    get { return (new ToolBox.Misc.Crypter().Decrypt(GetAsString(Keys.TOKEN))); }
                    set { SetString(Keys.TOKEN, new ToolBox.Misc.Crypter().Encrypt(value)); }
                }

                public DateTimeOffset TokenExpiresOn
                {
                    get 
                    {
                        // Stored as two longs, clock ticks and offset ticks, because a
                        // DateTimeOffset is split for storage. Example: 10:00 at +02:00 saves
                        // offset 72,000,000,000 (7,200 s × 10,000,000) and is rebuilt from the
                        // same pair. Ticks of 0 return MinValue directly, so a MinValue written by
                        // the setter reads back as MinValue.
                        long ticks = GetAsLong(Keys.TOKEN_EXPIRES_ON);
                        long offset = GetAsLong(Keys.TOKEN_EXPIRES_ON_OFFSET);
                        if (ticks == 0)
                        {
                            return DateTimeOffset.MinValue;
                        }
                        return new DateTimeOffset(ticks, new TimeSpan(offset));
                    }
                    set 
                    {
                        SetLong(Keys.TOKEN_EXPIRES_ON, value.Ticks);
                        SetLong(Keys.TOKEN_EXPIRES_ON_OFFSET, value.Offset.Ticks);
                        // A readable copy for inspecting the record; its format follows the
                        // current culture, and the getter never reads it.
                        SetString("token_expires_on_hr", value.ToString());
                    }
                }
            }

            /// <summary>
            /// Built on first access and reused for later Fields reads.
            /// </summary>
            private FieldsBson fields = null;
            public IFields Fields
            {
                get { return fields ?? (fields = new FieldsBson(this)); }
            }
            /// <summary>
            /// Maps user attributes to source attribute names. Fullname, Email, HomeDirectory,
            /// Department and Alias fall back to a default name, while CardNumber, Pin and Company
            /// pass none.
            /// </summary>
            public sealed class FieldsBson : DBNestedBson, IFields
            {
                public FieldsBson(Domain parent)
                    : base(parent, Keys.FIELDS)
                {
                }

                public string Fullname
                {
                    get { return GetAsString(Keys.FULLNAME, "displayName"); }
                    set { SetString(Keys.FULLNAME, value); }
                }

                public string Email
                {
                    get { return GetAsString(Keys.EMAIL, "mail"); }
                    set { SetString(Keys.EMAIL, value); }
                }

                public string HomeDirectory
                {
                    get { return GetAsString(Keys.HOME_DIRECTORY, "homeDirectory"); }
                    set { SetString(Keys.HOME_DIRECTORY, value); }
                }

                public string CustomHomeDirectory
                {
                    get { return GetAsString(Keys.CUSTOM_HOME_DIRECTORY, ""); }
                    set { SetString(Keys.CUSTOM_HOME_DIRECTORY, value); }
                }

                public string Department
                {
                    get { return GetAsString(Keys.DEPARTMENT, "department"); }
                    set { SetString(Keys.DEPARTMENT, value); }
                }

                public string CardNumber
                {
                    get { return GetAsString(Keys.CARD); }
                    set { SetString(Keys.CARD, value); }
                }

                public string Pin
                {
                    get { return GetAsString(Keys.PIN); }
                    set { SetString(Keys.PIN, value); }
                }

                public string Company
                {
                    get { return GetAsString(Keys.COMPANY); }
                    set { SetString(Keys.COMPANY, value); }
                }

                /// <summary>
                /// Shares its default with Fullname, so alias and full name come from the same
                /// attribute until one is set.
                /// </summary>
                public string Alias
                {
                    get { return GetAsString(Keys.ALIAS, "displayName"); }
                    set { SetString(Keys.ALIAS, value); }
                }

                /// <summary>
                /// Defaults to true, unlike most flags here.
                /// </summary>
                public bool AliasRemoveSpaces
                {
                    get { return GetAsBool(Keys.ALIAS_REMOVE_SPACES, true); }
                    set { SetBool(Keys.ALIAS_REMOVE_SPACES, value); }
                }

                public bool AliasRemoveOld
                {
                    get { return GetAsBool(Keys.ALIAS_REMOVE_OLD, false); }
                    set { SetBool(Keys.ALIAS_REMOVE_OLD, value); }
                }
            }

            /// <summary>
            /// Built on first access and reused for later Import reads.
            /// </summary>
            private ImportBson import = null;
            public IImport Import
            {
                get { return import ?? (import = new ImportBson(this)); }
            }
            /// <summary>
            /// Defaults ignore disabled accounts and Azure AD guests and delete unknown users,
            /// while overwriting internal users and emailing PINs stay off until set.
            /// </summary>
            public sealed class ImportBson : DBNestedBson, IImport
            {
                public ImportBson(Domain parent)
                    : base(parent, Keys.IMPORT)
                {
                }

                public bool IgnoreDisabledUserAccounts
                {
                    get { return GetAsBool(Keys.IGNORE_DISABLED, true); }
                    set { SetBool(Keys.IGNORE_DISABLED, value); }
                }

                public bool AzureAdIgnoreGuests
                {
                    get { return GetAsBool(Keys.AZURE_AD_IGNORE_GUESTS, true); }
                    set { SetBool(Keys.AZURE_AD_IGNORE_GUESTS, value); }
                }

                public bool DeleteUnknownUser
                {
                    get { return GetAsBool(Keys.DELETE_UNKNOWN, true); }
                    set { SetBool(Keys.DELETE_UNKNOWN, value); }
                }

                public bool OverwriteInternalUser
                {
                    get { return GetAsBool(Keys.OVERWRITE_INTERNAL, false); }
                    set { SetBool(Keys.OVERWRITE_INTERNAL, value); }
                }

                public bool GenerateRandomPin
                {
                    // Falls back to the parent's AzureAd.SelfEnrollment, so turning on
                    // self-enrollment also turns on random PINs until this key is set explicitly.
                    // The cast holds because ImportBson is constructed only with a Domain.
                    get { return GetAsBool(Keys.GENERATE_RANDOM_PIN, ((Domain)this.parent).AzureAd.SelfEnrollment); }
                    set { SetBool(Keys.GENERATE_RANDOM_PIN, value); }
                }

                public int RandomPinLength
                {
                    // Reads 5 when unset; the setter does not check the range.
                    get { return GetAsInt(Keys.RANDOM_PIN_LENGTH, 5); }
                    set { SetInt(Keys.RANDOM_PIN_LENGTH, value); }
                }

                public bool EmailPin
                {
                    get { return GetAsBool(Keys.EMAIL_PIN, false); }
                    set { SetBool(Keys.EMAIL_PIN, value); }
                }
            }

            /// <summary>
            /// Skips duplicates by checking the current list with ordinal string equality, so
            /// "OU=A" and "ou=a" count as different filters. On a new value it appends to the
            /// in-memory array and passes the same value to PushElement, then returns true; a
            /// duplicate returns false and nothing is written.
            /// </summary>
            public bool AddOuFilter(string ouFilter)
            {
                if (!this.OuFilter.Contains(ouFilter))
                {
                    this.bson[Keys.OU_FILTER].AsBsonArray.Add(ouFilter);
                    this.PushElement(Keys.OU_FILTER, ouFilter);

                    return true;
                }
                return false;
            }

            public bool RemoveOuFilter(string ouFilter)
            {
                // BsonArray.Remove drops only the first match, so the loop repeats until no copy
                // remains before PullElement is called once. An absent filter returns false with
                // no write.
                if (this.OuFilter.Contains(ouFilter))
                {
                    while (this.bson[Keys.OU_FILTER].AsBsonArray.Remove(ouFilter)) { }
                    this.PullElement(Keys.OU_FILTER, ouFilter);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Removes every listed filter from memory, then writes the whole array once with
            /// UpdateElement instead of one pull per filter. When nothing matched, for instance
            /// with an empty input array, no write happens.
            /// </summary>
            public void RemoveOuFilters(string[] ouFilters)
            {
                bool removed = false;
                foreach (var filter in ouFilters)
                {
                    if (this.OuFilter.Contains(filter))
                    {
                        while (this.bson[Keys.OU_FILTER].AsBsonArray.Remove(filter)) { }
                        removed = true;
                    }
                }
                if (removed)
                {
                    this.UpdateElement(Keys.OU_FILTER, this.bson[Keys.OU_FILTER]);
                }
            }

            /// <summary>
            /// Same steps as AddOuFilter, on the group_filter array.
            /// </summary>
            public bool AddGroupFilter(string groupFilter)
            {
                if (!this.GroupFilter.Contains(groupFilter))
                {
                    this.bson[Keys.GROUP_FILTER].AsBsonArray.Add(groupFilter);
                    this.PushElement(Keys.GROUP_FILTER, groupFilter);

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same steps as RemoveOuFilter: repeat the in-memory removal for duplicates, then pull
            /// once.
            /// </summary>
            public bool RemoveGroupFilter(string groupFilter)
            {
                if (this.GroupFilter.Contains(groupFilter))
                {
                    while (this.bson[Keys.GROUP_FILTER].AsBsonArray.Remove(groupFilter)) { }
                    this.PullElement(Keys.GROUP_FILTER, groupFilter);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same batching as RemoveOuFilters: a single array write, and only if at least one
            /// filter matched.
            /// </summary>
            public void RemoveGroupFilters(string[] groupFilters)
            {
                bool removed = false;
                foreach (var filter in groupFilters)
                {
                    if (this.GroupFilter.Contains(filter))
                    {
                        while (this.bson[Keys.GROUP_FILTER].AsBsonArray.Remove(filter)) { }
                        removed = true;
                    }
                }
                if (removed)
                {
                    this.UpdateElement(Keys.GROUP_FILTER, this.bson[Keys.GROUP_FILTER]);
                }
            }

            /// <summary>
            /// Primary sort key in GetAll. A missing field reads 0 here, but the database sort
            /// places documents without it ahead of all that have it.
            /// </summary>
            public int Order
            {
                get { return GetAsInt(Keys.ORDER, 0); }
                set { SetInt(Keys.ORDER, value); }
            }

            /// <summary>
            /// Set only by Create, from DateTime.Now; GetAll's non-Pro branch keeps the domain with
            /// the earliest value.
            /// </summary>
            public DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
            }
        }

        /// <summary>
        /// Returns the first matching document wrapped in Domain, or null when none matches; no
        /// sort is applied, so which document wins among several matches is not fixed here.
        /// </summary>
        private IDomain FindOne(IMongoQuery query)
        {
            var domainBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            return (domainBson != null) ? new Domain(domainBson) : null;
        }

        /// <summary>
        /// Name and host both match case-insensitively and in full: each value is regex-escaped and
        /// anchored, so "a.b" becomes ^a\.b$ with option i and matches "A.B" but not "axb" or
        /// "a.bc". A null argument is treated as empty.
        /// </summary>
        public IDomain FindByNameAndHostName(string name, string hostName)
        {
            return FindOne(Query.And(Query.EQ("name", new BsonRegularExpression("^" + Regex.Escape(name ?? string.Empty) + "$", "i")), Query.EQ("host", new BsonRegularExpression("^" + Regex.Escape(hostName ?? string.Empty) + "$", "i"))));
        }

        /// <summary>
        /// Same whole-value, case-insensitive match on name alone; when several hosts share a name,
        /// only one of those domains comes back.
        /// </summary>
        public IDomain FindByName(string name)
        {
            return FindOne(Query.EQ("name", new BsonRegularExpression("^" + Regex.Escape(name ?? string.Empty) + "$", "i")));
        }

        /// <summary>
        /// A null or IsNull OID returns null without a query; otherwise the id is passed through
        /// Extension.ToBoid for the _id match.
        /// </summary>
        public IDomain FindByOID(OID oid)
        {
            return (oid != null && !oid.IsNull) ? FindOne(Query.EQ("_id", Extension.ToBoid(oid))) : null;
        }

        /// <summary>
        /// Returns every domain only with ProVersion or when the product name is "MOPS"; otherwise
        /// the list holds at most one domain.
        /// </summary>
        public List<IDomain> GetAll()
        {
            List<IDomain> domains = new List<IDomain>();
            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            if (Core.App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
                MongoCursor cursor = collection.FindAllAs(typeof(BsonDocument));
                // Sorts by order, then the lower-cased name_sort, then the stored name to break
                // ties. For "Zed" and "alpha" at equal order, the raw names would put "Zed" first
                // because 'Z' sorts before 'a', while name_sort puts "alpha" first.
                cursor.SetSortOrder(SortBy.Ascending(Domain.Keys.ORDER, Domain.Keys.NAME + "_sort", Domain.Keys.NAME));

                foreach (BsonDocument domainBson in cursor)
                {
                    domains.Add(new Domain(domainBson));
                }
            }
            else
            {
                // Query.Exists("_id") matches every document; an ascending created sort with limit
                // 1 keeps the oldest, and an empty collection gives an empty list.
                MongoCursor<BsonDocument> cursor = collection.FindAs<BsonDocument>(Query.Exists("_id"));
                cursor.SetSortOrder(SortBy.Ascending("created"));
                cursor.SetLimit(1);

                if (cursor.Count() > 0)
                {
                    domains.Add(new Domain(cursor.First()));

                }
            }
            return domains;
        }

        /// <summary>
        /// Matches the exact enum name Create stored, with no sort, so the order is whatever the
        /// server returns.
        /// </summary>
        public List<IDomain> GetAll(DomainType type)
        {
            List<IDomain> domains = new List<IDomain>();
            foreach (BsonDocument domainBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs(typeof(BsonDocument), Query.EQ(Domain.Keys.TYPE, type.ToString())))
            {
                domains.Add(new Domain(domainBson));
            }
            return domains;
        }

        /// <summary>
        /// Keeps AzureAd domains whose azure_ad.addition is present, not null and not an empty
        /// string.
        /// </summary>
        public List<IDomain> GetAzureAdWithAddition()
        {
            List<IDomain> domains = new List<IDomain>();
            foreach (BsonDocument domainBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs(typeof(BsonDocument), Query.And(Query.EQ(Domain.Keys.TYPE, DomainType.AzureAd.ToString()), Query.Exists("azure_ad.addition"), Query.NE("azure_ad.addition", BsonNull.Value), Query.NE("azure_ad.addition", ""))))
            {
                domains.Add(new Domain(domainBson));
            }
            return domains;
        }

        /// <summary>
        /// Creation is idempotent per exact name and host: an existing document with that pair is
        /// returned as it is, and its type stays unchanged even when the type argument differs.
        /// This lookup compares values exactly, unlike the case-insensitive FindByNameAndHostName,
        /// so "Sales" and "sales" produce two documents.
        /// </summary>
        public IDomain Create(DomainType type, string name, string hostName)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var database = new MongoDbClient().GetDatabase();
                // RequestStart keeps the lookup and the insert on one connection for the duration
                // of the using block.
                using (database.RequestStart())
                {
                    MongoCollection collection = database.GetCollection(CollectionName);
                    BsonDocument domainBson = null;
                    domainBson = collection.FindOneAs(typeof(BsonDocument), Query.And(Query.EQ("name", name), Query.EQ("host", hostName))) as BsonDocument;
                    if (domainBson == null)
                    {
                        domainBson = new BsonDocument();
                        domainBson[Domain.Keys.NAME] = name;
                        // Lower-cased copy used as the second sort key in GetAll.
                        domainBson[Domain.Keys.NAME + "_sort"] = name.ToLower();
                        domainBson[Domain.Keys.HOST] = hostName;
                        // Local time from DateTime.Now; the non-Pro GetAll returns the domain with
                        // the earliest value.
                        domainBson[Domain.Keys.CREATED] = DateTime.Now;
                        domainBson[Domain.Keys.TYPE] = type.ToString();
                        // An Acknowledged write returns a result here; when it is not Ok, the
                        // error is logged and rethrown as MongoException, so callers get no Domain
                        // for that document.
                        WriteConcernResult rc = collection.Insert(domainBson, WriteConcern.Acknowledged);
                        if (!rc.Ok)
                        {
                            Logger.General().Error("Error: " + rc.ErrorMessage);
                            throw new MongoException(rc.ErrorMessage);
                        }
                        else
                        {
                            Logger.General().Info(string.Format("new domain '{0}' with host '{1}' created", name, hostName));
                        }
                    }
                    else
                    {
                        Logger.General().Info(string.Format("domain '{0}' with host '{1}' is already in database", name, hostName));
                    }
                    return new Domain(domainBson);
                }
            }
            else
            {
                // A null or empty name is rejected before any database access, while a null
                // hostName is accepted.
                throw new Exception("empty name for domain is not allowed");
            }
        }

        public void Delete(OID oid)
        {
            // Reads the document first only to put its name in the log; a missing document or one
            // without a name logs an empty name.
            MongoCollection<BsonDocument> collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            BsonDocument domainBson = collection.FindOneAs<BsonDocument>(Query.EQ("_id", Extension.ToBoid(oid)));
            string name = (domainBson != null && domainBson.Contains(Domain.Keys.NAME)) ? domainBson[Domain.Keys.NAME].AsString : string.Empty;
            // Removes by _id with acknowledgement; a result that is not Ok is logged and thrown as
            // MongoException.
            WriteConcernResult rc = collection.Remove(Query.EQ("_id", Extension.ToBoid(oid)), WriteConcern.Acknowledged);
            if (!rc.Ok)
            {
                Logger.General().Error("Error: " + rc.ErrorMessage);
                throw new MongoException(rc.ErrorMessage);
            }
            Logger.General().Info(string.Format("{0} domain deleted", name));
        }

        public void AzureAdResetAllTokens()
        {
            // Covers only the domains GetAll returns, which without ProVersion and outside the
            // MOPS product is at most the earliest created one.
            foreach (IDomain domain in this.GetAll())
            {
                if (domain.Type == DomainType.AzureAd)
                {
                    // Each change goes through the AzureAd property setters. The Token setter
                    // passes the empty string through Crypter.Encrypt, and MinValue is stored as
                    // ticks 0, which the getter maps back to MinValue.
                    domain.AzureAd.Token = string.Empty;
                    domain.AzureAd.TokenExpiresOn = DateTimeOffset.MinValue;
                }
            }
        }
    }
}
