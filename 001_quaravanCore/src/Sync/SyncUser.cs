/*
 * Builds a SyncUser, a temporary user record filled from a directory source during a sync. The
 * source is an Active Directory UserPrincipal, an LdapUser or an AzureAdUser. The constructor is
 * private, so records come only from the three static Create overloads. Each overload stores the
 * sync flags and copies identity and attribute values from the source. It then finds or creates
 * the user's department, collects card, PIN and alias, and copies the domain's default print, Ewb,
 * project and balance or quota settings. Last, it registers the login name with App.Config. IUser
 * members a sync record does not carry throw PropertyNotUsedInSyncException or
 * MethodNotUsedInSyncException, so consumers may only use the plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Text.RegularExpressions;
using quaravan.ToolBox.Misc;
using static quaravan.Core.Auth.AzureAdAuthentication;
using static quaravan.Core.Auth.LdapAuthentication;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;

namespace quaravan.Core.Sync {
    /// <summary>
    /// Implements IUser and IPrintSettings. Plain auto-properties hold the synced values, and every
    /// throwing member marks a part of the interface a SyncUser does not fill. Any code path that
    /// reads one of those members on a SyncUser fails at run time rather than at compile time.
    /// </summary>
    public sealed class SyncUser : IUser, IPrintSettings {
        /// <summary>
        /// Both exceptions derive from InvalidOperationException and are private, so code outside
        /// this class can only catch them as InvalidOperationException or Exception.
        /// </summary>
        private sealed class PropertyNotUsedInSyncException : InvalidOperationException {}
        private sealed class MethodNotUsedInSyncException : InvalidOperationException {}

        // IUser
        public OID Oid {get {throw new PropertyNotUsedInSyncException();}}
        public string Name { get; set; }
        public string NameShort { get; set; }
        public string UserPrincipalName { get; set; }
        public string DistinguishedName { get; set; }
        public string AzureAdObjectId { get; set; }
        public string RefreshToken { get; set; }
        public bool IsActivated { get; set; }
        public bool ReadyToRemove { get; set; }
        public string Fullname { get; set; }
        /// <summary>
        /// Aliases, EmailAddresses and UnconfirmedEmails throw. The single alias read from the
        /// directory is carried in TempAlias and the single address in PrimaryEmail.
        /// </summary>
        public List<string> Aliases {get {throw new PropertyNotUsedInSyncException();}}
        public List<string> EmailAddresses {get {throw new PropertyNotUsedInSyncException();}}
        public string PrimaryEmail { get; set; }
        public List<string> UnconfirmedEmails {get {throw new PropertyNotUsedInSyncException();}}
        /// <summary>
        /// HomeDirectory throws on both get and set. The path a sync produces is stored in HomeDir
        /// instead.
        /// </summary>
        public string HomeDirectory { get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public string HomeDirectorySpecial {get {throw new PropertyNotUsedInSyncException();}} 
        public string HomeDir { get; set; }
        /// <summary>
        /// DepartmentOid and DepartmentName are set together in Create from a stored department
        /// record, while DepartmentId throws.
        /// </summary>
        public OID DepartmentOid { get; set; }
        public OID DepartmentId {get {throw new PropertyNotUsedInSyncException();}}
        public string DepartmentName { get; set; }
        /// <summary>
        /// Starts as an empty list in the constructor and cannot be replaced from outside. The
        /// Create overloads only add to it, so it is never null on a created record.
        /// </summary>
        public List<string> Cards { get; private set; }
        public string Pin { get; set; }
        public bool PopupMandatory {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public IWebPopupSettings WebPopupSettings {get {throw new PropertyNotUsedInSyncException();}}
        public List<ICardNumber> CardNumbers {get {throw new PropertyNotUsedInSyncException();}}
        public UserAccType AccountingType { get; set; }
        public ReduceBalanceType ReducingBalanceType { get; set; }
        public Lang Language { get; set; }
        public bool AssignJobsFromOthers { get; set; }
        public PopupType PopupType { get; set; }
        public bool ForceDuplex { get; set; }
        public bool DefaultDuplex { get; set; }
        public bool DefaultSimplex { get; set; }
        public bool ForceMono { get; set; }
        public bool DefaultMono { get; set; }
        public bool ForceErasableBlue { get; set; }
        public bool DoNotPrintIfLowPaper { get; set; }
        public bool TeamprintPrivate {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public ITeamprint Teamprint {get {throw new PropertyNotUsedInSyncException();}}
        public DateTime Created {get {throw new PropertyNotUsedInSyncException();}}
        public UserCreatorType CreatorType {get {throw new PropertyNotUsedInSyncException();}}
        public DateTime RemoveOn {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        /// <summary>
        /// Ewb, Login, Balance, Quota and ProjectSettings are set to the nested Sync* types by the
        /// constructor. Create writes through them without null checks.
        /// </summary>
        public IUserEwbSettings Ewb { get; set; }
        public ILogin Login { get; set; }
        public IBalance Balance { get; set; }
        public IQuota Quota { get; set; }
        public IProjectSettings ProjectSettings { get; set; }
        public IRole Role {get {throw new PropertyNotUsedInSyncException();}}
        public List<IRole> Roles {get {throw new PropertyNotUsedInSyncException();}}
        public bool HasAdminRole { get; set; }
        /// <summary>
        /// Holds at most one alias, the first value of the alias attribute or the source's Alias.
        /// The constructor does not set it, so it stays null when the source has no alias.
        /// </summary>
        public string TempAlias { get; set; }
        
        /// <summary>
        /// Throws; the Create overloads assign DepartmentOid and DepartmentName directly instead.
        /// </summary>
        public void SetDepartment(IDepartment department) {
            throw new MethodNotUsedInSyncException();
        }
        public bool AddEmails(List<string> a) {
            throw new MethodNotUsedInSyncException();
        }
        public bool RemoveEmails(List<string> a) {
            throw new MethodNotUsedInSyncException();
        }
        public bool AddAlias(string alias) {
            throw new MethodNotUsedInSyncException();
        }
        public bool RemoveAlias(string alias) {
            throw new MethodNotUsedInSyncException();
        }
        public void RemoveAliases(string[] aliases) {
            throw new MethodNotUsedInSyncException();
        }
        public bool AddCardNumber(string card) {
            throw new MethodNotUsedInSyncException();
        }
        public bool RemoveCardNumber(string card) {
            throw new MethodNotUsedInSyncException();
        }
        public void RemoveAllCard() {
            throw new MethodNotUsedInSyncException();
        }
        /// <summary>
        /// SetBalance, AddBalance and ReduceBalance throw. Balance numbers are written through the
        /// Balance object's properties in Create.
        /// </summary>
        public void SetBalance(int value) {
            throw new MethodNotUsedInSyncException();
        }
        public void AddBalance(int value) {
            throw new MethodNotUsedInSyncException();
        }
        public void ReduceBalance(int value) {
            throw new MethodNotUsedInSyncException();
        }
        public bool AddEmailForAuthentification(string email, string guid, DateTime expireDate) {
            throw new MethodNotUsedInSyncException();
        }
        public bool RemoveEmailForAuthentification(string email) {
            throw new MethodNotUsedInSyncException();
        }
        public List<IAuthentificationData> AuthenticationData {get {throw new PropertyNotUsedInSyncException();}}
        public OID PriceTableID {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public string PopupUnknownUserJobId {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public bool AllowMobilePinLogin {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public bool IsMultiUser {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public List<OID> MultiUserCopies {get {throw new PropertyNotUsedInSyncException();}}
        public bool IsMultiUserCopy {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public OID MultiUserTemplate {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
        public void AddMultiUserCopy(OID userCopyOid) {
            throw new MethodNotUsedInSyncException();
        }
        public void RemoveMultiUserCopy(OID userCopyOid) {
            throw new MethodNotUsedInSyncException();
        }
        public void UpdateWhileImport(SyncUser syncUser) {
            throw new MethodNotUsedInSyncException();
        }
        public bool RemoveAdminRole(AdminRole role) {
            throw new MethodNotUsedInSyncException();
        }
        public void AddAdminRole(AdminRole role) {
            throw new MethodNotUsedInSyncException();
        }
        public void RemoveAllRoles() {
            throw new MethodNotUsedInSyncException();
        }
        public void RemoveAllAliases() {
            throw new MethodNotUsedInSyncException();
        }
        public void UpdateEmailAliasSort() {
            throw new MethodNotUsedInSyncException();
        }
        public void UpdateAliasSort() {
            throw new MethodNotUsedInSyncException();
        }

        /// <summary>
        /// Holds only the six project flags the Create overloads copy from domain.ProjectSettings.
        /// Its project and favourite lists throw when read or changed.
        /// </summary>
        public sealed class SyncProjectSettings : IProjectSettings {
            public bool Use { get; set; }
            public bool Required { get; set; }
            public bool SkipIfNone { get; set; }
            public bool Manual { get; set; }
            public bool ManualSubproject { get; set; }
            public bool AddManual { get; set; }
            // IProjectSettings
            public List<OID> ProjectIds {get {throw new PropertyNotUsedInSyncException();}}
            public List<OID> FavoriteProjectIds {get {throw new PropertyNotUsedInSyncException();}}
            public string LastProject {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
            public string LastSubproject {get {throw new PropertyNotUsedInSyncException();} set {throw new PropertyNotUsedInSyncException();}}
            public void AddProjects(List<IProject> projects) {
                throw new MethodNotUsedInSyncException();
            }
            public void RemoveProject(List<IProject> projects) {
                throw new MethodNotUsedInSyncException();
            }
            public void SetFavoriteProjects(List<IProject> projects) {
                throw new MethodNotUsedInSyncException();
            }
            public void AddFavoriteProjects(List<OID> projects) {
                throw new MethodNotUsedInSyncException();
            }
            public void RemoveFavoriteProjects(List<OID> projects) {
                throw new MethodNotUsedInSyncException();
            }
        }

        /// <summary>
        /// Carries the login data Create fills: Type, DomainId, DomainName, an empty Password and
        /// Guid. The remaining members are plain storage, and ClearSmbScanPassword throws
        /// PropertyNotUsedInSyncException.
        /// </summary>
        public sealed class SyncLogin : ILogin {
            public LoginType Type { get; set; }
            public string Password { get; set; }
            public string SmbScanPassword { get; set; }
            public bool SmbScanPasswordRemember { get; set; }
            public void ClearSmbScanPassword() {
                throw new PropertyNotUsedInSyncException();
            }
            public OID DomainId { get; set; }
            public string DomainName { get; set; }
            public string Guid { get; set; }
            public string LdapName { get; set; }
            public DateTime LastTimeResetPasswordRequest { get; set; }
            public string CurrentResetPasswordRequestToken { get; set; }
            /// <summary>
            /// A get-only auto-property with no initializer and no constructor assignment, so it
            /// always reads false.
            /// </summary>
            public bool IsValidResetPasswordRequestToken { get; }
        }

        /// <summary>
        /// Plain storage for the domain's Ewb values. The Create overloads copy eleven of these;
        /// WorkflowSinglePrint is not among them and keeps its default of false.
        /// </summary>
        public sealed class SyncEwbSettings : IUserEwbSettings {
            public bool DirectlyToJoblist { get; set; }
            public bool QuickPrint { get; set; }
            public bool QuickPrintNotify { get; set; }
            public bool KeepJobsAfterPrintingDefault { get; set; }
            public bool KeepJobsAfterPrintingUserEditable { get; set; }
            public bool ShowPrintAndKeepButton { get; set; }
            public EwbJoblistSort JoblistSort { get; set; }
            public bool WorkflowDeleteOnError { get; set; }
            public bool WorkflowDeleteOnLogout { get; set; }
            public int WorkflowErrorTimeout { get; set; }
            public bool WorkflowCancelRunning { get; set; }
            public bool WorkflowSinglePrint { get; set; }
        }

        /// <summary>
        /// The constructor creates a SyncPrices at once, so Prices is never null and Create can
        /// write the price fields straight away.
        /// </summary>
        public sealed class SyncBalance : IBalance {
            public int Value { get; set; }
            public int Limit { get; set; }
            public bool Warning { get; set; }
            public int WarnLimit { get; set; }
            public bool HasAlreadyWarned { get; set; }
            public bool UseEbxPrices { get; set; }
            public IPrices Prices { get; private set; }
            public SyncBalance() {
                Prices = new SyncPrices();
            }
            /// <summary>
            /// Throws PropertyNotUsedInSyncException; a sync record only stores balance numbers and
            /// does no formatting.
            /// </summary>
            public string ToCurrencyString(bool useCurrencySymbol) {
                throw new PropertyNotUsedInSyncException();
            }
        }

        /// <summary>
        /// Plain price storage filled only when the domain default accounting type is Balance.
        /// GetAllPrices and GetEsfPrices throw.
        /// </summary>
        public sealed class SyncPrices : IPrices {
            public int BlackSmall { get; set; }
            public int BlackLarge { get; set; }
            public int FullColorSmall { get; set; }
            public int FullColorLarge { get; set; }
            public int TwinColorSmall { get; set; }
            public int TwinColorLarge { get; set; }
            public int ErasableBlueLarge { get; set; }
            public int ErasableBlueSmall { get; set; }
            public int ScanColor { get; set; }
            public int ScanBlack { get; set; }
            public Map<string, int> GetAllPrices() {
                throw new PropertyNotUsedInSyncException();
            }
            public Map<string, int> GetEsfPrices() {
                throw new PropertyNotUsedInSyncException();
            }
        }

        /// <summary>
        /// Nullable counts copied as they are from domain.Quota, nulls included, and only when the
        /// accounting type is Quota. GetAllQuotas throws.
        /// </summary>
        public sealed class SyncQuota : IQuota {
            public int? Total { get; set; }
            public int? Color { get; set; }
            public int? Print { get; set; }
            public int? Copy { get; set; }
            public int? Scan { get; set; }
            public int? Fax { get; set; }
            public Map<string, int?> GetAllQuotas() {
                throw new PropertyNotUsedInSyncException();
            }
        }

        /// <summary>
        /// The flags default to true, but every Create overload overwrites all seven from its
        /// arguments. They travel with the record as the set of attributes that were requested.
        /// </summary>
        public bool SyncDisplayName = true;
        public bool SyncEmail = true;
        public bool SyncHomeDir = true;
        public bool SyncDepartment = true;
        public bool SyncCard = true;
        public bool SyncPin = true;
        public bool SyncAlias = true;

        /// <summary>
        /// Sets the string fields to empty so that attributes never read leave "" rather than null.
        /// Name, DistinguishedName, AzureAdObjectId and TempAlias are not set and stay null until
        /// Create fills them. DepartmentOid comes from parsing an empty string and is replaced only
        /// when a department is resolved.
        /// </summary>
        private SyncUser() {
            UserPrincipalName = string.Empty;
            Fullname = string.Empty;
            PrimaryEmail = string.Empty;
            HomeDir = string.Empty;
            DepartmentOid = DataBase.Oid.Parse(string.Empty);
            DepartmentName = string.Empty;
            Pin = string.Empty;
            Cards = new List<string>();
            Login = new SyncLogin();
            Ewb = new SyncEwbSettings();
            ProjectSettings = new SyncProjectSettings();
            Quota = new SyncQuota();
            Balance = new SyncBalance();
        }
        /// <summary>
        /// For each flag, picks the attribute name from domain.Fields, or an empty string when the
        /// flag is off. An empty name makes the matching read further down skip. For example, with
        /// syncEmail false, emailAttribute is "" and PrimaryEmail keeps its constructor value "".
        /// </summary>
        public static SyncUser Create(IDomain domain, UserPrincipal userPrincipal, bool syncDisplayName, bool syncEmail, bool syncHomeDir, bool syncDepartment, bool syncCard, bool syncPin, bool syncAlias, bool syncAliasRemoveSpaces) {
            string displayNameAttribute = syncDisplayName ? domain.Fields.Fullname : string.Empty;
            string emailAttribute = syncEmail ? domain.Fields.Email : string.Empty;
            string homeDirectoryAttribute = syncHomeDir ? domain.Fields.HomeDirectory : string.Empty;
            string departmentAttribute = syncDepartment ? domain.Fields.Department : string.Empty;
            string cardAttribute = syncCard ? domain.Fields.CardNumber : string.Empty;
            string pinAttribute = syncPin ? domain.Fields.Pin : string.Empty;
            string aliasAttribute = syncAlias ? domain.Fields.Alias : string.Empty;
            SyncUser user = new SyncUser();
            user.SyncDisplayName = syncDisplayName;
            user.SyncEmail = syncEmail;
            user.SyncHomeDir = syncHomeDir;
            user.SyncDepartment = syncDepartment;
            user.SyncCard = syncCard;
            user.SyncPin = syncPin;
            user.SyncAlias = syncAlias;
            // The SAM account name becomes Name, which is also the value registered in App.Config
            // at the end and the one substituted into the home directory template.
            user.Name = userPrincipal.SamAccountName;
            // A principal without a user principal name gets "" instead of null, matching the
            // constructor default.
            user.UserPrincipalName = userPrincipal.UserPrincipalName ?? string.Empty;
            // Starts from the domain default and can only be turned off below, never on. A domain
            // default of false therefore stays false even for an enabled account.
            user.IsActivated = domain.DefaultUser.IsActivated;
            
            bool enabled = true;
            int uac = 0;
            // Reads useraccountcontrol from the underlying DirectoryEntry and tests bit 0x02, the
            // Active Directory account-disabled flag. For example, 514 (0x202) gives 514 & 2 = 2,
            // so enabled is false; 512 gives 0, so enabled stays true.
            try {
                uac = (int)((DirectoryEntry)userPrincipal.GetUnderlyingObject()).Properties["useraccountcontrol"].Value;
                enabled = !Convert.ToBoolean(uac & 0x02);
            } catch (Exception e) {
                Log.Logger.System("Create").Error("Can't detect enabled for user " + user.Name + " e: " + e);
            }
            // && binds tighter than ||, so the user is deactivated when the account is disabled or
            // when it has an expiration date that lies before the local current time. An account
            // with no expiration date is judged by the disabled bit alone.
            if (!enabled || userPrincipal.AccountExpirationDate.HasValue && userPrincipal.AccountExpirationDate.Value < DateTime.Now) {
                // Convert.ToString(uac, 2) writes the flags in binary, so 514 is logged as
                // 1000000010.
                Log.Logger.System("Create").Info($"User {userPrincipal.SamAccountName} is disabled. Enabled={enabled} (Uac={Convert.ToString(uac,2)}) AccountExpirationDate={userPrincipal.AccountExpirationDate}");
                user.IsActivated = false;
            }

            // The as-cast yields null when the underlying object is not a DirectoryEntry. The
            // display name and email reads check for that and leave their defaults.
            DirectoryEntry ldap = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
            if (ldap != null && !string.IsNullOrEmpty(displayNameAttribute) && ldap.Properties.Contains(displayNameAttribute)) {
                user.Fullname = ldap.Properties[displayNameAttribute].Value.ToString();
            }
            if (ldap != null && !string.IsNullOrEmpty(emailAttribute) && ldap.Properties.Contains(emailAttribute)) {
                user.PrimaryEmail = ldap.Properties[emailAttribute].Value.ToString();
            }
            // When the home directory attribute is not read, HomeDir stays "" and the template
            // below is used instead.
            if (!string.IsNullOrEmpty(homeDirectoryAttribute) && ldap.Properties.Contains(homeDirectoryAttribute)) {
                user.HomeDir = ldap.Properties[homeDirectoryAttribute].Value.ToString();
            }
            // Falls back to the domain template with "::username" replaced by Name. This also runs
            // when syncHomeDir is false, since HomeDir then stays empty. For example,
            // "home/::username" with Name "jdoe" becomes "home/jdoe".
            if (string.IsNullOrEmpty(user.HomeDir)) {
                user.HomeDir = domain.Fields.CustomHomeDirectory.Replace("::username", user.Name);
            }
            // The department name is the attribute value, and the description is a localized text.
            // With DomainUseCompany on and a non-empty company attribute, the name becomes
            // "company / department" and the description becomes the bare department. For example,
            // "Sales" and "North" give the name "North / Sales" with the description "Sales".
            if (!string.IsNullOrEmpty(departmentAttribute) && ldap.Properties.Contains(departmentAttribute)) {
                string department = ldap.Properties[departmentAttribute].Value.ToString();
                string departmentDescription = Misc.Text.GetText("department.desc.created.synch");
                
                // Check if department name should be prefixed with company
                // When the user has the attribute company, the company is used as prefix for the department
                if (App.Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company) && ldap.Properties.Contains(domain.Fields.Company)) {
                    string company = ldap.Properties[domain.Fields.Company].Value.ToString();
                    // Check if the prefix is not empty
                    if (!string.IsNullOrEmpty(company)) {
                        departmentDescription = department;
                        department = company + " / " + department;
                    }
                }
                
                // Looks the department up by its final name and creates it as a Group when none is
                // found. A sync can therefore add department records to the database as a side
                // effect. DepartmentName is taken from the stored record rather than from the
                // attribute text.
                IDepartment foundDepartment = DataBase.DepartmentFactory.FindByName(department, true);
                if (foundDepartment == null) {
                    foundDepartment = DataBase.DepartmentFactory.Create(department, DepartmentType.Group, departmentDescription);
                }
                user.DepartmentOid = foundDepartment.Oid;
                user.DepartmentName = foundDepartment.Name;
            }
            // Walks every value of the multi-valued card attribute and keeps only those that are
            // strings; values of any other type are skipped silently.
            if (!string.IsNullOrEmpty(cardAttribute) && ldap.Properties.Contains(cardAttribute)) {
                foreach (object item in ldap.Properties[cardAttribute]) {
                    if (item is string) {
                        user.Cards.Add(item.ToString());
                    }
                }
            }

            if (!string.IsNullOrEmpty(pinAttribute) && ldap.Properties.Contains(pinAttribute)) {
                // Uses only the first value of the PIN attribute; any further values are ignored.
                user.Pin = ldap.Properties[pinAttribute][0].ToString();
            }

            if (!string.IsNullOrEmpty(aliasAttribute) && ldap.Properties.Contains(aliasAttribute)) {
                // Takes only the first alias value. With syncAliasRemoveSpaces set, every run of
                // whitespace is removed, so "j doe 1" becomes "jdoe1". Only this overload offers
                // that option.
                user.TempAlias = ldap.Properties[aliasAttribute][0].ToString();
                if (syncAliasRemoveSpaces) {
                    user.TempAlias = Regex.Replace(user.TempAlias, @"\s+", "");
                }
            }
            
            // Marks the login as a Domain login. The principal's Guid is nullable, so a principal
            // without one yields an empty string from ToString.
            user.Login.Type = LoginType.Domain;
            user.Login.DomainId = domain.Oid;
            user.Login.DomainName = domain.Name;
            user.Login.Password = string.Empty;
            user.Login.Guid = userPrincipal.Guid.ToString();
            // Per-user print defaults come from domain.DefaultUser. AccountingType is set first
            // because the balance or quota branch below depends on it.
            user.AccountingType = domain.DefaultUser.AccountingType;
            user.PopupType = domain.DefaultUser.PopupType;
            user.ForceDuplex = domain.DefaultUser.ForceDuplex;
            user.DefaultDuplex = domain.DefaultUser.DefaultDuplex;
            user.DefaultSimplex = domain.DefaultUser.DefaultSimplex;
            user.ForceMono = domain.DefaultUser.ForceMono;
            user.DefaultMono = domain.DefaultUser.DefaultMono;
            user.ForceErasableBlue = domain.DefaultUser.ForceErasableBlue;
            user.DoNotPrintIfLowPaper = domain.DefaultUser.DoNotPrintIfLowPaper;
            
            // Copies the domain's Ewb settings one by one into the SyncEwbSettings created by the
            // constructor.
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
            
            // Copies the six project flags into the SyncProjectSettings created by the
            // constructor.
            user.ProjectSettings.Use = domain.ProjectSettings.Use;
            user.ProjectSettings.Required = domain.ProjectSettings.Required;
            user.ProjectSettings.SkipIfNone = domain.ProjectSettings.SkipIfNone;
            user.ProjectSettings.Manual = domain.ProjectSettings.Manual;
            user.ProjectSettings.ManualSubproject = domain.ProjectSettings.ManualSubproject;
            user.ProjectSettings.AddManual = domain.ProjectSettings.AddManual;

            // Only one group is copied, chosen by the accounting type just taken from the domain.
            // The other keeps its constructor defaults, zeros for Balance and nulls for Quota, and
            // any other accounting type copies neither.
            if (user.AccountingType == UserAccType.Balance) {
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
            } else if (user.AccountingType == UserAccType.Quota) {
                user.Quota.Total = domain.Quota.Total;
                user.Quota.Color = domain.Quota.Color;
                user.Quota.Print = domain.Quota.Print;
                user.Quota.Copy = domain.Quota.Copy;
                user.Quota.Scan = domain.Quota.Scan;
                user.Quota.Fax = domain.Quota.Fax;
            }

            // Registers the login name as the last step, once the record is fully built. An
            // exception earlier, for example while creating a department, skips this registration.
            App.Config.DomainOfLoginNamesAdd(user.Name);
            return user;
        }

        /// <summary>
        /// Builds a record from an already-read LdapUser. The sync flags are only stored on the
        /// record; fields are filled from whatever the LdapUser carries, and there is no
        /// account-state check, so IsActivated is the domain default.
        /// </summary>
        public static SyncUser Create(IDomain domain, LdapUser ldapUser, bool syncDisplayName, bool syncEmail, bool syncHomeDir, bool syncDepartment, bool syncCard, bool syncPin, bool syncAlias) {
            SyncUser user = new SyncUser();
            user.SyncDisplayName = syncDisplayName;
            user.SyncEmail = syncEmail;
            user.SyncHomeDir = syncHomeDir;
            user.SyncDepartment = syncDepartment;
            user.SyncCard = syncCard;
            user.SyncPin = syncPin;
            user.SyncAlias = syncAlias;
            
            user.Name = ldapUser.Name;
            // DistinguishedName is filled only by this overload; the other two leave it null.
            user.DistinguishedName = ldapUser.DistinguishedName;
            user.IsActivated = domain.DefaultUser.IsActivated;
            
            // Assigned directly from the source, so a null on the LdapUser replaces the
            // empty-string default with null.
            user.Fullname = ldapUser.FullName;
            user.PrimaryEmail = ldapUser.Email;
            user.HomeDir = ldapUser.HomeDirectory;
            // Same fallback as the Active Directory overload: "::username" in the domain template
            // is replaced with Name.
            if (string.IsNullOrEmpty(user.HomeDir)) {
                user.HomeDir = domain.Fields.CustomHomeDirectory.Replace("::username", user.Name);
            }
            // Same department rule as the Active Directory overload, but the company comes from
            // ldapUser.Company rather than from a configured attribute name. The name becomes
            // "company / department" only when DomainUseCompany is on and Company is non-empty.
            if (!string.IsNullOrEmpty(ldapUser.Department)) {
                string department = ldapUser.Department;
                string departmentDescription = Misc.Text.GetText("department.desc.created.synch");
                    
                // Check if department name should be prefixed with company
                // When the user has the attribute company, the company is used as prefix for the department
                if (App.Config.DomainUseCompany && !string.IsNullOrEmpty(ldapUser.Company)) {
                    departmentDescription = ldapUser.Department;
                    department = ldapUser.Company + " / " + ldapUser.Department;
                }
                    
                // Finds the department by its final name or creates it as a Group, so this
                // overload can also add department records during a sync.
                IDepartment foundDepartment = DataBase.DepartmentFactory.FindByName(department, true);
                if (foundDepartment == null) {
                    foundDepartment = DataBase.DepartmentFactory.Create(department, DepartmentType.Group, departmentDescription);
                }
                user.DepartmentOid = foundDepartment.Oid;
                user.DepartmentName = foundDepartment.Name;
            }
            // The LdapUser carries a single card id, so at most one card is added; empty or null
            // values leave Cards empty.
            if (!string.IsNullOrEmpty(ldapUser.CardId)) {
                user.Cards.Add(ldapUser.CardId);
            }
            // Pin keeps its constructor default "" unless the source has a non-empty PIN.
            if (!string.IsNullOrEmpty(ldapUser.Pin)) {
                user.Pin = ldapUser.Pin;
            }
            // The alias is taken as it is; this overload has no whitespace-removal option.
            if (!string.IsNullOrEmpty(ldapUser.Alias)) {
                user.TempAlias = ldapUser.Alias;
            }
            
            // Marks the login as an Ldap login; Guid is set to empty, unlike the Domain login,
            // which stores the principal's Guid.
            user.Login.Type = LoginType.Ldap;
            user.Login.DomainId = domain.Oid;
            user.Login.DomainName = domain.Name;
            user.Login.Password = string.Empty;
            user.Login.Guid = string.Empty;
            // AccountingType is copied before the balance or quota branch further down, which
            // depends on it.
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

            // Copies either the balance and prices or the quota, as in the Active Directory
            // overload. The other group keeps its constructor defaults.
            if (user.AccountingType == UserAccType.Balance) {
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
            } else if (user.AccountingType == UserAccType.Quota) {
                user.Quota.Total = domain.Quota.Total;
                user.Quota.Color = domain.Quota.Color;
                user.Quota.Print = domain.Quota.Print;
                user.Quota.Copy = domain.Quota.Copy;
                user.Quota.Scan = domain.Quota.Scan;
                user.Quota.Fax = domain.Quota.Fax;
            }

            // Registers Name as the last step, only after the department lookup and all copies
            // have succeeded.
            App.Config.DomainOfLoginNamesAdd(user.Name);
            return user;
        }

        /// <summary>
        /// Builds a record from an AzureAdUser. The sync flags are only stored; fields come from
        /// the source as they are, and IsActivated is the domain default with no account-state
        /// check.
        /// </summary>
        public static SyncUser Create(IDomain domain, AzureAdUser azureAdUser, bool syncDisplayName, bool syncEmail, bool syncHomeDir, bool syncDepartment, bool syncCard, bool syncPin, bool syncAlias) {
            SyncUser user = new SyncUser();
            user.SyncDisplayName = syncDisplayName;
            user.SyncEmail = syncEmail;
            user.SyncHomeDir = syncHomeDir;
            user.SyncDepartment = syncDepartment;
            user.SyncCard = syncCard;
            user.SyncPin = syncPin;
            user.SyncAlias = syncAlias;
            // Name is the Azure AD user principal name, not a short account name, so the home
            // directory template and the App.Config registration both use the full principal name.
            user.Name = azureAdUser.UserPrincipalName;
            // AzureAdObjectId is set only by this overload and stays null in the other two.
            user.AzureAdObjectId = azureAdUser.ObjectId;
            user.IsActivated = domain.DefaultUser.IsActivated;
            user.Fullname = azureAdUser.FullName;
            user.PrimaryEmail = azureAdUser.Email;
            user.HomeDir = azureAdUser.HomeDirectory;
            // Same fallback as the other overloads: "::username" in the domain template is
            // replaced with the principal name stored in Name.
            if (string.IsNullOrEmpty(user.HomeDir)) {
                user.HomeDir = domain.Fields.CustomHomeDirectory.Replace("::username", user.Name);
            }
            // Same department rule as the LDAP overload, using azureAdUser.Company as the optional
            // prefix. A missing department may be created here as well.
            if (!string.IsNullOrEmpty(azureAdUser.Department)) {
                string department = azureAdUser.Department;
                string departmentDescription = Misc.Text.GetText("department.desc.created.synch");
                    
                // Check if department name should be prefixed with company
                // When the user has the attribute company, the company is used as prefix for the department
                if (App.Config.DomainUseCompany && !string.IsNullOrEmpty(azureAdUser.Company)) {
                    departmentDescription = azureAdUser.Department;
                    department = azureAdUser.Company + " / " + azureAdUser.Department;
                }
                    
                IDepartment foundDepartment = DataBase.DepartmentFactory.FindByName(department, true);
                if (foundDepartment == null) {
                    foundDepartment = DataBase.DepartmentFactory.Create(department, DepartmentType.Group, departmentDescription);
                }
                user.DepartmentOid = foundDepartment.Oid;
                user.DepartmentName = foundDepartment.Name;
            }
            // Adds at most one card, only when CardNumber is non-empty.
            if (!string.IsNullOrEmpty(azureAdUser.CardNumber)) {
                user.Cards.Add(azureAdUser.CardNumber);
            }
            if (!string.IsNullOrEmpty(azureAdUser.Pin)) {
                user.Pin = azureAdUser.Pin;
            }
            // The alias is taken as it is; this overload has no whitespace-removal option.
            if (!string.IsNullOrEmpty(azureAdUser.Alias)) {
                user.TempAlias = azureAdUser.Alias;
            }
            
            // Marks the login as an AzureAd login. Guid is left empty because the object id is
            // kept in AzureAdObjectId instead.
            user.Login.Type = LoginType.AzureAd;
            user.Login.DomainId = domain.Oid;
            user.Login.DomainName = domain.Name;
            user.Login.Password = string.Empty;
            user.Login.Guid = string.Empty;
            // AccountingType is copied before the balance or quota branch further down, which
            // depends on it.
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

            // Copies balance and prices or quota, chosen by the accounting type, exactly as the
            // other two overloads do.
            if (user.AccountingType == UserAccType.Balance) {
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
            } else if (user.AccountingType == UserAccType.Quota) {
                user.Quota.Total = domain.Quota.Total;
                user.Quota.Color = domain.Quota.Color;
                user.Quota.Print = domain.Quota.Print;
                user.Quota.Copy = domain.Quota.Copy;
                user.Quota.Scan = domain.Quota.Scan;
                user.Quota.Fax = domain.Quota.Fax;
            }

            // Registers the principal name with App.Config and returns the finished record.
            App.Config.DomainOfLoginNamesAdd(user.Name);
            return user;
        }
    }
}
