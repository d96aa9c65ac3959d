/*
 * Describes one permission entry with a type and a content type, tied to a user, a department or a
 * group. A group can be identified through domain fields or Entra ID fields. The entry exposes
 * four nullable permission sets.
 */
using System;
using quaravan.ToolBox.Misc;
using quaravan.Core.App.SecurityGroups;

namespace quaravan.Core.DB
{
    public interface IPermission
    {
        // Public
        OID Oid { get; }
        PermissionType Type { get; }
        PermContentType ContentType { get; }
        OID UserID { get; }
        OID DepartmentID { get; }
        string Group { get; set; }
        DomainGuid GroupDomainGuid { get; set; }
        string GroupGuid { get; set; }
        OID GroupDomain { get; set; }
        string GroupEntraIdDiplayName { get; set; }
        OID GroupEntraIdDomain { get; set; }
        string GroupEntraIdDomainHrn { get; set; }
        string GroupEntraIdObjectId { get; set; }
        /// <summary>
        /// Each of these four accessors may return null, so check it before reading any flags.
        /// </summary>
        IDirectPermissions DirectPermsOrNull { get; }
        IEbxPermissions EbxPermsOrNull { get; }
        IEsfPermissions EsfPermsOrNull { get; }
        IHpPermissions HpPermsOrNull { get; }
        DateTime Created { get; }
    }
}
