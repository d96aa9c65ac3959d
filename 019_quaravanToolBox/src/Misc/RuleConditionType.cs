/*
 * Fifteen conditions, implicitly numbered 0 to 14, with DocumentName = 0 first; the smaller/larger
 * and before/after pairs sit next to each other.
 */
namespace quaravan.ToolBox.Misc
{
    public enum RuleConditionType
    {
        DocumentName,
        DocumentNameEndsWith,
        DocumentNameStartsWith,
        FileSizeSmaller,
        FileSizeLarger,
        PagesSmaller,
        PagesLarger,
        DateBefore,
        DateAfter,
        Client,
        AppName,
        Color,
        Duplex,
        PaperFormat,
        PrinterLanguage
    }
}
