/*
 * Stores and reads load-up device records in the MongoDB collection "load_up". Each factory method
 * opens a database through MongoDbClient, queries or changes the collection, and wraps any
 * returned document in the private LoadUp class. LoadUp reads and writes single fields through
 * DBBson helpers, using the names in Keys. Create inserts a document with defaults only when no
 * record with that ip exists; otherwise it returns the stored one. Delete and
 * MultipleChangeCardProfile return the driver's affected-document count, and they log and throw
 * MongoException when the acknowledged write does not report Ok.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Log;

namespace quaravan.DataBase.Mongo.DB
{
	/// <summary>
	/// Factory die die LoadUps erstellt, holt, löscht etc.
	/// </summary>
	public sealed class LoadUpFactory : ILoadUpFactory
	{
		/// <summary>
		/// Collection name used by every factory query and passed to the DBBson base of each LoadUp
		/// wrapper.
		/// </summary>
		private static readonly string CollectionName = "load_up";

		#region private class LoadUp
		private sealed class LoadUp : DBBson, ILoadUp
		{
			#region Keys
			/// <summary>
			/// Field names inside a load_up document. HEADER1 to FOOTER3 equal the literal names
			/// HeaderFooterBson reads, so documents built by ConvertToDocument can be read through
			/// that wrapper.
			/// </summary>
			internal struct Keys
			{
				internal const string IP				= "ip";
				internal const string DESCRIPTION		= "description";
				internal const string CARD_PROFILE_ID	= "card_profile_id";
				internal const string CREATED			= "created";
				internal const string ACTIVATED			= "activated";
				internal const string DISPENSERACTIVATED	= "dispenserActivated";
				internal const string CUSTOMWELCOME		= "enableCustomWelcome";
				internal const string CARDREADERACTIVATED = "cardreaderActivated";
				internal const string PIN				= "usePin";
				internal const string HEADERFOOTER		= "headerFooter";
				internal const string COLLECTOR			= "collector";
				internal const string CARDPRICE			= "cardPrice";
				internal const string MAXALLOWEDVALUE	= "maxAllowedValue";
				internal const string TRANSACTION_ID	= "transaction_id";
				internal const string HEADER1			= "header1";
				internal const string HEADER2			= "header2";
				internal const string HEADER3			= "header3";
				internal const string HEADER4			= "header4";
				internal const string HEADER5			= "header5";
				internal const string HEADER6			= "header6";
				internal const string HEADER7			= "header7";
				internal const string HEADER8			= "header8";
				internal const string FOOTER1			= "footer1";
				internal const string FOOTER2			= "footer2";
				internal const string FOOTER3			= "footer3";
			}
			#endregion

			#region public sealed class HeaderFooterBson
			/// <summary>
			/// Implementation of the IHeaderFooter based on a existing MongoDB-BsonDocument.
			/// </summary>
			public sealed class HeaderFooterBson : DBBson.DBNestedBson, IHeaderFooter
			{
				#region Kontruktoren / Destruktoren

				/// <summary>
				/// Initialisiert eine neue Instanz von <see cref="HeaderFooterBson"/> mit dem angegebenen parent-Objekt.
				/// </summary>
				/// <param name="parent">The parent.</param>
				public HeaderFooterBson(LoadUp parent) : base(parent, "headerFooter") {}

				#endregion

				#region IHeaderFooter Members

				/// <summary>
				/// Die erste Kopfzeile.
				/// </summary>
				public string header1
				{
					// Each header and footer property reads and writes one string inside the
					// nested "headerFooter" document handed to the base constructor. That name
					// equals Keys.HEADERFOOTER on the parent record.
					get
					{
						return GetAsString("header1");
					}
					set
					{
						SetString("header1", value);
					}
				}

				/// <summary>
				/// Die zweite Kopfzeile.
				/// </summary>
				public string header2
				{
					get
					{
						return GetAsString("header2");
					}
					set
					{
						SetString("header2", value);
					}
				}

				/// <summary>
				/// Die dritte Kopfzeile.
				/// </summary>
				public string header3
				{
					get
					{
						return GetAsString("header3");
					}
					set
					{
						SetString("header3", value);
					}
				}

				/// <summary>
				/// Die vierte Kopfzeile.
				/// </summary>
				public string header4
				{
					get
					{
						return GetAsString("header4");
					}
					set
					{
						SetString("header4", value);
					}
				}

				/// <summary>
				/// Die fünfte Kopfzeile.
				/// </summary>
				public string header5
				{
					get
					{
						return GetAsString("header5");
					}
					set
					{
						SetString("header5", value);
					}
				}

				/// <summary>
				/// Die sechste Kopfzeile.
				/// </summary>
				public string header6
				{
					get
					{
						return GetAsString("header6");
					}
					set
					{
						SetString("header6", value);
					}
				}

				/// <summary>
				/// Die siebte Kopfzeile.
				/// </summary>
				public string header7
				{
					get
					{
						return GetAsString("header7");
					}
					set
					{
						SetString("header7", value);
					}
				}

				/// <summary>
				/// Die achte Kopfzeile.
				/// </summary>
				public string header8
				{
					get
					{
						return GetAsString("header8");
					}
					set
					{
						SetString("header8", value);
					}
				}

				/// <summary>
				/// Die erste Fußzeile.
				/// </summary>
				public string footer1
				{
					get
					{
						return GetAsString("footer1");
					}
					set
					{
						SetString("footer1", value);
					}
				}

				/// <summary>
				/// Die zweite Fußzeile.
				/// </summary>
				public string footer2
				{
					get
					{
						return GetAsString("footer2");
					}
					set
					{
						SetString("footer2", value);
					}
				}

				/// <summary>
				/// Die dritte Fußzeile.
				/// </summary>
				public string footer3
				{
					get
					{
						return GetAsString("footer3");
					}
					set
					{
						SetString("footer3", value);
					}
				}

				#endregion
			}
			#endregion

			/// <summary>
			/// Cached wrapper for the nested header/footer document, created lazily by the
			/// HeaderFooter getter.
			/// </summary>
			private HeaderFooterBson headerFooter;

			#region Konstruktoren / Destruktoren

			/// <summary>
			/// Wraps an already loaded document; the factory methods build every instance from
			/// query results or from the document Create just inserted.
			/// </summary>
			internal LoadUp(BsonDocument terminalOnBson) : base(terminalOnBson, CollectionName) {}

			#endregion

			#region ILoadUp Members

			/// <summary>
			/// Read-only here; the ip is written only when Create builds a new document.
			/// </summary>
			public string IpAddress
			{
				get
				{
					return GetAsString(Keys.IP);
				}
			}

			/// <summary>
			/// Stored under the "description" field, which Create fills from its description
			/// argument.
			/// </summary>
			public string DeviceId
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

			public OID CardProfileID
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
			/// Read-only; Create stamps it with local time from DateTime.Now.
			/// </summary>
			public DateTime Created
			{
				get
				{
					return GetAsDateTime(Keys.CREATED);
				}
			}

			/// <summary>
			/// The true passed here matches the true Create writes for new records.
			/// </summary>
			public bool IsActivated
			{
				get
				{
					return GetAsBool(Keys.ACTIVATED, true);
				}
				set
				{
					SetBool(Keys.ACTIVATED, value);
				}
			}

			/// <summary>
			/// Create writes no dispenserActivated field, so new records depend on the false passed
			/// here.
			/// </summary>
			public bool IsDispenserActivated
			{
				get
				{
					return GetAsBool(Keys.DISPENSERACTIVATED, false);
				}
				set
				{
					SetBool(Keys.DISPENSERACTIVATED, value);
				}
			}

			public bool EnableCustomWelcome
			{
				get
				{
					return GetAsBool(Keys.CUSTOMWELCOME, true);
				}
				set
				{
					SetBool(Keys.CUSTOMWELCOME, value);
				}
			}

			public bool EnableCardreader
			{
				get
				{
					return GetAsBool(Keys.CARDREADERACTIVATED, true);
				}
				set
				{
					SetBool(Keys.CARDREADERACTIVATED, value);
				}
			}

			/// <summary>
			/// Create writes no usePin field, so new records depend on the true passed here.
			/// </summary>
			public bool UsePin
			{
				get
				{
					return GetAsBool(Keys.PIN, true);
				}
				set
				{
					SetBool(Keys.PIN, value);
				}
			}
			/// <summary>
			/// Die KopfFußzeilen.
			/// </summary>
			public IHeaderFooter HeaderFooter
			{
				get
				{
					// Returns null when the field is absent or BSON null. Create always writes an
					// empty document here, so records it made get a wrapper.
					if (this.bson.Contains(Keys.HEADERFOOTER) && !this.bson[Keys.HEADERFOOTER].IsBsonNull)
					{
						// BsonArray-Altlasten entfernen.
						if (this.bson[Keys.HEADERFOOTER].BsonType == BsonType.Array)
						{
							// Older records hold header/footer as an array. The steps below remove
							// it, rebuild it as a document, put it back in memory, and persist it
							// with UpdateElement. After that, later reads take the normal path.
							BsonArray tempHeaderFooter = (BsonArray)this.bson[Keys.HEADERFOOTER];
							this.bson.Remove(Keys.HEADERFOOTER);
							BsonDocument doc = this.ConvertToDocument(tempHeaderFooter);
							this.bson.Add(Keys.HEADERFOOTER, doc);
							this.UpdateElement(Keys.HEADERFOOTER, this.bson[Keys.HEADERFOOTER]);
							// Replaces any cached wrapper so it refers to the newly converted
							// document.
							return this.headerFooter = new HeaderFooterBson(this);
						}
						// Reuses the cached wrapper on repeated reads of the same LoadUp instance.
						if (this.headerFooter != null)
							return this.headerFooter;
						else
							return this.headerFooter = new HeaderFooterBson(this);
					}
					return null;
				}
			}

			public List<string> Collector
			{
				get
				{
					// Each array element is read with AsString.
					return this.GetList<string>(Keys.COLLECTOR, delegate(BsonValue value)	{ return value.AsString; });
				}
				set
				{
					// The setter replaces the whole array in memory first and only then writes it
					// with UpdateElement. A shorter list therefore drops the old trailing entries.
					this.bson[Keys.COLLECTOR] = new BsonArray();
					foreach (string collector in value)
					{
						this.bson[Keys.COLLECTOR].AsBsonArray.Add(collector);
					}
					this.UpdateElement(Keys.COLLECTOR, this.bson[Keys.COLLECTOR]);
				}
			}

			public int CardPrice
			{
				get
				{
					// The fallback of 100 matches the price Create writes for new records.
					return GetAsInt(Keys.CARDPRICE, 100);
				}
				set
				{
					this.SetInt(Keys.CARDPRICE, value);
				}
			}

			public int MaxAllowedValue
			{
				get
				{
                    // The fallback of 500 matches the value Create writes for new records.
                    return GetAsInt(Keys.MAXALLOWEDVALUE, 500);
				}
				set
				{
					this.SetInt(Keys.MAXALLOWEDVALUE, value);
				}
			}

			public int TransactionID
			{
				get
				{
					// Starts at 0, the same value Create writes.
					return GetAsInt(Keys.TRANSACTION_ID, 0);
				}
				set
				{
					this.SetInt(Keys.TRANSACTION_ID, value);
				}
			}

			#endregion			
			/// <summary>
			/// Konvertieren eines <see cref="BsonArray"/> in <see cref="BsonDocument"/>.
			/// </summary>
			public BsonDocument ConvertToDocument(BsonArray array)
			{
				// Maps array positions 0 to 7 onto header1 to header8 and positions 8 to 10 onto
				// footer1 to footer3. For example, an eleven-element array ["A",…,"K"] gives
				// header1 "A" and footer3 "K". The array needs at least eleven string elements
				// because each one is read by index with AsString; elements beyond index 10 are
				// dropped.
				BsonDocument doc = new BsonDocument();
				doc.Add(Keys.HEADER1, array[0].AsString);
				doc.Add(Keys.HEADER2, array[1].AsString);
				doc.Add(Keys.HEADER3, array[2].AsString);
				doc.Add(Keys.HEADER4, array[3].AsString);
				doc.Add(Keys.HEADER5, array[4].AsString);
				doc.Add(Keys.HEADER6, array[5].AsString);
				doc.Add(Keys.HEADER7, array[6].AsString);
				doc.Add(Keys.HEADER8, array[7].AsString);
				doc.Add(Keys.FOOTER1, array[8].AsString);
				doc.Add(Keys.FOOTER2, array[9].AsString);
				doc.Add(Keys.FOOTER3, array[10].AsString);
				return doc;
			}
		}
		#endregion

		/// <summary>
		/// Opens a fresh database handle and returns the first matching document wrapped in a
		/// LoadUp, or null when nothing matches.
		/// </summary>
		private ILoadUp FindOne(IMongoQuery query)
		{
			MongoDatabase database = new MongoDbClient().GetDatabase();
			MongoCollection collection = database.GetCollection(CollectionName);

			BsonDocument doc = collection.FindOneAs<BsonDocument>(query);
			if (doc != null)
			{
				return new LoadUp(doc);
			}
			return null;
		}

		#region ILoadUpFactory Members
		public ILoadUp Create(string ip, string description)
		{
			// A null or empty ip skips the database and ends in the exception below.
			if (!String.IsNullOrEmpty(ip))
			{
				MongoDatabase database = new MongoDbClient().GetDatabase();

				// RequestStart keeps the lookup and the insert below on one connection of the
				// legacy driver.
				using (database.RequestStart())
				{
					MongoCollection collection = database.GetCollection(CollectionName);

					BsonDocument doc = collection.FindOneAs<BsonDocument>(Query.EQ(LoadUp.Keys.IP, ip));
					// An existing record is returned as stored; the description argument is then
					// ignored.
					if (doc == null)
					{
						doc = new BsonDocument();
						doc[LoadUp.Keys.IP] = ip;
						if (ip.Contains(".")) {
							doc ["ip_sort"] = string.Join (".", new List<string> (ip.Split (new char[] { '.' })).ConvertAll (delegate(string s) {
								return s.PadLeft (3, '0');
							}).ToArray ());
						}
						doc[LoadUp.Keys.DESCRIPTION] = description;
						doc[LoadUp.Keys.CREATED] = System.DateTime.Now;
						doc[LoadUp.Keys.ACTIVATED] = true;
						doc[LoadUp.Keys.CUSTOMWELCOME] = true;
						doc[LoadUp.Keys.CARDREADERACTIVATED] = true;
						doc[LoadUp.Keys.HEADERFOOTER] = new BsonDocument(); /** Darf nie NULL sein **/
						// Collector starts as two empty strings.
						doc[LoadUp.Keys.COLLECTOR] = new BsonArray(2) { "", "" };
				        doc[LoadUp.Keys.CARDPRICE] = 100;
				        doc[LoadUp.Keys.MAXALLOWEDVALUE] = 500;
				        doc[LoadUp.Keys.TRANSACTION_ID] = 0;
				        
				        // card_profile_id is written only when a default card profile is found;
				        // otherwise the field is absent.
				        ICardProfile profile = new CardProfileFactory().FindDefault();
				        if (profile != null)
				            doc[LoadUp.Keys.CARD_PROFILE_ID] = Extension.ToBoid(profile.Oid);

						// An acknowledged write lets the result's Ok flag be checked before the
						// record is returned.
						WriteConcernResult result = collection.Insert(doc, WriteConcern.Acknowledged);

						if (!result.Ok)
						{
							Logger.General().Error(null, "Error: " + result.ErrorMessage);
							throw new MongoException(result.ErrorMessage);
						}
					}
					// Wraps the in-memory document, either the one just inserted or the one found
					// by ip.
					return new LoadUp(doc);
				}
			}
			else {
				throw new Exception ("empty ip address for device is not allowed");
			}
		}

		/// <summary>
		/// Reads the ips of the targeted records first, only for the log message, and then removes
		/// them. The returned count comes from the remove result. The logged count is oids.Count,
		/// which can differ when some ids do not exist.
		/// </summary>
		public long Delete(List<OID> oids)
		{
			MongoDatabase database = new MongoDbClient().GetDatabase();
			MongoCollection collection = database.GetCollection(CollectionName);

			List<string> ips = new List<string>();

			// Only the ip field (plus _id) is fetched; documents without an ip are skipped in the
			// log list.
			foreach (BsonDocument doc in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("ip")))
			{
				if (doc.Contains(LoadUp.Keys.IP))
				{
					ips.Add(doc[LoadUp.Keys.IP].AsString);
				}
			}

			WriteConcernResult result = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
			
			if (!result.Ok)
			{
				Logger.General().Error(null, "Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			Logger.General().Info(null, String.Format("{0} loadUp deleted: '{1}'", oids.Count, String.Join("', '", ips.ToArray())));

			return result.DocumentsAffected;
		}


		public ILoadUp FindByIp(string ip)
		{
			// Exact string match on the stored ip.
			return this.FindOne(Query.EQ(LoadUp.Keys.IP, ip));
		}

		public ILoadUp FindByOID(OID oid)
		{
			// A null or null-valued OID returns null without querying.
			if (oid != null && !oid.IsNull)
			{
				return this.FindOne(Query.EQ("_id", Extension.ToBoid(oid)));
			}
			return null;
		}

		public List<ILoadUp> GetAllLoadUps()
		{
			List<ILoadUp> result = new List<ILoadUp>();

			MongoDatabase database = new MongoDbClient().GetDatabase();
			MongoCollection collection = database.GetCollection(CollectionName);

			MongoCursor docs = collection.FindAllAs<BsonDocument>();
			// Sorts by the padded ip_sort first and then by ip. In MongoDB order, records without
			// ip_sort (ips with no dot) sort first.
			docs.SetSortOrder(SortBy.Ascending("ip_sort","ip"));

			foreach (BsonDocument doc in docs)
			{
				result.Add(new LoadUp(doc));
			}
			return result;
		}

		public List<ILoadUp> GetAllUsingCardProfile(ICardProfile profile)
        {
            List<ILoadUp> result = new List<ILoadUp>();

            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            // Matches records whose card_profile_id equals the given profile's Oid converted to a
            // BSON ObjectId.
            foreach (BsonDocument doc in collection.FindAs<BsonDocument>(Query.EQ(LoadUp.Keys.CARD_PROFILE_ID, Extension.ToBoid(profile.Oid))))
            {
                result.Add(new LoadUp(doc));
            }
            return result;
        }

		/// <summary>
		/// One multi-document update sets card_profile_id on every record whose _id is in oids.
		/// Failures are logged through the Management logger, and the driver's affected count is
		/// returned.
		/// </summary>
		public long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            WriteConcernResult result = collection.Update(Query.In("_id", new BsonArray(oids)),
                                                             new UpdateBuilder().Set(LoadUp.Keys.CARD_PROFILE_ID, Extension.ToBoid(profile)),
                                                             UpdateFlags.Multi, WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return result.DocumentsAffected;
        }
		#endregion
	}
}
