/*
 * Writes license warnings to the event log and, when enabled, emails the administrator about a
 * license, maintenance or trial expiry that is near. Execute first checks the license mode and
 * logs demo, expiry, maintenance, version or trial entries. It then builds an HTML message from
 * localized texts whose keys carry a product-specific prefix and sends it over SMTP. The
 * ExpireWarningLicense and ExpireWarningTrial flags in Config are cleared before sending. Later
 * runs therefore skip the email while the flag stays false, even if this send failed.
 */
using System;
using System.Globalization;

using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal class AdminNotificationTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            // Do not send notification emails in cloud mode
            if (Config.CloudMode)
            {
                return;
            }

            // Event log entries are written on every run outside cloud mode, whether or not an
            // email follows.
            switch (Installation.LicenseMode)
            {
                case Installation.Mode.Demo:
                    EventLogger.Error("event.license.demo_mode");
                    break;
                case Installation.Mode.Licensed:
                    // The check fires once today plus one month reaches the expiry date. An expiry
                    // 20 days away logs the error; one 40 days away does not.
                    if (DateTime.Now.Date.AddMonths(1) >= Installation.LicenseExpires.Date)
                    {
                        EventLogger.Error("event.license.license_expire", new[] { Installation.LicenseExpires.Date.ToString() });
                    }
                    // Without maintenance only this warning is logged. The near-expiry check on
                    // the maintenance date runs only when maintenance exists.
                    if (!Installation.HasMaintenance)
                    {
                        EventLogger.Warning("event.license.no_maintenance");
                    }
                    else if (DateTime.Now.Date.AddMonths(1) >= Installation.Maintenance.Date)
                    {
                        EventLogger.Warning("event.license.no_maintenance_warning", new[] { Installation.Maintenance.Date.ToString() });
                    }
                    if (!Installation.HasValidVersion)
                    {
                        EventLogger.Error("event.license.invalid_version", new[] { Installation.LastRunningVersion.ToString() });
                    }
                    break;
                case Installation.Mode.Trial:
                    // Five or fewer days left log an error, six to ten a warning, and more than
                    // ten nothing. For example, 7 days left gives a warning.
                    if (Installation.TrialDaysLeft <= 5)
                    {
                        EventLogger.Error("event.license.trial", new[] { Installation.TrialDaysLeft.ToString() });
                    }
                    else if (Installation.TrialDaysLeft <= 10)
                    {
                        EventLogger.Warning("event.license.trial", new[] { Installation.TrialDaysLeft.ToString() });
                    }
                    break;
            }

            // The run ends here without any email when the admin address is empty and a sender
            // address is set.
            if (Config.EmailAdmin == string.Empty && Config.EmailFrom != null)
            {
                return;
            }

            // License emails need licensed mode and the ExpireWarningLicense flag. Trial emails
            // are handled in the else branch.
            if (Installation.LicenseMode == Installation.Mode.Licensed && Config.ExpireWarningLicense)
            {
                // Send notification only if license or maintenance expires within a month
                if (DateTime.Now.Date.AddMonths(1) < Installation.LicenseExpires.Date && DateTime.Now.Date.AddMonths(1) < Installation.Maintenance.Date)
                {
                    return;
                }

                string notification = "";
                string footer = "";
                string message = "";

                // The prefix picks a product-specific set of text keys; see GetKeyPrefix.
                string keyPrefix = GetKeyPrefix();

                // Two cases count days to the maintenance date. The third counts days to the
                // license expiry date and adds a contact footer with a shop link. An unmatched
                // product leaves message empty, so the email holds only the greeting, hint and
                // footers.
                switch (ApplicationInfo.Product.Name)
                {
                    case "bririTo":
                        // If the date is exactly one month away, the month text is used. Otherwise
                        // the days text is filled with the remaining day count, so 12 days left
                        // puts 12 into the text.
                        if (DateTime.Now.Date.AddMonths(1) == Installation.Maintenance.Date)
                        {
                            message = Text.GetText(keyPrefix + "setting.email.license.expire.notification.month");
                        }
                        else
                        {
                            message = string.Format(Text.GetText(keyPrefix + "setting.email.license.expire.notification.days"), (Installation.Maintenance.Date - DateTime.Now.Date).Days);
                        }
                        Logger.System().Info("Send notification email for maintenance expire.");
                        break;
                    case "MOPS":
                        if (DateTime.Now.Date.AddMonths(1) == Installation.LicenseExpires.Date)
                        {
                            message = Text.GetText(keyPrefix + "setting.email.license.expire.notification.month");
                        }
                        else
                        {
                            message = string.Format(Text.GetText(keyPrefix + "setting.email.license.expire.notification.days"), (Installation.LicenseExpires.Date - DateTime.Now.Date).Days);
                        }
                        footer = "<br/><br/>" + Text.GetText("mops.setting.email.contact") + "<br/><br/>" + GetNotificationLink();
                        Logger.System().Info("Send notification email for license expire.");
                        break;
                    case "talleZo":
                        if (DateTime.Now.Date.AddMonths(1) == Installation.Maintenance.Date)
                        {
                            message = Text.GetText(keyPrefix + "setting.email.license.expire.notification.month");
                        }
                        else
                        {
                            message = string.Format(Text.GetText(keyPrefix + "setting.email.license.expire.notification.days"), (Installation.Maintenance.Date - DateTime.Now.Date).Days);
                        }
                        Logger.System().Info("Send notification email for maintenance expire.");
                        break;
                    default:
                        break;
                }

                // The parts are joined as HTML in this order: greeting, blank line, message, hint,
                // optional product footer, then the configured email footer.
                notification += Text.GetText(keyPrefix + "setting.email.license.expire.notification.hello") + "<br/><br/>" +
                                message + "<br/>" +
                                Text.GetText(keyPrefix + "setting.email.license.expire.notification.hint") + footer +
                                "<br/><br/><br/>" + Config.EmailFooter;

                // Because the flag is cleared before the send, a failed send is not repeated on
                // the next run.
                Config.ExpireWarningLicense = false;

                try
                {
                    // A send failure is logged to the system log and shown as an event log error;
                    // it does not leave Execute.
                    Smtp smtp = new Smtp();
                    smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, notification, new[] { Config.EmailAdmin });
                }
                catch (Exception exc)
                {
                    Logger.System().Error("Sending notification e-mail to admin failed. Error: " + exc);
                    EventLogger.Error(Text.GetText("setting.email.send.failed"));
                }
            }
            else if (Installation.LicenseMode == Installation.Mode.Trial && Config.ExpireWarningTrial && Installation.TrialDaysLeft <= 10)
            {
                string notification = "";
                string footer = "";
                notification += string.Format(Text.GetText(GetKeyPrefix() + "setting.email.trial.expire.notification.days"), Installation.TrialDaysLeft);
                // Only one product gets the contact footer with the shop link.
                if(ApplicationInfo.Product.Name == "MOPS")
                {
                    footer = "<br/><br/>" + Text.GetText("mops.setting.email.contact") + "<br/><br/>" + GetNotificationLink();
                }
                notification += footer + "<br/><br/><br/>" + Config.EmailFooter;

                Logger.System().Info("Send Notification email for trial expire.");
                Config.ExpireWarningTrial = false;
                try
                {
                    Smtp smtp = new Smtp();
                    smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, notification, new[] { Config.EmailAdmin });
                }
                catch (Exception exc)
                {
                    Logger.System().Error("Sending notification e-mail to admin failed. Error: " + exc);
                    EventLogger.Error(Text.GetText("setting.email.send.failed"));
                }
            }
        }

        /// <summary>
        /// Maps the product name to its text key prefix. Unmatched names fall back to the same
        /// prefix as the first case.
        /// </summary>
        private string GetKeyPrefix()
        {
            switch (ApplicationInfo.Product.Name)
            {
                case "bririTo":
                    return "ef.";
                case "talleZo":
                    return "tallezo.";
                case "MOPS":
                    return "mops.";
                default:
                    return "ef.";
            }
        }

        public string GetNotificationLink()
        {
            // Only the exact culture name de-DE gets the first text; every other culture gets the
            // second.
            var dateFormat = CultureInfo.CurrentCulture.Name;
            if (dateFormat == "de-DE")
            {
                return Text.GetText("http://shop.example/buy.html");
            }
            else
            {
                return Text.GetText("http://shop.example/buy-english.html");
            }
        }

        public void UpdateAfterExecute(ITask task) { }
    }
}
