/*
 * Computes a set of named user-portal permission flags from the global Config, the user's
 * accounting type, the constructor arguments, database lookups and the product name. Each flag is
 * an HtmlPermission that pairs a key string with a boolean. GetAll, which overrides the base
 * class, returns every one of these properties as a list. Because the values are set only in the
 * constructor, a later Config change is seen only by a new instance.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Permissions;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Userportal
{
    public class UserportalHtmlPermissions : HtmlPermissionsBase
    {
        /// <summary>
        /// Every setter is private and assigned only in the constructor, so each flag reflects the
        /// settings at construction time. A property added here must also be set in the constructor
        /// and listed in GetAll to be returned.
        /// </summary>
        public HtmlPermission BraintreeOrPayPal { get; private set; }
        public HtmlPermission PayPal { get; private set; }
        public HtmlPermission Braintree { get; private set; }
        public HtmlPermission ResetPassword { get; private set; }
        public HtmlPermission ChangePasswordAllowed { get; private set; }
        public HtmlPermission SelfRegistration { get; private set; }
        public HtmlPermission SelfEnrollment { get; private set; }
        public HtmlPermission UploadAllowed { get; private set; }
        public HtmlPermission InstantPrintAllowed { get; private set; }
        public HtmlPermission PrintJobListEnabled { get; private set; }
        public HtmlPermission PrintingJobsAllowed { get; private set; }
        public HtmlPermission KeepJob { get; private set; }
        public HtmlPermission ReassignJob { get; private set; }
        public HtmlPermission AllowUsersToEnableQuickPrint { get; private set; }
        public HtmlPermission WebPopup { get; private set; }
        public HtmlPermission QuotaAccounted { get; private set; }
        public HtmlPermission PinSelfAssignment { get; private set; }
        public HtmlPermission EmailSelfAssignment { get; private set; }
        public HtmlPermission AliasSelfAssignment { get; private set; }
        public HtmlPermission AccountSettings { get; private set; }
        public HtmlPermission BririToOnly { get; private set; }
        public HtmlPermission TalleZoOnly { get; private set; }
        public HtmlPermission Tallezo_and_BririTo { get; private set; }
        public HtmlPermission DevelopmentMode { get; private set; }
        public HtmlPermission CloudMode { get; private set; }
        public HtmlPermission NotCloudMode { get; private set; }
        public HtmlPermission AzureMode { get; private set; }
        public HtmlPermission NotAzureMode { get; private set; }
        public HtmlPermission IppPrinters { get; private set; }
        public HtmlPermission ShowPermissionMenu { get; private set; }
        public HtmlPermission CanChangePassword { get; private set; }
        public HtmlPermission Tools { get; private set; }
        public HtmlPermission Active { get; private set; }
        public HtmlPermission NotActive { get; private set; }

        /// <summary>
        /// canChangePassword is copied directly into CanChangePassword. hasPopupProfile matters
        /// only together with Config.PopupActivatedUserPortal, for WebPopup.
        /// </summary>
        public UserportalHtmlPermissions(UserAccType accountingType, bool canChangePassword = false, bool hasPopupProfile = true)
        {
            // Quota-based accounting covers both Quota and QuotaAndBalance.
            QuotaAccounted = new HtmlPermission("ACCOUNTING_QUOTA", accountingType == UserAccType.Quota || accountingType == UserAccType.QuotaAndBalance);
            ChangePasswordAllowed = new HtmlPermission("CHANGE_PASSWORD", Config.UserportalAllowChangePassword);
            PinSelfAssignment = new HtmlPermission("PIN_SELF_ASSIGN", Config.UserportalPinSelfAssignment);
            EmailSelfAssignment = new HtmlPermission("EMAIL_SELF_ASSIGN", Config.UserportalEmailSelfAssignment);
            AliasSelfAssignment = new HtmlPermission("ALIAS_SELF_ASSIGN", Config.UserportalAliasSelfAssignment);
            // The account settings area is enabled when at least one of its sections applies:
            // language change, any self-assignment option, job reassignment (which also needs the
            // job list), or quota accounting. For example, with every listed Config option off,
            // accountingType Quota still gives true, while Balance alone gives false.
            AccountSettings = new HtmlPermission("ACCOUNT_SETTINGS"
                                , Config.UserportalChangeUserLanguage
                                ||Config.UserportalPinSelfAssignment
                                || Config.UserportalEmailSelfAssignment
                                 || Config.UserportalAliasSelfAssignment
          ||(Config.UserportalEnablePrintJobList && Config.UserportalAllowReassignJobs)
          || accountingType == UserAccType.Quota
                                 || accountingType == UserAccType.QuotaAndBalance
                                );

            UploadAllowed = new HtmlPermission("UPLOAD", Config.UserportalAllowUpload);
            InstantPrintAllowed = new HtmlPermission("INSTANT_PRINT", Config.UserportalAllowInstantPrint);
            // The printing, keep and reassign job flags below each also require the print job
            // list. Turning the list off therefore disables all three, regardless of their own
            // settings.
            PrintJobListEnabled = new HtmlPermission("PRINT_JOB_LIST", Config.UserportalEnablePrintJobList);
            PrintingJobsAllowed = new HtmlPermission("PRINTING_ALLOWED", Config.UserportalEnablePrintJobList && Config.UserportalAllowPrintingJobs);
            KeepJob = new HtmlPermission("KEEP_JOB", Config.UserportalEnablePrintJobList && Config.UserportalShowKeepAfterPrintingJobs);
            ReassignJob = new HtmlPermission("REASSIGN_JOB", Config.UserportalEnablePrintJobList && Config.UserportalAllowReassignJobs);
            // Inverted: the flag is permitted when Config.PreventUsersToEnableQuickPrint is false.
            AllowUsersToEnableQuickPrint = new HtmlPermission("ALLOW_USERS_TO_ENABLE_QUICK_PRINT", !Config.PreventUsersToEnableQuickPrint);
            WebPopup = new HtmlPermission("WEB_POPUP", Config.PopupActivatedUserPortal && hasPopupProfile);
            ResetPassword = new HtmlPermission("RESET_PASSWORD", Config.UserportalAllowPasswordResetByUser);
            SelfRegistration = new HtmlPermission("SELF_REGISTRATION", Config.UserportalSelfRegistration);
            // Queries the domain factory on each construction. The flag is true when any returned
            // domain has AzureAd.SelfEnrollment set, and false for an empty result.
            SelfEnrollment = new HtmlPermission("SELF_ENROLLMENT", DataBase.DomainFactory.GetAzureAdWithAddition().Where(d => d.AzureAd.SelfEnrollment).Any());
            // The three payment flags require an accounting type with a balance (Balance or
            // QuotaAndBalance). BraintreeOrPayPal is true exactly when Braintree or PayPal is.
            Braintree = new HtmlPermission("BRAINTREE", Config.BraintreeEnabled && (accountingType == UserAccType.Balance || accountingType == UserAccType.QuotaAndBalance));
            PayPal = new HtmlPermission("PAYPAL", Config.PayPalEnabled && (accountingType == UserAccType.Balance || accountingType == UserAccType.QuotaAndBalance));
            BraintreeOrPayPal = new HtmlPermission("BRAINTREE_OR_PAYPAL", (Config.BraintreeEnabled || Config.PayPalEnabled) && (accountingType == UserAccType.Balance || accountingType == UserAccType.QuotaAndBalance));
            // Product checks compare ApplicationInfo.Product.Name by exact, case-sensitive string
            // equality; the combined flag is the OR of the two single checks.
            BririToOnly = new HtmlPermission("bririTo_ONLY", ApplicationInfo.Product.Name == "bririTo");
            TalleZoOnly = new HtmlPermission("TALLEZO_ONLY", ApplicationInfo.Product.Name == "talleZo");
            Tallezo_and_BririTo = new HtmlPermission("TALLEZO_bririTo", ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo");
            DevelopmentMode = new HtmlPermission("DEVELOPMENT_MODE", Config.DevelopmentMode);
            CloudMode = new HtmlPermission("CLOUD_MODE", Config.CloudMode);
            // Each Not* flag is the negation of the flag before it, so the two flags of a pair are
            // never both permitted.
            NotCloudMode = new HtmlPermission("NOT_CLOUD_MODE", !Config.CloudMode);
            AzureMode = new HtmlPermission("AZURE_MODE", Config.AzureMode);
            NotAzureMode = new HtmlPermission("NOT_AZURE_MODE", !Config.AzureMode);
            // Needs both the configuration switch and at least one personalizable IPP queue in the
            // database.
            IppPrinters = new HtmlPermission("IPP_PRINTERS", Config.UserportalShowPersonalizedIppUrls && DataBase.QueueFactory.HasPersonalizableIppQueues);
            ShowPermissionMenu = new HtmlPermission("SHOW_PERMISSION", Config.UserportalShowPermissionMenu);
            CanChangePassword = new HtmlPermission("CAN_CHANGE_PASSWORD", canChangePassword);
            // Must stay after the WebPopup and IppPrinters assignments, because it reads their
            // IsPermitted; reading them earlier would hit null references.
            Tools = new HtmlPermission("TOOLS", WebPopup.IsPermitted || IppPrinters.IsPermitted);
            // Outside cloud mode the portal is always active. In cloud mode Active follows
            // Config.StartHttpPortUserPortal and NotActive is its inverse, so exactly one of the
            // pair is permitted in every case.
            Active = new HtmlPermission("ACTIVE", Config.CloudMode ? Config.StartHttpPortUserPortal : true);
            NotActive = new HtmlPermission("NOT_ACTIVE", Config.CloudMode ? !Config.StartHttpPortUserPortal : false);
        }

        /// <summary>
        /// Builds a fresh list on every call containing each permission property above; a new
        /// permission is exposed through this method only if it is added here.
        /// </summary>
        public override IEnumerable<HtmlPermission> GetAll()
        {
            return new List<HtmlPermission>() {
                QuotaAccounted,
                PinSelfAssignment,
                EmailSelfAssignment,
                AliasSelfAssignment,
                AccountSettings,
                UploadAllowed,
                ChangePasswordAllowed,
                InstantPrintAllowed,
                PrintJobListEnabled,
                PrintingJobsAllowed,
                KeepJob,
                ReassignJob,
                AllowUsersToEnableQuickPrint,
                WebPopup,
                ResetPassword,
                SelfRegistration,
                SelfEnrollment,
                BraintreeOrPayPal,
                PayPal,
                Braintree,
                BririToOnly,
                TalleZoOnly,
                Tallezo_and_BririTo,
                DevelopmentMode,
                CloudMode,
                NotCloudMode,
                AzureMode,
                NotAzureMode,
                IppPrinters,
                ShowPermissionMenu,
                CanChangePassword,
                Tools,
                Active,
	              NotActive
            };
        }
    }
}
