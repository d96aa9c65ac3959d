using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class ClientServerTests
    {
        private static void Register(IClientFactory clients, IJobFactory jobs, IQueueFactory queues, IUserFactory users)
        {
            DataBase.RegisterFactories(null, null, null, clients, null, null, null, null, null, null, null,
                null, jobs, null, null, null, null, null, queues, null, null, null, null, null,
                users, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        [Fact]
        public async Task ClientJobsAreCreatedAndDeletedThroughTheClientRequests()
        {
            var config = TestConfigFactory.Register();
            config.Values["ClientLongPollSleep"] = 5000.0;
            var login = new Fake<ILogin>().Set("Type", LoginType.Internal).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("Login", login).Object;
            var queue = new Fake<IQueue>().Set("Name", "follow-me").Set("Type", QueueType.Virtual).Object;
            var created = new List<object[]>();
            var job = new Fake<IJob>().Set("JobId", "J1").Set("ClientId", "C1").Set("DocumentName", "report.pdf").Set("UserName", "anna").Object;
            var client = new Fake<IClient>().Set("Id", "C1").Set("HostName", "pc1").Object;
            Register(new Fake<IClientFactory>().On("FindByClientId", a => (string)a[0] == "C1" ? client : null).Object,
                new Fake<IJobFactory>().On("Create", a => { created.Add(a); return job; }).Object,
                new Fake<IQueueFactory>().On("FindByName", a => (string)a[0] == "follow-me" ? queue : null).Object,
                new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null).Object);
            var router = new ClientAjaxRouter();

            // A job the workstation spooled is stored for its user on the named queue; an unknown queue
            // tells the client to delete the job.
            var body = new JObject { { "ClientId", "C1" }, { "DocumentName", "\"report.pdf\"" }, { "QueueName", "follow-me" }, { "SendingHost", "pc1" },
                { "Pjl", new JObject { { "UserName", "anna" } } } };
            JObject reply = await router.GetResponseForQueryAsync(client, "ClientNewJob", body.ToString());
            Assert.Equal("J1", (string)reply["newJobId"]);
            var stored = Assert.Single(created);
            Assert.Same(anna, stored[0]);
            Assert.Same(queue, stored[1]);
            Assert.Equal("report.pdf", ((PrintJobInfo)stored[2]).DocumentName);
            Assert.Equal(CreatorType.CLIENT_SERVICE, stored[3]);
            body["QueueName"] = "gone";
            Assert.True((bool)(await router.GetResponseForQueryAsync(client, "ClientNewJob", body.ToString()))["delete"]);

            // Deleting the job hands the client a delete operation through its waiting long poll; the
            // client's state report ends the deletion without error.
            Task<JObject> poll = router.GetResponseForQueryAsync(client, "ClientLongPoll", "");
            await Task.Delay(200);
            Task<string> delete = Task.Run(() => ClientServer.DeleteJobsFromClient(new List<IJob> { job }));
            JObject operation = await poll;
            Assert.Equal("DeleteJobClientOperation", (string)operation["op"]);
            Assert.Contains("J1", (string)operation["data"]);
            var state = new ClientServer.ClientOperationState { OperationId = (string)operation["clientOperationId"], Ok = true };
            await router.GetResponseForQueryAsync(client, "ClientOperationState", JsonConvert.SerializeObject(state));
            Assert.Equal(string.Empty, await delete);
        }

        [Fact]
        public void ASmallBusinessHostAnswersATenantWithoutTheClientServiceAtOnce()
        {
            var config = TestConfigFactory.Register();
            int port = PrinterManagerRequestTests.FreePort();
            config.Values["ClientPort"] = port;
            StartupInfoData info = CloudManager.StartupInfo;
            info.IsSmallBusinessHost = true;
            info.Uid = "host-1";
            info.SmallBusinessDatas.Add(new StartupInfoData { Uid = "shop-7", ClientServiceEnabled = false });
            ClientServer server = ClientServer.GetInstance();
            server.Start();
            try
            {
                // The tenant with the service off, and the host itself, which has no tenant data.
                foreach (string host in new[] { "client-shop-7.tenant-cloud.example", "client-host-1.tenant-cloud.example" })
                {
                    var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/?query=ClientLongPoll");
                    request.Host = host;
                    request.Timeout = 5000;
                    using (var response = (HttpWebResponse)request.GetResponse())
                        Assert.Equal(string.Empty, new StreamReader(response.GetResponseStream()).ReadToEnd());
                }
            }
            finally
            {
                info.IsSmallBusinessHost = false;
                info.Uid = null;
                info.SmallBusinessDatas.Clear();
                server.Stop();
            }
        }
    }
}
