/*
 * Visitor that returns a value for each of the three element kinds.
 */
namespace Sellaro.Documents
{
    public interface IDocumentElementQueryVisitor<out T>
    {
        T Visit(TextElement element);
        T Visit(ImageElement element);
        T Visit(BarcodeElement element);
    }
}
