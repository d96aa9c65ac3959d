/*
 * Removes print-preview images whose job no longer exists in the database. Outside cloud mode, it
 * also stops preview renderer processes and deletes leftover spool copies. An eight-character job
 * id is parsed from each preview file name, and each id with no matching job is passed to
 * LocalPrintPreview.RemovePreview. The preview cleanup and the local process and spool cleanup are
 * guarded separately, so a failure in the first does not skip the second. Errors in the second
 * part are discarded without logging.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class PreviewCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                string printPreviewDir = Application.PrintPreviewAbsoluteDir;
                if (!string.IsNullOrEmpty(printPreviewDir) && Directory.Exists(printPreviewDir))
                {
                    string endsWith = ".jpg";
                    // Encrypted previews carry a .jpg.enc suffix, so the file mask and the suffix
                    // length used below follow this setting.
                    bool encryptPCL = Config.CloudMode ? PrintPreviewProxy.EncryptPCL : LocalPrintPreview.EncryptPCL;
                    if (encryptPCL)
                    {
                        endsWith = ".jpg.enc";
                    }
                    Logger.System().Info("Cleaning now unused preview files from '{0}'", printPreviewDir);
                    Directory.GetFiles(printPreviewDir, "*" + endsWith).ToList().ForEach(delegate(string fileName)
                    {
                        // The parsing expects names of the form <jobid>_NNNN<suffix>. For example,
                        // "...\AB12CD34_0000.jpg" loses "_0000.jpg" and becomes "...\AB12CD34",
                        // and its last eight characters give "AB12CD34". A name shorter than that
                        // pattern throws, which ends the preview cleanup.
                        string jobId = fileName.Substring(0, fileName.Length - ("_0000" + endsWith).Length);
                        jobId = jobId.Substring(jobId.Length - 8, 8);
                        if (DataBase.JobFactory.FindByJobId(jobId) == null)
                        {
                            LocalPrintPreview.RemovePreview(printPreviewDir, jobId);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
            if (!Config.CloudMode)
            {
                try
                {
                    Logger.System().Info("Stop all running preview processes");
                    var pcl6Processes = Process.GetProcesses().Where(delegate(Process p)
                    {
                        // ProcessName carries no .exe extension and is lowercased here, so a match
                        // needs Application.Pcl6Exe in lowercase and without an extension.
                        return p.ProcessName.ToLower().Equals(Application.Pcl6Exe);
                    }).ToList();
                    try
                    {
                        // An exception from one Kill ends this loop and is ignored, which leaves
                        // any later processes in the list running.
                        pcl6Processes.ForEach(delegate(Process p)
                        {
                            p.Kill();
                        });
                    }
                    catch
                    {
                    }

                    var gswin32cProcesses = Process.GetProcesses().Where(delegate(Process p)
                    {
                        return p.ProcessName.ToLower().Equals(Application.Gswin32cExe);
                    }).ToList();
                    try
                    {
                        gswin32cProcesses.ForEach(delegate(Process p)
                        {
                            p.Kill();
                        });
                    }
                    catch
                    {
                    }

                    // Only files ending in .previewcopy are deleted, each in its own try so that a
                    // locked file does not stop the rest.
                    string spoolDirectory = quaravan.ToolBox.Misc.SpoolDir.GetVirtualSpoolDirectory() + "\\";
                    Logger.System().Info("Cleaning now unused copies of spool files for preview generation from '{0}'", spoolDirectory);
                    Directory.GetFiles(spoolDirectory, "*.previewcopy").ToList().ForEach(delegate(string fileName)
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch
                        {
                        }
                    });
                }
                catch
                {
                }
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
