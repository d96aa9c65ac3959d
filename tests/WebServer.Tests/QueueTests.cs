using System.Collections.Generic;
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
        /// told to stop monitoring it), the monitor is removed, and a new Direct or IppDirect queue stays refused in demo mode.
        /// </summary>
        [Fact]
        public void TheQueuePageShowsAMonitorsPrintersAndRemovesItsQueue()
        {
            var pm = fixture.PrinterManager;
            int pmPort = fixture.PrinterManagerPort;
            WaitForPort(pmPort);
            IMonitor monitor = DataBase.MonitorFactory.Create(Dns.GetHostEntry(Dns.GetHostName()).HostName, "127.0.0.1", pmPort);
            string moid = monitor.Oid.ToString();
            IQueue hall = DataBase.QueueFactory.Create(monitor, "Hall", QueueType.Virtual);
            var admin = Admin();

            Assert.Contains("data-list=\"QueueGetMonitors\"", Get(admin, Management, "/?page=queue"));
            Assert.Contains(moid, Ajax(admin, Management, "QueueGetMonitors").ToString());
            Assert.Equal(new[] { "Office" }, Ajax(admin, Management, "QueueGetAvailableQueues", "oid", moid)["queues"].Select(q => (string)q));

            JObject refused = Ajax(admin, Management, "QueueDoAddQueue", "monitor", moid, "type", "Direct", "names", "Office");
            Assert.Equal("error", (string)refused["msg_state"]);
            Assert.Contains("(DEMO)", refused.ToString());
            Assert.Contains("(DEMO)", Ajax(admin, Management, "QueueDoAddQueue", "monitor", moid, "type", "IppDirect", "names", "Office").ToString());

            Assert.Contains("Hall", Ajax(admin, Management, "QueueGetQueuesForMonitor", "filterMonitor", moid).ToString());
            JObject removed = Ajax(admin, Management, "QueueDoRemoveQueue", "filterMonitor", moid, "oids", hall.Oid.ToString());
            Assert.Equal(moid, (string)removed["monitor"]);
            Assert.Equal(new[] { "Hall" }, pm.Stopped);
            Assert.DoesNotContain("Hall", Ajax(admin, Management, "QueueGetQueuesForMonitor", "filterMonitor", moid).ToString());

            Assert.Equal(moid, (string)Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", moid)["monitor"]);
            Assert.DoesNotContain(moid, Ajax(admin, Management, "QueueGetMonitors").ToString());
        }

        /// <summary>
        /// The queue page's actions on direct and Ebx queues: SNMP accounting switched on for all reaches a
        /// Direct queue, its formats not yet priced are offered, its monitor stays while the queue is a card reader's
        /// target; an IppDirect queue shows its direct settings and its jobs, is offered to card readers and permissions (a
        /// Direct one is no virtual queue for mobile release), is kept while a card reader targets it and
        /// loses its fallback to the Direct queue when that one's SNMP is switched off; behind the licence check (a trial
        /// installation, set by the test) a queue added for an Ebx device is an EbxDirect queue listed for that device, and (Pro)
        /// an IPP queue added as IppDirect forwards to its printer's IPP address and is handed to the PrinterManager, while one of a type
        /// no IPP queue has (Virtual) is refused.
        /// </summary>
        [Fact]
        public void TheQueuePagesActionsOnDirectAndEbxQueues()
        {
            WaitForPort(fixture.PrinterManagerPort);
            string host = Dns.GetHostEntry(Dns.GetHostName()).HostName;
            IMonitor monitor = DataBase.MonitorFactory.Create(host, "127.0.0.1", fixture.PrinterManagerPort);
            string moid = monitor.Oid.ToString();
            IQueue counter = DataBase.QueueFactory.Create(monitor, "Counter", QueueType.Direct);
            var admin = Admin();

            Ajax(admin, Management, "QueueEnableSnmpForAll");
            Assert.True(DataBase.QueueFactory.FindByOID(counter.Oid).DirectOrNull.IsSnmpAccounted);
            Assert.Contains("A4", Ajax(admin, Management, "QueueGetAvailableFormats", "oid", counter.Oid.ToString())["formats"].Select(f => (string)f));

            string reader = (string)Ajax(admin, Management, "NetcardCreateNetcard", "ip", "127.0.38.9", "description", "door")["oid"];
            Ajax(admin, Management, "NetcardChangeSetting", "oid", reader, "name", "targetqueue", "value", counter.Oid.ToString());
            Assert.Equal("error", (string)Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", moid)["msg_state"]);
            Assert.NotNull(DataBase.QueueFactory.FindByOID(counter.Oid));
            IQueue lobby = DataBase.QueueFactory.Create(monitor, "Lobby", QueueType.IppDirect);
            lobby.DirectOrNull.FallbackQueueID = counter.Oid;
            Assert.NotNull(Ajax(admin, Management, "QueueGetQueue", "monitor", moid, "queueOid", lobby.Oid.ToString())["direct"]);
            Assert.NotNull(Ajax(admin, Management, "QueueGetJobsForQueue", "oid", lobby.Oid.ToString())["jobs"]);
            Assert.Contains("Lobby", Ajax(admin, Management, "NetcardGetNetcard", "oid", reader).ToString());
            Assert.Contains("Lobby", Ajax(admin, Management, "PermissionGetDirectList").ToString());
            Assert.DoesNotContain("Counter", Ajax(admin, Management, "MobilePrint_MobileReleaseGetAllVirtualQueues").ToString());
            Ajax(admin, Management, "NetcardChangeSetting", "oid", reader, "name", "targetqueue", "value", lobby.Oid.ToString());
            Assert.Contains("127.0.38.9", Ajax(admin, Management, "QueueDoRemoveQueue", "filterMonitor", moid, "filterPrinters", "true", "oids", lobby.Oid.ToString()).ToString());
            quaravan.Core.App.Config.AllowRedirectToDirectOrEbx = true;
            Ajax(admin, Management, "QueueDoChangeQueue", "oid", counter.Oid.ToString(), "name", "direct.snmpEnabled", "value", "false");
            quaravan.Core.App.Config.AllowRedirectToDirectOrEbx = false;
            Assert.True(DataBase.QueueFactory.FindByOID(lobby.Oid).DirectOrNull.FallbackQueueID.IsNull);
            Ajax(admin, Management, "NetcardRemoveNetcard", "oid", reader);

            var installation = quaravan.Core.App.Installation.GetInstance();
            var mode = typeof(quaravan.Core.App.Installation).GetField("mode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object was = mode.GetValue(installation);
            var pro = typeof(quaravan.Core.App.Installation).GetField("pro", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object wasPro = pro.GetValue(installation);
            mode.SetValue(installation, quaravan.Core.App.Installation.Mode.Trial);
            try
            {
                IDevice mfp = DataBase.DeviceFactory.Create("127.0.38.8", DeviceType.Ebx);
                JToken listed = Ajax(admin, Management, "QueueDoAddEbxQueue", "oid", mfp.Oid.ToString(), "names", host + "\\Ebx1")["queues"].Single();
                Assert.Equal("Ebx1", (string)listed["name"]);
                Assert.Equal(QueueType.EbxDirect, DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse((string)listed["oid"])).Type);
                pro.SetValue(installation, true);
                string desk = (string)Ajax(admin, Management, "QueueDoAddIppQueue", "monitor", moid, "type", "IppDirect", "name", "Desk", "nameForReport", "Desk", "printerIpp", "ipp://127.0.38.7/ipp/print")["queue"];
                Assert.Equal("ipp://127.0.38.7/ipp/print", DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(desk)).DirectOrNull.IppPrinterUrl);
                Assert.Contains("Desk IppDirect", fixture.PrinterManager.IppQueues);
                Assert.Equal("unknown queue type", (string)Ajax(admin, Management, "QueueDoAddIppQueue", "monitor", moid, "type", "Virtual", "name", "Annex")["msg_text"]);
            }
            finally
            {
                mode.SetValue(installation, was);
                pro.SetValue(installation, wasPro);
            }
            Assert.Equal(moid, (string)Ajax(admin, Management, "QueueDoRemoveMonitor", "oid", moid)["monitor"]);
        }

        /// <summary>
        /// Held jobs released from the queue page to an Ebx device: the answer counts the jobs released to
        /// the device; a job whose owner is no longer known stays held and is not counted. In demo mode the device
        /// releases nothing (0 of 3); behind the licence check (a trial installation, set by the test) the
        /// PrinterManager is handed the two jobs of known owners (2 of 3).
        /// </summary>
        [Fact]
        public void HeldJobsReleasedToAnEbxDeviceAreCountedInTheAnswer()
        {
            WaitForPort(fixture.PrinterManagerPort);
            IQueue held = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("release-host", "127.0.0.1", fixture.PrinterManagerPort), "Held", QueueType.Virtual);
            IDevice mfp = DataBase.DeviceFactory.Create("127.0.44.8", DeviceType.Ebx);
            var jobs = new[] { "nina", "omar", "gone" }.Select(name =>
            {
                IUser owner = DataBase.UserFactory.Create(name, UserCreatorType.INTERNAL);
                IJob job = DataBase.JobFactory.Create(owner, held, new PrintJobInfo { DocumentName = name + ".pdf", JobOwner = name, Pages = 2, PagesBw = 2 }, CreatorType.WIN_SPOOLER);
                return job.Oid;
            }).ToList();
            DataBase.UserFactory.FindByName("gone", true).Name = "renamed";
            var admin = Admin();
            string elements = string.Join(",", jobs.Select(j => j.ToString()));

            Assert.Equal("0 of 3 jobs were released to the device.", (string)Ajax(admin, Management, "QueueDoBatchPrintEb", "target", mfp.Oid.ToString(), "elements", elements)["message"]);
            Assert.Empty(fixture.PrinterManager.Released);

            var installation = quaravan.Core.App.Installation.GetInstance();
            var mode = typeof(quaravan.Core.App.Installation).GetField("mode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object was = mode.GetValue(installation);
            mode.SetValue(installation, quaravan.Core.App.Installation.Mode.Trial);
            try
            {
                Assert.Equal("2 of 3 jobs were released to the device.", (string)Ajax(admin, Management, "QueueDoBatchPrintEb", "target", mfp.Oid.ToString(), "elements", elements)["message"]);
            }
            finally
            {
                mode.SetValue(installation, was);
            }
            Assert.Equal(new[] { "nina.pdf", "omar.pdf" }, fixture.PrinterManager.Released.Select(r => r.Split('_')[0]).OrderBy(n => n));
            Assert.All(fixture.PrinterManager.Released, r => Assert.EndsWith(" 127.0.44.8", r));
            Assert.Null(DataBase.JobFactory.FindByOID(jobs[2]).PrintOrNull);
        }

        /// <summary>
        /// The job list of a Direct queue comes in pages of the asked size: three jobs listed two at a time give a first
        /// page of two and a second of one, with the total of three.
        /// </summary>
        [Fact]
        public void TheJobsOfADirectQueueArePagedByTheAskedLimit()
        {
            IQueue direct = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("paging-host", "127.0.0.1", FreePort()), "Paged", QueueType.Direct);
            IUser owner = DataBase.UserFactory.Create("paula", UserCreatorType.INTERNAL);
            foreach (string name in new[] { "a", "b", "c" })
                DataBase.JobFactory.Create(owner, direct, new PrintJobInfo { DocumentName = name + ".pdf", JobOwner = "paula", Pages = 1, PagesBw = 1 }, CreatorType.WIN_SPOOLER);
            var admin = Admin();

            JObject first = Ajax(admin, Management, "QueueGetJobsForQueue", "oid", direct.Oid.ToString(), "skip", "0", "limit", "2");
            Assert.Equal(2, first["jobs"].Count());
            Assert.Equal(2, (int)first["entriesPerPage"]);
            Assert.Equal(3, (int)first["maxEntries"]);
            Assert.Single(Ajax(admin, Management, "QueueGetJobsForQueue", "oid", direct.Oid.ToString(), "skip", "2", "limit", "2")["jobs"]);
        }

        /// <summary>
        /// A favorite project deselected in the web pop-up's confirm (a query every site of the web servers answers) leaves the
        /// user's favorites; the other one stays.
        /// </summary>
        [Fact]
        public void AFavoriteDeselectedInTheWebPopupLeavesTheUsersFavorites()
        {
            IUser owner = DataBase.UserFactory.Create("fiona", UserCreatorType.INTERNAL);
            IProject kept = DataBase.ProjectFactory.Create("Kept", "kept", false);
            IProject dropped = DataBase.ProjectFactory.Create("Dropped", "dropped", false);
            owner.ProjectSettings.AddFavoriteProjects(new List<OID> { kept.Oid, dropped.Oid });
            IQueue queue = DataBase.QueueFactory.Create(DataBase.MonitorFactory.Create("popup-host", "127.0.0.1", FreePort()), "PopupHeld", QueueType.Virtual);
            IJob job = DataBase.JobFactory.Create(owner, queue, new PrintJobInfo { DocumentName = "fiona.pdf", JobOwner = "fiona", Pages = 1, PagesBw = 1 }, CreatorType.WIN_SPOOLER);

            Ajax(Browser(), Management, "WebPopupClientConfirm", "job_oid", job.Oid.ToString(), "project_favorites_deselected", dropped.Oid.ToString());
            Assert.Equal(new[] { kept.Oid }, DataBase.UserFactory.FindByOID(owner.Oid).ProjectSettings.FavoriteProjectIds);
        }

        /// <summary>
        /// The web pop-up client's subproject search by description lists only the subprojects whose description starts
        /// with the text, whatever their name.
        /// </summary>
        [Fact]
        public void TheWebPopupSubprojectSearchByDescriptionFiltersByDescription()
        {
            IProject project = DataBase.ProjectFactory.Create("Quay", "", true);
            project.AddSubproject("Alpha", "Kitchen");
            project.AddSubproject("Beta", "Harbour crane");
            JObject found = Ajax(Browser(), Management, "WebPopupClientGetSubprojects", "project_id", project.Oid.ToString(), "search_subproject", "", "search_subproject_desc", "harb");
            Assert.Equal(new[] { "Beta" }, found["subprojects"].Select(s => (string)s["name"]));
        }
    }
}
