/*
 * Stores mobile release settings as BSON documents in the mobile_release collection and wraps each
 * one in a private MobileRelease object exposed through IMobileRelease. Every call opens a fresh
 * database handle through MongoDbClient, and name lookups match either the lowercased name_sort
 * field or the exact name. GetAllForMobileService keeps only documents whose targetqueue and
 * virtualqueues point at queues of allowed types, read from QueueFactory first, then applies an
 * optional name filter, sorting and paging. Create inserts only when no document with the name
 * exists, and the two delete methods either remove whole documents or strip queue ids from the
 * virtualqueues arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox.Misc;
#pragma warning disable 1591

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class MobileReleaseFactory : IMobileReleaseFactory
    {
        /// <summary>
        /// Collection name used by the factory queries and passed to the MobileRelease base
        /// constructor, so both work on the same collection.
        /// </summary>
        private static readonly string CollectionName = "mobile_release";

        /// <summary>
        /// Shared single-document lookup for the Find methods: returns null when nothing matches,
        /// otherwise wraps the first match.
        /// </summary>
        private IMobileRelease FindOne(IMongoQuery query)
        {
            var mobileReleaseBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            return (mobileReleaseBson != null) ? new MobileRelease(mobileReleaseBson) : null;
        }

        public IMobileRelease FindByOID(OID oid)
        {
            // Null or null-valued ids return null at once, without a database round trip.
            if (oid == null || oid.IsNull)
            {
                return null;
            }
            return FindOne(Query.EQ("_id", Extension.ToBoid(oid)));
        }

        public IMobileRelease FindByName(string name)
        {
            // Matching name_sort against the lowercased name makes the lookup case-insensitive, so
            // 'Sales' also finds a document stored as 'sales'; a null name throws on ToLower.
            return FindOne(Query.Or(Query.EQ("name_sort", name.ToLower()), Query.EQ("name", name)));
        }

        public IMobileRelease FindOneByTargetqueue(OID targetOid)
        {
            // Only the first matching document is returned, even when several releases use the
            // same target queue.
            return FindOne(Query.EQ("targetqueue", Extension.ToBoid(targetOid)));
        }

        public List<IMobileRelease> GetAll()
        {
            List<IMobileRelease> list = new List<IMobileRelease>();
            MongoCursor mongoCursor = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(CollectionName).FindAllAs<BsonDocument>();
            // Sorting by lowercased name, then exact name, then _id gives a fixed order even for
            // names that differ only in case.
            mongoCursor.SetSortOrder(SortBy.Ascending("name_sort", "name", "_id"));
            foreach (BsonDocument item in mongoCursor)
            {
                list.Add(new MobileRelease(item));
            }
            return list;
        }

        /// <summary>
        /// Builds an AND of existence checks, membership in the allowed queue ids and an optional
        /// name filter, then pages through the sorted result with skip and limit.
        /// </summary>
        public List<IMobileRelease> GetAllForMobileService(string pattern, int skip, int limit, bool userUsesBalance)
        {
            List<IMobileRelease> list = new List<IMobileRelease>();
            MongoCollection<BsonDocument> collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            queryAndCombiner.Add(Query.Exists("targetqueue"));
            queryAndCombiner.Add(Query.Exists("virtualqueues"));
            // userUsesBalance decides whether EbxDirect queues count as valid targets.
            List<OID> validTargetqueues = GetValidTargetqueues(userUsesBalance);
            List<OID> validVirtualQueues = GetValidVirtualQueues();
            queryAndCombiner.Add(Query.In("targetqueue", new BsonArray(validTargetqueues)));
            // Query.In on an array field matches when any element is in the list, so a release
            // with one valid virtual queue among invalid ones still qualifies.
            queryAndCombiner.Add(Query.In("virtualqueues", new BsonArray(validVirtualQueues)));
            if (!string.IsNullOrEmpty(pattern))
            {
                // The pattern is lowercased to fit name_sort and regex-escaped, so '.' or '*' are
                // matched literally; the regex is unanchored, so 'ab' matches 'lab1'.
                string escapedPattern = Regex.Escape(pattern.ToLower());
                IMongoQuery query = Query.Matches("name_sort", escapedPattern);
                queryAndCombiner.Add(query);
            }
            MongoCursor mongoCursor = collection.FindAs<BsonDocument>(queryAndCombiner.CombinedQuery);
            mongoCursor.SetSortOrder(SortBy.Ascending("name_sort", "name", "_id"));
            // Skip and limit apply after sorting, so pages follow the sorted order; in MongoDB a
            // limit of 0 means no limit.
            mongoCursor.SetSkip(skip);
            mongoCursor.SetLimit(limit);
            foreach (BsonDocument item in mongoCursor)
            {
                list.Add(new MobileRelease(item));
            }
            return list;
        }

        /// <summary>
        /// Direct and IppDirect queues are always valid targets; EbxDirect queues are added only
        /// when the user does not use balance.
        /// </summary>
        private static List<OID> GetValidTargetqueues(bool userUsesBalance)
        {
            List<OID> list = (from queue in new QueueFactory().GetAllForTypes(new QueueType[]
            {
                QueueType.Direct,
                QueueType.IppDirect
            })
                select queue.Oid).ToList();
            if (!userUsesBalance)
            {
                list.AddRange(from queue in new QueueFactory().GetAllForType(QueueType.EbxDirect)
                    select queue.Oid);
            }
            return list;
        }

        /// <summary>
        /// Valid virtual queues are the ids of all queues of type Virtual or IppVirtual.
        /// </summary>
        private static List<OID> GetValidVirtualQueues()
        {
            return (from queue in new QueueFactory().GetAllForTypes(new QueueType[]
            {
                QueueType.Virtual,
                QueueType.IppVirtual
            })
                select queue.Oid).ToList();
        }

        /// <summary>
        /// Find-or-create: an existing document with the same name (case-insensitive via name_sort,
        /// or exact) is returned unchanged, otherwise a new one with name, name_sort and created is
        /// inserted.
        /// </summary>
        public IMobileRelease Create(string name)
        {
            IMobileRelease result;
            if (!string.IsNullOrEmpty(name))
            {
                MongoDatabase database = new MongoDbClient().GetDatabase();
                // RequestStart keeps the lookup and the insert on one connection for the length of
                // the block.
                using (database.RequestStart())
                {
                    MongoCollection collection = database.GetCollection(CollectionName);
                    BsonDocument bsonDocument = collection.FindOneAs<BsonDocument>(Query.Or(Query.EQ("name_sort", name.ToLower()), Query.EQ("name", name)));
                    if (bsonDocument == null)
                    {
                        bsonDocument = new BsonDocument();
                        bsonDocument["name"] = name;
                        bsonDocument["name_sort"] = name.ToLower();
                        bsonDocument["created"] = DateTime.Now;
                        // A failed acknowledged insert is logged and thrown as MongoException, so
                        // no object is returned for an unsaved document.
                        WriteConcernResult writeConcernResult = collection.Insert(bsonDocument, WriteConcern.Acknowledged);
                        if (!writeConcernResult.Ok)
                        {
                            Log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                            throw new MongoException(writeConcernResult.ErrorMessage);
                        }
                    }
                    result = new MobileRelease(bsonDocument);
                }
            }
            else
            {
                // Null or empty names are rejected before any database access.
                throw new Exception("empty name for mobile release setting is not allowed");
            }
            return result;
        }

        /// <summary>
        /// Names are read before the remove because the documents are gone afterwards and the names
        /// are needed for the log message.
        /// </summary>
        public long Delete(List<OID> oids)
        {
            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            List<string> list = new List<string>();
            foreach (BsonDocument current in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("name")))
            {
                if (current.Contains("name"))
                {
                    list.Add(current["name"].AsString);
                }
            }
            WriteConcernResult writeConcernResult = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                throw new MongoException(writeConcernResult.ErrorMessage);
            }
            Log.Logger.General().Info((string)null, $"{oids.Count}  mobile release setting deleted: '{string.Join("', '", list.ToArray())}'");
            // Returns the count reported by the server, which is lower than oids.Count when some
            // ids did not exist.
            return writeConcernResult.DocumentsAffected;
        }

        /// <summary>
        /// Removes the given queue ids from the virtualqueues array of each release that references
        /// any of them, with one update per document.
        /// </summary>
        public long DeleteQueueIds(List<OID> queuesOids)
        {
            IEnumerable<BsonObjectId> queueBsonIds = from oid in queuesOids
                                                    select new BsonObjectId(Extension.ToObjectId(oid));
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            MongoCursor<BsonDocument> mongoCursor = mongoCollection.FindAs<BsonDocument>(Query.In("virtualqueues", new BsonArray(queuesOids)));
            WriteConcernResult writeConcernResult = null;
            foreach (BsonDocument current in mongoCursor)
            {
                // Except compares BsonValues, so the ids are turned into BsonObjectId first;
                // [A,B,C] minus [B] gives [A,C], and Except also drops duplicate entries.
                List<BsonValue> children = current.GetValue("virtualqueues").AsBsonArray.Except(queueBsonIds).ToList();
                writeConcernResult = mongoCollection.Update(Query.EQ("_id", current.GetValue("_id")), Update.Set("virtualqueues", new BsonArray(children)));
                // A failed update is only logged; the loop goes on with the next document.
                if (!writeConcernResult.Ok)
                {
                    Log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                }
            }
            return mongoCursor.Count();
        }

        /// <summary>
        /// Wraps one mobile_release document; reads and writes go through the DBBson helpers on the
        /// inherited bson field.
        /// </summary>
        private sealed class MobileRelease : DBBson, IMobileRelease
        {
            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string VIRTUALQUEUES = "virtualqueues";
                internal const string TARGETQUEUE = "targetqueue";
                internal const string CREATED = "created";
            }

            internal MobileRelease(BsonDocument mobileReleaseBson) : base(mobileReleaseBson, CollectionName)
            {
                // Makes sure virtualqueues is an array in memory, so Virtualqueues and
                // UpdateVirtualQueues never meet a missing field; nothing is written to the
                // database here.
                if (!bson.Contains("virtualqueues"))
                {
                    bson["virtualqueues"] = new BsonArray();
                }
            }

            public string Name
            {
                get { return GetAsString("name"); }
                set { SetSortableString("name", value); }
            }

            public List<OID> Virtualqueues
            {
                get
                {
                    // Elements that are not ObjectIds become BOID.Null instead of failing, so the
                    // list has the same length as the stored array.
                    return GetList<OID>("virtualqueues", value =>
                    {
                        if (!value.IsObjectId)
                        {
                            return BOID.Null;
                        }
                        OID oid = new BOID(value.AsObjectId);
                        return oid;
                    });
                }
            }

            public OID Targetqueue
            {
                get { return GetAsOID("targetqueue"); }
            }

            public DateTime Created
            {
                get { return GetAsDateTime("created"); }
            }

            public void SetTargetQueue(IQueue queue)
            {
                // Passing null clears both the target id and its stored display name
                // targetqueue_hrn.
                if (queue == null)
                {
                    SetOID("targetqueue", null);
                    SetString("targetqueue_hrn", string.Empty);
                    return;
                }
                SetOID("targetqueue", queue.Oid);
                SetString("targetqueue_hrn", queue.Name);
            }

            public void UpdateVirtualQueues(List<OID> virtualqueuesOids)
            {
                // The array is rebuilt from scratch, so the new list replaces the old one instead
                // of extending it, and UpdateElement then stores it.
                bson["virtualqueues"] = new BsonArray();
                foreach (OID oid in virtualqueuesOids)
                {
                    bson["virtualqueues"].AsBsonArray.Add(Extension.ToBoid(oid));
                }
                UpdateElement("virtualqueues", bson["virtualqueues"]);
            }
        }
    }
}
