/*
 * Keeps one MongoDB document per user in the "instant_print" collection, holding that user's list
 * of queue-to-device relations, each with a duration and an end time. The nested InstantPrint type
 * wraps a loaded BsonDocument: its relation getter builds position-bound wrappers, and its setter
 * rebuilds the whole array and writes it back. The factory methods first load a record by user id,
 * then change it through that wrapper, so each change reads the full relation list, edits it in
 * memory and stores it again. Relations are matched by queue id alone. Removing a user's last
 * relation deletes the user's whole document, so AddOrUpdateQueueDeviceRelationForUser later
 * inserts a fresh one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.InstanPrint;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB.InstantPrint;
using quaravan.ToolBox.Misc;
using MongoDB.Bson;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Each public method opens its own database handle through MongoDbClient, so the factory
    /// itself holds no state between calls.
    /// </summary>
    public sealed class InstantPrintFactory : IInstantPrintFactory
    {
        /// <summary>
        /// Name of the collection used by every query here; it is also handed to DBBson so the
        /// wrapper knows where to write its updates.
        /// </summary>
        static readonly string CollectionName = "instant_print";

        //##############################################################################

        private sealed class InstantPrint : DBBson, IInstantPrint
        {
            /// <summary>
            /// Field names of the top-level document; queries and BSON construction both use these
            /// names, so changing one changes the stored schema.
            /// </summary>
            public struct Keys
            {
                public const string USER_ID = "user_id";

                public const string QUEUE_DEVICE_RELATIONS = "queue_device_relations";
            }

            /// <summary>
            /// Adds an empty relations array when the loaded document has none. The getter and
            /// setter then index that key without a missing-key case, and a record with no array
            /// reads as an empty list.
            /// </summary>
            internal InstantPrint(BsonDocument instantPrintBson)
                : base(instantPrintBson, CollectionName)
            {
                if (!bson.Contains(Keys.QUEUE_DEVICE_RELATIONS))
                {
                    bson.Add(Keys.QUEUE_DEVICE_RELATIONS, new BsonArray());
                }
            }

            public OID UserId { get { return GetAsOID(Keys.USER_ID); } set { SetOID(Keys.USER_ID, value); } }

            public List<IQueueDeviceRelation> QueueDeviceRelations
            {
                get
                {
                    // The lambda receives an array index and builds a wrapper bound to this record
                    // and that position, so the list items point back into this document.
                    return GetList<IQueueDeviceRelation>(Keys.QUEUE_DEVICE_RELATIONS, (i => { return new QueueDeviceRelationBson(this, i); }));
                }
                set
                {
                    // The live array is cleared and refilled in place, so the list passed in fully
                    // replaces the stored relations; any relation left out of it is dropped.
                    var entries = bson[Keys.QUEUE_DEVICE_RELATIONS].AsBsonArray;
                    entries.Clear();

                    value.ForEach(relation =>
                    {
                        // For each relation the queue name and the device IP address are looked up
                        // to store readable copies next to the ids. When a lookup finds nothing,
                        // the id's string form is used instead.
                        var queueFactory = new QueueFactory();
                        var queue = queueFactory.FindByOID(relation.QueueId);
                        var queueId_Hrn = relation.QueueId.ToString();
                        if (queue != null) queueId_Hrn = queue.Name;

                        var deviceFactory = new DeviceFactory();
                        var device = deviceFactory.FindByOID(relation.DeviceId);
                        var deviceId_Hrn = relation.DeviceId.ToString();
                        if (device != null) deviceId_Hrn = device.IpAddress;

                        // The three-argument initializer entries add an element only when their
                        // condition is true, so a null readable value leaves its key out of the
                        // document.
                        entries.Add(new BsonDocument()
                        {
                            {QueueDeviceRelationBson.BaseKeys.QUEUE_ID, relation.QueueId.ToBoid()},
                            {"queue_id_hrn", queueId_Hrn, queueId_Hrn != null},
                            {QueueDeviceRelationBson.BaseKeys.DEVICE_ID, relation.DeviceId.ToBoid()},
                            {"device_id_hrn", deviceId_Hrn, deviceId_Hrn != null},
                            {QueueDeviceRelationBson.BaseKeys.DURATION, relation.Duration},
                            {QueueDeviceRelationBson.BaseKeys.END_TIME, relation.EndTime}
                        });
                    });

                    // Persists the rebuilt array; until this call the changes exist only in the
                    // in-memory BsonDocument.
                    UpdateElement(Keys.QUEUE_DEVICE_RELATIONS, entries);
                }
            }

            /// <summary>
            /// Matches on queue id only; device, duration and end time are ignored, so a relation
            /// counts as present whenever the user already has any relation for that queue.
            /// </summary>
            public bool ContainsQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation)
            {
                var list = QueueDeviceRelations;
                if (list.Exists(relation => relation.QueueId.Equals(queueDeviceRelation.QueueId)))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Appends without checking for an existing relation on the same queue, then writes the
            /// whole list back through the setter.
            /// </summary>
            public bool AddQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation)
            {
                var list = QueueDeviceRelations;
                list.Add(queueDeviceRelation);

                QueueDeviceRelations = list;
                return true;
            }

            /// <summary>
            /// Removes every relation whose queue id matches and reports whether at least one was
            /// removed.
            /// </summary>
            public bool RemoveQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation)
            {
                var queueDeviceRelations = QueueDeviceRelations;
                var size = queueDeviceRelations.RemoveAll(relation => relation.QueueId.Equals(queueDeviceRelation.QueueId));

                QueueDeviceRelations = queueDeviceRelations;

                return size > 0;
            }

            /// <summary>
            /// The device id is always copied over. Duration and end time are replaced only when
            /// the duration differs or the new end time is still in the future. Example: stored
            /// duration 60 and new duration 60 with an end time already past keeps the old end
            /// time; new duration 120 replaces both values.
            /// </summary>
            public bool UpdateQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation)
            {
                var queueDeviceRelations = QueueDeviceRelations;
                var queueDeviceRelationToUpdate = queueDeviceRelations.Find(relation => relation.QueueId.Equals(queueDeviceRelation.QueueId));
                queueDeviceRelationToUpdate.DeviceId = queueDeviceRelation.DeviceId;
                if (queueDeviceRelationToUpdate.Duration != queueDeviceRelation.Duration ||
                    queueDeviceRelation.EndTime.Ticks > DateTime.Now.Ticks)
                {
                    queueDeviceRelationToUpdate.Duration = queueDeviceRelation.Duration;
                    queueDeviceRelationToUpdate.EndTime = queueDeviceRelation.EndTime;
                }

                QueueDeviceRelations = queueDeviceRelations;

                return true;
            }

            //######################################################################

            public sealed class QueueDeviceRelationBson : DBBson.DBNestedInArrayBson, IQueueDeviceRelation
            {
                /// <summary>
                /// Field names inside one array element, used when building elements by hand here
                /// and in the factory's insert branch.
                /// </summary>
                new public struct BaseKeys
                {
                    internal const string QUEUE_ID = "queue_id";

                    internal const string DEVICE_ID = "device_id";

                    internal const string DURATION = "duration";

                    internal const string END_TIME = "end_time";
                }

                /// <summary>
                /// Binds the wrapper to the parent record, the relations array key and an index, so
                /// reads and writes go to that array slot.
                /// </summary>
                public QueueDeviceRelationBson(InstantPrint parent, int position)
                : base(parent, Keys.QUEUE_DEVICE_RELATIONS, position) { }

                public OID QueueId { get { return GetAsOID(BaseKeys.QUEUE_ID); } set { SetOID(BaseKeys.QUEUE_ID, value); } }

                public OID DeviceId { get { return GetAsOID(BaseKeys.DEVICE_ID); } set { SetOID(BaseKeys.DEVICE_ID, value); } }

                public long Duration { get { return GetAsLong(BaseKeys.DURATION); } set { SetLong(BaseKeys.DURATION, value); } }

                public DateTime EndTime { get { return GetAsDateTime(BaseKeys.END_TIME); } set { SetDateTime(BaseKeys.END_TIME, value); } }
            }
        }

        //#########################################################################
        private IInstantPrint FindOne(IMongoQuery query)
        {
            // Returns null when no document matches the query.
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            BsonDocument bsonDocumnet = collection.FindOneAs<BsonDocument>(query);

            return bsonDocumnet == null ? null : new InstantPrint(bsonDocumnet);
        }

        public IInstantPrint FindByOID(OID oid)
        {
            // Looks the record up by its user_id field, not by the document's own id. A null or
            // IsNull oid returns null without a database call.
            return (oid == null || oid.IsNull) ? null : FindOne(Query.EQ(InstantPrint.Keys.USER_ID, oid.ToBoid()));
        }

        public List<IInstantPrint> GetAll()
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            // Every document in the collection is wrapped and returned in one list, so the cost
            // grows with the number of users.
            var bsonDocuments = collection.FindAllAs<BsonDocument>();

            List<IInstantPrint> instantPrintList = new List<IInstantPrint>();
            foreach (BsonDocument bsonDocument in bsonDocuments)
            {
                instantPrintList.Add(new InstantPrint(bsonDocument));
            }

            return instantPrintList;
        }

        #region Job related functions

        public List<IQueueDeviceRelation> GetQueueDeviceRelationsForUser(OID userId, bool includeExpired = true)
        {
            // A user without a record yields an empty list, not null.
            var instantPrint = FindByOID(userId);
            var queueDeviceRelations = new List<IQueueDeviceRelation>();

            if (instantPrint == null)
            {
                return queueDeviceRelations;
            }

            if (includeExpired == false)
            {
                // A relation counts as active only while its end time is strictly later than the
                // local current time. Example: an end time equal to now is treated as expired and
                // filtered out.
                queueDeviceRelations = instantPrint.QueueDeviceRelations.FindAll(relation => relation.EndTime.Ticks > DateTime.Now.Ticks);
            }
            else
            {
                queueDeviceRelations = instantPrint.QueueDeviceRelations;
            }

            return queueDeviceRelations;
        }

        public IQueueDeviceRelation GetQueueDeviceRelationsForUserAndQueue(OID userId, OID queueId, bool includeExpired = true)
        {
            var queueDeviceRelations = this.GetQueueDeviceRelationsForUser(userId, includeExpired);
            // Returns null when the user has no relation for that queue, or, with includeExpired
            // false, when that relation has already expired.
            var queueDeviceRelation = queueDeviceRelations.Find(relation => relation.QueueId.Equals(queueId));

            return queueDeviceRelation;
        }

        public bool AddOrUpdateQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            // RequestStart in this MongoDB driver keeps the operations inside the using block on
            // one connection for the calling thread.
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrint = this.FindByOID(userId);
                var user = new UserFactory().FindByOID(userId);

                // An unknown user gives false before anything is written, even when an instant
                // print record exists.
                if (user == null)
                {
                    return false;
                }

                var bsonQueueDeviceRelations = new BsonArray();

                // With no record yet, a new document holding just this relation is built and
                // inserted. This branch writes the relation without the id and duration checks
                // that AddQueueDeviceRelationForUser applies.
                if (instantPrint == null)
                {
                    var queueFactory = new QueueFactory();
                    var queue = queueFactory.FindByOID(queueDeviceRelation.QueueId);
                    var queueId_Hrn = queueDeviceRelation.QueueId.ToString();
                    if (queue != null) queueId_Hrn = queue.Name;

                    var deviceFactory = new DeviceFactory();
                    var device = deviceFactory.FindByOID(queueDeviceRelation.DeviceId);
                    var deviceId_Hrn = queueDeviceRelation.DeviceId.ToString();
                    if (device != null) deviceId_Hrn = device.IpAddress;

                    bsonQueueDeviceRelations.Add(new BsonDocument()
                    {
                        {InstantPrint.QueueDeviceRelationBson.BaseKeys.QUEUE_ID, queueDeviceRelation.QueueId.ToBoid()},
                        {"queue_id_hrn", queueId_Hrn, queueId_Hrn != null},
                        {InstantPrint.QueueDeviceRelationBson.BaseKeys.DEVICE_ID, queueDeviceRelation.DeviceId.ToBoid()},
                        {"device_id_hrn", deviceId_Hrn, deviceId_Hrn != null},
                        {InstantPrint.QueueDeviceRelationBson.BaseKeys.DURATION, queueDeviceRelation.Duration},
                        {InstantPrint.QueueDeviceRelationBson.BaseKeys.END_TIME, queueDeviceRelation.EndTime}
                    });

                    BsonDocument bsonDocument = new BsonDocument()
                    {
                        {InstantPrint.Keys.USER_ID, userId.ToBoid()},
                        {"user_id_hrn", user.Fullname, user.Fullname != null},
                        {InstantPrint.Keys.QUEUE_DEVICE_RELATIONS, bsonQueueDeviceRelations}
                    };

                    // Acknowledged write concern makes the insert wait for the server to confirm
                    // the write.
                    collection.Insert(bsonDocument, WriteConcern.Acknowledged);
                    return true;
                }
                else
                {

                    if (instantPrint.ContainsQueueDeviceRelation(queueDeviceRelation))
                    {
                        // When the user already has a relation for this queue, a missing device id
                        // means "unassign", which removes the relation; otherwise the relation is
                        // updated.
                        if (queueDeviceRelation.DeviceId == null || queueDeviceRelation.DeviceId.IsNull)
                        {
                            return RemoveQueueDeviceRelationForUser(userId, queueDeviceRelation);
                        }
                        return UpdateQueueDeviceRelationForUser(userId, queueDeviceRelation);
                    }

                    // A queue the user has no relation for yet goes through the validating add
                    // path.
                    return AddQueueDeviceRelationForUser(userId, queueDeviceRelation);
                }
            }

            return false;
        }

        public bool AddQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation)
        {
            // Both ids must be set and the duration must be one accepted by
            // InstantPrintDurationHelper. If not, false is returned without touching the database.
            if (queueDeviceRelation.QueueId != null &&
                !queueDeviceRelation.QueueId.IsNull &&
                queueDeviceRelation.DeviceId != null &&
                !queueDeviceRelation.DeviceId.IsNull &&
                InstantPrintDurationHelper.ContainsValue(queueDeviceRelation.Duration))
            {
                MongoDatabase database = new MongoDbClient().GetDatabase();
                using (database.RequestStart())
                {
                    MongoCollection collection = database.GetCollection(CollectionName);

                    var instantPrint = FindByOID(userId);
                    // The record is loaded again here, so the add sees the latest stored list.
                    return instantPrint.AddQueueDeviceRelation(queueDeviceRelation);
                }
            }
            else
            {
                return false;
            }
        }

        public bool UpdateQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrint = FindByOID(userId);
                // Reloads the record and delegates the field-by-field update rules to the wrapper.
                return instantPrint.UpdateQueueDeviceRelation(queueDeviceRelation);
            }
        }

        public bool RemoveQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrint = FindByOID(userId);
                var size = instantPrint.RemoveQueueDeviceRelation(queueDeviceRelation);

                // Once the last relation is removed, the whole user document is deleted, so users
                // without relations have no record.
                if (instantPrint.QueueDeviceRelations.Count() <= 0)
                {
                    this.RemoveAllQueueDeviceRelationForUser(userId);
                }

                // The result is true when at least one relation with the same queue id was
                // removed, even if the document was then deleted.
                return size;
            }
        }

        public bool RemoveAllQueueDeviceRelationForUser(OID userId)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrint = FindByOID(userId);
                if (FindByOID(userId) != null)
                {
                    // Deletes by user_id, removing every document stored for that user.
                    collection.Remove(Query.EQ(InstantPrint.Keys.USER_ID, instantPrint.UserId.ToBoid()));
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public int RemoveDeviceFromAllQueueDeviceRelations(IDevice device)
        {
            return RemoveDeviceFromAllQueueDeviceRelations(device.Oid);
        }

        /// <summary>
        /// Counts relations, not users.
        /// </summary>
        public int RemoveDeviceFromAllQueueDeviceRelations(OID deviceOid)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrints = this.GetAll();
                var userAndQueueDeviceRelationsList = new Map<OID, List<IQueueDeviceRelation>>();
                // The SelectMany is run only for its side effect of filling the map with, for each
                // user, the relations pointing at this device; its result is discarded.
                instantPrints.SelectMany(instantPrint =>
                {
                    var relationFilter = instantPrint.QueueDeviceRelations.Where(queueDeviceRelation => queueDeviceRelation.DeviceId.Equals(deviceOid)).ToList();
                    if (relationFilter.Count > 0)
                    {
                        userAndQueueDeviceRelationsList.Add(instantPrint.UserId, relationFilter);
                    }
                    return relationFilter;
                }).ToList();

                int removed = 0;
                // Each collected relation is removed by its queue id. Example: a user with queues
                // A and B both on this device gives two entries and a count of 2; after the second
                // removal the list is empty and the user's document is deleted.
                foreach (var userDevice in userAndQueueDeviceRelationsList)
                {
                    userDevice.Value.ForEach(relation =>
                    {
                        this.RemoveQueueDeviceRelationForUser(userDevice.Key, relation);
                        // Counted once per collected relation, whatever
                        // RemoveQueueDeviceRelationForUser returns.
                        ++removed;
                    });
                }

                return removed;
            }
        }

        public int RemoveQueueFromAllQueueDeviceRelations(IQueue queue)
        {
            return RemoveQueueFromAllQueueDeviceRelations(queue.Oid);
        }

        /// <summary>
        /// Same collection and removal pass as the device variant, but it selects relations by
        /// queue id.
        /// </summary>
        public int RemoveQueueFromAllQueueDeviceRelations(OID queueOid)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                var instantPrints = this.GetAll();
                var userAndQueueDeviceRelationsList = new Map<OID, List<IQueueDeviceRelation>>();
                instantPrints.SelectMany(instantPrint =>
                {
                    var relationFilter = instantPrint.QueueDeviceRelations.Where(queueDeviceRelation => queueDeviceRelation.QueueId.Equals(queueOid)).ToList();
                    if (relationFilter.Count > 0)
                    {
                        userAndQueueDeviceRelationsList.Add(instantPrint.UserId, relationFilter);
                    }
                    return relationFilter;
                }).ToList();

                int removed = 0;
                foreach (var userDevice in userAndQueueDeviceRelationsList)
                {
                    userDevice.Value.ForEach(relation =>
                    {
                        this.RemoveQueueDeviceRelationForUser(userDevice.Key, relation);
                        ++removed;
                    });
                }

                return removed;
            }
        }

        public int RemoveAllQueueDeviceRelation()
        {
            int removed = 0;
            // Deletes each user's document in turn and counts documents visited, one per user
            // record read by GetAll.
            GetAll().ForEach(instantPrint =>
            {
                RemoveAllQueueDeviceRelationForUser(instantPrint.UserId);
                ++removed;
            });

            return removed;
        }

        /// <summary>
        /// Relation values are checked against the lists of devices and queues marked as allowed
        /// for instant print.
        /// </summary>
        public bool IsValidQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation)
        {
            var deviceList = new DeviceFactory().GetAllInstantPrintAllowed();
            var queueList = new QueueFactory().GetAllInstantPrintAllowed();

            // An unset device id passes this check, since it signals removal in AddOrUpdate; a set
            // device id must belong to an allowed device.
            if (queueDeviceRelation.DeviceId == null ||
                queueDeviceRelation.DeviceId.IsNull ||
                (queueDeviceRelation.DeviceId != null &&
                !queueDeviceRelation.DeviceId.IsNull &&
                deviceList.Exists(device => device.Oid.Equals(queueDeviceRelation.DeviceId))))
            {
                // The queue must always be allowed, and the duration must be accepted by
                // InstantPrintDurationHelper. Example: an allowed queue with no device and a valid
                // duration returns true.
                if (queueList.Exists(queue => queue.Oid.Equals(queueDeviceRelation.QueueId)))
                {
                    return InstantPrintDurationHelper.ContainsValue(queueDeviceRelation.Duration);
                }

            }

            return false;
        }

        public bool IsInstantPrintJob(IJob job)
        {
            // Expired relations are included, so a job still counts as instant print after the
            // relation's end time has passed.
            List<IQueueDeviceRelation> queueDeviceRelationList = GetQueueDeviceRelationsForUser(job.UserOid, true);
            return queueDeviceRelationList != null ? queueDeviceRelationList.Exists(rel => rel.QueueId.Equals(job.QueueId)) : false;
        }
        #endregion
    }
}
