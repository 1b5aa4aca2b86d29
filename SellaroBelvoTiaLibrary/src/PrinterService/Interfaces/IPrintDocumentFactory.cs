/*
 * Builds a printable IPrintDocument from a multi-page document for a given printer.
 */
using Documents = Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    public interface IPrintDocumentFactory
    {
        IPrintDocument MakePrintDocument(Documents.MultiPageDocument document, global::BelvoTia.Common.Data.SellaroPrinter printer);
    }
}
