using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace quaravan.WebServer.Management.Ajax
{
  internal sealed partial class AjaxSettingPage
  {
    /// <summary>
    /// The settings SettingGetAll shows, by "tab.key" (nested objects add their key:
    /// "server.mobileservice.port"), with the Config member each one is read from.
    /// SettingDoChange writes through the same member.
    /// </summary>
    private static readonly Dictionary<string, string> settingMembers = new Dictionary<string, string>
    {
            { "autoconfiguration.auto_change_login_user", "CardAutoChangeLoginUser" },
            { "autoconfiguration.enable_guidance_screen", "CardEnebleGuidanceScreen" },
            { "autoconfiguration.enable_pin_auth", "EnablePinAuth" },
            { "autoconfiguration.pin_minimum_length", "PinMinimumLength" },
            { "autoconfiguration.auto_config_bririto_icon_home_screen", "AutoConfigBririToIconOnHomeScreen" },
            { "autoconfiguration.auto_config_function_key_1", "AutoConfigFunctionKey1" },
            { "autoconfiguration.auto_config_function_key_2", "AutoConfigFunctionKey2" },
            { "autoconfiguration.auto_config_default_screen", "AutoConfigDefaultScreen" },
            { "autoconfiguration.auto_config_auto_clear_time", "AutoConfigAutoClearTime" },
            { "autoconfiguration.auto_config_use_mfp_lang", "AutoConfigUseMfpLanguage" },
            { "autoconfiguration.auto_config_log_data_privacy", "AutoConfigLogDataPrivacy" },
            { "autoconfiguration.keep_other_subscribes", "KeepOtherSubscribes" },
            { "autoconfiguration.auto_config_auth_delete_printjob", "AutoConfigAuthDeletePrintjob" },
            { "autoconfiguration.hp_auto_config_install_print", "HpAutoConfigInstallPrint" },
            { "autoconfiguration.hp_auto_config_install_copy", "HpAutoConfigInstallCopy" },
            { "autoconfiguration.hp_auto_config_install_scan", "HpAutoConfigInstallScan" },
            { "autoconfiguration.hp_auto_config_remove_apps", "HpAutoConfigRemoveApps" },
            { "autoconfiguration.hp_auto_config_remove_own_apps", "HpAutoConfigRemoveOwnApps" },
            { "autoconfiguration.hp_auto_config_remove_statistics_agents", "HpAutoConfigRemoveStatisticsAgents" },
            { "autoconfiguration.hp_auto_config_remove_own_statistics_agents", "HpAutoConfigRemoveOwnStatisticsAgents" },
            { "autoconfiguration.hp_auto_config_remove_authentication_agents", "HpAutoConfigRemoveAuthenticationAgents" },
            { "autoconfiguration.hp_auto_config_remove_own_authentication_agents", "HpAutoConfigRemoveOwnAuthenticationAgents" },
            { "autoconfiguration.hp_panel_change_autoconfig", "HpPanelChangeAutoConfig" },
            { "autoconfiguration.hp_panel_ssl", "HpPanelHttps" },
            { "autoconfiguration.hp_panel_port", "HpPanelPort" },
            { "autoconfiguration.hp_oxpd_ssl", "HpOxpSsl" },
            { "autoconfiguration.hp_oxpd_port", "HpOxpPort" },
            { "autoconfiguration.hp_use_ping", "HpUsePing" },
            { "autoconfiguration.hp_ping_timeout", "HpPingTimeout" },
            { "autoconfiguration.hp_service_ssl", "HpServiceHttps" },
            { "autoconfiguration.hp_connection_timeout", "HpConnectionTimeout" },
            { "autoconfiguration.hp_response_timeout", "HpResponseTimeout" },
            { "autoconfiguration.hp_retries", "HpRetries" },
            { "autoconfiguration.hp_retry_interval", "HpRetryInterval" },
            { "autoconfiguration.hp_welcome_screen_timeout", "HpWelcomeScreenTimeout" },
            { "autoconfiguration.hp_session_lifetime_seconds", "HpSessionLifetimeSeconds" },
            { "application.fullscreen_mode", "FullscreenMode" },
            { "application.exec_user", "AdminName" },
            { "application.language", "Language" },
            { "application.timezone", "CloudTimeZone" },
            { "application.add_monitor", "AddMonitorOnRequest" },
            { "application.domain_user_autocreate", "DomainUserAutoCreate" },
            { "application.check_user_at_login", "CheckUserInDomainAtEveryLogin" },
            { "application.domain_user_sync_department", "DomainUserSyncDept" },
            { "application.azure_ad_ignore_mfa", "AzureAdIgnoreMfa" },
            { "application.allow_unknown_user_prints", "AllowUnkownUserPrints" },
            { "application.encryption", "UseSSL" },
            { "application.use_email_notification", "UseEmailNotification" },
            { "application.use_popup_notification", "UsePopupNotification" },
            { "application.user_pjl", "EbxUseUserNameFromPjlHeaderFirst" },
            { "application.websession_timeout", "WebsessionTimeout" },
            { "application.loglevel", "LogLevel" },
            { "application.logfilter", "LogFilter" },
            { "application.db_logging", "MongoDbLogging" },
            { "application.db_cache", "MongoDbCache" },
            { "application.dontcreate_previews", "EnablePrintPreview" },
            { "application.prevent_users_to_enable_quick_print", "PreventUsersToEnableQuickPrint" },
            { "application.accounting_priority", "AccountingPriority" },
            { "application.card_assign_overwrite", "CardAssignOverwritesOldCardIds" },
            { "application.card_assign_updated_ad", "CardAssignUpdateAd" },
            { "application.pin_overwrite", "PinUpdateOverwritesOldPin" },
            { "application.pin_updated_ad", "PinUpdateAd" },
            { "application.show_printed_jobs_in_vqueue", "ShowPrintedJobsInVQueue" },
            { "application.custom_home_dir", "CustomHomeDir" },
            { "application.ebn_display_mode_default", "EbnDisplayModeDefault" },
            { "application.keep_other_subscribes", "KeepOtherSubscribes" },
            { "application.account_printope", "AccountPrintOpe" },
            { "application.reduce_total_quota_scan_fax", "ReduceTotalQuotaScanFax" },
            { "application.output_manager_use_ping", "OutputManagerUsePing" },
            { "application.output_manager_ping_timeout", "OutputManagerPingTimeout" },
            { "application.allow_pin_login", "MobileAllowPinLogin" },
            { "application.report_use_name_for_report_device", "ReportUseNameForReportDevice" },
            { "application.report_use_name_for_report_queue", "ReportUseNameForReportQueue" },
            { "application.accounting_user_system", "AccountingUserSystem" },
            { "application.accounting_user_fax_received", "AccountingUserFaxReceived" },
            { "application.radius_usage", "RadiusUsage" },
            { "server.server_ip", "IpAddress" },
            { "server.external_server_ip", "IpAddressExternal" },
            { "server.http_port", "HttpPort" },
            { "server.data_port", "DataManagerPort" },
            { "server.mobileservice.port", "MobileServicePort" },
            { "server.mobileservice.on", "StartMobileServer" },
            { "server.cardserver.port", "CardServerPort" },
            { "server.cardserver.on", "StartCardServer" },
            { "server.lexmarkserver.port", "LexmarkServicePort" },
            { "server.lexmarkserver.on", "StartLexmarkService" },
            { "server.popupserver.port", "PopUpPort" },
            { "server.popupserver.on", "StartPopupServer" },
            { "server.ewb2server.port", "Ewb2Port" },
            { "server.ewb2server.on", "StartEwb2Server" },
            { "server.clientserver.port", "ClientPort" },
            { "server.clientserver.on", "StartClientServer" },
            { "server.snmptrap.port", "SnmpTrapPort" },
            { "server.snmptrap.on", "StartTrapReceiver" },
            { "server.database.backup_path", "BackupPath" },
            { "server.ldap.name", "LdapName" },
            { "server.ldap.base", "LdapBaseDN" },
            { "server.ldap.admin", "LdapAdminName" },
            { "server.ldap.port_no_ssl", "LdapPortNoSsl" },
            { "server.ldap.port_no_ssl_on", "StartLdapNoSslServer" },
            { "server.ldap.port", "LdapPortSsl" },
            { "server.ldap.port_on", "StartLdapServer" },
            { "server.support_account", "SupportAllowCreateAccount" },
            { "server.records_delete_after_months", "RecordsDeleteAfterMonths" },
            { "radius.radius.usage", "RadiusUsage" },
            { "radius.radius.server_ip_1", "RadiusHostname" },
            { "radius.radius.server_ip_2", "RadiusHostname2" },
            { "radius.radius.auth_port", "RadiusAuthPort" },
            { "radius.radius.shared_secret", "RadiusSharedSecret" },
            { "radius.radius.nas_identifier", "RadiusNasIdentifier" },
            { "radius.radius.domain_aliases", "RadiusDomainAliases" },
            { "radius.radius.domain_aliases_usage", "RadiusDomainAliasUsage" },
            { "client.client_analyse_post_script", "ClientAnalysePostScript" },
            { "client.client_analyse_post_script_bytes_read", "ClientAnalysePostScriptBytesRead" },
            { "client.client_analyze_pdf_after_convert", "ClientAnalyzePdfAfterConvert" },
            { "client.client_debug_ipp_print", "ClientDebugIppPrint" },
            { "client.client_debug_parse", "ClientDebugParse" },
            { "client.client_debug_print_job_analysis", "ClientDebugPrintJobAnalysis" },
            { "client.client_debug_raw_print", "ClientDebugRawPrint" },
            { "client.client_http_timeout", "ClientHttpTimeout" },
            { "client.client_ipps_printing_timeout", "ClientIppsPrintingTimeout" },
            { "client.client_ipps_test_timeout", "ClientIppsTestTimeout" },
            { "client.client_ipps_url_template", "ClientIppsUrlTemplate" },
            { "client.client_ipp_url_template", "ClientIppUrlTemplate" },
            { "client.client_local_printer_port_start", "ClientLocalPrinterPortStart" },
            { "client.client_only_allow_pcl_and_ps", "ClientOnlyAllowPclAndPS" },
            { "client.client_parse_buffer_size", "ClientParseBufferSize" },
            { "client.client_parse_time_limit", "ClientParseTimeLimit" },
            { "client.client_pcl_xl_deep_analysis", "ClientPclXlDeepAnalysis" },
            { "client.client_pcl_xl_fast_analysis", "ClientPclXlFastAnalysis" },
            { "client.client_printing_type", "ClientPrintingType" },
            { "client.client_printing_use_hostname", "ClientPrintingUseHostname" },
            { "client.client_project_code_from_pjl", "ClientProjectCodeFromPjl" },
            { "client.client_raw_print_buffer_size", "ClientRawPrintBufferSize" },
            { "client.client_raw_print_close_timeout", "ClientRawPrintCloseTimeout" },
            { "client.client_raw_print_send_buffer_size", "ClientRawPrintSendBufferSize" },
            { "client.client_raw_print_socket_shut_down", "ClientRawPrintSocketShutDown" },
            { "client.client_raw_test_timeout", "ClientRawTestTimeout" },
            { "client.client_start_check_interval", "ClientStartCheckInterval" },
            { "client.client_xps_fast_analysis", "ClientXpsFastAnalysis" },
            { "client.client_write_all_print_jobs_to_hdd", "ClientWriteAllPrintJobsToHDD" },
            { "client.client_write_all_print_jobs_to_hdd_2", "ClientWriteAllPrintJobsToHDD2" },
            { "client.client_write_all_print_jobs_to_hdd_directory", "ClientWriteAllPrintJobsToHddDirectory" },
            { "client.client_xps_convert_to_pdf", "ClientXpsConvertToPdf" },
            { "chrome.chrome_enabled", "ChromeEnabled" },
            { "chrome.chrome_extension_id", "ChromeExtensionId" },
            { "chrome.chrome_extension_link", "ChromeInstallLink" },
            { "chrome.chrome_default_color_mode", "ChromeDefaultColorMode" },
            { "chrome.chrome_default_duplex_mode", "ChromeDefaultDuplexMode" },
            { "chrome.chrome_default_paper_format", "ChromeDefaultPaperFormat" },
            { "chrome.chrome_user_auto_creation.enabled", "ChromeUserAutoCreationEnabled" },
            { "chrome.chrome_user_auto_creation.activated", "ChromeUserAutoCreationActivated" },
            { "chrome.chrome_user_auto_creation.pin_length", "ChromeUserAutoCreationPinLength" },
            { "chrome.chrome_user_auto_creation.send_pin", "ChromeUserAutoCreationSendPin" },
            { "chrome.chrome_user_auto_creation.accounting_type", "ChromeUserAutoCreationAccountingType" },
            { "chrome.chrome_user_auto_creation.quota_total", "ChromeUserAutoCreationAccountingTypeQuotaTotal" },
            { "chrome.chrome_user_auto_creation.quota_color", "ChromeUserAutoCreationAccountingTypeQuotaColor" },
            { "chrome.chrome_user_auto_creation.quota_print", "ChromeUserAutoCreationAccountingTypeQuotaPrint" },
            { "chrome.chrome_user_auto_creation.quota_copy", "ChromeUserAutoCreationAccountingTypeQuotaCopy" },
            { "chrome.chrome_user_auto_creation.quota_scan", "ChromeUserAutoCreationAccountingTypeQuotaScan" },
            { "chrome.chrome_user_auto_creation.quota_fax", "ChromeUserAutoCreationAccountingTypeQuotaFax" },
            { "chrome.chrome_user_auto_creation.quota.total", "ChromeUserAutoCreationAccountingTypeQuotaTotal" },
            { "chrome.chrome_user_auto_creation.quota.color", "ChromeUserAutoCreationAccountingTypeQuotaColor" },
            { "chrome.chrome_user_auto_creation.quota.print", "ChromeUserAutoCreationAccountingTypeQuotaPrint" },
            { "chrome.chrome_user_auto_creation.quota.copy", "ChromeUserAutoCreationAccountingTypeQuotaCopy" },
            { "chrome.chrome_user_auto_creation.quota.scan", "ChromeUserAutoCreationAccountingTypeQuotaScan" },
            { "chrome.chrome_user_auto_creation.quota.fax", "ChromeUserAutoCreationAccountingTypeQuotaFax" },
            { "chrome.chrome_user_auto_creation.popup_type", "ChromeUserAutoCreationPopupType" },
            { "chrome.chrome_user_auto_creation.joblist_sort", "ChromeUserAutoCreationJoblistSort" },
            { "chrome.chrome_user_auto_creation.force_duplex", "ChromeUserAutoCreationForceDuplex" },
            { "chrome.chrome_user_auto_creation.force_mono", "ChromeUserAutoCreationForceMono" },
            { "chrome.chrome_user_auto_creation.force_erasable_blue", "ChromeUserAutoCreationForceErasableBlue" },
            { "chrome.chrome_user_auto_creation.do_not_print_if_low_paper", "ChromeUserAutoCreationDoNotPrintIfLowPaper" },
            { "chrome.chrome_user_auto_creation.directly_to_joblist", "ChromeUserAutoCreationDirectlyToJoblist" },
            { "chrome.chrome_user_auto_creation.quick_print", "ChromeUserAutoCreationQuickPrint" },
            { "chrome.chrome_user_auto_creation.workflow_delete_on_logout", "ChromeUserAutoCreationWorkflowDeleteOnLogout" },
            { "chrome.chrome_user_auto_creation.workflow_cancel_running", "ChromeUserAutoCreationWorkflowCancelRunning" },
            { "chrome.chrome_user_auto_creation.workflow_delete_on_error", "ChromeUserAutoCreationWorkflowDeleteOnError" },
            { "chrome.chrome_user_auto_creation.workflow_error_timeout", "ChromeUserAutoCreationWorkflowErrorTimeout" },
            { "chrome.chrome_user_auto_creation.auto_delete_days", "ChromeUserAutoCreationAutoDeleteDays" },
            { "chrome.chrome_user_auto_creation.auto_delete_hours", "ChromeUserAutoCreationAutoDeleteHours" },
            { "chrome.chrome_user_auto_creation.auto_delete_with_jobs", "ChromeUserAutoCreationAutoDeleteWithJobs" },
            { "chrome.chrome_user_auto_creation.add_alias", "ChromeUserAutoCreationAddAlias" },
            { "chrome.chrome_user_auto_creation.add_alias_gcpw", "ChromeUserAutoCreationAddAliasGcpw" },
            { "chrome.chrome_multi_users_pin_length", "ChromeMultiUsersPinLength" },
            { "chrome.chrome_multi_users_account_as_template", "ChromeMultiUsersAccountAsTemplate" },
            { "chrome.chrome_multi_users_auto_delete_days", "ChromeMultiUsersAutoDeleteDays" },
            { "chrome.chrome_multi_users_auto_delete_hours", "ChromeMultiUsersAutoDeleteHours" },
            { "chrome.chrome_multi_users_auto_delete_with_jobs", "ChromeMultiUsersAutoDeleteWithJobs" },
            { "email.smtp.host", "SmtpHost" },
            { "email.smtp.port", "SmtpPort" },
            { "email.smtp.auth", "SmtpAuth" },
            { "email.smtp.ssl", "SmtpSsl" },
            { "email.email.from", "EmailFrom" },
            { "email.email.admin", "EmailAdmin" },
            { "email.email.subject", "EmailSubject" },
            { "email.email.footer", "EmailFooter" },
            { "email.email.domain", "EmailDomain" },
            { "popup.popup_activated_user_portal", "PopupActivatedUserPortal" },
            { "popup.popup_exe_parameters", "PopupExeParameters" },
            { "popup.unknown_user_popup_type", "UnknownUserPopupType" },
            { "popup.popup_find_by_username_new", "PopupFindPrintJobsByUsernameNew" },
            { "popup.popup_find_by_username_client_or_ip_address", "PopupFindPrintJobsByClientOrIpAddress" },
            { "popup.popup_create_unknown_users", "PopupCreateUnknownUsers" },
            { "popup.popup_assign_unknown_jobs", "PopupAssignUnknownJobs" },
            { "cloud.cloud_asposemodule_address", "CloudAsposeModuleAddress" },
            { "cloud.cloud_ippprintpreview_address", "CloudIppPrintPreviewAddress" },
            { "cloud.cloud_reportgenerator_address", "CloudReportGeneratorAddress" },
            { "cloud.ldap_password", "LdapAdminPass" },
            { "ippinstaller.default_printer_driver", "UserportalIppInstallerDefaultPrinterDriver" },
            { "userportal.userportal.port", "HttpPortUserPortal" },
            { "userportal.userportal.on", "StartHttpPortUserPortal" },
            { "userportal.userportal.session_timeout", "UserportalSessionTimeout" },
            { "userportal.userportal.pin_selfassignment", "UserportalPinSelfAssignment" },
            { "userportal.userportal.pin_length", "UserportalPinLength" },
            { "userportal.userportal.change_password_allowed", "UserportalAllowChangePassword" },
            { "userportal.userportal.upload_allowed", "UserportalAllowUpload" },
            { "userportal.userportal.personalized_ipp", "UserportalShowPersonalizedIppUrls" },
            { "userportal.userportal.show_personalized_ipp_details", "UserportalShowPersonalizedIppDetails" },
            { "userportal.userportal.ipp_installer_show_exe", "UserportalIppInstallerShowExe" },
            { "userportal.userportal.ipp_installer_show_zip", "UserportalIppInstallerShowZip" },
            { "userportal.userportal.ipp_installer_show_msi", "UserportalIppInstallerShowMsi" },
            { "userportal.userportal.ipp_installer_silent", "UserportalIppInstallerSilent" },
            { "userportal.userportal.ipp_installer_default_printer_driver", "UserportalIppInstallerDefaultPrinterDriver" },
            { "userportal.userportal.ipp_installer_include_import_file", "UserportalIppInstallerIncludeImportFile" },
            { "userportal.userportal.ipp_installer_include_certificate", "UserportalIppInstallerIncludeCertificate" },
            { "userportal.userportal.ipp_installer_include_personalized_token", "UserportalIppInstallerIncludePersonalizedToken" },
            { "userportal.userportal.ipp_url_type", "UserportalIppUrlType" },
            { "userportal.userportal.self_enrollment", "UserportalSelfEnrollment" },
            { "userportal.userportal.selfregistration", "UserportalSelfRegistration" },
            { "userportal.userportal.email_selfassignment", "UserportalEmailSelfAssignment" },
            { "userportal.userportal.alias_selfassignment", "UserportalAliasSelfAssignment" },
            { "userportal.userportal.accounting_type", "UserportalAccountingType" },
            { "userportal.userportal.allow_password_reset_by_user", "UserportalAllowPasswordResetByUser" },
            { "userportal.userportal.password_reset_token_validity_time", "UserportalPasswordResetTokenValidityTime" },
            { "userportal.userportal.show_permissions", "UserportalShowPermissionMenu" },
            { "userportal.userportal.braintree_enabled", "BraintreeEnabled" },
            { "userportal.userportal.braintree_sandbox", "BraintreeSandbox" },
            { "userportal.userportal.braintree_merchant_id", "BraintreeMerchantId" },
            { "userportal.userportal.braintree_public_key", "BraintreePublicKey" },
            { "userportal.userportal.braintree_private_key", "BraintreePrivateKey" },
            { "userportal.userportal.braintree_deposit_values", "BraintreeDepositValues" },
            { "userportal.userportal.paypal_enabled", "PayPalEnabled" },
            { "userportal.userportal.paypal_sandbox", "PayPalSandbox" },
            { "userportal.userportal.paypal_client_id", "PayPalClientId" },
            { "userportal.userportal.paypal_client_secret", "PayPalClientSecret" },
            { "userportal.userportal.paypal_deposit_values", "PayPalDepositValues" },
            { "userportal.userportal.paypal_currency", "PayPalCurrency" },
            { "userportal.userportal.temporary_instant_print_enabled", "UserportalAllowInstantPrint" },
            { "userportal.userportal.temporary_instant_print_notify", "UserportalInstantPrintNotify" },
            { "userportal.userportal.temporary_instant_print_delete_failed_jobs", "UserportalInstantPrintDeleteFailedJobs" },
            { "userportal.userportal.temporary_instant_print_show_ip", "UserportalInstantPrintShowIp" },
            { "userportal.userportal.print_job_list_enabled", "UserportalEnablePrintJobList" },
            { "userportal.userportal.printing_jobs_allowed", "UserportalAllowPrintingJobs" },
            { "userportal.userportal.print_job_list_keep", "UserportalShowKeepAfterPrintingJobs" },
            { "userportal.userportal.print_job_list_allow_reassign_jobs", "UserportalAllowReassignJobs" },
            { "userportal.fullscreen_mode_userportal", "FullscreenModeUserportal" },
            { "expert.expert_admin_name", "AdminName" },
            { "expert.expert_auto_config_extra_logging", "AutoConfigExtraLogging" },
            { "expert.expert_azure_ad_extra_logging", "AzureAdExtraLogging" },
            { "expert.expert_azure_ad_graph_api_max_results", "AzureAdGraphApiMaxResults" },
            { "expert.expert_backup_max_dir_size", "BackupMaxDirSize" },
            { "expert.expert_records_backup_max_dir_size", "RecordsBackupMaxDirSize" },
            { "expert.expert_allow_negative_balance", "AllowNegativeBalance" },
            { "expert.expert_allow_redirect_to_direct_or_ebx", "AllowRedirectToDirectOrEbx" },
            { "expert.expert_balance_overhead", "BalanceOverhead" },
            { "expert.expert_card_server_timeout", "CardServerTimeout" },
            { "expert.expert_chrome_extension_id", "ChromeExtensionId" },
            { "expert.expert_chrome_get_pages_count_on_client", "ChromeGetPagesCountOnClient" },
            { "expert.expert_chrome_get_pages_count_on_client_max_chunk_size", "ChromeGetPagesCountOnClientMaxChunkSize" },
            { "expert.expert_chrome_multi_users_suffix_length", "ChromeMultiUsersSuffixLength" },
            { "expert.expert_client_service_enabled", "ClientServiceEnabled" },
            { "expert.expert_client_extra_logging", "ClientExtraLogging" },
            { "expert.expert_client_is_alive_time_wait", "ClientIsAliveTimeWait" },
            { "expert.expert_client_is_alive_time_wait_tries", "ClientIsAliveTimeWaitTries" },
            { "expert.expert_client_local_hostname_set_automatically", "ClientLocalHostnameSetAutomatically" },
            { "expert.expert_client_local_ip_address_set_automatically", "ClientLocalIpAddressSetAutomatically" },
            { "expert.expert_client_long_poll_sleep", "ClientLongPollSleep" },
            { "expert.expert_client_new_job_user_logged_in_user_name", "ClientNewJobUseLoggedInUserName" },
            { "expert.expert_client_operation_cleaner_time", "ClientOperationCleanerTime" },
            { "expert.expert_client_operation_cleaner_interval", "ClientOperationCleanerInterval" },
            { "expert.expert_client_wait_for_error_time", "ClientWaitForErrorTime" },
            { "expert.expert_cloud_health_status_request_timeout_seconds", "CloudHealthStatusRequestTimeoutSeconds" },
            { "expert.expert_show_job_id_not_found_error", "ShowJobIdNotFoundError" },
            { "expert.expert_db_watchdog", "DbWatchdog" },
            { "expert.expert_debug_ldap", "DebugLdap" },
            { "expert.expert_debug_ldap_ssl", "DebugLdapSsl" },
            { "expert.expert_debug_output_management", "DebugOutputManagement" },
            { "expert.expert_debug_output_management_timeout", "DebugOutputManagementTimeout" },
            { "expert.expert_debug_print_preview", "DebugPrintPreview" },
            { "expert.expert_debug_print_select", "DebugPrintSelect" },
            { "expert.expert_debug_process_workflows", "DebugProcessWorkflows" },
            { "expert.expert_default_language_english", "DefaultLanguageEnglish" },
            { "expert.expert_default_paper_format", "DefaultPaperFormat" },
            { "expert.expert_delete_notifications_after_hours", "DeleteNotificationsAfterHours" },
            { "expert.expert_development_mode_ip", "DevelopmentModeIP" },
            { "expert.expert_direct_print_on_device", "DirectPrintOnDevice" },
            { "expert.expert_direct_printing_check_device_error_codes", "DirectPrintingCheckDeviceErrorCodes" },
            { "expert.expert_direct_printing_check_device_snmp", "DirectPrintingCheckDeviceSnmp" },
            { "expert.expert_direct_printing_ignore_low_errors", "DirectQueueIgnoreLowErrors" },
            { "expert.expert_domain_authentication_debug_sleep", "DomainAuthenticationDebugSleep" },
            { "expert.expert_domain_authentication_extra_logging", "DomainAuthenticationExtraLogging" },
            { "expert.expert_domain_domain_authentication_precompute_groups", "DomainAuthenticationPrecomputeGroups" },
            { "expert.expert_domain_import_filters_use_and", "DomainImportFiltersUseAnd" },
            { "expert.expert_domain_of_login_names", "DomainOfLoginNames" },
            { "expert.expert_domain_of_login_names_initialized", "DomainOfLoginNamesInitialized" },
            { "expert.expert_domain_use_company", "DomainUseCompany" },
            { "expert.expert_drawer_paper_config_all_drawers", "DrawerPaperConfigAllDrawers" },
            { "expert.expert_drawer_paper_config_all_paper_sizes", "DrawerPaperConfigAllPaperSizes" },
            { "expert.expert_drawer_paper_config_all_paper_types", "DrawerPaperConfigAllPaperTypes" },
            { "expert.expert_drawer_paper_config_all_scaling_types", "DrawerPaperConfigAllScalingTypes" },
            { "expert.expert_ebx_large_formats", "EbxLargeFormats" },
            { "expert.expert_ebx_only_print_directly", "EbxOnlyPrintDirectly" },
            { "expert.expert_ebx_session_lifetime", "EbxSessionLifetimeHours" },
            { "expert.expert_ebx_session_timeout", "EbxSessionTimeout" },
            { "expert.expert_eco_value_electricity", "EcoValueElectricity" },
            { "expert.expert_eco_value_kgc02", "EcoValueKGC02" },
            { "expert.expert_eco_value_water", "EcoValueWater" },
            { "expert.expert_eco_value_wood", "EcoValueWood" },
            { "expert.expert_entra_id_groups_active", "EntraIdGroupsActive" },
            { "expert.expert_entra_id_groups_disabled", "EntraIdGroupsDisabled" },
            { "expert.expert_esf_init_device_timeout", "EsfInitDeviceTimeout" },
            { "expert.expert_esf_card_assign_timeout", "EsfCardAssignTimeout" },
            { "expert.expert_esf_update_device_supplies_interval_minutes", "EsfUpdateDeviceSuppliesIntervalMinutes" },
            { "expert.expert_development_mode_cloud", "CloudMode" },
            { "expert.expert_ewb2_workflow_extra_logging", "Ewb2WorkflowExtraLogging" },
            { "expert.expert_ewb2_static_info_extra_logging", "Ewb2StaticInfoExtraLogging" },
            { "expert.expert_ewb_logging", "EwbLogging" },
            { "expert.expert_ewb_show_user_agent_at_error", "EwbShowUserAgentAtError" },
            { "expert.expert_force_device_no_color_role", "ForceDeviceNoColorRole" },
            { "expert.expert_force_eb3_ip_addresses", "ForceEb3IpAddresses" },
            { "expert.expert_force_eb4_ip_addresses", "ForceEb4IpAddresses" },
            { "expert.expert_force_ebn_ip_addresses", "ForceEbnIpAddresses" },
            { "expert.expert_gateway_enabled", "GatewayEnabled" },
            { "expert.expert_gateway_extra_logging", "GatewayExtraLogging" },
            { "expert.expert_gateway_is_alive_time_wait", "GatewayIsAliveTimeWait" },
            { "expert.expert_gateway_is_alive_time_wait_tries", "GatewayIsAliveTimeWaitTries" },
            { "expert.expert_gateway_long_poll_sleep", "GatewayLongPollSleep" },
            { "expert.expert_gateway_operation_cleaner_time", "GatewayOperationCleanerTime" },
            { "expert.expert_gateway_operation_cleaner_interval", "GatewayOperationCleanerInterval" },
            { "expert.expert_gateway_wait_for_error_time", "GatewayWaitForErrorTime" },
            { "expert.expert_hp_card_vendor_product_id", "HpCardVendorProductId" },
            { "expert.expert_hp_check_costs_before_print", "HpCheckCostsBeforePrint" },
            { "expert.expert_hp_device_default_options_editable", "HpDeviceDefaultOptionsEditable" },
            { "expert.expert_hp_remote_panel_enabled", "HpRemotePanelEnabled" },
            { "expert.expert_hp_scan_canceled_wait_delete_hp_job", "HpScanCanceledWaitDeleteHpJob" },
            { "expert.expert_hp_scan_logout_again_wait", "HpScanLogoutAgainWait" },
            { "expert.expert_hp_service_https", "HpServiceHttps" },
            { "expert.expert_hp_service_port", "HpServicePort" },
            { "expert.expert_hp_session_error_timeout", "HpSessionErrorTimeout" },
            { "expert.expert_hp_session_lifetime_interval", "HpSessionLifetimeInterval" },
            { "expert.expert_hp_stop_job_timeout", "HpStopJobTimeout" },
            { "expert.expert_hp_update_all_permissions_background", "HpUpdateAllPermissionsBackground" },
            { "expert.expert_ignore_case_at_user_sync_for_name_and_upn", "IgnoreCaseAtUserSyncForNameAndUpn" },
            { "expert.expert_ignore_esf_version_on_login", "IgnoreEsfAppVersionOnLogin" },
            { "expert.expert_ignore_eb_cloud_version_on_login", "IgnoreEbCloudAppVersionOnLogin" },
            { "expert.expert_ipp_installer_add_debug_string", "IppInstallerAddDebugString" },
            { "expert.expert_keep_report_files", "KeepReportFiles" },
            { "expert.expert_ldap_detect_user_or_job_time", "LdapDetectUserOrJobTime" },
            { "expert.expert_ldap_directory_name", "LdapName" },
            { "expert.expert_ldap_directory_base", "LdapBaseDN" },
            { "expert.expert_ldap_directory_admin", "LdapAdminName" },
            { "expert.expert_log_dir_max_size", "LogDirMaxSize" },
            { "expert.expert_log_events_for_ips", "LogEventsForIps" },
            { "expert.expert_log_max_chars_for_browser_log_box", "LogMaxCharsForBrowserLogBox" },
            { "expert.expert_login_init_with_balance_as_thread", "LoginInitProcessWithBalanceAsThread" },
            { "expert.expert_login_init_without_balance_as_thread", "LoginInitProcessWithoutBalanceAsThread" },
            { "expert.expert_log_trap", "LogTrap" },
            { "expert.expert_look_and_feel", "LookAndFeel" },
            { "expert.expert_mail_print_block_wait", "MailPrintBlockWait" },
            { "expert.expert_mail_print_delete_mail", "MailPrintDeleteMail" },
            { "expert.expert_mail_print_exchange_timeout", "MailPrintExchangeTimeout" },
            { "expert.expert_mail_print_exchange_online_timeout", "MailPrintExchangeOnlineTimeout" },
            { "expert.expert_mail_print_extra_logging", "MailPrintExtraLogging" },
            { "expert.expert_mail_print_imap_timeout", "MailPrintImapTimeout" },
            { "expert.expert_mail_print_max_slots", "MailPrintMaxSlots" },
            { "expert.expert_mail_print_multi_thread", "MailPrintMultiThread" },
            { "expert.expert_mail_print_pop3_timeout", "MailPrintPop3Timeout" },
            { "expert.expert_mail_print_use_threads_for_main_loop", "MailPrintUseThreadsForMainLoop" },
            { "expert.expert_mail_print_wait", "MailPrintWait" },
            { "expert.expert_max_processor_affinity", "MaxProcessorAffinity" },
            { "expert.expert_mongo_db_cache_mega_bytes", "MongoDbCacheMegaBytes" },
            { "expert.expert_mongo_db_custom_start_parameters", "MongoDbCustomStartParameters" },
            { "expert.expert_mongo_db_log_max_size", "MongoDbLogMaxSize" },
            { "expert.expert_log_delete_after_days", "LogDeleteAfterDays" },
            { "expert.expert_mongo_db_port", "MongoDbPort" },
            { "expert.expert_mongo_db_set_internal_query_exec_max_blocking_sort_bytes", "MongoDbSetInternalQueryExecMaxBlockingSortBytes" },
            { "expert.expert_open_platform_entry_point", "OpenPlatformEntryPoint" },
            { "expert.expert_open_platform_port", "OpenPlatformPort" },
            { "expert.expert_popup_extra_logging", "PopupExtraLogging" },
            { "expert.expert_print_preview_max_job_size", "PrintPreviewMaxJobSize" },
            { "expert.expert_printed_jobs_timeout", "PrintedJobsTimeout" },
            { "expert.expert_process_workflows_number_at_once", "ProcessWorkflowsNumberAtOnce" },
            { "expert.expert_quota_reduce_if_duplex_devide_page_number_by_two", "QuotaReduceIfDuplexDevidePageNumberByTwo" },
            { "expert.expert_rbac_ssl", "RbacSsl" },
            { "expert.expert_record_create_additional_index", "RecordCreateAdditionalIndex" },
            { "expert.expert_rename_records_at_user_sync", "RenameRecordsAtUserSync" },
            { "expert.expert_report_extra_logging", "ReportExtraLogging" },
            { "expert.expert_report_filter_use_old", "ReportFilterUseOld" },
            { "expert.expert_search_eb_blacklist", "SearchEbBlacklist" },
            { "expert.expert_search_esf_blacklist", "SearchEsfBlacklist" },
            { "expert.expert_self_enrollment_add_email_as_alias", "SelfEnrollmentAddEmailAsAlias" },
            { "expert.expert_self_enrollment_prefer_email_than_upn_for_name", "SelfEnrollmentPreferEmailThanUpnForName" },
            { "expert.expert_send_error_message_in_cloud_manager", "SendErrorMessageInCloudManager" },
            { "expert.expert_server_starts", "ServerStarts" },
            { "expert.expert_server_start_time", "ServerStartTime" },
            { "expert.expert_set_balance_to_zero_at_mfp_logout", "SetBalanceToZeroAtMfpLogout" },
            { "expert.expert_single_print_reset_first_job_sleep", "SinglePrintResetFirstJobSleep" },
            { "expert.expert_single_print_timeout", "SinglePrintTimeout" },
            { "expert.expert_single_print_timeout2", "SinglePrintTimeout2" },
            { "expert.expert_single_print_timeout_extra_logging", "SinglePrintTimeoutExtraLogging" },
            { "expert.expert_smart_one_check_interval", "SmartOneCheckInterval" },
            { "expert.expert_smart_one_keep_alive_interval", "SmartOneKeepAliveInterval" },
            { "expert.expert_smart_one_log_count", "SmartOneLogCount" },
            { "expert.expert_smart_one_show_log_management", "SmartOneShowLogManagement" },
            { "expert.expert_snmp_community", "SnmpCommunity" },
            { "expert.expert_snmp_log_count", "SnmpLogCount" },
            { "expert.expert_snmp_wait_for_counters_change_after_job_start_timeout", "SnmpWaitForCountersChangeAfterJobStartTimeout" },
            { "expert.expert_snmp_wait_for_device_is_ready_after_job_start_timeout", "SnmpWaitForDeviceIsReadyAfterJobStartTimeout" },
            { "expert.expert_snmp_wait_for_device_is_ready_before_job_start_timeout", "SnmpWaitForDeviceIsReadyBeforeJobStartTimeout" },
            { "expert.expert_start_mongo_db", "StartMongoDB" },
            { "expert.expert_transferred_job_size_cache_hours", "TransferredJobSizeCacheHours" },
            { "expert.expert_trap_accounting_for_ebx", "TrapAccountingForEbx" },
            { "expert.expert_trap_filter", "TrapFilter" },
            { "expert.expert_updated_record_table_with_new_fields", "UpdatedRecordTableWithNewFields" },
            { "expert.expert_updated_record_table_with_pin_field", "UpdatedRecordTableWithPinField" },
            { "expert.expert_use_https_for_subscribes", "UseHttpsForSubscribes" },
            { "expert.expert_use_report_generator_msvc", "UseReportGeneratorMsvc" },
            { "expert.expert_use_security_groups", "UseSecurityGroups" },
            { "expert.expert_record_table_updated_with_new_fields", "UpdatedRecordTableWithNewFields" },
            { "expert.expert_record_table_updated_with_pin_field", "UpdatedRecordTableWithPinField" },
            { "expert.expert_warn_incorrect_event_domain", "WarnIncorrectEventDomain" },
            { "expert.expert_webpage_additional_header", "WebpageAdditionHeader" },
            { "expert.expert_webserver_access_control_allow_origin", "WebServerAccessControlAllowOrigin" },
            { "expert.expert_webserver_access_control_private_network", "WebServerAccessControlPrivateNetwork" },
            { "expert.expert_webserver_cert_external", "WebServerCertExternal" },
            { "expert.expert_webbserver_cert_pfx_file", "WebServerCertPfxFile" },
            { "expert.expert_webbserver_cert_pfx_password", "WebServerCertPfxPassword" },
            { "expert.expert_webserver_extra_logging", "WebServerExtraLogging" },
            { "expert.expert_webserver_response_with_error_5xx", "WebServerResponseWithError5xx" },
            { "expert.expert_wix_installer_keep_work_directory", "WixInstallerKeepWorkDirectory" },
            { "expert.expert_aspose_module_extra_logging", "AsposeModuleExtraLogging" },
            { "formats.date_pattern", "DatePattern" },
            { "formats.time_pattern", "TimePattern" },
            { "formats.vat", "VATValue" },
            { "formats.currency.format_use", "CurrencyFormatUsage" },
            { "formats.currency.symbol", "CurrencySymbol" },
            { "formats.currency.positive_pattern", "CurrencyPositivePattern" },
            { "formats.currency.negative_pattern", "CurrencyNegativePattern" },
            { "formats.currency.decimal_symbol", "CurrencyDecimalSymbol" },
            { "formats.currency.digits_after_decimal", "CurrencyDigitsAfterDecimal" },
            { "formats.delimiter_symbol", "CsvReportDelimiterSymbol" },
            { "privacy.dontrecord_documentnames", "DontRecordDocumentNames" },
            { "privacy.encrypt_documentnames", "EncryptRecordDocumentNames" },
            { "privacy.dontrecord_usernames", "DontRecordUserNames" },
            { "privacy.encrypt_usernames", "EncrpytRecordUserNames" },
            { "privacy.login_attempts", "WrongAuthMaxTries" },
            { "privacy.lock_minutes", "WrongAuthMaxTime" },
            { "userportal.userportal.use_ssl", "UserportalUseSSL" },
    };

    /// <summary>
    /// Config members whose change stops a server through the registered host and starts it again
    /// only while its switch is on (the web servers' own start checks their switch).
    /// </summary>
    private static readonly Dictionary<string, Action<IServerController>> restartOnChange = new Dictionary<string, Action<IServerController>>
    {
      { "HttpPortUserPortal", c => Restart(c.StopUserportalServer, c.StartUserportalServer, true) },
      { "UserportalUseSSL", c => Restart(c.StopUserportalServer, c.StartUserportalServer, true) },
      { "StartHttpPortUserPortal", c => Restart(c.StopUserportalServer, c.StartUserportalServer, true) },
      { "HpPanelPort", c => Restart(c.StopHpPanelWebServer, c.StartHpPanelWebServer, true) },
      { "HpPanelHttps", c => Restart(c.StopHpPanelWebServer, c.StartHpPanelWebServer, true) },
      { "Ewb2Port", c => Restart(c.StopEwb2WebServer, c.StartEwb2WebServer, true) },
      { "StartEwb2Server", c => Restart(c.StopEwb2WebServer, c.StartEwb2WebServer, true) },
      { "ClientPort", c => Restart(c.StopClientServer, c.StartClientServer, Config.StartClientServer && ClientTools.IsClientServiceEnabled()) },
      { "StartClientServer", c => Restart(c.StopClientServer, c.StartClientServer, Config.StartClientServer && ClientTools.IsClientServiceEnabled()) },
      { "MobileServicePort", c => Restart(c.StopMobileService, c.StartMobileService, Config.StartMobileServer) },
      { "StartMobileServer", c => Restart(c.StopMobileService, c.StartMobileService, Config.StartMobileServer) },
      { "LexmarkServicePort", c => Restart(c.StopLexmarkService, c.StartLexmarkService, Config.StartLexmarkService) },
      { "StartLexmarkService", c => Restart(c.StopLexmarkService, c.StartLexmarkService, Config.StartLexmarkService) },
      { "CardServerPort", c => Restart(c.StopCardServer, c.StartCardServer, Config.StartCardServer) },
      { "StartCardServer", c => Restart(c.StopCardServer, c.StartCardServer, Config.StartCardServer) },
      { "PopUpPort", c => Restart(c.StopPopupServer, c.StartPopupServer, Config.StartPopupServer) },
      { "StartPopupServer", c => Restart(c.StopPopupServer, c.StartPopupServer, Config.StartPopupServer) },
      { "SnmpTrapPort", c => Restart(c.StopTrapServer, c.StartTrapServer, Config.StartTrapReceiver) },
      { "StartTrapReceiver", c => Restart(c.StopTrapServer, c.StartTrapServer, Config.StartTrapReceiver) },
      { "LdapPortNoSsl", c => Restart(c.StopLdapNoSslServer, c.StartLdapNoSslServer, Config.StartLdapNoSslServer) },
      { "StartLdapNoSslServer", c => Restart(c.StopLdapNoSslServer, c.StartLdapNoSslServer, Config.StartLdapNoSslServer) },
      { "LdapPortSsl", c => Restart(c.StopLdapSslServer, c.StartLdapSslServer, Config.StartLdapServer) },
      { "StartLdapServer", c => Restart(c.StopLdapSslServer, c.StartLdapSslServer, Config.StartLdapServer) },
    };

    private static void Restart(Action stop, Action start, bool on)
    {
      stop();
      if (on)
        start();
    }

    /// <summary>
    /// Values the page shows in another form than the Config member keeps: the conversion from the
    /// shown text (a value it cannot convert is refused).
    /// </summary>
    private static readonly Dictionary<string, Func<string, object>> shownForms = new Dictionary<string, Func<string, object>>
    {
      { "AutoConfigAuthDeletePrintjob", v => v == "delete" ? true : v == "print" ? (object)false : throw new FormatException("'delete' or 'print' expected") },
      { "EnablePrintPreview", v => !(bool)ParseSettingValue(typeof(bool), v) },
      { "VATValue", v => (long)CurrencyParser.ParseFromRequest(v, Config.CurrencyFormatUsage) },
      { "BraintreeDepositValues", DepositValues },
      { "PayPalDepositValues", DepositValues },
      { "RadiusDomainAliases", v => ((List<string>)ParseSettingValue(typeof(List<string>), v)).Select(pair => pair.Split('=')).ToDictionary(pair => pair.Length == 2 ? pair[0].Trim() : throw new FormatException("alias=domain expected"), pair => pair[1].Trim()) },
      { "AccountingUserSystem", AccountingUser },
      { "AccountingUserFaxReceived", AccountingUser },
    };

    /// <summary>Secrets SettingGetAll shows masked: the mask posted back leaves the secret as it is.</summary>
    private static readonly Dictionary<string, string> masks = new Dictionary<string, string>
    {
      { "RadiusSharedSecret", WebTools.ReplacePassword("x") },
      { "WebServerCertPfxPassword", "***" },
    };

    /// <summary>
    /// The queue lists the tabs show, by name: the queues they are chosen from and the flag that
    /// puts a queue on the list. The value is the list's queue oids, comma-separated.
    /// </summary>
    private static readonly Dictionary<string, Tuple<Func<List<IQueue>>, Action<IQueue, bool>>> queueLists = new Dictionary<string, Tuple<Func<List<IQueue>>, Action<IQueue, bool>>>
    {
      { "userportal.userportal.upload_queues", Tuple.Create<Func<List<IQueue>>, Action<IQueue, bool>>(() => QueueFactory.GetAll(), (q, on) => q.AcceptsUploads = on) },
      { "userportal.userportal.ipp_queues", Tuple.Create<Func<List<IQueue>>, Action<IQueue, bool>>(() => QueueFactory.GetAllIppQueues(), (q, on) => q.IsPersonalizable = on) },
      { "userportal.userportal.temporary_instant_print_queues", Tuple.Create<Func<List<IQueue>>, Action<IQueue, bool>>(() => QueueFactory.GetAll(), (q, on) => q.IsInstantPrintAllowed = on) },
      { "chrome.chrome_ipp_queues", Tuple.Create<Func<List<IQueue>>, Action<IQueue, bool>>(() => QueueFactory.GetAllIppQueues(), (q, on) => q.IsShownInChrome = on) },
    };

    static AjaxSettingPage()
    {
      // The browser extension's external users: the same keys in their own object.
      foreach (var pair in settingMembers.Where(p => p.Key.StartsWith("chrome.chrome_user_auto_creation.")).ToList())
        settingMembers.Add(pair.Key.Replace("chrome_user_auto_creation.", "chrome_user_auto_creation_extern."), pair.Value.Replace("ChromeUserAutoCreation", "ChromeUserAutoCreationExtern"));
    }

    private static object DepositValues(string value)
    {
      string[] amounts = (string[])ParseSettingValue(typeof(string[]), value);
      foreach (string amount in amounts)
        Tools.ParseDecimal(amount);
      return amounts;
    }

    /// <summary>A user by oid or name; empty or the "none" text the tab shows clears it.</summary>
    private static object AccountingUser(string value)
    {
      if (string.IsNullOrEmpty(value) || value.StartsWith("&lt;"))
        return Oid.Parse(string.Empty);
      IUser user = UserFactory.FindByNameOrAlias(value, true);
      if (user == null)
        try { user = UserFactory.FindByOID(Oid.Parse(value)); } catch (Exception) { }
      return user?.Oid ?? throw new FormatException("Unknown user '" + value + "'");
    }

    /// <summary>
    /// Sets the flag of one of the queue lists for the queues named in value (oids) and clears it
    /// for the others; an oid that is not among the list's queues refuses the whole change.
    /// </summary>
    private JObject ChangeQueueList(string name, string value, Tuple<Func<List<IQueue>>, Action<IQueue, bool>> list)
    {
      List<IQueue> queues = list.Item1();
      List<string> chosen = (List<string>)ParseSettingValue(typeof(List<string>), value);
      string unknown = chosen.FirstOrDefault(oid => !queues.Any(q => q.Oid.ToString() == oid));
      if (unknown != null)
        return WebTools.CreateErrorJson("Unknown queue '" + unknown + "'");
      queues.ForEach(q => list.Item2(q, chosen.Contains(q.Oid.ToString())));
      Logger.Management().Info("[{0}] setting '{1}' changed to '{2}'", execUser, name, value);
      return new JObject { { "value", new JArray(chosen) } };
    }

    /// <summary>
    /// Changes one server setting. Arguments: "name" (the tab and key SettingGetAll shows it
    /// under, e.g. "application.language") and "value". Answers the stored value.
    /// </summary>
    public JObject SettingDoChange(WebRequestArguments args, ManagementSession session)
    {
      string name = args.GetStringValue("name");
      string value = args.GetStringValue("value");
      try
      {
        if (name != null && queueLists.TryGetValue(name, out var queueList))
          return ChangeQueueList(name, value, queueList);
        PropertyInfo property = null;
        if (name != null && settingMembers.TryGetValue(name, out string member))
          property = typeof(Config).GetProperty(member, BindingFlags.Public | BindingFlags.Static);
        if (property == null || !property.CanWrite)
        {
          Logger.Management().Error("[{0}] unknown setting '{1}'", execUser, name);
          return WebTools.CreateErrorJson("Unknown setting '" + name + "'");
        }

        masks.TryGetValue(property.Name, out string mask);
        if (mask == null || value != mask)
          property.SetValue(null, shownForms.TryGetValue(property.Name, out var shownForm) ? shownForm(value) : ParseSettingValue(property.PropertyType, value));
        bool secret = property.Name.IndexOf("pass", StringComparison.OrdinalIgnoreCase) >= 0 || property.Name.IndexOf("secret", StringComparison.OrdinalIgnoreCase) >= 0 || property.Name.IndexOf("key", StringComparison.OrdinalIgnoreCase) >= 0;
        Logger.Management().Info("[{0}] setting '{1}' changed to '{2}'", execUser, name, secret ? "***" : value);

        if (property.Name == "CloudTimeZone")
          UpdatePMTimeZone();
        if (restartOnChange.TryGetValue(property.Name, out Action<IServerController> restart) && ServerController.Controller != null)
          restart(ServerController.Controller);

        object stored = mask != null && !string.IsNullOrEmpty((string)property.GetValue(null)) ? mask : property.GetValue(null);
        return new JObject { { "value", stored == null ? JValue.CreateNull() : stored is Enum || stored is Lang || stored is System.Net.Mail.MailAddress || stored is OID ? new JValue(stored.ToString()) : JToken.FromObject(stored) } };
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson((ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message);
      }
    }

    /// <summary>
    /// Converts the browser's text to the type of the Config member. An empty value clears a
    /// nullable member.
    /// </summary>
    private static object ParseSettingValue(Type type, string value)
    {
      Type nullable = Nullable.GetUnderlyingType(type);
      if (nullable != null)
      {
        if (string.IsNullOrEmpty(value))
          return null;
        type = nullable;
      }
      if (type == typeof(string))
        return value ?? string.Empty;
      if (type == typeof(bool))
      {
        if (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase))
          return true;
        if (value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "off", StringComparison.OrdinalIgnoreCase))
          return false;
        throw new FormatException("'" + value + "' is not a switch value");
      }
      if (type.IsEnum)
      {
        object member = Enum.Parse(type, value, true);
        return Enum.IsDefined(type, member) || type.IsDefined(typeof(FlagsAttribute), false) ? member : throw new FormatException("'" + value + "' is no " + type.Name);
      }
      // Lists and arrays: the items comma-separated.
      Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
      if (item != null)
      {
        var items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
        foreach (string part in (value ?? string.Empty).Split(new[] { ',', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0))
          items.Add(ParseSettingValue(item, part));
        if (!type.IsArray)
          return items;
        Array array = Array.CreateInstance(item, items.Count);
        items.CopyTo(array, 0);
        return array;
      }
      MethodInfo fromString = type.GetMethod("op_Implicit", new[] { typeof(string) });
      if (fromString != null)
        return fromString.Invoke(null, new object[] { value });
      ConstructorInfo fromText = type.GetConstructor(new[] { typeof(string) });
      if (fromText != null)
        return fromText.Invoke(new object[] { value });
      return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Changes the password of the configured administrator ("old_password", "password1",
    /// "password2"; the new one at least 8 characters, as at the first sign-in).
    /// </summary>
    public JObject SettingDoChangeExecUserPassword(WebRequestArguments args)
    {
      string oldPassword = args.GetStringValue("old_password") ?? string.Empty;
      string password1 = args.GetStringValue("password1") ?? string.Empty;
      string password2 = args.GetStringValue("password2") ?? string.Empty;
      if (oldPassword != Config.AdminPassword)
        return WebTools.CreateErrorJson(Text.GetText("setting.application.exec_user.password.old.error", Config.Language));
      if (password1 != password2 || password1.Length < 8)
        return WebTools.CreateErrorJson(Text.GetText("login.first.password_1_2.error", Config.Language));

      Config.AdminPassword = password1;
      Logger.Management().Info("[{0}] changed the password of '{1}'", execUser, Config.AdminName);
      return new JObject { { "value", true } };
    }

    /// <summary>
    /// Sets the password of the directory account ("password").
    /// </summary>
    public JObject SettingDoChangeLdapPassword(WebRequestArguments args)
    {
      Config.LdapAdminPass = args.GetStringValue("password") ?? string.Empty;
      Logger.Management().Info("[{0}] changed the LDAP password", execUser);
      return new JObject { { "value", true } };
    }

    /// <summary>
    /// Sets the first half of the password that reports need to show encrypted record user names
    /// (EncrpytRecordPassword1 + EncrpytRecordPassword2): "password1" and its repeat "password2".
    /// </summary>
    public JObject SettingDoChangeRecordPass1(WebRequestArguments args)
    {
      return ChangeRecordPassword(args, password => Config.EncrpytRecordPassword1 = password, 1);
    }

    /// <summary>
    /// The second half, set by a second person like the first.
    /// </summary>
    public JObject SettingDoChangeRecordPass2(WebRequestArguments args)
    {
      return ChangeRecordPassword(args, password => Config.EncrpytRecordPassword2 = password, 2);
    }

    private JObject ChangeRecordPassword(WebRequestArguments args, Action<string> store, int part)
    {
      string password1 = args.GetStringValue("password1") ?? string.Empty;
      string password2 = args.GetStringValue("password2") ?? string.Empty;
      if (password1.Length == 0 || password1 != password2)
        return WebTools.CreateErrorJson(Text.GetText("login.first.password_1_2.error", Config.Language));

      store(password1);
      Logger.Management().Info("[{0}] changed record password {1}", execUser, part);
      return new JObject { { "value", true } };
    }

    /// <summary>
    /// The database backups (BackupPath and its scheduled copies), named as the download, restore
    /// and delete calls take them: without ".archive".
    /// </summary>
    public JObject SettingGetBackupsFiles()
    {
      return new JObject { { "files", ListBackupFiles(Config.BackupPath, ".archive") } };
    }

    /// <summary>
    /// The records backups (RecordsBackupPath and its scheduled copies), without ".archive.zip".
    /// </summary>
    public JObject SettingGetRecordsBackupsFiles()
    {
      return new JObject { { "files", ListBackupFiles(Config.RecordsBackupPath, ".archive.zip") } };
    }

    private static JArray ListBackupFiles(string backupPath, string suffix)
    {
      JArray files = new JArray();
      foreach (string directory in new[] { backupPath, Path.Combine(backupPath ?? string.Empty, "schedules") })
      {
        if (string.IsNullOrEmpty(backupPath) || !Directory.Exists(directory))
          continue;
        foreach (FileInfo file in new DirectoryInfo(directory).GetFiles("*" + suffix).OrderByDescending(f => f.LastWriteTime))
        {
          files.Add(new JObject
          {
            { "name", file.Name.Substring(0, file.Name.Length - suffix.Length) },
            { "date", DateTimeTools.ToDateTimeString(file.LastWriteTime) },
            { "size", Helper.FormattedBytes(file.Length, 2, "bytes") }
          });
        }
      }
      return files;
    }

    /// <summary>
    /// Twin of SettingIsFileSizeExceededAllowed for records backups.
    /// </summary>
    public JObject SettingIsRecordFileSizeExceededAllowed(WebRequestArguments args)
    {
      JObject result = new JObject();
      long size = args.GetLong("size", -1);

      if (Config.CloudMode && size >= Config.RecordsBackupMaxDirSize)
      {
        result.Add("exceeded", true);

        string fileSizeFormatted = Helper.FormattedBytes(size, 2, "bytes");
        string maxSizeFormatted = Helper.FormattedBytes(Config.RecordsBackupMaxDirSize, 0, "bytes");
        result.Add("message", string.Format(Text.GetText("setting.box.db.upload.file_reached_max_size", Config.Language), fileSizeFormatted, maxSizeFormatted));
      }
      else
      {
        result.Add("exceeded", false);
      }

      return result;
    }

    /// <summary>
    /// Writes lang_&lt;language&gt;.txt into the language directory from the built-in texts
    /// ("language", e.g. "de"); texts already in the file are kept.
    /// </summary>
    public JObject SettingLanguageFileCreate(WebRequestArguments args)
    {
      string language = args.GetStringValue("language");
      if (!IsLanguageCode(language))
        return WebTools.CreateErrorJson("Invalid language '" + language + "'");

      Text.WriteFile(language);
      Text.ResetCache();
      Logger.Management().Info("[{0}] language file '{1}' created", execUser, language);
      return SettingGetLanguages();
    }

    /// <summary>
    /// Deletes lang_&lt;language&gt;.txt from the language directory.
    /// </summary>
    public JObject SettingLanguageFileDelete(WebRequestArguments args)
    {
      string language = args.GetStringValue("language");
      if (!IsLanguageCode(language))
        return WebTools.CreateErrorJson("Invalid language '" + language + "'");

      string file = Path.Combine(Application.LanguageDirectory, "lang_" + language + ".txt");
      if (!File.Exists(file))
        return WebTools.CreateErrorJson("Language file not found: lang_" + language + ".txt");

      File.Delete(file);
      Text.ResetCache();
      Logger.Management().Info("[{0}] language file '{1}' deleted", execUser, language);
      return SettingGetLanguages();
    }

    /// <summary>
    /// Moves an uploaded language file ("unique_file_path", as for the backup uploads) to
    /// lang_&lt;language&gt;.txt in the language directory.
    /// </summary>
    public JObject SettingLanguageFileUpload(WebRequestArguments args)
    {
      string language = args.GetStringValue("language");
      string uniqueFilePath = args.GetStringValue("unique_file_path");
      if (!IsLanguageCode(language))
        return WebTools.CreateErrorJson("Invalid language '" + language + "'");
      if (string.IsNullOrEmpty(uniqueFilePath) || !File.Exists(uniqueFilePath))
        return WebTools.CreateErrorJson(Text.GetText("setting.box.db.upload.file_upload_error", Config.Language));

      Directory.CreateDirectory(Application.LanguageDirectory);
      string file = Path.Combine(Application.LanguageDirectory, "lang_" + language + ".txt");
      File.Copy(uniqueFilePath, file, true);
      File.Delete(uniqueFilePath);
      Text.ResetCache();
      Logger.Management().Info("[{0}] language file '{1}' uploaded", execUser, language);
      return SettingGetLanguages();
    }

    /// <summary>
    /// A culture code such as "de" or "pt-BR": letters and dashes only, so it cannot leave the
    /// language directory.
    /// </summary>
    private static bool IsLanguageCode(string language)
    {
      return !string.IsNullOrEmpty(language) && language.Length <= 10 && language.All(c => char.IsLetter(c) || c == '-');
    }
  }
}
