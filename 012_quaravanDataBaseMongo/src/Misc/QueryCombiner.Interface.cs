using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace quaravan.DataBase.Mongo.Misc
{
    /// <summary>
    /// Little helper class that can be used to build and efficient, combined query from a
    /// number of single queries. Use the Add() method to add queries. When you are finished,
    /// you can retrieve the combined query from CombinedQuery.
    /// </summary>
    internal interface QueryCombiner
    {
        /// <summary>
        /// Adds an additional query to the combiner.
        /// </summary>
        /// <param name="subquery">The additional query to be added. You may add NULL
        ///     queries - these will simply have no effect.</param>
        void Add(IMongoQuery subquery);

        /// <summary>
        /// Retrieves the number of non-null queries added until now.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Retrieves the finalised query. This is valid from the time the first
        /// query has been added (Count&gt;0). New queries can still be added after
        /// this propety has been invoked, though this shouldn't make much sense.
        /// </summary>
        IMongoQuery CombinedQuery { get; }
    }
}
