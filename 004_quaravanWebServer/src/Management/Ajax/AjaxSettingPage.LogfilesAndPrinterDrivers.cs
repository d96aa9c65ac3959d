/*
 * Serves the settings page's Ajax calls for license switching, a cloud subscription summary, log
 * file viewing and download, and printer driver archives, each returning a JObject and reporting
 * failures through WebTools.CreateErrorJson. Log downloads copy or zip files into
 * Application.DownloadDirectory and hand back a relative "download/<name>" link; on a small
 * business host, paths first go through Log.ConvertPathForSmallBusiness. The printer driver
 * handlers share PrinterDriverRefreshLogic: add and remove return its refreshed list, and download
 * runs it before copying, so the driver directory and Config.PrinterDriverList are reconciled on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Newtonsoft.Json.Linq;

using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;


namespace quaravan.WebServer.Management.Ajax
{
    using Log = quaravan.ToolBox.Logger.Log;

    sealed partial class AjaxSettingPage
    {

        ////#region LICENSE

        public JObject SettingDoSwitchLicenseMfp(WebRequestArguments args)
        {
            string lng = Config.Language;

            try
            {
                string oid = args.GetStringValue("oid");
                // The same oid is tried first as a device and then as a smartOne; the JSON reply
                // differs by which lookup succeeds, reporting MFP license counts for a device and
                // IC license counts for a smartOne.
                bool on = WebRequestArguments.ParseBool(args.GetStringValue("on"));

                IDevice dev = null;
                ISmartOne smartOne = null;
                if (!string.IsNullOrEmpty(oid))
                {
                    // Oid.Parse runs before either lookup, so an oid that cannot be parsed ends in
                    // the catch block and its message goes back as the error text.
                    dev = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));
                    if (dev != null)
                    {
                        // The setter may refuse the change, for example when no license is free,
                        // so the value is read back afterwards instead of assuming it took effect.
                        dev.License = on;
                        Logger.Management(nameof(SettingDoSwitchLicenseMfp)).Info($"[{this.execUser}] device {dev.IpAddress}: License > '{dev.License}'");

                        string error = string.Empty;

                        // A mismatch between the requested and resulting state is the only failure
                        // signal here; the reply still carries the actual state and the current
                        // counts, plus the reason from GetLicenseErrorMessage.
                        if (dev.License != on)
                        {
                            error = this.GetLicenseErrorMessage();
                        }

                        return new JObject()
                        {
                            ["on"] = dev.License,
                            ["assignedMfp"] = DataBase.DeviceFactory.LicensesAssigned,
                            ["availableMfp"] = DataBase.DeviceFactory.LicensesAvailable,
                            ["error"] = error
                        };
                    }
                }

                // Reached only when the oid is empty or names no device, so a matching smartOne is
                // changed only if no device shares that oid.
                if (!string.IsNullOrEmpty(oid))
                {
                    smartOne = DataBase.SmartOneFactory.FindByOID(DataBase.Oid.Parse(oid));
                    if (smartOne != null)
                    {
                        smartOne.License = on;
                        Logger.Management(nameof(SettingDoSwitchLicenseMfp)).Info($"[{this.execUser}] smartOne {smartOne.IpAddress}: License > '{smartOne.License}'");

                        string error = string.Empty;

                        if (smartOne.License != on)
                        {
                            error = this.GetLicenseErrorMessage();
                        }

                        return new JObject()
                        {
                            ["on"] = smartOne.License,
                            ["assignedIc"] = DataBase.IcLicenseHelper.LicensesAssigned,
                            ["availableIc"] = DataBase.IcLicenseHelper.LicensesAvailable,
                            ["error"] = error
                        };
                    }
                }

                // Both an empty oid and an oid matching neither a device nor a smartOne end here
                // with the same "unknown device" error.
                Logger.Management(nameof(SettingDoSwitchLicenseMfp)).Error($"[{this.execUser}] unknown device BsonId '{oid}'");
                return WebTools.CreateErrorJson("unknown device");
            }
            catch (System.Exception ex)
            {
                Logger.Management(nameof(SettingDoSwitchLicenseMfp)).Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        public JObject SettingDoShowCloudSubscriptionDetails()
        {
            string text = string.Empty;

            var now = DateTime.Now;
            // GetOrCreateStatByDate creates the month's record when none exists, so this never
            // yields a missing list, only an empty one.
            var listCurrent = DataBase.StatFactory.GetOrCreateStatByDate(now).ActiveSerialNumbers;
            if (listCurrent.Count > 0)
            {
                string mfps = string.Join(", ", listCurrent.ToArray());
                // The month is zero-padded to two digits, so month 3 is shown as "03/" followed by
                // the four-digit year.
                text += string.Format(Text.GetText("setting.license.cloud.subscription_active_mfps_now"), now.Month.ToString("D2") + "/" + now.Year.ToString(), listCurrent.Count, mfps);
            }

            // AddMonths(-1) wraps across the year, so a January call reports December of the
            // previous year.
            var lastMonth = DateTime.Now.AddMonths(-1);
            listCurrent = DataBase.StatFactory.GetOrCreateStatByDate(lastMonth).ActiveSerialNumbers;
            if (listCurrent.Count > 0)
            {
                string mfps = string.Join(", ", listCurrent.ToArray());
                text += string.Format(Text.GetText("setting.license.cloud.subscription_active_mfps_last"), lastMonth.Month.ToString("D2") + "/" + lastMonth.Year.ToString(), listCurrent.Count, mfps);
            }

            // The text stays empty only when both months have no active serial numbers, and then a
            // single "no details" message replaces it.
            if (string.IsNullOrEmpty(text))
            {
                text = Text.GetText("setting.license.cloud.subscription_no_details");
            }

            return WebTools.CreateSuccessJson(text);
        }
        ////#endregion

        ////#region DEBUG

        public JObject SettingGetLogfile(WebRequestArguments args)
        {
            var json = new JObject();

            // The flag keeps overlapping requests from reading the file at the same time; a call
            // that arrives while it is set gets back an empty object with no "log" key.
            if (!logFileAlreadyReading)
            {
                logFileAlreadyReading = true;
                string[] lines = null;

                try
                {
                    string logFile = Log.CurrentLogFile;
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        logFile = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logFile);
                    }

                    FileInfo fileInfo = new FileInfo(logFile);
                    using (var fs = File.OpenRead(logFile))
                    {
                        long startPosition = 0;
                        // Only the tail of the file is sent to the browser; with a 150000-byte
                        // file and a limit of 100000, reading starts at byte offset 50000.
                        if (fileInfo.Length > Config.LogMaxCharsForBrowserLogBox)
                        {
                            startPosition = fileInfo.Length - Config.LogMaxCharsForBrowserLogBox;
                        }
                        fs.Seek(startPosition, SeekOrigin.Begin);

                        using (var textReader = new StreamReader(fs))
                        {
                            lines = textReader.ReadToEnd().Split('\n');
                            // A seek into the middle of the file usually lands inside a line, so
                            // the first fragment is dropped whenever reading did not start at
                            // offset 0.
                            if (startPosition > 0)
                            {
                                lines = lines.Skip(1).ToArray();
                            }
                        }
                    }

                }

                catch { }


                if (lines != null) {
                    json.Add("log", string.Join("\n", lines));
                    }
                logFileAlreadyReading = false;
            }

            return json;
            }

        public JObject SettingDownloadLogfile(WebRequestArguments args)
        {
            var json = new JObject();

            try
            {

                string logFile = Log.CurrentLogFile;
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    logFile = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logFile);
                }

                FileInfo fileInfo = new FileInfo(logFile);
                // The copy overwrites any earlier copy with the same name, so repeated downloads
                // always serve the current content.
                System.IO.File.Copy(logFile, Path.Combine(Application.DownloadDirectory, fileInfo.Name), true);
                // The URI is relative to the web root and built from the file name only, which
                // matches the copy placed in the download directory.
                json.Add("download_uri", "download/" + fileInfo.Name);
                json.Add("download_name", fileInfo.Name);
            }

            catch (Exception ex)
            {
                Logger.Management(nameof(SettingDownloadLogfile)).Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }



            return json;
        }

        public JObject SettingDownloadPmLogfile(WebRequestArguments args)
        {
            var json = new JObject();

            try
            {

                // The Printer Manager log is always taken from its persistent location, with only
                // the small business path conversion applied.
                string logFile = Log.PrinterManagerLogFilePersistent;
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    logFile = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logFile);
                }
                FileInfo fileInfo = new FileInfo(logFile);
                System.IO.File.Copy(logFile, Path.Combine(Application.DownloadDirectory, fileInfo.Name), true);
                json.Add("download_uri", "download/" + fileInfo.Name);
                json.Add("download_name", fileInfo.Name);
            }

            catch (Exception ex)
            {
                Logger.Management(nameof(SettingDownloadPmLogfile)).Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }



            return json;
        }

        public JObject SettingDownloadIppServerLogfile(WebRequestArguments args)
        {
            var json = new JObject();

            try
            {
                // In cloud mode the persistent IPP server log is used and converted for a small
                // business host; otherwise the plain IppServerLogFile path is copied without any
                // conversion.
                if (Config.CloudMode)
                {
                    string logFile = Log.IppServerLogFilePersistent;
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        logFile = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logFile);
                    }
                    FileInfo fileInfo = new FileInfo(logFile);
                    System.IO.File.Copy(logFile, Path.Combine(Application.DownloadDirectory, fileInfo.Name), true);
                    json.Add("download_uri", "download/" + fileInfo.Name);
                    json.Add("download_name", fileInfo.Name);
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(Log.IppServerLogFile);
                    System.IO.File.Copy(Log.IppServerLogFile, Path.Combine(Application.DownloadDirectory, fileInfo.Name), true);
                    json.Add("download_uri", "download/" + fileInfo.Name);
                    json.Add("download_name", fileInfo.Name);
                }
            }

            catch (Exception ex)
            {
                Logger.Management(nameof(SettingDownloadIppServerLogfile)).Error(ex);

                return WebTools.CreateErrorJson(ex.Message);
            }



            return json;
        }

        public JObject SettingDownloadAllLogfiles(WebRequestArguments args)
        {
            var json = new JObject();

            try
            {

                // The archive always has the same fixed name, so each call replaces the previous
                // bundle.
                string zipFilePath = Path.Combine(Application.DownloadDirectory, "logfiles.zip");
                string logDirPath = Path.GetDirectoryName(Log.CurrentLogFile);
                // The full path is taken before the small business conversion so that the
                // conversion receives an absolute directory.
                logDirPath = Path.GetFullPath(logDirPath);
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    logDirPath = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logDirPath);
                }

                // get log directory files names
                var filesInDirectory = new List<string>(Directory.GetFiles(logDirPath, "*.log"));
                Logger.System(nameof(SettingDownloadAllLogfiles)).Info("Will add " + filesInDirectory.Count + " from " + logDirPath + " to logfiles.zip");
                // Cloud mode adds the *.log files from the directory holding the persistent
                // Printer Manager log; the count in this second log line is the combined total,
                // not just the files added from that directory.
                if (Config.CloudMode)
                {
                    string logDirPathPersistent = Path.GetDirectoryName(Log.PrinterManagerLogFilePersistent);
                    logDirPathPersistent = Path.GetFullPath(logDirPathPersistent);
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        logDirPathPersistent = Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logDirPathPersistent);
                    }

                    var filesInPersistentDirectory = new List<string>(Directory.GetFiles(logDirPathPersistent, "*.log"));
                    filesInDirectory.AddRange(filesInPersistentDirectory);
                    Logger.System(nameof(SettingDownloadAllLogfiles)).Info("Will add " + filesInDirectory.Count + " from " + logDirPathPersistent + " to logfiles.zip");
                }

                // delete old file, so that the zip archive is not corrupted
                System.IO.File.Delete(zipFilePath);

                // create current zip archive
                using (var zipArchive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    foreach (string file in filesInDirectory)
                    {
                        // Each file has its own try block, so one unreadable or locked log is
                        // logged as a warning and skipped while the rest are still zipped.
                        try
                        {
                            // On a small business host, any file whose path contains "IPP_SERVER"
                            // is left out of the bundle.
                            if (CloudManager.StartupInfo.IsSmallBusinessHost && file.Contains("IPP_SERVER"))
                            {
                                continue;
                            }
                            // Entries are stored by file name only, so files from the two
                            // directories end up side by side at the archive root.
                            zipArchive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
                        }
                        catch (Exception ex)
                        {
                            Logger.System(nameof(SettingDownloadAllLogfiles)).Warning($"Can't add {file} to logfiles.zip. {ex.Message}");
                        }
                    }
                }

                json.Add("download_uri", "download/" + Path.GetFileName(zipFilePath));
                json.Add("download_name", Path.GetFileName(zipFilePath));
            }
            catch (Exception ex)
            {

                Logger.Management(nameof(SettingDownloadAllLogfiles)).Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }

            return json;
        }

        ////#endregion

        //// #region Licensing

        private string GetLicenseErrorMessage()
        {
            Installation inst = Installation.GetInstance();
            string error = string.Empty;

            // The reason is picked in a fixed order: demo mode first, then neither a valid version
            // nor maintenance, and only otherwise a lack of free licenses.
            if (Installation.LicenseMode == Installation.Mode.Demo)
            {
                error = Text.GetText("setting.license.error.demo_mode");
            }
            else if (!(Installation.HasValidVersion || Installation.HasMaintenance))
            {
                error = Text.GetText("setting.license.error.update_not_valid");
            }
            else
            {
                error = Text.GetText("setting.license.error.not_enough_licenses");
            }

            return error;
        }
        //// #endregion

        #region PrinterDriver

        public JObject SettingPrinterDriverAdd(WebRequestArguments webArgs)
        {
            // The uploaded file sits at a temporary path supplied by the upload step; the finally
            // block removes it whatever the outcome.
            string fileUniquePath = webArgs.GetStringValue("unique_file_path");

            if (string.IsNullOrEmpty(fileUniquePath) || !File.Exists(fileUniquePath))
            {
                Logger.Management(nameof(SettingPrinterDriverAdd)).Error("While uploading driver file an error has occured." + (string.IsNullOrEmpty(fileUniquePath) ? "" : " " + fileUniquePath));
                return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.file_upload_error"));
            }

            try
            {
                string newDriverName = webArgs.GetString("printerDriverName");
                if (string.IsNullOrEmpty(newDriverName))
                {
                    Logger.Management(nameof(SettingPrinterDriverAdd)).Error("No name for printer driver");
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.no_valid_name"));
                }
                FileInfo uniqueFileInfo = new FileInfo(fileUniquePath);

                // do the test of archive itself
                PrinterDriverArchiveStatus result = ValidatePrinterDriverArchiveFile(fileUniquePath);
                if (result == PrinterDriverArchiveStatus.HasNoInfFile)
                {
                    Logger.Management(nameof(SettingPrinterDriverAdd)).Error("Uploaded printer driver has no *.inf file in the root of archive");
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.file_has_no_inf_file"));
                }
                else if (result == PrinterDriverArchiveStatus.NotZip)
                {
                    Logger.Management(nameof(SettingPrinterDriverAdd)).Error("Uploaded printer driver is not a zip file (" + uniqueFileInfo.Name + ")");
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.file_is_not_zip"));
                }
                else if (result == PrinterDriverArchiveStatus.Unknown)
                {
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.unknown_error"));
                }

                // The user-supplied name becomes the stored file name, so the name doubles as the
                // driver's identity in the config list.
                string fileNewName = newDriverName + ".zip";

                //// rename file
                try
                {
                    string destFile = Path.Combine(Application.PrinterDriverDirectory, fileNewName);
                    // Rejects names that would resolve outside the driver directory, such as
                    // "..\x" resolving to the parent or "sub/x" resolving to a subdirectory.
                    if (!IsInPrinterDriverDirectory(destFile))
                    {
                        Logger.Management(nameof(SettingPrinterDriverAdd)).Error("Invalid name for printer driver: " + newDriverName);
                        return WebTools.CreateErrorJson(Text.GetText("setting.box.printer_driver.add.upload.error.no_valid_name"));
                    }
                    // An existing archive with the same name is replaced, so uploading under an
                    // existing name updates that driver.
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }
                    // After a successful move the temporary path no longer exists, so the cleanup
                    // in finally finds nothing to delete.
                    File.Move(fileUniquePath, destFile);
                }
                catch (Exception ex)
                {
                    Logger.Management(nameof(SettingPrinterDriverAdd)).Error("Renaming printer driver archive file was not possible because of exception: " + ex?.ToString());
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.printer_driver.add.upload.error.file_rename_error"), ex.ToString()));
                }

                // update config list
                var driverList = Config.PrinterDriverList;
                // The name is appended only when missing, which keeps the list free of duplicates
                // for this name.
                if (!driverList.Contains(newDriverName))
                {
                    Config.PrinterDriverList = driverList.Union(new List<string>() { newDriverName }).ToList();
                }

                return SettingPrinterDriverRefresh();
            }
            catch (Exception ex)
            {
                Logger.Management(nameof(SettingPrinterDriverAdd)).Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
            finally
            {
                // Cleanup failures are only logged so they cannot replace the result already
                // returned by the try or catch blocks.
                try
                {
                    if (File.Exists(fileUniquePath))
                    {
                        File.Delete(fileUniquePath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.System(nameof(SettingPrinterDriverAdd)).Error($"Cannot delete temporary file: '{fileUniquePath}'; " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Resolves the path and compares only its parent directory with the driver directory,
        /// ignoring case and trailing separators; an empty configured directory counts as the
        /// current directory.
        /// </summary>
        private static bool IsInPrinterDriverDirectory(string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string baseDir = Application.PrinterDriverDirectory;
            baseDir = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators);
            string fileDir = Path.GetDirectoryName(Path.GetFullPath(path));
            // A path such as a drive root has no parent directory, and the null check makes it
            // fail instead of throwing.
            return fileDir != null && string.Equals(fileDir.TrimEnd(separators), baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps the archive check to a status instead of throwing, so callers can choose a message
        /// or delete the file.
        /// </summary>
        private static PrinterDriverArchiveStatus ValidatePrinterDriverArchiveFile(string tempFile)
        {
            try
            {
                // https://stackoverflow.com/questions/17598677/how-can-i-check-if-a-file-exists-within-a-zip-without-needing-to-unpack-it?rq=1

                bool result = false;
                using (ZipArchive zip = ZipFile.OpenRead(tempFile))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        // A zip entry name without "/" lies at the archive root; the ".inf" test
                        // is case-sensitive, so an entry named "Driver.INF" does not count.
                        if (!entry.FullName.Contains("/") && entry.FullName.EndsWith(".inf"))
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result ? PrinterDriverArchiveStatus.Ok : PrinterDriverArchiveStatus.HasNoInfFile;
            }
            catch (InvalidDataException)
            {
                // ZipFile.OpenRead throws InvalidDataException when the file is not a readable zip
                // archive, which is reported as NotZip rather than as an unknown error.
                return PrinterDriverArchiveStatus.NotZip;
            }
            catch (Exception ex)
            {
                Logger.Management(nameof(ValidatePrinterDriverArchiveFile)).Error("Error while analyzing printer driver archive: " + ex.ToString());
                return PrinterDriverArchiveStatus.Unknown;
            }
        }

        public JObject SettingPrinterDriverRemove(WebRequestArguments args)
        {
            // Files are chosen by matching their base names against the request, so no path is
            // built from user input and names without a matching .zip are ignored.
            var printerDriversToDelete = args.GetStringList("printer_driver_list");
            var directoryInfo = new DirectoryInfo(Application.PrinterDriverDirectory);
            foreach (FileInfo driverFile in directoryInfo.GetFiles("*.zip").Where(f => printerDriversToDelete.Contains(Path.GetFileNameWithoutExtension(f.Name))))
            {
                driverFile.Delete();
            }
            return SettingPrinterDriverRefresh();
        }

        public JObject SettingPrinterDriverDownload(WebRequestArguments args)
        {
            // The refresh runs first so that invalid archives are removed and renamed ones carry
            // the .zip extension before files are looked up.
            this.SettingPrinterDriverRefresh();

            var printerDrivers = args.GetStringList("printer_driver_list");

            var result = new List<string>();

            var directoryInfo = new DirectoryInfo(Application.PrinterDriverDirectory);
            var printerDriversList = directoryInfo.GetFiles("*.zip").Select(f => Path.GetFileNameWithoutExtension(f.Name));

            foreach (string driverName in printerDrivers)
            {
                // The requested name goes into a path, so the directory check below rejects names
                // that would point outside the driver directory, as well as names with no file.
                var zipFile = new FileInfo(Path.Combine(Application.PrinterDriverDirectory, driverName + ".zip"));
                if (!IsInPrinterDriverDirectory(zipFile.FullName) || !zipFile.Exists)
                {
                    Logger.Management(nameof(SettingPrinterDriverDownload)).Error("unknown printer driver to download: " + driverName);
                    continue;
                }

                var downloadZipFile = new FileInfo(Path.Combine(Application.DownloadDirectory, zipFile.Name));
                // A name already taken in the download directory gets a fresh GUID prefix,
                // repeated until the name is unused, so earlier downloads are never overwritten.
                while (downloadZipFile.Exists)
                {
                    var guid = Guid.NewGuid().ToString();
                    downloadZipFile = new FileInfo(Path.Combine(Application.DownloadDirectory, guid + "_" + zipFile.Name));
                }

                zipFile.CopyTo(downloadZipFile.FullName);

                // Only the file name is returned, not a "download/" URI as the log handlers do.
                result.Add(downloadZipFile.Name);
            }

            return new JObject() { ["printer_driver_urls"] = new JArray(result) };
        }

        /// <summary>
        /// Checks whether the label chosen by user exists in the printer driver maps stored in Config
        /// if it doesn't - nothing changes
        /// if it does, and the driver is deleted - will be changed to system default driver
        /// if it does and the driver exists - does not change
        /// </summary>
        public static void PrinterDriverRefreshLogic()
        {
            // list of printer drivers in configuration file
            var printerDriversList = Config.PrinterDriverList;
            // Duplicates are removed first so that the filtering and appending below work on
            // unique names.
            printerDriversList = printerDriversList.Distinct().ToList();

            // check if file with archive name exists in directory and create new zip archive for old rename files
            DirectoryInfo directoryInfo = new DirectoryInfo(Application.PrinterDriverDirectory);
            // Every file is checked, not just *.zip, so that valid archives with another extension
            // can be renamed.
            foreach (FileInfo driverFile in directoryInfo.GetFiles())
            {
                var fileNameNoExtention = Path.GetFileNameWithoutExtension(driverFile.Name);

                // delete not valid files
                if (string.IsNullOrEmpty(fileNameNoExtention))
                {
                    // A file whose name is only an extension, such as ".zip", has an empty base
                    // name and is deleted.
                    driverFile.Delete();
                    continue;
                }
                // Any file that is not a zip with a root-level .inf is deleted here, including
                // non-zip files and archives that cannot be read.
                if (ValidatePrinterDriverArchiveFile(driverFile.FullName) != PrinterDriverArchiveStatus.Ok)
                {
                    driverFile.Delete();
                    continue;
                }

                // old versions of driver (",zip" files) rename
                if (driverFile.Extension != ".zip")
                {
                    var destFile = Path.Combine(Application.PrinterDriverDirectory, fileNameNoExtention + ".zip");
                    // If a .zip with the same base name already exists, that one is kept and the
                    // differently named copy is deleted.
                    if (File.Exists(destFile))
                    {
                        driverFile.Delete();
                        continue;
                    }
                    driverFile.MoveTo(destFile);
                }
            }

            // list of zip files in directory
            var actualZipFilesNames = new DirectoryInfo(Application.PrinterDriverDirectory).GetFiles("*.zip")
                                        .Select(f => Path.GetFileNameWithoutExtension(f.Name)).ToList();

            // list of zip files in xml or DB config file
            // cut files that are not in directory
            printerDriversList = printerDriversList.Where(item => actualZipFilesNames.Contains(item)).ToList();

            // list of files that should be in directory
            var expectedZipFiles = printerDriversList;

            // list to do some work with later; this list includes drivers from directory and drivers that were in the configuration already
            foreach (var driverInDirectory in new DirectoryInfo(Application.PrinterDriverDirectory).GetFiles("*.zip").Select(f => Path.GetFileNameWithoutExtension(f.Name))
                                            .Where(item => !expectedZipFiles.Contains(item)))
            {
                printerDriversList.Add(driverInDirectory);
            }

            // save driver list to Config
            Config.PrinterDriverList = printerDriversList;

            // The default driver is reset to the first listed driver when it is empty or no longer
            // present; with no drivers at all it becomes an empty string.
            if (!printerDriversList.Contains(Config.UserportalIppInstallerDefaultPrinterDriver) || string.IsNullOrEmpty(Config.UserportalIppInstallerDefaultPrinterDriver))
            {
                Config.UserportalIppInstallerDefaultPrinterDriver = printerDriversList.FirstOrDefault() ?? string.Empty;
            }

            // check labels config
            var queuePrinterDriverMap = Config.UserportalIppInstallerQueuePrinterDriverMap;

            // Queue mappings are kept when they point to a listed driver or to either of the two
            // default-case values; any other value counts as stale.
            var mismatchedValues = queuePrinterDriverMap.Where(kv => !printerDriversList.Contains(kv.Value) && kv.Value != UserportalProperties.PrinterDriverDefaultCase && kv.Value != UserportalProperties.PrinterDriverDefaultCaseUA).Select(kv => kv.Key).ToList();
            if (mismatchedValues.Count != 0)
            {
                // Stale mappings fall back to the default case, and the map is written back only
                // when something changed.
                mismatchedValues.ForEach(kv => queuePrinterDriverMap[kv] = UserportalProperties.PrinterDriverDefaultCase);
                Config.UserportalIppInstallerQueuePrinterDriverMap = queuePrinterDriverMap;
            }
        }

        public JObject SettingPrinterDriverRefresh()
        {
            PrinterDriverRefreshLogic();
            // The reply carries the list as reconciled by the refresh, so callers always see the
            // directory's actual state.
            return new JObject { ["value"] = PrinterDriversSerialize(Config.PrinterDriverList) };
        }

        public static JArray PrinterDriversSerialize(List<string> printerDrivers)
        {
            // Wraps the names in a JSON array in list order, for the "value" field of the refresh
            // reply.
            return new JArray(printerDrivers);
        }

        #endregion


    }
}
