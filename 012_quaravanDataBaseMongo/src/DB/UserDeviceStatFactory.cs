/*
 * Keeps monthly usage totals per user and per device in the MongoDB collection user_device_stat,
 * with each BSON document wrapped in the nested UserDeviceStat class. UpdateMonthlyUserDeviceStat
 * gets page counts and upload job sizes for a month from RecordFactory. For each user or device it
 * finds or inserts one document for that year, month and type through
 * GetOrCreateUserDeviceStatByDate, then assigns the counters to the returned wrapper. The
 * management methods build a filter from the type, search text and timespan, run an aggregation
 * that sums one counter per user or device with sorting and paging, count the groups in a second
 * aggregation, and return both as JSON. Each database access opens its database through a new
 * MongoDbClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using quaravan.Core.DB;
using quaravan.Core.DB.UserDeviceStat;
using quaravan.Core.Report;
using quaravan.Core.Web;

using Newtonsoft.Json.Linq;

using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

using quaravan.ToolBox;
using quaravan.ToolBox.Misc;

using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.Misc;
using quaravan.Core.Log;

namespace quaravan.DataBase.Mongo.DB {
    public class UserDeviceStatFactory : IUserDeviceStatFactory {

        #region SUB-TYPES

        /// <summary>
        /// Typed view over one user_device_stat document, where every property reads or writes a
        /// field named in Keys. It is built only by this factory, from documents that were found,
        /// listed or just inserted.
        /// </summary>
        private sealed class UserDeviceStat : DBBson, IUserDeviceStat {
            
            internal UserDeviceStat(BsonDocument clientBson) : base(clientBson, CollectionName) { }

            #region PROPERTIES

            public DateTime Date {
                // The stored month is turned into the first day of that month at local midnight,
                // so for year Y and month 3 the result is day 1 of month 3 at 00:00. Day and time
                // are not stored.
                get { return new DateTime(GetAsInt(Keys.YEAR), GetAsInt(Keys.MONTH), 1, 0, 0, 0, DateTimeKind.Local); }
                // Only the year and month of the assigned value are kept, so two dates in the same
                // month set the same fields.
                set {
                    SetInt(Keys.YEAR, value.Year);
                    SetInt(Keys.MONTH, value.Month);
                }
            }

            public int Year {
                get { return GetAsInt(Keys.YEAR); }
                set { SetInt(Keys.YEAR, value); }
            }

            public int Month {
                get { return GetAsInt(Keys.MONTH); }
                set { SetInt(Keys.MONTH, value); }
            }

            public UserDeviceStatType Type {
                // The type is stored as the enum name, and a stored string that EnumUtil.Parse
                // cannot read falls back to default(UserDeviceStatType).
                get { return EnumUtil.Parse(GetAsString(Keys.TYPE), default(UserDeviceStatType)); }
                set { SetString(Keys.TYPE, value.ToString()); }
            }

            public DateTime LastUpdate {
                get { return GetAsDateTime(Keys.LAST_UPDATE); }
                set { SetDateTime(Keys.LAST_UPDATE, value); }
            }

            public string UserName {
                get { return GetAsString(Keys.USERNAME); }
                set { SetString(Keys.USERNAME, value); }
            }

            public string UserFullname {
                get { return GetAsString(Keys.USERFULLNAME); }
                set { SetString(Keys.USERFULLNAME, value); }
            }

            public string SerialNumber {
                get { return GetAsString(Keys.SERIAL_NUMBER); }
                set { SetString(Keys.SERIAL_NUMBER, value); }
            }

            public long UploadJobSize {
                get { return GetAsLong(Keys.UPLOAD_JOB_SIZE); }
                set { SetLong(Keys.UPLOAD_JOB_SIZE, value); }
            }

            public int PagesCount {
                get { return GetAsInt(Keys.PAGES_COUNT); }
                set { SetInt(Keys.PAGES_COUNT, value); }
            }
            #endregion

            /// <summary>
            /// Field names used in the stored documents, in queries, in the aggregation stages and
            /// in the sort of GetAll.
            /// </summary>
            public struct Keys {
                internal const string ID = "id";
                internal const string MONTH = "month";
                internal const string YEAR = "year";
                internal const string TYPE = "type";
                internal const string USERNAME = "username";
                internal const string USERFULLNAME = "userfullname";
                internal const string SERIAL_NUMBER = "serial_number";
                internal const string UPLOAD_JOB_SIZE = "upload_job_size";
                internal const string PAGES_COUNT = "pages_count";
                internal const string LAST_UPDATE = "last_update";
            }
        }
        #endregion

        /// <summary>
        /// Collection name shared by the wrapper constructor and by every query, insert,
        /// aggregation and delete in this factory.
        /// </summary>
        static readonly string CollectionName = "user_device_stat";

        /// <summary>
        /// Runs a single-document query and returns null instead of a wrapper when nothing matches.
        /// </summary>
        private IUserDeviceStat FindOne(IMongoQuery query) {
            MongoDatabase reportsDB = new MongoDbClient().GetDatabase();
            MongoCollection collection = reportsDB.GetCollection(CollectionName);

            BsonDocument userstatsBson = collection.FindOneAs<BsonDocument>(query);

            return (userstatsBson != null) ? new UserDeviceStat(userstatsBson) : null;

        }

        #region INTERFACE IUserDeviceStatFactory

        public IUserDeviceStat FindByOID(OID oid) {
            // A null OID or one marked IsNull returns null without querying the database.
            if (oid != null && !oid.IsNull) {
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }
            return null;
        }

        public List<IUserDeviceStat> GetAll() {
            List<IUserDeviceStat> ret = new List<IUserDeviceStat>();

            MongoDatabase reportsDB = new MongoDbClient().GetDatabase();
            MongoCollection collection = reportsDB.GetCollection(CollectionName);

            // The whole collection is read, and the cursor sort orders the documents by year and
            // then by month, both ascending.
            MongoCursor<BsonDocument> result = collection.FindAllAs<BsonDocument>();
            result.SetSortOrder(SortBy.Ascending(UserDeviceStat.Keys.YEAR, UserDeviceStat.Keys.MONTH));
            foreach (BsonDocument stat in result) {
                ret.Add(new UserDeviceStat(stat));
            }

            return ret;
        }

        /// <summary>
        /// Returns the document for one year, month and type and, for users, one username and full
        /// name, or for devices, one serial number. The document is inserted first if it does not
        /// exist. The type must match the runtime class of userDeviceStat (MonthlyUserStatData for
        /// User, MonthlyDeviceStatData for Device), because the as casts below give null otherwise
        /// and the property reads then throw.
        /// </summary>
        public IUserDeviceStat GetOrCreateUserDeviceStatByDate(int year, int month, UserDeviceStatType type,
            IMonthlyUserDeviceStatData userDeviceStat) {
            MongoDatabase reportsDb = new MongoDbClient().GetDatabase();
            // RequestStart keeps the lookup and the possible insert on the same connection request
            // of the legacy driver, so the returned document is the one just written.
            using (reportsDb.RequestStart()) {
                MongoCollection collection = reportsDb.GetCollection(CollectionName);


                QueryAndCombiner search = new QueryAndCombiner();
                search.Add(Query.And(
                    Query.EQ(UserDeviceStat.Keys.YEAR, year),
                    Query.EQ(UserDeviceStat.Keys.MONTH, month),
                    Query.EQ(UserDeviceStat.Keys.TYPE, type.ToString())
                    ));

                // User documents are told apart by the username and full name pair, device
                // documents by serial number. Any other type is matched on year, month and type
                // alone.
                if (type == UserDeviceStatType.User) {
                    MonthlyUserStatData userData = userDeviceStat as MonthlyUserStatData;
                    // A null full name is matched with EQ null, which in MongoDB also matches a
                    // document where the field is missing. That is the shape inserted below, so
                    // such a document is found again next time.
                    search.Add(Query.And(
                        Query.EQ(UserDeviceStat.Keys.USERNAME, userData.Username),
                        Query.EQ(UserDeviceStat.Keys.USERFULLNAME, userData.UserFullname)));
                }
                else if (type == UserDeviceStatType.Device) {
                    MonthlyDeviceStatData deviceData = userDeviceStat as MonthlyDeviceStatData;
                    search.Add(Query.EQ(UserDeviceStat.Keys.SERIAL_NUMBER, deviceData.SerialNumber));
                }

                IMongoQuery combinedQuery = search.CombinedQuery;
                BsonDocument userstatsBson = collection.FindOneAs<BsonDocument>(combinedQuery);

                // Create "user_device_stat" collection document.
                if (userstatsBson == null) {
                    userstatsBson = new BsonDocument {
                        {UserDeviceStat.Keys.YEAR, year},
                        {UserDeviceStat.Keys.MONTH, month},
                        {UserDeviceStat.Keys.TYPE, type.ToString()}
                    };

                    if (type == UserDeviceStatType.User) {
                        MonthlyUserStatData userData = userDeviceStat as MonthlyUserStatData;
                        userstatsBson.Add(UserDeviceStat.Keys.USERNAME, userData.Username);
                        // The full name is written only when it is not null, using the conditional
                        // Add overload of BsonDocument.
                        userstatsBson.Add(UserDeviceStat.Keys.USERFULLNAME, userData.UserFullname, userData.UserFullname != null);
                    }
                    else if (type == UserDeviceStatType.Device) {
                        MonthlyDeviceStatData deviceData = userDeviceStat as MonthlyDeviceStatData;
                        userstatsBson.Add(UserDeviceStat.Keys.SERIAL_NUMBER, deviceData.SerialNumber);
                    }

                    // An acknowledged insert reports its outcome. A failed result is logged and
                    // raised as a MongoException, so the caller never gets a wrapper for an
                    // unsaved document.
                    WriteConcernResult result = collection.Insert(userstatsBson, WriteConcern.Acknowledged);
                    if (!result.Ok) {
                        Logger.General()
                            .Error(null, $"Error: {result.ErrorMessage}");
                        throw new MongoException(result.ErrorMessage);
                    }
                }

                return new UserDeviceStat(userstatsBson);
            }
        }

        public JObject GetUserUploadJobSizeForManagement(IPaginatedListParameters args, string encryptPassword) {
            return GetManagementData(args, UserDeviceStat.Keys.UPLOAD_JOB_SIZE, encryptPassword, UserDeviceStatType.User);
        }

        public JObject GetUserPagesCountForManagement(IPaginatedListParameters args, string encryptPassword) {
            return GetManagementData(args, UserDeviceStat.Keys.PAGES_COUNT, encryptPassword, UserDeviceStatType.User);
        }

        public JObject GetDevicePagesCountForManagement(IPaginatedListParameters args, string encryptPassword) {
            return GetManagementData(args, UserDeviceStat.Keys.PAGES_COUNT, encryptPassword, UserDeviceStatType.Device);
        }

        /// <summary>
        /// Shared body of the three public management queries. sumField picks the counter to total,
        /// and userDeviceType picks whether rows are per user or per device. The returned JSON
        /// holds one page of rows plus the total number of rows for paging.
        /// </summary>
        public JObject GetManagementData(IPaginatedListParameters args, string sumField, string encryptPassword,
            UserDeviceStatType userDeviceType) {
            
            var query = BuildQuery(args, sumField, userDeviceType);

            // A negative skip is raised to 0, and the page size is never below 10, so a requested
            // limit of 5 becomes 10 while 25 stays 25.
            var skip = Math.Max(0, args.Skip);
            var limit = Math.Max(10, args.Limit);

            // Rows are always ordered by the summed value, never by name.
            string sortField = "sub";

            // Only the text "true", in any letter case, sorts descending. Any other value sorts
            // ascending.
            bool sortDescending = args.Sort.Equals("true", StringComparison.OrdinalIgnoreCase);
            
            var pipelineArgs = new AggregateArgs { Pipeline = BuildAggregationPipeline(query, userDeviceType, sumField, skip, limit, sortField, sortDescending) };
            var result = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Aggregate(pipelineArgs)
                .ToList();

            // The count uses the same filter and grouping as the page query but no skip or limit,
            // so it is the number of users or devices over all pages.
            long maxEntries = GetTotalCount(query, userDeviceType);

            return BuildResultJson(result, query, skip, limit, maxEntries);
        }

        /// <summary>
        /// Builds the match filter: documents of the requested type whose summed field is not 0,
        /// the optional search clause, and the month range from the filterTimespan filter.
        /// </summary>
        private IMongoQuery BuildQuery(IPaginatedListParameters args, string sumField, UserDeviceStatType userDeviceType) {
            QueryAndCombiner query = new QueryAndCombiner();
            query.Add(Query.EQ(UserDeviceStat.Keys.TYPE, userDeviceType.ToString()));
            // In MongoDB, NE also matches documents where the field is missing, so only documents
            // holding a stored 0 are excluded.
            query.Add(Query.NE(sumField, 0));

            string searchPattern = args.SearchPattern;
            var searchPatternQuery = BuildSearchPatternQuery(searchPattern, userDeviceType);
            query.Add(searchPatternQuery);

            // The filterTimespan value is parsed with Month6 as the fallback template.
            // ReportFilterTimespan then turns it into the From and To dates used for the month
            // range.
            ReportFilterTimespan filterTimespan = ReportFilterTimespan.RecalculateTimespanFrom(
                EnumUtil.Parse(args.Filters.GetStringValue("filterTimespan").ToString(),
                ReportFilterTimespanTemplate.Month6), DateTime.MinValue, DateTime.MaxValue);

            var timeRangeQuery = BuildTimeRangeQuery(filterTimespan);

            query.Add(timeRangeQuery);

            return query.CombinedQuery;
        }

        /// <summary>
        /// An empty or null pattern gives Query.Null. Otherwise the result is an OR of
        /// case-insensitive regex matches on the fields for the given type.
        /// </summary>
        private IMongoQuery BuildSearchPatternQuery(string searchPattern, UserDeviceStatType type) {
            if (string.IsNullOrEmpty(searchPattern))
                return Query.Null;

            // Regex.Escape makes the user text match literally, so a pattern such as "a.b" matches
            // only the characters a, dot, b. Lowercasing has no effect on the result, because the
            // "i" option already ignores case.
            string escapedSearchPattern = Regex.Escape(searchPattern.ToLowerInvariant());

            QueryOrCombiner searchQuery = new QueryOrCombiner();
            if (type == UserDeviceStatType.User) {
                searchQuery.Add(Query.Matches(UserDeviceStat.Keys.USERFULLNAME, new BsonRegularExpression(escapedSearchPattern, "i")));
                // Each field is searched both as stored and in its companion field with the _sort
                // suffix.
                searchQuery.Add(Query.Matches("userfullname_sort", new BsonRegularExpression(escapedSearchPattern, "i")));
                searchQuery.Add(Query.Matches(UserDeviceStat.Keys.USERNAME, new BsonRegularExpression(escapedSearchPattern, "i")));
                searchQuery.Add(Query.Matches("username_sort", new BsonRegularExpression(escapedSearchPattern, "i")));

                // When the typed text is part of the unknown-user label, ignoring case, users with
                // both an empty username and an empty full name also match. These are the rows
                // that the projection displays under that label.
                if (Common.UnknownUser.ToLower().Contains(searchPattern.ToLower()))
                    searchQuery.Add(Query.And(Query.EQ(UserDeviceStat.Keys.USERFULLNAME, string.Empty),
                        Query.EQ(UserDeviceStat.Keys.USERNAME, string.Empty)));
            }
            else if (type == UserDeviceStatType.Device) {
                searchQuery.Add(Query.Matches(UserDeviceStat.Keys.SERIAL_NUMBER, new BsonRegularExpression(escapedSearchPattern, "i")));
                searchQuery.Add(Query.Matches("serial_number_sort", new BsonRegularExpression(escapedSearchPattern, "i")));
            }
            return searchQuery.CombinedQuery;
        }
        /// <summary>
        /// Filters year and month pairs to the inclusive range from timespan.From to timespan.To.
        /// For From in year Y, month 9 and To in year Y+1, month 2, a document passes when year
        /// &gt; Y or (year = Y and month &gt;= 9), and year &lt; Y+1 or (year = Y+1 and month &lt;=
        /// 2).
        /// </summary>
        private IMongoQuery BuildTimeRangeQuery(ReportFilterTimespan timespan) {
            QueryAndCombiner reportTimeRange = new QueryAndCombiner();

            QueryOrCombiner timeRangeYearGtFrom = new QueryOrCombiner();
            timeRangeYearGtFrom.Add(Query.GT(UserDeviceStat.Keys.YEAR, timespan.From.Year));
            timeRangeYearGtFrom.Add(Query.And(
                Query.EQ(UserDeviceStat.Keys.YEAR, timespan.From.Year),
                Query.GTE(UserDeviceStat.Keys.MONTH, timespan.From.Month)
            ));
            reportTimeRange.Add(timeRangeYearGtFrom.CombinedQuery);

            QueryOrCombiner timeRangeYearLtTo = new QueryOrCombiner();
            timeRangeYearLtTo.Add(Query.LT(UserDeviceStat.Keys.YEAR, timespan.To.Year));
            timeRangeYearLtTo.Add(Query.And(
                Query.EQ(UserDeviceStat.Keys.YEAR, timespan.To.Year),
                Query.LTE(UserDeviceStat.Keys.MONTH, timespan.To.Month)
            ));
            reportTimeRange.Add(timeRangeYearLtTo.CombinedQuery);

            return reportTimeRange.CombinedQuery;
        }

        /// <summary>
        /// Pipeline order: match, group with a sum into "sub", project "name" and "sub", sort on
        /// sortBy, then skip and limit. Paging therefore applies to grouped rows, not to monthly
        /// documents.
        /// </summary>
        List<BsonDocument> BuildAggregationPipeline(IMongoQuery query, UserDeviceStatType userDeviceType, 
    string sumField, int skip, int limit, string sortBy, bool sortDescending) {
            var matchStage = new BsonDocument("$match", query.ToBsonDocument());

            var groupBy = new BsonDocument();
            if (userDeviceType == UserDeviceStatType.User) {
                // Users are grouped on the full name and username pair, so the same username with
                // two different full names yields two rows.
                groupBy["_id"] = new BsonDocument {
        { UserDeviceStat.Keys.USERFULLNAME, $"${UserDeviceStat.Keys.USERFULLNAME}" },
        { UserDeviceStat.Keys.USERNAME, $"${UserDeviceStat.Keys.USERNAME}" }
    };

            } else if (userDeviceType == UserDeviceStatType.Device) {
                groupBy["_id"] = $"${UserDeviceStat.Keys.SERIAL_NUMBER}";
            }
            // Every monthly value of sumField in a group is added into "sub". For three months
            // with 10, 20 and 5 pages, sub is 35.
            groupBy["sub"] = new BsonDocument("$sum", $"${sumField}");
            var groupStage = new BsonDocument("$group", groupBy);

            BsonValue subField = $"$sub";
            // For upload job size, the total is divided by 1048576 and cut, not rounded, to two
            // decimals with floor(x * 100) / 100. A total of 3000000 gives 2.861..., then
            // 286.1..., floor 286, and finally 2.86. Sorting runs after this projection, so it
            // uses the cut value.
            if (sumField == UserDeviceStat.Keys.UPLOAD_JOB_SIZE) {
                subField = new BsonDocument("$divide", new BsonArray {
                        new BsonDocument("$floor", new BsonArray {
                            new BsonDocument("$multiply", new BsonArray {
                                new BsonDocument("$divide", new BsonArray { "$sub", 1048576 }),
                                100
                            })
                        }),
                        100
                    });
            }

            var projectStage = new BsonDocument();
            if (userDeviceType == UserDeviceStatType.User) {
                projectStage = new BsonDocument {
                    { "$project", new BsonDocument {
                        { "name", BuildUserTypeProjection() },
                        { "sub", subField }
                        }
                    }
                };
            } else if (userDeviceType == UserDeviceStatType.Device) {
                projectStage = new BsonDocument {
                    { "$project", new BsonDocument {
                            { "name", "$_id" },
                            { "sub", subField }
                        }
                    }
                };
            }
            
            // sortBy is a field of the projected rows, so it has to be "name" or "sub" to have an
            // effect.
            var sortStage = new BsonDocument("$sort", new BsonDocument(sortBy, sortDescending ? -1 : 1));

            var skipStage = new BsonDocument("$skip", skip);
            var limitStage = new BsonDocument("$limit", limit);
            
            return new List<BsonDocument> {
                matchStage,
                groupStage,
                projectStage,
                sortStage,
                skipStage,
                limitStage
            };
        }

        /// <summary>
        /// Builds the display name of a user row. When both full name and username are null or
        /// empty, the result is the unknown-user label. When they are equal, it is the full name
        /// alone. When only the full name is null or empty, it is the username. Otherwise it is
        /// "full name (username)", so full name F and username u give "F (u)".
        /// </summary>
        private BsonDocument BuildUserTypeProjection() {
            return new BsonDocument("$cond",
                new BsonArray {
                        new BsonDocument("$and",
                            new BsonArray {
                                new BsonDocument("$or",
                                    new BsonArray {
                                        new BsonDocument("$eq",
                                            new BsonArray { $"$_id.{UserDeviceStat.Keys.USERFULLNAME}", BsonNull.Value }),
                                        new BsonDocument("$eq",
                                            new BsonArray { $"$_id.{UserDeviceStat.Keys.USERFULLNAME}", string.Empty })
                                    }),
                                new BsonDocument("$or",
                                    new BsonArray {
                                        new BsonDocument("$eq",
                                            new BsonArray { $"$_id.{UserDeviceStat.Keys.USERNAME}", BsonNull.Value }),
                                        new BsonDocument("$eq",
                                            new BsonArray { $"$_id.{UserDeviceStat.Keys.USERNAME}", string.Empty })
                                    })
                            }),
                        Common.UnknownUser,
                        new BsonDocument("$cond",
                            new BsonArray {
                                new BsonDocument("$eq",
                                    new BsonArray { $"$_id.{UserDeviceStat.Keys.USERFULLNAME}", $"$_id.{UserDeviceStat.Keys.USERNAME}" }),
                                $"$_id.{UserDeviceStat.Keys.USERFULLNAME}",
                                new BsonDocument("$cond",
                                    new BsonArray {
                                        new BsonDocument("$or",
                                            new BsonArray {
                                                new BsonDocument("$eq",
                                                    new BsonArray { $"$_id.{UserDeviceStat.Keys.USERFULLNAME}", BsonNull.Value }),
                                                new BsonDocument("$eq",
                                                    new BsonArray { $"$_id.{UserDeviceStat.Keys.USERFULLNAME}", string.Empty })
                                            }),
                                        $"$_id.{UserDeviceStat.Keys.USERNAME}",
                                        new BsonDocument("$concat", new BsonArray {
                                            $"$_id.{UserDeviceStat.Keys.USERFULLNAME}",
                                            " (",
                                            $"$_id.{UserDeviceStat.Keys.USERNAME}",
                                            ")"
                                        })
                                    })
                            })
                    });
        }

        /// <summary>
        /// Counts the distinct groups that the page query would produce by running the same match
        /// and group, then $count. With no matching documents the aggregation returns no document,
        /// and 0 is returned.
        /// </summary>
        private long GetTotalCount(IMongoQuery query, UserDeviceStatType userDeviceType) {
            var matchStage = new BsonDocument("$match", query.ToBsonDocument());

            var groupBy = new BsonDocument();
            if (userDeviceType == UserDeviceStatType.User) {
                groupBy["_id"] = new BsonDocument {
        { UserDeviceStat.Keys.USERFULLNAME, $"${UserDeviceStat.Keys.USERFULLNAME}" },
        { UserDeviceStat.Keys.USERNAME, $"${UserDeviceStat.Keys.USERNAME}" }
    };

            } else if (userDeviceType == UserDeviceStatType.Device) {
                groupBy["_id"] = $"${UserDeviceStat.Keys.SERIAL_NUMBER.ToString()}";
            }

            var groupStage = new BsonDocument("$group", groupBy);


            var countStage = new BsonDocument("$count", "totalCount");

            var pipelineArgs = new AggregateArgs {
                Pipeline = new List<BsonDocument> { matchStage, groupStage, countStage }
            };

            var result = new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Aggregate(pipelineArgs)
                .ToList();

            var countResult = result.FirstOrDefault();

            if (countResult == null)
                return 0;
            return countResult["totalCount"].ToInt64();
        }

        /// <summary>
        /// Turns the aggregation rows into the page JSON. "values" holds the name and sub of each
        /// row, while skipEntries, entriesPerPage and maxEntries echo the paging numbers used.
        /// </summary>
        JObject BuildResultJson(IEnumerable<BsonDocument> result, IMongoQuery query, int skip, int limit, long maxEntries) {
            var values = new JArray();
            foreach (BsonDocument bson in result) {
                // The projection keeps the group key in _id, and it is dropped here so that each
                // JSON row carries only name and sub.
                bson.Remove("_id");
                var jObject = bson.ToJObject();
                values.Add(jObject);
            }

            return new JObject {
        { "values", values },
        { "skipEntries", skip },
        { "entriesPerPage", limit },
        { "maxEntries", maxEntries }
    };
        }




        /// <summary>
        /// Refreshes the counters of the current month. When run on day 1 of a month, it first
        /// refreshes the previous month as well, so the last day of that month is counted too. Any
        /// exception is logged and not rethrown.
        /// </summary>
        public void UpdateMonthlyUserDeviceStat() {
            try {
                DateTime now = DateTime.Now;
                if (now.Day == 1) {
                    // 1. This is the first day of the month
                    DateTime lastMonthDate = now.AddMonths(-1);
                    // Each type is updated in its own call, and UpdateUserDeviceStats catches its
                    // own errors, so a failure for users does not stop the device update.
                    UpdateUserDeviceStats(lastMonthDate, UserDeviceStatType.User);
                    UpdateUserDeviceStats(lastMonthDate, UserDeviceStatType.Device);
                }
                // 2. We still need to update current month User/device stat record counters
                UpdateUserDeviceStats(now, UserDeviceStatType.User);
                UpdateUserDeviceStats(now, UserDeviceStatType.Device);
            }
            catch (Exception ex) {
                Logger.System().Error($"Error while updating monthly user/device stats: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// For the month containing date, gets totals per user or per device from RecordFactory for
        /// the whole month. It then finds or creates the matching stat document and assigns the
        /// fresh counters to it.
        /// </summary>
        private void UpdateUserDeviceStats(DateTime date, UserDeviceStatType statType) {
            try {
                var dateRange = GetDateRangeForMonth(date);
                // Despite the names, the range is the month of date, which is the current month
                // when called with now.
                var (lastMonthStart, lastMonthEnd) = dateRange;
                if (statType == UserDeviceStatType.User) {
                    var userStats = new RecordFactory().GetPagesAndUploadJobSizePerUser(lastMonthStart, lastMonthEnd);
                    foreach (var user in userStats) {
                        IUserDeviceStat userStat = GetOrCreateUserDeviceStatByDate(date.Year, date.Month, UserDeviceStatType.User, user);
                        UpdateUserDeviceStat(userStat, user.PagesCount, user.UploadJobSize);
                    }
                }
                else if (statType == UserDeviceStatType.Device) {
                    var deviceStats = new RecordFactory().GetPagesPerDevice(lastMonthStart, lastMonthEnd);
                    foreach (var device in deviceStats) {
                        IUserDeviceStat deviceStat = GetOrCreateUserDeviceStatByDate(date.Year, date.Month, UserDeviceStatType.Device, device);
                        // Devices carry no upload size, and 0 is passed, which
                        // UpdateUserDeviceStat ignores for device stats.
                        UpdateUserDeviceStat(deviceStat, device.PagesCount, 0);
                    }
                }
            }
            catch (Exception ex) {
                Logger.System().Error($"Error while updating stat. Date: {date}. Type: {statType} usage stats: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Returns the first instant of the month and the last tick before the next month begins.
        /// For a date in month 3, the range runs from day 1 of month 3 at 00:00 to one tick before
        /// day 1 of month 4. December rolls into January of the next year through AddMonths.
        /// </summary>
        private (DateTime, DateTime) GetDateRangeForMonth(DateTime date) {
            var startDate = new DateTime(date.Year, date.Month, 1);
            var endDate = startDate.AddMonths(1).AddTicks(-1); // End of the month
            return (startDate, endDate);
        }

        /// <summary>
        /// Replaces the counters, rather than adding to them, with the values just computed for the
        /// whole month, and stamps LastUpdate with the local time. The upload size is written only
        /// for user stats.
        /// </summary>
        private void UpdateUserDeviceStat(IUserDeviceStat userDeviceStat, int pagesCount, long uploadJobSize) {
            userDeviceStat.PagesCount = pagesCount;
            userDeviceStat.LastUpdate = DateTime.Now;            
            if (userDeviceStat.Type == UserDeviceStatType.User)
                userDeviceStat.UploadJobSize = uploadJobSize;
        }
        #endregion

        #region CRUD
        /// <summary>
        /// Delete userstat documents
        /// </summary>
        /// <param name="oids">The list of oids for delete</param>
        /// <returns>Returns the number of documents affected.</returns>
        public long Delete(List<OID> oids) {
            MongoDatabase db = new MongoDbClient().GetDatabase();
            MongoCollection collection = db.GetCollection(CollectionName);

            // Matches every document whose _id is in the list. An empty list matches nothing, and
            // 0 is returned.
            IMongoQuery query = Query.In("_id", new BsonArray(oids));

            // A failed acknowledged remove is logged and raised as a MongoException. Otherwise the
            // number of removed documents is returned.
            WriteConcernResult result = collection.Remove(query, WriteConcern.Acknowledged);
            if (!result.Ok) {
                Logger.General()
                .Error(null, $"Error: {result.ErrorMessage}");
                throw new MongoException(result.ErrorMessage);
            }

            return result.DocumentsAffected;
        }
        #endregion CRUD
    }
}
