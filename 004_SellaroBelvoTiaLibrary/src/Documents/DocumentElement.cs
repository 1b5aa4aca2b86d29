namespace Sellaro.Documents
{
    /// <summary>
    /// Something drawn on a page at Position, turned by Rotation degrees.
    /// </summary>
    public abstract class DocumentElement
    {
        public Position Position { get; set; }
        public int Rotation { get; set; }

        public abstract void Accept(IDocumentElementVisitor visitor);

        public abstract T Accept<T>(IDocumentElementQueryVisitor<T> visitor);
    }

    public class TextElement : DocumentElement
    {
        public string Text { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// One of the FontStyleType values.
        /// </summary>
        public byte FontStyle { get; set; }
        /// <summary>
        /// A font command for FGL ticket printers, used there in place of the font and size.
        /// </summary>
        public string FglFont { get; set; }

        public override void Accept(IDocumentElementVisitor visitor) => visitor.Visit(this);

        public override T Accept<T>(IDocumentElementQueryVisitor<T> visitor) => visitor.Visit(this);
    }

    public class ImageElement : DocumentElement
    {
        public byte[] ImageData { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public override void Accept(IDocumentElementVisitor visitor) => visitor.Visit(this);

        public override T Accept<T>(IDocumentElementQueryVisitor<T> visitor) => visitor.Visit(this);
    }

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

    public interface IDocumentElementVisitor
    {
        void Visit(TextElement element);
        void Visit(ImageElement element);
        void Visit(BarcodeElement element);
    }

    public interface IDocumentElementQueryVisitor<out T>
    {
        T Visit(TextElement element);
        T Visit(ImageElement element);
        T Visit(BarcodeElement element);
    }
}
