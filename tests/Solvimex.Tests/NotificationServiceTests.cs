using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Solvimex;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.Solvimex.EventHandler.EventService;
using quaravan.Solvimex.EventHandler.OpenPlatform;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The event service as the DataManager starts it, on a free loopback port; the MFP's events are
    /// posted through the service's own contract, and the MFP's Open Platform service is the stand-in
    /// device (stubs/OpenPlatformDevice). Devices, users, sessions and workflows are answered by the
    /// factories the DataManager registers, here in memory.
    /// </summary>
    [Collection("Config")]
    public class NotificationServiceTests : IDisposable
    {
        private static readonly int port = FreePort();
        private readonly OpenPlatformDevice.OpenPlatformDevice mfp = new OpenPlatformDevice.OpenPlatformDevice();
        private readonly IDevice device;
        private readonly IUser anna;
        private readonly IEbxSession session = new Fake<IEbxSession>().Set("Project", "P1").Set("BudgetInternal", 300).Object;
        private readonly Dictionary<int, IEbxWorkflow> workflows = new Dictionary<int, IEbxWorkflow>();
        private readonly List<string> calls = new List<string>();
        private readonly OID systemUserOid = new Fake<OID>().Object;
        private readonly IUser system;
        private readonly List<Tuple<IUser, RecordData, RecordType>> records = new List<Tuple<IUser, RecordData, RecordType>>();
        private bool accounting;
        private string refused;
        private bool over;
        private OutputManager deviceSession;

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public NotificationServiceTests()
        {
            TestConfigFactory.Register().Values["AccountingUserSystem"] = "system";
            Config.IpAddress = "127.0.0.1";
            Config.OpenPlatformPort = port;
            Config.OpenPlatformEntryPoint = "EventService";
            Config.LdapName = "print";
            Config.SetBalanceToZeroAtMfpLogout = true;

            IEbx ebx = new Fake<IEbx>().Set("Port", mfp.Port).Set("AdminName", mfp.AdminName).Set("AdminPass", mfp.AdminPassword).Object;
            // A device the administrator gave a licence: the tests begin behind the licence check.
            var deviceFake = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("IpAddress", "127.0.0.1").Set("UniqueIdentifier", mfp.SerialNumber)
                .Set("SerialNumber", mfp.SerialNumber).Set("EbxOrNull", ebx).Set("License", true);
            deviceFake.On("IsLicensedOrTrial", a => deviceFake.Object.License);
            device = deviceFake.Object;
            anna = new Fake<IUser>().Set("Oid", new Fake<OID>().Object).Set("Name", "anna").Set("AccountingType", UserAccType.Balance)
                .Set("Quota", new QuotaChecker.Quota()).Set("Balance", new Fake<IBalance>().Object).Set("Login", new Fake<ILogin>().Object)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            system = new Fake<IUser>().Set("Oid", systemUserOid).Set("Name", "accounting").Set("AccountingType", UserAccType.Balance).Set("Quota", new QuotaChecker.Quota())
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("Login", new Fake<ILogin>().Object).Object;

            var devices = new Fake<IDeviceFactory>()
                .On("FindBySerialNumber", a => (string)a[0] == mfp.SerialNumber ? device : null)
                .On("FindByOID", a => device);
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null)
                .On("FindByOID", a => a[0] == systemUserOid ? system : a[0] == anna.Oid ? anna : null);
            var sessions = new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => session);
            var workflowFactory = new Fake<IEbxWorkflowFactory>()
                .On("GetWorkflow", a => { lock (workflows) return workflows.TryGetValue((int)a[2], out IEbxWorkflow w) ? w : null; })
                .On("CreateWorkflow", a =>
                {
                    var w = new Fake<IEbxWorkflow>().Set("Oid", new Fake<OID>().Object).Set("WorkflowId", (int)a[2]).Set("Type", (WorkflowType)a[3]).Set("UserId", ((IUser)a[1]).Oid).Object;
                    lock (workflows) workflows[(int)a[2]] = w;
                    return w;
                })
                .On("GetAllNotCompleted", a => new List<IEbxWorkflow>())
                // The workflow handler polls this every second for as long as it lives; after the
                // test the failing poll ends its thread, as any error there does.
                .On("GetAllToHandle", a =>
                {
                    if (over) throw new ObjectDisposedException("test over");
                    lock (workflows) return accounting ? workflows.Values.Where(w => w.Status == WorkflowEventNameType.Complete).ToList() : new List<IEbxWorkflow>();
                })
                .On("Delete", a =>
                {
                    lock (workflows)
                        foreach (var w in workflows.Values.Where(x => a[0] is IEbxWorkflow ? x == a[0] : ((List<OID>)a[0]).Contains(x.Oid)).ToList()) workflows.Remove(w.WorkflowId);
                    return a[0] is IEbxWorkflow ? (object)true : 1L;
                })
                .On("DeleteLogout", a => { lock (calls) calls.Add("DeleteLogout " + ((IUser)a[1]).Name); return null; });
            var jobs = new Fake<IJobFactory>().On("ResetEwbSinglePrint", a => { lock (calls) calls.Add("ResetEwbSinglePrint " + ((IUser)a[1]).Name + " " + a[2]); return null; });
            var recordFactory = new Fake<IRecordFactory>().On("Create", a =>
            {
                if (((RecordData)a[1]).WorkflowID == refused) throw new InvalidOperationException("database unavailable");
                lock (records) records.Add(Tuple.Create((IUser)a[0], (RecordData)a[1], (RecordType)a[2]));
                return null;
            });
            DataBase.RegisterFactories(new Fake<OIDFactory>().On("Parse", a => "system".Equals(a[0]) ? systemUserOid : null).Object, null, null, null, null, null, new Fake<IDepartmentFactory>().Object, devices.Object,
                new Fake<IDomainFactory>().Object, sessions.Object, workflowFactory.Object, null, jobs.Object, null, null, null, null, null, null, recordFactory.Object,
                null, null, null, null, users.Object, null, null, null, null, null, null, new Fake<quaravan.Core.DB.Stat.IStatFactory>().Object, null, null, null, null, null, null, null, null);

            NotificationService.GetInstance().Start();
        }

        public void Dispose()
        {
            over = true;
            NotificationService.GetInstance().Stop();
            if (deviceSession != null)
            {
                // The device session logs out in its finalizer, over WCF; under Mono that call never
                // returns while the test run unloads its AppDomain.
                GC.SuppressFinalize(deviceSession);
                OutputManager.RemoveInstance(device);
            }
            mfp.Dispose();
        }

        private static EventServicePortTypeCallback Mfp()
        {
            return new ChannelFactory<EventServicePortTypeCallback>(new BasicHttpBinding(),
                "http://127.0.0.1:" + port + "/EventService").CreateChannel();
        }

        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        private void Workflow(string name, string id, string user = "anna", string kind = "Print")
        {
            Mfp().workflowEventNotification(new workflowEventNotification1
            {
                workflowEventNotification = new workflowEventNotification
                {
                    WorkflowEvent = new workflowEventType { DeviceID = mfp.SerialNumber, UserName = user, Name = name, WorkflowName = kind, WorkflowID = id, WorkflowStatusReason = "0" }
                }
            });
        }

        [Fact]
        public void WorkflowEvents_CreateTheUsersWorkflowRecordAndFollowItsStatus()
        {
            Workflow("Running", "17");
            Until(() => workflows.ContainsKey(17) && workflows[17].Status == WorkflowEventNameType.Running);
            Assert.Equal("Print", workflows[17].Type.ToString());
            Assert.Equal("P1", workflows[17].Project);

            Workflow("Complete", "17");
            Until(() => workflows[17].Status == WorkflowEventNameType.Complete);
            Assert.Single(workflows);
        }

        [Fact]
        public void Logout_ResetsTheUsersBalanceOnTheDeviceAndTheSessionBudget()
        {
            // At login the server gave the device the user with a balance.
            OutputManager om = deviceSession = OutputManager.GetInstance(device, "test");
            om.CreateUser("anna", "print");
            om.SetUserBalance(om.GetUserIdOnDevice("anna"), 500);
            Assert.NotEqual("0", mfp.UserBalance("anna"));

            Mfp().userEventNotification(new userEventNotification1
            {
                userEventNotification = new userEventNotification
                {
                    UserEvent = new userEventType { DeviceID = mfp.SerialNumber, UserName = "anna", Domain = "print", Name = "LogOut" }
                }
            });
            Until(() => { lock (calls) return calls.Contains("DeleteLogout anna"); });
            Assert.Equal(0m, decimal.Parse(mfp.UserBalance("anna"), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(0, session.BudgetInternal);
        }

        // Accounting of MFP jobs: once a job's workflow is complete, the workflow handler fetches the
        // device's job log for it and books the copy with its counts; a user the server does not know
        // is booked on the accounting system user.
        [Fact]
        public void CopyOfAnUnknownUserIsBookedFromTheDeviceLogOnTheAccountingSystemUser()
        {
            mfp.AddCopyLog("21", "guest", 3, "Monochrome", "A4");
            Workflow("Complete", "21", "guest", "Copy");
            Until(() => { lock (workflows) return workflows.ContainsKey(21) && workflows[21].Status == WorkflowEventNameType.Complete; });
            Assert.Same(systemUserOid, workflows[21].UserId);

            deviceSession = OutputManager.GetInstance(device, "test"); // the session the handler uses
            accounting = true;
            WorkflowHandler.GetInstance();
            Until(() => { lock (records) return records.Count > 0; });

            var booked = records.Single();
            Assert.Same(system, booked.Item1);
            Assert.Equal(RecordType.Copy, booked.Item3);
            Assert.Equal("accounting", booked.Item2.Username);
            Assert.Equal("21", booked.Item2.WorkflowID);
            Assert.Equal(3, booked.Item2.Prints.Single().Pages);
            Assert.Equal(RecordColorMode.Monochrome, booked.Item2.Prints.Single().ColorMode);
            Until(() => { lock (workflows) return workflows.Count == 0; }); // accounted workflows are deleted
        }

        // A user printing one job at a time from her balance (single print, jobs dropped at logout):
        // once her print is booked and the balance is used up, her waiting jobs are not released.
        [Fact]
        public void BookedPrintThatUsesUpTheBalanceStopsTheSinglePrintRelease()
        {
            anna.Ewb.WorkflowDeleteOnLogout = true;
            mfp.AddPrintLog("30", "anna", "Report.pdf", 2, "Monochrome", "A4", false);
            Workflow("Complete", "30");
            Until(() => { lock (workflows) return workflows.ContainsKey(30) && workflows[30].Status == WorkflowEventNameType.Complete; });

            deviceSession = OutputManager.GetInstance(device, "test"); // the session the handler uses
            accounting = true;
            WorkflowHandler.GetInstance();
            Until(() => { lock (calls) return calls.Contains("ResetEwbSinglePrint anna NotEnoughBalance"); });

            var booked = records.Single();
            Assert.Same(anna, booked.Item1);
            Assert.Equal(RecordType.Print, booked.Item3);
            Assert.Equal(2, booked.Item2.Prints.Single().Pages);
        }

        // The same stop with her copy in the same device log: the copy is booked too before both
        // jobs are deleted as accounted.
        [Fact]
        public void CopyInTheLogOfAPrintThatStopsTheSinglePrintReleaseIsBooked()
        {
            anna.Ewb.WorkflowDeleteOnLogout = true;
            mfp.AddPrintLog("33", "anna", "Report.pdf", 2, "Monochrome", "A4", false);
            mfp.AddCopyLog("34", "anna", 3, "Monochrome", "A4");
            Workflow("Complete", "33");
            Workflow("Complete", "34", "anna", "Copy");
            Until(() => { lock (workflows) return workflows.Count == 2 && workflows.Values.All(w => w.Status == WorkflowEventNameType.Complete); });

            deviceSession = OutputManager.GetInstance(device, "test"); // the session the handler uses
            accounting = true;
            WorkflowHandler.GetInstance();
            Until(() => { lock (workflows) return workflows.Count == 0; });

            lock (records) Assert.Equal(new[] { RecordType.Print, RecordType.Copy }, records.Select(r => r.Item3).ToArray());
        }

        // A device log entry whose workflow id is none of the listed jobs' is booked without a
        // project, as a print entry is booked whatever its workflow id.
        [Theory]
        [InlineData("Copy")]
        [InlineData("Scan")]
        [InlineData("Fax")]
        [InlineData("Erase")]
        public void LogEntryOfNoListedJobIsBookedWithoutAProject(string kind)
        {
            var info = new workflowInfoLogEntryTypeBasicInfo { StatusCode = "0" };
            var counts = new printCountListType { PrintCount = new[] { new printCountType { Pages = 1, PrintInfo = new printInfoType { PaperSize = "A4", ColorMode = "Monochrome", Duplex = "Simplex" } } } };
            var log = new operationLogTypeJobLog
            {
                CopyLog = kind == "Copy" ? new operationLogTypeJobLogCopyLog { CopyLogEntry = new[] { new copyLogEntryType { WorkflowId = "99", BasicInfo = info, PrintCountList = counts } } } : null,
                ScanLog = kind == "Scan" ? new operationLogTypeJobLogScanLog { ScanLogEntry = new[] { new scanLogEntryType { WorkflowId = "99", BasicInfo = info } } } : null,
                FaxLog = kind == "Fax" ? new operationLogTypeJobLogFaxLog { FaxSentLog = new operationLogTypeJobLogFaxLogFaxSentLog { FaxSentLogEntry = new[] { new faxSentLogEntryType { WorkflowId = "99", BasicInfo = info } } } } : null,
                EraseLog = kind == "Erase" ? new operationLogTypeJobLogEraseLog { EraseLogEntry = new[] { new eraseLogEntryType { WorkflowId = "99", BasicInfo = info } } } : null
            };

            typeof(WorkflowHandler).GetMethod("Account", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(FormatterServices.GetUninitializedObject(typeof(WorkflowHandler)), new object[]
                { device, new Accounting(anna), new LogEntryConverter(anna, device), new PriceCalculator.Prices(), new List<IEbxWorkflow>(), new operationLogType { JobLog = log } });

            var booked = records.Single();
            Assert.Equal("99", booked.Item2.WorkflowID);
            Assert.Equal(string.Empty, booked.Item2.Project);
        }

        // A user with more finished jobs than the handler fetches at once (one here): when booking a
        // later one fails, as when the database refuses the write, that job stays to be booked later
        // and the jobs booked before it are not booked again.
        [Fact]
        public void FailedBookingOfALaterBatchKeepsItsJobAndBooksNoEarlierOneTwice()
        {
            Config.ProcessWorkflowsNumberAtOnce = 1;
            mfp.AddPrintLog("31", "anna", "Report.pdf", 1, "Monochrome", "A4", false);
            mfp.AddPrintLog("32", "anna", "Letter.pdf", 2, "Monochrome", "A4", false);
            refused = "32";
            Workflow("Complete", "31");
            Until(() => { lock (workflows) return workflows.ContainsKey(31) && workflows[31].Status == WorkflowEventNameType.Complete; });
            Workflow("Complete", "32");
            Until(() => { lock (workflows) return workflows.ContainsKey(32) && workflows[32].Status == WorkflowEventNameType.Complete; });
            IEbxWorkflow second = workflows[32];

            deviceSession = OutputManager.GetInstance(device, "test"); // the session the handler uses
            accounting = true;
            WorkflowHandler.GetInstance();
            Until(() => second.MarkedAsDeleted.HasValue);

            lock (workflows) Assert.Equal(new[] { 32 }, workflows.Keys.ToArray());
            lock (records) Assert.Equal(new[] { "31" }, records.Select(r => r.Item2.WorkflowID).ToArray());
        }
    }
}
