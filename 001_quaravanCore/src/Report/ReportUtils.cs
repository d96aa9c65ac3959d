/*
 * Chooses the default columns for a report based on whether it is detailed and on installation
 * settings. Pro installs, and the product named 'MOPS', gain cost and project columns, plus
 * subproject outside cloud mode for two named products. Cloud mode adds department and accounted
 * columns, and the Operations product adds upload job size.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.Report
{
    public static class ReportUtils
    {
        /// <summary>
        /// Detailed reports get per-record columns ending with sending host and record time.
        /// Summarized reports start with the grouping fields, followed by the subproject, count and
        /// job columns.
        /// </summary>
        public static List<ReportField> GetDefaultReportFields(IReport report)
        {
            var proAccess = Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS";
            var fields = new List<ReportField>();
            if (report.Detailed)
            {
                fields.Add(ReportField.DocName);
                if (proAccess)
                {
                    fields.Add(ReportField.Cost);
                }
                fields.Add(ReportField.PagesTotal);
                fields.Add(ReportField.LoginName);
                fields.Add(ReportField.Device);
                if (proAccess)
                {
                    fields.Add(ReportField.Project);
                    if (!App.Config.CloudMode)
                    {
                        // Subproject is added only with pro access, outside cloud mode, and for
                        // the two product names listed here.
                        if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo")
                        {
                            fields.Add(ReportField.Subproject);
                        }
                    }
                }
                fields.Add(ReportField.RecordType);
                fields.Add(ReportField.JobColorType);
                fields.Add(ReportField.JobDetails);
                if (Application.CSProduct == CSProduct.Operations)
                {
                    fields.Add(ReportField.UploadJobSize);
                }
                if (App.Config.CloudMode)
                {
                    fields.Add(ReportField.Department);
                    fields.Add(ReportField.Accounted);
                }
                fields.Add(ReportField.SendingHost);
                fields.Add(ReportField.RecordTime);
            }
            else
            {
                // Project is dropped from grouping without pro access. For example, Project,
                // Device, Unused on a non-pro install gives Device, then JobsCount, RecordType,
                // JobColorType and JobDetails, plus any Operations or cloud columns.
                if (proAccess || report.GroupByFirst != ReportField.Project)
                {
                    fields.Add(report.GroupByFirst);
                }
                if (report.GroupBySecond != ReportField.Unused)
                {
                    if (proAccess || report.GroupBySecond != ReportField.Project)
                    {
                        fields.Add(report.GroupBySecond);
                    }
                }
                if (report.GroupByThird != ReportField.Unused)
                {
                    if (proAccess || report.GroupByThird != ReportField.Project)
                    {
                        fields.Add(report.GroupByThird);
                    }
                }
                if (proAccess)
                {
                    if (!App.Config.CloudMode)
                    {
                        if (ApplicationInfo.Product.Name == "bririTo" || ApplicationInfo.Product.Name == "talleZo")
                        {
                            fields.Add(ReportField.Subproject);
                        }
                    }
                }
                fields.Add(ReportField.JobsCount);
                fields.Add(ReportField.RecordType);
                fields.Add(ReportField.JobColorType);
                fields.Add(ReportField.JobDetails);
                if (Application.CSProduct == CSProduct.Operations)
                {
                    fields.Add(ReportField.UploadJobSize);
                }
                if (App.Config.CloudMode)
                {
                    fields.Add(ReportField.Department);
                    fields.Add(ReportField.Accounted);
                }
            }

            return fields;
        }
    }
}
