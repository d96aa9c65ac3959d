/*
 * Builds user notifications and delivers them as popup records and HTML e-mails over Smtp. Both
 * e-mail paths choose the body the same way. When the mail template for the given context exists
 * and is enabled, its HTML goes through ReplaceAllPlaceholders and is sent with the template
 * subject. Otherwise the plain message is sent with the configured subject, and usually with the
 * configured footer as well. GetUserEmail supplies the recipient, while the INotification overload
 * deletes the stored record after sending and SendOrCreateNotification creates popup records
 * first, catching and logging any failure.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Log;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;

namespace quaravan.Core.Misc;

internal sealed class Notification
{
    /// <summary>
    /// Takes the first address in user.EmailAddresses, where a null first entry counts as missing.
    /// Otherwise it builds the user name plus Config.EmailDomain, keeping a leading "@" of the
    /// domain as the separator or inserting one. If neither source gives a value, it logs an error
    /// and returns the empty string, which callers still pass to SendEmail as the recipient.
    /// </summary>
    private static string GetUserEmail(IUser user)
    {
        var userEmail = string.Empty;
        if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
        {
            userEmail = user.EmailAddresses[0] ?? string.Empty;
        }

        if (string.IsNullOrEmpty(userEmail))
        {
            if (string.IsNullOrEmpty(Config.EmailDomain))
            {
                Logger.General().Error(message: "No E-Mail Address found for user " + user.Name + " and Config.EmailDomain is " +
                                                Config.EmailDomain);
            }
            else
            {
                userEmail = Config.EmailDomain.StartsWith("@") ? user.Name + Config.EmailDomain : user.Name + "@" + Config.EmailDomain;
            }
        }

        return userEmail;
    }

    /// <summary>
    /// Has no try/catch, so an exception from the user lookup, the template lookup or SMTP
    /// propagates to the caller. In that case the delete below is never reached and the stored
    /// notification stays in place.
    /// </summary>
    public static void SendEmailNotification(INotification notification, MailTemplateHelper.EMailTemplateContext context, string? username = null,
        string? newUsername = null, IJob? job = null, string? queueName = null, string? popupType = null, string? ruleName = null)
    {
        // The user is found by notification.UserId, and GetUserEmail and ReplaceAllPlaceholders
        // both read it directly.
        var user = DataBase.UserFactory.FindByOID(notification.UserId);
        var userEmail = GetUserEmail(user);
        var message = notification.Message;

        var template = DataBase.MailTemplateFactory.FindByContext(context);
        if (template is { IsEnabled: true })
        {
            message = template.HtmlData;
            // queueName fills both the device-name and queue-name placeholders. The new queue name
            // is left null.
            message = ReplaceAllPlaceholders(message, user, username, newUsername, job, null, queueName, null, popupType, ruleName);
            var smtp = new Smtp();
            smtp.SendEmail(Config.EmailFrom, template.Subject, message, new[]
            {
                userEmail
            });
        }
        else
        {
            // Only the fallback body is decoded for &apos; and &quot;, because the template path
            // discards the stored message and uses the template HTML instead.
            message = message.Replace("&apos;", "'").Replace("&quot;", "\"");
            var smtp = new Smtp();
            smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, message + "<br/><br/>" + Config.EmailFooter, new[]
            {
                userEmail
            });
        }

        // Deletion runs only after SendEmail has returned, on either path.
        DataBase.NotificationFactory.Delete(new List<OID>
        {
            notification.Oid
        });
    }

    /// <summary>
    /// The footer is appended straight after the message with no separator, unlike the
    /// "&lt;br/&gt;&lt;br/&gt;" used elsewhere. Failures are logged to both loggers with recipient,
    /// message and exception text, then swallowed, so callers cannot tell whether the mail went
    /// out.
    /// </summary>
    public static void SendEmailNotification(string to, string subject, string message, string footer)
    {
        try
        {
            message = message.Replace("&apos;", "'").Replace("&quot;", "\"");
            var smtp = new Smtp();
            smtp.SendEmail(Config.EmailFrom, subject, message + footer, new[]
            {
                to
            });
        }
        catch (Exception ex)
        {
            Logger.General().Error(ex);
            EventLogger.Error("event.notification.error.details", new List<string>
            {
                to,
                message,
                ex.Message
            });
        }
    }

    /// <summary>
    /// With client-or-IP popup lookup active and username lookup off, the null client passed on
    /// here means no popup is created and an error is logged instead.
    /// </summary>
    public static void SendOrCreateNotification(IUser user, string message, MailTemplateHelper.EMailTemplateContext context, IJob? job = null, IDevice? device = null,
        string? deviceOrQueueName = null, string? newQueueName = null)
    {
        SendOrCreateNotification(user, null, message, context, job, device, deviceOrQueueName, newQueueName);
    }

    /// <summary>
    /// Popup creation and e-mail sending are independent. Depending on UsePopupNotification and
    /// UseEmailNotification, either one, both or neither may run, and a failed popup creation skips
    /// the mail because both share one try block.
    /// </summary>
    public static void SendOrCreateNotification(IUser user, string? clientForPopupNotification, string message, MailTemplateHelper.EMailTemplateContext context, IJob? job,
        IDevice? device, string? deviceOrQueueName, string? newQueueName)
    {
        try
        {
            var userEmail = GetUserEmail(user);

            // Create Notification Popup for Job for User or client ip address
            if (Config.UsePopupNotification)
            {
                // Username-based popup lookup takes precedence, and the client or IP address is
                // only used when it is off.
                if (Config.PopupFindPrintJobsByUsernameNew)
                {
                    DataBase.NotificationFactory.Create(user, Text.GetText("notification.message.head"), message, true);
                }
                else if (Config.PopupFindPrintJobsByClientOrIpAddress)
                {
                    if (string.IsNullOrWhiteSpace(clientForPopupNotification))
                    {
                        Logger.System().Error("Can't send popup notification to client. Notification message: " + message);
                    }
                    else
                    {
                        DataBase.NotificationFactory.Create(clientForPopupNotification, Text.GetText("notification.message.head"), message, true);
                    }
                }
            }

            if (Config.UseEmailNotification)
            {
                // From here message may be overwritten by the filled template, so the catch below
                // logs whichever text was current when the exception happened.
                var template = DataBase.MailTemplateFactory.FindByContext(context);
                if (template is { IsEnabled: true })
                {
                    message = template.HtmlData;
                    // This path supplies no old or new username, popup type or rule name, so those
                    // placeholders are replaced with null, and the rule name becomes "N/A".
                    message = ReplaceAllPlaceholders(message, user, null, null, job, device, deviceOrQueueName, newQueueName, null, null);
                    var smtp = new Smtp();
                    smtp.SendEmail(Config.EmailFrom, template.Subject, message, new[]
                    {
                        userEmail
                    });
                }
                else
                {
                    var smtp = new Smtp();
                    // The stored message is sent as given, followed by two HTML line breaks and
                    // the configured footer.
                    smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, message + "<br/><br/>" + Config.EmailFooter, new[]
                    {
                        userEmail
                    });
                }
            }
        }
        catch (Exception ex)
        {
            Logger.General().Error(ex);
            EventLogger.Error("event.notification.error.details", new List<string>
            {
                user.Name,
                message,
                ex.Message
            });
        }
    }

    /// <summary>
    /// Each step takes the previous result, starting with the default placeholders and then filling
    /// user, balance, job and naming values. Job-based values become "" when job is null.
    /// </summary>
    public static string ReplaceAllPlaceholders(string message, IUser user, string? usernameOld = null, string? usernameNew = null, IJob? job = null, IDevice? device = null,
        string? deviceOrQueueName = null, string? newQueueName = null, string? popupTypeDefault = null, string? ruleName = null)
    {
        message = PlaceholderReplacer.ReplaceDefaultPlaceholder(message);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.FullnameDefault, user.Fullname);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.UsernameDefault, user.Name);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.UsernameOld, usernameOld);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.UsernameNew, usernameNew);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Aliases, string.Join(", ", user.Aliases));
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Department, user.DepartmentName);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.MailTo, user.PrimaryEmail);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.HomeDir, user.HomeDirectory);

        // Each amount is cast to long before CurrencyBuilder formats it with the configured usage
        // format, so any fractional part is dropped.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Balance,
            new CurrencyBuilder().Create((long)user.Balance.Value, Config.CurrencyFormatUsage, true));
        // The reserved amount comes from EbxSessionFactory for this user, not from user.Balance.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Reserved,
            new CurrencyBuilder().Create((long)DataBase.EbxSessionFactory.GetReservedBudgetInternal(user), Config.CurrencyFormatUsage, true));
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Limit,
            new CurrencyBuilder().Create((long)user.Balance.Limit, Config.CurrencyFormatUsage, true));
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Warnlimit,
            new CurrencyBuilder().Create((long)user.Balance.WarnLimit, Config.CurrencyFormatUsage, true));

        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.CurrentQuota, user.Quota.Total.ToString());
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.FilenameDefault, job != null ? job.DocumentName : "");
        // The date uses the day, the full month name and the year, and the time uses the "T" long
        // time pattern, both in the current culture. Each is empty when the job has no Submitted
        // value.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.DateSubmitted,
            job != null ? job.Submitted != null ? job.Submitted.Value.ToString("dd. MMMM yyyy") : "" : "");
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.TimeSubmitted,
            job != null ? job.Submitted != null ? job.Submitted.Value.ToString("T") : "" : "");
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.ProjectNameDefault, job != null ? job.ProjectName : "");
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.SubProjectNameDefault, job != null ? job.SubprojectName : "");
        // IPP jobs show IppJobId, and all other jobs show JobId.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.JobnameDefault,
            job != null ? job.IsIpp ? job.IppJobId : job.JobId : "");
        // Cost and Pages need both job and device, and become "" if either is missing.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Cost, job != null && device != null
            ? new CurrencyBuilder().Create((long)new PriceCalculator().CalcPrice(user, device, job), true)
            : "");
        // Pages sums a one-job list through QuotaChecker, counting it as colour when the job's
        // SetColor is non-empty. The resulting Total is turned into a string by appending "".
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.Pages,
            job != null && device != null ? new QuotaChecker().SumUpCosts(new List<IJob>
                {
                    job
                }, !string.IsNullOrEmpty(job.PrintOrNull?.SetColor ?? "")).Total + ""
                : "");
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.DevicenameDefault, deviceOrQueueName);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.QueuenameDefault, deviceOrQueueName);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.QueuenameNew, newQueueName);
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.PopupTypeDefault, popupTypeDefault);
        // Only the rule name has a fallback, "N/A", while the other optional values are passed to
        // Replace even when null.
        message = PlaceholderReplacer.Replace(message, PlaceholderReplacer.EPlaceholder.RuleName, ruleName ?? "N/A");
        return message;
    }
}
