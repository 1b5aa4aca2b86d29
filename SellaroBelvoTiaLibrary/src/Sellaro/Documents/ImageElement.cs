/*
 * An image placed on a page: its bytes, a Width and Height, and the Accept overrides that route
 * each visitor to its image overload.
 */
namespace Sellaro.Documents
{
    public class ImageElement : DocumentElement
    {
        public byte[] ImageData { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public override void Accept(IDocumentElementVisitor visitor) => visitor.Visit(this);

        public override T Accept<T>(IDocumentElementQueryVisitor<T> visitor) => visitor.Visit(this);
    }
}
