/*
 * Polls the server about one print job every half second until the job is no longer reported as
 * "ok". It then shows the server's text in a tray balloon and closes the related PopUp. The poll
 * runs on a worker thread and stops as soon as the popup's printjob_id no longer matches the job
 * or the static doCheck flag is cleared. Check makes one request per poll, choosing between HTTPS
 * and a TLS socket, sending a job_check JSON object and reading back a length-prefixed string.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EF.PrintClient
{
    internal sealed class JobChecker
    {
        /// <summary>
        /// Static, so it is shared by every JobChecker: starting one sets it true, and clearing it
        /// stops all running loops.
        /// </summary>
        public static bool doCheck = false;
        PopUp popup;

        public void StartJobChecker(object o)
        {
            try
            {
                // Entry point shaped for a thread start with a single object. It must be an
                // object[] holding the PopUp and then the job ID; otherwise the cast fails and is
                // logged as CH02.
                object[] parameters = (object[])o;
                StartJobChecker((PopUp)parameters[0], (string)parameters[1]);
            }
            catch (Exception e)
            {
                Program.infoFenster.addLog("CH02 Exception: " + e);
            }
        }

        public void StartJobChecker(PopUp popup, string jobID)
        {
            this.popup = popup;
            doCheck = true;
            
            while (doCheck)
            {

                if (popup.printjob_id != jobID)
                {
                    return;
                }

                string state = Check(jobID);
                // Checked again because the popup may have moved to another job, or checking may
                // have been stopped, while the request was in flight.
                if (popup.printjob_id != jobID || !doCheck)
                {
                    return;
                }
                // job still exists

                if (state != "ok")
                {
                    // Any reply other than "ok" ends the loop, including an exception message
                    // returned by Check. A failed request therefore shows that message in the
                    // balloon and closes the popup.
                    Program.notiIco.BalloonTipText = state;
                    Program.notiIco.ShowBalloonTip(5000);
                    doCheck = false;
                    try
                    {
                        // The loop runs off the UI thread, so the popup is closed through Invoke.
                        // Any exception from that call is ignored, and the method still returns.
                        popup.Invoke(new MethodInvoker(doClose));
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
                
                Thread.Sleep(500);
            }
        }

        private void doClose()
        {
            popup.JobCheckerClose();
        }

        private string Check(string jobID)
        {
            SslStream ssl = null;
            Stream responseStream = null;

            if (Program.argsServerIP.Contains(Program.CLOUD_DOMAIN) || Program.cloud)
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(Program.httpTimeout);

                        JObject o = new JObject()
                        {
                            { "op", "job_check" },
                            { "job_id", jobID },
                            { "language", Program.language }
                        };
                        StringContent content = new StringContent(o.ToString(Formatting.None));
                        responseStream = client.PostAsync(string.Format("https://{0}:{1}", Program.argsServerIP, Program.argsServerPort), content).GetAwaiter().GetResult().Content.ReadAsStreamAsync().GetAwaiter().GetResult();
                        Program.missedConnections = 0;
                        Program.infoFenster.Connection = true;

                        BinaryReader reader = new BinaryReader(responseStream);
                        string returnValue = reader.ReadString();
                        responseStream.Close();
                        return returnValue;
                    }
                }
                catch (Exception e)
                {
                    // Failures are not retried and do not touch missedConnections; the exception
                    // text is returned in place of a job state.
                    if (responseStream != null)
                    {
                        responseStream.Close();
                    }
                    Program.infoFenster.addLog("CH01 Exception: " + e);
                    Program.infoFenster.ShowInfoFenster();
                    return e.Message;
                }
            }

            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    var asyncResult = tcpClient.BeginConnect(Program.argsServerIP, Program.argsServerPort, null, null);
                    var asyncResultHandle = asyncResult.AsyncWaitHandle;
                    // Success is judged by tcpClient.Connected after the wait, not by the wait's
                    // return value.
                    asyncResultHandle.WaitOne(TimeSpan.FromMilliseconds(Program.connectionTimeout), false);
                    if (!tcpClient.Connected)
                    {
                        tcpClient.Close();
                        throw new TimeoutException();
                    }
                    // we have connected
                    tcpClient.EndConnect(asyncResult);
                    asyncResultHandle.Close();

                    ssl = new SslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(Program.ValidateServerCertificate), null);
                    ssl.AuthenticateAsClient("");

                    Program.missedConnections = 0;
                    Program.infoFenster.Connection = true;

                    BinaryWriter writer = new BinaryWriter(ssl);
                    BinaryReader reader = new BinaryReader(ssl);

                    JObject o = new JObject();
                    o.Add("op", "job_check");
                    o.Add("job_id", jobID);
                    o.Add("language", Program.language);
                    // The JSON is serialized with default indented formatting here, while the
                    // HTTPS path sends compact JSON; both are sent as one length-prefixed string.
                    writer.Write(o.ToString());

                    string returnValue = reader.ReadString();
                    if (ssl != null)
                    {
                        ssl.Close();
                    }
                    return returnValue;
                }
            }
            catch (Exception e)
            {
                if (ssl != null)
                {
                    ssl.Close();
                }
                Program.infoFenster.addLog("CH01 Exception: " + e);
                Program.infoFenster.ShowInfoFenster();
                return e.Message;
            }
        }
    }
}
