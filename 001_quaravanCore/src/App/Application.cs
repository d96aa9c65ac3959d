/*
 * Resolves every file and folder location the application uses, from tool executables and database
 * files to web, upload, installer and language folders. Each is a property recomputed on every
 * read from a base directory one level above the executable's folder. Most paths are fixed joins
 * onto BaseDirectory. Those routed through GetPersitentDir, GetWebDir or GetInstallerDir move when
 * Config.CloudMode is on, and move again into a folder named after StaticUid when StartupInfo
 * reports a small-business host. Only CSProduct is fixed at type initialisation, so other paths
 * read before and after a mode or uid change can differ. LogAll prints them all to the console.
 */
using System;
using System.IO;
using static quaravan.ToolBox.Cloud.SmallBusiness;
using static quaravan.ToolBox.Cloud.CloudManager;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.App
{
    /// <summary>
    /// Holds no state of its own apart from the CSProduct field; all other members are getters or
    /// helpers computed from Config.CloudMode, StartupInfo, StaticUid and ApplicationInfo at each
    /// call.
    /// </summary>
    static class Application
    {
        /// <summary>
        /// Evaluated once when the type is initialised. Two product names are recognised; any other
        /// gives a value no declared CSProduct member stands for (unknown).
        /// </summary>
        public static CSProduct CSProduct = ApplicationInfo.Product.Name == "MOPS" ? CSProduct.MOPS : ApplicationInfo.Product.Name == "bririTo" ? CSProduct.BRIRITO : (CSProduct)(-1);
        /// <summary>
        /// Builds a new ProgrammVersion from a fixed literal on every read, so each caller gets a
        /// fresh instance.
        /// </summary>
        internal static ProgrammVersion PackageVersion
        {
            get
            {
                string versionString = @"5.7.3.0";
                return new ProgrammVersion(versionString);
            }
        }

        /// <summary>
        /// Always returns the empty literal, so appending it to a version string leaves that string
        /// unchanged.
        /// </summary>
        internal static string PackageVersionSuffix
        {
            get
            {
                string versionSuffix = @"";
                return versionSuffix;
            }
        }

        /// <summary>
        /// Parent of the AppDomain base directory: appending \..\ and normalising with GetFullPath
        /// turns a base such as C:\app\bin\ into C:\app\, whose trailing backslash the
        /// concatenations below rely on instead of adding their own separator.
        /// </summary>
        internal static string BaseDirectory
        {
            get
            {
                return Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"\..\");
            }
        }
        /// <summary>
        /// Read from ApplicationInfo on each access; it is used for the database executable name
        /// and both registry keys.
        /// </summary>
        private static string productName
        {
            get
            { 
                return ApplicationInfo.Product.Name;
            }
        }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the chosen server binary
        /// matches the process bitness; the product name is lower-cased into the file name, e.g. a
        /// name Abc gives bin\abcdb64.exe.
        /// </summary>
        internal static string MongodExe
        {
            get
            {
                return BaseDirectory + (IntPtr.Size == 8 ? @"bin\" + productName.ToLower() + "db64.exe" : @"bin\" + productName.ToLower() + "db32.exe");
            }
        }

        internal static string MongoDump
        {
            get
            {
                return BaseDirectory + @"bin\mongodump.exe";
            }
        }

        internal static string MongoRestore
        {
            get
            {
                return BaseDirectory + @"bin\mongorestore.exe";
            }
        }

        /// <summary>
        /// Key under the native SOFTWARE hive; RegistryDirectoryPM gives the same key under
        /// Wow6432Node, where 32-bit programs' entries are redirected on 64-bit Windows.
        /// </summary>
        internal static string RegistryDirectoryDM
        {
            get
            {
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\" + productName + @"\";
            }
        }

        internal static string RegistryDirectoryPM
        {
            get
            {
                return @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\" + productName + @"\";
            }
        }

        /// <summary>
        /// Shared persistent root for cloud mode; SmallBusinessPersistentFolder nests StaticUid one
        /// level deeper for per-uid data.
        /// </summary>
        internal static string PersistentFolder
        {
            get
            {
                return BaseDirectory + "persistent\\";
            }
        }

        /// <summary>
        /// Built even when the host is not a small-business host; GetPersitentDir only picks it
        /// when StartupInfo.IsSmallBusinessHost is true and StaticUid differs from the literal it
        /// is compared with.
        /// </summary>
        internal static string SmallBusinessPersistentFolder
        {
            get
            {
                return BaseDirectory + @"persistent\" + StaticUid + "\\";
            }
        }

        internal static string Pcl6Exe
        {
            get
            {
                return BaseDirectory + @"bin\prepc.exe";
            }
        }

        internal static string Gswin32cExe
        {
            get
            {
                return BaseDirectory + @"bin\preps.exe";
            }
        }

        /// <summary>
        /// On premise this is etc\html\tmp\preview\ under BaseDirectory; in cloud mode it is the
        /// preview\ folder of whichever persistent root GetPersitentDir selects.
        /// </summary>
        internal static string PrintPreviewAbsoluteDir
        {
            get
            {
                return GetPersitentDir(BaseDirectory + @"etc\html\tmp\", @"preview\");
            }
        }
        /// <summary>
        /// Fixed relative form of the preview folder; unlike PrintPreviewAbsoluteDir it does not
        /// change with cloud mode.
        /// </summary>
        internal static string HpPrintPreviewRelativeDir
        {
            get
            {
                return @"..\html\tmp\preview\";
            }
        }

        /// <summary>
        /// In cloud mode the database sits in the shared persistent root even on a small-business
        /// host, unlike the backup folders below, which GetPersitentDir may place per uid. The
        /// result has no trailing backslash.
        /// </summary>
        internal static string MongoDbDirectory
        {
            get
            {
                return (Config.CloudMode ? PersistentFolder : BaseDirectory) + @"db";
            }
        }

        internal static string MongoDbDefaultBackupDirectory
        {
            get
            {
                return GetPersitentDir(BaseDirectory, @"db\backup\");
            }
        }

        /// <summary>
        /// Relies on the trailing backslash of db\backup\, so appending records\ yields
        /// ...\db\backup\records\.
        /// </summary>
        internal static string MongoDbDefaultRecordsBackupDirectory
        {
            get
            {
                return MongoDbDefaultBackupDirectory + @"records\";
            }
        }

        internal static string MongoDbLog
        {
            get
            {
                return BaseDirectory + @"log\db.log";
            }
        }

        internal static string MongoExe
        {
            get
            {
                return BaseDirectory + @"bin\mongo.exe";
            }
        }

        internal static string LexmarkApp
        {
            get
            {
                return BaseDirectory + @"bin\bririto.fls";
            }
        }

        internal static string SnmpTablesDirectory
        {
            get
            {
                return BaseDirectory + @"etc\snmp_tables\";
            }
        }

        internal static string WebDirectory
        {
            get
            {
                return BaseDirectory + @"etc\html";
            }
        }

        internal static string QrSubDirectory
        {
            get
            {
                return @"\images\qr\";
            }
        }

        internal static string UserPortalDirectory
        {
            get
            {
                return BaseDirectory + @"etc\userportal";
            }
        }

        internal static string EwbDirectory
        {
            get
            {
                return BaseDirectory + @"etc\ewb";
            }
        }

        internal static string HpPanelDirectory
        {
            get
            {
                return BaseDirectory + @"etc\hp";
            }
        }

        internal static string Ewb2Directory
        {
            get
            {
                return BaseDirectory + @"etc\ewb2";
            }
        }

        /// <summary>
        /// Moves with cloud mode, while DefaultPrinterDriverDirectory below always stays under
        /// BaseDirectory, so default drivers are read from the installation in every mode.
        /// </summary>
        internal static string PrinterDriverDirectory
        {
            get
            {
                return GetPersitentDir(BaseDirectory+ @"etc\", "printer_driver_archives");
            }
        }

        internal static string DefaultPrinterDriverDirectory
        {
            get
            {
                return BaseDirectory + @"etc\printer_driver_archives\default_printer_drivers";
            }
        }

        /// <summary>
        /// A file path rather than a folder: GetPersitentDir only concatenates strings, so it
        /// serves file names as well.
        /// </summary>
        internal static string IppInstallerImportFilePath
        {
            get
            {
                return GetPersitentDir(BaseDirectory + @"etc\", @"printer_properties.txt");
            }
        }

        /// <summary>
        /// On premise WebDirectory has no trailing backslash, so GetWebDir inserts one:
        /// ...\etc\html plus tmp gives ...\etc\html\tmp.
        /// </summary>
        internal static string WebTempDirectory
        {
            get
            {
                return GetWebDir(WebDirectory, "tmp");
            }
        }

        /// <summary>
        /// Chained onto WebTempDirectory only on premise; in cloud mode GetPersitentDir ignores
        /// that base and returns the persistent root plus uploads, so uploads (and scans below)
        /// leave the web tree.
        /// </summary>
        internal static string UploadDirectory
        {
            get
            {
                return GetPersitentDir(WebTempDirectory, "uploads");
            }
        }

        internal static string ScanDirectory
        {
            get
            {
                return GetPersitentDir(WebTempDirectory, "scans");
            }
        }

        internal static string CsvImportFileDirectory
        {
            get
            {
                return GetPersitentDir(WebDirectory, "csv_import");
            }
        }

        internal static string ProjectImportDirectory
        {
            get
            {
                return GetPersitentDir(WebDirectory, "project_import");
            }
        }

        /// <summary>
        /// Cloud mode uses the shared persistent root, not the per-uid folder, so the same
        /// StartConfig.txt is used whatever StaticUid is.
        /// </summary>
        internal static string StartConfigSettingsDirectory
        {
            get
            {
                return (Config.CloudMode ? PersistentFolder : BaseDirectory) + @"start-config\";
            }
        }

        internal static string StartConfigPath
        {
            get
            {
                return StartConfigSettingsDirectory + @"StartConfig.txt";
            }
        }

        internal static string LanguageDirectory
        {
            get
            {
                return GetPersitentDir(BaseDirectory, @"lang\");
            }
        }

        internal static string ReportDirectory
        {
            get
            {
                return GetWebDir(WebDirectory, @"tmp\reports");
            }
        }

        internal static string DownloadDirectory
        {
            get
            {
                return GetPersitentDir(BaseDirectory, @"download\");
            }
        }

        internal static string WixBaseDirectory => BaseDirectory + @"etc\installer\";

        /// <summary>
        /// Through GetInstallerDir a small-business cloud host gets BaseDirectory\&lt;uid&gt;\work
        /// and \final, outside the WixBaseDirectory tree.
        /// </summary>
        internal static string WixWorkDirectory => GetInstallerDir(WixBaseDirectory, "work");
        internal static string WixFinalDirectory => GetInstallerDir(WixBaseDirectory, "final");

        internal static string ResourceHackerDirectory => BaseDirectory + @"etc\ResourceHacker";
        internal static string ResourceHackerExe => ResourceHackerDirectory + @"\ResourceHacker.exe";
        internal static string ExeTemplatesDirectory => BaseDirectory + @"etc\exe_templates";
        internal static string PopupExeTemplate => ExeTemplatesDirectory + @"\bririTo PopUp.exe";
        /// <summary>
        /// The leading backslash stops GetPersitentDir from adding a separator on premise, so
        /// WebDirectory plus the name gives ...\etc\html\&lt;name&gt;.
        /// </summary>
        internal static string PopupExe => GetPersitentDir(WebDirectory, @"\bririTo PopUp.exe");
        internal static string IppInstallerExeTemplate => ExeTemplatesDirectory + @"\IppInstaller.exe";
        internal static string ClientServiceDirectory => BaseDirectory + @"etc\clientService";
        internal static string IppClientExe => BaseDirectory + @"bin\ippclient.exe";
        /// <summary>
        /// In cloud mode the on-premise base is ignored and addToEnd is appended as given to a
        /// persistent root that already ends in a backslash. On premise one backslash is inserted
        /// only when neither side supplies it, e.g. (...\html, csv_import) gives
        /// ...\html\csv_import, while (...\etc\, lang\) gives ...\etc\lang\.
        /// </summary>
        private static string GetPersitentDir(string onPremiseBaseDir, string addToEnd)
        {
            if (Config.CloudMode)
            {
                // Per-uid folder only when the host is a small-business host and StaticUid differs
                // from the compared literal; otherwise the shared root.
                return StartupInfo.IsSmallBusinessHost && StaticUid != "bririTo.system" ? SmallBusinessPersistentFolder + addToEnd : PersistentFolder + addToEnd;
            }

            if (!onPremiseBaseDir.EndsWith("\\") && !addToEnd.StartsWith("\\"))
            {
                onPremiseBaseDir += "\\";
            }

            return onPremiseBaseDir + addToEnd;
        }
        /// <summary>
        /// Same on-premise rule as GetPersitentDir, but in cloud mode the result stays inside the
        /// web tree: Path.Combine builds WebDirectory\&lt;uid&gt;\&lt;addToEnd&gt; for a
        /// small-business host and WebDirectory\&lt;addToEnd&gt; otherwise, e.g. tmp\reports
        /// becomes ...\etc\html\&lt;uid&gt;\tmp\reports.
        /// </summary>
        private static string GetWebDir(string onPremiseBaseDir, string addToEnd)
        {
            if (Config.CloudMode)
            {
                return StartupInfo.IsSmallBusinessHost && StaticUid != "bririTo.system" ? Path.Combine(WebDirectory, StaticUid, addToEnd) : Path.Combine(WebDirectory, addToEnd);
            }

            if (!onPremiseBaseDir.EndsWith("\\") && !addToEnd.StartsWith("\\"))
            {
                onPremiseBaseDir += "\\";
            }

            return onPremiseBaseDir + addToEnd;
        }
        /// <summary>
        /// Same on-premise rule again; in cloud mode a small-business host gets
        /// BaseDirectory\&lt;uid&gt;\&lt;addToEnd&gt;, any other host
        /// WixBaseDirectory\&lt;addToEnd&gt;.
        /// </summary>
        private static string GetInstallerDir(string onPremiseBaseDir, string addToEnd)
        {
            if (Config.CloudMode)
            {
                return StartupInfo.IsSmallBusinessHost && StaticUid != "bririTo.system" ? Path.Combine(BaseDirectory, StaticUid, addToEnd) : Path.Combine(WixBaseDirectory, addToEnd);
            }

            if (!onPremiseBaseDir.EndsWith("\\") && !addToEnd.StartsWith("\\"))
            {
                onPremiseBaseDir += "\\";
            }

            return onPremiseBaseDir + addToEnd;
        }
        /// <summary>
        /// Writes each resolved path using the current CloudMode and uid, so the output differs
        /// between modes; reading the properties only builds strings and creates no folders.
        /// </summary>
        public static void LogAll()
        {
            Console.WriteLine("CloudMode=" + Config.CloudMode);
            Console.WriteLine("SmartBusiness=" + StartupInfo.IsSmallBusinessHost);
            Console.WriteLine("Application.BaseDirectory=" + BaseDirectory);
            Console.WriteLine("Application.ClientServiceDirectory=" + ClientServiceDirectory);
            Console.WriteLine("Application.CSProduct=" + CSProduct);
            Console.WriteLine("Application.CsvImportFileDirectory=" + CsvImportFileDirectory);
            Console.WriteLine("Application.DefaultPrinterDriverDirectory=" + DefaultPrinterDriverDirectory);
            Console.WriteLine("Application.DownloadDirectory=" + DownloadDirectory);
            Console.WriteLine("Application.Ewb2Directory=" + Ewb2Directory);
            Console.WriteLine("Application.EwbDirectory=" + EwbDirectory);
            Console.WriteLine("Application.ExeTemplatesDirectory=" + ExeTemplatesDirectory);
            Console.WriteLine("Application.Gswin32cExe=" + Gswin32cExe);
            Console.WriteLine("Application.HpPanelDirectory=" + HpPanelDirectory);
            Console.WriteLine("Application.HpPrintPreviewRelativeDir=" + HpPrintPreviewRelativeDir);
            Console.WriteLine("Application.IppClientExe=" + IppClientExe);
            Console.WriteLine("Application.IppInstallerExeTemplate=" + IppInstallerExeTemplate);
            Console.WriteLine("Application.IppInstallerImportFilePath=" + IppInstallerImportFilePath);
            Console.WriteLine("Application.LanguageDirectory=" + LanguageDirectory);
            Console.WriteLine("Application.LexmarkApp=" + LexmarkApp);
            Console.WriteLine("Application.MongoDbDefaultBackupDirectory=" + MongoDbDefaultBackupDirectory);
            Console.WriteLine("Application.MongoDbDefaultRecordsBackupDirectory=" + MongoDbDefaultRecordsBackupDirectory);
            Console.WriteLine("Application.MongoDbDirectory=" + MongoDbDirectory);
            Console.WriteLine("Application.MongoDbLog=" + MongoDbLog);
            Console.WriteLine("Application.MongodExe=" + MongodExe);
            Console.WriteLine("Application.MongoDump=" + MongoDump);
            Console.WriteLine("Application.MongoExe=" + MongoExe);
            Console.WriteLine("Application.MongoRestore=" + MongoRestore);
            Console.WriteLine("Application.PackageVersion=" + PackageVersion);
            Console.WriteLine("Application.PackageVersionSuffix=" + PackageVersionSuffix);
            Console.WriteLine("Application.Pcl6Exe=" + Pcl6Exe);
            Console.WriteLine("Application.PersistentFolder=" + PersistentFolder);
            Console.WriteLine("Application.PopupExe=" + PopupExe);
            Console.WriteLine("Application.PopupExeTemplate=" + PopupExeTemplate);
            Console.WriteLine("Application.PrinterDriverDirectory=" + PrinterDriverDirectory);
            Console.WriteLine("Application.PrintPreviewAbsoluteDir=" + PrintPreviewAbsoluteDir);
            Console.WriteLine("Application.productName=" + productName);
            Console.WriteLine("Application.ProjectImportDirectory=" + ProjectImportDirectory);
            Console.WriteLine("Application.QrSubDirectory=" + QrSubDirectory);
            Console.WriteLine("Application.RegistryDirectoryDM=" + RegistryDirectoryDM);
            Console.WriteLine("Application.RegistryDirectoryPM=" + RegistryDirectoryPM);
            Console.WriteLine("Application.ReportDirectory=" + ReportDirectory);
            Console.WriteLine("Application.ResourceHackerDirectory=" + ResourceHackerDirectory);
            Console.WriteLine("Application.ResourceHackerExe=" + ResourceHackerExe);
            Console.WriteLine("Application.ScanDirectory=" + ScanDirectory);
            Console.WriteLine("Application.SmallBusinessPersistentFolder=" + SmallBusinessPersistentFolder);
            Console.WriteLine("Application.SnmpTablesDirectory=" + SnmpTablesDirectory);
            Console.WriteLine("Application.StartConfigPath=" + StartConfigPath);
            Console.WriteLine("Application.StartConfigSettingsDirectory=" + StartConfigSettingsDirectory);
            Console.WriteLine("Application.UploadDirectory=" + UploadDirectory);
            Console.WriteLine("Application.UserPortalDirectory=" + UserPortalDirectory);
            Console.WriteLine("Application.WebDirectory=" + WebDirectory);
            Console.WriteLine("Application.WebTempDirectory=" + WebTempDirectory);
            Console.WriteLine("Application.WixBaseDirectory=" + WixBaseDirectory);
            Console.WriteLine("Application.WixFinalDirectory=" + WixFinalDirectory);
            Console.WriteLine("Application.WixWorkDirectory=" + WixWorkDirectory);
        }
    }
}
