/*
 * None = 0, then Project and Subproject, each followed by its Desc variant.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ProjectSearchMode
    {
        None,
        Project,
        ProjectDesc,
        Subproject,
        SubprojectDesc
    }
}
