/*
 * ESF job kinds numbered 0 to 11: copy, fax, email, FTP, print, scan targets, held jobs and
 * document conversion.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EsfJobType
    {
        Copy = 0,
        Email = 1,
        FaxReceive = 2,
        FaxSend = 3,
        Ftp = 4,
        HeldJob = 5,
        Internal = 6,
        Print = 7,
        ScanToEsf = 8,
        ScanToFile = 9,
        ScanToPc = 10,
        DocumentConversionJob = 11
    }
}
