/*
 * Serves the JSON and HTML that a device panel page needs: a user's balance, an info dialog with
 * session status, permissions and quotas, and the page header. Each public method reads the
 * language from the request and finds the device the same way: through Ewb2Tools in cloud mode,
 * otherwise from the client address or the Ewb2 check. GetBalance and GetInfo take the user from
 * the "userBsonId" parameter, which GetPage writes into a hidden div. GetInfo fills rows through
 * ConvertRightStatus and ConvertQuota. All markup is built by string concatenation, and no state
 * is kept between calls.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;



namespace quaravan.WebServer.Ewb
{
    /// <summary>
    /// Has no fields, so each call depends only on its request, Config and the DataBase factories.
    /// </summary>
    sealed class EwbHead
    {
        /// <summary>
        /// Always answers with both keys "balance" and "balanceString", or with WebTools' error
        /// JSON when the id finds no user.
        /// </summary>
        public JObject GetBalance(WebRequest request)
        {
            var lang = EwbTools.GetLanguage(request);

            var ipAddressClient = request.RemoteAddress;
            // The remote address goes through EwbTools.GetIp before it is used for the device
            // lookup. In cloud mode the address is not used at all.
            ipAddressClient = EwbTools.GetIp(ipAddressClient);

            // GetPage writes this same id into the hidden div 'div_bson_id_user'.
            var userBsonId = request.GetParam("userBsonId");
            var user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));
            IDevice device;

            if (Config.CloudMode)
            {
                device = Ewb2Tools.GetDevice(request);
            }
            else
            {
                device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ipAddressClient);
            }

            if (user != null)
            {
                var balanceString = "";
                var balance = 0;
                // Only Balance and QuotaAndBalance accounts are asked for a balance. Quota-only
                // users get 0 and an empty string, so the keys are present but carry no amount.
                // For a balance of 1250, the text is the "ewb.balance" label, a space, and
                // CurrencyBuilder's rendering of 1250.
                if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
                {
                    balance = new BalanceChecker().GetBalanceEwb(user, device);
                    balanceString = Text.GetTextEwb("ewb.balance", lang) + " " + new CurrencyBuilder().Create(balance, true);
                }

                return new JObject
                    {
                        { "balance", balance },
                        { "balanceString", balanceString },
                    };
            }
            else
            {
                return WebTools.CreateErrorJson("unknown user");
            }
        }

        /// <summary>
        /// Puts one HTML string under the key "info". A session whose status is not OK shows only a
        /// status message. An OK session shows the rights table, an optional department line and
        /// quota rows. The fragment always ends with the btn_close_info OK button.
        /// </summary>
        public JObject GetInfo(WebRequest request)
        {
            var lang = EwbTools.GetLanguage(request);

            var ipAddressClient = request.RemoteAddress;

            // In the development IP and AC modes, one fixed client address is swapped for another
            // before the device lookup. The demo check runs last, so a set Config.DemoDeviceIp
            // overrides both swaps.
            if (Config.DevelopmentModeIP && ipAddressClient == "192.168.1.35")
            {
                ipAddressClient = "192.168.1.103"; // e.g. for development and QC
            }

            if (Config.DevelopmentModeAC && ipAddressClient == "192.168.1.31")
            {
                ipAddressClient = "192.168.1.121"; // e.g. for development and QC
            }

            if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp))
            {
                ipAddressClient = Config.DemoDeviceIp;
            }

            var userBsonId = request.GetParam("userBsonId");
            // The user is found by the same parameter as in GetBalance.
            var user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));
            IDevice device;

            // In cloud mode the address rewritten above plays no part in finding the device.
            if (Config.CloudMode)
            {
                device = Ewb2Tools.GetDevice(request);
            }
            else
            {
                device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ipAddressClient);
            }

            string info = "";

            // The session for this device and user decides the branch through its Status. Its
            // Rights map each EbxPermission to an EbxRightStatus, which ConvertRightStatus
            // renders.
            IEbxSession ebxSession = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
            var rights = ebxSession.Rights;
            if (ebxSession.Status != EbxSessionStatus.OK)
            {
                info += "<div id='div_info_status'>";
                // A non-OK status that has no case here leaves div_info_status empty.
                switch (ebxSession.Status)
                {
                    case EbxSessionStatus.NoLicense: info += Text.GetTextEwb("ewb.info.no_license", lang); break;
                    case EbxSessionStatus.NoBalance:
                        info += Text.GetTextEwb("ewb.info.no_balance", lang);
                        // Under NoBalance, the extra "functions_available" text is added only when
                        // PriceCalculator gives zero for both black and colour scans for this user
                        // and device.
                        PriceCalculator.Prices prices = new PriceCalculator().GetPrices(user, device);
                        if (prices.ScanBlack == 0 && prices.ScanColor == 0)
                        {
                            info += Text.GetTextEwb("ewb.info.no_balance.functions_available", lang);
                        }
                        break;
                    case EbxSessionStatus.NeedProject: info += Text.GetTextEwb("ewb.info.need_project", lang); break;
                    case EbxSessionStatus.CardAssign: info += Text.GetTextEwb("ewb.info.card_assign", lang); break;
                    case EbxSessionStatus.ActiveJobs: info += Text.GetTextEwb("ewb.info.active_jobs", lang); break;
                }
                info += "</div>";
            }
            else
            {
                // On EB3 devices only five rows appear: copy, print, fax transmission, colour
                // print and a scan row. Other devices get fourteen rows, seven in each column.
                bool isEB3 = EwbTools.isEB3(request, device);
                info += "<div id='div_info_rights_label'>" + Text.GetTextEwb("ewb.info.rights", lang) + "</div>";
                // An outer one-row table holds two tbl_info tables side by side, so the
                // permissions show in two columns.
                info += "<table>";
                info += "<tr>";
                info += "<td>";
                info += "<table class='tbl_info'>";
                info += "<tr>";
                info += "<td>" + Text.GetTextEwb("ewb.info.permission.copy_job", lang) + "</td>";
                info += "<td>" + ConvertRightStatus(rights[EbxPermission.CopyJob], lang) + "</td>";
                info += "</tr>";
                info += "<tr>";
                info += "<td>" + Text.GetTextEwb("ewb.info.permission.print_job", lang) + "</td>";
                info += "<td>" + ConvertRightStatus(rights[EbxPermission.PrintJob], lang) + "</td>";
                info += "</tr>";
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.print_management", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.PrintManagement], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.remote_scan", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.RemoteScan], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.internet_fax_transmission", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.InternetFaxTransmission], lang) + "</td>";
                    info += "</tr>";
                }
                info += "<tr>";
                info += "<td>" + Text.GetTextEwb("ewb.info.permission.fax_transmission", lang) + "</td>";
                info += "<td>" + ConvertRightStatus(rights[EbxPermission.FaxTransmission], lang) + "</td>";
                info += "</tr>";
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.fax_received_print", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.FaxReceivedPrint], lang) + "</td>";
                    info += "</tr>";
                }
                info += "</table>";
                info += "</td>";
                info += "<td>";
                info += "<table class='tbl_info'>";
                info += "<tr>";
                info += "<td>" + Text.GetTextEwb("ewb.info.permission.color_print", lang) + "</td>";
                info += "<td>" + ConvertRightStatus(rights[EbxPermission.ColorPrint], lang) + "</td>";
                info += "</tr>";
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.store_to_local_storage", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.StoreToLocalStorage], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.store_to_usb_device", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.StoreToUSBDevice], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.send_email", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.SendEmail], lang) + "</td>";
                    info += "</tr>";
                }
                else
                {
                    // On EB3 the SendEmail right is shown under the "scan_eb3" label instead of
                    // the e-mail label.
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.scan_eb3", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.SendEmail], lang) + "</td>";
                    info += "</tr>";
                }
                
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.store_to_remote_server", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.StoreToRemoteServer], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.wsscan_push", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.WSScanPush], lang) + "</td>";
                    info += "</tr>";
                }
                if (!isEB3)
                {
                    info += "<tr>";
                    info += "<td>" + Text.GetTextEwb("ewb.info.permission.efiling_access", lang) + "</td>";
                    info += "<td>" + ConvertRightStatus(rights[EbxPermission.eFilingAccess], lang) + "</td>";
                    info += "</tr>";
                }
                info += "</table>";
                info += "</td></tr>";
                info += "</table>";
                info += "<hr></hr>";

                // The department line and its separating rule are left out when the user has no
                // department name.
                if (!String.IsNullOrEmpty(user.DepartmentName))
                {
                    info += "<div id='div_info_department'>" + Text.GetTextEwb("ewb.info.department", lang) + " " + user.DepartmentName + "</div>";
                    info += "<hr></hr>";
                }

                info += "<div id='div_info_quota'>" + Text.GetTextEwb("ewb.info.quota", lang) + "</div>";
                info += "<table>";
                // Quota users list all six of their own counters. QuotaAndBalance users show only
                // the total. Balance users get no user row. The department and device rows below
                // do not depend on the accounting type.
                if (user.AccountingType == UserAccType.Quota)
                {
                    info += "<tr><td><b>" + Text.GetTextEwb("ewb.info.quota.user", lang) + "</b></td>";
                    info += "<td>";
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.total", lang), user.Quota.Total);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.color", lang), user.Quota.Color);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.print", lang), user.Quota.Print);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.copy", lang), user.Quota.Copy);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.scan", lang), user.Quota.Scan);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.fax", lang), user.Quota.Fax);
                    // Every non-empty ConvertQuota entry ends in ", " or ", </span>", and this
                    // trims that separator after the last entry. With names A and B, total 5 and
                    // colour 0 give "A5, <span class='span_info_quota_red'>B0, </span>". Cutting 9
                    // characters and re-adding "</span>" leaves "...B0</span>". If every counter
                    // is null, the string still ends in "<td>", so nothing is removed.
                    if (info.EndsWith(", </span>"))
                    {
                        info = info.Remove(info.Length - 9); // eliminate ", </span>"
                        info += "</span>";
                    }
                    else if (info.EndsWith(", "))
                    {
                        info = info.Remove(info.Length - 2); // eliminate ", "
                    }
                    info += "</td></tr>";
                }
                else if (user.AccountingType == UserAccType.QuotaAndBalance)
                {
                    info += "<tr><td><b>" + Text.GetTextEwb("ewb.info.quota.user", lang) + "</b></td>";
                    info += "<td>";
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.total", lang), user.Quota.Total);
                    // With only the total listed, the same trim removes that single entry's
                    // separator.
                    if (info.EndsWith(", </span>"))
                    {
                        info = info.Remove(info.Length - 9); // eliminate ", </span>"
                        info += "</span>";
                    }
                    else if (info.EndsWith(", "))
                    {
                        info = info.Remove(info.Length - 2); // eliminate ", "
                    }
                    info += "</td></tr>";
                }

                // The department is looked up by the user's DepartmentId. Its row appears only
                // when the department exists and has UseQuota set.
                IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                if (department != null && department.UseQuota)
                {
                    info += "<tr><td><b>" + Text.GetTextEwb("ewb.info.quota.department", lang) + "</b></td>";
                    info += "<td>";
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.total", lang), department.Quota.Total);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.color", lang), department.Quota.Color);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.print", lang), department.Quota.Print);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.copy", lang), department.Quota.Copy);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.scan", lang), department.Quota.Scan);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.fax", lang), department.Quota.Fax);
                    // This is the same trim as for the user row, applied to the department cell.
                    if (info.EndsWith(", </span>"))
                    {
                        info = info.Remove(info.Length - 9); // eliminate ", </span>"
                        info += "</span>";
                    }
                    else if (info.EndsWith(", "))
                    {
                        info = info.Remove(info.Length - 2); // eliminate ", "
                    }
                    info += "</td></tr>";
                }
                // The device row needs a found device with UseQuota set. It is built and trimmed
                // the same way as the other rows.
                if (device != null && device.UseQuota)
                {
                    info += "<tr><td><b>" + Text.GetTextEwb("ewb.info.quota.device", lang) + "</b></td>";
                    info += "<td>";
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.total", lang), device.Quota.Total);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.color", lang), device.Quota.Color);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.print", lang), device.Quota.Print);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.copy", lang), device.Quota.Copy);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.scan", lang), device.Quota.Scan);
                    info += ConvertQuota(Text.GetTextEwb("ewb.info.quota.fax", lang), device.Quota.Fax);
                    if (info.EndsWith(", </span>"))
                    {
                        info = info.Remove(info.Length - 9); // eliminate ", </span>"
                        info += "</span>";
                    }
                    else if (info.EndsWith(", "))
                    {
                        info = info.Remove(info.Length - 2); // eliminate ", "
                    }
                    info += "</td></tr>";
                }
                info += "</table>";
            }
            // Both branches end with this button, so the dialog always has a way to close.
            info += "<button id='btn_close_info' class='button'>" + Text.GetTextEwb("ewb.ok", lang) + "</button>";
            return new JObject
                {
                    { "info", info },
                };
        }
        /// <summary>
        /// Returns an empty string for a null counter, so that counter is left out of the row. A
        /// zero or negative value is wrapped in the span_info_quota_red span. For example, name "C"
        /// with 0 gives "&lt;span class='span_info_quota_red'&gt;C0, &lt;/span&gt;", and "C" with
        /// 12 gives "C12, ". The name and number are joined with nothing in between.
        /// </summary>
        private string ConvertQuota(string quotaName, int? quota)
        {
            string text = "";
            if (quota != null)
            {
                if (quota <= 0)
                {
                    text += "<span class='span_info_quota_red'>" + quotaName + quota + ", </span>";
                }
                else
                {
                    text = text + quotaName + quota + ", ";
                }
            }
            return text;
        }
        /// <summary>
        /// Wraps the localized text in a div whose class is info_ok for OK. All eight denial
        /// reasons get info_nok: missing permission for user, department, group, group_entra_id or
        /// device, and exhausted quota for user, department or device.
        /// </summary>
        private string ConvertRightStatus(EbxRightStatus rightStatus, Lang lang)
        {
            // The class name is finished inside the switch, which appends "_ok'>" or "_nok'>"
            // before the text.
            string text = "<div class='info";

            switch (rightStatus)
            {
                case EbxRightStatus.OK: text += "_ok'>" + Text.GetTextEwb("ewb.info.ok", lang); break;
                case EbxRightStatus.NoPermUser: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_perm_user", lang); break;
                case EbxRightStatus.NoPermDepartment: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_perm_department", lang); break;
                case EbxRightStatus.NoPermGroup: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_perm_group", lang); break;
                case EbxRightStatus.NoPermGroupEntraId: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_perm_group_entra_id", lang); break;
                case EbxRightStatus.NoPermDevice: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_perm_device", lang); break;
                case EbxRightStatus.NoQuotaUser: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_quota_user", lang); break;
                case EbxRightStatus.NoQuotaDepartment: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_quota_department", lang); break;
                case EbxRightStatus.NoQuotaDevice: text += "_nok'>" + Text.GetTextEwb("ewb.info.no_quota_device", lang); break;
            }

            text += "</div>";
            return text;
        }

        /// <summary>
        /// Builds the page head as a fragment with no html or body wrapper. The five flags switch
        /// the top buttons, always in the order logout, back, reload, info, card assign.
        /// </summary>
        public string GetPage(WebRequest request, bool reload, bool info, bool back, bool logout, bool cardAssign)
        {
            var lang = EwbTools.GetLanguage(request);

            IDevice device;

            if (Config.CloudMode)
            {
                device = Ewb2Tools.GetDevice(request);
            }
            else
            {
                // The device the callers checked: by its panel serial number, else by address.
                Ewb2Tools.CheckForEwb2(request, out _, out _, out device);
            }

            var agent = request.Headers.UserAgent;

            // The user comes from the request here, not from the "userBsonId" parameter that
            // GetBalance and GetInfo read.
            var user = new EwbTools().GetUserFromRequest(request);
            var deviceLockedSession = DataBase.EbxSessionFactory.GetDeviceLockedSession(device);
            // When the device has a locked session, the page is drawn for the no-user placeholder.
            // The check at the greeting then clears the welcome text.
            if (deviceLockedSession != null)
            {
                user = DataBase.UserFactory.GetNoUser();
                info = false; // hide no_card_assigned message revealing the card
            }
            // These placeholders stay only when no user is found and no development or demo mode
            // supplies one.
            var userBsonId = "00000000000";
            var userFullname = "User Not Found";
            if (user != null)
            {
                userBsonId = (user.Oid).ToString();
                userFullname = user.Fullname;
                // An empty or null full name falls back to the login name. The development and
                // demo branches below take Fullname without this fallback.
                if (userFullname == null || userFullname.Length == 0)
                {
                    userFullname = user.Name;
                }
            }
            else
            {
                // The modes are tried in this order and the first enabled one wins. Because user
                // is reassigned too, the balance and greeting below use the substitute account.
                if (Config.DevelopmentModeIP || Config.DevelopmentModeEwb2IP)
                {
                    user = DataBase.UserFactory.FindByName("ip", true);
                    userBsonId = (user.Oid).ToString();
                    userFullname = user.Fullname;
                }
                else if (Config.DevelopmentModeAC)
                {
                    user = DataBase.UserFactory.FindByName("ac", true);
                    userBsonId = (user.Oid).ToString();
                    userFullname = user.Fullname;
                }
                else if (Config.DevelopmentModeDH)
                {
                    user = DataBase.UserFactory.FindByName("dh", true);
                    userBsonId = (user.Oid).ToString();
                    userFullname = user.Fullname;
                }
                else if (Config.DemoServer)
                {
                    user = DataBase.UserFactory.FindByName(Config.DemoUser, true);
                    userBsonId = (user.Oid).ToString();
                    userFullname = user.Fullname;
                }
            }

            var html = "";

            // These hidden divs carry data for the client page: the user id, the device refresh
            // interval, and whether a balance is used. The balance flag is written as "True" or
            // "False" by bool.ToString().
            html += "<div id='div_bson_id_user' class='hidden'>" + userBsonId + "</div>";
            html += "<div id='div_refresh_interval' class='hidden'>" + device.RefreshInterval.ToString() + "</div>";
            html += "<div id='div_use_balance' class='hidden'>" + (user != null && (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)).ToString() + "</div>";
            // These EBN markers are empty; only their presence matters. div_is_ebn_b is added only
            // when the display mode is BRIGHT.
            if (EwbTools.isEBN(request, device))
            {
                html += "<div id='div_is_ebn' class='hidden'></div>";
                if (device.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                {
                    html += "<div id='div_is_ebn_b' class='hidden'></div>";
                }
            }

            html += "<div id='div_wait'>" + Text.GetTextEwb("ewb.wait", lang) + "</div>";
            html += "<div id='div_transparent'></div>";

            // div_top_buttons stays open here and is closed in the layout branch after the
            // greeting is computed. The Eco and other branches differ only in the button class,
            // button_top_eco versus button_top.
            html += "<div id='div_top_buttons'>";
            if (device.IsEco)
            {
                if (logout)
                {
                    html += "<button id='btn_logout' class='button_top_eco'>" + Text.GetTextEwb("ewb.logout", lang) + "</button>";
                }
                if (back)
                {
                    html += "<button id='btn_back' class='button_top_eco'>" + Text.GetTextEwb("ewb.back", lang) + "</button>";
                }
                if (reload)
                {
                    html += "<button id='btn_reload' class='button_top_eco'>" + Text.GetTextEwb("ewb.reload", lang) + "</button>";
                }
                if (info)
                {
                    html += "<button id='btn_info' class='button_top_eco'>" + Text.GetTextEwb("ewb.info", lang) + "</button>";
                }
                if (cardAssign)
                {
                    html += "<button id='btn_card_assign' class='button_top_eco'>" + Text.GetTextEwb("ewb.card_assign", lang) + "</button>";
                }
            }
            else
            {
                if (logout)
                {
                    html += "<button id='btn_logout' class='button_top'>" + Text.GetTextEwb("ewb.logout", lang) + "</button>";
                }
                if (back)
                {
                    html += "<button id='btn_back' class='button_top'>" + Text.GetTextEwb("ewb.back", lang) + "</button>";
                }
                if (reload)
                {
                    html += "<button id='btn_reload' class='button_top'>" + Text.GetTextEwb("ewb.reload", lang) + "</button>";
                }
                if (info)
                {
                    html += "<button id='btn_info' class='button_top'>" + Text.GetTextEwb("ewb.info", lang) + "</button>";
                }
                if (cardAssign)
                {
                    html += "<button id='btn_card_assign' class='button_top'>" + Text.GetTextEwb("ewb.card_assign", lang) + "</button>";
                }
            }

            var textGreeting = Text.GetTextEwb("ewb.welcome", lang) + " " + userFullname + "!";
            // For the unknown-card user, the greeting comes from that device's session. If its
            // Card is not empty, "{0}" in "ewb.card_assign.welcome" becomes "(1234)" for card 1234
            // when CardAssignShowCardId is set, and becomes nothing otherwise.
            if ((device != null) && (user != null) && (DataBase.UserFactory.GetUnknownCard() != null) && user.Name == DataBase.UserFactory.GetUnknownCard().Name)
            {
                IEbxSession deviceReservedSession = DataBase.EbxSessionFactory.GetOrCreateSession(device, DataBase.UserFactory.GetUnknownCard());
                if (deviceReservedSession.Card != string.Empty)
                {
                    if (device.CardAssignShowCardId)
                    {
                        textGreeting = Text.GetTextEwb("ewb.card_assign.welcome", lang).Replace("{0}", "(" + deviceReservedSession.Card + ")");
                    }
                    else
                    {
                        textGreeting = Text.GetTextEwb("ewb.card_assign.welcome", lang).Replace("{0}", "");
                    }
                }
            }
            // This runs after the card-assign check, so the no-user placeholder always ends up
            // with an empty greeting.
            if (user != null && user.Name == DataBase.UserFactory.GetNoUser().Name)
            {
                textGreeting = string.Empty;
            }

            var textBalance = "";
            var balance = 0;
            // The rule matches GetBalance. The raw number also goes into the hidden
            // span_global_calc_budget, while span_global_balance gets the formatted text.
            if (user != null && (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance))
            {
                balance = new BalanceChecker().GetBalanceEwb(user, device);
                textBalance = Text.GetTextEwb("ewb.balance", lang) + " " + new CurrencyBuilder().Create(balance, true);
            }

            // Both layouts are identical except for the title div id, div_global_title_eco versus
            // div_global_title. Each begins by closing div_top_buttons.
            if (device.IsEco)
            {
                html += "</div>";
                html += "<div id='div_global_title_eco'></div>";
                html += "<div id='div_global_info'>";
                html += "   <div id='div_global_calc'>" + Text.GetTextEwb("ewb.summe", lang) + " <span></span><span class='hidden'></span></div>";
                html += "   <div id='div_global_welcome'>" + textGreeting + "</div>";
                html += "   <div id='div_global_balance'>";
                html += "       <span class='white' id='span_global_balance'>" + textBalance + "</span>";
                html += "       <span class='hidden' id='span_global_calc_budget'>" + balance.ToString() + "</span>";
                html += "       <span id='span_global_info_status'></span>";
                html += "   </div>";
                html += "</div>";
                html += "<div id='div_msg_box'>";
                html += "<center>";
                html += "<div id='div_msg_box_text'></div>";
                html += "<button id='btn_msg_box_ok' >" + Text.GetTextEwb("ewb.ok", lang) + "</button>";
                html += "</center>";
                html += "</div>";
                html += "<div id='div_info'></div>";
            }
            else
            {
                html += "</div>";
                html += "<div id='div_global_title'></div>";
                html += "<div id='div_global_info'>";
                html += "   <div id='div_global_calc'>" + Text.GetTextEwb("ewb.summe", lang) + " <span></span><span class='hidden'></span></div>";
                html += "   <div id='div_global_welcome'>" + textGreeting + "</div>";
                html += "   <div id='div_global_balance'>";
                html += "       <span class='white' id='span_global_balance'>" + textBalance + "</span>";
                html += "       <span class='hidden' id='span_global_calc_budget'>" + balance.ToString() + "</span>";
                html += "       <span id='span_global_info_status'></span>";
                html += "   </div>";
                html += "</div>";
                html += "<div id='div_msg_box'>";
                html += "<center>";
                html += "<div id='div_msg_box_text'></div>";
                html += "<button id='btn_msg_box_ok' >" + Text.GetTextEwb("ewb.ok", lang) + "</button>";
                html += "</center>";
                html += "</div>";
                html += "<div id='div_info'></div>";
            }

            return html;
        }
    }
}
