using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Report;
using quaravan.DataBase.Mongo.DB;
using quaravan.ToolBox.Misc;
using Xunit;

namespace DataBase.Tests
{
    [Collection("database")]
    public class ConfigFactoryTests
    {
        private readonly DatabaseServerFixture server;

        public ConfigFactoryTests(DatabaseServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void Settings_DefaultUntilSet_ChangedValueSurvivesServerRestart()
        {
            var config = new ConfigFactory();
            Assert.Equal(11, config.GetValue("TestReportTimeout", 11));

            Assert.True(config.SetValue("TestReportTimeout", 42));
            Assert.Equal(42, config.GetValue("TestReportTimeout", 11));

            server.Restart();
            // past the factory's 5 s cache, so the value is read from the restarted server
            Thread.Sleep(5200);
            Assert.Equal(42, new ConfigFactory().GetValue("TestReportTimeout", 11));

            Assert.True(config.UnsetValue("TestReportTimeout"));
            Thread.Sleep(5200);
            Assert.Equal(11, new ConfigFactory().GetValue("TestReportTimeout", 11));
        }
    }

    [Collection("database")]
    public class DeviceFactoryTests
    {
        public DeviceFactoryTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Device_CreatedOnce_FoundByIpAndNameForReport_Deleted()
        {
            var factory = new DeviceFactory();
            IDevice device = factory.Create("127.0.0.7", DeviceType.Ebx);
            device.NameForReport = "Printer Hall 3";
            device.CreateHp().AdminPass = "secret";

            Assert.Equal(device.Oid, factory.Create("127.0.0.7", DeviceType.Ebx).Oid);
            IDevice found = factory.FindByIpOrResolvedIp("127.0.0.7");
            Assert.Equal(device.Oid, found.Oid);
            Assert.Equal(DeviceType.Ebx, found.Type);
            Assert.Equal("secret", found.HpOrNull.AdminPass);
            Assert.Null(found.EsfOrNull);
            Assert.Equal(device.Oid, factory.FindByNameForReport("printer hall 3").Oid);
            Assert.Null(factory.FindByNameForReport("printer hall 3", false));
            Assert.Contains(factory.GetAllForType(DeviceType.Ebx), d => d.Oid.Equals(device.Oid));

            Assert.Equal(1, factory.Delete(new[] { device.Oid }));
            Assert.Null(factory.FindByOID(device.Oid));
        }

        [Fact]
        public void Device_Queues_AddedOnceAndRemovedFromEveryDevice()
        {
            var factory = new DeviceFactory();
            IDevice first = factory.Create("127.0.0.8", DeviceType.Esf);
            IDevice second = factory.Create("127.0.0.9", DeviceType.Esf);
            OID queueA = new BOIDFactory().Parse("5f0000000000000000000001");
            OID queueB = new BOIDFactory().Parse("5f0000000000000000000002");

            factory.MultipleSetQueues("admin", new List<OID> { first.Oid, second.Oid }, new List<OID> { queueA, queueB });
            Assert.Equal(2, factory.DeleteQueuesIds(new List<OID> { queueA }));

            Assert.Equal(new List<OID> { queueB }, factory.FindByOID(first.Oid).QueueIds);
            Assert.Equal(new List<OID> { queueB }, factory.FindByOID(second.Oid).QueueIds);
            factory.Delete(new[] { first.Oid, second.Oid });
        }

        [Fact]
        public void License_NotGrantedWithoutPrinterLicences()
        {
            var factory = new DeviceFactory();
            IDevice device = factory.Create("127.0.0.10", DeviceType.Hp);

            device.License = true;

            Assert.False(factory.FindByOID(device.Oid).License);
            Assert.False(factory.IsLicensed(device.Oid));
            Assert.Equal(0, factory.LicensesAssigned);
            factory.Delete(new[] { device.Oid });
        }

        [Fact]
        public void Levels_LowEmptyAndMissingToner()
        {
            var factory = new DeviceFactory();
            bool isLow, isEmpty, notInstalled, exists;
            factory.CheckTonerLevel(5, out isLow, out isEmpty, out notInstalled, out exists);
            Assert.True(isLow && !isEmpty && !notInstalled && exists);
            factory.CheckTonerLevel(0, out isLow, out isEmpty, out notInstalled, out exists);
            Assert.True(!isLow && isEmpty && exists);
            factory.CheckTonerLevel(-2, out isLow, out isEmpty, out notInstalled, out exists);
            Assert.True(notInstalled && !isLow && !isEmpty);
            factory.CheckDrawerLevel(50, out isLow, out isEmpty);
            Assert.False(isLow || isEmpty);
        }
    }

    [Collection("database")]
    public class TerminalLicenseTests
    {
        public TerminalLicenseTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void TouchTerminalAndSmartOne_NotLicensedWithoutIcLicences()
        {
            IDalvoVia touch = quaravan.Core.DB.DataBase.DalvoViaFactory.Create("127.0.0.50", "hall");
            ISmartOne unit = quaravan.Core.DB.DataBase.SmartOneFactory.Create("127.0.0.51", "desk", 4000, 4001, false, "unit", "pass");
            touch.License = true;
            unit.License = true;
            quaravan.Core.DB.DataBase.IcLicenseHelper.UpdateLicenses();

            Assert.False(quaravan.Core.DB.DataBase.DalvoViaFactory.FindByIp("127.0.0.50").License);
            Assert.False(quaravan.Core.DB.DataBase.SmartOneFactory.FindByIp("127.0.0.51").License);
            Assert.False(unit.IsLicensedOrTrial());
            Assert.Equal(0, quaravan.Core.DB.DataBase.IcLicenseHelper.LicensesAssigned);
        }
    }

    [Collection("database")]
    public class RecordFactoryTests
    {
        public RecordFactoryTests(DatabaseServerFixture server)
        {
        }

        private static RecordData Print(string user, string serial, params int[] pages)
        {
            var data = new RecordData { Username = user, UserFullname = user.ToUpper(), Device = "127.0.0.20", Serial = serial, DocumentName = "doc of " + user, JobId = Guid.NewGuid().ToString() };
            foreach (int p in pages)
            {
                data.Prints.Add(new RecordData.Print { Pages = p, Duplex = p % 2 == 0, ColorMode = RecordColorMode.Monochrome });
            }
            return data;
        }

        [Fact]
        public void PrintRecords_ReadBackInReport_AndCountedInMonthlyUserAndDeviceStats()
        {
            var records = new RecordFactory();
            records.Create(null, Print("anna", "SN-REC-1", 3), RecordType.Print);
            records.Create(null, Print("anna", "SN-REC-1", 1, 1), RecordType.Print);
            records.Create(null, Print("bob", "SN-REC-2", 4), RecordType.Copy);
            var eco = Print("anna", "SN-REC-1", 6);
            eco.EcoPages = 3;
            records.Create(null, eco, RecordType.Eco);

            var today = new ReportFilterTimespan(DateTime.Today, DateTime.Today.AddDays(1));
            List<IRecord> report = records.GetRecordsForReport(null, today, "", ReportSortDirection.Asc, 0).Where(r => r.Serial.StartsWith("SN-REC")).ToList();
            Assert.Equal(4, report.Count);
            IRecord first = report.First(r => r.UserName == "anna" && r.Type == RecordType.Print);
            Assert.Equal("ANNA", first.UserFullname);
            Assert.Equal("127.0.0.20", first.Device);
            Assert.Single(report, r => r.Type == RecordType.Eco && r.PrintPages == 0 && r.EcoPages == 3);
            Assert.Equal(new[] { 1, 1 }, report.Single(r => r.Prints.Count == 2).Prints.Select(p => p.Pages));

            new UserDeviceStatFactory().UpdateMonthlyUserDeviceStat();
            var stats = new UserDeviceStatFactory().GetAll().Where(s => s.Year == DateTime.Now.Year && s.Month == DateTime.Now.Month).ToList();
            Assert.Equal(5, stats.Single(s => s.Type == UserDeviceStatType.User && s.UserName == "anna").PagesCount);
            Assert.Equal(4, stats.Single(s => s.Type == UserDeviceStatType.User && s.UserName == "bob").PagesCount);
            Assert.Equal(5, stats.Single(s => s.Type == UserDeviceStatType.Device && s.SerialNumber == "SN-REC-1").PagesCount);
        }

        [Fact]
        public void PagesSummedPerUserAndPeriod_RenamedUserKeepsHistory_RepeatedCloudRecordsAndPeriodRemoved()
        {
            var records = new RecordFactory();
            DateTime from = DateTime.Today, to = DateTime.Today.AddDays(1);
            int before = records.GetMonthlyStat(from, to).TotalPagesCount;
            IUser carla = quaravan.Core.DB.DataBase.UserFactory.Create("carla-rec", UserCreatorType.INTERNAL);
            records.Create(null, Print("carla-rec", "SN-SUM", 2, 3), RecordType.Print);
            records.Create(null, Print("carla-rec", "SN-SUM", 4), RecordType.Copy);
            var eco = Print("carla-rec", "SN-SUM", 6);
            eco.EcoPages = 6;
            records.Create(null, eco, RecordType.Eco);
            Assert.Equal(9, records.GetPrintedPagesForUser(carla));
            Assert.Equal(before + 9, records.GetMonthlyStat(from, to).TotalPagesCount);
            Assert.Equal(9, records.GetPagesPerDevice(from, to).Single(d => d.SerialNumber == "SN-SUM").PagesCount);

            records.RenameUser("carla-rec", "carla-new", "CARLA-REC", "Carla New");
            IUser renamed = quaravan.Core.DB.DataBase.UserFactory.Create("carla-new", UserCreatorType.INTERNAL);
            Assert.Equal(3, records.FindForUser(renamed, 0, 0, true).Count(r => r.UserFullname == "Carla New"));
            Assert.Equal(2, records.FindForUser(renamed, 0, 0, false).Count);
            Assert.DoesNotContain("carla-rec", records.GetUsersFromAllRecords());

            var cloud = Print("carla-new", "SN-SUM", 1);
            cloud.WorkflowID = "wf-1";
            IRecord first = records.Create(null, cloud, RecordType.Print);
            records.Create(null, cloud, RecordType.Print);
            records.DeleteDuplicatedEbCloudRecords();
            Assert.Equal(first.Oid, records.FindByIpSerialOrNameAndWorkflowId("127.0.0.20", "wf-1").Oid);
            Assert.Equal(3, records.FindForUser(renamed, 0, 0, false).Count);

            Assert.True(records.DeleteRecordsBetween(from, to) >= 4);
            Assert.Equal(0, records.GetMonthlyStat(from, to).TotalPagesCount);
        }

        [Fact]
        public void MonthlyTotals_TakenFromTheRecords_KeptForTheCacheTime()
        {
            var records = new RecordFactory();
            var stats = quaravan.Core.DB.DataBase.StatFactory;
            records.Create(null, Print("stat-user", "SN-STAT", 7), RecordType.Print);
            DateTime now = DateTime.Now;
            int expected = records.GetMonthlyStat(new DateTime(now.Year, now.Month, 1), now.AddMinutes(1)).TotalPagesCount;

            stats.UpdateJobSizeSums();
            quaravan.Core.DB.Stat.IStat month = stats.GetStatByDate(DateTime.Now);
            Assert.Equal(expected, month.TotalPagesCount);
            Assert.Equal(month.Oid, stats.GetOrCreateStatByDate(DateTime.Now).Oid);

            // within the cache time (24 h) the totals are not taken again
            records.Create(null, Print("stat-user", "SN-STAT", 5), RecordType.Print);
            stats.UpdateJobSizeSums();
            Assert.Equal(expected, stats.GetStatByDate(DateTime.Now).TotalPagesCount);
        }

        [Fact]
        public void ReportFields_MapBothWays_AndUnknownFieldsGiveNoMatch()
        {
            var records = new RecordFactory();
            foreach (ReportField field in new[] { ReportField.LoginName, ReportField.Department, ReportField.RecordTime, ReportField.PagesTotal })
            {
                string recordField = records.MatchReportFieldToRecordField(field);
                Assert.False(string.IsNullOrEmpty(recordField));
                Assert.Equal(field, records.MatchRecordFieldToReportField(recordField));
                Assert.Contains(recordField, records.GetAvailableSortingFieldsForManagement());
            }
            Assert.Equal(string.Empty, records.MatchReportFieldToRecordField(ReportField.JobsCount));
            Assert.Equal(ReportField.Unused, records.MatchRecordFieldToReportField("no_such_field"));
        }
    }
}
