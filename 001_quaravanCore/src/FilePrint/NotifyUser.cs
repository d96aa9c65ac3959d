/*
 * Builds and sends HTML email replies to the sender of a mail print message: a size-limit
 * rejection, an invalid-token rejection, and success notices with or without a PIN. Each method
 * HTML-encodes the subject, sender and user name and then looks up a mail template by context. If
 * that template exists and is enabled, its HtmlData gets its placeholders filled and is sent with
 * the template's own subject and no footer. Otherwise a localized text from Text.GetText is
 * formatted and sent with Config.EmailSubject and Config.EmailFooter. The success methods pick
 * their text and template from the queue type and, for EbxDirect queues, from the target device's
 * type.
 */
using System;
using System.Net;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using static quaravan.Core.DB.DataBase;
using quaravan.ToolBox.Misc;
using quaravan.Core.Misc;
using quaravan.Core.DB.MailTemplate;

namespace quaravan.Core.FilePrint
{
	/// <summary>
	/// Stateless, since every member is static, so the methods need no setup and can be called in
	/// any order.
	/// </summary>
	public sealed class NotifyUser
	{
		#region Element

		private const string nl = "<br>";

		#endregion

		#region Notification

		/// <summary>
		/// Tells the sender that a message exceeded the size limit; size and maxSize are in bytes,
		/// as the divisions by 1048576 show.
		/// </summary>
		public static void MailTooLarge(string from, string subject, long size, int maxSize)
		{
			// Only the fallback path below fills body; the template path builds its own text in
			// messageBody.
			var body = string.Empty;
			var htmlSubject = WebUtility.HtmlEncode(subject);
			var htmlFrom = WebUtility.HtmlEncode(from);

			// A missing template and a disabled one both lead to the localized fallback text.
			var template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_too_large);
			if (template != null && template.IsEnabled)
			{
				var messageBody = template.HtmlData;

				messageBody = PlaceholderReplacer.ReplaceDefaultPlaceholder(messageBody);
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.Subject, htmlSubject);
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.MailTo, htmlFrom);
				// Integer division by 1048576 (1024 × 1024) drops fractions: a size of 5,500,000
				// bytes gives "5 MB", and anything under 1,048,576 bytes gives "0 MB".
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.MailSize, (size / 1048576).ToString() + " MB");
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.MailMaxSize, (maxSize / 1048576).ToString() + " MB");

				// The template's own subject is used and the footer argument is empty, whereas the
				// fallback adds Config.EmailFooter after two line breaks.
				Notification.SendEmailNotification(from, template.Subject, messageBody, "");
			}
			else
			{
				// The localized text takes the encoded subject as {0}, the size as {1} and the
				// limit as {2}; the sender address is not part of it.
				body += string.Format(Text.GetText("notification.aspose.mail.too_large"), htmlSubject, (size / 1048576).ToString() + " MB", (maxSize / 1048576).ToString() + " MB");
				Notification.SendEmailNotification(from, Config.EmailSubject, body, "<br/><br/>" + Config.EmailFooter);
			}			
		}

		/// <summary>
		/// Tells the sender that the message carried an invalid token, using the same
		/// template-or-fallback pattern as MailTooLarge with only the subject and sender
		/// placeholders.
		/// </summary>
		public static void InvalidToken(string from, string subject)
		{
			IMailTemplate template = null;
			var htmlSubject = WebUtility.HtmlEncode(subject);
			var htmlFrom = WebUtility.HtmlEncode(from);

			var test = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_invalid_token);
			if (test != null)
			{
				template = test;
			}

			string messageBody;
			if (template != null && template.IsEnabled)
			{
				messageBody = template.HtmlData;

				messageBody = PlaceholderReplacer.ReplaceDefaultPlaceholder(messageBody);
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.Subject, htmlSubject);
				messageBody = PlaceholderReplacer.Replace(messageBody, PlaceholderReplacer.EPlaceholder.MailTo, htmlFrom);

				Notification.SendEmailNotification(from, template.Subject, messageBody, "");
			}
			else
			{
				// The fallback text gets only the encoded subject, as {0}.
				messageBody = string.Format(Text.GetText("notification.aspose.mail.invalid_token"), htmlSubject);
				Notification.SendEmailNotification(from, Config.EmailSubject, messageBody, "<br/><br/>" + Config.EmailFooter);
			}

		}

		/// <summary>
		/// Sends nothing when the queue of mailPrint is not found. The queue type chooses the text
		/// and the template. For EbxDirect queues, the target device's type chooses between the EBX
		/// and ESF variants.
		/// </summary>
		public static void Success(string from, string subject, string userName, IMailPrint mailPrint)
		{
			string body = string.Empty;
			string htmlSubject = WebUtility.HtmlEncode(subject);
			string htmlFrom = WebUtility.HtmlEncode(from);
			string htmlUserName = WebUtility.HtmlEncode(userName);
			IQueue queue = null;
			// mailPrint must not be null, because its QueueId is read before any check; the queue
			// is then looked up by that id.
			if (!string.IsNullOrEmpty(mailPrint.QueueId.ToString()))
			{
				queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
			}

			if (queue != null)
			{
				IMailTemplate template = null;

				// These keep their empty values unless a branch sets them: queueType and queueName
				// only in the last branch, deviceName only for EbxDirect, so in the other cases
				// the matching template placeholders are replaced with empty text.
				string queueType = string.Empty;
				string queueName = string.Empty;
				string deviceName = string.Empty;


				// Each branch first formats the fallback body from its localized text and then
				// looks up the matching template; that body is discarded below if the template is
				// enabled.
				if (queue.Type == QueueType.Direct)
				{
					// The format arguments are the encoded subject, sender and user name, followed
					// by the queue name.
					body += string.Format(Text.GetText("notification.aspose.mail.success.direct"), htmlSubject, htmlFrom, htmlUserName, queue.Name);

					template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_success_direct);
				}
				else if (queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual)
				{
					body += string.Format(Text.GetText("notification.aspose.mail.success.virtual"), htmlSubject, htmlFrom, htmlUserName, queue.Name);

					template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_success_virtual);
				}
				else if (queue.Type == QueueType.EbxDirect)
				{
					// For EbxDirect queues the device names the destination instead of the queue:
					// its IP address, followed by the description in parentheses when one is set.
					var device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
					deviceName = device.IpAddress;
					if (!string.IsNullOrEmpty(device.Description)) deviceName += " (" + device.Description + ")";

					// Ebx and Eb3 devices get the ebx text and template, and every other device
					// type gets the esf variant.
					if (device.Type == DeviceType.Ebx || device.Type == DeviceType.Eb3)
					{
						body += string.Format(Text.GetText("notification.aspose.mail.success.ebx"), htmlSubject, htmlFrom, htmlUserName, deviceName);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_success_ebx);
					}
					else
					{
						body += string.Format(Text.GetText("notification.aspose.mail.success.esf"), htmlSubject, htmlFrom, htmlUserName, deviceName);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_success_esf);
					}
				}
				else
				{
					// Any other queue type lands here; its enum name, lowercased when used, and
					// the queue name fill the text, with "undefined" standing in for an empty
					// queue name.
					queueType = string.IsNullOrEmpty(queue.Type.ToString()) ? "undefined" : queue.Type.ToString();
					queueName = string.IsNullOrEmpty(queue.Name) ? "undefined" : queue.Name;

					body += string.Format(Text.GetText("notification.aspose.mail.success"), htmlSubject, htmlFrom, htmlUserName, queueType.ToLower(), queueName);

					template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_success);
				}

				if (template != null && template.IsEnabled)
				{
					// The template replaces the fallback body entirely; default placeholders are
					// filled first, then the message-specific ones.
					body = template.HtmlData;

					body = PlaceholderReplacer.ReplaceDefaultPlaceholder(body);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.Subject, htmlSubject);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.MailTo, htmlFrom);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.UsernameDefault, htmlUserName);
					// The queue name goes in unencoded, while the subject, sender and user name
					// are HTML-encoded.
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.QueuenameDefault, queue.Name);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.QueueType, queueType.ToLower());
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.DevicenameDefault, deviceName);

					Notification.SendEmailNotification(from, template.Subject, body, "");
				}
				else
				{
					// With no template, or a disabled one, the fallback body is sent with the
					// configured subject and footer.
					Notification.SendEmailNotification(from, Config.EmailSubject, body, "<br/><br/>" + Config.EmailFooter);
				}
			}
		}

		/// <summary>
		/// Makes the same selection as Success, with a second choice inside each branch:
		/// existingUser picks the existing_user text and template instead of the plain ones. The
		/// PIN is added as the last format argument and also fills the Pin placeholder.
		/// </summary>
		public static void SuccessAndPin(string from, string subject, string userName, IMailPrint mailPrint, string pin, bool existingUser)
		{
			string body = string.Empty;
			string htmlSubject = WebUtility.HtmlEncode(subject);
			string htmlFrom = WebUtility.HtmlEncode(from);
			string htmlUserName = WebUtility.HtmlEncode(userName);
			IQueue queue = null;
			// mailPrint must not be null; when no queue is found for its QueueId, nothing is sent.
			if (!string.IsNullOrEmpty(mailPrint.QueueId.ToString()))
			{
				queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
			}

			if (queue != null)
			{
				IMailTemplate template = null;

				string queueType = string.Empty;
				string queueName = string.Empty;
				string deviceName = string.Empty;

				if (queue.Type == QueueType.Direct)
				{
					if (existingUser)
					{
						// The format arguments are the encoded subject, sender and user name, then
						// the queue name, then the PIN.
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin.existing_user.direct"), htmlSubject, htmlFrom, htmlUserName, queue.Name, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_existing_user_direct);
					}
					else
					{
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin.direct"), htmlSubject, htmlFrom, htmlUserName, queue.Name, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_direct);
					}
				}
				else if (queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual)
				{
					if (existingUser)
					{
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin.existing_user.virtual"), htmlSubject, htmlFrom, htmlUserName, queue.Name, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_existing_user_virtual);
					}
					else
					{
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin.virtual"), htmlSubject, htmlFrom, htmlUserName, queue.Name, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_virtual);
					}
				}
				else if (queue.Type == QueueType.EbxDirect)
				{
					// The device name is built as in Success: the IP address, then the description
					// in parentheses when one is set.
					var device = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
					deviceName = device.IpAddress;
					if (!string.IsNullOrEmpty(device.Description)) deviceName += " (" + device.Description + ")";

					// Ebx and Eb3 devices use the ebx variants, and all other devices use the esf
					// variants.
					if (device.Type == DeviceType.Ebx || device.Type == DeviceType.Eb3)
					{
						if (existingUser)
						{
							body += string.Format(Text.GetText("notification.aspose.mail.successandpin.existing_user.ebx"), htmlSubject, htmlFrom, htmlUserName, deviceName, pin);

							template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_existing_user_ebx);
						}
						else
						{
							body += string.Format(Text.GetText("notification.aspose.mail.successandpin.ebx"), htmlSubject, htmlFrom, htmlUserName, deviceName, pin);

							template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_ebx);
						}
					}
					else
					{
						if (existingUser)
						{
							body += string.Format(Text.GetText("notification.aspose.mail.successandpin.existing_user.esf"), htmlSubject, htmlFrom, htmlUserName, deviceName, pin);

							template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_existing_user_esf);
						}
						else
						{
							body += string.Format(Text.GetText("notification.aspose.mail.successandpin.esf"), htmlSubject, htmlFrom, htmlUserName, deviceName, pin);

							template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_esf);
						}
					}
				}
				else
				{
					// Fallback for any other queue type, with "undefined" standing in for an empty
					// queue name; the lowercased type name and the queue name come before the PIN.
					queueType = string.IsNullOrEmpty(queue.Type.ToString()) ? "undefined" : queue.Type.ToString();
					queueName = string.IsNullOrEmpty(queue.Name) ? "undefined" : queue.Name;
					if (existingUser)
					{
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin.existing_user"), htmlSubject, htmlFrom, htmlUserName, queueType.ToLower(), queueName, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin_existing_user);
					}
					else
					{
						body += string.Format(Text.GetText("notification.aspose.mail.successandpin"), htmlSubject, htmlFrom, htmlUserName, queueType.ToLower(), queueName, pin);

						template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_aspose_mail_successandpin);
					}
				}

				if (template != null && template.IsEnabled)
				{
					body = template.HtmlData;

					body = PlaceholderReplacer.ReplaceDefaultPlaceholder(body);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.Subject, htmlSubject);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.MailTo, htmlFrom);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.UsernameDefault, htmlUserName);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.QueuenameDefault, queue.Name);
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.QueueType, queueType.ToLower());
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.DevicenameDefault, deviceName);
					// The PIN is inserted as given, without HTML encoding.
					body = PlaceholderReplacer.Replace(body, PlaceholderReplacer.EPlaceholder.Pin, pin);

					Notification.SendEmailNotification(from, template.Subject, body, "");
				}
				else
				{
					// Sends the fallback body with the configured subject and the configured
					// footer after two line breaks.
					Notification.SendEmailNotification(from, Config.EmailSubject, body, "<br/><br/>" + Config.EmailFooter);
				}
			}
		}

		#endregion
	}
}
