/*
 * Request and response shapes for generating a report, both carrying the shared CloudHeader. The
 * request picks report, file type, sort field and direction, filter and encryption password; the
 * response returns report id, analysis time and pod identifier.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Cloud
{
    public class ReportGeneratorCloudProtocol
    {

        public class ReportGenerateRequest : CloudHeader
        {
            public string EndCustomerId;
            public string SmallBusinessUid;
            public string ClientAddress;

            public string ReportId;
            public ReportFileType Type;
            public string SortBy;
            public ReportSortDirection Sort;
            public string Filter;
            public string EncryptPassword;
            public bool ProVersion;
        }

        public class ReportGenerateResponse : CloudHeader
        {
            public string ReportId;
            public long AnalyzeTime;
            public string PodIdentifier;
        }

    }
}
