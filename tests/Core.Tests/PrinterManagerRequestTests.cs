using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.PrinterManager;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class PrinterManagerRequestTests
    {
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Repeats the call while the listener's thread is not up yet.</summary>
        static T Call<T>(Func<T> call) where T : IResponse
        {
            var watch = Stopwatch.StartNew();
            T response;
            while ((response = call()).ErrorCode == BridgeErrorCode.SocketException && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
            return response;
        }

        [Fact]
        public void APrinterManagersNewJobIsHeldForItsOwnerAndItsStatusReportsReachTheJob()
        {
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
            int port = FreePort();
            TestConfigFactory.Register().Values["DataManagerPort"] = port;
            var monitorOid = new Fake<OID>().Object;
            var monitor = new Fake<IMonitor>().Set("Oid", monitorOid).Set("IpAddress", "127.0.0.1").Object;
            var queue = new Fake<IQueue>().Set("Name", "follow-me").Set("Type", QueueType.Virtual).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Object).Object;
            var print = new Fake<IPrint>().Object;
            var job = new Fake<IJob>().Set("JobId", "J7").Set("PrintOrNull", print).Object;
            var created = new List<object[]>();
            SchedulerTests.Register(
                ("oidFactory", new Fake<OIDFactory>().On("Parse", a => monitorOid).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => monitor).Object),
                ("queueFactory", new Fake<IQueueFactory>().On("FindByName", a => (string)a[1] == "follow-me" ? queue : null)
                    .On("GetAllInstantPrintAllowed", a => new List<IQueue>()).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null).Object),
                ("jobFactory", new Fake<IJobFactory>().On("Create", a => { created.Add(a); return job; })
                    .On("FindByJobId", a => (string)a[0] == "J7" ? job : null).Object),
                ("deviceFactory", new Fake<IDeviceFactory>().Object),
                ("eventLogFactory", new Fake<IEventLogFactory>().Object));
            PrinterManagerRequestHandler.GetInstance().Start();
            try
            {
                var bridge = new DataManagerBridge("127.0.0.1", port, "5f0000000000000000000001");
                Func<string, string, NewJobEventResponse> newJob = (queueName, owner) => Call(() => bridge.NewJobEvent(new NewJobEventRequest
                {
                    MonitorOid = "5f0000000000000000000001",
                    JobInfo = new PrintJobInfo { QueueName = queueName, JobOwner = owner, DocumentName = "report.pdf", Pages = 3, SendingHost = "pc1" }
                }));

                // A job spooled to a held (virtual) queue is stored for its owner; the PrinterManager
                // keeps it under the stored job's id.
                NewJobEventResponse held = newJob("follow-me", "anna");
                Assert.Equal(BridgeErrorCode.None, held.ErrorCode);
                Assert.Equal("J7", held.JobID);
                Assert.False(held.Delete);
                var stored = Assert.Single(created);
                Assert.Same(anna, stored[0]);
                Assert.Same(queue, stored[1]);
                Assert.Equal("report.pdf", ((PrintJobInfo)stored[2]).DocumentName);

                // No such queue on the monitor: an error; nobody to charge: the job is deleted.
                Assert.Equal(BridgeErrorCode.QueueNotFound, newJob("gone", "anna").ErrorCode);
                Assert.True(newJob("follow-me", null).Delete);
                Assert.True(newJob("follow-me", "nobody").Delete);
                Assert.Single(created);

                // The PrinterManager's status report lands on the job's print.
                var status = Call(() => bridge.SetJobStatus(new SetJobStatusRequest { JobId = "J7", Status = PrintJobStatus.Error, LastError = "paper jam" }));
                Assert.True(status.Ok);
                Assert.Equal(PrintJobStatus.Error, print.Status);
                Assert.Equal("paper jam", print.LastError);
            }
            finally
            {
                PrinterManagerRequestHandler.GetInstance().Stop();
            }
        }
    }
}
