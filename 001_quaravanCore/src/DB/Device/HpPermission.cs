/*
 * Keeps the device permission vocabulary in three parallel forms: snake_case keys in Keys, display
 * texts in Names, and a text-to-key table built by NameKeyPairs. ValidPermissionsMapper folds a
 * display text into another display text, most often Settings. Every text it can return is a key
 * of that table, so its result can go straight to GetKeyFromName without a lookup failure.
 * GetKeyFromName and GetNameFromKey convert between the two forms by rebuilding the table on each
 * call, so no state is shared between calls. HandleTopLevelButtonPermission works apart from the
 * table and can replace an already mapped key with one of the tallezo_* keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.DB.Device
{
    /// <summary>
    /// Declared abstract but holds only static members and nested types, so it is used through the
    /// type name and never instantiated here. Nothing in this class reads or writes instance state.
    /// </summary>
    public abstract class HpPermission
    {
        /// <summary>
        /// An empty struct used only as a container for string constants, so comparisons against
        /// its members are by value and never need an instance of Keys. Apart from the tallezo_*
        /// entries, each constant has a same-named partner in Names, and its value equals the value
        /// NameKeyPairs stores for that partner's text.
        /// </summary>
        public struct Keys
        {
            /// <summary>
            /// The three tallezo_* keys have no counterpart in Names or NameKeyPairs. They are only
            /// returned by HandleTopLevelButtonPermission, so GetNameFromKey cannot resolve them.
            /// </summary>
            public const string HP_TALLEZO_PRINT = "tallezo_print";
            public const string HP_TALLEZO_COPY = "tallezo_copy";
            public const string HP_TALLEZO_SCAN = "tallezo_scan";
            /// <summary>
            /// From here on each key pairs with a display text, but keys are not derived from texts
            /// by a fixed rule: compare scan_digital_send with Scan/Digital Send, or
            /// one_sided_copy_output with 1-sided copy output. A new permission has to be added by
            /// hand to Keys, Names, NameKeyPairs and ValidPermissionsMapper.
            /// </summary>
            public const string HP_JOB_LOG_AND_ACTIVE_JOBS = "job_log_and_active_jobs";
            public const string HP_DETAILS_OR_CANCEL_ANY_USERS_JOB = "details_or_cancel_any_users_job";
            public const string HP_ABILITY_TO_PROMOTE_ANY_USERS_JOB = "ability_to_promote_any_users_job";
            public const string HP_ABILITY_TO_VIEW_OTHER_SPECIFIC_USERS_JOBS_IN_THE_JOB_LOG = "ability_to_view_other_specific_users_jobs_in_the_job_log";
            /// <summary>
            /// settings is the key reached for most display texts once they pass through
            /// ValidPermissionsMapper and GetKeyFromName, because Settings is both the most common
            /// mapped result and the default for unmatched input.
            /// </summary>
            public const string HP_SETTINGS = "settings";
            public const string HP_GENERAL = "general";
            public const string HP_DATE_TIME = "date_time";
            public const string HP_ENERGY_SETTINGS = "energy_settings";
            public const string HP_RESTORE_FACTORY_SETTINGS = "restore_factory_settings";
            public const string HP_MANAGE_SUPPLIES = "manage_supplies";
            public const string HP_ENABLE_DEVICE_USB = "enable_device_usb";
            public const string HP_DISPLAY_SETTINGS = "display_settings";
            public const string HP_NETWORKING = "networking";
            public const string HP_NETWORK_PROTOCOLS = "network_protocols";
            public const string HP_COPY_PRINT = "copy_print";
            public const string HP_PRINT_QUALITY = "print_quality";
            public const string HP_MANAGE_STORED_JOBS = "manage_stored_jobs";
            public const string HP_PCL_AND_POSTSCRIPT_SETTINGS = "pcl_and_postscript_settings";
            public const string HP_DEFAULT_PRINT_OPTIONS = "default_print_options";
            public const string HP_MANAGE_TRAYS = "manage_trays";
            public const string HP_ENABLE_PRINT_FROM_USB_DRIVE = "enable_print_from_usb_drive";
            /// <summary>
            /// scan_digital_send is also the key reached for Scan to SharePoint®, because
            /// ValidPermissionsMapper sends that text to Scan/Digital Send before any key lookup.
            /// </summary>
            public const string HP_SCAN_DIGITAL_SEND = "scan_digital_send";
            public const string HP_DIGITAL_SENDING_SOFTWARE_DSS_SETUP = "digital_sending_software_dss_setup";
            public const string HP_EMAIL_SETTINGS = "email_settings";
            public const string HP_EMAIL_SETUP = "email_setup";
            public const string HP_NETWORK_FOLDER_SETTINGS = "network_folder_settings";
            public const string HP_SCAN_TO_USB_DRIVE_SETTINGS = "scan_to_usb_drive_settings";
            public const string HP_FAX = "fax";
            public const string HP_FAX_SEND_SETTINGS = "fax_send_settings";
            public const string HP_SUPPORT_TOOLS = "support_tools";
            public const string HP_TROUBLESHOOTING_MENU = "troubleshooting_menu";
            public const string HP_RETRIEVE_DIAGNOSTIC_DATA = "retrieve_diagnostic_data";
            public const string HP_REPORTS = "reports";
            public const string HP_CONFIGURATION_STATUS_PAGES = "configuration_status_pages";
            public const string HP_CONFIGURATION_PAGE = "configuration_page";
            public const string HP_USAGE_PAGE = "usage_page";
            public const string HP_FILE_DIRECTORY = "file_directory";
            public const string HP_FAX_REPORTS = "fax_reports";
            public const string HP_BILLING_CODES_REPORT = "billing_codes_report";
            public const string HP_BLOCKED_FAX_LIST = "blocked_fax_list";
            public const string HP_FAX_ACTIVITY_LOG = "fax_activity_log";
            public const string HP_LAST_FAX_CALL_REPORT = "last_fax_call_report";
            public const string HP_OTHER_PAGES = "other_pages";
            public const string HP_SUPPLIES_STATUS_PAGE = "supplies_status_page";
            public const string HP_COLOR_USAGE_JOB_LOG = "color_usage_job_log";
            public const string HP_SUPPLIES = "supplies";
            /// <summary>
            /// The identifier carries HP_ twice because every constant here gets the HP_ prefix and
            /// this key itself begins with hp_, giving the value hp_command_center.
            /// </summary>
            public const string HP_HP_COMMAND_CENTER = "hp_command_center";
            public const string HP_APP_GALLERY = "app_gallery";
            public const string HP_PRINT_FROM_JOB_STORAGE = "print_from_job_storage";
            public const string HP_STORED_FAXES = "stored_faxes";
            public const string HP_DELETE_PROTECTED_JOBS_WITHOUT_ENTERING_THE_PASSWORD_OR_PIN = "delete_protected_jobs_without_entering_the_password_or_pin";
            public const string HP_ABILITY_TO_VIEW_OTHER_SPECIFIC_USERS_JOBS_AND_FOLDERS = "ability_to_view_other_specific_users_jobs_and_folders";
            public const string HP_COPY = "copy";
            /// <summary>
            /// The value spells out one_sided while the matching display text in Names starts with
            /// the digit 1. This pair cannot be recovered by transforming one form into the other;
            /// only the table links them.
            /// </summary>
            public const string HP_ONE_SIDED_COPY_OUTPUT = "one_sided_copy_output";
            public const string HP_MAKE_A_COLOR_COPY = "make_a_color_copy";
            public const string HP_LOAD_COPY_QUICK_SET = "load_copy_quick_set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_COPY = "save_new_quick_set_for_copy";
            public const string HP_SAVE_DEFAULTS_FOR_COPY_AND_SCAN_TO_JOB_STORAGE = "save_defaults_for_copy_and_scan_to_job_storage";
            public const string HP_ABILITY_TO_MODIFY_TRAY_SIZE_AND_TYPE_SETTINGS = "ability_to_modify_tray_size_and_type_settings";
            public const string HP_PRINT_FROM_USB_DRIVE = "print_from_usb_drive";
            public const string HP_PRINT_IN_COLOR = "print_in_color";
            public const string HP_CUSTOMIZE_COLORS = "customize_colors";
            public const string HP_ABILITY_TO_EDIT_THE_BILLING_CODE = "ability_to_edit_the_billing_code";
            public const string HP_LOAD_FAX_QUICK_SET = "load_fax_quick_set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_FAX = "save_new_quick_set_for_fax";
            public const string HP_SAVE_DEFAULTS_FOR_FAX = "save_defaults_for_fax";
            public const string HP_EMAIL = "email";
            public const string HP_ABILITY_TO_EDIT_THE_FROM_FIELD_FOR_EMAIL = "ability_to_edit_the_from_field_for_email";
            public const string HP_ABILITY_TO_EDIT_THE_TO_FIELD_FOR_EMAIL = "ability_to_edit_the_to_field_for_email";
            public const string HP_ABILITY_TO_EDIT_THE_CC_FIELD_FOR_EMAIL = "ability_to_edit_the_cc_field_for_email";
            public const string HP_ABILITY_TO_EDIT_THE_BCC_FIELD_FOR_EMAIL = "ability_to_edit_the_bcc_field_for_email";
            public const string HP_ABILITY_TO_EDIT_THE_SUBJECT_FIELD_FOR_EMAIL = "ability_to_edit_the_subject_field_for_email";
            public const string HP_ABILITY_TO_EDIT_THE_BODY_OF_AN_EMAIL = "ability_to_edit_the_body_of_an_email";
            public const string HP_LOAD_EMAIL_QUICK_SET = "load_email_quick_set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_EMAIL = "save_new_quick_set_for_email";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_EMAIL = "save_defaults_for_scan_to_email";
            public const string HP_CONTACTS = "contacts";
            public const string HP_ABILITY_TO_EDIT_A_SPEED_DIAL = "ability_to_edit_a_speed_dial";
            public const string HP_ABILITY_TO_MANAGE_CONTACTS_IN_A_PERSONAL_ADDRESS_BOOK = "ability_to_manage_contacts_in_a_personal_address_book";
            public const string HP_ABILITY_TO_MANAGE_CONTACTS_IN_SHARED_ADDRESS_BOOKS = "ability_to_manage_contacts_in_shared_address_books";
            public const string HP_SCAN_TO_SHAREPOINT = "scan_to_sharepoint";
            public const string HP_ABILITY_TO_EDIT_THE_SHAREPOINT_PATH = "ability_to_edit_the_sharepoint_path";
            public const string HP_SCAN_TO_NETWORK_FOLDER = "scan_to_network_folder";
            public const string HP_ABILITY_TO_EDIT_THE_NETWORK_FOLDER_PATH = "ability_to_edit_the_network_folder_path";
            public const string HP_LOAD_SCAN_TO_NETWORK_FOLDER_QUICK_SET = "load_scan_to_network_folder_quick_set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_SCAN_TO_NETWORK_FOLDER = "save_new_quick_set_for_scan_to_network_folder";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_NETWORK_FOLDER = "save_defaults_for_scan_to_network_folder";
            public const string HP_SCAN_TO_USB_DRIVE = "scan_to_usb_drive";
            public const string HP_LOAD_SCAN_TO_USB_DRIVE_QUICK_SET = "load_scan_to_usb_drive_quick_set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_SCAN_TO_USB_DRIVE = "save_new_quick_set_for_scan_to_usb_drive";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_USB_DRIVE = "save_defaults_for_scan_to_usb_drive";
            public const string HP_SCAN_TO_JOB_STORAGE = "scan_to_job_storage";
            /// <summary>
            /// This is the last key in the list, and NameKeyPairs ends with the same pair.
            /// ValidPermissionsMapper sends its display text, Remote Scan Request, to Settings.
            /// </summary>
            public const string HP_REMOTE_SCAN_REQUEST = "remote_scan_request";
        }
        
        /// <summary>
        /// Display texts for the permissions, with identifiers matching those in Keys. NameKeyPairs
        /// and ValidPermissionsMapper repeat these texts as literals instead of referring to the
        /// constants, so editing a value here changes neither of them. All three must be edited
        /// together, or GetKeyFromName will throw for the new text and the mapper will fall back to
        /// Settings.
        /// </summary>
        public struct Names
        {
            public const string HP_JOB_LOG_AND_ACTIVE_JOBS = "Job Log and Active Jobs";
            public const string HP_DETAILS_OR_CANCEL_ANY_USERS_JOB = "Details or Cancel any user's job";
            public const string HP_ABILITY_TO_PROMOTE_ANY_USERS_JOB = "Ability to Promote any user's job";
            /// <summary>
            /// This text uses a typographic right single quote after users, while the similar entry
            /// for jobs and folders uses a straight apostrophe. The table lookup and the switch
            /// cases compare strings exactly, so a text typed with a straight apostrophe here will
            /// match neither.
            /// </summary>
            public const string HP_ABILITY_TO_VIEW_OTHER_SPECIFIC_USERS_JOBS_IN_THE_JOB_LOG = "Ability to view other specific users’ jobs in the Job Log";
            public const string HP_SETTINGS = "Settings";
            public const string HP_GENERAL = "General";
            public const string HP_DATE_TIME = "Date/Time";
            public const string HP_ENERGY_SETTINGS = "Energy Settings";
            public const string HP_RESTORE_FACTORY_SETTINGS = "Restore Factory Settings";
            public const string HP_MANAGE_SUPPLIES = "Manage Supplies";
            public const string HP_ENABLE_DEVICE_USB = "Enable Device USB";
            public const string HP_DISPLAY_SETTINGS = "Display Settings";
            public const string HP_NETWORKING = "Networking";
            public const string HP_NETWORK_PROTOCOLS = "Network Protocols";
            public const string HP_COPY_PRINT = "Copy/Print";
            public const string HP_PRINT_QUALITY = "Print Quality";
            public const string HP_MANAGE_STORED_JOBS = "Manage Stored Jobs";
            public const string HP_PCL_AND_POSTSCRIPT_SETTINGS = "PCL and PostScript Settings";
            public const string HP_DEFAULT_PRINT_OPTIONS = "Default Print Options";
            public const string HP_MANAGE_TRAYS = "Manage Trays";
            public const string HP_ENABLE_PRINT_FROM_USB_DRIVE = "Enable Print from USB Drive";
            public const string HP_SCAN_DIGITAL_SEND = "Scan/Digital Send";
            public const string HP_DIGITAL_SENDING_SOFTWARE_DSS_SETUP = "Digital Sending Software (DSS) Setup";
            public const string HP_EMAIL_SETTINGS = "Email Settings";
            public const string HP_EMAIL_SETUP = "Email Setup";
            public const string HP_NETWORK_FOLDER_SETTINGS = "Network Folder Settings";
            public const string HP_SCAN_TO_USB_DRIVE_SETTINGS = "Scan to USB Drive Settings";
            public const string HP_FAX = "Fax";
            public const string HP_FAX_SEND_SETTINGS = "Fax Send Settings";
            public const string HP_SUPPORT_TOOLS = "Support Tools";
            public const string HP_TROUBLESHOOTING_MENU = "Troubleshooting menu";
            public const string HP_RETRIEVE_DIAGNOSTIC_DATA = "Retrieve Diagnostic Data";
            public const string HP_REPORTS = "Reports";
            public const string HP_CONFIGURATION_STATUS_PAGES = "Configuration/Status Pages";
            public const string HP_CONFIGURATION_PAGE = "Configuration Page";
            public const string HP_USAGE_PAGE = "Usage Page";
            public const string HP_FILE_DIRECTORY = "File Directory";
            public const string HP_FAX_REPORTS = "Fax Reports";
            public const string HP_BILLING_CODES_REPORT = "Billing Codes Report";
            public const string HP_BLOCKED_FAX_LIST = "Blocked Fax List";
            public const string HP_FAX_ACTIVITY_LOG = "Fax Activity Log";
            public const string HP_LAST_FAX_CALL_REPORT = "Last Fax Call Report";
            public const string HP_OTHER_PAGES = "Other Pages";
            public const string HP_SUPPLIES_STATUS_PAGE = "Supplies Status Page";
            public const string HP_COLOR_USAGE_JOB_LOG = "Color Usage Job Log";
            public const string HP_SUPPLIES = "Supplies";
            public const string HP_HP_COMMAND_CENTER = "HP Command Center";
            public const string HP_APP_GALLERY = "App Gallery";
            public const string HP_PRINT_FROM_JOB_STORAGE = "Print from Job Storage";
            public const string HP_STORED_FAXES = "Stored Faxes";
            public const string HP_DELETE_PROTECTED_JOBS_WITHOUT_ENTERING_THE_PASSWORD_OR_PIN = "Delete protected jobs without entering the password or PIN";
            public const string HP_ABILITY_TO_VIEW_OTHER_SPECIFIC_USERS_JOBS_AND_FOLDERS = "Ability to view other specific users' jobs and folders";
            public const string HP_COPY = "Copy";
            public const string HP_ONE_SIDED_COPY_OUTPUT = "1-sided copy output";
            public const string HP_MAKE_A_COLOR_COPY = "Make a Color Copy";
            public const string HP_LOAD_COPY_QUICK_SET = "Load Copy Quick Set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_COPY = "Save new Quick Set for Copy";
            public const string HP_SAVE_DEFAULTS_FOR_COPY_AND_SCAN_TO_JOB_STORAGE = "Save defaults for Copy and Scan to Job Storage";
            public const string HP_ABILITY_TO_MODIFY_TRAY_SIZE_AND_TYPE_SETTINGS = "Ability to modify tray size and type settings";
            public const string HP_PRINT_FROM_USB_DRIVE = "Print from USB Drive";
            public const string HP_PRINT_IN_COLOR = "Print in color";
            public const string HP_CUSTOMIZE_COLORS = "Customize Colors";
            public const string HP_ABILITY_TO_EDIT_THE_BILLING_CODE = "Ability to edit the billing code";
            public const string HP_LOAD_FAX_QUICK_SET = "Load Fax Quick Set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_FAX = "Save new Quick Set for Fax";
            public const string HP_SAVE_DEFAULTS_FOR_FAX = "Save defaults for Fax";
            public const string HP_EMAIL = "Email";
            public const string HP_ABILITY_TO_EDIT_THE_FROM_FIELD_FOR_EMAIL = "Ability to edit the From field for email";
            public const string HP_ABILITY_TO_EDIT_THE_TO_FIELD_FOR_EMAIL = "Ability to edit the To field for email";
            public const string HP_ABILITY_TO_EDIT_THE_CC_FIELD_FOR_EMAIL = "Ability to edit the CC field for email";
            public const string HP_ABILITY_TO_EDIT_THE_BCC_FIELD_FOR_EMAIL = "Ability to edit the BCC field for email";
            public const string HP_ABILITY_TO_EDIT_THE_SUBJECT_FIELD_FOR_EMAIL = "Ability to edit the Subject field for email";
            public const string HP_ABILITY_TO_EDIT_THE_BODY_OF_AN_EMAIL = "Ability to edit the body of an email";
            public const string HP_LOAD_EMAIL_QUICK_SET = "Load Email Quick Set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_EMAIL = "Save new Quick Set for Email";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_EMAIL = "Save defaults for Scan to Email";
            public const string HP_CONTACTS = "Contacts";
            public const string HP_ABILITY_TO_EDIT_A_SPEED_DIAL = "Ability to edit a Speed Dial";
            public const string HP_ABILITY_TO_MANAGE_CONTACTS_IN_A_PERSONAL_ADDRESS_BOOK = "Ability to manage contacts in a Personal address book";
            public const string HP_ABILITY_TO_MANAGE_CONTACTS_IN_SHARED_ADDRESS_BOOKS = "Ability to manage contacts in shared address books";
            /// <summary>
            /// Contains the registered sign, and so does the SharePoint path text below it. Because
            /// matching is exact, a caller must pass the same character for both the dictionary
            /// lookup and the switch case to succeed.
            /// </summary>
            public const string HP_SCAN_TO_SHAREPOINT = "Scan to SharePoint®";
            public const string HP_ABILITY_TO_EDIT_THE_SHAREPOINT_PATH = "Ability to edit the SharePoint® path";
            public const string HP_SCAN_TO_NETWORK_FOLDER = "Scan to Network Folder";
            public const string HP_ABILITY_TO_EDIT_THE_NETWORK_FOLDER_PATH = "Ability to edit the network folder path";
            public const string HP_LOAD_SCAN_TO_NETWORK_FOLDER_QUICK_SET = "Load Scan to Network Folder Quick Set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_SCAN_TO_NETWORK_FOLDER = "Save new Quick Set for Scan to Network Folder";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_NETWORK_FOLDER = "Save defaults for Scan to Network Folder";
            public const string HP_SCAN_TO_USB_DRIVE = "Scan to USB Drive";
            public const string HP_LOAD_SCAN_TO_USB_DRIVE_QUICK_SET = "Load Scan to USB Drive Quick Set";
            public const string HP_SAVE_NEW_QUICK_SET_FOR_SCAN_TO_USB_DRIVE = "Save new Quick Set for Scan to USB Drive";
            public const string HP_SAVE_DEFAULTS_FOR_SCAN_TO_USB_DRIVE = "Save defaults for Scan to USB Drive";
            public const string HP_SCAN_TO_JOB_STORAGE = "Scan to Job Storage";
            public const string HP_REMOTE_SCAN_REQUEST = "Remote Scan Request";
        }
        
        /// <summary>
        /// Returns a new Dictionary on each call, keyed by display text with the snake_case key as
        /// value. Nothing is cached, so callers may modify the result without affecting later
        /// calls, but each call builds the whole table again. The default string comparer is
        /// ordinal and case-sensitive, so General matches and general does not.
        /// </summary>
        public static Dictionary<string, string> NameKeyPairs()
        {
            // The collection initializer calls Add for each pair. If two pairs ever shared the
            // same display text, every call to this method would throw ArgumentException, and
            // GetKeyFromName and GetNameFromKey would fail with it.
            return new Dictionary<string, string>
            {
                { "Job Log and Active Jobs", "job_log_and_active_jobs" },
                { "Details or Cancel any user's job", "details_or_cancel_any_users_job" },
                { "Ability to Promote any user's job", "ability_to_promote_any_users_job" },
                { "Ability to view other specific users’ jobs in the Job Log", "ability_to_view_other_specific_users_jobs_in_the_job_log" },
                { "Settings", "settings" },
                { "General", "general" },
                { "Date/Time", "date_time" },
                { "Energy Settings", "energy_settings" },
                { "Restore Factory Settings", "restore_factory_settings" },
                { "Manage Supplies", "manage_supplies" },
                { "Enable Device USB", "enable_device_usb" },
                { "Display Settings", "display_settings" },
                { "Networking", "networking" },
                { "Network Protocols", "network_protocols" },
                { "Copy/Print", "copy_print" },
                { "Print Quality", "print_quality" },
                { "Manage Stored Jobs", "manage_stored_jobs" },
                { "PCL and PostScript Settings", "pcl_and_postscript_settings" },
                { "Default Print Options", "default_print_options" },
                { "Manage Trays", "manage_trays" },
                { "Enable Print from USB Drive", "enable_print_from_usb_drive" },
                { "Scan/Digital Send", "scan_digital_send" },
                { "Digital Sending Software (DSS) Setup", "digital_sending_software_dss_setup" },
                { "Email Settings", "email_settings" },
                { "Email Setup", "email_setup" },
                { "Network Folder Settings", "network_folder_settings" },
                { "Scan to USB Drive Settings", "scan_to_usb_drive_settings" },
                { "Fax", "fax" },
                { "Fax Send Settings", "fax_send_settings" },
                { "Support Tools", "support_tools" },
                { "Troubleshooting menu", "troubleshooting_menu" },
                { "Retrieve Diagnostic Data", "retrieve_diagnostic_data" },
                { "Reports", "reports" },
                { "Configuration/Status Pages", "configuration_status_pages" },
                { "Configuration Page", "configuration_page" },
                { "Usage Page", "usage_page" },
                { "File Directory", "file_directory" },
                { "Fax Reports", "fax_reports" },
                { "Billing Codes Report", "billing_codes_report" },
                { "Blocked Fax List", "blocked_fax_list" },
                { "Fax Activity Log", "fax_activity_log" },
                { "Last Fax Call Report", "last_fax_call_report" },
                { "Other Pages", "other_pages" },
                { "Supplies Status Page", "supplies_status_page" },
                { "Color Usage Job Log", "color_usage_job_log" },
                { "Supplies", "supplies" },
                { "HP Command Center", "hp_command_center" },
                { "App Gallery", "app_gallery" },
                { "Print from Job Storage", "print_from_job_storage" },
                { "Stored Faxes", "stored_faxes" },
                { "Delete protected jobs without entering the password or PIN", "delete_protected_jobs_without_entering_the_password_or_pin" },
                { "Ability to view other specific users' jobs and folders", "ability_to_view_other_specific_users_jobs_and_folders" },
                { "Copy", "copy" },
                { "1-sided copy output", "one_sided_copy_output" },
                { "Make a Color Copy", "make_a_color_copy" },
                { "Load Copy Quick Set", "load_copy_quick_set" },
                { "Save new Quick Set for Copy", "save_new_quick_set_for_copy" },
                { "Save defaults for Copy and Scan to Job Storage", "save_defaults_for_copy_and_scan_to_job_storage" },
                { "Ability to modify tray size and type settings", "ability_to_modify_tray_size_and_type_settings" },
                { "Print from USB Drive", "print_from_usb_drive" },
                { "Print in color", "print_in_color" },
                { "Customize Colors", "customize_colors" },
                { "Ability to edit the billing code", "ability_to_edit_the_billing_code" },
                { "Load Fax Quick Set", "load_fax_quick_set" },
                { "Save new Quick Set for Fax", "save_new_quick_set_for_fax" },
                { "Save defaults for Fax", "save_defaults_for_fax" },
                { "Email", "email" },
                { "Ability to edit the From field for email", "ability_to_edit_the_from_field_for_email" },
                { "Ability to edit the To field for email", "ability_to_edit_the_to_field_for_email" },
                { "Ability to edit the CC field for email", "ability_to_edit_the_cc_field_for_email" },
                { "Ability to edit the BCC field for email", "ability_to_edit_the_bcc_field_for_email" },
                { "Ability to edit the Subject field for email", "ability_to_edit_the_subject_field_for_email" },
                { "Ability to edit the body of an email", "ability_to_edit_the_body_of_an_email" },
                { "Load Email Quick Set", "load_email_quick_set" },
                { "Save new Quick Set for Email", "save_new_quick_set_for_email" },
                { "Save defaults for Scan to Email", "save_defaults_for_scan_to_email" },
                { "Contacts", "contacts" },
                { "Ability to edit a Speed Dial", "ability_to_edit_a_speed_dial" },
                { "Ability to manage contacts in a Personal address book", "ability_to_manage_contacts_in_a_personal_address_book" },
                { "Ability to manage contacts in shared address books", "ability_to_manage_contacts_in_shared_address_books" },
                { "Scan to SharePoint®", "scan_to_sharepoint" },
                { "Ability to edit the SharePoint® path", "ability_to_edit_the_sharepoint_path" },
                { "Scan to Network Folder", "scan_to_network_folder" },
                { "Ability to edit the network folder path", "ability_to_edit_the_network_folder_path" },
                { "Load Scan to Network Folder Quick Set", "load_scan_to_network_folder_quick_set" },
                { "Save new Quick Set for Scan to Network Folder", "save_new_quick_set_for_scan_to_network_folder" },
                { "Save defaults for Scan to Network Folder", "save_defaults_for_scan_to_network_folder" },
                { "Scan to USB Drive", "scan_to_usb_drive" },
                { "Load Scan to USB Drive Quick Set", "load_scan_to_usb_drive_quick_set" },
                { "Save new Quick Set for Scan to USB Drive", "save_new_quick_set_for_scan_to_usb_drive" },
                { "Save defaults for Scan to USB Drive", "save_defaults_for_scan_to_usb_drive" },
                { "Scan to Job Storage", "scan_to_job_storage" },
                { "Remote Scan Request", "remote_scan_request" }
            };
        }
        
        /// <summary>
        /// Maps a display text to the display text of the permission that governs it. Some texts
        /// map to themselves (Copy, Fax, Contacts), child entries map to their section (Load Copy
        /// Quick Set gives Copy), and most texts map to Settings. Each returned value is a key in
        /// NameKeyPairs, so chaining into GetKeyFromName always yields a key. For example, Save new
        /// Quick Set for Email gives Email, which then gives email.
        /// </summary>
        public static string ValidPermissionsMapper(string name)
        {
            // The switch compares strings exactly and case-sensitively. A null name matches no
            // case label and falls to default. So does a misspelling, any text not in Names, or a
            // tallezo_* key passed by mistake. All of these come back as Settings without an
            // error.
            switch (name)
            {
                // The first three job-log entries each map to themselves rather than being
                // collected under one parent text.
                case "Job Log and Active Jobs":
                    return "Job Log and Active Jobs";
                case "Details or Cancel any user's job":
                    return "Details or Cancel any user's job";
                case "Ability to Promote any user's job":
                    return "Ability to Promote any user's job";
                case "Ability to view other specific users’ jobs in the Job Log":
                    return "Settings";
                case "Settings":
                    return "Settings";
                case "General":
                    return "Settings";
                case "Date/Time":
                    return "Settings";
                case "Energy Settings":
                    return "Settings";
                case "Restore Factory Settings":
                    return "Settings";
                case "Manage Supplies":
                    return "Settings";
                case "Enable Device USB":
                    return "Settings";
                case "Display Settings":
                    return "Settings";
                case "Networking":
                    return "Settings";
                case "Network Protocols":
                    return "Settings";
                case "Copy/Print":
                    return "Settings";
                case "Print Quality":
                    return "Settings";
                case "Manage Stored Jobs":
                    return "Settings";
                case "PCL and PostScript Settings":
                    return "Settings";
                case "Default Print Options":
                    return "Settings";
                case "Manage Trays":
                    return "Settings";
                case "Enable Print from USB Drive":
                    return "Settings";
                case "Scan/Digital Send":
                    return "Settings";
                case "Digital Sending Software (DSS) Setup":
                    return "Settings";
                case "Email Settings":
                    return "Settings";
                case "Email Setup":
                    return "Settings";
                case "Network Folder Settings":
                    return "Settings";
                case "Scan to USB Drive Settings":
                    return "Settings";
                // Fax maps to itself. Blocked Fax List, Fax Activity Log, Last Fax Call Report and
                // the two fax quick-set entries also map to Fax, while Fax Send Settings, Fax
                // Reports and Save defaults for Fax map to Settings.
                case "Fax":
                    return "Fax";
                case "Fax Send Settings":
                    return "Settings";
                case "Support Tools":
                    return "Settings";
                case "Troubleshooting menu":
                    return "Settings";
                case "Retrieve Diagnostic Data":
                    return "Settings";
                case "Reports":
                    return "Settings";
                case "Configuration/Status Pages":
                    return "Settings";
                case "Configuration Page":
                    return "Settings";
                case "Usage Page":
                    return "Settings";
                case "File Directory":
                    return "Settings";
                case "Fax Reports":
                    return "Settings";
                case "Billing Codes Report":
                    return "Settings";
                // These fax report pages go to Fax, not to Reports. Reports itself is never
                // returned by this method, so no input resolves through the mapper to the reports
                // key.
                case "Blocked Fax List":
                    return "Fax";
                case "Fax Activity Log":
                    return "Fax";
                case "Last Fax Call Report":
                    return "Fax";
                case "Other Pages":
                    return "Settings";
                case "Supplies Status Page":
                    return "Settings";
                case "Color Usage Job Log":
                    return "Settings";
                case "Supplies":
                    return "Settings";
                case "HP Command Center":
                    return "Settings";
                case "App Gallery":
                    return "Settings";
                // Print from Job Storage and Stored Faxes keep their own texts, while the related
                // Manage Stored Jobs maps to Settings.
                case "Print from Job Storage":
                    return "Print from Job Storage";
                case "Stored Faxes":
                    return "Stored Faxes";
                case "Delete protected jobs without entering the password or PIN":
                    return "Settings";
                case "Ability to view other specific users' jobs and folders":
                    return "Settings";
                // In the Copy section, Copy, 1-sided copy output and Make a Color Copy each map to
                // themselves. The two copy quick-set entries map to Copy, and saving copy defaults
                // maps to Settings.
                case "Copy":
                    return "Copy";
                case "1-sided copy output":
                    return "1-sided copy output";
                case "Make a Color Copy":
                    return "Make a Color Copy";
                case "Load Copy Quick Set":
                    return "Copy";
                case "Save new Quick Set for Copy":
                    return "Copy";
                case "Save defaults for Copy and Scan to Job Storage":
                    return "Settings";
                // Tray size and type, printing from a USB drive and printing in color each keep
                // their own text. Customize Colors and editing the billing code go to Settings.
                case "Ability to modify tray size and type settings":
                    return "Ability to modify tray size and type settings";
                case "Print from USB Drive":
                    return "Print from USB Drive";
                case "Print in color":
                    return "Print in color";
                case "Customize Colors":
                    return "Settings";
                case "Ability to edit the billing code":
                    return "Settings";
                case "Load Fax Quick Set":
                    return "Fax";
                case "Save new Quick Set for Fax":
                    return "Fax";
                case "Save defaults for Fax":
                    return "Settings";
                // In the Email group, the From field keeps its own text. The To, CC, BCC, Subject
                // and body entries and the two email quick-set entries map to Email, and Save
                // defaults for Scan to Email maps to Settings.
                case "Email":
                    return "Email";
                case "Ability to edit the From field for email":
                    return "Ability to edit the From field for email";
                case "Ability to edit the To field for email":
                    return "Email";
                case "Ability to edit the CC field for email":
                    return "Email";
                case "Ability to edit the BCC field for email":
                    return "Email";
                case "Ability to edit the Subject field for email":
                    return "Email";
                case "Ability to edit the body of an email":
                    return "Email";
                case "Load Email Quick Set":
                    return "Email";
                case "Save new Quick Set for Email":
                    return "Email";
                case "Save defaults for Scan to Email":
                    return "Settings";
                // Contacts and the three entries after it, speed dial and both address book kinds,
                // all map to Contacts.
                case "Contacts":
                    return "Contacts";
                case "Ability to edit a Speed Dial":
                    return "Contacts";
                case "Ability to manage contacts in a Personal address book":
                    return "Contacts";
                case "Ability to manage contacts in shared address books":
                    return "Contacts";
                // The SharePoint scan target maps to Scan/Digital Send, a text present in
                // NameKeyPairs with key scan_digital_send. Editing the SharePoint path goes to
                // Settings instead.
                case "Scan to SharePoint®":
                    return "Scan/Digital Send";
                case "Ability to edit the SharePoint® path":
                    return "Settings";
                // Network-folder and USB-drive scanning follow one pattern. The section text and
                // its Load and Save-new quick-set entries map to the section, while Save defaults
                // maps to Settings. Editing the network folder path also goes to Settings.
                case "Scan to Network Folder":
                    return "Scan to Network Folder";
                case "Ability to edit the network folder path":
                    return "Settings";
                case "Load Scan to Network Folder Quick Set":
                    return "Scan to Network Folder";
                case "Save new Quick Set for Scan to Network Folder":
                    return "Scan to Network Folder";
                case "Save defaults for Scan to Network Folder":
                    return "Settings";
                case "Scan to USB Drive":
                    return "Scan to USB Drive";
                case "Load Scan to USB Drive Quick Set":
                    return "Scan to USB Drive";
                case "Save new Quick Set for Scan to USB Drive":
                    return "Scan to USB Drive";
                case "Save defaults for Scan to USB Drive":
                    return "Settings";
                // Scan to Job Storage keeps its own text, and Remote Scan Request joins Settings.
                case "Scan to Job Storage":
                    return "Scan to Job Storage";
                case "Remote Scan Request":
                    return "Settings";
                // This is the fallback for unmatched input, including null and a text that differs
                // only in case or apostrophe style. Because it returns Settings instead of
                // throwing, an unknown permission takes on the Settings mapping rather than
                // surfacing as an error.
                default:
                    return "Settings";
            }
        }

        /// <summary>
        /// This is the reverse of GetKeyFromName. It searches the values of a fresh table and
        /// returns the display text of the first pair whose key is equal under ordinal string ==.
        /// For example, copy_print returns Copy/Print. No two pairs in the table share a key, so
        /// GetNameFromKey(GetKeyFromName(n)) gives back n for every text n that GetKeyFromName
        /// accepts.
        /// </summary>
        public static string GetNameFromKey(string key)
        {
            // This is a linear scan over a dictionary that is rebuilt on every call. First throws
            // InvalidOperationException when no name maps to the key. A null key matches nothing
            // and throws the same way. The tallezo_* keys have no entry in the table, so they throw
            // here too.
            return NameKeyPairs().First(pair => pair.Value == key).Key;
        }
        
        /// <summary>
        /// Looks up the snake_case key for a display text; for example, Date/Time gives date_time.
        /// Each call builds a new table and matches the exact, case-sensitive text.
        /// </summary>
        public static string GetKeyFromName(string name)
        {
            // The indexer throws KeyNotFoundException when the text is not in the table, and
            // ArgumentNullException when name is null. There is no Settings fallback as in
            // ValidPermissionsMapper. Any output of that mapper is a table key, however, so
            // passing its result here never hits the missing-key case.
            return NameKeyPairs()[name];
        }
        
        /// <summary>
        /// Overrides the mapped key when the permission is one of the device's three start buttons.
        /// Each button gets its own tallezo_* key, which has no display name in the table. The three
        /// ids are compared in print, copy, scan order, and the first match wins. If two of the ids
        /// were equal, the earlier key would be returned. device.HpOrNull is dereferenced without a
        /// check, so callers must pass a device whose HpOrNull is not null. Otherwise a
        /// NullReferenceException is raised.
        /// </summary>
        public static string HandleTopLevelButtonPermission(IHpPermission hpPermission, IDevice device, string mappedHpPermissionKey)
        {
            // Only the permission's Guid decides the override, and the mapped key plays no part. A
            // permission whose Guid equals the print button id returns tallezo_print whatever key
            // was passed in, even copy.
            if (hpPermission.Guid.Equals(device.HpOrNull.TopLevelButtonPrintId))
                return Keys.HP_TALLEZO_PRINT;
            
            // This comparison is reached only when the Guid differs from the print id.
            // device.HpOrNull is read again for each comparison rather than once.
            if (hpPermission.Guid.Equals(device.HpOrNull.TopLevelButtonCopyId))
                return Keys.HP_TALLEZO_COPY;
            
            if (hpPermission.Guid.Equals(device.HpOrNull.TopLevelButtonScanId))
                return Keys.HP_TALLEZO_SCAN;
            
            // When no button id matches, the caller's key passes through unchanged, even if it is
            // null or empty. This method never checks it against Keys or NameKeyPairs.
            return mappedHpPermissionKey;
        }
    }
}
