/*
 * Hosts the web service that print devices call over JSON and HTTP(S), and turns each call into
 * database lookups, authentication, accounting and device-state updates. GetInstance and Start
 * create one WCF WebServiceHost for the configured port, and Stop closes it. Every operation first
 * sets the tenant uid from the request's To address on a small-business host. It then finds the
 * calling device by client IP, or by serial number in cloud mode, before doing its work. GetUser
 * authenticates and builds the user's permissions and session budget, GetJobs and ReleaseJobs
 * serve the job list, and OperationLog charges finished jobs. The remaining calls update device
 * status, toner levels and cloud registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using quaravan.Core;
using quaravan.Core.App;
using App = quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Lexmark.Misc;
using quaravan.Lexmark.Service.Release;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.Core.Misc.Currency;
using System.ServiceModel.Channels;
using quaravan.Core.App.SecurityGroups;

namespace quaravan.Lexmark.Service {
  /// <summary>
  /// A service to allow web clients to connect to print device. 
  /// </summary>

  class LexmarkService : ILexmarkService {
    #region Startup

    /// <summary>
    /// Used to enforce singleton behavior. 
    /// </summary>
    protected static LexmarkService server = null;

    /// <summary>
    /// HTTP Listener object.  
    /// </summary>
    private ServiceHost listener = null;

    /// <summary>
    /// To Differentiate Basic oder SSL Server
    /// </summary>
    protected virtual Type ServiceType {
      // WCF builds the instances that serve requests from this type. The HTTPS variant overrides
      // this together with Scheme so that Start hosts the matching class.
      get { return typeof(LexmarkService); }
    }

    /// <summary>
    /// To Differentiate Basic oder SSL Server
    /// </summary>
    protected virtual quaravan.ToolBox.Misc.UriScheme Scheme {
      // Start compares this value with Https to decide whether to install a certificate and use
      // transport security. Its lower-cased name also becomes the URI scheme, for example "http".
      get { return quaravan.ToolBox.Misc.UriScheme.Http; }
    }

    /// <summary>
    /// Enforces singleton behavior. 
    /// </summary>
    public static LexmarkService GetInstance() {
      // Creates the instance only on the first call and copies the configured language into lang
      // at that moment. Later calls return the same object and do not read the configuration
      // again.
      if (server == null) {
        server = new LexmarkService();
        server.lang = quaravan.Core.App.Config.Language;
      }
      return server;
    }

    /// <summary>
    /// Start the HTTP service listener 
    /// </summary>
    public virtual void Start() {
      try {
        // The same port number is used for the certificate binding and for the listening URI, so
        // the two always match.
        int lsPort = quaravan.Core.App.Config.LexmarkServicePort;
         
        // if Https Add Certificate
        if(Scheme.Equals(quaravan.ToolBox.Misc.UriScheme.Https)) {
          // A new certificate is created on every HTTPS start. Any binding already on the port is
          // removed before the new one is installed, so a restart replaces the earlier binding
          // instead of adding a second one.
          SslCertificate sslCert = new SslCertificate();
          System.Security.Cryptography.X509Certificates.X509Certificate2 cert = sslCert.CreateCertificate();
          sslCert.RemoveCertificate(lsPort);
          sslCert.InstallCertificate(lsPort, cert);
        }

        Uri addr = new Uri(string.Format("{0}://127.0.0.1:{1}/{2}", Scheme.ToString().ToLower(), lsPort, "LexmarkService"));

        // If Start runs again, the earlier host is closed first, so its address and port are free
        // for the new host.
        if(listener != null) {
          listener.Close();
          listener = null;
        }

        // JSON over HTTP(S) with no configuration file: one web endpoint for ILexmarkService.
        var host = new WebServiceHost(ServiceType, addr);
        // The empty relative address puts the endpoint at the base address itself. Transport
        // security is chosen only for Https, which matches the certificate bound above. Http gets
        // no security mode.
        host.AddServiceEndpoint(typeof(ILexmarkService), new WebHttpBinding(Scheme.Equals(quaravan.ToolBox.Misc.UriScheme.Https) ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.None), "");
        // The field is set before Open. If Open throws, the host that failed to open stays in
        // listener, and Stop can still close or abort it later.
        listener = host;
        listener.Open();

        Logger.System().Info("REGISTER service at '{0}'", addr.ToString());

      } catch(Exception ex) {
        // Failures are only logged and written to the event log. Start never rethrows, so callers
        // cannot tell from the call itself whether the service is listening.
        Logger.System().Error("Error at DataManager startup (LexmarkService): " + ex);
        EventLogger.Error("event.dm.startup.error", "LexmarkService " + ex.Message);
      }
    }

    /// <summary>
    /// Stop the HTTP service listener 
    /// </summary>
    public void Stop() {
      // Stop does nothing when Start has never assigned a host.
      if(listener != null) {
        try {
          // Close shuts the host down gracefully. Timeout and communication errors fall back to
          // Abort, which tears the host down at once. After a successful close the reference is
          // kept, and the next Start closes it again before creating a new host.
          listener.Close();
          Logger.System().Info("STOP listening");
        } catch(TimeoutException e) {
          listener.Abort();
          Logger.System().Error("Close timeout exception: " + e);
        } catch(CommunicationException e) {
          listener.Abort();
          Logger.System().Error("Close communication exception: " + e);
        } catch(Exception ex) {
          // If Abort fails as well, the reference is dropped, so the next Start builds a fresh
          // host without touching the broken one.
          try {
            listener.Abort();
            Logger.System().Error(ex);
          } catch(Exception exx) {
            listener = null;
            Logger.System().Error(exx);
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// This is the language for localized texts in GetUser and OperationLog. It stays
    /// Languages.Auto on any instance that was not created through GetInstance.
    /// </summary>
    private ToolBox.Misc.Lang lang = Languages.Auto;

    /// <summary>
    /// Description: Writes a log message sent by the device.
    /// Parameters:  type determines the type of log message "test" for
    ///  a test log message (logged only in test logfile); 
    /// "error" for an error log message (logged only in error logfile); 
    /// or NULL for a normal log message (logged in normal logfile only). 
    /// serverIp – The ip address of the server instance producing this log message.
    ///  callerClass – The name of the class that is secreting this log message.
    ///  callerMethod – The name of the method that is secreting this log message.
    ///  lineNumber –  The line number in the callerClass that is secreting this log message.
    ///  message – The log message itself. 
    /// Returns:     ResponseString = "Log sent"
    /// </summary>
    public LexmarkString LogMessage(string type, string serverIp, string callerClass, string callerMethod, int lineNumber, string message, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (CloudManager.StartupInfo.IsSmallBusinessHost) {
        // On a small-business host the tenant uid is taken from the request's To URI. This is the
        // first step, so every lookup later in the call comes after it. Each public operation
        // repeats the same preamble.
        SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // The caller is identified by its remote IP. In cloud mode the device-supplied serial number
      // replaces it, and here that value is used only as the identifier in log lines.
      string deviceIp = GetClientIp();
      //In cloudMode use serialnumber instead
      if(App.Config.CloudMode) {
        deviceIp = serialNr; ;
      }

      // The type string chooses the log. "test" goes to the test log, with both the device
      // identity and the server IP in the text. "error" goes to the general log as an error.
      // Anything else, including null, is general info. The response is always "Log sent".
      if (type == "test") {
        Logger.LexTest(callerMethod, callerClass, lineNumber).Info("Device IP(" + deviceIp + ") Server(" + serverIp + ") - " + message);
      } else if (type == "error") {
        Logger.LexGeneral(callerMethod, callerClass, lineNumber).Error(deviceIp, message);
      } else {
        Logger.LexGeneral(callerMethod, callerClass, lineNumber).Info(deviceIp, message);
      }
      return new LexmarkString() { ResponseString = "Log sent" };
    }


    public PreviewURLs CreatePreloadPreviews(string jobID, int page) {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Description: Deletes the given jobs on behalf of the requesting device.
    /// Parameters:  jobsToDelete are the jobs to delete.
    /// Returns:     ResponseString = "Ok" for success, "Error" with ErrorCode and ErrorInfo for failure.
    /// </summary>
    public LexmarkString DeleteJobs(List<LexmarkDeleteJob> jobsToDelete, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // The response starts empty and receives either "Ok" or "Error" with a code and details.
      LexmarkString responseString = new LexmarkString();

      string ip = GetClientIp();
      IDevice device = null;

      // In cloud mode the device is looked up by serial number with the Esf device type, and the
      // serial number also becomes the log identifier. Otherwise the lookup uses the caller IP or
      // a resolved IP. A device that is not found stays null and is passed on to JobRemover
      // unchanged.
      if (App.Config.CloudMode) {
        device = DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        ip = serialNr;
      } else {
        device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      try {
        List<quaravan.Core.DB.IJob> jobs = new List<quaravan.Core.DB.IJob>();

        // Every id is resolved before anything is deleted. The first id that is not found returns
        // JobNotFound at once. For example, with ids [A, B] where B is unknown, A is not deleted
        // either.
        foreach (LexmarkDeleteJob jobToDelete in jobsToDelete) {
          quaravan.Core.DB.IJob job = quaravan.Core.DB.DataBase.JobFactory.FindByJobId(jobToDelete.JobId);

          if (job != null) {
            jobs.Add(job);
          } else {
            Logger.General().Error(ip, "No job found in database for jobID=" + jobToDelete.JobId);
            responseString.ResponseString = "Error";
            responseString.ErrorCode = (int)LexmarkReleaseErrorType.JobNotFound;
            responseString.ErrorInfo = "No job found in database for jobID = " + jobToDelete.JobId;
            return responseString;
          }
        }
        // All found jobs are removed in one call, with the reason DeletedByUser recorded.
        new JobRemover().DeleteJobs(device, jobs, EcoReason.DeletedByUser);

        responseString.ResponseString = "Ok";
      } catch (Exception e) {
        // Any exception during lookup or removal becomes a System error code, with the exception
        // message as ErrorInfo.
        Logger.General().Error(ip, e);
        responseString.ResponseString = "Error";
        responseString.ErrorCode = (int)LexmarkReleaseErrorType.System;
        responseString.ErrorInfo = e.Message;
      }

      return responseString;
    }

    public PageUrl GetImagePreview(string jobID, int page) {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Description:Returns an array of a user’s available print jobs. 
    /// Parameters: username is the login name of the user whose print jobs are to be returned.
    /// Returns:    On success, list of job objects. On failure, empty list.
    /// </summary>
    public LexmarkJobsJson GetJobs(string username, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // The response and list exist before the try block, so the username and jobs are returned
      // even when a step below throws.
      LexmarkJobsJson jobsJson = new LexmarkJobsJson();
      List<LexmarkJob> webJobs = new List<LexmarkJob>();
      string ip = GetClientIp();
      quaravan.Core.DB.IDevice device = null;

      // The device is resolved the same way as in DeleteJobs. In cloud mode ip then holds the
      // serial number, which the guard below checks for emptiness.
      if (App.Config.CloudMode) {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        ip = serialNr;
      } else {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      try {
        // Both a username and a device identity are required. Without them nothing is queried and
        // an empty job list comes back, with the username echoed.
        if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(ip)) {          
          IUser user = quaravan.Core.DB.DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
          // The quota is fetched for every user. It is only copied into the response below when
          // the accounting type includes quota.
          IQuota quota = new quaravan.Core.Util.Checker.QuotaChecker().GetEsfQuota(user, device);

          LexmarkQuota webQuota = new LexmarkQuota();
          LexmarkPrices prices = new LexmarkPrices();

          // Prices are filled only for Balance and QuotaAndBalance users. For other accounting
          // types they keep their defaults and are not attached.
          if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
            quaravan.Core.Util.PriceCalculator.Prices userPrices = new quaravan.Core.Util.PriceCalculator().GetPrices(user, device);

            prices.BlackLarge = userPrices.BlackLarge;
            prices.BlackSmall = userPrices.BlackSmall;
            prices.FullColorLarge = userPrices.FullColorLarge;
            prices.FullColorSmall = userPrices.FullColorSmall;
            prices.TwinColorLarge = userPrices.TwinColorLarge;
            prices.TwinColorSmall = userPrices.TwinColorSmall;
            prices.ScanBlack = userPrices.ScanBlack;
            prices.ScanColor = userPrices.ScanColor;
          }

          // The per-category quota is copied only for Quota and QuotaAndBalance users.
          if (user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.QuotaAndBalance) {
            webQuota.Total = quota.Total;
            webQuota.Print = quota.Print;
            webQuota.Color = quota.Color;
            webQuota.Scan = quota.Scan;
            webQuota.Copy = quota.Copy;
            webQuota.Fax = quota.Fax;
          }

          // The accounting type decides what is attached. Balance gets balance, limit and prices.
          // Quota gets the full category breakdown. QuotaAndBalance gets balance, limit and prices
          // plus a separate quota object that carries only Total. Any other type attaches none of
          // these.
          if (user.AccountingType == UserAccType.Balance) {
            jobsJson.Balance = new BalanceChecker().GetBalanceEsf(user, device);
            jobsJson.Limit = user.Balance.Limit;
            jobsJson.Prices = prices;
          } else if (user.AccountingType == UserAccType.Quota) {
            jobsJson.Quota = webQuota;
          } else if (user.AccountingType == UserAccType.QuotaAndBalance) {
            LexmarkQuota newQuota = new LexmarkQuota();
            newQuota.Total = quota.Total;
            jobsJson.Balance = new BalanceChecker().GetBalanceEsf(user, device);
            jobsJson.Limit = user.Balance.Limit;
            jobsJson.Quota = newQuota;
            jobsJson.Prices = prices;
          }          
          
          jobsJson.QuickPrint = device.QuickPrint;

          // Color jobs are hidden only when the device option is set and the user fails
          // HasPermissionAndQuota for ColorPrint, whether for lack of permission or of quota.
          bool hideColor = false;
          List<SecurityGroup> securityGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
          if (device.HideColorPrintIfNoRights) {
            if (!HasPermissionAndQuota(user, device, securityGroups, EsfPermission.ColorPrint)) {
              hideColor = true;
            }
          }

          // Printing.GetJobs supplies the user's jobs for this device, already filtered by
          // hideColor. Each job is copied into the wire format.
          foreach (IJob dataJob in new quaravan.Core.Util.Printing(device, user).GetJobs(hideColor)) {
            LexmarkJob webJob = new LexmarkJob();

            webJob.JobId = dataJob.JobId;
            webJob.DocumentName = dataJob.DocumentName;
            webJob.Pages = dataJob.Pages;
            // HasPrice follows the same accounting-type test that decides whether the two prices
            // below are computed.
            webJob.HasPrice = user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance;
            webJob.Submitted = dataJob.Submitted.ToString();
            webJob.Format = dataJob.Format.ToString();
            webJob.User = dataJob.UserName.ToString();
            webJob.Copies = dataJob.Copies;
            webJob.DuplexMode = dataJob.DuplexMode.ToString();
            // A job is shown as mono when it is not color or when the device cannot print color.
            // For example, a color job on a mono device gets Mono = true.
            webJob.Mono = !dataJob.Color || !device.IsColor;

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
              // ColorPrice uses the job's render mode, color flag and its split into mono and
              // color pages. MonoPrice recalculates with color off, no render mode and no page
              // split, so the device can show what each choice costs.
              webJob.ColorPrice = new quaravan.Core.Util.PriceCalculator().CalcPrice(user, device, dataJob.Format.ToString(), dataJob.RenderMode, dataJob.Color, dataJob.Pages, dataJob.PagesBw, dataJob.PagesColor, 1);
              webJob.MonoPrice = new quaravan.Core.Util.PriceCalculator().CalcPrice(user, device, dataJob.Format.ToString(), null, false, dataJob.Pages,0,0,1);
            }

            webJobs.Add(webJob);
          }
        }
        // This line is also reached when the guard skipped the query, in which case it logs a
        // count of 0.
        Logger.General().Info(ip, "Send jobs [" + webJobs.Count.ToString() + "]");
      } catch (Exception e) {
        // Exceptions are only logged. Jobs already added to webJobs before the failure are still
        // returned, because the list is attached after the try block.
        Logger.General().Error(ip, e);
      }

      jobsJson.UserName = username;
      jobsJson.Jobs = webJobs;
      return jobsJson;
    }

    public ProjectsLexmarkJson GetProjects (string username, int searchId, string pattern, int skip, int limit) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // Unlike the job calls, this one takes no device identity. The lookup depends only on
      // username, pattern and paging.
      ProjectsLexmarkJson projectJson = new ProjectsLexmarkJson();

      // Negative paging values are clamped: skip becomes 0 and limit becomes 30. A limit of 0
      // passes through unchanged. For example, skip = -5 and limit = -1 query with 0 and 30.
      if (skip < 0) {
        skip = 0;
      }
      if(limit <0) {
        limit = 30;
      }

      try {
        List<LexmarkProject> projects = new List<LexmarkProject>();

        if (!string.IsNullOrEmpty(username)) {
          // The requested page is fetched first. A second call with skip and limit both 0 supplies
          // Total, so the client can page through the results.
          List<IProject> projs = quaravan.Core.DB.DataBase.ProjectFactory.GetAllForMobileService(pattern, username, skip, limit);
          projectJson.Total = quaravan.Core.DB.DataBase.ProjectFactory.GetAllForMobileService(pattern, username, 0, 0).Count;
          foreach (IProject proj in projs) {
            LexmarkProject project = new LexmarkProject();
            // The project id sent to the device is the Oid string, which GetSubprojects parses
            // back with Oid.Parse.
            project.ProjectId = proj.Oid.ToString();
            project.Name = proj.Name;
            project.Description = proj.Description;
            project.IsGlobal = proj.Global;
            // HasSubprojects tells the client whether to ask GetSubprojects for this project.
            project.HasSubprojects = proj.SubprojectCount() > 0;
            projects.Add(project);
          }
          // Projects is assigned only when a username was given. Otherwise the response carries no
          // project list.
          projectJson.Projects = projects;
        }
        Logger.System().Info("Send projects for lexmark [" + projects.Count.ToString() + "]");
      } catch (Exception e) {
        Logger.System().Error(e);
      }
      // Skip and SearchId are echoed even after an error. SearchId plays no part in the query and
      // is only returned to the caller.
      projectJson.Skip = skip;
      projectJson.SearchId = searchId;
      return projectJson;
    }

    public SubProjectsLexmarkJson GetSubprojects(string projectId) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // Only names and descriptions are returned, and failures leave the response without a list.
      SubProjectsLexmarkJson subJson = new SubProjectsLexmarkJson();

      try {
        List<LexmarkSubproject> subprojects = new List<LexmarkSubproject>();

        if (!string.IsNullOrEmpty(projectId)) {
          // projectId must be an Oid string as produced by GetProjects. A parse failure or an
          // unknown project throws inside the try, and the caller gets a response with no
          // subprojects.
          List<quaravan.Core.DB.ISubproject> subproj = DataBase.ProjectFactory.FindByOID(quaravan.Core.DB.DataBase.Oid.Parse(projectId)).Subprojects;
          foreach (quaravan.Core.DB.ISubproject sub in subproj) {
            LexmarkSubproject subproject = new LexmarkSubproject();
            subproject.Name = sub.Name;
            subproject.Description = sub.Description;
            subprojects.Add(subproject);
          }
          subJson.SubProjects = subprojects;
        }
        Logger.System().Info("Send subprojects for lexmark [" + subprojects.Count.ToString() + "]");
      } catch (Exception e) {
        Logger.System().Error(e);
      }
      return subJson;
    }

    /// <summary>
    /// Description: Check if a user provided in test exists in quaravan.
    /// Parameters:  type determines whether the user id is used as credential or the card number. 
    /// credentials1 is either user id or card number, depending on type. 
    /// credentials2 is a password, or not used if the credential type is a card number.
    /// Returns:     upon success, a UserInfo object is returned with the user’s fields. 
    /// On failure the returned object’s Authenticated field=false.
    /// </summary>
    public LexmarkUserInfo GetUser(string type, string credentials1, string credentials2, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // This object collects the outcome. Every failure path sets Authenticated to false and a
      // Reason string that the device interprets.
      LexmarkUserInfo esfUser = new LexmarkUserInfo();
      
      // get device 
      string ip = null;
      quaravan.Core.DB.IDevice device;

      // In cloud mode a device that is found is counted as active for the current month before any
      // credential is checked.
      if (quaravan.Core.App.Config.CloudMode) {
        ip = serialNr;
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        if(device != null) {
          quaravan.Core.DB.DataBase.StatFactory.AddActiveSerialNumberToCurrentMonth(device);
        }
      } else {
        ip = GetClientIp();
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      // An unknown device is rejected with "device_not_found" and an event is logged. Outside
      // cloud mode, a background hostname resolution is also started for the IP.
      if (device == null) {
        Logger.General().Error(ip, "Login failed for user: '" + MaskCredentials(type, credentials1) + ", Device Not Found");
        esfUser.Authenticated = false;
        esfUser.Reason = "device_not_found";
        EventLogger.Error("event.ldap.unknown_device", ip);
        if (!App.Config.CloudMode) {
          quaravan.Core.DB.DataBase.DeviceFactory.ResolveIpToHostnameInBackground(ip);
        }
        return esfUser;
      }

      // The device needs a license or a trial. Otherwise the login is rejected before the
      // credentials are looked at.
      if (!device.IsLicensedOrTrial()) {
        Logger.General().Error(ip, "Login failed for user: '" + MaskCredentials(type, credentials1) + ", Device Is Not Licensed");
        esfUser.Authenticated = false;
        esfUser.Reason = "device_not_licensed";
        return esfUser;
      }

      // Unless the configuration ignores app versions, a negative result from CheckEsfAppVersion
      // rejects the login as "device_old_app" and records the time of the attempt.
      if(!quaravan.Core.App.Config.IgnoreEsfAppVersionOnLogin && quaravan.Core.DB.DataBase.DeviceFactory.CheckEsfAppVersion(device, false) < 0) {
        Logger.General().Error(ip, "Login failed for user: '" + MaskCredentials(type, credentials1) + ", Device has old App version");
        esfUser.Authenticated = false;
        device.LastLoginAttemptAt = DateTime.Now;
        esfUser.Reason = "device_old_app";
        return esfUser;
      }

      // A card-assign process is pending while the device holds a CardAssignId. It stays valid for
      // EsfCardAssignTimeout milliseconds after it started. For example, with 60000 and a start at
      // 10:00:00, a login at 10:00:59 still counts as assigning. A login at 10:01:01 clears the id
      // and continues as a normal login.
      bool cardAssignProcess = !string.IsNullOrEmpty(device.CardAssignId);
      if (cardAssignProcess) {
        if (device.CardAssignProcessStartedAt.AddMilliseconds(quaravan.Core.App.Config.EsfCardAssignTimeout) >= DateTime.Now) {
          Logger.General().Info(ip, "Printer has active Card assign processes for card " + device.CardAssignId);
        } else {
          device.CardAssignId = null;
          Logger.General().Info(ip, "Card Assign Process Timed Out. Card Assign Process stopped");
          cardAssignProcess = false;
        }
      }

      // authentication
      try {
        quaravan.Core.DB.IUser user = null;

        // Credential types are "id", which needs both values, "pin" and "card", which need
        // credentials1, and "guest", which needs none. Any other combination leaves user null.
        if (type.Equals("id") && !string.IsNullOrEmpty(credentials1) && !string.IsNullOrEmpty(credentials2)) {
          user = new quaravan.Core.Auth.Authentication().AuthenticateByNameAndPass(credentials1, credentials2, false);

        } else if (type.Equals("pin") && !string.IsNullOrEmpty(credentials1)) {
          user = new quaravan.Core.Auth.Authentication().AuthenticateByPin(credentials1);

        } else if (type.Equals("card") && !string.IsNullOrEmpty(credentials1)) {
          // While an assign process is pending, presenting a card cancels the process instead of
          // logging in. The device receives "card_assign_failed" and a localized message.
          if (!cardAssignProcess) {
            // Before authentication, the raw card number is converted with the device's card
            // profile when one is configured and found, or with the default preparation otherwise.
            // The log shows the converted number.
            ICardProfile cardProfile = quaravan.Core.DB.DataBase.CardProfileFactory.FindByOID(device.CardProfileID);
            if (device.CardProfileID != null && cardProfile != null) {
              credentials1 = cardProfile.PrepareCardID(device.UniqueIdentifier, credentials1);
              Logger.General().Info(device.UniqueIdentifier, "Changed CardNumber to '{0}' with cardProfile '{1}'", credentials1, cardProfile.Name);
            }
            else {
              credentials1 = quaravan.Core.DB.DataBase.CardProfileFactory.PrepareDefaultCardID(device.UniqueIdentifier, credentials1);
            }
            user = new quaravan.Core.Auth.Authentication().AuthenticateByCard(credentials1);

          } else {
            Logger.General().Info(ip, "User tried to assign card with card. Will stop card assign process.");
            device.CardAssignId = null;
            esfUser.Authenticated = false;
            esfUser.Reason = "card_assign_failed";
            esfUser.Args = Text.GetText("esf.info.card_assign.cancelled");
            return esfUser;
          }

        } else if (type.Equals("guest")) {
          // A guest login uses the guest user configured on the device and authenticates by name
          // alone. If that user is missing, the device receives a localized message under
          // "reserved_long_toast_message".
          IUser guestUser = DataBase.UserFactory.FindByOID(device.EsfOrNull.GuestUser);
          if (guestUser != null) {
            user = new quaravan.Core.Auth.Authentication().AuthenticateByName(guestUser.Name, false);
          } else {
            EventLogger.Error("event.esf.guest.not.found", ip);
            Logger.General().Error(ip, "Guest user not found or is not specified");
            esfUser.Authenticated = false;
            esfUser.Reason = "reserved_long_toast_message";
            esfUser.Args = Text.GetText("esf.info.guest.not_found");
            return esfUser;
          }
        }

        // A successful login while an assign process is pending binds the pending card id to the
        // user. If configured, all of the user's earlier cards are removed first. The process is
        // then cleared, and the Reason "card_assign_success" travels with the successful login.
        if (user != null && cardAssignProcess) {
          if (App.Config.CardAssignOverwritesOldCardIds) {
            user.RemoveAllCard();
          }
          user.AddCardNumber(device.CardAssignId);
          new Authentication().UpdateCardIdThread(device.UniqueIdentifier, user, device.CardAssignId, false);
          Logger.General().Info(ip, "Assigened card number: " + device.CardAssignId + " for  user " + user.Fullname);
          EventLogger.Info("event.card_assigned.lexmark", user.Name, ip, device.CardAssignId);
          device.CardAssignId = null;
          esfUser.Reason = "card_assign_success";
        }

        // The balance gate applies to Balance and QuotaAndBalance users. If the balance is too low
        // to log in, the outcome depends on budget reserved on other devices and on whether
        // scanning is free.
        if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
          if (!new quaravan.Core.Util.Checker.BalanceChecker().HasUserEnoughBalanceToLogin(user, device)) {
            List<quaravan.Core.DB.IDevice> reservedDevices = quaravan.Core.DB.DataBase.EbxSessionFactory.GetDevicesWithReservedBudgetInternal(user);
            string reservedDevicesStr = string.Empty;
            // At most six devices are listed, at indexes 0 to 5. On index 6 ", ..." is appended
            // and the loop stops. For example, eight devices give "d0, d1, d2, d3, d4, d5, ...".
            // Each entry gets its description in parentheses when one is set.
            for (int i = 0; i < reservedDevices.Count; i++) {
              if (i > 5) {
                reservedDevicesStr += ", ...";
                break;
              }
              if (i > 0) {
                reservedDevicesStr += ", ";
              }
              reservedDevicesStr += reservedDevices[i].UniqueIdentifier;
              if (!string.IsNullOrEmpty(reservedDevices[i].Description)) {
                reservedDevicesStr += " (" + reservedDevices[i].Description + ")";
              }
            }

            string message = string.Empty;
            // When the balance is held by sessions on other devices, the login is refused as
            // "balance_reserved". The message lists the balance amount and those devices.
            if (!string.IsNullOrEmpty(reservedDevicesStr)) {
              message += String.Format(Text.GetText("esf.info.reserved_balance", lang), new CurrencyBuilder().Create(user.Balance.Value, true), reservedDevicesStr);
              esfUser.Authenticated = false;
              esfUser.Reason = "balance_reserved";
              esfUser.Args = message;
              return esfUser;
            }

            message += Text.GetText("esf.info.no_balance", lang);

            quaravan.Core.Util.PriceCalculator.Prices prices = new quaravan.Core.Util.PriceCalculator().GetPrices(user, device);
            // If both scan prices are zero, the login still succeeds with an informational
            // message, so free scanning stays available. Otherwise the login is refused as
            // "no_balance".
            if(prices.ScanBlack == 0 && prices.ScanColor == 0) {
              message += Text.GetText("esf.info.no_balance.functions_available", lang);
              esfUser.Reason = "balance_reserved";
              esfUser.Args = message;
            } else {
              esfUser.Authenticated = false;
              esfUser.Reason = "no_balance";
              esfUser.Args = message;
              return esfUser;
            }
          }
        }

        // From here on the login has succeeded, and the payload is filled from the user, the
        // device and the configuration.
        esfUser.Username = user.Name;
        esfUser.Authenticated = true;
        esfUser.EmailAddress = GetUserEmail(user);
        // A sender address set on the device overrides the user's own address.
        esfUser.SenderEmail = string.IsNullOrEmpty(device.SenderEmail) ? esfUser.EmailAddress : device.SenderEmail;

        esfUser.LicenseType = App.Installation.LicenseMode.ToString();

        // ProVersion is true for a pro installation or when the running product's name equals the
        // literal in the condition.
        if (App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
          esfUser.ProVersion = true;
        } else {
          esfUser.ProVersion = false;
        }

        // Balance and quota use are reported only on a pro installation, whatever the user's
        // accounting type.
        esfUser.UseBalance = (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) && App.Installation.ProVersion;
        esfUser.UseQuota = (user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.QuotaAndBalance) && App.Installation.ProVersion;

        // send project information
        esfUser.LastProject = quaravan.Core.DB.DataBase.ProjectFactory.FindByName(user.ProjectSettings.LastProject, true) != null ? user.ProjectSettings.LastProject : "";
        esfUser.LastSubproject = user.ProjectSettings.LastSubproject;
        esfUser.HomeDirectory = user.HomeDirectory ?? string.Empty;
        if (!string.IsNullOrEmpty(App.Config.CustomHomeDir)) {
          esfUser.HomeDirectory = App.Config.CustomHomeDir.Replace("::username", user.Name);
        }
        esfUser.ProjectsEnabled = user.ProjectSettings.Use && App.Installation.ProVersion;
        esfUser.ProjectsMandatory = user.ProjectSettings.Required;
        esfUser.SkipEmptyProjectList = user.ProjectSettings.SkipIfNone;
        esfUser.ManualEntryProjectEnabled = user.ProjectSettings.Manual;
        // ShowProjectList is computed only when empty lists may be skipped. It is true when the
        // first page of up to 30 projects for this user is not empty.
        if (esfUser.SkipEmptyProjectList) {
          bool showProjectList = quaravan.Core.DB.DataBase.ProjectFactory.GetAllForMobileService(string.Empty, esfUser.Username, 0, 30).Count > 0;
          esfUser.ShowProjectList = showProjectList;
        }
        // Add Uploading Information to payload
        esfUser.UploadingEnabled = App.Config.UserportalAllowUpload;

        // Add Currency Information to payload
        if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {

          // Currency formatting is sent only to balance users, so the device can display amounts
          // the same way the server does.
          LexmarkUserInfo.CurrencyFormatJson currency = new LexmarkUserInfo.CurrencyFormatJson();
          currency.Symbol = App.Config.CurrencySymbol;
          currency.DecimalSeperator = App.Config.CurrencyDecimalSymbol;
          currency.DigitsAfterDecimal = App.Config.CurrencyDigitsAfterDecimal;
          currency.NegativePattern = CurrencyBuilder.GetNegativePattern(App.Config.CurrencyFormatUsage);
          currency.PositivePattern = CurrencyBuilder.GetPositivePattern(App.Config.CurrencyFormatUsage);

          esfUser.Currency = currency;
        }       

        List<SecurityGroup> securityGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);

        // Permission flags for each function on this device are evaluated once here and reused for
        // quick print below.
        esfUser.ReleaseDevice = CreateLexmarkReleaseDevice(user, device, securityGroups);

        esfUser.WorkflowDeleteOnLogout = user.Ewb.WorkflowDeleteOnLogout;
        esfUser.WorkflowCancelRunning = user.Ewb.WorkflowCancelRunning;
        esfUser.WorkflowDeleteOnError = user.Ewb.WorkflowDeleteOnError;
        esfUser.WorkflowErrorTimeout = user.Ewb.WorkflowErrorTimeout;
        esfUser.SkipEmptyJobList = device.EsfOrNull.SkipEmptyJoblist;
        
        // A successful login resets the failed-attempt counter that drives the device lock in the
        // catch block below.
        device.LastLogin = DateTime.Now;
        device.LastLoginAttemptAt = DateTime.Now;
        device.FailedAttemptsCount = 0;

        Logger.General().Info(ip, "Login successful " + esfUser.Username);
        EventLogger.Info("event.user.login.lexmark", user.Name, device.UniqueIdentifier);

        // The session for this device and user is created or reused and marked as logged in with
        // the user's last project and subproject.
        quaravan.Core.DB.IEbxSession session = quaravan.Core.DB.DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
        session.Login(user.ProjectSettings.LastProject, user.ProjectSettings.LastSubproject);
        if (App.Installation.ProVersion && user.AccountingType == UserAccType.Balance) {
          int reservedBudgetInternal = quaravan.Core.DB.DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
          int balanceOverhead = App.Config.BalanceOverhead;
          // The budget this session may spend is the balance value minus the limit, minus budget
          // reserved elsewhere, plus this session's current budget, minus the configured overhead,
          // floored at 0. For example, 1000 - 0 - 300 + 100 - 50 = 750.
          int internallyBudget = user.Balance.Value - user.Balance.Limit - reservedBudgetInternal + session.BudgetInternal - balanceOverhead;
          if (internallyBudget < 0) {
            internallyBudget = 0;
          }
          session.BudgetInternal = internallyBudget;

        } else if (App.Installation.ProVersion && user.AccountingType == UserAccType.QuotaAndBalance) {
          // A QuotaAndBalance user gets a balance budget only when the total quota check fails.
          // Otherwise the session budget is left as it was.
          if(new quaravan.Core.Util.Checker.QuotaChecker().HasUserEnoughQuota(user, device, QuotaTypes.Total) != Core.Util.Checker.QuotaChecker.QuotaCheckerResult.OK) {
            int reservedBudgetInternal = quaravan.Core.DB.DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
            int balanceOverhead = App.Config.BalanceOverhead;
            int internallyBudget = user.Balance.Value - user.Balance.Limit - reservedBudgetInternal + session.BudgetInternal - balanceOverhead;
            if (internallyBudget < 0) {
              internallyBudget = 0;
            }
            session.BudgetInternal = internallyBudget;
          }
        } else {
          Logger.General().Info(device.UniqueIdentifier, "disable balance for user '{0}@{1}'", user.Name, App.Config.LdapName);
        }

        // When quick print applies, cloud mode returns release URLs and puts their count in Args.
        // Otherwise the text of QuickPrint's result becomes Args.
        if (quaravan.Core.Util.Checker.PrintSettingsChecker.CheckQuickPrint(user, device)) {
          if (App.Config.CloudMode) {
            esfUser.QuickPrintUrls = new LexmarkReleaseHandler().QuickPrintCloud(device, user, esfUser.ReleaseDevice);
            esfUser.Args = esfUser.QuickPrintUrls.Count.ToString();
          } else {
            esfUser.Args = new LexmarkReleaseHandler().QuickPrint(device, user, esfUser.ReleaseDevice).ToString();
          }
        }

      } catch (quaravan.Core.Auth.AuthException ex) {
        // An unknown card starts an assign process only if the device allows card assignment and
        // none is running. The card id and start time are stored, and the id is shown to the user
        // only if the device is configured to show it. A later successful login within the timeout
        // binds the card.
        if (ex == quaravan.Core.Auth.AuthException.CardNotFound && !cardAssignProcess && device.CardAssign) {
          Logger.General().Info(ip, "Card Assign Process Started  for card " + credentials1);
          esfUser.Authenticated = false;
          esfUser.Reason = "card_assign";
          esfUser.Args = device.CardAssignShowCardId ? credentials1 : string.Empty;
          device.CardAssignId = credentials1;
          device.CardAssignProcessStartedAt = DateTime.Now;
          return esfUser;
        }

        // Every other authentication failure is reported as "user_not_found", and any pending
        // assign process is cleared.
        Logger.General().Error(ip, "Login failed for user: '" + MaskCredentials(type, credentials1) + "', Exception: " + ex.Message);
        esfUser.Authenticated = false;
        esfUser.Reason = "user_not_found";
        device.CardAssignId = null;
        Logger.General().Info(device.UniqueIdentifier, "Wrong credentials, will remove this card assign process ");

        // Only real credential failures count toward the lock. Internal errors and unknown cards
        // do not.
        if (!ex.Equals(quaravan.Core.Auth.AuthException.InternalError) && !ex.Equals(quaravan.Core.Auth.AuthException.CardNotFound)) {
          // count wrong login attempts per device only, if there is no internal error only if user was not found
          device.LastLoginAttemptAt = DateTime.Now;
          device.FailedAttemptsCount++;
          // A WrongAuthMaxTries of 0 turns the lock off. For example, with a limit of 3, the third
          // counted failure returns "device_locked" with the lock time in minutes as Args. The
          // counter resets on a successful login or on an "unlock" user event.
          if (App.Config.WrongAuthMaxTries > 0
              && device.FailedAttemptsCount >= App.Config.WrongAuthMaxTries
              && device.LastLoginAttemptAt != DateTime.MinValue) {

            if (DateTime.Now < device.LastLoginAttemptAt.AddMinutes(App.Config.WrongAuthMaxTime)) {
              if (type == "pin") {
                // The PIN is masked in the lock event, while user-id logins are logged with
                // credentials1 unchanged.
                EventLogger.Warning("event.auth.pin.device_locked", device.UniqueIdentifier, MaskCredentials(type, credentials1), App.Config.WrongAuthMaxTime.ToString()??"");
              } else {
                EventLogger.Warning("event.auth.userpass.device_locked", device.UniqueIdentifier, credentials1, App.Config.WrongAuthMaxTime.ToString());
              }

              Logger.General().Error(ip, "Login failed for user: '" + MaskCredentials(type, credentials1) + ", Maximal count of attempts was reached, Device was blocked for a " + App.Config.WrongAuthMaxTime + " minutes.");
              esfUser.Authenticated = false;
              esfUser.Reason = "device_locked";
              esfUser.Args = App.Config.WrongAuthMaxTime.ToString();
              return esfUser;
            }
          }
        }
      } catch (Exception ex) {
        // Any other exception, including one from a null user or a failing lookup, is reported to
        // the device as "connection_error".
        Logger.General().Error(ip, "Error " + ex);
        esfUser.Authenticated = false;
        esfUser.Reason = "connection_error";
      }

      // Paths that return early skip this counter. Logins that end in a catch block without
      // returning, and successful logins, are counted.
      if (quaravan.Core.App.Config.ServerAnalyserIsActive) {
        quaravan.ToolBox.Misc.ServerAnalyser.GetInstance().EsfLogins++;
      }

      return esfUser;
    }

    public LexmarkString ReleaseJobs(string username, string projectId, string subprojectName, List<LexmarkReleaseJob> jobsToRelease, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      LexmarkString responseString = new LexmarkString();

      string ip = GetClientIp();
      quaravan.Core.DB.IDevice device = null;

      if (App.Config.CloudMode) {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        ip = serialNr;
      } else {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      try {
        // With a username and a device identity present, the release handler's response is
        // returned directly. A device that was not found is passed on as null.
        if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(ip)) {
          return new LexmarkReleaseHandler().ReleaseJobs(username, device, projectId, subprojectName, jobsToRelease);
        } else {
          // A missing username or identity is reported as UserNotFound, and nothing is released.
          responseString.ResponseString = "Error";
          responseString.ErrorCode = (int)LexmarkReleaseErrorType.UserNotFound;
          responseString.ErrorInfo = "User or Device not found";
        }
      } catch (Exception e) {
        Logger.General().Error(ip, e);
        responseString.ResponseString = "Error";
        responseString.ErrorCode = (int)LexmarkReleaseErrorType.System;
        responseString.ErrorInfo = e.Message;
      }

      return responseString;
    }
    #region utils

    /// <summary>
    /// This is also used inside requests, so it repeats the tenant preamble before checking. It
    /// returns true only when both the permission and every relevant quota allow the function.
    /// </summary>
    private bool HasPermissionAndQuota(IUser user, IDevice device, List<SecurityGroup> userSecurityGroups, EsfPermission permission) {
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      EbxRightStatus status = EbxRightStatus.OK;
      // A missing license denies at once. Each other denial result only sets a status and logs the
      // reason. A grant moves on to the quota checks.
      PermissionCheckerResult result = DataBase.PermissionFactory.CheckUserEsfPermission(user, userSecurityGroups, device, permission);

      if (result == PermissionCheckerResult.NoLicense) {
        Logger.General().Error(device.UniqueIdentifier, " this device is not licensed");
        return false;
      }

      if (result == PermissionCheckerResult.NoUserPerm) {
        Logger.General().Info(device.UniqueIdentifier, string.Format(" user '{0}' has no '{1}' permisson on this device", user.Name, permission.ToString()));
        status = EbxRightStatus.NoPermUser;

      } else if (result == PermissionCheckerResult.NoDepartmentPerm) {
        Logger.General().Info(device.UniqueIdentifier, string.Format(" department '{0}' has no '{1}' permisson on this device", user.DepartmentName, permission.ToString()));
        status = EbxRightStatus.NoPermDepartment;

      } else if (result == PermissionCheckerResult.NoGroupPerm) {
        Logger.General().Info(device.UniqueIdentifier, string.Format(" security group of user '{0}' has no '{1}' permisson on this device", user.Name, permission.ToString()));
        status = EbxRightStatus.NoPermGroup;

      } else if (result == PermissionCheckerResult.NoGroupEntraIdPerm) {
        Logger.General().Info(device.UniqueIdentifier, string.Format(" security group of user '{0}' has no '{1}' permisson on this device", user.Name, permission.ToString()));
        status = EbxRightStatus.NoPermGroupEntraId;

      } else if (result == PermissionCheckerResult.NoDevicePerm) {
        Logger.General().Info(device.UniqueIdentifier, string.Format(" no '{0}' permisson for this device", permission.ToString()));
        status = EbxRightStatus.NoPermDevice;

      } else {
        // check quotas
        QuotaChecker quotaChecker = new QuotaChecker();
        // The total quota is checked first. Only when it is OK is the category quota for the
        // permission checked.
        QuotaChecker.QuotaCheckerResult checkerResult = quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Total);

        if (checkerResult == QuotaChecker.QuotaCheckerResult.OK) {
          // custom quotas

          switch (permission) {
            // Each permission maps to one quota category, and color print is checked against Color
            // rather than Print. Permissions not listed, such as HeldJobs, pass once the total
            // quota is OK.
            case EsfPermission.PrintJob:
            case EsfPermission.UsbPrint:
              status = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Print));
              break;
            case EsfPermission.CopyJob:
            case EsfPermission.ColorCopy:
              status = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Copy));
              break;
            case EsfPermission.FaxTransmission:
            case EsfPermission.FaxReceivedPrint:
              status = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Fax));
              break;
            case EsfPermission.UsbScan:
            case EsfPermission.Email:
            case EsfPermission.Ftp:
              status = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Scan));
              break;
            case EsfPermission.UsbColorPrint:
            case EsfPermission.ColorPrint:
              status = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Color));
              break;
            default:
              status = EbxRightStatus.OK;
              break;
          }

        } else {
          status = MatchQuotaCheckerResult(checkerResult);
        }

      }

      // For example, a user with print permission and an OK total quota but a Print result of
      // NoUserQuota ends with NoQuotaUser, so this returns false.
      return status == EbxRightStatus.OK;
    }

    /// <summary>
    /// The three quota failure results map to their status values. Every other result, including
    /// OK, maps to OK.
    /// </summary>
    private EbxRightStatus MatchQuotaCheckerResult(quaravan.Core.Util.Checker.QuotaChecker.QuotaCheckerResult result) {
      switch (result) {
        case quaravan.Core.Util.Checker.QuotaChecker.QuotaCheckerResult.NoUserQuota: {
          return EbxRightStatus.NoQuotaUser;
        }
        case quaravan.Core.Util.Checker.QuotaChecker.QuotaCheckerResult.NoDepartmentQuota: {
          return EbxRightStatus.NoQuotaDepartment;
        }
        case quaravan.Core.Util.Checker.QuotaChecker.QuotaCheckerResult.NoDeviceQuota: {
          return EbxRightStatus.NoQuotaDevice;
        }
        default: {
          return EbxRightStatus.OK;
        }
      }
    }

    private LexmarkReleaseDevice CreateLexmarkReleaseDevice(IUser user, IDevice device, List<SecurityGroup> securityGroups) {
      // Without a device no release settings are built, and the payload's ReleaseDevice stays
      // null.
      if (device == null) {
        return null;
      }

      // Each function flag combines permission and quota through HasPermissionAndQuota. HeldJobs
      // uses only the permission check, so quota never hides held jobs.
      LexmarkReleaseDevice releaseDevice = new LexmarkReleaseDevice() {
        DeviceId = device.Oid.ToString(),
        Name = device.Description,
        PrintPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.PrintJob),
        PrintColorPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.ColorPrint),
        CopyPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.CopyJob),
        CopyColorPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.ColorCopy),
        FaxPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.FaxTransmission),
        FaxPrintPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.FaxReceivedPrint),
        UsbPrintPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.UsbPrint),
        UsbColorPrintPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.UsbColorPrint),
        UsbScanPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.UsbScan),
        FtpPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.Ftp),
        EmailPermission = HasPermissionAndQuota(user, device, securityGroups, EsfPermission.Email),
        HeldJobsPermission = quaravan.Core.DB.DataBase.PermissionFactory.HasUserEsfPermission(user, device, securityGroups, EsfPermission.HeldJobs),
        ForceDuplex = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckForceDuplex(user, device)
      };

      // Mono is forced when the print settings demand it or the user lacks the ColorPrint
      // permission. This check ignores quota, unlike PrintColorPermission above.
      bool lacksColorPermission = !quaravan.Core.DB.DataBase.PermissionFactory.HasUserEsfPermission(user, device, securityGroups, EsfPermission.ColorPrint);
      releaseDevice.ForceMono = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckForceMono(user, device) | lacksColorPermission;

      releaseDevice.KeepJobsAfterPrintingDefault = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device);
      releaseDevice.KeepJobsAfterPrintingUserEditable = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckKeepJobsAfterPrintingUserEditable(user, device);
      releaseDevice.ShowPrintAndKeepButton = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckShowPrintAndKeepButton(user, device);
      releaseDevice.DefaultMono = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckDefaultMono(user, device);

      // Only the DuplexBook and Simplex modes set a default flag. Any other mode leaves both flags
      // false.
      var duplexMode = quaravan.Core.Util.Checker.PrintSettingsChecker.CheckDefaultDuplexMode(user, device);
      releaseDevice.DefaultDuplex = duplexMode == EbxDuplexMode.DuplexBook;
      releaseDevice.DefaultSimplex = duplexMode == EbxDuplexMode.Simplex;

      return releaseDevice;
    }

    /// <summary>
    /// Returns the IP address of the client requesting service.
    /// </summary>
    private string GetClientIp() {
      // The address comes from the WCF remote endpoint property of the current call, so this works
      // only while an operation is running. In cloud mode callers replace it with the serial
      // number.
      return ((RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address;
    }

    private static string GetUserEmail(IUser user) {
      string result = string.Empty;
    

      // The first stored address wins, and any further addresses are ignored.
      if (user.EmailAddresses != null && user.EmailAddresses.Count > 0) {
        result = user.EmailAddresses[0];
      }
      
      if (string.IsNullOrEmpty(result)) {
        if (string.IsNullOrEmpty(quaravan.Core.App.Config.EmailDomain)) {
          Logger.General().Error(null, "No E-Mail Address found for user " + user.Name + " and Config.EmailDomain is " + App.Config.EmailDomain);
        }
        else if (App.Config.EmailDomain.StartsWith("@")) {
          result = user.Name + App.Config.EmailDomain;
        } else {
          result = user.Name + "@" + App.Config.EmailDomain;
        }
      }
      return result;
    }

    /// <summary>
    /// Hides a PIN so it does not appear in logs.
    /// </summary>
    private static string MaskCredentials(string type, string credentials) {
      // Only PINs are masked. User ids and card numbers are returned unchanged.
      return type == "pin" ? "****" : credentials;
    }


    #endregion

    /// <summary>
    /// Description: The device throws a copy or print event at the server.
    /// Server determines account(s) to charge for this event.
    /// Parameters:  jobStats has all relevant information about job that the device wishes
    /// to report to server (username, jobId, jobsize, color, etc.).
    /// Returns: the balance or quota of the user to update client display. 
    /// </summary>
    public LexmarkJobsJson OperationLog(LexmarkJobStats jobStats, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // This is the same response type as GetJobs, filled here with the user's updated balance or
      // quota after the job is charged.
      LexmarkJobsJson result = new LexmarkJobsJson();

      // The job type string from the device is parsed into EsfJobType, and that value chooses both
      // the charged user and the accounting call.
      EsfJobType esfJobType = EnumUtil.Parse<EsfJobType>(jobStats.esfJobType);

      string ip = GetClientIp();
      quaravan.Core.DB.IDevice device = null;

      if (App.Config.CloudMode) {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        ip = serialNr;
      } else {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      quaravan.Core.DB.IUser user = null;
      // A received fax is charged to the configured fax accounting user. Any lookup exception is
      // swallowed, which leaves user null and ends in the "NotJobOwner" reply.
      if (esfJobType == EsfJobType.FaxReceive) {
        try {        
          user = quaravan.Core.DB.DataBase.UserFactory.FindByOID(App.Config.AccountingUserFaxReceived);
        } catch (Exception) {}
      } else {
        user = quaravan.Core.DB.DataBase.UserFactory.FindByNameOrAliasOrUpn(jobStats.userName, true);
      }

      
      if (device != null && user != null) {
        quaravan.Core.Util.Accounting acc = new quaravan.Core.Util.Accounting(user);
        quaravan.Core.Util.PriceCalculator.Prices userPrices = new quaravan.Core.Util.PriceCalculator().GetPrices(user, device);

        LexmarkJobStatsConverter converter = new LexmarkJobStatsConverter(user, device);

        try {
          // This updates the user's last project and subproject from the report. A
          // ProjectMissingException is only logged, and the job is still charged.
          TryGetProjectAndSubproject(user, jobStats.project, jobStats.subProject);
        } catch (ProjectMissingException e) {
          Logger.General().Error(ip, e);
        }

        switch (esfJobType) {
          // print and staple
          case EsfJobType.Print:
          // Print and held-job reports are converted with the user's prices and recorded by
          // Accounting.
          case EsfJobType.HeldJob:
            Logger.General().Info(ip, "Create PrintJob Record Data and account");
            RecordData printRecordData = converter.CreateDataFromPrintOperationLog(jobStats, userPrices);
            acc.RecordPrint(printRecordData, device, true);

            // With a single-print workflow option enabled, each finished print is followed by the
            // next queued job. A balance user whose balance has reached 0 or less instead has the
            // queue reset with the reason "NotEnoughBalance".
            if (acc.User.Ewb.WorkflowDeleteOnLogout || acc.User.Ewb.WorkflowDeleteOnError) {
              bool singleprintStop = false;
              if (acc.User.AccountingType == UserAccType.Balance || acc.User.AccountingType == UserAccType.QuotaAndBalance) {
                int currentBalance = new quaravan.Core.Util.Checker.BalanceChecker().GetBalanceEsf(acc.User, device);
                if (currentBalance <= 0) {
                  Logger.General().Info(device.UniqueIdentifier, "ResetEwbSinglePrint for user " + acc.User.Name
                                        + " because balance=" + currentBalance);
                  quaravan.Core.DB.DataBase.JobFactory.ResetEwbSinglePrint(device, acc.User, "NotEnoughBalance");
                  singleprintStop = true;
                }
              }
              
              if (!singleprintStop) {
                quaravan.Core.DB.IJob nextJob = quaravan.Core.DB.DataBase.JobFactory.GetNextForEwbSinglePrint(device, acc.User);
                if (nextJob != null) {
                  // The next job is released through the embedded release path, and its URLs are
                  // returned to the device. Release errors come back as HTML and are only logged.
                  var release = new quaravan.Core.Util.Printing(device, acc.User).ReleaseJobsEmbedded(new List<IJob>() { nextJob }, out string errorHtml);
                  List<string> urls = release.Urls;
                  if (!string.IsNullOrEmpty(errorHtml)) {
                    Logger.General().Error(ip, errorHtml);
                  }
                  result.PrintUrls = urls;
                }

                var jobs = quaravan.Core.DB.DataBase.JobFactory.GetEwbSinglePrintJobs(device, user);
                // One remaining job picks the singular text and more than one the plural, both
                // formatted with the count. With none left, no message is sent.
                if (jobs.Count == 1) {
                  result.SinglePrintMessage = String.Format(Text.GetTextEwb("ewb.print.single_print.job", lang), jobs.Count);
                }
                else if (jobs.Count > 1) {
                  result.SinglePrintMessage = String.Format(Text.GetTextEwb("ewb.print.single_print.jobs", lang), jobs.Count);
                }
              }
            }

            break;

          // copy or copy and staple
          case EsfJobType.Copy:
            Logger.General().Info(ip, "Create CopyJob Record Data and account");
            RecordData copyRecordData = converter.CreateDataFromCopyOperationLog(jobStats, userPrices);
            acc.RecordCopy(copyRecordData, device, true);
            break;

          // scan or scan and staple
          case EsfJobType.ScanToPc:
          case EsfJobType.Email:
          case EsfJobType.ScanToEsf:
          case EsfJobType.Ftp:
            Logger.General().Info(ip, "Create ScanToEsf Record Data and account");
            RecordData scanRecordData = converter.CreateDataFromScanOperationLog(jobStats, userPrices);
            acc.RecordScan(scanRecordData, device, true);
            break;

          // fax send 
          case EsfJobType.FaxSend:
            Logger.General().Info(ip, "Create FaxToEsf Record Data and account");
            RecordData faxSendRecordData = converter.CreateDataFromFaxOperationLog(jobStats);
            acc.RecordFaxSent(faxSendRecordData, device, true);
            break;

          // fax received
          case EsfJobType.FaxReceive:
            Logger.General().Info(ip, "Received Fax");
            // A received fax is only passed to the converter, and no Accounting call is made here.
            converter.CreateDataFromFaxReceivedOperationLog(jobStats);
            break;
        }

        // The response mirrors GetJobs: balance for Balance users, the full quota for Quota users,
        // and for QuotaAndBalance users the balance plus a quota that carries only Total. No
        // prices or limit are sent here.
        IQuota esfQuota = new quaravan.Core.Util.Checker.QuotaChecker().GetEsfQuota(user, device);
        LexmarkQuota webQuota = new LexmarkQuota();

        webQuota.Total = esfQuota.Total;
        webQuota.Print = esfQuota.Print;
        webQuota.Color = esfQuota.Color;
        webQuota.Scan = esfQuota.Scan;
        webQuota.Copy = esfQuota.Copy;
        webQuota.Fax = esfQuota.Fax;

        result.UserName = user.Name;
        if(user.AccountingType == UserAccType.Balance) {
          result.Balance = new quaravan.Core.Util.Checker.BalanceChecker().GetBalanceEsf(user, device);

        } else if (user.AccountingType == UserAccType.Quota) {
          result.Quota = webQuota;

        } else if (user.AccountingType == UserAccType.QuotaAndBalance) {
          LexmarkQuota newQuota = new LexmarkQuota();
          newQuota.Total = esfQuota.Total;

          result.Balance = new quaravan.Core.Util.Checker.BalanceChecker().GetBalanceEsf(user, device);
          result.Quota = newQuota;
        }
      } else {
        // An unknown device or user is answered with the marker name "NotJobOwner", and nothing is
        // charged.
        result.UserName = "NotJobOwner";
        Logger.General().Error(ip, "No such user or device found for this JobType " + esfJobType.ToString());
      }

      return result;
    }

    public LexmarkString UserEvent(string type, string arg, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      LexmarkString result = new LexmarkString();

      string ip = GetClientIp();
      quaravan.Core.DB.IDevice device = null;

      if (App.Config.CloudMode) {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
        ip = serialNr;
      } else {
        device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
      }

      // For an unknown device the result stays empty. For a known device the type is echoed back,
      // even when it matches no case.
      if (device != null) {
        switch (type) {
          case "logout":
          case "error":
            // Logout and error events act only on Esf devices with a user that can be found.
            // Otherwise they change nothing.
            if (device == null || device.Type != DeviceType.Esf) {
              break;
            }
            IUser user = quaravan.Core.DB.DataBase.UserFactory.FindByNameOrAliasOrUpn(arg, true);
            if (user == null) {
              break;
            }

            // With the delete-on-logout option set, both logout and error events reset the user's
            // single-print queue on this device.
            if (user.Ewb.WorkflowDeleteOnLogout) {
              quaravan.Core.DB.DataBase.JobFactory.ResetEwbSinglePrint(device, user, "WorkflowDeleteOnLogout");
            }

            if (type == "logout") {
              if (user.AccountingType == UserAccType.Balance) {
                // On logout, a Balance user's session budget on this device is set to 0, so it no
                // longer counts as reserved.
                quaravan.Core.DB.DataBase.EbxSessionFactory.GetOrCreateSession(device, user).BudgetInternal = 0;
                Logger.General().Info(ip, "Reset balance for user '{0}' after logout", user.Name);
              }
            }
            break;
          case "unlock":
            // Unlock resets the failed-attempt counter, which lifts the lock that GetUser applies.
            device.FailedAttemptsCount = 0;
            break;
          case "home":
            // if user presses home btn, remove potential card assign process 
            Logger.General().Info(ip, "Home Button pressed. Will remove card assign proccess on this device if it exists " + string.IsNullOrEmpty(device.CardAssignId));
            device.CardAssignId = null;
            break;
        }

        result.ResponseString = type;
      }
      return result;
    }

    public LexmarkString DeviceStatus(string statusMessage, int alertType, string subsystem, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      LexmarkString result = new LexmarkString();

      // The IP lookup always runs, and in cloud mode its result is replaced by the lookup by
      // serial number.
      quaravan.Core.DB.IDevice dataDevice = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(GetClientIp());

      if (App.Config.CloudMode) {
        dataDevice = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
      }

      if (dataDevice != null) {
        dataDevice.EsfDeviceStatusMessage = statusMessage;
        dataDevice.EsfDeviceSubsystem = subsystem;

        // alertType 1 maps to Error, 2 to Offline, and any other value to Ok.
        if (alertType == 1) {
          dataDevice.DeviceHealthStatus = ToolBox.Misc.DeviceStatus.Error;
        } else if (alertType == 2) {
          dataDevice.DeviceHealthStatus = ToolBox.Misc.DeviceStatus.Offline;
        } else {
          dataDevice.DeviceHealthStatus = ToolBox.Misc.DeviceStatus.Ok;
        }
      }

      // "Ok" is returned even when no device matched and nothing was stored.
      result.ResponseString = "Ok";

      return result;
    }

    public LexmarkString TonersStatus(int blackToner, int yellowToner, int cyanToner, int magentaToner, int imagingUnit, int maintenanceKit, string serialNr) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      LexmarkString result = new LexmarkString();

      // The device is resolved as in DeviceStatus. Toner values are stored exactly as sent, and
      // LastOnline is refreshed.
      quaravan.Core.DB.IDevice dataDevice = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(GetClientIp());

      if (App.Config.CloudMode) {
        dataDevice = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNr, DeviceType.Esf);
      }

      if (dataDevice != null) {
        dataDevice.TonerBlack = blackToner;
        dataDevice.TonerYellow = yellowToner;
        dataDevice.TonerCyan = cyanToner;
        dataDevice.TonerMagenta = magentaToner;
        dataDevice.TonerEsfImagingUnit = imagingUnit;
        dataDevice.TonerEsfMaintenanceKit = maintenanceKit;
        dataDevice.LastOnline = DateTime.Now;
      }
      // As in DeviceStatus, "Ok" is returned whether or not a device was updated.
      result.ResponseString = "Ok";

      return result;
    }

    public LexmarkDeviceSetting LoginDevice(string serialNumber, string appVersion, string localHostname, string localIpAddress, bool isColor) {
      //Check if Uid Header Information is set to Database
      if (quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost) {
        quaravan.ToolBox.Cloud.SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
      }

      // Only cloud mode registers devices. Outside it the reply is "false" with cloud mode
      // disabled.
      LexmarkDeviceSetting result = new LexmarkDeviceSetting();

      //Cloudmode Behaviour
      if (quaravan.Core.App.Config.CloudMode) {
        // A serial number that is not yet known creates a new Esf device with PIN-first and
        // anonymous printing enabled and a license set. Because the license is set just before,
        // every virtual queue is attached.
        quaravan.Core.DB.IDevice device = quaravan.Core.DB.DataBase.DeviceFactory.FindBySerialNumber(serialNumber, DeviceType.Esf);
        if (device == null) {
          quaravan.Core.DB.IDevice dataDevice = Core.DB.DataBase.DeviceFactory.Create(serialNumber, DeviceType.Esf);
          if (dataDevice != null) {
            dataDevice.CreateEsf();
            dataDevice.CardAssignPinFirst = true;
            dataDevice.AnonymPrintEnabled = true;
          }
          dataDevice.License = true;
          //Add All Queues to Device if it has a Lcense
          if (dataDevice.License) {
            dataDevice.AddQueues(quaravan.Core.DB.DataBase.QueueFactory.GetAllVirtualQueues());
          }

          dataDevice.AppVersion = appVersion;
          dataDevice.SerialNumber = serialNumber;
          // Hostname and local IP are stored only when they are non-empty, so an empty value never
          // overwrites a stored one.
          if (!string.IsNullOrEmpty(localHostname)) {
            dataDevice.LocalHostname = localHostname;
          }
          if (!string.IsNullOrEmpty(localIpAddress)) {
            dataDevice.LocalIpAddress = localIpAddress;
          }
          dataDevice.IsColor = isColor;

          Logger.General().Info(serialNumber, "Device sucessfully added: '{0}'", serialNumber);

          result.ResponseString = "Device sucessfully added: " + serialNumber;
          result.CloudModeEnabled = true;
          // The device settings and the supplies update interval are sent back so the device app
          // can configure its screens.
          result.AllowDirectPrint = dataDevice.AnonymPrintEnabled;
          result.UsePinFirst = dataDevice.CardAssignPinFirst;
          result.GuestLoginEnabled = dataDevice.EsfOrNull.GuestLoginEnabled;
          result.ShowGuestScreenFirst = dataDevice.EsfOrNull.ShowGuestScreenFirst;
          result.GuestButtonText = dataDevice.EsfOrNull.GuestButtonText;
          result.UpdateDeviceSuppliesIntervalMinutes = App.Config.EsfUpdateDeviceSuppliesIntervalMinutes;

        } else {
          // A serial number that is already known is logged as an error but still refreshes
          // version, hostname, IP and color, and returns the same settings as a new registration.
          Logger.General().Error(serialNumber, "Device with this serial number already exists: '{0}'", serialNumber);
          device.AppVersion = appVersion;
          if (!string.IsNullOrEmpty(localHostname)) {
            device.LocalHostname = localHostname;
          }
          if (!string.IsNullOrEmpty(localIpAddress)) {
            device.LocalIpAddress = localIpAddress;
          }
          device.IsColor = isColor;
          result.ResponseString = "Device with this serial number already exists: " + serialNumber;
          result.CloudModeEnabled = true;
          result.AllowDirectPrint = device.AnonymPrintEnabled;
          result.UsePinFirst = device.CardAssignPinFirst;
          result.GuestLoginEnabled = device.EsfOrNull.GuestLoginEnabled;
          result.ShowGuestScreenFirst = device.EsfOrNull.ShowGuestScreenFirst;
          result.GuestButtonText = device.EsfOrNull.GuestButtonText;
          result.UpdateDeviceSuppliesIntervalMinutes = App.Config.EsfUpdateDeviceSuppliesIntervalMinutes;
        }

      } else { //Normal Mode Behaviour

        result.ResponseString = "false";
        result.CloudModeEnabled = false;
      }

      return result;
    }

    /// <summary>
    /// Resolves the reported project and subproject into the user's last-used settings. Any
    /// ProjectMissingException from the two helpers propagates before the settings are written, so
    /// a rejected report leaves them unchanged.
    /// </summary>
    private void TryGetProjectAndSubproject(quaravan.Core.DB.IUser user, string projectId, string subprojectNameCandidate) {
      string projectName = string.Empty;
      string subprojectName = string.Empty;

      projectName = TryGetProject(user, projectId);

      // The raw project id is looked up as a name to validate the subproject. The subproject is
      // kept only when that project has subprojects.
      var project = quaravan.Core.DB.DataBase.ProjectFactory.FindByName(projectId, true);
      if (project != null) {
        var validSubprojectName = ValidateSubprojectName(project, subprojectNameCandidate);
        if (project.SubprojectCount() > 0) {
          subprojectName = validSubprojectName;
        }
      }

      // When projects are off for the user, TryGetProject returns null and LastProject becomes
      // null.
      user.ProjectSettings.LastProject = projectName;
      user.ProjectSettings.LastSubproject = subprojectName;
    }

    /// <summary>
    /// Projects off returns null. No id when one is required throws. A given id must name an
    /// existing project unless manual entry is allowed, and a missing one throws only if projects
    /// are required. Manual entry either creates the project or accepts the raw id.
    /// </summary>
    private string TryGetProject(quaravan.Core.DB.IUser user, string projectId) {
      if (!user.ProjectSettings.Use) {
        return null;
      }
      quaravan.Core.DB.IProject project = null;

      bool projectIdTransmitted = !string.IsNullOrEmpty(projectId);

      if (!projectIdTransmitted && user.ProjectSettings.Required) {
        throw new ProjectMissingException("No project id transmitted");
      }

      if (projectIdTransmitted) {
        if (!user.ProjectSettings.Manual) {
          // by default, type-in is disabled -> project must exist
          project = quaravan.Core.DB.DataBase.ProjectFactory.FindByName(projectId, true);
          // An unknown name that is not required falls through to the null return, so the stored
          // project is cleared.
          if (project == null && user.ProjectSettings.Required) {
            throw new ProjectMissingException("No project with id '" + projectId + "' found");
          }
        } else if (user.ProjectSettings.AddManual) {
          // dynamically add project
          project = quaravan.Core.DB.DataBase.ProjectFactory.Create(projectId, string.Empty, true);
        } else {
          return projectId;
        }
      } else if (!projectIdTransmitted && !user.ProjectSettings.Required) {
        // Without an id and without a requirement, the empty or null id itself is returned.
        return projectId;
      }
      return project != null ? project.Name : null;
    }

    /// <summary>
    /// A project without subprojects always yields "", whatever the candidate is. Otherwise the
    /// candidate must equal one subproject name exactly. For example, subprojects [A, B] with
    /// candidate "C" or "a" throw ProjectMissingException.
    /// </summary>
    private string ValidateSubprojectName(quaravan.Core.DB.IProject project, string subprojectNameCandidate) {
      long subprojectCount = project.SubprojectCount();
      string subprojectName = "";

      if (subprojectCount > 0 && string.IsNullOrEmpty(subprojectNameCandidate)) {
        throw new ProjectMissingException("no subprojects name provided");
      }

      if (subprojectCount > 0) {
        bool found = false;
        foreach (quaravan.Core.DB.ISubproject sp in project.Subprojects) {
          // The comparison uses ==, so it is exact and case-sensitive.
          if (sp.Name == subprojectNameCandidate) {
            found = true;
            break;
          }
        }
        if (!found) {
          throw new ProjectMissingException("invalid subprojects name '" + subprojectNameCandidate + "' provided");
        }
        subprojectName = subprojectNameCandidate;
      }

      return subprojectName;
    }
  }
}
