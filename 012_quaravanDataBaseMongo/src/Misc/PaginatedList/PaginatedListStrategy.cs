using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.ToolBox.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;

namespace quaravan.DataBase.Mongo.Misc.PaginatedList
{
    /// <summary>
    /// <para>A wrapper around an IComplexListStrategy that adds the possibility to filter
    /// a PaginatedList. The general principle is that one or more filter queries are
    /// added on top of the normal query building process to only return entries that
    /// specifically match a UI-defined filter.</para>
    /// <para>As an example, whene used with a JobQuery, a filter could only return
    /// currently running jobs or only ones printing on a certain device/user etc.</para>
    /// <para>A complication is given by the fact that filters should also be &quot;stackable&quot;,
    /// meaning that multiple filters can be combined. This also needs to be addressed
    /// by the filter implementation: A filter takes a Map&lt;string,string&gt; where the keys
    /// are filter names and the values represent the specific criteria for each filter.
    /// Filter names are top-level JSON-like constructs of the type {name:value}, JSON
    /// syntax that MongoDB understands natively.</para>
    /// <para>Combining multiple filters is a matter of adding all active combinations into
    /// the JSON structure (that represents a MongoDB query) and thus tightening the
    /// search result.</para>
    /// </summary>
    internal interface PaginatedListStrategy : IComplexListStrategy
    {
        /// <summary>
        /// Each map entry is a filter name and its criterion; all active entries are combined into
        /// one query, so every added filter narrows the result further.
        /// </summary>
        IMongoQuery CreateFilterQuery(Map<string, string> filters);
    }
}
