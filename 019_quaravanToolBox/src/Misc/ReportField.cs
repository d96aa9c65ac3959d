/*
 * Twenty-six fields, implicitly numbered 0 to 25, with Unused = 0 as the zero default; appending
 * keeps existing numbers, while inserting shifts them.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ReportField
    {
        Unused,
        Username,
        LoginName,
        UserEmail,
        UserPin,
        UserLoginName,
        Department,
        Domain,
        RecordType,
        Device,
        SendingHost,
        DocName,
        Project,
        Subproject,
        Cost,
        Accounted,
        PagesTotal,
        PagesMono,
        PagesColor,
        JobDetails,
        JobColorType,
        RecordTime,
        JobsCount,
        ErasableBlue,
        DownloadJobSize,
        UploadJobSize,
    }
}
