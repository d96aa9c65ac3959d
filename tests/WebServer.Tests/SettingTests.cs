using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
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
    }
}
