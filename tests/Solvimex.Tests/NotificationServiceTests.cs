using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Solvimex;
using quaravan.Solvimex.EventHandler.EventService;
using quaravan.Solvimex.EventHandler.OpenPlatform;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The event service as the DataManager starts it, on a free loopback port; the MFP's events are
    /// posted through the service's own contract, and the MFP's Open Platform service is the stand-in
    /// device (stubs/OpenPlatformDevice). Devices, users, sessions and workflows are answered by the
    /// factories the DataManager registers, here in memory.
    /// </summary>
    [Collection("Config")]
    public class NotificationServiceTests : IDisposable
    {
        private static readonly int port = FreePort();
        private readonly OpenPlatformDevice.OpenPlatformDevice mfp = new OpenPlatformDevice.OpenPlatformDevice();
        private readonly IDevice device;
        private readonly IUser anna;
        private readonly IEbxSession session = new Fake<IEbxSession>().Set("Project", "P1").Set("BudgetInternal", 300).Object;
        private readonly Dictionary<int, IEbxWorkflow> workflows = new Dictionary<int, IEbxWorkflow>();
        private readonly List<string> calls = new List<string>();
        private bool over;
        private OutputManager deviceSession;

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public NotificationServiceTests()
        {
            TestConfigFactory.Register();
            Config.IpAddress = "127.0.0.1";
            Config.OpenPlatformPort = port;
            Config.OpenPlatformEntryPoint = "EventService";
            Config.LdapName = "print";
            Config.SetBalanceToZeroAtMfpLogout = true;

            IEbx ebx = new Fake<IEbx>().Set("Port", mfp.Port).Set("AdminName", mfp.AdminName).Set("AdminPass", mfp.AdminPassword).Object;
            device = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("IpAddress", "127.0.0.1").Set("UniqueIdentifier", mfp.SerialNumber)
                .Set("SerialNumber", mfp.SerialNumber).Set("EbxOrNull", ebx).Object;
            anna = new Fake<IUser>().Set("Name", "anna").Set("AccountingType", UserAccType.Balance)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;

            var devices = new Fake<IDeviceFactory>()
                .On("FindBySerialNumber", a => (string)a[0] == mfp.SerialNumber ? device : null)
                .On("FindByOID", a => device);
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null);
            var sessions = new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => session);
            var workflowFactory = new Fake<IEbxWorkflowFactory>()
                .On("GetWorkflow", a => { lock (workflows) return workflows.TryGetValue((int)a[2], out IEbxWorkflow w) ? w : null; })
                .On("CreateWorkflow", a =>
                {
                    var w = new Fake<IEbxWorkflow>().Set("WorkflowId", (int)a[2]).Set("Type", (WorkflowType)a[3]).Object;
                    lock (workflows) workflows[(int)a[2]] = w;
                    return w;
                })
                .On("GetAllNotCompleted", a => new List<IEbxWorkflow>())
                // The workflow handler polls this every second for as long as it lives; after the
                // test the failing poll ends its thread, as any error there does.
                .On("GetAllToHandle", a => { if (over) throw new ObjectDisposedException("test over"); return new List<IEbxWorkflow>(); })
                .On("DeleteLogout", a => { lock (calls) calls.Add("DeleteLogout " + ((IUser)a[1]).Name); return null; });
            DataBase.RegisterFactories(null, null, null, null, null, null, null, devices.Object,
                null, sessions.Object, workflowFactory.Object, null, new Fake<IJobFactory>().Object, null, null, null, null, null, null, null,
                null, null, null, null, users.Object, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            NotificationService.GetInstance().Start();
        }

        public void Dispose()
        {
            over = true;
            NotificationService.GetInstance().Stop();
            if (deviceSession != null)
            {
                // The device session logs out in its finalizer, over WCF; under Mono that call never
                // returns while the test run unloads its AppDomain.
                GC.SuppressFinalize(deviceSession);
                OutputManager.RemoveInstance(device);
            }
            mfp.Dispose();
        }

        private static EventServicePortTypeCallback Mfp()
        {
            return new ChannelFactory<EventServicePortTypeCallback>(new BasicHttpBinding(),
                "http://127.0.0.1:" + port + "/EventService").CreateChannel();
        }

        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        private void Workflow(string name, string id)
        {
            Mfp().workflowEventNotification(new workflowEventNotification1
            {
                workflowEventNotification = new workflowEventNotification
                {
                    WorkflowEvent = new workflowEventType { DeviceID = mfp.SerialNumber, UserName = "anna", Name = name, WorkflowName = "Print", WorkflowID = id, WorkflowStatusReason = "0" }
                }
            });
        }

        [Fact]
        public void WorkflowEvents_CreateTheUsersWorkflowRecordAndFollowItsStatus()
        {
            Workflow("Running", "17");
            Until(() => workflows.ContainsKey(17) && workflows[17].Status == WorkflowEventNameType.Running);
            Assert.Equal("Print", workflows[17].Type.ToString());
            Assert.Equal("P1", workflows[17].Project);

            Workflow("Complete", "17");
            Until(() => workflows[17].Status == WorkflowEventNameType.Complete);
            Assert.Single(workflows);
        }

        [Fact]
        public void Logout_ResetsTheUsersBalanceOnTheDeviceAndTheSessionBudget()
        {
            // At login the server gave the device the user with a balance.
            OutputManager om = deviceSession = OutputManager.GetInstance(device, "test");
            om.CreateUser("anna", "print");
            om.SetUserBalance(om.GetUserIdOnDevice("anna"), 500);
            Assert.NotEqual("0", mfp.UserBalance("anna"));

            Mfp().userEventNotification(new userEventNotification1
            {
                userEventNotification = new userEventNotification
                {
                    UserEvent = new userEventType { DeviceID = mfp.SerialNumber, UserName = "anna", Domain = "print", Name = "LogOut" }
                }
            });
            Until(() => { lock (calls) return calls.Contains("DeleteLogout anna"); });
            Assert.Equal(0m, decimal.Parse(mfp.UserBalance("anna"), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(0, session.BudgetInternal);
        }
    }
}
