/*
 * Holds black-and-white and color page counts for one paper format.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.HpJob
{
    public interface IPages
    {
        int PagesBw { get; set; }
        int PagesColor { get; set; }
        PaperFormat Format { get; set; }
    }
}
