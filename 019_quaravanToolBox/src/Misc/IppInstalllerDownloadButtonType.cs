/*
 * Lower-case members zip = 0, msi = 1, exe = 2; ToString returns these exact names.
 */
namespace quaravan.ToolBox.Misc
{
    public enum IppInstalllerDownloadButtonType
    {
        zip = 0,
        msi = 1,
        exe = 2,
    }
}
