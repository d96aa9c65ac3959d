/*
 * Declares how permissions are stored and checked for four target kinds: direct queues, Ebx, Esf
 * and Hp devices. Each kind has the same set of methods to look up, list, create and delete
 * permissions. A permission is either a default for one target, a default for all targets of that
 * kind, or bound to a user, department, SecurityGroup or AzureAdGroup. Every create and delete
 * method takes execUser first, and deletes return an Int64. The checking methods at the end take
 * the user and their security group lists, so callers resolve those groups before asking for a
 * decision.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;
using quaravan.Core.App.SecurityGroups;
using static quaravan.Core.Auth.AzureAdAuthentication;

namespace quaravan.Core.DB
{
    public interface IPermissionFactory
    {
        /// <summary>
        /// Finds one permission by its OID. The FindDefault methods below instead select by target,
        /// and their All variants take no target at all.
        /// </summary>
        IPermission FindByOID(OID oid);
        IPermission FindDefaultDirect(IQueue directQueue);
        IPermission FindDefaultAllDirect();
        IPermission FindDefaultEbx(IDevice device);
        IPermission FindDefaultEsf(IDevice device);
        IPermission FindDefaultHp(IDevice device);
        IPermission FindDefaultAllEbx();
        IPermission FindDefaultAllEsf();
        IPermission FindDefaultAllHp();
        bool HasGroup();
        List<IPermission> GetAll();
        /// <summary>
        /// GetAllFor methods take the target's OID, while FindDefault methods take the full IQueue
        /// or IDevice object.
        /// </summary>
        List<IPermission> GetAllForQueue(OID queueId);
        List<IPermission> GetAllForEbx(OID deviceId);
        List<IPermission> GetAllForEsf(OID deviceId);
        List<IPermission> GetAllForHp(OID deviceId);
        /// <summary>
        /// Returns plain OID lists of targets rather than permission objects.
        /// GetUsedDevicesDistinct is the device variant without an Esf or Hp suffix.
        /// </summary>
        List<OID> GetUsedQueuesDistinct();
        List<OID> GetUsedDevicesDistinct();
        List<OID> GetUsedEsfDevicesDistinct();
        List<OID> GetUsedHpDevicesDistinct();

        /// <summary>
        /// Each create block follows the same order: a default for all targets, then one per
        /// principal type for all targets, a default for one target, then one per principal type
        /// for that target. The principal overloads differ only by parameter type, so passing a
        /// bare null literal is ambiguous and needs a cast to pick one.
        /// </summary>
        IPermission CreateDefaultAllDirect(string execUser);
        IPermission CreateAllDirect(string execUser, IUser user);
        IPermission CreateAllDirect(string execUser, IDepartment department);
        IPermission CreateAllDirect(string execUser, SecurityGroup securityGroup);
        IPermission CreateAllDirect(string execUser, AzureAdGroup azureAdGroup);
        IPermission CreateDefaultDirect(string execUser, IQueue directQueue);
        IPermission CreateDirect(string execUser, IQueue directQueue, IUser user);
        IPermission CreateDirect(string execUser, IQueue directQueue, IDepartment department);
        IPermission CreateDirect(string execUser, IQueue directQueue, SecurityGroup securityGroup);
        IPermission CreateDirect(string execUser, IQueue directQueue, AzureAdGroup azureAdGroup);

        /// <summary>
        /// Same layout as the direct block, keyed by IDevice instead of IQueue.
        /// </summary>
        IPermission CreateDefaultAllEbx(string execUser);
        IPermission CreateAllEbx(string execUser, IUser user);
        IPermission CreateAllEbx(string execUser, IDepartment department);
        IPermission CreateAllEbx(string execUser, SecurityGroup securityGroup);
        IPermission CreateAllEbx(string execUser, AzureAdGroup azureAdGroup);
        IPermission CreateDefaultEbx(string execUser, IDevice ebxDevice);
        IPermission CreateEbx(string execUser, IDevice ebxDevice, IUser user);
        IPermission CreateEbx(string execUser, IDevice ebxDevice, IDepartment department);
        IPermission CreateEbx(string execUser, IDevice ebxDevice, SecurityGroup securityGroup);
        IPermission CreateEbx(string execUser, IDevice ebxDevice, AzureAdGroup azureAdGroup);

        /// <summary>
        /// Same layout again, for Esf devices.
        /// </summary>
        IPermission CreateDefaultAllEsf(string execUser);
        IPermission CreateAllEsf(string execUser, IUser user);
        IPermission CreateAllEsf(string execUser, IDepartment department);
        IPermission CreateAllEsf(string execUser, SecurityGroup securityGroup);
        IPermission CreateAllEsf(string execUser, AzureAdGroup azureAdGroup);
        IPermission CreateDefaultEsf(string execUser, IDevice esfDevice);
        IPermission CreateEsf(string execUser, IDevice esfDevice, IUser user);
        IPermission CreateEsf(string execUser, IDevice esfDevice, IDepartment department);
        IPermission CreateEsf(string execUser, IDevice esfDevice, SecurityGroup securityGroup);
        IPermission CreateEsf(string execUser, IDevice esfDevice, AzureAdGroup azureAdGroup);

        /// <summary>
        /// Same layout again, for Hp devices.
        /// </summary>
        IPermission CreateDefaultAllHp(string execUser);
        IPermission CreateAllHp(string execUser, IUser user);
        IPermission CreateAllHp(string execUser, IDepartment department);
        IPermission CreateAllHp(string execUser, SecurityGroup securityGroup);
        IPermission CreateAllHp(string execUser, AzureAdGroup azureAdGroup);
        IPermission CreateDefaultHp(string execUser, IDevice hpDevice);
        IPermission CreateHp(string execUser, IDevice hpDevice, IUser user);
        IPermission CreateHp(string execUser, IDevice hpDevice, IDepartment department);
        IPermission CreateHp(string execUser, IDevice hpDevice, SecurityGroup securityGroup);
        IPermission CreateHp(string execUser, IDevice hpDevice, AzureAdGroup azureAdGroup);

        /// <summary>
        /// Target deletes take the IQueue or IDevice object. The principal deletes below take lists
        /// of OIDs instead.
        /// </summary>
        Int64 DeleteAllForDirect(string execUser, IQueue queue);
        Int64 DeleteAllForEbx(string execUser, IDevice device);
        Int64 DeleteAllForEsf(string execUser, IDevice device);
        Int64 DeleteAllForHp(string execUser, IDevice device);
        Int64 DeleteAllForUsers(string execUser, List<OID> users);
        Int64 DeleteAllForDepartment(string execUser, List<OID> departments);
        Int64 DeleteAllForGroupDomains(string execUser, List<OID> groupDomains);
        /// <summary>
        /// Entra ID groups are identified by strings here, not by OIDs like the other principals.
        /// </summary>
        Int64 DeleteAllForGroupEntraId(string execUser, List<string> groupEntraId);
        /// <summary>
        /// Deletes by a list of permission OIDs.
        /// </summary>
        Int64 Delete(string execUser, List<OID> oids);

        /// <summary>
        /// The only write method in this set without an execUser argument.
        /// </summary>
        void UpdateToNewGroupFormat(OID oid, SecurityGroup securityGroup);
        /// <summary>
        /// Applies one named value of a PermissionType to many permissions at once. The value is a
        /// nullable bool, so null is a third state, separate from true and false.
        /// </summary>
        long MultipleUpdate(string execUser, List<OID> oids, PermissionType type, string name, bool? value);

        /// <summary>
        /// Maps each EbxPermission to an array of PermissionState, not to a single value.
        /// </summary>
        Map<EbxPermission, PermissionState[]> GetAllPermissionsFor(IUser user, List<SecurityGroup> securityGroups, List<AzureAdGroup> azureAdGroups);
        /// <summary>
        /// Unlike the Esf and Hp checks, this one takes the AzureAdGroup list by ref, so the
        /// implementation can replace the caller's list. A property cannot be passed here; it must
        /// be a variable.
        /// </summary>
        PermissionCheckerResult CheckUserEbxPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, EbxPermission permission, ref List<AzureAdGroup> azureAdGroups);
        PermissionCheckerResult CheckUserEsfPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, EsfPermission permission);
        /// <summary>
        /// Hp permissions are named by a string, not by an enum like EbxPermission and
        /// EsfPermission.
        /// </summary>
        PermissionCheckerResult CheckUserHpPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, string permissionName);
        /// <summary>
        /// Argument order differs: the bool Has methods take the device before securityGroups,
        /// while the Check methods take securityGroups first.
        /// </summary>
        bool HasUserEbxPermission(IUser user, IDevice device, List<SecurityGroup> securityGroups, EbxPermission permission);
        bool HasUserEsfPermission(IUser user, IDevice device, List<SecurityGroup> securityGroups, EsfPermission permission);
        /// <summary>
        /// One overload takes an IJob and the other a color flag. Both return a message through an
        /// out parameter, which the implementation must assign on every path.
        /// </summary>
        bool HasUserEbxPrintPermissions(IUser user, IDevice device, List<SecurityGroup> securityGroups, IJob job, out string message);
        bool HasUserEbxPrintPermissions(IUser user, IDevice device, List<SecurityGroup> securityGroups, bool color, out string message);
        /// <summary>
        /// Direct-queue print checks come with and without the out message.
        /// </summary>
        bool HasUserDirectPrintPermissions(IUser user, IQueue queue, List<SecurityGroup> securityGroups, bool color);
        bool HasUserDirectPrintPermissions(IUser user, IQueue queue, List<SecurityGroup> securityGroups, bool color, out string message);
    }
}
