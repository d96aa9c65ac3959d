/*
 * Creates, finds, lists, counts, updates and deletes print jobs stored as BSON documents in the
 * MongoDB "job" collection, and wraps each document in the nested Job class, which exposes it
 * through IJob. Every public method opens its own client and collection, builds a query with the
 * legacy Query builders and turns each matching document into a Job. Create and Duplicate run
 * under a shared lock and get their job ids from GenerateJobID. GenerateJobID keeps the last id in
 * a counter document inside the same collection, so listings such as GetAll leave that document
 * out. On a small-business host, InitSmallBusiness must register the current uid before any job is
 * created or duplicated.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace quaravan.DataBase.Mongo.DB
{

    /// <summary>
    /// Job repository over the "job" collection. It holds no per-instance state, so separate
    /// instances share only the static lock objects and whatever is stored in the database.
    /// </summary>
    public sealed class JobFactory : IJobFactory
    {
        /// <summary>
        /// Field name that marks the single counter document in the job collection. GenerateJobID
        /// reads and saves that document, and GetAll excludes any document that has this field, so
        /// the counter never appears as a job.
        /// </summary>
        private const string LAST_ID = "last_id";
        /// <summary>
        /// Name of the MongoDB collection that holds the job documents and the job id counter
        /// document. The nested Job class also passes it to its DBBson base.
        /// </summary>
        private static readonly string CollectionName = "job";

        #region finder

        /// <summary>
        /// Shared single-result lookup used by the Find methods. It returns the first document the
        /// server yields for the query, wrapped as a Job, or null when nothing matches. No sort
        /// order is applied, so when several documents match, the one returned is whichever comes
        /// first in the server's natural order.
        /// </summary>
        private IJob FindOne(IMongoQuery query)
        {
            MongoCollection col = 
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            
            BsonDocument bson = col.FindOneAs<BsonDocument>(query);
            if (bson != null)
            {
                return new Job(bson);
            }
            return null;
        }

        /// <summary>
        /// A null OID, or one whose IsNull flag is set, returns null without querying the database.
        /// Otherwise the OID is converted to a BSON ObjectId and matched against "_id".
        /// </summary>
        public IJob FindByOID(OID oid)
        {
            if (oid != null && !oid.IsNull)
            {
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }
            return null;
        }

        /// <summary>
        /// The job id is matched exactly and is case-sensitive. GenerateJobID checks each new id
        /// against the stored ones before using it, so ids written by Create and Duplicate are
        /// distinct.
        /// </summary>
        public IJob FindByJobId(string jobId)
        {
            return FindOne(Query.EQ(Job.Keys.JOB_ID, jobId));
        }

        /// <summary>
        /// Both conditions must hold: the job_id must match and the job must belong to the given
        /// user. The user must not be null, because its Oid is read directly.
        /// </summary>
        public IJob FindByUserAndJobId(IUser user, string jobId)
        {
            return FindOne(
                Query.And(
                    Query.EQ(Job.Keys.JOB_ID, jobId),
                    Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid())
                    )
                );
        }

        /// <summary>
        /// Finds a job still waiting for a popup for this user and/or client. Jobs whose popup type
        /// is Done or None are excluded. Each combination of present and absent user, client
        /// name and IP address gets its own query. An absent part is left out of the filter rather
        /// than matched as empty. When all three are missing the method returns null.
        /// </summary>
        public IJob FindOneForPopup(IUser user, string client, string ipAddress)
        {
            // Client names are compared in upper case, which matches Create, where the sending
            // host is upper-cased before it is stored. For a job that is not hidden, Create also
            // prefixes the stored client with two backslashes. The IP-address clauses build that
            // same "\\" form. When both a client and an IP are given, either stored form is
            // accepted through the Or clause.
            if (user != null && !String.IsNullOrEmpty(client) && !String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid()),
                        Query.Or(
                            Query.EQ(Job.Keys.CLIENT, client.ToUpper()),
                            Query.EQ(Job.Keys.CLIENT, @"\\" + ipAddress)
                        ),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user != null && !String.IsNullOrEmpty(client) && String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid()),
                        Query.EQ(Job.Keys.CLIENT, client.ToUpper()),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user != null && String.IsNullOrEmpty(client) && !String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid()),
                        Query.EQ(Job.Keys.CLIENT, @"\\" + ipAddress),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user != null && String.IsNullOrEmpty(client) && String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid()),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user == null && !String.IsNullOrEmpty(client) && !String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.Or(
                            Query.EQ(Job.Keys.CLIENT, client.ToUpper()),
                            Query.EQ(Job.Keys.CLIENT, @"\\" + ipAddress)
                        ),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user == null && !String.IsNullOrEmpty(client) && String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.CLIENT, client.ToUpper()),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }
            else if (user == null && String.IsNullOrEmpty(client) && !String.IsNullOrEmpty(ipAddress))
            {
                return FindOne(
                    Query.And(
                        Query.EQ(Job.Keys.CLIENT, @"\\" + ipAddress),
                        Query.NotIn(
                            Job.Keys.POPUP_TYPE,
                            new BsonValue[] { PopupType.Done.ToString(), PopupType.None.ToString() }
                        )
                    )
                );
            }

            // This point is reached only when the user is null and both the client and the IP
            // address are null or empty, so no filter could narrow the search.
            return null;
        }

        /// <summary>
        /// Returns the oldest job, by created time, in the given queue whose SNMP accounting status
        /// is Received. Returns null when there is none. The queue OID must not be null, because
        /// ToBoid is called on it.
        /// </summary>
        public IJob FindOneForSnmpAccounting(OID queueOid)
        {
            List<IJob> jobs = new List<IJob>();
            IMongoQuery query =
                Query.And(
                    Query.EQ(Job.Keys.QUEUE_ID, queueOid.ToBoid()),
                    Query.EQ(Job.Keys.SNMP_ACCOUNTING_STATUS, SnmpAccountingStatus.Received.ToString())
                );
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(query);
            // The sort is ascending by creation time, and with the limit of one this yields the
            // oldest matching job. The list exists only to collect the zero or one result from the
            // cursor.
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                jobs.Add(new Job(doc));
            }
            if (jobs.Count > 0)
            {
                return jobs[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matches an EwbSinglePrint job by its print workflow id for a device and user. Unlike
        /// GetEwbSinglePrintJobs, the user here is matched on the top-level user_id, not on
        /// print.print_user_oid. The Exists clause ensures that the print subdocument is present.
        /// </summary>
        public IJob FindByWorkflowId(IDevice device, IUser user, string workflowId)
        {
            return FindOne(
                Query.And(
                    Query.Exists(Job.Keys.PRINT),
                    Query.EQ(Job.Keys.PRINT + "." + Job.Keys.EWB_SINGLE_PRINT, true),
                    Query.EQ(Job.Keys.PRINT + "." + Job.Keys.WORKFLOW_ID, workflowId),
                    Query.EQ(Job.Keys.PRINT + "." + Job.Keys.DEVICE_ID, device.Oid.ToBoid()),
                    Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid())
                )
            );
        }

        /// <summary>
        /// Returns one page of the user's jobs, newest first. Only jobs whose hidden flag is true
        /// are excluded, so documents without a hidden field are included. A limit of zero or less
        /// leaves the page unbounded, and skip drops that many leading results.
        /// </summary>
        public List<IJob> FindAllForUser(IUser user, int skip, int limit)
        {
            List<IJob> jobs = new List<IJob>();

            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            // The combiner holds just this one And clause, and its CombinedQuery is what gets
            // passed to FindAs below.
            queryAndCombiner.Add(
                Query.And(
                    Query.EQ(Job.Keys.USER_ID, user.Oid.ToBoid()),
                    Query.Not(Query.EQ(Job.Keys.HIDDEN, true))
                )
            );

            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    queryAndCombiner.CombinedQuery
                );

            var sortByBuilder = new SortByBuilder()
                    .Descending(Job.Keys.CREATED);
            cursor.SetSortOrder(sortByBuilder);

            // The skip is applied after sorting by created time in descending order. For example,
            // skip 20 with limit 10 returns the 21st to 30th newest jobs.
            cursor.Skip = skip;
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }

            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Same filter as FindOneForSnmpAccounting without the limit of one. It returns every job
        /// in the queue with Received accounting status, oldest first, or an empty list.
        /// </summary>
        public List<IJob> GetAllForSnmpAccounting(OID queueOid)
        {
            List<IJob> jobs = new List<IJob>();
            IMongoQuery query =
                Query.And(
                    Query.EQ(Job.Keys.QUEUE_ID, queueOid.ToBoid()),
                    Query.EQ(Job.Keys.SNMP_ACCOUNTING_STATUS, SnmpAccountingStatus.Received.ToString())
                );
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.CREATED));
            foreach (BsonDocument doc in cursor)
            {
                jobs.Add(new Job(doc));
            }
            return jobs;
        }

        /// <summary>
        /// Loads every real job, sorted by job id string. The NotExists filter skips the counter
        /// document written by GenerateJobID. This is the only filter, so hidden jobs and jobs with
        /// print objects are included.
        /// </summary>
        public List<IJob> GetAll()
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(Query.NotExists(LAST_ID));
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.JOB_ID));
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Loads the jobs whose _id is in the given list, sorted by job id. OIDs without a matching
        /// document are simply absent from the result, and an empty list yields an empty result.
        /// </summary>
        public List<IJob> GetAllForOIDs(List<OID> oids)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor cursor =
            col.FindAs<BsonDocument>(
            Query.In("_id", new BsonArray(oids)));
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.JOB_ID));
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Loads all jobs owned by any of the given users, matched on the top-level user_id and
        /// sorted by job id. Hidden jobs and printed jobs are not filtered out.
        /// </summary>
        public List<IJob> GetAllForUsers(List<OID> userOids)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor cursor =
            col.FindAs<BsonDocument>(
            Query.In(Job.Keys.USER_ID, new BsonArray(userOids)));
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.JOB_ID));
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Returns every job in the queue in the server's natural order, with no sort. It includes
        /// hidden jobs and jobs that already carry a print object.
        /// </summary>
        public List<IJob> GetAllForQueue(IQueue queue)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()));
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Lists one page of a user's jobs across several queues for the device job list. The page
        /// covers only jobs that are not hidden and that have no print object yet. The flags add
        /// optional filters, and sortOrder picks the sort key and direction.
        /// </summary>
        public List<IJob> GetAllForUserAndQueues(OID userId, List<OID> queueIds, int skip, int limit, bool hideColor, bool hidePrivate, bool popupMandatory, EwbJoblistSort sortOrder)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            // NE matches documents where hidden is false or missing, so jobs created without the
            // flag are listed.
            queryAndCombiner.Add(Query.NE(Job.Keys.HIDDEN, true));
            queryAndCombiner.Add(Query.EQ(Job.Keys.USER_ID, userId.ToBoid()));
            queryAndCombiner.Add(
                Query.In(Job.Keys.QUEUE_ID, new BsonArray(queueIds))
            );

            // When a popup is mandatory, only jobs that need no further popup input (Done or
            // None) may be listed.
            if (popupMandatory)
            {
                queryAndCombiner.Add(
                    Query.In(
                        Job.Keys.POPUP_TYPE,
                        new BsonValue[] 
                        {
                            PopupType.Done.ToString(),
                            PopupType.None.ToString()
                        }
                    )
                );
            }
            if (hideColor)
            {
                queryAndCombiner.Add(Query.EQ(Job.Keys.COLOR, false));
            }
            if (hidePrivate)
            {
                queryAndCombiner.Add(Query.NE(Job.Keys.TEAMPRINT_PRIVATE, true));
            }
            // Accepts jobs whose print field is missing and also those where it is explicitly
            // null. Create writes an explicit null, and RemovePrintObject removes the field, so
            // both forms mean that no print is in progress.
            queryAndCombiner.Add(
                    Query.Or(
                        Query.NotExists(Job.Keys.PRINT),
                        Query.EQ(Job.Keys.PRINT, BsonNull.Value)
                    )
                );

            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    queryAndCombiner.CombinedQuery
                );
            cursor.SetSkip(skip);
            // Name sorts use "doc_name_sort", the lower-cased copy written by Create, so the order
            // ignores case. Jobs created without a document name have no such field. Any enum
            // value not listed falls back to newest first, the same as DateTimeDesc.
            if (sortOrder == EwbJoblistSort.DocumentNameAsc)
            {
                cursor.SetSortOrder(SortBy.Ascending("doc_name_sort"));
            }
            else if (sortOrder == EwbJoblistSort.DocumentNameDesc)
            {
                cursor.SetSortOrder(SortBy.Descending("doc_name_sort"));
            }
            else if (sortOrder == EwbJoblistSort.DateTimeAsc)
            {
                cursor.SetSortOrder(SortBy.Ascending(Job.Keys.CREATED));
            }
            else if (sortOrder == EwbJoblistSort.DateTimeDesc)
            {
                cursor.SetSortOrder(SortBy.Descending(Job.Keys.CREATED));
            }
            else
            {
                cursor.SetSortOrder(SortBy.Descending(Job.Keys.CREATED));
            }
            // A limit of zero or less is not applied, so every job after the skip is returned.
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Identical to GetAllForUserAndQueues except that it has no hidden filter. Hidden jobs are
        /// listed too, while the popup, color, private and no-print filters still apply.
        /// </summary>
        public List<IJob> GetAllForUserAndQueuesWithHidden(OID userId, List<OID> queueIds, int skip, int limit, bool hideColor, bool hidePrivate, bool popupMandatory, EwbJoblistSort sortOrder)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            queryAndCombiner.Add(Query.EQ(Job.Keys.USER_ID, userId.ToBoid()));
            queryAndCombiner.Add(
                Query.In(Job.Keys.QUEUE_ID, new BsonArray(queueIds))
            );

            if (popupMandatory)
            {
                queryAndCombiner.Add(
                    Query.In(
                        Job.Keys.POPUP_TYPE,
                        new BsonValue[] 
                        {
                            PopupType.Done.ToString(),
                            PopupType.None.ToString()
                        }
                    )
                );
            }
            if (hideColor)
            {
                queryAndCombiner.Add(Query.EQ(Job.Keys.COLOR, false));
            }
            if (hidePrivate)
            {
                queryAndCombiner.Add(Query.NE(Job.Keys.TEAMPRINT_PRIVATE, true));
            }
            queryAndCombiner.Add(
                    Query.Or(
                        Query.NotExists(Job.Keys.PRINT),
                        Query.EQ(Job.Keys.PRINT, BsonNull.Value)
                    )
                );

            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    queryAndCombiner.CombinedQuery
                );
            cursor.SetSkip(skip);
            if (sortOrder == EwbJoblistSort.DocumentNameAsc)
            {
                cursor.SetSortOrder(SortBy.Ascending("doc_name_sort"));
            }
            else if (sortOrder == EwbJoblistSort.DocumentNameDesc)
            {
                cursor.SetSortOrder(SortBy.Descending("doc_name_sort"));
            }
            else if (sortOrder == EwbJoblistSort.DateTimeAsc)
            {
                cursor.SetSortOrder(SortBy.Ascending(Job.Keys.CREATED));
            }
            else if (sortOrder == EwbJoblistSort.DateTimeDesc)
            {
                cursor.SetSortOrder(SortBy.Descending(Job.Keys.CREATED));
            }
            else
            {
                cursor.SetSortOrder(SortBy.Descending(Job.Keys.CREATED));
            }
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }
            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Counts the jobs in a queue that are not hidden. When includePrinted is false, it also
        /// drops jobs whose print status is Printed. NE still counts jobs that have no print object
        /// at all.
        /// </summary>
        public long GetCountForQueue(OID queueOid, bool includePrinted)
        {
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            if (includePrinted)
            {
                return col.FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Job.Keys.QUEUE_ID, queueOid.ToBoid()),
                        Query.NE(Job.Keys.HIDDEN, true)
                    )).Count();
            }
            else
            {
                // Because NE also matches documents that lack the field, the count covers jobs
                // with no print, a null print, or a print status other than Printed.
                return col.FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Job.Keys.QUEUE_ID, queueOid.ToBoid()),
                        Query.NE(Job.Keys.HIDDEN, true),
                        Query.NE(Job.Keys.PRINT + "." + Job.Keys.STATUS, PrintJobStatus.Printed.ToString())
                    )).Count();
            }
        }

        /// <summary>
        /// Returns the EwbSinglePrint jobs queued on a device for a user, matched on
        /// print.print_user_oid. Both device and user must be non-null.
        /// </summary>
        public List<IJob> GetEwbSinglePrintJobs(IDevice device, IUser user)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    Query.And(
                        Query.Exists(Job.Keys.PRINT),
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.EWB_SINGLE_PRINT, true),
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.DEVICE_ID, device.Oid.ToBoid()),
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.PRINT_USER_OID, user.Oid.ToBoid())
                    )
                );

            // Ascending queue position puts the next job to print at index zero.
            // GetNextForEwbSinglePrint relies on this, and GetAllEwbSinglePrintJobs keeps the same
            // order within each group.
            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.PRINT + "." + Job.Keys.QUEUE_POS));

            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            return jobs;
        }

        /// <summary>
        /// Groups all EwbSinglePrint jobs by the pair of device id and print user id, both as
        /// strings. Each list keeps ascending queue position order because the cursor is sorted
        /// before grouping. Any job that matches has a print document with ewb_single_print true,
        /// so PrintOrNull is not null here.
        /// </summary>
        public Dictionary<Tuple<string, string>, List<IJob>> GetAllEwbSinglePrintJobs()
        {
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    Query.And(
                        Query.Exists(Job.Keys.PRINT),
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.EWB_SINGLE_PRINT, true)
                    )
                );

            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.PRINT + "." + Job.Keys.QUEUE_POS));

            var singlePrintJobs = new Dictionary<Tuple<string, string>, List<IJob>>();
            foreach (BsonDocument bson in cursor)
            {
                IJob job = new Job(bson);

                // Tuple equality compares the two strings by value, so jobs for the same device
                // and user land in one list even though each tuple is a new instance.
                var deviceAndUser = Tuple.Create(job.PrintOrNull.DeviceID.ToString(), job.PrintOrNull.PrintUserOid.ToString());

                if (singlePrintJobs.ContainsKey(deviceAndUser))
                {
                    singlePrintJobs[deviceAndUser].Add(job);
                }
                else
                {
                    singlePrintJobs.Add(deviceAndUser, new List<IJob> { job });
                }
            }
            return singlePrintJobs;
        }

        /// <summary>
        /// Same as GetAllEwbSinglePrintJobs but limited to one print user, so the jobs are grouped
        /// by device id string alone. Each device's list is ordered by ascending queue position.
        /// </summary>
        public Dictionary<string, List<IJob>> GetAllEwbSinglePrintJobsForUser(IUser user)
        {
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.PRINT_USER_OID, user.Oid.ToBoid()),
                        Query.Exists(Job.Keys.PRINT),
                        Query.EQ(Job.Keys.PRINT + "." + Job.Keys.EWB_SINGLE_PRINT, true)
                    )
                );

            cursor.SetSortOrder(SortBy.Ascending(Job.Keys.PRINT + "." + Job.Keys.QUEUE_POS));

            var singlePrintJobs = new Dictionary<string, List<IJob>>();
            foreach (BsonDocument bson in cursor)
            {
                IJob job = new Job(bson);

                var deviceId = job.PrintOrNull.DeviceID.ToString();

                if (singlePrintJobs.ContainsKey(deviceId))
                {
                    singlePrintJobs[deviceId].Add(job);
                }
                else
                {
                    singlePrintJobs.Add(deviceId, new List<IJob> { job });
                }
            }
            return singlePrintJobs;
        }

        /// <summary>
        /// Clears a user's EwbSinglePrint queue on a device. Jobs marked Keep are deleted. Other
        /// jobs only lose their print object, which returns them to the normal job list. When the
        /// configured sleep is positive, the first job is handled on a background thread after that
        /// delay, and the rest are handled at once. The method returns without waiting for that
        /// thread.
        /// </summary>
        public void ResetEwbSinglePrint(IDevice device, IUser user, string reason)
        {
            List<IJob> jobs = GetEwbSinglePrintJobs(device, user);

            var first = true;
            // A sleep of zero or less disables the delayed path, and then every job is handled
            // synchronously in the loop.
            var sleep = Config.SinglePrintResetFirstJobSleep;

            foreach (IJob job in jobs)
            {
                if (job.PrintOrNull != null && job.PrintOrNull.EwbSinglePrint)
                {
                    // Keep jobs are deleted outright, together with their preview and
                    // popup-unknown-user entries, through Delete(IJob).
                    if (job.PrintOrNull.Keep)
                    {
                        // Only the first job that reaches this check gets a thread, because first
                        // is cleared here. The non-keep branch checks the same flag, so the loop
                        // starts at most one thread in total.
                        if (first && sleep > 0)
                        {
                            first = false;
                            var worker = new System.Threading.Thread(() =>
                            {
                                try
                                {
                                    // After the delay the job is read again by OID. If it has
                                    // disappeared in the meantime, nothing is done. Exceptions are
                                    // logged against the device and do not propagate.
                                    System.Threading.Thread.Sleep(sleep);
                                    // check for null because the job is maybe already deleted by the popup
                                    var jobCheck = this.FindByOID(job.Oid);
                                    if (jobCheck != null)
                                    {
                                        Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint. Removing EwbSinglePrint job for " + user.Name + " with keep. JobID: " + jobCheck.JobId + " Reason: " + reason + " (FirstJob->Sleep=" + sleep + ")");
                                        this.Delete(jobCheck);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.General().Error(device.UniqueIdentifier, ex);
                                }
                            })
                            {
                                Name = SmallBusiness.GetNameForThread()
                            };
                            worker.Start();
                        }
                        else
                        {
                            Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint. Removing EwbSinglePrint job for " + user.Name + " with keep. JobID: " + job.JobId + " Reason: " + reason);
                            this.Delete(job);
                        }
                    }
                    else                         //remove print object when not printed successfully or job in popup
                    {                        
                        // Same delayed handling as the keep branch, but the outcome depends on the
                        // job's print status at the moment the thread wakes up.
                        if (first && sleep > 0)
                        {
                            first = false;
                            var worker = new System.Threading.Thread(() =>
                            {
                                try
                                {
                                    System.Threading.Thread.Sleep(sleep);
                                    // check for null because the job is maybe already deleted by the popup
                                    var jobCheck = this.FindByOID(job.Oid);
                                    if (jobCheck != null)
                                    {
                                        // If the reloaded job's print status has left Queued, the
                                        // whole job is deleted. If it is still Queued, or has no
                                        // print object, only the print object is removed, and that
                                        // removal goes through the original job instance captured
                                        // by the loop.
                                        if (jobCheck.PrintOrNull != null && jobCheck.PrintOrNull.Status != PrintJobStatus.Queued)
                                        {
                                            Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint. Removing EwbSinglePrint job for " + user.Name + ". JobID: " + jobCheck.JobId + " Reason: " + reason + " (FirstJob->Sleep=" + sleep + ")");
                                            this.Delete(jobCheck);

                                        }
                                        else
                                        {
                                            Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint. Removing print object for " + user.Name + " from EwbSinglePrint job. JobID: " + job.JobId + " Reason: " + reason + " (FirstJob->Sleep = " + sleep + ")");
                                            job.RemovePrintObject();
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Logger.General().Error(device.UniqueIdentifier, ex);
                                }
                            })
                            {
                                Name = SmallBusiness.GetNameForThread()
                            };
                            worker.Start();
                        }
                        else
                        {
                            // Synchronous path: the print object is dropped and the job itself
                            // stays in the collection.
                            Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint. Removing print object for " + user.Name + " from EwbSinglePrint job. JobID: " + job.JobId + " Reason: " + reason);
                            job.RemovePrintObject();
                        }
                    }
                }
            }
        }

        #endregion

        #region create

        /// <summary>
        /// Creates a job flagged as hidden. Its popup type comes from the user or from the MFP
        /// creator rule, and its client is stored without the backslash prefix.
        /// </summary>
        public IJob CreateHidden(
            IUser user,
            IQueue queue,
            PrintJobInfo jobInfo,
            CreatorType creator)
        {
            return Create(
                user,
                queue,
                jobInfo,
                true,
                creator,
                false);
        }

        /// <summary>
        /// Creates a visible job. ignorePopupType forces popup type None, which keeps the job out
        /// of FindOneForPopup results.
        /// </summary>
        public IJob Create(
            IUser user,
            IQueue queue,
            PrintJobInfo jobInfo,
            CreatorType creator,
            bool ignorePopupType)
        {
            return Create(
                user,
                queue,
                jobInfo,
                false,
                creator,
                ignorePopupType);
        }

        /// <summary>
        /// Process-wide lock used by Create and Duplicate when the host is not a small-business
        /// host. It serializes id generation and insertion within this process.
        /// </summary>
        private static readonly object createLock = new object();

        /// <summary>
        /// One lock object per small-business uid. Create and Duplicate look up the current uid
        /// here, so the entry must exist before either runs on a small-business host, or the
        /// dictionary indexer throws.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> createLockSmallBusiness = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Registers lock objects for small-business uids. With a uid, only that one is added.
        /// Without a uid, every entry in the startup info is added. TryAdd keeps any existing lock,
        /// so calling this more than once does not replace a lock that another thread may already
        /// hold.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if (uid != null)
            {
                createLockSmallBusiness.TryAdd(uid, new object());
            }
            else
            {
                foreach (var sb in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    createLockSmallBusiness.TryAdd(sb.Uid, new object());
                }
            }
        }

        /// <summary>
        /// Builds the job document from the user, the queue and the parsed print job info, assigns
        /// a new job id and inserts it. All of this runs under the per-host lock, so two creations
        /// in this process cannot read the same last id. Note that jobInfo is modified when the job
        /// has a single page.
        /// </summary>
        private IJob Create(
        IUser user,
        IQueue queue,
        PrintJobInfo jobInfo,
        bool hidden,
        CreatorType creator,
        bool ignorePopupType = false)
        {
            object createLock;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                createLock = createLockSmallBusiness[SmallBusiness.StaticUid];
            }
            else
            {
                createLock = JobFactory.createLock;
            }
            lock (createLock)
            {
                MongoDatabase db =
                                  new MongoDbClient()
                                  .GetDatabase();
                // RequestStart binds the operations inside the block to one connection of the
                // legacy driver. The id lookups in GenerateJobID and the insert that follows
                // therefore run on the same connection.
                using (db.RequestStart())
                {
                    BsonDocument bson = new BsonDocument();
                    bson[Job.Keys.USER_ID] = user.Oid.ToBoid();
                    bson[Job.Keys.USER_NAME] = user.Name;
                    // The lower-cased user name is stored beside the original for case-insensitive
                    // sorting in GetJobsForManagement. MultipleChangeUser and ChangeUser keep it
                    // in sync.
                    bson["user_name_sort"] = user.Name.ToLower();
                    bson[Job.Keys.CREATED] = DateTime.Now;
                    if (!string.IsNullOrEmpty(jobInfo.JobOwner))
                    {
                        bson[Job.Keys.OWNER] = jobInfo.JobOwner;
                        bson["owner_sort"] = jobInfo.JobOwner.ToLower();
                    }
                    if (!string.IsNullOrEmpty(jobInfo.DocumentName))
                    {
                        bson[Job.Keys.DOC_NAME] = jobInfo.DocumentName;
                        bson["doc_name_sort"] = jobInfo.DocumentName.ToLower();
                    }
                    bson[Job.Keys.WINSPOOLER_ID] = jobInfo.WinSpoolerID;
                    if (!String.IsNullOrEmpty(jobInfo.IppJobID))
                    {
                        bson[Job.Keys.IPP_JOB_ID] = jobInfo.IppJobID;
                    }
                    // Without a queue, the job gets a null BOID as its queue id and an empty queue
                    // name, so queue-based listings and counts will not match it.
                    if (queue == null)
                    {
                        bson[Job.Keys.QUEUE_ID] = BOID.Null.ToBoid();
                        bson["queue_id_hrn"] = String.Empty;
                    }
                    else
                    {
                        bson[Job.Keys.QUEUE_ID] = queue.Oid.ToBoid();
                        bson["queue_id_hrn"] = queue.Name;
                    }
                    bson[Job.Keys.SIZE] = jobInfo.Size;
                    bson[Job.Keys.PAGES] = jobInfo.Pages;
                    bson[Job.Keys.PAGES_BW] = jobInfo.PagesBw;
                    bson[Job.Keys.PAGES_COLOR] = jobInfo.PagesColor;
                    // The conversion times are stored only when they are non-zero, so a missing
                    // field later reads back through GetAsLong.
                    if (jobInfo.PdfConvertionTime != 0)
                        bson[Job.Keys.PDF_CONVERTION_TIME] = jobInfo.PdfConvertionTime;
                    if (jobInfo.PdfConvertionTimeServer != 0)
                        bson[Job.Keys.PDF_CONVERTION_TIME_SERVER] = jobInfo.PdfConvertionTimeServer;

                    if (!String.IsNullOrEmpty(jobInfo.ClientId))
                        bson[Job.Keys.CLIENT_ID] = jobInfo.ClientId;

                    // One page in total, or one black-and-white plus color page, cannot be duplex.
                    // The caller's jobInfo is changed, and clearing Pjl.Duplex makes the duplex
                    // mode below fall into the empty case and be stored as None.
                    if (jobInfo.Pages == 1 || (jobInfo.PagesBw + jobInfo.PagesColor) == 1)
                    {
                        jobInfo.IsDuplex = false;
                        jobInfo.Pjl.Duplex = null;
                    }
                    // Copies default to one. A PJL copies value that is not a number, or is below
                    // one, is stored as one. For example, "abc" parses to 0 and becomes 1, while
                    // "3" is stored as 3.
                    bson[Job.Keys.COPIES] = 1;
                    if (!string.IsNullOrEmpty(jobInfo.Pjl.Copies))
                    {
                        int copies = 0;
                        int.TryParse(jobInfo.Pjl.Copies, out copies);
                        if (copies < 1)
                        {   // sanity
                            copies = 1;
                        }
                        bson[Job.Keys.COPIES] = copies;
                    }

                    bson[Job.Keys.COLOR] = jobInfo.IsColor;
                    bson[Job.Keys.DUPLEX] = jobInfo.IsDuplex;
                    bson[Job.Keys.IS_IPP] = jobInfo.IsIpp;

                    if (!string.IsNullOrEmpty(jobInfo.Pjl.Project))
                    {
                        bson[Job.Keys.PROJECT_NAME] = jobInfo.Pjl.Project;
                    }

                    // Maps PJL duplex "0"/"1"/"2" together with page orientation and sheet
                    // orientation to a duplex mode. The mode is "off" whenever the sheet
                    // orientation is missing or the pair is not listed. For example, landscape
                    // (Orientation "1") with duplex "1" and sheet "1" gives DuplexCalendar, while
                    // portrait with duplex "1" and sheet "0" gives DuplexBook.
                    if (string.IsNullOrEmpty(jobInfo.Pjl.Duplex))
                        bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.None.ToString();
                    else if (jobInfo.Pjl.Duplex == "0" || jobInfo.Pjl.Duplex == "1" || jobInfo.Pjl.Duplex == "2")
                    {
                        // Only a sheet orientation of "0" or "1" that forms a listed pair with the
                        // duplex value gives a mode. For example, portrait with duplex "2" and
                        // sheet "1" gives Pamphlet, and landscape with duplex "0" and sheet "0"
                        // falls through to None.
                        if (!string.IsNullOrEmpty(jobInfo.Pjl.Duplex) && !string.IsNullOrEmpty(jobInfo.Pjl.SheetOrientation))
                        {
                            if (jobInfo.Pjl.Orientation == "1") //landscape
                            {
                                if (jobInfo.Pjl.Duplex == "0" && jobInfo.Pjl.SheetOrientation == "1")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.Simplex.ToString();
                                else if (jobInfo.Pjl.Duplex == "1" && jobInfo.Pjl.SheetOrientation == "1")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.DuplexCalendar.ToString();
                                else if (jobInfo.Pjl.Duplex == "2" && jobInfo.Pjl.SheetOrientation == "1")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.DuplexBook.ToString();
                                else if (jobInfo.Pjl.Duplex == "2" && jobInfo.Pjl.SheetOrientation == "0")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.Pamphlet.ToString();
                                else
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.None.ToString();
                            }
                            else
                            {
                                if (jobInfo.Pjl.Duplex == "0" && jobInfo.Pjl.SheetOrientation == "0")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.Simplex.ToString();
                                else if (jobInfo.Pjl.Duplex == "1" && jobInfo.Pjl.SheetOrientation == "0")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.DuplexBook.ToString();
                                else if (jobInfo.Pjl.Duplex == "2" && jobInfo.Pjl.SheetOrientation == "0")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.DuplexCalendar.ToString();
                                else if (jobInfo.Pjl.Duplex == "2" && jobInfo.Pjl.SheetOrientation == "1")
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.Pamphlet.ToString();
                                else
                                    bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.None.ToString();
                            }
                        }
                        else
                            bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.None.ToString();
                    }
                    else
                    {
                        // Duplex values other than "0", "1" or "2" are treated as a duplex mode
                        // name. A value that Enum.TryParse rejects is stored as None.
                        EbxDuplexMode duplexMode;
                        if (Enum.TryParse(jobInfo.Pjl.Duplex, out duplexMode))
                            bson[Job.Keys.DUPLEX_MODE] = duplexMode.ToString();
                        else
                            bson[Job.Keys.DUPLEX_MODE] = EbxDuplexMode.None.ToString();
                    }

                    bson[Job.Keys.RENDER_MODE] = jobInfo.Pjl.RenderMode;
                    // An Unknown paper format is replaced by the configured default, so the stored
                    // format field always names a concrete format.
                    if (jobInfo.Format == PaperFormat.Unknown)
                    {
                        bson[Job.Keys.FORMAT] = Config.DefaultPaperFormat.ToString();
                    }
                    else
                    {
                        bson[Job.Keys.FORMAT] = jobInfo.Format.ToString();
                    }
                    bson[Job.Keys.PAPER_LENGTH] = jobInfo.PaperLength;
                    bson[Job.Keys.PAPER_WIDTH] = jobInfo.PaperWidth;

                    // A visible job stores its client as "\\HOST", with the prefix added only when
                    // it is missing. A hidden job keeps the bare upper-cased host. For example,
                    // "pc01" becomes "\\PC01" for a visible job and "PC01" for a hidden one.
                    if (!string.IsNullOrEmpty(jobInfo.SendingHost))
                    {
                        string sendingHost = jobInfo.SendingHost.ToUpper();
                        if (hidden) bson[Job.Keys.CLIENT] = sendingHost;
                        else bson[Job.Keys.CLIENT] = sendingHost.StartsWith(@"\\") ? sendingHost : String.Format(@"\\{0}", sendingHost);
                    }
                    bson[Job.Keys.SUBMITTED] = jobInfo.SubmissionTime;
                    bson[Job.Keys.PJL] = jobInfo.Pjl.Language.ToString();
                    bson[Job.Keys.CREATOR] = creator.ToString();
                    if (!string.IsNullOrEmpty(jobInfo.Pjl.AppName))
                    {
                        bson[Job.Keys.APP_NAME] = jobInfo.Pjl.AppName;
                    }
                    bson[Job.Keys.PJL_HEADER_TYPE] = jobInfo.Pjl.PjlHeaderType.ToString();
                    // Jobs created by ESCL or Mopria, or with ignorePopupType set, get popup type
                    // None. All other jobs inherit the user's popup type, and FindOneForPopup
                    // offers a job only while that type is neither Done nor None.
                    if ((creator == CreatorType.ESCL || creator == CreatorType.Mopria) || ignorePopupType)  //force no popup for MFPs
                    {
                        bson[Job.Keys.POPUP_TYPE] = PopupType.None.ToString();
                    }
                    else
                    {
                        bson[Job.Keys.POPUP_TYPE] = user.PopupType.ToString();
                    }
                    // The hidden field is written only for hidden jobs. Visible jobs omit it, and
                    // the NE(hidden, true) filters elsewhere still match them.
                    if (hidden) bson[Job.Keys.HIDDEN] = hidden;
                    // The explicit null print marks the job as not yet printing. The job-list
                    // queries accept this form, and PrintOrNull returns null for it.
                    bson[Job.Keys.PRINT] = BsonNull.Value;

                    // The id must be generated on the same collection, inside the lock and the
                    // request, immediately before the insert. Otherwise another creation could
                    // read the same last id.
                    var col = db.GetCollection(CollectionName);

                    // set jobid
                    bson[Job.Keys.JOB_ID] = GenerateJobID(col);

                    // save job
                    var res = col.Insert(bson, WriteConcern.W1);
                    // A failed insert is logged and rethrown as MongoException. The counter
                    // document has already been saved with the new id by then, so that id is not
                    // reused.
                    if (!res.Ok)
                    {
                        Logger.General().Error(null, "Error: " + res.ErrorMessage);
                        throw new MongoException(res.ErrorMessage);
                    }
                    IJob job = new Job(bson);
                    Logger.General().Info(job.JobId, "Job in DB created. username=" + job.UserName
                        + " queue=" + (queue == null ? "" : queue.Name)
                        + (job.WinspoolerId != 0 ? " winSpoolerId=" + job.WinspoolerId.ToString() : "")
                        + (!string.IsNullOrEmpty(job.IppJobId) ? " IppJobId=" + job.IppJobId : "")
                        + " popupType=" + job.PopupType.ToString() + " hidden=" + job.Hidden.ToString()
                        + " creator=" + job.Creator.ToString()
                    );
                    return job;
                }
            }
        }

        /// <summary>
        /// Produces job ids of eight characters: three for the date code, from year offset, month
        /// and day, each one symbol of Signs, followed by a five-character base-36 sequence number.
        /// </summary>
        private class JobIdGenerator
        {
            /// <summary>
            /// The 36 symbols act as the digits of base 36. The position of a character in this
            /// string is its digit value, and the same table encodes the date parts.
            /// </summary>
            private const string Signs =
                    "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            /// <summary>
            /// Continues the sequence when lastJobId is eight characters long and starts with
            /// today's date code, ignoring case. Otherwise the sequence restarts at "00001". For
            /// example, a last id of today's code plus "0000Z" gives today's code plus "00010",
            /// because Z is 35 and 36 is written "10" in base 36.
            /// </summary>
            public string GetNext(string lastJobId)
            {
                DateTime time = DateTime.Now;
                // The year offset from 2000 is reduced by 36 until it fits one symbol, so an
                // offset of 40 becomes 4. Months 1 to 12 and days 1 to 31 index the table
                // directly, so month 12 is 'C' and day 31 is 'V'.
                var year = time.Year - 2000;
                while (year >= Signs.Length)
                {
                    year = year - Signs.Length;
                }
                string curPartOfDate = Signs[year].ToString() + Signs[time.Month].ToString() + Signs[time.Day].ToString();

                int intID = 0;
                if (lastJobId != null && lastJobId.Length == 8
                    && lastJobId.ToUpper().StartsWith(curPartOfDate))
                { // ok
                    string lastNumber = lastJobId.Substring(3, 5);
                    intID = StrToInt(lastNumber);
                }
                intID = intID + 1;
                string newNumber = IntToStr(intID);
                // Five base-36 digits reach at most "ZZZZZ", which is 60466175. The next value has
                // six digits and wraps to "00001". Shorter results are left-padded with zeros, so
                // 37, written "11", becomes "00011".
                if (newNumber.Length >= 6)
                {   // overflow, start again
                    newNumber = "00001";
                }
                else
                {
                    while (newNumber.Length < 5)
                    {
                        newNumber = "0" + newNumber;
                    }
                }
                return curPartOfDate + newNumber;
            }

            /// <summary>
            /// Recursively converts a non-negative int to base 36, most significant digit first.
            /// For example, 37 has remainder 1 and quotient 1, which gives "1" + "1" = "11". Zero
            /// yields "0", and negative input throws FormatException.
            /// </summary>
            private string IntToStr(int value)
            {
                if (value >= 0)
                {
                    var usedBase = Signs.Length;
                    var mod = value % usedBase;
                    if (value == mod)
                        return Signs[mod].ToString();
                    else
                        return IntToStr((value - mod) / usedBase) + Signs[mod];
                }
                else
                {
                    throw new FormatException("negative value not supported: " + value + " given");
                }
            }

            /// <summary>
            /// Parses up to five base-36 characters, ignoring case, back into an int. Null input,
            /// or input longer than five characters, throws FormatException. The result for "00011"
            /// is 0+0+0+1*36+1 = 37.
            /// </summary>
            public int StrToInt(string value)
            {
                if (value == null || value.Length > 5)
                {
                    throw new FormatException("wrong value '" + (value == null ? "null" : value) + "' given");
                }
                else
                {
                    var usedBase = Signs.Length;
                    int intValue = 0;
                    var pos = value.Length;
                    var upperValue = value.ToUpper();
                    foreach (var nextChar in upperValue)
                    {
                        // pos starts at the string length and is decremented before use, so the
                        // first character is weighted by 36 to the power of length-1 and the last
                        // by 36 to the power 0.
                        intValue = intValue + Signs.IndexOf(nextChar) * ((int)Math.Pow(usedBase, --pos));
                    }
                    return intValue;
                }
            }
        }

        #endregion

        #region delete

        /// <summary>
        /// Deletes several jobs in one remove call and returns the number of documents the server
        /// reports as removed. Preview files and popup-unknown-user entries are removed for each
        /// job before the database call, so they are gone even if the remove then fails and throws.
        /// An empty list still issues a remove that matches nothing and logs "0 jobs deleted".
        /// </summary>
        public long Delete(List<IJob> jobs)
        {
            List<OID> oids = new List<OID>();
            List<string> jobIdList = new List<string>();
            var printpreviewpath = Application.PrintPreviewAbsoluteDir;
            foreach (IJob job in jobs)
            {
                oids.Add(job.Oid);
                jobIdList.Add(job.JobId);
                LocalPrintPreview.RemovePreview(printpreviewpath, job.JobId);
                UserFactory.DeleteForPopupUnknownUserStatic(job);
            }
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            // Acknowledged write concern makes the server report the result, so Ok and
            // DocumentsAffected reflect the actual removal.
            WriteConcernResult res =
                col.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!res.Ok)
            {
                Logger.General().Error(null, "Error: " + res.ErrorMessage);
                throw new MongoException(res.ErrorMessage);
            }
            Logger.General().Info(null,
                                  String.Format("{0} jobs deleted: '{1}'",
                                                oids.Count, String.Join("', '", jobIdList.ToArray())));
            return res.DocumentsAffected;
        }

        /// <summary>
        /// Deletes one job by _id and then removes its preview and popup-unknown-user entries. A
        /// failed remove throws before that cleanup runs. When it returns, the result is true,
        /// because a result that is not Ok has already thrown.
        /// </summary>
        public bool Delete(IJob job)
        {
            var printpreviewpath = Application.PrintPreviewAbsoluteDir;
            MongoCollection col = 
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            WriteConcernResult res =
                col.Remove(
                        Query.EQ("_id", job.Oid.ToBoid()),
                        WriteConcern.Acknowledged
                );
            if (!res.Ok)
            {
                Logger.General().Error(null, "Error: " + res.ErrorMessage);
                throw new MongoException(res.ErrorMessage);
            }
            LocalPrintPreview.RemovePreview(printpreviewpath, job.JobId);
            UserFactory.DeleteForPopupUnknownUserStatic(job);
            return res.Ok;
        }

        #endregion

        #region duplicate

        /// <summary>
        /// Inserts a copy of a job under a fresh _id and job id, with winspooler id reset to 0. It
        /// uses the same lock selection as Create, so id generation cannot race with concurrent
        /// creations in this process. Every other field is copied, including print, hidden and
        /// popup type.
        /// </summary>
        public IJob Duplicate(IJob dbJob)
        {
            // Same lock choice as Create: the per-uid lock on a small-business host, otherwise the
            // process-wide lock.
            object createLock = CloudManager.StartupInfo.IsSmallBusinessHost
                ? createLockSmallBusiness[SmallBusiness.StaticUid]
                : JobFactory.createLock;
            MongoDatabase db =
                  new MongoDbClient()
                  .GetDatabase();
            lock (createLock)
            using (db.RequestStart())
            {
                var col = db.GetCollection(CollectionName);

                // AsBson returns the job's live document, so without the deep clone the id changes
                // below would also alter the caller's job object.
                var bson = ((Job)dbJob)
                        .AsBson()
                        .DeepClone()
                        .AsBsonDocument; // we need a copy

                // With _id removed, the insert stores the copy as a new document with its own _id
                // instead of colliding with the original.
                bson.Remove("_id");
                // set jobid
                bson[Job.Keys.JOB_ID] = GenerateJobID(col);
                // set winspoolerid
                bson[Job.Keys.WINSPOOLER_ID] = 0;
                // save job
                var res = col.Insert(bson, WriteConcern.Acknowledged);
                // The returned Job wraps the inserted copy. The original dbJob is left unchanged.
                if (!res.Ok)
                {
                    Logger.General().Error(null, "Error: " + res.ErrorMessage);
                    throw new MongoException(res.ErrorMessage);
                }
                return new Job(bson);
            }
        }

        #endregion

        #region update

        /// <summary>
        /// generates job id with 3 letters datecode + 5 letters remaining jobs
        /// or start at beginning if day changes
        /// or if the generated id is already in the database
        /// </summary>
        private string GenerateJobID(MongoCollection col)
        {
            // curJobId stays empty until a free id is found, and that empty value is what keeps
            // the search loop below running.
            string curJobId = String.Empty;
            string jobId = String.Empty;

            // The counter document is the one that has a last_id field. When its value is a
            // string, that value seeds the next id.
            var state = col.FindOneAs<BsonDocument>(Query.Exists(LAST_ID));
            if (state != null && state.Contains(LAST_ID) && state[LAST_ID].IsString)
            {   // ok took last from state
                jobId = state[LAST_ID].AsString;
            }
            else
            {   // state size 0 or missing last_id = first convert
                // take last from database
                state = new BsonDocument();

                // Without a usable counter document, the seed comes from the document with the
                // highest _id, which is normally the newest inserted job. An empty collection
                // leaves the seed empty, and the generator then starts at "00001".
                MongoCursor<BsonDocument> cursor =
                    col.FindAllAs<BsonDocument>();
                cursor.SetSortOrder(SortBy.Descending("_id"));
                cursor.SetLimit(1);
                foreach (BsonDocument bson in cursor)
                {
                    jobId = new Job(bson).JobId;
                }
            }
            var generator = new JobIdGenerator();
            // Each candidate is checked against the stored job ids. If it is already taken, it
            // becomes the new seed, so the sequence steps forward until it reaches an unused id.
            while (curJobId == String.Empty)
            {
                var newJobId = generator.GetNext(jobId);

                if (col.FindOneAs<BsonDocument>(Query.EQ(Job.Keys.JOB_ID, newJobId)) == null)
                {   // ok not found in database"
                    curJobId = newJobId;
                }
                else
                {   // found in database => try again 
                    jobId = newJobId;
                }
            }
            // The chosen id is written back to the counter document, or to a freshly created one
            // on the fallback path. The next call then continues from this id without scanning the
            // jobs.
            state[LAST_ID] = curJobId;
            col.Save(state);
            return curJobId;
        }

        #endregion

        #region filter

        /// <summary>
        /// Lists one page of a queue's visible jobs for management. The page can be limited to
        /// certain users and can leave out printed jobs, and it is sorted by the chosen column.
        /// userFilter must not be null, because its Count is read directly. An empty filter means
        /// all users.
        /// </summary>
        public List<IJob> GetJobsForManagement(
            IQueue queue,
            int skip, 
            int limit, 
            string sort, 
            string sortBy,
            List<OID> userFilter,
            bool includePrinted)
        {

            string[] sortKeys;
            // Name columns sort by the lower-cased copy first and then by the original value as a
            // tie-breaker. Any unrecognized column falls back to submission time.
            switch (sortBy)
            {
                case "doc_name":
                    sortKeys = new string[] { "doc_name_sort", Job.Keys.DOC_NAME };
                    break;
                case "user_name":
                    sortKeys = new string[] { "user_name_sort", Job.Keys.USER_NAME };
                    break;
                case "pages":
                    sortKeys = new string[] { Job.Keys.PAGES };
                    break;
                default:
                    sortKeys = new string[] { Job.Keys.SUBMITTED };
                    break;
            }
            // Only the exact string "asc" sorts ascending. Any other value, including null, sorts
            // descending.
            var sortByBuilder = (sort == "asc"
                    ? new SortByBuilder().Ascending(sortKeys)
                    : new SortByBuilder().Descending(sortKeys));

            IMongoQuery query;
            // These four query shapes use the same filters as GetTotalCountForManagement, so the
            // total count matches the pages listed here.
            if (userFilter.Count > 0)
            {
                if (includePrinted)
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                    Query.In(Job.Keys.USER_ID, new BsonArray(userFilter)));
                }
                else
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                    Query.In(Job.Keys.USER_ID, new BsonArray(userFilter)),
                    Query.NE(Job.Keys.PRINT + "." + Job.Keys.STATUS, PrintJobStatus.Printed.ToString())                    
                    );
                }
                
            }
            else
            {
                if (includePrinted)
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()));
                }
                else
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                    Query.NE(Job.Keys.PRINT + "." + Job.Keys.STATUS, PrintJobStatus.Printed.ToString())
                    );
                    
                }
                
            }
            return GetJobsForQuery(query,
                                   sortByBuilder,
                                   skip, limit);
        }

        /// <summary>
        /// Runs a query with sort, skip and limit, and wraps each document as a Job. A null sort
        /// builder means newest submission first. The limit is set directly on the cursor, and
        /// MongoDB treats 0 there as no limit.
        /// </summary>
        private List<IJob> GetJobsForQuery(IMongoQuery query,
            SortByBuilder sortByBuilder,
            int skip, int limit)
        {
            List<IJob> jobs = new List<IJob>();
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(query);
            if (sortByBuilder == null)
            {
                cursor.SetSortOrder(SortBy.Descending(Job.Keys.SUBMITTED));
            }
            else
            {
                cursor.SetSortOrder(sortByBuilder);
            }
            cursor.Skip = skip;
            cursor.Limit = limit;
            foreach (BsonDocument doc in cursor)
            {
                jobs.Add(new Job(doc));
            }
            return jobs;
        }

        /// <summary>
        /// Fetch all oids to the given queue. Optionally with an user and queue oid filter.
        /// </summary>
        public List<OID> GetSelectedWithUserFilter(OID queueOid, List<OID> userFilter, List<OID> exceptOids)
        {
            // Collects the _id of every visible job in the queue, optionally limited to certain
            // users and excluding given ids. A null or empty filter list adds no clause.
            List<OID> oids = new List<OID>();

            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            queryAndCombiner.Add(Query.NE(Job.Keys.HIDDEN, true));
            queryAndCombiner.Add(Query.EQ(Job.Keys.QUEUE_ID, queueOid.ToBoid()));
            if (userFilter != null && userFilter.Count > 0)
            {
                queryAndCombiner.Add(Query.In(Job.Keys.USER_ID, new BsonArray(userFilter)));
            }
            if (exceptOids != null && exceptOids.Count > 0)
            {
                queryAndCombiner.Add(Query.NotIn("_id", new BsonArray(exceptOids)));
            }

            MongoCollection col = 
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    queryAndCombiner.CombinedQuery
                );
            foreach (BsonDocument doc in cursor)
            {
                // Each raw ObjectId is wrapped in a BOID, so callers receive OIDs they can pass
                // straight to GetAllForOIDs or MultipleUpdate.
                oids.Add(new BOID(doc["_id"].AsObjectId));
            }
            return oids;
        }

        /// <summary>
        /// Counts the same set of jobs GetJobsForManagement lists, without skip or limit, for
        /// paging totals. Here a null userFilter is treated like an empty one.
        /// </summary>
        public long GetTotalCountForManagement(
            IQueue queue,
            List<OID> userFilter,
            bool includePrinted)
        {

            IMongoQuery query;
            if (userFilter == null || userFilter.Count == 0)
            {
                if (includePrinted)
                {
                    query = Query.And(
                        Query.NE(Job.Keys.HIDDEN, true),
                        Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()));
                }
                else
                {
                    query = Query.And(
                        Query.NE(Job.Keys.HIDDEN, true),
                        Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                        Query.NE(Job.Keys.PRINT + "." + Job.Keys.STATUS, PrintJobStatus.Printed.ToString()));

                }
            }
            else
            {
                if (includePrinted)
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                    Query.In(Job.Keys.USER_ID, new BsonArray(userFilter)));
                }
                else
                {
                    query = Query.And(
                    Query.NE(Job.Keys.HIDDEN, true),
                    Query.EQ(Job.Keys.QUEUE_ID, queue.Oid.ToBoid()),
                    Query.In(Job.Keys.USER_ID, new BsonArray(userFilter)),
                    Query.NE(Job.Keys.PRINT + "." + Job.Keys.STATUS, PrintJobStatus.Printed.ToString()));
                }
            }
            MongoCollection col = 
            new MongoDbClient()
            .GetDatabase()
            .GetCollection(CollectionName);
            return col.Count(query);
        }

        #endregion

        #region EwbSinglePrint

        /// <summary>
        /// Returns the highest print queue position among the user's EwbSinglePrint jobs on the
        /// device. Returns null when there are no such jobs or no position exceeds -1.
        /// </summary>
        public int? GetLastQueuePosition(IDevice device, IUser user)
        {
            int lastQ = -1;
            var jobs = GetEwbSinglePrintJobs(device, user);
            foreach (var job in jobs)
            {
                if (job.PrintOrNull.QueuePosition > lastQ)
                {
                    lastQ = job.PrintOrNull.QueuePosition;
                }
            }

            if (lastQ == -1) return null;
            else return lastQ;
        }

        /// <summary>
        /// Returns the job with the lowest queue position, which is the first entry of the sorted
        /// list, or null when the queue is empty. Each outcome is logged against the device.
        /// </summary>
        public IJob GetNextForEwbSinglePrint(IDevice device, IUser user)
        {
            List<IJob> jobs = GetEwbSinglePrintJobs(device, user);

            if (jobs != null && jobs.Count >= 1)
            {
                Logger.General().Info(device.UniqueIdentifier, "Next job for EwbSinglePrint for user " + user.Name + ": " + jobs[0].JobId);
                return jobs[0];
            }
            else
            {
                Logger.General().Info(device.UniqueIdentifier, "No new job for EwbSinglePrint for user " + user.Name);
                return null;
            }
        }

        #endregion

        #region multiple job move/change

        /// <summary>
        /// Moves jobs to another queue. The stored queue name is updated along with the queue id,
        /// so the name stays consistent with the one Create writes.
        /// </summary>
        public long MultipleJobsMove(string execUser, List<OID> oids, IQueue targetQueue)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add(Job.Keys.QUEUE_ID, targetQueue.Oid.ToBoid());
            updates.Add("queue_id_hrn", targetQueue.Name);
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Reassigns jobs to another user and updates the stored name and the lower-cased sort name
        /// together with the user id.
        /// </summary>
        public long MultipleChangeUser(string execUser, List<OID> oids, IUser user)
        {
            var updates = new Map<string, BsonValue>();
            updates.Add(Job.Keys.USER_ID, user.Oid.ToBoid());
            updates.Add(Job.Keys.USER_NAME, user.Name);
            updates.Add("user_name_sort", user.Name.ToLower());
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Applies the same field updates to every job whose _id is in the list, logs who did it,
        /// and returns the number of documents affected. A failed update is logged and rethrown as
        /// MongoException.
        /// </summary>
        private long MultipleUpdate(string execUser, List<OID> oids, Map<string, BsonValue> updates)
        {
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

            // Only the job ids are fetched, and they are used only for the log text. OIDs without
            // a matching document contribute nothing.
            List<string> allone = new List<string>();
            MongoCursor<BsonDocument> cursor = col.FindAs<BsonDocument>(
                Query.In("_id", new BsonArray(oids)))
                .SetFields(Fields.Include(Job.Keys.JOB_ID));
            foreach (BsonDocument bson in cursor)
            {
                if (bson.Contains(Job.Keys.JOB_ID))
                    allone.Add(bson[Job.Keys.JOB_ID].AsString);
            }
            List<string> logs = new List<string>();
            // More than 20 matching jobs are logged by count only. For example, 25 jobs give
            // "[user] Multiple update for 25 jobs", while 3 jobs also list their quoted ids. The
            // count shown is the number of OIDs requested.
            if (allone.Count > 20)
            {
                logs.Add(String.Format("[{0}] Multiple update for {1} jobs",
                                        execUser, oids.Count));
            }
            else
            {
                logs.Add(String.Format("[{0}] Multiple update for {1} jobs: '{2}'",
                                       execUser, oids.Count, String.Join("', '", allone.ToArray())));
            }

            UpdateBuilder update = new UpdateBuilder();
            foreach (var kvp in updates)
            {
                update.Set(kvp.Key, kvp.Value);
                logs.Add(String.Format("  '{0}' > '{1}'",
                                       kvp.Key, kvp.Value));
            }

            // UpdateFlags.Multi is needed. Without it the server would change only the first
            // matching document.
            WriteConcernResult res =
                col.Update(Query.In("_id", new BsonArray(oids)),
                           update,
                           UpdateFlags.Multi,
                           WriteConcern.Acknowledged);
            if (!res.Ok)
            {
                Logger.Management().Error("Error: " + res.ErrorMessage);
                throw new MongoException(res.ErrorMessage);
            }
            else
            {
                // With more than one changed field, the log entries are passed as a list. A
                // single-field update is joined into one line.
                if (updates.Count > 1)
                {
                    Logger.Management().Info(logs);
                }
                else
                {
                    Logger.Management().Info(String.Join("", logs.ToArray()));
                }
            }
            return res.DocumentsAffected;
        }

        #endregion

        #region update scripts

        /// <summary>
        /// workaround create users with
        /// userid exists in job
        /// username not
        /// </summary>
        public void UpdatePrintUser()
        {
            // Walks every job, excluding the counter document, and for each job whose print object
            // lacks a print user, copies the job owner's id and name into it.
            foreach (IJob job in GetAll())
            {
                if (job.PrintOrNull != null)
                {
                    if (job.PrintOrNull.PrintUserOid == null
                        || job.PrintOrNull.PrintUserOid == BOID.Null)
                    {
                        Logger.System().Info("UpdatePrintUser jobId=" + job.JobId + " user=" + job.UserName);
                        job.PrintOrNull.PrintUserOid = job.UserOid;
                        job.PrintOrNull.PrintUserName = job.UserName;
                    }
                }
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Delete all jobs with given file name
        /// jobs without print will be ignored
        /// </summary>
        public void DeleteAllForFileName(string missingFile)
        {
            // Collects every job whose print object references the given file and deletes them in
            // one call. It then deletes the job whose job id equals the file name without its
            // extension, even if that job has no print object.
            List<IJob> jobs = new List<IJob>();
            MongoCollection col =
                new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);

            MongoCursor<BsonDocument> cursor =
                col.FindAs<BsonDocument>(
                    Query.And(
                        Query.EQ(
                            Job.Keys.PRINT + "." + Job.Keys.FILENAME,
                            missingFile),
                        Query.Exists(Job.Keys.PRINT)
                    )
                );

            foreach (BsonDocument bson in cursor)
            {
                jobs.Add(new Job(bson));
            }
            Delete(jobs);
            // For example, a file named "ABC00012.pdf" also removes the job with job id
            // "ABC00012", if one exists. The extension is stripped but the case is not changed.
            string jobId = System.IO.Path.GetFileNameWithoutExtension(missingFile);
            if (this.FindByJobId(jobId) != null)
            {
                Delete(this.FindByJobId(jobId));
            }
        }

        #endregion

        #region Job bson class

        /// <summary>
        /// Wraps one job document and maps IJob members to its fields through the DBBson getters
        /// and setters. Reads parse stored strings back into enums with fallback values.
        /// </summary>
        sealed class Job : DBBson, IJob
        {
            /// <summary>
            /// Cached wrapper for the print subdocument. PrintOrNull fills it lazily, the
            /// CreatePrintObject methods replace it, and RemovePrintObject clears it.
            /// </summary>
            Job.PrintBson print;

            #region ctor

            internal Job(BsonDocument jobBson)
                : base(jobBson, CollectionName)
            { }

            #endregion

            /// <summary>
            /// Returns the live document, not a copy. Duplicate deep-clones it before changing
            /// anything.
            /// </summary>
            internal BsonDocument AsBson()
            {
                return bson;
            }

            /// <summary>
            /// Field names used both in the document and in the queries of JobFactory. Nested print
            /// fields are queried as "print." plus the key. Renaming a value would orphan existing
            /// stored data.
            /// </summary>
            internal struct Keys
            {
                internal const string JOB_ID = "job_id";
                internal const string USER_ID = "user_id";
                internal const string USER_NAME = "user_name";
                internal const string OWNER = "owner";
                internal const string DOC_NAME = "doc_name";
                internal const string WINSPOOLER_ID = "winspooler_id";
                internal const string IPP_JOB_ID = "ipp_job_id";
                internal const string QUEUE_ID = "queue_id";
                internal const string SIZE = "size";
                internal const string PAGES = "pages";
                internal const string PAGES_BW = "pages_bw";
                internal const string PAGES_COLOR = "pages_color";
                internal const string COPIES = "copies";
                internal const string COLOR = "color";
                internal const string RENDER_MODE = "render_mode";
                internal const string FORMAT = "format";
                internal const string DUPLEX = "duplex";
                internal const string DUPLEX_MODE = "duplex_mode";
                internal const string PAPER_LENGTH = "paper_length";
                internal const string PAPER_WIDTH = "paper_width";
                internal const string PJL = "pjl";
                internal const string CLIENT = "client";
                internal const string SUBMITTED = "submitted";
                internal const string PROJECT_NAME = "project_name";
                internal const string SUBPROJECT_NAME = "subproject_name";
                internal const string POPUP_TYPE = "popup_type";
                internal const string POPUP_DIRECT = "popup_direct";
                internal const string POPUP = "popup";
                internal const string PRINT = "print";
                internal const string CREATED = "created";
                internal const string DEVICE_ID = "device_id";
                internal const string TARGET_QUEUE_ID = "target_queue_id";
                internal const string STATUS = "status";

                internal const string KEEP = "keep";

                internal const string SET_COLOR = "set_color";
                internal const string SET_DUPLEX = "set_duplex";
                internal const string SET_STAPLE = "set_staple";
                internal const string SET_COPIES = "set_copies";
                internal const string QUEUE_POS = "queue_pos";
                internal const string START_TIME = "start_time";
                internal const string LAST_OK = "last_ok";
                internal const string LAST_ERROR = "last_error";
                internal const string FILENAME = "file_name";
                internal const string TEAMPRINT_PRIVATE = "teamprint_private";
                internal const string SCRIPT_CONVERT_TO_DUPLEX = "script_convert_to_duplex";
                internal const string SCRIPT_CONVERT_TO_BW = "script_convert_to_BW";
                internal const string SCRIPT_CONVERT_TO_EB = "script_convert_to_EB";
                internal const string RULE_COUNTER = "rule_counter";
                internal const string SNMP_ACCOUNTING_STATUS = "snmp_accounting_status";
                internal const string CREATOR = "creator";
                internal const string HIDDEN = "hidden";
                internal const string DIRECT_RAW_PRINT = "direct_raw_print";
                internal const string EWB_SINGLE_PRINT = "ewb_single_print";
                internal const string WORKFLOW_ID = "workflow_id";
                internal const string APP_NAME = "app_name";
                internal const string PJL_HEADER_TYPE = "pjl_header_type";
                internal const string PRINT_USER_NAME = "print_user_name";
                internal const string PRINT_USER_OID = "print_user_oid";
                internal const string IS_IPP = "is_ipp";
                internal const string HP_JOB_ID = "hp_job_id";
                internal const string CLOUD_PRINT = "cloud_print";
                internal const string PDF_CONVERTION_TIME = "pdf_convertion_time";
                internal const string PDF_CONVERTION_TIME_SERVER = "pdf_convertion_time_server";
                internal const string CLIENT_ID = "client_id";
                internal const string GATEWAY_ID = "gateway_id";
            }

            #region IJob members

            public string JobId { get { return GetAsString(Keys.JOB_ID); } }

            public OID UserOid { get { return GetAsOID(Keys.USER_ID); } }

            public string UserName { get { return GetAsString(Keys.USER_NAME); } }

            public string Owner { get { return GetAsString(Keys.OWNER); } }

            public string DocumentName {
                get { return GetAsString(Keys.DOC_NAME); }
                set
                {
                    SetString(Keys.DOC_NAME, value);
                }
            }

            public int WinspoolerId { get { return GetAsInt(Keys.WINSPOOLER_ID); } }

            public string IppJobId { get { return GetAsString(Keys.IPP_JOB_ID); } }

            /// <summary>
            /// The setter writes the OID and then looks up the queue to refresh the stored name.
            /// Each assignment therefore costs an extra queue lookup, and the OID must refer to an
            /// existing queue.
            /// </summary>
            public OID QueueId {
                get { return GetAsOID(Keys.QUEUE_ID); }
                set
                {
                    SetOID(Keys.QUEUE_ID, value);
                    SetString("queue_id_hrn", new QueueFactory().FindByOID(value).Name);
                }
            }

            public long Size { get { return GetAsLong(Keys.SIZE); } }

            public int Pages { get { return GetAsInt(Keys.PAGES); } }

            public int PagesBw { get { return GetAsInt(Keys.PAGES_BW); } }

            public int PagesColor { get { return GetAsInt(Keys.PAGES_COLOR); } }

            public int Copies { get { return GetAsInt(Keys.COPIES); } }

            /// <summary>
            /// A missing color field reads as true, so documents without the flag count as color.
            /// The hideColor filters, however, only keep jobs stored with color false.
            /// </summary>
            public bool Color { get { return GetAsBool(Keys.COLOR, true); } }

            public string RenderMode { get { return GetAsString(Keys.RENDER_MODE); } }

            public PaperFormat Format
            {
                get
                {
                    return EnumUtil.Parse<PaperFormat>(
                            GetAsString(Keys.FORMAT),
                            PaperFormat.Unknown);
                }
            }

            public bool Duplex { get { return GetAsBool(Keys.DUPLEX, false); } }

            public EbxDuplexMode DuplexMode
            {
                get
                {
                    return EnumUtil.Parse(
                            GetAsString(Keys.DUPLEX_MODE),
                            EbxDuplexMode.None);
                }
            }

            /// <summary>
            /// Reads the same duplex_mode field as DuplexMode, parsed into a different enum. A
            /// stored name not found in HpDuplexMode falls back to None.
            /// </summary>
            public HpDuplexMode HpDuplexMode
            {
                get
                {
                    return EnumUtil.Parse(
                            GetAsString(Keys.DUPLEX_MODE),
                            HpDuplexMode.None);
                }
            }

            public int PaperLength { get { return GetAsInt(Keys.PAPER_LENGTH); } }

            public int PaperWidth { get { return GetAsInt(Keys.PAPER_WIDTH); } }

            public PrintJobLanguage PJL { get { return EnumUtil.Parse<PrintJobLanguage>(GetAsString(Keys.PJL)); } }

            /// <summary>
            /// Stored values are upper-case in any case. The prefix "\\" remains for visible jobs,
            /// so callers comparing against a bare host name must account for it.
            /// </summary>
            public string Client { get { return GetAsString(Keys.CLIENT).ToUpper(); } /*the client is stored in own collections for popup with it's ip address as id*/ }

            public string AppName { get { return GetAsString(Keys.APP_NAME).ToUpper(); } }

            public DateTime? Submitted
            {
                get
                {
                    // When the job is hidden the submitted field is missing
                    if (!bson.Contains(Keys.SUBMITTED) || !bson[Keys.SUBMITTED].IsValidDateTime)
                        return null;
                    else
                        // bson stores DateTime in utc
                        return bson[Keys.SUBMITTED].ToLocalTime();
                }
            }

            public string ProjectName
            {
                get
                {
                    return GetAsString(Keys.PROJECT_NAME);
                }
                set
                {
                    SetString(Keys.PROJECT_NAME, value);
                }
            }

            public string SubprojectName
            {
                get
                {
                    return GetAsString(Keys.SUBPROJECT_NAME);
                }
                set
                {
                    SetString(Keys.SUBPROJECT_NAME, value);
                }
            }

            public bool TeamprintPrivate
            {
                get
                {
                    return GetAsBool(Keys.TEAMPRINT_PRIVATE, false);
                }
                set
                {
                    SetBool(Keys.TEAMPRINT_PRIVATE, value);
                }
            }

            public PopupType PopupType
            {
                get
                {
                    return EnumUtil.Parse<PopupType>(
                        GetAsString(Keys.POPUP_TYPE),
                        PopupType.None);
                }
                set
                {
                    SetString(Keys.POPUP_TYPE, value.ToString());
                }
            }

            public bool PopupDirect
            {
                get
                {
                    return GetAsBool(Keys.POPUP_DIRECT, false);
                }
                set
                {
                    SetBool(Keys.POPUP_DIRECT, value);
                }
            }

            public bool ScriptConvertToDuplex
            {
                get
                {
                    return GetAsBool(Keys.SCRIPT_CONVERT_TO_DUPLEX, false);
                }
                set
                {
                    SetBool(Keys.SCRIPT_CONVERT_TO_DUPLEX, value);
                }
            }

            public bool ScriptConvertToBW
            {
                get
                {
                    return GetAsBool(Keys.SCRIPT_CONVERT_TO_BW, false);
                }
                set
                {
                    SetBool(Keys.SCRIPT_CONVERT_TO_BW, value);
                }
            }

            public bool ScriptConvertToEB
            {
                get
                {
                    return GetAsBool(Keys.SCRIPT_CONVERT_TO_EB, false);
                }
                set
                {
                    SetBool(Keys.SCRIPT_CONVERT_TO_EB, value);
                }
            }

            public int RuleCounter
            {
                get
                {
                    return GetAsInt(Keys.RULE_COUNTER);
                }
                set
                {
                    SetInt(Keys.RULE_COUNTER, value);
                }
            }

            public SnmpAccountingStatus SnmpAccountingStatus
            {
                get
                {
                    return EnumUtil.Parse<SnmpAccountingStatus>(
                        GetAsString(Keys.SNMP_ACCOUNTING_STATUS),
                        SnmpAccountingStatus.None);
                }
                set
                {
                    SetString(Keys.SNMP_ACCOUNTING_STATUS, value.ToString());
                }
            }

            public bool Hidden { get { return GetAsBool(Keys.HIDDEN, false); } set { SetBool(Keys.HIDDEN, value); } }

            public CreatorType Creator
            {
                get
                {
                    return EnumUtil.Parse<CreatorType>(GetAsString(Keys.CREATOR), CreatorType.UNKNOWN);
                }
                set
                {
                    SetString(Keys.CREATOR, value.ToString());
                }
            }

            public long PdfConvertionTime
            {
                get { return GetAsLong(Keys.PDF_CONVERTION_TIME); }
                set { SetLong(Keys.PDF_CONVERTION_TIME, value); }
            }

            public long PdfConvertionTimeServer
            {
                get { return GetAsLong(Keys.PDF_CONVERTION_TIME_SERVER); }
                set { SetLong(Keys.PDF_CONVERTION_TIME_SERVER, value); }
            }

            public bool DirectRawPrint
            {
                get { return GetAsBool(Keys.DIRECT_RAW_PRINT, false); }
                set { SetBool(Keys.DIRECT_RAW_PRINT, value); }
            }

            /// <summary>
            /// IPP Printing vs Winspooler
            /// </summary>
            public bool IsIpp
            {
                get { return GetAsBool(Keys.IS_IPP, false); }
                set { SetBool(Keys.IS_IPP, value); }
            }

            public string ClientId
            {
                get { return GetAsString(Keys.CLIENT_ID); }
                set { SetString(Keys.CLIENT_ID, value); }
            }

            public string GatewayId
            {
                get { return GetAsString(Keys.GATEWAY_ID); }
                set { SetString(Keys.GATEWAY_ID, value); }
            }

            /// <summary>
            /// Returns null when the print field is missing or explicitly null. Otherwise it
            /// creates and caches one PrintBson, so repeated reads share the same instance.
            /// </summary>
            public IPrint PrintOrNull
            {
                get
                {
                    if (bson.Contains(Keys.PRINT) && !bson[Keys.PRINT].IsBsonNull)
                    {

                        if (print != null)
                        {
                            return print;
                        }
                        else
                        {
                            return print = new PrintBson(this);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            public DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
                set { SetDateTime(Keys.CREATED, value); }
            }

            public PjlHeaderType PjlHeaderType
            {
                get
                {
                    return EnumUtil.Parse(
                            GetAsString(Keys.PJL_HEADER_TYPE),
                            PjlHeaderType.UNKNOWN);
                }
                set
                {
                    SetString(Keys.PJL_HEADER_TYPE, value.ToString());
                }
            }

            /// <summary>
            /// Replaces any existing print subdocument with an empty one and caches a new wrapper.
            /// It then fills in the print user, the device and status Queued. ResetEwbSinglePrint
            /// later checks that status.
            /// </summary>
            public IPrint CreatePrintObject(IDevice device, IUser user)
            {
                bson[Keys.PRINT] = new BsonDocument();
                UpdateElement(Keys.PRINT, bson[Keys.PRINT]); //save subdocument first

                print = new PrintBson(this);
                print.PrintUserName = user.Name;
                print.PrintUserOid = user.Oid;
                print.SetDevice(device);
                print.Status = PrintJobStatus.Queued;

                return print;
            }

            /// <summary>
            /// Same as the device variant, but it targets a queue instead of a device. Again the
            /// new print object starts with status Queued.
            /// </summary>
            public IPrint CreatePrintObject(IQueue targetQueue, IUser user)
            {
                bson[Keys.PRINT] = new BsonDocument();
                UpdateElement(Keys.PRINT, bson[Keys.PRINT]); //save subdocument first

                print = new PrintBson(this);
                print.SetTargetQueue(targetQueue);
                print.PrintUserName = user.Name;
                print.PrintUserOid = user.Oid;
                print.Status = PrintJobStatus.Queued;

                return print;
            }

            /// <summary>
            /// After the cache is cleared and the field removed, PrintOrNull returns null. The job
            /// again matches the queries that require no print object.
            /// </summary>
            public void RemovePrintObject()
            {
                print = null;

                RemoveValue(Keys.PRINT);
            }

            #endregion

            #region special methods

            /// <summary>
            /// Updates the queue id and the stored queue name from the given queue object directly,
            /// without the extra lookup the QueueId setter performs.
            /// </summary>
            public void ChangeQueue(IQueue newQueue)
            {
                SetOID(Keys.QUEUE_ID, newQueue.Oid);
                SetString("queue_id_hrn", newQueue.Name);
            }

            /// <summary>
            /// Keeps user id, name and lower-cased sort name consistent, mirroring
            /// MultipleChangeUser for a single job.
            /// </summary>
            public void ChangeUser(IUser newUser)
            {
                SetOID(Keys.USER_ID, newUser.Oid);
                SetString(Keys.USER_NAME, newUser.Name);
                SetString("user_name_sort", newUser.Name.ToLower());
            }

            #endregion

            #region print

            /// <summary>
            /// Wraps the "print" subdocument of its parent Job. Its keys are the nested fields that
            /// JobFactory queries as "print." plus the key.
            /// </summary>
            public sealed class PrintBson : DBNestedBson, IPrint
            {
                #region ctor

                public PrintBson(Job parent)
                    : base(parent, "print")
                { }

                #endregion

                #region IPrint members

                public OID DeviceID { get { return GetAsOID(Keys.DEVICE_ID); } }

                public void SetDevice(IDevice device)
                {
                    SetOID(Keys.DEVICE_ID, device.Oid);
                    SetString("device_id_hrn", device.UniqueIdentifier);
                }

                public OID TargetQueueID { get { return GetAsOID(Keys.TARGET_QUEUE_ID); } }

                public void SetTargetQueue(IQueue targetQueue)
                {
                    SetOID(Keys.TARGET_QUEUE_ID, targetQueue.Oid);
                    SetString("target_queue_id_hrn", targetQueue.Name);
                }

                /// <summary>
                /// Parses the stored status string with no explicit fallback. The setter stores the
                /// enum name, which is what the Printed and Queued comparisons elsewhere match
                /// against.
                /// </summary>
                public PrintJobStatus Status
                {
                    get
                    {
                        return EnumUtil.Parse<PrintJobStatus>(GetAsString(Keys.STATUS));
                    }
                    set
                    {
                        SetString(Keys.STATUS, value.ToString());
                    }
                }

                public bool Keep { get { return GetAsBool(Keys.KEEP, false); } set { SetBool(Keys.KEEP, value); } }

                public string SetColor
                {
                    get
                    {
                        return GetAsString(Keys.SET_COLOR);
                    }
                    set
                    {
                        SetString(Keys.SET_COLOR, value);
                    }
                }

                public EbxDuplexMode SetDuplex
                {
                    get
                    {
                        return EnumUtil.Parse(
                                GetAsString(Keys.SET_DUPLEX),
                                EbxDuplexMode.None);
                    }
                    set
                    {
                        SetString(Keys.SET_DUPLEX, value.ToString());
                    }
                }

                /// <summary>
                /// Shares the set_duplex field with SetDuplex. Writing through either property
                /// overwrites the other's value.
                /// </summary>
                public HpDuplexMode SetHpDuplex
                {
                    get
                    {
                        return EnumUtil.Parse(
                                GetAsString(Keys.SET_DUPLEX),
                                HpDuplexMode.None);
                    }
                    set
                    {
                        SetString(Keys.SET_DUPLEX, value.ToString());
                    }
                }

                public EbxStapleMode SetStaple
                {
                    get
                    {
                        return EnumUtil.Parse(
                                GetAsString(Keys.SET_STAPLE),
                                EbxStapleMode.None);
                    }
                    set
                    {
                        SetString(Keys.SET_STAPLE, value.ToString());
                    }
                }

                public int SetCopies
                {
                    get
                    {
                        return GetAsInt(Keys.SET_COPIES);
                    }
                    set
                    {
                        SetInt(Keys.SET_COPIES, value);
                    }
                }

                public int QueuePosition
                {
                    get
                    {
                        return GetAsInt(Keys.QUEUE_POS);
                    }
                    set
                    {
                        SetInt(Keys.QUEUE_POS, value);
                    }
                }

                /// <summary>
                /// A missing flag reads as false. The EwbSinglePrint queries require it to be true,
                /// so only print objects stored with the flag set are returned.
                /// </summary>
                public bool EwbSinglePrint { get { return GetAsBool(Keys.EWB_SINGLE_PRINT, false); } set { SetBool(Keys.EWB_SINGLE_PRINT, value); } }

                public DateTime StartTime
                {
                    get
                    {
                        return GetAsDateTime(Keys.START_TIME);
                    }
                    set
                    {
                        SetDateTime(Keys.START_TIME, value);
                    }
                }

                public DateTime LastOk
                {
                    get
                    {
                        return GetAsDateTime(Keys.LAST_OK);
                    }
                    set
                    {
                        SetDateTime(Keys.LAST_OK, value);
                    }
                }

                public string LastError
                {
                    get { return GetAsString(Keys.LAST_ERROR); }
                    set { SetString(Keys.LAST_ERROR, value); }
                }

                public string FileName
                {
                    get { return GetAsString(Keys.FILENAME); }
                    set { SetString(Keys.FILENAME, value); }
                }

                public string WorkflowId
                {
                    get { return GetAsString(Keys.WORKFLOW_ID); }
                    set { SetString(Keys.WORKFLOW_ID, value); }
                }

                public string PrintUserName { get { return GetAsString(Keys.PRINT_USER_NAME); } set { SetString(Keys.PRINT_USER_NAME, value); } }

                public OID PrintUserOid { get { return GetAsOID(Keys.PRINT_USER_OID); } set { SetOID(Keys.PRINT_USER_OID, value); } }

                public int HpJobId { get { return GetAsInt(Keys.HP_JOB_ID); } set { SetInt(Keys.HP_JOB_ID, value); } }

                public bool CloudPrint { get { return GetAsBool(Keys.CLOUD_PRINT, false); } set { SetBool(Keys.CLOUD_PRINT, value); } }

                #endregion
            }

            #endregion
        }

        #endregion

    }

}
