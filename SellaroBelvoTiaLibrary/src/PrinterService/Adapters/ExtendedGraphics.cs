/*
 * Wraps a System.Drawing Graphics for document printing and adds the transforms that place pages
 * and elements. SetGraphics must run first: it stores the surface and sets display units and
 * anti-aliasing. Before that, draw calls do nothing and getters return defaults, but setters and
 * the Apply methods throw. Document sizes and element positions are millimetres, scaled to base
 * units by one factor. Apply(document, printer) assumes ApplyOrientation has already turned a
 * landscape page.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService.Adapters
{
    public class ExtendedGraphics : IExtendedGraphics
    {
        private Graphics _graphics;
        /// <summary>
        /// Converts document millimetres into hundredths of an inch, which is what
        /// GraphicsUnit.Display means on a printer.
        /// </summary>
        private readonly double _millimeterToBaseUnit = MeasurementConversions.MillimetresToHundredsOfInch;

        public void SetGraphics(Graphics evGraphics)
        {
            _graphics = evGraphics;
            SetupGraphics();
        }

        private void SetupGraphics()
        {
            // Must match the unit of the conversion factor above; any other PageUnit would
            // misplace every scaled position.
            _graphics.PageUnit = GraphicsUnit.Display;
            _graphics.SmoothingMode = SmoothingMode.AntiAlias;
            _graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
        }

        public Graphics Graphics => _graphics;

        public void DrawImage(Image image, float x, float y, float width, float height)
        {
            _graphics?.DrawImage(image, x, y, width, height);
        }

        public void TranslateTransform(float dx, float dy)
        {
            _graphics?.TranslateTransform(dx, dy);
        }

        public void RotateTransform(float angle)
        {
            _graphics?.RotateTransform(angle);
        }

        /// <summary>
        /// Rotation comes before translation, so the offset (x, y) is measured along the rotated
        /// axes.
        /// </summary>
        public void Rotate(float angle, float x, float y)
        {
            RotateTransform(angle);
            TranslateTransform(x, y);
        }

        public void DrawString(string s, Font font, Brush brush, PointF point, StringFormat format)
        {
            _graphics?.DrawString(s, font, brush, point, format);
        }

        public void DrawString(string s, Font font, Brush brush, RectangleF rectangle, StringFormat format)
        {
            _graphics?.DrawString(s, font, brush, rectangle, format);
        }

        public virtual void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            _graphics?.DrawLine(pen, x1, y1, x2, y2);
        }

        public InterpolationMode InterpolationMode
        {
            get => _graphics?.InterpolationMode ?? InterpolationMode.Default;
            // The setters reach the Graphics directly, so unlike the getters they need SetGraphics
            // to have run.
            set => _graphics.InterpolationMode = value;
        }

        public SmoothingMode SmoothingMode
        {
            get => _graphics?.SmoothingMode ?? SmoothingMode.Default;
            set => _graphics.SmoothingMode = value;
        }

        public TextRenderingHint TextRenderingHint
        {
            get => _graphics?.TextRenderingHint ?? TextRenderingHint.SystemDefault;
            set => _graphics.TextRenderingHint = value;
        }

        /// <summary>
        /// Returns null when no surface is set. Otherwise pass the state to Restore to undo
        /// transforms made since.
        /// </summary>
        public GraphicsState Save()
        {
            return _graphics?.Save();
        }

        public void Restore(GraphicsState gstate)
        {
            _graphics?.Restore(gstate);
        }

        public Matrix Transform
        {
            get => _graphics?.Transform;
            set => _graphics.Transform = value;
        }
        
        public void ApplyOrientation(Document document)
        {
            // Only Landscape90Degrees changes anything; every other orientation leaves the
            // transform as it is.
            if (document.Orientation != Sellaro.Documents.DocumentOrientation.Landscape90Degrees) return;
            // Shifts right by the page width, then turns 90 degrees clockwise. Local (0, 0) lands
            // at the top right and the local x axis runs down the sheet. A 60 mm wide page shifts
            // by 60 × _millimeterToBaseUnit before the turn.
            Graphics.TranslateTransform((float)(document.Width * _millimeterToBaseUnit), 0);
            Graphics.RotateTransform(90);
        }

        public void Apply(Document document, SellaroPrinter printer)
        {
            // Reversed printing turns the page a half turn so it prints upside down; the printer
            // offset is applied afterwards either way.
            if (printer.PrintReversed)
            {
                // A landscape page is already turned a quarter by ApplyOrientation, so its far
                // corner lies at (height, width); keep this in step with ApplyOrientation.
                var landscape = document.Orientation == Sellaro.Documents.DocumentOrientation.Landscape90Degrees;
                Graphics.TranslateTransform((float)((landscape ? document.Height : document.Width) * _millimeterToBaseUnit), (float)((landscape ? document.Width : document.Height) * _millimeterToBaseUnit));
                // For a 60 × 40 mm portrait page, the shift is (60, 40) mm in base units. After
                // the 180-degree turn, local (0, 0) maps there and local (60, 40) maps back to the
                // sheet origin.
                Graphics.RotateTransform(180);
            }

            // TranslateX and TranslateY are used as given, in base units and not millimetres,
            // along the axes already rotated above.
            Graphics.TranslateTransform(printer.TranslateX, printer.TranslateY);
        }

        public void Apply(DocumentElement element)
        {
            // Moves the origin to the element's millimetre position, then rotates about that
            // point. This stacks on the current transform, so consecutive elements compound unless
            // the state is saved and restored around each.
            _graphics.TranslateTransform((float)(element.Position.X * _millimeterToBaseUnit), (float)(element.Position.Y * _millimeterToBaseUnit));
            _graphics.RotateTransform(GetRotationTransformVector(element));
        }

        /// <summary>
        /// GDI+ turns clockwise for a positive angle with y pointing down. Negating means an
        /// element Rotation of 90 turns it 90 degrees counter-clockwise.
        /// </summary>
        private int GetRotationTransformVector(DocumentElement element)
        {
            return -element.Rotation;
        }
    }
}
