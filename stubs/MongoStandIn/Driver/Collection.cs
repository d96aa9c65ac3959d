// Stand-in for the legacy MongoDB C# client API: collections, cursors, write results, bulk updates and the
// exceptions, with the 1.x meanings the product relies on. Every operation is one command to the stand-in server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    [Flags]
    public enum UpdateFlags { None = 0, Upsert = 1, Multi = 2 }

    public class WriteConcern
    {
        private WriteConcern(int w) { W = w; }
        public int W { get; private set; }
        public static WriteConcern Acknowledged { get { return new WriteConcern(1); } }
        public static WriteConcern W1 { get { return new WriteConcern(1); } }
    }

    /// <summary>The answer to an acknowledged write (1.x: the getLastError reply).</summary>
    public class WriteConcernResult
    {
        internal WriteConcernResult(BsonDocument response, long documentsAffected)
        {
            Response = response;
            DocumentsAffected = documentsAffected;
        }
        public BsonDocument Response { get; private set; }
        public bool Ok { get { return Response.GetValue("ok", 0).ToBoolean(); } }
        public string ErrorMessage { get { return Response.Contains("errmsg") ? Response["errmsg"].ToString() : null; } }
        public long DocumentsAffected { get; private set; }
        public bool UpdatedExisting { get { return Response.GetValue("nMatched", 0).ToInt64() > 0; } }
    }

    public class AggregateArgs
    {
        public IEnumerable<BsonDocument> Pipeline { get; set; }
    }

    public class GetIndexesResult
    {
        private readonly List<BsonDocument> indexes;
        internal GetIndexesResult(List<BsonDocument> indexes) { this.indexes = indexes; }
        public int Count { get { return indexes.Count; } }
    }

    public class MongoException : Exception
    {
        public MongoException(string message) : base(message) { }
        public MongoException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MongoConnectionException : MongoException
    {
        public MongoConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MongoCommandException : MongoException
    {
        public MongoCommandException(string message, BsonDocument result) : base(message) { Result = result; }
        public BsonDocument Result { get; private set; }
    }

    public class MongoWriteConcernException : MongoCommandException
    {
        public MongoWriteConcernException(string message, WriteConcernResult writeConcernResult) : base(message, writeConcernResult.Response)
        {
            WriteConcernResult = writeConcernResult;
        }
        public WriteConcernResult WriteConcernResult { get; private set; }
    }

    public class MongoQueryException : MongoException
    {
        public MongoQueryException(string message) : base(message) { }
    }

    public abstract class MongoCollection
    {
        internal MongoCollection(MongoDatabase database, string name)
        {
            Database = database;
            Name = name;
        }
        public MongoDatabase Database { get; private set; }
        public string Name { get; private set; }
        public string FullName { get { return Database.Name + "." + Name; } }

        internal static BsonDocument Filter(IMongoQuery query) { return query == null ? new BsonDocument() : query.ToBsonDocument(); }

        internal BsonDocument Command(BsonDocument command)
        {
            try
            {
                return Database.Command(command);
            }
            catch (MongoCommandException ex) when (command.GetElement(0).Name == "find" || command.GetElement(0).Name == "count")
            {
                throw new MongoQueryException(ex.Message);
            }
        }

        // ---- reads ----
        public virtual MongoCursor<TDocument> FindAs<TDocument>(IMongoQuery query) { return new MongoCursor<TDocument>(this, query); }
        public virtual MongoCursor FindAs(Type documentType, IMongoQuery query)
        {
            return (MongoCursor)Activator.CreateInstance(typeof(MongoCursor<>).MakeGenericType(documentType),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
                null, new object[] { this, query }, null);
        }
        public virtual MongoCursor<TDocument> FindAllAs<TDocument>() { return FindAs<TDocument>(null); }
        public virtual MongoCursor FindAllAs(Type documentType) { return FindAs(documentType, null); }
        public virtual TDocument FindOneAs<TDocument>(IMongoQuery query) { return FindAs<TDocument>(query).SetLimit(1).FirstOrDefault(); }
        public virtual object FindOneAs(Type documentType, IMongoQuery query) { return FindAs(documentType, query).SetLimit(1).Cast<object>().FirstOrDefault(); }

        public virtual long Count() { return Count(null); }
        public virtual long Count(IMongoQuery query)
        {
            return Command(new BsonDocument { { "count", Name }, { "query", Filter(query) } })["n"].ToInt64();
        }

        public virtual IEnumerable<BsonValue> Distinct(string key) { return Distinct(key, null); }
        public virtual IEnumerable<BsonValue> Distinct(string key, IMongoQuery query)
        {
            return Command(new BsonDocument { { "distinct", Name }, { "key", key }, { "query", Filter(query) } })["values"].AsBsonArray.ToList();
        }

        public virtual IEnumerable<BsonDocument> Aggregate(AggregateArgs args)
        {
            if (args == null || args.Pipeline == null) throw new ArgumentNullException("args");
            var reply = Command(new BsonDocument { { "aggregate", Name }, { "pipeline", new BsonArray(args.Pipeline) } });
            return reply["docs"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
        }

        // ---- writes ----
        private static BsonDocument ToDocument(object document)
        {
            if (document == null) throw new ArgumentNullException("document");
            return document.ToBsonDocument(document.GetType());
        }

        /// <summary>As 1.x: a document without _id gets a new ObjectId at position 0 of the caller's own document.</summary>
        private static BsonDocument WithId(object document)
        {
            var bson = ToDocument(document);
            if (!bson.Contains("_id")) bson.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            return bson;
        }

        internal WriteConcernResult Write(BsonDocument command, bool isInsert)
        {
            var reply = Command(command);
            // 1.x reported no affected documents for inserts, and the matched count for updates and removes.
            var result = new WriteConcernResult(reply, isInsert ? 0 : reply.GetValue("n", 0).ToInt64());
            if (reply.Contains("writeErrors"))
            {
                var error = reply["writeErrors"].AsBsonArray[0].AsBsonDocument;
                reply["errmsg"] = error.GetValue("errmsg", "write failed");
                throw new MongoWriteConcernException(reply["errmsg"].ToString(), result);
            }
            return result;
        }

        public virtual WriteConcernResult Insert<TNominalType>(TNominalType document) { return Insert(typeof(TNominalType), document, WriteConcern.Acknowledged); }
        public virtual WriteConcernResult Insert<TNominalType>(TNominalType document, WriteConcern writeConcern) { return Insert(typeof(TNominalType), document, writeConcern); }
        public virtual WriteConcernResult Insert(Type nominalType, object document, WriteConcern writeConcern)
        {
            return Write(new BsonDocument { { "insert", Name }, { "documents", new BsonArray { WithId(document) } } }, true);
        }

        public virtual IEnumerable<WriteConcernResult> InsertBatch<TNominalType>(IEnumerable<TNominalType> documents, WriteConcern writeConcern)
        {
            if (documents == null) throw new ArgumentNullException("documents");
            var docs = new BsonArray(documents.Select(d => (object)WithId(d)).Cast<BsonDocument>());
            if (docs.Count == 0) return new WriteConcernResult[0];
            return new[] { Write(new BsonDocument { { "insert", Name }, { "documents", docs } }, true) };
        }

        /// <summary>Replaces the document stored under the same _id, or inserts it when there is none (or no _id).</summary>
        public virtual WriteConcernResult Save<TNominalType>(TNominalType document)
        {
            var bson = ToDocument(document);
            if (!bson.Contains("_id")) return Insert(typeof(TNominalType), document, WriteConcern.Acknowledged);
            var update = new BsonDocument { { "q", new BsonDocument("_id", bson["_id"]) }, { "u", bson }, { "multi", false }, { "upsert", true } };
            return Write(new BsonDocument { { "update", Name }, { "updates", new BsonArray { update } } }, false);
        }

        public virtual WriteConcernResult Update(IMongoQuery query, IMongoUpdate update) { return Update(query, update, UpdateFlags.None, WriteConcern.Acknowledged); }
        public virtual WriteConcernResult Update(IMongoQuery query, IMongoUpdate update, UpdateFlags flags) { return Update(query, update, flags, WriteConcern.Acknowledged); }
        public virtual WriteConcernResult Update(IMongoQuery query, IMongoUpdate update, WriteConcern writeConcern) { return Update(query, update, UpdateFlags.None, writeConcern); }
        public virtual WriteConcernResult Update(IMongoQuery query, IMongoUpdate update, UpdateFlags flags, WriteConcern writeConcern)
        {
            if (update == null) throw new ArgumentNullException("update");
            var u = new BsonDocument
            {
                { "q", Filter(query) }, { "u", update.ToBsonDocument() },
                { "multi", (flags & UpdateFlags.Multi) != 0 }, { "upsert", (flags & UpdateFlags.Upsert) != 0 }
            };
            return Write(new BsonDocument { { "update", Name }, { "updates", new BsonArray { u } } }, false);
        }

        public virtual WriteConcernResult Remove(IMongoQuery query) { return Remove(query, WriteConcern.Acknowledged); }
        public virtual WriteConcernResult Remove(IMongoQuery query, WriteConcern writeConcern)
        {
            var d = new BsonDocument { { "q", Filter(query) }, { "limit", 0 } };
            return Write(new BsonDocument { { "delete", Name }, { "deletes", new BsonArray { d } } }, false);
        }
        public virtual WriteConcernResult RemoveAll(WriteConcern writeConcern) { return Remove(null, writeConcern); }

        // ---- indexes and bulk ----
        public virtual WriteConcernResult CreateIndex(params string[] keyNames)
        {
            var keys = new BsonDocument();
            foreach (var k in keyNames) keys[k] = 1;
            return CreateIndex(keys, new BsonDocument());
        }
        public virtual WriteConcernResult CreateIndex(IMongoIndexKeys keys, IMongoIndexOptions options)
        {
            return CreateIndex(keys.ToBsonDocument(), options == null ? new BsonDocument() : options.ToBsonDocument());
        }
        private WriteConcernResult CreateIndex(BsonDocument keys, BsonDocument options)
        {
            var index = new BsonDocument { { "key", keys }, { "name", string.Join("_", keys.Select(e => e.Name + "_" + e.Value)) } };
            index.Merge(options, true);
            return new WriteConcernResult(Command(new BsonDocument { { "createIndexes", Name }, { "indexes", new BsonArray { index } } }), 0);
        }
        public virtual GetIndexesResult GetIndexes()
        {
            var reply = Command(new BsonDocument("listIndexes", Name));
            return new GetIndexesResult(reply["indexes"].AsBsonArray.Select(i => i.AsBsonDocument).ToList());
        }

        public virtual BulkWriteOperation InitializeUnorderedBulkOperation() { return new BulkWriteOperation(this, false); }
    }

    public class MongoCollection<TDefaultDocument> : MongoCollection
    {
        internal MongoCollection(MongoDatabase database, string name) : base(database, name) { }

        public virtual TDefaultDocument FindOne() { return FindOneAs<TDefaultDocument>(null); }
        public virtual WriteConcernResult Insert(TDefaultDocument document) { return Insert<TDefaultDocument>(document); }
        public virtual WriteConcernResult Insert(TDefaultDocument document, WriteConcern writeConcern) { return Insert<TDefaultDocument>(document, writeConcern); }
    }

    /// <summary>Updates collected with Find(query).UpdateOne(update), sent as one update command.</summary>
    public class BulkWriteOperation
    {
        private readonly MongoCollection collection;
        private readonly bool ordered;
        private readonly BsonArray updates = new BsonArray();

        internal BulkWriteOperation(MongoCollection collection, bool ordered)
        {
            this.collection = collection;
            this.ordered = ordered;
        }

        public BulkUpdateRequestBuilder Find(IMongoQuery query)
        {
            if (query == null) throw new ArgumentNullException("query");
            return new BulkUpdateRequestBuilder(this, query);
        }

        internal void Add(BsonDocument update) { updates.Add(update); }

        public BulkWriteResult Execute(WriteConcern writeConcern)
        {
            var reply = collection.Command(new BsonDocument { { "update", collection.Name }, { "updates", updates }, { "ordered", ordered } });
            return new BulkWriteResult(reply, updates.Count);
        }
    }

    public class BulkUpdateRequestBuilder
    {
        private readonly BulkWriteOperation bulk;
        private readonly IMongoQuery query;
        internal BulkUpdateRequestBuilder(BulkWriteOperation bulk, IMongoQuery query)
        {
            this.bulk = bulk;
            this.query = query;
        }
        public void UpdateOne(IMongoUpdate update)
        {
            if (update == null) throw new ArgumentNullException("update");
            bulk.Add(new BsonDocument { { "q", query.ToBsonDocument() }, { "u", update.ToBsonDocument() }, { "multi", false }, { "upsert", false } });
        }
    }

    public class BulkWriteResult
    {
        internal BulkWriteResult(BsonDocument response, int requestCount)
        {
            Response = response;
            RequestCount = requestCount;
        }
        public BsonDocument Response { get; private set; }
        public int RequestCount { get; private set; }
        public long MatchedCount { get { return Response.GetValue("nMatched", 0).ToInt64(); } }
        public long ModifiedCount { get { return Response.GetValue("nModified", 0).ToInt64(); } }
        public override string ToString() { return Response.ToString(); }
    }

    /// <summary>
    /// A query not yet run. Every enumeration runs it again with the sort, fields, skip and limit set at that time.
    /// </summary>
    public abstract class MongoCursor : IEnumerable
    {
        internal MongoCursor(MongoCollection collection, IMongoQuery query)
        {
            Collection = collection;
            Query = query;
        }
        public MongoCollection Collection { get; private set; }
        public IMongoQuery Query { get; private set; }
        public IMongoFields Fields { get; set; }
        public IMongoSortBy SortOrder { get; private set; }
        public int Skip { get; set; }
        public int Limit { get; set; }

        public virtual MongoCursor SetSortOrder(IMongoSortBy sortBy) { SortOrder = sortBy; return this; }
        public virtual MongoCursor SetFields(IMongoFields fields) { Fields = fields; return this; }
        public virtual MongoCursor SetFields(params string[] fields) { Fields = Builders.Fields.Include(fields); return this; }
        public virtual MongoCursor SetLimit(int limit) { Limit = limit; return this; }
        public virtual MongoCursor SetSkip(int skip) { Skip = skip; return this; }

        /// <summary>Matching documents, ignoring skip and limit.</summary>
        public virtual long Count()
        {
            return Collection.Command(new BsonDocument { { "count", Collection.Name }, { "query", MongoCollection.Filter(Query) } })["n"].ToInt64();
        }

        /// <summary>Matching documents after skip and limit.</summary>
        public virtual long Size()
        {
            return Collection.Command(new BsonDocument
            {
                { "count", Collection.Name }, { "query", MongoCollection.Filter(Query) }, { "skip", Skip }, { "limit", Limit }
            })["n"].ToInt64();
        }

        internal List<BsonDocument> Run()
        {
            var find = new BsonDocument { { "find", Collection.Name }, { "filter", MongoCollection.Filter(Query) } };
            if (SortOrder != null) find["sort"] = SortOrder.ToBsonDocument();
            if (Fields != null) find["projection"] = Fields.ToBsonDocument();
            if (Skip > 0) find["skip"] = Skip;
            if (Limit != 0) find["limit"] = Math.Abs(Limit);
            return Collection.Command(find)["docs"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
        }

        protected abstract IEnumerator GetUntypedEnumerator();
        IEnumerator IEnumerable.GetEnumerator() { return GetUntypedEnumerator(); }
    }

    public class MongoCursor<TDocument> : MongoCursor, IEnumerable<TDocument>
    {
        internal MongoCursor(MongoCollection collection, IMongoQuery query) : base(collection, query) { }

        public new virtual MongoCursor<TDocument> SetSortOrder(IMongoSortBy sortBy) { base.SetSortOrder(sortBy); return this; }
        public new virtual MongoCursor<TDocument> SetFields(IMongoFields fields) { base.SetFields(fields); return this; }
        public new virtual MongoCursor<TDocument> SetFields(params string[] fields) { base.SetFields(fields); return this; }
        public new virtual MongoCursor<TDocument> SetLimit(int limit) { base.SetLimit(limit); return this; }
        public new virtual MongoCursor<TDocument> SetSkip(int skip) { base.SetSkip(skip); return this; }

        public IEnumerator<TDocument> GetEnumerator()
        {
            foreach (var doc in Run())
                yield return typeof(TDocument) == typeof(BsonDocument) ? (TDocument)(object)doc : BsonSerializer.Deserialize<TDocument>(doc);
        }
        protected override IEnumerator GetUntypedEnumerator() { return GetEnumerator(); }
    }
}
