using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB {
	/// <summary>
	/// SmartOne card terminals ("smart_one" collection). The terminal itself is driven by the
	/// SmartOne service of the host program, which this library cannot reference: the host hands
	/// its thread start and session end in through StartSmartOneThreadHandler and EndSessionHandler.
	/// </summary>
	public sealed class SmartOneFactory : ISmartOneFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy {
		internal static readonly string CollectionName = "smart_one";

		/// <summary>
		/// Starts the worker thread of a terminal; set by the host that runs the SmartOne service.
		/// </summary>
		public static Action<ISmartOne> StartSmartOneThreadHandler { get; set; }

		/// <summary>
		/// Ends a terminal session (session, reason, isError) and returns the terminal's answer; set
		/// by the host that runs the SmartOne service.
		/// </summary>
		public static Func<ITerminalSession, string, bool, string> EndSessionHandler { get; set; }

		private ISmartOne FindOne(IMongoQuery query) {
			BsonDocument smartOneBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
			if (smartOneBson != null) {
				return new SmartOne(smartOneBson);
			}
			return null;
		}

		public ISmartOne Create(string ip, string description, int port, int portSsl, bool enableSsl, string name, string pass) {
			// ip is mandatory
			if (string.IsNullOrEmpty(ip)) {
				Logger.General().Error("empty ip address for device is not allowed");
				throw new Exception("empty ip address for device is not allowed");
			}

			MongoDatabase database = new MongoDbClient().GetDatabase();

			using (database.RequestStart()) {
				MongoCollection smartOneCollection = database.GetCollection(CollectionName);

				// A terminal already stored under this ip is returned unchanged.
				BsonDocument smartOneBson = smartOneCollection.FindOneAs<BsonDocument>(Query.EQ(SmartOne.Keys.IP, ip));

				if (smartOneBson == null) {
					smartOneBson = new BsonDocument();
					smartOneBson[SmartOne.Keys.IP] = ip;
					if (ip.Contains(".")) {
						smartOneBson[SmartOne.Keys.IP + DBBson.SortSuffix] = String.Join(".", new List<string>(ip.Split('.')).ConvertAll(s => s.PadLeft(3, '0')).ToArray<string>());
					}
					smartOneBson[SmartOne.Keys.DESCRIPTION] = description ?? string.Empty;
					smartOneBson[SmartOne.Keys.PORT] = port;
					smartOneBson[SmartOne.Keys.PORT_SSL] = portSsl;
					smartOneBson[SmartOne.Keys.ENABLE_SSL] = enableSsl;
					smartOneBson[SmartOne.Keys.REST_API_USER] = name ?? string.Empty;
					smartOneBson[SmartOne.Keys.REST_API_PASSWORD] = new Crypter().Encrypt(pass ?? string.Empty);
					smartOneBson[SmartOne.Keys.CREATED] = DateTime.Now;
					smartOneBson[SmartOne.Keys.ACTIVATED] = true;

					// set default card profile
					ICardProfile profile = new CardProfileFactory().FindDefault();
					if (profile != null) {
						smartOneBson[SmartOne.Keys.CARD_PROFILE_ID] = profile.Oid.ToBoid();
					}

					WriteConcernResult result = smartOneCollection.Insert(smartOneBson, WriteConcern.Acknowledged);
					if (!result.Ok) {
						Logger.General().Error("Error: " + result.ErrorMessage);
						throw new MongoException(result.ErrorMessage);
					}
				}

				return new SmartOne(smartOneBson);
			}
		}

		private long GetCountFor(IMongoQuery query) {
			IMongoQuery criterium = query ?? Query.Exists("_id");

			return new MongoDbClient().GetDatabase().GetCollection(CollectionName).Count(criterium);
		}

		public long Delete(List<OID> oids) {
			MongoCollection smartOneCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			// The ips are read before the remove, for the log line.
			List<string> ips = new List<string>();
			foreach (BsonDocument smartOne in smartOneCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(SmartOne.Keys.IP))) {
				if (smartOne.Contains(SmartOne.Keys.IP)) {
					ips.Add(smartOne[SmartOne.Keys.IP].AsString);
				}
			}

			WriteConcernResult result = smartOneCollection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.General().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			Logger.General().Info(string.Format("{0} smartOne deleted: '{1}'", oids.Count, string.Join("', '", ips.ToArray())));
			return result.DocumentsAffected;
		}

		public ISmartOne FindByIp(string ip) {
			return FindOne(Query.EQ(SmartOne.Keys.IP, ip));
		}

		public ISmartOne FindByOID(OID oid) {
			if (oid != null && !oid.IsNull) {
				return FindOne(Query.EQ("_id", oid.ToBoid()));
			}

			return null;
		}

		public ISmartOne FindOneByTargetDevice(OID targetOid) {
			if (targetOid == null || targetOid.IsNull) {
				return null;
			}
			return FindOne(Query.EQ(SmartOne.Keys.TARGET_DEVICE, targetOid.ToBoid()));
		}

		public bool isAssignedToTargetDevice(OID oid) {
			// True when some terminal is bound to the device with this oid.
			if (oid == null || oid.IsNull) {
				return false;
			}
			return GetCountFor(Query.EQ(SmartOne.Keys.TARGET_DEVICE, oid.ToBoid())) > 0;
		}

		public List<ISmartOne> GetAllSmartOnes() {
			List<ISmartOne> smartOnes = new List<ISmartOne>();

			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAllAs<BsonDocument>();
			cursor.SetSortOrder(SortBy.Ascending(SmartOne.Keys.IP + DBBson.SortSuffix, SmartOne.Keys.IP));
			foreach (BsonDocument smartOneBson in cursor) {
				smartOnes.Add(new SmartOne(smartOneBson));
			}

			return smartOnes;
		}

		public JObject GetAllSmartOnes(IPaginatedListParameters args) {
			PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);

			return paginatedListHandler.GetValues(args);
		}

		public List<OID> GetOidsForBatchQuery(IPaginatedListParameters args) {
			PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);

			IMongoQuery query = paginatedListHandler.CreateBatchQuery(args);

			List<OID> oids = new List<OID>();

			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(Query.And(query));
			cursor.Fields = new FieldsBuilder().Include("_id");
			foreach (BsonDocument bson in cursor) {
				oids.Add(new BOID(bson["_id"].AsObjectId));
			}

			return oids;
		}

		public List<ISmartOne> GetAllUsingCardProfile(ICardProfile profile) {
			List<ISmartOne> smartOnes = new List<ISmartOne>();

			foreach (BsonDocument smartOneBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ(SmartOne.Keys.CARD_PROFILE_ID, profile.Oid.ToBoid()))) {
				smartOnes.Add(new SmartOne(smartOneBson));
			}

			return smartOnes;
		}

		public long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile) {
			WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Update(Query.In("_id", new BsonArray(oids)), Update.Set(SmartOne.Keys.CARD_PROFILE_ID, profile.ToBoid()), UpdateFlags.Multi, WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.Management().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}
			Logger.Management().Info("[{0}] card profile '{1}' set for {2} smartOne(s)", execUser, profile, result.DocumentsAffected);
			return result.DocumentsAffected;
		}

		/// <summary>
		/// Perform the same change on a list of SmartOnes.
		/// </summary>
		/// <param name="map">the batch request: "type" names the setting ("description",
		/// "cardprofileid" or "activated"), "value" holds its new value</param>
		/// <returns>The Documents count</returns>
		public long MultipleChangeSettings(string execUser, List<OID> oids, Map<string, string> map) {
			Map<string, BsonValue> updates = new Map<string, BsonValue>();

			string type = map.GetStringValue("type");
			string value = map.GetStringValue("value");
			switch (type) {
				case "description":
					updates.Add(SmartOne.Keys.DESCRIPTION, value ?? string.Empty);
					break;
				case "cardprofileid":
					updates.Add(SmartOne.Keys.CARD_PROFILE_ID, string.IsNullOrEmpty(value) ? (BsonValue)BsonNull.Value : new BOIDFactory().Parse(value).ToBoid());
					break;
				case "activated":
					if (!string.IsNullOrEmpty(value)) {
						updates.Add(SmartOne.Keys.ACTIVATED, DalvoViaFactory.ParseBool(value));
					}
					break;
			}

			if (updates.Count == 0) {
				Logger.Management().Info("[{0}] Multiple update invoked with no update fields", execUser);
				return 0;
			}

			MongoCollection smartOneCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			UpdateBuilder updateBuilder = new UpdateBuilder();
			List<string> messages = new List<string>();
			messages.Add(string.Format("[{0}] Multiple update for {1} smartOne(s)", execUser, oids.Count));
			foreach (KeyValuePair<string, BsonValue> updatePair in updates) {
				updateBuilder.Set(updatePair.Key, updatePair.Value);
				messages.Add(string.Format("  '{0}' > '{1}'", updatePair.Key, updatePair.Value));
			}

			WriteConcernResult result = smartOneCollection.Update(Query.In("_id", new BsonArray(oids)), updateBuilder, UpdateFlags.Multi, WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.Management().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			Logger.Management().Info(messages);
			return result.DocumentsAffected;
		}

		/// <summary>
		/// Ends the terminal session after a logout at the device: the balance left at logout is
		/// stored as the session's end balance and the terminal books the difference.
		/// </summary>
		public void SmartoneLogout(IDevice device, ITerminalSession terminalSession, int endBalance) {
			if (terminalSession == null) {
				return;
			}
			terminalSession.EndBalance = endBalance;
			terminalSession.TimeStampEnd = DateTime.Now;

			string reason = "logout at device " + (device != null ? device.IpAddress : string.Empty);
			if (EndSessionHandler == null) {
				Logger.General().Error("SmartOne service not available: session of " + terminalSession.TerminalIp + " not ended (" + reason + ")");
				return;
			}
			EndSessionHandler(terminalSession, reason, false);
		}

		public void StartSmartOneThread(ISmartOne smartOne) {
			if (StartSmartOneThreadHandler == null) {
				Logger.General().Error("SmartOne service not available: no thread started for " + (smartOne != null ? smartOne.IpAddress : string.Empty));
				return;
			}
			StartSmartOneThreadHandler(smartOne);
		}

		// ==== Implementation for PaginatedListStrategy interface ===
		public string NameFieldProxy {
			get { return SmartOne.Keys.IP; }
		}

		public string SubFieldProxy {
			get { return SmartOne.Keys.DESCRIPTION; }
		}

		public FieldsBuilder CreateFieldsBuilder() {
			return new FieldsBuilder().Include(SmartOne.Keys.IP, SmartOne.Keys.DESCRIPTION);
		}

		public IMongoQuery CreateFilterQuery(Map<string, string> filters) {
			return Query.Null;
		}

		public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields) {
			return Query.Or(Query.Matches(SmartOne.Keys.IP, escapedSearchPattern), Query.Matches(SmartOne.Keys.DESCRIPTION, escapedSearchPattern));
		}

		public SortByBuilder CreateSortByBuilder() {
			SortByBuilder sort = new SortByBuilder();
			sort.Ascending(SmartOne.Keys.IP + DBBson.SortSuffix, SmartOne.Keys.IP);

			return sort;
		}

		// === Implementation for ComplexListStrategy interface ===
		public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit) {
			var cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(query);
			cursor.Fields = fields;
			cursor.SetSortOrder(sort);
			cursor.SetSkip(skip);
			if (limit > 0)
				cursor.SetLimit(limit);

			List<ComplexListItem> list = new List<ComplexListItem>();
			foreach (BsonDocument bson in cursor) {
				list.Add(new ComplexListItem(bson));
			}

			return list;
		}

		// === Implementation for SelectionBoxStrategy interface ===
		public long GetMaxCount(IMongoQuery query) {
			return GetCountFor(query);
		}

		private sealed class SmartOne : DBBson, ISmartOne {

			internal SmartOne(BsonDocument smartOneBson) : base(smartOneBson, CollectionName) {
			}

			public string IpAddress {
				get { return GetAsString(Keys.IP); }
			}

			public int Port {
				get { return GetAsInt(Keys.PORT); }
				set { SetInt(Keys.PORT, value); }
			}

			public int PortSsl {
				get { return GetAsInt(Keys.PORT_SSL); }
				set { SetInt(Keys.PORT_SSL, value); }
			}

			public bool EnableSsl {
				get { return GetAsBool(Keys.ENABLE_SSL); }
				set { SetBool(Keys.ENABLE_SSL, value); }
			}

			public string Description {
				get { return GetAsString(Keys.DESCRIPTION); }
				set { SetString(Keys.DESCRIPTION, value); }
			}

			public OID CardProfileID {
				get { return GetAsOID(Keys.CARD_PROFILE_ID); }
				set { SetOID(Keys.CARD_PROFILE_ID, value); }
			}

			public DateTime Created {
				get { return GetAsDateTime(Keys.CREATED); }
			}

			public bool IsActivated {
				get { return GetAsBool(Keys.ACTIVATED, true); }
				set { SetBool(Keys.ACTIVATED, value); }
			}

			public OID TargetDevice {
				get { return GetAsOID(Keys.TARGET_DEVICE); }
			}

			public string RestApiUser {
				get { return GetAsString(Keys.REST_API_USER); }
				set { SetString(Keys.REST_API_USER, value); }
			}

			public string RestApiPassword {
				// Stored encrypted, like the other stored passwords.
				get { return new Crypter().Decrypt(GetAsString(Keys.REST_API_PASSWORD)); }
				set { SetString(Keys.REST_API_PASSWORD, new Crypter().Encrypt(value)); }
			}

			public void SetTargetDevice(IDevice device) {
				if (device == null) {
					SetOID(Keys.TARGET_DEVICE, null);
					SetString(Keys.TARGET_DEVICE + DBBson.HrnSuffix, string.Empty);
				} else {
					SetOID(Keys.TARGET_DEVICE, device.Oid);
					SetString(Keys.TARGET_DEVICE + DBBson.HrnSuffix, device.IpAddress);
				}
			}

			public string Error {
				get { return GetAsString(Keys.ERROR); }
				set { SetString(Keys.ERROR, value); }
			}

			public void SetError(string errorMessage) {
				SetString(Keys.ERROR, errorMessage);
				SetDateTime(Keys.ERROR_TIME, DateTime.Now);
			}

			public DateTime ErrorTime {
				get { return GetAsDateTime(Keys.ERROR_TIME); }
				set { SetDateTime(Keys.ERROR_TIME, value); }
			}

			public bool License {
				get { return new IcLicenseHelper().IsLicensed(Oid); }
				// The stored flag is what the licence helper grants, which may differ from the
				// requested value.
				set { SetBool(Keys.LICENSE, new IcLicenseHelper().SetLicensed(Oid, value)); }
			}

			public bool IsLicensedOrTrial() {
				return Installation.LicenseMode == Installation.Mode.Trial || License;
			}

			internal struct Keys {
				internal const string IP = "ip";
				internal const string PORT = "port";
				internal const string PORT_SSL = "port_ssl";
				internal const string ENABLE_SSL = "enable_ssl";
				internal const string DESCRIPTION = "description";
				internal const string CARD_PROFILE_ID = "card_profile_id";
				internal const string CREATED = "created";
				internal const string ACTIVATED = "activated";
				internal const string TARGET_DEVICE = "target_device";
				internal const string REST_API_USER = "rest_api_user";
				internal const string REST_API_PASSWORD = "rest_api_password";
				internal const string ERROR = "error";
				internal const string ERROR_TIME = "error_time";
				internal const string LICENSE = IcLicenseHelper.Keys.LICENSE;
			}
		}
	}
}
