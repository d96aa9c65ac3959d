using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HpDeviceStandIn;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.HpJob;
using quaravan.Core.DB.EbxSession;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.Stat;
using quaravan.Core.DB.PriceTable;
using quaravan.Hp.EventHandler;

using quaravan.ToolBox.Misc;
using Xunit;

namespace Hp.Tests
{
    /// <summary>The settings store the tests register in place of the database one.</summary>
    internal sealed class TestConfigFactory : IConfigFactory
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessHost = false,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) ? (TDataType)value : defaultValue;
        }

        public bool SetValue<TDataType>(string key, TDataType value,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Values[key] = value;
            return false;
        }

        public bool UnsetValue(string key,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Values.Remove(key);
            return false;
        }
    }

    internal sealed class TestOid : OID
    {
        private readonly string value;
        public TestOid(string value) { this.value = value; }
        public bool IsNull { get { return value == null; } }
        public byte[] ToByteArray() { return System.Text.Encoding.ASCII.GetBytes(value ?? ""); }
        public bool Equals(OID other) { return other is TestOid && ((TestOid)other).value == value; }
        public override bool Equals(object obj) { return Equals(obj as OID); }
        public override int GetHashCode() { return (value ?? "").GetHashCode(); }
        public override string ToString() { return value; }
    }

    internal sealed class TestHpPermission : IHpPermission
    {
        public string Guid { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The HP settings of the device record, as the database keeps them.</summary>
    internal sealed class TestHp : IHp
    {
        private readonly List<IHpPermission> permissions = new List<IHpPermission>();
        public bool IsConfigured { get; set; }
        public string AuthenticationGuid { get; set; }
        public string AuthorizationGuid { get; set; }
        public string QuotaGuid { get; set; }
        public string StatisticsGuid { get; set; }
        public string UIContextIdNoRefresh { get; set; }
        public string UIContextIdRefreshed { get; set; }
        public string AuthenticationContextIdNoRefresh { get; set; }
        public string AuthenticationContextIdRefreshed { get; set; }
        public string AdminPass { get; set; }
        public string TopLevelButtonPrintId { get; set; }
        public string TopLevelButtonCopyId { get; set; }
        public string TopLevelButtonScanId { get; set; }
        public HpPage LastPage { get; set; }
        public DateTime LastPageUpdate { get; set; }
        public List<IHpPermission> Permissions { get { return permissions; } }
        public string ScanBasicOptionsProfile { get; set; }
        public string ScanDefaultBasicOptions { get; set; }
        public string CopyBasicOptionsProfile { get; set; }
        public string CopyDefaultBasicOptions { get; set; }
        public OID SmartOneOID { get; set; }
        public OID PriceTableID { get; set; }
        public int OverrunPages { get; set; }
        public int OverrunBalance { get; set; }
        public bool ShowWelcomeScreen { get; set; }
        public EHpPanelLoginType LoginType { get; set; }
        public bool LoginNamePredictionEnabled { get; set; }
        public bool LoginMethodUsernamePassword { get; set; }
        public bool LoginMethodPin { get; set; }
        public bool LoginMethodCard { get; set; }
        public bool LoginCardPinConfirmation { get; set; }
        public EHpPanelLoginMethod LoginMethodPrio { get; set; }
        public EHpPanelCardAssignmentConfirmMethod CardSelfAssignmentConfirmMethodPrio { get; set; }
        public void AddPermission(string guid, string name, string localizedName) { permissions.Add(new TestHpPermission { Guid = guid, Name = name }); }
        public void RemoveAllPermissions() { permissions.Clear(); }
        public bool LogoutStarted { get; set; }
        public bool PrintOverHttps { get; set; }
    }

    /// <summary>
    /// One HP device stand-in on loopback, the agents of 003 hosted by HpService as the DataManager
    /// starts them, and the product's database seen through fakes of its factories: one device
    /// record (the stand-in's address, HP settings, trial), one user (PIN 4711, balance 12.34),
    /// the HP session the panel sign-in created (or none), one price table, and the records booked.
    /// </summary>
    public sealed class HpFixture : IDisposable
    {
        public const string Ip = "127.0.0.1";
        /// <summary>The PIN of the one user.</summary>
        public const string Pin = "4711";
        /// <summary>The card number of the one user.</summary>
        public const string Card = "80375261";
        public readonly HpDevice Device;
        public readonly DeviceDriver Driver;
        internal readonly TestHp Hp = new TestHp { AdminPass = "admin", LoginType = EHpPanelLoginType.Embedded, OverrunPages = 0, OverrunBalance = 0 };
        internal readonly Fake<IDevice> DeviceRecord = new Fake<IDevice>();
        internal readonly Fake<IUser> User = new Fake<IUser>();
        internal readonly Fake<IEbxSession> Session = new Fake<IEbxSession>();
        internal readonly Fake<IPriceTable> PriceTable = new Fake<IPriceTable>();
        /// <summary>The HP session the sign-in left on the device, or null.</summary>
        internal IEbxSession OkSession;
        /// <summary>Permission keys the user is granted on the device.</summary>
        internal readonly HashSet<string> GrantedKeys = new HashSet<string>();
        internal readonly List<Tuple<RecordData, RecordType>> Records = new List<Tuple<RecordData, RecordType>>();
        /// <summary>The HP jobs of the session, by the device's job id.</summary>
        internal readonly Dictionary<string, IHpJob> HpJobs = new Dictionary<string, IHpJob>();
        /// <summary>The amounts charged to the session's balance, with the job type.</summary>
        internal readonly List<Tuple<int, HpJobType>> Charges = new List<Tuple<int, HpJobType>>();
        /// <summary>What the removal of the device deleted from the database, in order.</summary>
        internal readonly List<string> Deleted = new List<string>();
        /// <summary>HP sessions deleted so far.</summary>
        internal int DeletedSessions;
        private bool installed;

        public HpFixture()
        {
            DataBase.RegisterConfigFactory(new TestConfigFactory());
            Config.IpAddress = Ip;
            Config.HpServicePort = HpDevice.FreePort();
            Config.HpOxpPort = HpDevice.FreePort();
            Config.HpUsePing = false;
            Config.HpConnectionTimeout = 10;
            Config.HpResponseTimeout = 20;
            // The stand-in keeps no job records to drop: the sign-out does not wait for it.
            Config.HpStopJobTimeout = 0;
            // The stand-in's IPP certificate is self-signed: it stands for a device certificate this machine trusts.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;

            OID deviceOid = new TestOid("device-1");
            OID userOid = new TestOid("user-1");
            DeviceRecord.Set("Oid", deviceOid).Set("IpAddress", Ip).Set("HpOrNull", Hp).Set("IsColor", true).Set("UniqueIdentifier", Ip)
                .On("IsLicensedOrTrial", a => true);
            var login = new Fake<ILogin>().Set("DomainId", new TestOid("domain-1")).Set("Type", LoginType.Internal);
            var balance = new Fake<IBalance>().Set("Value", 1234).Set("Limit", 0);
            var projects = new Fake<IProjectSettings>();
            var ewb = new Fake<IUserEwbSettings>();
            User.Set("Oid", userOid).Set("Name", "alice").Set("Fullname", "Alice Example").Set("Language", Languages.English)
                .Set("AccountingType", UserAccType.Balance).Set("ReducingBalanceType", ReduceBalanceType.None).Set("Login", login.Object).Set("Balance", balance.Object).Set("IsActivated", true).Set("ProjectSettings", projects.Object).Set("Ewb", ewb.Object).Set("Quota", new Fake<IQuota>().Object);
            Session.Set("Oid", new TestOid("session-1")).Set("UserId", userOid).Set("DeviceId", deviceOid).Set("Status", EbxSessionStatus.OK)
                .Set("HpSession", new Fake<IHpSession>().Object).Set("BudgetTotal", 1234);
            PriceTable.Set("PrintA4", 10).Set("PrintA4Color", 40).Set("PrintA3", 20).Set("PrintA3Color", 80)
                .Set("CopyA4", 12).Set("CopyA4Color", 45).Set("CopyA3", 24).Set("CopyA3Color", 90).Set("Scan4Mail", 3).Set("Scan4Net", 2);

            var devices = new Fake<IDeviceFactory>()
                .On("FindByOID", a => deviceOid.Equals(a[0]) ? DeviceRecord.Object : null)
                .On("FindByIpOrResolvedIp", a => (string)a[0] == Ip ? DeviceRecord.Object : null)
                .On("Delete", a => { Deleted.Add("device"); return 1L; });
            var users = new Fake<IUserFactory>()
                .On("FindByOID", a => userOid.Equals(a[0]) ? User.Object : null)
                .On("FindByNameOrAlias", a => (string)a[0] == "alice" ? User.Object : null)
                .On("FindByPin", a => (string)a[0] == Pin ? User.Object : null)
                .On("FindByCardNumber", a => (string)a[0] == Card ? User.Object : null);
            var sessions = new Fake<IEbxSessionFactory>()
                .On("FindHpOkSession", a => OkSession)
                .On("GetSessionsForUser", a => OkSession == null ? new List<IEbxSession>() : new List<IEbxSession> { OkSession })
                .On("CreateHpSingletonSession", a => OkSession = Session.Object)
                .On("FindSessionById", a => OkSession)
                .On("FindSession", a => (EbxSessionStatus)a[1] == EbxSessionStatus.OK ? OkSession : null)
                .On("Refresh", a => a[0])
                .On("GetSessionsForDevice", a => OkSession == null ? new List<IEbxSession>() : new List<IEbxSession> { OkSession })
                .On("Delete", a => { Deleted.Add("session " + a[0]); return 1L; })
                .On("ReduceBudgetAndBalance", a => { lock (Charges) Charges.Add(Tuple.Create((int)a[3], (HpJobType)a[4])); return null; })
                .On("DeleteHpSession", a => { if (a[0] == OkSession) OkSession = null; DeletedSessions++; return null; });
            var permissions = new Fake<IPermissionFactory>()
                .On("HasGroup", a => false)
                .On("DeleteAllForHp", a => { Deleted.Add("permissions"); return 0L; })
                .On("CheckUserHpPermission", a => GrantedKeys.Contains((string)a[3]) ? PermissionCheckerResult.OK : PermissionCheckerResult.NoUserPerm);
            var records = new Fake<IRecordFactory>()
                .On("Create", a => { lock (Records) Records.Add(Tuple.Create((RecordData)a[1], (RecordType)a[2])); return new Fake<IRecord>().Object; });
            var hpJobs = new Fake<IHpJobFactory>()
                .On("CreateCopy", a => NewHpJob((string)a[1], HpJobType.COPY))
                .On("CreateScan4Mail", a => NewHpJob((string)a[1], HpJobType.SCAN_4_MAIL))
                .On("CreateScan4Net", a => NewHpJob((string)a[1], HpJobType.SCAN_4_NET))
                .On("GetHpJobByHpGuid", a => { IHpJob job; lock (HpJobs) HpJobs.TryGetValue((string)a[1], out job); return job; })
                .On("FindBySession", a => { lock (HpJobs) return HpJobs.Values.ToList(); })
                .On("GetNotCancelledJobs", a => { lock (HpJobs) return HpJobs.Values.Where(j => j.Status != HpJobStatus.Cancelled).ToList(); })
                .On("RemoveHpJob", a => { lock (HpJobs) return HpJobs.Remove(HpJobs.First(j => j.Value == a[0]).Key); })
                .On("RemoveAllHpJobs", a => { lock (HpJobs) HpJobs.Clear(); return 0L; });
            var priceTables = new Fake<IPriceTableFactory>().On("GetForDeviceOrDefault", a => PriceTable.Object);
            DataBase.RegisterFactories(null, new Fake<IActivityFactory>().Object, new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]).Object, null, null, null,
                new Fake<IDepartmentFactory>().Object, devices.Object, new Fake<IDomainFactory>().On("GetAll", a => new List<IDomain>()).Object, sessions.Object, null,
                new Fake<IEventLogFactory>().Object, new Fake<IJobFactory>().Object, null, null, null, permissions.Object, null, null,
                records.Object, null, null, null, null, users.Object, null, new Fake<INotificationFactory>().Object, null, null, new Fake<ISmartOneFactory>().Object, null,
                new Fake<IStatFactory>().Object, priceTables.Object, null, null, null, null, null, hpJobs.Object, null);

            Device = new HpDevice(Ip, Config.HpOxpPort, HpDevice.FreePort(), HpDevice.FreePort());
            Device.Start();
            HpService.GetInstance().Start();
            WarmUp();
            Driver = new DeviceDriver(Device);
        }

        internal IHpJob NewHpJob(string hpGuid, HpJobType type)
        {
            IHpJob job = new Fake<IHpJob>().Set("HpGuid", hpGuid).Set("Type", type).Object;
            lock (HpJobs) HpJobs[hpGuid] = job;
            return job;
        }

        /// <summary>
        /// Under Mono the first HTTP request of a process that hosts many WCF endpoints waits for
        /// seconds (tens of seconds under the test host) before it is sent; later ones do not. The
        /// device's discovery document is fetched once here with a long timeout, so the product's
        /// own calls (30 s timeout) start after that wait.
        /// </summary>
        private void WarmUp()
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://" + Ip + ":" + Device.DiscoveryPort + OXPd.Helpers.DiscoveryTreeTranslator.DiscoveryPath);
            request.Timeout = 120000;
            using (request.GetResponse()) { }
        }

        /// <summary>001's auto-configuration of the device, once for the tests that need the agents registered.</summary>
        public void Install(bool again = false)
        {
            lock (this)
            {
                if (installed && !again) return;
                new quaravan.Core.Hp.HpConnector(DeviceRecord.Object).Install();
                // The quota agent is registered apart, when quota is switched on for the device.
                new quaravan.Core.Hp.HpConnector(DeviceRecord.Object).QuotaRegisterAgent();
                installed = true;
            }
        }

        public void Dispose()
        {
            HpService.GetInstance().Stop();
            Device.Stop();
        }
    }

    [CollectionDefinition("hp")]
    public sealed class HpCollection : ICollectionFixture<HpFixture>
    {
    }
}
