/*
 * Turns a barcode element into a bitmap. QR codes go through a QR encoder at high error correction
 * and are drawn at a fixed size into a PNG. Other types are drawn as Code 128, or as Code 39 when
 * asked, through BarcodeLib at about 300 dpi. The caller supplies the label height in hundredths
 * of an inch so the bars leave room for the text.
 */
using System.Drawing;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using System.IO;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class BarcodeImageRenderer : IBarcodeImageRenderer
    {
        public virtual Image Render(BarcodeElement barcodeElement, int labelHeight)
        {
            return barcodeElement.BarcodeType == BarcodeType.QRCode ? RenderQRCodeImage(barcodeElement) : Render1DBarcodeImage(barcodeElement, labelHeight);
        }

        private Image RenderQRCodeImage(BarcodeElement element)
        {
            QrCode qrCode = new QrEncoder(ErrorCorrectionLevel.H).Encode(element.Data);
            
            using (MemoryStream stream = new MemoryStream())
            {
                // The QR bitmap size ignores the element's size; the element renderer scales it
                // when drawing.
                GraphicsRenderer renderer = new GraphicsRenderer(new FixedCodeSize(200, QuietZoneModules.Two));
                renderer.WriteToStream(qrCode.Matrix, ImageFormat.Png, stream);
                // A bitmap read from a stream needs that stream for its whole life, so the one
                // returned is a copy that does not.
                using (var decoded = new Bitmap(stream))
                {
                    return new Bitmap(decoded);
                }
            }
        }

        public virtual Image Render1DBarcodeImage(BarcodeElement element, int labelHeight)
        {
            var barcode = new BarcodeLib.Barcode
            {
                IncludeLabel = false
            };

            var barcodeType = BarcodeLib.TYPE.CODE128;
            if (element.BarcodeType == BarcodeType.Code39)
            {
                barcodeType = BarcodeLib.TYPE.CODE39;
            }

            // 300 / 25.4 ≈ 11.81 truncates to 11, so the bitmaps come out at about 279 dpi.
            int pixelsPerMillimetre = (int) (300 / MeasurementConversions.InchesToMillimetres);
            int biggestHeight = ToDocumentUnits(element.Height);
            // Heights here are in hundredths of an inch. For example, 20 mm gives 79, and with a
            // 14-unit label 79 − 14 − 0.5 = 64.5.
            var blockHeight = element.IncludeLabel ? biggestHeight - labelHeight - 0.5 : biggestHeight;

            // The bar height goes back to millimetres and then to pixels: 64.5 / 3.937 ≈ 16.38, ×
            // 11 ≈ 180. A 50 mm width gives 550 pixels.
            return barcode.Encode(
                barcodeType,
                element.Data,
                (int) System.Math.Round(element.Width * pixelsPerMillimetre),
                (int) System.Math.Round((blockHeight / MeasurementConversions.MillimetresToHundredsOfInch) * pixelsPerMillimetre)
                );
        }

        private static int ToDocumentUnits(double mm)
        {
            return (int) System.Math.Round(mm * MeasurementConversions.MillimetresToHundredsOfInch);
        }
    }
}
