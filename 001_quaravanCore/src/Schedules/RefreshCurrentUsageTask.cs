/*
 * Scheduled task that refreshes the usage figures kept on the cloud startup info: the total byte
 * size of every file under the persistent folder, and the estimated upload job size. On a small
 * business host, each tenant's figures are also set from its own subfolder and its own estimate; a
 * single host stores one estimate for itself. The storage refresh runs first, so if it throws, the
 * upload estimate is not refreshed in that run and the exception is logged.
 */
using System;
using System.IO;
using System.Linq;
using ILogger = quaravan.ToolBox.Logger.SystemLogWriter;
using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.App;

namespace quaravan.Core.Schedules
{
    internal sealed class RefreshCurrentUsageTask : IScheduleTask
    {
        private static readonly ILogger Logger = Core.Log.Logger.System();

        public string TaskName { get; set; }

        public void Execute(ToolBox.Misc.Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                RefreshCurrentPersistentStorage();
                RefreshCurrentEstimatedUploadJobSize();
            }
            catch (Exception ex)
            {
                Logger.Error("Error while executing task RefreshCurrentUsageTask: " + ex?.ToString());
            }
        }

        private void RefreshCurrentPersistentStorage()
        {
            DirectoryInfo di = new DirectoryInfo(global::quaravan.Core.App.Application.PersistentFolder);
            // Sums file lengths recursively; for example, files of 100 and 250 bytes in nested
            // folders give 350, and directories themselves add nothing.
            long size = di.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
            ToolBox.Cloud.CloudManager.StartupInfo.CurrentUsage.PersistentFilesSize = size;

            if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                foreach (var sbData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    // Each tenant's data sits in a subfolder named by its uid and is counted
                    // separately. The host total computed above already includes these subfolders,
                    // because that enumeration is recursive.
                    DirectoryInfo diSB = new DirectoryInfo(Path.Combine(global::quaravan.Core.App.Application.PersistentFolder, sbData.Uid));
                    long sizeSB = diSB.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
                    sbData.CurrentUsage.PersistentFilesSize = sizeSB;
                }
            }
        }

        private void RefreshCurrentEstimatedUploadJobSize()
        {
            // Without small business hosting, only the host estimate is updated. In the else
            // branch only the tenants are updated, and the host's own UploadJobSizeEstimated is
            // left unchanged.
            if (!ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                ToolBox.Cloud.CloudManager.StartupInfo.CurrentUsage.UploadJobSizeEstimated = DB.DataBase.StatFactory.GetEstimatedUploadJobSize(ToolBox.Cloud.CloudManager.StartupInfo);
            else
            {
                // The global uid is switched to each small business while its estimate is
                // computed, then restored, even if a call throws.
                string uidOrig = ToolBox.Cloud.SmallBusiness.StaticUid;

                try
                {
                    foreach (var sbData in ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas)
                    {
                        ToolBox.Cloud.SmallBusiness.StaticUid = sbData.Uid;
                        sbData.CurrentUsage.UploadJobSizeEstimated = DB.DataBase.StatFactory.GetEstimatedUploadJobSize(sbData);
                    }
                }
                finally
                {
                    ToolBox.Cloud.SmallBusiness.StaticUid = uidOrig;
                }
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
