/*
 * Stores monitor records (host name, IP, ports, heartbeat) in the monitor collection and wraps
 * each in a private Monitor object exposed as IMonitor. Lookups go by id, IP or host name, and
 * Create is find-or-create keyed on host_name. GetAll returns every monitor with the loopback one
 * first when Installation.ProVersion is set or the product name is MOPS; otherwise it returns at
 * most the record whose host_name equals this machine's DNS host name. The two Patch methods move
 * the loopback monitor between scopes by changing SmallBusiness.StaticUid around lookups and
 * depend on that uid being restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Cloud;
#pragma warning disable 1591

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class MonitorFactory : IMonitorFactory
    {
        private static readonly string CollectionName = "monitor";

        /// <summary>
        /// Loopback address that marks the monitor running on this machine; GetAll and both Patch
        /// methods search for it.
        /// </summary>
        public string LocalHostIp => "127.0.0.1";

        private IMonitor FindOne(IMongoQuery query)
        {
            var monitorBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            return (monitorBson != null) ? new Monitor(monitorBson) : null;
        }

        public IMonitor FindByOID(OID oid)
        {
            if (oid == null || oid.IsNull)
            {
                return null;
            }
            return FindOne(Query.EQ("_id", Extension.ToBoid(oid)));
        }

        public IMonitor FindByIP(string ip)
        {
            return FindOne(Query.EQ("ip", new BsonString(ip)));
        }

        public IMonitor FindByHostName(string hostname)
        {
            return FindOne(Query.EQ("host_name", new BsonString(hostname)));
        }

        public List<IMonitor> GetAll()
        {
            List<IMonitor> list = new List<IMonitor>();
            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            // ProVersion or MOPS installations see all monitors; any other installation sees only
            // the one for this host.
            if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
                MongoCursor mongoCursor = collection.FindAllAs<BsonDocument>();
                mongoCursor.SetSortOrder(SortBy.Ascending("host_name_sort", "host_name"));
                foreach (BsonDocument item in mongoCursor)
                {
                    list.Add(new Monitor(item));
                }
                IMonitor localMonitor = null;
                // Finds the first monitor with the loopback address and moves it to index 0,
                // leaving the rest in host-name order.
                foreach (IMonitor candidate in list)
                {
                    if (candidate.IpAddress == LocalHostIp)
                    {
                        localMonitor = candidate;
                        break;
                    }
                }
                if (localMonitor != null)
                {
                    list.Remove(localMonitor);
                    list.Insert(0, localMonitor);
                }
            }
            else
            {
                // Resolves this machine's DNS host name, which must equal the stored host_name
                // exactly because name_sort is not used here.
                string hostName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                var bsonDocument = collection.FindOneAs<BsonDocument>(Query.EQ("host_name", hostName));
                if (bsonDocument != null)
                {
                    list.Add(new Monitor(bsonDocument));
                }
            }
            return list;
        }

        /// <summary>
        /// Unlike FindByIP, returns every monitor that has the address, in the order the server
        /// returns them.
        /// </summary>
        public List<IMonitor> GetAllByIpAddress(string ipAddress)
        {
            List<IMonitor> list = new List<IMonitor>();
            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            foreach (BsonDocument item in collection.FindAs<BsonDocument>(Query.EQ("ip", ipAddress)))
            {
                list.Add(new Monitor(item));
            }
            return list;
        }

        /// <summary>
        /// Copies the loopback monitor found under the 'bririTo.system' uid into the current uid's
        /// scope under the same id; returns null when the current uid already is that value or no
        /// such monitor exists.
        /// </summary>
        public IMonitor PatchMoveToSmallBusiness()
        {
            string staticUid = SmallBusiness.StaticUid;
            if (staticUid == "bririTo.system")
            {
                return null;
            }
            SmallBusiness.StaticUid = "bririTo.system";
            IMonitor systemMonitor;
            // The try/finally puts the caller's uid back even if FindByIP throws.
            try
            {
                systemMonitor = FindByIP(LocalHostIp);
            }
            finally
            {
                SmallBusiness.StaticUid = staticUid;
            }
            if (systemMonitor == null)
            {
                // When no local monitor is found, StaticUid is back on the original uid.
                return systemMonitor;
            }
            SmallBusiness.StaticUid = staticUid;
            // If the current scope already holds a monitor with the system monitor's id, it is
            // returned as it is.
            IMonitor scopeMonitor = FindByOID(systemMonitor.Oid);
            if (scopeMonitor == null)
            {
                // A loopback monitor in this scope with a different id is deleted, so that the
                // scope ends up with the system monitor's id.
                scopeMonitor = FindByIP(LocalHostIp);
                if (scopeMonitor != null)
                {
                    Log.Logger.System().Info("[{0}] Patch monitor with old OID '{1}' to '{2}'", SmallBusiness.StaticUid, scopeMonitor.Oid, systemMonitor.Oid);
                    Delete(scopeMonitor.Oid);
                }
                // Create gets the system monitor's id as a string, so both scopes hold the same
                // _id; if a document with that host name still exists, Create returns it instead.
                scopeMonitor = Create(systemMonitor.HostName, systemMonitor.IpAddress, systemMonitor.Port, systemMonitor.Oid.ToString());
            }
            return scopeMonitor;
        }

        /// <summary>
        /// Finds the loopback monitor and, if its stored host name differs from this machine's DNS
        /// host name, assigns the current name through the HostName setter.
        /// </summary>
        public IMonitor PatchMoveFromSmallBusiness()
        {
            IMonitor monitor = FindByIP(LocalHostIp);
            if (monitor == null)
            {
                return monitor;
            }
            string hostName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
            if (hostName != monitor.HostName)
            {
                Log.Logger.System().Info("Patch monitor with old HostName '{0}' to actual HostName '{1}'", monitor.HostName, hostName);
                monitor.HostName = hostName;
            }
            return monitor;
        }

        /// <summary>
        /// Returns an existing monitor with the same host_name unchanged, without updating ip or
        /// port; otherwise it inserts one and uses oid as _id when given.
        /// </summary>
        public IMonitor Create(string serverName, string ip, int port, string oid = null)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);
                var bsonDocument = collection.FindOneAs<BsonDocument>(Query.EQ("host_name", serverName));
                if (bsonDocument != null)
                {
                    return new Monitor(bsonDocument);
                }
                bsonDocument = new BsonDocument();
                if (!string.IsNullOrEmpty(oid))
                {
                    // new ObjectId(oid) needs a 24-digit hex string; other text throws before
                    // anything is written.
                    bsonDocument["_id"] = new BsonObjectId(new ObjectId(oid));
                }
                bsonDocument["host_name"] = serverName;
                bsonDocument["host_name_sort"] = serverName.ToLower();
                bsonDocument["ip"] = ip;
                bsonDocument["port"] = port;
                bsonDocument["created"] = DateTime.Now;
                WriteConcernResult writeConcernResult = collection.Insert(bsonDocument, WriteConcern.Acknowledged);
                if (!writeConcernResult.Ok)
                {
                    Log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                    throw new MongoException(writeConcernResult.ErrorMessage);
                }
                return new Monitor(bsonDocument);
            }
        }

        public void Delete(OID oid)
        {
            MongoCollection mongoCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var bsonDocument = mongoCollection.FindOneAs<BsonDocument>(Query.EQ("_id", Extension.ToBoid(oid)));
            // The host name is read before removal only for the log message; a missing document
            // gives an empty name.
            string value = (bsonDocument != null && bsonDocument.Contains("host_name") ? bsonDocument["host_name"].AsString : string.Empty);
            // No error is raised when nothing matches; only a failed write throws.
            WriteConcernResult writeConcernResult = mongoCollection.Remove(Query.EQ("_id", Extension.ToBoid(oid)), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                throw new MongoException(writeConcernResult.ErrorMessage);
            }
            Log.Logger.General().Info((string)null, $"{value} monitor deleted");
        }

        /// <summary>
        /// Wraps one monitor document; reads and writes go through the DBBson helpers.
        /// </summary>
        private sealed class Monitor : DBBson, IMonitor
        {
            internal struct Keys
            {
                internal const string HOST_NAME = "host_name";
                internal const string IP = "ip";
                internal const string PORT = "port";
                internal const string CREATED = "created";
                internal const string IPP_PORT = "ippPort";
                internal const string IPPS_PORT = "ippsPort";
                internal const string EXTERNAL_HOSTNAME = "externalHostName";
                internal const string LAST_HEARTBEAT = "last_heartbeat";
            }

            internal Monitor(BsonDocument monitorBson) : base(monitorBson, CollectionName)
            {
            }

            public string HostName
            {
                get { return GetAsString("host_name"); }
                set { SetSortableString("host_name", value); }
            }

            public string IpAddress
            {
                get { return GetAsString("ip"); }
                set { SetString("ip", value); }
            }

            public int Port
            {
                // The second argument is the fallback passed to GetAsInt: 11031 here, and below
                // 631 (the standard IPP port) and 443 (the standard HTTPS port).
                get { return GetAsInt("port", 11031); }
                set { SetInt("port", value); }
            }

            public int IppPort
            {
                get { return GetAsInt("ippPort", 631); }
                set { SetInt("ippPort", value); }
            }

            public int IppsPort
            {
                get { return GetAsInt("ippsPort", 443); }
                set { SetInt("ippsPort", value); }
            }

            public string ExternalHostName
            {
                get { return GetAsString("externalHostName"); }
                set { SetString("externalHostName", value); }
            }

            public DateTime LastHeartBeat
            {
                get { return GetAsDateTime("last_heartbeat"); }
                set { SetDateTime("last_heartbeat", value); }
            }

            /// <summary>
            /// Created has no setter; Create sets the field only when it inserts the document.
            /// </summary>
            public DateTime Created
            {
                get { return GetAsDateTime("created"); }
            }
        }
    }
}
