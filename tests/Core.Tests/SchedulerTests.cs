using System;
using System.Collections.Generic;
using System.Reflection;
using quaravan.Core.DB;
using quaravan.Core.Schedules;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class SchedulerTests
    {
        /// <summary>
        /// Registers only the named factories; the others stay null.
        /// </summary>
        internal static void Register(params (string name, object factory)[] factories)
        {
            MethodInfo register = typeof(DataBase).GetMethod("RegisterFactories");
            ParameterInfo[] parameters = register.GetParameters();
            object[] args = new object[parameters.Length];
            foreach (var f in factories)
                args[Array.FindIndex(parameters, p => p.Name == f.name)] = f.factory;
            register.Invoke(null, args);
        }

        [Fact]
        public void ATaskRunsWhenDueAndAMissedOneIsSkippedOnlyWhenMissedRunsAreIgnored()
        {
            TestConfigFactory.Register();
            int deletes = 0;
            Register(("notificationFactory", new Fake<INotificationFactory>().On("DeleteNotificationsAfterHours", a => { deletes++; return null; }).Object));

            object scheduler = Activator.CreateInstance(typeof(Scheduler), true);
            MethodInfo handler = typeof(Scheduler).GetMethod("TaskHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            int advanced = 0, skipped = 0;
            Func<DateTime, bool, ITask> task = (nextRun, ignoreMissed) => new Fake<ITask>()
                .Set("Name", "notifications").Set("Class", TaskType.NotificationCleanerTask)
                .Set("NextRun", nextRun).Set("IgnoreMissed", ignoreMissed)
                .On("UpdateNextRun", a => { advanced++; return null; })
                .On("UpdateIgnoredNextRun", a => { skipped++; return null; }).Object;

            // Due within the polling interval: the class named by the task type runs.
            handler.Invoke(scheduler, new object[] { task(DateTime.Now.AddSeconds(-30), true) });
            Assert.Equal(1, deletes);
            Assert.Equal(1, advanced);

            // Two hours late and missed runs ignored: only the next run moves on.
            handler.Invoke(scheduler, new object[] { task(DateTime.Now.AddHours(-2), true) });
            Assert.Equal(1, deletes);
            Assert.Equal(1, skipped);

            // Two hours late and missed runs caught up: it runs.
            handler.Invoke(scheduler, new object[] { task(DateTime.Now.AddHours(-2), false) });
            Assert.Equal(2, deletes);
            Assert.Equal(2, advanced);
        }

        [Fact]
        public void AQuotaTaskChangesTheQuotaOfTheListedUsersOrOfEveryDepartment()
        {
            TestConfigFactory.Register();
            var changes = new List<string>();
            Func<string, Func<object[], object>> record = who => a =>
            {
                var quota = (Map<string, string>)a[2];
                changes.Add(who + ":" + a[0] + ":" + ((List<OID>)a[1]).Count + ":" + string.Join(",", quota.Keys) + "=" + string.Join(",", quota.Values) + ":" + a[3]);
                return null;
            };
            var department = new Fake<IDepartment>().Object;
            Register(("oidFactory", new Fake<OIDFactory>().On("Parse", a => a[0] is List<string> ids ? ids.ConvertAll(id => new Fake<OID>().Object) : (object)new Fake<OID>().Object).Object),
                ("eventLogFactory", new Fake<IEventLogFactory>().Object),
                ("userFactory", new Fake<IUserFactory>().On("MultipleChangeQuota", record("users")).Object),
                ("departmentFactory", new Fake<IDepartmentFactory>().On("GetAll", a => new List<IDepartment> { department, department }).On("MultipleChangeQuota", record("departments")).Object));
            Func<Map<string, object>, ITask> task = args => new Fake<ITask>().Set("Name", "quota").Set("Class", TaskType.QuotaTask).Set("Args", args).Object;

            Assert.True(Scheduler.ExecuteSingleTask(task(new Map<string, object> { { "target", "users" }, { "oids", "u1,u2,u3" }, { "quota", "print" }, { "value", "50" }, { "action", "add" } })));
            Assert.True(Scheduler.ExecuteSingleTask(task(new Map<string, object> { { "target", "alldepartments" }, { "quota", "total" }, { "value", "200" }, { "action", "set" } })));

            Assert.Equal(new[] { "users:Scheduler:3:print=50:True", "departments:Scheduler:2:total=200:False" }, changes.ToArray());
        }

        [Fact]
        public void ThePreviewCleanerRemovesThePagesOfJobsThatAreGoneAndKeepsTheOthers()
        {
            TestConfigFactory.Register();
            string dir = quaravan.Core.App.Application.PrintPreviewAbsoluteDir;
            System.IO.Directory.CreateDirectory(dir);
            Func<string, string> page = name => System.IO.Path.Combine(dir, name);
            foreach (string name in new[] { "preview_KEEP0001_0001.jpg", "preview_KEEP0001_0002.jpg", "preview_GONE0002_0001.jpg" })
                System.IO.File.WriteAllText(page(name), "");
            Register(("eventLogFactory", new Fake<IEventLogFactory>().Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => (string)a[0] == "KEEP0001" ? new Fake<IJob>().Object : null).Object));

            Assert.True(Scheduler.ExecuteSingleTask(new Fake<ITask>().Set("Name", "previews").Set("Class", TaskType.PreviewCleanerTask).Object));

            // The files are removed on a thread of their own.
            DateTime until = DateTime.Now.AddSeconds(10);
            while (System.IO.File.Exists(page("preview_GONE0002_0001.jpg")) && DateTime.Now < until)
                System.Threading.Thread.Sleep(50);
            Assert.False(System.IO.File.Exists(page("preview_GONE0002_0001.jpg")));
            Assert.True(System.IO.File.Exists(page("preview_KEEP0001_0001.jpg")));
            Assert.True(System.IO.File.Exists(page("preview_KEEP0001_0002.jpg")));
            System.IO.File.Delete(page("preview_KEEP0001_0001.jpg"));
            System.IO.File.Delete(page("preview_KEEP0001_0002.jpg"));
        }

        [Fact]
        public void ABalanceRunRecordsEachUsersBalanceBeforeAndAfterTheChange()
        {
            TestConfigFactory.Register();
            var balance = new Fake<quaravan.Core.DB.NestedBson.IBalance>().Set("Value", 10).Object;
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("Balance", balance).Object;
            var recorded = new List<string>();
            Register(("userFactory", new Fake<IUserFactory>().On("FindByOID", a => user).On("MultipleAddBalance", a => { balance.Value += (int)a[2]; return 1L; }).Object),
                ("activityFactory", new Fake<IActivityFactory>().On("Create", a => { recorded.Add("new " + a[3] + ", old " + a[4]); return null; }).Object));

            object task = Activator.CreateInstance(typeof(Scheduler).Assembly.GetType("quaravan.Core.Schedules.BalanceTask"), true);
            task.GetType().GetMethod("ChangeBalance", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(task, new object[] { new List<OID> { new Fake<OID>().Object }, ActivityType.AddBalance, 5 });

            Assert.Equal(new[] { "new 15, old 10" }, recorded.ToArray());
        }

        [Fact]
        public void ARecordsSyncBlockThatTheDatabaseDoesNotTakeFailsTheInsert()
        {
            TestConfigFactory.Register();
            var conn = new quaravan.Core.Schedules.RecordsSync.TSqlConnection(new Map<string, object> { { "hostname", "sql1" }, { "port", "1433" },
                { "windows", "true" }, { "username", "" }, { "password", "" }, { "databaseName", "print" }, { "schemaName", "" }, { "tableName", "records" } });

            // Never connected: the block is not written, so the sync must not count it as done.
            Assert.ThrowsAny<Exception>(() => conn.InsertBulk(new List<IRecord>()));
        }
    }
}
