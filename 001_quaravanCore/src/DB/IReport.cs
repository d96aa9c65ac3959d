using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.DB
{
    /// <summary>
    /// A report represents a predefined list of settings.
    /// These setting can be used to fetch <see cref="IRecord"/> from the database with <see cref="IRecordFactory.GetRecordsForReport"/>
    /// and the "fancy" reports are then created based on the retreived <see cref="IRecord"/>
    /// </summary>
    /// <see cref="IReportFilter"/>
    public interface IReport
    {
        // Data Base
        OID Oid { get; }
        string Name { get; set; }
        /// <summary>
        /// Category and Detailed are get-only. Detailed is fixed when IReportFactory.Create is
        /// given isDetailed.
        /// </summary>
        ReportCategory Category { get; }
        /// <summary>
        /// Up to three grouping levels, applied first, second, third.
        /// </summary>
        ReportField GroupByFirst { get; set; }
        ReportField GroupBySecond { get; set; }
        ReportField GroupByThird { get; set; }
        string SortBy { get; set; }
        ReportSortDirection SortType { get; set; }
        bool Detailed { get; }
        /// <summary>
        /// Lowercase names, settable unlike Detailed.
        /// </summary>
        bool isEco { get; set; }
        bool isBalance { get; set; }
        DateTime Created { get; }
        /// <summary>
        /// The filter reference is get-only, but its members are settable. Edits go through the
        /// filter object or IReportFilter.Set.
        /// </summary>
        IReportFilter Filter { get; }
    }
}
