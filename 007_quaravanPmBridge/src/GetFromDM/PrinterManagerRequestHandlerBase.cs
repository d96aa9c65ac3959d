/*
 * Server side of the same exchange. Start launches a thread that listens on the given port and
 * gives each accepted connection its own thread. That thread reads the whole request, parses it,
 * routes it by concrete type to one of the abstract handlers a subclass supplies, and writes the
 * encrypted response back on the same connection. Stop ends the accept loop by stopping the
 * listener, which makes the blocking accept throw. Subclass handlers can therefore run at the same
 * time on several connection threads.
 */
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Log;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace quaravan.PmBridge.GetFromDM
{
    /// <summary>
    /// The DataManager sends requests to the related PM. To be prepared for that, the PM starts
    /// a request listerner when a connection between the PrintManager and the DataManager is 
    /// established
    /// </summary>
    public abstract class PrinterManagerRequestHandlerBase
    {
        /// <summary>
        /// Created on the listener thread inside Listen. If Stop is called before that thread has
        /// run, the field is still null and Stop does nothing.
        /// </summary>
        private TcpListener listener;
        private int port;

        public abstract void TryUpdateMonitorIpAddressAndHostname(string monitorOid, string ipAddress, string hostName);
        public abstract GetMonitoringPrinterListResponse OnGetMonitoringPrinterList(GetMonitoringPrinterListRequest request, string ipAddress);
        public abstract NewJobEventResponse OnNewJobEvent(NewJobEventRequest request);
        public abstract ReadyToPrintEbxDirectResponse OnReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request);
        public abstract ReadyToPrintInstantResponse OnReadyToPrintInstant(ReadyToPrintInstantRequest request);
        public abstract SendHeartbeatResponse OnHeartbeat(SendHeartbeatRequest request);
        public abstract SetJobStatusResponse OnSetJobStatus(SetJobStatusRequest request);
        public abstract MonitorEventLogResponse OnMonitorEventLog(MonitorEventLogRequest request, string ipAddress);
        public abstract PrintErrorResponse OnPrintError(PrintErrorRequest request);
        public abstract NewJobDoneResponse OnNewJobDone(NewJobDoneRequest request);
        public abstract SetHpJobIdResponse OnSetHpJobId(SetHpJobIdRequest request);
        public abstract SetHpGuidResponse OnSetHpGuid(SetHpGuidRequest request);
        public abstract RemoveHiddenAndPrintEbxDirectResponse OnRemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request);


        #region Methods

        /// <summary>
        /// Returns at once, because binding happens on the new thread. A port that is already in
        /// use is therefore only logged there and is not reported to the caller.
        /// </summary>
        public void Start(int port)
        {
            this.port = port;
            new Thread(new ThreadStart(this.Listen)) { Name = SmallBusiness.GetNameForThread() }.Start();
        }

        /// <summary>
        /// Any error from stopping the listener is ignored. The blocking accept then fails with a
        /// socket error, and the loop in Listen exits.
        /// </summary>
        public void Stop()
        {
            if (this.listener != null)
            {
                try
                {
                    this.listener.Stop();
                }
                catch
                {
                }
                Logger.System().Info("STOP listening");
            }
        }

        /// <summary>
        /// starts the client listener
        /// </summary>
        protected void Listen()
        {
            try
            {
                // Binds to every local address on the stored port.
                this.listener = new TcpListener(IPAddress.Any, this.port);
                this.listener.Start();
                Logger.System().Info("START listening on Port '{0}'", this.port);
                // Repeats until accepting fails. Each accepted client is served on a separate
                // thread, so a slow request does not delay the next accept.
                do
                {
                    try
                    {
                        TcpClient client = this.listener.AcceptTcpClient();
                        // The new thread takes over the client, and HandleRequest disposes of it.
                        new Thread(new ParameterizedThreadStart(this.HandleRequest)) { Name = "PrinterManagerRequestHandlerBase" }.Start(client);
                    }
                    catch (SocketException ex)
                    {
                        // "A blocking Windows Sockets 1.1 call was canceled through WSACancelBlockingCall."
                        if (ex.ErrorCode != (int)SocketError.Interrupted)
                        {
                            Logger.System().Error(ex);
                        }
                        // Interrupted is the expected result of Stop and is not logged. Any socket
                        // error ends the loop, and the listener is not started again.
                        break;
                    }
                    catch (Exception ex)
                    {
                        Logger.System().Error(ex);
                        // A non-socket error also ends accepting for good, after it has been
                        // logged.
                        break;
                    }
                }
                while (true);
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Reads one request, answers it once and closes the connection. Any exception is logged
        /// and the connection is closed without a reply, so the client's read loop ends with empty
        /// text. This includes a parse failure, an unknown request type and a missing monitor key.
        /// </summary>
        private void HandleRequest(object acceptedClient)
        {
            int bufsize = Config.PmBridgeBufferSize;
            try
            {
                using (TcpClient client = (TcpClient)acceptedClient)
                {
                    using (NetworkStream networkStream = client.GetStream())
                    {
                        string reqString = string.Empty;
                        int len;
                        // Keeps reading while bytes are already waiting, or while the last read
                        // returned data and the text so far does not yet parse as a request. It
                        // cannot wait for end of stream the way the client does, because the
                        // client keeps the connection open to read the reply. For example, a
                        // request split across two packets fails to parse after the first read, so
                        // the loop reads again. A read of 0 bytes stops the loop even if the
                        // request is incomplete.
                        do
                        {
                            byte[] buf = new byte[bufsize];
                            len = networkStream.Read(buf, 0, buf.Length);
                            reqString += Encoding.Default.GetString(buf, 0, len);
                        }
                        while (networkStream.DataAvailable || (len > 0 && !IsCompleteRequest(reqString)));

                        // get IP to determine translate IP to ID in monitor request
                        string ipAddress = ((System.Net.IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();

                        // The response is built from the trimmed text and the sender's address. If
                        // GetResponse throws, nothing is written.
                        byte[] enc = Crypter.Encrypt(this.GetResponse(reqString.Trim(), ipAddress));
                        networkStream.Write(enc, 0, enc.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Tests completeness by parsing the whole text read so far, so the full buffer is parsed
        /// again after every chunk. Any exception other than NotImplementedException means more
        /// data is needed.
        /// </summary>
        internal static bool IsCompleteRequest(string reqString)
        {
            try
            {
                Crypter.ParseRequest(reqString.Trim());
                return true;
            }
            catch (NotImplementedException)
            {
                // whole, but of a type not known here: handled as before
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void HandleFileRequest(NetworkStream networkStream, string firstBuf)
        {
            networkStream.Position = 0;

            do
            {
            }
            while (networkStream.DataAvailable);
        }


        /// <summary>
        /// Parses the request, updates the process-wide small-business uid when this host is
        /// flagged, and then routes the request by its concrete type. The printer-list request is
        /// answered before the key check, so it alone may arrive with an empty MonitorOid or
        /// Server. Every other type needs both values.
        /// </summary>
        private IResponse GetResponse(string reqString, string senderIpAddress)
        {
            IMonitorRequest request;
            try
            {
                // The cast also throws if the parsed object is not a monitor request. In both
                // cases the sender's address is logged and the exception goes back to
                // HandleRequest.
                request = (IMonitorRequest)Crypter.ParseRequest(reqString);
            }
            catch (Exception ex)
            {
                Logger.System().Error("Error while parsing request from " + senderIpAddress);
                throw ex;
            }

            // Runs for every request on such a host, so the static uid holds the value from the
            // most recent request on any connection thread. A request that does not derive from
            // SmallBusinessBaseRequest sets it to a fixed fallback value.
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (request is SmallBusinessBaseRequest r)
                    ToolBox.Cloud.SmallBusiness.StaticUid = r.SmallBusinessUid;
                else
                    ToolBox.Cloud.SmallBusiness.StaticUid = "bririTo.system";
            }

            // CHECK if request is for all monitors
            if (request is GetMonitoringPrinterListRequest) return this.OnGetMonitoringPrinterList((GetMonitoringPrinterListRequest)request, senderIpAddress);

            // Both values must be non-empty. A request sent through DataManagerBridge.Send always
            // has Server set, so for those requests an empty MonitorOid is what leads to
            // rejection.
            if (!string.IsNullOrEmpty(request.MonitorOid) && !string.IsNullOrEmpty(request.Server))
            {
                // Runs before dispatch on every accepted request, heartbeats included, so the
                // stored address and host name for the monitor are updated even if the handler
                // later fails.
                this.TryUpdateMonitorIpAddressAndHostname(request.MonitorOid, senderIpAddress, request.Server);

                // The first matching type check wins. Besides the printer-list request, only the
                // event-log handler also receives the sender's address.
                if (request is NewJobEventRequest) return this.OnNewJobEvent((NewJobEventRequest)request);
                else if (request is ReadyToPrintEbxDirectRequest) return this.OnReadyToPrintEbxDirect((ReadyToPrintEbxDirectRequest)request);
                else if (request is ReadyToPrintInstantRequest) return this.OnReadyToPrintInstant((ReadyToPrintInstantRequest)request);
                else if (request is SendHeartbeatRequest) return this.OnHeartbeat((SendHeartbeatRequest)request);
                else if (request is SetJobStatusRequest) return this.OnSetJobStatus((SetJobStatusRequest)request);
                else if (request is MonitorEventLogRequest) return this.OnMonitorEventLog((MonitorEventLogRequest)request, senderIpAddress);
                else if (request is PrintErrorRequest) return this.OnPrintError((PrintErrorRequest)request);
                else if (request is NewJobDoneRequest) return this.OnNewJobDone((NewJobDoneRequest)request);
                else if (request is SetHpJobIdRequest) return this.OnSetHpJobId((SetHpJobIdRequest)request);
                else if (request is SetHpGuidRequest) return this.OnSetHpGuid((SetHpGuidRequest)request);
                else if (request is RemoveHiddenAndPrintEbxDirectRequest) return this.OnRemoveHiddenAndPrintEbxDirect((RemoveHiddenAndPrintEbxDirectRequest)request);
                else
                {
                    Logger.System().Error("request type not implemented: '{0}'", request.GetType());
                    // The exception reaches HandleRequest, which logs it again and closes the
                    // connection without a reply.
                    throw new NotImplementedException("could not handle request: '" + request.GetType() + "'");
                }
            }
            else
            {
                // Same outcome as an unknown type: the request is logged, then an exception is
                // thrown, so the client gets no reply.
                Logger.System().Error("request '{0}' can't be handled, no ID for monitor '{1}' transmitted", request.GetType(), senderIpAddress);
                throw new NotImplementedException(String.Format("Query '{0}' can't be handled, no ID for monitor '{1}' transmitted", request.GetType(), senderIpAddress));
            }
        }
    }
}
