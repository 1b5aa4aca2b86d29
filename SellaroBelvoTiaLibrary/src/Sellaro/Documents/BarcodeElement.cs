/*
 * A barcode in a document, with its symbology, data, size and optional label. Both Accept
 * overloads call the visitor's Visit overload for BarcodeElement; one performs an action and the
 * other returns a value.
 */
namespace Sellaro.Documents
{
    public class BarcodeElement : DocumentElement
    {
        public BarcodeType BarcodeType { get; set; }
        public string Data { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public bool IncludeLabel { get; set; }
        public string LabelText { get; set; }
        public string LabelFont { get; set; }
        public double LabelFontSize { get; set; }

        public override void Accept(IDocumentElementVisitor visitor) => visitor.Visit(this);

        public override T Accept<T>(IDocumentElementQueryVisitor<T> visitor) => visitor.Visit(this);
    }
}
