using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class JobCheckerTests
    {
        [Fact]
        public void ADirectJobThatFailsItsCheckGoesToTheFallbackQueueOrIsDeleted()
        {
            TestConfigFactory.Register();
            bool permitted = true;
            var fallback = new Fake<IQueue>().Set("Name", "held").Set("Type", QueueType.Virtual).Object;
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => fallback).Object),
                ("permissionFactory", new Fake<IPermissionFactory>().On("HasGroup", a => false).On("HasUserDirectPrintPermissions", a => permitted).Object),
                ("ebxSessionFactory", new Fake<IEbxSessionFactory>().Object),
                ("departmentFactory", new Fake<IDepartmentFactory>().Object),
                ("monitorFactory", new Fake<IMonitorFactory>().Object),
                ("userFactory", new Fake<IUserFactory>().Object),
                ("jobFactory", new Fake<IJobFactory>().Object),
                ("eventLogFactory", new Fake<IEventLogFactory>().Object));
            var price = new Fake<IDirectQueuePrice>().Set("ColorSimplex", 20).Set("BlackSimplex", 5).Object;
            var direct = new Fake<IDirectQueue>().Set("Prices", new SortedList<PaperFormat, IDirectQueuePrice> { { PaperFormat.A4, price } })
                .Set("FallbackQueueID", new Fake<OID>().Set("IsNull", false).Object).Object;
            var queue = new Fake<IQueue>().Set("Name", "floor-2").Set("Type", QueueType.Direct).Set("DirectOrNull", direct).Object;
            IQueue movedTo = null;
            var job = new Fake<IJob>().Set("JobId", "J3").Set("DocumentName", "plan.pdf").Set("Pages", 4).Set("PagesColor", 4).Set("Copies", 1)
                .Set("Color", true).Set("Format", PaperFormat.A4).On("ChangeQueue", a => { movedTo = (IQueue)a[0]; return null; }).Object;
            IUser anna = new Fake<IUser>().Set("Name", "anna").Set("AccountingType", UserAccType.Balance).Set("Quota", new QuotaChecker.Quota())
                .Set("Balance", new Fake<IBalance>().Set("Value", 100).Set("Limit", 30).Object).Object;
            CSProduct product = Application.CSProduct;
            try
            {
                Application.CSProduct = CSProduct.MOPS;

                // 4 colour pages at 20 cost 80, above the 70 the balance allows: the job moves to
                // the queue's fallback.
                JobCheckerResult result = new JobChecker().CheckDirektJobAndHandleError(anna, queue, job);
                Assert.Equal(JobErrorReason.NoBalance, result.Reason);
                Assert.Equal(80, result.Price);
                Assert.False(result.Delete);
                Assert.Same(fallback, result.MoveToQueue);
                Assert.Same(fallback, movedTo);

                // Enough balance: printed at its price.
                anna.Balance.Limit = 0;
                result = new JobChecker().CheckDirektJobAndHandleError(anna, queue, job);
                Assert.Equal(JobErrorReason.Ok, result.Reason);
                Assert.Equal(80, result.Price);

                // No permission on a queue without fallback: the job is deleted.
                permitted = false;
                direct.FallbackQueueID = new Fake<OID>().Set("IsNull", true).Object;
                result = new JobChecker().CheckDirektJobAndHandleError(anna, queue, job);
                Assert.Equal(JobErrorReason.NoPermissions, result.Reason);
                Assert.True(result.Delete);
            }
            finally
            {
                Application.CSProduct = product;
            }
        }
    }
}
