/*
 * Three states: Permitted = 0, Inherited = 1, Prohibited = 2.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PermissionState
    {
        Permitted,
        Inherited,
        Prohibited,
    }
}
