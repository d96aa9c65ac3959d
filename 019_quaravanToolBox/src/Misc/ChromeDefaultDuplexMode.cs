/*
 * Default duplex mode: book (0), calendar (1) or simplex (2).
 */
namespace quaravan.ToolBox.Misc
{
    public enum ChromeDefaultDuplexMode
    {
        DefaultBook = 0,
        DefaultCalendar = 1,
        DefaultSimplex = 2,
    }
}
