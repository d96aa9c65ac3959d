/*
 * Stores gateway setting records in the "gateway_setting" MongoDB collection and returns them
 * through the IGatewaySetting interface. Each public method opens its own database handle and
 * wraps found documents in the private GatewaySetting class. Single lookups go through FindOne and
 * return null when nothing matches. CreateDefault inserts a document holding only a creation time,
 * and the other fields are filled in later through the properties. Listings are ordered by
 * creation time, and Delete collects the ids of the targeted documents before removing them so it
 * can log them.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.Gateway;
using quaravan.Core.Log;
using System;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.DB
{
    public class GatewaySettingsFactory : IGatewaySettingFactory
    {
        private static readonly string CollectionName = "gateway_setting";

        /// <summary>
        /// Typed view over one setting document; each property maps to the field named in Keys, and
        /// the collection name goes to the base constructor.
        /// </summary>
        private sealed class GatewaySetting : DBBson, IGatewaySetting
        {
            internal GatewaySetting(BsonDocument gatewaySettingBson)
                : base(gatewaySettingBson, GatewaySettingsFactory.CollectionName)
            { }

            public DateTime Created
            {
                get
                {
                    return GetAsDateTime(Keys.CREATED);
                }
                set
                {
                    SetDateTime(Keys.CREATED, value);
                }
            }

            public string Identifier
            {
                get
                {
                    return GetAsString(Keys.IDENTIFIER);
                }
                set
                {
                    SetString(Keys.IDENTIFIER, value);
                }
            }

            public System.Guid UpgradeCode
            {
                get
                {
                    // The second argument passes the text of an empty Guid as the fallback for a
                    // missing field; Guid.Parse throws FormatException if the stored text is not a
                    // GUID.
                    return System.Guid.Parse(GetAsString(Keys.UPGRADE_CODE, new System.Guid().ToString()));
                }
                set
                {
                    // Stored as the Guid's string form, which the getter parses back.
                    SetString(Keys.UPGRADE_CODE, value.ToString());
                }
            }

            public string Version
            {
                get
                {
                    return GetAsString(Keys.VERSION);
                }
                set
                {
                    SetString(Keys.VERSION, value);
                }
            }

            /// <summary>
            /// Field names as stored in setting documents.
            /// </summary>
            public struct Keys
            {
                internal const string CREATED = "created";
                internal const string IDENTIFIER = "identifier";
                internal const string UPGRADE_CODE = "upgrade_code";
                internal const string VERSION = "version";
                internal const string OID = "oid";
                internal const string NAME = "name";
            }
        }

        /// <summary>
        /// find one setting by query
        /// </summary>
        /// <returns>IGatewaySetting or null</returns>
        private IGatewaySetting FindOne(IMongoQuery query)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            BsonDocument settingBson = collection.FindOneAs<BsonDocument>(query);
            // A missing match yields null instead of a wrapper.
            return (settingBson != null ? new GatewaySetting(settingBson) : null);
        }

        /// <summary>
        /// create new default gateway setting
        /// </summary>
        public IGatewaySetting CreateDefault()
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> collection = database.GetCollection(CollectionName);

            // The new document carries only the created field, so identifier, version and
            // upgrade_code are absent from it until they are set.
            BsonDocument doc = new BsonDocument();
            doc[GatewaySetting.Keys.CREATED] = DateTime.Now;
            // With an acknowledged write concern, the call waits for the server before the wrapper
            // is returned.
            collection.Insert(doc, WriteConcern.Acknowledged);

            return new GatewaySetting(doc);
        }

        public long Delete(List<OID> oids)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            //inform first about gateway setting ids
            List<string> names = new List<string>();
            // Only _id is projected; each id's string form is collected so the log line can list
            // what is removed.
            foreach (BsonDocument gateway in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)))
                                                .SetFields(Fields.Include("_id")))
            {
                if (gateway.Contains("_id"))
                {
                    names.Add(gateway["_id"].ToString());
                }
            }

            // The return value is the server's count of removed documents, while the log line
            // reports how many ids were requested, which can be larger.
            WriteConcernResult concernResult = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            Logger.System().Info(string.Format("{0} gateway configurations deleted: '{1}'", oids.Count, string.Join("', '", names.ToArray())));
            return concernResult.DocumentsAffected;
        }
        /// <summary>
        /// find gateway setting with given id
        /// </summary>
        /// <returns>gateway setting</returns>
        public IGatewaySetting FindByOID(OID oid)
        {
            // A null OID, or one whose IsNull is true, returns null without a query.
            if (oid != null && !oid.IsNull)
            {
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }
            return null;
        }
        /// <summary>
        /// get all gareay settings
        /// </summary>
        public List<IGatewaySetting> GetAll()
        {
            List<IGatewaySetting> res = new List<IGatewaySetting>();

            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            MongoCursor cursor = collection.FindAllAs<BsonDocument>();
            // Oldest first by the created timestamp.
            cursor.SetSortOrder(SortBy.Ascending(GatewaySetting.Keys.CREATED));
            foreach (BsonDocument dbBase in cursor)
            {
                res.Add(new GatewaySetting(dbBase));
            }

            return res;
        }
        /// <summary>
        /// get all gateway settings with given ids
        /// </summary>
        public List<IGatewaySetting> GetAllForOIDs(IEnumerable<OID> oids)
        {
            List<IGatewaySetting> res = new List<IGatewaySetting>();
            // A null argument yields an empty list without a query; an empty sequence also yields
            // an empty list, since an $in over an empty array matches nothing.
            if (oids == null)
            {
                return res;
            }

            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            MongoCursor cursor = collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)));
            // Results come back oldest first rather than in the order of the given ids, and ids
            // with no stored document are left out.
            cursor.SetSortOrder(SortBy.Ascending(GatewaySetting.Keys.CREATED));
            foreach (BsonDocument dbBase in cursor)
            {
                res.Add(new GatewaySetting(dbBase));
            }

            return res;
        }
    }
}
