/*
 * Declares the user store. Single-user lookups go by name, alias, principal name, mail, card, pin,
 * Azure AD object id or OID, and list queries return OIDs or users for a domain, department,
 * project or role. Batch edits take an executing user name and an OID list and mostly return a
 * long. It also creates users, imports SyncUser lists, builds paged JSON for the management and
 * selection views, generates short names and pins, and sets up indexes and sort fields.
 */
using System.Collections.Generic;
using quaravan.Core.Sync;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IUserFactory
    {
        /// <summary>
        /// GetUnknownCard and GetNoUser take no key, unlike the Find methods below.
        /// </summary>
        IUser GetUnknownCard();
        IUser GetNoUser();
        IUser FindByAuthenticationData(string email, string authCode);

        /// <summary>
        /// ignoreCase defaults to true here, while FindByName, FindByAlias, FindByNameOrAlias and
        /// FindByUserPrincipalName require callers to pass it.
        /// </summary>
        IUser FindByNameOrAliasOrUpn(string value, bool ignoreCase = true);

        IUser FindByOID(OID oid);

        IUser FindByName(string name, bool ignoreCase);

        IUser FindByNameShort(string nameShort);
        IUser FindByAlias(string alias, bool ignoreCase);
        IUser FindByNameOrAlias(string value, bool ignoreCase);

        IUser FindByUserPrincipalName(string upn, bool ignoreCase);
        /// <summary>
        /// These two overloads limit the search to one IDomain, by Guid or by user name.
        /// </summary>
        IUser FindByGuid(IDomain domain, System.Guid guid);
        IUser FindByName(IDomain domain, string username);

        IUser FindByMailAddress(string mailAddress);

        IUser FindByCardNumber(string card);

        IUser FindByPin(string pin);

        IUser FindByAzureAdObjectId(string azureObjectId);


        /// <summary>
        /// These return OIDs only, while GetAllRemoveOn returns full IUser objects.
        /// </summary>
        List<OID> GetAllOids();
        List<IUser> GetAllRemoveOn();
        List<OID> GetAllActivatedOids();
        List<OID> GetAllChromeMultiUserOids();


        List<IUser> GetAllForOIDs(IEnumerable<OID> oids);

        List<IUser> GetAllForNames(List<string> names);

        List<IUser> GetAllForNameStartsWith(string names, int length);

        List<IUser> GetAllForProject(OID projectOid);

        List<IUser> GetAllForDepartment(OID departmentOid);

        List<OID> GetAllOidsForDepartment(OID departmentOid);

        List<OID> GetAllOidsForDomain(OID domainOid);

        List<OID> GetAllOidsForDomainWithCards(OID domainOid);
        List<OID> GetAllOidsForDomainWithPin(OID domainOid);

        List<IUser> GetAllForRoles(AdminRole roles);

        List<IUser> GetAllAssignJobsFromOthersEnabled();
        List<IUser> GetUsersForBalanceReport(IReportFilter filter, string sortBy, ReportSortDirection sort);
        IUser Create(string name, UserCreatorType createType);
        void CreateWhileImport(List<SyncUser> syncUsers);
        /// <summary>
        /// execUser is optional here and defaults to "UserFactory"; every Multiple method and both
        /// Clear methods require it as their first argument instead.
        /// </summary>
        long Delete(List<OID> oids, string execUser = "UserFactory");
        long DeleteDepartmentIds(List<OID> departmentOids);
        void DeleteForPopupUnknownUser(IJob job);
        /// <summary>
        /// GetOidsForBatchOperation and GetUsersForManagement take the same
        /// IPaginatedListParameters type, so one parameter object can serve both the OID list for a
        /// Multiple call and the JSON page.
        /// </summary>
        List<OID> GetOidsForBatchOperation(quaravan.Core.Web.IPaginatedListParameters args);
        Newtonsoft.Json.Linq.JObject GetUsersForManagement(quaravan.Core.Web.IPaginatedListParameters args);
        /// <summary>
        /// There are two overloads of GetUsersForSelectionBox: one takes ISelectionBoxParameters
        /// and the other a raw string map, and both return a JObject.
        /// </summary>
        Newtonsoft.Json.Linq.JObject GetUsersForSelectionBox(quaravan.Core.Web.ISelectionBoxParameters args);

        Newtonsoft.Json.Linq.JObject GetUsersForSelectionBox(Map<string,string> args);
        long MultipleDisable(string execUser, List<OID> oids, bool value);
        long MultipleSetDepartment(string execUser, List<OID> oids, IDepartment department);
        long MultipleSetPopupType(string execUser, List<OID> oids, PopupType popupType, bool mandatory);

        long MultipleSetAccType(string execUser, List<OID> oids, UserAccType type);

        long MultipleSetLimit(string execUser, List<OID> oids, int value);
        long MultipleSetWarnLimit(string execUser, List<OID> oids, int value);
        long MultipleDisableWarning(string execUser, List<OID> oids);
        long MultipleUseSpecificPrices(string execUser, List<OID> oids, bool use);
        long MultipleSetSpecificPrices(string execUser, List<OID> oids, Map<string, string> prices);
        long MultipleSetPrintEwbSettings(string execUser, List<OID> oids, Map<string, string> args);

        long MultipleSetProjectSettings(string execUser, List<OID> oids, Map<string, string> args);
        long MultipleSetBalance(string execUser, List<OID> oids, int value);
        long MultipleAddBalance(string execUser, List<OID> oids, int value);
        long MultipleReduceBalance(string execUser, List<OID> oids, int value);
        /// <summary>
        /// Unlike the other Multiple methods, this one returns void, so callers get no count of
        /// affected users.
        /// </summary>
        void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add);
        long MultipleAddProjectId(string execUser, List<OID> oids, IProject project);
        long MultipleRemoveProjectId(string execUser, List<OID> oids, IProject project);
        long ClearProjectId(string execUser, IProject project);
        long ClearDepartments(string execUser, List<OID> departmentIds);
        string GenerateRandomPinAndWriteToDirectory(IUser user, int maxPinLength);
        void CreateIndex();
        void InitSortFields();
        long GetTotalCount();
        IUser GetOneForPasswordResetToken(string token);

        void GenerateNameShortForAllUsers();

        string GenerateNameShort(string username);

        long RemoveAllMultiUserRelations(OID userOid);

        string RemoveSpecialCharsAndShortenTo20(string username);

        string RemoveSpecialCharsAndShortenTo20AndUsernameDomainFormat(string username);
        void CreateTestUsers();
    }
}
