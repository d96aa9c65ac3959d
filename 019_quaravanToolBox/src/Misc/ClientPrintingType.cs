/*
 * Client print protocols: IPPS 0, IPP 1, RAW 2; IPPS is the default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ClientPrintingType
    {
        IPPS = 0,
        IPP = 1,
        RAW = 2
    }
}
