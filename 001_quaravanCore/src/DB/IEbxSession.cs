/*
 * Describes one Ebx session that ties a user to a device. It carries the chosen project and
 * subproject, card, two budgets, a status and a map of rights per permission. Login and SetRight
 * are the mutating calls besides the settable properties.
 */
using System;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.EbxSession;

namespace quaravan.Core.DB
{
    public interface IEbxSession
    {
        // Public
        OID Oid { get; }
        OID UserId { get; }
        Lang Language { get; set; }
        OID DeviceId { get; }
        string Project { get; set; }
        string Subproject { get; set; }
        string Card { get; set; }
        int BudgetInternal { get; set; }
        int BudgetExternal { get; set; }
        /// <summary>
        /// BudgetTotal has no setter, so callers change BudgetInternal or BudgetExternal instead.
        /// </summary>
        int BudgetTotal { get; }
        EbxSessionStatus Status { get; set; }
        Map<EbxPermission, EbxRightStatus> Rights { get; }
        DateTime LoginTime { get; }
        DateTime Created { get; }
        IHpSession HpSession { get; }

        // Methods
        void Login(string project, string subproject);
        void SetRight(EbxPermission permission, EbxRightStatus right);
    }
}
