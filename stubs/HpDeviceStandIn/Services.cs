// Stand-in for the HP device's OXPd services (part of the HP device stand-in, see HpDevice.cs): each
// keeps what the product registers in the device's in-memory state and answers from it.
namespace HpDeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using OXPd.Common;
    using OXPd.Service.Accessories;
    using OXPd.Service.Authentication;
    using OXPd.Service.Authorization;
    using OXPd.Service.CertificateManagement;
    using OXPd.Service.Copy;
    using OXPd.Service.DeviceInfo;
    using OXPd.Service.Scan;
    using OXPd.Service.Statistics;
    using OXPd.Service.Test;
    using OXPd.Service.UIConfiguration;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AuthenticationService : IAuthenticationService
    {
        private readonly DeviceState state;
        public AuthenticationService(DeviceState state) { this.state = state; }

        public void RegisterAuthenticationAgent(AuthenticationAgentRecord authenticationAgentRecord)
        {
            lock (state.Lock)
            {
                state.AuthenticationAgents.RemoveAll(a => a.id == authenticationAgentRecord.id);
                state.AuthenticationAgents.Add(authenticationAgentRecord);
            }
        }

        public void UnregisterAuthenticationAgent(string agentId)
        {
            lock (state.Lock)
            {
                if (state.AuthenticationAgents.RemoveAll(a => a.id == agentId) == 0)
                    throw new FaultException("No authentication agent " + agentId);
            }
        }

        public GetAuthenticationAgentRecordsResponse GetAuthenticationAgentRecords(GetAuthenticationAgentRecordsRequest request)
        {
            lock (state.Lock)
                return new GetAuthenticationAgentRecordsResponse(state.AuthenticationAgents.ToArray());
        }

        public AuthenticationAgentRecord GetAuthenticationAgentRecord(string agentId)
        {
            lock (state.Lock)
                return state.AuthenticationAgents.FirstOrDefault(a => a.id == agentId);
        }

        /// <summary>A remote sign-in: the panel opens the agent's prompt under a new context.</summary>
        public string ReserveAuthenticationContext(string agentId)
        {
            lock (state.Lock)
            {
                if (!state.AuthenticationAgents.Any(a => a.id == agentId))
                    throw new FaultException("No authentication agent " + agentId);
                state.AuthenticationContextId = Guid.NewGuid().ToString();
                return state.AuthenticationContextId;
            }
        }

        public void ReleaseAuthenticationContext(string authenticationContextId)
        {
            lock (state.Lock)
                state.AuthenticationContextId = null;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AuthorizationService : IAuthorizationService
    {
        private readonly DeviceState state;
        public AuthorizationService(DeviceState state) { this.state = state; }

        /// <summary>The device's permissions, then one per registered top-level button.</summary>
        public GetPermissionsResponse GetPermissions(GetPermissionsRequest request)
        {
            string code = string.IsNullOrEmpty(request.languageCode) ? "en-US" : request.languageCode;
            List<Permission> permissions = DeviceState.Permissions
                .Select(p => new Permission { id = p[0], name = p[1], localizedName = new LocalizedString { code = code, value = p[1] } })
                .ToList();
            lock (state.Lock)
            {
                foreach (TopLevelButtonRecord button in state.TopLevelButtons)
                {
                    string title = button.title == null || button.title.Length == 0 ? button.id : (button.title.FirstOrDefault(t => t.code == code) ?? button.title[0]).value;
                    permissions.Add(new Permission { id = button.id, name = title, localizedName = new LocalizedString { code = code, value = title } });
                }
            }
            return new GetPermissionsResponse(permissions.ToArray());
        }

        public GetSignInMethodsResponse GetSignInMethods(GetSignInMethodsRequest request)
        {
            return new GetSignInMethodsResponse(new SignInMethod[0]);
        }

        public OXPd.Service.Authorization.ProxyConfiguration GetConfiguration()
        {
            lock (state.Lock)
                return state.Authorization;
        }

        /// <summary>Null removes the configuration.</summary>
        public void SetConfiguration(OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration)
        {
            lock (state.Lock)
                state.Authorization = proxyConfiguration;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class QuotaService : OXPd.Service.Quota.IQuotaService
    {
        private readonly DeviceState state;
        public QuotaService(DeviceState state) { this.state = state; }

        public OXPd.Service.Quota.ProxyConfiguration GetConfiguration()
        {
            lock (state.Lock)
                return state.Quota;
        }

        public void SetConfiguration(OXPd.Service.Quota.ProxyConfiguration proxyConfiguration)
        {
            lock (state.Lock)
                state.Quota = proxyConfiguration;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class StatisticsService : IStatisticsService
    {
        private readonly DeviceState state;
        public StatisticsService(DeviceState state) { this.state = state; }

        public OXPd.Domain.Statistics.JobStatisticsData GetJobData(uint ordinal)
        {
            throw new FaultException("No job with ordinal " + ordinal);
        }

        public JobIdByOrdinal[] GetJobList()
        {
            return new JobIdByOrdinal[0];
        }

        public StatisticsAgentRecord GetStatisticsAgentRecord(string agentId)
        {
            lock (state.Lock)
                return state.StatisticsAgents.FirstOrDefault(a => a.id == agentId);
        }

        public StatisticsAgentRecord[] GetStatisticsAgentRecords()
        {
            lock (state.Lock)
                return state.StatisticsAgents.ToArray();
        }

        public void RegisterStatisticsAgent(StatisticsAgentRecord statisticsAgentRecord)
        {
            lock (state.Lock)
            {
                state.StatisticsAgents.RemoveAll(a => a.id == statisticsAgentRecord.id);
                state.StatisticsAgents.Add(statisticsAgentRecord);
            }
        }

        public void UnregisterStatisticsAgent(string agentId)
        {
            lock (state.Lock)
            {
                if (state.StatisticsAgents.RemoveAll(a => a.id == agentId) == 0)
                    throw new FaultException("No statistics agent " + agentId);
            }
        }

        public void UnregisterAllCriticalStatisticsAgents()
        {
            lock (state.Lock)
                state.StatisticsAgents.RemoveAll(a => a.ackRequiredForDelete);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class UIConfigurationService : IUIConfigurationService
    {
        private readonly DeviceState state;
        private BrowserConfiguration browserConfiguration = new BrowserConfiguration();
        public UIConfigurationService(DeviceState state) { this.state = state; }

        public BrowserConfiguration GetBrowserConfiguration() { return browserConfiguration; }

        public void SetBrowserConfiguration(BrowserConfiguration browserConfiguration) { this.browserConfiguration = browserConfiguration; }

        public UIProfile GetUIProfile()
        {
            return new UIProfile { screenWidth = 800, screenHeight = 480, isColor = true, supportedLanguages = new[] { "en-US", "de-DE", "fr-FR", "es-ES", "it-IT", "nl-NL", "hu-HU" } };
        }

        public void RegisterTopLevelButton(TopLevelButtonRecord topLevelButtonRecord)
        {
            lock (state.Lock)
            {
                state.TopLevelButtons.RemoveAll(b => b.id == topLevelButtonRecord.id);
                state.TopLevelButtons.Add(topLevelButtonRecord);
            }
        }

        public void UnregisterTopLevelButton(string buttonId)
        {
            lock (state.Lock)
            {
                if (state.TopLevelButtons.RemoveAll(b => b.id == buttonId) == 0)
                    throw new FaultException("No button " + buttonId);
            }
        }

        public GetTopLevelButtonRecordsResponse GetTopLevelButtonRecords(GetTopLevelButtonRecordsRequest request)
        {
            lock (state.Lock)
                return new GetTopLevelButtonRecordsResponse(state.TopLevelButtons.ToArray());
        }

        public TopLevelButtonRecord GetTopLevelButtonRecord(string buttonId)
        {
            lock (state.Lock)
                return state.TopLevelButtons.FirstOrDefault(b => b.id == buttonId);
        }

        /// <summary>The panel shows the page; the new context replaces the one shown before.</summary>
        public string ReserveUIContext(BrowserTarget browserTarget)
        {
            lock (state.Lock)
            {
                string id = Guid.NewGuid().ToString();
                state.UiContexts[id] = browserTarget == null || browserTarget.webApplication == null ? null : browserTarget.webApplication.uri;
                state.CurrentUiContextId = id;
                return id;
            }
        }

        public void ReleaseUIContext(string uiContextId)
        {
            lock (state.Lock)
            {
                state.UiContexts.Remove(uiContextId);
                if (state.CurrentUiContextId == uiContextId)
                    state.CurrentUiContextId = null;
            }
        }

        public void EndUserSession(string uiContextId)
        {
            lock (state.Lock)
            {
                state.EndedUserSessions++;
                state.CurrentUiContextId = null;
            }
        }

        public string GetCurrentLanguage() { return "en-US"; }

        public SetCustomMessageResponse SetCustomMessage(SetCustomMessageRequest request)
        {
            lock (state.Lock)
                state.CustomMessage = request.message;
            return new SetCustomMessageResponse();
        }

        public GetCustomMessageResponse GetCustomMessage(GetCustomMessageRequest request)
        {
            lock (state.Lock)
                return new GetCustomMessageResponse(state.CustomMessage);
        }

        public void SetHomescreenMessage(HomescreenMessage homescreenMessage)
        {
            lock (state.Lock)
                state.HomescreenMessage = homescreenMessage;
        }

        public HomescreenMessage GetHomescreenMessage()
        {
            lock (state.Lock)
                return state.HomescreenMessage;
        }

        public GetApplicationAccessPointsResponse GetApplicationAccessPoints(GetApplicationAccessPointsRequest request)
        {
            return new GetApplicationAccessPointsResponse(new ApplicationAccessPoint[0]);
        }

        public GetUIAttributesResponse GetUIAttributes(GetUIAttributesRequest request)
        {
            return new GetUIAttributesResponse(new[] { new OXPd.Common.KeyValuePair { key = "screenSize", valueString = "800x480" } });
        }

        public GetConfigurableUIAttributesResponse GetConfigurableUIAttributes(GetConfigurableUIAttributesRequest request)
        {
            return new GetConfigurableUIAttributesResponse(new OXPd.Common.KeyValuePair[0]);
        }

        public RemoteReserveResponse ReserveRemoteUIContext(SignedMessage signedMessage)
        {
            throw new FaultException("Remote UI contexts are not offered by this device");
        }

        public void ResetUIInactivityTimer(string uiContextId) { }

        public void SetDefaultApplication(string applicationId)
        {
            lock (state.Lock)
                state.DefaultApplication = applicationId;
        }

        public string GetDefaultApplication()
        {
            lock (state.Lock)
                return state.DefaultApplication;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AccessoriesService : IAccessoriesService
    {
        private readonly DeviceState state;
        public AccessoriesService(DeviceState state) { this.state = state; }

        public AccessoryClass[] GetSupportedAccessoryClasses() { return new[] { AccessoryClass.Hid }; }

        public GetSharedAccessoryRecordsResponse GetSharedAccessoryRecords(GetSharedAccessoryRecordsRequest request)
        {
            lock (state.Lock)
                return new GetSharedAccessoryRecordsResponse(state.SharedAccessories.ToArray());
        }

        public GetOwnedAccessoryRecordsResponse GetOwnedAccessoryRecords(GetOwnedAccessoryRecordsRequest request)
        {
            lock (state.Lock)
                return new GetOwnedAccessoryRecordsResponse(state.OwnedAccessories.ToArray());
        }

        public void RegisterSharedAccessory(SharedAccessoryRecord sharedAccessoryRecord)
        {
            lock (state.Lock)
                state.SharedAccessories.Add(sharedAccessoryRecord);
        }

        /// <summary>The record is copied: the product reuses one record object for several registrations.</summary>
        public void RegisterOwnedAccessory(OwnedAccessoryRecord ownedAccessoryRecord)
        {
            lock (state.Lock)
            {
                state.OwnedAccessories.RemoveAll(r => r.vendorId == ownedAccessoryRecord.vendorId && r.productId == ownedAccessoryRecord.productId && r.serialNumber == ownedAccessoryRecord.serialNumber);
                state.OwnedAccessories.Add(new OwnedAccessoryRecord { vendorId = ownedAccessoryRecord.vendorId, productId = ownedAccessoryRecord.productId, serialNumber = ownedAccessoryRecord.serialNumber, serverContextId = ownedAccessoryRecord.serverContextId, callback = ownedAccessoryRecord.callback });
            }
        }

        public void UnregisterAccessory(ushort vendorId, ushort productId, string serialNumber)
        {
            lock (state.Lock)
            {
                state.OwnedAccessories.RemoveAll(r => r.vendorId == vendorId && r.productId == productId && (serialNumber == null || r.serialNumber == serialNumber));
                state.SharedAccessories.RemoveAll(r => r.vendorId == vendorId && r.productId == productId && (serialNumber == null || r.serialNumber == serialNumber));
            }
        }

        public string ReserveSharedAccessoryContext(string uiContextId, ushort vendorId, ushort productId, string serialNumber) { return Guid.NewGuid().ToString(); }

        public void ReleaseSharedAccessoryContext(string accessoryContextId) { }

        public void HidOpen(string accessoryContextId)
        {
            lock (state.Lock)
                state.OpenedAccessories.Add(accessoryContextId);
        }

        public HidReport HidReadReport(string accessoryContextId, HidReportType reportType) { return new HidReport { reportType = reportType, data = new byte[8] }; }

        public HidInfo HidGetInfo(string accessoryContextId) { return new HidInfo { inputReportLength = 8 }; }

        public void HidStartReading(string accessoryContextId, string serverContextId, WebResourceWithTimeout callback)
        {
            lock (state.Lock)
            {
                if (!state.OpenedAccessories.Contains(accessoryContextId))
                    throw new FaultException("Accessory " + accessoryContextId + " is not open");
                state.HidReading[accessoryContextId] = callback;
            }
        }

        public void HidStopReading(string accessoryContextId)
        {
            lock (state.Lock)
                state.HidReading.Remove(accessoryContextId);
        }

        public void HidWriteReport(string accessoryContextId, HidReport hidReport) { }

        public void HidClose(string accessoryContextId)
        {
            lock (state.Lock)
            {
                state.OpenedAccessories.Remove(accessoryContextId);
                state.HidReading.Remove(accessoryContextId);
            }
        }

        public void ResendOwnedAccessoryEvent(ushort vendorId, ushort productId, string serialNumber) { }

        public EnumerateAccessoriesResponse EnumerateAccessories(EnumerateAccessoriesRequest request)
        {
            lock (state.Lock)
                return new EnumerateAccessoriesResponse(state.OwnedAccessories.Select(r => new Accessory { vendorId = r.vendorId, productId = r.productId, serialNumber = r.serialNumber, accessoryClass = AccessoryClass.Hid, isOwned = true }).ToArray());
        }

        public void HidStartRemoteReading(string accessoryContextId, string serverContextId, WebResourceWithTimeout callback)
        {
            HidStartReading(accessoryContextId, serverContextId, callback);
        }
    }

    /// <summary>A copy runs at once: the job is reported done to the ticket's callback.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CopyService : ICopyService
    {
        private readonly DeviceState state;
        public CopyService(DeviceState state) { this.state = state; }

        public void CancelCopyJob(string uiContextId, string copyJobId)
        {
            lock (state.Lock)
            {
                if (!state.CopyJobs.ContainsKey(copyJobId))
                    throw new FaultException("No copy job " + copyJobId);
                state.CopyJobs[copyJobId] = new CopyJobStatus { resultCode = JobResultCode.Canceled };
            }
        }

        /// <summary>As a colour duplex device lists them: every option of the copy ticket, an enum option with its values but Other, any other with no list (any value).</summary>
        public CopyOptionsProfile GetCopyOptionsProfile()
        {
            return new CopyOptionsProfile
            {
                optionDefinitions = typeof(CopyOptions).GetProperties().Where(p => p.Name != "Any").Select(p => new OXPd.Domain.Options.OptionDefinition
                {
                    optionName = p.Name,
                    allowedValues = p.PropertyType.IsEnum ? Enum.GetNames(p.PropertyType).Where(n => n != "Other").ToArray() : null,
                }).ToArray()
            };
        }

        public CopyOptions GetDefaultCopyOptions() { return new CopyOptions(); }

        public CopyJobStatus GetCopyJobStatus(string copyJobId)
        {
            lock (state.Lock)
            {
                CopyJobStatus status;
                if (!state.CopyJobs.TryGetValue(copyJobId, out status))
                    throw new FaultException("No copy job " + copyJobId);
                return status;
            }
        }

        public OXPd.Service.Copy.DeviceStatus GetDeviceStatus() { return new OXPd.Service.Copy.DeviceStatus(); }

        public string StartCopyJob(string uiContextId, string serverContextId, CopyTicket copyTicket, bool validate)
        {
            string jobId = Guid.NewGuid().ToString();
            lock (state.Lock)
                state.CopyJobs[jobId] = new CopyJobStatus { resultCode = JobResultCode.Active };
            if (copyTicket != null && copyTicket.callback != null && !string.IsNullOrEmpty(copyTicket.callback.uri))
            {
                string uri = copyTicket.callback.uri;
                HpDevice.Later("copy callback", () =>
                {
                    CopyJobStatus status = new CopyJobStatus { resultCode = JobResultCode.Succeeded, resultReason = "done" };
                    lock (state.Lock)
                    {
                        if (state.CopyJobs[jobId].resultCode == JobResultCode.Canceled)
                            status = state.CopyJobs[jobId];
                        state.CopyJobs[jobId] = status;
                    }
                    HpDevice.Call<ICopyServiceCallback>(uri, c => c.CopyJobEvent(new CopyJobEventData { jobId = jobId, serverContextId = serverContextId, status = status }));
                });
            }
            return jobId;
        }

        public CopyTicketValidation ValidateCopyTicket(CopyTicket copyTicket) { return new CopyTicketValidation { isTicketValid = copyTicket != null && copyTicket.copyOptions != null }; }

        public string ReleaseCopyJob(string uiContextId, string serverContextId, ReleaseCopyTicket releaseCopyTicket) { throw new FaultException("No stored copy jobs on this device"); }

        public void DeleteStoredCopyJob(string uiContextId, string copyJobId, string storeJobPassword) { throw new FaultException("No stored copy jobs on this device"); }

        public EnumerateStoredCopyJobsResponse EnumerateStoredCopyJobs(EnumerateStoredCopyJobsRequest request) { return new EnumerateStoredCopyJobsResponse(new StoredCopyJob[0]); }
    }

    /// <summary>A scan runs at once: the job is reported done to the ticket's callback.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ScanService : IScanService
    {
        private readonly DeviceState state;
        public ScanService(DeviceState state) { this.state = state; }

        public void CancelScanJob(string uiContextId, string scanJobId)
        {
            lock (state.Lock)
            {
                if (!state.ScanJobs.ContainsKey(scanJobId))
                    throw new FaultException("No scan job " + scanJobId);
                state.ScanJobs[scanJobId] = new ScanJobStatus { resultCode = ResultCode.CANCEL };
            }
        }

        public BasicOptionsProfile GetBasicOptionsProfile(TransmissionMode transmissionMode) { return new BasicOptionsProfile(); }

        public BasicOptions GetDefaultBasicOptions(TransmissionMode transmissionMode) { return new BasicOptions(); }

        public FileOptions GetDefaultFileOptions(FileType fileType, ColorMode colorMode) { return new FileOptions(); }

        public FileOptionsProfile GetFileOptionsProfile(FileType fileType, ColorMode colorMode) { return new FileOptionsProfile(); }

        public ScanJobStatus GetScanJobStatus(string scanJobId)
        {
            lock (state.Lock)
            {
                ScanJobStatus status;
                if (!state.ScanJobs.TryGetValue(scanJobId, out status))
                    throw new FaultException("No scan job " + scanJobId);
                return status;
            }
        }

        public ScannerStatus GetScannerStatus() { return new ScannerStatus(); }

        public TransmissionModeProfile GetTransmissionModeProfile()
        {
            return new TransmissionModeProfile { destinationTypesByTransmissionModes = new[] { new DestinationTypesByTransmissionMode { transmissionMode = TransmissionMode.StoreInNetworkFolder, destinationTypes = new DestinationType[0] } } };
        }

        private string Start(string serverContextId, string callbackUri)
        {
            string jobId = Guid.NewGuid().ToString();
            lock (state.Lock)
                state.ScanJobs[jobId] = new ScanJobStatus { resultCode = ResultCode.SUCCESS, resultReason = "scanning" };
            if (!string.IsNullOrEmpty(callbackUri))
            {
                HpDevice.Later("scan callback", () =>
                {
                    ScanJobStatus status;
                    lock (state.Lock)
                        status = state.ScanJobs[jobId];
                    HpDevice.Call<IScanServiceCallback>(callbackUri, c => c.ScanJobEvent(new ScanJobEventData { jobId = jobId, serverContextId = serverContextId, status = status }));
                });
            }
            return jobId;
        }

        public string StartScanJob(string uiContextId, string serverContextId, ScanTicket scanTicket)
        {
            return Start(serverContextId, scanTicket == null || scanTicket.callback == null ? null : scanTicket.callback.uri);
        }

        public ScanTicketValidation ValidateScanTicket(ScanTicket scanTicket) { return new ScanTicketValidation { isScanTicketValid = scanTicket != null && scanTicket.basicOptions != null }; }

        /// <summary>Every value of each scan option the profile lists (no custom size limits).</summary>
        public BasicOptionsProfile2 GetBasicOptionsProfile2(TransmissionMode transmissionMode)
        {
            var profile = new BasicOptionsProfile2();
            foreach (var p in typeof(BasicOptionsProfile2).GetProperties().Where(p => p.PropertyType.IsArray && p.PropertyType.GetElementType().IsEnum))
                p.SetValue(profile, Enum.GetValues(p.PropertyType.GetElementType()));
            return profile;
        }

        public BasicOptions2 GetDefaultBasicOptions2(TransmissionMode transmissionMode) { return new BasicOptions2(); }

        public string StartScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket)
        {
            return Start(serverContextId, scanTicket == null || scanTicket.callback == null ? null : scanTicket.callback.uri);
        }

        public ScanTicketValidation ValidateScanTicket2(ScanTicket2 scanTicket) { return new ScanTicketValidation { isScanTicketValid = scanTicket != null && scanTicket.basicOptions != null }; }

        public string StartRemoteScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket) { return StartScanJob2(uiContextId, serverContextId, scanTicket); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DeviceInfoService : IDeviceInfoService
    {
        private readonly DeviceState state;
        public DeviceInfoService(DeviceState state) { this.state = state; }

        public ManufacturerInfo GetManufacturerInfo() { return new ManufacturerInfo { deviceSerialNumber = state.SerialNumber, modelName = state.ModelName }; }

        public CustomerInfo GetCustomerInfo() { return new CustomerInfo { deviceLocation = state.Location }; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TestService : ITestService
    {
        private readonly DeviceState state;
        public TestService(DeviceState state) { this.state = state; }

        public string SyncEchoString(string message, uint millisecondsDelay) { System.Threading.Thread.Sleep((int)Math.Min(millisecondsDelay, 5000)); return message; }

        public void AsyncEchoString(string message, uint millisecondsDelay, WebResourceWithTimeout callback) { }

        public SyncEchoBinaryResponse SyncEchoBinary(SyncEchoBinaryRequest request) { return new SyncEchoBinaryResponse(request.data); }

        public void AsyncEchoBinary(AsyncEchoBinaryRequest request) { }

        public string ExecuteJavaScript(string uiContextId, string script) { return string.Empty; }

        public BrowserState GetBrowserState() { return new BrowserState(); }

        /// <summary>The panel as an image: one grey 1x1 PNG.</summary>
        public GetScreenCaptureResponse GetScreenCapture(GetScreenCaptureRequest request)
        {
            return new GetScreenCaptureResponse(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNoAAAAggCBd81ytgAAAABJRU5ErkJggg=="));
        }

        public void PressKey(KeyCode keyCode, bool isAltPressed, bool isControlPressed, bool isShiftPressed) { }

        public void PressScreen(ushort xCoordinate, ushort yCoordinate) { }

        public void SetCaret(bool visible) { }

        public bool IsServiceEnabled() { return state.TestServiceEnabled; }

        public void EnableService() { state.TestServiceEnabled = true; }

        public void DisableService() { state.TestServiceEnabled = false; }

        public XMLElementContainer GetTestStatistics(XMLElementContainer payload) { return new XMLElementContainer(); }

        public XMLElementContainer GetTestConfiguration() { return new XMLElementContainer(); }

        public void LaunchAppAccessPoint(string appAccessPointId) { }

        public void SetTestConfiguration(XMLElementContainer payload) { }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CertificateManagementService : ICertificateManagementService
    {
        private readonly DeviceState state;
        public CertificateManagementService(DeviceState state) { this.state = state; }

        public ExportCertificatesResponse ExportCertificates(ExportCertificatesRequest request)
        {
            lock (state.Lock)
                return new ExportCertificatesResponse(state.Certificates.ToArray());
        }

        public ImportCertificateResponse ImportCertificate(ImportCertificateRequest request)
        {
            lock (state.Lock)
                state.Certificates.Add(request.certificate);
            return new ImportCertificateResponse();
        }

        public RemoveCertificateResponse RemoveCertificate(RemoveCertificateRequest request)
        {
            lock (state.Lock)
                state.Certificates.RemoveAll(c => c.SequenceEqual(request.certificate));
            return new RemoveCertificateResponse();
        }

        public ImportRemoteAppCertificateResponse ImportRemoteAppCertificate(ImportRemoteAppCertificateRequest request)
        {
            lock (state.Lock)
                state.RemoteAppCertificates.Add(request.certificate);
            return new ImportRemoteAppCertificateResponse();
        }

        public RemoveRemoteAppCertificateResponse RemoveRemoteAppCertificate(RemoveRemoteAppCertificateRequest request)
        {
            lock (state.Lock)
                state.RemoteAppCertificates.RemoveAll(c => c.SequenceEqual(request.certificate));
            return new RemoveRemoteAppCertificateResponse();
        }

        public ExportRemoteAppCertificatesResponse ExportRemoteAppCertificates(ExportRemoteAppCertificatesRequest request)
        {
            lock (state.Lock)
                return new ExportRemoteAppCertificatesResponse(state.RemoteAppCertificates.ToArray());
        }
    }
}
