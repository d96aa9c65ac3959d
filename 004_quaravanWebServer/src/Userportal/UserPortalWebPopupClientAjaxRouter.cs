/*
 * Answers the JSON queries of a print popup client in the user portal. The constructor stores the
 * request arguments, the session and the request, and looks up the portal user when the session is
 * a UserPortalSession. GetResponse sends each query name to one handler. The check handler returns
 * either a one-time notification or the pending popup jobs that match the user, the client machine
 * name or the client IP. The project handlers return paged lists, and the cancel handler deletes a
 * job. The confirm handler checks the popup input for the job's popup type, updates the job and
 * the owner's popup and favorite settings, and can start a thread that accounts and releases the
 * job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;

using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Log;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Auth;
using quaravan.Core.Popup;
using quaravan.Core.Util;
using quaravan.Core.PrinterManager;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Cloud;
using WebRequest = quaravan.WebServer.Web.Request.WebRequest;


namespace quaravan.WebServer.Userportal
{
    /// <summary>
    /// Each instance holds the arguments, session and request of one call; handlers read these
    /// fields directly instead of receiving the request again.
    /// </summary>
    class UserPortalWebPopupClientAjaxRouter
    {
        /// <summary>
        /// Parsed request arguments, handed to each handler by GetResponse;
        /// WebPopupClientGetProjects reads request.Parameters instead.
        /// </summary>
        private WebRequestArguments args;
        private WebSessionBase session;
        /// <summary>
        /// Portal user of the session; stays null for other session types or when no user matches
        /// the OID, and handlers then fall back to client-name and IP matching or to the job's
        /// owner.
        /// </summary>
        private IUser user = null;
        private WebRequest request;

        public UserPortalWebPopupClientAjaxRouter(WebRequestArguments args, WebSessionBase session, WebRequest request)
        {
            this.args = args;
            this.session = session;
            // An is-test is false for a null session, so a null session also leaves user null.
            if (session is UserPortalSession)
            {
                this.user = session != null ? Core.DB.DataBase.UserFactory.FindByOID((session as UserPortalSession).UserOid) : null;
            }
            this.request = request;
        }

        /// <summary>
        /// Returns the handler's JObject; handlers report failures as an "error" key in the JSON
        /// rather than throwing, and an unrecognised query name falls through to the generic error
        /// below.
        /// </summary>
        public JObject GetResponse(string query)
        {
            switch (query)
            {
                case "WebPopupClientCheckUserPass":
                    return WebPopupClientCheckUserPass(this.args);
                case "WebPopupClientCheck":
                    return WebPopupClientCheck(this.args);
                case "WebPopupClientGetProjects":
                    return WebPopupClientGetProjects(this.args);
                case "WebPopupClientGetSubprojects":
                    return WebPopupClientGetSubprojects(this.args);
                case "WebPopupClientCancel":
                    return WebPopupClientCancel(this.args);
                case "WebPopupClientConfirm":
                    return WebPopupClientConfirm(this.args);
            }
            return WebTools.CreateErrorJson("Unknown error.");
        }

        /// <summary>
        /// Validates the given user credentials.
        /// </summary>
        private JObject WebPopupClientCheckUserPass(WebRequestArguments args)
        {
            // Only checks the credentials: the authenticated user is not kept, and the result is
            // either {"error": text} or {"success": true}.
            JObject retVal;
            string username = args.GetStringValue("username");
            string password = args.GetStringValue("password");

            // Both fields must be non-empty; if either is missing, no authentication is attempted
            // and the enter-username-and-password message is returned.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                try
                {
                    // Any exception from the authentication call is taken as a credential failure
                    // and mapped to the invalid-credentials message.
                    var auth = new Authentication();
                    auth.AuthenticateByNameAndPass(username, password);
                }
                catch (Exception)
                {
                    retVal = new JObject();
                    retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.credentials"));
                    return retVal;
                }
            }
            else
            {
                retVal = new JObject();
                retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.username_password"));
                return retVal;
            }

            retVal = new JObject();
            retVal.Add("success", true);
            return retVal;
        }

        /// <summary>
        /// Check if the user has some jobs, displayed them or display popup notification message
        /// </summary>
        private JObject WebPopupClientCheck(WebRequestArguments args)
        {
            // Collects flags, credential hints, either a notification or the matching job list in
            // "response", and user information for the popup.
            JObject retVal = new JObject();
            IUser popupUser = null;
            // Skip popup if WebPopupClientCheck-Requests are disabled in config (may be used for external IPs).
            if (!Config.PopupFindPrintJobsByUsernameNew && !string.IsNullOrEmpty(Config.IpAddressExternal) && request.Headers.Host.StartsWith(Config.IpAddressExternal))
            {
                // Deactivation applies only when username-based job search is off, an external IP
                // is configured and the request's Host header begins with it. The client receives
                // "deactivated" and a reason instead of any job data.
                return new JObject { { "deactivated", true }, { "deactivated_reason", Text.GetText("userportal.web_popup_client.text.confirmation_popup_disabled_external") } };
            }

            // Tell the popup, if user credentials should be saved and if the login window should be shown.
            if (user != null)
            {
                // "skip" is true when either a job-count or a minutes skip setting is present;
                // both are written by WebPopupClientConfirm.
                retVal.Add("skip", (user.WebPopupSettings.WebPopupSkipJobsForCount.HasValue || user.WebPopupSettings.WebPopupSkipJobsForMinutes.HasValue));
                retVal.Add("popup_remember_credentials", user.WebPopupSettings.WebPopupRememberCredentials);
                if(user.WebPopupSettings.WebPopupRememberCredentials)
                {
                    // The stored username is only sent back when the user chose to remember
                    // credentials.
                    retVal.Add("popup_remember_username", user.WebPopupSettings.WebPopupUsername);
                }
            }
            // Filled only on the job path below; on the notification path it stays empty but is
            // still returned as "response".
            JArray popupJobsJArray = new JArray();

            string machineName = null;
            string ipAddress = null;
            // Find client name and IP-address and check job.Client
            if (!Config.CloudMode && !String.IsNullOrEmpty(request.RemoteAddress))
            {
                try
                {
                    // Reverse lookup of the caller. The host name is upper-cased, given two
                    // leading backslashes and cut at its first dot, e.g. "pc01.corp.local" becomes
                    // "\\PC01". The IP gets the same prefix so both compare with job.Client in
                    // that form. A failed lookup is swallowed and leaves both null, because
                    // ipAddress is only assigned after the lookup succeeds; client matching is
                    // then skipped.
                    IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(request.RemoteAddress);
                    machineName = "\\\\" + hostEntry.HostName.ToUpper();
                    if (machineName.IndexOf('.') > 0)
                    {
                        machineName = machineName.Substring(0, machineName.IndexOf('.'));
                    }
                    ipAddress = "\\\\" + request.RemoteAddress;
                }
                catch
                {

                }
            }

            // Find notifications for username or machine name or ip
            INotification notification = null;

            // If notification should be displayed by using the new user bind and host-/ip bind of notification messages.
            if (Config.UsePopupNotification)
            {
                // If notification should be checked by user
                if (Config.PopupFindPrintJobsByUsernameNew && user != null)
                {
                    // User binding is tried first; the client-based lookups below run only if it
                    // found nothing.
                    notification = Core.DB.DataBase.NotificationFactory.FindByUser(user);
                }

                // If notification should be checked by host/client
                if (notification == null && Config.PopupFindPrintJobsByClientOrIpAddress)
                {
                    if (!string.IsNullOrEmpty(machineName))
                    {
                        // The machine name is tried before the IP, and the IP lookup runs only if
                        // the machine name found no notification.
                        notification = Core.DB.DataBase.NotificationFactory.FindByClient(machineName);
                    }
                    if (!string.IsNullOrEmpty(ipAddress) && notification == null)
                    {
                        notification = Core.DB.DataBase.NotificationFactory.FindByClient(ipAddress);
                    }
                }
            }

            // Display notification if active
            if (notification != null)
            {
                // Turns the entity forms of apostrophe and double quote back into plain characters
                // before sending head and message text.
                retVal.Add("message_head", notification.MessageHead.Replace("&apos;", "'").Replace("&quot;", "\""));
                retVal.Add("message", notification.Message.Replace("&apos;", "'").Replace("&quot;", "\""));
                // The notification is deleted right after being read, so a later check returns
                // jobs again; while a notification is shown, no jobs are listed.
                retVal.Add("ok_button", notification.OkButton);
                // Only display notification one time
                Core.DB.DataBase.NotificationFactory.Delete(new List<OID>() { notification.Oid });
            }
            else // Display printjobs
            {
                // Collect print jobs linked to user
                Core.DB.DataBase.JobFactory.GetAll().Where(job =>
                {
                    // If no ip is displayed, the theoretically resolved IP will be taken
                    var tryIp = TryGetIpFromJobHostname(job);

                    // Check if jobs are bound by username.
                    var popupJobByUsernameOrAlias = (user != null
                                 && job.UserOid.Equals(user.Oid)
                                 && Config.PopupFindPrintJobsByUsernameNew);

                    // Check if job hostname has an match of a client name e.g. for Windows-Clients.
                    var popupJobByMachineName = (!String.IsNullOrEmpty(machineName)
                         && !String.IsNullOrEmpty(job.Client)
                         && machineName.StartsWith(job.Client.ToUpper())
                         && Config.PopupFindPrintJobsByClientOrIpAddress);

                    // Check if job hostname has an match of the request IP e.g. for Windows-Clients.
                    var popupJobByHostName = (!String.IsNullOrEmpty(ipAddress)
                         && !String.IsNullOrEmpty(job.Client)
                         && job.Client.Equals(ipAddress)
                         && Config.PopupFindPrintJobsByClientOrIpAddress);

                    // Check if job hostname could be resolved. Configure DNS reverse or use hosts file.
                    var popupJobReverseHostname = (!String.IsNullOrEmpty(tryIp)
                         && !String.IsNullOrEmpty(request.RemoteAddress)
                         && request.RemoteAddress.Equals(tryIp)
                         && Config.PopupFindPrintJobsByClientOrIpAddress);

                    // Check if popup is set and active.
                    var popupTypeActive = job.PopupType == PopupType.Confirmation
                                          || job.PopupType == PopupType.Username
                                          || job.PopupType == PopupType.UsernamePassword
                                          || job.PopupType == PopupType.Project
                                          || job.PopupType == PopupType.UsernamePasswordProject;
                    // Hidden jobs are never offered, whatever binding matched.
                    var jobNotHidden = !job.Hidden;

                    // The grouped terms reduce to: reverse-hostname match OR machine-name match OR
                    // IP match OR username match. Each flag already includes its config switch, so
                    // a disabled search mode adds nothing. The job must also have one of the five
                    // active popup types. The DNS lookup in TryGetIpFromJobHostname runs for every
                    // job before this test.
                    return (
                        // All to be supported bindings of jobs are that they are...
                        (popupJobReverseHostname
                        || popupJobByUsernameOrAlias && (popupJobByMachineName ||
                            popupJobByHostName) // e.g. Linux: smbclient hostname, windows: user behind a NAT network
                        || (popupJobByMachineName ||
                            popupJobByHostName) // e.g. Linux: smbclient and windows: user behind a NAT network
                        || popupJobByUsernameOrAlias)
                        && popupTypeActive
                        && jobNotHidden);
                }).ToList().ForEach(job =>
                    {
                        // One JSON object per matching job; "oid" is what the client later sends
                        // back as job_oid to cancel or confirm.
                        JObject popupJob = new JObject();

                        popupJob.Add("popup_type", job.PopupType.ToString());
                        popupJob.Add("oid", job.Oid.ToString());
                        popupJob.Add("id", job.JobId);
                        popupJob.Add("document_name", job.DocumentName);
                        popupJob.Add("created", job.Created);
                        popupJob.Add("submitted", job.Submitted);
                        popupJob.Add("project_name", job.ProjectName);
                        popupJob.Add("subproject_name", job.SubprojectName);
                        popupJob.Add("username", job.UserName);
                        popupJob.Add("pages", job.Pages);

                        // If username not set take it from job for job checker and popup_mandatory
                        if (user != null)
                        {
                            // The job checker result is only added when a session user exists;
                            // AzureMode picks the HTTP popup server, otherwise the TCP one.
                            popupJob.Add("job_checker", (Config.AzureMode) ? PopupServerHttp.CheckJob(job, user) : PopupServerTcp.CheckJob(job, user));
                        }

                        // The job's owner supplies popup_mandatory and teamprint_private; both
                        // keys are left out when the owner no longer exists.
                        popupUser = (IUser)DataBase.UserFactory.FindByOID(job.UserOid);
                        if (popupUser != null)
                        {
                            popupJob.Add("popup_mandatory", popupUser.PopupMandatory);
                            popupJob.Add("teamprint_private", popupUser.TeamprintPrivate);
                        }

                        popupJobsJArray.Add(popupJob);
                    });
            }
            // Always present, as an empty array when a notification was shown or no job matched.
            retVal.Add("response", popupJobsJArray);

            // Added only when a machine name was resolved and client matching is on; request_ip
            // carries the raw remote address without the backslash prefix.
            if (!string.IsNullOrEmpty(machineName) && Config.PopupFindPrintJobsByClientOrIpAddress)
            {
                retVal.Add("machine_name", Config.PopupFindPrintJobsByClientOrIpAddress ? machineName : "");
                retVal.Add("request_ip", Config.PopupFindPrintJobsByClientOrIpAddress ? request.RemoteAddress : "");
            }


            // Without notifications, popup_activated reflects the user's own PopupType being
            // non-zero, and a deactivated_reason text is always added next to it. With
            // notifications, any session user is reported as activated.
            if (!Config.UsePopupNotification)
            {
                // If new standard popups are activated and user exists, send login credentials back to popup
                if (user != null && Config.PopupFindPrintJobsByUsernameNew)
                {
                    retVal.Add("username", user.Name);
                    retVal.Add("popup_activated", (user.PopupType != 0));
                    retVal.Add("deactivated_reason", Text.GetText("userportal.web_popup_client.text.confirmation_popup_disabled_user"));
                }
            }
            else
            {
                if (user != null)
                {
                    retVal.Add("username", user.Name);
                    // Further dependencies must be considered here later on.
                    retVal.Add("popup_activated", true);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the current available projects for the given user.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private JObject WebPopupClientGetProjects(WebRequestArguments args)
        {
            // Unlike the other handlers, this one reads its parameters from request.Parameters
            // instead of args.
            JObject retVal = new JObject();
            IJob job = null;

            // Receive parameters
            string jobId = request.Parameters.GetStringValue("job_id");
            // A name search term takes precedence over a description term when both are sent.
            string searchProject = request.Parameters.GetStringValue("search_project");
            string searchProjectDesc = request.Parameters.GetStringValue("search_project_desc");

            string username = request.Parameters.GetStringValue("username");
            string password = request.Parameters.GetStringValue("password");

            // Zero-based page index, default 0; it is multiplied by the page size to get the
            // number of rows to skip.
            int pageProject = request.Parameters.GetInteger("page_project", 0);
            // Fixed page size, e.g. page_project 2 skips 100 projects and returns up to 50.
            int nbProjectsPerPage = 50;

            IUser popupUser = null;

            // The job is looked up here but used only when no username identifies the user; its
            // owner's name then selects the user.
            job = Core.DB.DataBase.JobFactory.FindByJobId(jobId);
            // Authenticate the user by name and password, or by name alone.
            if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
            {
                try
                {
                    var auth = new Authentication();
                    popupUser = auth.AuthenticateByNameAndPass(username, password);
                }
                catch (Exception)
                {
                    retVal = new JObject();
                    retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.credentials"));
                    return retVal;
                }
            }
            else if (!string.IsNullOrEmpty(username))
            {
                try
                {
                    var auth = new Authentication();
                    popupUser = auth.AuthenticateByName(username);
                }
                catch (Exception)
                {
                    retVal = new JObject();
                    retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.user"));
                    return retVal;
                }
            }

            // Load some resources
            if (popupUser == null)
            {
                // Fallback to the job's owner, matched by name, alias or UPN.
                popupUser = Core.DB.DataBase.UserFactory.FindByNameOrAliasOrUpn(job.UserName);
            }

            string strSearch = "";
            ProjectSearchMode mode = ProjectSearchMode.None;
            int toSkip = 0;
            // Name search wins over description search; when both terms are empty, name mode is
            // used with the empty term, and in every case the requested page is kept.
            if (!String.IsNullOrEmpty(searchProject))
            {
                strSearch = searchProject;
                mode = ProjectSearchMode.Project;
                toSkip = pageProject;
            }
            else if (!String.IsNullOrEmpty(searchProjectDesc))
            {
                strSearch = searchProjectDesc;
                mode = ProjectSearchMode.ProjectDesc;
                toSkip = pageProject;
            }
            else
            {
                strSearch = searchProject;
                mode = ProjectSearchMode.Project;
                toSkip = pageProject;
            }

            long count = 0;
            // Favorite and assigned project ids of the resolved user, the search term, offset and
            // page size go to the factory; the description flag picks description search, and
            // count receives the total number of matches through ref.
            var projects = DataBase.ProjectFactory.GetUserAndGlobal(popupUser.ProjectSettings.FavoriteProjectIds, popupUser.ProjectSettings.ProjectIds, strSearch, true, (toSkip * nbProjectsPerPage), nbProjectsPerPage, (mode == ProjectSearchMode.ProjectDesc || mode == ProjectSearchMode.ProjectDesc), ref count);

            List<IProject> userFavProjects = new List<IProject>();
            if (mode == ProjectSearchMode.None || mode == ProjectSearchMode.Project || mode == ProjectSearchMode.ProjectDesc)
            {
                // Each favorite is resolved by OID; OIDs that no longer resolve to a project are
                // dropped from the list.
                foreach (OID oid in popupUser.ProjectSettings.FavoriteProjectIds)
                {
                    var favorite = DataBase.ProjectFactory.FindByOID(oid);
                    if (favorite != null)
                    {
                        userFavProjects.Add(favorite);
                    }
                }
            }

            // Build JSON.
            var projectsJArray = new JArray();
            // Only id (the OID as text), name and description are sent per project.
            foreach (IProject project in projects)
            {
                JObject projObj = new JObject();
                projObj.Add("id", project.Oid.ToString());
                projObj.Add("name", project.Name);
                projObj.Add("description", project.Description);
                projectsJArray.Add(projObj);
            }
            // "favorites" is only present when at least one favorite resolved, and its size is
            // added to count so max_page covers both lists.
            if (userFavProjects.Count > 0)
            {
                JArray favArray = new JArray();
                foreach (IProject proj in userFavProjects)
                {
                    var projObj = new JObject();
                    projObj.Add("id", proj.Oid.ToString());
                    projObj.Add("name", proj.Name);
                    projObj.Add("description", proj.Description);
                    favArray.Add(projObj);
                }
                retVal.Add("favorites", favArray);
                count = count + userFavProjects.Count;
            }
            // Last zero-based page, e.g. count 120 gives ceil(120 / 50) - 1 = 2, so pages 0 to 2;
            // count 0 gives -1, which is clamped to 0 below.
            int maxPage = (int)Math.Ceiling((double)count / nbProjectsPerPage) - 1;
            retVal.Add("projects", projectsJArray);
            retVal.Add("project_count", count);
            retVal.Add("project_per_page", nbProjectsPerPage);
            retVal.Add("max_page", maxPage < 0 ? 0 : maxPage);
            return retVal;
        }

        /// <summary>
        /// Returns the current available subprojects for the given project.
        /// </summary>
        private JObject WebPopupClientGetSubprojects(WebRequestArguments args)
        {
            JObject retVal = new JObject();

            // Receive parameters
            string projectId = args.GetStringValue("project_id");
            // Subproject parameters come from args, with a separate page index and search terms.
            string searchSubproject = args.GetStringValue("search_subproject");
            string searchSubprojectDesc = args.GetStringValue("search_subproject_desc");
            int page = args.GetInteger("page_subproject", 0);
            // Fixed page size of 10, e.g. page 3 skips 30 subprojects.
            int nbSubprojectsPerPage = 10;

            long count = 0;
            // Description search is used only when the name term is empty and a description term
            // is given; otherwise the name term is passed, possibly empty.
            bool searchDesc = String.IsNullOrEmpty(searchSubproject) && !String.IsNullOrEmpty(searchSubprojectDesc);
            // project_id is parsed into an OID before the query; count receives the total number
            // of matches through ref.
            List<ISubproject> subLis =
                DataBase.ProjectFactory.GetSubprojectsByProjectOid(DataBase.Oid.Parse(projectId), searchDesc ? searchSubprojectDesc : searchSubproject, (page * nbSubprojectsPerPage), nbSubprojectsPerPage, searchDesc, ref count);

            // Build JSON.
            var subArray = new JArray();
            subLis.ForEach(sp => {
                JObject projObj = new JObject();
                // The id sent is the subproject's name, not an OID; WebPopupClientConfirm stores
                // the value it gets back directly in job.SubprojectName.
                projObj.Add("id", sp.Name);
                projObj.Add("name", sp.Name);
                projObj.Add("description", sp.Description);
                subArray.Add(projObj);
            });
            // Same last-page formula as for projects, e.g. 25 subprojects give ceil(2.5) - 1 = 2,
            // clamped at 0.
            int maxPage = (int)Math.Ceiling((double)count / nbSubprojectsPerPage) - 1;
            retVal.Add("subprojects", subArray);
            retVal.Add("subproject_count", count);
            retVal.Add("subproject_per_page", nbSubprojectsPerPage);
            retVal.Add("max_page", maxPage < 0 ? 0 : maxPage);
            return retVal;
        }

        /// <summary>
        /// Deletes the pending PopupCloud job.
        /// </summary>
        private JObject WebPopupClientCancel(WebRequestArguments args)
        {
            JObject retVal = new JObject();

            // OID of the job as sent in the "oid" field of the check response.
            OID jobOid = args.GetOID("job_oid");
            try
            {
                // Any exception from the lookup or the deletion leads to the cancel error text;
                // the deletion is recorded with EcoReason.DeletedByUser.
                var job = Core.DB.DataBase.JobFactory.FindByOID(jobOid);
                JobRemover remover = new JobRemover();
                remover.DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.DeletedByUser);
            }
            catch
            {
                retVal = new JObject();
                retVal.Add("error", Text.GetText("userportal.web_popup_client.error.cancel.job"));
                return retVal;
            }

            // Success is only reported when no exception was raised.
            retVal.Add("success", true);
            return retVal;
        }

        /// <summary>
        /// Confirm popup settings in database and allocate job (or local job).
        /// </summary>
        private JObject WebPopupClientConfirm(WebRequestArguments args)
        {
            JObject retVal = new JObject();

            // Both skip settings stay null unless their argument parses as an integer, so an empty
            // or non-numeric value leaves the user's settings unchanged.
            int? popupSkipJobsForCount = null;
            int? popupSkipJobsForMinutes = null;

            IJob job = null;
            IUser popupUser = null;
            bool success = false;

            //Parameters
            OID jobOid = args.GetOID("job_oid");
            // Credential, project and favorite choices made in the popup; which of them are used
            // depends on the job's popup type.
            bool popupRememberCredentials = args.GetBool("popup_remember_credentials", false);
            string popupUsername = args.GetStringValue("popup_username");
            string popupPassword = args.GetStringValue("popup_password");
            bool popupTeamprintPrivate = args.GetBool("popup_teamprint_private", false);
            OID selectedProjectTemp = args.GetOID("project_selected");
            string selectedProjectSubproject = args.GetStringValue("subproject_selected");

            var favoriteProjectTemps = args.GetOidList("project_favorites_selected");
            var deselectFavoriteProjectsTemps = args.GetOidList("project_favorites_deselected");

            int skipJobsCount;
            if (int.TryParse(args.GetString("popup_skip_jobs_for_count"), out skipJobsCount))
            {
                popupSkipJobsForCount = skipJobsCount;
            }
            int skipJobsMinutes;
            if (int.TryParse(args.GetString("popup_skip_jobs_for_minutes"), out skipJobsMinutes))
            {
                popupSkipJobsForMinutes = skipJobsMinutes;
            }
            // Search jobs
            job = DataBase.JobFactory.FindByOID(jobOid);

            // A missing job ends the call before any user setting is changed, with the OID in the
            // message.
            if (job == null)
            {
                retVal = new JObject();
                retVal.Add("error", String.Format(Text.GetText("userportal.web_popup_client.error.job.not_found_for_oid"), jobOid));
                return retVal;
            }

            // The settings below belong to the job's owner, not to the session user.
            popupUser = DataBase.UserFactory.FindByOID(job.UserOid);
            if (popupUser == null)
            {
                retVal = new JObject();
                retVal.Add("error", String.Format(Text.GetText("userportal.web_popup_client.error.user.not_found_for_job"), job.JobId));
                return retVal;
            }

            // A count takes precedence over minutes. The count is stored one higher because the
            // decrement at the end also runs for this confirmation, e.g. input 3 is stored as 4
            // and leaves 3.
            if (popupSkipJobsForCount != null)
            {
                popupUser.WebPopupSettings.WebPopupSkipJobsForCount = popupSkipJobsForCount + 1;
            }
            else if (popupSkipJobsForMinutes != null)
            {
                popupUser.WebPopupSettings.WebPopupSkipJobsForMinutes = popupSkipJobsForMinutes;
            }

            // Always take username from existing user
            if (popupUser.WebPopupSettings.WebPopupRememberCredentials
                && popupUser.WebPopupSettings.WebPopupUsername.Equals(popupUsername))
            {
                popupUsername = popupUser.WebPopupSettings.WebPopupUsername;
                popupPassword = popupUser.WebPopupSettings.WebPopupPassword;
            }

            // Modify favorites for user
            List<IProject> userFavProjects = new List<IProject>();

            // New selections come first, then the existing favorites; GroupBy and First remove
            // duplicates while keeping the first occurrence's order.
            List<OID> userFavProjectOids = new List<OID>();
            userFavProjectOids.AddRange(favoriteProjectTemps);
            userFavProjectOids.AddRange(popupUser.ProjectSettings.FavoriteProjectIds);
            userFavProjectOids = userFavProjectOids.GroupBy(favProjOid => favProjOid).Select(g => g.First()).ToList();

            // A deselection only removes an OID that is already an existing favorite; after
            // deduplication each OID occurs once, so Remove takes it out completely.
            deselectFavoriteProjectsTemps.ForEach(deselectFav =>
            {
                if (popupUser.ProjectSettings.FavoriteProjectIds.Contains(deselectFav))
                {
                    userFavProjectOids.Remove(deselectFav);
                }
            });

            // OIDs that no longer resolve to a project are left out of the list saved below,
            // though they still count in the comparison.
            userFavProjectOids.ForEach(fav =>
            {
                var favoriteProj = DataBase.ProjectFactory.FindByOID(fav);
                if (favoriteProj != null)
                {
                    userFavProjects.Add(favoriteProj);
                }
            });
            // If added or deselected -> SetFavoriteProjects makes an update on Db.
            if (userFavProjectOids.Count != popupUser.ProjectSettings.FavoriteProjectIds.Count || userFavProjectOids.Except(popupUser.ProjectSettings.FavoriteProjectIds).Any())
            {
                popupUser.ProjectSettings.SetFavoriteProjects(userFavProjects);
            }

            try
            {
                // job_checker is added first, but each error branch below replaces retVal with a
                // fresh object, so error responses do not contain it.
                retVal.Add("job_checker", (Config.AzureMode) ? PopupServerHttp.CheckJob(job, popupUser) : PopupServerTcp.CheckJob(job, popupUser));

                if (job.PopupType == PopupType.Confirmation)
                {
                    // All OK. do nothing more, just display job ...
                }
                else if (job.PopupType == PopupType.UsernamePassword)
                {
                    // Both fields must be present, possibly after the substitution of the stored
                    // password above.
                    if (string.IsNullOrEmpty(popupUsername) || string.IsNullOrEmpty(popupPassword))
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.username_password"));
                        return retVal;
                    }

                    try
                    {
                        // On success the owner's remember flag and credentials are updated and the
                        // job is moved to the authenticated user; any failure gives the
                        // invalid-credentials message.
                        var auth = new Authentication();
                        var authUser = auth.AuthenticateByNameAndPass(popupUsername, popupPassword);
                        popupUser.WebPopupSettings.WebPopupRememberCredentials = popupRememberCredentials;
                        popupUser.WebPopupSettings.WebPopupUsername = popupUsername;
                        popupUser.WebPopupSettings.WebPopupPassword = popupPassword;
                        job.ChangeUser(authUser);
                    }
                    catch
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.credentials"));
                        return retVal;
                    }
                }
                else if (job.PopupType == PopupType.Username)
                {
                    // Only the name is authenticated here; the password field, which may be empty,
                    // is still stored in the owner's settings.
                    if (!string.IsNullOrEmpty(popupUsername))
                    {
                        try
                        {
                            var auth = new Authentication();
                            var authUser = auth.AuthenticateByName(popupUsername);
                            popupUser.WebPopupSettings.WebPopupRememberCredentials = popupRememberCredentials;
                            popupUser.WebPopupSettings.WebPopupUsername = popupUsername;
                            popupUser.WebPopupSettings.WebPopupPassword = popupPassword;
                            job.ChangeUser(authUser);
                        }
                        catch
                        {
                            retVal = new JObject();
                            retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.user"));
                            return retVal;
                        }
                    }
                    else
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.username"));
                        return retVal;
                    }
                }
                else if (job.PopupType == PopupType.Project)
                {
                    // A project is mandatory. A project without subprojects is taken by name
                    // alone; with subprojects, a subproject name must be sent. A project with an
                    // empty name also ends in the select-subproject error.
                    if (!DataBase.Oid.IsNull(selectedProjectTemp))
                    {
                        IProject selectedProject = DataBase.ProjectFactory.FindByOID(selectedProjectTemp);
                        if (selectedProject == null)
                        {
                            retVal = new JObject();
                            retVal.Add("error", Text.GetText("userportal.web_popup_client.error.project.not_found"));
                            return retVal;
                        }

                        if (!String.IsNullOrEmpty(selectedProject.Name) && selectedProject.Subprojects.Count <= 0)
                        {
                            job.ProjectName = selectedProject.Name;
                        }
                        else if (!String.IsNullOrEmpty(selectedProject.Name) && selectedProject.Subprojects.Count > 0 && !String.IsNullOrEmpty(selectedProjectSubproject))
                        {
                            job.ProjectName = selectedProject.Name;
                            job.SubprojectName = selectedProjectSubproject;
                        }
                        else
                        {
                            retVal = new JObject();
                            retVal.Add("error", Text.GetText("userportal.web_popup_client.error.select.subproject"));
                            return retVal;
                        }
                    }
                    else
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.select.project"));
                        return retVal;
                    }
                }
                else if (job.PopupType == PopupType.UsernamePasswordProject)
                {
                    // Credentials are checked first and then the project, with the same rules as
                    // the two types above; a project error returns after the job user has already
                    // been changed.
                    if (string.IsNullOrEmpty(popupUsername) || string.IsNullOrEmpty(popupPassword))
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.username_password"));
                        return retVal;
                    }

                    try
                    {
                        var auth = new Authentication();
                        var authUser = auth.AuthenticateByNameAndPass(popupUsername, popupPassword);
                        popupUser.WebPopupSettings.WebPopupRememberCredentials = popupRememberCredentials;
                        popupUser.WebPopupSettings.WebPopupUsername = popupUsername;
                        popupUser.WebPopupSettings.WebPopupPassword = popupPassword;
                        job.ChangeUser(authUser);
                    }
                    catch
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.enter.invalid.credentials"));
                        return retVal;
                    }

                    if (!DataBase.Oid.IsNull(selectedProjectTemp))
                    {
                        IProject selectedProject = DataBase.ProjectFactory.FindByOID(selectedProjectTemp);
                        if (selectedProject == null)
                        {
                            retVal = new JObject();
                            retVal.Add("error", Text.GetText("userportal.web_popup_client.error.project.not_found"));
                            return retVal;
                        }

                        if (!String.IsNullOrEmpty(selectedProject.Name) && selectedProject.Subprojects.Count <= 0)
                        {
                            job.ProjectName = selectedProject.Name;
                        }
                        else if (!String.IsNullOrEmpty(selectedProject.Name) && selectedProject.Subprojects.Count > 0 && !String.IsNullOrEmpty(selectedProjectSubproject))
                        {
                            job.ProjectName = selectedProject.Name;
                            job.SubprojectName = selectedProjectSubproject;
                        }
                        else
                        {
                            retVal = new JObject();
                            retVal.Add("error", Text.GetText("userportal.web_popup_client.error.select.subproject"));
                            return retVal;
                        }
                    }
                    else
                    {
                        retVal = new JObject();
                        retVal.Add("error", Text.GetText("userportal.web_popup_client.error.select.project"));
                        return retVal;
                    }
                }
                else
                {
                    // Any other type, including a job already confirmed and reset to None, is
                    // rejected.
                    retVal = new JObject();
                    retVal.Add("error", "Unknown popup type.");
                    return retVal;
                }

                // When PopupType "None":
                job.PopupType = PopupType.None;

                // Set teamprint private
                job.TeamprintPrivate = popupTeamprintPrivate;

                // Hard account and release job to be printed directly.
                if (job.PopupDirect)
                {
                    // PopupDirect jobs are accounted and released on a separate thread, so the
                    // response does not wait for printing. The array passed matches the casts in
                    // AccountAndReleaseJob, which logs its own exceptions.
                    Thread t = new Thread(AccountAndReleaseJob);
                    t.Name = SmallBusiness.GetNameForThread("WebPopupClientConfirm");
                    t.Start(new object[2] { job, popupUser });
                }

                // Reached only when all steps above succeed; an exception thrown in the block
                // leaves success false without an error text.
                success = true;
            }
            catch (Exception)
            {
            }

            // CountSkipJob reduces counter by one.
            if (popupUser.WebPopupSettings.WebPopupSkipJobsForCount != null)
            {
                // Runs after every confirmation that gets past the checks, whether it succeeded or
                // not, counting down the jobs still to skip.
                popupUser.WebPopupSettings.WebPopupSkipJobsForCount = popupUser.WebPopupSettings.WebPopupSkipJobsForCount - 1;
            }

            retVal.Add("success", success);
            return retVal;
        }

        #region Job Processing

        /// <summary>
        /// Accounts and releases a job directly, if Job.PopupDirect is set.
        /// </summary>
        /// <param name="o"></param>
        private void AccountAndReleaseJob(object o)
        {
            try
            {
                // The thread argument must be an object[] of job then user, as built in
                // WebPopupClientConfirm.
                var args = (object[])o;
                IJob job = (IJob)args[0];
                IUser user = (IUser)args[1];

                IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                // Direct and Virtual queues go through the direct accounting and release path, and
                // every other queue type is released on the queue's target device.
                if (queue.Type == QueueType.Direct || queue.Type == QueueType.Virtual)
                {
                    // Account direct job if special printer options like blocking of print job (lock), blocked number of pages or
                    // virtual printer number of pages exists. The account process will be done in this case.
                    // Lock or printer page limit on printer device is not optionally selectable for direct jobs. So if
                    // direct setting doesn't indicate raw print or ipp printing, we know that a printer page limit exists and
                    // only in this case AccountDirectJob() should be executed.
                    if (!queue.DirectOrNull.RawPrint && !queue.DirectOrNull.IppPrint)
                    {
                        AccountDirectJob(job, user);
                    }

                    //Release job after accounting.
                    ReleaseDirectJob(job, user);
                }
                else
                {
                    // Release jobs of other queues on the queue's target device.
                    ReleaseEbxDirectJob(job, user, queue);
                }

            }
            catch (Exception ex)
            {
                // Runs on a background thread, so exceptions are only logged under this method's
                // name and never reach the popup response.
                Logger.System(System.Reflection.MethodInfo.GetCurrentMethod().Name).Error(ex);
            }
        }

        /// <summary>
        /// Releases the given job on device.
        /// </summary>
        /// <param name="job"></param>
        /// <param name="user"></param>
        private void ReleaseEbxDirectJob(IJob job, IUser user, IQueue queue)
        {
            // Without a target device nothing is released.
            if (queue.TargetDeviceID != null)
            {
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                // A job without a print object gets one bound to the device and user; otherwise
                // the existing print object is moved to the device before release.
                if (job.PrintOrNull == null)
                {
                    job.CreatePrintObject(device, user);
                }
                else
                {
                    job.PrintOrNull.SetDevice(device);
                }
                new Printing(device, user).ReleaseJobs(new List<IJob>() { job });
            }
        }

        /// <summary>
        /// Accounts the given direct job.
        /// </summary>
        /// <param name="job"></param>
        private void AccountDirectJob(IJob job, IUser user)
        {
            // The queue is loaded again from the job; the direct print data is built and then
            // recorded through two separate Accounting instances for the same user.
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
            var recordData = new Accounting(user).CreateDirectPrintDataFromDBJob(job, queue);
            new Accounting(user).RecordPrintDirect(recordData, true);
        }

        /// <summary>
        /// Releases the given job.
        /// </summary>
        /// <param name="job"></param>
        /// <param name="user"></param>
        private void ReleaseDirectJob(IJob job, IUser user)
        {
            // Queue and monitor must both exist; a missing one is logged against the job id and
            // the release is abandoned without an exception.
            Logger.General(System.Reflection.MethodInfo.GetCurrentMethod().Name).Info(job.JobId, "Releasing PopupDirect job.");
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
            if (queue == null)
            {
                Logger.General(System.Reflection.MethodInfo.GetCurrentMethod().Name).Error(job.JobId, "Can't find queue for id " + job.QueueId);
                return;
            }
            IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
            if (monitor == null)
            {
                Logger.General(System.Reflection.MethodInfo.GetCurrentMethod().Name).Error(job.JobId, "Can't find monitor for id " + queue.MonitorID);
                return;
            }
            if (queue.Type == QueueType.Direct || queue.Type == QueueType.Virtual)
            {
                IJob newjob = null;
                // A job without a print object gets one for the queue. When the print object is
                // marked Keep, a duplicate is sent and the print object is removed from the
                // original; otherwise the job itself is sent.
                if (job.PrintOrNull == null)
                {
                    newjob = job;
                    newjob.CreatePrintObject(queue, user);
                }
                else
                {
                    if (job.PrintOrNull.Keep)
                    {
                        newjob = DataBase.JobFactory.Duplicate(job);
                        job.RemovePrintObject();
                    }
                    else
                    {
                        newjob = job;
                    }
                }

                // Connects to the PrinterManager at the monitor's address and port. The file name
                // is set to the job id plus ".IPP" for IPP jobs or ".SPL" otherwise before the job
                // is handed over.
                PrinterManagerConnector printMan = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                // Needed for direct jobs from popup client (Windows).
                newjob.PrintOrNull.FileName = (newjob.IsIpp) ? newjob.JobId + ".IPP" : newjob.JobId + ".SPL";
                Logger.General(System.Reflection.MethodInfo.GetCurrentMethod().Name).Info(job.JobId, "Sending CopyJobsToDirectQueue with to PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                printMan.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob>() { newjob }, queue);
            }
            else if (queue.Type == QueueType.Virtual && queue.TargetDeviceID != null)
            {
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                job.PrintOrNull.SetDevice(device);
                new Printing(device, user).ReleaseJobs(new List<IJob>() { job });
            }
        }

        #endregion

        /// <summary>
        /// Attempts to resolve the job's client hostname to an IP address.
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        private string TryGetIpFromJobHostname(IJob job)
        {
            try
            {
                // All backslashes are stripped from job.Client, e.g. "\\PC01" becomes "PC01",
                // before a forward lookup; the first address is returned. A null Client, a failed
                // lookup or no addresses all give null.
                var addresses = Dns.GetHostAddresses(job.Client.Replace("\\", ""));
                if (addresses.Length > 0)
                {
                    return addresses.First().ToString();
                }
            }
            catch
            {
                // No exception here. Try only to resolve IPs.
            }
            return null;
        }

    }

}
