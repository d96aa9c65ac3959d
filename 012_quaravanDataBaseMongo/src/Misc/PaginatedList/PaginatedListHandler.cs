/*
 * Serves one page of list entries and builds queries for batch actions, with a
 * PaginatedListStrategy supplying the filter, search, projection, sort, fetch and count. GetValues
 * combines the filter and search queries, forces the name and sub proxy fields into the
 * projection, and picks sort keys from the strategy's runtime type name and the Sort flag. It then
 * fetches one page and a total count with the same query. Fetched items have their proxy fields
 * renamed to "name" and "sub", and items without a "name" are dropped. CreateBatchQuery reuses the
 * filter and search logic to target the checked entries or the unchecked ones.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IPaginatedListParameters = quaravan.Core.Web.IPaginatedListParameters;

namespace quaravan.DataBase.Mongo.Misc.PaginatedList
{
    internal class PaginatedListHandler
    {
        private const string NAME_RESPONSE_FIELD = "name";
        private const string SUB_RESPONSE_FIELD = "sub";

        private PaginatedListStrategy listStrategy;

        private string nameFieldProxy;
        private string subFieldProxy;

        public PaginatedListHandler(PaginatedListStrategy strategy)
        {
            this.listStrategy = strategy;
            this.nameFieldProxy = strategy.NameFieldProxy;
            this.subFieldProxy = strategy.SubFieldProxy;
        }

        public JObject GetValues(IPaginatedListParameters args)
        {
            // Out-of-range paging values are corrected instead of rejected: Skip -5 with Limit 0
            // becomes skip 0 and limit 10.
            int skip = args.Skip;
            if (skip < 0)
            {
                skip = 0;
            }

            int limit = args.Limit;
            if (limit <= 0)
            {
                limit = 10;
            }

            var query = args.SearchPattern;
            QueryAndCombiner queryCombiner = new QueryAndCombiner();
            IMongoQuery filterQuery = this.listStrategy.CreateFilterQuery(args.Filters);
            queryCombiner.Add(filterQuery);

            IMongoQuery searchQuery = Query.Null;
            // A DepartmentFactory strategy always gets a search query, even without a pattern. A
            // null pattern becomes an empty string first, so the lowercase and escape steps have
            // input.
            if (!string.IsNullOrEmpty(query) || this.listStrategy.GetType().Name.Equals(@"DepartmentFactory"))
            {
                if (query == null)
                {
                    query = string.Empty;
                }

                // The pattern is lowercased, then regex-escaped so the user's text matches
                // literally: "A.b" becomes "a\.b".
                var escapedPattern = Regex.Escape(query.ToLowerInvariant());
                searchQuery = this.listStrategy.CreateSearchQuery(escapedPattern, args.SearchFields);
            }

            queryCombiner.Add(searchQuery);
            IMongoQuery mongoQuery = queryCombiner.CombinedQuery;

            FieldsBuilder fields = listStrategy.CreateFieldsBuilder();
            // RenameFields reads the name and sub proxy fields, so they are added to the
            // projection unless the strategy already lists them.
            if (!fields.ToBsonDocument().Contains(this.nameFieldProxy))
            {
                fields.Include(this.nameFieldProxy);
            }

            if (!fields.ToBsonDocument().Contains(this.subFieldProxy))
            {
                fields.Include(this.subFieldProxy);
            }

            SortByBuilder sortByBuilder = this.listStrategy.CreateSortByBuilder();
            string[] sortKeys = new string[0];
            // Only the listed strategy types get sort keys. DeviceFactory sorts by serial in cloud
            // mode and by ip_sort then ip otherwise. For any other type the keys stay empty.
            switch (this.listStrategy.GetType().Name)
            {
                case "DeviceFactory":
                    sortKeys = (quaravan.Core.App.Config.CloudMode) ? new string[] { "serial" } : new string[] { "ip_sort", "ip" };
                    break;
                case "QueueFactory":
                case "ProjectFactory":
                case "DepartmentFactory":
                case "UserFactory":
                    sortKeys = new string[] { "name_sort", NAME_RESPONSE_FIELD };
                    break;
            }
            // Sort must not be null. "true" replaces the strategy's sort with descending keys,
            // "false" replaces it with ascending keys, and any other value keeps the strategy's
            // own builder.
            if (args.Sort.Equals("true"))
            {
                sortByBuilder = new SortByBuilder().Descending(sortKeys);
            }
            else if (args.Sort.Equals("false"))
            {
                sortByBuilder = new SortByBuilder().Ascending(sortKeys);
            }

            // "maxEntries" is counted with the same combined query but without skip and limit.
            // "filter" tells whether the strategy returned something other than Query.Null for the
            // filters.
            return new JObject
            {
                { "values", RenameFields(this.listStrategy.GetEntries(mongoQuery, fields, sortByBuilder, skip, limit)) },
                { "skipEntries", skip},
                { "entriesPerPage", limit},
                { "maxEntries", this.listStrategy.GetMaxCount(mongoQuery) },
                { "filter",  filterQuery != Query.Null},
            };
        }

        public IMongoQuery CreateBatchQuery(IPaginatedListParameters args)
        {
            // With AreAllChecked the checked ids are exclusions; otherwise they are the only
            // targets. For example, all checked with [a, b] gives the filter, the search and _id
            // not in [a, b]. With nothing checked and AreAllChecked false, only the filter query
            // is returned and the search pattern is not applied.
            bool allChecked = args.AreAllChecked;
            BsonArray checkedOids = new BsonArray(args.CheckedOids);

            var searchPattern = args.SearchPattern;
            QueryAndCombiner queryCombiner = new QueryAndCombiner();
            IMongoQuery filterQuery = this.listStrategy.CreateFilterQuery(args.Filters);
            queryCombiner.Add(filterQuery);

            if (allChecked || checkedOids.Count > 0)
            {
                if (!string.IsNullOrEmpty(searchPattern))
                {
                    queryCombiner.Add(this.listStrategy.CreateSearchQuery(Regex.Escape(searchPattern.ToLowerInvariant()), args.SearchFields));
                }

                if (allChecked)
                {
                    queryCombiner.Add(Query.NotIn("_id", checkedOids));
                }
                else
                {
                    queryCombiner.Add(Query.In("_id", checkedOids));
                }
            }

            return queryCombiner.CombinedQuery;
        }

        /// <summary>
        /// Items with neither proxy field end up without "name" and are left out, so "values" can
        /// hold fewer items than the limit.
        /// </summary>
        private JArray RenameFields(IList<ComplexListItem> values)
        {
            JArray resultdata = new JArray();

            foreach (ComplexListItem item in values)
            {
                JObject jitem = item.ToJObject();
                RenameNameFields(ref jitem);

                if (jitem.ContainsKey(NAME_RESPONSE_FIELD))
                {
                    resultdata.Add(jitem);
                }
            }

            return resultdata;
        }

        /// <summary>
        /// Both proxy fields are removed before the response fields are set, so a proxy already
        /// called "name" or "sub" is not deleted after being written. With proxies title and code,
        /// {title:"X", code:"7"} becomes {name:"X", sub:"7"}, and {code:"7"} alone becomes
        /// {name:"7"}.
        /// </summary>
        private void RenameNameFields(ref JObject json)
        {
            bool nameIn = json.TryGetValue(this.nameFieldProxy, out var name);
            if (nameIn)
            {
                json.Remove(this.nameFieldProxy);
            }

            bool subIn = json.TryGetValue(this.subFieldProxy, out var sub);
            if (subIn)
            {
                json.Remove(this.subFieldProxy);
            }

            if (nameIn)
            {
                json.Set(PaginatedListHandler.NAME_RESPONSE_FIELD, name);
                if (subIn)
                {
                    json.Set(PaginatedListHandler.SUB_RESPONSE_FIELD, sub);
                }
            }
            else if (subIn)
            {
                json.Set(PaginatedListHandler.NAME_RESPONSE_FIELD, sub);
            }
        }
    }
}
