/*
 * Builds up the GDI+ world transform used when drawing a document, converting millimetre values
 * into the Graphics object's units. Callers apply page orientation, printer reversal and offset,
 * and each element's position and rotation as successive transforms. Each element is wrapped in
 * Push and Pop, so its changes are undone by restoring the saved GraphicsState.
 * TranslationBaseUnit and GetRotation read the current net offset and angle back out of the
 * matrix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library;
using SellaroPrinter = BelvoTia.Common.Data.SellaroPrinter;

namespace BelvoTia.Printing
{
    internal class GraphicsTransformStack
    {
        public readonly Graphics Graphics;
        /// <summary>
        /// Every millimetre input is multiplied by this before it is applied to the Graphics
        /// transform.
        /// </summary>
        private readonly double _millimeterToBaseUnit = MeasurementConversions.MillimetresToHundredsOfInch;
        private readonly Stack<GraphicsState> _states;

        public GraphicsTransformStack(Graphics graphics)
        {
            Graphics = graphics;
            _states = new Stack<GraphicsState>();
        }

        public PointF TranslationBaseUnit
        {
            get
            {
                var matrix = Graphics.Transform;

                return new PointF(matrix.OffsetX, matrix.OffsetY);
            }
        }

        /// <summary>
        /// Transforms the unit vector (1,0) and subtracts the translation, leaving only its rotated
        /// direction. Atan2 of that direction gives the angle in degrees. Example: after
        /// RotateTransform(90) the vector maps to (0,1) relative to the offset, which gives 90.
        /// </summary>
        public double GetRotation()
        {
            var matrix = Graphics.Transform;
            var point = new PointF(1.0f, 0);
            var points = new[] { point };
            matrix.TransformPoints(points);
            point = points[0];

            return Math.Atan2(
                point.Y - matrix.OffsetY,
                point.X - matrix.OffsetX) * (180.0 / Math.PI);
        }

        /// <summary>
        /// Only the 90-degree landscape orientation changes the transform. Shifting by the document
        /// width before the quarter turn brings content that the turn sends into negative X back
        /// onto the page.
        /// </summary>
        public void ApplyOrientation(Document document)
        {
            if (document.Orientation != DocumentOrientation.Landscape90Degrees)
            {
                return;
            }

            Graphics.TranslateTransform((float)(document.Width * _millimeterToBaseUnit), 0);
            Graphics.RotateTransform(90);
        }

        public void Apply(Document document, SellaroPrinter printer)
        {
            // Reversal moves the origin to the far corner and turns 180°, flipping the page in
            // place. A landscape page is already turned a quarter by ApplyOrientation, so its far
            // corner lies at (height, width).
            if (printer.PrintReversed)
            {
                var landscape = document.Orientation == DocumentOrientation.Landscape90Degrees;
                Graphics.TranslateTransform(
                    (float)((landscape ? document.Height : document.Width) * _millimeterToBaseUnit),
                    (float)((landscape ? document.Width : document.Height) * _millimeterToBaseUnit));
                Graphics.RotateTransform(180);
            }
            // The printer offset is applied last and is not scaled from millimetres. When the page
            // is reversed, this offset moves content along the flipped axes.
            Graphics.TranslateTransform(printer.TranslateX, printer.TranslateY);
        }

        public void Apply(DocumentElement element)
        {
            // Translating before rotating makes the element pivot around its own position.
            Graphics.TranslateTransform(
                (float)(element.Position.X * _millimeterToBaseUnit),
                (float)(element.Position.Y * _millimeterToBaseUnit));

            if (element.Rotation != 0)
            {
                // The angle is negated because a positive GDI+ angle turns clockwise when Y points
                // down. A positive element Rotation therefore turns counter-clockwise on the page.
                Graphics.RotateTransform(-element.Rotation);
            }
        }

        /// <summary>
        /// Takes millimetres and scales them, unlike the printer offset in Apply.
        /// </summary>
        public void Translate(float x, float y)
        {
            Graphics.TranslateTransform((float)(x * _millimeterToBaseUnit), (float)(y * _millimeterToBaseUnit));
        }

        public void Push()
        {
            if (Graphics == null)
            {
                throw new Exception("Push -> Graphics cannot be null");
            }

            // Each Push must be matched by one Pop, because saved states are restored in reverse
            // order.
            _states.Push(Graphics.Save());
        }

        public void Pop()
        {
            if (Graphics == null)
            {
                throw new Exception("Pop -> Graphics cannot be null");
            }

            // Throws when Pop is called more times than Push.
            if (_states.Count <= 0)
            {
                throw new Exception("_states.Count cannot be <= 0");
            }

            Graphics.Restore(_states.Pop());
        }
    }
}
