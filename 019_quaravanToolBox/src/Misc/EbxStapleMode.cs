namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// None = 0 is the default, meaning no stapling.
    /// </summary>
    public enum EbxStapleMode
    {
        /// <summary>
        /// Don't staple.
        /// </summary>
        None = 0,
        /// <summary>
        /// Staple at upper left corner.
        /// </summary>
        TOPLEFT = 1,
        /// <summary>
        /// Staple at left side for longer pages.
        /// </summary>
        DUALLEFT = 2
    }
}
