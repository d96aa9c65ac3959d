/*
 * Department sources: internal, domain, group or organizational unit, numbered 0 to 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum DepartmentType
    {
        Internal = 0,
        Domain = 1,
        Group = 2,
        OrgUnit = 3
    }
}
