using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace quaravan.Mobile.Service
{
    /// <summary>
    /// JSON contract of the mobile release service the phone app calls. Every operation takes its
    /// values from the query string; a list or an upload is the bare request body.
    /// </summary>
    [ServiceContract]
    public interface IMobileService
    {
        void Start();

        void Stop();

        [OperationContract]
        [WebGet(UriTemplate = "GetUser?username={username}&password={password}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        MobileUserInfo GetUser(string username, string password);

        [OperationContract]
        [WebGet(UriTemplate = "GetUserByPin?pin={pin}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        MobileUserInfo GetUserByPin(string pin);

        [OperationContract]
        [WebGet(UriTemplate = "GetProjects?username={username}&searchId={searchId}&pattern={pattern}&skip={skip}&limit={limit}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ProjectsMobileJson GetProjects(string username, int searchId, string pattern, int skip, int limit);

        [OperationContract]
        [WebGet(UriTemplate = "GetSubprojects?projectId={projectId}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        List<MobileSubproject> GetSubprojects(string projectId);

        [OperationContract]
        [WebGet(UriTemplate = "GetDevices?username={username}&searchId={searchId}&pattern={pattern}&skip={skip}&limit={limit}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        DevicesMobileJson GetDevices(string username, int searchId, string pattern, int skip, int limit);

        [OperationContract]
        [WebGet(UriTemplate = "GetQueues", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        QueuesMobileJson GetQueues();

        [OperationContract]
        [WebGet(UriTemplate = "VerifyQRCode?username={username}&deviceId={deviceId}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        QrCodeVerification VerifyQRCode(string username, string deviceId);

        [OperationContract]
        [WebGet(UriTemplate = "GetJobs?username={username}&deviceId={deviceId}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        JobsMobileJson GetJobs(string username, string deviceId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReleaseJobs?username={username}&deviceId={deviceId}&projectId={projectId}&subprojectName={subprojectName}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        MobileString ReleaseJobs(string username, string deviceId, string projectId, string subprojectName, List<MobileReleaseJob> jobsToRelease);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteJobs", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        MobileString DeleteJobs(List<MobileDeleteJob> mobileDeleteJobs);

        [OperationContract]
        [WebGet(UriTemplate = "GetStatus", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        MobileString GetStatus();

        [OperationContract]
        [WebGet(UriTemplate = "GetSettings", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Settings GetSettings();

        [OperationContract]
        [WebGet(UriTemplate = "GetUserPermissions?username={username}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        UserPermissions GetUserPermissions(string username);

        [OperationContract]
        [WebGet(UriTemplate = "GetImagePreview?jobID={jobID}&page={page}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PageUrl GetImagePreview(string jobID, int page);

        [OperationContract]
        [WebGet(UriTemplate = "CreatePreloadPreviews?jobID={jobID}&page={page}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        PreviewURLs CreatePreloadPreviews(string jobID, int page);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UploadFile?fileName={fileName}&username={username}&sourceDevice={sourceDevice}&queueOid={queueOid}", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string UploadFile(string fileName, string username, string sourceDevice, Stream mobileStream, string queueOid);
    }
}
