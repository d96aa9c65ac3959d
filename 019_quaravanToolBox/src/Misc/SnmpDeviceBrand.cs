/*
 * Explicit brand values 0 to 11, with Unknown = 0 as the zero default, so each number stays fixed
 * if members are reordered.
 */
namespace quaravan.ToolBox.Misc
{
    public enum SnmpDeviceBrand
    {
        Unknown = 0,
        KONICA_MINOLTA = 1,
        LEXMARK = 2,
        SOLVIMEX_ESF = 3,
        RICOH = 4,
        SHARP = 5,
        SOLVIMEX = 6,
        UTAX_TA = 7,
        HP = 8,
        SOLVIMEX_ESF_BW = 9,
        CANON = 10,
        Plockmatic = 11,
    }
}
