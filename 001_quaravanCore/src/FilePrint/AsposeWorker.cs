/*
 * Polls every configured mail account on a background loop and hands each fetched message to
 * PrintAttachments, which converts and prints it. The static ActiveSlots counter is shared with
 * PrintAttachments. Messages raise it when they reserve slots and lower it as their body and
 * attachments finish, and the loop waits while it is at the limit. lastMailPrintAction is
 * refreshed on every pass and account, and Watchdog starts a new loop when it goes stale. Either
 * StartMailPrint or Watchdog must be called to begin polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Aspose.Words;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.FilePrint
{
	public sealed class AsposeWorker
	{
		/// <summary>
		/// Number of conversion slots in use across all message threads; the polling loop waits
		/// while this reaches the configured maximum.
		/// </summary>
		private static int activeSlots;

		/// <summary>
		/// Starts at DateTime.MinValue, so the first Watchdog check always finds it stale and
		/// starts the polling loop.
		/// </summary>
		private static DateTime lastMailPrintAction;

		public static void Test()
		{
			// The license is initialised before any Aspose.Words object is created.
			AsposeLicense.Init();
			Document document = new Document();
			DocumentBuilder documentBuilder = new DocumentBuilder(document);
			System.Drawing.Image image = System.Drawing.Image.FromFile("h:\\tmp\\Large Documents\\testimage2.png");
			documentBuilder.InsertImage(image);
			document.Save("h:\\tmp\\testimage2.docx");
		}

		/// <summary>
		/// Returns at once; each call starts another independent polling loop on its own named
		/// thread.
		/// </summary>
		public static void StartMailPrint()
		{
			new Thread((ThreadStart)delegate
			{
				StartMailPrintThread();
			})
			{
				Name = SmallBusiness.GetNameForThread("StartMailPrint")
			}.Start();
		}

		/// <summary>
		/// The setter clamps at zero, so surplus decrements leave 0 rather than a negative count,
		/// e.g. 1 lowered by 3 gives 0.
		/// </summary>
		public static int ActiveSlots
		{
			get
			{
				return activeSlots;
			}
			set
			{
				activeSlots = value;
				if (activeSlots < 0)
				{
					activeSlots = 0;
				}
			}
		}

		/// <summary>
		/// Runs forever, checking every 10 seconds and logging the slot count while it is non-zero.
		/// </summary>
		public static void Watchdog()
		{
			while (true)
			{
				if (ActiveSlots > 0)
				{
					Logger.System().Info("Aspose ActiveSlots=" + activeSlots);
				}
				if (lastMailPrintAction.AddMinutes(30.0) < DateTime.Now)
				{
					Logger.System().Error("No MailPrint activity for at least 30 minutes. Starting MailPrintThread.");
					// Counter and timestamp are reset before starting, so the next check 10
					// seconds later does not start yet another loop.
					activeSlots = 0;
					lastMailPrintAction = DateTime.Now;
					StartMailPrint();
				}
				Thread.Sleep(10000);
			}
		}

		private static void StartMailPrintThread()
		{
			try
			{
				AsposeLicense.Init();
				Logger.System().Info("START AsposeWorker");
				// Time of the last verbose pass; MinValue makes the first pass verbose.
				DateTime minValue = DateTime.MinValue;
				bool verboseLogging = true;
				while (true)
				{
					try
					{
						// Verbose logging happens at most once per 10 minutes, e.g. a pass 3
						// minutes after the last verbose one stays quiet unless extra logging is
						// configured.
						if (minValue.AddMinutes(10.0) < DateTime.Now)
						{
							verboseLogging = true;
							minValue = DateTime.Now;
						}
						else
						{
							verboseLogging = false;
						}
						if (App.Config.MailPrintExtraLogging)
						{
							verboseLogging = true;
						}
						List<IMailPrint> list = new List<IMailPrint>();
						// Accounts are only loaded for these editions; otherwise the list stays
						// empty and the loop just sleeps each pass.
						if (App.Installation.ProVersion || App.Application.CSProduct == CSProduct.Standard || App.Application.CSProduct == CSProduct.Enterprise)
						{
							list = DataBase.MailPrintFactory.GetAll();
						}
						int maxSlots = App.Config.MailPrintMaxSlots;
						// 0 means one slot per processor, e.g. 8 on an 8-core machine.
						if (maxSlots == 0)
						{
							maxSlots = Environment.ProcessorCount;
						}
						lastMailPrintAction = DateTime.Now;
						foreach (IMailPrint mailPrint in list)
						{
							// Refreshed per account so a long pass over many accounts does not
							// look idle to Watchdog.
							lastMailPrintAction = DateTime.Now;
							if (!mailPrint.Enabled)
							{
								continue;
							}
							if (verboseLogging)
							{
								Logger.General().Info(mailPrint.Name, "Getting Emails from server.");
							}
							try
							{
								if (MailConnector.CheckMailPrintParameters(mailPrint))
								{
									if (App.Config.MailPrintUseThreadsForMainLoop)
									{
										DateTime now = DateTime.Now;
										// Polls every 100 ms for a free slot; after
										// MailPrintBlockWait milliseconds (e.g. 30000 means 30 s)
										// it forces the counter to 0 and proceeds.
										while (ActiveSlots >= maxSlots)
										{
											Thread.Sleep(100);
											if ((DateTime.Now - now).TotalMilliseconds >= (double)App.Config.MailPrintBlockWait)
											{
												ActiveSlots = 0;
												Logger.General().Info(mailPrint.Name, "BlockCount reached. Active slots set to 0");
												break;
											}
										}
									}
									Stopwatch stopwatch = new Stopwatch();
									stopwatch.Start();
									List<Aspose.Email.MailMessage> messages = GetMessages(mailPrint, 0);
									stopwatch.Stop();
									if (messages.Count > 0 || verboseLogging)
									{
										Logger.General().Info(mailPrint.Name, "Read " + messages.Count + " messages in " + stopwatch.ElapsedMilliseconds + "ms.");
									}
									if (messages.Count <= 0)
									{
										continue;
									}
									if (App.Config.MailPrintUseThreadsForMainLoop)
									{
										foreach (Aspose.Email.MailMessage message in messages)
										{
											PrintAttachments printAttachments = new PrintAttachments(message, mailPrint);
											// Slots are reserved on this thread before the worker
											// starts, so the wait check for the next account
											// already sees them.
											printAttachments.ReserveSlots();
											new Thread((ThreadStart)delegate
											{
												printAttachments.ThreadCallback();
											})
											{
												Name = SmallBusiness.GetNameForThread("StartMailPrintThread"),
												Priority = ThreadPriority.BelowNormal
											}.Start();
										}
									}
									else
									{
										foreach (Aspose.Email.MailMessage message in messages)
										{
											PrintAttachments printAttachments = new PrintAttachments(message, mailPrint);
											// Inline mode finishes each message before the next
											// one is read.
											printAttachments.ThreadCallback();
										}
									}
								}
								else if (verboseLogging)
								{
									Logger.General().Error(mailPrint.Name, "Skipping server. Missing parameters.");
								}
							}
							catch (Exception ex)
							{
								// Per-account errors are only logged on verbose passes; other
								// failures are silent.
								if (verboseLogging)
								{
									Logger.General().Error(mailPrint.Name, ex);
									EventLogger.Error("event.mailprint.exception", new string[2] { mailPrint.Name, ex.Message });
								}
							}
						}
					}
					catch (Exception ex2)
					{
						Logger.System().Error(ex2);
						EventLogger.Error("event.mailprint.exception", new string[2] { "", ex2.Message });
					}
					// Pause between polling passes, taken from configuration.
					Thread.Sleep(App.Config.MailPrintWait);
				}
			}
			catch (Exception ex3)
			{
				Logger.System().Error(ex3);
				EventLogger.Error("event.mailprint.exception", new string[2] { "", ex3.Message });
			}
		}

		/// <summary>
		/// Uses the connector for the configured protocol only if that protocol's settings exist;
		/// otherwise it returns an empty list, so the account yields no messages.
		/// </summary>
		private static List<Aspose.Email.MailMessage> GetMessages(IMailPrint mailPrint, int maxAttachmentCount)
		{
			List<Aspose.Email.MailMessage> list = new List<Aspose.Email.MailMessage>();
			if (mailPrint.Protocol == MailPrintProtocol.POP3 && mailPrint.Pop3 != null)
			{
				Pop3Connector pop3Connector = new Pop3Connector(mailPrint);
				list = pop3Connector.GetMessages(mailPrint, maxAttachmentCount);
			}
			else if (mailPrint.Protocol == MailPrintProtocol.IMAP && mailPrint.Imap != null)
			{
				ImapConnector imapConnector = new ImapConnector(mailPrint);
				list = imapConnector.GetMessages(mailPrint, maxAttachmentCount);
			}
			else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE && mailPrint.Exchange != null)
			{
				ExchangeConnector exchangeConnector = new ExchangeConnector(mailPrint);
				list = exchangeConnector.GetMessages(mailPrint, maxAttachmentCount);
			}
			else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE_ONLINE && mailPrint.ExchangeOnline != null)
			{
				ExchangeOnlineConnector exchangeOnlineConnector = new ExchangeOnlineConnector(mailPrint);
				list = exchangeOnlineConnector.GetMessages(mailPrint, maxAttachmentCount);
			}
			return list;
		}
	}
}
