using iTextSharp.text;

namespace quaravan.Core.Report
{
    /// <summary>
    /// A block of text in a PDF report: padding above and below, and an optional float to the
    /// right, laid out as a paragraph.
    /// </summary>
    internal sealed class PdfDiv : Paragraph
    {
        public enum FloatType { NONE, LEFT, RIGHT }

        public float PaddingTop { get { return SpacingBefore; } set { SpacingBefore = value; } }

        public float PaddingBottom { get { return SpacingAfter; } set { SpacingAfter = value; } }

        public FloatType Float
        {
            get { return Alignment == Element.ALIGN_RIGHT ? FloatType.RIGHT : Alignment == Element.ALIGN_LEFT ? FloatType.LEFT : FloatType.NONE; }
            set { Alignment = value == FloatType.RIGHT ? Element.ALIGN_RIGHT : Element.ALIGN_LEFT; }
        }

        public void AddElement(IElement element)
        {
            Add(element);
        }
    }
}
