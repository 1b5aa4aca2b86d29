/*
 * Abstraction over a System.Drawing Graphics for document rendering. It covers drawing primitives,
 * rendering modes, state save and restore, and the page and element placement transforms.
 * ExtendedGraphics implements it, and SetGraphics supplies the real surface before the other
 * members are used.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Documents = Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IExtendedGraphics
    {
        void DrawImage(Image image, float x, float y, float width, float height);
        void TranslateTransform(float dx, float dy);
        void RotateTransform(float angle);
        /// <summary>
        /// Turns first, then translates along the rotated axes.
        /// </summary>
        void Rotate(float angle, float x, float y);
        void DrawString(string s, Font font, Brush brush, PointF point, StringFormat format);
        void DrawString(string s, Font font, Brush brush, RectangleF rectangle, StringFormat format);
        void DrawLine(Pen pen, float x1, float y1, float x2, float y2);

        InterpolationMode InterpolationMode { get; set; }
        SmoothingMode SmoothingMode { get; set; }
        TextRenderingHint TextRenderingHint { get; set; }

        GraphicsState Save();
        void Restore(GraphicsState gstate);

        Matrix Transform { get; set; }

        Graphics Graphics { get; }

        void SetGraphics(Graphics evGraphics);
        void Apply(Documents.DocumentElement element);
        void ApplyOrientation(Documents.Document document);
        /// <summary>
        /// Expects ApplyOrientation to have been applied already for landscape pages.
        /// </summary>
        void Apply(Documents.Document document, global::BelvoTia.Common.Data.SellaroPrinter printer);
    }
}
