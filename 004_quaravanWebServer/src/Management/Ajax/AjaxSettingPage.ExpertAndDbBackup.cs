/*
 * Handles settings-page AJAX calls for a printer-manager's expert parameters and for database
 * backup, restore, delete and download, each returning a JObject that is either a result or an
 * error built by WebTools.CreateErrorJson. Expert settings are fetched live from the printer
 * manager of the monitor named by an OID and renamed into snake_case keys. Backup and restore both
 * read the static BackupAndRestore processing flags first and refuse to start while either
 * operation is running. Restore, delete and download turn a client-supplied name plus ".archive"
 * into a path under Config.BackupPath, and IsWithinDirectory rejects any path that resolves
 * outside it. ConfigureAutomatically installs HP connectors on many devices in parallel and leaves
 * only the failed ones in the list it was given.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using File = System.IO.File;

namespace quaravan.WebServer.Management.Ajax
{
	internal sealed partial class AjaxSettingPage
	{

        /// <summary>
        /// Returns true only when path, after full normalization, lies under baseDir. A null
        /// baseDir is treated as "", which GetFullPath resolves against the current directory. The
        /// prefix comparison ignores case.
        /// </summary>
        private static bool IsWithinDirectory(string baseDir, string path)
        {
	        // Combining with "." and calling GetFullPath yields an absolute, canonical root, so
	        // relative or oddly written base paths still compare correctly against the normalized
	        // target.
	        string root = Path.GetFullPath(Path.Combine(baseDir ?? "", "."));
	        // The trailing separator keeps sibling folders from matching. For example, root
	        // "C:\data\backup\" does not prefix "C:\data\backupOld\a.archive", whereas the bare
	        // "C:\data\backup" would.
	        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
	        {
		        root += Path.DirectorySeparatorChar;
	        }

	        // GetFullPath collapses ".." segments. A client name of "..\x" under "C:\data\backup"
	        // resolves to "C:\data\x.archive", which fails the prefix test.
	        string full = Path.GetFullPath(path);
	        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An empty oid, or an OID with no matching monitor, falls through to the "Can't find
        /// Monitor" error. Any exception from the connector or from a value conversion is logged
        /// and returned as error JSON carrying the exception message, so one bad parameter fails
        /// the whole response.
        /// </summary>
        public JObject SettingGetExpertSettings(WebRequestArguments webArgs)
        {
            try
            {
                JObject result = new JObject();
                string oid    = webArgs.GetStringValue("oid");

                if (!string.IsNullOrEmpty(oid))
                {
	                // A null result means no monitor has this OID, and execution drops to the
	                // error return below.
	                IMonitor monitor = quaravan.Core.DB.DataBase.MonitorFactory.FindByOID(Oid.Parse(oid));
                    if (monitor != null)
                    {
                        // The parameters are read from the printer manager running at the
                        // monitor's own address and port, not from the local configuration.
                        var connector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                        var p = connector.GetAllParameters();

                        // Boolean and string values are cast straight from the parameter
                        // collection. Numeric values are parsed from their string form, so a
                        // non-numeric value throws and ends in the catch block.
                        result.Add("analyse_post_script", (bool)p["AnalysePostScript"]);
                        result.Add("analyse_post_script_bytes_read", int.Parse(p["AnalysePostScriptBytesRead"].ToString()));
                        result.Add("analyze_pdf_after_convert", (bool)p["AnalyzePdfAfterConvert"]);
                        result.Add("debug_ipp_print", (bool)p["DebugIppPrint"]);
                        result.Add("debug_raw_print", (bool)p["DebugRawPrint"]);
                        result.Add("debug_resolve_sending_host", (bool)p["DebugResolveSendingHost"]);
                        result.Add("debug_resolve_sending_host_for_ip", (string)p["DebugResolveSendingHostForIp"]);
                        result.Add("debug_snmp_device_emulator", (bool)p["DebugSnmpDeviceEmulator"]);
                        result.Add("debug_spooler", (bool)p["DebugSpooler"]);
                        result.Add("direct_queue_cleaner", (bool)p["DirectQueueCleaner"]);
                        result.Add("direct_queue_cleaner_counter", int.Parse(p["DirectQueueCleanerCounter"].ToString()));
                        result.Add("direct_queue_cleaner_timeout", int.Parse(p["DirectQueueCleanerTimeout"].ToString()));
                        result.Add("direct_queue_cleaner_wait", int.Parse(p["DirectQueueCleanerWait"].ToString()));
                        result.Add("direct_raw_print_buffer_size", int.Parse(p["DirectRawPrintBufferSize"].ToString()));
                        result.Add("direct_raw_print_send_buffer_size", int.Parse(p["DirectRawPrintSendBufferSize"].ToString()));
                        // Keys inside Config.CloudMode blocks are present only in cloud mode, so
                        // the client must cope with them being absent otherwise.
                        if (Config.CloudMode)
                        {
	                        result.Add("print_job_analyzer_address", (string)p["CloudPJAModuleAddress"]);
                        }
                        result.Add("get_monitoring_printer_list_wait", int.Parse(p["GetMonitoringPrinterListWait"].ToString()));
                        result.Add("heartbeat_interval", int.Parse(p["HeartbeatInterval"].ToString()));
                        result.Add("hp_get_guid_timeout", int.Parse(p["HpGetGuidTimeout"].ToString()));
                        result.Add("hp_get_guid_sleep", int.Parse(p["HpGetGuidSleep"].ToString()));
                        result.Add("ignore_jobs", (string)p["IgnoreJobs"]);
                        result.Add("ignore_jobs_ends_with", (string)p["IgnoreJobsEndsWith"]);
                        result.Add("ipaddress", (string)p["IpAddress"]);
                        result.Add("ipp_server_handler_sleep", int.Parse(p["IppServerHandlerSleep"].ToString()));
                        result.Add("ipp_server_handler_start", (bool)p["IppServerHandlerStart"]);
                        result.Add("ipp_server_show_log", (bool)p["IppServerShowLog"]);
                        result.Add("ipp_server_start", (bool)p["IppServerStart"]);
                        // This timeout and log_dir_max_size are parsed as long, so values beyond
                        // the int range survive, unlike the int.Parse fields.
                        result.Add("ipps_printing_timeout", long.Parse(p["IppsPrintingTimeout"].ToString()));
                        result.Add("local_print_server_use_refresh", (bool)p["LocalPrintServerUseRefresh"]);
                        result.Add("log_dir_max_size", long.Parse(p["LogDirMaxSize"].ToString()));
                        result.Add("log_delete_after_days", int.Parse(p["LogDeleteAfterDays"].ToString()));
                        result.Add("only_allow_pcl_and_ps", (bool)p["OnlyAllowPclAndPS"]);
                        result.Add("only_use_virtual_queue_cleaner", (bool)p["OnlyUseVirtualQueueCleaner"]);
                        result.Add("pcl_xl_deep_analysis", (bool)p["PclXlDeepAnalysis"]);
                        if (Config.CloudMode)
                        {
	                        result.Add("pcl_xl_deep_analysis_max_job_size", long.Parse(p["PclXlDeepAnalysisMaxJobSize"].ToString()));
	                        result.Add("pcl_xl_deep_analysis_skip_if_job_end_pjl", (bool)p["PclXlDeepAnalysisSkipIfJobEndPjl"]);
                        }
                        result.Add("pcl_xl_fast_analysis", (bool)p["PclXlFastAnalysis"]);
                        result.Add("post_script_get_copies", (bool)p["PostScriptGetCopies"]);
                        result.Add("project_code_from_pjl", (string)p["ProjectCodeFromPjl"]);
                        result.Add("queue_cleaner_extra_logging", (bool)p["QueueCleanerExtraLogging"]);
                        result.Add("queue_cleaner_use_refresh", (bool)p["QueueCleanerUseRefresh"]);
                        result.Add("raw_print_buffer_size", int.Parse(p["RawPrintBufferSize"].ToString()));
                        result.Add("raw_print_send_buffer_size", int.Parse(p["RawPrintSendBufferSize"].ToString()));
                        result.Add("resolve_sending_host", (bool)p["ResolveSendingHost"]);
                        if (Config.CloudMode)
                        {
	                        result.Add("send_error_message_in_cloud_manager", (bool)p["SendErrorMessageInCloudManager"]);
                        }
                        result.Add("spool_dir_watcher_sleep", int.Parse(p["SpoolDirWatcherSleep"].ToString()));
                        result.Add("spooler_interval", int.Parse(p["SpoolerInterval"].ToString()));
                        result.Add("spooler_timeout", int.Parse(p["SpoolerTimeout"].ToString()));
                        result.Add("spooler_wait_error", int.Parse(p["SpoolerWaitError"].ToString()));
                        result.Add("start_snmp_device_emulator", (bool)p["StartSnmpDeviceEmulator"]);
                        result.Add("static_local_print_server", (bool)p["StaticLocalPrintServer"]);
                        result.Add("use_management_object_searcher", (bool)p["UseManagementObjectSearcher"]);
                        result.Add("virtual_queue_cleaner_timeout", int.Parse(p["VirtualQueueCleanerTimeout"].ToString()));
                        result.Add("virtual_queue_cleaner_wait", int.Parse(p["VirtualQueueCleanerWait"].ToString()));
                        result.Add("win_spool_timeout", int.Parse(p["WinSpoolTimeout"].ToString()));
                        // The write-to-disk parameters use an "expert_pm_" key prefix, unlike the
                        // plain snake_case keys above.
                        result.Add("expert_pm_write_all_direct_print_jobs_to_hdd", (bool)p["WriteAllDirectPrintJobsToHDD"]);
                        result.Add("expert_pm_write_all_direct_print_jobs_to_hdd_2", (string)p["WriteAllDirectPrintJobsToHDD2"]);
                        result.Add("expert_pm_write_all_print_jobs_to_hdd", (bool)p["WriteAllPrintJobsToHDD"]);
                        result.Add("expert_pm_write_all_print_jobs_to_hdd_2", (string)p["WriteAllPrintJobsToHDD2"]);
                        result.Add("expert_pm_write_all_print_jobs_to_hdd_directory", (string)p["WriteAllPrintJobsToHddDirectory"]);
                        result.Add("xps_convert_to_pdf", (bool)p["XpsConvertToPdf"]);
                        // Echoes the requested OID back under expert_pm_oid alongside the
                        // parameters.
                        result.Add("expert_pm_oid", oid);

                        return result;
                    }
                }

                // Reached when oid is null or empty, or when no monitor matched it.
                return WebTools.CreateErrorJson("Can't find Monitor for OID=" + oid);
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Mutates the caller's list: each device whose install succeeds is removed, so on return
        /// the list holds only the failures. The returned count is whatever
        /// MultiThreadedPredicate.Start reports, and it is logged as the number of configured
        /// devices.
        /// </summary>
        private int ConfigureAutomatically(List<Core.DB.IDevice> devices)
        {
            Log.Logger.Management().Info($"[{execUser}] configure automatically {devices.Count} devices");

            int count = new MultiThreadedPredicate<Core.DB.IDevice>(devices).Start(device =>
                                                                                   {
                                                                                       try
                                                                                       {
	                                                                                       var c = new HpConnector(device);
	                                                                                       c.Install();

	                                                                                       // The predicate runs on several threads at once and
	                                                                                       // List<T> is not thread-safe, so removals from the
	                                                                                       // shared list are serialized on the list itself.
	                                                                                       lock (devices)
	                                                                                       {
		                                                                                       devices.Remove(device);
	                                                                                       }
	                                                                                       return true;
                                                                                       }
                                                                                       catch (Exception ex)
                                                                                       {
	                                                                                       // A failed device is logged in both the general log
	                                                                                       // and the event log, with its IP address and the
	                                                                                       // exception message, and it stays in the list.
	                                                                                       Log.Logger.General().Error(device.UniqueIdentifier, ex);
	                                                                                       EventLogger.Error("hp.box.batch.configure_automatically.error", device.IpAddress, ex.Message);
                                                                                       }
                                                                                       return false;
                                                                                   });

            // Any devices still in the list failed to install. Their IP addresses are joined with
            // newlines into a single event-log error.
            if (devices.Count > 0)
            {
                EventLogger.Error("hp.box.batch.configure_automatically.result", string.Join(Environment.NewLine, devices.Select(device => string.Join(" ,", device.IpAddress))));
            }

            Log.Logger.Management().Info($"[{execUser}] configured automatically {count} devices");
            return count;
        }

        /// <summary>
        /// Returns a plain "message" object, not error JSON, when a backup or restore is already
        /// running. The call returns error JSON when the cloud backup directory is over its size
        /// limit or when DoBackupAll fails.
        /// </summary>
        public JObject SettingDoDbBackup(WebRequestArguments webArgs)
        {
	        var    returnObj      = new JObject();
	        string backupFileName = "";

	        // The backup flag is checked before the restore flag so that each case gets its own
	        // localized message.
	        if (BackupAndRestore.processingBackup)
	        {
		        Logger.System().Info("Backup is already running.");
		        returnObj.Add("message", Text.GetText("setting.box.db.backup.processing", Config.Language));
		        return returnObj;
	        }

	        if (BackupAndRestore.processingRestore)
	        {
		        Logger.System().Info("Backup database not possible. Database restore is currently running.");
		        returnObj.Add("message", Text.GetText("setting.box.db.backup.processing.restore", Config.Language));
		        return returnObj;
	        }

	        string backupDirectory = Core.App.Config.BackupPath;

	        // do not create new database backup in resctricted environment
	        if (Config.CloudMode && BackupAndRestore.HasDirectoryExceededSize(out long currentSize))
	        {
		        // Both sizes are formatted for the log line and substituted as {0}/{1} into the
		        // localized "max size reached" text.
		        string    formattedSize    = Helper.FormattedBytes(currentSize, 2, "bytes");
		        string    formattedMaxSize = Helper.FormattedBytes(Config.BackupMaxDirSize, 0, "bytes");

		        Logger.System().Error("New Database backup was not createad - directory size has exceeded allowed size: {0}/{1}.", formattedSize, formattedMaxSize);

		        return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.backup.dir_reached_max_size", Config.Language), formattedSize, formattedMaxSize));
	        }

	        // The client's fileName is passed straight to DoBackupAll. On failure the ref string
	        // holds the text that is returned as the error.
	        if (!BackupAndRestore.DoBackupAll(webArgs.GetString("fileName"), backupDirectory, ref backupFileName))
	        {
		        return WebTools.CreateErrorJson(backupFileName);
	        }

	        Logger.System().Info("Database was successfully backed up.");

	        // In cloud mode the success text omits the backup directory; otherwise the directory
	        // path is formatted into the message.
	        if (Config.CloudMode)
	        {
		        returnObj.Add("message", Text.GetText("setting.box.db.backup.success.withoutpath", Config.Language));
	        }
	        else
	        {
		        returnObj.Add("message", string.Format(Text.GetText("setting.box.db.backup.success", Config.Language), backupDirectory));
	        }

	        return returnObj;
        }

        /// <summary>
        /// After the running-operation checks, the archive is looked up first in BackupPath and
        /// then in its "schedules" subfolder, and restored. In cloud mode the restored data is then
        /// patched for small-business or regular hosts, and printer drivers are refreshed. Failures
        /// in the patch and refresh steps are only logged, so the call still reports success.
        /// </summary>
        public JObject SettingDoDbRestore(WebRequestArguments webArgs)
        {
	        var returnObj    = new JObject();
	        string restoreRes = "";

	        // A running backup or restore returns a "message" object instead of error JSON,
	        // mirroring the checks in SettingDoDbBackup.
	        if (BackupAndRestore.processingBackup)
	        {
		        Logger.System().Info("Database restore not possible. Backup is currently running.");
		        returnObj.Add("message", Text.GetText("setting.box.db.restore.processing.backup", Config.Language));
		        return returnObj;
	        }

	        if (BackupAndRestore.processingRestore)
	        {
		        Logger.System().Info("Database restore is already running.");
		        returnObj.Add("message", Text.GetText("setting.box.db.restore.processing", Config.Language));
		        return returnObj;
	        }

	        try
	        {
		        string restoreFile =  webArgs.GetStringValue("file");
		        var   restoreDir  = "";

		        if (BackupAndRestore.processingBackup || BackupAndRestore.processingRestore)
		        {
			        Logger.System().Info("Restore database not possible. Database already processing an action");
			        returnObj.Add("message", Text.GetText("setting.box.db.restore.processing", Config.Language));
			        return returnObj;
		        }

		        // The top-level backup directory wins when the same name exists in both places.
		        // Each candidate must pass the containment check and exist on disk.
		        if (IsWithinDirectory(Core.App.Config.BackupPath, Path.Combine(Core.App.Config.BackupPath, restoreFile + ".archive"))
		            && File.Exists(Path.Combine(Core.App.Config.BackupPath, restoreFile + ".archive")))
		        {
			        restoreDir = Core.App.Config.BackupPath;
		        }
		        else if (IsWithinDirectory(Path.Combine(Core.App.Config.BackupPath, "schedules"), Path.Combine(Core.App.Config.BackupPath, "schedules", restoreFile + ".archive"))
		                 && File.Exists(Path.Combine(Core.App.Config.BackupPath, "schedules", restoreFile + ".archive")))
		        {
			        // If neither candidate matches, restoreDir stays "" and DoRestoreAll gets an
			        // empty directory; any failure then comes back through restoreRes.
			        restoreDir = Path.Combine(Core.App.Config.BackupPath, "schedules");
		        }

		        // On failure restoreRes carries the text that is returned as the error, and no
		        // patch or driver refresh runs.
		        if (!BackupAndRestore.DoRestoreAll(restoreFile, restoreDir, ref restoreRes))
		        {
			        return WebTools.CreateErrorJson(restoreRes);
		        }

		        /*
		         * ISBIDAM-38 Ca1: Datenbank ist von einem nicht smallbusiness host (zB: pm_gs.dump)
		         * Ca2: Datenbank ist von einem smallbusiness host (zB: pm_gs_w61af.dump)
		         * Ca3: Datenbank ist von einem smallbusiness host für einen anderen Host
		         */
		        // Fall 1: Von einem nicht smallbusiness host auf ein smallbusiness host
		        if (Config.CloudMode  && CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system")
		        {
			        // The order matters: the monitor patch supplies the Oid that the queue patch
			        // needs and the address used for the printer-manager patch, and the config is
			        // patched last. An exception stops the remaining steps but not the restore
			        // result.
			        try
			        {
				        IMonitor sBMonitor = MonitorFactory.PatchMoveToSmallBusiness();
				        QueueFactory.PatchMoveToSmallBusiness(sBMonitor.Oid);
				        new PrinterManagerConnector(sBMonitor.IpAddress, sBMonitor.Port).PatchMoveToSmallBusiness();
				        Config.PatchMoveToSmallBusiness();
			        }
			        catch (Exception ex)
			        {
				        Logger.Management().Error(ex);
			        }
		        }

		        // Fall 2: Von smallbusiness host auf ein nicht smallbusiness host.
		        if (Core.App.Config.CloudMode && !CloudManager.StartupInfo.IsSmallBusinessHost)
		        {
			        // Same pattern as the case above, without a printer-manager call. An exception
			        // skips the remaining patch steps and is only logged.
			        try
			        {
				        IMonitor monitor = MonitorFactory.PatchMoveFromSmallBusiness();
				        QueueFactory.PatchMoveFromSmallBusiness(monitor.Oid);
				        Config.PatchMoveFromSmallBusiness();
			        }
			        catch (Exception ex)
			        {
				        Logger.Management().Error(ex);
			        }
		        }

		        try
		        {
			        // Driver refresh runs after every successful restore, cloud or not. Its errors
			        // are logged and do not change the success response.
			        PrinterDriverRefreshLogic();
		        }
		        catch (Exception ex)
		        {
			        Logger.Management().Error(ex);
		        }

		        Logger.System().Info("Database was successfully restored.");
		        returnObj.Add("message", Text.GetText("setting.box.db.restore.succes.text", Config.Language));
		        return returnObj;
	        }
	        catch (Exception ex)
	        {
		        Logger.Management().Error(ex);
		        return WebTools.CreateErrorJson(ex.Message);
	        }
        }

        public JObject SettingDoDbDelete(WebRequestArguments webArgs)
        {
	        var backupFile = new JObject();

	        try
	        {
		        string backupfileFull = webArgs.GetStringValue("file") + ".archive";
		        string backupDir     = Config.BackupPath;
		        string fullName      = Path.Combine(backupDir, backupfileFull);

		        // The containment check and the existence check share one not-found message, so
		        // the client cannot tell an out-of-directory name from a missing file.
		        if (!IsWithinDirectory(backupDir, fullName) || !File.Exists(fullName))
		        {
			        Logger.System().Info("Database backup file could not be found - \"{0}\"", fullName);
			        return WebTools.CreateErrorJson(Text.GetText("setting.box.db.delete.error.not_found", Config.Language));
		        }

		        try
		        {
			        // A failed delete returns the full exception text formatted into the localized
			        // error, not only its message.
			        File.Delete(fullName);
		        }
		        catch (Exception ex)
		        {
			        Logger.Management().Error("Deleting database backup was not possible because of exception: " + ex?.ToString());
			        return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.delete.error.delete", Config.Language), ex.ToString()));
		        }

		        Logger.System().Info("Database backup was copied to download directory.");
		        backupFile.Add("message", Text.GetText("setting.box.db.delete.succes.text", Config.Language));

		        return backupFile;
	        }
	        catch (Exception ex)
	        {
		        Logger.Management().Error(ex);
		        return WebTools.CreateErrorJson(ex.Message);
	        }
        }	        

        public JObject SettingDoDbDownload(WebRequestArguments webArgs)
        {
            var backupFile = new JObject();
            try
            {
                string backupfileFull = webArgs.GetStringValue("file") + ".archive";
                string backupDir      = Config.BackupPath;
                string fullName       = Path.Combine(backupDir, backupfileFull);

                if (!IsWithinDirectory(backupDir, fullName) || !File.Exists(fullName))
                {
                    Logger.System().Info("Database backup file could not be found - \"{0}\"", fullName);
                    return WebTools.CreateErrorJson(Text.GetText("setting.box.db.download.error.not_found", Config.Language));
                }

                var fileName = backupfileFull;

                try
                {
                    // The first pass tests the plain name; each hit appends "_" plus the counter
                    // to the original name. For example, if "db.archive" and "db.archive_1" both
                    // exist, the loop settles on "db.archive_2".
                    for(int i = 1; i<int.MaxValue; i++)
                    {
                        if (System.IO.File.Exists(Path.Combine(Application.DownloadDirectory, fileName)))
                        {
                            fileName = backupfileFull + "_" + i;
                            continue;
                        }

                        break;
                    }

                    // File.Copy is called without overwrite, so any failure here, including a
                    // target that appeared since the check, returns the localized copy error with
                    // the exception text.
                    File.Copy(fullName, Path.Combine(Application.DownloadDirectory, fileName));
                }
                catch (Exception ex)
                {
                    Logger.Management().Error("Copying database backup was not possible because of exception: " + ex?.ToString());
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.box.db.download.error.copy", Config.Language), ex.ToString()));
                }

                Logger.System().Info("Database backup '{0}' was copied to download directory.", fileName);
                // The URL uses the possibly suffixed file name, so it points at this copy rather
                // than at any earlier download of the same backup.
                backupFile.Add("url", "/download/" + fileName);

                return backupFile;
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }
	}
}
