using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using quaravan.PmBridge.Misc;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.ToolBox.Misc;

namespace Mobile.Tests
{
    /// <summary>
    /// The PrinterManager behind the held queues' monitor, as the tests stand it in: records the jobs
    /// the DataManager releases or deletes there. It listens (after the bridge's own 3 s start delay)
    /// on a free loopback port.
    /// </summary>
    sealed class PrinterManagerSide : DataManagerRequestHandlerBase, IDisposable
    {
        public readonly int Port;
        public readonly List<ReleaseJobInfo> Released = new List<ReleaseJobInfo>();
        public readonly List<string> Deleted = new List<string>();

        public PrinterManagerSide()
        {
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
            for (Port = 20000 + Process.GetCurrentProcess().Id % 10000; Port < 32767; Port++)
            {
                try
                {
                    var probe = new TcpListener(IPAddress.Any, Port);
                    probe.Start();
                    probe.Stop();
                    break;
                }
                catch (SocketException) { }
            }
            Start(Port);
            var watch = Stopwatch.StartNew();
            while (new PrinterManagerBridge("127.0.0.1", Port).GetQueueList(new GetQueueListRequest()).ErrorCode != BridgeErrorCode.None
                && watch.Elapsed < TimeSpan.FromSeconds(15))
            {
                Thread.Sleep(200);
            }
        }

        public void Dispose() => Stop();

        public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) { lock (Released) Released.AddRange(request.Jobs); return new ReleaseJobsResponse { Result = true }; }
        public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) { lock (Deleted) Deleted.AddRange(request.IDs); return new DeleteJobsResponse { Result = true }; }
        public override GetQueueListResponse OnGetQueueList(GetQueueListRequest request) => new GetQueueListResponse { QueueList = new List<string>() };
        public override ChangeMonitoringResponse OnChangeMonitoring(ChangeMonitoringRequest request) => throw new NotSupportedException();
        public override TestIppResponse OnTestIpp(TestIppRequest request) => throw new NotSupportedException();
        public override IppServerHealthStatusResponse OnIppServerHealthStatus(IppServerHealthStatusRequest request) => throw new NotSupportedException();
        public override StopMonitoringResponse OnStopMonitoring(StopMonitoringRequest request) => throw new NotSupportedException();
        public override ChangePortResponse OnChangePort(ChangePortRequest request) => throw new NotSupportedException();
        public override UpdateTimeZoneResponse OnUpdateTimeZone(UpdateTimeZoneRequest request) => throw new NotSupportedException();
        public override RestartPMResponse OnRestartPM(RestartPMRequest request) => throw new NotSupportedException();
        public override ChangeIppSettingResponse OnChangeIppSetting(ChangeIppSettingRequest request) => throw new NotSupportedException();
        public override SetDataManagerAddressResponse OnSetDataManagerAddress(SetDataManagerAddressRequest request) => throw new NotSupportedException();
        public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => throw new NotSupportedException();
        public override CopyJobsToDirectQueueResponse OnCopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request) => throw new NotSupportedException();
        public override GetIpsForQueuesResponse OnGetIpsForQueues(GetIpsForQueuesRequest request) => throw new NotSupportedException();
        public override ResumeDirectJobResponse OnResumeDirectJob(ResumeDirectJobRequest request) => throw new NotSupportedException();
        public override MoveDirectJobToVirualQueueResponse OnMoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request) => throw new NotSupportedException();
        public override CancelDirectJobResponse OnCancelDirectJob(CancelDirectJobRequest request) => throw new NotSupportedException();
        public override UpdateIppQueuesResponse OnUpdateIppQueues(UpdateIppQueuesRequest request) => throw new NotSupportedException();
        public override GetParameterResponse OnGetParameter(GetParameterRequest request) => throw new NotSupportedException();
        public override SetParameterResponse OnSetParameter(SetParameterRequest request) => throw new NotSupportedException();
        public override GetAllParametersResponse OnGetAllParameters(GetAllParametersRequest request) => throw new NotSupportedException();
        public override SearchIppDevicesResponse OnSearchIppDevices(SearchIppDevicesRequest request) => throw new NotSupportedException();
        public override GetServerAnalyserStringsResponse OnGetServerAnalyserStrings(GetServerAnalyserStringsRequest request) => throw new NotSupportedException();
        public override ShutdownResponse OnShutdown(ShutdownRequest request) => throw new NotSupportedException();
        public override GetIppCertificateResponse OnGetIppCertificate(GetIppCertificateRequest request) => throw new NotSupportedException();
        public override SetStartupInfoResponse OnSetStartupInfo(SetStartupInfoRequest request) => throw new NotSupportedException();
        public override PatchMoveToSmallBusinessResponse OnPatchMoveToSmallBusiness(PatchMoveToSmallBusinessRequest request) => throw new NotSupportedException();
    }
}
