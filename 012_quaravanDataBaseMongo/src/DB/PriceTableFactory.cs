/*
 * Stores price tables as documents in one MongoDB collection and wraps each document in a private
 * PriceTable class whose properties read and write named fields. Lookups go through FindOne, which
 * opens a new client on each call and returns null when nothing matches. The device and queue
 * lookups fall back to the table named "Default". Add and Save insert a document only when none
 * with the same name exists, and otherwise hand back the stored one, so the name is the key
 * checked before inserting. CreateDefault builds a zeroed "Default" document and passes it to
 * Save, so later calls keep the first stored copy.
 */
namespace quaravan.DataBase.Mongo.DB
{
	using Core;
	using Core.DB;
	using Core.DB.PriceTable;
	using Core.Log;
	using MongoDB.Bson;
	using MongoDB.Driver;
	using MongoDB.Driver.Builders;
	using quaravan.ToolBox.Misc;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public sealed class PriceTableFactory : IPriceTableFactory
	{
		/// <summary>
		/// The PriceTable Collection name
		/// </summary>
		private static readonly string CollectionName = "price_table";

		/// <summary>
		/// Represents the PriceTable Schema
		/// </summary>
		private sealed class PriceTable : DBBson, IPriceTable
		{
			/// <summary>
			/// BSON keys
			/// </summary>
			internal struct Keys
			{
				/// <summary>
				/// Field names as stored in the documents. The factory queries by NAME, so renaming
				/// a constant changes which existing documents a lookup matches.
				/// </summary>
				internal const string NAME = "name";
				internal const string DESCRIPTION = "description";
				internal const string COPYA3 = "copya3";
				internal const string COPYA3COLOR = "copya3color";
				internal const string COPYA4 = "copya4";
				internal const string COPYA4COLOR = "copya4color";
				internal const string PRINTA3 = "printa3";
				internal const string PRINTA3COLOR = "printa3color";
				internal const string PRINTA4 = "printa4";
				internal const string PRINTA4COLOR = "printa4color";
				internal const string RECEIVEFAX = "receivefax";
				internal const string SENDFAX = "sendfax";
				internal const string SCAN4MAIL = "scan4mail";
				internal const string SCAN4NET = "scan4net";
				internal const string PLOTTER_ACCOUNTING_TYPE = "plotterAccountingType";
				internal const string PLOTTER_UNIT_PRICE = "plotterUnitPrice";
				internal const string COPYA3_QUOTA = "copya3_quota";
				internal const string COPYA4_QUOTA = "copya4_quota";
				internal const string COPYA3COLOR_QUOTA = "copya3color_quota";
				internal const string COPYA4COLOR_QUOTA = "copya4color_quota";
				internal const string PRINTA4_QUOTA = "printa4_quota";
				internal const string PRINTA4COLOR_QUOTA = "printa4color_quota";
				internal const string PRINTA3_QUOTA = "printa3_quota";
				internal const string PRINTA3COLOR_QUOTA = "printa3color_quota";
				internal const string SCAN4MAIL_QUOTA = "scan4mail_quota";
				internal const string SCAN4NET_QUOTA = "scan4net_quota";
				internal const string RECEIVEFAX_QUOTA = "receivefax_quota";
				internal const string SENDFAX_QUOTA = "sendfax_quota";
				internal const string PLOTTER_UNIT_PRICE_QUOTA = "plotterUnitPrice_quota";
				/// <summary>
				/// The integer price and quota keys read by GetAllPrices: 12 prices,
				/// PLOTTER_UNIT_PRICE and 13 quotas, 26 in all. NAME, DESCRIPTION and
				/// PLOTTER_ACCOUNTING_TYPE are left out because they do not hold integers.
				/// </summary>
				internal static string[] AllKeys = new string[] {
					COPYA3, COPYA3COLOR, COPYA4, COPYA4COLOR, PRINTA3, PRINTA3COLOR, PRINTA4, PRINTA4COLOR, RECEIVEFAX, SENDFAX, SCAN4NET, SCAN4MAIL,
					PLOTTER_UNIT_PRICE,COPYA3_QUOTA,COPYA3COLOR_QUOTA,COPYA4_QUOTA,COPYA4COLOR_QUOTA,PRINTA3_QUOTA,PRINTA3COLOR_QUOTA,PRINTA4_QUOTA,
					PRINTA4COLOR_QUOTA,RECEIVEFAX_QUOTA,SENDFAX_QUOTA,SCAN4NET_QUOTA,SCAN4MAIL_QUOTA,PLOTTER_UNIT_PRICE_QUOTA
				};
			}

			/// <summary>
			/// bson constructor
			/// </summary>
			internal PriceTable(BsonDocument snmpTableBson) : base(snmpTableBson, CollectionName) { }

			#region IPriceTable Members

			/// <summary>
			/// Has no setter, so a table's name stays whatever the wrapped document held when it
			/// was built.
			/// </summary>
			public string Name { get { return GetAsString(Keys.NAME); } }
			public string Description
			{
				get { return GetAsString(Keys.DESCRIPTION); }
				set { SetString(Keys.DESCRIPTION, value); }
			}

			public int CopyA3
			{
				// Reads 0 when the field is absent. For example, a table created by Add holds only
				// name and description, so CopyA3 reads 0 until it is set.
				get { return GetAsInt(Keys.COPYA3, 0); }
				set { SetInt(Keys.COPYA3, value); }
			}
			public int CopyA4
			{
				get { return GetAsInt(Keys.COPYA4, 0); }
				set { SetInt(Keys.COPYA4, value); }
			}
			public int CopyA3Color
			{
				get { return GetAsInt(Keys.COPYA3COLOR, 0); }
				set { SetInt(Keys.COPYA3COLOR, value); }
			}
			public int CopyA4Color
			{
				get { return GetAsInt(Keys.COPYA4COLOR, 0); }
				set { SetInt(Keys.COPYA4COLOR, value); }
			}
			public int PrintA4
			{
				get { return GetAsInt(Keys.PRINTA4, 0); }
				set { SetInt(Keys.PRINTA4, value); }
			}
			public int PrintA4Color
			{
				get { return GetAsInt(Keys.PRINTA4COLOR, 0); }
				set { SetInt(Keys.PRINTA4COLOR, value); }
			}
			public int PrintA3
			{
				get { return GetAsInt(Keys.PRINTA3, 0); }
				set { SetInt(Keys.PRINTA3, value); }
			}
			public int PrintA3Color
			{
				get { return GetAsInt(Keys.PRINTA3COLOR, 0); }
				set { SetInt(Keys.PRINTA3COLOR, value); }
			}
			public int Scan4Mail
			{
				get { return GetAsInt(Keys.SCAN4MAIL, 0); }
				set { SetInt(Keys.SCAN4MAIL, value); }
			}
			public int Scan4Net
			{
				get { return GetAsInt(Keys.SCAN4NET, 0); }
				set { SetInt(Keys.SCAN4NET, value); }
			}
			public int ReceiveFax
			{
				get { return GetAsInt(Keys.RECEIVEFAX, 0); }
				set { SetInt(Keys.RECEIVEFAX, value); }
			}
			public int SendFax
			{
				get { return GetAsInt(Keys.SENDFAX, 0); }
				set { SetInt(Keys.SENDFAX, value); }
			}

			/// <summary>
			/// The quota properties follow the same pattern as the prices, each reading 0 while its
			/// field is missing.
			/// </summary>
			public int CopyA3Quota
			{
				get { return GetAsInt(Keys.COPYA3_QUOTA, 0); }
				set { SetInt(Keys.COPYA3_QUOTA, value); }
			}
			public int CopyA4Quota
			{
				get { return GetAsInt(Keys.COPYA4_QUOTA, 0); }
				set { SetInt(Keys.COPYA4_QUOTA, value); }
			}
			public int CopyA3ColorQuota
			{
				get { return GetAsInt(Keys.COPYA3COLOR_QUOTA, 0); }
				set { SetInt(Keys.COPYA3COLOR_QUOTA, value); }
			}
			public int CopyA4ColorQuota
			{
				get { return GetAsInt(Keys.COPYA4COLOR_QUOTA, 0); }
				set { SetInt(Keys.COPYA4COLOR_QUOTA, value); }
			}
			public int PrintA4Quota
			{
				get { return GetAsInt(Keys.PRINTA4_QUOTA, 0); }
				set { SetInt(Keys.PRINTA4_QUOTA, value); }
			}
			public int PrintA4ColorQuota
			{
				get { return GetAsInt(Keys.PRINTA4COLOR_QUOTA, 0); }
				set { SetInt(Keys.PRINTA4COLOR_QUOTA, value); }
			}
			public int PrintA3Quota
			{
				get { return GetAsInt(Keys.PRINTA3_QUOTA, 0); }
				set { SetInt(Keys.PRINTA3_QUOTA, value); }
			}
			public int PrintA3ColorQuota
			{
				get { return GetAsInt(Keys.PRINTA3COLOR_QUOTA, 0); }
				set { SetInt(Keys.PRINTA3COLOR_QUOTA, value); }
			}
			public int Scan4MailQuota
			{
				get { return GetAsInt(Keys.SCAN4MAIL_QUOTA, 0); }
				set { SetInt(Keys.SCAN4MAIL_QUOTA, value); }
			}
			public int Scan4NetQuota
			{
				get { return GetAsInt(Keys.SCAN4NET_QUOTA, 0); }
				set { SetInt(Keys.SCAN4NET_QUOTA, value); }
			}
			public int ReceiveFaxQuota
			{
				get { return GetAsInt(Keys.RECEIVEFAX_QUOTA, 0); }
				set { SetInt(Keys.RECEIVEFAX_QUOTA, value); }
			}
			public int SendFaxQuota
			{
				get { return GetAsInt(Keys.SENDFAX_QUOTA, 0); }
				set { SetInt(Keys.SENDFAX_QUOTA, value); }
			}

			public PlotterAccountingType PlotterAccountingType
			{
				// The value is stored as the enum's name string and parsed back on read, with
				// NoPlotter passed as the fallback value.
				get { return EnumUtil.Parse(GetAsString(Keys.PLOTTER_ACCOUNTING_TYPE), PlotterAccountingType.NoPlotter); }
				set { SetString(Keys.PLOTTER_ACCOUNTING_TYPE, value.ToString()); }
			}
			public int PlotterUnitPrice
			{
				get { return GetAsInt(Keys.PLOTTER_UNIT_PRICE, 0); }
				set { SetInt(Keys.PLOTTER_UNIT_PRICE, value); }
			}
			public int PlotterUnitPriceQuota
			{
				get { return GetAsInt(Keys.PLOTTER_UNIT_PRICE_QUOTA, 0); }
				set { SetInt(Keys.PLOTTER_UNIT_PRICE_QUOTA, value); }
			}

			/// <summary>
			/// The field key comes from the enum member's name in lower case. For example, a member
			/// named CopyA3 would read "copya3", which is Keys.COPYA3. This call uses the
			/// one-argument GetAsInt, with no explicit default.
			/// </summary>
			public int GetPriceValue(PriceType priceType) { return GetAsInt(priceType.ToString().ToLowerInvariant()); }
			/// <summary>
			/// An explicit interface member, so it can only be called through IPriceTable. It
			/// returns one entry for each key in AllKeys, each read with the one-argument GetAsInt.
			/// </summary>
			Map<string, int> IPriceTable.GetAllPrices()
			{
				Map<string, int> prices = new Map<string, int>();

				foreach (var key in Keys.AllKeys)
					prices.Put(key, GetAsInt(key));

				return prices;
			}
			#endregion
		}

		#region IPriceTableFactory Members
		/// <summary>
		/// Find a price table with some criteria
		/// </summary>
		private IPriceTable FindOne(IMongoQuery query)
		{
			// Builds a fresh client and database handle for this single lookup. FindOneAs returns
			// one matching document, or null if none matches.
			var bson = new MongoDbClient()
				.GetDatabase()
				.GetCollection(CollectionName)
				.FindOneAs<BsonDocument>(query);
			// Callers get null when nothing matches and must check for it.
			return bson != null ? new PriceTable(bson) : null;
		}

		/// <summary>
		/// Find a price table using its known Unique Identifier
		/// </summary>
		public IPriceTable FindByOID(OID oid)
		{
			// A null OID, or one whose IsNull is true, returns null without a query. Otherwise
			// ToBoid converts the OID so it can be compared with the stored _id.
			return oid != null && !oid.IsNull ? FindOne(Query.EQ("_id", oid.ToBoid())) : null;
		}

		/// <summary>
		/// Find a price table using its known Name
		/// </summary>
		public IPriceTable FindByName(string name)
		{
			// An exact equality match on the name field. If several documents share a name, only
			// the one the server returns first is wrapped.
			return FindOne(Query.EQ(PriceTable.Keys.NAME, name));
		}

		/// <summary>
		/// Get the default price table
		/// </summary>
		public IPriceTable GetDefault()
		{
			// This name must match the one written by CreateDefault. If CreateDefault has never
			// run, the result is null.
			return FindOne(Query.EQ(PriceTable.Keys.NAME, "Default"));
		}

		/// <summary>
		/// Get the price table for a given device if any, default if none
		/// </summary>
		public IPriceTable GetForDeviceOrDefault(IDevice device)
		{
			// The device must not be null. If its referenced table no longer exists, FindByOID
			// returns null and control falls through to the default table.
			if (device.HpOrNull != null && !device.HpOrNull.PriceTableID.IsNull)
			{
				IPriceTable pt = FindByOID(device.HpOrNull.PriceTableID);
				if (pt != null)
					return pt;
			}
			return GetDefault();
		}

		/// <summary>
		/// Get the price table for a given queue if any, default if none
		/// </summary>
		public IPriceTable GetForQueueOrDefault(IQueue queue)
		{
			// Same fallback as for devices, using the queue's DirectOrNull reference.
			if (queue.DirectOrNull != null && !queue.DirectOrNull.PriceTableID.IsNull)
			{
				IPriceTable pt = FindByOID(queue.DirectOrNull.PriceTableID);
				if (pt != null)
					return pt;
			}
			return GetDefault();
		}

		public List<IPriceTable> GetAllPriceTables()
		{
			List<IPriceTable> priceTables = new List<IPriceTable>();

			// Loads every document with no filter and wraps each one. An empty collection yields
			// an empty list.
			foreach (var pt in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAllAs<BsonDocument>())
				priceTables.Add(new PriceTable(pt));

			return priceTables;
		}

		/// <summary>
		/// Add a price table with a name and description
		/// </summary>
		public IPriceTable Add(string name, string description)
		{
			// A null or empty name throws before any database work is done.
			if (string.IsNullOrEmpty(name)) throw new Exception("empty name is not allowed");
			MongoDatabase db = new MongoDbClient().GetDatabase();

			// RequestStart ties the lookup and the insert below to one connection for the duration
			// of the block.
			using (db.RequestStart())
			{
				MongoCollection col = db.GetCollection(CollectionName);
				// If a document with this name already exists, it is returned unchanged and the
				// description argument is ignored.
				BsonDocument bsonPlot = col.FindOneAs<BsonDocument>(Query.EQ(PriceTable.Keys.NAME, name));
				if (bsonPlot == null)
				{
					bsonPlot = new BsonDocument();
					bsonPlot[PriceTable.Keys.NAME] = name;
					bsonPlot[PriceTable.Keys.DESCRIPTION] = description;
					// Acknowledged makes Insert wait for the server's reply so that result.Ok can
					// be checked. The driver assigns an _id to bsonPlot on insert, so the returned
					// wrapper carries the new id.
					var result = col.Insert(bsonPlot, WriteConcern.Acknowledged);
					if (!result.Ok)
					{
						Logger.General().Error(null, "Error: " + result.ErrorMessage);
						throw new MongoException(result.ErrorMessage);
					}
				}
				return new PriceTable(bsonPlot);
			}
		}
		public long Delete(List<OID> oids)
		{
			MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

			List<string> deletedTableNames = new List<string>();
			// Fetches only the name field of each matched document, for the log line. Documents
			// without a name are not listed.
			foreach (var documentResult in col.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(PriceTable.Keys.NAME)))
				if (documentResult.Contains(PriceTable.Keys.NAME))
					deletedTableNames.Add(documentResult[PriceTable.Keys.NAME].AsString);

			// Removes the matched documents with the same _id filter. Acknowledged ensures Ok and
			// DocumentsAffected reflect the server's answer.
			WriteConcernResult wcr = col.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
			if (!wcr.Ok)
			{
				Logger.General().Error(null, "Error: " + wcr.ErrorMessage);
				throw new MongoException(wcr.ErrorMessage);
			}
			// The logged count is the number of ids passed in, while the return value is what the
			// server removed. For example, three ids of which one no longer exists log 3 but
			// return 2.
			Logger.General().Info(null, string.Format("{0} table deleted: '{1}'", oids.Count, string.Join("', '", deletedTableNames.ToArray())));
			return wcr.DocumentsAffected;
		}
		#endregion
		/// <summary>
		/// Save a pricetable bson
		/// </summary>
		private IPriceTable Save(BsonDocument bson)
		{
			MongoDatabase db = new MongoDbClient().GetDatabase();
			using (db.RequestStart())
			{
				// The document must carry a name element holding a string, or this line throws.
				string name = bson.GetElement(PriceTable.Keys.NAME).Value.AsString;
				// If a table with this name is already stored, it is returned and the passed
				// document is discarded.
				IPriceTable pricetable = FindByName(name);
				if (pricetable == null)
				{
					var result = db.GetCollection(CollectionName).Insert(bson, WriteConcern.Acknowledged);
					Logger.System().Info("PriceTable ---> Default PriceTable Created {0}", name);
					if (!result.Ok)
					{
						Logger.System().Error(null, new object[] { "Error: " + result.ErrorMessage });
						throw new MongoException(result.ErrorMessage);
					}
					pricetable = new PriceTable(bson);
				}
				return pricetable;
			}
		}
		public void CreateDefault()
		{
			// Writes every price and quota field explicitly as 0, so the stored default has each
			// key present rather than depending on read defaults.
			BsonDocument bson = new BsonDocument()
			{
				{PriceTable.Keys.NAME,"Default"},
				{PriceTable.Keys.DESCRIPTION,"Default Price Table"},

				{PriceTable.Keys.COPYA3, 0},
				{PriceTable.Keys.COPYA3COLOR, 0},
				{PriceTable.Keys.COPYA4, 0},
				{PriceTable.Keys.COPYA4COLOR, 0},
				{PriceTable.Keys.PRINTA3, 0},
				{PriceTable.Keys.PRINTA3COLOR, 0},
				{PriceTable.Keys.PRINTA4, 0},
				{PriceTable.Keys.PRINTA4COLOR, 0},
				{PriceTable.Keys.RECEIVEFAX, 0},
				{PriceTable.Keys.SENDFAX, 0},
				{PriceTable.Keys.SCAN4MAIL, 0},
				{PriceTable.Keys.SCAN4NET, 0},
				{PriceTable.Keys.PLOTTER_ACCOUNTING_TYPE, PlotterAccountingType.NoPlotter},
				{PriceTable.Keys.PLOTTER_UNIT_PRICE, 0},

				{PriceTable.Keys.COPYA3_QUOTA, 0},
				{PriceTable.Keys.COPYA3COLOR_QUOTA, 0},
				{PriceTable.Keys.COPYA4_QUOTA, 0},
				{PriceTable.Keys.COPYA4COLOR_QUOTA, 0},
				{PriceTable.Keys.PRINTA3_QUOTA, 0},
				{PriceTable.Keys.PRINTA3COLOR_QUOTA, 0},
				{PriceTable.Keys.PRINTA4_QUOTA, 0},
				{PriceTable.Keys.PRINTA4COLOR_QUOTA, 0},
				{PriceTable.Keys.RECEIVEFAX_QUOTA, 0},
				{PriceTable.Keys.SENDFAX_QUOTA, 0},
				{PriceTable.Keys.SCAN4MAIL_QUOTA, 0},
				{PriceTable.Keys.SCAN4NET_QUOTA, 0},
				{PriceTable.Keys.PLOTTER_UNIT_PRICE_QUOTA, 0},

			};


			// The result of Save is discarded. A repeated call finds the existing "Default" table
			// and inserts nothing.
			Save(bson);
		}
	}
}
