/*
 * Runs the HTTP endpoint that gateways poll and keeps, in memory, the work queued for each
 * gateway, the long-poll cancellation sources that wake waiting gateways, and a log of failed
 * operation states. GetInstance creates the single server and starts a background cleaner, Start
 * opens the listener, and each accepted request runs Communicate on its own thread, which hands
 * the query to GatewayAjaxRouter and writes back JSON. Every map exists twice: a flat one keyed by
 * gateway id, and a small-business one keyed first by a uid and then by gateway id. Each method
 * picks between them with CloudManager.StartupInfo.IsSmallBusinessHost and uses
 * SmallBusiness.StaticUid as the outer key, so InitSmallBusiness must have added that uid before
 * any small-business lookup.
 */
using quaravan.Core.App;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Gateway;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace quaravan.Core.Gateway
{
    /// <summary>
    /// A single instance owns the HttpListener; all queue, token and state maps are static, so
    /// every instance and thread shares them.
    /// </summary>
    internal sealed class GatewayServer
    {
        /// <summary>
        /// Null until Listen runs; ConnectionHandler returns early while it is null.
        /// </summary>
        private HttpListener _listener;
        /// <summary>
        /// Given a uid, adds empty inner maps for just that uid; with no argument, adds them for
        /// every uid in CloudManager.StartupInfo.SmallBusinessDatas. TryAdd leaves an existing
        /// uid's maps as they are, so calling this twice does not wipe queued work.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            // Single-uid path: returns before the loop, so other uids are not touched.
            if(uid != null)
            {
                GatewayOperationsSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>());
                GatewayCancellationTokensSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, CancellationTokenSource>());
                GatewayOperationStatesSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, List<GatewayOperationState>>());
                return;
            }
            
            foreach (StartupInfoData data in CloudManager.StartupInfo.SmallBusinessDatas)
            {
                GatewayOperationsSmallBusiness.TryAdd(data.Uid, new ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>());
                GatewayCancellationTokensSmallBusiness.TryAdd(data.Uid, new ConcurrentDictionary<string, CancellationTokenSource>());
                GatewayOperationStatesSmallBusiness.TryAdd(data.Uid, new ConcurrentDictionary<string, List<GatewayOperationState>>());
            }
        }

        /// <summary>
        /// Pending operations per gateway id, in FIFO order; AddOperationToGateway enqueues,
        /// GetNextGatewayOperation dequeues, and the cleaner drops queues whose operations are all
        /// older than Config.GatewayOperationCleanerTime.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>> GatewayOperations = new ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>();

        /// <summary>
        /// One cancellation source per gateway that is currently long-polling; having an entry is
        /// what IsGatewayAlive and IsGatewayAliveWithOutWait treat as the gateway being alive.
        /// </summary>
        private static ConcurrentDictionary<string, CancellationTokenSource> GatewayCancellationTokens = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Recorded operation outcomes per gateway id, appended by CreateGatewayOperationState and
        /// pruned by age in the cleaner.
        /// </summary>
        private static ConcurrentDictionary<string, List<GatewayOperationState>> GatewayOperationStates = new ConcurrentDictionary<string, List<GatewayOperationState>>();

        /// <summary>
        /// Set lazily by GetInstance and reset to null by Stop, so the next GetInstance builds a
        /// new instance.
        /// </summary>
        private static GatewayServer server = null;


		/// <summary>
		/// Per-uid versions of the three maps above, used instead of them on a small-business host;
		/// the outer key is a uid and each inner map is keyed by gateway id.
		/// </summary>
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>> GatewayOperationsSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>>();
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, CancellationTokenSource>> GatewayCancellationTokensSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, CancellationTokenSource>>();
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, List<GatewayOperationState>>> GatewayOperationStatesSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, List<GatewayOperationState>>>();

        /// <summary>
        /// Outcome record for a gateway operation; Created is compared with
        /// Config.GatewayOperationCleanerTime to decide when the cleaner drops it.
        /// </summary>
        public class GatewayOperationState
        {
            public string OperationId { get; set; }
            public bool Ok { get; set; }
            public GatewayOperationErrorType ErrorType { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// Not filled by any state created in this class.
            /// </summary>
            public List<string> MissingFiles { get; set; }
            public DateTime Created { get; set; }
        }

        /// <summary>
        /// Lazily creates the singleton. The cleaner thread is started on each creation, so a new
        /// instance after Stop starts another cleaner loop next to the first.
        /// </summary>
        public static GatewayServer GetInstance()
        {
            if (server == null)
            {
                server = new GatewayServer();
                StartCleaner();
            }
            return server;
        }

        /// <summary>
        /// Serializes ConnectionHandler callbacks so EndGetContext and the next BeginGetContext on
        /// the listener run one at a time.
        /// </summary>
        private object _lock = new object();

        private GatewayServer()
        {
        }
        /// <summary>
        /// Starts listening; any failure is logged inside Listen and not thrown to the caller.
        /// </summary>
        public void Start()
        {
            Listen();
        }

        /// <summary>
        /// Does nothing unless Listen has created a listener. Otherwise it stops the listener,
        /// clears the singleton reference and empties every map, so queued operations, tokens and
        /// states are lost across a restart.
        /// </summary>
        public void Stop()
        {
            if (_listener != null)
            {
                try
                {
                    _listener.Stop();
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error($"Gateway", $"Server could not be stopped." + ex);
                }
                // Runs even if _listener.Stop threw, so the maps below are still reset.
                server = null;


				// On a small-business host each listed uid gets fresh inner maps; the indexer
				// throws if a uid was never added by InitSmallBusiness, and that exception is not
				// caught here.
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					foreach (StartupInfoData data in CloudManager.StartupInfo.SmallBusinessDatas)
					{
						// Clears the old inner map first, so code still holding a reference to it
						// sees it empty, then swaps in a new one.
						GatewayOperationsSmallBusiness[data.Uid].Clear();
						GatewayOperationsSmallBusiness[data.Uid] = new ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>();

						GatewayCancellationTokensSmallBusiness[data.Uid].Clear();
						GatewayCancellationTokensSmallBusiness[data.Uid] = new ConcurrentDictionary<string, CancellationTokenSource>();

						GatewayOperationStatesSmallBusiness[data.Uid].Clear();
						GatewayOperationStatesSmallBusiness[data.Uid] = new ConcurrentDictionary<string, List<GatewayOperationState>>();
					}
				}
				else
				{
					// Same clear-then-replace pattern for the flat maps; the static fields are
					// reassigned, so later calls see the new maps.
					GatewayOperations.Clear();
					GatewayOperations = new ConcurrentDictionary<string, ConcurrentQueue<GatewayOperation>>();

					GatewayCancellationTokens.Clear();
					GatewayCancellationTokens = new ConcurrentDictionary<string, CancellationTokenSource>();

					GatewayOperationStates.Clear();
					GatewayOperationStates = new ConcurrentDictionary<string, List<GatewayOperationState>>();
				}
				
                Log.Logger.System().Info($"STOP listening server 'Gateway'");
            }
        }

        /// <summary>
        /// Opens the HttpListener on Config.GatewayPort and arms the first asynchronous accept;
        /// each later accept is re-armed by ConnectionHandler.
        /// </summary>
        private void Listen()
        {
            try
            {
                int port = quaravan.Core.App.Config.GatewayPort;
                _listener = new HttpListener();
                // The "*" host in the prefix accepts requests for any host name on that port.
                _listener.Prefixes.Add(string.Format("http://*:{0}/", port));
                _listener.Start();
                Log.Logger.System().Info($"START listening on Port " + port);
                // Only this first accept is armed here; without it ConnectionHandler would never
                // run.
                _listener.BeginGetContext(new AsyncCallback(ConnectionHandler), null);
            }
            catch (Exception ex)
            {
                try
                {
                    // A SocketException with code 10048 is logged as the port being in use; every
                    // other exception is logged as it is.
                    if (typeof(SocketException) == ex.GetType() && ((SocketException)ex).ErrorCode == 10048)
                    {
                        Log.Logger.System().Error($"Port " + Config.GatewayPort + " is already in use");
                    }
                    else
                    {
                        Log.Logger.System().Error(ex);
                    }
                }
                catch (Exception e)
                {
                    Log.Logger.System().Error(e);
                }
            }
        }

        /// <summary>
        /// Accept callback: it finishes the pending accept, starts a new thread for the request,
        /// then arms the next accept. BeginGetContext is only re-armed on the success path, so
        /// after any exception, including the ObjectDisposedException raised once the listener is
        /// stopped, no further requests are accepted.
        /// </summary>
        private void ConnectionHandler(IAsyncResult asyncResult)
        {
            lock (_lock)
            {
                try
                {
                    // Guards against a callback arriving before the listener field is set.
                    if (_listener == null)
                    {
                        return;
                    }

                    // On a small-business host SmallBusiness.StaticUid is first set to a fixed
                    // value for each connection; Communicate then passes the Host header to
                    // SmallBusiness.SetUidFromHost.
                    if(CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        SmallBusiness.StaticUid = "bririTo.system";
                    }

                    // Throws ObjectDisposedException if the listener was stopped while this accept
                    // was pending, which is caught below.
                    var context = _listener.EndGetContext(asyncResult);

                    // A dedicated thread per request keeps a long-polling request from blocking
                    // the accept loop; errors in Communicate are only logged.
                    var thread = new Thread(() =>
                    {
                        try
                        {
                            Communicate(context);
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.System().Error(ex);
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread("ConnectionHandler") };
                    thread.Start();
                    // Re-arming after the thread is started means one accept is always pending
                    // while the server is running normally.
                    _listener.BeginGetContext(new AsyncCallback(ConnectionHandler), null);
                }
                catch (ObjectDisposedException ex)
                {
                    // The disposed case is expected when the server stops, so it is only logged
                    // when Config.GatewayExtraLogging is on.
                    if (Config.GatewayExtraLogging)
                        Log.Logger.System().Info($"GatewayExtraLogging. ObjectDisposedException: " + ex);
                    return;
                }
                catch (Exception ex)
                {
                    Log.Logger.System().Info($"ConnectionHandler Exception: " + ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Handles one request. It reads query, gateway_id and hostname from the query string,
        /// finds or creates the gateway, reads the whole body and passes all three to
        /// GatewayAjaxRouter. It writes the resulting JSON and always flushes and closes the
        /// response. On failure it answers 500 with {"ok":false,"error":...} and records a failed
        /// GatewayOperationState for the gateway.
        /// </summary>
        private void Communicate(HttpListenerContext context)
        {
            bool gatewayExtraLogginActive = Config.GatewayExtraLogging;


			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				// Runs before any map lookup in this request, so routing code that indexes by
				// SmallBusiness.StaticUid uses whatever value is current after this call.
				SmallBusiness.SetUidFromHost(context.Request.Headers.Get("Host"));
			}

			// The defaults are 200 with UTF-8 JSON; only the catch block changes the status code.
			context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            string gatewayOperationId = null;
            IGateway gateway = null;
            // The writer is created outside the try so the catch block can still write the error
            // body and finally can flush it.
            StreamWriter outputWriter = new StreamWriter(context.Response.OutputStream);
            string query = string.Empty;
            string gatewayId = string.Empty;
            string hostname = string.Empty;
            try
            {

                Stopwatch sw = new Stopwatch();
                sw.Start();
                using (Stream request = context.Request.InputStream)
                {
                    // A missing query parameter becomes an empty string, while gateway_id and
                    // hostname stay null when absent.
                    query = context.Request.QueryString["query"] ?? "";
                    gatewayId = context.Request.QueryString["gateway_id"];
                    hostname = context.Request.QueryString["hostname"];
                    // An unknown gateway id is registered on the fly from gateway_id and hostname,
                    // so the first request from a gateway creates it.
                    gateway = GatewayFactory.FindByGatewayId(gatewayId);
                    if (gateway == null)
                    {
                        gateway = GatewayFactory.Create(gatewayId, hostname);
                    }

                    // The entire body is read into memory before routing.
                    string requestBody = new StreamReader(request).ReadToEnd();
                    if (gatewayExtraLogginActive)
                        Log.Logger.System().Info($"GatewayExtraLogging. GatewayId=" + gatewayId + " Hostname=" + hostname + " query=" + query + " body=" + requestBody);

					
					GatewayAjaxRouter router = new GatewayAjaxRouter();
                    // The async router is waited on synchronously; this is a dedicated request
                    // thread, and for long-poll queries it can stay blocked for the whole wait.
                    JObject result = router.GetResponseForQueryAsync(gateway, query, requestBody).GetAwaiter().GetResult();
                    String toWrite = result.ToString(Newtonsoft.Json.Formatting.None);
                    // The operation id is kept so that a later write or flush failure can be
                    // recorded against the same operation.
                    if (result.ContainsKey("gatewayOperationId"))
                    {
                        gatewayOperationId = (string)result["gatewayOperationId"];
                    }

                    if (gatewayExtraLogginActive)
                        Log.Logger.System().Info($"GatewayExtraLogging. GatewayId=" + gatewayId + " before write");
                    outputWriter.Write(toWrite);
                    if (gatewayExtraLogginActive)
                        Log.Logger.System().Info($"GatewayExtraLogging. GatewayId=" + gatewayId + " after write");

                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the request parameters so the gateway can be
                // identified.
                Log.Logger.System().Error($"query=" + query + " gatewayId=" + gatewayId + " hostname=" + hostname + " Exception=" + ex);
                try
                {
                    // Setting the status can itself throw if headers were already sent, so it sits
                    // in its own try.
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    if (outputWriter != null)
                        outputWriter.Write(new JObject { ["ok"] = false, ["error"] = ex.ToString() }.ToString(Newtonsoft.Json.Formatting.None));
                }
                catch (Exception)
                {
                    // unimportant
                }

                // Records the failure as OtherError with the exception message; OperationId is
                // null when the error happened before the router returned.
                CreateGatewayOperationState(gateway, new GatewayOperationState()
                {
                    OperationId = gatewayOperationId,
                    Ok = false,
                    ErrorType = GatewayOperationErrorType.OtherError,
                    ErrorMessage = ex.Message,
                    Created = DateTime.Now
                });
            }
            finally
            {
                // Flushing is where buffered output reaches the client, so a failure here is
                // recorded as a failed operation state too.
                try
                {
                    if (outputWriter != null)
                    {
                        outputWriter.Flush();
                    }

                    if (gatewayExtraLogginActive)
                        Log.Logger.System().Info($"GatewayExtraLogging. GatewayId=" + gatewayId + " writer flush ok");
                }
                catch (Exception ex)
                {
                    if (gatewayExtraLogginActive)
                        Log.Logger.System().Info($"GatewayExtraLogging. GatewayId=" + gatewayId + " writer flush nok");
                    CreateGatewayOperationState(gateway, new GatewayOperationState()
                    {
                        OperationId = gatewayOperationId,
                        Ok = false,
                        ErrorType = GatewayOperationErrorType.OtherError,
                        ErrorMessage = ex.Message,
                        Created = DateTime.Now
                    });
                }
                // Closing ends the response in every path, success or error.
                context.Response.Close();
            }
        }

        /// <summary>
        /// Appends a state to the gateway's list, creating and registering an empty list the first
        /// time a gateway id is seen. The small-business branch uses the map for
        /// SmallBusiness.StaticUid. The list is a plain List shared with the cleaner thread.
        /// </summary>
        public static void CreateGatewayOperationState(IGateway gateway, GatewayOperationState gatewayOperationState)
        {

            List<GatewayOperationState> opsForGateway;

			
			// In both branches a fresh list is created first; if the id already exists,
			// TryGetValue replaces it with the stored list, so the state is always appended to the
			// list that is in the map.
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				opsForGateway = new List<GatewayOperationState>();
				if (GatewayOperationStatesSmallBusiness[SmallBusiness.StaticUid].ContainsKey(gateway.Id))
				{
					GatewayOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryGetValue(gateway.Id, out opsForGateway);
				}
				else
				{
					GatewayOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryAdd(gateway.Id, opsForGateway);
				}
				opsForGateway.Add(gatewayOperationState);
			}
			else
			{
				opsForGateway = new List<GatewayOperationState>();
				if (GatewayOperationStates.ContainsKey(gateway.Id))
				{
					GatewayOperationStates.TryGetValue(gateway.Id, out opsForGateway);
				}
				else
				{
					GatewayOperationStates.TryAdd(gateway.Id, opsForGateway);
				}
				opsForGateway.Add(gatewayOperationState);
			}
		}
        
		/// <summary>
		/// Registers a new cancellation source for a gateway that starts a long poll and returns
		/// it; the waiting code ends its wait when InvokeOperaton cancels it. Any earlier source
		/// for the same id is removed from the map without being cancelled, and a warning is
		/// logged.
		/// </summary>
		internal static CancellationTokenSource AddGatewayLongPolling(string gatewayId)
        {
			
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				// Small-business path: same replace-then-add logic inside the inner map for
				// SmallBusiness.StaticUid.
				if (GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(gatewayId))
				{
					Log.Logger.General().Warning(gatewayId, "Gateway is already having cancellation token. It will be removed.");
					CancellationTokenSource x;
					GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryRemove(gatewayId, out x);
				}
				// The remove just before this makes TryAdd succeed, since at most one entry exists
				// per gateway id.
				var cancellationTokenSource = new CancellationTokenSource();
				GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryAdd(gatewayId, cancellationTokenSource);
				return cancellationTokenSource;
			}

			// Flat-map path for a host that is not small-business.
			if (GatewayCancellationTokens.ContainsKey(gatewayId))
            {
                Log.Logger.General().Warning(gatewayId, "Gateway is already having cancellation token. It will be removed.");
                CancellationTokenSource x;
                GatewayCancellationTokens.TryRemove(gatewayId, out x);
            }

            var cs = new CancellationTokenSource();
            GatewayCancellationTokens.TryAdd(gatewayId, cs);

            return cs;
        }

        /// <summary>
        /// Drops the gateway's cancellation source once its long poll ends, after which
        /// IsGatewayAlive no longer sees it; the source is not cancelled or disposed here.
        /// </summary>
        internal static void RemoveGatewayLongPolling(string gatewayId)
        {
			
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				CancellationTokenSource cs;
				GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryRemove(gatewayId, out cs);
			}
			else
			{
				CancellationTokenSource cs;
				GatewayCancellationTokens.TryRemove(gatewayId, out cs);
			}
		}

        /// <summary>
        /// Takes the oldest queued operation for the gateway. It returns null both when the gateway
        /// has no queue and when the queue exists but is empty.
        /// </summary>
        internal static GatewayOperation GetNextGatewayOperation(IGateway gateway)
        {
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				ConcurrentQueue<GatewayOperation> gatewayOperations;
				if (!GatewayOperationsSmallBusiness[SmallBusiness.StaticUid].TryGetValue(gateway.Id, out gatewayOperations))
				{
					return null;
				}

				GatewayOperation gatewayOperation;
				// TryDequeue leaves the out value null when the queue is empty, and that null is
				// what is returned.
				gatewayOperations.TryDequeue(out gatewayOperation);
				if (Config.GatewayExtraLogging)
					Log.Logger.General().Info(gateway.Id, "GetNextGatewayOperation operation=" + Tools.ObjectToJson(gatewayOperation));
				return gatewayOperation;
			}


			ConcurrentQueue<GatewayOperation> operations;
            if (!GatewayOperations.TryGetValue(gateway.Id, out operations))
            {
                return null;
            }
            GatewayOperation operation;
            operations.TryDequeue(out operation);
            if (Config.GatewayExtraLogging)
                Log.Logger.General().Info(gateway.Id, "GetNextGatewayOperation operation=" + Tools.ObjectToJson(operation));
            return operation;
        }

        /// <summary>
        /// Wakes a long-polling gateway by cancelling its registered source and returns true;
        /// returns false when the gateway has no source, i.e. is not polling.
        /// </summary>
        private static bool InvokeOperaton(string gatewayId)
        {
            CancellationTokenSource cs = null;

			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryGetValue(gatewayId, out cs);
			}
			else
			{
				GatewayCancellationTokens.TryGetValue(gatewayId, out cs);
			}

            // The source is cancelled and disposed but left in the map; it leaves the map only
            // through RemoveGatewayLongPolling or a later AddGatewayLongPolling.
            if (cs != null)
            {
                if (Config.GatewayExtraLogging)
                    Log.Logger.General().Info(gatewayId, "InvokeOperaton");
                // Cancel must come before Dispose, since a disposed source can no longer be
                // cancelled.
                cs.Cancel();
                cs.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends an operation to the gateway's FIFO queue and creates the queue on first use;
        /// operations are dequeued by GetNextGatewayOperation in the same order.
        /// </summary>
        private static void AddOperationToGateway(string gatewayId, GatewayOperation operation)
        {
            if (Config.GatewayExtraLogging)
                Log.Logger.Test().Info($"AddOperationToGateway for " + gatewayId + " " + operation.GetType()?.ToString());

			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				ConcurrentQueue<GatewayOperation> operations;
				// Check-then-add on the concurrent dictionary: if two callers both create a queue,
				// only one TryAdd wins, and the other caller's operation goes into a queue that is
				// not in the map.
				if (!GatewayOperationsSmallBusiness[SmallBusiness.StaticUid].ContainsKey(gatewayId))
				{
					operations = new ConcurrentQueue<GatewayOperation>();
					GatewayOperationsSmallBusiness[SmallBusiness.StaticUid].TryAdd(gatewayId, operations);
				}
				else
				{
					GatewayOperationsSmallBusiness[SmallBusiness.StaticUid].TryGetValue(gatewayId, out operations);
				}
				operations.Enqueue(operation);
				if (Config.GatewayExtraLogging)
					Log.Logger.Test().Info($"AddOperationToGateway concurrentQueue.Count=" + operations.Count);
			}
			else
			{
				ConcurrentQueue<GatewayOperation> operations;
				if (!GatewayOperations.ContainsKey(gatewayId))
				{
					operations = new ConcurrentQueue<GatewayOperation>();
					GatewayOperations.TryAdd(gatewayId, operations);
				}
				else
				{
					GatewayOperations.TryGetValue(gatewayId, out operations);
				}
				operations.Enqueue(operation);
				if (Config.GatewayExtraLogging)
					Log.Logger.Test().Info($"AddOperationToGateway concurrentQueue.Count=" + operations.Count);
			}

		}

        /// <summary>
        /// Builds one line per release job, in the form "&lt;name&gt; [&lt;JobID&gt;]" followed by
        /// a newline.
        /// </summary>
        private static string GetPrintJobsString(List<ReleaseJobInfo> releaseJobInfos)
        {
            string jobnames = string.Empty;
            foreach(ReleaseJobInfo releaseJobInfo in releaseJobInfos)
            {
                // The last nine characters of NewJobName are cut off; a name of length 20 keeps
                // its first 11 characters, and a name shorter than nine throws
                // ArgumentOutOfRangeException.
                jobnames += releaseJobInfo.NewJobName.Substring(0, releaseJobInfo.NewJobName.Length - 9) + " [" + releaseJobInfo.JobID + "]" + Environment.NewLine;
            }
            return jobnames;
        }

        /// <summary>
        /// Waits for a gateway to register a long-poll source. It checks up to
        /// Config.GatewayIsAliveTimeWaitTries times and sleeps Config.GatewayIsAliveTimeWait ms
        /// after each miss, then logs a warning and returns false.
        /// </summary>
        private static bool IsGatewayAlive(string gatewayId)
        {
            // Example: with 3 tries and a 500 ms wait, a gateway that never polls costs three
            // sleeps, about 1500 ms, before false; with tries at 0 it returns false at once.
            for (int limit = 0; limit < Config.GatewayIsAliveTimeWaitTries; limit++)
            {
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					if (GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(gatewayId))
					{
						return true;
					}
				}
				else if (GatewayCancellationTokens.ContainsKey(gatewayId))
                {
                    return true;
                }
                // The sleep also runs after the final failed check, so the full wait is tries ×
                // wait.
                Thread.Sleep(Config.GatewayIsAliveTimeWait);
            }
            Log.Logger.General().Warning(gatewayId, "Gateway is not alive");
            return false;
        }

        /// <summary>
        /// Same liveness test as IsGatewayAlive, but a single check with no waiting.
        /// </summary>
        public static bool IsGatewayAliveWithOutWait(IGateway gateway)
        {
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				if (GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(gateway.Id))
				{
					return true;
				}
				return false;
			}
			else if (GatewayCancellationTokens.ContainsKey(gateway.Id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts an endless background loop that prunes stale operations and states. After each
        /// pass it sleeps Config.GatewayOperationCleanerInterval ms, or ten times that on a
        /// small-business host. Each pruning step has its own catch, so a failure in one does not
        /// skip the other; only an exception outside those blocks ends the thread.
        /// </summary>
        private static void StartCleaner()
        {
            
			var cleanerThread = new Thread(() =>
            {
                try
                {
                    // Nothing in the loop exits it; the thread runs for the life of the process.
                    while (true)
                    {
                        try
                        {
							
							if (CloudManager.StartupInfo.IsSmallBusinessHost)
							{
								foreach (StartupInfoData data in CloudManager.StartupInfo.SmallBusinessDatas)
								{
									if (GatewayOperationsSmallBusiness.ContainsKey(data.Uid))
									{
										try
										{
											// Keys are copied with ToList so entries can be
											// removed while iterating.
											foreach (string gatewayId in GatewayOperationsSmallBusiness[data.Uid].Keys.ToList())
											{
												ConcurrentQueue<GatewayOperation> concurrentQueue;
												if (GatewayOperationsSmallBusiness[data.Uid].TryGetValue(gatewayId, out concurrentQueue))
												{
													// A queue is dropped only when none of its
													// operations is younger than the cleaner time. An
													// empty queue keeps this flag true, so empty queues
													// are removed on the next pass.
													bool removeKeyFromDictionary = true;
													foreach (GatewayOperation operation in concurrentQueue)
													{
														// Example: with a cleaner time of 60000 ms, an
														// operation created at 10:00:00 keeps its queue at
														// 10:00:30 but no longer protects it after 10:01:00.
														if (DateTime.Now < operation.Created.AddMilliseconds(Config.GatewayOperationCleanerTime))
														{
															removeKeyFromDictionary = false;
														}
													}
													// The whole queue is removed at once, so operations
													// are never dropped one by one: one young operation
													// keeps all the old ones in the queue.
													if (removeKeyFromDictionary)
													{
														ConcurrentQueue<GatewayOperation> queue;
														GatewayOperationsSmallBusiness[data.Uid].TryRemove(gatewayId, out queue);
													}
												}
											}
										}
										catch (Exception ex)
										{
											Log.Logger.System().Error(ex);
										}
									}
								}
							}
							else
							{
							
								// Flat-map version of the same rule.
								foreach (string gatewayId in GatewayOperations.Keys.ToList())
								{
									ConcurrentQueue<GatewayOperation> concurrentQueue;
									if (GatewayOperations.TryGetValue(gatewayId, out concurrentQueue))
									{
										bool removeKeyFromDictionary = true;
										foreach (GatewayOperation operation in concurrentQueue)
										{
											if (DateTime.Now < operation.Created.AddMilliseconds(Config.GatewayOperationCleanerTime))
											{
												removeKeyFromDictionary = false;
											}
										}
										if (removeKeyFromDictionary)
										{
											ConcurrentQueue<GatewayOperation> queue;
											GatewayOperations.TryRemove(gatewayId, out queue);
										}
									}
								}
							}
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.System().Error(ex);
                        }

                        // The second step prunes operation states one by one, unlike queues, which
                        // are kept or dropped whole.
                        try
                        {
							
							if (CloudManager.StartupInfo.IsSmallBusinessHost)
							{
								foreach (StartupInfoData data in CloudManager.StartupInfo.SmallBusinessDatas)
								{
									if (GatewayOperationStatesSmallBusiness.ContainsKey(data.Uid))
									{
										try
										{
											foreach (string gatewayId in GatewayOperationStatesSmallBusiness[data.Uid].Keys.ToList())
											{
												List<GatewayOperationState> gatewayOperationStates;
												if (GatewayOperationStatesSmallBusiness[data.Uid].TryGetValue(gatewayId, out gatewayOperationStates))
												{
													// Iterates over a copy because matching entries are
													// removed from the original list.
													foreach (GatewayOperationState gateawayOperationState in gatewayOperationStates.ToList())
													{
														if (DateTime.Now > gateawayOperationState.Created.AddMilliseconds(Config.GatewayOperationCleanerTime))
														{
															gatewayOperationStates.Remove(gateawayOperationState);
														}
													}
													// A gateway whose list became empty is removed from
													// the map; CreateGatewayOperationState registers a
													// new list when the next state arrives.
													if (gatewayOperationStates.Count == 0)
													{
														List<GatewayOperationState> list;
														GatewayOperationStatesSmallBusiness[data.Uid].TryRemove(gatewayId, out list);
													}
												}
											}
										}
										catch (Exception ex)
										{
											Log.Logger.System().Error(ex);
										}
									}
								}
							}
							else
							{
								foreach (string gatewayId in GatewayOperationStates.Keys.ToList())
								{
									List<GatewayOperationState> gatewayOperationStates;
									if (GatewayOperationStates.TryGetValue(gatewayId, out gatewayOperationStates))
									{
										foreach (GatewayOperationState gateawayOperationState in gatewayOperationStates.ToList())
										{
											if (DateTime.Now > gateawayOperationState.Created.AddMilliseconds(Config.GatewayOperationCleanerTime))
											{
												gatewayOperationStates.Remove(gateawayOperationState);
											}
										}
										if (gatewayOperationStates.Count == 0)
										{
											List<GatewayOperationState> list;
											GatewayOperationStates.TryRemove(gatewayId, out list);
										}
									}
								}
							}
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.System().Error(ex);
                        }
						// On a small-business host the pause is ten times longer, presumably
						// because each pass walks every uid's maps.
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
							Thread.Sleep(Config.GatewayOperationCleanerInterval * 10);
						else
							Thread.Sleep(Config.GatewayOperationCleanerInterval);
					}
                }
                catch (Exception ex)
                {
                    Log.Logger.System().Error(ex);
                }
            })
            { Name = SmallBusiness.GetNameForThread("StartCleaner") };
            cleanerThread.Start();
        }

        /// <summary>
        /// Returns (number of registered cancellation sources, total queued operations, total
        /// recorded states) for the current map set. Example: two gateways with queues of 2 and 3
        /// operations give 5 as the second value.
        /// </summary>
        public static Tuple<int, int, int> GetCurrentDictionaryCounters()
        {


			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				int cancelationTokenCount = GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid].Count;
				int operationsCount = 0;
				// The operation total adds up queue lengths; it does not count gateway ids.
				foreach (KeyValuePair<string, ConcurrentQueue<GatewayOperation>> entry in GatewayOperationsSmallBusiness[SmallBusiness.StaticUid])
				{
					operationsCount += entry.Value.Count;
				}
				int operationStatesCount = 0;
				foreach (KeyValuePair<string, List<GatewayOperationState>> entry in GatewayOperationStatesSmallBusiness[SmallBusiness.StaticUid])
				{
					operationStatesCount += entry.Value.Count;
				}
				return Tuple.Create(cancelationTokenCount, operationsCount, operationStatesCount);
			}


			int cancelationTokenCount_ = GatewayCancellationTokens.Count;
			int operationsCount_ = 0;
			foreach (KeyValuePair<string, ConcurrentQueue<GatewayOperation>> entry in GatewayOperations)
			{
				operationsCount_ += entry.Value.Count;
			}
			int operationStatesCount_ = 0;
			foreach (KeyValuePair<string, List<GatewayOperationState>> entry in GatewayOperationStates)
			{
				operationStatesCount_ += entry.Value.Count;
			}
			return Tuple.Create(cancelationTokenCount_, operationsCount_, operationStatesCount_);
        }

        /// <summary>
        /// Builds an HTML fragment with three sections: polling gateways shown as host name and id,
        /// the next operation in each non-empty queue, and every recorded state. A polling gateway
        /// that GatewayFactory cannot find is shown as "null".
        /// </summary>
        public static string GetCurrentDictionayDetails()
        {
			
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{

				string result = string.Empty;
				result += "<br><b>GatewayCancellationTokens</b><br>";
				foreach (KeyValuePair<string, CancellationTokenSource> entry in GatewayCancellationTokensSmallBusiness[SmallBusiness.StaticUid])
				{
					string gatewayId = entry.Key;
					var gateway = GatewayFactory.FindByGatewayId(gatewayId);
					result += gateway == null ? "null" : WebUtility.HtmlEncode(gateway.HostName);
					result += " (" + WebUtility.HtmlEncode(gatewayId) + ")<br>";
				}
				result += "<br>";

				result += "<b>GatewayOperations</b><br>";
				foreach (KeyValuePair<string, ConcurrentQueue<GatewayOperation>> entry in GatewayOperationsSmallBusiness[SmallBusiness.StaticUid])
				{
					GatewayOperation peekResult;
					// Only the head of each queue is shown, via TryPeek, and empty queues produce
					// no line.
					if (entry.Value.TryPeek(out peekResult))
					{
						result += WebUtility.HtmlEncode(entry.Key) + " --> Next=" + peekResult.GetType().Name + " Id=" + peekResult.OperationId + "<br>";
					}
				}
				result += "<br>";

				result += "<b>GatewayOperationStates</b><br>";
				foreach (KeyValuePair<string, List<GatewayOperationState>> entry in GatewayOperationStatesSmallBusiness[SmallBusiness.StaticUid])
				{
					foreach (GatewayOperationState opState in entry.Value)
					{
						result += WebUtility.HtmlEncode(entry.Key) + " --> OperationId=" + opState.OperationId + " Type=" + opState.ErrorType + "<br>";
					}
				}

				return result;
			}


			string result_ = string.Empty;
			result_ += "<br><b>GatewayCancellationTokens</b><br>";
			foreach (KeyValuePair<string, CancellationTokenSource> entry in GatewayCancellationTokens)
			{
				string gatewayId = entry.Key;
				var gateway = GatewayFactory.FindByGatewayId(gatewayId);
				result_ += gateway == null ? "null" : WebUtility.HtmlEncode(gateway.HostName);
				result_ += " (" + WebUtility.HtmlEncode(gatewayId) + ")<br>";
			}
			result_ += "<br>";

			result_ += "<b>GatewayOperations</b><br>";
			foreach (KeyValuePair<string, ConcurrentQueue<GatewayOperation>> entry in GatewayOperations)
			{
				GatewayOperation peekResult;
				if (entry.Value.TryPeek(out peekResult))
				{
					result_ += WebUtility.HtmlEncode(entry.Key) + " --> Next=" + peekResult.GetType().Name + " Id=" + peekResult.OperationId + "<br>";
				}
			}
			result_ += "<br>";

			result_ += "<b>GatewayOperationStates</b><br>";
			foreach (KeyValuePair<string, List<GatewayOperationState>> entry in GatewayOperationStates)
			{
				foreach (GatewayOperationState opState in entry.Value)
				{
					result_ += WebUtility.HtmlEncode(entry.Key) + " --> OperationId=" + opState.OperationId + " Type=" + opState.ErrorType + "<br>";
				}
			}

			return result_;
		}
    }

}
