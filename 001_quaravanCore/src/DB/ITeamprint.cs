/*
 * Declares who belongs to a team print: user and department OIDs, domain security groups as
 * DomainGuid, and Entra ID groups. Each list is get-only and changes through a matching add and
 * remove pair. These take lists, so several entries change in one call.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core.App.SecurityGroups;
using static quaravan.Core.Auth.AzureAdAuthentication;

namespace quaravan.Core.DB
{
    public interface ITeamprint
    {
        List<OID> Users { get; }
        List<OID> Departments { get; }
        List<DomainGuid> SecurityGroups { get; }
        List<AzureAdGroup> EntraIdGroups { get; }
        /// <summary>
        /// Read-only here, with no setter.
        /// </summary>
        bool IsTeamPrintActive { get; }
        void AddGroups(List<DomainGuid> newGroups);
        void RemoveGroups(List<DomainGuid> removalGroups);
        void AddGroupsEntraId(List<AzureAdGroup> newGroupsEntraId);
        void RemoveGroupsEntraId(List<AzureAdGroup> removalGroupsEntraId);
        void AddUsers(List<OID> newValues);
        void AddDepartments(List<OID> newValues);
        void RemoveUsers(List<OID> removalValues);
        void RemoveDepartments(List<OID> removalValues);
    }
}
