/*
 * Serves the account page of the user portal over Ajax. One call reports the signed-in user's
 * settings as JSON, and another applies a single named change and replies with JSON. Both work on
 * the IUser and language given to the constructor, so an instance belongs to one user.
 * AccountGetSettings includes emails, aliases and job reassignment only when the matching Config
 * switches are on, and it shows quota figures according to the accounting type.
 * AccountChangeSetting dispatches on the request's "name" argument and reads the payload from
 * "value". It writes the change through the user object and answers with the updated values or
 * with an error object from WebTools.CreateErrorJson.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace quaravan.WebServer.Userportal.Ajax
{
    class AjaxAccountPage
    {
        /// <summary>
        /// User whose settings are read and changed; every case in AccountChangeSetting writes
        /// through this object.
        /// </summary>
        private IUser user;
        /// <summary>
        /// Used by ConvertToString and the balance placeholders; most AccountChangeSetting replies
        /// use Config.Language or the user's own stored language instead.
        /// </summary>
        private Lang language;  // web site language

        public AjaxAccountPage(IUser user, Lang language)
        {
            this.user = user;
            this.language = language;
        }

        internal JObject AccountGetSettings(WebRequestArguments args)
        {
            // The reply always carries pin and quick_print; the other keys appear only when their
            // Config switch or accounting type applies.
            JObject json = new JObject();
            json.Add("pin", this.user.Pin);

            if (Config.UserportalEmailSelfAssignment)
            {
                // Unconfirmed addresses are those still waiting for the confirmation link that the
                // email_add case mails out.
                json.Add("emails", new JArray(this.user.EmailAddresses));
                json.Add("unconfirmed_emails", new JArray(this.user.UnconfirmedEmails));
            }
            if (Config.UserportalAliasSelfAssignment)
            {
                json.Add("aliases", new JArray(this.user.Aliases));
            }
            if (this.user.AccountingType == UserAccType.Quota)
            {
                // Quota users get every counter, and a null counter shows as the localized
                // unlimited text, so Total 500 and Color null give "500" and that text.
                IQuota userQuota = this.user.Quota;

                JObject quotaValues = new JObject();
                quotaValues.Add("total", ConvertToString(userQuota.Total));
                quotaValues.Add("color", ConvertToString(userQuota.Color));
                quotaValues.Add("print", ConvertToString(userQuota.Print));
                quotaValues.Add("copy", ConvertToString(userQuota.Copy));
                quotaValues.Add("scan", ConvertToString(userQuota.Scan));
                quotaValues.Add("fax", ConvertToString(userQuota.Fax));

                json.Add("quota", quotaValues);
            }
            else if (this.user.AccountingType == UserAccType.Balance)
            {
                // Balance users see only the total; the per-function counters are replaced by the
                // localized unavailable text. Other accounting types get no quota key at all.
                IQuota userQuota = this.user.Quota;

                JObject quotaValues = new JObject();
                quotaValues.Add("total", ConvertToString(userQuota.Total));
                quotaValues.Add("color", Text.GetText("userportal.account.quota.value.unavailable", this.language));
                quotaValues.Add("print", Text.GetText("userportal.account.quota.value.unavailable", this.language));
                quotaValues.Add("copy", Text.GetText("userportal.account.quota.value.unavailable", this.language));
                quotaValues.Add("scan", Text.GetText("userportal.account.quota.value.unavailable", this.language));
                quotaValues.Add("fax", Text.GetText("userportal.account.quota.value.unavailable", this.language));

                json.Add("quota", quotaValues);
            }

           
            if (Config.UserportalAllowReassignJobs)
            {
                // Reported only while reassignment is allowed, matching the gate on the
                // assign_jobs_from_others case below.
                json.Add("assign_jobs_from_others", this.user.AssignJobsFromOthers);
            }
        
            json.Add("quick_print", this.user.Ewb.QuickPrint);
            return json;
        }

        //convert int type to string type
        private string ConvertToString(int? quota)
        {
            // Null means no limit and becomes the localized unlimited text in this page's
            // language.
            if (quota == null)
            {
                return Text.GetText("userportal.account.quota.value.unlimited", this.language);
            }
            // Any number is returned as its plain digits, for example 120 gives "120".
            return quota.ToString();
        }

        /// <summary>
        /// Applies one account change chosen by the "name" argument and returns the JSON the page
        /// shows: updated values, a message, "skipped", an empty object, or an error JSON.
        /// </summary>
        internal JObject AccountChangeSetting(WebRequestArguments args, UserPortalSession session)
        {
            // The payload of every option arrives in "value" and is held in mail for all cases,
            // including the alias and boolean options.
            string mail = args.GetString("value");
            string optionKeyValue = args.GetString("name");

            // Every request is logged with the user name, the option and its value before any
            // validation runs.
            Logger.Management("AccountChangeSetting").Info(String.Format("[{0}] change config setting '{1}' >>> '{2}'",
                  this.user.Name,
                  optionKeyValue,
                  mail));

            switch (optionKeyValue)
            {
                case "email_add":
                    List<string> emails = new List<string>();
                    if (!string.IsNullOrEmpty(mail))
                    {
                        try
                        {
                            // MailAddress throws on a malformed address. That exception, and any
                            // other thrown in this block, lands in the outer catch and is reported
                            // as a format error.
                            MailAddress eMail = new MailAddress(mail);
                            // An address already tied to any user is refused with the in-use
                            // message; the lookup uses the parsed Address, not the raw input.
                            if (UserFactory.FindByMailAddress(eMail.Address) == null)
                            {
                                // send confirmation email
                                string validatedEMail = eMail.Address;
                                // A fresh GUID token and an expiry seven days from local now are
                                // stored with the pending address before the mail goes out, so the
                                // link in the mail can be matched later.
                                string token = Guid.NewGuid().ToString();
                                DateTime now = DateTime.Now;
                                DateTime valid = now.AddDays(7);
                                this.user.AddEmailForAuthentification(validatedEMail, token, valid);

                                try
                                {
                                    string linkUrlPath = Config.UserportalUseSSL ? "https://" : "http://";
                                    string relativePath = $"/?page=authentication&email={Uri.EscapeDataString(validatedEMail)}&code={token}";
                                    string port = Config.HttpPortUserPortal.ToString();
                                    string ip = linkUrlPath + Config.IpAddress + ":" + port + relativePath;
                                    string ipExt = linkUrlPath + Config.IpAddressExternal + ":" + port + relativePath;

                                    string linkLocalHost = "";
                                    string linkExtern = "";
                                    string ifExtExist = "";

                                    if (Config.AzureMode)
                                    {
                                        // In Azure mode both links are replaced by the Azure user
                                        // portal URL plus the same relative path, dropping the
                                        // configured addresses and port.
                                        ip = ipExt = ApplicationInfo.Azure.UserPortalUrl + relativePath;
                                    }

                                    linkLocalHost = "<a href=" + ip + ">" + ip + "</a>";
                                    linkExtern = "<a href=" + ipExt + ">" + ipExt + "</a>";
                                    // With an external address configured, the body offers both
                                    // links through notification3; otherwise notification2 is
                                    // followed by the local link only.
                                    if (Config.IpAddressExternal != "")
                                    {
                                        ifExtExist = string.Format(Text.GetText("userportal.account.email.add.notification3"),
                                                linkLocalHost, linkExtern);
                                    }
                                    else
                                    {
                                        ifExtExist = Text.GetText("userportal.account.email.add.notification2") + "<br/><br/>"
                                            + linkLocalHost;
                                    }
                                    // The body is notification1 filled with full name and login
                                    // name, then the link part, notification4 and the configured
                                    // footer, joined with HTML line breaks.
                                    string mailContent = String.Format(Text.GetText("userportal.account.email.add.notification1"),
                                                        user.Fullname, user.Name) + " " +
                                                        ifExtExist + "<br/><br/>" +
                                                        Text.GetText("userportal.account.email.add.notification4")
                                                        + "<br/><br/><br/>" + Config.EmailFooter;
                                    Smtp smtp = new Smtp();
                                    smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, mailContent, new string[] { validatedEMail });
                                }
                                catch (Exception ex)
                                {
                                    Logger.Management("AccountChangeSetting").Error("[Userportal] email to '" + eMail.Address + "' could not be transmitted.");
                                    Logger.Management("AccountChangeSetting").Error(ex);

                                    // Rolling back the pending entry keeps an unconfirmed address
                                    // off the account when its link was never delivered.
                                    this.user.RemoveEmailForAuthentification(validatedEMail);
                                    return WebTools.CreateErrorJson(String.Format(
                                        Text.GetText("userportal.login.registration.hint.error"), eMail.Address));
                                }
                            }
                            else
                            {
                                return WebTools.CreateErrorJson(String.Format(
                                    Text.GetText("user.box.add.email.in.use"), mail));
                            }
                        }
                        catch (Exception)
                        {
                            return WebTools.CreateErrorJson(Text.GetText("index.error.email.format"));
                        }
                    }
                    this.user.AddEmails(emails);
                    // The reply returns both lists, so a new address shows under
                    // unconfirmed_emails, with a confirmation text in Config.Language. An empty
                    // value skips all checks and mailing and gives the same reply.
                    return new JObject { { "value", new JArray(this.user.EmailAddresses) }
                                        , { "unconfirmed_emails", new JArray(this.user.UnconfirmedEmails) }
                                        , { "message", Text.GetText("userportal.account.email.add.confirmation", Config.Language) } };

                case "emails_remove":
                    // The value holds a list read by ParseStringList; an empty result leaves the
                    // stored addresses untouched.
                    List<string> emailsRemove = WebRequestArguments.ParseStringList(mail);
                    if (emailsRemove.Count > 0)
                    {
                        this.user.RemoveEmails(emailsRemove);
                    }
                    // The names just removed are also taken out of the unconfirmed list before it
                    // is sent back, so the reply leaves out every address the page asked to drop.
                    List<string> unconfirmedEmails = this.user.UnconfirmedEmails;
                    foreach (string email in emailsRemove)
                    {
                        unconfirmedEmails.RemoveAll(item => item == email);
                    }
                    return new JObject { { "value", new JArray(this.user.EmailAddresses) }
                                        , { "unconfirmed_emails", new JArray(unconfirmedEmails) } };

                case "alias_add":
                    string sAlias = string.Empty;

                    // An empty value or an alias the user already has goes straight to the error
                    // branch.
                    if (!string.IsNullOrEmpty(mail) && !user.Aliases.Contains(mail))
                    {
                        try
                        {
                            string alias = mail;

                            // Any user found by name, alias or UPN equal to the requested alias
                            // blocks it with the in-use error.
                            IUser checkAlias = UserFactory.FindByNameOrAliasOrUpn(alias, true);

                            if (checkAlias == null)
                            {
                                try
                                {
                                    // The notice is filled with full name, login name and the
                                    // alias and goes to the user's primary email. A failed send is
                                    // only logged, and the alias is still added below.
                                    var stringTemplate = Text.GetText("userportal.account.alias.add.notification");
                                    var stringTemplateConcatenate = stringTemplate + " <br/><br/><br/>";
                                    string mailContent = string.Format(stringTemplateConcatenate, user.Fullname, user.Name, alias) + Config.EmailFooter;

                                    Smtp smtp = new Smtp();
                                    smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, mailContent, new string[] { this.user.PrimaryEmail });
                                }
                                catch (Exception ex)
                                {
                                    Logger.Management("AccountChangeSetting").Error("[Userportal] email to '" + this.user.PrimaryEmail + "' could not be transmitted.");
                                    Logger.Management("AccountChangeSetting").Error(ex);
                                }
                            }
                            else
                            {
                                return WebTools.CreateErrorJson(string.Format(
                                     Text.GetText("user.box.add.alias.in.use"), mail));
                            }

                            sAlias = alias;
                        }
                        catch (Exception)
                        {
                            // Any exception from the lookup is reported as an alias format error.
                            return WebTools.CreateErrorJson(Text.GetText("index.error.alias.format"));
                        }
                    }
                    else
                    {
                        return WebTools.CreateErrorJson(string.Format(
                                    Text.GetText("userportal.login.alias.hint.error"), sAlias));
                    }
                    // The reply returns the full alias list and a confirmation in Config.Language
                    // naming the new alias.
                    this.user.AddAlias(sAlias);
                    return new JObject { { "value", new JArray(this.user.Aliases) }
                                        , { "message", string.Format(Text.GetText("userportal.account.alias.add.confirmation", Config.Language), sAlias) } };

                case "aliases_remove":
                    // Parsed the same way as emails_remove; an empty list leaves the aliases
                    // unchanged.
                    List<string> aliases = WebRequestArguments.ParseStringList(mail);
                    if (aliases.Count > 0)
                    {
                        this.user.RemoveAliases(aliases.ToArray());
                    }
                    return new JObject { { "value", new JArray(this.user.Aliases) } };

                case "pin":
                    try
                    {
                        // A new random PIN of Config.UserportalPinLength digits is generated and
                        // written to the directory. On failure the exception message goes to the
                        // page and the assignment is skipped.
                        user.Pin = UserFactory.GenerateRandomPinAndWriteToDirectory(user, Config.UserportalPinLength);
                    }
                    catch (Exception ex)
                    {
                        return WebTools.CreateErrorJson(ex.Message);
                    }
                    return new JObject { { "value", user.Pin } };

                case "password_change":
                    // All three passwords arrive Base64 encoded and are decoded before any
                    // comparison.
                    string currentPass = WebTools.DecodeBase64(args.GetString("currentPass"));
                    string newPass = WebTools.DecodeBase64(args.GetString("newPass"));
                    string confirmPass = WebTools.DecodeBase64(args.GetString("confirmPass"));
                    try
                    {
                        // Messages in this case use the user's stored language rather than the
                        // page language.
                        Lang language = this.user.Language;

                        // Only internal logins can be changed here; other login types get the
                        // not-possible message.
                        if (this.user.Login.Type == LoginType.Internal)
                        {
                            // compare with stored password
                            if (this.user.Login.Password == currentPass)
                            {
                                // check if new password matches confirmation and isn't empty
                                if (!string.IsNullOrEmpty(newPass) && !string.IsNullOrEmpty(confirmPass) && newPass.Equals(confirmPass))
                                {
                                    // Reached only when the current password matched and both new
                                    // fields are non-empty and identical. The reply masks the
                                    // value through WebTools.ReplacePassword.
                                    this.user.Login.Password = newPass;
                                    Logger.General("AccountChangeSetting").Info(user.Name, $"User password is set/changed");
                                    return new JObject { { "value", WebTools.ReplacePassword(this.user.Login.Password) }
                                                        , { "message", Text.GetText("user.box.change.pass.message", language) }};
                                }
                                else
                                {
                                    return WebTools.CreateErrorJson(Text.GetText("user.box.change.pass.error",
                                                    language));
                                }
                            }
                            else
                            {
                                return WebTools.CreateErrorJson(Text.GetText("user.box.change.pass.incorrect",
                                            language));
                            }
                        }
                        else
                        {
                            return WebTools.CreateErrorJson(Text.GetText("user.box.change.pass.not.possible",
                               language));
                        }
                    }
                    catch (Exception)
                    {
                        return WebTools.CreateErrorJson(Text.GetText("index.error.alias.format"));
                    }

                case "language_change":
                    JObject result = new JObject();
                    // The string goes through Lang's explicit conversion and is accepted only if
                    // its ToString form is a key of the available languages.
                    Lang l = (Lang)args.GetString("language");

                    if (Text.GetAvailableLanguages().ContainsKey(l.ToString()))
                    {
                        // Setting both the user and the session stores the choice and applies it
                        // to the current session at once.
                        this.user.Language = l;
                        session.Language = l;
                        result.Add("value", l.ToString());
                    }
                    else
                    {
                        // An unknown language is not an error; the reply only carries skipped.
                        result.Add("skipped", true);
                    }
                    return result;

                case "assign_jobs_from_others":
                    // When reassignment is not allowed the request is ignored, and an empty object
                    // is still returned.
                    if (Config.UserportalAllowReassignJobs)
                    {
                        bool assignJobsFromOthers;
                        // TryParse leaves false for any text other than a true/True form, so an
                        // unreadable value turns the option off.
                        bool.TryParse(mail, out assignJobsFromOthers);
                        this.user.AssignJobsFromOthers = assignJobsFromOthers;
                    }
                    return new JObject();

                case "quick_print":
                    bool quickPrint;
                    // Same parsing as above, without a Config gate: anything unparsable disables
                    // quick print.
                    bool.TryParse(mail, out quickPrint);
                    this.user.Ewb.QuickPrint = quickPrint;
                    return new JObject();

                default:
                    break;
            }

            // Unknown names fall through the switch to this error, which echoes the name back.
            return WebTools.CreateErrorJson("unknown type '" + optionKeyValue + "'");
        }
    }
}
