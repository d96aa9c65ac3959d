using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>Jobs received over IPP (job 4): what the IPP server leaves, taken on by the PrinterManager.</summary>
    [Collection("DataManager")] // the DataManager address is one setting of the process
    public class IppJobTests
    {
        readonly Link link;
        public IppJobTests(Link link) { this.link = link; }

        [Fact]
        public void IppJobLeftByTheServerIsReportedAndMovedAndRemovedFromTheServersList()
        {
            Spool.Init();
            string ippServer = @"HKEY_LOCAL_MACHINE\SOFTWARE" + (IntPtr.Size == 8 ? @"\Wow6432Node" : "") + @"\bririTo\PrinterManager\IPPServer";
            string queue = "ipp-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Registry.SetValue(ippServer + @"\Queues", queue, QueueType.Virtual.ToString());
            byte[] data = JobAnalysisTests.PclXlJob();
            IppJob ippJob = Store(queue, "bob", data, out string id);

            var dataManager = link.Use();
            dataManager.MoveTo = "V" + id;
            // What IppServerHandler does for each job it finds in the server's list.
            JobHandler.ProcessNewIppJob(ippJob);

            Assert.NotNull(dataManager.NewJob);
            var job = dataManager.NewJob.JobInfo;
            Assert.True(job.IsIpp);
            Assert.Equal(queue, job.QueueName);
            Assert.Equal("bob", job.JobOwner);
            Assert.True(job.IsDuplex);
            Assert.Equal(data.Length, job.Size);

            FileStream file;
            Assert.Equal(data, Crypter.GetDecryptedCryptoStreamAsMemoryStream(Crypter.GetCsDecrypt(SpoolDir.GetVirtualSpoolDirectory() + "\\V" + id + ".IPP", out file)).ToArray());
            file.Dispose();
            Assert.Null(Registry.GetValue(ippServer + @"\Jobs", id, null));
        }

        [Fact]
        public void StopEndsTheIppServerWatchdog()
        {
            // An instance as Init leaves it, its health check looping (Init starts it after 60 s).
            var starter = Activator.CreateInstance(typeof(IppServerStarter), true);
            typeof(IppServerStarter).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, starter);
            var check = new Thread(() => typeof(IppServerStarter).GetMethod("Check", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(starter, null)) { IsBackground = true };
            check.Start();

            IppServerStarter.Stop();

            Assert.True(check.Join(20000), "the health check still runs after Stop and would start the server again");
        }

        /// <summary>As the IPP server stores a Print-Job: the document encrypted, its attributes as JSON.</summary>
        internal static IppJob Store(string queue, string owner, byte[] data, out string id)
        {
            string ippServer = @"HKEY_LOCAL_MACHINE\SOFTWARE" + (IntPtr.Size == 8 ? @"\Wow6432Node" : "") + @"\bririTo\PrinterManager\IPPServer";
            id = "J" + new Random().Next(1000000, 9999999);
            FileStream file;
            using (var cs = Crypter.GetCsEncrypt(SpoolDir.GetVirtualSpoolDirectory() + "\\" + id + ".ipp", out file))
                cs.Write(data, 0, data.Length);
            file.Dispose();
            string json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "job-name", "slides" }, { "attributes-charset", "utf-8" }, { "job-printer-uri", "ipp://127.0.0.1:631/" + queue },
                { "requesting-user-name", owner }, { "attributes-natural-language", "en" }, { "sender-ip-address", "127.0.0.1" },
                { "submission-time", DateTime.Now.ToString("o") }, { "size", data.Length }, { "duplex", "two-sided-long-edge" },
                { "copies", "2" }, { "color-mode", "monochrome" }, { "pages-count", 2 }
            });
            Registry.SetValue(ippServer + @"\Jobs", id, new[] { json }, RegistryValueKind.MultiString);
            return IppJob.ParseFromDb(id, json);
        }
    }
}
