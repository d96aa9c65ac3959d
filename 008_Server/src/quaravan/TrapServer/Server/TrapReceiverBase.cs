/*
 * Receives SNMP traps over IPv4 UDP and hands each decoded trap to a subclass. Start launches a
 * named thread running Listen. Listen binds to the port from GetPort, blocks on ReceiveFrom and
 * queues each datagram to the thread pool for Process. Process drops senders listed in TrapFilter,
 * decodes version 1 or version 2 packets into a Trap, optionally logs it, then calls ProcessTrap.
 * Stop disposes the socket, which makes the blocked receive throw and ends the loop.
 */
using quaravan.TrapServer.Log;
using quaravan.ToolBox.Cloud;
using SnmpSharpNet;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace quaravan.TrapServer.Server {
    public abstract class TrapReceiverBase {

        /// <summary>
        /// Set by the listen thread and read by Stop. It stays null until Listen creates it, so
        /// calling Stop earlier does nothing.
        /// </summary>
        Socket socket;

        /// <summary>
        /// Starts the listening process on the UDP port given by GetPort
        /// </summary>
        public void Start() {
            // Returns at once. Setup failures such as a busy port are reported through
            // EventLogError on the listen thread, not to the caller.
            Thread listenThread = new Thread(Listen){Name = SmallBusiness.GetNameForThread("Start")};
            listenThread.Start();
            return;
        }

        /// <summary>
        /// Stop the listening process
        /// </summary>
        public void Stop() {
            if(socket != null) {
                try {
                    // Any error from disposing is ignored so that Stop always logs and returns.
                    socket.Dispose();
                }
                catch {
                }
                Logger.System().Info("STOP listening");
            }
        }

        /// <summary>
        /// Listening process uses classes SnmpV1TrapPacket and SnmpV2Packet 
        /// for decoding the data
        /// </summary>
        void Listen() {
            // Starts at -1 so the port message still has a value if GetPort itself throws.
            int port = -1;
            try {
                port = GetPort();

                // Create socket and bind to address for receiving.
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                EndPoint ep = new IPEndPoint(IPAddress.Any, port);
                socket.Bind(ep);

                // Disable timeout processing. Just block until packet is received 
                socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout,0);
                Logger.System().Info("START listening on Port '{0}'",port);

                // Start main listening / receive trap loop
                while(true) {
                    try {
                        // Wait for any trap 
                        byte[] indata = new byte[16*1024];
                        // 16KB receive buffer should be good enough for a trap
                        // 484 bytes is probably sufficient too
                        EndPoint sender = new IPEndPoint(IPAddress.Any,0);
                        // A new buffer is needed on each pass because the queued work item keeps
                        // indata. Reusing one buffer would let the next receive overwrite a packet
                        // before Process reads it.
                        int inlen = socket.ReceiveFrom(indata,ref sender);
                        // Packets are handled on pool threads, so ProcessTrap may run in parallel
                        // and out of arrival order.
                        ThreadPool.QueueUserWorkItem(_=>{
                            try {
                                Process(inlen,indata,sender);
                            }
                            catch(Exception ex) {
                                Logger.System().Error(ex);
                            }
                        });
                    }
                    catch (Exception ex) {
                        // Any receive error ends the loop and the thread for good, including the
                        // one caused by Stop disposing the socket.
                        Logger.System().Error(ex);
                        break;
                    }
                }
            }
            catch(Exception ex) { 
                // Loop errors are caught inside, so this catch only sees setup failures. Only a
                // port conflict at Bind gets its own message.
                if(ex.GetType()==typeof(SocketException) && ((SocketException)ex).ErrorCode == (int)SocketError.AddressAlreadyInUse) {
                    Logger.System().Error("Port {0} is already in use",port);
                    EventLogError("event.trapreceiver.start.failed",$"Port {port} is already in use");
                }
                else {
                    Logger.System().Error(ex);
                    EventLogError("event.trapreceiver.start.failed",ex.ToString());
                }

            }

        }

        void Process(int inlen,byte[] indata,EndPoint sender) {
            try { 
                Trap trap = null;
                var ip = "";
                if(inlen>0) {
                    string[] hostAndPort = sender.ToString().Split(':');
                    ip = hostAndPort[0];
                    // A sender found in the filter is dropped silently, with no log entry.
                    if(!string.IsNullOrEmpty(TrapFilter()) && FilterContains(TrapFilter(), ip)) {
                        return;
                    }

                    // Check protocol version int 
                    int ver = SnmpPacket.GetProtocolVersion(indata,inlen);
                    // Every version other than 1 is decoded as version 2. A PDU that is not a
                    // V2Trap is logged and dropped.
                    if(ver==(int)SnmpVersion.Ver1) {
                        // Parse SNMP Version 1 TRAP packet
                        SnmpV1TrapPacket pkt = new SnmpV1TrapPacket();
                        pkt.decode(indata,inlen);

                        trap = new Trap(ip,pkt.Pdu.VbList);
                    }
                    else {
                        // Parse SNMP Version 2 TRAP packet
                        SnmpV2Packet pkt = new SnmpV2Packet();
                        pkt.decode(indata,inlen);
                        if(pkt.Pdu.Type != PduType.V2Trap) {
                            Logger.System().Error("NOT a SNMPv2 trap");
                        }
                        else {
                            trap = new Trap(ip,pkt.Pdu.VbList);
                        }
                    }                
                }
                else if(inlen==0) {
                    Logger.System().Error("Zero length packet received.");
                }
                // trap is still null for a zero-length packet or a non-trap PDU, so nothing is
                // forwarded.
                if(trap!=null) {
                    if(LogTrap()) {
                        Logger.General().Info(trap.IpAddress,"Details for Trap:");
                        Logger.General().Info(trap.IpAddress,trap.GetTrapLogLines());
                    }
                    ProcessTrap(ip,trap);
                }

            }
            catch (Exception ex) {
                Logger.System().Error(ex);
            }
        }


        static bool FilterContains(string filter, string ip) {
            int i = filter.IndexOf(ip, StringComparison.Ordinal);
            while(i >= 0) {
                int end = i + ip.Length;
                bool startOk = i == 0 || !(char.IsDigit(filter[i-1]) || filter[i-1] == '.');
                bool endOk = end == filter.Length || !(char.IsDigit(filter[end]) || filter[end] == '.');
                if(startOk && endOk) {
                    return true;
                }
                // Searching again from i + 1 finds every later occurrence, including overlapping
                // ones.
                i = filter.IndexOf(ip, i + 1, StringComparison.Ordinal);
            }
            return false;
        }

        protected abstract int GetPort();

        protected abstract bool LogTrap();
        protected abstract string TrapFilter();
        protected abstract void EventLogError(string i18nKey,params string[] values);
        /// <summary>
        /// Called from thread-pool threads, possibly for several traps at once.
        /// </summary>
        protected abstract void ProcessTrap(string ip,Trap trap);
    }
}
