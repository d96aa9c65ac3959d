#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace DraroRa {
  /// <summary>
  /// Static holder for all of the service's shared state. Every marshaller and method descriptor is
  /// a private static readonly field, built once when the type is initialized and never reassigned
  /// afterwards. The nested client and base class can read these private fields because they are
  /// nested inside this class. Any number of clients and servers in the process therefore share the
  /// same descriptor objects.
  /// </summary>
  public static class dalvoviaService
  {
    /// <summary>
    /// The full service name is sent on the wire as part of every call path, in the form
    /// "/draroRa.dalvoviaService/loginTerminal". It must match the server's package and service
    /// name exactly, case included, or every call fails as unimplemented.
    /// </summary>
    static readonly string __ServiceName = "draroRa.dalvoviaService";

    /// <summary>
    /// Each marshaller pairs a serializer with a parser. The serializer writes the message's
    /// protobuf encoding with MessageExtensions.ToByteArray, and the parser rebuilds the message
    /// from bytes with the type's static Parser.ParseFrom. If a payload is malformed, ParseFrom
    /// throws and the call fails instead of returning a partly filled message. This TerminalInfo
    /// marshaller serves two descriptors, as the request of both loginTerminal and keepAlive.
    /// </summary>
    static readonly grpc::Marshaller<global::DraroRa.TerminalInfo> __Marshaller_TerminalInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.TerminalInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.LoginResponse> __Marshaller_LoginResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.LoginResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.ServerInfo> __Marshaller_ServerInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.ServerInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.UserInfo> __Marshaller_UserInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.UserInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.SessionInfo> __Marshaller_SessionInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.SessionInfo.Parser.ParseFrom);
    /// <summary>
    /// The Empty marshaller is shared the most. It appears in ten request or response slots across
    /// nine descriptors: requests of startSNMPMonitoring, getPrintJobList, cancelActivePrintJobs,
    /// logoutUser and both subscribe methods, and responses of stopSNMPMonitoring,
    /// cancelActivePrintJobs, sendLogData and payScanResult. Changing the Empty message type
    /// affects all of these methods at once.
    /// </summary>
    static readonly grpc::Marshaller<global::DraroRa.Empty> __Marshaller_Empty = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.Empty.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.SnmpValueInfo> __Marshaller_SnmpValueInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.SnmpValueInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.StopSnmpRequest> __Marshaller_StopSnmpRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.StopSnmpRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.TransactionInfo> __Marshaller_TransactionInfo = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.TransactionInfo.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.TransactionResponse> __Marshaller_TransactionResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.TransactionResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.PrintJobList> __Marshaller_PrintJobList = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.PrintJobList.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.ReleasePrintJobRequest> __Marshaller_ReleasePrintJobRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.ReleasePrintJobRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.ReleasePrintJobResponse> __Marshaller_ReleasePrintJobResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.ReleasePrintJobResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.DeletePrintJobRequest> __Marshaller_DeletePrintJobRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.DeletePrintJobRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.DeletePrintJobResponse> __Marshaller_DeletePrintJobResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.DeletePrintJobResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.LogoutResponse> __Marshaller_LogoutResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.LogoutResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.SearchCostCenterRequest> __Marshaller_SearchCostCenterRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.SearchCostCenterRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.SearchCostCenterResponse> __Marshaller_SearchCostCenterResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.SearchCostCenterResponse.Parser.ParseFrom);
    /// <summary>
    /// CostCenter is sent directly as the request body of addCostCenter. The search method instead
    /// uses its own SearchCostCenterRequest and SearchCostCenterResponse wrappers.
    /// </summary>
    static readonly grpc::Marshaller<global::DraroRa.CostCenter> __Marshaller_CostCenter = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.CostCenter.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.AddCostCenterResponse> __Marshaller_AddCostCenterResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.AddCostCenterResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.LogData> __Marshaller_LogData = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.LogData.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.AdminNotification> __Marshaller_AdminNotification = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.AdminNotification.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::DraroRa.SessionNotification> __Marshaller_SessionNotification = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.SessionNotification.Parser.ParseFrom);
    /// <summary>
    /// PayScanResponse is used only as the request of payScanResult, so a message with this name
    /// travels from client to server.
    /// </summary>
    static readonly grpc::Marshaller<global::DraroRa.PayScanResponse> __Marshaller_PayScanResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::DraroRa.PayScanResponse.Parser.ParseFrom);

    /// <summary>
    /// A Unary descriptor carries exactly one request message and one response message. gRPC builds
    /// the call path from the service name and the method string, here
    /// "/draroRa.dalvoviaService/loginTerminal". The method string is compared exactly, case
    /// included, so renaming it on one side only makes that call fail as unimplemented on the other
    /// side. The two marshallers fix how the request is encoded and how the reply is decoded.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.TerminalInfo, global::DraroRa.LoginResponse> __Method_loginTerminal = new grpc::Method<global::DraroRa.TerminalInfo, global::DraroRa.LoginResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "loginTerminal",
        __Marshaller_TerminalInfo,
        __Marshaller_LoginResponse);

    /// <summary>
    /// keepAlive sends the same TerminalInfo request type as loginTerminal but gets a ServerInfo
    /// reply. A caller can therefore reuse one terminal message for both calls.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.TerminalInfo, global::DraroRa.ServerInfo> __Method_keepAlive = new grpc::Method<global::DraroRa.TerminalInfo, global::DraroRa.ServerInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "keepAlive",
        __Marshaller_TerminalInfo,
        __Marshaller_ServerInfo);

    /// <summary>
    /// Maps a UserInfo request to a SessionInfo reply over one unary exchange.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.UserInfo, global::DraroRa.SessionInfo> __Method_loginUser = new grpc::Method<global::DraroRa.UserInfo, global::DraroRa.SessionInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "loginUser",
        __Marshaller_UserInfo,
        __Marshaller_SessionInfo);

    /// <summary>
    /// The request is Empty and has no fields, so the returned SnmpValueInfo cannot depend on
    /// anything in the request body.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.SnmpValueInfo> __Method_startSNMPMonitoring = new grpc::Method<global::DraroRa.Empty, global::DraroRa.SnmpValueInfo>(
        grpc::MethodType.Unary,
        __ServiceName,
        "startSNMPMonitoring",
        __Marshaller_Empty,
        __Marshaller_SnmpValueInfo);

    /// <summary>
    /// The reply is Empty. A caller learns whether the stop succeeded only from the call's status,
    /// which is OK or an RpcException on the client.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.StopSnmpRequest, global::DraroRa.Empty> __Method_stopSNMPMonitoring = new grpc::Method<global::DraroRa.StopSnmpRequest, global::DraroRa.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "stopSNMPMonitoring",
        __Marshaller_StopSnmpRequest,
        __Marshaller_Empty);

    /// <summary>
    /// Unary exchange that sends TransactionInfo and gets back TransactionResponse.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.TransactionInfo, global::DraroRa.TransactionResponse> __Method_sendTransactionData = new grpc::Method<global::DraroRa.TransactionInfo, global::DraroRa.TransactionResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "sendTransactionData",
        __Marshaller_TransactionInfo,
        __Marshaller_TransactionResponse);

    /// <summary>
    /// Takes no input fields and returns the whole PrintJobList in one reply message, not as a
    /// stream.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.PrintJobList> __Method_getPrintJobList = new grpc::Method<global::DraroRa.Empty, global::DraroRa.PrintJobList>(
        grpc::MethodType.Unary,
        __ServiceName,
        "getPrintJobList",
        __Marshaller_Empty,
        __Marshaller_PrintJobList);

    /// <summary>
    /// Release and delete each have their own request and response pair, so their fields can change
    /// without affecting each other.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.ReleasePrintJobRequest, global::DraroRa.ReleasePrintJobResponse> __Method_releasePrintJob = new grpc::Method<global::DraroRa.ReleasePrintJobRequest, global::DraroRa.ReleasePrintJobResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "releasePrintJob",
        __Marshaller_ReleasePrintJobRequest,
        __Marshaller_ReleasePrintJobResponse);

    static readonly grpc::Method<global::DraroRa.DeletePrintJobRequest, global::DraroRa.DeletePrintJobResponse> __Method_deletePrintJob = new grpc::Method<global::DraroRa.DeletePrintJobRequest, global::DraroRa.DeletePrintJobResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "deletePrintJob",
        __Marshaller_DeletePrintJobRequest,
        __Marshaller_DeletePrintJobResponse);

    /// <summary>
    /// Empty in both directions. The only result a caller sees is the call status: success, or a
    /// failure raised as RpcException.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.Empty> __Method_cancelActivePrintJobs = new grpc::Method<global::DraroRa.Empty, global::DraroRa.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "cancelActivePrintJobs",
        __Marshaller_Empty,
        __Marshaller_Empty);

    /// <summary>
    /// logoutUser sends an Empty request, so the message identifies nothing. Any identity must come
    /// from call metadata or from the connection the server sees.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.LogoutResponse> __Method_logoutUser = new grpc::Method<global::DraroRa.Empty, global::DraroRa.LogoutResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "logoutUser",
        __Marshaller_Empty,
        __Marshaller_LogoutResponse);

    /// <summary>
    /// Cost-center search: a SearchCostCenterRequest goes in and a single SearchCostCenterResponse
    /// comes back.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.SearchCostCenterRequest, global::DraroRa.SearchCostCenterResponse> __Method_searchCostCenter = new grpc::Method<global::DraroRa.SearchCostCenterRequest, global::DraroRa.SearchCostCenterResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "searchCostCenter",
        __Marshaller_SearchCostCenterRequest,
        __Marshaller_SearchCostCenterResponse);

    /// <summary>
    /// Sends a CostCenter message as the request and gets an AddCostCenterResponse back.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.CostCenter, global::DraroRa.AddCostCenterResponse> __Method_addCostCenter = new grpc::Method<global::DraroRa.CostCenter, global::DraroRa.AddCostCenterResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "addCostCenter",
        __Marshaller_CostCenter,
        __Marshaller_AddCostCenterResponse);

    /// <summary>
    /// LogData goes up and the reply is Empty, so the call status is the only acknowledgement.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.LogData, global::DraroRa.Empty> __Method_sendLogData = new grpc::Method<global::DraroRa.LogData, global::DraroRa.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "sendLogData",
        __Marshaller_LogData,
        __Marshaller_Empty);

    /// <summary>
    /// ServerStreaming: the client sends one Empty request, then the server may write zero or more
    /// AdminNotification messages. The stream ends when the server's handler finishes, or when the
    /// call is cancelled or passes its deadline. This descriptor and subscribeSessionRequests are
    /// the only two that are not Unary.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.AdminNotification> __Method_subscribeAdminRequests = new grpc::Method<global::DraroRa.Empty, global::DraroRa.AdminNotification>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "subscribeAdminRequests",
        __Marshaller_Empty,
        __Marshaller_AdminNotification);

    /// <summary>
    /// Second server-streaming descriptor. It works like subscribeAdminRequests but streams
    /// SessionNotification messages.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.Empty, global::DraroRa.SessionNotification> __Method_subscribeSessionRequests = new grpc::Method<global::DraroRa.Empty, global::DraroRa.SessionNotification>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "subscribeSessionRequests",
        __Marshaller_Empty,
        __Marshaller_SessionNotification);

    /// <summary>
    /// Unary call that sends the PayScanResponse message as its request and gets Empty back.
    /// </summary>
    static readonly grpc::Method<global::DraroRa.PayScanResponse, global::DraroRa.Empty> __Method_payScanResult = new grpc::Method<global::DraroRa.PayScanResponse, global::DraroRa.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "payScanResult",
        __Marshaller_PayScanResponse,
        __Marshaller_Empty);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Returns the first service in the reflection descriptor of the schema file. The index 0
      // depends on declaration order, so if another service is declared before this one, this
      // property returns that other service instead.
      get { return global::DraroRa.DalvoviaServiceReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of dalvoviaService</summary>
    public abstract class dalvoviaServiceBase
    {
      /// <summary>
      /// Server handler for loginTerminal. A concrete service overrides it and returns the reply
      /// from its task. If it is not overridden, the call fails with Unimplemented. All the unary
      /// handlers below follow the same pattern.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::DraroRa.LoginResponse> loginTerminal(global::DraroRa.TerminalInfo request, grpc::ServerCallContext context)
      {
        // The exception is thrown directly, not returned as a faulted task. gRPC's server catches
        // an RpcException from a handler and sends its status, here Unimplemented with empty
        // detail text, back to the client.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Default keepAlive handler. It fails with Unimplemented until overridden, so a client that
      /// calls keepAlive gets an RpcException with that status.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::DraroRa.ServerInfo> keepAlive(global::DraroRa.TerminalInfo request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.SessionInfo> loginUser(global::DraroRa.UserInfo request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Any override receives Empty and must build the SnmpValueInfo from server-side state alone.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::DraroRa.SnmpValueInfo> startSNMPMonitoring(global::DraroRa.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.Empty> stopSNMPMonitoring(global::DraroRa.StopSnmpRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.TransactionResponse> sendTransactionData(global::DraroRa.TransactionInfo request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.PrintJobList> getPrintJobList(global::DraroRa.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.ReleasePrintJobResponse> releasePrintJob(global::DraroRa.ReleasePrintJobRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.DeletePrintJobResponse> deletePrintJob(global::DraroRa.DeletePrintJobRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Default handler. An override must still return a completed Empty message, because a null
      /// result cannot be serialized as a reply.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::DraroRa.Empty> cancelActivePrintJobs(global::DraroRa.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.LogoutResponse> logoutUser(global::DraroRa.Empty request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.SearchCostCenterResponse> searchCostCenter(global::DraroRa.SearchCostCenterRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.AddCostCenterResponse> addCostCenter(global::DraroRa.CostCenter request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::DraroRa.Empty> sendLogData(global::DraroRa.LogData request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Streaming handler: the override writes each AdminNotification with
      /// responseStream.WriteAsync and ends the stream by completing its returned task. gRPC allows
      /// only one pending write at a time, so each write must be awaited before the next one
      /// starts. The handler should watch context.CancellationToken to stop when the client goes
      /// away.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task subscribeAdminRequests(global::DraroRa.Empty request, grpc::IServerStreamWriter<global::DraroRa.AdminNotification> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Same streaming rules as subscribeAdminRequests: one awaited write at a time. The stream
      /// closes when the returned task completes, and a thrown RpcException becomes the final
      /// status.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task subscribeSessionRequests(global::DraroRa.Empty request, grpc::IServerStreamWriter<global::DraroRa.SessionNotification> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Default payScanResult handler. An override receives the PayScanResponse the client sent
      /// and returns Empty.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::DraroRa.Empty> payScanResult(global::DraroRa.PayScanResponse request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>Client for dalvoviaService</summary>
    public class dalvoviaServiceClient : grpc::ClientBase<dalvoviaServiceClient>
    {
      /// <summary>Creates a new client for dalvoviaService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public dalvoviaServiceClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for dalvoviaService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public dalvoviaServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected dalvoviaServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected dalvoviaServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload: it packs the optional headers, deadline and cancellation token into
      /// CallOptions and forwards to the CallOptions overload. Called as loginTerminal(request), it
      /// sends no extra metadata, has no deadline, and uses a token that never cancels. Every
      /// method in this client has the same pair of overloads.
      /// </summary>
      public virtual global::DraroRa.LoginResponse loginTerminal(global::DraroRa.TerminalInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return loginTerminal(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking form: the calling thread waits until the reply arrives or the call fails. A
      /// non-OK status surfaces as an RpcException carrying that status, not as a null result.
      /// </summary>
      public virtual global::DraroRa.LoginResponse loginTerminal(global::DraroRa.TerminalInfo request, grpc::CallOptions options)
      {
        // Passing null as the host leaves the target host to the channel or invoker. The
        // descriptor chooses the path and the marshallers for the request and reply.
        return CallInvoker.BlockingUnaryCall(__Method_loginTerminal, null, options, request);
      }
      /// <summary>
      /// Asynchronous form: it returns immediately with an AsyncUnaryCall. Awaiting the call or its
      /// ResponseAsync yields the LoginResponse or throws RpcException. Response headers and the
      /// final status can also be read from it, and disposing it cancels a call that is still in
      /// flight.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::DraroRa.LoginResponse> loginTerminalAsync(global::DraroRa.TerminalInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return loginTerminalAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.LoginResponse> loginTerminalAsync(global::DraroRa.TerminalInfo request, grpc::CallOptions options)
      {
        // Starts the call without blocking. The request is serialized by the TerminalInfo
        // marshaller when the invoker sends it.
        return CallInvoker.AsyncUnaryCall(__Method_loginTerminal, null, options, request);
      }
      /// <summary>
      /// keepAlive wrappers mirror the loginTerminal ones: a blocking pair and an async pair, each
      /// forwarding to the overload that takes CallOptions.
      /// </summary>
      public virtual global::DraroRa.ServerInfo keepAlive(global::DraroRa.TerminalInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return keepAlive(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.ServerInfo keepAlive(global::DraroRa.TerminalInfo request, grpc::CallOptions options)
      {
        // The blocking keepAlive waits without a deadline unless options set one, so a stalled
        // server can hold the calling thread indefinitely.
        return CallInvoker.BlockingUnaryCall(__Method_keepAlive, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.ServerInfo> keepAliveAsync(global::DraroRa.TerminalInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return keepAliveAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.ServerInfo> keepAliveAsync(global::DraroRa.TerminalInfo request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_keepAlive, null, options, request);
      }
      /// <summary>
      /// loginUser wrappers follow the same four-overload pattern; only the descriptor and the
      /// message types differ.
      /// </summary>
      public virtual global::DraroRa.SessionInfo loginUser(global::DraroRa.UserInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return loginUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.SessionInfo loginUser(global::DraroRa.UserInfo request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_loginUser, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SessionInfo> loginUserAsync(global::DraroRa.UserInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return loginUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SessionInfo> loginUserAsync(global::DraroRa.UserInfo request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_loginUser, null, options, request);
      }
      /// <summary>
      /// The caller must still pass an Empty instance as the request, because the request body
      /// cannot be omitted.
      /// </summary>
      public virtual global::DraroRa.SnmpValueInfo startSNMPMonitoring(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return startSNMPMonitoring(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.SnmpValueInfo startSNMPMonitoring(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_startSNMPMonitoring, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SnmpValueInfo> startSNMPMonitoringAsync(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return startSNMPMonitoringAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SnmpValueInfo> startSNMPMonitoringAsync(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_startSNMPMonitoring, null, options, request);
      }
      /// <summary>
      /// The blocking stopSNMPMonitoring returns Empty on success and throws RpcException on any
      /// other status.
      /// </summary>
      public virtual global::DraroRa.Empty stopSNMPMonitoring(global::DraroRa.StopSnmpRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return stopSNMPMonitoring(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.Empty stopSNMPMonitoring(global::DraroRa.StopSnmpRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_stopSNMPMonitoring, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> stopSNMPMonitoringAsync(global::DraroRa.StopSnmpRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return stopSNMPMonitoringAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> stopSNMPMonitoringAsync(global::DraroRa.StopSnmpRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_stopSNMPMonitoring, null, options, request);
      }
      /// <summary>
      /// Transaction wrappers: the blocking and async overloads both end in the same
      /// sendTransactionData descriptor.
      /// </summary>
      public virtual global::DraroRa.TransactionResponse sendTransactionData(global::DraroRa.TransactionInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return sendTransactionData(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.TransactionResponse sendTransactionData(global::DraroRa.TransactionInfo request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_sendTransactionData, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.TransactionResponse> sendTransactionDataAsync(global::DraroRa.TransactionInfo request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return sendTransactionDataAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.TransactionResponse> sendTransactionDataAsync(global::DraroRa.TransactionInfo request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_sendTransactionData, null, options, request);
      }
      /// <summary>
      /// Fetches the full print job list in one reply. A blocking call holds the thread until the
      /// whole message is received.
      /// </summary>
      public virtual global::DraroRa.PrintJobList getPrintJobList(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return getPrintJobList(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.PrintJobList getPrintJobList(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_getPrintJobList, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.PrintJobList> getPrintJobListAsync(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return getPrintJobListAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.PrintJobList> getPrintJobListAsync(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_getPrintJobList, null, options, request);
      }
      /// <summary>
      /// Release wrappers take a ReleasePrintJobRequest and return its matching response type.
      /// </summary>
      public virtual global::DraroRa.ReleasePrintJobResponse releasePrintJob(global::DraroRa.ReleasePrintJobRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return releasePrintJob(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.ReleasePrintJobResponse releasePrintJob(global::DraroRa.ReleasePrintJobRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_releasePrintJob, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.ReleasePrintJobResponse> releasePrintJobAsync(global::DraroRa.ReleasePrintJobRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return releasePrintJobAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.ReleasePrintJobResponse> releasePrintJobAsync(global::DraroRa.ReleasePrintJobRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_releasePrintJob, null, options, request);
      }
      /// <summary>
      /// Delete wrappers use the deletePrintJob descriptor, so the request travels to the server's
      /// deletePrintJob handler.
      /// </summary>
      public virtual global::DraroRa.DeletePrintJobResponse deletePrintJob(global::DraroRa.DeletePrintJobRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return deletePrintJob(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.DeletePrintJobResponse deletePrintJob(global::DraroRa.DeletePrintJobRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_deletePrintJob, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.DeletePrintJobResponse> deletePrintJobAsync(global::DraroRa.DeletePrintJobRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return deletePrintJobAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.DeletePrintJobResponse> deletePrintJobAsync(global::DraroRa.DeletePrintJobRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_deletePrintJob, null, options, request);
      }
      /// <summary>
      /// Blocking cancelActivePrintJobs returns Empty. Completing without an exception is the only
      /// sign that the server accepted the call.
      /// </summary>
      public virtual global::DraroRa.Empty cancelActivePrintJobs(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return cancelActivePrintJobs(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.Empty cancelActivePrintJobs(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_cancelActivePrintJobs, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> cancelActivePrintJobsAsync(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return cancelActivePrintJobsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> cancelActivePrintJobsAsync(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_cancelActivePrintJobs, null, options, request);
      }
      /// <summary>
      /// logoutUser sends Empty. Any per-user identification has to travel in the headers argument
      /// or in the channel's credentials.
      /// </summary>
      public virtual global::DraroRa.LogoutResponse logoutUser(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return logoutUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.LogoutResponse logoutUser(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_logoutUser, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.LogoutResponse> logoutUserAsync(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return logoutUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.LogoutResponse> logoutUserAsync(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_logoutUser, null, options, request);
      }
      /// <summary>
      /// Search wrappers send a SearchCostCenterRequest and receive a single
      /// SearchCostCenterResponse.
      /// </summary>
      public virtual global::DraroRa.SearchCostCenterResponse searchCostCenter(global::DraroRa.SearchCostCenterRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return searchCostCenter(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.SearchCostCenterResponse searchCostCenter(global::DraroRa.SearchCostCenterRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_searchCostCenter, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SearchCostCenterResponse> searchCostCenterAsync(global::DraroRa.SearchCostCenterRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return searchCostCenterAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.SearchCostCenterResponse> searchCostCenterAsync(global::DraroRa.SearchCostCenterRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_searchCostCenter, null, options, request);
      }
      /// <summary>
      /// addCostCenter sends the CostCenter message itself as the request.
      /// </summary>
      public virtual global::DraroRa.AddCostCenterResponse addCostCenter(global::DraroRa.CostCenter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return addCostCenter(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.AddCostCenterResponse addCostCenter(global::DraroRa.CostCenter request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_addCostCenter, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.AddCostCenterResponse> addCostCenterAsync(global::DraroRa.CostCenter request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return addCostCenterAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.AddCostCenterResponse> addCostCenterAsync(global::DraroRa.CostCenter request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_addCostCenter, null, options, request);
      }
      /// <summary>
      /// The reply to sendLogData is Empty, so the caller's only confirmation is that no
      /// RpcException was thrown.
      /// </summary>
      public virtual global::DraroRa.Empty sendLogData(global::DraroRa.LogData request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return sendLogData(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.Empty sendLogData(global::DraroRa.LogData request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_sendLogData, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> sendLogDataAsync(global::DraroRa.LogData request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return sendLogDataAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> sendLogDataAsync(global::DraroRa.LogData request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_sendLogData, null, options, request);
      }
      /// <summary>
      /// Server-streaming calls have no blocking form. This overload only builds CallOptions, and
      /// the returned call is read by looping on ResponseStream.MoveNext and taking Current.
      /// MoveNext returns false when the server ends the stream normally and throws RpcException on
      /// a failure status. Disposing the call before the stream ends cancels it.
      /// </summary>
      public virtual grpc::AsyncServerStreamingCall<global::DraroRa.AdminNotification> subscribeAdminRequests(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return subscribeAdminRequests(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncServerStreamingCall<global::DraroRa.AdminNotification> subscribeAdminRequests(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        // Starts the streaming call with the one Empty request. Notifications arrive only as the
        // caller reads ResponseStream.
        return CallInvoker.AsyncServerStreamingCall(__Method_subscribeAdminRequests, null, options, request);
      }
      /// <summary>
      /// Session notification stream: read and disposed the same way as subscribeAdminRequests, but
      /// it yields SessionNotification messages.
      /// </summary>
      public virtual grpc::AsyncServerStreamingCall<global::DraroRa.SessionNotification> subscribeSessionRequests(global::DraroRa.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return subscribeSessionRequests(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncServerStreamingCall<global::DraroRa.SessionNotification> subscribeSessionRequests(global::DraroRa.Empty request, grpc::CallOptions options)
      {
        // Opens the session stream. A deadline in options also ends a stream that would otherwise
        // stay open.
        return CallInvoker.AsyncServerStreamingCall(__Method_subscribeSessionRequests, null, options, request);
      }
      /// <summary>
      /// payScanResult wrappers send a PayScanResponse and return Empty, in blocking and async
      /// forms like the other unary methods.
      /// </summary>
      public virtual global::DraroRa.Empty payScanResult(global::DraroRa.PayScanResponse request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return payScanResult(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::DraroRa.Empty payScanResult(global::DraroRa.PayScanResponse request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_payScanResult, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> payScanResultAsync(global::DraroRa.PayScanResponse request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return payScanResultAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Async form of payScanResult. Awaiting it completes with Empty, or throws RpcException if
      /// the server answered with an error status.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::DraroRa.Empty> payScanResultAsync(global::DraroRa.PayScanResponse request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_payScanResult, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override dalvoviaServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a reconfigured copy of the client, such as one
        // bound to another host. The copy shares the static descriptors and differs only in its
        // configuration.
        return new dalvoviaServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(dalvoviaServiceBase serviceImpl)
    {
      // Builds the server-side registration. Each AddMethod pairs a descriptor with the matching
      // handler on serviceImpl, and the builder picks the unary or server-streaming form from the
      // handler's signature. Because the handlers are virtual, the subclass's overrides are the
      // ones bound. A method left out of this chain would be unknown to the server, and any call
      // to it would fail as unimplemented.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_loginTerminal, serviceImpl.loginTerminal)
          .AddMethod(__Method_keepAlive, serviceImpl.keepAlive)
          .AddMethod(__Method_loginUser, serviceImpl.loginUser)
          .AddMethod(__Method_startSNMPMonitoring, serviceImpl.startSNMPMonitoring)
          .AddMethod(__Method_stopSNMPMonitoring, serviceImpl.stopSNMPMonitoring)
          .AddMethod(__Method_sendTransactionData, serviceImpl.sendTransactionData)
          .AddMethod(__Method_getPrintJobList, serviceImpl.getPrintJobList)
          .AddMethod(__Method_releasePrintJob, serviceImpl.releasePrintJob)
          .AddMethod(__Method_deletePrintJob, serviceImpl.deletePrintJob)
          .AddMethod(__Method_cancelActivePrintJobs, serviceImpl.cancelActivePrintJobs)
          .AddMethod(__Method_logoutUser, serviceImpl.logoutUser)
          .AddMethod(__Method_searchCostCenter, serviceImpl.searchCostCenter)
          .AddMethod(__Method_addCostCenter, serviceImpl.addCostCenter)
          .AddMethod(__Method_sendLogData, serviceImpl.sendLogData)
          .AddMethod(__Method_subscribeAdminRequests, serviceImpl.subscribeAdminRequests)
          .AddMethod(__Method_subscribeSessionRequests, serviceImpl.subscribeSessionRequests)
          .AddMethod(__Method_payScanResult, serviceImpl.payScanResult).Build();
    }

  }
}
#endregion
