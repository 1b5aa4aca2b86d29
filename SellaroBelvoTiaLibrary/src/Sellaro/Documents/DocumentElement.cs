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
}
