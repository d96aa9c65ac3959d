/*
 * Values run 0 to 4, then jump to 13 for OneWayWithOxPdOrDefault.
 */
namespace quaravan.ToolBox.Misc
{
    public enum QueueType
    {
        Direct = 0,
        Virtual = 1,
        EbxDirect = 2,
        IppVirtual = 3,
        IppDirect = 4,
        OneWayWithOxPdOrDefault = 13,
    }
}
