/*
 * Sends HTML email through System.Net.Mail, using SMTP settings copied from App.Config when an
 * instance is built. Callers collect CC, BCC and attachment entries with the Add methods and then
 * call SendEmail. SendEmail copies them into a MailMessage, sends it, disposes the attachments and
 * logs the outcome. The collected lists are never cleared, so a reused instance sends them again
 * with every later message.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    internal sealed class Smtp
    {
        private string host;
        private int port;
        private bool auth;
        private string login;
        private string password;
        private bool ssl;

        /// <summary>
        /// Duplicates are filtered with List.Contains, which compares strings ordinally, so "A@x"
        /// and "a@x" are both kept.
        /// </summary>
        private List<string> ccs = new List<string>();
        private List<string> bccs = new List<string>();
        private List<string> atts = new List<string>();
        private List<Crypter.CryptoFile> attsEncrypted = new List<Crypter.CryptoFile>();

        /// <summary>
        /// Settings are copied once, so later changes to App.Config do not reach this instance;
        /// login and password stay null when authentication is off.
        /// </summary>
        public Smtp()
        {
            host = App.Config.SmtpHost;
            port = App.Config.SmtpPort;
            auth = App.Config.SmtpAuth;
            ssl = App.Config.SmtpSsl;

            if (auth)
            {
                login = App.Config.SmtpLogin;
                password = App.Config.SmtpPass;
            }
        }

        public void AddCcRecipient(string recipient)
        {
            if (!ccs.Contains(recipient))
            {
                ccs.Add(recipient);
            }
        }

        public void AddBccRecipient(string recipient)
        {
            if (!bccs.Contains(recipient))
            {
                bccs.Add(recipient);
            }
        }

        public void AddAttachement(string attachement)
        {
            if (!atts.Contains(attachement))
            {
                atts.Add(attachement);
            }
        }
        /// <summary>
        /// Calls Crypter.DecryptCsFile before the duplicate check, so the call runs even for an
        /// entry already held. A new result is stored and returned; otherwise a fresh default
        /// CryptoFile is returned and nothing is stored.
        /// </summary>
        public Crypter.CryptoFile AddEncryptedAttachement(string attachement)
        {
            Crypter.CryptoFile cryptoFile = Crypter.DecryptCsFile(attachement);

            if (!attsEncrypted.Contains(cryptoFile))
            {
                attsEncrypted.Add(cryptoFile);
                return cryptoFile;
            }else
            {
                return new Crypter.CryptoFile();
            }
        }

        public void SendEmail(MailAddress from, string subject, string text, params string[] tos)
        {
            string info = string.Empty;

            try
            {
                // info is assembled first so that a failure at any later step can be logged with
                // the host, recipients and subject.
                info += $" ({host}:{port}" + (ssl ? " SSL" : "") + ")";
                info += " to " + String.Join(",", tos) + ". ";
                info += "Subject: " + subject;

                MailMessage email = new MailMessage
                {
                    From = from,
                    Subject = subject,
                    Body = text,
                    IsBodyHtml = true,
                };

                // MailAddressCollection.Add throws FormatException on a malformed address; the
                // catch block below logs it and rethrows it.
                new List<string>(tos).ForEach(to =>
                {
                    email.To.Add(to);
                });

                ccs.ForEach(cc =>
                {
                    email.CC.Add(cc);
                });

                bccs.ForEach(bcc =>
                {
                    email.Bcc.Add(bcc);
                });

                atts.ForEach(att =>
                {
                    email.Attachments.Add(new Attachment(att));
                });

                attsEncrypted.ForEach(att =>
                {
                    email.Attachments.Add(new Attachment(att.CryptoStream, att.FileNameWithExtension));
                });

                using (var smtpClient = new SmtpClient(host, port))
                {
                    if (auth)
                    {
                        smtpClient.Credentials = new System.Net.NetworkCredential(login, password);
                    }
                    smtpClient.EnableSsl = ssl;
                    smtpClient.Send(email);
                }

                // Disposing releases the files and streams held by the attachments, including the
                // CryptoStream of each encrypted one.
                new List<Attachment>(email.Attachments).ForEach(att =>
                {
                    att.Dispose();
                });

                Logger.System().Info("Succesfully sent email" + info);
            }
            catch (Exception e)
            {
                Logger.System().Error("Couldn't sent email" + info + " Exception: " + e);
                // Logged first, then rethrown, so the caller still sees the failure.
                throw e;
            }
        }

        private class SimpleSmtpClient : SmtpClient
        { }
    }
}
