using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Net;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>The DataManager's side of the bridge as the tests stand it in: records what the PrinterManager reports, answers as set.</summary>
    sealed class DataManagerSide : PrinterManagerRequestHandlerBase
    {
        public NewJobEventRequest NewJob;
        public string MoveTo;
        public NewJobEventResponse Answer; // else "move to the virtual spool as MoveTo"
        public List<GetMonitoringPrinterListResponse.Queue> Monitored = new List<GetMonitoringPrinterListResponse.Queue>();
        public int Heartbeats;
        public readonly BlockingCollection<string> Statuses = new BlockingCollection<string>();

        public override NewJobEventResponse OnNewJobEvent(NewJobEventRequest request)
        {
            NewJob = request;
            return Answer ?? new NewJobEventResponse { MoveToVirtualJobId = MoveTo };
        }

        public override SetJobStatusResponse OnSetJobStatus(SetJobStatusRequest request)
        {
            Statuses.Add(request.JobId + ":" + request.Status + ":" + request.LastError);
            return new SetJobStatusResponse { Ok = true };
        }

        public override GetMonitoringPrinterListResponse OnGetMonitoringPrinterList(GetMonitoringPrinterListRequest request, string ipAddress) => new GetMonitoringPrinterListResponse { Queues = Monitored };
        public override SendHeartbeatResponse OnHeartbeat(SendHeartbeatRequest request) { Interlocked.Increment(ref Heartbeats); return new SendHeartbeatResponse(); }
        public override void TryUpdateMonitorIpAddressAndHostname(string monitorOid, string ipAddress, string hostName) { }
        public override ReadyToPrintEbxDirectResponse OnReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request) => throw new NotSupportedException();
        public override ReadyToPrintInstantResponse OnReadyToPrintInstant(ReadyToPrintInstantRequest request) { Statuses.Add(request.JobID + ":ReadyToPrintInstant"); return new ReadyToPrintInstantResponse(); }
        public override MonitorEventLogResponse OnMonitorEventLog(MonitorEventLogRequest request, string ipAddress) => new MonitorEventLogResponse();
        public override PrintErrorResponse OnPrintError(PrintErrorRequest request) { Statuses.Add(request.JobID + ":PrintError:" + request.Reason); return new PrintErrorResponse { Delete = true }; }
        public override NewJobDoneResponse OnNewJobDone(NewJobDoneRequest request) { Statuses.Add(request.JobID + ":NewJobDone"); return new NewJobDoneResponse(); }
        public override SetHpJobIdResponse OnSetHpJobId(SetHpJobIdRequest request) { Statuses.Add(request.JobId + ":HpJobId:" + request.HpJobID); return new SetHpJobIdResponse(); }
        public override SetHpGuidResponse OnSetHpGuid(SetHpGuidRequest request) { Statuses.Add(request.JobId + ":HpGuid:" + request.HpGuid); return new SetHpGuidResponse(); }
        public override RemoveHiddenAndPrintEbxDirectResponse OnRemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request) => throw new NotSupportedException();
    }

    /// <summary>
    /// The link both ways, started once for the collection: the PrinterManager's own request handler
    /// (what PrinterManagerApplication.Start opens on Config.Port) and the DataManager stand-in the
    /// PrinterManager reports to.
    /// </summary>
    public sealed class Link : IDisposable
    {
        internal readonly DataManagerSide DataManager = new DataManagerSide();
        internal readonly PrinterManagerBridge Bridge;
        internal readonly int PrinterManagerPort;
        readonly int dataManagerPort = Spool.FreePort();
        readonly bool useWmi;

        public Link()
        {
            Spool.Init();
            // Mono has no WMI: the queue list then comes from the spooler at once, not after WMI's 5 s.
            useWmi = Config.UseManagementObjectSearcher;
            Config.UseManagementObjectSearcher = false;
            // As Program.Main: devices' own certificates are trusted.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => true;
            int pmPort = Spool.FreePort();
            DataManager.Start(dataManagerPort);
            DataManagerConnector.InitDataManagerConnector();
            DataManagerRequestHandler.GetInstance().Start(pmPort);
            Bridge = new PrinterManagerBridge("127.0.0.1", pmPort);
            PrinterManagerPort = pmPort;
            WaitListening(dataManagerPort);
            WaitListening(pmPort);
        }

        /// <summary>Points the PrinterManager at the DataManager stand-in (other tests of the collection point it elsewhere).</summary>
        internal DataManagerSide Use()
        {
            Config.ObjectId = "pm-test";
            Config.DataServerIP = "127.0.0.1";
            Config.DataServerPort = dataManagerPort;
            Config.ResolveSendingHost = false;
            return DataManager;
        }

        /// <summary>The listeners open their port a few seconds after Start.</summary>
        internal static void WaitListening(int port)
        {
            var sw = Stopwatch.StartNew();
            while (!System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port))
            {
                Assert.True(sw.ElapsedMilliseconds < 20000, "nothing listens on " + port);
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            DataManagerRequestHandler.GetInstance().Stop();
            DataManager.Stop();
            Config.UseManagementObjectSearcher = useWmi;
        }
    }

    [CollectionDefinition("DataManager")]
    public class LinkCollection : ICollectionFixture<Link> { }
}
