/*
 * Collects MongoDB query clauses and joins them into one query, with AND in one class and OR in
 * the other. Add drops clauses equal to Query.Null, and an empty combiner yields a query that
 * matches every document.
 */
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.Misc
{
    internal class QueryAndCombiner : QueryCombiner
    {
        private List<IMongoQuery> subqueries = new List<IMongoQuery>();

        public QueryAndCombiner()
        {
        }

        public QueryAndCombiner(IMongoQuery subquery)
        {
            Add(subquery);
        }

        public void Add(IMongoQuery subquery)
        {
            // Skipping Query.Null lets callers pass optional filters straight in; Count then
            // counts only real clauses.
            if (subquery != Query.Null)
                subqueries.Add(subquery);
        }

        public int Count { get { return subqueries.Count; } }

        public IMongoQuery CombinedQuery
        {
            get
            {
                // Example: after Add(a), Add(Query.Null), Add(b) this returns And(a, b). With no
                // clauses it returns Exists("_id"), which every stored document satisfies.
                if (subqueries.Count > 0)
                    return Query.And(subqueries.ToArray());
                else
                    return Query.Exists("_id");
            }
        }
    }

    internal class QueryOrCombiner : QueryCombiner
    {
        private List<IMongoQuery> subqueries = new List<IMongoQuery>();

        public QueryOrCombiner()
        {
        }

        public QueryOrCombiner(IMongoQuery subquery)
        {
            Add(subquery);
        }

        public void Add(IMongoQuery subquery)
        {
            if (subquery != Query.Null)
                subqueries.Add(subquery);
        }

        public int Count { get { return subqueries.Count; } }

        public IMongoQuery CombinedQuery
        {
            get
            {
                if (subqueries.Count > 0)
                    return Query.Or(subqueries.ToArray());
                else
                    return Query.Exists("_id");
            }
        }
    }

}
