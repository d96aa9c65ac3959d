using System;
using System.Collections.Generic;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;

namespace WebServer.Tests
{
    /// <summary>
    /// A PrinterManager's listener as the queue page reaches it through its monitor record: answers the printers it
    /// has, its IPP port (whose /isalive answers ok) and records which queues and released jobs the DataManager hands
    /// it; every other request is refused.
    /// </summary>
    public sealed class PrinterManagerSide : DataManagerRequestHandlerBase
    {
        public readonly List<string> Printers = new List<string> { "Hall", "Office" };
        public readonly List<string> Stopped = new List<string>();
        public readonly List<string> IppQueues = new List<string>();
        public readonly List<string> Released = new List<string>();
        private System.Net.HttpListener ipp;
        private int ippPort;

        public override GetQueueListResponse OnGetQueueList(GetQueueListRequest request) => new GetQueueListResponse { QueueList = new List<string>(Printers) };
        public override ChangeMonitoringResponse OnChangeMonitoring(ChangeMonitoringRequest request) => throw new NotSupportedException();
        public override TestIppResponse OnTestIpp(TestIppRequest request) => throw new NotSupportedException();
        public override IppServerHealthStatusResponse OnIppServerHealthStatus(IppServerHealthStatusRequest request) => throw new NotSupportedException();
        public override StopMonitoringResponse OnStopMonitoring(StopMonitoringRequest request) { request.Queues.ForEach(q => Stopped.Add(q.Name)); return new StopMonitoringResponse(); }
        public override UpdateIppQueuesResponse OnUpdateIppQueues(UpdateIppQueuesRequest request) { request.Queues.ForEach(q => IppQueues.Add(q.Name + " " + q.Type)); return new UpdateIppQueuesResponse(); }
        public override ChangePortResponse OnChangePort(ChangePortRequest request) => throw new NotSupportedException();
        public override UpdateTimeZoneResponse OnUpdateTimeZone(UpdateTimeZoneRequest request) => throw new NotSupportedException();
        public override RestartPMResponse OnRestartPM(RestartPMRequest request) => throw new NotSupportedException();
        public override ChangeIppSettingResponse OnChangeIppSetting(ChangeIppSettingRequest request) => throw new NotSupportedException();
        public override SetDataManagerAddressResponse OnSetDataManagerAddress(SetDataManagerAddressRequest request) => throw new NotSupportedException();
        public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) { request.Jobs.ForEach(j => Released.Add(j.NewJobName + " " + j.DeviceIP)); return new ReleaseJobsResponse { Result = true }; }
        public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => throw new NotSupportedException();
        public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) => throw new NotSupportedException();
        public override CopyJobsToDirectQueueResponse OnCopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request) => throw new NotSupportedException();
        public override GetIpsForQueuesResponse OnGetIpsForQueues(GetIpsForQueuesRequest request) => throw new NotSupportedException();
        public override ResumeDirectJobResponse OnResumeDirectJob(ResumeDirectJobRequest request) => throw new NotSupportedException();
        public override MoveDirectJobToVirualQueueResponse OnMoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request) => throw new NotSupportedException();
        public override CancelDirectJobResponse OnCancelDirectJob(CancelDirectJobRequest request) => throw new NotSupportedException();
        public override GetParameterResponse OnGetParameter(GetParameterRequest request)
        {
            if (ipp == null)
            {
                ippPort = WebServerFixture.FreePort();
                ipp = new System.Net.HttpListener();
                ipp.Prefixes.Add("http://127.0.0.1:" + ippPort + "/");
                ipp.Start();
                new System.Threading.Thread(() => { while (true) { var c = ipp.GetContext(); using (var w = new System.IO.StreamWriter(c.Response.OutputStream)) w.Write("ok"); } }) { IsBackground = true }.Start();
            }
            return new GetParameterResponse { Value = ippPort };
        }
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
