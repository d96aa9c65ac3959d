namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// The numbers are project-specific and do not follow any library's paper-size numbering.
    /// </summary>
    public enum AsposePaperFormat
    {
        /// <summary>
        /// The A3 paper size (297 mm x 420 mm).
        /// </summary>
        A3 = 0,

        /// <summary>
        /// The A4 paper size (210 mm x 297 mm).
        /// </summary>
        A4 = 1,

        /// <summary>
        /// The A5 paper size (148 mm x 210 mm).
        /// </summary>
        A5 = 2,

        /// <summary>
        /// The B4 paper size (250 mm x 353 mm).
        /// </summary>
        B4 = 3,

        /// <summary>
        /// The B5 paper size (176mm x 250mm).
        /// </summary>
        B5 = 4,

        /// <summary>
        /// The Executive paper size (7.25 inch x 10.5 inch).
        /// </summary>
        Executive = 5,

        /// <summary>
        /// The Folio paper size (8.5 inch x 13 inch).
        /// </summary>
        Folio = 6,

        /// <summary>
        /// The Ledger paper size (17 inch x 11 inch).
        /// </summary>
        Ledger = 7,

        /// <summary>
        /// The Legal paper size (8.5 inch x 14 inch).
        /// </summary>
        Legal = 8,

        /// <summary>
        /// The Letter paper size (8.5 inch x 11 inch).
        /// </summary>
        Letter = 9,

        /// <summary>
        /// The DL Envelope paper size (220 mm x 110 mm).
        /// </summary>
        EnvelopeDL = 10,

        /// <summary>
        /// The Qaurto paper size (215 mm x 275 mm).
        /// </summary>
        Quarto = 11,

        /// <summary>
        /// The Statement paper size (5.5 inch x 8.5 inch).
        /// </summary>
        Statement = 12,

        /// <summary>
        /// The Tabloid paper size (11 inch x 17 inch).
        /// </summary>
        Tabloid = 13,

        /// <summary>
        /// The Paper10x14 paper size (254 mm x 355.6 mm).
        /// </summary>
        Paper10x14 = 14,

        /// <summary>
        /// The Paper11x17 paper size (279.4 mm x 431.8 mm).
        /// </summary>
        Paper11x17 = 15
    }
}
