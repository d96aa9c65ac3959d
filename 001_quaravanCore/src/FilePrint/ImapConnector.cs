/*
 * Reads mail-print messages from an IMAP inbox through the Aspose.Email ImapClient and returns
 * those that pass MailConnector.CheckMail. Both constructors only configure the client: host,
 * port, credentials, implicit SSL or none, and a timeout from the config. GetMessages lists the
 * inbox and fetches the messages it needs. It may mark every listed message for deletion and
 * commit that at the end. It disposes the client when it finishes, on success and on error alike.
 * When an exception text contains ImapBadError, the result is read as an empty mailbox, here and
 * in MailConnector.TestConnection.
 */
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace quaravan.Core.FilePrint
{
    public sealed class ImapConnector : MailConnector
    {
        private readonly ImapClient client;
        /// <summary>
        /// Matched as a substring of exception messages, not compared in full.
        /// </summary>
        public static string ImapBadError = "BAD Error in IMAP command FETCH: Invalid messageset";

        public ImapConnector(string host, int port, string username, string password, bool ssl)
        {
            client = new ImapClient();
            client.Host = host;
            client.Port = port;
            client.Username = username;
            client.Password = password;
            if (ssl)
            {
                client.SecurityOptions = SecurityOptions.SSLImplicit;
            }
            else
                client.SecurityOptions = SecurityOptions.None;

            client.Timeout = Config.MailPrintImapTimeout;
        }

        public ImapConnector(IMailPrint mailPrint)
        {
            client = new ImapClient();
            client.Host = mailPrint.Imap.Hostname;
            client.Port = mailPrint.Imap.Port;
            client.Username = mailPrint.Imap.Username;
            client.Password = mailPrint.Imap.Password;
            if (mailPrint.Imap.Ssl)
            {
                client.SecurityOptions = SecurityOptions.SSLImplicit;
            }
            else
                client.SecurityOptions = SecurityOptions.None;

            client.Timeout = Config.MailPrintImapTimeout;
        }

        /// <summary>
        /// Returns the number of listed messages, or -1 when the listing is null. TestConnection
        /// treats -1 as failure.
        /// </summary>
        public int TestServer()
        {
            var list = client.ListMessages();
            return list?.Count ?? -1;
        }
        /// <summary>
        /// Returns the fetched messages that CheckMail accepted. A maxAttachmentCount of zero or
        /// less means no attachment limit.
        /// </summary>
        public List<MailMessage> GetMessages(IMailPrint mailPrint, int maxAttachmentCount)
        {
            var list = new List<MailMessage>();
            string processName = string.Empty;


            try
            {
                processName = mailPrint.Name;
                client.SelectFolder("Inbox");
                var messageList = client.ListMessages();
                int count = 0;
                foreach (ImapMessageInfo info in messageList)
                {

                    // The pattern matches digits in braces, such as "{12}", in the listed subject.
                    // When it matches, the full message is fetched first and its own Subject is
                    // the one checked.
                    Regex regex = new Regex("{\\d+}");
                    Match match = regex.Match(info.Subject);
                    string subject;
                    MailMessage message = null;

                    if (match.Success)
                    {
                        try
                        {
                            message = client.FetchMessage(info.SequenceNumber);
                        }
                        catch (Exception ex)
                        {

                            Logger.General().Error(processName, ex);

                            EventLogger.Error("event.mailprint.exception", processName, ex.Message);
                        }
                        // If that fetch failed, the subject from the listing is used instead.
                        subject = message != null ? message.Subject : info.Subject;
                    }
                    else
                    {
                        subject = info.Subject;
                    }

                    if (CheckMail(info.From.Address, subject, info.Size, mailPrint))
                    {
                        // This skips a second fetch when the message was already loaded for its
                        // subject.
                        if (message == null)
                        {
                            try
                            {
                                message = client.FetchMessage(info.SequenceNumber);
                            }
                            catch (Exception ex)
                            {
                                Logger.General().Error(processName, ex);

                                EventLogger.Error("event.mailprint.exception", processName, ex.Message);
                            }
                        }

                        if (message != null)
                        {
                            list.Add(message);
                            // Counts attachments rather than messages. With a limit of 5, messages
                            // with 3 and then 2 attachments end the loop after the second one.
                            count += message.Attachments.Count;
                        }
                    }

                    // When enabled, every listed message reaches this line and is marked for
                    // deletion: accepted or rejected, and even if its fetch failed. The deletions
                    // take effect at CommitDeletes.
                    if (Config.MailPrintDeleteMail)
                    {
                        client.DeleteMessage(info.SequenceNumber);
                    }

                    if (maxAttachmentCount > 0 && count >= maxAttachmentCount)
                        break;
                }
                if (Config.MailPrintDeleteMail)
                {
                    client.CommitDeletes();
                }
                // On this path, CommitDeletes runs before Dispose, so the marked deletions are
                // committed first.
                client.Dispose();
            }
            catch (Exception ex)
            {
                try
                {
                    client.Dispose();
                }
                catch (Exception)
                { }

                // This error returns whatever was collected so far instead of throwing, and logs
                // it as info.
                if (ex.Message.Contains(ImapBadError))
                {
                    Logger.General().Info(processName, "Error means that there are no messages. " + ex.Message);
                    return list;
                }

                Logger.General().Error(processName, ex);

                EventLogger.Error("event.mailprint.exception", processName, ex.Message);

                // All other errors are logged and passed on to the caller.
                throw ex;
            }
            return list;
        }
    }
}
