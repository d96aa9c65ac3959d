/*
 * Handles job release requests from a device. ReleaseJobs checks the username, license, user,
 * project and subproject, then turns each requested job into its database job with a print object
 * carrying copies, duplex, color and keep choices. It then checks balance or quota, hands the jobs
 * to Printing and folds the outcome into a LexmarkString status. QuickPrint and QuickPrintCloud
 * release all of a user's waiting jobs at once, applying default and forced settings, and return a
 * count or print URLs. User, device, project and validated subproject live in fields, so the
 * validation steps must run before PrepareJobForRelease reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Lexmark.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Lexmark.Service.Release
{
    internal class LexmarkReleaseHandler
    {
        /// <summary>
        /// Read when the handler is constructed, so notification texts use the language configured
        /// at that moment.
        /// </summary>
        private Lang lang = Config.Language;
        /// <summary>
        /// Set by TryGetUser or on entry to the quick-print methods. It is null before that, and
        /// most methods dereference it.
        /// </summary>
        private IUser user;
        /// <summary>
        /// Null when no project has the transmitted id as its name. PrepareJobForRelease then
        /// writes empty project fields to each job.
        /// </summary>
        private IProject project;
        private IDevice device;
        /// <summary>
        /// Set only when the project has subprojects and the candidate matched one of them.
        /// Otherwise it keeps its earlier value.
        /// </summary>
        private string validatedSubprojectName;

        // --- for debugging temporary ---
        List<string> logText = new List<string>();
        // --- end (debugging) ---

        public LexmarkString ReleaseJobs(String username, IDevice device, string projectId, string subprojectName, List<LexmarkReleaseJob> jobsToRelease)
        {
            // Returned on every path. ResponseString ends as Ok, SinglePrint or Error, and on
            // Error it carries ErrorCode and ErrorInfo.
            LexmarkString result = new LexmarkString();

            QuotaChecker quotaChecker = new QuotaChecker();
            // Stored in the field so the instance's helpers work against the requesting device.
            this.device = device;

            // The outer try turns any unexpected exception into a System error. The inner try
            // handles the known release exceptions and also removes print objects.
            try
            {
                // ------------------------------
                // CHECKING THE ARGUMENTS
                // ------------------------------
                List<IJob> jobs = new List<IJob>();
                try
                {   // check username
                    // An empty username aborts before any license check or database lookup.
                    if (string.IsNullOrEmpty(username))
                    {
                        throw new SystemErrorException("No username or deviceId transmitted.");
                    }

                    // check device and user
                    if (!device.IsLicensedOrTrial())
                    {
                        Logger.General().Error(device.UniqueIdentifier, "no license");
                        // The license is checked before the user is looked up, so an unlicensed
                        // device never reaches the user search.
                        throw new SystemErrorException(Text.GetText("esf.printing.no_license"));
                    }
                    // Order matters. TryGetUser sets the user field whose project settings
                    // TryGetProjectAndSubproject reads. Both must finish before
                    // PrepareJobForRelease uses the project and validatedSubprojectName fields.
                    TryGetUser(username);
                    TryGetProjectAndSubproject(projectId, subprojectName);

                    // check & update jobs
                    foreach(LexmarkReleaseJob job in jobsToRelease)
                    {
                        // Reset for each job so each Info log entry holds only that job's lines,
                        // including project lines added in PrepareJobForRelease.
                        logText = new List<string>();
                        LogLexmarkJob(job);

                        IJob dbJob = DataBase.JobFactory.FindByJobId(job.JobId);
                        if (dbJob != null)
                        {
                            // Applies project fields and the device's choices to a print object
                            // attached to the database job, and returns the same job instance.
                            dbJob = PrepareJobForRelease(dbJob, job, DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true), device);
                            jobs.Add(dbJob);
                        }
                        else
                        {
                            // One unknown job id stops the whole request with the JobNotFound code
                            // before any accounting check.
                            Logger.General().Error(device.UniqueIdentifier, "No job found in database for jobID=" + job.JobId);
                            result.ResponseString = "Error";
                            result.ErrorCode = (int)LexmarkReleaseErrorType.JobNotFound;
                            result.ErrorInfo = "No job found in database for jobID = " + job.JobId;
                            return result;
                        }

                        Logger.General().Info(device.UniqueIdentifier, logText);
                    }

                    // Guard that every requested job produced a database job before balance or
                    // quota is checked.
                    if(jobs.Count != jobsToRelease.Count)
                    {
                        throw new SystemErrorException("Not all jobs could be handled -> abort");
                    }
                    // ------------------------------
                    // CHECK QUOTA AND BALANCE (BALANCE IS RESERVED DURING RELEASE)
                    // ------------------------------
                    string nextAction = string.Empty;
                    // Balance users must be able to afford the whole batch. CheckBalance prices it
                    // with the settings now on the print objects.
                    if (user.AccountingType == UserAccType.Balance)
                    {
                        bool balanceOk = CheckBalance(user, device, jobs);
                        if (!balanceOk)
                        {
                            // no balance
                            throw new NotEnoughBalanceException(Text.GetText("notification.reason.no_balance", lang));
                        }
                    }

                    // QuotaAndBalance users use quota when it covers the batch; otherwise the
                    // balance must cover it. The choice is recorded on the user in
                    // ReducingBalanceType. Other accounting types skip both checks.
                    if (user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        bool quotaOk = quotaChecker.CheckTotalQuota(user, device, jobs);

                        if (quotaOk)
                        {
                            user.ReducingBalanceType = ReduceBalanceType.None;
                        }
                        else
                        {
                            bool balanceOk = CheckBalance(user, device, jobs);
                            if (balanceOk)
                            {
                                user.ReducingBalanceType = ReduceBalanceType.Balance;
                            }
                            else
                            {
                                // no quota and no balance
                                throw new NotEnoughQuotaAndBalanceException(Text.GetText("notification.reason.no_quota_balance", lang));
                            }
                        }
                    }

                    // ------------------------------
                    // RELEASE WORK: MANAGE JOBS (RESERVATION and FORWARD)
                    // ------------------------------
                    var urls = new List<string>();

                    Printing printing = new Printing(device, user);
                    // ReleaseJobsEmbedded reports failure through errorInfo rather than by
                    // throwing here. The returned URLs are used only in cloud mode.
                    urls = printing.ReleaseJobsEmbedded(jobs, out string errorInfo).Urls;
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        result.ResponseString = "Error";
                        result.ErrorCode = (int)LexmarkReleaseErrorType.ClientServiceException;
                        // Strips br tags in any letter case and with or without a slash, so "Quota
                        // low<br/>" becomes "Quota low".
                        result.ErrorInfo = Regex.Replace(errorInfo, "<br\\s*/?>", string.Empty, RegexOptions.IgnoreCase);
                    }

                    // In cloud mode the URLs are returned even when errorInfo is set;
                    // ResponseString then stays Error.
                    if (Config.CloudMode)
                    {
                        result.PrintUrls = urls;
                        if (string.IsNullOrEmpty(errorInfo))
                        {
                            result.ResponseString = "Ok";
                        }
                    }
                    else
                    {
                        // If the user's workflow deletes jobs on logout or on error, a successful
                        // release answers SinglePrint. The number of the user's single-print jobs
                        // on this device is then appended to ErrorInfo, with singular or plural
                        // wording.
                        if (user.Ewb.WorkflowDeleteOnLogout || user.Ewb.WorkflowDeleteOnError)
                        {
                            if (string.IsNullOrEmpty(errorInfo)) result.ResponseString = "SinglePrint";

                            List<IJob> singlePrintJobsWithError = DataBase.JobFactory.GetEwbSinglePrintJobs(device, user);
                            if (singlePrintJobsWithError.Count == 1)
                            {
                                // With no error, ErrorInfo is still unset, and appending to a null
                                // string yields just the formatted text.
                                result.ErrorInfo += string.Format(Text.GetTextEwb("ewb.print.single_print.job", lang), singlePrintJobsWithError.Count);
                            }
                            else if (singlePrintJobsWithError.Count > 1)
                            {
                                result.ErrorInfo += string.Format(Text.GetTextEwb("ewb.print.single_print.jobs", lang), singlePrintJobsWithError.Count);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(errorInfo)) result.ResponseString = "Ok";
                        }
                    }
                }
                catch (LexmarkReleaseException e)
                {
                    // remove print objects
                    jobs.ForEach(job => job.RemovePrintObject());
                    // The print objects created for the jobs were removed just above, so a
                    // rejected request leaves none attached. The specific exception type appears
                    // only through its message, under the generic LexmarkReleaseException code.
                    Logger.General().Error(device.UniqueIdentifier, e.Message);
                    result.ResponseString = "Error";
                    result.ErrorCode = (int)LexmarkReleaseErrorType.LexmarkReleaseException;
                    result.ErrorInfo = e.Message;
                }
            }
            catch (Exception e)
            {
                // Any other exception, including database failures, is logged as an exception
                // object and reported with the System code.
                Logger.General().Error(device.UniqueIdentifier, e);
                result.ResponseString = "Error";
                result.ErrorCode = (int)LexmarkReleaseErrorType.System;
                result.ErrorInfo = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Sets the user field or throws UserNotFoundException, which ReleaseJobs turns into an
        /// Error result.
        /// </summary>
        private void TryGetUser(string username)
        {
            user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
            if (user == null)
            {
                throw new UserNotFoundException("No user '" + username + "' found");
            }
        }

        /// <summary>
        /// Gets the name to record from TryGetProject and looks up the project entity by the raw
        /// id. It validates the subproject against that project, then stores both names as the
        /// user's last project and subproject.
        /// </summary>
        private void TryGetProjectAndSubproject(string projectId, string subprojectNameCandidate ) 
        {
            string projectName = string.Empty;
            string subprojectName = string.Empty;

            projectName = TryGetProject(projectId);
            // The lookup uses the transmitted id, not the name TryGetProject returned. When no
            // project has that name, the result is null and subproject validation is skipped.
            this.project = DataBase.ProjectFactory.FindByName(projectId, true);

            if (this.project != null)
            {
                ValidateSubprojectName(subprojectNameCandidate);
                // A project without subprojects records an empty last subproject.
                if (this.project.SubprojectCount() > 0)
                {
                    subprojectName = validatedSubprojectName;
                }
            }

            // projectName is stored as given: null when projects are off, the raw id for optional
            // or manual entry, or the name of a found or created project.
            user.ProjectSettings.LastProject = projectName;
            user.ProjectSettings.LastSubproject = subprojectName;
        }

        /// <summary>
        /// Returns null when projects are off. Returns the transmitted id when it is empty and
        /// optional, or when it is a manual entry without auto-add. Otherwise returns the name of
        /// an existing or newly created project, and throws ProjectMissingException when none
        /// results.
        /// </summary>
        private string TryGetProject(string projectId)
        {
            if (!user.ProjectSettings.Use)
            {
                return null;
            }

            IProject project = null;

            if (String.IsNullOrEmpty(projectId))
            {
                // no project id transmitted
                if (user.ProjectSettings.Required)
                {
                    throw new ProjectMissingException("No project id transmitted");
                }
                else
                {
                    return projectId;
                }
            }
            else
            {
                // project (id) was transmitted
                if (!user.ProjectSettings.Manual)
                {
                    // auto selection -> only existing
                    project = DataBase.ProjectFactory.FindByName(projectId, true);
                    // With auto selection an unknown id leaves project null. It then reaches the
                    // final null check whether or not a project is required, so it ends in
                    // ProjectMissingException either way.
                    if ((project == null) && user.ProjectSettings.Required)
                    {
                        throw new ProjectMissingException("No project with id '" + projectId + "' found");
                    }
                }
                else if (user.ProjectSettings.AddManual)
                {
                    // Manual entry with auto-add creates a project from the transmitted id.
                    project = DataBase.ProjectFactory.Create(projectId, "", true);
                }
                else
                {
                    // Manual entry without auto-add accepts the id as the name without checking
                    // that such a project exists.
                    return projectId;
                }
            }

            if (project == null)
            {
                throw new ProjectMissingException("No project found or created. project==null (projectId=" + projectId + ")");
            }

            return project.Name;
        }


        /// <summary>
        /// When the project has subprojects, the candidate must be non-empty and equal one
        /// subproject name; on success it is stored in validatedSubprojectName. A project without
        /// subprojects accepts any candidate and stores nothing.
        /// </summary>
        private void ValidateSubprojectName(string subprojectNameCandidate) 
        {
            long subprojectCount = project.SubprojectCount();
            if (subprojectCount > 0)
            {
                // An empty candidate gets its own message before the name search.
                if (string.IsNullOrEmpty(subprojectNameCandidate))
                {
                    throw new ProjectMissingException("no subprojects name provided");
                }
            }
            if (subprojectCount > 0)
            {
                bool found = false;
                foreach (ISubproject subproject in project.Subprojects)
                {
                    // String equality here is ordinal and case-sensitive, so "Sales" does not
                    // match "sales".
                    if (subproject.Name == subprojectNameCandidate)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new ProjectMissingException("invalid subprojects name '" + subprojectNameCandidate + "' provided");
                }

                this.validatedSubprojectName = subprojectNameCandidate;
            }

        }

        /// <summary>
        /// Adds one line per setting and marks values the device reports as changed. For example, 3
        /// changed copies give "copies=3 [Changed]", while unchanged values end with a trailing
        /// space.
        /// </summary>
        private void LogLexmarkJob(LexmarkReleaseJob job)
        {
            logText.Add("Lexmark release jobId=" + job.JobId);
            logText.Add("copies=" + job.Copies.ToString() + " " + (job.ChangedStatusCopies ? "[Changed]" : ""));
            logText.Add("duplexMode=" + job.DuplexMode + " " + (job.ChangedStatusDuplexMode ? "[Changed]" : ""));
            logText.Add("mono=" + job.Mono.ToString() + " " + (job.ChangedStatusMono ? "[Changed]" : ""));
            logText.Add("keep=" + job.KeepJob.ToString() + " " + (job.ChangedStatusKeepJob ? "[Changed]" : ""));
        }

        /// <summary>
        /// Attaches a print object to the job and fills it from the device request. Forced settings
        /// win over device changes, and device changes win over server defaults. Returns the same
        /// job instance.
        /// </summary>
        private IJob PrepareJobForRelease(IJob job, LexmarkReleaseJob esfJob, IUser user, IDevice device)
        {
            // Jobs that need a popup keep their own project fields. All others take the request's
            // project, or empty strings when no project entity was found.
            if (job.PopupType == PopupType.None)
            {
                string projectName = String.Empty;
                string subprojectName = String.Empty;

                if (project != null)
                {
                    projectName = project.Name;
                    logText.Add("project=" + project.Name);

                    if (project.SubprojectCount() > 0)
                    {
                        // This value was just validated for this project in the same ReleaseJobs
                        // call, because ValidateSubprojectName throws otherwise.
                        subprojectName = validatedSubprojectName;
                        logText.Add("subproject=" + validatedSubprojectName);
                    }
                }
                job.ProjectName = projectName;
                job.SubprojectName = subprojectName;

            }

            // CheckBalance later prices each job from PrintOrNull, falling back to the job's own
            // values when that is null.
            IPrint print = job.CreatePrintObject(device, user);

            if (!esfJob.ChangedStatusCopies)
            {
                print.SetCopies = 0;           // NOT CHANGED
            }
            else
            {
                // Device values below one are raised to one, so 0 or -2 becomes 1.
                print.SetCopies = (esfJob.Copies < 1 ? 1 : esfJob.Copies);
            }

            // Forced duplex overrides both the device request and the server default.
            if (PrintSettingsChecker.CheckForceDuplex(job, device))
            {
                print.SetDuplex = EbxDuplexMode.DuplexBook;
            }
            else if (!esfJob.ChangedStatusDuplexMode)
            {
                // Without a device change the server default decides. A result other than
                // DuplexBook or Simplex leaves SetDuplex as None.
                EbxDuplexMode setDuplex = PrintSettingsChecker.CheckDefaultDuplexMode(job, device);

                if (setDuplex == EbxDuplexMode.DuplexBook)
                {
                    // PrintDuplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                }
                else if (setDuplex == EbxDuplexMode.Simplex)
                {
                    // PrintSimplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.Simplex;
                }
                else
                {
                    print.SetDuplex = EbxDuplexMode.None;
                }
            }
            else
            {
                // Uses the device's duplex text, with None passed as the fallback value.
                print.SetDuplex = EnumUtil.Parse(esfJob.DuplexMode, EbxDuplexMode.None);
            }

            // Color follows the same priority as duplex: forced mono, then the device's own
            // choice, then the server default.
            if (PrintSettingsChecker.CheckForceMono(job, device))
            {
                print.SetColor = EbxRenderModes.GRAYSCALE;
            }
            else if (!esfJob.ChangedStatusMono)
            {
                if (PrintSettingsChecker.CheckDefaultMono(job, device))
                {
                    // PrintBwByDefault is set
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                }
                else
                {
                    // An empty SetColor keeps the job's own color, which is how CheckBalance reads
                    // it.
                    print.SetColor = string.Empty;
                }
            }
            else 
            {
                // respect mono/color setting
                if (esfJob.Mono)
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                }
                else
                {
                    print.SetColor = string.Empty;
                }
            }

            // The keep flag is always taken from the device, with no server override.
            print.Keep = esfJob.KeepJob;

            return job;
        }

        /// <summary>
        /// Sums the price of all jobs at their release settings and asks BalanceChecker whether the
        /// user can afford the total at once.
        /// </summary>
        public bool CheckBalance(IUser user, IDevice device, List<IJob> jobs)
        {
            int totalPrice = 0;
            foreach (IJob job in jobs)
            {
                IPrint print = job.PrintOrNull;

                // Without a print object the job's own copies, raised to at least 1, and its own
                // color and render mode are priced.
                int newCopies = (job.Copies < 1 ? 1 : job.Copies);
                bool newColor = job.Color;
                string newRenderMode = job.RenderMode;

                if (job.PrintOrNull != null)
                {
                    newCopies = print.SetCopies;
                    // Any non-empty SetColor prices the job as non-color with that render mode. A
                    // color job set to GRAYSCALE therefore uses the grayscale price path.
                    newColor = String.IsNullOrEmpty(print.SetColor) ? job.Color : false;
                    if (!String.IsNullOrEmpty(print.SetColor))
                    {
                        newRenderMode = print.SetColor;
                    }
                }

                if (newColor)
                {
                    totalPrice += new PriceCalculator().CalcPrice(user, device, job.Format.ToString(), newRenderMode, newColor, job.Pages, job.PagesBw, job.PagesColor, newCopies);
                }
                else
                {
                    // Non-color jobs pass zero black-and-white and color page counts. A 10-page
                    // job is priced from pages 10, copies and render mode alone.
                    totalPrice += new PriceCalculator().CalcPrice(user, device, job.Format.ToString(), newRenderMode, newColor, job.Pages, 0, 0, newCopies);
                }
            }

            return new BalanceChecker().HasUserEnoughBalanceForMobileEbxJob(user, device, totalPrice);
        }

        /// <summary>
        /// Releases every pending job of the user on this device without a selection step and
        /// returns how many were handed to Printing. Returns 0 when the device is unlicensed or the
        /// user lacks print permission.
        /// </summary>
        public int QuickPrint(IDevice device, IUser user, LexmarkReleaseDevice lexmarkReleaseDevice)
        {
            this.device = device;
            this.user   = user;

            string ip = device.UniqueIdentifier;
            bool hideColor = false;
            IEbxSession session = null;
            JobErrorReason reason = JobErrorReason.Ok;


            if (device.IsLicensedOrTrial())
            {
                // get session
                session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);   // for project and subproject

                // With a null session the permission checks are skipped and the jobs get no
                // session project.
                if (session != null)
                {
                    // check color rights
                    if (!lexmarkReleaseDevice.PrintColorPermission)
                    {
                        hideColor = true;
                    }

                    // check print rights
                    if (!lexmarkReleaseDevice.PrintPermission)
                    {
                        Logger.General().Info(ip, "Quick print not possible. No Right to Print ");

                        Lang lang = Config.Language;

                        reason = JobErrorReason.NoPermissions;
                        // The error notification runs on its own thread, so this method returns 0
                        // without waiting for it. Exceptions there are only logged.
                        var thread = new Thread((() => {
                            try
                            {
                                var errorHandling = new JobErrorHandler();
                                errorHandling.HandleErrorQuickPrint(device, user, reason);
                            }
                            catch (Exception e)
                            {
                                Logger.General().Error(ip, e);
                            }

                        }))
                        { Name = SmallBusiness.GetNameForThread() };
                        thread.Start();

                        return 0;   // error
                    }
                }
            }
            else
            {
                Logger.General().Error(ip, "device is not licensed");
                return 0;
            }

            List<IJob> releaseJobs = new List<IJob>();

            // first, get all quick print jobs (and hide FullColor jobs, if user has no right to print color)
            List<IJob> jobs = GetJobs(hideColor);

            // remove jobs for QUOTA_BALANCE accounting types
            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                // For Balance and QuotaAndBalance users, the list is replaced by the jobs
                // BalanceChecker returns.
                jobs = new BalanceChecker().GetJobsForBalance(user, device, jobs);
            }

            // release
            foreach (IJob job in jobs)
            {
                // check rights
                // no color rights -> set grayscale (already done during get)
                // no print rights -> do nothing

                // Create print and set SetColor & SetDuplex
                IPrint print = job.CreatePrintObject(device, user);
                // Each job is marked as in transfer with a fresh start time and a cleared error
                // before its settings are applied.
                print.Status = PrintJobStatus.Transfer;
                print.StartTime = System.DateTime.Now;
                print.LastError = "";

                // Settings are applied in rising priority: defaults, then force flags and script
                // conversions, then missing color rights. Each step overwrites SetColor or
                // SetDuplex and its log text, so only the last reason per setting is logged.
                string colorChanged = string.Empty;
                string duplexChanged = string.Empty;
                if (PrintSettingsChecker.CheckDefaultMono(job, device))
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorChanged = "PrintBwByDefault active. Changed to GRAYSCALE.";
                }

                EbxDuplexMode setDuplex = PrintSettingsChecker.CheckDefaultDuplexMode(job, device);
                if (setDuplex == EbxDuplexMode.DuplexBook)
                {
                    // PrintDuplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                    duplexChanged = "PrintDuplexByDefault active. Changed to DuplexBook.";
                }
                if (setDuplex == EbxDuplexMode.Simplex)
                {
                    // PrintSimplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.Simplex;
                    duplexChanged = "PrintSimplexByDefault active. Changed to Simplex.";
                }

                // Forced duplex and script conversion only touch jobs stored as simplex. A job
                // already in duplex keeps what the default step chose.
                if (job.DuplexMode == EbxDuplexMode.Simplex)
                {
                    if (PrintSettingsChecker.CheckForceDuplex(job, device))
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexChanged = "force_duplex active. Changed to DuplexBook.";
                    }
                    if (job.ScriptConvertToDuplex)
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexChanged = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                    }
                }

                // Forced mono and script conversion only apply to jobs not already rendered in
                // grayscale.
                if (job.RenderMode != EbxRenderModes.GRAYSCALE)
                {
                    if (PrintSettingsChecker.CheckForceMono(job, device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorChanged = "force_mono active. Changed to GRAYSCALE.";
                    }
                    if (job.ScriptConvertToBW)
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorChanged = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                    }
                }

                // Missing color rights override every earlier color choice, even for jobs already
                // in grayscale.
                if (!lexmarkReleaseDevice.PrintColorPermission)
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorChanged = "No color rights. Changed to GRAYSCALE";
                }

                // The color reason comes before the duplex reason, each prefixed by a space, and
                // nothing is logged when neither changed.
                string logInfo = string.Empty;
                if (!string.IsNullOrEmpty(colorChanged))
                {
                    logInfo += " " + colorChanged;
                }
                if (!string.IsNullOrEmpty(duplexChanged))
                {
                    logInfo += " " + duplexChanged;
                }
                if (!string.IsNullOrEmpty(logInfo))
                {
                    Logger.General().Info(ip, job.JobId + " " + logInfo);
                }

                // Only popup-free jobs take the session's project. Popup jobs keep their own.
                if (session != null)
                {
                    if (job.PopupType == PopupType.None)
                    {
                        job.ProjectName = session.Project;
                        job.SubprojectName = session.Subproject;
                    }
                }

                releaseJobs.Add(job);
            }

            int count = releaseJobs.Count;
            if (count > 0)
            {
                // Blocks the calling thread for the device's QuickPrintWait before the jobs are
                // handed to Printing.
                System.Threading.Thread.Sleep(device.QuickPrintWait);

                Printing printing = new Printing(device, user);
                // No error text is read back here, so the count reflects jobs handed over, not
                // jobs printed.
                printing.ReleaseJobs(releaseJobs);
            }
            return count;
        }

        /// <summary>
        /// Uses the same selection and setting rules as QuickPrint but releases through
        /// ReleaseJobsEmbedded and returns the print URLs. An empty list means an unlicensed
        /// device, missing print permission or no jobs.
        /// </summary>
        public List<string> QuickPrintCloud(IDevice device, IUser user, LexmarkReleaseDevice lexmarkReleaseDevice)
        {
            List<string> release = new List<string>();

            this.device = device;
            this.user = user;

            string serial = device.UniqueIdentifier;
            bool hideColor = false;
            IEbxSession session = null;
            JobErrorReason reason = JobErrorReason.Ok;

            // Same license and permission gate as QuickPrint, but failures return the empty list
            // instead of 0.
            if (device.IsLicensedOrTrial())
            {
                // get session
                session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);   // for project and subproject

                if (session != null)
                {
                    // check color rights
                    if (!lexmarkReleaseDevice.PrintColorPermission)
                    {
                        hideColor = true;
                    }

                    // check print rights
                    if (!lexmarkReleaseDevice.PrintPermission)
                    {
                        Logger.General().Info(serial, "Quick print not possible. No Right to Print ");

                        Lang lang = Config.Language;

                        reason = JobErrorReason.NoPermissions;
                        // The notification runs on its own thread, so the empty list returns at
                        // once.
                        var thread = new Thread((() => {
                            try
                            {
                                var errorHandling = new JobErrorHandler();
                                errorHandling.HandleErrorQuickPrint(device, user, reason);
                            }
                            catch (Exception e)
                            {
                                Logger.General().Error(serial, e);
                            }

                        }))
                        { Name = SmallBusiness.GetNameForThread() };
                        thread.Start();

                        return release;
                    }
                }
            }
            else
            {
                Logger.General().Error(serial, "device is not licensed");
                return release;
            }

            List<IJob> releaseJobs = new List<IJob>();

            // first, get all quick print jobs (and hide FullColor jobs, if user has no right to print color)
            List<IJob> jobs = GetJobs(hideColor);

            // remove jobs for QUOTA_BALANCE accounting types
            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                // For Balance and QuotaAndBalance users, the list is replaced by the jobs
                // BalanceChecker returns, as in QuickPrint.
                jobs = new BalanceChecker().GetJobsForBalance(user, device, jobs);
            }

            // release
            foreach (IJob job in jobs)
            {
                // check rights
                // no color rights -> set grayscale (already done during get)
                // no print rights -> do nothing

                // Create print and set SetColor & SetDuplex
                IPrint print = job.CreatePrintObject(device, user);
                print.Status = PrintJobStatus.Transfer;
                print.StartTime = System.DateTime.Now;
                print.LastError = "";

                string colorChanged = string.Empty;
                string duplexChanged = string.Empty;
                if (PrintSettingsChecker.CheckDefaultMono(job, device))
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorChanged = "PrintBwByDefault active. Changed to GRAYSCALE.";
                }

                EbxDuplexMode setDuplex = PrintSettingsChecker.CheckDefaultDuplexMode(job, device);
                if (setDuplex == EbxDuplexMode.DuplexBook)
                {
                    // PrintDuplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                    duplexChanged = "PrintDuplexByDefault active. Changed to DuplexBook.";
                }
                if (setDuplex == EbxDuplexMode.Simplex)
                {
                    // PrintSimplexByDefault is set
                    print.SetDuplex = EbxDuplexMode.Simplex;
                    duplexChanged = "PrintSimplexByDefault active. Changed to Simplex.";
                }

                // Only jobs stored as simplex can be switched to duplex by force or script.
                if (job.DuplexMode == EbxDuplexMode.Simplex)
                {
                    if (PrintSettingsChecker.CheckForceDuplex(job, device))
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexChanged = "force_duplex active. Changed to DuplexBook.";
                    }
                    if (job.ScriptConvertToDuplex)
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexChanged = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                    }
                }

                if (job.RenderMode != EbxRenderModes.GRAYSCALE)
                {
                    if (PrintSettingsChecker.CheckForceMono(job, device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorChanged = "force_mono active. Changed to GRAYSCALE.";
                    }
                    if (job.ScriptConvertToBW)
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorChanged = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                    }
                }

                if (!lexmarkReleaseDevice.PrintColorPermission)
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorChanged = "No color rights. Changed to GRAYSCALE";
                }

                string logInfo = string.Empty;
                if (!string.IsNullOrEmpty(colorChanged))
                {
                    logInfo += " " + colorChanged;
                }
                if (!string.IsNullOrEmpty(duplexChanged))
                {
                    logInfo += " " + duplexChanged;
                }
                if (!string.IsNullOrEmpty(logInfo))
                {
                    Logger.General().Info(serial, job.JobId + " " + logInfo);
                }

                // Popup-free jobs take the session's project and subproject.
                if (session != null)
                {
                    if (job.PopupType == PopupType.None)
                    {
                        job.ProjectName = session.Project;
                        job.SubprojectName = session.Subproject;
                    }
                }

                releaseJobs.Add(job);
            }

            int count = releaseJobs.Count;
            if (count > 0)
            {
                System.Threading.Thread.Sleep(device.QuickPrintWait);

                Printing printing = new Printing(device, user);
                // errorInfo is not inspected here, and the URLs are returned whatever it contains.
                var printJobAndUrls = printing.ReleaseJobsEmbedded(releaseJobs, out string errorInfo);

                return printJobAndUrls.Urls;
            }

            // Reached only when no job remained after filtering, so the list is still empty.
            return release;
        }

        /// <summary>
        /// Reads the user's jobs across all queues of the device, passing on hideColor and the
        /// user's popup and sort settings. Needs the user and device fields set first, as both
        /// quick-print methods do on entry.
        /// </summary>
        public List<IJob> GetJobs(bool hideColor)
        {
            return DataBase.JobFactory.GetAllForUserAndQueues(user.Oid, device.QueueIds, 0, 0, hideColor, false, user.PopupMandatory, user.Ewb.JoblistSort);
        }
    }
}
