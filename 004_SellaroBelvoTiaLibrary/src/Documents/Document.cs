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

    public class MultiPageDocument
    {
        public IList<Document> Pages { get; set; } = new List<Document>();
    }

    public enum DocumentOrientation
    {
        Portrait,
        /// <summary>
        /// The page is turned a quarter turn clockwise before its elements are drawn.
        /// </summary>
        Landscape90Degrees
    }

    public enum RotationMode
    {
        None,
        /// <summary>
        /// Rotated text is shifted by one line height so that it lines up with the FGL and canvas
        /// layout.
        /// </summary>
        EvenPages
    }

    /// <summary>
    /// The values of TextElement.FontStyle.
    /// </summary>
    public static class FontStyleType
    {
        public const byte Regular = 0;
        public const byte Bold = 1;
        public const byte Italic = 2;
        public const byte BoldItalic = 3;
    }

    public enum BarcodeType
    {
        Code39,
        Code128,
        /// <summary>
        /// The FGL printer's name for Code128: one barcode under two names.
        /// </summary>
        Interleaved2Of5 = Code128,
        QRCode = 3
    }

    public class Position
    {
        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
