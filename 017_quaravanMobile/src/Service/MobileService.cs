using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using quaravan.Core.Misc;
using quaravan.Core.Auth;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.ToolBox.Common;
using quaravan.Core.DB;
using quaravan.Core;
using quaravan.Mobile.Service.Release;
using quaravan.Mobile.Misc;
using quaravan.Core.App;
using App = quaravan.Core.App;
using quaravan.Core.Util.Checker;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using Newtonsoft.Json;
using System.ServiceModel.Web;
using quaravan.Core.DB.PriceTable;

namespace quaravan.Mobile.Service
{
    /// <summary>
    /// Implements IMobileService and also owns the WCF host that exposes it, so the same type is
    /// both the hosted service type and the object that starts and stops hosting.
    /// </summary>
    internal class MobileService : IMobileService
    {
        /// <summary>
        /// Shared instance created on the first GetInstance call and returned on later calls; it is
        /// the object whose Start and Stop manage the listener.
        /// </summary>
        protected static MobileService server;

        /// <summary>
        /// The current host; null until Start succeeds, replaced by Start and by the fault handler,
        /// and closed or aborted by Stop.
        /// </summary>
        private ServiceHost listener;

        /// <summary>
        /// Type handed to CreateHost by Start; it is virtual so a derived class can host its own
        /// type at the same address.
        /// </summary>
        protected virtual Type ServiceType { get => typeof(MobileService); }

        /// <summary>
        /// Chooses both whether Start installs a certificate and which scheme the base URL gets;
        /// with the Http value returned here the certificate steps are skipped.
        /// </summary>
        protected virtual UriScheme Scheme { get => UriScheme.Http; }

        #region singleton

        /// <summary>
        /// Lazily creates the shared instance; the constructor is protected, so this is the way
        /// other code obtains the object.
        /// </summary>
        public static MobileService GetInstance()
        {
            if (server == null)
            {
                server = new MobileService();
            }

            return server;
        }

        /// <summary>
        /// Protected so outside code cannot construct a second service object, while derived
        /// classes can still call it.
        /// </summary>
        protected MobileService()
        {
        }

        #endregion singleton

        /// <summary>
        /// Builds and opens the host; safe to call again, because an existing listener is closed
        /// before the new one is created.
        /// </summary>
        public void Start()
        {
            try
            {
                var port = App.Config.MobileServicePort;
                Uri baseUrl = null;

                // Only the Https scheme needs a certificate bound to the port before the host
                // opens; over Http the port is used directly.
                if (this.Scheme.Equals(UriScheme.Https))
                {
                    var sslCertificate = new SslCertificate();
                    var certificate = sslCertificate.CreateCertificate();

                    // Removal runs before installation so the certificate created just above is
                    // the one left bound to this port.
                    sslCertificate.RemoveCertificate(port); // delete old binding and cert
                    sslCertificate.InstallCertificate(port, certificate);
                }

                baseUrl = new Uri($"{Scheme.ToString().ToLower()}://127.0.0.1:{port}/{nameof(MobileService)}");

                // Closing and dropping the previous host first lets Start act as a restart without
                // two hosts competing for the same port.
                if (listener != null)
                {
                    listener.Close();
                    listener = null;
                }

                listener = CreateHost(ServiceType, baseUrl);
                // The fault handler is attached before Open so a host that faults at any later
                // point is rebuilt automatically.
                listener.Faulted += new EventHandler(MobileServiceCrashedHandling);
                listener.Open();

                Log.Logger.System().Info("REGISTER service at '{0}'", baseUrl.ToString());
            }
            catch (Exception e)
            {
                // Startup failures are written both to the system log and the event log but not
                // rethrown, so the caller continues with no service listening.
                Log.Logger.System().Error("Error at DataManager startup (MobileService): " + e, new object[0]);
                EventLogger.Error("event.dm.startup.error", new[] { "MobileService " + e.Message });
            }
        }

        /// <summary>
        /// Hosts the service as JSON over HTTP(S) at the base address, with no configuration file:
        /// one web endpoint for IMobileService, large enough for document uploads.
        /// </summary>
        static ServiceHost CreateHost(Type serviceType, Uri baseUrl)
        {
            var host = new WebServiceHost(serviceType, baseUrl);
            // Security mode follows the URL: an https base address gets transport security,
            // anything else none.
            var https = baseUrl.Scheme == Uri.UriSchemeHttps;
            // The unlimited message size and streamed transfer let UploadFile receive a large
            // document as a Stream instead of a fully buffered message.
            var binding = new WebHttpBinding(https ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                TransferMode = TransferMode.Streamed
            };
            // An empty relative address places the endpoint at the base address itself, so
            // operation paths hang directly off /MobileService.
            host.AddServiceEndpoint(typeof(IMobileService), binding, "");
            return host;
        }

        /// <summary>
        /// Does nothing when Start never created a listener.
        /// </summary>
        public void Stop()
        {
            if (listener == null)
                return;

            try
            {
                // A graceful Close is tried first; the handlers below fall back to Abort, which
                // tears the host down without waiting for open requests.
                this.listener.Close();
                Log.Logger.System().Info("STOP listening", new object[0]);
            }
            catch (TimeoutException e)
            {
                this.listener.Abort();
                Log.Logger.System().Error("Close timeout exception: " + e, new object[0]);
            }
            catch (CommunicationException e)
            {
                this.listener.Abort();
                Log.Logger.System().Error("Close communication exception: " + e, new object[0]);
            }
            catch (Exception e)
            {
                // For any other exception Abort is attempted too; if even Abort throws, the
                // reference is dropped so a later Start builds a fresh host.
                try
                {
                    listener.Abort();
                    Log.Logger.System().Error(e);
                }
                catch (Exception inEx)
                {
                    listener = null;
                    Log.Logger.System().Error(inEx);
                }
            }
        }

        /// <summary>
        /// Runs when the host faults: the broken host is aborted, detached from this handler and
        /// replaced by a newly created and opened one, which again carries this handler.
        /// </summary>
        private void MobileServiceCrashedHandling(object sender, EventArgs e)
        {
            try
            {
                Log.Logger.System().Info("<------------***Mobile service Faulted****------------>", new object[0]);
                this.listener.Abort();
                // Detaching stops the aborted host from calling back into this handler while the
                // new host takes over.
                this.listener.Faulted -= new EventHandler(MobileServiceCrashedHandling);
                var port = App.Config.MobileServicePort;
                Uri baseUrl = new Uri($"https://127.0.0.1:{port}/{nameof(MobileService)}");

                this.listener = CreateHost(typeof(MobileService), baseUrl);
                this.listener.Faulted += new EventHandler(MobileServiceCrashedHandling);
                this.listener.Open();
                Log.Logger.System().Info("<------------***Mobile service Restarted****------------>", new object[0]);
            }
            catch (Exception ex)
            {
                // A failed restart is only logged; the listener field may then hold a host that
                // did not open.
                Log.Logger.System().Error(ex);
            }
        }

        /// <summary>
        /// Authenticates by name and password and returns a MobileUserInfo; failures never throw to
        /// the client but come back as a result with Authenticated false or as the bare constructed
        /// object.
        /// </summary>
        public MobileUserInfo GetUser(string username, string password)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // The full request target URI is handed over before any database or configuration
                // access, so later lookups in this request run after the identifier is set.
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new MobileUserInfo();
            try
            {
                var authentication = new Authentication();
                // An AuthException from this call lands in the first catch; SetUserInfo fills the
                // result only when authentication returns.
                var user = authentication.AuthenticateByNameAndPass(username, password, false);

                SetUserInfo(result, user);
            }
            catch (AuthException e)
            {
                Log.Logger.System().Error("Login failed for user: '" + username + "', Exception: " + e.Message);
                result.Authenticated = false;
                result.AllowPinLogin = App.Config.MobileAllowPinLogin;
            }
            catch (Exception exc)
            {
                // Any other error is only logged; the result is returned as constructed, without
                // the fields set in the AuthException branch.
                Log.Logger.System().Error("Mobile error " + exc);
            }

            // The login counter grows for every call, successful or not, whenever the server
            // analyser is active.
            if (App.Config.ServerAnalyserIsActive)
            {
                ServerAnalyser.GetInstance().MobileLogins++;
            }

            return result;
        }

        /// <summary>
        /// Pin login follows the same pattern as GetUser, with three ways to end unauthenticated:
        /// pin login disabled in config, authentication failing, or the found user not allowed to
        /// use a pin on mobile.
        /// </summary>
        public MobileUserInfo GetUserByPin(string pin)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new MobileUserInfo();

            try
            {
                // An empty or null pin skips everything and returns the result as constructed,
                // without a log entry.
                if (!string.IsNullOrEmpty(pin))
                {
                    if (App.Config.MobileAllowPinLogin)
                    {
                        var authentication = new Authentication();
                        var user = authentication.AuthenticateByPin(pin);

                        // A valid pin for a user without mobile pin permission is turned into the
                        // same PinNotFound error as an unknown pin, handled by the AuthException
                        // catch below.
                        if (!user.AllowMobilePinLogin)
                        {
                            throw AuthException.PinNotFound;
                        }

                        SetUserInfo(result, user);
                    }
                    else
                    {
                        // Disabled pin login is logged and answered like a failed login instead of
                        // throwing.
                        Log.Logger.System().Error("MobileAllowPinLogin config: {0}. Login with pin is not enabled", App.Config.MobileAllowPinLogin);
                        result.Authenticated = false;
                        result.AllowPinLogin = App.Config.MobileAllowPinLogin;
                    }
                }
            }
            catch (AuthException e)
            {
                Log.Logger.System().Error("Login failed for user with pin, Exception: " + e.Message);
                result.Authenticated = false;
                result.AllowPinLogin = App.Config.MobileAllowPinLogin;
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error("Mobile error " + exc);
            }

            if (App.Config.ServerAnalyserIsActive)
            {
                ServerAnalyser.GetInstance().MobileLogins++;
            }

            return result;
        }

        /// <summary>
        /// Copies the authenticated user's settings and the relevant configuration into the
        /// response and writes the login to the event log and the system log; both login methods
        /// call it only after authentication succeeded.
        /// </summary>
        private static void SetUserInfo(MobileUserInfo userInfo, IUser user)
        {
            EventLogger.Info("event.user.login.mobile", new[] { user.Name });
            userInfo.Username = user.Name;
            userInfo.Authenticated = true;
            userInfo.AllowPinLogin = App.Config.MobileAllowPinLogin;
            userInfo.LicenseType = App.Installation.LicenseMode.ToString();

            // ProVersion is true for a pro installation or when the product name equals one
            // specific value; otherwise false.
            if (quaravan.Core.App.Installation.ProVersion)
            {
                userInfo.ProVersion = true;
            }
            else if (ApplicationInfo.Product.Name == "MOPS")
            {
                userInfo.ProVersion = true;
            }
            else
            {
                userInfo.ProVersion = false;
            }

            // Balance and quota flags need both a matching accounting type and a pro installation,
            // e.g. QuotaAndBalance gives both true on pro and both false otherwise, while Quota
            // alone gives UseQuota only.
            userInfo.UseBalance = (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) && quaravan.Core.App.Installation.ProVersion;
            userInfo.UseQuota = (user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.QuotaAndBalance) && quaravan.Core.App.Installation.ProVersion;
            userInfo.LastProject = user.ProjectSettings.LastProject;
            userInfo.LastSubproject = user.ProjectSettings.LastSubproject;
            // Projects are offered only if the user's project settings enable them and the
            // installation is pro; the mandatory flag is passed through unconditionally.
            userInfo.ProjectsEnabled = user.ProjectSettings.Use && quaravan.Core.App.Installation.ProVersion;
            userInfo.ProjectsMandatory = user.ProjectSettings.Required;
            userInfo.UploadingEnabled = App.Config.UserportalAllowUpload;

            // Currency format is attached for balance-based accounting even on a non-pro
            // installation; for other types Currency stays unset.
            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                MobileUserInfo.CurrencyFormatJson currencyFormat = new MobileUserInfo.CurrencyFormatJson();
                currencyFormat.Symbol = App.Config.CurrencySymbol;
                currencyFormat.DecimalSeperator = App.Config.CurrencyDecimalSymbol;
                currencyFormat.DigitsAfterDecimal = App.Config.CurrencyDigitsAfterDecimal;
                currencyFormat.NegativePattern = Core.Misc.Currency.CurrencyBuilder.GetNegativePattern(App.Config.CurrencyFormatUsage);
                currencyFormat.PositivePattern = Core.Misc.Currency.CurrencyBuilder.GetPositivePattern(App.Config.CurrencyFormatUsage);

                userInfo.Currency = currencyFormat;
            }

            Log.Logger.System().Info("Login successful " + userInfo.Username, new object[0]);
        }

        /// <summary>
        /// Returns one page of the user's and global projects plus the total count; Skip and
        /// SearchId are echoed back unchanged even when the lookup fails.
        /// </summary>
        public ProjectsMobileJson GetProjects(string username, int searchId, string pattern, int skip, int limit)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new ProjectsMobileJson();

            // Negative paging values are corrected: skip -5 becomes 0 and limit -1 becomes 30,
            // while a limit of 0 is passed on as it is.
            if (skip < 0)
            {
                skip = 0;
            }

            if (limit < 0)
            {
                limit = 30;
            }

            try
            {
                List<MobileProject> projectList = new List<MobileProject>();

                // With an empty username no query runs; the response then carries only Skip and
                // SearchId.
                if (!string.IsNullOrEmpty(username))
                {
                    // Falls back from name to alias; if neither finds the user, reading
                    // ProjectSettings throws and the catch returns the response without projects.
                    var user = DataBase.UserFactory.FindByName(username, true);
                    if (user == null)
                        user = DataBase.UserFactory.FindByAlias(username, true);

                    long total = 0;
                    // Total is filled through the ref argument, so it counts all matches while
                    // dbProjects holds only the skip/limit page.
                    var dbProjects = DataBase.ProjectFactory.GetUserAndGlobal(new List<OID>(), user.ProjectSettings.ProjectIds, pattern, true, skip, limit, true, ref total);
                    result.Total = total;
                    foreach (var p in dbProjects)
                    {
                        MobileProject project = new MobileProject();
                        project.ProjectId = p.Oid.ToString();
                        project.Name = p.Name;
                        project.Description = p.Description;
                        project.IsGlobal = p.Global;
                        // Counting subprojects lets the client know whether a follow-up
                        // GetSubprojects call is worthwhile.
                        project.HasSubprojects = p.SubprojectCount() > 0;
                        projectList.Add(project);
                    }
                    result.Projects = projectList;
                    Log.Logger.System().Info("Send projects for mobile [" + projectList.Count + "]", new object[0]);
                }
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
            }

            result.Skip = skip;
            result.SearchId = searchId;
            return result;
        }

        /// <summary>
        /// Lists name and description of each subproject of the project whose OID string is given;
        /// an empty id, an unparsable id or a missing project gives an empty list.
        /// </summary>
        public List<MobileSubproject> GetSubprojects(string projectId)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new List<MobileSubproject>();

            try
            {
                if (!string.IsNullOrEmpty(projectId))
                {
                    // Parse or lookup errors throw before the loop, so the catch returns the still
                    // empty list.
                    var project = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectId));
                    foreach (var subproject in project.Subprojects)
                    {
                        var mobileSubproject = new MobileSubproject();
                        mobileSubproject.Name = subproject.Name;
                        mobileSubproject.Description = subproject.Description;
                        result.Add(mobileSubproject);
                    }
                }

                Log.Logger.System().Info("Send subprojects for mobile [" + result.Count + "]", new object[0]);
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
            }

            return result;
        }

        /// <summary>
        /// Returns one page of mobile release configurations as devices the user may pick, with
        /// permissions and print restrictions resolved for that user.
        /// </summary>
        public DevicesMobileJson GetDevices(string username, int searchId, string pattern, int skip, int limit)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new DevicesMobileJson();
            var resultList = new List<MobileReleaseDevice>();

            if (skip < 0)
            {
                skip = 0;
            }

            if (limit < 0)
            {
                limit = 30;
            }

            try
            {
                // Missing user input is signalled by exceptions that the outer catch only logs, so
                // the client receives an empty device list with Skip and SearchId.
                if (string.IsNullOrEmpty(username))
                {
                    throw new ArgumentException("empty username");
                }

                IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
                if (user == null)
                {
                    throw new ArgumentException("user '" + username + "' not found in database");
                }

                // The final flag tells the factory whether the user uses balance-based accounting;
                // the same flag is passed to the count query below.
                List<IMobileRelease> mobileReleases = DataBase.MobileReleaseFactory.GetAllForMobileService(pattern, skip, limit, (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance));
                // Total comes from a second query with skip and limit both 0, counted after
                // loading, independent of the page size asked for.
                result.Total = DataBase.MobileReleaseFactory.GetAllForMobileService(pattern, 0, 0, (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)).Count;
                // Security groups are resolved once and reused for every release in the page.
                List<SecurityGroup> secGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
                foreach (IMobileRelease mobileRelease in mobileReleases)
                {
                    // Each release is converted in its own try, so one failing configuration is
                    // logged and skipped while the others are still returned.
                    try
                    {
                        var mobileDevice = CreateMobileReleaseDevice(user, mobileRelease, secGroups);
                        // CreateMobileReleaseDevice returns null for releases without a usable
                        // target queue; those are silently left out, so Devices can be shorter
                        // than the page.
                        if (mobileDevice != null)
                        {
                            resultList.Add(mobileDevice);
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Logger.System().Error(exc);
                    }
                }
                Log.Logger.System().Info("Send device config for mobile device [" + resultList.Count + "]", new object[0]);
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
            }

            // Devices is always set, to an empty list when the lookup failed.
            result.Devices = resultList;
            result.Skip = skip;
            result.SearchId = searchId;

            return result;
        }

        /// <summary>
        /// Lists queues that accept uploads so the client can choose an upload target; each queue
        /// goes through a JObject with oid, name and numeric type before CreateQueue turns it into
        /// a MobileQueue.
        /// </summary>
        public QueuesMobileJson GetQueues()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new QueuesMobileJson();
            var resultList = new List<MobileQueue>();

            // The query runs outside any try, so a database error here reaches the caller; only
            // the per-queue conversion below is guarded.
            foreach (JObject resultListItem in (from queue in DataBase.QueueFactory.GetAll()
                                                where queue.AcceptsUploads
                                                select new JObject
                                                {
                                                    { "oid", queue.Oid.ToString() },
                                                    { "name", queue.Name },
                                                    { "type", (int)queue.Type }
                                                }).ToList<JObject>())
            {
                try
                {
                    var mobileQueue = CreateQueue(resultListItem);
                    if (mobileQueue != null)
                    {
                        resultList.Add(mobileQueue);
                    }
                }
                catch (Exception exc)
                {
                    Log.Logger.System().Error(exc);
                }
            }

            result.Queues = resultList;
            return result;
        }

        /// <summary>
        /// Deserializes the JObject into a MobileQueue with Json.NET and copies its fields into a
        /// fresh instance; a missing name makes ToString throw, which GetQueues logs and skips.
        /// </summary>
        private static MobileQueue CreateQueue(JObject queue)
        {
            var res = new MobileQueue();
            var mq = (MobileQueue)new JsonSerializer().Deserialize(new JTokenReader(queue), typeof(MobileQueue));

            res.Oid = mq.Oid.ToString();
            res.Name = mq.Name.ToString();
            res.Type = mq.Type;
            return res;
        }

        /// <summary>
        /// Works out what the user may do on the device behind a mobile release; returns null when
        /// the release has no target queue, the queue is not found or the user is null.
        /// </summary>
        private static MobileReleaseDevice CreateMobileReleaseDevice(IUser user, IMobileRelease mobileRelease, List<SecurityGroup> securityGroups)
        {
            // Defaults used when no rule applies: printing allowed, no forced settings, and
            // keep-after-printing editable but off.
            bool isEbxAssociate = false;
            bool isEco = false;
            bool printPermission = true;
            bool forceDuplex = false;
            bool forceMono = false;
            bool forceErasableBlue = false;
            bool keepJobsAfterPrintingDefault = false;
            bool keepJobsAfterPrintingUserEditable = true;
            bool showPrintAndKeepButton = false;

            if (mobileRelease.Targetqueue == null)
            {
                return null;
            }

            IQueue targetQueue = DataBase.QueueFactory.FindByOID(mobileRelease.Targetqueue);
            if (targetQueue == null || user == null)
            {
                return null;
            }

            var mobileDevice = new MobileReleaseDevice()
            {
                DeviceId = mobileRelease.Oid.ToString(),
                Name = mobileRelease.Name
            };

            // Only EbxDirect queues with a target device get device-based checks; other queues are
            // checked by direct-print permission alone.
            isEbxAssociate = targetQueue.Type == QueueType.EbxDirect;
            if (isEbxAssociate)
            {
                if (targetQueue.TargetDeviceID != null)
                {
                    IDevice device = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);

                    // The same security groups feed both the print and the colour permission
                    // checks.
                    printPermission = DataBase.PermissionFactory.HasUserEbxPermission(user, device, securityGroups, EbxPermission.PrintJob);
                    forceDuplex = PrintSettingsChecker.CheckForceDuplex(user, device);
                    // ForceMono is true when the EBX does NOT allow color job printing OR when force mono is set
                    bool forceMonoDevice = !DataBase.PermissionFactory.HasUserEbxPermission(user, device, securityGroups, EbxPermission.ColorPrint);
                    forceMono = PrintSettingsChecker.CheckForceMono(user, device) || forceMonoDevice;
                    if (device.IsEco)
                    {
                        forceErasableBlue = PrintSettingsChecker.CheckForceErasableBlue(user, device);
                        isEco = device.IsEco;
                    }

                    // Keep-job settings are read from the device only in this branch; elsewhere
                    // the defaults above remain.
                    if (device != null)
                    {
                        keepJobsAfterPrintingDefault = PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device);
                        keepJobsAfterPrintingUserEditable = PrintSettingsChecker.CheckKeepJobsAfterPrintingUserEditable(user, device);
                        showPrintAndKeepButton = PrintSettingsChecker.CheckShowPrintAndKeepButton(user, device);
                    }
                }
            }
            else
            {
                // For non-EbxDirect queues only print permission is evaluated; every other flag
                // keeps its default.
                printPermission = DataBase.PermissionFactory.HasUserDirectPrintPermissions(user, targetQueue, securityGroups, false);
            }

            mobileDevice.IsEbxAssociate = isEbxAssociate;
            mobileDevice.IsEco = isEco;
            mobileDevice.PrintPermission = printPermission;
            // Duplex, mono and keep-job default are masked to false off EbxDirect, e.g. a plain
            // queue yields ForceDuplex false and KeepJobsAfterPrintingUserEditable true.
            mobileDevice.ForceDuplex = forceDuplex && isEbxAssociate;
            mobileDevice.ForceMono = forceMono && isEbxAssociate;
            mobileDevice.ForceErasableBlue = forceErasableBlue;
            mobileDevice.KeepJobsAfterPrintingDefault = keepJobsAfterPrintingDefault && isEbxAssociate;
            mobileDevice.KeepJobsAfterPrintingUserEditable = keepJobsAfterPrintingUserEditable;
            mobileDevice.ShowPrintAndKeepButton = showPrintAndKeepButton;
            return mobileDevice;
        }

        /// <summary>
        /// Confirms that a scanned release configuration exists and is usable by the user; deviceId
        /// is the release OID string, and every failure path returns Verified false.
        /// </summary>
        public QrCodeVerification VerifyQRCode(string username, string deviceId)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new QrCodeVerification();
            result.Verified = false;

            try
            {
                // Empty input, unknown release, unknown user or a null device each return the
                // prepared result with Verified false.
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(deviceId))
                {
                    return result;
                }

                IMobileRelease mobileRelease = DataBase.MobileReleaseFactory.FindByOID(DataBase.Oid.Parse(deviceId));
                if (mobileRelease == null)
                {
                    return result;
                }

                IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
                if (user == null)
                {
                    return result;
                }

                List<SecurityGroup> secGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
                MobileReleaseDevice device = CreateMobileReleaseDevice(user, mobileRelease, secGroups);
                if (device == null)
                {
                    return result;
                }

                // For an EBX with account based accounting no device is returned and verified is true
                if (device.IsEbxAssociate)
                {
                    // Quota-only users on an EbxDirect device still receive the device; only
                    // balance-based accounting leaves Device null.
                    if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        return new QrCodeVerification()
                        {
                            Device = null,
                            Verified = true
                        };
                    }
                }

                // Non-EbxDirect devices are returned for any accounting type once the device was
                // built.
                return new QrCodeVerification()
                {
                    Device = device,
                    Verified = true
                };
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
                return result;
            }
        }

        /// <summary>
        /// Lists the user's jobs for a release configuration with page counts and, for
        /// balance-based accounting, colour and mono prices; the account balance or quota is
        /// attached according to the accounting type.
        /// </summary>
        public JobsMobileJson GetJobs(string username, string deviceId)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new JobsMobileJson();
            var resultList = new List<MobileJob>();

            try
            {
                // Missing input skips all work and returns an empty Jobs list.
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(deviceId))
                {
                    IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
                    IMobileRelease mobileRelease = DataBase.MobileReleaseFactory.FindByOID(DataBase.Oid.Parse(deviceId));

                    // A release without a target queue throws, which the outer catch logs, leaving
                    // an empty job list.
                    if (mobileRelease.Targetqueue == null)
                    {
                        throw new Exception("No targetQueue for mobile release configuration " + mobileRelease.Oid + " defined");
                    }

                    bool isEbxAssociate = false;
                    IDevice targetDevice = null;
                    IQueue targetQueue = null;

                    // The three accounting branches resolve the target queue and, for EbxDirect,
                    // its device the same way; they differ only in whether balance or quota is
                    // attached.
                    if (user.AccountingType == UserAccType.Balance)
                    {
                        targetQueue = DataBase.QueueFactory.FindByOID(mobileRelease.Targetqueue);
                        if (targetQueue == null)
                        {
                            throw new Exception("No targetQueue found: " + mobileRelease.Targetqueue);
                        }

                        isEbxAssociate = targetQueue.Type == QueueType.EbxDirect;

                        if (isEbxAssociate)
                        {
                            if (targetQueue.TargetDeviceID != null)
                            {
                                targetDevice = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                            }
                        }

                        // Balance users get their balance but no quota object.
                        result.Balance = user.Balance.Value;
                    }
                    else if (user.AccountingType == UserAccType.Quota)
                    {
                        targetQueue = DataBase.QueueFactory.FindByOID(mobileRelease.Targetqueue);
                        if (targetQueue == null)
                        {
                            throw new Exception("No targetQueue found: " + mobileRelease.Targetqueue);
                        }

                        isEbxAssociate = targetQueue.Type == QueueType.EbxDirect;

                        if (isEbxAssociate)
                        {
                            if (targetQueue.TargetDeviceID != null)
                            {
                                targetDevice = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                            }
                        }

                        // Quota users get total, print and colour quota.
                        MobileQuota quota = new MobileQuota();
                        quota.Total = user.Quota.Total;
                        quota.Print = user.Quota.Print;
                        quota.Color = user.Quota.Color;
                        result.Quota = quota;
                    }
                    else if (user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        targetQueue = DataBase.QueueFactory.FindByOID(mobileRelease.Targetqueue);
                        if (targetQueue == null)
                        {
                            throw new Exception("No targetQueue found: " + mobileRelease.Targetqueue);
                        }

                        isEbxAssociate = targetQueue.Type == QueueType.EbxDirect;

                        if (isEbxAssociate)
                        {
                            if (targetQueue.TargetDeviceID != null)
                            {
                                targetDevice = DataBase.DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                            }
                        }

                        result.Balance = user.Balance.Value;
                        // QuotaAndBalance users get the balance and only the total quota; print
                        // and colour stay unset.
                        MobileQuota quota = new MobileQuota();
                        quota.Total = user.Quota.Total;
                        result.Quota = quota;
                    }

                    // For accounting types other than the three above, no queue or device is
                    // resolved, so jobs come back without balance, quota or prices.
                    Core.Util.Printing printing = new Core.Util.Printing(mobileRelease, user);

                    // Blocks the request thread one second before jobs are read, so every call
                    // that gets this far takes at least that long.
                    Thread.Sleep(1000);

                    foreach (IJob job in printing.GetJobsMobile())
                    {
                        MobileJob mobileJob = new MobileJob();

                        mobileJob.JobId = job.JobId;
                        mobileJob.DocumentName = job.DocumentName;
                        // Pages already includes copies, e.g. 5 pages with 3 copies reports 15;
                        // Copies is then fixed at 1 as the existing comment explains.
                        mobileJob.Pages = job.Pages * job.Copies;
                        mobileJob.HasPrice = user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance;

                        mobileJob.Submitted = job.Submitted.ToString();
                        mobileJob.Copies = 1; // The user can define copies and must not multiply ourselves
                        mobileJob.PaperFormat = job.Format;

                        if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
                        {
                            // EbxDirect prices are computed on the target device with one copy;
                            // the mono price passes no render mode, no colour pages and colour
                            // false.
                            if (isEbxAssociate && targetDevice != null)
                            {
                                mobileJob.ColorPrice = new Core.Util.PriceCalculator().CalcPrice(user,
                                    targetDevice, job.Format.ToString(), job.RenderMode, job.Color, job.Pages, job.PagesBw, job.PagesColor, 1);
                                mobileJob.MonoPrice = new Core.Util.PriceCalculator().CalcPrice(user,
                                    targetDevice, job.Format.ToString(), null, false, job.Pages, 0, 0, 1);
                            }
                            else if (!isEbxAssociate && targetQueue != null)
                            {
                                // Non-EbxDirect queues are priced with the job's own copy count,
                                // either through the queue's price table for one specific product
                                // or through the queue's direct-print price otherwise.
                                if (Core.App.Application.CSProduct == quaravan.ToolBox.Misc.CSProduct.TALLEZO)
                                {
                                    IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(targetQueue);
                                    mobileJob.ColorPrice = new Core.Util.PriceCalculator().GetPrintPriceTallezo(priceTable, job.Pages, job.PagesBw, job.PagesColor, job.Copies, job.Color, job.Format);
                                    mobileJob.MonoPrice = new Core.Util.PriceCalculator().GetPrintPriceTallezo(priceTable, job.Pages, 0, 0, job.Copies, false, job.Format);
                                }
                                else
                                {
                                    mobileJob.ColorPrice = new Core.Util.PriceCalculator().GetDirectPrintPrice(targetQueue,
                                        job.Pages, job.PagesBw, job.PagesColor, job.Copies, job.Color, job.Duplex, job.Format);
                                    mobileJob.MonoPrice = new Core.Util.PriceCalculator().GetDirectPrintPrice(targetQueue,
                                        job.Pages, 0, 0, job.Copies, false, job.Duplex, job.Format);
                                }
                            }
                        }

                        resultList.Add(mobileJob);
                    }
                }
                // Logged after the loop; on an exception the jobs added so far are still returned.
                Log.Logger.System().Info("Send jobs [" + resultList.Count + "]", new object[0]);
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
            }

            result.Jobs = resultList;
            return result;
        }

        /// <summary>
        /// Release work is done entirely by MobileReleaseHandler; this method only performs the
        /// small-business step and passes its arguments on.
        /// </summary>
        public MobileString ReleaseJobs(string username, string deviceId, string projectId, string subprojectName, List<MobileReleaseJob> jobsToRelease)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            MobileReleaseHandler releaseHandler = new MobileReleaseHandler();
            return releaseHandler.ReleaseJobs(username, deviceId, projectId, subprojectName, jobsToRelease);
        }

        /// <summary>
        /// Deletes jobs by id all or nothing at lookup time: if any id is unknown, "Error" is
        /// returned before any job is removed, e.g. ids A and B with B missing deletes neither.
        /// </summary>
        public MobileString DeleteJobs(List<MobileDeleteJob> mobileDeleteJobs)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new MobileString();
            try
            {
                List<IJob> jobsToDelete = new List<IJob>();
                // A null list throws here and ends in the catch with "Error"; an empty list
                // reaches the remover with nothing to delete and returns "Ok".
                foreach (MobileDeleteJob job in mobileDeleteJobs)
                {
                    IJob jobToDelete = DataBase.JobFactory.FindByJobId(job.JobId);
                    if (jobToDelete != null)
                    {
                        jobsToDelete.Add(jobToDelete);
                    }
                    else
                    {
                        Log.Logger.System().Error("No job found in database for jobID=" + job.JobId, new object[0]);
                        result.ResponseString = "Error";
                        return result;
                    }
                }
                var jobRemover = new quaravan.Core.Util.JobRemover();
                // Jobs are removed together with the reason DeletedByUser.
                jobRemover.DeleteJobsMobileService(jobsToDelete, EcoReason.DeletedByUser);
                result.ResponseString = "Ok";
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
                result.ResponseString = "Error";
            }
            return result;
        }

        /// <summary>
        /// Liveness check with a fixed answer; it touches neither the database nor the
        /// small-business step.
        /// </summary>
        public MobileString GetStatus()
        {
            var result = new MobileString();
            result.ResponseString = "Service is UP!";
            return result;
        }

        /// <summary>
        /// Tells the client before login whether the pin login screen should be offered.
        /// </summary>
        public Settings GetSettings()
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var result = new Settings();
            result.IsPinLoginAllowed = App.Config.MobileAllowPinLogin;
            return result;
        }

        /// <summary>
        /// Looks the user up by name without a password and reports upload and project
        /// availability; there is no catch, so an unknown user or failed authentication reaches the
        /// caller as an exception.
        /// </summary>
        public UserPermissions GetUserPermissions(string username)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            Authentication authentication = new Authentication();
            IUser user = authentication.AuthenticateByName(username, false);
            App.Installation installation = quaravan.Core.App.Installation.GetInstance();
            UserPermissions userPermissions = new UserPermissions();
            userPermissions.HasUploadingEnabled = quaravan.Core.App.Config.UserportalAllowUpload;
            // Same rule as ProjectsEnabled in SetUserInfo: the user's project setting and a pro
            // installation are both required.
            userPermissions.HasProjectsEnabled = user.ProjectSettings.Use && quaravan.Core.App.Installation.ProVersion;
            return userPermissions;
        }

        /// <summary>
        /// Returns the preview for one job page as a file path, a file name or a relative preview
        /// path, or a localized error text when no preview file name was produced; on an exception
        /// the URL is empty.
        /// </summary>
        public PageUrl GetImagePreview(string jobID, int page)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            var previewUrl = new PageUrl();
            previewUrl.Page = page;
            string url = string.Empty;
            try
            {
                string previewFileName = string.Empty;
                string scanName = string.Empty;
                var job = DataBase.JobFactory.FindByJobId(jobID);

                // Outside cloud mode the preview is always rendered locally at 96 and reported as
                // an absolute path under the preview directory.
                if (!App.Config.CloudMode)
                {
                    previewFileName = new Core.Util.LocalPrintPreview(job, null).CreatePreview(page, 96);
                    scanName = App.Application.PrintPreviewAbsoluteDir + previewFileName;
                    // When encryption is on for the job's print language, only the file name is
                    // returned, e.g. a PCL job with EncryptPCL set yields the bare file name.
                    if (job.PJL == PrintJobLanguage.PCL || job.PJL == PrintJobLanguage.PCLXL)
                    {
                        if (Core.Util.LocalPrintPreview.EncryptPCL)
                        {
                            scanName = previewFileName;
                        }
                    }
                    else if (job.PJL == PrintJobLanguage.POSTSCRIPT)
                    {
                        if (Core.Util.LocalPrintPreview.EncryptPostScript)
                        {
                            scanName = previewFileName;
                        }
                    }
                    else if (job.PJL == PrintJobLanguage.PDF)
                    {
                        if (Core.Util.LocalPrintPreview.EncryptPdf)
                        {
                            scanName = previewFileName;
                        }
                    }

                    url = scanName;
                }
                else
                {
                    // In cloud mode nothing is produced unless previews are enabled; the missing
                    // file name then leads to the error text below.
                    if (quaravan.Core.App.Config.EnablePrintPreview)
                    {
                        // Uploaded documents already have previews on disk; the first file in the
                        // directory whose name contains "preview_" plus the job id is used, and
                        // the requested page plays no part in that search.
                        if (job.Creator == CreatorType.WEB_UPLOAD)
                        {
                            if (Directory.Exists(App.Application.PrintPreviewAbsoluteDir))
                            {
                                var subFilesInDic = Directory.GetFiles(App.Application.PrintPreviewAbsoluteDir);
                                foreach (string file in subFilesInDic)
                                {
                                    if (Path.GetFileNameWithoutExtension(file).Contains("preview_" + job.JobId))
                                    {
                                        previewFileName = Path.GetFileName(file);
                                        url = @"preview\" + previewFileName;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                Log.Logger.General().Error(job.JobId, "Job '" + job.DocumentName + "' was uploaded, but preview was not created", new object[0]);
                            }
                        }
                        else
                        {
                            // Jobs larger than the configured maximum get no preview, which ends
                            // in the error text.
                            if (job.Size <= App.Config.PrintPreviewMaxJobSize)
                            {
                                previewFileName = new Core.Util.PrintPreviewProxy(job, null).CreatePreview(page, 96);
                            }

                            if (!string.IsNullOrEmpty(previewFileName))
                            {
                                url = @"preview\" + previewFileName;
                            }
                        }
                    }
                    else
                    {
                        Log.Logger.General().Info(job.JobId, "Document Name: '" + job.DocumentName + "'. Preview creation is not enabled. Check settings to enable preview creation", new object[0]);
                    }
                }

                // The check is on the file name rather than the URL, so any path that produced no
                // file reports the localized error text.
                if (string.IsNullOrEmpty(previewFileName))
                {
                    url = Text.GetText("userportal.print_jobs.error.preview");
                }
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
                url = string.Empty;
            }

            previewUrl.Url = url;
            return previewUrl;
        }

        /// <summary>
        /// Pre-renders the first and last page and the neighbours of the current page at 72 and
        /// returns their names with their page numbers and a base URL; with previews disabled only
        /// empty strings are returned.
        /// </summary>
        public PreviewURLs CreatePreloadPreviews(string jobID, int page)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            PreviewURLs previewURLs = new PreviewURLs();
            previewURLs.FirstImageName = string.Empty;
            previewURLs.PreviousImageName = string.Empty;
            previewURLs.NextImageName = string.Empty;
            previewURLs.LastImageName = string.Empty;
            previewURLs.UrlHeader = string.Empty;

            if (!quaravan.Core.App.Config.EnablePrintPreview)
            {
                return previewURLs;
            }

            string url = string.Empty;
            try
            {
                var job = DataBase.JobFactory.FindByJobId(jobID);
                var printPreview = new Core.Util.LocalPrintPreview(job, null);

                // Example: page 3 of a 10-page job gives next 4 and previous 2, both rendered;
                // page 1 gives previous 0, which is not rendered.
                int nextPage = page + 1;
                int previousPage = page - 1;
                int firstPage = 1;
                int lastPage = job.Pages;

                // Indices are reported even when the matching image is not rendered, so a client
                // must check for empty names.
                previewURLs.FirstImageIndex = firstPage;
                previewURLs.NextImageIndex = nextPage;
                previewURLs.PreviousImageIndex = previousPage;
                previewURLs.LastImageIndex = lastPage;

                // Neighbours are rendered only strictly between first and last page, because those
                // two are rendered unconditionally below.
                if (nextPage > firstPage && nextPage < lastPage)
                {
                    previewURLs.NextImageName = printPreview.CreatePreview(nextPage, 72);
                }

                if (previousPage > firstPage && previousPage < lastPage)
                {
                    previewURLs.PreviousImageName = printPreview.CreatePreview(previousPage, 72);
                }

                previewURLs.FirstImageName = printPreview.CreatePreview(firstPage, 72);
                previewURLs.LastImageName = printPreview.CreatePreview(lastPage, 72);

                // The base URL is built from the configured IP address and HTTP port with a fixed
                // preview path.
                url = string.Format("http://{0}:{1}/ewb/preview/", App.Config.IpAddress, App.Config.HttpPort);
            }
            catch (Exception exc)
            {
                // On an exception only the URL header is cleared; names and indices filled before
                // the failure remain in the response.
                Log.Logger.System().Error(exc);
                url = string.Empty;
            }

            previewURLs.UrlHeader = url;
            return previewURLs;
        }

        /// <summary>
        /// Stores an uploaded document encrypted in the upload directory and queues it for
        /// processing as a mobile upload; "ok" means queued, not processed.
        /// </summary>
        public string UploadFile(string fileName, string username, string sourceDevice, Stream mobileStream, string queueOid)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                SmallBusiness.SetUidFromHost(OperationContext.Current.RequestContext.RequestMessage.Headers.To.ToString());
            }

            // Name lookup falls back to alias; a null user is passed into the upload item
            // unchanged.
            IUser user = DataBase.UserFactory.FindByName(username, true);
            if (user == null)
            {
                user = DataBase.UserFactory.FindByAlias(username, true);
            }

            IQueue targetQueue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid));

            Log.Logger.System().Info("Received file {0} will be proceeded", fileName);
            // Exceptions from writing the file are rethrown by UploadJobHandler and reach the
            // caller, so nothing is queued for a failed write.
            string path = UploadJobHandler(fileName, sourceDevice, mobileStream);
            Core.FilePrint.WebUploadItem uploadItem = new Core.FilePrint.WebUploadItem(fileName, path, user, targetQueue, CreatorType.MOBILE_UPLOAD);

            Core.FilePrint.WebUploadHandler.GetInstance().AddToQueue(uploadItem);
            return "ok";
        }

        /// <summary>
        /// Copies the request stream into an encrypted file and returns its full path; the path
        /// includes the appended suffix, which is what the upload item receives.
        /// </summary>
        private string UploadJobHandler(string fileName, string sourceDevice, Stream mobileStream)
        {
            try
            {
                Stopwatch timeMeasure = new Stopwatch();
                timeMeasure.Start();

                if (!Directory.Exists(App.Application.UploadDirectory))
                {
                    Directory.CreateDirectory(App.Application.UploadDirectory);
                }

                // Path.GetFileName strips any directory part the client sent, e.g. "..\docs\a.pdf"
                // becomes "a.pdf", so the file always lands inside the upload directory.
                fileName = Path.Combine(App.Application.UploadDirectory, Path.GetFileName(fileName));
                byte[] buffer = new byte[67072];
                long length = 0;

                fileName += "§.enc";
                FileStream fs;
                // Data is written through the encrypting stream, so the stored file never holds
                // the plain document.
                using (var cs = Crypter.GetCsEncrypt(fileName, out fs))
                {
                    // Reading continues until Read returns 0; the last zero read adds nothing to
                    // length.
                    int n = mobileStream.Read(buffer, 0, buffer.Length);
                    length = n;

                    while (n > 0)
                    {
                        cs.Write(buffer, 0, n);
                        n = mobileStream.Read(buffer, 0, buffer.Length);
                        length += n;
                    }
                    cs.Close();
                }

                timeMeasure.Stop();
                // Throughput is kilobytes per second, e.g. 2048000 bytes in 2000 ms gives 2000 / 2
                // = 1000; below one millisecond the rate stays at -1.
                var dataLength = new decimal(length) / new decimal((long)0x400);
                var rectime = new decimal(timeMeasure.ElapsedMilliseconds) / new decimal(1000);
                var rate = decimal.MinusOne;
                if (rectime > decimal.Zero)
                    rate = dataLength / rectime;
                Log.Logger.System().Info("Wrote " + fileName + " (" + length + " bytes) in " + timeMeasure.ElapsedMilliseconds.ToString() + "ms. (" + rate.ToString("#.##") + " kb/s");
            }
            catch (Exception exc)
            {
                Log.Logger.System().Error(exc);
                throw;
            }

            return fileName;
        }

        /// <summary>
        /// Drops the first five newline-separated lines and rejoins the rest with newlines but no
        /// trailing one, e.g. seven parts keep parts 5 and 6 as "p5\np6"; six or fewer lines give
        /// an empty result.
        /// </summary>
        private byte[] deleteHeaderLines(string input)
        {
            string result = "";
            string[] stringParts = input.Split(new[] { '\n' });
            for (int i = 5; i < stringParts.Length; i++)
            {
                if (i != stringParts.Length - 1)
                {
                    result += stringParts[i] + "\n";
                }
                else
                {
                    result += stringParts[i];
                }
            }
            // The rebuilt text is turned into bytes with the system default encoding.
            return Encoding.Default.GetBytes(result);
        }

        /// <summary>
        /// Keeps the text before the first "--" and removes its last two characters, e.g.
        /// "abc\r\n--xyz" yields "abc"; a leading part shorter than two characters makes Remove
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private byte[] deleteChecksumLines(string input)
        {
            string result = "";
            var delimiter = new[] { "--" };
            string[] stringParts = input.Split(delimiter, StringSplitOptions.None);

            result = stringParts[0].Remove((stringParts[0].Length - 2));
            return Encoding.Default.GetBytes(result);
        }
    }
}
