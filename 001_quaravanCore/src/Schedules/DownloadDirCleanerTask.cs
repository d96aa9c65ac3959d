/*
 * Deletes files older than one hour from the application download directory. Files are chosen by
 * creation time against the current local time minus one hour. A failed deletion is ignored, so
 * the remaining files are still handled. A missing or unset directory makes the run do nothing,
 * and subfolders are not searched.
 */
using System;
using System.IO;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    /// <summary>
    /// Verzeichnis downloads wird bereinigt. Dateien aelter als 1 Stunde werden geloescht.
    /// </summary>
    internal sealed class DownloadDirCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                string uploadFolder = Application.DownloadDirectory;
                // The variable holds the download directory despite its name; a null, empty or
                // missing path skips cleaning.
                if (!string.IsNullOrEmpty(uploadFolder) && Directory.Exists(uploadFolder))
                {
                    Logger.System().Info("Cleaning now files from '{0}'", uploadFolder);

                    // Alle File kleiner einer Stunde ausschliessen
                    (from f in Directory.GetFiles(uploadFolder).Select(f => new FileInfo(f))
                     where f.CreationTime < DateTime.Now.AddHours(-1)
                     select f).ToList()
                    .ForEach(@file =>
                    {
                        try
                        {
                            @file.Delete();
                        }
                        catch
                        {
                            /* we don't care if files could not be deleted*/
                        }
                    });
                }
            }

            #region catch exceptions
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
            #endregion
        }

        public void UpdateAfterExecute(ITask task) { }
    }
}
