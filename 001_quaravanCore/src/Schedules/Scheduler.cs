/*
 * Runs due scheduled tasks on a timer. Start creates the single Scheduler once, and its
 * constructor starts a timer that fires every five minutes on small-business hosts and every
 * minute otherwise. On each tick, OnTimer fetches the tasks to execute, tenant by tenant on
 * small-business hosts by setting the shared StaticUid before each query, and starts one thread
 * per task with a one-second pause between starts. TaskHandler finds the task class by name in
 * this namespace, creates a new IScheduleTask, advances the next run, executes it, and then lets
 * it update the task. ExecuteSingleTask does the same for manual runs but leaves the next run
 * unchanged.
 */
using quaravan.Core.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace quaravan.Core.Schedules
{
    internal sealed class Scheduler
    {
        /// <summary>
        /// Set once by Start; later calls reuse it.
        /// </summary>
        private static Scheduler scheduler;
        /// <summary>
        /// Length of one tick. TaskHandler also uses it as the lateness limit within which a task
        /// with IgnoreMissed still runs.
        /// </summary>
        private readonly int TimerIntervalMs;

        public static void Start()
        {
            if(Scheduler.scheduler is null)
            {
                scheduler = new Scheduler();
            }
        }

        private Scheduler()
        {
            // 300000 ms on small-business hosts, 60000 ms otherwise.
            TimerIntervalMs = ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost ? 5 * 60 * 1000 : 1 * 60 * 1000;
            Timer timer = new Timer();
            timer.Elapsed += new ElapsedEventHandler(OnTimer);
            timer.Interval = TimerIntervalMs;
            // Enabling starts the ticks; Elapsed raises OnTimer on thread-pool threads once per
            // interval.
            timer.Enabled = true;
            Log.Logger.System().Info("START. (Interval=" + timer.Interval + "ms)");
        }

        private void OnTimer(object source, ElapsedEventArgs e)
        {
            try
            {
                // Names the pool thread only when it has no name yet.
                if (System.Threading.Thread.CurrentThread.Name == null)
                    System.Threading.Thread.CurrentThread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("OnTimer");
                if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    // full schedule for every smallbusiness
                    foreach (string uid in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas.Select(data => data.Uid))
                    {
                        // StaticUid is set before the task query and set again before each thread
                        // is named, so both steps see this tenant's value.
                        ToolBox.Cloud.SmallBusiness.StaticUid = uid;

                        List<DB.ITask> tasks = DB.DataBase.TaskFactory.GetAllToExecute();
                        if (tasks.Count > 0)
                        {
                            tasks.ForEach(delegate (DB.ITask task)
                            {
                                System.Threading.Thread thread = new System.Threading.Thread(TaskHandler);
                                ToolBox.Cloud.SmallBusiness.StaticUid = uid;
                                thread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("OnTimer");
                                thread.Start(task);

                                // One second between starts, so a tick with n tasks takes at least
                                // n seconds per tenant.
                                System.Threading.Thread.Sleep(1000);
                            });
                        }
                        else
                        {
                            Log.Logger.System().Info("no pending tasks");
                        }
                    }
                    // After the tenant loop, StaticUid is reset to a fixed value before the two
                    // cleaner tasks are looked up; these run once per tick, not once per tenant.
                    ToolBox.Cloud.SmallBusiness.StaticUid = "bririTo.system"; // restore
                    {
                        // log and download cleaner
                        DB.ITask task = DB.DataBase.TaskFactory.FindByName("DownloadDirCleanerTask");
                        if (task is not null)
                        {
                            System.Threading.Thread thread = new System.Threading.Thread(TaskHandler);
                            thread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("OnTimer");
                            thread.Start(task);

                            System.Threading.Thread.Sleep(1000);
                        }
                        task = DB.DataBase.TaskFactory.FindByName("LogDirCleanerTask");
                        if (task is not null)
                        {
                            System.Threading.Thread thread = new(TaskHandler)
                            {
                                Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("OnTimer")
                            };
                            thread.Start(task);

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
                else
                {
                    List<DB.ITask> tasks = DB.DataBase.TaskFactory.GetAllToExecute();
                    if (tasks.Count > 0)
                    {
                        tasks.ForEach(delegate (DB.ITask task)
                        {
                            System.Threading.Thread thread = new(TaskHandler)
                            {
                                Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("OnTimer")
                            };
                            thread.Start(task);

                            System.Threading.Thread.Sleep(1000);
                        });
                    }
                    else
                    {
                        Log.Logger.System().Info("no pending tasks");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Runs on its own thread for one task; every exception is logged, never rethrown.
        /// </summary>
        private void TaskHandler(object o)
        {
            try
            {
                DB.ITask task = (DB.ITask)o;
                if (task.Class != ToolBox.Misc.TaskType.Unknown)
                {
                    // The type name is this namespace plus the enum name. Type.GetType with no
                    // assembly name returns null when the type is not found, which leads to the
                    // unknown-class log.
                    Type type = System.Type.GetType("quaravan.Core.Schedules."+ task.Class.ToString());
                    if (type is not null)
                    {
                        try
                        {
                            // next run in the interval
                            if ((DateTime.Now - task.NextRun) <= TimeSpan.FromMilliseconds(TimerIntervalMs) || task.IgnoreMissed == false)
                            {
                                if (type is not null)
                                {
                                    IScheduleTask scheduleTask = (IScheduleTask)Activator.CreateInstance(type);
                                    scheduleTask.TaskName = task.Name;
                                    // The next run is advanced before executing, so the log line
                                    // already shows the new value.
                                    task.UpdateNextRun();
                                    Log.Logger.System().Info("Start execution for Task '" + task.Name + "' (" + task.Class + "). Next run: " + task.NextRun);

                                    scheduleTask.Execute(task.Args, false);
                                    // Called after Execute so the task can act on its own outcome,
                                    // for example RecordsSyncTask moving "lastSync".
                                    scheduleTask.UpdateAfterExecute(task);
                                }
                            }
                            else if (task.IgnoreMissed)
                            {
                                Log.Logger.System().Info("Ignore Missed Tasks '{0}'", task.Name);
                                Log.Logger.System().Info("Task's outdatage - '{0}' (DD.HH:MM:SS.mmm)", DateTime.Now - task.NextRun);

                                // task update
                                lock (String.Intern("Scheduler_" + task.Name))
                                {
                                    task.UpdateIgnoredNextRun();
                                }
                            }
                        }
                        catch (InvalidCastException)
                        {
                            // Catches a failed cast when the class does not implement
                            // IScheduleTask, and also any InvalidCastException that escapes
                            // Execute.
                            Log.Logger.System().Error("Task '{0}': class '{1}' has to implement IScheduleTask interface", task.Name, task.Class);
                        }
                        // Returning here means the unknown-class message is logged only when the
                        // class is Unknown or the type was not found.
                        return;
                    }
                }
                Log.Logger.System().Error("Task '{0}' has unknown class name", task.Name);
            }
            catch (Exception ex)
            {
                Log.Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Manual run: passes true so tasks can report in more detail, and does not call
        /// UpdateNextRun. Returns true once Execute and UpdateAfterExecute return, whatever the
        /// task's own outcome; exceptions other than InvalidCastException reach the caller.
        /// </summary>
        public static bool ExecuteSingleTask(DB.ITask task) {
            if (task.Class != ToolBox.Misc.TaskType.Unknown)
            {
                Type type = System.Type.GetType("quaravan.Core.Schedules." + task.Class.ToString());
                if (type is not null)
                {
                    try
                    {
                        if (type is not null)
                        {
                            IScheduleTask scheduleTask = (IScheduleTask)Activator.CreateInstance(type);
                            scheduleTask.TaskName = task.Name;
                            Log.Logger.System().Info("Start execution for Task '{0}' ({1})", task.Name, task.Class);
                            EventLogger.Info("schedules.task.execute.run", task.Name + " (" + task.Class + ")");

                            scheduleTask.Execute(task.Args, true); // taskManuallyExecuted = true
                            scheduleTask.UpdateAfterExecute(task);

                            return true;
                        }
                    }
                    catch (InvalidCastException)
                    {
                        Log.Logger.System().Error("Task '{0}': class '{1}' has to implement IScheduleTask interface", task.Name, task.Class);
                    }
                    // Returns false when the class could not be cast to IScheduleTask.
                    return false;
                }
            }
            Log.Logger.System().Error("Task '{0}' has unknown class name", task.Name);
            return false;
        }
    }
}
