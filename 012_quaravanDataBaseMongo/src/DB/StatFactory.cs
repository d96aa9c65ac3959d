/*
 * Reads and writes monthly usage statistics in the MongoDB "stat" collection, with each document
 * keyed by a year and a month. The nested Stat class wraps one BsonDocument and exposes its fields
 * as typed properties. The factory methods find documents by id, by year and month, or by a month
 * range, and GetOrCreateStatByDate creates a document when none exists. UpdateJobSizeSums
 * refreshes the current month's totals from RecordFactory, no more often than a configured number
 * of hours, and on the first day of a month it also finalises the previous month.
 * GetEstimatedUploadJobSize projects upload volume over a usage period from up to twelve months of
 * totals, and two migration methods rewrite older document shapes.
 */
using quaravan.Core.DB;
using quaravan.Core.App;
using quaravan.Core.DB.Stat;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using quaravan.Core.Log;
using System.Collections.Generic;
using System.Linq;
using quaravan.DataBase.Mongo.Misc;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Cloud;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class StatFactory : IStatFactory
    {
        /// <summary>
        /// Used by the Stat base constructor, by every query in this factory, and by
        /// MigrateActiveSerialNumbers, so each of them works on the same collection.
        /// </summary>
        private static readonly string CollectionName = "stat";

        /// <summary>
        /// Wraps one stat document, and the factory hands it out only as IStat. The collection name
        /// is passed to the base class with the document.
        /// </summary>
        sealed class Stat : DBBson, IStat
        {
            internal Stat(BsonDocument clientBson) : base(clientBson, StatFactory.CollectionName)
            {
                // Documents inserted by CreateStatByDate hold only year and month, so an empty
                // array is added here. Without it, ActiveSerialNumbers and the direct array append
                // in AddActiveSerialNumber would have no field to work on.
                if (!bson.Contains("active_serial_numbers"))
                    bson["active_serial_numbers"] = new BsonArray();
            }

            /// <summary>
            /// Field names inside the stat documents. The factory also uses them in queries and
            /// sort orders, and Serialize uses them as JSON property names, so renaming one changes
            /// all three.
            /// </summary>
            public struct Keys
            {
                internal const string ID = "id";
                internal const string DATE = "date";
                internal const string MONTH = "month";
                internal const string YEAR = "year";
                internal const string TOTAL_DOWNLOAD_JOB_SIZE = "total_download_job_size";
                internal const string TOTAL_UPLOAD_JOB_SIZE = "total_upload_job_size";
                internal const string TOTAL_PAGES_COUNT = "total_pages_count";
                internal const string ACTIVE_SERIAL_NUMBERS = "active_serial_numbers";
                internal const string LAST_UPDATE = "last_update";
            }

            /// <summary>
            /// Reads the single date field used before documents had year and month;
            /// MigrateDateToYearMonth is the only reader here.
            /// </summary>
            public DateTime OldDate
            {
                get { return GetAsDateTime(Keys.DATE); }
                set { SetDateTime(Keys.DATE, value); }
            }

            public DateTime Date
            {
                get {
                    // Builds the first day of the stored month at local midnight, so day and time
                    // are never kept; for example, year Y and month 3 give the 1st of March of Y.
                    return new DateTime(GetAsInt(Keys.YEAR), GetAsInt(Keys.MONTH), 1, 0, 0, 0, DateTimeKind.Local);
                }
                set
                {
                    // Only year and month are stored, so any day or time in the assigned value is
                    // dropped.
                    SetInt(Keys.YEAR, value.Year);
                    SetInt(Keys.MONTH, value.Month);
                }
            }

            public int Year
            {
                get
                {
                    return GetAsInt(Keys.YEAR);
                }
                set
                {
                    SetInt(Keys.YEAR, value);
                }
            }

            public int Month
            {
                get
                {
                    return GetAsInt(Keys.MONTH);
                }
                set
                {
                    SetInt(Keys.MONTH, value);
                }
            }

            public long TotalDownloadJobSize
            {
                get { return GetAsLong(Keys.TOTAL_DOWNLOAD_JOB_SIZE); }
                set { SetLong(Keys.TOTAL_DOWNLOAD_JOB_SIZE, value); }
            }

            public long TotalUploadJobSize
            {
                get { return GetAsLong(Keys.TOTAL_UPLOAD_JOB_SIZE); }
                set { SetLong(Keys.TOTAL_UPLOAD_JOB_SIZE, value); }
            }

            public int TotalPagesCount
            {
                get { return GetAsInt(Keys.TOTAL_PAGES_COUNT); }
                set { SetInt(Keys.TOTAL_PAGES_COUNT, value); }
            }

            public List<string> ActiveSerialNumbers
            {
                // Builds the list from the stored array on each read, so a Contains check sees
                // whatever the array holds at that moment.
                get { return GetList(Keys.ACTIVE_SERIAL_NUMBERS, value => value.AsString); }
            }

            /// <summary>
            /// The factory treats DateTime.MinValue here as never updated, and it compares this
            /// value with the current time to decide whether to recompute the totals.
            /// </summary>
            public DateTime LastUpdate
            {
                get { return GetAsDateTime(Keys.LAST_UPDATE); }
                set { SetDateTime(Keys.LAST_UPDATE, value); }
            }

            /// <summary>
            /// Returns without doing anything for a null device, outside cloud mode, or for any
            /// device type other than EbCloud or Ebx. Exceptions are logged with the serial number
            /// and are not rethrown.
            /// </summary>
            public void AddActiveSerialNumber(IDevice device)
            {
                if (device == null)
                    return;

                // Declared before the try so that the catch can log it, even as an empty string
                // when the failure happens before the serial is read.
                var serialNumber = string.Empty;

                try
                {
                    if (!quaravan.Core.App.Config.CloudMode)
                        return;

                    if (device.Type != DeviceType.EbCloud && device.Type != DeviceType.Ebx)
                        return;

                    serialNumber = device.SerialNumber;
                    
                    AddActiveSerialNumber(serialNumber);
                }
                catch (Exception ex)
                {
                    Logger.General("AddActiveSerialNumber").Error(serialNumber, ex);
                }
            }

            /// <summary>
            /// Unlike the device overload, this one does no device-type check, which is why the
            /// migration calls it directly. Cloud mode is still required, and a serial already in
            /// the list is skipped, so repeated calls for one month add it only once.
            /// </summary>
            public void AddActiveSerialNumber(string serialNumber)
            {
                try
                {
                    if (!Core.App.Config.CloudMode)
                        return;

                    if (!ActiveSerialNumbers.Contains(serialNumber))
                    {
                        // The serial is appended to the in-memory array and then passed to
                        // PushElement under the same key.
                        bson["active_serial_numbers"].AsBsonArray.Add(serialNumber);
                        PushElement(Keys.ACTIVE_SERIAL_NUMBERS, serialNumber);
                    }
                }
                catch (Exception ex)
                {
                    Logger.General("AddActiveSerialNumber").Error(serialNumber, ex);
                }
            }

            /// <summary>
            /// Emits year, month, the three totals and the serial list; the id, the legacy date and
            /// last_update are left out.
            /// </summary>
            public JObject Serialize()
            {
                return new JObject()
                {
                    { Keys.YEAR, Year },
                    { Keys.MONTH, Month },
                    { Keys.TOTAL_DOWNLOAD_JOB_SIZE, TotalDownloadJobSize },
                    { Keys.TOTAL_UPLOAD_JOB_SIZE, TotalUploadJobSize },
                    { Keys.TOTAL_PAGES_COUNT, TotalPagesCount },
                    { Keys.ACTIVE_SERIAL_NUMBERS, JArray.FromObject(this.ActiveSerialNumbers) }
                };
            }
        }

        /// <summary>
        /// Returns the first document matching the query, wrapped in Stat, or null when nothing
        /// matches. Each call gets its database from a new MongoDbClient.
        /// </summary>
        private IStat FindOne(IMongoQuery query)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection firstSignim = database.GetCollection(CollectionName);
            BsonDocument bsonStat = firstSignim.FindOneAs<BsonDocument>(query);

            return bsonStat == null ? null : new Stat(bsonStat);
        }

        /// <summary>
        /// A null or IsNull id returns null without querying the database.
        /// </summary>
        public IStat FindByOID(OID oid)
        {
            if (oid == null || oid.IsNull)
                return null;

            return FindOne(Query.EQ("_id", oid.ToBoid()));
        }

        /// <summary>
        /// Loads every stat document in chronological order, because the sort is by year first and
        /// then by month.
        /// </summary>
        public List<IStat> GetAll()
        {
            List<IStat> stats = new List<IStat>();

            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            var cursor = collection.FindAllAs<BsonDocument>();
            cursor.SetSortOrder(SortBy.Ascending(Stat.Keys.YEAR, Stat.Keys.MONTH));

            foreach (var document in cursor)
                stats.Add(new Stat(document));

            return stats;
        }

        /// <summary>
        /// Uses the same chronological sort and returns on the first iteration, so it yields the
        /// earliest month, or null when the collection is empty.
        /// </summary>
        public IStat GetFirstStat()
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);
            var cursor = collection.FindAllAs<BsonDocument>();
            cursor.SetSortOrder(SortBy.Ascending(Stat.Keys.YEAR, Stat.Keys.MONTH));

            foreach (var document in cursor)
                return new Stat(document);

            return null;
        }

        /// <summary>
        /// Only the year and month of the date are used; day and time have no effect.
        /// </summary>
        public IStat GetOrCreateStatByDate(DateTime date)
        {
            return GetOrCreateStatByDate(date.Year, date.Month);
        }

        /// <summary>
        /// Moguce izlaze:
        /// - pronadja stat za taj mjesec i godinu i manipulira sa njime
        /// - ne pronadje stat za taj mjesec i godinu i kreira ga i vraca na obradu
        /// </summary>
        public IStat GetOrCreateStatByDate(int year, int month)
        {
            // A lookup followed by a create: an existing document for the month is reused, and a
            // new one is inserted only when the lookup returns null.
            IStat statFromDateDay = GetStatByDate(year, month);

            if (statFromDateDay == null)
                statFromDateDay = CreateStatByDate(year, month);

            return statFromDateDay;
        }

        /// <summary>
        /// Inserts a document holding only year and month, with an acknowledged write. When the
        /// result is not Ok, the error is logged and a MongoException is thrown, so callers never
        /// get a Stat for a failed insert.
        /// </summary>
        public IStat CreateStatByDate(int year, int month)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            IStat stat;

            // RequestStart keeps the operations inside the using block on a single connection.
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);
                BsonDocument document = new BsonDocument
                {
                    { Stat.Keys.YEAR, year },
                    { Stat.Keys.MONTH, month }
                };

                WriteConcernResult result = collection.Insert(document, WriteConcern.Acknowledged);

                if (!result.Ok)
                {
                    Logger.General("CreateStatByDate").Error(null, "Error: " + result.ErrorMessage);

                    throw new MongoException(result.ErrorMessage);
                }

                stat = new Stat(document);
            }
            return stat;
        }

        public IStat GetStatByDate(DateTime date)
        {
            return GetStatByDate(date.Year, date.Month);
        }

        /// <summary>
        /// Matches year and month exactly and returns null when there is no such document. If
        /// several documents share the pair, FindOneAs returns just one of them.
        /// </summary>
        public IStat GetStatByDate(int year, int month)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();

            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(CollectionName);

                BsonDocument document = collection.FindOneAs<BsonDocument>(Query.And(
                            Query.EQ(Stat.Keys.YEAR, year),
                            Query.EQ(Stat.Keys.MONTH, month)
                        ));

                return document != null ? new Stat(document) : null;
            }
        }

        /// <summary>
        /// Returns every month from the month of from through the month of to, inclusive at both
        /// ends, ignoring days. No sort order is set.
        /// </summary>
        public List<IStat> GetAllStatsBetween(DateTime from, DateTime to)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            List<IStat> stats = new List<IStat>();

            QueryAndCombiner queryAndCombiner = BuildDateRangeQuery(from, to);

            MongoCursor cursor = collection.FindAs<BsonDocument>(queryAndCombiner.CombinedQuery);

            foreach (BsonDocument document in cursor)
                stats.Add(new Stat(document));

            return stats;
        }

        /// <summary>
        /// Same range as GetAllStatsBetween, but also requires total_upload_job_size to exist, so
        /// months whose totals were never written are left out.
        /// </summary>
        public List<IStat> GetStatsWithTotalUploadJobSize(DateTime from, DateTime to)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            List<IStat> stats = new List<IStat>();

            QueryAndCombiner queryAndCombiner = BuildDateRangeQuery(from, to);
            queryAndCombiner.Add(Query.Exists(Stat.Keys.TOTAL_UPLOAD_JOB_SIZE));

            MongoCursor cursor = collection.FindAs<BsonDocument>(queryAndCombiner.CombinedQuery);

            foreach (BsonDocument document in cursor)
                stats.Add(new Stat(document));

            return stats;
        }

        /// <summary>
        /// Sums the upload totals of the months found in the last twelve months and scales that
        /// usage to the length of the current usage period given in startupInfo.
        /// </summary>
        public long GetEstimatedUploadJobSize(StartupInfoData startupInfo)
        {
            var currentUsagePeriodStart = startupInfo.CurrentUsagePeriodStart; 
            var currentUsagePeriodEnd = startupInfo.CurrentUsagePeriodEnd;
            // The twelve-month window is only used for the query; the start value is replaced on
            // the next step.
            var previousUsagePeriodStart = DateTime.Now.AddMonths(-12);

            var stats = this.GetStatsWithTotalUploadJobSize(previousUsagePeriodStart, DateTime.Now);

            // The elapsed period starts on the first day of the oldest month that has upload data,
            // not exactly twelve months ago. DateTime.MinValue marks the case where no such month
            // exists.
            previousUsagePeriodStart = stats.Any() ? stats.Min(stat => stat.Date) : DateTime.MinValue;

            long totalUplaodJobSizeUsed = stats.Sum(stat => stat.TotalUploadJobSize);
            var estimatedUploadJobSize = CalculateEstimatedUploadJobSize(totalUplaodJobSizeUsed, previousUsagePeriodStart, currentUsagePeriodStart, currentUsagePeriodEnd);

            return estimatedUploadJobSize;
        }

        /// <summary>
        /// Daily rate times the length of the estimated period. For example, 3000 used over 30
        /// elapsed days with a 31-day period gives 3000 / 30 = 100 per day, times 31, which is
        /// 3100.
        /// </summary>
        private long CalculateEstimatedUploadJobSize(long uploadJobSizeUsed, DateTime elapsedPeriodStart, DateTime estimatedPeriodStart, DateTime estimatedPeriodEnd)
        {
            // No month with upload data was found, so there is no usage to project and the result
            // is 0.
            if (elapsedPeriodStart == DateTime.MinValue) return 0L;
            long estimatedJobSize = 0L;
            try
            {
                // Calculate the duration of the elapsed period
                var elapsedPeriodDuration = DateTime.Today - elapsedPeriodStart;
                double daysElapsed = elapsedPeriodDuration.TotalDays;

                // The elapsed start is a month start at midnight and is measured to
                // DateTime.Today, so when the oldest month starts today the elapsed time is 0 days
                // and the result is 0.
                if (daysElapsed <= 0)
                    return 0;

                // Calculate the duration of the estimated period
                var estimatedPeriodDuration = estimatedPeriodEnd - estimatedPeriodStart;
                double estimatedPeriodTotalDays = estimatedPeriodDuration.TotalDays;

                // This exception is caught by the method's own catch, so the caller receives 0 and
                // a log entry rather than an exception.
                if (estimatedPeriodTotalDays <= 0)
                    throw new InvalidOperationException("Estimated period duration must be greater than zero.");


                // Calculate the estimated job size for the remaining period
                estimatedJobSize = (long)((uploadJobSizeUsed / daysElapsed) * estimatedPeriodTotalDays);

                return estimatedJobSize;

            }
            catch (Exception ex)
            {
                // Log the exception details
                Logger.System("CalculateEstimatedUploadJobSize").Error("An error occurred: " + ex.Message);

                // Every throw inside the try happens before estimatedJobSize is assigned, so this
                // returns 0.
                return estimatedJobSize;
            }
        }

        /// <summary>
        /// Builds two month-level bounds. For example, from month 11 of year Y to month 2 of year
        /// Y+1, the lower bound matches year &gt; Y or (year Y and month ≥ 11), and the upper bound
        /// matches year &lt; Y+1 or (year Y+1 and month ≤ 2).
        /// </summary>
        private QueryAndCombiner BuildDateRangeQuery(DateTime from, DateTime to)
        {
            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();

            queryAndCombiner.Add(
                Query.Or(
                    Query.GT(Stat.Keys.YEAR, from.Year),

                    Query.And(
                        Query.EQ(Stat.Keys.YEAR, from.Year),
                        Query.GTE(Stat.Keys.MONTH, from.Month)
                    )
                )
            );

            queryAndCombiner.Add(
                Query.Or(
                    Query.LT(Stat.Keys.YEAR, to.Year),

                    Query.And(
                        Query.EQ(Stat.Keys.YEAR, to.Year),
                        Query.LTE(Stat.Keys.MONTH, to.Month)
                    )
                )
            );

            return queryAndCombiner;
        }

        /// <summary>
        /// Creates the current month's document if it is missing, even when the device filter in
        /// AddActiveSerialNumber then adds nothing.
        /// </summary>
        public void AddActiveSerialNumberToCurrentMonth(IDevice device)
        {
            IStat stat = GetOrCreateStatByDate(DateTime.Now);

            stat.AddActiveSerialNumber(device);
        }

        /// <summary>
        /// Meant to be called repeatedly. Exceptions from either update are logged and are not
        /// rethrown.
        /// </summary>
        public void UpdateJobSizeSums()
        {
            try
            {
                var now = DateTime.Now;

                // Provera da li je prvi dan u mesecu radi azuriranja prethodnog meseca
                if (now.Day == 1)
                {
                    // Azuriranje prethodnog meseca
                    UpdatePreviousMonthStat(now);
                }

                // Provera i azuriranje trenutnog meseca
                UpdateCurrentMonthStat(now);
            }
            catch (Exception ex)
            {
                Logger.System("UpdateJobSizeSums").Error("Error while getting transfer job sizes: " + ex);
            }
        }

        /// <summary>
        /// previousMonthEnd is one tick before the first of the current month, so it falls in the
        /// previous month; when now is in January it is in December of the previous year. The
        /// totals are recomputed only when the stored LastUpdate is unset or its month differs from
        /// the current month, which limits this to the first run after the month changes.
        /// </summary>
        private void UpdatePreviousMonthStat(DateTime now)
        {
            var previousMonthStart = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
            var previousMonthEnd = new DateTime(now.Year, now.Month, 1).AddTicks(-1);

            IStat prevStat = GetOrCreateStatByDate(previousMonthEnd);

            if (prevStat.LastUpdate == DateTime.MinValue || prevStat.LastUpdate.Month != now.Month)
            {
                TotalMonthlyStatData dataPrevious = new RecordFactory().GetMonthlyStat(previousMonthStart, previousMonthEnd);
                UpdateStat(prevStat, dataPrevious, now);
            }
        }

        /// <summary>
        /// When the stat was updated fewer than TransferredJobSizeCacheHours ago, the stored totals
        /// are returned unchanged. Otherwise the totals are recomputed from the first of the month
        /// up to now.
        /// </summary>
        private IStat UpdateCurrentMonthStat(DateTime now)
        {
            IStat stat = GetOrCreateStatByDate(now);
            
            if (stat.LastUpdate != DateTime.MinValue)
            {
                var hours = (now - stat.LastUpdate).TotalHours;

                // Provera da li je odmah nakon kreiranja ili je trenutno vreme - vreme azuriranja u okviru dozvoljenog TransferredJobSizeCacheHours
                if (hours < Core.App.Config.TransferredJobSizeCacheHours)
                    return stat;
            }

            // Azuriranje trenutnog meseca
            var currentMonthStart = new DateTime(now.Year, now.Month, 1);
            TotalMonthlyStatData dataCurrent = new RecordFactory().GetMonthlyStat(currentMonthStart, now);
            UpdateStat(stat, dataCurrent, now);

            return stat;
        }

        /// <summary>
        /// Overwrites the totals with freshly computed sums rather than adding to them, then stamps
        /// LastUpdate so that the hourly and monthly checks see the refresh.
        /// </summary>
        private static void UpdateStat(IStat stat, TotalMonthlyStatData data, DateTime now )
        {
            stat.TotalDownloadJobSize = data.TotalDownloadJobSize;
            stat.TotalUploadJobSize = data.TotalUploadJobSize;
            stat.TotalPagesCount = data.TotalPagesCount;
            stat.LastUpdate = now;
        }

        /// <summary>
        /// Reads the first config document and looks for fields named ActiveSerialNumbers_ followed
        /// by month/year, each holding comma-separated serials. Each serial is added to that
        /// month's stat, creating the document when needed.
        /// </summary>
        public void MigrateActiveSerialNumbers()
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();

            MongoCollection<BsonDocument> configCollection = database.GetCollection(ConfigFactory.CollectionName);
            MongoCollection<BsonDocument> statCollection = database.GetCollection(StatFactory.CollectionName);
           
            BsonDocument config = configCollection.FindOne();

            // Chek for properties ActiveSerialNumbers_9/2024, ActiveSerialNumbers_10/2024 
            List<string> ActiveSerialNumbersPerMonthFields = config.Names.Where(field => field.StartsWith("ActiveSerialNumbers_")).ToList();

            foreach (string field in ActiveSerialNumbersPerMonthFields)
            {
                // Each comma-separated entry is trimmed, so spaces after the commas do not end up
                // in the stored serials.
                List<string> ActiveSerialNubersPerMonth = config[field].AsString.Split(',').Select(s => s.Trim()).ToList();
                // Splitting on '_' and '/' gives the prefix, the month and the year at indexes 0,
                // 1 and 2; int.Parse throws on a field name that does not follow this pattern.
                string[] date = field.Split(new char[] { '_', '/' });
                int month = int.Parse(date[1]);
                int year = int.Parse(date[2]);

                
                DeviceFactory deviceFactory = new DeviceFactory();
                
                IStat sttat = GetOrCreateStatByDate(year, month);

                foreach (string serial in ActiveSerialNubersPerMonth)
                {
                    ((Stat)sttat).AddActiveSerialNumber(serial);

                }



            }
        }

        /// <summary>
        /// Only documents missing year or month are touched. Each one gets year and month from its
        /// legacy date, and documents that end up in the same month are merged into one.
        /// </summary>
        public void MigrateDateToYearMonth()
        {
            
            var filter = Query.Or(
                Query.NotExists("year"),
                Query.NotExists("month")
            );
            MongoCursor cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(filter);
            List<Stat> statsList = new List<Stat>();

            foreach (BsonDocument doc in cursor)
            {
                statsList.Add(new Stat(doc));
            }

            foreach (Stat stat in statsList)
            {
                DateTime date = stat.OldDate;
                
                // A date that is not on the 1st moves forward one day, so a value on the last day
                // of a month becomes the 1st of the next month. A mid-month day stays in its own
                // month.
                if (date.Day != 1)
                    date = date.AddDays(1);

                stat.Date = date;
            }

            var duplicatedStatsToDelete = new List<OID>();
            // Only the documents found by the filter are grouped, so a legacy document is never
            // merged with one that already had year and month.
            foreach (var group in statsList.GroupBy(s => s.Date))
            {
                var list = group.ToList();
                if (list.Count > 1)
                {
                    // Keeps the document with the latest LastUpdate; on a tie the earlier one in
                    // the list is kept, because s1 wins unless s2 is strictly later.
                    var theMostRecentStat = list.Aggregate((s1, s2) => s1.LastUpdate > s2.LastUpdate ? s1 : s2);
                    var mostRecentSerialNumbers = theMostRecentStat.ActiveSerialNumbers;
                    var duplicateActiveSerialNumbers = new List<string>();

                    foreach (var stat in list)
                    {
                        duplicateActiveSerialNumbers.AddRange(stat.ActiveSerialNumbers);
                    }

                    // Dodavanje razlike između elemenata u duplicateActiveSerialNumbers i mostRecentSerialNumbers
                    foreach (var asn in duplicateActiveSerialNumbers.Distinct())
                    {
                        if (!mostRecentSerialNumbers.Contains(asn))
                        {
                            theMostRecentStat.AddActiveSerialNumber(asn);
                        }
                    }
                    // Ids are compared as strings, which queues every document in the group except
                    // the kept one for deletion.
                    duplicatedStatsToDelete.AddRange(list.Select(s => s.Oid).Where(oid => oid.ToString() != theMostRecentStat.Oid.ToString()));
                }
            }

            if (duplicatedStatsToDelete.Count != 0)
                Delete(duplicatedStatsToDelete);

        }

        /// <summary>
        /// Removes every document whose _id is in the list, with an acknowledged write. On failure
        /// it logs and throws a MongoException; otherwise it returns the number of documents
        /// removed.
        /// </summary>
        public long Delete(List<OID> oids)
        {
            MongoDatabase database = new MongoDbClient().GetDatabase();
            MongoCollection collection = database.GetCollection(CollectionName);

            var query = Query.In("_id", new BsonArray(oids));
            WriteConcernResult result = collection.Remove(query, WriteConcern.Acknowledged);

            if (!result.Ok)
            {
                Logger.General("Delete").Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            return result.DocumentsAffected;
        }
    }
}
