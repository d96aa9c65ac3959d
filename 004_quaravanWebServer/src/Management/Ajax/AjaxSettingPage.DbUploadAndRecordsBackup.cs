/*
 * Ajax handlers for the settings page that manage database and records-collection backups:
 * uploading backup files, creating, restoring, deleting and downloading records backups, purging
 * old records, suggesting backup file names and reporting size limits. Each handler reads its
 * arguments from WebRequestArguments and answers with a JObject, either a "message" or "url" on
 * success or one built by WebTools.CreateErrorJson or CreateWarningJson on failure. Upload
 * handlers take a temporary file the web layer has already stored, check it against cloud-mode
 * size quotas, the extension, directory containment and existing names, then move it into place.
 * Records backup and restore share the BackupAndRestore processing flags so the two never run at
 * the same time.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace quaravan.WebServer.Management.Ajax
{
  internal sealed partial class AjaxSettingPage
  {
    /// <summary>
    /// Moves an uploaded database backup file into the backup directory
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbUpload(WebRequestArguments webArgs)
    {
      JObject result = new JObject();

      // Path of the temporary file the upload layer wrote; this method either moves it into the
      // backup directory or deletes it in the finally block.
      string uniqueFilePath = webArgs.GetStringValue("unique_file_path");

      // Check if backup directory exists
      if (!Directory.Exists(Config.BackupPath))
      {
        Directory.CreateDirectory(Config.BackupPath);
      }

      // no file found, print error
      if (string.IsNullOrEmpty(uniqueFilePath) || !File.Exists(uniqueFilePath))
      {
        // Returns before the try block, so the finally cleanup does not run here; the temporary
        // file is either missing or the path is empty anyway.
        Logger.Management().Error("While uploading backup file an error has occured."
            + (!string.IsNullOrEmpty(uniqueFilePath) ? " " + uniqueFilePath : ""));

        return WebTools.CreateErrorJson(Text.GetText("setting.box.db.upload.file_upload_error", Config.Language));
      }

      try
      {
        // Check backup directory full?
        if (Config.CloudMode && BackupAndRestore.HasDirectoryExceededSize(out long directorySize))
        {
          string directorySizeFormatted = Helper.FormattedBytes(directorySize, 2, "bytes");
          string maxSizeFormatted = Helper.FormattedBytes(Config.BackupMaxDirSize, 0, "bytes");

          Logger.System().Error("Database backup was not uploaded - directory size has exceeded allowed size: {0}/{1}.", directorySizeFormatted, maxSizeFormatted);
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.backup.dir_reached_max_size", Config.Language), directorySizeFormatted, maxSizeFormatted));
        }

        const string EXT = ".archive";
        string fileName = webArgs.GetStringValue("filename");

        // Path.GetExtension returns the text from the last dot, and the comparison is
        // case-sensitive: "db.archive" passes, while "db.ARCHIVE" and "db.archive.zip" are
        // rejected.
        if (Path.GetExtension(fileName) != EXT)
        {
          return WebTools.CreateWarningJson(Text.GetText("setting.box.db.upload.wrong_extension", Config.Language));
        }

        // Rejects client-supplied names that would resolve outside the backup directory, such as
        // "../x.archive", before any file is touched.
        if (!IsPathInsideDirectory(Path.Combine(Application.MongoDbDefaultBackupDirectory, fileName), Application.MongoDbDefaultBackupDirectory))
        {
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.upload.file_upload_error", Config.Language));
        }

        // Refuses to overwrite an existing backup with the same name.
        if (File.Exists(Path.Combine(Application.MongoDbDefaultBackupDirectory, fileName)))
        {
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.upload.file_already_exists", Config.Language));
        }

        // Is file Size allowed?
        if (Config.CloudMode && new FileInfo(uniqueFilePath).Length >= Config.BackupMaxDirSize)
        {
          string fileSize = Helper.FormattedBytes(new FileInfo(uniqueFilePath).Length, 2, "bytes");
          string maxSizeFormatted = Helper.FormattedBytes(Config.BackupMaxDirSize, 0, "bytes");

          Logger.System().Error("Database backup was not uploaded - its size is exceeding allowed size: {0}/{1}.", fileSize, maxSizeFormatted);
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.upload.file_reached_max_size", Config.Language), fileSize, maxSizeFormatted));
        }

        // Move file to destination
        try
        {
          // After a successful move the temporary path no longer exists, so the finally block
          // finds nothing to delete.
          File.Move(uniqueFilePath, Path.Combine(Application.MongoDbDefaultBackupDirectory, fileName));
        }
        catch (Exception ex)
        {
          Logger.Management().Error("Moving database backup was not possible because of exception: " + ex?.ToString());
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.upload.error.move", Config.Language), ex.ToString()));
        }

        result.Add("message", Text.GetText("setting.box.db.upload.success", Config.Language));
        return result;
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
      finally
      {
        // Runs after every exit from the try, including the warning and error returns, so a
        // rejected upload never leaves its temporary file behind.
        try
        {
          if (File.Exists(uniqueFilePath))
          {
            File.Delete(uniqueFilePath);
          }
        }
        catch (Exception ex)
        {
          Logger.System().Error("Cannot delete temporary file: '" + uniqueFilePath + "'; " + ex.ToString());
        }
      }
    }

    /// <summary>
    /// Creates a backup of the records collection
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbRecordsBackup(WebRequestArguments webArgs)
    {
      JObject result = new JObject();
      string message = "";

      // A second request while a backup runs gets a plain "message" result rather than error JSON,
      // so the page shows it as information.
      if (BackupAndRestore.processingRecordsBackup)
      {
        Logger.System().Info("Records collection backup is already running.");
        result.Add("message", Text.GetText("setting.box.db.records.backup.processing", Config.Language));
        return result;
      }

      // Backup and restore both work on the records collection and are kept mutually exclusive
      // through these two flags.
      if (BackupAndRestore.processingRecordsRestore)
      {
        Logger.System().Info("Records collection backup not possible. Records restore is currently running.");
        result.Add("message", Text.GetText("setting.box.db.records.backup.processing.restore", Config.Language));
        return result;
      }

      // Load new path
      string savePath = Config.RecordsBackupPath;

      // Check backup directory full?
      if (Config.CloudMode && BackupAndRestore.HasRecordsDirectoryExceededSize(out long directorySize))
      {
        string directorySizeFormatted = Helper.FormattedBytes(directorySize, 2, "bytes");
        string maxSizeFormatted = Helper.FormattedBytes(Config.RecordsBackupMaxDirSize, 0, "bytes");

        Logger.System().Error("New Records collection backup was not createad - directory size has exceeded allowed size: {0}/{1}.", directorySizeFormatted, maxSizeFormatted);
        return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.backup.dir_reached_max_size", Config.Language), directorySizeFormatted, maxSizeFormatted));
      }

      // Do backup
      if (!BackupAndRestore.DoBackupOldRecords(webArgs.GetString("fileName"), savePath, ref message))
      {
        return WebTools.CreateErrorJson(message);
      }

      Logger.System().Info("Records collection was successfully backed up.");
      // In cloud mode the success message leaves out the server path; otherwise savePath is
      // formatted into the text.
      if (Config.CloudMode)
      {
        result.Add("message", Text.GetText("setting.box.db.records.backup.success.withoutpath", Config.Language));
      }
      else
      {
        result.Add("message", string.Format(Text.GetText("setting.box.db.records.backup.success", Config.Language), savePath));
      }
      return result;
    }

    /// <summary>
    /// Restores the records collection from a backup file
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbRecordsRestore(WebRequestArguments webArgs)
    {
      JObject result = new JObject();
      string message = "";

      // Mirrors the guard in SettingDoDbRecordsBackup: a restore is refused while either operation
      // is in progress.
      if (BackupAndRestore.processingRecordsBackup)
      {
        Logger.System().Info("Records collection restore not possible. Backup is currently running.");
        result.Add("message", Text.GetText("setting.box.db.records.restore.processing.backup", Config.Language));
        return result;
      }

      if (BackupAndRestore.processingRecordsRestore)
      {
        Logger.System().Info("Records collection restore is already running.");
        result.Add("message", Text.GetText("setting.box.db.records.restore.processing", Config.Language));
        return result;
      }

      try
      {
        // The client sends the base name without extension; ".archive.zip" is appended below.
        string fileName = webArgs.GetStringValue("file");
        // Load new path
        string loadPath = "";

        if (BackupAndRestore.processingRecordsBackup || BackupAndRestore.processingRecordsRestore)
        {
          Logger.System().Info("Restore records collection not possible. Database already processing an action");
          result.Add("message", Text.GetText("setting.box.db.records.restore.processing", Config.Language));
          return result;
        }

        // Containment is checked against the records backup root, which also covers the
        // "schedules" subdirectory probed next.
        if (!IsPathInsideDirectory(Path.Combine(Config.RecordsBackupPath, fileName + ".archive.zip"), Config.RecordsBackupPath))
        {
          throw new ArgumentException("Backup file name is not valid.");
        }

        // Manually created backups sit in the root directory, scheduled ones under "schedules";
        // the root is checked first, so with the same name in both places the root file wins.
        if (File.Exists(Path.Combine(Config.RecordsBackupPath, fileName + ".archive.zip")))
        {
          loadPath = Config.RecordsBackupPath;
        }
        else if (File.Exists(Path.Combine(Config.RecordsBackupPath, "schedules", fileName + ".archive.zip")))
        {
          loadPath = Path.Combine(Config.RecordsBackupPath, "schedules");
        }

        // loadPath stays empty when neither location holds the file, and DoRestoreRecords decides
        // how to answer, reporting failure through message.
        if (!BackupAndRestore.DoRestoreRecords(fileName, loadPath, ref message))
        {
          return WebTools.CreateErrorJson(message);
        }

        Logger.System().Info("Records collection was successfully restored.");
        result.Add("message", Text.GetText("setting.box.db.records.restore.succes.text", Config.Language));
        return result;
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Deletes a records collection backup file
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbRecordsDelete(WebRequestArguments webArgs)
    {
      JObject result = new JObject();

      try
      {
        // The client sends the name without extension, so "RecordsBackup_1" becomes
        // "RecordsBackup_1.archive.zip".
        string fileName = webArgs.GetStringValue("file") + ".archive.zip";
        string backupDirectory = Config.RecordsBackupPath;
        // Names with this prefix are stored in the "schedules" subdirectory; unlike the restore
        // handler, the location comes from the name rather than from probing both places.
        if (fileName.StartsWith("DBRecordsBackupTask"))
        {
          backupDirectory = Path.Combine(Config.RecordsBackupPath, @"schedules\");
        }
        string backupFile = Path.Combine(backupDirectory, fileName);

        // Traversal attempts and missing files get the same "not found" answer.
        if (!IsPathInsideDirectory(backupFile, backupDirectory) || !File.Exists(backupFile))
        {
          Logger.System().Info("Records collection backup file could not be found - \"{0}\"", backupFile);
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.records.delete.error.not_found", Config.Language));
        }

        // A failed delete is reported with the exception text and does not reach the outer catch.
        try { File.Delete(backupFile); }
        catch (Exception ex)
        {
          Logger.Management().Error("Deleting records collection backup was not possible because of exception: " + ex?.ToString());
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.delete.error.delete", Config.Language), ex.ToString()));
        }

        Logger.System().Info("Records collection backup was deleted.");
        result.Add("message", Text.GetText("setting.box.db.records.delete.succes.text", Config.Language));
        return result;
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Copies a records collection backup file to the download directory
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbRecordsDownload(WebRequestArguments webArgs)
    {
      JObject result = new JObject();

      try
      {
        // Resolves the file exactly as SettingDoDbRecordsDelete does, including the "schedules"
        // routing by name prefix.
        string fileName = webArgs.GetStringValue("file") + ".archive.zip";
        string backupDirectory = Config.RecordsBackupPath;
        if (fileName.StartsWith("DBRecordsBackupTask"))
        {
          backupDirectory = Path.Combine(Config.RecordsBackupPath, @"schedules\");
        }
        string backupFile = Path.Combine(backupDirectory, fileName);

        if (!IsPathInsideDirectory(backupFile, backupDirectory) || !File.Exists(backupFile))
        {
          Logger.System().Info("Records collection backup file could not be found - \"{0}\"", backupFile);
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.records.download.error.not_found", Config.Language));
        }

        // Copy file to download directory
        string copy_fileName = fileName;
        try
        {
          // Picks a free name in the download directory by appending a counter after the full
          // name: if "a.archive.zip" exists, the next try is "a.archive.zip_1", then
          // "a.archive.zip_2", and so on.
          for (int i = 1; i < int.MaxValue; i++)
          {
            if (!File.Exists(Path.Combine(Application.DownloadDirectory, copy_fileName)))
              break;
            else
              copy_fileName = fileName + "_" + i.ToString();
          }

          // Copies instead of moving, so the backup stays in place while the download directory
          // gets its own copy.
          File.Copy(backupFile, Path.Combine(Application.DownloadDirectory, copy_fileName));
        }
        catch (Exception ex)
        {
          Logger.Management().Error("Copying records collection backup was not possible because of exception: " + ex?.ToString());
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.download.error.copy", Config.Language), ex.ToString()));
        }

        Logger.System().Info("Records collection backup '{0}' was copied to download directory.", copy_fileName);
        // The client receives a relative URL under /download/ rather than file content.
        result.Add("url", "/download/" + copy_fileName);
        return result;
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
    }

    /// <summary>
    /// Moves an uploaded records collection backup file into the records backup directory
    /// </summary>
    /// <param name="webArgs"></param>
    /// <returns>JObject</returns>
    public JObject SettingDoDbRecordsUpload(WebRequestArguments webArgs)
    {
      JObject result = new JObject();

      // Same temporary-upload contract as SettingDoDbUpload, but aimed at the records backup
      // directory.
      string uniqueFilePath = webArgs.GetStringValue("unique_file_path");

      // Check if backup directory exists
      if (!Directory.Exists(Config.RecordsBackupPath))
      {
        Directory.CreateDirectory(Config.RecordsBackupPath);
      }

      // no file found, print error
      if (string.IsNullOrEmpty(uniqueFilePath) || !File.Exists(uniqueFilePath))
      {
        Logger.Management().Error("While uploading backup file an error has occured."
            + (!string.IsNullOrEmpty(uniqueFilePath) ? " " + uniqueFilePath : ""));

        return WebTools.CreateErrorJson(Text.GetText("setting.box.db.records.upload.file_upload_error", Config.Language));
      }

      try
      {
        // Check backup directory full?
        if (Config.CloudMode && BackupAndRestore.HasRecordsDirectoryExceededSize(out long directorySize))
        {
          string directorySizeFormatted = Helper.FormattedBytes(directorySize, 2, "bytes");
          string maxSizeFormatted = Helper.FormattedBytes(Config.RecordsBackupMaxDirSize, 0, "bytes");

          Logger.System().Error("Records collection backup was not uploaded - directory size has exceeded allowed size: {0}/{1}.", directorySizeFormatted, maxSizeFormatted);
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.backup.dir_reached_max_size", Config.Language), directorySizeFormatted, maxSizeFormatted));
        }

        // Records backups are zip files, so only the last extension is checked: "x.archive.zip"
        // and "x.zip" both pass.
        const string EXT = ".zip";
        string fileName = webArgs.GetStringValue("filename");

        if (Path.GetExtension(fileName) != EXT)
        {
          return WebTools.CreateWarningJson(Text.GetText("setting.box.db.records.upload.wrong_extension", Config.Language));
        }

        if (!IsPathInsideDirectory(Path.Combine(Config.RecordsBackupPath, fileName), Config.RecordsBackupPath))
        {
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.records.upload.file_upload_error", Config.Language));
        }

        // Existing records backups are never overwritten by an upload.
        if (File.Exists(Path.Combine(Config.RecordsBackupPath, fileName)))
        {
          return WebTools.CreateErrorJson(Text.GetText("setting.box.db.records.upload.file_already_exists", Config.Language));
        }

        // Is file Size allowed?
        if (Config.CloudMode && new FileInfo(uniqueFilePath).Length >= Config.RecordsBackupMaxDirSize)
        {
          string fileSize = Helper.FormattedBytes(new FileInfo(uniqueFilePath).Length, 2, "bytes");
          string maxSizeFormatted = Helper.FormattedBytes(Config.RecordsBackupMaxDirSize, 0, "bytes");

          Logger.System().Error("Records collection backup was not uploaded - its size is exceeding allowed size: {0}/{1}.", fileSize, maxSizeFormatted);
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.upload.file_reached_max_size", Config.Language), fileSize, maxSizeFormatted));
        }

        // Move file to destination
        try
        {
          File.Move(uniqueFilePath, Path.Combine(Config.RecordsBackupPath, fileName));
        }
        catch (Exception ex)
        {
          Logger.Management().Error("Moving records collection backup was not possible because of exception: " + ex?.ToString());
          return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.records.upload.error.move", Config.Language), ex.ToString()));
        }

        result.Add("message", Text.GetText("setting.box.db.records.upload.success", Config.Language));
        return result;
      }
      catch (Exception ex)
      {
        Logger.Management().Error(ex);
        return WebTools.CreateErrorJson(ex.Message);
      }
      finally
      {
        // Cleans up the temporary upload on every exit from the try block; after a successful move
        // there is nothing left to delete.
        try
        {
          if (File.Exists(uniqueFilePath))
          {
            File.Delete(uniqueFilePath);
          }
        }
        catch (Exception ex)
        {
          Logger.System().Error("Cannot delete temporary file: '" + uniqueFilePath + "'; " + ex.ToString());
        }
      }
    }

    /// <summary>
    /// Removes all records older than the given date
    /// </summary>
    public JObject SettingRemoveRecords(WebRequestArguments args)
    {
      JObject result = new JObject();
      long amount = 0;
      // Parsed before the try block, so an exception from the date parse leaves this method
      // instead of being logged below.
      DateTime fromDate = DateTime.Parse(args.GetString("date"));

      try
      {
        // Collects the OIDs of every record from DateTime.MinValue up to fromDate, so all records
        // older than the date are gathered in one list.
        List<OID> batches = DataBase.RecordFactory.GetAllRecordsOidsBetween(DateTime.MinValue, fromDate);
        // Delete is called only when something matched; amount stays 0 otherwise.
        if (batches.Count() > 0)
          amount = DataBase.RecordFactory.Delete(batches);
      }
      catch (Exception ex)
      {
        // After an exception, amount keeps its last value, which is 0 unless Delete already
        // returned, and the success message below is still sent with it.
        Logger.System().Error(ex);
      }

      Logger.System().Info(amount + " Documents affected");
      result.Add("message", string.Format(Text.GetText("setting.box.remove.records.success.time", Config.Language), amount, fromDate.ToDateString()));

      // The same localized text goes to the event log, so the purge is recorded there as well as
      // shown to the user.
      EventLogger.Info(string.Format(Text.GetText("setting.box.remove.records.success.time", Config.Language), amount, fromDate.ToDateString()));
      return result;
    }

    public JObject SettingGetBackupFileName()
    {
      JObject result = new JObject();

      // On a small-business host the base name gets the instance's StaticUid, for example
      // "<product>_<uid>", so backups from different instances can be told apart; otherwise it is
      // the lowercased product name alone.
      string fileName = (CloudManager.StartupInfo.IsSmallBusinessHost) ? ApplicationInfo.Product.Name.ToLower() + "_" + SmallBusiness.StaticUid : ApplicationInfo.Product.Name.ToLower();

      // BackupAndRestore turns the base name into the suggested file name; the backup directory is
      // returned too so the page can show where the file will go.
      result.Add("fileName", BackupAndRestore.GetBackupFileNameSuggestion(fileName));
      result.Add("path", Config.BackupPath);
      return result;
    }

    public JObject SettingGetBackupRecordsFileName()
    {
      JObject result = new JObject();

      // Same pattern as SettingGetBackupFileName, with the fixed base "RecordsBackup" instead of
      // the product name.
      string fileName = (CloudManager.StartupInfo.IsSmallBusinessHost) ? "RecordsBackup_" + SmallBusiness.StaticUid : "RecordsBackup";

      result.Add("fileName", BackupAndRestore.GetRecordsBackupFileNameSuggestion(fileName));
      result.Add("path", Config.RecordsBackupPath);
      return result;
    }

    public JObject SettingIsAllowedBackupSizeExceeded()
    {
      JObject result = new JObject();

      // Check backup directory full?
      if (Config.CloudMode && BackupAndRestore.HasDirectoryExceededSize(out long directorySize))
      {
        result.Add("exceeded", true);

        string directorySizeFormatted = Helper.FormattedBytes(directorySize, 2, "bytes");
        string maxSizeFormatted = Helper.FormattedBytes(Config.BackupMaxDirSize, 0, "bytes");
        result.Add("message", string.Format(Text.GetText("setting.box.db.backup.dir_reached_max_size", Config.Language), directorySizeFormatted, maxSizeFormatted));
      }
      else
      {
        result.Add("exceeded", false);
      }

      return result;
    }

    public JObject SettingIsAllowedRecordBackupSizeExceeded()
    {
      JObject result = new JObject();

      // Check backup directory full?
      if (Config.CloudMode && BackupAndRestore.HasRecordsDirectoryExceededSize(out long directorySize))
      {
        result.Add("exceeded", true);

        string directorySizeFormatted = Helper.FormattedBytes(directorySize, 2, "bytes");
        string maxSizeFormatted = Helper.FormattedBytes(Config.RecordsBackupMaxDirSize, 0, "bytes");
        result.Add("message", string.Format(Text.GetText("setting.box.db.backup.dir_reached_max_size", Config.Language), directorySizeFormatted, maxSizeFormatted));
      }
      else
      {
        result.Add("exceeded", false);
      }

      return result;
    }

    /// <summary>
    /// Both paths are made absolute with Path.GetFullPath, which resolves "." and ".." and relative
    /// parts against the current directory; an empty base means the current directory.
    /// </summary>
    private static bool IsPathInsideDirectory(string path, string baseDirectory)
    {
      string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
      // The trailing separator keeps sibling directories from matching: with base "/data/backup",
      // the path "/data/backup2/f" would pass a plain prefix test, but fails against
      // "/data/backup/".
      if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        basePath += Path.DirectorySeparatorChar;
      }
      // The prefix test ignores case. Example: base "/data/backup" and path
      // "/data/backup/../x.archive" resolve to "/data/backup/" and "/data/x.archive", so the
      // result is false.
      return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    public JObject SettingIsFileSizeExceededAllowed(WebRequestArguments args)
    {
      JObject result = new JObject();
      // A missing size reads as -1, which is below any non-negative quota and so is reported as
      // not exceeded.
      long size = args.GetLong("size", -1);

      // Is file size allowed?
      if (Config.CloudMode && size >= Config.BackupMaxDirSize)
      {
        result.Add("exceeded", true);

        string fileSizeFormatted = Helper.FormattedBytes(size, 2, "bytes");
        string maxSizeFormatted = Helper.FormattedBytes(Config.BackupMaxDirSize, 0, "bytes");
        result.Add("message", string.Format(Text.GetText("setting.box.db.upload.file_reached_max_size", Config.Language), fileSizeFormatted, maxSizeFormatted));
      }
      else
      {
        result.Add("exceeded", false);
      }

      return result;
    }
  }
}
