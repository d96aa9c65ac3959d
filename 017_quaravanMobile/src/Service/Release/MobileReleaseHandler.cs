/*
 * Releases a user's stored print jobs to the queue configured for a mobile release device, after
 * checking the user, project, permission and funds. ReleaseJobs runs the Try* steps in a fixed
 * order, and each fills instance fields that later steps and the checks read: release
 * configuration, target queue, user, project, then permission and the EBX flag. Each job then gets
 * a print object carrying the client's overrides. The whole batch is checked against quota or
 * balance according to the user's accounting type, and MobilePrinting sends it. Failures come back
 * in the returned MobileString as an error code, not as an exception.
 */
using quaravan.Core.DB;
using System;
using System.Security.Principal;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.PriceTable;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core.Util;
using quaravan.Core.App;
using quaravan.Core.Util.Checker;
using quaravan.Core.Misc;
using quaravan.Core.App.SecurityGroups;

namespace quaravan.Mobile.Service.Release
{
    public class MobileReleaseHandler
    {
        /// <summary>
        /// Per-request state, filled by the Try* methods during ReleaseJobs and read by the later
        /// checks.
        /// </summary>
        IMobileRelease mobileRelease = null;
        IQueue targetQueue = null;
        IUser user = null;
        IProject project = null;
        string validatedSubprojectName = null;
        /// <summary>
        /// Read from Config when the handler is created and used for the failure texts shown to the
        /// user.
        /// </summary>
        Lang lang = Config.Language;
        IDevice ebxDevice = null;

        /// <summary>
        /// Its initial value is never read, because TryGetEbxAssociate sets it before either check
        /// runs.
        /// </summary>
        bool isEbxAssociate = true;

        /// <summary>
        /// Collects the lines for one job. It is replaced for each job, so each log entry covers a
        /// single job.
        /// </summary>
        List<string> logText = new List<string>();

        public MobileString ReleaseJobs(
            string username,
            string deviceId,
            string projectId,
            string subprojectName,
            List<MobileReleaseJob> jobsToRelease)
        {
            MobileString response = new MobileString();

            try
            {
                List<IJob> releasejobs = new List<IJob>();

                try
                {
                    // Username and device id are mandatory. Project id and subproject name may be
                    // empty, depending on the user's project settings.
                    if(string.IsNullOrEmpty(username) || string.IsNullOrEmpty(deviceId))
                    {
                        throw new SystemErrorException("No username or deviceId transmitted");
                    }

                    // Order matters: the queue comes from the release configuration, the project
                    // step writes to the user, and the permission check needs both the user and
                    // the queue.
                    TryGetMobileRelease(deviceId);

                    TryGetTargetQueue();

                    TryGetUser(username);

                    TryGetProjectAndSubproject(projectId, subprojectName);

                    TryGetEbxAssociate();

                    foreach (MobileReleaseJob jobToRelease in jobsToRelease)
                    {
                        logText = new List<string>();

                        LogMobileJob(jobToRelease);

                        // Unknown job ids are skipped here and caught by the count comparison
                        // below.
                        IJob job = JobFactory.FindByJobId(jobToRelease.JobId);
                        if (job != null)
                        {
                            PrepareJobForRelease(job, jobToRelease, UserFactory.FindByNameOrAliasOrUpn(username, true));

                            releasejobs.Add(job);
                        }

                        Log.Logger.General().Info("mobile", logText);
                    }

                    // Example: if 3 jobs are requested and 2 are found, 2 != 3 raises a
                    // SystemErrorException, and the catch below removes the print objects already
                    // created for the 2 found.
                    if (releasejobs.Count != jobsToRelease.Count)
                    {
                        throw new SystemErrorException("Not all jobs could be handled -> abort");
                    }

                    // Only Balance and QuotaAndBalance accounting is checked here; any other
                    // accounting type goes straight to printing.
                    if (user.AccountingType == UserAccType.Balance)
                    {
                        if (!CheckBalance(releasejobs))
                        {
                            throw new NotEnoughBalanceException(
                                Text.GetText("notification.reason.no_balance", lang));
                        }
                    }
                    else if (user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        // Quota is tried first, and ReducingBalanceType tells the later charge
                        // which pool to draw from. CheckBalance may throw ReservedBalanceException
                        // instead of returning false.
                        if (CheckQuota(releasejobs))
                        {
                            user.ReducingBalanceType = ReduceBalanceType.Quota;
                        }
                        else if (CheckBalance(releasejobs))
                        {
                            user.ReducingBalanceType = ReduceBalanceType.Balance;
                        }
                        else
                        {
                            throw new NotEnoughQuotaAndBalanceException(
                                Text.GetText("notification.reason.no_quota_balance", lang));
                        }
                    }

                    MobilePrinting mobilePrinting = new MobilePrinting(mobileRelease, user);
                    mobilePrinting.ReleaseJobs(releasejobs);

                    response.ResponseString = "Ok";
                }
                catch (MobileReleaseException ex)
                {
                    // Jobs from an aborted release must not keep their print objects.
                    releasejobs.ForEach((job) => { job.RemovePrintObject(); });

                    Log.Logger.System().Error(ex.Message);

                    response.ResponseString = "Error";
                    // The error code is the enum value of the failure type, and ErrorInfo is
                    // non-null only for reserved balance.
                    response.ErrorCode = (int)ex.Type;
                    response.ErrorInfo = ex.Information;
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its details and reported as ErrorCode 0,
                // without ErrorInfo.
                Log.Logger.System().Error(ex);

                response.ResponseString = "Error";
                response.ErrorCode = 0;
            }

            return response;
        }

        void TryGetMobileRelease(string deviceId)
        {
            // The device id is parsed as the OID of a mobile release configuration. If none is
            // found, reading Targetqueue on the null result throws, and the outer catch reports
            // that as code 0.
            mobileRelease = MobileReleaseFactory.FindByOID(Oid.Parse(deviceId));

            if (mobileRelease.Targetqueue == null)
            {
                // Also written to the event log, not only to the system log.
                EventLogger.Error(
                    "event.mobile_release.no_target_queue", 
                    mobileRelease.Oid.ToString());

                throw new SystemErrorException(
                    "No targetQueue for mobile release configuration " +
                    mobileRelease.Oid.ToString() + " defined");
            }
        }

        void TryGetTargetQueue()
        {
            targetQueue = QueueFactory.FindByOID(mobileRelease.Targetqueue);

            if (targetQueue == null)
            {
                throw new SystemErrorException("No targetQueue found: " + mobileRelease.Targetqueue.ToString());
            }
        }

        void TryGetUser(string username)
        {
            // Name, alias and UPN are all accepted.
            user = UserFactory.FindByNameOrAliasOrUpn(username, true);

            if(user == null)
            {
                throw new UserNotFoundException("No user '" + username + "' found");
            }
        }

        void TryGetProjectAndSubproject(string projectId, string subprojectNameCandidate)
        {
            string projectName = string.Empty;
            string subprojectName = string.Empty;

            // A null project (project settings off, or an optional project not sent or not found)
            // leaves both names empty.
            project = TryGetProject(projectId);
            if (project != null)
            {
                projectName = project.Name;
 
                ValidateSubprojectName(subprojectNameCandidate);
                if (project.SubprojectCount() > 0)
                {
                    subprojectName = validatedSubprojectName;
                }
            }

            // Set project and subproject as usersettings
            user.ProjectSettings.LastProject = projectName;
            user.ProjectSettings.LastSubproject = subprojectName;
        }

        IProject TryGetProject(string projectId)
        {
            // Users with project settings switched off never get a project, whatever id was sent.
            if(!user.ProjectSettings.Use)
            {
                return null;
            }

            IProject project = null;

            bool projectTransmitted = !string.IsNullOrEmpty(projectId);

            if(!projectTransmitted && user.ProjectSettings.Required)
            {
                throw new ProjectMissingException("No project id transmitted");
            }

            if (projectTransmitted)
            {
                project = ProjectFactory.FindByOID(Oid.Parse(projectId));
                // An unknown id is accepted when projects are optional, and then the project is
                // null.
                if (project == null && user.ProjectSettings.Required)
                {
                    throw new ProjectMissingException("No project with id '" + projectId + "' found");
                }
            }

            return project;
        }

        void ValidateSubprojectName(string subprojectNameCandidate)
        {
            // With no subprojects, any candidate is accepted, even an empty one, and
            // validatedSubprojectName is not set.
            long subprojectCount = project.SubprojectCount();

            if (subprojectCount > 0 && string.IsNullOrEmpty(subprojectNameCandidate))
            {
                throw new ProjectMissingException("no subprojects name provided");
            }

            if (subprojectCount > 0)
            {
                bool subprojectFound = false;
                foreach (ISubproject subproject in project.Subprojects)
                {
                    // Exact, case-sensitive string comparison.
                    if (subproject.Name == subprojectNameCandidate)
                    {
                        subprojectFound = true;
                        break;
                    }
                }

                if (!subprojectFound)
                {
                    throw new ProjectMissingException("invalid subprojects name '" + subprojectNameCandidate + "' provided");
                }

                validatedSubprojectName = subprojectNameCandidate;
            }
        }

        void TryGetEbxAssociate()
        {
            bool hasPermission = false;
            // EbxDirect queues check EBX print permission on the queue's target device; other
            // queues check direct-print permission on the queue itself.
            isEbxAssociate = (targetQueue.Type == QueueType.EbxDirect);

            List<SecurityGroup> securityGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);

            ebxDevice = null;

            if (isEbxAssociate)
            {
                // With no target device, hasPermission stays false and ebxDevice stays null, so
                // the release fails with NoPermissionException.
                if (targetQueue.TargetDeviceID != null)
                {
                    ebxDevice = DeviceFactory.FindByOID(targetQueue.TargetDeviceID);
                    hasPermission = PermissionFactory.HasUserEbxPermission(user, ebxDevice, securityGroups, EbxPermission.PrintJob);
                }
            }
            else
            {
                hasPermission = PermissionFactory.HasUserDirectPrintPermissions(user, targetQueue, securityGroups, false);
            }

            if (!hasPermission)
            {
                throw new NoPermissionException("No print permission for mobile printing.");
            }
        }

        void LogMobileJob(MobileReleaseJob job)
        {
            logText.Add("Mobile release jobId=" + job.JobId);
            // Lines marked [Changed] show the values the client altered; PrepareJobForRelease
            // turns exactly these into overrides.
            logText.Add("copies=" + job.Copies.ToString() + " " + (job.ChangedStatusCopies ? "[Changed]" : ""));
            logText.Add("duplexMode=" + job.DuplexMode + " " + (job.ChangedStatusDuplexMode ? "[Changed]" : ""));
            logText.Add("mono=" + job.Mono.ToString() + " " + (job.ChangedStatusMono ? "[Changed]" : ""));
            logText.Add("erasable=" + job.ErasableBlue.ToString() + " " + (job.ChangedStatusErasableBlue ? "[Changed]" : ""));
            logText.Add("keep=" + job.KeepJob.ToString() + " " + (job.ChangedStatusKeepJob ? "[Changed]" : ""));
        }

        void PrepareJobForRelease(IJob job, MobileReleaseJob mrJob, IUser user)
        {
            // Project and subproject are set only for jobs whose popup type is None; other jobs
            // are left unchanged.
            if (job.PopupType == PopupType.None)
            {
                string projectName = string.Empty;
                string subprojectName = string.Empty;

                if (project != null)
                {
                    projectName = project.Name;
                    logText.Add("project=" + project.Name);

                    if (project.SubprojectCount() > 0)
                    {
                        subprojectName = validatedSubprojectName;
                        logText.Add("subproject=" + validatedSubprojectName);
                    }
                }

                job.ProjectName = projectName;
                job.SubprojectName = subprojectName;
            }

            // The print object binds the job to the target queue. All settings below go onto it,
            // and CheckBalance later reads them back through PrintOrNull.
            IPrint print = job.CreatePrintObject(targetQueue, user);

            // Set copies

            if (!mrJob.ChangedStatusCopies)
            {
                print.SetCopies = 0; // no override
            }
            else
            {
                // Changed copies are raised to at least 1, so 0 or -2 becomes 1, and 0 keeps its
                // meaning of no override.
                print.SetCopies = mrJob.Copies < 1 ? 1 : mrJob.Copies;
            }

            // Set duplex

            if (!mrJob.ChangedStatusDuplexMode)
            {
                print.SetDuplex = EbxDuplexMode.None; // no override
            }
            else
            {
                // A duplex string that does not parse falls back to None, the same as no override.
                print.SetDuplex = EnumUtil.Parse<EbxDuplexMode>(mrJob.DuplexMode, EbxDuplexMode.None);
            }

            // Set render mode

            if (mrJob.ChangedStatusMono)
            {
                if (mrJob.Mono)
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                }
                else
                {
                    // Turning mono off clears the colour setting, and CheckBalance then prices by
                    // the job's own colour flag.
                    print.SetColor = string.Empty;
                }
            }

            // Checked after mono, so erasable blue wins when both are set.
            if (mrJob.ChangedStatusErasableBlue && mrJob.ErasableBlue)
            {
                print.SetColor = EbxRenderModes.ERASABLEBLUE;
            }

            // Set keep

            print.Keep = mrJob.KeepJob;
        }

        /// <summary>
        /// Checks quota for the whole batch; the reason text is discarded. EBX releases check
        /// against the device, and direct releases against the user only.
        /// </summary>
        bool CheckQuota(List<IJob> jobs)
        {
            bool result = false;
            string reason = string.Empty;

            QuotaChecker quotaChecker = new QuotaChecker();

            if (isEbxAssociate)
            {
                result = quotaChecker.PreEbxPrintReleaseCheck(
                    user, 
                    ebxDevice, 
                    jobs,
                    out reason) == QuotaChecker.QuotaCheckerResult.OK;
            }
            else
            {
                result = quotaChecker.PreDirectPrintReleaseCheck(
                    user,
                    jobs,
                    out reason);
            }

            return result;
        }

        bool CheckBalance(List<IJob> jobs)
        {
            bool result = false;
            int currentBalance = 0;

            if (isEbxAssociate)
            {
                foreach (IJob job in jobs)
                {
                    // Copies start at the job's count, at least 1, and a non-zero override
                    // replaces it.
                    int copies = job.Copies < 1 ? 1 : job.Copies;
                    bool color = job.Color;

                    if(job.PrintOrNull != null)
                    {
                        if (job.PrintOrNull.SetCopies != 0)
                        {
                            copies = job.PrintOrNull.SetCopies;
                        }
                        // Without a colour override the job's colour counts. Otherwise colour is
                        // charged only for a colour job not forced to grayscale, so erasable blue
                        // on a colour job still prices as colour.
                        color = string.IsNullOrEmpty(job.PrintOrNull.SetColor) ? job.Color : (job.PrintOrNull.SetColor != EbxRenderModes.GRAYSCALE && job.Color);
                    }

                    // Black-and-white pricing passes zero for the split black and colour page
                    // counts.
                    if (color)
                    {
                        currentBalance += new PriceCalculator().CalcPrice(
                                user,
                                ebxDevice,
                                job.Format.ToString(),
                                job.RenderMode,
                                color,
                                job.Pages,
                                job.PagesBw,
                                job.PagesColor,
                                copies);
                    }
                    else
                    {
                        currentBalance += new PriceCalculator().CalcPrice(
                              user,
                              ebxDevice,
                              job.Format.ToString(),
                              job.RenderMode,
                              color,
                              job.Pages,
                              0,
                              0,
                              copies);
                    }
                }
            }
            else
            {
                foreach (IJob job in jobs)
                {
                    int copies = job.Copies < 1 ? 1 : job.Copies;

                    if(job.PrintOrNull != null 
                        && job.PrintOrNull.SetCopies != 0)
                    {
                        // Here the override multiplies instead of replacing: job copies 2 with
                        // override 3 gives 6, where the EBX branch above would use 3.
                        copies *= job.PrintOrNull.SetCopies;
                    }

                    // The TALLEZO product prices from the queue's price table or the default
                    // table; otherwise the queue's direct-print price is used, which also takes
                    // duplex into account.
                    if (Application.CSProduct == CSProduct.TALLEZO)
                    {
                        IPriceTable pricetable = PriceTableFactory.GetForQueueOrDefault(targetQueue);

                        currentBalance += new PriceCalculator().GetPrintPriceTallezo(pricetable,
                                                                                            job.Pages,
                                                                                            job.PagesBw,
                                                                                            job.PagesColor,
                                                                                            copies,
                                                                                            job.Color,
                                                                                            job.Format);
                    }
                    else
                    {
                        currentBalance += new PriceCalculator().GetDirectPrintPrice(targetQueue,
                                                                    job.Pages,
                                                                    job.PagesBw,
                                                                    job.PagesColor,
                                                                    copies,
                                                                    job.Color,
                                                                    job.Duplex,
                                                                    job.Format);
                    }

                }
            }

            BalanceChecker balanceChecker = new BalanceChecker();

            if (isEbxAssociate)
            {
                result = balanceChecker.HasUserEnoughBalanceForMobileEbxJob(
                        user,
                        ebxDevice,
                        currentBalance);

                // A shortfall caused by balance reserved on EBX devices is reported as
                // ReservedBalanceException listing those devices. With no such devices the method
                // just returns false, and the caller throws its own exception.
                if (!result)
                {
                    string deviceInfo = CreateReservedBalanceErrorInfo();
                    if (!string.IsNullOrEmpty(deviceInfo))
                    {
                        throw new ReservedBalanceException("Balance is already reserved", deviceInfo);
                    }
                }
            }
            else
            {
                result = balanceChecker.HasUserEnoughBalance(user, currentBalance);
            }

            return result;
        }

        private string CreateReservedBalanceErrorInfo()
        {
            // Lists at most six identifiers: eight devices give "A, B, C, D, E, F, ...", and no
            // devices give an empty string.
            List<IDevice> devices = EbxSessionFactory.GetDevicesWithReservedBudgetInternal(user);

            string information = string.Empty;

            for (int i = 0; i < devices.Count; i++)
            {
                if (i > 5)
                {
                    information += ", ...";
                    break;
                }

                if (i > 0)
                {
                    information += ", ";
                }

                information += devices[i].UniqueIdentifier;
            }

            return information;
        }
    }
}
