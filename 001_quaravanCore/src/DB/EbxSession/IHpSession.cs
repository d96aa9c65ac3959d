/*
 * Links to a terminal session OID and tracks last activity, the external and internal budget used,
 * and when and why an error began.
 */
using System;

namespace quaravan.Core.DB.EbxSession
{
    public interface IHpSession
    {
        OID TerminalSessionOid { get; set; }
        DateTime LastActive { get; set; }

        int UsedBudgetExternal { get; set; }
        int UsedBudgetInternal { get; set; }

        DateTime ErrorStarted { get; set; }
        string ErrorReason { get; set; }
    }
}
