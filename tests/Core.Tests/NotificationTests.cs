using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Misc;
using quaravan.Core.Util.Checker;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class NotificationTests
    {
        /// <summary>Takes one mail on a loopback port, speaking as much SMTP as the client needs; returns the envelope and data.</summary>
        static Task<string> ReceiveOneMail(TcpListener listener)
        {
            return Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    client.ReceiveTimeout = 10000;
                    var mail = new StringBuilder();
                    writer.WriteLine("220 sink");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            while ((line = reader.ReadLine()) != "." && line != null)
                                mail.AppendLine(line);
                        }
                        else
                            mail.AppendLine(line);
                        writer.WriteLine(verb == "QUIT" ? "221 bye" : "250 ok");
                        if (verb == "QUIT")
                            break;
                    }
                    return mail.ToString();
                }
            });
        }

        [Fact]
        public void AUserNotificationIsMailedFromItsTemplateWithThePlaceholdersFilled()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var config = TestConfigFactory.Register();
                config.Values["SmtpHost"] = "127.0.0.1";
                config.Values["SmtpPort"] = ((IPEndPoint)listener.LocalEndpoint).Port;
                config.Values["SmtpAuth"] = 0;
                config.Values["EmailFrom"] = "print@example.org";
                var template = new Fake<IMailTemplate>().Set("IsEnabled", true).Set("Subject", "Job deleted")
                    .Set("HtmlData", "Dear ::fullname_default, your job on ::queuename_default was deleted.").Object;
                SchedulerTests.Register(
                    ("mailTemplateFactory", new Fake<IMailTemplateFactory>().On("FindByContext", a => template).Object),
                    ("ebxSessionFactory", new Fake<IEbxSessionFactory>().Object));
                IUser anna = new Fake<IUser>().Set("Name", "anna").Set("Fullname", "Anna Berg").Set("EmailAddresses", new List<string> { "anna@example.org" })
                    .Set("Aliases", new List<string>()).Set("Balance", new Fake<IBalance>().Object).Set("Quota", new QuotaChecker.Quota()).Object;

                Task<string> received = ReceiveOneMail(listener);
                Notification.SendOrCreateNotification(anna, "not used", MailTemplateHelper.EMailTemplateContext.template_error_directprint_job_deleted,
                    null, null, "floor-2", null);

                Assert.True(received.Wait(TimeSpan.FromSeconds(15)));
                string mail = received.Result;
                Assert.Contains("RCPT TO:<anna@example.org>", mail);
                Assert.Contains("Subject: Job deleted", mail);
                Assert.Contains("Dear Anna Berg, your job on floor-2 was deleted.", mail);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ALowBalanceIsWarnedAboutOnceByMail()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var config = TestConfigFactory.Register();
                config.Values["SmtpHost"] = "127.0.0.1";
                config.Values["SmtpPort"] = ((IPEndPoint)listener.LocalEndpoint).Port;
                config.Values["SmtpAuth"] = 0;
                config.Values["EmailFrom"] = "print@example.org";
                SchedulerTests.Register(("mailTemplateFactory", new Fake<IMailTemplateFactory>().Object));
                IBalance balance = new Fake<IBalance>().Set("Warning", true).Set("Value", 50).Set("WarnLimit", 100).Object;
                IUser anna = new Fake<IUser>().Set("Name", "anna").Set("EmailAddresses", new List<string> { "anna@example.org" }).Set("Balance", balance).Object;

                Task<string> received = ReceiveOneMail(listener);
                quaravan.Core.Util.BalanceQuotaWarning.BalanceWarning(anna);
                Assert.True(received.Wait(TimeSpan.FromSeconds(15)));
                Assert.Contains("RCPT TO:<anna@example.org>", received.Result);
                Assert.Contains("Dear anna, your balance is", received.Result);
                Assert.True(balance.HasAlreadyWarned);

                // Already warned: no second mail (a send would wait for the silent sink).
                Assert.True(Task.Run(() => quaravan.Core.Util.BalanceQuotaWarning.BalanceWarning(anna)).Wait(TimeSpan.FromSeconds(5)));
                Assert.False(listener.Pending());
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
