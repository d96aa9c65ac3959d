namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Format card digits obtained from cardreader.
    /// </summary>
    public enum CardProfileFormatType
    {
        /// <summary>
        /// None leaves the letter case unchanged.
        /// </summary>
        None = 0,
        LowerCase = 1,
        UpperCase = 2
    }
}
