/*
 * Runs an HTTP endpoint on the configured popup port that answers JSON requests from a popup
 * client about print jobs. Start launches Listen on its own thread, and Listen opens the
 * HttpListener and begins one asynchronous accept. ConnectionHandler completes each accept under a
 * lock, passes the context to communicate on a new thread and starts the next accept. communicate
 * reads the whole body and dispatches on its "op" field: it can send UI texts, pending
 * notifications or jobs, project and subproject lists, or apply a user's answer or cancellation to
 * a job, and it writes a single reply before closing the response. CheckJob is shared by several
 * operations and turns permission, quota or balance failures into a message object. Answered
 * direct jobs are accounted and released on a separate thread through AccountAndReleaseJob.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;

using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;

using Newtonsoft.Json.Linq;

using System.IO;
using System.Threading;

namespace quaravan.Core.Popup
{
    /// <summary>
    /// The PopupServerHttp class.
    /// </summary>
    internal sealed class PopupServerHttp : IPopupServer
    {
        
        /// <summary>
        /// Created by Listen and read by ConnectionHandler and Stop. It stays null until Listen
        /// runs, and both readers check for that.
        /// </summary>
        private HttpListener _listener;
        
        /// <summary>
        /// The single instance handed out by GetInstance.
        /// </summary>
        private static PopupServerHttp server;
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>PopupServerHttp.</returns>
        public static PopupServerHttp GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (server == null)
            {
                server = new PopupServerHttp();
            }
            return server;
        }



        /// <summary>
        /// ConnectionHandler callbacks lock on this object, so only one at a time completes an
        /// accept and starts the next one.
        /// </summary>
        private object _lock=new Object();
        /// <summary>
        /// The constructor is private, so an instance can only come from GetInstance.
        /// </summary>
        private PopupServerHttp() { }
        /// <summary>
        /// Start.
        /// </summary>
        public void Start()
        {
            // Listen runs on its own named thread, so Start returns at once. Once Listen has
            // issued its first BeginGetContext, that thread ends and the work continues in
            // callbacks.
            var thread = new Thread(Listen)
            {
                Name = SmallBusiness.GetNameForThread()
            };
            thread.Start();
        }
        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            // Does nothing if Listen never created a listener. Exceptions from Stop are swallowed
            // so the stop is always logged. A pending accept then completes with an exception,
            // which ConnectionHandler catches.
            if (_listener != null)
            {
                try
                {
                    _listener.Stop();
                }
                catch { }
                Logger.System().Info("STOP listening");
            }
        }

        /// <summary>
        /// Finds the projects.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>List&lt;IProject&gt;.</returns>
        public List<IProject> FindProjects(IUser user)
        {
            // Keeps every global project plus the projects whose Oid is in the user's ProjectIds.
            // Because pr.Global is tested first, user is only dereferenced for non-global
            // projects.
            List<IProject> list = DataBase.ProjectFactory.GetAll().FindAll(
                delegate (IProject pr) { return pr.Global || CheckUserProjects(user.ProjectSettings.ProjectIds, pr.Oid); });
            // Sorts by name with culture-aware string.Compare. For example, a global project
            // "Beta" and an assigned project "Alpha" come back as Alpha, Beta.
            list.Sort(delegate (IProject x, IProject y) { return string.Compare(x.Name, y.Name); });
            return list;
        }
        private static bool CheckUserProjects(List<OID> userProjects, OID arg)
        {
            // Linear scan using OID.Equals. An empty list always gives false.
            for (int i = 0; i < userProjects.Count; i++)
            {
                if (userProjects[i].Equals(arg))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Listen.
        /// </summary>
        public void Listen()
        {
            try
            {
                // The port is read from Config.PopUpPort each time Listen runs.
                int port = Config.PopUpPort;
                _listener = new HttpListener();
                // The * host binds the port for every host name. HttpListener requires the
                // trailing slash on a prefix.
                _listener.Prefixes.Add($"http://*:{port}/");
                _listener.Start();
                Logger.System().Info("START listening on Port " + port);
                // Only the first accept is started here. Every later accept is started by
                // ConnectionHandler after it takes a request, so requests are served only while
                // that chain continues.
                _listener.BeginGetContext(ConnectionHandler, null);
            }
            catch (Exception e)
            {
                // Reporting is wrapped in its own try so that a failure while logging cannot
                // escape the listener thread.
                try
                {
                    // This is an exact type comparison. Only a SocketException itself with
                    // ErrorCode 10048 gets the port-in-use message. Any other exception is logged
                    // with its full text, and both branches write to the system log and to the
                    // event log under the same key.
                    if (typeof(SocketException) == e.GetType() && ((SocketException)e).ErrorCode == 10048)
                    {
                        int port = Config.PopUpPort;
                        Logger.System().Error("Port " + port + " is already in use");
                        EventLogger.Error("event.popup.error_start", "Port " + port + " is already in use");
                    }
                    else
                    {
                        Logger.System().Error(e);
                        EventLogger.Error("event.popup.error_start", e.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.System().Error(ex);
                }
            }
        }
        /// <summary>
        /// Completion callback for BeginGetContext. It finishes the accept, gives the request its
        /// own thread so that slow requests do not hold up accepting, and then starts the next
        /// accept.
        /// </summary>
        private void ConnectionHandler(IAsyncResult asyncResult)
        {
            lock (_lock) //This has been done to prevent the indirect access (throught Stop) and the parallel access of the listener
            {
                HttpListenerContext context;
                try
                {
                    // A null listener means Listen never created one. Returning here also means no
                    // further accept is started.
                    if (_listener == null)
                    {
                        if (Config.PopupExtraLogging) Logger.System().Info("PopupExtraLogging. listener == null");
                        return;
                    }

                    // On a small-business host, a fixed Uid is set before anything else runs in
                    // this callback.
                    if (CloudManager.StartupInfo.IsSmallBusinessHost) SmallBusiness.StaticUid = "bririTo.system";

                    // Finishes the accept that asyncResult belongs to. If the listener has been
                    // stopped this throws, and the catches below absorb it.
                    context = _listener.EndGetContext(asyncResult);

                    // The remote address is logged only with extra logging on. A failure to read
                    // it is logged and does not stop the request.
                    if (Config.PopupExtraLogging)
                    {
                        try
                        {
                            string ipAddress = context.Request.RemoteEndPoint.Address.ToString();
                            Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress);
                        }
                        catch (Exception e) { Logger.System().Info("PopupExtraLogging. Can't get ipAddress. " + e?.ToString()); }
                    }

                    // The lock covers only the accept, because each request is handled on a
                    // dedicated named thread. Exceptions from communicate are logged inside that
                    // thread, since nothing else observes it.
                    var newThread = new Thread(() =>
                    {
                        try
                        {
                            communicate(context);
                        }
                        catch (Exception ex)
                        {
                            Logger.System().Error(ex);
                        }
                    })
                    {
                        Name = SmallBusiness.GetNameForThread()
                    };
                    newThread.Start();

                    // The next accept is started inside the try. If any earlier step throws, this
                    // line is skipped and no further requests are accepted until Listen runs
                    // again.
                    _listener.BeginGetContext(ConnectionHandler, null);
                }
                catch (ObjectDisposedException e)
                {
                    // This is expected after Stop disposes the listener, so it is only logged when
                    // extra logging is on.
                    if (Config.PopupExtraLogging) Logger.System().Info("PopupExtraLogging. ObjectDisposedException: " + e?.ToString());
                }
                catch (Exception e) { Logger.System().Info("ConnectionHandler Exception: " + e?.ToString()); }
            }
        }
        /// <summary>
        /// Handles one request end to end. It reads the body as text, parses it as JSON, switches
        /// on "op", writes at most one reply through bw, and then closes the response.
        /// </summary>
        private void communicate(HttpListenerContext context)
        {
            string http_dataString;
            BinaryWriter bw = null;

            Stream requestStream = null;

            // The remote address is only used for logging and for the job lookup by client and IP.
            // If reading it fails, it stays null and processing continues.
            string ipAddress = null;
            try 
            { 
                ipAddress = context.Request.RemoteEndPoint.Address.ToString();
            }
            catch(Exception e) 
            {
                Logger.System().Error(e);
                if (Config.PopupExtraLogging)Logger.System().Info("PopupExtraLogging. ssl Exception: " + e?.ToString());
            }

            try
            {
                // On a small-business host, the Host header selects the Uid for this request
                // before any database lookups.
                if (CloudManager.StartupInfo.IsSmallBusinessHost) SmallBusiness.SetUidFromHost(context.Request.Headers.Get("Host"));

                requestStream = context.Request.InputStream;
                // StreamReader built from a stream alone decodes as UTF-8 and detects a byte order
                // mark.
                StreamReader sr = new StreamReader(requestStream);
                new MemoryStream();
                // BinaryWriter.Write(string) writes a 7-bit encoded length prefix before the UTF-8
                // bytes. Every reply below, whether JSON or a plain token like "ok", reaches the
                // client framed this way.
                bw = new BinaryWriter(context.Response.OutputStream);

                // ReadToEnd blocks until the client finishes sending, and the whole body is held
                // in memory as one string.
                http_dataString = sr.ReadToEnd();

                if (Config.PopupExtraLogging)
                {
                    // The password is masked before logging. MaskSecrets returns an empty string
                    // for a body that is not JSON, so nothing raw is logged.
                    Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " clientsays=" + MaskSecrets(http_dataString));
                }

                // A body that is not valid JSON throws here, and the catch at the end replies with
                // an "error:" text.
                JObject productJson = JObject.Parse(http_dataString);
                // A missing or unknown op matches no case, so nothing is written and the client
                // receives an empty response.
                string op = (string)productJson["op"];

                switch (op)
                {
                    case "text_request":
                        // Every label in this reply uses the language named in the request's
                        // "lang" field.
                        Lang lang = (Lang)(string)productJson["lang"];
                        // The reply maps each text key to its translation, so the client looks
                        // texts up by these same keys. Any label the client needs must be added
                        // here under its key.
                        JObject textObject = new JObject();

                        textObject.Add("popup.gui.popup.controls.btn_submit", Text.GetText("popup.gui.popup.controls.btn_submit", lang));
                        textObject.Add("popup.gui.popup.controls.btn_cancel", Text.GetText("popup.gui.popup.controls.btn_cancel", lang));
                        textObject.Add("popup.gui.popup.controls.btn_sendUserData", Text.GetText("popup.gui.popup.controls.btn_sendUserData", lang));
                        textObject.Add("popup.gui.popup.controls.chk_blackWhite", Text.GetText("popup.gui.popup.controls.chk_blackWhite", lang));
                        textObject.Add("popup.gui.popup.controls.chk_saveJobs", Text.GetText("popup.gui.popup.controls.chk_saveJobs", lang));
                        textObject.Add("popup.gui.popup.controls.chk_saveTime", Text.GetText("popup.gui.popup.controls.chk_saveTime", lang));
                        textObject.Add("popup.gui.popup.controls.chk_saveUserData", Text.GetText("popup.gui.popup.controls.chk_saveUserData", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_copies", Text.GetText("popup.gui.popup.controls.lbl_copies", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_costs", Text.GetText("popup.gui.popup.controls.lbl_costs", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_docName", Text.GetText("popup.gui.popup.controls.lbl_docName", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_duplexMode", Text.GetText("popup.gui.popup.controls.lbl_duplexMode", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_pages", Text.GetText("popup.gui.popup.controls.lbl_pages", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_password", Text.GetText("popup.gui.popup.controls.lbl_password", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_projectDescription", Text.GetText("popup.gui.popup.controls.lbl_projectDescription", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_projectName", Text.GetText("popup.gui.popup.controls.lbl_projectName", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_saveJobs", Text.GetText("popup.gui.popup.controls.lbl_saveJobs", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_saveTime", Text.GetText("popup.gui.popup.controls.lbl_saveTime", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_subProjectDescription", Text.GetText("popup.gui.popup.controls.lbl_subProjectDescription", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_subProjectName", Text.GetText("popup.gui.popup.controls.lbl_subProjectName", lang));
                        textObject.Add("popup.gui.popup.controls.lbl_user", Text.GetText("popup.gui.popup.controls.lbl_user", lang));
                        textObject.Add("popup.gui.popup.controls.rd_duplexBook", Text.GetText("popup.gui.popup.controls.rd_duplexBook", lang));
                        textObject.Add("popup.gui.popup.controls.rd_duplexCalendar", Text.GetText("popup.gui.popup.controls.rd_duplexCalendar", lang));
                        textObject.Add("popup.gui.popup.controls.rd_simplex", Text.GetText("popup.gui.popup.controls.rd_simplex", lang));
                        textObject.Add("popup.gui.popup.search", Text.GetText("popup.gui.popup.search", lang));
                        textObject.Add("popup.gui.popup.lst.favorite", Text.GetText("popup.gui.popup.lst.favorite", lang));
                        textObject.Add("popup.gui.popup.lst.name", Text.GetText("popup.gui.popup.lst.name", lang));
                        textObject.Add("popup.gui.popup.lst.description", Text.GetText("popup.gui.popup.lst.description", lang));
                        textObject.Add("popup.gui.popup.error_username", Text.GetText("popup.gui.popup.error_username", lang));
                        textObject.Add("popup.gui.popup.error_choose_project", Text.GetText("popup.gui.popup.error_choose_project", lang));
                        textObject.Add("popup.gui.popup.cancel_print", Text.GetText("popup.gui.popup.cancel_print", lang));
                        textObject.Add("popup.gui.popup.cancel_print_button", Text.GetText("popup.gui.popup.cancel_print_button", lang));
                        textObject.Add("popup.gui.popup.error_send", Text.GetText("popup.gui.popup.error_send", lang));
                        textObject.Add("popup.gui.popup.error_send_caption", Text.GetText("popup.gui.popup.error_send_caption", lang));
                        textObject.Add("popup.gui.popup.error_user_data", Text.GetText("popup.gui.popup.error_user_data", lang));
                        textObject.Add("popup.gui.info.lbl_status", Text.GetText("popup.gui.info.lbl_status", lang));
                        textObject.Add("popup.status.noconnection", Text.GetText("popup.status.noconnection", lang));
                        textObject.Add("popup.status.connection", Text.GetText("popup.status.connection", lang));
                        textObject.Add("popup.notify.context.info", Text.GetText("popup.notify.context.info", lang));
                        textObject.Add("popup.notify.context.exit", Text.GetText("popup.notify.context.exit", lang));
                        textObject.Add("popup.notify.context.savejobs", Text.GetText("popup.notify.context.savejobs", lang));
                        textObject.Add("popup.notify.context.savetime", Text.GetText("popup.notify.context.savetime", lang));
                        textObject.Add("popup.notify.context.saveuserdata", Text.GetText("popup.notify.context.saveuserdata", lang));
                        textObject.Add("popup.notify.balloon.title", Text.GetText("popup.notify.balloon.title", lang));
                        textObject.Add("popup.notify.balloon.start", Text.GetText("popup.notify.balloon.start", lang));
                        textObject.Add("popup.text", Text.GetText("popup.text", lang));
                        textObject.Add("popup.gui.popup.controls.chk_teamprint", Text.GetText("popup.gui.popup.controls.chk_teamprint", lang));
                        textObject.Add("popup.gui.popup.controls.btn_cancel_job", Text.GetText("popup.gui.popup.controls.btn_cancel_job", lang));
                        textObject.Add("popup.gui.popup.controls.btn_ok", Text.GetText("popup.gui.popup.controls.btn_ok", lang));

                        bw.Write(textObject.ToString());
                        break;

                    case "status_request":
                        // When the popup is switched off, every status poll gets "no_new_data",
                        // the same token sent when nothing is pending.
                        if (!Config.PopupActivated)
                        {                            
                            bw.Write("no_new_data");
                            break;
                        }

                        string windowsIdentity = (string)productJson["windows_identy"];
                        if (windowsIdentity.Contains("\\"))
                        {
                            windowsIdentity = windowsIdentity.Substring(windowsIdentity.LastIndexOf("\\") + 1);
                        }
                        // The machine name gets two leading backslashes before the client lookup,
                        // so PC01 becomes \\PC01.
                        string machineName = @"\\" + (string)productJson["machine_name"];

                        if (Config.PopupExtraLogging)
                        {
                            Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " windowsIdentity=" + windowsIdentity + " machineName=" + machineName);
                        }

                        INotification notification = null;
                        // Notifications take priority over jobs. They are looked up by user when
                        // the username mode is on, and by machine name otherwise.
                        if (Config.UsePopupNotification)
                        {
                            if (Config.PopupFindPrintJobsByUsernameNew)
                            {
                                IUser notUser = DataBase.UserFactory.FindByNameOrAliasOrUpn(windowsIdentity, true);
                                if (notUser != null)
                                {
                                    notification = DataBase.NotificationFactory.FindByUser(notUser);
                                }
                            }
                            else
                            {
                                notification = DataBase.NotificationFactory.FindByClient(machineName);
                            }
                        }

                        // The entity replacements turn stored &apos; and &quot; back into plain
                        // quote characters. Each notification is delivered once: it is written and
                        // then deleted, so the next poll goes on to jobs.
                        if (notification != null)
                        {
                            JObject j = new JObject();
                            JObject notificationJson = new JObject();
                            notificationJson.Add("message_head", notification.MessageHead.Replace("&apos;", "'").Replace("&quot;", "\""));
                            notificationJson.Add("message", notification.Message.Replace("&apos;", "'").Replace("&quot;", "\""));
                            notificationJson.Add("ok_button", notification.OkButton);
                            j.Add("notification", notificationJson);
                            bw.Write(j.ToString());

                            if (Config.PopupExtraLogging)
                            {
                                Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " notification=" + j.ToString());
                            }

                            DataBase.NotificationFactory.Delete(new List<OID>() { notification.Oid });
                            break;
                        }
                        
                        IJob jobDetails = null;
                        IUser popupUser = null;
                        string popupClient = null;
                        string popupIpAddress = null;

                        // Depending on the two config switches, the lookup gets a user, a client
                        // and IP, both, or neither. Criteria whose switch is off are passed as
                        // null.
                        if (Config.PopupFindPrintJobsByUsernameNew)
                        {                            
                            popupUser = DataBase.UserFactory.FindByNameOrAliasOrUpn(windowsIdentity, true);
                        }
                        if (Config.PopupFindPrintJobsByClientOrIpAddress)
                        {
                            popupClient = machineName;
                            popupIpAddress = ipAddress;
                        }

                        if (Config.PopupExtraLogging)
                        {
                            Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " popupUser=" + (popupUser == null ? "" : popupUser.Name) + " popupClient=" + popupClient + " popupIpAddress=" + popupIpAddress);
                        }

                        jobDetails = DataBase.JobFactory.FindOneForPopup(popupUser, popupClient, popupIpAddress);

                        if (Config.PopupExtraLogging)
                        {
                            Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " job=" + (jobDetails == null ? "null" : jobDetails.JobId));
                        }

                        // Hidden jobs are answered with "no_new_data", the same as no job.
                        if (jobDetails != null && !jobDetails.Hidden)
                        {
                            // The job's owner is loaded by Oid. If no owner is found, the up-front
                            // check is skipped and teamprint_private is sent as false.
                            IUser finalUser = DataBase.UserFactory.FindByOID(jobDetails.UserOid);
                            if (finalUser != null)
                            {
                                JObject checkObject = new JObject();
                                // Only Project and Confirmation popups for PopupDirect jobs are
                                // checked up front. A non-null result replaces the job data with a
                                // Message popup for the client.
                                if (jobDetails.PopupType == PopupType.Project || jobDetails.PopupType == PopupType.Confirmation)
                                {
                                    if (jobDetails.PopupDirect)
                                    {
                                        checkObject = CheckJob(jobDetails, finalUser);
                                        if (checkObject != null)
                                        {
                                            if (Config.PopupExtraLogging)
                                            {
                                                Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " checkObject=" + checkObject.ToString());
                                            }
                                            bw.Write(checkObject.ToString());
                                            break;
                                        }
                                        // Falls wir hier landen, ist der DirectJob erfolgreich geprueft.
                                    }
                                }
                            }

                            // These are the job fields the client uses to build the popup.
                            // popup_type and duplex_mode are sent as enum names.
                            JObject j = new JObject();
                            j.Add("popup_type", jobDetails.PopupType.ToString());
                            j.Add("job_id", jobDetails.JobId);
                            j.Add("doc_name", jobDetails.DocumentName);
                            j.Add("pages", jobDetails.Pages);
                            j.Add("copies", jobDetails.Copies);
                            j.Add("color", jobDetails.Color);
                            j.Add("duplex_mode", jobDetails.DuplexMode.ToString());
                            if (finalUser != null)
                            {
                                j.Add("teamprint_private", finalUser.TeamprintPrivate);
                            }
                            else
                            {
                                j.Add("teamprint_private", false);
                            }
                            if (Config.PopupExtraLogging)
                            {
                                Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " jobObject=" + j.ToString());
                            }
                            bw.Write(j.ToString());
                        }
                        else
                        {
                            bw.Write("no_new_data");
                        }
                        break;

                    case "project_query":
                        // Missing keys read as null. The username and password reads are wrapped,
                        // so a value that cannot be cast leaves them as empty strings.
                        string jobId = (string)productJson["job_id"];
                        string text_search = (string)productJson["search_project"];
                        string text_search_desc = (string)productJson["search_project_desc"];
                        string text_search_user = string.Empty;
                        string text_search_password = string.Empty;
                        try {text_search_user = (string)productJson["username"];}catch {}
                        try {text_search_password = (string)productJson["password"];}catch {}
                        // page_project is required, and a missing or non-integer value throws and
                        // gives an error reply. The page size is fixed at 50, so page 2 starts at
                        // offset 100.
                        int page = (int)productJson["page_project"];
                        int perpage = 50;
                        
                        // If no job matches, the later CheckJob call or the job.UserName read
                        // throws, and the client gets an error reply.
                        IJob job = DataBase.JobFactory.FindByJobId(jobId);
                        IUser user = null;
                        // With both a username and a password the user is authenticated by
                        // password; with only a username, by name. A failure replies with "error:"
                        // plus a text in the configured server language and the exception message,
                        // and processing stops.
                        if (!string.IsNullOrEmpty(text_search_password) && !string.IsNullOrEmpty(text_search_user))
                        {
                            try { user = new Authentication().AuthenticateByNameAndPass(text_search_user, text_search_password, true); }
                            catch (Exception e) { bw.Write("error:" + Text.GetText("popup.error.wrong_password", App.Config.Language) + " (" + e.Message + ")"); break; }
                        }
                        else if (!string.IsNullOrEmpty(text_search_user))
                        {
                            try { user = new Authentication().AuthenticateByName(text_search_user, true); }
                            catch (Exception e) { bw.Write("error:" + Text.GetText("popup.error.unknown_user", App.Config.Language) + " (" + e.Message + ")"); break; }
                        }
                        // A user named in the popup must pass CheckJob for this job. If the check
                        // passes, the job is reassigned to that user before projects are listed.
                        if (user != null)
                        {
                            JObject j = CheckJob(job, user);
                            if (j != null)
                            {
                                bw.Write(j.ToString());
                                break;
                            }
                            else //Job is still OK
                            {
                                job.ChangeUser(user);
                            }
                        }

                        // If no popup user was given, projects are listed for the job's current
                        // owner, found by user name.
                        if(user == null)
                        {
                            user = DataBase.UserFactory.FindByNameOrAliasOrUpn(job.UserName, true);
                        }

                        // A project-name search takes precedence over a description search. With
                        // neither, the mode stays Project and the text stays as sent, empty or
                        // null. The page is the same in every branch.
                        string text_search_some = "";
                        ProjectSearchMode text_search_mode = ProjectSearchMode.Project;
                        int search_page = 0;
                        if (!string.IsNullOrEmpty(text_search))
                        {
                            text_search_some = text_search;
                            text_search_mode = ProjectSearchMode.Project;
                            search_page = page;
                        }
                        else if (!string.IsNullOrEmpty(text_search_desc))
                        {
                            text_search_some = text_search_desc;
                            text_search_mode = ProjectSearchMode.ProjectDesc;
                            search_page = page;
                        }
                        else
                        {
                            text_search_some = text_search;
                            text_search_mode = ProjectSearchMode.Project;
                            search_page = page;
                        }
                                                                                                                        
                        // handle normal projects
                        long count = 0;
                        // Returns one page of matching user and global projects. The total number
                        // of matches is returned through count and sent to the client for paging.
                        List<IProject> projects_normal = DataBase.ProjectFactory.GetUserAndGlobal(user.ProjectSettings.FavoriteProjectIds, user.ProjectSettings.ProjectIds, text_search_some, search_page * perpage, perpage, text_search_mode == ProjectSearchMode.ProjectDesc, ref count);

                        // handle favorite projects
                        List<IProject> projects_fav = new List<IProject>();
                        // This condition is true for every mode set above. Favourites are
                        // therefore always loaded in full and are not filtered by the search. Ids
                        // with no matching project are skipped.
                        if (
                            text_search_mode == ProjectSearchMode.None || 
                            text_search_mode == ProjectSearchMode.Project || 
                            text_search_mode == ProjectSearchMode.ProjectDesc)
                        {
                            foreach (OID id in user.ProjectSettings.FavoriteProjectIds)
                            {
                                IProject tp = DataBase.ProjectFactory.FindByOID(id);
                                if (tp != null) projects_fav.Add(tp);
                            }
                        }


                        JObject jPro = new JObject();
                        JArray projectArray = new JArray();
                        foreach (IProject tempProject in projects_normal)
                        {
                            JObject projectJson = new JObject();
                            projectJson.Add("id", tempProject.Oid.ToString());
                            projectJson.Add("name", tempProject.Name);
                            projectJson.Add("description", tempProject.Description);
                            projectArray.Add(projectJson);
                        }
                        jPro.Add("projects", projectArray);

                        // "favorites" is only added when the user has any, and its size is added
                        // to the total. For example, 120 matches and 3 favourites give
                        // project_count 123 with project_per_page 50.
                        if (projects_fav.Count > 0)
                        {
                            JArray projectArray_fav = new JArray();
                            foreach (IProject tempProject in projects_fav)
                            {
                                JObject projectJson = new JObject();
                                projectJson.Add("id", tempProject.Oid.ToString());
                                projectJson.Add("name", tempProject.Name);
                                projectJson.Add("description", tempProject.Description);
                                projectArray_fav.Add(projectJson);
                            }
                            jPro.Add("favorites", projectArray_fav);

                            count += projects_fav.Count;
                        }

                        jPro.Add("project_count", count);
                        jPro.Add("project_per_page", perpage);

                        bw.Write(jPro.ToString());

                        break;

                    case "subproject_query":
                        string queryProjectId = (string)productJson["project_id"];
                        string text_subsearch = (string)productJson["search_subproject"];
                        string text_subsearch_desc = (string)productJson["search_subproject_desc"];

                        // An unknown project gives an empty list with has_subprojects "false".
                        IProject project = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(queryProjectId));
                        JArray subprojectArray = new JArray();
                        string hasSubprojects = "false";

                        if (project != null && project.Subprojects != null)
                        {
                            // has_subprojects is the string "true" or "false", not a JSON boolean.
                            // It reports whether the project has any subprojects, even when the
                            // search filters all of them out.
                            if (project.Subprojects.Count > 0) hasSubprojects = "true";
                            foreach (ISubproject temp in project.Subprojects)
                            {
                                bool toAdd = false;
                                // Matching is a prefix test using the current culture's
                                // lowercasing, tried on the name first and then on the
                                // description. With no search text every subproject is listed. For
                                // example, "ma" matches "Marketing" but not "Sales-Main".
                                if (!string.IsNullOrEmpty(text_subsearch) && temp.Name.ToLower().StartsWith(text_subsearch.ToLower()))
                                {
                                    toAdd = true;
                                }
                                else if (!string.IsNullOrEmpty(text_subsearch_desc) && temp.Description.ToLower().StartsWith(text_subsearch_desc.ToLower()))
                                {
                                    toAdd = true;
                                }
                                else if (string.IsNullOrEmpty(text_subsearch) && string.IsNullOrEmpty(text_subsearch_desc))
                                {
                                    toAdd = true;
                                }
                                if (toAdd)
                                {
                                    JObject subprojectJson = new JObject();
                                    subprojectJson.Add("name", temp.Name);
                                    subprojectJson.Add("description", temp.Description);
                                    subprojectArray.Add(subprojectJson);
                                }
                            }
                        }
                        
                        JObject sPro = new JObject();
                        sPro.Add("subprojects", subprojectArray);
                        sPro.Add("has_subprojects", hasSubprojects);

                        bw.Write(sPro.ToString());
                        break;

                    case "job_answer":
                        string username = (string)productJson["username"];
                        string password = (string)productJson["password"];
                        string answerJobId = (string)productJson["job_id"];
                        string projectId = (string)productJson["project_id"];
                        string subproject = (string)productJson["subproject"];
                        JToken teamprintPrivateTemp = productJson["chk_teamprint_private"];
                        // chk_teamprint_private is optional and defaults to false.
                        bool teamprintPrivate = teamprintPrivateTemp != null ? (bool)teamprintPrivateTemp : false;
                        IJob answerJob = DataBase.JobFactory.FindByJobId(answerJobId);
                        IUser answerUser = null;
                        if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                        {
                            try { answerUser = new Authentication().AuthenticateByNameAndPass(username, password, true); }
                            catch (Exception e) { bw.Write("error:" + Text.GetText("popup.error.wrong_password", App.Config.Language) + " (" + e.Message + ")"); break; }
                        }
                        else if (!string.IsNullOrEmpty(username))
                        {
                            try { answerUser = new Authentication().AuthenticateByName(username, true); }
                            catch (Exception e) { bw.Write("error:" + Text.GetText("popup.error.unknown_user", App.Config.Language) + " (" + e.Message + ")"); break; }
                        }
                        // As in project_query, a named user must pass CheckJob and then becomes
                        // the job's user. A failed check is returned as a Message popup and the
                        // answer is not applied.
                        if (answerUser != null)
                        {
                            JObject check = CheckJob(answerJob, answerUser);
                            if (check != null)
                            {
                                bw.Write(check.ToString());
                                break;
                            }
                            else answerJob.ChangeUser(answerUser);
                        }
                        
                        // For direct jobs the check runs again against the final user, which is
                        // the job's owner when no user was named. A popup user that already passed
                        // is therefore checked twice.
                        if (answerJob.PopupDirect)
                        {
                            JObject to_bw = new JObject();
                            if (answerUser == null) answerUser = DataBase.UserFactory.FindByOID(answerJob.UserOid);
                            to_bw = CheckJob(answerJob, answerUser);
                            if (to_bw != null)
                            {
                                bw.Write(to_bw.ToString());
                                break;
                            }
                        }

                        // The project name is resolved from the id. The subproject text is stored
                        // as sent, and only when a project name was set.
                        if (!string.IsNullOrEmpty(projectId))
                        {
                            string projectName = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectId)).Name;
                            if (!string.IsNullOrEmpty(projectName))
                            {
                                answerJob.ProjectName = projectName;
                                if (!string.IsNullOrEmpty(subproject))
                                {
                                    answerJob.SubprojectName = subproject;
                                }
                            }
                        }

                        // When "favorites" is sent, it replaces the favourite list, in the order
                        // given, of the user that answerJob.UserOid refers to.
                        if (productJson["favorites"] != null)
                        {
                            JArray favArray = (JArray)productJson["favorites"];
                            List<IProject> projlist = new List<IProject>();
                            foreach (var item in favArray)
                            {
                                string favTemp = (string)item;
                                IProject favProject = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(favTemp));
                                projlist.Add(favProject);
                            }

                            IUser favUser = DataBase.UserFactory.FindByOID(answerJob.UserOid);
                            favUser.ProjectSettings.SetFavoriteProjects(projlist);
                        }
                        
                        // Marking the job Done is what job_check later reads to report the chosen
                        // project.
                        answerJob.PopupType = PopupType.Done;
                        answerJob.TeamprintPrivate = teamprintPrivate;
                        
                        // Direct jobs are accounted and released on a separate named thread, so
                        // the client gets "ok" without waiting. The job and the user are passed in
                        // an array in the order AccountAndReleaseJob unpacks them.
                        if (answerJob.PopupDirect)
                        {
                            Thread direct = new Thread(AccountAndReleaseJob);
                            object[] closureObject = new object[2];
                            closureObject[0] = answerJob;
                            closureObject[1] = answerUser;
                            direct.Name = SmallBusiness.GetNameForThread();
                            direct.Start(closureObject);
                        }

                        bw.Write("ok");
                        break;

                    case "job_cancel":
                        // The job is deleted with reason DeletedByUser when it exists. The reply
                        // is "ok" whether or not a job was found. Favourites are stored the same
                        // way as in job_answer.
                        string cancelJobId = (string)productJson["job_id"];
                        IJob bJob = DataBase.JobFactory.FindByJobId(cancelJobId);
                        if(bJob != null)
                            new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { bJob }, EcoReason.DeletedByUser);

                        if (productJson["favorites"] != null)
                        {
                            JArray favArray = (JArray)productJson["favorites"];
                            List<IProject> projlist = new List<IProject>();
                            foreach (var item in favArray)
                            {
                                string favTemp = (string)item;
                                IProject favProject = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(favTemp));
                                projlist.Add(favProject);
                            }

                            IUser favUser = DataBase.UserFactory.FindByOID(bJob.UserOid);
                            favUser.ProjectSettings.SetFavoriteProjects(projlist);
                        }

                        bw.Write("ok");
                        break;

                    // Replies with a localized text chosen by the job's state. This reads the
                    // "language" key, not the "lang" key that text_request uses.
                    case "job_check":
                        string checkJobId = (string)productJson["job_id"];
                        Lang language = (Lang)(string)productJson["language"];
                        IJob cJob = DataBase.JobFactory.FindByJobId(checkJobId);
                        // An unknown job gets the "null" checker text. A Done job with a project
                        // gets the "done" text with the project tag as format argument 0. Anything
                        // else gets "ok".
                        if (cJob == null) { bw.Write(Text.GetText("popup.checker.null", language)); }
                        else if (cJob.PopupType == PopupType.Done && !string.IsNullOrEmpty(cJob.ProjectName))
                        {
                            string pTag = cJob.ProjectName;
                            if (!string.IsNullOrEmpty(cJob.SubprojectName))
                            {
                                // The tag is the project name with the subproject appended after a
                                // slash, for example Research/Lab.
                                pTag = pTag + "/" + cJob.SubprojectName;
                            }
                            bw.Write(string.Format(Text.GetText("popup.checker.done", language), pTag));
                        }
                        else bw.Write("ok");

                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged. If the writer exists, the failure is also sent back as
                // "error:Error@DataManager: " plus the full exception text. Exceptions while
                // writing that reply are ignored.
                Logger.System().Error(e);
                try
                {
                    if (bw != null)
                    {
                        bw.Write("error:Error@DataManager: " + e.ToString());
                    }
                }
                catch (Exception) { }
            }

            // This runs after the try/catch, so every case, including those that leave the switch
            // early, ends by closing the response and sending what was written.
            context.Response.Close();
            if (requestStream != null)
            {
                requestStream.Close();
            }
        }

        /// <summary>
        /// Re-serializes the body on one line with a top-level "password" replaced by ***. Nested
        /// fields are left as they are. Input that cannot be parsed returns an empty string.
        /// </summary>
        private static string MaskSecrets(string data)
        {
            try
            {
                JObject json = JObject.Parse(data);
                if (json["password"] != null) json["password"] = "***";
                return json.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Thread entry point that expects an array holding the job and then the user. Direct and
        /// IppDirect queues are accounted here unless the queue uses raw or IPP printing, and are
        /// then released. Any other queue type goes to ReleaseEbxDirectJob. Exceptions are logged,
        /// because nothing waits on this thread.
        /// </summary>
        private void AccountAndReleaseJob(object o)
        {
            try
            {
                object[] closureObject = (object[])o;
                IJob answerJob = (IJob)closureObject[0];
                IUser answerUser = (IUser)closureObject[1];

                IQueue queue = DataBase.QueueFactory.FindByOID(answerJob.QueueId);
                if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
                {
                    if (!queue.DirectOrNull.RawPrint && !queue.DirectOrNull.IppPrint)
                    {
                        AccountDirectJob(answerJob, answerUser);
                    }

                    ReleaseDirectJob(answerJob, answerUser);
                }
                else
                {
                    ReleaseEbxDirectJob(answerJob, answerUser, queue);
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }
        private void ReleaseEbxDirectJob(IJob job, IUser user, IQueue queue)
        {
            // Nothing happens when the queue has no target device. Otherwise the job gets a print
            // object for that device, or its existing print object is pointed at the device,
            // before Printing releases it.
            if (queue.TargetDeviceID != null)
            {
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);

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
        private void AccountDirectJob(IJob job, IUser user)
        {
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
            // The accounting record is built from the job as stored, together with its queue, and
            // is then recorded through RecordPrintDirect.
            RecordData recordData = new Accounting(user).CreateDirectPrintDataFromDBJob(job, queue);
            new Accounting(user).RecordPrintDirect(recordData, true);
        }
        private void ReleaseDirectJob(IJob job, IUser user)
        {
            // The queue and its monitor must both exist. If either is missing, the problem is
            // logged against the job id and the release is abandoned.
            Logger.General().Info(job.JobId, "Releasing PopupDirect job.");

            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
            if (queue == null)
            {
                Logger.General().Error(job.JobId, "Can't find queue for id " + job.QueueId);
                return;
            }

            IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);

            if (monitor == null)
            {
                Logger.General().Error(job.JobId, "Can't find monitor for id " + queue.MonitorID);
                return;
            }

            if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
            {
                IJob jobToPrint = null;

                if (job.PrintOrNull == null)
                {
                    // Job has just been sent and does not need to be copied
                    jobToPrint = job;
                    // This print object is created from the queue, while ReleaseEbxDirectJob
                    // creates one from a device.
                    jobToPrint.CreatePrintObject(queue, user);
                }
                else if (job.PrintOrNull.Keep)
                {
                    // Job has been printed once, so we need to copy it and use the copy for releasing.
                    // Otherwise, the filename for the original job would be overwritten.
                    jobToPrint = DataBase.JobFactory.Duplicate(job);
                    // Once the duplicate exists, the original loses its print object, and only the
                    // copy carries the release file name.
                    job.RemovePrintObject();
                }
                else
                {
                    // Job has been printed once, but does not need to be duplicated
                    jobToPrint = job;
                }

                // IPP jobs are named with the .IPP extension and raw-print jobs with .SPL, so job
                // id J42 gives J42.IPP or J42.SPL. These go through the static raw or IPP release.
                // All other jobs are sent to the monitor's PrinterManager address, which prints
                // and accounts them.
                if (jobToPrint.IsIpp || queue.DirectOrNull.RawPrint)
                {
                    jobToPrint.PrintOrNull.FileName = jobToPrint.IsIpp ? jobToPrint.JobId + ".IPP" : jobToPrint.JobId + ".SPL";
                    Logger.General().Info(job.JobId, "Release IppJob at PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                    PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(jobToPrint);
                }
                else
                {
                    jobToPrint.PrintOrNull.FileName = jobToPrint.JobId + ".SPL";
                    var printerManagerInterface = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                    Logger.General().Info(job.JobId, "Sending CopyJobsToDirectQueue with to PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                    printerManagerInterface.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob>() { jobToPrint }, queue);
                }
            }
            else if (queue.Type == QueueType.EbxDirect && queue.TargetDeviceID != null)
            {
                // Same release as ReleaseEbxDirectJob, except that the job is expected to already
                // have a print object.
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                job.PrintOrNull.SetDevice(device);
                new Printing(device, user).ReleaseJobs(new List<IJob>() { job });
            }
        }


        
        /// <summary>
        /// Checks the job.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <param name="user">The user.</param>
        /// <returns>JObject.</returns>
        public static JObject CheckJob(IJob job, IUser user)
        {
            // Returns null when the job may print, and a Message popup object with the reason
            // otherwise. Jobs on Virtual and IppVirtual queues are never checked.
            JObject result = null;
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);

            if (queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual)
            {
                return result;
            }

            // The checks run in order: permission, then quota, then balance, each only when the
            // previous one passed. Each failure puts its own localized heading before the
            // checker's reason, separated by <br/><br/>.
            List<SecurityGroup> userGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
            string reason = string.Empty;
            if (DataBase.PermissionFactory.HasUserDirectPrintPermissions(user, queue, userGroups, job.Color, out reason))
            {
                if (new QuotaChecker().HasUserEnoughDirectPrintQuota(user, job.Pages, job.Copies, job.Color, job.Format, out reason))
                {
                    // A cost is calculated only for the two products named below. For any other
                    // product it stays 0 for the balance check.
                    int cost = 0;
                    if (App.Application.CSProduct == CSProduct.TALLEZO)
                    {
                        var pt = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                        cost = new PriceCalculator().GetPrintPriceTallezo(pt, job);
                    }
                    else if (App.Application.CSProduct == CSProduct.MOPS)
                    {
                        cost = new PriceCalculator().GetDirectPrintPrice(queue, job);
                    }
                    if (!new BalanceChecker().HasUserEnoughBalance(user, cost, out reason)) reason = Text.GetText("balance_checker.no_balance", App.Config.Language) + "<br/><br/>" + reason;
                }
                else
                {
                    reason = Text.GetText("quota_checker.no_quota", App.Config.Language) + "<br/><br/>" + reason;
                }
            }
            else
            {
                reason = Text.GetText("notification.reason.no_permissions", App.Config.Language) + "<br/><br/>" + reason;
            }

            // Failure is decided by whether reason ends up non-empty, not by the return values
            // alone. A checker that leaves text in reason even when it passes therefore also
            // produces a message.
            if (!string.IsNullOrEmpty(reason))
            {
                result = new JObject();
                result.Add("message", reason);
                result.Add("job_id", job.JobId);
                result.Add("doc_name", job.DocumentName);
                result.Add("pages", job.Pages);
                // Copies below 1 are reported as 1, so a job with 0 copies shows 1.
                result.Add("copies", job.Copies < 1 ? 1 : job.Copies);
                result.Add("popup_type", "Message");
                result.Add("teamprint_private", user.TeamprintPrivate);
            }
            return result;
        }
    }
}
