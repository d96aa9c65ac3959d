/*
 * Runs a scheduled CSV project import from Config.ProjectImportFile, but only on a pro
 * installation; otherwise it logs an error that names the task. The separator and bracket styles
 * come from the task arguments and are parsed into the importer's enums.
 */
using System;
using System.Collections.Generic;

using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Util;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class ProjectImportTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                if (Installation.ProVersion)
                {
                    // At runtime, args must be a Dictionary<string, object> that holds "separator"
                    // and "brackets". A failed cast, a missing key or an unparsable value throws,
                    // and the catch below logs it.
                    CsvImportProject.Separator csvSeperator =
                        EnumUtil.Parse<CsvImportProject.Separator>(((Dictionary<string, object>) args)["separator"].ToString());
                    CsvImportProject.DescriptionSeparator csvDescriptionSeparator =
                        EnumUtil.Parse<CsvImportProject.DescriptionSeparator>(((Dictionary<string, object>) args)["brackets"].ToString());
                    string tn = TaskName;
                    new CsvImportProject().StartImport(Config.ProjectImportFile, csvSeperator, csvDescriptionSeparator,
                        tn, true);
                }
                else
                {
                    Logger.System().Error("'{0}': ProjectImport is a PRO feature", TaskName);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
