// Stand-in for the MongoDB server (mongod): updates ($set $unset $inc $push $pull, or a whole replacement),
// sort orders and inclusion projections, as MongoDB applies them.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoStandIn.Server
{
    internal static class Updater
    {
        public static bool IsOperatorUpdate(BsonDocument update)
        {
            return update.ElementCount > 0 && update.GetElement(0).Name.StartsWith("$");
        }

        /// <summary>Applies an update to a document in place; true when the document changed.</summary>
        public static bool Apply(BsonDocument doc, BsonDocument update)
        {
            if (!IsOperatorUpdate(update)) return Replace(doc, update);
            bool changed = false;
            foreach (var op in update)
            {
                if (!op.Value.IsBsonDocument) throw new ServerException("Modifiers operate on fields but we found type " + op.Value.BsonType + " instead", 9);
                foreach (var field in op.Value.AsBsonDocument)
                {
                    if (field.Name == "_id" || field.Name.StartsWith("_id."))
                    {
                        var old = Values.Get(doc, field.Name);
                        if (op.Name != "$set" || old == null || !SameValue(old, field.Value))
                            throw new ServerException("Performing an update on the path '_id' would modify the immutable field '_id'", 66);
                        continue;
                    }
                    changed |= ApplyOne(doc, op.Name, field.Name, field.Value);
                }
            }
            return changed;
        }

        private static bool SameValue(BsonValue a, BsonValue b) { return a.BsonType == b.BsonType && Values.Equal(a, b); }

        private static bool ApplyOne(BsonDocument doc, string op, string path, BsonValue arg)
        {
            var old = Values.Get(doc, path);
            switch (op)
            {
                case "$set":
                    if (old != null && SameValue(old, arg)) return false;
                    Values.Set(doc, path, arg);
                    return true;
                case "$unset":
                    return Values.Unset(doc, path);
                case "$inc":
                    if (!Values.IsNumber(arg)) throw new ServerException("Cannot increment with non-numeric argument: {" + path + ": " + arg + "}", 14);
                    if (old == null) { Values.Set(doc, path, arg); return true; }
                    if (!Values.IsNumber(old)) throw new ServerException("Cannot apply $inc to a value of non-numeric type. {_id: " + doc.GetValue("_id", BsonNull.Value) + "} has the field '" + path + "' of non-numeric type " + old.BsonType, 14);
                    var sum = Values.Add(old, arg);
                    Values.Set(doc, path, sum);
                    return !SameValue(old, sum);
                case "$push":
                    {
                        var items = arg.IsBsonDocument && arg.AsBsonDocument.Contains("$each") ? arg["$each"].AsBsonArray.ToList() : new List<BsonValue> { arg };
                        if (old == null) { Values.Set(doc, path, new BsonArray(items)); return true; }
                        if (!old.IsBsonArray) throw new ServerException("The field '" + path + "' must be an array but is of type " + old.BsonType, 2);
                        old.AsBsonArray.AddRange(items);
                        return items.Count > 0;
                    }
                case "$pull":
                    {
                        if (old == null || !old.IsBsonArray)
                        {
                            if (old != null) throw new ServerException("Cannot apply $pull to a non-array value", 2);
                            return false;
                        }
                        var array = old.AsBsonArray;
                        var keep = array.Where(e => !PullMatches(e, arg)).ToList();
                        if (keep.Count == array.Count) return false;
                        array.Clear();
                        array.AddRange(keep);
                        return true;
                    }
                default:
                    throw new ServerException("Unknown modifier: " + op, 9);
            }
        }

        /// <summary>$pull: a document condition is a query on each element (or operators on a plain element); else equality.</summary>
        private static bool PullMatches(BsonValue element, BsonValue condition)
        {
            if (condition.IsBsonDocument)
            {
                var cond = condition.AsBsonDocument;
                if (cond.ElementCount > 0 && cond.GetElement(0).Name.StartsWith("$") && cond.GetElement(0).Name != "$and" && cond.GetElement(0).Name != "$or" && cond.GetElement(0).Name != "$nor")
                    return Matcher.MatchesField(new List<BsonValue> { element }, cond);
                return element.IsBsonDocument && Matcher.Matches(element.AsBsonDocument, cond);
            }
            if (condition.IsBsonRegularExpression)
                return element.IsString && Matcher.ToRegex(condition.AsBsonRegularExpression).IsMatch(element.AsString);
            return Values.Equal(element, condition);
        }

        /// <summary>A replacement keeps the stored _id and takes every other field from the new document.</summary>
        private static bool Replace(BsonDocument doc, BsonDocument replacement)
        {
            BsonValue id;
            bool hasId = doc.TryGetValue("_id", out id);
            if (hasId && replacement.Contains("_id") && !SameValue(id, replacement["_id"]))
                throw new ServerException("The _id field cannot be changed from {_id: " + id + "} to {_id: " + replacement["_id"] + "}", 66);
            var before = doc.DeepClone().AsBsonDocument;
            doc.Clear();
            if (hasId) doc.Add("_id", id);
            foreach (var e in replacement)
                if (e.Name != "_id") doc.Add(e.Name, e.Value.DeepClone());
                else if (!hasId) doc.InsertAt(0, new BsonElement("_id", e.Value));
            return !before.Equals(doc);
        }

        // ---- sort ----

        public static IComparer<BsonDocument> SortComparer(BsonDocument sort)
        {
            var keys = sort.Select(e => new KeyValuePair<string, int>(e.Name, e.Value.ToInt32() < 0 ? -1 : 1)).ToList();
            return Comparer<BsonDocument>.Create((a, b) =>
            {
                foreach (var key in keys)
                {
                    int c = Values.Compare(SortKey(a, key.Key, key.Value), SortKey(b, key.Key, key.Value));
                    if (c != 0) return c * key.Value;
                }
                return 0;
            });
        }

        /// <summary>Missing sorts as null; an array sorts by its smallest element ascending, its largest descending.</summary>
        private static BsonValue SortKey(BsonDocument doc, string path, int direction)
        {
            var values = new List<BsonValue>();
            foreach (var v in Values.Resolve(doc, path))
            {
                if (v.IsBsonArray) values.AddRange(v.AsBsonArray);
                else values.Add(v);
            }
            if (values.Count == 0) return BsonNull.Value;
            BsonValue best = values[0];
            foreach (var v in values.Skip(1))
                if (Values.Compare(v, best) * direction < 0) best = v;
            return best;
        }

        public static IEnumerable<BsonDocument> Sort(IEnumerable<BsonDocument> docs, BsonDocument sort)
        {
            if (sort == null || sort.ElementCount == 0) return docs;
            return docs.OrderBy(d => d, SortComparer(sort)).ToList();
        }

        // ---- projection ----

        /// <summary>An inclusion projection keeps _id (unless _id: 0) and the named paths, in the document's own order;
        /// a projection of only zeros removes the named paths.</summary>
        public static BsonDocument Project(BsonDocument doc, BsonDocument projection)
        {
            if (projection == null || projection.ElementCount == 0) return doc;
            bool keepId = !projection.Contains("_id") || Values.IsTrue(projection["_id"]);
            var paths = projection.Where(e => e.Name != "_id").ToList();
            if (paths.Count > 0 && paths.All(e => !Values.IsTrue(e.Value)))
            {
                var copy = doc.DeepClone().AsBsonDocument;
                foreach (var e in paths) Values.Unset(copy, e.Name);
                if (!keepId) copy.Remove("_id");
                return copy;
            }
            var tree = new BsonDocument();
            foreach (var e in paths.Where(e => Values.IsTrue(e.Value)))
            {
                var node = tree;
                var parts = e.Name.Split('.');
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i == parts.Length - 1) node[parts[i]] = true;
                    else
                    {
                        if (!node.Contains(parts[i]) || !node[parts[i]].IsBsonDocument) node[parts[i]] = new BsonDocument();
                        node = node[parts[i]].AsBsonDocument;
                    }
                }
            }
            var result = Include(doc, tree);
            if (keepId && doc.Contains("_id") && !result.Contains("_id")) result.InsertAt(0, new BsonElement("_id", doc["_id"]));
            if (!keepId) result.Remove("_id");
            return result;
        }

        private static BsonDocument Include(BsonDocument doc, BsonDocument tree)
        {
            var result = new BsonDocument();
            foreach (var e in doc)
            {
                BsonValue node;
                if (!tree.TryGetValue(e.Name, out node)) continue;
                if (!node.IsBsonDocument) result.Add(e.Name, e.Value);
                else if (e.Value.IsBsonDocument) result.Add(e.Name, Include(e.Value.AsBsonDocument, node.AsBsonDocument));
                else if (e.Value.IsBsonArray)
                    result.Add(e.Name, new BsonArray(e.Value.AsBsonArray.Where(x => x.IsBsonDocument).Select(x => Include(x.AsBsonDocument, node.AsBsonDocument))));
            }
            return result;
        }
    }
}
