/*
 * Builds the printing responses for an HP device panel: it lists a user's held print jobs with
 * prices and permissions, produces page previews, deletes jobs, and releases jobs with per-job
 * settings. Each request handler first resolves the caller's ip, session, device and user through
 * HpPanelTools.ParseRequest, then works through a Printing object made for that device and user.
 * The release handlers create a print object on every job, layer settings onto it in a fixed order
 * (defaults, panel choices, administrator rules, script rules), and then check quota or balance
 * against those settings before releasing. ParseJobDetails turns the panel's per-job detail string
 * into JobDetails records, and CheckBalance prices the jobs from the settings already placed on
 * their print objects, so print objects must exist before CheckBalance runs.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Hp;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.HpPanel {
    /// <summary>
    /// Stateless request handler; every method builds its own Printing, checkers and calculators
    /// per call, so one instance can serve many requests.
    /// </summary>
    internal sealed class HpPanelPrinting
	{
        /// <summary>
        /// Releases every held job of the user on this device, using per-job choices from the
        /// jobDetails parameter, and returns a success JSON "ok" or an error JSON with the
        /// collected messages.
        /// </summary>
        public JObject PrintAllJobs(WebRequest request)
        {
            string ip;
            IEbxSession session;
            IDevice device;
            IUser user;
            // Fills ip, session, device and user from the request; the rest of the method uses
            // device and user without null checks.
            HpPanelTools.ParseRequest(request, out ip, out session, out device, out user);

            string errorMessage = "";

            // In money mode the balance is checked before any job is touched, so a failure here
            // returns with no print objects created.
            if (HpTools.IsMoneyModeEnabled(device, user) && !HpPanelTools.CheckBalanceBeforeStart(session, device, out errorMessage))
            {
                return WebTools.CreateErrorJson(errorMessage);
            }

            string jobDetails = request.GetParam("jobDetails");

            // Keyed by job id; an empty or unparsable parameter gives an empty or partial
            // dictionary, and jobs with no entry keep their default settings.
            Dictionary<string, JobDetails> jobDetailsDict = ParseJobDetails(ip, jobDetails);

            // Without a license or trial nothing is released and the method ends with the
            // localized no-license error.
            if (device.IsLicensedOrTrial())
			{
                bool includeColorPrint = false;

                Printing p = new Printing(device, user);

                // Passing false here is the same flag GetPrintJobs passes when listing, so the
                // released set matches what the panel showed.
                List<IJob> jobs = p.GetJobs(includeColorPrint);

                //set correct values for job details in all jobs
                List<IJob> jobsForRelease = new List<IJob>();
                foreach (IJob job in jobs)
                {
                    JobDetails jobDetail = new JobDetails();

                    // The print object lives on the job; CheckBalance later reads its copies and
                    // color through PrintOrNull, and the quota-failure branch removes it again.
                    IPrint print = job.CreatePrintObject(device, user);
                    print.StartTime = DateTime.Now;
                    print.LastError = "";
                    // The device or user default for keeping jobs; a keep value in the job details
                    // below replaces it.
                    print.Keep = PrintSettingsChecker.CheckKeepJobAfterPrintingDefault(user, device);
                    string reasonInfoColor = string.Empty;                    
                    string reasonInfoDuplex = string.Empty;

                    // Default monochrome is applied first so that the job details, administrator
                    // rules and script rules below can all replace it.
                    if (PrintSettingsChecker.CheckDefaultMono(job, device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        reasonInfoColor = "PrintBwByDefault active. Changed to GRAYSCALE.";
                    }

                    // Panel choices replace copies and duplex outright; a missing multiCount key
                    // yields 0 copies because JobDetails leaves the field at its default.
                    if (jobDetailsDict.ContainsKey(job.JobId))
                    {                        
                        jobDetail = jobDetailsDict[job.JobId];
                        print.SetCopies = jobDetail.multiCount;
                        print.SetDuplex = jobDetail.ebxDuplexMode;
                        reasonInfoDuplex = "EWB job details found. Duplex changed to " +print.SetDuplex+ ".";
                        // printBW false writes an empty color, which also clears a grayscale set
                        // by the default-mono step above.
                        if (jobDetail.printBW)
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                        }
                        else
                        {
                            print.SetColor = "";
                        }

                        // Erasable blue is checked after printBW, so when both flags are true the
                        // job ends up erasable blue.
                        if (jobDetail.printEB)
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                        }

                        // An empty SetColor means the job's own color is kept; CheckBalance treats
                        // it that way when pricing.
                        if (print.SetColor=="")
                        {
                            reasonInfoColor = "EWB job details found. Color will not be changed.";
                        } else 
                        {
                            reasonInfoColor = "EWB job details found. Color changed to " + print.SetColor + ".";
                        }
                        
                        // Only an explicit true or false from the details replaces the keep
                        // default; null leaves it as is.
                        if (jobDetail.keep.HasValue)
                        {
                            print.Keep = jobDetail.keep.Value;
                        }
                    }

                    //force_duplex, two-sided output forced by the administrator
                    if (job.DuplexMode == EbxDuplexMode.Simplex)
                    {
                        // Duplex rules only apply to simplex jobs; the script rule runs second, so
                        // its reason text wins when both apply, though both set DuplexBook.
                        if (PrintSettingsChecker.CheckForceDuplex(job, device))
                        {
                            print.SetDuplex = EbxDuplexMode.DuplexBook;
                            reasonInfoDuplex = "force_duplex active. Changed to DuplexBook.";
                        }
                        if (job.ScriptConvertToDuplex)
                        {
                            print.SetDuplex = EbxDuplexMode.DuplexBook;
                            reasonInfoDuplex = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                        }
                    }

                    //force_mono, monochrome output forced by the administrator
                    if (job.RenderMode != EbxRenderModes.GRAYSCALE)
                    {
                        // Monochrome rules are skipped for jobs already rendered in grayscale;
                        // they overwrite any color chosen from the job details.
                        if (PrintSettingsChecker.CheckForceMono(job, device))
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            reasonInfoColor = "force_mono active. Changed to GRAYSCALE.";
                        }

                        //print rules check
                        if (job.ScriptConvertToBW)
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            reasonInfoColor = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                        }
                    }

                    //print rules check
                    if (job.RenderMode != EbxRenderModes.ERASABLEBLUE)
                    {
                        // Erasable-blue rules run last, so for a job not already erasable blue
                        // they override every earlier grayscale choice, including force_mono.
                        if (PrintSettingsChecker.CheckForceErasableBlue(job, device))
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            reasonInfoColor = "force_erasable_blue active. Changed to Erasable Blue.";
                        }

                        if (job.ScriptConvertToEB)
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            reasonInfoColor = "ScriptConvertToEB active. Changed to Erasable Blue.";
                        }
                    }

                    // Only the last color reason and the last duplex reason survive; for example a
                    // job hit by default mono and then force_mono logs only the force_mono text.
                    string reasonInfoText = string.Empty;
                    if (!string.IsNullOrEmpty(reasonInfoColor))
                    {
                        reasonInfoText += " " + reasonInfoColor;   
                    }
                    if (!string.IsNullOrEmpty(reasonInfoDuplex))
                    {
                        reasonInfoText += " " + reasonInfoDuplex;
                    }
                    if (!string.IsNullOrEmpty(reasonInfoText))
                    {
                        Logger.General().Info(ip, job.JobId + " " + reasonInfoText);
                    }

                    // Every job is added; none is filtered out in this loop.
                    jobsForRelease.Add(job);
                }

                // Quota users are first checked against remaining quota for the whole set; if that
                // fails, the balance is tried, and the chosen ReducingBalanceType tells the
                // release which one to charge.
                if (user.AccountingType==UserAccType.Quota)
				{
					QuotaChecker quotaChecker = new QuotaChecker();
                    // CheckTotalQuota receives jobs whose print objects already carry the final
                    // copies and color, so it sees the adjusted settings.
                    if (quotaChecker.CheckTotalQuota(user, device, jobsForRelease))
                    {
                        user.ReducingBalanceType = ReduceBalanceType.None;
                    } else if (CheckBalance(user, device, jobsForRelease))
                    {
                        // Balance is priced by CheckBalance from the same print objects.
                        user.ReducingBalanceType = ReduceBalanceType.Balance;
                    } else 
                    {
                        errorMessage += Text.GetText("notification.reason.no_quota_balance");
                        // Neither quota nor balance suffices, so all print objects created above
                        // are removed before returning, leaving the jobs held as before.
                        foreach(var jobforcancel in jobsForRelease)
                        {
                            jobforcancel.RemovePrintObject();
                        }
                        // This early return is a bare object with an "error" key rather than the
                        // WebTools error format used elsewhere.
                        return new JObject {
                            { "error", errorMessage }
                        };
                    }
				}
                Logger.General().Info(ip, "Printing (PrintAll) " + jobsForRelease.Count + " for " + user.Name);
                // The release message output is discarded; the response depends only on
                // errorMessage, which is empty here unless a license error was added.
                p.ReleaseJobsEmbedded(jobsForRelease, out string _);
                
            } else
            {
                Logger.General().Error(ip, "no license");
                errorMessage += Text.GetText("hp.info.no_license");
            }

			// errorMessage stays empty on a licensed device because the money-mode check returned
			// early on failure.
			if(errorMessage.Length == 0)
			{
				return WebTools.CreateSuccessJson("ok");
			} 

			return WebTools.CreateErrorJson(errorMessage);
		}

		
		/// <summary>
		/// Releases the jobs chosen on the panel with one set of settings (copies, duplex, keep,
		/// black and white) applied to all of them, then runs the same rule chain, quota check and
		/// release as PrintAllJobs.
		/// </summary>
		public JObject PrintJobs(WebRequest request)
		{
			string ip;
			IEbxSession session;
			IDevice device;
			IUser user;
            // Same parsing as in PrintAllJobs; the jobDetails parameter read below is not used by
            // this method.
            HpPanelTools.ParseRequest(request, out ip, out session, out device, out user);

            string errorMessage = "";

			if(HpTools.IsMoneyModeEnabled(device, user) && !HpPanelTools.CheckBalanceBeforeStart(session, device, out errorMessage))
			{
				return WebTools.CreateErrorJson(errorMessage);
			}

			string jobDetails = request.GetParam("jobDetails");
			// Flags are true only for the exact lowercase string "true"; anything else counts as
			// false.
			bool printAllChecked = (request.GetParam("printAllChecked").Equals("true"));
			bool keepJobsChecked = (request.GetParam("keepJobsChecked").Equals("true"));
            bool forceBwChecked = (request.GetParam("forceBwChecked").Equals("true"));
            string jobsForRelease = request.GetParam("jobsForRelease");
            bool lastStateAllSelected = (request.GetParam("lastStateAllSelected").Equals("true"));
            string deselectedJobIds = request.GetParam("deselectedJobIds");
            
			HpDuplexMode duplexMode = default(HpDuplexMode);
			// Case-sensitive parse; on an unknown value TryParse leaves duplexMode at the enum
			// default.
			Enum.TryParse(request.GetParam("plexMode"), false, out duplexMode);

			int copies = 1;
            // On a missing or non-numeric value int.TryParse sets copies to 0, overwriting the
            // initial 1.
            int.TryParse(request.GetParam("copies"), out copies);
            
			// The ids arrive comma-separated; an empty parameter splits into a single empty id,
			// which matches no job.
			string[] jobIds = jobsForRelease.Split(new string[] { "," }, StringSplitOptions.None);
            string[] deselectedJobIdsArray = deselectedJobIds.Split(new string[] { "," }, StringSplitOptions.None);

            if (device.IsLicensedOrTrial())
			{
                bool includeColorPrint = false;

                Printing p = new Printing(device, user);

                List<IJob> jobs = new List<IJob>();
                // With printAllChecked the explicit id list is ignored and every job visible to
                // the user on this device is taken.
                if (printAllChecked)
				{
                    jobs = p.GetJobs(includeColorPrint);
                }
				else
				{
					// Requested ids are kept only if they belong to the user's own visible job
					// list, so ids of other users' jobs are skipped.
					HashSet<string> userJobIds = new HashSet<string>(p.GetJobs(includeColorPrint).Select(j => j.JobId));
					foreach(string jobId in jobIds)
					{
						if (!userJobIds.Contains(jobId))
						{
							continue;
						}
						// The job is looked up again by id; an id that no longer resolves is
						// dropped.
						IJob job = JobFactory.FindByJobId(jobId);
						if(job != null)
						{
							jobs.Add(job);
						}
					}
                    // When the panel last had everything selected, all of the user's jobs are
                    // added except the deselected ones and those already chosen, so unloaded pages
                    // of the list are included too.
                    if (lastStateAllSelected && deselectedJobIdsArray.Length > 0)
                    {
                        List<IJob> jobsComplete = JobFactory.GetAllForUsers(new List<OID> { user.Oid });
                        // Filtering on jobs already in the list keeps each job from being added
                        // twice.
                        jobsComplete.RemoveAll(job => deselectedJobIdsArray.Contains(job.JobId) || jobs.Any(j => j.JobId == job.JobId));
                        jobs.AddRange(jobsComplete);
                    }
                }

				List<IJob> jobsForPrint = new List<IJob>();
                foreach (IJob job in jobs)
				{
                    // The panel's settings are set first; default mono and the administrator and
                    // script rules below may override color and duplex.
                    IPrint print = job.CreatePrintObject(device, user);					
					print.StartTime = DateTime.Now;
					print.LastError = "";
					// Unlike PrintAllJobs, keep comes only from the panel checkbox, not from the
					// device default.
					print.Keep = keepJobsChecked;
                    print.SetHpDuplex = duplexMode;
                    print.SetCopies = copies;

					// An empty color means the job keeps its own color.
					if(forceBwChecked)
					{
						print.SetColor = EbxRenderModes.GRAYSCALE;
					}
					else
					{
						print.SetColor = "";
                    }

                    string reasonInfoColor = string.Empty;
                    string reasonInfoDuplex = string.Empty;

                    // Default mono runs after the checkbox, so an unchecked box still ends up
                    // grayscale when default mono applies.
                    if (PrintSettingsChecker.CheckDefaultMono(job, device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        reasonInfoColor = "PrintBwByDefault active. Changed to GRAYSCALE.";
                    }

                    //force_duplex, two-sided output forced by the administrator
                    if (job.HpDuplexMode == HpDuplexMode.Simplex)
                    {
                        // Same ordering as in PrintAllJobs but on the HP duplex mode: only simplex
                        // jobs are forced, and the script rule runs second.
                        if (PrintSettingsChecker.CheckForceDuplex(job, device))
                        {
                            print.SetHpDuplex = HpDuplexMode.DuplexBook;
                            reasonInfoDuplex = "force_duplex active. Changed to DuplexBook.";
                        }                        
                        if (job.ScriptConvertToDuplex)
                        {
                            print.SetHpDuplex = HpDuplexMode.DuplexBook;
                            reasonInfoDuplex = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                        }
                    }

                    //force_mono, monochrome output forced by the administrator
                    if (job.RenderMode != EbxRenderModes.GRAYSCALE)
                    {
                        // Skipped for jobs already grayscale; overrides the panel color.
                        if (PrintSettingsChecker.CheckForceMono(job, device))
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            reasonInfoColor = "force_mono active. Changed to GRAYSCALE.";
                        }
                        
                        //print rules check
                        if (job.ScriptConvertToBW)
                        {
                            print.SetColor = EbxRenderModes.GRAYSCALE;
                            reasonInfoColor = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                        }
                    }

                    //print rules check
                    if (job.RenderMode != EbxRenderModes.ERASABLEBLUE)
                    {
                        // Runs last, so erasable blue wins over any grayscale set above for jobs
                        // not already erasable blue.
                        if (PrintSettingsChecker.CheckForceErasableBlue(job, device))
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            reasonInfoColor = "force_erasable_blue active. Changed to Erasable Blue.";
                        }

                        if (job.ScriptConvertToEB)
                        {
                            print.SetColor = EbxRenderModes.ERASABLEBLUE;
                            reasonInfoColor = "ScriptConvertToEB active. Changed to Erasable Blue.";
                        }
                    }

                    string reasonInfoText = string.Empty;
                    if (!string.IsNullOrEmpty(reasonInfoColor))
                    {
                        reasonInfoText += " " + reasonInfoColor;
                    }
                    if (!string.IsNullOrEmpty(reasonInfoDuplex))
                    {
                        reasonInfoText += " " + reasonInfoDuplex;
                    }
                    if (!string.IsNullOrEmpty(reasonInfoText))
                    {
                        Logger.General().Info(ip, job.JobId + " " + reasonInfoText);
                    }

                    jobsForPrint.Add(job);
				}
                // Same quota-then-balance decision as in PrintAllJobs, applied to the selected
                // jobs only.
                if (user.AccountingType == UserAccType.Quota)
                {
                    QuotaChecker quotaChecker = new QuotaChecker();
                    if (quotaChecker.CheckTotalQuota(user, device, jobsForPrint))
                    {
                        user.ReducingBalanceType = ReduceBalanceType.None;
                    }
                    else if (CheckBalance(user, device, jobsForPrint))
                    {
                        user.ReducingBalanceType = ReduceBalanceType.Balance;
                    }
                    else
                    {
                        errorMessage += Text.GetText("notification.reason.no_quota_balance");
                        // Removing the print objects leaves the selected jobs held and unchanged
                        // when neither quota nor balance covers them.
                        foreach (var jobforcancel in jobsForPrint)
                        {
                            jobforcancel.RemovePrintObject();
                        }
                        return new JObject {
                            { "error", errorMessage }
                        };
                    }
                }
                Logger.General().Info(ip, "Printing " + jobsForPrint.Count + " for " + user.Name);

                // The release output message is discarded, as in PrintAllJobs.
                p.ReleaseJobsEmbedded(jobsForPrint, out string _);
                
            } else
            {
                Logger.General().Error(ip, "no license");
                errorMessage += Text.GetText("hp.info.no_license");
            }

			if(errorMessage.Length == 0)
			{
				return WebTools.CreateSuccessJson("ok");
			} 

			return WebTools.CreateErrorJson(errorMessage);
        }
        
        /// <summary>
        /// Deletes the selected jobs, or all visible jobs minus the deselected ones, through
        /// JobRemover, and returns "ok" unless the device is unlicensed.
        /// </summary>
        public JObject DeleteJobs(WebRequest request)
        {
            string ip;
            IEbxSession session;
            IDevice device;
            IUser user;
            HpPanelTools.ParseRequest(request, out ip, out session, out device, out user);

            string jobDetails = request.GetParam("jobDetails");
			bool selectAllChecked = (request.GetParam("selectAllChecked").Equals("true"));
			string jobsToDelete = request.GetParam("jobsToDelete");
            bool lastStateAllSelected = (request.GetParam("lastStateAllSelected").Equals("true"));
            string deselectedJobIds = request.GetParam("deselectedJobIds");

            string[] jobIds = jobsToDelete.Split(new string[] { "," }, StringSplitOptions.None);
            string[] deselectedJobIdsArray = deselectedJobIds.Split(new string[] { "," }, StringSplitOptions.None);

            // The parsed details are not used further in this method.
            Dictionary<string, JobDetails> jobDetailsDict = ParseJobDetails(ip, jobDetails);

            string errorMessage = "";

            if (device.IsLicensedOrTrial())
            {
                Printing p = new Printing(device, user);

                
				List<IJob> jobs = new List<IJob>();
				// Select-all starts from every visible job and then removes each deselected job
				// that can still be found by id.
				if (selectAllChecked)
				{
					jobs = p.GetJobs(false);
                        // The emptiness check is on the raw string because splitting an empty
                        // string still yields one empty id.
                        if (!string.IsNullOrEmpty(deselectedJobIds))
                        {
                            foreach (string deselectedJobIdString in deselectedJobIdsArray)
                            {
                                IJob jobDeselected = JobFactory.FindByJobId(deselectedJobIdString);
                                if (jobDeselected != null)
                                {
                                    // List.Remove drops the first element equal to the looked-up
                                    // job; when there is none the list is unchanged.
                                    jobs.Remove(jobDeselected);
                                    
                                }
                            }
                        }
				}
				else
				{
					// As in PrintJobs, only ids belonging to the user's visible jobs are deleted.
					HashSet<string> userJobIds = new HashSet<string>(p.GetJobs(false).Select(j => j.JobId));
					foreach (string jobId in jobIds)
					{
						if (!userJobIds.Contains(jobId))
						{
							continue;
						}
						IJob job = JobFactory.FindByJobId(jobId);
						if (job != null)
						{
							jobs.Add(job);
						}
					}

                        // When everything was selected before, all of the user's jobs except the
                        // deselected ones are appended to those picked by id.
                        if (lastStateAllSelected && deselectedJobIdsArray.Length > 0)
                        {
                            List<IJob> jobsComplete = JobFactory.GetAllForUsers(new List<OID> { user.Oid });
                            jobsComplete.RemoveAll(job => deselectedJobIdsArray.Contains(job.JobId));
                            jobs.AddRange(jobsComplete);
                        }
                    }

                JobRemover remover = new JobRemover();
                // EcoReason.Empty is passed as the deletion reason.
                remover.DeleteJobs(device, jobs, EcoReason.Empty);
                
            }
            else
            {
                Logger.General().Error(ip, "no license");
                errorMessage += Text.GetText("hp.info.no_license");
            }

            if (errorMessage.Length == 0)
            {
                return WebTools.CreateSuccessJson("ok");
            }

            return WebTools.CreateErrorJson(errorMessage);
        }

        /// <summary>
        /// Returns one page of the user's held jobs for the panel list, with per-job prices, totals
        /// over all jobs, the user's balance, device defaults and permissions; an unknown user or
        /// device yields an empty object.
        /// </summary>
        public JObject GetPrintJobs(WebRequest request, IEbxSession session)
        {
            Lang lang = Config.Language;

            string ip = HpPanelTools.GetIp(request);
			// On a demo server the configured demo device ip replaces the caller's address, so
			// lookups go to that device.
			if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp))
			{
				ip = Config.DemoDeviceIp;
			}

			string userOid = request.GetParam("userBsonId");

			int page = 0;
			// page is zero-based; a missing value parses to 0.
			int.TryParse(request.GetParam("page"), out page);

			int lines = 6;
			// A missing, invalid or non-positive line count falls back to 6 rows per page.
			if (!int.TryParse(request.GetParam("lines"), out lines) || lines < 1)
			{
				lines = 6;
			}

            string sortOrder = request.GetParam("sort_order");

            JObject json = new JObject();

            // The user comes from the userBsonId parameter, not from the session.
            IUser user = UserFactory.FindByOID(Oid.Parse(userOid));
            if (user != null)
            {
                Logger.General().Info(ip, "dbUser=" + user.Name);
            } else
            {
                Logger.General().Error(ip, "Can't find user for bsonId=" + userOid);
                return json;
            }

			IDevice dbDevice = DeviceFactory.FindByIpOrResolvedIp(ip);
			if (dbDevice == null)
			{
				Logger.General().Error(ip, "Can't find device for ip=" + ip);
				return json;
			}

            EwbJoblistSort joblistSort = user.Ewb.JoblistSort;

            bool ShowColorJobs = false;

            Printing panelService = new Printing(dbDevice, user);
            // The full list is loaded only to count jobs and sum totals; the rows shown come from
            // the paged call below.
            List<IJob> allJobs = panelService.GetJobs(ShowColorJobs);
			int jobCount = allJobs.Count;
                       
			// Highest zero-based page index: 13 jobs at 6 lines gives 12 / 6 = 2, so pages 0 to 2;
			// with no jobs -1 / 6 truncates to 0.
			int pages = (jobCount - 1) / lines;

			// A requested page past the end is clamped to the last page and a negative one to the
			// first; with 13 jobs, 6 lines and page 5, currentPage is 2.
			int currentPage = page;
			if (page > pages)
			{
				currentPage = pages;
			}
			else if (page < 0)
			{
				currentPage = 0;
			}

			// First row of the page, for example 2 * 6 = 12, so the slice holds the 13th job only.
			int start = currentPage * lines;

            int totalPrice = 0;
            int totalPriceBw = 0;
            IPriceTable priceTable = PriceTableFactory.GetForDeviceOrDefault(dbDevice);
            // Two totals over all jobs: one priced with the job's own color, one priced as black
            // and white with zero color pages.
            foreach (IJob job in allJobs) {
                totalPrice += new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                totalPriceBw += new PriceCalculator().GetPrintPriceTallezo(priceTable, job.Pages, 0, 0, job.Copies, false, job.Format);
            }

            // The paged query also applies the user's sort order, so rows follow joblistSort.
            List<IJob> slice = panelService.GetJobs(start, lines, ShowColorJobs, joblistSort, false);

			Logger.General().Info(ip,
				"jobCount=" + jobCount.ToString() + " " +
				"dbDevice=" + dbDevice.IpAddress + " " +
				"dbUser=" + user.Name + " " +
				"hideColor=" + ShowColorJobs.ToString());
            
            JArray jobs = new JArray();
            for (int i = 0; i < slice.Count; i++)
            {

                string jobId = "0";
                int pricePerJob = 0;
                int pricePerJobBw = 0;
                string ownerName = "";
                string jobName = "";
                string displayDateTime = "";
                string pagesStr = "";
                string pagesCalcStr = "";
                string copies = "";
                string projectName = "";
                string subProjectName = "";
                string colorCode = "bw";
                string jobSubmittedInfos = "";
                string priceStr = "";
                string format = "";
                string size = "";

                // Slots start as blanks; the fields are then filled from the job at index i.
                if (i < slice.Count)
                {
                    IJob job = slice[i];
                    jobId = job.JobId;
                    ownerName = job.UserName;
                    jobName = job.DocumentName;

                    // Jobs created on today's date show only the time; older jobs show only the
                    // date.
                    if (job.Created.DayOfYear == DateTime.Now.DayOfYear && job.Created.Year == DateTime.Now.Year)
                    {
                        displayDateTime = string.Format("{0:HH:mm:ss}", job.Created);
                    }
                    else
                    {
                        displayDateTime = string.Format("{0:yyyy-MM-dd}", job.Created);
                    }

                    pagesStr = job.Pages.ToString();
					pagesCalcStr = job.Pages.ToString();
					// A copy count below 1 is shown as 1.
					copies = (job.Copies<1 ? 1 : job.Copies).ToString();
					projectName = job.ProjectName;
                    subProjectName = job.SubprojectName;
                    size = job.Size.ToString("N0") + " bytes";
                    format = job.Format.ToString();

                    // A row is marked color only when the job is color and no script or
                    // forced-mono rule turns it black and white.
                    if (!job.ScriptConvertToBW && job.Color && !PrintSettingsChecker.CheckForceMono(job, dbDevice))
                    {
                        colorCode = "color";
                    }
                    pricePerJob += new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                    pricePerJobBw += new PriceCalculator().GetPrintPriceTallezo(priceTable, job.Pages, 0, 0, job.Copies, false, job.Format);
                    // When forced mono or a script rule applies, calc_cost is replaced by the
                    // black-and-white price.
                    if (PrintSettingsChecker.CheckForceMono(job, dbDevice) || job.ScriptConvertToBW)
                    {
                        pricePerJob = pricePerJobBw;
                    }
                    // Default mono only changes the displayed cost string; calc_cost keeps the
                    // price set above.
                    if (PrintSettingsChecker.CheckDefaultMono(job, dbDevice))
                    {
                        priceStr = new CurrencyBuilder().Create((long)(pricePerJobBw * job.Copies), true);
                    }
                    else
                    {
                        priceStr = new CurrencyBuilder().Create((long)(pricePerJob * job.Copies), true);
                    }

                    // The submitted text includes date and time only when the job records a
                    // submission time; otherwise only the client is filled in.
                    if (job.Submitted != null)
                    {
                        DateTime submittedDateTime = (DateTime)job.Submitted;
                        jobSubmittedInfos = String.Format(Text.GetText("queue.box.job.props.submitted.time", lang), job.Client, DateTimeTools.ToDateString(submittedDateTime), DateTimeTools.ToTimeString(submittedDateTime));

                    }
                    else
                    {
                        jobSubmittedInfos = String.Format(Text.GetText("queue.box.job.props.submitted", lang), job.Client);
                    }

                }

                JObject jobObj = new JObject();
                jobObj.Add("job_id", jobId);
                jobObj.Add("calc_cost", pricePerJob);
                jobObj.Add("calc_cost_bw", pricePerJobBw);
                jobObj.Add("username", ownerName);
                jobObj.Add("docname", jobName);
                jobObj.Add("date_time", displayDateTime);
                jobObj.Add("project", projectName);
                jobObj.Add("subproject", subProjectName);
                jobObj.Add("pages", pagesStr);
				jobObj.Add("calc_pages", pagesCalcStr);
				jobObj.Add("copies", copies);
                jobObj.Add("cost", priceStr);
                jobObj.Add("color_mode", colorCode);
                jobObj.Add("submitted", jobSubmittedInfos);
                jobObj.Add("format", format);
                jobObj.Add("size", size);

                jobs.Add(jobObj);
            }

            json.Add("jobs", jobs);
            json.Add("rows", lines);
            // Echoes the requested page as a one-based number.
            json.Add("page", page + 1);
            json.Add("allJobsSize", jobCount);
            json.Add("totalPrice", totalPrice);
            json.Add("totalPriceBw", totalPriceBw);
            // Balance.Value is read on the user found above.
            json.Add("availableBalance", user.Balance.Value);

            json.Add("keepJobsChecked", dbDevice.KeepJobsAfterPrintingDefault);
            json.Add("keepJobsEditable", dbDevice.KeepJobsAfterPrintingUserEditable);
            json.Add("defaultBw", dbDevice.DefaultMono);
            // The flag is only present for black-and-white devices; the panel gets no key at all
            // for color devices.
            if (!dbDevice.IsColor)
            {
                json.Add("bwOnlyDevice", true);
            }
            
            // Each permission is true unless the matching administrator rule forces duplex or mono
            // for this user on this device.
            JObject permission = new JObject();
            permission.Add("one_sided_copy_output", !PrintSettingsChecker.CheckForceDuplex(user, dbDevice));
            permission.Add("print_in_color", !PrintSettingsChecker.CheckForceMono(user, dbDevice));

            // VerifyUserPermissions receives the object by ref and may add or change entries for
            // the session before it is returned.
            PrintJobPermissionChecker.VerifyUserPermissions(dbDevice, session, ref permission);

            json.Add("permissions", permission);
            return json;
		}

        /// <summary>
        /// Renders one page of a job as a preview file and returns its name; jobs that are unknown
        /// or not in the user's list on this device give a localized error.
        /// </summary>
        public JObject GetPrintJobPreview(WebRequest request, IDevice device, IUser user)
        {
            JObject json = new JObject();
            string ipAddress = request.RemoteAddress;

            string jobId = request.GetParam("jobId");
            int jobPage = 1;
            // jobPage is used as given; a missing or invalid value makes TryParse set it to 0.
            int.TryParse(request.GetParam("jobPage"), out jobPage);

            IJob job = JobFactory.FindByJobId(jobId);
            // Checking membership in the user's job list keeps a caller from previewing another
            // user's job by id.
            if (job == null || !new Printing(device, user).GetJobs(false).Any(j => j.JobId == jobId))
            {
                return WebTools.CreateErrorJson(Text.GetText("hp.panel.printjobs.error.preview"));
            }

            // An empty result means the preview could not be created.
            string filenameJustPage = new LocalPrintPreview(job, ipAddress).CreatePreview(jobPage, 96);
            if (string.IsNullOrEmpty(filenameJustPage))
            {
                return WebTools.CreateErrorJson(Text.GetText("hp.panel.printjobs.error.preview"));
            }

            // By default the name is returned with the relative preview directory in front.
            string filename = Application.HpPrintPreviewRelativeDir + filenameJustPage;

            // For each page description language with encryption enabled, the bare file name is
            // returned instead of the prefixed path.
            if (job.PJL == PrintJobLanguage.PCLXL || job.PJL == PrintJobLanguage.PCLXL)
            {
                if (LocalPrintPreview.EncryptPCL == true)
                {
                    filename = filenameJustPage;
                }
            }
            else if (job.PJL == PrintJobLanguage.POSTSCRIPT)
            {
                if (LocalPrintPreview.EncryptPostScript == true)
                {
                    filename = filenameJustPage;
                }
            }
            else if (job.PJL == PrintJobLanguage.PDF)
            {
                if (LocalPrintPreview.EncryptPdf == true)
                {
                    filename = filenameJustPage;
                }
            }

            json.Add("previewFilename", filename);

            return json;
        }

        /// <summary>
        /// Parses the panel's job-details string into a dictionary of JobDetails by job id, using
        /// string splitting rather than a JSON parser.
        /// </summary>
        public Dictionary<string, JobDetails> ParseJobDetails(string ip, string jobDetails)
        {
            Dictionary<string, JobDetails> jobDetailsDict = new Dictionary<string, JobDetails>();
            // Null, empty or "{}" input returns an empty dictionary.
            if (jobDetails == null || jobDetails.Length == 0 || jobDetails == "{}")
            {
                return jobDetailsDict;
            }

            try
            {
                // For {"J1":{"multiCount":2,"printBW":true},"J2":{"keep":false}}, splitting on
                // "}," separates one chunk per job; removing quotes and braces and the leading "{"
                // gives J1:{multiCount:2,printBW:true and J2:{keep:false.
                string[] jobDetailsList = jobDetails.Split(new string[] { "}," }, StringSplitOptions.None);
                for (int i = 0; i < jobDetailsList.Length; i++)
                {
                    jobDetailsList[i] = jobDetailsList[i].Replace("\"", "");
                    jobDetailsList[i] = jobDetailsList[i].Replace("}", "");
                    if (jobDetailsList[i].StartsWith("{"))
                    {
                        jobDetailsList[i] = jobDetailsList[i].Remove(0, 1);
                    }
                }
                for (int i = 0; i < jobDetailsList.Length; i++)
                {
                    //get jobid
                    string[] jobDetailString = jobDetailsList[i].Split(new string[] { "{" }, StringSplitOptions.None);
                    JobDetails jobDetail = new JobDetails();

                    // Splitting J1:{multiCount:2,printBW:true on "{" gives J1: and
                    // multiCount:2,printBW:true; dropping the colon leaves the id J1.
                    string strJobId = jobDetailString[0].Replace(":", "");
                    // A chunk with no "{" has no second element, so indexing it throws and is
                    // caught below.
                    string[] jobDetailValues = jobDetailString[1].Split(new string[] { "," }, StringSplitOptions.None);
                    foreach (string jobDetailValue in jobDetailValues)
                    {
                        // Each pair splits on ":" into name and value; unknown names are ignored
                        // and missing names keep the field defaults.
                        string[] jobDetailValueSplit = jobDetailValue.Split(new string[] { ":" }, StringSplitOptions.None);
                        if (jobDetailValueSplit[0] == "multiCount")
                        {
                            // A non-numeric count leaves multiCount at 0.
                            int.TryParse(jobDetailValueSplit[1], out jobDetail.multiCount);
                        }
                        else if (jobDetailValueSplit[0] == "duplexMode")
                        {
                            // An unknown duplex value falls back to the enum default.
                            jobDetail.ebxDuplexMode = EnumUtil.Parse<EbxDuplexMode>(jobDetailValueSplit[1], default(EbxDuplexMode));
                        }
                        else if (jobDetailValueSplit[0] == "printBW")
                        {
                            jobDetail.printBW = jobDetailValueSplit[1] == "true" ? true : false;
                        }
                       else if (jobDetailValueSplit[0] == "printEB")
                        {
                            jobDetail.printEB = jobDetailValueSplit[1] == "true" ? true : false;
                        }
                       else if (jobDetailValueSplit[0] == "keep")
                        {
                            // Any value other than "true" or "false" gives null, so the caller
                            // keeps its own default.
                            if (jobDetailValueSplit[1] == "true")
                            {
                                jobDetail.keep = true;
                            }
                            else if (jobDetailValueSplit[1] == "false")
                            {
                                jobDetail.keep = false;
                            }
                            else
                            {
                                jobDetail.keep = null;
                            }
                        }
                    }
                    // Dictionary.Add throws on a repeated job id, which ends parsing.
                    jobDetailsDict.Add(strJobId, jobDetail);
                }
            } catch (Exception e)
            {
                // On any exception the error is logged and the entries added so far are returned.
                Logger.General().Error(ip, e);
            }

            return jobDetailsDict;
        }

        /// <summary>
        /// Sums the price of all jobs using their print-object settings where present and asks
        /// BalanceChecker whether the user's balance covers the total.
        /// </summary>
        private bool CheckBalance(IUser user, IDevice device, List<IJob> jobs)
        {
            int costs = 0;

            foreach (IJob job in jobs)
            {
                // Without a print object, copies come from the job, floored at 1.
                int copies = job.Copies < 1 ? 1 : job.Copies;
                bool color = job.Color;

                // A print object supplies its copies, which may be 0 if the panel sent no count.
                if (job.PrintOrNull != null)
                {
                    copies = job.PrintOrNull.SetCopies;
                    // An empty SetColor keeps the job's color; any other value counts as color
                    // only if it is not grayscale and the job is color, so erasable blue on a
                    // color job is priced as color.
                    color = string.IsNullOrEmpty(job.PrintOrNull.SetColor) ? job.Color : (job.PrintOrNull.SetColor != EbxRenderModes.GRAYSCALE && job.Color);

                }
                // Color jobs are priced with their black-and-white and color page split; otherwise
                // both splits are passed as 0.
                if (color)
                {
                    costs += new PriceCalculator().CalcPrice(user, device, job.Format.ToString(),
                                                      job.RenderMode,
                                                      color,
                                                      job.Pages, job.PagesBw, job.PagesColor, copies);
                }
                else
                {
                    costs += new PriceCalculator().CalcPrice(user, device, job.Format.ToString(),
                                                      job.RenderMode,
                                                      color,
                                                      job.Pages, 0, 0, copies);
                }

            }

            BalanceChecker balanceChecker = new BalanceChecker();
            // The summed cost is compared against the user's balance for this device.
            return balanceChecker.HasUserEnoughBalanceForMobileEbxJob(user, device, costs);
        }
        
        /// <summary>
        /// Per-job choices sent by the panel, filled by ParseJobDetails and read by PrintAllJobs.
        /// </summary>
        public class JobDetails
        {
            /// <summary>
            /// Copies to print; 0 unless the multiCount key parsed as a number.
            /// </summary>
            public int multiCount;
            public EbxDuplexMode ebxDuplexMode;
            public bool printBW;
            public bool printEB;
            /// <summary>
            /// Null means the panel sent no usable keep value, so the device or user default
            /// applies.
            /// </summary>
            public bool? keep;
        }
    }
}
