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
    }
}
