/*
 * Unknown is -1, so the zero default is Text, not Unknown.
 */
namespace quaravan.ToolBox.Misc
{
    public enum Ewb2SettingType
    {
        Text,
        Int,
        Boolean,
        Enum,
        Float,
        List,
        Action,
        Unknown = -1
    }
}
