/*
 * Holds per-device state for the Hp panel: a configured flag, GUID and context-id strings, an
 * admin password, top-level button ids, the last page shown and its update time, a permission
 * list, scan and copy option profiles, price links, overrun values and the login options.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.Device
{
    public interface IHp
    {
        bool IsConfigured { get; set; }

        string AuthenticationGuid { get; set; }
        string AuthorizationGuid { get; set; } // Alle 59 Minuten + 30 Sekunden
        string QuotaGuid { get; set; }
        string StatisticsGuid { get; set; }
        string UIContextIdNoRefresh { get; set; }
        string UIContextIdRefreshed { get; set; }
        string AuthenticationContextIdNoRefresh { get; set; }
        string AuthenticationContextIdRefreshed { get; set; }

        string AdminPass { get; set; }


        string TopLevelButtonPrintId { get; set; }
        string TopLevelButtonCopyId { get; set; }
        string TopLevelButtonScanId { get; set; }

        HpPage LastPage { get; set; }
        DateTime LastPageUpdate { get; set; }

        /// <summary>
        /// The list reference can't be replaced; AddPermission and RemoveAllPermissions are the
        /// declared ways to change its entries.
        /// </summary>
        List<IHpPermission> Permissions { get; }
        string ScanBasicOptionsProfile { get; set; }
        string ScanDefaultBasicOptions { get; set; }
        string CopyBasicOptionsProfile { get; set; }
        string CopyDefaultBasicOptions { get; set; }

        OID SmartOneOID { get; set; }
        OID PriceTableID { get; set; }
        int OverrunPages { get; set; }
        int OverrunBalance { get; set; }


        // Kartenfeature
        bool ShowWelcomeScreen { get; set; }
        /// <summary>
        /// LoginType, the three LoginMethod flags, the card pin confirmation and LoginMethodPrio
        /// together describe the panel login, and their types come from quaravan.ToolBox.Misc.
        /// </summary>
        EHpPanelLoginType LoginType { get; set; }
        bool LoginNamePredictionEnabled { get; set; }
        bool LoginMethodUsernamePassword { get; set; }
        bool LoginMethodPin { get; set; }
        bool LoginMethodCard { get; set; }
        /// <summary>
        /// If enabled, the user is requested to confirm his pin after chip card login
        /// </summary>
        bool LoginCardPinConfirmation { get; set; }

        EHpPanelLoginMethod LoginMethodPrio { get; set; }

        EHpPanelCardAssignmentConfirmMethod CardSelfAssignmentConfirmMethodPrio { get; set; }

        /// <summary>
        /// Takes a guid, a name and a localized name, while IHpPermission exposes only Guid and
        /// Name.
        /// </summary>
        void AddPermission(string guid, string name, string localizedName);

        void RemoveAllPermissions();

        bool LogoutStarted { get; set; }

        bool PrintOverHttps { get; set; }
    }
}
