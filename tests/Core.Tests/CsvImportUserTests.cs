using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class CsvImportUserTests
    {
        [Fact]
        public void UsersAreCreatedFromTheLinesAndALineWithoutNameIsReported()
        {
            TestConfigFactory.Register();
            var created = new Dictionary<string, IUser>();
            var departments = new List<string>();
            var events = new List<object[]>();
            var users = new Fake<IUserFactory>()
                .On("FindByName", a => created.ContainsKey((string)a[0]) ? created[(string)a[0]] : null)
                .On("Create", a =>
                {
                    var user = new Fake<IUser>().Set("Name", a[0]).Set("CreatorType", a[1]).Set("Login", new Fake<ILogin>().Object);
                    var department = (IDepartment)null;
                    user.On("SetDepartment", d => { department = (IDepartment)d[0]; return null; })
                        .On("GetDepartment", d => department);
                    created[(string)a[0]] = user.Object;
                    return user.Object;
                }).Object;
            var departmentFactory = new Fake<IDepartmentFactory>()
                .On("Create", a => { departments.Add((string)a[0]); return new Fake<IDepartment>().Set("Name", a[0]).Object; }).Object;
            var eventFactory = new Fake<IEventLogFactory>().On("Create", a => { events.Add(a); return null; }).Object;
            DataBase.RegisterFactories(null, null, null, null, null, null, departmentFactory, null, null, null, null,
                eventFactory, null, null, null, null, null, null, null, null, null, null, null, null,
                users, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[]
                {
                    "anna;Anna Berg;secret;;;;;Sales;;Balance",
                    ";No Name;pw",
                    "bob;Bob Stone",
                });
                Assert.True(new CsvImportUser().StartImport(file, CsvImportUser.Separator.Semicolon, true, "admin"));
                DateTime until = DateTime.Now.AddSeconds(20);
                while (CsvImportUser.Finished == DateTime.MinValue && DateTime.Now < until)
                    Thread.Sleep(50);
                while (CsvImportUser.IsRunning && DateTime.Now < until)
                    Thread.Sleep(50);

                Assert.Equal(3, CsvImportUser.TotalLines);
                Assert.Equal(2, CsvImportUser.ProcessedLines);
                Assert.Equal(new[] { "anna", "bob" }, new List<string>(created.Keys).ToArray());
                IUser anna = created["anna"];
                Assert.Equal("Anna Berg", anna.Fullname);
                Assert.Equal(UserCreatorType.IMPORT, anna.CreatorType);
                Assert.Equal(LoginType.Internal, anna.Login.Type);
                Assert.Equal("secret", anna.Login.Password);
                Assert.Equal(UserAccType.Balance, anna.AccountingType);
                Assert.Equal(new List<string> { "Sales" }, departments);
                Assert.Equal(UserAccType.None, created["bob"].AccountingType);

                // The line without a name is reported with its number, its password masked.
                var error = Assert.Single(events);
                Assert.Equal(EventType.Error, error[0]);
                Assert.Equal("event.csv_import.no_username", error[1]);
                Assert.Equal(new List<string> { "2 (;No Name;***)" }, error[2]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ProjectsAreImportedGlobalOrForTheNamedUserWithTheirDescriptionsAndSubprojects()
        {
            TestConfigFactory.Register();
            var projects = new Dictionary<string, (string description, bool global, List<string> subprojects)>();
            var annasProjects = new List<string>();
            var anna = new Fake<IUser>().Set("Name", "anna").Set("ProjectSettings", new Fake<IProjectSettings>()
                .On("AddProjects", a => { ((List<IProject>)a[0]).ForEach(p => annasProjects.Add(p.Name)); return null; }).Object).Object;
            SchedulerTests.Register(
                ("projectFactory", new Fake<IProjectFactory>().On("Create", a =>
                {
                    var entry = ((string)a[1], (bool)a[2], new List<string>());
                    projects[(string)a[0]] = entry;
                    return new Fake<IProject>().Set("Name", a[0]).On("AddSubproject", s => { entry.Item3.Add(s[0] + "|" + s[1]); return true; }).Object;
                }).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null).Object),
                ("eventLogFactory", new Fake<IEventLogFactory>().Object));

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[] { "Bridge (steel works);Pillars (north)", "Tunnel;;anna", "Road;;nobody" });
                Assert.True(new CsvImportProject().StartImport(file, CsvImportProject.Separator.Semicolon, CsvImportProject.DescriptionSeparator.RoundBrackets, "admin", false));
                DateTime until = DateTime.Now.AddSeconds(20);
                while (CsvImportProject.Finished == DateTime.MinValue && DateTime.Now < until)
                    Thread.Sleep(50);

                // A line for an unknown user imports nothing but counts as processed.
                Assert.Equal(3, CsvImportProject.ProcessedLines);
                Assert.Equal(("steel works", true), (projects["Bridge"].description, projects["Bridge"].global));
                Assert.Equal(new List<string> { "Pillars|north" }, projects["Bridge"].subprojects);
                Assert.False(projects["Tunnel"].global);
                Assert.False(projects.ContainsKey("Road"));
                Assert.Equal(new List<string> { "Tunnel" }, annasProjects);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
