/*
 * Paper sizes with explicit values 0 to 28; the numbers follow declaration order, not size, so A0
 * to A2 are 19 to 21 while A6 is 4. Unknown = 0 is the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PaperFormat
    {
        Unknown = 0,
        A3 = 1,
        A4 = 2,
        A5 = 3,
        A6 = 4,
        B4 = 5,
        B5 = 6,
        Postcard = 7,
        Invoice = 8,
        Executive = 9,
        Legal = 10,
        Letter = 11,
        Tabloid = 12,
        AnsiC = 13,
        AnsiD = 14,
        AnsiE = 15,
        SRA3 = 16,
        SRA4 = 17,
        DL_Envelope = 18,
        A0 = 19,
        A1 = 20,
        A2 = 21,
        A7 = 22,
        A8 = 23,
        B0 = 24,
        B1 = 25,
        B2 = 26,
        B3 = 27,
        CUSTOM = 28
    }
}
