using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    public partial class WebServerTests
    {
        /// <summary>The HP device's browser: an Ajax post (or, without a query, the login page) to the panel port from the device's own loopback address.</summary>
        private static string FromHpDevice(string device, string query, IDictionary<string, string> args)
        {
            string body = query == null ? "" : "query=" + query + string.Concat(args.Select(a => "&" + a.Key + "=" + System.Uri.EscapeDataString(a.Value)));
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse(device), 0)))
            {
                client.Connect(IPAddress.Loopback, Config.HpPanelPort);
                var stream = client.GetStream();
                byte[] request = Encoding.UTF8.GetBytes((query == null ? "GET /?page=login" : "POST /ajax") + " HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: "
                    + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
                stream.Write(request, 0, request.Length);
                string answer = new StreamReader(stream).ReadToEnd();
                return answer.Substring(answer.IndexOf("\r\n\r\n") + 4);
            }
        }

        /// <summary>
        /// Every form, list and filled field of the shipped HP panel pages, posted as the panel script posts it (data-args, the sign-in's
        /// auth from data-auth), is answered by the HP panel router: the login page shows its title, a wrong PIN is refused, the PIN signs in, a copy cancel for an unknown user gets the panel's error, and no
        /// query the pages call is unknown to the router (sign-out last).
        /// </summary>
        [Fact]
        public void EveryQueryTheHpPanelPagesCallIsAnsweredByTheRouter()
        {
            const string device = "127.0.0.5";
            var admin = Admin();
            Config.HpOxpPort = FreePort();
            string oid = (string)Ajax(admin, Management, "HpAddDevice", "ip", device)["oid"];
            foreach (string setting in new[] { "LoginMethodPin", "LoginMethodUsernamePassword", "LoginMethodCard", "CardAssign" })
                Ajax(admin, Management, "HpDoSwitchSetting", "oid", oid, "name", setting, "on", "true");
            string user = (string)Ajax(admin, Management, "UserAddUser", "name", "henrik", "fullname", "Henrik H", "pass", B64("henrik-pass-1"), "confirm", B64("henrik-pass-1"), "email", "henrik@example.org")["oid"];
            Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "pin", "value", "2468");
            Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "project.use", "value", "true");
            // No balance accounting: a balance of 0 would put a message page on the device, which does not answer here.
            Ajax(admin, Management, "UserChangeSetting", "oid", user, "type", "accounting_type", "value", "Protocol");

            var calls = new List<(string page, string query, Dictionary<string, string> args)>();
            foreach (string page in Directory.GetFiles(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "etc", "hp", "html")))
                foreach (Match m in Regex.Matches(File.ReadAllText(page), "<[^>]*\\bdata-(?:query|list|fill)=\"(\\w+)\"[^>]*>"))
                {
                    var args = new Dictionary<string, string>();
                    string fixedArgs = Regex.Match(m.Value, "data-args=\"([^\"]*)\"").Groups[1].Value.Replace("{%PAGE.USER_OID%}", user).Replace("{%CARD_ID%}", "CARD2468");
                    foreach (string kv in fixedArgs.Split(new[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries))
                        args[kv.Split('=')[0]] = kv.Substring(kv.IndexOf('=') + 1);
                    string auth = Regex.Match(m.Value, "data-auth=\"([^\"]*)\"").Groups[1].Value;
                    if (auth != "") args["auth"] = auth.Contains(",") ? Auth("henrik", "henrik-pass-1") : Auth("2468", "");
                    calls.Add((Path.GetFileName(page), m.Groups[1].Value, args));
                }

            var pinSignIn = calls.First(c => c.page == "login.html" && c.query == "HpDoLogin" && c.args["login_method"] == "Pin");
            var wrongPin = new Dictionary<string, string>(pinSignIn.args) { ["auth"] = Auth("1357", "") };
            Assert.Contains("<h2>" + quaravan.Core.Misc.Text.GetText("hp.login.page.title", Config.Language) + "</h2>", FromHpDevice(device, null, null));
            Assert.Equal("error", (string)JObject.Parse(FromHpDevice(device, "HpDoLogin", wrongPin))["msg_state"]);
            JObject signedIn = JObject.Parse(FromHpDevice(device, "HpDoLogin", pinSignIn.args));
            Assert.NotEqual("error", (string)signedIn["msg_state"]);
            // A copy cancel naming no known user is answered with the panel's error text, as the copy page shows it.
            Assert.StartsWith(quaravan.Core.Misc.Text.GetTextEwb("hp.panel.error") + ":", (string)JObject.Parse(FromHpDevice(device, "HpCancelCopy", new Dictionary<string, string> { ["userOid"] = "" }))["msg_text"]);

            foreach (var call in calls.OrderBy(c => c.query == "HpDoLogoutOtherDevices"))
            {
                JObject answer = JObject.Parse(FromHpDevice(device, call.query, call.args));
                Assert.False(((string)answer["msg_text"] ?? "").StartsWith("Unknown request"), call.page + ": " + call.query);
            }
        }
    }
}
