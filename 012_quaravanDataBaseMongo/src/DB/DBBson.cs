/*
 * Wraps one MongoDB document held in memory and gives subclasses typed getters and change-tracking
 * setters for its fields. Getters read only the in-memory BsonDocument and fall back to a default
 * when a key is missing or holds another BSON type. Each setter first changes the in-memory copy
 * and then sends a single-field update to the collection, matched by the record's _id. The two
 * nested classes wrap a subdocument or one array element of a parent wrapper and have no _id of
 * their own, so they pass every write up to the parent with a dotted path until it reaches a
 * top-level wrapper.
 */
namespace quaravan.DataBase.Mongo.DB {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;
    using log = quaravan.DataBase.Mongo.Log;

    /// <summary>
    /// Base for record wrappers: subclasses read fields through the GetAs methods and write them
    /// through the Set methods, so the stored record stays in step with the in-memory copy.
    /// </summary>
    internal abstract class DBBson {
        internal const string _ID = "_id";
        /// <summary>
        /// Suffix of the lower-cased shadow field written by SetSortableString, e.g. key "Name"
        /// also gets "Name_sort".
        /// </summary>
        internal const string SortSuffix = "_sort";
        internal const string HrnSuffix = "_hrn";
        /// <summary>
        /// In-memory copy that every getter reads; setters change it before writing to the
        /// database, and a failed update replaces it with a fresh read of the record.
        /// </summary>
        protected BsonDocument bson;
        /// <summary>
        /// Name of the collection each write opens; nested wrappers take it from their parent.
        /// </summary>
        private string collectionName;
        /// <summary>
        /// Holds the given document object itself, so changes made through this wrapper change that
        /// object.
        /// </summary>
        internal DBBson(BsonDocument doc, string collectionName) {
            this.bson = doc;
            this.collectionName = collectionName;
        }

        /// <summary>
        /// Reads _id as an ObjectId, so the document must carry an ObjectId _id; both nested
        /// classes override this to throw.
        /// </summary>
        public virtual Core.DB.OID Oid { get { return new BOID(this.bson[DBBson._ID].AsObjectId); } }

        /// <summary>
        /// Every getter follows one pattern: only a stored value of the matching BSON type is
        /// returned, and anything else gives the fallback; a stored string "12" gives "" here but 0
        /// from GetAsInt, never 12.
        /// </summary>
        protected string GetAsString(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsString)
                return string.Empty;
            return this.bson[key].AsString;
        }
        protected string GetAsString(string key, string defaultValue) {
            if (!this.bson.Contains(key) || !this.bson[key].IsString)
                return defaultValue;
            return this.bson[key].AsString;
        }

        /// <summary>
        /// Any numeric BSON type, such as a stored double or long, passes IsNumeric and is
        /// converted by ToInt32 rather than rejected.
        /// </summary>
        protected int GetAsInt(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsNumeric)
                return 0;
            return this.bson[key].ToInt32();
        }
        /// <param name="defaultValue">default value</param> 
        protected int GetAsInt(string key, int defaultValue) {
            if (!this.bson.Contains(key) || !this.bson[key].IsNumeric)
                return defaultValue;
            return this.bson[key].ToInt32();
        }
        protected int? GetAsNullableInt(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsNumeric)
                return null;
            return this.bson[key].ToInt32();
        }

        protected long GetAsLong(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsNumeric)
                return 0;
            return this.bson[key].ToInt64();
        }
        /// <param name="defaultValue">default value</param>
        protected long GetAsLong(string key, int defaultValue) {
            if (!this.bson.Contains(key) || !this.bson[key].IsNumeric)
                return defaultValue;
            return this.bson[key].ToInt64();
        }
        /// <summary>
        /// Null when the key is missing or not numeric, otherwise the value widened to long.
        /// </summary>
        protected long? GetAsNullableLong(string key) {
            long? value = (!this.bson.Contains(key) || !this.bson[key].IsNumeric) ? (long?)null : (long?)this.bson[key].ToInt64();
            return value == null ? null : (long?)value;
        }

        protected bool GetAsBool(string key, bool defaultValue = false) {
            if (!this.bson.Contains(key) || !this.bson[key].IsBoolean)
                return defaultValue;
            return this.bson[key].AsBoolean;
        }
        protected bool? GetAsNullableBool(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsBoolean)
                return null;
            return this.bson[key].AsNullableBoolean;
        }

        /// <summary>
        /// A stored BSON date is returned converted to local time; a missing or invalid value gives
        /// DateTime.MinValue, which callers can test to detect absence.
        /// </summary>
        protected DateTime GetAsDateTime(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsValidDateTime)
                return DateTime.MinValue;
            return this.bson[key].ToLocalTime();
        }
        protected DateTime GetAsDateTime(string key, DateTime defaultValue) {
            if (!this.bson.Contains(key) || !this.bson[key].IsValidDateTime)
                return defaultValue;
            return this.bson[key].ToLocalTime();
        }
        protected DateTime? GetAsNullableDateTime(string key) {
            if (!this.bson.Contains(key) || !this.bson[key].IsValidDateTime)
                return null;
            return this.bson[key].ToLocalTime();
        }

        /// <summary>
        /// Missing or non-ObjectId values give the BOID.Null object rather than a C# null.
        /// </summary>
        protected Core.DB.OID GetAsOID(string name) {
            if (!this.bson.Contains(name) || !this.bson[name].IsObjectId)
                return BOID.Null;
            Core.DB.OID oid = new BOID(this.bson[name].AsObjectId);
            return oid;
        }
        /// <param name="defaultValue">value returned when key is not present or is empty</param>
        protected Core.DB.OID GetAsOID(string name, Core.DB.OID defaultValue) {
            if (!this.bson.Contains(name) || !this.bson[name].IsObjectId)
                return defaultValue;
            Core.DB.OID oid = new BOID(this.bson[name].AsObjectId);
            return oid;
        }
        /// <summary>
        /// Keeps only string elements, e.g. ["a", 1, "b"] gives ["a", "b"]; a missing key or a
        /// non-array gives an empty list.
        /// </summary>
        protected List<string> GetListOfStrings(string name) {
            List<string> ret = new List<string>();
            if (this.bson.Contains(name) && this.bson[name].IsBsonArray)
                this.bson[name].AsBsonArray.ToList().ForEach(bsonValue => { if (bsonValue.IsString) ret.Add(bsonValue.AsString); });
            return ret;
        }
        /// <summary>
        /// Each array element goes through fx, and results equal to null are then dropped; for a
        /// non-nullable value type T nothing is dropped.
        /// </summary>
        protected List<T> GetList<T>(string name, Func<BsonValue, T> fx) {
            var ret = new List<T>();
            if (this.bson.Contains(name) && this.bson[name].IsBsonArray)
                this.bson[name].AsBsonArray.ToList().ForEach(value => { ret.Add(fx(value)); });
            ret.RemoveAll(value => value == null);
            return ret;
        }
        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="fx">The index</param>
        protected List<T> GetList<T>(string name, Func<int, T> fx) {
            var ret = new List<T>();
            if (this.bson.Contains(name) && this.bson[name].IsBsonArray) {
                var index = 0;
                this.bson[name].AsBsonArray.ToList().ForEach(value => { ret.Add(fx(index++)); });
            }
            ret.RemoveAll(value => value == null);
            return ret;
        }

        /// <summary>
        /// Stores BSON null instead of removing the field, so the key stays present and the getters
        /// return their fallback for it.
        /// </summary>
        protected virtual void RemoveValue(string key) {
            this.bson[key] = BsonNull.Value;
            UpdateElement(key, BsonNull.Value);
        }

        /// <summary>
        /// A null string is stored as the empty string both locally and in the database.
        /// </summary>
        protected virtual void SetString(string key, string value) {
            value = value ?? string.Empty;
            this.bson[key] = value;
            UpdateElement(key, value);
        }
        /// <summary>
        /// Writes the value and its lower-cased copy as two separate updates, e.g. "Alice" gives
        /// key = "Alice" and key_sort = "alice"; ToLower uses the current culture.
        /// </summary>
        protected virtual void SetSortableString(string key, string value) {
            value = value ?? string.Empty;
            this.bson[key] = value;
            this.bson[key + SortSuffix] = value.ToLower();
            UpdateElement(key, value);
            UpdateElement(key + SortSuffix, value.ToLower());
        }

        protected virtual void SetInt(string key, int value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }
        protected virtual void SetNullableInt(string key, int? value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }

        protected virtual void SetLong(string key, long value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }
        protected virtual void SetNullableLong(string key, long? value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }

        protected virtual void SetBool(string key, bool value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }
        protected virtual void SetNullableBool(string key, bool? value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }

        protected virtual void SetDateTime(string key, DateTime value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }
        protected virtual void SetNullableDateTime(string key, DateTime? value) {
            this.bson[key] = value;
            UpdateElement(key, value);
        }

        /// <summary>
        /// A null OID is stored as BOID.Null, converted by ToBoid like any other value.
        /// </summary>
        protected virtual void SetOID(string key, Core.DB.OID value) {
            var oid = (value == null ? BOID.Null : value).ToBoid();
            this.bson[key] = oid;
            UpdateElement(key, oid);
        }

        /// <summary>
        /// Opens a new client, sets one field with $set on the record whose _id matches, and waits
        /// for acknowledgement. Only a result that is not Ok counts as failure: it is logged and
        /// the in-memory document is reloaded, which drops local changes the database did not take.
        /// </summary>
        protected virtual void UpdateElement(string key, BsonValue value) {
            var collection = new MongoDbClient().GetDatabase(null).GetCollection(this.collectionName);
            var writeConcernResult = collection.Update(Query.EQ(DBBson._ID, this.Oid.ToBoid()), Update.Set(key, value), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok) {
                log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                this.bson = collection.FindOneAs<BsonDocument>(Query.EQ(DBBson._ID, this.Oid.ToBoid()));
            }
        }
        /// <summary>
        /// Appends value to the array at key with $push; the in-memory document is not changed, so
        /// the new element appears locally only after a reload.
        /// </summary>
        protected virtual void PushElement(string key, BsonValue value) {
            var collection = new MongoDbClient().GetDatabase(null).GetCollection(this.collectionName);
            var writeConcernResult = collection.Update(Query.EQ(DBBson._ID, this.Oid.ToBoid()), Update.Push(key, value), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok) {
                log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                this.bson = collection.FindOneAs<BsonDocument>(Query.EQ(DBBson._ID, this.Oid.ToBoid()));
            }
        }
        /// <summary>
        /// Removes every element equal to value from the array at key with $pull; as with
        /// PushElement, the in-memory copy is left as it was.
        /// </summary>
        protected virtual void PullElement(string key, BsonValue value) {
            var collection = new MongoDbClient().GetDatabase(null).GetCollection(this.collectionName);
            var writeConcernResult = collection.Update(Query.EQ(DBBson._ID, this.Oid.ToBoid()), Update.Pull(key, value), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok) {
                log.Logger.General().Error(null, "Error: " + writeConcernResult.ErrorMessage);
                this.bson = collection.FindOneAs<BsonDocument>(Query.EQ(DBBson._ID, this.Oid.ToBoid()));
            }
        }

        /// <summary>
        /// Wraps the subdocument stored under bsonKey in the parent and writes to the database
        /// through the parent with the path prefixed by "bsonKey.", so nesting can go several
        /// levels deep.
        /// </summary>
        public abstract class DBNestedBson : DBBson {
            protected DBBson parent;
            private string bsonKey = string.Empty;
            /// <summary>
            /// When the key holds a document, the parent's own subdocument object is wrapped and
            /// local writes also show up in the parent's copy; otherwise a new empty document is
            /// wrapped, which the parent does not hold.
            /// </summary>
            public DBNestedBson(DBBson parent, string bsonKey)
                : base((parent.bson.Contains(bsonKey) && parent.bson[bsonKey].IsBsonDocument ? parent.bson[bsonKey].AsBsonDocument : new BsonDocument()), parent.collectionName) {
                this.parent = parent;
                this.bsonKey = bsonKey;
            }

            /// <summary>
            /// A subdocument has no _id, so the writes below go to the parent rather than through
            /// the base UpdateElement, which would read this property.
            /// </summary>
            public override Core.DB.OID Oid { get { throw new Exception("'_id' is not present in nested bson"); } }

            /// <summary>
            /// Sets BSON null at the dotted path, e.g. bsonKey "address" and key "city" give
            /// "address.city".
            /// </summary>
            protected override void RemoveValue(string key) {
                this.bson[key] = BsonNull.Value;
                this.parent.UpdateElement(this.bsonKey + "." + key, BsonNull.Value);
            }

            protected override void SetString(string key, string value) {
                value = value ?? string.Empty;
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }
            /// <summary>
            /// Sends two updates, e.g. "address.city" and "address.city_sort".
            /// </summary>
            protected override void SetSortableString(string key, string value) {
                value = value ?? string.Empty;
                this.bson[key] = value;
                this.bson[key + SortSuffix] = value.ToLower();
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
                this.parent.UpdateElement(this.bsonKey + "." + key + SortSuffix, value.ToLower());
            }

            protected override void SetInt(string key, int value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }
            protected override void SetNullableInt(string key, int? value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }

            protected override void SetBool(string key, bool value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }
            protected override void SetNullableBool(string key, bool? value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }

            protected override void SetDateTime(string key, DateTime value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.bsonKey + "." + key, value);
            }

            /// <summary>
            /// Sends the converted value just stored locally, so the database and the in-memory
            /// copy hold the same ObjectId.
            /// </summary>
            protected override void SetOID(string key, Core.DB.OID value) {
                var oid = (value == null ? BOID.Null : value).ToBoid();
                this.bson[key] = oid;
                this.parent.UpdateElement(this.bsonKey + "." + key, this.bson[key]);
            }

            /// <summary>
            /// Setters this class does not override, such as SetLong, SetNullableLong and
            /// SetNullableDateTime, call this method from the base class and so also reach the
            /// parent; two levels "a" and "b" with key "c" give "a.b.c".
            /// </summary>
            protected override void UpdateElement(string key, BsonValue value) { this.parent.UpdateElement(this.bsonKey + "." + key, value); }
            /// <summary>
            /// Prefixes the path so the $push reaches the array inside the subdocument.
            /// </summary>
            protected override void PushElement(string key, BsonValue value) { this.parent.PushElement(this.bsonKey + "." + key, value); }
            protected override void PullElement(string key, BsonValue value) { this.parent.PullElement(this.bsonKey + "." + key, value); }
        }

        /// <summary>
        /// Wraps the document at one index of the parent's array and writes through the parent with
        /// the path "arrKey.position.key", e.g. "items.2.name".
        /// </summary>
        public abstract class DBNestedInArrayBson : DBBson {
            private DBBson parent;
            /// <summary>
            /// Fixed when the wrapper is made, so each write goes to whatever element sits at this
            /// index at the time of the write.
            /// </summary>
            private int position;
            private string arrKey = string.Empty;
            /// <summary>
            /// Unlike DBNestedBson there is no empty-document fallback: the array must exist and
            /// the index must point to a document, or construction throws.
            /// </summary>
            public DBNestedInArrayBson(DBBson parent, string arrKey, int position)
                : base(parent.bson[arrKey].AsBsonArray[position].AsBsonDocument, parent.collectionName) {
                this.parent = parent;
                this.arrKey = arrKey;
                this.position = position;
            }

            public override Core.DB.OID Oid { get { throw new Exception("'_id' is not present in nested bson"); } }

            /// <summary>
            /// Nulls the field inside the array element, e.g. "items.2.note".
            /// </summary>
            protected override void RemoveValue(string key) {
                this.bson[key] = BsonNull.Value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, BsonNull.Value);
            }

            protected override void SetString(string key, string value) {
                value = value ?? string.Empty;
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }
            /// <summary>
            /// Updates the field and its lower-cased copy at "arrKey.position.key" and
            /// "arrKey.position.key_sort".
            /// </summary>
            protected override void SetSortableString(string key, string value) {
                value = value ?? string.Empty;
                this.bson[key] = value;
                this.bson[key + SortSuffix] = value.ToLower();
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key + SortSuffix, value.ToLower());
            }

            protected override void SetInt(string key, int value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }
            protected override void SetNullableInt(string key, int? value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }

            protected override void SetBool(string key, bool value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }
            protected override void SetNullableBool(string key, bool? value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }

            protected override void SetDateTime(string key, DateTime value) {
                this.bson[key] = value;
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value);
            }

            /// <summary>
            /// Like the other SetOID overrides, a null value is replaced by BOID.Null here.
            /// </summary>
            protected override void SetOID(string key, Core.DB.OID value) {
                this.bson[key] = (value == null ? BOID.Null : value).ToBoid();
                this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, this.bson[key]);
            }

            /// <summary>
            /// Catches the setters not overridden here and any subclass call, adding the array name
            /// and index before passing the update to the parent.
            /// </summary>
            protected override void UpdateElement(string key, BsonValue value) { this.parent.UpdateElement(this.arrKey + "." + this.position.ToString() + "." + key, value); }
            /// <summary>
            /// The path ends in an array field of the element, e.g. "items.2.tags", so the value is
            /// appended to that inner array.
            /// </summary>
            protected override void PushElement(string key, BsonValue value) { this.parent.PushElement(this.arrKey + "." + this.position.ToString() + "." + key, value); }
            protected override void PullElement(string key, BsonValue value) { this.parent.PullElement(this.arrKey + "." + this.position.ToString() + "." + key, value); }
        }
    }

}
