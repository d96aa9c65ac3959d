using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.InstantPrint;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.DB.Rules;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class RemoverTests
    {
        /// <summary>A database id compared by its text, as the stored ones are.</summary>
        sealed class Id : OID
        {
            readonly string value;
            public Id(string value) { this.value = value; }
            public bool IsNull => false;
            public byte[] ToByteArray() => null;
            public bool Equals(OID other) => other?.ToString() == value;
            public override bool Equals(object other) => Equals(other as OID);
            public override int GetHashCode() => value.GetHashCode();
            public override string ToString() => value;
        }

        [Fact]
        public void ADeletedUserIsTakenOutOfPermissionsTeamPrintsRulesAndScheduledTasks()
        {
            TestConfigFactory.Register();
            OID a = new Id("a"), b = new Id("b"), c = new Id("c");
            var removed = new List<string>();
            var teamOfA = new Fake<ITeamprint>().Set("Users", new List<OID> { b, c })
                .On("RemoveUsers", x => { removed.Add("team:" + string.Join(",", (List<OID>)x[0])); return null; }).Object;
            var userA = new Fake<IUser>().Set("Name", "anna").Set("Teamprint", teamOfA).Object;
            var userC = new Fake<IUser>().Set("Name", "carl").Set("Teamprint", new Fake<ITeamprint>().Set("Users", new List<OID> { a }).Object).Object;
            var balanceTask = new Fake<ITask>().Set("Class", TaskType.BalanceTask).Set("Args", new Map<string, object> { { "users", "a,b,c" } }).Object;
            var quotaTask = new Fake<ITask>().Set("Class", TaskType.QuotaTask).Set("Args", new Map<string, object> { { "oids", "b" } }).Object;
            SchedulerTests.Register(
                ("jobFactory", new Fake<IJobFactory>().On("GetAllForUsers", x => new List<IJob>()).On("Delete", x => 0L).Object),
                ("permissionFactory", new Fake<IPermissionFactory>().On("DeleteAllForUsers", x => { removed.Add("permissions:" + x[0]); return 1L; }).Object),
                ("mailPrintFactory", new Fake<IMailPrintFactory>().Object),
                ("userFactory", new Fake<IUserFactory>().On("GetAllOids", x => new List<OID> { a, c }).On("FindByOID", x => x[0] == a ? userA : userC).Object),
                ("ruleFactory", new Fake<IRuleFactory>().On("DeleteUserIdsAction", x => { removed.Add("rule actions"); return 1L; })
                    .On("DeleteUserIdsApplier", x => { removed.Add("rule appliers"); return 1L; }).Object),
                ("taskFactory", new Fake<ITaskFactory>().On("GetAllForTypes", x => new List<ITask> { balanceTask, quotaTask }).Object),
                ("instantPrintFactory", new Fake<IInstantPrintFactory>().Object));

            Remover.DeleteUsers("admin", new List<OID> { b });

            Assert.Equal(new[] { "permissions:admin", "team:b", "rule actions", "rule appliers" }, removed.ToArray());
            Assert.Equal("a,c", balanceTask.Args.GetStringValue("users"));
            Assert.Equal("", quotaTask.Args.GetStringValue("oids"));
        }
    }
}
