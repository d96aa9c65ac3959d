using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace quaravan.Lexmark.Service
{
    /// <summary>
    /// JSON contract of the service the device app calls. Every operation is a POST whose bare body
    /// is one parameter (the list or object, else one string); the others are in the query string.
    /// </summary>
    [ServiceContract]
    public interface ILexmarkService
    {
        void Start();

        void Stop();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LogMessage?type={type}&serverIp={serverIp}&callerClass={callerClass}&callerMethod={callerMethod}&lineNumber={lineNumber}&serialNr={serialNr}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString LogMessage(string type, string serverIp, string callerClass, string callerMethod, int lineNumber, string message, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CreatePreloadPreviews?page={page}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PreviewURLs CreatePreloadPreviews(string jobID, int page);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteJobs?serialNr={serialNr}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString DeleteJobs(List<LexmarkDeleteJob> jobsToDelete, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetImagePreview?page={page}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PageUrl GetImagePreview(string jobID, int page);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetJobs?username={username}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkJobsJson GetJobs(string username, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetProjects?searchId={searchId}&pattern={pattern}&skip={skip}&limit={limit}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ProjectsLexmarkJson GetProjects(string username, int searchId, string pattern, int skip, int limit);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetSubprojects", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        SubProjectsLexmarkJson GetSubprojects(string projectId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetUser?type={type}&credentials1={credentials1}&credentials2={credentials2}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkUserInfo GetUser(string type, string credentials1, string credentials2, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReleaseJobs?username={username}&projectId={projectId}&subprojectName={subprojectName}&serialNr={serialNr}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString ReleaseJobs(string username, string projectId, string subprojectName, List<LexmarkReleaseJob> jobsToRelease, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "OperationLog?serialNr={serialNr}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkJobsJson OperationLog(LexmarkJobStats jobStats, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UserEvent?type={type}&arg={arg}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString UserEvent(string type, string arg, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeviceStatus?statusMessage={statusMessage}&alertType={alertType}&subsystem={subsystem}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString DeviceStatus(string statusMessage, int alertType, string subsystem, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "TonersStatus?blackToner={blackToner}&yellowToner={yellowToner}&cyanToner={cyanToner}&magentaToner={magentaToner}&imagingUnit={imagingUnit}&maintenanceKit={maintenanceKit}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkString TonersStatus(int blackToner, int yellowToner, int cyanToner, int magentaToner, int imagingUnit, int maintenanceKit, string serialNr);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LoginDevice?appVersion={appVersion}&localHostname={localHostname}&localIpAddress={localIpAddress}&isColor={isColor}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        LexmarkDeviceSetting LoginDevice(string serialNumber, string appVersion, string localHostname, string localIpAddress, bool isColor);
    }
}
