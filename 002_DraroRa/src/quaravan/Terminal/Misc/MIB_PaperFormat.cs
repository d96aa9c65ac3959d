
/*
 * Names paper-format codes as enum members numbered from 1, with Other at 1 and Unknown at 2 ahead
 * of the concrete sizes.
 */
using quaravan.Terminal.Misc;

namespace quaravan.Terminal.Misc
{
    /// <summary>
    /// No member has the value 0, so default(MIB_PaperFormat) matches none of the names.
    /// </summary>
    public enum MIB_PaperFormat
    {
        Other = 1,
        Unknown = 2,
        Ledger = 3,
        Legal = 4,
        LetterR = 5,
        letter = 6,
        Computer = 7,
        StatementR = 8,
        A3 = 9,
        A4R = 10,
        A4 = 11,
        A5R = 12,
        B4 = 13,
        B5R = 14,
        B5 = 15,
        FolioR = 16,
        Legal13 = 17,
        Square85 = 18,
        A6 = 19,
        _8K = 20,
        _16KR = 21,
        _16K = 22,
        /// <summary>
        /// Banner and Undef share a line but keep separate codes, 23 and 24.
        /// </summary>
        Banner = 23, Undef = 24,
        JPostCard = 25,
        A3Wide = 26,
        LdWide = 27,
        Sra3 = 28,
        X460 = 29,
        _13x19 = 30,
        Legal135 = 31,
        Executive = 32,
        Cho3 = 33,
        You4 = 34,
        Dl = 35,
        Com9 = 36,
        _10 = 37,
        Monarch = 38,
        C5 = 39,
        IndexCard = 40,
        DoubleJPostCard = 41,
        Cho4 = 42
    }
}
