/*
 * Stores gateway records as BSON documents in the "gateway" MongoDB collection and hands them out
 * through the IGateway interface. Every public method opens its own database handle from a new
 * MongoDbClient, so the collection name is the only state the calls share. Lookups go through
 * FindOne, which wraps a found document in the private Gateway class or returns null. Create
 * writes a lowercase copy of the host name next to the original, and GetAll sorts on that copy
 * first to get case-insensitive ordering. Delete reads the host names of the targeted documents
 * before removing them so the log can name them.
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
    public sealed class GatewayFactory : IGatewayFactory
    {
        private static readonly string CollectionName = "gateway";

        /// <summary>
        /// Typed view over one gateway document; each property reads or writes the field named in
        /// Keys through the DBBson helpers, and the collection name goes to the base constructor.
        /// </summary>
        private sealed class Gateway : DBBson, IGateway
        {
            internal Gateway(BsonDocument gatewayBson)
                : base(gatewayBson, GatewayFactory.CollectionName)
            { }

            public string Id
            {
                get
                {
                    return GetAsString(Keys.ID);
                }
                set
                {
                    SetString(Keys.ID, value);
                }
            }

            public string HostName
            {
                get
                {
                    return GetAsString(Keys.HOSTNAME);
                }
                set
                {
                    SetString(Keys.HOSTNAME, value);
                }
            }

            public string IpAddress
            {
                get
                {
                    return GetAsString(Keys.IP_ADDRESS);
                }
                set
                {
                    SetString(Keys.IP_ADDRESS, value);
                }
            }

            public DateTime LastActive
            {
                get { return GetAsDateTime(Keys.LAST_ACTIVE); }
                set { SetDateTime(Keys.LAST_ACTIVE, value); }
            }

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

            /// <summary>
            /// Field names as stored in the documents; the factory's queries reuse them, so
            /// renaming one changes which field is read, written and matched.
            /// </summary>
            public struct Keys
            {
                internal const string ID = "id";
                internal const string HOSTNAME = "hostname";
                internal const string IP_ADDRESS = "ip_address";
                internal const string LAST_ACTIVE = "last_active";
                internal const string CREATED = "created";
            }
        }

        /// <summary>
        /// find one gateway wiht given query from db (private helper method)
        /// </summary>
        /// <returns>gateway with query or null</returns>
        private IGateway FindOne(IMongoQuery query)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            BsonDocument gatewayBson = collection.FindOneAs<BsonDocument>(query);
            // A missing match gives null rather than an empty Gateway, and the public finders pass
            // that null straight through.
            return (gatewayBson != null ? new Gateway(gatewayBson) : null);
        }
        /// <summary>
        /// find a gateway with given id
        /// </summary>
        public IGateway FindByOID(OID oid)
        {
            // A null OID, or one whose IsNull is true, returns null without querying the database.
            if (oid != null && !oid.IsNull)
            {
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }
            return null;
        }
        /// <summary>
        /// find gateway by gateway id
        /// </summary>
        public IGateway FindByGatewayId(string gatewayId)
        {
            return FindOne(Query.EQ(Gateway.Keys.ID, new BsonString(gatewayId)));
        }
        /// <summary>
        /// find gateway by ip address
        /// </summary>
        public IGateway FindByIpAddress(string ipAddress)
        {
            return FindOne(Query.EQ(Gateway.Keys.IP_ADDRESS, new BsonString(ipAddress)));
        }
        /// <summary>
        /// create a new gateway
        /// </summary>
        public IGateway Create(string gatewayId, string hostName)
        {
            // Both arguments must be non-empty; otherwise control skips to the throw at the end of
            // the method.
            if (!string.IsNullOrEmpty(gatewayId) && !string.IsNullOrEmpty(hostName))
            {
                MongoDatabase database = new MongoDbClient().GetDatabase();
                // RequestStart keeps the lookup and the insert on the same connection in this
                // driver, so the insert is issued after the existence check on that connection.
                using (database.RequestStart())
                {
                    MongoCollection collection = database.GetCollection(CollectionName);
                    BsonDocument gatewayBson = collection.FindOneAs<BsonDocument>(Query.EQ("id", gatewayId));
                    // When the id already exists, the stored document is returned as is, the
                    // hostName argument is not applied, and only a warning is logged.
                    if (gatewayBson == null)
                    {
                        gatewayBson = new BsonDocument();
                        gatewayBson[Gateway.Keys.ID] = gatewayId;
                        gatewayBson[Gateway.Keys.HOSTNAME] = hostName;
                        // Lowercase copy used as the primary sort key in GetAll; for example,
                        // Create("gw1", "MyHost") stores hostname "MyHost" and hostname_sort
                        // "myhost".
                        gatewayBson[Gateway.Keys.HOSTNAME + "_sort"] = hostName.ToLower();
                        // DateTime.Now is local time, not UTC.
                        gatewayBson[Gateway.Keys.CREATED] = DateTime.Now;
                        WriteConcernResult concernResult = collection.Insert(gatewayBson, WriteConcern.Acknowledged);
                        // A failed acknowledged insert is logged and raised as MongoException, so
                        // no Gateway is returned for it.
                        if (!concernResult.Ok)
                        {
                            Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
                            throw new MongoException(concernResult.ErrorMessage);
                        }
                        else
                        {
                            Logger.General().Info(null, string.Format("new gateway " + hostName + " created"));
                        }
                    }
                    else
                    {
                        Logger.General().Warning(null, "Gateway ID=" + gatewayId + " HostName=" + hostName + " was not created because this gatewayId already exists in db");
                    }
                    return new Gateway(gatewayBson);
                }
            }
            throw new Exception("empty gatewayId or hostname for gateway is not allowed");
        }
        /// <summary>
        /// delete gateway with oids
        /// </summary>
        public long Delete(List<OID> oids)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            //inform first about gateway names
            List<string> hostnames = new List<string>();
            // Host names must be read before Remove because the documents are gone afterwards; the
            // projection fetches only the hostname field besides _id, and documents without a
            // hostname are skipped.
            foreach (BsonDocument device in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)))
                                                    .SetFields(Fields.Include(Gateway.Keys.HOSTNAME)))
            {
                if (device.Contains(Gateway.Keys.HOSTNAME))
                {
                    // AsString throws InvalidCastException if a stored hostname is not a BSON
                    // string.
                    hostnames.Add(device[Gateway.Keys.HOSTNAME].AsString);
                }
            }

            // An empty list matches nothing, so nothing is removed and 0 is returned.
            WriteConcernResult concernResult = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!concernResult.Ok)
            {
                Logger.General().Error(null, "Error: " + concernResult.ErrorMessage);
                throw new MongoException(concernResult.ErrorMessage);
            }
            // The logged count is the number of ids requested, while the return value is the
            // number of documents the server reports removed; the two differ when some ids match
            // nothing.
            Logger.General().Info(null, string.Format("{0} gateways deleted: '{1}'", oids.Count, string.Join("', '", hostnames.ToArray())));
            return concernResult.DocumentsAffected;
        }
        /// <summary>
        /// get all existing gateways in db
        /// </summary>
        public List<IGateway> GetAll()
        {
            List<IGateway> res = new List<IGateway>();

            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            MongoCursor cursor = collection.FindAllAs<BsonDocument>();
            // Sorting on the lowercase copy first puts "alpha" before "Beta" (keys "alpha" and
            // "beta"), where plain hostname order would put "Beta" first; hostname then breaks
            // ties between names that differ only in case.
            cursor.SetSortOrder(SortBy.Ascending(Gateway.Keys.HOSTNAME + "_sort", Gateway.Keys.HOSTNAME));
            foreach (BsonDocument dbGateway in cursor)
            {
                res.Add(new Gateway(dbGateway));
            }

            return res;
        }
    }
}
