/*
 * A rule pairing one condition with one action, with a notification flag and an Order value. It
 * holds OID lists of users, departments and queues, plus security group and Entra ID group lists.
 * None of these lists has a setter, so each changes through its paired Add and Remove methods.
 * Order also has no setter, so a rule's position moves only through IncreasePriority and
 * DecreasePriority by a number of steps.
 */
using quaravan.Core.DB.NestedBson;
using static quaravan.Core.Auth.AzureAdAuthentication;
using quaravan.Core.App.SecurityGroups;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB.Rules
{
    public interface IRule
    {
        OID Oid { get; }
        string Name { get; set; }
        int Order { get; }
        IRuleCondition Condition { get; }
        IRuleAction Action { get; }
        bool Notification { get; set; }
        List<OID> Users { get; }
        List<OID> Departments { get; }
        List<DomainGuid> SecurityGroups { get; }
		List<AzureAdGroup> EntraIdGroups { get; }
        List<OID> Queues { get; }

        void AddQueues(List<OID> newValues);
        void RemoveQueues(List<OID> removalValues);
        void AddUsers(List<OID> newValues);
        void RemoveUsers(List<OID> removalValues);
        void AddDepartments(List<OID> newValues);
        void RemoveDepartments(List<OID> removalValues);
        void AddSecurityGroups(List<DomainGuid> newGroups);
        void RemoveSecurityGroups(List<DomainGuid> removalGroups);
		void AddEntraIdGroups(List<AzureAdGroup> newAzureAdGroups);
		void RemoveEntraIdGroups(List<AzureAdGroup> removalAzureAdGroups);

		void IncreasePriority(int steps);
        void DecreasePriority(int steps);
    }
}
