/*
 * Stores user-facing notifications in the MongoDB "notification" collection and returns them
 * through the nested Notification wrapper, which reads fields via the DBBson base using the names
 * in Notification.Keys. Every factory method opens its own MongoDbClient and collection. Lookups
 * sort by creation time and return the oldest match. Three Create overloads build a document field
 * by field, insert it with an acknowledged write and wrap the inserted document. Removal works
 * either by a list of ids or by age, and failed writes are logged before a MongoException is
 * thrown.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
namespace quaravan.DataBase.Mongo.DB
{
    public sealed class NotificationFactory : Core.DB.INotificationFactory
    {
        /// <summary>
        /// Document wrapper bound to the "notification" collection. Only the creation time lacks a
        /// setter, so it is fixed when the document is created.
        /// </summary>
        private sealed class Notification : DBBson, Core.DB.INotification
        {
            internal Notification(BsonDocument notificationBson) : base(notificationBson, CollectionName)
            {
            }

            internal struct Keys
            {
                internal const string USER_ID = "user_id";
                internal const string USERNAME = "username";
                internal const string CLIENT = "client";
                internal const string MESSAGE_HEAD = "message_head";
                internal const string MESSAGE = "message";
                internal const string OK_BUTTON = "ok_button";
                internal const string CREATED = "created";
            }

            /// <summary>
            /// The setter writes the id and then looks up that user to copy its name into
            /// "username", so the two fields stay consistent.
            /// </summary>
            public quaravan.Core.DB.OID UserId
            {
                get
                {
                    return GetAsOID(Keys.USER_ID);
                }
                set
                {
                    SetOID(Keys.USER_ID, value);
                    // The lookup result is dereferenced, so an id without a matching user makes
                    // the setter throw after user_id has already been written.
                    var user = new UserFactory().FindByOID(value);
                    SetString(Keys.USERNAME, user.Name);
                }
            }
            public string Client
            {
                get
                {
                    return GetAsString(Keys.CLIENT);
                }
                set
                {
                    SetString(Keys.CLIENT, value);
                }
            }

            public string MessageHead
            {
                get
                {
                    return GetAsString(Keys.MESSAGE_HEAD);
                }
                set
                {
                    SetString(Keys.MESSAGE_HEAD, value);
                }
            }

            public string Message
            {
                get
                {
                    return GetAsString(Keys.MESSAGE);
                }
                set
                {
                    SetString(Keys.MESSAGE, value);
                }
            }

            /// <summary>
            /// A document without "ok_button" reads as false.
            /// </summary>
            public bool OkButton
            {
                get
                {
                    return GetAsBool(Keys.OK_BUTTON, false);
                }
                set
                {
                    SetBool(Keys.OK_BUTTON, value);
                }
            }

            public DateTime Created
            {
                get
                {
                    return GetAsDateTime(Keys.CREATED);
                }
            }
        }

        /// <summary>
        /// Shared by the Notification base constructor and every factory method.
        /// </summary>
        private static readonly string CollectionName = "notification";


        /// <summary>
        /// Sorts the matches by "created" ascending and returns from inside the loop on the first
        /// element, so with several matches the oldest is returned; returns null when there are
        /// none.
        /// </summary>
        private Core.DB.INotification FindOne(IMongoQuery query)
        {
            MongoCursor<BsonDocument> cursor;

            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(new string[] { "created" }));
            foreach (BsonDocument complexBson in cursor)
            {
                return new Notification(complexBson);
            }
            return null;

        }

        public quaravan.Core.DB.INotification FindByOID(quaravan.Core.DB.OID oid)
        {
            // A null or null-valued id returns null without querying.
            if (oid != null && !oid.IsNull)
            {
                return FindOne(Query.EQ(DBBson._ID, oid.ToBoid()));
            }
            return null;
        }

        public quaravan.Core.DB.INotification FindByUser(Core.DB.IUser user)
        {
            // user and its Oid must be non-null; with several notifications for that user, the
            // oldest one comes back.
            return FindOne(Query.EQ(Notification.Keys.USER_ID, user.Oid.ToBoid()));
        }

        public quaravan.Core.DB.INotification FindByClient(string client)
        {
            // Exact match on "client"; notifications created without a client can only be found by
            // this method if client is null.
            return FindOne(Query.EQ(Notification.Keys.CLIENT, client));
        }

        public System.Collections.Generic.List<quaravan.Core.DB.INotification> GetAll()
        {
            List<Core.DB.INotification> result;

            result = new List<Core.DB.INotification>();

            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            MongoCursor<BsonDocument> cursor;
            cursor = mongoCollection.FindAllAs<BsonDocument>();
            // Oldest first, the same order FindOne uses to pick a single notification.
            cursor.SetSortOrder(SortBy.Ascending(new string[] { "created" }));

            foreach (BsonDocument complexBson in cursor)
            {
                result.Add(new Notification(complexBson));
            }

            return result;
        }

        /// <summary>
        /// Removes notifications created earlier than the given number of hours before now; zero or
        /// negative hours does nothing.
        /// </summary>
        public void DeleteNotificationsAfterHours(int hours)
        {
            if (hours > 0)
            {
                var mongoClient = new MongoDbClient();
                MongoDatabase mongoDatabase;
                mongoDatabase = mongoClient.GetDatabase();
                MongoCollection mongoCollection;
                mongoCollection = mongoDatabase.GetCollection(CollectionName);

                WriteConcernResult result;
                result = mongoCollection.Remove(
                    Query.LT("created", new BsonDateTime(DateTime.Now.AddHours(hours * -1))),
                    WriteConcern.Acknowledged);

                if (!result.Ok)
                {
                    Log.Logger.General().Error("Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                // Logs only when something was actually removed, so periodic calls that delete
                // nothing leave no info entry.
                if (result.DocumentsAffected > 0)
                    Log.Logger.General().Info(null, "{0} notification deleted older than {1} hours", result.DocumentsAffected, hours);
            }
        }

        /// <summary>
        /// Creates a notification for a user with no client. The user's id and current name are
        /// copied into the document, so a later rename of the user does not change this record.
        /// </summary>
        public quaravan.Core.DB.INotification Create(quaravan.Core.DB.IUser user, string messageHead, string message, bool okButton)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase = mongoClient.GetDatabase();
            using (mongoDatabase.RequestStart())
            {
                MongoCollection mongoCollection = mongoDatabase.GetCollection(CollectionName);

                BsonDocument newCase = new BsonDocument();
                newCase.Add(Notification.Keys.USER_ID, user.Oid.ToBoid());
                newCase.Add(Notification.Keys.USERNAME, user.Name);
                // The three-argument Add adds the element only when the condition is true, so a
                // null head or message leaves the field out instead of storing a BSON null.
                newCase.Add(Notification.Keys.MESSAGE_HEAD, messageHead, messageHead != null);
                newCase.Add(Notification.Keys.MESSAGE, message, message != null);
                newCase.Add(Notification.Keys.OK_BUTTON, okButton, okButton != null);
                newCase.Add(Notification.Keys.CREATED, System.DateTime.Now);

                WriteConcernResult dbResult;
                // The wrapper is built from newCase after the insert, so it holds the same fields
                // that were written.
                dbResult = mongoCollection.Insert(newCase, WriteConcern.Acknowledged);
                if (!dbResult.Ok)
                {
                    Log.Logger.General().Error("Error: " + dbResult.ErrorMessage);

                    throw new MongoException(dbResult.ErrorMessage);
                }

                return new Notification(newCase);
            }
        }

        /// <summary>
        /// Same as the user-only overload, plus a "client" field that is added only when client is
        /// non-null.
        /// </summary>
        public quaravan.Core.DB.INotification Create(quaravan.Core.DB.IUser user, string client, string messageHead, string message, bool okButton)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase = mongoClient.GetDatabase();
            using (mongoDatabase.RequestStart())
            {
                MongoCollection mongoCollection = mongoDatabase.GetCollection(CollectionName);

                BsonDocument newCase = new BsonDocument();
                newCase.Add(Notification.Keys.USER_ID, user.Oid.ToBoid());
                newCase.Add(Notification.Keys.USERNAME, user.Name);
                newCase.Add(Notification.Keys.CLIENT, client, client != null);
                newCase.Add(Notification.Keys.MESSAGE_HEAD, messageHead, messageHead != null);
                newCase.Add(Notification.Keys.MESSAGE, message, message != null);
                newCase.Add(Notification.Keys.OK_BUTTON, okButton, okButton != null);
                newCase.Add(Notification.Keys.CREATED, System.DateTime.Now);

                WriteConcernResult dbResult;
                dbResult = mongoCollection.Insert(newCase, WriteConcern.Acknowledged);
                if (!dbResult.Ok)
                {
                    Log.Logger.General().Error("Error: " + dbResult.ErrorMessage);

                    throw new MongoException(dbResult.ErrorMessage);
                }

                return new Notification(newCase);
            }
        }

        /// <summary>
        /// Creates a notification with no user_id or username, tied only to the client string.
        /// </summary>
        public quaravan.Core.DB.INotification Create(string client, string messageHead, string message, bool okButton)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase = mongoClient.GetDatabase();
            using (mongoDatabase.RequestStart())
            {
                MongoCollection mongoCollection = mongoDatabase.GetCollection(CollectionName);

                BsonDocument newCase = new BsonDocument();
                newCase.Add(Notification.Keys.CLIENT, client, client != null);
                newCase.Add(Notification.Keys.MESSAGE_HEAD, messageHead, messageHead != null);
                newCase.Add(Notification.Keys.MESSAGE, message, message != null);
                newCase.Add(Notification.Keys.OK_BUTTON, okButton, okButton != null);
                newCase.Add(Notification.Keys.CREATED, System.DateTime.Now);

                WriteConcernResult dbResult;
                dbResult = mongoCollection.Insert(newCase, WriteConcern.Acknowledged);
                if (!dbResult.Ok)
                {
                    Log.Logger.General().Error("Error: " + dbResult.ErrorMessage);

                    throw new MongoException(dbResult.ErrorMessage);
                }

                return new Notification(newCase);
            }
        }

        /// <summary>
        /// Removes all notifications whose _id is in the list with one acknowledged call and
        /// returns the server's count. The info log uses the number of ids passed in, which can be
        /// higher than the count returned.
        /// </summary>
        public long Delete(List<Core.DB.OID> oids)
        {
            var mongoClient = new MongoDbClient();
            MongoDatabase mongoDatabase;
            mongoDatabase = mongoClient.GetDatabase();
            MongoCollection mongoCollection;
            mongoCollection = mongoDatabase.GetCollection(CollectionName);

            WriteConcernResult result;
            result = mongoCollection.Remove(Query.In(DBBson._ID, new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Log.Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            Log.Logger.General().Info(null, "{0} event logs deleted", oids.Count);
            return result.DocumentsAffected;
        }
    }
}
