/*
 * Visitor run for its effect on each of the three element kinds.
 */
namespace Sellaro.Documents
{
    public interface IDocumentElementVisitor
    {
        void Visit(TextElement element);
        void Visit(ImageElement element);
        void Visit(BarcodeElement element);
    }
}
