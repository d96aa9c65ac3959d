using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace PrinterManager.Tests
{
    /// <summary>
    /// What every test of this assembly shares: one spool folder (019's SpoolDir and the spooler
    /// stand-in both read QUARAVAN_SPOOL_DIR) and the unencrypted bridge (no key is in the tree).
    /// </summary>
    static class Spool
    {
        public static readonly string Dir;

        static Spool()
        {
            Dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("QUARAVAN_SPOOL_DIR", Dir);
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
        }

        public static void Init() { }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
