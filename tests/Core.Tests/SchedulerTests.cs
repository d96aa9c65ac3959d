using System;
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
    }
}
