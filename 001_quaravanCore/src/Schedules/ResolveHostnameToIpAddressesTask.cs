/*
 * Scheduled task that calls the device factory's routine for resolving all hostnames to IP
 * addresses. The args and the manual-run flag are ignored, and any exception is logged instead of
 * propagating to the scheduler.
 */
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using ILogger = quaravan.ToolBox.Logger.SystemLogWriter;

namespace quaravan.Core.Schedules
{
    internal sealed class ResolveHostnameToIpAddressesTask : IScheduleTask
    {
        private static readonly ILogger Logger = Core.Log.Logger.System();

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                DeviceFactory.ResolveAllHostnamesToIpAddresses();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
