/*
 * Runs database and registry backups and restores by starting the MongoDB command-line tools and
 * regedit as child processes, and it names and lists the files they produce. Each public Do*
 * method checks or creates the folder and then calls private workers. A full backup dumps the
 * whole database to a ".archive" file and, outside cloud mode, exports two registry keys. A
 * records backup dumps only records older than a cutoff, zips that dump and then deletes those
 * records from the database. Each worker sets a busy flag for its kind of job and clears it before
 * returning: a static bool on a normal host, or the SmallBusiness.StaticUid entry on a
 * small-business host. Tool failure is detected from stderr lines whose second tab field starts
 * with "Failed", or from an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Policy;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// All members are static, so the busy flags are shared by every caller in the process.
    /// </summary>
    class BackupAndRestore
    {
        /// <summary>
        /// True while a full database dump runs on a normal host. A small-business host uses the
        /// dictionary below instead.
        /// </summary>
        public static bool processingBackup { get; set; } = false;
        /// <summary>
        /// Busy flag per small-business uid. The indexer writes in the workers add a missing key.
        /// Count(d =&gt; d.Value) gives how many uids are dumping at the same moment.
        /// </summary>
        private static ConcurrentDictionary<string, bool> processingBackupSmallBusiness = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// True while a records dump, zip and delete runs on a normal host.
        /// </summary>
        public static bool processingRecordsBackup { get; set; } = false;
        private static ConcurrentDictionary<string, bool> processingRecordsBackupSmallBusiness = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// True while a full database restore runs on a normal host.
        /// </summary>
        public static bool processingRestore { get; set; } = false;
        private static ConcurrentDictionary<string, bool> processingRestoreSmallBusiness = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// True while a records restore runs on a normal host.
        /// </summary>
        public static bool processingRecordsRestore { get; set; } = false;
        private static ConcurrentDictionary<string, bool> processingRecordsRestoreSmallBusiness = new ConcurrentDictionary<string, bool>();


        /// <summary>
        /// Seeds false entries for one uid, or for every small business in the startup info when
        /// uid is null. TryAdd leaves an existing entry unchanged, even one that is currently true,
        /// so calling this again never clears the flag of a running job.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if(uid != null)
            {
                processingBackupSmallBusiness.TryAdd(uid, false);
                processingRecordsBackupSmallBusiness.TryAdd(uid, false);
                processingRestoreSmallBusiness.TryAdd(uid, false);
                processingRecordsRestoreSmallBusiness.TryAdd(uid, false);
            }
            else
            {
                // On the null path this reads CloudManager.StartupInfo, so the startup info must
                // already be loaded.
                foreach (StartupInfoData sbData in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    processingBackupSmallBusiness.TryAdd(sbData.Uid, false);
                    processingRecordsBackupSmallBusiness.TryAdd(sbData.Uid, false);
                    processingRestoreSmallBusiness.TryAdd(sbData.Uid, false);
                    processingRecordsRestoreSmallBusiness.TryAdd(sbData.Uid, false);
                }
            }
            
        }
        /// <summary>
        /// A path for Mono's process start, whose native code MONO_IOMAP does not reach (as in 012's MongoDbServer): the
        /// tool's folder (its libraries) is taken from the program's path, and a working folder with a backslash fails.
        /// </summary>
        private static string NativePath(string path) => Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;

        /// <summary>
        /// Dumps the whole database to &lt;backupUrl&gt;/&lt;fileName&gt;.archive with mongodump.
        /// Returns false with errStr set in three cases: the file already exists, a stderr line
        /// reports failure, or starting or reading the process throws.
        /// </summary>
        private static bool BackupDatabase(string fileName, string backupUrl, ref string errStr)
        {
            if(CloudManager.StartupInfo.IsSmallBusinessHost) 
            {
                // The flag is keyed by SmallBusiness.StaticUid, the same uid used in the database
                // name below. It is set first, so the count logged next includes this job.
                processingBackupSmallBusiness[SmallBusiness.StaticUid] = true;

                Logger.System().Info("BackupDatabase process. Number of parallel DB backups:" + processingBackupSmallBusiness.Count(d => d.Value).ToString());
            }
            else
            {
                processingBackup = true;
            }
            


            // fileName has no extension, as GetBackupFileNameSuggestion returns it; the extension
            // is added here.
            string archivePath = fileName + ".archive";

            // check if file does already exist
            foreach (string file in Directory.GetFiles(backupUrl))
            {
                // This is a substring test on the full path. Any file whose path contains
                // <backupUrl>/<fileName>.archive also counts as existing, for example a same-named
                // .archive.zip.
                if (file.Contains(Path.Combine(backupUrl, archivePath)))
                {
                    errStr = Text.GetText("setting.box.db.backup.file.exists", Config.Language);
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // This exit comes before the try block, so finally does not run and the
                        // flag must be cleared here by hand.
                        processingBackupSmallBusiness[SmallBusiness.StaticUid] = false;
                    }
                    else
                    {
                        processingBackup = false;
                    }
                    return false;
                }
            }


            string dbName;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // Small-business hosts keep one database per business: the product name in lower
                // case, an underscore, then the uid.
                dbName = ApplicationInfo.Product.Name.ToLower() + "_" + SmallBusiness.StaticUid;
            }
            else
            {
                dbName = ApplicationInfo.Product.Name.ToLower();
            }


            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            startInfo.WorkingDirectory = NativePath(backupUrl);
            startInfo.FileName = NativePath(Application.MongoDump);
            // The archive path is quoted so that spaces in backupUrl stay inside one argument.
            // --archive writes a single archive file instead of a dump folder.
            startInfo.Arguments = "--port=" + Config.MongoDbPort.ToString() + " --db " + Convert.ToString(dbName) + " " + "--archive=\"" + Path.Combine(backupUrl, archivePath) + "\"";

            Logger.System().Info("Backup started: " + startInfo.FileName + " " + startInfo.Arguments);

            var dumpProc = new Process
            {
                StartInfo = startInfo
            };

            try
            {
                dumpProc.Start();

                Logger.System().Info("Mongodump started.");

                // This stderr drain and the failure check after it are repeated in each of the
                // four tool-running workers.
                var stderrLines = new List<string>();
                int lineCnt = 0;
                // Stderr is read to its end before WaitForExit. With the output redirected,
                // waiting first could block both processes once the pipe buffer filled. Each line
                // is echoed to the console. The closing null is added as the last list entry and
                // ends the loop.
                do
                {
                    string st = dumpProc.StandardError.ReadLine();
                    stderrLines.Add(st);
                    if (st != null) Console.WriteLine(st);
                    lineCnt++;
                } while (stderrLines[lineCnt - 1] != null);

                dumpProc.WaitForExit();

                Logger.System().Info("Mongodump finished."); 

                // Tool log lines are tab-separated, with the message in the second field. A
                // message starting with Failed marks the run as failed, and lines with no tab are
                // ignored. Returning from here still runs finally.
                for (int i = 0; i < stderrLines.Count; i++)
                {
                    if (stderrLines[i] == null) continue;

                    var fields = stderrLines[i].Split('\t');

                    if (fields.Length > 1)
                    {
                        if (fields[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Database backup failed. Message - " + fields[1]);
                            errStr = Text.GetText("setting.box.db.backup.failed.text", Config.Language);
                            return false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.System().Error("Database could not be saved. {0}", ex);
                errStr = Text.GetText("setting.box.db.backup.failed.text", Config.Language);
                return false;
            }
            finally
            {
                // This runs on every path out of the try, including the failure returns, so the
                // busy flag is cleared when the method ends.
                dumpProc.Close();
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processingBackupSmallBusiness[SmallBusiness.StaticUid] = false;
                }
                else
                {
                    processingBackup = false;
                }
            }


            return true;
        }

        /// <summary>
        /// Dumps only those documents in the record collection created before now minus
        /// RecordsDeleteAfterMonths, zips the dump and deletes the raw archive. It then removes
        /// records up to the same cutoff from the database. The deletion runs only after
        /// ArchiveFile has reported success.
        /// </summary>
        private static bool BackupOldRecords(string fileName, string backupUrl, ref string errStr)
        {
            if(CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                processingRecordsBackupSmallBusiness[SmallBusiness.StaticUid] = true;

                // Counts the uids whose records-backup flag is true, this one included.
                Logger.System().Info("BackupOldRecords process. Number of parallel Records backups:" + processingRecordsBackupSmallBusiness.Count(d => d.Value).ToString());
            }
            else
            {
                processingRecordsBackup = true;
            }

            
            string archivePath = fileName + ".archive";

            // check if file does already exist
            foreach (string file in Directory.GetFiles(backupUrl))
            {
                if (file.Contains(Path.Combine(backupUrl, archivePath)))
                {
                    errStr = Text.GetText("setting.box.db.records.backup.file.exists", Config.Language);
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        processingRecordsBackupSmallBusiness[SmallBusiness.StaticUid] = false;
                    }
                    else
                    {
                        processingRecordsBackup = false;
                    }
                    return false;
                }
            }


            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            startInfo.WorkingDirectory = NativePath(backupUrl);
            startInfo.FileName = NativePath(Application.MongoDump);
            

            string dbName;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                dbName = ApplicationInfo.Product.Name.ToLower() + "_" + SmallBusiness.StaticUid;
            }
            else
            {
                dbName = ApplicationInfo.Product.Name.ToLower();
            }
            // The cutoff is computed once and used for both the dump query and DeleteOldRecords.
            // With RecordsDeleteAfterMonths = 6, the cutoff is six months before this moment.
            DateTime deleteDate = DateTime.Now.AddMonths(-Config.RecordsDeleteAfterMonths);
            // "o" is the round-trip ISO 8601 format, with fractional seconds and, for a local
            // time, its UTC offset. The $date value in the query is read from this text.
            string deleteDateString = deleteDate.ToString("o");
            // The query is wrapped in double quotes so it travels as one argument. $lt selects
            // documents whose created field is strictly before the cutoff.
            string recordsQuery = "\"{ created: { $lt: { $date: '" + deleteDateString + "'} } }\"";
            // -c limits the dump to Config.RecordCollectionName within dbName.
            startInfo.Arguments = "--port=" + Config.MongoDbPort.ToString() + " --db " + Convert.ToString(dbName) + " -c " + Convert.ToString(Config.RecordCollectionName) + " --query " + recordsQuery + " " + "--archive=\"" + Path.Combine(backupUrl, archivePath) + "\"";

            Logger.System().Info("Backup started: " + startInfo.FileName + " " + startInfo.Arguments);

            var dumpProc = new Process
            {
                StartInfo = startInfo
            };

            try
            {
                dumpProc.Start();

                Logger.System().Info("Mongodump started.");

                // Same stderr drain and Failed check as in BackupDatabase.
                var stderrLines = new List<string>();
                int lineCnt = 0;
                do
                {
                    string st = dumpProc.StandardError.ReadLine();
                    stderrLines.Add(st);
                    if (st != null) Console.WriteLine(st);
                    lineCnt++;
                } while (stderrLines[lineCnt - 1] != null);

                dumpProc.WaitForExit();

                Logger.System().Info("Mongodump finished.");

                for (int i = 0; i < stderrLines.Count; i++)
                {
                    if (stderrLines[i] == null) continue;

                    var fields = stderrLines[i].Split('\t');

                    if (fields.Length > 1)
                    {
                        if (fields[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Old records backup failed. Message - " + fields[1]);
                            errStr = Text.GetText("setting.box.db.records.backup.failed.text", Config.Language);
                            return false;
                        }
                    }
                }

                // The zip sits next to the raw archive with .zip appended, so name.archive becomes
                // name.archive.zip. GetRecordsBackupFiles and RestoreOldRecords both expect this
                // naming.
                string archivedFileName = Path.Combine(backupUrl, archivePath);
                string zippedArchivedFileName = Path.Combine(backupUrl, archivePath + ".zip");

                //zip archive file and delete the created archive after
                
                bool archiveSuccess = ArchiveFile(archivedFileName, zippedArchivedFileName);
                // A zip failure returns before DeleteOldRecords, so no records are removed.
                // ArchiveFile has already deleted the raw archive and any partial zip.
                if (!archiveSuccess)
                {
                    errStr = Text.GetText("setting.box.db.records.backup.file.zip.error", Config.Language);
                    return false;
                }
                // A failure to delete the raw archive is ignored, because the zip already holds
                // the data.
                try
                {
                    File.Delete(archivedFileName);
                }
                catch
                {
                }

                // DeleteOldRecords returns 0 when nothing matched; the zip is then discarded and
                // the call fails. If the delete throws, the zip is kept. Compaction runs only
                // when something was removed.
                if (DeleteOldRecords(deleteDate) > 0)
                {
                    DataBase.RecordFactory.CompactRecords();
                }
                else //delete the backup file
                {
                    try
                    {
                        File.Delete(zippedArchivedFileName);
                    }
                    catch
                    {
                    }
                    Logger.System().Error("No records were found older than {0}", deleteDate);
                    errStr = string.Format(Text.GetText("setting.box.db.records.backup.no_records_found", Config.Language), deleteDate);
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Failures from the process, the zip step and the record deletion all end here
                // with the same failure text.
                Logger.System().Error("Old records could not be saved. {0}", ex);
                errStr = Text.GetText("setting.box.db.records.backup.failed.text", Config.Language);
                return false;
            }
            finally
            {
                dumpProc.Close();
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processingRecordsBackupSmallBusiness[SmallBusiness.StaticUid] = false;
                }
                else
                {
                    processingRecordsBackup = false;
                }
                
            }

            return true;

        }

        /// <summary>
        /// Writes a zip holding one entry named after the source file, so x.archive is stored
        /// inside x.archive.zip. ExtractFilesFromArchive later recreates x.archive from it.
        /// FileMode.Create replaces any existing zip of the same name.
        /// </summary>
        private static bool ArchiveFile(string sourceFilePath, string archiveZipFilePath)
        {
            try
            {
                using (FileStream zipFile = new FileStream(archiveZipFilePath, FileMode.Create))
                {
                    using (ZipArchive archive = new ZipArchive(zipFile, ZipArchiveMode.Create))
                    {
                        string fileName = Path.GetFileName(sourceFilePath);
                        archive.CreateEntryFromFile(sourceFilePath, fileName);
                    }
                }

                Logger.System().Info("Zipped archive file created successfully.");

                return true;
            }
            catch(Exception ex)
            {
                // On failure both the source and the partial zip are removed. Delete errors are
                // ignored so that false is still returned.
                try
                {
                    File.Delete(sourceFilePath);
                }
                catch
                {

                }
                try
                {
                    File.Delete(archiveZipFilePath);
                }
                catch
                {

                }
                Logger.System().Error("Error while zipping file. Error: " + ex.Message);

                return false;
            }



        }

        /// <summary>
        /// Deletes every record from DateTime.MinValue up to the cutoff. Exceptions are logged and
        /// rethrown. After a delete that did not throw, the event log entry is written whatever the count.
        /// </summary>
        private static long DeleteOldRecords(DateTime recordOldDate)
        {
            long count = 0;

            try
            {
                // DateTime.MinValue as the lower bound leaves the range open below, so only the
                // cutoff limits which records are deleted.
                count = DataBase.RecordFactory.DeleteRecordsBetween(DateTime.MinValue, recordOldDate);
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
                // throw; keeps the original stack trace for the catch in BackupOldRecords.
                throw;
            }

            Logger.System().Info(count.ToString() + " Documents affected");
            EventLogger.Info(string.Format(Text.GetText("setting.box.remove.records.success.time", Config.Language), count, DateTimeTools.ToDateString(recordOldDate)));

            return count;
        }

        /// <summary>
        /// Exports two registry keys with regedit /e to &lt;fileName&gt;_dm.reg and
        /// &lt;fileName&gt;_pm.reg in backupUrl. Only an exception, such as regedit failing to
        /// start, turns into false, because regedit's exit code is not read.
        /// </summary>
        private static bool BackupRegistry(string fileName, string backupUrl, ref string errStr)
        {
            var proc = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.FileName = "regedit.exe";
            // The key goes without its closing backslash, which would escape the closing quote of the argument.
            startInfo.Arguments = "/e \"" + Path.Combine(backupUrl, fileName + "_dm.reg") + "\" " + "\"" + Application.RegistryDirectoryDM.TrimEnd('\\') + "\"";

            proc.StartInfo = startInfo;

            Logger.System().Info("Backup registry started");

            try
            {
                proc.Start();
                proc.WaitForExit();

                //pm
                proc.StartInfo.Arguments = "/e " + "\"" + Path.Combine(backupUrl, fileName + "_pm.reg") + "\" " + "\"" + Application.RegistryDirectoryPM.TrimEnd('\\') + "\"";
                proc.Start();
                proc.WaitForExit();

                Logger.System().Info("Backup registry finished");
            }
            catch
            {
                Logger.System().Info("Backup registry failed");
                errStr = Text.GetText("setting.box.db.backup.registry.failed", Config.Language);
                return false;
            }
            finally
            {
                proc.Close();
            }


            return true;
        }

        /// <summary>
        /// Loads &lt;restoreUrl&gt;/&lt;fileName&gt;.archive into this host's database with
        /// mongorestore. --drop drops each collection before restoring it. The database is locked
        /// for the run; it is unlocked right after the tool exits and again in finally, so every
        /// path leaves it unlocked.
        /// </summary>
        private static bool RestoreDatabase(string fileName, string restoreUrl, ref string errStr)
        {
            if(CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                processingRestoreSmallBusiness[SmallBusiness.StaticUid] = true;

                // Counts the uids whose restore flag is true, this one included.
                Logger.System().Info("RestoreDatabase process. Number of parallel DB restores:" + processingRestoreSmallBusiness.Count(d => d.Value).ToString());
            }
            else
            {
                processingRestore = true;
            }
            

            string archivePath = fileName + ".archive";

            string dbName;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                dbName = ApplicationInfo.Product.Name.ToLower() + "_" + SmallBusiness.StaticUid;
            }
            else
            {
                dbName = ApplicationInfo.Product.Name.ToLower();
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;

            startInfo.FileName = NativePath(Application.MongoRestore);
            // --nsFrom/--nsTo map every namespace in the archive, whatever database it came from,
            // to dbName with the same collection name. An archive dumped on another small business
            // or on a normal host therefore restores into the current database.
            startInfo.Arguments = "--port " + Config.MongoDbPort.ToString() + " --nsFrom $prefix$.$suffix$ --nsTo " + dbName + ".$suffix$ " + "--archive=\"" + Path.Combine(restoreUrl, archivePath) + "\" --drop";

            Logger.System().Info("Restore started: " + startInfo.FileName + " " + startInfo.Arguments);

            var stderrLines = new List<string>();
            var restoreProc = new Process
            {
                StartInfo = startInfo
            };

            // The lock is taken before the try, so the unlock in finally also covers a failed
            // Start.
            DataBase.LockDB(true);

            try
            {
                restoreProc.Start();

                Logger.System().Info("Mongorestore started.");

                int lineCnt = 0;
                do
                {
                    string st = restoreProc.StandardError.ReadLine();
                    stderrLines.Add(st);
                    if (st != null) Console.WriteLine(st);
                    lineCnt++;
                } while (stderrLines[lineCnt - 1] != null);

                restoreProc.WaitForExit();

                // Unlocked as soon as the tool exits, before the log is parsed. The call in
                // finally repeats this for the exception path.
                DataBase.LockDB(false);

                Logger.System().Info("Mongorestore finished.");

                for (int i = 0; i < stderrLines.Count; i++)
                {
                    if (stderrLines[i] == null) continue;

                    var fields = stderrLines[i].Split('\t');

                    if (fields.Length > 1)
                    {
                        if (fields[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Database restore failed. Message - " + fields[1]);
                            errStr = Text.GetText("setting.box.db.restore.failed.text", Config.Language);
                            return false;
                        }
                    }
                }
            }
            catch
            {
                Logger.System().Error("Database restore failed.");
                errStr = Text.GetText("setting.box.db.restore.failed.text", Config.Language);
                return false;
            }
            finally
            {
                restoreProc.Close();
                DataBase.LockDB(false);
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processingRestoreSmallBusiness[SmallBusiness.StaticUid] = false;
                }
                else
                {
                    processingRestore = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unzips &lt;fileName&gt;.archive.zip into restoreUrl, restores only the record collection
        /// from the extracted archive, and then deletes the extracted file while keeping the zip.
        /// No --drop is passed, so the restored records are added to the existing collection
        /// instead of replacing it.
        /// </summary>
        private static bool RestoreOldRecords(string fileName, string restoreUrl, ref string errStr)
        {
            if(CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                processingRecordsRestoreSmallBusiness[SmallBusiness.StaticUid] = true;

                Logger.System().Info("RestoreOldRecords process. Number of parallel Records restores:" + processingRecordsRestoreSmallBusiness.Count(d => d.Value).ToString());
            }
            else
            {
                processingRecordsRestore = true;
            }

            string dbName;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                dbName = ApplicationInfo.Product.Name.ToLower() + "_" + SmallBusiness.StaticUid;
            }
            else
            {
                dbName = ApplicationInfo.Product.Name.ToLower();
            }
            string archivePathInitial = fileName + ".archive";

            string archivePathZip = archivePathInitial + ".zip";


            // Extraction recreates <fileName>.archive next to the zip, because ArchiveFile named
            // the single entry after the raw archive.
            bool unzipSuccess = ExtractFilesFromArchive(Path.Combine(restoreUrl, archivePathZip), restoreUrl);

            if (!unzipSuccess)
            {
                errStr = Text.GetText("setting.box.db.records.backup.file.zip.extract.error", Config.Language);
                // This exit comes before the try block, so the flag is cleared here by hand.
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processingRecordsRestoreSmallBusiness[SmallBusiness.StaticUid] = false;
                }
                else
                {
                    processingRecordsRestore = false;
                }
                return false;
            }


            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;

            startInfo.FileName = NativePath(Application.MongoRestore);
            string archivePath = Path.Combine(restoreUrl, archivePathInitial);

            // The mapping moves the record collection from any source database into dbName's
            // record collection. --batchSize=1000 sets the number of documents in each insert
            // batch.
            startInfo.Arguments = "--port " + Config.MongoDbPort.ToString() + " --nsFrom $prefix$." + Config.RecordCollectionName + " --nsTo " + dbName + "." + Config.RecordCollectionName + " --batchSize=1000 --archive=\"" + archivePath + "\"";

            Logger.System().Info("Restore records started: " + startInfo.FileName + " " + startInfo.Arguments);

            var stderrLines = new List<string>();
            var restoreProc = new Process
            {
                StartInfo = startInfo
            };

            DataBase.LockDB(true);

            try
            {
                restoreProc.Start();

                Logger.System().Info("Mongorestore started.");

                // Same stderr drain and Failed check as in the other workers.
                int lineCnt = 0;
                do
                {
                    string st = restoreProc.StandardError.ReadLine();
                    stderrLines.Add(st);
                    if (st != null) Console.WriteLine(st);
                    lineCnt++;
                } while (stderrLines[lineCnt - 1] != null);

                restoreProc.WaitForExit();

                DataBase.LockDB(false);

                Logger.System().Info("Mongorestore finished.");

                for (int i = 0; i < stderrLines.Count; i++)
                {
                    if (stderrLines[i] == null) continue;

                    var fields = stderrLines[i].Split('\t');

                    if (fields.Length > 1)
                    {
                        if (fields[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Old records restore failed. Message - " + fields[1]);
                            errStr = Text.GetText("setting.box.db.records.restore.failed.text", Config.Language);
                            return false;
                        }
                    }
                }
            }
            catch
            {
                Logger.System().Error("Old records restore failed.");
                errStr = Text.GetText("setting.box.db.records.restore.failed.text", Config.Language);
                return false;
            }
            finally
            {
                restoreProc.Close();

                //finally remove restored archive
                try
                {
                    // Runs whether or not the restore worked, so only the zip remains afterwards.
                    // Delete errors are ignored.
                    File.Delete(archivePath);
                }
                catch
                {

                }

                DataBase.LockDB(false);
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    processingRecordsRestoreSmallBusiness[SmallBusiness.StaticUid] = false;
                }
                else
                {
                    processingRecordsRestore = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Extracts every entry below extractFolderPath, overwriting existing files, and returns
        /// false on any error after logging it. Entries written before the error stay on disk.
        /// </summary>
        private static bool ExtractFilesFromArchive(string archiveFilePath, string extractFolderPath)
        {
            try
            {
                if (!Directory.Exists(extractFolderPath))
                {
                    Directory.CreateDirectory(extractFolderPath);
                }

                // The root is a full path with a trailing separator so the prefix test below
                // cannot match a sibling folder. With a root of backup\, a path in backup2\ fails
                // StartsWith; without the separator it would pass.
                string extractRoot = Path.GetFullPath(extractFolderPath);
                if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    extractRoot += Path.DirectorySeparatorChar;
                }

                using (ZipArchive archive = ZipFile.OpenRead(archiveFilePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // GetFullPath resolves .. segments, so an entry such as ../x ends up
                        // outside the root and is rejected. The IOException lands in the catch
                        // below and the method returns false.
                        string destinationPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                        if (!destinationPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Archive entry lies outside the extract folder: " + entry.FullName);
                        }
                        // Creates the folders for nested entry names before ExtractToFile writes
                        // the file.
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                        entry.ExtractToFile(destinationPath, overwrite: true);
                    }
                }

                Logger.System().Info("Archive file extracted successfully.");
            }
            catch(Exception ex)
            {
                Logger.System().Error("Error while extracting archived file. Error: " + ex.Message);

                return false;
            }

            
            return true;
        }
        /// <summary>
        /// Imports &lt;fileName&gt;_dm.reg and then &lt;fileName&gt;_pm.reg with regedit /s, which
        /// imports without a confirmation prompt. As with the export, only an exception leads to
        /// false.
        /// </summary>
        private static bool RestoreRegistry(string fileName, string restoreUrl, ref string errStr)
        {
            var proc = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            startInfo.FileName = "regedit.exe";
            startInfo.Arguments = "/s " + "\"" + Path.Combine(restoreUrl, fileName + "_dm.reg") + "\" " + "\"" + Application.RegistryDirectoryDM.TrimEnd('\\') + "\"";

            proc.StartInfo = startInfo;

            try
            {
                Logger.System().Info("Restore registry started");
                proc.Start();
                proc.WaitForExit();

                //pm
                proc.StartInfo.Arguments = "/s " + "\"" + Path.Combine(restoreUrl, fileName + "_pm.reg") + "\" " + "\"" + Application.RegistryDirectoryPM.TrimEnd('\\') + "\"";
                proc.Start();
                proc.WaitForExit();

                Logger.System().Info("Restore registry finished");
            }
            catch
            {
                Logger.System().Info("Restoring registry failed");
                errStr = Text.GetText("setting.box.db.restore.registry.failed", Config.Language);
                return false;
            }
            finally
            {
                proc.Close();
            }


            return true;
        }

        /// <summary>
        /// Rejects names that contain any character from Path.GetInvalidFileNameChars, such as /,
        /// and names that are empty or only whitespace. For example, "  " passes the character loop
        /// but fails the Trim check.
        /// </summary>
        private static bool IsValidFileName(string fileName)
        {
            char[] invalids = Path.GetInvalidFileNameChars();

            foreach (char c in invalids)
            {
                if (fileName.Contains(c.ToString())) return false;
            }

            if (fileName.Trim().Length == 0) return false;

            return true;
        }

        /// <summary>
        /// Checks the name, creates the folder if needed, dumps the database and, outside cloud
        /// mode, exports the registry. The registry export runs only after a successful dump. If
        /// the export fails, the archive already written stays on disk and errStr comes from
        /// BackupRegistry.
        /// </summary>
        public static bool DoBackupAll(string fileName, string backupUrl, ref string errStr)
        {
            if (!IsValidFileName(fileName))
            {
                errStr = Text.GetText("setting.box.db.backup.filename.error", Config.Language);
                return false;
            }

            if (!Directory.Exists(backupUrl))
                Directory.CreateDirectory(backupUrl);

            if (!BackupDatabase(fileName, backupUrl, ref errStr))
            {
                return false;
            }

            if (!Config.CloudMode)
            {
                if (!BackupRegistry(fileName, backupUrl, ref errStr))
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Same name and folder checks as DoBackupAll, followed by the records backup. errStr comes
        /// from whichever step failed.
        /// </summary>
        public static bool DoBackupOldRecords(string fileName, string backupUrl, ref string errStr)
        {
            if (!IsValidFileName(fileName))
            {
                errStr = Text.GetText("setting.box.db.records.backup.filename.error", Config.Language);
                return false;
            }

            if (!Directory.Exists(backupUrl))
                Directory.CreateDirectory(backupUrl);

            if (!BackupOldRecords(fileName, backupUrl, ref errStr))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No file-name check is made here; fileName goes straight into the archive path. The
        /// registry is restored only after the database restore succeeds, and only outside cloud
        /// mode.
        /// </summary>
        public static bool DoRestoreAll(string fileName, string restoreUrl, ref string errStr)
        {
            if (!Directory.Exists(restoreUrl))
                Directory.CreateDirectory(restoreUrl);

            if (!RestoreDatabase(fileName, restoreUrl, ref errStr))
            {
                return false;
            }

            if (!Config.CloudMode)
            {
                if (!RestoreRegistry(fileName, restoreUrl, ref errStr))
                {
                    return false;
                }
            }

            return true;
                
        }

        /// <summary>
        /// Creates the folder if needed and runs the records restore. errStr comes from
        /// RestoreOldRecords.
        /// </summary>
        public static bool DoRestoreRecords(string fileName, string restoreUrl, ref string errStr)
        {
            if (!Directory.Exists(restoreUrl))
                Directory.CreateDirectory(restoreUrl);

            if (!RestoreOldRecords(fileName, restoreUrl, ref errStr))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Builds &lt;fileBeginning&gt;_YYYY-MM-DD-HH-mm from local time with zero-padded fields;
        /// hour 9 and minute 5 end the name with -09-05. A counter is appended if a matching
        /// .archive already exists in BackupPath. The result has no extension, and BackupDatabase
        /// adds .archive.
        /// </summary>
        public static string GetBackupFileNameSuggestion(string fileBeginning)
        {
            DateTime nowDate = DateTime.Now;
            string fileName = fileBeginning + "_";
            string cnt = "";
            string archiveExt = ".archive";

            fileName += nowDate.Year.ToString();
            fileName += "-";

            if (nowDate.Month < 10)
                fileName += "0";

            fileName += nowDate.Month.ToString();
            fileName += "-";

            if (nowDate.Day < 10)
                fileName += "0";

            fileName += nowDate.Day.ToString();
            fileName += "-";

            if (nowDate.Hour < 10)
                fileName += "0";

            fileName += nowDate.Hour.ToString();
            fileName += "-";

            if (nowDate.Minute < 10)
                fileName += "0";

            fileName += nowDate.Minute.ToString();

            int i = 1;
            string backupDir = Config.BackupPath;

            if (!Directory.Exists(backupDir)) Directory.CreateDirectory(backupDir);
            // Candidates are built by plain concatenation, so a match needs BackupPath to end with
            // a directory separator, which gives the same prefix that GetFiles returns.
            string[] files = Directory.GetFiles(backupDir);

            for (int j = 0; j < files.Length; j++)
            {
                // On a clash the counter advances: the first clash adds _1, a later clash with
                // that name adds _2, because i keeps counting across the scan.
                if (files[j] == backupDir + fileName + cnt + archiveExt)
                {
                    while (files[j] == backupDir + fileName + cnt + archiveExt)
                    {
                        cnt = "_" + i.ToString();
                        i++;
                    }
                    j = 0; //restart j
                }
            }

            return fileName + cnt;
        }

        /// <summary>
        /// Builds &lt;fileBeginning&gt;_before_&lt;cutoff&gt;_created_at_&lt;now&gt;, with both
        /// stamps in YYYY-MM-DD-HH-mm form and the cutoff set to now minus
        /// RecordsDeleteAfterMonths. The clash check looks for .archive.zip in RecordsBackupPath.
        /// BackupOldRecords computes its own cutoff when it runs, so the name shows the cutoff as
        /// it was when the name was suggested.
        /// </summary>
        public static string GetRecordsBackupFileNameSuggestion(string fileBeginning)
        {
            DateTime nowDate = DateTime.Now;
            DateTime nowDateMinus = DateTime.Now.AddMonths(-Config.RecordsDeleteAfterMonths);

            string fileName = fileBeginning + "_";
            string cnt = "";
            string archiveExt = ".archive.zip";

            fileName += "before_";

            fileName += nowDateMinus.Year.ToString();
            fileName += "-";

            if (nowDateMinus.Month < 10)
                fileName += "0";

            fileName += nowDateMinus.Month.ToString();
            fileName += "-";

            if (nowDateMinus.Day < 10)
                fileName += "0";

            fileName += nowDateMinus.Day.ToString();
            fileName += "-";

            if (nowDateMinus.Hour < 10)
                fileName += "0";

            fileName += nowDateMinus.Hour.ToString();
            fileName += "-";

            if (nowDateMinus.Minute < 10)
                fileName += "0";

            fileName += nowDateMinus.Minute.ToString();


            fileName += "_created_at_";

            fileName += nowDate.Year.ToString();
            fileName += "-";

            if (nowDate.Month < 10)
                fileName += "0";

            fileName += nowDate.Month.ToString();
            fileName += "-";

            if (nowDate.Day < 10)
                fileName += "0";

            fileName += nowDate.Day.ToString();
            fileName += "-";

            if (nowDate.Hour < 10)
                fileName += "0";

            fileName += nowDate.Hour.ToString();
            fileName += "-";

            if (nowDate.Minute < 10)
                fileName += "0";

            fileName += nowDate.Minute.ToString();

            int i = 1;
            string backupDir = Config.RecordsBackupPath;

            if (!Directory.Exists(backupDir)) Directory.CreateDirectory(backupDir);
            string[] files = Directory.GetFiles(backupDir);

            for (int j = 0; j < files.Length; j++)
            {
                // Same counter scheme as GetBackupFileNameSuggestion, tested against the zipped
                // name that BackupOldRecords produces.
                if (files[j] == backupDir + fileName + cnt + archiveExt)
                {
                    while (files[j] == backupDir + fileName + cnt + archiveExt)
                    {
                        cnt = "_" + i.ToString();
                        i++;
                    }
                    j = 0; //restart j
                }
            }

            return fileName + cnt;
        }

        /// <summary>
        /// Lists .archive files in BackupPath and its direct subfolders, skipping subfolders named
        /// records. Each entry pairs the name without extension with the size in bytes, and the
        /// list is sorted by name. A missing BackupPath is created and an empty list is returned.
        /// </summary>
        public static List<Tuple<string, long> > GetBackupFiles()
        {
            string backupDir = Config.BackupPath;
            List<Tuple<string, long>> backupFiles = new List<Tuple<string, long>>();
            List<string> directoryList = new List<string>();
            directoryList.Add(backupDir);

            if (!Directory.Exists(backupDir))
            {
                Directory.CreateDirectory(backupDir);
                return backupFiles;
            }

            var excludedDirectories = new List<string> { "records" };

            bool isExcluded(List<string> exludedDirList, string target)
            {
                // Compares the last folder name with case-sensitive ordinal Equals, so a folder
                // named Records is still scanned. IsInRecordsFolder below ignores case.
                return exludedDirList.Any(d => new DirectoryInfo(target).Name.Equals(d));
            }

            foreach (string directoryPath in Directory.GetDirectories(backupDir).Where(d => !isExcluded(excludedDirectories, d)))
            {
                directoryList.Add(directoryPath);
            }
            foreach (string directoryPath in directoryList)
            {
                foreach (string filename in Directory.GetFiles(directoryPath))
                {
                    // Splitting on a backslash gives the bare name on Windows. With / as the
                    // separator the whole path remains, and EndsWith and
                    // GetFileNameWithoutExtension still work on it.
                    var splittedName = filename.Split('\\');
                    var name = splittedName[splittedName.Length - 1];
                    if (name.EndsWith(".archive"))
                    {
                        // x.archive is listed as x, the form that the backup and restore methods
                        // take as fileName.
                        backupFiles.Add(Tuple.Create(Path.GetFileNameWithoutExtension(name), new FileInfo(filename).Length));
                    }
                }
            }

            // Names made by GetBackupFileNameSuggestion with the same prefix sort oldest first,
            // because every date field has a fixed width.
            backupFiles = backupFiles.OrderBy(f => f.Item1).ToList();

            return backupFiles;
        }

        /// <summary>
        /// The same listing for RecordsBackupPath, matching .archive.zip and excluding no
        /// subfolder.
        /// </summary>
        public static List<Tuple<string, long>> GetRecordsBackupFiles()
        {
            string backupDir = Config.RecordsBackupPath;
            List<Tuple<string, long>> backupFiles = new List<Tuple<string, long>>();
            List<string> directoryList = new List<string>();
            directoryList.Add(backupDir);

            if (!Directory.Exists(backupDir))
            {
                Directory.CreateDirectory(backupDir);
                return backupFiles;
            }

            foreach (string directoryPath in Directory.GetDirectories(backupDir))
            {
                directoryList.Add(directoryPath);
            }
            foreach (string directoryPath in directoryList)
            {
                foreach (string filename in Directory.GetFiles(directoryPath))
                {
                    var splittedName = filename.Split('\\');
                    var name = splittedName[splittedName.Length - 1];
                    if (name.EndsWith(".archive.zip"))
                    {
                        // Two extensions are stripped: x.archive.zip becomes x.archive, then x,
                        // which is the fileName RestoreOldRecords expects.
                        backupFiles.Add(Tuple.Create(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(name)), new FileInfo(filename).Length));
                    }
                }
            }

            backupFiles = backupFiles.OrderBy(f => f.Item1).ToList();

            return backupFiles;
        }

        /// <summary>
        /// Sums BackupPath with a predicate that is false for files whose own folder is named
        /// records, and reports whether the total has reached BackupMaxDirSize. The total is
        /// returned through size either way.
        /// </summary>
        public static bool HasDirectoryExceededSize(out long size)
        {
            size = Helper.GetDirectorySize(quaravan.Core.App.Config.BackupPath, true, @file => !IsInRecordsFolder(@file.Directory));

            return (size >= Config.BackupMaxDirSize);
        }

        /// <summary>
        /// Looks only at the immediate folder name and ignores case.
        /// </summary>
        private static bool IsInRecordsFolder(DirectoryInfo folder)
        {
            return folder.Name.Equals("records", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The same size check for RecordsBackupPath, with no predicate, against
        /// RecordsBackupMaxDirSize.
        /// </summary>
        public static bool HasRecordsDirectoryExceededSize(out long size)
        {
            size = Helper.GetDirectorySize(quaravan.Core.App.Config.RecordsBackupPath, true, null);

            return (size >= Config.RecordsBackupMaxDirSize);
        }
    }
}
