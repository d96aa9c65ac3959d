// Stand-in for Aspose.Email (paid, not served): the members quaravan.Core's mail print calls.
// Messages are parsed and written with the served MimeKit; IMAP and POP3 mailboxes are read with
// the served MailKit. Exchange Web Services have no served client: GetEWSClient throws, so the
// Exchange and Exchange Online mail print report the mailbox as unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using MailKit;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace Aspose.Email
{
    public class License
    {
        /// <summary>The licence is read but not checked: the stand-in has no licensed features.</summary>
        public void SetLicense(Stream licenseStream)
        {
            new StreamReader(licenseStream).ReadToEnd();
        }
    }

    public class SaveOptions
    {
        public static readonly SaveOptions DefaultMhtml = new SaveOptions();
    }

    public class Attachment
    {
        private readonly MimeEntity entity;

        internal Attachment(MimeEntity entity, string name)
        {
            this.entity = entity;
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>Writes the attachment's decoded content; the stream is left at its start for the converters.</summary>
        public void Save(Stream stream)
        {
            var part = entity as MimePart;
            if (part != null)
                part.Content.DecodeTo(stream);
            else if (entity is MessagePart)
                ((MessagePart)entity).Message.WriteTo(stream);
            if (stream.CanSeek)
                stream.Position = 0;
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class MailMessage : IDisposable
    {
        private readonly MimeMessage message;

        internal MailMessage(MimeMessage message)
        {
            this.message = message;
            var sender = message.From.Mailboxes.FirstOrDefault();
            if (sender != null)
            {
                try { From = new MailAddress(sender.Address, sender.Name); }
                catch (FormatException) { From = null; }
            }
            Subject = message.Subject;
            Attachments = new AttachmentCollection();
            foreach (var entity in message.Attachments)
            {
                string name = entity is MimePart ? ((MimePart)entity).FileName : entity.ContentType.Name;
                Attachments.Add(new Attachment(entity, name ?? "attachment"));
            }
        }

        public static MailMessage Load(Stream stream)
        {
            return new MailMessage(MimeMessage.Load(stream));
        }

        public MailAddress From { get; private set; }
        public string Subject { get; private set; }
        public AttachmentCollection Attachments { get; private set; }

        /// <summary>Writes the message as MIME (the form MHTML readers take).</summary>
        public void Save(Stream stream, SaveOptions options)
        {
            message.WriteTo(stream);
            if (stream.CanSeek)
                stream.Position = 0;
        }

        public void Dispose()
        {
            message.Dispose();
        }
    }
}

namespace Aspose.Email.Clients
{
    public enum SecurityOptions { None, Auto, SSLImplicit, SSLExplicit }

    public class OAuthNetworkCredential : System.Net.NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }
    }

    /// <summary>What the IMAP and POP3 clients share: the server, the account and the connection.</summary>
    public abstract class MailClientBase<TClient> : IDisposable where TClient : MailService
    {
        protected TClient Client;

        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public SecurityOptions SecurityOptions { get; set; }
        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; } = 100000;

        protected abstract TClient Create();

        protected TClient Connected()
        {
            if (Client == null || !Client.IsConnected)
            {
                Client = Create();
                Client.Timeout = Timeout;
                var options = SecurityOptions == SecurityOptions.None ? SecureSocketOptions.None
                    : SecurityOptions == SecurityOptions.SSLImplicit ? SecureSocketOptions.SslOnConnect
                    : SecurityOptions == SecurityOptions.SSLExplicit ? SecureSocketOptions.StartTls
                    : SecureSocketOptions.Auto;
                Client.Connect(Host, Port, options);
                Client.Authenticate(Username, Password);
            }
            return Client;
        }

        public void Dispose()
        {
            if (Client != null)
            {
                if (Client.IsConnected)
                    Client.Disconnect(true);
                Client.Dispose();
                Client = null;
            }
        }
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapMessageInfo
    {
        public int SequenceNumber { get; internal set; }
        public string Subject { get; internal set; }
        public MailAddress From { get; internal set; }
        public long Size { get; internal set; }
    }

    public class ImapMessageInfoCollection : List<ImapMessageInfo>
    {
    }

    public class ImapClient : MailClientBase<MailKit.Net.Imap.ImapClient>
    {
        private string folderName = "INBOX";
        private IMailFolder folder;
        // The messages of the last listing by its sequence numbers: a delete there does not shift the others.
        private List<UniqueId> listed = new List<UniqueId>();

        protected override MailKit.Net.Imap.ImapClient Create()
        {
            return new MailKit.Net.Imap.ImapClient();
        }

        public void SelectFolder(string name)
        {
            folderName = name;
            folder = null;
        }

        private IMailFolder Folder()
        {
            var client = Connected();
            if (folder == null || !folder.IsOpen)
            {
                folder = string.Equals(folderName, "Inbox", StringComparison.OrdinalIgnoreCase) ? client.Inbox : client.GetFolder(folderName);
                folder.Open(FolderAccess.ReadWrite);
            }
            return folder;
        }

        public ImapMessageInfoCollection ListMessages()
        {
            var result = new ImapMessageInfoCollection();
            var f = Folder();
            listed = new List<UniqueId>();
            if (f.Count == 0)
                return result;
            foreach (var summary in f.Fetch(0, -1, MessageSummaryItems.UniqueId | MessageSummaryItems.Envelope | MessageSummaryItems.Size))
            {
                listed.Add(summary.UniqueId);
                var sender = summary.Envelope.From.Mailboxes.FirstOrDefault();
                MailAddress from = null;
                try { from = sender == null ? null : new MailAddress(sender.Address, sender.Name); } catch (FormatException) { }
                result.Add(new ImapMessageInfo { SequenceNumber = listed.Count, Subject = summary.Envelope.Subject ?? string.Empty, From = from, Size = summary.Size ?? 0 });
            }
            return result;
        }

        public MailMessage FetchMessage(int sequenceNumber)
        {
            return new MailMessage(Folder().GetMessage(listed[sequenceNumber - 1]));
        }

        public void DeleteMessage(int sequenceNumber)
        {
            Folder().AddFlags(listed[sequenceNumber - 1], MessageFlags.Deleted, true);
        }

        public void CommitDeletes()
        {
            Folder().Expunge();
        }
    }
}

namespace Aspose.Email.Clients.Pop3
{
    public class Pop3MessageInfo
    {
        public int SequenceNumber { get; internal set; }
        public string UniqueId { get; internal set; }
        public string Subject { get; internal set; }
        public MailAddressCollection From { get; internal set; }
        public long Size { get; internal set; }
    }

    public class Pop3MessageInfoCollection : List<Pop3MessageInfo>
    {
    }

    public class Pop3Client : MailClientBase<MailKit.Net.Pop3.Pop3Client>
    {
        protected override MailKit.Net.Pop3.Pop3Client Create()
        {
            return new MailKit.Net.Pop3.Pop3Client();
        }

        public Pop3MessageInfoCollection ListMessages()
        {
            var client = Connected();
            var result = new Pop3MessageInfoCollection();
            for (int i = 0; i < client.Count; i++)
            {
                var headers = client.GetMessageHeaders(i);
                var from = new MailAddressCollection();
                foreach (var mailbox in InternetAddressList.Parse(headers[HeaderId.From] ?? string.Empty).Mailboxes)
                {
                    try { from.Add(new MailAddress(mailbox.Address, mailbox.Name)); } catch (FormatException) { }
                }
                result.Add(new Pop3MessageInfo
                {
                    SequenceNumber = i + 1,
                    UniqueId = client.SupportsUids ? client.GetMessageUid(i) : (i + 1).ToString(),
                    Subject = headers[HeaderId.Subject] ?? string.Empty,
                    From = from,
                    Size = client.GetMessageSize(i)
                });
            }
            return result;
        }

        private int IndexOf(string uniqueId)
        {
            var client = Connected();
            if (!client.SupportsUids)
                return int.Parse(uniqueId) - 1;
            int index = client.GetMessageUids().IndexOf(uniqueId);
            if (index < 0)
                throw new ArgumentException("No message " + uniqueId + " in the mailbox.");
            return index;
        }

        public MailMessage FetchMessage(string uniqueId)
        {
            return new MailMessage(Connected().GetMessage(IndexOf(uniqueId)));
        }

        public MailMessage FetchMessage(int sequenceNumber)
        {
            return new MailMessage(Connected().GetMessage(sequenceNumber - 1));
        }

        public void DeleteMessage(string uniqueId)
        {
            Connected().DeleteMessage(IndexOf(uniqueId));
        }

        public void DeleteMessage(int sequenceNumber)
        {
            Connected().DeleteMessage(sequenceNumber - 1);
        }

        /// <summary>POP3 removes the marked messages when the session ends.</summary>
        public void CommitDeletes()
        {
            Dispose();
        }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public interface IExchangeClientBase
    {
        int Timeout { get; set; }
    }

    public class ExchangeMailboxInfo
    {
        public string InboxUri { get; internal set; }
    }

    public class ExchangeMessageInfo
    {
        public string UniqueUri { get; internal set; }
        public string Subject { get; internal set; }
        public MailAddress From { get; internal set; }
        public long Size { get; internal set; }
    }

    public class ExchangeMessageInfoCollection : List<ExchangeMessageInfo>
    {
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public enum DeletionOptionsKind { Default, DeletePermanently, MoveToDeletedItems }

    public class DeletionOptions
    {
        public static readonly DeletionOptions Default = new DeletionOptions();
    }

    public interface IEWSClient : IExchangeClientBase, IDisposable
    {
        ExchangeMailboxInfo MailboxInfo { get; }
        ExchangeMessageInfoCollection ListMessages(string folderUri);
        MailMessage FetchMessage(string uniqueUri);
        void DeleteItem(string uniqueUri, DeletionOptions options);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            throw new NotSupportedException("Exchange Web Services are not available: no client for " + mailboxUri + ".");
        }

        public static IEWSClient GetEWSClient(string mailboxUri, System.Net.NetworkCredential credentials)
        {
            throw new NotSupportedException("Exchange Web Services are not available: no client for " + mailboxUri + ".");
        }
    }
}
