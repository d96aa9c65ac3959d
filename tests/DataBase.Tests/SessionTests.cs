using System.Linq;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.ToolBox.Misc;
using Xunit;

namespace DataBase.Tests
{
    [Collection("database")]
    public class SessionTests
    {
        public SessionTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void HpSession_OnePerUserAndDevice_JobCostFromInternalThenExternalBudget_BalanceChargedForInternalOnly()
        {
            IEbxSessionFactory sessions = quaravan.Core.DB.DataBase.EbxSessionFactory;
            IDevice device = quaravan.Core.DB.DataBase.DeviceFactory.Create("127.0.0.30", DeviceType.Hp);
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("hp-session-user", UserCreatorType.INTERNAL);
            user.AccountingType = UserAccType.Balance;
            user.SetBalance(100);

            IEbxSession session = sessions.CreateHpSingletonSession(device, user);
            Assert.Throws<AuthException>(() => sessions.CreateHpSingletonSession(device, user));
            session.BudgetInternal = 10;
            session.BudgetExternal = 5;
            Assert.Equal(10, sessions.GetReservedBudgetInternal(user, device));

            sessions.ReduceBudgetAndBalance(session, user, device, 12, HpJobType.PRINT, AccountingPriority.BudgetInternal);
            IEbxSession stored = sessions.FindSessionById(session.Oid);
            Assert.Equal(0, stored.BudgetInternal);
            Assert.Equal(3, stored.BudgetExternal);
            Assert.Equal(10, stored.HpSession.UsedBudgetInternal);
            Assert.Equal(2, stored.HpSession.UsedBudgetExternal);
            Assert.Equal(90, quaravan.Core.DB.DataBase.UserFactory.FindByOID(user.Oid).Balance.Value);

            // the cleanups leave HP sessions alone, a plain session with nothing left goes
            IEbxSession other = sessions.GetOrCreateSession(quaravan.Core.DB.DataBase.DeviceFactory.Create("127.0.0.31", DeviceType.Ebx), user);
            other.BudgetInternal = 0;
            Assert.Equal(1, sessions.ClearNoHpSessionsWithBudgetInternalZero());
            Assert.Null(sessions.FindSessionById(other.Oid));
            Assert.Equal(0, sessions.DeleteNoHpSessionsOlderThan(1));
            Assert.Equal(session.Oid, sessions.GetSessionsForUser(user).Single().Oid);

            sessions.CreateDeviceLockedSession(device);
            sessions.CreateDeviceLockedSession(device);
            Assert.Equal(2, sessions.GetSessionsForDevice(device).Count);
            Assert.Equal(EbxSessionStatus.DeviceLocked, sessions.GetDeviceLockedSession(device).Status);
            sessions.RemoveDeviceLockedSessions(device);
            Assert.Null(sessions.GetDeviceLockedSession(device));
            sessions.DeleteHpSession(session);
            Assert.Empty(sessions.GetSessionsForDevice(device));
        }

        [Fact]
        public void TerminalSession_ReservedBudgetPerUserAndTerminal_EmptySessionsCleared()
        {
            ITerminalSessionFactory sessions = quaravan.Core.DB.DataBase.TerminalSessionFactory;
            IDalvoVia hall = quaravan.Core.DB.DataBase.DalvoViaFactory.Create("127.0.0.60", "hall");
            IDalvoVia desk = quaravan.Core.DB.DataBase.DalvoViaFactory.Create("127.0.0.61", "desk");
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("terminal-session-user", UserCreatorType.INTERNAL);

            ITerminalSession atHall = sessions.Create(hall, user);
            ITerminalSession atDesk = sessions.Create(desk, user);
            atHall.Budget = 40;
            atDesk.Budget = 0;
            Assert.Equal(atHall.Oid, sessions.FindSession(hall, user).Oid);
            Assert.Equal(atDesk.Oid, sessions.FindSessionByIp("127.0.0.61").Oid);
            Assert.Equal(40, sessions.GetReservedBudget(user));
            Assert.Equal(0, sessions.GetReservedBudget(user, desk));
            Assert.Equal(hall.Oid, sessions.GetDalvoViasWithReservedBudget(user).Single().Oid);
            Assert.Equal(atHall.Oid, sessions.GetSessionsWithReservedBudget(user).Single().Oid);

            Assert.Equal(1, sessions.ClearSessionsWithBudgetZero());
            Assert.Null(sessions.FindByOID(atDesk.Oid));
            Assert.Contains(sessions.GetAll(), s => s.Oid.Equals(atHall.Oid));
            Assert.Equal(1, sessions.Delete(atHall.Oid));
        }
    }
}
