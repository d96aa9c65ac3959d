using System.Collections.Generic;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Sync;
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.DB
{
    /// <summary>
    /// A user record that also carries print settings through IPrintSettings. Most lists and nested
    /// objects below have no setter, so they are changed in place or through the Add and Remove
    /// methods.
    /// </summary>
    public interface IUser : IPrintSettings
    {
        // Core Values
        OID Oid { get; }
        string Name { get; set; }


        string NameShort { get; set; }
        /// <summary>
        /// Has no setter. AddAlias, RemoveAlias, RemoveAliases and RemoveAllAliases change its
        /// entries.
        /// </summary>
        List<string> Aliases { get; }

        string UserPrincipalName { get; set; }

        string DistinguishedName { get; set; }


        string AzureAdObjectId { get; set; }


        string RefreshToken { get; set; }

        string Fullname { get; set; }
        string PrimaryEmail { get; set; }
        List<string> EmailAddresses { get; }
        /// <summary>
        /// Kept apart from EmailAddresses, so an address can be stored before it counts as
        /// confirmed.
        /// </summary>
        List<string> UnconfirmedEmails { get; }
        string HomeDirectory { get; set; }

        /// <summary>
        /// gets only the full path of user homedirectory. no aliases
        /// </summary>
        string HomeDirectorySpecial { get; }

        /// <summary>
        /// DepartmentId and DepartmentName have no setters. SetDepartment is the member that takes
        /// a department.
        /// </summary>
        OID DepartmentId { get; }
        string DepartmentName { get; }

        Lang Language { get; set; }

        bool AssignJobsFromOthers { get; set; }

        PopupType PopupType { get; set; }
        ReduceBalanceType ReducingBalanceType { get; set; }

        bool PopupMandatory { get; set; }

        IWebPopupSettings WebPopupSettings { get; }

        UserAccType AccountingType { get; set; }
        bool IsActivated { get; set; }

        /// <summary>
        /// Balance, Quota and Login cannot be replaced, only edited through their own properties.
        /// </summary>
        IBalance Balance { get; }
        IQuota Quota { get; }
        ILogin Login { get; }

        List<ICardNumber> CardNumbers { get; }

        List<IAuthentificationData> AuthenticationData { get; }

        string Pin { get; set; }


        IUserEwbSettings Ewb { get; }
        IProjectSettings ProjectSettings { get; }

        bool TeamprintPrivate { get; set; }

        ITeamprint Teamprint { get; }

        List<IRole> Roles { get; }

        DateTime Created { get; }

        UserCreatorType CreatorType { get; }

        void SetDepartment(IDepartment department);
        void UpdateEmailAliasSort();

        /// <summary>
        /// Takes a batch and reports one bool for the whole list. RemoveAliases, by contrast,
        /// returns nothing.
        /// </summary>
        bool AddEmails(List<string> emails);

        bool RemoveEmails(List<string> emails);
        void UpdateAliasSort();
        bool AddAlias(string alias);
        bool RemoveAlias(string alias);

        void RemoveAliases(string[] aliases);
        void RemoveAllAliases();

        bool AddCardNumber(string card);
        bool RemoveCardNumber(string card);

        void AddAdminRole(AdminRole role);
        bool RemoveAdminRole(AdminRole role);
        void RemoveAllRoles();

        void RemoveAllCard();

        /// <summary>
        /// SetBalance takes an absolute value. AddBalance and ReduceBalance take an amount. All are
        /// int, like IBalance.Value.
        /// </summary>
        void SetBalance(int value);
        void AddBalance(int value);

        void ReduceBalance(int value);

        bool AddEmailForAuthentification(string email, string guid, System.DateTime expireDate);

        bool RemoveEmailForAuthentification(string email);

        bool ReadyToRemove { get; set; }

        // Workflow-Tools
        void UpdateWhileImport(SyncUser syncUser);


        // Rollen die den Benutzer automatisch Administrator machen, aber leider auch automatisch unsichtbar für Reports. (ist dann kein gewöhnlicher Benutzer)
        bool HasAdminRole { get; set; }
        DateTime RemoveOn { get; set; }

        /// <summary>
        /// this will only be used from MailPrint if type == UserType.AnonymUser and CreateNewUser == true
        /// will be set to username and afterwards to oid.string
        /// </summary>
        string PopupUnknownUserJobId { get; set; }

        bool AllowMobilePinLogin { get; set; }

        bool IsMultiUser { get; set; }

        /// <summary>
        /// Has no setter. AddMultiUserCopy and RemoveMultiUserCopy change it by copy OID.
        /// </summary>
        List<OID> MultiUserCopies { get; }

        bool IsMultiUserCopy { get; set; }

        OID MultiUserTemplate { get; set; }

        void AddMultiUserCopy(OID userCopyOid);
        void RemoveMultiUserCopy(OID userCopyOid);
    }


    /// <summary>
    /// Per-user joblist and workflow options, reached through IUser.Ewb.
    /// </summary>
    public interface IUserEwbSettings
    {
        bool DirectlyToJoblist { get; set; }

        bool QuickPrint { get; set; }

        bool QuickPrintNotify { get; set; }

        bool KeepJobsAfterPrintingDefault { get; set; }

        /// <summary>
        /// Freigabe durch: EWB/Benutzerbezogene Einstellungen/"Weitere druckfähige Jobs eine Woche lang in der Joblist halten."
        /// </summary>
        bool KeepJobsAfterPrintingUserEditable { get; set; }

        /// <summary>
        /// Freigabe durch: EWB/Globale Einstellungen/Zeige "Druck und Halten" Button in der Joblist
        /// </summary>
        bool ShowPrintAndKeepButton { get; set; }

        EwbJoblistSort JoblistSort { get; set; }

        bool WorkflowDeleteOnLogout { get; set; }
        bool WorkflowCancelRunning { get; set; }
        bool WorkflowDeleteOnError { get; set; }
        int WorkflowErrorTimeout { get; set; }
    }
}
