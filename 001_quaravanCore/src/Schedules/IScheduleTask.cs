/*
 * An internal, named task that runs with an argument map and a manual-execution flag, then is
 * updated from an ITask.
 */
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules {
	interface IScheduleTask {
		string TaskName { get; set; }
		void Execute(Map<string, object> args, bool taskManuallyExecuted);
		void UpdateAfterExecute(ITask task);
	}
}
