/*
 * Two enums map integer codes to paper format names. Names that begin with an underscore do so
 * because C# identifiers cannot start with a digit.
 */
namespace quaravan.Core.Util.Snmp
{
    /// <summary>
    /// The values run without gaps from 1 to 42. Casting any other integer still compiles and runs
    /// but gives an unnamed value, so switches need a default case.
    /// </summary>
    public enum MIB_PaperFormat {
        Other = 1, 
        Unknown = 2 ,
        Ledger = 3 ,
        Legal = 4 ,
        LetterR = 5 ,
        letter = 6 ,
        Computer = 7 ,
        StatementR = 8 ,
        A3 = 9 ,
        A4R = 10 ,
        A4 = 11 ,
        A5R = 12 ,
        B4 = 13 ,
        B5R = 14 ,
        B5 = 15 ,
        FolioR = 16 ,
        Legal13 = 17 ,
        Square85 = 18 ,
        A6 = 19 ,
        _8K = 20 ,
        _16KR = 21 ,
        _16K = 22 ,
        Banner = 23 ,
        Undef = 24 ,
        JPostCard = 25 ,
        A3Wide = 26 ,
        LdWide = 27 ,
        Sra3 = 28 ,
        X460 = 29 ,
        _13x19 = 30 ,
        Legal135 = 31 ,
        Executive = 32 ,
        Cho3 = 33 ,
        You4 = 34 ,
        Dl = 35 ,
        Com9 = 36 ,
        _10 = 37 ,
        Monarch = 38 ,
        C5 = 39 ,
        IndexCard = 40 ,
        DoubleJPostCard = 41 ,
        Cho4 = 42 
    };
    /// <summary>
    /// This enum starts at 0 and has gaps, so range or neighbour checks cannot assume consecutive
    /// values. For example, 3 is followed by 11, and 27 by 45.
    /// </summary>
    public enum MIB_HpPaperFormat {
        Unknown = 0, 
        Executive = 1 ,
        Letter = 2 ,
        Legal = 3 ,
        Ledger = 11 ,
        ISOandJISA5 = 25 ,
        ISOandJISA4 = 26 ,
        ISOandJISA3 = 27 ,
        JISB5 = 45 ,
        JISB4 = 46 ,
        DoubleJPostCard = 72 ,
        Monarch = 80 ,
        Com10 = 81 ,
        InternationalDL = 90 ,
        InternaltionalC5 = 91 ,
        InternaltionalB5 = 100,
        Custom = 101,
    }
}
