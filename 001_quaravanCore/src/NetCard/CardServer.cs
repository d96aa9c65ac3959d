/*
 * Runs a TCP server that receives card numbers from network card readers and releases the matching
 * user's print jobs. Start launches Listen on its own thread, and Listen accepts connections on
 * the configured port, giving each one its own HandleRequest thread. HandleRequest reads one line
 * of text and passes it to Process. Process finds the reader by the sender's IP address,
 * normalizes the number with the reader's card profile, finds the user by card number, then checks
 * and releases that user's jobs to the reader's target queue. Stop closes the listener, which ends
 * the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Text;

using quaravan.Core.Log;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.NetCard
{
    /// <summary>
    /// Implementation of card reader server.
    /// Card readers are connected to the network via network appliance which send their Ip address and the number of the card being presented
    /// </summary>
    internal sealed class CardServer
    {
        private TcpListener listener;
        /// <summary>
        /// Single shared instance, created lazily by GetInstance; the constructor is private, so
        /// callers must go through GetInstance.
        /// </summary>
        private static CardServer server;

        public static CardServer GetInstance()
        {
            if (server == null)
            {
                server = new CardServer();
            }
            return server;
        }

        private CardServer()
        {
        }

        public void Start()
        {
            // Listen blocks in its accept loop, so it runs on a separate thread and Start returns
            // at once.
            Thread thread = new Thread(this.Listen);
            thread.Name = SmallBusiness.GetNameForThread(nameof(Start));
            thread.Start();
        }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which breaks the accept
        /// loop in Listen. Errors from Stop itself are ignored.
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
                Logger.System(nameof(Stop)).Info("STOP listening");
            }
        }

        private void Listen()
        {
            // Declared outside the try so the error messages below can name the port.
            int serverPort = -1;
            try
            {
                serverPort = Config.CardServerPort;

                listener = new TcpListener(IPAddress.Any, serverPort);
                listener.Start();

                Logger.System(nameof(Listen)).Info("START listening on Port '{0}'", serverPort);

                while (true)
                {
                    try
                    {
                        // Each connection is handed to its own thread, so a slow reader does not
                        // hold up the next accept.
                        TcpClient client = listener.AcceptTcpClient();
                        Thread thread = new Thread(this.HandleRequest);
                        thread.Name = SmallBusiness.GetNameForThread(nameof(Listen));
                        thread.Start(client);
                    }
                    catch
                    {
                        // Any accept failure, including the one caused by Stop, ends the loop and
                        // the listening thread.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // 10048 is the Windows socket error for an address already in use and is
                    // reported as a port conflict. Any other failure is logged with the full
                    // exception.
                    if (typeof(SocketException) == e.GetType() && ((SocketException)e).ErrorCode == 10048)
                    {
                        Logger.System(nameof(Listen)).Error("Port {0} is already in use", serverPort);
                        quaravan.Core.Misc.EventLogger.Error("event.cardserver.start.failed", string.Format("Port {0} is already in use", serverPort));
                    }
                    else
                    {
                        Logger.System(nameof(Listen)).Error(e);
                        quaravan.Core.Misc.EventLogger.Error("event.cardserver.start.failed", e.ToString());
                    }
                }
                catch (Exception e10)
                {
                    Logger.System(nameof(Listen)).Error(e10);
                }
            }
        }

        private void HandleRequest(object obj)
        {
            String netCardIp = string.Empty;
            try
            {
                TcpClient client = (TcpClient)obj;
                // The sender's IP address identifies the reader and is also used as the log
                // context.
                netCardIp = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                using (NetworkStream stream = client.GetStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // A reader that stops sending makes Read throw an IOException after this
                        // timeout. The characters received so far are still processed.
                        reader.BaseStream.ReadTimeout = Config.CardServerTimeout;

                        String cardNumber = String.Empty;
                        try
                        {
                            while (true)
                            {
                                // read all bytes until stream end (CR or (CR+LF) or EOF)
                                int c = reader.Read();
                                // Read returns -1 at end of stream, so a connection closed without
                                // a line break also completes the number.
                                if (c == '\r' || c == '\n' || c < 0)
                                    break;

                                // Once the string exceeds 1000 characters (1001 collected),
                                // reading stops and that string is still processed.
                                cardNumber += (char)c;
                                // break loop if more than 1000 bytes are transferred.
                                if (cardNumber.Length > 1000)
                                {
                                    Logger.General(nameof(HandleRequest)).Error(netCardIp, "Received more than 1000 bytes. Break.");
                                    break;
                                }
                            }
                        }
                        catch (IOException e)
                        {
                            Logger.General(nameof(HandleRequest)).Info(netCardIp, "IOException while reading card. " + e.Message);
                        }

                        // An empty read, such as a bare line break, is not processed.
                        if (!string.IsNullOrEmpty(cardNumber))
                            Process(netCardIp, cardNumber);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.General(nameof(HandleRequest)).Error(netCardIp, e);
            }
        }

        private void Process(String netCardIp, String cardNumber)
        {
            try
            {
                Logger.General(nameof(Process)).Info(netCardIp, "CardNumber raw '{0}'", cardNumber);

				try
				{
					 // Logs the bytes as dash-separated hex pairs. Characters outside ASCII appear
					 // as the ASCII encoder's replacement byte.
					 Logger.General(nameof(Process)).Info(netCardIp, "CardNumber hex '{0}'", BitConverter.ToString(ASCIIEncoding.ASCII.GetBytes(cardNumber)));
				}
				catch {}


                INetcard netCard = DataBase.NetcardFactory.FindByIp(netCardIp);
                if (netCard != null)
                {
                    // Falls back to the default card ID preparation when the reader has no profile
                    // id or that id finds no profile.
                    var profile = netCard.CardProfileID == null ? null : quaravan.Core.DB.DataBase.CardProfileFactory.FindByOID(netCard.CardProfileID);

                    if ((netCard.CardProfileID == null) || (profile == null))
                    {
                        cardNumber = quaravan.Core.DB.DataBase.CardProfileFactory.PrepareDefaultCardID(netCardIp, cardNumber);

                    }
                    else
                    {
						cardNumber = profile.PrepareCardID(netCardIp, cardNumber);
                        Logger.General(nameof(Process)).Info(netCardIp, "Changed CardNumber to '{0}' with cardProfile '{1}'", cardNumber, profile.Name);
                    }



                    IUser user = DataBase.UserFactory.FindByCardNumber(cardNumber);
                    if (user != null)
                    {
                        NetcardPrinting np = new NetcardPrinting(netCard, user);
                        List<IJob> jobs = np.GetJobs(false);
                        Logger.General(nameof(Process)).Info(netCardIp, "Found {0} jobs for user '{1}'", jobs.Count, user.Name);
                        // The login is counted for the server analyser even when no jobs are
                        // found.
                        if (Config.ServerAnalyserIsActive)
                        {
                            quaravan.ToolBox.Misc.ServerAnalyser.GetInstance().NetCardLogins++;
                        }
                        if (jobs.Count > 0)
                        {
                            IQueue targetQueue = DataBase.QueueFactory.FindByOID(netCard.Targetqueue);
                            // Without a target queue, nothing is released and an error event is
                            // logged.
                            if (netCard.Targetqueue.IsNull)
                            {
                                Logger.System(nameof(Process)).Error("No targetQueue for netcard '{0}' defined", netCard.IpAddress);
                                quaravan.Core.Misc.EventLogger.Error("event.net_card.no_target_queue", netCard.IpAddress);
                                return;
                            }
                            JobChecker jobChecker = new JobChecker();
                            JobCheckerResult result = jobChecker.CheckJobsAndHandleErrorForCardServer(user, targetQueue, jobs);
                            


                            // When the check rejects the jobs, they are either deleted by policy
                            // or moved to the queue the checker names, and none are released.
                            if (result.Reason != quaravan.ToolBox.Misc.JobErrorReason.Ok)
                            {
                                if (result.Delete)
                                {
                                    JobRemover jobRemover = new JobRemover();
                                    jobRemover.DeleteJobsNoSourceLog(jobs, quaravan.ToolBox.Misc.EcoReason.DeletedByPolicy);
                                }
                                else
                                {
                                    foreach (IJob job in jobs)
                                    {
                                        job.ChangeQueue(result.MoveToQueue);
                                    }
                                }
                                return;
                            }
                            // Jobs are released only after passing the check, followed by an event
                            // naming the user, the job count and the target queue.
                            np.ReleaseJobs(jobs);
                            quaravan.Core.Misc.EventLogger.Info("event.card_server.printing", user.Name, jobs.Count.ToString(), targetQueue.Name);
                        }
                    }
                    else
                    {
                        // An unknown card number is logged as it stood after profile preparation,
                        // which is the value that was looked up.
                        Logger.General(nameof(Process)).Error(netCardIp, "Can't find user for cardNumber '{0}'", cardNumber);
                        quaravan.Core.Misc.EventLogger.Warning("event.card_server.unknown.user", netCard.IpAddress + " " + netCard.Description, cardNumber);
                    }
                }
                else
                {
                    Logger.General(nameof(Process)).Error(netCardIp, "Can't find netcard in database.");
                    // A reader whose IP is not in the database gets an error event carrying its IP
                    // and the unprepared card number.
                    quaravan.Core.Misc.EventLogger.Error("event.card_server.unknown", new List<string>() { netCardIp, cardNumber });
                }
            }
            catch (Exception e)
            {
                // Any failure during lookup or release is logged under the reader's IP instead of
                // propagating to the handler thread.
                Logger.General(nameof(Process)).Error(netCardIp, e);
            }
        }
    }
}
