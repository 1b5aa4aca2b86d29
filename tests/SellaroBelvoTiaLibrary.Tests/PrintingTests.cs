/*
 * Tests printing in two ways. TestPrinterService prints its sample page to a CUPS PDF queue, and
 * PrintedPdf reads it back as text. PageRenderer draws a document onto an in-memory bitmap, which
 * is checked by counting dark pixels and decoding the barcodes with ZXing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using BelvoTia.Common.Data;
using log4net;
using Sellaro.BelvoTia.Library.PrinterService;
using Sellaro.BelvoTia.Library.PrinterService.Adapters;
using Sellaro.Documents;
using BoxOffice.Tests;
using Xunit;
using ZXing;

namespace SellaroBelvoTiaLibrary.Tests
{
    public class PrintingTests
    {
        [Fact]
        public void TestPrinterServicePrintsItsSamplePageOnThePrinter()
        {
            // Taken before printing so that only PDFs written from now on (less one second of
            // slack in PrintedPdf.Read) count.
            var since = DateTime.UtcNow;
            var printer = new SellaroPrinter { OsPrinterName = PrintedPdf.LibraryPrinter };

            new TestPrinterService(new PrintDocumentFactory(), new PrinterSettingsFactory(LogManager.GetLogger("test"))).Print(printer);

            Assert.Contains("TEST", PrintedPdf.Read(since, "TEST", PrintedPdf.LibraryPrinter));
        }

        [Fact]
        public void PageRendererDrawsTextImageAndBarcodesOntoThePage()
        {
            // A 4×4 all-black PNG, drawn stretched into a 10×10 box so it can be measured.
            var image = new Bitmap(4, 4);
            using (var g = Graphics.FromImage(image)) g.Clear(Color.Black);
            var png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            var page = new Document
            {
                Width = 100,
                Height = 100,
                Elements =
                {
                    new TextElement { Text = "WWWW", FontName = "Arial", FontSize = 20, FontStyle = FontStyleType.Bold, Position = new Position(2, 2) },
                    new ImageElement { ImageData = png.ToArray(), Width = 10, Height = 10, Position = new Position(60, 2) },
                    new BarcodeElement { BarcodeType = BarcodeType.Code128, Data = "TICKET42", Width = 60, Height = 15, Position = new Position(2, 30) },
                    new BarcodeElement { BarcodeType = BarcodeType.QRCode, Data = "https://example.org/t/42", Width = 30, Height = 30, Position = new Position(2, 55) }
                }
            };
            // The rectangles below work out to about 4 pixels per document unit. The image at (60,
            // 2) lands near pixel (240, 8), and a 100-unit page fits inside 420 pixels.
            var bitmap = new Bitmap(420, 420);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                var renderer = new PageRenderer(new ElementRenderer(new ExtendedGraphics(), new InstalledFontCollectionAdapter(), new BarcodeImageRenderer()));
                renderer.Render(page, graphics);
            }

            // One unit is a hundredth of an inch, so a millimetre is about four pixels here.
            Assert.True(DarkPixels(bitmap, new Rectangle(8, 8, 150, 60)) > 100, "the text is drawn");
            // The 10-unit box is about 40 pixels across. The 38×38 area stays inside it, and 1300
            // of its 1444 pixels, about 90%, must be dark.
            Assert.True(DarkPixels(bitmap, new Rectangle(240, 8, 38, 38)) > 1300, "the image fills its box");
            // Nothing is placed to the right of the image, so this area must stay fully white.
            Assert.Equal(0, DarkPixels(bitmap, new Rectangle(290, 8, 100, 80)));
            // The Code128 barcode at (2, 30), 60×15 units, covers about x 8 to 248 and y 120 to
            // 180. The crop at y 110 to 180 holds all of it.
            Assert.Equal("TICKET42", Decode(bitmap, new Rectangle(0, 110, 260, 70), BarcodeFormat.CODE_128));
            Assert.Equal("https://example.org/t/42", Decode(bitmap, new Rectangle(0, 210, 140, 140), BarcodeFormat.QR_CODE));
        }

        private static int DarkPixels(Bitmap bitmap, Rectangle area)
        {
            var count = 0;
            // Right and Bottom are exclusive, and a pixel counts as dark when its brightness is
            // below 0.5.
            for (var x = area.Left; x < area.Right; x++)
                for (var y = area.Top; y < area.Bottom; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5) count++;
            return count;
        }

        private static string Decode(Bitmap bitmap, Rectangle area, BarcodeFormat format)
        {
            var reader = new BarcodeReader { Options = { PossibleFormats = new[] { format }, TryHarder = true } };
            // The clone crops to the area in the same pixel format. Decode returns null when it
            // finds no barcode, so ?.Text makes the assertion fail on null rather than throw.
            return reader.Decode(bitmap.Clone(area, bitmap.PixelFormat))?.Text;
        }
    }
}
