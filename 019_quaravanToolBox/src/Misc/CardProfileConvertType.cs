namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Convert chars obtained from card reader.
    /// </summary>
    public enum CardProfileConvertType
    {
        /// <summary>
        /// None leaves the card value unchanged.
        /// </summary>
        None = 0,
        ToAscii = 1,
        ToHex = 2,
        ToDecimal = 3
    }
}
