/*
 * Serves the user portal's AJAX requests for print jobs. It lists a page of jobs with their
 * release devices and prices, checks for hidden jobs, releases, deletes and reassigns jobs, builds
 * page previews, and lets the user search, choose and favorite projects. Every handler reads its
 * inputs from WebRequestArguments and answers with a JObject, built field by field or through the
 * WebTools error, warning and success helpers. All handlers share the user captured at
 * construction. The project handlers write the chosen project and the favorites into that user's
 * ProjectSettings, which the listing and release handlers later read. When team print is active,
 * users named directly, department members and Active Directory security group members widen the
 * set of jobs that can be listed, deleted or reassigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Mobile.Service;
using quaravan.Mobile.Service.Release;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Userportal.Ajax
{
	/// <summary>
	/// Holds no per-request state apart from the user, so one instance can answer every portal call
	/// for that user.
	/// </summary>
	class AjaxPrintJobsPage
	{
		/// <summary>
		/// The caller whose jobs, team print settings and project settings every handler reads; the
		/// project handlers also write back into its ProjectSettings.
		/// </summary>
		private IUser user;

		/// <summary>
		/// Returns an instance of the AjaxPrintJobsPage-Class
		/// </summary>
		/// <param name="user">Current user</param>
		/// <param name="language">The language to translate the user interface to</param>
		public AjaxPrintJobsPage (IUser user, Lang language)
		{
			this.user = user;
		}

		/// <summary>
		/// Gets a page of the print jobs of the user and of its teamprint users.
		/// </summary>
		/// <param name="args">The parameters from the HTTP-Request</param>
		/// <returns>A JSON object containing the metadata of the jobs</returns>
		public JObject PrintJobsGetJobs (WebRequestArguments args)
		{

			var json = new JObject ();

			int skip = args.GetInteger ("skip", 0);
			// The first page (skip 0) returns 5 jobs; any later page returns 10.
			int takeCount = (skip > 0) ? 10 : 5;

			// GetAllForUsers methods contains only jobs from queues which are not hidden, except hiddenQueue
			var allJobs = DataBase.JobFactory.GetAllForUserAndQueuesWithHidden (user.Oid, DataBase.QueueFactory.GetAll ().Select (q => q.Oid).ToList (), 0, 0, false, false, user.PopupMandatory, user.Ewb.JoblistSort);


			// Any failure while collecting team print jobs is only logged, so the caller still
			// gets their own jobs.
			try {
				if (user.Teamprint.IsTeamPrintActive) {
					var allTeamPrintJobs = new List<IJob> ();
					// Each team print user other than the caller adds their own jobs; these
					// queries pass true where the caller's query above passes false.
					foreach (var userOid in user.Teamprint.Users) {
						if (!userOid.Equals (user.Oid)) {
							// This local user hides the field inside the loop, so the log line in
							// the else branch must use this.user to name the caller.
							var user = DataBase.UserFactory.FindByOID (userOid);
							if (user != null) {
								allTeamPrintJobs.AddRange (DataBase.JobFactory.GetAllForUserAndQueuesWithHidden (user.Oid, DataBase.QueueFactory.GetAll ().Select (q => q.Oid).ToList (), 0, 0, false, true, user.PopupMandatory, user.Ewb.JoblistSort));
							} else {
								Logger.General ().Info (null, "User=" + this.user.Name + " > Teamprint User for OID='" + userOid + "' not found.");
							}
						}
					}

					// Every member of each team print department except the caller is reloaded by
					// OID before their jobs are added.
					foreach (var depOid in user.Teamprint.Departments) {
						var allUsersForDep = DataBase.UserFactory.GetAllForDepartment (depOid);
						foreach (var userForDep in allUsersForDep) {
							if (!userForDep.Oid.Equals (user.Oid)) {
								var user = DataBase.UserFactory.FindByOID (userForDep.Oid);
								if (user != null) {
									allTeamPrintJobs.AddRange (DataBase.JobFactory.GetAllForUserAndQueuesWithHidden (user.Oid, DataBase.QueueFactory.GetAll ().Select (q => q.Oid).ToList (), 0, 0, false, true, userForDep.PopupMandatory, user.Ewb.JoblistSort));
								} else {
									Logger.General ().Info (null, "User=" + this.user.Name + " > Teamprint User for OID='" + depOid + "' not found.");
								}
							}
						}
					}

					// teamPrintUsers will be empty until its first use, so we need to get all jobs from security groups again, because in the first use the teamPrintUser isn't filled
					var secGroups = new ActiveDirectoryGroups ();
					// Security groups are resolved through ActiveDirectoryGroups, and each group
					// is expanded to its members, one directory lookup per group.
					Logger.General ().Info (null, "User=" + user.Name + " Getting group members for " + user.Teamprint.SecurityGroups.Count + " securityGroups");
					foreach (var grp in user.Teamprint.SecurityGroups) {
						var securityGroup = secGroups.GetFor (grp);
						Logger.General ().Info (null, "User=" + user.Name + " Getting group members for security group " + securityGroup.LongName);
						// Use Stopwatch to avoid EWB user logon timeouts
						var sw = new Stopwatch ();
						// The timer covers only the member lookup, because that call is the one
						// that can run long enough to hit the login timeout.
						sw.Start ();
						var usersInGroup = secGroups.GetGroupMembers (securityGroup.Domain, securityGroup.Name);
						sw.Stop ();
						// Over 50000 ms logs an error event, over 20000 ms a warning; for example,
						// 30000 ms gives only the warning and 60000 ms only the error.
						if (sw.ElapsedMilliseconds > 50000) {
							EventLogger.Error ("event.ewb.user.login.timeout", new string [] { user.Name, sw.ElapsedMilliseconds.ToString () });
							Logger.General ().Error (null, "User=" + user.Name + " Getting group members took " + sw.ElapsedMilliseconds + " ms. This might cause an EWB timeout");
						} else if (sw.ElapsedMilliseconds > 20000) {
							EventLogger.Warning ("event.ewb.user.login.timeout", new string [] { user.Name, sw.ElapsedMilliseconds.ToString () });
							Logger.General ().Warning (null, "User=" + user.Name + " Getting group members took " + sw.ElapsedMilliseconds + " ms. This might cause an EWB timeout");
						}
						Logger.General ().Info (null, "User=" + user.Name + " Found " + usersInGroup.Count + " users (" + sw.ElapsedMilliseconds + " ms)");
						// Group members reach the job query directly, without the reload by OID
						// used for named users and department members.
						foreach (var u in usersInGroup) {
							if (!u.Oid.Equals (user.Oid)) {
								allTeamPrintJobs.AddRange (DataBase.JobFactory.GetAllForUserAndQueuesWithHidden (u.Oid, DataBase.QueueFactory.GetAll ().Select (q => q.Oid).ToList (), 0, 0, false, true, u.PopupMandatory, u.Ewb.JoblistSort));
							}
						}
					}
					// Team jobs are merged only after all three sources have been collected, so a
					// failure in one source drops every team job but keeps the caller's own jobs.
					allJobs.AddRange (allTeamPrintJobs);
				}
			} catch (Exception e) {
				Logger.System ().Error ("Error while getting teamprint jobs. Message: " + e);
			}

			// remove doubled jobs which can result by a faulty TeamPrintUsers or TeamPrintUntil list (--> job will be shown from the user explicit and from the department or security group)
			allJobs = allJobs.GroupBy (distinctJob => distinctJob.Oid).Select (g => g.First ()).ToList ();


			// Sorting runs after duplicate removal and before paging, so every page is cut from
			// the same ordered list set by the caller's JoblistSort.
			SortHelper.SortJobList (allJobs, user.Ewb.JoblistSort);

			// Clamps skip into 0..Count so that GetRange can't throw; for example, skip 40 on 12
			// jobs becomes 12 and yields an empty page.
			skip = Math.Max (0, Math.Min (skip, allJobs.Count));
			var jobCount = allJobs.Count;
			// Takes min(takeCount, remaining). With 12 jobs: skip 0 takes 5; the next call, with
			// skip 5 and takeCount 10, takes the remaining 7.
			allJobs = allJobs.GetRange (skip, (takeCount < allJobs.Count - skip) ? takeCount : allJobs.Count - skip);
			// The offset just past the returned page: 0+5 = 5 in the first call, 5+7 = 12 in the
			// second.
			int lastIndexInList = skip + ((allJobs.Count < takeCount) ? allJobs.Count : takeCount);
			// A page shorter than takeCount always ends the list; in the example, 12 jobs > 5
			// gives true first, and 7 < 10 gives false next.
			bool moreEntries = allJobs.Count >= takeCount && jobCount > lastIndexInList;

			// The client sends this value back as skip to fetch the next page.
			json.Add ("skip", lastIndexInList);
			json.Add ("moreEntries", moreEntries);
			// Only Balance and QuotaAndBalance accounting show prices, the same check that adds
			// per-device costs below.
			json.Add ("has_price", user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance);
			json.Add ("project_use", user.ProjectSettings.Use);
			// Requires a project only when settings demand one and none has been chosen yet;
			// PrintJobsPrintJobs refuses to release under the same condition.
			json.Add ("project_required", user.ProjectSettings.Required && string.IsNullOrEmpty (user.ProjectSettings.LastProject));

			if (!string.IsNullOrEmpty (user.ProjectSettings.LastProject)) {
				json.Add ("current_project", user.ProjectSettings.LastProject);

				if (!string.IsNullOrEmpty (user.ProjectSettings.LastSubproject)) {
					json.Add ("current_subproject", user.ProjectSettings.LastSubproject);
				}
			}

			var jobsAsJson = new JArray ();

			foreach (var job in allJobs) {
				var jsonJob = new JObject ();
				var outputDevicesAsJArray = new JArray ();
				var outputDevices = new List<IMobileRelease> ();
				// A job is offered every mobile release device whose virtual queues contain the
				// job's queue.
				DataBase.MobileReleaseFactory.GetAll ().Where (mrf => mrf.Virtualqueues.Contains (job.QueueId)).ToList ().ForEach (dev => {
					if (dev.Virtualqueues.Contains (job.QueueId)) {
						outputDevices.Add (dev);
					}
				});
				outputDevices.ForEach (dev => {
					var deviceJObject = new JObject ();
					deviceJObject.Add ("name", dev.Name);
					deviceJObject.Add ("id", dev.Oid.ToString ());
					var isDeviceQueue = false;
					// A device whose target queue can't be found is never added to output_devices,
					// since the whole block depends on targetQueue.
					var targetQueue = DataBase.QueueFactory.FindByOID (dev.Targetqueue);
					if (targetQueue != null) {
						IDevice targetDevice = null;
						// Only direct queues are looked up for a physical device; for other queues
						// targetDevice stays null.
						isDeviceQueue = targetQueue.Type == QueueType.Direct;
						if (isDeviceQueue && targetQueue.TargetDeviceID != null) {
							targetDevice = DataBase.DeviceFactory.FindByOID (targetQueue.TargetDeviceID);
						}
						// Color capability comes from the target device when one was found,
						// otherwise from the BwPrinter flag of the queue's direct settings.
						if (targetDevice != null) {
							deviceJObject.Add ("has_color", targetDevice.IsColor);
						} else {
							deviceJObject.Add ("has_color", !targetQueue.DirectOrNull.BwPrinter);
						}
						if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
							string printPriceString = null;
							var calcPriceColor = 0;
							var calcPriceBw = 0;
							var calcPriceMulti = 0;
							// A direct queue prices through its device; a non-direct queue uses
							// the Tallezo price table or the queue's direct price, always for one
							// copy. A direct queue without a found device leaves both prices at 0.
							if (isDeviceQueue && targetDevice != null) {
								calcPriceColor = new PriceCalculator ().CalcPrice (user, targetDevice, job.Format.ToString (), job.RenderMode, job.Color, job.Pages, job.PagesBw, job.PagesColor, job.Copies);
								calcPriceBw = new PriceCalculator ().CalcPrice (user, targetDevice, job.Format.ToString (), null, false, job.Pages, job.Pages, 0, job.Copies);
							} else if (!isDeviceQueue && targetQueue != null) {
								if (Core.App.Application.CSProduct == CSProduct.TALLEZO) {
									var priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault (targetQueue);
									calcPriceColor = new PriceCalculator ().GetPrintPriceTallezo (priceTable, job.Pages, job.PagesBw, job.PagesColor, 1, job.Color, job.Format);
									calcPriceBw = new PriceCalculator ().GetPrintPriceTallezo (priceTable, job.Pages, 0, 0, 1, false, job.Format);
								} else {
									calcPriceColor = new PriceCalculator ().GetDirectPrintPrice (targetQueue, job.Pages, job.PagesBw, job.PagesColor, 1, job.Color, job.Duplex, job.Format);
									calcPriceBw = new PriceCalculator ().GetDirectPrintPrice (targetQueue, job.Pages, 0, 0, 1, false, job.Duplex, job.Format);
								}
							}

							// Copies below 1 count as 1 here; for example, a color price of 120
							// with 0 copies gives calc_cost_multi 120, and with 3 copies gives
							// 360.
							calcPriceMulti = calcPriceColor * (job.Copies < 1 ? 1 : job.Copies);
							// The displayed cost follows the job's color flag: the black-and-white
							// price for mono jobs, the color price otherwise, each times the job's
							// copies.
							if (!job.Color) {
								printPriceString = new CurrencyBuilder ().Create (calcPriceBw * job.Copies, true);
							} else {
								printPriceString = new CurrencyBuilder ().Create (calcPriceColor * job.Copies, true);
							}

							deviceJObject.Add ("calc_cost", calcPriceColor);
							deviceJObject.Add ("calc_cost_bw", calcPriceBw);
							deviceJObject.Add ("calc_cost_multi", calcPriceMulti);
							deviceJObject.Add ("cost", printPriceString);
							deviceJObject.Add ("currency_symbol", Config.CurrencySymbol);
							deviceJObject.Add ("currency_decimal_symbol", Config.CurrencyDecimalSymbol);
						}
						// When the portal can't print, prices are still computed, but the device
						// is left out, so the job has no output devices.
						if (Config.UserportalAllowPrintingJobs) {
							outputDevicesAsJArray.Add (deviceJObject);
						}
					}
				});

				jsonJob.Add ("date", job.Created.ToDateTimeString ());
				jsonJob.Add ("docname", job.DocumentName);
				jsonJob.Add ("username", job.UserName);
				jsonJob.Add ("job_id", job.Oid.ToString ());
				jsonJob.Add ("job_name", job.JobId);
				jsonJob.Add ("pages_total", job.Pages);
				jsonJob.Add ("pages_color", job.PagesColor);
				jsonJob.Add ("pages_bw", job.PagesBw);
				jsonJob.Add ("copies", job.Copies);
				jsonJob.Add ("format", job.Format.ToString ());
				jsonJob.Add ("color", job.Color);
				// Always sent as true, so the client starts with keeping jobs after release.
				jsonJob.Add ("keep", true);
				jsonJob.Add ("output_devices", outputDevicesAsJArray);
				// Printable only when at least one device was listed and printing is allowed in
				// settings.
				jsonJob.Add ("is_printable", outputDevicesAsJArray.Count > 0 && Config.UserportalAllowPrintingJobs);
				jsonJob.Add ("hidden", job.Hidden);

				// Conversion timings appear only when cloud and development mode are both on.
				if (Config.CloudMode && Config.DevelopmentMode) {
					jsonJob.Add ("pdf_convertion_time", job.PdfConvertionTime + " ms");
					jsonJob.Add ("pdf_convertion_time_server", job.PdfConvertionTimeServer + " ms");
				}

				// Candidate new owners are all users enabled to receive jobs from others, except
				// the job's current owner.
				if (Config.UserportalAllowReassignJobs) {
					var usersToAssignJob = new JArray ();
					DataBase.UserFactory.GetAllAssignJobsFromOthersEnabled ().ForEach (u => {
						if (!u.Oid.Equals (job.UserOid)) {
							var userToAssignJob = new JObject ();
							userToAssignJob.Add ("id", u.Oid.ToString ());
							userToAssignJob.Add ("name", u.Name);
							usersToAssignJob.Add (userToAssignJob);
						}
					});
					jsonJob.Add ("users_to_assign_job", usersToAssignJob);
				}

				jobsAsJson.Add (jsonJob);
			}
			json.Add ("entries", jobsAsJson);
			return json;
		}

		/// <summary>
		/// Answers ok false when the request has no oid; otherwise exist is true only for a job
		/// that is found and hidden.
		/// </summary>
		public JObject PrintJobsDoesHiddenJobExist(WebRequestArguments args) {
			OID jobId = args.GetOID ("oid");

			if (jobId == null) {
				return new JObject () { 
					{ "ok", false }
				};
			}
			IJob  job = DataBase.JobFactory.FindByOID (jobId);

			return new JObject () { 
				{ "ok", true },
				{ "exist", job != null && job.Hidden}
			};
		}

		/// <summary>
		/// Searches projects for the portal's project dialog, but only for users whose settings
		/// allow project selection.
		/// </summary>
		public JObject DoSearchProject (WebRequestArguments args)
		{
			if (!user.ProjectSettings.Use) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.project_selection_not_available.user"));
			}

			string queryFromClient = args.GetStringValue ("search_query");
			// A missing query becomes an empty string, so the search helper always receives text.
			if (queryFromClient == null) {
				queryFromClient = "";
			}
			int page = args.GetInteger ("page", 0);
			int lines = args.GetInteger ("lines", 0);
			bool searchFavoritesOnly = args.GetBool ("favorites_only", false);

			// Paging values pass through unchanged, so page and lines default to 0 when absent.
			return ProjectHelper.SearchProjectByUser (queryFromClient, user, searchFavoritesOnly, page, lines, ProjectSearchMode.Project);
		}

		/// <summary>
		/// Stores the chosen project, and the subproject where needed, as the user's last
		/// selection, which later listings and releases read.
		/// </summary>
		public JObject DoSelectProject (WebRequestArguments args)
		{
			if (!user.ProjectSettings.Use) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.project_selection_not_available.user"));
			}

			OID inputProjectOid = args.GetOID ("project_id");
			string inputSubprojectID = args.GetString ("subproject_id");
			IProject project = null;
			ISubproject subproject = null;

			// Only a project_id that is present is processed; a null id falls through to the
			// general error at the end.
			if (!inputProjectOid.IsNull) {
				project = DataBase.ProjectFactory.FindByOID (inputProjectOid);

				if (project == null) {
					return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error"));
				}

				// A project with subprojects requires a subproject name that matches one of them;
				// any error returns before either setting changes.
				if (project.Subprojects.Count > 0) {
					if (!string.IsNullOrEmpty (inputSubprojectID)) {
						subproject = project.Subprojects.Find (proj => proj.Name.Equals (inputSubprojectID));

						if (subproject != null) {
							user.ProjectSettings.LastSubproject = subproject.Name;
						} else {
							return WebTools.CreateErrorJson (string.Format (Text.GetText ("userportal.print_jobs.change.project.error.subproject_not_found_for_name"), inputSubprojectID));
						}
					} else {
						return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.no_subproject_selected"));
					}
				} else if (project.Subprojects.Count == 0) {
					// A project without subprojects clears any earlier subproject, so a stale
					// subproject never stays paired with the new project.
					user.ProjectSettings.LastSubproject = string.Empty;
				}

				// Stored only after the subproject checks pass.
				user.ProjectSettings.LastProject = project.Name;

				return WebTools.CreateSuccessJson (Text.GetText ("userportal.print_jobs.change.project.success.project_selected"));
			}

			return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error"));
		}

		/// <summary>
		/// Adds one project to the user's favorites, and answers with a warning and no change when
		/// it is already a favorite.
		/// </summary>
		public JObject AddProjectToFavorites (WebRequestArguments args)
		{
			if (!user.ProjectSettings.Use) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.project_selection_not_available.user"));
			}

			OID projectOid = args.GetOID ("project_id");

			if (user.ProjectSettings.FavoriteProjectIds.Contains (projectOid)) {
				return WebTools.CreateWarningJson (Text.GetText ("userportal.print_jobs.change.project.warning.project_already_added_to_favorites"));
			}

			user.ProjectSettings.AddFavoriteProjects (new List<OID> () { projectOid });
			return WebTools.CreateSuccessJson (Text.GetText ("userportal.print_jobs.change.project.success.project_added_to_favorites"));
		}

		/// <summary>
		/// Removes one project from the favorites, and answers with a warning when it isn't one.
		/// </summary>
		public JObject RemoveProjectFromFavorites (WebRequestArguments args)
		{
			if (!user.ProjectSettings.Use) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.project_selection_not_available.user"));
			}

			OID projectOid = args.GetOID ("project_id");

			if (!user.ProjectSettings.FavoriteProjectIds.Contains (projectOid)) {
				return WebTools.CreateWarningJson (Text.GetText ("userportal.print_jobs.change.project.warning.project_is_no_favorite"));
			}

			user.ProjectSettings.RemoveFavoriteProjects (new List<OID> () { projectOid });
			return WebTools.CreateSuccessJson (Text.GetText ("userportal.print_jobs.change.project.success.project_removed_from_favorites"));
		}

		/// <summary>
		/// Handles the printing of jobs, based on the GET-Parameters from the request
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public JObject PrintJobsPrintJobs (WebRequestArguments request)
		{
			// Reads the release request: the jobs, the target release device, the copy count,
			// whether to keep the jobs, and a forced mono flag.
			var jobIds = request.GetOidList ("job_ids");
			OID outputDevice = request.GetOID ("output_device_id");
			int copies = request.GetInteger ("copies", 0);
			bool keepJobs = request.GetBool ("keep", false);
			bool forceBw = request.GetBool ("force_bw", false);

			// Release is refused while a required project hasn't been chosen, matching the
			// project_required flag sent with the job list.
			if (user.ProjectSettings.Use && user.ProjectSettings.Required && string.IsNullOrEmpty (user.ProjectSettings.LastProject)) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.change.project.error.no_project_selected"));
			}

			// Copies are clamped to 1..999; for example, 0 becomes 1 and 1500 becomes 999.
			if (copies <= 0) {
				copies = 1;
			}

			if (copies > 999) {
				copies = 999;
			}

			IMobileRelease releaseDevice = DataBase.MobileReleaseFactory.FindByOID (outputDevice);

			if (releaseDevice == null) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.error.device_not_found"));
			}

			var printQueue = DataBase.QueueFactory.FindByOID (releaseDevice.Targetqueue);

			// Mono is forced when the client asks for it or when the device's target queue is a
			// direct queue flagged as a black-and-white printer.
			if (!forceBw) {
				forceBw = printQueue != null && printQueue.DirectOrNull != null && printQueue.DirectOrNull.BwPrinter;
			}

			var mobileReleaseJobs = new List<MobileReleaseJob> ();

			// Job ids that don't resolve are skipped silently; the remaining jobs all share the
			// same copies, keep and mono settings.
			jobIds.ForEach (jobId => {
				IJob jobToRelease = DataBase.JobFactory.FindByOID (jobId);
				if(jobToRelease != null) {
					MobileReleaseJob mrj = new MobileReleaseJob ();
					mrj.JobId = jobToRelease.JobId;
					mrj.Copies = copies;
					// Marks copies as changed only when the requested count differs from the job's
					// own count.
					mrj.ChangedStatusCopies = jobToRelease.Copies != copies;
					mrj.KeepJob = keepJobs;
					mrj.ChangedStatusMono = forceBw;
					mrj.Mono = forceBw;
					mobileReleaseJobs.Add (mrj);
				}
			});

			// The release handler receives the user name and the device OID as a string, plus the
			// built job list.
			new MobileReleaseHandler ().ReleaseJobs (user.Name, outputDevice.ToString (), null, null, mobileReleaseJobs);

			var jobsToReleaseAsJArray = new JArray ();

			// The response echoes every requested id, including any that were skipped as not
			// found.
			jobIds.ForEach (jobToRelease => {
				jobsToReleaseAsJArray.Add (jobToRelease.ToString ());
			});

			return new JObject () { 
				{ "ok", true },
				{ "job_ids", jobsToReleaseAsJArray }
			};
		}

		/// <summary>
		/// Deletes jobs by oid.
		/// If more than one job has the same oid, all jobs will be deleted.
		/// </summary>
		/// <param name="args">The parameters from the HTTP-Request</param>
		/// <returns>OK or an error</returns>
		public JObject PrintJobsDeleteJobs (WebRequestArguments args)
		{
			// Deletes jobs the caller may manage: without team print only the caller's own jobs,
			// with it the jobs of every team print user.
			var json = new JObject ();
			try {
				var jobIds = args.GetOidList ("job_ids");
				var jobsToDelete = new List<IJob> ();
				var deletedJobIdsAsJArray = new JArray ();

				if (!user.Teamprint.IsTeamPrintActive) {
					jobIds.ForEach (jobId => {
						// Each id is looked up within the caller's full job list, so each id makes
						// its own query.
						var job = DataBase.JobFactory.GetAllForUsers (new List<OID> () { user.Oid }).Find (j => j.Oid.Equals (jobId));
						if (job != null) {
							DataBase.JobFactory.Delete (job);
							deletedJobIdsAsJArray.Add (jobId.ToString ());
							jobsToDelete.Add (job);
						} else {
							// A missing job replaces the response with an error object but doesn't
							// stop the loop; the ids that were deleted are still added to that
							// error object.
							json = WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.error.job_not_found"));
						}
					});
				} else {
					// The team list includes the caller, so the caller's own jobs can be deleted
					// in this branch as well.
					var teamPrintUsers = GetTeamPrintUsers ();
					jobIds.ForEach (jobId => {
						var job = DataBase.JobFactory.FindByOID (jobId);
						if (job != null && teamPrintUsers.Exists (tpu => tpu.Oid.Equals (job.UserOid))) {
							DataBase.JobFactory.Delete (job);
							deletedJobIdsAsJArray.Add (jobId.ToString ());
							jobsToDelete.Add (job);
						} else {
							json = WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.error.job_not_found"));
						}
					});
				}
				// Each job is first deleted through the factory and then passed, as one list, to
				// JobRemover with the reason DeletedByUser.
				new JobRemover ().DeleteJobsUserportal (jobsToDelete, EcoReason.DeletedByUser);
				json.Add ("job_ids", deletedJobIdsAsJArray);
			} catch (Exception e) {
				json = WebTools.CreateErrorJson (e.Message);
			}
			return json;
		}

		/// <summary>
		/// Reassigns one job to another user, which is allowed only when the caller owns the job or
		/// its owner is in the caller's team print list.
		/// </summary>
		public JObject PrintJobsChangeUser (WebRequestArguments args)
		{
			var json = new JObject ();
			try {
				var jobId = args.GetOID ("job_id");
				var userId = args.GetOID ("new_user_id");
				IJob job = DataBase.JobFactory.FindByOID (jobId);
				// Without team print, GetTeamPrintUsers returns an empty list, so only the
				// caller's own jobs pass this check.
				if (job != null && !job.UserOid.Equals (user.Oid) && !GetTeamPrintUsers ().Exists (tpu => tpu.Oid.Equals (job.UserOid))) {
					return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.error.job_not_found"));
				}
				IUser newUser = DataBase.UserFactory.FindByOID (userId);
				// If the job or the new user can't be found, the response is an empty object, with
				// no error.
				if (job != null && newUser != null) {

					var deleteFromList = true;

					// Logged before the change, so the old owner's name is still available.
					Logger.General ().Info (job.JobId, "Job owner was changed from '{0}' to '{1}' in UserPortal. Job name: '{2}'", job.UserName, newUser.Name, job.DocumentName);
					job.ChangeUser (newUser);
					json.Add ("job_id", job.Oid.ToString ());
					json.Add ("new_user_id", newUser.Oid.ToString ());
					json.Add ("new_user_username", newUser.Name);

					if (Config.UserportalAllowReassignJobs) {
						var usersToAssignJob = new JArray ();
						DataBase.UserFactory.GetAllAssignJobsFromOthersEnabled ().ForEach (u => {
							// Runs after ChangeUser, so the new owner is the one left out of the
							// candidate list.
							if (!u.Oid.Equals (job.UserOid)) {
								var userToAssignJob = new JObject ();
								userToAssignJob.Add ("id", u.Oid.ToString ());
								userToAssignJob.Add ("name", u.Name);
								usersToAssignJob.Add (userToAssignJob);
							}
						});
						json.Add ("users_to_assign_job", usersToAssignJob);
					}

					// delete_from_list stays true unless the new owner is in the caller's team
					// print list; without team print it is always true.
					var teamPrintUsers = GetTeamPrintUsers ();

					foreach (var tpu in teamPrintUsers) {
						if (tpu.Oid.Equals (userId)) {
							deleteFromList = false;
							break;
						}
					}

					json.Add ("delete_from_list", deleteFromList);

					// The e-mail goes out on a separate thread so the response doesn't wait for
					// notification delivery; it is sent only when e-mail notification is enabled.
					var teamPrintThread = new Thread (() => {
						try {
							if (Config.UseEmailNotification) {
								var message = String.Format (Text.GetText ("notification.userportal.changed_user_for_job"), newUser.Fullname, user.Name, job.DocumentName);
								INotification notification = DataBase.NotificationFactory.Create (newUser, job.Client, Text.GetText ("notification.message.head"), message, false);
								IQueue q = DataBase.QueueFactory.FindByOID (job.QueueId);
								string queueName = string.Empty;
								if (q != null) {
									queueName = q.Name;
								}
								Notification.SendEmailNotification (notification, MailTemplateHelper.EMailTemplateContext.template_userportal_change_user_for_job, user.Name, newUser.Name, job, queueName, job.PopupType.ToString ());
							}
						} catch (Exception ex) {
							// Keine handlingspflichtigen Fehler
						}
					}) { Name = SmallBusiness.GetNameForThread ("PrintJobsChangeUser") };
					// The thread is started only after the response fields are set; any failure
					// inside it is discarded.
					teamPrintThread.Start ();
				}
			} catch (Exception e) {
				return WebTools.CreateErrorJson (e.Message);
			}
			return json;
		}

		/// <summary>
		/// Collects the caller, the named team users that are found, all department members and all
		/// security group members, with duplicates kept; without team print, or after an error, it
		/// returns an empty or partial list.
		/// </summary>
		private List<IUser> GetTeamPrintUsers () {
			var teamPrintUser = new List<IUser> ();
			try {
				if (user.Teamprint.IsTeamPrintActive) {
					// The caller comes first, so the ownership checks in delete and reassign also
					// accept the caller's own jobs.
					teamPrintUser.Add (user);
					foreach (var teamprintUserOid in user.Teamprint.Users) {
						var teamPrintUserObject = DataBase.UserFactory.FindByOID (teamprintUserOid);
						if (teamPrintUserObject != null) {
							teamPrintUser.Add (teamPrintUserObject);
						}
					}
					foreach (var teamprintDeptOid in user.Teamprint.Departments) {
						var allUsersForDep = DataBase.UserFactory.GetAllForDepartment (teamprintDeptOid);
						foreach (var userForDep in allUsersForDep) {
							teamPrintUser.Add (userForDep);
						}
					}
					var secGroups = new ActiveDirectoryGroups ();
					Logger.General ().Info (null, "User=" + user.Name + " Getting group members for " + user.Teamprint.SecurityGroups.Count + " securityGroups");
					foreach (var grp in user.Teamprint.SecurityGroups) {
						var securityGroup = secGroups.GetFor (grp);
						Logger.General ().Info (null, "User=" + user.Name + " Getting group members for security group " + securityGroup.LongName);
						// Use Stopwatch to avoid EWB user logon timeouts
						var sw = new Stopwatch ();
						sw.Start ();
						// Each group costs one directory lookup every time this method runs, and
						// the delete and reassign handlers call it on every request.
						var usersInGroup = secGroups.GetGroupMembers (securityGroup.Domain, securityGroup.Name);
						sw.Stop ();
						if (sw.ElapsedMilliseconds > 50000) {
							EventLogger.Error ("event.ewb.user.login.timeout", new string [] { user.Name, sw.ElapsedMilliseconds.ToString () });
							Logger.General ().Error (null, "User=" + user.Name + " Getting group members took " + sw.ElapsedMilliseconds + " ms. This might cause an EWB timeout");
						} else if (sw.ElapsedMilliseconds > 20000) {
							EventLogger.Warning ("event.ewb.user.login.timeout", new string [] { user.Name, sw.ElapsedMilliseconds.ToString () });
							Logger.General ().Warning (null, "User=" + user.Name + " Getting group members took " + sw.ElapsedMilliseconds + " ms. This might cause an EWB timeout");
						}
						Logger.General ().Info (null, "User=" + user.Name + " Found " + usersInGroup.Count + " users (" + sw.ElapsedMilliseconds + " ms)");
						foreach (var u in usersInGroup) {
							teamPrintUser.Add (u);
						}
					}
				}
			} catch (Exception e) {
				Logger.System ().Error ("Error while getting teamprint users. Message: " + e);
			}
			return teamPrintUser;
		}

		/// <summary>
		/// Placeholder -- doesn't do anything at all.
		/// </summary>
		/// <param name="args">The parameters from the HTTP-Request</param>
		/// <returns>Returns an empty JObject</returns>
		public JObject PrintJobsDeleteSelectedJobs (WebRequestArguments args)
		{
			return new JObject ();
		}

		/// <summary>
		/// Gets a picto for the selected page.
		/// </summary>
		/// <param name="request">The parameters from the HTTP-Request</param>
		/// <returns></returns>
		public JObject PrintJobsGetPrintJobPreview (WebRequestArguments request)
		{
			var json = new JObject ();
			var jobId = request.GetOID ("job_id");
			// A missing page number defaults to 0.
			var jobPage = request.GetInteger ("job_page", 0);
			var pictoFilename = string.Empty;
			var job = DataBase.JobFactory.FindByOID (jobId);

			if (job == null) {
				return WebTools.CreateErrorJson (Text.GetText ("userportal.print_jobs.error.job_not_found"));
			}

			// Outside cloud mode the preview is rendered locally, and the absolute preview
			// directory is prefixed to its file name.
			if (!Config.CloudMode) {
				pictoFilename = new LocalPrintPreview (job, null).CreatePreview (jobPage);
				string previewFile = Core.App.Application.PrintPreviewAbsoluteDir + pictoFilename;
				// For PCL, PCL XL, PostScript and PDF jobs whose preview encryption is on, the
				// bare file name is returned instead of the full path.
				if (job.PJL == PrintJobLanguage.PCL || job.PJL == PrintJobLanguage.PCLXL) {
					if (LocalPrintPreview.EncryptPCL) {
						previewFile = pictoFilename;
					}
				} else if (job.PJL == PrintJobLanguage.POSTSCRIPT) {
					if (LocalPrintPreview.EncryptPostScript) {
						previewFile = pictoFilename;
					}
				} else if (job.PJL == PrintJobLanguage.PDF && LocalPrintPreview.EncryptPdf) {
					previewFile = pictoFilename;
				}
				json.Add ("preview_filename", previewFile);
			} else if (Config.EnablePrintPreview) {
				// For jobs created by e-mail the preview is not rendered here; the preview
				// directory is scanned for the first file whose name contains preview_ plus the
				// job id.
				if (job.Creator == CreatorType.EMAIL) {
					if (Directory.Exists (Core.App.Application.PrintPreviewAbsoluteDir)) {
						foreach (var file in Directory.GetFiles (Core.App.Application.PrintPreviewAbsoluteDir)) {
							if (Path.GetFileNameWithoutExtension (file).Contains ("preview_" + job.JobId)) {
								pictoFilename = Path.GetFileName (file);
								json.Add ("preview_filename", "preview\\" + pictoFilename);
								break;
							}
						}
					} else {
						Logger.General ().Error (job.JobId, "Job '" + job.DocumentName + "' was uploaded, but preview was not created");
					}
				} else {
					// If Preview will be generated but with error, pictoFilename is string.Empty
					if (job.Size <= Config.PrintPreviewMaxJobSize)
						pictoFilename = new PrintPreviewProxy (job, null).CreatePreview (jobPage);
					// Jobs larger than PrintPreviewMaxJobSize skip rendering, leave the name empty
					// and so end with msg_state.
					if (!String.IsNullOrEmpty (pictoFilename)) {
						json.Add ("preview_filename", "preview\\" + pictoFilename);
					}
				}
			} else {
				Logger.General ().Info (job.JobId, "Document Name: '" + job.DocumentName + "'. Preview creation is not enabled. Check settings to enable preview creation");
			}

			// Every path that leaves the name empty, including an e-mail job with no match or
			// preview turned off, adds the localized error message.
			if (String.IsNullOrEmpty (pictoFilename)) {
				json.Add ("msg_state", Text.GetText ("userportal.print_jobs.error.preview"));
			}

			return json;
		}
	}
}
