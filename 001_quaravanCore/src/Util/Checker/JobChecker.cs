/*
 * Decides whether print jobs may be released to a queue or device and, when they may not, hands
 * the reason to JobErrorHandler. Each check prices the job and asks the permission, quota and
 * balance checkers up front. It then picks one reason, with permission first and accounting type
 * second. The single-job checks then also test printer or device state, and a later failing step
 * overwrites an earlier reason and message. The outcome returns as a JobCheckerResult, and for
 * QuotaAndBalance users the check also writes user.ReducingBalanceType.
 */
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.Util.Checker
{
    /// <summary>
    /// Holds the outcome of one check. Delete and MoveToQueue are filled only when Reason is not Ok
    /// and JobErrorHandler has run; Price is set only by CheckDirektJobAndHandleError.
    /// </summary>
    internal sealed class JobCheckerResult
    {
        public JobErrorReason Reason { get; set; }
        public string Message { get; set; }
        public int Price { get; set; }
        public bool Delete { get; set; }
        public IQueue MoveToQueue { get; set; }        
    }

    internal sealed class JobChecker
    {
        private Lang lang = quaravan.Core.App.Config.Language;

        /// <summary>
        /// Checks a batch of jobs as one release: colour is true if any job is colour, cost is the
        /// sum of the job prices, and all jobs share one permission, quota and balance decision.
        /// The device is looked up only for EbxDirect queues and stays null for other queue types.
        /// </summary>
        public JobCheckerResult CheckJobsAndHandleErrorForCardServer(IUser user, IQueue queue, List<IJob> jobs)
        {
            JobCheckerResult result = new JobCheckerResult();
            string message = string.Empty;

            IDevice device = null;
            if (queue.Type == QueueType.EbxDirect)
            {
                device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
            }

            bool color = false;
            int pages = 0;
            int cost = 0;

            string jobNames = string.Empty;
            string jobNumbers = string.Empty;
            string client = string.Empty;

            foreach (IJob job in jobs)
            {
                if (job.Color)
                {
                    color = true;
                }
                // Copies of zero or less count as one copy. Example: 3 pages × 2 copies plus 4
                // pages × 0 copies gives 6 + 4 = 10 pages.
                pages = pages + (job.Pages * ((job.Copies > 0) ? job.Copies : 1));

                // Direct and IppDirect queues are priced by product: TALLEZO from the queue's
                // price table, MOPS from the queue itself. For any other product these jobs add
                // nothing to cost. Other queue types use CalcPrice with the looked-up device.
                if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
                {
                    if (quaravan.Core.App.Application.CSProduct == CSProduct.TALLEZO)
                    {
                        var priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                        cost = cost + new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                    }
                    else if (quaravan.Core.App.Application.CSProduct == CSProduct.MOPS)
                    {
                        cost = cost + new PriceCalculator().GetDirectPrintPrice(queue, job);
                    }
                }
                else
                {
                    cost = cost + new PriceCalculator().CalcPrice(user, device, job);
                }

                // Names and job ids are joined with a trailing ", " that is trimmed after the
                // loop. Two jobs give "a.pdf, b.pdf", and an empty list leaves both strings empty.
                jobNames = jobNames + job.DocumentName + ", ";
                jobNumbers = jobNumbers + job.JobId + ", ";
                // When jobs name different clients, the last non-empty one is kept.
                if (!string.IsNullOrEmpty(job.Client))
                {
                    client = job.Client;
                }
            }
            if (jobNames.EndsWith(", "))
            {
                jobNames = jobNames.Substring(0, jobNames.Length - 2);
            }
            if (jobNumbers.EndsWith(", "))
            {
                jobNumbers = jobNumbers.Substring(0, jobNumbers.Length - 2);
            }

            // Groups are fetched once and shared by whichever permission check runs below.
            var groups = (new ActiveDirectoryGroups()).GetSecurityGroupsForUser(user, true);

            // All three checks run before the decision, even when the accounting type ignores some
            // of them. A permission failure wins over everything. After that, only the check that
            // matches the accounting type decides, and other accounting types set no reason.
            if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
            {
                string quotaMessage = string.Empty;
                string balanceMessage = string.Empty;
                bool hasPermission = DataBase.PermissionFactory.HasUserDirectPrintPermissions(user, queue, groups, color, out message);
                bool hasQuota = (new QuotaChecker()).PreDirectPrintReleaseCheck(user, jobs, out quotaMessage);
                // The balance check gets the summed cost, so a batch can be refused even when each
                // job alone would fit. Example: balance 300 and two jobs at 200 give cost 400,
                // which is refused.
                bool hasBalance = (new BalanceChecker()).HasUserEnoughBalance(user, cost, out balanceMessage);

                if (!hasPermission)
                {
                    result.Reason = JobErrorReason.NoPermissions;
                    result.Message = message;
                }
                else if (user.AccountingType == UserAccType.Quota)
                {
                    if (!hasQuota)
                    {
                        result.Reason = JobErrorReason.NoQuota;
                        result.Message = quotaMessage;
                    }
                }
                else if (user.AccountingType == UserAccType.Balance)
                {
                    if (!hasBalance)
                    {
                        result.Reason = JobErrorReason.NoBalance;
                        result.Message = balanceMessage;
                    }
                }
                else if (user.AccountingType == UserAccType.QuotaAndBalance)
                {
                    // Quota is tried first. If it covers the batch, ReducingBalanceType is None;
                    // if it does not but the balance does, it becomes Balance. Only when both fail
                    // is the batch refused, with both messages concatenated. These assignments
                    // change the user object the caller passed in.
                    if (hasQuota)
                    {
                        user.ReducingBalanceType = ReduceBalanceType.None;
                    }
                    else if (hasBalance)
                    {
                        user.ReducingBalanceType = ReduceBalanceType.Balance;
                    }
                    else
                    {
                        result.Reason = JobErrorReason.NoQuotaAndBalance;
                        result.Message = quotaMessage + balanceMessage;
                    }
                }
            }
            else
            {
                string quotaMessage = string.Empty;
                string balanceMessage = string.Empty;
                bool hasPermission = DataBase.PermissionFactory.HasUserEbxPrintPermissions(user, device, groups, color, out message);
                // The Ebx quota check returns an enum compared with OK, so any other result counts
                // as no quota.
                bool hasQuota = (new QuotaChecker()).PreEbxPrintReleaseCheck(user, device, jobs, out quotaMessage) == QuotaChecker.QuotaCheckerResult.OK;
                bool hasBalance = (new BalanceChecker()).HasUserEnoughBalance(user, cost, out balanceMessage);
               
                if (!hasPermission)
                {
                    result.Reason = JobErrorReason.NoPermissions;
                    result.Message = message;
                }
                else if (user.AccountingType == UserAccType.Quota)
                {
                    if (!hasQuota)
                    {
                        result.Reason = JobErrorReason.NoQuota;
                        result.Message = quotaMessage;
                    }
                }
                else if (user.AccountingType == UserAccType.Balance)
                {
                    if (!hasBalance)
                    {
                        result.Reason = JobErrorReason.NoBalance;
                        result.Message = balanceMessage;
                    }
                }
                else if (user.AccountingType == UserAccType.QuotaAndBalance)
                {
                    if (hasQuota)
                    {
                        user.ReducingBalanceType = ReduceBalanceType.None;
                    }
                    else if (hasBalance)
                    {
                        user.ReducingBalanceType = ReduceBalanceType.Balance;
                    }
                    else
                    {
                        result.Reason = JobErrorReason.NoQuotaAndBalance;
                        result.Message = quotaMessage + balanceMessage;
                    }
                }
            }

            // Reason is never assigned Ok in this method; it keeps its default unless a check
            // above failed.
            if (result.Reason != JobErrorReason.Ok)
            {
                IQueue movedToQueue = null;
                // The handler gets the joined names, ids and client instead of a single job. Its
                // return decides the result: true sets Delete, and false records the queue it
                // reports through movedToQueue.
                bool delete = new JobErrorHandler().HandleErrorDirectPrintForCardServer(queue, user, jobNames, jobNumbers, client, result.Reason, result.Message, out movedToQueue);
                if (delete)
                {
                    result.Delete = delete;
                }
                else
                {
                    result.MoveToQueue = movedToQueue;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks one job for a direct queue. The price comes from the product as in the batch
        /// check, but the TALLEZO overload takes the job's page, black-and-white and colour counts,
        /// copies, colour flag and format. Any other product leaves the price at 0. The price is
        /// stored in the result whether or not the job passes.
        /// </summary>
        public quaravan.Core.Util.Checker.JobCheckerResult CheckDirektJobAndHandleError(quaravan.Core.DB.IUser user, quaravan.Core.DB.IQueue queue, quaravan.Core.DB.IJob job)
        {
            string message = string.Empty;

            //TalleZo: here only one job is expected
            int price = 0;
            if (quaravan.Core.App.Application.CSProduct == CSProduct.TALLEZO)
            {
                quaravan.Core.DB.PriceTable.IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                price = new PriceCalculator().GetPrintPriceTallezo(priceTable, job.Pages, job.PagesBw, job.PagesColor, job.Copies, job.Color, job.Format);
            }
            else if (quaravan.Core.App.Application.CSProduct == CSProduct.MOPS)
            {
                price = new PriceCalculator().GetDirectPrintPrice(queue, job);
            }

            JobCheckerResult result = new JobCheckerResult();
            string quotaMessage = string.Empty;
            string balanceMessage = string.Empty;

            // Direct-print quota is checked from pages, copies, colour and format rather than from
            // the job object.
            bool hasQuota = (new QuotaChecker()).HasUserEnoughDirectPrintQuota(user, job.Pages, job.Copies, job.Color, job.Format, out quotaMessage);
            bool hasBalance = (new BalanceChecker()).HasUserEnoughBalance(user, price, out balanceMessage);

            result.Price = price;
            // message is still empty here; the permission call below overwrites it.
            result.Message = message;
            result.Reason = JobErrorReason.Ok;
            var groups = (new ActiveDirectoryGroups()).GetSecurityGroupsForUser(user, true);
            // A permission failure takes precedence, and the accounting branches run only when
            // permission is granted. As in the batch check, the QuotaAndBalance branch writes
            // ReducingBalanceType onto the user.
            if (!DataBase.PermissionFactory.HasUserDirectPrintPermissions(user, queue, groups, job.Color, out message))
            {
                result.Reason = JobErrorReason.NoPermissions;
                result.Message = message;
            }
            else if (user.AccountingType == UserAccType.Quota)
            {
                if (!hasQuota)
                {
                    result.Reason = JobErrorReason.NoQuota;
                    result.Message = quotaMessage;
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                if (!hasBalance)
                {
                    result.Reason = JobErrorReason.NoBalance;
                    result.Message = balanceMessage;
                }
            }
            else if (user.AccountingType == UserAccType.QuotaAndBalance)
            {
                if (hasQuota)
                {
                    user.ReducingBalanceType = ReduceBalanceType.None;
                }
                else if (hasBalance)
                {
                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                }
                else
                {
                    result.Reason = JobErrorReason.NoQuotaAndBalance;
                    result.Message = quotaMessage + balanceMessage;
                }
            }

            // If SNMP is enabled and SNMP accounting is off then do a SNMP query on the device to know its status.
            if (queue.DirectOrNull != null && queue.DirectOrNull.IsSnmpEnabled && !queue.DirectOrNull.IsSnmpAccounted)
            {
                string resultMessage = string.Empty;
                
                // A printer that is not ready overrides any reason set above, so a user without
                // quota on an unready printer gets SnmpError. The message is the device-state text
                // for "ip - description", or for the IP alone when there is no description. The
                // SNMP detail follows when there is one, and only that case is logged.
                if (!DeviceChecker.IsPrinterReady(queue.DirectOrNull.IpAddress, out resultMessage))
                {
                    string err = queue.DirectOrNull.IpAddress + (string.IsNullOrEmpty(queue.DirectOrNull.Description) ? "" : " - " + queue.DirectOrNull.Description);
                    message = string.Format(Misc.Text.GetText("notification.reason.device_state"), err) + "<br>";
                    if (!string.IsNullOrEmpty(resultMessage))
                    {
                        quaravan.Core.Log.Logger.General(nameof(CheckDirektJobAndHandleError)).Error(queue.DirectOrNull.IpAddress, "Error on DirectPrint on device checker with SNMP {0}", message);
                        message = message + " " + resultMessage + "<br>";
                    }
                    result.Reason = JobErrorReason.SnmpError;
                    result.Message = message;
                }
            }

            if (result.Reason != JobErrorReason.Ok)
            {
                quaravan.Core.DB.IQueue movedToQueue = null;
                // Unlike the batch path, the handler receives the job itself.
                bool delete = new JobErrorHandler().HandleErrorDirectPrint(queue, user, job, result.Reason, result.Message, out movedToQueue);
                if (delete)
                {
                    result.Delete = delete;
                }
                else
                {
                    result.MoveToQueue = movedToQueue;
                }                
            }

            return result;
        }

        /// <summary>
        /// Checks one job for release on a device. Permission, quota and balance are decided as in
        /// the direct check, but HasUserEnoughBalanceForJob is used, so the device's session budget
        /// counts. Up to three device checks follow in order: SNMP, the output manager's status
        /// list and the Esf health status. Each failing check overwrites the reason and message of
        /// anything before it, so the last failure wins.
        /// </summary>
        public quaravan.Core.Util.Checker.JobCheckerResult CheckEbxDirektJobAndHandleError(quaravan.Core.DB.IUser user, quaravan.Core.DB.IDevice device, quaravan.Core.DB.IJob job, quaravan.Core.DB.IQueue queue)
        {
            JobCheckerResult result = new JobCheckerResult();
            string message = string.Empty;

            result.Message = message;
            result.Reason = JobErrorReason.Ok;

            // Only SOLVIMEXGENERIC devices get the SNMP and output-manager checks; the Esf check
            // below depends on DeviceType.Esf instead.
            bool isDirectDeviceType = device.Type == DeviceType.SOLVIMEXGENERIC;
            var groups = (new ActiveDirectoryGroups()).GetSecurityGroupsForUser(user, true);
            string quotaMessage = string.Empty;
            string balanceMessage = string.Empty;
            bool hasPermission = DataBase.PermissionFactory.HasUserEbxPrintPermissions(user, device, groups, job, out message);
            // The enum result is compared with OK, so any other quota result counts as no quota.
            bool hasQuota = (new QuotaChecker()).HasUserEnoughPrintQuota(user, device, job, out quotaMessage) == QuotaChecker.QuotaCheckerResult.OK;
            bool hasBalance = (new BalanceChecker()).HasUserEnoughBalanceForJob(user, device, job, out balanceMessage);

            if (!hasPermission)
            {
                result.Reason = JobErrorReason.NoPermissions;
                result.Message = message;
            }
            else if (user.AccountingType == UserAccType.Quota)
            {
                if (!hasQuota)
                {
                    result.Reason = JobErrorReason.NoQuota;
                    result.Message = quotaMessage;
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                if (!hasBalance)
                {
                    result.Reason = JobErrorReason.NoBalance;
                    result.Message = balanceMessage;
                }
            }
            else if (user.AccountingType == UserAccType.QuotaAndBalance)
            {
                if (hasQuota)
                {
                    user.ReducingBalanceType = ReduceBalanceType.None;
                }
                else if (hasBalance)
                {
                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                }
                else
                {
                    result.Reason = JobErrorReason.NoQuotaAndBalance;
                    result.Message = quotaMessage + balanceMessage;
                }
            }

            // Readiness comes from IsDeviceReady, while the status used for the text is read
            // separately by GetDeviceStatus. A not-ready device whose status is outside the four
            // listed cases therefore gets the device-state text with no detail.
            if (Config.DirectPrintingCheckDeviceSnmp && isDirectDeviceType)
            {
                Snmp.Snmp snmp = new Snmp.Snmp(device);

                DeviceStatus deviceStatus = snmp.GetDeviceStatus();
                if (!snmp.IsDeviceReady(SnmpDeviceBrand.SOLVIMEX, false, false))
                {
                    string msg = string.Empty;
                    switch (deviceStatus)
                    {
                        case DeviceStatus.Error:
                            msg = "general.device.ebx.state.error";
                            break;
                        case DeviceStatus.Warning:
                            msg = "general.device.ebx.state.warning";
                            break;
                        case DeviceStatus.PaperJam:
                            msg = "general.device.ebx.state.paperjam";
                            break;
                        case DeviceStatus.Exception:
                            msg = "general.device.ebx.state.exception";
                            break;
                    }

                    string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                    message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        message = message + " " + Core.Misc.Text.GetText(msg) + ".<br>";
                    }

                    result.Reason = JobErrorReason.DeviceError;
                    result.Message = message;
                }
            }

            // Runs only when device error codes are configured, and any non-empty status list
            // counts as a device error. Each entry is logged with the user and document name and
            // appended on its own line, replacing any SNMP message set above.
            if (!string.IsNullOrEmpty(Config.DirectPrintingCheckDeviceErrorCodes) && isDirectDeviceType)
            {
                List<string> directDeviceStatus = Core.Solvimex.OutputManager.GetInstance(device, nameof(JobChecker)).GetDeviceStatus();
                if (directDeviceStatus.Count > 0)
                {
                    string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                    message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err) + "<br>";
                    foreach (string s in directDeviceStatus)
                    {
                        quaravan.Core.Log.Logger.General(nameof(CheckEbxDirektJobAndHandleError)).Info(device.IpAddress, "JobChecker (user=" + job.UserName + " job=" + job.DocumentName + ") DeviceStatus=" + s);
                        message = message + s + "<br>";
                    }
                    result.Reason = JobErrorReason.DeviceError;
                    result.Message = message;
                }
            }

            // Esf devices are checked from their stored health status, and only when the subsystem
            // equals "print". Error and Warning add a detail line plus EsfDeviceStatusMessage; any
            // other non-Ok status gives the device-state text alone.
            if (device.Type == DeviceType.Esf && device.DeviceHealthStatus != DeviceStatus.Ok && device.EsfDeviceSubsystem.Equals("print"))
            {
                string msg = string.Empty;
                switch (device.DeviceHealthStatus)
                {
                    case DeviceStatus.Error:
                        msg = "general.device.esf.state.error";
                        break;
                    case DeviceStatus.Warning:
                        msg = "general.device.esf.state.warning";
                        break;
                }

                string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err);
                if (!string.IsNullOrEmpty(msg))
                {
                    message = message + " " + Core.Misc.Text.GetText(msg) + ".<br>" + device.EsfDeviceStatusMessage + ".<br>";
                }

                result.Reason = JobErrorReason.DeviceError;
                result.Message = message;
            }

            // Only Delete is taken from HandleError here; MoveToQueue stays unset on this path.
            if (result.Reason != JobErrorReason.Ok)
            {
                result.Delete = new JobErrorHandler().HandleError(queue, user, job, device, result.Message, result.Reason);
            }

            return result;
        }

        /// <summary>
        /// Takes the same steps as CheckEbxDirektJobAndHandleError, with one difference in the SNMP
        /// step. The device counts as failed whenever GetDeviceStatus is not Ok, rather than asking
        /// IsDeviceReady. A non-Ok status outside the four listed cases still fails, with no detail
        /// text.
        /// </summary>
        public JobCheckerResult CheckInstantPrintJobAndHandleError(IUser user, IDevice device, IJob job, IQueue queue)
        {
            JobCheckerResult result = new JobCheckerResult();
            string message = string.Empty;

            result.Message = message;
            result.Reason = JobErrorReason.Ok;

            bool isDirectDeviceType = device.Type == DeviceType.SOLVIMEXGENERIC;
            var groups = (new ActiveDirectoryGroups()).GetSecurityGroupsForUser(user, true);
            string quotaMessage = string.Empty;
            string balanceMessage = string.Empty;
            bool hasPermission = DataBase.PermissionFactory.HasUserEbxPrintPermissions(user, device, groups, job, out message);
            bool hasQuota = (new QuotaChecker()).HasUserEnoughPrintQuota(user, device, job, out quotaMessage) == QuotaChecker.QuotaCheckerResult.OK;
            bool hasBalance = (new BalanceChecker()).HasUserEnoughBalanceForJob(user, device, job, out balanceMessage);

            if (!hasPermission)
            {
                result.Reason = JobErrorReason.NoPermissions;
                result.Message = message;
            }
            else if (user.AccountingType == UserAccType.Quota)
            {
                if (!hasQuota)
                {
                    result.Reason = JobErrorReason.NoQuota;
                    result.Message = quotaMessage;
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                if (!hasBalance)
                {
                    result.Reason = JobErrorReason.NoBalance;
                    result.Message = balanceMessage;
                }
            }
            else if (user.AccountingType == UserAccType.QuotaAndBalance)
            {
                if (hasQuota)
                {
                    user.ReducingBalanceType = ReduceBalanceType.None;
                }
                else if (hasBalance)
                {
                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                }
                else
                {
                    result.Reason = JobErrorReason.NoQuotaAndBalance;
                    result.Message = quotaMessage + balanceMessage;
                }
            }

            // The status is read once and used both to decide and to choose the detail text.
            if (Config.DirectPrintingCheckDeviceSnmp && isDirectDeviceType)
            {
                Snmp.Snmp snmp = new Snmp.Snmp(device);

                DeviceStatus deviceStatus = snmp.GetDeviceStatus();
                if (deviceStatus != DeviceStatus.Ok)
                {
                    string msg = string.Empty;
                    switch (deviceStatus)
                    {
                        case DeviceStatus.Error:
                            msg = "general.device.ebx.state.error";
                            break;
                        case DeviceStatus.Warning:
                            msg = "general.device.ebx.state.warning";
                            break;
                        case DeviceStatus.PaperJam:
                            msg = "general.device.ebx.state.paperjam";
                            break;
                        case DeviceStatus.Exception:
                            msg = "general.device.ebx.state.exception";
                            break;
                    }

                    string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                    message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        message = message + " " + Core.Misc.Text.GetText(msg) + ".<br>";
                    }

                    result.Reason = JobErrorReason.DeviceError;
                    result.Message = message;
                }
            }

            if (!string.IsNullOrEmpty(Config.DirectPrintingCheckDeviceErrorCodes) && isDirectDeviceType)
            {
                List<string> directDeviceStatus = Core.Solvimex.OutputManager.GetInstance(device, nameof(JobChecker)).GetDeviceStatus();
                if (directDeviceStatus.Count > 0)
                {
                    string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                    message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err) + "<br>";
                    foreach (string s in directDeviceStatus)
                    {
                        quaravan.Core.Log.Logger.General(nameof(CheckInstantPrintJobAndHandleError)).Info(device.IpAddress , "JobChecker (user=" + job.UserName + " job=" + job.DocumentName + ") DeviceStatus=" + s);
                        message = message + s + "<br>";
                    }
                    result.Reason = JobErrorReason.DeviceError;
                    result.Message = message;
                }
            }

            // As in the Ebx check, this step runs last, so an Esf health problem replaces any
            // reason set by the accounting or earlier device checks.
            if (device.Type == DeviceType.Esf && device.DeviceHealthStatus != DeviceStatus.Ok && device.EsfDeviceSubsystem.Equals("print"))
            {
                string msg = string.Empty;
                switch (device.DeviceHealthStatus)
                {
                    case DeviceStatus.Error:
                        msg = "general.device.esf.state.error";
                        break;
                    case DeviceStatus.Warning:
                        msg = "general.device.esf.state.warning";
                        break;
                }

                string err = device.IpAddress + (string.IsNullOrEmpty(device.Description) ? "" : " - " + device.Description);
                message = string.Format(Core.Misc.Text.GetText("notification.reason.device_state"), err);
                if (!string.IsNullOrEmpty(msg))
                {
                    message = message + " " + Core.Misc.Text.GetText(msg) + ".<br>" + device.EsfDeviceStatusMessage + ".<br>";
                }

                result.Reason = JobErrorReason.DeviceError;
                result.Message = message;
            }

            if (result.Reason != JobErrorReason.Ok)
            {
                // HandleError receives the device as well as the job and queue, and its return
                // becomes Delete.
                result.Delete = new JobErrorHandler().HandleError(queue, user, job, device, result.Message, result.Reason);
            }

            return result;
        }
    }
}
