/*
 * Checks the FGL text that FglRenderer makes for a single element on an 80 by 50 mm page for a
 * BOCA printer at x304. It also checks two printer-level rules. Render wraps one element in a
 * one-page document and returns the single rendered page. The expected strings give, in order: the
 * position as row and column in dots, the rotation tag, the font or barcode command, and the data.
 */
using System;
using System.IO;
using System.Linq;
using BelvoTia.Common.Data;
using BelvoTia.Printing.FGL;
using Sellaro.Documents;
using Xunit;

namespace BoxOfficeApp.Tests
{
    public class FglTests
    {
        private static readonly SellaroPrinter Printer = new SellaroPrinter { OsPrinterName = "BOCA", PrintUsingFgl = true, FglDpi = SellaroPrinterDpi.x304 };

        private static string Render(DocumentElement element, SellaroPrinter printer = null, bool cutAfter = false)
        {
            var page = new Document { Width = 80, Height = 50, CutAfter = cutAfter, Elements = { element } };
            return new FglRenderer(TestLog.Log).Render(new[] { page }, printer ?? Printer).Single();
        }

        private static TextElement Text(int rotation) => new TextElement { Text = "ROW A", FontSize = 12, FontStyle = FontStyleType.Bold, Position = new Position(10, 20), Rotation = rotation };

        private static BarcodeElement Barcode(BarcodeType type, int rotation) => new BarcodeElement
        {
            BarcodeType = type, Data = "12345", Width = 40, Height = 10, IncludeLabel = true, Position = new Position(5, 30), Rotation = rotation
        };

        [Fact]
        public void TextIsPlacedInPrinterDotsAndTurnedByItsRotation()
        {
            // 10 mm across and 20 mm down at 304.9 dpi are columns 120 and row 240.
            Assert.Equal("<RC240,120><NR><RTF4,12><HW1,1>ROW A" + Environment.NewLine + "<q>", Render(Text(0)));
            // Rotation picks the tag: 0 gives NR, 90 RL, 180 RU and 270 RR. The page ends with q,
            // or with p when CutAfter is set.
            Assert.Equal("<RC240,120><RL><RTF4,12><HW1,1>ROW A" + Environment.NewLine + "<p>", Render(Text(90), cutAfter: true));
            Assert.StartsWith("<RC240,120><RU><RTF4,12>", Render(Text(180)));
            Assert.StartsWith("<RC240,120><RR><RTF4,12>", Render(Text(270)));
            // An FglFont replaces the RTF size command with that font.
            Assert.StartsWith("<RC240,120><NR><F9><HW1,1>", Render(new TextElement { Text = "X", FglFont = "F9", Position = new Position(10, 20) }));
        }

        [Fact]
        public void Code39AndCode128BarcodesAreFramedTurnedAndWidenedForTheResolution()
        {
            // 10 mm high is 15 units of 8 dots, less 4 for the label; turned a quarter, the bars
            // move along by their height. At x304 the bars are twice as wide.
            Assert.StartsWith("<RC360,60><NR><nP11><BI><X2>*12345*", Render(Barcode(BarcodeType.Code39, 0)));
            // Position (5, 30) mm is row 360 and column 60. At 90 the column grows by the 10 mm
            // height, 120 dots, to 180; at 270 it falls by the same to -60. Code39 data is framed
            // by asterisks, Code128 by carets.
            Assert.StartsWith("<RC360,180><RL><nL11><BI><X2>*12345*", Render(Barcode(BarcodeType.Code39, 90)));
            Assert.StartsWith("<RC360,60><RU><nP11><BI><X2>*12345*", Render(Barcode(BarcodeType.Code39, 180)));
            Assert.StartsWith("<RC360,-60><RR><nL11><BI><X2>*12345*", Render(Barcode(BarcodeType.Code39, 270)));
            Assert.StartsWith("<RC360,60><NR><oP11><BI><X2>^12345^", Render(Barcode(BarcodeType.Code128, 0)));
            // QR codes are not rendered to FGL.
            Assert.Throws<NotImplementedException>(() => Render(Barcode(BarcodeType.QRCode, 0)));
        }

        [Fact]
        public void AReversedPrinterTurnsThePageAndAddsItsOffsets()
        {
            var reversed = new SellaroPrinter { FglDpi = SellaroPrinterDpi.x304, PrintReversed = true, TranslateX = 10, TranslateY = 20 };

            // The page turns about its far corner (80 mm by 50 mm), then moves by the offsets in
            // the turned frame: (314.96 - 10 - 39.37) and (196.85 - 20 - 78.74) units.
            Assert.StartsWith("<RC299,810><RU><RTF4,12>", Render(Text(0), reversed));
        }

        [Fact]
        public void ADriverThatHasPrintedClosesWithItsStatusRequest()
        {
            // A spool folder under /tmp/winspool, named for a BOCA printer, where each job is
            // written as job-N.fgl. The printed page is expected as job 1, so the status request
            // sent on Dispose is looked for as job 2.
            var folder = Path.Combine("/tmp/winspool", "BOCA-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var driver = new WindowsDriver(Path.GetFileName(folder), "document", TestLog.Log);
            driver.PrintPage("<RC10,10>TICKET<p>");

            driver.Dispose();

            Assert.Equal("<S1>", File.ReadAllText(Path.Combine(folder, "job-2.fgl")));
        }

        [Fact]
        public void AnUnknownTicketPrinterIsRefused()
        {
            // A printer name the system does not know is expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new BoccaFglPrinter(new SellaroPrinter { OsPrinterName = "NoSuchPrinter" }, TestLog.Log));
        }
    }
}
