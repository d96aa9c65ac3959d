/*
 * Five content kinds, implicitly numbered 0 to 4, with Default = 0 first.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PermContentType
    {
        Default,
        User,
        Department,
        Group,
        Group_Entra_Id,
    }
}
