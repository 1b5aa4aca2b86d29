namespace Sellaro.Documents
{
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
}
