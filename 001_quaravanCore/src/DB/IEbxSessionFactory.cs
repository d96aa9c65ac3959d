/*
 * Declares lookup, creation, cleanup and budget calls over Ebx sessions, keyed by device, user,
 * status or OID. The names split sessions into Hp sessions, no-Hp sessions and device-locked
 * sessions, and each kind has its own create, find and remove calls. Delete and the bulk cleanup
 * calls return long values. ReduceBudgetAndBalance charges a session with an amount for a job
 * type.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEbxSessionFactory
    {
        IEbxSession GetOrCreateSession(IDevice device, IUser user);
        IEbxSession GetSession(IDevice device, IUser user);
        IEbxSession CreateHpSingletonSession(IDevice device, IUser user);
        IEbxSession FindSession(IDevice device, EbxSessionStatus ebxSessionStatus);
        IEbxSession FindSessionById(OID sessionId);
        IEbxSession Refresh(IEbxSession session);
        /// <summary>
        /// There are two overloads: one narrows the search to a list of statuses, the other takes
        /// only the device.
        /// </summary>
        IEbxSession FindNewestSession(IDevice device, List<EbxSessionStatus> ebxSessionStatuses);
        IEbxSession FindNewestSession(IDevice device);
        IEbxSession FindHpOkSession(IDevice device);
        List<IEbxSession> GetAllHpSessions();
        List<IEbxSession> GetSessionsForDevice(IDevice device);
        void CreateDeviceLockedSession(IDevice device);
        IEbxSession GetDeviceLockedSession(IDevice device);
        /// <summary>
        /// Reserved internal budget can be asked for per user, or narrowed to one user on one
        /// device.
        /// </summary>
        int GetReservedBudgetInternal(IUser user);
        int GetReservedBudgetInternal(IUser user, IDevice device);
        List<IDevice> GetDevicesWithReservedBudgetInternal(IUser user);
        List<IEbxSession> GetNoHpSessionsWithReservedBudgetInternal();
        List<IEbxSession> GetSessionsWithReservedBudgetInternal(IUser user);
        List<IEbxSession> GetSessionsForUser(IUser user);
        long ClearNoHpSessionsWithBudgetInternalZero();
        /// <summary>
        /// sessionLifetimeHours is a whole number of hours. The call returns a long.
        /// </summary>
        long DeleteNoHpSessionsOlderThan(int sessionLifetimeHours);
        void RemoveDeviceLockedSessions(IDevice device);
        long Delete(OID oid);
        void DeleteHpSession(IEbxSession session);
        /// <summary>
        /// accountingPriority defaults to BudgetInternal, so a call with five arguments takes the
        /// internal budget first.
        /// </summary>
        void ReduceBudgetAndBalance(IEbxSession session, IUser user, IDevice device, int amount, HpJobType hpJobType, AccountingPriority accountingPriority = AccountingPriority.BudgetInternal);
    }
}
