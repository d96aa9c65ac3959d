/*
 * Deletes old files from the virtual spool directory. A first pass removes files whose path
 * matches either of two patterns and whose creation time is older than the configured number of
 * days. In cloud mode, a second pass over every old file deletes everything except eight-character
 * job files whose job id still exists in the database. Errors deleting single files are ignored,
 * and any other failure is logged.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class VirtualDirCleanerTask : IScheduleTask
    {
        #region IScheduleTask Members

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                string virtualDir = SpoolDir.GetVirtualSpoolDirectory() + "\\";
                if (!string.IsNullOrEmpty(virtualDir) && Directory.Exists(virtualDir))
                {
                    Logger.System().Info("Cleaning now files from '{0}'", virtualDir);

                    Regex reg_PgInfo = new Regex(@"^.*?\.ipp$");
                    Regex reg_Params = new Regex(@"^[^\.]+_[^\.]+_[^\.]+$");

                    // Both patterns are tested against the full paths GetFiles returns. The first
                    // needs the path to end in ".ipp" in lowercase. The second needs a path with
                    // no dot anywhere and at least two underscores.
                    IEnumerable<string> q = from f in Directory.GetFiles(virtualDir)
                                            where reg_PgInfo.IsMatch(f) || reg_Params.IsMatch(f)
                                            select f;
                    q.ToList().ForEach(
                            fileName =>
                            {
                                FileInfo fInfo = new FileInfo(fileName);
                                // Example: with VirtualDirClearAfterDays set to 7, a file created
                                // 8 days ago is deleted and one created 6 days ago is kept.
                                if (fInfo.CreationTime < System.DateTime.Now.AddDays(-App.Config.VirtualDirClearAfterDays))
                                {
                                    try
                                    {
                                        File.Delete(fileName);
                                    }
                                    catch
                                    { }
                                }
                            }
                        );
                    if (Config.CloudMode)
                    {

                        // Tested against the bare file name: exactly eight uppercase letters or
                        // digits followed by ".IPP" in capitals, e.g. 1A2B3C4D.IPP. The first
                        // eight characters are used as the job id.
                        Regex regJobFile = new Regex("^[0-9A-Z]{8}\\.IPP$");
                        IEnumerable<FileInfo> r = from f in Directory.GetFiles(virtualDir).Select(f => new FileInfo(f))
                                                  where f.CreationTime < System.DateTime.Now.AddDays(-Config.VirtualDirClearAfterDays)
                                                  select f;
                        r.ToList().ForEach(file =>
                        {
                            try
                            {
                                if (!regJobFile.IsMatch(file.Name))
                                {
                                    file.Delete();
                                }
                                else
                                {
                                    string jobId = file.Name.Substring(0, 8);
                                    // A job file is kept while its job still exists, so only job
                                    // files without a job record are removed.
                                    if (DataBase.JobFactory.FindByJobId(jobId) == null)
                                    {
                                        file.Delete();
                                    }
                                }
                            }
                            catch { }
                        });
                    }

                }
            }
            catch (System.Exception e)
            {
                // Errors from resolving or listing the directory end the run here. The inner
                // catches keep one undeletable file from stopping the rest.
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }

        #endregion IScheduleTask Members
    }
}
