/*
 * Declares independent boolean switches for duplex, color, erasable blue and low paper. Nothing
 * here stops pairs such as DefaultDuplex and DefaultSimplex from both being true.
 */
namespace quaravan.Core.DB
{
    public interface IPrintSettings
    {
        bool ForceDuplex { get; set; }
        bool DefaultDuplex { get; set; }
        bool DefaultSimplex { get; set; }
        bool ForceMono { get; set; }
        bool DefaultMono { get; set; }
        bool ForceErasableBlue { get; set; }
        bool DoNotPrintIfLowPaper { get; set; }
    }
}
