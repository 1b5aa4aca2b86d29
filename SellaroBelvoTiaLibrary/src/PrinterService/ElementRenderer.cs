/*
 * Draws one document element onto the current Graphics through the IExtendedGraphics wrapper,
 * choosing image, text or barcode drawing by element type. Font names are checked against the
 * installed families captured at construction, falling back to Arial. A barcode is a bitmap from
 * the IBarcodeImageRenderer, scaled into the element's box. Its optional label text is drawn in a
 * strip at the bottom of the box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;
using System.IO;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class ElementRenderer : IElementRenderer
    {
        private readonly IExtendedGraphics _extendedGraphics;
        private readonly IBarcodeImageRenderer _barcodeImageRenderer;
        private readonly List<string> _installedFontFamilyNamesList;

        public ElementRenderer(IExtendedGraphics extendedGraphics,
                               IInstalledFontCollectionAdapter installedFontCollectionAdapter,
                               IBarcodeImageRenderer barcodeImageRenderer)
        {
            _extendedGraphics = extendedGraphics;
            _barcodeImageRenderer = barcodeImageRenderer;
            // The list is captured once, so fonts installed later are not seen. Lookups compare
            // names exactly and case-sensitively.
            _installedFontFamilyNamesList = installedFontCollectionAdapter.Families.Select(f => f.Name).ToList();
        }

        public void Render(DocumentElement element, RotationMode rotationMode)
        {
            // Saving first and restoring afterwards keeps each element's transforms from carrying
            // into the next element.
            GraphicsState state = _extendedGraphics.Save();
            // Any other element type draws nothing.
            switch (element)
            {
                case ImageElement imageElement:
                    Render(imageElement);
                    break;

                case TextElement textElement:
                    Render(textElement, rotationMode);
                    break;

                case BarcodeElement barcodeElement:
                    Render(barcodeElement);
                    break;
            }

            _extendedGraphics.Restore(state);
        }

        private void Render(ImageElement element)
        {
            _extendedGraphics.Apply(element);

            // Image.FromStream needs its stream open while the image is used, and the inner using
            // disposes the image before the stream closes.
            using (MemoryStream ms = new MemoryStream(element.ImageData))
            {
                using Image bitmap = Image.FromStream(ms);
                // The image is drawn at the origin, so placement comes from the preceding Apply.
                // Sizes are millimetres converted to hundredths of an inch.
                _extendedGraphics.DrawImage(bitmap, 0, 0, MeasurementConversions.ToHundredthsOfInch(element.Width), MeasurementConversions.ToHundredthsOfInch(element.Height));
            }
        }

        private void Render(TextElement element, RotationMode rotationMode)
        {
            using Font font = MakeFont(element);
            using StringFormat format = new StringFormat();

            if (rotationMode == RotationMode.EvenPages)
            {
                float dx = font.GetHeight(_extendedGraphics.Graphics);
                _extendedGraphics.TranslateTransform(element.Rotation > 0 ? dx : 0, element.Rotation > 0 ? 0 : dx);
                format.LineAlignment = StringAlignment.Center;
            }
            else
            {
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Near;
            }

            _extendedGraphics.Apply(element);
            _extendedGraphics.DrawString(element.Text, font, Brushes.Black, new Point(0, 0), format);
        }

        private void Render(BarcodeElement barcodeElement)
        {
            _extendedGraphics.Apply(barcodeElement);

            DrawImageForBarcode(barcodeElement);

            if (barcodeElement.IncludeLabel)
            {
                DrawStringForBarcodeLabel(barcodeElement);
            }
        }

        private void DrawStringForBarcodeLabel(BarcodeElement barcodeElement)
        {
            using Font font = MakeFont(barcodeElement);

            // Moves down to the label strip: the element height in hundredths of an inch, less one
            // rounded-up line height. For example, 20 mm gives 78.74 − 14 = 64.74, just below the
            // 64.5-unit bar area.
            _extendedGraphics.TranslateTransform(0, (float) GetDy(barcodeElement));
            // The label box spans the element's width and one rounded-up line height, with the
            // text centred both ways.
            _extendedGraphics.DrawString(barcodeElement.LabelText, font, Brushes.Black, CreateBarcodeRectangle(barcodeElement.Width, font),
                new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                });
        }

        private void DrawImageForBarcode(BarcodeElement barcodeElement)
        {
            // This font only measures the label height passed to the image renderer; with no label
            // that height is 0.
            using var labelFont = barcodeElement.IncludeLabel ? MakeFont(barcodeElement) : null;
            var labelHeight = labelFont != null ? (int) System.Math.Ceiling(labelFont.GetHeight()) : 0;
            using Image image = _barcodeImageRenderer.Render(barcodeElement, labelHeight);

            var interpolationMode = _extendedGraphics.InterpolationMode;
            // Nearest-neighbour scaling keeps module edges hard instead of blending them; the
            // earlier mode is put back after drawing.
            _extendedGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;

            if (barcodeElement.BarcodeType == BarcodeType.QRCode)
            {
                RenderQrCode(barcodeElement, labelHeight, image);
            }
            else
            {
                RenderBarcode(barcodeElement, image);
            }

            _extendedGraphics.InterpolationMode = interpolationMode;
        }

        private void RenderQrCode(BarcodeElement barcodeElement, int labelHeight, Image image)
        {
            // The label height is subtracted without the 0.5 used for 1D bars. The image is scaled
            // to the remaining height and centred across the width. For example, a 20 × 30 mm
            // element with a 14-unit label and a 200-pixel image gives 65, a scale of 0.325 and dx
            // = (118 − 65) / 2 = 26.5.
            double blockHeight = barcodeElement.IncludeLabel
                ? ToDocumentUnits(barcodeElement.Height) - labelHeight
                : ToDocumentUnits(barcodeElement.Height);
            float scale = (float) blockHeight / image.Height;
            double blockWidth = ToDocumentUnits(barcodeElement.Width);
            float dx = (float) (blockWidth - image.Width * scale) / 2;
            _extendedGraphics.DrawImage(image, dx, 0, image.Width * scale, image.Height * scale);
        }

        private static int ToDocumentUnits(double mm)
        {
            return MeasurementConversions.ToDocumentUnits(mm);
        }

        private void RenderBarcode(BarcodeElement barcodeElement, Image image)
        {
            // Bars are stretched to the full element width and to the height left after the label,
            // whatever the bitmap's pixel size.
            double barcodeHeight = GetBarcodeHeight(barcodeElement);
            _extendedGraphics.DrawImage(image, 0, 0,
                                        (float) (barcodeElement.Width * MeasurementConversions.MillimetresToHundredsOfInch),
                                        (float) barcodeHeight);
        }

        private double GetBarcodeHeight(BarcodeElement barcodeElement)
        {
            double barcodeHeight;

            if (barcodeElement.IncludeLabel == false)
            {
                barcodeHeight = ToDocumentUnits(barcodeElement.Height);
            }
            else
            {
                using var labelFont = MakeFont(barcodeElement);
                // This is the same measurement DrawImageForBarcode makes, so the drawn height
                // matches the height the bitmap was made for.
                var labelHeight = (int) System.Math.Ceiling(labelFont.GetHeight());
                barcodeHeight = ToDocumentUnits(barcodeElement.Height) - labelHeight - 0.5;
            }

            return barcodeHeight;
        }

        private RectangleF CreateBarcodeRectangle(float elementWidth, Font font)
        {
            int cx = (int) System.Math.Round(elementWidth * MeasurementConversions.MillimetresToHundredsOfInch);
            int cy = (int) System.Math.Ceiling(font.GetHeight());
            return new Rectangle(0, 0, cx, cy);
        }

        private Font MakeFont(TextElement element)
        {
            string fontName = _installedFontFamilyNamesList.Contains(element.FontName)
                                  ? element.FontName
                                  : "Arial";
            FontStyle style = GetFontStyle(element);

            return new Font(fontName, (float) element.FontSize, style);
        }

        /// <summary>
        /// The label's font is the one GetDy measures: the first installed name of the list.
        /// </summary>
        private Font MakeFont(BarcodeElement element)
        {
            return new Font(GetFontFamily(element.LabelFont), (float) element.LabelFontSize, FontStyle.Regular);
        }

        private static FontStyle GetFontStyle(TextElement element)
        {
            // Values 0 to 3 act as bit flags, with 1 for bold and 2 for italic; any other value
            // gives Regular.
            switch (element.FontStyle)
            {
                case 0:
                    return FontStyle.Regular;
                case 1:
                    return FontStyle.Bold;
                case 2:
                    return FontStyle.Italic;
                case 3:
                    return FontStyle.Bold | FontStyle.Italic;
                default:
                    return FontStyle.Regular;
            }
        }

        private double GetDy(BarcodeElement barcodeElement)
        {
            // Without a style argument the Font is Regular, the same as MakeFont(BarcodeElement),
            // so the measured heights agree.
            using var labelFont = new Font(GetFontFamily(barcodeElement.LabelFont), (float) barcodeElement.LabelFontSize);
            var labelHeight = (int)System.Math.Ceiling(labelFont.GetHeight());
            return barcodeElement.Height * MeasurementConversions.MillimetresToHundredsOfInch - labelHeight;
        }

        private FontFamily GetFontFamily(string fontNames)
        {
            // Entries are not trimmed, so in "Arial, Verdana" the second entry is " Verdana" and
            // does not match. The first installed entry wins, otherwise Arial.
            return fontNames
                .Split(',')
                .Where(fontName => _installedFontFamilyNamesList.Contains(fontName))
                .Select(fontName => new FontFamily(fontName))
                .FirstOrDefault() ?? new FontFamily("Arial");
        }

        public void SetGraphics(Graphics graphics)
        {
            // Must be called before Render for each new Graphics; PageRenderer does this once per
            // page.
            _extendedGraphics.SetGraphics(graphics);
        }
    }
}
