using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    public partial class WebServerTests
    {
        /// <summary>
        /// The queue page against the PrinterManager of this host (without Pro the page shows only that monitor): its
        /// printers not yet managed are offered, a queue already stored for it is listed and removed (the PrinterManager
        /// told to stop monitoring it), the monitor is removed, and a new direct queue stays refused in demo mode.
        /// </summary>
        [Fact]
        public void TheQueuePageShowsAMonitorsPrintersAndRemovesItsQueue()
        {
            var pm = fixture.PrinterManager;
            int pmPort = fixture.PrinterManagerPort;
            WaitForPort(pmPort);
            IMonitor monitor = DataBase.MonitorFactory.Create(Dns.GetHostEntry(Dns.GetHostName()).HostName, "127.0.0.1", pmPort);
            string moid = monitor.Oid.ToString();
            IQueue hall = DataBase.QueueFactory.Create(monitor, "Hall", QueueType.IppVirtual);
            var admin = Admin();

            Assert.Contains("data-list=\"QueueGetMonitors\"", Get(admin, Management, "/?page=queue"));
            Assert.Contains(moid, Ajax(admin, Management, "QueueGetMonitors").ToString());
            Assert.Equal(new[] { "Office" }, Ajax(admin, Management, "QueueGetAvailableQueues", "oid", moid)["queues"].Select(q => (string)q));

            JObject refused = Ajax(admin, Management, "QueueDoAddQueue", "monitor", moid, "type", "Direct", "names", "Office");
            Assert.Equal("error", (string)refused["msg_state"]);
            Assert.Contains("(DEMO)", refused.ToString());

            Assert.Contains("Hall", Ajax(admin, Management, "QueueGetQueuesForMonitor", "filterMonitor", moid).ToString());
            JObject removed = Ajax(admin, Management, "QueueDoRemoveQueue", "filterMonitor", moid, "oids", hall.Oid.ToString());
            Assert.Equal(moid, (string)removed["monitor"]);
            Assert.Equal(new[] { "Hall" }, pm.Stopped);
            Assert.DoesNotContain("Hall", Ajax(admin, Management, "QueueGetQueuesForMonitor", "filterMonitor", moid).ToString());

            Assert.Equal(moid, (string)Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", moid)["monitor"]);
            Assert.DoesNotContain(moid, Ajax(admin, Management, "QueueGetMonitors").ToString());
        }
    }
}
