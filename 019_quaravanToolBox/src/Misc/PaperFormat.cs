namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Paper formats with explicit values; Unknown is zero and so is the default.
    /// </summary>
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
        DL_Envelope = 18
    }
}
