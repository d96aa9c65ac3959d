/*
 * Sends typed requests to a remote server at a fixed IP and port and returns the matching typed
 * responses. Each call opens its own TCP connection. Send writes the encrypted request envelope,
 * reads until the peer closes the connection, and returns the raw text. Each public method passes
 * that text to Crypter.ParseResponse and turns any exception into an error response of the same
 * type, so callers check ErrorCode instead of catching exceptions. The static CloseTimeoutGetter
 * and CopyJobsLock are shared by every instance in the process.
 */
using Newtonsoft.Json;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PmBridge.Log;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using System;
using System.Net.Sockets;
using System.Text;

namespace quaravan.PmBridge.GetFromPM
{
    public sealed class PrinterManagerBridge
    {
        /// <summary>
        /// The host to connect to, set once by the constructor and used for every exchange and in
        /// the connection error log.
        /// </summary>
        private string ip = string.Empty;
        /// <summary>
        /// The initializer is always replaced by the constructor argument, so 11031 never reaches a
        /// connection through the shown code.
        /// </summary>
        private int port = 11031;

        /// <summary>
        /// Read on every Send and passed to Socket.Close, so replacing it changes the close
        /// behaviour of all bridge instances at once. The default returns -1.
        /// </summary>
        public static Func<int> CloseTimeoutGetter = () => -1;

        /// <summary>
        /// Static, so CopyJobsToDirectQueue calls are serialized across every bridge instance in
        /// the process, not only within one instance.
        /// </summary>
        public static readonly object CopyJobsLock = new object();

        /// <summary>
        /// Only stores the endpoint; nothing connects until a request method runs.
        /// </summary>
        public PrinterManagerBridge(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>
        /// Performs one request/reply exchange and returns the undecoded reply text. Failures are
        /// logged here and rethrown, and every public caller converts them into an error response.
        /// </summary>
        private string Send(IRequest request)
        {
            // The uid is stamped before encryption so it travels inside the payload.
            // Non-small-business requests, or non-small-business hosts, leave SmallBusinessUid as
            // the caller set it.
            if (request is SmallBusinessBaseRequest sbRequest
                    && ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                sbRequest.SmallBusinessUid = SmallBusiness.StaticUid;
            }

            // Read from the registry on each call, so a changed buffer size applies to the next
            // request without a restart.
            int bufferSize = Config.PmBridgeBufferSize;
            try
            {
                using (TcpClient client = new TcpClient(this.ip, this.port))
                {
                    using (NetworkStream stream = client.GetStream())
                    {
                        // Yields the URL-encoded, compressed and optionally TripleDES-encrypted
                        // class/data envelope built by Crypter.
                        byte[] dataToSend = Crypter.Encrypt(request);
                        stream.Write(dataToSend, 0, dataToSend.Length);
                        string responseData = string.Empty;

                        int bytes;
                        // Read returns 0 only when the peer shuts down its side, so the reply has
                        // no length prefix and ends only when the server closes the connection
                        // after answering.
                        do
                        {
                            // A fresh buffer is used for each read and each chunk is decoded as it
                            // arrives. For example, a 150000-byte reply with the default 65536
                            // buffer needs at least three data reads plus the final zero-byte
                            // read.
                            byte[] buffer = new Byte[bufferSize];
                            bytes = stream.Read(buffer, 0, buffer.Length);
                            responseData = responseData + Encoding.Default.GetString(buffer, 0, bytes);
                        }
                        while (bytes > 0);
                        // Closes the socket with the configured timeout before the using blocks
                        // dispose the stream and the client.
                        client.Client.Close(CloseTimeoutGetter());
                        return responseData;
                    }
                }
            }
            catch (SocketException sox)
            {
                // A connection failure is logged with the endpoint and rethrown, so
                // Crypter.CreateErrorResponse can map it to BridgeErrorCode.SocketException.
                Logger.System().Error("No connection to PrinterManager {0}:{1}", ip, port);
                throw sox;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an encryption or buffer error, is logged in full and
                // rethrown to the public caller.
                Logger.System().Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Every public request method below follows this shape: Send, then ParseResponse, which
        /// accepts the reply only if its class tag names exactly this response type. An empty or
        /// mismatched reply gives an UnknownResponse error rather than an exception.
        /// </summary>
        public GetQueueListResponse GetQueueList(GetQueueListRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetQueueListResponse>(Send(request));
            }
            catch (Exception ex)
            {
                // A SocketException becomes ErrorCode SocketException with the socket's numeric
                // error code as the description. Any other exception becomes UnknownResponse
                // carrying the exception message.
                return Crypter.CreateErrorResponse<GetQueueListResponse>(ex);
            }
        }

        public TestIppResponse TestIpp(TestIppRequest request)
        {
            try
            {
                return Crypter.ParseResponse<TestIppResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<TestIppResponse>(ex);
            }
        }

        public IppServerHealthStatusResponse GetIppServerHealthStatus(IppServerHealthStatusRequest request)
        {
            try
            {
                return Crypter.ParseResponse<IppServerHealthStatusResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<IppServerHealthStatusResponse>(ex);
            }
        }

        public ChangeMonitoringResponse ChangeMonitoring(ChangeMonitoringRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ChangeMonitoringResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ChangeMonitoringResponse>(ex);
            }
        }

        public StopMonitoringResponse StopMonitoring(StopMonitoringRequest request)
        {
            try
            {
                return Crypter.ParseResponse<StopMonitoringResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<StopMonitoringResponse>(ex);
            }
        }

        public ChangePortResponse ChangePort(ChangePortRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ChangePortResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ChangePortResponse>(ex);
            }
        }

        public ChangeIppSettingResponse ChangeIppSetting(ChangeIppSettingRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ChangeIppSettingResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ChangeIppSettingResponse>(ex);
            }
        }

        public UpdateTimeZoneResponse UpdateTimeZone(UpdateTimeZoneRequest request)
        {
            try
            {
                return Crypter.ParseResponse<UpdateTimeZoneResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<UpdateTimeZoneResponse>(ex);
            }
        }

        public RestartPMResponse RestartPm(RestartPMRequest request)
        {
            try
            {
                return Crypter.ParseResponse<RestartPMResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<RestartPMResponse>(ex);
            }
        }

        public SetDataManagerAddressResponse SetDataManagerAddress(SetDataManagerAddressRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetDataManagerAddressResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetDataManagerAddressResponse>(ex);
            }
        }

        public ReleaseJobsResponse ReleaseJobs(ReleaseJobsRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ReleaseJobsResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ReleaseJobsResponse>(ex);
            }
        }


        public PrepareJobsForCloudPrintResponse PrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request)
        {
            try
            {
                return Crypter.ParseResponse<PrepareJobsForCloudPrintResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<PrepareJobsForCloudPrintResponse>(ex);
            }
        }


        public DeleteJobsResponse DeleteJobs(DeleteJobsRequest request)
        {
            try
            {
                return Crypter.ParseResponse<DeleteJobsResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<DeleteJobsResponse>(ex);
            }
        }


        public CopyJobsToDirectQueueResponse CopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request)
        {
            // The whole exchange runs inside the static lock, so a slow server holds up every
            // other copy request in the process until this one returns or fails.
            lock (CopyJobsLock)
            {
                try
                {
                    // The error conversion also happens inside the lock, so the lock is released
                    // on both the success and the failure path.
                    return Crypter.ParseResponse<CopyJobsToDirectQueueResponse>(Send(request));
                }
                catch (Exception ex)
                {
                    return Crypter.CreateErrorResponse<CopyJobsToDirectQueueResponse>(ex);
                }
            }
        }


        public GetIpsForQueuesResponse GetIpsForQueues(GetIpsForQueuesRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetIpsForQueuesResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetIpsForQueuesResponse>(ex);
            }
        }

        public ResumeDirectJobResponse ResumeDirectJob(ResumeDirectJobRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ResumeDirectJobResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ResumeDirectJobResponse>(ex);
            }
        }



        public MoveDirectJobToVirualQueueResponse MoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request)
        {
            try
            {
                return Crypter.ParseResponse<MoveDirectJobToVirualQueueResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<MoveDirectJobToVirualQueueResponse>(ex);
            }
        }


        public CancelDirectJobResponse CancelDirectJob(CancelDirectJobRequest request)
        {
            try
            {
                return Crypter.ParseResponse<CancelDirectJobResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<CancelDirectJobResponse>(ex);
            }
        }

        public UpdateIppQueuesResponse UpdateIppQueues(UpdateIppQueuesRequest request)
        {
            try
            {
                return Crypter.ParseResponse<UpdateIppQueuesResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<UpdateIppQueuesResponse>(ex);
            }
        }


        public GetParameterResponse GetParameter(GetParameterRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetParameterResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetParameterResponse>(ex);
            }
        }


        public SetParameterResponse SetParameter(SetParameterRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetParameterResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetParameterResponse>(ex);
            }
        }


        public GetAllParametersResponse GetAllParameters(GetAllParametersRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetAllParametersResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetAllParametersResponse>(ex);
            }
        }

        public SearchIppDevicesResponse SearchIppDevices(SearchIppDevicesRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SearchIppDevicesResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SearchIppDevicesResponse>(ex);
            }
        }


        public GetServerAnalyserStringsResponse GetServerAnalyserStrings(GetServerAnalyserStringsRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetServerAnalyserStringsResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetServerAnalyserStringsResponse>(ex);
            }
        }


        public ShutdownResponse Shutdown(ShutdownRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ShutdownResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ShutdownResponse>(ex);
            }

        }

        public GetIppCertificateResponse GetIppCertificate(GetIppCertificateRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetIppCertificateResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetIppCertificateResponse>(ex);
            }
        }



        public SetStartupInfoResponse SetStartupInfo(SetStartupInfoRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetStartupInfoResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetStartupInfoResponse>(ex);
            }
        }

        public PatchMoveToSmallBusinessResponse PatchMoveToSmallBusiness(PatchMoveToSmallBusinessRequest request)
        {
            try
            {
                return Crypter.ParseResponse<PatchMoveToSmallBusinessResponse>(Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<PatchMoveToSmallBusinessResponse>(ex);
            }
        }
    }
}
