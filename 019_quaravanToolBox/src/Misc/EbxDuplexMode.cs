/*
 * Duplex options 0 to 4; None (0) is distinct from an explicit Simplex (1).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EbxDuplexMode
    {
        None = 0,
        Simplex = 1,
        DuplexBook = 2,
        DuplexCalendar = 3,
        Pamphlet = 4
    }
}
