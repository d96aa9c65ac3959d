using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Stat;
using quaravan.Core.Util;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class AccountingTests
    {
        static IDirectQueuePrice Price(int blackSimplex, int blackDuplex, int colorSimplex, int colorDuplex)
        {
            return new Fake<IDirectQueuePrice>().Set("BlackSimplex", blackSimplex).Set("BlackDuplex", blackDuplex)
                .Set("ColorSimplex", colorSimplex).Set("ColorDuplex", colorDuplex).Object;
        }

        [Fact]
        public void ADirectPrintIsPricedFromTheQueuesTableAndItsRecordChargesTheBalanceAndBooksTheSavedSheets()
        {
            TestConfigFactory.Register();
            var prices = new SortedList<PaperFormat, IDirectQueuePrice> { { PaperFormat.A4, Price(5, 4, 20, 15) }, { PaperFormat.A3, Price(10, 8, 40, 30) } };
            IDirectQueue direct = new Fake<IDirectQueue>().Set("Prices", prices).Object;
            IQueue queue = new Fake<IQueue>().Set("Name", "floor-2").Set("DirectOrNull", direct).Object;
            var calculator = new PriceCalculator();

            // 3 black and 2 colour duplex pages on A3, 2 copies: (2*30 + 3*8) * 2.
            Assert.Equal(168, calculator.GetDirectPrintPrice(queue, 5, 3, 2, 2, true, true, PaperFormat.A3));
            // A format without its own price is charged at the A4 price: 4 colour simplex pages.
            Assert.Equal(80, calculator.GetDirectPrintPrice(queue, 4, 0, 0, 1, true, false, PaperFormat.A5));
            // A black-and-white printer charges a whole colour job at the black price.
            IQueue bwQueue = new Fake<IQueue>().Set("Name", "bw").Set("DirectOrNull", new Fake<IDirectQueue>().Set("Prices", prices).Set("BwPrinter", true).Object).Object;
            Assert.Equal(20, calculator.GetDirectPrintPrice(bwQueue, 4, 0, 0, 1, true, false, PaperFormat.A4));

            int charged = 0;
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("AccountingType", UserAccType.Balance).Set("Quota", new quaravan.Core.Util.Checker.QuotaChecker.Quota())
                .On("ReduceBalance", a => { charged += (int)a[0]; return null; }).Object;
            IDevice device = new Fake<IDevice>().Set("Type", DeviceType.SOLVIMEXGENERIC).Set("UniqueIdentifier", "mfp-1")
                .On("IsLicensedOrTrial", a => true).Object;
            var records = new List<(RecordType type, int ecoPages, EcoReason reason)>();
            SchedulerTests.Register(
                ("statFactory", new Fake<IStatFactory>().Object),
                ("departmentFactory", new Fake<IDepartmentFactory>().Object),
                ("recordFactory", new Fake<IRecordFactory>().On("Create", a => { var d = (RecordData)a[1]; records.Add(((RecordType)a[2], d.EcoPages, d.Reason)); return null; }).Object));

            var data = new RecordData
            {
                Cost = 168,
                Copies = 2,
                Prints = new List<RecordData.Print>
                {
                    new RecordData.Print { Pages = 3, Format = PaperFormat.A3, ColorMode = RecordColorMode.Monochrome, Duplex = true },
                    new RecordData.Print { Pages = 2, Format = PaperFormat.A3, ColorMode = RecordColorMode.FullColor, Duplex = true },
                },
            };
            new Accounting(user).RecordPrint(data, device, true);

            Assert.Equal(168, charged);
            Assert.Equal(168, data.Accounted);
            // The print record, then the eco record: 5 duplex pages save 3 sheets.
            Assert.Equal(new[] { (RecordType.Print, 0, EcoReason.Recycled), (RecordType.Eco, 3, EcoReason.ConvertToDuplexByUser) }, records.ToArray());
        }

        [Fact]
        public void ACounterChangeIsChargedForEveryPageCategoryItHolds()
        {
            TestConfigFactory.Register();
            var table = new Fake<quaravan.Core.DB.PriceTable.IPriceTable>().Set("PrintA4", 5).Set("PrintA4Color", 20).Set("CopyA3", 10).Object;
            var change = new quaravan.Core.Util.Snmp.CounterResult { PRINT_A4 = 3, PRINT_A4_COLOR = 2, COPY_A3 = 1 };

            // 3 black A4 prints, 2 colour A4 prints and 1 A3 copy: 3*5 + 2*20 + 1*10.
            Assert.Equal(65, new PriceCalculator().GetPriceForSnmpAccountingTalleZo(table, change));
        }

        [Fact]
        public void ThePrintRecordOfAnEbxDeviceLeavesTheUserOutAsTheGlobalLogDataPrivacySettingSays()
        {
            TestConfigFactory.Register();
            var made = new List<string>();
            SchedulerTests.Register(("statFactory", new Fake<IStatFactory>().Object), ("departmentFactory", new Fake<IDepartmentFactory>().Object),
                ("recordFactory", new Fake<IRecordFactory>().On("Create", a => { made.Add("full"); return null; }).On("CreateLimitedInfoRecord", a => { made.Add("limited"); return null; }).Object));
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("AccountingType", UserAccType.Protocol).Object;
            IDevice device = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("UniqueIdentifier", "ebx-1").On("IsLicensedOrTrial", a => true)
                .Set("EbxOrNull", new Fake<IEbx>().Set("LogDataPrivacySetting", LogDataPrivacy.NotToStore).Object).Object;
            System.Action print = () => new Accounting(user).RecordPrint(new RecordData { Prints = new List<RecordData.Print> { new RecordData.Print { Pages = 1 } } }, device, true);

            print();  // global default: the device's own setting (not to store) holds
            Config.AutoConfigLogDataPrivacy = LogDataPrivacyConfig.Store;
            print();
            Config.AutoConfigLogDataPrivacy = LogDataPrivacyConfig.NotToStore;
            print();

            Assert.Equal(new[] { "limited", "full", "limited" }, made.ToArray());
        }

        [Fact]
        public void OlderJobsGivenUpWithTheJobWaitingForABusyDeviceAreHandledAsTheirOwnUsersJobs()
        {
            var config = TestConfigFactory.Register();
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The device never answers, and the job gives up waiting at once.
                config.Values["SnmpPort"] = ((IPEndPoint)silent.Client.LocalEndPoint).Port;
                config.Values["SnmpTimeout"] = 100;
                config.Values["SnmpWaitForDeviceIsReadyBeforeJobStartTimeout"] = 0.0;
                IQueue fallback = new Fake<IQueue>().Set("Name", "held").Set("Type", QueueType.Virtual).Object;
                IQueue queue = new Fake<IQueue>().Set("Oid", new Fake<OID>().Object).Set("Name", "floor-3").Set("DirectOrNull",
                    new Fake<IDirectQueue>().Set("IpAddress", "127.0.0.1").Set("FallbackQueueID", new Fake<OID>().Object).Object).Object;
                OID annaOid = new Fake<OID>().Object, bertOid = new Fake<OID>().Object;
                IUser anna = new Fake<IUser>().Set("Name", "anna").Object, bert = new Fake<IUser>().Set("Name", "bert").Object;
                IJob current = new Fake<IJob>().Set("JobId", "J1").Set("DocumentName", "a.pdf").Set("UserOid", annaOid).Set("DirectRawPrint", true).Set("Created", DateTime.Now).Object;
                IJob older = new Fake<IJob>().Set("JobId", "J2").Set("DocumentName", "b.pdf").Set("UserOid", bertOid).Set("DirectRawPrint", true).Set("Created", DateTime.Now.AddHours(-1)).Object;
                bool taken = false;
                var moved = new List<string>();
                SchedulerTests.Register(
                    ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Object).Object),
                    ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => fallback).Object),
                    ("userFactory", new Fake<IUserFactory>().On("FindByOID", a => a[0] == annaOid ? anna : a[0] == bertOid ? bert : null).Object),
                    ("jobFactory", new Fake<IJobFactory>().On("FindOneForSnmpAccounting", a => taken ? null : (taken = true) ? current : null)
                        .On("FindByOID", a => current).On("GetAllForSnmpAccounting", a => new List<IJob> { current, older }).Object),
                    ("eventLogFactory", new Fake<IEventLogFactory>().On("Create", a => { if ((string)a[1] == "event.pm.job_action.move") moved.Add(string.Join(" ", ((List<string>)a[2]).GetRange(0, 2))); return null; }).Object));

                new SnmpAccounting(queue).StartSnmpAccounting();

                // Both jobs go to the fallback queue, each for its own user.
                Assert.Equal(new[] { "anna a.pdf", "bert b.pdf" }, moved.ToArray());
            }
        }
    }
}
