// Stand-in for the legacy MongoDB C# client API: the query, update, sort, fields and index builders the
// product calls (namespaces MongoDB.Driver and MongoDB.Driver.Builders), written from the callers. Each builder
// produces the MongoDB command document form that the stand-in server (stubs/MongoStandIn/Server) evaluates.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver
{
    public interface IMongoQuery : IConvertibleToBsonDocument { }
    public interface IMongoUpdate : IConvertibleToBsonDocument { }
    public interface IMongoSortBy : IConvertibleToBsonDocument { }
    public interface IMongoFields : IConvertibleToBsonDocument { }
    public interface IMongoIndexKeys : IConvertibleToBsonDocument { }
    public interface IMongoIndexOptions : IConvertibleToBsonDocument { }
    public interface IMongoCommand : IConvertibleToBsonDocument { }

    /// <summary>A query written as a document, e.g. new QueryDocument { { "_id", id } }.</summary>
    public class QueryDocument : BsonDocument, IMongoQuery
    {
        public QueryDocument() { }
        public QueryDocument(string name, BsonValue value) : base(name, value) { }
    }

    /// <summary>An update written as a document, e.g. new UpdateDocument { { "$set", ... } }.</summary>
    public class UpdateDocument : BsonDocument, IMongoUpdate
    {
        public UpdateDocument() { }
    }

    /// <summary>A database command, e.g. new CommandDocument { { "shutdown", 1 } }.</summary>
    public class CommandDocument : BsonDocument, IMongoCommand
    {
        public CommandDocument() { }
    }

    /// <summary>The server's reply to RunCommand.</summary>
    public class CommandResult
    {
        public CommandResult(BsonDocument response) { Response = response; }
        public BsonDocument Response { get; private set; }
        public bool Ok { get { return Response.GetValue("ok", 0).ToBoolean(); } }
        public string ErrorMessage { get { return Response.GetValue("errmsg", BsonNull.Value).IsString ? Response["errmsg"].AsString : null; } }
    }
}

namespace MongoDB.Driver.Builders
{
    /// <summary>Base of the builders: each keeps the document it builds.</summary>
    public abstract class BuilderBase : IConvertibleToBsonDocument
    {
        protected readonly BsonDocument document = new BsonDocument();
        public BsonDocument ToBsonDocument() { return document; }
        public override string ToString() { return document.ToString(); }
    }

    public static class Query
    {
        /// <summary>Matches every document (1.x: a null query).</summary>
        public static IMongoQuery Null { get { return null; } }

        private static QueryDocument Field(string name, string op, BsonValue value)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (value == null) throw new ArgumentNullException("value");
            return new QueryDocument(name, new BsonDocument(op, value));
        }

        public static IMongoQuery EQ(string name, BsonValue value)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (value == null) throw new ArgumentNullException("value");
            return new QueryDocument(name, value);
        }
        public static IMongoQuery NE(string name, BsonValue value) { return Field(name, "$ne", value); }
        public static IMongoQuery GT(string name, BsonValue value) { return Field(name, "$gt", value); }
        public static IMongoQuery GTE(string name, BsonValue value) { return Field(name, "$gte", value); }
        public static IMongoQuery LT(string name, BsonValue value) { return Field(name, "$lt", value); }
        public static IMongoQuery LTE(string name, BsonValue value) { return Field(name, "$lte", value); }
        public static IMongoQuery In(string name, IEnumerable<BsonValue> values)
        {
            if (values == null) throw new ArgumentNullException("values");
            return Field(name, "$in", new BsonArray(values));
        }
        public static IMongoQuery NotIn(string name, IEnumerable<BsonValue> values)
        {
            if (values == null) throw new ArgumentNullException("values");
            return Field(name, "$nin", new BsonArray(values));
        }
        public static IMongoQuery Exists(string name) { return Field(name, "$exists", true); }
        public static IMongoQuery NotExists(string name) { return Field(name, "$exists", false); }
        public static IMongoQuery Size(string name, int size) { return Field(name, "$size", size); }
        public static IMongoQuery Matches(string name, BsonRegularExpression regex)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (regex == null) throw new ArgumentNullException("regex");
            return new QueryDocument(name, regex);
        }
        /// <summary>JavaScript conditions are not evaluated by the stand-in server: it answers with an error.</summary>
        public static IMongoQuery Where(BsonJavaScript javascript)
        {
            if (javascript == null) throw new ArgumentNullException("javascript");
            return new QueryDocument("$where", javascript);
        }
        public static IMongoQuery Not(IMongoQuery query)
        {
            if (query == null) throw new ArgumentNullException("query");
            return new QueryDocument("$nor", new BsonArray { query.ToBsonDocument() });
        }

        /// <summary>As 1.x: null members are skipped, no member at all is an error, one member is returned as is.</summary>
        public static IMongoQuery And(params IMongoQuery[] queries) { return Combine("$and", queries); }
        public static IMongoQuery And(IEnumerable<IMongoQuery> queries) { return Combine("$and", queries); }
        public static IMongoQuery Or(params IMongoQuery[] queries) { return Combine("$or", queries); }
        public static IMongoQuery Or(IEnumerable<IMongoQuery> queries) { return Combine("$or", queries); }

        private static IMongoQuery Combine(string op, IEnumerable<IMongoQuery> queries)
        {
            if (queries == null) throw new ArgumentNullException("queries");
            var members = queries.Where(q => q != null).ToList();
            if (members.Count == 0) throw new ArgumentOutOfRangeException("queries", "No queries were provided to " + op + ".");
            if (members.Count == 1) return members[0];
            return new QueryDocument(op, new BsonArray(members.Select(q => q.ToBsonDocument())));
        }
    }

    public static class Update
    {
        public static UpdateBuilder Set(string name, BsonValue value) { return new UpdateBuilder().Set(name, value); }
        public static UpdateBuilder Unset(string name) { return new UpdateBuilder().Unset(name); }
        public static UpdateBuilder Inc(string name, int value) { return new UpdateBuilder().Inc(name, value); }
        public static UpdateBuilder Inc(string name, long value) { return new UpdateBuilder().Inc(name, value); }
        public static UpdateBuilder Inc(string name, double value) { return new UpdateBuilder().Inc(name, value); }
        public static UpdateBuilder Push(string name, BsonValue value) { return new UpdateBuilder().Push(name, value); }
        public static UpdateBuilder Pull(string name, BsonValue value) { return new UpdateBuilder().Pull(name, value); }
        public static UpdateBuilder Pull(string name, IMongoQuery query) { return new UpdateBuilder().Pull(name, query); }
    }

    /// <summary>{ $op: { name: value, ... }, ... }; later calls add to the same operator.</summary>
    public class UpdateBuilder : BuilderBase, IMongoUpdate
    {
        private UpdateBuilder Op(string op, string name, BsonValue value)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (value == null) throw new ArgumentNullException("value");
            if (!document.Contains(op)) document.Add(op, new BsonDocument());
            document[op].AsBsonDocument[name] = value;
            return this;
        }
        public UpdateBuilder Set(string name, BsonValue value) { return Op("$set", name, value); }
        public UpdateBuilder Unset(string name) { return Op("$unset", name, 1); }
        public UpdateBuilder Inc(string name, int value) { return Op("$inc", name, value); }
        public UpdateBuilder Inc(string name, long value) { return Op("$inc", name, value); }
        public UpdateBuilder Inc(string name, double value) { return Op("$inc", name, value); }
        public UpdateBuilder Push(string name, BsonValue value) { return Op("$push", name, value); }
        public UpdateBuilder Pull(string name, BsonValue value) { return Op("$pull", name, value); }
        public UpdateBuilder Pull(string name, IMongoQuery query)
        {
            if (query == null) throw new ArgumentNullException("query");
            return Op("$pull", name, query.ToBsonDocument());
        }
    }

    public static class SortBy
    {
        public static SortByBuilder Ascending(params string[] keys) { return new SortByBuilder().Ascending(keys); }
        public static SortByBuilder Descending(params string[] keys) { return new SortByBuilder().Descending(keys); }
    }

    /// <summary>{ key: 1 | -1, ... } in the order the keys are given.</summary>
    public class SortByBuilder : BuilderBase, IMongoSortBy
    {
        public SortByBuilder Ascending(params string[] keys) { foreach (var k in keys) document[k] = 1; return this; }
        public SortByBuilder Descending(params string[] keys) { foreach (var k in keys) document[k] = -1; return this; }
    }

    public static class Fields
    {
        public static FieldsBuilder Include(params string[] names) { return new FieldsBuilder().Include(names); }
    }

    /// <summary>An inclusion projection { name: 1, ... }.</summary>
    public class FieldsBuilder : BuilderBase, IMongoFields
    {
        public FieldsBuilder Include(params string[] names) { foreach (var n in names) document[n] = 1; return this; }
    }

    public class IndexKeysBuilder : BuilderBase, IMongoIndexKeys
    {
        public IndexKeysBuilder Ascending(params string[] names) { foreach (var n in names) document[n] = 1; return this; }
    }

    public static class IndexOptions
    {
        public static IndexOptionsBuilder SetName(string name) { return new IndexOptionsBuilder().SetName(name); }
    }

    public class IndexOptionsBuilder : BuilderBase, IMongoIndexOptions
    {
        public IndexOptionsBuilder SetName(string name) { document["name"] = name; return this; }
    }
}
