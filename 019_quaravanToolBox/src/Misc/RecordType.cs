/*
 * Explicit values, Unknown = 0 through Eco = 5.
 */
namespace quaravan.ToolBox.Misc
{
    public enum RecordType
    {
        Unknown = 0,
        Print = 1,
        Copy = 2,
        Scan = 3,
        Fax = 4,
        Eco = 5
    }
}
