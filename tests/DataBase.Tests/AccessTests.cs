using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;

namespace DataBase.Tests
{
    [Collection("database")]
    public class UserLookupTests
    {
        public UserLookupTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void User_FoundByAliasUpnPinAndMail_PlaceholdersKeptOutOfLists_DepartmentMembers()
        {
            IUserFactory users = quaravan.Core.DB.DataBase.UserFactory;
            IUser user = users.Create("kmeier", UserCreatorType.INTERNAL);
            Assert.True(user.AddAlias("K.Meier"));
            user.UserPrincipalName = "kmeier@corp.example";
            user.Pin = "4711";
            Assert.True(user.AddEmails(new List<string> { "Karl.Meier@corp.example", "KM@corp.example" }));

            Assert.Equal(user.Oid, users.FindByNameOrAliasOrUpn("k.meier", true).Oid);
            Assert.Equal(user.Oid, users.FindByNameOrAliasOrUpn("KMEIER@CORP.EXAMPLE", true).Oid);
            Assert.Null(users.FindByAlias("k.meier", false));
            Assert.Equal(user.Oid, users.FindByPin("4711").Oid);
            Assert.Equal(user.Oid, users.FindByMailAddress("karl.meier@CORP.example").Oid);
            Assert.Equal(user.Oid, users.FindByMailAddress("km@corp.example").Oid);

            IUser noUser = users.GetNoUser();
            IUser unknownCard = users.GetUnknownCard();
            Assert.Equal(noUser.Oid, users.GetNoUser().Oid);
            List<OID> all = users.GetAllOids();
            Assert.Contains(user.Oid, all);
            Assert.DoesNotContain(noUser.Oid, all);
            Assert.DoesNotContain(unknownCard.Oid, all);
            Assert.Equal(all.Count, users.GetTotalCount());

            IDepartment sales = quaravan.Core.DB.DataBase.DepartmentFactory.Create("Sales-Lookup", DepartmentType.Internal, "");
            Assert.Equal(1, users.MultipleSetDepartment("admin", new List<OID> { user.Oid }, sales));
            IUser member = users.GetAllForDepartment(sales.Oid).Single();
            Assert.Equal(user.Oid, member.Oid);
            Assert.Equal("Sales-Lookup", member.DepartmentName);
            users.Delete(new List<OID> { user.Oid }, "test");
        }
    }

    [Collection("database")]
    public class DepartmentQuotaTests
    {
        public DepartmentQuotaTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Quota_SetRaisedAndDisabled_UnsetQuotasStayUnset()
        {
            IDepartmentFactory departments = quaravan.Core.DB.DataBase.DepartmentFactory;
            IDepartment a = departments.Create("Quota-A", DepartmentType.Internal, "first");
            IDepartment b = departments.Create("Quota-B", DepartmentType.Internal, "second");
            Assert.Equal(a.Oid, departments.Create("Quota-A", DepartmentType.Internal, "again").Oid);
            a.Quota.Total = 100;
            b.Quota.Total = 10;
            b.Quota.Color = 5;
            var both = new List<OID> { a.Oid, b.Oid };

            departments.MultipleChangeQuota("admin", both, new Map<string, string> { { "total", "20" }, { "color", "3" } }, true);
            Assert.Equal(120, departments.FindByOID(a.Oid).Quota.Total);
            Assert.Null(departments.FindByOID(a.Oid).Quota.Color);
            Assert.Equal(30, departments.FindByOID(b.Oid).Quota.Total);
            Assert.Equal(8, departments.FindByOID(b.Oid).Quota.Color);

            departments.MultipleChangeQuota("admin", both, new Map<string, string> { { "total", "7" }, { "color", "disable" } }, false);
            Assert.Equal(7, departments.FindByOID(a.Oid).Quota.Total);
            Assert.Null(departments.FindByOID(b.Oid).Quota.Color);
            Assert.Equal(2, departments.Delete("admin", both));
            Assert.Null(departments.FindByName("quota-a", true));
        }
    }

    [Collection("database")]
    public class JobsPerUserTests
    {
        public JobsPerUserTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Jobs_ListedPerUserAndQueues_HiddenAndColourFilteredOut_HandedToAnotherUser()
        {
            IMonitor monitor = quaravan.Core.DB.DataBase.MonitorFactory.Create("localhost", "127.0.0.1", 9100);
            IQueue first = quaravan.Core.DB.DataBase.QueueFactory.Create(monitor, "PerUser-1", QueueType.Virtual);
            IQueue second = quaravan.Core.DB.DataBase.QueueFactory.Create(monitor, "PerUser-2", QueueType.Virtual);
            IUser owner = quaravan.Core.DB.DataBase.UserFactory.Create("job-owner", UserCreatorType.INTERNAL);
            IUser other = quaravan.Core.DB.DataBase.UserFactory.Create("job-other", UserCreatorType.INTERNAL);
            IJobFactory jobs = quaravan.Core.DB.DataBase.JobFactory;
            IJob bw = jobs.Create(owner, first, new PrintJobInfo { DocumentName = "b-mono.pdf", Pages = 1, PagesBw = 1 }, CreatorType.WIN_SPOOLER);
            IJob color = jobs.Create(owner, first, new PrintJobInfo { DocumentName = "A-colour.pdf", Pages = 2, PagesColor = 2, IsColor = true }, CreatorType.WIN_SPOOLER);
            IJob hidden = jobs.CreateHidden(owner, second, new PrintJobInfo { DocumentName = "c-hidden.pdf", Pages = 1 }, CreatorType.WIN_SPOOLER);
            Assert.NotEqual(bw.JobId, color.JobId);
            var queues = new List<OID> { first.Oid, second.Oid };

            Assert.Equal(new[] { "A-colour.pdf", "b-mono.pdf" },
                jobs.GetAllForUserAndQueues(owner.Oid, queues, 0, 0, false, false, false, EwbJoblistSort.DocumentNameAsc).Select(j => j.DocumentName));
            Assert.Equal(bw.Oid, jobs.GetAllForUserAndQueues(owner.Oid, queues, 0, 0, true, false, false, EwbJoblistSort.DateTimeDesc).Single().Oid);
            Assert.Equal(3, jobs.GetAllForUserAndQueuesWithHidden(owner.Oid, queues, 0, 0, false, false, false, EwbJoblistSort.DateTimeDesc).Count);
            Assert.Empty(jobs.GetAllForUserAndQueues(other.Oid, queues, 0, 0, false, false, false, EwbJoblistSort.DateTimeDesc));
            Assert.Equal(2, jobs.GetCountForQueue(first.Oid, false));
            Assert.Equal(0, jobs.GetCountForQueue(second.Oid, true));

            Assert.Equal(1, jobs.MultipleChangeUser("admin", new List<OID> { color.Oid }, other));
            Assert.Equal(bw.Oid, jobs.FindAllForUser(owner, 0, 0).Single().Oid);
            Assert.Equal("job-other", jobs.FindByUserAndJobId(other, color.JobId).UserName);
            Assert.Null(jobs.FindByUserAndJobId(owner, color.JobId));

            jobs.Delete(new List<IJob> { bw, color, hidden });
            quaravan.Core.DB.DataBase.QueueFactory.Delete(queues);
        }
    }

    [Collection("database")]
    public class PermissionCheckTests
    {
        public PermissionCheckTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void DirectQueue_QueueEntriesWinOverAllQueueEntries_UserOverDepartment_UnsetInherits()
        {
            IPermissionFactory permissions = quaravan.Core.DB.DataBase.PermissionFactory;
            IMonitor monitor = quaravan.Core.DB.DataBase.MonitorFactory.Create("localhost", "127.0.0.1", 9100);
            IQueue queue = quaravan.Core.DB.DataBase.QueueFactory.Create(monitor, "Perm-Direct", QueueType.Direct);
            IDepartment department = quaravan.Core.DB.DataBase.DepartmentFactory.Create("Perm-Dept", DepartmentType.Internal, "");
            IUser user = quaravan.Core.DB.DataBase.UserFactory.Create("perm-user", UserCreatorType.INTERNAL);
            user.SetDepartment(department);
            var groups = new List<SecurityGroup>();

            // nothing stored: printing is allowed
            Assert.True(permissions.HasUserDirectPrintPermissions(user, queue, groups, true));

            IPermission defaults = permissions.CreateDefaultAllDirect("admin");
            Assert.Equal(defaults.Oid, permissions.CreateDefaultAllDirect("admin").Oid);
            IPermission departmentOnQueue = permissions.CreateDirect("admin", queue, department);
            permissions.MultipleUpdate("admin", new List<OID> { departmentOnQueue.Oid }, PermissionType.Direct, "print", false);
            Assert.False(permissions.HasUserDirectPrintPermissions(user, queue, groups, false));

            // the user's entry for all queues does not beat the department's entry for this queue
            IPermission userOnAll = permissions.CreateAllDirect("admin", user);
            permissions.MultipleUpdate("admin", new List<OID> { userOnAll.Oid }, PermissionType.Direct, "print", true);
            Assert.False(permissions.HasUserDirectPrintPermissions(user, queue, groups, false));

            IPermission userOnQueue = permissions.CreateDirect("admin", queue, user);
            permissions.MultipleUpdate("admin", new List<OID> { userOnQueue.Oid }, PermissionType.Direct, "print", true);
            permissions.MultipleUpdate("admin", new List<OID> { departmentOnQueue.Oid }, PermissionType.Direct, "color", false);
            Assert.True(permissions.HasUserDirectPrintPermissions(user, queue, groups, false));
            Assert.False(permissions.HasUserDirectPrintPermissions(user, queue, groups, true));
            Assert.Equal(new List<OID> { queue.Oid }, permissions.GetUsedQueuesDistinct());

            // back to "inherited": the department decides again
            permissions.MultipleUpdate("admin", new List<OID> { userOnQueue.Oid }, PermissionType.Direct, "print", null);
            Assert.False(permissions.HasUserDirectPrintPermissions(user, queue, groups, false));

            Assert.Equal(2, permissions.DeleteAllForDirect("admin", queue));
            Assert.True(permissions.HasUserDirectPrintPermissions(user, queue, groups, true));
            permissions.Delete("admin", new List<OID> { defaults.Oid, userOnAll.Oid });
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class DomainTests
    {
        public DomainTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Domain_SecretsStoredEncrypted_EntraIdSuffixCompletesUserNames()
        {
            IDomainFactory domains = quaravan.Core.DB.DataBase.DomainFactory;
            IDomain ldap = domains.Create(DomainType.Ldap, "corp", "127.0.0.1");
            Assert.Equal(ldap.Oid, domains.Create(DomainType.Ldap, "corp", "127.0.0.1").Oid);
            ldap.Credential.Username = "svc";
            ldap.Credential.Password = "geheim";
            IDomain entra = domains.Create(DomainType.AzureAd, "tenant", "login.example");
            entra.AzureAd.ClientSecret = "s3cret";
            entra.AzureAd.Addition = "@tenant.example";
            try
            {
                var stored = new quaravan.DataBase.Mongo.MongoDbClient().GetDatabase().GetCollection("domain")
                    .FindOneAs<MongoDB.Bson.BsonDocument>(MongoDB.Driver.Builders.Query.EQ("name", "corp"));
                Assert.DoesNotContain("geheim", stored.ToString());
                Assert.Equal("geheim", domains.FindByOID(ldap.Oid).Credential.Password);
                Assert.Equal("s3cret", domains.FindByName("TENANT").AzureAd.ClientSecret);
                Assert.Equal(entra.Oid, domains.GetAzureAdWithAddition().Single().Oid);

                IUser eva = quaravan.Core.DB.DataBase.UserFactory.Create("eva@tenant.example", UserCreatorType.INTERNAL);
                eva.AzureAdObjectId = "0000-eva";
                Assert.Equal(eva.Oid, quaravan.Core.DB.DataBase.UserFactory.FindByName("EVA", true).Oid);
                Assert.Equal(eva.Oid, quaravan.Core.DB.DataBase.UserFactory.FindByNameOrAliasOrUpn("eva", false).Oid);
                Assert.Null(quaravan.Core.DB.DataBase.UserFactory.FindByName("eva@other.example", true));
                Assert.Equal(eva.Oid, quaravan.Core.DB.DataBase.UserFactory.FindByAzureAdObjectId("0000-eva").Oid);
                quaravan.Core.DB.DataBase.UserFactory.Delete(new List<OID> { eva.Oid }, "test");
            }
            finally
            {
                domains.Delete(ldap.Oid);
                domains.Delete(entra.Oid);
            }
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class ActivityTests
    {
        public ActivityTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void BalanceActivities_ListedPerUser_RemainingBalanceOfDeletedUserLogged()
        {
            IActivityFactory activities = quaravan.Core.DB.DataBase.ActivityFactory;
            IUser ida = quaravan.Core.DB.DataBase.UserFactory.Create("ida-act", UserCreatorType.INTERNAL);
            IUser jan = quaravan.Core.DB.DataBase.UserFactory.Create("jan-act", UserCreatorType.INTERNAL);
            ida.AccountingType = UserAccType.Balance;
            ida.SetBalance(300);
            activities.Create(ActivityType.AddBalance, ida, 200, 300, 100, "admin");
            activities.Create(ActivityType.AddBalance, jan, 50, 50, 0, "admin");
            quaravan.Core.DB.DataBase.UserFactory.Delete(new List<OID> { ida.Oid, jan.Oid }, "admin");

            var filter = new quaravan.Core.Report.ReportFilter { PeriodDateFrom = System.DateTime.Today.AddDays(-1), PeriodDateTo = System.DateTime.Today };
            filter.UserNames.Add("ida-act");
            Newtonsoft.Json.Linq.JObject page = activities.GetActivitiesForManagement(0, 10, "asc", "created", filter);
            Assert.Equal(2, (int)page["total"]);
            Assert.Equal(new[] { "AddBalance", "UserDeleted" }, page["entries"].Select(e => (string)e["type"]));
            Assert.All(page["entries"], e => Assert.Equal("admin", (string)e["exec_user"]));
            Assert.Equal("-300", ((string)page["entries"][1]["value"]).Replace(".00", "").Replace(",00", "").Trim());
            // no balance left: nothing logged at the deletion
            filter.UserNames[0] = "jan-act";
            Assert.Equal(1, (int)activities.GetActivitiesForManagement(0, 10, "asc", "created", filter)["total"]);
            Assert.Contains("jan-act", activities.GetUsersFromAllActivityRecords());
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class ManagementListTests
    {
        public ManagementListTests(DatabaseServerFixture server)
        {
        }

        /// <summary>The list request of the management page as the web server hands it in.</summary>
        private sealed class ListRequest : quaravan.Core.Web.IPaginatedListParameters
        {
            public int Skip { get; set; }
            public int Limit { get; set; }
            public List<OID> BlockedOids { get; } = new List<OID>();
            public List<string> SearchFields { get; } = new List<string> { "name" };
            public string SearchPattern { get; set; }
            public Map<string, string> Filters { get; } = new Map<string, string>();
            public string Sort { get; set; } = "false";
            public List<OID> CheckedOids { get; set; } = new List<OID>();
            public bool AreAllChecked { get; set; }
        }

        [Fact]
        public void Departments_SearchedPagedAndSorted_BatchSelectionAllButUnchecked()
        {
            IDepartmentFactory departments = quaravan.Core.DB.DataBase.DepartmentFactory;
            IDepartment a = departments.Create("Pagx A", DepartmentType.Internal, "");
            IDepartment b = departments.Create("pagx B", DepartmentType.Internal, "");
            IDepartment c = departments.Create("Pagx C", DepartmentType.Internal, "");
            IDepartment other = departments.Create("Zeta", DepartmentType.Internal, "pagx in the description only");

            Newtonsoft.Json.Linq.JObject page = departments.GetAll(new ListRequest { SearchPattern = "PAGX", Skip = 1, Limit = 1 });
            Assert.Equal(3, (long)page["maxEntries"]);
            Assert.Equal("pagx B", (string)page["values"].Single()["name"]);
            page = departments.GetAll(new ListRequest { SearchPattern = "pagx", Limit = 10, Sort = "true" });
            Assert.Equal(new[] { "Pagx C", "pagx B", "Pagx A" }, page["values"].Select(v => (string)v["name"]));

            List<OID> batch = departments.GetOidsForBatchOperation(new ListRequest { SearchPattern = "pagx", AreAllChecked = true, CheckedOids = new List<OID> { a.Oid } });
            Assert.Equal(new[] { b.Oid.ToString(), c.Oid.ToString() }, batch.Select(o => o.ToString()).OrderBy(o => o == b.Oid.ToString() ? 0 : 1));
            Assert.Equal(4, departments.Delete("admin", new List<OID> { a.Oid, b.Oid, c.Oid, other.Oid }));
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class ProjectTests
    {
        public ProjectTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void Projects_UserSeesOwnAndGlobal_FavouritesApart_SubprojectsFoundByDeepSearch()
        {
            IProjectFactory projects = quaravan.Core.DB.DataBase.ProjectFactory;
            IProject alpha = projects.Create("Alpha-prj", "open to all", true);
            IProject beta = projects.Create("Beta-prj", "assigned", false);
            IProject gamma = projects.Create("Gamma-prj", "other", false);
            Assert.True(gamma.AddSubproject("Delta-sub", "hidden below"));
            var none = new List<OID>();
            long count = 0;

            List<IProject> listed = projects.GetUserAndGlobal(none, new List<OID> { beta.Oid }, "", false, 0, 10, false, ref count);
            Assert.Equal(new[] { "Alpha-prj", "Beta-prj" }, listed.Select(p => p.Name).Where(n => n.EndsWith("-prj")));
            Assert.Equal(beta.Oid, projects.GetUserAndGlobal(new List<OID> { alpha.Oid }, new List<OID> { beta.Oid }, "", false, 0, 10, false, ref count).Single(p => p.Name.EndsWith("-prj")).Oid);
            Assert.Empty(projects.GetUserAndGlobal(none, new List<OID> { gamma.Oid }, "delta", false, 0, 10, false, ref count));
            Assert.Equal(gamma.Oid, projects.GetUserAndGlobal(none, new List<OID> { gamma.Oid }, "delta", true, 0, 10, false, ref count).Single().Oid);
            Assert.Equal(1, count);

            Assert.Equal(3, projects.Delete(new[] { alpha.Oid, beta.Oid, gamma.Oid }));
            Assert.Null(projects.FindByName("alpha-prj", true));
        }
    }
}

namespace DataBase.Tests
{
    [Collection("database")]
    public class CardProfileTests
    {
        public CardProfileTests(DatabaseServerFixture server)
        {
        }

        [Fact]
        public void CardProfile_StoredSettingsConvertTheCardNumber_OneDefaultAtATime()
        {
            ICardProfileFactory profiles = quaravan.Core.DB.DataBase.CardProfileFactory;
            ICardProfile reader = profiles.Create("Reader-Hall");
            reader.SkipFront = 2;
            reader.SkipRear = 1;
            reader.DataLength = 4;
            reader.Reverse = true;
            reader.Converter = CardProfileConvertType.ToDecimal;
            ICardProfile plain = profiles.Create("Reader-Plain");

            Assert.Equal("6922", profiles.FindByName("reader-hall", true).PrepareCardID("127.0.0.70", "xx0A1BZ"));
            Assert.Equal("AB12", profiles.PrepareDefaultCardID("127.0.0.70", "ab12"));

            reader.SetDefaultFlag(true);
            plain.SetDefaultFlag(true);
            Assert.Equal(plain.Oid, profiles.FindDefault().Oid);
            Assert.False(profiles.FindByName("Reader-Hall", false).DefaultProfile);
            Assert.Equal(2, profiles.Delete(new List<OID> { reader.Oid, plain.Oid }));
        }
    }
}
