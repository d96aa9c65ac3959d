/*
 * Stores, looks up and deletes device sessions in the MongoDB collection "ebx_session", and
 * deducts job costs from the budgets those sessions hold. Each lookup builds a driver query on
 * device, user, status, type or _id, and wraps the matching documents in the nested EbxSession
 * class. EbxSession reads and writes fields through DBBson helpers, and its nested HpSessionBson
 * does the same for the "hp_session" sub-document. New sessions come only from the private Create,
 * which writes status OK when a user is given and DeviceLocked when none is. Budget deduction
 * changes the session's properties and can then reduce the user's balance. Every acknowledged
 * write that fails is logged and rethrown as MongoException.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox.Misc;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB.EbxSession;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Stateless apart from the shared collection name: every method opens its own MongoDbClient,
    /// so session objects it returns are the only place data is held between calls.
    /// </summary>
    public sealed class EbxSessionFactory : IEbxSessionFactory
    {
        /// <summary>
        /// Returns the first document that matches the query, wrapped as a session, or null when
        /// FindOneAs finds nothing.
        /// </summary>
        private IEbxSession FindOne(IMongoQuery query)
        {
            BsonDocument sessionBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            return sessionBson == null ? null : new EbxSession(sessionBson);
        }

        /// <summary>
        /// Finds the oldest session whose user_id and device_id both match. Neither argument may be
        /// null, because both Oid values are read to build the query.
        /// </summary>
        private IEbxSession FindSession(IDevice device, IUser user)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(
                                    Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()),
                                    Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            // Sorting by created ascending with a limit of one picks the earliest session when the
            // same device and user pair has several documents.
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            // The loop returns on its first document, so it yields the single limited result; an
            // empty cursor falls through to null.
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Matches status and device but ignores user_id. A DeviceLocked session therefore counts
        /// whether or not it carries a user.
        /// </summary>
        private IEbxSession FindDeviceLockedSession(IDevice device)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(
                                    Query.EQ(EbxSession.Keys.STATUS, EbxSessionStatus.DeviceLocked.ToString()),
                                    Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Returns the oldest session of the device with the given status. The status is compared
        /// as the enum's name string, which is the form Create and the Status setter write.
        /// </summary>
        public IEbxSession FindSession(IDevice device, EbxSessionStatus ebxSessionStatus)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(
                                    Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()),
                                    Query.EQ(EbxSession.Keys.STATUS, ebxSessionStatus.ToString()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// _id is unique, so at most one document can match, and the sort and limit leave the
        /// result unchanged.
        /// </summary>
        public IEbxSession FindSessionById(OID sessionId)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(
                                    Query.EQ(
                                        "_id",
                                        sessionId.ToBoid()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Get fresh session from database
        /// </summary>
        public IEbxSession Refresh(IEbxSession ebxSession)
        {
            if (ebxSession == null)
            {
                return null;
            }

            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(
                                    Query.EQ(
                                        "_id",
                                        ebxSession.Oid.ToBoid()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }


        /// <summary>
        /// Returns the most recently created session of the device whose status is any of the
        /// listed ones. Example: an OK session created at 10:00 and a DeviceLocked one at 11:00,
        /// with both statuses listed, yields the 11:00 session.
        /// </summary>
        public IEbxSession FindNewestSession(IDevice device, List<EbxSessionStatus> ebxSessionStatuses)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            // One equality clause per status is added to QueryOrCombiner, and its CombinedQuery is
            // ANDed with the device filter.
            QueryOrCombiner queryOrCombiner = new QueryOrCombiner();

            foreach (var ebxSessionStatus in ebxSessionStatuses)
            {
                queryOrCombiner.Add(Query.EQ(EbxSession.Keys.STATUS, ebxSessionStatus.ToString()));
            }

            IMongoQuery query = Query.And(
                                    Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()),
                                    queryOrCombiner.CombinedQuery);
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            // Descending created order with limit one is what makes this the newest rather than
            // the oldest match.
            cursor.SetSortOrder(SortBy.Descending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Like the overload above but with no status filter, so the newest session of the device
        /// of any status or type wins.
        /// </summary>
        public IEbxSession FindNewestSession(IDevice device)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid());
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Descending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Returns the oldest session of the device that has both status OK and type Hp. Type is
        /// compared as the enum name string written by Create.
        /// </summary>
        public IEbxSession FindHpOkSession(IDevice device)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            IMongoQuery query = Query.And(Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()),
                                          Query.EQ(EbxSession.Keys.STATUS, EbxSessionStatus.OK.ToString()),
                                          Query.EQ(EbxSession.Keys.TYPE, SessionType.Hp.ToString()));
            MongoCursor<BsonDocument> cursor = mongoCollection.FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Ascending(EbxSession.Keys.CREATED));
            cursor.SetLimit(1);
            foreach (BsonDocument doc in cursor)
            {
                return new EbxSession(doc);
            }
            return null;
        }

        /// <summary>
        /// Returns all sessions of the device in cursor order. The query has no sort, so callers
        /// should not rely on creation order.
        /// </summary>
        public List<IEbxSession> GetSessionsForDevice(IDevice device)
        {
            List<IEbxSession> result = new List<IEbxSession>();

            MongoCursor<BsonDocument> mongoCursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(
                Query.And(Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()))
                );

            foreach (var bson in mongoCursor)
            {
               result.Add(new EbxSession(bson));
            }
            return result;
        }

        /// <summary>
        /// Returns the oldest existing session for the pair whatever its status or type. Only when
        /// none exists does it insert a new Other-type session, which gets status OK because user
        /// is non-null here.
        /// </summary>
        public IEbxSession GetOrCreateSession(IDevice device, IUser user)
        {
            IEbxSession sess = FindSession(device, user);
            if (sess == null)
            {
                sess = Create(device, user, SessionType.Other);
            }
            return sess;
        }

        public IEbxSession GetSession(IDevice device, IUser user)
        {
            return FindSession(device, user);
        }

        /// <summary>
        /// Refuses with AuthException.SingletonSession when any session already exists for the
        /// device and user pair, regardless of its type or status. Otherwise it creates an Hp
        /// session, which also gets the hp_session sub-document.
        /// </summary>
        public IEbxSession CreateHpSingletonSession(IDevice device, IUser user)
        {
            IEbxSession sess = FindSession(device, user);
            if (sess == null)
            {
                return Create(device, user, SessionType.Hp);
            }
            throw AuthException.SingletonSession;
        }

        /// <summary>
        /// Creates a DeviceLocked session only if the device has none. Passing a null user is what
        /// makes Create write status DeviceLocked and leave out the user fields. Nothing is
        /// returned; callers fetch the session with GetDeviceLockedSession.
        /// </summary>
        public void CreateDeviceLockedSession(IDevice device)
        {
            IEbxSession sess = FindDeviceLockedSession(device);
            if (sess == null)
            {
                Create(device, null, SessionType.Other);
            }
        }

        public IEbxSession GetDeviceLockedSession(IDevice device)
        {
            return FindDeviceLockedSession(device);
        }

        /// <summary>
        /// Builds and inserts a new session document. When user is null, the status is DeviceLocked
        /// and no user fields are written; otherwise user_id, user_id_hrn and status OK are set.
        /// </summary>
        private IEbxSession Create(IDevice device, IUser user, SessionType type)
        {
            MongoDatabase db = new MongoDbClient().GetDatabase();
            // The using block bounds the driver request started on this database around the
            // insert.
            using (db.RequestStart())
            {
                MongoCollection bsonCollection = db.GetCollection(CollectionName);

                BsonDocument bsonDoc = new BsonDocument();

                if (user != null)
                {
                    bsonDoc[EbxSession.Keys.USER_ID] = user.Oid.ToBoid();
                    bsonDoc["user_id_hrn"] = user.Name;
                    bsonDoc[EbxSession.Keys.STATUS] = EbxSessionStatus.OK.ToString();
                }
                else
                {
                    bsonDoc[EbxSession.Keys.STATUS] = EbxSessionStatus.DeviceLocked.ToString();
                }

                bsonDoc[EbxSession.Keys.DEVICE_ID] = device.Oid.ToBoid();
                bsonDoc["device_id_hrn"] = device.UniqueIdentifier;
                // An empty rights sub-document is written up front so that SetRight can later
                // update single paths such as "rights.copy_job".
                bsonDoc[EbxSession.Keys.RIGHTS] = new BsonDocument();
                // created and last_active come from two separate DateTime.Now calls. created is
                // the sort key of the Find methods, and it is the age basis in
                // DeleteNoHpSessionsOlderThan when no login_time exists.
                bsonDoc[EbxSession.Keys.CREATED] = DateTime.Now;
                bsonDoc[EbxSession.Keys.LAST_ACTIVE] = DateTime.Now;

                bsonDoc[EbxSession.Keys.TYPE] = type.ToString();

                //Add the HP_Session only if the session is an HP_SINGLETON
                if (type == SessionType.Hp)
                {
                    var hpSessionBsonDoc = new BsonDocument();
                    hpSessionBsonDoc[EbxSession.HpSessionBson.HpKeys.LAST_ACTIVE] = DateTime.Now;
                    bsonDoc[EbxSession.Keys.HP_SESSION] = hpSessionBsonDoc;
                }

                // The insert is acknowledged, so a failure is seen here. It is logged and thrown
                // as MongoException, and no session is returned.
                var result = bsonCollection.Insert(bsonDoc, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Logger.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                if (user != null)
                {
                    Logger.General().Info(device.UniqueIdentifier, string.Format("new session for user '{0}' created", user.Name));
                }
                else
                {
                    Logger.General().Info(device.UniqueIdentifier, string.Format("new session device locked created"));
                }
                // Wraps the same document that was inserted. For non-Hp types, the EbxSession
                // constructor adds an empty hp_session to this in-memory copy only.
                return new EbxSession(bsonDoc);
            }
        }

        /// <summary>
        /// Returns the reserved budget depending on all sessions. WITHOUT DEVICE!
        /// </summary>
        public int GetReservedBudgetInternal(IUser user)
        {
            int amount = 0;
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()))))
            {
                amount += sessionBson.Contains(EbxSession.Keys.BUDGET) && sessionBson[EbxSession.Keys.BUDGET].IsNumeric ? sessionBson[EbxSession.Keys.BUDGET].ToInt32() : 0;
            }
            return amount;
        }

        /// <summary>
        /// Returns the reserved budget depending on all sessions
        /// </summary>
        public int GetReservedBudgetInternal(IUser user, IDevice device)
        {
            int amount = 0;
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()), Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid()))))
            {
                amount += sessionBson.Contains(EbxSession.Keys.BUDGET) && sessionBson[EbxSession.Keys.BUDGET].IsNumeric ? sessionBson[EbxSession.Keys.BUDGET].ToInt32() : 0;
            }
            return amount;
        }

        /// <summary>
        /// Query.GT with 0 only matches numeric budgets above zero. A device is looked up once per
        /// matching session, so a device with several such sessions appears several times. Sessions
        /// without an ObjectId device_id, or whose device FindByOID cannot find, are skipped.
        /// </summary>
        public List<IDevice> GetDevicesWithReservedBudgetInternal(IUser user)
        {
            List<IDevice> budgetList = new List<IDevice>();
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()), Query.GT(EbxSession.Keys.BUDGET, 0))))
            {
                if (sessionBson.Contains(EbxSession.Keys.DEVICE_ID) && sessionBson[EbxSession.Keys.DEVICE_ID].IsObjectId)
                {
                    IDevice d = new DeviceFactory().FindByOID(new BOID(sessionBson[EbxSession.Keys.DEVICE_ID].AsObjectId));
                    if (d != null)
                    {
                        budgetList.Add(d);
                    }
                }
            }
            return budgetList;
        }

        /// <summary>
        /// Spans all users and devices. The $ne condition on type also matches documents that have
        /// no type field, so those are included.
        /// </summary>
        public List<IEbxSession> GetNoHpSessionsWithReservedBudgetInternal()
        {
            List<IEbxSession> result = new List<IEbxSession>();
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.GT(EbxSession.Keys.BUDGET, 0), Query.NE(EbxSession.Keys.TYPE, SessionType.Hp.ToString()))))
            {
                result.Add(new EbxSession(sessionBson));
            }

            return result;
        }
        /// <summary>
        /// Returns every session of the user whose numeric budget is above zero, of any type or
        /// status.
        /// </summary>
        public List<IEbxSession> GetSessionsWithReservedBudgetInternal(IUser user)
        {
            List<IEbxSession> result = new List<IEbxSession>();
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()), Query.GT(EbxSession.Keys.BUDGET, 0))))
            {
                result.Add(new EbxSession(sessionBson));
            }

            return result;
        }

        /// <summary>
        /// Returns all sessions for the given user
        /// </summary>
        public List<IEbxSession> GetSessionsForUser(IUser user)
        {
            List<IEbxSession> result = new List<IEbxSession>();
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.USER_ID, user.Oid.ToBoid()))))
            {
                result.Add(new EbxSession(sessionBson));
            }

            return result;
        }

        /// <summary>
        /// Removes non-Hp sessions whose budget equals 0 and returns how many went. Documents with
        /// no budget field do not match the equality and are kept, while documents with no type
        /// field do match the $ne and can be removed.
        /// </summary>
        public long ClearNoHpSessionsWithBudgetInternalZero()
        {
            WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                .Remove(
                    Query.And(
                        Query.EQ(EbxSession.Keys.BUDGET, 0),
                        Query.NE(EbxSession.Keys.TYPE, SessionType.Hp.ToString())),
                    WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Removes by _id and returns the affected count, which is 0 or 1 since _id is unique.
        /// </summary>
        public long Delete(OID oid)
        {
            WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Remove(Query.EQ("_id", oid.ToBoid()), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Removes the document with the session's _id without checking its type; the affected
        /// count is not returned.
        /// </summary>
        public void DeleteHpSession(IEbxSession session)
        {
            WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Remove(Query.EQ("_id", session.Oid.ToBoid()), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
        }

        /// <summary>
        /// Removes non-Hp sessions older than the given number of hours and returns how many were
        /// removed.
        /// </summary>
        public long DeleteNoHpSessionsOlderThan(int sessionLifetimeHours)
        {
            // Zero or a negative lifetime turns deletion off, and 0 is returned without touching
            // the database.
            if (sessionLifetimeHours > 0)
            {
                MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

                // Age is measured from login_time when the field exists and from created
                // otherwise. Example: with 24 hours at noon, a session that logged in at 11:00 the
                // previous day is removed. A session that never logged in is removed once it was
                // created before that cutoff.
                var queryCondition =
                    Query.And(
                        Query.Or(
                            Query.And(
                                Query.Exists(EbxSession.Keys.LOGIN_TIME),
                                Query.LT(EbxSession.Keys.LOGIN_TIME, new BsonDateTime(DateTime.Now.AddHours(-1 * sessionLifetimeHours)))
                            ),
                            Query.And(
                                Query.NotExists(EbxSession.Keys.LOGIN_TIME),
                                Query.LT(EbxSession.Keys.CREATED, new BsonDateTime(DateTime.Now.AddHours(-1 * sessionLifetimeHours)))
                            )
                        ),
                        Query.NE(EbxSession.Keys.TYPE, SessionType.Hp.ToString())
                    );

                var result = mongoCollection.Remove(
                                queryCondition,
                                WriteConcern.Acknowledged);

                if (!result.Ok)
                {
                    Logger.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                // Only a non-zero removal is logged, so a periodic call that removes nothing stays
                // silent.
                if (result.DocumentsAffected > 0)
                {
                    Logger.General().Info(null, "{0} Sessions deleted older than {1} hours", result.DocumentsAffected, sessionLifetimeHours);
                }

                return result.DocumentsAffected;
            }
            return 0;
        }

        public void RemoveDeviceLockedSessions(IDevice device)
        {
            WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .Remove(Query.And(Query.EQ(EbxSession.Keys.STATUS, EbxSessionStatus.DeviceLocked.ToString()), Query.EQ(EbxSession.Keys.DEVICE_ID, device.Oid.ToBoid())), WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
        }


        /// <summary>
        /// Deducts a job cost from the session budgets in the order chosen by accountingPriority.
        /// An amount of zero or less does nothing.
        /// </summary>
        public void ReduceBudgetAndBalance(IEbxSession session, IUser user, IDevice device, int amount, HpJobType hpJobType, AccountingPriority accountingPriority)
        {
            if (amount <= 0) return;

            // This only logs a warning when the cost exceeds BudgetInternal plus BudgetExternal
            // and negative balances are off; the deduction below still runs. Missing is amount
            // minus the total: 100 against 70 logs 30.
            if (amount > session.BudgetTotal && !quaravan.Core.App.Config.AllowNegativeBalance)
            {
                Logger.General().Warning(device.UniqueIdentifier, "Not enough budget. User=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString()
                    + ". BudgetInternal=" + session.BudgetInternal.ToString() + ". BudgetExternal=" + session.BudgetExternal.ToString() + ". Missing=" + (amount - session.BudgetTotal).ToString());
            }

            // A priority other than the two handled values falls out of the switch, and nothing is
            // deducted.
            switch (accountingPriority)
            {
                case AccountingPriority.BudgetInternal:
                    ReduceBudgetInternal(session, user, device, amount, hpJobType);
                    break;
                case AccountingPriority.BudgetExternal:
                    ReduceBudgetExternal(session, user, device, amount, hpJobType);
                    break;
            }
        }

        /// <summary>
        /// Reduces first the ExternalBudget, then the InternalBudget and Balance (only on AllowedNegativeBudget).
        /// </summary>
        private void ReduceBudgetExternal(IEbxSession session, IUser user, IDevice device, int amount, HpJobType hpJobType)
        {
            if (session.BudgetExternal > 0)
            {
                if (amount > session.BudgetExternal)
                {
                    amount -= session.BudgetExternal;
                    // Each consumed part is also added to the matching Used counter in HpSession,
                    // so the running totals grow with every deduction.
                    session.HpSession.UsedBudgetExternal += session.BudgetExternal;
                    session.BudgetExternal = 0;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetExternal for user=" + user.Name + ". Amount=" + amount.ToString() + ". New BudgetExternal=0. Amount left=" + amount.ToString());
                }
                else
                {
                    session.BudgetExternal = session.BudgetExternal - amount;
                    session.HpSession.UsedBudgetExternal += amount;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetExternal for user=" + user.Name + ". Amount=" + amount.ToString() + ". New BudgetExternal=" + session.BudgetExternal.ToString());
                    amount = 0;
                }
            }

            // balanceToReduce counts only the part taken from the internal budget. External
            // deductions never reach the user's balance.
            int balanceToReduce = 0;
            if (amount > 0)
            {
                // With negative balances allowed, the whole remainder comes off the internal
                // budget even when that budget is already zero or negative. A result below zero is
                // logged as a warning instead of info.
                if (quaravan.Core.App.Config.AllowNegativeBalance)
                {
                    session.BudgetInternal = session.BudgetInternal - amount;
                    balanceToReduce = amount;
                    session.HpSession.UsedBudgetInternal += amount;

                    if (session.BudgetInternal < 0)
                    {
                        Logger.General().Warning(device.UniqueIdentifier, "Reduced BudgetInternal (AllowNegativeBalance) for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=" + session.BudgetInternal.ToString());
                    }
                    else
                    {
                        Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetInternal for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=" + session.BudgetInternal.ToString());
                    }
                }
                else if (session.BudgetInternal > 0)
                {
                    if (amount > session.BudgetInternal)
                    {
                        amount -= session.BudgetInternal;
                        balanceToReduce = session.BudgetInternal;
                        session.HpSession.UsedBudgetInternal += session.BudgetInternal;
                        session.BudgetInternal = 0;

                        Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetInternal for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=0. Amount left=" + amount.ToString());
                    }
                    else
                    {
                        session.BudgetInternal = session.BudgetInternal - amount;
                        balanceToReduce = amount;
                        session.HpSession.UsedBudgetInternal += amount;
                        Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetInternal for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=" + session.BudgetInternal.ToString());
                        amount = 0;
                    }
                }
            }

            //Reduce Balance only on prepaid. On Postpaid and Free we reduce the budget (big to negative), should never be reduced to less negative
            if (balanceToReduce > 0 && user.AccountingType == UserAccType.Balance)
            {
                user.ReduceBalance(balanceToReduce);
            }
        }

        /// <summary>
        /// Reduces first the InternalBudget, then the ExternalBudget and Balance (only on AllowedNegativeBudget).
        /// </summary>
        private void ReduceBudgetInternal(IEbxSession session, IUser user, IDevice device, int amount, HpJobType hpJobType)
        {
            int balanceToReduce = 0;
            if (session.BudgetInternal > 0)
            {
                if (amount > session.BudgetInternal)
                {
                    amount -= session.BudgetInternal;
                    balanceToReduce = session.BudgetInternal;
                    session.HpSession.UsedBudgetInternal += session.BudgetInternal;
                    session.BudgetInternal = 0;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetInternal for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=0. Amount left=" + amount.ToString());
                }
                else
                {
                    session.BudgetInternal = session.BudgetInternal - amount;
                    balanceToReduce = amount;
                    session.HpSession.UsedBudgetInternal += amount;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetInternal for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=" + session.BudgetInternal.ToString());
                    amount = 0;
                }
            }

            if (amount > 0 && session.BudgetExternal > 0)
            {
                if (amount > session.BudgetExternal)
                {
                    amount -= session.BudgetExternal;
                    session.HpSession.UsedBudgetExternal += session.BudgetExternal;
                    session.BudgetExternal = 0;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetExternal for user=" + user.Name + ". Amount=" + amount.ToString() + ". New BudgetExternal=0. Amount left=" + amount.ToString());
                }
                else
                {
                    session.BudgetExternal = session.BudgetExternal - amount;
                    session.HpSession.UsedBudgetExternal += amount;
                    Logger.General().Info(device.UniqueIdentifier, "Reduced BudgetExternal for user=" + user.Name + ". Amount=" + amount.ToString() + ". New BudgetExternal=" + session.BudgetExternal.ToString());
                    amount = 0;
                }
            }

            // This overdraft step runs only after both budgets are used up. It adds the remainder
            // to balanceToReduce rather than replacing it, so the earlier internal part still
            // counts.
            if (amount > 0 && quaravan.Core.App.Config.AllowNegativeBalance)
            {
                session.BudgetInternal = session.BudgetInternal - amount;
                balanceToReduce += amount;

                session.HpSession.UsedBudgetInternal += amount;
                Logger.General().Warning(device.UniqueIdentifier, "Reduced BudgetInternal (AllowNegativeBalance) for user=" + user.Name + ". JobType=" + hpJobType.ToString() + ". Amount=" + amount.ToString() + ". New Budget=" + session.BudgetInternal.ToString());
            }

            //Reduce Balance only on prepaid. On Postpaid and Free we reduce the budget (big to negative, should never be reduced to less negative)
            if (balanceToReduce > 0 && user.AccountingType == UserAccType.Balance)
            {
                user.ReduceBalance(balanceToReduce);
            }

        }
        /// <summary>
        /// Returns every session whose type is Hp, across all devices and users, in cursor order.
        /// </summary>
        public List<IEbxSession> GetAllHpSessions()
        {
            List<IEbxSession> result = new List<IEbxSession>();
            foreach (BsonDocument sessionBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                            .FindAs<BsonDocument>(Query.And(Query.EQ(EbxSession.Keys.TYPE, SessionType.Hp.ToString()))))
            {
                result.Add(new EbxSession(sessionBson));
            }

            return result;
        }

        /// <summary>
        /// Shared by the factory queries and by the DBBson base of EbxSession, so both read and
        /// write the same collection.
        /// </summary>
        private static readonly string CollectionName = "ebx_session";

        /// <summary>
        /// Wraps one session document. The field names below are the contract between this wrapper,
        /// the factory queries and Create.
        /// </summary>
        private sealed class EbxSession : DBBson, IEbxSession
        {
            /// <summary>
            /// Top-level field names of a session document. The rights keys from COPY_JOB on are
            /// not top-level; they are nested under "rights".
            /// </summary>
            public struct Keys
            {
                internal const string USER_ID = "user_id";
                internal const string DEVICE_ID = "device_id";
                internal const string LANGUAGE = "language";
                internal const string PROJECT = "project";
                internal const string SUBPROJECT = "subproject";
                internal const string CARD = "card";
                internal const string BUDGET = "budget";
                internal const string BUDGET_EXTERNAL = "budget_external";
                internal const string STATUS = "status";
                internal const string RIGHTS = "rights";
                internal const string LOGIN_TIME = "login_time";
                internal const string CREATED = "created";

                internal const string LAST_ACTIVE = "last_active";

                internal const string HpContextId = "hp_context_id";
                internal const string TYPE = "type";

                //Rights Keys
                internal const string COPY_JOB = "copy_job";
                internal const string PRINT_JOB = "print_job";
                internal const string PRINT_MANAGEMENT = "print_management";
                internal const string REMOTE_SCAN = "remote_scan";
                internal const string INTERNET_FAX_TRANSMISSION = "internet_fax_transmission";
                internal const string FAX_TRANSMISSION = "fax_transmission";
                internal const string FAX_RECEIVED_PRINT = "fax_received_print";
                internal const string COLOR_PRINT = "color_print";
                internal const string STORE_TO_LOCAL_STORAGE = "store_to_local_storage";
                internal const string STORE_TO_USB_DEVICE = "store_to_usb_device";


                internal const string SEND_EMAIL = "send_email";
                internal const string STORE_TO_REMOTE_SERVER = "store_to_remote_server";
                internal const string WSSCAN_PUSH = "wsscan_push";
                internal const string EFILING_ACCESS = "efiling_access";

                internal const string HP_SESSION =  "hp_session";

            }



            /// <summary>
            /// Adds empty rights and hp_session sub-documents to the in-memory document when they
            /// are missing. This lets Rights and SetRight read or write into them without a
            /// separate presence check.
            /// </summary>
            internal EbxSession(BsonDocument sessionBson)
                : base(sessionBson, CollectionName)
            {
                // Backwards functionality
                if (!bson.Contains(Keys.RIGHTS))
                {
                    bson.Add(Keys.RIGHTS, new BsonDocument());
                }
                if (!bson.Contains(Keys.HP_SESSION))
                {
                    bson.Add(Keys.HP_SESSION, new BsonDocument());
                }
            }

            public OID UserId { get { return GetAsOID(Keys.USER_ID); } }

            public OID DeviceId { get { return GetAsOID(Keys.DEVICE_ID); } }

            /// <summary>
            /// When no language is stored, the configured application language is returned.
            /// </summary>
            public Lang Language
            {
                get { return (Lang)GetAsString(Keys.LANGUAGE, (string)Core.App.Config.Language); }
                set { SetString(Keys.LANGUAGE, (string)value); }
            }

            public string Project
            {
                get { return GetAsString(Keys.PROJECT); }
                set
                {
                    SetString(Keys.PROJECT, value);
                }
            }

            public string Subproject
            {
                get { return GetAsString(Keys.SUBPROJECT); }
                set
                {
                    SetString(Keys.SUBPROJECT, value);
                }
            }

            public string Card
            {
                get { return GetAsString(Keys.CARD); }
                set
                {
                    SetString(Keys.CARD, value);
                }
            }

            public int BudgetInternal
            {
                get { return GetAsInt(Keys.BUDGET); }
                set
                {
                    SetInt(Keys.BUDGET, value);
                }
            }

            public int BudgetExternal
            {
                get { return GetAsInt(Keys.BUDGET_EXTERNAL); }
                set
                {
                    SetInt(Keys.BUDGET_EXTERNAL, value);
                }
            }

            /// <summary>
            /// Read-only sum of both stored budgets. Each missing field counts as whatever GetAsInt
            /// returns for it.
            /// </summary>
            public int BudgetTotal
            {
                get
                {
                    return GetAsInt(Keys.BUDGET) + GetAsInt(Keys.BUDGET_EXTERNAL);
                }
            }

            /// <summary>
            /// A missing or unparsable status reads as OK, because OK is passed as the fallback.
            /// </summary>
            public EbxSessionStatus Status
            {
                get { return EnumUtil.Parse<EbxSessionStatus>(GetAsString(Keys.STATUS), EbxSessionStatus.OK); }
                set
                {
                    SetString(Keys.STATUS, value.ToString());
                }
            }

            /// <summary>
            /// Builds a fresh map on each call with one entry per EbxPermission value. A right that
            /// is absent or not a string parses from an empty string with NOT_CONFIGURED as the
            /// fallback.
            /// </summary>
            public Map<EbxPermission, EbxRightStatus> Rights
            {
                get
                {
                    Map<EbxPermission, EbxRightStatus> map = new Map<EbxPermission, EbxRightStatus>();

                    BsonDocument rightsBson = bson[Keys.RIGHTS].AsBsonDocument;

                    foreach (EbxPermission p in Enum.GetValues(typeof(EbxPermission)))
                    {
                        string key = MatchToKey(p);

                        string val = rightsBson.Contains(key) && rightsBson[key].IsString ? rightsBson[key].AsString : string.Empty;
                        map.Put(p, EnumUtil.Parse<EbxRightStatus>(val, EbxRightStatus.NOT_CONFIGURED));
                    }
                    return map;
                }
            }

            public DateTime LoginTime { get { return GetAsDateTime(Keys.LOGIN_TIME); } }

            public DateTime Created { get { return GetAsDateTime(Keys.CREATED); } }

            /// <summary>
            /// Unlike Status, no fallback value is given to the parse.
            /// </summary>
            public SessionType Type
            {
                get { return EnumUtil.Parse<SessionType>(GetAsString(Keys.TYPE)); }
                set
                {
                    SetString(Keys.TYPE, value.ToString());
                }
            }


            /// <summary>
            /// While hp_session holds a document, one HpSessionBson is created and cached in
            /// hpSession, so repeated calls share it. When the field is missing or BSON null, an
            /// empty document is written back through UpdateElement and the cached field is
            /// returned as it is.
            /// </summary>
            public IHpSession HpSession
            {
                get
                {
                    if (bson.Contains(Keys.HP_SESSION) && !bson[Keys.HP_SESSION].IsBsonNull)
                    {
                        if (hpSession != null) return hpSession;
                        return hpSession = new HpSessionBson(this);
                    }
                    else
                    {
                        bson[Keys.HP_SESSION] = new BsonDocument();
                        base.UpdateElement(Keys.HP_SESSION, bson[Keys.HP_SESSION]);
                        return hpSession;
                    }
                }
            }


            /// <summary>
            /// Cached wrapper for the hp_session sub-document; it is set only by the HpSession
            /// getter.
            /// </summary>
            private HpSessionBson hpSession;


            /// <summary>
            /// Marks the session as logged in: status OK, rights reset to empty and login_time set
            /// to now. All five fields are then written in a single $set.
            /// </summary>
            public void Login(string project, string subproject)
            {
                bson[Keys.STATUS] = EbxSessionStatus.OK.ToString();
                bson[Keys.RIGHTS] = new BsonDocument();
                bson[Keys.LOGIN_TIME] = DateTime.Now;

                // Project and subproject are only kept when ProVersion is true; otherwise both are
                // stored as empty strings.
                if (quaravan.Core.App.Installation.ProVersion)
                {
                    bson[Keys.PROJECT] = project;
                    bson[Keys.SUBPROJECT] = subproject;
                }
                else
                {
                    bson[Keys.PROJECT] = "";
                    bson[Keys.SUBPROJECT] = "";
                }
                UpdateBuilder updateBuilder = Update.Set(Keys.STATUS, bson[Keys.STATUS]).Set(Keys.RIGHTS, bson[Keys.RIGHTS])
                                        .Set(Keys.LOGIN_TIME, bson[Keys.LOGIN_TIME])
                                        .Set(Keys.PROJECT, bson[Keys.PROJECT]).Set(Keys.SUBPROJECT, bson[Keys.SUBPROJECT]);

                MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(EbxSessionFactory.CollectionName);

                // The in-memory document was changed before this write. A failed result is
                // therefore followed by reloading the stored document, so memory does not keep
                // values the database lacks.
                WriteConcernResult result = mongoCollection.Update(Query.EQ(_ID, Oid.ToBoid()), updateBuilder, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    // overwite the bson with the current value from DB, in case of a document that was modified by the update op.
                    bson = mongoCollection.FindOneAs<BsonDocument>(Query.EQ(_ID, Oid.ToBoid()));
                }
            }

            /// <summary>
            /// Writes one right through the dotted path "rights.&lt;key&gt;". Example: CopyJob
            /// updates "rights.copy_job" and leaves the other rights untouched. A permission with
            /// no key writes nothing.
            /// </summary>
            public void SetRight(EbxPermission permission, EbxRightStatus right)
            {
                string key = MatchToKey(permission);
                if (!string.IsNullOrEmpty(key))
                {
                    bson[Keys.RIGHTS].AsBsonDocument[key] = right.ToString();
                    base.UpdateElement(Keys.RIGHTS + "." + key, bson[Keys.RIGHTS].AsBsonDocument[key]);
                }
            }

            /// <summary>
            /// Maps each permission to its field name under rights. Any permission not listed gets
            /// an empty string, which SetRight treats as "skip".
            /// </summary>
            private string MatchToKey(EbxPermission permission)
            {
                switch (permission)
                {
                    case EbxPermission.CopyJob:
                        return Keys.COPY_JOB;
                    case EbxPermission.PrintJob:
                        return Keys.PRINT_JOB;
                    case EbxPermission.PrintManagement:
                        return Keys.PRINT_MANAGEMENT;
                    case EbxPermission.RemoteScan:
                        return Keys.REMOTE_SCAN;
                    case EbxPermission.InternetFaxTransmission:
                        return Keys.INTERNET_FAX_TRANSMISSION;
                    case EbxPermission.FaxTransmission:
                        return Keys.FAX_TRANSMISSION;
                    case EbxPermission.FaxReceivedPrint:
                        return Keys.FAX_RECEIVED_PRINT;
                    case EbxPermission.ColorPrint:
                        return Keys.COLOR_PRINT;
                    case EbxPermission.StoreToLocalStorage:
                        return Keys.STORE_TO_LOCAL_STORAGE;
                    case EbxPermission.StoreToUSBDevice:
                        return Keys.STORE_TO_USB_DEVICE;

                    case EbxPermission.SendEmail:
                        return Keys.SEND_EMAIL;
                    case EbxPermission.StoreToRemoteServer:
                        return Keys.STORE_TO_REMOTE_SERVER;
                    case EbxPermission.WSScanPush:
                        return Keys.WSSCAN_PUSH;
                    case EbxPermission.eFilingAccess:
                        return Keys.EFILING_ACCESS;

                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Exposes the fields inside the parent's hp_session sub-document. Reads and writes go
            /// through the DBNestedBson base, which is bound to the parent and that key.
            /// </summary>
            public class HpSessionBson : DBBson.DBNestedBson, IHpSession
            {
                /// <summary>
                /// Field names relative to hp_session. LAST_ACTIVE here is a separate field from
                /// the top-level last_active of the session.
                /// </summary>
                public struct HpKeys
                {
                    //Keys for the temporary information of a HP singleton session:
                    internal const string LAST_ACTIVE = "last_active";
                    internal const string TERMINAL_SESSION_ID = "terminal_session_id";

                    internal const string USED_BUDGET_EXTERNAL = "used_budget_external";
                    internal const string USED_BUDGET_INTERNAL = "used_budget_internal";

                    internal const string ERROR_STARTED = "error_started";
                    internal const string ERROR_REASON = "error_reason";
                }

                public HpSessionBson(EbxSession parent)
                    : base(parent, Keys.HP_SESSION)
                {
                }

                public OID TerminalSessionOid
                {
                    get { return GetAsOID(HpKeys.TERMINAL_SESSION_ID); }
                    set { SetOID(HpKeys.TERMINAL_SESSION_ID, value); }
                }

                public DateTime LastActive
                {
                    get { return GetAsDateTime(HpKeys.LAST_ACTIVE); }
                    set { SetDateTime(HpKeys.LAST_ACTIVE, value); }
                }

                /// <summary>
                /// Running total of external budget taken by this session. ReduceBudgetExternal and
                /// ReduceBudgetInternal increase it by each consumed portion.
                /// </summary>
                public int UsedBudgetExternal
                {
                    get { return GetAsInt(HpKeys.USED_BUDGET_EXTERNAL); }
                    set
                    {
                        SetInt(HpKeys.USED_BUDGET_EXTERNAL, value);
                    }
                }

                /// <summary>
                /// Running total of internal budget taken by this session. In the overdraft case it
                /// also grows by the amount that pushes the internal budget below zero.
                /// </summary>
                public int UsedBudgetInternal
                {
                    get { return GetAsInt(HpKeys.USED_BUDGET_INTERNAL); }
                    set
                    {
                        SetInt(HpKeys.USED_BUDGET_INTERNAL, value);
                    }
                }

                public DateTime ErrorStarted
                {
                    get { return GetAsDateTime(HpKeys.ERROR_STARTED); }
                    set
                    {
                        SetDateTime(HpKeys.ERROR_STARTED, value);
                    }
                }

                public string ErrorReason
                {
                    get { return GetAsString(HpKeys.ERROR_REASON); }
                    set
                    {
                        SetString(HpKeys.ERROR_REASON, value);
                    }
                }
            }
        }
    }
}
