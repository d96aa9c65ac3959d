using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.ToolBox.Misc;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    public partial class WebServerTests
    {
        /// <summary>The EWB panel of an EBX device, whose browser sends the signed-in user in X-EWB-EncodedUserName.</summary>
        private static HttpRequestMessage FromPanel(HttpMethod method, string pathAndQuery, string user)
        {
            var request = new HttpRequestMessage(method, Url(Management, pathAndQuery));
            request.Headers.TryAddWithoutValidation("X-EWB-EncodedUserName", user);
            return request;
        }

        /// <summary>
        /// An EBX device added (offline) at this machine's address shows its panel user the EWB select page (job count,
        /// print buttons, the page's scripts served) and answers the panel's Ajax calls (the user's "no select" choice).
        /// </summary>
        [Fact]
        public void AnEbxDevicesPanelShowsItsUserTheSelectPageAndAnswersItsAjaxCalls()
        {
            var admin = Admin();
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "eva", "fullname", "Eva E", "pass", B64("eva-pass-12"), "confirm", B64("eva-pass-12"), "email", "eva@example.org")["oid"];
            Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "accounting_type", "value", "None");
            JObject device = Ajax(admin, Management, "EbxAddDevice", "type", "Ebx", "ip", "127.0.0.1", "port", "80", "portSsl", "443", "isOffline", "true", "desc", "Floor 1");
            Assert.False(string.IsNullOrEmpty((string)device["oid"]), device.ToString());
            Assert.Equal("error", (string)Ajax(admin, Management, "EbxAddDevice", "type", "Ebx", "ip", "127.0.0.1", "port", "80", "portSsl", "443", "isOffline", "true")["msg_state"]);

            var panel = new HttpClient();
            string page = panel.SendAsync(FromPanel(HttpMethod.Get, "/ewb?op=select", "eva")).Result.Content.ReadAsStringAsync().Result;
            Assert.True(page.Contains("id='btn_print'"), page);
            Assert.Contains("(0)", page);
            foreach (string op in new[] { "select", "print_select", "project_select", "card_assign", "card_assign_after_login" })
            {
                string opPage = op == "select" ? page : panel.SendAsync(FromPanel(HttpMethod.Get, "/ewb?op=" + op, "eva")).Result.Content.ReadAsStringAsync().Result;
                foreach (Match script in Regex.Matches(opPage, "src=\"(/ewb/js/[^\"]+)\""))
                    Assert.True(panel.GetAsync(Url(Management, script.Groups[1].Value)).Result.IsSuccessStatusCode, op + ": " + script.Groups[1].Value);
                if (op == "print_select")
                {
                    // The job list page's script asks for as many lines as the page has rows and pages through them.
                    var list = FromPanel(HttpMethod.Post, "/ewb/ajax", "eva");
                    int rows = Regex.Matches(opPage, "id='tr_job_row").Count;
                    list.Content = new StringContent("query=EwbGetJobList&page=0&lines=" + rows + "&userBsonId=" + user, Encoding.UTF8, "application/x-www-form-urlencoded");
                    JObject jobs = JObject.Parse(panel.SendAsync(list).Result.Content.ReadAsStringAsync().Result);
                    Assert.Equal("0", (string)jobs["job" + (rows - 1)]?["job_id"]);
                    Assert.Equal(1, (int)jobs["maxpage"]);
                }
            }

            // A global project: the project page's buttons fill from EwbGetProjectButtons as its script asks, and the
            // button's object id sent back to the page (a project with no subprojects) stores it and opens the select page.
            string project = (string)Ajax(admin, Management, "ProjectAddProject", "name", "Harbour", "desc", "", "global", "true")["oid"];
            string projectPage = panel.SendAsync(FromPanel(HttpMethod.Get, "/ewb?op=project_select", "eva")).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("id='btn_project0'", projectPage);
            foreach (string script in new[] { "/ewb/js/project_select_3.js", "/ewb/js/keyboard.js" })
                Assert.True(projectPage.Contains(script) && panel.GetAsync(Url(Management, script)).Result.IsSuccessStatusCode, script);
            var buttons = FromPanel(HttpMethod.Post, "/ewb/ajax", "eva");
            string mode = Regex.Match(projectPage, "id='div_searchmode' class='hidden'>([^<]*)<").Groups[1].Value;
            string total = Regex.Match(projectPage, "id='div_project_count_total' class='hidden'>([^<]*)<").Groups[1].Value;
            buttons.Content = new StringContent("query=EwbGetProjectButtons&search=&page=0&projectObjectId=&searchMode=" + mode + "&projectCountTotal=" + total + "&userBsonId=" + user, Encoding.UTF8, "application/x-www-form-urlencoded");
            JObject found = JObject.Parse(panel.SendAsync(buttons).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(project, (string)found["objectId0"]);
            Assert.Equal("Harbour", (string)found["label0"]);
            string chosen = panel.SendAsync(FromPanel(HttpMethod.Get, "/ewb?op=project_select&searchMode=" + mode + "&objectId=" + project + "&projectObjectId=", "eva")).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("id='btn_print'", chosen);
            Ajax(admin, Management, "ProjectRemoveProjects", "oids", project);

            var noSelect = FromPanel(HttpMethod.Post, "/ewb/ajax", "eva");
            noSelect.Content = new StringContent("query=EwbNoSelect&noSelect=true&userBsonId=" + user, Encoding.UTF8, "application/x-www-form-urlencoded");
            Assert.Empty(JObject.Parse(panel.SendAsync(noSelect).Result.Content.ReadAsStringAsync().Result));
            Assert.Contains("id='chk_no_select' checked", panel.SendAsync(FromPanel(HttpMethod.Get, "/ewb?op=select", "eva")).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// An e-BRIDGE cloud device's print log (as the EWB2 server creates the device) with an entry of the device's
        /// guest, who is no user here, and one of a user: the guest's entry is skipped, the user's print is accounted
        /// (behind the licence check: a trial installation, set by the test).
        /// </summary>
        [Fact]
        public void AnEbCloudPrintLogWithAGuestEntryStillAccountsTheUsersPrint()
        {
            IUser ulla = DataBase.UserFactory.Create("ulla", UserCreatorType.INTERNAL);
            ulla.AccountingType = UserAccType.Protocol;
            IDevice device = DataBase.DeviceFactory.Create("EBC-0001", DeviceType.EbCloud);
            device.CreateEbx();
            JObject Entry(string name, string workflow) => new JObject { { "user_name", name }, { "job_type", "Print" }, { "workflow_id", workflow },
                { "accepted_time", "08/23/2018 22:13:10" }, { "completed_time", "08/23/2018 22:13:43" }, { "process_error_code", "0" }, { "document_name", "memo" } };
            var mode = typeof(quaravan.Core.App.Installation).GetField("mode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object was = mode.GetValue(quaravan.Core.App.Installation.GetInstance());
            mode.SetValue(quaravan.Core.App.Installation.GetInstance(), quaravan.Core.App.Installation.Mode.Trial);
            try
            {
                quaravan.WebServer.Ewb2.Ewb2Account.Accounting(device, new JObject { { "log_list", new JArray { Entry("Guest", "71"), Entry("ulla", "72") } } });
            }
            finally
            {
                mode.SetValue(quaravan.Core.App.Installation.GetInstance(), was);
            }
            Assert.Equal("72", DataBase.RecordFactory.FindForUser(ulla, 0, 10, false).Single().WorkflowID);
        }

        /// <summary>
        /// An Open Platform print log entry of the print operator's account (accounted to the real user) for a held job of
        /// a user whose balance is used up: it is that user's single-print queue on the device that is cleared.
        /// </summary>
        [Fact]
        public void AnOpenPlatformPrintOfThePrintOperatorClearsTheRealUsersSinglePrintQueue()
        {
            IQueue queue = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("ewb-printope-host", "127.0.0.1", FreePort()), "EwbOpe", QueueType.Virtual);
            IDevice device = DataBase.DeviceFactory.Create("EBC-0005", DeviceType.EbCloud);
            device.CreateEbx();
            DataBase.UserFactory.Create(Common.Printope, UserCreatorType.INTERNAL);
            IUser rita = DataBase.UserFactory.Create("rita", UserCreatorType.INTERNAL);
            rita.AccountingType = UserAccType.Balance;
            rita.Ewb.WorkflowDeleteOnLogout = true;
            IJob Held(string name) => DataBase.JobFactory.Create(rita, queue, new PrintJobInfo { DocumentName = name, JobOwner = "rita", Pages = 1, PagesBw = 1 }, CreatorType.WIN_SPOOLER);
            IJob printed = Held("memo.pdf"), next = Held("next.pdf");
            next.CreatePrintObject(device, rita).EwbSinglePrint = true;
            var entry = new printLogEntryType { Id = 1, WorkflowId = "81", DocumentName = "memo.pdf_" + printed.JobId, BasicInfo = new workflowInfoLogEntryTypeBasicInfo { UserName = Common.Printope },
                PrintCountList = new printCountListType { PrintCount = new[] { new printCountType { Pages = 1, PrintInfo = new printInfoType { PaperSize = "A4", ColorMode = "Monochrome", Duplex = "Simplex" } } } } };
            var xml = new StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                new System.Xml.Serialization.XmlSerializer(typeof(getLogResponse)).Serialize(writer, new getLogResponse { Log = new getLogResponseLog { OperationLog = new operationLogType { JobLog = new operationLogTypeJobLog { PrintLog = new operationLogTypeJobLogPrintLog { PrintLogEntry = new[] { entry } } } } } });
            quaravan.Core.App.Config.AccountPrintOpe = true;
            quaravan.Core.App.Config.SinglePrintResetFirstJobSleep = 0;
            try
            {
                quaravan.WebServer.Ewb2.Ewb2Account.AccountOpenPlatformLogs(device, new JObject { { "xmlString", xml.ToString() } }.ToString());
            }
            finally
            {
                quaravan.Core.App.Config.AccountPrintOpe = false;
                quaravan.Core.App.Config.SinglePrintResetFirstJobSleep = 1000;
            }
            Assert.Null(DataBase.JobFactory.FindByOID(next.Oid).PrintOrNull);
        }

        /// <summary>
        /// The EWB delete sent by an e-BRIDGE cloud panel (named by its serial) deletes only the requesting user's jobs: the
        /// id of another user's job is answered as not found and that job stays; the user's own job is deleted.
        /// </summary>
        [Fact]
        public void AnEwbDeleteRemovesOnlyTheRequestingUsersJobs()
        {
            IQueue queue = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("ewb-delete-host", "127.0.0.1", FreePort()), "EwbHeld", QueueType.Virtual);
            IDevice device = DataBase.DeviceFactory.Create("EBC-0002", DeviceType.EbCloud);
            device.SerialNumber = "EBC-0002";
            device.CreateEbx();
            device.AddQueues(new System.Collections.Generic.List<IQueue> { queue });
            IJob Held(string name) => DataBase.JobFactory.Create(DataBase.UserFactory.Create(name, UserCreatorType.INTERNAL), queue, new PrintJobInfo { DocumentName = name + ".pdf", JobOwner = name, Pages = 1, PagesBw = 1 }, CreatorType.WIN_SPOOLER);
            IJob ines = Held("ines"), jan = Held("jan");
            string Delete(IJob job) => new HttpClient().PostAsync(Url(Management, "/ewb/ajax"), new StringContent("query=EwbDeleteJobs&ewb2_serial=EBC-0002&userBsonId=" + jan.UserOid
                + "&jobs=[" + job.JobId + "]", Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;

            Assert.Contains("No Job found", Delete(ines));
            Assert.NotNull(DataBase.JobFactory.FindByOID(ines.Oid));
            Assert.Equal("{\"ok\":true}", Delete(jan));
            Assert.Null(DataBase.JobFactory.FindByOID(jan.Oid));
        }

        /// <summary>
        /// An e-BRIDGE cloud panel whose app is outdated gets the outdated message in place of the page it asked for,
        /// also while no user is known for its request: the page's head then greets "User Not Found".
        /// </summary>
        [Fact]
        public void AnOutdatedPanelAppWithoutAKnownUserGetsTheOutdatedPage()
        {
            IDevice device = DataBase.DeviceFactory.Create("127.0.47.1", DeviceType.EbCloud);
            device.SerialNumber = "EBC-0003";
            device.CreateEbx();
            string get = "GET /ewb?op=select&ewb2_serial=EBC-0003 HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n";
            var request = new quaravan.WebServer.Web.Request.WebRequest(new System.IO.StreamReader(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(get))), "127.0.0.1", "127.0.47.1", quaravan.Core.App.Config.Ewb2Port);
            var response = new quaravan.WebServer.Web.WebResponse();
            new quaravan.WebServer.Ewb2.Ewb2HtmlRouter().GetHtmlForPage("select", null, request, ref response);
            Assert.Contains("User Not Found", response.Message);
        }

        /// <summary>
        /// An e-BRIDGE cloud panel known by its serial number alone (no device has the address it calls from) gets the
        /// page with its head built for that device.
        /// </summary>
        [Fact]
        public void APanelKnownOnlyByItsSerialNumberGetsThePageWithItsHead()
        {
            IDevice device = DataBase.DeviceFactory.Create("EBC-0004", DeviceType.EbCloud);
            device.SerialNumber = "EBC-0004";
            device.CreateEbx();
            string get = "GET /ewb?op=select&ewb2_serial=EBC-0004 HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n";
            var request = new quaravan.WebServer.Web.Request.WebRequest(new System.IO.StreamReader(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(get))), "127.0.0.1", "127.0.47.2", quaravan.Core.App.Config.Ewb2Port);
            var response = new quaravan.WebServer.Web.WebResponse();
            new quaravan.WebServer.Ewb2.Ewb2HtmlRouter().GetHtmlForPage("select", null, request, ref response);
            Assert.Contains("<div id='div_refresh_interval' class='hidden'>" + device.RefreshInterval + "</div>", response.Message);
        }
    }
}
