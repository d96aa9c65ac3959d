/*
 * Session results: OK (0) or one of eight conditions, such as NoLicense or DeviceLocked.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EbxSessionStatus
    {
        OK = 0,
        NoLicense = 1,
        NoBalance = 2,
        NeedProject = 3,
        CardAssign = 4,
        ActiveJobs = 5,
        DeleteWorkflows = 6,
        DeviceLocked = 7,
        HpUnknownCard = 8
    }
}
