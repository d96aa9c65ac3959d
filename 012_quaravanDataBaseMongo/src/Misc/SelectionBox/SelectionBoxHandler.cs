/*
 * Fetches entries for a selection box through a SelectionBoxStrategy and returns each with a
 * "name" field taken from the strategy's proxy fields. Each constructor sets paging, projection
 * and sort, and starts the shared query combiner with blocked ids and a search condition. The
 * string-map constructor also parses paging text and a filter that depends on the strategy.
 * Callers may add conditions with ExtendQueryBy before calling GetJson or GetJsonArray, which run
 * the combined query and keep only items that end up with a name.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ISelectionBoxParameters = quaravan.Core.Web.ISelectionBoxParameters;
using CoreTools = quaravan.Core.Misc.Tools;

namespace quaravan.DataBase.Mongo.Misc.SelectionBox
{
    internal class SelectionBoxHandler
    {
        private const string NAME_RESPONSE_FIELD = "name";

        private int limit = 10;
        private int skip;

        private FieldsBuilder fields;
        private SortByBuilder sortByBuilder;
        private SelectionBoxStrategy dataStrategy;
        private QueryAndCombiner queryCombiner = new QueryAndCombiner();

        public SelectionBoxHandler(Map<string, string> args, SelectionBoxStrategy strategy)
        {
            this.dataStrategy = strategy;
            // int.TryParse writes 0 when the text is missing or not a number, so such a skip
            // becomes 0.
            int.TryParse(args.GetStringValue("skip"), out this.skip);
            if (this.skip < 0)
            {
                this.skip = 0;
            }

            // This overwrites the field's initial 10. Unparsable text or "0" gives 0, which
            // becomes int.MaxValue and returns every match. "-3" becomes 10, and "25" stays 25.
            int.TryParse(args.GetStringValue("limit"), out this.limit);
            if (this.limit < 0)
            {
                this.limit = 10;
            }
            else if (this.limit == 0)
            {
                this.limit = int.MaxValue;
            }

            string queryString = args.GetStringValue("pattern");
            this.fields = dataStrategy.CreateFieldsBuilder();
            // Only the name proxy is added here. The sub proxy is not forced into the projection.
            if (!this.fields.ToBsonDocument().Contains(this.dataStrategy.NameFieldProxy))
            {
                this.fields.Include(this.dataStrategy.NameFieldProxy);
            }

            this.sortByBuilder = this.dataStrategy.CreateSortByBuilder();

            string blockedOidsArg = args.GetStringValue("blockedOids");
            if (!string.IsNullOrEmpty(blockedOidsArg))
            {
                var blockedOids = CoreTools.ToOidList(blockedOidsArg);
                // Blocked ids are removed from both the entries and the count, because both use
                // the combined query.
                queryCombiner.Add(Query.NotIn("_id", new BsonArray(blockedOids)));
            }

            if (!string.IsNullOrEmpty(queryString))
            {
                // searchFields is split on commas with empty parts dropped, so "name,,email" gives
                // [name, email].
                var searchFields = args.GetStringValue("searchFields").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                // The pattern is lowercased with the current culture, then regex-escaped so it
                // matches literally.
                IMongoQuery mongoQuery = this.dataStrategy.CreateSearchQuery(Regex.Escape(queryString.ToLower()), searchFields);

                queryCombiner.Add(mongoQuery);
            }

            string filter = args.GetStringValue("filter");
            if (!string.IsNullOrEmpty(filter))
            {
                // The filter text is read according to the strategy's runtime type name. For any
                // type other than UserFactory and DepartmentFactory, it adds no condition.
                if (strategy.GetType().Name.Equals(@"UserFactory"))
                {
                    // An unparsable filter falls back to UserAccType.Balance.
                    var accType = EnumUtil.Parse(filter, UserAccType.Balance);
                    queryCombiner.Add(Query.EQ("acc_type", accType.ToString()));
                }
                else if (strategy.GetType().Name.Equals(@"DepartmentFactory"))
                {
                    // "all" and unknown values add nothing. "quota_not_in_use" also matches
                    // documents that have no use_quota field.
                    if (filter != "all")
                    {
                        switch (filter)
                        {
                            case "quota_in_use":
                                queryCombiner.Add(Query.EQ("use_quota", true));
                                break;
                            case "quota_not_in_use":
                                queryCombiner.Add(Query.Or(Query.EQ("use_quota", false), Query.NotExists("use_quota")));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skip and Limit are used as given, with no clamping, and there is no filter handling.
        /// BlockedOids and SearchPattern must not be null, because both are read before any check.
        /// </summary>
        public SelectionBoxHandler(ISelectionBoxParameters args, SelectionBoxStrategy strategy)
        {
            this.dataStrategy = strategy;
            this.skip = args.Skip;
            this.limit = args.Limit;
            this.fields = dataStrategy.CreateFieldsBuilder();
            if (!this.fields.ToBsonDocument().Contains(this.dataStrategy.NameFieldProxy))
            {
                this.fields.Include(this.dataStrategy.NameFieldProxy);
            }

            this.sortByBuilder = this.dataStrategy.CreateSortByBuilder();

            var blockedOids = args.BlockedOids;
            if (blockedOids.Count > 0)
            {
                queryCombiner.Add(Query.NotIn("_id", new BsonArray(blockedOids)));
            }

            var searchPattern = args.SearchPattern.ToLowerInvariant();
            if (!string.IsNullOrEmpty(searchPattern))
            {
                IMongoQuery mongoQuery = this.dataStrategy.CreateSearchQuery(Regex.Escape(searchPattern), args.SearchFields);

                queryCombiner.Add(mongoQuery);
            }
        }

        /// <summary>
        /// The condition joins the shared combiner. It affects only GetJson or GetJsonArray calls
        /// made afterwards, because those read CombinedQuery when they run.
        /// </summary>
        public void ExtendQueryBy(IMongoQuery query)
        {
            queryCombiner.Add(query);
        }

        public JObject GetJson()
        {
            // Entries and maxEntries use the same query, but the count ignores skip and limit.
            // entriesPerPage can report int.MaxValue when the map constructor lifted the limit.
            IMongoQuery query = queryCombiner.CombinedQuery;
            IList<ComplexListItem> result = this.dataStrategy.GetEntries(
                    query,
                    this.fields,
                    this.sortByBuilder,
                    this.skip,
                    this.limit);

            JArray data = RenameFields(result);
            return new JObject
            {
                { "entries", data },
                { "skipEntries", this.skip},
                { "entriesPerPage", this.limit},
                { "maxEntries", this.dataStrategy.GetMaxCount(query) },
            };
        }

        public JArray GetJsonArray()
        {
            // This is the same fetch as GetJson, without the paging metadata around it.
            IMongoQuery query = queryCombiner.CombinedQuery;
            IList<ComplexListItem> result = this.dataStrategy.GetEntries(
                    query,
                    this.fields,
                    this.sortByBuilder,
                    this.skip,
                    this.limit);

            return RenameFields(result);
        }

        /// <summary>
        /// Items with neither proxy field have no "name" after renaming and are dropped.
        /// </summary>
        private JArray RenameFields(IList<ComplexListItem> values)
        {
            JArray resultdata = new JArray();

            foreach (ComplexListItem item in values)
            {
                JObject jitem = item.ToJObject();
                RenameNameField(ref jitem);

                if (jitem.ContainsKey(NAME_RESPONSE_FIELD))
                {
                    resultdata.Add(jitem);
                }
            }

            return resultdata;
        }

        /// <summary>
        /// The name proxy wins. The sub proxy is used only when the name proxy is absent, and then
        /// it becomes "name". When both exist, the sub proxy field stays in the output under its
        /// own key.
        /// </summary>
        private void RenameNameField(ref JObject json)
        {
            JToken value;
            if (json.TryGetValue(this.dataStrategy.NameFieldProxy, out value))
            {
                json.Remove(this.dataStrategy.NameFieldProxy);
                json.Set(SelectionBoxHandler.NAME_RESPONSE_FIELD, value);
            }
            else if (json.TryGetValue(this.dataStrategy.SubFieldProxy, out value))
            {
                json.Remove(this.dataStrategy.SubFieldProxy);
                json.Set(SelectionBoxHandler.NAME_RESPONSE_FIELD, value);
            }
        }
    }
}
