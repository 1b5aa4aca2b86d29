/*
 * Prints a fixed sample page to a chosen printer. Print builds a one-page document and has the
 * document factory prepare it for that printer. It then replaces the settings with ones from the
 * settings factory, keyed on the OS printer name and the document name, and prints.
 */
using System.Collections.Generic;
using BelvoTia.Common.Data;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class TestPrinterService
    {
        private readonly IPrintDocumentFactory _printDocumentFactory;
        private readonly IPrinterSettingsFactory _printerSettingsFactory;

        public TestPrinterService(IPrintDocumentFactory printDocumentFactory, IPrinterSettingsFactory printerSettingsFactory)
        {
            _printDocumentFactory = printDocumentFactory;
            _printerSettingsFactory = printerSettingsFactory;
        }

        public void Print(SellaroPrinter printer)
        {
            var exampleDocument = MakeTestMultiPageDocument();
            var printDocument = _printDocumentFactory.MakePrintDocument(exampleDocument, printer);
            // Settings must be made after the print document, because the settings factory uses
            // the document's name for a PDF output file.
            printDocument.PrinterSettings = _printerSettingsFactory.Create(printer.OsPrinterName, printDocument.DocumentName);
            printDocument.DoPrint();
        }

        private static MultiPageDocument MakeTestMultiPageDocument()
        {
            var document = new MultiPageDocument();
            IList<Document> pages = document.Pages;
            var page = new Document();
            List<DocumentElement> elements = page.Elements;
            // One 12 point Arial "TEST" string, 15 mm across and 20 mm down, unrotated.
            var textElement = new TextElement { FontName = "Arial", FontSize = 12, FontStyle = FontStyleType.Regular, Position = new Position(15, 20), Rotation = 0, Text = "TEST" };
            elements.Add(textElement);
            // A 60 × 60 mm page, in the millimetres that ExtendedGraphics scales to base units.
            page.Height = 60;
            page.Width = 60;
            pages.Add(page);
            return document;
        }


    }
}
