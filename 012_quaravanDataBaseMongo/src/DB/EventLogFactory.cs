/*
 * Stores and queries application event logs in the "event_log" MongoDB collection. Each public
 * method opens the database through a new MongoDbClient, builds a filter with the driver's Query
 * builders, and wraps the returned BSON documents in the nested EventLog class, which reads fields
 * by the names in EventLog.Keys. Create is the only method that writes new documents, and it also
 * adds the index on the creation time. The write methods check the acknowledged result, and on
 * failure they log the error and throw MongoException.
 */
namespace quaravan.DataBase.Mongo.DB {
    using System;
    using System.Collections.Generic;
    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;
    using quaravan.Core;
    using quaravan.Core.DB;
    using quaravan.DataBase.Mongo.Log;
    using quaravan.ToolBox.Misc;

    public sealed class EventLogFactory : IEventLogFactory {
        private static readonly string CollectionName = "event_log";

        /// <summary>
        /// Returns a wrapper for the first document matching the query, or null when none matches,
        /// so callers can use the result as an existence test.
        /// </summary>
        private IEventLog FindOne(IMongoQuery query) {
            BsonDocument bson = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindOneAs<BsonDocument>(query);
            if (bson != null) {
                return new EventLog(bson);
            }
            return null;
        }

        public List<IEventLog> GetAllForTimeFrame(DateTime startTime, DateTime endTime) {
            List<IEventLog> lst = new List<IEventLog>();
            var coll = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName);
            // Selects the half-open range startTime <= created < endTime, and only documents whose
            // shown flag is true, so hidden events are left out.
            IMongoQuery query = Query.And(
                                     Query.GTE(EventLog.Keys.CREATED, new BsonDateTime(startTime)),
                                     Query.LT(EventLog.Keys.CREATED, new BsonDateTime(endTime)),
                                     Query.EQ(EventLog.Keys.SHOWN, BsonBoolean.True));
            var cursor = coll.FindAs<BsonDocument>(query);
            // MongoDB sorts before it applies the limit, so the result is at most the 500 newest
            // matching events, newest first.
            cursor.SetLimit(500);
            cursor.SetSortOrder(SortBy.Descending(EventLog.Keys.CREATED));
            foreach (BsonDocument bson in cursor ) {
                lst.Add(new EventLog(bson));
            }
            return lst;
        }

        public bool HasErrorEventLog() {
            // Matches the type stored as the enum name, as Create writes it, and ignores both the
            // shown flag and the creation time.
            return this.FindOne(Query.EQ(EventLog.Keys.TYPE, EventType.Error.ToString())) != null;
        }

        public IEventLog Create(EventType type, string key, List<string> values) {
            // A null or empty key skips everything below and ends in the ArgumentException at the
            // bottom.
            if (!string.IsNullOrEmpty(key)) {
                MongoDatabase database = new MongoDbClient().GetDatabase();
                using (database.RequestStart()) {
                    MongoCollection collection = database.GetCollection(CollectionName);
                    // The _id index always exists, so fewer than two indexes means the index on
                    // created has not been made yet. Any second index, whatever its keys, also
                    // stops this step.
                    if (collection.GetIndexes().Count < 2) {
                        collection.CreateIndex(
                            new IndexKeysBuilder().Ascending(EventLog.Keys.CREATED),
                            IndexOptions.SetName(EventLog.Keys.CREATED_INDEX));
                    }
                    BsonDocument bson = new BsonDocument();
                    bson.Add(EventLog.Keys.TYPE, type.ToString());
                    // Keys are stored lowercased, so "Login" and "login" become the same key.
                    bson.Add(EventLog.Keys.KEY, key.ToLower());
                    BsonArray bsonValues = new BsonArray();
                    // values must not be null, because iterating it would throw before anything is
                    // inserted.
                    foreach (string value in values) {
                        bsonValues.Add(value);
                    }
                    bson.Add(EventLog.Keys.VALUES, bsonValues);
                    bson.Add(EventLog.Keys.CREATED, DateTime.Now);
                    // New events start as shown, which makes them visible to GetAllForTimeFrame.
                    bson.Add(EventLog.Keys.SHOWN, true);
                    var result = collection.Insert(bson, WriteConcern.Acknowledged);
                    if (!result.Ok) {
                        Logger.General().Error("Error: " + result.ErrorMessage);
                        throw new MongoException(result.ErrorMessage);
                    }
                    // The returned wrapper is built on the same document object that was just
                    // inserted.
                    return new EventLog(bson);
                }
            }
            throw new ArgumentException("empty key for event log is not allowed");
        }

        public long Delete(List<OID> oids) {
            var result = new MongoDbClient()
                            .GetDatabase()
                            .GetCollection(CollectionName)
                            .Remove(
                                Query.In("_id", new BsonArray(oids)),
                                WriteConcern.Acknowledged);
            if (!result.Ok) {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            // The logged count is the number of ids passed in, while the returned value is what
            // the server removed. For three ids where one no longer exists, the log says 3 and the
            // method returns 2.
            Logger.General().Info(null, "{0} event logs deleted", oids.Count);
            return result.DocumentsAffected;
        }

        public long DeleteAll() {
            var result = new MongoDbClient()
                            .GetDatabase()
                            .GetCollection(CollectionName)
                            .RemoveAll(WriteConcern.Acknowledged);
            if (!result.Ok) {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            Logger.General().Info("all event logs deleted");
            return result.DocumentsAffected;
        }

        public void DeleteEventsAfterHours(int hours) {
            // Zero or negative hours deletes nothing and logs nothing.
            if (hours > 0) {
                var result = new MongoDbClient()
                                .GetDatabase()
                                .GetCollection(CollectionName)
                                .Remove(
                                    Query.LT(EventLog.Keys.CREATED, new BsonDateTime(DateTime.Now.AddHours(-hours))),
                                    WriteConcern.Acknowledged);
                if (!result.Ok) {
                    Logger.General().Error("Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }
                Logger.General().Info(null, "{0} event logs deleted older than {1} hours", result.DocumentsAffected, hours);
            }
        }

        /// <summary>
        /// Wrapper over one event_log document. The field names in Keys must match the ones Create
        /// writes and the factory's queries use.
        /// </summary>
        private sealed class EventLog : DBBson, IEventLog {
            internal struct Keys {
                internal const string TYPE = "type";
                internal const string KEY = "key";
                internal const string VALUES = "values";
                internal const string SHOWN = "shown";
                internal const string CREATED = "created";
                internal const string CREATED_INDEX = "_created_";
            }

            internal EventLog(BsonDocument eventLogBson) : base(eventLogBson, CollectionName) {
            }

            public EventType Type {
                get {
                    // A stored type that does not parse as an EventType is reported as Error.
                    return EnumUtil.Parse<EventType>(this.GetAsString(Keys.TYPE), EventType.Error);
                }
            }

            public string Key {
                get {
                    return this.GetAsString(Keys.KEY);
                }
            }

            public List<string> Values {
                get {
                    return this.GetListOfStrings(Keys.VALUES);
                }
            }

            public DateTime Created {
                get {
                    return this.GetAsDateTime(Keys.CREATED);
                }
            }

            public bool Shown {
                get {
                    return this.GetAsBool(Keys.SHOWN);
                }
                set {
                    // Shown is the only field of this wrapper that can be changed, through
                    // DBBson's SetBool.
                    this.SetBool(Keys.SHOWN, value);
                }
            }
        }
    }
}
