/*
 * Stores installer records in the wix_installer collection and wraps each loaded document in a
 * WixInstaller, whose properties read and write named fields of that document. The methods open a
 * new MongoDbClient per call. Lookups by id or file name return null when nothing matches, and
 * GetAll returns every record sorted by creation time. Create builds and inserts a new document
 * and throws when the write fails. Delete removes a record only if its id is still present.
 * DeleteWrongUpgradeCodes combines GetAll and Delete to drop records whose upgrade code is unset
 * or cannot be read.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.WixInstaller;
using quaravan.DataBase.Mongo.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class WixInstallerFactory : IWixInstallerFactory
    {
        sealed class WixInstaller : DBBson, IWixInstaller
        {
            /// <summary>
            /// The wrapper keeps the given document together with this collection's name.
            /// </summary>
            internal WixInstaller(BsonDocument wixInstallerBson) : base(wixInstallerBson, WixInstallerFactory.CollectionName) { }

            public DateTime Created
            {
                get
                {
                    // Read-only here; Create stores DateTime.Now, the local time of insertion.
                    return this.GetAsDateTime(Keys.CREATED);
                }
            }
            public WixInstallerType Type
            {
                get
                {
                    // Parsed from the stored enum member name; no fallback value is passed, unlike
                    // the settings and price classes.
                    return EnumUtil.Parse<WixInstallerType>(this.GetAsString(Keys.TYPE));
                }
                set
                {
                    this.SetString(Keys.TYPE, value.ToString());
                }
            }
            public string IppServerUrl
            {
                get
                {
                    return this.GetAsString(Keys.IPP_SERVER_URL);
                }
                set
                {
                    this.SetString(Keys.IPP_SERVER_URL, value);
                }
            }
            public Guid UpgradeCode
            {
                get
                {
                    // Guid.Parse throws when the stored string is not a valid Guid.
                    // DeleteWrongUpgradeCodes catches that and deletes such records.
                    return Guid.Parse(this.GetAsString(Keys.UPGRADE_CODE));
                }
                set
                {
                    this.SetString(Keys.UPGRADE_CODE, value.ToString());
                }
            }
            public string PrinterName
            {
                get
                {
                    return this.GetAsString(Keys.PRINTER_NAME);
                }
                set
                {
                    this.SetString(Keys.PRINTER_NAME, value);
                }
            }
            public string InstallerFileName
            {
                get
                {
                    return this.GetAsString(Keys.INSTALLER_FILE_NAME);
                }
                set
                {
                    this.SetString(Keys.INSTALLER_FILE_NAME, value);
                }
            }
            public string Version
            {
                get
                {
                    return this.GetAsString(Keys.VERSION);
                }
                set
                {
                    this.SetString(Keys.VERSION, value);
                }
            }
            public Lang lang
            {
                get
                {
                    // Uses Lang's explicit conversion from string. The setter stores
                    // value.ToString(), so the two must round-trip for a stored language to read
                    // back.
                    return (Lang)this.GetAsString(Keys.LANG);
                }
                set
                {
                    this.SetString(Keys.LANG, value.ToString());
                }
            }

            internal struct Keys
            {
                internal const string UPGRADE_CODE = "upgradeCode";
                internal const string TYPE = "type";
                internal const string CREATED = "created";
                internal const string IPP_SERVER_URL = "ipp_server_url";
                internal const string PRINTER_NAME = "printer_name";
                internal const string INSTALLER_FILE_NAME = "installer_file_name";
                internal const string VERSION = "version";
                internal const string LANG = "lang";
            }
        }

        static readonly string CollectionName = "wix_installer";
        #region Methods
        /// <summary>
        /// Returns the first document matching the query, wrapped in a WixInstaller, or null when
        /// none matches.
        /// </summary>
        IWixInstaller FindOne(IMongoQuery query)
        {
            MongoDbClient client = new MongoDbClient();
            MongoDatabase mdb = client.GetDatabase();
            MongoCollection col = mdb.GetCollection(CollectionName);
            BsonDocument bson = col.FindOneAs<BsonDocument>(query);
            if (bson != null)
            {
                return new WixInstaller(bson);
            }
            return null;
        }
        public IWixInstaller FindByOID(OID oid)
        {
            // A null OID, or one whose IsNull is set, returns null without querying the database.
            if (oid != null && !oid.IsNull)
            {
                var query = Query.EQ("_id", oid.ToBoid());
                return FindOne(query);
            }
            return null;
        }
        public List<IWixInstaller> GetAll()
        {
            List<IWixInstaller> ret = new List<IWixInstaller>();
            MongoDbClient client = new MongoDbClient();
            MongoDatabase mdb = client.GetDatabase();
            MongoCollection col = mdb.GetCollection(CollectionName);
            MongoCursor<BsonDocument> cursor = col.FindAllAs<BsonDocument>();
            // Sorts oldest first on the literal "created", which equals Keys.CREATED; the two must
            // change together.
            cursor.SetSortOrder(SortBy.Ascending("created"));
            foreach (BsonDocument bson in cursor)
            {
                ret.Add(new WixInstaller(bson));
            }
            return ret;
        }
        /// <summary>
        /// Null or empty IPP server URL and printer name leave those fields out of the document
        /// entirely rather than storing empty values. The other fields are always written.
        /// </summary>
        public IWixInstaller Create(WixInstallerType type, string installerFileName, string ippServerUrl, string printerName, Guid upgradeCode, string version, Lang lang)
        {
            MongoDbClient client = new MongoDbClient();
            MongoDatabase mdb = client.GetDatabase();
            // RequestStart keeps the insert on one connection for the length of the using block.
            using (mdb.RequestStart())
            {
                MongoCollection<BsonDocument> col = mdb.GetCollection(CollectionName);
                BsonDocument bson = new BsonDocument();
                bson[WixInstaller.Keys.TYPE] = type.ToString();

                bson[WixInstaller.Keys.INSTALLER_FILE_NAME] = installerFileName;
                if (!String.IsNullOrEmpty(ippServerUrl))
                {
                    bson[WixInstaller.Keys.IPP_SERVER_URL] = ippServerUrl;
                }
                if (!String.IsNullOrEmpty(printerName))
                {
                    bson[WixInstaller.Keys.PRINTER_NAME] = printerName;
                }

                bson[WixInstaller.Keys.UPGRADE_CODE] = upgradeCode.ToString();
                bson[WixInstaller.Keys.VERSION] = version;
                bson[WixInstaller.Keys.LANG] = lang.ToString();
                bson[WixInstaller.Keys.CREATED] = DateTime.Now;

                // The driver assigns the new _id into bson when it is missing, so the wrapper
                // returned below carries the id of the inserted record. A failed acknowledged
                // write is logged and thrown as MongoException.
                WriteConcernResult writeResult = col.Insert(bson, WriteConcern.Acknowledged);
                if (!writeResult.Ok)
                {
                    Logger.General().Error(null, "Error: " + writeResult.ErrorMessage);
                    throw new MongoException(writeResult.ErrorMessage);
                }
                return new WixInstaller(bson);
            }
        }

        public void Delete(IWixInstaller wixInstaller)
        {
            // The file name is read up front so every log entry below is tagged with it.
            string name = wixInstaller.InstallerFileName;
            MongoDbClient client = new MongoDbClient();
            MongoDatabase mdb = client.GetDatabase();
            MongoCollection col = mdb.GetCollection(CollectionName);
            //Check if Installer exists
            if (col.FindOneAs<BsonDocument>(Query.EQ("_id", wixInstaller.Oid.ToBoid())) != null)
            {
                //Delete Installer
                WriteConcernResult writeResult = col.Remove(Query.EQ("_id", wixInstaller.Oid.ToBoid()), WriteConcern.Acknowledged);
                if (!writeResult.Ok)
                {
                    Logger.General().Error(name, "Error: " + writeResult.ErrorMessage);
                    throw new MongoException(writeResult.ErrorMessage);
                }
                Logger.General().Info(name, "wixInstaller deleted", wixInstaller.InstallerFileName);
            }
        }

        public IWixInstaller FindByInstallerFileName(string installerFileName)
        {
            // Exact match on the file name; if several records share it, only one is returned.
            var query = Query.EQ(WixInstaller.Keys.INSTALLER_FILE_NAME, installerFileName);
            return FindOne(query);
        }
        /// <summary>
        /// The wix installer upgrade code is not mandatory. Until the admin updates it, the Guid will be the default.
        /// ex: 00000000-0000-0000-0000-000000000000
        /// </summary>
        public void DeleteWrongUpgradeCodes()
        {
            // Every record is checked in creation order, and each bad one is deleted separately.
            var wixInstallers = GetAll();
            foreach (var wix in wixInstallers)
            {
                try
                {
                    // Compares string forms with default(Guid), which is what an upgrade code that
                    // was never set reads as.
                    if (wix.UpgradeCode.ToString() == new System.Guid().ToString())
                    {
                        Delete(wix);
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the code, such as Guid.Parse rejecting a
                    // malformed value, also leads to deletion. An exception thrown by Delete in
                    // the try block lands here as well, and Delete is then attempted a second
                    // time.
                    Delete(wix);
                }
            }
        }


        #endregion
    }
}
