/*
 * Other = 0 is the zero default; Hp = 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum SessionType
    {
        Other,
        Hp,
    }
}
