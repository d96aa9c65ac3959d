/*
 * Four permission kinds, implicitly numbered 0 to 3, with Direct first.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PermissionType
    {
        Direct,
        Ebx,
        Esf,
        Hp,
    }
}
