/*
 * Keeps the licensing state of an installation (trial, licensed or demo) and the timing data it
 * depends on, persisted as an encrypted rundata string. Check and TrySaveLicense both run the same
 * way: merge rundata from configuration, a backup file and one randomly chosen extra file, work
 * out the mode from the configured or supplied license and the elapsed trial time, then write the
 * merged data back to every copy. InitAndCheck runs Check once and then starts a background loop
 * that advances the stored runtime each minute and rechecks now and then. The static properties
 * expose the result and return fixed values in cloud mode without creating an instance.
 */
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace quaravan.Core.App
{
    /// <summary>
    /// There is one instance per process, or one per small-business uid when the host serves
    /// several. The private constructor makes GetInstance the only way to get one.
    /// </summary>
    internal sealed class Installation
    {
        private const char AS = '\u0002';
        private const char VS = '\u0003';
        /// <summary>
        /// Single-letter keys of rundata entries. CreateAndWriteRunData writes each entry as key,
        /// U+0003, value, U+0002, and SetInstallationDataFromRunDataString splits on the same two
        /// characters.
        /// </summary>
        private const string attrVersion = "v";
        private const string attrRuntime = "r";
        private const string attrInstall = "i";
        private const string attrNameChange = "n";
        private const string attrLicTime = "t";

        /// <summary>
        /// Both periods are in days and are compared against TimeSpan.Days of runtime minus a
        /// stored date.
        /// </summary>
        private static readonly int trialPeriod = 60;
        private static readonly int nameChangePeriod = 10;
        /// <summary>
        /// A non-zero Config.ForceMaxQueues overrides the trial queue limit; otherwise the limit is
        /// 100.
        /// </summary>
        internal static readonly int MaxQueuesInTrial = (Config.ForceMaxQueues != 0) ? Config.ForceMaxQueues : 100;

        private static readonly string tempFile = Path.GetTempPath() + "ef.run.150392556092.tmp";
        private static readonly string BackupFile = Application.BaseDirectory + @"etc\run.bak";

        /// <summary>
        /// Candidate locations for one more rundata copy. Each Check or TrySaveLicense reads and
        /// rewrites one of them, picked at random, so over time several of them hold data.
        /// </summary>
        private readonly string[] HiddenFiles = new string[] {
        Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"), "sqm_006.dat"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "System.7630.Qtr.Microsoft.299.bba"),
        Path.Combine(Environment.SystemDirectory, "flmacEZS20.dll"),
        Path.Combine(Environment.SystemDirectory, "lsmaputiltmp.ccf"),
        Path.Combine(Path.GetTempPath(), "1943258700654SQSM_tmp.dat")
        };

        /// <summary>
        /// These defaults hold until rundata is merged. Merging keeps the higher version, the later
        /// runtime and name change and the earlier install time, so a default survives only when no
        /// copy holds a value for it.
        /// </summary>
        private ProgrammVersion lastRunningVersion = new ProgrammVersion("0.0.0.0");
        /// <summary>
        /// The licensing clock never moves backwards: merges keep the maximum, and the background
        /// loop only adds elapsed time. For example, a stored runtime of 10:00 with the system
        /// clock set back to 09:00 stays 10:00.
        /// </summary>
        private DateTime runtime = DateTime.Now;
        private DateTime install = DateTime.Now;
        private DateTime nameChange = DateTime.MinValue;
        private Mode mode = Mode.Demo;
        private Mode lastModeForLog;
       
        /// <summary>
        /// True until the first Check has written its full startup log. After that, only mode
        /// changes are logged.
        /// </summary>
        private bool initLog = true;
        private string currentLicense = string.Empty;
        /// <summary>
        /// Maps each accepted license id to the runtime when it was first accepted. Entries are
        /// only added, never replaced, and they are the starting point for expiry.
        /// </summary>
        private Dictionary<string, DateTime> licensedDate = new Dictionary<string, DateTime>();
        /// <summary>
        /// For the one product named here, maintenance starts expired until a license or the trial
        /// sets it. For all other products it starts unlimited.
        /// </summary>
        private DateTime maintenance = ApplicationInfo.Product.Name == "bririTo" ? DateTime.MinValue : DateTime.MaxValue;

        /// <summary>
        /// Period of validity of the active license, counted in months for one product and in days
        /// for the others. 0 means no limit.
        /// </summary>
        private int pov;
        private bool pro;
        private int mfpLicensesCount;
        private int icLicensesCount;
        private int printerLicensesCount;

        private static Installation singleton = null;
        /// <summary>
        /// InitSmallBusiness adds entries with a null value, and GetInstance fills them lazily.
        /// </summary>
        private static ConcurrentDictionary<string, Installation> singletonSmallBusiness = new ConcurrentDictionary<string, Installation>();

        internal static ProgrammVersion LastRunningVersion => 
            Config.CloudMode ? new ProgrammVersion("5.7.3.0") : GetInstance().lastRunningVersion;
    

        /// <summary>
        /// True when the package's minor version is not newer than the highest minor recorded.
        /// SetVersionAndBackupRundata records a new version only outside demo mode, so a newer
        /// package stays invalid until a trial or licensed run records it.
        /// </summary>
        internal static bool HasValidVersion =>
            Config.CloudMode ? true : Application.PackageVersion.ExtractMinor <= GetInstance().lastRunningVersion.ExtractMinor;

        internal static DateTime CurrentRuntime => Config.CloudMode ? DateTime.Now : GetInstance().runtime;
        
        internal static DateTime InstallationTime => Config.CloudMode ? DateTime.Now : GetInstance().install;
       
        /// <summary>
        /// Cloud mode wins over ForceDemoMode, which wins over the mode computed by Check.
        /// </summary>
        internal static Mode LicenseMode => Config.CloudMode ? Mode.Licensed : Config.ForceDemoMode ? Mode.Demo : GetInstance().mode;
       
        internal static bool ProVersion => Config.CloudMode ? true : (!Config.ForceEssential && GetInstance().pro);
       
        internal static int MfpLicensesCount
        {
            get
            {
                if (Config.CloudMode)
                {
                    // Hosts that are not small-business hosts, and the system uid, use the overall
                    // device limit. Other uids look up their own entry.
                    if (!ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost || ToolBox.Cloud.SmallBusiness.StaticUid == "bririTo.system")
                    {
                        return ToolBox.Cloud.CloudManager.StartupInfo.MaxNumberOfAvailableDevices;
                    }
                    else
                    {
                        var smallBusinessData = ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(sb => sb.Uid == ToolBox.Cloud.SmallBusiness.StaticUid);
                        // An unknown uid is logged and gets zero devices rather than an exception.
                        if (smallBusinessData == null)
                        {
                            Logger.System().Error($"Uid '{ToolBox.Cloud.SmallBusiness.StaticUid}' not found in SmalBusinessDatas");
                            return 0;
                        }
                        return smallBusinessData.MaxNumberOfAvailableDevices;
                    }
                }
                else
                {
                    return GetInstance().mfpLicensesCount;
                }
            }
        }

        internal static int IcLicensesCount => Config.CloudMode ? 0 : GetInstance().icLicensesCount;
        internal static int PrinterLicensesCount => Config.CloudMode ? 0 : GetInstance().printerLicensesCount;
       
        /// <summary>
        /// Order of precedence: cloud is unlimited; one product takes the device count from the
        /// configured license; then a forced limit; then pro is unlimited and everything else gets
        /// 100.
        /// </summary>
        internal static int Queues =>
            Config.CloudMode ? int.MaxValue :
            ApplicationInfo.Product.Name == "MOPS" ? new LicenseDataEfMops(Config.License).Mfp :
            Config.ForceMaxQueues != 0 ? Config.ForceMaxQueues :
            ProVersion ? int.MaxValue : 100;

        /// <summary>
        /// True while runtime is at or before the maintenance date. With the MaxValue default this
        /// always holds; with the MinValue default it fails until a license or the trial sets a
        /// date.
        /// </summary>
        internal static bool HasMaintenance =>
            Config.CloudMode ? true : GetInstance().runtime.CompareTo(GetInstance().maintenance) <= 0;
       
        internal static DateTime Maintenance => Config.CloudMode ? DateTime.MinValue : GetInstance().maintenance;
       
        internal static DateTime LicenseExpires
        {
            get
            {
                if (Config.CloudMode)
                    return DateTime.MinValue;

                // No active license, no recorded acceptance date, or a non-positive period all
                // mean the license never expires.
                if (string.IsNullOrEmpty(GetInstance().currentLicense) || !GetInstance().licensedDate.ContainsKey(GetInstance().currentLicense) ||
                    GetInstance().pov <= 0)
                    return DateTime.MaxValue;

                DateTime lice = default;
                if(ApplicationInfo.Product.Name == "MOPS")
                    lice = GetInstance().licensedDate[GetInstance().currentLicense].AddMonths(GetInstance().pov);
                else
                    lice = GetInstance().licensedDate[GetInstance().currentLicense].AddDays(GetInstance().pov);
                return lice;
            }
        }

        internal static int TrialDaysLeft
        {
            get
            {
                if (Config.CloudMode)
                    return 0;

                // Elapsed time uses the licensing runtime, not the system clock. Example: 14 whole
                // days since install gives 60 - 14 = 46; anything past 60 days is clamped to 0.
                int trialDaysLeft = trialPeriod - (GetInstance().runtime - GetInstance().install).Days;
                return trialDaysLeft <= 0 ? 0 : trialDaysLeft;
            }
        }

        /// <summary>
        /// Also true for ids that came only from merged rundata, because those entries land in the
        /// same dictionary.
        /// </summary>
        internal static bool HasBeenLicensed => (GetInstance().licensedDate.Count > 0);

        internal static int DaysLeftForChange
        {
            get
            {
                if (Config.CloudMode)
                    return 0;

                // MinValue means no name change is pending, which reports unlimited days.
                // Otherwise the result is 10 minus the whole days elapsed, and it goes negative
                // once the window has passed.
                return (GetInstance().nameChange == DateTime.MinValue) ? int.MaxValue :
                    nameChangePeriod - (GetInstance().runtime - GetInstance().nameChange).Days;
            }
        }


        /// <summary>
        /// Must run before GetInstance on a small-business host, because GetInstance reads the
        /// uid's entry with the indexer, which throws KeyNotFoundException when the key is absent.
        /// TryAdd leaves existing entries alone, so repeated calls keep instances that were already
        /// created.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if(uid != null)
            {
                singletonSmallBusiness.TryAdd(uid, null);
            }
            else
            {
                foreach (var smallBusiness in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    singletonSmallBusiness.TryAdd(smallBusiness.Uid, null);
                }
            }
            
        }

        internal static Installation GetInstance()
        {
            // The instance is chosen per call by the current static uid, so callers on different
            // uids get different state.
            if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (singletonSmallBusiness[ToolBox.Cloud.SmallBusiness.StaticUid] == null)
                    singletonSmallBusiness[ToolBox.Cloud.SmallBusiness.StaticUid] = new Installation();

                return singletonSmallBusiness[ToolBox.Cloud.SmallBusiness.StaticUid];
            }
            else
            {
                if (singleton == null)
                    singleton = new Installation();

                return singleton;
            }
        }

        private Installation()
        {

        }

        /// <summary>
        /// Check runs once synchronously, so the mode is set before this returns.
        /// </summary>
        public void InitAndCheck()
        {
            Check();

            new System.Threading.Thread(
                () =>
                {
                    try
                    {
                        // The loop never ends on its own. Any exception reaches the empty catch,
                        // which ends the thread, and runtime stops advancing through this loop.
                        while (true)
                        {
                            var before = DateTime.Now;
                            // Sleeps one minute per iteration.
                            System.Threading.Thread.Sleep(new System.TimeSpan(0, 0, 1, 0, 0));
                            // Next(10000) yields 0 to 9999, and 2000 of those are multiples of 5,
                            // so a full Check and device update runs on about one minute in five.
                            if (new Random().Next(10000) % 5 == 0)
                            {
                                Check();
                                DeviceFactory.UpdateLicenses();
                            }
                            QueueFactory.UpdateLicenses();
                            System.GC.Collect();
                            // Adds the measured wall time of the iteration, not the fixed minute,
                            // so time spent in Check and the updates is counted as well.
                            runtime = runtime.Add(DateTime.Now - before);
                        }
                    }
                    catch
                    {
                    }
                })
            { Name = ToolBox.Cloud.SmallBusiness.GetNameForThread(nameof(InitAndCheck)) }.Start();
        }

        /// <summary>
        /// Affects only trial installations that are not yet pro. Setting Config.TrialPro before
        /// Check lets the trial branch pick it up as the pro flag.
        /// </summary>
        public void EnableTrialPro()
        {
            if (LicenseMode == Mode.Trial && !ProVersion)
            {
                Config.TrialPro = true;
                Check();
            }
        }

        private void Check()
        {
            // The same randomly picked file is both read during the merge and rewritten at the end
            // of Check.
            string hiddenFile = HiddenFiles[new Random().Next(HiddenFiles.Length)];
            UpdateRundata(hiddenFile);

            Mode calculatedMode = Mode.Demo;
            LicenseDataStatus licenseDataStatus = default;
            bool licenceActive = false;

            LicenseDataEfMops licenseDataEfMops = null;
            LicenseDataTallezo licenseDataTallezo = null;
            bool correctRegKey;
            string licenseId;
            int licensePeriodOfValidity;
            // One product parses its license with LicenseDataTallezo and all others with
            // LicenseDataEfMops. Only the object matching the product is created, and the other
            // stays null.
            if (ApplicationInfo.Product.Name == "talleZo")
            {
                licenseDataTallezo = new LicenseDataTallezo(Config.License);
                correctRegKey = licenseDataTallezo.RegistrationKey == Config.RegistrationKey;
                licenseId = licenseDataTallezo.LicenseID;
                licensePeriodOfValidity = licenseDataTallezo.PeriodOfValidity;
            }
            else
            {
                licenseDataEfMops = new LicenseDataEfMops(Config.License);
                correctRegKey = licenseDataEfMops.RegistrationKey == Config.RegistrationKey;
                licenseId = licenseDataEfMops.LicenseID;
                licensePeriodOfValidity = licenseDataEfMops.PeriodOfValidity;
            }

            // The configured license counts only when its registration key equals the configured
            // registration key.
            if (correctRegKey) //This installation had a license
            {


                LicenseDataStatus status = ApplicationInfo.Product.Name == "talleZo" ? licenseDataTallezo.Validate() : licenseDataEfMops.Validate();
                licenseDataStatus = status;
                // The license also needs a recorded acceptance date, supplied by TrySaveLicense or
                // by merged rundata. A configured license without one falls back to trial or demo.
                if (licensedDate.ContainsKey(licenseId))
                {
                    DateTime licenseValidTime = default;
                    if (ApplicationInfo.Product.Name == "MOPS")
                        licenseValidTime = licensedDate[licenseId].AddMonths(licensePeriodOfValidity);
                    else
                        licenseValidTime = licensedDate[licenseId].AddDays(licensePeriodOfValidity);
                        
                    // A period of 0 never expires. Otherwise expiry is compared with runtime, so
                    // turning the system clock back does not extend a license.
                    if ((licensePeriodOfValidity == 0 || licenseValidTime > runtime))
                    {
                        if (status == LicenseDataStatus.OK)
                        {
                            // SetInstallationDataFromLicense can still return Demo, in which case
                            // licenceActive stays false and the trial or demo branch below
                            // overwrites the fields it set.
                            calculatedMode = SetInstallationDataFromLicense(licenseDataEfMops, licenseDataTallezo);
                            licenceActive = calculatedMode == Mode.Licensed;
                        }
                    }
                }
            }

            if (licenceActive.Equals(false))
            {
                // During the trial all device counts are unlimited and the active license is
                // cleared, so LicenseExpires reports no expiry.
                if (TrialDaysLeft > 0)
                {
                    pro = ApplicationInfo.Product.Name == "talleZo" || Config.CloudMode ? true : Config.TrialPro;
                    mfpLicensesCount = int.MaxValue;
                    icLicensesCount = int.MaxValue;
                    printerLicensesCount = int.MaxValue;
                    // For the two products named here, the trial's maintenance is the product
                    // release date. HasMaintenance then holds for as long as runtime has not
                    // passed it.
                    if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo")
                        maintenance = ApplicationInfo.Product.Released;
                    currentLicense = string.Empty;
                    pov = 0;
                    calculatedMode = Mode.Trial;
                }
                else
                {
                    // After the trial, all counts drop to zero and maintenance is set to expired
                    // for the same two products.
                    pro = ApplicationInfo.Product.Name == "talleZo" || Config.CloudMode ? true : Config.TrialPro;
                    mfpLicensesCount = 0;
                    icLicensesCount = 0;
                    printerLicensesCount = 0;
                    if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo")
                        maintenance = DateTime.MinValue;
                    currentLicense = string.Empty;
                    pov = 0;
                    calculatedMode = Mode.Demo;
                }
            }

            #region LOG

            // The full startup block is logged on the first call; later calls log only when the
            // mode differs from the last logged one.
            if (initLog || lastModeForLog != calculatedMode)
            {
                string message = "Product=" + ApplicationInfo.Product.Name + " License mode =" + calculatedMode + " state=" + licenseDataStatus;
                if (initLog)
                {
                    Logger.System().Info("Init. " + message);
                    Logger.System().Info("HasMaintenance=" + HasMaintenance + " MaintenanceDate=" + maintenance);
                    Logger.System().Info("TrialDaysLeft=" + TrialDaysLeft + " HasValidVersion=" + HasValidVersion + " LastRunningVersion=" + LastRunningVersion + " InstallationTime = " + InstallationTime);
                    
                    InstallToken currentToken = null;
                    // Token details are logged only for diagnosis. Failures are caught and logged
                    // so they never stop Check.
                    try
                    {
                        currentToken = ApplicationInfo.Product.Name == "talleZo" ? licenseDataTallezo.GetCurrentToken() : licenseDataEfMops.GetCurrentToken();
                        Logger.System().Info(currentToken.Hostname + "@" + currentToken.Domain);
                    }
                    catch (Exception e)
                    {
                        Logger.System().Info("Exception1=" + e.Message);
                    }

                    try
                    {
                        InstallToken licenceToken = (ApplicationInfo.Product.Name == "talleZo" ? licenseDataTallezo.GetLicenseToken() : licenseDataEfMops.GetLicenseToken());
                        // The two digits show whether the BIOS id and the system id of this
                        // machine match the license token.
                        Logger.System().Info(licenceToken.Hostname + "@" + licenceToken.Domain + " " + (currentToken.BiosID == licenceToken.BiosID ? "1" : "0") + (currentToken.SystemID == licenceToken.SystemID ? "1" : "0"));
                    }
                    catch (Exception e)
                    {
                        Logger.System().Info("Exception2=" + e.Message);
                    }
                    initLog = false;
                }
                else
                {
                    Logger.System().Info("License mode has changed from " + lastModeForLog + " to " + calculatedMode + " state=" + licenseDataStatus);
                }

                lastModeForLog = calculatedMode;
            }
            #endregion

            // The computed mode is published only here, after every field it depends on has been
            // set.
            mode = calculatedMode;

            // Records the package version unless the mode is Demo, then persists all rundata
            // copies.
            SetVersionAndBackupRundata(hiddenFile, mode);
        }


       
        /// <summary>
        /// Copies the license values into the instance and sets Config.TrialPro when the license is
        /// pro. It then decides between Licensed and Demo from version and maintenance.
        /// </summary>
        private Mode SetInstallationDataFromLicense(LicenseDataEfMops licenseEfMops, LicenseDataTallezo licenseDataTallezo)
        {
            if (ApplicationInfo.Product.Name == "talleZo")
            {
                pro = true;
                Config.TrialPro = true;
                maintenance = licenseDataTallezo.Maintenance;
                mfpLicensesCount = licenseDataTallezo.Mfp;
                icLicensesCount = licenseDataTallezo.Ic;
                printerLicensesCount = licenseDataTallezo.Printer;
                currentLicense = licenseDataTallezo.LicenseID;
                pov = licenseDataTallezo.PeriodOfValidity;
            }
            else
            {
                pro = licenseEfMops.ProVersion;
                // Also sets the pro flag for trial use, so a later trial or demo fallback stays
                // pro.
                if (pro == true) Config.TrialPro = true; //Prevent misc. demo mode bugs when downgrading INF-1190
                if (ApplicationInfo.Product.Name == "bririTo")
                    maintenance = licenseEfMops.Maintenance;

                mfpLicensesCount = licenseEfMops.Mfp;
                icLicensesCount = 0;
                printerLicensesCount = 0;
                currentLicense = licenseEfMops.LicenseID;
                pov = licenseEfMops.PeriodOfValidity;
            }

            var minorBiggerPackage = Application.PackageVersion.ExtractMinor > lastRunningVersion.ExtractMinor;
            var maintenanceBiggerProduct = ApplicationInfo.Product.Released > maintenance;
            // Demo only when both hold: the product was released after maintenance ended, and the
            // package minor is newer than the last recorded one. An installation whose version was
            // already recorded while maintained keeps running as Licensed.
            Mode newMode = (maintenanceBiggerProduct && minorBiggerPackage) ? Mode.Demo : Mode.Licensed;
            if (newMode == Mode.Demo)
            {
                if (minorBiggerPackage)
                    Logger.System().Info("License mode set to " + newMode + " PackageVersion=" + Application.PackageVersion + " LastRunningVersion=" + lastRunningVersion);
                if (maintenanceBiggerProduct)
                    Logger.System().Info("License mode set to " + newMode + " Released=" + DateTimeTools.ToDateTimeString(ApplicationInfo.Product.Released) + " Maintenance=" + maintenance);
            }
            return newMode;
        }

        /// <summary>
        /// Returns None when the license fails validation. Rundata is merged before and written
        /// after in every case.
        /// </summary>
        internal LicensingResult TrySaveLicense(string licString)
        {
            LicensingResult result = LicensingResult.None;
            string hiddenFile = HiddenFiles[new Random().Next(HiddenFiles.Length)];
            UpdateRundata(hiddenFile);

            LicenseDataEfMops licenseDataEfMops = null;
            LicenseDataTallezo licenseDataTallezo = null;
            bool isDowngrade;
            string licenseId;
            bool updateLicense;
            string registrationKey;
            if (ApplicationInfo.Product.Name == "talleZo")
            {
                licenseDataTallezo = new LicenseDataTallezo(licString);
                licenseId = licenseDataTallezo.LicenseID;
                updateLicense = licenseDataTallezo.UpdateLicense;
                registrationKey = licenseDataTallezo.RegistrationKey;
            }
            else
            {
                licenseDataEfMops = new LicenseDataEfMops(licString);
                licenseId = licenseDataEfMops.LicenseID;
                updateLicense = licenseDataEfMops.UpdateLicense;
                registrationKey = licenseDataEfMops.RegistrationKey;
            }

            LicenseDataStatus licenseDataStatus = ApplicationInfo.Product.Name == "talleZo" ? licenseDataTallezo.Validate() : licenseDataEfMops.Validate();
            if (licenseDataStatus == LicenseDataStatus.OK)
            {
                if (ApplicationInfo.Product.Name == "talleZo")
                {
                    isDowngrade = false;
                }
                else
                {
                    // Loading a non-pro license over a pro installation counts as a downgrade. For
                    // the other product it never does.
                    isDowngrade = (!licenseDataEfMops.ProVersion && pro);
                }

                // Accepted unless it is a downgrade, or an update license whose id was never
                // accepted before. Update licenses can only renew an id this installation already
                // knows.
                if (!(isDowngrade || (updateLicense && !licensedDate.ContainsKey(licenseId))))
                {
                    if (!licensedDate.ContainsKey(licenseId))
                    {
                        // Re-entering a known id keeps its original acceptance date, so re-saving
                        // a license does not restart its period.
                        licensedDate.Add(licenseId, runtime);
                    }

                    mode = SetInstallationDataFromLicense(licenseDataEfMops, licenseDataTallezo);
                    Logger.System().Info("New license. Set license mode to " + mode);

                    // Accepting a license clears any pending name-change window.
                    nameChange = DateTime.MinValue;
                    Config.License = licString;
                    Config.RegistrationKey = registrationKey;
                    result = LicensingResult.Success;
                    // With an admin e-mail configured, license-expiry warnings are enabled and
                    // trial warnings are disabled.
                    if (Config.EmailAdmin != string.Empty)
                    {
                        Config.ExpireWarningLicense = true;
                        Config.ExpireWarningTrial = false;
                    }
                    EventLogger.Info("event.setting.license.info.success");
                }
                else
                {
                    if (isDowngrade)
                    {
                        result = LicensingResult.Downgrade;
                        EventLogger.Error("event.setting.license.error.downgrade");
                    }
                    else
                    {
                        result = LicensingResult.UpdateOnly;
                        EventLogger.Error("event.setting.license.error.only_update");
                    }
                }
            }

            SetVersionAndBackupRundata(hiddenFile, mode);

            return result;
        }

        /// <summary>
        /// Merges the configuration, the backup file and the given file in that order. The given
        /// file is read without license data, so name changes and acceptance dates come only from
        /// the first two sources.
        /// </summary>
        private void UpdateRundata(string hiddenFile)
        {
            string runData = Config.Rundata;
            string backupFile = File.Exists(BackupFile) ? File.ReadAllText(BackupFile) : string.Empty;
            string hideFile = File.Exists(hiddenFile) ? File.ReadAllText(hiddenFile) : string.Empty;

            var version = lastRunningVersion;
            SetInstallationDataFromRunDataString(runData, false);
            SetInstallationDataFromRunDataString(backupFile, false);
            SetInstallationDataFromRunDataString(hideFile, true);
            if(version != lastRunningVersion)
            {
                Logger.System().Info("last running version=" + lastRunningVersion + " (U)");
            }
            // Also pulls runtime up to the current time if the system clock is ahead of the stored
            // value.
            runtime = runtime.CompareTo(DateTime.Now) > 0 ? runtime : DateTime.Now;
        }

        /// <summary>
        /// Exceptions while decrypting or parsing are swallowed and leave the values merged so far,
        /// so a damaged copy is simply skipped.
        /// </summary>
        private void SetInstallationDataFromRunDataString(string str, bool ignoreLicense)
        {
            try
            {
                string decrypt = new Crypter().Decrypt(str);
                if (!string.IsNullOrEmpty(decrypt))
                {
                    // Substring(1) drops the random leading digit that CreateAndWriteRunData puts
                    // in front of the entries.
                    string[] array = decrypt.Substring(1).Split('\u0002');
                    foreach (string task in array)
                    {
                        string[] pair = task.Split('\u0003');
                        if (pair.Length > 1)
                        {
                            switch (pair[0])
                            {
                                case attrVersion:
                                    ProgrammVersion v = new ProgrammVersion(pair[1]);
                                    // The highest version seen across all copies wins.
                                    lastRunningVersion = lastRunningVersion > v ? lastRunningVersion : v;
                                    
                                    break;
                                case attrRuntime:
                                    DateTime r;
                                    if (DateTime.TryParse(pair[1], out r))
                                        runtime = runtime.CompareTo(r) > 0 ? runtime : r;
                                    break;
                                case attrInstall:
                                    DateTime i;
                                    if (DateTime.TryParse(pair[1], out i))
                                        install = install.CompareTo(i) < 0 ? install : i;
                                    break;
                                case attrNameChange:
                                    if (ignoreLicense)
                                        break;
                                    DateTime n;
                                    if (DateTime.TryParse(pair[1], out n))
                                        nameChange = nameChange.CompareTo(n) > 0 ? nameChange : n;
                                    break;
                                case attrLicTime:
                                    if (ignoreLicense)
                                        break;
                                    // The value is a list of id=date pairs separated by
                                    // semicolons. Pairs without '=' or with an unparsable date are
                                    // skipped.
                                    var licTimeString = pair[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    for(int index = 0; index < licTimeString.Length; index++)
                                    {
                                        var licenseTimeString = licTimeString[index];
                                        var indexOfEqual = licenseTimeString.IndexOf("=");
                                        if (indexOfEqual > -1)
                                        {
                                            var licenseId = licenseTimeString.Substring(0, indexOfEqual).Trim();
                                            DateTime spanDateTime;
                                            // The first source holding an id wins. Later copies
                                            // never change an acceptance date that is already
                                            // known.
                                            if (!licensedDate.ContainsKey(licenseId) && DateTime.TryParse(licenseTimeString.Substring(indexOfEqual + 1).Trim(), out spanDateTime))
                                            {
                                                licensedDate.Add(licenseId, spanDateTime);
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Records the running package as the last version only outside demo mode and only when the
        /// minor part differs.
        /// </summary>
        private void SetVersionAndBackupRundata(string hiddenFile, Mode _mode)
        {
            var version = lastRunningVersion;
            var lastRunningVersionExtractMinor = lastRunningVersion.ExtractMinor;
            var currentVersionExtractMinor = Application.PackageVersion.ExtractMinor;
            if (lastRunningVersionExtractMinor != currentVersionExtractMinor && _mode != Mode.Demo)
            {
                Text.UpdateFiles();
                lastRunningVersion = Application.PackageVersion;
            }
            if (version != lastRunningVersion)
            {
                Logger.System().Info("last running version=" + lastRunningVersion + " (S)");
            }
            CreateAndWriteRunData(hiddenFile);
        }

        /// <summary>
        /// Builds the rundata string and writes it, encrypted, to configuration, the backup file,
        /// the temp file and the given file. Each write has its own try, so one failure does not
        /// stop the others.
        /// </summary>
        private void CreateAndWriteRunData(string hiddenFile)
        {
            // A random digit from 0 to 9 comes first, so identical data does not always produce
            // the same plain text.
            string s = new Random().Next(10).ToString();
            s += attrVersion + "\u0003" + lastRunningVersion.ToString() + "\u0002";
            // Dates are written with DateTime.ToString and read back with DateTime.TryParse, so
            // both depend on the current culture.
            s += attrRuntime + "\u0003" + runtime.ToString() + "\u0002";
            s += attrInstall + "\u0003" + install.ToString() + "\u0002";
            s += attrNameChange + "\u0003" + nameChange.ToString() + "\u0002";
            s += attrLicTime + "\u0003";
            foreach (KeyValuePair<string, DateTime> kvp in licensedDate)
            {
                s += kvp.Key + "=" + kvp.Value.ToString() + ";";
            }
            s += "\u0002";

            s = new Crypter().Encrypt(s);

            try
            {
                Config.Rundata = s;
            }
            catch { }

            try
            {
                File.WriteAllText(BackupFile, s);
            }
            catch { }

            try
            {
                File.WriteAllText(tempFile, s);
            }
            catch { }

            try
            {
                File.WriteAllText(hiddenFile, s);
            }
            catch { }
        }

        internal enum Mode
        {
            Trial,
            Licensed,
            Demo
        }

        /// <summary>
        /// None when validation fails; Success when the license is accepted; Downgrade for a
        /// non-pro license over a pro installation; UpdateOnly for an update license whose id was
        /// never accepted.
        /// </summary>
        internal enum LicensingResult
        {
            None,
            Success,
            Downgrade,
            UpdateOnly
        }
    }
}
