/*
 * Handles the settings page's AJAX calls for the RADIUS login test, SMTP credentials, a test
 * email, mail templates, the install token file, licensing and per-device license switches. Each
 * public handler reads named string values from WebRequestArguments, acts on App.Config, the
 * DataBase factories or Installation, and answers with a JObject. Most handlers catch exceptions
 * and return WebTools.CreateErrorJson, so failures reach the page as JSON. Online licensing in
 * SettingDoSaveRegKey and pasted license text in SettingSaveLicenseFile both end in
 * TrySaveLicense. That method refreshes license counts and hands free licenses to unlicensed
 * devices, and the three switch handlers then report those counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.WebServer.Web.Request;
using quaravan.Core.App;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Web.Misc;
using quaravan.Core.Misc;
using System.Web;
using System.IO;
using quaravan.WebServer.Log;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Auth;
using quaravan.ToolBox.Misc;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Provides methods for the setting page
    /// </summary>
    sealed internal partial class AjaxSettingPage
    {
        #region Fields


        #endregion Fields

        #region Methods

        /// <summary>
        /// Tests the RADIUS authentication with the credentials from 'args' object
        /// </summary>
        /// <param name="args">WebRequestArguments containing JSON</param>
        /// <returns>JObject</returns>
        public JObject SettingTestRadiusAuthentication(WebRequestArguments args)
        {
            // Both values are trimmed before Base64 decoding, so whitespace around the encoded
            // text is dropped but the decoded text is passed on unchanged.
            string username = WebTools.DecodeBase64(args.GetStringValue("username").Trim());
            string password = WebTools.DecodeBase64(args.GetStringValue("password").Trim());

            // Only a false result leads to the error JSON. This handler has no try block, so an
            // exception from decoding or from the RADIUS call leaves the method.
            bool result = new RadiusAuthentication().TestAuthenticate(username, password);

            // The language is read once and used for whichever of the two messages is returned.
            var lang = App.Config.Language;
            if (!result)
            {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.radius.auth.test.failed", lang));
            }
            else
            {
                return new JObject { { "message", Text.GetText("setting.application.radius.auth.test.success", lang) } };
            }
        }

        /// <summary>
        /// Stores an SMTP login and password and turns SMTP authentication on. The config is
        /// changed only when both values are non-empty after trimming.
        /// </summary>
        public JObject SettingDoChangeSmtpCreds(WebRequestArguments args)
        {
            // pattern (ex.) #0
            string pattern1;

            var lang = App.Config.Language;
            try
            {
                // try to get datas from url-query
                string name = args.GetStringValue("name").Trim();
                // The password is Base64-decoded and then trimmed, while the name above is only
                // trimmed and is not decoded.
                string pass = WebTools.DecodeBase64(args.GetStringValue("pass")).Trim();

                // The check runs on the trimmed values, so an all-whitespace name such as "   "
                // becomes "" and takes the error branch with the config unchanged.
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(pass))
                {
                    #region save

                    // sets the settings
                    App.Config.SmtpAuth = true;
                    // SmtpAuth, SmtpLogin and SmtpPass are written together, and only in this
                    // branch.
                    App.Config.SmtpLogin = name;
                    App.Config.SmtpPass = pass;

                    // log
                    pattern1 = "[{0}] change config setting 'SmtpLogin' and 'SmtpPass'";
                    // The log records which keys changed but not their values.
                    Logger.Management().Info(String.Format(pattern1, execUser));

                    // return result as JSON
                    return new JObject { { "message", Text.GetText("setting.box.change.smtp.creds.message", lang) } };
                    #endregion
                }
                else
                {
                    // log
                    Logger.Management().Error("[" + execUser + "] empty name or password given");

                    // return error info as JSON
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.change.smtp.name.or.pass.empty", lang));
                }
            }
            catch (Exception ex)
            {
                // Any exception in this handler is logged and its raw message is sent back to the
                // page.
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }
        
        /// <summary>
        /// Test the send email status
        /// </summary>
        /// <param name="args">WebRequestArguments containing JSON</param>
        /// <returns>JObject</returns>
        public JObject SettingTestEmail(WebRequestArguments args)
        {
            // Sends one test email to the single address in "to". The sender, subject and footer
            // come from App.Config.
            var lang = App.Config.Language;
            try
            {
                // try to get datas from url-query
                string text = args.GetStringValue("text");
                string to = args.GetStringValue("to");

                // The recipient is checked before the host. When both are missing, the reply is
                // the "to empty" error. "to" is not trimmed, so a value of " " passes this check.
                if (!String.IsNullOrEmpty(to))
                {
                    // The body is the given text, two HTML line breaks, then the footer. For
                    // example, text "Hi" and footer "Bye" give "Hi<br/><br/>Bye".
                    if (!String.IsNullOrEmpty(App.Config.SmtpHost))
                    {
                        #region save
                        // create smtp object
                        Smtp smtp = new Smtp();

                        // send email
                        smtp.SendEmail(App.Config.EmailFrom,
                            App.Config.EmailSubject,
                            text + "<br/><br/>" + App.Config.EmailFooter, new string[] { to });

                        // return result as JSON
                        return new JObject { { "message", String.Format(Text.GetText("setting.box.test.email.message", lang), to) } };
                        #endregion
                    }
                    else
                    {
                        // An SMTP host is required. No send is attempted without one.
                        return WebTools.CreateErrorJson(Text.GetText("setting.box.test.email.host.empty", lang));
                    }
                }
                else
                {
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.test.email.to.empty", lang));
                }
            }
            catch (Exception ex)
            {
                // A failure inside Smtp.SendEmail lands here, and its message is returned to the
                // page.
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the stored mail template for a context, or defaults when none is stored,
        /// together with descriptions of the placeholders that context supports.
        /// </summary>
        public JObject SettingGetMailTemplate(WebRequestArguments args)
        {
            var retVal = new JObject();

            try
            {
                var context = args.GetStringValue("context");

                MailTemplateHelper.EMailTemplateContext emailTemplateContext;

                // Enum.TryParse here is case-sensitive. It also accepts a numeric string, which is
                // cast to the enum type.
                if (Enum.TryParse(context, out emailTemplateContext))
                {
                    // A null result means no template is stored for this context, and the defaults
                    // below are used instead.
                    var existingMailTemplate = DataBase.MailTemplateFactory.FindByContext(emailTemplateContext);

                    var availablePlaceholderDescriptions = new JArray();

                    // The placeholder descriptions are added in every valid-context case, whether
                    // or not a template is stored.
                    MailTemplateHelper.GetAllEPlaceholdersForContext(emailTemplateContext).ToList().ForEach(placeholder =>
                    {
                        availablePlaceholderDescriptions.Add(PlaceholderReplacer.GetPlaceholderDescriptionFromPlaceholder(placeholder));
                    });

                    retVal.Add("available_placeholder_descriptions", availablePlaceholderDescriptions);

                    // The key names "subject", "html_data" and "enabled" are the same in both
                    // branches, so the page reads one shape either way.
                    if (existingMailTemplate != null)
                    {
                        retVal.Add("subject", existingMailTemplate.Subject);
                        retVal.Add("html_data", existingMailTemplate.HtmlData);
                        retVal.Add("enabled", existingMailTemplate.IsEnabled);
                    }
                    else
                    {
                        // Defaults are the global email subject, the context's built-in text and
                        // enabled false. A context that was never saved, or was removed, therefore
                        // shows up disabled.
                        retVal.Add("subject", App.Config.EmailSubject);
                        retVal.Add("html_data", MailTemplateHelper.GetDefaultTextFromContext(emailTemplateContext));
                        retVal.Add("enabled", false);
                    }
                }
                else
                {
                    // An unparsable context is echoed inside the error text.
                    return WebTools.CreateErrorJson("Invalid email template context [" + context + "]");
                }
            }
            catch (Exception ex)
            {
                // This writes to the General log. Unlike the SMTP and license handlers, the
                // exception message is kept off the response.
                Logger.General().Error("SettingGetMailTemplate", "Unable to load email template: " + ex.Message);
                return WebTools.CreateErrorJson("Error while loading email template");
            }

            // This line is reached only after a valid context filled retVal.
            return retVal;
        }

        /// <summary>
        /// Saves a template built from the JSON in the "response" argument. On success it returns
        /// that same parsed JSON to the page.
        /// </summary>
        public JObject SettingSetMailTemplate(WebRequestArguments args)
        {
            var retVal = new JObject();

            try
            {
                // retVal is replaced by the parsed request object, so the reply mirrors what was
                // sent.
                retVal = WebRequestArguments.ParseJson(args.GetStringValue("response"));

                IMailTemplate mailTemplate = new MailTemplate(retVal);

                // A false return from AddOrUpdate gives a generic error, with nothing logged.
                if (!DataBase.MailTemplateFactory.AddOrUpdate(mailTemplate))
                {
                    return WebTools.CreateErrorJson("Error while adding / updating mail template");
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error("SettingSetMailTemplate", "Unable to save email template: " + ex.Message);
                return WebTools.CreateErrorJson("Error while saving email template");
            }

            return retVal;
        }

        /// <summary>
        /// Removes the template described by the "response" JSON. After removal,
        /// SettingGetMailTemplate falls back to defaults for that context, which matches the
        /// "reset" success text.
        /// </summary>
        public JObject SettingRemoveMailTemplate(WebRequestArguments args)
        {
            var retVal = new JObject();

            try
            {
                // Parsing or building the template can fail here, and that is handled by the outer
                // catch, which logs.
                MailTemplate mailTemplate = new MailTemplate(WebRequestArguments.ParseJson(args.GetStringValue("response")));

                try
                {
                    DataBase.MailTemplateFactory.Remove(mailTemplate);
                    // This text lookup passes no language argument, unlike the other handlers.
                    return WebTools.CreateSuccessJson(Text.GetText("setting.email.template.reset.success"));
                }
                catch
                {
                    // Any failure of Remove is caught here and answered with an error, with
                    // nothing logged.
                    return WebTools.CreateErrorJson("Error while removing mail template");
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error("SettingRemoveMailTemplate", "Unable to remove email template: " + ex.Message);
                return WebTools.CreateErrorJson("Error while removing email template");
            }
        }

        /// <summary>
        /// Writes a token file into the web directory and returns only its file name. The name is
        /// the lowercased product display name plus ".token".
        /// </summary>
        public JObject SettingGetTokenFile(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string regkey = args.GetStringValue("regkey");

                // sets the exchange filename
                string file = ApplicationInfo.Product.DisplayName.ToLower() + ".token";

                // The file holds a "#server identifier:" line followed by the current install
                // token, with lines separated by "\n".
                string data = $"#server identifier:\n{App.InstallToken.GetCurrentToken()}";
                if (!String.IsNullOrEmpty(regkey))
                {
                    // A given registration key is put in front with its hyphens removed. For
                    // example, "AB-CD" gives "#reg key:\nABCD\n#server identifier:\n<token>".
                    data = $"#reg key:\n{regkey.Replace("-", "")}\n{data}";
                }

                // log
                Logger.Management().Info(String.Format("[{0}] create install token file", execUser));

                // File.WriteAllText creates the file or overwrites it, so each call replaces the
                // previous token file.
                File.WriteAllText(Path.Combine(App.Application.WebDirectory, file), data);

                // return result as JSON
                return new JObject { { "file", file } };
            }
            catch (Exception ex)
            {
                // log
                Logger.Management().Error(ex);

                // return error info as JSON
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Sets the offline licensing flag without conditions and returns the value read back from
        /// config. It has no try block.
        /// </summary>
        public JObject SettingDoEnableOfflineLicensing(WebRequestArguments args)
        {
            var retVal = new JObject();

            App.Config.OfflineLicensingEnabled = true;
            retVal.Add("offlineLicensingEnabled", App.Config.OfflineLicensingEnabled);

            return retVal;
        }

        /// <summary>
        /// Requests a license online for the registration key and saves it through TrySaveLicense.
        /// The key is sent as given, hyphens included.
        /// </summary>
        public JObject SettingDoSaveRegKey(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string regkey = args.GetStringValue("regkey");

                if (!String.IsNullOrEmpty(regkey))
                {
                    try
                    {
                        // TrySaveLicense also runs inside this try. An exception thrown while
                        // saving, other than LicException, is therefore answered with offline true
                        // by the second catch.
                        string license = new Licensing().GetLicense(regkey);

                        // log
                        Logger.Management().Info(String.Format("[{0}] online licensing > connection OK", execUser));

                        return TrySaveLicense(license, lang);
                    }
                    catch (Licensing.LicException exc)
                    {
                        Logger.Management().Info($"[{execUser}] error while getting license online: '{exc.Message}'");
                        // The exception message is compared by exact, case-sensitive string. Any
                        // message not listed falls through to the offline reply, as does any other
                        // exception type.
                        if (exc.Message == "Downgrade")
                        {
                            return WebTools.CreateErrorJson(Text.GetText("setting.box.license.downgrade", lang));
                        }
                        else if (exc.Message == "WrongTokenForUpdate")
                        {
                            return WebTools.CreateErrorJson(Text.GetText("setting.box.license.update.only", lang));
                        }
                        else if (exc.Message == "AllreadyInUse")
                        {
                            return WebTools.CreateErrorJson(Text.GetText("setting.box.license.in.use", lang));
                        }
                        else if (exc.Message == "NotLast")
                        {
                            return WebTools.CreateErrorJson(Text.GetText("setting.box.license.wrong.license", lang));
                        }
                        else if (exc.Message == "Internal")
                        {
                            // This message and the "NotFound" one are fixed English text rather
                            // than localized lookups.
                            return WebTools.CreateErrorJson("Internal error at License server. Please contact support.");
                        }
                        else if (exc.Message == "NotFound")
                        {
                            return WebTools.CreateErrorJson("License for this Registration key was not found on the licensing server.");
                        }
                        else
                        {
                            // offline licensing required
                            return new JObject { { "offline", true } };
                        }
                    }
                    catch (Exception)
                    {
                        // log
                        Logger.Management().Info(String.Format("[{0}] online licensing is not available", execUser));

                        // show offline licensing if online licensing not available
                        return new JObject { { "offline", true } };
                    }
                }
                else
                {
                    // A null or empty key fails here. Whitespace is not trimmed first.
                    return WebTools.CreateErrorJson("empty registration key");
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Saves license text pasted or uploaded by the user through the same path as online
        /// licensing.
        /// </summary>
        public JObject SettingSaveLicenseFile(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string license = args.GetStringValue("license");

                if (!String.IsNullOrEmpty(license))
                {
                    // Carriage returns and line feeds are removed first, so text wrapped over
                    // several lines is joined. For example, "AB\r\nCD" becomes "ABCD".
                    return TrySaveLicense(license.Replace("\r", "").Replace("\n", ""), lang);
                }
                else
                {
                    return WebTools.CreateErrorJson("empty license file");
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Shared by both licensing paths. It asks Installation to store the license and maps the
        /// result to a reply. An empty JObject means success.
        /// </summary>
        private JObject TrySaveLicense(string license, Lang language)
        {
            // Success, Downgrade and UpdateOnly have their own branches. Any other result is
            // treated as wrong license data.
            var result = Installation.GetInstance().TrySaveLicense(license);
            if (result == Installation.LicensingResult.Success)
            {
                // update licenses
                DataBase.QueueFactory.UpdateLicenses();
                // Both factories refresh their license counts before LicensesAvailable is read, so
                // the check below sees the new license.
                DataBase.DeviceFactory.UpdateLicenses();

                // allocate licenses if available
                if (DataBase.DeviceFactory.LicensesAvailable > 0)
                {
                    // The available count is checked once before the loop. The loop then assigns
                    // true to every device whose License is false, and reads nothing back.
                    DataBase.DeviceFactory.GetAll().FindAll(device => device.License == false).ForEach(device => { device.License = true; });
                }
                // log
                Logger.Management().Info(String.Format("[{0}] new license successfully saved", execUser));

                // An empty object carries no error, which tells the page the license was accepted.
                return new JObject();
            }
            else if (result == Installation.LicensingResult.Downgrade)
            {
                // log
                Logger.Management().Error(String.Format("[{0}] Can not downgrade from professional to essential license.", execUser));

                // The Downgrade, UpdateOnly and fallback branches use the same text keys as the
                // matching online LicException cases.
                return WebTools.CreateErrorJson(Text.GetText("setting.box.license.downgrade", language));
            }
            else if (result == Installation.LicensingResult.UpdateOnly)
            {
                // log
                Logger.Management().Error(String.Format("[{0}] No original licenses for 'update license' found", execUser));

                return WebTools.CreateErrorJson(Text.GetText("setting.box.license.update.only", language));
            }
            else
            {
                // log
                Logger.Management().Error(String.Format("[{0}] wrong license data", execUser));
                Logger.Management().Error(">>> '" + license + "'");

                return WebTools.CreateErrorJson(Text.GetText("setting.box.license.wrong.license", language));
            }
        }

        /// <summary>
        /// Enables the professional trial only while the installation is in trial mode and not
        /// already professional. In every other state it returns the localized error.
        /// </summary>
        public JObject SettingTrialPro()
        {
            var lang = App.Config.Language;

            try
            {
                // Both conditions must hold. A trial that is already professional is refused, so
                // the call is not repeated.
                if (Installation.LicenseMode == Installation.Mode.Trial && Installation.ProVersion == false)
                {
                    Installation.GetInstance().EnableTrialPro();
                    return new JObject { { "ok", true } };
                }
                else
                {
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.trial.pro.error", lang));
                }
            }
            catch(Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches the license of the device whose oid is given, then reports the state that
        /// resulted and the device license counts.
        /// </summary>
        public JObject SettingDoSwitchLicenseEbx(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                // A missing or unparsable "on" becomes false, so such a request turns the license
                // off.
                bool on = WebRequestArguments.ParseBool(args.GetStringValue("on"), false);

                IDevice device = null;
                // An empty oid skips the lookup, and an unknown oid gives a null device. Both fall
                // through to the "unknown device" error below.
                if (!String.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(Oid.Parse(oid))) != null)
                {
                    device.License = on;

                    // log
                    Logger.Management().Info($"[{execUser}] device {device.UniqueIdentifier}: License > '{device.License}'");

                    string error = string.Empty;
                    // License is read back after the assignment. A value that differs from the
                    // request means the change did not take, and GetLicenseErrorMessage supplies
                    // the text. For example, on=true with the read-back value still false returns
                    // on false and a non-empty error.
                    if (device.License != on)
                    {
                        error = GetLicenseErrorMessage();
                    }
                    // "on" reports the read-back value rather than the request, and the counts are
                    // read after the change.
                    return new JObject {
                        { "on", device.License },
                        { "assigned", DataBase.DeviceFactory.LicensesAssigned },
                        { "available", DataBase.DeviceFactory.LicensesAvailable },
                        { "error", error }
                    };
                }

                // log
                Logger.Management().Error($"[{execUser}] unknown device BsonId '{ oid }'");

                // return error info as JSON
                return WebTools.CreateErrorJson("unknown device");
            }
            catch(Exception ex)
            {
                Logger.Management().Error(ex);
                // return error info as JSON
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Same steps as SettingDoSwitchLicenseEbx, on DataBase.DeviceFactory, returning the same
        /// keys and counts.
        /// </summary>
        public JObject SettingDoSwitchLicenseEsf(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                bool on = WebRequestArguments.ParseBool(args.GetStringValue("on"), false);

                IDevice device = null;
                // The empty-oid and not-found cases both fall through to the "unknown device"
                // error below.
                if (!String.IsNullOrEmpty(oid) && (device = DataBase.DeviceFactory.FindByOID(Oid.Parse(oid))) != null)
                {
                    device.License = on;

                    // log
                    Logger.Management().Info($"[{execUser}] device {device.UniqueIdentifier}: License > '{device.License}'");

                    string error = string.Empty;
                    // The same read-back check as in the Ebx handler decides whether an error text
                    // is returned.
                    if (device.License != on)
                    {
                        error = GetLicenseErrorMessage();
                    }
                    return new JObject {
                        { "on", device.License },
                        { "assigned", DataBase.DeviceFactory.LicensesAssigned },
                        { "available", DataBase.DeviceFactory.LicensesAvailable },
                        { "error", error }
                    };
                }

                // log
                Logger.Management().Error($"[{execUser}] unknown device BsonId '{ oid }'");

                // return error info as JSON
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                // return error info as JSON
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Switches the license of a SmartOne or DalvoVia found by oid. The counts come from
        /// DataBase.IcLicenseHelper and are returned under "assignedIc" and "availableIc".
        /// </summary>
        public JObject SettingDoSwitchLicenseIc(WebRequestArguments args)
        {
            var lang = App.Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                bool on = WebRequestArguments.ParseBool(args.GetStringValue("on"), false);

                // SmartOneFactory and DalvoViaFactory are reached through the static import of
                // DataBase.
                ISmartOne smartOne = null;
                IDalvoVia dalvoVia = null;

                // A SmartOne with this oid takes precedence; DalvoVias are searched only when none
                // is found.
                if (!String.IsNullOrEmpty(oid) && (smartOne = SmartOneFactory.FindByOID(Oid.Parse(oid))) != null)
                {
                    smartOne.License = on;

                    // log
                    Logger.Management().Info($"[{execUser}] smartOne {smartOne.IpAddress}: License > '{smartOne.License}'");

                    string error = string.Empty;
                    // As in the device handlers, a read-back value that differs from the request
                    // selects the license error message.
                    if (smartOne.License != on)
                    {
                        error = GetLicenseErrorMessage();
                    }
                    return new JObject {
                        { "on", smartOne.License },
                        { "assignedIc", DataBase.IcLicenseHelper.LicensesAssigned },
                        { "availableIc", DataBase.IcLicenseHelper.LicensesAvailable },
                        { "error", error }
                    };
                }

                // The oid is parsed again for this second lookup. If neither factory finds it, the
                // "unknown device" error follows.
                if (!String.IsNullOrEmpty(oid) && (dalvoVia = DalvoViaFactory.FindByOID(Oid.Parse(oid))) != null)
                {
                    dalvoVia.License = on;

                    // log
                    Logger.Management().Info($"[{execUser}] dalvoVia {dalvoVia.SerialNumber}: License > '{dalvoVia.License}'");

                    string error = string.Empty;
                    // The same read-back check applies to the DalvoVia.
                    if (dalvoVia.License != on)
                    {
                        error = GetLicenseErrorMessage();
                    }
                    return new JObject {
                        { "on", dalvoVia.License },
                        { "assignedIc", DataBase.IcLicenseHelper.LicensesAssigned },
                        { "availableIc", DataBase.IcLicenseHelper.LicensesAvailable },
                        { "error", error }
                    };
                }

                // log
                Logger.Management().Error($"[{execUser}] unknown device BsonId '{ oid }'");

                // return error info as JSON
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (Exception ex)
            {
                // Exceptions from either lookup or from a License assignment are logged here, and
                // their message is returned.
                Logger.Management().Error(ex);
                // return error info as JSON
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        #endregion Methods
    }
}
