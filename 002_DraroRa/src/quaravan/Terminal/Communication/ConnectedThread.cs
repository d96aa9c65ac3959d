/*
 * Drives one external terminal over TCP: the constructor opens connections on two ports, and once
 * both are up it starts a background reader thread and runs the startup sequence. Outgoing
 * commands go through onOperation, which maps a COMMANDS value to a numeric packet code, records
 * it in lastcmdsent, and hands the frame to SendData, which also keeps it as VCCPacket.lastPacket
 * for resends. The reader thread passes received bytes to VCCPacket. Each complete packet with a
 * valid checksum goes either to ProcessAckReturn, which reads it according to lastcmdsent, or to
 * ProcessOtherReturn, which handles retries and the DC1/DC2/DC3 events. DC1 sub-commands drive
 * login, card assignment, add-value, card dispensing and the print and copy menus. These flows
 * share the user, loadUp, dalvoVia, jobs, queue, cardNumber and packetIndex fields, and most of
 * them end by restarting the 58-second welcome timer and redrawing the start screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;

using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;

using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

using quaravan.Terminal.Misc;

using Timer = System.Timers.Timer;
using DalvoViaPrinting = quaravan.Core.Util.DalvoViaPrinting;

namespace quaravan.Terminal.Communication {
    /// <summary>
    /// One instance serves one terminal. Its fields are touched by the constructing thread, by the
    /// reader thread started in OperateTerminal and by System.Timers.Timer callbacks, which run on
    /// thread-pool threads.
    /// </summary>
    internal sealed class ConnectedThread {
        #region COMMANDS ENUM
        /// <summary>
        /// Logical command names used by callers. The enum values themselves are never written to
        /// the wire: onOperation translates each name into its own numeric packet code.
        /// ProcessAckReturn uses the last name sent to decide how to read an ACK.
        /// </summary>
        public enum COMMANDS {
            VERSION = 1,
            COPIER = 2,
            KEYPRESS = 3,
            KEYPRESSOLD = 4,
            KEYPAD = 5,
            GLOBALS = 6,
            WELCOME = 7,
            DIALOG = 8,
            KILL = 9,
            DISPLAYBUF = 10,
            STATUS = 11,
            EMBEDDED_ID = 12,
            ADDVALUE = 13,
            ADDVALUEOLD = 14,
            AV_STATUS = 15,
            DISPENSE = 16,
            DISP_STATUS = 17,
            LOADPRINT = 18,
            DISPLAYPRINT = 19,
            VENDING = 20,
            PRICES = 21,
            HEADERFOOTER = 22,
            TRANSACTIONSTRINGS = 23,
            ENCRYT = 24,
            BEEPER = 25,
            CARDASSIGN = 26,
            WELCOMEOLD = 27,
            IDLESTATE = 28,
            CURRENCYPARAM = 29
        }
        #endregion

        /// <summary>
        /// The stream used for every read and write comes from the connection on this port, and
        /// isClientConnected checks the state of this port.
        /// </summary>
        private const int PORT1234 = 1234;
        /// <summary>
        /// A connection on this port must also succeed before Connect lets OperateTerminal start.
        /// </summary>
        private const int PORT1235 = 1235;
        /// <summary>
        /// Points at the newest timer created by startWelcomeTimer. The DC1, DC2 and DC3 handlers
        /// stop it so the start screen is not redrawn while a user is working at the terminal.
        /// </summary>
        private Timer welcomeTimer = null;
        /// <summary>
        /// Set only by the EMBEDDED_ID answer in ProcessAckReturn and used everywhere else to
        /// choose between the dalvoVia and loadUp records. It defaults to false, so if no answer
        /// arrives within OperateTerminal's 5-second wait, the terminal is handled as a LoadUp.
        /// </summary>
        public bool isDalvoVia;
        private TcpClient client1234, client1235;
        /// <summary>
        /// Only the most recent command is kept, so any ACK is attributed to whatever onOperation
        /// sent last. Sending another command before an ACK arrives changes how that ACK is
        /// interpreted.
        /// </summary>
        private COMMANDS lastcmdsent;
        /// <summary>
        /// Signalled by the reader thread when the EMBEDDED_ID ACK is processed, which lets
        /// OperateTerminal continue. Nothing in this class resets it.
        /// </summary>
        private readonly ManualResetEvent embeddedIdAnswered = new ManualResetEvent(false);
        private readonly ToolBox.Misc.Lang language = Config.Language;
        /// <summary>
        /// User from the most recent authentication attempt. Each GetUserBy method sets it to null
        /// first, so a failed login leaves no user behind.
        /// </summary>
        private IUser user;
        private IDalvoVia dalvoVia;
        private ILoadUp loadUp;
        /// <summary>
        /// machineID holds the last four characters of the MAC string. cardNumber keeps the card
        /// read by the B4 or C0 handler, so that a later C1 card-assign answer can attach it to the
        /// user who then logs in.
        /// </summary>
        private string ipAddress,machineID, cardNumber = string.Empty ;
        /// <summary>
        /// Read cursor into VCCPacket.VCCPacketStruct.data for getStringFromPacket and
        /// getCredentials. Each caller positions it first: 0 for the comma-separated ACK answers, 3
        /// to skip the two-byte DC1 sub-command and its status byte.
        /// </summary>
        private int packetIndex = 0;
        /// <summary>
        /// Difference between the balance reported by the terminal and the stored balance, computed
        /// in the A0 and C2 handlers. An activity entry is written only when it is positive.
        /// </summary>
        private int addedValue;
        /// <summary>
        /// Starts as every job from the job factory. handleAuthentication replaces it with the
        /// DalvoVia user's jobs. The 1-based indices in the terminal's print selection ("98") point
        /// into this list.
        /// </summary>
        private List<IJob> jobs = DataBase.JobFactory.GetAll();
        /// <summary>
        /// Set by SetupPrinting from the DalvoVia target queue. It is later used for pricing in the
        /// "98" selection handler and in CheckBalance.
        /// </summary>
        private IQueue queue;
        /// <summary>
        /// Counts consecutive resends after NAK, INCOMPLETE, CHECKSUMERROR or UNRECOGNIZED replies.
        /// It is reset by DC1, DC2, DC3 and by a dropped link, but not by an ACK.
        /// </summary>
        int resendcntr;
        private NetworkStream stream;
        /// <summary>
        /// A single 256-byte buffer, reused for every read in ReceiveResponse.
        /// </summary>
        byte[] receiveBuffer;
        /// <summary>
        /// Kept as an IPAddress so isClientConnected can build the remote endpoint it looks for in
        /// the OS connection table.
        /// </summary>
        IPAddress testConnectionIp;

        /// <summary>
        /// Construction blocks until Connect and the whole of OperateTerminal finish, including the
        /// wait of up to 5 seconds and several sleeps. macAddress needs at least four characters;
        /// "AABBCCDDEEFF" gives machineID "EEFF".
        /// </summary>
        public ConnectedThread(IPAddress ip,string macAddress) {
            machineID = macAddress.Substring(macAddress.Length - 4);
            ipAddress = ip.ToString();
            testConnectionIp = ip;
            Connect();
        }
        #region CONNECTION
        #region DropConnection
        /// <summary>
        /// Closes the stream and both clients with a one-second pause between them, and logs any
        /// exception instead of throwing. The reader thread is not stopped directly: its loop ends
        /// once the closed stream stops reporting CanRead or a read throws.
        /// </summary>
        public void DropConnection() {
            try { 
                if(stream != null) {
                    stream.Close();
                }
                client1234.Close();
                Thread.Sleep(1000);
                client1235.Close();
                
            } catch(Exception e) {
                Logger.General().Error(ipAddress, e.Message);
            }
        }
        #endregion DropConnection

        #region Connect
        /// <summary>
        /// Trys to open the connection over ip
        /// </summary>
        private void Connect() {

            // Each port is tried in its own try block, so a failure on the first still lets the
            // second be attempted. A failed attempt is only logged and leaves that client null.
            try {
                client1234 = new TcpClient(ipAddress, PORT1234);
            } catch(Exception e) {
                // The exact type comparison matches only SocketException itself. The one error
                // code singled out gets a port-in-use message; everything else logs the exception
                // text.
                if(typeof(SocketException) == e.GetType() && ((SocketException)e).ErrorCode == 10048) {
                    Logger.General().Error(ipAddress, "Port {0} is already in use", PORT1234);
                } else {
                    Logger.General().Error(ipAddress, e.Message);
                }

            }
            try {
                client1235 = new TcpClient(ipAddress, PORT1235);
            } catch(Exception e) {
                if(typeof(SocketException) == e.GetType() && ((SocketException)e).ErrorCode == 10048) {
                    Logger.General().Error(ipAddress, "Port {0} is already in use", PORT1235);
                } else {
                    Logger.General().Error(ipAddress, e.Message);
                }

            }
            // Startup goes ahead only when both clients exist and report Connected. Otherwise the
            // object stays idle, with no reader thread and no welcome timer.
            if (client1234 != null && client1235 != null) {
                if (client1234.Connected && client1235.Connected) {
                    Logger.General().Info(ipAddress, "Connection established");
                    try {
                        // Only the first port's stream is taken; SendData and ReceiveResponse both
                        // use it.
                        stream = client1234.GetStream();
                        OperateTerminal();
                    } catch (Exception e) {
                        Logger.General().Error(ipAddress, e.Message);
                    }
                }
            }
        }
        #endregion Connect
        #endregion CONNECTION

        #region THREADSECTION

        #region SEND
        /// <summary>
        /// Writes one framed packet to the terminal. The 100 ms pause before every write spaces out
        /// packets; initDisplayBuffer's 16 sends alone take at least 1.6 seconds. Write errors are
        /// logged, not rethrown. If the client is no longer connected, nothing is written and
        /// lastPacket keeps its previous frame.
        /// </summary>
        private void SendData(byte[] data) {
            // With extra logging on, the outgoing bytes are logged as text before the connection
            // check, so a frame shows up in the log even when it is not sent.
            if(Config.TerminalExtraLogging) Logger.General().Info(ipAddress, "TerminalExtraLogging: Send {0} bytes", VCCPacket.byteArrayToString(data, data.Length));
            if(client1234.Connected) {

                try {

                    Thread.Sleep(100);
                    if(stream.CanWrite) {
                        stream.Write(data, 0, data.Length);
                    }
                } catch(ArgumentNullException e) {
                    Logger.General().Error("ArgumentNullException bei SendData: {0}", e);
                } catch(SocketException e) {
                    Logger.General().Error("SocketException bei SendData: {0}", e);
                } catch(InvalidOperationException e) {
                    Logger.General().Error("Invalid Operation Exception bei SendData: {0}", e);
                } catch(IOException e) {
                    Logger.General().Error("IOException bei SendData seems there is no connection to the Terminal, check the cable: {0}", e);
                    // Besides the log entry, an I/O failure on write is reported as a
                    // connection-error event, using the IP of whichever record matches the
                    // terminal type.
                    EventLogger.Error("event.user.login.terminal.connection_error", "LoadUp", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
                }

                // Stored after the write attempt whether or not it succeeded. ProcessOtherReturn
                // resends exactly this frame when the terminal reports an error.
                VCCPacket.lastPacket = data;
            }


        }
        #endregion SEND

        #region RECEIVE
        #region Read Response
        /// <summary>
        /// Validates the return packet and decides what to do next
        /// </summary>
        /// <param name="response"> The recived bytes in a array</param>
        /// <param name="length"> The mount of recived bytes</param>
        /// <returns> True if ACK false if error</returns>
        private bool ReadResponse(byte[] response, int length) {
            // Feeds the received bytes to VCCPacket one at a time and dispatches each packet as it
            // completes. One read can complete several packets, which are handled in order. The
            // return value reflects only the last completed packet and is false when none
            // completed; ReceiveResponse ignores it.
            bool result = false;
            for(int i = 0; i < length; i++) {
                if(VCCPacket.isPacketComplete(response[i])) {
                    if(VCCPacket.verifyIncomingChecksum()) {
                        // The assembled packet's command byte picks the handler: NETACK goes to
                        // ProcessAckReturn, everything else to ProcessOtherReturn.
                        if(VCCPacket.VCCPacketStruct.cmd == VCCPacket.NETACK) {
                            if(Config.TerminalExtraLogging) {
                                Logger.General().Info(ipAddress, "TerminalExtraLogging: COMMAND ACCEPTED");
                                Logger.General().Info(ipAddress, "TerminalExtraLogging: Received {0} bytes", VCCPacket.byteArrayToString(response, length));
                            }
                            
                            ProcessAckReturn();
                            result = true;
                        } else {
                            if(Config.TerminalExtraLogging) {
                                Logger.General().Info(ipAddress, "TerminalExtraLogging: Other than NETACK");
                                Logger.General().Info(ipAddress, "TerminalExtraLogging: Received {0} bytes", VCCPacket.byteArrayToString(response, length));
                            }
                            ProcessOtherReturn();
                            result = false;
                        }
                    } else {
                        Logger.General().Error(ipAddress, "Checksum error...");
                        // A packet that fails the checksum is not processed. The server answers it
                        // with a CHECKSUMERROR packet, which also becomes lastPacket through
                        // SendData.
                        SendData(VCCPacket.SendAPIToPort(VCCPacket.CHECKSUMERROR, null));
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the incoming byte packet
        /// </summary>
        private void ReceiveResponse() {
            // Runs on the background thread started by OperateTerminal. Every handler, including
            // the 4-second dialog pauses, runs on this thread, so no further bytes are read while
            // a packet is being handled. Any exception is logged and ends the thread.
            try {
                
                receiveBuffer = new Byte[256];
                while(stream.CanRead) {
                    // The OS connection table is checked before each read batch. Once the terminal
                    // has closed its side, the link is dropped, and the loop ends on its next
                    // check or read of the closed stream.
                    if(isClientConnected()) {
                        do {

                            // Read blocks until data arrives. The inner loop keeps reading while
                            // more bytes are already buffered, so a burst is consumed without
                            // going back to the connection check.
                            int length = stream.Read(receiveBuffer, 0, receiveBuffer.Length);
                            ReadResponse(receiveBuffer, length);
                        } while(stream.DataAvailable);

                    } else {
                        DropConnection();
                    }

                }
            } catch(ArgumentNullException e) {
                Logger.General().Error("ArgumentNullException bei ReceiveResponse: {0}", e.Message);
            } catch(SocketException e) {
                Logger.General().Error("SocketException bei ReceiveResponse: {0}", e.Message);

            } catch(IOException e) {
                Logger.General().Error("IOException bei ReceiveResponse seems there is no connection to the Terminal, check the cable: {0}", e.Message);
                EventLogger.Error("event.user.login.terminal.connection_error", "LoadUp", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
            } catch(ObjectDisposedException e) {
                Logger.General().Error("ObjectDisposedException bei ReceiveResponse: {0}", e.Message);
            } catch(InvalidOperationException e) {
                Logger.General().Error("Invalid Operation Exception bei ReceiveResponse: {0}", e.Message);
            } catch(NullReferenceException e) {
                Logger.General().Error("Exception bei ReceiveResponse: {0}", e.Message);
            } catch(Exception e) {
                Logger.General().Error("Exception bei ReceiveResponse: ", e);
            }
        }
        #endregion Read Response
        #endregion RECEIVE

        #region ClientOk
        /// <summary>
        /// Searches the active TCP connections for the terminal's address on the first port. It
        /// returns false only when the first match is in CloseWait, which means the terminal has
        /// closed its end. No match, or any other state, counts as connected.
        /// </summary>
        public bool isClientConnected() {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint RemoteIpEndpoint = new IPEndPoint(testConnectionIp, PORT1234);
            TcpConnectionInformation[] connections = properties.GetActiveTcpConnections()
                .Where(x => x.RemoteEndPoint.Equals(RemoteIpEndpoint))
                .ToArray();
            if(connections != null && connections.Length > 0) { 
                if(connections.First().State == TcpState.CloseWait) {
                    Logger.General().Info(ipAddress, " Connection already exists.");
                    return false;
                } else {
                    return true;
                }
            }
            return true;
        }
        #endregion
        #endregion THREADSECTION
        #region TERMINALSECTION
        #region OperateTerminal
        /// <summary>
        /// The reader thread must start before EMBEDDED_ID is sent, because the answer that sets
        /// isDalvoVia arrives through it. The wait must come before the record lookup, which
        /// depends on isDalvoVia. After that the record is found or created, the display texts are
        /// loaded and, if the record is activated, the welcome cycle starts.
        /// </summary>
        private void OperateTerminal() {
            // Background, lowest-priority thread, so it does not keep the process alive and yields
            // to other work.
            new Thread(ReceiveResponse) { Name = SmallBusiness.GetNameForThread("OperateTerminal"), IsBackground = true, Priority = ThreadPriority.Lowest }.Start();  
            onOperation(COMMANDS.EMBEDDED_ID, string.Empty);
            // The return value of WaitOne is ignored. After 5 seconds without an answer, startup
            // goes on with isDalvoVia still false.
            embeddedIdAnswered.WaitOne(5000);
            if(isDalvoVia) {
                dalvoVia = DataBase.DalvoViaFactory.FindByIp(ipAddress);
            } else {
                loadUp = DataBase.LoadUpFactory.FindByIp(ipAddress);
            }
            // Terminals with no record for their IP get one created. A DalvoVia record gets a
            // descriptive string containing machineID; a LoadUp record gets machineID directly.
            if(dalvoVia == null && isDalvoVia) {
                dalvoVia = DataBase.DalvoViaFactory.Create(ipAddress, "machine ID: " + machineID);
            }
            if(loadUp == null && !isDalvoVia) {
                loadUp = DataBase.LoadUpFactory.Create(ipAddress,machineID);
            }
            // The numbered display texts must be on the terminal before any DIALOG command refers
            // to their slot numbers.
            initDisplayBuffer();
            if(!isDalvoVia) {
                // For an activated LoadUp, the order is GLOBALS, welcome timer, start screen,
                // AV_STATUS and, optionally, the currency parameters. The 200 ms sleeps add
                // spacing on top of SendData's own delay.
                if(loadUp.IsActivated) {
                    onOperation(COMMANDS.GLOBALS, "23");
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    Thread.Sleep(200);
                    // The ACK to AV_STATUS is handled in ProcessAckReturn, which logs how the last
                    // session on the terminal ended.
                    onOperation(COMMANDS.AV_STATUS, "2");
                    Thread.Sleep(200);
                    if(Config.CurrencyFormatUsage) {
                        // The parameter is a plain concatenation: symbol "$", decimal separator
                        // "." and 2 digits give "$.2".
                        onOperation(COMMANDS.CURRENCYPARAM, Config.CurrencySymbol + Config.CurrencyDecimalSymbol + Config.CurrencyDigitsAfterDecimal.ToString());
                    }
                }
            } else {
                // The DalvoVia path checks for null itself, because the lookup or creation above
                // is its only source for dalvoVia.
                if(dalvoVia != null && dalvoVia.IsActivated) {
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                }
            }
        }
        #endregion OperateTerminal

        #region SetupStartScreen
        /// <summary>
        /// Builds the welcome parameters from a fixed template and flips single characters
        /// according to the LoadUp settings. Replace with a start index and a count of 1 changes a
        /// position only if it holds '0'. For CSProduct.MOPS a DalvoVia sends nothing, and for
        /// CSProduct.TALLEZO it sends the unmodified template. Other products send nothing at all.
        /// </summary>
        private void SetupStartScreen() {
            StringBuilder welcomeParameters = new StringBuilder();
            if (Application.CSProduct == CSProduct.MOPS) {
                welcomeParameters.Append("0032322060");
                if(!isDalvoVia) {
                    if(!loadUp.UsePin) {
                        // MOPS example: UsePin false and EnableCardreader true turn "0032322060"
                        // into "1132322060".
                        welcomeParameters.Replace('0', '1', 0, 1);
                    }
                    if (loadUp.EnableCardreader) {
                        welcomeParameters.Replace('0', '1', 1, 1);
                    }
                    onOperation(COMMANDS.WELCOME, welcomeParameters.ToString());
                }
            } else if (Application.CSProduct == CSProduct.TALLEZO) {
                welcomeParameters.Append("0060,0,0");
                if(!isDalvoVia) {
                    // TALLEZO examples: custom welcome without a card reader gives "4160,0,0";
                    // custom welcome with a reader gives "4060,0,0"; no custom welcome and no
                    // reader gives "1160,0,0".
                    if (loadUp.EnableCustomWelcome) {
                        welcomeParameters.Replace('0', '4', 0, 1);
                        if (!loadUp.EnableCardreader) {
                            welcomeParameters.Replace('0', '1', 1, 1);
                        }
                    } else if (!loadUp.EnableCardreader) {
                        welcomeParameters.Replace('0', '1', 0, 1);
                        welcomeParameters.Replace('0', '1', 1, 1);
                    }
                }
                onOperation(COMMANDS.WELCOMEOLD, welcomeParameters.ToString());
            }
        }
        #endregion SetupStartScreen

        #region Timer
        /// <summary>
        /// Starts the timer witch sets up the start screen that starts it
        /// </summary>
        /// <param name="interval"> Timer interval</param>
        private void startWelcomeTimer(int interval) {
            // Creates a new timer on every call and points welcomeTimer at it. With AutoReset on,
            // it redraws the start screen every interval until stopped; callers pass 58 * 1000,
            // which is 58000 ms.
            welcomeTimer = new Timer(interval);
            welcomeTimer.Elapsed += OnTimedEvent;
            welcomeTimer.AutoReset = true;
            welcomeTimer.Enabled = true;
        }
        /// <summary>
        /// Timer method witch sets up the start screen 
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e) {
            // Runs on a thread-pool thread. The catch makes sure a failure during the redraw is
            // logged rather than lost.
            try {
                SetupStartScreen();
            }catch(Exception ex) {
                Logger.General().Error(null, ex);
            }
        }
        #endregion Timer

        #region onOperation
        /// <summary>
        /// Creates a packet and sends it to the terminal
        /// </summary>
        /// <param name="command"> Describes the packet type to build</param>
        /// <param name="dataString"> The data sent with the packet</param>
        public void onOperation(COMMANDS command, string dataString) {
            // lastcmdsent is updated before the type filter and the switch, so even a command that
            // is skipped, or that reaches the default case, changes how the next ACK is read. The
            // bytes come from Encoding.Default, whose mapping depends on the runtime and the
            // system, and which affects non-ASCII text such as user names.
            lastcmdsent = command;
            if(dataString == null) {
                dataString = string.Empty;
            }
            byte[] BytearrData = Encoding.Default.GetBytes(dataString);
            // Some commands go out only for one terminal type: COPIER, STATUS, VENDING and PRICES
            // only when isDalvoVia is true; ADDVALUE, ADDVALUEOLD, AV_STATUS, DISPENSE and
            // DISP_STATUS only when it is false. In the other case they are skipped without a log
            // entry.
            switch(command) {

                case COMMANDS.VERSION:
                    SendData(VCCPacket.SendAPIToPort(140, BytearrData));
                    break;
                case COMMANDS.KEYPAD:
                    SendData(VCCPacket.SendAPIToPort(130, BytearrData));
                    break;
                case COMMANDS.COPIER:
                    if(isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(133, BytearrData));
                    }
                    break;
                case COMMANDS.KEYPRESS:
                    SendData(VCCPacket.SendAPIToPort(195, BytearrData));
                    break;
                case COMMANDS.KEYPRESSOLD:
                    SendData(VCCPacket.SendAPIToPort(134, BytearrData));
                    break;
                case COMMANDS.ADDVALUE:
                    if(!isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(194, BytearrData));
                    }
                    break;
                case COMMANDS.ADDVALUEOLD:
                    if(!isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(160, BytearrData));
                    }
                    break;
                case COMMANDS.DISPLAYBUF:
                    SendData(VCCPacket.SendAPIToPort(142, BytearrData));
                    break;
                case COMMANDS.WELCOME:
                    SendData(VCCPacket.SendAPIToPort(192, BytearrData));
                    break;
                case COMMANDS.WELCOMEOLD:
                    SendData(VCCPacket.SendAPIToPort(180, BytearrData));
                    break;
                case COMMANDS.KILL:
                    SendData(VCCPacket.SendAPIToPort(139, BytearrData));
                    break;
                case COMMANDS.GLOBALS:
                    SendData(VCCPacket.SendAPIToPort(166, BytearrData));
                    break;
                case COMMANDS.DIALOG:
                    SendData(VCCPacket.SendAPIToPort(179, BytearrData));
                    break;
                case COMMANDS.STATUS:
                    if(isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(138, BytearrData));
                    }
                    break;
                case COMMANDS.AV_STATUS:
                    if(!isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(162, BytearrData));
                    }
                    break;
                case COMMANDS.EMBEDDED_ID:
                    SendData(VCCPacket.SendAPIToPort(148, BytearrData));
                    break;
                case COMMANDS.DISPENSE:
                    if(!isDalvoVia) {
                        SendData(VCCPacket.SendAPIToPort(174, BytearrData));
                    }
                    break;
                case COMMANDS.DISP_STATUS:
                    if(!isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(175, BytearrData));
                    }
                    break;
                case COMMANDS.VENDING:
                    if(isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(144, BytearrData));
                    }
                    break;
                case COMMANDS.PRICES:
                    if(isDalvoVia) { 
                        SendData(VCCPacket.SendAPIToPort(132, BytearrData));
                    }
                    break;
                case COMMANDS.LOADPRINT:
                    SendData(VCCPacket.SendAPIToPort(151, BytearrData));
                    break;
                case COMMANDS.DISPLAYPRINT:
                    SendData(VCCPacket.SendAPIToPort(152, BytearrData));
                    break;
                case COMMANDS.HEADERFOOTER:
                    SendData(VCCPacket.SendAPIToPort(163, BytearrData));
                    break;
                case COMMANDS.TRANSACTIONSTRINGS:
                    SendData(VCCPacket.SendAPIToPort(164, BytearrData));
                    break;   
                case COMMANDS.CARDASSIGN:
                    SendData(VCCPacket.SendAPIToPort(193, BytearrData));
                    break;
                case COMMANDS.IDLESTATE:
                    SendData(VCCPacket.SendAPIToPort(176, BytearrData));
                    break;
                case COMMANDS.CURRENCYPARAM:
                    SendData(VCCPacket.SendAPIToPort(146, BytearrData));
                    break;
                // ENCRYT and BEEPER have no case above, so passing them only logs this message.
                default:
                    Logger.General().Error(ipAddress, "Default Called");
                    break;
            }
        }
        #endregion onOperation

        #region ProcessReturns
        #region ProcessAckReturn
        /// <summary>
        /// Processes the incoming packet after validation
        /// Only handles ACK packets
        /// </summary>
        private void ProcessAckReturn() {
            
            // Commands not listed here, such as DISPLAYBUF or DIALOG, need no action when their
            // ACK arrives.
            switch(lastcmdsent) {
                case COMMANDS.VERSION:
                    Logger.General().Info(ipAddress, "Software version: {0}", Encoding.ASCII.GetString(VCCPacket.VCCPacketStruct.data));
                    break;
                case COMMANDS.STATUS:
                    // Nine comma-separated fields are skipped and the tenth is taken.
                    // getStringFromPacket returns it as hex, ConvertHex turns it back into text,
                    // and Int32.Parse reads the number: bytes '1','2','5' give "313235", then
                    // "125", then 125. The balance is updated only for balance-type users on a
                    // Click-accounting DalvoVia; the welcome cycle restarts either way.
                    packetIndex = 0;
                    if((user.AccountingType == UserAccType.Balance) || (user.AccountingType == UserAccType.QuotaAndBalance))  {
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        getStringFromPacket();
                        string returnstring = getStringFromPacket();
                        if(dalvoVia.CopyAccountingType == AccountingType.Click){
                            user.Balance.Value = Int32.Parse(ConvertHex(returnstring));
                        }
                    }
                    Logger.General().Info(ipAddress, "End of Copier Session, current DalvoVia status {0}", Encoding.ASCII.GetString(VCCPacket.VCCPacketStruct.data));
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                case COMMANDS.AV_STATUS:
                    Logger.General().Info(ipAddress, "Current LoadUP status {0}", Encoding.ASCII.GetString(VCCPacket.VCCPacketStruct.data));
                    // The first data byte is compared with the ASCII digits '0' to '5'. Only '4'
                    // also raises an event; other values are just logged.
                    if(VCCPacket.VCCPacketStruct.data[0] == 0x30) {
                        Logger.General().Info(ipAddress, "Last session status: Session still active");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x31) {
                        Logger.General().Info(ipAddress, "Last session status: add Value session timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x32) {
                        Logger.General().Info(ipAddress, "Last session status: Keypad closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x33) {
                        Logger.General().Info(ipAddress, "Last session status: Server closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x34) {
                        Logger.General().Info(ipAddress, "Last session status: Power failure during cycle");
                        EventLogger.Error("event.terminal.connection.power_failure", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x35) {
                        Logger.General().Info(ipAddress, "Last session status: Corrupt data");
                    }
                    break;
                case COMMANDS.EMBEDDED_ID:
                    // The first field is skipped, and the second is read as hex text and then
                    // parsed as a decimal number. A raw byte 0x31 gives "31", then 31, and 31 &
                    // 0x30 = 16, so the terminal is a LoadUp. A raw byte 0x05 gives 5, and 5 &
                    // 0x30 = 0, so it is a DalvoVia. A field containing hex letters makes
                    // Int32.Parse throw, and the reader thread stops.
                    packetIndex = 0;
                    getStringFromPacket();
                    int embeddedId = Int32.Parse(getStringFromPacket());
                    if((embeddedId & 0x30) != 0) {
                        isDalvoVia = false;
                        Logger.General().Info(ipAddress, "Found LoadUP");             
                    } else {
                        isDalvoVia = true;
                        Logger.General().Info(ipAddress, "Found DalvoVia");
                    }
                    // Releases OperateTerminal's wait once isDalvoVia has been decided.
                    embeddedIdAnswered.Set();
                    break;
                // Whatever status the dispenser reports, the handler then moves on to
                // SetupBuyCardSession.
                case COMMANDS.DISP_STATUS:
                    Logger.General().Info(ipAddress, "Current Dispenser status {0}", Encoding.ASCII.GetString(VCCPacket.VCCPacketStruct.data));
                    if(VCCPacket.VCCPacketStruct.data[0] == 0x30) {
                        Logger.General().Info(ipAddress, "Dispenser. Session still active");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x31) {
                        Logger.General().Info(ipAddress, "Dispenser. Timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x32) {
                        Logger.General().Info(ipAddress, "Dispenser. Keypad ended session");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x33) {
                        Logger.General().Info(ipAddress, "Dispenser. Stopped by server ");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x34) {
                        Logger.General().Info(ipAddress, "Dispenser. Power failure during cycle ");
                        EventLogger.Error("event.terminal.connection.power_failure", loadUp.IpAddress, machineID);
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x35) {
                        Logger.General().Info(ipAddress, "Dispenser. Error during dispense probably caused by a jam or empty dispenser ");
                    } else if(VCCPacket.VCCPacketStruct.data[0] == 0x36) {
                        Logger.General().Info(ipAddress, "Dispenser. Successful dispense ");
                    }
                    SetupBuyCardSession();
                    break;
                case COMMANDS.CURRENCYPARAM:
                    Logger.General().Info(ipAddress, " Currency Parameters Accepted!");
                    break;
            }
        }
        #endregion ProcessAckReturn

        #region ProcessOtherReturn
        /// <summary>
        /// Process the incoming packet after validation
        /// Only handles other packets
        /// </summary>
        private void ProcessOtherReturn() {
            // The four error replies share one policy: resend lastPacket while resendcntr is below
            // 3, and on the next error drop the link and reset the counter. Because an ACK does
            // not reset the counter, errors spread over time still add up until a DC event clears
            // it.
            switch(VCCPacket.VCCPacketStruct.cmd) {
                case VCCPacket.NETNAK:
                    // Trace: consecutive errors move the counter 0→1→2→3 with a resend each time;
                    // the fourth error drops the connection.
                    if(resendcntr < 3) {
                        Logger.General().Info(ipAddress, "NAK received, will try to resend");
                        Logger.General().Info(ipAddress, "Last packet: {0} ", VCCPacket.byteArrayToString(VCCPacket.lastPacket, VCCPacket.lastPacket.Length));
                        SendData(VCCPacket.lastPacket);
                        resendcntr++;
                    } else {
                        Logger.General().Info(ipAddress, "Restarting link");
                        DropConnection();
                        resendcntr = 0;
                    }
                    break;
                case VCCPacket.INCOMPLETE:
                    if(resendcntr < 3) {
                        Logger.General().Info(ipAddress, "INCOMPLETE received, will try to resend");
                        Logger.General().Info(ipAddress, "Last packet: {0} ", VCCPacket.byteArrayToString(VCCPacket.lastPacket, VCCPacket.lastPacket.Length));
                        SendData(VCCPacket.lastPacket);
                        resendcntr++;
                    } else {
                        Logger.General().Info(ipAddress, "Restarting link");
                        DropConnection();
                        resendcntr = 0;
                    }
                    break;
                case VCCPacket.CHECKSUMERROR:
                    if(resendcntr < 3) {
                        Logger.General().Info(ipAddress, "CHECKSUMERROR received, will try to resend");
                        Logger.General().Info(ipAddress, "Last packet: {0} ", VCCPacket.byteArrayToString(VCCPacket.lastPacket, VCCPacket.lastPacket.Length));
                        SendData(VCCPacket.lastPacket);
                        resendcntr++;
                    } else {
                        Logger.General().Info(ipAddress, "Restarting link");
                        DropConnection();
                        resendcntr = 0;
                    }
                    break;
                case VCCPacket.UNRECOGNIZED: // Unrecognized command
                    if(resendcntr < 3) {
                        Logger.General().Info(ipAddress, "Unrecognized command, restarting...");
                        SendData(VCCPacket.lastPacket);
                        resendcntr++;
                    } else {
                        Logger.General().Info(ipAddress, "Restarting link");
                        DropConnection();
                        resendcntr = 0;
                    }
                    break;
                case VCCPacket.DC1:
                    // The null check matters here because DC1 can arrive before any welcome timer
                    // exists.
                    if(welcomeTimer != null) {
                        welcomeTimer.Stop();
                    }
                    Logger.General().Info(ipAddress, "DC1, processing...");
                    resendcntr = 0;
                    ProcessDC1Command();
                    break;
                case VCCPacket.DC2:
                    // DC2 and DC3 both set IsActivated on the current user if there is one, stop
                    // the timer, clear the resend counter and return to the welcome cycle.
                    if (user != null) {
                        user.IsActivated = true;
                    }
                    welcomeTimer.Stop();
                    Logger.General().Info(ipAddress, "Timeout DC2 received");
                    resendcntr = 0;
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                case VCCPacket.DC3:
                    if(user != null) {
                        user.IsActivated = true;
                    }
                    welcomeTimer.Stop();
                    resendcntr = 0;
                    Logger.General().Info(ipAddress, "Cancel pressed DC3 received");
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                default:
                    Logger.General().Info(ipAddress, "we have a problem");
                    break;
            }
        }

        /// <summary>
        /// A DC1 packet carries a two-character ASCII sub-command in data[0..1]. data[2] is a
        /// status or selection byte, and any payload starts at offset 3. previousBalance is
        /// declared here so that the C2 and AE handlers can both use it.
        /// </summary>
        private void ProcessDC1Command() {
            if(welcomeTimer != null) {
                welcomeTimer.Stop();
            }
            byte[] commandBytes = new byte[2];
            Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 0, commandBytes, 0, 2);

            String dc1cmd = Encoding.ASCII.GetString(commandBytes);
            Logger.General().Info(ipAddress, "DC1 Command {0} ", dc1cmd);
            int previousBalance = 0;
            switch(dc1cmd) {
                
                #region 82 (Notebook Credentials Protocol)
                // Both records are reloaded so the login event logged in GetUserByPin finds the
                // current record for this IP. The PIN is the ASCII text after offset 3.
                case "82":
                    dalvoVia = DataBase.DalvoViaFactory.FindByIp(ipAddress);
                    loadUp = DataBase.LoadUpFactory.FindByIp(ipAddress);
                    string pin = getStringFromResponse();
                    handleAuthentication(GetUserByPin(pin));
                    break;
                #endregion

                #region B4 (POKE Card Number)
                // Handled only when the record for this terminal type exists and is activated. A
                // status byte of '2' means a card was read: a LoadUp with its card reader disabled
                // ignores it; otherwise the number is normalised by the assigned card profile, or
                // by the default rule when there is none. Any other status byte opens a PIN or
                // user-name prompt, depending on UsePin.
                case "B4":
                    dalvoVia = DataBase.DalvoViaFactory.FindByIp(ipAddress);
                    loadUp = DataBase.LoadUpFactory.FindByIp(ipAddress);
                    if(isDalvoVia ? dalvoVia != null && dalvoVia.IsActivated : loadUp != null && loadUp.IsActivated) {
                        if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                            if(!isDalvoVia && !loadUp.EnableCardreader) {
                                break;
                            }
                            cardNumber = getCardNumber();
                            ICardProfile cardProfile = DataBase.CardProfileFactory.FindByOID(isDalvoVia ? dalvoVia.CardProfileID : loadUp.CardProfileID);
                            if((isDalvoVia ? dalvoVia.CardProfileID != null && cardProfile != null : loadUp.CardProfileID != null && cardProfile != null)) {
                                cardNumber = cardProfile.PrepareCardID(isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, cardNumber);
                                Logger.General().Info(isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, "Changed CardNumber to '{0}' with cardProfile '{1}'", cardNumber, cardProfile.Name);
                            } else {
                                cardNumber = DataBase.CardProfileFactory.PrepareDefaultCardID(isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, cardNumber);
                            }
                            handleAuthentication(GetUserByCard(cardNumber));
                        } else if(loadUp.UsePin){
                            SetupPin();
                        } else {
                            SetupAuth(false);
                        }
                    }
                    break;
                #endregion

                #region 85 (Copier Session)
                // After logging why the copy session ended, the handler asks for STATUS. The ACK
                // to that request, handled in ProcessAckReturn, reads the remaining balance and
                // returns to the start screen.
                case "85":
                    if(VCCPacket.VCCPacketStruct.data[2] == 0x30) {
                        Logger.General().Info(ipAddress, "Copier. Copy session timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x31) {
                        Logger.General().Info(ipAddress, "Copier. No escrow left");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                        Logger.General().Info(ipAddress, "Copier. Keypad closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x33) {
                        Logger.General().Info(ipAddress, "Copier. Server closed copy session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x34) {
                        Logger.General().Info(ipAddress, "Copier. Power failure during copy cycle");
                    }
                    onOperation(COMMANDS.STATUS, "1");
                    break;
                #endregion

                #region 86 (DalvoVia Copier button response)
                // data[2] is the button the user chose in the DalvoVia menu. 0x34 asks for
                // DISP_STATUS, which onOperation sends only for LoadUp terminals.
                case "86":
                    switch(VCCPacket.VCCPacketStruct.data[2]) {
                        case 0x50://P
                            SetupPrinting();
                            break;
                        case 0x4b://K
                            SetupCopierMode();
                            break;
                        case 0x43://C
                            user.IsActivated = true;
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x31:
                            if(user.AccountingType == UserAccType.None) {
                                // The last three numbers match the display slots 60–62 filled by
                                // initDisplayBuffer. The 4-second sleep keeps the dialog visible
                                // before the start screen comes back.
                                onOperation(COMMANDS.DIALOG, "0,0,1,3,60,61,62");
                                Thread.Sleep(4000);
                                user.IsActivated = true;
                                startWelcomeTimer(58 * 1000);
                                SetupStartScreen();
                            } else {
                                SetupAddValueSession();
                            }
                            break;
                        case 0x32:
                            // Slot 71 is written just before the dialog that shows slots 70 and
                            // 71, so it always holds the current user's name and formatted
                            // balance.
                            onOperation(COMMANDS.DISPLAYBUF, "71," + user.Fullname + " : " + new CurrencyBuilder().Create(user.Balance.Value, false));
                            onOperation(COMMANDS.DIALOG, "0,0,1,3,70,71,0");
                            Thread.Sleep(4000);
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x33:
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x34:
                            onOperation(COMMANDS.DISP_STATUS, string.Empty);
                            break;
                    }
                    break;
                #endregion

                #region 98 (Dalvovia printing selection)
                // The payload after offset 3 is a comma-separated list of 1-based job indices into
                // jobs. "1,3," selects jobs[0] and jobs[2], adding each price with the product's
                // pricing rule. Indices must lie between 1 and jobs.Count.
                case "98":
                    switch(VCCPacket.VCCPacketStruct.data[2]) {
                        case 0x50:
                            bool canPrint = true;
                            byte[] selectionBytes = new byte[VCCPacket.VCCPacketStruct.data.Length - 3];
                            Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, selectionBytes, 0, VCCPacket.VCCPacketStruct.data.Length - 3);
                            List<IJob> jobsToBePrinted = new List<IJob>();
                            int price = 0;
                            string[] tokens = Encoding.ASCII.GetString(selectionBytes).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            for(int i = 0; i < tokens.Length; i++) {
                                int jobIndex = int.Parse(tokens[i].ToString());
                                IJob job = jobs[jobIndex - 1];
                                if (Application.CSProduct == CSProduct.TALLEZO) {
                                    IPriceTable priceTableToUse = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                                    price += new PriceCalculator().GetPrintPriceTallezo(priceTableToUse, job);
                                } else {
                                    price += new PriceCalculator().GetDirectPrintPrice(queue, job);
                                }
                                jobsToBePrinted.Add(job);
                            }

                            // Quota users are checked against quota and Balance users against
                            // balance. QuotaAndBalance users pay from quota if it covers the jobs,
                            // otherwise from balance, and ReducingBalanceType records which one. A
                            // failed check writes a warning into slots 80–83 and shows it. Users
                            // with accounting type None are not checked.
                            if(user.AccountingType == UserAccType.Quota) {
                                if(!CheckQuota(jobsToBePrinted)) {
                                    onOperation(COMMANDS.DISPLAYBUF, "80, Warning");
                                    onOperation(COMMANDS.DISPLAYBUF, "81, ");
                                    onOperation(COMMANDS.DISPLAYBUF, "82, Not enough Quota");
                                    onOperation(COMMANDS.DISPLAYBUF, "83, Total: " + user.Quota.Total.ToString() + " Print: " + user.Quota.Print.ToString() + " Color: " + user.Quota.Color.ToString());
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,82,83");
                                    canPrint = false;
                                }
                            } else if(user.AccountingType == UserAccType.Balance) {
                                if(!CheckBalance(jobsToBePrinted)) {
                                    onOperation(COMMANDS.DISPLAYBUF, "80, Warning");
                                    onOperation(COMMANDS.DISPLAYBUF, "81, ");
                                    onOperation(COMMANDS.DISPLAYBUF, "82, Not enough Balance");
                                    onOperation(COMMANDS.DISPLAYBUF, "83,Your Balance: " + new CurrencyBuilder().Create(user.Balance.Value, false));
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,82,83");
                                    canPrint = false;
                                }
                            } else if(user.AccountingType == UserAccType.QuotaAndBalance) {
                                if(CheckQuota(jobsToBePrinted)) {
                                    user.ReducingBalanceType = ReduceBalanceType.Quota;
                                } else if(CheckBalance(jobsToBePrinted)) {
                                    user.ReducingBalanceType = ReduceBalanceType.Balance;
                                } else {
                                    onOperation(COMMANDS.DISPLAYBUF, "80, Warning");
                                    onOperation(COMMANDS.DISPLAYBUF, "81,Insufficient Quota And Balance");
                                    onOperation(COMMANDS.DISPLAYBUF, "82,Your Balance: " + new CurrencyBuilder().Create(user.Balance.Value, false));
                                    onOperation(COMMANDS.DISPLAYBUF, "83, Total: " + user.Quota.Total.ToString() + " Print: " + user.Quota.Print.ToString() + " Color: " + user.Quota.Color.ToString());
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,82,83");
                                    canPrint = false;
                                }
                            }

                            // For Balance users the dialog shows the total price and the balance
                            // after deducting it: balance 500 and price 120 show 380.
                            if(canPrint) {
                                if(user.AccountingType == UserAccType.Balance) {
                                    onOperation(COMMANDS.DISPLAYBUF, "82,Printjob price: " + new CurrencyBuilder().Create(price, false));
                                    onOperation(COMMANDS.DISPLAYBUF, "83,Your Balance: " + new CurrencyBuilder().Create(user.Balance.Value - price, false));
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,82,83");
                                } else if(user.AccountingType == UserAccType.None) {
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,0");
                                } else if(user.AccountingType == UserAccType.Quota) {
                                    onOperation(COMMANDS.DISPLAYBUF, "82,Printjob price:" + new CurrencyBuilder().Create(price, false));
                                    onOperation(COMMANDS.DISPLAYBUF, "83,Your Balance: " + new CurrencyBuilder().Create(user.Balance.Value - price, false));
                                    onOperation(COMMANDS.DIALOG, "0,0,1,3,80,81,82,83");
                                }
                            }
                            // After any outcome the dialog stays for 4 seconds, then the welcome
                            // cycle restarts.
                            Thread.Sleep(4000);
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        // Deletes the jobs whose 1-based indices follow offset 3, with the
                        // DeletedByUser reason. The count goes into slot 92, so "2,4" shows
                        // "Deleted 2 printjobs".
                        case 0x44:
                            selectionBytes = new byte[VCCPacket.VCCPacketStruct.data.Length - 3];
                            Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, selectionBytes, 0, VCCPacket.VCCPacketStruct.data.Length - 3);
                            List<IJob> jobsToBeDeleted = new List<IJob>();
                            string[] deleteTokens = Encoding.ASCII.GetString(selectionBytes).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            for(int i = 0; i < deleteTokens.Length; i++) {
                                int jobIndex = int.Parse(deleteTokens[i].ToString());
                                jobsToBeDeleted.Add(jobs[jobIndex - 1]);
                            }
                            new JobRemover().DeleteJobsNoSourceLog(jobsToBeDeleted, EcoReason.DeletedByUser);
                            onOperation(COMMANDS.DISPLAYBUF, "92,Deleted " + jobsToBeDeleted.Count + " printjobs");
                            onOperation(COMMANDS.DIALOG, "0,0,1,3,90,92,91");
                            Thread.Sleep(4000);
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x43:
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;

                    }
                    break;
                #endregion

                #region A0 (Escrow Credit)
                // Layout: data[2] is the session end reason, followed by balance digits from
                // offset 3. Their length is data_len - 5, so the last two bytes are not part of
                // the number; with data_len 10, bytes 3 to 7 are read. The value is taken as the
                // new absolute balance, and the difference is logged as an AddBalance activity
                // only if it is positive.
                case "A0":
                    byte[] data = new byte[VCCPacket.VCCPacketStruct.data_len - 5];
                    Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, data, 0, VCCPacket.VCCPacketStruct.data_len - 5);
                    int newBalance = Int32.Parse(Encoding.ASCII.GetString(data));
               
                    Logger.General().Info(ipAddress, "The new balance of user {0} is {1} old balance is {2} ", user.Fullname, newBalance, user.Balance.Value);
                    if(VCCPacket.VCCPacketStruct.data[2] == 0x31) {
                        Logger.General().Info(ipAddress, "Add Value session timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                        Logger.General().Info(ipAddress, "Add Value. Keypad closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x33) {
                        Logger.General().Info(ipAddress, "Add Value. Server closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x34) {
                        Logger.General().Info(ipAddress, "Add Value. Power failure during cycle");
                    }
                    addedValue = newBalance - user.Balance.Value;
                    user.Balance.Value = newBalance;
                    if(addedValue > 0) {
                        DataBase.ActivityFactory.Create(ActivityType.AddBalance, user, addedValue, user.Balance.Value, 0, "Load UP - " + loadUp.IpAddress);
                    }
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                #endregion

                #region C0 (Buy Card Escrow Credit)
                // The LoadUp record is reloaded for each login attempt, and a missing or
                // deactivated record drops the connection. Status '1' is a card read: a known card
                // logs in, and an unknown card is offered for assignment with CARDASSIGN, whose
                // answer comes back as C1. Status '2' carries a PIN; status '3' carries a user
                // name and password.
                case "C0":
                    loadUp = DataBase.LoadUpFactory.FindByIp(ipAddress);
                    if(loadUp != null && loadUp.IsActivated) {
                        if(VCCPacket.VCCPacketStruct.data[2] == 0x31) {
                            cardNumber = getCardNumber();
                            ICardProfile cardProfile = DataBase.CardProfileFactory.FindByOID(loadUp.CardProfileID);
                            if(loadUp.CardProfileID != null && cardProfile != null) {
                                cardNumber = cardProfile.PrepareCardID(loadUp.IpAddress, cardNumber);
                                Logger.General().Info(loadUp.IpAddress, "Changed CardNumber to '{0}' with cardProfile '{1}'", cardNumber, cardProfile.Name);
                            } else {
                                cardNumber = DataBase.CardProfileFactory.PrepareDefaultCardID(loadUp.IpAddress, cardNumber);
                            }
                            if(GetUserByCard(cardNumber)) {
                                handleAuthentication(true);
                            } else {
                                onOperation(COMMANDS.CARDASSIGN, "2322060," + cardNumber);
                            }

                        } else if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                            string userinput = getStringFromResponse();
                            handleAuthentication(GetUserByPin(userinput));
                        } else if(VCCPacket.VCCPacketStruct.data[2] == 0x33) {
                            packetIndex = 3;
                            string username = getCredentials();
                            string pass = getCredentials();
                            // The collector's name and password are compared with the configured
                            // pair. A match is only logged as an event and starts no session. An
                            // empty user name never counts as the collector.
                            if(username == loadUp.Collector[0] && pass == loadUp.Collector[1] && username != string.Empty) {
                                EventLogger.Info("event.user.login.terminal.collector", "LoadUp", loadUp.IpAddress, machineID);
                            } else {
                                handleAuthentication(GetUserByNameAndPass(username, pass));
                            }

                        }
                    } else {
                        DropConnection();
                    }
                    break;
                #endregion

                #region C1 (Card Assign)
                // Status bytes '1' and '2' return the terminal to its idle state. Status '3'
                // carries credentials. On success, the card stored in cardNumber is added to that
                // user, replacing older cards when configured to; slots 100–102 are shown, and
                // then the normal logged-in flow follows. On failure the error slots 30–32 are
                // shown.
                case "C1":
                    switch(VCCPacket.VCCPacketStruct.data[2]) {
                        case 0x31:
                            onOperation(COMMANDS.IDLESTATE, string.Empty);
                            break;
                        case 0x32:
                            onOperation(COMMANDS.IDLESTATE, string.Empty);
                            break;
                        case 0x33:
                            packetIndex = 3;
                            string username = getCredentials();
                            string pass = getCredentials();
                            if(GetUserByNameAndPass(username, pass)) {
                                if(Config.CardAssignOverwritesOldCardIds) {
                                    user.RemoveAllCard();
                                }
                                user.AddCardNumber(cardNumber);
                                EventLogger.Info("event.card_assigned", user.Name, "Terminal", cardNumber);
                                new Authentication().UpdateCardIdThread("Terminal", user, cardNumber, false);
                                onOperation(COMMANDS.DISPLAYBUF, "100," + Text.GetText("load_up.terminal.success", language));
                                onOperation(COMMANDS.DISPLAYBUF, "101," + Text.GetText("load_up.terminal.card_assigned", language));
                                onOperation(COMMANDS.DISPLAYBUF, "102," + user.Fullname);
                                onOperation(COMMANDS.DIALOG, "1,3,1,3,100,101,102");
                                Thread.Sleep(4000);
                                handleAuthentication(true);
                            } else {
                                onOperation(COMMANDS.DIALOG, "1,3,1,3,30,31,32");
                                Thread.Sleep(4000);
                                startWelcomeTimer(58 * 1000);
                                SetupStartScreen();
                            }
                            break;
                    }
                    break;
                #endregion

                #region C2 (LoadUP Copier Session)
                // The digits have the same layout as in A0, but a sign byte follows them at offset
                // 4 + digits length, which skips one byte after the digits. With data_len 10, the
                // digits are bytes 3 to 7 and the sign is byte 9.
                case "C2":
                    if(VCCPacket.VCCPacketStruct.data[2] == 0x31) {
                        Logger.General().Info(ipAddress, "Add Value session timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                        Logger.General().Info(ipAddress, "Add Value. Keypad closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x33) {
                        Logger.General().Info(ipAddress, "Add Value. Server closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x34) {
                        Logger.General().Info(ipAddress, "Add Value. Power failure during cycle");
                    }

                    
        
                    byte[] balanceDigits = new byte[VCCPacket.VCCPacketStruct.data_len - 5];
                    Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, balanceDigits, 0, VCCPacket.VCCPacketStruct.data_len - 5);
         
                    byte[] signByte = new byte[1];
                    Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 4 + balanceDigits.Length, signByte, 0, 1);
                    Thread.Sleep(100);
                    string sign = VCCPacket.byteArrayToString(signByte, 1);
                    // The sign byte's text form is compared with "30" and "31" to pick a minus or
                    // plus sign. The sign is then put in front of the digits: digits "00250" with
                    // "-" parse to -250.
                    if(sign == "30") {
                        sign = "-";
                    } else if(sign == "31") {
                        sign = "+";
                    }
                    int signedBalance = Int32.Parse(sign + Encoding.ASCII.GetString(balanceDigits));
                    Logger.General().Info(ipAddress, "The new balance of user {0} is {1} old balance is {2} ", user.Fullname, signedBalance, user.Balance.Value);
                    // Stored 300 and reported 800 give addedValue 500, which increments
                    // TransactionID and writes an activity with previous balance 300. A reported
                    // -250 gives -550, which is stored without an activity.
                    addedValue = signedBalance - user.Balance.Value;
                    previousBalance = user.Balance.Value;
                    user.SetBalance(signedBalance);
                    if(addedValue > 0) {
                        loadUp.TransactionID++;
                        DataBase.ActivityFactory.Create(ActivityType.AddBalance, user, addedValue, user.Balance.Value, previousBalance, "Load UP - " + loadUp.IpAddress);
                    }
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                #endregion C2

                #region C3 (LoadUP Service Selection)
                // Menu of a LoadUp with an active dispenser: '1' adds value, '2' shows the
                // balance, '3' and 'C' go back, and '4' asks for dispenser status. The ACK to that
                // request continues in SetupBuyCardSession.
                case "C3":
                    switch(VCCPacket.VCCPacketStruct.data[2]) {
                        case 0x31:
                            SetupAddValueSession();
                            break;
                        case 0x32:
                            onOperation(COMMANDS.DISPLAYBUF, "71," + user.Fullname + " : " + new CurrencyBuilder().Create(user.Balance.Value, false));
                            onOperation(COMMANDS.DIALOG, "0,0,1,3,70,71,0");
                            Thread.Sleep(4000);
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x33:
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                        case 0x34:
                            onOperation(COMMANDS.DISP_STATUS, string.Empty);
                            break;
                        case 0x43:
                            startWelcomeTimer(58 * 1000);
                            SetupStartScreen();
                            break;
                    }
                    break;
                #endregion

                #region AE (Dispensing Escrow Credit)
                // data[2] is the dispense outcome. Only a successful dispense ('6') increments
                // TransactionID and records a BuyCard activity, with the card price and an
                // unchanged balance.
                case "AE":
                    if(VCCPacket.VCCPacketStruct.data[2] == 0x31) {
                        Logger.General().Info(ipAddress, "Dispense card session timed out");
                        EventLogger.Info("event.terminal.dispense", "LoadUp", loadUp.IpAddress, machineID, "Dispense card session timed out");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x32) {
                        Logger.General().Info(ipAddress, "Dispense card. Keypad closed session");
                        EventLogger.Info("event.terminal.dispense", "LoadUp", loadUp.IpAddress, machineID, "Dispense card. Keypad closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x33) {
                        Logger.General().Error(ipAddress, "Dispense card. Server closed session");
                        EventLogger.Error("event.terminal.dispense", "LoadUp", loadUp.IpAddress, machineID, "Dispense card. Server closed session");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x34) {
                        Logger.General().Error(ipAddress, "Dispense card. Power failure during cycle");
                        EventLogger.Error("event.terminal.dispense", "LoadUp", loadUp.IpAddress, machineID, "Dispense card. Power failure during cycle");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x35) {
                        Logger.General().Error(ipAddress, "Dispense card. Jam or empty dispenser");
                        EventLogger.Error("event.terminal.dispense", "LoadUp", loadUp.IpAddress, machineID, "Dispense card. Jam or empty dispenser");
                    } else if(VCCPacket.VCCPacketStruct.data[2] == 0x36) {
                        Logger.General().Info(ipAddress, "Dispense card successful");
                        loadUp.TransactionID++;
                        DataBase.ActivityFactory.Create(ActivityType.BuyCard, user, loadUp.CardPrice, user.Balance.Value, user.Balance.Value, "Load UP - " + loadUp.IpAddress);
                    }
                    // Unlike A0 and C2, the remaining escrow runs from offset 3 to data_len with
                    // no trailing bytes excluded. A positive amount, such as "150", is added to
                    // the user's balance and logged as AddBalance.
                    byte[] escrowDigits = new byte[VCCPacket.VCCPacketStruct.data_len - 3];
                    Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, escrowDigits, 0, VCCPacket.VCCPacketStruct.data_len - 3);
                    int credit = Int32.Parse(Encoding.ASCII.GetString(escrowDigits));
                    Logger.General().Info(ipAddress, "Escrow LEFT {0}", credit);
                    previousBalance = user.Balance.Value;
                    if(credit > 0) {
                        user.AddBalance(credit);
                        DataBase.ActivityFactory.Create(ActivityType.AddBalance, user, credit, user.Balance.Value, previousBalance, "Load UP - " + loadUp.IpAddress);
                    }
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                    break;
                    #endregion
            }
        }
        #endregion ProcessOtherReturn       
        #endregion ProcessReturns
        #region UserAuthentication
        #region GetUser
        #region GetUserByPin
        /// <summary>
        /// Gets the user from the database where the user has the identical insertedPin and is activated
        /// </summary>
        /// <param name="pin"> Identification Number of the user</param>
        /// <returns> True if user exists and is activated</returns>
        public bool GetUserByPin(string pin) {
            // Clears user before authenticating, so any failure leaves it null. Auth errors and
            // other exceptions are logged, not thrown. Returns true only when a user was found and
            // that user is activated.
            user = null;
            try {

                user = new Authentication().AuthenticateByPin(pin);
                Logger.General().Info(ipAddress, "Login success: " + user.Name);
                EventLogger.Info("event.user.login.terminal", user.Name, isDalvoVia ? "DalvoVia" : "LoadUp", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
            } catch (AuthException e1) {
                Logger.General().Error(ipAddress, "Login failed for user Exception: " + e1.Message);
            } catch (Exception e) {
                Logger.General().Error(ipAddress, "Auth error " + e.ToString());
            }
            return user != null && user.IsActivated;
        }
        #endregion

        #region GetUserByUser
        /// <summary>
        /// Same pattern as GetUserByPin, but the login uses a user name and password. The boolean
        /// argument is passed to Authentication unchanged.
        /// </summary>
        public bool GetUserByNameAndPass(string username, string pass) {
            user = null;

            try {
                user = new Authentication().AuthenticateByNameAndPass(username, pass, false);
                Logger.General().Info(ipAddress, "Login success: " + user.Name);
                EventLogger.Info("event.user.login.terminal", user.Name, isDalvoVia ? "DalvoVia" : "LoadUp", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
            } catch (AuthException e1) {
                Logger.General().Error(ipAddress, "Login failed for user Exception: " + e1.Message);
            } catch (Exception e) {
                Logger.General().Error(ipAddress, "Auth error " + e.ToString());
            }

            return user != null && user.IsActivated;
        }
        #endregion

        #region GetUserByCard
        /// <summary>
        /// The parameter hides the cardNumber field, so this method does not change the stored card
        /// that C1 later assigns.
        /// </summary>
        public bool GetUserByCard(string cardNumber) {

            user = null;

            try {
                user = new Authentication().AuthenticateByCard(cardNumber);
                Logger.General().Info(ipAddress, "Login success: " + user.Name);
                EventLogger.Info("event.user.login.terminal", user.Name, isDalvoVia ? "DalvoVia" : "LoadUp", isDalvoVia ? dalvoVia.TerminalIp : loadUp.IpAddress, machineID);
            } catch (AuthException e1) {
                Logger.General().Error(ipAddress, "Login failed for user Exception: " + e1.Message);
            } catch (Exception e) {
                Logger.General().Error(ipAddress, "Auth error " + e.ToString());
            }
            return user != null && user.IsActivated;
        }
        #endregion
        #endregion GetUser
        #region preLogin
        #region SetupAuth
        /// <summary>
        /// Sends GLOBALS, then the prompt text in slot 5, then the keypad mode. hideInput chooses
        /// between the password and the user-name prompt and their keypad settings.
        /// </summary>
        public void SetupAuth(bool hideInput) {
            onOperation(COMMANDS.GLOBALS, "2932");
            if (hideInput) {
                onOperation(COMMANDS.DISPLAYBUF, "5,Please enter your password");
                onOperation(COMMANDS.KEYPAD, "3130");
            } else {
                onOperation(COMMANDS.DISPLAYBUF, "5,Please enter your user name");
                onOperation(COMMANDS.KEYPAD, "2130");
            }
        }
        #endregion

        #region SetupPin
        /// <summary>
        /// Prompt text first, then GLOBALS, then the keypad mode, so the text is in place when the
        /// keypad opens.
        /// </summary>
        public void SetupPin() {
            onOperation(COMMANDS.DISPLAYBUF, "5,Please enter your PIN");
            onOperation(COMMANDS.GLOBALS, "2930");
            onOperation(COMMANDS.KEYPAD, "3130");
        }
        #endregion
        #endregion preLogin
        #endregion UserAuthentication

        #region HelperMethods
        /// <summary>
        /// Get's the incoming data on a string format
        /// </summary>
        /// <returns></returns>
        private string getStringFromPacket() {
            // Reads bytes from packetIndex until a comma (0x2c), a 0x1f byte or data_len, and
            // returns each byte as two lowercase hex digits. The separator is skipped, so repeated
            // calls walk through the fields: data "AB,7" read from index 0 gives "4142" and leaves
            // the index at 3.
            StringBuilder returnValue = new StringBuilder();
            while(packetIndex < VCCPacket.VCCPacketStruct.data_len &&
                 VCCPacket.VCCPacketStruct.data[packetIndex] != 0x2c &&
                 VCCPacket.VCCPacketStruct.data[packetIndex] != 0x1f) {
                returnValue.AppendFormat("{0:x2}", VCCPacket.VCCPacketStruct.data[packetIndex++]);
            }
            packetIndex++;
            return returnValue.ToString();
        }
        /// <summary>
        /// Same field scan as getStringFromPacket, but each byte becomes the character with that
        /// code: "bob,pw" read from index 3 of the payload yields "bob", then "pw".
        /// </summary>
        private string getCredentials() {
            StringBuilder returnValue = new StringBuilder();
            while(packetIndex < VCCPacket.VCCPacketStruct.data_len &&
                 VCCPacket.VCCPacketStruct.data[packetIndex] != 0x2c &&
                 VCCPacket.VCCPacketStruct.data[packetIndex] != 0x1f) {
                returnValue.Append((char)VCCPacket.VCCPacketStruct.data[packetIndex++]);
            }
            packetIndex++;

            return returnValue.ToString();
        }
        /// <summary>
        /// Returns everything from offset 3 to data_len as ASCII text. Bytes above 0x7F become '?',
        /// as Encoding.ASCII decodes them.
        /// </summary>
        private string getStringFromResponse() {
            byte[] data = new byte[VCCPacket.VCCPacketStruct.data_len - 3];
            Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, data, 0, VCCPacket.VCCPacketStruct.data_len - 3);
            return Encoding.ASCII.GetString(data);
        }
        
        /// <summary>
        /// Converts the card number from the terminal to 
        /// a string that is used by the server 
        /// </summary>
        /// <returns> The Final cardnumber</returns>
        private string getCardNumber() {
            // Covers the same range as getStringFromResponse, but each byte is turned into the
            // character with that code, so bytes above 0x7F keep their value. Only IOException is
            // caught; errors from BlockCopy reach the caller.
            string cardnumber = string.Empty;
            try {
                byte[] data = new byte[VCCPacket.VCCPacketStruct.data_len - 3];
                Buffer.BlockCopy(VCCPacket.VCCPacketStruct.data, 3, data, 0, VCCPacket.VCCPacketStruct.data_len - 3);
                foreach(byte element in data) {
                    cardnumber = cardnumber + ((char)element).ToString();
                }
            } catch (IOException e) {
                Logger.General().Info(ipAddress, "IOException while reading card. " + e.Message);
            }
            return cardnumber;
        }
        /// <summary>
        /// Initializes the Displaysettings the terminal has to display
        /// </summary>
        private void initDisplayBuffer() {
            // Fills the numbered display slots that later DIALOG commands refer to. Slots 30–32
            // and 60–62 come from the localised texts and the rest are fixed English. Slots 5, 71,
            // 80–83, 92 and 100–102 are rewritten on demand by other methods.
            onOperation(COMMANDS.DISPLAYBUF, "30," + Text.GetText("load_up.terminal.account_error1", language));
            onOperation(COMMANDS.DISPLAYBUF, "31," + Text.GetText("load_up.terminal.account_error2", language));
            onOperation(COMMANDS.DISPLAYBUF, "32," + Text.GetText("load_up.terminal.account_error3", language));
            onOperation(COMMANDS.DISPLAYBUF, "60," + Text.GetText("load_up.terminal.account_disable1", language));
            onOperation(COMMANDS.DISPLAYBUF, "61," + Text.GetText("load_up.terminal.account_disable2", language));
            onOperation(COMMANDS.DISPLAYBUF, "62," + Text.GetText("load_up.terminal.account_disable3", language));

            onOperation(COMMANDS.DISPLAYBUF, "40,Error on release");
            onOperation(COMMANDS.DISPLAYBUF, "41,Not specified target queue");
            onOperation(COMMANDS.DISPLAYBUF, "50,Print Selection Status");
            onOperation(COMMANDS.DISPLAYBUF, "51,You do not have any print");
            onOperation(COMMANDS.DISPLAYBUF, "52,jobs available at this time");
            onOperation(COMMANDS.DISPLAYBUF, "70,Account Information");
            onOperation(COMMANDS.DISPLAYBUF, "80,Printed");
            onOperation(COMMANDS.DISPLAYBUF, "81,Take your prinjobs");
            onOperation(COMMANDS.DISPLAYBUF, "90,Delete print jobs");
            onOperation(COMMANDS.DISPLAYBUF, "91,Your prinjobs was removed");

        }
        #endregion HelperMethods
        #region TerminalProcessing
        /// <summary>
        /// Handles the available data so the terminal gets the correct user interface
        /// Calls user authetication method 
        /// </summary>
        /// <param name="userExists"> Indecator if user is logged in</param>
        private void handleAuthentication(bool userExists) {
            // For a DalvoVia, the user's jobs are loaded and the welcome line written before the
            // copy, print or combined menu opens. For a LoadUp, an active dispenser leads to a key
            // menu whose form depends on the product; otherwise the add-value session opens
            // directly. A failed login shows slots 30–32 for 4 seconds and returns to the start
            // screen.
            if(userExists) {
                if(isDalvoVia) {
                    // jobs is replaced here, so the job indices used by SetupPrinting and the "98"
                    // handler refer to this user's list.
                    jobs = new DalvoViaPrinting(dalvoVia, user).GetJobs(false);
                    onOperation(COMMANDS.DISPLAYBUF, "100," + Text.GetText("load_up.terminal.welcome", language) + user.Fullname);
                    if(dalvoVia.CopyPrint == DalvoViaFunctions.Copy) {
                        SetupCopierMode();
                    } else if(dalvoVia.CopyPrint == DalvoViaFunctions.Print) {
                        SetupPrinting();
                    } else if(dalvoVia.CopyPrint == DalvoViaFunctions.CopyPrint) {
                        onOperation(COMMANDS.KEYPRESSOLD, "100,0,30,0,2");
                    }
                } else {
                    if(Application.CSProduct == CSProduct.MOPS) {
                        if(loadUp.IsDispenserActivated) {
                            onOperation(COMMANDS.KEYPRESS, "60," + user.Fullname + ",1,4");
                        } else {
                            SetupAddValueSession();
                        }
                    } else if(Application.CSProduct == CSProduct.TALLEZO) {
                        if(loadUp.IsDispenserActivated) {
                            onOperation(COMMANDS.DISPLAYBUF, "100,Welcome "+ user.Fullname);
                            onOperation(COMMANDS.KEYPRESSOLD, "100,0,60,0,3");
                        } else {
                            SetupAddValueSession();
                        }
                    }
                }
            } else {
                onOperation(COMMANDS.DIALOG, "1,3,1,3,30,31,32");
                Thread.Sleep(4000);
                startWelcomeTimer(58 * 1000);
                SetupStartScreen();
            }
        }
        #region Send Functions
        /// <summary>
        /// Setup the dalvoVia print screen
        /// </summary>
        private void SetupPrinting() {
            // Without jobs, slots 50–52 are shown; without a target queue, slots 40–41 are shown
            // and an event is logged. Otherwise each job is sent as a LOADPRINT line with its
            // 1-based index, title, pages and price, followed by a DISPLAYPRINT summary that
            // depends on the accounting type.
            Logger.General().Info(ipAddress, "Enabled Printer Cycle");
            if(jobs.Count == 0) {
                onOperation(COMMANDS.DIALOG, "0,0,1,3,50,51,52");
                Thread.Sleep(4000);
                startWelcomeTimer(58 * 1000);
                SetupStartScreen();
            } else {
                if(dalvoVia.TargetQueue.IsNull) {
                    onOperation(COMMANDS.DIALOG, "0,0,1,3,40,41,0");
                    EventLogger.Error("event.terminal.no_target_queue", dalvoVia.TerminalIp);
                    Thread.Sleep(4000);
                    startWelcomeTimer(58 * 1000);
                    SetupStartScreen();
                } else {
                    for(int i = 0; i < jobs.Count; i++) {

                        IJob currentJob = jobs[i];
                        queue = DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue);
                        // Titles of 30 characters or more are cut to their first 30 characters;
                        // shorter titles are sent unchanged.
                        string titel = currentJob.DocumentName.Length < 30 ? currentJob.DocumentName : currentJob.DocumentName.Substring(0, 30);
                        int price = 0;
                        if (Application.CSProduct == CSProduct.TALLEZO) {
                            IPriceTable priceTableToUse = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                            price = new PriceCalculator().GetPrintPriceTallezo(priceTableToUse, currentJob);
                        } else {
                            price = new PriceCalculator().GetDirectPrintPrice(queue, currentJob);
                        }

                        onOperation(COMMANDS.LOADPRINT, (i + 1).ToString() + "," + titel + "," + currentJob.Pages + "," + price);
                    }
                    // Quota matches the second condition first, so the third branch is reached
                    // only by QuotaAndBalance users.
                    if(user.AccountingType == UserAccType.Balance) {
                        onOperation(COMMANDS.DISPLAYPRINT, "1," + jobs.Count + "," + user.Balance.Value + ",60,2,1");
                    } else if(user.AccountingType == UserAccType.None || user.AccountingType == UserAccType.Quota) {
                        onOperation(COMMANDS.DISPLAYPRINT, "1," + jobs.Count + ",0,60,0,1");
                    } else if(user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.QuotaAndBalance) {
                        onOperation(COMMANDS.DISPLAYPRINT, "1," + jobs.Count + "," + user.Balance.Value + ",60,1,1");
                    }
                }
            }

        }



        /// <summary>
        /// Setup the dalvoVia copier screen
        /// </summary>
        private void SetupCopierMode() {
            // VENDING goes first, then a price list taken from the default price table for each of
            // the DalvoVia's price lines, each followed by a comma; values 5 and 10 give "5,10,".
            // Balance and QuotaAndBalance users get these prices and their balance. None and Quota
            // users get zeros, because Quota already matches the second condition.
            onOperation(COMMANDS.VENDING, "100");
            StringBuilder priceValues = new StringBuilder();
            IPriceTable priceTable = DataBase.PriceTableFactory.GetDefault();
            if(priceTable != null) {
                foreach(KeyValuePair<string, PriceType> priceLine in dalvoVia.TalleZoPrices.GetAllPriceLines()) {
                    priceValues.Append(priceTable.GetPriceValue(priceLine.Value).ToString() + ",");
                }
            }
            if(user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
                onOperation(COMMANDS.PRICES, priceValues.ToString());
                Logger.General().Info(ipAddress, priceValues.ToString());
                onOperation(COMMANDS.COPIER, "E,3200," + user.Balance.Value);
            } else if(user.AccountingType == UserAccType.None || user.AccountingType == UserAccType.Quota) {
                onOperation(COMMANDS.PRICES, "0,0,0,0,0,0,0,0");
                onOperation(COMMANDS.COPIER, "E,3200,0");
            } else if(user.AccountingType == UserAccType.Quota) {
                onOperation(COMMANDS.PRICES, "0,0,0,0,0,0,0,0");
                onOperation(COMMANDS.COPIER, "E,3200," + user.Balance.Value);
            }
        }

        /// <summary>
        /// Setup the loadUp add value screeen
        /// </summary>
        private void SetupAddValueSession() {
            // For balance users, sends the transaction strings, the header and footer, and then
            // ADDVALUE. That command carries the absolute balance and a sign flag: 1 when the
            // balance is non-negative, 0 when it is negative, with the full name following it
            // directly. A balance of -250 gives "60,250,2147483647,0" followed by the name. Other
            // users see the slots 60–62 dialog.
            if(user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
                // In a custom format, '/' stands for the current culture's date separator, so a
                // culture that uses '.' puts dots into the date text.
                onOperation(COMMANDS.TRANSACTIONSTRINGS, loadUp.TransactionID + "," + DateTime.Now.ToString("dd/MM/yyyy") + "," + DateTime.Now.ToString("HH:mm:ss") + "," + loadUp.DeviceId + ","+Config.VATValue);
                Thread.Sleep(200);
                LoadHeaderFooter();
                Thread.Sleep(200);
                if(user.Balance.Value >= 0) {
                    onOperation(COMMANDS.ADDVALUE, "60," + user.Balance.Value + ",2147483647,1" + user.Fullname);
                } else {
                    onOperation(COMMANDS.ADDVALUE, "60," + Math.Abs(user.Balance.Value) + ",2147483647,0" + user.Fullname);
                }
            } else {
                onOperation(COMMANDS.DIALOG, "0,0,1,3,60,61,62");
                Thread.Sleep(4000);
                startWelcomeTimer(58 * 1000);
                SetupStartScreen();
            }
        }

        /// <summary>
        /// Setup the loadUp buy card screen
        /// </summary>
        private void SetupBuyCardSession() {
            // Same preamble as SetupAddValueSession: transaction strings, header and footer. It
            // then sends DISPENSE with the card price and the maximum allowed value. Users without
            // a balance see the slots 60–62 dialog and return to the start screen.
            if(user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance) {
                onOperation(COMMANDS.TRANSACTIONSTRINGS, loadUp.TransactionID + "," + DateTime.Now.ToString("dd/MM/yyyy") + "," + DateTime.Now.ToString("HH:mm:ss") + "," + loadUp.DeviceId + "," + Config.VATValue);
                Thread.Sleep(200);
                LoadHeaderFooter();
                Thread.Sleep(200);
                onOperation(COMMANDS.DISPENSE, "1E,120," + loadUp.CardPrice + "," + loadUp.MaxAllowedValue);

            } else {
                onOperation(COMMANDS.DIALOG, "0,0,1,3,60,61,62");
                Thread.Sleep(4000);
                startWelcomeTimer(58 * 1000);
                SetupStartScreen();
            }
        }

        /// <summary>
        /// Sends eleven separate packets: indices 0–7 carry the header lines and 8–10 the footer
        /// lines. Each one passes through SendData's 100 ms delay.
        /// </summary>
        private void LoadHeaderFooter() {
            onOperation(COMMANDS.HEADERFOOTER, "0," + loadUp.HeaderFooter.header1);
            onOperation(COMMANDS.HEADERFOOTER, "1," + loadUp.HeaderFooter.header2);
            onOperation(COMMANDS.HEADERFOOTER, "2," + loadUp.HeaderFooter.header3);
            onOperation(COMMANDS.HEADERFOOTER, "3," + loadUp.HeaderFooter.header4);
            onOperation(COMMANDS.HEADERFOOTER, "4," + loadUp.HeaderFooter.header5);
            onOperation(COMMANDS.HEADERFOOTER, "5," + loadUp.HeaderFooter.header6);
            onOperation(COMMANDS.HEADERFOOTER, "6," + loadUp.HeaderFooter.header7);
            onOperation(COMMANDS.HEADERFOOTER, "7," + loadUp.HeaderFooter.header8);
            onOperation(COMMANDS.HEADERFOOTER, "8," + loadUp.HeaderFooter.footer1);
            onOperation(COMMANDS.HEADERFOOTER, "9," + loadUp.HeaderFooter.footer2);
            onOperation(COMMANDS.HEADERFOOTER, "10," + loadUp.HeaderFooter.footer3);
        }
        #endregion Send Functions
        #region ConvertHex
        /// <summary>
        /// Convert a hex string to a .NET String
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static String ConvertHex(String hexString) {
            // Turns each pair of hex digits into the character with that code, so "313235" becomes
            // "125". Odd-length or non-hex input throws inside the loop, and the method returns an
            // empty string.
            try {
                String ascii = string.Empty;
                for(int i = 0; i < hexString.Length; i += 2) {
                    String hexPair = hexString.Substring(i, 2);
                    uint charCode = System.Convert.ToUInt32(hexPair, 16);
                    char character = System.Convert.ToChar(charCode);
                    ascii += character;
                }
                return ascii;
            } catch(Exception e) {
                Console.WriteLine(e.Message);
            }
            return string.Empty;
        }
        #endregion ConvertHex
        #endregion TerminalProcessing
        #region Checker
        private bool CheckQuota(List<IJob> jobs) {
            string message = string.Empty;
            // The checker's message is discarded; only its yes or no is used.
            return new QuotaChecker().PreDirectPrintReleaseCheck(user, jobs, out message);
        }
        private bool CheckBalance(List<IJob> jobs) {
            int fullPrice = 0;
            foreach (IJob job in jobs) {
                // Copies count as at least 1 and are multiplied by SetCopies when print data is
                // present and nonzero: Copies 0 with SetCopies 3 prices 3 copies.
                int copies = job.Copies < 1 ? 1 : job.Copies;
                if (job.PrintOrNull != null && job.PrintOrNull.SetCopies != 0) {
                    copies *= job.PrintOrNull.SetCopies;
                }
                // Prices depend on queue as last set by SetupPrinting. The summed price of all
                // selected jobs is then compared with the user's balance.
                if (Application.CSProduct == CSProduct.TALLEZO) {
                    IPriceTable priceTableToUse = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                    fullPrice += new PriceCalculator().GetPrintPriceTallezo(priceTableToUse, job.Pages, job.PagesBw, job.PagesColor, copies, job.Color, job.Format);
                } else {
                    fullPrice += new PriceCalculator().GetDirectPrintPrice(queue, job.Pages, job.PagesBw, job.PagesColor, copies, job.Color, job.Duplex, job.Format);
                }
                 
            }
            return new BalanceChecker().HasUserEnoughBalance(user,fullPrice);
        }
        #endregion Checker
        #endregion TERMINALSECTION
    }
}
