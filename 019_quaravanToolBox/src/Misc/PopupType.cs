/*
 * Seven popup kinds, None = 0 through Done = 6, implicitly numbered.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PopupType
    {
        None,
        Confirmation,
        Username,
        UsernamePassword,
        Project,
        UsernamePasswordProject,
        Done
    }
}
