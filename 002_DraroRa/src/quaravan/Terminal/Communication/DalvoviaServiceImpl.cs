namespace quaravan.Terminal.Communication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DraroRa;
    using Grpc.Core;
    using quaravan.Core.App;
    using quaravan.Core.Auth;
    using quaravan.Core.DB;
    using quaravan.Core.DB.PriceTable;
    using quaravan.Core.DB.Terminal;
    using quaravan.Core.DB.TerminalSession;
    using quaravan.Core.Misc;
    using quaravan.Core.Util;
    using quaravan.Core.Util.Checker;
    using quaravan.Terminal.Misc;
    using quaravan.ToolBox.Cloud;
    using quaravan.ToolBox.Misc;
    using DataBase = quaravan.Core.DB.DataBase;
    using DalvoViaPrinting = quaravan.Core.Util.DalvoViaPrinting;
    using LoginType = DraroRa.LoginType;
    using PrintJobStatus = DraroRa.PrintJobStatus;
    using SnmpResult = DraroRa.SnmpResult;

    /// <summary>
    /// Server side of the touch terminal protocol (draroRa.dalvoviaService). A terminal is known by
    /// the IP address it calls from; its user session is the terminal session of the database, and
    /// the two subscribe calls keep one open stream per terminal for admin and session
    /// notifications.
    /// </summary>
    public class DalvoviaServiceImpl : dalvoviaService.dalvoviaServiceBase
    {
        private static DalvoviaServiceImpl instance = null;
        private static readonly object instanceLock = new object();

        private readonly ConcurrentDictionary<string, IServerStreamWriter<AdminNotification>> adminStreams = new ConcurrentDictionary<string, IServerStreamWriter<AdminNotification>>();
        private readonly ConcurrentDictionary<string, IServerStreamWriter<SessionNotification>> sessionStreams = new ConcurrentDictionary<string, IServerStreamWriter<SessionNotification>>();

        public static DalvoviaServiceImpl GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new DalvoviaServiceImpl();
                }
                return instance;
            }
        }

        private DalvoviaServiceImpl()
        {
        }

        #region notifications (management pages, SNMP accounting)

        /// <summary>
        /// action is "enable", "disable" or "reboot". A terminal without an open admin stream is
        /// only logged.
        /// </summary>
        public void sendAdminNotifications(string terminalIp, string action)
        {
            AdminNotification notification = new AdminNotification();
            switch (action)
            {
                case "enable": notification.Type = AdminNotificationType.EnableTerminal; break;
                case "disable": notification.Type = AdminNotificationType.DisableTerminal; break;
                case "reboot": notification.Type = AdminNotificationType.RebootTerminal; break;
                default:
                    Logger.General().Error(terminalIp, "Unknown admin notification '{0}'", action);
                    return;
            }
            IServerStreamWriter<AdminNotification> stream;
            if (terminalIp == null || !adminStreams.TryGetValue(terminalIp, out stream))
            {
                Logger.General().Warning(terminalIp, "No admin stream open, '{0}' not sent", action);
                return;
            }
            Write(terminalIp, stream, notification);
        }

        /// <summary>
        /// kind is "update", "final" or "logout"; sent to the terminal whose target queue is queue.
        /// </summary>
        public void sendSessionNotification(IQueue queue, string kind, SnmpCounter counters)
        {
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindOneByTargetqueue(queue.Oid);
            if (dalvoVia == null)
            {
                Logger.General().Warning(queue.Name, "No terminal has this queue as target, '{0}' not sent", kind);
                return;
            }
            SessionNotification notification = new SessionNotification();
            switch (kind)
            {
                case "update": notification.NotificationType = SessionNotificationType.UpdateSnmp; break;
                case "final": notification.NotificationType = SessionNotificationType.FinalSnmp; break;
                case "logout":
                    notification.NotificationType = SessionNotificationType.LogoutByServer;
                    notification.Logout = new SessionNotificationLogoutByServer() { Reason = "snmp" };
                    break;
                default:
                    Logger.General().Error(queue.Name, "Unknown session notification '{0}'", kind);
                    return;
            }
            if (notification.NotificationType != SessionNotificationType.LogoutByServer)
            {
                notification.Snmp = new SessionNotificationSnmp() { SnmpValues = ToSnmpValues(counters) };
                IUser user = GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
                if (user != null)
                {
                    notification.Snmp.Balance = user.Balance.Value;
                }
            }
            IServerStreamWriter<SessionNotification> stream;
            if (!sessionStreams.TryGetValue(dalvoVia.TerminalIp, out stream))
            {
                Logger.General().Warning(dalvoVia.TerminalIp, "No session stream open, '{0}' not sent", kind);
                return;
            }
            Write(dalvoVia.TerminalIp, stream, notification);
        }

        private static void Write<T>(string terminalIp, IServerStreamWriter<T> stream, T message)
        {
            try
            {
                // A stream takes one write at a time.
                lock (stream)
                {
                    stream.WriteAsync(message).Wait();
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(terminalIp, "Notification not sent: {0}", e.Message);
            }
        }

        private static SnmpValues ToSnmpValues(SnmpCounter c)
        {
            return new SnmpValues()
            {
                CopySmallBW = c.COPY_A4,
                CopyLargeBW = c.COPY_A3,
                PrintSmallBW = c.PRINT_A4,
                PrintLargeBW = c.PRINT_A3,
                CopySmallColor = c.COPY_A4_COLOR,
                CopyLargeColor = c.COPY_A3_COLOR,
                PrintSmallColor = c.PRINT_A4_COLOR,
                PrintLargeColor = c.PRINT_A3_COLOR,
                Scan4Mail = c.SCAN4MAIL,
                Scan4Network = c.SCAN4NET,
                Sendfax = c.SENDFAX,
                Receivefax = c.RECEIVEFAX,
                PlotterRunning = c.PLOTTERRUNNING,
                PlotterSquare = c.PLOTTERSQUARE,
            };
        }

        #endregion

        #region terminal

        public override Task<LoginResponse> loginTerminal(TerminalInfo request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            LoginResponse response = new LoginResponse() { TerminalConfig = new TerminalConfig() { DefaultLang = ToLanguage(Config.Language) } };
            try
            {
                IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
                if (dalvoVia == null)
                {
                    dalvoVia = DataBase.DalvoViaFactory.Create(ip, request.SoftwareVersion, request.HardwareVersion, request.OsVersion, request.CoproVersion, request.SerialNumber, request.MacAddress, request.TerminalName, request.TerminalId);
                    Logger.General().Info(ip, "New terminal '{0}' ({1})", request.TerminalName, request.SerialNumber);
                }
                else
                {
                    dalvoVia.SoftwareVersion = request.SoftwareVersion;
                    dalvoVia.HardwareVersion = request.HardwareVersion;
                    dalvoVia.OsVersion = request.OsVersion;
                    dalvoVia.CoproVersion = request.CoproVersion;
                    dalvoVia.SerialNumber = request.SerialNumber;
                    dalvoVia.MacAddress = request.MacAddress;
                    dalvoVia.TerminalName = request.TerminalName;
                    dalvoVia.TerminalId = request.TerminalId;
                }
                response.TerminalStatus = dalvoVia.IsActivated ? TerminalStatus.Enabled : TerminalStatus.Disabled;
                if (!dalvoVia.IsLicensedOrTrial())
                {
                    response.Result = LoginResult.Failed;
                    response.ErrorCode = 1;
                    response.ErrorMsg = "No licence for this terminal";
                    Logger.General().Warning(ip, "Terminal login refused: no licence");
                }
                else
                {
                    response.Result = LoginResult.Success;
                    Logger.General().Info(ip, "Terminal logged in, status {0}", response.TerminalStatus);
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, e);
                response.Result = LoginResult.Failed;
                response.ErrorCode = 2;
                response.ErrorMsg = e.Message;
            }
            return Task.FromResult(response);
        }

        public override Task<ServerInfo> keepAlive(TerminalInfo request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            ServerInfo info = new ServerInfo()
            {
                SoftwareVersion = typeof(DalvoviaServiceImpl).Assembly.GetName().Version.ToString(),
                ServerTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                BackgroundBalancesEnabled = true,
            };
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            if (dalvoVia != null)
            {
                info.ConfigurationValid = !dalvoVia.TargetQueue.IsNull;
                ITerminalSession session = DataBase.TerminalSessionFactory.FindSession(dalvoVia);
                if (session != null)
                {
                    session.LastAlive = DateTime.Now;
                }
            }
            return Task.FromResult(info);
        }

        public override Task<Empty> sendLogData(LogData request, ServerCallContext context)
        {
            Logger.General().Info(PeerIp(context), "Terminal {0} session {1} at {2}: {3}", request.TerminalId, request.SessionId, DateTimeOffset.FromUnixTimeMilliseconds(request.Timestamp).LocalDateTime, request.LogMsg);
            return Task.FromResult(new Empty());
        }

        public override async Task subscribeAdminRequests(Empty request, IServerStreamWriter<AdminNotification> responseStream, ServerCallContext context)
        {
            await Subscribe(adminStreams, responseStream, context);
        }

        public override async Task subscribeSessionRequests(Empty request, IServerStreamWriter<SessionNotification> responseStream, ServerCallContext context)
        {
            await Subscribe(sessionStreams, responseStream, context);
        }

        /// <summary>
        /// Keeps the call open (and the stream registered for the terminal) until the terminal
        /// cancels it or the server shuts down.
        /// </summary>
        private static async Task Subscribe<T>(ConcurrentDictionary<string, IServerStreamWriter<T>> streams, IServerStreamWriter<T> responseStream, ServerCallContext context)
        {
            string ip = PeerIp(context);
            streams[ip] = responseStream;
            TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();
            using (context.CancellationToken.Register(() => closed.TrySetResult(true)))
            {
                await closed.Task;
            }
            ((ICollection<KeyValuePair<string, IServerStreamWriter<T>>>)streams).Remove(new KeyValuePair<string, IServerStreamWriter<T>>(ip, responseStream));
        }

        #endregion

        #region user session

        public override Task<SessionInfo> loginUser(UserInfo request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            SessionInfo info = new SessionInfo();
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            if (dalvoVia == null || !dalvoVia.IsActivated)
            {
                info.Result = SessionInfoResult.OtherError;
                info.ErrorCode = 1;
                info.ErrorMsg = dalvoVia == null ? "Terminal not logged in" : "Terminal disabled";
                return Task.FromResult(info);
            }

            IUser user = null;
            try
            {
                Authentication auth = new Authentication();
                switch (request.LoginType)
                {
                    case LoginType.Card: user = auth.AuthenticateByCard(request.CardNumber); break;
                    case LoginType.Pin: user = auth.AuthenticateByPin(request.Pin); break;
                    case LoginType.Id: user = auth.AuthenticateByName(request.UserId, false); break;
                    default: user = auth.AuthenticateByNameAndPass(request.UserId, request.Password, false); break;
                }
            }
            catch (AuthException e)
            {
                Logger.General().Error(ip, "Login failed for user Exception: " + e.Message);
                info.Result = request.LoginType == LoginType.Card ? (e == AuthException.UserNotAllowed ? SessionInfoResult.CardBlocked : SessionInfoResult.CardNotAllowed)
                    : request.LoginType == LoginType.Pin ? SessionInfoResult.PinUnknown : SessionInfoResult.IdPwdUnknown;
                info.ErrorMsg = e.Message;
                return Task.FromResult(info);
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, "Auth error " + e.ToString());
                EventLogger.Error("event.user.login.terminal.connection_error", ip, e.Message);
                info.Result = SessionInfoResult.OtherError;
                info.ErrorMsg = e.Message;
                return Task.FromResult(info);
            }
            if (user == null || !user.IsActivated)
            {
                info.Result = request.LoginType == LoginType.Card ? SessionInfoResult.CardBlocked : SessionInfoResult.OtherError;
                return Task.FromResult(info);
            }

            // A user who pays from the balance needs a balance above zero to log in.
            string message;
            if (!new BalanceChecker().HasUserEnoughBalance(user, 1, out message))
            {
                Logger.General().Info(ip, "Login refused for '{0}': balance too low", user.Name);
                info.Result = SessionInfoResult.OtherError;
                info.ErrorCode = 2;
                info.UserMsg = message;
                return Task.FromResult(info);
            }

            ITerminalSession old = DataBase.TerminalSessionFactory.FindSession(dalvoVia);
            if (old != null)
            {
                DataBase.TerminalSessionFactory.Delete(old.Oid);
            }
            ITerminalSession session = DataBase.TerminalSessionFactory.Create(dalvoVia, user);
            session.Card = request.CardNumber;
            session.LastAlive = DateTime.Now;
            session.OldBalance = user.Balance.Value;
            EventLogger.Info("event.user.login.terminal", user.Name, "DalvoVia", ip, dalvoVia.TerminalId);

            info.Result = SessionInfoResult.Ok;
            info.SessionId = session.Oid.ToString();
            info.UserDisplayId = string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname;
            info.UnprintedJobCount = new DalvoViaPrinting(dalvoVia, user).GetJobs(false).Count;
            info.CostCenterList.AddRange(GetCostCenters(user, null, 0));
            if (!string.IsNullOrEmpty(user.ProjectSettings.LastProject))
            {
                info.CostCenterLastUsed = new CostCenter() { Project = user.ProjectSettings.LastProject, Subproject = user.ProjectSettings.LastSubproject ?? string.Empty };
            }
            info.AllowAddCostCenter = user.ProjectSettings.Use;
            IQueue target = dalvoVia.TargetQueue.IsNull ? null : DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
            IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(target);
            if (priceTable != null)
            {
                info.PursePricetable = ToPricetable(priceTable);
            }
            info.Divisor = (int)Math.Pow(10, Config.CurrencyDigitsAfterDecimal);
            info.MfpSettings = new MfpSettings()
            {
                CopyEnabled = dalvoVia.CopyPrint != DalvoViaFunctions.Print,
                PrintEnabled = dalvoVia.CopyPrint != DalvoViaFunctions.Copy,
                ScanEnabled = true,
                FaxEnabled = true,
            };
            info.UserLanguage = ToLanguage(user.Language ?? Config.Language);
            Logger.General().Info(ip, "Login success: " + user.Name);
            return Task.FromResult(info);
        }

        public override Task<LogoutResponse> logoutUser(Empty request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            ITerminalSession session = dalvoVia == null ? null : DataBase.TerminalSessionFactory.FindSession(dalvoVia);
            if (session == null)
            {
                return Task.FromResult(new LogoutResponse() { Result = LogoutResult.AccountinfoMissing });
            }
            if (session.ActiveSnmpAccounting)
            {
                return Task.FromResult(new LogoutResponse() { Result = LogoutResult.SnmpPollingActive });
            }
            DataBase.TerminalSessionFactory.Delete(session.Oid);
            Logger.General().Info(ip, "User logged out");
            return Task.FromResult(new LogoutResponse() { Result = LogoutResult.Complete });
        }

        #endregion

        #region copy accounting and payment

        public override Task<SnmpValueInfo> startSNMPMonitoring(Empty request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            ITerminalSession session = dalvoVia == null ? null : DataBase.TerminalSessionFactory.FindSession(dalvoVia);
            IQueue queue = dalvoVia == null || dalvoVia.TargetQueue.IsNull ? null : DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
            if (session == null || queue == null)
            {
                return Task.FromResult(new SnmpValueInfo() { Result = SnmpResult.OtherError, ErrorMsg = session == null ? "No session" : "No target queue" });
            }
            // The counters at the start: the terminal counts the session's pages from them.
            bool read = false;
            SnmpCounter counters = string.IsNullOrEmpty(queue.DirectOrNull?.IpAddress) ? null : new Snmp(queue.DirectOrNull.IpAddress).GetCounters(queue.DirectOrNull.SnmpTableID, out read);
            session.ActiveSnmpAccounting = true;
            bool busy = DalvoViaSnmpAccounting.IsSnmpAccountingRunning(queue.Oid);
            if (!busy)
            {
                new Thread(new ParameterizedThreadStart(DalvoViaSnmpAccounting.StartSnmpAccountingThread)) { Name = SmallBusiness.GetNameForThread("startSNMPMonitoring") }.Start(queue);
            }
            return Task.FromResult(new SnmpValueInfo() { Result = SnmpResult.Started, DeviceBusy = busy, SnmpValues = read ? ToSnmpValues(counters) : null });
        }

        /// <summary>
        /// Ends the accounting loop of the session; the accounting thread sends the final counters
        /// once the device is idle.
        /// </summary>
        public override Task<Empty> stopSNMPMonitoring(StopSnmpRequest request, ServerCallContext context)
        {
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(PeerIp(context));
            ITerminalSession session = dalvoVia == null ? null : DataBase.TerminalSessionFactory.FindSession(dalvoVia);
            if (session != null)
            {
                session.ActiveSnmpAccounting = false;
            }
            return Task.FromResult(new Empty());
        }

        /// <summary>
        /// Books what the terminal reports on the user's balance: the amount it sends, else the
        /// counts of FormatInfo priced by the terminal's price table.
        /// </summary>
        public override Task<TransactionResponse> sendTransactionData(TransactionInfo request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            ITerminalSession session = dalvoVia == null ? null : DataBase.TerminalSessionFactory.FindSession(dalvoVia);
            IUser user = GetSessionUser(session);
            if (user == null)
            {
                return Task.FromResult(new TransactionResponse() { Result = TransactionResult.Error, ErrorCode = 1, ErrorMsg = "No session" });
            }
            int amount = request.Amount;
            if (amount == 0 && request.FormatInfo != null)
            {
                IQueue target = dalvoVia.TargetQueue.IsNull ? null : DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
                IPriceTable p = DataBase.PriceTableFactory.GetForQueueOrDefault(target);
                FormatInfo f = request.FormatInfo;
                if (p != null)
                {
                    amount = f.CopySmallBW * p.CopyA4 + f.CopyLargeBW * p.CopyA3 + f.PrintSmallBW * p.PrintA4 + f.PrintLargeBW * p.PrintA3
                        + f.CopySmallColor * p.CopyA4Color + f.CopyLargeColor * p.CopyA3Color + f.PrintSmallColor * p.PrintA4Color + f.PrintLargeColor * p.PrintA3Color
                        + f.Scan4Mail * p.Scan4Mail + f.Scan4Network * p.Scan4Net + f.Sendfax * p.SendFax + f.Receivefax * p.ReceiveFax;
                }
            }
            if (request.CostCenter != null && !string.IsNullOrEmpty(request.CostCenter.Project))
            {
                session.Login(request.CostCenter.Project, request.CostCenter.Subproject);
                user.ProjectSettings.LastProject = request.CostCenter.Project;
                user.ProjectSettings.LastSubproject = request.CostCenter.Subproject;
            }
            int previous = user.Balance.Value;
            user.Balance.Value = previous - amount;
            session.AmountBooked += amount;
            session.NewBalance = user.Balance.Value;
            DataBase.ActivityFactory.Create(ActivityType.ReduceBalance, user, amount, user.Balance.Value, previous, "DalvoVia - " + ip);
            Logger.General().Info(ip, "Transaction of {0} booked for '{1}', balance {2}", amount, user.Name, user.Balance.Value);
            return Task.FromResult(new TransactionResponse() { Result = TransactionResult.Ok, NewBalance = user.Balance.Value });
        }

        public override Task<Empty> payScanResult(PayScanResponse request, ServerCallContext context)
        {
            Logger.General().Info(PeerIp(context), "Pay scan result {0} for session {1}", request.Result, request.SessionId);
            return Task.FromResult(new Empty());
        }

        #endregion

        #region print jobs

        public override Task<PrintJobList> getPrintJobList(Empty request, ServerCallContext context)
        {
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(PeerIp(context));
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            PrintJobList list = new PrintJobList();
            if (user == null)
            {
                list.ErrorCode = 1;
                list.ErrorMsg = "No session";
                return Task.FromResult(list);
            }
            foreach (IJob job in new DalvoViaPrinting(dalvoVia, user).GetJobs(false))
            {
                bool large = job.Format == PaperFormat.A3;
                int bw = job.PagesBw;
                int color = job.PagesColor;
                list.PrintJobs.Add(new PrintJob()
                {
                    JobId = job.JobId,
                    JobType = PrintJobType.Print,
                    JobStatus = PrintJobStatus.Printable,
                    DocName = job.DocumentName ?? string.Empty,
                    PrintTimestamp = new DateTimeOffset(job.Created).ToUnixTimeMilliseconds(),
                    DeleteEnabled = true,
                    PagesSmallBW = large ? 0 : bw,
                    PagesLargeBW = large ? bw : 0,
                    PagesSmallColor = large ? 0 : color,
                    PagesLargeColor = large ? color : 0,
                    AmountCopies = job.Copies < 1 ? 1 : job.Copies,
                    Duplex = job.Duplex,
                });
            }
            return Task.FromResult(list);
        }

        public override Task<ReleasePrintJobResponse> releasePrintJob(ReleasePrintJobRequest request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            if (user == null || dalvoVia.TargetQueue.IsNull)
            {
                return Task.FromResult(new ReleasePrintJobResponse() { Result = ReleasePrintJobResult.Error, ErrorCode = 1, ErrorMsg = user == null ? "No session" : "No target queue" });
            }
            try
            {
                DalvoViaPrinting printing = new DalvoViaPrinting(dalvoVia, user);
                List<IJob> jobs = printing.GetJobs(false).Where(j => request.JobIds.Contains(j.JobId)).ToList();
                printing.ReleaseJobs(jobs);
                Logger.General().Info(ip, "{0} jobs released for '{1}'", jobs.Count, user.Name);
                return Task.FromResult(new ReleasePrintJobResponse() { Result = ReleasePrintJobResult.Ok });
            }
            catch (Exception e)
            {
                Logger.General().Error(ip, e);
                return Task.FromResult(new ReleasePrintJobResponse() { Result = ReleasePrintJobResult.Error, ErrorCode = 2, ErrorMsg = e.Message });
            }
        }

        public override Task<DeletePrintJobResponse> deletePrintJob(DeletePrintJobRequest request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            if (user == null)
            {
                return Task.FromResult(new DeletePrintJobResponse() { Result = DeletePrintJobResult.Error, ErrorCode = 1, ErrorMsg = "No session" });
            }
            List<IJob> jobs = new DalvoViaPrinting(dalvoVia, user).GetJobs(false).Where(j => request.JobIds.Contains(j.JobId)).ToList();
            new JobRemover().DeleteJobsNoSourceLog(jobs, EcoReason.DeletedByUser);
            Logger.General().Info(ip, "{0} jobs deleted for '{1}'", jobs.Count, user.Name);
            return Task.FromResult(new DeletePrintJobResponse() { Result = DeletePrintJobResult.Ok });
        }

        /// <summary>
        /// Cancels at the print manager the jobs of the session's user that are printing on the
        /// terminal's target queue.
        /// </summary>
        public override Task<Empty> cancelActivePrintJobs(Empty request, ServerCallContext context)
        {
            string ip = PeerIp(context);
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(ip);
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            IQueue queue = user == null || dalvoVia.TargetQueue.IsNull ? null : DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
            IMonitor monitor = queue == null ? null : DataBase.MonitorFactory.FindByOID(queue.MonitorID);
            if (monitor != null)
            {
                quaravan.Core.PrinterManager.PrinterManagerConnector pmc = new quaravan.Core.PrinterManager.PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                IJob job;
                while ((job = DataBase.JobFactory.FindOneForSnmpAccounting(queue.Oid)) != null && job.UserOid == user.Oid)
                {
                    Logger.General().Info(ip, "Cancel job {0}", job.JobId);
                    pmc.CancelDirectJob(job, queue);
                    DataBase.JobFactory.Delete(job);
                }
            }
            return Task.FromResult(new Empty());
        }

        #endregion

        #region cost centres

        public override Task<SearchCostCenterResponse> searchCostCenter(SearchCostCenterRequest request, ServerCallContext context)
        {
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(PeerIp(context));
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            SearchCostCenterResponse response = new SearchCostCenterResponse();
            if (user == null)
            {
                response.ErrorCode = 1;
                response.ErrorMsg = "No session";
                return Task.FromResult(response);
            }
            string pattern = request.SearchPattern == null ? null : request.SearchPattern.Project;
            long count = 0;
            response.CostCenterList.AddRange(GetCostCenters(user, pattern, request.TransferAll ? 0 : request.TransferCount, ref count));
            response.NumAllCostCenters = (int)count;
            return Task.FromResult(response);
        }

        public override Task<AddCostCenterResponse> addCostCenter(CostCenter request, ServerCallContext context)
        {
            IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindByIp(PeerIp(context));
            IUser user = dalvoVia == null ? null : GetSessionUser(DataBase.TerminalSessionFactory.FindSession(dalvoVia));
            if (user == null || string.IsNullOrEmpty(request.Project))
            {
                return Task.FromResult(new AddCostCenterResponse() { Result = AddCostCenterResult.Error, ErrorCode = 1, ErrorMsg = user == null ? "No session" : "No project" });
            }
            IProject project = DataBase.ProjectFactory.FindByName(request.Project, true);
            if (project != null && (string.IsNullOrEmpty(request.Subproject) || project.Subprojects.Any(s => string.Equals(s.Name, request.Subproject, StringComparison.OrdinalIgnoreCase))))
            {
                return Task.FromResult(new AddCostCenterResponse() { Result = AddCostCenterResult.AlreadyExist, CostCenter = request });
            }
            if (project == null)
            {
                project = DataBase.ProjectFactory.Create(request.Project, request.Description, false);
                user.ProjectSettings.ProjectIds.Add(project.Oid);
            }
            if (!string.IsNullOrEmpty(request.Subproject))
            {
                project.AddSubproject(request.Subproject, request.Description);
            }
            return Task.FromResult(new AddCostCenterResponse() { Result = AddCostCenterResult.Ok, CostCenter = new CostCenter(request) { Id = project.Oid.ToString() } });
        }

        private static List<CostCenter> GetCostCenters(IUser user, string pattern, int limit)
        {
            long count = 0;
            return GetCostCenters(user, pattern, limit, ref count);
        }

        /// <summary>
        /// The user's and the global projects, one entry per project and one per subproject.
        /// </summary>
        private static List<CostCenter> GetCostCenters(IUser user, string pattern, int limit, ref long count)
        {
            List<CostCenter> list = new List<CostCenter>();
            foreach (IProject p in DataBase.ProjectFactory.GetUserAndGlobal(user.ProjectSettings.ProjectIds, pattern, 0, limit, ref count))
            {
                list.Add(new CostCenter() { Id = p.Oid.ToString(), Project = p.Name, Description = p.Description ?? string.Empty });
                foreach (ISubproject s in p.Subprojects)
                {
                    list.Add(new CostCenter() { Id = p.Oid.ToString(), Project = p.Name, Subproject = s.Name, Description = s.Description ?? string.Empty });
                }
            }
            return list;
        }

        #endregion

        #region helpers

        /// <summary>
        /// "ipv4:10.0.0.5:51234" or "ipv6:[::1]:51234" gives the address alone.
        /// </summary>
        internal static string PeerIp(ServerCallContext context)
        {
            string peer = context.Peer ?? string.Empty;
            int colon = peer.IndexOf(':');
            string address = colon >= 0 ? peer.Substring(colon + 1) : peer;
            int port = address.LastIndexOf(':');
            if (port > 0)
            {
                address = address.Substring(0, port);
            }
            return address.Trim('[', ']');
        }

        private static IUser GetSessionUser(ITerminalSession session)
        {
            return session == null || session.UserId == null || session.UserId.IsNull ? null : DataBase.UserFactory.FindByOID(session.UserId);
        }

        private static Pricetable ToPricetable(IPriceTable p)
        {
            string symbol = Config.CurrencySymbol ?? string.Empty;
            return new Pricetable()
            {
                Name = p.Name ?? string.Empty,
                CopySmallBW = p.CopyA4,
                CopyLargeBW = p.CopyA3,
                PrintSmallBW = p.PrintA4,
                PrintLargeBW = p.PrintA3,
                CopySmallColor = p.CopyA4Color,
                CopyLargeColor = p.CopyA3Color,
                PrintSmallColor = p.PrintA4Color,
                PrintLargeColor = p.PrintA3Color,
                Scan4Mail = p.Scan4Mail,
                Scan4Network = p.Scan4Net,
                Sendfax = p.SendFax,
                Receivefax = p.ReceiveFax,
                DecimalPlaces = Config.CurrencyDigitsAfterDecimal,
                Currency = symbol.Contains("$") ? DraroRa.Currency.Dollar : symbol.ToUpper().Contains("CHF") ? DraroRa.Currency.Chf : DraroRa.Currency.Euro,
                PlotterUnitPrice = p.PlotterUnitPrice,
            };
        }

        private static Language ToLanguage(Lang lang)
        {
            if (lang == Languages.Deutsch) return Language.De;
            if (lang == Languages.Spanish) return Language.Es;
            if (lang == Languages.French) return Language.Fr;
            if (lang == Languages.Italian) return Language.It;
            return Language.En;
        }

        #endregion
    }
}
