/*
 * Stores and queries device records in the MongoDB collection "touch_on", keyed in practice by IP
 * address. The factory finds or inserts records, deletes them and bulk-updates them, wrapping each
 * stored document in the nested DalvoVia class. DalvoVia reads and writes single fields through
 * its DBBson base, using the names in Keys. The factory also implements the paginated-list,
 * complex-list and selection-box strategy interfaces. PaginatedListHandler receives the factory
 * itself and calls back into those members for projection, search, sort, entries and counts. Every
 * operation opens a fresh MongoDbClient, so no connection or cursor is held between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using quaravan.Core.DB;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.App;
using quaravan.DataBase.Mongo.DB.NestedBson;
using quaravan.ToolBox.Misc;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.Log;
using MongoDB.Bson.Serialization;
using quaravan.Core.DB.Terminal;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.Core.Misc;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Misc;
using System.ComponentModel;

namespace quaravan.DataBase.Mongo.DB {
	/// <summary>
	/// Sealed factory that implements one data-access interface and three list strategies.
	/// </summary>
	public sealed class DalvoViaFactory : IDalvoViaFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy {
		/// <summary>
		/// Collection name used by every factory query and passed to the DalvoVia base constructor,
		/// so wrappers write back to the same collection.
		/// </summary>
		internal static readonly string CollectionName = "touch_on";

		/// <summary>
		/// Returns the first document the server yields for the query, wrapped in DalvoVia, or null
		/// when nothing matches.
		/// </summary>
		private IDalvoVia FindOne(IMongoQuery query) {
			BsonDocument dalvoViaBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
			if (dalvoViaBson != null) {
				return new DalvoVia(dalvoViaBson);
			}
			return null;
		}

		/// <summary>
		/// Find-or-insert keyed on ip. If a record with this ip exists it is returned as stored,
		/// and every other argument is ignored; only a new record gets the versions, identifiers,
		/// creation time, activated flag and default card profile.
		/// </summary>
		public IDalvoVia Create(string ip, string softwareVersion, string hardwareVersion, string osVersion, string coproVersion, string serialNumber, string macAddress, string terminalName, string terminalId) {
			// ip is mandatory
			if (!string.IsNullOrEmpty(ip)) {
				MongoDatabase database = new MongoDbClient().GetDatabase();

				// RequestStart keeps the lookup and the insert on one connection for the length of
				// the using block.
				using (database.RequestStart()) {
					MongoCollection dalvoViaCollection = database.GetCollection(CollectionName);

					BsonDocument dalvoViaBson = dalvoViaCollection.FindOneAs<BsonDocument>(Query.EQ("ip", ip));

					if (dalvoViaBson == null) {
						dalvoViaBson = new BsonDocument();
						dalvoViaBson["ip"] = ip;
						if (ip.Contains(".")) {
							dalvoViaBson["ip_sort"] = String.Join(".", new List<string>(ip.Split('.')).ConvertAll(s => s.PadLeft(3, '0')).ToArray<string>());
						}
						dalvoViaBson["software_version"] = softwareVersion;
						dalvoViaBson["hardware_version"] = hardwareVersion;
						dalvoViaBson["os_version"] = osVersion;
						dalvoViaBson["copro_version"] = coproVersion;
						dalvoViaBson["serial_number"] = serialNumber;
						dalvoViaBson["mac_address"] = macAddress;
						dalvoViaBson["terminal_id"] = terminalId;
						dalvoViaBson["terminal_name"] = terminalName;
						dalvoViaBson["created"] = DateTime.Now;
						dalvoViaBson["activated"] = true;

						// set default card profile
						ICardProfile profile = new CardProfileFactory().FindDefault();
						if (profile != null) {
							dalvoViaBson["card_profile_id"] = profile.Oid.ToBoid();
						}

						// Acknowledged write concern makes the insert wait for the server's reply,
						// so a failure surfaces here as a logged MongoException.
						WriteConcernResult result = dalvoViaCollection.Insert(dalvoViaBson, WriteConcern.Acknowledged);
						if (!result.Ok) {
							Logger.General().Error("Error: " + result.ErrorMessage);
							throw new MongoException(result.ErrorMessage);
						}
					}

					return new DalvoVia(dalvoViaBson);
				}
			}

			// Reached only when ip is null or empty.
			Logger.General().Error("empty ip address for device is not allowed");
			throw new Exception("empty ip address for device is not allowed");
		}

		/// <summary>
		/// Same find-or-insert as the longer overload, but a new record stores only ip, ip_sort,
		/// description, created, activated and the default card profile. An existing record is
		/// returned unchanged, description included.
		/// </summary>
		public IDalvoVia Create(string ip, string description) {
			// ip is mandatory
			if (!string.IsNullOrEmpty(ip)) {
				MongoDatabase database = new MongoDbClient().GetDatabase();

				using (database.RequestStart()) {
					MongoCollection dalvoViaCollection = database.GetCollection(CollectionName);

					BsonDocument dalvoViaBson = dalvoViaCollection.FindOneAs<BsonDocument>(Query.EQ("ip", ip));

					if (dalvoViaBson == null) {
						dalvoViaBson = new BsonDocument();
						dalvoViaBson["ip"] = ip;
						if (ip.Contains(".")) {
							dalvoViaBson["ip_sort"] = String.Join(".", new List<string>(ip.Split('.')).ConvertAll(s => s.PadLeft(3, '0')).ToArray<string>());
						}
						dalvoViaBson["description"] = description;
						dalvoViaBson["created"] = DateTime.Now;
						dalvoViaBson["activated"] = true;

						// set default card profile
						ICardProfile profile = new CardProfileFactory().FindDefault();
						if (profile != null) {
							dalvoViaBson["card_profile_id"] = profile.Oid.ToBoid();
						}

						WriteConcernResult result = dalvoViaCollection.Insert(dalvoViaBson, WriteConcern.Acknowledged);
						if (!result.Ok) {
							Logger.General().Error("Error: " + result.ErrorMessage);
							throw new MongoException(result.ErrorMessage);
						}
					}

					return new DalvoVia(dalvoViaBson);
				}
			}
			throw new Exception("empty ip address for device is not allowed");
		}

		/// <summary>
		/// A null query is replaced by a match on _id existing, which every document has, so null
		/// counts the whole collection.
		/// </summary>
		private long GetCountFor(IMongoQuery query) {
			IMongoQuery criterium = query ?? Query.Exists("_id");

			return new MongoDbClient().GetDatabase().GetCollection(CollectionName).Count(criterium);
		}

		/// <summary>
		/// Reads the ip of each target first, projecting only that field, so the log can name the
		/// removed devices after they are gone. The removal itself is one call over all ids. The
		/// return value is the server's count of removed documents, and an empty list matches
		/// nothing.
		/// </summary>
		public long Delete(List<OID> oids) {
			MongoCollection dalvoViaCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			List<string> ip_devices = new List<string>();
			foreach (BsonDocument device in dalvoViaCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("ip"))) {
				if (device.Contains("ip")) {
					ip_devices.Add(device["ip"].AsString);
				}
			}

			WriteConcernResult result = dalvoViaCollection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.General().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			Logger.General().Info(string.Format("{0} dalvoVia deleted: '{1}'", oids.Count, string.Join("', '", ip_devices.ToArray())));
			return result.DocumentsAffected;
		}

		public IDalvoVia FindByIp(string ip) {
			return FindOne(Query.EQ("ip", ip));
		}

		public IDalvoVia FindByOID(OID oid) {
			// Null or null-valued ids return null without querying.
			if (oid != null && !oid.IsNull) {
				return FindOne(Query.EQ("_id", oid.ToBoid()));
			}

			return null;
		}

		public IDalvoVia FindOneByTargetqueue(OID targetOid) {
			return FindOne(Query.EQ("targetqueue", targetOid.ToBoid()));
		}

		/// <summary>
		/// Loads every record sorted by ip_sort, then by ip. Records without ip_sort, those whose
		/// ip has no dot, share an empty sort key, so ip alone orders them among themselves.
		/// </summary>
		public List<IDalvoVia> GetAllDalvoVias() {
			List<IDalvoVia> dalvoVias = new List<IDalvoVia>();

			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAllAs<BsonDocument>();
			cursor.SetSortOrder(SortBy.Ascending("ip_sort", "ip"));
			foreach (BsonDocument dalvoViaBson in cursor) {
				DalvoVia dalvovia = new DalvoVia(dalvoViaBson);

				dalvoVias.Add(dalvovia);
			}

			return dalvoVias;
		}

		/// <summary>
		/// Delegates to PaginatedListHandler, which uses this factory's strategy members to build
		/// the JSON page.
		/// </summary>
		public JObject GetAllDalvoVias(IPaginatedListParameters args) {
			PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);

			return paginatedListHandler.GetValues(args);
		}

		/// <summary>
		/// Builds the same query the paginated list would use and returns the ids of all matching
		/// documents, ignoring paging. The projection includes only _id, so each result is just an
		/// ObjectId wrapped in BOID.
		/// </summary>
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

		/// <summary>
		/// Perform the same change on a list of DalvoVia.
		/// </summary>
		/// <param name="oids">List of targeted DalvoVia</param>
		/// <param name="args">Map of settings to apply  -> key: name of the field to alter ("activated") - value: the new field's value</param>
		/// <returns>The Documents count</returns>
		public long MultipleChangeSettings(List<OID> oids, Map<string, string> args) {
			// Only the "activated" key is read from args; any other key is ignored. "TRUE" becomes
			// true, "yes" becomes false, and a missing or empty value adds no update, so
			// MultipleUpdate returns 0.
			Map<string, BsonValue> updates = new Map<string, BsonValue>();

			string activated = args.GetStringValue("activated");
			if (!string.IsNullOrEmpty(activated)) {
				updates.Add("activated", ParseBool(activated));
			}

			return MultipleUpdate(oids, updates);
		}
		
		/// <summary>
		/// Applies every key/value in updates as a $set to all listed ids in one multi-document
		/// update and returns the affected count. An empty map returns 0 before any database
		/// access.
		/// </summary>
		private long MultipleUpdate(List<OID> oids, Map<string, BsonValue> updates) {
			// check for update fields
			if (updates.Count == 0) {
				Logger.Management().Info(string.Format("Multiple update invoked with no update fields"));
				return 0;
			}

			MongoCollection dalvoViaCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			// Only ip is projected; the addresses are collected solely for the log and event-log
			// messages.
			MongoCursor<BsonDocument> devicesCursor = dalvoViaCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("ip"));

			List<string> ip_devices = new List<string>();
			foreach (BsonDocument device in devicesCursor) {
				if (device.Contains("ip")) {
					ip_devices.Add(device["ip"].AsString);
				}
			}

			List<string> messages = new List<string>();
			messages.Add(string.Format(" Multiple update for {0} touch on's: '{1}'.", ip_devices.Count, string.Join("', '", ip_devices.ToArray())));

			// The localized event-log text receives the device count as {0} and the quoted,
			// comma-joined IPs as {1}.
			quaravan.Core.Misc.EventLogger.Info(string.Format(quaravan.Core.Misc.Text.GetText("touch_on.event_logger.multiple_update.message", quaravan.Core.App.Config.Language), ip_devices.Count, string.Join("', '", ip_devices.ToArray())));

			UpdateBuilder updateBuilder = new UpdateBuilder();
			foreach (KeyValuePair<string, BsonValue> updatePair in updates) {
				updateBuilder.Set(updatePair.Key, updatePair.Value);
				messages.Add(string.Format("  '{0}' > '{1}'", updatePair.Key, updatePair.Value));
			}

			WriteConcernResult result = dalvoViaCollection.Update(Query.In("_id", new BsonArray(oids)), updateBuilder, UpdateFlags.Multi, WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.Management().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			// With one update, messages holds the header plus one field line, joined into a single
			// entry. With two or more, the list is logged as separate entries.
			if (updates.Count > 1) {
				Logger.Management().Info(messages);
			} else {
				Logger.Management().Info(string.Join("", messages.ToArray()));
			}

			return result.DocumentsAffected;
		}

		/// <summary>
		/// Matches documents whose card_profile_id equals the profile's id. Records with no card
		/// profile field are never returned.
		/// </summary>
		public List<IDalvoVia> GetAllUsingCardProfile(ICardProfile profile) {
			List<IDalvoVia> dalvoVias = new List<IDalvoVia>();

			foreach (BsonDocument dalvoViaBson in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(Query.EQ("card_profile_id", profile.Oid.ToBoid()))) {
				dalvoVias.Add(new DalvoVia(dalvoViaBson));
			}

			return dalvoVias;
		}

		/// <summary>
		/// Sets card_profile_id on every listed record in one multi-document update and returns how
		/// many the server reports as affected.
		/// </summary>
		public long MultipleChangeCardProfile(List<OID> oids, OID profile) {
			WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Update(Query.In("_id", new BsonArray(oids)), Update.Set("card_profile_id", profile.ToBoid()), UpdateFlags.Multi, WriteConcern.Acknowledged);
			if (!result.Ok) {
				Logger.Management().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}
			return result.DocumentsAffected;
		}

		public void RemoveTargetQueueFrom(List<OID> queueOids) {
			MongoCollection dalvoViaCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			// Issues one multi-document update per queue id, replacing targetqueue with an empty
			// array on every record that pointed at that queue.
			foreach (OID queueOid in queueOids) {
				QueryDocument query = new QueryDocument {
					{ "targetqueue", queueOid.ToBoid() }
				};

				UpdateDocument document = new UpdateDocument {
					{ "$set", new BsonDocument("targetqueue", new BsonArray()) }
				};

				dalvoViaCollection.Update(query, document, UpdateFlags.Multi);
			}
		}

		/// <summary>
		/// Convert a string to boolean.
		/// </summary>
		/// <param name="strValue">The string to convert ("true" or any other value)</param>
		/// <returns>"true" converted to true and any other value converted to false</returns>
		public static bool ParseBool(string strValue) {
			// Comparison is case-insensitive, so "True" and "TRUE" also give true.
			return (strValue.ToLowerInvariant() == "true");
		}

		// ==== Implementation for PaginatedListStrategy interface ===
		public string NameFieldProxy {
			// The name column of the paginated list is the ip, and the secondary line is the
			// description. These are the two fields CreateFieldsBuilder projects.
			get { return "ip"; }
		}

		public string SubFieldProxy {
			get { return "description"; }
		}

		public FieldsBuilder CreateFieldsBuilder() {
			// The projection includes ip and description, plus _id, which MongoDB returns unless
			// excluded.
			return new FieldsBuilder().Include("ip", "description");
		}

		public IMongoQuery CreateFilterQuery(Map<string, string> filters) {
			QueryAndCombiner queryCombiner = new QueryAndCombiner();

			if (queryCombiner.Count > 0) {
				return Query.And(queryCombiner.CombinedQuery);
			} else {
				return Query.Null;
			}
		}

		public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields) {
			// The search runs on ip as well as ip_sort, so a pattern may match either the plain
			// or the zero-padded form, or the description. searchFields is not used.
			return Query.Or(Query.Matches("ip", escapedSearchPattern), Query.Matches("ip_sort", escapedSearchPattern), Query.Matches("description", escapedSearchPattern));
		}

		public SortByBuilder CreateSortByBuilder() {
			SortByBuilder sort = new SortByBuilder();
			sort.Descending("ip", "description");

			return sort;
		}
		
		// === Implementation for ComplexListStrategy interface ===
		public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit) {
			// Serves one page for the list handlers. Projection, sort and skip are always applied.
			var cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(query);
			cursor.Fields = fields;
			cursor.SetSortOrder(sort);
			cursor.SetSkip(skip);
			// A limit of 0 or less leaves the cursor unlimited, returning everything after the
			// skipped entries.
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
			// Shares GetCountFor, so a null query counts all records.
			return GetCountFor(query);
		}

		/// <summary>
		/// Wraps one stored document. Getters read from the in-memory document through the DBBson
		/// helpers. Setters, together with UpdateElement, write single fields back to the
		/// collection.
		/// </summary>
		private sealed class DalvoVia : DBBson, IDalvoVia {

			internal DalvoVia(BsonDocument dalvoViaBson) : base(dalvoViaBson, CollectionName) {
				// Guarantees the wrapped document has a virtualqueues array, so Virtualqueues and
				// UpdateVirtualQueues can treat it as present. This only changes the in-memory
				// copy.
				if (!bson.Contains(Keys.VIRTUALQUEUES)) {
					bson[Keys.VIRTUALQUEUES] = new BsonArray();
				}
			}

			public string TerminalIp {
				get { return GetAsString(Keys.IP); }
			}

			public string SoftwareVersion {
				get { return GetAsString(Keys.SOFTWARE_VERSION); }
				set { SetString(Keys.SOFTWARE_VERSION, value); }
			}

			public string HardwareVersion {
				get { return GetAsString(Keys.HARDWARE_VERSION); }
				set { SetString(Keys.HARDWARE_VERSION, value); }
			}

			public string OsVersion {
				get { return GetAsString(Keys.OS_VERSION); }
				set { SetString(Keys.OS_VERSION, value); }
			}

			public string CoproVersion {
				get { return GetAsString(Keys.COPRO_VERSION); }
				set { SetString(Keys.COPRO_VERSION, value); }
			}

			public string SerialNumber {
				get { return GetAsString(Keys.SERIAL_NUMBER); }
				set { SetString(Keys.SERIAL_NUMBER, value); }
			}

			public string MacAddress {
				get { return GetAsString(Keys.MAC_ADDRESS); }
				set { SetString(Keys.MAC_ADDRESS, value); }
			}

			public string TerminalName {
				get { return GetAsString(Keys.TERMINAL_NAME); }
				set { SetString(Keys.TERMINAL_NAME, value); }
			}

			public string TerminalId {
				get { return GetAsString(Keys.TERMINAL_ID); }
				set { SetString(Keys.TERMINAL_ID, value); }
			}

			public string Description {
				get { return GetAsString(Keys.DESCRIPTION); }
				set { SetString(Keys.DESCRIPTION, value); }
			}

			public OID CardProfileID {
				get { return GetAsOID(Keys.CARD_PROFILE_ID); }
				set { SetOID(Keys.CARD_PROFILE_ID, value); }
			}

			public List<OID> Virtualqueues {
				get {
					// Entries that are not ObjectIds become BOID.Null rather than being dropped,
					// so the list length always equals the stored array length.
					return GetList<OID>(Keys.VIRTUALQUEUES, value =>
					{
						if (!value.IsObjectId)
							return BOID.Null;

						return new BOID(value.AsObjectId);
					});
				}
			}

			public OID TargetQueue {
				get { return GetAsOID(Keys.TARGETQUEUE); }
			}

			public DateTime Created {
				get { return GetAsDateTime(Keys.CREATED); }
			}

			public bool IsActivated {
				// A record missing the activated field reads as active.
				get { return GetAsBool(Keys.ACTIVATED, true); }
				set { SetBool(Keys.ACTIVATED, value); }
			}

			public bool License {
				// The licence state comes from IcLicenseHelper for this record's id. The setter
				// stores whatever SetLicensed returns in the "license" field.
				get { return new IcLicenseHelper().IsLicensed(Oid); }
				set { SetBool("license", new IcLicenseHelper().SetLicensed(Oid, value)); }
			}

			public DalvoViaFunctions CopyPrint {
				// Stored as the enum member name. HIDE is passed as the fallback when the stored
				// string is absent or unparsable; the two accounting types below use Off and Print
				// in the same way.
				get { return EnumUtil.Parse<DalvoViaFunctions>(GetAsString(Keys.COPYPRINT), DalvoViaFunctions.HIDE); }
				set { SetString(Keys.COPYPRINT, value.ToString()); }
			}

			public AccountingType CopyAccountingType {
				get { return EnumUtil.Parse<AccountingType>(GetAsString(Keys.COPYACCOUNTING), AccountingType.Off); }
				set { SetString(Keys.COPYACCOUNTING, value.ToString()); }
			}

			public AccountingType PrintAccountingType {
				get { return EnumUtil.Parse<AccountingType>(GetAsString(Keys.PRINTACCOUNTING), AccountingType.Print); }
				set { SetString(Keys.PRINTACCOUNTING, value.ToString()); }
			}

			public List<string> Collector {
				get {
					return GetList(Keys.COLLECTOR, value => { return value.AsString; });
				}
				// Rebuilds the whole collector array from value, keeping its order, then persists
				// the full array in one element update.
				set {
					//delete old
					bson["collector"] = new BsonArray();

					// set new
					foreach (string collector_name in value) {
						bson["collector"].AsBsonArray.Add(collector_name);
					}

					// update document
					UpdateElement("collector", bson["collector"]);
				}
			}

			// prices
			private PricesBson prices;
			public ITallezoPrices TalleZoPrices {
				// Created on first use and then reused for the life of this DalvoVia.
				get { return prices ?? (prices = new PricesBson(this)); }
			}
			/// <summary>
			/// Binds the shared TalleZoPrices logic to this record under the tallezo_prices key.
			/// </summary>
			public sealed class PricesBson : TalleZoPrices {
				public PricesBson(DalvoVia parent) : base(parent, DalvoVia.Keys.DOCQPRICES) { }
			}

			/// <summary>
			/// Keeps targetqueue_hrn alongside the id, holding the queue's name. A null queue
			/// clears the id and sets the name to an empty string.
			/// </summary>
			public void SetTargetQueue(IQueue queue) {
				if (queue == null) {
					SetOID(Keys.TARGETQUEUE, null);
					SetString("targetqueue_hrn", string.Empty);
				} else {
					SetOID(Keys.TARGETQUEUE, queue.Oid);
					SetString("targetqueue_hrn", queue.Name);
				}
			}
		
			/// <summary>
			/// Replaces rather than merges: the array is rebuilt from the given ids in order and
			/// written back whole. An empty list clears all virtual queues.
			/// </summary>
			public void UpdateVirtualQueues(List<OID> virtualqueuesOids) {
				bson[Keys.VIRTUALQUEUES] = new BsonArray();

				foreach (OID virtualqueue_oid in virtualqueuesOids) {
					bson[Keys.VIRTUALQUEUES].AsBsonArray.Add(virtualqueue_oid.ToBoid());
				}

				UpdateElement(Keys.VIRTUALQUEUES, bson[Keys.VIRTUALQUEUES]);
			}

			public bool IsLicensedOrTrial() {
				// In trial mode License is never evaluated, so IcLicenseHelper is not consulted.
				return Installation.LicenseMode == Installation.Mode.Trial || License;
			}

			/// <summary>
			/// Field names of the stored documents; Create writes the same names as string
			/// literals.
			/// </summary>
			internal struct Keys {
				internal const string IP = "ip";
				internal const string SOFTWARE_VERSION = "software_version";
				internal const string HARDWARE_VERSION = "hardware_version";
				internal const string OS_VERSION = "os_version";
				internal const string COPRO_VERSION = "copro_version";
				internal const string SERIAL_NUMBER = "serial_number";
				internal const string MAC_ADDRESS = "mac_address";
				internal const string TERMINAL_NAME = "terminal_name";
				internal const string TERMINAL_ID = "terminal_id";
				internal const string DESCRIPTION = "description";
				internal const string CARD_PROFILE_ID = "card_profile_id";
				internal const string VIRTUALQUEUES = "virtualqueues";
				internal const string TARGETQUEUE = "targetqueue";
				internal const string CREATED = "created";
				internal const string ACTIVATED = "activated";
				internal const string COPYPRINT = "copyPrint";
				internal const string COLLECTOR = "collector";
				internal const string DOCQPRICES = "tallezo_prices";
				internal const string COPYACCOUNTING = "copyAccountingType";
				internal const string PRINTACCOUNTING = "printAccountingType";
			}
		}
	}
}
