/*
 * Listens on a fixed UDP port for broadcasts and, for each datagram that is large enough, reads a
 * hardware address from it and starts a ConnectedThread for the sender on its own thread. Start
 * runs Listen on a separate thread, where one shared UdpClient is created and read in a loop until
 * it fails. Stop closes that same client from another thread to end the loop. Instances come only
 * through GetInstance, so Start and Stop always act on one shared client. Process runs on the
 * listening thread, so each datagram is handled before the next Receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravan.Terminal.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Terminal.Communication
{
    internal class BootMonitorLoadUp
    {
        private const int port = 2613;

        /// <summary>
        /// Created the first time GetInstance runs and kept for the life of the process.
        /// </summary>
        private static BootMonitorLoadUp bootMonitor;
        /// <summary>
        /// Written by Listen on its own thread and read by Stop; it stays null until Listen binds,
        /// so a Stop before that does nothing.
        /// </summary>
        private UdpClient receivingUdpClient;

        public void Start()
        {
            // Start returns at once; binding and receiving happen only on the new thread.
            new Thread(new ThreadStart(Listen))
            {
                Name = quaravan.ToolBox.Cloud.SmallBusiness.GetNameForThread("Start", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 21)
            }.Start();
        }



        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call; the private constructor leaves this as the only way to get one.
        /// </summary>
        public static BootMonitorLoadUp GetInstance()
        {
            if (bootMonitor == null)
            {
                bootMonitor = new BootMonitorLoadUp();
            }

            return bootMonitor;
        }

        private BootMonitorLoadUp()
        {
        }

        public void Stop()
        {
            if (receivingUdpClient != null)
            {
                // Closing the client makes a Receive blocked in Listen end with an exception,
                // which Listen catches and logs before its thread finishes.
                receivingUdpClient.Close();
                Logger.General("Stop", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 36).Info("BootMonitor", "STOP listening");
            }
        }

        private void Listen()
        {
            try
            {
                try
                {
                    // A bind failure here is reported only through the logs and the event log,
                    // because Start's caller has already returned.
                    receivingUdpClient = new UdpClient(port);
                }
                catch (Exception e)
                {
                    Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 46).Error("BootMonitor", "Port {0} is already in use {1}", new object[] { port, e });

                    quaravan.Core.Misc.EventLogger.Error("event.dm.startup.error", new[] { "Terminal.BootMonitor Port " + port.ToString() + " is already in use " + e.Message, });

                    // Returning leaves receivingUdpClient null, so a later Stop does nothing.
                    return;
                }

                // IPAddress.Any only seeds the endpoint; each Receive replaces it by reference
                // with the sender's address and port, which Process then uses.
                var ipEndPoint = new IPEndPoint(IPAddress.Any, port);

                Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 51).Info("BootMonitor", "START listening on Port '{0}'", new object[] { port });
                try
                {
                    // The loop has no exit of its own; it ends only when Receive or Process
                    // throws, including after Stop closes the client.
                    while (true)
                    {
                        byte[] indata = receivingUdpClient.Receive(ref ipEndPoint);
                        Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 55).Info("BootMonitor", "Received a broadcast from {0}", new object[] { ipEndPoint.ToString() });
                        Process(indata, ipEndPoint);
                    }
                }
                catch (Exception e)
                {
                    // Only an exception whose exact type is SocketException with error code 10048
                    // gets the port-in-use message; every other exception is logged in full.
                    if (typeof(SocketException) == e.GetType() && ((SocketException)e).ErrorCode == 10048)
                    {
                        Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 61).Error("BootMonitor", "Port {0} is already in use", new object[] { port });
                    }
                    else
                    {
                        Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 63).Error("BootMonitor", e);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown by the logging in the handlers above, so the thread
                // never ends with an unhandled exception.
                Logger.General("Listen", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 67).Error(null, e);
            }
        }

        private void Process(byte[] indata, IPEndPoint sender)
        {
            // Datagrams shorter than 256 bytes are dropped, which keeps every fixed offset read
            // below, up to index 255, inside the array.
            if (indata == null || indata.Length < 256)
            {
                Logger.General("Process", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 75).Info("BootMonitor", "Ignoring broadcast of {0} bytes from {1}", new object[] { indata == null ? 0 : indata.Length, sender.ToString() });
                return;
            }

            string mac = getMACAddress(indata);
            Logger.General("Process", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 77).Info("BootMonitor", "MAC Address: {0}", new object[] { mac });

            string gateway = ConvertByteArrayToString(indata, 248);
            string loadUpIP = ConvertByteArrayToString(indata, 252);

            // Building ConnectedThread on a new thread lets Process return at once, so the loop
            // can receive the next datagram; any exception from it is logged on that thread.
            new Thread(new ThreadStart(() =>
            {
                try
                {
                    new ConnectedThread(sender.Address, mac);
                }
                catch (Exception e)
                {
                    Logger.General("Process", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Communication\\BootMonitorLoadUp.cs", 90).Error("BootMonitor", e);
                }
            }))
            {
                Name = Helper.GetLocalDomainName()
            }.Start();
        }

        private string getMACAddress(byte[] byteArray)
        {
            // Reads bytes 28 to 33, writes each as two hex digits with no separators and then
            // upper-cases the result; bytes 00 1a 2b 3c 4d 5e give "001A2B3C4D5E".
            var hex = new StringBuilder(byteArray.Length * 2);

            hex.AppendFormat("{0:x2}", byteArray[28]);
            hex.AppendFormat("{0:x2}", byteArray[29]);
            hex.AppendFormat("{0:x2}", byteArray[30]);
            hex.AppendFormat("{0:x2}", byteArray[31]);
            hex.AppendFormat("{0:x2}", byteArray[32]);
            hex.AppendFormat("{0:x2}", byteArray[33]);

            return hex.ToString().ToUpper();
        }

        private string ConvertByteArrayToString(byte[] byteArray, int index)
        {
            var address = new StringBuilder(byteArray.Length * 2);
            address.AppendFormat("{0}", byteArray[index++].ToString());
            address.AppendFormat(".{0}", byteArray[index++].ToString());
            address.AppendFormat(".{0}", byteArray[index++].ToString());
            address.AppendFormat(".{0}", byteArray[index].ToString());

            return address.ToString();
        }
    }
}
