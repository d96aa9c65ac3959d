/*
 * Holds the criteria a report is run with. These are a period template with explicit dates, id and
 * name lists for users, departments, devices and projects, and formats, roles, execution users,
 * activity types and visible columns. Job types, colour and duplex are enum settings.
 * ReportFilterTimespan reads the template and dates, and the report generator reads the rest. The
 * copy constructor and Set assign every member from another IReportFilter, so list members end up
 * referring to the same List objects as the source.
 */
namespace quaravan.Core.Report
{
    using quaravan.Core.DB;
    using quaravan.ToolBox.Misc;
    using System;
    using System.Collections.Generic;

    public sealed class ReportFilter : IReportFilter
    {
        /// <summary>
        /// Selects how the period is computed. timeFrom and timeTo are read by ReportFilterTimespan
        /// only for the Free template.
        /// </summary>
        private ReportFilterTimespanTemplate timeTemplate;
        private DateTime timeFrom;
        private DateTime timeTo;
        private List<OID> users;
        private List<string> userNames;
        private List<OID> departments;
        private List<string> departmentNames;
        private List<OID> devices;
        private List<string> deviceNames;
        private List<OID> projects;
        private List<string> projectNames;
        private List<PaperFormat> formats;
        private List<AdminRole> roles;
        private List<string> execUsers;
        private List<ActivityType> activityTypes;
        private List<ReportField> reportFields;
        /// <summary>
        /// A combination of record-type values joined with |, not a list.
        /// </summary>
        private ReportFilterRecordTypes jobTypes;
        private ReportFilterColor colorUsage;
        private ReportFilterDuplex duplex;

        /// <summary>
        /// The default filter covers the current quarter and has every list empty rather than null.
        /// Print, copy, scan and fax are combined, with no colour or duplex restriction. The
        /// MinValue and MaxValue bounds have no effect until the template becomes Free.
        /// </summary>
        public ReportFilter()
        {
            this.timeTemplate = ReportFilterTimespanTemplate.ThisQuarter;
            this.timeFrom = DateTime.MinValue;
            this.timeTo = DateTime.MaxValue;
            this.users = new List<OID>();
            this.userNames = new List<string>();
            this.departments = new List<OID>();
            this.departmentNames = new List<string>();
            this.devices = new List<OID>();
            this.deviceNames = new List<string>();
            this.projects = new List<OID>();
            this.projectNames = new List<string>();
            this.roles = new List<AdminRole>();
            this.execUsers = new List<string>();
            this.activityTypes = new List<ActivityType>();
            this.reportFields = new List<ReportField>();
            this.formats = new List<PaperFormat>();
            this.jobTypes = ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy | ReportFilterRecordTypes.Scan | ReportFilterRecordTypes.Fax;
            this.colorUsage = ReportFilterColor.None;
            this.duplex = ReportFilterDuplex.None;
        }

        /// <summary>
        /// Takes over every value of the source. Lists are assigned by reference, so adding to
        /// Users here also changes the source's Users; copy the lists first if the two filters must
        /// stay independent.
        /// </summary>
        public ReportFilter(IReportFilter copy)
        {
            this.timeTemplate = copy.PeriodTemplate;
            this.timeFrom = copy.PeriodDateFrom;
            this.timeTo = copy.PeriodDateTo;
            this.users = copy.Users;
            this.userNames = copy.UserNames;
            this.departments = copy.Departments;
            this.departmentNames = copy.DepartmentNames;
            this.devices = copy.Devices;
            this.deviceNames = copy.DeviceNames;
            this.projects = copy.Projects;
            this.projectNames = copy.ProjectNames;
            this.activityTypes = copy.ActivityTypes;
            this.reportFields = copy.ReportFields;
            this.formats = copy.Formats;
            this.roles = copy.Roles;
            this.execUsers = copy.ExecUsers;
            this.jobTypes = copy.JobTypes;
            this.colorUsage = copy.ColorUsage;
            this.duplex = copy.Duplex;
        }

        public ReportFilterTimespanTemplate PeriodTemplate
        {
            get { return timeTemplate; }
            set { timeTemplate = value; }
        }

        /// <summary>
        /// Read only for the Free template, where one day is added to the end so the chosen end day
        /// counts in full.
        /// </summary>
        public DateTime PeriodDateFrom
        {
            get { return timeFrom; }
            set { timeFrom = value; }
        }

        public DateTime PeriodDateTo
        {
            get { return timeTo; }
            set { timeTo = value; }
        }

        public List<OID> Users
        {
            get { return users; }
            set { users = value; }
        }

        public List<string> UserNames
        {
            get { return userNames; }
            set { userNames = value; }
        }

        public List<OID> Departments
        {
            get { return departments; }
            set { departments = value; }
        }

        public List<string> DepartmentNames
        {
            get { return departmentNames; }
            set { departmentNames = value; }
        }

        public List<OID> Devices
        {
            get { return devices; }
            set { devices = value; }
        }

        public List<string> DeviceNames
        {
            get { return deviceNames; }
            set { deviceNames = value; }
        }

        public List<OID> Projects
        {
            get { return projects; }
            set { projects = value; }
        }

        public List<string> ProjectNames
        {
            get { return projectNames; }
            set { projectNames = value; }
        }
        public List<PaperFormat> Formats
        {
            get { return formats; }
            set { formats = value; }
        }
        public List<AdminRole> Roles
        {
            get { return roles; }
            set { roles = value; }
        }
        public ReportFilterRecordTypes JobTypes
        {
            get { return jobTypes; }
            set { jobTypes = value; }
        }

        public ReportFilterColor ColorUsage
        {
            get { return colorUsage; }
            set { colorUsage = value; }
        }

        public ReportFilterDuplex Duplex
        {
            get { return duplex; }
            set { duplex = value; }
        }

        public List<string> ExecUsers
        {
            get { return execUsers; }
            set { execUsers = value; }
        }
        public List<ActivityType> ActivityTypes
        {
            get { return activityTypes; }
            set { activityTypes = value; }
        }
        /// <summary>
        /// The generator strips Subproject from this list in cloud mode and otherwise passes it on
        /// unchanged, null included.
        /// </summary>
        public List<ReportField> ReportFields
        {
            get { return reportFields; }
            set { reportFields = value; }
        }

        /// <summary>
        /// Overwrites this filter with every member of newFilter, with the same list sharing as the
        /// copy constructor. ActivityTypes and ReportFields are written to their fields directly,
        /// which has the same effect as their plain setters.
        /// </summary>
        public void Set(IReportFilter newFilter)
        {
            this.PeriodTemplate = newFilter.PeriodTemplate;
            this.PeriodDateFrom = newFilter.PeriodDateFrom;
            this.PeriodDateTo = newFilter.PeriodDateTo;
            this.Users = newFilter.Users;
            this.UserNames = newFilter.UserNames;
            this.Departments = newFilter.Departments;
            this.DepartmentNames = newFilter.DepartmentNames;
            this.Devices = newFilter.Devices;
            this.DeviceNames = newFilter.DeviceNames;
            this.Projects = newFilter.Projects;
            this.ProjectNames = newFilter.ProjectNames;
            this.Formats = newFilter.Formats;
            this.Roles = newFilter.Roles;
            this.JobTypes = newFilter.JobTypes;
            this.ColorUsage = newFilter.ColorUsage;
            this.Duplex = newFilter.Duplex;
            this.ExecUsers = newFilter.ExecUsers;
            this.activityTypes = newFilter.ActivityTypes;
            this.reportFields = newFilter.ReportFields;
        }
    }
}
