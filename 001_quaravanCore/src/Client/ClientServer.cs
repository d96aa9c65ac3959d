/*
 * An HTTP endpoint on the configured client port takes requests from client machines and passes
 * them to ClientAjaxRouter, which returns a JSON answer. It also hands work to clients.
 * AddOperationToClient queues an operation for a client id, and InvokeOperaton cancels that
 * client's registered token source as the wake-up signal. The client then fetches queued work
 * through GetNextClientOperation and reports back as ClientOperationState entries.
 * DeleteJobsFromClient and ReleaseJobsFromClient poll for those entries by OperationId. When
 * IsSmallBusinessHost is true, every lookup goes through per-tenant maps selected by
 * SmallBusiness.StaticUid; otherwise it uses single flat maps. A background cleaner thread prunes
 * stale queues and states.
 */
namespace quaravan.Core.Client
{
    using quaravan.Core.DB;
    using quaravan.Core.DB.Client;
    using static quaravan.Core.DB.DataBase;
    using quaravan.Core.Log;
    using quaravan.Core.Misc;
    using quaravan.ToolBox.Cloud;
    using quaravan.ToolBox.Misc;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;

    /// <summary>
    /// Holds the listener as a singleton, while all per-client bookkeeping sits in static maps so
    /// the static helpers can reach it without an instance.
    /// </summary>
    internal sealed class ClientServer
    {
        /// <summary>
        /// Maps a client id to a FIFO queue of operations that wait to be fetched.
        /// AddOperationToClient fills it, GetNextClientOperation drains it and the cleaner prunes
        /// it. It is used only when the process is not a SmallBusiness host.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>> ClientOperations = new ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>>();
        /// <summary>
        /// Maps a client id to the token source of its current registration. The mere presence of a
        /// key is the liveness test used by IsClientAlive and IsClientAliveWithOutWait.
        /// </summary>
        private static ConcurrentDictionary<string, CancellationTokenSource> ClientCancellationTokens = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Maps a client id to reported results that wait for a polling loop to match them by
        /// OperationId. The values are plain lists that are appended to and removed from in place.
        /// </summary>
        private static ConcurrentDictionary<string, List<ClientOperationState>> ClientOperationStates = new ConcurrentDictionary<string, List<ClientOperationState>>();
        /// <summary>
        /// Created lazily by GetInstance and reset to null by Stop.
        /// </summary>
        private static ClientServer server = null;

        /// <summary>
        /// These are the three maps above, one level deeper, keyed first by tenant uid. Every
        /// access indexes with SmallBusiness.StaticUid through the indexer, so InitSmallBusiness
        /// must have added that uid, or a KeyNotFoundException follows.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>>> ClientOperationsSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>>>();
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, CancellationTokenSource>> ClientCancellationTokensSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, CancellationTokenSource>>();
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, List<ClientOperationState>>> ClientOperationStatesSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, List<ClientOperationState>>>();

        /// <summary>
        /// Creates the empty inner maps for one tenant, or for every tenant listed in the startup
        /// info when uid is null. TryAdd leaves existing inner maps untouched, so a repeated call
        /// does not drop queued operations, tokens or states.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if (uid != null)
            {
                _ = ClientOperationsSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>>());
                _ = ClientCancellationTokensSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, CancellationTokenSource>());
                _ = ClientOperationStatesSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, List<ClientOperationState>>());
            }
            else
            {
                // With no uid given, every SmallBusinessDatas entry gets its three inner maps.
                foreach (StartupInfoData startupInfoData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    _ = ClientOperationsSmallBusiness.TryAdd(startupInfoData.Uid, new ConcurrentDictionary<string, ConcurrentQueue<ClientOperation>>());
                    _ = ClientCancellationTokensSmallBusiness.TryAdd(startupInfoData.Uid, new ConcurrentDictionary<string, CancellationTokenSource>());
                    _ = ClientOperationStatesSmallBusiness.TryAdd(startupInfoData.Uid, new ConcurrentDictionary<string, List<ClientOperationState>>());
                }
            }
        }

        /// <summary>
        /// The first call creates the instance and starts the cleaner thread. Stop resets server to
        /// null, so a later call builds a new instance and starts another cleaner. The earlier
        /// cleaner keeps running because its loop has no exit.
        /// </summary>
        public static ClientServer GetInstance()
        {
            if (server == null)
            {
                server = new ClientServer();
                StartCleaner();
            }

            return server;
        }

        /// <summary>
        /// Serializes ConnectionHandler callbacks, so ending one accept and arming the next never
        /// interleave.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Created in Listen. Stop stops it but keeps the reference.
        /// </summary>
        private HttpListener _listener;

        private ClientServer()
        {
        }

        /// <summary>
        /// Start only triggers Listen. Listen logs any bind failure itself, so Start returns
        /// normally even when the port could not be opened.
        /// </summary>
        public void Start()
        {
            Listen();
        }

        public void Stop()
        {
            // The maps are cleared only when a listener exists, which means Listen ran at least
            // once.
            if (_listener != null)
            {
                try
                {
                    // A failure here is logged and the method carries on, so the maps below are
                    // still cleared.
                    _listener.Stop();
                }
                catch (Exception ex)
                {
                    Logger.General().Error("Client", "Server could not be stopped." + ex);
                }

                // Lets the next GetInstance call build a fresh instance.
                server = null;

                // Clearing drops queued operations, registered token sources and pending states.
                // The token sources are removed without being cancelled. The per-tenant branch
                // indexes every listed uid, so each one must have been initialized.
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    foreach (StartupInfoData startupInfoData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                    {
                        ClientOperationsSmallBusiness[startupInfoData.Uid].Clear();

                        ClientCancellationTokensSmallBusiness[startupInfoData.Uid].Clear();

                        ClientOperationStatesSmallBusiness[startupInfoData.Uid].Clear();
                    }
                }
                else
                {
                    ClientOperations.Clear();

                    ClientCancellationTokens.Clear();

                    ClientOperationStates.Clear();
                }

                Logger.System().Info("STOP listening server 'Client'");
            }
        }

        /// <summary>
        /// Binds the HTTP listener to App.Config.ClientPort and arms the first asynchronous accept.
        /// Errors are logged and not rethrown.
        /// </summary>
        private void Listen()
        {
            try
            {
                int port = App.Config.ClientPort;

                _listener = new HttpListener();
                // The "*" host wildcard accepts requests for any host name on this port.
                // Communicate relies on this when it picks the tenant from the Host header.
                _listener.Prefixes.Add(string.Format("http://*:{0}/", port));

                _listener.Start();

                Logger.System().Info("START listening on Port " + port);

                // Starts the accept chain. Each ConnectionHandler call arms the next one, so
                // exactly one accept is pending at any time.
                _listener.BeginGetContext(new AsyncCallback(ConnectionHandler), null);
            }
            catch (Exception ex)
            {
                try
                {
                    if (typeof(System.Net.Sockets.SocketException) == ex.GetType() &&
                        ((System.Net.Sockets.SocketException)ex).ErrorCode == 10048) // 10048 = PORT ALREADY USED
                    {
                        Logger.System().Error("Port " + App.Config.ClientPort + " is already in use");
                    }
                    else
                    {
                        Logger.System().Error(ex);
                    }
                }
                catch (Exception exx)
                {
                    Logger.System().Error(exx);
                }
            }
        }

        /// <summary>
        /// Runs on each accepted connection. It finishes the accept, moves the request to its own
        /// thread and immediately arms the next accept.
        /// </summary>
        private void ConnectionHandler(IAsyncResult asyncResult)
        {
            lock (_lock)
            {
                try
                {
                    if (_listener == null)
                    {
                        return;
                    }

                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // This is the main thread of SmallBusinessHost. Hence we take default uid for server id.
                        SmallBusiness.StaticUid = "bririTo.system";
                    }

                    // Once the listener has been stopped, this throws ObjectDisposedException,
                    // which the catch below absorbs. No new BeginGetContext is issued then, so the
                    // accept chain ends there.
                    HttpListenerContext context = _listener.EndGetContext(asyncResult);

                    // A dedicated thread per request means a slow or blocking request holds
                    // neither the lock nor the next accept. Exceptions from Communicate are logged
                    // on that thread.
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            Communicate(context);
                        }
                        catch (Exception ex)
                        {
                            Logger.System().Error(ex);
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread("ConnectionHandler") };
                    thread.Start();

                    // Re-arming comes after the request thread has started. If anything above
                    // throws first, the catch blocks run instead and no further accept is issued,
                    // so the server stops taking connections.
                    _listener.BeginGetContext(new AsyncCallback(ConnectionHandler), null);
                }
                catch (ObjectDisposedException ex)
                {
                    // Disposal is the normal end of the chain after Stop, so it is logged only
                    // with ClientExtraLogging on.
                    if(App.Config.ClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ObjectDisposedException: " + ex);
                    }    
                }
                catch (Exception ex)
                {
                    // Any other failure in the accept path is logged at info level only.
                    Logger.System().Info("ConnectionHandler Exception: " + ex);
                }
            }
        }

        /// <summary>
        /// Handles one request end to end: tenant checks, client lookup or creation, routing of the
        /// body and writing the JSON answer. On any failure it records a failed
        /// ClientOperationState so that a waiting loop can finish early.
        /// </summary>
        private void Communicate(HttpListenerContext context)
        {
            bool isClientExtraLogging = App.Config.ClientExtraLogging;

            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // Sets SmallBusiness.StaticUid from the Host header. Every tenant map lookup in
                // this request, including those inside the router, goes through that uid.
                ToolBox.Cloud.SmallBusiness.SetUidFromHost(context.Request.Headers.Get("Host"));

                StartupInfoData startupInfoData = ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(d => d.Uid == SmallBusiness.StaticUid);
                // With an unknown tenant or a disabled client service, the response is closed
                // without a body and nothing is routed.
                if (startupInfoData == null)
                {
                    Logger.System().Warning("SmallBusiness. ClientService (LocalPrintModule). No startupInfoData found for uid=" + SmallBusiness.StaticUid);
                    context.Response.Close();
                    return;
                }

                if (!startupInfoData.ClientServiceEnabled)
                {
                    Logger.System().Warning("SmallBusiness. ClientService (LocalPrintModule) is not enabled for uid=" + SmallBusiness.StaticUid);
                    context.Response.Close();
                    return;
                }
            }

            // Success defaults are set first. The catch block overrides the status with 500.
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)HttpStatusCode.OK;

            // Stays null until the router's result carries clientOperationId. A failure before
            // that records a state with a null OperationId, which the wait loops cannot match.
            string clientOperationId = null;

            IClient client = null;

            // The writer buffers text and passes it to the response stream when its buffer fills
            // or at the Flush in the finally block.
            StreamWriter sw = new StreamWriter(context.Response.OutputStream);

            string query = string.Empty;
            string clientId = string.Empty;
            string hostName = string.Empty;

            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                using (Stream receiveStream = context.Request.InputStream)
                {
                    // A missing query parameter becomes an empty string. client_id and hostname
                    // stay null when absent.
                    query = (context.Request.QueryString["query"] ?? "");
                    clientId = context.Request.QueryString["client_id"];
                    hostName = context.Request.QueryString["hostname"];

                    // An unknown client id is registered on first contact with the reported host
                    // name, so the router always receives a client object.
                    client = ClientFactory.FindByClientId(clientId);
                    if (client == null)
                    {
                        client = ClientFactory.Create(clientId, hostName);
                    }

                    // The whole request body is read as text and handed to the router unparsed.
                    string json = new StreamReader(receiveStream).ReadToEnd();
                    if (isClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ClientId=" + clientId + " Hostname=" + hostName + " query=" + query + " body=" + json);
                    }

                    // Blocks this dedicated request thread until the asynchronous router
                    // completes.
                    global::Newtonsoft.Json.Linq.JObject result = new ClientAjaxRouter().GetResponseForQueryAsync(client, query, json).GetAwaiter().GetResult();

                    string response = result.ToString(global::Newtonsoft.Json.Formatting.None);

                    // The id is kept so that an exception later in this method is recorded against
                    // the operation this response belongs to.
                    if (result.ContainsKey("clientOperationId"))
                    {
                        clientOperationId = (string)result["clientOperationId"];
                    }

                    if (isClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ClientId=" + clientId + " before write");
                    }

                    // The answer is written as compact JSON, with Formatting.None giving a single
                    // line.
                    sw.Write(response);

                    if (isClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ClientId=" + clientId + " after write");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error("query=" + query + " clientId=" + clientId + " hostname=" + hostName + " Exception=" + ex);

                try
                {
                    // Wrapped in its own try, so a failure while setting the status or writing the
                    // error text does not skip recording the failed state below.
                    context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;

                    if (sw != null)
                    {
                        sw.Write("{ \"ok\": false, \"error\": \"" + ex.ToString() + "\"");
                    }
                }
                catch (Exception)
                {
                }

                // Recording the failure lets a wait loop that matches this operation id stop with
                // an error instead of running until its timeout.
                CreateClientOperationState(client, new ClientOperationState
                {
                    OperationId = clientOperationId,
                    Ok = false,
                    ErrorType = ClientOperationErrorType.OtherError,
                    ErrorMessage = ex.Message,
                    Created = DateTime.Now
                });
            }
            finally
            {
                try
                {
                    if (sw != null)
                    {
                        // Pushes the buffered answer to the response stream. Any write problem
                        // surfaces here rather than at sw.Write.
                        sw.Flush();
                    }

                    if (isClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ClientId=" + clientId + " writer flush ok");
                    }
                }
                catch (Exception ex)
                {
                    if (isClientExtraLogging)
                    {
                        Logger.System().Info("ClientExtraLogging. ClientId=" + clientId + " writer flush nok");
                    }

                    // A failed flush means the answer may not have reached the client, so it is
                    // recorded as a failed state exactly like an exception during processing.
                    CreateClientOperationState(client, new ClientOperationState
                    {
                        OperationId = clientOperationId,
                        Ok = false,
                        ErrorType = ClientOperationErrorType.OtherError,
                        ErrorMessage = ex.Message,
                        Created = DateTime.Now
                    });
                }

                // Runs on every path through the try, so each request's response is closed.
                context.Response.Close();
            }
        }

        /// <summary>
        /// Appends a result to the client's state list, creating and storing the list on first use.
        /// For example, a client with no entry gets a new list holding just this state, and a
        /// second call appends to that same list. The wait loops in DeleteJobsFromClient and
        /// ReleaseJobsFromClient scan these lists by OperationId.
        /// </summary>
        public static void CreateClientOperationState(IClient client, ClientOperationState clientOperationState)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                List<ClientOperationState> actuals = new List<ClientOperationState>();

                // If the key exists, the stored list replaces the fresh one. Otherwise the fresh
                // list is stored and its reference kept, so the Add below lands in the map either
                // way.
                if (ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid].ContainsKey(client.Id))
                {
                    ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryGetValue(client.Id, out actuals);
                }
                else
                {
                    _ = ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryAdd(client.Id, actuals);
                }

                actuals.Add(clientOperationState);
            }
            else
            {
                List<ClientOperationState> actuals = new List<ClientOperationState>();

                if (ClientOperationStates.ContainsKey(client.Id))
                {
                    _ = ClientOperationStates.TryGetValue(client.Id, out actuals);
                }
                else
                {
                    _ = ClientOperationStates.TryAdd(client.Id, actuals);
                }

                actuals.Add(clientOperationState);
            }
        }

        /// <summary>
        /// Registers a new token source for the client and returns it. Holding a key here is what
        /// makes the client count as alive, and InvokeOperaton later cancels this source to signal
        /// queued work.
        /// </summary>
        internal static CancellationTokenSource AddClientLongPolling(string clientId)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(clientId))
                {
                    // A second registration replaces the first. The removed source is not
                    // cancelled here, so only the newest one can still be signalled.
                    Logger.General().Warning(clientId, "Client is already having cancellation token. It will be removed.");
                    ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryRemove(clientId, out CancellationTokenSource t);
                }

                CancellationTokenSource source = new CancellationTokenSource();
                _ = ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryAdd(clientId, source);

                return source;
            }
            else
            {
                if (ClientCancellationTokens.ContainsKey(clientId))
                {
                    Logger.General().Warning(clientId, "Client is already having cancellation token. It will be removed.");
                    ClientCancellationTokens.TryRemove(clientId, out CancellationTokenSource t);
                }

                CancellationTokenSource source = new CancellationTokenSource();
                _ = ClientCancellationTokens.TryAdd(clientId, source);

                return source;
            }
        }

        /// <summary>
        /// Unregisters the client's token source. From then on the client counts as not alive and
        /// InvokeOperaton returns false for it.
        /// </summary>
        internal static void RemoveClientLongPolling(string clientId)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryRemove(clientId, out CancellationTokenSource source);
            }
            else
            {
                ClientCancellationTokens.TryRemove(clientId, out CancellationTokenSource source);
            }
        }

        /// <summary>
        /// Hands out queued operations one at a time in FIFO order. It returns null when the client
        /// has no queue or the queue is empty, because TryDequeue then leaves operation at its
        /// default.
        /// </summary>
        internal static ClientOperation GetNextClientOperation(IClient client)
        {
            ClientOperation operation;

            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (!ClientOperationsSmallBusiness[SmallBusiness.StaticUid].TryGetValue(client.Id, out ConcurrentQueue<ClientOperation> concurrentQueu))
                {
                    return null;
                }

                concurrentQueu.TryDequeue(out operation);

                if (App.Config.ClientExtraLogging)
                {
                    Logger.General().Info(client.Id, "GetNextClientOperation operation=" + quaravan.Core.Misc.Tools.ObjectToJson(operation));
                }

                return operation;
            }
            else
            {
                if (!ClientOperations.TryGetValue(client.Id, out ConcurrentQueue<ClientOperation> concurrentQueue))
                {
                    return null;
                }

                concurrentQueue.TryDequeue(out operation);

                if (App.Config.ClientExtraLogging)
                {
                    Logger.General().Info(client.Id, "GetNextClientOperation operation=" + quaravan.Core.Misc.Tools.ObjectToJson(operation));
                }

                return operation;
            }
        }

        /// <summary>
        /// Signals the client that work is queued by cancelling its registered token source.
        /// Returns false when no source is registered, which callers report as not reachable.
        /// </summary>
        private static bool InvokeOperaton(string clientId)
        {
            CancellationTokenSource tokenSource = null;

            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].TryGetValue(clientId, out tokenSource);
            }
            else
            {
                ClientCancellationTokens.TryGetValue(clientId, out tokenSource);
            }

            if (tokenSource != null)
            {
                if (App.Config.ClientExtraLogging)
                {
                    Logger.General().Info(clientId, "InvokeOperaton");
                }

                // The source is cancelled and disposed but left in the map. The client therefore
                // still counts as alive until it registers again or RemoveClientLongPolling runs.
                tokenSource.Cancel();

                tokenSource.Dispose();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Appends an operation to the client's queue and creates the queue on first use. Callers
        /// enqueue before calling InvokeOperaton, so the operation is already waiting when the
        /// client is signalled.
        /// </summary>
        private static void AddOperationToClient(string clientId, ClientOperation operation)
        {
            if (App.Config.ClientExtraLogging)
            {
                Logger.Test().Info("AddOperationToClient for " + clientId + " " + operation.GetType()?.ToString());
            }

            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                ConcurrentQueue<ClientOperation> concurrentQueue;

                if (!ClientOperationsSmallBusiness[SmallBusiness.StaticUid].ContainsKey(clientId))
                {
                    concurrentQueue = new ConcurrentQueue<ClientOperation>();
                    ClientOperationsSmallBusiness[SmallBusiness.StaticUid].TryAdd(clientId, concurrentQueue);
                }
                else
                {
                    _ = ClientOperationsSmallBusiness[SmallBusiness.StaticUid].TryGetValue(clientId, out concurrentQueue);
                }

                concurrentQueue.Enqueue(operation);

                if (App.Config.ClientExtraLogging)
                {
                    Logger.Test().Info("AddOperationToClient concurrentQueue.Count=" + concurrentQueue.Count);
                }
            }
            else
            {
                ConcurrentQueue<ClientOperation> concurrentQueue;

                if (!ClientOperations.ContainsKey(clientId))
                {
                    concurrentQueue = new ConcurrentQueue<ClientOperation>();
                    _ = ClientOperations.TryAdd(clientId, concurrentQueue);
                }
                else
                {
                    _ = ClientOperations.TryGetValue(clientId, out concurrentQueue);
                }

                concurrentQueue.Enqueue(operation);

                if (App.Config.ClientExtraLogging)
                {
                    Logger.Test().Info("AddOperationToClient concurrentQueue.Count=" + concurrentQueue.Count);
                }
            }
        }

        /// <summary>
        /// Asks each owning client to delete its jobs and collects user-facing error text. An empty
        /// return means no error text was collected. That covers groups that succeeded and groups
        /// whose wait timed out, because a timeout adds no text.
        /// </summary>
        public static string DeleteJobsFromClient(List<IJob> jobs)
        {
            // Builds the id list for the log. For example, jobs 7 and 9 give "7, 5" after the
            // trailing separator is cut... correction: they give "7, 9, " and then "7, 9".
            string ids = string.Empty;
            foreach (IJob job in jobs)
            {
                ids += job.JobId + ", ";
            }
            if (ids.EndsWith(", "))
            {
                ids = ids.Substring(0, ids.Length - 2);
            }

            Logger.System().Info("DeleteJobsFromClient for " + ids);

            string errors = string.Empty;

            // Jobs are grouped by ClientId so each client receives a single
            // DeleteJobClientOperation carrying all of its job ids.
            foreach (var grp in jobs.GroupBy(job => job.ClientId))
            {
                IClient client = ClientFactory.FindByClientId(grp.Key);
                if (client == null)
                {
                    // An unknown client id adds a message and skips the group. Its jobs are not
                    // touched.
                    errors = errors + string.Format(Text.GetText("client_service.unknown_client"), grp.Key);
                    continue;
                }

                string prefix = string.Empty;

                // This prefix, the not-reachable line plus one line per job, is appended only when
                // the client is not alive or reports a failure.
                prefix = prefix + string.Format(Text.GetText("client_service.error.client_not_reachable"), client.HostName, client.Id) + Environment.NewLine;
                foreach (IJob job in grp)
                {
                    prefix = prefix + string.Format(Text.GetText("client_service.error.client_not_reachable.error_delete"), job.DocumentName, job.JobId, job.UserName) + Environment.NewLine;
                }

                DeleteJobClientOperation deleteJobClientOperation = new DeleteJobClientOperation(grp.Key);
                deleteJobClientOperation.JobIds.AddRange(grp.Select(job => job.JobId));
                string operationId = deleteJobClientOperation.OperationId;

                // IsClientAlive may block for up to ClientIsAliveTimeWaitTries times
                // ClientIsAliveTimeWait milliseconds for each group.
                if (IsClientAlive(grp.Key))
                {
                    // Add operation to client
                    AddOperationToClient(grp.Key, deleteJobClientOperation);

                    // Invoke the operation on the client
                    if (!InvokeOperaton(grp.Key)) // clientId
                    {
                        if (App.Config.ClientExtraLogging)
                        {
                            Logger.General().Info(grp.Key, "InvokeOperaton");
                        }

                        // Only the generic not-reachable line is added here, without the per-job
                        // lines of the prefix.
                        errors = errors + string.Format(Text.GetText("client_service.error.client_not_reachable"), client.HostName, client.Id) + Environment.NewLine;
                        continue;
                    }

                    // Wait for the response
                    DateTime start = DateTime.Now;
                    // With a one-second timeout and a one-second sleep, there are about two
                    // checks. The first check runs at 0 ms and fails the timeout test; the sleep
                    // follows, and after the second check at roughly 1000 ms the timeout test
                    // passes and the loop ends.
                    int timeoutInMilliseconds = 1000;

                    while (true)
                    {
                        bool found = false;
                        List<ClientOperationState> clientOperationStates;
                        if (CloudManager.StartupInfo.IsSmallBusinessHost)
                        {
                            found = ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryGetValue(grp.Key, out clientOperationStates);
                        }
                        else
                        {
                            found = ClientOperationStates.TryGetValue(grp.Key, out clientOperationStates);
                        }

                        if (found)
                        {
                            bool foundState = false;
                            // ToList iterates over a snapshot, so removing the matched state from
                            // the live list does not break the foreach.
                            foreach (ClientOperationState clientOperationState in clientOperationStates.ToList())
                            {
                                if (clientOperationState.OperationId == operationId)
                                {
                                    if (clientOperationState.Ok)
                                    {
                                        // A successful state is simply consumed and adds no text.
                                        clientOperationStates.Remove(clientOperationState);
                                    }
                                    else
                                    {
                                        clientOperationStates.Remove(clientOperationState);
                                        errors = errors + prefix;
                                        errors = errors + Environment.NewLine + string.Format(Text.GetText("client_service.error"), clientOperationState.ErrorMessage);
                                    }

                                    foundState = true;

                                    break;
                                }
                            }

                            if (foundState)
                            {
                                break;
                            }
                        }

                        // On timeout only a warning is logged, and no error text is added for this
                        // client.
                        if (DateTime.Now > start.AddMilliseconds(timeoutInMilliseconds))
                        {
                            Logger.System().Warning(client.Id, "Timeout reached ({0}ms) while trying to delete job", timeoutInMilliseconds);
                            break;
                        }

                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    // For a client that is not alive, the full prefix with all of its job lines is
                    // added.
                    errors = errors + prefix;
                }
            }

            Logger.System().Info("DeleteJobsFromClient done. Error=" + errors);

            return errors;
        }

        /// <summary>
        /// Sends one release operation for all the given jobs to a client and waits for its
        /// reported result. The outcome comes back through the out values: the job ids released,
        /// and the number of jobs or files counted as not reachable or as failing to print.
        /// </summary>
        public static void ReleaseJobsFromClient(IClient client, List<ReleaseJobInfo> releaseJobInfos, out List<string> releaseOkJobs, out int errorNotReachable, out int errorPrinting)
        {
            bool isClientExtraLogging = App.Config.ClientExtraLogging;

            releaseOkJobs = new List<string>();

            errorNotReachable = 0;
            errorPrinting = 0;

            // Check that the client is alive
            if (!IsClientAlive(client.Id))
            {
                EventLogger.Warning("client_service.error.client_not_reachable.printing", new[] { client.HostName, client.Id, GetPrintJobsString(releaseJobInfos) + " [ClientIsNotAlive]" });

                // Every job counts as not reachable, and nothing is queued.
                errorNotReachable = releaseJobInfos.Count;

                return;
            }

            // Add operation to client
            ReleaseJobClientOperation releaseJobClientOperation = new ReleaseJobClientOperation(client.Id);
            releaseJobClientOperation.ReleaseJobInfos.AddRange(releaseJobInfos);
            string operationId = releaseJobClientOperation.OperationId;

            // The operation is queued before the invoke, so it is already waiting when the client
            // is signalled.
            AddOperationToClient(client.Id, releaseJobClientOperation);

            // Invoke the operation on the client
            if (!quaravan.Core.Client.ClientServer.InvokeOperaton(client.Id))
            {
                if (isClientExtraLogging)
                {
                    Logger.General().Info(client.Id, "InvokeOperaton");
                }

                EventLogger.Warning("client_service.error.client_not_reachable.printing", new[] { client.HostName, client.Id, GetPrintJobsString(releaseJobInfos) + " [InvokeOperation fail]" });

                // There is no return here, so the wait loop below still runs and can also set
                // errorPrinting, for example on timeout.
                errorNotReachable = releaseJobInfos.Count;
            }

            // Wait for the response - timeout parameter needs to be more than the timeout time on the client, otherwise errors might not be shown in UI
            DateTime start = DateTime.Now;

            // Checks for the matching state about once a second until it appears or
            // ClientWaitForErrorTime milliseconds have passed. For example, a value of 5000 gives
            // roughly five or six checks.
            while (true)
            {
                if (isClientExtraLogging)
                {
                    Logger.General().Info(client.Id, "Waiting for ClientOperationState OperationId=" + releaseJobClientOperation.OperationId);
                }

                bool found = false;
                List<ClientOperationState> clientOperationStates;
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    found = ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid].TryGetValue(client.Id, out clientOperationStates);
                }
                else
                {
                    found = ClientOperationStates.TryGetValue(client.Id, out clientOperationStates);
                }

                if (found)
                {
                    bool foundState = false;
                    // ToList iterates over a snapshot, so removing the matched state from the live
                    // list inside the loop is allowed.
                    foreach (ClientOperationState clientOperationState in clientOperationStates.ToList())
                    {
                        if (clientOperationState.OperationId == operationId)
                        {
                            if (clientOperationState.Ok)
                            {
                                if (isClientExtraLogging)
                                {
                                    Logger.General().Info(client.Id, "Found ClientOperationState OperationId=" + releaseJobClientOperation.OperationId + " clientOperationState.Ok=" + clientOperationState.Ok);
                                }

                                // A successful state marks every job in the request as released,
                                // because the operation covers them all together.
                                foreach (ReleaseJobInfo rji in releaseJobInfos)
                                {
                                    releaseOkJobs.Add(rji.JobID);
                                }

                                clientOperationStates.Remove(clientOperationState);
                            }
                            else
                            {
                                if (isClientExtraLogging)
                                {
                                    Logger.General().Info(client.Id, "Found ClientOperationState OperationId=" + releaseJobClientOperation.OperationId + " clientOperationState.ErrorMessage=" + clientOperationState.ErrorMessage);
                                }

                                // OtherError and DeviceNotReachable count every job of the request
                                // as a print error.
                                if (clientOperationState.ErrorType == ClientOperationErrorType.OtherError)
                                {
                                    EventLogger.Error("client_service.error.printing", new[] { clientOperationState.ErrorMessage, GetPrintJobsString(releaseJobInfos) });
                                    errorPrinting = releaseJobInfos.Count;
                                }
                                else if (clientOperationState.ErrorType == ClientOperationErrorType.MissingFiles)
                                {
                                    // Each missing file has all of its jobs deleted through
                                    // JobFactory.DeleteAllForFileName, not just the jobs in this
                                    // request.
                                    foreach (string file in clientOperationState.MissingFiles)
                                    {
                                        Logger.General().Error(client.Id, "File " + file + " was not found. Jobs for this file will now be deleted");

                                        JobFactory.DeleteAllForFileName(file);
                                    }

                                    EventLogger.Error("client_service.error.client_missing_files", new[] { client.HostName, client.Id, string.Join(", ", clientOperationState.MissingFiles) });
                                    // This branch counts files, not jobs. For example, 3 jobs with
                                    // 2 missing files give errorPrinting = 2.
                                    errorPrinting = clientOperationState.MissingFiles.Count;
                                }
                                else if (clientOperationState.ErrorType == ClientOperationErrorType.DeviceNotReachable)
                                {
                                    EventLogger.Error("client_service.error.printing", new[] { clientOperationState.ErrorMessage, GetPrintJobsString(releaseJobInfos) });
                                    errorPrinting = releaseJobInfos.Count;
                                }
                            }

                            // A second removal after the success branch finds nothing and leaves
                            // the list unchanged.
                            clientOperationStates.Remove(clientOperationState);

                            foundState = true;

                            break;
                        }
                    }

                    if (foundState)
                    {
                        break;
                    }
                }

                // When no state arrives in time, every job counts as a print error, even if
                // errorNotReachable was already set above.
                if (DateTime.Now > start.AddMilliseconds(App.Config.ClientWaitForErrorTime))
                {
                    Logger.General().Info(client.Id, "Timeout reached. ClientWaitForErrorTime=" + App.Config.ClientWaitForErrorTime);

                    if (isClientExtraLogging)
                    {
                        Logger.General().Info(client.Id, "Waiting for ClientOperationState OperationId. Timeout.");
                    }

                    errorPrinting = releaseJobInfos.Count;

                    break;
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Formats one line per job as the shortened job name followed by its id in brackets. The
        /// last nine characters of NewJobName are dropped, so a 12-character name "abcdefghijkl"
        /// with JobID 42 gives "abc [42]". A name shorter than nine characters makes Substring
        /// throw.
        /// </summary>
        private static string GetPrintJobsString(List<ReleaseJobInfo> releaseJobInfos)
        {
            string jobs = string.Empty;

            foreach (ReleaseJobInfo rji in releaseJobInfos)
            {
                jobs += rji.NewJobName.Substring(0, rji.NewJobName.Length - 9) + " [" + rji.JobID + "]" + Environment.NewLine;
            }

            return jobs;
        }

        /// <summary>
        /// Checks for a registered token source up to ClientIsAliveTimeWaitTries times and sleeps
        /// ClientIsAliveTimeWait milliseconds after each miss. With 3 tries of 500 ms, an absent
        /// client returns false after about 1500 ms. With 0 tries it returns false at once.
        /// </summary>
        private static bool IsClientAlive(string clientId)
        {
            for (int i = 0; i < App.Config.ClientIsAliveTimeWaitTries; i ++)
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    if (ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(clientId))
                    {
                        return true;
                    }
                }
                else
                {
                    if (ClientCancellationTokens.ContainsKey(clientId))
                    {
                        return true;
                    }
                }

                Thread.Sleep(App.Config.ClientIsAliveTimeWait);
            }

            Logger.General().Warning(clientId, "Client is not alive");

            return false;
        }

        /// <summary>
        /// A single check with no retry or sleep, for callers that must not block.
        /// </summary>
        public static bool IsClientAliveWithOutWait(IClient client)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].ContainsKey(client.Id))
                {
                    return true;
                }
            }
            else
            {
                if (ClientCancellationTokens.ContainsKey(client.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts an endless background loop. On each pass it drops stale operation queues and
        /// stale result states for every tenant or for the flat maps, then sleeps. Each step has
        /// its own try, so an error in one pass or one tenant does not stop the loop.
        /// </summary>
        private static void StartCleaner()
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Clean operations -------------------------
                        try
                        {
                            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                foreach (StartupInfoData startupInfoData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                                {
                                    try
                                    {
                                        if (ClientOperationsSmallBusiness.ContainsKey(startupInfoData.Uid))
                                        {
                                            // Keys are snapshotted with ToList so entries can be
                                            // removed while iterating.
                                            foreach (string key in ClientOperationsSmallBusiness[startupInfoData.Uid].Keys.ToList())
                                            {
                                                if (ClientOperationsSmallBusiness[startupInfoData.Uid].TryGetValue(key, out ConcurrentQueue<ClientOperation> concurrentQueue))
                                                {
                                                    // A queue is removed only when no operation in it is
                                                    // younger than ClientOperationCleanerTime. For
                                                    // example, with 60000 ms, an operation created at
                                                    // 10:00:00 is old from 10:01:00 on. An empty queue
                                                    // counts as all old and is removed as well.
                                                    bool allAreOld = true;
                                                    foreach (ClientOperation cl in concurrentQueue)
                                                    {
                                                        if (DateTime.Now < cl.Created.AddMilliseconds(App.Config.ClientOperationCleanerTime))
                                                        {
                                                            allAreOld = false;
                                                        }
                                                    }

                                                    if (allAreOld)
                                                    {
                                                        // Removing the whole queue drops every operation
                                                        // still in it.
                                                        ClientOperationsSmallBusiness[startupInfoData.Uid].TryRemove(key, out ConcurrentQueue<ClientOperation> cq);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.System().Error(ex);
                                    }
                                }
                            }
                            else
                            {
                                foreach (string key in ClientOperations.Keys.ToList())
                                {
                                    if (ClientOperations.TryGetValue(key, out ConcurrentQueue<ClientOperation> concurrentQueue))
                                    {
                                        bool allAreOld = true;
                                        foreach (ClientOperation cl in concurrentQueue)
                                        {
                                            if (DateTime.Now < cl.Created.AddMilliseconds(App.Config.ClientOperationCleanerTime))
                                            {
                                                allAreOld = false;
                                            }
                                        }

                                        if (allAreOld)
                                        {
                                            ClientOperations.TryRemove(key, out ConcurrentQueue<ClientOperation> cq);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.System().Error(ex);
                        }

                        // Clean states -------------------------
                        try
                        {
                            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                foreach (StartupInfoData startupInfoData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                                {
                                    try
                                    {
                                        if (ClientOperationStatesSmallBusiness.ContainsKey(startupInfoData.Uid))
                                        {
                                            foreach (string key in ClientOperationStatesSmallBusiness[startupInfoData.Uid].Keys.ToList())
                                            {
                                                if (ClientOperationStatesSmallBusiness[startupInfoData.Uid].TryGetValue(key, out List<ClientOperationState> clientOperationStates))
                                                {
                                                    // Each state is dropped on its own once it is older
                                                    // than ClientOperationCleanerTime, and the client's
                                                    // entry is removed when its list becomes empty.
                                                    foreach (ClientOperationState clientOperationState in clientOperationStates.ToList())
                                                    {
                                                        if (DateTime.Now > clientOperationState.Created.AddMilliseconds(App.Config.ClientOperationCleanerTime))
                                                        {
                                                            clientOperationStates.Remove(clientOperationState);
                                                        }
                                                    }

                                                    if (clientOperationStates.Count == 0)
                                                    {
                                                        ClientOperationStatesSmallBusiness[startupInfoData.Uid].TryRemove(key, out List<ClientOperationState> cos);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.System().Error(ex);
                                    }
                                }
                            }
                            else
                            {
                                foreach (string key in ClientOperationStates.Keys.ToList())
                                {
                                    if (ClientOperationStates.TryGetValue(key, out List<ClientOperationState> clientOperationStates))
                                    {
                                        foreach (ClientOperationState clientOperationState in clientOperationStates.ToList())
                                        {
                                            if (DateTime.Now > clientOperationState.Created.AddMilliseconds(App.Config.ClientOperationCleanerTime))
                                            {
                                                clientOperationStates.Remove(clientOperationState);
                                            }
                                        }

                                        if (clientOperationStates.Count == 0)
                                        {
                                            ClientOperationStates.TryRemove(key, out List<ClientOperationState> values);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.System().Error(ex);
                        }

                        if (CloudManager.StartupInfo.IsSmallBusinessHost)
                        {
                            // The SmallBusiness host cleans ten times less often. For example, an
                            // interval of 30000 ms becomes a 300000 ms sleep.
                            Thread.Sleep(App.Config.ClientOperationCleanerInterval * 10);
                        }
                        else
                        {
                            Thread.Sleep(App.Config.ClientOperationCleanerInterval);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
            })
            { Name = SmallBusiness.GetNameForThread("StartCleaner") }.Start();
        }

        /// <summary>
        /// Returns, for the current tenant or the flat maps, the number of registered token
        /// sources, the total number of queued operations across all clients and the total number
        /// of stored states. For example, 2 clients with queues of 1 and 3 give an operation count
        /// of 4.
        /// </summary>
        public static Tuple<int, int, int> GetCurrentDictionaryCounters()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                int tokenCount = ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid].Count;

                int operationCount = 0;
                foreach (var entry in ClientOperationsSmallBusiness[SmallBusiness.StaticUid])
                {
                    operationCount += entry.Value.Count;
                }

                int operationStateCount = 0;
                foreach (var entry in ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid])
                {
                    operationStateCount += entry.Value.Count;
                }

                return Tuple.Create(tokenCount, operationCount, operationStateCount);
            }
            else
            {
                int tokenCount = ClientCancellationTokens.Count;

                int operationCount = 0;
                foreach (var entry in ClientOperations)
                {
                    operationCount += entry.Value.Count;
                }

                int operationStateCount = 0;
                foreach (var entry in ClientOperationStates)
                {
                    operationStateCount += entry.Value.Count;
                }

                return Tuple.Create(tokenCount, operationCount, operationStateCount);
            }
        }

        /// <summary>
        /// Builds an HTML fragment with three sections: registered clients with their host names,
        /// the next queued operation per client and each stored state. Ids and host names are
        /// HTML-encoded before they are inserted.
        /// </summary>
        public static string GetCurrentDictionayDetails()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                string details = string.Empty;

                details += "<br><b>ClientCancellationTokens</b><br>";
                foreach (var kv in ClientCancellationTokensSmallBusiness[SmallBusiness.StaticUid])
                {
                    string clientId = kv.Key;
                    quaravan.Core.DB.Client.IClient client = ClientFactory.FindByClientId(clientId);
                    // A registered id without a matching client record is shown as "null".
                    details += (client == null ? "null" : WebUtility.HtmlEncode(client.HostName));
                    details += " (" + WebUtility.HtmlEncode(clientId) + ")<br>";
                }
                details += "<br>";

                details += "<b>ClientOperations</b><br>";
                foreach (var kv in ClientOperationsSmallBusiness[SmallBusiness.StaticUid])
                {
                    // TryPeek shows only the head of each queue without removing it. Clients with
                    // empty queues are left out.
                    if (kv.Value.TryPeek(out ClientOperation op))
                    {
                        details += WebUtility.HtmlEncode(kv.Key) + " --> Next=" + op.GetType().Name + " Id=" + WebUtility.HtmlEncode(op.OperationId) + "<br>";
                    }
                }
                details += "<br>";

                details += "<b>ClientOperationStates</b><br>";
                foreach (var kv in ClientOperationStatesSmallBusiness[SmallBusiness.StaticUid])
                {
                    foreach (ClientOperationState clientOperation in kv.Value)
                    {
                        details += WebUtility.HtmlEncode(kv.Key) + " --> OperationId=" + WebUtility.HtmlEncode(clientOperation.OperationId) + " Type=" + clientOperation.ErrorType + "<br>";
                    }
                }

                return details;
            }
            else
            {
                string details = string.Empty;

                details += "<br><b>ClientCancellationTokens</b><br>";
                foreach (var kv in ClientCancellationTokens)
                {
                    string clientId = kv.Key;
                    quaravan.Core.DB.Client.IClient client = ClientFactory.FindByClientId(clientId);
                    details += (client == null ? "null" : WebUtility.HtmlEncode(client.HostName));
                    details += " (" + WebUtility.HtmlEncode(clientId) + ")<br>";
                }
                details += "<br>";

                details += "<b>ClientOperations</b><br>";
                foreach (var kv in ClientOperations)
                {
                    if (kv.Value.TryPeek(out ClientOperation op))
                    {
                        details += WebUtility.HtmlEncode(kv.Key) + " --> Next=" + op.GetType().Name + " Id=" + WebUtility.HtmlEncode(op.OperationId) + "<br>";
                    }
                }
                details += "<br>";

                details += "<b>ClientOperationStates</b><br>";
                foreach (var kv in ClientOperationStates)
                {
                    foreach (ClientOperationState clientOperation in kv.Value)
                    {
                        details += WebUtility.HtmlEncode(kv.Key) + " --> OperationId=" + WebUtility.HtmlEncode(clientOperation.OperationId) + " Type=" + clientOperation.ErrorType + "<br>";
                    }
                }

                return details;
            }
        }

        /// <summary>
        /// A result that a client reported for one operation. The wait loops match it by
        /// OperationId, and the cleaner ages it out through Created.
        /// </summary>
        public class ClientOperationState
        {
            public string OperationId { get; set; }
            /// <summary>
            /// When true, the wait loops treat the operation as done and ignore ErrorType and
            /// ErrorMessage.
            /// </summary>
            public bool Ok { get; set; }
            /// <summary>
            /// Chooses how ReleaseJobsFromClient counts and logs the failure.
            /// </summary>
            public ClientOperationErrorType ErrorType { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// Read only for the MissingFiles error type. Each entry causes all jobs for that file
            /// name to be deleted.
            /// </summary>
            public List<string> MissingFiles { get; set; }
            /// <summary>
            /// Compared with ClientOperationCleanerTime by the cleaner to decide when the state is
            /// removed.
            /// </summary>
            public DateTime Created { get; set; }
        }
    }
}
