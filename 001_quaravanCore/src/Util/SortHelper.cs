using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Util
{
    /// <summary>
    /// Sorts a job list in place in the order a user chose for the job list on the device: by
    /// document name (case-insensitive) or by the time the job was created.
    /// </summary>
    internal static class SortHelper
    {
        public static void SortJobList(List<IJob> jobs, EwbJoblistSort order)
        {
            switch (order)
            {
                case EwbJoblistSort.DocumentNameAsc:
                    jobs.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.DocumentName, b.DocumentName));
                    break;
                case EwbJoblistSort.DocumentNameDesc:
                    jobs.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(b.DocumentName, a.DocumentName));
                    break;
                case EwbJoblistSort.DateTimeAsc:
                    jobs.Sort((a, b) => a.Created.CompareTo(b.Created));
                    break;
                default:
                    jobs.Sort((a, b) => b.Created.CompareTo(a.Created));
                    break;
            }
        }
    }
}
