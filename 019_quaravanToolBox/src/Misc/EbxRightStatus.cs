/*
 * Rights check results: OK (0), a missing permission or quota at some level, or NOT_CONFIGURED
 * (9).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EbxRightStatus
    {
        OK = 0,
        NoPermDevice = 1,
        NoPermGroup = 2,
        NoPermGroupEntraId = 3,
        NoPermDepartment = 4,
        NoPermUser = 5,
        NoQuotaDevice = 6,
        NoQuotaDepartment = 7,
        NoQuotaUser = 8,
        NOT_CONFIGURED = 9
    }
}
