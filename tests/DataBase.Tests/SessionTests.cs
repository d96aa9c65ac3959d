using System.Linq;
using quaravan.ToolBox;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.DB.HpJob;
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
        public void HpJobs_OfASession_PagesAddedPerFormat_CopyFoundByGuid_RemovedWithTheSession()
        {
            IDevice device = quaravan.Core.DB.DataBase.DeviceFactory.Create("127.0.0.32", DeviceType.Hp);
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("hp-job-user", UserCreatorType.INTERNAL);
            IEbxSession session = quaravan.Core.DB.DataBase.EbxSessionFactory.CreateHpSingletonSession(device, user);
            var hpJobs = quaravan.Core.DB.DataBase.HpJobFactory;
            IHpJob copy = hpJobs.CreateCopy(session, "guid-copy-1");
            copy.AddPages(2, 1, PaperFormat.A4);
            copy.AddPages(2, 1, PaperFormat.A4);
            copy.AddPages(1, 0, PaperFormat.A3);

            IHpJob stored = hpJobs.GetHpJobByHpGuid(session, "guid-copy-1");
            Assert.Equal(copy.Oid, stored.Oid);
            Assert.Equal(HpJobType.COPY, stored.Type);
            IPages a4 = stored.Pages.Single(p => p.Format == PaperFormat.A4);
            Assert.Equal(4, a4.PagesBw);
            Assert.Equal(2, a4.PagesColor);
            Assert.Equal(1, stored.Pages.Single(p => p.Format == PaperFormat.A3).PagesBw);
            Assert.Equal(copy.Oid, hpJobs.FindBySession(session, HpJobType.COPY).Single().Oid);

            Assert.Equal(1, hpJobs.RemoveAllHpJobs(session));
            Assert.Null(hpJobs.GetHpJobByOid(copy.Oid));
            quaravan.Core.DB.DataBase.EbxSessionFactory.DeleteHpSession(session);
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

        [Fact]
        public void TerminalSession_LoginOnNewSession_StoresLoginTime()
        {
            ITerminalSessionFactory sessions = quaravan.Core.DB.DataBase.TerminalSessionFactory;
            IDalvoVia entrance = quaravan.Core.DB.DataBase.DalvoViaFactory.Create("127.0.0.62", "entrance");
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("terminal-login-user", UserCreatorType.INTERNAL);
            ITerminalSession session = sessions.Create(entrance, user);

            session.Login("", "");

            Assert.True(sessions.FindByOID(session.Oid).LoginTime > System.DateTime.Now.AddMinutes(-1));
            Assert.Equal(1, sessions.Delete(session.Oid));
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class DefaultsTests
    {
        public DefaultsTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void TasksAndReports_CreatedOnce_TaskUnderItsOldNameTakenOver()
        {
            var tasks = new quaravan.DataBase.Mongo.DB.TaskFactory();
            ITask old = tasks.Create("PrintJobCleanerTask", System.DateTime.Now, TaskType.PrintJobCleanerTask, new Map<string, object>());
            tasks.CreateDefaults();
            long count = tasks.CountAll();
            tasks.CreateDefaults();
            Assert.Equal(count, tasks.CountAll());
            Assert.Null(tasks.FindByName("PrintJobCleanerTask"));
            ITask cleaner = tasks.FindByName("PrintJobCleaner");
            Assert.Equal(old.Oid, cleaner.Oid);
            Assert.Equal(1, cleaner.ScheduleInterval.Days);
            Assert.Equal(1, tasks.FindByName("LogDirCleaner").ScheduleInterval.Days);

            var reports = new quaravan.DataBase.Mongo.DB.ReportFactory();
            reports.CreateDefaults();
            int reportCount = reports.GetAll().Count;
            Assert.True(reportCount > 0);
            reports.CreateDefaults();
            Assert.Equal(reportCount, reports.GetAll().Count);
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class EventAndNotificationTests
    {
        public EventAndNotificationTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void EventLog_ShownEntriesPerTimeFrame_EmptyKeyRefused_OldEntriesCleared()
        {
            IEventLogFactory events = quaravan.Core.DB.DataBase.EventLogFactory;
            IEventLog error = events.Create(EventType.Error, "Event.Test.NoLicense", new System.Collections.Generic.List<string> { "127.0.0.80", "queue" });
            IEventLog hidden = events.Create(EventType.Info, "event.test.hidden", new System.Collections.Generic.List<string>());
            hidden.Shown = false;
            Assert.Throws<System.ArgumentException>(() => events.Create(EventType.Info, "", new System.Collections.Generic.List<string>()));

            var listed = events.GetAllForTimeFrame(System.DateTime.Now.AddMinutes(-1), System.DateTime.Now.AddMinutes(1));
            IEventLog found = listed.Single(e => e.Oid.Equals(error.Oid));
            Assert.Equal("event.test.nolicense", found.Key);
            Assert.Equal(new[] { "127.0.0.80", "queue" }, found.Values);
            Assert.DoesNotContain(listed, e => e.Oid.Equals(hidden.Oid));
            Assert.True(events.HasErrorEventLog());

            events.DeleteEventsAfterHours(1);
            Assert.Equal(2, events.Delete(new System.Collections.Generic.List<OID> { error.Oid, hidden.Oid }));
        }

        [Fact]
        public void Notifications_ForUserOrClient_FoundByEach()
        {
            INotificationFactory notifications = quaravan.Core.DB.DataBase.NotificationFactory;
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("notified-user", UserCreatorType.INTERNAL);
            INotification toUser = notifications.Create(user, "Quota", "used up", true);
            INotification toClient = notifications.Create(@"\\PC-17", "Job", "printed", false);

            Assert.Equal(toUser.Oid, notifications.FindByUser(user).Oid);
            Assert.Equal("used up", notifications.FindByUser(user).Message);
            Assert.Equal(toClient.Oid, notifications.FindByClient(@"\\PC-17").Oid);
            Assert.False(notifications.FindByClient(@"\\PC-17").OkButton);
            notifications.DeleteNotificationsAfterHours(1);
            Assert.Equal(2, notifications.Delete(new System.Collections.Generic.List<OID> { toUser.Oid, toClient.Oid }));
            Assert.Null(notifications.FindByUser(user));
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class QueueRemovalTests
    {
        public QueueRemovalTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void RemovedQueue_UnlinkedFromDevicesMailAccountsAndRules_RuleMovingThereRemoved_MailPasswordStoredEncrypted()
        {
            IMonitor monitor = quaravan.Core.DB.DataBase.MonitorFactory.Create("localhost", "127.0.0.1", 9100);
            IQueue queue = quaravan.Core.DB.DataBase.QueueFactory.Create(monitor, "Mail-Q", QueueType.Virtual);
            IQueue kept = quaravan.Core.DB.DataBase.QueueFactory.Create(monitor, "Kept-Q", QueueType.Virtual);
            var rules = quaravan.Core.DB.DataBase.RuleFactory;
            var applied = rules.Create("rule-on-queues", RuleConditionType.DocumentNameEndsWith, ".xls", RuleActionType.ConvertToBW, "");
            applied.AddQueues(new System.Collections.Generic.List<OID> { queue.Oid, kept.Oid });
            var moving = rules.Create("rule-moving-there", RuleConditionType.DocumentNameEndsWith, ".pdf", RuleActionType.MoveTo, queue.Oid.ToString());
            var mailAccounts = quaravan.Core.DB.DataBase.MailPrintFactory;
            var mail = mailAccounts.Create("mailbox-1", MailPrintProtocol.POP3, queue);
            mail.Enabled = true;
            mail.Pop3.Password = "pop-secret";
            IDevice device = quaravan.Core.DB.DataBase.DeviceFactory.Create("127.0.0.90", DeviceType.Esf);
            quaravan.Core.DB.DataBase.DeviceFactory.MultipleSetQueues("admin", new System.Collections.Generic.List<OID> { device.Oid }, new System.Collections.Generic.List<OID> { queue.Oid });

            var stored = new quaravan.DataBase.Mongo.MongoDbClient().GetDatabase().GetCollection("mail_print")
                .FindOneAs<MongoDB.Bson.BsonDocument>(MongoDB.Driver.Builders.Query.EQ("name", "mailbox-1"));
            Assert.DoesNotContain("pop-secret", stored.ToString());
            Assert.Equal("pop-secret", mailAccounts.FindByName("mailbox-1").Pop3.Password);

            quaravan.Core.App.Remover.DeleteQueues(new System.Collections.Generic.List<OID> { queue.Oid });
            var unlinked = mailAccounts.FindByName("mailbox-1");
            Assert.True(unlinked.QueueId == null || unlinked.QueueId.IsNull);
            Assert.False(unlinked.Enabled);
            Assert.Empty(quaravan.Core.DB.DataBase.DeviceFactory.FindByOID(device.Oid).QueueIds);
            Assert.Equal(new[] { kept.Oid.ToString() }, rules.FindByOID(applied.Oid).Queues.Select(q => q.ToString()));
            Assert.Null(rules.FindByOID(moving.Oid));
            rules.Delete(new System.Collections.Generic.List<OID> { applied.Oid });

            mailAccounts.Delete(new System.Collections.Generic.List<OID> { unlinked.Oid });
            quaravan.Core.DB.DataBase.DeviceFactory.Delete(new[] { device.Oid });
            quaravan.Core.DB.DataBase.QueueFactory.Delete(new System.Collections.Generic.List<OID> { queue.Oid, kept.Oid });
        }
    }
}
