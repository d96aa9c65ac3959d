/*
 * Processes one fetched email: it resolves the target queue and the sending user, optionally
 * prints the message body as a PDF, then converts and prints every attachment. ThreadCallback must
 * run first because it fills the queue and user fields that PrintAttachmentCallback reads. In
 * threaded mode, ReserveSlots is called beforehand so the shared AsposeWorker.ActiveSlots counter
 * includes this message. Each finished part releases one slot, and ThreadCallback gives back any
 * remainder after all attachment threads have joined. The mail message is disposed at the very
 * end, once no thread still reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aspose.Words;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using Text = quaravan.Core.Misc.Text;

namespace quaravan.Core.FilePrint
{
	public class PrintAttachments
	{
		private Aspose.Email.MailMessage message;

		private IMailPrint mailPrint;

		private IUser user;

		private IQueue queue;

		/// <summary>
		/// Slots this message still holds; lowered as the body and each attachment finish, and the
		/// rest is returned in ThreadCallback's finally block.
		/// </summary>
		private int usedSlots;

		public PrintAttachments(Aspose.Email.MailMessage message, IMailPrint mailPrint)
		{
			this.message = message;
			this.mailPrint = mailPrint;
		}

		/// <summary>
		/// One slot per attachment plus one for the body when it is printed, e.g. 3 attachments
		/// with PrintBody gives 4.
		/// </summary>
		public void ReserveSlots()
		{
			AsposeWorker.ActiveSlots += message.Attachments.Count;
			usedSlots = message.Attachments.Count;
			if (mailPrint.PrintBody)
			{
				AsposeWorker.ActiveSlots++;
				usedSlots++;
			}
		}

		public void ThreadCallback()
		{
			List<Thread> attachmentThreads = new List<Thread>();
			try
			{
				bool mailPrintExtraLogging = App.Config.MailPrintExtraLogging;
				string fromAddress = string.Empty;
				string subject = string.Empty;
				// A missing sender or subject is logged and left empty; processing continues.
				if (message.From == null || message.From.Address == null)
				{
					Log.Logger.System().Error("Can't get message.From");
				}
				else
				{
					fromAddress = message.From.Address;
				}
				if (message.Subject == null)
				{
					Log.Logger.System().Error("Can't get message.Subject");
				}
				else
				{
					subject = message.Subject;
				}
				// Without a queue nothing is printed; the finally block still releases slots and
				// disposes the message.
				queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
				if (queue == null)
				{
					Log.Logger.System().Error("Can't find queue. From: " + fromAddress + " Subject: " + subject);
					EventLogger.Error("event.mailprint.queue.error", new string[1] { mailPrint.Name });
					return;
				}
				if (!string.IsNullOrEmpty(fromAddress))
				{
					user = DataBase.UserFactory.FindByMailAddress(fromAddress);
				}
				// An unknown sender is handled by the account's policy: fall back to a configured
				// existing user, create a new user, or reject the message.
				if (user == null)
				{
					if (mailPrint.UseExistingUser)
					{
						// The fallback user is only looked up when an id is configured; if none is
						// found, the message is rejected.
						if (mailPrint.UserID != null)
						{
							user = DataBase.UserFactory.FindByOID(mailPrint.UserID);
						}
						if (user == null)
						{
							Log.Logger.System().Error("Can't find user for mailAddress. From: " + fromAddress + " Subject: " + subject);
							EventLogger.Error("event.mailprint.user.error", new string[3] { mailPrint.Name, fromAddress, subject });
							return;
						}
					}
					else if (mailPrint.CreateNewUser)
					{
						user = DataBase.UserFactory.FindByMailAddress(fromAddress);
						// A new user is an internal login whose generated PIN also serves as its
						// password.
						if (user == null)
						{
							user = DataBase.UserFactory.Create(fromAddress, UserCreatorType.MAIL_PRINT);
							user.Fullname = fromAddress;
							user.Login.Type = LoginType.Internal;
							user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, mailPrint.PinLength);
							user.AllowMobilePinLogin = mailPrint.AllowMobilePinLogin;
							user.PrimaryEmail = fromAddress;
							user.Login.Password = user.Pin;
						}
					}
					else
					{
						Log.Logger.System().Error("Can't find user for mailAddress. From:" + fromAddress + " Subject:" + subject);
						EventLogger.Error("event.mailprint.user.error", new string[3] { mailPrint.Name, fromAddress, subject });
						return;
					}
				}
				Log.Logger.General().Info(mailPrint.Name, "Converting email. User:" + user.Name + " From:" + fromAddress + " Subject:" + subject + " Attachments:" + message.Attachments.Count);
				EventLogger.Info("event.mailprint", new string[4]
				{
					mailPrint.Name,
					fromAddress,
					subject,
					message.Attachments.Count.ToString()
				});
				if (mailPrint.PrintBody)
				{
					try
					{
						try
						{
							// The body goes through MHTML into Aspose.Words, which renders it as a
							// PDF in memory.
							MemoryStream memoryStream = new MemoryStream();
							message.Save(memoryStream, Aspose.Email.SaveOptions.DefaultMhtml);
							LoadOptions loadOptions = new LoadOptions();
							loadOptions.LoadFormat = LoadFormat.Mhtml;
							Document document = new Document(memoryStream, loadOptions);
							Aspose.Words.Saving.PdfSaveOptions pdfSaveOptions = new Aspose.Words.Saving.PdfSaveOptions();
							MemoryStream pdfStream = new MemoryStream();
							document.Save(pdfStream, pdfSaveOptions);
							string safeSubject = subject;
							// An empty subject is replaced by a localized default before
							// characters that are invalid in file or path names are stripped, e.g.
							// "Q1: report?" becomes "Q1 report".
							if (string.IsNullOrWhiteSpace(safeSubject))
							{
								safeSubject = Text.GetText("event.mailprint.no_subject");
							}
							string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
							for (int i = 0; i < invalidChars.Length; i++)
							{
								char c = invalidChars[i];
								safeSubject = safeSubject.Replace(c.ToString(), "");
							}
							PrintJobInfo printJobInfo = new PrintJobInfo();
							printJobInfo.DocumentName = safeSubject;
							printJobInfo.SubmissionTime = DateTime.Now;
							printJobInfo.JobOwner = user.Name;
							printJobInfo.SendingHost = fromAddress;
							// A hidden job is created only to get a job id, which is appended to
							// the printed document name.
							IJob job = DataBase.JobFactory.CreateHidden(user, queue, printJobInfo, CreatorType.EMAIL);
							string documentName = printJobInfo.DocumentName + Common.SplitterBetweenNameAndJobId + job.JobId;
							PrintPdf.Print(queue, pdfStream, documentName);
							Log.Logger.General().Info(mailPrint.Name, "Convert and print body done. User:" + user.Name + " From:" + fromAddress + " Subject:" + subject);
						}
						catch (Exception ex)
						{
							Log.Logger.General().Error(mailPrint.Name, "Error while printing email body. From:" + fromAddress + " Subject:" + subject + " " + ex);
							EventLogger.Error("event.mailprint.print_attachment.exception", new string[4] { mailPrint.Name, ex.Message, fromAddress, subject });
						}
					}
					finally
					{
						// The body slot is released whether printing succeeded or failed.
						usedSlots--;
						AsposeWorker.ActiveSlots--;
					}
				}
				bool mailPrintMultiThread = App.Config.MailPrintMultiThread;
				// Attachments run on their own threads or inline, depending on
				// MailPrintMultiThread; threads are tracked so they can be joined.
				foreach (Aspose.Email.Attachment attachment in message.Attachments)
				{
					if (mailPrintMultiThread)
					{
						Thread attachmentThread = new Thread(PrintAttachmentCallback)
						{
							Name = SmallBusiness.GetNameForThread(),
							Priority = ThreadPriority.BelowNormal
						};
						attachmentThreads.Add(attachmentThread);
						// The attachment is passed as the thread argument to
						// PrintAttachmentCallback.
						attachmentThread.Start(attachment);
					}
					else
					{
						PrintAttachmentCallback(attachment);
					}
				}
			}
			catch (Exception ex2)
			{
				Log.Logger.General().Error(mailPrint.Name, "Exception. " + ex2);
				EventLogger.Error("event.mailprint.print_attachment.exception", new string[4]
				{
					mailPrint.Name,
					ex2.Message,
					message.From.Address,
					message.Subject
				});
			}
			finally
			{
				try
				{
					// Joining first guarantees attachment threads have finished with the message
					// and released their slots before the remainder is returned and the message
					// disposed; errors here are swallowed.
					foreach (Thread attachmentThread in attachmentThreads)
					{
						attachmentThread.Join();
					}
					AsposeWorker.ActiveSlots -= usedSlots;
					message.Dispose();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Converts one attachment to a printable stream chosen by file extension, then either
		/// stores it as a print job on a local virtual queue or prints it directly. It always
		/// releases one slot when done.
		/// </summary>
		private void PrintAttachmentCallback(object o)
		{
			IConverter converter = null;
			string empty = string.Empty;
			try
			{
				bool mailPrintExtraLogging = App.Config.MailPrintExtraLogging;
				Aspose.Email.Attachment attachment = (Aspose.Email.Attachment)o;
				// The attachment is copied into memory; its length is used in log text and in the
				// minimum image size check.
				Stream stream = new MemoryStream();
				attachment.Save(stream);
				empty = "Attachement:" + attachment.Name + " (" + stream.Length + "bytes) From:" + message.From?.ToString() + " Subject:" + message.Subject;
				PrintJobInfo printJobInformation = new PrintJobInfo
				{
					DocumentName = attachment.Name,
					SubmissionTime = DateTime.Now,
					JobOwner = user.Name,
					SendingHost = message.From.Address
				};
				// Hidden job created to get a job id for the print name; it may be deleted again
				// in the finally block below.
				IJob job = DataBase.JobFactory.CreateHidden(user, queue, printJobInformation, CreatorType.EMAIL);
				string fileName_ = attachment.Name + Common.SplitterBetweenNameAndJobId + job.JobId;
				bool dontRecordDocumentNames = App.Config.DontRecordDocumentNames;
				// Document and user names are masked in logs when the privacy settings ask for it.
				string loggedFileName = (dontRecordDocumentNames ? "***" : fileName_);
				dontRecordDocumentNames = App.Config.DontRecordUserNames;
				string loggedUserName = (dontRecordDocumentNames ? "*" : user.Name);
				// The extension is the text after the last dot, upper-cased, e.g. "scan.tar.gz"
				// gives "GZ"; a name with no dot yields the whole name and ends up unknown.
				string extension = attachment.Name.Split('.').Last().ToUpperInvariant();
				converter = new LocalConverter();
				Func<Stream, string, Stream> convert = null;
				switch (extension)
				{
				case "PDF":
					convert = converter.ConvertPdf;
					break;
				case "DOC":
				case "XML":
				case "XPS":
				case "RTF":
				case "HTM":
				case "ODT":
				case "SWF":
				case "TXT":
				case "DOCX":
				case "HTML":
				case "EPUB":
				case "XHTML":
				case "MHTML":
					convert = converter.ConvertWords;
					break;
				case "XLS":
				case "ODS":
				case "CSV":
				case "XLSX":
				case "XLSM":
				case "XLSB":
					convert = converter.ConvertCells;
					break;
				case "PPT":
				case "POT":
				case "PPS":
				case "ODP":
				case "PPSX":
				case "PPTX":
				case "POTX":
				case "PPTM":
					convert = converter.ConvertSlides;
					break;
				case "PNG":
				case "TIF":
				case "GIF":
				case "JPG":
				case "BMP":
				case "EMF":
				case "ICO":
				case "WMF":
				case "JPEG":
				case "TIFF":
				case "EXIF":
				case "ICON":
					// Images smaller than MinImageSize bytes leave convert null, so the check
					// below logs them and stops (0 disables the limit).
					if (mailPrint.MinImageSize > 0 && stream.Length < mailPrint.MinImageSize)
					{
						Log.Logger.System().Info("Image size is too small. " + empty);
					}
					else
					{
						// The queue's image size setting is passed to the image converter as text.
						convert = (Stream fileStream, string fileName) => converter.ConvertImages(fileStream, fileName, queue.ConvertImageSize.ToString());
					}
					break;
				}
				if (convert == null)
				{
					Log.Logger.General().Error(mailPrint.Name, "Unknown extension:" + extension + " " + empty);
					EventLogger.Error("event.mailprint.unknown.extension", new string[4] { mailPrint.Name, attachment.Name, message.From.Address, message.Subject });
					return;
				}
				// The queue's monitor is looked up to tell whether a virtual queue is served by
				// this host.
				IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
				try
				{
					using (Stream convertedStream = convert(stream, fileName_))
					{
						// A null or empty conversion result is only logged; nothing is printed.
						if (convertedStream != null && convertedStream.Length > 0)
						{
							// For a virtual queue on the local host, the converted PDF becomes a
							// real print job with analysed metadata; otherwise it is sent straight
							// to the printer named after the queue.
							if (queue.Type == QueueType.Virtual && monitor?.IpAddress == DataBase.MonitorFactory.LocalHostIp)
							{
								AsposeCloudProtocol.DocumentAnalyzeData documentMetaData = SimplePrint.GetDocumentMetaData(convertedStream);
								IJob convertedJob = SimplePrint.CreatePrintJob(user, queue, printJobInformation, convertedStream, CreatorType.EMAIL, -1L, -1L, mailPrint.Name, documentMetaData);
								fileName_ = fileName_ + Common.SplitterBetweenNameAndJobId + convertedJob.JobId;
								dontRecordDocumentNames = App.Config.DontRecordDocumentNames;
								loggedFileName = (dontRecordDocumentNames ? "***" : fileName_);
								dontRecordDocumentNames = App.Config.DontRecordUserNames;
								loggedUserName = (dontRecordDocumentNames ? "*" : user.Name);
								Log.Logger.General().Info(mailPrint.Name, "[{0}] convert and print '{1}'", loggedUserName, loggedFileName);
							}
							else
							{
								PrintPdf.Print(queue, convertedStream, fileName_);
								Log.Logger.General().Info(mailPrint.Name, "[{0}] convert and print '{1}'", loggedUserName, loggedFileName);
							}
						}
						else
						{
							Log.Logger.General().Info(mailPrint.Name, "Creating print job failed. Returned after convertion stream is null or empty");
						}
					}
				}
				finally
				{
					try
					{
						// The hidden job is removed in cloud mode and for local virtual queues,
						// where the converted job takes its place; failures are only logged.
						if (App.Config.CloudMode || (queue.Type == QueueType.Virtual && monitor?.IpAddress == DataBase.MonitorFactory.LocalHostIp))
						{
							DataBase.JobFactory.Delete(job);
						}
					}
					catch (Exception ex)
					{
						Log.Logger.System().Error(ex);
					}
				}
			}
			catch (Exception ex2)
			{
				Log.Logger.General().Error(mailPrint.Name, "Error while printing attachment. " + empty + " " + ex2);
				EventLogger.Error("event.mailprint.print_attachment.exception", new string[4]
				{
					mailPrint.Name,
					ex2.Message,
					message.From.Address,
					message.Subject
				});
			}
			finally
			{
				try
				{
					// One slot is released per attachment regardless of outcome; Interlocked is
					// used because several attachment threads share usedSlots.
					Interlocked.Decrement(ref usedSlots);
					AsposeWorker.ActiveSlots--;
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
