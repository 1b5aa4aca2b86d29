/*
 * Prints documents through the Windows print system, drawing each one with System.Drawing as a
 * single page of a PrintDocument sized from the document's millimetre dimensions. Print sets up
 * the page and attaches a PrintPage handler that applies the orientation and document transforms
 * and sends every element to the nested PrintRenderVisitor. It then runs the print on a task,
 * waits for it for a bounded time, and waits again for the page to be drawn. The visitor draws
 * images, text and barcodes in hundredths of an inch, choosing fonts from a list of installed
 * fonts taken at construction. When configured, output for the PDF printer goes to a file instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library;
using BarcodeLib;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;

namespace BelvoTia.Printing.WindowsStd
{
    public class GenericWindowsPrinter : ISellaroPrintInstance
    {
        private readonly SellaroPrinter _printer;
        /// <summary>
        /// Names of installed font families, read once in the constructor and used by the visitor
        /// to check each requested font.
        /// </summary>
        private readonly List<string> _installedFonts;
        private readonly ILog _log;
        /// <summary>
        /// Longest wait, in milliseconds, for PrintDocument.Print to return before the process is
        /// ended.
        /// </summary>
        private readonly int _printHangTimeoutMs;

        public GenericWindowsPrinter(SellaroPrinter printer, ILog log, int printHangTimeoutMs = 5000)
        {
            _printer = printer;
            _log = log;
            _printHangTimeoutMs = printHangTimeoutMs;

            PrintTestGrid = false; // Set to true when setting printer alignment
            var fonts = new InstalledFontCollection();
            _installedFonts = fonts.Families.Select(f => f.Name).ToList();
        }

        /// <summary>
        /// Get-only, so its value is fixed by the constructor; when true, PrintTheTestGrid draws an
        /// alignment grid over every page.
        /// </summary>
        bool PrintTestGrid { get; }

        public void Print(IEnumerable<Document> documents)
        {
            foreach (var document in documents)
            {
                // name unique for concurrency when printing
                var name = Guid.NewGuid();

                // Each document gets its own PrintDocument, disposed once its page has printed.
                using (var printDocument = new PrintDocument())
                {
                    printDocument.DocumentName = name.ToString();
                    printDocument.PrintController = new StandardPrintController();
                    printDocument.PrinterSettings = new PrinterSettings
                    {
                        PrinterName = _printer.OsPrinterName
                    };
                    // PaperSize takes hundredths of an inch. Taking the factor as 100/25.4, an 80
                    // mm width gives 314.96, which rounds to 315.
                    printDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", ToDocumentUnits(document.Width), ToDocumentUnits(document.Height));
                    // Only Landscape90Degrees sets landscape; every other orientation leaves the
                    // printer's default page setting.
                    if (document.Orientation == DocumentOrientation.Landscape90Degrees)
                        printDocument.DefaultPageSettings.Landscape = true;

                    // Must run after DocumentName is set, because the PDF file name is built from
                    // it.
                    SetFilePath(printDocument);

                    // Set at the end of the PrintPage handler, including after a cancelled page,
                    // and waited on once Print has returned.
                    using var printed = new EventWaitHandle(false, EventResetMode.AutoReset);
                    ExceptionDispatchInfo failed = null;

                    printDocument.PrintPage += (sender, args) =>
                    {
                        _log.Debug("printDocument.PrintPage()");
                        // On a printer, GraphicsUnit.Display is a hundredth of an inch, the same
                        // unit the millimetre conversions here produce.
                        args.Graphics.PageUnit = GraphicsUnit.Display;
                        args.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        args.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                        var transformStack = new GraphicsTransformStack(args.Graphics);
                        // Orientation is applied before the document transform; the visitor then
                        // adds each element's own transform on top.
                        transformStack.ApplyOrientation(document);
                        transformStack.Apply(document, _printer);

                        var visitor = new PrintRenderVisitor(transformStack, _installedFonts, document.RotationMode);
                        foreach (var element in document.Elements)
                        {
                            // Saving and restoring around each element stops one element's
                            // transforms from shifting the next; after a failure the loop ends
                            // without restoring.
                            var state = args.Graphics.Save();
                            try
                            {
                                element.Accept(visitor);
                            }
                            catch (Exception e)
                            {
                                // The page is cancelled and its error thrown once Print has ended
                                // the job: Mono does not end a job whose page throws, and the job
                                // it keeps can later stop another print from starting.
                                failed = ExceptionDispatchInfo.Capture(e);
                                args.Cancel = true;
                                break;
                            }
                            args.Graphics.Restore(state);
                        }

                        if (PrintTestGrid)
                            PrintTheTestGrid(args);

                        // One page per document: the handler finishes the page here and then
                        // signals the waiting thread.
                        args.HasMorePages = false;
                        printed.Set();
                    };

                    _log.Info($"Printing document {printDocument.DocumentName} to printer {_printer.OsPrinterName}");
                    // Print runs on a separate task so that a call that never returns can be
                    // caught by the timed wait below.
                    var task = Task.Factory.StartNew(() => { printDocument.Print(); });
                    // WaitAny returns -1 when the timeout passes first. Environment.Exit(-1) then
                    // ends the whole process instead of returning to the caller.
                    if (Task.WaitAny(new[] { task }, _printHangTimeoutMs) == -1)
                    {
                        // Task has hung in native code. Try harder to get the app to close.
                        _log.Error("Printing has hung :-(");
                        Environment.Exit(-1);
                    }
                    // A print that failed, before or while drawing its page, throws here rather
                    // than leave the wait below without the handle ever being set.
                    task.GetAwaiter().GetResult();
                    // Rethrows an element's drawing error with its original stack trace, only
                    // after Print has returned.
                    failed?.Throw();
                    _log.Info("Waiting until document printed");
                    // No timeout here; it returns once the handler has set the event for this
                    // document.
                    WaitUntil(printed); //sync because 2016 doesn't handle async very well
                    _log.Info($"Completed printing document {printDocument.DocumentName} to printer {_printer.OsPrinterName}");
                }
            }
        }

        /// <summary>
        /// Sends output to a file only when the OS printer name is exactly "Microsoft Print to PDF"
        /// and the PrintToPDFLocation setting is non-empty; any other printer prints normally.
        /// </summary>
        protected void SetFilePath(PrintDocument document)
        {
            var appSettings = GetAppSettings();
            if (string.IsNullOrEmpty(appSettings["PrintToPDFLocation"]) ||
                _printer.OsPrinterName != "Microsoft Print to PDF")
                return;

            try
            {
                MakePrintDirectory(appSettings);
                // The file is the configured folder plus the document's GUID name with ".pdf", so
                // each document gets its own file.
                document.PrinterSettings.PrintFileName = Path.Combine(appSettings["PrintToPDFLocation"], $"{document.DocumentName}.pdf");
                document.PrinterSettings.PrintToFile = true;
            }
            catch (Exception ex) when (ex is DirectoryNotFoundException || ex is ArgumentException)
            {
                // The error is only logged. PrintToFile is set last, so after such a failure the
                // document goes to the printer rather than to a file.
                _log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Virtual, like GetAppSettings, so a subclass can replace directory creation and
        /// configuration lookup.
        /// </summary>
        protected virtual void MakePrintDirectory(NameValueCollection appSettings)
        {
            Directory.CreateDirectory(appSettings["PrintToPDFLocation"]);
        }

        protected virtual NameValueCollection GetAppSettings()
        {
            return ConfigurationManager.AppSettings;
        }

        private static void WaitUntil(EventWaitHandle printed)
        {
            // Blocks with no timeout until the handler signals; the auto-reset event clears itself
            // when it releases this wait.
            printed.WaitOne();
        }

        private static int ToDocumentUnits(double mm)
        {
            // Rounds to the nearest whole unit. For example, 20 mm at 100/25.4 gives 78.74,
            // returned as 79.
            return (int)Math.Round(mm * MeasurementConversions.MillimetresToHundredsOfInch);
        }

        /// <summary>
        /// Draws one document element per Visit on the shared transform stack's Graphics. The
        /// caller saves and restores the graphics state around each call, so a Visit may add
        /// transforms freely.
        /// </summary>
        private class PrintRenderVisitor : IDocumentElementVisitor
        {
            private readonly List<string> _installedFonts;
            private readonly RotationMode _rotationMode;
            private readonly GraphicsTransformStack _transformStack;

            public PrintRenderVisitor(GraphicsTransformStack transformStack, List<string> installedFonts,
                RotationMode rotationMode)
            {
                _transformStack = transformStack;
                _installedFonts = installedFonts;
                _rotationMode = rotationMode;
            }

            public void Visit(ImageElement element)
            {
                // The element transform places the image, which is then drawn from the origin,
                // stretched to the element's width and height.
                _transformStack.Apply(element);
                using var stream = new MemoryStream(element.ImageData);
                using var image = Image.FromStream(stream);
                _transformStack.Graphics.DrawImage(
                    image, 0, 0, (float)(element.Width * MeasurementConversions.MillimetresToHundredsOfInch),
                    (float)(element.Height * MeasurementConversions.MillimetresToHundredsOfInch));
            }

            /// <summary>
            /// Takes the first name in a comma-separated list that exactly matches an installed
            /// family, falling back to Arial when none match. Names are not trimmed, so in "Arial,
            /// Verdana" the second name is tested as " Verdana", with its leading space.
            /// </summary>
            private FontFamily GetFontFamily(string fontNames)
            {
                FontFamily selectedFontFamily = null;
                foreach (var fontName in fontNames.Split(','))
                {
                    if (_installedFonts.Contains(fontName))
                    {
                        selectedFontFamily = new FontFamily(fontName);
                        break;
                    }
                }

                if (selectedFontFamily == null)
                    selectedFontFamily = new FontFamily("Arial");
                return selectedFontFamily;
            }


            public void Visit(TextElement element)
            {
                var fontFamily = GetFontFamily(element.FontName);

                FontStyle fontStyle;
                // Bold, BoldItalic and Italic map directly; any other value draws regular text.
                switch (element.FontStyle)
                {
                    case FontStyleType.Bold:
                        fontStyle = FontStyle.Bold;
                        break;
                    case FontStyleType.BoldItalic:
                        fontStyle = FontStyle.Bold | FontStyle.Italic;
                        break;
                    case FontStyleType.Italic:
                        fontStyle = FontStyle.Italic;
                        break;
                    default:
                        fontStyle = FontStyle.Regular;
                        break;
                }

                // The size is in points, the Font constructor's default unit.
                using var font = new Font(fontFamily, (float)element.FontSize, fontStyle);
                using var textFormat = new StringFormat();

                // For EvenPages, the text is shifted by one font line height before the element
                // transform is applied. The shift is along x when Rotation is above zero and along
                // y otherwise, and the line is centred vertically on the origin.
                if (_rotationMode == RotationMode.EvenPages)
                {
                    //NOTE: the .NET printing coordinate system isn't the same as what FGL uses and the .NET canvas
                    //uses. This translate gets the coordinates to line up.
                    var translate = font.GetHeight(_transformStack.Graphics);
                    _transformStack.Graphics.TranslateTransform(
                        element.Rotation > 0 ? translate : 0,
                        element.Rotation > 0 ? 0 : translate);
                    textFormat.LineAlignment = StringAlignment.Center;
                }
                else
                {
                    // Near alignment on both axes puts the text's top-left corner at the element's
                    // origin.
                    textFormat.Alignment = StringAlignment.Near;
                    textFormat.LineAlignment = StringAlignment.Near;
                }

                _transformStack.Apply(element);
                _transformStack.Graphics.DrawString(
                    element.Text,
                    font,
                    Brushes.Black,
                    new Point(0, 0),
                    textFormat
                );
            }

            public void Visit(BarcodeElement element)
            {
                _transformStack.Apply(element);

                using var labelFont = new Font(
                    GetFontFamily(element.LabelFont),
                    (float)element.LabelFontSize);
                // Rounded up to a whole unit, so a line height of 14.2 becomes 15; this band is
                // kept below the barcode when a label is shown.
                var labelHeight = (int)Math.Ceiling(labelFont.GetHeight());

                switch (element.BarcodeType)
                {
                    case BarcodeType.Code39:
                        Render1DBarcode(element, labelHeight);
                        break;
                    case BarcodeType.Code128:
                        Render1DBarcode(element, labelHeight);
                        break;
                    case BarcodeType.QRCode:
                        RenderQrCode(element, labelHeight);
                        break;
                    // An unknown type throws after the element transform is applied and before
                    // anything is drawn.
                    default:
                        throw new InvalidDataException("Unknown barcode type");
                }

                if (element.IncludeLabel)
                {
                    // The label fills a band labelHeight tall at the bottom of the element box.
                    // For example, a 20 mm element at 100/25.4 with labelHeight 15 puts the band's
                    // top at 78.74 - 15 = 63.74.
                    _transformStack.Graphics.TranslateTransform(0, (float)(element.Height * MeasurementConversions.MillimetresToHundredsOfInch - labelHeight));
                    _transformStack.Graphics.DrawString(
                        element.LabelText,
                        labelFont,
                        Brushes.Black,
                        new Rectangle(0, 0, (int)Math.Round(element.Width * MeasurementConversions.MillimetresToHundredsOfInch), labelHeight),
                        new StringFormat
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        });
                }
            }

            private void RenderQrCode(BarcodeElement element, int labelHeight)
            {
                // Uses the highest error correction level and renders a fixed-size PNG with a
                // two-module quiet zone, which is then scaled to the element.
                var encoder = new QrEncoder(ErrorCorrectionLevel.H);
                var renderer = new GraphicsRenderer(
                    new FixedCodeSize(200, QuietZoneModules.Two));
                var qr = encoder.Encode(element.Data);
                using (var ms = new MemoryStream())
                {
                    renderer.WriteToStream(qr.Matrix, System.Drawing.Imaging.ImageFormat.Png, ms);
                    using var qrBitmap = new System.Drawing.Bitmap(ms);
                    // The scale fits the bitmap to the element height less any label. A height of
                    // 118 units with a 15-unit label and a 200-pixel-tall bitmap gives 103 / 200 =
                    // 0.515.
                    var pixelScale = (float)(element.IncludeLabel
                                         ? ToDocumentUnits(element.Height) - labelHeight
                                         : ToDocumentUnits(element.Height)) / qrBitmap.Height;
                    // Centres the code horizontally. A 157-unit-wide element and a 200-pixel-wide
                    // bitmap at 0.515 give (157 - 103) / 2 = 27.
                    var xOffset = (ToDocumentUnits(element.Width) - qrBitmap.Width * pixelScale) / 2;
                    var prevInterpolationMode = _transformStack.Graphics.InterpolationMode;
                    // Nearest-neighbour scaling keeps module edges hard instead of blending them;
                    // the previous mode is restored after drawing.
                    _transformStack.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    _transformStack.Graphics.DrawImage(qrBitmap, xOffset, 0, qrBitmap.Width * pixelScale,
                        qrBitmap.Height * pixelScale);
                    _transformStack.Graphics.InterpolationMode = prevInterpolationMode;
                }
            }

            private void Render1DBarcode(BarcodeElement element, int labelHeight)
            {
                var barcode = new Barcode
                {
                    IncludeLabel = false,
                };
                // Defaults to Code128, which also covers any type the switch doesn't list.
                var barcodeType = BarcodeLib.TYPE.CODE128;
                switch (element.BarcodeType)
                {
                    case BarcodeType.Code39:
                        barcodeType = BarcodeLib.TYPE.CODE39;
                        break;
                    case BarcodeType.Code128:
                        barcodeType = BarcodeLib.TYPE.CODE128;
                        break;
                }
                // Pixels per millimetre at 300 dpi: 300 / 25.4 ≈ 11.8, truncated to 11.
                var pixelsPerMillimetre = (int)(300 / MeasurementConversions.InchesToMillimetres);
                var elementHeight = ToDocumentUnits(element.Height);
                // Height is in document units; with a label, the label height and a further half
                // unit are taken off.
                var imageHeight = element.IncludeLabel
                                     ? elementHeight - labelHeight - 0.5
                                     : elementHeight;
                // Encodes at 11 pixels per millimetre, then draws the bitmap scaled to the element
                // width and imageHeight. A 40 mm width gives 440 pixels; an imageHeight of 79
                // units at 100/25.4 is 20.07 mm, giving round(220.7) = 221 pixels.
                using var barcodeImage = barcode.Encode(barcodeType, element.Data,
                    (int)Math.Round(element.Width * pixelsPerMillimetre), 
                    (int)Math.Round(imageHeight / MeasurementConversions.MillimetresToHundredsOfInch * pixelsPerMillimetre));
                var prevInterpolationMode = _transformStack.Graphics.InterpolationMode;
                _transformStack.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                _transformStack.Graphics.DrawImage(barcodeImage, 0, 0,
                    (float)(element.Width * MeasurementConversions.MillimetresToHundredsOfInch), 
                    (float)imageHeight);
                _transformStack.Graphics.InterpolationMode = prevInterpolationMode;
            }
        }

        /// <summary>
        /// Draws an alignment aid at the page origin. Horizontal lines run every 5 mm from 0 to 60
        /// mm (13 lines), dashed except the first, and vertical lines follow the same pattern with
        /// dash-dot-dot. Four solid lines then run from the origin to 30 mm across and 30, 20, 15
        /// and 12 mm down.
        /// </summary>
        private static void PrintTheTestGrid(PrintPageEventArgs args)
        {
            var pen = new Pen(Brushes.Black);
            for (var i = 0; i <= 60; i += 5)
            {
                pen.DashStyle = i == 0 ? DashStyle.Solid : DashStyle.Dash;
                args.Graphics.DrawLine(pen, 0, (float)(i * MeasurementConversions.MillimetresToHundredsOfInch),
                    (float)(60 * MeasurementConversions.MillimetresToHundredsOfInch),
                    (float)(i * MeasurementConversions.MillimetresToHundredsOfInch));
            }

            for (var i = 0; i <= 60; i += 5)
            {
                if (i == 0)
                    pen.DashStyle = DashStyle.Solid;
                else
                    pen.DashStyle = DashStyle.DashDotDot;
                args.Graphics.DrawLine(pen, (float)(i * MeasurementConversions.MillimetresToHundredsOfInch), 0,
                    (float)(i * MeasurementConversions.MillimetresToHundredsOfInch),
                    (float)(60 * MeasurementConversions.MillimetresToHundredsOfInch));
            }

            pen.DashStyle = DashStyle.Solid;
            
            const double size = 60;
            args.Graphics.DrawLine(pen, 0, 0, ToDocumentUnits(size / 2), ToDocumentUnits(size / 2));
            args.Graphics.DrawLine(pen, 0, 0, ToDocumentUnits(size / 2), ToDocumentUnits(size / 3));
            args.Graphics.DrawLine(pen, 0, 0, ToDocumentUnits(size / 2), ToDocumentUnits(size / 4));
            args.Graphics.DrawLine(pen, 0, 0, ToDocumentUnits(size / 2), ToDocumentUnits(size / 5));
        }

        public void Dispose()
        {
            // nothing to dispose
        }
    }
}
