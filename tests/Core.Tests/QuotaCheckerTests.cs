using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class QuotaCheckerTests
    {
        private static IUser User(UserAccType type, int? total, int? color)
        {
            var quota = new QuotaChecker.Quota { Total = total, Color = color };
            return new Fake<IUser>().Set("Name", "anna").Set("AccountingType", type).Set("Quota", quota).Object;
        }

        private static List<IJob> ColorJob(int pages)
        {
            return new List<IJob> { new Fake<IJob>().Set("Pages", pages).Set("Copies", 2).Set("Color", true).Set("Format", PaperFormat.A4).Object };
        }

        [Fact]
        public void QuotaUsersAreHeldToEachLimitAndBalanceUsersToTheTotalOnly()
        {
            TestConfigFactory.Register();
            // No department uses quota.
            DataBase.RegisterFactories(null, null, null, null, null, null,
                new Fake<IDepartmentFactory>().Object, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var checker = new QuotaChecker();
            string message;

            // 5 colour pages, 2 copies: 10 pages against a colour limit of 8.
            Assert.Equal(QuotaChecker.QuotaCheckerResult.NoUserQuota,
                checker.PreEbxPrintReleaseCheck(User(UserAccType.Quota, 100, 8), null, ColorJob(5), out message));
            Assert.Contains("anna", message);

            // A balance user's colour limit is not looked at; the total limit is.
            Assert.Equal(QuotaChecker.QuotaCheckerResult.OK,
                checker.PreEbxPrintReleaseCheck(User(UserAccType.Balance, 100, 8), null, ColorJob(5), out message));
            Assert.Equal(string.Empty, message);
            Assert.Equal(QuotaChecker.QuotaCheckerResult.NoUserQuota,
                checker.PreEbxPrintReleaseCheck(User(UserAccType.Balance, 9, null), null, ColorJob(5), out message));

            // Users who are only logged are not limited.
            Assert.Equal(QuotaChecker.QuotaCheckerResult.OK,
                checker.PreEbxPrintReleaseCheck(User(UserAccType.Protocol, 1, 1), null, ColorJob(5), out message));
        }

        [Fact]
        public void AUsedUpLimitIsRefusedAlsoWithoutADevice()
        {
            TestConfigFactory.Register();
            SchedulerTests.Register(("departmentFactory", new Fake<IDepartmentFactory>().Object));
            var checker = new QuotaChecker();

            Assert.Equal(QuotaChecker.QuotaCheckerResult.NoUserQuota,
                checker.HasUserEnoughQuota(User(UserAccType.Quota, 0, null), null, QuotaTypes.Total));
            Assert.Equal(QuotaChecker.QuotaCheckerResult.NoUserQuota,
                checker.HasUserEnoughTotalQuota(User(UserAccType.Balance, 0, null), null));
        }
    }
}
