/*
 * OK = 0, then six denial results, implicitly numbered 1 to 6.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PermissionCheckerResult
    {
        OK,
        NoUserPerm,
        NoDepartmentPerm,
        NoGroupPerm,
        NoDevicePerm,
        NoLicense,
        NoGroupEntraIdPerm,
    }
}
