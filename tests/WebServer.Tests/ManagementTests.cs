using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    /// <summary>The management pages' Ajax jobs, one test each, as the console's pages call them.</summary>
    public partial class WebServerTests
    {
        private static string Hex(string text) => string.Concat(text.Select(c => ((int)c).ToString("x2")));

        [Fact]
        public void ASessionIsFoundByCookieOrSidUntilSignOutAndTheLanguageListNeedsNone()
        {
            JObject languages = Ajax(Browser(), Management, "GetLang");
            Assert.True(((JObject)languages["languages"]).Count > 0);
            Assert.False(languages.ContainsKey("authorized"));

            var admin = Browser();
            string sid = (string)SignIn(admin, Management, WebServerFixture.Admin, AdminPassword)["sid"];
            Assert.False(Ajax(Browser(), Management, "UserGetAll", "sid", sid).ContainsKey("siderr"));
            Assert.True((bool)Ajax(admin, Management, "DoLogout")["siderr"]);
            Assert.True((bool)Ajax(admin, Management, "UserGetAll")["siderr"]);
            Assert.True((bool)Ajax(Browser(), Management, "UserGetAll", "sid", sid)["siderr"]);
        }

        [Fact]
        public void AProjectGetsASubprojectAndAUserIsEditedAndRemoved()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "paul", "fullname", "Paul P", "pass", B64("paul-pass-1"), "confirm", B64("paul-pass-1"), "email", "paul@example.org")["oid"];
            string oid = (string)Ajax(admin, Management, "ProjectAddProject", "name", "Bridge", "desc", "first", "global", "false")["oid"];
            Assert.Contains("Bridge", (string)Ajax(admin, Management, "ProjectAddProject", "name", "Bridge")["msg"]);

            Ajax(admin, Management, "ProjectAddSubproject", "oid", oid, "name", "Pillar", "desc", "north");
            Ajax(admin, Management, "ProjectAddUsers", "oid", oid, "users", user);
            Ajax(admin, Management, "ProjectDoEdit", "oid", oid, "type", "projectdescription", "value", "second");
            JObject project = Ajax(admin, Management, "ProjectGetProject", "oid", oid);
            Assert.Equal("second", (string)project["description"]);
            Assert.Equal("Pillar", (string)project["subprojects"][0]["name"]);
            Assert.Equal(user, (string)project["users"][0]["oid"]);
            Assert.Contains("Bridge", Ajax(admin, Management, "ProjectGetProjectList", "pattern", "Bridge", "searchFields", "name").ToString());

            Ajax(admin, Management, "ProjectRemoveProjects", "oids", oid);
            Assert.Empty(Ajax(admin, Management, "ProjectGetProject", "oid", oid));
        }

        [Fact]
        public void ACardProfileConvertsATestNumberAsItsSettingsSay()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "CardCreateProfile", "name", "Badge")["oid"];
            Assert.Equal("error", (string)Ajax(admin, Management, "CardCreateProfile", "name", "Badge")["msg_state"]);

            Assert.Equal("2", (string)Ajax(admin, Management, "CardChangeSetting", "oid", oid, "name", "skipFront", "value", "2")["value"]);
            Ajax(admin, Management, "CardChangeSetting", "oid", oid, "name", "converter", "value", "ToDecimal");
            JObject test = Ajax(admin, Management, "CardMakeTest", "oid", oid, "data", "xx0A1B");
            Assert.Equal(Hex("0A1B"), (string)test["testSkipFront"]);
            Assert.Equal(Hex("2587"), (string)test["testConverter"]);

            Ajax(admin, Management, "CardRemoveProfile", "oid", oid);
            Assert.DoesNotContain(oid, Ajax(admin, Management, "CardGetAll").ToString());
        }

        [Fact]
        public void APriceTableIsAddedChangedAndRemoved()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "PriceTableAddPriceTable", "name", "Colour office", "description", "first")["oid"];
            Assert.Equal("error", (string)Ajax(admin, Management, "PriceTableAddPriceTable", "name", "Colour office")["msg_state"]);

            Ajax(admin, Management, "PriceTableChangeSetting", "oid", oid, "name", "printA4Quota", "value", "120");
            Ajax(admin, Management, "PriceTableChangeSetting", "oid", oid, "name", "description", "value", "second");
            JObject table = Ajax(admin, Management, "PriceTableGetPriceTable", "oid", oid);
            Assert.Equal(120, (int)table["printA4Quota"]);
            Assert.Equal("second", (string)table["description"]);
            Assert.Contains("Colour office", Ajax(admin, Management, "PriceTablesGetAll").ToString());

            Ajax(admin, Management, "PriceTableRemovePriceTable", "oid", oid);
            Assert.DoesNotContain("Colour office", Ajax(admin, Management, "PriceTablesGetAll").ToString());
        }

        [Fact]
        public void AnSnmpTableIsExportedToXmlRemovedAndImportedBack()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "SnmpTableAddSnmpTable", "name", "BrandX", "description", "first")["oid"];
            Assert.Equal("1.3.6.1.4.1.9.1", (string)Ajax(admin, Management, "SnmpTableChangeSetting", "oid", oid, "name", "printA4", "value", "1.3.6.1.4.1.9.1")["value"]);
            Assert.Equal("error", (string)Ajax(admin, Management, "SnmpTableChangeSetting", "oid", oid, "name", "noSuchField", "value", "1")["msg_state"]);

            Assert.True((bool)Ajax(admin, Management, "SnmpTableExport", "oid", oid)["export"]);
            Ajax(admin, Management, "SnmpTableRemoveSnmpTable", "oid", oid);
            Assert.DoesNotContain("BrandX", Ajax(admin, Management, "SnmpTableGetAll").ToString());
            Assert.Contains("BrandX", Ajax(admin, Management, "SnmpTableGetAllTableNames").ToString());

            string imported = (string)Ajax(admin, Management, "SnmpTableImportXMLSnmpTable", "names", "BrandX", "description", "again")["oid"];
            Assert.Equal("1.3.6.1.4.1.9.1", (string)Ajax(admin, Management, "SnmpTableGetSnmpTable", "oid", imported)["printA4"]);
        }

        [Fact]
        public void ANetworkCardReaderIsCreatedOnceListedAndRemoved()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "NetcardCreateNetcard", "ip", "127.0.0.9", "description", "door")["oid"];
            Assert.Equal("error", (string)Ajax(admin, Management, "NetcardCreateNetcard", "ip", "127.0.0.9")["msg_state"]);
            Assert.Contains("127.0.0.9", Ajax(admin, Management, "NetcardGetAll").ToString());

            Ajax(admin, Management, "NetcardRemoveNetcard", "oid", oid);
            Assert.DoesNotContain("127.0.0.9", Ajax(admin, Management, "NetcardGetAll").ToString());
        }
    
        [Fact]
        public void AScheduledQuotaTaskIsAddedChangedRunNowAndRemoved()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "quinn", "fullname", "Quinn Q", "pass", B64("quinn-pass-1"), "confirm", B64("quinn-pass-1"), "email", "quinn@example.org")["oid"];
            string oid = (string)Ajax(admin, Management, "SchedulesAddScheduleTask", "name", "Monthly quota", "desc", "first", "type", "quota_user")["oid"];
            Assert.Equal("error", (string)Ajax(admin, Management, "SchedulesAddScheduleTask", "name", "Monthly quota", "type", "quota_user")["msg_state"]);
            Assert.Equal("error", (string)Ajax(admin, Management, "SchedulesAddScheduleTask", "name", "Other", "type", "no_such_type")["msg_state"]);
            Assert.Contains("Monthly quota", Ajax(admin, Management, "SchedulesGetAllTasks").ToString());

            Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "accounting_type", "value", "Quota");
            Ajax(admin, Management, "SchedulesChangeSetting", "oid", oid, "name", "quota.value", "value", "7");
            Assert.False(Ajax(admin, Management, "SchedulesExecuteTask", "oid", oid).ContainsKey("msg_state"));
            JToken total = Ajax(admin, Management, "UserGetUser", "oid", user)["quotas"].First(q => (string)q["name"] == "total");
            Assert.Equal(7, (int)total["value"]);
            Assert.Equal("addtotal", (string)Ajax(admin, Management, "SchedulesGetTaskData", "oid", oid)["quota"]["action"]);

            Assert.True((bool)Ajax(admin, Management, "SchedulesRemoveTask", "oid", oid)["ok"]);
            Assert.DoesNotContain("Monthly quota", Ajax(admin, Management, "SchedulesGetAllTasks").ToString());
        }

        /// <summary>The balance task is a Pro job: the test sets the installation Pro (as a licensed one has it).</summary>
        [Fact]
        public void AScheduledBalanceTaskAddsBalanceToItsUsersWhenRunNow()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "bella", "fullname", "Bella B", "pass", B64("bella-pass-1"), "confirm", B64("bella-pass-1"), "email", "bella@example.org")["oid"];
            System.Type installation = typeof(quaravan.Core.App.Config).Assembly.GetType("quaravan.Core.App.Installation");
            object instance = installation.GetMethod("GetInstance", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            FieldInfo pro = installation.GetField("pro", BindingFlags.NonPublic | BindingFlags.Instance);
            pro.SetValue(instance, true);
            try
            {
                string oid = (string)Ajax(admin, Management, "SchedulesAddScheduleTask", "name", "Monthly balance", "type", "balance")["oid"];
                Assert.Contains("Monthly balance", Ajax(admin, Management, "SchedulesGetAllTasks").ToString());
                Ajax(admin, Management, "SchedulesChangeSetting", "oid", oid, "name", "balance.allusers", "value", "Users");
                Ajax(admin, Management, "SchedulesChangeSetting", "oid", oid, "name", "balance.addUsers", "value", user);
                Ajax(admin, Management, "SchedulesChangeSetting", "oid", oid, "name", "balance.value", "value", "5");
                Assert.Equal(user, (string)Ajax(admin, Management, "SchedulesGetTaskData", "oid", oid)["balance"]["users"][0]["oid"]);
                int before = quaravan.Core.DB.DataBase.UserFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(user)).Balance.Value;

                Assert.False(Ajax(admin, Management, "SchedulesExecuteTask", "oid", oid).ContainsKey("msg_state"));
                Assert.Equal(before + 5, quaravan.Core.DB.DataBase.UserFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(user)).Balance.Value);
            }
            finally
            {
                pro.SetValue(instance, false);
            }
        }

        /// <summary>Job rules, report tasks and IPP queues are Pro jobs: without a Pro licence each is refused.</summary>
        [Fact]
        public void ProJobsAreRefusedWithoutAProLicence()
        {
            var admin = Admin();
            string proOnly = quaravan.Core.Misc.Text.GetText("index.error.only.pro.version", quaravan.Core.App.Config.Language);
            Assert.Equal(proOnly, (string)Ajax(admin, Management, "RulesAddRule", "name", "Secret documents")["msg_text"]);
            Assert.Equal(proOnly, (string)Ajax(admin, Management, "QueueDoAddIppQueue", "name", "Hall", "type", "Virtual")["msg_text"]);
            Assert.Equal("only for Pro version", (string)Ajax(admin, Management, "SchedulesAddScheduleTask", "name", "Report", "type", "report")["msg_text"]);
        }

        /// <summary>A built-in report and the activity log are exported to CSV files the browser then downloads.</summary>
        [Fact]
        public void AReportAndTheActivityLogAreExportedToDownloadableCsvFiles()
        {
            var admin = Admin();
            string report = (string)Ajax(admin, Management, "ReportGetAll").SelectTokens("$..oid").First();
            string file = (string)Ajax(admin, Management, "ReportGenerate", "oid", report, "type", "Csv")["file"];
            Assert.StartsWith("/tmp/", file);
            Assert.EndsWith(".csv", file);
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.GetAsync(Url(Management, file)).Result.StatusCode);

            Assert.Equal(0, (int)Ajax(admin, Management, "ActivityGetAll", "skip", "0", "limit", "10")["total"]);
            string activities = (string)Ajax(admin, Management, "ActivityExport", "type", "csv")["file"];
            Assert.StartsWith("/tmp/", activities);
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.GetAsync(Url(Management, activities)).Result.StatusCode);
        }

        [Fact]
        public void TheDashboardListsTheEventLogOfATimeFrameKeepsItsCleanerTimeAndClearsIt()
        {
            var admin = Admin();
            quaravan.Core.Misc.EventLogger.Info("schedules.task.execute.run", "Nightly (QuotaTask)");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string from = (now - 3600000).ToString(), to = (now + 3600000).ToString();
            Assert.Contains("Nightly (QuotaTask)", Ajax(admin, Management, "DashboardEventLogGetAllForTimeFrame", "fromTime", from, "toTime", to)["messages"].ToString());

            Ajax(admin, Management, "DashboardEventLogChangeCleanerTime", "value", "48");
            Assert.Equal(48, (int)Ajax(admin, Management, "DashboardEventLogGetAllForTimeFrame", "fromTime", from, "toTime", to)["cleaner_time"]);
            Ajax(admin, Management, "DashboardEventLogRemove");
            Assert.Empty(Ajax(admin, Management, "DashboardEventLogGetAllForTimeFrame", "fromTime", from, "toTime", to)["messages"]);
        }

        [Fact]
        public void TheSelectionListsOfferUsersDepartmentsProjectsAndFormatsMatchingAPattern()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "selma", "fullname", "Selma S", "pass", B64("selma-pass-1"), "confirm", B64("selma-pass-1"), "email", "selma@example.org")["oid"];
            string department = (string)Ajax(admin, Management, "DepartmentAddDepartment", "name", "Selection dept", "desc", "")["oid"];
            string project = (string)Ajax(admin, Management, "ProjectAddProject", "name", "Selection project", "desc", "")["oid"];

            Assert.Contains(user, Ajax(admin, Management, "GeneralGetUsersForSelection", "pattern", "selma").ToString());
            Assert.DoesNotContain(user, Ajax(admin, Management, "GeneralGetUsersForSelection", "pattern", "selma", "blockedOids", user).ToString());
            Assert.Contains(department, Ajax(admin, Management, "GeneralGetDepartmentsForSelection", "pattern", "selection").ToString());
            Assert.Contains(project, Ajax(admin, Management, "GeneralGetProjectsForSelection", "pattern", "selection").ToString());
            JObject formats = Ajax(admin, Management, "GeneralGetFormatsForSelection", "pattern", "a4", "blockedOids", "A4");
            Assert.DoesNotContain("\"A4\"", formats["entries"].ToString());
            Assert.Contains("A4", formats["entries"].ToString());
        }

        [Fact]
        public void AMobileReleaseCodeIsCreatedPrintedOnAQrSheetAndRemoved()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "MobilePrint_MobileReleaseCreateMobileRelease", "name", "Lobby")["oid"];
            Assert.False(string.IsNullOrEmpty(oid));
            Assert.Equal("error", (string)Ajax(admin, Management, "MobilePrint_MobileReleaseCreateMobileRelease", "name", "Lobby")["msg_state"]);
            Assert.Contains("Lobby", Ajax(admin, Management, "MobilePrint_MobileReleaseGetAll").ToString());

            string sheet = (string)Ajax(admin, Management, "MobilePrint_MobileReleasePrintGenerate", "type", "html")["file"];
            Assert.StartsWith("/", sheet);
            Assert.Contains("Lobby", admin.GetStringAsync(Url(Management, sheet)).Result);

            Assert.True((bool)Ajax(admin, Management, "MobilePrint_MobileReleaseRemoveMobileRelease", "oid", oid)["ok"]);
            Assert.DoesNotContain("Lobby", Ajax(admin, Management, "MobilePrint_MobileReleaseGetAll").ToString());
        }

        /// <summary>
        /// A mail print account's connection test against a POP3 mailbox (Debian's dovecot) holding one mail: behind the
        /// licence check (Pro, set by the test; Demo refuses new accounts) the answer tells the count after one full
        /// stop.
        /// </summary>
        [Fact]
        public void AMailPrintAccountsConnectionTestCountsTheMailboxsMessages()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "webserver-mail-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir, "mail", "popbox", "new"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "mail", "popbox", "new", "1.mail"), "From: anna@mail.test\r\nSubject: plan\r\n\r\nplease print\r\n");
            System.Diagnostics.Process.Start("chmod", "-R 1777 \"" + System.IO.Path.Combine(dir, "mail") + "\"").WaitForExit();
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "users"), "popbox:{PLAIN}pw-pop\n");
            int port = FreePort();
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "dovecot.conf"), string.Join("\n",
                "base_dir = " + dir + "/run", "state_dir = " + dir + "/state", "log_path = " + dir + "/dovecot.log",
                "protocols = pop3", "listen = 127.0.0.1", "ssl = no", "disable_plaintext_auth = no",
                "mail_location = maildir:" + dir + "/mail/%u", "pop3_uidl_format = %08Xu%08Xv",
                "passdb {", "driver = passwd-file", "args = scheme=PLAIN " + dir + "/users", "}",
                "userdb {", "driver = static", "args = uid=nobody gid=nogroup home=" + dir + "/mail/%u", "}",
                "service pop3-login {", "chroot =", "inet_listener pop3 {", "port = " + port, "}", "inet_listener pop3s {", "port = 0", "}", "}",
                "service anvil {", "chroot =", "}", ""));
            var dovecot = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dovecot", "-F -c \"" + System.IO.Path.Combine(dir, "dovecot.conf") + "\"") { UseShellExecute = false });
            var installation = quaravan.Core.App.Installation.GetInstance();
            var pro = typeof(quaravan.Core.App.Installation).GetField("pro", BindingFlags.NonPublic | BindingFlags.Instance);
            pro.SetValue(installation, true);
            try
            {
                WaitForPort(port);
                var admin = Admin();
                string oid = (string)Ajax(admin, Management, "MobilePrint_MailPrintCreateOne", "name", "Print inbox", "protocol", "POP3")["oid"];
                foreach (var (name, value) in new[] { ("pop3.hostname", "127.0.0.1"), ("pop3.port", port.ToString()), ("pop3.username", "popbox"), ("pop3.password", B64("pw-pop")) })
                    Ajax(admin, Management, "MobilePrint_MailPrintDoChange", "oid", oid, "name", name, "value", value);

                Assert.Equal("The connection test succeeded. Count of messages: 1", (string)Ajax(admin, Management, "MobilePrint_MailPrintTestConnection", "oid", oid)["msg_text"]);
                Ajax(admin, Management, "MobilePrint_MailPrintRemoveOne", "oid", oid);
            }
            finally
            {
                pro.SetValue(installation, false);
                dovecot.Kill();
                dovecot.WaitForExit(10000);
                try { System.IO.Directory.Delete(dir, true); } catch (System.Exception) { }
            }
        }

        /// <summary>The browser extension's endpoint: closed until switched on, then it answers a known user's print identity.</summary>
        [Fact]
        public void TheBrowserExtensionEndpointAnswersAKnownUserOnceSwitchedOn()
        {
            var admin = Admin();
            Ajax(admin, Management, "UserAddUser", "name", "chris", "fullname", "Chris C", "pass", B64("chris-pass-1"), "confirm", B64("chris-pass-1"), "email", "chris@example.org");
            System.Func<string, JObject> extension = body => JObject.Parse(new System.Net.Http.HttpClient().PostAsync(Url(Management, "/chrome"),
                new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result);

            Ajax(admin, Management, "SettingDoChange", "name", "chrome.chrome_enabled", "value", "false");
            Assert.Equal("Chrome is disabled", (string)extension("query=ChromeGetUserInfo&email=chris@example.org")["msg_text"]);
            Ajax(admin, Management, "SettingDoChange", "name", "chrome.chrome_enabled", "value", "true");
            Assert.Equal("chris", (string)extension("query=ChromeGetUserInfo&email=chris@example.org")["userInfo"]["jobUserName"]);
            Assert.Equal("error", (string)extension("query=ChromeGetUserInfo&email=nobody@example.org")["msg_state"]);
        }

        /// <summary>An EBX device gets its default permission, then one for a user, which is listed and removed again.</summary>
        [Fact]
        public void AUserIsGrantedAndDeniedAPermissionForAnEbxDevice()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "pia", "fullname", "Pia P", "pass", B64("pia-pass-12"), "confirm", B64("pia-pass-12"), "email", "pia@example.org")["oid"];
            string device = (string)Ajax(admin, Management, "EbxAddDevice", "type", "Ebx", "ip", "127.0.0.6", "port", "80", "portSsl", "443", "isOffline", "true")["oid"];

            Assert.Contains(device, Ajax(admin, Management, "PermissionGetEbxList").ToString());
            Assert.Equal(device, (string)Ajax(admin, Management, "PermissionAddEbx", "oids", device)["show"]);
            Assert.DoesNotContain(device, Ajax(admin, Management, "PermissionGetEbxList").ToString());
            Assert.Equal(user, (string)Ajax(admin, Management, "PermissionAddUser", "leftOid", device, "tabType", "Ebx", "oids", user)["show"]);
            JObject rights = Ajax(admin, Management, "PermissionGetRightList", "leftOid", device, "tabType", "Ebx");
            Assert.False(string.IsNullOrEmpty((string)rights["default_oid"]), rights.ToString());
            JToken granted = rights["users"].Single(u => (string)u["id"] == user);

            Ajax(admin, Management, "PermissionRemovePermissions", "oids", (string)granted["oid"]);
            Assert.Empty(Ajax(admin, Management, "PermissionGetRightList", "leftOid", device, "tabType", "Ebx")["users"]);
        }

        /// <summary>A CSV file of users is uploaded (multipart, as a browser sends it: the boundary unquoted) and imported; the import's status ends "not running".</summary>
        [Fact]
        public void AUserCsvFileIsUploadedAndImported()
        {
            var admin = Admin();
            var form = new System.Net.Http.MultipartFormDataContent("csv-upload-boundary");
            form.Headers.Remove("Content-Type");
            form.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=csv-upload-boundary");
            form.Add(new System.Net.Http.StringContent("UserCsvImportUpload"), "\"query\"");
            form.Add(new System.Net.Http.StringContent("users.csv"), "\"filename\"");
            form.Add(new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("ida;Ida Imported;ida-pass-1\r\njon;Jon Imported\r\n")), "\"file\"", "\"users.csv\"");
            JObject uploaded = JObject.Parse(admin.PostAsync(Url(Management, "/ajax"), form).Result.Content.ReadAsStringAsync().Result);
            Assert.False(string.IsNullOrEmpty((string)uploaded["uniqueFilePath"]), uploaded.ToString());

            Assert.Empty(Ajax(admin, Management, "UserCsvImport", "separator", "Semicolon"));
            var deadline = System.DateTime.Now.AddSeconds(10);
            while ((string)Ajax(admin, Management, "UserCsvImportStatus")["running"] == "true" && System.DateTime.Now < deadline) { }
            Assert.Contains("Ida Imported", Ajax(admin, Management, "UserGetAll", "pattern", "ida").ToString());
            Assert.Contains("Jon Imported", Ajax(admin, Management, "UserGetAll", "pattern", "jon").ToString());
        }

        /// <summary>A file is uploaded as HttpClient sends it, the boundary quoted: the upload arrives.</summary>
        [Fact]
        public void AFileUploadWhoseBoundaryIsQuotedArrives()
        {
            var form = new System.Net.Http.MultipartFormDataContent("quoted-boundary");
            form.Add(new System.Net.Http.StringContent("UserCsvImportUpload"), "\"query\"");
            form.Add(new System.Net.Http.StringContent("users.csv"), "\"filename\"");
            form.Add(new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("eve;Eve Quoted\r\n")), "\"file\"", "\"users.csv\"");
            JObject uploaded = JObject.Parse(Admin().PostAsync(Url(Management, "/ajax"), form).Result.Content.ReadAsStringAsync().Result);
            Assert.False(string.IsNullOrEmpty((string)uploaded["uniqueFilePath"]), uploaded.ToString());
        }

        /// <summary>An LDAP domain is stored only after its server answered: one that cannot be reached is refused.</summary>
        [Fact]
        public void AnLdapDomainWhoseServerCannotBeReachedIsRefusedAndNotStored()
        {
            var admin = Admin();
            JObject refused = Ajax(admin, Management, "DomainDoAddLdapDomain", "name", "corp", "host", "127.0.0.1", "port", FreePort().ToString(), "ssl", "false", "admin", B64("cn=admin"), "pass", B64("secret"), "basisdn", "dc=corp");
            Assert.Equal("error", (string)refused["msg_state"]);
            Assert.NotEqual(quaravan.Core.Misc.Text.GetText("index.error.only.pro.version", quaravan.Core.App.Config.Language), (string)refused["msg_text"]);
            Assert.Equal("empty data given", (string)Ajax(admin, Management, "DomainDoAddLdapDomain", "name", "corp", "host", "127.0.0.1", "port", "389")["msg_text"]);
            Assert.DoesNotContain("corp", Ajax(admin, Management, "DomainGetAllDomains").ToString());
        }

        /// <summary>A mail template replaces a context's default text until it is removed again.</summary>
        [Fact]
        public void AMailTemplateIsStoredReadAndRemoved()
        {
            var admin = Admin();
            const string context = "template_userportal_reset_password";
            string standard = (string)Ajax(admin, Management, "SettingGetMailTemplate", "context", context)["html_data"];
            var template = new JObject { { "context", context }, { "enabled", true }, { "subject", "Reset" }, { "html_data", "<p>Reset {link}</p>" } }.ToString();

            Assert.Equal("Reset", (string)Ajax(admin, Management, "SettingSetMailTemplate", "response", template)["subject"]);
            JObject stored = Ajax(admin, Management, "SettingGetMailTemplate", "context", context);
            Assert.Equal("<p>Reset {link}</p>", (string)stored["html_data"]);
            Assert.True((bool)stored["enabled"]);
            Assert.Equal("error", (string)Ajax(admin, Management, "SettingGetMailTemplate", "context", "no_such_context")["msg_state"]);

            Ajax(admin, Management, "SettingRemoveMailTemplate", "response", template);
            Assert.Equal(standard, (string)Ajax(admin, Management, "SettingGetMailTemplate", "context", context)["html_data"]);
        }

        [Fact]
        public void AUserJoinsADepartmentAndLeavesIt()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "dora", "fullname", "Dora D", "pass", B64("dora-pass-12"), "confirm", B64("dora-pass-12"), "email", "dora@example.org")["oid"];
            string department = (string)Ajax(admin, Management, "DepartmentAddDepartment", "name", "Sales", "desc", "")["oid"];
            System.Func<string> departmentOfDora = () => (string)Ajax(admin, Management, "DepartmentGetAllUsers")["users"].Single(u => (string)u["oid"] == user)["department"];
            string without = departmentOfDora();

            Assert.Empty(Ajax(admin, Management, "DepartmentAddUsers", "oid", department, "users", user));
            Assert.Equal(department, (string)Ajax(admin, Management, "UserGetUser", "oid", user)["department"]);
            Assert.NotEqual(without, departmentOfDora());

            Assert.Empty(Ajax(admin, Management, "DepartmentRemoveUsers", "users", user));
            Assert.Equal(without, departmentOfDora());
            Assert.Equal("error", (string)Ajax(admin, Management, "DepartmentRemoveUsers")["msg_state"]);
        }

        /// <summary>A LoadUp terminal is created once per address, gets the collector every terminal shares, and is removed.</summary>
        [Fact]
        public void ALoadUpTerminalIsCreatedGetsTheCollectorAndIsRemoved()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "LoadUpCreateLoadUp", "ip", "127.0.0.7", "device_id", "LU-1")["oid"];
            Assert.Equal("error", (string)Ajax(admin, Management, "LoadUpCreateLoadUp", "ip", "127.0.0.7", "device_id", "LU-2")["msg_state"]);
            Assert.Contains("127.0.0.7", Ajax(admin, Management, "LoadUpGetAll").ToString());

            Ajax(admin, Management, "LoadUpAddCollector", "collector_name", "cashier", "collector_pass", "c-pass");
            Assert.Equal(new[] { "cashier", "c-pass" }, Ajax(admin, Management, "LoadUpGetCollector")["collector"].Select(c => (string)c));

            Ajax(admin, Management, "LoadUpRemoveLoadUp", "oid", oid);
            Assert.DoesNotContain("127.0.0.7", Ajax(admin, Management, "LoadUpGetAll").ToString());
        }

        /// <summary>An ESF device is added (offline: no app installed) once per address and listed.</summary>
        [Fact]
        public void AnEsfDeviceIsAddedOncePerAddressAndListed()
        {
            var admin = Admin();
            JObject added = Ajax(admin, Management, "EsfAddDevice", "ip", "127.0.0.8", "isOffline", "true", "desc", "Copy room");
            Assert.False(string.IsNullOrEmpty((string)added["oid"]), added.ToString());
            Assert.Equal("error", (string)Ajax(admin, Management, "EsfAddDevice", "ip", "127.0.0.8", "isOffline", "true")["msg_state"]);
            Assert.Contains((string)added["oid"], Ajax(admin, Management, "EsfGetAll", "skip", "0", "limit", "50").ToString());
        }

        /// <summary>
        /// A DalvoVia terminal without a target queue takes Budget accounting for copies and prints; once its target is a
        /// Direct queue, Budget for copies switches SNMP accounting on for that queue.
        /// </summary>
        [Fact]
        public void ADalvoViaTerminalTakesBudgetAccountingWithOrWithoutADirectTarget()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "DalvoViaCreateDalvoVia", "ip", "127.0.0.19", "description", "Print shop")["oid"];
            Assert.Equal("Snmp", (string)Ajax(admin, Management, "DalvoViaChangeSetting", "oid", oid, "name", "copyAccountingType", "value", "Snmp")["copyAccountingType"]);
            Assert.Equal("Snmp", (string)Ajax(admin, Management, "DalvoViaChangeSetting", "oid", oid, "name", "printAccountingType", "value", "Snmp")["printAccountingType"]);

            IQueue counter = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("dalvovia-host", "127.0.0.1", FreePort()), "ShopCounter", QueueType.Direct);
            Ajax(admin, Management, "DalvoViaChangeSetting", "oid", oid, "name", "targetqueue", "value", counter.Oid.ToString());
            Ajax(admin, Management, "DalvoViaChangeSetting", "oid", oid, "name", "copyAccountingType", "value", "Snmp");
            Assert.True(DataBase.QueueFactory.FindByOID(counter.Oid).DirectOrNull.IsSnmpAccounted);
        }
    }
}
