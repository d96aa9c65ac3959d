using System;
using System.Collections.Generic;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;

namespace PmBridge.Tests
{
    /// <summary>The PrinterManager's listener as the tests stand it in: answers the queue list, nothing else.</summary>
    sealed class PrinterManagerSide : DataManagerRequestHandlerBase
    {
        public override GetQueueListResponse OnGetQueueList(GetQueueListRequest request) => new GetQueueListResponse { QueueList = new List<string> { "Secure", "Direct Ä" } };
        public override ChangeMonitoringResponse OnChangeMonitoring(ChangeMonitoringRequest request) => throw new NotSupportedException();
        public override TestIppResponse OnTestIpp(TestIppRequest request) => throw new NotSupportedException();
        public override IppServerHealthStatusResponse OnIppServerHealthStatus(IppServerHealthStatusRequest request) => throw new NotSupportedException();
        public override StopMonitoringResponse OnStopMonitoring(StopMonitoringRequest request) => throw new NotSupportedException();
        public override ChangePortResponse OnChangePort(ChangePortRequest request) => throw new NotSupportedException();
        public override UpdateTimeZoneResponse OnUpdateTimeZone(UpdateTimeZoneRequest request) => throw new NotSupportedException();
        public override RestartPMResponse OnRestartPM(RestartPMRequest request) => throw new NotSupportedException();
        public override ChangeIppSettingResponse OnChangeIppSetting(ChangeIppSettingRequest request) => throw new NotSupportedException();
        public override SetDataManagerAddressResponse OnSetDataManagerAddress(SetDataManagerAddressRequest request) => throw new NotSupportedException();
        public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) => throw new NotSupportedException();
        public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => throw new NotSupportedException();
        public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) => throw new NotSupportedException();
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

    /// <summary>The DataManager's listener as the tests stand it in: records a job status and the monitor update.</summary>
    sealed class DataManagerSide : PrinterManagerRequestHandlerBase
    {
        public SetJobStatusRequest Received;
        public string UpdatedMonitor;

        public override void TryUpdateMonitorIpAddressAndHostname(string monitorOid, string ipAddress, string hostName) => UpdatedMonitor = monitorOid + "|" + ipAddress;
        public override SetJobStatusResponse OnSetJobStatus(SetJobStatusRequest request) { Received = request; return new SetJobStatusResponse { Ok = true }; }
        public override GetMonitoringPrinterListResponse OnGetMonitoringPrinterList(GetMonitoringPrinterListRequest request, string ipAddress) => throw new NotSupportedException();
        public override NewJobEventResponse OnNewJobEvent(NewJobEventRequest request) => throw new NotSupportedException();
        public override ReadyToPrintEbxDirectResponse OnReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request) => throw new NotSupportedException();
        public override ReadyToPrintInstantResponse OnReadyToPrintInstant(ReadyToPrintInstantRequest request) => throw new NotSupportedException();
        public override SendHeartbeatResponse OnHeartbeat(SendHeartbeatRequest request) => throw new NotSupportedException();
        public override MonitorEventLogResponse OnMonitorEventLog(MonitorEventLogRequest request, string ipAddress) => throw new NotSupportedException();
        public override PrintErrorResponse OnPrintError(PrintErrorRequest request) => throw new NotSupportedException();
        public override NewJobDoneResponse OnNewJobDone(NewJobDoneRequest request) => throw new NotSupportedException();
        public override SetHpJobIdResponse OnSetHpJobId(SetHpJobIdRequest request) => throw new NotSupportedException();
        public override SetHpGuidResponse OnSetHpGuid(SetHpGuidRequest request) => throw new NotSupportedException();
        public override RemoveHiddenAndPrintEbxDirectResponse OnRemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request) => throw new NotSupportedException();
    }
}
