using System;
using System.Collections.Generic;
using System.Linq;

using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.DB.TerminalSession;
using Terminal = quaravan.Core.DB.Terminal;

namespace quaravan.DataBase.Mongo.DB
{
	public sealed class TerminalSessionFactory : ITerminalSessionFactory
	{
		private static readonly string CollectionName = "terminal_session";

		#region private methodes

		/// <summary>
		/// Returns the first matching document wrapped as a session, or null when none matches.
		/// </summary>
		private ITerminalSession FindOne(IMongoQuery query)
		{
			// Get a thread-safe reference to the database using 
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// query the collection
			BsonDocument bson = collection.FindOneAs<BsonDocument>(query);
			if (bson != null)
				return new TerminalSession(bson);

			return null;

		}

		#endregion private methodes

		#region ITerminalSessionFactory Members

		/// <summary>
		/// clear all sessions with budget == 0
		/// </summary>
		public long ClearSessionsWithBudgetZero()
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// Only documents whose budget is stored as 0 are removed. Sessions with no budget
			// field do not match and are kept.
			WriteConcernResult concernResult = collection.Remove(Query.EQ(TerminalSession.Keys.BUDGET, 0), WriteConcern.Acknowledged);
			if (!concernResult.Ok)
			{
				Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
				throw new MongoException(concernResult.ErrorMessage);
			}

			// 0 means nothing matched. This is not an error, since failures throw above.
			return concernResult.DocumentsAffected;

		}

		/// <summary>
		/// delete a complete terminal session
		/// </summary>
		public long Delete(OID oid)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// Returns 0 when no session has this id.
			WriteConcernResult concernResult = collection.Remove(Query.EQ("_id", oid.ToBoid()), WriteConcern.Acknowledged);
			if (!concernResult.Ok)
			{
				Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
				throw new MongoException(concernResult.ErrorMessage);
			}

			return concernResult.DocumentsAffected;
		}


		public List<ITerminalSession> GetAll()
		{
			List<ITerminalSession> sessions = new List<ITerminalSession>();

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			MongoCursor cursor = collection.FindAllAs<BsonDocument>();
			// Sorted by terminal id so the sessions of one terminal are listed together.
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.TERMINAL_ID));

			foreach (BsonDocument bson in cursor)
			{
				sessions.Add(new TerminalSession(bson));
			}

			return sessions;
		}

		public ITerminalSession FindByOID(OID oid)
		{
			// A null or null-valued id returns null without querying the database.
			if (oid != null && !oid.IsNull)
			{
				return FindOne(Query.EQ("_id", oid.ToBoid()));
			}
			return null;
		}


		public ITerminalSession FindSession(Terminal.IDalvoVia dalvoVia, IUser user)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// A session matches only if both the user and the terminal match. The oldest by
			// creation time wins, so a terminal holding several sessions for one user always
			// resolves to the same one.
			IMongoQuery queryEntries = Query.And(Query.EQ(TerminalSession.Keys.USER_ID, user.Oid.ToBoid()),
																					 Query.EQ(TerminalSession.Keys.TERMINAL_ID, dalvoVia.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.CREATED));
			cursor.SetLimit(1);

			foreach (BsonDocument bson in cursor)
				return new TerminalSession(bson);

			return null;
		}

		public ITerminalSession FindSessionByIp(string terminalIp)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// Query.And with a single clause is the same as that clause alone. There is no limit,
			// but only the first, oldest document is read before returning.
			IMongoQuery queryEntries = Query.And(Query.EQ(TerminalSession.Keys.TERMINAL_IP, terminalIp));

			// Several sessions can share an IP. The ascending sort on creation time makes the
			// result the oldest of them, not an arbitrary one.
			MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.CREATED));

			foreach (BsonDocument bson in cursor)
				return new TerminalSession(bson);

			return null;
		}

		public ITerminalSession FindSessionBySmartOne(Terminal.ISmartOne smartOne)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// Same shape as FindSession(ISmartOne) but without SetLimit. The result is still the
			// oldest session, because the loop returns on the first document.
			IMongoQuery queryEntries = Query.And(Query.EQ(TerminalSession.Keys.TERMINAL_ID, smartOne.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.CREATED));

			foreach (BsonDocument bson in cursor)
				return new TerminalSession(bson);

			return null;
		}


		public ITerminalSession FindSession(Terminal.IDalvoVia dalvoVia)
		{

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			IMongoQuery queryEntries = Query.And(Query.EQ(TerminalSession.Keys.TERMINAL_ID, dalvoVia.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.CREATED));
			cursor.SetLimit(1);

			foreach (BsonDocument bson in cursor)
				return new TerminalSession(bson);

			return null;
		}

		public ITerminalSession FindSession(Terminal.ISmartOne smartOne)
		{

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			IMongoQuery queryEntries = Query.And(Query.EQ(TerminalSession.Keys.TERMINAL_ID, smartOne.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);
			cursor.SetSortOrder(SortBy.Ascending(TerminalSession.Keys.CREATED));
			cursor.SetLimit(1);

			foreach (BsonDocument bson in cursor)

				return new TerminalSession(bson);
			return null;
		}

		/// <summary>
		/// Adds up the budget over every session of the user, whatever the terminal. Sessions
		/// created without a user carry no user_id and are never counted.
		/// </summary>
		public int GetReservedBudget(IUser user)
		{
			int reserved = 0;

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			IMongoQuery query = Query.And(Query.EQ(TerminalSession.Keys.USER_ID, user.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(query);

			foreach (BsonDocument bson in cursor)
			{
				// A missing or non-numeric budget counts as 0, so one malformed document does not
				// stop the sum. For example, budgets 5, absent and "x" give 5. No sessions gives
				// 0.
				reserved += bson.Contains(TerminalSession.Keys.BUDGET) && bson[TerminalSession.Keys.BUDGET].IsNumeric ? bson[TerminalSession.Keys.BUDGET].ToInt32() : 0;
			}

			return reserved;
		}


		/// <summary>
		/// The same sum, limited to one terminal. Only sessions with both the user and this
		/// terminal are counted.
		/// </summary>
		public int GetReservedBudget(IUser user, Terminal.IDalvoVia dalvoVia)
		{
			int reserved = 0;

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			IMongoQuery query = Query.And(Query.EQ(TerminalSession.Keys.USER_ID, (BsonValue)user.Oid.ToBoid()), Query.EQ(TerminalSession.Keys.TERMINAL_ID, dalvoVia.Oid.ToBoid()));

			MongoCursor cursor = collection.FindAs<BsonDocument>(query);

			foreach (BsonDocument bson in cursor)
				reserved += bson.Contains(TerminalSession.Keys.BUDGET) && bson[TerminalSession.Keys.BUDGET].IsNumeric ? bson[TerminalSession.Keys.BUDGET].ToInt32() : 0;

			return reserved;
		}

		/// <summary>
		/// The terminals on which the user has a session with a budget above 0, each once.
		/// </summary>
		public List<Terminal.IDalvoVia> GetDalvoViasWithReservedBudget(IUser user)
		{
			List<Terminal.IDalvoVia> dalvoVias = new List<Terminal.IDalvoVia>();

			MongoDatabase mdb = new MongoDbClient().GetDatabase();
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			IMongoQuery query = Query.And(Query.EQ(TerminalSession.Keys.USER_ID, user.Oid.ToBoid()), Query.GT(TerminalSession.Keys.BUDGET, 0));

			HashSet<string> terminalIds = new HashSet<string>();
			foreach (BsonDocument bson in collection.FindAs<BsonDocument>(query))
			{
				if (!bson.Contains(TerminalSession.Keys.TERMINAL_ID) || !bson[TerminalSession.Keys.TERMINAL_ID].IsObjectId) continue;
				ObjectId terminalId = bson[TerminalSession.Keys.TERMINAL_ID].AsObjectId;
				if (!terminalIds.Add(terminalId.ToString())) continue;
				Terminal.IDalvoVia dalvoVia = Core.DB.DataBase.DalvoViaFactory.FindByOID(new BOID(terminalId));
				if (dalvoVia != null) dalvoVias.Add(dalvoVia);
			}

			return dalvoVias;
		}




		/// <summary>
		/// Find-then-create is two separate steps. Two callers racing on the same terminal can each
		/// insert a session. FindSession then keeps returning the oldest of them.
		/// </summary>
		public ITerminalSession GetSession(Terminal.IDalvoVia dalvoVia)
		{
			ITerminalSession session = this.FindSession(dalvoVia);
			if (session == null)
			{
				session = this.Create(dalvoVia);
			}
			return session;
		}

		public ITerminalSession Create(Terminal.IDalvoVia dalvoVia, IUser user)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();
			// RequestStart keeps the insert below on one pooled connection for the length of the
			// using block.
			using (mdb.RequestStart())
			{
				// open a connection to the entry database collection
				MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

				BsonDocument bson = new BsonDocument();
				bson[TerminalSession.Keys.USER_ID] = user.Oid.ToBoid();
				bson["user_id_hrn"] = user.Name;
				bson[TerminalSession.Keys.TERMINAL_ID] = dalvoVia.Oid.ToBoid();
				bson[TerminalSession.Keys.TERMINAL_IP] = dalvoVia.TerminalIp;
				// The creation time is what the FindSession overloads sort on. It sets which
				// session counts as the oldest for a terminal.
				bson[TerminalSession.Keys.CREATED] = DateTime.Now;


				// Acknowledged makes the server confirm the insert. A failed write is logged and
				// thrown, so no TerminalSession is returned for an unsaved document.
				WriteConcernResult concernResult = collection.Insert(bson, WriteConcern.Acknowledged);
				if (!concernResult.Ok)
				{
					Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
					throw new MongoException(concernResult.ErrorMessage);
				}

				Logger.General().Info(dalvoVia.TerminalIp, "new session created");

				// The wrapper is built from the same document that was inserted, which the driver
				// gives an _id on insert.
				return new TerminalSession(bson);
			}
		}


		public ITerminalSession Create(Terminal.ISmartOne smartOne, IUser user)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			using (mdb.RequestStart())
			{
				// open a connection to the entry database collection
				MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

				BsonDocument bson = new BsonDocument();
				bson[TerminalSession.Keys.USER_ID] = user.Oid.ToBoid();
				bson["user_id_hrn"] = user.Name;
				bson[TerminalSession.Keys.TERMINAL_ID] = smartOne.Oid.ToBoid();
				bson[TerminalSession.Keys.TERMINAL_IP] = smartOne.IpAddress;
				bson[TerminalSession.Keys.CREATED] = DateTime.Now;

				WriteConcernResult concernResult = collection.Insert(bson, WriteConcern.Acknowledged);
				if (!concernResult.Ok)
				{
					Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
					throw new MongoException(concernResult.ErrorMessage);
				}

				Logger.General().Info(smartOne.IpAddress, "new session created");

				return new TerminalSession(bson);
			}
		}


		/// <summary>
		/// A session without a user has no user_id and no budget. It is never found by the
		/// user-based lookups or budget sums.
		/// </summary>
		public ITerminalSession Create(Terminal.IDalvoVia dalvoVia)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			using (mdb.RequestStart())
			{
				// open a connection to the entry database collection
				MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

				// Only the terminal fields and the creation time are stored here. A budget is
				// added later through the Budget property.
				BsonDocument bson = new BsonDocument();

				bson[TerminalSession.Keys.TERMINAL_ID] = dalvoVia.Oid.ToBoid();
				bson[TerminalSession.Keys.TERMINAL_IP] = dalvoVia.TerminalIp;
				bson[TerminalSession.Keys.CREATED] = DateTime.Now;

				WriteConcernResult concernResult = collection.Insert(bson, WriteConcern.Acknowledged);
				if (!concernResult.Ok)
				{
					Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
					throw new MongoException(concernResult.ErrorMessage);
				}

				Logger.General().Info(dalvoVia.TerminalIp, "new session created");
				return new TerminalSession(bson);
			}
		}

		public ITerminalSession Create(Terminal.ISmartOne smartOne)
		{
			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			using (mdb.RequestStart())
			{
				// open a connection to the entry database collection
				MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

				BsonDocument bson = new BsonDocument();

				bson[TerminalSession.Keys.TERMINAL_ID] = smartOne.Oid.ToBoid();
				bson[TerminalSession.Keys.TERMINAL_IP] = smartOne.IpAddress;
				bson[TerminalSession.Keys.CREATED] = DateTime.Now;

				WriteConcernResult concernResult = collection.Insert(bson, WriteConcern.Acknowledged);
				if (!concernResult.Ok)
				{
					Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
					throw new MongoException(concernResult.ErrorMessage);
				}

				Logger.General().Info(smartOne.IpAddress, "new session created");
				return new TerminalSession(bson);
			}
		}

		public List<ITerminalSession> GetSessionsWithReservedBudget()
		{
			List<ITerminalSession> list = new List<ITerminalSession>();

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// GT 0 leaves out zero, negative and missing budgets. Together with
			// ClearSessionsWithBudgetZero, the two cover disjoint sets.
			IMongoQuery query = Query.And(Query.GT(TerminalSession.Keys.BUDGET, 0));

			MongoCursor cursor = collection.FindAs<BsonDocument>(query);

			foreach (BsonDocument bson in cursor)
			{
				list.Add(new TerminalSession(bson));
			}

			return list;
		}


		public List<ITerminalSession> GetSessionsWithReservedBudget(IUser user)
		{
			List<ITerminalSession> list = new List<ITerminalSession>();

			// Get a thread-safe reference to the database using
			// DatabaseName property defined in the connection string.
			MongoDatabase mdb = new MongoDbClient().GetDatabase();

			// open a connection to the entry database collection
			MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

			// Both clauses must hold: the session belongs to the user and has a positive budget.
			IMongoQuery query = Query.And(Query.EQ(TerminalSession.Keys.USER_ID, user.Oid.ToBoid()),
																			   Query.GT(TerminalSession.Keys.BUDGET, 0));

			MongoCursor cursor = collection.FindAs<BsonDocument>(query);

			foreach (BsonDocument bson in cursor)
				list.Add(new TerminalSession(bson));

			return list;
		}

		#endregion ITerminalSessionFactory Members




		#region private class TerminalSession


		/// <summary>
		/// Wraps one terminal_session document. Property setters change only the in-memory
		/// document, while Login writes its fields straight to the database.
		/// </summary>
		sealed class TerminalSession : DBBson, ITerminalSession
		{
			#region structs

			/// <summary>
			/// Field names of the stored document. Renaming one breaks reading of documents already
			/// in the collection.
			/// </summary>
			public struct Keys
			{
				// user
				internal const string USER_ID = "user_id";

				internal const string TERMINAL_ID = "terminal_id";
				internal const string TERMINAL_IP = "terminal_ip";

				internal const string PROJECT = "project";
				internal const string SUBPROJECT = "subproject";
				internal const string CARD = "card";

				internal const string ACTIVE_SNMP = "active_snmp_accounting";


				#region Reservation

				/// <summary>
				/// reserved user budget
				/// </summary>
				internal const string BUDGET = "budget";

				#endregion

				internal const string STATUS = "status";
				internal const string RIGHTS = "rights";
				internal const string LOGIN_TIME = "login_time";
				internal const string CREATED = "created";
				internal const string LAST_ALIVE = "last_alive";
				internal const string OLD_BALANCE = "old_balance";
				internal const string NEW_BALANCE = "new_balance";


				internal const string ACCESS_TOKEN = "access_token";
				internal const string SESSION_TOKEN = "session_token";
				internal const string EXPIRES_IN = "expires_in";
				internal const string NUM_DIGITS = "num_digits";
				internal const string CANCELLED_SESSION = "cancelled_session";


				internal const string TIMESTAMP_END = "timestamp_end";
				internal const string AMOUNT_BOOKED = "amount_booked";
				internal const string START_BALANCE = "start_balance";
				internal const string END_BALANCE = "end_balance";
			}

			#endregion structs

			internal TerminalSession(BsonDocument sessionBson)
			  : base(sessionBson, CollectionName)
			{
				// Guarantees a rights subdocument exists, so code reading Keys.RIGHTS finds a
				// document even for sessions stored without one.
				if (!bson.Contains(Keys.RIGHTS))
				{
					bson.Add(Keys.RIGHTS, new BsonDocument());
				}
			}


			#region Properties

			public OID UserId
			{
				get { return GetAsOID(Keys.USER_ID); }
				set { SetOID(Keys.USER_ID, value); }
			}

			public OID TerminalId
			{
				get { return GetAsOID(TerminalSession.Keys.TERMINAL_ID); }
			}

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

			public string TerminalIp
			{
				get { return GetAsString(Keys.TERMINAL_IP); }
				set { SetString(Keys.TERMINAL_IP, value); }
			}

			public string Card
			{
				get { return GetAsString(Keys.CARD); }
				set { SetString(Keys.CARD, value); }
			}

			/// <summary>
			/// Gets or sets the budget.
			/// </summary>
			/// <value>The budget.</value>
			public int Budget
			{
				get { return GetAsInt(Keys.BUDGET); }
				set { SetInt(Keys.BUDGET, value); }
			}

			public DateTime LoginTime
			{
				get { return GetAsDateTime(Keys.LOGIN_TIME); }
			}

			public DateTime Created
			{
				get { return GetAsDateTime(Keys.CREATED); }
			}


			public DateTime LastAlive
			{
				get { return GetAsDateTime(Keys.LAST_ALIVE); }
				set { SetDateTime(Keys.LAST_ALIVE, value); }
			}

			public bool ActiveSnmpAccounting
			{
				get { return GetAsBool(Keys.ACTIVE_SNMP, false); }
				set { SetBool(Keys.ACTIVE_SNMP, value); }
			}

			public Int32 OldBalance
			{
				get { return GetAsInt(Keys.OLD_BALANCE); }
				set { SetInt(Keys.OLD_BALANCE, value); }
			}

			public Int32 NewBalance
			{
				get { return GetAsInt(Keys.NEW_BALANCE); }
				set { SetInt(Keys.NEW_BALANCE, value); }
			}

			/// <summary>
			/// Reads the token from the stored document first, so a value written by another
			/// instance is seen. If the document is gone or has no token, it falls back to the
			/// in-memory value.
			/// </summary>
			public string AccessTokenRefreshed
			{
				get
				{
					// Get a thread-safe reference to the database using
					// DatabaseName property defined in the connection string.
					MongoDatabase mdb = new MongoDbClient().GetDatabase();

					// open a connection to the entry database collection
					MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

					// Each read is a round trip to the database. Use AccessTokenNoRefresh where
					// the in-memory value is enough.
					IMongoQuery queryEntries = Query.EQ(_ID, Oid.ToBoid());

					MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);

					foreach (BsonDocument bson in cursor)
					{
						if(bson.Contains(TerminalSession.Keys.ACCESS_TOKEN))
							return bson[TerminalSession.Keys.ACCESS_TOKEN].AsString;
					}

					return GetAsString(TerminalSession.Keys.ACCESS_TOKEN);
				}
				set
				{
					SetString(TerminalSession.Keys.ACCESS_TOKEN, value);
				}
			}


			/// <summary>
			/// Returns only the in-memory value and never touches the database.
			/// </summary>
			public string AccessTokenNoRefresh
			{
				get
				{
					return GetAsString(TerminalSession.Keys.ACCESS_TOKEN);
				}
				set
				{
					SetString(TerminalSession.Keys.ACCESS_TOKEN, value);
				}
			}

			/// <summary>
			/// Same refresh rule as AccessTokenRefreshed, but for the session token.
			/// </summary>
			public string SessionTokenRefreshed
			{
				get
				{
					// Get a thread-safe reference to the database using
					// DatabaseName property defined in the connection string.
					MongoDatabase mdb = new MongoDbClient().GetDatabase();

					// open a connection to the entry database collection
					MongoCollection<BsonDocument> collection = mdb.GetCollection(CollectionName);

					IMongoQuery queryEntries = Query.EQ(_ID, Oid.ToBoid());

					MongoCursor cursor = collection.FindAs<BsonDocument>(queryEntries);

					foreach (BsonDocument bson in cursor)
					{
						if (bson.Contains(TerminalSession.Keys.SESSION_TOKEN))
							return bson[TerminalSession.Keys.SESSION_TOKEN].AsString;
					}

					return GetAsString(TerminalSession.Keys.SESSION_TOKEN);
				}
				set
				{
					SetString(TerminalSession.Keys.SESSION_TOKEN, value);
				}
			}

			public string SessionTokenNoRefresh
			{
				get
				{
					return GetAsString(TerminalSession.Keys.SESSION_TOKEN);
				}
				set
				{
					SetString(TerminalSession.Keys.SESSION_TOKEN, value);
				}
			}

			public int ExpiresIn
			{
				get
				{
					return GetAsInt(TerminalSession.Keys.EXPIRES_IN);
				}
				set
				{
					SetInt(TerminalSession.Keys.EXPIRES_IN, value);
				}
			}

			public int NumDigits
			{
				get
				{
					return GetAsInt(TerminalSession.Keys.NUM_DIGITS);
				}
				set
				{
					SetInt(TerminalSession.Keys.NUM_DIGITS, value);
				}
			}

			public bool CancelledSession
			{
				get
				{
					return GetAsBool(TerminalSession.Keys.CANCELLED_SESSION, false);
				}
				set
				{
					SetBool(TerminalSession.Keys.CANCELLED_SESSION, value);
				}
			}


			public DateTime TimeStampEnd
			{
				get
				{
					return GetAsDateTime(TerminalSession.Keys.TIMESTAMP_END);
				}
				set
				{
					SetDateTime(TerminalSession.Keys.TIMESTAMP_END, value);
				}
			}

			/// <summary>
			/// Defaults to 0 when the field is absent.
			/// </summary>
			public int AmountBooked
			{
				get
				{
					return GetAsInt(TerminalSession.Keys.AMOUNT_BOOKED, 0);
				}
				set
				{
					SetInt(TerminalSession.Keys.AMOUNT_BOOKED, value);
				}
			}


			public int StartBalance
			{
				get
				{
					return GetAsInt(TerminalSession.Keys.START_BALANCE);
				}
				set
				{
					SetInt(TerminalSession.Keys.START_BALANCE, value);
				}
			}


			public int EndBalance
			{
				get
				{
					return GetAsInt(TerminalSession.Keys.END_BALANCE);
				}
				set
				{
					SetInt(TerminalSession.Keys.END_BALANCE, value);
				}
			}

			#endregion Properties

			#region Methods

			/// <summary>
			/// Resets the rights and stamps the login time. The fields are set in memory first so
			/// the update below writes exactly the same values.
			/// </summary>
			public void Login(string project, string subproject)
			{
				bson[Keys.RIGHTS] = new BsonDocument();
				bson[Keys.LOGIN_TIME] = DateTime.Now;

				// Outside the pro installation, project and subproject are always stored as empty
				// strings, whatever was passed in.
				if (Installation.ProVersion)
				{
					bson[Keys.PROJECT] = project;
					bson[Keys.SUBPROJECT] = subproject;
				}
				else
				{
					bson[Keys.PROJECT] = "";
					bson[Keys.SUBPROJECT] = "";
				}

				// Only these fields are written, the status only when present. Other in-memory
				// changes, such as the budget or tokens, are not saved by Login.
				UpdateBuilder builder = Update
				   .Set(Keys.RIGHTS, bson[Keys.RIGHTS])
				   .Set(Keys.LOGIN_TIME, bson[Keys.LOGIN_TIME])
				   .Set(Keys.PROJECT, bson[Keys.PROJECT])
				   .Set(Keys.SUBPROJECT, bson[Keys.SUBPROJECT]);
				if (bson.Contains(Keys.STATUS))
					builder = builder.Set(Keys.STATUS, bson[Keys.STATUS]);

				MongoCollection<BsonDocument> collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

				// On failure nothing is thrown. Instead the in-memory document is reloaded so it
				// matches what is actually stored.
				WriteConcernResult concernResult = collection.Update(Query.EQ(_ID, Oid.ToBoid()), builder, WriteConcern.Acknowledged);
				if (!concernResult.Ok)
				{
					// if updated failed get a new reference from database
					bson = collection.FindOneAs<BsonDocument>(Query.EQ(_ID, Oid.ToBoid()));
				}
			}

			#endregion

		}//class


		#endregion private class TerminalSession
	}
}
