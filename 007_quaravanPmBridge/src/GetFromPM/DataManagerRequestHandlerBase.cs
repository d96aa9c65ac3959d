/*
 * Runs a TCP server on all interfaces that takes one request per connection, parses it with
 * Crypter.ParseRequest, routes it by runtime type to one of the abstract On handlers, and writes
 * the handler's response back through Crypter.Encrypt. Start launches a listener thread that waits
 * three seconds, binds, then gives each accepted client its own thread running HandleRequest. Stop
 * ends the accept loop by stopping the listener. Subclasses supply all request behaviour; this
 * class owns only transport, threads and dispatch.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using quaravan.PmBridge.Log;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.PmBridge.GetFromPM.Data;
using Crypter = quaravan.PmBridge.Misc.Crypter;

namespace quaravan.PmBridge.GetFromPM
{
	public abstract class DataManagerRequestHandlerBase
	{
		/// <summary>
		/// Created on the listener thread and stopped from whichever thread calls Stop; it stays
		/// null until the startup delay in Listen has passed.
		/// </summary>
		TcpListener listener;
		/// <summary>
		/// Written by Start before the listener thread launches, so Listen sees the value passed
		/// in.
		/// </summary>
		int port;

		/// <summary>
		/// Each request type has one handler here and one branch in GetResponse; a new type needs
		/// both, or it reaches the final else and throws.
		/// </summary>
		public abstract GetQueueListResponse             OnGetQueueList            (GetQueueListRequest             request);
		public abstract ChangeMonitoringResponse         OnChangeMonitoring        (ChangeMonitoringRequest         request);
		public abstract TestIppResponse                  OnTestIpp                 (TestIppRequest                  request);
		public abstract IppServerHealthStatusResponse    OnIppServerHealthStatus   (IppServerHealthStatusRequest    request);
		public abstract StopMonitoringResponse           OnStopMonitoring          (StopMonitoringRequest           request);
		public abstract ChangePortResponse               OnChangePort              (ChangePortRequest               request);
		public abstract UpdateTimeZoneResponse           OnUpdateTimeZone          (UpdateTimeZoneRequest           request);
		public abstract RestartPMResponse                OnRestartPM               (RestartPMRequest                request);
		public abstract ChangeIppSettingResponse         OnChangeIppSetting        (ChangeIppSettingRequest         request);
		public abstract SetDataManagerAddressResponse    OnSetDataManagerAddress   (SetDataManagerAddressRequest    request);
		public abstract ReleaseJobsResponse              OnReleaseJobs             (ReleaseJobsRequest              request);
		public abstract PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request);
		public abstract DeleteJobsResponse               OnDeleteJobs              (DeleteJobsRequest               request);
		public abstract CopyJobsToDirectQueueResponse    OnCopyJobsToDirectQueue   (CopyJobsToDirectQueueRequest    request);
		public abstract GetIpsForQueuesResponse          OnGetIpsForQueues         (GetIpsForQueuesRequest          request);
		public abstract ResumeDirectJobResponse          OnResumeDirectJob         (ResumeDirectJobRequest          request);
		public abstract MoveDirectJobToVirualQueueResponse OnMoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request);
		public abstract CancelDirectJobResponse          OnCancelDirectJob         (CancelDirectJobRequest          request);
		public abstract UpdateIppQueuesResponse          OnUpdateIppQueues         (UpdateIppQueuesRequest          request);
		public abstract GetParameterResponse             OnGetParameter            (GetParameterRequest             request);
		public abstract SetParameterResponse             OnSetParameter            (SetParameterRequest             request);
		public abstract GetAllParametersResponse         OnGetAllParameters        (GetAllParametersRequest         request);
		public abstract SearchIppDevicesResponse         OnSearchIppDevices        (SearchIppDevicesRequest         request);
		public abstract GetServerAnalyserStringsResponse OnGetServerAnalyserStrings(GetServerAnalyserStringsRequest request);
		public abstract ShutdownResponse                 OnShutdown                (ShutdownRequest                 request);
		public abstract GetIppCertificateResponse        OnGetIppCertificate       (GetIppCertificateRequest        request);
		public abstract SetStartupInfoResponse           OnSetStartupInfo          (SetStartupInfoRequest           request);
		public abstract PatchMoveToSmallBusinessResponse OnPatchMoveToSmallBusiness(PatchMoveToSmallBusinessRequest request);

		/// <summary>
		/// Returns at once; binding happens later on another thread, so a bind failure such as a
		/// port in use is only logged by Listen and never reaches the caller.
		/// </summary>
		public void Start(int port)
		{
			this.port = port;

			new Thread(new ThreadStart(Listen))
			{
				Name = SmallBusiness.GetNameForThread()
			}.Start();
		}

		/// <summary>
		/// Has an effect only once Listen has created the listener. Stopping it makes the blocked
		/// AcceptTcpClient throw a SocketException with SocketError.Interrupted, which Listen
		/// treats as a quiet exit; errors from Stop itself are swallowed.
		/// </summary>
		public void Stop()
		{
			if(listener != null)
			{
				try
				{
					listener.Stop();
				}
				catch{}

				Logger.System().Info("STOP listening");
			}
		}

		void Listen()
		{
			try
			{
				Logger.System().Info("START listening on Port '{0}' for " + ApplicationInfo.Product.Name + " in 3000 ms", port);
				// The listener does not exist until this delay ends, so for the first 3000 ms the
				// port is unbound and Stop does nothing.
				Thread.Sleep(3000);
				listener = new TcpListener(IPAddress.Any, port);
				listener.Start();
				Logger.System().Info("START listening on Port '{0}' for " + ApplicationInfo.Product.Name, port);

				while(true)
				{
					try
					{
						// Blocks until a client connects; each client goes to a new thread so a
						// slow request never delays the next accept.
						var client = listener.AcceptTcpClient();

						new Thread(new ParameterizedThreadStart(HandleRequest))
						{
							Name = SmallBusiness.GetNameForThread()
						}.Start(client);
					}
					catch (SocketException ex)
					{
						// If error is "Underlying socket stream has been Disposed" => ignore
						if (ex.ErrorCode != (int)SocketError.Interrupted)
						{
							Logger.System().Error(ex);
						}

						// Any exception from accepting ends the loop without retrying, logged or
						// not, and the thread returns.
						break;
					}
					catch (Exception ex)
					{
						Logger.System().Error(ex);
						break;
					}
				}
			}
			catch(Exception ex)
			{
				Logger.System().Error(ex);
			}
		}

		/// <summary>
		/// Serves exactly one request per connection, then disposing the stream and client closes
		/// it. Any exception, including one from a handler or from GetResponse's unknown-type
		/// branch, is logged and the client gets no reply.
		/// </summary>
		void HandleRequest(object acceptedClient)
		{
			try
			{
				// Size of each read chunk, not a limit on the request; longer requests are
				// gathered over several reads.
				int bufferSize = Config.PmBridgeBufferSize;

				using(TcpClient client = (TcpClient)acceptedClient)
				{
					using (NetworkStream stream = client.GetStream())
					{
						string reqString = string.Empty;
						int count;

						// Reading continues while bytes are already buffered, or while the last
						// read returned data and IsCompleteRequest still rejects the text. With a
						// 1024-byte buffer and 2500 bytes arriving at once, reads return 1024,
						// 1024 and 452; the loop then stops if the text is complete, or when a
						// read returns 0 because the peer closed.
						do
						{
							byte[] buffer = new byte[bufferSize];
							count = stream.Read(buffer, 0, buffer.Length);
							reqString = reqString + System.Text.Encoding.Default.GetString(buffer, 0, count);
						}
						while(stream.DataAvailable || (count > 0 && !GetFromDM.PrinterManagerRequestHandlerBase.IsCompleteRequest(reqString)));

						// Surrounding whitespace is trimmed before parsing; the response goes out
						// in a single Write.
						byte[] resAsBytes = Crypter.Encrypt(GetResponse(reqString.Trim()));
						stream.Write(resAsBytes, 0, resAsBytes.Length);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.System().Error(ex);
			}
		}

		IResponse GetResponse(string reqString)
		{
			var req = Crypter.ParseRequest(reqString);

			// Only on a small-business host and only for SmallBusinessBaseRequest types is the
			// shared SmallBusiness.StaticUid overwritten before dispatch, so the handler runs with
			// that uid; otherwise StaticUid keeps its prior value.
			if (
				req is SmallBusinessBaseRequest sbbReq &&
				CloudManager.StartupInfo.IsSmallBusinessHost
				)
			{
				SmallBusiness.StaticUid = sbbReq.SmallBusinessUid;
			}

			if(req is GetQueueListRequest)
			{
				return OnGetQueueList(req as GetQueueListRequest);
			}
			else if(req is ChangeMonitoringRequest)
			{
				return OnChangeMonitoring(req as ChangeMonitoringRequest);
			}
			else if(req is TestIppRequest)
			{
				return OnTestIpp(req as TestIppRequest);
			}
			else if (req is IppServerHealthStatusRequest)
			{
				return OnIppServerHealthStatus(req as IppServerHealthStatusRequest);
			}
			else if(req is StopMonitoringRequest)
			{
				return OnStopMonitoring(req as StopMonitoringRequest);
			}
			else if(req is ChangePortRequest)
			{
				return OnChangePort(req as ChangePortRequest);
			}
			else if (req is UpdateTimeZoneRequest)
			{
				return OnUpdateTimeZone(req as UpdateTimeZoneRequest);
			}
			else if(req is RestartPMRequest)
			{
				return OnRestartPM(req as RestartPMRequest);
			}
			else if (req is ChangeIppSettingRequest)
			{
				return OnChangeIppSetting(req as ChangeIppSettingRequest);
			}
			else if (req is SetDataManagerAddressRequest)
			{
				return OnSetDataManagerAddress(req as SetDataManagerAddressRequest);
			}
			else if (req is ReleaseJobsRequest)
			{
				return OnReleaseJobs(req as ReleaseJobsRequest);
			}
			else if (req is PrepareJobsForCloudPrintRequest)
			{
				return OnPrepareJobsForCloudPrint(req as PrepareJobsForCloudPrintRequest);
			}
			else if (req is DeleteJobsRequest)
			{
				return OnDeleteJobs(req as DeleteJobsRequest);
			}
			else if (req is CopyJobsToDirectQueueRequest)
			{
				return OnCopyJobsToDirectQueue(req as CopyJobsToDirectQueueRequest);
			}
			else if (req is GetIpsForQueuesRequest)
			{
				return OnGetIpsForQueues(req as GetIpsForQueuesRequest);
			}
			else if(req is ResumeDirectJobRequest)
			{
				return OnResumeDirectJob(req as ResumeDirectJobRequest);
			}
			else if (req is MoveDirectJobToVirualQueueRequest)
			{
				return OnMoveDirectJobToVirualQueue(req as MoveDirectJobToVirualQueueRequest);
			}
			else if (req is CancelDirectJobRequest)
			{
				return OnCancelDirectJob(req as CancelDirectJobRequest);
			}
			else if (req is UpdateIppQueuesRequest)
			{
				return OnUpdateIppQueues((UpdateIppQueuesRequest)req);
			}
			else if (req is GetParameterRequest)
			{
				return OnGetParameter((GetParameterRequest)req);
			}
			else if (req is SetParameterRequest)
			{
				return OnSetParameter((SetParameterRequest)req);
			}
			else if(req is GetAllParametersRequest)
			{
				return OnGetAllParameters((GetAllParametersRequest)req);
			}
			else if(req is SearchIppDevicesRequest)
			{
				return OnSearchIppDevices((SearchIppDevicesRequest)req);
			}
			else if (req is GetServerAnalyserStringsRequest)
			{
				return OnGetServerAnalyserStrings((GetServerAnalyserStringsRequest)req);
			}
			else if(req is ShutdownRequest)
			{
				return OnShutdown((ShutdownRequest)req);
			}
			else if (req is GetIppCertificateRequest)
			{
				return OnGetIppCertificate((GetIppCertificateRequest)req);
			}
			else if (req is SetStartupInfoRequest)
			{
				return OnSetStartupInfo((SetStartupInfoRequest)req);
			}
			else if (req is PatchMoveToSmallBusinessRequest)
			{
				return OnPatchMoveToSmallBusiness((PatchMoveToSmallBusinessRequest)req);
			}
			else
			{
				// The logged error is also thrown; HandleRequest catches and logs it again, and
				// nothing is written back.
				Logger.System().Error("request type not implemented: '{0}'", req.GetType());

				throw new NotImplementedException("could not handle request: '" + (req != null ? req.GetType().ToString() : "") + "'");
			}
		}
	}
}
