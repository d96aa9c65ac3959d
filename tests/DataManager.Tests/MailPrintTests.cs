using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using EF.DataManager.Service;
using MailKit;
using MailKit.Security;
using MimeKit;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Misc;
using quaravan.WebServer;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Writer;
using Xunit;
using DB = quaravan.Core.DB.DataBase;

namespace DataManager.Tests
{
    public partial class DataManagerStartTests
    {
        /// <summary>
        /// Mail print from the DataManager's own start: Debian's dovecot on loopback holds an IMAP and a
        /// POP3 mailbox with the same four mails (known user's 2-page PDF, unknown sender's 3-page PDF,
        /// known user's mail without attachment, known user's 1-page PDF). Mail print needs the
        /// professional version: the test begins behind the licence check, as a trial with it.
        /// </summary>
        [Fact]
        public void MailPrint_MailedPdfsBecomeHeldJobsOfTheirSenders_OverImapAndPop3()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 8), known = "known-" + run + "@mail.test";
            string dir = Path.Combine(Path.GetTempPath(), "mailprint-" + run);
            int imapPort = FreePort(), pop3Port = FreePort();
            Directory.CreateDirectory(Path.Combine(dir, "mail"));
            Process.Start("chmod", "1777 \"" + Path.Combine(dir, "mail") + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(dir, "users"), "imapbox:{PLAIN}pw-imap\npopbox:{PLAIN}pw-pop\n");
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), string.Join("\n",
                "base_dir = " + dir + "/run", "state_dir = " + dir + "/state", "log_path = " + dir + "/dovecot.log",
                "protocols = imap pop3", "listen = 127.0.0.1", "ssl = no", "disable_plaintext_auth = no",
                "mail_location = maildir:" + dir + "/mail/%u", "pop3_uidl_format = %08Xu%08Xv",
                "passdb {", "driver = passwd-file", "args = scheme=PLAIN " + dir + "/users", "}",
                "userdb {", "driver = static", "args = uid=nobody gid=nogroup home=" + dir + "/mail/%u", "}",
                "service imap-login {", "chroot =", "inet_listener imap {", "port = " + imapPort, "}", "inet_listener imaps {", "port = 0", "}", "}",
                "service pop3-login {", "chroot =", "inet_listener pop3 {", "port = " + pop3Port, "}", "inet_listener pop3s {", "port = 0", "}", "}",
                "service anvil {", "chroot =", "}", ""));
            Process dovecot = Process.Start(new ProcessStartInfo("dovecot", "-F -c \"" + Path.Combine(dir, "dovecot.conf") + "\"") { UseShellExecute = false });
            var app = new DataManagerApplication();
            IMailPrint imap = null, pop3 = null;
            try
            {
                WaitFor(() => Listens(imapPort) && Listens(pop3Port), 30, "dovecot to listen");
                app.RegisterFactories();
                DB.UserFactory.Create("mail-" + run, UserCreatorType.INTERNAL).PrimaryEmail = known;
                foreach (string box in new[] { "imapbox", "popbox" })
                {
                    Deliver(imapPort, box, known, Pdf(2));
                    Deliver(imapPort, box, "stranger-" + box + run + "@mail.test", Pdf(3));
                    Deliver(imapPort, box, known, null);
                    Deliver(imapPort, box, known, Pdf(1));
                }

                IMonitor monitor = DB.MonitorFactory.Create("localhost", DB.MonitorFactory.LocalHostIp, 9100);
                IQueue imapQueue = DB.QueueFactory.Create(monitor, "Mail-IMAP-" + run, QueueType.Virtual);
                IQueue pop3Queue = DB.QueueFactory.Create(monitor, "Mail-POP3-" + run, QueueType.Virtual);
                imap = DB.MailPrintFactory.Create("imap-" + run, MailPrintProtocol.IMAP, imapQueue);
                imap.Imap.Hostname = "127.0.0.1"; imap.Imap.Port = imapPort; imap.Imap.Username = "imapbox"; imap.Imap.Password = "pw-imap";
                // unknown senders: refused on IMAP (the default), made users on POP3
                pop3 = DB.MailPrintFactory.Create("pop3-" + run, MailPrintProtocol.POP3, pop3Queue);
                pop3.Pop3.Hostname = "127.0.0.1"; pop3.Pop3.Port = pop3Port; pop3.Pop3.Username = "popbox"; pop3.Pop3.Password = "pw-pop";
                pop3.CreateNewUser = true;
                imap.Enabled = pop3.Enabled = true;
                Config.MailPrintDeleteMail = true;
                Config.MailPrintWait = 1000;

                app.Start();
                // a trial installation with the professional version
                var installation = Installation.GetInstance();
                typeof(Installation).GetField("mode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(installation, Installation.Mode.Trial);
                typeof(Installation).GetField("pro", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(installation, true);

                WaitFor(() => DB.JobFactory.GetAllForQueue(imapQueue).Count(j => j.Pages > 0) == 2 && DB.JobFactory.GetAllForQueue(pop3Queue).Count(j => j.Pages > 0) == 3
                    && Count(imapPort, "imapbox") == 0 && Count(imapPort, "popbox") == 0, 90, "the mails to become jobs and leave the mailboxes");
                Assert.Equal(new[] { "mail-" + run + ":1", "mail-" + run + ":2" }, Jobs(imapQueue));
                Assert.Null(DB.UserFactory.FindByMailAddress("stranger-imapbox" + run + "@mail.test"));
                IUser stranger = DB.UserFactory.FindByMailAddress("stranger-popbox" + run + "@mail.test");
                Assert.Equal(new[] { "mail-" + run + ":1", "mail-" + run + ":2", stranger.Name + ":3" }.OrderBy(s => s), Jobs(pop3Queue));
            }
            finally
            {
                Process.Start("kill", "-TERM " + dovecot.Id).WaitForExit();
                dovecot.WaitForExit(10000);
                if (imap != null) imap.Enabled = false;
                if (pop3 != null) pop3.Enabled = false;
                // the servers on the fixture's ports (Stop() also shuts the database down, and its process search now
                // and then crashed the test host with a stack overflow in Mono)
                try { WebServers.GetInstance().Stop(); PrinterManagerRequestHandler.GetInstance().Stop(); app.StopPopupServer(); app.StopCardServer(); app.StopHpService(); } catch (Exception) { }
                try { Directory.Delete(dir, true); } catch (Exception) { }
            }
        }

        private static string[] Jobs(IQueue queue)
        {
            return DB.JobFactory.GetAllForQueue(queue).Select(j => j.UserName + ":" + j.Pages).OrderBy(s => s).ToArray();
        }

        private static byte[] Pdf(int pages)
        {
            var builder = new PdfDocumentBuilder();
            for (int i = 0; i < pages; i++) builder.AddPage(PageSize.A4);
            return builder.Build();
        }

        private static MailKit.Net.Imap.ImapClient Mailbox(int port, string user)
        {
            var client = new MailKit.Net.Imap.ImapClient();
            client.Connect("127.0.0.1", port, SecureSocketOptions.None);
            client.Authenticate(user, user == "imapbox" ? "pw-imap" : "pw-pop");
            client.Inbox.Open(FolderAccess.ReadWrite);
            return client;
        }

        private static void Deliver(int port, string user, string from, byte[] pdf)
        {
            var body = new BodyBuilder { TextBody = "please print" };
            if (pdf != null) body.Attachments.Add("document.pdf", pdf, new ContentType("application", "pdf"));
            var message = new MimeMessage { Subject = "print " + from, Body = body.ToMessageBody() };
            message.From.Add(MailboxAddress.Parse(from));
            message.To.Add(MailboxAddress.Parse(user + "@mail.test"));
            using (var client = Mailbox(port, user)) client.Inbox.Append(message);
        }

        private static int Count(int port, string user)
        {
            using (var client = Mailbox(port, user)) return client.Inbox.Count;
        }
    }
}
