/*
 * Runs a TLS-wrapped TCP server that the workstation popup clients connect to, answering exactly
 * one JSON request per connection. Start launches Listen on its own thread, which opens the
 * listener and starts an asynchronous accept chain; each accepted client is handed to a new thread
 * running communicate, which completes the TLS handshake, reads one length-prefixed string,
 * dispatches on its "op" field and writes one string reply. The operations serve localized UI
 * texts, poll for pending notifications or jobs, page through projects and subprojects, and record
 * a user's answer to or cancellation of a job. For direct-print jobs, CheckJob evaluates
 * permission, quota and balance, and a confirmed answer starts AccountAndReleaseJob on a
 * background thread. The listener, certificate and instance are static and shared by every
 * connection thread.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using ToolBox = quaravan.ToolBox;

namespace quaravan.Core.Popup
{
    /// <summary>
    /// Singleton popup endpoint reached through GetInstance, with Start and Stop controlling the
    /// accept loop and FindProjects exposing project lookup for a user.
    /// </summary>
    internal class PopupServerTcp : IPopupServer
    {
        /// <summary>
        /// Assigned by Listen, read by ConnectionHandler to end and re-arm accepts, and stopped by
        /// Stop; it is never reset to null, so after Stop it still refers to the stopped listener.
        /// </summary>
        private static TcpListener listener;
        /// <summary>
        /// Loaded once per construction and reused for the handshake of every connection.
        /// </summary>
        private static X509Certificate2 serverCertificate;
        /// <summary>
        /// The single instance handed out by GetInstance.
        /// </summary>
        private static PopupServerTcp server;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static PopupServerTcp GetInstance()
        {
            if (server == null)
            {
                server = new PopupServerTcp();
            }
            return server;
        }

        /// <summary>
        /// Serializes ConnectionHandler callbacks so that only one accept completion at a time does
        /// the handoff and re-arming.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Loads the server certificate from stored resource data with its stored password; because
        /// the field is static, each construction replaces the shared certificate.
        /// </summary>
        private PopupServerTcp()
        {
            serverCertificate = new X509Certificate2(Properties.Storage.cert_new, Properties.Storage.CertPassword);
        }

        /// <summary>
        /// Returns at once; Listen runs on a new named thread. That thread ends as soon as the
        /// first BeginAcceptTcpClient is issued, and accepting then continues on callback threads.
        /// </summary>
        public void Start()
        {
            new Thread(Listen) { Name = SmallBusiness.GetNameForThread() }.Start();
        }

        /// <summary>
        /// Stopping the listener makes the pending accept callback fail with
        /// ObjectDisposedException, which ConnectionHandler treats as the end of the loop. Errors
        /// from Stop itself are ignored, and the log line is written whenever a listener exists.
        /// </summary>
        public void Stop()
        {
            if (listener != null)
            {
                try
                {
                    listener.Stop();
                }
                catch
                {
                }

                Logger.System().Info("STOP listening");
            }
        }

        /// <summary>
        /// Returns every project that is global or whose OID appears in the user's ProjectIds,
        /// sorted by name with culture-sensitive string.Compare; for example, projects "beta"
        /// (global) and "Alpha" (assigned) come back as Alpha, beta.
        /// </summary>
        public List<IProject> FindProjects(IUser user)
        {
            // Loads all projects and filters them in memory, so the cost grows with the total
            // number of projects times the size of the user's list.
            List<IProject> result =  DataBase.ProjectFactory.GetAll().FindAll(
                delegate (IProject pr)
                {
                    return pr.Global || CheckUserProjects(user.ProjectSettings.ProjectIds, pr.Oid);
                }
            );

            result.Sort(delegate (IProject x, IProject y)
            {
                return string.Compare(x.Name, y.Name);
            });

            return result;
        }

        /// <summary>
        /// Linear scan comparing with OID.Equals; an empty list always gives false.
        /// </summary>
        private static bool CheckUserProjects(List<OID> userProjects, OID arg)
        {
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
        /// Binds to every local interface on Config.PopUpPort and starts the first asynchronous
        /// accept; every later accept is issued from ConnectionHandler.
        /// </summary>
        public void Listen()
        {
            try
            {
                int port = Config.PopUpPort;
                listener = new TcpListener(System.Net.IPAddress.Any, port);
                listener.Start();

                Logger.System().Info("START listening on Port " + port.ToString());

                // The state argument is null because the callback reads the static listener
                // directly.
                listener.BeginAcceptTcpClient(new AsyncCallback(ConnectionHandler), null);
            }
            catch (Exception exc)
            {
                try
                {
                    // The exact type comparison means only a plain SocketException with error code
                    // 10048 gets the "already in use" message; every other failure is logged in
                    // full and raised as a start error event.
                    if (typeof(SocketException) == exc.GetType() && ((SocketException)exc).ErrorCode == 10048)
                    {
                        int port = Config.PopUpPort;
                        Logger.System().Error("Port " + port.ToString() + " is already in use");
                        EventLogger.Error("event.cardserver.start.failed", "Port " + port.ToString() + " is already in use");
                    }
                    else
                    {
                        Logger.System().Error(exc);
                        EventLogger.Error("event.popup.error_start", exc.ToString());
                    }
                }
                catch (Exception exc2)
                {
                    Logger.System().Error(exc2);
                }
            }
        }

        // Asynchronous callback for accepting connections
        private void ConnectionHandler(IAsyncResult asyncResult)
        {
            // The lock covers only taking the client and re-arming the accept; the conversation
            // with the client runs on its own thread outside the lock.
            lock (_lock)
            {
                try
                {
                    // Guard for a callback arriving when no listener has been created; in that
                    // case nothing is re-armed and accepting stops.
                    if (listener == null)
                    {
                        if (Config.PopupExtraLogging)
                        {
                            Logger.System().Info("PopupExtraLogging. listener == null");
                        }
                        return;
                    }

                    // get the connection
                    TcpClient client = listener.EndAcceptTcpClient(asyncResult);
                    // With extra logging on, the remote IP of each accepted client is logged;
                    // failing to read the endpoint is logged and never stops the accept.
                    if (Config.PopupExtraLogging)
                    {
                        try
                        {
                            string ipAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                            Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress);
                        }
                        catch (Exception x)
                        {
                            Logger.System().Info("PopupExtraLogging. Can't get ipAddress. " + x);
                        }
                    }

                    // do the communication process
                    new Thread(() =>
                    {
                        // Any exception escaping communicate is logged here so that it does not
                        // terminate the process through an unhandled thread exception.
                        try
                        {
                            communicate(client);
                        }
                        catch (Exception exp)
                        {
                            Logger.System().Error(exp);
                        }
                    })
                    { Name = SmallBusiness.GetNameForThread() }.Start();
                    // Re-arms the accept right after the handoff so that the next client can
                    // connect while this one is being served; each callback issues exactly one new
                    // accept, which keeps a single pending accept at a time.
                    listener.BeginAcceptTcpClient(new AsyncCallback(ConnectionHandler), null);
                }
                catch (ObjectDisposedException exp)
                {
                    // Raised by EndAcceptTcpClient once Stop has closed the listener; no new
                    // accept is issued, which ends the loop.
                    if (Config.PopupExtraLogging)
                    {
                        Logger.System().Info("PopupExtraLogging. ObjectDisposedException: " + exp);
                    }
                    // ok Listener closed
                }
                catch (Exception ignored)
                {
                    // Any other accept failure is logged and a new accept is attempted, so that
                    // one bad connection does not end listening; if re-arming also fails, the loop
                    // ends after logging.
                    Logger.System().Info("ConnectionHandler Exception: " + ignored);
                    try
                    {
                        listener.BeginAcceptTcpClient(new AsyncCallback(ConnectionHandler), null);
                    }
                    catch (Exception exp)
                    {
                        Logger.System().Info("ConnectionHandler Exception: " + exp);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one connection: TLS handshake as server, read one request string, write one
        /// reply string, close. A request with an unknown "op" matches no case and gets no reply
        /// before the stream is closed.
        /// </summary>
        private void communicate(TcpClient client)
        {
            BinaryReader br = null;
            BinaryWriter bw = null;
            string message;
            SslStream sslStream = null;
            string ipAddress = null;
            try
            {
                // leaveInnerStreamOpen is false, so closing sslStream at the end also closes the
                // client's network stream.
                sslStream = new SslStream(client.GetStream(), false);
                
                try
                {
                    // The remote IP is used for logging and, when enabled, for finding jobs by IP
                    // address; if it cannot be read, it stays null.
                    ipAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                }
                catch
                {
                }

                // Close on error, so protocol error => exception in AuthenticateAsServer
                try
                {
                    // Server-only authentication with no client certificate, accepting TLS 1.0
                    // through 1.3, and checking certificate revocation.
                    sslStream.AuthenticateAsServer(serverCertificate, clientCertificateRequired: false, enabledSslProtocols: SslProtocols.Tls13 | SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, checkCertificateRevocation: true);
                }
                catch (IOException ioexp)
                {
                    // In AzureMode, a peer that closes the transport during the handshake is
                    // closed quietly without logging an error. The match is on the exact English
                    // exception message, and any other IOException is rethrown to the handler
                    // below.
                    if (Config.AzureMode && ioexp.Message.Equals("Authentication failed because the remote party has closed the transport stream."))
                    {
                        // ok do nothing
                        try
                        {
                            sslStream.Close();
                        }
                        catch
                        {
                            // ignore
                        }
                        try
                        {
                            client.Close();
                        }
                        catch
                        {
                            // ignore
                        }
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }                   
                
                // BinaryReader.ReadString and BinaryWriter.Write(string) use a 7-bit-encoded
                // length prefix and UTF-8 by default, so the client must frame its request and
                // read the reply the same way.
                br = new BinaryReader(sslStream);
                bw = new BinaryWriter(sslStream);
            }
            catch (Exception exp)
            {
                // Setup and handshake failures are logged here instead of being returned to the
                // client.
                Logger.System().Error(exp);
                if (Config.PopupExtraLogging)
                {
                    Logger.System().Info("PopupExtraLogging. ssl Exception: " + exp);
                }
            }

            try
            {
                // Exactly one request string is read per connection, and no further requests are
                // read.
                message = br.ReadString();
                if (Config.PopupExtraLogging)
                {
                    // Before logging, the value of any "password" JSON property is masked. For
                    // example, {"password": "ab\"c"} is logged as {"password": "***"}; the pattern
                    // also steps over escaped quotes inside the value.
                    Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " clientsays=" + Regex.Replace(message, "(\"password\"\\s*:\\s*)\"(?:[^\"\\\\]|\\\\.)*\"", "$1\"***\""));
                }
                JObject clientJSON = JObject.Parse(message);
                // A missing "op" gives null, which matches no case.
                string op = (string)clientJSON["op"];                    
                switch (op)
                {
                    case "text_request":
                        {
                            // The language code is turned into Lang through its explicit string
                            // conversion for each lookup.
                            string lang = (string)clientJSON["lang"];

                            // Builds a flat object that maps each text key to its localized
                            // string, using the resource key itself as the JSON property name.
                            // JObject.Add throws on a duplicate property name, so adding a key
                            // twice would turn the whole reply into an error.
                            JObject jsonText = new JObject();

                            // The keys from here through the end of this block form the complete
                            // set of texts the client receives in one reply.
                            jsonText.Add("popup.gui.popup.controls.btn_submit", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.btn_submit", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.btn_cancel", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.btn_cancel", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.btn_sendUserData", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.btn_sendUserData", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.chk_blackWhite", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.chk_blackWhite", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.chk_saveJobs", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.chk_saveJobs", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.chk_saveTime", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.chk_saveTime", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.chk_saveUserData", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.chk_saveUserData", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_copies", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_copies", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_costs", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_costs", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_docName", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_docName", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_duplexMode", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_duplexMode", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_pages", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_pages", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_password", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_password", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_projectDescription", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_projectDescription", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_projectName", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_projectName", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_saveJobs", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_saveJobs", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_saveTime", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_saveTime", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_subProjectDescription", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_subProjectDescription", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_subProjectName", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_subProjectName", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.lbl_user", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.lbl_user", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.rd_duplexBook", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.rd_duplexBook", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.rd_duplexCalendar", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.rd_duplexCalendar", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.rd_simplex", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.rd_simplex", (Lang)lang));
                            jsonText.Add("popup.gui.popup.search", quaravan.Core.Misc.Text.GetText("popup.gui.popup.search", (Lang)lang));
                            jsonText.Add("popup.gui.popup.lst.favorite", quaravan.Core.Misc.Text.GetText("popup.gui.popup.lst.favorite", (Lang)lang));
                            jsonText.Add("popup.gui.popup.lst.name", quaravan.Core.Misc.Text.GetText("popup.gui.popup.lst.name", (Lang)lang));
                            jsonText.Add("popup.gui.popup.lst.description", quaravan.Core.Misc.Text.GetText("popup.gui.popup.lst.description", (Lang)lang));
                            jsonText.Add("popup.gui.popup.error_username", quaravan.Core.Misc.Text.GetText("popup.gui.popup.error_username", (Lang)lang));
                            jsonText.Add("popup.gui.popup.error_choose_project", quaravan.Core.Misc.Text.GetText("popup.gui.popup.error_choose_project", (Lang)lang));
                            jsonText.Add("popup.gui.popup.cancel_print", quaravan.Core.Misc.Text.GetText("popup.gui.popup.cancel_print", (Lang)lang));
                            jsonText.Add("popup.gui.popup.cancel_print_button", quaravan.Core.Misc.Text.GetText("popup.gui.popup.cancel_print_button", (Lang)lang));
                            jsonText.Add("popup.gui.popup.error_send", quaravan.Core.Misc.Text.GetText("popup.gui.popup.error_send", (Lang)lang));
                            jsonText.Add("popup.gui.popup.error_send_caption", quaravan.Core.Misc.Text.GetText("popup.gui.popup.error_send_caption", (Lang)lang));
                            jsonText.Add("popup.gui.popup.error_user_data", quaravan.Core.Misc.Text.GetText("popup.gui.popup.error_user_data", (Lang)lang));


                            // Status texts for the info window of the client.
                            jsonText.Add("popup.gui.info.lbl_status", quaravan.Core.Misc.Text.GetText("popup.gui.info.lbl_status", (Lang)lang));
                            jsonText.Add("popup.status.noconnection", quaravan.Core.Misc.Text.GetText("popup.status.noconnection", (Lang)lang));
                            jsonText.Add("popup.status.connection", quaravan.Core.Misc.Text.GetText("popup.status.connection", (Lang)lang));

                            // Texts for the context menu of the notification area icon and for its
                            // balloon.
                            jsonText.Add("popup.notify.context.info", quaravan.Core.Misc.Text.GetText("popup.notify.context.info", (Lang)lang));
                            jsonText.Add("popup.notify.context.exit", quaravan.Core.Misc.Text.GetText("popup.notify.context.exit", (Lang)lang));
                            jsonText.Add("popup.notify.context.savejobs", quaravan.Core.Misc.Text.GetText("popup.notify.context.savejobs", (Lang)lang));
                            jsonText.Add("popup.notify.context.savetime", quaravan.Core.Misc.Text.GetText("popup.notify.context.savetime", (Lang)lang));
                            jsonText.Add("popup.notify.context.saveuserdata", quaravan.Core.Misc.Text.GetText("popup.notify.context.saveuserdata", (Lang)lang));
                            jsonText.Add("popup.notify.balloon.title", quaravan.Core.Misc.Text.GetText("popup.notify.balloon.title", (Lang)lang));
                            jsonText.Add("popup.notify.balloon.start", quaravan.Core.Misc.Text.GetText("popup.notify.balloon.start", (Lang)lang));


                            // General popup text, followed by the team print, job cancel and OK
                            // control texts.
                            jsonText.Add("popup.text", quaravan.Core.Misc.Text.GetText("popup.text", (Lang)lang));

                            jsonText.Add("popup.gui.popup.controls.chk_teamprint", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.chk_teamprint", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.btn_cancel_job", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.btn_cancel_job", (Lang)lang));
                            jsonText.Add("popup.gui.popup.controls.btn_ok", quaravan.Core.Misc.Text.GetText("popup.gui.popup.controls.btn_ok", (Lang)lang));

                            // sends the JSON code (formatting...)
                            bw.Write(jsonText.ToString());
                            break;
                        }
                    case "status_request":
                        {
                            // When the popup feature is switched off, every status poll gets
                            // "no_new_data", and neither notifications nor jobs are looked up.
                            if (!Config.PopupActivated)
                            {
                                bw.Write("no_new_data");
                                break;
                            }

                            // The machine name gets two leading backslashes, so "PC01" becomes
                            // \\PC01 before it is compared with the client names stored for
                            // notifications and jobs.
                            string _machineName = "\\\\" + (string)clientJSON["machine_name"];
                            // The identity is dereferenced by the Contains check below, so a
                            // request without "windows_identy" throws and gets an error reply. The
                            // backslash form keeps only the text after the last backslash, for
                            // example DOM\a.b becomes a.b, while the name@domain form is passed on
                            // unchanged to the name, alias or UPN lookup.
                            string _wi = (string)clientJSON["windows_identy"];

                            // Windows Identity kommt als benutzername@domain oder domain\benutzername
                            if (_wi.Contains("\\"))
                            {
                                // _wi = DOMAIN\\user.name     domain Teil am Anfang wird beim Suchen nicht berücksichtigt
                                _wi = _wi.Substring(_wi.LastIndexOf("\\") + 1);
                            }

                            if (Config.PopupExtraLogging)
                            {
                                Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " windowsIdentity=" + _wi + " machineName=" + _machineName);
                            }

                            // Notifications take priority over jobs: when one is found, it alone
                            // is sent in this poll and no job is looked up.
                            INotification notification = null;
                            if (Config.UsePopupNotification)
                            {
                                // Notifications are looked up either by the user resolved from the
                                // Windows identity or by the client machine name, depending on the
                                // configuration; an unknown user gives no notification.
                                if (Config.PopupFindPrintJobsByUsernameNew)
                                {
                                    IUser wiUser = DataBase.UserFactory.FindByNameOrAliasOrUpn(_wi, true);
                                    if (wiUser != null)
                                    {
                                        notification = DataBase.NotificationFactory.FindByUser(wiUser);
                                    }
                                }
                                else
                                {
                                    notification = DataBase.NotificationFactory.FindByClient(_machineName);
                                }
                            }

                            if (notification != null)
                            {
                                JObject jo = new JObject();
                                JObject notificationJO = new JObject();
                                // Only the &apos; and &quot; entities are turned back into their
                                // characters; other entities are passed through as stored.
                                notificationJO.Add("message_head", notification.MessageHead.Replace("&apos;", "'").Replace("&quot;", "\"" ));
                                notificationJO.Add("message", notification.Message.Replace("&apos;", "'").Replace("&quot;", "\"") );
                                notificationJO.Add("ok_button", notification.OkButton);
                                jo.Add("notification", notificationJO);

                                // sends the JSON code (formatting...)
                                bw.Write(jo.ToString());
                                if (Config.PopupExtraLogging)
                                {
                                    Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " notification=" + jo.ToString());
                                }
                                // The notification is deleted only after its reply was written, so
                                // each one is shown once; if the write throws, it stays stored for
                                // the next poll.
                                DataBase.NotificationFactory.Delete(new List<OID>
                                {
                                    notification.Oid
                                });
                            }
                            else
                            {
                                // The job search is limited by the user, when username lookup is
                                // enabled, and by machine name and IP address, when client lookup
                                // is enabled; a criterion that is not enabled is passed as null.
                                IJob job = null;
                                IUser popupUser = null;
                                string popupClient = null; 
                                string popupIpAddress = null;
                                if (Config.PopupFindPrintJobsByUsernameNew)
                                {
                                    popupUser = DataBase.UserFactory.FindByNameOrAliasOrUpn(_wi, true);
                                }
                                if (Config.PopupFindPrintJobsByClientOrIpAddress)
                                {
                                    popupClient  = _machineName;
                                    popupIpAddress = ipAddress;
                                }

                                if (Config.PopupExtraLogging)
                                {
                                    Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " popupUser="+ (popupUser == null ? "" : popupUser.Name) + " popupClient="+ popupClient + " popupIpAddress="+ popupIpAddress);
                                }
                                job = DataBase.JobFactory.FindOneForPopup(popupUser, popupClient, popupIpAddress);
                                if (Config.PopupExtraLogging)
                                {
                                    Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " job=" + (job == null ? "null" : job.JobId));
                                }

                                // A hidden job is answered like no job at all.
                                if (job != null && !job.Hidden)
                                {
                                    // try to autoconfigure
                                    IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                                    if (user != null)
                                    {
                                        JObject jo = new JObject();
                                        // For Project or Confirmation popups on direct jobs, a
                                        // failed CheckJob replaces the usual prompt with its
                                        // Message object; the break leaves the switch case, so the
                                        // job prompt below is not sent.
                                        if (job.PopupType == PopupType.Project || job.PopupType == PopupType.Confirmation)
                                        {
                                            if (job.PopupDirect)
                                            {
                                                jo = CheckJob(job, user);
                                                if (jo != null)
                                                {
                                                    if (Config.PopupExtraLogging)
                                                    {
                                                        Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " checkObject=" + jo.ToString());
                                                    }
                                                    bw.Write(jo.ToString());

                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // Normal prompt for the job. popup_type and duplex_mode are
                                    // sent as the enum member names through string concatenation,
                                    // for example "Project".
                                    JObject jobject = new JObject();
                                    jobject.Add("popup_type", "" + job.PopupType);

                                    jobject.Add("job_id", job.JobId);
                                    jobject.Add("doc_name", job.DocumentName);
                                    jobject.Add("pages", job.Pages);
                                    jobject.Add("copies", job.Copies);
                                    jobject.Add("color", job.Color);
                                    jobject.Add("duplex_mode", "" + job.DuplexMode);

                                    // The user's team print preference preselects the option in
                                    // the prompt; false is sent when the owner could not be found.
                                    if (user!=null)
                                    {
                                        jobject.Add("teamprint_private", user.TeamprintPrivate);
                                    }
                                    else
                                    {
                                        jobject.Add("teamprint_private", false);
                                    }

                                    if (Config.PopupExtraLogging)
                                    {
                                        Logger.System().Info("PopupExtraLogging. ipAddress=" + ipAddress + " jobObject=" + jobject.ToString());
                                    }

                                    // sends the JSON code (formatting...)
                                    bw.Write(jobject.ToString());
                                }
                                else
                                {
                                    // Nothing to show for this client in this poll.
                                    bw.Write("no_new_data");
                                }
                            }
                            break;
                        }

                    // Returns one page of the projects the acting user may choose, together with
                    // the user's favorites. When credentials are given and accepted, it may also
                    // reassign the job to that user.
                    case "project_query":
                        {
                            string _jobid = (string)clientJSON["job_id"];
                            string _searchproject = (string)clientJSON["search_project"];
                            string _searchprojectdesc = (string)clientJSON["search_project_desc"];
                            string username = string.Empty;
                            string password = string.Empty;
                            // A missing key yields null, which the IsNullOrEmpty checks below
                            // treat as no username. A token that cannot be cast to string throws,
                            // and that exception is swallowed here, leaving the empty string.
                            try
                            {
                                username = (string)clientJSON["username"];
                            }
                            catch
                            {

                            }

                            try
                            {
                                // Same handling as the username: absent means null, and an
                                // unconvertible token keeps the empty string.
                                password = (string)clientJSON["password"];
                            }
                            catch
                            {

                            }
                            
                            // page_project is required; a missing or non-numeric value throws, and
                            // the outer catch then sends an error reply.
                            int page_project = (int)clientJSON["page_project"];

                            // The page size is fixed at 50, and the offset is the page number
                            // times 50, so page 2 skips the first 100 matches.
                            int resultSize = 50;
                            IJob job = DataBase.JobFactory.FindByJobId(_jobid);

                            IUser user = null;
                            // Name and password authenticate fully; a name alone is resolved by
                            // name only; with neither, the job owner is used further down.
                            // Authentication failures end the request with an "error:" reply.
                            if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                        {
                            try
                            {
                                user = new Authentication().AuthenticateByNameAndPass(username, password, true);
                            }
                            catch(Exception exc)
                            {
                                // The reply starts with "error:", followed by the localized text
                                // in the server language and the exception message in parentheses.
                                bw.Write("error:" + quaravan.Core.Misc.Text.GetText("popup.error.wrong_password", Config.Language) + " ("+exc.Message+")");
                                break;
                            }
                        }
                        else if (!string.IsNullOrEmpty(username))
                        {
                            try
                            {
                                user = new Authentication().AuthenticateByName(username, true);
                            }
                            catch(Exception exc)
                            {
                                bw.Write("error:" + quaravan.Core.Misc.Text.GetText("popup.error.unknown_user", Config.Language) + " ("+exc.Message+")");
                                break;
                            }
                        }

                        // CheckJob returns null when the user may print the job; only then is the
                        // job moved to that user, otherwise the Message object is returned and the
                        // job keeps its owner.
                        if (user != null)
                        {
                            JObject result = CheckJob(job, user);
                            if (result != null)
                            {
                                bw.Write(result.ToString());
                                break;
                            }
                            else
                            {
                                job.ChangeUser(user);
                            }
                        }

                            // Without authenticated credentials, the projects are those of the
                            // job's owner, looked up by the user name stored on the job.
                            if (user == null)
                            {
                                user = DataBase.UserFactory.FindByNameOrAliasOrUpn(job.UserName, true);
                            }

                            // A project name search takes precedence over a description search;
                            // when neither is given, name mode is used with an empty search text.
                            // The page number applies in all three cases.
                            string searchText = "";
                            ProjectSearchMode searchMode = ProjectSearchMode.None;
                            int currentPageProject = 0;

                            if (!String.IsNullOrEmpty(_searchproject))
                        {
                            searchText = _searchproject;
                            searchMode = ProjectSearchMode.Project;
                            currentPageProject = page_project;
                        }
                            else if (!String.IsNullOrEmpty(_searchprojectdesc))
                        {
                            searchText = _searchprojectdesc;
                            searchMode = ProjectSearchMode.ProjectDesc;
                            currentPageProject = page_project;
                        }
                            else
                        {
                            searchText = _searchproject;
                            searchMode = ProjectSearchMode.Project;
                            currentPageProject = page_project;
                        }

                            long count = 0;
                            // Loads the page starting at page times 50. The boolean is true only
                            // in description mode, since both operands of the OR are the same
                            // test. count receives the total number of matches, not the size of
                            // this page.
                            List<IProject> projects = DataBase.ProjectFactory.GetUserAndGlobal(user.ProjectSettings.FavoriteProjectIds, user.ProjectSettings.ProjectIds, searchText, currentPageProject * resultSize, resultSize, (searchMode == ProjectSearchMode.ProjectDesc) || (searchMode == ProjectSearchMode.ProjectDesc), ref count);

                            // bei "störender" (standart) Suche noch PL ins Popup
                            List<IProject> favoriteprojs = new List<IProject>();
                            // Every mode assigned above satisfies this test, so favorites are
                            // always loaded. Each favorite OID is looked up directly, without the
                            // search filter, and OIDs that no longer resolve are skipped.
                            if (searchMode == ProjectSearchMode.None || searchMode == ProjectSearchMode.Project || searchMode == ProjectSearchMode.ProjectDesc)
                        {
                            // spezielle Abfrage, ohne WHERE-Filter
                            foreach (OID favoriteprojectid in user.ProjectSettings.FavoriteProjectIds)
                            {
                                IProject favoriteproject = DataBase.ProjectFactory.FindByOID(favoriteprojectid);
                                if (favoriteproject != null)
                                    favoriteprojs.Add(favoriteproject);
                            }
                        }

                            // The reply shape is {"projects":[{id,name,description}],
                            // "favorites":[...] only when any exist, "project_count",
                            // "project_per_page"}.
                            JObject results = new JObject();
                            JArray jarray = new JArray();
                            foreach (IProject project in projects)
                        {
                            JObject jobject = new JObject();
                            jobject.Add("id", project.Oid.ToString());
                            jobject.Add("name", project.Name);
                            jobject.Add("description", project.Description);

                            jarray.Add(jobject);
                        }
                            results.Add("projects", jarray);

                            if (favoriteprojs.Count > 0)
                        {
                            JArray jarray2 = new JArray();
                            foreach (IProject favoriteproject in favoriteprojs)
                            {
                                JObject jobject = new JObject();
                                jobject.Add("id", favoriteproject.Oid.ToString());
                                jobject.Add("name", favoriteproject.Name);
                                jobject.Add("description", favoriteproject.Description);

                                jarray2.Add(jobject);
                            }
                            results.Add("favorites", jarray2);

                            // Favorites are added to the total, so 120 matches plus 3 favorites
                            // give project_count 123 with project_per_page 50.
                            count += favoriteprojs.Count;
                        }

                            results.Add("project_count", count);
                            results.Add("project_per_page", resultSize);

                            bw.Write(results.ToString());

                            break;
                        }

                    // Lists the subprojects of one project, filtered in memory by case-insensitive
                    // prefix on name or description.
                    case "subproject_query":
                        {
                            string _projectid = (string)clientJSON["project_id"];
                            string _searchsubproject = (string)clientJSON["search_subproject"];
                            string _searchsubprojectdesc = (string)clientJSON["search_subproject_desc"];

                            // The id is parsed with DataBase.Oid.Parse; a project that is not
                            // found yields an empty list and has_subprojects "false".
                            IProject project = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(_projectid));
                            JArray jarray = new JArray();
                            // has_subprojects is sent as the string "true" or "false", not as a
                            // JSON boolean. It is "true" whenever the project has any subprojects,
                            // even if the filter below matches none of them.
                            string subprojects = "false";
                            if (project != null)
                            {
                                if (project.Subprojects != null)
                                {
                                    if (project.Subprojects.Count > 0)
                                    {
                                        subprojects = "true";
                                    }

                                    foreach (ISubproject subproject in project.Subprojects)
                                    {
                                        // Filtern nach Name
                                        bool check = false;
                                        // The name filter is tried first; when it is set but does
                                        // not match, the description filter is still tried. For
                                        // example, a name search "ab" with no description search
                                        // returns only subprojects whose name starts with "ab",
                                        // whatever their case, and with no filters every
                                        // subproject is returned.
                                        if (!String.IsNullOrEmpty(_searchsubproject) && subproject.Name.ToLower().StartsWith(_searchsubproject.ToLower()))
                                        {
                                            check = true;
                                        }
                                        else
                                            if (!String.IsNullOrEmpty(_searchsubprojectdesc) && subproject.Description.ToLower().StartsWith(_searchsubprojectdesc.ToLower()))
                                        {
                                            check = true;
                                        }
                                        else
                                            if (String.IsNullOrEmpty(_searchsubproject) && String.IsNullOrEmpty(_searchsubprojectdesc))
                                        {
                                            check = true;
                                        }

                                        if (check)
                                        {
                                            JObject jobject = new JObject();
                                            jobject.Add("name", subproject.Name);
                                            jobject.Add("description", subproject.Description);

                                            jarray.Add(jobject);

                                        }
                                    }
                                }
                            }

                            JObject result = new JObject();
                            result.Add("subprojects", jarray);

                            result.Add("has_subprojects", subprojects);

                            bw.Write(result.ToString());

                            break;
                        }
                    // Records the user's answer for a job: an optional change of user, the chosen
                    // project and subproject, favorites and the team print flag. Direct jobs are
                    // then released in the background, and the reply is "ok" or a Message object.
                    case "job_answer":
                        {
                            string username = (string)clientJSON["username"];
                            string password = (string)clientJSON["password"];
                            string jobid = (string)clientJSON["job_id"];
                            string project = (string)clientJSON["project_id"];
                            string subproject = (string)clientJSON["subproject"];
                            // chk_teamprint_private is optional; when absent it counts as false.
                            JToken chkteamprintprivate = clientJSON["chk_teamprint_private"];

                            bool teamprintprivate = chkteamprintprivate != null ? (bool)chkteamprintprivate : false;

                            // The job is used without a null check below, so an unknown job_id
                            // ends in the outer catch with an error reply.
                            IJob job = DataBase.JobFactory.FindByJobId(jobid);

                            IUser user = null;
                            // Same credential handling as in project_query: full authentication,
                            // name only, or neither.
                            if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
                            {
                                try
                                {
                                    user = new Authentication().AuthenticateByNameAndPass(username, password, true);
                                }
                                catch (Exception exc)
                                {
                                    bw.Write("error:" + quaravan.Core.Misc.Text.GetText("popup.error.wrong_password", Config.Language) + " (" + exc.Message + ")");
                                    break;
                                }
                            }
                            else if (!string.IsNullOrEmpty(username))
                            {
                                try
                                {
                                    user = new Authentication().AuthenticateByName(username, true);
                                }
                                catch (Exception exc)
                                {
                                    bw.Write("error:" + quaravan.Core.Misc.Text.GetText("popup.error.unknown_user", Config.Language) + " (" + exc.Message + ")");
                                    break;
                                }
                            }

                            // An authenticated user who passes CheckJob takes over the job; one
                            // who fails gets the Message object, and nothing is recorded.
                            if (user != null)
                            {
                                JObject result = CheckJob(job, user);
                                if (result != null)
                                {
                                    bw.Write(result.ToString());
                                    break;
                                }
                                else
                                {
                                    job.ChangeUser(user);
                                }
                            }

                            // Check permissions if direct
                            if (job.PopupDirect)
                            {
                                // For direct jobs the checks run again, using the job owner when
                                // no user was given; when a user was given and already passed
                                // above, the same user is checked a second time.
                                JObject jobject = new JObject();
                                if (user == null)
                                {
                                    user = DataBase.UserFactory.FindByOID(job.UserOid);
                                }

                                jobject = CheckJob(job, user);

                                if (jobject != null)
                                {
                                    bw.Write(jobject.ToString());
                                    break;
                                }
                            }

                            

                            // The project id is resolved to its name, which is stored on the job;
                            // the subproject name is stored only together with a non-empty project
                            // name.
                            if (!string.IsNullOrEmpty(project))
                            {
                                IProject pr = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(project));
                                string projectname = pr.Name;

                                if (!string.IsNullOrEmpty(projectname))
                                {
                                    job.ProjectName = projectname;

                                    if (!string.IsNullOrEmpty(subproject))
                                    {
                                        job.SubprojectName = subproject;
                                    }
                                }
                            }

                            // The submitted list of favorite OIDs replaces the favorites of the
                            // job's current user, which after ChangeUser is the authenticated
                            // user.
                            if ((object)clientJSON["favorites"] != null)
                            {
                                JArray fav = (JArray)clientJSON["favorites"];

                                List<IProject> projects = new List<IProject>();
                                foreach (JToken p in fav)
                                {
                                    string s = (string)p;
                                    IProject p2 = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(s));
                                    projects.Add(p2);
                                }

                                DataBase.UserFactory.FindByOID(job.UserOid).ProjectSettings.SetFavoriteProjects(projects);
                            }
                            // Marking the job Done is what makes job_check report the chosen
                            // project from then on.
                            job.PopupType = PopupType.Done;
                            job.TeamprintPrivate = teamprintprivate;
                            

                            // Releasing runs on its own thread and receives the job and the user
                            // as an object array. The "ok" reply is written without waiting for
                            // it, so release failures are only logged.
                            if (job.PopupDirect)
                            {
                                Thread t = new Thread(AccountAndReleaseJob) { Name = SmallBusiness.GetNameForThread() };
                                t.Start(new object[] { job, user });
                            }

                            bw.Write("ok");
                            break;
                        }
                    // Deletes the job with reason DeletedByUser when it exists, then applies any
                    // submitted favorites and always replies "ok".
                    case "job_cancel":
                        {
                            string jobid = (string)clientJSON["job_id"];

                            // Job löschen
                            IJob job = DataBase.JobFactory.FindByJobId(jobid);
                            if (job != null)
                            {
                                JobRemover jobRemover = new JobRemover();
                                jobRemover.DeleteJobsNoSourceLog(new List<IJob>()
                                {
                                    job
                                }, EcoReason.DeletedByUser);
                            }
                            // The favorites update reads job.UserOid, so it relies on the job
                            // found above.
                            if ((object)clientJSON["favorites"] != null)
                            {
                                JArray fav = (JArray)clientJSON["favorites"];

                                List<IProject> projects = new List<IProject>();
                                foreach (JToken p in fav)
                                {
                                    string s = (string)p;
                                    IProject p2 = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(s));
                                    projects.Add(p2);
                                }

                                DataBase.UserFactory.FindByOID(job.UserOid).ProjectSettings.SetFavoriteProjects(projects);
                            }


                            bw.Write("ok");
                            break;
                        }
                    // Tells the client whether the job has been answered. For a Done job with a
                    // project, the localized "done" text gets the project inserted as "P1" or
                    // "P1/S2" when a subproject is set; any other existing job gives "ok", and an
                    // unknown job gives the localized "null" text.
                    case "job_check":
                        {
                            string jobid = (string)clientJSON["job_id"];
                            string language = (string)clientJSON["language"];

                            IJob job = DataBase.JobFactory.FindByJobId(jobid);
                            if (job != null)
                            {
                                if (job.PopupType == PopupType.Done && !String.IsNullOrEmpty(job.ProjectName))
                                {
                                    string project = job.ProjectName;
                                    if (!String.IsNullOrEmpty(job.SubprojectName))
                                    {
                                        project = project + "/" + job.SubprojectName;
                                    }

                                    bw.Write(string.Format(quaravan.Core.Misc.Text.GetText("popup.checker.done", (Lang)language), project));
                                }
                                else
                                {
                                    bw.Write("ok");
                                }
                            }
                            else
                            {
                                bw.Write(quaravan.Core.Misc.Text.GetText("popup.checker.null", (Lang)language));
                            }
                            break;
                        }
                }
            }
            catch (Exception exp)
            {
                // Any failure in a request is logged and, when a writer exists, answered with
                // "error:Error@DataManager: " followed by the full exception text; a failing write
                // of that reply is ignored.
                Logger.System().Error(exp);

                try
                {
                    if (bw != null)
                    {
                        bw.Write("error:Error@DataManager: " + exp.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }

            // Close streams
            if (sslStream != null)
                sslStream.Close();
        }
        
        /// <summary>
        /// Thread entry started from job_answer. The argument is the object array {job, user}, and
        /// any exception is logged so that it cannot escape the thread.
        /// </summary>
        private void AccountAndReleaseJob(object o)
        {
            try
            {
                // We only get an object array
                object[] args = (object[])o;
                IJob job = (IJob)args[0];
                IUser user = (IUser)args[1];

                // Account if direct
                IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                // Direct and IppDirect queues are accounted here, unless they print raw or IPP,
                // and then released through ReleaseDirectJob; every other queue type goes through
                // the device release.
                if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
                {
                    // hier kein Acounting wenn raw oder ipp printing ist denn dann loggt der printermanager ein wenn der direct port noch nicht ausgelastet ist       
                    if (!queue.DirectOrNull.RawPrint && !queue.DirectOrNull.IppPrint)
                    {
                        AccountDirectJob(job, user);
                    }
                    ReleaseDirectJob(job, user);
                }
                else  // EBX release
                {
                    ReleaseEbxDirectJob(job, user, queue);
                }
            }
            catch (Exception exp)
            {
                Logger.System().Error(exp);
            }
        }

        /// <summary>
        /// Releases the job to the queue's target device through Printing; when the queue has no
        /// target device, nothing happens. A job without a print object gets one created for that
        /// device and user, and an existing one is pointed at the device.
        /// </summary>
        private void ReleaseEbxDirectJob(IJob job, IUser user, IQueue queue)
        {
            if (queue.TargetDeviceID != null)
            {
                // Release the job
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                if (job.PrintOrNull == null)
                {
                    job.CreatePrintObject(device, user);
                }
                else
                {
                    job.PrintOrNull.SetDevice(device);
                }
                new Printing(device, user).ReleaseJobs(new List<IJob> { job });
            }
        }

        /// <summary>
        /// Builds the accounting record from the stored job and its queue, then books it as a
        /// direct print for the user through a second Accounting instance.
        /// </summary>
        private void AccountDirectJob(IJob job, IUser user)
        {
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
            RecordData recordData = new Accounting(user).CreateDirectPrintDataFromDBJob(job, queue);
            new Accounting(user).RecordPrintDirect(recordData, true);
        }

        /// <summary>
        /// Hands a direct job to the printer manager of the queue's monitor. A missing queue or
        /// monitor is logged against the job id and the release is abandoned.
        /// </summary>
        private void ReleaseDirectJob(IJob job, IUser user)
        {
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
                IJob jobRelease = null;
                // Without a print object, the job itself is released after one is created for the
                // queue. With a print object marked Keep, a duplicate is released and the print
                // object is removed from the original; otherwise the original job is released.
                if (job.PrintOrNull == null)
                {
                    jobRelease = job;
                    jobRelease.CreatePrintObject(queue, user);
                }
                else
                {
                    if (job.PrintOrNull.Keep)
                    {
                        jobRelease = DataBase.JobFactory.Duplicate(job);
                        // del some stuff
                        job.RemovePrintObject();
                    }
                    else
                    {
                        jobRelease = job;
                    }
                }

                // IPP Jobs and raw print
                if (jobRelease.IsIpp || queue.DirectOrNull.RawPrint)
                {
                    // The spool file name follows the job type, so job "J42" becomes "J42.IPP" for
                    // IPP and "J42.SPL" for raw printing; these jobs go through the static raw or
                    // IPP release path and skip the per-monitor connector.
                    jobRelease.PrintOrNull.FileName = jobRelease.IsIpp ? jobRelease.JobId + ".IPP" : jobRelease.JobId + ".SPL";
                    Logger.General().Info(job.JobId, "Release IppJob at PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                    PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(jobRelease);
                    return;
                }

                // Normal Jobs
                jobRelease.PrintOrNull.FileName = jobRelease.JobId + ".SPL";
                // Normal jobs are always named JobId.SPL and sent to the printer manager at the
                // monitor's address and port, which prints and accounts them into the direct
                // queue.
                PrinterManagerConnector pmConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                Logger.General().Info(job.JobId, "Sending CopyJobsToDirectQueue with to PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                pmConnector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob> { jobRelease }, queue);
            }
            else if (queue.Type == QueueType.EbxDirect && queue.TargetDeviceID != null)
            {
                // EbxDirect queues with a target device are released to that device through
                // Printing; this path uses the job's existing print object.
                IDevice device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);

                job.PrintOrNull.SetDevice(device);
                new Printing(device, user).ReleaseJobs(new List<IJob> { job });
            }
        }

        /// <summary>
        /// Returns null when the user may print the job, or a Message object explaining the
        /// refusal. Permission is checked first, then quota, then balance, and each refusal puts
        /// its localized heading and "&lt;br/&gt;&lt;br/&gt;" in front of the reason the checker
        /// gave.
        /// </summary>
        public static JObject CheckJob(IJob job, IUser user)
        {
            JObject result = null;

            // Check permissions if direct
            IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);

            // Virtual and IppVirtual queues skip every check and always pass.
            if (queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual) return result;

            // Security groups are resolved for the user and passed to the permission check.
            List<SecurityGroup> usergroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
            string reason = string.Empty;
            // PermissionCheck + QuotaCheck 
            if (DataBase.PermissionFactory.HasUserDirectPrintPermissions(user, queue, usergroups, job.Color, out reason))
            {
                if (new QuotaChecker().HasUserEnoughDirectPrintQuota(user, job.Pages, job.Copies, job.Color, job.Format, out reason))
                {
                    // Balance Check
                    int price = 0;
                    // The price used for the balance check depends on the product; for any product
                    // other than the two checked here, it stays 0.
                    if (Application.CSProduct == CSProduct.TALLEZO)
                    {
                        IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                        price = new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                    }
                    else if (Application.CSProduct == CSProduct.MOPS)
                    {
                        price = new PriceCalculator().GetDirectPrintPrice(queue, job);
                    }

                    // Only a failed balance check gets the heading added to its reason; when the
                    // check passes, reason keeps whatever the checker returned.
                    if (!new BalanceChecker().HasUserEnoughBalance(user, price, out reason))
                    {
                        reason = quaravan.Core.Misc.Text.GetText("balance_checker.no_balance", Config.Language) + "<br/><br/>" + reason;
                    }
                }
                else
                {
                    reason = quaravan.Core.Misc.Text.GetText("quota_checker.no_quota", Config.Language) + "<br/><br/>" + reason;
                }
            }
            else
            {
                reason = quaravan.Core.Misc.Text.GetText("notification.reason.no_permissions", Config.Language) + "<br/><br/>" + reason;
            }

            // The outcome is decided only by whether reason is non-empty at this point, which is
            // how the failures above are detected.
            if (!string.IsNullOrEmpty(reason))
            {
                result = new JObject();
                result.Add("message", reason);
                result.Add("job_id", job.JobId);
                result.Add("doc_name", job.DocumentName);
                result.Add("pages", job.Pages);
                // The copy count is raised to at least 1, so a stored 0 is shown as 1.
                result.Add("copies", job.Copies < 1 ? 1 : job.Copies);
                result.Add("popup_type", "Message");
                // Sends the user's team print preference with the message, as in the normal job
                // prompt.
                result.Add("teamprint_private", user.TeamprintPrivate);
            }

            return result;
        }
    }
}
