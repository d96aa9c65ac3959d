using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
namespace quaravan.Core.DB
{
    /// <summary>
    /// Contains the setting that will be used to fetch data from the database into a report
    /// <para>Each report has one filter</para>
    /// <see cref="IReport"/>
    /// </summary>
    public interface IReportFilter
    {
        /// <summary>
        /// The PeriodDateFrom and PeriodDateTo pair sits beside a template value.
        /// </summary>
        ReportFilterTimespanTemplate PeriodTemplate { get; set; }
        DateTime PeriodDateFrom { get; set; }
        DateTime PeriodDateTo { get; set; }
        /// <summary>
        /// Users, departments, devices and projects each have an OID list and a separate name list.
        /// Keep both in mind when filtering or copying.
        /// </summary>
        List<OID> Users { get; set; }
        List<string> UserNames { get; set; }
        List<OID> Departments { get; set; }
        List<string> DepartmentNames { get; set; }
        List<OID> Devices { get; set; }
        List<string> DeviceNames { get; set; }
        List<OID> Projects { get; set; }
        List<string> ProjectNames { get; set; }
        List<PaperFormat> Formats { get; set; }
        List<AdminRole> Roles { get; set; }
        ReportFilterRecordTypes JobTypes { get; set; }
        ReportFilterColor ColorUsage { get; set; }
        ReportFilterDuplex Duplex { get; set; }

        List<ReportField> ReportFields { get; set; }

        /// <summary>
        /// ExecUsers and ActivityTypes are extra filter lists beside the record filters above.
        /// </summary>
        List<string> ExecUsers { get; set; }
        List<ActivityType> ActivityTypes { get; set; }

        /// <summary>
        /// Takes its values from another filter. Report copies and edits can use this instead of
        /// setting each property.
        /// </summary>
        void Set(IReportFilter filter);
    }
}
