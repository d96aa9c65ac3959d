/*
 * Declares Ewb switches for quick print and its notice, the keep-after-printing default and
 * whether users may edit it, and the print-and-keep button.
 */
namespace quaravan.Core.DB
{
    public interface IEwbSettings
    {
        bool QuickPrint { get; set; }
        bool QuickPrintNotify { get; set; }
        bool KeepJobsAfterPrintingDefault { get; set; }
        bool KeepJobsAfterPrintingUserEditable { get; set; }
        bool ShowPrintAndKeepButton { get; set; }
    }
}
