/*
 * Base class for mail-print connectors. It decides whether an incoming mail may print and under
 * which user, and it tests the configured mail server. CheckMail stores the sender, subject, size
 * and settings in instance fields, which SizeAndTokenMatch then reads. So SizeAndTokenMatch
 * depends on a prior CheckMail call on the same instance. A sender found by mail address is
 * authenticated. Otherwise a fixed existing user or a newly created user is used, depending on the
 * settings, or the mail is rejected. TestConnection validates the parameters, then gets a message
 * count from the cloud worker or from a protocol connector and maps it to a TestResult.
 */
using quaravan.Core.Auth;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.FilePrint
{
    public abstract class MailConnector
    {
        /// <summary>
        /// These fields hold the values of the last CheckMail call. Calls made on one instance at
        /// the same time would overwrite each other's values.
        /// </summary>
        private string from = String.Empty;
        private string subject = String.Empty;
        private long size = 0;
        private IMailPrint mailPrint;

        /// <summary>
        /// Negative values mean errors. TestConnection casts a non-negative message count directly
        /// to this type.
        /// </summary>
        public enum TestResult
        {
            Succeeded = 0,
            Failed = -1,
            MissingParameter = -2,
            ImapBadError = -3
        }

        protected MailConnector() { }

        /// <summary>
        /// Returns true when the mail may be printed. Notifications, and sometimes a new user
        /// account, are side effects of the checks.
        /// </summary>
        public bool CheckMail(string from, string subject, long size, IMailPrint mailPrint)
        {
            this.from = from;
            this.subject = subject;
            this.size = size;
            this.mailPrint = mailPrint;

            IUser user = null;
            // An empty sender skips the lookup, so user stays null and the fallback branches below
            // decide.
            if (!String.IsNullOrEmpty(from))
                user = UserFactory.FindByMailAddress(from);

            if (user == null)
            {
                // UseExistingUser is checked before CreateNewUser, so when both are set the fixed
                // user wins.
                if (mailPrint.UseExistingUser)
                {
                    if (mailPrint.UserID != null)
                    {
                        // The mail is printed under the configured user. The size and token rules
                        // still apply, and a notification goes back to the sender.
                        user = UserFactory.FindByOID(mailPrint.UserID);
                        if (user != null)
                        {
                            if (!SizeAndTokenMatch())
                                return false;

                            // Check Notification
                            if (mailPrint.Notification)
                            {
                                if (mailPrint.SendPin && !string.IsNullOrEmpty(user.Pin))
                                    NotifyUser.SuccessAndPin(this.from, this.subject, user.Name, mailPrint, user.Pin, true);
                                else
                                    NotifyUser.Success(this.from, this.subject, user.Name, mailPrint);
                            }
                        }
                        else
                        {
                            // A configured user id that finds no user is logged both as an unknown
                            // sender and as an unassigned anonymous user. The same happens when no
                            // id is set.
                            Logger.System().Error("Can't find user for mailAddress. From: " + this.from + " Subject: " + this.subject);
                            EventLogger.Info("event.mailprint.user.error", mailPrint.Name, this.from, this.subject);

                            Logger.System().Error("Can't find user for anonymous printing. Anonymous printing is activated but no user is assigned.");
                            EventLogger.Warning("mobile_print.mail.anonymous.not.assigned.error");

                            return false;
                        }
                    }
                    else
                    {
                        Logger.System().Error("Can't find user for mailAddress. From: " + this.from + " Subject: " + this.subject);
                        EventLogger.Info("event.mailprint.user.error", mailPrint.Name, this.from, this.subject);

                        Logger.System().Error("Can't find user for anonymous printing. Anonymous printing is activated but no user is assigned.");
                        EventLogger.Warning("mobile_print.mail.anonymous.not.assigned.error");

                        return false;

                    }

                }
                else if (mailPrint.CreateNewUser)
                {
                    // Token and size are checked before any account is created, so a rejected mail
                    // creates no user.
                    if (!SizeAndTokenMatch())
                        return false;

                    // The address lookup runs again, and a new user is created only if it still
                    // finds none.
                    user = UserFactory.FindByMailAddress(this.from);
                    if (user == null)
                    {
                        // The new user is an internal login named after the sender's address. A
                        // random PIN of PinLength digits is also used as the password.
                        user = UserFactory.Create(this.from, ToolBox.Misc.UserCreatorType.MAIL_PRINT);
                        user.Fullname = this.from;
                        user.Login.Type = LoginType.Internal;
                        user.Pin = UserFactory.GenerateRandomPinAndWriteToDirectory(user, mailPrint.PinLength);
                        user.AllowMobilePinLogin = mailPrint.AllowMobilePinLogin;
                        user.PrimaryEmail = this.from;
                        user.EmailAddresses.Add(this.from);
                        user.Login.Password = user.Pin;

                        // The AnonymUserAccType string picks the accounting mode. For example,
                        // "Quota" sets a quota of QuotaPages pages. Any unrecognised value gives
                        // None.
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

                        if (mailPrint.AutoDeleteUser)
                        {
                            // RemoveOn is now plus the days plus the hours. For example, 2 days
                            // and 6 hours gives a time 54 hours ahead. When both are zero,
                            // RemoveOn is not set.
                            if (mailPrint.AutoDeleteDays > 0 || mailPrint.AutoDeleteHours > 0)
                            {
                                user.RemoveOn = System.DateTime.Now.AddDays(mailPrint.AutoDeleteDays).AddHours(mailPrint.AutoDeleteHours);
                            }
                        }

                        // Check Notification
                        if (mailPrint.Notification)
                        {
                            // A new user is always sent the PIN when notifications are on. For an
                            // existing user, SendPin and a non-empty PIN are also required.
                            NotifyUser.SuccessAndPin(this.from, this.subject, user.Name, mailPrint, user.Pin, false);
                        }
                    }
                    else
                    {
                        // Check Notification
                        if (mailPrint.Notification)
                        {
                            if (mailPrint.SendPin && !string.IsNullOrEmpty(user.Pin))
                                NotifyUser.SuccessAndPin(this.from, this.subject, user.Name, mailPrint, user.Pin, true);
                            else
                                NotifyUser.Success(this.from, this.subject, user.Name, mailPrint);
                        }
                    }
                }
                else
                {
                    Logger.System().Error("Can't find user for mailAddress. From: " + this.from + " Subject: " + this.subject);
                    EventLogger.Info("event.mailprint.user.error", mailPrint.Name, this.from, this.subject);
                    return false;
                }
            }
            else
            {
                try
                {
                    // Check User
                    user = new Authentication().AuthenticateByName(user.Name, false);

                    if (!SizeAndTokenMatch())
                        return false;

                    // Check Notification
                    if (mailPrint.Notification)
                    {
                        if (mailPrint.SendPin && !string.IsNullOrEmpty(user.Pin))
                            NotifyUser.SuccessAndPin(this.from, this.subject, user.Name, mailPrint, user.Pin, true);
                        else
                            NotifyUser.Success(this.from, this.subject, user.Name, mailPrint);
                    }
                }
                catch (Exception ex)
                {
                    Logger.System().Error("Authentication Error " + ex + " From: " + this.from + " Subject: " + this.subject);
                    EventLogger.Info("event.mailprint.user.not_valid", mailPrint.Name, ex.Message, user.Name, this.from, this.subject);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A security token, when one is set, must appear in the subject as a case-sensitive
        /// substring; an empty token skips this check. The mail size must not exceed MaxMailSize.
        /// </summary>
        public bool SizeAndTokenMatch()
        {
            if (!String.IsNullOrEmpty(mailPrint.SecurityToken) && !subject.Contains(mailPrint.SecurityToken))
            {
                // Validation Token not found. Skip this mail
                Logger.System().Error("Validation Token is missing in Subject. From: " + this.from + " Subject: " + this.subject);
                EventLogger.Info("event.mailprint.validation.token", mailPrint.Name, this.from, this.subject);

                // Check Notification
                if (mailPrint.Notification)
                    NotifyUser.InvalidToken(this.from, this.subject);
                return false;
            }
            if (size > mailPrint.MaxMailSize)
            {
                // Mail too big. Don't add it to print jobs.
                EventLogger.Info("event.mailprint.too_big", mailPrint.Name, (size / 1024).ToString(), from, subject);

                // Check Notification
                if (mailPrint.Notification)
                    NotifyUser.MailTooLarge(from, subject, size, mailPrint.MaxMailSize);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns MissingParameter, ImapBadError or the cast message count. Any other exception is
        /// logged and rethrown.
        /// </summary>
        public static TestResult TestConnection(IMailPrint mailPrint)
        {
            // Only the cloud worker sets workflowId. When it is set, it is appended to the log
            // name as "_" plus its value.
            string workflowId = String.Empty;
            try
            {
                Logger.General().Info(mailPrint.Name, "Start TestConnection " + mailPrint.Protocol.ToString());

                if (!CheckMailPrintParameters(mailPrint))
                {
                    Logger.General().Error(mailPrint.Name, "End TestConnection " + mailPrint.Protocol.ToString() + " Result: Parameter missing.");
                    return TestResult.MissingParameter;
                }

                bool result = false;
                int count = 0;

                if (Config.CloudMode)
                {
                    count = CloudAsposeWorker.TestConnection(mailPrint, out workflowId);
                }
                else
                {
                    switch (mailPrint.Protocol)
                    {
                        case MailPrintProtocol.POP3:
                            count = new Pop3Connector(mailPrint).TestServer();
                            break;
                        case MailPrintProtocol.IMAP:
                            count = new ImapConnector(mailPrint).TestServer();
                            break;
                        case MailPrintProtocol.EXCHANGE:
                            count = new ExchangeConnector(mailPrint).TestServer();
                            break;
                        case MailPrintProtocol.EXCHANGE_ONLINE:
                            count = new ExchangeOnlineConnector(mailPrint).TestServer();
                            break;
                    }
                }

                // Any count of zero or more counts as success. A protocol that matches no case
                // leaves count at 0, which is also success.
                result = count >= 0;
                if (result)
                    Logger.General().Info(mailPrint.Name + (String.IsNullOrEmpty(workflowId) ? "" : "_" + workflowId), "End TestConnection " + mailPrint.Protocol.ToString() + " Result: " + result + ". Count of mails: " + count.ToString());
                else
                    Logger.General().Error(mailPrint.Name + (String.IsNullOrEmpty(workflowId) ? "" : "_" + workflowId), "End TestConnection " + mailPrint.Protocol.ToString() + " Result: " + result);
                // A count of 0 maps to Succeeded and -1 to Failed. A count of 7 becomes the value
                // 7, which has no name in TestResult.
                return (TestResult)count;
            }
            catch (Exception ex)
            {
                // As in GetMessages, this IMAP error is reported as its own result instead of
                // being thrown.
                if (ex.Message.Contains(ImapConnector.ImapBadError))
                {
                    Logger.General().Info(mailPrint.Name + (String.IsNullOrEmpty(workflowId) ? "" : "_" + workflowId), "End TestConnection " + mailPrint.Protocol.ToString() + " Result: " + ex.Message);
                    return TestResult.ImapBadError;
                }

                Logger.General().Error(mailPrint.Name + (String.IsNullOrEmpty(workflowId) ? "" : "_" + workflowId), "End TestConnection " + mailPrint.Protocol.ToString() + " Result: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Ports must be in the range 1 to 65535. A password is required only for Exchange Online.
        /// A protocol that matches no branch passes.
        /// </summary>
        public static bool CheckMailPrintParameters(IMailPrint mailPrint)
        {
            if (mailPrint.Protocol == MailPrintProtocol.POP3)
            {
                if (String.IsNullOrEmpty(mailPrint.Pop3.Hostname))
                    return false;
                if (mailPrint.Pop3.Port <= 0 || mailPrint.Pop3.Port > 65535)
                    return false;
                if (String.IsNullOrEmpty(mailPrint.Pop3.Username))
                    return false;
            }
            else if (mailPrint.Protocol == MailPrintProtocol.IMAP)
            {
                if (String.IsNullOrEmpty(mailPrint.Imap.Hostname))
                    return false;
                if (mailPrint.Imap.Port <= 0 || mailPrint.Imap.Port > 65535)
                    return false;
                if (String.IsNullOrEmpty(mailPrint.Imap.Username))
                    return false;
            }
            else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE)
            {
                if (String.IsNullOrEmpty(mailPrint.Exchange.EwsUrl))
                    return false;
                if (String.IsNullOrEmpty(mailPrint.Exchange.Username))
                    return false;
            }
            else if (mailPrint.Protocol == MailPrintProtocol.EXCHANGE_ONLINE)
            {
                if (String.IsNullOrEmpty(mailPrint.ExchangeOnline.ClientId))
                    return false;
                if (String.IsNullOrEmpty(mailPrint.ExchangeOnline.TenantId))
                    return false;
                if (String.IsNullOrEmpty(mailPrint.ExchangeOnline.Username))
                    return false;
                if (String.IsNullOrEmpty(mailPrint.ExchangeOnline.Password))
                    return false;
            }
            return true;
        }
    }
}
