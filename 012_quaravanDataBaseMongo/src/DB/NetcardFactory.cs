/*
 * Stores network card readers as documents in the MongoDB "netcard" collection and hands them out
 * through the nested Netcard wrapper, which reads and writes fields through the DBBson base using
 * the key names in Netcard.Keys. Each factory method opens its own MongoDbClient, fetches the
 * collection by the shared CollectionName and turns every returned BsonDocument into a new
 * Netcard. Create also writes an "ip_sort" field that GetAll sorts on, so readers are listed in
 * numeric address order. The delete and queue-cleanup methods change many documents at once with
 * filtered updates or removes rather than going through Netcard instances.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class NetcardFactory : Core.DB.INetcardFactory
    {
        /// <summary>
        /// Document wrapper for one reader, bound to the "netcard" collection. Property getters
        /// read from the wrapped BsonDocument, and setters and the update methods go through the
        /// DBBson helpers.
        /// </summary>
        private sealed class Netcard : DBBson, Core.DB.INetcard
        {
            /// <summary>
            /// A missing virtualqueues field is added as an empty array on the in-memory document,
            /// so the Virtualqueues getter and UpdateVirtualQueues can treat it as an array even
            /// for documents stored without it.
            /// </summary>
            internal Netcard(BsonDocument netcardBson) : base(netcardBson, CollectionName)
            {
                if (!bson.Contains(Keys.VIRTUALQUEUES))
                {
                    bson[Keys.VIRTUALQUEUES] = new BsonArray();
                }
            }

            /// <summary>
            /// Field names used in the stored documents; the factory queries use them too, so
            /// renaming one changes which stored field is read.
            /// </summary>
            internal struct Keys
            {
                internal const string IP = "ip";
                internal const string DESCRIPTION = "description";
                internal const string CARD_PROFILE_ID = "card_profile_id";
                internal const string VIRTUALQUEUES = "virtualqueues";
                internal const string TARGETQUEUE = "targetqueue";
                internal const string CREATED = "created";
            }

            public string IpAddress
            {
                get
                {
                    return GetAsString(Keys.IP);
                }
            }

            public string Description
            {
                get
                {
                    return GetAsString(Keys.DESCRIPTION);
                }
                set
                {
                    SetString(Keys.DESCRIPTION, value);
                }
            }

            public Core.DB.OID CardProfileID
            {
                get
                {
                    return GetAsOID(Keys.CARD_PROFILE_ID);
                }
                set
                {
                    SetOID(Keys.CARD_PROFILE_ID, value);
                }
            }

            /// <summary>
            /// Each array entry that is not an ObjectId becomes BOID.Null instead of being skipped,
            /// so the list has one entry for each stored element.
            /// </summary>
            public List<Core.DB.OID> Virtualqueues
            {
                get
                {
                    return GetList(Keys.VIRTUALQUEUES, value =>
                    {
                        if (!value.IsObjectId)
                            return BOID.Null;
                        return new BOID(value.AsObjectId);
                    });
                }
            }

            public Core.DB.OID Targetqueue
            {
                get
                {
                    return GetAsOID(Keys.TARGETQUEUE);
                }
            }

            public System.DateTime Created
            {
                get
                {
                    return GetAsDateTime(Keys.CREATED);
                }
            }

            /// <summary>
            /// Stores the queue's id and also copies its name into "targetqueue_hrn". A null queue
            /// clears both, setting the id to null and the name to an empty string.
            /// </summary>
            public void SetTargetQueue(Core.DB.IQueue queue)
            {
                if (queue != null)
                {
                    SetOID(Keys.TARGETQUEUE, queue.Oid);
                    SetString("targetqueue_hrn", queue.Name);
                }
                else
                {
                    SetOID(Keys.TARGETQUEUE, null);
                    SetString("targetqueue_hrn", string.Empty);
                }
            }

            /// <summary>
            /// Rebuilds the array from scratch so it holds exactly the given ids in the given
            /// order, then passes the whole array to UpdateElement; an empty list leaves an empty
            /// array.
            /// </summary>
            public void UpdateVirtualQueues(List<Core.DB.OID> virtualqueuesOids)
            {
                bson[Keys.VIRTUALQUEUES] = new BsonArray();
                foreach (var oid in virtualqueuesOids)
                {
                    bson[Keys.VIRTUALQUEUES].AsBsonArray.Add(oid.ToBoid());
                }
                UpdateElement(Keys.VIRTUALQUEUES, bson[Keys.VIRTUALQUEUES]);
            }
        }

        /// <summary>
        /// Shared by the Netcard base constructor and every factory method, so all of them work on
        /// the same collection.
        /// </summary>
        private static readonly string CollectionName = "netcard";

        /// <summary>
        /// Opens a new client and collection on every call and wraps the first matching document;
        /// returns null when nothing matches.
        /// </summary>
        private Core.DB.INetcard FindOne(IMongoQuery query)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);
            BsonDocument complexBson;
            complexBson = mongoCollection.FindOneAs<BsonDocument>(query);
            if (complexBson != null)
            {
                return new Netcard(complexBson);
            }
            return null;
        }

        public Core.DB.INetcard FindByOID(Core.DB.OID oid)
        {
            // A null or null-valued id returns null without querying the database.
            if (oid != null && !oid.IsNull)
            {
                return FindOne(Query.EQ(DBBson._ID, oid.ToBoid()));
            }
            return null;
        }

        public Core.DB.INetcard FindByIp(string ip)
        {
            // Exact string match on "ip", so the text must match how the address was stored at
            // creation.
            return FindOne(Query.EQ(Netcard.Keys.IP, ip));
        }

        public Core.DB.INetcard FindOneByTargetqueue(Core.DB.OID targetOid)
        {
            // targetOid is dereferenced, so it must not be null.
            return FindOne(Query.EQ(Netcard.Keys.TARGETQUEUE, targetOid.ToBoid()));
        }

        public List<Core.DB.INetcard> GetAll()
        {
            List<Core.DB.INetcard> result;
            result = new List<Core.DB.INetcard>();
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            MongoCursor<BsonDocument> cursor;
            cursor = mongoCollection.FindAllAs<BsonDocument>();
            cursor.SetSortOrder(SortBy.Ascending(new string[] { "ip_sort", Netcard.Keys.IP }));

            foreach (var complexBson in cursor)
            {
                result.Add(new Netcard(complexBson));
            }

            return result;
        }

        public List<Core.DB.INetcard> GetAllUsingCardProfile(Core.DB.ICardProfile profile)
        {
            List<Core.DB.INetcard> result;
            result = new List<Core.DB.INetcard>();
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            MongoCursor<BsonDocument> cursor;
            // profile and its Oid must be non-null; every reader whose card_profile_id equals that
            // id is returned, in collection order.
            cursor = mongoCollection.FindAs<BsonDocument>(Query.EQ(Netcard.Keys.CARD_PROFILE_ID, profile.Oid.ToBoid()));

            foreach (var complexBson in cursor)
            {
                result.Add(new Netcard(complexBson));
            }

            return result;
        }

        ///<summary>Multiple modify Cardprofile</summary>
        ///<returns>affected records amount</returns>
        public long MultipleChangeCardProfile(string execUser, List<Core.DB.OID> oids, Core.DB.OID profile)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            WriteConcernResult result;
            // One multi-document update sets card_profile_id on every reader whose _id is in the
            // list, and waits for an acknowledged result.
            result = mongoCollection.Update(
                Query.In(DBBson._ID, new BsonArray(oids)),
                Update.Set(Netcard.Keys.CARD_PROFILE_ID, profile.ToBoid()),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);

            // A failed write is logged and then thrown, so callers never get a count from an
            // unsuccessful update.
            if (!result.Ok)
            {
                Log.Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            return result.DocumentsAffected;
        }

        public Core.DB.INetcard Create(string ip, string description)
        {
            Core.DB.INetcard result;

            // A null or empty IP throws before any database access.
            if (!string.IsNullOrEmpty(ip))
            {
                var mongoClient = new MongoDbClient();
                var mongoDatabase = mongoClient.GetDatabase();

                // RequestStart keeps the duplicate lookup and the insert on one connection until
                // the using block ends.
                using (mongoDatabase.RequestStart())
                {
                    var mongoCollection = mongoDatabase.GetCollection(CollectionName);

                    var complexBson = mongoCollection.FindOneAs<BsonDocument>(Query.EQ(Netcard.Keys.IP, ip));

                    // Do not insert an already existing network card reader
                    if (complexBson == null)
                    {
                        complexBson = new BsonDocument();

                        complexBson[Netcard.Keys.IP] = ip;
                        if (ip.Contains("."))
                        {
                            complexBson["ip_sort"] = string.Join(".", new List<string>(ip.Split(new char[] { '.' })).ConvertAll(s => s.PadLeft(3, '0')).ToArray());
                        }
                        complexBson[Netcard.Keys.DESCRIPTION] = description;
                        complexBson[Netcard.Keys.CREATED] = System.DateTime.Now;

                        // A new reader gets the default card profile when one exists; otherwise
                        // card_profile_id is left out of the document.
                        Core.DB.ICardProfile profile = new CardProfileFactory().FindDefault();
                        if (profile != null)
                            complexBson[Netcard.Keys.CARD_PROFILE_ID] = profile.Oid.ToBoid();

                        WriteConcernResult dbResult;

                        dbResult = mongoCollection.Insert(complexBson, WriteConcern.Acknowledged);

                        // An unacknowledged or failed insert is logged and thrown, so no wrapper
                        // is returned for a document that was not written.
                        if (!dbResult.Ok)
                        {
                            Log.Logger.General().Error("Error: " + dbResult.ErrorMessage);
                            throw new MongoException(dbResult.ErrorMessage);
                        }
                    }
                    result = new Netcard(complexBson);
                }
            }
            else
            {
                throw (new System.Exception("empty ip address for network card reader is not allowed"));
            }

            return result;
        }

        public long Delete(List<Core.DB.OID> oids)
        {
            var mongoClient = new MongoDbClient();
            var mongoDatabase = mongoClient.GetDatabase();
            var mongoCollection = mongoDatabase.GetCollection(CollectionName);

            List<string> oidNames = new List<string>();
            // Before removing, reads only the "ip" field of the targeted readers so the log line
            // can name the deleted addresses.
            var cursor = mongoCollection
                .FindAs<BsonDocument>(Query.In(DBBson._ID, new BsonArray(oids)))
                .SetFields(Fields.Include(new string[] { "ip" }));
            foreach (var complexBson in cursor)
            {
                if (complexBson.Contains("ip"))
                {
                    oidNames.Add(complexBson["ip"].AsString);
                }
            }

            // Removes every document whose _id is in the list in a single acknowledged call;
            // failures are logged and thrown.
            var result = mongoCollection.Remove(Query.In(DBBson._ID, new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Log.Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            // The logged count is the number of ids passed in, while the return value is the
            // number of documents the server reports removed.
            Log.Logger.General().Info(string.Format("{0} network card reader deleted: '{1}'", oids.Count, string.Join("', '", oidNames.ToArray())));
            return result.DocumentsAffected;
        }

        public long DeleteQueueIds(List<Core.DB.OID> queuesOids)
        {
            var mongoClient = new MongoDbClient();
            var mongoDatabase = mongoClient.GetDatabase();
            var mongoCollection = mongoDatabase.GetCollection(CollectionName);

            // Get a collection of oids for deleting from netcards
            var idsToDelete = queuesOids.Select(oid => new BsonObjectId(oid.ToObjectId()));

            // Get cursor with netcards that have the queues to delete
            var cursor = mongoCollection.FindAs<BsonDocument>(Query.In(Netcard.Keys.VIRTUALQUEUES, new BsonArray(queuesOids)));

            WriteConcernResult result = null;
            foreach (var complexBson in cursor)
            {
                // Except drops every element equal to one of the queue ids and keeps the rest in
                // their original order, and the result replaces the whole virtualqueues array with
                // $set.
                IEnumerable<BsonValue> newArray = complexBson.GetValue(Netcard.Keys.VIRTUALQUEUES).AsBsonArray.Except(idsToDelete);
                result = mongoCollection.Update(Query.EQ(DBBson._ID, complexBson.GetValue(DBBson._ID)),
                                            Update.Set(Netcard.Keys.VIRTUALQUEUES, new BsonArray(newArray)));
                // A failed update is only logged; the loop goes on with the remaining readers and
                // nothing is thrown.
                if (!result.Ok)
                {
                    Log.Logger.General().Error("Error: " + result.ErrorMessage);
                }
            }

            return cursor.Count();
        }

        public void RemoveTargetQueueFrom(List<Core.DB.OID> queueOids)
        {
            var mongoClient = new MongoDbClient();
            var mongoDatabase = mongoClient.GetDatabase();
            var mongoCollection = mongoDatabase.GetCollection(CollectionName);

            // Runs one multi-document update per queue id. Every reader whose targetqueue equals
            // that id gets the field replaced by an empty BSON array, and "targetqueue_hrn" is
            // left unchanged.
            foreach (var oid in queueOids)
            {
                var query = new QueryDocument { { Netcard.Keys.TARGETQUEUE, oid.ToBoid() } };
                var update = new UpdateDocument { { "$set", new BsonDocument(Netcard.Keys.TARGETQUEUE, new BsonArray()) } };
                mongoCollection.Update(query, update, UpdateFlags.Multi);
            }
        }
    }
}
