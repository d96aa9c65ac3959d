/*
 * Stores print queues as documents in the MongoDB "queue" collection and exposes each one through
 * the nested Queue class, which reads and writes typed values over the BSON, its "direct"
 * subdocument and that subdocument's price array. Most finders open a database through
 * MongoDbClient, build a driver query on name, type, monitor or ids, and wrap every returned
 * document in a Queue. Selection-box and paginated-list methods hand this factory to shared
 * handlers as a strategy; the handlers call back into CreateSearchQuery, CreateFilterQuery,
 * CreateSortByBuilder, GetEntries and GetMaxCount. Write methods create, delete and bulk-update
 * documents and log what changed. The license logic deletes Direct and IppDirect queues beyond the
 * licensed count after asking their monitors to stop monitoring them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Serves both as the queue data access object and as the query strategy for paginated lists,
    /// complex lists and selection boxes, so the same instance is passed into the handlers that
    /// page and render queue lists.
    /// </summary>
    public sealed class QueueFactory : IQueueFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        /// <summary>
        /// Shared by every query in the factory and passed to each Queue's base constructor, so
        /// writes made through a Queue target the same collection the finders read from.
        /// </summary>
        private static readonly string CollectionName = "queue";


        /// <summary>
        /// Returns the first document matching the query, or null when nothing matches, because the
        /// driver's FindOneAs yields null in that case. No sort is applied, so when several
        /// documents match, the server decides which one comes back.
        /// </summary>
        private IQueue FindOne(IMongoQuery query)
        {
            var db = new MongoDbClient().GetDatabase();
            var bsonQueue = db.GetCollection(CollectionName).FindOneAs<BsonDocument>(query);

            return (bsonQueue != null) ? new Queue(bsonQueue) : null;
        }

        /// <summary>
        /// Looks a queue up by name within one monitor. The case-insensitive branch builds an
        /// anchored regular expression, and Regex.Escape makes characters such as '.' literal: a
        /// name "a.b" becomes "^a\.b$", which matches "A.B" but not "aXb".
        /// </summary>
        public IQueue FindByName(OID monitorId, string name, bool ignoreCase)
        {
            if (ignoreCase)
            {
                // A null name is turned into an empty string before escaping, so the pattern
                // becomes "^$" and can only match an empty stored name.
                var queue = FindOne(
                    Query.And(
                        Query.EQ("name", new BsonRegularExpression("^" + Regex.Escape(name ?? string.Empty) + "$", "i")),
                        Query.EQ("monitor_id", monitorId.ToBoid())
                    )
                );

                return queue;
            }
            else
            {
                // Exact, case-sensitive comparison on the stored name. It is combined with the
                // monitor id so that equally named queues on other monitors are not returned.
                var queue = FindOne(
                    Query.And(
                        Query.EQ("name", name),
                        Query.EQ("monitor_id", monitorId.ToBoid())
                    )
                );

                return queue;
            }
        }

        /// <summary>
        /// The same lookup without the monitor filter. If several monitors each have a queue with
        /// this name, the one returned is whichever document the server yields first.
        /// </summary>
        public IQueue FindByName(string name, bool ignoreCase)
        {
            if (ignoreCase)
            {
                var queue = FindOne(Query.EQ("name", new BsonRegularExpression("^" + Regex.Escape(name ?? string.Empty) + "$", "i")));

                return queue;
            }
            else
            {
                var queue = FindOne(Query.EQ("name", name));

                return queue;
            }
        }

        /// <summary>
        /// A null or null-valued OID returns null without touching the database, so callers can
        /// pass unset references directly.
        /// </summary>
        public IQueue FindByOID(OID oid)
        {
            if (oid != null && !oid.IsNull)
                return FindOne(Query.EQ("_id", oid.ToBoid()));

            return null;
        }

        /// <summary>
        /// Matches on a field inside the nested "direct" subdocument through MongoDB's dotted-path
        /// syntax, so only queues that have such a subdocument can match.
        /// </summary>
        public IQueue FindByNameForReport(string nameForReport)
        {
            return FindOne(Query.EQ("direct.name_for_report", nameForReport));
        }

        /// <summary>
        /// Returns every queue in the collection, with no filter.
        /// </summary>
        public List<IQueue> GetAll()
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAllAs<BsonDocument>();
            // Sorting by "name_sort" first gives case-insensitive order, because Create stores the
            // lowercased name there, and "name" then breaks ties between names that differ only in
            // case. For example, "beta" and "Alpha" come back as Alpha, beta.
            cursorQueues.SetSortOrder(SortBy.Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        public List<IQueue> GetAllForMonitor(OID monitorId)
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ("monitor_id",
                monitorId.ToBoid()));
            // The descending type keys keep queues of one type together ahead of the name
            // ordering, and the per-monitor listings below use the same order.
            cursorQueues.SetSortOrder(SortBy.Descending("type_sort", "type").Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        /// <summary>
        /// Lists a monitor's queues like GetAllForMonitor, but stops reading once the count of
        /// Direct and IppDirect queues passes the license limit. When it stops early, it triggers
        /// UpdateLicenses, which deletes the excess queues across all monitors.
        /// </summary>
        public List<IQueue> GetAllForMonitorAndCheckLicense(OID monitorId)
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ("monitor_id",
                monitorId.ToBoid()));
            cursorQueues.SetSortOrder(SortBy.Descending("type_sort", "type").Ascending("name_sort", "name"));

            // Trial limit by default; talleZo uses printer licenses, full licenses use the licensed
            // queue count, and an expired MOPS trial allows none. UpdateLicenses repeats the same
            // rules and must stay in step with this block.
            var licenses = Core.App.Installation.MaxQueuesInTrial;
            // The product name is compared as an exact, case-sensitive string, and that product's
            // limit comes from printer licenses instead of queue licenses.
            if (ApplicationInfo.Product.Name == "talleZo")
            {
                licenses = Core.App.Installation.PrinterLicensesCount;
            }
            else if (Core.App.Installation.LicenseMode == Core.App.Installation.Mode.Licensed)
            {
                licenses = Core.App.Installation.Queues;
            }
            else if (Core.App.Installation.TrialDaysLeft <= 0 &&
                     ApplicationInfo.Product.Name == "MOPS")
                licenses = 0;

            // Worked case with licenses = 2 and, in sort order, D1, D2, D3 (direct) then V1
            // (virtual): D1, D2 and D3 each pass counter <= licenses and raise counter to 3, then
            // V1 fails the check. The loop breaks, so V1 is left out and the flag is set. If D3
            // had been the last document, the loop would have ended without setting the flag.
            var flagRemove = false;
            var counter = 0;
            foreach (var q in cursorQueues)
            {
                if (counter <= licenses)
                {
                    var queue = new Queue(q);
                    queues.Add(queue);

                    // Only Direct and IppDirect queues use up licenses. Virtual and Ebx queues are
                    // added without raising the counter, but once the counter is over the limit
                    // they are still cut off with the rest.
                    if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect) counter++;
                    continue;
                }

                flagRemove = true;
                break;
            }

            // UpdateLicenses recounts every hard queue in the collection, not only those of this
            // monitor, and it deletes the excess through Delete.
            if (flagRemove)
                UpdateLicenses();

            return queues;
        }

        /// <summary>
        /// Matches Ebx queues by the device id stored in "ebx_device_id", and also requires the
        /// EbxDirect type string, so other queue types that hold a device id are excluded.
        /// </summary>
        public List<IQueue> GetAllEbxForSolvimexDevice(OID deviceId)
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    Query.EQ("ebx_device_id", deviceId.ToBoid()),
                    Query.EQ("type", QueueType.EbxDirect.ToString())
                )
            );
            cursorQueues.SetSortOrder(SortBy.Descending("type_sort", "type").Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        /// <summary>
        /// Builds the paginated JSON through the shared handler and then adds two keys to each row
        /// that carries an "oid": the row's job count and a localized label. Each element of
        /// "values" is cast to JObject, so the rows are expected to be JSON objects.
        /// </summary>
        public JObject GetAllQueuesForMonitor(IPaginatedListParameters args)
        {
            var listJson = new PaginatedListHandler(this).GetValues(args);
            if (listJson.ContainsKey("values"))
            {
                var queues = listJson["values"];
                foreach (JObject q in queues)
                    if (q.ContainsKey("oid"))
                    {
                        // Each row costs one count query through JobFactory. Whether printed jobs
                        // are counted follows the ShowPrintedJobsInVQueue setting.
                        var oid = Core.DB.DataBase.Oid.Parse(q["oid"].ToString());
                        q.Add("job_count",
                            Core.DB.DataBase.JobFactory.GetCountForQueue(oid, Core.App.Config.ShowPrintedJobsInVQueue));

                        q.Add("jobs_text", Text.GetText("queue.text.jobs"));
                    }
            }

            return listJson;
        }


        /// <summary>
        /// Returns the Virtual and IppVirtual queues that also appear in some existing monitor's
        /// queue list. A virtual queue whose monitor_id points at a monitor no longer returned by
        /// MonitorFactory.GetAll is dropped. This runs one query per monitor in addition to the
        /// type query.
        /// </summary>
        public List<IQueue> GetAllVirtualQueues()
        {
            var virtualQueues = GetAllForTypes(QueueType.Virtual, QueueType.IppVirtual);
            var queuesEveryMonitorHas = Core.DB.DataBase.MonitorFactory.GetAll().Select(monitor => GetAllForMonitor(monitor.Oid));
            var allQueues = new List<IQueue>();
            foreach (var queues in queuesEveryMonitorHas)
            {
                allQueues.AddRange(queues);
            }

            // Intersect compares queues by Oid through QueueEqualityComparer rather than by
            // reference, because both sides are separate Queue instances built from separate
            // queries. It keeps the name order of the virtual queue list.
            return new List<IQueue>(virtualQueues.Intersect(allQueues, new QueueEqualityComparer()));
        }

        /// <summary>
        /// Fetches the queues whose _id is in the given list, sorted by name. An empty list
        /// produces an empty $in, which matches no documents.
        /// </summary>
        public List<IQueue> GetAllForOIDs(List<OID> objectIds)
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(Query.In("_id", new BsonArray(objectIds)));
            cursorQueues.SetSortOrder(SortBy.Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        /// <summary>
        /// Finds the virtual queues whose jobs are due for automatic cleanup. Requiring
        /// "delete_jobs_after_hours" to exist and be above 0 leaves out queues where it is unset or
        /// 0; Create sets it to 24 in cloud mode.
        /// </summary>
        public List<IQueue> GetAllVirtualForJobCleaner()
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    Query.Or(
                        Query.EQ("type", QueueType.Virtual.ToString()),
                        Query.EQ("type", QueueType.IppVirtual.ToString())
                    ),
                    Query.Exists("delete_jobs_after_hours"),
                    Query.GT("delete_jobs_after_hours", 0)
                ));

            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        /// <summary>
        /// Lists every queue of one type, sorted case-insensitively by name.
        /// </summary>
        public List<IQueue> GetAllForType(QueueType type)
        {
            var foundQueues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ("type", type.ToString()));
            cursorQueues.SetSortOrder(SortBy.Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                foundQueues.Add(new Queue(q));

            return foundQueues;
        }

        /// <summary>
        /// Accepts any number of types and ORs one equality clause per type through
        /// QueueOrCombiner. For example, (Direct, IppDirect) matches documents whose type string is
        /// either name.
        /// </summary>
        public List<IQueue> GetAllForTypes(params QueueType[] types)
        {
            var foundQueues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();


            var queryBuilder = new QueryOrCombiner();
            foreach (var type in types)
            {
                queryBuilder.Add(Query.EQ("type", type.ToString()));
            }

            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(queryBuilder.CombinedQuery);
            cursorQueues.SetSortOrder(SortBy.Ascending("name_sort", "name"));
            foreach (var q in cursorQueues)
                foundQueues.Add(new Queue(q));

            return foundQueues;
        }

        /// <summary>
        /// Defines which queues count as IPP: IppVirtual, IppDirect, and EbxDirect queues that have
        /// a non-null "ipp_queue" and a non-null device id. The same condition is repeated in the
        /// IPP and Chrome selection boxes and in GetAllIppQueuesForMonitor, so changing it means
        /// editing every copy.
        /// </summary>
        public List<IQueue> GetAllIppQueues()
        {
            var foundQueues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();


            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.Or(
                    Query.EQ("type", QueueType.IppVirtual.ToString()),
                    Query.EQ("type", QueueType.IppDirect.ToString()),
                    Query.And(
                        Query.EQ("type", QueueType.EbxDirect.ToString()),
                        Query.Exists("ipp_queue"),
                        Query.NE("ipp_queue", BsonNull.Value),
                        Query.NE("ebx_device_id", BsonNull.Value)
                    )
                )
            );

            foreach (var q in cursorQueues)
                foundQueues.Add(new Queue(q));

            return foundQueues;
        }

        /// <summary>
        /// Applies the same IPP condition as GetAllIppQueues, restricted to one monitor.
        /// </summary>
        public List<IQueue> GetAllIppQueuesForMonitor(OID monitorId)
        {
            var foundQueues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();


            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    Query.EQ("monitor_id", monitorId.ToBoid()),
                Query.Or(
                    Query.EQ("type", QueueType.IppVirtual.ToString()),
                    Query.EQ("type", QueueType.IppDirect.ToString()),
                    Query.And(
                        Query.EQ("type", QueueType.EbxDirect.ToString()),
                        Query.Exists("ipp_queue"),
                        Query.NE("ipp_queue", BsonNull.Value),
                        Query.NE("ebx_device_id", BsonNull.Value)
                    )
                )
            ));

            foreach (var q in cursorQueues)
                foundQueues.Add(new Queue(q));

            return foundQueues;
        }

        /// <summary>
        /// Filters in memory after loading every IPP queue. Queues without "is_personalizable"
        /// count as not personalizable, because that getter defaults to false.
        /// </summary>
        public List<IQueue> GetAllPersonalizableIppQueues()
        {
            return GetAllIppQueues().Where(queue => queue.IsPersonalizable).ToList();
        }

        /// <summary>
        /// Each read runs the full IPP query again, so callers that read it repeatedly pay for a
        /// database round trip every time.
        /// </summary>
        public bool HasPersonalizableIppQueues
        {
            get { return (GetAllPersonalizableIppQueues().Count > 0); }
        }

        /// <summary>
        /// Query.NE("direct.auto_detect_ip", false) also matches queues where the field is missing,
        /// which agrees with the AutoDetectIp getter's default of true. A queue is left out only
        /// when auto-detection was explicitly set to false.
        /// </summary>
        public List<IQueue> GetAllDirectQueuesToGetIps(OID monitorOid)
        {
            var queues = new List<IQueue>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    Query.Or(
                        Query.EQ("type", QueueType.Direct.ToString()),
                        Query.EQ("type", QueueType.IppDirect.ToString())
                    ),
                    Query.EQ("monitor_id", monitorOid.ToBoid()),
                    Query.NE("direct.auto_detect_ip", false)
                ));
            foreach (var q in cursorQueues)
                queues.Add(new Queue(q));

            return queues;
        }

        /// <summary>
        /// Collects the queues referenced by the given devices, with each queue Oid kept once and
        /// in first-seen order across the devices. It runs one query per device, and the duplicate
        /// check scans the result list for every queue.
        /// </summary>
        public List<IQueue> GetDistinctQueues(List<IDevice> devices)
        {
            var distinctQueues = new List<IQueue>();
            devices.ForEach(delegate(IDevice device)
            {
                GetAllForOIDs(device.QueueIds).ForEach(delegate(IQueue queue)
                {
                    if (!(from q in distinctQueues select q.Oid).Contains(queue.Oid))
                    {
                        distinctQueues.Add(queue);
                    }
                });
            });
            return distinctQueues;
        }

        /// <summary>
        /// Matches only documents whose "instant_print_allowed" is stored as true. A missing field
        /// is not matched, consistent with the getter's default of false.
        /// </summary>
        public List<IQueue> GetAllInstantPrintAllowed()
        {
            var queues = new List<IQueue>();
            var database = new MongoDbClient().GetDatabase();
            var queueBsons = database.GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ("instant_print_allowed", true));
            foreach (var queueBson in queueBsons)
                queues.Add(new Queue(queueBson));

            return queues;
        }

        /// <summary>
        /// Goes through the devices that allow instant print rather than the queue flag used by
        /// GetAllInstantPrintAllowed, so the two methods can return different sets.
        /// </summary>
        public List<IQueue> GetAllInstantPrintAvailable()
        {
            return GetDistinctQueues(new DeviceFactory().GetAllInstantPrintAllowed());
        }

        /// <summary>
        /// Both this method and GetQueuesForSelectionBox use the handler without any extra filter,
        /// so they return the same JSON for the same arguments.
        /// </summary>
        public JObject GetTemporaryInstantPrintQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            return selectionBoxHandler.GetJson();
        }

        public JObject GetQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Narrows the selection box to IPP queues using the same condition as GetAllIppQueues.
        /// </summary>
        public JObject GetIppQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.Or(Query.EQ("type", QueueType.IppVirtual.ToString()),
                                                       Query.EQ("type", QueueType.IppDirect.ToString()),
                                                       Query.And(
                                                           Query.EQ("type", QueueType.EbxDirect.ToString()),
                                                           Query.Exists("ipp_queue"),
                                                           Query.NE("ipp_queue", BsonNull.Value),
                                                           Query.NE("ebx_device_id", BsonNull.Value)
                                                       )
                            ));
            
            return selectionBoxHandler.GetJson();
        }

        public JObject GetVirtualQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.Or(
                                                  Query.EQ("type", QueueType.Virtual.ToString()),
                                                  Query.EQ("type", QueueType.IppVirtual.ToString())
                                              ));
            
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Offers the queues that can take uploads on the local monitor: Direct, Virtual,
        /// IppVirtual, and Ebx queues that have a device but no "ipp_queue" field. Without a local
        /// monitor it falls back to the Windows queue list across all monitors.
        /// </summary>
        public JObject GetVirtualQueuesForUploadSelectionBox(ISelectionBoxParameters args, OID localMonitorId)
        {

            if (localMonitorId == null)
            {
                return GetWindowsQueuesForSelectionBox(args);
            }

            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            // Each ExtendQueryBy call adds another condition, so the monitor filter and the type
            // alternatives below must both hold.
            selectionBoxHandler.ExtendQueryBy(Query.EQ("monitor_id", localMonitorId.ToBoid()));
            selectionBoxHandler.ExtendQueryBy(Query.Or(
                Query.EQ("type", QueueType.Direct.ToString()),
                Query.EQ("type", QueueType.Virtual.ToString()),
                Query.And(
                    Query.EQ("type", QueueType.EbxDirect.ToString()),
                    Query.NotExists("ipp_queue"),
                    Query.NE("ebx_device_id", BsonNull.Value)
                    ),
                Query.EQ("type", QueueType.IppVirtual.ToString())
            ));
            
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Unlike the upload variant, a missing local monitor is an error here, and the exception
        /// is thrown before any query runs.
        /// </summary>
        public JObject GetVirtualQueuesForChromeSelectionBox(ISelectionBoxParameters args, OID localMonitorId)
        {
            if (localMonitorId == null)
            {
                throw new Exception("No local monitor ID?");
            }

            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.EQ("monitor_id", localMonitorId.ToBoid()));
            selectionBoxHandler.ExtendQueryBy(Query.Or(
                Query.EQ("type", QueueType.IppVirtual.ToString()),
                Query.EQ("type", QueueType.IppDirect.ToString()),
                Query.And(
                    Query.EQ("type", QueueType.EbxDirect.ToString()),
                    Query.Exists("ipp_queue"),
                    Query.NE("ipp_queue", BsonNull.Value),
                    Query.NE("ebx_device_id", BsonNull.Value)
                )
            ));

            return selectionBoxHandler.GetJson();
        }



        /// <summary>
        /// Offers plain Virtual and EbxDirect queues, with no IPP check on the Ebx queues and no
        /// IppVirtual queues.
        /// </summary>
        public JObject GetEbxAndVirtualQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.Or(
                                                  Query.EQ("type", QueueType.Virtual.ToString()),
                                                  Query.EQ("type", QueueType.EbxDirect.ToString())
                                              ));
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Returns a bare JSON array through GetJsonArray, unlike the other selection-box methods,
        /// which return the handler's JSON object.
        /// </summary>
        public JArray GetDirectQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            SelectionBoxHandler selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.Or(Query.EQ("type", QueueType.Direct.ToString()),
                                                        Query.EQ("type", QueueType.IppDirect.ToString())
                                                    ));
            return selectionBoxHandler.GetJsonArray();
        }

        /// <summary>
        /// Direct, Virtual, and Ebx queues without an "ipp_queue" field count as Windows queues
        /// here, the complement of the Ebx part of the IPP condition.
        /// </summary>
        public JObject GetWindowsQueuesForSelectionBox(ISelectionBoxParameters args)
        {
            SelectionBoxHandler selectionBoxHandler = new SelectionBoxHandler(args, this);
            selectionBoxHandler.ExtendQueryBy(Query.Or(Query.EQ("type", QueueType.Direct.ToString()),
                                                        Query.EQ("type", QueueType.Virtual.ToString()),
                                                        Query.And(
                                                            Query.EQ("type", QueueType.EbxDirect.ToString()),
                                                            Query.NotExists("ipp_queue"),
                                                            Query.NE("ebx_device_id", BsonNull.Value)
                                                        )
                                                    ));
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Lists the queues on a monitor that the target queue could redirect to. Without
        /// AllowRedirectToDirectOrEbx, only Virtual and IppVirtual queues other than the target
        /// qualify. With it, a Direct target that neither raw-prints nor IPP-prints still gets only
        /// virtual queues. Any other target also gets EbxDirect queues and suitable direct
        /// printers.
        /// </summary>
        public JArray GetAllFallbackQueues(OID monitorOid, IQueue targetQueue)
        {
            List<IQueue> allQueues = GetAllForMonitor(monitorOid);
            
            JArray allPossibleFallbackQueues = new JArray();

            foreach (IQueue myOneQueue in allQueues)
            {
                if (Core.App.Config.AllowRedirectToDirectOrEbx)
                {
                    // This test depends only on the target, yet it is evaluated again for every
                    // candidate. DirectOrNull creates an empty direct subdocument when none
                    // exists, so reading it on a Direct target adds that field on first access.
                    if (targetQueue.Type == QueueType.Direct && (!targetQueue.DirectOrNull.RawPrint && !targetQueue.DirectOrNull.IppPrint))
                    {
                        if ((myOneQueue.Type == QueueType.Virtual || myOneQueue.Type == QueueType.IppVirtual) &&
                            !myOneQueue.Oid.Equals(targetQueue.Oid))
                        {
                            allPossibleFallbackQueues.Add(new JObject
                            {
                                {"oid", myOneQueue.Oid.ToString()},
                                {"name", myOneQueue.Name},
                                {"type", myOneQueue.Type.ToString()}
                            });
                        }
                    }
                    else if (myOneQueue.Type == QueueType.Virtual || myOneQueue.Type == QueueType.IppVirtual || myOneQueue.Type == QueueType.EbxDirect)
                    {
                        if (!myOneQueue.Oid.Equals(targetQueue.Oid))
                        {
                            allPossibleFallbackQueues.Add(new JObject
                            {
                                {"oid", myOneQueue.Oid.ToString()},
                                {"name", myOneQueue.Name},
                                {"type", myOneQueue.Type.ToString()}
                            });
                        }
                    }
                    else if ((myOneQueue.Type == QueueType.Direct || myOneQueue.Type == QueueType.IppDirect) && 
                        myOneQueue.DirectOrNull != null &&
                        !myOneQueue.Oid.Equals(targetQueue.Oid) && 
                        !myOneQueue.DirectOrNull.FallbackQueueID.Equals(targetQueue.Oid) &&
                        !myOneQueue.DirectOrNull.IsSnmpAccounted &&
                        myOneQueue.DirectOrNull.IsSnmpEnabled &&
                        (
                        myOneQueue.DirectOrNull.RawPrint || myOneQueue.DirectOrNull.IppPrint
                        )
                      )
                    {
                        allPossibleFallbackQueues.Add(new JObject
                        {
                            {"oid", myOneQueue.Oid.ToString()},
                            {"name", myOneQueue.Name},
                            {"type", myOneQueue.Type.ToString()}
                        });
                    }
                }
                else
                {
                    if (myOneQueue.Type == QueueType.Virtual || myOneQueue.Type == QueueType.IppVirtual)
                    {
                        if (!myOneQueue.Oid.Equals(targetQueue.Oid))
                        {
                            allPossibleFallbackQueues.Add(new JObject
                            {
                                {"oid", myOneQueue.Oid.ToString()},
                                {"name", myOneQueue.Name},
                                {"type", myOneQueue.Type.ToString()}
                            });
                        }
                    }
                }
            }
            return allPossibleFallbackQueues;
        }

        /// <summary>
        /// Lists redirect candidates for an Ebx device. It finds the monitor through the device's
        /// first Ebx queue and then applies the same rules as GetAllFallbackQueues, excluding every
        /// queue of that device instead of a single target. A device with no Ebx queues yields an
        /// empty array. Unlike GetAllFallbackQueues, entries carry only oid and name.
        /// </summary>
        public JArray GetAllFallbackQueuesForDevice(IDevice device)
        {
            JArray allPossibleFallbackQueues = new JArray();

            //AllQueues for that Device
            List<OID> allQueuesForDevice = GetAllEbxForSolvimexDevice(device.Oid).Select(q => q.Oid).ToList();

            if (allQueuesForDevice.Count > 0)
            {
                //QueueTheDeviceWasAddedUnder
                IQueue queue = this.FindByOID(allQueuesForDevice[0]);
                //AllQueues
                List<IQueue> allQueuesForMonitor = GetAllForMonitor(queue.MonitorID);

                // Direct printers whose fallback already points at one of the device's queues are
                // skipped, which prevents a redirect loop between the device and that printer.
                foreach (IQueue myOneQueue in allQueuesForMonitor)
                {
                    if (Core.App.Config.AllowRedirectToDirectOrEbx)
                    {
                        if (myOneQueue.Type == QueueType.Virtual || myOneQueue.Type == QueueType.IppVirtual || myOneQueue.Type == QueueType.EbxDirect)
                        {
                            if (!allQueuesForDevice.Contains(myOneQueue.Oid))
                            {
                                allPossibleFallbackQueues.Add(new JObject
                                {
                                    {"oid", myOneQueue.Oid.ToString()},
                                    {"name", myOneQueue.Name}
                                });
                            }
                        }
                        else if ((myOneQueue.Type == QueueType.Direct || myOneQueue.Type == QueueType.IppDirect) && 
                            myOneQueue.DirectOrNull != null &&
                            !allQueuesForDevice.Contains(myOneQueue.Oid) &&
                            !allQueuesForDevice.Contains(myOneQueue.DirectOrNull.FallbackQueueID) &&
                            !myOneQueue.DirectOrNull.IsSnmpAccounted &&
                            myOneQueue.DirectOrNull.IsSnmpEnabled &&
                            (
                            myOneQueue.DirectOrNull.RawPrint || myOneQueue.DirectOrNull.IppPrint
                            )
                          )
                        {
                            allPossibleFallbackQueues.Add(new JObject
                            {
                                {"oid", myOneQueue.Oid.ToString()},
                                {"name", myOneQueue.Name}
                            });
                        }
                    }
                    else
                    {
                        if (myOneQueue.Type == QueueType.Virtual || myOneQueue.Type == QueueType.IppVirtual)
                        {
                            if (!allQueuesForDevice.Contains(myOneQueue.Oid))
                            {
                                allPossibleFallbackQueues.Add(new JObject
                                {
                                    {"oid", myOneQueue.Oid.ToString()},
                                    {"name", myOneQueue.Name}
                                });
                            }
                        }
                    }

                }
            }
            return allPossibleFallbackQueues;
        }

        /// <summary>
        /// A null query is replaced by Exists("_id"), which every stored document satisfies, so
        /// null means counting the whole collection.
        /// </summary>
        private long GetCountFor(IMongoQuery query)
        {
            IMongoQuery populatedQuery = (query == null) ? Query.Exists("_id") : query;
            var db = new MongoDbClient().GetDatabase();
            return db.GetCollection(CollectionName).Count(populatedQuery);
        }


        /// <summary>
        /// Points every queue not yet on newMonitorId at that monitor in a single multi-document
        /// update. A failed write is logged and thrown as a MongoException. Success is logged only
        /// when at least one document changed, so repeated calls stay silent.
        /// </summary>
        public void PatchMoveToSmallBusiness(OID newMonitorId)
        {
            var db = new MongoDbClient().GetDatabase();
            var result = db.GetCollection(CollectionName).Update(Query.NE("monitor_id", newMonitorId.ToObjectId()),
                Update.Set("monitor_id", newMonitorId.ToObjectId()), UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else if (result.DocumentsAffected != 0)
            {
                Logger.System().Info("[{0}] Patch {1} queue(-s) with correct {2}: '{3}'", SmallBusiness.StaticUid, result.DocumentsAffected, "MONITOR_ID", newMonitorId);
            }
        }

        /// <summary>
        /// The update is the same as PatchMoveToSmallBusiness; only the log line differs, since
        /// this one omits the SmallBusiness prefix.
        /// </summary>
        public void PatchMoveFromSmallBusiness(OID newMonitorId)
        {
            var db = new MongoDbClient().GetDatabase();
            var result = db.GetCollection(CollectionName).Update(Query.NE("monitor_id", newMonitorId.ToObjectId()),
                Update.Set("monitor_id", newMonitorId.ToObjectId()), UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else if (result.DocumentsAffected != 0)
            {
                Logger.System().Info("Patch {0} queue(-s) with correct {1}: '{2}'", result.DocumentsAffected, "MONITOR_ID", newMonitorId);
            }
        }

        #region Write

        /// <summary>
        /// Creates a queue, or returns the existing one with the same name on the same monitor
        /// without changing its type or other fields. A null or empty name skips all database work
        /// and throws. Wrapping the work in RequestStart keeps the lookup and the insert on one
        /// connection of the legacy driver.
        /// </summary>
        public IQueue Create(IMonitor monitor, string name, QueueType type)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var db = new MongoDbClient().GetDatabase();
                using (db.RequestStart())
                {
                    var collection = db.GetCollection(CollectionName);
                    var bsonQueue = collection.FindOneAs<BsonDocument>(Query.And(
                        Query.EQ("name", name),
                        Query.EQ("monitor_id", monitor.Oid.ToBoid())
                    ));
                    if (bsonQueue == null)
                    {
                        bsonQueue = new BsonDocument();
                        bsonQueue["name"] = name;
                        // Stores the lowercased name, which the name-ordered finders sort on
                        // first.
                        bsonQueue["name_sort"] = name.ToLower();
                        bsonQueue["monitor_id"] = monitor.Oid.ToBoid();
                        bsonQueue["monitor_id_hrn"] = monitor.HostName;
                        bsonQueue["type"] = type.ToString();
                        // Set from local time; CompareTo orders queues by this value.
                        bsonQueue["created"] = DateTime.Now;
                        if (Core.App.Config.CloudMode)
                        {
                            // In cloud mode, new queues start with a positive cleanup interval,
                            // which makes virtual ones visible to GetAllVirtualForJobCleaner.
                            bsonQueue["delete_jobs_after_hours"] = 24;
                        }

                        #region create subsections for type
                        // Only the printer-backed types get an empty "direct" subdocument at
                        // creation. Other types get one later if DirectOrNull is ever read on
                        // them.
                        switch (type)
                        {
                            case QueueType.Direct:
                            case QueueType.EbxDirect:
                            case QueueType.IppDirect:
                            {
                                bsonQueue["direct"] = new BsonDocument();
                                break;
                            }
                        }
                        
                        #endregion

                        var result = collection.Insert(bsonQueue, WriteConcern.Acknowledged);
                        if (!result.Ok)
                        {
                            Logger.General().Error(null, "Error: " + result.ErrorMessage);
                            throw new MongoException(result.ErrorMessage);
                        }
                    }

                    return new Queue(bsonQueue);
                }
            }

            throw new Exception("empty name for queue is not allowed");
        }

        /// <summary>
        /// Deletes queues by id and returns how many documents were removed, which can be lower
        /// than oids.Count when some ids no longer exist. An empty list returns 0 without opening
        /// the database.
        /// </summary>
        public long Delete(List<OID> oids)
        {
            if (oids.Count == 0) return 0;

            var db = new MongoDbClient().GetDatabase();
            var collection = db.GetCollection(CollectionName);

            var nameList = new List<string>();

            // The names are read before removal because the documents are gone afterwards, and the
            // log line needs them.
            var bsons = collection.FindAs<BsonDocument>(
                Query.In("_id",
                         new BsonArray(oids))
                )
                .SetFields(Fields.Include("name"));

            foreach (var job in bsons)
            {
                if (job.Contains("name"))
                    nameList.Add(job["name"].AsString);
            }


            var result = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            // The count in this log line is the number of ids requested, not DocumentsAffected.
            Logger.General().Info(null, string.Format("{0} queues deleted: '{1}'", oids.Count, string.Join("', '", nameList.ToArray())));

            // Runs only after the remove call returns without error. A failed remove throws
            // earlier, so this step is skipped.
            Core.App.Remover.DeleteQueues(oids);
            
            
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Resolves the current batch selection of a paginated list into queue ids, projecting only
        /// "_id" to keep the cursor small. GetOidsForBatchOperation performs the same steps.
        /// </summary>
        public List<OID> GetOidsForBatchQuery(IPaginatedListParameters args)
        {
            var query = new PaginatedListHandler(this).CreateBatchQuery(args);
            var oids = new List<OID>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    query
                    )
                );
            cursorQueues.Fields = new FieldsBuilder().Include("_id");
            foreach (var q in cursorQueues)
                oids.Add(new BOID(q["_id"].AsObjectId));

            return oids;
        }

        /// <summary>
        /// Compares the number of Direct and IppDirect queues across all monitors with the license
        /// limit, using the same rules as GetAllForMonitorAndCheckLicense. When the count is over
        /// the limit, it removes every queue past the limit.
        /// </summary>
        public void UpdateLicenses()
        {
            var _hardQueues = GetAllForTypes(QueueType.Direct, QueueType.IppDirect);
            var licenses = Core.App.Installation.MaxQueuesInTrial;
            if (ApplicationInfo.Product.Name == "talleZo")
            {
                licenses = Core.App.Installation.PrinterLicensesCount;
            }
            else if (Core.App.Installation.LicenseMode == Core.App.Installation.Mode.Licensed)
            {
                licenses = Core.App.Installation.Queues;
            }
            else if (Core.App.Installation.TrialDaysLeft <= 0 &&
                     ApplicationInfo.Product.Name == "MOPS")
                licenses = 0;


            if (_hardQueues.Count > licenses)
            {
                Logger.System().Error("not enough queue licenses");

                var toChange = new Map<OID, List<IQueue>>();

                // GetAllForTypes sorts by name, so the first licenses queues in case-insensitive
                // name order survive. With a limit of 3 and hard queues A, B, C, D, E, queues D
                // and E are grouped by their monitor and removed. A limit of 0 removes them all.
                _hardQueues.Skip(licenses).ToList().ForEach(delegate(IQueue queue)
                {
                    var oid = queue.MonitorID;
                    if (!toChange.ContainsKey(oid)) toChange.Add(oid, new List<IQueue>());
                    toChange[oid].Add(queue);
                });
                foreach (var kvp in toChange)
                {
                    // Each monitor is asked once to stop monitoring its listed queues. A missing
                    // monitor is skipped, and a connection error is only logged; in both cases its
                    // queues are still deleted below.
                    var monitor = new MonitorFactory().FindByOID(kvp.Key);
                    if (monitor != null)
                    {
                        try
                        {
                            new PrinterManagerConnector(monitor.IpAddress, monitor.Port).StopMonitoring(kvp.Value);
                        }
                        catch (Exception ex)
                        {
                            Logger.General().Error(null, ex);
                        }
                    }
                }

                var oids = new List<OID>();
                foreach (var kvp in toChange)
                {
                    // The loop variable is typed as the concrete Queue. That cast holds because
                    // every item came from GetAllForTypes, which only builds Queue objects.
                    foreach (Queue queue in kvp.Value)
                    {
                        oids.Add(queue.Oid);
                    }
                }

                if (oids.Count > 0)
                {
                    // Netcard references are cleared after the queue documents are removed. If
                    // Delete throws, the netcards keep their references.
                    this.Delete(oids);
                    new NetcardFactory().RemoveTargetQueueFrom(oids);
                }
            }
        }

        /// <summary>
        /// Refreshes the stored monitor host name on all of the monitor's queues in one
        /// multi-document update. Unlike the patch methods, the write result is not checked here.
        /// </summary>
        public void UpdateHrnFieldForMonitor(IMonitor monitor, string hrnHostName)
        {
            var database = new MongoDbClient().GetDatabase();
            var collection = database.GetCollection(CollectionName);
            var query = Query.EQ("monitor_id", monitor.Oid.ToBoid());
            var fieldUpdate = Update.Set("monitor_id_hrn", hrnHostName);
            collection.Update(query, fieldUpdate, UpdateFlags.Multi, WriteConcern.Acknowledged);
        }

        /// <summary>
        /// Copies the given queue's price table onto every other Direct and IppDirect queue and
        /// returns how many queues received it. A source queue without a direct section copies
        /// nothing and returns 0.
        /// </summary>
        public int CloneDirectPrices(IQueue queue)
        {
            if (queue.DirectOrNull == null) return 0;

            var prices = queue.DirectOrNull.Prices;
            var queues = GetAllForTypes(QueueType.Direct, QueueType.IppDirect);
            int count = 0;
            foreach (var q in queues)
            {
                if (queue.Oid.Equals(q.Oid) || q.DirectOrNull == null) continue;
                // SetAllFormats replaces the target's whole price array, so formats the target had
                // but the source lacks are lost.
                q.DirectOrNull.SetAllFormats(prices);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Turns the form arguments into "direct.*" field values. Only keys whose value is
        /// non-empty are written, and each value goes through ParseBool, so "TRUE" becomes true
        /// while "yes" or "1" become false.
        /// </summary>
        public long MultipleChangeQueueSettings(List<OID> oids, Map<string, string> args)
        {
            var strValue = new Map<string, BsonValue>();

            var colorBW = args.GetStringValue("bw_print");
            if (!string.IsNullOrEmpty(colorBW))
                strValue.Add("direct.bw_printer", ParseBool(colorBW));

            var duplex = args.GetStringValue("duplex");
            if (!string.IsNullOrEmpty(duplex))
                strValue.Add("direct.duplex_enabled", ParseBool(duplex));

            var copy = args.GetStringValue("copy");
            if (!string.IsNullOrEmpty(copy))
                strValue.Add("direct.copy_mode_enabled", ParseBool(copy));

            var print = args.GetStringValue("print");
            if (!string.IsNullOrEmpty(print))
                strValue.Add("direct.print_mode_enabled", ParseBool(print));

            var scan = args.GetStringValue("scan");
            if (!string.IsNullOrEmpty(scan))
                strValue.Add("direct.scan_mode_enabled", ParseBool(scan));

            var usb2print = args.GetStringValue("usb2print");
            if (!string.IsNullOrEmpty(usb2print))
                strValue.Add("direct.usb2print_enabled", ParseBool(usb2print));

            var snmpAccounting = args.GetStringValue("snmp");
            if (!string.IsNullOrEmpty(snmpAccounting))
                strValue.Add("direct.snmp_accounting", ParseBool(snmpAccounting));

            return MultipleUpdate(oids, strValue);
        }

        /// <summary>
        /// Deletes EbxDirect queues that have no device id, or whose device id has no document in
        /// the "device" collection. Any exception is logged and swallowed, so a failure leaves the
        /// queues as they were and nothing reaches the caller.
        /// </summary>
        public void RemoveUnassignedEbxQueues()
        {
            try
            {
                List<IQueue> ebxQueues = GetAllForType(QueueType.EbxDirect);
                List<OID> unassignedOids = new List<OID>();
                foreach (IQueue queue in ebxQueues)
                {
                    if (queue.TargetDeviceID.IsNull)
                    {
                        unassignedOids.Add(queue.Oid);
                    }

                    // Check if the terminal monitoring device exists
                    var deviceBson = new MongoDbClient().GetDatabase().GetCollection("device").FindOneAs<BsonDocument>(Query.EQ("_id", queue.TargetDeviceID.ToBoid()));
                    if (deviceBson == null)
                    {
                        unassignedOids.Add(queue.Oid);
                    }
                }

                if (unassignedOids.Count > 0)
                {
                    long i = Delete(unassignedOids);
                    Logger.System().Info("   {0} EbxQueues deleted", i);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

        /// <summary>
        /// Applies the same field values to many queues. With no fields, it logs and returns 0
        /// without a write. The id list is first narrowed to named queues of type Direct, so
        /// IppDirect and other types in oids are left unchanged.
        /// </summary>
        private long MultipleUpdate(List<OID> oids, Map<string, BsonValue> updates)
        {
            if (updates.Count == 0)
            {
                Logger.Management().Info(string.Format("Multiple update invoked with no update fields"));
                return 0;
            }

            var database = new MongoDbClient().GetDatabase();
            var collection = database.GetCollection(CollectionName);
            var results = collection.FindAs<BsonDocument>(Query.And(
                Query.In("_id", new BsonArray(oids)),
                Query.EQ("type", QueueType.Direct.ToString())
            )).SetFields(Fields.Include("name"));
            var names = new List<string>();
            var list = new List<OID>();
            foreach (var q in results)
            {
                if (q.Contains("name"))
                {
                    names.Add(q["name"].AsString);
                    list.Add(new BOID(q["_id"].AsObjectId));
                }
            }

            var log = new List<string>();
            log.Add(string.Format(" Multiple update for {0} direct queues: '{1}'.", names.Count,
                string.Join("', '", names.ToArray())));
            EventLogger.Info(string.Format(" Multiple update for {0} direct queues: '{1}'.", names.Count,
                string.Join("', '", names.ToArray())));
            // One $set per field is collected into a single update, and each field is also added
            // to the log list.
            var update = new UpdateBuilder();
            foreach (KeyValuePair<string, BsonValue> update_value in updates)
            {
                update.Set(update_value.Key, update_value.Value);
                log.Add(string.Format("  '{0}' > '{1}'", update_value.Key, update_value.Value));
            }
            var result = collection.Update(Query.In("_id", new BsonArray(list)),
                                           update,
                                           UpdateFlags.Multi,
                                           WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            else
            {
                // With two or more fields, the header and per-field lines are logged as a list;
                // with one field, they are joined into a single line. For example, two fields give
                // three list entries, one header and two field lines.
                if (updates.Count > 1)
                {
                    Logger.Management().Info(log);
                }
                else
                {
                    Logger.Management().Info(string.Join("",log.ToArray()));
                }
            }

            return result.DocumentsAffected;
        }

        public List<OID> GetOidsForBatchOperation(IPaginatedListParameters args)
        {
            var query = new PaginatedListHandler(this).CreateBatchQuery(args);
            var oids = new List<OID>();

            var db = new MongoDbClient().GetDatabase();
            var cursorQueues = db.GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(
                    query
                    )
                );
            cursorQueues.Fields = new FieldsBuilder().Include("_id");
            foreach (var q in cursorQueues)
                oids.Add(new BOID(q["_id"].AsObjectId));

            return oids;
        }

        /// <summary>
        /// Returns the first queue flagged as local storage, or null if none is flagged.
        /// </summary>
        public IQueue GetLocalStorageQueue()
        {
            return FindOne(Query.EQ("is_local_storage", true));
        }

        /// <summary>
        /// Only a case-insensitive "true" yields true. A null argument throws, which is why every
        /// caller checks IsNullOrEmpty first.
        /// </summary>
        public static bool ParseBool(string strValue)
        {
            return (strValue.ToLowerInvariant() == "true");
        }

        #endregion

        /// <summary>
        /// Wraps one queue document. Reads come from the in-memory BSON through the DBBson helpers,
        /// and setters go through the matching Set helpers of the base class.
        /// </summary>
        private sealed class Queue : DBBson, IQueue, IComparable<IQueue>
        {
            #region Keys

            /// <summary>
            /// Field names as stored in MongoDB. The keys from FALLBACK_QUEUE_ID on are looked up
            /// inside the "direct" subdocument or a price entry, not at the top level.
            /// </summary>
            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string TYPE = "type";
                internal const string MONITOR_ID = "monitor_id";
                internal const string PATH = "path";
                internal const string DIRECT = "direct";
                internal const string EBX_DEVICE_ID = "ebx_device_id";
                internal const string DELETE_JOBS_AFTER_HOURS = "delete_jobs_after_hours";
                internal const string CREATED = "created";

                // direct queue related stuff
                internal const string FALLBACK_QUEUE_ID = "v_queue_id";
                internal const string NOTIFY_USER_FAILED_JOBS = "notify_user_failed_jobs";
                internal const string PRICES = "prices";
                internal const string FORMAT = "format";
                internal const string COLOR_SIMPLEX = "color_simplex";
                internal const string COLOR_DUPLEX = "color_duplex";
                internal const string BLACK_SIMPLEX = "black_simplex";
                internal const string BLACK_DUPLEX = "black_duplex";
                internal const string COUNT_BW = "count_bw";
                internal const string COUNT_COLOR = "count_color";
                internal const string READ_TIME = "read_time";
                internal const string SNMP_ACCOUNTING = "snmp_accounting";
                internal const string SNMP_ENABLED = "snmp_enabled";
                internal const string SNMP_IP_ADDRESS = "snmp_ip_address";
                internal const string SNMP_DEVICE_TYPE = "snmp_device_type";
                internal const string SERIAL = "serial";
                internal const string MODEL = "model";
                internal const string DESCRIPTION = "description";
                internal const string NAME_FOR_REPORT = "name_for_report";
                internal const string LOCATION = "location";
                internal const string ACCEPTS_UPLOADS = "accepts_uploads";
                internal const string SNMP_TABLE_ID = "snmp_table_id";
                internal const string PRICE_TABLE_ID = "price_table_id";
                internal const string AUTO_DETECT_IP = "auto_detect_ip";
                internal const string BW_PRINTER = "bw_printer";
                internal const string RAW_PRINT = "raw_print";
                internal const string IP_ADDRESS = "ip_address";
                internal const string IS_PERSONALIZABLE = "is_personalizable";
                internal const string IS_SHOWN_IN_CHROME = "is_shown_in_chrome";
                internal const string IS_LOCAL_STORAGE = "is_local_storage";
                internal const string DELETE_COMMAND = "delete_command";
                internal const string IPP_QUEUE = "ipp_queue";
                internal const string INSTANT_PRINT_ALLOWED = "instant_print_allowed";
                internal const string IPP_PRINTER_URL = "ipp_printer_url";
                internal const string IPP_PRINT = "ipp_print";
                internal const string WRITE_COMMUNITY = "write_community";
                internal const string DUPLEX_ENABLED = "duplex_enabled";
                internal const string COPY_MODE_ENABLED = "copy_mode_enabled";
                internal const string PRINT_MODE_ENABLED = "print_mode_enabled";
                internal const string SCAN_MODE_ENABLED = "scan_mode_enabled";
                internal const string USB2PRINT_ENABLED = "usb2print_enabled";

                internal const string SET_DRAWER = "set_drawer";
                internal const string SET_PAPER_SIZE = "set_paper_size";
                internal const string SET_PAPER_TYPE = "set_paper_type";
                internal const string SET_SCALING_TYPE = "set_scaling_type";
                internal const string CONVERT_IMAGE_SIZE = "convert_image_size";
            }

            #endregion

            #region DB-stuff
            
            /// <summary>
            /// Caches the DirectBson wrapper so repeated DirectOrNull reads return the same object
            /// over the same subdocument.
            /// </summary>
            private DirectBson direct = null;

            #endregion

            internal Queue(BsonDocument queueBson) : base(queueBson, CollectionName)
            {
            }

            #region Value Bindings

            #region Local

            public string Name
            {
                get { return GetAsString(Keys.NAME); }
                set { SetSortableString(Keys.NAME, value); }
            }

            public QueueType Type
            {
                get { return GetAsString(Keys.TYPE).Parse<QueueType>(); }
            }


            public OID MonitorID
            {
                get { return GetAsOID(Keys.MONITOR_ID); }
            }

            public string Path
            {
                get { return GetAsString(Keys.PATH); }
                set { SetString(Keys.PATH, value); }
            }

            // abstract binding
            public IDirectQueue DirectOrNull
            {
                // Reading this property is not side-effect free. If the document has no "direct"
                // key, an empty subdocument is set locally and passed to UpdateElement, so even a
                // Virtual queue gains one. Null is returned only when "direct" is stored as BSON
                // null.
                get
                {
                    if (!bson.Contains(Keys.DIRECT))
                    {
                        bson[Keys.DIRECT] = new BsonDocument();
                        UpdateElement(Keys.DIRECT, bson[Keys.DIRECT]);
                    }

                    // The Contains check always passes after the block above, so only the
                    // BSON-null test can lead to a null result.
                    if (bson.Contains(Keys.DIRECT) && !bson[Keys.DIRECT].IsBsonNull)
                    {
                        if (direct != null) return direct;
                        return direct = new DirectBson(this);
                    }

                    return null;
                }
            }
            
            public bool AcceptsUploads
            {
                get { return GetAsBool(Keys.ACCEPTS_UPLOADS, false); }
                set { SetBool(Keys.ACCEPTS_UPLOADS, value); }
            }

            public bool IsPersonalizable
            {
                get { return GetAsBool(Keys.IS_PERSONALIZABLE, false); }
                set { SetBool(Keys.IS_PERSONALIZABLE, value); }
            }

            public bool IsShownInChrome
            {
                get { return GetAsBool(Keys.IS_SHOWN_IN_CHROME, false); }
                set { SetBool(Keys.IS_SHOWN_IN_CHROME, value); }
            }


            public OID TargetDeviceID
            {
                get { return GetAsOID(Keys.EBX_DEVICE_ID); }
                set { SetOID(Keys.EBX_DEVICE_ID, value); }
            }

            public int DeleteJobsAfterHours
            {
                get { return GetAsInt(Keys.DELETE_JOBS_AFTER_HOURS); }
                set { SetInt(Keys.DELETE_JOBS_AFTER_HOURS, value); }
            }

            public string SetDrawer
            {
                get { return GetAsString(Keys.SET_DRAWER); }
                set { SetString(Keys.SET_DRAWER, value); }
            }

            public string SetPaperSize
            {
                get { return GetAsString(Keys.SET_PAPER_SIZE); }
                set { SetString(Keys.SET_PAPER_SIZE, value); }
            }

            public string SetPaperType
            {
                get { return GetAsString(Keys.SET_PAPER_TYPE); }
                set { SetString(Keys.SET_PAPER_TYPE, value); }
            }

            public string SetScalingType
            {
                get { return GetAsString(Keys.SET_SCALING_TYPE); }
                set { SetString(Keys.SET_SCALING_TYPE, value); }
            }

            public AsposePaperFormat ConvertImageSize
            {
                // A missing or unparseable value falls back to A4, the default passed to Parse.
                get { return GetAsString(Keys.CONVERT_IMAGE_SIZE).Parse<AsposePaperFormat>(AsposePaperFormat.A4); }
                set { SetString(Keys.CONVERT_IMAGE_SIZE, value.ToString()); }
            }

            public string IppQueue
            {
                get { return GetAsString(Keys.IPP_QUEUE); }
                set { SetString(Keys.IPP_QUEUE, value); }
            }

            public bool IsInstantPrintAllowed
            {
                get { return GetAsBool(Keys.INSTANT_PRINT_ALLOWED, false); }
                set { SetBool(Keys.INSTANT_PRINT_ALLOWED, value); }
            }

            public bool IsLocalStorage
            {
                get { return GetAsBool(Keys.IS_LOCAL_STORAGE, false); }
                set { SetBool(Keys.IS_LOCAL_STORAGE, value); }
            }

            public DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
            }

            #endregion

            #endregion

            #region Comparison

            /// <summary>
            /// Orders queues from newest to oldest: a queue created later compares as smaller and
            /// therefore sorts first. Equal creation times compare as 0.
            /// </summary>
            public int CompareTo(IQueue compareQueue)
            {
                if (this.Created < compareQueue.Created)
                    return 1;

                if (this.Created > compareQueue.Created)
                    return -1;

                return 0;
            }

            #endregion

            #region Direct Queue Bson

            /// <summary>
            /// Exposes the fields of the "direct" subdocument. Its accessors read and write
            /// relative to that subdocument through DBNestedBson.
            /// </summary>
            public sealed class DirectBson : DBNestedBson, IDirectQueue
            {
                public DirectBson(Queue parent) : base(parent, "direct")
                {
                }

                public OID FallbackQueueID
                {
                    get { return GetAsOID(Keys.FALLBACK_QUEUE_ID); }
                    set { SetOID(Keys.FALLBACK_QUEUE_ID, value); }
                }

                public bool NotifyUserAboutFailedJobs
                {
                    get { return GetAsBool(Keys.NOTIFY_USER_FAILED_JOBS, false); }
                    set { SetBool(Keys.NOTIFY_USER_FAILED_JOBS, value); }
                }

                public bool IsSnmpAccounted
                {
                    get { return GetAsBool(Keys.SNMP_ACCOUNTING, false); }
                    set { SetBool(Keys.SNMP_ACCOUNTING, value); }
                }

                public bool IsSnmpEnabled
                {
                    // Reading the flag can write: when SNMP accounting is on, snmp_enabled is set
                    // to true first, so accounting always implies enabled, and it is then stored
                    // that way.
                    get
                    {
                        // snmp enabled = true, if snmp accounitng
                        if (GetAsBool(Keys.SNMP_ACCOUNTING, false))
                        {
                            SetBool(Keys.SNMP_ENABLED, true);
                        }
                        return GetAsBool(Keys.SNMP_ENABLED, false);
                    }
                    set { SetBool(Keys.SNMP_ENABLED, value); }
                }

                public string SnmpIpAddress
                {
                    get { return GetAsString(Keys.SNMP_IP_ADDRESS); }
                    set { SetString(Keys.SNMP_IP_ADDRESS, value); }
                }

                public string IpAddress
                {
                    get { return GetAsString(Keys.IP_ADDRESS); }
                    set { SetString(Keys.IP_ADDRESS, value); }
                }

                public bool AutoDetectIp
                {
                    // Defaults to true when unset, matching the NE-false query in
                    // GetAllDirectQueuesToGetIps.
                    get { return GetAsBool(Keys.AUTO_DETECT_IP, true); }
                    set { SetBool(Keys.AUTO_DETECT_IP, value); }
                }

                public bool BwPrinter
                {
                    get { return GetAsBool(Keys.BW_PRINTER, false); }
                    set { SetBool(Keys.BW_PRINTER, value); }
                }

                public SnmpDeviceBrand SnmpDeviceType
                {
                    get { return GetAsString(Keys.SNMP_DEVICE_TYPE).Parse<SnmpDeviceBrand>(); }
                    set { SetString(Keys.SNMP_DEVICE_TYPE, value.ToString()); }
                }

                public OID SnmpTableID
                {
                    get { return GetAsOID(Keys.SNMP_TABLE_ID); }
                    set { SetOID(Keys.SNMP_TABLE_ID, value); }
                }

                public OID PriceTableID
                {
                    get { return GetAsOID(Keys.PRICE_TABLE_ID); }
                    set { SetOID(Keys.PRICE_TABLE_ID, value); }
                }

                public string Serial
                {
                    get { return GetAsString(Keys.SERIAL); }
                    set { SetString(Keys.SERIAL, value); }
                }

                public string Model
                {
                    get { return GetAsString(Keys.MODEL); }
                    set { SetString(Keys.MODEL, value); }
                }

                public string Description
                {
                    get { return GetAsString(Keys.DESCRIPTION); }
                    set { SetString(Keys.DESCRIPTION, value); }
                }

                public string NameForReport
                {
                    get { return GetAsString(Keys.NAME_FOR_REPORT); }
                    set { SetString(Keys.NAME_FOR_REPORT, value); }
                }

                public string Location
                {
                    get { return GetAsString(Keys.LOCATION); }
                    set { SetString(Keys.LOCATION, value); }
                }

                public bool RawPrint
                {
                    // Raw printing counts as on when unset, so the fallback rules treat a fresh
                    // direct queue as raw-printing.
                    get { return GetAsBool(Keys.RAW_PRINT, true); }
                    set { SetBool(Keys.RAW_PRINT, value); }
                }

                public bool IppPrint
                {
                    get { return GetAsBool(Keys.IPP_PRINT, false); }
                    set { SetBool(Keys.IPP_PRINT, value); }
                }

                public string IppPrinterUrl
                {
                    get { return GetAsString(Keys.IPP_PRINTER_URL); }
                    set { SetString(Keys.IPP_PRINTER_URL, value); }
                }

                public string DeleteCommand
                {
                    get { return GetAsString(Keys.DELETE_COMMAND); }
                    set { SetString(Keys.DELETE_COMMAND, value); }
                }

                public string WriteCommunity
                {
                    get { return GetAsString(Keys.WRITE_COMMUNITY, String.Empty); }
                    set { SetString(Keys.WRITE_COMMUNITY, value); }
                }

                public bool DuplexEnabled
                {
                    get { return GetAsBool(Keys.DUPLEX_ENABLED, true); }
                    set { SetBool(Keys.DUPLEX_ENABLED, value); }
                }

                public bool CopyModeEnabled
                {
                    get { return GetAsBool(Keys.COPY_MODE_ENABLED, true); }
                    set { SetBool(Keys.COPY_MODE_ENABLED, value); }
                }

                public bool PrintModeEnabled
                {
                    get { return GetAsBool(Keys.PRINT_MODE_ENABLED, true); }
                    set { SetBool(Keys.PRINT_MODE_ENABLED, value); }
                }

                public bool ScanModeEnabled
                {
                    get { return GetAsBool(Keys.SCAN_MODE_ENABLED, true); }
                    set { SetBool(Keys.SCAN_MODE_ENABLED, value); }
                }

                public bool Usb2PrintEnabled
                {
                    get { return GetAsBool(Keys.USB2PRINT_ENABLED, true); }
                    set { SetBool(Keys.USB2PRINT_ENABLED, value); }
                }

                public SortedList<PaperFormat, IDirectQueuePrice> Prices
                {
                    // Builds a new SortedList on each read, keyed by paper format, with one
                    // PriceBson per array entry. Non-document entries are skipped. A missing or
                    // non-string format is parsed from an empty string, and when several entries
                    // share a format, only the first one is kept.
                    get
                    {
                        var sortedList = new SortedList<PaperFormat, IDirectQueuePrice>();
                        if (bson.Contains(Keys.PRICES) && bson[Keys.PRICES].IsBsonArray)
                        {
                            List<BsonValue> myList = bson[Keys.PRICES].AsBsonArray.ToList();
                            var i = 0;
                            myList.ForEach(delegate(BsonValue price)
                            {
                                if (price.IsBsonDocument)
                                {
                                    BsonDocument curPrice = price.AsBsonDocument;

                                    PaperFormat pformat =
                                        (curPrice.Contains(Keys.FORMAT) && curPrice[Keys.FORMAT].IsString
                                             ? curPrice[Keys.FORMAT].AsString
                                             : string.Empty).Parse<PaperFormat>();
                                    if (!sortedList.ContainsKey(pformat))
                                    {
                                        sortedList.Add(pformat,
                                                       new PriceBson(this, i++));
                                    }
                                }
                            });
                        }

                        return sortedList;
                    }
                }

                /// <summary>
                /// Adds one price entry unless the format already has one; calling it twice with A4
                /// leaves the second call as a no-op. The array is created locally first so the
                /// Prices lookup and the Add below have an array to work on.
                /// </summary>
                public void AddFormat(PaperFormat format,
                                      int blackSimplex,
                                      int blackDuplex,
                                      int colorSimplex,
                                      int colorDuplex)
                {
                    if (!bson.Contains(Keys.PRICES))
                    {
                        bson.Add(Keys.PRICES, new BsonArray());
                    }

                    if (!this.Prices.ContainsKey(format))
                    {
                        BsonDocument newPrice = new BsonDocument
                        {
                            {Keys.FORMAT, format.ToString()},
                            {Keys.BLACK_SIMPLEX, blackSimplex},
                            {Keys.BLACK_DUPLEX, blackDuplex},
                            {Keys.COLOR_SIMPLEX, colorSimplex},
                            {Keys.COLOR_DUPLEX, colorDuplex}
                        };

                        bson[Keys.PRICES].AsBsonArray.Add(newPrice);

                        PushElement(Keys.PRICES, newPrice);
                    }
                }

                public void SetAllFormats(SortedList<PaperFormat, IDirectQueuePrice> list)
                {
                    // Both the local copy and the stored element are reset here, so the following
                    // Add calls start from the new empty array.
                    bson[Keys.PRICES] = new BsonArray();
                    UpdateElement(Keys.PRICES, bson[Keys.PRICES]);

                    // Entries are written in the source list's key order. The prices are read from
                    // the source IDirectQueuePrice objects while the loop runs, as when
                    // CloneDirectPrices passes another queue's list.
                    foreach (var pair in list)
                    {
                        var pformat = pair.Key;
                        var data = pair.Value;

                        BsonDocument newPrice = new BsonDocument
                        {
                            {Keys.FORMAT, pformat.ToString()},
                            {Keys.BLACK_SIMPLEX, data.BlackSimplex},
                            {Keys.BLACK_DUPLEX, data.BlackDuplex},
                            {Keys.COLOR_SIMPLEX, data.ColorSimplex},
                            {Keys.COLOR_DUPLEX, data.ColorDuplex}
                        };

                        bson[Keys.PRICES].AsBsonArray.Add(newPrice);

                        PushElement(Keys.PRICES, newPrice);
                    }
                }

                /// <summary>
                /// Removes every entry whose format parses to the given one, both from the local
                /// array and through PullElement. The loop walks a ToList copy, so removing entries
                /// from the live array does not disturb the iteration.
                /// </summary>
                public void DeleteFormat(PaperFormat format)
                {
                    // PaperFormat.Unknown is never removed.
                    if (format == PaperFormat.Unknown) return;
                    if (!bson.Contains(Keys.PRICES))
                    {
                        bson.Add(Keys.PRICES, new BsonArray());
                    }

                    if (this.Prices.ContainsKey(format))
                    {
                        BsonDocument price = null;
                        bson[Keys.PRICES].AsBsonArray.ToList().ForEach(delegate(BsonValue item)
                                                                           {
                                                                               if (item.IsBsonDocument)
                                                                               {
                                                                                   price = item.AsBsonDocument;
                                                                                   var itemFormat =
                                                                                       (price.Contains(Keys.FORMAT) &&
                                                                                        price[Keys.FORMAT].IsString
                                                                                            ? price[Keys.FORMAT]
                                                                                                  .AsString
                                                                                            : string.Empty).Parse
                                                                                           <PaperFormat>();
                                                                                   if (itemFormat == format)
                                                                                   {
                                                                                       bson[Keys.PRICES].AsBsonArray.
                                                                                           Remove(item);
                                                                                       PullElement(Keys.PRICES, item);
                                                                                   }
                                                                               }
                                                                           });
                    }
                }

                #region PriceBson

                /// <summary>
                /// Addresses one element of the parent's "prices" array by its position, and reads
                /// or writes the four integer prices of that element.
                /// </summary>
                public class PriceBson : DBNestedInArrayBson, IDirectQueuePrice
                {
                    public PriceBson(DirectBson parent, int position) : base(parent, Keys.PRICES, position)
                    {
                    }

                    public int ColorSimplex
                    {
                        get { return GetAsInt(Keys.COLOR_SIMPLEX); }
                        set { SetInt(Keys.COLOR_SIMPLEX, value); }
                    }

                    public int ColorDuplex
                    {
                        get { return GetAsInt(Keys.COLOR_DUPLEX); }
                        set { SetInt(Keys.COLOR_DUPLEX, value); }
                    }

                    public int BlackSimplex
                    {
                        get { return GetAsInt(Keys.BLACK_SIMPLEX); }
                        set { SetInt(Keys.BLACK_SIMPLEX, value); }
                    }

                    public int BlackDuplex
                    {
                        get { return GetAsInt(Keys.BLACK_DUPLEX); }
                        set { SetInt(Keys.BLACK_DUPLEX, value); }
                    }
                }

                #endregion

                /// <summary>
                /// Drops the fallback field instead of setting it to null.
                /// </summary>
                public void RemoveFallbackQueue()
                {
                    RemoveValue(Keys.FALLBACK_QUEUE_ID);
                }
            }

            #endregion
        }


        /// <summary>
        /// Identity is the queue Oid alone. Equals and GetHashCode both use it, so Intersect and
        /// similar set operations treat separately loaded copies of one document as equal.
        /// </summary>
        private class QueueEqualityComparer : EqualityComparer<IQueue>
        {
            public override bool Equals(IQueue x, IQueue y)
            {
                return x.Oid.Equals(y.Oid);
            }

            public override int GetHashCode(IQueue obj)
            {
                return obj.Oid.GetHashCode();
            }
        }

        #region PaginatedListStrategy Members

        public string NameFieldProxy
        {
            get { return "name"; }
        }

        public string SubFieldProxy
        {
            get { return "description"; }
        }

        /// <summary>
        /// Ignores searchFields and matches the escaped pattern against the lowercased "name_sort"
        /// field only.
        /// </summary>
        public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields)
        {
            return Query.Matches("name_sort", new BsonRegularExpression(escapedSearchPattern));
        }

        /// <summary>
        /// Paginated lists sort by monitor and then by type, both descending, and ignore the name
        /// order the finders use.
        /// </summary>
        public SortByBuilder CreateSortByBuilder()
        {
            var sortBy = new SortByBuilder();
            sortBy.Descending("monitor_id", "type");
            return sortBy;
        }

        /// <summary>
        /// Projects only name and type. MongoDB still returns "_id" unless it is excluded.
        /// </summary>
        public FieldsBuilder CreateFieldsBuilder()
        {
            return new FieldsBuilder().Include("name", "type");
        }

        public long GetMaxCount(IMongoQuery query)
        {
            return GetCountFor(query);
        }

        #endregion

        #region ComplexListStrategy Member

        /// <summary>
        /// Runs the list query with the handler's projection, sort and skip. A limit of zero or
        /// less sets no limit, so every remaining document is returned.
        /// </summary>
        public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields,
                                                          SortByBuilder sort, Int32 skip, Int32 limit)
        {
            MongoDatabase db = new MongoDbClient().GetDatabase();
            MongoCursor<BsonDocument> entrys = db.GetCollection(CollectionName).FindAs<BsonDocument>(query);
            entrys.Fields = fields;
            entrys.SetSortOrder(sort);
            entrys.SetSkip(skip);
            if (limit > 0) entrys.SetLimit(limit);

            var factories = new List<ComplexListItem>();
            foreach (var bson in entrys)
            {
                factories.Add(new ComplexListItem(bson));
            }

            return factories;
        }

        /// <summary>
        /// Builds the list filter from two form values. "filterPrinters" must equal "true" exactly
        /// (case-sensitive) to select Direct and IppDirect queues; any other value selects Virtual
        /// and IppVirtual. The monitor id filter is always added as well.
        /// </summary>
        public IMongoQuery CreateFilterQuery(Map<string, string> filters)
        {
            var query = new QueryAndCombiner();

            string monitor_Id = filters.GetStringValue("filterMonitor");
            string filter_Printers = filters.GetStringValue("filterPrinters");

            OID monitorOid = new BOIDFactory().Parse(monitor_Id);
            if (filter_Printers.Equals("true"))
            {
                query.Add(Query.Or(Query.EQ("type", QueueType.Direct.ToString()),
                                   Query.EQ("type", QueueType.IppDirect.ToString()))
                    );
            }
            else
            {
                query.Add(Query.Or(Query.EQ("type", QueueType.Virtual.ToString()),
                                   Query.EQ("type", QueueType.IppVirtual.ToString()))
                    );
            }

            query.Add(Query.EQ("monitor_id", monitorOid.ToBoid()));
            if (query.Count > 0)
            {
                return Query.And(query.CombinedQuery);
            }
            else
            {
                return Query.Null;
            }
        }

        #endregion
    }
}
