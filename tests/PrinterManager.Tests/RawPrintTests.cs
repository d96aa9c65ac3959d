using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Printing;
using quaravan.ToolBox.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>Release of a held job to a network printer over raw TCP (job 7).</summary>
    public class RawPrintTests
    {
        [Fact]
        public void ReleasedPdfJobReachesThePrinterWithTheAddedPjlHeader()
        {
            Spool.Init();
            string pdf = "%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n";
            string file = "raw-" + Guid.NewGuid().ToString("N") + ".SPL";
            File.WriteAllText(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), file), pdf, Encoding.ASCII);

            var printer = new TcpListener(IPAddress.Loopback, 0);
            printer.Start();
            try
            {
                int port = ((IPEndPoint)printer.LocalEndpoint).Port;
                Task<byte[]> received = Task.Run(() =>
                {
                    using (var client = printer.AcceptTcpClient())
                    using (var ms = new MemoryStream())
                    {
                        client.ReceiveTimeout = 20000;
                        client.GetStream().CopyTo(ms);
                        return ms.ToArray();
                    }
                });

                var job = new ReleaseJobInfo
                {
                    JobID = "4711", FileName = file, DeviceIP = "127.0.0.1", ConnectionType = DeviceConnectionType.Raw, RawPort = port,
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = true,
                    Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Ebx,
                    SetColor = "", SetCopies = "", Copies = "1"
                };
                RawPrint.ChangeHeaderAndSend("127.0.0.1", job);

                Assert.True(received.Wait(30000), "the printer received nothing");
                string data = Encoding.ASCII.GetString(received.Result);
                Assert.StartsWith("\u001B%-12345X@PJL ENTER LANGUAGE=PDF\r\n", data);
                Assert.Contains(pdf, data);
                Assert.EndsWith("\u001B%-12345X", data);
            }
            finally
            {
                printer.Stop();
            }
        }

        [Fact]
        public void EncryptedPclXlJobWithNewCopiesLongerThanOneBufferReachesThePrinterWhole()
        {
            Spool.Init();
            // An IPP job (stored encrypted) longer than the read buffer, its copies set anew.
            int bufferSize = Config.RawPrintBufferSize;
            Config.RawPrintBufferSize = 4096;
            byte[] body = new byte[10000];
            for (int i = 0; i < body.Length; i++) body[i] = (byte)('a' + i % 26);
            byte[] data = Encoding.ASCII.GetBytes("\u001B%-12345X@PJL JOB NAME=\"test\"\r\n@PJL ENTER LANGUAGE=PCLXL\r\n").Concat(body).ToArray();
            string file = "raw-" + Guid.NewGuid().ToString("N") + ".IPP";
            FileStream fs;
            using (var cs = Crypter.GetCsEncrypt(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), file), out fs))
                cs.Write(data, 0, data.Length);
            fs.Dispose();

            var printer = new TcpListener(IPAddress.Loopback, 0);
            printer.Start();
            try
            {
                int port = ((IPEndPoint)printer.LocalEndpoint).Port;
                Task<byte[]> received = Task.Run(() =>
                {
                    using (var client = printer.AcceptTcpClient())
                    using (var ms = new MemoryStream())
                    {
                        client.ReceiveTimeout = 20000;
                        client.GetStream().CopyTo(ms);
                        return ms.ToArray();
                    }
                });

                var job = new ReleaseJobInfo
                {
                    JobID = "4712", FileName = file, DeviceIP = "127.0.0.1", ConnectionType = DeviceConnectionType.Raw, RawPort = port,
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = true, Size = data.Length,
                    Pjl = PrintJobLanguage.PCLXL, PjlHeaderType = PjlHeaderType.Hp, DeviceType = DeviceType.Hp,
                    SetColor = "", SetCopies = "2", Copies = "1"
                };
                RawPrint.ChangeHeaderAndSend("127.0.0.1", job);

                Assert.True(received.Wait(30000), "the printer received nothing");
                byte[] got = received.Result;
                Assert.True(got.Length > body.Length && got.Skip(got.Length - body.Length).SequenceEqual(body), "the job's " + got.Length + " bytes do not end with its body");
            }
            finally
            {
                Config.RawPrintBufferSize = bufferSize;
                printer.Stop();
            }
        }
    }
}
