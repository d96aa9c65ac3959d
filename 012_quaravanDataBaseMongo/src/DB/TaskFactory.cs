/*
 * Stores scheduled tasks as BSON documents in the "task" collection and rebuilds them as ITask
 * objects through the private Task wrapper. Each factory method opens the database through
 * MongoDbClient, runs a query and wraps every returned document in a new Task. Task reads and
 * writes fields through the helpers it inherits from DBBson, and its nested IntervalBson reads and
 * writes the "interval" subdocument through the parent Task. UpdateNextRun and
 * UpdateIgnoredNextRun move next_run forward by that interval. CreateDefaults seeds the standard
 * tasks by calling Create repeatedly, which inserts a task only when no task of that name exists.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// The query methods build field names from string literals ("name", "class", "enabled",
    /// "next_run", "_id") rather than from Task.Keys, so renaming a key means changing both places.
    /// </summary>
    public sealed class TaskFactory : ITaskFactory
    {
        #region private ..

        #region Task

        /// <summary>
        /// The collection name is used both by the factory queries and by every Task wrapper passed
        /// to the DBBson base.
        /// </summary>
        static readonly string CollectionName = "task";

        /// <summary>
        /// Wraps one task document. Reads go through the inherited typed getters and writes through
        /// the inherited setters, with the key names taken from Keys.
        /// </summary>
        sealed class Task : DBBson, ITask
        {
            #region class Keys
            /// <summary>
            /// Field names inside a task document; the last six are the fields of the nested
            /// "interval" subdocument.
            /// </summary>
            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string DESCRIPTION = "description";
                internal const string ENABLED = "enabled";
                internal const string CLASS = "class";
                internal const string ARGS = "args";
                internal const string NEXTRUN = "next_run";
                internal const string INTERVAL = "interval";
                internal const string IGNOREMISSED = "ignore_missed";
                internal const string CREATED = "created";

                internal const string YEARS = "years";
                internal const string MONTHS = "months";
                internal const string DAYS = "days";
                internal const string HOURS = "hours";
                internal const string MINUTES = "minutes";
                internal const string SECONDS = "seconds";
            }
            #endregion

            /// <summary>
            /// Cached wrapper for the interval subdocument, created on the first read of
            /// ScheduleInterval and reused afterwards.
            /// </summary>
            IntervalBson interval;

            #region ctor ..

            /// <summary>
            /// Makes sure "args" and "interval" hold subdocuments before any property is read,
            /// because the Args getter calls AsBsonDocument and IntervalBson works on the
            /// "interval" subdocument.
            /// </summary>
            internal Task(BsonDocument taskBson) : 
                base(taskBson, CollectionName)
            {
                // A missing "args" key or a non-document value both lead to adding an empty
                // subdocument.
                if (!bson.Contains(Keys.ARGS) || !bson[Keys.ARGS].IsBsonDocument)
                {
                    bson.Add(Keys.ARGS, new BsonDocument());
                }
                // The same guard for "interval". With an empty interval every unit reads as 0,
                // which makes UpdateNextRun fall back to one hour.
                if (!bson.Contains(Keys.INTERVAL) || !bson[Keys.INTERVAL].IsBsonDocument)
                {
                    bson.Add(Keys.INTERVAL, new BsonDocument());
                }
            }

            #endregion

            #region ITask Members

            #region scalars ..

            /// <summary>
            /// The setter goes through SetSortableString, while Create writes a lowercase copy of
            /// the name to "name_sort" directly, and CreateDefaults renames both fields together.
            /// </summary>
            public string Name
            {
                get {return GetAsString(Keys.NAME);}
                set {SetSortableString(Keys.NAME, value);}
            }
            public string Description
            {
                get { return GetAsString(Keys.DESCRIPTION); }
                set { SetString(Keys.DESCRIPTION, value); }
            }
            /// <summary>
            /// A stored false disables a task; GetAllToExecute only selects documents whose
            /// "enabled" is true.
            /// </summary>
            public bool Enabled
            {
                get { return GetAsBool(Keys.ENABLED, true); }
                set { SetBool(Keys.ENABLED, value); }
            }
            /// <summary>
            /// The stored class name can carry a namespace prefix; only the part after the last dot
            /// is parsed against TaskType, and a name that does not parse yields TaskType.Unknown.
            /// </summary>
            public TaskType Class
            {
                get 
                {
                    string taskClass = GetAsString(Keys.CLASS);
                    //get ride of leading namespace if any, e.g converts 'quaravan.Backbone.TaskManage.Tasks.MailTask' to 'MailTask'
                    int i = taskClass.LastIndexOf('.');
                    // Example: "A.B.MailTask" has its last dot at index 3, so Substring(4) gives
                    // "MailTask". A name with no dot gives -1 and is kept as it is.
                    if(i > -1)
                    {
                        taskClass = taskClass.Substring(i + 1);
                    }
                    return EnumUtil.Parse<TaskType>(taskClass, TaskType.Unknown);
                }
                set { SetString(Keys.CLASS, value.ToString()); }
            }
            /// <summary>
            /// Each read builds a new Map from the subdocument, so changing the returned map does
            /// not change the document; assign Args to store a change.
            /// </summary>
            public Map<string, object> Args
            {
                get
                {
                    BsonDocument args = bson[Keys.ARGS].AsBsonDocument;
                    return new Map<string, object>(args.ToDictionary());
                }
                set
                {
                    // The whole "args" subdocument is replaced in memory first and then handed to
                    // UpdateElement, so keys absent from the new map are dropped.
                    bson[Keys.ARGS] = BsonDocument.Create(value);
                    UpdateElement(Keys.ARGS, bson[Keys.ARGS]);
                }
            }
            /// <summary>
            /// DateTime.Now is passed as the second argument to GetAsDateTime for this key.
            /// </summary>
            public System.DateTime NextRun
            {
                get { return GetAsDateTime(Keys.NEXTRUN, System.DateTime.Now);}
                set { SetDateTime(Keys.NEXTRUN, value); }
            }
            /// <summary>
            /// Returns the same IntervalBson instance on every call after the first, so changes
            /// made through one reference show up through any other.
            /// </summary>
            public ITaskInterval ScheduleInterval
            {
                get
                {
                    if (interval != null)
                    {
                        return interval;
                    }
                    return interval = new IntervalBson(this);
                }
            }
            public bool IgnoreMissed
            {
                get { return GetAsBool(Keys.IGNOREMISSED, true); }
                set { SetBool(Keys.IGNOREMISSED, value); }
            }
            public System.DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
            }

            #endregion

            #region interface ..

            /// <summary>
            /// Advances next_run by exactly one interval from its current value, however far in the
            /// past that is. Callers that want to skip missed runs use UpdateIgnoredNextRun
            /// instead.
            /// </summary>
            public void UpdateNextRun()
            {
                // An all-zero interval would leave next_run unchanged, so Hours is set to 1 first.
                // Example: with every unit 0 and NextRun 10:00, the result is 11:00.
                if (ScheduleInterval.Years == 0 && ScheduleInterval.Months == 0 && ScheduleInterval.Days == 0 && ScheduleInterval.Hours == 0 && ScheduleInterval.Minutes == 0 && ScheduleInterval.Seconds == 0)
                {
                    ScheduleInterval.Hours = 1;
                }

                // The units are added from largest to smallest, so month-end clamping happens
                // before days are added. Example: Jan 31 plus 1 month gives Feb 28 or 29, then
                // plus 1 day gives Mar 1 or Feb 29.
                System.DateTime nextRun = NextRun
                                     .AddYears(ScheduleInterval.Years)
                                     .AddMonths(ScheduleInterval.Months)
                                     .AddDays(ScheduleInterval.Days)
                                     .AddHours(ScheduleInterval.Hours)
                                     .AddMinutes(ScheduleInterval.Minutes)
                                     .AddSeconds(ScheduleInterval.Seconds);
                SetDateTime(Keys.NEXTRUN, nextRun);
            }

            /// <summary>
            /// Steps next_run forward one interval at a time until it is no longer before now,
            /// skipping every missed run. The result keeps the original time-of-day grid.
            /// </summary>
            public void UpdateIgnoredNextRun()
            {
                // Same one-hour fallback as UpdateNextRun. Without it, a zero interval would never
                // advance nextRun and the loop below would never end.
                if (ScheduleInterval.Years == 0 && ScheduleInterval.Months == 0 && ScheduleInterval.Days == 0 && ScheduleInterval.Hours == 0 && ScheduleInterval.Minutes == 0 && ScheduleInterval.Seconds == 0)
                {
                    ScheduleInterval.Hours = 1;
                }

                // The units are read into locals once, so the loop does not read them back from
                // the document on each step.
                ITaskInterval intervals = ScheduleInterval;
                int years = intervals.Years;
                int months = intervals.Months;
                int days = intervals.Days;
                int hours = intervals.Hours;
                int minutes = intervals.Minutes;
                int seconds = intervals.Seconds;

                System.DateTime nextRun = NextRun;

                // Example: NextRun 08:00, interval 1 hour, now 10:30. The loop passes 09:00 and
                // 10:00 and stops at 11:00. A NextRun already in the future is stored unchanged.
                while (nextRun < System.DateTime.Now)
                {
                    nextRun = nextRun
                                     .AddYears(years)
                                     .AddMonths(months)
                                     .AddDays(days)
                                     .AddHours(hours)
                                     .AddMinutes(minutes)
                                     .AddSeconds(seconds);
                }

                SetDateTime(Keys.NEXTRUN, nextRun);
            }

            #endregion

            #endregion

            #region IntervalBson class ..

            /// <summary>
            /// Exposes the "interval" subdocument of its parent Task as six integer units. Each
            /// property reads and writes the parent through DBNestedBson under the Task.Keys unit
            /// names.
            /// </summary>
            public sealed class IntervalBson : DBNestedBson, ITaskInterval
            {
                public IntervalBson(Task parent):
                    base(parent, Keys.INTERVAL)
                {

                }

                #region ITaskInterval Members

                public int Years
                {
                    get { return GetAsInt(Task.Keys.YEARS); }
                    set { SetInt(Task.Keys.YEARS, value); }
                }
                public int Months
                {
                    get { return GetAsInt(Task.Keys.MONTHS); }
                    set { SetInt(Task.Keys.MONTHS, value); }
                }
                public int Days
                {
                    get { return GetAsInt(Task.Keys.DAYS); }
                    set { SetInt(Task.Keys.DAYS, value); }
                }
                public int Hours
                {
                    get { return GetAsInt(Task.Keys.HOURS); }
                    set { SetInt(Task.Keys.HOURS, value); }
                }
                public int Minutes
                {
                    get { return GetAsInt(Task.Keys.MINUTES); }
                    set { SetInt(Task.Keys.MINUTES, value); }
                }
                public int Seconds
                {
                    get { return GetAsInt(Task.Keys.SECONDS); }
                    set { SetInt(Task.Keys.SECONDS, value); }
                }

                #endregion
            }

            #endregion
        }
        #endregion

        #region methods ..

        #region FindOne ..
        
        /// <summary>
        /// Shared lookup for FindByName and FindByOID. It returns null when no document matches and
        /// wraps the first match otherwise.
        /// </summary>
        ITask FindOne(IMongoQuery query)
        {
            // Each call gets its database through a fresh MongoDbClient; every public method does
            // the same.
            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);
            BsonDocument bson = collection.FindOneAs<BsonDocument>(query);

            if (bson == null)
            {
                return null;
            }

            return new Task(bson);
        }

        #endregion

        #endregion

        #endregion

        #region public ..

        #region ITaskFactory Members

        /// <summary>
        /// Matches "name" exactly, so case matters; the lowercase "name_sort" field is not used
        /// here.
        /// </summary>
        public ITask FindByName(string name)
        {
            IMongoQuery query = Query.EQ("name", name);
            return this.FindOne(query);
        }
        /// <summary>
        /// Returns null for a null or null-valued OID without querying the database.
        /// </summary>
        public ITask FindByOID(OID oid)
        {
            if (oid == null || oid.IsNull)
            {
                return null;
            }

            IMongoQuery query = Query.EQ("_id", oid.ToBoid());
            return FindOne(query);
        }
        /// <summary>
        /// Counts every document in the collection, with no filter on enabled or class.
        /// </summary>
        public long CountAll()
        {
            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

            return collection.FindAllAs<BsonDocument>().Count();
        }
        /// <summary>
        /// Returns the tasks whose stored "class" string equals one of the enum names, ordered by
        /// name. An empty list gives an empty $in array, which matches no document.
        /// </summary>
        public List<ITask> GetAllForTypes(List<TaskType> types)
        {
            List<ITask> tasks = new List<ITask>();

            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

            // The $in values are the plain enum names, so a match needs "class" stored exactly as
            // that name, as Create writes it.
            MongoCursor cursor = collection.FindAs<BsonDocument>(Query.In("class", new BsonArray(types.Select(type => type.ToString()))));

            // The sort order must be set before the foreach starts enumerating the cursor.
            cursor.SetSortOrder(SortBy.Ascending("name"));
            foreach (BsonDocument bson in cursor)
            {
                tasks.Add(new Task(bson));
            }

            return tasks;
        }
        /// <summary>
        /// Selects the enabled tasks whose next_run is strictly before the current time, oldest
        /// first, so the most overdue task comes first in the list.
        /// </summary>
        public List<ITask> GetAllToExecute()
        {
            List<ITask> tasks = new List<ITask>();

            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

            // A task lacking an "enabled" field does not match the equality test, even though the
            // Enabled getter is given true as its second argument.
            IMongoQuery query = Query.And(Query.EQ("enabled", true), Query.LT("next_run", System.DateTime.Now));
            MongoCursor cursor = collection.FindAs<BsonDocument>(query);

            cursor.SetSortOrder(SortBy.Ascending("next_run"));
            foreach (BsonDocument bson in cursor)
            {
                tasks.Add(new Task(bson));
            }

            return tasks;
        }
        /// <summary>
        /// Returns all tasks in the order the server returns them, with no filter or sort.
        /// </summary>
        public List<ITask> GetAll()
        {
            List<ITask> tasks = new List<ITask>();

            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

            foreach (BsonDocument bson in collection.FindAllAs<BsonDocument>())
            {
                tasks.Add(new Task(bson));
            }

            return tasks;
        }
        /// <summary>
        /// Inserts a task only if no document with this name exists, then wraps whichever document
        /// is in hand. Calling it again with the same name leaves the stored class, start and args
        /// unchanged.
        /// </summary>
        public ITask Create(string name, System.DateTime start, TaskType clazz, Map<string, object> args)
        {
            // TaskType.Unknown is refused with null before the database is touched.
            if (clazz == TaskType.Unknown)
            {
                return null;
            }

            MongoDatabase mdb = new MongoDbClient().GetDatabase();

            // RequestStart keeps the lookup and the insert below on one connection for the
            // duration of the using block.
            using (mdb.RequestStart())
            {
                MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);
                // Duplicate detection is by exact name, and this find plus the insert below are
                // two separate operations.
                BsonDocument bson = collection.FindOneAs<BsonDocument>(Query.EQ("name", name));

                if (bson == null)
                {
                   // create new
                    bson = new BsonDocument();
                    bson["name"] = name;
                    // The lowercase copy kept for sorting, written alongside "name" as the Name
                    // setter's SetSortableString counterpart.
                    bson["name_sort"] = name.ToLower();
                    bson["description"] = string.Empty;
                    bson["enabled"] = true;
                    bson["class"] = clazz.ToString();
                    // A null args map is stored as an empty subdocument.
                    bson["args"] = BsonDocument.Create(args ?? new Map<string, object>());
                    bson["next_run"] = start;

                    // New tasks start with an all-zero interval; callers set a unit afterwards,
                    // otherwise the next-run updates fall back to one hour.
                    bson["interval"] = new BsonDocument { { "years", 0 }, { "months", 0 }, { "days", 0 }, { "hours", 0 }, { "minutes", 0 }, { "seconds", 0 } };
                    bson["ignore_missed"] = true;
                    bson["created"] = System.DateTime.Now;

                    // The insert is acknowledged so that result.Ok reflects the server outcome; on
                    // failure the error is logged and thrown as a MongoException.
                    WriteConcernResult result = collection.Insert(bson, WriteConcern.Acknowledged);

                    if (!result.Ok)
                    {
                        Log.Logger.General().Error("Error: " + result.ErrorMessage);
                        throw new MongoException(result.ErrorMessage);
                    }
                    Log.Logger.General().Info(string.Format("new scheduler task '{0}' for class '{1}' created", name, clazz.ToString()));
                }

                // Enabled is set to true on the returned wrapper, for an existing task as well as
                // a new one.
                return new Task(bson) { Enabled = true };
            }
        }
        /// <summary>
        /// Brings the collection up to the standard task set. It first renames a stored task, then
        /// calls Create for each default; tasks that already exist are not inserted again, but the
        /// interval and IgnoreMissed assignments after each Create still run on the returned
        /// wrapper.
        /// </summary>
        public void CreateDefaults()
        {
            try
            {
                MongoDatabase mdb = new MongoDbClient().GetDatabase();

                using (mdb.RequestStart())
                {
                    MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);
                    // Renaming the document stored as "PrintJobCleanerTask" to "PrintJobCleaner"
                    // before the Create below lets Create find it by its new name instead of
                    // inserting a second task of the same class.
                    collection.Update(
                               Query.EQ("name", "PrintJobCleanerTask"),
                               Update.Set("name", "PrintJobCleaner").Set("name_sort", "printjobcleaner"));
                }
            }
            catch { } // ignore any database error

            // Now.Date.AddDays(1).AddMinutes(5) is 00:05 tomorrow. The daily cleaners are spread
            // across minutes after midnight (:00, :05, :10, :15, :20, :25, :30, :40, :50) so they
            // do not all start at once.
            Create("PrintJobCleaner", System.DateTime.Now.Date.AddDays(1).AddMinutes(5), TaskType.PrintJobCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            Create("LogDirCleaner", System.DateTime.Now.Date.AddDays(1).AddMinutes(15), TaskType.LogDirCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            Create("EventLogCleaner", System.DateTime.Now.Date.AddDays(1).AddMinutes(20), TaskType.EventLogCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            Create("EmailAuthenticationCleander", System.DateTime.Now.Date.AddDays(1).AddMinutes(25), TaskType.EmailAuthenticationCleanderTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            Create("AdminNotification", System.DateTime.Now.Date.AddDays(1).AddMinutes(30), TaskType.AdminNotificationTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            Create("MongoDbLogRotate", System.DateTime.Now.Date.AddDays(1), TaskType.MongoDbLogRotateTask, new Map<string, object>()).ScheduleInterval.Days = 1;

            // The product-name check decides which extra tasks are seeded; other products skip
            // this block.
            if (ApplicationInfo.Product.Name == "bririTo")
            {
                Create("EbxSessionCleaner", System.DateTime.Now.Date.AddDays(1).AddHours(1), TaskType.EbxSessionCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;

                if (!Core.App.Config.CloudMode)
                {
                    Create("EbxSessionTimeout", System.DateTime.Now, TaskType.EbxSessionTimeoutTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
                }

                Create("PreviewCleaner", System.DateTime.Now.Date.AddDays(1).AddMinutes(10), TaskType.PreviewCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;
                
                // In non-cloud mode the workflow cleaner runs hourly or every minute depending on
                // EbxOnlyPrintDirectly. Both units are set, so whichever value an earlier run
                // stored is overwritten.
                if (!Core.App.Config.CloudMode)
                {
                    if (Core.App.Config.EbxOnlyPrintDirectly)
                    {
                        ITask task = Create("WorkflowCleanerTask", System.DateTime.Now, TaskType.WorkflowCleanerTask, new Map<string, object>());
                        task.ScheduleInterval.Minutes = 0;
                        task.ScheduleInterval.Hours = 1;
                    }
                    else
                    {
                        ITask task = Create("WorkflowCleanerTask", System.DateTime.Now, TaskType.WorkflowCleanerTask, new Map<string, object>());
                        task.ScheduleInterval.Minutes = 1;
                        task.ScheduleInterval.Hours = 0;
                    }
                }

                // Starts seven days from now and repeats every 7 days. IgnoreMissed is false for
                // this task, while Create stores true for new tasks.
                ITask feedback = Create("SendFeedbackTask", System.DateTime.Now.AddDays(7), TaskType.SendFeedbackTask, new Map<string, object>());
                feedback.ScheduleInterval.Days = 7;
                feedback.IgnoreMissed = false;
            }
            else if (ApplicationInfo.Product.Name == "talleZo")
            {
                // Removes a task that the other product no longer uses; any failure, including a
                // missing task, is swallowed.
                try { Delete(FindByName("HpSessionCleanerTask")); } catch (Exception) {}
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("ADGroupsRefresh", System.DateTime.Now, TaskType.ADGroupsRefreshTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;
            }
            else
            {
                // In cloud mode an existing refresh task is removed. When none exists, FindByName
                // returns null and Delete returns 0 without querying.
                ITask adGroupsRefreshTask = FindByName("ADGroupsRefresh");
                Delete(adGroupsRefreshTask);
            }

            // Starts one minute from now and repeats every 10 minutes, in every mode.
            Create("QueueJobCleaner", System.DateTime.Now.AddMinutes(1), TaskType.QueueJobCleanerTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;

            if (!Core.App.Config.CloudMode)
            {
                Create("NotificationCleaner", System.DateTime.Now, TaskType.NotificationCleanerTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
            }
            else
            {
                Create("NotificationCleaner", System.DateTime.Now, TaskType.NotificationCleanerTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("GetIpsForQueues", System.DateTime.Now, TaskType.GetIpsForQueuesTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("SinglePrintCleanerTask", System.DateTime.Now, TaskType.SinglePrintCleanerTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
            }
            else
            {
                Create("SinglePrintCleanerTask", System.DateTime.Now, TaskType.SinglePrintCleanerTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;
            }

            if (Core.App.Application.CSProduct == CSProduct.TALLEZO && Core.App.Config.UseDalvoViaCommunicationProtocol)
            {
                Create("TerminalSessionCheckerTask", System.DateTime.Now, TaskType.TerminalSessionCheckerTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("UserRemoveTask", System.DateTime.Now, TaskType.UserRemoveTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
            }
            else
            {
                Create("UserRemoveTask", System.DateTime.Now, TaskType.UserRemoveTask, new Map<string, object>()).ScheduleInterval.Minutes = 10;
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("InstantPrintRemoveTask", System.DateTime.Now, TaskType.InstantPrintRemoveTask, new Map<string, object>()).ScheduleInterval.Minutes = 1;
            }

            if (!Core.App.Config.CloudMode)
            {
                Create("ResolveHostnameToIpAddressesTask", System.DateTime.Now, TaskType.ResolveHostnameToIpAddressesTask, new Map<string, object>()).ScheduleInterval.Hours = 1;
            }
            if (Core.App.Config.CloudMode)
            {
                Create("VirtualDirCleanerTask", System.DateTime.Now.Date.AddDays(1).AddMinutes(40), TaskType.VirtualDirCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;
            }

            Create("DownloadDirCleanerTask", System.DateTime.Now.Date.AddDays(1).AddMinutes(50), TaskType.DownloadDirCleanerTask, new Map<string, object>()).ScheduleInterval.Days = 1;

            // The backup task is seeded only in cloud mode and repeats yearly, with IgnoreMissed
            // set to false.
            if (Core.App.Config.CloudMode)
            {
                Random random = new Random();
                // random.Next(1, 11) gives 1 to 10 days ahead and random.Next(42, 60) gives minute
                // 42 to 59. Example: 3 and 45 give 00:45 three days from today. The random start
                // applies only when the task is first inserted.
                ITask dbrecordsbackup = Create("DBRecordsBackupTask", System.DateTime.Now.Date.AddDays(random.Next(1, 11)).AddMinutes(random.Next(42, 60)), TaskType.DBRecordsBackupTask, new Map<string, object>());
                dbrecordsbackup.ScheduleInterval.Years = 1;
                dbrecordsbackup.IgnoreMissed = false;
            }

            if (Core.App.Config.CloudMode)
            {
                Create("UserDeviceStatUpdateTask", System.DateTime.Now.Date.AddDays(1).AddHours(1).AddMinutes(15), TaskType.UserDeviceStatUpdateTask, new Map<string, object>()).ScheduleInterval.Days = 1;
                Create("StatUpdateTask", System.DateTime.Now.Date.AddDays(1).AddHours(1).AddMinutes(20), TaskType.StatUpdateTask, new Map<string, object>()).ScheduleInterval.Days = 1;
                Create("RefreshCurrentUsageTask", System.DateTime.Now, TaskType.RefreshCurrentUsageTask, new Map<string, object>()).ScheduleInterval.Hours = 1;
            }

        }
        /// <summary>
        /// Deletes one task by its _id and returns the server's affected-document count. A null
        /// task returns 0 without contacting the database.
        /// </summary>
        public long Delete(ITask task)
        {
            if (task == null)
            {
                return 0;
            }

            // Deletion matches on the task's _id only, not its name.
            IMongoQuery query = Query.EQ("_id", task.Oid.ToBoid());
            MongoDatabase mdb = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

            // The acknowledged write lets result.Ok detect failure, which is logged and then
            // thrown as a MongoException.
            WriteConcernResult result = collection.Remove(query, WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Log.Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            Log.Logger.General().Info(null, "scheduler task '{0}' deleted", task.Name);

            // Normally 1, or 0 when the document was already gone.
            return result.DocumentsAffected;
        }

        #endregion ITaskFactory Members
        
        #endregion
    }
}
