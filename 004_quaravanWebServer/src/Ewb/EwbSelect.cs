/*
 * Builds the HTML selection screen that a device panel shows after a user logs in, plus two small
 * JSON endpoints that change that user's select-screen preferences. GetPage is a chain of early
 * exits. It checks device and user, then the unknown-card redirect, a locked device, a session
 * that needs a project, active jobs and too little balance. Only after all of these does it
 * assemble the page from GetHeader, the main buttons, project or preference controls, any rights
 * message, GetProjectManual and GetStatusBar. The device, user and session records loaded at the
 * start are shared by every later step, so that lookup must run first. SetNoSelect and
 * SetQuickPrint answer with a JSON object that carries an "error" key on any failure and is empty
 * on success.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using Data = quaravan.Core.DB.DataBase;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Ewb
{
    sealed class EwbSelect
    {

        /// <summary>
        /// Renders the select page, or returns a different page (card assign, message or job list)
        /// when an earlier condition decides the flow. Checks run in a fixed order, so a locked
        /// device is reported before project, job or balance problems.
        /// </summary>
        public string GetPage(WebRequest request)
        {
            Lang language = EwbTools.GetLanguage(request);
            string result;
            IDevice dbDevice;
            IUser dbUser;

            // A non-empty result is a complete page, such as an error, and is returned as is.
            // dbDevice and dbUser are only used after this check passes.
            result = new EwbTools().CheckDeviceAndUser(request, out dbDevice, out dbUser);
            if (result.Length > 0) return result;
            // Gives the device a default mode string when none is stored, so later code always
            // sees a value.
            if (String.IsNullOrEmpty(dbDevice.EwbMode)) dbDevice.EwbMode = "e-BRIDGE X";

            // before continue with project select, the user must assign his card
            IUser anonymousUser = DataBase.UserFactory.GetUnknownCard();
            // The logged-in user counts as anonymous when its name equals that of the unknown-card
            // user. The check is skipped when no such user exists.
            if (anonymousUser != null && dbUser.Name == anonymousUser.Name)
                {
                IEbxSession anonSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, anonymousUser);
                // An anonymous session that holds a non-empty card value is sent to card
                // assignment instead of this page.
                if (anonSession != null && anonSession.Card != String.Empty) return new EwbCardAssign().GetPage(request);
            }
            //if locked by another user
            if (DataBase.EbxSessionFactory.GetDeviceLockedSession(dbDevice) != null)
            {
                // Seconds left until the wrong-login lock ends: last attempt plus
                // Config.WrongAuthMaxTime minutes, minus now. Example: last attempt at 10:00, max
                // time 5 and now 10:03:20 gives 100 s, passed as "logout_after=100".
                TimeSpan ts = new TimeSpan(dbDevice.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime).Ticks - DateTime.Now.Ticks);
                return new EwbMessage().GetPage(
                    request,
                    Text.GetTextEwb("ewb.no_user.headline", language),
                    Text.GetTextEwb("ewb.no_user.message", language),
                    "logout_after=" + ((int)Math.Round(ts.TotalSeconds)).ToString(),
                    false,
                    Text.GetTextEwb("ewb.no_user.ok", language)
                );
            }

            // The session is fetched or created for this device and user pair, and its Status,
            // Project and Rights drive the rest of the method.
            IEbxSession dbSession = DataBase.EbxSessionFactory.GetOrCreateSession(dbDevice, dbUser);
            if (dbSession.Status == EbxSessionStatus.NeedProject)
            {
                // With no project at all, the user is pointed to project selection. A session that
                // has a project but still needs one gets the re-login message that leads back to
                // "select".
                if(dbSession.Project == String.Empty) return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", language), Text.GetTextEwb("ewb.project.message.need_project", language), "project_select", true);
                return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", language), Text.GetTextEwb("ewb.project.message.need_relogin", language), "select");
            }

            // page for active jobs
            if (dbSession.Status == EbxSessionStatus.ActiveJobs)
            {
                // The job list is resolved per user, not per device. Each entry is labelled with
                // its device's description, or the device's unique identifier when the description
                // is empty.
                List<IEbxWorkflow> activeJobs = DataBase.EbxWorkflowFactory.GetActiveJobs(dbUser);
                string activeJobsText = Text.GetTextEwb("ewb.info.active_jobs", language) + "<br>";
                int counter = 0;
                foreach (IEbxWorkflow job in activeJobs)
                {
                    try
                    {
                        string deviceIdentifier = string.Empty;
                        // The device is looked up separately for the check and for each branch.
                        // Any exception while resolving it, such as a null result, ends in the
                        // catch below.
                        if (!String.IsNullOrEmpty(DataBase.DeviceFactory.FindByOID(job.DeviceId).Description)) { deviceIdentifier = DataBase.DeviceFactory.FindByOID(job.DeviceId).Description; }
                        else { deviceIdentifier = DataBase.DeviceFactory.FindByOID(job.DeviceId).UniqueIdentifier; }

                        activeJobsText += deviceIdentifier + " - " + job.Status.ToString() + "<br>";
                    }
                    catch
                    {
                        // A workflow whose device cannot be resolved is logged and deleted from
                        // the database while the page is being built, so the list shows only jobs
                        // that still have a device.
                        Logger.General().Info(job.WorkflowId, "Device for workflow not found, workflow with ID {0} and status '{1}' will be removed", job.WorkflowId, job.Status.ToString());
                        DataBase.EbxWorkflowFactory.Delete(job, "device for workflow not found");
                    }
                    // Failed entries count too. After the ninth job, successful or not, "..." is
                    // appended and the loop stops, even if that job was the last one.
                    counter++;
                    if (counter == 9)
                    {
                        activeJobsText += "...<br>";
                        break;
                    }
                }
                // The message page offers the "delete_paused" action, so the user can clear the
                // listed workflows before continuing.
                return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", language), activeJobsText, "delete_paused", true, Text.GetTextEwb("ewb.info.delete_workflows", language));
            }
            
            // page for no balance
            if (dbUser.AccountingType == UserAccType.Balance || dbUser.AccountingType == UserAccType.Balance)
            {
                BalanceChecker balanceChecker = new BalanceChecker();
                // Only balance-accounted users are checked here. A user without enough balance to
                // log in sees an explanation instead of the select page.
                if(!balanceChecker.HasUserEnoughBalanceToLogin(dbUser, dbDevice))
                {
                    // These are devices that hold budget reserved for this user, which explains
                    // why the balance looks too low.
                    List<IDevice> reservedDevices = DataBase.EbxSessionFactory.GetDevicesWithReservedBudgetInternal(dbUser);
                    string reservedDevicesText = string.Empty;
                    for(int i = 0; i < reservedDevices.Count; i++)
                    {
                        // At most six devices are named. When index 6 is reached, ", ..." is added
                        // and the loop stops. Example: eight devices give "A, B, C, D, E, F, ...".
                        if(i > 5)
                        {
                            reservedDevicesText += ", ...";
                            break;
                        }
                        if(i > 0)
                        {
                            reservedDevicesText += ", ";
                        }
                        reservedDevicesText += reservedDevices[i].UniqueIdentifier;
                        // A device with a description is shown as "identifier (description)".
                        if (!String.IsNullOrEmpty(reservedDevices[i].Description)) reservedDevicesText += " (" + reservedDevices[i].Description + ")";
                    }

                    string message = string.Empty;
                    // If budget is reserved, the text names the current balance, formatted as
                    // currency from the value cast to long, and the device list. Otherwise the
                    // generic no-balance text is used.
                    if (!string.IsNullOrEmpty(reservedDevicesText)) message += string.Format(Text.GetTextEwb("ewb.info.reserved_balance", language), new CurrencyBuilder().Create((long)dbUser.Balance.Value, true), reservedDevicesText);
                    else
                    {
                        message += Text.GetTextEwb("ewb.info.no_balance", language);
                        PriceCalculator.Prices prices = new PriceCalculator().GetPrices(dbUser, dbDevice);
                        // When both scan prices for this user and device are zero, a note is added
                        // that some functions are still available.
                        if (prices.ScanBlack == 0 && prices.ScanColor == 0)
                        {
                            message += Text.GetTextEwb("ewb.info.no_balance.functions_available", language);
                        }
                    }
                    return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", language), message, "select");
                }
            }

            bool hideColorPrint = false;
            // Color jobs are left out of the count only when the device is set to hide them and
            // the session lacks the color print right.
            if (dbDevice.HideColorPrintIfNoRights && dbSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
            {
                hideColorPrint = true;
            }
            int jobCount = new Printing(dbDevice, dbUser).GetJobCount(hideColorPrint);
            string jobsText = jobCount == 1 ? Text.GetTextEwb("ewb.job", language) : Text.GetTextEwb("ewb.jobs", language);
            // The single print button is disabled only by an empty job list, while print-all also
            // needs the login right.
            string disabledPrint = jobCount == 0 ? "disabled" : "";

            string disabledPrintAll = "";
            Dictionary<EbxPermission, EbxRightStatus> rights = dbSession.Rights;
            if (jobCount == 0 || rights[EbxPermission.AllowLogin] != EbxRightStatus.OK) disabledPrintAll = "disabled";

            Logger.General().Info(dbDevice.UniqueIdentifier, "jobCount=" + jobCount.ToString() + " disabledPrint=" + disabledPrint + " dbDevice=" + dbDevice.UniqueIdentifier + " dbUser=" + dbUser.Name + " hideColor=" + hideColorPrint.ToString());

            bool back = false;
            // A missing or unparsable "back" parameter leaves back false. A true value means the
            // user came back on purpose, so the direct jump below is skipped.
            bool.TryParse(request.GetParam("back"), out back);

            // Users who chose to skip this screen go straight to the job list, but only when
            // projects are off and login is allowed.
            if (dbUser.Ewb.DirectlyToJoblist && !dbUser.ProjectSettings.Use && rights[EbxPermission.AllowLogin] == EbxRightStatus.OK && back == false) return new EwbPrintSelect().GetPage(request);

            // Builds " Project - Subproject" for display. Example: "P1" and "S" give " P1 - S",
            // "P1" alone gives " P1", and both empty give "".
            string projectString = dbSession.Project == string.Empty ? string.Empty : dbSession.Project;
            projectString += dbSession.Subproject == string.Empty ? string.Empty : " - " + dbSession.Subproject;
            projectString = projectString == string.Empty ? string.Empty : " " + projectString;

            // content
            string page = GetHeader(request, dbUser);
            // The head section receives the device's card-assign-after-login setting along with
            // fixed display flags.
            page += "<body>" + new EwbHead().GetPage(request, true, true, false, true, dbDevice.CardAssignAfterLogin);
            page += "<div id='div_main'>";
            page += "<button " + disabledPrint + " id='btn_print'>" + Text.GetTextEwb("ewb.select.print", language) + " (" + jobCount + ") " + jobsText + "</button>";
            page += "<button " + disabledPrintAll + " id='btn_print_all'>" + Text.GetTextEwb("ewb.select.print_all", language) + "</button>";
            
            // Project users get the project row. Everyone else gets the quick print and
            // skip-select preference checkboxes, which are saved through SetQuickPrint and
            // SetNoSelect.
            if (dbUser.ProjectSettings.Use)
            {
                page += "<div id='div_project'>";
                page += "   <table id='tbl_project'><tr>";
                page += "       <td id='td_project_label'>";
                page += "           <div id='div_project_label'>"+Text.GetTextEwb("ewb.select.project", language)+"<span id='span_project_string'>"+ projectString +"</span></div>";
                page += "       </td>";
                page += "       <td id='td_project_none'>";
                // The clear-project button appears only when a project is optional and one is
                // already set.
                if(!dbUser.ProjectSettings.Required && !String.IsNullOrEmpty(projectString))
                {
                    page += "       <button id='btn_project_none'></button>";
                }
                page += "       </td>";
                page += "       <td id='td_project_manual'>";
                if (dbUser.ProjectSettings.Manual)
                {
                    page += "       <button id='btn_project_manual'>" + Text.GetTextEwb("ewb.select.project.manual", language)+ "</button>";
                }
                page += "       </td>";
                page += "       <td id='td_project_search'>";
                page += "           <button id='btn_project_search'>" + Text.GetTextEwb("ewb.select.project.search", language) + "</button>";
                page += "       </td>";
                page += "   </tr></table>";
                page += "</div>";
            }
            else
            {
                // The quick print checkbox is left out entirely when the configuration forbids
                // users to enable quick print.
                if (!Config.PreventUsersToEnableQuickPrint)
                {
                    page += "<div id='div_quick_print'>";
                    page += "<input type='checkbox' id='chk_quick_print' " + (dbUser.Ewb.QuickPrint ? "checked" : "") + " >" + Text.GetTextEwb("ewb.select.quick_print", language) + "</input>";
                    page += "</div>";
                }
                page += "<div id='div_no_select'>";
                page += "<input type='checkbox' id='chk_no_select' " + (dbUser.Ewb.DirectlyToJoblist ? "checked" : "") + " >" + Text.GetTextEwb("ewb.select.no_select", language) + "</input>";
                page += "</div>";
            }

            // red message
            if (rights[EbxPermission.AllowLogin] != EbxRightStatus.OK)
            {
                page += "<div id='div_message_print_disabled'>";
                page += Text.GetTextEwb("ewb.select.no_printing", language) + " ";
                switch (rights[EbxPermission.AllowLogin])
                {
                    case EbxRightStatus.NoPermUser:
                        page += Text.GetTextEwb("ewb.select.no_perm_user", language);
                        break;
                    case EbxRightStatus.NoPermDepartment:
                        page += string.Format(Text.GetTextEwb("ewb.select.no_perm_department", language), dbUser.DepartmentName);
                        break;
                    case EbxRightStatus.NoPermGroup:
                        page += Text.GetTextEwb("ewb.select.no_perm_group", language);
                        break;
                    case EbxRightStatus.NoPermGroupEntraId:
                        page += Text.GetTextEwb("ewb.select.no_perm_group_entra_id", language);
                        break;
                    case EbxRightStatus.NoPermDevice:
                        page += Text.GetTextEwb("ewb.select.no_perm_device", language);
                        break;
                    case EbxRightStatus.NoQuotaUser:
                        page += Text.GetTextEwb("ewb.select.no_quota_user", language);
                        break;
                    case EbxRightStatus.NoQuotaDepartment:
                        page += string.Format(Text.GetTextEwb("ewb.select.no_quota_department", language), dbUser.DepartmentName);
                        break;
                    case EbxRightStatus.NoQuotaDevice:
                        page += Text.GetTextEwb("ewb.select.no_quota_device", language);
                        break;
                }
                page += "</div>";
            }

            page += "</div>";

            // The manual project panel is added on every render, whether or not manual entry is
            // allowed.
            page += GetProjectManual(dbUser, language);

            page += GetStatusBar(language);

            // This variant calls both init functions inline. The closing body and html tags are
            // appended only in the other branch.
            if (EwbTools.isEB3(request, dbDevice))
            {
                page += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadSelect();</script>";
            }
            else
            {
                // Outside cloud mode, the page retries itself: if either init function throws, the
                // wait box is shown and the page reloads after 1000 ms.
                if (!Config.CloudMode)
                {
                    page += "<script type='text/javascript' language='JavaScript'>";
                    page += "window.onload = function () {";
                    page += "  try { onloadHead(); } catch (e) {";
                    page += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                    page += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                    page += "  };";
                    page += "  try { onloadSelect(); } catch (e) {";
                    page += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                    page += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                    page += "  };";
                    page += "}";
                    page += "</script>";
                }

                page += "</body></html>";
            }
            return page;
        }

        /// <summary>
        /// Saves the user's choice to skip the select screen. The target user is taken from
        /// "userBsonId" but must have the same name as the authenticated session user, otherwise
        /// "access denied" is returned.
        /// </summary>
        public JObject SetNoSelect(WebRequest request)
        {
            JObject myRes = new JObject();
            string remoteAddress = request.RemoteAddress;
            // remoteAddress is only used to tag the error log, so these substitutions change log
            // output and not the access check.
            if (Config.DemoServer && !String.IsNullOrEmpty(Config.DemoDeviceIp)) remoteAddress = Config.DemoDeviceIp;
            if (Config.DevelopmentModeIP && remoteAddress == "192.168.1.35") remoteAddress = "192.168.1.103";
            try
            {
                bool noSelect = false;
                // An unparsable "noSelect" value leaves the flag false, which turns the preference
                // off.
                bool.TryParse(request.GetParam("noSelect"), out noSelect);
                string userBsonId = request.GetParam("userBsonId");

                IDevice sessionDevice;
                IUser sessionUser;
                if (new EwbTools().CheckDeviceAndUser(request, out sessionDevice, out sessionUser).Length > 0 || sessionUser == null)
                {
                    myRes.Add("error", "access denied");
                    return myRes;
                }
                // A malformed id makes Oid.Parse throw. The catch then returns the exception
                // message under "error".
                IUser dbUser = Data.UserFactory.FindByOID(Data.Oid.Parse(userBsonId));
                if (dbUser == null || dbUser.Name != sessionUser.Name)
                {
                    myRes.Add("error", "access denied");
                    return myRes;
                }
                // Only the in-memory user object is changed here. The JSON result stays empty to
                // signal success.
                dbUser.Ewb.DirectlyToJoblist = noSelect;
            }
            catch (Exception ex)
            {
                Logger.General().Error(remoteAddress, ex);
                myRes.Add("error", ex.Message);
            }
            return myRes;
        }

        /// <summary>
        /// Same flow as SetNoSelect, but it sets the QuickPrint preference from the "quickPrint"
        /// parameter. The same name match against the session user guards it.
        /// </summary>
        public JObject SetQuickPrint(WebRequest request)
        {
            JObject myRes = new JObject();
            string remoteAddress = request.RemoteAddress;
            if (Config.DemoServer && !String.IsNullOrEmpty(Config.DemoDeviceIp)) remoteAddress = Config.DemoDeviceIp;
            if (Config.DevelopmentModeIP && remoteAddress == "192.168.1.35") remoteAddress = "192.168.1.103";
            try
            {
                bool quickPrint = false;
                bool.TryParse(request.GetParam("quickPrint"), out quickPrint);
                string userBsonId = request.GetParam("userBsonId");

                IDevice sessionDevice;
                IUser sessionUser;
                if (new EwbTools().CheckDeviceAndUser(request, out sessionDevice, out sessionUser).Length > 0 || sessionUser == null)
                {
                    myRes.Add("error", "access denied");
                    return myRes;
                }
                IUser dbUser = Data.UserFactory.FindByOID(Data.Oid.Parse(userBsonId));
                if (dbUser == null || dbUser.Name != sessionUser.Name)
                {
                    myRes.Add("error", "access denied");
                    return myRes;
                }
                dbUser.Ewb.QuickPrint = quickPrint;
            }
            catch (Exception ex)
            {
                Logger.General().Error(remoteAddress, ex);
                myRes.Add("error", ex.Message);
            }
            return myRes;
        }
        /// <summary>
        /// Builds the manual project entry panel with a project text field. A subproject row is
        /// included only when the user's settings allow manual subprojects.
        /// </summary>
        private string GetProjectManual(IUser user, Lang lang)
        {
            string page = "";
            page += "<div id='div_project_manual'>";
            page += "<div id='div_project_manual_top_label'>" + Text.GetTextEwb("ewb.select.project_manual", lang) + "</div>";
            page += "<table id='tbl_project_manual'>";
            page += "<tr><td>";
            page += "<div id='div_project_manual_label'>" + Text.GetTextEwb("ewb.select.project_manual.project", lang) + "</div>";
            page += "</td><td>";
            page += "<input id='input_project_manual' type='text'></input>";
            page += "</td></tr>";
            if (user.ProjectSettings.ManualSubproject)
            {
                page += "<tr><td>";
                page += "<div id='div_subproject_manual_label'>" + Text.GetTextEwb("ewb.select.project_manual.subproject", lang) + "</div>";
                page += "</td><td>";
                page += "<input id='input_subproject_manual' type='text'></input>";
                page += "</td></tr>";
            }

            page += "</table>";
            page += "<button id='btn_project_manual_ok'>" + Text.GetTextEwb("ewb.ok", lang) + "</button>";
            page += "<button id='btn_project_manual_cancel'>" + Text.GetTextEwb("ewb.cancel", lang) + "</button>";
            page += "</div>";
            return page;
        }

        /// <summary>
        /// The status bar's text div is emitted empty, and only the job status button carries text.
        /// </summary>
        private string GetStatusBar(Lang lang)
        {
            string content = "";
            content += "<div id='div_status_bar'>";
            content += "   <div id='div_status_bar_text'></div>";
            content += "   <button id='btn_job_status'>" + Text.GetTextEwb("ewb.job_status", lang) + "</button>";
            content += "</div>";
            return content;
        }

        /// <summary>
        /// Builds the head section. Stylesheets and scripts are picked by device variant and screen
        /// size, and whether the request comes through the Ewb2 path.
        /// </summary>
        private string GetHeader(WebRequest request, IUser user)
        {
            bool isEwb2 = false;
            string cloudAddress;
            IDevice dbDevice;
            // CheckForEwb2 also supplies the device record used by all the variant checks below,
            // so it must run first.
            quaravan.WebServer.Ewb2.Ewb2Tools.CheckForEwb2(request, out isEwb2, out cloudAddress, out dbDevice);

            string pathSuffix = string.Empty;
            if (isEwb2)
            {
                // For Ewb2 requests the cloud address is prefixed to the stylesheet paths. The
                // script paths stay root-relative.
                pathSuffix = Ewb2Tools.GetCloudAddress();
            }

            string header = "";
            // The XML prolog, doctype and html opening tag are written only for non-Ewb2 pages.
            if (isEwb2 == false)
            {
                header += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
                header += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
                header += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            }
            header += "  <head>";
            header += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
            header += "    <title>" + ApplicationInfo.Product.Name + " " + Core.App.Application.PackageVersion?.ToString() + "</title>";
            // Order matters: global.css comes first, followed by the variant and screen overrides,
            // so later rules override earlier ones under the CSS cascade. select.css and its
            // overrides follow in the same pattern.
            header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/global.css\" />";
            if (EwbTools.Has800x600Screen(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/global800x600.css\" />";
            }
            if (EwbTools.isEB3(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/global3.css\" />";
            }
            if (EwbTools.isEBN(request, dbDevice))
            {
                // Devices of this variant pick the bright or the normal stylesheet from their
                // display mode setting.
                if (dbDevice.EbnDisplayMode == EbnDisplayMode.BRIGHT) header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/globalB.css\" />";
                else header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/globalN.css\" />";
            }
            if (EwbTools.Has1024x600Screen(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/global1024x600.css\" />";
            }
            if (EwbTools.isEB4(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/global4.css\" />";
            }
            header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/select.css\" />";
            if (EwbTools.Has800x600Screen(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/select800x600.css\" />";
            }
            if (EwbTools.isEB3(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/select3.css\" />";
            }
            if (EwbTools.isEBN(request, dbDevice))
            {
                if (dbDevice.EbnDisplayMode == EbnDisplayMode.BRIGHT) header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/selectB.css\" />";
                else header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/selectN.css\" />";
            }
            if (EwbTools.Has1024x600Screen(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/select1024x600.css\" />";
            }
            if (EwbTools.isEB4(request, dbDevice))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + pathSuffix + "/ewb/css/select4.css\" />";
            }

            // Exactly one core script is loaded, for Ewb2, for the EB3 variant or as the default.
            // The quick print script is added only for Ewb2 when the quick print check passes for
            // this user and device.
            if (isEwb2)
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core_ewb2.js\"></script>";
                if (PrintSettingsChecker.CheckQuickPrint(user, dbDevice))
                {
                    header += "    <script type=\"text/javascript\" src=\"/ewb/js/quick_print.js\"></script>";
                }
            }
            else if (EwbTools.isEB3(request, dbDevice))
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core_3.js\"></script>";
            }
            else
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core.js\"></script>";
            }
            header += "    <script type=\"text/javascript\" src=\"/ewb/js/head.js\"></script>";
            // The EB3 variant uses its own select script, which must define the onloadSelect
            // function the page body calls.
            if (EwbTools.isEB3(request, dbDevice))
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/select_3.js\"></script>";
            }
            else
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/select.js\"></script>";
            }
            header += "  </head>";
            return header;
        }
    }
}
