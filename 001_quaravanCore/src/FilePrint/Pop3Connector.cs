/*
 * Reads mail print messages from a POP3 mailbox through the Aspose.Email Pop3Client. A constructor
 * configures the client, and TestServer lists messages to check the connection. GetMessages
 * downloads the messages that pass CheckMail and, when Config.MailPrintDeleteMail is set, deletes
 * each visited message. It disposes the client on both success and failure.
 */
using System;
using System.Collections.Generic;
using Aspose.Email.Clients.Pop3;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;

namespace quaravan.Core.FilePrint
{
	public sealed class Pop3Connector : MailConnector
	{
		#region Element

		private Pop3Client client;

		#endregion

		#region Constructor

		public Pop3Connector(string host, int port, string username, string password, bool ssl)
		{
			client = new Pop3Client();
			client.Host = host;
			client.Port = port;
			client.Username = username;
			client.Password = password;

			if (ssl) { client.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto; }
			else { client.SecurityOptions = Aspose.Email.Clients.SecurityOptions.None; }

			client.Timeout = Config.MailPrintPop3Timeout;
		}

		/// <summary>
		/// Takes the host, port, credentials and SSL flag from the mail print's Pop3 settings; in
		/// both constructors the timeout comes from Config.
		/// </summary>
		public Pop3Connector(IMailPrint mailPrint)
		{
			client = new Pop3Client();
			client.Host = mailPrint.Pop3.Hostname;
			client.Port = mailPrint.Pop3.Port;
			client.Username = mailPrint.Pop3.Username;
			client.Password = mailPrint.Pop3.Password;

			if (mailPrint.Pop3.Ssl) { client.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto; }
			else { client.SecurityOptions = Aspose.Email.Clients.SecurityOptions.None; }

			client.Timeout = Config.MailPrintPop3Timeout;
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// Returns the number of messages in the mailbox, or -1 when ListMessages returns null;
		/// server errors propagate to the caller.
		/// </summary>
		public int TestServer()
		{
			Pop3MessageInfoCollection messages = client.ListMessages();

			if (messages != null)
			{
				return messages.Count;
			}
			else
			{
				return -1;
			}
		}

		public List<Aspose.Email.MailMessage> GetMessages(IMailPrint mailPrint, int maxAttachmentCount)
		{
			var mailMessages = new List<Aspose.Email.MailMessage>();

			string logMailPrintName = string.Empty;
			try
			{
				logMailPrintName = mailPrint.Name;

				Pop3MessageInfoCollection messageInfoCol = client.ListMessages();
				
				//for POP3 all mails in the mailbox are downloaded, so we need to check the attachement count outside the foreach loop
				int attachmentCount = 0;

				foreach (Pop3MessageInfo messageInfo in messageInfoCol)
				{
					// CheckMail gets the first sender address, the subject and the size from the
					// listing, and only messages it accepts are downloaded.
					if (CheckMail(messageInfo.From[0].Address, messageInfo.Subject, messageInfo.Size, mailPrint))
					{
						Aspose.Email.MailMessage messageInstance = null;
						try
						{
							messageInstance = client.FetchMessage(messageInfo.UniqueId); // sometimes the uniqueid doesn't work >> fetch with sequencenumber
							// A fetch whose From is null is retried by sequence number; if that
							// also lacks a sender, the message is logged, deleted when deletion is
							// on, and skipped.
							if (messageInstance.From == null)
							{
								messageInstance = client.FetchMessage(messageInfo.SequenceNumber);
								if (messageInstance.From == null)
								{
									Logger.General().Error(logMailPrintName, "message.From == null. Deleting Email");

									if (Config.MailPrintDeleteMail) { try { client.DeleteMessage(messageInfo.UniqueId); client.CommitDeletes(); } catch (Exception) { client.DeleteMessage(messageInfo.SequenceNumber); client.CommitDeletes(); } }

									continue;
								}
							}
						}
						catch (Exception ex)
						{
							Logger.General().Error(logMailPrintName, ex);
							EventLogger.Error("event.mailprint.exception", logMailPrintName, ex.Message);
						}

						if(messageInstance != null)
						{
							mailMessages.Add(messageInstance);
							// Attachments are summed across fetched messages: with a limit of 10
							// and messages carrying 4, 4 and 3 attachments, the total reaches 11
							// after the third, which is still deleted before the loop stops. A
							// limit of 0 or less means no limit.
							attachmentCount += messageInstance.Attachments.Count;
						}
					}

					// This reaches every message, whether CheckMail accepted it or not; a failed
					// delete by unique id is retried by sequence number, and each delete is
					// committed at once.
					if (Config.MailPrintDeleteMail) { try { client.DeleteMessage(messageInfo.UniqueId); client.CommitDeletes(); } catch (Exception) { client.DeleteMessage(messageInfo.SequenceNumber); client.CommitDeletes(); } }

					// to not end at the pop3-timeout, we produce the maximum of mails in one rotation instead of the mail-count
					if (maxAttachmentCount > 0 && (attachmentCount >= maxAttachmentCount)) { break; }
				}

				client.Dispose();
			}
			catch (Exception ex)
			{
				Logger.General().Error(logMailPrintName, ex);
				EventLogger.Error("event.mailprint.exception", logMailPrintName, ex.Message);

				try { client.Dispose(); } catch (Exception) { }

				// Messages already fetched and deleted from the mailbox are returned so they are not lost.
				if (Config.MailPrintDeleteMail && mailMessages.Count > 0) { return mailMessages; }

				throw ex;
			}

			return mailMessages;
		}
		#endregion
	}
}
