using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using SnmpSharpNet;
using Xunit;
using Trap = quaravan.TrapServer.Server.Trap;

namespace Core.Tests
{
    [Collection("Config")]
    public class TrapAccountingTests
    {
        const string Prefix = "1.3.6.1.4.1.1129.2.3.50.1.3.32.";

        static Trap JobLog(params (int field, string value)[] fields)
        {
            var vbs = new VbCollection();
            foreach (var f in fields)
                vbs.Add(new Oid(Prefix + f.field), new OctetString(f.value));
            return new Trap("127.0.0.1", vbs);
        }

        [Fact]
        public void ACounterTrapIsBookedAsOnePrintRecordPerPageCountAndALoginTrapBooksNothing()
        {
            TestConfigFactory config = TestConfigFactory.Register();
            config.Values["ForceEssential"] = 1; // no pro licence: no prices
            var records = new List<(IUser user, RecordData data, RecordType type)>();
            IDevice device = new Fake<IDevice>().Set("Type", DeviceType.SOLVIMEXGENERIC).Set("UniqueIdentifier", "mfp-1")
                .On("IsLicensedOrTrial", a => true).Object;
            IUser alice = new Fake<IUser>().Set("Name", "alice").Set("AccountingType", UserAccType.Protocol).Object;
            SchedulerTests.Register(
                ("deviceFactory", new Fake<IDeviceFactory>().On("FindByIpOrResolvedIp", a => (string)a[0] == "127.0.0.1" ? device : null).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "alice" ? alice : null).Object),
                ("departmentFactory", new Fake<IDepartmentFactory>().Object),
                ("recordFactory", new Fake<IRecordFactory>().On("Create", a => { records.Add(((IUser)a[0], (RecordData)a[1], (RecordType)a[2])); return null; }).Object));

            // Print job: 3 mono simplex A4 pages and 2 full-colour duplex A3 pages.
            new TrapAccounting("127.0.0.1").ProcessTrap(JobLog((4, "alice"), (7, "2"), (8, "1"),
                (53, "3"), (65, "2"), (101, "0"), (113, "1"),
                (54, "2"), (66, "1"), (102, "2"), (114, "2")));

            var record = Assert.Single(records);
            Assert.Same(alice, record.user);
            Assert.Equal(RecordType.Print, record.type);
            Assert.Equal("alice", record.data.Username);
            Assert.Equal(RecordDeviceType.Trap, record.data.DeviceType);
            Assert.Equal(new[] { 3, 2 }, record.data.Prints.Select(p => p.Pages).ToArray());
            Assert.Equal(new[] { PaperFormat.A4, PaperFormat.A3 }, record.data.Prints.Select(p => p.Format).ToArray());
            Assert.Equal(new[] { false, true }, record.data.Prints.Select(p => p.Color).ToArray());
            Assert.Equal(new[] { false, true }, record.data.Prints.Select(p => p.Duplex).ToArray());

            // Login and logout traps are only logged.
            new TrapAccounting("127.0.0.1").ProcessTrap(JobLog((4, "alice"), (7, "8"), (8, "101")));
            // A trap from a device not in the database is skipped.
            new TrapAccounting("10.9.9.9").ProcessTrap(JobLog((4, "alice"), (7, "2"), (53, "1"), (65, "2"), (101, "0")));
            Assert.Single(records);
        }
    }
}
