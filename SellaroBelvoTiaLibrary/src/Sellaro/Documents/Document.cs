using System.Collections.Generic;

namespace Sellaro.Documents
{
    /// <summary>
    /// One printed page; sizes and positions are in millimetres.
    /// </summary>
    public class Document
    {
        public List<DocumentElement> Elements { get; set; } = new List<DocumentElement>();
        public double Width { get; set; }
        public double Height { get; set; }
        public DocumentOrientation Orientation { get; set; }
        public RotationMode RotationMode { get; set; }
        /// <summary>
        /// Ticket printers cut the stock after this page.
        /// </summary>
        public bool CutAfter { get; set; }
    }
}
