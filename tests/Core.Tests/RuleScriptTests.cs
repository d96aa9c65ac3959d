using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.DB.Rules;
using quaravan.Core.Rules;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class RuleScriptTests
    {
        static IRule Rule(string name, RuleConditionType condition, string value, RuleActionType action)
        {
            return new Fake<IRule>().Set("Name", name)
                .Set("Condition", new Fake<IRuleCondition>().Set("Type", condition).Set("Value", value).Object)
                .Set("Action", new Fake<IRuleAction>().Set("Type", action).Object).Object;
        }

        static IJob Job(string id, string document, int pages, int copies)
        {
            return new Fake<IJob>().Set("JobId", id).Set("UserName", "anna").Set("DocumentName", document)
                .Set("Pages", pages).Set("Copies", copies).Set("Client", "pc-7").Object;
        }

        [Fact]
        public void TheRulesBecomeOnePythonScriptWhoseActionsReachTheJobsTheyMatch()
        {
            TestConfigFactory.Register();
            string stored = null;
            var rules = new List<IRule>
            {
                Rule("long jobs \"duplex\"", RuleConditionType.PagesLarger, "10", RuleActionType.ConvertToDuplex),
                Rule("pdf in b/w", RuleConditionType.DocumentNameEndsWith, ".PDF", RuleActionType.ConvertToBW),
            };
            IJob big = Job("J-1", "Report.pdf", 6, 2), small = Job("J-2", "letter.pdf", 3, 1), other = Job("J-3", "notes.txt", 4, 1);
            var jobs = new Dictionary<string, IJob> { { "J-1", big }, { "J-2", small }, { "J-3", other } };
            SchedulerTests.Register(
                ("ruleFactory", new Fake<IRuleFactory>().On("GetAll", a => rules).On("WriteScript", a => { stored = (string)a[0]; return null; }).On("ReadScript", a => stored).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => jobs[(string)a[0]]).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByName", a => new Fake<IUser>().Set("Name", "anna").Object).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => new Fake<IQueue>().Set("Name", "follow-me").Object).Object));

            string script = PythonScript.GenerateScript();
            Assert.Equal(stored, script);
            foreach (IJob job in jobs.Values)
                PythonScript.RunScript(job, script);

            // 6 pages x 2 copies = 12 > 10 and a .pdf name: both rules.
            Assert.True(big.ScriptConvertToDuplex);
            Assert.True(big.ScriptConvertToBW);
            // 3 pages: only the name rule.
            Assert.False(small.ScriptConvertToDuplex);
            Assert.True(small.ScriptConvertToBW);
            Assert.False(other.ScriptConvertToDuplex || other.ScriptConvertToBW);

            // A number condition that is no number never reaches the stored script.
            rules.Add(Rule("bad", RuleConditionType.PagesSmaller, "ten", RuleActionType.Delete));
            Assert.Throws<FormatException>(() => PythonScript.GenerateScript());
            Assert.Equal(script, stored);
        }

        [Fact]
        public void ARuleOnTheReceiveTimeLeavesTheOtherRulesRunning()
        {
            TestConfigFactory.Register();
            string stored = null;
            var rules = new List<IRule>
            {
                Rule("old jobs", RuleConditionType.DateBefore, "2024-01-01", RuleActionType.Delete),
                Rule("pdf in b/w", RuleConditionType.DocumentNameEndsWith, ".pdf", RuleActionType.ConvertToBW),
            };
            IJob job = Job("J-4", "plan.pdf", 2, 1);
            SchedulerTests.Register(
                ("ruleFactory", new Fake<IRuleFactory>().On("GetAll", a => rules).On("WriteScript", a => { stored = (string)a[0]; return null; }).On("ReadScript", a => stored).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => job).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByName", a => new Fake<IUser>().Set("Name", "anna").Object).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => new Fake<IQueue>().Set("Name", "follow-me").Object).Object));

            PythonScript.RunScript(job, PythonScript.GenerateScript());

            Assert.True(job.ScriptConvertToBW);
        }

        [Fact]
        public void ARuleWhoseTargetQueueWasDeletedLeavesTheOtherRulesRunning()
        {
            TestConfigFactory.Register();
            string stored = null;
            var rules = new List<IRule>
            {
                Rule("to the old queue", RuleConditionType.PagesLarger, "1", RuleActionType.MoveTo),
                Rule("pdf in b/w", RuleConditionType.DocumentNameEndsWith, ".pdf", RuleActionType.ConvertToBW),
            };
            IJob job = Job("J-5", "plan.pdf", 2, 1);
            OID deleted = new Fake<OID>().Object;
            SchedulerTests.Register(
                ("ruleFactory", new Fake<IRuleFactory>().On("GetAll", a => rules).On("WriteScript", a => { stored = (string)a[0]; return null; }).On("ReadScript", a => stored).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => job).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByName", a => new Fake<IUser>().Set("Name", "anna").Object).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => a[0] == deleted ? null : new Fake<IQueue>().Set("Name", "follow-me").Object).Object),
                ("oidFactory", new Fake<OIDFactory>().On("Parse", a => deleted).Object));

            PythonScript.RunScript(job, PythonScript.GenerateScript());

            Assert.True(job.ScriptConvertToBW);
        }

        [Fact]
        public void ARuleNameWithALineBreakKeepsTheScriptValid()
        {
            TestConfigFactory.Register();
            string stored = null;
            var rules = new List<IRule> { Rule("pdf\r\nin b/w", RuleConditionType.DocumentNameEndsWith, ".pdf", RuleActionType.ConvertToBW) };
            IJob job = Job("J-6", "plan.pdf", 2, 1);
            SchedulerTests.Register(
                ("ruleFactory", new Fake<IRuleFactory>().On("GetAll", a => rules).On("WriteScript", a => { stored = (string)a[0]; return null; }).On("ReadScript", a => stored).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => job).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByName", a => new Fake<IUser>().Set("Name", "anna").Object).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => new Fake<IQueue>().Set("Name", "follow-me").Object).Object));

            PythonScript.RunScript(job, PythonScript.GenerateScript());

            Assert.True(job.ScriptConvertToBW);
        }

        [Fact]
        public void ARuleWhoseUsersWereAllDeletedActsOnNoJob()
        {
            TestConfigFactory.Register();
            string stored = null;
            IRule rule = new Fake<IRule>().Set("Name", "bob's pdf in b/w").Set("Users", new List<OID> { new Fake<OID>().Object })
                .Set("Condition", new Fake<IRuleCondition>().Set("Type", RuleConditionType.DocumentNameEndsWith).Set("Value", ".pdf").Object)
                .Set("Action", new Fake<IRuleAction>().Set("Type", RuleActionType.ConvertToBW).Object).Object;
            IJob job = Job("J-7", "plan.pdf", 2, 1);
            SchedulerTests.Register(
                ("ruleFactory", new Fake<IRuleFactory>().On("GetAll", a => new List<IRule> { rule }).On("WriteScript", a => { stored = (string)a[0]; return null; }).On("ReadScript", a => stored).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => job).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByName", a => new Fake<IUser>().Set("Name", "anna").Object).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => new Fake<IQueue>().Set("Name", "follow-me").Object).Object));

            // The rule's only user is gone: anna's job stays as it is.
            PythonScript.RunScript(job, PythonScript.GenerateScript());

            Assert.False(job.ScriptConvertToBW);
        }
    }
}
