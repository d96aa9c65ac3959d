/*
 * Two installer kinds, implicitly numbered 0 and 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum WixInstallerType
    {
        IppInstallerSilentVQueue,
        IppInstallerSilentPersonalized
    }
}
