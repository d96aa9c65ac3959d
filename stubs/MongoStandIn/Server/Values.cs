// Stand-in for the MongoDB server (mongod): value order and comparison, number arithmetic and dotted paths,
// with the meanings MongoDB gives them. Values themselves are the served MongoDB.Bson types.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace MongoStandIn.Server
{
    /// <summary>An error that goes back to the client as errmsg (code as MongoDB numbers it).</summary>
    internal sealed class ServerException : Exception
    {
        public ServerException(string message, int code = 2) : base(message) { Code = code; }
        public int Code { get; private set; }
    }

    internal static class Values
    {
        /// <summary>BSON type order: MinKey &lt; null &lt; numbers &lt; string &lt; document &lt; array &lt; binary &lt; ObjectId &lt; bool &lt; date &lt; timestamp &lt; regex &lt; MaxKey.</summary>
        public static int TypeOrder(BsonValue v)
        {
            switch (v.BsonType)
            {
                case BsonType.MinKey: return 1;
                case BsonType.Undefined:
                case BsonType.Null: return 2;
                case BsonType.Int32:
                case BsonType.Int64:
                case BsonType.Double:
                case BsonType.Decimal128: return 3;
                case BsonType.Symbol:
                case BsonType.String: return 4;
                case BsonType.Document: return 5;
                case BsonType.Array: return 6;
                case BsonType.Binary: return 7;
                case BsonType.ObjectId: return 8;
                case BsonType.Boolean: return 9;
                case BsonType.DateTime: return 10;
                case BsonType.Timestamp: return 11;
                case BsonType.RegularExpression: return 12;
                case BsonType.JavaScript:
                case BsonType.JavaScriptWithScope: return 13;
                default: return 100;
            }
        }

        public static bool IsNumber(BsonValue v) { return TypeOrder(v) == 3; }

        public static int Compare(BsonValue a, BsonValue b)
        {
            int ta = TypeOrder(a), tb = TypeOrder(b);
            if (ta != tb) return ta.CompareTo(tb);
            switch (ta)
            {
                case 2: return 0;
                case 3:
                    if ((a.IsInt32 || a.IsInt64) && (b.IsInt32 || b.IsInt64)) return a.ToInt64().CompareTo(b.ToInt64());
                    return a.ToDouble().CompareTo(b.ToDouble());
                case 4: return Math.Sign(string.CompareOrdinal(a.ToString(), b.ToString()));
                case 5:
                    {
                        var da = a.AsBsonDocument; var db = b.AsBsonDocument;
                        for (int i = 0; i < Math.Min(da.ElementCount, db.ElementCount); i++)
                        {
                            var ea = da.GetElement(i); var eb = db.GetElement(i);
                            int c = TypeOrder(ea.Value).CompareTo(TypeOrder(eb.Value));
                            if (c != 0) return c;
                            c = Math.Sign(string.CompareOrdinal(ea.Name, eb.Name));
                            if (c != 0) return c;
                            c = Compare(ea.Value, eb.Value);
                            if (c != 0) return c;
                        }
                        return da.ElementCount.CompareTo(db.ElementCount);
                    }
                case 6:
                    {
                        var aa = a.AsBsonArray; var ab = b.AsBsonArray;
                        for (int i = 0; i < Math.Min(aa.Count, ab.Count); i++)
                        {
                            int c = Compare(aa[i], ab[i]);
                            if (c != 0) return c;
                        }
                        return aa.Count.CompareTo(ab.Count);
                    }
                case 8: return a.AsObjectId.CompareTo(b.AsObjectId);
                case 9: return a.AsBoolean.CompareTo(b.AsBoolean);
                case 10: return a.AsBsonDateTime.MillisecondsSinceEpoch.CompareTo(b.AsBsonDateTime.MillisecondsSinceEpoch);
                case 11: return a.AsBsonTimestamp.Value.CompareTo(b.AsBsonTimestamp.Value);
                default: return Math.Sign(string.CompareOrdinal(a.ToString(), b.ToString()));
            }
        }

        public static bool Equal(BsonValue a, BsonValue b) { return Compare(a, b) == 0; }

        /// <summary>Sum of two numbers: int32 stays int32 unless it overflows, then int64; a double makes a double.</summary>
        public static BsonValue Add(BsonValue a, BsonValue b)
        {
            if (!IsNumber(a) || !IsNumber(b)) throw new ServerException("Cannot apply $inc/$sum to a value of non-numeric type", 14);
            if (a.IsDouble || b.IsDouble || a.IsDecimal128 || b.IsDecimal128) return a.ToDouble() + b.ToDouble();
            long sum = checked(a.ToInt64() + b.ToInt64());
            if (a.IsInt32 && b.IsInt32 && sum >= int.MinValue && sum <= int.MaxValue) return (int)sum;
            return sum;
        }

        /// <summary>Truth of an aggregation value: false, null, missing and 0 are false.</summary>
        public static bool IsTrue(BsonValue v)
        {
            if (v == null || v.IsBsonNull || v.IsBsonUndefined) return false;
            if (v.IsBoolean) return v.AsBoolean;
            if (IsNumber(v)) return v.ToDouble() != 0;
            return true;
        }

        /// <summary>
        /// Every value a dotted path reaches, going into sub-documents, into array positions for numeric parts,
        /// and through arrays of sub-documents ("cards.card" reaches the card of each element). Empty when missing.
        /// </summary>
        public static List<BsonValue> Resolve(BsonValue root, string path)
        {
            var found = new List<BsonValue>();
            Resolve(root, path.Split('.'), 0, found);
            return found;
        }

        private static void Resolve(BsonValue cur, string[] parts, int i, List<BsonValue> found)
        {
            if (i == parts.Length) { found.Add(cur); return; }
            if (cur.IsBsonDocument)
            {
                BsonValue next;
                if (cur.AsBsonDocument.TryGetValue(parts[i], out next)) Resolve(next, parts, i + 1, found);
            }
            else if (cur.IsBsonArray)
            {
                var array = cur.AsBsonArray;
                int index;
                if (int.TryParse(parts[i], out index) && index >= 0)
                {
                    if (index < array.Count) Resolve(array[index], parts, i + 1, found);
                }
                else
                {
                    foreach (var item in array)
                        if (item.IsBsonDocument) Resolve(item, parts, i, found);
                }
            }
        }

        /// <summary>The one value at a path without fanning out through arrays (updates), or null when missing.</summary>
        public static BsonValue Get(BsonDocument doc, string path)
        {
            BsonValue cur = doc;
            foreach (var part in path.Split('.'))
            {
                int index;
                if (cur.IsBsonDocument)
                {
                    if (!cur.AsBsonDocument.TryGetValue(part, out cur)) return null;
                }
                else if (cur.IsBsonArray && int.TryParse(part, out index) && index >= 0 && index < cur.AsBsonArray.Count)
                    cur = cur.AsBsonArray[index];
                else
                    return null;
            }
            return cur;
        }

        /// <summary>Sets a path, creating missing sub-documents and writing array positions (padding with null).</summary>
        public static void Set(BsonDocument doc, string path, BsonValue value)
        {
            var parts = path.Split('.');
            BsonValue cur = doc;
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                int index;
                if (cur.IsBsonDocument)
                {
                    var d = cur.AsBsonDocument;
                    if (last) { d[parts[i]] = value; return; }
                    BsonValue next;
                    if (!d.TryGetValue(parts[i], out next) || next.IsBsonNull)
                    {
                        next = new BsonDocument();
                        d[parts[i]] = next;
                    }
                    cur = next;
                }
                else if (cur.IsBsonArray && int.TryParse(parts[i], out index) && index >= 0)
                {
                    var a = cur.AsBsonArray;
                    while (a.Count <= index) a.Add(BsonNull.Value);
                    if (last) { a[index] = value; return; }
                    if (a[index].IsBsonNull) a[index] = new BsonDocument();
                    cur = a[index];
                }
                else
                    throw new ServerException("Cannot create field '" + parts[i] + "' in element {" + parts[Math.Max(0, i - 1)] + ": " + cur + "}", 28);
            }
        }

        /// <summary>Removes a path (an array position becomes null, as in MongoDB); false when it was missing.</summary>
        public static bool Unset(BsonDocument doc, string path)
        {
            int dot = path.LastIndexOf('.');
            BsonValue parent = dot < 0 ? doc : Get(doc, path.Substring(0, dot));
            string last = path.Substring(dot + 1);
            int index;
            if (parent == null) return false;
            if (parent.IsBsonDocument)
            {
                if (!parent.AsBsonDocument.Contains(last)) return false;
                parent.AsBsonDocument.Remove(last);
                return true;
            }
            if (parent.IsBsonArray && int.TryParse(last, out index) && index >= 0 && index < parent.AsBsonArray.Count)
            {
                parent.AsBsonArray[index] = BsonNull.Value;
                return true;
            }
            return false;
        }
    }
}
