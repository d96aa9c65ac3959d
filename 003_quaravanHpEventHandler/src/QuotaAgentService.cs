/*
 * Answers a printer's quota-agent calls for a signed-in user's session by turning the stored
 * budget and price table into balance text and job limits. Every call starts from serverContextId,
 * which is looked up as the device's IP. It then finds the device's active session and that
 * session's user. The balance text after sign-in and after a job comes from the same localized
 * template. The pre-job call decides whether money mode applies, stops the job when the budget is
 * below the device's overrun balance, and otherwise sends per-side prices and a credit ceiling.
 * The private helper that logs the job data also supplies the job type used for pricing, and the
 * post-prompt calls only answer Stop.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Hp.EventHandler.Log;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using OXPd.Common;
using OXPd.Domain.Job;
using OXPd.Domain.Media;
using OXPd.Service.QuotaAgent;
using System;
using System.ServiceModel;

namespace quaravan.Hp.EventHandler
{
    public class QuotaAgentService : IQuotaAgentService
    {
        /// <summary>
        /// Builds the text shown after sign-in. The device, its HP settings, the session and the
        /// user are checked in that order, because each lookup needs the one before it. Any missing
        /// link ends the call early with the product name plus a localized error containing
        /// serverContextId, which is logged as an error. An exception is logged and null is
        /// returned instead of a result.
        /// </summary>
        [return: MessageParameter(Name = "result")]
        public GetPostAuthCreditsStringResult GetPostAuthCreditsString(OXPd.Domain.Security.AuthenticatedUserInfo authenticatedUserInfo, string languageCode, string serverContextId)
        {
            try
            {
                Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Info(serverContextId, "GetPostAuthCreditsString");

                var balance = string.Empty;
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                if (device == null)
                {
                    balance = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.unknown_device"), serverContextId);
                    Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, balance);
                    return new GetPostAuthCreditsStringResult() { creditsString = balance };
                }

                // The device must carry HP settings; the pre-job call later reads the overrun
                // values from this same HpOrNull object.
                if (device.HpOrNull == null)
                {
                    balance = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.hp_device"), serverContextId);
                    Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, balance);
                    return new GetPostAuthCreditsStringResult() { creditsString = balance };
                }

                // A session is required for the balance, and the user is then loaded through the
                // session's UserId.
                var hpSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (hpSession == null)
                {
                    balance = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.no_session"), serverContextId);
                    Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, balance);
                    return new GetPostAuthCreditsStringResult() { creditsString = balance };
                }

                var user = DataBase.UserFactory.FindByOID(hpSession.UserId);
                if (user == null)
                {
                    balance = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.unknown_user"), serverContextId);
                    Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, balance);
                    return new GetPostAuthCreditsStringResult() { creditsString = balance };
                }

                // In money mode the session's BudgetTotal is formatted as currency into the
                // balance template; otherwise a fixed text says the balance is not used, so no
                // amount is shown.
                if (HpTools.IsMoneyModeEnabled(device, user))
                {
                    balance = string.Format(Text.GetText("hp.panel.quota.balance"), new CurrencyBuilder().Create(hpSession.BudgetTotal, true));
                }
                else
                {
                    balance = Text.GetText("hp.panel.quota.balance_not_used");
                }

                Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Info(serverContextId, balance);
                return new GetPostAuthCreditsStringResult() { creditsString = balance };
            }
            catch (Exception ex)
            {
                Logger.General("GetPostAuthCreditsString", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Info(serverContextId, ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Decides before a job whether it may run and at what price. Unlike the sign-in text,
        /// these lookups are not null-checked, so a missing device, session or user surfaces as an
        /// exception. The catch logs it and returns null. The result starts as Continue, and one of
        /// three outcomes follows: unlimited, stopped, or priced with a credit ceiling.
        /// </summary>
        [return: MessageParameter(Name = "result")]
        public StartJobPrePromptResult GetStartJobPrePromptResult(string quotaContextId, JobData jobData, string languageCode, string serverContextId)
        {
            try
            {
                Logger.General("GetStartJobPrePromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Info(serverContextId, "GetStartJobPrePromptResult");
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                var ebxSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                var user = DataBase.UserFactory.FindByOID(ebxSession.UserId);
                // Each quota call refreshes the session's last-activity time, as the reconcile and
                // scan handlers also do.
                ebxSession.HpSession.LastActive = DateTime.Now;

                var result = new StartJobPrePromptResult();
                result.prePromptAction = PrePromptAction.Continue;

                // Called before the money-mode check, so the job data is logged for every job,
                // including those that then run without limits.
                var hpJobType = LogJobDataAndGetHpJobType(device, jobData);

                //cost without money
                if (!HpTools.IsMoneyModeEnabled(device, user))
                {
                    // Without money mode both impression credits are long.MaxValue and no
                    // totalCredits or costs are sent, so the job runs with no monetary ceiling.
                    result.prePromptAction = PrePromptAction.Continue;
                    result.jobProcessingLimits = new JobProcessingLimits();
                    result.jobProcessingLimits.colorImpressionCredits = long.MaxValue;
                    result.jobProcessingLimits.monoImpressionCredits = long.MaxValue;
                    result.message = null;
                    return result;
                }

                //service production blocked
                if (ebxSession.BudgetTotal < device.HpOrNull.OverrunBalance)
                {
                    // Reached when BudgetTotal is below the device's OverrunBalance. For example,
                    // a budget of -600 against an overrun balance of -500 stops here, while -300
                    // would go on to pricing. The dialog shows both amounts as currency.
                    result.prePromptAction = PrePromptAction.Stop;
                    result.message = new DialogMessage(Text.GetTextEwb("hp.message.page.title_warning"), string.Format(Text.GetTextEwb("hp.general.no_balance"), new CurrencyBuilder().Create(ebxSession.BudgetTotal, true), new CurrencyBuilder().Create(device.HpOrNull.OverrunBalance, true)));
                    return result;
                }

                //service production inside overrun
                var priceTable = DataBase.PriceTableFactory.GetForDeviceOrDefault(device);
                // Only the four job types the helper can return are handled, and each branch
                // creates jobProcessingLimits, which the lines after the branches rely on. Copy
                // charges A4 prices by default with the A4-equivalent factor switched on, and adds
                // one A3 entry with its own prices. Blank sides cost the mono price, and duplex
                // sides cost the same as simplex ones.
                if (hpJobType == HpJobType.COPY)
                {
                    result.jobProcessingLimits = new JobProcessingLimits();
                    result.jobProcessingLimits.impressionCosts = new ImpressionCosts();
                    result.jobProcessingLimits.impressionCosts.defaultBlankDuplexSideCost = priceTable.CopyA4;
                    result.jobProcessingLimits.impressionCosts.defaultBlankSimplexSideCost = priceTable.CopyA4;
                    result.jobProcessingLimits.impressionCosts.defaultColorDuplexImpressionCost = priceTable.CopyA4Color;
                    result.jobProcessingLimits.impressionCosts.defaultColorSimplexImpressionCost = priceTable.CopyA4Color;
                    result.jobProcessingLimits.impressionCosts.defaultMonoDuplexImpressionCost = priceTable.CopyA4;
                    result.jobProcessingLimits.impressionCosts.defaultMonoSimplexImpressionCost = priceTable.CopyA4;
                    result.jobProcessingLimits.impressionCosts.multiplyDefaultsByA4EquivalentFactor = true;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes = new ImpressionCostsByMediaSize[] { new ImpressionCostsByMediaSize() };
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].mediaSize = MediaSizeId.ISO_A3_297x420mm;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].blankDuplexSideCost = priceTable.CopyA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].blankSimplexSideCost = priceTable.CopyA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].colorDuplexImpressionCost = priceTable.CopyA3Color;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].colorSimplexImpressionCost = priceTable.CopyA3Color;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].monoDuplexImpressionCost = priceTable.CopyA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].monoSimplexImpressionCost = priceTable.CopyA3;
                }
                else if (hpJobType == HpJobType.PRINT)
                {
                    // Same layout as the copy branch, taking the Print columns of the price table.
                    result.jobProcessingLimits = new JobProcessingLimits();
                    result.jobProcessingLimits.impressionCosts = new ImpressionCosts();
                    result.jobProcessingLimits.impressionCosts.defaultBlankDuplexSideCost = priceTable.PrintA4;
                    result.jobProcessingLimits.impressionCosts.defaultBlankSimplexSideCost = priceTable.PrintA4;
                    result.jobProcessingLimits.impressionCosts.defaultColorDuplexImpressionCost = priceTable.PrintA4Color;
                    result.jobProcessingLimits.impressionCosts.defaultColorSimplexImpressionCost = priceTable.PrintA4Color;
                    result.jobProcessingLimits.impressionCosts.defaultMonoDuplexImpressionCost = priceTable.PrintA4;
                    result.jobProcessingLimits.impressionCosts.defaultMonoSimplexImpressionCost = priceTable.PrintA4;
                    result.jobProcessingLimits.impressionCosts.multiplyDefaultsByA4EquivalentFactor = true;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes = new ImpressionCostsByMediaSize[] { new ImpressionCostsByMediaSize() };
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].mediaSize = MediaSizeId.ISO_A3_297x420mm;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].blankDuplexSideCost = priceTable.PrintA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].blankSimplexSideCost = priceTable.PrintA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].colorDuplexImpressionCost = priceTable.PrintA3Color;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].colorSimplexImpressionCost = priceTable.PrintA3Color;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].monoDuplexImpressionCost = priceTable.PrintA3;
                    result.jobProcessingLimits.impressionCosts.impressionCostsByMediaSizes[0].monoSimplexImpressionCost = priceTable.PrintA3;
                }
                else if (hpJobType == HpJobType.SCAN_4_MAIL)
                {
                    // Scans use one flat Scan4Mail price for every kind of side, with no A3 entry
                    // and the A4-equivalent factor left unset.
                    result.jobProcessingLimits = new JobProcessingLimits();
                    result.jobProcessingLimits.impressionCosts = new ImpressionCosts();
                    result.jobProcessingLimits.impressionCosts.defaultBlankDuplexSideCost = priceTable.Scan4Mail;
                    result.jobProcessingLimits.impressionCosts.defaultBlankSimplexSideCost = priceTable.Scan4Mail;
                    result.jobProcessingLimits.impressionCosts.defaultColorDuplexImpressionCost = priceTable.Scan4Mail;
                    result.jobProcessingLimits.impressionCosts.defaultColorSimplexImpressionCost = priceTable.Scan4Mail;
                    result.jobProcessingLimits.impressionCosts.defaultMonoDuplexImpressionCost = priceTable.Scan4Mail;
                    result.jobProcessingLimits.impressionCosts.defaultMonoSimplexImpressionCost = priceTable.Scan4Mail;
                }
                else if (hpJobType == HpJobType.SCAN_4_NET)
                {
                    // Same as the mail scan branch, using the Scan4Net price.
                    result.jobProcessingLimits = new JobProcessingLimits();
                    result.jobProcessingLimits.impressionCosts = new ImpressionCosts();
                    result.jobProcessingLimits.impressionCosts.defaultBlankDuplexSideCost = priceTable.Scan4Net;
                    result.jobProcessingLimits.impressionCosts.defaultBlankSimplexSideCost = priceTable.Scan4Net;
                    result.jobProcessingLimits.impressionCosts.defaultColorDuplexImpressionCost = priceTable.Scan4Net;
                    result.jobProcessingLimits.impressionCosts.defaultColorSimplexImpressionCost = priceTable.Scan4Net;
                    result.jobProcessingLimits.impressionCosts.defaultMonoDuplexImpressionCost = priceTable.Scan4Net;
                    result.jobProcessingLimits.impressionCosts.defaultMonoSimplexImpressionCost = priceTable.Scan4Net;
                }

                // The credit ceiling holds back the cost of the device's overrun pages. The
                // calculator prices an A4 request from the device's price table with the arguments
                // shown, and that price times OverrunPages is taken off the budget. For example,
                // an A4 price of 5 with 10 overrun pages gives 50, so a budget of 200 yields
                // totalCredits of 150.
                PriceCalculator priceCalculator = new PriceCalculator();
                int a4Price = priceCalculator.GetPrintPriceTallezo(DataBase.PriceTableFactory.GetForDeviceOrDefault(device), 1, 1, 0, 0, true, PaperFormat.A4);
                int overrunPrice = a4Price * device.HpOrNull.OverrunPages;

                result.jobProcessingLimits.totalCredits = ebxSession.BudgetTotal - overrunPrice;
                // Color and mono credits stay unlimited, so only totalCredits bounds the job.
                result.jobProcessingLimits.colorImpressionCredits = long.MaxValue;
                result.jobProcessingLimits.monoImpressionCredits = long.MaxValue;
                result.message = null;
                result.creditsDisplayCriteria = new CreditsDisplayCriteria();
                // The balance template receives a placeholder token instead of an amount, so the
                // format string carries the token where the remaining credits belong.
                result.creditsDisplayCriteria.formatString = string.Format(Text.GetText("hp.panel.quota.balance"), "$$$TOTAL_CREDITS_REMAINING$");
                result.creditsDisplayCriteria.precision = (ushort)Config.CurrencyDigitsAfterDecimal;
                // The factor is 1 over 10 to the configured digit count. With 2 digits it is 0.01
                // and the precision is 2, so 1234 credits scale to 12.34.
                result.creditsDisplayCriteria.scalingFactor = (float)(1.0 / Math.Pow(10, Config.CurrencyDigitsAfterDecimal));
                // When the limit is reached the action is Stop, paired with a warning header and
                // the no-balance-limit text.
                result.jobProcessingLimits.limitReachedAction = LimitReachedAction.Stop;
                result.jobProcessingLimits.limitReachedMessage = new DialogMessage();
                result.jobProcessingLimits.limitReachedMessage.header = Text.GetTextEwb("hp.message.page.title_warning");
                result.jobProcessingLimits.limitReachedMessage.body = Text.GetTextEwb("hp.general.no_balance_limit");

                return result;
            }
            catch (Exception ex)
            {
                Logger.General("GetStartJobPrePromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, ex);
                return null;
            }
        }

        /// <summary>
        /// Always answers Stop and logs the call at error level; an exception on the way would give
        /// null.
        /// </summary>
        [return: MessageParameter(Name = "result")]
        public StartJobPostPromptResult GetStartJobPostPromptResult(string quotaContextId, JobData jobData, string languageCode, string serverContextId)
        {
            try
            {
                Logger.General("GetStartJobPostPromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, "GetStartJobPrePromptResult -> not used");
                return new StartJobPostPromptResult() { postPromptAction = PostPromptAction.Stop };
            }
            catch (Exception ex)
            {
                Logger.General("GetStartJobPostPromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, "GetStartJobPrePromptResult -> not used. Exception=" + ex);
                return null;
            }
        }

        /// <summary>
        /// Like the post-prompt start call, this always answers Stop after logging at error level.
        /// </summary>
        [return: MessageParameter(Name = "result")]
        public LimitReachedPostPromptResult GetLimitReachedPostPromptResult(string quotaContextId, string languageCode, string serverContextId)
        {
            try
            {
                Logger.General("GetLimitReachedPostPromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, "GetLimitReachedPostPromptResult -> not used");
                return new LimitReachedPostPromptResult() { postPromptAction = PostPromptAction.Stop };
            }
            catch (Exception ex)
            {
                Logger.General("GetLimitReachedPostPromptResult", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(serverContextId, "GetLimitReachedPostPromptResult -> not used. Exception=" + ex);
                return null;
            }
        }

        /// <summary>
        /// Runs after a job with its costs and outcome. The cost arguments are only written to the
        /// console, and the shown code deducts nothing here. It returns the session's current
        /// BudgetTotal in the balance template. As in the pre-job call, a missing session surfaces
        /// as an exception, which is written to the console and gives a null result.
        /// </summary>
        [return: MessageParameter(Name = "result")]
        public ReconcileResult Reconcile(string quotaContextId, long totalJobCost, long totalMonoImpressionCost, long totalColorImpressionCost, QuotaResult quotaResult, JobDoneStatus jobDoneStatus, string jobDoneStatusReason, string languageCode, string serverContextId)
        {
            try
            {
                Console.WriteLine("Reconcile totalJobCost=" + totalJobCost + " totalMonoImpressionCost=" + totalMonoImpressionCost + " totalColorImpressionCost=" + totalColorImpressionCost + " quotaResult=" + quotaResult + " jobDoneStatus=" + jobDoneStatus);
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                var ebxSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                var user = DataBase.UserFactory.FindByOID(ebxSession.UserId);
                ebxSession.HpSession.LastActive = DateTime.Now;

                return new ReconcileResult() { creditsString = string.Format(Text.GetText("hp.panel.quota.balance"), new CurrencyBuilder().Create(ebxSession.BudgetTotal, true)) };
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Logs a one-line summary of the job and classifies it for pricing. Digital sends become
        /// mail or network scans, depending on what their destinations convert to. Print jobs whose
        /// data comes from the scanner are copies. Everything else, including any other category,
        /// is priced as print.
        /// </summary>
        private HpJobType LogJobDataAndGetHpJobType(IDevice device, JobData jobData)
        {
            // Each field starts empty and is read in its own try block, so a missing part of
            // jobData leaves only that field empty and the summary is still written.
            var authType = string.Empty;
            var appName = string.Empty;
            var category = string.Empty;
            var dataSource = string.Empty;
            var destinations = string.Empty;
            var started = string.Empty;
            // Stays true unless the job's authenticationAgentId equals the device's refreshed
            // authentication context id. If reading them throws, it stays true with an empty id.
            // The agent id and user name are filled only on a mismatch.
            var wrongAuthId = true;
            var correctAuthId = string.Empty;
            var correctAuthUser = string.Empty;

            try
            {
                authType = jobData.extendedUserInfo.authenticatedUserInfo.authenticationType.ToString();
            }
            catch (Exception) { }

            try
            {
                if (device.HpOrNull.AuthenticationContextIdRefreshed == jobData.extendedUserInfo.authenticationAgentId)
                {
                    wrongAuthId = false;
                }
                else
                {
                    correctAuthId = jobData.extendedUserInfo.authenticationAgentId;
                    correctAuthUser = jobData.extendedUserInfo.authenticatedUserInfo.userName;
                }
            }
            catch (Exception ex)
            {
                Logger.General("LogJobDataAndGetHpJobType", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Error(device.IpAddress, "Can't get authenticationAgentId. " + ex);
            }

            try
            {
                appName = jobData.applicationName;
            }
            catch (Exception) { }

            try
            {
                category = jobData.jobCategory.ToString();
            }
            catch (Exception) { }

            try
            {
                dataSource = jobData.dataSource.ToString();
            }
            catch (Exception) { }

            try
            {
                destinations = string.Join(", ", jobData.destinations);
            }
            catch (Exception) { }

            try
            {
                started = jobData.timestamp.ToString();
            }
            catch (Exception) { }

            // The WrongAuthId part appears only when the ids did not match, and AuthUser is empty
            // when they did.
            Logger.General("LogJobDataAndGetHpJobType", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\QuotaAgentService.cs").Info(device.IpAddress, "GetStartJobPrePromptResult--> " + (wrongAuthId ? "WrongAuthId=" + correctAuthId + " " : "") + "AuthType=" + authType + " AuthUser=" + correctAuthUser + " AppName=" + appName + " Category=" + category + " DataSource=" + dataSource + " Destination=" + destinations + " Started=" + started);

            // Unlike the fields above, the category and data source are read here outside any try,
            // so a null jobData throws to the caller.
            if (jobData.jobCategory == JobCategory.DigitalSend)
            {
                // Only a conversion to SCAN_4_MAIL gives a mail scan; any other result of
                // ConvertScanJobType falls through to the network scan.
                if (HpTools.ConvertScanJobType(jobData.destinations) == HpJobType.SCAN_4_MAIL)
                {
                    return HpJobType.SCAN_4_MAIL;
                }
                return HpJobType.SCAN_4_NET;
            }
            else if (jobData.jobCategory == JobCategory.Print && jobData.dataSource == JobDataSource.Scanner)
            {
                return HpJobType.COPY;
            }

            return HpJobType.PRINT;
        }
    }
}
