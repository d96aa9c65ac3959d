using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Printers and MFPs ("device" collection): EBX, ESF, HP and cloud devices with their queues,
    /// prices, quota, card and print settings, licences and supply levels. The operations that
    /// talk to an ESF or EB cloud device are done by the device services of the host program,
    /// which this library cannot reference: the host hands them in through DeviceOperations.
    /// </summary>
    public sealed class DeviceFactory : IDeviceFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        internal static readonly string CollectionName = "device";

        /// <summary>
        /// The device-side operations of the ESF and EB cloud services; set by the host.
        /// </summary>
        public static class DeviceOperations
        {
            public static Action CommitEsfSettingsTask { get; set; }
            public static Action<IDevice> SetEsfDeviceSettings { get; set; }
            public static Func<OID, string> EsfUpdateOrInstallApp { get; set; }
            public static Action<OID> UnlockEsfDevice { get; set; }
            public static Func<IDevice, bool, int> CheckEsfAppVersion { get; set; }
            public static Func<IDevice, bool> CheckEbCloudAppVersion { get; set; }
            public static Action<IDevice> SetEsfTonerLevels { get; set; }
        }

        /// <summary>
        /// Toner and drawer levels in percent; -1 the device reports no level, -2 no cartridge or
        /// drawer is installed (SNMP convention).
        /// </summary>
        private const int LowLevel = 10;

        private static readonly object licenseLock = new object();
        private static List<OID> licensed;

        /// <summary>
        /// Devices have no per-host state to prepare; kept for the host, which initialises every
        /// factory of the cloud tenants alike.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
        }

        private static MongoCollection<BsonDocument> Collection()
        {
            return new MongoDbClient().GetDatabase().GetCollection(CollectionName);
        }

        private static IDevice FindOne(IMongoQuery query)
        {
            BsonDocument bson = Collection().FindOneAs<BsonDocument>(query);
            return bson != null ? new Device(bson) : null;
        }

        private static List<IDevice> FindAll(IMongoQuery query)
        {
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(query ?? Query.Exists("_id"));
            cursor.SetSortOrder(SortBy.Ascending(Device.Keys.IP + DBBson.SortSuffix, Device.Keys.IP));
            return cursor.Select(bson => (IDevice)new Device(bson)).ToList();
        }

        private static string IpSort(string ip)
        {
            return String.Join(".", new List<string>(ip.Split('.')).ConvertAll(s => s.PadLeft(3, '0')).ToArray());
        }

        #region licences

        /// <summary>
        /// The devices holding a printer licence: those stored as licensed, up to the installed
        /// licence count. In cloud mode no licence is counted.
        /// </summary>
        private static List<OID> Licensed
        {
            get
            {
                lock (licenseLock)
                {
                    if (licensed == null)
                    {
                        licensed = LoadLicensed();
                    }
                    return licensed;
                }
            }
        }

        private static List<OID> LoadLicensed()
        {
            List<OID> oids = new List<OID>();
            try
            {
                int max = Installation.PrinterLicensesCount;
                if (max > 0 && (Installation.HasValidVersion || Installation.HasMaintenance))
                {
                    foreach (BsonDocument bson in Collection().FindAs<BsonDocument>(Query.EQ(Device.Keys.LICENSE, true)).SetSortOrder(SortBy.Ascending(Device.Keys.CREATED)))
                    {
                        if (oids.Count >= max)
                        {
                            break;
                        }
                        oids.Add(new BOID(bson["_id"].AsObjectId));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
            return oids;
        }

        public int LicensesAssigned
        {
            get { return Licensed.Count; }
        }

        public int LicensesAvailable
        {
            get { return Installation.PrinterLicensesCount - LicensesAssigned; }
        }

        public void UpdateLicenses()
        {
            List<OID> oids = LoadLicensed();
            lock (licenseLock)
            {
                licensed = oids;
            }
        }

        public bool IsLicensed(OID bsonId)
        {
            if (bsonId == null || bsonId.IsNull)
            {
                return false;
            }
            return Licensed.Contains(bsonId);
        }

        /// <summary>
        /// Grants or takes back a licence; returns the state applied, false when a rule refused it.
        /// </summary>
        private static bool SetLicensed(OID oid, bool value)
        {
            lock (licenseLock)
            {
                List<OID> list = Licensed;
                if (value == list.Contains(oid))
                {
                    return value;
                }
                if (value && Installation.LicenseMode == Installation.Mode.Demo)
                {
                    Logger.System().Error("can not license > DEMO mode");
                    return false;
                }
                if (value && !Installation.HasValidVersion && !Installation.HasMaintenance)
                {
                    Logger.System().Error("can not license > updated without maintenance");
                    return false;
                }
                if (value && list.Count >= Installation.PrinterLicensesCount)
                {
                    Logger.System().Error("can not license > not enough licenses");
                    return false;
                }
                if (value)
                {
                    list.Add(oid);
                }
                else
                {
                    list.Remove(oid);
                }
                return value;
            }
        }

        #endregion

        #region device operations

        public void CommitEsfSettingsTask()
        {
            if (DeviceOperations.CommitEsfSettingsTask == null) { NotAvailable("CommitEsfSettingsTask", null); return; }
            DeviceOperations.CommitEsfSettingsTask();
        }

        public void SetEsfDeviceSettings(IDevice device)
        {
            if (DeviceOperations.SetEsfDeviceSettings == null) { NotAvailable("SetEsfDeviceSettings", device); return; }
            DeviceOperations.SetEsfDeviceSettings(device);
        }

        public string EsfUpdateOrInstallApp(OID deviceOid)
        {
            if (DeviceOperations.EsfUpdateOrInstallApp == null) { NotAvailable("EsfUpdateOrInstallApp", FindByOID(deviceOid)); return "ESF service not available"; }
            return DeviceOperations.EsfUpdateOrInstallApp(deviceOid);
        }

        public void UnlockEsfDevice(OID deviceOid)
        {
            if (DeviceOperations.UnlockEsfDevice == null) { NotAvailable("UnlockEsfDevice", FindByOID(deviceOid)); return; }
            DeviceOperations.UnlockEsfDevice(deviceOid);
        }

        public int CheckEsfAppVersion(IDevice device, bool tryUpdate)
        {
            if (DeviceOperations.CheckEsfAppVersion == null) { NotAvailable("CheckEsfAppVersion", device); return -1; }
            return DeviceOperations.CheckEsfAppVersion(device, tryUpdate);
        }

        public bool CheckEbCloudAppVersion(IDevice device)
        {
            if (DeviceOperations.CheckEbCloudAppVersion == null) { NotAvailable("CheckEbCloudAppVersion", device); return false; }
            return DeviceOperations.CheckEbCloudAppVersion(device);
        }

        public void SetEsfTonerLevels(IDevice device)
        {
            if (DeviceOperations.SetEsfTonerLevels == null) { NotAvailable("SetEsfTonerLevels", device); return; }
            DeviceOperations.SetEsfTonerLevels(device);
        }

        private static void NotAvailable(string operation, IDevice device)
        {
            Logger.General().Error(device != null ? device.IpAddress : null, operation + ": device service not available");
        }

        #endregion

        #region finders

        public IDevice FindByOID(OID oid)
        {
            if (oid == null || oid.IsNull)
            {
                return null;
            }
            return FindOne(Query.EQ("_id", oid.ToBoid()));
        }

        public IDevice FindByNameForReport(string nameForReport, bool ignoreCase = true)
        {
            if (string.IsNullOrEmpty(nameForReport))
            {
                return null;
            }
            if (ignoreCase)
            {
                return FindOne(Query.Matches(Device.Keys.NAME_FOR_REPORT, new BsonRegularExpression("^" + System.Text.RegularExpressions.Regex.Escape(nameForReport) + "$", "i")));
            }
            return FindOne(Query.EQ(Device.Keys.NAME_FOR_REPORT, nameForReport));
        }

        public IDevice FindByIpOrResolvedIp(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return null;
            }
            return FindOne(Query.EQ(Device.Keys.IP, ip)) ?? FindOne(Query.EQ(Device.Keys.RESOLVED_IP, ip));
        }

        public IDevice FindBySerialNumber(string serialNr, DeviceType deviceType)
        {
            if (string.IsNullOrEmpty(serialNr))
            {
                return null;
            }
            return FindOne(Query.And(Query.EQ(Device.Keys.SERIAL, serialNr), Query.EQ(Device.Keys.TYPE, deviceType.ToString())));
        }

        public List<IDevice> GetAllForOIDs(List<OID> objectIds)
        {
            if (objectIds == null || objectIds.Count == 0)
            {
                return new List<IDevice>();
            }
            return FindAll(Query.In("_id", new BsonArray(objectIds.Select(oid => oid.ToBoid()))));
        }

        public List<IDevice> GetAllForType(DeviceType type)
        {
            return FindAll(Query.EQ(Device.Keys.TYPE, type.ToString()));
        }

        public List<IDevice> GetAllForTypes(List<DeviceType> types)
        {
            return FindAll(Query.In(Device.Keys.TYPE, new BsonArray(types.Select(type => type.ToString()))));
        }

        public List<IDevice> GetAll()
        {
            return FindAll(null);
        }

        public List<IDevice> GetAllUsingCardProfile(ICardProfile profile)
        {
            return FindAll(Query.EQ(Device.Keys.CARD_PROFILE_ID, profile.Oid.ToBoid()));
        }

        public List<IDevice> GetAllInstantPrintAllowed()
        {
            return FindAll(Query.EQ(Device.Keys.INSTANT_PRINT_ALLOWED, true));
        }

        #endregion

        #region create, copy, delete

        /// <summary>
        /// An ip address (or host name) names a device in the local installation, a serial number
        /// in cloud mode; a device already stored under it is returned unchanged.
        /// </summary>
        public IDevice Create(string ipOrSerial, DeviceType type)
        {
            if (string.IsNullOrEmpty(ipOrSerial))
            {
                Logger.General().Error("empty ip address for device is not allowed");
                throw new Exception("empty ip address for device is not allowed");
            }

            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart())
            {
                MongoCollection<BsonDocument> collection = database.GetCollection(CollectionName);
                string key = Config.CloudMode ? Device.Keys.SERIAL : Device.Keys.IP;
                BsonDocument bson = collection.FindOneAs<BsonDocument>(Query.EQ(key, ipOrSerial));
                if (bson != null)
                {
                    return new Device(bson);
                }

                bson = new BsonDocument();
                bson[key] = ipOrSerial;
                if (key == Device.Keys.IP && ipOrSerial.Contains("."))
                {
                    bson[Device.Keys.IP + DBBson.SortSuffix] = IpSort(ipOrSerial);
                }
                bson[Device.Keys.TYPE] = type.ToString();
                bson[Device.Keys.CREATED] = DateTime.Now;
                bson[Device.Keys.QUEUES] = new BsonArray();
                bson[Device.Keys.DRAWERS] = new BsonArray();
                ICardProfile profile = new CardProfileFactory().FindDefault();
                if (profile != null)
                {
                    bson[Device.Keys.CARD_PROFILE_ID] = profile.Oid.ToBoid();
                }

                WriteConcernResult result = collection.Insert(bson, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Logger.General().Error("Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }
                Logger.Management().Info("device '{0}' ({1}) created", ipOrSerial, type);
                return new Device(bson);
            }
        }

        /// <summary>
        /// A new device with the settings of the given one under another ip and serial number;
        /// its state (logins, levels, licence, errors) starts afresh.
        /// </summary>
        public IDevice Copy(IDevice device, string newIpAddress, String newSerialNumber)
        {
            BsonDocument source = Collection().FindOneAs<BsonDocument>(Query.EQ("_id", device.Oid.ToBoid()));
            if (source == null)
            {
                return null;
            }
            BsonDocument copy = source.DeepClone().AsBsonDocument;
            copy.Remove("_id");
            foreach (string state in Device.Keys.State)
            {
                copy.Remove(state);
            }
            copy.Remove(Device.Keys.IP + DBBson.SortSuffix);
            copy.Remove(Device.Keys.RESOLVED_IP);
            copy.Remove(Device.Keys.NAME_FOR_REPORT);
            copy.Set(Device.Keys.IP, newIpAddress ?? string.Empty);
            if (!string.IsNullOrEmpty(newIpAddress) && newIpAddress.Contains("."))
            {
                copy.Set(Device.Keys.IP + DBBson.SortSuffix, IpSort(newIpAddress));
            }
            copy.Set(Device.Keys.SERIAL, newSerialNumber ?? string.Empty);
            copy.Set(Device.Keys.CREATED, DateTime.Now);

            WriteConcernResult result = Collection().Insert(copy, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            return new Device(copy);
        }

        public long Delete(IEnumerable<OID> oids)
        {
            List<OID> list = oids.ToList();
            BsonArray ids = new BsonArray(list.Select(oid => oid.ToBoid()));
            List<string> names = Collection().FindAs<BsonDocument>(Query.In("_id", ids)).SetFields(Device.Keys.IP, Device.Keys.SERIAL)
                .Select(bson => bson.GetValue(Device.Keys.IP, bson.GetValue(Device.Keys.SERIAL, string.Empty)).ToString()).ToList();

            WriteConcernResult result = Collection().Remove(Query.In("_id", ids), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            foreach (OID oid in list)
            {
                SetLicensed(oid, false);
            }
            Logger.General().Info(string.Format("{0} device(s) deleted: '{1}'", list.Count, string.Join("', '", names.ToArray())));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Removes the given queues from every device that lists them.
        /// </summary>
        public long DeleteQueuesIds(List<OID> queuesOids)
        {
            BsonArray ids = new BsonArray(queuesOids.Select(oid => oid.ToBoid()));
            HashSet<ObjectId> removed = new HashSet<ObjectId>(queuesOids.Select(oid => oid.ToObjectId()));
            MongoCollection<BsonDocument> collection = Collection();
            long changed = 0;
            foreach (BsonDocument bson in collection.FindAs<BsonDocument>(Query.In(Device.Keys.QUEUES, ids)))
            {
                BsonArray remaining = new BsonArray(bson[Device.Keys.QUEUES].AsBsonArray.Where(value => !(value.IsObjectId && removed.Contains(value.AsObjectId))));
                WriteConcernResult result = collection.Update(Query.EQ(DBBson._ID, bson[DBBson._ID]), Update.Set(Device.Keys.QUEUES, remaining));
                if (!result.Ok)
                {
                    Logger.General().Error("Error: " + result.ErrorMessage);
                }
                else
                {
                    changed++;
                }
            }
            return changed;
        }

        #endregion

        #region lists

        public List<OID> GetOidsForBatchQuery(IPaginatedListParameters args)
        {
            IMongoQuery query = new PaginatedListHandler(this).CreateBatchQuery(args);
            MongoCursor<BsonDocument> cursor = Collection().FindAs<BsonDocument>(Query.And(query));
            cursor.Fields = new FieldsBuilder().Include("_id");
            return cursor.Select(bson => (OID)new BOID(bson["_id"].AsObjectId)).ToList();
        }

        public JObject GetDevicesForManagement(IPaginatedListParameters args)
        {
            return new PaginatedListHandler(this).GetValues(args);
        }

        public JObject GetDevicesForSelectionBox(ISelectionBoxParameters args)
        {
            return new SelectionBoxHandler(args, this).GetJson();
        }

        /// <summary>
        /// The devices that allow instant print, for choosing a temporary instant-print device.
        /// </summary>
        public JObject GetTemporaryInstantPrintDevicesForSelectionBox(ISelectionBoxParameters args)
        {
            SelectionBoxHandler handler = new SelectionBoxHandler(args, this);
            handler.ExtendQueryBy(Query.EQ(Device.Keys.INSTANT_PRINT_ALLOWED, true));
            return handler.GetJson();
        }

        #endregion

        #region multiple updates

        private long MultipleUpdate(string execUser, List<OID> oids, Map<string, BsonValue> updates)
        {
            if (updates.Count == 0)
            {
                Logger.Management().Info("[{0}] Multiple update invoked with no update fields", execUser);
                return 0;
            }
            MongoCollection<BsonDocument> collection = Collection();
            BsonArray ids = new BsonArray(oids.Select(oid => oid.ToBoid()));

            List<string> ips = collection.FindAs<BsonDocument>(Query.In("_id", ids)).SetFields(Device.Keys.IP)
                .Where(bson => bson.Contains(Device.Keys.IP)).Select(bson => bson[Device.Keys.IP].ToString()).ToList();
            List<string> updateLogs = new List<string>();
            updateLogs.Add(string.Format("[{0}] Multiple update for {1} devices: '{2}':", execUser, oids.Count, string.Join("', '", ips.ToArray())));

            UpdateBuilder update = new UpdateBuilder();
            foreach (KeyValuePair<string, BsonValue> pair in updates)
            {
                update.Set(pair.Key, pair.Value);
                updateLogs.Add(string.Format("  '{0}' > '{1}'", pair.Key, pair.Value));
            }

            WriteConcernResult result = collection.Update(Query.In("_id", ids), update, UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            Logger.Management().Info(updateLogs);
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Copies the given keys of the request into the updates: "true"/"false" for the boolean
        /// keys, numbers for the integer keys; missing or unreadable values are left out.
        /// </summary>
        private static void ReadSettings(Map<string, string> args, Map<string, BsonValue> updates, string[] boolKeys, string[] intKeys)
        {
            foreach (string key in boolKeys)
            {
                string value = args.GetStringValue(key);
                if (!string.IsNullOrEmpty(value))
                {
                    updates.Put(key, value == "true");
                }
            }
            foreach (string key in intKeys)
            {
                int value;
                if (int.TryParse(args.GetStringValue(key), out value))
                {
                    updates.Put(key, value);
                }
            }
        }

        public long MultipleSetQueues(string execUser, List<OID> oids, List<OID> queueOids)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add(Device.Keys.QUEUES, new BsonArray(queueOids.Select(oid => oid.ToBoid())));
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Sets the given prices (in the currency format of the request); -1 and nothing written
        /// when one of them is negative or unreadable.
        /// </summary>
        public long MultipleSetPrices(string execUser, List<OID> oids, Map<string, string> prices)
        {
            bool useCurrency = Config.CurrencyFormatUsage;
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            foreach (string key in NestedBson.Prices.BaseKeys.AllKeys)
            {
                if (prices[key] != null)
                {
                    int value = Core.Misc.Currency.CurrencyParser.ParseFromRequest(prices.GetStringValue(key), useCurrency);
                    if (value < 0)
                    {
                        return -1;
                    }
                    updates.Put(Device.Keys.PRICES + "." + key, value);
                }
            }
            return MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleUseQuota(string execUser, List<OID> oids, bool use)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add(Device.Keys.USE_QUOTA, use);
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Sets (or with add, raises) the given quota values; "disable" clears one.
        /// </summary>
        public void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add)
        {
            MongoCollection<BsonDocument> collection = Collection();
            BsonArray ids = new BsonArray(oids.Select(oid => oid.ToBoid()));
            List<string> updateLogs = new List<string>();
            updateLogs.Add(string.Format("[{0}] Multiple quota {1} for {2} devices:", execUser, add ? "increment" : "update", oids.Count));

            foreach (KeyValuePair<string, string> pair in args.Where(arg => NestedBson.Quota.BaseKeys.AllKeys.Contains(arg.Key)).ToList())
            {
                string path = Device.Keys.QUOTA + "." + pair.Key;
                UpdateBuilder update = new UpdateBuilder();
                IMongoQuery query = Query.In("_id", ids);
                if (pair.Value == "disable")
                {
                    update.Set(path, BsonNull.Value);
                    updateLogs.Add(string.Format("  '{0}' > disabled", pair.Key));
                }
                else
                {
                    int value;
                    int.TryParse(pair.Value, out value);
                    if (add)
                    {
                        update.Inc(path, value);
                        query = Query.And(query, Query.NE(path, BsonNull.Value));
                        updateLogs.Add(string.Format("  '{0}' > (plus {1})", pair.Key, value));
                    }
                    else
                    {
                        update.Set(path, value);
                        updateLogs.Add(string.Format("  '{0}' > {1}", pair.Key, value));
                    }
                }
                WriteConcernResult result = collection.Update(query, update, UpdateFlags.Multi, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Logger.Management().Error("Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }
            }
            Logger.Management().Info(updateLogs);
        }

        public long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add(Device.Keys.CARD_PROFILE_ID, profile == null || profile.IsNull ? (BsonValue)BsonNull.Value : profile.ToBoid());
            return MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleChangeCardSettings(string execUser, List<OID> oids, Map<string, string> args)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            ReadSettings(args, updates,
                new[] { Device.Keys.CARD_ASSIGN, Device.Keys.CARD_ASSIGN_AFTER_LOGIN, Device.Keys.CARD_ASSIGN_PIN_FIRST, Device.Keys.CARD_ASSIGN_SHOW_CARD_ID, Device.Keys.ANONYM_PRINT },
                new string[0]);
            string profile = args.GetStringValue(Device.Keys.CARD_PROFILE_ID);
            if (profile != null)
            {
                updates.Put(Device.Keys.CARD_PROFILE_ID, profile.Length == 0 ? (BsonValue)BsonNull.Value : new BOIDFactory().Parse(profile).ToBoid());
            }
            return MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleChangeEwbSettings(string execUser, List<OID> oids, Map<string, string> args)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            ReadSettings(args, updates,
                new[] { Device.Keys.QUICK_PRINT, Device.Keys.QUICK_PRINT_NOTIFY, Device.Keys.KEEP_JOBS_DEFAULT, Device.Keys.KEEP_JOBS_EDITABLE, Device.Keys.SHOW_PRINT_AND_KEEP, Device.Keys.HIDE_COLOR_PRINT, Device.Keys.NOTIFY_FAILED_JOBS },
                new[] { Device.Keys.QUICK_PRINT_WAIT, Device.Keys.REFRESH_INTERVAL });
            // quick print releases the job at once, so there is no job to keep
            if (updates.ContainsKey(Device.Keys.QUICK_PRINT) && updates[Device.Keys.QUICK_PRINT].AsBoolean)
            {
                updates.Put(Device.Keys.KEEP_JOBS_DEFAULT, false);
            }
            string displayMode = args.GetStringValue(Device.Keys.EBN_DISPLAY_MODE);
            EbnDisplayMode mode;
            if (!string.IsNullOrEmpty(displayMode) && Enum.TryParse(displayMode, true, out mode))
            {
                updates.Put(Device.Keys.EBN_DISPLAY_MODE, mode.ToString());
            }
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Print settings; forcing duplex clears the duplex and simplex defaults, and a default
        /// clears the other default.
        /// </summary>
        public long MultipleChangePrintSettings(string execUser, List<OID> oids, Map<string, string> args)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            ReadSettings(args, updates,
                new[] { Device.Keys.FORCE_DUPLEX, Device.Keys.DEFAULT_DUPLEX, Device.Keys.DEFAULT_SIMPLEX, Device.Keys.FORCE_MONO, Device.Keys.DEFAULT_MONO, Device.Keys.FORCE_ERASABLE_BLUE, Device.Keys.DO_NOT_PRINT_IF_LOW_PAPER, Device.Keys.IS_ECO },
                new string[0]);
            if (args.GetStringValue(Device.Keys.FORCE_DUPLEX) == "true")
            {
                updates.Put(Device.Keys.DEFAULT_DUPLEX, false);
                updates.Put(Device.Keys.DEFAULT_SIMPLEX, false);
            }
            else if (args.GetStringValue(Device.Keys.DEFAULT_DUPLEX) == "true")
            {
                updates.Put(Device.Keys.FORCE_DUPLEX, false);
                updates.Put(Device.Keys.DEFAULT_SIMPLEX, false);
            }
            else if (args.GetStringValue(Device.Keys.DEFAULT_SIMPLEX) == "true")
            {
                updates.Put(Device.Keys.FORCE_DUPLEX, false);
                updates.Put(Device.Keys.DEFAULT_DUPLEX, false);
            }
            return MultipleUpdate(execUser, oids, updates);
        }

        #endregion

        #region host names

        /// <summary>
        /// Devices entered by host name get their current address stored as the resolved ip.
        /// </summary>
        public void ResolveAllHostnamesToIpAddresses()
        {
            foreach (IDevice device in GetAll())
            {
                IPAddress address;
                if (string.IsNullOrEmpty(device.IpAddress) || IPAddress.TryParse(device.IpAddress, out address))
                {
                    continue;
                }
                try
                {
                    string resolved = ResolveHostnameToIpAddress(device.IpAddress, true);
                    if (resolved != device.ResolvedIpAddress)
                    {
                        device.ResolvedIpAddress = resolved;
                    }
                }
                catch (Exception e)
                {
                    Logger.General().Error(device.IpAddress, "can not resolve host name: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The IPv4 address of a host name, or the given text when it is an address already;
        /// an unknown name throws with throwException, else gives an empty string.
        /// </summary>
        public string ResolveHostnameToIpAddress(string ipOrHostname, bool throwException)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(ipOrHostname) || IPAddress.TryParse(ipOrHostname, out address))
            {
                return ipOrHostname;
            }
            try
            {
                IPAddress ipv4 = Dns.GetHostAddresses(ipOrHostname).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (ipv4 == null)
                {
                    throw new SocketException((int)SocketError.HostNotFound);
                }
                return ipv4.ToString();
            }
            catch (Exception)
            {
                if (throwException)
                {
                    throw;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the host name of a device address in the background and stores it as the
        /// device's local host name.
        /// </summary>
        public void ResolveIpToHostnameInBackground(string ip)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    IDevice device = FindByIpOrResolvedIp(ip);
                    if (device == null)
                    {
                        return;
                    }
                    string hostName = Dns.GetHostEntry(ip).HostName;
                    if (!string.IsNullOrEmpty(hostName) && hostName != device.LocalHostname)
                    {
                        device.LocalHostname = hostName;
                    }
                }
                catch (Exception e)
                {
                    Logger.General().Error(ip, "can not resolve ip to host name: " + e.Message);
                }
            });
            thread.IsBackground = true;
            thread.Name = SmallBusiness.GetNameForThread("ResolveIpToHostname");
            thread.Start();
        }

        /// <summary>
        /// In cloud mode devices are named by serial number: a device without a name for report
        /// gets its serial number (or its ip when it has none).
        /// </summary>
        public void InitializeNameForReportForCloud()
        {
            foreach (IDevice device in FindAll(Query.Or(Query.NotExists(Device.Keys.NAME_FOR_REPORT), Query.EQ(Device.Keys.NAME_FOR_REPORT, string.Empty))))
            {
                string name = !string.IsNullOrEmpty(device.SerialNumber) ? device.SerialNumber : device.IpAddress;
                if (!string.IsNullOrEmpty(name))
                {
                    device.NameForReport = name;
                }
            }
        }

        #endregion

        #region supply levels

        public void CheckDrawerLevel(int level, out bool isLow, out bool isEmpty)
        {
            // -1: the device reports no level; -2: no drawer installed
            isEmpty = level == 0;
            isLow = level > 0 && level <= LowLevel;
        }

        public void CheckTonerLevel(int level, out bool isLow, out bool isEmpty, out bool tonerIsNotinstalled, out bool exists)
        {
            exists = level != -1;
            tonerIsNotinstalled = level == -2;
            isEmpty = level == 0;
            isLow = level > 0 && level <= LowLevel;
        }

        #endregion

        #region PaginatedListStrategy, SelectionBoxStrategy

        public string NameFieldProxy
        {
            get { return Config.CloudMode ? Device.Keys.SERIAL : Device.Keys.IP; }
        }

        public string SubFieldProxy
        {
            get { return Device.Keys.DESCRIPTION; }
        }

        public FieldsBuilder CreateFieldsBuilder()
        {
            return new FieldsBuilder().Include(Device.Keys.IP, Device.Keys.SERIAL, Device.Keys.DESCRIPTION, Device.Keys.TYPE, Device.Keys.MODEL, Device.Keys.LOCATION, Device.Keys.NAME_FOR_REPORT);
        }

        /// <summary>
        /// "type" keeps the devices of one device type (e.g. "Hp").
        /// </summary>
        public IMongoQuery CreateFilterQuery(Map<string, string> filters)
        {
            QueryAndCombiner combiner = new QueryAndCombiner();
            DeviceType type;
            string filterType = filters != null ? filters.GetStringValue("type") : null;
            if (!string.IsNullOrEmpty(filterType) && Enum.TryParse(filterType, true, out type))
            {
                combiner.Add(Query.EQ(Device.Keys.TYPE, type.ToString()));
            }
            return combiner.Count > 0 ? Query.And(combiner.CombinedQuery) : Query.Null;
        }

        public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields)
        {
            BsonRegularExpression pattern = new BsonRegularExpression(escapedSearchPattern, "i");
            return Query.Or(Query.Matches(Device.Keys.IP, pattern), Query.Matches(Device.Keys.SERIAL, pattern), Query.Matches(Device.Keys.DESCRIPTION, pattern),
                Query.Matches(Device.Keys.NAME_FOR_REPORT, pattern), Query.Matches(Device.Keys.LOCATION, pattern), Query.Matches(Device.Keys.MODEL, pattern));
        }

        public SortByBuilder CreateSortByBuilder()
        {
            SortByBuilder sort = new SortByBuilder();
            if (Config.CloudMode)
            {
                sort.Ascending(Device.Keys.SERIAL);
            }
            else
            {
                sort.Ascending(Device.Keys.IP + DBBson.SortSuffix, Device.Keys.IP);
            }
            return sort;
        }

        public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
        {
            var cursor = Collection().FindAs<BsonDocument>(query);
            cursor.Fields = fields;
            cursor.SetSortOrder(sort);
            cursor.SetSkip(skip);
            if (limit > 0)
            {
                cursor.SetLimit(limit);
            }
            List<ComplexListItem> list = new List<ComplexListItem>();
            foreach (BsonDocument bson in cursor)
            {
                list.Add(new ComplexListItem(bson));
            }
            return list;
        }

        public long GetMaxCount(IMongoQuery query)
        {
            return Collection().Count(query ?? Query.Exists("_id"));
        }

        #endregion

        private sealed class Device : DBBson, IDevice
        {
            internal Device(BsonDocument deviceBson) : base(deviceBson, CollectionName)
            {
            }

            public string IpAddress { get { return GetAsString(Keys.IP, string.Empty); } }

            public string ResolvedIpAddress
            {
                get { return GetAsString(Keys.RESOLVED_IP, string.Empty); }
                set { SetString(Keys.RESOLVED_IP, value); }
            }

            /// <summary>
            /// The serial number in cloud mode, where devices are known by it, else the ip address.
            /// </summary>
            public string UniqueIdentifier
            {
                get { return Config.CloudMode && !string.IsNullOrEmpty(SerialNumber) ? SerialNumber : IpAddress; }
            }

            public DeviceType Type
            {
                get { return EnumUtil.Parse<DeviceType>(GetAsString(Keys.TYPE), DeviceType.None); }
                set { SetString(Keys.TYPE, value.ToString()); }
            }

            public string Model { get { return GetAsString(Keys.MODEL, string.Empty); } set { SetString(Keys.MODEL, value); } }
            public string SerialNumber { get { return GetAsString(Keys.SERIAL, string.Empty); } set { SetString(Keys.SERIAL, value); } }
            public string Description { get { return GetAsString(Keys.DESCRIPTION, string.Empty); } set { SetString(Keys.DESCRIPTION, value); } }
            public string NameForReport { get { return GetAsString(Keys.NAME_FOR_REPORT, string.Empty); } set { SetString(Keys.NAME_FOR_REPORT, value); } }
            public string Location { get { return GetAsString(Keys.LOCATION, string.Empty); } set { SetString(Keys.LOCATION, value); } }
            public string SenderEmail { get { return GetAsString(Keys.SENDER_EMAIL, string.Empty); } set { SetString(Keys.SENDER_EMAIL, value); } }
            public string DirectoryService { get { return GetAsString(Keys.DIRECTORY_SERVICE, string.Empty); } set { SetString(Keys.DIRECTORY_SERVICE, value); } }

            public List<OID> QueueIds
            {
                get { return GetList<OID>(Keys.QUEUES, (BsonValue value) => value.IsObjectId ? new BOID(value.AsObjectId) : null); }
            }

            public DeviceConnectionType ConnectionType
            {
                get { return EnumUtil.Parse<DeviceConnectionType>(GetAsString(Keys.CONNECTION_TYPE), DeviceConnectionType.Raw); }
                set { SetString(Keys.CONNECTION_TYPE, value.ToString()); }
            }

            public int RawPort { get { return GetAsInt(Keys.RAW_PORT, 9100); } set { SetInt(Keys.RAW_PORT, value); } }
            public string IppUrl { get { return GetAsString(Keys.IPP_URL, string.Empty); } set { SetString(Keys.IPP_URL, value); } }
            public bool AnonymPrintEnabled { get { return GetAsBool(Keys.ANONYM_PRINT); } set { SetBool(Keys.ANONYM_PRINT, value); } }

            private PricesBson prices;
            public IPrices Prices { get { return prices ?? (prices = new PricesBson(this)); } }

            public bool UseQuota { get { return GetAsBool(Keys.USE_QUOTA); } set { SetBool(Keys.USE_QUOTA, value); } }

            private QuotaBson quota;
            public IQuota Quota { get { return quota ?? (quota = new QuotaBson(this)); } }

            public OID CardProfileID { get { return GetAsOID(Keys.CARD_PROFILE_ID); } set { SetOID(Keys.CARD_PROFILE_ID, value); } }
            public bool CardAssign { get { return GetAsBool(Keys.CARD_ASSIGN); } set { SetBool(Keys.CARD_ASSIGN, value); } }
            public bool CardAssignAfterLogin { get { return GetAsBool(Keys.CARD_ASSIGN_AFTER_LOGIN); } set { SetBool(Keys.CARD_ASSIGN_AFTER_LOGIN, value); } }
            public bool CardAssignPinFirst { get { return GetAsBool(Keys.CARD_ASSIGN_PIN_FIRST); } set { SetBool(Keys.CARD_ASSIGN_PIN_FIRST, value); } }
            public bool CardAssignShowCardId { get { return GetAsBool(Keys.CARD_ASSIGN_SHOW_CARD_ID); } set { SetBool(Keys.CARD_ASSIGN_SHOW_CARD_ID, value); } }

            public EbnDisplayMode EbnDisplayMode
            {
                get { return EnumUtil.Parse<EbnDisplayMode>(GetAsString(Keys.EBN_DISPLAY_MODE), EbnDisplayMode.DARK); }
                set { SetString(Keys.EBN_DISPLAY_MODE, value.ToString()); }
            }

            public int RefreshInterval { get { return GetAsInt(Keys.REFRESH_INTERVAL, 0); } set { SetInt(Keys.REFRESH_INTERVAL, value); } }
            public int SnmpPort { get { return GetAsInt(Keys.SNMP_PORT, 161); } set { SetInt(Keys.SNMP_PORT, value); } }
            public int SnmpTimeout { get { return GetAsInt(Keys.SNMP_TIMEOUT, 2000); } set { SetInt(Keys.SNMP_TIMEOUT, value); } }
            public bool ShowPrintAndKeepButton { get { return GetAsBool(Keys.SHOW_PRINT_AND_KEEP); } set { SetBool(Keys.SHOW_PRINT_AND_KEEP, value); } }
            public string SnmpCommunity { get { return GetAsString(Keys.SNMP_COMMUNITY, "public"); } set { SetString(Keys.SNMP_COMMUNITY, value); } }
            public bool QuickPrint { get { return GetAsBool(Keys.QUICK_PRINT); } set { SetBool(Keys.QUICK_PRINT, value); } }
            public bool QuickPrintNotify { get { return GetAsBool(Keys.QUICK_PRINT_NOTIFY); } set { SetBool(Keys.QUICK_PRINT_NOTIFY, value); } }
            public int QuickPrintWait { get { return GetAsInt(Keys.QUICK_PRINT_WAIT, 0); } set { SetInt(Keys.QUICK_PRINT_WAIT, value); } }
            public bool KeepJobsAfterPrintingDefault { get { return GetAsBool(Keys.KEEP_JOBS_DEFAULT); } set { SetBool(Keys.KEEP_JOBS_DEFAULT, value); } }
            public bool KeepJobsAfterPrintingUserEditable { get { return GetAsBool(Keys.KEEP_JOBS_EDITABLE); } set { SetBool(Keys.KEEP_JOBS_EDITABLE, value); } }
            public bool HideColorPrintIfNoRights { get { return GetAsBool(Keys.HIDE_COLOR_PRINT); } set { SetBool(Keys.HIDE_COLOR_PRINT, value); } }

            public IEbx EbxOrNull { get { return bson.Contains(Keys.EBX) && bson[Keys.EBX].IsBsonDocument ? new EbxBson(this) : null; } }
            public IHp HpOrNull { get { return bson.Contains(Keys.HP) && bson[Keys.HP].IsBsonDocument ? new HpBson(this) : null; } }
            public IEsf EsfOrNull { get { return bson.Contains(Keys.ESF) && bson[Keys.ESF].IsBsonDocument ? new EsfBson(this) : null; } }

            public IEbx CreateEbx() { CreateSection(Keys.EBX); return new EbxBson(this); }
            public IHp CreateHp() { CreateSection(Keys.HP); return new HpBson(this); }
            public IEsf CreateEsf() { CreateSection(Keys.ESF); return new EsfBson(this); }

            private void CreateSection(string key)
            {
                if (!bson.Contains(key) || !bson[key].IsBsonDocument)
                {
                    bson[key] = new BsonDocument();
                    UpdateElement(key, bson[key]);
                }
            }

            public DateTime Created { get { return GetAsDateTime(Keys.CREATED); } }
            public DateTime LastLogin { get { return GetAsDateTime(Keys.LAST_LOGIN); } set { SetDateTime(Keys.LAST_LOGIN, value); } }
            public DateTime LastAccounted { get { return GetAsDateTime(Keys.LAST_ACCOUNTED); } set { SetDateTime(Keys.LAST_ACCOUNTED, value); } }
            public DateTime LastLoginAttemptAt { get { return GetAsDateTime(Keys.LAST_LOGIN_ATTEMPT); } set { SetDateTime(Keys.LAST_LOGIN_ATTEMPT, value); } }
            public int FailedAttemptsCount { get { return GetAsInt(Keys.FAILED_ATTEMPTS, 0); } set { SetInt(Keys.FAILED_ATTEMPTS, value); } }

            /// <summary>
            /// Locked for the configured time after too many failed logins in a row.
            /// </summary>
            public bool IsLocked
            {
                get { return LockedRemainingTime > TimeSpan.Zero; }
            }

            public TimeSpan LockedRemainingTime
            {
                get
                {
                    if (FailedAttemptsCount < Config.WrongAuthMaxTries)
                    {
                        return TimeSpan.Zero;
                    }
                    TimeSpan remaining = LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime) - DateTime.Now;
                    return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
                }
            }

            public bool ServiceModeEnabled { get { return GetAsBool(Keys.SERVICE_MODE); } set { SetBool(Keys.SERVICE_MODE, value); } }
            public string ServiceModeMessage { get { return GetAsString(Keys.SERVICE_MODE_MESSAGE, string.Empty); } set { SetString(Keys.SERVICE_MODE_MESSAGE, value); } }
            public string LocalHostname { get { return GetAsString(Keys.LOCAL_HOSTNAME, string.Empty); } set { SetString(Keys.LOCAL_HOSTNAME, value); } }
            public string LocalIpAddress { get { return GetAsString(Keys.LOCAL_IP, string.Empty); } set { SetString(Keys.LOCAL_IP, value); } }

            public bool License
            {
                get { return new DeviceFactory().IsLicensed(Oid); }
                // The stored flag is what the licence rules grant, which may differ from the
                // requested value.
                set { SetBool(Keys.LICENSE, SetLicensed(Oid, value)); }
            }

            public bool AddQueue(IQueue queue)
            {
                if (QueueIds.Contains(queue.Oid))
                {
                    return false;
                }
                if (!bson.Contains(Keys.QUEUES) || !bson[Keys.QUEUES].IsBsonArray)
                {
                    bson[Keys.QUEUES] = new BsonArray();
                }
                bson[Keys.QUEUES].AsBsonArray.Add(queue.Oid.ToBoid());
                UpdateElement(Keys.QUEUES, bson[Keys.QUEUES]);
                return true;
            }

            public void AddQueues(List<IQueue> queues)
            {
                foreach (IQueue queue in queues)
                {
                    AddQueue(queue);
                }
            }

            public bool RemoveQueue(IQueue queue)
            {
                if (!QueueIds.Contains(queue.Oid))
                {
                    return false;
                }
                bson[Keys.QUEUES] = new BsonArray(bson[Keys.QUEUES].AsBsonArray.Where(value => !(value.IsObjectId && value.AsObjectId == queue.Oid.ToObjectId())));
                UpdateElement(Keys.QUEUES, bson[Keys.QUEUES]);
                return true;
            }

            public void RemoveQueues(List<IQueue> queues)
            {
                foreach (IQueue queue in queues)
                {
                    RemoveQueue(queue);
                }
            }

            public bool IsLicensedOrTrial()
            {
                return Installation.LicenseMode == Installation.Mode.Trial || License;
            }

            public bool IsEco { get { return GetAsBool(Keys.IS_ECO); } set { SetBool(Keys.IS_ECO, value); } }
            public bool NotifyUserAboutFailedJobs { get { return GetAsBool(Keys.NOTIFY_FAILED_JOBS); } set { SetBool(Keys.NOTIFY_FAILED_JOBS, value); } }
            public OID FallbackQueueID { get { return GetAsOID(Keys.FALLBACK_QUEUE_ID); } set { SetOID(Keys.FALLBACK_QUEUE_ID, value); } }
            public bool IsColor { get { return GetAsBool(Keys.IS_COLOR, true); } set { SetBool(Keys.IS_COLOR, value); } }
            public bool IsDuplex { get { return GetAsBool(Keys.IS_DUPLEX, true); } set { SetBool(Keys.IS_DUPLEX, value); } }
            public string AppVersion { get { return GetAsString(Keys.APP_VERSION, string.Empty); } set { SetString(Keys.APP_VERSION, value); } }
            public string CardAssignId { get { return GetAsString(Keys.CARD_ASSIGN_ID, string.Empty); } set { SetString(Keys.CARD_ASSIGN_ID, value); } }
            public DateTime CardAssignProcessStartedAt { get { return GetAsDateTime(Keys.CARD_ASSIGN_STARTED); } set { SetDateTime(Keys.CARD_ASSIGN_STARTED, value); } }
            public int WrongAuthCount { get { return GetAsInt(Keys.WRONG_AUTH_COUNT, 0); } set { SetInt(Keys.WRONG_AUTH_COUNT, value); } }
            public DateTime WrongAuthTime { get { return GetAsDateTime(Keys.WRONG_AUTH_TIME); } set { SetDateTime(Keys.WRONG_AUTH_TIME, value); } }
            public bool SupportStaple { get { return GetAsBool(Keys.SUPPORT_STAPLE); } set { SetBool(Keys.SUPPORT_STAPLE, value); } }
            public bool IsInstantPrintAllowed { get { return GetAsBool(Keys.INSTANT_PRINT_ALLOWED); } set { SetBool(Keys.INSTANT_PRINT_ALLOWED, value); } }
            public string EwbMode { get { return GetAsString(Keys.EWB_MODE, string.Empty); } set { SetString(Keys.EWB_MODE, value); } }
            public string EwbResolution { get { return GetAsString(Keys.EWB_RESOLUTION, string.Empty); } set { SetString(Keys.EWB_RESOLUTION, value); } }

            public DeviceStatus DeviceHealthStatus
            {
                get { return EnumUtil.Parse<DeviceStatus>(GetAsString(Keys.HEALTH_STATUS), DeviceStatus.Ok); }
                set { SetString(Keys.HEALTH_STATUS, value.ToString()); }
            }

            public DateTime LastOnline { get { return GetAsDateTime(Keys.LAST_ONLINE); } set { SetDateTime(Keys.LAST_ONLINE, value); } }
            public long Uptime { get { return GetAsLong(Keys.UPTIME, 0); } set { SetLong(Keys.UPTIME, value); } }
            public int TonerYellow { get { return GetAsInt(Keys.TONER_YELLOW, -1); } set { SetInt(Keys.TONER_YELLOW, value); } }
            public int TonerMagenta { get { return GetAsInt(Keys.TONER_MAGENTA, -1); } set { SetInt(Keys.TONER_MAGENTA, value); } }
            public int TonerCyan { get { return GetAsInt(Keys.TONER_CYAN, -1); } set { SetInt(Keys.TONER_CYAN, value); } }
            public int TonerBlack { get { return GetAsInt(Keys.TONER_BLACK, -1); } set { SetInt(Keys.TONER_BLACK, value); } }
            public int TonerErasableBlue { get { return GetAsInt(Keys.TONER_ERASABLE_BLUE, -1); } set { SetInt(Keys.TONER_ERASABLE_BLUE, value); } }
            public int TonerEsfImagingUnit { get { return GetAsInt(Keys.TONER_IMAGING_UNIT, -1); } set { SetInt(Keys.TONER_IMAGING_UNIT, value); } }
            public int TonerEsfMaintenanceKit { get { return GetAsInt(Keys.TONER_MAINTENANCE_KIT, -1); } set { SetInt(Keys.TONER_MAINTENANCE_KIT, value); } }

            public List<IDrawer> Drawers
            {
                get { return GetList<IDrawer>(Keys.DRAWERS, (int i) => new DrawerBson(this, i)); }
            }

            /// <summary>
            /// Sets level and paper format of a drawer, adding the drawer when it is not yet known.
            /// </summary>
            public void SetDrawer(int number, int level, PaperFormat paperFormat)
            {
                if (!bson.Contains(Keys.DRAWERS) || !bson[Keys.DRAWERS].IsBsonArray)
                {
                    bson[Keys.DRAWERS] = new BsonArray();
                }
                BsonArray drawers = bson[Keys.DRAWERS].AsBsonArray;
                BsonDocument drawer = drawers.Where(value => value.IsBsonDocument && value.AsBsonDocument.GetValue(DrawerBson.Keys.NUMBER, -1).ToInt32() == number)
                    .Select(value => value.AsBsonDocument).FirstOrDefault();
                if (drawer == null)
                {
                    drawer = new BsonDocument(DrawerBson.Keys.NUMBER, number);
                    drawers.Add(drawer);
                }
                drawer[DrawerBson.Keys.LEVEL] = level;
                drawer[DrawerBson.Keys.PAPER_FORMAT] = paperFormat.ToString();
                UpdateElement(Keys.DRAWERS, drawers);
            }

            public void RemoveAllDrawers()
            {
                bson[Keys.DRAWERS] = new BsonArray();
                UpdateElement(Keys.DRAWERS, bson[Keys.DRAWERS]);
            }

            public bool HasSuspendedJobs { get { return GetAsBool(Keys.HAS_SUSPENDED_JOBS); } set { SetBool(Keys.HAS_SUSPENDED_JOBS, value); } }
            public string EsfDeviceStatusMessage { get { return GetAsString(Keys.ESF_STATUS_MESSAGE, string.Empty); } set { SetString(Keys.ESF_STATUS_MESSAGE, value); } }
            public string EsfDeviceSubsystem { get { return GetAsString(Keys.ESF_SUBSYSTEM, string.Empty); } set { SetString(Keys.ESF_SUBSYSTEM, value); } }

            /// <summary>
            /// Online while its last health report is not older than three refresh periods
            /// (at least five minutes).
            /// </summary>
            public bool IsOnline
            {
                get
                {
                    DateTime lastOnline = LastOnline;
                    if (lastOnline == DateTime.MinValue)
                    {
                        return false;
                    }
                    double minutes = Math.Max(5, 3 * RefreshInterval / 60.0);
                    return DateTime.Now - lastOnline <= TimeSpan.FromMinutes(minutes);
                }
            }

            public string OdcaError { get { return GetAsString(Keys.ODCA_ERROR, string.Empty); } set { SetString(Keys.ODCA_ERROR, value); } }

            // IPrintSettings
            public bool ForceDuplex { get { return GetAsBool(Keys.FORCE_DUPLEX); } set { SetBool(Keys.FORCE_DUPLEX, value); } }
            public bool DefaultDuplex { get { return GetAsBool(Keys.DEFAULT_DUPLEX); } set { SetBool(Keys.DEFAULT_DUPLEX, value); } }
            public bool DefaultSimplex { get { return GetAsBool(Keys.DEFAULT_SIMPLEX); } set { SetBool(Keys.DEFAULT_SIMPLEX, value); } }
            public bool ForceMono { get { return GetAsBool(Keys.FORCE_MONO); } set { SetBool(Keys.FORCE_MONO, value); } }
            public bool DefaultMono { get { return GetAsBool(Keys.DEFAULT_MONO); } set { SetBool(Keys.DEFAULT_MONO, value); } }
            public bool ForceErasableBlue { get { return GetAsBool(Keys.FORCE_ERASABLE_BLUE); } set { SetBool(Keys.FORCE_ERASABLE_BLUE, value); } }
            public bool DoNotPrintIfLowPaper { get { return GetAsBool(Keys.DO_NOT_PRINT_IF_LOW_PAPER); } set { SetBool(Keys.DO_NOT_PRINT_IF_LOW_PAPER, value); } }

            private sealed class PricesBson : NestedBson.Prices
            {
                public PricesBson(Device parent) : base(parent, Keys.PRICES) { }
            }

            private sealed class QuotaBson : NestedBson.Quota
            {
                public QuotaBson(Device parent) : base(parent, Keys.QUOTA) { }
            }

            private sealed class DrawerBson : DBNestedInArrayBson, IDrawer
            {
                public DrawerBson(Device parent, int position) : base(parent, Device.Keys.DRAWERS, position) { }

                public int Number { get { return GetAsInt(Keys.NUMBER, 0); } set { SetInt(Keys.NUMBER, value); } }
                public int Level { get { return GetAsInt(Keys.LEVEL, -1); } set { SetInt(Keys.LEVEL, value); } }

                public PaperFormat PaperFormat
                {
                    get { return EnumUtil.Parse<PaperFormat>(GetAsString(Keys.PAPER_FORMAT), PaperFormat.Unknown); }
                    set { SetString(Keys.PAPER_FORMAT, value.ToString()); }
                }

                internal new struct Keys
                {
                    internal const string NUMBER = "number";
                    internal const string LEVEL = "level";
                    internal const string PAPER_FORMAT = "paper_format";
                }
            }

            private sealed class EbxBson : DBNestedBson, IEbx
            {
                public EbxBson(Device parent) : base(parent, Device.Keys.EBX) { }

                public int Port { get { return GetAsInt("port", 0); } set { SetInt("port", value); } }
                public int PortSsl { get { return GetAsInt("port_ssl", 0); } set { SetInt("port_ssl", value); } }
                public bool Ssl { get { return GetAsBool("ssl"); } set { SetBool("ssl", value); } }
                public bool SslEwb { get { return GetAsBool("ssl_ewb"); } set { SetBool("ssl_ewb", value); } }
                public bool SslEwbSpecified { get { return GetAsBool("ssl_ewb_specified"); } set { SetBool("ssl_ewb_specified", value); } }
                public string AdminName { get { return GetAsString("admin_name", string.Empty); } set { SetString("admin_name", value); } }

                public string AdminPass
                {
                    // Stored encrypted, like the other stored passwords.
                    get { return new Crypter().Decrypt(GetAsString("admin_pass", string.Empty)); }
                    set { SetString("admin_pass", new Crypter().Encrypt(value ?? string.Empty)); }
                }

                public LogDataPrivacy LogDataPrivacySetting
                {
                    get { return EnumUtil.Parse<LogDataPrivacy>(GetAsString("log_data_privacy"), LogDataPrivacy.Store); }
                    set { SetString("log_data_privacy", value.ToString()); }
                }

                public int LastAccountedWorkflowId { get { return GetAsInt("last_accounted_workflow_id", 0); } set { SetInt("last_accounted_workflow_id", value); } }
            }

            private sealed class EsfBson : DBNestedBson, IEsf
            {
                public EsfBson(Device parent) : base(parent, Device.Keys.ESF) { }

                public bool GuestLoginEnabled { get { return GetAsBool("guest_login_enabled"); } set { SetBool("guest_login_enabled", value); } }
                public bool ShowGuestScreenFirst { get { return GetAsBool("show_guest_screen_first"); } set { SetBool("show_guest_screen_first", value); } }
                public OID GuestUser { get { return GetAsOID("guest_user"); } set { SetOID("guest_user", value); } }
                public string GuestButtonText { get { return GetAsString("guest_button_text", string.Empty); } set { SetString("guest_button_text", value); } }
                public bool SkipEmptyJoblist { get { return GetAsBool("skip_empty_joblist"); } set { SetBool("skip_empty_joblist", value); } }
                public string SupportedPrintMediaSizes { get { return GetAsString("supported_print_media_sizes", string.Empty); } set { SetString("supported_print_media_sizes", value); } }
            }

            private sealed class HpBson : DBNestedBson, IHp
            {
                private readonly Device device;

                public HpBson(Device parent) : base(parent, Device.Keys.HP)
                {
                    device = parent;
                }

                public bool IsConfigured { get { return GetAsBool("is_configured"); } set { SetBool("is_configured", value); } }
                public string AuthenticationGuid { get { return GetAsString("authentication_guid", string.Empty); } set { SetString("authentication_guid", value); } }
                public string AuthorizationGuid { get { return GetAsString("authorization_guid", string.Empty); } set { SetString("authorization_guid", value); } }
                public string QuotaGuid { get { return GetAsString("quota_guid", string.Empty); } set { SetString("quota_guid", value); } }
                public string StatisticsGuid { get { return GetAsString("statistics_guid", string.Empty); } set { SetString("statistics_guid", value); } }
                public string UIContextIdNoRefresh { get { return GetAsString("ui_context_id_no_refresh", string.Empty); } set { SetString("ui_context_id_no_refresh", value); } }
                public string UIContextIdRefreshed { get { return GetAsString("ui_context_id_refreshed", string.Empty); } set { SetString("ui_context_id_refreshed", value); } }
                public string AuthenticationContextIdNoRefresh { get { return GetAsString("authentication_context_id_no_refresh", string.Empty); } set { SetString("authentication_context_id_no_refresh", value); } }
                public string AuthenticationContextIdRefreshed { get { return GetAsString("authentication_context_id_refreshed", string.Empty); } set { SetString("authentication_context_id_refreshed", value); } }

                public string AdminPass
                {
                    get { return new Crypter().Decrypt(GetAsString("admin_pass", string.Empty)); }
                    set { SetString("admin_pass", new Crypter().Encrypt(value ?? string.Empty)); }
                }

                public string TopLevelButtonPrintId { get { return GetAsString("top_level_button_print_id", string.Empty); } set { SetString("top_level_button_print_id", value); } }
                public string TopLevelButtonCopyId { get { return GetAsString("top_level_button_copy_id", string.Empty); } set { SetString("top_level_button_copy_id", value); } }
                public string TopLevelButtonScanId { get { return GetAsString("top_level_button_scan_id", string.Empty); } set { SetString("top_level_button_scan_id", value); } }

                public HpPage LastPage
                {
                    get { return EnumUtil.Parse<HpPage>(GetAsString("last_page"), HpPage.UNKNOWN); }
                    set { SetString("last_page", value.ToString()); }
                }

                public DateTime LastPageUpdate { get { return GetAsDateTime("last_page_update"); } set { SetDateTime("last_page_update", value); } }

                public List<IHpPermission> Permissions
                {
                    get { return GetList<IHpPermission>(Device.Keys.HP_PERMISSIONS, (int i) => new HpPermissionBson(this, i)); }
                }

                public string ScanBasicOptionsProfile { get { return GetAsString("scan_basic_options_profile", string.Empty); } set { SetString("scan_basic_options_profile", value); } }
                public string ScanDefaultBasicOptions { get { return GetAsString("scan_default_basic_options", string.Empty); } set { SetString("scan_default_basic_options", value); } }
                public string CopyBasicOptionsProfile { get { return GetAsString("copy_basic_options_profile", string.Empty); } set { SetString("copy_basic_options_profile", value); } }
                public string CopyDefaultBasicOptions { get { return GetAsString("copy_default_basic_options", string.Empty); } set { SetString("copy_default_basic_options", value); } }
                public OID SmartOneOID { get { return GetAsOID("smart_one_id"); } set { SetOID("smart_one_id", value); } }
                public OID PriceTableID { get { return GetAsOID("price_table_id"); } set { SetOID("price_table_id", value); } }
                public int OverrunPages { get { return GetAsInt("overrun_pages", 0); } set { SetInt("overrun_pages", value); } }
                public int OverrunBalance { get { return GetAsInt("overrun_balance", 0); } set { SetInt("overrun_balance", value); } }
                public bool ShowWelcomeScreen { get { return GetAsBool("show_welcome_screen"); } set { SetBool("show_welcome_screen", value); } }

                public EHpPanelLoginType LoginType
                {
                    get { return EnumUtil.Parse<EHpPanelLoginType>(GetAsString("login_type"), EHpPanelLoginType.Embedded); }
                    set { SetString("login_type", value.ToString()); }
                }

                public bool LoginNamePredictionEnabled { get { return GetAsBool("login_name_prediction"); } set { SetBool("login_name_prediction", value); } }
                public bool LoginMethodUsernamePassword { get { return GetAsBool("login_method_username_password", true); } set { SetBool("login_method_username_password", value); } }
                public bool LoginMethodPin { get { return GetAsBool("login_method_pin"); } set { SetBool("login_method_pin", value); } }
                public bool LoginMethodCard { get { return GetAsBool("login_method_card"); } set { SetBool("login_method_card", value); } }
                public bool LoginCardPinConfirmation { get { return GetAsBool("login_card_pin_confirmation"); } set { SetBool("login_card_pin_confirmation", value); } }

                public EHpPanelLoginMethod LoginMethodPrio
                {
                    get { return EnumUtil.Parse<EHpPanelLoginMethod>(GetAsString("login_method_prio"), EHpPanelLoginMethod.UsernamePassword); }
                    set { SetString("login_method_prio", value.ToString()); }
                }

                public EHpPanelCardAssignmentConfirmMethod CardSelfAssignmentConfirmMethodPrio
                {
                    get { return EnumUtil.Parse<EHpPanelCardAssignmentConfirmMethod>(GetAsString("card_self_assignment_confirm_method_prio"), EHpPanelCardAssignmentConfirmMethod.UsernamePassword); }
                    set { SetString("card_self_assignment_confirm_method_prio", value.ToString()); }
                }

                /// <summary>
                /// Adds a device permission (the HP access-control entry) unless its guid is known.
                /// </summary>
                public void AddPermission(string guid, string name, string localizedName)
                {
                    if (Permissions.Any(permission => permission.Guid == guid))
                    {
                        return;
                    }
                    if (!bson.Contains(Device.Keys.HP_PERMISSIONS) || !bson[Device.Keys.HP_PERMISSIONS].IsBsonArray)
                    {
                        bson[Device.Keys.HP_PERMISSIONS] = new BsonArray();
                    }
                    BsonDocument permission = new BsonDocument
                    {
                        { "guid", guid ?? string.Empty },
                        { "name", name ?? string.Empty },
                        { "localized_name", localizedName ?? string.Empty },
                    };
                    bson[Device.Keys.HP_PERMISSIONS].AsBsonArray.Add(permission);
                    UpdateElement(Device.Keys.HP_PERMISSIONS, bson[Device.Keys.HP_PERMISSIONS]);
                }

                public void RemoveAllPermissions()
                {
                    bson[Device.Keys.HP_PERMISSIONS] = new BsonArray();
                    UpdateElement(Device.Keys.HP_PERMISSIONS, bson[Device.Keys.HP_PERMISSIONS]);
                }

                public bool LogoutStarted { get { return GetAsBool("logout_started"); } set { SetBool("logout_started", value); } }
                public bool PrintOverHttps { get { return GetAsBool("print_over_https"); } set { SetBool("print_over_https", value); } }

                private sealed class HpPermissionBson : DBNestedInArrayBson, IHpPermission
                {
                    public HpPermissionBson(HpBson parent, int position) : base(parent, Device.Keys.HP_PERMISSIONS, position) { }

                    public string Guid { get { return GetAsString("guid", string.Empty); } set { SetString("guid", value); } }
                    public string Name { get { return GetAsString("name", string.Empty); } set { SetString("name", value); } }
                }
            }

            internal struct Keys
            {
                internal const string IP = "ip";
                internal const string RESOLVED_IP = "resolved_ip";
                internal const string TYPE = "type";
                internal const string MODEL = "model";
                internal const string SERIAL = "serial";
                internal const string DESCRIPTION = "description";
                internal const string NAME_FOR_REPORT = "name_for_report";
                internal const string LOCATION = "location";
                internal const string SENDER_EMAIL = "sender_email";
                internal const string DIRECTORY_SERVICE = "directory_service";
                internal const string QUEUES = "queues";
                internal const string CONNECTION_TYPE = "connection_type";
                internal const string RAW_PORT = "raw_port";
                internal const string IPP_URL = "ipp_url";
                internal const string ANONYM_PRINT = "anonym_print";
                internal const string PRICES = "prices";
                internal const string USE_QUOTA = "use_quota";
                internal const string QUOTA = "quota";
                internal const string CARD_PROFILE_ID = "card_profile_id";
                internal const string CARD_ASSIGN = "card_assign";
                internal const string CARD_ASSIGN_AFTER_LOGIN = "card_assign_after_login";
                internal const string CARD_ASSIGN_PIN_FIRST = "card_assign_pin_first";
                internal const string CARD_ASSIGN_SHOW_CARD_ID = "card_assign_show_card_id";
                internal const string EBN_DISPLAY_MODE = "ebn_display_mode";
                internal const string REFRESH_INTERVAL = "refresh_interval";
                internal const string SNMP_PORT = "snmp_port";
                internal const string SNMP_TIMEOUT = "snmp_timeout";
                internal const string SNMP_COMMUNITY = "snmp_community";
                internal const string SHOW_PRINT_AND_KEEP = "show_print_and_keep_button";
                internal const string QUICK_PRINT = "quick_print";
                internal const string QUICK_PRINT_NOTIFY = "quick_print_notify";
                internal const string QUICK_PRINT_WAIT = "quick_print_wait";
                internal const string KEEP_JOBS_DEFAULT = "keep_jobs_after_printing_default";
                internal const string KEEP_JOBS_EDITABLE = "keep_jobs_after_printing_user_editable";
                internal const string HIDE_COLOR_PRINT = "hide_color_print_if_no_rights";
                internal const string EBX = "ebx";
                internal const string HP = "hp";
                internal const string HP_PERMISSIONS = "permissions";
                internal const string ESF = "esf";
                internal const string CREATED = "created";
                internal const string LAST_LOGIN = "last_login";
                internal const string LAST_ACCOUNTED = "last_accounted";
                internal const string LAST_LOGIN_ATTEMPT = "last_login_attempt_at";
                internal const string FAILED_ATTEMPTS = "failed_attempts_count";
                internal const string SERVICE_MODE = "service_mode_enabled";
                internal const string SERVICE_MODE_MESSAGE = "service_mode_message";
                internal const string LOCAL_HOSTNAME = "local_hostname";
                internal const string LOCAL_IP = "local_ip";
                internal const string LICENSE = "license";
                internal const string IS_ECO = "is_eco";
                internal const string NOTIFY_FAILED_JOBS = "notify_user_about_failed_jobs";
                internal const string FALLBACK_QUEUE_ID = "fallback_queue_id";
                internal const string IS_COLOR = "is_color";
                internal const string IS_DUPLEX = "is_duplex";
                internal const string APP_VERSION = "app_version";
                internal const string CARD_ASSIGN_ID = "card_assign_id";
                internal const string CARD_ASSIGN_STARTED = "card_assign_process_started_at";
                internal const string WRONG_AUTH_COUNT = "wrong_auth_count";
                internal const string WRONG_AUTH_TIME = "wrong_auth_time";
                internal const string SUPPORT_STAPLE = "support_staple";
                internal const string INSTANT_PRINT_ALLOWED = "instant_print_allowed";
                internal const string EWB_MODE = "ewb_mode";
                internal const string EWB_RESOLUTION = "ewb_resolution";
                internal const string HEALTH_STATUS = "device_health_status";
                internal const string LAST_ONLINE = "last_online";
                internal const string UPTIME = "uptime";
                internal const string TONER_YELLOW = "toner_yellow";
                internal const string TONER_MAGENTA = "toner_magenta";
                internal const string TONER_CYAN = "toner_cyan";
                internal const string TONER_BLACK = "toner_black";
                internal const string TONER_ERASABLE_BLUE = "toner_erasable_blue";
                internal const string TONER_IMAGING_UNIT = "toner_esf_imaging_unit";
                internal const string TONER_MAINTENANCE_KIT = "toner_esf_maintenance_kit";
                internal const string DRAWERS = "drawers";
                internal const string HAS_SUSPENDED_JOBS = "has_suspended_jobs";
                internal const string ESF_STATUS_MESSAGE = "esf_device_status_message";
                internal const string ESF_SUBSYSTEM = "esf_device_subsystem";
                internal const string ODCA_ERROR = "odca_error";
                internal const string FORCE_DUPLEX = "force_duplex";
                internal const string DEFAULT_DUPLEX = "default_duplex";
                internal const string DEFAULT_SIMPLEX = "default_simplex";
                internal const string FORCE_MONO = "force_mono";
                internal const string DEFAULT_MONO = "default_mono";
                internal const string FORCE_ERASABLE_BLUE = "force_erasable_blue";
                internal const string DO_NOT_PRINT_IF_LOW_PAPER = "do_not_print_if_low_paper";

                /// <summary>
                /// The state of one device that a copy does not take over.
                /// </summary>
                internal static readonly string[] State = { LAST_LOGIN, LAST_ACCOUNTED, LAST_LOGIN_ATTEMPT, FAILED_ATTEMPTS, LICENSE, CARD_ASSIGN_ID, CARD_ASSIGN_STARTED,
                    WRONG_AUTH_COUNT, WRONG_AUTH_TIME, HEALTH_STATUS, LAST_ONLINE, UPTIME, HAS_SUSPENDED_JOBS, ESF_STATUS_MESSAGE, ODCA_ERROR, LOCAL_HOSTNAME, LOCAL_IP, APP_VERSION };
            }
        }
    }
}
