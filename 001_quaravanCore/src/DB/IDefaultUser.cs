/*
 * Default account settings exposed by IDomain.DefaultUser: accounting and popup type, activation,
 * and the duplex, mono, erasable-blue and low-paper print flags.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IDefaultUser
    {
        UserAccType AccountingType { get; set; }

        PopupType PopupType { get; set; }

        bool IsActivated { get; set; }

        bool ForceDuplex { get; set; }

        bool DefaultDuplex { get; set; }

        bool DefaultSimplex { get; set; }

        bool ForceMono { get; set; }

        bool DefaultMono { get; set; }

        bool ForceErasableBlue { get; set; }

        bool DoNotPrintIfLowPaper { get; set; }
    }
}
