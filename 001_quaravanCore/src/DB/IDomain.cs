/*
 * Describes a user domain of a fixed type. It holds the host, container, OU and group filters,
 * user defaults, balance and quota. It also has removable credential, LDAP and Azure AD settings.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.NestedBson;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDomain
    {
        OID Oid { get; }

        String Name { get; set; }

        String Host { get; set; }

        /// <summary>
        /// Read-only here; the type is passed to IDomainFactory.Create.
        /// </summary>
        DomainType Type { get; }

        String Container { get; set; }

        /// <summary>
        /// Read-only lists. Filters change through the Add and Remove methods, which return bool,
        /// and through the array-taking bulk removers.
        /// </summary>
        List<string> OuFilter { get; }

        List<string> GroupFilter { get; }

        IDefaultUser DefaultUser { get; }

        IUserEwbSettings Ewb { get; }

        IProjectSettings ProjectSettings { get; }

        IBalance Balance { get; }

        IQuota Quota { get; }

        ICredentials Credential { get; }

        ILdap Ldap { get; }

        IAzureAd AzureAd { get; }

        IFields Fields { get; }

        IImport Import { get; }

        int Order { get; set; }

        DateTime Created { get; }

        void RemoveCredential();

        void RemoveLdap();

        void RemoveAzureAd();

        bool AddOuFilter(string ouFilter);

        bool RemoveOuFilter(string ouFilter);

        void RemoveOuFilters(string[] ouFilters);

        bool AddGroupFilter(string groupFilter);

        bool RemoveGroupFilter(string groupFilter);

        void RemoveGroupFilters(string[] groupFilters);
    }
}
