/*
 * Stores client records in the "client" collection and wraps each stored BSON document as an
 * IClient. The factory finds clients by _id, client id or IP address, lists them sorted by host
 * name, creates them with a duplicate check on the client id, and deletes them by OID, logging the
 * host names it removes. Each operation opens the database through a fresh MongoDbClient. The
 * nested Client wrapper reads and writes fields through its DBBson base and keeps an embedded
 * array of available devices. When that array changes, the Client updates its in-memory copy and
 * sends a matching push, pull or replace to the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.Core.Misc;
using quaravan.Core.Log;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Holds no instance state; every method works directly against the database.
    /// </summary>
    public sealed class ClientFactory : IClientFactory
    {
        private static readonly string CollectionName = "client";

        /// <summary>
        /// Shared lookup for the Find methods: the first matching document wrapped as a Client, or
        /// null when nothing matches.
        /// </summary>
        private IClient FindOne(IMongoQuery query)
        {
            BsonDocument clientBson = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            return clientBson != (BsonDocument)null ? (IClient)new Client(clientBson) : (IClient)null;
        }

        /// <summary>
        /// Find client by its unique identifier
        /// </summary>
        /// <param name="oid">client oid to search for</param>
        /// <returns><see cref="IClient"/> whose oid's value is <paramref name="oid"/></returns>
        public IClient FindByOID(OID oid)
        {
            // A null or empty OID returns null without a database round trip.
            return oid == null || oid.IsNull ? (IClient)null : this.FindOne(Query.EQ("_id", (BsonValue)oid.ToBoid()));
        }

        /// <summary>
        /// Find client by its client identifier
        /// </summary>
        /// <param name="clientId">client identifier to search for</param>
        /// <returns><see cref="IClient"/> whose Id value is <paramref name="clientId"/></returns>
        public IClient FindByClientId(string clientId)
        {
            // Matches the application-level "id" field, not the document's _id.
            return this.FindOne(Query.EQ("id", (BsonValue)(BsonString)clientId));
        }

        /// <summary>
        /// Find client by its client IP address
        /// </summary>
        /// <param name="ipAddress">client identifier to search for</param>
        /// <returns><see cref="IClient"/> whose IP address is <paramref name="ipAddress"/></returns>
        public IClient FindByIpAddress(string ipAddress)
        {
            // Create never writes ip_address, so this finds a client only after its IpAddress has
            // been set.
            return this.FindOne(Query.EQ("ip_address", (BsonValue)(BsonString)ipAddress));
        }

        /// <summary>
        /// delete client form database
        /// </summary>
        public long Delete(List<OID> oids)
        {
            // Collected only for the log message after the removal.
            List<string> hostNames = new List<string>();
            MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);
            // Builds an $in filter on _id from the OIDs and fetches only the hostname field.
            foreach (BsonDocument clientBson in collection.FindAs<BsonDocument>(Query.In("_id", (IEnumerable<BsonValue>)new BsonArray((IEnumerable)oids))).SetFields((IMongoFields)Fields.Include(new string[1] { "hostname" })))
            {
                if (clientBson.Contains("hostname"))
                    hostNames.Add(clientBson["hostname"].AsString);
            }
            // Uses the same filter as the lookup above, and waits for an acknowledged result so a
            // failure is logged and thrown.
            WriteConcernResult writeConcernResult = collection.Remove(Query.In("_id", (IEnumerable<BsonValue>)new BsonArray((IEnumerable)oids)), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Logger.General(nameof(Delete)).Error((string)null, "Error: " + writeConcernResult.ErrorMessage);
                throw new MongoException(writeConcernResult.ErrorMessage);
            }
            string joinedHostNames = string.Join("', '", hostNames.ToArray());
            // The count logged is the number of OIDs passed in, while the return value is the
            // number of documents the server reports as removed; these differ when some OIDs no
            // longer exist.
            Logger.General(nameof(Delete)).Info((string)null, string.Format("{0} clients deleted: '{1}'", (object)oids.Count, (object)joinedHostNames));
            return writeConcernResult.DocumentsAffected;
        }

        /// <summary>
        /// Get all exsiting client ordered by host name
        /// </summary>
        /// <returns>all existing client as a <see cref="List"/> of <see cref="IClient"/></returns>
        public List<IClient> GetAll()
        {
            List<IClient> candidateList = new List<IClient>();
            MongoCursor<BsonDocument> mongoCursor = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindAllAs<BsonDocument>();
            // Sorts by the lowercased hostname_sort first, so "alpha" and "Beta" come out in
            // alphabetical order whatever their case; hostname breaks ties.
            mongoCursor.SetSortOrder((IMongoSortBy)SortBy.Ascending(new string[2]
            {
        "hostname_sort",
        "hostname"
            }));
            foreach (BsonDocument clientBson in (IEnumerable<BsonDocument>)mongoCursor)
                candidateList.Add((IClient)new Client(clientBson));
            return candidateList;
        }

        /// <summary>
        /// Create new client
        /// </summary>
        /// <param name="clientId">identifier of the new client</param>
        /// <param name="hostName">host name of the new client</param>
        /// <returns>new <see cref="IClient"/></returns>
        public IClient Create(string clientId, string hostName)
        {
            // Both values must be non-empty; the check comes before any database access.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(hostName))
                throw new Exception("empty clientId or hostname for client is not allowed");
            MongoDatabase database = new MongoDbClient().GetDatabase(null);
            // RequestStart keeps the duplicate lookup and the insert on one connection request.
            using (database.RequestStart())
            {
                MongoCollection clientCollection = database.GetCollection(CollectionName);
                // The duplicate check is on the client id only; a different id with the same host
                // name is inserted as a new client.
                BsonDocument clientBson = clientCollection.FindOneAs<BsonDocument>(Query.EQ("id", (BsonValue)clientId));
                if (clientBson == null)
                {
                    clientBson = new BsonDocument();
                    clientBson["id"] = (BsonValue)clientId;
                    clientBson["hostname"] = (BsonValue)hostName;
                    // Lowercased copy used as the primary sort key in GetAll.
                    clientBson["hostname_sort"] = (BsonValue)hostName.ToLower();
                    clientBson["created"] = (BsonValue)DateTime.Now;
                    WriteConcernResult writeConcernResult = clientCollection.Insert<BsonDocument>(clientBson, WriteConcern.Acknowledged);
                    if (!writeConcernResult.Ok)
                    {
                        Logger.General(nameof(Create)).Error((string)null, "Error: " + writeConcernResult.ErrorMessage);
                        throw new MongoException(writeConcernResult.ErrorMessage);
                    }
                    // Logged only after the acknowledged insert succeeds.
                    Logger.General(nameof(Create)).Info((string)null, string.Format("new client " + hostName + " created"));
                }
                else
                    Logger.General(nameof(Create)).Warning((string)null, "Client ID=" + clientId + " HostName=" + hostName + " was not created because this clientId already exists in db");
                // When the id already existed the stored document is returned unchanged, and the
                // hostName passed in is ignored apart from the warning.
                return (IClient)new Client(clientBson);
            }
        }

        /// <summary>
        /// Wraps one client document, including its embedded list of available devices.
        /// </summary>
        private sealed class Client : DBBson, IClient
        {
            internal Client(BsonDocument clientBson)
              : base(clientBson, ClientFactory.CollectionName)
            {
                // Makes sure the device array exists in memory so the Add and Remove methods can
                // read it as a BsonArray; this only changes the local document and writes nothing
                // to the database.
                if (this.bson.Contains("available_devices"))
                    return;
                this.bson["available_devices"] = (BsonValue)new BsonArray();
            }

            /// <summary>
            /// client identifier
            /// </summary>
            public string Id
            {
                get
                {
                    return this.GetAsString("id");
                }
                set
                {
                    this.SetString("id", value);
                }
            }

            /// <summary>
            /// host name
            /// </summary>
            public string HostName
            {
                get
                {
                    return this.GetAsString("hostname");
                }
                set
                {
                    this.SetString("hostname", value);
                }
            }

            /// <summary>
            /// client IP address
            /// </summary>
            public string IpAddress
            {
                get
                {
                    return this.GetAsString("ip_address");
                }
                set
                {
                    this.SetString("ip_address", value);
                }
            }

            /// <summary>
            /// list of all serial numbers of devices connected to client
            /// </summary>
            public List<IAvailableDevice> AvailableDevices
            {
                get
                {
                    // Each entry becomes a wrapper that knows its parent and its index in the
                    // array rather than holding a copy of the element.
                    return this.GetList<IAvailableDevice>("available_devices", (Func<int, IAvailableDevice>)(i => (IAvailableDevice)new Client.AvailableDeviceBson(this, i)));
                }
            }

            /// <summary>
            /// time of last activity of the client
            /// </summary>
            public DateTime LastActive
            {
                get
                {
                    return this.GetAsDateTime("last_active");
                }
                set
                {
                    this.SetDateTime("last_active", value);
                }
            }

            /// <summary>
            /// time of creation of the client
            /// </summary>
            public DateTime Created
            {
                get
                {
                    return this.GetAsDateTime("created");
                }
                set
                {
                    this.SetDateTime("created", value);
                }
            }

            /// <summary>
            /// adds a serial number of a connected device to client.
            /// </summary>
            public bool AddAvailableDevice(string serialNumber)
            {
                // A serial number already present is not added again, and false tells the caller
                // nothing changed.
                if (this.AvailableDevices.Exists((Predicate<IAvailableDevice>)(c => c.SerialNumber == serialNumber)))
                    return false;
                BsonDocument deviceBson = new BsonDocument();
                // The serial_number element is added only when the serial number is not null.
                deviceBson.Add("serial_number", (BsonValue)serialNumber, serialNumber != null);
                // The in-memory array is updated first and the same element is then pushed to the
                // stored array, keeping the two in step.
                this.bson["available_devices"].AsBsonArray.Add((BsonValue)deviceBson);
                this.PushElement("available_devices", deviceBson);
                return true;
            }

            /// <summary>
            /// removes a serial number of a connected device from client.
            /// </summary>
            public bool RemoveAvailableDevice(string serialNumber)
            {
                // Finds the first device whose serial number matches; if none matches, nothing is
                // changed and false is returned.
                IAvailableDevice availableDevice = this.AvailableDevices.Find((Predicate<IAvailableDevice>)(c => c.SerialNumber == serialNumber));
                if (availableDevice == null)
                    return false;
                // Rebuilds an element with only serial_number, the same shape AddAvailableDevice
                // writes, because both the local Remove and the database pull match whole elements
                // by value.
                BsonDocument element = new BsonDocument();
                element.Add("serial_number", (BsonValue)availableDevice.SerialNumber, availableDevice.SerialNumber != null);
                this.bson["available_devices"].AsBsonArray.Remove((BsonValue)element);
                this.PullElement("available_devices", element);
                return true;
            }

            /// <summary>
            /// removes all serial numbers of connected devices from client.
            /// </summary>
            public void RemoveAllAvailableDevices()
            {
                // Replaces the stored array with an empty one, then resets the in-memory copy to
                // match.
                this.UpdateElement("available_devices", new BsonArray());
                this.bson["available_devices"] = (BsonValue)new BsonArray();
            }

            /// <summary>
            /// Collects the field names that the properties above use as string literals, including
            /// the serial_number key used inside device entries.
            /// </summary>
            public struct Keys
            {
                internal const string ID = "id";
                internal const string HOSTNAME = "hostname";
                internal const string IP_ADDRESS = "ip_address";
                internal const string AVAILABLE_DEVICES = "available_devices";
                internal const string LAST_ACTIVE = "last_active";
                internal const string CREATED = "created";
                internal const string SERIAL_NUMBER = "serial_number";
            }

            /// <summary>
            /// Reads and writes one entry of the parent client's available_devices array, picked by
            /// its index.
            /// </summary>
            public sealed class AvailableDeviceBson : DBBson.DBNestedInArrayBson, IAvailableDevice
            {
                public AvailableDeviceBson(Client parent, int position)
                  : base((DBBson)parent, "available_devices", position)
                {
                }

                /// <summary>
                /// the serial number of the connected device.
                /// </summary>
                public string SerialNumber
                {
                    get
                    {
                        // The serial_number field is read from the array element at this wrapper's
                        // position, not from the top level of the client document.
                        return this.GetAsString("serial_number");
                    }
                    set
                    {
                        this.SetString("serial_number", value);
                    }
                }
            }
        }
    }
}
