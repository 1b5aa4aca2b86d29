/*
 * Turns document elements into FGL command strings for a printer of a given dpi. Each Visit
 * applies the element to the shared transform stack, reads the resulting position and rotation,
 * and converts base units to dots using a dpi value looked up once on first use. Images yield an
 * empty string. Apply is never undone here, so the stack's state between elements is left to
 * whoever passes it in. Barcodes add a height, a picket-fence or ladder orientation chosen by
 * rotation, a width command chosen by printer dpi, and start and stop characters chosen by barcode
 * type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.BelvoTia.Library;
using Sellaro.Common;
using Sellaro.Documents;

namespace BelvoTia.Printing.FGL
{
    class FglDocumentRendererVisitor : IDocumentElementQueryVisitor<string>
    {
        public FglDocumentRendererVisitor(SellaroPrinterDpi printerDpi, GraphicsTransformStack transform, ILog log)
        {
            _printerDpi = printerDpi;
            _transform = transform;
            _log = log;
            // The lookup is deferred until the first coordinate conversion; Lazy caches a thrown
            // exception, so an unknown dpi fails on that call and every later one, not in the
            // constructor.
            _dpi = new Lazy<double>(
                 () =>
                 {
                     if (!Fgl.Dpi.TryGetValue(_printerDpi, out double dpi))
                     {
                         throw new ApplicationException($"Cannot translate printer's dpi ({printerDpi}) into an FGL dpi");
                     }

                     return dpi;
                 });
        }

        public string Visit(ImageElement element)
        {
            // Images produce no FGL output and are not applied to the transform.
            return "";
        }

        public string Visit(TextElement element)
        {
            // Apply must run first, because the rotation and position read next come from the
            // stack after this element is added.
            _transform.Apply(element);
            var rotationCommand = AngleToRotation(_transform.GetRotation());
            var point = _transform.TranslationBaseUnit;
            // Y is written before X; each is scaled as value times dpi over 100 and rounded, so Y
            // = 150 at a dpi of 200 gives 300.
            return $"<RC{Math.Round(point.Y * _dpi.Value / 100)},{Math.Round(point.X * _dpi.Value / 100)}>{rotationCommand}<{GetFont(element)}><HW1,1>{element.Text}";
        }

        public string Visit(BarcodeElement element)
        {
            _transform.Apply(element);
            var humanReadableSuffix = element.IncludeLabel ? Fgl.IncludeBarcodeLabel : "";
            var barcodeWidthCommand = GetBarcodeWidthCommand();
            var cardinalRotation = SnapAngleToCompass(_transform.GetRotation());

            // Barcodes at 0 or 180 degrees keep their position; at 90 or 270 the transform is
            // first moved by the element's height along Y.
            switch (cardinalRotation)
            {
                case 180:
                case 0:
                    break;
                default:
                    _transform.Translate(0, element.Height);
                    break;
            }

            var point = _transform.TranslationBaseUnit;
            // The parts go in a fixed order: position, rotation and selector with height, optional
            // label suffix, width command, then the wrapped data.
            return $"<RC{Math.Round(point.Y * _dpi.Value / 100)},{Math.Round(point.X * _dpi.Value / 100)}>{GetBarcodeSelectorCommand(element, _transform.GetRotation())}{humanReadableSuffix}{barcodeWidthCommand}{WrapBarcode(element.Data, element.BarcodeType)}";
        }

        /// <summary>
        /// Adding 360 before the modulo maps negative angles into range, so -90 becomes 270;
        /// Math.Round breaks ties to even, so 45 snaps to 0 and 135 to 180.
        /// </summary>
        private static int SnapAngleToCompass(double angle) => ((int)Math.Round(angle / 90.0) * 90 + 360) % 360;

        private static string AngleToRotation(double angle)
        {
            int cardinalRotation = SnapAngleToCompass(angle);
            // A snapped angle with no entry in Fgl.Rotation adds no rotation command.
            return Fgl.Rotation.TryGetValue(cardinalRotation, out string rotation) ? rotation : "";
        }

        private string GetBarcodeWidthCommand()
        {
            // Any dpi not listed here gets no width command at all.
            switch(_printerDpi)
            {
                case SellaroPrinterDpi.x304:
                    return "<X2>";
                case SellaroPrinterDpi.x600:
                    return "<X3>";
                case SellaroPrinterDpi._1200:
                    return "<X6>";
                default:
                    return "";
            }
        }

        private static string GetFont(TextElement textElement)
        {
            // A non-blank FglFont is used as given, without a size appended.
            if (!string.IsNullOrWhiteSpace(textElement.FglFont)){
                return textElement.FglFont;
            }

            string font;
            // Styles 0 to 3 map to RTF3 to RTF6 and anything else falls back to RTF3, so style 2
            // at size 12 gives "RTF5,12".
            switch (textElement.FontStyle)
            {
                case 0:
                    font = "RTF3";
                    break;
                case 1:
                    font = "RTF4";
                    break;
                case 2:
                    font = "RTF5";
                    break;
                case 3:
                    font = "RTF6";
                    break;
                default:
                    font = "RTF3";
                    break;
            }

            return font + "," + textElement.FontSize;
        }

        private static string GetBarcodeTypeCommand(BarcodeType type)
        {
            switch(type)
            {
                case BarcodeType.Code39:
                    return Fgl.BarcodeTypeCode39;
                case BarcodeType.Code128:
                    return Fgl.BarcodeTypeCode128;
                default:
                    // Only Code 39 and Code 128 are supported; any other type fails the whole
                    // render.
                    throw new NotImplementedException("Cannot print barcodes of type " + type);
            }
        }

        private static string WrapBarcode(string data, BarcodeType type)
        {

            // Code 39 data is enclosed in asterisks and Code 128 data in carets.
            switch (type)
            {
                case BarcodeType.Code39:
                    return "*" + data + "*";
                case BarcodeType.Code128:
                    return "^" + data + "^";
                default:
                    throw new NotImplementedException("Cannot print barcodes of type " + type);
            }
        }

        private string GetBarcodeSelectorCommand(BarcodeElement element, double rotation)
        {
            
            // Height is read as millimetres, converted to hundredths of an inch, then to dots,
            // then divided by 8; if the first conversion gives 200 at a dpi of 300, the result is
            // 600 / 8 = 75.
            int height = (int) Math.Round(element.Height * MeasurementConversions.MillimetresToHundredsOfInch * _dpi.Value / 100 / 8);
            if (element.IncludeLabel)
            {
                // With a label, 75 becomes 71; a computed height below 4 ends at zero or below.
                height = height - 4;
            }

            var typeCommand = GetBarcodeTypeCommand(element.BarcodeType);
            var orientation = Fgl.PicketFence;

            var cardinalRotation = SnapAngleToCompass(rotation);
            // Sideways barcodes, at 90 or 270 degrees, switch to ladder orientation; all others
            // keep picket fence.
            if (cardinalRotation == 90 || cardinalRotation == 270)
            {
                orientation = Fgl.Ladder;
            }

            var rotationCommand = AngleToRotation(rotation);

            return $"{rotationCommand}<{typeCommand}{orientation}{height}>";
        }
        private readonly Lazy<double> _dpi;
        private readonly GraphicsTransformStack _transform;
        private readonly SellaroPrinterDpi _printerDpi;
        private ILog _log;
    }
}
