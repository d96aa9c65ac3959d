// Stand-in for the MongoDB server (mongod): the aggregation pipeline. Stages $match $group $project $sort $skip
// $limit $count $unwind; accumulators $sum $avg $min $max $first $last; the expressions the product builds
// (field paths, literals, $cond $and $or $not $eq $ne $gt $gte $lt $lte $concat $add $subtract $multiply $divide
// $floor $ifNull). A missing field evaluates as null.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoStandIn.Server
{
    internal static class Aggregation
    {
        public static List<BsonDocument> Run(IEnumerable<BsonDocument> input, BsonArray pipeline)
        {
            IEnumerable<BsonDocument> docs = input;
            foreach (var stageValue in pipeline)
            {
                var stage = stageValue.AsBsonDocument;
                if (stage.ElementCount != 1) throw new ServerException("A pipeline stage specification object must contain exactly one field.", 40323);
                var name = stage.GetElement(0).Name;
                var arg = stage.GetElement(0).Value;
                switch (name)
                {
                    case "$match": { var q = arg.AsBsonDocument; docs = docs.Where(d => Matcher.Matches(d, q)).ToList(); break; }
                    case "$group": docs = Group(docs, arg.AsBsonDocument); break;
                    case "$project": { var p = arg.AsBsonDocument; docs = docs.Select(d => Project(d, p)).ToList(); break; }
                    case "$sort": docs = Updater.Sort(docs, arg.AsBsonDocument); break;
                    case "$skip": docs = docs.Skip(arg.ToInt32()).ToList(); break;
                    case "$limit": docs = docs.Take(arg.ToInt32()).ToList(); break;
                    case "$count":
                        {
                            int n = docs.Count();
                            docs = n == 0 ? new List<BsonDocument>() : new List<BsonDocument> { new BsonDocument(arg.AsString, n) };
                            break;
                        }
                    case "$unwind": docs = Unwind(docs, arg); break;
                    default: throw new ServerException("Unrecognized pipeline stage name: '" + name + "'", 40324);
                }
            }
            return docs.ToList();
        }

        private static List<BsonDocument> Unwind(IEnumerable<BsonDocument> docs, BsonValue arg)
        {
            string path = arg.IsString ? arg.AsString : arg["path"].AsString;
            bool keepEmpty = arg.IsBsonDocument && Values.IsTrue(arg.AsBsonDocument.GetValue("preserveNullAndEmptyArrays", false));
            if (!path.StartsWith("$")) throw new ServerException("$unwind path must start with '$'", 28818);
            path = path.Substring(1);
            var result = new List<BsonDocument>();
            foreach (var d in docs)
            {
                var v = Values.Get(d, path);
                if (v != null && v.IsBsonArray && v.AsBsonArray.Count > 0)
                {
                    foreach (var item in v.AsBsonArray)
                    {
                        var copy = d.DeepClone().AsBsonDocument;
                        Values.Set(copy, path, item);
                        result.Add(copy);
                    }
                }
                else if (v != null && !v.IsBsonArray && !v.IsBsonNull) result.Add(d);
                else if (keepEmpty) result.Add(d);
            }
            return result;
        }

        private static List<BsonDocument> Group(IEnumerable<BsonDocument> docs, BsonDocument spec)
        {
            if (!spec.Contains("_id")) throw new ServerException("a group specification must include an _id", 15955);
            var groups = new Dictionary<string, BsonDocument>();
            var order = new List<BsonDocument>();
            var counts = new Dictionary<BsonDocument, Dictionary<string, int>>(ReferenceEqualityComparer.Instance);
            foreach (var d in docs)
            {
                var id = Eval(spec["_id"], d);
                string key = Key(id);
                BsonDocument group;
                if (!groups.TryGetValue(key, out group))
                {
                    group = new BsonDocument("_id", id);
                    groups.Add(key, group);
                    order.Add(group);
                    counts[group] = new Dictionary<string, int>();
                }
                foreach (var field in spec)
                {
                    if (field.Name == "_id") continue;
                    var acc = field.Value.AsBsonDocument.GetElement(0);
                    var v = Eval(acc.Value, d);
                    BsonValue cur;
                    bool has = group.TryGetValue(field.Name, out cur);
                    switch (acc.Name)
                    {
                        case "$sum":
                            if (!has) group[field.Name] = cur = 0;
                            if (Values.IsNumber(v)) group[field.Name] = Values.Add(cur, v);
                            break;
                        case "$avg":
                            if (!has) group[field.Name] = cur = BsonNull.Value;
                            if (Values.IsNumber(v))
                            {
                                int n = counts[group].ContainsKey(field.Name) ? counts[group][field.Name] : 0;
                                double avg = cur.IsBsonNull ? v.ToDouble() : (cur.ToDouble() * n + v.ToDouble()) / (n + 1);
                                counts[group][field.Name] = n + 1;
                                group[field.Name] = avg;
                            }
                            break;
                        case "$min":
                            if (!v.IsBsonNull && (!has || cur.IsBsonNull || Values.Compare(v, cur) < 0)) group[field.Name] = v;
                            else if (!has) group[field.Name] = BsonNull.Value;
                            break;
                        case "$max":
                            if (!has || Values.Compare(v, cur) > 0) group[field.Name] = v;
                            break;
                        case "$first":
                            if (!has) group[field.Name] = v;
                            break;
                        case "$last":
                            group[field.Name] = v;
                            break;
                        default:
                            throw new ServerException("unknown group operator '" + acc.Name + "'", 15952);
                    }
                }
            }
            return order;
        }

        private static string Key(BsonValue id)
        {
            // Numbers of different BSON types that are equal group together.
            return Values.IsNumber(id) ? "n:" + id.ToDouble().ToString("R") : id.BsonType + ":" + new BsonDocument("k", id).ToJson();
        }

        private static BsonDocument Project(BsonDocument doc, BsonDocument spec)
        {
            bool onlyFlags = spec.All(e => e.Value.IsBoolean || Values.IsNumber(e.Value));
            if (onlyFlags) return Updater.Project(doc, spec);
            var result = new BsonDocument();
            bool keepId = !spec.Contains("_id") || (spec["_id"].IsBoolean || Values.IsNumber(spec["_id"])) && Values.IsTrue(spec["_id"]);
            if (keepId && doc.Contains("_id")) result.Add("_id", doc["_id"]);
            foreach (var e in spec)
            {
                if (e.Name == "_id" && (e.Value.IsBoolean || Values.IsNumber(e.Value))) continue;
                if (e.Value.IsBoolean || Values.IsNumber(e.Value))
                {
                    if (!Values.IsTrue(e.Value)) throw new ServerException("Invalid $project: exclusion of " + e.Name + " with computed fields", 31254);
                    var v = Values.Get(doc, e.Name);
                    if (v != null) Values.Set(result, e.Name, v);
                }
                else
                    Values.Set(result, e.Name, Eval(e.Value, doc));
            }
            return result;
        }

        public static BsonValue Eval(BsonValue expr, BsonDocument doc)
        {
            if (expr.IsString && expr.AsString.StartsWith("$") && !expr.AsString.StartsWith("$$"))
                return FieldPath(doc, expr.AsString.Substring(1));
            if (expr.IsBsonArray) return new BsonArray(expr.AsBsonArray.Select(e => Eval(e, doc)));
            if (!expr.IsBsonDocument) return expr;
            var d = expr.AsBsonDocument;
            if (d.ElementCount == 1 && d.GetElement(0).Name.StartsWith("$"))
                return Operator(d.GetElement(0).Name, d.GetElement(0).Value, doc);
            var obj = new BsonDocument();
            foreach (var e in d) obj.Add(e.Name, Eval(e.Value, doc));
            return obj;
        }

        /// <summary>"$a.b": the value, or through an array of sub-documents the array of their values; missing is null.</summary>
        private static BsonValue FieldPath(BsonDocument doc, string path)
        {
            BsonValue cur = doc;
            foreach (var part in path.Split('.'))
            {
                if (cur.IsBsonDocument)
                {
                    if (!cur.AsBsonDocument.TryGetValue(part, out cur)) return BsonNull.Value;
                }
                else if (cur.IsBsonArray)
                {
                    var p = part;
                    cur = new BsonArray(cur.AsBsonArray.Where(x => x.IsBsonDocument && x.AsBsonDocument.Contains(p)).Select(x => x[p]));
                }
                else return BsonNull.Value;
            }
            return cur;
        }

        private static List<BsonValue> Args(BsonValue arg, BsonDocument doc)
        {
            if (arg.IsBsonArray) return arg.AsBsonArray.Select(a => Eval(a, doc)).ToList();
            return new List<BsonValue> { Eval(arg, doc) };
        }

        private static BsonValue Number(double value) { return value; }

        private static BsonValue Operator(string name, BsonValue arg, BsonDocument doc)
        {
            switch (name)
            {
                case "$literal": return arg;
                case "$cond":
                    {
                        BsonValue cond, then, otherwise;
                        if (arg.IsBsonArray) { cond = arg[0]; then = arg[1]; otherwise = arg[2]; }
                        else { cond = arg["if"]; then = arg["then"]; otherwise = arg["else"]; }
                        return Values.IsTrue(Eval(cond, doc)) ? Eval(then, doc) : Eval(otherwise, doc);
                    }
                case "$ifNull":
                    {
                        var a = Args(arg, doc);
                        return a.FirstOrDefault(v => !v.IsBsonNull) ?? a.Last();
                    }
                case "$and": return Args(arg, doc).All(Values.IsTrue);
                case "$or": return Args(arg, doc).Any(Values.IsTrue);
                case "$not": return !Values.IsTrue(Args(arg, doc)[0]);
                case "$eq": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) == 0; }
                case "$ne": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) != 0; }
                case "$gt": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) > 0; }
                case "$gte": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) >= 0; }
                case "$lt": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) < 0; }
                case "$lte": { var a = Args(arg, doc); return Values.Compare(a[0], a[1]) <= 0; }
                case "$concat":
                    {
                        var a = Args(arg, doc);
                        if (a.Any(v => v.IsBsonNull)) return BsonNull.Value;
                        if (a.Any(v => !v.IsString)) throw new ServerException("$concat only supports strings", 16702);
                        return string.Concat(a.Select(v => v.AsString));
                    }
                case "$add":
                    {
                        var a = Args(arg, doc);
                        if (a.Any(v => v.IsBsonNull)) return BsonNull.Value;
                        BsonValue sum = 0;
                        foreach (var v in a) sum = Values.Add(sum, v);
                        return sum;
                    }
                case "$subtract":
                    {
                        var a = Args(arg, doc);
                        if (a[0].IsBsonNull || a[1].IsBsonNull) return BsonNull.Value;
                        return Values.Add(a[0], Negate(a[1]));
                    }
                case "$multiply":
                    {
                        var a = Args(arg, doc);
                        if (a.Any(v => v.IsBsonNull)) return BsonNull.Value;
                        CheckNumbers(name, a);
                        if (a.All(v => v.IsInt32 || v.IsInt64))
                        {
                            long p = 1;
                            foreach (var v in a) p = checked(p * v.ToInt64());
                            return a.All(v => v.IsInt32) && p >= int.MinValue && p <= int.MaxValue ? (BsonValue)(int)p : p;
                        }
                        return Number(a.Aggregate(1.0, (p, v) => p * v.ToDouble()));
                    }
                case "$divide":
                    {
                        var a = Args(arg, doc);
                        if (a[0].IsBsonNull || a[1].IsBsonNull) return BsonNull.Value;
                        CheckNumbers(name, a);
                        if (a[1].ToDouble() == 0) throw new ServerException("can't $divide by zero", 16608);
                        return Number(a[0].ToDouble() / a[1].ToDouble());
                    }
                case "$floor":
                    {
                        var v = Args(arg, doc)[0];
                        if (v.IsBsonNull) return BsonNull.Value;
                        CheckNumbers(name, new List<BsonValue> { v });
                        return v.IsDouble ? Number(Math.Floor(v.AsDouble)) : v;
                    }
                default: throw new ServerException("Unrecognized expression '" + name + "'", 168);
            }
        }

        private static BsonValue Negate(BsonValue v)
        {
            if (v.IsInt32) return v.AsInt32 == int.MinValue ? (BsonValue)(-(long)v.AsInt32) : -v.AsInt32;
            if (v.IsInt64) return -v.AsInt64;
            if (Values.IsNumber(v)) return -v.ToDouble();
            throw new ServerException("$subtract only supports numeric types", 16556);
        }

        private static void CheckNumbers(string name, List<BsonValue> values)
        {
            if (values.Any(v => !Values.IsNumber(v))) throw new ServerException(name + " only supports numeric types", 16555);
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<BsonDocument>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
            public bool Equals(BsonDocument x, BsonDocument y) { return ReferenceEquals(x, y); }
            public int GetHashCode(BsonDocument obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
