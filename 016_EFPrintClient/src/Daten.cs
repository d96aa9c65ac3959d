/*
 * Sends one string request to the print server and returns the server's reply string, or "error"
 * once retries run out. The transport is chosen per call. It uses an HTTPS POST when the server
 * address contains Program.CLOUD_DOMAIN or Program.cloud is set, and otherwise a TCP connection
 * wrapped in SslStream. Both paths use the static Program.missedConnections counter as their retry
 * budget and reset it to zero on a successful exchange. They also push the connection state into
 * Program.infoFenster, whose Connection setter drives the status window and tray balloon.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;

namespace EF.PrintClient
{
    public class Daten
    {
        public string DatenSenden(string data)
        {
            Program.infoFenster.addDebug("DatenSenden start");
            Program.infoFenster.addDebug(data);

            // This is never reassigned, so the loops below end only by returning an answer or by
            // missedConnections passing 5, and "error" is then the result.
            string returnValue = "error";

            if (Program.argsServerIP.Contains(Program.CLOUD_DOMAIN) || Program.cloud)
            {
                Stream responseStream = null;
                // The counter is shared and is not reset on entry. Starting at 0, six failed
                // attempts (counts 0 to 5), each followed by a 10 s sleep, run before "error" is
                // returned. If an earlier call left the counter above 5, no attempt is made at
                // all.
                while (Program.missedConnections <= 5 && returnValue == "error")
                {
                    try
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            client.Timeout = TimeSpan.FromMilliseconds(Program.httpTimeout);

                            StringContent content = new StringContent(data);
                            // Blocks the calling thread on the async POST and on reading the body.
                            // When HttpClient.Timeout expires, this surfaces as a cancellation
                            // exception, which is caught below.
                            responseStream = client.PostAsync(string.Format("https://{0}:{1}", Program.argsServerIP, Program.argsServerPort), content).GetAwaiter().GetResult().Content.ReadAsStreamAsync().GetAwaiter().GetResult();
                            Program.missedConnections = 0;
                            Program.infoFenster.Connection = true;

                            // ReadString expects the body to start with a 7-bit encoded length
                            // prefix followed by UTF-8 bytes, the same framing BinaryWriter uses
                            // on the TCP path.
                            BinaryReader reader = new BinaryReader(responseStream);
                            string answer = reader.ReadString();
                            Program.infoFenster.addDebug("DatenSenden serversays");
                            Program.infoFenster.addDebug(answer);
                            responseStream.Close();
                            return answer;
                        }
                    }
                    catch (Exception tex) when (tex is TimeoutException || tex is OperationCanceledException)
                    {
                        // Timeouts are counted and retried silently, without a log line and
                        // without popping up the info window.
                        Program.missedConnections++;
                        Program.infoFenster.Connection = false;
                        Thread.Sleep(10000);
                    }
                    catch (Exception e)
                    {
                        // Any other failure is logged with code DT01, and the info window is shown
                        // before the same count-and-wait retry.
                        Program.infoFenster.addLog("DT01 Exception: " + e);
                        Program.infoFenster.ShowInfoFenster();
                        Program.missedConnections++;
                        Program.infoFenster.Connection = false;
                        Thread.Sleep(10000);
                    }
                    finally
                    {
                        if (responseStream != null)
                        {
                            responseStream.Close();
                        }
                    }
                }
                return returnValue;
            }

            SslStream ssl = null;
            while (Program.missedConnections <= 5 && returnValue == "error")
            {
                try
                {
                    using (TcpClient tcpClient = new TcpClient())
                    {
                        var asyncResult = tcpClient.BeginConnect(Program.argsServerIP, Program.argsServerPort, null, null);
                        WaitHandle waitHandle = asyncResult.AsyncWaitHandle;
                        try
                        {
                            // Waits at most Program.connectionTimeout ms for the connect to
                            // finish.
                            var success = asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(Program.connectionTimeout), false);

                            if (!success || !tcpClient.Connected)
                            {
                                tcpClient.Close();
                                // Thrown so this case, and an attempt that finished but failed, goes
                                // into the TimeoutException handler, which counts it toward the retry limit.
                                throw new TimeoutException();
                            }
                            // we have connected

                            tcpClient.EndConnect(asyncResult);
                        }
                        finally
                        {
                            // Releases the wait handle whether the connect succeeded or threw.
                            waitHandle.Close();
                        }

                        // Certificate acceptance is decided by Program.ValidateServerCertificate;
                        // a rejection throws and goes to the general handler.
                        ssl = new SslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(Program.ValidateServerCertificate), null);
                        ssl.AuthenticateAsClient("");

                        Program.missedConnections = 0;
                        Program.infoFenster.Connection = true;

                        BinaryWriter writer = new BinaryWriter(ssl);
                        BinaryReader reader = new BinaryReader(ssl);

                        // Writes data length-prefixed, so the server reads exactly one string and
                        // answers with one string in the same framing.
                        writer.Write(data);

                        string answer = reader.ReadString();
                        Program.infoFenster.addDebug("DatenSenden serversays");
                        Program.infoFenster.addDebug(answer);
                        ssl.Close();
                        return answer;
                    }
                }
                catch (TimeoutException)
                {
                    Program.missedConnections++;
                    Program.infoFenster.Connection = false;
                    Thread.Sleep(10000);
                }
                catch (Exception e)
                {
                    Program.infoFenster.addLog("DT01 Exception: " + e);
                    Program.infoFenster.ShowInfoFenster();
                    Program.missedConnections++;
                    Program.infoFenster.Connection = false;
                    Thread.Sleep(10000);
                }
                finally
                {
                    // Closes the stream left by a failed attempt; on the success path it has
                    // already been closed before the return.
                    if (ssl != null)
                    {
                        ssl.Close();
                    }
                }
            }
            return returnValue;
        }
    }
}
