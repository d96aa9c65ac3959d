/*
 * Client side of a request/response exchange over TCP. Each public method passes a typed request
 * to Send, which opens a new connection, fills in the monitor key and the local host name, writes
 * the encrypted request, reads until the peer closes, and returns the raw reply text. The calling
 * method then parses that text into the matching response type. Any failure becomes an error
 * response instead of an exception, except a socket error in MonitorEventLog. The address, port
 * and default monitor key are fixed for each instance, so one instance always talks to one
 * endpoint.
 */
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Log;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using System;
using System.Net.Sockets;
using System.Text;

namespace quaravan.PmBridge.GetFromDM
{
    /// <summary>
    /// Holds no open connection between calls, because every call builds its own TcpClient. Calls
    /// on one instance share only the three fields below, and only the constructor assigns them.
    /// </summary>
    public sealed class DataManagerBridge
    {
        // store only monitors tcp/ip
        private string ip = string.Empty; // ip of monitor
        private int port = 11030; //  port of monitor
        private string oid = string.Empty; // optional oid of the monitor, if this request is only about for instance the print status (no oid needed due to search by print-ID)

        /// <summary>
        /// Only stores the endpoint and the default monitor key. No connection is made here, so a
        /// wrong address or port shows up only when a method is called.
        /// </summary>
        public DataManagerBridge(string ip, int port, string monitorOid)
        {
            this.ip = ip;
            this.port = port;
            this.oid = monitorOid;
        }

        /// <summary>
        /// Static, so all instances share it. Send passes its result to Socket.Close(int) after the
        /// reply has been read, and by default it returns -1. Replacing the delegate changes the
        /// close call for every bridge in the process at once.
        /// </summary>
        public static Func<int> CloseTimeoutGetter = () => { return -1; };

        /// <summary>
        /// Returns the complete reply text and changes the request in place. MonitorOid is filled
        /// from the instance default only when it is null or empty. Server is always overwritten
        /// with this machine's resolved host name, so a Server value set by the caller never
        /// reaches the peer. Socket errors are logged with the endpoint and the request type name
        /// and then rethrown. All other exceptions are logged and rethrown as well.
        /// </summary>
        private string Send(IMonitorRequest request)
        {
            // Applies only to requests that derive from SmallBusinessBaseRequest, and only on a
            // host flagged as small-business. In that case the process-wide uid is copied onto the
            // request before encryption.
            if (request is SmallBusinessBaseRequest r)
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    r.SmallBusinessUid = ToolBox.Cloud.SmallBusiness.StaticUid;

            // Size of each read chunk. The reply may span many chunks, so this limits a single
            // read and not the length of the reply.
            int bufsize = Config.PmBridgeBufferSize;
            string reqname = string.Empty;
            try
            {
                using (TcpClient client = new TcpClient(this.ip, this.port))
                {
                    using (NetworkStream networkStream = client.GetStream())
                    {
                        // set monitor key
                        request.MonitorOid = string.IsNullOrEmpty(request.MonitorOid) ? this.oid : request.MonitorOid;

                        // set hostname
                        request.Server = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName;
                        // Encryption runs after MonitorOid and Server are set, so both values are
                        // part of the encrypted payload.
                        byte[] enc = Crypter.Encrypt(request);
                        networkStream.Write(enc, 0, enc.Length);
                        string responseData = string.Empty;
                        int len;
                        // Ends only when Read returns 0, which means the peer has closed its side.
                        // The reply has no length prefix or terminator, so the peer must close
                        // after writing. For example, with a 4096-byte buffer, a 10000-byte reply
                        // could arrive as reads of 4096, 4096 and 1808 bytes, followed by a read
                        // of 0.
                        do
                        {
                            byte[] buf = new byte[bufsize];
                            len = networkStream.Read(buf, 0, buf.Length);
                            // Each chunk is decoded on its own with the platform default encoding
                            // and appended to the text read so far.
                            responseData += Encoding.Default.GetString(buf, 0, len);
                        }
                        while (len > 0);
                        //-1 Close() being blocked for longer than the required time will cause an error of WSACancelBlockingCall to throw(think there might be code if the thread already exit while making blocking Close()).
                        client.Client.Close(CloseTimeoutGetter());
                        // Returned from inside both using blocks, so the stream and the client are
                        // disposed after the explicit close.
                        return responseData;
                    }
                }
            }
            catch (SocketException ex)
            {
                // Reading the type name is guarded so that a failure there cannot replace the
                // socket error that is being reported.
                try
                {
                    reqname = request.GetType().Name;
                }
                catch (Exception) {  }
                Logger.System().Error("No connection to DataManager ({0}:{1}) " + reqname, this.ip, this.port);
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// All typed methods follow one pattern: call Send, then parse the reply into the expected
        /// response type. Any exception, including a connection failure Send has already logged, is
        /// turned into an error response built from that exception, so callers check ErrorCode
        /// instead of catching.
        /// </summary>
        public GetMonitoringPrinterListResponse GetMonitoringPrinterList(GetMonitoringPrinterListRequest request)
        {
            try
            {
                return Crypter.ParseResponse<GetMonitoringPrinterListResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<GetMonitoringPrinterListResponse>(ex);
            }
        }

        public NewJobEventResponse NewJobEvent(NewJobEventRequest request)
        {
            try
            {
                return Crypter.ParseResponse<NewJobEventResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<NewJobEventResponse>(ex);
            }
        }

        public ReadyToPrintEbxDirectResponse ReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ReadyToPrintEbxDirectResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ReadyToPrintEbxDirectResponse>(ex);
            }
        }

        public ReadyToPrintInstantResponse ReadyToPrintInstant(ReadyToPrintInstantRequest request)
        {
            try
            {
                return Crypter.ParseResponse<ReadyToPrintInstantResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<ReadyToPrintInstantResponse>(ex);
            }
        }

        public SendHeartbeatResponse SendHeartbeat(SendHeartbeatRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SendHeartbeatResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SendHeartbeatResponse>(ex);
            }
        }

        public SetJobStatusResponse SetJobStatus(SetJobStatusRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetJobStatusResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetJobStatusResponse>(ex);
            }
        }

        /// <summary>
        /// Unlike the other methods, this one rethrows a SocketException, so its callers see
        /// connection failures as exceptions. Parse errors and other failures still come back as an
        /// error response.
        /// </summary>
        public MonitorEventLogResponse MonitorEventLog(MonitorEventLogRequest request)
        {
            try
            {
                return Crypter.ParseResponse<MonitorEventLogResponse>(this.Send(request));
            }
            catch (SocketException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<MonitorEventLogResponse>(ex);
            }
        }

        public PrintErrorResponse PrintError(PrintErrorRequest request)
        {
            try
            {
                return Crypter.ParseResponse<PrintErrorResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<PrintErrorResponse>(ex);
            }
        }

        public NewJobDoneResponse NewJobDone(NewJobDoneRequest request)
        {
            try
            {
                return Crypter.ParseResponse<NewJobDoneResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<NewJobDoneResponse>(ex);
            }
        }

        public SetHpJobIdResponse SetHpJobId(SetHpJobIdRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetHpJobIdResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetHpJobIdResponse>(ex);
            }
        }

        public SetHpGuidResponse SetHpGuid(SetHpGuidRequest request)
        {
            try
            {
                return Crypter.ParseResponse<SetHpGuidResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<SetHpGuidResponse>(ex);
            }
        }

        /// <summary>
        /// Same pattern as the other methods: an empty MonitorOid on the request falls back to the
        /// key this instance was created with.
        /// </summary>
        public RemoveHiddenAndPrintEbxDirectResponse RemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request)
        {
            try
            {
                return Crypter.ParseResponse<RemoveHiddenAndPrintEbxDirectResponse>(this.Send(request));
            }
            catch (Exception ex)
            {
                return Crypter.CreateErrorResponse<RemoveHiddenAndPrintEbxDirectResponse>(ex);
            }
        }
    }
}
