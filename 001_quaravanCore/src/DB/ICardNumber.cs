/*
 * Exposes a single settable card string.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface ICardNumber
    {
        string Card { get; set; }
    }
}
