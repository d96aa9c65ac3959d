/*
 * Stores and queries card profiles as BSON documents in the "card_profile" collection, and hands
 * them out as ICardProfile wrappers over those documents. Every factory method opens the database
 * through a fresh MongoDbClient, runs one query, update or insert, and wraps any document it finds
 * in the nested CardProfile class. Reads and writes on a profile then go through the DBBson base
 * of that wrapper, keyed by the field names Create writes. A single default profile is kept by
 * having SetDefaultFlag clear every stored flag before it sets its own. Card numbers are prepared
 * by a CardNumberConverter built on the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Has no fields of its own, so each call reaches the database on its own and no state is
    /// shared between calls.
    /// </summary>
    public sealed class CardProfileFactory : ICardProfileFactory
    {
        private static readonly string CollectionName = "card_profile";

        /// <summary>
        /// Shared lookup for the Find methods: returns the first document the query matches,
        /// wrapped as a CardProfile, or null when nothing matches.
        /// </summary>
        private ICardProfile FindOne(IMongoQuery query)
        {
            BsonDocument card = new MongoDbClient().GetDatabase(null).GetCollection(CardProfileFactory.CollectionName).FindOneAs<BsonDocument>(query);
            return card != (BsonDocument)null ? (ICardProfile)new CardProfileFactory.CardProfile(card) : (ICardProfile)null;
        }

        /// <summary>
        /// Find card profile by its unique identifier
        /// </summary>
        /// <param name="oid">card profile oid to search for</param>
        /// <returns><see cref="ICardProfile"/> whose oid's value is <paramref name="oid"/></returns>
        public ICardProfile FindByOID(OID oid)
        {
            // A null or empty OID returns null without querying; otherwise the OID is matched
            // against the document's _id.
            return oid == null || oid.IsNull ? (ICardProfile)null : this.FindOne(Query.EQ("_id", (BsonValue)oid.ToBoid()));
        }

        /// <summary>
        /// Find card profile by its name
        /// </summary>
        /// <param name="name">card profile name</param>
        /// <param name="ignoreCase">true if search should be case insensitive</param>
        /// <returns><see cref="ICardProfile"/> whose name is <paramref name="name"/></returns>
        public ICardProfile FindByName(string name, bool ignoreCase)
        {
            // For a case-insensitive search the name is regex-escaped and anchored at both ends,
            // so only the whole name matches, never a part of it; for example "A.B" becomes the
            // pattern ^A\.B$ with option i, which matches "a.b" but not "aXb" or "A.Bc". A null
            // name gives ^$, which matches only an empty name. Without ignoreCase the match is
            // exact.
            return this.FindOne(ignoreCase ? Query.EQ("name", (BsonValue)new BsonRegularExpression("^" + Regex.Escape(name ?? string.Empty) + "$", "i")) : Query.EQ("name", (BsonValue)name));
        }

        /// <summary>
        /// Find card profile marked as default
        /// </summary>
        /// <returns><see cref="ICardProfile"/> whose flag "default profile" is true</returns>
        public ICardProfile FindDefault()
        {
            // If more than one document has the flag set, FindOne returns just one of them.
            return this.FindOne(Query.EQ("defaultprofile", (BsonValue)true));
        }

        /// <summary>
        /// Get all exsiting card profiles
        /// </summary>
        /// <returns>all existing card profiles as a <see cref="List"/> of <see cref="ICardProfile"/></returns>
        public List<ICardProfile> GetAll()
        {
            // Builds the full list in memory, one wrapper per stored document.
            List<ICardProfile> candidateList = new List<ICardProfile>();
            MongoCursor<BsonDocument> mongoCursor = new MongoDbClient().GetDatabase(null).GetCollection(CardProfileFactory.CollectionName).FindAllAs<BsonDocument>();
            // Sorts first by name_sort, the lowercased copy of the name that Create writes, so
            // names that differ only in case sort together; name breaks ties and orders documents
            // that have no name_sort.
            mongoCursor.SetSortOrder((IMongoSortBy)SortBy.Ascending(new string[2]
            {
        "name_sort",
        "name"
            }));
            foreach (BsonDocument cardBson in (IEnumerable<BsonDocument>)mongoCursor)
                candidateList.Add((ICardProfile)new CardProfileFactory.CardProfile(cardBson));
            return candidateList;
        }

        /// <summary>
        /// Create new card profile
        /// </summary>
        /// <param name="name">name of the new card profile</param>
        /// <returns>new <see cref="ICardProfile"/></returns>
        public ICardProfile Create(string name)
        {
            // Null or "" is rejected before any database access.
            if (string.IsNullOrEmpty(name))
                throw new Exception("empty name for card profile is not allowed");
            MongoDatabase database = new MongoDbClient().GetDatabase(null);
            // RequestStart keeps the lookup and the insert below on one connection request.
            using (database.RequestStart())
            {
                MongoCollection cardProfileCollection = database.GetCollection(CardProfileFactory.CollectionName);
                // The lookup is exact and case-sensitive, so "Visa" and "visa" can both be created
                // as separate profiles.
                BsonDocument profileBson = cardProfileCollection.FindOneAs<BsonDocument>(Query.EQ("name", (BsonValue)name));
                // If a profile with this name already exists it is returned as it is, with no
                // error and nothing inserted, so calling Create twice with one name yields the
                // same stored profile.
                if (profileBson == null)
                {
                    BsonDocument newProfileBson = new BsonDocument();
                    newProfileBson.Add("name", (BsonValue)name);
                    // Lowercased copy used only as the primary sort key in GetAll.
                    newProfileBson.Add("name_sort", (BsonValue)name.ToLower());
                    newProfileBson.Add("skip_front", (BsonValue)0);
                    newProfileBson.Add("skip_rear", (BsonValue)0);
                    // Eight matches the fallback that the DataLength getter passes when the field
                    // is missing.
                    newProfileBson.Add("data_length", (BsonValue)8);
                    newProfileBson.Add("reverse", (BsonValue)false);
                    string converterKey = "converter";
                    CardProfileConvertType convertType = CardProfileConvertType.None;
                    // Converter and formatter are stored as enum names, which is the form the
                    // getters parse back with None as the fallback.
                    string convertTypeName = convertType.ToString();
                    newProfileBson.Add(converterKey, (BsonValue)convertTypeName);
                    string formaterKey = "formater";
                    CardProfileFormatType cardProfileFormatType = CardProfileFormatType.None;
                    string formatTypeName = cardProfileFormatType.ToString();
                    newProfileBson.Add(formaterKey, (BsonValue)formatTypeName);
                    newProfileBson.Add("created", (BsonValue)DateTime.Now);
                    newProfileBson.Add("defaultprofile", (BsonValue)false);
                    profileBson = newProfileBson;
                    // The insert waits for the server's acknowledgement; a result that is not Ok
                    // is logged and thrown as a MongoException.
                    WriteConcernResult writeConcernResult = cardProfileCollection.Insert<BsonDocument>(profileBson, WriteConcern.Acknowledged);
                    if (!writeConcernResult.Ok)
                    {
                        Logger.General(nameof(Create)).Error((string)null, "Error: " + writeConcernResult.ErrorMessage);
                        throw new MongoException(writeConcernResult.ErrorMessage);
                    }
                }
                // Returns a wrapper over either the existing document or the one just inserted.
                return (ICardProfile)new CardProfileFactory.CardProfile(profileBson);
            }
        }

        /// <summary>
        /// delete the card profile with given identifier from the db
        /// </summary>
        /// <param name="oids">oid's identify card profiles</param>
        public long Delete(List<OID> oids)
        {
            // Names are gathered only so the log entry can list what was removed.
            List<string> profileNames = new List<string>();
            MongoCollection collection = new MongoDbClient().GetDatabase(null).GetCollection(CardProfileFactory.CollectionName);
            // The OIDs are placed in a BsonArray for an $in match on _id, and only the name field
            // is fetched.
            foreach (BsonDocument profileBson in collection.FindAs<BsonDocument>(Query.In("_id", (IEnumerable<BsonValue>)new BsonArray((IEnumerable)oids))).SetFields((IMongoFields)Fields.Include(new string[1] { "name" })))
            {
                if (profileBson.Contains("name"))
                    profileNames.Add(profileBson["name"].AsString);
            }
            // The remove reuses the same $in filter as the name lookup above.
            WriteConcernResult writeConcernResult = collection.Remove(Query.In("_id", (IEnumerable<BsonValue>)new BsonArray((IEnumerable)oids)), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Logger.General(nameof(Delete)).Error((string)null, "Error: " + writeConcernResult.ErrorMessage);
                throw new MongoException(writeConcernResult.ErrorMessage);
            }
            string joinedNames = string.Join("', '", profileNames.ToArray());
            // The count logged is the number of OIDs asked for, while the return value is what the
            // server reports as removed; with three OIDs of which two exist, the log says 3 and
            // the method returns 2.
            Logger.General(nameof(Delete)).Info((string)null, string.Format("{0} card profile deleted: '{1}'", (object)oids.Count, (object)joinedNames));
            return writeConcernResult.DocumentsAffected;
        }

        /// <summary>
        /// Sets defaultprofile to false on every document where it is true, in one multi-document
        /// update.
        /// </summary>
        internal static void ResetAllDefaultProfileFlags()
        {
            MongoCollection<BsonDocument> collection = new MongoDbClient().GetDatabase(null).GetCollection(CardProfileFactory.CollectionName);
            QueryDocument query = new QueryDocument();
            query.Add("defaultprofile", (BsonValue)true);
            UpdateDocument update = new UpdateDocument();
            update.Add("$set", new BsonDocument("defaultprofile", (BsonValue)false));
            collection.Update((IMongoQuery)query, (IMongoUpdate)update, UpdateFlags.Multi);
        }

        /// <summary>
        /// The ipOrSerial argument is not used; the card is only uppercased, so "ab12" becomes
        /// "AB12". A null card throws a NullReferenceException.
        /// </summary>
        public string PrepareDefaultCardID(string ipOrSerial, string card)
        {
            card = card.ToUpper();
            return card;
        }

        /// <summary>
        /// Wraps one card profile document; the base class is given the collection name along with
        /// the document.
        /// </summary>
        private sealed class CardProfile : DBBson, ICardProfile
        {
            internal CardProfile(BsonDocument cardBson)
              : base(cardBson, CardProfileFactory.CollectionName)
            {
            }

            public string Name
            {
                get
                {
                    return this.GetAsString("name");
                }
                set
                {
                    // Goes through SetSortableString rather than SetString, unlike the other
                    // string fields here.
                    this.SetSortableString("name", value);
                }
            }

            public int SkipFront
            {
                get
                {
                    return this.GetAsInt("skip_front");
                }
                set
                {
                    this.SetInt("skip_front", value);
                }
            }

            public int SkipRear
            {
                get
                {
                    return this.GetAsInt("skip_rear");
                }
                set
                {
                    this.SetInt("skip_rear", value);
                }
            }

            public int DataLength
            {
                get
                {
                    // Eight is passed as the fallback for a document without data_length.
                    return this.GetAsInt("data_length", 8);
                }
                set
                {
                    this.SetInt("data_length", value);
                }
            }

            public bool Reverse
            {
                get
                {
                    return this.GetAsBool("reverse", false);
                }
                set
                {
                    this.SetBool("reverse", value);
                }
            }

            public CardProfileConvertType Converter
            {
                get
                {
                    // A missing or unparsable stored value falls back to None.
                    return EnumUtil.Parse<CardProfileConvertType>(this.GetAsString("converter"), CardProfileConvertType.None);
                }
                set
                {
                    this.SetString("converter", value.ToString());
                }
            }

            public CardProfileFormatType Formater
            {
                get
                {
                    return EnumUtil.Parse<CardProfileFormatType>(this.GetAsString("formater"), CardProfileFormatType.None);
                }
                set
                {
                    this.SetString("formater", value.ToString());
                }
            }

            /// <summary>
            /// Read-only here; the flag is changed through SetDefaultFlag so the reset of the other
            /// profiles also happens.
            /// </summary>
            public bool DefaultProfile
            {
                get
                {
                    return this.GetAsBool("defaultprofile", false);
                }
            }

            public DateTime Created
            {
                get
                {
                    return this.GetAsDateTime("created");
                }
            }

            /// <summary>
            /// Mark a card profile as a default one or remove mark
            /// </summary>
            /// <param name="asNewDefault">true of false</param>
            public void SetDefaultFlag(bool asNewDefault)
            {
                // Clearing every stored flag first and only then setting this one leaves this
                // profile as the sole default; the other order would let the multi-update clear
                // this profile's flag again. Passing false clears only this profile.
                if (asNewDefault)
                    CardProfileFactory.ResetAllDefaultProfileFlags();
                this.SetBool("defaultprofile", asNewDefault);
            }

            /// <summary>
            /// prepare a given <paramref name="card"/>ID
            /// </summary>
            /// <param name="ipOrSerial">IP or serial number of the terminal</param>
            /// <param name="card">card number</param>
            /// <returns>prepared card number</returns>
            public string PrepareCardID(string ipOrSerial, string card)
            {
                // Builds a new converter on this profile for each call, so it uses the profile's
                // current settings.
                return new CardNumberConverter((ICardProfile)this).PrepareCardID(ipOrSerial, card);
            }

            /// <summary>
            /// Collects the field names that the properties above use as string literals.
            /// </summary>
            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string SKIP_FRONT = "skip_front";
                internal const string SKIP_REAR = "skip_rear";
                internal const string DATA_LENGTH = "data_length";
                internal const string REVERSE = "reverse";
                internal const string CONVERTER = "converter";
                internal const string FORMATER = "formater";
                internal const string DEFAULTPROFILE = "defaultprofile";
                internal const string CREATED = "created";
            }
        }
    }
}
