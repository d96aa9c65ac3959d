// Stand-in for the MongoDB server (mongod): query evaluation. A query document is matched against a stored
// document with MongoDB's rules: implicit AND of fields, dotted paths through arrays, a condition on an array
// field matching the array or any element, {f: null} matching a missing field. JavaScript ($where) and the
// operators the product never sends answer with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace MongoStandIn.Server
{
    internal static class Matcher
    {
        public static bool Matches(BsonDocument doc, BsonDocument query)
        {
            foreach (var element in query)
            {
                switch (element.Name)
                {
                    case "$and":
                        if (!Clauses(element).All(q => Matches(doc, q))) return false;
                        break;
                    case "$or":
                        if (!Clauses(element).Any(q => Matches(doc, q))) return false;
                        break;
                    case "$nor":
                        if (Clauses(element).Any(q => Matches(doc, q))) return false;
                        break;
                    default:
                        if (element.Name.StartsWith("$")) throw new ServerException(element.Name + " not supported", 2);
                        if (!MatchesField(Values.Resolve(doc, element.Name), element.Value)) return false;
                        break;
                }
            }
            return true;
        }

        private static IEnumerable<BsonDocument> Clauses(BsonElement element)
        {
            if (!element.Value.IsBsonArray || element.Value.AsBsonArray.Count == 0)
                throw new ServerException(element.Name + " must be a nonempty array", 2);
            return element.Value.AsBsonArray.Select(v => v.AsBsonDocument);
        }

        private static bool IsOperatorDocument(BsonValue v)
        {
            return v.IsBsonDocument && v.AsBsonDocument.ElementCount > 0 && v.AsBsonDocument.GetElement(0).Name.StartsWith("$");
        }

        /// <summary>A field's condition against the values its path reaches (empty: the field is missing).</summary>
        public static bool MatchesField(List<BsonValue> found, BsonValue condition)
        {
            if (IsOperatorDocument(condition))
            {
                var ops = condition.AsBsonDocument;
                foreach (var op in ops)
                    if (!MatchesOperator(found, op, ops)) return false;
                return true;
            }
            if (condition.IsBsonRegularExpression) return AnyScalar(found, v => RegexMatch(v, condition.AsBsonRegularExpression));
            return EqualsAny(found, condition);
        }

        /// <summary>True when a value (or, for an array, the array or one of its elements) passes.</summary>
        private static bool AnyScalar(List<BsonValue> found, Func<BsonValue, bool> test)
        {
            foreach (var v in found)
            {
                if (test(v)) return true;
                if (v.IsBsonArray && v.AsBsonArray.Any(test)) return true;
            }
            return false;
        }

        private static bool EqualsAny(List<BsonValue> found, BsonValue value)
        {
            if (value.IsBsonNull && (found.Count == 0 || found.Any(v => v.IsBsonNull || v.IsBsonUndefined))) return true;
            return AnyScalar(found, v => Values.Equal(v, value));
        }

        private static bool InAny(List<BsonValue> found, BsonValue list)
        {
            if (!list.IsBsonArray) throw new ServerException("$in needs an array", 2);
            foreach (var item in list.AsBsonArray)
            {
                if (item.IsBsonRegularExpression ? AnyScalar(found, v => RegexMatch(v, item.AsBsonRegularExpression)) : EqualsAny(found, item))
                    return true;
            }
            return false;
        }

        private static bool Comparable(BsonValue a, BsonValue b) { return Values.TypeOrder(a) == Values.TypeOrder(b); }

        private static bool MatchesOperator(List<BsonValue> found, BsonElement op, BsonDocument ops)
        {
            var arg = op.Value;
            switch (op.Name)
            {
                case "$eq": return EqualsAny(found, arg);
                case "$ne": return !EqualsAny(found, arg);
                case "$gt": return AnyScalar(found, v => Comparable(v, arg) && Values.Compare(v, arg) > 0);
                case "$gte": return AnyScalar(found, v => Comparable(v, arg) && Values.Compare(v, arg) >= 0);
                case "$lt": return AnyScalar(found, v => Comparable(v, arg) && Values.Compare(v, arg) < 0);
                case "$lte": return AnyScalar(found, v => Comparable(v, arg) && Values.Compare(v, arg) <= 0);
                case "$in": return InAny(found, arg);
                case "$nin": return !InAny(found, arg);
                case "$exists": return (found.Count > 0) == Values.IsTrue(arg);
                case "$size": return found.Any(v => v.IsBsonArray && v.AsBsonArray.Count == arg.ToInt32());
                case "$not":
                    if (arg.IsBsonRegularExpression) return !AnyScalar(found, v => RegexMatch(v, arg.AsBsonRegularExpression));
                    if (!IsOperatorDocument(arg)) throw new ServerException("$not needs a regex or a document", 2);
                    return !MatchesField(found, arg);
                case "$regex":
                    {
                        var options = ops.GetValue("$options", "").ToString();
                        var regex = arg.IsBsonRegularExpression ? arg.AsBsonRegularExpression : new BsonRegularExpression(arg.AsString, options);
                        return AnyScalar(found, v => RegexMatch(v, regex));
                    }
                case "$options": return true;
                default: throw new ServerException(op.Name + " not supported", 2);
            }
        }

        public static Regex ToRegex(BsonRegularExpression expression)
        {
            var options = RegexOptions.CultureInvariant;
            foreach (var c in expression.Options)
            {
                if (c == 'i') options |= RegexOptions.IgnoreCase;
                else if (c == 'm') options |= RegexOptions.Multiline;
                else if (c == 's') options |= RegexOptions.Singleline;
                else if (c == 'x') options |= RegexOptions.IgnorePatternWhitespace;
            }
            return new Regex(expression.Pattern, options);
        }

        private static bool RegexMatch(BsonValue v, BsonRegularExpression regex)
        {
            if (v.IsString) return ToRegex(regex).IsMatch(v.AsString);
            if (v.IsBsonRegularExpression) return v.AsBsonRegularExpression.Pattern == regex.Pattern && v.AsBsonRegularExpression.Options == regex.Options;
            return false;
        }
    }
}
