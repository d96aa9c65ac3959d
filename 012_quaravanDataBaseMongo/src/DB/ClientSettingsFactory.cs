/*
 * Stores each client's settings as one document in the client_setting collection, and returns them
 * wrapped in ClientSetting objects. A wrapper reads and writes the named fields through its base
 * class. Its queues array is changed twice on every edit: once in memory and once on the server
 * through PushElement, PullElement or UpdateElement, so the wrapper and the stored document stay
 * in step. Each factory method opens a fresh MongoDbClient and works on the collection directly,
 * so the factory keeps no state of its own.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.Core.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.DataBase.Mongo.DB
{
    public class ClientSettingsFactory : IClientSettingFactory
    {
        private static readonly string CollectionName = "client_setting";

        #region HELPER CLASSES

        private sealed class ClientSetting : DBBson, IClientSetting
        {
            /// <summary>
            /// Gives the in-memory document an empty queues array when the stored one lacks it, so
            /// Queues, AddClientQueue and RemoveClientQueue can index bson[Keys.QUEUES] without a
            /// missing-key error; the database is not changed here.
            /// </summary>
            internal ClientSetting(BsonDocument clientSettingBson) : base(clientSettingBson, CollectionName)
            {
                if (!bson.Contains(Keys.QUEUES))
                {
                    bson[Keys.QUEUES] = new BsonArray();
                }
            }

            public DateTime Created
            {
                get => GetAsDateTime(Keys.CREATED);
                set => SetDateTime(Keys.CREATED, value);
            }

            public string Identifier
            {
                get => GetAsString(Keys.IDENTIFIER);
                set => SetString(Keys.IDENTIFIER, value);
            }

            public Guid UpgradeCode
            {
                // A missing field falls back to the text of Guid.Empty and so parses to
                // Guid.Empty; stored text that is not a GUID makes Guid.Parse throw.
                get => Guid.Parse(GetAsString(Keys.UPGRADE_CODE, Guid.Empty.ToString()));
                set => SetString(Keys.UPGRADE_CODE, value.ToString());
            }

            public string Version
            {
                get => GetAsString(Keys.VERSION);
                set => SetString(Keys.VERSION, value);
            }

            /// <summary>
            /// Builds a new list on every access, wrapping each array element with its position i,
            /// so each call reflects the current contents of the in-memory array.
            /// </summary>
            public List<IClientQueue> Queues => GetList<IClientQueue>(Keys.QUEUES, (i) => new ClientQueueBson(this, i));
            /// <summary>
            /// Returns false and writes nothing when an entry with the same Oid already exists, so
            /// repeated calls with one queue add it only once.
            /// </summary>
            public bool AddClientQueue(OID queueOid, string queueName, string printerDriver, int port)
            {
                // only add if queue is not already added
                if (!Queues.Exists(c => c.Oid == queueOid))
                {
                    var queueBson = new BsonDocument();
                    queueBson.Add(Keys.OID, queueOid.ToBoid());
                    queueBson.Add(Keys.NAME, queueName);
                    // The local printer name starts out equal to the queue name.
                    queueBson.Add(Keys.LOCAL_PRINTER_NAME, queueName);
                    // This Add overload writes the element only when the condition holds, so a
                    // null driver leaves the field absent instead of storing BSON null.
                    queueBson.Add(Keys.PRINTER_DRIVER, printerDriver, printerDriver != null);
                    queueBson.Add(Keys.LOCAL_PRINT_PORT, port);

                    // The entry is appended locally before PushElement sends the same subdocument
                    // to the server, so Queues shows the new entry right away.
                    bson[Keys.QUEUES].AsBsonArray.Add(queueBson);

                    PushElement(Keys.QUEUES, queueBson);
                    return true;
                }
                return false;
            }

            public bool RemoveClientQueue(OID queueOid)
            {
                var queue = Queues.Find(c => c.Oid == queueOid);
                if (queue != null)
                {
                    // Uses the index found in Queues as the position in the raw array, then
                    // removes that exact subdocument locally and pulls it from the stored array by
                    // value.
                    var bson = this.bson[Keys.QUEUES].AsBsonArray[Queues.FindIndex(c => c.Oid == queueOid)].AsBsonDocument;

                    this.bson[Keys.QUEUES].AsBsonArray.Remove(bson);

                    PullElement(Keys.QUEUES, bson);
                    return true;
                }
                return false;
            }

            public void RemoveAllClientQueues()
            {
                // Clears the stored array first and then the in-memory one.
                UpdateElement(Keys.QUEUES, new BsonArray());
                this.bson[Keys.QUEUES] = new BsonArray();
            }



            public sealed class ClientQueueBson : DBNestedInArrayBson, IClientQueue
            {
                public ClientQueueBson(ClientSetting parent, int position) : base(parent, Keys.QUEUES, position) { }

                public override OID Oid => GetAsOID(Keys.OID);
                public string Name
                {
                    get => GetAsString(Keys.NAME);
                    set => SetString(Keys.NAME, value);
                }

                public string LocalPrinterName
                {
                    get => GetAsString(Keys.LOCAL_PRINTER_NAME);
                    set => SetString(Keys.LOCAL_PRINTER_NAME, value);
                }

                public string PrinterDriver
                {
                    get => GetAsString(Keys.PRINTER_DRIVER);
                    set => SetString(Keys.PRINTER_DRIVER, value);
                }

                public bool IncludePropertiesFile
                {
                    // Reads false when the field is absent.
                    get => GetAsBool(Keys.INCLUDE_PROPERTIES_FILE, false);
                    set => SetBool(Keys.INCLUDE_PROPERTIES_FILE, value);
                }

                public int LocalPrintPort
                {
                    get => GetAsInt(Keys.LOCAL_PRINT_PORT);
                    set => SetInt(Keys.LOCAL_PRINT_PORT, value);
                }


            }


            /// <summary>
            /// Field names used in the stored documents; GetAll sorts on the same name as CREATED
            /// by way of a literal string.
            /// </summary>
            public struct Keys
            {
                internal const string CREATED = "created";
                internal const string IDENTIFIER = "identifier";
                internal const string QUEUES = "queues";
                internal const string UPGRADE_CODE = "upgrade_code";
                internal const string VERSION = "version";
                internal const string OID = "oid";
                internal const string NAME = "name";
                internal const string LOCAL_PRINTER_NAME = "local_printer_name";
                internal const string PRINTER_DRIVER = "printer_driver";
                internal const string INCLUDE_PROPERTIES_FILE = "include_properties_file";
                internal const string LOCAL_PRINT_PORT = "local_print_port";
            }



        }




        #endregion


        private IClientSetting FindOne(IMongoQuery query)
        {
            // FindOneAs returns null when nothing matches, and in that case no wrapper is built.
            BsonDocument ret = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);

            return ret == null ? null : new ClientSetting(ret);
        }

        public IClientSetting CreateDefault()
        {
            var collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

            // A new setting starts with only an empty queues array and a local-time creation
            // stamp; identifier, version and upgrade code stay unset until they are assigned.
            var clientSettingBson = new BsonDocument
                {
                    {ClientSettingsFactory.ClientSetting.Keys.QUEUES, new BsonArray()},
                    {ClientSettingsFactory.ClientSetting.Keys.CREATED, DateTime.Now}
                };
            collection.Insert(clientSettingBson, WriteConcern.Acknowledged);

            return new ClientSetting(clientSettingBson);
        }

        public long Delete(List<OID> oids)
        {
            var collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

            var foundIds = new List<string>();
            // Fetches only _id, to collect the ids that actually exist for the log line before
            // they are deleted.
            foreach (var settingBson in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(new string[] { "_id" }))
            {
                if (settingBson.Contains("_id"))
                {
                    foundIds.Add(settingBson["_id"].ToString());
                }
            }

            var res = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            // The count in the message is the number of ids requested, while the list shows only
            // the ids that were found; the return value is the server's count of removed
            // documents.
            Logger.System().Info(string.Format("{0} client configurations deleted: '{1}'", oids.Count, string.Join("', '", foundIds.ToArray())));
            return res.DocumentsAffected;
        }

        public IClientSetting FindByOID(OID oid)
        {
            // A null or IsNull oid returns null without querying the database.
            return oid is null || oid.IsNull ? null : FindOne(Query.EQ("_id", oid.ToBoid()));
        }

        public List<IClientSetting> GetAll()
        {
            var settings = new List<IClientSetting>();

            var settingsBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAllAs<BsonDocument>();
            // The legacy cursor only runs when it is enumerated, so the sort order has to be set
            // before the foreach below.
            settingsBson.SetSortOrder(SortBy.Ascending("created"));

            foreach (var setting in settingsBson)
            {
                settings.Add(new ClientSetting(setting));
            }

            return settings;

        }

        public List<IClientSetting> GetAllForOIDs(IEnumerable<OID> oids)
        {
            var settings = new List<IClientSetting>();

            // Ids with no matching document are simply missing from the result, and the order is
            // whatever the server returns.
            var settingsBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)));

            foreach (var setting in settingsBson)
            {
                settings.Add(new ClientSetting(setting));
            }

            return settings;
        }

        /// <summary>
        /// For Data Migration only: delete Queue Ids from "client_settings": array queues
        /// </summary>
        /// <param name="queuesOids"></param>
        public long DeleteQueueIds(List<OID> queuesOids)
        {
            // The query picks every document whose queues hold any of the ids, and the pull
            // removes every matching element from each one; UpdateFlags.Multi applies this to all
            // matching documents, not just the first.
            var res =
                new MongoDbClient().GetDatabase().GetCollection(CollectionName).Update(Query.In("queues.oid", new BsonArray(queuesOids)),
                    Update.Pull("queues", Query.In("oid", new BsonArray(queuesOids)).ToBsonDocument()), UpdateFlags.Multi);

            if (!res.Ok)
            {
                Logger.General().Error(null, "Error: " + res.ErrorMessage);
            }

            // The number of documents changed is returned even when the result is not Ok, after
            // the error has been logged.
            return res.DocumentsAffected;
        }


    }
}
