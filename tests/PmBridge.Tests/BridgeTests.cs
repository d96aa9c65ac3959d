using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;
using Crypter = quaravan.PmBridge.Misc.Crypter;
using Xunit;

namespace PmBridge.Tests
{
    /// <summary>
    /// Requests and replies through the bridge's own serialization over loopback TCP. The link runs
    /// unencrypted (registry setting CryptDataPrinterManagerCommunication = 0): the tree holds no key.
    /// </summary>
    public class BridgeTests
    {
        public BridgeTests()
        {
            Config.CryptDataPrinterManagerCommunication = false;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Repeats the call while the listener is not up yet (its thread starts late).</summary>
        static T Call<T>(Func<T> call) where T : IResponse
        {
            var watch = Stopwatch.StartNew();
            T response;
            do
            {
                response = call();
                if (response.ErrorCode != BridgeErrorCode.SocketException) break;
                Thread.Sleep(200);
            }
            while (watch.Elapsed < TimeSpan.FromSeconds(20));
            return response;
        }

        [Fact]
        public void DataManagerRequestReachesPrinterManagerHandlerAndReplyComesBack()
        {
            int port = FreePort();
            var handler = new PrinterManagerSide();
            handler.Start(port);
            try
            {
                var response = Call(() => new PrinterManagerBridge("127.0.0.1", port).GetQueueList(new GetQueueListRequest()));

                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.Equal(new List<string> { "Secure", "Direct Ä" }, response.QueueList);
            }
            finally
            {
                handler.Stop();
            }
        }

        [Fact]
        public void PrinterManagerRequestReachesDataManagerHandlerWithMonitorAndSender()
        {
            int port = FreePort();
            var handler = new DataManagerSide();
            handler.Start(port);
            try
            {
                var request = new SetJobStatusRequest { JobId = "job-17", Status = PrintJobStatus.Printed, LastError = "paper jam" };
                var response = Call(() => new DataManagerBridge("127.0.0.1", port, "monitor-oid-1").SetJobStatus(request));

                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.True(response.Ok);
                Assert.Equal("job-17", handler.Received.JobId);
                Assert.Equal(PrintJobStatus.Printed, handler.Received.Status);
                Assert.Equal("paper jam", handler.Received.LastError);
                Assert.Equal("monitor-oid-1", handler.Received.MonitorOid);
                Assert.Equal("monitor-oid-1|127.0.0.1", handler.UpdatedMonitor);
            }
            finally
            {
                handler.Stop();
            }
        }

        [Fact]
        public void MalformedReplyBecomesUnknownResponseError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        stream.Read(new byte[65536], 0, 65536);
                        byte[] reply = Encoding.ASCII.GetBytes("this is no bridge reply");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                var response = new PrinterManagerBridge("127.0.0.1", port).GetQueueList(new GetQueueListRequest());

                Assert.Equal(BridgeErrorCode.UnknownResponse, response.ErrorCode);
                Assert.Empty(response.QueueList);
            }
            finally
            {
                listener.Stop();
                server.Join(5000);
            }
        }

        /// <summary>Writes the bytes in two parts with a pause between, as a slow link delivers them.</summary>
        static void WriteInTwoParts(NetworkStream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length / 2);
            stream.Flush();
            Thread.Sleep(500);
            stream.Write(data, data.Length / 2, data.Length - data.Length / 2);
        }

        [Fact]
        public void ReplyArrivingInTwoPartsIsReadWhole()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        stream.Read(new byte[65536], 0, 65536);
                        WriteInTwoParts(stream, Crypter.Encrypt(new GetQueueListResponse { QueueList = new List<string> { "Secure", "Direct Ä" } }));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                var response = new PrinterManagerBridge("127.0.0.1", port).GetQueueList(new GetQueueListRequest());

                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.Equal(new List<string> { "Secure", "Direct Ä" }, response.QueueList);
            }
            finally
            {
                listener.Stop();
                server.Join(5000);
            }
        }

        [Fact]
        public void RequestArrivingInTwoPartsIsReadWhole()
        {
            int port = FreePort();
            var handler = new DataManagerSide();
            handler.Start(port);
            try
            {
                var request = new SetJobStatusRequest { MonitorOid = "monitor-oid-1", Server = "pm-host", JobId = "job-18", Status = PrintJobStatus.Printed };
                var response = Crypter.ParseResponse<SetJobStatusResponse>(SendInTwoParts(port, Crypter.Encrypt(request)));
                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.True(response.Ok);
                Assert.Equal("job-18", handler.Received.JobId);
            }
            finally
            {
                handler.Stop();
            }
        }

        [Fact]
        public void DataManagerRequestArrivingInTwoPartsIsReadWhole()
        {
            int port = FreePort();
            var handler = new PrinterManagerSide();
            handler.Start(port);
            try
            {
                var response = Crypter.ParseResponse<GetQueueListResponse>(SendInTwoParts(port, Crypter.Encrypt(new GetQueueListRequest())));
                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.Equal(new List<string> { "Secure", "Direct Ä" }, response.QueueList);
            }
            finally
            {
                handler.Stop();
            }
        }

        /// <summary>Sends a message to the listener on port in two parts and reads its reply to the end.</summary>
        private static string SendInTwoParts(int port, byte[] message)
        {
            var watch = Stopwatch.StartNew();
            TcpClient client = null;
            while (client == null)
            {
                try { client = new TcpClient("127.0.0.1", port); }
                catch (SocketException) when (watch.Elapsed < TimeSpan.FromSeconds(20)) { Thread.Sleep(200); }
            }
            string reply = string.Empty;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                WriteInTwoParts(stream, message);
                var buffer = new byte[65536];
                int len;
                while ((len = stream.Read(buffer, 0, buffer.Length)) > 0) reply += Encoding.Default.GetString(buffer, 0, len);
            }
            return reply;
        }
    }
}
