namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Products known to the client service.
    /// </summary>
    public enum CSProduct
    {
        BRIRITO = 0,
        MOPS = 1,
        TALLEZO = 2
    }
}
