using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Report;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Accounting records: one document per print, copy, scan, fax or eco event, written once by
    /// the accounting and read by reports, statistics and the print history.
    /// </summary>
    public sealed class RecordFactory : IRecordFactory
    {
        private const string DefaultCollectionName = "record";

        private static readonly object copyLock = new object();
        private static bool copyRunning;

        /// <summary>
        /// The record collection; a configured name replaces the default "record".
        /// </summary>
        internal static string CollectionName
        {
            get
            {
                string name = Config.RecordCollectionName;
                return string.IsNullOrEmpty(name) ? DefaultCollectionName : name;
            }
        }

        /// <summary>
        /// Records have no per-host state to prepare; kept for the host, which initialises every
        /// factory of the cloud tenants alike.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
        }

        private static MongoCollection<BsonDocument> Collection()
        {
            return new MongoDbClient().GetDatabase().GetCollection(CollectionName);
        }

        #region create

        public IRecord Create(IUser user, RecordData data, RecordType type)
        {
            BsonDocument bson = CreateBson(data, type);

            string userName = user != null ? user.Name : data.Username;
            string userFullname = user != null ? user.Fullname : data.UserFullname;
            string department = user != null ? user.DepartmentName : data.Department;
            bool encryptUser = Config.EncrpytRecordUserNames;

            bson.Add(Record.Keys.USERNAME, Protect(userName, encryptUser), userName != null);
            bson.Add(Record.Keys.USERNAME + DBBson.SortSuffix, (userName ?? string.Empty).ToLowerInvariant());
            bson.Add(Record.Keys.USERFULLNAME, Protect(userFullname, encryptUser), userFullname != null);
            bson.Add(Record.Keys.DEPARTMENT, department, department != null);
            if (user != null)
            {
                bson.Add(Record.Keys.USER_ID, user.Oid.ToBoid());
                bson.Add(Record.Keys.USEREMAIL, Protect(user.PrimaryEmail, encryptUser), user.PrimaryEmail != null);
                bson.Add(Record.Keys.USERPIN, user.Pin, user.Pin != null);
                bson.Add(Record.Keys.USERPRINCIPALNAME, Protect(user.UserPrincipalName, encryptUser), user.UserPrincipalName != null);
                if (user.DepartmentId != null && !user.DepartmentId.IsNull)
                {
                    bson.Add(Record.Keys.DEPARTMENT_ID, user.DepartmentId.ToBoid());
                }
            }
            bson.Add(Record.Keys.DOCUMENT_NAME, Protect(data.DocumentName, Config.EncryptRecordDocumentNames), data.DocumentName != null);

            return Insert(bson);
        }

        public IRecord CreateLimitedInfoRecord(RecordData data, RecordType type)
        {
            // Data privacy of the device: no user, document or sending host is stored, only what
            // the accounting totals need.
            BsonDocument bson = CreateBson(data, type);
            bson.Remove(Record.Keys.SENDING_HOST);
            bson.Add(Record.Keys.LIMITED_INFO, true);
            bson.Add(Record.Keys.DEPARTMENT, data.Department, data.Department != null);

            return Insert(bson);
        }

        private static BsonDocument CreateBson(RecordData data, RecordType type)
        {
            BsonDocument bson = new BsonDocument();
            bson.Add(Record.Keys.TYPE, type.ToString());
            bson.Add(Record.Keys.DOMAIN, data.DomainName, data.DomainName != null);
            bson.Add(Record.Keys.JOB_ID, data.JobId, data.JobId != null);
            bson.Add(Record.Keys.DEVICE, data.Device, data.Device != null);
            bson.Add(Record.Keys.NAME_FOR_REPORT, data.NameForReport, !string.IsNullOrEmpty(data.NameForReport));
            bson.Add(Record.Keys.SERIAL, data.Serial, data.Serial != null);
            bson.Add(Record.Keys.MODEL, data.Model, data.Model != null);
            bson.Add(Record.Keys.LOCATION, data.Location, data.Location != null);
            bson.Add(Record.Keys.DESCRIPTION, data.Description, data.Description != null);
            bson.Add(Record.Keys.DEVICE_TYPE, data.DeviceType.ToString());
            bson.Add(Record.Keys.SENDING_HOST, data.SendingHost, data.SendingHost != null);
            bson.Add(Record.Keys.SUBMISSION_TIME, data.SubmissionTime);
            bson.Add(Record.Keys.FINISH_TIME, data.FinishTime);
            bson.Add(Record.Keys.WORKFLOW_ID, data.WorkflowID, data.WorkflowID != null);
            bson.Add(Record.Keys.WORKFLOW_ERROR, data.WorkflowError, data.WorkflowError != null);
            bson.Add(Record.Keys.PROJECT, data.Project, !string.IsNullOrEmpty(data.Project));
            bson.Add(Record.Keys.SUBPROJECT, data.Subproject, !string.IsNullOrEmpty(data.Subproject));
            bson.Add(Record.Keys.COST, data.Cost);
            bson.Add(Record.Keys.ACCOUNTED, data.Accounted);
            bson.Add(Record.Keys.SCAN_PAGES, data.ScanPages);
            bson.Add(Record.Keys.FAX_PAGES, data.FaxPages);
            bson.Add(Record.Keys.ECO_PAGES, data.EcoPages);
            bson.Add(Record.Keys.COPIES, data.Copies);
            if (type == RecordType.Eco)
            {
                bson.Add(Record.Keys.ECO_REASON, data.Reason.ToString());
            }
            bson.Add(Record.Keys.CREATOR_TYPE, data.CreatorType.ToString());

            // Eco records keep the prints that were saved; their pages do not count as printed.
            int printPages = 0;
            bool hasColorPages = false;
            BsonArray prints = new BsonArray();
            foreach (RecordData.Print print in data.Prints)
            {
                prints.Add(new BsonDocument
                {
                    { Record.PrintBson.Keys.PAGES, print.Pages },
                    { Record.PrintBson.Keys.PAGES_BW, print.PagesBw },
                    { Record.PrintBson.Keys.PAGES_COLOR, print.PagesColor },
                    { Record.PrintBson.Keys.FORMAT, print.Format.ToString() },
                    { Record.PrintBson.Keys.DUPLEX, print.Duplex },
                    { Record.PrintBson.Keys.COLOR_MODE, print.ColorMode.ToString() },
                });
                printPages += print.Pages;
                hasColorPages |= print.Color && print.Pages > 0;
            }
            bson.Add(Record.Keys.PRINTS, prints);
            bson.Add(Record.Keys.PRINT_PAGES, type == RecordType.Eco ? 0 : printPages);
            bson.Add(Record.Keys.HAS_COLOR_PAGES, hasColorPages);
            bson.Add(Record.Keys.CREATED, DateTime.Now);

            return bson;
        }

        private static string Protect(string value, bool encrypt)
        {
            if (!encrypt || string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Common.CryptMarker + new Crypter().Encrypt(value);
        }

        private static IRecord Insert(BsonDocument bson)
        {
            WriteConcernResult result = Collection().Insert(bson, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return new Record(bson);
        }

        /// <summary>
        /// Test data: a year of print records for a few made-up users, marked so DeleteAllRandom
        /// removes exactly these.
        /// </summary>
        public void CreateRandom()
        {
            Random random = new Random();
            MongoCollection<BsonDocument> collection = Collection();
            for (int i = 0; i < 100; i++)
            {
                RecordData data = new RecordData
                {
                    Username = "random_user_" + random.Next(10),
                    Device = "random_device_" + random.Next(5),
                    DocumentName = "random_document_" + i,
                    SubmissionTime = DateTime.Now,
                    FinishTime = DateTime.Now,
                    Cost = random.Next(500),
                };
                data.Prints.Add(new RecordData.Print { Pages = 1 + random.Next(20), ColorMode = RecordColorMode.Monochrome });
                BsonDocument bson = CreateBson(data, RecordType.Print);
                bson.Add(Record.Keys.USERNAME, data.Username);
                bson.Add(Record.Keys.DOCUMENT_NAME, data.DocumentName);
                bson[Record.Keys.CREATED] = DateTime.Now.AddDays(-random.Next(365));
                bson.Add(Record.Keys.RANDOM, true);
                collection.Insert(bson, WriteConcern.Acknowledged);
            }
        }

        public long DeleteAllRandom()
        {
            WriteConcernResult result = Collection().Remove(Query.EQ(Record.Keys.RANDOM, true), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return result.DocumentsAffected;
        }

        public void CreateIndex()
        {
            MongoCollection<BsonDocument> collection = Collection();
            collection.CreateIndex(Record.Keys.CREATED);
            collection.CreateIndex(Record.Keys.USERNAME);
            collection.CreateIndex(Record.Keys.DEPARTMENT);
            collection.CreateIndex(Record.Keys.DEVICE);
            if (Config.RecordCreateAdditionalIndex)
            {
                collection.CreateIndex(Record.Keys.PROJECT);
                collection.CreateIndex(Record.Keys.WORKFLOW_ID);
                collection.CreateIndex(Record.Keys.SERIAL);
            }
        }

        #endregion

        #region name for report

        /// <summary>
        /// Copies the name for report of every device (by ip and serial) and every direct queue
        /// (by name) onto their records in a background thread; undo removes it again. Returns
        /// false while a copy is already running.
        /// </summary>
        public bool StartCopyNameForReportToDevice(bool undo, bool copyDevice, bool copyQueue)
        {
            lock (copyLock)
            {
                if (copyRunning)
                {
                    return false;
                }
                copyRunning = true;
            }

            Thread thread = new Thread(() =>
            {
                try
                {
                    MongoCollection<BsonDocument> collection = Collection();
                    if (undo)
                    {
                        collection.Update(Query.Exists(Record.Keys.NAME_FOR_REPORT), Update.Unset(Record.Keys.NAME_FOR_REPORT), UpdateFlags.Multi, WriteConcern.Acknowledged);
                        return;
                    }
                    if (copyDevice)
                    {
                        foreach (IDevice device in Core.DB.DataBase.DeviceFactory.GetAll())
                        {
                            if (string.IsNullOrEmpty(device.NameForReport)) continue;
                            List<string> ids = new List<string>();
                            if (!string.IsNullOrEmpty(device.IpAddress)) ids.Add(device.IpAddress);
                            if (!string.IsNullOrEmpty(device.SerialNumber)) ids.Add(device.SerialNumber);
                            if (ids.Count == 0) continue;
                            collection.Update(Query.In(Record.Keys.DEVICE, new BsonArray(ids)), Update.Set(Record.Keys.NAME_FOR_REPORT, device.NameForReport), UpdateFlags.Multi, WriteConcern.Acknowledged);
                        }
                    }
                    if (copyQueue)
                    {
                        foreach (IQueue queue in Core.DB.DataBase.QueueFactory.GetAll())
                        {
                            if (queue.DirectOrNull == null || string.IsNullOrEmpty(queue.DirectOrNull.NameForReport)) continue;
                            collection.Update(Query.EQ(Record.Keys.DEVICE, queue.Name), Update.Set(Record.Keys.NAME_FOR_REPORT, queue.DirectOrNull.NameForReport), UpdateFlags.Multi, WriteConcern.Acknowledged);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.System().Error(e);
                }
                finally
                {
                    lock (copyLock)
                    {
                        copyRunning = false;
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = SmallBusiness.GetNameForThread("CopyNameForReportToDevice");
            thread.Start();
            return true;
        }

        /// <summary>
        /// Moves the records stored under the old name for report to the new one; false while the
        /// copy thread runs.
        /// </summary>
        public bool UpdateNameForReport(string oldNameForReport, string newNameForReport)
        {
            lock (copyLock)
            {
                if (copyRunning)
                {
                    return false;
                }
            }
            if (string.IsNullOrEmpty(oldNameForReport) || oldNameForReport == newNameForReport)
            {
                return true;
            }

            WriteConcernResult result = Collection().Update(Query.EQ(Record.Keys.NAME_FOR_REPORT, oldNameForReport),
                string.IsNullOrEmpty(newNameForReport) ? Update.Unset(Record.Keys.NAME_FOR_REPORT) : Update.Set(Record.Keys.NAME_FOR_REPORT, newNameForReport),
                UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                return false;
            }
            return true;
        }

        #endregion

        #region report

        public List<IRecord> GetRecordsForReport(IReportFilter query, ReportFilterTimespan fromTo, string sortBy, ReportSortDirection sort, int limit)
        {
            IMongoQuery mongoQuery = CreateReportQuery(query, fromTo);

            string sortField = string.IsNullOrEmpty(sortBy) ? Record.Keys.CREATED : sortBy;
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(mongoQuery);
            cursor.SetSortOrder(sort == ReportSortDirection.Desc ? SortBy.Descending(sortField) : SortBy.Ascending(sortField));
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }

            List<IRecord> records = new List<IRecord>();
            foreach (BsonDocument bson in cursor)
            {
                records.Add(new Record(bson));
            }
            return records;
        }

        private static IMongoQuery CreateReportQuery(IReportFilter filter, ReportFilterTimespan fromTo)
        {
            QueryAndCombiner combiner = new QueryAndCombiner();

            if (fromTo != null)
            {
                combiner.Add(Query.GTE(Record.Keys.CREATED, fromTo.From));
                combiner.Add(Query.LTE(Record.Keys.CREATED, fromTo.To));
            }

            if (filter == null)
            {
                return combiner.Count > 0 ? combiner.CombinedQuery : Query.Exists("_id");
            }

            // users: by oid or by name
            QueryOrCombiner users = new QueryOrCombiner();
            if (filter.Users != null && filter.Users.Count > 0)
            {
                users.Add(Query.In(Record.Keys.USER_ID, new BsonArray(filter.Users.Select(oid => oid.ToBoid()))));
            }
            if (filter.UserNames != null && filter.UserNames.Count > 0)
            {
                users.Add(Query.In(Record.Keys.USERNAME, new BsonArray(filter.UserNames)));
            }
            if (filter.Roles != null && filter.Roles.Count > 0)
            {
                HashSet<string> names = new HashSet<string>();
                foreach (AdminRole role in filter.Roles)
                {
                    foreach (IUser user in Core.DB.DataBase.UserFactory.GetAllForRoles(role))
                    {
                        names.Add(user.Name);
                    }
                }
                users.Add(Query.In(Record.Keys.USERNAME, new BsonArray(names)));
            }
            if (users.Count > 0)
            {
                combiner.Add(users.CombinedQuery);
            }

            // departments
            QueryOrCombiner departments = new QueryOrCombiner();
            if (filter.Departments != null && filter.Departments.Count > 0)
            {
                departments.Add(Query.In(Record.Keys.DEPARTMENT_ID, new BsonArray(filter.Departments.Select(oid => oid.ToBoid()))));
            }
            if (filter.DepartmentNames != null && filter.DepartmentNames.Count > 0)
            {
                departments.Add(Query.In(Record.Keys.DEPARTMENT, new BsonArray(filter.DepartmentNames)));
            }
            if (departments.Count > 0)
            {
                combiner.Add(departments.CombinedQuery);
            }

            // devices: a record names its device by ip, serial or queue name, or by name for report
            List<string> deviceNames = new List<string>();
            if (filter.DeviceNames != null)
            {
                deviceNames.AddRange(filter.DeviceNames);
            }
            if (filter.Devices != null && filter.Devices.Count > 0)
            {
                foreach (IDevice device in Core.DB.DataBase.DeviceFactory.GetAllForOIDs(filter.Devices))
                {
                    if (!string.IsNullOrEmpty(device.IpAddress)) deviceNames.Add(device.IpAddress);
                    if (!string.IsNullOrEmpty(device.SerialNumber)) deviceNames.Add(device.SerialNumber);
                    if (!string.IsNullOrEmpty(device.NameForReport)) deviceNames.Add(device.NameForReport);
                }
            }
            if (deviceNames.Count > 0 || (filter.Devices != null && filter.Devices.Count > 0))
            {
                combiner.Add(Query.Or(Query.In(Record.Keys.DEVICE, new BsonArray(deviceNames)), Query.In(Record.Keys.NAME_FOR_REPORT, new BsonArray(deviceNames))));
            }

            // projects
            List<string> projectNames = new List<string>();
            if (filter.ProjectNames != null)
            {
                projectNames.AddRange(filter.ProjectNames);
            }
            if (filter.Projects != null)
            {
                foreach (OID projectOid in filter.Projects)
                {
                    IProject project = Core.DB.DataBase.ProjectFactory.FindByOID(projectOid);
                    if (project != null) projectNames.Add(project.Name);
                }
            }
            if (projectNames.Count > 0 || (filter.Projects != null && filter.Projects.Count > 0))
            {
                combiner.Add(Query.In(Record.Keys.PROJECT, new BsonArray(projectNames)));
            }

            if (filter.Formats != null && filter.Formats.Count > 0)
            {
                combiner.Add(Query.In(Record.Keys.PRINTS + "." + Record.PrintBson.Keys.FORMAT, new BsonArray(filter.Formats.Select(format => format.ToString()))));
            }

            // record types (flags); no flag set selects no record
            List<string> types = new List<string>();
            foreach (RecordType type in Enum.GetValues(typeof(RecordType)))
            {
                ReportFilterRecordTypes flag;
                if (Enum.TryParse(type.ToString(), out flag) && (filter.JobTypes & flag) == flag)
                {
                    types.Add(type.ToString());
                }
            }
            combiner.Add(Query.In(Record.Keys.TYPE, new BsonArray(types)));

            switch (filter.ColorUsage)
            {
                case ReportFilterColor.Color:
                    combiner.Add(Query.EQ(Record.Keys.HAS_COLOR_PAGES, true));
                    break;
                case ReportFilterColor.Mono:
                    combiner.Add(Query.NE(Record.Keys.HAS_COLOR_PAGES, true));
                    break;
            }

            string duplexPath = Record.Keys.PRINTS + "." + Record.PrintBson.Keys.DUPLEX;
            switch (filter.Duplex)
            {
                case ReportFilterDuplex.DuplexOnly:
                    combiner.Add(Query.NE(duplexPath, false));
                    combiner.Add(Query.Exists(Record.Keys.PRINTS + ".0"));
                    break;
                case ReportFilterDuplex.SimplexOnly:
                    combiner.Add(Query.NE(duplexPath, true));
                    break;
                case ReportFilterDuplex.ContainsDuplex:
                    combiner.Add(Query.EQ(duplexPath, true));
                    break;
            }

            return combiner.CombinedQuery;
        }

        private static readonly Dictionary<ReportField, string> reportFieldToRecordField = new Dictionary<ReportField, string>
        {
            { ReportField.Username, Record.Keys.USERFULLNAME },
            { ReportField.LoginName, Record.Keys.USERNAME },
            { ReportField.UserLoginName, Record.Keys.USERPRINCIPALNAME },
            { ReportField.UserEmail, Record.Keys.USEREMAIL },
            { ReportField.UserPin, Record.Keys.USERPIN },
            { ReportField.Department, Record.Keys.DEPARTMENT },
            { ReportField.Domain, Record.Keys.DOMAIN },
            { ReportField.RecordType, Record.Keys.TYPE },
            { ReportField.Device, Record.Keys.DEVICE },
            { ReportField.SendingHost, Record.Keys.SENDING_HOST },
            { ReportField.DocName, Record.Keys.DOCUMENT_NAME },
            { ReportField.Project, Record.Keys.PROJECT },
            { ReportField.Subproject, Record.Keys.SUBPROJECT },
            { ReportField.Cost, Record.Keys.COST },
            { ReportField.Accounted, Record.Keys.ACCOUNTED },
            { ReportField.PagesTotal, Record.Keys.PRINT_PAGES },
            { ReportField.JobColorType, Record.Keys.HAS_COLOR_PAGES },
            { ReportField.RecordTime, Record.Keys.CREATED },
            { ReportField.DownloadJobSize, Record.Keys.DOWNLOAD_JOB_SIZE },
            { ReportField.UploadJobSize, Record.Keys.UPLOAD_JOB_SIZE },
        };

        public ReportField MatchRecordFieldToReportField(string field)
        {
            foreach (KeyValuePair<ReportField, string> pair in reportFieldToRecordField)
            {
                if (pair.Value == field)
                {
                    return pair.Key;
                }
            }
            return ReportField.Unused;
        }

        public string MatchReportFieldToRecordField(ReportField field)
        {
            string recordField;
            return reportFieldToRecordField.TryGetValue(field, out recordField) ? recordField : string.Empty;
        }

        public List<string> GetAvailableSortingFieldsForManagement()
        {
            return reportFieldToRecordField.Values.Distinct().ToList();
        }

        #endregion

        #region finders

        public List<IRecord> FindForUser(IUser user, int skip, int limit, bool includeEco)
        {
            IMongoQuery query = Query.EQ(Record.Keys.USERNAME, user.Name);
            if (!includeEco)
            {
                query = Query.And(query, Query.NE(Record.Keys.TYPE, RecordType.Eco.ToString()));
            }
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(query);
            cursor.SetSortOrder(SortBy.Descending(Record.Keys.CREATED));
            cursor.SetSkip(skip);
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }
            return cursor.Select(bson => (IRecord)new Record(bson)).ToList();
        }

        public IRecord FindByIpSerialOrNameAndWorkflowId(string ipSerialOrName, string workflowId)
        {
            BsonDocument bson = Collection().FindOneAs<BsonDocument>(Query.And(Query.EQ(Record.Keys.DEVICE, ipSerialOrName), Query.EQ(Record.Keys.WORKFLOW_ID, workflowId)));
            return bson != null ? new Record(bson) : null;
        }

        /// <summary>
        /// The pages the user printed or copied, over all records.
        /// </summary>
        public int GetPrintedPagesForUser(IUser user)
        {
            int pages = 0;
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(Query.And(Query.EQ(Record.Keys.USERNAME, user.Name), Query.In(Record.Keys.TYPE, new BsonArray { RecordType.Print.ToString(), RecordType.Copy.ToString() })));
            cursor.SetFields(Record.Keys.PRINT_PAGES);
            foreach (BsonDocument bson in cursor)
            {
                pages += bson.Contains(Record.Keys.PRINT_PAGES) ? bson[Record.Keys.PRINT_PAGES].ToInt32() : 0;
            }
            return pages;
        }

        private static IMongoQuery Between(DateTime from, DateTime to)
        {
            return Query.And(Query.GTE(Record.Keys.CREATED, from), Query.LT(Record.Keys.CREATED, to));
        }

        public List<IRecord> GetRecordsBetween(DateTime from, DateTime to, int index, int amount)
        {
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(Between(from, to));
            cursor.SetSortOrder(SortBy.Ascending(Record.Keys.CREATED));
            cursor.SetSkip(index);
            if (amount > 0)
            {
                cursor.SetLimit(amount);
            }
            return cursor.Select(bson => (IRecord)new Record(bson)).ToList();
        }

        public List<OID> GetAllRecordsOidsBetween(DateTime from, DateTime to)
        {
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(Between(from, to));
            cursor.SetFields("_id");
            return cursor.Select(bson => (OID)new BOID(bson["_id"].AsObjectId)).ToList();
        }

        #endregion

        #region statistics

        public TotalMonthlyStatData GetMonthlyStat(DateTime from, DateTime to)
        {
            List<BsonDocument> pipeline = new List<BsonDocument>
            {
                new BsonDocument("$match", Between(from, to).ToBsonDocument()),
                new BsonDocument("$group", new BsonDocument
                {
                    { "_id", BsonNull.Value },
                    { "pages", new BsonDocument("$sum", "$" + Record.Keys.PRINT_PAGES) },
                    { "upload", new BsonDocument("$sum", "$" + Record.Keys.UPLOAD_JOB_SIZE) },
                    { "download", new BsonDocument("$sum", "$" + Record.Keys.DOWNLOAD_JOB_SIZE) },
                }),
            };

            TotalMonthlyStatData data = new TotalMonthlyStatData();
            foreach (BsonDocument bson in Collection().Aggregate(new AggregateArgs { Pipeline = pipeline }))
            {
                data.TotalPagesCount = bson["pages"].ToInt32();
                data.TotalUploadJobSize = bson["upload"].ToInt64();
                data.TotalDownloadJobSize = bson["download"].ToInt64();
            }
            return data;
        }

        public List<MonthlyUserStatData> GetPagesAndUploadJobSizePerUser(DateTime from, DateTime to)
        {
            List<BsonDocument> pipeline = new List<BsonDocument>
            {
                new BsonDocument("$match", Query.And(Between(from, to), Query.Exists(Record.Keys.USERNAME)).ToBsonDocument()),
                new BsonDocument("$group", new BsonDocument
                {
                    { "_id", new BsonDocument { { Record.Keys.USERNAME, "$" + Record.Keys.USERNAME }, { Record.Keys.USERFULLNAME, "$" + Record.Keys.USERFULLNAME } } },
                    { "pages", new BsonDocument("$sum", "$" + Record.Keys.PRINT_PAGES) },
                    { "upload", new BsonDocument("$sum", "$" + Record.Keys.UPLOAD_JOB_SIZE) },
                }),
                new BsonDocument("$sort", new BsonDocument("_id." + Record.Keys.USERNAME, 1)),
            };

            List<MonthlyUserStatData> stats = new List<MonthlyUserStatData>();
            foreach (BsonDocument bson in Collection().Aggregate(new AggregateArgs { Pipeline = pipeline }))
            {
                BsonDocument id = bson["_id"].AsBsonDocument;
                stats.Add(new MonthlyUserStatData
                {
                    Username = id.Contains(Record.Keys.USERNAME) && id[Record.Keys.USERNAME].IsString ? id[Record.Keys.USERNAME].AsString : string.Empty,
                    UserFullname = id.Contains(Record.Keys.USERFULLNAME) && id[Record.Keys.USERFULLNAME].IsString ? id[Record.Keys.USERFULLNAME].AsString : string.Empty,
                    PagesCount = bson["pages"].ToInt32(),
                    UploadJobSize = bson["upload"].ToInt64(),
                });
            }
            return stats;
        }

        public List<MonthlyDeviceStatData> GetPagesPerDevice(DateTime from, DateTime to)
        {
            List<BsonDocument> pipeline = new List<BsonDocument>
            {
                new BsonDocument("$match", Query.And(Between(from, to), Query.Exists(Record.Keys.SERIAL), Query.NE(Record.Keys.SERIAL, string.Empty)).ToBsonDocument()),
                new BsonDocument("$group", new BsonDocument
                {
                    { "_id", "$" + Record.Keys.SERIAL },
                    { "pages", new BsonDocument("$sum", "$" + Record.Keys.PRINT_PAGES) },
                }),
                new BsonDocument("$sort", new BsonDocument("_id", 1)),
            };

            List<MonthlyDeviceStatData> stats = new List<MonthlyDeviceStatData>();
            foreach (BsonDocument bson in Collection().Aggregate(new AggregateArgs { Pipeline = pipeline }))
            {
                stats.Add(new MonthlyDeviceStatData
                {
                    SerialNumber = bson["_id"].AsString,
                    PagesCount = bson["pages"].ToInt32(),
                });
            }
            return stats;
        }

        #endregion

        #region delete

        public long Delete(List<OID> oid)
        {
            WriteConcernResult result = Collection().Remove(Query.In("_id", new BsonArray(oid)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return result.DocumentsAffected;
        }

        public long DeleteRecordsBetween(DateTime from, DateTime to)
        {
            WriteConcernResult result = Collection().Remove(Between(from, to), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            Logger.General().Info(null, "{0} records deleted between {1} and {2}", result.DocumentsAffected, from, to);
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Asks the server to compact the record collection after large deletes.
        /// </summary>
        public bool CompactRecords()
        {
            try
            {
                CommandResult result = new MongoDbClient().GetDatabase().RunCommand(new CommandDocument { { "compact", CollectionName } });
                return result.Ok;
            }
            catch (Exception e)
            {
                Logger.System().Error("compact of '" + CollectionName + "' failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the repeated records of one EB cloud workflow on one device, keeping the oldest.
        /// </summary>
        public void DeleteDuplicatedEbCloudRecords()
        {
            MongoCollection<BsonDocument> collection = Collection();
            MongoCursor<BsonDocument> cursor = collection.FindAs<BsonDocument>(Query.And(Query.Exists(Record.Keys.WORKFLOW_ID), Query.NE(Record.Keys.WORKFLOW_ID, string.Empty)));
            cursor.SetFields(Record.Keys.WORKFLOW_ID, Record.Keys.DEVICE, Record.Keys.TYPE);
            cursor.SetSortOrder(SortBy.Ascending(Record.Keys.CREATED));

            HashSet<string> seen = new HashSet<string>();
            BsonArray duplicates = new BsonArray();
            foreach (BsonDocument bson in cursor)
            {
                string key = bson.GetValue(Record.Keys.WORKFLOW_ID, string.Empty).ToString() + "\n" + bson.GetValue(Record.Keys.DEVICE, string.Empty).ToString() + "\n" + bson.GetValue(Record.Keys.TYPE, string.Empty).ToString();
                if (!seen.Add(key))
                {
                    duplicates.Add(bson["_id"]);
                }
            }
            if (duplicates.Count > 0)
            {
                WriteConcernResult result = collection.Remove(Query.In("_id", duplicates), WriteConcern.Acknowledged);
                Logger.System().Info("{0} duplicated EB cloud records deleted", result.DocumentsAffected);
            }
        }

        #endregion

        #region users, departments, projects

        public void RenameUser(string oldUserName, string newUserName, string oldUserFullName, string newUserFullName)
        {
            MongoCollection<BsonDocument> collection = Collection();
            if (!string.IsNullOrEmpty(oldUserName) && oldUserName != newUserName)
            {
                collection.Update(Query.EQ(Record.Keys.USERNAME, oldUserName), Update.Set(Record.Keys.USERNAME, newUserName ?? string.Empty).Set(Record.Keys.USERNAME + DBBson.SortSuffix, (newUserName ?? string.Empty).ToLowerInvariant()), UpdateFlags.Multi, WriteConcern.Acknowledged);
            }
            if (oldUserFullName != newUserFullName)
            {
                collection.Update(Query.And(Query.EQ(Record.Keys.USERNAME, newUserName ?? string.Empty), Query.EQ(Record.Keys.USERFULLNAME, oldUserFullName ?? string.Empty)), Update.Set(Record.Keys.USERFULLNAME, newUserFullName ?? string.Empty), UpdateFlags.Multi, WriteConcern.Acknowledged);
            }
        }

        private static List<string> Distinct(string field)
        {
            List<string> values = new List<string>();
            foreach (BsonValue value in Collection().Distinct(field))
            {
                if (value.IsString && !string.IsNullOrEmpty(value.AsString))
                {
                    values.Add(value.AsString);
                }
            }
            values.Sort();
            return values;
        }

        public List<string> GetUsersFromAllRecords()
        {
            return Distinct(Record.Keys.USERNAME);
        }

        public List<string> GetDepartmentsFromAllRecords()
        {
            return Distinct(Record.Keys.DEPARTMENT);
        }

        public List<string> GetProjectsFromAllRecords()
        {
            return Distinct(Record.Keys.PROJECT);
        }

        /// <summary>
        /// A selection-box page of the distinct values of one record field, read through an
        /// aggregation so only the page is sent: entries carry the value as "oid" and "name".
        /// </summary>
        private static JObject DistinctSelectionBox(string field, IMongoQuery extra, string pattern, int skip, int limit)
        {
            QueryAndCombiner combiner = new QueryAndCombiner();
            combiner.Add(Query.Exists(field));
            combiner.Add(Query.NE(field, string.Empty));
            if (extra != null)
            {
                combiner.Add(extra);
            }
            if (!string.IsNullOrEmpty(pattern))
            {
                combiner.Add(Query.Matches(field, new BsonRegularExpression(System.Text.RegularExpressions.Regex.Escape(pattern), "i")));
            }
            BsonDocument match = new BsonDocument("$match", combiner.CombinedQuery.ToBsonDocument());
            BsonDocument group = new BsonDocument("$group", new BsonDocument("_id", "$" + field));

            List<BsonDocument> countPipeline = new List<BsonDocument> { match, group, new BsonDocument("$count", "count") };
            long maxEntries = 0;
            foreach (BsonDocument bson in Collection().Aggregate(new AggregateArgs { Pipeline = countPipeline }))
            {
                maxEntries = bson["count"].ToInt64();
            }

            List<BsonDocument> pipeline = new List<BsonDocument> { match, group, new BsonDocument("$sort", new BsonDocument("_id", 1)), new BsonDocument("$skip", skip) };
            if (limit > 0)
            {
                pipeline.Add(new BsonDocument("$limit", limit));
            }
            JArray entries = new JArray();
            foreach (BsonDocument bson in Collection().Aggregate(new AggregateArgs { Pipeline = pipeline }))
            {
                string value = bson["_id"].ToString();
                entries.Add(new JObject { { "oid", value }, { "name", value } });
            }
            return new JObject
            {
                { "entries", entries },
                { "skipEntries", skip },
                { "entriesPerPage", limit },
                { "maxEntries", maxEntries },
            };
        }

        /// <summary>
        /// The earlier form: the distinct values read whole and paged in memory.
        /// </summary>
        private static JObject DistinctSelectionBoxOld(string field, string pattern, int skip, int limit)
        {
            List<string> values = Distinct(field);
            if (!string.IsNullOrEmpty(pattern))
            {
                values = values.Where(value => value.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
            IEnumerable<string> page = values.Skip(skip);
            if (limit > 0)
            {
                page = page.Take(limit);
            }
            return new JObject
            {
                { "entries", new JArray(page.Select(value => new JObject { { "oid", value }, { "name", value } })) },
                { "skipEntries", skip },
                { "entriesPerPage", limit },
                { "maxEntries", values.Count },
            };
        }

        private static void ReadPaging(Map<string, string> args, out string pattern, out int skip, out int limit)
        {
            pattern = args.GetStringValue("pattern");
            int.TryParse(args.GetStringValue("skip"), out skip);
            if (skip < 0) skip = 0;
            if (!int.TryParse(args.GetStringValue("limit"), out limit) || limit < 0) limit = 10;
        }

        public JObject GetUsersFromRecordsForSelectionBox(Map<string, string> args)
        {
            string pattern; int skip, limit;
            ReadPaging(args, out pattern, out skip, out limit);
            return DistinctSelectionBox(Record.Keys.USERNAME, null, pattern, skip, limit);
        }

        public JObject GetUsersFromRecordsForSelectionBoxOld(Map<string, string> args)
        {
            string pattern; int skip, limit;
            ReadPaging(args, out pattern, out skip, out limit);
            return DistinctSelectionBoxOld(Record.Keys.USERNAME, pattern, skip, limit);
        }

        public JObject GetDepartmentsFromRecordsForSelectionBox(Map<string, string> args)
        {
            string pattern; int skip, limit;
            ReadPaging(args, out pattern, out skip, out limit);
            return DistinctSelectionBox(Record.Keys.DEPARTMENT, null, pattern, skip, limit);
        }

        public JObject GetDepartmentsFromRecordsForSelectionBoxOld(Map<string, string> args)
        {
            string pattern; int skip, limit;
            ReadPaging(args, out pattern, out skip, out limit);
            return DistinctSelectionBoxOld(Record.Keys.DEPARTMENT, pattern, skip, limit);
        }

        public JObject GetProjectsFromRecordsForSelectionBox(ISelectionBoxParameters args)
        {
            return DistinctSelectionBox(Record.Keys.PROJECT, null, args.SearchPattern, args.Skip, args.Limit);
        }

        public JObject GetProjectsFromRecordsForSelectionBoxOld(ISelectionBoxParameters args)
        {
            return DistinctSelectionBoxOld(Record.Keys.PROJECT, args.SearchPattern, args.Skip, args.Limit);
        }

        /// <summary>
        /// filter, when it names a record device type (e.g. "Ebx"), keeps only that type's devices.
        /// </summary>
        public JObject GetDevicesFromRecordsForSelectionBox(ISelectionBoxParameters args, string filter)
        {
            IMongoQuery extra = null;
            RecordDeviceType deviceType;
            if (!string.IsNullOrEmpty(filter) && Enum.TryParse(filter, true, out deviceType))
            {
                extra = Query.EQ(Record.Keys.DEVICE_TYPE, deviceType.ToString());
            }
            return DistinctSelectionBox(Record.Keys.DEVICE, extra, args.SearchPattern, args.Skip, args.Limit);
        }

        public void UpdateRecordsWithUserFields(List<IUser> users)
        {
            MongoCollection<BsonDocument> collection = Collection();
            bool encrypt = Config.EncrpytRecordUserNames;
            foreach (IUser user in users)
            {
                UpdateBuilder update = new UpdateBuilder()
                    .Set(Record.Keys.USERFULLNAME, Protect(user.Fullname ?? string.Empty, encrypt))
                    .Set(Record.Keys.USEREMAIL, Protect(user.PrimaryEmail ?? string.Empty, encrypt))
                    .Set(Record.Keys.USERPRINCIPALNAME, Protect(user.UserPrincipalName ?? string.Empty, encrypt))
                    .Set(Record.Keys.DEPARTMENT, user.DepartmentName ?? string.Empty);
                collection.Update(Query.EQ(Record.Keys.USERNAME, Protect(user.Name, encrypt)), update, UpdateFlags.Multi, WriteConcern.Acknowledged);
            }
        }

        public void UpdateRecordsWithDepartmentFields(List<IDepartment> departments)
        {
            MongoCollection<BsonDocument> collection = Collection();
            foreach (IDepartment department in departments)
            {
                collection.Update(Query.EQ(Record.Keys.DEPARTMENT_ID, department.Oid.ToBoid()), Update.Set(Record.Keys.DEPARTMENT, department.Name ?? string.Empty), UpdateFlags.Multi, WriteConcern.Acknowledged);
            }
        }

        public void UpdateRecordsWithUserPin(List<IUser> users)
        {
            MongoCollection<BsonDocument> collection = Collection();
            bool encrypt = Config.EncrpytRecordUserNames;
            foreach (IUser user in users)
            {
                collection.Update(Query.EQ(Record.Keys.USERNAME, Protect(user.Name, encrypt)), Update.Set(Record.Keys.USERPIN, user.Pin ?? string.Empty), UpdateFlags.Multi, WriteConcern.Acknowledged);
            }
        }

        #endregion

        private sealed class Record : DBBson, IRecord
        {
            internal Record(BsonDocument recordBson) : base(recordBson, CollectionName)
            {
            }

            /// <summary>
            /// A record over a deep copy of this one's document; nothing is written to the database.
            /// </summary>
            public IRecord Copy()
            {
                return new Record(bson.DeepClone().AsBsonDocument);
            }

            public RecordType Type { get { return EnumUtil.Parse<RecordType>(GetAsString(Keys.TYPE), RecordType.Unknown); } }
            public string UserName { get { return GetAsString(Keys.USERNAME, string.Empty); } }
            public string UserFullname { get { return GetAsString(Keys.USERFULLNAME, string.Empty); } }
            public string UserEmail { get { return GetAsString(Keys.USEREMAIL, string.Empty); } }
            public string UserPin { get { return GetAsString(Keys.USERPIN, string.Empty); } }
            public string UserPrincipalName { get { return GetAsString(Keys.USERPRINCIPALNAME, string.Empty); } }
            public string Department { get { return GetAsString(Keys.DEPARTMENT, string.Empty); } }
            public string DomainName { get { return GetAsString(Keys.DOMAIN, string.Empty); } }
            public string JobId { get { return GetAsString(Keys.JOB_ID, string.Empty); } }

            /// <summary>
            /// The name the reports show: the name for report where one is set, else the device.
            /// </summary>
            public string Device
            {
                get
                {
                    string nameForReport = GetAsString(Keys.NAME_FOR_REPORT);
                    return string.IsNullOrEmpty(nameForReport) ? IpSerialOrName : nameForReport;
                }
            }

            public string IpSerialOrName { get { return GetAsString(Keys.DEVICE, string.Empty); } }
            public string Serial { get { return GetAsString(Keys.SERIAL, string.Empty); } }
            public string Model { get { return GetAsString(Keys.MODEL, string.Empty); } }
            public string Location { get { return GetAsString(Keys.LOCATION, string.Empty); } }
            public string Description { get { return GetAsString(Keys.DESCRIPTION, string.Empty); } }
            public RecordDeviceType DeviceType { get { return EnumUtil.Parse<RecordDeviceType>(GetAsString(Keys.DEVICE_TYPE), RecordDeviceType.Unknown); } }
            public string SendingHost { get { return GetAsString(Keys.SENDING_HOST, string.Empty); } }
            public string DocumentName { get { return GetAsString(Keys.DOCUMENT_NAME, string.Empty); } }
            public DateTime SubmissionTime { get { return GetAsDateTime(Keys.SUBMISSION_TIME); } }
            public DateTime FinishTime { get { return GetAsDateTime(Keys.FINISH_TIME); } }
            public string WorkflowID { get { return GetAsString(Keys.WORKFLOW_ID, string.Empty); } }
            public string Project { get { return GetAsString(Keys.PROJECT, string.Empty); } }
            public string Subproject { get { return GetAsString(Keys.SUBPROJECT, string.Empty); } }
            public int Cost { get { return GetAsInt(Keys.COST); } }
            public bool HasColorPages { get { return GetAsBool(Keys.HAS_COLOR_PAGES); } }
            public int Accounted { get { return GetAsInt(Keys.ACCOUNTED); } }
            public int PrintPages { get { return GetAsInt(Keys.PRINT_PAGES); } }
            public int ScanPages { get { return GetAsInt(Keys.SCAN_PAGES); } }
            public int FaxPages { get { return GetAsInt(Keys.FAX_PAGES); } }
            public int EcoPages { get { return GetAsInt(Keys.ECO_PAGES); } }
            public string EcoReason { get { return GetAsString(Keys.ECO_REASON, string.Empty); } }

            public List<IRecordPrint> Prints
            {
                get { return GetList<IRecordPrint>(Keys.PRINTS, (BsonValue value) => new PrintBson(value.AsBsonDocument)); }
            }

            public DateTime Created { get { return GetAsDateTime(Keys.CREATED); } }

            /// <summary>
            /// Set when a value was changed for a report only: such a record writes nothing back.
            /// </summary>
            public bool OnlyKeepInMemory { get; set; }

            public long UploadJobSize
            {
                get { return GetAsLong(Keys.UPLOAD_JOB_SIZE, 0); }
                set { SetOrKeep(Keys.UPLOAD_JOB_SIZE, value); }
            }

            public long DownloadJobSize
            {
                get { return GetAsLong(Keys.DOWNLOAD_JOB_SIZE, 0); }
                set { SetOrKeep(Keys.DOWNLOAD_JOB_SIZE, value); }
            }

            private void SetOrKeep(string key, long value)
            {
                if (OnlyKeepInMemory)
                {
                    bson[key] = value;
                }
                else
                {
                    SetLong(key, value);
                }
            }

            private void SetInMemory(string key, string value, bool setOnlyKeepInMemory)
            {
                bson[key] = value ?? string.Empty;
                if (setOnlyKeepInMemory)
                {
                    OnlyKeepInMemory = true;
                }
            }

            public void SetWithoutWriteToDbUserName(string userName, bool setOnlyKeepInMemory) { SetInMemory(Keys.USERNAME, userName, setOnlyKeepInMemory); }
            public void SetWithoutWriteToDbUserFullName(string userFullName, bool setOnlyKeepInMemory) { SetInMemory(Keys.USERFULLNAME, userFullName, setOnlyKeepInMemory); }
            public void SetWithoutWriteToDbUserPrincipalName(string userPrincipalName, bool setOnlyKeepInMemory) { SetInMemory(Keys.USERPRINCIPALNAME, userPrincipalName, setOnlyKeepInMemory); }
            public void SetWithoutWriteToDbUserEmail(string userEmail, bool setOnlyKeepInMemory) { SetInMemory(Keys.USEREMAIL, userEmail, setOnlyKeepInMemory); }
            public void SetWithoutWriteToDbDocumentName(string documentName, bool setOnlyKeepInMemory) { SetInMemory(Keys.DOCUMENT_NAME, documentName, setOnlyKeepInMemory); }
            public void SetWithoutWriteToDbUserPin(string userPin, bool setOnlyKeepInMemory) { SetInMemory(Keys.USERPIN, userPin, setOnlyKeepInMemory); }

            internal sealed class PrintBson : IRecordPrint
            {
                private readonly BsonDocument print;

                internal PrintBson(BsonDocument print)
                {
                    this.print = print;
                }

                public int Pages { get { return print.GetValue(Keys.PAGES, 0).ToInt32(); } }
                public string Format { get { return print.GetValue(Keys.FORMAT, string.Empty).ToString(); } }
                public RecordColorMode ColorMode { get { return EnumUtil.Parse<RecordColorMode>(print.GetValue(Keys.COLOR_MODE, string.Empty).ToString(), RecordColorMode.Unknown); } }
                public bool Duplex { get { return print.GetValue(Keys.DUPLEX, false).ToBoolean(); } }

                internal struct Keys
                {
                    internal const string PAGES = "pages";
                    internal const string PAGES_BW = "pages_bw";
                    internal const string PAGES_COLOR = "pages_color";
                    internal const string FORMAT = "format";
                    internal const string DUPLEX = "duplex";
                    internal const string COLOR_MODE = "color_mode";
                }
            }

            internal struct Keys
            {
                internal const string TYPE = "type";
                internal const string USER_ID = "user_id";
                internal const string USERNAME = "username";
                internal const string USERFULLNAME = "userfullname";
                internal const string USEREMAIL = "useremail";
                internal const string USERPIN = "userpin";
                internal const string USERPRINCIPALNAME = "userprincipalname";
                internal const string DEPARTMENT = "department";
                internal const string DEPARTMENT_ID = "department_id";
                internal const string DOMAIN = "domain";
                internal const string JOB_ID = "job_id";
                internal const string DEVICE = "device";
                internal const string NAME_FOR_REPORT = "name_for_report";
                internal const string SERIAL = "serial";
                internal const string MODEL = "model";
                internal const string LOCATION = "location";
                internal const string DESCRIPTION = "description";
                internal const string DEVICE_TYPE = "device_type";
                internal const string SENDING_HOST = "sending_host";
                internal const string DOCUMENT_NAME = "document_name";
                internal const string SUBMISSION_TIME = "submission_time";
                internal const string FINISH_TIME = "finish_time";
                internal const string WORKFLOW_ID = "workflow_id";
                internal const string WORKFLOW_ERROR = "workflow_error";
                internal const string PROJECT = "project";
                internal const string SUBPROJECT = "subproject";
                internal const string COST = "cost";
                internal const string ACCOUNTED = "accounted";
                internal const string HAS_COLOR_PAGES = "has_color_pages";
                internal const string PRINT_PAGES = "print_pages";
                internal const string SCAN_PAGES = "scan_pages";
                internal const string FAX_PAGES = "fax_pages";
                internal const string ECO_PAGES = "eco_pages";
                internal const string ECO_REASON = "eco_reason";
                internal const string COPIES = "copies";
                internal const string CREATOR_TYPE = "creator_type";
                internal const string PRINTS = "prints";
                internal const string CREATED = "created";
                internal const string UPLOAD_JOB_SIZE = "upload_job_size";
                internal const string DOWNLOAD_JOB_SIZE = "download_job_size";
                internal const string LIMITED_INFO = "limited_info";
                internal const string RANDOM = "random";
            }
        }
    }
}
