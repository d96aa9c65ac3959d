/*
 * Pulls print mail from an Exchange inbox over EWS and decides, per message, whether the sender
 * may print. GetMessages lists and fetches inbox items through the shared client, passes each to
 * CheckMail and can delete it afterwards. CheckMail maps the sender to a user under the mail print
 * settings, which may fall back to a configured account or create a new one, and calls
 * SizeAndTokenMatch before accepting. Notifications and event log entries are sent along the way
 * for both acceptance and rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email;
using Aspose.Email.Clients.Exchange.WebService;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.FilePrint
{
    /// <summary>
    /// Derived classes supply the client; nothing here connects, authenticates or releases it.
    /// </summary>
    internal abstract class BaseExchangeConnector
    {
        #region Variables

        /// <summary>
        /// Must be assigned before any method runs, since every method that talks to the server
        /// dereferences it without a check.
        /// </summary>
        protected IEWSClient client;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the inbox item count, or -1 when the listing comes back null; server errors are
        /// not caught here and reach the caller.
        /// </summary>
        public virtual int TestServer()
        {
            var list = client.ListMessages(client.MailboxInfo.InboxUri);

            return list?.Count ?? -1;
        }


        /// <summary>
        /// A maxAttachmentCount of zero or less disables the cap. Any exception while listing or
        /// deleting ends the loop and is logged, and the messages collected so far are still
        /// returned.
        /// </summary>
        public virtual List<MailMessage> GetMessages(IMailPrint mailPrint, int maxAttachmentCount)
        {
            var ret = new List<MailMessage>();
            var mailPrintName = string.Empty;

            try
            {
                // Read inside the try so a null mailPrint is logged as an error under an empty
                // name instead of escaping.
                mailPrintName = mailPrint.Name;
                var messageInfoCollection = client.ListMessages(client.MailboxInfo.InboxUri);

                var attachmentCount = 0;

                foreach (var messageInfo in messageInfoCollection)
                {
                    MailMessage message = null;
                    try
                    {
                        // A failed fetch leaves message null, so that item is neither accepted nor
                        // deleted and the loop moves on.
                        message = client.FetchMessage(messageInfo.UniqueUri);
                    }
                    catch (Exception e)
                    {
                        Logger.General(nameof(GetMessages)).Error(mailPrintName, e);
                        EventLogger.Info("event.mailprint.exception",
                            new[] { mailPrintName, e.Message });
                    }

                    // check for valid mail
                    if (message != null && CheckMail(messageInfo.From.Address, messageInfo.Subject, messageInfo.Size, mailPrint))
                    {
                        // Only accepted messages add to the attachment count.
                        ret.Add(message);
                        attachmentCount += message.Attachments.Count;
                    }

                    // if configured mail is deleted
                    if (message != null && App.Config.MailPrintDeleteMail)
                    {
                        // Deletion covers every fetched message, whether CheckMail accepted it or
                        // not, so rejected mail is removed too.
                        client.DeleteItem(messageInfo.UniqueUri, DeletionOptions.Default);
                    }

                    // The cap is checked after a message is added, so a batch can exceed it: with
                    // a cap of 5 and messages carrying 3 and 4 attachments, the count reaches 7
                    // before the loop stops.
                    if (maxAttachmentCount > 0 && attachmentCount >= maxAttachmentCount)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.General(nameof(GetMessages)).Error(mailPrintName, e);
                EventLogger.Info("event.mailprint.exception", new[] { mailPrintName, e.Message });
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when a user is resolved and SizeAndTokenMatch passes; the size checked
        /// is the one from the inbox listing. The sender lookup comes first, then UseExistingUser
        /// is tried before CreateNewUser, and with neither set an unknown sender is rejected.
        /// </summary>
        public virtual bool CheckMail(string from, string subject, long size, IMailPrint mailPrint)
        {
            IUser user = null;

            // An empty sender address skips the lookup and is handled like an unknown sender.
            if (!string.IsNullOrEmpty(from))
            {
                user = DataBase.UserFactory.FindByMailAddress(from);
            }

            if (user == null)
            {
                if (mailPrint.UseExistingUser)
                {

                    // The configured UserID names the account used for senders with no user of
                    // their own; the notification carries that account's name and PIN.
                    if (mailPrint.UserID != null)
                    {
                        user = DataBase.UserFactory.FindByOID(mailPrint.UserID);
                        if (user != null)
                        {
                            if (SizeAndTokenMatch(from, subject, size, mailPrint))
                            {
                                if (mailPrint.Notification)
                                {
                                    if (mailPrint.SendPin)
                                    {
                                        NotifyUser.SuccessAndPin(from, subject, user.Name, mailPrint, user.Pin, true);
                                    }
                                    else
                                    {
                                        NotifyUser.Success(from, subject, user.Name, mailPrint);
                                    }
                                }

                                return true;
                            }
                        }
                        else
                        {
                            Logger.System(nameof(CheckMail)).Error($"Can't find user for mailAddress. From: {from} Subject: {subject}");
                            EventLogger.Info("event.mailprint.user.error", new[] { mailPrint.Name, from, subject });

                            Logger.System(nameof(CheckMail)).Error("Can't find user for anonymous printing. Anonymous printing is activated but no user is assigned.");
                            EventLogger.Warning("mobile_print.mail.anonymous.not.assigned.error");
                        }
                    }
                    else
                    {
                        Logger.System(nameof(CheckMail)).Error($"Can't find user for mailAddress. From: {from} Subject: {subject}");
                        EventLogger.Info("event.mailprint.user.error", new[] { mailPrint.Name, from, subject });

                        Logger.System(nameof(CheckMail)).Error("Can't find user for anonymous printing. Anonymous printing is activated but no user is assigned.");
                        EventLogger.Warning("mobile_print.mail.anonymous.not.assigned.error");
                    }
                }
                else if (mailPrint.CreateNewUser)
                {
                    // Size and token are checked before any account is created, so rejected mail
                    // never adds a user.
                    if (SizeAndTokenMatch(from, subject, size, mailPrint))
                    {
                        user = DataBase.UserFactory.FindByMailAddress(from);

                        if (user == null)
                        {
                            // The new account's name, full name and primary address are all the
                            // sender address, and its internal login password equals the generated
                            // PIN.
                            user = DataBase.UserFactory.Create(from, UserCreatorType.MAIL_PRINT);
                            user.Fullname = from;
                            user.Login.Type = LoginType.Internal;
                            user.Pin = DataBase.UserFactory.GenerateRandomPinAndWriteToDirectory(user, mailPrint.PinLength);
                            user.AllowMobilePinLogin = mailPrint.AllowMobilePinLogin;
                            user.PrimaryEmail = from;
                            user.Login.Password = user.Pin;

                            // Plain string comparison, so any other value, including a different
                            // letter case or null, leaves the user with no accounting.
                            if (mailPrint.AnonymUserAccType == "Balance")
                            {
                                user.AccountingType = UserAccType.Balance;
                                user.Balance.Value = mailPrint.StartBalance;
                            }
                            else if (mailPrint.AnonymUserAccType == "Quota")
                            {
                                user.AccountingType = UserAccType.Quota;
                                user.Quota.Total = mailPrint.QuotaPages;
                            }
                            else if (mailPrint.AnonymUserAccType == "Protocol")
                            {
                                user.AccountingType = UserAccType.Protocol;
                            }
                            else
                            {
                                user.AccountingType = UserAccType.None;
                            }

                            // RemoveOn is set only if days or hours is positive and is measured
                            // from local now: days 2 and hours 6 give 54 hours ahead, and days 1
                            // with hours -3 give 21 hours.
                            if (mailPrint.AutoDeleteUser)
                            {
                                if (mailPrint.AutoDeleteDays > 0 || mailPrint.AutoDeleteHours > 0)
                                {
                                    user.RemoveOn = DateTime.Now.AddDays(mailPrint.AutoDeleteDays).AddHours(mailPrint.AutoDeleteHours);
                                }
                            }

                            // A newly created user always receives the PIN when notifications are
                            // on, whatever SendPin says.
                            if (mailPrint.Notification)
                            {
                                NotifyUser.SuccessAndPin(from, subject, user.Name, mailPrint, user.Pin, false);
                            }

                            return true;
                        }

                        if (mailPrint.Notification)
                        {
                            if (mailPrint.SendPin)
                            {
                                NotifyUser.SuccessAndPin(from, subject, user.Name, mailPrint, user.Pin, true);
                            }
                            else
                            {
                                NotifyUser.Success(from, subject, user.Name, mailPrint);
                            }
                        }
                    }
                }
                else
                {
                    // With neither fallback enabled, mail from an unknown sender is only logged
                    // and rejected.
                    Logger.System(nameof(CheckMail)).Error("Can't find user for mailAddress. From: " + from + " Subject: " + subject);
                    EventLogger.Info("event.mailprint.user.error", new[] { mailPrint.Name, from, subject });
                }
            }
            else
            {
                try
                {
                    // Any exception from authentication or from the checks after it lands in the
                    // catch below, which logs it and lets the method return false.
                    user = new Authentication().AuthenticateByName(user.Name, false);

                    if (SizeAndTokenMatch(from, subject, size, mailPrint))
                    {
                        if (mailPrint.Notification)
                        {
                            if (mailPrint.SendPin)
                            {
                                NotifyUser.SuccessAndPin(from, subject, user.Name, mailPrint, user.Pin, true);
                            }
                            else
                            {
                                NotifyUser.Success(from, subject, user.Name, mailPrint);
                            }
                        }

                        return true;
                    }
                }
                catch (Exception e)
                {
                    Logger.System(nameof(CheckMail)).Error("Authentication Error " + e + " From: " + from +
                                                           " Subject: " +
                                                           subject);
                    EventLogger.Info("event.mailprint.user.not_valid",
                        new[] { mailPrint.Name, e.Message, user.Name, from, subject });
                }
            }

            return false;
        }

        /// <summary>
        /// The size check runs first and the token check only if size passes, so at most one
        /// rejection notice is sent per mail.
        /// </summary>
        public virtual bool SizeAndTokenMatch(string from, string subject, long size, IMailPrint mailPrint)
        {
            if (size > mailPrint.MaxMailSize)
            {
                Logger.System(nameof(SizeAndTokenMatch)).Error("Email is too large (" + size + "). From: " + from + " Subject: " +
                            subject);
                // The event log entry gets the size divided by 1024 with integer division, so 5000
                // becomes 4.
                EventLogger.Info("event.mailprint.too_big", new[] { mailPrint.Name, (size / 1024).ToString(), from, subject });
                if (mailPrint.Notification)
                {
                    NotifyUser.MailTooLarge(from, subject, size, mailPrint.MaxMailSize);
                }

                return false;
            }

            // A null or empty token disables the check; otherwise the subject must contain it with
            // exact, case-sensitive matching, and a null subject throws.
            if (!string.IsNullOrEmpty(mailPrint.SecurityToken) && !subject.Contains(mailPrint.SecurityToken))
            {
                Logger.System(nameof(SizeAndTokenMatch)).Error("Validation Token is missing in Subject. From: " + from + " Subject: " + subject);
                EventLogger.Info("event.mailprint.validation.token", new[] { mailPrint.Name, from, subject });
                if (mailPrint.Notification)
                {
                    NotifyUser.InvalidToken(from, subject);
                }

                return false;
            }

            return true;
        }

        #endregion
    }
}
