/*
 * Serves the HTML for each page of the HP device panel. It identifies the calling device by its IP
 * and decides which page to show. It then fills the shared HpPanelHtmlPage with index parameters
 * (scripts, styles, flags, currency settings) and page parameters before rendering that page's
 * template into the response. The requested page name can be replaced by service mode, welcome,
 * login or project selection, depending on device state and the logged-in user's settings. Every
 * rendered page writes the device's LastPage, and the next request's routing reads it, so the
 * order of page visits matters. Pages bound to a user go through checkForOkSession first.
 */
using System;
using System.IO;
using quaravan.ToolBox.Misc;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.HpPanel
{
    /// <summary>
    /// Keeps one HpPanelHtmlPage for the router's lifetime and exposes it through HtmlPage.
    /// </summary>
    internal class HpPanelHtmlRouter : HtmlRouterBase
    {
        /// <summary>
        /// Its Language starts as Config.Language and changes only when a request has an ok
        /// session. A later request without a logged-in user therefore keeps the language of the
        /// last one that had one.
        /// </summary>
        private HpPanelHtmlPage html;

        public HpPanelHtmlRouter()
        {
            html = new HpPanelHtmlPage(Config.Language);
        }

        public override HtmlPage HtmlPage
        {
            get { return html; }
        }

        /// <summary>
        /// Throws when the IP matches no device or the device has no HP part. The file reads below
        /// also throw if an asset file is missing. pageName is rewritten in this order: service
        /// mode, credentials-to-welcome, last-page-credentials-to-login, then project selection.
        /// Each later rewrite overrides the earlier ones.
        /// </summary>
        public override void GetHtmlForPage(string pageName, WebSessionBase session, WebRequest request, ref WebResponse response)
        {
            // The cast assumes the session passed in is always an HpPanelSession.
            HpPanelSession hpPanelSession = (HpPanelSession)session;
            string deviceIp = HpPanelTools.GetIp(session);
            IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(deviceIp);
            if (device == null)
            {
                throw new Exception(String.Format(Text.GetTextEwb("hp.general.error.device", session.Language), deviceIp));
            }

            if (device.HpOrNull == null)
            {
                throw new Exception(String.Format(Text.GetTextEwb("hp.general.error.hp_device", session.Language), deviceIp));
            }

            // Non-empty context ids from the panel session are copied to the device without a
            // refresh, and empty ones leave the stored ids unchanged.
            if (!string.IsNullOrEmpty(hpPanelSession.OXPdAuthenticationContextId))
            {
                device.HpOrNull.AuthenticationContextIdNoRefresh = hpPanelSession.OXPdAuthenticationContextId;
            }

            if (!string.IsNullOrEmpty(hpPanelSession.OXPdUIContextId))
            {
                device.HpOrNull.UIContextIdNoRefresh = hpPanelSession.OXPdUIContextId;
            }

            // A null ok session means nobody is logged in on this device. That allows service mode
            // below and makes the user-bound pages throw.
            IEbxSession? okSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
            Lang lang = html.Language;

            // Service mode takes over the panel only when nobody is logged in, so a user already
            // in a session keeps the page they asked for.
            if (device.ServiceModeEnabled && okSession == null)
            {
                pageName = "service_mode";
            }

            string devicePostfix = string.Empty;
            if (Config.DevelopmentMode)
            {
                // Takes the text after the last dot of the server's address. In development mode,
                // a server address ending in .42 makes every page title end with " - 42".
                devicePostfix = " - " + Config.IpAddress.Substring(Config.IpAddress.LastIndexOf('.') + 1, Config.IpAddress.Length - (Config.IpAddress.LastIndexOf('.') + 1));
            }

            if (pageName == "credentials" && device.HpOrNull.LoginType != EHpPanelLoginType.Embedded)
            {
                // NTLM / KERBEROS can not start with Credentials, because of a wrong context id
                pageName = "welcome";
            }

            // Whatever was requested, a device whose last page was credentials is sent to login.
            // This check runs after the two rewrites above and overrides them.
            if (device.HpOrNull.LastPage == HpPage.CREDENTIALS)
            {
                pageName = "login";
            }

            string userName = "";
            bool userUseProject = false;
            bool userProjectRequired = false;
            string actualPage = string.Empty;
            IUser? user = null;
            // Without an ok session the user stays null, the name stays empty and lang stays the
            // page's current language.
            if (okSession != null)
            {
                if (!DataBase.Oid.IsNull(okSession.UserId))
                {
                    user = DataBase.UserFactory.FindByOID(okSession.UserId);
                    if (user != null)
                    {
                        userName = user.Fullname;
                        lang = user.Language;

                        if (user.ProjectSettings.Use)
                        {
                            userUseProject = true;
                            userProjectRequired = user.ProjectSettings.Required;

                            // A required project with no last project diverts to project selection
                            // and keeps the asked-for page in actualPage. For example, a request
                            // for "copy" becomes "project_selection" with PAGE.TARGET_PAGE set to
                            // "copy".
                            if (user.ProjectSettings.Required && string.IsNullOrEmpty(user.ProjectSettings.LastProject))
                            {
                                actualPage = pageName;
                                pageName = "project_selection";
                            }
                        }
                    }
                }
            }

            // The language is applied to the page, the panel session and the ok session together,
            // so all later text lookups use the same language.
            if (okSession != null)
            {
                html.Language = lang;
                hpPanelSession.Language = lang;
                okSession.Language = lang;
            }

            // Booleans are lower-cased to "true"/"false" here. The INDEX.USER.* values further
            // down use ToString's "True"/"False" unchanged.
            html.AddIndexParam("DEVELOPMENT_MODE", Config.DevelopmentMode.ToString().ToLower());

            html.AddIndexParam("DEVICE.LOCKED.BOOLEAN", device.IsLocked.ToString().ToString().ToLower());
            // The cast truncates, so 90.9 seconds remaining is sent as "90".
            html.AddIndexParam("DEVICE.LOCKED.DURATION", ((int)device.LockedRemainingTime.TotalSeconds).ToString());
            html.AddIndexParam("DEVICE.LOCKED.TITLE", Text.GetText("hp.panel.device_locked.headline", lang));
            // Formatting with the literal strings "{0}" and "{1}" leaves those two placeholders in
            // the resulting text.
            html.AddIndexParam("DEVICE.LOCKED.MESSAGE", String.Format(Text.GetText("hp.panel.device_locked.message", lang), "{0}", "{1}"));

            // user is null here when nobody is logged in, and that null is passed to the
            // money-mode check.
            html.AddIndexParam("MONEY_MODE.BOOLEAN", HpTools.IsMoneyModeEnabled(device, user).ToString().ToLower());

            html.AddIndexParam("CHECK_COSTS_BEFORE_PRINT.BOOLEAN", Config.HpCheckCostsBeforePrint.ToString().ToLower());

            // The script and style files are read from disk and inlined into the page on every
            // request.
            html.AddIndexParam("CORE_LIBS_MIN.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/core/core.libs.min.js"));
            html.AddIndexParam("CORE_MIN.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/core/core.min.js"));
            html.AddIndexParam("HP_COMMON_MIN.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/helper/hp-common.min.js"));
            html.AddIndexParam("ONSCREEN_CONSOLE_MIN.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/dev/onscreen-console.min.js"));
            html.AddIndexParam("INDEX.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/index.min.js"));
            html.AddIndexParam("INDEX.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/index.css"));
            html.AddIndexParam("OMNILIB.JS", File.ReadAllText(Application.HpPanelDirectory + "/lib/oxpdui-omni.min.js"));
            html.AddIndexParam("OMNILIB.CSS", File.ReadAllText(Application.HpPanelDirectory + "/lib/oxpdui-omni.css"));
            html.AddIndexParam("INDEX.USER.USE_PROJECT", userUseProject.ToString());
            html.AddIndexParam("INDEX.USER.PROJECT_REQUIRED", userProjectRequired.ToString());
            html.AddIndexParam("INDEX.CURRENCY.SYMBOL", Config.CurrencySymbol);
            html.AddIndexParam("INDEX.CURRENCY.DECIMAL.SYMBOL", Config.CurrencyDecimalSymbol);
            html.AddIndexParam("INDEX.CURRENCY.DIGITS.AFTER.DECIMAL", Config.CurrencyDigitsAfterDecimal.ToString());

            html.AddIndexImageParam("loader.gif", Application.HpPanelDirectory + "/images/loader.gif");
            html.AddIndexImageParam("cancel.png", Application.HpPanelDirectory + "/images/assets/cancel.png");

            // LastActive is refreshed only for pages shown to a logged-in user. It is skipped for
            // service mode and the pre-login pages, and only happens when an ok session exists.
            if (pageName != "service_mode" &&
                pageName != "login" &&
                pageName != "credentials" &&
                pageName != "card_self_assignment" &&
                pageName != "welcome" &&
                okSession != null)
            {
                okSession.HpSession.LastActive = DateTime.Now;
            }

            // A page name that matches no case leaves response.Message unset and LastPage
            // unchanged. The index parameters above have already been added by then.
            switch (pageName)
            {
                case "copy":
                    {
                        // Throws when nobody is logged in, which is what lets okSession.UserId
                        // below be read without a null check.
                        checkForOkSession(deviceIp, okSession);

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.copy.page.title", lang) + " - " + userName + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/copy.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/copy.min.js"));
                        html.AddPageParam("PAGE.USER_OID", okSession.UserId.ToString());

                        html.AddIndexImageParam("left.png", Application.HpPanelDirectory + "/images/assets/left.png");
                        html.AddIndexImageParam("right.png", Application.HpPanelDirectory + "/images/assets/right.png");

                        html.AddImageParam("plus.png", Application.HpPanelDirectory + "/images/assets/plus.png");
                        html.AddImageParam("minus.png", Application.HpPanelDirectory + "/images/assets/minus.png");

                        html.AddImageParam("ColorBlack.png", Application.HpPanelDirectory + "/lib/assets/options/ColorBlack.png");
                        html.AddImageParam("Sides.png", Application.HpPanelDirectory + "/lib/assets/options/Sides.png");
                        html.AddImageParam("ImageAdjustment.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustment.png");
                        html.AddImageParam("ImageAdjustSharpnessless.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustSharpnessless.png");
                        html.AddImageParam("ImageAdjustSharpnessMore.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustSharpnessMore.png");
                        html.AddImageParam("ImageAdjustDarknessLess.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustDarknessLess.png");
                        html.AddImageParam("ImageAdjustDarknessMore.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustDarknessMore.png");
                        html.AddImageParam("ImageAdjustContrastLess.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustContrastLess.png");
                        html.AddImageParam("ImageAdjustContrastMore.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustContrastMore.png");
                        html.AddImageParam("ImageAdjustBgNormal.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustBgNormal.png");
                        html.AddImageParam("ImageAdjustBgCleaner.png", Application.HpPanelDirectory + "/lib/assets/options/ImageAdjustBgCleaner.png");
                        html.AddImageParam("OriginalSize.png", Application.HpPanelDirectory + "/lib/assets/options/OriginalSize.png");

                        html.AddImageParam("OneTouch.png", Application.HpPanelDirectory + "/lib/assets/OneTouch.png");

                        html.AddImageParam("edit.png", Application.HpPanelDirectory + "/images/assets/edit.png");

                        // The page is rendered before LastPage is recorded, and the next request's
                        // routing and the welcome logout read that value.
                        response.Message = html.GetHtml(pageName, "copy.html");
                        device.HpOrNull.LastPage = HpPage.COPY;
                        break;
                    }
                case "scan":
                    {
                        checkForOkSession(deviceIp, okSession);

                        html.AddPageParam("OPTIONSLIB.JS", File.ReadAllText(Application.HpPanelDirectory + "/lib/optionsLibrary.min.js"));
                        html.AddPageParam("OPTIONSLIB.CSS", File.ReadAllText(Application.HpPanelDirectory + "/lib/optionsLibrary.css"));
                        html.AddPageParam("OPTIONSLIBLOCALIZATION.JS", File.ReadAllText(Application.HpPanelDirectory + "/lib/localization/oxpdomnioptions.en-US.js"));

                        // Reloads the user from the session's user id, separately from the lookup
                        // above.
                        user = DataBase.UserFactory.FindByOID(okSession.UserId);
                        if (user != null)
                        {
                            html.AddPageParam("PAGE.USER_NAME", user.Name);
                            html.AddPageParam("PAGE.FROM_EMAIL", Config.EmailFrom.Address);
                            html.AddPageParam("PAGE.TO_EMAIL", user.PrimaryEmail);
                            html.AddPageParam("PAGE.TO_SMB_USER", user.Name);
                            // The SMB target is the user name followed by \SCAN\, for example
                            // "abc\SCAN\". A non-empty special home directory replaces the user
                            // name.
                            var smbHomeDir = user.Name + "\\SCAN\\";
                            if (!string.IsNullOrEmpty(user.HomeDirectorySpecial))
                            {
                                smbHomeDir = user.HomeDirectorySpecial + "\\SCAN\\";
                            }
                            html.AddPageParam("PAGE.USER_SMB_HOMEDIR", smbHomeDir);
                        }

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.scan.page.title", lang) + " - " + userName + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/scan.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/scan.min.js"));
                        html.AddPageParam("PAGE.USER_OID", okSession.UserId.ToString());

                        html.AddIndexImageParam("left.png", Application.HpPanelDirectory + "/images/assets/left.png");
                        html.AddIndexImageParam("right.png", Application.HpPanelDirectory + "/images/assets/right.png");

                        html.AddImageParam("DocFileType.png", Application.HpPanelDirectory + "/lib/assets/options/DocFileType.png");
                        html.AddImageParam("ColorBlack.png", Application.HpPanelDirectory + "/lib/assets/options/ColorBlack.png");
                        html.AddImageParam("Sides.png", Application.HpPanelDirectory + "/lib/assets/options/Sides.png");

                        html.AddImageParam("OneTouch.png", Application.HpPanelDirectory + "/lib/assets/OneTouch.png");

                        html.AddImageParam("edit.png", Application.HpPanelDirectory + "/images/assets/edit.png");

                        response.Message = html.GetHtml(pageName, "scan.html");
                        device.HpOrNull.LastPage = HpPage.SCAN;
                        break;
                    }
                case "printjobs":
                    {
                        checkForOkSession(deviceIp, okSession);

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.printjobs.page.title", lang) + " - " + userName + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/printjobs.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/printjobs.min.js"));
                        html.AddPageParam("PAGE.USER_OID", okSession.UserId.ToString());

                        html.AddIndexImageParam("left.png", Application.HpPanelDirectory + "/images/assets/left.png");
                        html.AddIndexImageParam("right.png", Application.HpPanelDirectory + "/images/assets/right.png");

                        // Passed as ToString's "True" or "False".
                        html.AddPageParam("PAGE.CREATE_PRINT_PREVIEW", Config.EnablePrintPreview.ToString());


                        html.AddImageParam("plus.png", Application.HpPanelDirectory + "/images/assets/plus.png");
                        html.AddImageParam("minus.png", Application.HpPanelDirectory + "/images/assets/minus.png");

                        html.AddImageParam("left.png", Application.HpPanelDirectory + "/images/assets/left.png");
                        html.AddImageParam("right.png", Application.HpPanelDirectory + "/images/assets/right.png");
                        html.AddImageParam("refresh.png", Application.HpPanelDirectory + "/images/assets/refresh.png");
                        html.AddImageParam("job_settings.png", Application.HpPanelDirectory + "/images/assets/job_settings.png");
                        html.AddImageParam("delete.png", Application.HpPanelDirectory + "/images/assets/delete.png");

                        html.AddImageParam("OneTouch.png", Application.HpPanelDirectory + "/lib/assets/OneTouch.png");

                        html.AddImageParam("edit.png", Application.HpPanelDirectory + "/images/assets/edit.png");

                        response.Message = html.GetHtml(pageName, "printjobs.html");
                        device.HpOrNull.LastPage = HpPage.PRINT;
                        break;
                    }
                case "project_selection":
                    {
                        // Reached either by a direct request or by the project rewrite above, and
                        // in both cases requires a logged-in user.
                        checkForOkSession(deviceIp, okSession);

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.project_selection.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/project_selection.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/project_selection.min.js"));

                        html.AddImageParam("left.png", Application.HpPanelDirectory + "/images/assets/left.png");
                        html.AddImageParam("right.png", Application.HpPanelDirectory + "/images/assets/right.png");

                        // Empty unless the project rewrite above stored the originally requested
                        // page.
                        html.AddPageParam("PAGE.TARGET_PAGE", actualPage);

                        response.Message = html.GetHtml(pageName, "project_selection.html");
                        device.HpOrNull.LastPage = HpPage.PROJECT_SELECTION;
                        break;
                    }
                case "message":
                    {
                        // All text parameters are HTML-encoded before they reach the template.
                        // resetDelay defaults to 0 when the parameter is absent.
                        string type = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("message_type"));
                        string title = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("message_title"));
                        string message = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("message_label"));
                        string confirmLabel = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("message_ok"));
                        int resetDelay = request.Parameters.GetInteger("message_reset", 0);

                        html.AddPageParam("PAGE.MESSAGE.TYPE", type);
                        html.AddPageParam("PAGE.MESSAGE.TITLE", title);
                        html.AddPageParam("PAGE.MESSAGE", message);
                        html.AddPageParam("PAGE.MESSAGE_OK", confirmLabel);
                        // Runs after the generic parameters, so the context-specific title,
                        // message and user id are added last.
                        new HpMessageRequestHandler().Handle(request, html);

                        // title is already encoded, so the window title carries the same encoded
                        // text as the page.
                        html.AddIndexParam("PAGE.TITLE", title + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/message.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/message.min.js"));

                        // PAGE.MESSAGE_RESET is added only for a positive delay, so 0 or a
                        // negative value leaves it out of the page.
                        if (resetDelay > 0)
                        {
                            html.AddPageParam("PAGE.MESSAGE_RESET", resetDelay.ToString());
                        }

                        response.Message = html.GetHtml(pageName, "message.html");
                        device.HpOrNull.LastPage = HpPage.MESSAGE;
                        break;
                    }
                // Needs no logged-in user, since it is shown exactly when there is none and
                // service mode is enabled.
                case "service_mode":
                    {
                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.service_mode.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/service_mode.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/service_mode.min.js"));

                        // The device's service-mode message is inserted as stored.
                        html.AddPageParam("PAGE.SERVICE_MODE.MESSAGE", device.ServiceModeMessage);

                        response.Message = html.GetHtml(pageName, "service_mode.html");
                        device.HpOrNull.LastPage = HpPage.SERVICE_MODE;
                        break;
                    }
                case "login":
                    {
                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.login.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/login.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/login.min.js"));

                        // Puts a hidden element with id login_ok into the login page.
                        html.AddPageParam("PAGE.LOGIN_OK", "<div style='display: none' id='login_ok'></div>");

                        response.Message = html.GetHtml(pageName, "login.html");
                        device.HpOrNull.LastPage = HpPage.LOGIN;
                        break;
                    }
                case "credentials":
                    {
                        bool pinRequired;
                        // TryParse leaves pinRequired false when the parameter is missing or not a
                        // boolean, and then no card id is added.
                        bool.TryParse(request.Parameters.GetStringValue("pin_required"), out pinRequired);

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.credentials.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/credentials.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/credentials.min.js"));

                        // Each login method is sent explicitly as "true" or "false".
                        html.AddPageParam("METHOD_USERNAME_PASSWORD_AVAILABLE", (device.HpOrNull.LoginMethodUsernamePassword ? "true" : "false"));
                        html.AddPageParam("METHOD_PIN_AVAILABLE", (device.HpOrNull.LoginMethodPin ? "true" : "false"));
                        html.AddPageParam("METHOD_CARD_AVAILABLE", (device.HpOrNull.LoginMethodCard ? "true" : "false"));

                        html.AddPageParam("LOGIN_METHOD_PRIO", device.HpOrNull.LoginMethodPrio.ToString());

                        // "tt" is the .NET AM/PM designator, so a time pattern containing it
                        // selects the 12-hour format.
                        html.AddPageParam("TIME_FORMAT_12", (Config.TimePattern.Contains("tt") ? "true" : "false"));

                        html.AddPageParam("PIN_REQUIRED", pinRequired ? "true" : "false");
                        if (pinRequired)
                        {
                            string cardId = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("card_id"));
                            html.AddPageParam("CARD_ID", cardId);
                        }

                        response.Message = html.GetHtml(pageName, "credentials.html");
                        device.HpOrNull.LastPage = HpPage.CREDENTIALS;
                        break;
                    }
                case "welcome":
                    {
                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.welcome.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/welcome.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/welcome.min.js"));
                        html.AddIndexParam("PAGE.LOGIN_OK", "");

                        // The HTML is rendered before any logout happens.
                        response.Message = html.GetHtml(pageName, "welcome.html");

                        // This reads LastPage before it is overwritten with WELCOME below. Moving
                        // that assignment above this check would stop the logout.
                        if (device.HpOrNull.LastPage == HpPage.LOGIN ||
                            device.HpOrNull.LastPage == HpPage.CARD_SELF_ASSIGNMENT)
                        {
                            // Logout the user, when the welcome mask will be displayed.
                            // This is normaly the case when the mask is coming from a
                            // Cancel Button Action.
                            HpLoginLogout.Logout(device, HpLogoutCaller.SignoutNotification, pageName);
                        }

                        device.HpOrNull.LastPage = HpPage.WELCOME;
                        break;
                    }
                case "card_self_assignment":
                    {
                        // Encoded here because it is placed straight into the page.
                        var cardId = System.Net.WebUtility.HtmlEncode(request.Parameters.GetStringValue("card_id"));

                        html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.card_self_assignment.page.title", lang) + devicePostfix);
                        html.AddIndexParam("PAGE.CSS", File.ReadAllText(Application.HpPanelDirectory + "/css/card_self_assignment.css"));
                        html.AddIndexParam("PAGE.JS", File.ReadAllText(Application.HpPanelDirectory + "/js/card_self_assignment.min.js"));

                        html.AddIndexParam("PAGE.LOGIN_OK", "");

                        // SHOW_CARD_ID and METHOD_USERNAME_PASSWORD_AVAILABLE are added only when
                        // true. The credentials page always sends "true" or "false" instead.
                        if (device.CardAssignShowCardId)
                        {
                            html.AddPageParam("SHOW_CARD_ID", "true");
                        }
                        html.AddPageParam("CARD_ID", cardId);

                        if (device.HpOrNull.LoginMethodUsernamePassword)
                        {
                            html.AddPageParam("METHOD_USERNAME_PASSWORD_AVAILABLE", "true");
                        }
                        // The confirm-method priority is always sent, as the enum's ToString text.
                        html.AddPageParam("CARD_SELF_ASSIGNMENT_CONFIRM_METHOD_PRIO", device.HpOrNull.CardSelfAssignmentConfirmMethodPrio.ToString());

                        response.Message = html.GetHtml(pageName, "card_self_assignment.html");
                        device.HpOrNull.LastPage = HpPage.CARD_SELF_ASSIGNMENT;

                        break;
                    }
            }
        }

        /// <summary>
        /// When there is no ok session, logs an error with the device IP and throws with the IP in
        /// the message. Otherwise it returns true, which the callers ignore.
        /// </summary>
        private bool checkForOkSession(string ip, IEbxSession? okSession)
        {
            if (okSession == null)
            {
                DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
                Logger.General().Error(ip, "okSession == null");
                throw new Exception("okSession == null (" + ip + ")");
            }
            return true;
        }
    }
}
