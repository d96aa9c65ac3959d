using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using Newtonsoft.Json;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.App
{
    /// <summary>
    /// The settings of the DataManager. Every property reads and writes the registered
    /// IConfigFactory (DataBase.ConfigFactory) under its own name; until a factory is registered a
    /// read gives the default and a write is dropped. The settings needed to start the database
    /// (RegistryToDbTransfer's start list) live in the start-config file instead.
    /// Switches are stored as 0/1, enums as their number, lists as JSON text.
    /// </summary>
    public class Config
    {
        #region storage

        private static T GetDb<T>(string key, T defaultValue)
        {
            IConfigFactory factory = DataBase.ConfigFactory;
            return factory == null ? defaultValue : factory.GetValue(key, defaultValue);
        }

        private static void SetDb<T>(string key, T value)
        {
            IConfigFactory factory = DataBase.ConfigFactory;
            if (factory != null)
            {
                factory.SetValue(key, value);
            }
        }

        private static T GetFile<T>(string key, T defaultValue)
        {
            return ConfigStart.GetFileValue(key, defaultValue);
        }

        private static void SetFile<T>(string key, T value)
        {
            ConfigStart.SetFileValue(key, value);
        }

        private static T GetJson<T>(string key, T defaultValue)
        {
            string json = GetDb(key, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return defaultValue;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Logger.System().Error("Config " + key + ": " + ex.Message);
                return defaultValue;
            }
        }

        private static void SetJson<T>(string key, T value)
        {
            SetDb(key, value == null ? string.Empty : JsonConvert.SerializeObject(value));
        }

        private static OID GetOid(string key)
        {
            string value = GetDb(key, string.Empty);
            if (string.IsNullOrEmpty(value) || DataBase.Oid == null)
            {
                return null;
            }
            return DataBase.Oid.Parse(value);
        }

        private static MailAddress GetMailAddress(string key)
        {
            string value = GetDb(key, string.Empty);
            try
            {
                return string.IsNullOrEmpty(value) ? null : new MailAddress(value);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        #endregion storage

        #region feedback counters

        private static string CounterKey(string name, FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            return name + "_" + deviceType + "_" + creatorType;
        }

        public static int GetPagesCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            return GetDb(CounterKey("PagesCounter", deviceType, creatorType), 0);
        }

        public static void SetPagesCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType, int value)
        {
            SetDb(CounterKey("PagesCounter", deviceType, creatorType), value);
        }

        public static void ResetPagesCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            SetPagesCounter(deviceType, creatorType, 0);
        }

        public static int GetJobsCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            return GetDb(CounterKey("JobsCounter", deviceType, creatorType), 0);
        }

        public static void SetJobsCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType, int value)
        {
            SetDb(CounterKey("JobsCounter", deviceType, creatorType), value);
        }

        public static void ResetJobsCounter(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            SetJobsCounter(deviceType, creatorType, 0);
        }

        public static long GetJobSize(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            return GetDb(CounterKey("JobSize", deviceType, creatorType), 0L);
        }

        public static void SetJobSize(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType, long value)
        {
            SetDb(CounterKey("JobSize", deviceType, creatorType), value);
        }

        public static void ResetJobSize(FeedbackDeviceType deviceType, FeedbackCreatorType creatorType)
        {
            SetJobSize(deviceType, creatorType, 0L);
        }

        public static int GetPagesCounter(FeedbackJobType jobType)
        {
            return GetDb("PagesCounter_" + jobType, 0);
        }

        public static void SetPagesCounter(int value, FeedbackJobType jobType)
        {
            SetDb("PagesCounter_" + jobType, value);
        }

        #endregion feedback counters

        #region domains of login names

        /// <summary>
        /// Adds the domain part of a login name ("DOMAIN\user" or "user@domain") to
        /// DomainOfLoginNames, once.
        /// </summary>
        public static void DomainOfLoginNamesAdd(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            string domain = null;
            int i = name.IndexOf('\\');
            if (i > 0)
            {
                domain = name.Substring(0, i);
            }
            else if ((i = name.LastIndexOf('@')) >= 0 && i < name.Length - 1)
            {
                domain = name.Substring(i + 1);
            }
            if (domain == null)
            {
                return;
            }
            List<string> domains = DomainOfLoginNames;
            if (!domains.Contains(domain, StringComparer.OrdinalIgnoreCase))
            {
                domains.Add(domain);
                DomainOfLoginNames = domains;
            }
        }

        /// <summary>
        /// Starts the list anew; the user synchronisation adds the domains again.
        /// </summary>
        public static void DomainOfLoginNamesDoInitialize()
        {
            DomainOfLoginNames = new List<string>();
            DomainOfLoginNamesInitialized = false;
        }

        #endregion domains of login names

        #region small business

        public static void PatchMoveToSmallBusiness()
        {
            Logger.System().Info("Config: move to small business, nothing to patch.");
        }

        public static void PatchMoveFromSmallBusiness()
        {
            Logger.System().Info("Config: move from small business, nothing to patch.");
        }

        #endregion small business

        #region settings

        public static AccountingPriority AccountingPriority
        {
            get { return (AccountingPriority)GetDb("AccountingPriority", (int)AccountingPriority.BudgetInternal); }
            set { SetDb("AccountingPriority", (int)value); }
        }

        public static OID AccountingUserFaxReceived
        {
            get { return GetOid("AccountingUserFaxReceived"); }
            set { SetDb("AccountingUserFaxReceived", value == null ? string.Empty : value.ToString()); }
        }

        public static OID AccountingUserSystem
        {
            get { return GetOid("AccountingUserSystem"); }
            set { SetDb("AccountingUserSystem", value == null ? string.Empty : value.ToString()); }
        }

        public static bool AccountPrintOpe
        {
            get { return GetDb("AccountPrintOpe", 0) == 1; }
            set { SetDb("AccountPrintOpe", value ? 1 : 0); }
        }

        public static bool ActivityFilterOn
        {
            get { return GetDb("ActivityFilterOn", 0) == 1; }
            set { SetDb("ActivityFilterOn", value ? 1 : 0); }
        }

        public static bool AddMonitorOnRequest
        {
            get { return GetDb("AddMonitorOnRequest", 0) == 1; }
            set { SetDb("AddMonitorOnRequest", value ? 1 : 0); }
        }

        public static string AdminName
        {
            get { return GetDb("AdminName", string.Empty); }
            set { SetDb("AdminName", value ?? string.Empty); }
        }

        public static string AdminPassword
        {
            get { return GetDb("AdminPassword", string.Empty); }
            set { SetDb("AdminPassword", value ?? string.Empty); }
        }

        public static bool AllowNegativeBalance
        {
            get { return GetDb("AllowNegativeBalance", 0) == 1; }
            set { SetDb("AllowNegativeBalance", value ? 1 : 0); }
        }

        public static bool AllowRedirectToDirectOrEbx
        {
            get { return GetDb("AllowRedirectToDirectOrEbx", 0) == 1; }
            set { SetDb("AllowRedirectToDirectOrEbx", value ? 1 : 0); }
        }

        public static bool AllowUnkownUserPrints
        {
            get { return GetDb("AllowUnkownUserPrints", 0) == 1; }
            set { SetDb("AllowUnkownUserPrints", value ? 1 : 0); }
        }

        public static bool AsposeModuleExtraLogging
        {
            get { return GetDb("AsposeModuleExtraLogging", 0) == 1; }
            set { SetDb("AsposeModuleExtraLogging", value ? 1 : 0); }
        }

        public static double AsposeModuleRequestTimeout
        {
            get { return GetDb("AsposeModuleRequestTimeout", (double)(120000.0)); }
            set { SetDb("AsposeModuleRequestTimeout", value); }
        }

        public static bool AutoConfigAuthDeletePrintjob
        {
            get { return GetDb("AutoConfigAuthDeletePrintjob", 0) == 1; }
            set { SetDb("AutoConfigAuthDeletePrintjob", value ? 1 : 0); }
        }

        public static int AutoConfigAutoClearTime
        {
            get { return GetDb("AutoConfigAutoClearTime", (int)(60)); }
            set { SetDb("AutoConfigAutoClearTime", value); }
        }

        public static bool AutoConfigBririToIconOnHomeScreen
        {
            get { return GetDb("AutoConfigBririToIconOnHomeScreen", 0) == 1; }
            set { SetDb("AutoConfigBririToIconOnHomeScreen", value ? 1 : 0); }
        }

        public static string AutoConfigDefaultScreen
        {
            get { return GetDb("AutoConfigDefaultScreen", "Home"); }
            set { SetDb("AutoConfigDefaultScreen", value ?? string.Empty); }
        }

        public static bool AutoConfigExtraLogging
        {
            get { return GetDb("AutoConfigExtraLogging", 0) == 1; }
            set { SetDb("AutoConfigExtraLogging", value ? 1 : 0); }
        }

        public static string AutoConfigFunctionKey1
        {
            get { return GetDb("AutoConfigFunctionKey1", string.Empty); }
            set { SetDb("AutoConfigFunctionKey1", value ?? string.Empty); }
        }

        public static string AutoConfigFunctionKey2
        {
            get { return GetDb("AutoConfigFunctionKey2", string.Empty); }
            set { SetDb("AutoConfigFunctionKey2", value ?? string.Empty); }
        }

        public static LogDataPrivacyConfig AutoConfigLogDataPrivacy
        {
            get { return (LogDataPrivacyConfig)GetDb("AutoConfigLogDataPrivacy", (int)LogDataPrivacyConfig.UseMFPsValue); }
            set { SetDb("AutoConfigLogDataPrivacy", (int)value); }
        }

        public static bool AutoConfigUseMfpLanguage
        {
            get { return GetDb("AutoConfigUseMfpLanguage", 0) == 1; }
            set { SetDb("AutoConfigUseMfpLanguage", value ? 1 : 0); }
        }

        public static bool AzureAdExtraLogging
        {
            get { return GetDb("AzureAdExtraLogging", 0) == 1; }
            set { SetDb("AzureAdExtraLogging", value ? 1 : 0); }
        }

        public static int AzureAdGraphApiMaxResults
        {
            get { return GetDb("AzureAdGraphApiMaxResults", (int)(999)); }
            set { SetDb("AzureAdGraphApiMaxResults", value); }
        }

        public static bool AzureAdIgnoreMfa
        {
            get { return GetDb("AzureAdIgnoreMfa", 0) == 1; }
            set { SetDb("AzureAdIgnoreMfa", value ? 1 : 0); }
        }

        public static bool AzureMode
        {
            get { return GetDb("AzureMode", 0) == 1; }
            set { SetDb("AzureMode", value ? 1 : 0); }
        }

        public static long BackupMaxDirSize
        {
            get { return GetDb("BackupMaxDirSize", (long)(1024L * 1024 * 1024)); }
            set { SetDb("BackupMaxDirSize", value); }
        }

        public static string BackupPath
        {
            get { return GetDb("BackupPath", Application.MongoDbDefaultBackupDirectory); }
            set { SetDb("BackupPath", value ?? string.Empty); }
        }

        public static int BalanceOverhead
        {
            get { return GetDb("BalanceOverhead", (int)(0)); }
            set { SetDb("BalanceOverhead", value); }
        }

        public static string[] BraintreeDepositValues
        {
            get { return GetJson("BraintreeDepositValues", new string[0]); }
            set { SetJson("BraintreeDepositValues", value); }
        }

        public static bool BraintreeEnabled
        {
            get { return GetDb("BraintreeEnabled", 0) == 1; }
            set { SetDb("BraintreeEnabled", value ? 1 : 0); }
        }

        public static string BraintreeMerchantId
        {
            get { return GetDb("BraintreeMerchantId", string.Empty); }
            set { SetDb("BraintreeMerchantId", value ?? string.Empty); }
        }

        public static string BraintreePrivateKey
        {
            get { return GetDb("BraintreePrivateKey", string.Empty); }
            set { SetDb("BraintreePrivateKey", value ?? string.Empty); }
        }

        public static string BraintreePublicKey
        {
            get { return GetDb("BraintreePublicKey", string.Empty); }
            set { SetDb("BraintreePublicKey", value ?? string.Empty); }
        }

        public static bool BraintreeSandbox
        {
            get { return GetDb("BraintreeSandbox", 1) == 1; }
            set { SetDb("BraintreeSandbox", value ? 1 : 0); }
        }

        public static bool CardAssignOverwritesOldCardIds
        {
            get { return GetDb("CardAssignOverwritesOldCardIds", 0) == 1; }
            set { SetDb("CardAssignOverwritesOldCardIds", value ? 1 : 0); }
        }

        public static bool CardAssignUpdateAd
        {
            get { return GetDb("CardAssignUpdateAd", 0) == 1; }
            set { SetDb("CardAssignUpdateAd", value ? 1 : 0); }
        }

        public static bool CardAutoChangeLoginUser
        {
            get { return GetDb("CardAutoChangeLoginUser", 0) == 1; }
            set { SetDb("CardAutoChangeLoginUser", value ? 1 : 0); }
        }

        public static bool CardEnebleGuidanceScreen
        {
            get { return GetDb("CardEnebleGuidanceScreen", 0) == 1; }
            set { SetDb("CardEnebleGuidanceScreen", value ? 1 : 0); }
        }

        public static int CardServerPort
        {
            get { return GetDb("CardServerPort", (int)(11093)); }
            set { SetDb("CardServerPort", value); }
        }

        public static int CardServerTimeout
        {
            get { return GetDb("CardServerTimeout", (int)(5000)); }
            set { SetDb("CardServerTimeout", value); }
        }

        public static bool CheckUserInDomainAtEveryLogin
        {
            get { return GetDb("CheckUserInDomainAtEveryLogin", 0) == 1; }
            set { SetDb("CheckUserInDomainAtEveryLogin", value ? 1 : 0); }
        }

        public static ChromeDefaultColorMode ChromeDefaultColorMode
        {
            get { return (ChromeDefaultColorMode)GetDb("ChromeDefaultColorMode", (int)ChromeDefaultColorMode.DefaultBlackAndWhite); }
            set { SetDb("ChromeDefaultColorMode", (int)value); }
        }

        public static ChromeDefaultDuplexMode ChromeDefaultDuplexMode
        {
            get { return (ChromeDefaultDuplexMode)GetDb("ChromeDefaultDuplexMode", (int)ChromeDefaultDuplexMode.DefaultSimplex); }
            set { SetDb("ChromeDefaultDuplexMode", (int)value); }
        }

        public static PaperFormat ChromeDefaultPaperFormat
        {
            get { return (PaperFormat)GetDb("ChromeDefaultPaperFormat", (int)PaperFormat.A4); }
            set { SetDb("ChromeDefaultPaperFormat", (int)value); }
        }

        public static bool ChromeEnabled
        {
            get { return GetDb("ChromeEnabled", 0) == 1; }
            set { SetDb("ChromeEnabled", value ? 1 : 0); }
        }

        public static string ChromeExtensionId
        {
            get { return GetDb("ChromeExtensionId", string.Empty); }
            set { SetDb("ChromeExtensionId", value ?? string.Empty); }
        }

        public static bool ChromeGetPagesCountOnClient
        {
            get { return GetDb("ChromeGetPagesCountOnClient", 0) == 1; }
            set { SetDb("ChromeGetPagesCountOnClient", value ? 1 : 0); }
        }

        public static int ChromeGetPagesCountOnClientMaxChunkSize
        {
            get { return GetDb("ChromeGetPagesCountOnClientMaxChunkSize", (int)(1024 * 1024)); }
            set { SetDb("ChromeGetPagesCountOnClientMaxChunkSize", value); }
        }

        public static string ChromeInstallLink
        {
            get { return GetDb("ChromeInstallLink", string.Empty); }
            set { SetDb("ChromeInstallLink", value ?? string.Empty); }
        }

        public static string ChromeLogging
        {
            get { return GetDb("ChromeLogging", "Info"); }
            set { SetDb("ChromeLogging", value ?? string.Empty); }
        }

        public static bool ChromeMultiUsersAccountAsTemplate
        {
            get { return GetDb("ChromeMultiUsersAccountAsTemplate", 0) == 1; }
            set { SetDb("ChromeMultiUsersAccountAsTemplate", value ? 1 : 0); }
        }

        public static int ChromeMultiUsersAutoDeleteDays
        {
            get { return GetDb("ChromeMultiUsersAutoDeleteDays", (int)(0)); }
            set { SetDb("ChromeMultiUsersAutoDeleteDays", value); }
        }

        public static int ChromeMultiUsersAutoDeleteHours
        {
            get { return GetDb("ChromeMultiUsersAutoDeleteHours", (int)(0)); }
            set { SetDb("ChromeMultiUsersAutoDeleteHours", value); }
        }

        public static bool ChromeMultiUsersAutoDeleteWithJobs
        {
            get { return GetDb("ChromeMultiUsersAutoDeleteWithJobs", 0) == 1; }
            set { SetDb("ChromeMultiUsersAutoDeleteWithJobs", value ? 1 : 0); }
        }

        public static int ChromeMultiUsersPinLength
        {
            get { return GetDb("ChromeMultiUsersPinLength", (int)(4)); }
            set { SetDb("ChromeMultiUsersPinLength", value); }
        }

        public static int ChromeMultiUsersSuffixLength
        {
            get { return GetDb("ChromeMultiUsersSuffixLength", (int)(4)); }
            set { SetDb("ChromeMultiUsersSuffixLength", value); }
        }

        public static string ChromeToken
        {
            get { return GetDb("ChromeToken", string.Empty); }
            set { SetDb("ChromeToken", value ?? string.Empty); }
        }

        public static UserAccType ChromeUserAutoCreationAccountingType
        {
            get { return (UserAccType)GetDb("ChromeUserAutoCreationAccountingType", (int)UserAccType.None); }
            set { SetDb("ChromeUserAutoCreationAccountingType", (int)value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaColor
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaColor", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaColor", value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaCopy
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaCopy", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaCopy", value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaFax
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaFax", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaFax", value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaPrint
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaPrint", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaPrint", value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaScan
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaScan", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaScan", value); }
        }

        public static int? ChromeUserAutoCreationAccountingTypeQuotaTotal
        {
            get { return GetDb<int?>("ChromeUserAutoCreationAccountingTypeQuotaTotal", null); }
            set { SetDb("ChromeUserAutoCreationAccountingTypeQuotaTotal", value); }
        }

        public static bool ChromeUserAutoCreationActivated
        {
            get { return GetDb("ChromeUserAutoCreationActivated", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationActivated", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationAddAlias
        {
            get { return GetDb("ChromeUserAutoCreationAddAlias", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationAddAlias", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationAddAliasGcpw
        {
            get { return GetDb("ChromeUserAutoCreationAddAliasGcpw", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationAddAliasGcpw", value ? 1 : 0); }
        }

        public static int ChromeUserAutoCreationAutoDeleteDays
        {
            get { return GetDb("ChromeUserAutoCreationAutoDeleteDays", (int)(0)); }
            set { SetDb("ChromeUserAutoCreationAutoDeleteDays", value); }
        }

        public static int ChromeUserAutoCreationAutoDeleteHours
        {
            get { return GetDb("ChromeUserAutoCreationAutoDeleteHours", (int)(0)); }
            set { SetDb("ChromeUserAutoCreationAutoDeleteHours", value); }
        }

        public static bool ChromeUserAutoCreationAutoDeleteWithJobs
        {
            get { return GetDb("ChromeUserAutoCreationAutoDeleteWithJobs", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationAutoDeleteWithJobs", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationDirectlyToJoblist
        {
            get { return GetDb("ChromeUserAutoCreationDirectlyToJoblist", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationDirectlyToJoblist", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationDoNotPrintIfLowPaper
        {
            get { return GetDb("ChromeUserAutoCreationDoNotPrintIfLowPaper", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationDoNotPrintIfLowPaper", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationEnabled
        {
            get { return GetDb("ChromeUserAutoCreationEnabled", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationEnabled", value ? 1 : 0); }
        }

        public static UserAccType ChromeUserAutoCreationExternAccountingType
        {
            get { return (UserAccType)GetDb("ChromeUserAutoCreationExternAccountingType", (int)UserAccType.None); }
            set { SetDb("ChromeUserAutoCreationExternAccountingType", (int)value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaColor
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaColor", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaColor", value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaCopy
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaCopy", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaCopy", value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaFax
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaFax", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaFax", value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaPrint
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaPrint", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaPrint", value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaScan
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaScan", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaScan", value); }
        }

        public static int? ChromeUserAutoCreationExternAccountingTypeQuotaTotal
        {
            get { return GetDb<int?>("ChromeUserAutoCreationExternAccountingTypeQuotaTotal", null); }
            set { SetDb("ChromeUserAutoCreationExternAccountingTypeQuotaTotal", value); }
        }

        public static bool ChromeUserAutoCreationExternActivated
        {
            get { return GetDb("ChromeUserAutoCreationExternActivated", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternActivated", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternAddAlias
        {
            get { return GetDb("ChromeUserAutoCreationExternAddAlias", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternAddAlias", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternAddAliasGcpw
        {
            get { return GetDb("ChromeUserAutoCreationExternAddAliasGcpw", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternAddAliasGcpw", value ? 1 : 0); }
        }

        public static int ChromeUserAutoCreationExternAutoDeleteDays
        {
            get { return GetDb("ChromeUserAutoCreationExternAutoDeleteDays", (int)(0)); }
            set { SetDb("ChromeUserAutoCreationExternAutoDeleteDays", value); }
        }

        public static int ChromeUserAutoCreationExternAutoDeleteHours
        {
            get { return GetDb("ChromeUserAutoCreationExternAutoDeleteHours", (int)(0)); }
            set { SetDb("ChromeUserAutoCreationExternAutoDeleteHours", value); }
        }

        public static bool ChromeUserAutoCreationExternAutoDeleteWithJobs
        {
            get { return GetDb("ChromeUserAutoCreationExternAutoDeleteWithJobs", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternAutoDeleteWithJobs", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternDirectlyToJoblist
        {
            get { return GetDb("ChromeUserAutoCreationExternDirectlyToJoblist", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternDirectlyToJoblist", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternDoNotPrintIfLowPaper
        {
            get { return GetDb("ChromeUserAutoCreationExternDoNotPrintIfLowPaper", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternDoNotPrintIfLowPaper", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternEnabled
        {
            get { return GetDb("ChromeUserAutoCreationExternEnabled", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternEnabled", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternForceDuplex
        {
            get { return GetDb("ChromeUserAutoCreationExternForceDuplex", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternForceDuplex", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternForceErasableBlue
        {
            get { return GetDb("ChromeUserAutoCreationExternForceErasableBlue", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternForceErasableBlue", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternForceMono
        {
            get { return GetDb("ChromeUserAutoCreationExternForceMono", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternForceMono", value ? 1 : 0); }
        }

        public static EwbJoblistSort ChromeUserAutoCreationExternJoblistSort
        {
            get { return (EwbJoblistSort)GetDb("ChromeUserAutoCreationExternJoblistSort", (int)EwbJoblistSort.DateTimeDesc); }
            set { SetDb("ChromeUserAutoCreationExternJoblistSort", (int)value); }
        }

        public static int ChromeUserAutoCreationExternPinLength
        {
            get { return GetDb("ChromeUserAutoCreationExternPinLength", (int)(4)); }
            set { SetDb("ChromeUserAutoCreationExternPinLength", value); }
        }

        public static PopupType ChromeUserAutoCreationExternPopupType
        {
            get { return (PopupType)GetDb("ChromeUserAutoCreationExternPopupType", (int)PopupType.None); }
            set { SetDb("ChromeUserAutoCreationExternPopupType", (int)value); }
        }

        public static bool ChromeUserAutoCreationExternQuickPrint
        {
            get { return GetDb("ChromeUserAutoCreationExternQuickPrint", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternQuickPrint", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternSendPin
        {
            get { return GetDb("ChromeUserAutoCreationExternSendPin", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternSendPin", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternWorkflowCancelRunning
        {
            get { return GetDb("ChromeUserAutoCreationExternWorkflowCancelRunning", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternWorkflowCancelRunning", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternWorkflowDeleteOnError
        {
            get { return GetDb("ChromeUserAutoCreationExternWorkflowDeleteOnError", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternWorkflowDeleteOnError", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationExternWorkflowDeleteOnLogout
        {
            get { return GetDb("ChromeUserAutoCreationExternWorkflowDeleteOnLogout", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationExternWorkflowDeleteOnLogout", value ? 1 : 0); }
        }

        public static int ChromeUserAutoCreationExternWorkflowErrorTimeout
        {
            get { return GetDb("ChromeUserAutoCreationExternWorkflowErrorTimeout", (int)(60)); }
            set { SetDb("ChromeUserAutoCreationExternWorkflowErrorTimeout", value); }
        }

        public static bool ChromeUserAutoCreationForceDuplex
        {
            get { return GetDb("ChromeUserAutoCreationForceDuplex", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationForceDuplex", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationForceErasableBlue
        {
            get { return GetDb("ChromeUserAutoCreationForceErasableBlue", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationForceErasableBlue", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationForceMono
        {
            get { return GetDb("ChromeUserAutoCreationForceMono", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationForceMono", value ? 1 : 0); }
        }

        public static EwbJoblistSort ChromeUserAutoCreationJoblistSort
        {
            get { return (EwbJoblistSort)GetDb("ChromeUserAutoCreationJoblistSort", (int)EwbJoblistSort.DateTimeDesc); }
            set { SetDb("ChromeUserAutoCreationJoblistSort", (int)value); }
        }

        public static int ChromeUserAutoCreationPinLength
        {
            get { return GetDb("ChromeUserAutoCreationPinLength", (int)(4)); }
            set { SetDb("ChromeUserAutoCreationPinLength", value); }
        }

        public static PopupType ChromeUserAutoCreationPopupType
        {
            get { return (PopupType)GetDb("ChromeUserAutoCreationPopupType", (int)PopupType.None); }
            set { SetDb("ChromeUserAutoCreationPopupType", (int)value); }
        }

        public static bool ChromeUserAutoCreationQuickPrint
        {
            get { return GetDb("ChromeUserAutoCreationQuickPrint", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationQuickPrint", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationSendPin
        {
            get { return GetDb("ChromeUserAutoCreationSendPin", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationSendPin", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationWorkflowCancelRunning
        {
            get { return GetDb("ChromeUserAutoCreationWorkflowCancelRunning", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationWorkflowCancelRunning", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationWorkflowDeleteOnError
        {
            get { return GetDb("ChromeUserAutoCreationWorkflowDeleteOnError", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationWorkflowDeleteOnError", value ? 1 : 0); }
        }

        public static bool ChromeUserAutoCreationWorkflowDeleteOnLogout
        {
            get { return GetDb("ChromeUserAutoCreationWorkflowDeleteOnLogout", 0) == 1; }
            set { SetDb("ChromeUserAutoCreationWorkflowDeleteOnLogout", value ? 1 : 0); }
        }

        public static int ChromeUserAutoCreationWorkflowErrorTimeout
        {
            get { return GetDb("ChromeUserAutoCreationWorkflowErrorTimeout", (int)(60)); }
            set { SetDb("ChromeUserAutoCreationWorkflowErrorTimeout", value); }
        }

        [ClientConfig]
        public static bool ClientAnalysePostScript
        {
            get { return GetDb("ClientAnalysePostScript", 1) == 1; }
            set { SetDb("ClientAnalysePostScript", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientAnalysePostScriptBytesRead
        {
            get { return GetDb("ClientAnalysePostScriptBytesRead", (int)(1024 * 1024)); }
            set { SetDb("ClientAnalysePostScriptBytesRead", value); }
        }

        [ClientConfig]
        public static bool ClientAnalyzePdfAfterConvert
        {
            get { return GetDb("ClientAnalyzePdfAfterConvert", 1) == 1; }
            set { SetDb("ClientAnalyzePdfAfterConvert", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientDebugIppPrint
        {
            get { return GetDb("ClientDebugIppPrint", 0) == 1; }
            set { SetDb("ClientDebugIppPrint", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientDebugParse
        {
            get { return GetDb("ClientDebugParse", 0) == 1; }
            set { SetDb("ClientDebugParse", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientDebugPrintJobAnalysis
        {
            get { return GetDb("ClientDebugPrintJobAnalysis", 0) == 1; }
            set { SetDb("ClientDebugPrintJobAnalysis", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientDebugRawPrint
        {
            get { return GetDb("ClientDebugRawPrint", 0) == 1; }
            set { SetDb("ClientDebugRawPrint", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientExtraLogging
        {
            get { return GetDb("ClientExtraLogging", 0) == 1; }
            set { SetDb("ClientExtraLogging", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientHttpTimeout
        {
            get { return GetDb("ClientHttpTimeout", (int)(30000)); }
            set { SetDb("ClientHttpTimeout", value); }
        }

        [ClientConfig]
        public static int ClientIppsPrintingTimeout
        {
            get { return GetDb("ClientIppsPrintingTimeout", (int)(60000)); }
            set { SetDb("ClientIppsPrintingTimeout", value); }
        }

        [ClientConfig]
        public static int ClientIppsTestTimeout
        {
            get { return GetDb("ClientIppsTestTimeout", (int)(5000)); }
            set { SetDb("ClientIppsTestTimeout", value); }
        }

        [ClientConfig]
        public static string ClientIppsUrlTemplate
        {
            get { return GetDb("ClientIppsUrlTemplate", string.Empty); }
            set { SetDb("ClientIppsUrlTemplate", value ?? string.Empty); }
        }

        [ClientConfig]
        public static string ClientIppUrlTemplate
        {
            get { return GetDb("ClientIppUrlTemplate", string.Empty); }
            set { SetDb("ClientIppUrlTemplate", value ?? string.Empty); }
        }

        [ClientConfig]
        public static int ClientIsAliveTimeWait
        {
            get { return GetDb("ClientIsAliveTimeWait", (int)(1000)); }
            set { SetDb("ClientIsAliveTimeWait", value); }
        }

        [ClientConfig]
        public static int ClientIsAliveTimeWaitTries
        {
            get { return GetDb("ClientIsAliveTimeWaitTries", (int)(3)); }
            set { SetDb("ClientIsAliveTimeWaitTries", value); }
        }

        [ClientConfig]
        public static bool ClientLocalHostnameSetAutomatically
        {
            get { return GetDb("ClientLocalHostnameSetAutomatically", 0) == 1; }
            set { SetDb("ClientLocalHostnameSetAutomatically", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientLocalIpAddressSetAutomatically
        {
            get { return GetDb("ClientLocalIpAddressSetAutomatically", 0) == 1; }
            set { SetDb("ClientLocalIpAddressSetAutomatically", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientLocalPrinterPortStart
        {
            get { return GetDb("ClientLocalPrinterPortStart", (int)(9100)); }
            set { SetDb("ClientLocalPrinterPortStart", value); }
        }

        [ClientConfig]
        public static double ClientLongPollSleep
        {
            get { return GetDb("ClientLongPollSleep", (double)(30000.0)); }
            set { SetDb("ClientLongPollSleep", value); }
        }

        [ClientConfig]
        public static string ClientMinIdentifier
        {
            get { return GetDb("ClientMinIdentifier", string.Empty); }
            set { SetDb("ClientMinIdentifier", value ?? string.Empty); }
        }

        [ClientConfig]
        public static bool ClientNewJobUseLoggedInUserName
        {
            get { return GetDb("ClientNewJobUseLoggedInUserName", 0) == 1; }
            set { SetDb("ClientNewJobUseLoggedInUserName", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientOnlyAllowPclAndPS
        {
            get { return GetDb("ClientOnlyAllowPclAndPS", 0) == 1; }
            set { SetDb("ClientOnlyAllowPclAndPS", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientOperationCleanerInterval
        {
            get { return GetDb("ClientOperationCleanerInterval", (int)(60000)); }
            set { SetDb("ClientOperationCleanerInterval", value); }
        }

        [ClientConfig]
        public static int ClientOperationCleanerTime
        {
            get { return GetDb("ClientOperationCleanerTime", (int)(600000)); }
            set { SetDb("ClientOperationCleanerTime", value); }
        }

        [ClientConfig]
        public static int ClientParseBufferSize
        {
            get { return GetDb("ClientParseBufferSize", (int)(0x00010000)); }
            set { SetDb("ClientParseBufferSize", value); }
        }

        [ClientConfig]
        public static int ClientParseTimeLimit
        {
            get { return GetDb("ClientParseTimeLimit", (int)(60000)); }
            set { SetDb("ClientParseTimeLimit", value); }
        }

        [ClientConfig]
        public static bool ClientPclXlDeepAnalysis
        {
            get { return GetDb("ClientPclXlDeepAnalysis", 1) == 1; }
            set { SetDb("ClientPclXlDeepAnalysis", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientPclXlFastAnalysis
        {
            get { return GetDb("ClientPclXlFastAnalysis", 1) == 1; }
            set { SetDb("ClientPclXlFastAnalysis", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientPort
        {
            get { return GetDb("ClientPort", (int)(11091)); }
            set { SetDb("ClientPort", value); }
        }

        [ClientConfig]
        public static ClientPrintingType ClientPrintingType
        {
            get { return (ClientPrintingType)GetDb("ClientPrintingType", (int)ClientPrintingType.IPPS); }
            set { SetDb("ClientPrintingType", (int)value); }
        }

        [ClientConfig]
        public static bool ClientPrintingUseHostname
        {
            get { return GetDb("ClientPrintingUseHostname", 0) == 1; }
            set { SetDb("ClientPrintingUseHostname", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientProjectCodeFromPjl
        {
            get { return GetDb("ClientProjectCodeFromPjl", 0) == 1; }
            set { SetDb("ClientProjectCodeFromPjl", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientRawPrintBufferSize
        {
            get { return GetDb("ClientRawPrintBufferSize", (int)(0x00080000)); }
            set { SetDb("ClientRawPrintBufferSize", value); }
        }

        [ClientConfig]
        public static int ClientRawPrintCloseTimeout
        {
            get { return GetDb("ClientRawPrintCloseTimeout", (int)(-1)); }
            set { SetDb("ClientRawPrintCloseTimeout", value); }
        }

        [ClientConfig]
        public static int ClientRawPrintSendBufferSize
        {
            get { return GetDb("ClientRawPrintSendBufferSize", (int)(0x00010000)); }
            set { SetDb("ClientRawPrintSendBufferSize", value); }
        }

        [ClientConfig]
        public static bool ClientRawPrintSocketShutDown
        {
            get { return GetDb("ClientRawPrintSocketShutDown", 0) == 1; }
            set { SetDb("ClientRawPrintSocketShutDown", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientRawTestTimeout
        {
            get { return GetDb("ClientRawTestTimeout", (int)(5000)); }
            set { SetDb("ClientRawTestTimeout", value); }
        }

        [ClientConfig]
        public static bool ClientServiceEnabled
        {
            get { return GetDb("ClientServiceEnabled", 1) == 1; }
            set { SetDb("ClientServiceEnabled", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int ClientStartCheckInterval
        {
            get { return GetDb("ClientStartCheckInterval", (int)(60)); }
            set { SetDb("ClientStartCheckInterval", value); }
        }

        [ClientConfig]
        public static int ClientWaitForErrorTime
        {
            get { return GetDb("ClientWaitForErrorTime", (int)(30000)); }
            set { SetDb("ClientWaitForErrorTime", value); }
        }

        [ClientConfig]
        public static bool ClientWriteAllPrintJobsToHDD
        {
            get { return GetDb("ClientWriteAllPrintJobsToHDD", 0) == 1; }
            set { SetDb("ClientWriteAllPrintJobsToHDD", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientWriteAllPrintJobsToHDD2
        {
            get { return GetDb("ClientWriteAllPrintJobsToHDD2", 0) == 1; }
            set { SetDb("ClientWriteAllPrintJobsToHDD2", value ? 1 : 0); }
        }

        [ClientConfig]
        public static string ClientWriteAllPrintJobsToHddDirectory
        {
            get { return GetDb("ClientWriteAllPrintJobsToHddDirectory", string.Empty); }
            set { SetDb("ClientWriteAllPrintJobsToHddDirectory", value ?? string.Empty); }
        }

        [ClientConfig]
        public static bool ClientXpsConvertToPdf
        {
            get { return GetDb("ClientXpsConvertToPdf", 1) == 1; }
            set { SetDb("ClientXpsConvertToPdf", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool ClientXpsFastAnalysis
        {
            get { return GetDb("ClientXpsFastAnalysis", 1) == 1; }
            set { SetDb("ClientXpsFastAnalysis", value ? 1 : 0); }
        }

        public static string CloudAsposeModuleAddress
        {
            get { return GetDb("CloudAsposeModuleAddress", string.Empty); }
            set { SetDb("CloudAsposeModuleAddress", value ?? string.Empty); }
        }

        public static int CloudHealthStatusRequestTimeoutSeconds
        {
            get { return GetDb("CloudHealthStatusRequestTimeoutSeconds", (int)(10)); }
            set { SetDb("CloudHealthStatusRequestTimeoutSeconds", value); }
        }

        public static string CloudIppPrintPreviewAddress
        {
            get { return GetDb("CloudIppPrintPreviewAddress", string.Empty); }
            set { SetDb("CloudIppPrintPreviewAddress", value ?? string.Empty); }
        }

        /// <summary>
        /// Held in memory (off unless set), as the PrinterManager's: the start-config path depends on it, so
        /// neither the start file nor the database (whose errors are logged, and logging reads the start file)
        /// can hold it without the one read calling itself.
        /// </summary>
        public static bool CloudMode { get; set; }

        public static string CloudReportGeneratorAddress
        {
            get { return GetDb("CloudReportGeneratorAddress", string.Empty); }
            set { SetDb("CloudReportGeneratorAddress", value ?? string.Empty); }
        }

        public static string CloudTimeZone
        {
            get { return GetDb("CloudTimeZone", string.Empty); }
            set { SetDb("CloudTimeZone", value ?? string.Empty); }
        }

        public static string CsvImportUserFile
        {
            get { return GetDb("CsvImportUserFile", string.Empty); }
            set { SetDb("CsvImportUserFile", value ?? string.Empty); }
        }

        public static string CsvReportDelimiterSymbol
        {
            get { return GetDb("CsvReportDelimiterSymbol", ";"); }
            set { SetDb("CsvReportDelimiterSymbol", value ?? string.Empty); }
        }

        public static string CurrencyDecimalSymbol
        {
            get { return GetDb("CurrencyDecimalSymbol", ","); }
            set { SetDb("CurrencyDecimalSymbol", value ?? string.Empty); }
        }

        public static int CurrencyDigitsAfterDecimal
        {
            get { return GetDb("CurrencyDigitsAfterDecimal", (int)(2)); }
            set { SetDb("CurrencyDigitsAfterDecimal", value); }
        }

        public static bool CurrencyFormatUsage
        {
            get { return GetDb("CurrencyFormatUsage", 0) == 1; }
            set { SetDb("CurrencyFormatUsage", value ? 1 : 0); }
        }

        public static int CurrencyNegativePattern
        {
            get { return GetDb("CurrencyNegativePattern", (int)(8)); }
            set { SetDb("CurrencyNegativePattern", value); }
        }

        public static int CurrencyPositivePattern
        {
            get { return GetDb("CurrencyPositivePattern", (int)(3)); }
            set { SetDb("CurrencyPositivePattern", value); }
        }

        public static string CurrencySymbol
        {
            get { return GetDb("CurrencySymbol", "€"); }
            set { SetDb("CurrencySymbol", value ?? string.Empty); }
        }

        public static string CustomHomeDir
        {
            get { return GetDb("CustomHomeDir", string.Empty); }
            set { SetDb("CustomHomeDir", value ?? string.Empty); }
        }

        public static long DalvoViaKeepAliveTimeout
        {
            get { return GetDb("DalvoViaKeepAliveTimeout", (long)(60000)); }
            set { SetDb("DalvoViaKeepAliveTimeout", value); }
        }

        public static int DataManagerPort
        {
            get { return GetDb("DataManagerPort", (int)(11030)); }
            set { SetDb("DataManagerPort", value); }
        }

        public static string DatePattern
        {
            get { return GetDb("DatePattern", "dd.MM.yyyy"); }
            set { SetDb("DatePattern", value ?? string.Empty); }
        }

        public static bool DbWatchdog
        {
            get { return GetDb("DbWatchdog", 1) == 1; }
            set { SetDb("DbWatchdog", value ? 1 : 0); }
        }

        public static bool DebugAutoConfig1
        {
            get { return GetDb("DebugAutoConfig1", 0) == 1; }
            set { SetDb("DebugAutoConfig1", value ? 1 : 0); }
        }

        public static bool DebugAutoConfig2
        {
            get { return GetDb("DebugAutoConfig2", 0) == 1; }
            set { SetDb("DebugAutoConfig2", value ? 1 : 0); }
        }

        public static bool DebugAutoConfig3
        {
            get { return GetDb("DebugAutoConfig3", 0) == 1; }
            set { SetDb("DebugAutoConfig3", value ? 1 : 0); }
        }

        public static bool DebugLdap
        {
            get { return GetDb("DebugLdap", 0) == 1; }
            set { SetDb("DebugLdap", value ? 1 : 0); }
        }

        public static bool DebugLdapSsl
        {
            get { return GetDb("DebugLdapSsl", 0) == 1; }
            set { SetDb("DebugLdapSsl", value ? 1 : 0); }
        }

        public static bool DebugOutputManagement
        {
            get { return GetDb("DebugOutputManagement", 0) == 1; }
            set { SetDb("DebugOutputManagement", value ? 1 : 0); }
        }

        public static int DebugOutputManagementTimeout
        {
            get { return GetDb("DebugOutputManagementTimeout", (int)(1000)); }
            set { SetDb("DebugOutputManagementTimeout", value); }
        }

        public static bool DebugPrintPreview
        {
            get { return GetDb("DebugPrintPreview", 0) == 1; }
            set { SetDb("DebugPrintPreview", value ? 1 : 0); }
        }

        public static bool DebugPrintSelect
        {
            get { return GetDb("DebugPrintSelect", 0) == 1; }
            set { SetDb("DebugPrintSelect", value ? 1 : 0); }
        }

        public static bool DebugProcessWorkflows
        {
            get { return GetDb("DebugProcessWorkflows", 0) == 1; }
            set { SetDb("DebugProcessWorkflows", value ? 1 : 0); }
        }

        public static bool DefaultLanguageEnglish
        {
            get { return GetDb("DefaultLanguageEnglish", 0) == 1; }
            set { SetDb("DefaultLanguageEnglish", value ? 1 : 0); }
        }

        public static PaperFormat DefaultPaperFormat
        {
            get { return (PaperFormat)GetDb("DefaultPaperFormat", (int)PaperFormat.A4); }
            set { SetDb("DefaultPaperFormat", (int)value); }
        }

        public static int DeleteEventLogsAfterHours
        {
            get { return GetDb("DeleteEventLogsAfterHours", (int)(24 * 30)); }
            set { SetDb("DeleteEventLogsAfterHours", value); }
        }

        public static int DeleteNotificationsAfterHours
        {
            get { return GetDb("DeleteNotificationsAfterHours", (int)(24 * 7)); }
            set { SetDb("DeleteNotificationsAfterHours", value); }
        }

        public static string DemoDeviceIp
        {
            get { return GetDb("DemoDeviceIp", string.Empty); }
            set { SetDb("DemoDeviceIp", value ?? string.Empty); }
        }

        public static bool DemoServer
        {
            get { return GetDb("DemoServer", 0) == 1; }
            set { SetDb("DemoServer", value ? 1 : 0); }
        }

        public static string DemoUser
        {
            get { return GetDb("DemoUser", string.Empty); }
            set { SetDb("DemoUser", value ?? string.Empty); }
        }

        public static bool DevelopmentMode
        {
            get { return GetFile("DevelopmentMode", 0) == 1; }
            set { SetFile("DevelopmentMode", value ? 1 : 0); }
        }

        public static bool DevelopmentModeAC
        {
            get { return GetDb("DevelopmentModeAC", 0) == 1; }
            set { SetDb("DevelopmentModeAC", value ? 1 : 0); }
        }

        public static bool DevelopmentModeDH
        {
            get { return GetDb("DevelopmentModeDH", 0) == 1; }
            set { SetDb("DevelopmentModeDH", value ? 1 : 0); }
        }

        public static bool DevelopmentModeEwb2IP
        {
            get { return GetDb("DevelopmentModeEwb2IP", 0) == 1; }
            set { SetDb("DevelopmentModeEwb2IP", value ? 1 : 0); }
        }

        public static bool DevelopmentModeIP
        {
            get { return GetDb("DevelopmentModeIP", 0) == 1; }
            set { SetDb("DevelopmentModeIP", value ? 1 : 0); }
        }

        public static string DevelopmentModeSpecial
        {
            get { return GetDb("DevelopmentModeSpecial", string.Empty); }
            set { SetDb("DevelopmentModeSpecial", value ?? string.Empty); }
        }

        public static int DeviceHealthInterval
        {
            get { return GetDb("DeviceHealthInterval", (int)(300)); }
            set { SetDb("DeviceHealthInterval", value); }
        }

        public static string DirectPrintingCheckDeviceErrorCodes
        {
            get { return GetDb("DirectPrintingCheckDeviceErrorCodes", string.Empty); }
            set { SetDb("DirectPrintingCheckDeviceErrorCodes", value ?? string.Empty); }
        }

        public static bool DirectPrintingCheckDeviceSnmp
        {
            get { return GetDb("DirectPrintingCheckDeviceSnmp", 0) == 1; }
            set { SetDb("DirectPrintingCheckDeviceSnmp", value ? 1 : 0); }
        }

        public static bool DirectPrintOnDevice
        {
            get { return GetDb("DirectPrintOnDevice", 0) == 1; }
            set { SetDb("DirectPrintOnDevice", value ? 1 : 0); }
        }

        public static bool DirectQueueIgnoreLowErrors
        {
            get { return GetDb("DirectQueueIgnoreLowErrors", 0) == 1; }
            set { SetDb("DirectQueueIgnoreLowErrors", value ? 1 : 0); }
        }

        public static int DomainAuthenticationDebugSleep
        {
            get { return GetDb("DomainAuthenticationDebugSleep", (int)(0)); }
            set { SetDb("DomainAuthenticationDebugSleep", value); }
        }

        public static bool DomainAuthenticationExtraLogging
        {
            get { return GetDb("DomainAuthenticationExtraLogging", 0) == 1; }
            set { SetDb("DomainAuthenticationExtraLogging", value ? 1 : 0); }
        }

        public static bool DomainAuthenticationPrecomputeGroups
        {
            get { return GetDb("DomainAuthenticationPrecomputeGroups", 0) == 1; }
            set { SetDb("DomainAuthenticationPrecomputeGroups", value ? 1 : 0); }
        }

        public static bool DomainImportFiltersUseAnd
        {
            get { return GetDb("DomainImportFiltersUseAnd", 0) == 1; }
            set { SetDb("DomainImportFiltersUseAnd", value ? 1 : 0); }
        }

        public static List<string> DomainOfLoginNames
        {
            get { return GetJson("DomainOfLoginNames", new List<string>()); }
            set { SetJson("DomainOfLoginNames", value); }
        }

        public static bool DomainOfLoginNamesInitialized
        {
            get { return GetDb("DomainOfLoginNamesInitialized", 0) == 1; }
            set { SetDb("DomainOfLoginNamesInitialized", value ? 1 : 0); }
        }

        public static bool DomainUseCompany
        {
            get { return GetDb("DomainUseCompany", 0) == 1; }
            set { SetDb("DomainUseCompany", value ? 1 : 0); }
        }

        public static bool DomainUserAutoCreate
        {
            get { return GetDb("DomainUserAutoCreate", 0) == 1; }
            set { SetDb("DomainUserAutoCreate", value ? 1 : 0); }
        }

        public static bool DomainUserSyncDept
        {
            get { return GetDb("DomainUserSyncDept", 0) == 1; }
            set { SetDb("DomainUserSyncDept", value ? 1 : 0); }
        }

        public static bool DontRecordDocumentNames
        {
            get { return GetDb("DontRecordDocumentNames", 0) == 1; }
            set { SetDb("DontRecordDocumentNames", value ? 1 : 0); }
        }

        public static bool DontRecordUserNames
        {
            get { return GetDb("DontRecordUserNames", 0) == 1; }
            set { SetDb("DontRecordUserNames", value ? 1 : 0); }
        }

        public static string DrawerPaperConfigAllDrawers
        {
            get { return GetDb("DrawerPaperConfigAllDrawers", string.Empty); }
            set { SetDb("DrawerPaperConfigAllDrawers", value ?? string.Empty); }
        }

        public static string DrawerPaperConfigAllPaperSizes
        {
            get { return GetDb("DrawerPaperConfigAllPaperSizes", string.Empty); }
            set { SetDb("DrawerPaperConfigAllPaperSizes", value ?? string.Empty); }
        }

        public static string DrawerPaperConfigAllPaperTypes
        {
            get { return GetDb("DrawerPaperConfigAllPaperTypes", string.Empty); }
            set { SetDb("DrawerPaperConfigAllPaperTypes", value ?? string.Empty); }
        }

        public static string DrawerPaperConfigAllScalingTypes
        {
            get { return GetDb("DrawerPaperConfigAllScalingTypes", string.Empty); }
            set { SetDb("DrawerPaperConfigAllScalingTypes", value ?? string.Empty); }
        }

        public static EbnDisplayMode EbnDisplayModeDefault
        {
            get { return (EbnDisplayMode)GetDb("EbnDisplayModeDefault", (int)EbnDisplayMode.DARK); }
            set { SetDb("EbnDisplayModeDefault", (int)value); }
        }

        public static List<PaperFormat> EbxLargeFormats
        {
            get { return GetJson("EbxLargeFormats", new List<PaperFormat> { PaperFormat.A3 }); }
            set { SetJson("EbxLargeFormats", value); }
        }

        public static bool EbxOnlyPrintDirectly
        {
            get { return GetDb("EbxOnlyPrintDirectly", 0) == 1; }
            set { SetDb("EbxOnlyPrintDirectly", value ? 1 : 0); }
        }

        public static int EbxSessionLifetimeHours
        {
            get { return GetDb("EbxSessionLifetimeHours", (int)(24)); }
            set { SetDb("EbxSessionLifetimeHours", value); }
        }

        public static long EbxSessionTimeout
        {
            get { return GetDb("EbxSessionTimeout", (long)(60000)); }
            set { SetDb("EbxSessionTimeout", value); }
        }

        public static bool EbxUseUserNameFromPjlHeaderFirst
        {
            get { return GetDb("EbxUseUserNameFromPjlHeaderFirst", 0) == 1; }
            set { SetDb("EbxUseUserNameFromPjlHeaderFirst", value ? 1 : 0); }
        }

        public static double EcoValueElectricity
        {
            get { return GetDb("EcoValueElectricity", (double)(0.0025)); }
            set { SetDb("EcoValueElectricity", value); }
        }

        public static double EcoValueKGC02
        {
            get { return GetDb("EcoValueKGC02", (double)(0.005)); }
            set { SetDb("EcoValueKGC02", value); }
        }

        public static double EcoValueWater
        {
            get { return GetDb("EcoValueWater", (double)(0.01)); }
            set { SetDb("EcoValueWater", value); }
        }

        public static double EcoValueWood
        {
            get { return GetDb("EcoValueWood", (double)(0.005)); }
            set { SetDb("EcoValueWood", value); }
        }

        public static string EmailAdmin
        {
            get { return GetDb("EmailAdmin", string.Empty); }
            set { SetDb("EmailAdmin", value ?? string.Empty); }
        }

        public static string EmailDomain
        {
            get { return GetDb("EmailDomain", string.Empty); }
            set { SetDb("EmailDomain", value ?? string.Empty); }
        }

        public static string EmailFooter
        {
            get { return GetDb("EmailFooter", string.Empty); }
            set { SetDb("EmailFooter", value ?? string.Empty); }
        }

        public static MailAddress EmailFrom
        {
            // Callers read .Address and send with it: while no sender is set, this one.
            get { return GetMailAddress("EmailFrom") ?? new MailAddress("noreply@localhost"); }
            set { SetDb("EmailFrom", value == null ? string.Empty : value.ToString()); }
        }

        public static string EmailSubject
        {
            get { return GetDb("EmailSubject", "Notification"); }
            set { SetDb("EmailSubject", value ?? string.Empty); }
        }

        public static bool EnablePinAuth
        {
            get { return GetDb("EnablePinAuth", 0) == 1; }
            set { SetDb("EnablePinAuth", value ? 1 : 0); }
        }

        public static bool EnablePrintPreview
        {
            get { return GetDb("EnablePrintPreview", 0) == 1; }
            set { SetDb("EnablePrintPreview", value ? 1 : 0); }
        }

        public static string EncrpytRecordPassword1
        {
            get { return GetDb("EncrpytRecordPassword1", string.Empty); }
            set { SetDb("EncrpytRecordPassword1", value ?? string.Empty); }
        }

        public static string EncrpytRecordPassword2
        {
            get { return GetDb("EncrpytRecordPassword2", string.Empty); }
            set { SetDb("EncrpytRecordPassword2", value ?? string.Empty); }
        }

        public static bool EncrpytRecordUserNames
        {
            get { return GetDb("EncrpytRecordUserNames", 0) == 1; }
            set { SetDb("EncrpytRecordUserNames", value ? 1 : 0); }
        }

        public static bool EncryptRecordDocumentNames
        {
            get { return GetDb("EncryptRecordDocumentNames", 0) == 1; }
            set { SetDb("EncryptRecordDocumentNames", value ? 1 : 0); }
        }

        public static bool EntraIdGroupsActive
        {
            get { return GetDb("EntraIdGroupsActive", 0) == 1; }
            set { SetDb("EntraIdGroupsActive", value ? 1 : 0); }
        }

        public static bool EntraIdGroupsDisabled
        {
            get { return GetDb("EntraIdGroupsDisabled", 0) == 1; }
            set { SetDb("EntraIdGroupsDisabled", value ? 1 : 0); }
        }

        /// <summary>
        /// Binary uploads are read through this encoding, so it must map every byte to one char.
        /// </summary>
        public static Encoding EnvironmentDefaultEncoding
        {
            get { return Encoding.GetEncoding("ISO-8859-1"); }
        }

        public static int EsfCardAssignTimeout
        {
            get { return GetDb("EsfCardAssignTimeout", (int)(60000)); }
            set { SetDb("EsfCardAssignTimeout", value); }
        }

        public static int EsfInitDeviceTimeout
        {
            get { return GetDb("EsfInitDeviceTimeout", (int)(60)); }
            set { SetDb("EsfInitDeviceTimeout", value); }
        }

        public static List<PaperFormat> EsfLargeFormats
        {
            get { return GetJson("EsfLargeFormats", new List<PaperFormat> { PaperFormat.A3 }); }
            set { SetJson("EsfLargeFormats", value); }
        }

        public static int EsfUpdateDeviceSuppliesIntervalMinutes
        {
            get { return GetDb("EsfUpdateDeviceSuppliesIntervalMinutes", (int)(60)); }
            set { SetDb("EsfUpdateDeviceSuppliesIntervalMinutes", value); }
        }

        public static bool Ewb2Https
        {
            get { return GetDb("Ewb2Https", 0) == 1; }
            set { SetDb("Ewb2Https", value ? 1 : 0); }
        }

        public static int Ewb2Port
        {
            get { return GetDb("Ewb2Port", (int)(11094)); }
            set { SetDb("Ewb2Port", value); }
        }

        public static List<Ewb2Special> Ewb2SpecialActions
        {
            get { return GetJson("Ewb2SpecialActions", new List<Ewb2Special>()); }
            set { SetJson("Ewb2SpecialActions", value); }
        }

        public static List<Ewb2Special> Ewb2SpecialGetSettings
        {
            get { return GetJson("Ewb2SpecialGetSettings", new List<Ewb2Special>()); }
            set { SetJson("Ewb2SpecialGetSettings", value); }
        }

        public static List<Ewb2Special> Ewb2SpecialSetSettings
        {
            get { return GetJson("Ewb2SpecialSetSettings", new List<Ewb2Special>()); }
            set { SetJson("Ewb2SpecialSetSettings", value); }
        }

        public static bool Ewb2StaticInfoExtraLogging
        {
            get { return GetDb("Ewb2StaticInfoExtraLogging", 0) == 1; }
            set { SetDb("Ewb2StaticInfoExtraLogging", value ? 1 : 0); }
        }

        public static bool Ewb2WorkflowExtraLogging
        {
            get { return GetDb("Ewb2WorkflowExtraLogging", 0) == 1; }
            set { SetDb("Ewb2WorkflowExtraLogging", value ? 1 : 0); }
        }

        public static string EwbLogging
        {
            get { return GetDb("EwbLogging", "Info"); }
            set { SetDb("EwbLogging", value ?? string.Empty); }
        }

        public static bool EwbShowUserAgentAtError
        {
            get { return GetDb("EwbShowUserAgentAtError", 0) == 1; }
            set { SetDb("EwbShowUserAgentAtError", value ? 1 : 0); }
        }

        public static bool ExpireWarningLicense
        {
            get { return GetDb("ExpireWarningLicense", 1) == 1; }
            set { SetDb("ExpireWarningLicense", value ? 1 : 0); }
        }

        public static bool ExpireWarningTrial
        {
            get { return GetDb("ExpireWarningTrial", 1) == 1; }
            set { SetDb("ExpireWarningTrial", value ? 1 : 0); }
        }

        public static bool ForceDemoMode
        {
            get { return GetDb("ForceDemoMode", 0) == 1; }
            set { SetDb("ForceDemoMode", value ? 1 : 0); }
        }

        public static string ForceDeviceNoColorRole
        {
            get { return GetDb("ForceDeviceNoColorRole", string.Empty); }
            set { SetDb("ForceDeviceNoColorRole", value ?? string.Empty); }
        }

        public static string ForceEb3IpAddresses
        {
            get { return GetDb("ForceEb3IpAddresses", string.Empty); }
            set { SetDb("ForceEb3IpAddresses", value ?? string.Empty); }
        }

        public static string ForceEb4IpAddresses
        {
            get { return GetDb("ForceEb4IpAddresses", string.Empty); }
            set { SetDb("ForceEb4IpAddresses", value ?? string.Empty); }
        }

        public static string ForceEbnIpAddresses
        {
            get { return GetDb("ForceEbnIpAddresses", string.Empty); }
            set { SetDb("ForceEbnIpAddresses", value ?? string.Empty); }
        }

        public static bool ForceEssential
        {
            get { return GetDb("ForceEssential", 0) == 1; }
            set { SetDb("ForceEssential", value ? 1 : 0); }
        }

        public static int ForceMaxQueues
        {
            get { return GetDb("ForceMaxQueues", (int)(0)); }
            set { SetDb("ForceMaxQueues", value); }
        }

        public static bool FullscreenMode
        {
            get { return GetDb("FullscreenMode", 0) == 1; }
            set { SetDb("FullscreenMode", value ? 1 : 0); }
        }

        public static bool FullscreenModeUserportal
        {
            get { return GetDb("FullscreenModeUserportal", 0) == 1; }
            set { SetDb("FullscreenModeUserportal", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool GatewayEnabled
        {
            get { return GetDb("GatewayEnabled", 1) == 1; }
            set { SetDb("GatewayEnabled", value ? 1 : 0); }
        }

        [ClientConfig]
        public static bool GatewayExtraLogging
        {
            get { return GetDb("GatewayExtraLogging", 0) == 1; }
            set { SetDb("GatewayExtraLogging", value ? 1 : 0); }
        }

        [ClientConfig]
        public static int GatewayIsAliveTimeWait
        {
            get { return GetDb("GatewayIsAliveTimeWait", (int)(1000)); }
            set { SetDb("GatewayIsAliveTimeWait", value); }
        }

        [ClientConfig]
        public static int GatewayIsAliveTimeWaitTries
        {
            get { return GetDb("GatewayIsAliveTimeWaitTries", (int)(3)); }
            set { SetDb("GatewayIsAliveTimeWaitTries", value); }
        }

        [ClientConfig]
        public static double GatewayLongPollSleep
        {
            get { return GetDb("GatewayLongPollSleep", (double)(30000.0)); }
            set { SetDb("GatewayLongPollSleep", value); }
        }

        [ClientConfig]
        public static int GatewayOperationCleanerInterval
        {
            get { return GetDb("GatewayOperationCleanerInterval", (int)(60000)); }
            set { SetDb("GatewayOperationCleanerInterval", value); }
        }

        [ClientConfig]
        public static int GatewayOperationCleanerTime
        {
            get { return GetDb("GatewayOperationCleanerTime", (int)(600000)); }
            set { SetDb("GatewayOperationCleanerTime", value); }
        }

        [ClientConfig]
        public static int GatewayPort
        {
            get { return GetDb("GatewayPort", (int)(11092)); }
            set { SetDb("GatewayPort", value); }
        }

        [ClientConfig]
        public static int GatewayWaitForErrorTime
        {
            get { return GetDb("GatewayWaitForErrorTime", (int)(30000)); }
            set { SetDb("GatewayWaitForErrorTime", value); }
        }

        public static bool HpAutoConfigInstallCopy
        {
            get { return GetDb("HpAutoConfigInstallCopy", 1) == 1; }
            set { SetDb("HpAutoConfigInstallCopy", value ? 1 : 0); }
        }

        public static bool HpAutoConfigInstallPrint
        {
            get { return GetDb("HpAutoConfigInstallPrint", 1) == 1; }
            set { SetDb("HpAutoConfigInstallPrint", value ? 1 : 0); }
        }

        public static bool HpAutoConfigInstallScan
        {
            get { return GetDb("HpAutoConfigInstallScan", 1) == 1; }
            set { SetDb("HpAutoConfigInstallScan", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveApps
        {
            get { return GetDb("HpAutoConfigRemoveApps", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveApps", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveAuthenticationAgents
        {
            get { return GetDb("HpAutoConfigRemoveAuthenticationAgents", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveAuthenticationAgents", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveOwnApps
        {
            get { return GetDb("HpAutoConfigRemoveOwnApps", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveOwnApps", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveOwnAuthenticationAgents
        {
            get { return GetDb("HpAutoConfigRemoveOwnAuthenticationAgents", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveOwnAuthenticationAgents", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveOwnStatisticsAgents
        {
            get { return GetDb("HpAutoConfigRemoveOwnStatisticsAgents", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveOwnStatisticsAgents", value ? 1 : 0); }
        }

        public static bool HpAutoConfigRemoveStatisticsAgents
        {
            get { return GetDb("HpAutoConfigRemoveStatisticsAgents", 0) == 1; }
            set { SetDb("HpAutoConfigRemoveStatisticsAgents", value ? 1 : 0); }
        }

        public static string HpCardVendorProductId
        {
            get { return GetDb("HpCardVendorProductId", string.Empty); }
            set { SetDb("HpCardVendorProductId", value ?? string.Empty); }
        }

        public static bool HpCheckCostsBeforePrint
        {
            get { return GetDb("HpCheckCostsBeforePrint", 0) == 1; }
            set { SetDb("HpCheckCostsBeforePrint", value ? 1 : 0); }
        }

        public static ushort HpConnectionTimeout
        {
            get { return (ushort)GetDb("HpConnectionTimeout", (int)10000); }
            set { SetDb("HpConnectionTimeout", (int)value); }
        }

        public static bool HpDeviceDefaultOptionsEditable
        {
            get { return GetDb("HpDeviceDefaultOptionsEditable", 0) == 1; }
            set { SetDb("HpDeviceDefaultOptionsEditable", value ? 1 : 0); }
        }

        public static int HpOxpPort
        {
            get { return GetDb("HpOxpPort", (int)(11095)); }
            set { SetDb("HpOxpPort", value); }
        }

        public static bool HpOxpSsl
        {
            get { return GetDb("HpOxpSsl", 0) == 1; }
            set { SetDb("HpOxpSsl", value ? 1 : 0); }
        }

        public static bool HpPanelChangeAutoConfig
        {
            get { return GetDb("HpPanelChangeAutoConfig", 0) == 1; }
            set { SetDb("HpPanelChangeAutoConfig", value ? 1 : 0); }
        }

        public static bool HpPanelHttps
        {
            get { return GetDb("HpPanelHttps", 0) == 1; }
            set { SetDb("HpPanelHttps", value ? 1 : 0); }
        }

        public static int HpPanelPort
        {
            get { return GetDb("HpPanelPort", (int)(11096)); }
            set { SetDb("HpPanelPort", value); }
        }

        public static int HpPingTimeout
        {
            get { return GetDb("HpPingTimeout", (int)(1000)); }
            set { SetDb("HpPingTimeout", value); }
        }

        public static bool HpRemotePanelEnabled
        {
            get { return GetDb("HpRemotePanelEnabled", 0) == 1; }
            set { SetDb("HpRemotePanelEnabled", value ? 1 : 0); }
        }

        public static ushort HpResponseTimeout
        {
            get { return (ushort)GetDb("HpResponseTimeout", (int)30000); }
            set { SetDb("HpResponseTimeout", (int)value); }
        }

        public static ushort HpRetries
        {
            get { return (ushort)GetDb("HpRetries", (int)3); }
            set { SetDb("HpRetries", (int)value); }
        }

        public static ushort HpRetryInterval
        {
            get { return (ushort)GetDb("HpRetryInterval", (int)1000); }
            set { SetDb("HpRetryInterval", (int)value); }
        }

        public static int HpScanCanceledWaitDeleteHpJob
        {
            get { return GetDb("HpScanCanceledWaitDeleteHpJob", (int)(5000)); }
            set { SetDb("HpScanCanceledWaitDeleteHpJob", value); }
        }

        public static int HpScanLogoutAgainWait
        {
            get { return GetDb("HpScanLogoutAgainWait", (int)(5000)); }
            set { SetDb("HpScanLogoutAgainWait", value); }
        }

        public static bool HpServiceHttps
        {
            get { return GetDb("HpServiceHttps", 0) == 1; }
            set { SetDb("HpServiceHttps", value ? 1 : 0); }
        }

        public static int HpServicePort
        {
            get { return GetDb("HpServicePort", (int)(11097)); }
            set { SetDb("HpServicePort", value); }
        }

        public static double HpSessionErrorTimeout
        {
            get { return GetDb("HpSessionErrorTimeout", (double)(10000.0)); }
            set { SetDb("HpSessionErrorTimeout", value); }
        }

        public static int HpSessionLifetimeInterval
        {
            get { return GetDb("HpSessionLifetimeInterval", (int)(60000)); }
            set { SetDb("HpSessionLifetimeInterval", value); }
        }

        public static int HpSessionLifetimeSeconds
        {
            get { return GetDb("HpSessionLifetimeSeconds", (int)(3600)); }
            set { SetDb("HpSessionLifetimeSeconds", value); }
        }

        public static double HpStopJobTimeout
        {
            get { return GetDb("HpStopJobTimeout", (double)(30000.0)); }
            set { SetDb("HpStopJobTimeout", value); }
        }

        public static bool HpUpdateAllPermissionsBackground
        {
            get { return GetDb("HpUpdateAllPermissionsBackground", 0) == 1; }
            set { SetDb("HpUpdateAllPermissionsBackground", value ? 1 : 0); }
        }

        public static bool HpUsePing
        {
            get { return GetDb("HpUsePing", 1) == 1; }
            set { SetDb("HpUsePing", value ? 1 : 0); }
        }

        public static bool HpWaitForJobsToFinish
        {
            get { return GetDb("HpWaitForJobsToFinish", 0) == 1; }
            set { SetDb("HpWaitForJobsToFinish", value ? 1 : 0); }
        }

        public static double HpWelcomeScreenTimeout
        {
            get { return GetDb("HpWelcomeScreenTimeout", (double)(10.0)); }
            set { SetDb("HpWelcomeScreenTimeout", value); }
        }

        public static int HttpPort
        {
            get { return GetDb("HttpPort", (int)(11080)); }
            set { SetDb("HttpPort", value); }
        }

        public static int HttpPortUserPortal
        {
            get { return GetDb("HttpPortUserPortal", (int)(11081)); }
            set { SetDb("HttpPortUserPortal", value); }
        }

        public static bool IgnoreCaseAtUserSyncForNameAndUpn
        {
            get { return GetDb("IgnoreCaseAtUserSyncForNameAndUpn", 0) == 1; }
            set { SetDb("IgnoreCaseAtUserSyncForNameAndUpn", value ? 1 : 0); }
        }

        public static bool IgnoreEbCloudAppVersionOnLogin
        {
            get { return GetDb("IgnoreEbCloudAppVersionOnLogin", 0) == 1; }
            set { SetDb("IgnoreEbCloudAppVersionOnLogin", value ? 1 : 0); }
        }

        public static bool IgnoreEsfAppVersionOnLogin
        {
            get { return GetDb("IgnoreEsfAppVersionOnLogin", 0) == 1; }
            set { SetDb("IgnoreEsfAppVersionOnLogin", value ? 1 : 0); }
        }

        public static string IpAddress
        {
            get { return GetDb("IpAddress", string.Empty); }
            set { SetDb("IpAddress", value ?? string.Empty); }
        }

        public static string IpAddressExternal
        {
            get { return GetDb("IpAddressExternal", string.Empty); }
            set { SetDb("IpAddressExternal", value ?? string.Empty); }
        }

        public static string IppInstallerAddDebugString
        {
            get { return GetDb("IppInstallerAddDebugString", string.Empty); }
            set { SetDb("IppInstallerAddDebugString", value ?? string.Empty); }
        }

        public static bool KeepOtherSubscribes
        {
            get { return GetDb("KeepOtherSubscribes", 0) == 1; }
            set { SetDb("KeepOtherSubscribes", value ? 1 : 0); }
        }

        public static bool KeepReportFiles
        {
            get { return GetDb("KeepReportFiles", 0) == 1; }
            set { SetDb("KeepReportFiles", value ? 1 : 0); }
        }

        public static Lang Language
        {
            get { return (Lang)GetDb("Language", "en"); }
            set { SetDb("Language", value == null ? "en" : value.ToString()); }
        }

        public static string LdapAdminName
        {
            get { return GetDb("LdapAdminName", "cn=admin"); }
            set { SetDb("LdapAdminName", value ?? string.Empty); }
        }

        public static string LdapAdminPass
        {
            get { return GetDb("LdapAdminPass", string.Empty); }
            set { SetDb("LdapAdminPass", value ?? string.Empty); }
        }

        public static string LdapBaseDN
        {
            get { return GetDb("LdapBaseDN", string.Empty); }
            set { SetDb("LdapBaseDN", value ?? string.Empty); }
        }

        public static int LdapDetectUserOrJobTime
        {
            get { return GetDb("LdapDetectUserOrJobTime", (int)(10000)); }
            set { SetDb("LdapDetectUserOrJobTime", value); }
        }

        public static string LdapName
        {
            get { return GetDb("LdapName", "quaravan"); }
            set { SetDb("LdapName", value ?? string.Empty); }
        }

        public static int LdapPortNoSsl
        {
            get { return GetDb("LdapPortNoSsl", (int)(389)); }
            set { SetDb("LdapPortNoSsl", value); }
        }

        public static int LdapPortSsl
        {
            get { return GetDb("LdapPortSsl", (int)(636)); }
            set { SetDb("LdapPortSsl", value); }
        }

        public static int LexmarkServicePort
        {
            get { return GetDb("LexmarkServicePort", (int)(11098)); }
            set { SetDb("LexmarkServicePort", value); }
        }

        public static byte[] LexmarkSslCertificate
        {
            get { return GetDb<byte[]>("LexmarkSslCertificate", null); }
            set { SetDb("LexmarkSslCertificate", value); }
        }

        public static string License
        {
            get { return GetDb("License", string.Empty); }
            set { SetDb("License", value ?? string.Empty); }
        }

        public static bool LocalCloudMode
        {
            get { return GetDb("LocalCloudMode", 0) == 1; }
            set { SetDb("LocalCloudMode", value ? 1 : 0); }
        }

        public static bool LocalLicenseServer
        {
            get { return GetDb("LocalLicenseServer", 0) == 1; }
            set { SetDb("LocalLicenseServer", value ? 1 : 0); }
        }

        public static int LogDeleteAfterDays
        {
            get { return GetDb("LogDeleteAfterDays", (int)(30)); }
            set { SetDb("LogDeleteAfterDays", value); }
        }

        public static long LogDirMaxSize
        {
            get { return GetDb("LogDirMaxSize", (long)(200L * 1024 * 1024)); }
            set { SetDb("LogDirMaxSize", value); }
        }

        public static string LogEventsForIps
        {
            get { return GetDb("LogEventsForIps", string.Empty); }
            set { SetDb("LogEventsForIps", value ?? string.Empty); }
        }

        public static string LogFilter
        {
            get { return GetDb("LogFilter", string.Empty); }
            set { SetDb("LogFilter", value ?? string.Empty); }
        }

        public static bool LoginInitProcessWithBalanceAsThread
        {
            get { return GetDb("LoginInitProcessWithBalanceAsThread", 0) == 1; }
            set { SetDb("LoginInitProcessWithBalanceAsThread", value ? 1 : 0); }
        }

        public static bool LoginInitProcessWithoutBalanceAsThread
        {
            get { return GetDb("LoginInitProcessWithoutBalanceAsThread", 0) == 1; }
            set { SetDb("LoginInitProcessWithoutBalanceAsThread", value ? 1 : 0); }
        }

        public static LogLevelType LogLevel
        {
            get { return (LogLevelType)GetDb("LogLevel", (int)LogLevelType.Info); }
            set { SetDb("LogLevel", (int)value); }
        }

        public static long LogMaxCharsForBrowserLogBox
        {
            get { return GetDb("LogMaxCharsForBrowserLogBox", (long)(100000)); }
            set { SetDb("LogMaxCharsForBrowserLogBox", value); }
        }

        public static bool LogTrap
        {
            get { return GetDb("LogTrap", 0) == 1; }
            set { SetDb("LogTrap", value ? 1 : 0); }
        }

        public static string LookAndFeel
        {
            get { return GetDb("LookAndFeel", string.Empty); }
            set { SetDb("LookAndFeel", value ?? string.Empty); }
        }

        public static int MailPrintBlockWait
        {
            get { return GetDb("MailPrintBlockWait", (int)(60000)); }
            set { SetDb("MailPrintBlockWait", value); }
        }

        public static bool MailPrintDeleteMail
        {
            get { return GetDb("MailPrintDeleteMail", 1) == 1; }
            set { SetDb("MailPrintDeleteMail", value ? 1 : 0); }
        }

        public static int MailPrintExchangeOnlineTimeout
        {
            get { return GetDb("MailPrintExchangeOnlineTimeout", (int)(100000)); }
            set { SetDb("MailPrintExchangeOnlineTimeout", value); }
        }

        public static int MailPrintExchangeTimeout
        {
            get { return GetDb("MailPrintExchangeTimeout", (int)(100000)); }
            set { SetDb("MailPrintExchangeTimeout", value); }
        }

        public static bool MailPrintExtraLogging
        {
            get { return GetDb("MailPrintExtraLogging", 0) == 1; }
            set { SetDb("MailPrintExtraLogging", value ? 1 : 0); }
        }

        public static int MailPrintImapTimeout
        {
            get { return GetDb("MailPrintImapTimeout", (int)(100000)); }
            set { SetDb("MailPrintImapTimeout", value); }
        }

        public static int MailPrintMaxSlots
        {
            get { return GetDb("MailPrintMaxSlots", (int)(4)); }
            set { SetDb("MailPrintMaxSlots", value); }
        }

        public static bool MailPrintMultiThread
        {
            get { return GetDb("MailPrintMultiThread", 0) == 1; }
            set { SetDb("MailPrintMultiThread", value ? 1 : 0); }
        }

        public static int MailPrintPop3Timeout
        {
            get { return GetDb("MailPrintPop3Timeout", (int)(100000)); }
            set { SetDb("MailPrintPop3Timeout", value); }
        }

        public static bool MailPrintUseThreadsForMainLoop
        {
            get { return GetDb("MailPrintUseThreadsForMainLoop", 0) == 1; }
            set { SetDb("MailPrintUseThreadsForMainLoop", value ? 1 : 0); }
        }

        public static int MailPrintWait
        {
            get { return GetDb("MailPrintWait", (int)(60000)); }
            set { SetDb("MailPrintWait", value); }
        }

        public static int MaxLoginFailedSleepTime
        {
            get { return GetDb("MaxLoginFailedSleepTime", (int)(5000)); }
            set { SetDb("MaxLoginFailedSleepTime", value); }
        }

        public static int MaxProcessorAffinity
        {
            get { return GetDb("MaxProcessorAffinity", (int)(0)); }
            set { SetDb("MaxProcessorAffinity", value); }
        }

        public static bool MobileAllowPinLogin
        {
            get { return GetDb("MobileAllowPinLogin", 0) == 1; }
            set { SetDb("MobileAllowPinLogin", value ? 1 : 0); }
        }

        public static int MobileServicePort
        {
            get { return GetDb("MobileServicePort", (int)(11099)); }
            set { SetDb("MobileServicePort", value); }
        }

        public static byte[] MobileSslCertificate
        {
            get { return GetDb<byte[]>("MobileSslCertificate", null); }
            set { SetDb("MobileSslCertificate", value); }
        }

        public static bool MoneyMode
        {
            get { return GetDb("MoneyMode", 1) == 1; }
            set { SetDb("MoneyMode", value ? 1 : 0); }
        }

        public static int MongoDbCache
        {
            get { return GetFile("MongoDbCache", (int)(0)); }
            set { SetFile("MongoDbCache", value); }
        }

        public static int MongoDbCacheMegaBytes
        {
            get { return GetDb("MongoDbCacheMegaBytes", (int)(0)); }
            set { SetDb("MongoDbCacheMegaBytes", value); }
        }

        public static string MongoDbCustomStartParameters
        {
            get { return GetFile("MongoDbCustomStartParameters", string.Empty); }
            set { SetFile("MongoDbCustomStartParameters", value ?? string.Empty); }
        }

        public static bool MongoDbLogging
        {
            get { return GetFile("MongoDbLogging", 0) == 1; }
            set { SetFile("MongoDbLogging", value ? 1 : 0); }
        }

        public static long MongoDbLogMaxSize
        {
            get { return GetDb("MongoDbLogMaxSize", (long)(100L * 1024 * 1024)); }
            set { SetDb("MongoDbLogMaxSize", value); }
        }

        public static int MongoDbPort
        {
            get { return GetFile("MongoDbPort", (int)(11088)); }
            set { SetFile("MongoDbPort", value); }
        }

        public static long MongoDbSetInternalQueryExecMaxBlockingSortBytes
        {
            get { return GetDb("MongoDbSetInternalQueryExecMaxBlockingSortBytes", (long)(0)); }
            set { SetDb("MongoDbSetInternalQueryExecMaxBlockingSortBytes", value); }
        }

        public static bool NameShortGenerated
        {
            get { return GetDb("NameShortGenerated", 0) == 1; }
            set { SetDb("NameShortGenerated", value ? 1 : 0); }
        }

        public static bool OfflineLicensingEnabled
        {
            get { return GetDb("OfflineLicensingEnabled", 0) == 1; }
            set { SetDb("OfflineLicensingEnabled", value ? 1 : 0); }
        }

        public static string OneTimePassword
        {
            get { return GetDb("OneTimePassword", string.Empty); }
            set { SetDb("OneTimePassword", value ?? string.Empty); }
        }

        public static string OpenPlatformEntryPoint
        {
            get { return GetDb("OpenPlatformEntryPoint", string.Empty); }
            set { SetDb("OpenPlatformEntryPoint", value ?? string.Empty); }
        }

        public static int OpenPlatformPort
        {
            get { return GetDb("OpenPlatformPort", (int)(11100)); }
            set { SetDb("OpenPlatformPort", value); }
        }

        public static int OutputManagerPingTimeout
        {
            get { return GetDb("OutputManagerPingTimeout", (int)(1000)); }
            set { SetDb("OutputManagerPingTimeout", value); }
        }

        public static bool OutputManagerUsePing
        {
            get { return GetDb("OutputManagerUsePing", 0) == 1; }
            set { SetDb("OutputManagerUsePing", value ? 1 : 0); }
        }

        public static string PayPalClientId
        {
            get { return GetDb("PayPalClientId", string.Empty); }
            set { SetDb("PayPalClientId", value ?? string.Empty); }
        }

        public static string PayPalClientSecret
        {
            get { return GetDb("PayPalClientSecret", string.Empty); }
            set { SetDb("PayPalClientSecret", value ?? string.Empty); }
        }

        public static PayPalCurrency PayPalCurrency
        {
            get { return (PayPalCurrency)GetDb("PayPalCurrency", (int)PayPalCurrency.EUR); }
            set { SetDb("PayPalCurrency", (int)value); }
        }

        public static string[] PayPalDepositValues
        {
            get { return GetJson("PayPalDepositValues", new string[0]); }
            set { SetJson("PayPalDepositValues", value); }
        }

        public static bool PayPalEnabled
        {
            get { return GetDb("PayPalEnabled", 0) == 1; }
            set { SetDb("PayPalEnabled", value ? 1 : 0); }
        }

        public static bool PayPalSandbox
        {
            get { return GetDb("PayPalSandbox", 1) == 1; }
            set { SetDb("PayPalSandbox", value ? 1 : 0); }
        }

        public static int PinMinimumLength
        {
            get { return GetDb("PinMinimumLength", (int)(4)); }
            set { SetDb("PinMinimumLength", value); }
        }

        public static bool PinUpdateAd
        {
            get { return GetDb("PinUpdateAd", 0) == 1; }
            set { SetDb("PinUpdateAd", value ? 1 : 0); }
        }

        public static bool PinUpdateOverwritesOldPin
        {
            get { return GetDb("PinUpdateOverwritesOldPin", 0) == 1; }
            set { SetDb("PinUpdateOverwritesOldPin", value ? 1 : 0); }
        }

        public static bool PopupActivated
        {
            get { return GetDb("PopupActivated", 0) == 1; }
            set { SetDb("PopupActivated", value ? 1 : 0); }
        }

        public static bool PopupActivatedUserPortal
        {
            get { return GetDb("PopupActivatedUserPortal", 0) == 1; }
            set { SetDb("PopupActivatedUserPortal", value ? 1 : 0); }
        }

        public static bool PopupAssignUnknownJobs
        {
            get { return GetDb("PopupAssignUnknownJobs", 0) == 1; }
            set { SetDb("PopupAssignUnknownJobs", value ? 1 : 0); }
        }

        public static bool PopupCreateUnknownUsers
        {
            get { return GetDb("PopupCreateUnknownUsers", 0) == 1; }
            set { SetDb("PopupCreateUnknownUsers", value ? 1 : 0); }
        }

        public static bool PopupExeParameters
        {
            get { return GetDb("PopupExeParameters", 0) == 1; }
            set { SetDb("PopupExeParameters", value ? 1 : 0); }
        }

        public static bool PopupExtraLogging
        {
            get { return GetDb("PopupExtraLogging", 0) == 1; }
            set { SetDb("PopupExtraLogging", value ? 1 : 0); }
        }

        public static bool PopupFindPrintJobsByClientOrIpAddress
        {
            get { return GetDb("PopupFindPrintJobsByClientOrIpAddress", 0) == 1; }
            set { SetDb("PopupFindPrintJobsByClientOrIpAddress", value ? 1 : 0); }
        }

        public static bool PopupFindPrintJobsByUsernameNew
        {
            get { return GetDb("PopupFindPrintJobsByUsernameNew", 0) == 1; }
            set { SetDb("PopupFindPrintJobsByUsernameNew", value ? 1 : 0); }
        }

        public static int PopUpPort
        {
            get { return GetDb("PopUpPort", (int)(11090)); }
            set { SetDb("PopUpPort", value); }
        }

        public static bool PreventUsersToEnableQuickPrint
        {
            get { return GetDb("PreventUsersToEnableQuickPrint", 0) == 1; }
            set { SetDb("PreventUsersToEnableQuickPrint", value ? 1 : 0); }
        }

        public static long PrintedJobsTimeout
        {
            get { return GetDb("PrintedJobsTimeout", (long)(24L * 60 * 60)); }
            set { SetDb("PrintedJobsTimeout", value); }
        }

        public static List<string> PrinterDriverList
        {
            get { return GetJson("PrinterDriverList", new List<string>()); }
            set { SetJson("PrinterDriverList", value); }
        }

        public static long PrintPreviewMaxJobSize
        {
            get { return GetDb("PrintPreviewMaxJobSize", (long)(50L * 1024 * 1024)); }
            set { SetDb("PrintPreviewMaxJobSize", value); }
        }

        public static int ProcessWorkflowsNumberAtOnce
        {
            get { return GetDb("ProcessWorkflowsNumberAtOnce", (int)(10)); }
            set { SetDb("ProcessWorkflowsNumberAtOnce", value); }
        }

        public static string ProjectImportFile
        {
            get { return GetDb("ProjectImportFile", string.Empty); }
            set { SetDb("ProjectImportFile", value ?? string.Empty); }
        }

        public static bool QuotaReduceIfDuplexDevidePageNumberByTwo
        {
            get { return GetDb("QuotaReduceIfDuplexDevidePageNumberByTwo", 0) == 1; }
            set { SetDb("QuotaReduceIfDuplexDevidePageNumberByTwo", value ? 1 : 0); }
        }

        public static uint RadiusAuthPort
        {
            get { return (uint)GetDb("RadiusAuthPort", (long)1812); }
            set { SetDb("RadiusAuthPort", (long)value); }
        }

        public static Dictionary<string, string> RadiusDomainAliases
        {
            get { return GetJson("RadiusDomainAliases", new Dictionary<string, string>()); }
            set { SetJson("RadiusDomainAliases", value); }
        }

        public static bool RadiusDomainAliasUsage
        {
            get { return GetDb("RadiusDomainAliasUsage", 0) == 1; }
            set { SetDb("RadiusDomainAliasUsage", value ? 1 : 0); }
        }

        public static string RadiusHostname
        {
            get { return GetDb("RadiusHostname", string.Empty); }
            set { SetDb("RadiusHostname", value ?? string.Empty); }
        }

        public static string RadiusHostname2
        {
            get { return GetDb("RadiusHostname2", string.Empty); }
            set { SetDb("RadiusHostname2", value ?? string.Empty); }
        }

        public static string RadiusNasIdentifier
        {
            get { return GetDb("RadiusNasIdentifier", "quaravan"); }
            set { SetDb("RadiusNasIdentifier", value ?? string.Empty); }
        }

        public static string RadiusSharedSecret
        {
            get { return GetDb("RadiusSharedSecret", string.Empty); }
            set { SetDb("RadiusSharedSecret", value ?? string.Empty); }
        }

        public static bool RadiusUsage
        {
            get { return GetDb("RadiusUsage", 0) == 1; }
            set { SetDb("RadiusUsage", value ? 1 : 0); }
        }

        public static bool RbacSsl
        {
            get { return GetDb("RbacSsl", 0) == 1; }
            set { SetDb("RbacSsl", value ? 1 : 0); }
        }

        public static string RecordCollectionName
        {
            get { return GetDb("RecordCollectionName", "record"); }
            set { SetDb("RecordCollectionName", value ?? string.Empty); }
        }

        public static bool RecordCreateAdditionalIndex
        {
            get { return GetDb("RecordCreateAdditionalIndex", 0) == 1; }
            set { SetDb("RecordCreateAdditionalIndex", value ? 1 : 0); }
        }

        public static long RecordsBackupMaxDirSize
        {
            get { return GetDb("RecordsBackupMaxDirSize", (long)(1024L * 1024 * 1024)); }
            set { SetDb("RecordsBackupMaxDirSize", value); }
        }

        public static string RecordsBackupPath
        {
            get { return GetDb("RecordsBackupPath", Application.MongoDbDefaultRecordsBackupDirectory); }
            set { SetDb("RecordsBackupPath", value ?? string.Empty); }
        }

        public static int RecordsDeleteAfterMonths
        {
            get { return GetDb("RecordsDeleteAfterMonths", (int)(0)); }
            set { SetDb("RecordsDeleteAfterMonths", value); }
        }

        public static bool ReduceTotalQuotaScanFax
        {
            get { return GetDb("ReduceTotalQuotaScanFax", 0) == 1; }
            set { SetDb("ReduceTotalQuotaScanFax", value ? 1 : 0); }
        }

        public static string RegistrationKey
        {
            get { return GetDb("RegistrationKey", string.Empty); }
            set { SetDb("RegistrationKey", value ?? string.Empty); }
        }

        public static bool RenameRecordsAtUserSync
        {
            get { return GetDb("RenameRecordsAtUserSync", 0) == 1; }
            set { SetDb("RenameRecordsAtUserSync", value ? 1 : 0); }
        }

        public static bool ReportExtraLogging
        {
            get { return GetDb("ReportExtraLogging", 0) == 1; }
            set { SetDb("ReportExtraLogging", value ? 1 : 0); }
        }

        public static bool ReportFilterUseOld
        {
            get { return GetDb("ReportFilterUseOld", 0) == 1; }
            set { SetDb("ReportFilterUseOld", value ? 1 : 0); }
        }

        public static bool ReportUseNameForReportDevice
        {
            get { return GetDb("ReportUseNameForReportDevice", 0) == 1; }
            set { SetDb("ReportUseNameForReportDevice", value ? 1 : 0); }
        }

        public static bool ReportUseNameForReportQueue
        {
            get { return GetDb("ReportUseNameForReportQueue", 0) == 1; }
            set { SetDb("ReportUseNameForReportQueue", value ? 1 : 0); }
        }

        public static bool RulesActivated
        {
            get { return GetDb("RulesActivated", 0) == 1; }
            set { SetDb("RulesActivated", value ? 1 : 0); }
        }

        public static bool RulesWizardUsage
        {
            get { return GetDb("RulesWizardUsage", 0) == 1; }
            set { SetDb("RulesWizardUsage", value ? 1 : 0); }
        }

        public static string Rundata
        {
            get { return GetDb("Rundata", string.Empty); }
            set { SetDb("Rundata", value ?? string.Empty); }
        }

        public static string SearchEbBlacklist
        {
            get { return GetDb("SearchEbBlacklist", string.Empty); }
            set { SetDb("SearchEbBlacklist", value ?? string.Empty); }
        }

        public static string SearchEsfBlacklist
        {
            get { return GetDb("SearchEsfBlacklist", string.Empty); }
            set { SetDb("SearchEsfBlacklist", value ?? string.Empty); }
        }

        public static bool SelfEnrollmentAddEmailAsAlias
        {
            get { return GetDb("SelfEnrollmentAddEmailAsAlias", 0) == 1; }
            set { SetDb("SelfEnrollmentAddEmailAsAlias", value ? 1 : 0); }
        }

        public static bool SelfEnrollmentPreferEmailThanUpnForName
        {
            get { return GetDb("SelfEnrollmentPreferEmailThanUpnForName", 0) == 1; }
            set { SetDb("SelfEnrollmentPreferEmailThanUpnForName", value ? 1 : 0); }
        }

        public static bool SendErrorMessageInCloudManager
        {
            get { return GetDb("SendErrorMessageInCloudManager", 0) == 1; }
            set { SetDb("SendErrorMessageInCloudManager", value ? 1 : 0); }
        }

        public static bool ServerAnalyserIsActive
        {
            get { return GetDb("ServerAnalyserIsActive", 0) == 1; }
            set { SetDb("ServerAnalyserIsActive", value ? 1 : 0); }
        }

        public static int ServerStarts
        {
            get { return GetDb("ServerStarts", (int)(0)); }
            set { SetDb("ServerStarts", value); }
        }

        public static DateTime ServerStartTime
        {
            get { return GetDb("ServerStartTime", DateTime.MinValue); }
            set { SetDb("ServerStartTime", value); }
        }

        public static bool SetBalanceToZeroAtMfpLogout
        {
            get { return GetDb("SetBalanceToZeroAtMfpLogout", 0) == 1; }
            set { SetDb("SetBalanceToZeroAtMfpLogout", value ? 1 : 0); }
        }

        public static bool ShowDashboardError
        {
            get { return GetDb("ShowDashboardError", 0) == 1; }
            set { SetDb("ShowDashboardError", value ? 1 : 0); }
        }

        public static bool ShowHelpBox
        {
            get { return GetDb("ShowHelpBox", 1) == 1; }
            set { SetDb("ShowHelpBox", value ? 1 : 0); }
        }

        public static bool ShowHelpBox40
        {
            get { return GetDb("ShowHelpBox40", 1) == 1; }
            set { SetDb("ShowHelpBox40", value ? 1 : 0); }
        }

        public static bool ShowJobIdNotFoundError
        {
            get { return GetDb("ShowJobIdNotFoundError", 0) == 1; }
            set { SetDb("ShowJobIdNotFoundError", value ? 1 : 0); }
        }

        public static bool ShowPrintedJobsInVQueue
        {
            get { return GetDb("ShowPrintedJobsInVQueue", 0) == 1; }
            set { SetDb("ShowPrintedJobsInVQueue", value ? 1 : 0); }
        }

        public static int SinglePrintResetFirstJobSleep
        {
            get { return GetDb("SinglePrintResetFirstJobSleep", (int)(1000)); }
            set { SetDb("SinglePrintResetFirstJobSleep", value); }
        }

        public static double SinglePrintTimeout
        {
            get { return GetDb("SinglePrintTimeout", (double)(60000.0)); }
            set { SetDb("SinglePrintTimeout", value); }
        }

        public static double SinglePrintTimeout2
        {
            get { return GetDb("SinglePrintTimeout2", (double)(60000.0)); }
            set { SetDb("SinglePrintTimeout2", value); }
        }

        public static bool SinglePrintTimeoutExtraLogging
        {
            get { return GetDb("SinglePrintTimeoutExtraLogging", 0) == 1; }
            set { SetDb("SinglePrintTimeoutExtraLogging", value ? 1 : 0); }
        }

        public static int SmartOneCheckInterval
        {
            get { return GetDb("SmartOneCheckInterval", (int)(60)); }
            set { SetDb("SmartOneCheckInterval", value); }
        }

        public static int SmartOneKeepAliveInterval
        {
            get { return GetDb("SmartOneKeepAliveInterval", (int)(60)); }
            set { SetDb("SmartOneKeepAliveInterval", value); }
        }

        public static int SmartOneLogCount
        {
            get { return GetDb("SmartOneLogCount", (int)(1000)); }
            set { SetDb("SmartOneLogCount", value); }
        }

        public static bool SmartOneShowLogManagement
        {
            get { return GetDb("SmartOneShowLogManagement", 0) == 1; }
            set { SetDb("SmartOneShowLogManagement", value ? 1 : 0); }
        }

        public static bool SmtpAuth
        {
            get { return GetDb("SmtpAuth", 1) == 1; }
            set { SetDb("SmtpAuth", value ? 1 : 0); }
        }

        public static string SmtpHost
        {
            get { return GetDb("SmtpHost", string.Empty); }
            set { SetDb("SmtpHost", value ?? string.Empty); }
        }

        public static string SmtpLogin
        {
            get { return GetDb("SmtpLogin", string.Empty); }
            set { SetDb("SmtpLogin", value ?? string.Empty); }
        }

        public static string SmtpPass
        {
            get { return GetDb("SmtpPass", string.Empty); }
            set { SetDb("SmtpPass", value ?? string.Empty); }
        }

        public static int SmtpPort
        {
            get { return GetDb("SmtpPort", (int)(25)); }
            set { SetDb("SmtpPort", value); }
        }

        public static bool SmtpSsl
        {
            get { return GetDb("SmtpSsl", 0) == 1; }
            set { SetDb("SmtpSsl", value ? 1 : 0); }
        }

        public static string SnmpCommunity
        {
            get { return GetDb("SnmpCommunity", "public"); }
            set { SetDb("SnmpCommunity", value ?? string.Empty); }
        }

        public static int SnmpLogCount
        {
            get { return GetDb("SnmpLogCount", (int)(1000)); }
            set { SetDb("SnmpLogCount", value); }
        }

        public static int SnmpPort
        {
            get { return GetDb("SnmpPort", (int)(161)); }
            set { SetDb("SnmpPort", value); }
        }

        public static int SnmpTimeout
        {
            get { return GetDb("SnmpTimeout", (int)(2000)); }
            set { SetDb("SnmpTimeout", value); }
        }

        public static int SnmpTrapPort
        {
            get { return GetDb("SnmpTrapPort", (int)(162)); }
            set { SetDb("SnmpTrapPort", value); }
        }

        public static int SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait
        {
            get { return GetDb("SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait", (int)(1000)); }
            set { SetDb("SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait", value); }
        }

        public static double SnmpWaitForCountersChangeAfterJobStartTimeout
        {
            get { return GetDb("SnmpWaitForCountersChangeAfterJobStartTimeout", (double)(30000.0)); }
            set { SetDb("SnmpWaitForCountersChangeAfterJobStartTimeout", value); }
        }

        public static double SnmpWaitForDeviceIsReadyAfterJobStartTimeout
        {
            get { return GetDb("SnmpWaitForDeviceIsReadyAfterJobStartTimeout", (double)(30000.0)); }
            set { SetDb("SnmpWaitForDeviceIsReadyAfterJobStartTimeout", value); }
        }

        public static double SnmpWaitForDeviceIsReadyBeforeJobStartTimeout
        {
            get { return GetDb("SnmpWaitForDeviceIsReadyBeforeJobStartTimeout", (double)(30000.0)); }
            set { SetDb("SnmpWaitForDeviceIsReadyBeforeJobStartTimeout", value); }
        }

        public static bool SnmpWaitForDeviceNotReadyBeforeJobStart
        {
            get { return GetDb("SnmpWaitForDeviceNotReadyBeforeJobStart", 0) == 1; }
            set { SetDb("SnmpWaitForDeviceNotReadyBeforeJobStart", value ? 1 : 0); }
        }

        public static double SnmpWaitForDeviceNotReadyBeforeJobStartTimeout
        {
            get { return GetDb("SnmpWaitForDeviceNotReadyBeforeJobStartTimeout", (double)(30000.0)); }
            set { SetDb("SnmpWaitForDeviceNotReadyBeforeJobStartTimeout", value); }
        }

        public static bool StartCardServer
        {
            get { return GetDb("StartCardServer", 0) == 1; }
            set { SetDb("StartCardServer", value ? 1 : 0); }
        }

        public static bool StartClientServer
        {
            get { return GetDb("StartClientServer", 1) == 1; }
            set { SetDb("StartClientServer", value ? 1 : 0); }
        }

        public static bool StartEwb2Server
        {
            get { return GetDb("StartEwb2Server", 0) == 1; }
            set { SetDb("StartEwb2Server", value ? 1 : 0); }
        }

        public static bool StartHttpPortUserPortal
        {
            get { return GetDb("StartHttpPortUserPortal", 1) == 1; }
            set { SetDb("StartHttpPortUserPortal", value ? 1 : 0); }
        }

        public static bool StartLdapNoSslServer
        {
            get { return GetDb("StartLdapNoSslServer", 0) == 1; }
            set { SetDb("StartLdapNoSslServer", value ? 1 : 0); }
        }

        public static bool StartLdapServer
        {
            get { return GetDb("StartLdapServer", 0) == 1; }
            set { SetDb("StartLdapServer", value ? 1 : 0); }
        }

        public static bool StartLexmarkService
        {
            get { return GetDb("StartLexmarkService", 0) == 1; }
            set { SetDb("StartLexmarkService", value ? 1 : 0); }
        }

        public static bool StartMobileServer
        {
            get { return GetDb("StartMobileServer", 0) == 1; }
            set { SetDb("StartMobileServer", value ? 1 : 0); }
        }

        public static bool StartMongoDB
        {
            get { return GetFile("StartMongoDB", 1) == 1; }
            set { SetFile("StartMongoDB", value ? 1 : 0); }
        }

        public static bool StartPopupServer
        {
            get { return GetDb("StartPopupServer", 1) == 1; }
            set { SetDb("StartPopupServer", value ? 1 : 0); }
        }

        public static bool StartTrapReceiver
        {
            get { return GetDb("StartTrapReceiver", 0) == 1; }
            set { SetDb("StartTrapReceiver", value ? 1 : 0); }
        }

        public static string SupportAdminName
        {
            get { return GetDb("SupportAdminName", string.Empty); }
            set { SetDb("SupportAdminName", value ?? string.Empty); }
        }

        public static string SupportAdminPassword
        {
            get { return GetDb("SupportAdminPassword", string.Empty); }
            set { SetDb("SupportAdminPassword", value ?? string.Empty); }
        }

        public static bool SupportAllowCreateAccount
        {
            get { return GetDb("SupportAllowCreateAccount", 0) == 1; }
            set { SetDb("SupportAllowCreateAccount", value ? 1 : 0); }
        }

        public static int TcpClientCloseTimeout
        {
            get { return GetDb("TcpClientCloseTimeout", (int)(5000)); }
            set { SetDb("TcpClientCloseTimeout", value); }
        }

        public static bool TerminalExtraLogging
        {
            get { return GetDb("TerminalExtraLogging", 0) == 1; }
            set { SetDb("TerminalExtraLogging", value ? 1 : 0); }
        }

        public static string TimePattern
        {
            get { return GetDb("TimePattern", "HH:mm:ss"); }
            set { SetDb("TimePattern", value ?? string.Empty); }
        }

        public static int TransferredJobSizeCacheHours
        {
            get { return GetDb("TransferredJobSizeCacheHours", (int)(24)); }
            set { SetDb("TransferredJobSizeCacheHours", value); }
        }

        public static bool TrapAccountingForEbx
        {
            get { return GetDb("TrapAccountingForEbx", 0) == 1; }
            set { SetDb("TrapAccountingForEbx", value ? 1 : 0); }
        }

        public static string TrapFilter
        {
            get { return GetDb("TrapFilter", string.Empty); }
            set { SetDb("TrapFilter", value ?? string.Empty); }
        }

        public static bool TrialPro
        {
            get { return GetDb("TrialPro", 0) == 1; }
            set { SetDb("TrialPro", value ? 1 : 0); }
        }

        public static PopupType UnknownUserPopupType
        {
            get { return (PopupType)GetDb("UnknownUserPopupType", (int)PopupType.None); }
            set { SetDb("UnknownUserPopupType", (int)value); }
        }

        public static bool UpdatedRecordTableWithNewFields
        {
            get { return GetDb("UpdatedRecordTableWithNewFields", 0) == 1; }
            set { SetDb("UpdatedRecordTableWithNewFields", value ? 1 : 0); }
        }

        public static bool UpdatedRecordTableWithPinField
        {
            get { return GetDb("UpdatedRecordTableWithPinField", 0) == 1; }
            set { SetDb("UpdatedRecordTableWithPinField", value ? 1 : 0); }
        }

        public static bool UseDalvoViaCommunicationProtocol
        {
            get { return GetDb("UseDalvoViaCommunicationProtocol", 0) == 1; }
            set { SetDb("UseDalvoViaCommunicationProtocol", value ? 1 : 0); }
        }

        public static bool UseDarkMode
        {
            get { return GetDb("UseDarkMode", 0) == 1; }
            set { SetDb("UseDarkMode", value ? 1 : 0); }
        }

        public static bool UseEmailNotification
        {
            get { return GetDb("UseEmailNotification", 1) == 1; }
            set { SetDb("UseEmailNotification", value ? 1 : 0); }
        }

        public static bool UseHttpsForSubscribes
        {
            get { return GetDb("UseHttpsForSubscribes", 0) == 1; }
            set { SetDb("UseHttpsForSubscribes", value ? 1 : 0); }
        }

        public static bool UsePopupNotification
        {
            get { return GetDb("UsePopupNotification", 0) == 1; }
            set { SetDb("UsePopupNotification", value ? 1 : 0); }
        }

        public static bool UseReportGeneratorMsvc
        {
            get { return GetDb("UseReportGeneratorMsvc", 0) == 1; }
            set { SetDb("UseReportGeneratorMsvc", value ? 1 : 0); }
        }

        public static UserAccType UserportalAccountingType
        {
            get { return (UserAccType)GetDb("UserportalAccountingType", (int)UserAccType.None); }
            set { SetDb("UserportalAccountingType", (int)value); }
        }

        public static bool UserportalAliasSelfAssignment
        {
            get { return GetDb("UserportalAliasSelfAssignment", 0) == 1; }
            set { SetDb("UserportalAliasSelfAssignment", value ? 1 : 0); }
        }

        public static bool UserportalAllowChangePassword
        {
            get { return GetDb("UserportalAllowChangePassword", 1) == 1; }
            set { SetDb("UserportalAllowChangePassword", value ? 1 : 0); }
        }

        public static bool UserportalAllowInstantPrint
        {
            get { return GetDb("UserportalAllowInstantPrint", 0) == 1; }
            set { SetDb("UserportalAllowInstantPrint", value ? 1 : 0); }
        }

        public static bool UserportalAllowPasswordResetByUser
        {
            get { return GetDb("UserportalAllowPasswordResetByUser", 0) == 1; }
            set { SetDb("UserportalAllowPasswordResetByUser", value ? 1 : 0); }
        }

        public static bool UserportalAllowPrintingJobs
        {
            get { return GetDb("UserportalAllowPrintingJobs", 1) == 1; }
            set { SetDb("UserportalAllowPrintingJobs", value ? 1 : 0); }
        }

        public static bool UserportalAllowReassignJobs
        {
            get { return GetDb("UserportalAllowReassignJobs", 0) == 1; }
            set { SetDb("UserportalAllowReassignJobs", value ? 1 : 0); }
        }

        public static bool UserportalAllowUpload
        {
            get { return GetDb("UserportalAllowUpload", 0) == 1; }
            set { SetDb("UserportalAllowUpload", value ? 1 : 0); }
        }

        public static bool UserportalChangeUserLanguage
        {
            get { return GetDb("UserportalChangeUserLanguage", 0) == 1; }
            set { SetDb("UserportalChangeUserLanguage", value ? 1 : 0); }
        }

        public static bool UserportalEmailSelfAssignment
        {
            get { return GetDb("UserportalEmailSelfAssignment", 0) == 1; }
            set { SetDb("UserportalEmailSelfAssignment", value ? 1 : 0); }
        }

        public static bool UserportalEnablePrintJobList
        {
            get { return GetDb("UserportalEnablePrintJobList", 1) == 1; }
            set { SetDb("UserportalEnablePrintJobList", value ? 1 : 0); }
        }

        public static bool UserportalInstantPrintDeleteFailedJobs
        {
            get { return GetDb("UserportalInstantPrintDeleteFailedJobs", 0) == 1; }
            set { SetDb("UserportalInstantPrintDeleteFailedJobs", value ? 1 : 0); }
        }

        public static bool UserportalInstantPrintNotify
        {
            get { return GetDb("UserportalInstantPrintNotify", 0) == 1; }
            set { SetDb("UserportalInstantPrintNotify", value ? 1 : 0); }
        }

        public static bool UserportalInstantPrintShowIp
        {
            get { return GetDb("UserportalInstantPrintShowIp", 0) == 1; }
            set { SetDb("UserportalInstantPrintShowIp", value ? 1 : 0); }
        }

        public static string UserportalIppInstallerDefaultPrinterDriver
        {
            get { return GetDb("UserportalIppInstallerDefaultPrinterDriver", string.Empty); }
            set { SetDb("UserportalIppInstallerDefaultPrinterDriver", value ?? string.Empty); }
        }

        public static bool UserportalIppInstallerIncludeCertificate
        {
            get { return GetDb("UserportalIppInstallerIncludeCertificate", 0) == 1; }
            set { SetDb("UserportalIppInstallerIncludeCertificate", value ? 1 : 0); }
        }

        public static bool UserportalIppInstallerIncludeImportFile
        {
            get { return GetDb("UserportalIppInstallerIncludeImportFile", 0) == 1; }
            set { SetDb("UserportalIppInstallerIncludeImportFile", value ? 1 : 0); }
        }

        public static bool UserportalIppInstallerIncludePersonalizedToken
        {
            get { return GetDb("UserportalIppInstallerIncludePersonalizedToken", 0) == 1; }
            set { SetDb("UserportalIppInstallerIncludePersonalizedToken", value ? 1 : 0); }
        }

        public static Dictionary<string, string> UserportalIppInstallerQueuePrinterDriverMap
        {
            get { return GetJson("UserportalIppInstallerQueuePrinterDriverMap", new Dictionary<string, string>()); }
            set { SetJson("UserportalIppInstallerQueuePrinterDriverMap", value); }
        }

        public static bool UserportalIppInstallerShowExe
        {
            get { return GetDb("UserportalIppInstallerShowExe", 1) == 1; }
            set { SetDb("UserportalIppInstallerShowExe", value ? 1 : 0); }
        }

        public static bool UserportalIppInstallerShowMsi
        {
            get { return GetDb("UserportalIppInstallerShowMsi", 1) == 1; }
            set { SetDb("UserportalIppInstallerShowMsi", value ? 1 : 0); }
        }

        public static bool UserportalIppInstallerShowZip
        {
            get { return GetDb("UserportalIppInstallerShowZip", 1) == 1; }
            set { SetDb("UserportalIppInstallerShowZip", value ? 1 : 0); }
        }

        public static bool UserportalIppInstallerSilent
        {
            get { return GetDb("UserportalIppInstallerSilent", 0) == 1; }
            set { SetDb("UserportalIppInstallerSilent", value ? 1 : 0); }
        }

        public static UserportalIppUrlType UserportalIppUrlType
        {
            get { return (UserportalIppUrlType)GetDb("UserportalIppUrlType", (int)UserportalIppUrlType.Internal); }
            set { SetDb("UserportalIppUrlType", (int)value); }
        }

        public static int UserportalPasswordResetTokenValidityTime
        {
            get { return GetDb("UserportalPasswordResetTokenValidityTime", (int)(60)); }
            set { SetDb("UserportalPasswordResetTokenValidityTime", value); }
        }

        public static int UserportalPinLength
        {
            get { return GetDb("UserportalPinLength", (int)(4)); }
            set { SetDb("UserportalPinLength", value); }
        }

        public static bool UserportalPinSelfAssignment
        {
            get { return GetDb("UserportalPinSelfAssignment", 0) == 1; }
            set { SetDb("UserportalPinSelfAssignment", value ? 1 : 0); }
        }

        public static bool UserportalSelfEnrollment
        {
            get { return GetDb("UserportalSelfEnrollment", 0) == 1; }
            set { SetDb("UserportalSelfEnrollment", value ? 1 : 0); }
        }

        public static bool UserportalSelfRegistration
        {
            get { return GetDb("UserportalSelfRegistration", 0) == 1; }
            set { SetDb("UserportalSelfRegistration", value ? 1 : 0); }
        }

        public static int UserportalSessionTimeout
        {
            get { return GetDb("UserportalSessionTimeout", (int)(30)); }
            set { SetDb("UserportalSessionTimeout", value); }
        }

        public static bool UserportalShowKeepAfterPrintingJobs
        {
            get { return GetDb("UserportalShowKeepAfterPrintingJobs", 0) == 1; }
            set { SetDb("UserportalShowKeepAfterPrintingJobs", value ? 1 : 0); }
        }

        public static bool UserportalShowPermissionMenu
        {
            get { return GetDb("UserportalShowPermissionMenu", 0) == 1; }
            set { SetDb("UserportalShowPermissionMenu", value ? 1 : 0); }
        }

        public static bool UserportalShowPersonalizedIppDetails
        {
            get { return GetDb("UserportalShowPersonalizedIppDetails", 0) == 1; }
            set { SetDb("UserportalShowPersonalizedIppDetails", value ? 1 : 0); }
        }

        public static bool UserportalShowPersonalizedIppUrls
        {
            get { return GetDb("UserportalShowPersonalizedIppUrls", 0) == 1; }
            set { SetDb("UserportalShowPersonalizedIppUrls", value ? 1 : 0); }
        }

        public static bool UserportalUseSSL
        {
            get { return GetDb("UserportalUseSSL", 0) == 1; }
            set { SetDb("UserportalUseSSL", value ? 1 : 0); }
        }

        public static bool UseSecurityGroups
        {
            get { return GetDb("UseSecurityGroups", 0) == 1; }
            set { SetDb("UseSecurityGroups", value ? 1 : 0); }
        }

        public static bool UseSSL
        {
            get { return GetDb("UseSSL", 0) == 1; }
            set { SetDb("UseSSL", value ? 1 : 0); }
        }

        public static long VATValue
        {
            get { return GetDb("VATValue", 0L); }
            set { SetDb("VATValue", value); }
        }

        public static int VirtualDirClearAfterDays
        {
            get { return GetDb("VirtualDirClearAfterDays", (int)(7)); }
            set { SetDb("VirtualDirClearAfterDays", value); }
        }

        public static bool WarnIncorrectEventDomain
        {
            get { return GetDb("WarnIncorrectEventDomain", 0) == 1; }
            set { SetDb("WarnIncorrectEventDomain", value ? 1 : 0); }
        }

        public static string WebpageAdditionHeader
        {
            get { return GetDb("WebpageAdditionHeader", string.Empty); }
            set { SetDb("WebpageAdditionHeader", value ?? string.Empty); }
        }

        public static string WebServerAccessControlAllowOrigin
        {
            get { return GetDb("WebServerAccessControlAllowOrigin", string.Empty); }
            set { SetDb("WebServerAccessControlAllowOrigin", value ?? string.Empty); }
        }

        public static bool WebServerAccessControlPrivateNetwork
        {
            get { return GetDb("WebServerAccessControlPrivateNetwork", 0) == 1; }
            set { SetDb("WebServerAccessControlPrivateNetwork", value ? 1 : 0); }
        }

        public static bool WebServerCertExternal
        {
            get { return GetDb("WebServerCertExternal", 0) == 1; }
            set { SetDb("WebServerCertExternal", value ? 1 : 0); }
        }

        public static string WebServerCertPfxFile
        {
            get { return GetDb("WebServerCertPfxFile", string.Empty); }
            set { SetDb("WebServerCertPfxFile", value ?? string.Empty); }
        }

        public static string WebServerCertPfxPassword
        {
            get { return GetDb("WebServerCertPfxPassword", string.Empty); }
            set { SetDb("WebServerCertPfxPassword", value ?? string.Empty); }
        }

        public static bool WebServerExtraLogging
        {
            get { return GetDb("WebServerExtraLogging", 0) == 1; }
            set { SetDb("WebServerExtraLogging", value ? 1 : 0); }
        }

        public static bool WebServerResponseWithError5xx
        {
            get { return GetDb("WebServerResponseWithError5xx", 0) == 1; }
            set { SetDb("WebServerResponseWithError5xx", value ? 1 : 0); }
        }

        public static bool WebServerUploadExtraLogging
        {
            get { return GetDb("WebServerUploadExtraLogging", 0) == 1; }
            set { SetDb("WebServerUploadExtraLogging", value ? 1 : 0); }
        }

        public static int WebsessionTimeout
        {
            get { return GetDb("WebsessionTimeout", (int)(30)); }
            set { SetDb("WebsessionTimeout", value); }
        }

        public static byte[] WebSslCertificate
        {
            get { return GetDb<byte[]>("WebSslCertificate", null); }
            set { SetDb("WebSslCertificate", value); }
        }

        public static bool WixInstallerKeepWorkDirectory
        {
            get { return GetDb("WixInstallerKeepWorkDirectory", 0) == 1; }
            set { SetDb("WixInstallerKeepWorkDirectory", value ? 1 : 0); }
        }

        public static double WorkflowCleanerTimeout
        {
            get { return GetDb("WorkflowCleanerTimeout", (double)(3600000.0)); }
            set { SetDb("WorkflowCleanerTimeout", value); }
        }

        public static double WrongAuthMaxTime
        {
            get { return GetDb("WrongAuthMaxTime", (double)(300.0)); }
            set { SetDb("WrongAuthMaxTime", value); }
        }

        public static int WrongAuthMaxTries
        {
            get { return GetDb("WrongAuthMaxTries", (int)(5)); }
            set { SetDb("WrongAuthMaxTries", value); }
        }
        #endregion settings
    }
}
