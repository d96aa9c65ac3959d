using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    /// <summary>
    /// The management console and the user portal as a browser uses them: /ajax queries with the session cookie
    /// DoLogin sets, the pages, and the files of the site folder.
    /// </summary>
    [Collection("web")]
    public partial class WebServerTests
    {
        private readonly WebServerFixture fixture;

        public WebServerTests(WebServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static int Management => Config.HttpPort;
        private static int Portal => Config.HttpPortUserPortal;

        private static HttpClient Admin()
        {
            var browser = Browser();
            Assert.True(SignIn(browser, Management, WebServerFixture.Admin, AdminPassword).ContainsKey("sid"));
            return browser;
        }

        private static string B64(string text) => System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));

        private static string Get(HttpClient browser, int port, string pathAndQuery)
        {
            return browser.GetStringAsync(Url(port, pathAndQuery)).Result;
        }

        [Fact]
        public void SignInWithTheRightPasswordOpensTheSessionAndAWrongOneDoesNot()
        {
            var stranger = Browser();
            JObject wrong = SignIn(stranger, Management, WebServerFixture.Admin, "not-the-password");
            Assert.False(wrong.ContainsKey("sid"));
            JObject refused = Ajax(stranger, Management, "UserGetAll");
            Assert.True((bool)refused["siderr"]);

            var admin = Admin();
            Assert.False(Ajax(admin, Management, "UserGetAll").ContainsKey("siderr"));
        }

        [Fact]
        public void AUserIsAddedListedChangedAndDeleted()
        {
            var admin = Admin();
            JObject added = Ajax(admin, Management, "UserAddUser", "name", "anna", "fullname", "Anna A", "pass", B64("anna-pass-1"), "confirm", B64("anna-pass-1"), "email", "anna@example.org");
            string oid = (string)added["oid"];
            Assert.False(string.IsNullOrEmpty(oid), added.ToString());
            Assert.Contains("anna", Ajax(admin, Management, "UserGetAll", "skip", "0", "limit", "50", "pattern", "anna").ToString());

            Ajax(admin, Management, "UserChangeSetting", "oid", oid, "type", "full_name", "value", "Anna Changed");
            Assert.Contains("Anna Changed", Ajax(admin, Management, "UserGetUser", "oid", oid).ToString());

            Ajax(admin, Management, "UserBatchDeleteUsers", "oids", oid);
            Assert.DoesNotContain("anna", Ajax(admin, Management, "UserGetAll", "skip", "0", "limit", "50", "pattern", "anna").ToString());
        }

        [Fact]
        public void ADepartmentIsAddedListedChangedAndDeleted()
        {
            var admin = Admin();
            JObject added = Ajax(admin, Management, "DepartmentAddDepartment", "name", "Accounts", "desc", "first");
            string oid = (string)added["oid"];
            Assert.False(string.IsNullOrEmpty(oid), added.ToString());
            Assert.Contains("Accounts", Ajax(admin, Management, "DepartmentGetAll", "skip", "0", "limit", "50").ToString());

            Ajax(admin, Management, "DepartmentDoChangeDescription", "oid", oid, "description", "second");
            Assert.Contains("second", Ajax(admin, Management, "DepartmentGetDepartment", "oid", oid).ToString());

            Ajax(admin, Management, "DepartmentDoBatchDelete", "oids", oid);
            Assert.DoesNotContain("Accounts", Ajax(admin, Management, "DepartmentGetAll", "skip", "0", "limit", "50").ToString());
        }

        [Fact]
        public void AServerSettingChangedThroughSettingDoChangeIsReadBack()
        {
            var admin = Admin();
            JObject changed = Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.session_timeout", "value", "37");
            Assert.Equal(37, (int)changed["value"]);
            Assert.Equal(37, (int)Ajax(admin, Management, "SettingGetAll", "oid", "userportal")["userportal"]["session_timeout"]);

            JObject unknown = Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.no_such_setting", "value", "1");
            Assert.Equal("error", (string)unknown["msg_state"]);
        }

        [Fact]
        public void AnUnknownQueryIsAnsweredWithTheProductsError()
        {
            var admin = Admin();
            var answer = admin.PostAsync(Url(Management, "/ajax"), new StringContent("query=NoSuchQuery", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            Assert.Equal(HttpStatusCode.BadRequest, answer.StatusCode);
            Assert.Contains("Unknown request: NoSuchQuery", answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void AStaticFileIsServedAndASecondRequestWithItsETagGets304()
        {
            var browser = Browser();
            var first = browser.GetAsync(Url(Management, "/css/style/core.css")).Result;
            Assert.Equal(HttpStatusCode.OK, first.StatusCode);
            Assert.Contains("body", first.Content.ReadAsStringAsync().Result);

            var again = new HttpRequestMessage(HttpMethod.Get, Url(Management, "/css/style/core.css"));
            again.Headers.TryAddWithoutValidation("If-None-Match", first.Headers.ETag.Tag);
            again.Headers.TryAddWithoutValidation("If-Modified-Since", first.Content.Headers.LastModified.Value.ToString("r"));
            Assert.Equal(HttpStatusCode.NotModified, browser.SendAsync(again).Result.StatusCode);

            Assert.Equal(HttpStatusCode.NotFound, browser.GetAsync(Url(Management, "/../../etc/passwd")).Result.StatusCode);
        }

        /// <summary>
        /// The user portal starts only with the Pro edition (or in cloud mode). This tree cannot read licence data (its
        /// key is not in the tree), so the installation stays in demo mode and the trial of Pro is refused: the
        /// portal's listener stays closed.
        /// </summary>
        [Fact]
        public void ThePortalStaysClosedWithoutAProLicence()
        {
            var admin = Admin();
            JObject trial = Ajax(admin, Management, "SettingTrialPro");
            Assert.Equal("error", (string)trial["msg_state"]);
            quaravan.WebServer.WebServers.GetInstance().UserportalStart();

            var portal = Browser();
            var refused = Assert.ThrowsAny<System.Exception>(() => portal.GetAsync(Url(Portal, "/")).Result);
            Assert.IsType<HttpRequestException>(refused.InnerException);
        }

        [Fact]
        public void TheLoginPageOpensWithoutASessionAndAPageAfterSignInHasItsMarkersFilled()
        {
            string login = Get(Browser(), Management, "/");
            Assert.Contains("id=\"login\"", login);
            Assert.Contains(WebServerFixture.Admin, login);
            Assert.DoesNotContain("{%", login);

            string page = Get(Admin(), Management, "/?page=department");
            Assert.Contains("data-list=\"DepartmentGetAll\"", page);
            Assert.Contains("?page=user", page);
            Assert.DoesNotContain("{%", page);
            Assert.DoesNotContain("{#", page);
            Assert.DoesNotContain("{§", page);
            Assert.DoesNotContain("<h1>", page);
        }

        [Fact]
        public void AnAdminRoleLimitedToUsersSeesOnlyTheUserPage()
        {
            var admin = Admin();
            JObject added = Ajax(admin, Management, "UserAddUser", "name", "operator", "fullname", "Op", "pass", B64("op-pass-12"), "confirm", B64("op-pass-12"), "email", "op@example.org");
            string oid = (string)added["oid"];
            Ajax(admin, Management, "UserChangeSetting", "oid", oid, "type", "adminrole.use", "value", "true");
            Ajax(admin, Management, "UserChangeSetting", "oid", oid, "type", "adminrole.user", "value", "true");

            var op = Browser();
            Assert.True(SignIn(op, Management, "operator", "op-pass-12").ContainsKey("sid"));
            string page = Get(op, Management, "/?page=department");
            Assert.Contains("data-list=\"UserGetAll\"", page);
            Assert.Contains("?page=user\"", page);
            Assert.DoesNotContain("?page=department\"", page);
        }

        /// <summary>
        /// An operator whose department grants only the queue print role lands on the queue page.
        /// </summary>
        [Fact]
        public void AnOperatorWithOnlyTheQueuePrintRoleLandsOnTheQueuePage()
        {
            var admin = Admin();
            string oid = (string)Ajax(admin, Management, "UserAddUser", "name", "printop", "fullname", "Print Op", "pass", B64("printop-pass-1"), "confirm", B64("printop-pass-1"), "email", "printop@example.org")["oid"];
            string department = (string)Ajax(admin, Management, "DepartmentAddDepartment", "name", "Printroom", "desc", "print room")["oid"];
            Ajax(admin, Management, "DepartmentAddUsers", "oid", department, "users", oid);
            Ajax(admin, Management, "DepartmentDoChangeRoleSetting", "department_oid", department, "type", "adminrole_use", "value", "true");
            Ajax(admin, Management, "DepartmentDoChangeRoleSetting", "department_oid", department, "type", "adminrole_queues_print", "value", "true");

            var op = Browser();
            Assert.True(SignIn(op, Management, "printop", "printop-pass-1").ContainsKey("sid"));
            Assert.Contains("data-list=\"QueueGetMonitors\"", Get(op, Management, "/?page=dashboard"));
        }
    }
}
