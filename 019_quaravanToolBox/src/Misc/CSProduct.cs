namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Products known to the client service.
    /// </summary>
    public enum CSProduct
    {
        BRIRITO = 0,
        MOPS = 1,
        TALLEZO = 2,
        Standard = 3,
        Enterprise = 4,
        MailPrintForLP = 5,
        MailPrintForLPWithConnect = 6,
        Operations = 7
    }
}
