/*
 * One drawer's number, fill level and paper format, matching the arguments of IDevice.SetDrawer.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IDrawer
    {
        int Number { get; set; }

        int Level { get; set; }

        PaperFormat PaperFormat { get; set; }
    }
}
