using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.DB.Gateway;
using quaravan.Core.Gateway;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class GatewayServerTests
    {
        [Fact]
        public async Task AGatewayRegistersGetsItsSettingsAndLongPollsOverHttp()
        {
            var config = TestConfigFactory.Register();
            int port = PrinterManagerRequestTests.FreePort();
            config.Values["GatewayPort"] = port;
            config.Values["GatewayLongPollSleep"] = 300.0;
            var created = new List<string>();
            SchedulerTests.Register(("gatewayFactory", new Fake<IGatewayFactory>()
                .On("Create", a => { created.Add((string)a[0] + "@" + a[1]); return new Fake<IGateway>().Set("Id", a[0]).Set("HostName", a[1]).Object; }).Object));
            GatewayServer.GetInstance().Start();
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                {
                    string url = "http://127.0.0.1:" + port + "/?gateway_id=G1&hostname=gw1&query=";

                    // A first start registers the gateway and hands it the gateway settings under
                    // the names the gateway reads (without the "Gateway" prefix).
                    string reply = await (await http.PostAsync(url + "GatewayStart", new StringContent("{\"FirstStart\":true}"))).Content.ReadAsStringAsync();
                    JObject start = JObject.Parse(reply);
                    Assert.True((bool)start["FirstStart"]);
                    var settings = start["GatewayConfigs"].ToDictionary(m => (string)m["PropertyName"], m => m["PropertyValue"]);
                    Assert.Equal(300.0, (double)settings["LongPollSleep"]);
                    Assert.Equal(port, (int)settings["Port"]);
                    Assert.Equal(new[] { "G1@gw1" }, created.ToArray());

                    // With no operation waiting, the long poll ends empty after the configured wait.
                    reply = await (await http.PostAsync(url + "GatewayLongPoll", new StringContent(""))).Content.ReadAsStringAsync();
                    Assert.Equal("{}", reply);
                    reply = await (await http.PostAsync(url + "Status", new StringContent(""))).Content.ReadAsStringAsync();
                    Assert.Equal("Unknown request", (string)JObject.Parse(reply)["error"]);
                }
            }
            finally
            {
                GatewayServer.GetInstance().Stop();
            }
        }
    }
}
