/*
 * Builds the JSON data for one tab of the management settings page. The tab is picked by the
 * request's "oid" argument, and the matching configuration values, live server state and database
 * listings are copied into one JObject. Most values are read from App.Config at request time. Some
 * tabs also query the user, monitor, queue, device and mail template factories or the cloud
 * startup information, so the response is a snapshot of the moment. An unknown tab name or any
 * exception returns an error object instead. The only App.Config writes here are in the
 * "application" tab, which can reset stored accounting-user OIDs whose users no longer resolve.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Http;
using quaravan.WebServer.Log;
using quaravan.WebServer.Userportal;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    internal sealed partial class AjaxSettingPage
    {

        /// <summary>
        /// Returns the settings for the tab named by the "oid" argument. The result is always a
        /// JObject. On success it is the filled buffer. When the tab is unknown, or when anything
        /// inside the try throws, it is an object from WebTools.CreateErrorJson. Callers need no
        /// exception handling of their own, but they must tell the two shapes apart by content,
        /// since both have the same type.
        /// </summary>
        public JObject SettingGetAll(WebRequestArguments args)
        {
            #region
            // Assigned on the success path and again in the catch, so the single return at the end
            // always has a value; only the unknown-tab branch returns without going through it.
            JObject result;
            try
            {
                // Every request starts from an empty object, and the cases add keys with
                // JObject.Add, which throws when the property name already exists. A key added
                // twice within one tab would turn the whole tab into an error response through the
                // catch below. Each key must therefore appear at most once per case. Only
                // "lic_cloud_text" in the license tab is set through the indexer, which overwrites
                // instead of throwing.
                JObject buffer = new JObject();
                // Invariant lower-casing makes "Expert" and "EXPERT" both select the "expert"
                // case, and keeps culture-specific casing rules from changing the name. A failure
                // while reading or lower-casing the argument lands in the catch like any other
                // exception.
                String settingOid = args.GetString("oid").ToLowerInvariant();
                switch (settingOid)
                {
                    #region autoconfiguration           
                    // Device auto-configuration values. Most are copied unchanged. The print-job
                    // flag is turned into a word, and two keys exist only in cloud mode, so the
                    // page has to cope with them being absent.
                    case "autoconfiguration":
                        buffer.Add("auto_change_login_user", App.Config.CardAutoChangeLoginUser); // Login-User automatisch umschalten
                        buffer.Add("enable_guidance_screen", App.Config.CardEnebleGuidanceScreen); // Gibt eine Information im Display wenn Ihre Karte nicht gefunden wird
                        buffer.Add("enable_pin_auth", App.Config.EnablePinAuth); // Eingaben in numerischer Form um dafür Code einzugeben
                        buffer.Add("pin_minimum_length", App.Config.PinMinimumLength); // Code Längen
                        buffer.Add("auto_config_bririto_icon_home_screen", App.Config.AutoConfigBririToIconOnHomeScreen); // BririTo Symbole auf Home Bildschirm
                        buffer.Add("auto_config_function_key_1", App.Config.AutoConfigFunctionKey1);
                        buffer.Add("auto_config_function_key_2", App.Config.AutoConfigFunctionKey2);
                        buffer.Add("auto_config_default_screen", App.Config.AutoConfigDefaultScreen);
                        // Timeouts and intervals in this tab are sent as stored; no unit
                        // conversion happens here, so the page sees the same numbers App.Config
                        // holds.
                        buffer.Add("auto_config_auto_clear_time", App.Config.AutoConfigAutoClearTime); // Automatische Ruckstellungen

                        buffer.Add("auto_config_use_mfp_lang", App.Config.AutoConfigUseMfpLanguage); // MFP Sprache verwenden
                        // The boolean becomes one of two strings instead of true or false: true
                        // sends "delete" and false sends "print".
                        buffer.Add("auto_config_auth_delete_printjob", App.Config.AutoConfigAuthDeletePrintjob ? "delete" : "print");
                        // Sent only in cloud mode, as the ToString text of the stored value.
                        // Outside cloud mode the key is missing entirely rather than sent with a
                        // default.
                        if (App.Config.CloudMode)
                            buffer.Add("auto_config_log_data_privacy", App.Config.AutoConfigLogDataPrivacy.ToString());

                        // The "application" tab sends the same KeepOtherSubscribes setting under
                        // the same key without any mode check. Here it appears only when CloudMode
                        // is on.
                        if (App.Config.CloudMode) // add "keep_other_subscribes" also to autoconfiguration (to be used for other devices as well)
                            buffer.Add("keep_other_subscribes", App.Config.KeepOtherSubscribes);

                        // Install and remove switches are sent as separate booleans, one per item,
                        // with the "own" variants kept apart from the general ones. Each maps to
                        // exactly one App.Config property.
                        buffer.Add("hp_auto_config_install_print", App.Config.HpAutoConfigInstallPrint);
                        buffer.Add("hp_auto_config_install_copy", App.Config.HpAutoConfigInstallCopy);
                        buffer.Add("hp_auto_config_install_scan", App.Config.HpAutoConfigInstallScan);
                        buffer.Add("hp_auto_config_remove_apps", App.Config.HpAutoConfigRemoveApps);
                        buffer.Add("hp_auto_config_remove_own_apps", App.Config.HpAutoConfigRemoveOwnApps);
                        buffer.Add("hp_auto_config_remove_statistics_agents", App.Config.HpAutoConfigRemoveStatisticsAgents);
                        buffer.Add("hp_auto_config_remove_own_statistics_agents", App.Config.HpAutoConfigRemoveOwnStatisticsAgents);
                        buffer.Add("hp_auto_config_remove_authentication_agents", App.Config.HpAutoConfigRemoveAuthenticationAgents);
                        buffer.Add("hp_auto_config_remove_own_authentication_agents", App.Config.HpAutoConfigRemoveOwnAuthenticationAgents);

                        // Panel, OXP and service connection values follow. They are ports, SSL
                        // flags, ping use, timeouts and retry settings, all copied unchanged, so
                        // the page receives the raw numbers.
                        buffer.Add("hp_panel_change_autoconfig", App.Config.HpPanelChangeAutoConfig);
                        buffer.Add("hp_panel_ssl", App.Config.HpPanelHttps);
                        buffer.Add("hp_panel_port", App.Config.HpPanelPort);
                        buffer.Add("hp_oxpd_ssl", App.Config.HpOxpSsl);
                        buffer.Add("hp_oxpd_port", App.Config.HpOxpPort);
                        buffer.Add("hp_use_ping", App.Config.HpUsePing);
                        buffer.Add("hp_ping_timeout", App.Config.HpPingTimeout);
                        buffer.Add("hp_service_ssl", App.Config.HpServiceHttps);
                        buffer.Add("hp_connection_timeout", App.Config.HpConnectionTimeout);
                        buffer.Add("hp_response_timeout", App.Config.HpResponseTimeout);
                        buffer.Add("hp_retries", App.Config.HpRetries);
                        buffer.Add("hp_retry_interval", App.Config.HpRetryInterval);
                        buffer.Add("hp_welcome_screen_timeout", App.Config.HpWelcomeScreenTimeout);
                        buffer.Add("hp_session_lifetime_seconds", App.Config.HpSessionLifetimeSeconds);
                        break;
                    #endregion


                    #region application
                    // General application settings. Besides plain copies, this tab derives a few
                    // values: the inverted preview flag, the accounting priority list, the printer
                    // driver list and the display names of two accounting users. It adds timezone
                    // data only in cloud mode.
                    case "application":
                        buffer.Add("fullscreen_mode", App.Config.FullscreenMode);

                        buffer.Add("exec_user", App.Config.AdminName);
                        // Language is sent as its ToString text. The same Language value is later
                        // passed to Text.GetText for the localized "none" labels of the accounting
                        // users.
                        buffer.Add("language", App.Config.Language.ToString());

                        #region cloud - timezones
                        // Timezone keys exist only in cloud mode. On a non-cloud installation
                        // neither "timezone" nor "timezones" is sent.
                        if (App.Config.CloudMode)
                        {
                            // A normal cloud host gets the full CloudTimeZones list as an object
                            // keyed by zone. A small-business host is pinned to one zone and gets
                            // a one-entry object, so the client receives exactly one choice.
                            if (!CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                // cloud with common timezones
                                buffer.Add("timezone", App.Config.CloudTimeZone);
                                buffer.Add("timezones", JObject.FromObject(CloudTimeZones.GetAllTimeZones()));
                            }
                            else
                            {
                                // cloud small management
                                var timezone = !String.IsNullOrEmpty(CloudManager.StartupInfo.SmallBusinessHostTimeZone) ? CloudManager.StartupInfo.SmallBusinessHostTimeZone : TimeZoneInfo.Local.Id;

                                // The zone falls back to the server's local timezone when the
                                // startup information carries none. For example, an empty
                                // SmallBusinessHostTimeZone yields TimeZoneInfo.Local.Id. That
                                // same id then becomes the only key of "timezones", mapped to its
                                // name from CloudTimeZones.GetTimeZoneName.
                                buffer.Add("timezone", timezone);
                                buffer.Add("timezones", new JObject()
                                {
                                    { timezone, CloudTimeZones.GetTimeZoneName(timezone)}
                                });
                            }
                        }
                        #endregion

                        // The following domain and directory flags copy App.Config unchanged. They
                        // govern auto-creation, login checks, department sync and MFA handling.
                        buffer.Add("add_monitor", App.Config.AddMonitorOnRequest);

                        buffer.Add("domain_user_autocreate", App.Config.DomainUserAutoCreate);
                        buffer.Add("check_user_at_login", App.Config.CheckUserInDomainAtEveryLogin);
                        buffer.Add("domain_user_sync_department", App.Config.DomainUserSyncDept);
                        buffer.Add("azure_ad_ignore_mfa", App.Config.AzureAdIgnoreMfa);

                        buffer.Add("allow_unknown_user_prints", App.Config.AllowUnkownUserPrints);
                        buffer.Add("encryption", App.Config.UseSSL);
                        // The certificate path comes from SslCertificate.GetRelativeFilePath at
                        // request time. The "userportal" tab sends the same key with the same
                        // value.
                        buffer.Add("fileSslCertificate", SslCertificate.GetRelativeFilePath());
                        buffer.Add("use_email_notification", App.Config.UseEmailNotification);
                        buffer.Add("use_popup_notification", App.Config.UsePopupNotification);

                        buffer.Add("user_pjl", App.Config.EbxUseUserNameFromPjlHeaderFirst);

                        buffer.Add("websession_timeout", App.Config.WebsessionTimeout);
                        buffer.Add("loglevel", App.Config.LogLevel.ToString());
                        buffer.Add("logfilter", App.Config.LogFilter);
                        buffer.Add("db_logging", App.Config.MongoDbLogging);
                        buffer.Add("db_cache", App.Config.MongoDbCache);
                        // The stored flag is positive (previews enabled) but the key is negative,
                        // so the value is inverted. EnablePrintPreview true sends
                        // "dontcreate_previews" false, and false sends true.
                        buffer.Add("dontcreate_previews", !App.Config.EnablePrintPreview);
                        buffer.Add("prevent_users_to_enable_quick_print", App.Config.PreventUsersToEnableQuickPrint);
                        // GetAccountingPriorities supplies the list of choices, and the next key
                        // carries the current choice as ToString text. The page therefore gets
                        // both the options and the selection in one response.
                        buffer.Add("accounting_priorities", GetAccountingPriorities());
                        buffer.Add("accounting_priority", App.Config.AccountingPriority.ToString());
                        buffer.Add("card_assign_overwrite", App.Config.CardAssignOverwritesOldCardIds);
                        buffer.Add("card_assign_updated_ad", App.Config.CardAssignUpdateAd);
                        buffer.Add("pin_overwrite", App.Config.PinUpdateOverwritesOldPin);
                        buffer.Add("pin_updated_ad", App.Config.PinUpdateAd);
                        buffer.Add("show_printed_jobs_in_vqueue", App.Config.ShowPrintedJobsInVQueue);
                        buffer.Add("custom_home_dir", App.Config.CustomHomeDir);
                        // Enum-valued settings in this tab, such as the display mode default, are
                        // sent as their ToString names rather than as numbers.
                        buffer.Add("ebn_display_mode_default", App.Config.EbnDisplayModeDefault.ToString());
                        buffer.Add("keep_other_subscribes", App.Config.KeepOtherSubscribes);
                        buffer.Add("account_printope", App.Config.AccountPrintOpe);
                        buffer.Add("reduce_total_quota_scan_fax", App.Config.ReduceTotalQuotaScanFax);

                        buffer.Add("output_manager_use_ping", App.Config.OutputManagerUsePing);
                        buffer.Add("output_manager_ping_timeout", App.Config.OutputManagerPingTimeout);
                        buffer.Add("allow_pin_login", App.Config.MobileAllowPinLogin);
                        buffer.Add("report_use_name_for_report_device", App.Config.ReportUseNameForReportDevice);
                        buffer.Add("report_use_name_for_report_queue", App.Config.ReportUseNameForReportQueue);

                        // PrinterDriversSerialize turns the configured driver list into JSON. The
                        // "ippinstaller" and "userportal" tabs send the same serialization of the
                        // same App.Config.PrinterDriverList.
                        buffer.Add("printer_driver_list", PrinterDriversSerialize(App.Config.PrinterDriverList));

                        #region systemUser
                        // This variable is reused for the fax-received user further down, which is
                        // why it is set back to null before that second lookup.
                        IUser user = null;
                        // A lookup that finds no user also writes to the configuration: opening
                        // this tab replaces the stored OID with one parsed from an empty string.
                        // A lookup that throws leaves the stored OID as it is.
                        try { user = UserFactory.FindByOID(App.Config.AccountingUserSystem); if (user == null) App.Config.AccountingUserSystem = Oid.Parse(string.Empty); }
                        catch (Exception) { }
                        // A null user here covers three cases: no user for the OID, the OID having
                        // just been reset, and a lookup that threw. All three show the localized
                        // "none" label, wrapped in &lt; and &gt; entities so that it renders as
                        // text in angle brackets when inserted as HTML.
                        if (user == null)
                        {
                            buffer.Add("accounting_user_system", "&lt;" + Text.GetText("setting.application.accountinguser.none", App.Config.Language) + "&gt;");
                        }
                        else
                        {
                            // A user without a full name is shown by its login name. For example,
                            // an empty Fullname with Name "scan01" shows "scan01"; a non-empty
                            // Fullname always wins.
                            buffer.Add("accounting_user_system", String.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname);
                        }
                        #endregion

                        #region faxUser
                        // The reset matters: if the fax lookup throws before assigning, the system
                        // user found above is not shown as the fax user. The null then leads to
                        // the "none" label.
                        user = null;
                        // The fax-received user follows the same lookup rule as the system user.
                        // When nothing is found, the stored AccountingUserFaxReceived is replaced
                        // by an OID parsed from an empty string. An exception leaves it as it is.
                        try { user = UserFactory.FindByOID(App.Config.AccountingUserFaxReceived); if (user == null) App.Config.AccountingUserFaxReceived = Oid.Parse(string.Empty); }
                        catch (Exception) { }
                        if (user == null)
                        {
                            buffer.Add("accounting_user_fax_received", "&lt;" + Text.GetText("setting.application.accountinguser.none", App.Config.Language) + "&gt;");
                        }
                        else
                        {
                            buffer.Add("accounting_user_fax_received", String.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname);
                        }
                        #endregion

                        // The same RadiusUsage setting is also sent as "usage" inside the "radius"
                        // tab's object, so both tabs show one value.
                        buffer.Add("radius_usage", App.Config.RadiusUsage);

                        break;
                    #endregion


                    #region server
                    // Server and service state. Besides configuration values, this tab reads live
                    // process state: whether the cloud manager check thread runs, the errors it
                    // has collected, and the current backup and restore flags.
                    case "server":
                        buffer.Add("cloud_manager_check_thread", CloudManager.CheckThreadIsRunning());
                        // The collected errors are joined with newline characters into one string.
                        // No errors gives an empty string, and errors "a" and "b" give "a", a
                        // newline, then "b".
                        buffer.Add("cloud_manager_check_thread_results", String.Join("\n", CloudManager.CheckThreadErrors()));
                        // Both addresses are sent as configured. Other tabs use the external
                        // address when it is set and fall back to this internal one otherwise.
                        buffer.Add("server_ip", App.Config.IpAddress);
                        buffer.Add("external_server_ip", App.Config.IpAddressExternal);
                        buffer.Add("http_port", App.Config.HttpPort);
                        buffer.Add("data_port", App.Config.DataManagerPort);
                        // Each optional listener is sent as a small object pairing its port with
                        // its start flag. The same port/on shape repeats for every listener below,
                        // so the page can handle them uniformly.
                        buffer.Add("mobileservice", new JObject() { { "port", App.Config.MobileServicePort }, { "on", App.Config.StartMobileServer } });
                        buffer.Add("cardserver", new JObject() { { "port", App.Config.CardServerPort }, { "on", App.Config.StartCardServer } });
                        buffer.Add("lexmarkserver", new JObject() { { "port", App.Config.LexmarkServicePort }, { "on", App.Config.StartLexmarkService } });
                        buffer.Add("popupserver", new JObject() { { "port", App.Config.PopUpPort }, { "on", App.Config.StartPopupServer } });
                        buffer.Add("ewb2server", new JObject() { { "port", App.Config.Ewb2Port }, { "on", App.Config.StartEwb2Server } });
                        buffer.Add("clientserver", new JObject() { { "port", App.Config.ClientPort }, { "on", App.Config.StartClientServer } });
                        buffer.Add("snmptrap", new JObject() { { "port", App.Config.SnmpTrapPort }, { "on", App.Config.StartTrapReceiver } });
                        // The backup and restore values are read from BackupAndRestore's static
                        // fields at the moment of the request, separately for full data and for
                        // records, together with the configured backup path.
                        buffer.Add("database", new JObject()
                            {
                                { "backup_load", BackupAndRestore.processingBackup },
                                { "restore_load", BackupAndRestore.processingRestore },
                                { "backup_path", App.Config.BackupPath },
                                { "backup_records_load", BackupAndRestore.processingRecordsBackup },
                                { "restore_records_load", BackupAndRestore.processingRecordsRestore },
                            }
                        );
                        // The LDAP block carries the non-SSL and the SSL port, each with its own
                        // start flag, plus name, base and admin name. The admin password is not
                        // part of this tab.
                        buffer.Add("ldap", new JObject()
                            {
                                { "name", App.Config.LdapName },
                                { "base", App.Config.LdapBaseDN },
                                { "admin", App.Config.LdapAdminName },
                                { "port_no_ssl", App.Config.LdapPortNoSsl },
                                { "port_no_ssl_on", App.Config.StartLdapNoSslServer },
                                { "port", App.Config.LdapPortSsl },
                                { "port_on", App.Config.StartLdapServer },
                            }
                        );
                        // Records retention is sent as the stored number of months; the value is
                        // not converted here.
                        buffer.Add("support_account", App.Config.SupportAllowCreateAccount);
                        buffer.Add("records_delete_after_months", App.Config.RecordsDeleteAfterMonths);
                        break;
                    #endregion


                    #region radius
                    // Unlike most tabs, the RADIUS settings are nested under a single "radius" key
                    // rather than sent flat.
                    case "radius":
                        var radius = new JObject();
                        radius.Add("usage", App.Config.RadiusUsage);
                        radius.Add("server_ip_1", App.Config.RadiusHostname);
                        radius.Add("server_ip_2", App.Config.RadiusHostname2);
                        radius.Add("auth_port", App.Config.RadiusAuthPort);
                        // The shared secret passes through WebTools.ReplacePassword before it is
                        // added, whereas the other RADIUS values are copied from App.Config
                        // directly.
                        radius.Add("shared_secret", WebTools.ReplacePassword(App.Config.RadiusSharedSecret));
                        radius.Add("nas_identifier", App.Config.RadiusNasIdentifier);
                        radius.Add("domain_aliases_usage", App.Config.RadiusDomainAliasUsage);

                        var domainAliasesArray = new JArray();
                        // Copying the aliases into a SortedDictionary orders them by key with the
                        // default string comparer, so the array order does not depend on the order
                        // of the stored dictionary. Keys stay unique because they come from a
                        // dictionary. For example, aliases b to x and a to y produce the entries
                        // key a with value y, then key b with value x.
                        foreach (var pair in new SortedDictionary<string, string>(App.Config.RadiusDomainAliases))
                        {
                            domainAliasesArray.Add(new JObject() { { "key", pair.Key }, { "value", pair.Value } });
                        }
                        radius.Add("domain_aliases", domainAliasesArray);

                        buffer.Add("radius", radius);
                        break;
                    #endregion


                    #region client
                    // Client print-service settings, copied one-to-one. The only conversion is the
                    // printing type, which is sent as its ToString text.
                    case "client":
                        buffer.Add("client_analyse_post_script", App.Config.ClientAnalysePostScript);
                        buffer.Add("client_analyse_post_script_bytes_read", App.Config.ClientAnalysePostScriptBytesRead);
                        buffer.Add("client_analyze_pdf_after_convert", App.Config.ClientAnalyzePdfAfterConvert);
                        buffer.Add("client_debug_ipp_print", App.Config.ClientDebugIppPrint);
                        buffer.Add("client_debug_parse", App.Config.ClientDebugParse);
                        buffer.Add("client_debug_print_job_analysis", App.Config.ClientDebugPrintJobAnalysis);
                        buffer.Add("client_debug_raw_print", App.Config.ClientDebugRawPrint);
                        buffer.Add("client_http_timeout", App.Config.ClientHttpTimeout);
                        buffer.Add("client_ipps_printing_timeout", App.Config.ClientIppsPrintingTimeout);
                        buffer.Add("client_ipps_test_timeout", App.Config.ClientIppsTestTimeout);
                        buffer.Add("client_ipps_url_template", App.Config.ClientIppsUrlTemplate);
                        buffer.Add("client_ipp_url_template", App.Config.ClientIppUrlTemplate);
                        buffer.Add("client_local_printer_port_start", App.Config.ClientLocalPrinterPortStart);
                        buffer.Add("client_only_allow_pcl_and_ps", App.Config.ClientOnlyAllowPclAndPS);
                        buffer.Add("client_parse_buffer_size", App.Config.ClientParseBufferSize);
                        buffer.Add("client_parse_time_limit", App.Config.ClientParseTimeLimit);
                        buffer.Add("client_pcl_xl_deep_analysis", App.Config.ClientPclXlDeepAnalysis);
                        buffer.Add("client_pcl_xl_fast_analysis", App.Config.ClientPclXlFastAnalysis);
                        // ClientPrintingType goes out as its name, so the page compares strings
                        // rather than numeric enum values.
                        buffer.Add("client_printing_type", App.Config.ClientPrintingType.ToString());
                        buffer.Add("client_printing_use_hostname", App.Config.ClientPrintingUseHostname);
                        buffer.Add("client_project_code_from_pjl", App.Config.ClientProjectCodeFromPjl);
                        buffer.Add("client_raw_print_buffer_size", App.Config.ClientRawPrintBufferSize);
                        buffer.Add("client_raw_print_close_timeout", App.Config.ClientRawPrintCloseTimeout);
                        buffer.Add("client_raw_print_send_buffer_size", App.Config.ClientRawPrintSendBufferSize);
                        buffer.Add("client_raw_print_socket_shut_down", App.Config.ClientRawPrintSocketShutDown);
                        buffer.Add("client_raw_test_timeout", App.Config.ClientRawTestTimeout);
                        buffer.Add("client_start_check_interval", App.Config.ClientStartCheckInterval);
                        buffer.Add("client_xps_fast_analysis", App.Config.ClientXpsFastAnalysis);
                        buffer.Add("client_write_all_print_jobs_to_hdd", App.Config.ClientWriteAllPrintJobsToHDD);
                        buffer.Add("client_write_all_print_jobs_to_hdd_2", App.Config.ClientWriteAllPrintJobsToHDD2);
                        buffer.Add("client_write_all_print_jobs_to_hdd_directory", App.Config.ClientWriteAllPrintJobsToHddDirectory);
                        buffer.Add("client_xps_convert_to_pdf", App.Config.ClientXpsConvertToPdf);
                        break;
                    #endregion


                    #region chrome
                    // The "chrome" tab sends the IPP queues that may be offered, the activated
                    // multi-user accounts, policy strings from AjaxChromePage, and two
                    // auto-creation templates built the same way.
                    case "chrome":
                        // The IPP queues of this host's monitor; none while no PrinterManager has
                        // asked yet (a new installation has no monitor).
                        var localMonitor = MonitorFactory.FindByIP(MonitorFactory.LocalHostIp);
                        // GetAllIppQueuesForMonitor is called here, but the IsShownInChrome filter
                        // and the projection into oid/name objects are deferred. They run only
                        // when the JArray for "chrome_ipp_queues" enumerates the query.
                        var ippQueues = from queue in (localMonitor == null ? new List<IQueue>() : QueueFactory.GetAllIppQueuesForMonitor(localMonitor.Oid))
                                        where queue.IsShownInChrome
                                        select new JObject() { { "oid", queue.Oid.ToString() }, { "name", queue.Name } };
                        var multiUsersAccounts = new List<JObject>();
                        IUser acc = null;
                        // Every activated user is fetched one by one, so this costs one FindByOID
                        // per activated account. Users that no longer resolve are skipped, and
                        // only multi-user accounts are kept, as oid/name pairs in the order of
                        // GetAllActivatedOids.
                        foreach (OID oid in UserFactory.GetAllActivatedOids())
                        {
                            acc = UserFactory.FindByOID(oid);
                            if (acc != null && acc.IsMultiUser)
                            {
                                multiUsersAccounts.Add(new JObject() { { "oid", acc.Oid.ToString() }, { "name", acc.Name } });
                            }
                        }

                        // The hostname and the two policy strings come from static members of
                        // AjaxChromePage; this method only copies them.
                        buffer.Add("chrome_enabled", App.Config.ChromeEnabled);
                        buffer.Add("chrome_uid_hostname", AjaxChromePage.UidOrHostname);
                        // In AzureMode the port is sent as an empty string. Otherwise the HTTP
                        // port goes out as text, so port 8080 becomes "8080" rather than a number.
                        buffer.Add("chrome_uid_hostname_port", !App.Config.AzureMode ? App.Config.HttpPort.ToString() : "");
                        buffer.Add("chrome_policy", AjaxChromePage.PolicyString);
                        buffer.Add("chrome_policy_registry", AjaxChromePage.PolicyRegistryString);
                        buffer.Add("chrome_extension_id", App.Config.ChromeExtensionId);
                        buffer.Add("chrome_extension_link", App.Config.ChromeInstallLink);
                        // Enumerating the deferred query here applies the IsShownInChrome filter.
                        // Without a local monitor the result is an empty array.
                        buffer.Add("chrome_ipp_queues", new JArray(ippQueues));
                        buffer.Add("chrome_default_color_mode", App.Config.ChromeDefaultColorMode.ToString());
                        buffer.Add("chrome_default_duplex_mode", App.Config.ChromeDefaultDuplexMode.ToString());
                        buffer.Add("chrome_default_paper_format", App.Config.ChromeDefaultPaperFormat.ToString());

                        // Template for automatically created accounts. Each optional quota is sent
                        // three ways: "quota_x" with null replaced by 0, "quota_x_enabled" true
                        // only when a value is set, and the raw nullable under "quota.x", which
                        // becomes JSON null when unset. An unset total gives 0, false and null; a
                        // total of 50 gives 50, true and 50. "auto_delete" is true when days or
                        // hours is non-zero, so days 0 with hours 12 gives true.
                        buffer.Add("chrome_user_auto_creation", new JObject()
                            {
                                { "enabled", App.Config.ChromeUserAutoCreationEnabled },
                                { "activated", App.Config.ChromeUserAutoCreationActivated },
                                { "pin_length", App.Config.ChromeUserAutoCreationPinLength },
                                { "send_pin", App.Config.ChromeUserAutoCreationSendPin },
                                { "accounting_type", App.Config.ChromeUserAutoCreationAccountingType.ToString() },
                                { "quota_total", App.Config.ChromeUserAutoCreationAccountingTypeQuotaTotal ?? 0 },
                                { "quota_total_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaTotal != null },
                                { "quota_color", App.Config.ChromeUserAutoCreationAccountingTypeQuotaColor ?? 0 },
                                { "quota_color_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaColor != null },
                                { "quota_print", App.Config.ChromeUserAutoCreationAccountingTypeQuotaPrint ?? 0 },
                                { "quota_print_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaPrint != null },
                                { "quota_copy", App.Config.ChromeUserAutoCreationAccountingTypeQuotaCopy ?? 0 },
                                { "quota_copy_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaCopy != null },
                                { "quota_scan", App.Config.ChromeUserAutoCreationAccountingTypeQuotaScan ?? 0 },
                                { "quota_scan_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaScan != null },
                                { "quota_fax", App.Config.ChromeUserAutoCreationAccountingTypeQuotaFax ?? 0 },
                                { "quota_fax_enabled", App.Config.ChromeUserAutoCreationAccountingTypeQuotaFax != null },
                                { "quota.total", App.Config.ChromeUserAutoCreationAccountingTypeQuotaTotal },
                                { "quota.color", App.Config.ChromeUserAutoCreationAccountingTypeQuotaColor },
                                { "quota.print", App.Config.ChromeUserAutoCreationAccountingTypeQuotaPrint },
                                { "quota.copy", App.Config.ChromeUserAutoCreationAccountingTypeQuotaCopy },
                                { "quota.scan", App.Config.ChromeUserAutoCreationAccountingTypeQuotaScan },
                                { "quota.fax", App.Config.ChromeUserAutoCreationAccountingTypeQuotaFax },
                                { "popup_type", App.Config.ChromeUserAutoCreationPopupType.ToString() },
                                { "joblist_sort", App.Config.ChromeUserAutoCreationJoblistSort.ToString() },
                                { "force_duplex", App.Config.ChromeUserAutoCreationForceDuplex },
                                { "force_mono", App.Config.ChromeUserAutoCreationForceMono },
                                { "force_erasable_blue", App.Config.ChromeUserAutoCreationForceErasableBlue },
                                { "do_not_print_if_low_paper", App.Config.ChromeUserAutoCreationDoNotPrintIfLowPaper },
                                { "directly_to_joblist", App.Config.ChromeUserAutoCreationDirectlyToJoblist },
                                { "quick_print", App.Config.ChromeUserAutoCreationQuickPrint },
                                { "workflow_delete_on_logout", App.Config.ChromeUserAutoCreationWorkflowDeleteOnLogout },
                                { "workflow_cancel_running", App.Config.ChromeUserAutoCreationWorkflowCancelRunning },
                                { "workflow_delete_on_error", App.Config.ChromeUserAutoCreationWorkflowDeleteOnError },
                                { "workflow_error_timeout", App.Config.ChromeUserAutoCreationWorkflowErrorTimeout },
                                { "auto_delete", App.Config.ChromeUserAutoCreationAutoDeleteDays != 0 || App.Config.ChromeUserAutoCreationAutoDeleteHours != 0 },
                                { "auto_delete_days", App.Config.ChromeUserAutoCreationAutoDeleteDays },
                                { "auto_delete_hours", App.Config.ChromeUserAutoCreationAutoDeleteHours },
                                { "auto_delete_with_jobs", App.Config.ChromeUserAutoCreationAutoDeleteWithJobs },
                                { "add_alias", App.Config.ChromeUserAutoCreationAddAlias },
                                { "add_alias_gcpw", App.Config.ChromeUserAutoCreationAddAliasGcpw },
                            }
                        );
                        // Template for external accounts, built from the Extern settings with the
                        // same zero-substituted and enabled quota keys and the same auto_delete
                        // rule over its own days and hours. It has no dotted "quota.x" keys.
                        buffer.Add("chrome_user_auto_creation_extern", new JObject()
                            {
                                { "enabled", App.Config.ChromeUserAutoCreationExternEnabled },
                                { "activated", App.Config.ChromeUserAutoCreationExternActivated },
                                { "pin_length", App.Config.ChromeUserAutoCreationExternPinLength },
                                { "send_pin", App.Config.ChromeUserAutoCreationExternSendPin },
                                { "accounting_type", App.Config.ChromeUserAutoCreationExternAccountingType.ToString() },
                                { "quota_total", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaTotal ?? 0 },
                                { "quota_total_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaTotal != null },
                                { "quota_color", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaColor ?? 0 },
                                { "quota_color_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaColor != null },
                                { "quota_print", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaPrint ?? 0 },
                                { "quota_print_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaPrint != null },
                                { "quota_copy", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaCopy ?? 0 },
                                { "quota_copy_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaCopy != null },
                                { "quota_scan", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaScan ?? 0 },
                                { "quota_scan_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaScan != null },
                                { "quota_fax", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaFax ?? 0 },
                                { "quota_fax_enabled", App.Config.ChromeUserAutoCreationExternAccountingTypeQuotaFax != null },
                                { "popup_type", App.Config.ChromeUserAutoCreationExternPopupType.ToString() },
                                { "joblist_sort", App.Config.ChromeUserAutoCreationExternJoblistSort.ToString() },
                                { "force_duplex", App.Config.ChromeUserAutoCreationExternForceDuplex },
                                { "force_mono", App.Config.ChromeUserAutoCreationExternForceMono },
                                { "force_erasable_blue", App.Config.ChromeUserAutoCreationExternForceErasableBlue },
                                { "do_not_print_if_low_paper", App.Config.ChromeUserAutoCreationExternDoNotPrintIfLowPaper },
                                { "directly_to_joblist", App.Config.ChromeUserAutoCreationExternDirectlyToJoblist },
                                { "quick_print", App.Config.ChromeUserAutoCreationExternQuickPrint },
                                { "workflow_delete_on_logout", App.Config.ChromeUserAutoCreationExternWorkflowDeleteOnLogout },
                                { "workflow_cancel_running", App.Config.ChromeUserAutoCreationExternWorkflowCancelRunning },
                                { "workflow_delete_on_error", App.Config.ChromeUserAutoCreationExternWorkflowDeleteOnError },
                                { "workflow_error_timeout", App.Config.ChromeUserAutoCreationExternWorkflowErrorTimeout },
                                { "auto_delete", App.Config.ChromeUserAutoCreationExternAutoDeleteDays != 0 || App.Config.ChromeUserAutoCreationExternAutoDeleteHours != 0 },
                                { "auto_delete_days", App.Config.ChromeUserAutoCreationExternAutoDeleteDays },
                                { "auto_delete_hours", App.Config.ChromeUserAutoCreationExternAutoDeleteHours },
                                { "auto_delete_with_jobs", App.Config.ChromeUserAutoCreationExternAutoDeleteWithJobs },
                                { "add_alias", App.Config.ChromeUserAutoCreationExternAddAlias },
                                { "add_alias_gcpw", App.Config.ChromeUserAutoCreationExternAddAliasGcpw },
                            }
                        );

                        // The multi-user accounts collected in the loop above, as oid/name pairs.
                        buffer.Add("chrome_multi_users", new JArray(multiUsersAccounts));
                        // PIN length and template choice for multi-user accounts are copied as
                        // stored.
                        buffer.Add("chrome_multi_users_pin_length", App.Config.ChromeMultiUsersPinLength);
                        buffer.Add("chrome_multi_users_account_as_template", App.Config.ChromeMultiUsersAccountAsTemplate);
                        // Derived like the templates' auto_delete: any non-zero days or hours
                        // means on, and both zero means off. For example, days 3 with hours 0
                        // gives true.
                        buffer.Add("chrome_multi_users_auto_delete", App.Config.ChromeMultiUsersAutoDeleteDays != 0 || App.Config.ChromeMultiUsersAutoDeleteHours != 0);
                        buffer.Add("chrome_multi_users_auto_delete_days", App.Config.ChromeMultiUsersAutoDeleteDays);
                        buffer.Add("chrome_multi_users_auto_delete_hours", App.Config.ChromeMultiUsersAutoDeleteHours);
                        buffer.Add("chrome_multi_users_auto_delete_with_jobs", App.Config.ChromeMultiUsersAutoDeleteWithJobs);
                        break;
                    #endregion


                    #region email
                    // Mail settings in two nested objects. "smtp" holds the server connection;
                    // "email" holds sender, admin, subject, footer, domain and the list of mail
                    // templates with their enabled state.
                    case "email":
                        var smtp = new JObject();
                        smtp.Add("host", App.Config.SmtpHost);
                        smtp.Add("port", App.Config.SmtpPort);
                        smtp.Add("auth", App.Config.SmtpAuth);
                        smtp.Add("ssl", App.Config.SmtpSsl);
                        // The SMTP object holds host, port, auth and SSL only.
                        buffer.Add("smtp", smtp);

                        var email = new JObject();
                        // Only EmailFrom.Address is sent, not the whole EmailFrom value.
                        email.Add("from", App.Config.EmailFrom.Address);
                        email.Add("admin", App.Config.EmailAdmin);
                        email.Add("subject", App.Config.EmailSubject);
                        email.Add("footer", App.Config.EmailFooter);
                        email.Add("domain", App.Config.EmailDomain);

                        var templates = new JArray();
                        // Templates are enumerated for the current product name. Each pair links a
                        // template context to its description.
                        foreach (var pair in MailTemplateHelper.GetAllMailTemplatesForProduct(ApplicationInfo.Product.Name))
                        {
                            // Unknown contexts and contexts that MailTemplateFactory does not
                            // accept are both dropped, so only accepted contexts reach the
                            // selector list.
                            if (pair.Key == MailTemplateHelper.EMailTemplateContext.Unknown) continue;
                            // check if template context is valid
                            if (!DataBase.MailTemplateFactory.IsValidMailTemplateContext(pair.Key))
                            {
                                continue;
                            }
                            // A context without a stored template counts as disabled, because the
                            // null-conditional lookup falls back to false.
                            templates.Add(new JObject()
                                {
                                    { "context", pair.Key.ToString() },
                                    { "enabled", DataBase.MailTemplateFactory.FindByContext(pair.Key)?.IsEnabled ?? false },
                                    { "description", pair.Value },
                                }
                            );
                        }
                        // The template list sits inside "email", not at the top level of the
                        // response.
                        email.Add("template_selector", templates);
                        buffer.Add("email", email);
                        break;
                    #endregion


                    #region popup
                    // Popup client settings, plus the address and port the popup client is given.
                    // Both depend on AzureMode.
                    case "popup":
                        buffer.Add("popup_activated_user_portal", App.Config.PopupActivatedUserPortal);
                        buffer.Add("popup_exe_parameters", App.Config.PopupExeParameters);
                        // The unknown-user popup type is sent as its ToString name.
                        buffer.Add("unknown_user_popup_type", App.Config.UnknownUserPopupType.ToString());
                        buffer.Add("popup_find_by_username_new", App.Config.PopupFindPrintJobsByUsernameNew);
                        buffer.Add("popup_find_by_username_client_or_ip_address", App.Config.PopupFindPrintJobsByClientOrIpAddress);
                        buffer.Add("popup_create_unknown_users", App.Config.PopupCreateUnknownUsers);
                        buffer.Add("popup_assign_unknown_jobs", App.Config.PopupAssignUnknownJobs);
                        // A fixed version literal; the "cloud" tab sends the same literal under
                        // the same key.
                        buffer.Add("popup_version", "2.6.1");

                        // The address is chosen in order. AzureMode uses the hosted popup URL.
                        // Otherwise the external address is used when it is set, else the internal
                        // IpAddress. For example, with AzureMode off and an empty external
                        // address, the internal address is sent.
                        var popup_address = App.Config.AzureMode ? ApplicationInfo.Azure.PopupUrl : !String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddressExternal : App.Config.IpAddress;
                        buffer.Add("popup_address", popup_address);
                        // The nested conditional reads as AzureMode ? (UseSsl ? 443 : 80) :
                        // PopUpPort. In AzureMode the standard HTTPS or HTTP port is sent
                        // depending on the cloud startup information; outside it, the configured
                        // popup port.
                        buffer.Add("popup_port", App.Config.AzureMode ? CloudManager.StartupInfo.UseSsl ? 443 : 80 : App.Config.PopUpPort);

                        break;
                    #endregion


                    #region cloud
                    // Connection details for cloud-side components and device apps. Several values
                    // repeat those of the "popup" and "server" tabs, computed the same way, and
                    // the version strings are fixed literals.
                    case "cloud":
                        buffer.Add("cloud_asposemodule_address", App.Config.CloudAsposeModuleAddress);
                        buffer.Add("cloud_ippprintpreview_address", App.Config.CloudIppPrintPreviewAddress);
                        buffer.Add("cloud_reportgenerator_address", App.Config.CloudReportGeneratorAddress);

                        // Same host rule as the popup address: the AzureMode TCP URL, else the
                        // external address when set, else the internal one.
                        var ldap_hostname = App.Config.AzureMode ? ApplicationInfo.Azure.TcpUrl(false) : !String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddressExternal : App.Config.IpAddress;
                        buffer.Add("ldap_hostname", ldap_hostname);
                        // In AzureMode the LDAP SSL port comes from the cloud startup information
                        // instead of App.Config.
                        buffer.Add("ldap_ssl_port", App.Config.AzureMode ? CloudManager.StartupInfo.PortLdapSsl : App.Config.LdapPortSsl);
                        buffer.Add("ldap_password", App.Config.LdapAdminPass);

                        buffer.Add("ebcloud_version", "2.5.0");
                        buffer.Add("ewb2_address", App.Config.AzureMode ? ApplicationInfo.Azure.Ewb2Url : String.Format("http{0}://{1}:{2}", App.Config.Ewb2Https ? "s" : "", String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddress : App.Config.IpAddressExternal, App.Config.Ewb2Port));
                        buffer.Add("esf_version", "2.4.15");
                        // Unlike the EWB2 address, this one always uses https outside AzureMode,
                        // with the host chosen by the same external-or-internal rule.
                        buffer.Add("esf_address", App.Config.AzureMode ? ApplicationInfo.Azure.EsfUrl : String.Format("https://{0}:{1}", String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddress : App.Config.IpAddressExternal, App.Config.LexmarkServicePort));
                        buffer.Add("popup_version", "2.6.1");
                        // Repeats the "popup" tab's address and port rules, so both tabs report
                        // the same values. The condition is written the other way round but picks
                        // the same host.
                        buffer.Add("popup_address", App.Config.AzureMode ? ApplicationInfo.Azure.PopupUrl : String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddress : App.Config.IpAddressExternal);
                        buffer.Add("popup_port", App.Config.AzureMode ? CloudManager.StartupInfo.UseSsl ? 443 : 80 : App.Config.PopUpPort);
                        buffer.Add("ippinstaller_version", "2.0.2");
                        buffer.Add("operator_manual_version", "5.7.3");
                        break;
                    #endregion


                    #region ewb2_special
                    // Expert lists of special get, set and action entries, converted from their
                    // App.Config collections with JArray.FromObject.
                    case "ewb2_special":
                        buffer.Add("expert_ewb2_special_get_settings", JArray.FromObject(App.Config.Ewb2SpecialGetSettings));
                        buffer.Add("expert_ewb2_special_set_settings", JArray.FromObject(App.Config.Ewb2SpecialSetSettings));
                        buffer.Add("expert_ewb2_special_actions", JArray.FromObject(App.Config.Ewb2SpecialActions));

                        // Serial numbers of all EbCloud devices, sorted ascending with the default
                        // comparer so that the list order does not depend on the order the factory
                        // returns.
                        buffer.Add("expert_ewb2_special_serial_numbers", JArray.FromObject(
                            (from d in DeviceFactory.GetAllForType(DeviceType.EbCloud)
                             select d.SerialNumber).OrderBy(s => s)));
                        break;
                    #endregion


                    #region ipp installler
                    // IPP installer data: every IPP queue as an oid/name pair, the default driver,
                    // the driver list, the per-queue driver map, and whether the import file
                    // exists.
                    case "ippinstaller":
                        var queues = from queue in QueueFactory.GetAllIppQueues()
                                     select new JObject() { { "oid", queue.Oid.ToString() }, { "name", queue.Name } };
                        buffer.Add("ippinstaller_version", "2.0.2");
                        buffer.Add("queues", new JArray(queues));
                        // The default driver is the same setting that the "userportal" tab sends
                        // as "ipp_installer_default_printer_driver".
                        buffer.Add("default_printer_driver", App.Config.UserportalIppInstallerDefaultPrinterDriver);
                        buffer.Add("printer_driver_list", PrinterDriversSerialize(App.Config.PrinterDriverList));
                        // The queue-to-driver map is converted whole with JObject.FromObject, so
                        // its keys become the object's property names.
                        buffer.Add("queue_printer_driver_map", JObject.FromObject(App.Config.UserportalIppInstallerQueuePrinterDriverMap));
                        // Checked on disk at request time, so the value follows the file appearing
                        // or disappearing without any configuration change.
                        buffer.Add("import_file_exists", File.Exists(App.Application.IppInstallerImportFilePath));
                        break;
                    #endregion


                    #region userportal
                    // Portal settings grouped under one "userportal" object, with two flat keys
                    // beside it. The queue and device lists are built first as deferred queries
                    // and enumerated when the object's JArrays are constructed.
                    case "userportal":
                        // QueueFactory.GetAll runs here. The AcceptsUploads filter and the
                        // oid/name projection run when "upload_queues" is built.
                        var uploadQueues = from queue in QueueFactory.GetAll().Where(queue => queue.AcceptsUploads)
                                           select new JObject() { { "oid", queue.Oid.ToString() }, { "name", queue.Name } };
                        var ippQueues_ = from queue in QueueFactory.GetAllPersonalizableIppQueues()
                                         select new JObject() { { "oid", queue.Oid.ToString() }, { "name", queue.Name } };
                        // A device without a description is labelled by its IP address instead.
                        // For example, an empty Description shows the device's IpAddress as its
                        // name.
                        var tiDevice = from device in DeviceFactory.GetAllInstantPrintAllowed()
                                       select new JObject() { { "oid", device.Oid.ToString() }, { "name", String.IsNullOrEmpty(device.Description) ? device.IpAddress : device.Description } };
                        var tiQueue = from queue in QueueFactory.GetAllInstantPrintAllowed()
                                      select new JObject() { { "oid", queue.Oid.ToString() }, { "name", queue.Name } };
                        var tiDurations = new JArray();
                        tiDurations.Add(InstantPrintConfigFactory.GetDurations());

                        var url = String.Empty;
                        if (App.Config.AzureMode)
                        {
                            url = ApplicationInfo.Azure.UserPortalUrl;
                        }
                        else
                        {
                            // The scheme comes from the UseSSL property of the portal server
                            // instance, not from a configuration flag. The same property fills
                            // "use_ssl" below.
                            url = UserportalWebServer.GetInstance().UseSSL ? "https://" : "http://";
                            url += String.IsNullOrEmpty(App.Config.IpAddressExternal) ? App.Config.IpAddress : App.Config.IpAddressExternal;
                            url += ":" + App.Config.HttpPortUserPortal;
                        }

                        // Most fields copy App.Config values. The derived ones are "url",
                        // "use_ssl" from the server instance, the import file's existence and file
                        // name from IppInstallerImportFilePath, the enum settings as ToString
                        // text, and the three queue and device lists.
                        var up = new JObject() {
                            { "port", App.Config.HttpPortUserPortal },
                            { "on", App.Config.StartHttpPortUserPortal },
                            { "use_ssl", UserportalWebServer.GetInstance().UseSSL },
                            { "url", url },
                            { "session_timeout", App.Config.UserportalSessionTimeout },
                            { "pin_selfassignment", App.Config.UserportalPinSelfAssignment },
                            { "pin_length", App.Config.UserportalPinLength },
                            { "change_password_allowed", App.Config.UserportalAllowChangePassword },
                            { "upload_allowed", App.Config.UserportalAllowUpload },
                            { "personalized_ipp", App.Config.UserportalShowPersonalizedIppUrls },
                            { "show_personalized_ipp_details", App.Config.UserportalShowPersonalizedIppDetails },
                            { "ipp_installer_show_exe", App.Config.UserportalIppInstallerShowExe },
                            { "ipp_installer_show_zip", App.Config.UserportalIppInstallerShowZip },
                            { "ipp_installer_show_msi", App.Config.UserportalIppInstallerShowMsi },
                            { "ipp_installer_silent", App.Config.UserportalIppInstallerSilent },
                            { "ipp_installer_default_printer_driver", App.Config.UserportalIppInstallerDefaultPrinterDriver },
                            { "ipp_installer_printer_driver_list", PrinterDriversSerialize(App.Config.PrinterDriverList) },
                            { "ipp_installer_queue_printer_driver_map", JObject.FromObject(App.Config.UserportalIppInstallerQueuePrinterDriverMap) },
                            { "ipp_installer_include_import_file", App.Config.UserportalIppInstallerIncludeImportFile },
                            { "ipp_installer_import_file_exists", File.Exists(App.Application.IppInstallerImportFilePath) },
                            { "ipp_installer_import_file_name", Path.GetFileName(App.Application.IppInstallerImportFilePath) },
                            { "ipp_installer_include_certificate", App.Config.UserportalIppInstallerIncludeCertificate },
                            { "ipp_installer_include_personalized_token", App.Config.UserportalIppInstallerIncludePersonalizedToken },
                            { "ipp_url_type", App.Config.UserportalIppUrlType.ToString() },
                            { "upload_queues", new JArray(uploadQueues) },
                            { "ipp_queues", new JArray(ippQueues_) },
                            { "self_enrollment", App.Config.UserportalSelfEnrollment },
                            { "selfregistration", App.Config.UserportalSelfRegistration },
                            { "email_selfassignment", App.Config.UserportalEmailSelfAssignment },
                            { "alias_selfassignment", App.Config.UserportalAliasSelfAssignment },
                            { "accounting_type", App.Config.UserportalAccountingType.ToString() },
                            { "allow_password_reset_by_user", App.Config.UserportalAllowPasswordResetByUser },
                            { "password_reset_token_validity_time", App.Config.UserportalPasswordResetTokenValidityTime.ToString() },
                            { "show_permissions", App.Config.UserportalShowPermissionMenu },
                            { "braintree_enabled", App.Config.BraintreeEnabled },
                            { "braintree_sandbox", App.Config.BraintreeSandbox },
                            { "braintree_merchant_id", App.Config.BraintreeMerchantId },
                            { "braintree_public_key", App.Config.BraintreePublicKey },
                            { "braintree_private_key", App.Config.BraintreePrivateKey },
                            { "braintree_deposit_values", new JArray(App.Config.BraintreeDepositValues) },
                            { "paypal_enabled", App.Config.PayPalEnabled },
                            { "paypal_sandbox", App.Config.PayPalSandbox },
                            { "paypal_client_id", App.Config.PayPalClientId },
                            { "paypal_client_secret", App.Config.PayPalClientSecret },
                            { "paypal_deposit_values", new JArray(App.Config.PayPalDepositValues) },
                            { "paypal_currency", App.Config.PayPalCurrency.ToString() },
                            { "temporary_instant_print_enabled", App.Config.UserportalAllowInstantPrint },
                            { "temporary_instant_print_notify", App.Config.UserportalInstantPrintNotify },
                            { "temporary_instant_print_delete_failed_jobs", App.Config.UserportalInstantPrintDeleteFailedJobs },
                            { "temporary_instant_print_devices", new JArray(tiDevice) },
                            { "temporary_instant_print_queues", new JArray(tiQueue) },
                            { "temporary_instant_print_durations", new JArray(tiDurations) },
                            { "temporary_instant_print_show_ip", App.Config.UserportalInstantPrintShowIp },
                            { "print_job_list_enabled", App.Config.UserportalEnablePrintJobList },
                            { "printing_jobs_allowed", App.Config.UserportalAllowPrintingJobs },
                            { "print_job_list_keep", App.Config.UserportalShowKeepAfterPrintingJobs },
                            { "print_job_list_allow_reassign_jobs", App.Config.UserportalAllowReassignJobs },
                        };
                        buffer.Add("userportal", up);
                        // These two keys stay at the top level beside "userportal".
                        // "fileSslCertificate" carries the same value the "application" tab sends.
                        buffer.Add("fullscreen_mode_userportal", App.Config.FullscreenModeUserportal);
                        buffer.Add("fileSslCertificate", SslCertificate.GetRelativeFilePath());
                        break;
                    #endregion


                    #region expert
                    // Expert settings: a server list for the page's server selector, followed by a
                    // long run of values copied unchanged from App.Config. Only a few are
                    // converted or masked.
                    case "expert":
                        var servers = new JArray();
                        // GetAll is read once. Its first element names the DataManager entry, and
                        // the loop below lists all of them.
                        var monitors = MonitorFactory.GetAll();
                        // The DataManager comes first with the fixed oid "dm", named after the first
                        // (local) monitor, or this host while no PrinterManager has asked yet (a new
                        // installation has no monitor). Then every monitor as a PrinterManager.
                        servers.Add(new JObject() { { "name", "DataManager " + (monitors.Count > 0 ? monitors[0].HostName + " (" + monitors[0].IpAddress + ") " : System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName + " (" + MonitorFactory.LocalHostIp + ") ") }, { "oid", "dm" } });
                        // Each monitor follows as a PrinterManager entry, labelled with host name
                        // and IP and keyed by its own OID. When monitors exist, the first one
                        // therefore appears twice: once inside the DataManager label and once as a
                        // PrinterManager.
                        foreach (IMonitor m in monitors)
                        {
                            servers.Add(new JObject() { { "name", "PrinterManager " + m.HostName + " (" + m.IpAddress + ") " }, { "oid", m.Oid.ToString() } });
                        }
                        buffer.Add("expert_servers", servers);

                        buffer.Add("expert_admin_name", App.Config.AdminName);
                        buffer.Add("expert_auto_config_extra_logging", App.Config.AutoConfigExtraLogging);
                        buffer.Add("expert_azure_ad_extra_logging", App.Config.AzureAdExtraLogging);
                        // Numeric limits in this tab, such as result counts and directory sizes,
                        // are sent as stored and are not checked here.
                        buffer.Add("expert_azure_ad_graph_api_max_results", App.Config.AzureAdGraphApiMaxResults); // Azure AD Query Max Results
                        buffer.Add("expert_backup_max_dir_size", App.Config.BackupMaxDirSize);
                        buffer.Add("expert_records_backup_max_dir_size", App.Config.RecordsBackupMaxDirSize);
                        buffer.Add("expert_allow_negative_balance", App.Config.AllowNegativeBalance);
                        buffer.Add("expert_allow_redirect_to_direct_or_ebx", App.Config.AllowRedirectToDirectOrEbx);
                        buffer.Add("expert_balance_overhead", App.Config.BalanceOverhead);
                        buffer.Add("expert_card_server_timeout", App.Config.CardServerTimeout);
                        buffer.Add("expert_chrome_extension_id", App.Config.ChromeExtensionId);
                        buffer.Add("expert_chrome_get_pages_count_on_client", App.Config.ChromeGetPagesCountOnClient);
                        buffer.Add("expert_chrome_get_pages_count_on_client_max_chunk_size", App.Config.ChromeGetPagesCountOnClientMaxChunkSize);
                        buffer.Add("expert_chrome_multi_users_suffix_length", App.Config.ChromeMultiUsersSuffixLength);
                        buffer.Add("expert_client_service_enabled", App.Config.ClientServiceEnabled);
                        buffer.Add("expert_client_extra_logging", App.Config.ClientExtraLogging);
                        buffer.Add("expert_client_is_alive_time_wait", App.Config.ClientIsAliveTimeWait);
                        buffer.Add("expert_client_is_alive_time_wait_tries", App.Config.ClientIsAliveTimeWaitTries);
                        buffer.Add("expert_client_local_hostname_set_automatically", App.Config.ClientLocalHostnameSetAutomatically);
                        buffer.Add("expert_client_local_ip_address_set_automatically", App.Config.ClientLocalIpAddressSetAutomatically);
                        buffer.Add("expert_client_long_poll_sleep", App.Config.ClientLongPollSleep);
                        buffer.Add("expert_client_new_job_user_logged_in_user_name", App.Config.ClientNewJobUseLoggedInUserName);
                        buffer.Add("expert_client_operation_cleaner_time", App.Config.ClientOperationCleanerTime);
                        buffer.Add("expert_client_operation_cleaner_interval", App.Config.ClientOperationCleanerInterval);                       
                        buffer.Add("expert_client_wait_for_error_time", App.Config.ClientWaitForErrorTime);
                        buffer.Add("expert_cloud_health_status_request_timeout_seconds", App.Config.CloudHealthStatusRequestTimeoutSeconds);
                        buffer.Add("expert_show_job_id_not_found_error", App.Config.ShowJobIdNotFoundError);
                        
                        buffer.Add("expert_db_watchdog", App.Config.DbWatchdog);
                        buffer.Add("expert_debug_ldap", App.Config.DebugLdap);
                        buffer.Add("expert_debug_ldap_ssl", App.Config.DebugLdapSsl);
                        buffer.Add("expert_debug_output_management", App.Config.DebugOutputManagement);
                        buffer.Add("expert_debug_output_management_timeout", App.Config.DebugOutputManagementTimeout);
                        buffer.Add("expert_debug_print_preview", App.Config.DebugPrintPreview);
                        buffer.Add("expert_debug_print_select", App.Config.DebugPrintSelect);
                        buffer.Add("expert_debug_process_workflows", App.Config.DebugProcessWorkflows);
                        buffer.Add("expert_default_language_english", App.Config.DefaultLanguageEnglish);
                        // The default paper format is sent as its ToString name, like the other
                        // enum values of this tab.
                        buffer.Add("expert_default_paper_format", App.Config.DefaultPaperFormat.ToString());
                        buffer.Add("expert_delete_notifications_after_hours", App.Config.DeleteNotificationsAfterHours);
                        buffer.Add("expert_development_mode_ip", App.Config.DevelopmentModeIP);
                        buffer.Add("expert_direct_print_on_device", App.Config.DirectPrintOnDevice);
                        buffer.Add("expert_direct_printing_check_device_error_codes", App.Config.DirectPrintingCheckDeviceErrorCodes);
                        buffer.Add("expert_direct_printing_check_device_snmp", App.Config.DirectPrintingCheckDeviceSnmp);
                        buffer.Add("expert_direct_printing_ignore_low_errors", App.Config.DirectQueueIgnoreLowErrors);
                        buffer.Add("expert_domain_authentication_debug_sleep", App.Config.DomainAuthenticationDebugSleep);
                        buffer.Add("expert_domain_authentication_extra_logging", App.Config.DomainAuthenticationExtraLogging);
                        buffer.Add("expert_domain_domain_authentication_precompute_groups", App.Config.DomainAuthenticationPrecomputeGroups);
                        buffer.Add("expert_domain_import_filters_use_and", App.Config.DomainImportFiltersUseAnd);
                        // A null list becomes an empty string; otherwise the names are joined with
                        // commas, so two domains "a" and "b" give "a,b".
                        buffer.Add("expert_domain_of_login_names", App.Config.DomainOfLoginNames == null ? "" : String.Join(",", App.Config.DomainOfLoginNames));
                        buffer.Add("expert_domain_of_login_names_initialized", App.Config.DomainOfLoginNamesInitialized);
                        buffer.Add("expert_domain_use_company", App.Config.DomainUseCompany);
                        buffer.Add("expert_drawer_paper_config_all_drawers", App.Config.DrawerPaperConfigAllDrawers);
                        buffer.Add("expert_drawer_paper_config_all_paper_sizes", App.Config.DrawerPaperConfigAllPaperSizes);
                        buffer.Add("expert_drawer_paper_config_all_paper_types", App.Config.DrawerPaperConfigAllPaperTypes);
                        buffer.Add("expert_drawer_paper_config_all_scaling_types", App.Config.DrawerPaperConfigAllScalingTypes);
                        // The large-format list is joined with commas in the same way as the
                        // login-name domains above.
                        buffer.Add("expert_ebx_large_formats", String.Join(",", App.Config.EbxLargeFormats));
                        buffer.Add("expert_ebx_only_print_directly", App.Config.EbxOnlyPrintDirectly); // ebNx only print direct
                        buffer.Add("expert_ebx_session_lifetime", App.Config.EbxSessionLifetimeHours);
                        buffer.Add("expert_ebx_session_timeout", App.Config.EbxSessionTimeout);
                        buffer.Add("expert_eco_value_electricity", App.Config.EcoValueElectricity);
                        buffer.Add("expert_eco_value_kgc02", App.Config.EcoValueKGC02);
                        buffer.Add("expert_eco_value_water", App.Config.EcoValueWater);
                        buffer.Add("expert_eco_value_wood", App.Config.EcoValueWood);
                        buffer.Add("expert_entra_id_groups_active", App.Config.EntraIdGroupsActive);
                        buffer.Add("expert_entra_id_groups_disabled", App.Config.EntraIdGroupsDisabled);
                        buffer.Add("expert_esf_init_device_timeout", App.Config.EsfInitDeviceTimeout);
                        buffer.Add("expert_esf_card_assign_timeout", App.Config.EsfCardAssignTimeout);
                        buffer.Add("expert_esf_update_device_supplies_interval_minutes", App.Config.EsfUpdateDeviceSuppliesIntervalMinutes);
                        // This key reports CloudMode itself, the same flag that switches the
                        // cloud-only branches in the other tabs.
                        buffer.Add("expert_development_mode_cloud", App.Config.CloudMode); // Development Mode Cloud
                        buffer.Add("expert_ewb2_workflow_extra_logging", App.Config.Ewb2WorkflowExtraLogging);
                        buffer.Add("expert_ewb2_static_info_extra_logging", App.Config.Ewb2StaticInfoExtraLogging);
                        buffer.Add("expert_ewb_logging", App.Config.EwbLogging);
                        buffer.Add("expert_ewb_show_user_agent_at_error", App.Config.EwbShowUserAgentAtError);
                        buffer.Add("expert_force_device_no_color_role", App.Config.ForceDeviceNoColorRole);
                        // The forced address lists for each device family are copied as stored, so
                        // their format is whatever App.Config holds.
                        buffer.Add("expert_force_eb3_ip_addresses", App.Config.ForceEb3IpAddresses);
                        buffer.Add("expert_force_eb4_ip_addresses", App.Config.ForceEb4IpAddresses);
                        buffer.Add("expert_force_ebn_ip_addresses", App.Config.ForceEbnIpAddresses);
                        buffer.Add("expert_gateway_enabled", App.Config.GatewayEnabled);
                        buffer.Add("expert_gateway_extra_logging", App.Config.GatewayExtraLogging);
                        buffer.Add("expert_gateway_is_alive_time_wait", App.Config.GatewayIsAliveTimeWait);
                        buffer.Add("expert_gateway_is_alive_time_wait_tries", App.Config.GatewayIsAliveTimeWaitTries);
                        buffer.Add("expert_gateway_long_poll_sleep", App.Config.GatewayLongPollSleep);
                        buffer.Add("expert_gateway_operation_cleaner_time", App.Config.GatewayOperationCleanerTime);
                        buffer.Add("expert_gateway_operation_cleaner_interval", App.Config.GatewayOperationCleanerInterval);
                        buffer.Add("expert_gateway_wait_for_error_time", App.Config.GatewayWaitForErrorTime);
                        buffer.Add("expert_hp_card_vendor_product_id", App.Config.HpCardVendorProductId);
                        buffer.Add("expert_hp_check_costs_before_print", App.Config.HpCheckCostsBeforePrint);
                        buffer.Add("expert_hp_device_default_options_editable", App.Config.HpDeviceDefaultOptionsEditable);
                        buffer.Add("expert_hp_remote_panel_enabled", App.Config.HpRemotePanelEnabled);                                                             
                        buffer.Add("expert_hp_scan_canceled_wait_delete_hp_job", App.Config.HpScanCanceledWaitDeleteHpJob);
                        buffer.Add("expert_hp_scan_logout_again_wait", App.Config.HpScanLogoutAgainWait);
                        
                        buffer.Add("expert_hp_service_https", App.Config.HpServiceHttps); // Hp Https Service
                        buffer.Add("expert_hp_service_port", App.Config.HpServicePort); // Hp Service Port                       
                        buffer.Add("expert_hp_session_error_timeout", App.Config.HpSessionErrorTimeout);
                        buffer.Add("expert_hp_session_lifetime_interval", App.Config.HpSessionLifetimeInterval); // HP Session Lifetime Interval Minutes
                        buffer.Add("expert_hp_stop_job_timeout", App.Config.HpStopJobTimeout);
                        buffer.Add("expert_hp_update_all_permissions_background", App.Config.HpUpdateAllPermissionsBackground);                     
                        buffer.Add("expert_ignore_case_at_user_sync_for_name_and_upn", App.Config.IgnoreCaseAtUserSyncForNameAndUpn);
                        buffer.Add("expert_ignore_esf_version_on_login", App.Config.IgnoreEsfAppVersionOnLogin);
                        buffer.Add("expert_ignore_eb_cloud_version_on_login", App.Config.IgnoreEbCloudAppVersionOnLogin);
                        buffer.Add("expert_ipp_installer_add_debug_string", App.Config.IppInstallerAddDebugString);
                        buffer.Add("expert_keep_report_files", App.Config.KeepReportFiles);
                        buffer.Add("expert_ldap_detect_user_or_job_time", App.Config.LdapDetectUserOrJobTime);
                        buffer.Add("expert_ldap_directory_name", App.Config.LdapName);
                        buffer.Add("expert_ldap_directory_base", App.Config.LdapBaseDN);
                        buffer.Add("expert_ldap_directory_admin", App.Config.LdapAdminName);
                        buffer.Add("expert_log_dir_max_size", App.Config.LogDirMaxSize);
                        buffer.Add("expert_log_events_for_ips", App.Config.LogEventsForIps);
                        buffer.Add("expert_log_max_chars_for_browser_log_box", App.Config.LogMaxCharsForBrowserLogBox);
                        buffer.Add("expert_login_init_with_balance_as_thread", App.Config.LoginInitProcessWithBalanceAsThread);
                        buffer.Add("expert_login_init_without_balance_as_thread", App.Config.LoginInitProcessWithoutBalanceAsThread);
                        buffer.Add("expert_log_trap", App.Config.LogTrap);
                        buffer.Add("expert_look_and_feel", App.Config.LookAndFeel);
                        
                        buffer.Add("expert_mail_print_block_wait", App.Config.MailPrintBlockWait);
                        buffer.Add("expert_mail_print_delete_mail", App.Config.MailPrintDeleteMail);
                        buffer.Add("expert_mail_print_exchange_timeout", App.Config.MailPrintExchangeTimeout);
                        buffer.Add("expert_mail_print_exchange_online_timeout", App.Config.MailPrintExchangeOnlineTimeout);
                        buffer.Add("expert_mail_print_extra_logging", App.Config.MailPrintExtraLogging);

                      
                        buffer.Add("expert_mail_print_imap_timeout", App.Config.MailPrintImapTimeout);
                        buffer.Add("expert_mail_print_max_slots", App.Config.MailPrintMaxSlots);
                    
                        buffer.Add("expert_mail_print_multi_thread", App.Config.MailPrintMultiThread);
                        buffer.Add("expert_mail_print_pop3_timeout", App.Config.MailPrintPop3Timeout);
                        buffer.Add("expert_mail_print_use_threads_for_main_loop", App.Config.MailPrintUseThreadsForMainLoop);
                        buffer.Add("expert_mail_print_wait", App.Config.MailPrintWait);
                        // Processor affinity and the MongoDB values below are copied as stored;
                        // none of them are applied by this method.
                        buffer.Add("expert_max_processor_affinity", App.Config.MaxProcessorAffinity); // Maximum Processor Affinity
                        buffer.Add("expert_mongo_db_cache_mega_bytes", App.Config.MongoDbCacheMegaBytes);
                        buffer.Add("expert_mongo_db_custom_start_parameters", App.Config.MongoDbCustomStartParameters);
                        
                        buffer.Add("expert_mongo_db_log_max_size", App.Config.MongoDbLogMaxSize);
                        buffer.Add("expert_log_delete_after_days", App.Config.LogDeleteAfterDays);
                        buffer.Add("expert_mongo_db_port", App.Config.MongoDbPort);
                        buffer.Add("expert_mongo_db_set_internal_query_exec_max_blocking_sort_bytes", App.Config.MongoDbSetInternalQueryExecMaxBlockingSortBytes);
                        buffer.Add("expert_open_platform_entry_point", App.Config.OpenPlatformEntryPoint);
                        buffer.Add("expert_open_platform_port", App.Config.OpenPlatformPort);
                        buffer.Add("expert_popup_extra_logging", App.Config.PopupExtraLogging);
                        buffer.Add("expert_print_preview_max_job_size", App.Config.PrintPreviewMaxJobSize); // Print Preview Maximum Job Size
                        buffer.Add("expert_printed_jobs_timeout", App.Config.PrintedJobsTimeout); // Printed Job Timeout
                        buffer.Add("expert_process_workflows_number_at_once", App.Config.ProcessWorkflowsNumberAtOnce);
                        buffer.Add("expert_quota_reduce_if_duplex_devide_page_number_by_two", App.Config.QuotaReduceIfDuplexDevidePageNumberByTwo);
                        buffer.Add("expert_rbac_ssl", App.Config.RbacSsl); // Rbac SSL
                        buffer.Add("expert_record_create_additional_index", App.Config.RecordCreateAdditionalIndex);
                        buffer.Add("expert_rename_records_at_user_sync", App.Config.RenameRecordsAtUserSync);
                        buffer.Add("expert_report_extra_logging", App.Config.ReportExtraLogging);
                        buffer.Add("expert_report_filter_use_old", App.Config.ReportFilterUseOld);
                        buffer.Add("expert_search_eb_blacklist", App.Config.SearchEbBlacklist);
                        buffer.Add("expert_search_esf_blacklist", App.Config.SearchEsfBlacklist);
                        buffer.Add("expert_self_enrollment_add_email_as_alias", App.Config.SelfEnrollmentAddEmailAsAlias);
                     
                        buffer.Add("expert_self_enrollment_prefer_email_than_upn_for_name", App.Config.SelfEnrollmentPreferEmailThanUpnForName);
                        buffer.Add("expert_send_error_message_in_cloud_manager", App.Config.SendErrorMessageInCloudManager);
                        buffer.Add("expert_server_starts", App.Config.ServerStarts); // Server Starts
                        buffer.Add("expert_server_start_time", App.Config.ServerStartTime);
                       
                        buffer.Add("expert_set_balance_to_zero_at_mfp_logout", App.Config.SetBalanceToZeroAtMfpLogout);
                        buffer.Add("expert_single_print_reset_first_job_sleep", App.Config.SinglePrintResetFirstJobSleep); // Single Print Reset First Job Sleep
                        buffer.Add("expert_single_print_timeout", App.Config.SinglePrintTimeout); // Single Print Timeout
                        buffer.Add("expert_single_print_timeout2", App.Config.SinglePrintTimeout2); // Single Print Timeout (For Resent Jobs)
                        buffer.Add("expert_single_print_timeout_extra_logging", App.Config.SinglePrintTimeoutExtraLogging);
                        buffer.Add("expert_smart_one_check_interval", App.Config.SmartOneCheckInterval);
                        buffer.Add("expert_smart_one_keep_alive_interval", App.Config.SmartOneKeepAliveInterval);
                        buffer.Add("expert_smart_one_log_count", App.Config.SmartOneLogCount);
                        buffer.Add("expert_smart_one_show_log_management", App.Config.SmartOneShowLogManagement);
                        buffer.Add("expert_snmp_community", App.Config.SnmpCommunity); // Community
                        buffer.Add("expert_snmp_log_count", App.Config.SnmpLogCount);
                        buffer.Add("expert_snmp_wait_for_counters_change_after_job_start_timeout", App.Config.SnmpWaitForCountersChangeAfterJobStartTimeout);
                        buffer.Add("expert_snmp_wait_for_device_is_ready_after_job_start_timeout", App.Config.SnmpWaitForDeviceIsReadyAfterJobStartTimeout);
                        buffer.Add("expert_snmp_wait_for_device_is_ready_before_job_start_timeout", App.Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout);
                        buffer.Add("expert_start_mongo_db", App.Config.StartMongoDB);
                        buffer.Add("expert_transferred_job_size_cache_hours", App.Config.TransferredJobSizeCacheHours);
                        buffer.Add("expert_trap_accounting_for_ebx", App.Config.TrapAccountingForEbx);
                        buffer.Add("expert_trap_filter", App.Config.TrapFilter);
                        
                        // The same two settings are sent again further down under
                        // "expert_record_table_updated_with_new_fields" and
                        // "expert_record_table_updated_with_pin_field", so either key reads the
                        // same value.
                        buffer.Add("expert_updated_record_table_with_new_fields", App.Config.UpdatedRecordTableWithNewFields); // Records Updated with new fields
                        buffer.Add("expert_updated_record_table_with_pin_field", App.Config.UpdatedRecordTableWithPinField);
                        buffer.Add("expert_use_https_for_subscribes", App.Config.UseHttpsForSubscribes);
                        buffer.Add("expert_use_report_generator_msvc", App.Config.UseReportGeneratorMsvc);
                        buffer.Add("expert_use_security_groups", App.Config.UseSecurityGroups);
                        buffer.Add("expert_record_table_updated_with_new_fields", App.Config.UpdatedRecordTableWithNewFields);
                        buffer.Add("expert_record_table_updated_with_pin_field", App.Config.UpdatedRecordTableWithPinField);
                        
                        buffer.Add("expert_warn_incorrect_event_domain", App.Config.WarnIncorrectEventDomain);
                        buffer.Add("expert_webpage_additional_header", App.Config.WebpageAdditionHeader); // Webpage Additional Header                      
                        buffer.Add("expert_webserver_access_control_allow_origin", App.Config.WebServerAccessControlAllowOrigin);
                        buffer.Add("expert_webserver_access_control_private_network", App.Config.WebServerAccessControlPrivateNetwork);
                        buffer.Add("expert_webserver_cert_external", App.Config.WebServerCertExternal); // Cert External
                        buffer.Add("expert_webbserver_cert_pfx_file", App.Config.WebServerCertPfxFile); // Certificate File Path
                        // The certificate password itself is not sent. The key holds "***" when a
                        // password is set and an empty string when it is not, so the page can only
                        // tell whether one exists.
                        buffer.Add("expert_webbserver_cert_pfx_password", string.IsNullOrEmpty(App.Config.WebServerCertPfxPassword) ? "" : "***"); // Certificate File Password
                        buffer.Add("expert_webserver_extra_logging", App.Config.WebServerExtraLogging);
                        buffer.Add("expert_webserver_response_with_error_5xx", App.Config.WebServerResponseWithError5xx);
                        buffer.Add("expert_wix_installer_keep_work_directory", App.Config.WixInstallerKeepWorkDirectory); // Keep Work Directories
                        buffer.Add("expert_aspose_module_extra_logging", App.Config.AsposeModuleExtraLogging);
                        break;
                    #endregion


                    #region formats
                    // Date, time, currency, VAT and CSV delimiter formats, each paired with a
                    // preview computed from the current settings.
                    case "formats":
                        // One timestamp is taken and reused so that the ISO, date and time
                        // examples all show the same instant.
                        var datetime = DateTime.Now;
                        buffer.Add("isodate_example", DateTimeTools.ConvertToIsoDateTimeString(datetime));

                        // In the code, "\\\\" stands for two backslashes and "\\" for one, so
                        // doubled backslashes in the stored pattern are collapsed before display.
                        // A stored dd\\.MM becomes dd\.MM. The time pattern below is treated the
                        // same way.
                        buffer.Add("date_pattern", App.Config.DatePattern.Replace("\\\\", "\\"));
                        buffer.Add("date_value", DateTimeTools.ToDateString(datetime));

                        // The time example is produced by DateTimeTools from the same instant as
                        // the date example.
                        buffer.Add("time_pattern", App.Config.TimePattern.Replace("\\\\", "\\"));
                        buffer.Add("time_value", DateTimeTools.ToTimeString(datetime));

                        var currency = new JObject();
                        // The preview formats the fixed CurrencyExampleValue with the current
                        // format usage, so the page can show what the chosen format looks like
                        // without a real amount.
                        currency.Add("preview", new CurrencyBuilder().CreatePreview(CurrencyExampleValue, App.Config.CurrencyFormatUsage));
                        currency.Add("format_use", App.Config.CurrencyFormatUsage);
                        currency.Add("symbol", App.Config.CurrencySymbol);
                        currency.Add("positive_pattern", App.Config.CurrencyPositivePattern);
                        currency.Add("negative_pattern", App.Config.CurrencyNegativePattern);
                        currency.Add("decimal_symbol", App.Config.CurrencyDecimalSymbol);
                        currency.Add("digits_after_decimal", App.Config.CurrencyDigitsAfterDecimal);

                        buffer.Add("currency", currency);
                        // The VAT value is formatted through CurrencyBuilder.Create with the
                        // current format usage and false as its third argument, rather than
                        // through the preview call used above.
                        buffer.Add("vat", new CurrencyBuilder().Create(App.Config.VATValue, App.Config.CurrencyFormatUsage, false));
                        buffer.Add("delimiter_symbol", App.Config.CsvReportDelimiterSymbol);
                        break;
                    #endregion


                    #region license
                    // Cloud mode and local installations produce different key sets. Cloud sends
                    // product text, package version, license and error text, and device counts
                    // from the startup information. A local installation sends edition, license
                    // mode, times, key, counts and device lists.
                    case "license":
                        string prod = "";
                        if (App.Config.CloudMode)
                        {
                            // This product text is fetched without passing App.Config.Language,
                            // unlike most Text.GetText calls in this tab.
                            buffer.Add("product", ApplicationInfo.Product.DisplayName + " " + Text.GetText("setting.license.product.cloud"));

                            buffer.Add("lic_cloud_version", App.Application.PackageVersion.ToString());

                            string daten = string.Empty;
                            // Starts from the host's own startup information. A small-business
                            // host serving a uid other than the literal below switches to that
                            // uid's entry instead.
                            StartupInfoData SBDatas = CloudManager.StartupInfo;

                            if (CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system")
                            {
                                SBDatas = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(d => d.Uid == SmallBusiness.StaticUid);

                                if (SBDatas == null)
                                {
                                    // A uid without an entry aborts the tab. The exception is
                                    // caught below, logged, and its message is returned as the
                                    // error.
                                    throw new Exception("No startupInfo for SmallBusiness uid '" + SmallBusiness.StaticUid + "'");
                                }
                            }
                            // License text and error are joined with " - " when both are present.
                            // LicenseText "A" with Error "B" gives "A - B"; only Error "B" gives
                            // "B"; neither gives an empty string.
                            if (!String.IsNullOrEmpty(SBDatas.LicenseText))
                            {
                                daten = String.IsNullOrEmpty(daten) ? SBDatas.LicenseText : daten + " - " + SBDatas.LicenseText;
                            }
                            if (!String.IsNullOrEmpty(SBDatas.Error))
                            {
                                daten = String.IsNullOrEmpty(daten) ? SBDatas.Error : daten + " - " + SBDatas.Error;
                            }
                            // The indexer sets the value instead of throwing as Add would. On this
                            // fresh buffer the existing value is null, and null?.ToString() plus
                            // daten leaves exactly daten.
                            buffer["lic_cloud_text"] = buffer["lic_cloud_text"]?.ToString() + daten;

                            // A non-negative maximum counts as a real limit, including 0. A
                            // negative maximum sends -1 for both counts and no
                            // "lic_cloud_subscription_mfps" key at all.
                            if (SBDatas.MaxNumberOfAvailableDevices >= 0)
                            {
                                buffer.Add("lic_cloud_max_mfps", SBDatas.MaxNumberOfAvailableDevices);
                                buffer.Add("lic_cloud_available_mfps", DeviceFactory.LicensesAvailable);
                                buffer.Add("lic_cloud_subscription_mfps", -1);
                            }
                            else
                            {
                                buffer.Add("lic_cloud_max_mfps", -1);
                                buffer.Add("lic_cloud_available_mfps", -1);
                            }
                        }
                        else
                        {
                            // Only for this one product name is an edition word ("pro" or
                            // "essential") appended, through a localized text key built from that
                            // word. Other products show the display name alone.
                            if (ApplicationInfo.Product.Name == "bririTo")
                            {
                                prod = (App.Installation.ProVersion) ? "pro" : "essential";
                                buffer.Add("product", ApplicationInfo.Product.DisplayName + " " + Text.GetText("setting.license.product." + prod, App.Config.Language));
                            }
                            else
                            {
                                buffer.Add("product", ApplicationInfo.Product.DisplayName);
                            }
                            // The trial link appears only for a non-pro installation in trial mode
                            // whose product is not the excluded name. In every other case the key
                            // is present but empty.
                            if (!App.Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS" && App.Installation.LicenseMode == App.Installation.Mode.Trial)
                            {
                                // The value is ready-made HTML: a span with the classes "link" and
                                // "doTrialPro" around the localized label in square brackets. The
                                // verbatim string doubles its quote marks.
                                buffer.Add("trialpro", String.Format(@"<span class=""link doTrialPro"">[{0}]</span>", Text.GetText("setting.license.trial.pro")));
                            }
                            else
                            {
                                buffer.Add("trialpro", "");
                            }

                            // Runtime and installation time are formatted with ToDateString, the
                            // same date formatting the formats tab previews.
                            buffer.Add("lic_version", App.Application.PackageVersion.ToString());
                            buffer.Add("lic_runtime", App.Installation.CurrentRuntime.ToDateString());
                            buffer.Add("lic_installtime", App.Installation.InstallationTime.ToDateString());
                            // True only in licensed mode; demo and trial both give false.
                            buffer.Add("lic_licensed", App.Installation.LicenseMode == App.Installation.Mode.Licensed);

                            // The mode text is one of three: demo, trial with the remaining trial
                            // days formatted into it, or licensed. Only the licensed branch adds
                            // the name-change, key, count, maintenance and expiry keys, so those
                            // keys are missing in demo and trial mode.
                            if (App.Installation.LicenseMode == App.Installation.Mode.Demo)
                            {
                                buffer.Add("lic_mode", Text.GetText("setting.license.mode.demo", App.Config.Language));
                            }
                            else if (App.Installation.LicenseMode == App.Installation.Mode.Trial)
                            {
                                buffer.Add("lic_mode", string.Format(Text.GetText("setting.license.mode.trial", App.Config.Language), App.Installation.TrialDaysLeft));
                            }
                            else
                            {
                                buffer.Add("lic_mode", Text.GetText("setting.license.mode.licensed", App.Config.Language));

                                // int.MaxValue marks that no change is pending. Zero or negative
                                // values also give an empty string, so only a positive day count
                                // is formatted into the text.
                                if (App.Installation.DaysLeftForChange != int.MaxValue && App.Installation.DaysLeftForChange > 0)
                                {
                                    buffer.Add("lic_name_changed", string.Format(Text.GetText("setting.license.name.changed", App.Config.Language), App.Installation.DaysLeftForChange));
                                }
                                else
                                {
                                    buffer.Add("lic_name_changed", String.Empty);
                                }

                                String regKey = App.Config.RegistrationKey;
                                // A ten-character key is shown grouped 3-4-3. The first Insert
                                // yields an 11-character string, so the second dash at index 8
                                // lands after the fourth character of the middle group. ABCDEFGHIJ
                                // becomes ABC-DEFG-HIJ; keys of any other length are sent
                                // unchanged.
                                if (regKey.Length == 10)
                                {
                                    regKey = regKey.Insert(3, "-").Insert(8, "-");
                                }

                                buffer.Add("lic_regkey", regKey);

                                // One product reports separate IC and MFP license pools. Every
                                // other product reports a single ebx pool whose total is
                                // MfpLicensesCount.
                                if (ApplicationInfo.Product.Name == "talleZo")
                                {
                                    buffer.Add("lic_ic_total", App.Installation.IcLicensesCount);
                                    buffer.Add("lic_ic_assigned", IcLicenseHelper.LicensesAssigned);
                                    buffer.Add("lic_ic_available", IcLicenseHelper.LicensesAvailable);
                                    buffer.Add("lic_mfp_total", App.Installation.MfpLicensesCount);
                                    buffer.Add("lic_mfp_assigned", DeviceFactory.LicensesAssigned);
                                    buffer.Add("lic_mfp_available", DeviceFactory.LicensesAvailable);
                                }
                                else
                                {
                                    buffer.Add("lic_ebx_total", App.Installation.MfpLicensesCount);
                                    buffer.Add("lic_ebx_assigned", DeviceFactory.LicensesAssigned);
                                    buffer.Add("lic_ebx_available", DeviceFactory.LicensesAvailable);
                                }

                                // Queue licenses are shown as the localized "unlimited" text for a
                                // pro installation of one product, as the printer license count
                                // for another product, and as the Queues count otherwise. The
                                // value is always text.
                                string licQueues = (App.Installation.ProVersion && ApplicationInfo.Product.Name == "bririTo") ? Text.GetText("setting.license.licenses.queue.unlimited", App.Config.Language) :
                                    (ApplicationInfo.Product.Name == "talleZo" ? App.Installation.PrinterLicensesCount.ToString() : App.Installation.Queues.ToString());

                                buffer.Add("lic_queue", licQueues);

                                // The maintenance date is shown one month earlier, as month name
                                // and year. The month name follows the current thread culture
                                // because ToString is called without a culture.
                                buffer.Add("lic_maintenance", string.Format(Text.GetText("setting.license.maintenance", App.Config.Language), App.Installation.Maintenance.AddMonths(-1).ToString("MMMM yyyy")));

                                // A LicenseExpires within one second of DateTime.MaxValue counts
                                // as no expiry, and the key then holds the boolean false instead
                                // of text. The page must accept either type. The subtraction
                                // cannot overflow, since any two valid DateTimes differ by a valid
                                // TimeSpan.
                                if (DateTime.MaxValue - App.Installation.LicenseExpires > new TimeSpan(0, 0, 1))
                                {
                                    buffer.Add("lic_expires", string.Format(Text.GetText("setting.license.expires", App.Config.Language), App.Installation.LicenseExpires.ToDateString()));
                                }
                                else
                                {
                                    buffer.Add("lic_expires", false);
                                }
                            }

                            // In demo mode the first matching reason wins: an invalid version,
                            // then a license that has lapsed, then an exhausted trial. A demo with
                            // none of these, and every non-demo mode, get false.
                            if (App.Installation.LicenseMode == App.Installation.Mode.Demo)
                            {
                                if (!App.Installation.HasValidVersion)
                                {
                                    // This message is formatted with the running package version
                                    // and the last running version. Unlike its neighbours, it is
                                    // fetched without the configured language.
                                    buffer.Add("lic_error_demo", string.Format(Text.GetText("setting.license.error.demo.invalid_version"), App.Application.PackageVersion, App.Installation.LastRunningVersion));
                                }
                                else if (App.Installation.HasBeenLicensed)
                                {
                                    buffer.Add("lic_error_demo", Text.GetText("setting.license.error.demo.license_expired", App.Config.Language));
                                }
                                else if (App.Installation.TrialDaysLeft <= 0)
                                {
                                    buffer.Add("lic_error_demo", Text.GetText("setting.license.error.demo.trial_over", App.Config.Language));
                                }
                                else
                                {
                                    buffer.Add("lic_error_demo", false);
                                }
                            }
                            else
                            {
                                buffer.Add("lic_error_demo", false);
                            }

                            // Device license lists. One product lists embedded-login devices as
                            // MFPs and their external controllers as ICs; the others list ebx and
                            // esf devices.
                            if (ApplicationInfo.Product.Name == "talleZo")
                            {
                                var mfps = new JArray();
                                var ics = new JArray();
                                foreach (var m in DeviceFactory.GetAllForTypes(new List<DeviceType>() { DeviceType.Hp }))
                                {
                                    // Devices with embedded panel login are listed directly as
                                    // MFPs. For any other login type, the device appears only
                                    // through its SmartOne controller, and only if that controller
                                    // is found.
                                    if (m.HpOrNull.LoginType == EHpPanelLoginType.Embedded)
                                    {
                                        // The name joins IP address and description with " / ",
                                        // and drops the separator when the description is empty.
                                        mfps.Add(new JObject() { { "oid", m.Oid.ToString() }, { "name", m.IpAddress + (string.IsNullOrEmpty(m.Description) ? "" : " / " + m.Description) }, { "license", m.License } });
                                    }
                                    else
                                    {
                                        // A device whose SmartOne OID does not resolve adds no
                                        // entry to either list.
                                        var smartOne = SmartOneFactory.FindByOID(m.HpOrNull.SmartOneOID);
                                        if (smartOne != null)
                                        {
                                            ics.Add(new JObject()
                                        {
                                            { "oid", smartOne.Oid.ToString() },
                                            { "name", Text.GetText("hp.panel.setting.login.type.smartone") + " " + smartOne.IpAddress + " @ " + m.IpAddress + (string.IsNullOrEmpty(m.Description) ? "" : "/" + m.Description) },
                                            { "license", smartOne.License }
                                        });
                                        }
                                    }
                                }
                                // Only the embedded-login devices collected above go into
                                // "lic_mfps".
                                buffer.Add("lic_mfps", mfps);

                                // A deferred query over the DalvoVia units. Each becomes an oid,
                                // name and license entry, named by serial number plus an optional
                                // " / " description.
                                var dalvoVias = from dalvoVia in DalvoViaFactory.GetAllDalvoVias()
                                               select new JObject()
                                               {
                                                   { "oid", dalvoVia.Oid.ToString() }, { "name", dalvoVia.SerialNumber + (string.IsNullOrEmpty(dalvoVia.Description) ? "" : " / " + dalvoVia.Description) }, { "license", dalvoVia.License }
                                               };
                                ((JContainer)ics).Merge(new JArray(dalvoVias));

                                // The Merge just above, with default settings, appends the array's
                                // items, so the DalvoVia entries follow the SmartOne entries in
                                // "lic_ics".
                                buffer.Add("lic_ics", new JArray(ics));
                            }
                            else
                            {
                                // Each entry is named by the device's UniqueIdentifier, with "/"
                                // and its description appended when one exists.
                                var ebxs = from ebx in DeviceFactory.GetAllForTypes(!App.Config.CloudMode ? new List<DeviceType>() { DeviceType.Ebx, DeviceType.Eb3 } : new List<DeviceType>() { DeviceType.EbCloud })
                                           select new JObject()
                                           {
                                               { "oid", ebx.Oid.ToString() }, { "name", ebx.UniqueIdentifier + (string.IsNullOrEmpty(ebx.Description) ? "" : "/" + ebx.Description) }, { "license", ebx.License }
                                           };
                                // Each license entry carries the device's License value unchanged
                                // next to its oid and name.
                                buffer.Add("lic_ebxs", new JArray(ebxs));

                                var esfs = from esf in DeviceFactory.GetAllForType(DeviceType.Esf)
                                           select new JObject()
                                           {
                                               { "oid", esf.Oid.ToString() }, { "name", esf.UniqueIdentifier + (string.IsNullOrEmpty(esf.Description) ? "" : "/" + esf.Description) }, { "license", esf.License }
                                           };
                                // Esf devices are listed the same way as the ebx entries, under
                                // their own key.
                                buffer.Add("lic_esfs", new JArray(esfs));
                            }
                        }
                        break;
                    #endregion


                    #region privacy
                    // Privacy switches for document and user names, plus the lock-out limits,
                    // copied as stored.
                    case "privacy":
                        buffer.Add("dontrecord_documentnames", App.Config.DontRecordDocumentNames);
                        buffer.Add("encrypt_documentnames", App.Config.EncryptRecordDocumentNames);
                        buffer.Add("dontrecord_usernames", App.Config.DontRecordUserNames);
                        buffer.Add("encrypt_usernames", App.Config.EncrpytRecordUserNames);
                        // The maximum number of wrong authentication attempts and the lock time
                        // are sent as stored; this method does not enforce them.
                        buffer.Add("login_attempts", App.Config.WrongAuthMaxTries);
                        buffer.Add("lock_minutes", App.Config.WrongAuthMaxTime);
                        break;
                    #endregion


                    // An unknown tab name returns the error object at once, without logging and
                    // without reaching the assignment to result.
                    default:
                        return WebTools.CreateErrorJson("unknown tab '" + settingOid + "'");
                }
                // Reached only after a matched case finished without throwing, so the response
                // holds that tab's complete key set.
                result = buffer;
            }
            catch (Exception e)
            {
                // Any failure inside the switch, including factory, DNS and license lookups, is
                // logged to the management logger before its message is returned. The caller still
                // receives a JObject.
                Logger.Management().Error(e);
                result = WebTools.CreateErrorJson(e.Message);
            }
            #endregion
            // The single exit for both the filled buffer and the error object built in the catch.
            return result;
        }

    }
}
