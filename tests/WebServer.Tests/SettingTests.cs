using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    /// <summary>The settings tabs as the console's page uses them: SettingGetAll shows, SettingDoChange takes back.</summary>
    public partial class WebServerTests
    {
        private static readonly string[] Tabs = { "autoconfiguration", "application", "server", "radius", "client", "chrome", "email", "popup", "cloud", "ewb2_special", "ippinstaller", "userportal", "expert", "formats", "license", "privacy" };

        /// <summary>
        /// What a tab shows that is not a setting of its own: states, versions, addresses and examples made from the
        /// settings, flags derived from values shown beside them, the licence, lists other pages set, and the texts
        /// every answer carries.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex Derived = new System.Text.RegularExpressions.Regex(
            @"\.(languages\..*|language_default)$|^license\.|^(server\.(cloud_manager_check_thread.*|database\.\w+_load)|\w+\.fileSslCertificate|.*printer_driver_list" +
            @"|(popup|cloud)\.(\w+_version|ldap_hostname|ldap_ssl_port|ewb2_address|esf_address|popup_(address|port))|ippinstaller\.(\w+_version|queues|import_file_exists)" +
            @"|chrome\.(chrome_uid_\w+|chrome_policy\w*|chrome_user_auto_creation\w*\.(quota_\w+_enabled|auto_delete)|chrome_multi_users(_auto_delete)?)|ewb2_special\.\w+" +
            @"|userportal\.userportal\.(url|ipp_installer_import_file_\w+|temporary_instant_print_(devices|durations))|formats\.(\w+_value|isodate_example|currency\.preview)|expert\.expert_servers)$");

        /// <summary>Every name as the page builds it (tab, then the keys of nested objects), with its value as the page's input holds it.</summary>
        private static IEnumerable<KeyValuePair<string, string>> Shown(JObject values, string prefix)
        {
            foreach (var pair in values)
            {
                if (pair.Value is JObject nested)
                    foreach (var inner in Shown(nested, prefix + pair.Key + ".")) yield return inner;
                else if (pair.Value is JArray list)
                {
                    // A list of values, of queues (or other objects with an oid) or of key=value pairs: comma-separated.
                    if (list.All(item => item is JValue || item["oid"] != null || item["key"] != null))
                        yield return new KeyValuePair<string, string>(prefix + pair.Key, string.Join(",", list.Select(item => item is JValue ? (string)item : (string)item["oid"] ?? item["key"] + "=" + item["value"])));
                }
                else
                    yield return new KeyValuePair<string, string>(prefix + pair.Key, pair.Value.Type == JTokenType.Null ? "" : (string)pair.Value);
            }
        }

        [Fact]
        public void EveryValueATabShowsIsTakenBackUnchangedUnderTheNameItShows()
        {
            var admin = Admin();
            // A new installation has no monitor until its PrinterManager asks: the expert and chrome tabs answer all the same.
            JObject expert = Ajax(admin, Management, "SettingGetAll", "oid", "expert");
            Assert.Equal("dm", (string)expert.SelectToken("expert_servers[0].oid") ?? (string)expert["msg_text"]);
            JObject chrome = Ajax(admin, Management, "SettingGetAll", "oid", "chrome");
            Assert.Equal("", (string)chrome["msg_text"] ?? "");
            // The expert and chrome tabs list this host's monitor.
            var monitor = quaravan.Core.DB.DataBase.MonitorFactory.Create(System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName, "127.0.0.1", fixture.PrinterManagerPort);
            var refused = new List<string>();
            foreach (string tab in Tabs)
                foreach (var shown in Shown(Ajax(admin, Management, "SettingGetAll", "oid", tab), tab + "."))
                {
                    JObject answer = Ajax(admin, Management, "SettingDoChange", "name", shown.Key, "value", shown.Value);
                    if (((string)answer["msg_text"] ?? "").StartsWith("Unknown setting")) refused.Add(shown.Key);
                }
            Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", monitor.Oid.ToString());
            Assert.True(refused.All(name => Derived.IsMatch(name)), string.Join(" ", refused.Where(name => !Derived.IsMatch(name))));
        }

        /// <summary>The DataManager as the servers' host: the pop-up server follows its switch and port.</summary>
        [Fact]
        public void AServerSwitchedOffStaysStoppedAndAPortChangeMovesItOnlyWhileOn()
        {
            var admin = Admin();
            int first = FreePort(), second = FreePort();
            System.Func<string, string, JObject> change = (name, value) => Ajax(admin, Management, "SettingDoChange", "name", "server.popupserver." + name, "value", value);
            quaravan.WebServer.ServerController.Register(new EF.DataManager.Service.DataManagerApplication());
            try
            {
                change("on", "true");
                change("port", first.ToString());
                WaitForPort(first);

                change("on", "false");
                change("port", second.ToString());
                System.Threading.Thread.Sleep(2000);
                Assert.Throws<TimeoutException>(() => WaitForPort(first, 1));
                Assert.Throws<TimeoutException>(() => WaitForPort(second, 1));
                Assert.Equal("error", (string)change("on", "maybe")["msg_state"]);
            }
            finally
            {
                quaravan.WebServer.ServerController.Register(null);
            }
        }

        /// <summary>
        /// The portal is a Pro job: the test begins behind the licence check, the installation set as a licensed Pro
        /// installation has it, and a balance user signed in to the portal.
        /// </summary>
        private void AsProPortalUser(string name, System.Action<System.Net.Http.HttpClient, System.Net.Http.HttpClient> job)
        {
            var admin = Admin();
            var installation = quaravan.Core.App.Installation.GetInstance();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object mode = typeof(quaravan.Core.App.Installation).GetField("mode", flags).GetValue(installation);
            typeof(quaravan.Core.App.Installation).GetField("mode", flags).SetValue(installation, quaravan.Core.App.Installation.Mode.Licensed);
            typeof(quaravan.Core.App.Installation).GetField("pro", flags).SetValue(installation, true);
            try
            {
                string user = (string)Ajax(admin, Management, "UserAddUser", "name", name, "fullname", name, "pass", B64(name + "-pass-1"), "confirm", B64(name + "-pass-1"), "email", name + "@example.org")["oid"];
                Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "accounting_type", "value", "Balance");
                quaravan.WebServer.WebServers.GetInstance().UserportalStart();
                WaitForPort(Portal);
                var portal = Browser();
                Assert.True(SignIn(portal, Portal, name, name + "-pass-1").ContainsKey("sid"));
                job(admin, portal);
            }
            finally
            {
                quaravan.WebServer.WebServers.GetInstance().UserportalStop();
                typeof(quaravan.Core.App.Installation).GetField("pro", flags).SetValue(installation, false);
                typeof(quaravan.Core.App.Installation).GetField("mode", flags).SetValue(installation, mode);
            }
        }

        [Fact]
        public void ADepositAmountSetOnTheBalanceTabIsOfferedAndItsTopUpStillEndsUnpaid()
        {
            AsProPortalUser("tina", (admin, portal) =>
            {
                foreach (string key in new[] { "merchant_id", "public_key", "private_key" })
                    Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.braintree_" + key, "value", "sandbox-" + key);
                Assert.Equal("error", (string)Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.braintree_deposit_values", "value", "5,ten")["msg_state"]);
                Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.braintree_deposit_values", "value", "5, 10");
                JObject offered = Ajax(portal, Portal, "BalanceGetValues");
                Assert.Equal(new[] { "5", "10" }, offered["charge_values"].Select(v => (string)v));

                JObject declined = Ajax(portal, Portal, "BalanceCharge", "amount", "10", "nonce", "fake-valid-nonce");
                Assert.False((bool)declined["success"], declined.ToString());
                Assert.Equal("error", (string)Ajax(portal, Portal, "BalanceCharge", "amount", "7", "nonce", "fake-valid-nonce")["msg_state"]);
                Assert.Equal((string)offered["balance"], (string)Ajax(portal, Portal, "BalanceGetValues")["balance"]);
            });
        }

        [Fact]
        public void AQueueChosenOnTheUserportalTabTakesUploads()
        {
            AsProPortalUser("uwe", (admin, portal) =>
            {
                var monitor = DataBase.MonitorFactory.Create("upload-host", "127.0.0.5", FreePort());
                string hall = DataBase.QueueFactory.Create(monitor, "Upload hall", QueueType.Virtual).Oid.ToString();
                Assert.Equal("error", (string)Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.upload_queues", "value", "no-such-queue")["msg_state"]);
                Assert.Empty(Ajax(portal, Portal, "UploadGetData")["queues"]);

                Ajax(admin, Management, "SettingDoChange", "name", "userportal.userportal.upload_queues", "value", hall);
                Assert.Equal(hall, (string)Ajax(admin, Management, "SettingGetAll", "oid", "userportal")["userportal"]["upload_queues"].Single()["oid"]);
                Assert.Equal(hall, (string)Ajax(portal, Portal, "UploadGetData")["queues"].Single()["oid"]);
                Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", monitor.Oid.ToString());
            });
        }
    }
}
