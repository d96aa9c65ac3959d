/*
 * Four integer prices, color and black, each for simplex and duplex, for one paper format.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IDirectQueuePrice
    {

        int ColorSimplex { get; set; }

        int ColorDuplex { get; set; }

        int BlackSimplex { get; set; }

        int BlackDuplex { get; set; }
    }
}
