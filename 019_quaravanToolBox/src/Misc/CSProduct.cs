/*
 * Product identifiers: BRIRITO, MOPS and TALLEZO are the AvailableProducts names in upper case,
 * followed by variants numbered 3 to 12.
 */
namespace quaravan.ToolBox.Misc
{
    public enum CSProduct
    {
        BRIRITO = 0,
        MOPS = 1,
        TALLEZO = 2,
        Standard = 3,
        Enterprise = 4,
        MailPrintForLP = 5,
        MailPrintForLPWithConnect = 6,
        Operations = 7,
        CentralServer = 8,
        Ultimate = 9,
        First = 10,
        QueuePrinting = 11,
        quaravan_online = 12
    }
}
