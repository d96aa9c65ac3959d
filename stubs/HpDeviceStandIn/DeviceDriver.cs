// Stand-in for the HP device's own calls to the product (part of the HP device stand-in, see
// HpDevice.cs): plays the panel and the job engine toward the agents the product registered on the
// device (sign-in, authorization, quota, statistics, card reader, sign-out), each call sent to the
// URI and with the server context id of the registered record.
namespace HpDeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml;
    using System.Xml.Serialization;
    using OXPd.Common;
    using OXPd.Domain.Job;
    using OXPd.Domain.Security;
    using OXPd.Domain.Statistics;
    using OXPd.Service.Accessories;
    using OXPd.Service.AuthenticationAgent;
    using OXPd.Service.AuthorizationAgent;
    using OXPd.Service.QuotaAgent;
    using OXPd.Service.StatisticsAgent;

    public class DeviceDriver
    {
        private readonly DeviceState state;
        private uint ordinal;

        public DeviceDriver(HpDevice device)
        {
            state = device.State;
            LanguageCode = "en-US";
        }

        public string LanguageCode { get; set; }

        /// <summary>The context of the current panel sign-in, set by SignIn.</summary>
        public string AuthenticationContextId { get; private set; }

        /// <summary>The user the agent signed in, set by SignIn.</summary>
        public AuthenticatedUserInfo SignedInUser { get; private set; }

        private static TResult Ask<T, TResult>(string uri, Func<T, TResult> call)
        {
            TResult result = default(TResult);
            HpDevice.Call<T>(uri, c => { result = call(c); });
            return result;
        }

        private OXPd.Service.Authentication.AuthenticationAgentRecord AuthenticationAgent
        {
            get
            {
                lock (state.Lock)
                {
                    if (state.AuthenticationAgents.Count == 0)
                        throw new InvalidOperationException("No authentication agent is registered on the device");
                    return state.AuthenticationAgents[state.AuthenticationAgents.Count - 1];
                }
            }
        }

        /// <summary>
        /// The panel's sign-in: the pre-prompt check (when the agent asked for it; always with
        /// alwaysPrePrompt), then the post-prompt result. On success the signed-in user is kept for
        /// the job calls.
        /// </summary>
        public PostPromptResult SignIn(bool alwaysPrePrompt = true)
        {
            var agent = AuthenticationAgent;
            AuthenticationContextId = state.AuthenticationContextId ?? Guid.NewGuid().ToString();
            if (agent.enablePrePromptCheck || alwaysPrePrompt)
            {
                PrePromptResult pre = Ask<IAuthenticationAgentService, PrePromptResult>(agent.authenticationAgent.uri, c => c.GetPrePromptResult(AuthenticationContextId, LanguageCode, agent.serverContextId));
                if (pre == null || pre.resultCode != PrePromptResultCode.Succeeded)
                    return new PostPromptResult { resultCode = PostPromptResultCode.Canceled, failureMessage = "pre-prompt refused" };
            }
            PostPromptResult post = Ask<IAuthenticationAgentService, PostPromptResult>(agent.authenticationAgent.uri, c => c.GetPostPromptResult(AuthenticationContextId, LanguageCode, agent.serverContextId));
            SignedInUser = post != null && post.resultCode == PostPromptResultCode.Succeeded && post.authenticationInfo != null ? post.authenticationInfo.authenticatedUserInfo : null;
            return post;
        }

        /// <summary>The panel's sign-out, sent when the agent asked to be told.</summary>
        public void SignOut()
        {
            var agent = AuthenticationAgent;
            if (agent.enableSignoutNotification)
                HpDevice.Call<IAuthenticationAgentService>(agent.authenticationAgent.uri, c => c.SignOutNotification(AuthenticationContextId, agent.serverContextId));
            SignedInUser = null;
            AuthenticationContextId = null;
        }

        /// <summary>Asks the authorization agent which of the device's permissions the signed-in user has.</summary>
        public UserAuthorizationResult Authorize()
        {
            OXPd.Service.Authorization.ProxyConfiguration configuration;
            lock (state.Lock)
                configuration = state.Authorization;
            if (configuration == null)
                throw new InvalidOperationException("No authorization agent is configured on the device");
            UserAuthorizationData data = new UserAuthorizationData
            {
                extendedUserInfo = new ExtendedUserInfo { authenticatedUserInfo = SignedInUser, authenticationAgentId = AuthenticationAgent.id },
                requestedPermissions = DeviceState.Permissions.Select(p => p[0]).ToArray(),
            };
            return Ask<IAuthorizationAgentService, UserAuthorizationResult>(configuration.authorizationAgent.uri, c => c.AuthorizeUser(data, configuration.serverContextId));
        }

        private OXPd.Service.Quota.ProxyConfiguration QuotaConfiguration
        {
            get
            {
                lock (state.Lock)
                {
                    if (state.Quota == null)
                        throw new InvalidOperationException("No quota agent is configured on the device");
                    return state.Quota;
                }
            }
        }

        /// <summary>The text the panel shows after sign-in.</summary>
        public GetPostAuthCreditsStringResult PostAuthCredits()
        {
            var quota = QuotaConfiguration;
            return Ask<IQuotaAgentService, GetPostAuthCreditsStringResult>(quota.quotaAgent.uri, c => c.GetPostAuthCreditsString(SignedInUser, LanguageCode, quota.serverContextId));
        }

        /// <summary>The job about to start, as the device describes it to the quota agent.</summary>
        public JobData Job(JobCategory category, JobDataSource source, params JobDestination[] destinations)
        {
            return new JobData
            {
                applicationName = "stand-in panel",
                jobCategory = category,
                dataSource = source,
                destinations = destinations,
                timestamp = DateTime.Now,
                extendedUserInfo = new ExtendedUserInfo { authenticatedUserInfo = SignedInUser, authenticationAgentId = AuthenticationContextId },
            };
        }

        /// <summary>Before the job starts: the limits and prices it runs under, or a stop.</summary>
        public StartJobPrePromptResult StartJob(string quotaContextId, JobData jobData)
        {
            var quota = QuotaConfiguration;
            return Ask<IQuotaAgentService, StartJobPrePromptResult>(quota.quotaAgent.uri, c => c.GetStartJobPrePromptResult(quotaContextId, jobData, LanguageCode, quota.serverContextId));
        }

        /// <summary>After the job: what it cost, answered with the balance text.</summary>
        public ReconcileResult Reconcile(string quotaContextId, long totalJobCost, long monoCost, long colorCost, JobDoneStatus doneStatus)
        {
            var quota = QuotaConfiguration;
            return Ask<IQuotaAgentService, ReconcileResult>(quota.quotaAgent.uri, c => c.Reconcile(quotaContextId, totalJobCost, monoCost, colorCost, QuotaResult.Completed, doneStatus, doneStatus.ToString(), LanguageCode, quota.serverContextId));
        }

        private OXPd.Service.Statistics.StatisticsAgentRecord[] StatisticsAgents
        {
            get
            {
                lock (state.Lock)
                    return state.StatisticsAgents.ToArray();
            }
        }

        /// <summary>One element of the statistics namespace, with the prefix "jasi" the agents read.</summary>
        public static XmlElement JasiElement<T>(T value)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(OXPd.Helpers.StatisticsTranslator.JasiPrefix, OXPd.Helpers.StatisticsTranslator.JasiNamespace);
            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
            return document.DocumentElement;
        }

        /// <summary>The statistics of a finished job, as the device builds them.</summary>
        public JobStatisticsData Statistics(JobCategory category, JobDataSource source, string deviceJobName, PrintedSheetSet[] sheetSets, uint scannedSheets, params JobDestination[] destinations)
        {
            return new JobStatisticsData
            {
                extendedUserInfo = new ExtendedUserInfo { authenticatedUserInfo = SignedInUser, authenticationAgentId = AuthenticationContextId },
                jobInfo = new JobInfo
                {
                    applicationName = "stand-in panel",
                    deviceJobName = deviceJobName,
                    jobCategory = category,
                    jobDataSource = source,
                    jobDestinations = destinations,
                    jobDoneStatus = JobDoneStatus.Succeeded,
                    jobStartedTimestamp = new Timestamp { time = DateTime.Now.AddSeconds(-5) },
                    jobDoneTimestamp = new Timestamp { time = DateTime.Now },
                },
                printInfo = sheetSets == null ? null : new PrintInfo { printedSheetInfo = new PrintedSheetInfo { printedSheetSets = sheetSets } },
                scanInfo = category == JobCategory.DigitalSend ? new ScanInfo { totalSheets = scannedSheets } : null,
            };
        }

        /// <summary>A job ended: its statistics go to every registered statistics agent.</summary>
        public Ack[] EndJob(string jobId, JobStatisticsData statistics)
        {
            XMLElementContainer payload = new XMLElementContainer { Any = new[] { JasiElement(statistics) } };
            uint jobOrdinal = ++ordinal;
            return StatisticsAgents.Select(agent => Ask<IStatisticsAgentService, Ack>(agent.statisticsAgent.uri, c => c.EndJobNotification(state.SerialNumber, jobId, jobOrdinal, payload, agent.serverContextId))).ToArray();
        }

        /// <summary>Sheets leaving the printer, told to the agents that asked for it.</summary>
        public void PrintedSheetsDelivered(string jobId, params PrintedSheet[] sheets)
        {
            XMLElementContainer payload = new XMLElementContainer { Any = sheets.Select(s => JasiElement(s)).ToArray() };
            foreach (var agent in StatisticsAgents.Where(a => a.enablePrintedSheetDeliveredNotification))
                HpDevice.Call<IStatisticsAgentService>(agent.statisticsAgent.uri, c => c.PrintedSheetDeliveredNotification(state.SerialNumber, jobId, payload, agent.serverContextId));
        }

        /// <summary>Sheets scanned, told to the agents that asked for it.</summary>
        public void ScannedSheetsDelivered(string jobId, params ScannedSheet[] sheets)
        {
            XMLElementContainer payload = new XMLElementContainer { Any = sheets.Select(s => JasiElement(s)).ToArray() };
            foreach (var agent in StatisticsAgents.Where(a => a.enableScannedSheetDeliveredNotification))
                HpDevice.Call<IStatisticsAgentService>(agent.statisticsAgent.uri, c => c.ScannedSheetDeliveredNotification(state.SerialNumber, jobId, payload, agent.serverContextId));
        }

        /// <summary>
        /// A card reader of an owned vendor/product is plugged in: the owner is told its accessory
        /// context (the owner then opens it and starts reading). Returns the context id.
        /// </summary>
        public string ConnectCardReader(ushort vendorId, ushort productId)
        {
            OwnedAccessoryRecord record;
            lock (state.Lock)
                record = state.OwnedAccessories.FirstOrDefault(r => r.vendorId == vendorId && r.productId == productId);
            if (record == null)
                throw new InvalidOperationException("No owner registered for accessory " + vendorId + "/" + productId);
            string accessoryContextId = Guid.NewGuid().ToString();
            HpDevice.Call<IAccessoriesServiceCallback>(record.callback.uri, c => c.OwnedAccessoryEvent(new OwnedAccessoryEventData { accessoryContextId = accessoryContextId, serverContextId = record.serverContextId, eventCode = OwnedAccessoryEventCode.ContextCreated, vendorId = vendorId, productId = productId }));
            return accessoryContextId;
        }

        /// <summary>Keyboard usage code of one card character: a-z 0x04.., 1-9 0x1E.., 0 0x27.</summary>
        public static byte UsageCode(char c)
        {
            if (c >= 'a' && c <= 'z') return (byte)(c - 'a' + 0x04);
            if (c >= '1' && c <= '9') return (byte)(c - '1' + 0x1E);
            if (c == '0') return 0x27;
            throw new ArgumentException("No usage code for '" + c + "'");
        }

        /// <summary>
        /// A card on the reader being read: one HID report event per key (press then release),
        /// 50 ms apart, the last one with Enter (0x28), to the callback the reader reads for.
        /// </summary>
        public void SwipeCard(string accessoryContextId, string cardNumber)
        {
            WebResourceWithTimeout callback;
            string serverContextId;
            lock (state.Lock)
            {
                if (!state.HidReading.TryGetValue(accessoryContextId, out callback))
                    throw new InvalidOperationException("Nobody reads accessory " + accessoryContextId);
                serverContextId = state.OwnedAccessories.Select(r => r.serverContextId).FirstOrDefault();
            }
            List<byte> keys = cardNumber.ToLowerInvariant().Select(UsageCode).ToList();
            keys.Add(0x28);
            for (int i = 0; i < keys.Count; i++)
            {
                HidReportEventData data = new HidReportEventData
                {
                    accessoryContextId = accessoryContextId,
                    serverContextId = serverContextId,
                    ordinal = (uint)i,
                    timestamp = DateTime.Now,
                    reports = new[]
                    {
                        new HidReport { reportType = HidReportType.Input, data = new byte[] { 0, 0, keys[i], 0, 0, 0, 0, 0 } },
                        new HidReport { reportType = HidReportType.Input, data = new byte[8] },
                    },
                };
                HpDevice.Call<IAccessoriesServiceCallback>(callback.uri, c => c.HidReportEvent(data));
                // A reader reports key by key, some milliseconds apart.
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
