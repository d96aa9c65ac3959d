/*
 * Holds integer prices for black, full color, twin color and erasable blue in small and large
 * sizes, plus color and black scans. GetAllPrices and GetEsfPrices return them as string-keyed
 * maps.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.NestedBson
{
    public interface IPrices
    {
        int BlackSmall { get; set; }
        int BlackLarge { get; set; }
        int FullColorSmall { get; set; }
        int FullColorLarge { get; set; }
        int TwinColorSmall { get; set; }
        int TwinColorLarge { get; set; }
        int ErasableBlueLarge { get; set; }
        int ErasableBlueSmall { get; set; }
        int ScanColor { get; set; }
        int ScanBlack { get; set; }

        Map<string, int> GetAllPrices();
        Map<string, int> GetEsfPrices();
    }
}
