using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;

namespace DataBase.Tests
{
    [Collection("database")]
    public class UserFactoryTests
    {
        public UserFactoryTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void User_Created_FoundByCardAndLogin_Changed_Deleted()
        {
            IUserFactory users = quaravan.Core.DB.DataBase.UserFactory;
            IUser user = users.Create("jdoe", UserCreatorType.INTERNAL);
            Assert.Equal(user.Oid, users.Create("jdoe", UserCreatorType.INTERNAL).Oid);
            Assert.True(user.AddCardNumber("04A1B2C3"));
            user.Fullname = "John Doe";
            user.SetBalance(250);

            Assert.Equal(user.Oid, users.FindByCardNumber("04A1B2C3").Oid);
            IUser found = users.FindByNameOrAliasOrUpn("JDOE", true);
            Assert.Equal(user.Oid, found.Oid);
            Assert.Equal("John Doe", found.Fullname);
            Assert.Equal(250, found.Balance.Value);
            Assert.Null(users.FindByName("JDOE", false));

            Assert.Equal(1, users.Delete(new List<OID> { user.Oid }, "test"));
            Assert.Null(users.FindByOID(user.Oid));
            Assert.Null(users.FindByCardNumber("04A1B2C3"));
        }
    }

    [Collection("database")]
    public class QueueJobFactoryTests
    {
        public QueueJobFactoryTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Job_StoredInQueue_MovedToAnotherQueue_Removed()
        {
            IMonitor monitor = quaravan.Core.DB.DataBase.MonitorFactory.Create("localhost", "127.0.0.1", 9100);
            IQueueFactory queues = quaravan.Core.DB.DataBase.QueueFactory;
            IQueue hallA = queues.Create(monitor, "Hall-A", QueueType.Virtual);
            IQueue hallB = queues.Create(monitor, "Hall-B", QueueType.Virtual);
            Assert.Equal(hallA.Oid, queues.FindByName("hall-a", true).Oid);
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("printing-user", UserCreatorType.INTERNAL);

            IJobFactory jobs = quaravan.Core.DB.DataBase.JobFactory;
            var info = new PrintJobInfo { DocumentName = "Report.pdf", JobOwner = "printing-user", Pages = 3, PagesBw = 3, Size = 1000 };
            IJob job = jobs.Create(user, hallA, info, CreatorType.WIN_SPOOLER);
            Assert.Equal(job.Oid, jobs.FindByJobId(job.JobId).Oid);
            Assert.Equal("Report.pdf", jobs.GetAllForQueue(hallA).Single().DocumentName);

            Assert.Equal(1, jobs.MultipleJobsMove("admin", new List<OID> { job.Oid }, hallB));
            Assert.Empty(jobs.GetAllForQueue(hallA));
            Assert.Equal(job.Oid, jobs.GetAllForQueue(hallB).Single().Oid);

            Assert.True(jobs.Delete(jobs.FindByOID(job.Oid)));
            Assert.Null(jobs.FindByOID(job.Oid));
            Assert.Equal(2, queues.Delete(new List<OID> { hallA.Oid, hallB.Oid }));
        }
    }
}
