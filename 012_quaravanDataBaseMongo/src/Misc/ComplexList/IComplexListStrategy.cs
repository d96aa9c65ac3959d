using System.Collections.Generic;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace quaravan.DataBase.Mongo.Misc.ComplexList
{
    /// <summary>
    /// <para>Generic/flexible MongoDB query that allows iterating a collection by a number of
    /// (different) criteria, and paginated so individual requests don't cause unduly long
    /// processing.</para>
    /// <para>The result of a ComplexListQuery should be a list of ComplexListItem containing
    /// at least an OID and a name proxy ID (the name is fetched from a different table,
    /// based on this proxy ID).</para>
    /// </summary>
    internal interface IComplexListStrategy
    {
        /// <summary>
        /// Retrieves NameFieldProxy&apos;s value, as provided to the constructor.
        /// </summary>
        string NameFieldProxy { get; }

        /// <summary>
        /// Retrieves SubFieldProxy&apos;s value, as provided to the constructor.
        /// </summary>
        string SubFieldProxy { get; }

        /// <summary>
        /// Creates a query based on the search pattern and a collection of fields to be
        /// searched. Use this method to specify which fields are considered as part of
        /// the search.
        /// </summary>
        /// <param name="escapedSearchPattern">The escaped search pattern.</param>
        /// <param name="searchFields">A collection of fields to search. This is a list
        ///     of FieldProxy. Currently, NO PROXY-BASED SEPARATION is performed at this
        ///     point. The fields passed are expanded UNCHANGED into the final query.</param>
        IMongoQuery CreateSearchQuery(string escapedSearchPattern,
            IEnumerable<string> searchFields);

        /// <summary>
        /// Creates a field builder prepopulated with the fields needed for this query.
        /// </summary>
        FieldsBuilder CreateFieldsBuilder();

        /// <summary>
        /// Create an sort builder.
        /// </summary>
        SortByBuilder CreateSortByBuilder();

        /// <summary>
        /// Executes the query and retrieves a page of its results.
        /// </summary>
        /// <param name="query">A query created by calling CreateSearchQuery first, or
        ///     an empty IMongoQuery to request all elements.</param>
        /// <param name="fields">A field selection. Use to create a performance optimiation
        ///     by only fetching needed fields.</param>
        /// <param name="sort">Defines how the result should be sorted.</param>
        /// <param name="skip">Number of rows to skip. A value of zero or less indicates that
        ///     no rows should be skipped.</param>
        /// <param name="limit">Maximum number of rows to retrieve. A value of zero or less
        ///     indicates that all available rows shall be retrieved.</param>
        /// <returns>The list of ComplexListItem entries of the requested page.</returns>
        IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit);

        /// <summary>
        /// Retrieves the number of found entries for a given query.
        /// </summary>
        /// <param name="query">A query created by calling CreateSearchQuery first, or
        ///     an empty IMongoQuery to request all elements.</param>
        /// <returns>The number of found entries.</returns>
        long GetMaxCount(IMongoQuery query);
    }
}
