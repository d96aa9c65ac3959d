/*
 * Describes a department with print settings, quota, price table, EWB settings and admin roles.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.NestedBson;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDepartment : IPrintSettings
    {
        OID Oid { get; }

        String Name { get; set; }

        DepartmentType Type { get; set; }

        String Description { get; set; }

        Boolean UseQuota { get; set; }

        IQuota Quota { get; }

        DateTime Created { get; }

        OID PriceTableID { get; set; }

        /// <summary>
        /// Read-only list. Roles change through AddAdminRole, RemoveAdminRole and RemoveAllRoles,
        /// while HasAdminRole has its own setter.
        /// </summary>
        List<IRole> Roles { get; }

        bool HasAdminRole { get; set; }

        IEwbSettings Ewb { get; }

        void AddAdminRole(AdminRole role);

        bool RemoveAdminRole(AdminRole role);

        void RemoveAllRoles();
    }
}
