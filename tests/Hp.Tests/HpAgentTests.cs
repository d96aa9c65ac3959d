using System;
using System.Linq;
using HpDeviceStandIn;
using OXPd.Domain.Job;
using OXPd.Domain.Media;
using OXPd.Domain.Statistics;
using OXPd.Service.AuthenticationAgent;
using OXPd.Service.QuotaAgent;
using OXPd.Service.Scan;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.Hp;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.HpJob;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Hp.Tests
{
    [Collection("hp")]
    public class HpAgentTests
    {
        private readonly HpFixture hp;

        public HpAgentTests(HpFixture hp)
        {
            this.hp = hp;
            hp.Install();
        }

        // 001's auto-configuration registers the product's agents on the device: authentication,
        // authorization, statistics pointing at 003's services with the device's address as
        // context, the card readers it owns, the Print/Copy/Scan buttons opening the product's
        // panel pages; and reads the device's identity and permissions.
        [Fact]
        public void AutoConfigurationRegistersTheAgentsOnTheDevice()
        {
            DeviceState device = hp.Device.State;
            string services = "http://127.0.0.1:" + quaravan.Core.App.Config.HpServicePort;
            lock (device.Lock)
            {
                var agent = Assert.Single(device.AuthenticationAgents);
                Assert.Equal(services + "/AuthenticationAgent/AuthenticationAgentService.svc", agent.authenticationAgent.uri);
                Assert.Equal(HpFixture.Ip, agent.serverContextId);
                Assert.Equal(hp.Hp.AuthenticationGuid, agent.id);
                Assert.Equal(services + "/AuthorizationAgent/AuthorizationAgentService.svc", device.Authorization.authorizationAgent.uri);
                Assert.Equal(hp.Hp.AuthenticationGuid, device.Authorization.defaultSignInMethod);
                var statistics = Assert.Single(device.StatisticsAgents);
                Assert.Equal(services + "/StatisticsAgent/StatisticsAgentService.svc", statistics.statisticsAgent.uri);
                Assert.NotEmpty(device.OwnedAccessories);
                Assert.All(device.OwnedAccessories, a => Assert.Equal(services + "/Accessories/AccessoriesServiceCallback.svc", a.callback.uri));
                Assert.Equal(new[] { hp.Hp.TopLevelButtonPrintId, hp.Hp.TopLevelButtonCopyId, hp.Hp.TopLevelButtonScanId }, device.TopLevelButtons.Select(b => b.id).ToArray());
                Assert.Equal(new[] { "printjobs", "copy", "scan" }, device.TopLevelButtons.Select(b => b.browserTarget.webApplication.uri.Split('=').Last()).ToArray());
                Assert.All(device.TopLevelButtons, b => Assert.NotEmpty(b.icon));
            }
            Assert.True(hp.Hp.IsConfigured);
            Assert.Equal(device.SerialNumber, hp.DeviceRecord.Object.SerialNumber);
            Assert.Equal(DeviceState.Permissions.Length, hp.Hp.Permissions.Count(p => DeviceState.Permissions.Any(d => d[0] == p.Guid)));
        }

        // Deleting an HP device from the product uninstalls the product from it first: its
        // sign-in and statistics agents, its authorization and quota settings and its panel
        // buttons leave the device; then the device's sessions, permissions and record are
        // deleted. (The device is installed again for the other tests.)
        [Fact]
        public void DeletingTheDeviceUninstallsTheProductFromIt()
        {
            DeviceState device = hp.Device.State;
            hp.OkSession = hp.Session.Object;
            hp.Deleted.Clear();
            try
            {
                Remover.DeleteHpDevice("admin", hp.DeviceRecord.Object);

                lock (device.Lock)
                {
                    Assert.Empty(device.AuthenticationAgents);
                    Assert.Empty(device.StatisticsAgents);
                    Assert.Empty(device.TopLevelButtons);
                    Assert.Null(device.Authorization);
                    Assert.Null(device.Quota);
                }
                Assert.False(hp.Hp.IsConfigured);
                Assert.Equal(new[] { "session session-1", "permissions", "device" }, hp.Deleted);
            }
            finally
            {
                hp.Install(again: true);
            }
        }

        // Panel sign-in by PIN: the panel's PIN check signs the user in on the device (an HP
        // session, the device's sign-in prompt reserved); the device then asks the agent, which
        // answers the user's identity and language. A wrong PIN is refused and leaves no session,
        // so the agent refuses the device's sign-in with the product's text.
        [Fact]
        public void PanelSignInByPinIsAcceptedAndAWrongPinRefused()
        {
            hp.OkSession = null;
            Assert.Throws<AuthException>(() => new Authentication().AuthenticateByPin("0000"));
            PostPromptResult refused = hp.Driver.SignIn();
            Assert.Equal(PostPromptResultCode.Canceled, refused.resultCode);
            Assert.Null(refused.authenticationInfo);
            Assert.Contains(HpFixture.Ip, refused.failureMessage);

            IUser user = new Authentication().AuthenticateByPin(HpFixture.Pin);
            HpLoginLogout.LoginEmbedded(hp.DeviceRecord.Object, user, true, HpLoginCaller.AjaxLogin);
            PostPromptResult accepted = hp.Driver.SignIn();
            Assert.Equal(PostPromptResultCode.Succeeded, accepted.resultCode);
            Assert.Equal("alice", accepted.authenticationInfo.authenticatedUserInfo.userName);
            Assert.Equal("Alice Example", accepted.authenticationInfo.authenticatedUserInfo.displayName);
            Assert.Equal("en-US", accepted.authenticationInfo.userPreferences.languageCode);
            Assert.Equal(hp.Device.State.AuthenticationContextId, hp.Hp.AuthenticationContextIdNoRefresh);
        }

        // Sign-out at the panel: the agent logs the session out. The user pays by balance, so the
        // copy job and the print job still running are cancelled on the device (the print job over
        // IPP); the device's sign-in is released and its user session ended; the session is
        // deleted with its HP jobs.
        [Fact]
        public void SignOutEndsTheSessionOnTheDevice()
        {
            DeviceState device = hp.Device.State;
            hp.OkSession = hp.Session.Object;
            lock (device.Lock) device.AuthenticationContextId = "signed-in";
            hp.Driver.SignIn();
            lock (hp.HpJobs) hp.HpJobs.Clear();
            hp.NewHpJob("copy-running", HpJobType.COPY).Status = HpJobStatus.Printing;
            var printJob = new OXPd.Helpers.IppRequest();
            printJob.SetOperationId(OXPd.Helpers.IppConstants.IppOperation.IPP_PRINT_JOB);
            printJob.Data = new byte[] { 0x25, 0x50, 0x44, 0x46 };
            hp.Device.Ipp.Answer(printJob.ToArray());
            var printing = hp.Device.Ipp.Jobs.Last();
            printing.State = OXPd.Helpers.IppConstants.IppJobState.IPP_JOB_PROCESSING;
            IHpJob print = hp.NewHpJob("print-running", HpJobType.PRINT);
            print.Status = HpJobStatus.Printing;
            print.HpPrintJobId = printing.Id;
            int ended, deleted = hp.DeletedSessions;
            lock (device.Lock)
            {
                device.CopyJobs["copy-running"] = new OXPd.Service.Copy.CopyJobStatus { resultCode = OXPd.Service.Copy.JobResultCode.Active };
                ended = device.EndedUserSessions;
            }

            hp.Driver.SignOut();

            Assert.True(Within(20, () => hp.DeletedSessions == deleted + 1));
            Assert.Null(hp.OkSession);
            lock (hp.HpJobs) Assert.Empty(hp.HpJobs);
            lock (device.Lock)
            {
                Assert.Equal(OXPd.Service.Copy.JobResultCode.Canceled, device.CopyJobs["copy-running"].resultCode);
                Assert.Equal(OXPd.Helpers.IppConstants.IppJobState.IPP_JOB_CANCELED, printing.State);
                Assert.Null(device.AuthenticationContextId);
                Assert.True(device.EndedUserSessions > ended);
            }
            Assert.Equal(HpPage.UNKNOWN, hp.Hp.LastPage);
        }

        // The licence check stays in force at the panel: on a device neither licensed nor in
        // trial the sign-in is refused and the session there is logged out. A device the product
        // does not know is refused too.
        [Fact]
        public void SignInIsRefusedOnAnUnlicensedOrUnknownDevice()
        {
            hp.OkSession = hp.Session.Object;
            lock (hp.HpJobs) hp.HpJobs.Clear();
            int deleted = hp.DeletedSessions;
            PostPromptResult unlicensed;
            hp.DeviceRecord.On("IsLicensedOrTrial", a => false);
            try
            {
                unlicensed = hp.Driver.SignIn();
            }
            finally
            {
                hp.DeviceRecord.On("IsLicensedOrTrial", a => true);
            }
            PostPromptResult unknown = null;
            HpDevice.Call<IAuthenticationAgentService>("http://127.0.0.1:" + Config.HpServicePort + "/AuthenticationAgent/AuthenticationAgentService.svc",
                c => unknown = c.GetPostPromptResult("context-1", "en-US", "192.0.2.1"));

            Assert.Equal(PostPromptResultCode.Canceled, unlicensed.resultCode);
            Assert.Null(unlicensed.authenticationInfo);
            Assert.Contains(string.Format(quaravan.Core.Misc.Text.GetText("hp.general.no_license"), HpFixture.Ip), unlicensed.failureMessage);
            Assert.Equal(deleted + 1, hp.DeletedSessions);
            Assert.Equal(PostPromptResultCode.Canceled, unknown.resultCode);
            Assert.Contains(string.Format(quaravan.Core.Misc.Text.GetText("hp.general.error.unknown_device"), "192.0.2.1"), unknown.failureMessage);
        }

        // A user paying by balance with nothing left is not signed in on the device: the panel is
        // sent to the product's message page telling so.
        [Fact]
        public void UserWithoutBalanceIsShownTheMessageAndNotSignedIn()
        {
            DeviceState device = hp.Device.State;
            hp.OkSession = null;
            hp.Hp.LastPage = HpPage.UNKNOWN;
            hp.Session.Set("BudgetTotal", 0);
            lock (device.Lock) device.AuthenticationContextId = null;

            try
            {
                HpLoginLogout.LoginEmbedded(hp.DeviceRecord.Object, hp.User.Object, true, HpLoginCaller.AjaxLogin);
            }
            finally
            {
                hp.Session.Set("BudgetTotal", 1234);
            }

            lock (device.Lock)
            {
                Assert.Null(device.AuthenticationContextId);
                Assert.Contains("/?page=message&context=user_has_no_balance&message_type=INFO", device.UiContexts[device.CurrentUiContextId]);
            }
            Assert.Equal(HpPage.MESSAGE, hp.Hp.LastPage);
        }

        private static bool Within(int seconds, Func<bool> condition)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(100))
                if (condition()) return true;
            return condition();
        }

        // Card login: the card reader plugged into the device is opened and read by 003's
        // accessories callback; the key reports of a swiped card are joined into its number and
        // its user is signed in on the device (HP session, sign-in prompt reserved).
        [Fact]
        public void SwipedCardSignsItsUserIn()
        {
            hp.OkSession = null;
            DeviceState device = hp.Device.State;
            lock (device.Lock) device.AuthenticationContextId = null;
            string reader = hp.Driver.ConnectCardReader(2520, 1040);
            Assert.True(Within(20, () => { lock (device.Lock) return device.HidReading.ContainsKey(reader); }));

            hp.Driver.SwipeCard(reader, HpFixture.Card);

            Assert.True(Within(20, () => hp.OkSession != null));
            Assert.True(Within(20, () => { lock (device.Lock) return device.AuthenticationContextId != null; }));
        }

        // A card swiped while its user is signed in signs the user out; an unknown card, with
        // card self-assignment on, opens the panel's self-assignment page for that card.
        [Fact]
        public void SwipedCardSignsOutItsUserAndAnUnknownCardOpensSelfAssignment()
        {
            DeviceState device = hp.Device.State;
            string reader = hp.Driver.ConnectCardReader(2520, 1040);
            Assert.True(Within(20, () => { lock (device.Lock) return device.HidReading.ContainsKey(reader); }));
            hp.OkSession = hp.Session.Object;
            lock (hp.HpJobs) hp.HpJobs.Clear();
            int deleted = hp.DeletedSessions;

            hp.Driver.SwipeCard(reader, HpFixture.Card);
            Assert.True(Within(20, () => hp.DeletedSessions == deleted + 1));

            hp.OkSession = null;
            hp.Hp.LoginMethodCard = true;
            hp.DeviceRecord.Set("CardAssign", true);
            hp.Driver.SwipeCard(reader, "12345678");
            Assert.True(Within(20, () => { lock (device.Lock) return device.UiContexts.Values.Any(p => p.EndsWith("/?page=card_self_assignment&card_id=12345678")); }));
            Assert.Equal(HpPage.CARD_SELF_ASSIGNMENT, hp.Hp.LastPage);
        }

        // Copy and scan at the panel: the job the product starts on the device reports its end to
        // 003's copy or scan callback, which marks the session's HP job printed.
        [Fact]
        public void CopyAndScanJobEndsMarkTheHpJobsPrinted()
        {
            hp.OkSession = hp.Session.Object;
            new HpConnector(hp.DeviceRecord.Object).CopyStart(hp.Session.Object);
            new HpConnector(hp.DeviceRecord.Object).ScanStart(hp.Session.Object, HpJobType.SCAN_4_MAIL);

            IHpJob copy, scan;
            lock (hp.HpJobs) copy = Assert.Single(hp.HpJobs.Values, j => j.Type == HpJobType.COPY);
            lock (hp.HpJobs) scan = Assert.Single(hp.HpJobs.Values, j => j.Type == HpJobType.SCAN_4_MAIL);
            Assert.True(Within(20, () => copy.Status == HpJobStatus.Printed));
            Assert.True(Within(20, () => scan.Status == HpJobStatus.Printed));
        }

        // A scan cancelled at the device: the device's event marks its HP job cancelled, and the
        // job is removed after the configured wait.
        [Fact]
        public void CancelledScanJobIsRemovedAfterTheWait()
        {
            hp.OkSession = hp.Session.Object;
            Config.HpScanCanceledWaitDeleteHpJob = 300;
            IHpJob scan = hp.NewHpJob("scan-cancelled", HpJobType.SCAN_4_NET);
            var cancelled = new ScanJobEventData { jobId = "scan-cancelled", serverContextId = HpFixture.Ip, status = new ScanJobStatus { resultCode = ResultCode.CANCEL } };

            HpDevice.Call<IScanServiceCallback>("http://127.0.0.1:" + Config.HpServicePort + "/Scan/ScanServiceCallback.svc", c => c.ScanJobEvent(cancelled));

            Assert.True(Within(20, () => scan.Status == HpJobStatus.Cancelled));
            Assert.True(Within(20, () => { lock (hp.HpJobs) return !hp.HpJobs.ContainsKey("scan-cancelled"); }));
        }

        // The copy page's options (HpCopyGetBasicOptions), read from the device at auto-configuration: a user without colour
        // copy permission is offered the device's colour modes but Auto and Color (default the first left), a user with it all of them.
        [Fact]
        public void CopyOptionsOfferColourOnlyWithThePermission()
        {
            hp.GrantedKeys.Clear();
            Newtonsoft.Json.Linq.JObject options = new HpConnector(hp.DeviceRecord.Object).CopyGetDeviceOptions(hp.Session.Object, hp.DeviceRecord.Object);
            Assert.Equal(new[] { "Black", "Gray" }, Newtonsoft.Json.Linq.JObject.Parse((string)options["copyOptionsProfile"])["colorMode"].Select(m => (string)m));
            Assert.Equal("Black", (string)Newtonsoft.Json.Linq.JObject.Parse((string)options["defaultCopyOptions"])["colorMode"]);

            hp.GrantedKeys.Add("make_a_color_copy");
            options = new HpConnector(hp.DeviceRecord.Object).CopyGetDeviceOptions(hp.Session.Object, hp.DeviceRecord.Object);
            Assert.Contains("Color", Newtonsoft.Json.Linq.JObject.Parse((string)options["copyOptionsProfile"])["colorMode"].Select(m => (string)m));
        }

        // Authorization: the device's permissions are read back from the device and each one the
        // user's rights allow (mapped to the product's permission keys) is answered by its id.
        [Fact]
        public void AuthorizationAnswersTheUsersPermissions()
        {
            hp.OkSession = hp.Session.Object;
            hp.GrantedKeys.Clear();
            hp.GrantedKeys.Add(HpPermission.GetKeyFromName("Copy"));
            hp.Driver.SignIn();

            var result = hp.Driver.Authorize();

            string copy = DeviceState.Permissions.Single(p => p[1] == "Copy")[0];
            Assert.Equal(new[] { copy }, result.userPermissionSet);
            Assert.Equal(HpPage.MFP, hp.Hp.LastPage);
        }

        // Quota: after sign-in the panel shows the user's balance; before a print job the device
        // gets the balance as its credit limit and the price table's prices per impression.
        [Fact]
        public void QuotaIsAnsweredFromTheUsersBalance()
        {
            hp.OkSession = hp.Session.Object;
            hp.Session.Set("BudgetTotal", 1234);
            hp.Driver.SignIn();

            string credits = hp.Driver.PostAuthCredits().creditsString;
            StartJobPrePromptResult limits = hp.Driver.StartJob("quota-1", hp.Driver.Job(JobCategory.Print, JobDataSource.NetworkIO, JobDestination.PrintEngine));

            Assert.Contains(new quaravan.Core.Misc.Currency.CurrencyBuilder().Create(1234, true), credits);
            Assert.Equal(PrePromptAction.Continue, limits.prePromptAction);
            Assert.Equal(1234, limits.jobProcessingLimits.totalCredits);
            Assert.Equal(10, limits.jobProcessingLimits.impressionCosts.defaultMonoSimplexImpressionCost);
            Assert.Equal(40, limits.jobProcessingLimits.impressionCosts.defaultColorSimplexImpressionCost);
            Assert.Equal(20, limits.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].monoSimplexImpressionCost);
        }

        // Statistics of a copy and of a scan: the copy (a print from the scanner) is booked as a
        // copy record priced from the copy prices, the scan to e-mail as a scan record priced per
        // scanned sheet; the copy's HP job is removed once booked.
        [Fact]
        public void CopyAndScanStatisticsAreBookedAsTheirRecords()
        {
            hp.OkSession = hp.Session.Object;
            hp.Driver.SignIn();
            lock (hp.Records) hp.Records.Clear();
            hp.NewHpJob("copy-done", HpJobType.COPY);
            var sheets = new[] { new PrintedSheetSet { count = 2, frontImpressionClassification = ImpressionClassification.Color, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex } };

            hp.Driver.EndJob("copy-done", hp.Driver.Statistics(JobCategory.Print, JobDataSource.Scanner, "copy", sheets, 0, JobDestination.PrintEngine));
            hp.Driver.EndJob("scan-done", hp.Driver.Statistics(JobCategory.DigitalSend, JobDataSource.Scanner, "scan", null, 4, JobDestination.Email));

            RecordData copy, scan;
            lock (hp.Records)
            {
                copy = Assert.Single(hp.Records, r => r.Item2 == RecordType.Copy).Item1;
                scan = Assert.Single(hp.Records, r => r.Item2 == RecordType.Scan).Item1;
            }
            Assert.Equal(2 * 45, copy.Cost);
            Assert.Equal(4, scan.ScanPages);
            Assert.Equal(4 * 3, scan.Cost);
            lock (hp.HpJobs) Assert.False(hp.HpJobs.ContainsKey("copy-done"));
        }

        // Quota at a job's edges: a job is stopped while the balance is below the device's overrun
        // limit; a finished job is answered with the balance text.
        [Fact]
        public void QuotaStopsAJobBelowTheOverrunBalanceAndReconcilesWithTheBalance()
        {
            hp.OkSession = hp.Session.Object;
            hp.Session.Set("BudgetTotal", 500);
            hp.Driver.SignIn();
            StartJobPrePromptResult stopped;
            hp.Hp.OverrunBalance = 600;
            try
            {
                stopped = hp.Driver.StartJob("quota-2", hp.Driver.Job(JobCategory.Print, JobDataSource.Scanner, JobDestination.PrintEngine));
            }
            finally
            {
                hp.Hp.OverrunBalance = 0;
            }
            ReconcileResult reconciled = hp.Driver.Reconcile("quota-2", 120, 120, 0, JobDoneStatus.Succeeded);

            string balance = new quaravan.Core.Misc.Currency.CurrencyBuilder().Create(500, true);
            Assert.Equal(PrePromptAction.Stop, stopped.prePromptAction);
            Assert.Contains(balance, stopped.message.body);
            Assert.Contains(balance, reconciled.creditsString);
        }

        // Per-sheet tracking: each sheet the device reports printed or scanned is charged to the
        // balance at once, its colour read from the sheet's impression classification, and the
        // price added to its HP job.
        [Fact]
        public void DeliveredSheetsAreChargedOneByOne()
        {
            hp.OkSession = hp.Session.Object;
            hp.Session.Set("BudgetTotal", 1234);
            lock (hp.Charges) hp.Charges.Clear();
            IHpJob print = hp.NewHpJob("print-sheets", HpJobType.PRINT);
            hp.NewHpJob("scan-sheets", HpJobType.SCAN_4_MAIL);
            Func<int, bool> charged = n => Within(20, () => { lock (hp.Charges) return hp.Charges.Count == n; });

            hp.Driver.PrintedSheetsDelivered("print-sheets", new PrintedSheet { frontImpressionClassification = ImpressionClassification.Color, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex });
            Assert.True(charged(1));
            hp.Driver.PrintedSheetsDelivered("print-sheets", new PrintedSheet { frontImpressionClassification = ImpressionClassification.Monochrome, mediaSizeId = MediaSizeId.ISO_A3_297x420mm, plex = Plex.Simplex });
            Assert.True(charged(2));
            hp.Driver.ScannedSheetsDelivered("scan-sheets", new ScannedSheet { mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex });
            Assert.True(charged(3));

            lock (hp.Charges)
                Assert.Equal(new[] { Tuple.Create(40, HpJobType.PRINT), Tuple.Create(20, HpJobType.PRINT), Tuple.Create(3, HpJobType.SCAN_4_MAIL) }, hp.Charges);
            Assert.Equal(60, print.Price);
        }

        // Several sheets told in one notification: each is charged and added to its HP job by its
        // own impression classification, a colour sheet at the colour price, a monochrome one at
        // the black and white price.
        [Fact]
        public void SheetsOfOneNotificationAreChargedByTheirOwnColour()
        {
            hp.OkSession = hp.Session.Object;
            hp.Session.Set("BudgetTotal", 1234);
            lock (hp.Charges) hp.Charges.Clear();
            IHpJob print = hp.NewHpJob("print-mixed", HpJobType.PRINT);

            hp.Driver.PrintedSheetsDelivered("print-mixed",
                new PrintedSheet { frontImpressionClassification = ImpressionClassification.Color, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex },
                new PrintedSheet { frontImpressionClassification = ImpressionClassification.Monochrome, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex });

            Assert.True(Within(20, () => { lock (hp.Charges) return hp.Charges.Count == 2; }));
            lock (hp.Charges)
                Assert.Equal(new[] { Tuple.Create(40, HpJobType.PRINT), Tuple.Create(10, HpJobType.PRINT) }, hp.Charges);
            Assert.Equal(50, print.Price);
        }

        // Statistics: a finished print job reported by the device is booked as a print record of
        // the signed-in user, its pages priced from the device's price table.
        [Fact]
        public void JobStatisticsAreBookedAsARecord()
        {
            hp.OkSession = hp.Session.Object;
            hp.Driver.SignIn();
            lock (hp.Records) hp.Records.Clear();
            var sets = new[]
            {
                new PrintedSheetSet { count = 3, frontImpressionClassification = ImpressionClassification.Monochrome, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Simplex },
                new PrintedSheetSet { count = 2, frontImpressionClassification = ImpressionClassification.Color, mediaSizeId = MediaSizeId.ISO_A4_210x297mm, plex = Plex.Duplex },
            };

            hp.Driver.EndJob("job-1", hp.Driver.Statistics(JobCategory.Print, JobDataSource.NetworkIO, "letter", sets, 0, JobDestination.PrintEngine));

            Tuple<RecordData, RecordType> booked;
            lock (hp.Records) booked = Assert.Single(hp.Records, r => r.Item2 == RecordType.Print);
            RecordData record = booked.Item1;
            Assert.Equal("alice", record.Username);
            Assert.Equal(HpFixture.Ip, record.Device);
            Assert.Equal("letter", record.DocumentName);
            Assert.Equal(new[] { 3, 2 }, record.Prints.Select(p => p.Pages).ToArray());
            Assert.Equal(new[] { false, true }, record.Prints.Select(p => p.Color).ToArray());
            Assert.Equal(3 * 10 + 2 * 40, record.Cost);
        }
    }
}
