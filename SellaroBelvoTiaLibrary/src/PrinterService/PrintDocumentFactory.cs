/*
 * Assembles a print document for one printer. One ExtendedGraphics instance is shared by the
 * PrintDocument and the element renderer, so page orientation and element drawing act on the same
 * wrapper. StandardPrintController prints without a progress dialog, and each job is named with a
 * new GUID.
 */
using System.Drawing.Printing;
using Sellaro.Documents;
using Sellaro.BelvoTia.Library.PrinterService.Adapters;
using Sellaro.BelvoTia.Library.PrinterService.Interfaces;

namespace Sellaro.BelvoTia.Library.PrinterService
{
    public class PrintDocumentFactory : IPrintDocumentFactory
    {
        public IPrintDocument MakePrintDocument(MultiPageDocument multiPageDocument, global::BelvoTia.Common.Data.SellaroPrinter printer)
        {
            var extendedGraphics = new ExtendedGraphics();
            return new PrintDocument(extendedGraphics)
            {
                PrintController = new StandardPrintController(),
                DocumentName = System.Guid.NewGuid().ToString(),
                Printer = printer,
                Pages = multiPageDocument.Pages,
                PageRenderer = new PageRenderer(new ElementRenderer(extendedGraphics, new InstalledFontCollectionAdapter(), new BarcodeImageRenderer()))
            };
        }
    }
}
