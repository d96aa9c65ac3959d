/*
 * Stores mail-print entries as BSON documents in one MongoDB collection and hands them out as
 * IMailPrint objects. Each factory method opens the collection through a new MongoDbClient, runs
 * its query or write, and wraps every returned document in the nested MailPrint class, which reads
 * and writes fields by the constant names in MailPrint.Keys. Create and GetAll share a lowercased
 * name_sort field, so entries list alphabetically regardless of case. DeleteUserIds and
 * DeleteQueueIds unlink references in bulk, then switch off entries left without a queue or user,
 * logging the affected names first. Connection settings for four mail protocols live in
 * subdocuments that the MailPrint constructor adds when missing and that lazily created nested
 * wrappers edit.
 */
namespace quaravan.DataBase.Mongo.DB
{
    public sealed class MailPrintFactory : Core.DB.MailPrint.IMailPrintFactory
    {
        /// <summary>
        /// Used by every factory query and passed into each MailPrint, so the wrapper is bound to
        /// the same collection the factory reads.
        /// </summary>
        private static readonly string CollectionName = "mail_print";

        #region Interface-Implementation

        /// <summary>
        /// Returns null without querying for a null OID or one whose IsNull is set; otherwise it
        /// matches the document id converted with ToBoid.
        /// </summary>
        public Core.DB.MailPrint.IMailPrint FindByOID(Core.DB.OID oid)
        {
            if (oid != null && !oid.IsNull)
            {
                return FindOne(MongoDB.Driver.Builders.Query.EQ("_id", oid.ToBoid()));
            }

            return null;
        }

        /// <summary>
        /// Exact match on the stored name field, so it is case-sensitive, unlike the name_sort
        /// order used by GetAll; returns the first match or null through FindOne.
        /// </summary>
        public Core.DB.MailPrint.IMailPrint FindByName(string name)
        {
            return FindOne(MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.NAME, name));
        }

        /// <summary>
        /// Loads the whole collection into memory, sorted by name_sort and then by name; an empty
        /// collection gives an empty list, never null.
        /// </summary>
        public System.Collections.Generic.List<Core.DB.MailPrint.IMailPrint> GetAll()
        {
            System.Collections.Generic.List<Core.DB.MailPrint.IMailPrint> mailPrintList = new System.Collections.Generic.List<Core.DB.MailPrint.IMailPrint>();
            MongoDB.Driver.MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);
            MongoDB.Driver.MongoCursor cursor = collection.FindAllAs<MongoDB.Bson.BsonDocument>();
            // name_sort holds the lowercased name written by Create, so "beta" and "Alpha" come
            // out as Alpha, beta; entries whose lowercased names are equal are then ordered by the
            // stored name.
            MongoDB.Driver.Builders.SortByBuilder sortBy = MongoDB.Driver.Builders.SortBy.Ascending("name_sort", MailPrint.Keys.NAME);
            cursor.SetSortOrder(sortBy);
            
            foreach (MongoDB.Bson.BsonDocument document in cursor)
            {
                mailPrintList.Add(new MailPrint(document));
            }

            return mailPrintList;
        }

        /// <summary>
        /// Find-or-insert by exact name: if a document with this name already exists it is wrapped
        /// and returned unchanged, and protocol and queue are ignored. A null or empty name throws
        /// before any database access.
        /// </summary>
        public Core.DB.MailPrint.IMailPrint Create(string name, ToolBox.Misc.MailPrintProtocol protocol, Core.DB.IQueue queue)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Every new entry starts as KNOWN_USERS; the caller cannot choose the user type
                // here, only later through the Type property.
                ToolBox.Misc.MailPrintUserType userType = ToolBox.Misc.MailPrintUserType.KNOWN_USERS;
                MongoDB.Driver.MongoDatabase database = new MongoDbClient().GetDatabase(null);

                // The lookup and the insert run inside one request scope of the legacy driver,
                // which keeps both operations on one connection.
                using (database.RequestStart())
                {
                    MongoDB.Driver.MongoCollection collection = database.GetCollection(CollectionName);
                    MongoDB.Driver.IMongoQuery criteria = MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.NAME, name);
                    MongoDB.Bson.BsonDocument document = collection.FindOneAs<MongoDB.Bson.BsonDocument>(criteria);

                    if (document == null)
                    {
                        document = new MongoDB.Bson.BsonDocument();
                        document[MailPrint.Keys.NAME] = name;
                        // Lowercased copy of the name, used as the primary sort key in GetAll.
                        document["name_sort"] = name.ToLower();
                        // Enums are stored by their name, which the Protocol and Type getters
                        // parse back.
                        document[MailPrint.Keys.PROTOCOL] = protocol.ToString();
                        document[MailPrint.Keys.USERTYPE] = userType.ToString();
                        // The queue field is only written when a queue is given, so entries
                        // created without one have no queue field at all.
                        if (queue != null) document[MailPrint.Keys.QUEUE] = queue.Oid.ToBoid();
                        // Local time from DateTime.Now; the Created property reads this field back
                        // and offers no setter.
                        document[MailPrint.Keys.CREATED] = System.DateTime.Now;

                        // Acknowledged waits for the server reply so Ok and ErrorMessage can be
                        // checked; on failure the message is logged and rethrown as
                        // MongoException, and no wrapper is returned.
                        MongoDB.Driver.WriteConcernResult result = collection.Insert(document, MongoDB.Driver.WriteConcern.Acknowledged);

                        if (!result.Ok)
                        {
                            Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
                            throw new MongoDB.Driver.MongoException(result.ErrorMessage);
                        }
                    }

                    // Reached both after a fresh insert and when an existing document matched the
                    // name.
                    return new MailPrint(document);
                }
            }
            else
            {
                throw new System.Exception("empty name for mailPrint is not allowed");
            }

        }

        /// <summary>
        /// Collects the names of the matching entries first, only for the log line, then removes
        /// them with the same $in filter on _id. Returns the server's count of removed documents.
        /// </summary>
        public long Delete(System.Collections.Generic.List<Core.DB.OID> oids)
        {
            MongoDB.Driver.MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);
            System.Collections.Generic.List<string> deletedNames = new System.Collections.Generic.List<string>();

            // The projection keeps only the name field; entries lacking a name are left out of the
            // log instead of causing an error.
            foreach (var item in collection.FindAs<MongoDB.Bson.BsonDocument>(MongoDB.Driver.Builders.Query.In("_id", new MongoDB.Bson.BsonArray(oids))).SetFields(MongoDB.Driver.Builders.Fields.Include(MailPrint.Keys.NAME)))
            {
                if (item.Contains(MailPrint.Keys.NAME))
                {
                    deletedNames.Add(item[MailPrint.Keys.NAME].AsString);
                }
            }

            // An empty oids list builds an empty $in array, which matches nothing, so zero is
            // returned.
            MongoDB.Driver.WriteConcernResult result = collection.Remove(MongoDB.Driver.Builders.Query.In("_id", new MongoDB.Bson.BsonArray(oids)), MongoDB.Driver.WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoDB.Driver.MongoException(result.ErrorMessage);
            }

            // The count logged is the number of OIDs requested: asking for 3 OIDs of which 2 exist
            // logs "3 mailPrints deleted: 'a', 'b'" while the method returns 2.
            Log.Logger.General().Info(null, string.Format("{0} mailPrints deleted: '{1}'", oids.Count, string.Join("', '", deletedNames.ToArray())));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Unlinks the given users from every mail-print entry, then disables enabled entries that
        /// rely on an existing user but have none. Update failures are logged but not thrown, and
        /// the return value is the number of documents whose user field was cleared.
        /// </summary>
        public long DeleteUserIds(System.Collections.Generic.List<Core.DB.OID> userOids)
        {
            MongoDB.Driver.MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);

            // Must run before the next update: it uses the same user filter, and once user is set
            // to null the $in filter can no longer find these entries. Its result is not checked.
            collection.Update(
                MongoDB.Driver.Builders.Query.In(MailPrint.Keys.USER, new MongoDB.Bson.BsonArray(userOids)),
                MongoDB.Driver.Builders.Update.Set(MailPrint.Keys.ANONYMOUS_PRINT, MongoDB.Bson.BsonBoolean.False),
                MongoDB.Driver.UpdateFlags.Multi, MongoDB.Driver.WriteConcern.Acknowledged
                );


            // Sets user to null on the same entries; its DocumentsAffected becomes the method's
            // return value. The user_hrn field is left as it was.
            MongoDB.Driver.WriteConcernResult result = collection.Update(
                MongoDB.Driver.Builders.Query.In(MailPrint.Keys.USER, new MongoDB.Bson.BsonArray(userOids)),
                MongoDB.Driver.Builders.Update.Set(MailPrint.Keys.USER, MongoDB.Bson.BsonNull.Value),
                MongoDB.Driver.UpdateFlags.Multi, MongoDB.Driver.WriteConcern.Acknowledged
                );

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
            }

            long affectedRows = result.DocumentsAffected;
            // An equality test against null also matches documents with no user field. Because the
            // first update already cleared anonymous_print on the entries just unlinked, this
            // query finds only entries that had the flag set with no user. enabled must be stored
            // as true; documents without an enabled field read as enabled through the Enabled
            // getter but are not matched here.
            MongoDB.Driver.IMongoQuery query = MongoDB.Driver.Builders.Query.And(
                MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.ENABLED, MongoDB.Bson.BsonBoolean.True),
                MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.ANONYMOUS_PRINT, MongoDB.Bson.BsonBoolean.True),
                MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.USER, MongoDB.Bson.BsonNull.Value)
                );


            MongoDB.Driver.MongoCursor<MongoDB.Bson.BsonDocument> cursor = collection.FindAs<MongoDB.Bson.BsonDocument>(query);

            // Size runs a count of the query; the warning is raised only when at least one entry
            // is about to be disabled, and it lists them by Name, comma separated.
            if (cursor.Size() != 0)
            {
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                foreach (MongoDB.Bson.BsonDocument document in cursor)
                {
                    names.Add(new MailPrint(document).Name);
                }

                // Logged before the disabling update, so the names are recorded even if that
                // update then fails.
                Core.Misc.EventLogger.Warning("mobile_print.mail.user_deleting", string.Join(", ", names));
            }


            // Reuses the same query; its outcome is only logged on error and does not change the
            // return value.
            result = collection.Update(
                query,
                MongoDB.Driver.Builders.Update.Set(MailPrint.Keys.ENABLED, MongoDB.Bson.BsonBoolean.False),
                MongoDB.Driver.UpdateFlags.Multi, MongoDB.Driver.WriteConcern.Acknowledged
                );

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
            }
            return affectedRows;
        }

        /// <summary>
        /// Unlinks the given queues from every entry, then disables each enabled entry that has no
        /// queue, following the same count, warn and update steps as DeleteUserIds. Failures are
        /// logged, not thrown.
        /// </summary>
        public long DeleteQueueIds(System.Collections.Generic.List<Core.DB.OID> queueOids)
        {
            MongoDB.Driver.MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);

            // erst die queue löschen
            MongoDB.Driver.WriteConcernResult result = collection.Update(
                MongoDB.Driver.Builders.Query.In(MailPrint.Keys.QUEUE, new MongoDB.Bson.BsonArray(queueOids)),
                MongoDB.Driver.Builders.Update.Set(MailPrint.Keys.QUEUE, MongoDB.Bson.BsonNull.Value),
                MongoDB.Driver.UpdateFlags.Multi, MongoDB.Driver.WriteConcern.Acknowledged
                );

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
            }

            // Return value counts the documents whose queue was cleared; queue_hrn is left
            // untouched on them.
            long affectedRows = result.DocumentsAffected;
            // The null test also matches entries that never had a queue field, such as those
            // created without one, so those are disabled as well when their enabled field is
            // stored as true.
            MongoDB.Driver.IMongoQuery query = MongoDB.Driver.Builders.Query.And(
                MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.ENABLED, MongoDB.Bson.BsonBoolean.True),
                MongoDB.Driver.Builders.Query.EQ(MailPrint.Keys.QUEUE, MongoDB.Bson.BsonNull.Value)
            );

            MongoDB.Driver.MongoCursor<MongoDB.Bson.BsonDocument> cursor = collection.FindAs<MongoDB.Bson.BsonDocument>(query);

            // Warns once with every name found; an empty result skips the event log entry.
            if (cursor.Size() != 0)
            {
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                foreach (MongoDB.Bson.BsonDocument document in cursor)
                {
                    names.Add(new MailPrint(document).Name);
                }

                Core.Misc.EventLogger.Warning("mobile_print.mail.queue_deleting", string.Join(", ", names));
            }


            // Disables the same set that was just warned about; the result overwrites the earlier
            // one, but affectedRows was already taken from it.
            result = collection.Update(
                query,
                MongoDB.Driver.Builders.Update.Set(MailPrint.Keys.ENABLED, MongoDB.Bson.BsonBoolean.False),
                MongoDB.Driver.UpdateFlags.Multi, MongoDB.Driver.WriteConcern.Acknowledged
                );

            if (!result.Ok)
            {
                Log.Logger.General().Error(null, "Error: " + result.ErrorMessage);
            }
            return affectedRows;
        }

        /// <summary>
        /// Single-document lookup behind FindByOID and FindByName: the first match is wrapped in
        /// MailPrint, and null is returned when nothing matches.
        /// </summary>
        private Core.DB.MailPrint.IMailPrint FindOne(MongoDB.Driver.IMongoQuery query)
        {
            MongoDB.Driver.MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);
            MongoDB.Bson.BsonDocument queue = collection.FindOneAs<MongoDB.Bson.BsonDocument>(query);

            if (queue != null)
            {
                return new MailPrint(queue);
            }

            return null;
        }

        #endregion Interface-Implementation

        #region MailPrint

        /// <summary>
        /// Typed view over one mail-print BSON document: scalar settings map to top-level fields,
        /// protocol settings to four nested subdocuments.
        /// </summary>
        sealed class MailPrint : DBBson, Core.DB.MailPrint.IMailPrint
        {
            /// <summary>
            /// Per-protocol wrappers, created on first access by the matching property and reused
            /// for the lifetime of this instance.
            /// </summary>
            private Pop3Bson pop3;
            private ImapBson imap;
            private ExchangeBson exchange;
            private ExchangeOnlineBson exchangeOnline;
            /// <summary>
            /// Field names inside the stored document; the factory queries use the same constants,
            /// so changing a value here changes the stored schema and stops existing documents from
            /// matching.
            /// </summary>
            internal struct Keys 
            {
                internal const string NAME = "name";
                internal const string USERTYPE = "usertype";
                internal const string PROTOCOL = "protocol";
                internal const string CREATED = "created";
                internal const string POP3 = "pop3";
                internal const string IMAP = "imap";
                internal const string EXCHANGE = "exchange";
                internal const string EXCHANGE_ONLINE = "exchange_online";
                internal const string CLIENT_ID = "client_id";
                internal const string TENANT_ID = "tenant_id";
                internal const string MAILBOX_URI = "mailbox_uri";
                internal const string EWS_URL = "ewb_url";
                internal const string HOST_NAME = "host_name";
                internal const string PORT = "port";
                internal const string USERNAME = "username";
                internal const string PASSWORD = "password";
                internal const string SSL = "ssl";
                internal const string DOMAIN = "domain";
                internal const string MIN_IMAGE_SIZE = "min_image_size";
                internal const string MAX_MAIL_SIZE = "max_mail_size";

                /// <summary>
                /// Settings read and written by the properties in the notification region below.
                /// </summary>
                internal const string PRINT_BODY = "print_body";
                internal const string NOTIFICATION = "notification";
                internal const string SEND_PIN = "send_pin";
                internal const string SECURITY_TOKEN = "security_token";

                /// <summary>
                /// The queue, enabled, anonymous_print and user fields are the ones the bulk unlink
                /// and disable methods query and update.
                /// </summary>
                internal const string QUEUE = "queue";
                internal const string ENABLED = "enabled";
                internal const string ERROR_COUNT = "error_count";
                internal const string ANONYMOUS_PRINT = "anonymous_print";
                internal const string CREATE_NEW_USER = "create_new_user";
                internal const string PIN_LENGTH = "pin_length";
                internal const string USER = "user";
                internal const string START_BALANCE = "start_balance";
                internal const string QUOTA_PAGES = "quota_pages";
                internal const string ANONYM_ACC_TYPE = "anonym_acc_type";
                internal const string AUTO_DELETE_USER = "auto_delete_user";
                internal const string AUTO_DELETE_DAYS = "auto_delete_days";
                internal const string AUTO_DELETE_HOURS = "auto_delete_hours";
                internal const string ALLOW_MOBILE_PIN_LOGIN = "allow_mobile_pin_login";
                internal const string LAST_ERROR_MESSAGE = "last_error_message";
            }

            #region Pop3Bson

            /// <summary>
            /// Edits the pop3 subdocument of its parent MailPrint; DBNestedBson is given the parent
            /// and the key, and every get and set below goes through it.
            /// </summary>
            public sealed class Pop3Bson : DBNestedBson, Core.DB.MailPrint.IPop3Setting
            {
                public Pop3Bson(MailPrint parent)
                    : base(parent, MailPrint.Keys.POP3)
                {

                }

                public string Hostname
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.HOST_NAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.HOST_NAME, value);
                    }
                }

                public int Port
                {
                    get
                    {
                        // 110, the standard unencrypted POP3 port, is the fallback passed when no
                        // port is stored.
                        return this.GetAsInt(MailPrint.Keys.PORT, 110);
                    }
                    set
                    {
                        this.SetInt(MailPrint.Keys.PORT, value);
                    }
                }

                public string Username
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.USERNAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.USERNAME, value);
                    }
                }

                /// <summary>
                /// The setter saves the result of Crypter.Encrypt, and the getter returns
                /// Crypter.Decrypt of the stored string, so the field never holds the value passed
                /// in.
                /// </summary>
                public string Password
                {
                    get
                    {
                        return new ToolBox.Misc.Crypter().Decrypt(this.GetAsString(MailPrint.Keys.PASSWORD));
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value));
                    }
                }

                public bool Ssl
                {
                    get
                    {
                        // SSL is off unless it has been set.
                        return this.GetAsBool(MailPrint.Keys.SSL, false);
                    }
                    set
                    {
                        this.SetBool(MailPrint.Keys.SSL, value);
                    }
                }


            }

            #endregion Pop3Bson

            #region ImapBson

            /// <summary>
            /// Same layout as Pop3Bson, stored under the imap key with the IMAP default port.
            /// </summary>
            public sealed class ImapBson : DBNestedBson, Core.DB.MailPrint.IImapSetting
            {
                public ImapBson(MailPrint parent)
                    : base(parent, MailPrint.Keys.IMAP)
                {

                }

                public string Hostname
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.HOST_NAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.HOST_NAME, value);
                    }
                }

                public int Port
                {
                    get
                    {
                        // 143, the standard unencrypted IMAP port, is the fallback.
                        return this.GetAsInt(MailPrint.Keys.PORT, 143);
                    }
                    set
                    {
                        this.SetInt(MailPrint.Keys.PORT, value);
                    }
                }

                public string Username
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.USERNAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.USERNAME, value);
                    }
                }

                /// <summary>
                /// Encrypted and decrypted through Crypter in the same way as the POP3 password.
                /// </summary>
                public string Password
                {
                    get
                    {
                        return new ToolBox.Misc.Crypter().Decrypt(this.GetAsString(MailPrint.Keys.PASSWORD));
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value));
                    }
                }

                public bool Ssl
                {
                    get
                    {
                        return this.GetAsBool(MailPrint.Keys.SSL, false);
                    }
                    set
                    {
                        this.SetBool(MailPrint.Keys.SSL, value);
                    }
                }
            }

            #endregion ImapBson

            #region ExchangeBson

            /// <summary>
            /// Settings under the exchange key: service URL, credentials and domain, with no port
            /// or SSL flag.
            /// </summary>
            public sealed class ExchangeBson : DBNestedBson, Core.DB.MailPrint.IExchangeSetting
            {
                public ExchangeBson(MailPrint parent)
                    : base(parent, MailPrint.Keys.EXCHANGE)
                {

                }

                public string EwsUrl
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.EWS_URL);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.EWS_URL, value);
                    }
                }

                public string Username
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.USERNAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.USERNAME, value);
                    }
                }

                /// <summary>
                /// Passes through Crypter like the other protocol passwords.
                /// </summary>
                public string Password
                {
                    get
                    {
                        return new ToolBox.Misc.Crypter().Decrypt(this.GetAsString(MailPrint.Keys.PASSWORD));
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value));
                    }
                }

                public string Domain
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.DOMAIN);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.DOMAIN, value);
                    }
                }
            }

            #endregion ExchangeBson

            #region ExchangeOnline

            /// <summary>
            /// Settings under the exchange_online key: client and tenant ids, credentials and the
            /// mailbox URI.
            /// </summary>
            public sealed class ExchangeOnlineBson : DBNestedBson, Core.DB.MailPrint.IExchangeOnlineSetting
            {
                /// <summary>
                /// Fallback mailbox URI returned by MailboxUri when none is stored.
                /// </summary>
                private const string OFFICE_365_MAILBOX_URI = @"https://outlook.office365.com/EWS/Exchange.asmx";

                public ExchangeOnlineBson(MailPrint parent)
                    : base(parent, MailPrint.Keys.EXCHANGE_ONLINE)
                {

                }

                public string ClientId
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.CLIENT_ID);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.CLIENT_ID, value);
                    }
                }

                public string TenantId
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.TENANT_ID);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.TENANT_ID, value);
                    }
                }

                public string Username
                {
                    get
                    {
                        return this.GetAsString(MailPrint.Keys.USERNAME);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.USERNAME, value);
                    }
                }

                /// <summary>
                /// Stored through Crypter.Encrypt and read through Crypter.Decrypt, as in the other
                /// protocol wrappers.
                /// </summary>
                public string Password
                {
                    get
                    {
                        return new ToolBox.Misc.Crypter().Decrypt(this.GetAsString(MailPrint.Keys.PASSWORD));
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.PASSWORD, new ToolBox.Misc.Crypter().Encrypt(value));
                    }
                }

                public string MailboxUri
                {
                    get
                    {
                        // Returns the constant above when the field is absent, so a fresh entry
                        // has a non-empty URI without any setter call.
                        return this.GetAsString(MailPrint.Keys.MAILBOX_URI, OFFICE_365_MAILBOX_URI);
                    }
                    set
                    {
                        this.SetString(MailPrint.Keys.MAILBOX_URI, value);
                    }
                }
            }

            #endregion ExchangeOnline

            /// <summary>
            /// Hands the document to DBBson with the collection name, then adds an empty
            /// subdocument for each protocol key that is missing, so the nested wrappers always
            /// find their key present. Documents loaded by the factory and those built by Create
            /// both pass through here.
            /// </summary>
            internal MailPrint(MongoDB.Bson.BsonDocument monitorBson)
                : base(monitorBson, CollectionName)
            {
                if (!this.bson.Contains(Keys.EXCHANGE))
                {
                    this.bson.Add(Keys.EXCHANGE, new MongoDB.Bson.BsonDocument());
                }
                if (!this.bson.Contains(Keys.EXCHANGE_ONLINE))
                {
                    this.bson.Add(Keys.EXCHANGE_ONLINE, new MongoDB.Bson.BsonDocument());
                }
                if (!this.bson.Contains(Keys.IMAP))
                {
                    this.bson.Add(Keys.IMAP, new MongoDB.Bson.BsonDocument());
                }
                if (!this.bson.Contains(Keys.POP3))
                {
                    this.bson.Add(Keys.POP3, new MongoDB.Bson.BsonDocument());
                }
            }

            public string Name
            {
                get
                {
                    return base.GetAsString(Keys.NAME);
                }
                set
                {
                    // Written with SetSortableString rather than SetString; Create stores
                    // name_sort next to the name, and GetAll sorts by it.
                    base.SetSortableString(MailPrint.Keys.NAME, value);
                }
            }

            public ToolBox.Misc.MailPrintUserType Type
            {
                get
                {
                    // Missing or unparsable text falls back to KNOWN_USERS, the value Create
                    // stores for every new entry.
                    return ToolBox.Misc.EnumUtil.Parse<ToolBox.Misc.MailPrintUserType>(
                        base.GetAsString(Keys.USERTYPE), ToolBox.Misc.MailPrintUserType.KNOWN_USERS);
                }
                set
                {
                    base.SetString(MailPrint.Keys.USERTYPE, value.ToString());
                }
            }

            public ToolBox.Misc.MailPrintProtocol Protocol
            {
                get
                {
                    // Falls back to POP3 when the stored text is missing or does not parse.
                    return ToolBox.Misc.EnumUtil.Parse<ToolBox.Misc.MailPrintProtocol>(
                        base.GetAsString(MailPrint.Keys.PROTOCOL), ToolBox.Misc.MailPrintProtocol.POP3);
                }
                set
                {
                    base.SetString(MailPrint.Keys.PROTOCOL, value.ToString());
                }
            }

            public int MinImageSize
            {
                get
                {
                    // Fallback is 5 * 1024 = 5120 when nothing is stored.
                    return GetAsInt(MailPrint.Keys.MIN_IMAGE_SIZE, 5 * 1024);
                }
                set
                {
                    SetInt(MailPrint.Keys.MIN_IMAGE_SIZE, value);
                }
            }

            public int MaxMailSize
            {
                get
                {
                    // Fallback is 20 * 1024 * 1024 = 20,971,520 when nothing is stored.
                    return GetAsInt(MailPrint.Keys.MAX_MAIL_SIZE, 20 * 1024 * 1024);
                }
                set
                {
                    SetInt(MailPrint.Keys.MAX_MAIL_SIZE, value);
                }
            }

            #region notification

            /// <summary>
            /// The three notification flags are all false until set.
            /// </summary>
            public bool PrintBody
            {
                get
                {
                    return GetAsBool(Keys.PRINT_BODY, false);
                }
                set
                {
                    SetBool(Keys.PRINT_BODY, value);
                }
            }

            public bool Notification
            {
                get
                {
                    return GetAsBool(Keys.NOTIFICATION, false);
                }
                set
                {
                    SetBool(Keys.NOTIFICATION, value);
                }
            }

            public bool SendPin
            {
                get
                {
                    return GetAsBool(Keys.SEND_PIN, false);
                }
                set
                {
                    SetBool(Keys.SEND_PIN, value);
                }
            }

            public string SecurityToken
            {
                get
                {
                    // No fallback is passed, so an absent token yields whatever GetAsString
                    // returns for a missing field.
                    return GetAsString(Keys.SECURITY_TOKEN);
                }
                set
                {
                    SetString(Keys.SECURITY_TOKEN, value);
                }
            }

            #endregion notification

            /// <summary>
            /// Only the wrapper is created lazily; the pop3 subdocument itself is already added by
            /// the constructor. The other three protocol properties below work the same way.
            /// </summary>
            public Core.DB.MailPrint.IPop3Setting Pop3
            {
                get
                {
                    if(this.pop3 == null)
                    {
                        this.pop3 = new Pop3Bson(this);
                    }
                    return this.pop3;
                }
            }

            public Core.DB.MailPrint.IImapSetting Imap
            {
                get
                {
                    if (this.imap == null)
                    {
                        this.imap = new ImapBson(this);
                    }
                    return this.imap;
                }
            }

            public Core.DB.MailPrint.IExchangeSetting Exchange
            {
                get
                {
                    if (this.exchange == null)
                    {
                        this.exchange = new ExchangeBson(this);
                    }
                    return this.exchange;
                }
            }

            public Core.DB.MailPrint.IExchangeOnlineSetting ExchangeOnline
            {
                get
                {
                    if (this.exchangeOnline == null)
                    {
                        this.exchangeOnline = new ExchangeOnlineBson(this);
                    }
                    return this.exchangeOnline;
                }
            }

            public Core.DB.OID QueueId
            {
                get
                {
                    return this.GetAsOID(Keys.QUEUE);
                }
                set
                {
                    this.SetOID(Keys.QUEUE, value);
                    // Also stores the queue's name under queue_hrn via QueueFactory; if that
                    // lookup returns null, reading Name throws after the OID has already been set.
                    this.SetString(Keys.QUEUE + "_hrn", Core.DB.DataBase.QueueFactory.FindByOID(value).Name);
                }
            }

            public bool Enabled
            {
                get
                {
                    // Reads as true when the field is missing, but DeleteUserIds and
                    // DeleteQueueIds only disable entries whose enabled field is stored as true.
                    return this.GetAsBool(Keys.ENABLED, true);
                }
                set
                {
                    this.SetBool(Keys.ENABLED, value);
                }
            }

            public int ErrorCount
            {
                get
                {
                    // Reads as 0 when no count is stored.
                    return this.GetAsInt(Keys.ERROR_COUNT, 0);
                }
                set
                {
                    this.SetInt(Keys.ERROR_COUNT, value);
                }
            }

            public System.DateTime Created
            {
                get
                {
                    // Read-only here; the value comes from the created field that Create writes.
                    return this.GetAsDateTime(MailPrint.Keys.CREATED);
                }
            }

            public bool UseExistingUser
            {
                get
                {
                    // Backed by the anonymous_print field, which DeleteUserIds clears on every
                    // entry linked to a removed user and also uses to choose entries to disable.
                    return this.GetAsBool(Keys.ANONYMOUS_PRINT, false);
                }
                set
                {
                    this.SetBool(Keys.ANONYMOUS_PRINT, value);
                }
            }

            public bool CreateNewUser
            {
                get
                {
                    return this.GetAsBool(Keys.CREATE_NEW_USER, false);
                }
                set
                {
                    this.SetBool(Keys.CREATE_NEW_USER, value);
                }
            }

            public int PinLength
            {
                get
                {
                    // Fallback PIN length is 4.
                    return this.GetAsInt(Keys.PIN_LENGTH, 4);
                }
                set
                {
                    this.SetInt(Keys.PIN_LENGTH, value);
                }
            }

            public Core.DB.OID UserID
            {
                get
                {
                    return this.GetAsOID(Keys.USER);
                }
                set
                {
                    this.SetOID(Keys.USER, value);
                    // Stores the user's name under user_hrn via UserFactory; a null lookup result
                    // throws here after the OID is already set.
                    this.SetString(Keys.USER + "_hrn", Core.DB.DataBase.UserFactory.FindByOID(value).Name);
                }
            }

            public int StartBalance
            {
                get
                {
                    // Fallback start balance is 500; QuotaPages below falls back to 10.
                    return this.GetAsInt(Keys.START_BALANCE, 500);
                }
                set
                {
                    this.SetInt(Keys.START_BALANCE, value);
                }
            }

            public int QuotaPages
            {
                get
                {
                    return this.GetAsInt(Keys.QUOTA_PAGES, 10);
                }
                set
                {
                    this.SetInt(Keys.QUOTA_PAGES, value);
                }
            }


            /// <summary>
            /// Kept as a plain string, not as the UserAccType enum, so any text can be stored.
            /// </summary>
            public string AnonymUserAccType
            {
                get
                {
                    // If no value is stored, the name of UserAccType.Balance is returned as a
                    // string.
                    return this.GetAsString(Keys.ANONYM_ACC_TYPE, ToolBox.Misc.UserAccType.Balance.ToString());
                }
                set
                {
                    this.SetString(Keys.ANONYM_ACC_TYPE, value);
                }
            }

            public bool AutoDeleteUser
            {
                get
                {
                    // Auto-delete is off by default; with no stored span, AutoDeleteDays gives 1
                    // and AutoDeleteHours gives 0.
                    return this.GetAsBool(Keys.AUTO_DELETE_USER, false);
                }
                set
                {
                    this.SetBool(Keys.AUTO_DELETE_USER, value);
                }
            }

            public int AutoDeleteDays
            {
                get
                {
                    return this.GetAsInt(Keys.AUTO_DELETE_DAYS, 1);
                }
                set
                {
                    this.SetInt(Keys.AUTO_DELETE_DAYS, value);
                }
            }

            public int AutoDeleteHours
            {
                get
                {
                    return this.GetAsInt(Keys.AUTO_DELETE_HOURS, 0);
                }
                set
                {
                    this.SetInt(Keys.AUTO_DELETE_HOURS, value);
                }
            }

            public bool AllowMobilePinLogin
            {
                get
                {
                    // Off unless set.
                    return this.GetAsBool(Keys.ALLOW_MOBILE_PIN_LOGIN, false);
                }
                set
                {
                    this.SetBool(Keys.ALLOW_MOBILE_PIN_LOGIN, value);
                }
            }

            public string LastErrorMessage
            {
                get
                {
                    // Returns "-" when no error message has been recorded.
                    return GetAsString(Keys.LAST_ERROR_MESSAGE, "-");
                }
                set
                {
                    SetString(Keys.LAST_ERROR_MESSAGE, value);
                }
            }
        }

        #endregion MailPrint
    }
}
