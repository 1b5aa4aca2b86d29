/*
 * Declares a print job: the pages to print, the renderer, the printer settings and print
 * controller, the target printer, a name, and DoPrint to run the job.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using Documents = Sellaro.Documents;

namespace Sellaro.BelvoTia.Library.PrinterService.Interfaces
{
    /// <summary>
    /// One print job over several pages; set PrinterSettings before DoPrint.
    /// </summary>
    public interface IPrintDocument
    {
        IList<Documents.Document> Pages { get; set; }
        IPageRenderer PageRenderer { get; set; }
        PrinterSettings PrinterSettings { get; set; }
        global::BelvoTia.Common.Data.SellaroPrinter Printer { get; set; }
        /// <summary>
        /// TestPrinterService reads this right after the factory builds the job and passes it to
        /// the printer settings factory.
        /// </summary>
        string DocumentName { get; set; }
        void DoPrint();
        PrintController PrintController { get; set; }
    }
}
