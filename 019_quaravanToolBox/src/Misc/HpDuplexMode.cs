/*
 * None = 0 is the zero default; Simplex, DuplexBook and DuplexCalendar follow as 1 to 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpDuplexMode
    {
        None = 0,
        Simplex = 1,
        DuplexBook = 2,
        DuplexCalendar = 3
    }
}
