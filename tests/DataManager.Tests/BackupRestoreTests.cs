using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using Xunit;

namespace DataManager.Tests
{
    public partial class DataManagerStartTests
    {
        /// <summary>
        /// The database backup of the settings page, through BackupAndRestore, the stand-in's dump and restore
        /// programs and regedit stand-in: a user removed after the backup is back once it is restored.
        /// </summary>
        [Fact]
        public void SettingsPage_BackupThenRestore_BringsBackAUserRemovedAfterTheBackup()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 8), folder = Path.Combine(Path.GetTempPath(), "dm-backup-" + run) + "/";
            Config.AdminName = "backup-admin";
            Config.AdminPassword = "backup-pw-1";
            Config.BackupPath = folder;
            var output = new StringBuilder();
            Process dataManager = Run(Path.Combine(db.Bin, "DataManager.exe"), "-noservice -mongodb=127.0.0.1:" + db.Port, output);
            try
            {
                WaitForConsole(dataManager, output, db.Http);
                var browser = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(60) };
                string inner = Convert.ToBase64String(Encoding.UTF8.GetBytes("12backup-adminbackup-pw-1"));
                Assert.NotNull(Ajax(browser, "DoLogin", "auth", Convert.ToBase64String(Encoding.UTF8.GetBytes("x" + inner + "x")))["sid"]);
                string password = Convert.ToBase64String(Encoding.UTF8.GetBytes("Backed-up-1"));
                string oid = (string)Ajax(browser, "UserAddUser", "name", "backed-up-" + run, "fullname", "Backed Up", "pass", password, "confirm", password)["oid"];

                Assert.Null(Ajax(browser, "SettingDoDbBackup", "fileName", "before")["msg_state"]);
                Assert.Equal("before", (string)Ajax(browser, "SettingGetRestoreFiles")["files"][0]["name"]);
                Ajax(browser, "UserBatchDeleteUsers", "oids", oid);
                Assert.Equal(0, (int)Ajax(browser, "UserGetAll", "limit", "10", "pattern", "backed-up-" + run)["maxEntries"]);

                Assert.Null(Ajax(browser, "SettingDoDbRestore", "file", "before")["msg_state"]);
                Assert.Equal(oid, (string)Ajax(browser, "UserGetAll", "limit", "10", "pattern", "backed-up-" + run)["values"][0]["oid"]);
            }
            finally
            {
                Kill(dataManager);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        private JObject Ajax(HttpClient browser, string query, params string[] args)
        {
            var body = new StringBuilder("query=" + Uri.EscapeDataString(query));
            for (int i = 0; i + 1 < args.Length; i += 2)
                body.Append("&" + Uri.EscapeDataString(args[i]) + "=" + Uri.EscapeDataString(args[i + 1]));
            var content = new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            return JObject.Parse(browser.PostAsync("http://127.0.0.1:" + db.Http + "/ajax", content).Result.Content.ReadAsStringAsync().Result);
        }
    }
}
