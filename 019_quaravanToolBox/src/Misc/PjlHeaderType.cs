/*
 * Header kinds with explicit values 0 to 12; UNKNOWN = 0 is the zero default, and UnknownPclXl =
 * 12 is a separate, later member.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PjlHeaderType
    {
        UNKNOWN = 0,
        SolvimexEbx = 1,
        SolvimexEbxV4 = 2,
        SolvimexEbxMac = 3,
        Sharp = 4,
        KonicaMinolta = 5,
        SolvimexGeneric = 6,
        LexmarkUniversal = 7,
        PDF = 8,
        RawPostscript = 9,
        Hp = 10,
        XPS = 11,
        UnknownPclXl = 12,
    }
}
