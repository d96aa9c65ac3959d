/*
 * Stores and queries workflow records in a MongoDB collection, with one BSON document per workflow
 * holding a workflow id, a user and a device. Every query or write creates a new MongoDbClient,
 * builds its filter from the field names in Keys, and wraps each document it returns in the
 * private EbxWorkflow class, whose properties read and write that document's fields through its
 * DBBson base. A workflow's progress is carried in its status string: creation sets Ready, and the
 * queries split records into Complete ones to handle, paused or suspended ones, and not-Complete
 * active ones. Logout-event workflows are left out of each of those groups and have their own
 * lookup and removal. Records can be marked with a marked_as_deleted timestamp and listed through
 * GetAllMarkedToDelete, or removed outright by the Delete overloads and DeleteLogout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class EbxWorkflowFactory : IEbxWorkflowFactory
    {
        /// <summary>
        /// Document field names shared by the property accessors and every query, so renaming one
        /// changes both what is read and what is matched.
        /// </summary>
        struct Keys
        {
            internal const string WORKFLOW_ID = "id";
            internal const string USER_ID = "user_id";
            internal const string DEVICE_ID = "device_id";
            internal const string TYPE = "type";
            internal const string PROJECT = "project";
            internal const string SUBPROJECT = "subproject";
            internal const string PRINT_JOB_ID = "print_job_id";
            internal const string STATUS = "status";
            internal const string MARKED_AS_DELETED = "marked_as_deleted";
            internal const string CREATED = "created";
        }

        /// <summary>
        /// Name of the collection every method reads and writes; it is also handed to the DBBson
        /// base of each wrapper.
        /// </summary>
        static readonly string CollectionName = "ebx_workflow";
        /// <summary>
        /// Wraps one fetched or newly built document; each getter calls the base helper on every
        /// access instead of keeping its own copy of the value.
        /// </summary>
        private sealed class EbxWorkflow : DBBson, IEbxWorkflow
        {
            internal EbxWorkflow(BsonDocument wfBson)
                : base(wfBson, CollectionName)
            {
            }

            /// <summary>
            /// Workflow id, user, device and type have no setters here: they are written once in
            /// CreateWorkflow and are the fields the queries match on.
            /// </summary>
            public int WorkflowId { get { return GetAsInt(Keys.WORKFLOW_ID); } }


            public OID UserId { get { return GetAsOID(Keys.USER_ID); } }

            public OID DeviceId { get { return GetAsOID(Keys.DEVICE_ID); } }

            /// <summary>
            /// Type is stored as the WorkflowType string written by CreateWorkflow and parsed back
            /// on each read.
            /// </summary>
            public WorkflowType Type { get { return WorkflowType.Parse(GetAsString(Keys.TYPE)); } }

            public string Project
            {
                get { return GetAsString(Keys.PROJECT); }
                set { SetString(Keys.PROJECT, value); }
            }

            public string Subproject
            {
                get { return GetAsString(Keys.SUBPROJECT); }
                set { SetString(Keys.SUBPROJECT, value); }
            }

            public string PrintJobId
            {
                get { return GetAsString(Keys.PRINT_JOB_ID); }
                set { SetString(Keys.PRINT_JOB_ID, value); }
            }

            public WorkflowEventNameType Status
            {
                // Unknown or missing status strings fall back to Ready rather than
                // throwing, so a corrupt status reads as a freshly started workflow.
                get { return EnumUtil.Parse(GetAsString(Keys.STATUS), WorkflowEventNameType.Ready); }
                // Writes the enum name, the same text the queries build with ToString, so a status
                // set here is matched by the Complete, Pause and Suspend filters.
                set { SetString(Keys.STATUS, value.ToString()); }
            }

            public DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
                set { SetDateTime(Keys.CREATED, value); }
            }

            /// <summary>
            /// DateTime.MinValue stands for "not marked" instead of a stored null. Setting null
            /// writes MinValue, and reading MinValue gives null, so null round-trips as null. The
            /// active-job queries treat a null field or MinValue as unmarked, in line with this
            /// convention.
            /// </summary>
            public DateTime? MarkedAsDeleted
            {
                get
                {

                    var value = GetAsDateTime(Keys.MARKED_AS_DELETED);
                    if (value == DateTime.MinValue)
                    {
                        return null;
                    }
                    return value;
                }
                set
                {
                    if (value == null)
                    {
                        value = DateTime.MinValue;
                    }
                    SetDateTime(Keys.MARKED_AS_DELETED, value.Value);

                }
            }

        } // EbxWorkflow


        /// <summary>
        /// Returns null when nothing matches. No sort order is set, so if several documents match,
        /// this code does not fix which one is returned.
        /// </summary>
        IEbxWorkflow FindOne(IMongoQuery query)
        {
            var bson = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .FindOneAs<BsonDocument>(query);

            return (bson == null) ? null : new EbxWorkflow(bson);
        }

        /// <summary>
        /// The cursor is sorted by creation time before anything is enumerated; the Select is lazy,
        /// so the database is queried only when the caller iterates the result.
        /// </summary>
        IEnumerable<IEbxWorkflow> FindAll(IMongoQuery query)
        {
            var collection = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName);

            var bsons = collection.FindAs<BsonDocument>(query);
            bsons.SetSortOrder(SortBy.Ascending(Keys.CREATED));

            return bsons.Select(doc => new EbxWorkflow(doc));
        }

        /// <summary>
        /// Matches on workflow id, user and device together.
        /// </summary>
        public IEbxWorkflow GetWorkflow(IDevice device, IUser user, int workflowId)
        {
            return FindOne(Query.And(
                Query.EQ(Keys.WORKFLOW_ID, workflowId),
                Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid())));
        }

        /// <summary>
        /// Same lookup without the user, so a workflow with this id on the device is returned
        /// whoever owns it; GetWorkflows below returns every such match, oldest first.
        /// </summary>
        public IEbxWorkflow GetWorkflow(IDevice device, int workflowId)
        {
            return FindOne(Query.And(
                Query.EQ(Keys.WORKFLOW_ID, workflowId),
                Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid())));
        }

        public IEnumerable<IEbxWorkflow> GetWorkflows(IDevice device, int workflowId)
        {
            return FindAll(Query.And(
                Query.EQ(Keys.WORKFLOW_ID, workflowId),
                Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid())));
        }

        /// <summary>
        /// Finds the logout-event workflow for a user on a device; the other listing queries
        /// exclude this type, and DeleteLogout removes it.
        /// </summary>
        public IEbxWorkflow GetLogoutEventWorkflow(IDevice device, IUser user)
        {
            return FindOne(Query.And(
                Query.EQ(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid())));
        }

        public List<IEbxWorkflow> GetAllNotCompleted(IDevice device, IUser user)
        {
            var workflows = new List<IEbxWorkflow>();
            var collection = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName);

            // With a null user or device no query is sent and the empty list is returned.
            if ((user != null) && (device != null))
            {
                // "Not completed" means every non-logout workflow for this user and device whose
                // status is anything other than Complete. Deletion-marked
                // documents are not filtered out here, unlike in the active-job queries.
                var bsons = collection.FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                        Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid()),
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.NE(Keys.STATUS, WorkflowEventNameType.Complete.ToString())));
                // Ordered by workflow id here, whereas most other lists in this class are ordered
                // by creation time.
                bsons.SetSortOrder(SortBy.Ascending(Keys.WORKFLOW_ID));
                foreach (var bson in bsons)
                {
                    workflows.Add(new EbxWorkflow(bson));
                }
            }
            return workflows;
        }

        /// <summary>
        /// Every document in the collection, deletion-marked and logout ones included, oldest
        /// first.
        /// </summary>
        public List<IEbxWorkflow> GetAll()
        {
            var workflows = new List<IEbxWorkflow>();
            var bsons = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .FindAllAs<BsonDocument>();
            bsons.SetSortOrder(SortBy.Ascending(Keys.CREATED));

            foreach (var wfBson in bsons)
            {
                workflows.Add(new EbxWorkflow(wfBson));
            }

            return workflows;
        }

        public List<IEbxWorkflow> GetAllToHandle()
        {
            var workflows = new List<IEbxWorkflow>();
            // Picks up finished non-logout workflows, meaning status Complete,
            // across all users and devices.
            var bsons = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(
                    Query.And(
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.EQ(Keys.STATUS, WorkflowEventNameType.Complete.ToString()))
                        );
            // Sorting by device id keeps each device's completed workflows next to each other in
            // the list.
            bsons.SetSortOrder(SortBy.Ascending(Keys.DEVICE_ID));

            foreach (var wfBson in bsons)
            {
                workflows.Add(new EbxWorkflow(wfBson));
            }

            return workflows;
        }

        public List<IEbxWorkflow> GetAllMarkedToDelete()
        {
            var workflows = new List<IEbxWorkflow>();
            // Uses the ascending order of marked_as_deleted timestamps, so the oldest marks come
            // first. A document is left out of the results if its field is missing, null or
            // holds DateTime.MinValue, since all of these mean "not marked".
            var bsons = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(Query.And(
                    Query.NE(Keys.MARKED_AS_DELETED, BsonNull.Value),
                    Query.NE(Keys.MARKED_AS_DELETED, DateTime.MinValue)));

            bsons.SetSortOrder(SortBy.Ascending(Keys.MARKED_AS_DELETED));

            foreach (var wfBson in bsons)
            {
                workflows.Add(new EbxWorkflow(wfBson));
            }

            return workflows;
        }

        /// <summary>
        /// A job counts as active when it belongs to the user, is not a logout event, is not
        /// Complete, and has marked_as_deleted null, missing or MinValue; an equality match on null
        /// in MongoDB also matches a missing field. The count is computed by the server, and any
        /// count above zero returns true.
        /// </summary>
        public bool HasUserActiveJobs(IUser user)
        {
            var activeJobCount = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.NE(Keys.STATUS, WorkflowEventNameType.Complete.ToString()),
                        Query.Or(
                            Query.EQ(Keys.MARKED_AS_DELETED, BsonNull.Value),
                            Query.EQ(Keys.MARKED_AS_DELETED, DateTime.MinValue))
                        )
                    ).Count();

            return (activeJobCount > 0);
        }

        public bool HasUserActiveJobsOnOtherDevices(IDevice device, IUser user)
        {
            // Same active-job filter as HasUserActiveJobs with the given device excluded, so a
            // user whose only active jobs are on this device gets false.
            var count = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                        Query.NE(Keys.DEVICE_ID, device.Oid.ToBoid()),
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.NE(Keys.STATUS, WorkflowEventNameType.Complete.ToString()),
                        Query.Or(
                            Query.EQ(Keys.MARKED_AS_DELETED, BsonNull.Value),
                            Query.EQ(Keys.MARKED_AS_DELETED, DateTime.MinValue))
                        )
                    ).Count();
            return count > 0;
        }

        public List<IEbxWorkflow> GetActiveJobs(IUser user)
        {
            var workflows = new List<IEbxWorkflow>();
            // Same filter as HasUserActiveJobs, but returning the full records instead of a count.
            var bsons = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.NE(Keys.STATUS, WorkflowEventNameType.Complete.ToString()),
                        Query.Or(
                            Query.EQ(Keys.MARKED_AS_DELETED, BsonNull.Value),
                            Query.EQ(Keys.MARKED_AS_DELETED, DateTime.MinValue))
                        )
                    );

            bsons.SetSortOrder(SortBy.Ascending(Keys.CREATED));

            foreach (var wfBson in bsons)
            {
                workflows.Add(new EbxWorkflow(wfBson));
            }

            return workflows;
        }


        /// <summary>
        /// Unlike the active-job queries, this one does not check marked_as_deleted, so
        /// deletion-marked paused or suspended jobs are also returned.
        /// </summary>
        public List<IEbxWorkflow> GetPausedAndSupspendedJobsForDevice(IDevice device, IUser user)
        {
            var workflows = new List<IEbxWorkflow>();
            var bsons = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                        Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid()),
                        Query.NE(Keys.TYPE, WorkflowType.LogoutEvent.ToString()),
                        Query.Or(
                            Query.EQ(Keys.STATUS, WorkflowEventNameType.Pause.ToString()),
                            Query.EQ(Keys.STATUS, WorkflowEventNameType.Suspend.ToString()))
                        )
                    );

            bsons.SetSortOrder(SortBy.Ascending(Keys.CREATED));

            foreach (var wfBson in bsons)
            {
                workflows.Add(new EbxWorkflow(wfBson));
            }

            return workflows;
        }

        public IEbxWorkflow CreateWorkflow(IDevice device, IUser user, int workflowId, WorkflowType type)
        {
            // Stamps creation with the current UTC time; the other overload takes a
            // caller-supplied time.
            return CreateWorkflow(device, user, workflowId, type, DateTime.UtcNow);
        }

        public IEbxWorkflow CreateWorkflow(IDevice device, IUser user, int workflowId, WorkflowType type, DateTime createdDateTime)
        {
            var db = new MongoDbClient().GetDatabase();

            // RequestStart keeps the insert within one database request; the handle is disposed
            // when the block ends, including when the throw below leaves it.
            using (db.RequestStart())
            {
                var collection = db.GetCollection(CollectionName);
                BsonDocument wfBson = new BsonDocument();
                wfBson[Keys.WORKFLOW_ID] = workflowId;
                wfBson[Keys.USER_ID] = user.Oid.ToBoid();
                // These two extra fields store the user's name and the device's unique identifier
                // next to the ids; nothing in this class reads them back.
                wfBson["user_id_hrn"] = user.Name;
                wfBson[Keys.DEVICE_ID] = device.Oid.ToBoid();
                wfBson["device_id_hrn"] = device.UniqueIdentifier;
                wfBson[Keys.TYPE] = type.ToString();
                // Every new workflow starts as Ready, the same value the Status
                // getter falls back to.
                wfBson[Keys.STATUS] = WorkflowEventNameType.Ready.ToString();
                wfBson[Keys.CREATED] = createdDateTime;

                // Acknowledged write concern makes the server report the outcome, so result.Ok
                // reflects whether the insert took place.
                var result = collection.Insert(wfBson, WriteConcern.Acknowledged);

                if (!result.Ok)
                {
                    Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
                    // A failed insert is logged and then thrown as a MongoException, so callers
                    // never receive a workflow for an insert that did not succeed.
                    throw new MongoException(result.ErrorMessage);
                }
                else
                {
                    Log.Logger.General().Info(device.UniqueIdentifier, string.Format("'{0}' workflow (id {1}) for user '{2}' created", type.ToString(), workflowId, user.Name));
                }

                // Wraps the same document object that was inserted instead of reading it back from
                // the database.
                return new EbxWorkflow(wfBson);
            }
        } // CreateWorkflow

        /// <summary>
        /// Removes by workflow id and device only, so every record with that id on the device is
        /// deleted, whichever user it belongs to; GetWorkflows lists those records. Because a
        /// failed result throws, the return value is true whenever the method returns.
        /// </summary>
        public bool Delete(IEbxWorkflow workflow, string reason)
        {
            var id = workflow.WorkflowId;
            var result = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Remove(Query.And(
                    Query.EQ(Keys.WORKFLOW_ID, id),
                    Query.EQ(Keys.DEVICE_ID, workflow.DeviceId.ToBoid())
                ), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else
            {
                Log.Logger.General().Info(null, String.Format("Workflow deleted {0} Reason: {1}", id, reason));
            }
            return result.Ok;
        }


        /// <summary>
        /// The ids are first looked up with only the workflow id field projected, solely to name
        /// them in the log, and then the same id list is removed in a second call. The logged count
        /// is the number of ids passed in, while the returned value is the number the server
        /// reports removed; an empty list matches nothing and returns 0.
        /// </summary>
        public long Delete(List<OID> oids, string reason)
        {

            var collection = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName);

            var workflowIds = new List<string>();
            foreach (var wf in collection.FindAs<BsonDocument>(Query.In("_id",
                new BsonArray(oids))).SetFields(Fields.Include(Keys.WORKFLOW_ID)))
            {
                // Documents lacking the workflow id field are still removed, but they are not
                // named in the log.
                if (wf.Contains(Keys.WORKFLOW_ID))
                {
                    workflowIds.Add(wf[Keys.WORKFLOW_ID].ToString());
                }
            }
            var result = collection
                .Remove(Query.In("_id",
                new BsonArray(oids)), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else
            {
                Log.Logger.General().Info(null, String.Format("{0} workflows deleted: '{1}' Reason: {2}", oids.Count, string.Join("', '", workflowIds.ToArray()), reason));
            }
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Removes the user's logout-event workflows on this device; finding none is not an error,
        /// and only a failed write throws.
        /// </summary>
        public void DeleteLogout(IDevice device, IUser user)
        {
            var collection = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName);

            var result = collection
                .Remove(Query.And(
                    Query.EQ(Keys.USER_ID, user.Oid.ToBoid()),
                    Query.EQ(Keys.DEVICE_ID, device.Oid.ToBoid()),
                    Query.EQ(Keys.TYPE, WorkflowType.LogoutEvent.ToString())
                ), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Log.Logger.General().Error(device.UniqueIdentifier, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else
            {
                Log.Logger.General().Info(device.UniqueIdentifier, string.Format("delete logout workflow for user '{0}'", user.Name));
            }
        }

    } // EbxWorkflowFactory
} // quaravan.DataBase.Mongo.DB
